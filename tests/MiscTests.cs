using System;
using System.Linq;
using System.Net.Http;
using LMSBankApi.OracleServices;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>The jobs of api/MiscellaneousApi and the e-mail alert queue.</summary>
    public class MiscTests
    {
        static readonly string Run = DateTime.Now.Ticks.ToString();
        static readonly string AdminId = Api.Field("1");
        // A customer id of this run's own, so that other runs' mappings never mix in.
        static readonly int Customer = 900000000 + (int)(DateTime.Now.Ticks / 10000 % 99999999);
        static int nextCustomer;

        static int NewCustomer() { return Customer + System.Threading.Interlocked.Increment(ref nextCustomer); }

        static JObject Mapping(int customer, string field, string mapped, string datatype = "Text")
        {
            return new JObject
            {
                ["CustPkId"] = customer, ["customername"] = "Tahsil " + Run, ["fieldname"] = field,
                ["datatype"] = datatype, ["mappedfieldname"] = mapped, ["mandatoryornot"] = "Yes",
                ["length"] = "50", ["duplicatecheck"] = true, ["createdby"] = AdminId, ["updatedby"] = AdminId
            };
        }

        static string Save(JObject mapping) { return (string)Api.Post("/api/MiscellaneousApi/InsertDataInFileMappingTbl", mapping)["msg"]; }

        static JToken Listed(int customer, string field)
        {
            return Api.Get("/api/MiscellaneousApi/GetFileMappingData?UserId=" + Uri.EscapeDataString(AdminId))
                .SingleOrDefault(m => (int)m["CustPkId"] == customer && (string)m["fieldname"] == field);
        }

        static string Enc(object plain) { return Uri.EscapeDataString(Api.Field(plain.ToString())); }

        [Fact]
        public void FileMapping_SaveListsTheMappingWithItsCreator()
        {
            int customer = NewCustomer();
            Assert.Equal("Record saved successfully", Save(Mapping(customer, "Payee Name", "BeneficiaryName")));
            var row = Listed(customer, "Payee Name");
            Assert.Equal("BeneficiaryName", (string)row["mappedfieldname"]);
            Assert.Equal("admin", (string)row["username"]);
            Assert.True((bool)row["duplicatecheck"]);
        }

        [Fact]
        public void GenerateExcelFormat_GivesTheCustomersFieldsInTheOrderDefined()
        {
            int customer = NewCustomer();
            Save(Mapping(customer, "Name", "BeneficiaryName"));
            Save(Mapping(customer, "Amount", "Amount", "Number"));
            Save(Mapping(NewCustomer(), "Other", "Village"));
            var columns = Api.Get("/api/MiscellaneousApi/GenerateExcelFormat?userid=" + Enc(1) + "&CustId=" + Enc(customer));
            Assert.Equal(new[] { "Name", "Amount" }, columns.Select(c => (string)c["columnName"]).ToArray());
        }

        [Fact]
        public void GetMappedFieldNames_GivesTheFieldsOfADataType()
        {
            var fields = Api.Get("/api/MiscellaneousApi/GetMappedFieldNames?datatype=" + Enc("Number"));
            Assert.Contains(fields, f => (string)f["columnname"] == "Amount");
            Assert.All(fields, f => Assert.Equal("Number", (string)f["datatype"]));
        }

        [Fact]
        public void FileMapping_EditLoadsTheMappingAndUpdateChangesIt()
        {
            int customer = NewCustomer();
            Save(Mapping(customer, "Acct", "AccountNumber"));
            int id = (int)Listed(customer, "Acct")["filemappingid"];
            var edited = Api.Get("/api/MiscellaneousApi/GetEditedFileMappingData?filemappingid=" + Enc(id)).Single();
            Assert.Equal("AccountNumber", (string)edited["mappedfieldname"]);

            var change = Mapping(customer, "Account No", "AccountNumber");
            change["filemappingid"] = id;
            change["length"] = "18";
            change["duplicatecheck"] = false;
            Assert.Equal("Record updated successfully", (string)Api.Post("/api/MiscellaneousApi/UpdateDataInFileMapping", change)["msg"]);
            var row = Listed(customer, "Account No");
            Assert.Equal("18", (string)row["length"]);
            Assert.False((bool)row["duplicatecheck"]);
            Assert.Null(Listed(customer, "Acct"));
        }

        [Fact]
        public void DeleteFilemappingdata_TakesTheMappingOffAndAnUnknownIdIsNotFound()
        {
            int customer = NewCustomer();
            Save(Mapping(customer, "Village", "Village"));
            int id = (int)Listed(customer, "Village")["filemappingid"];
            Assert.Equal("Record deleted successfully", (string)Api.Get("/api/MiscellaneousApi/DeleteFilemappingdata?filemappingid=" + Enc(id)));
            Assert.Null(Listed(customer, "Village"));
            Assert.Empty(Api.Get("/api/MiscellaneousApi/GetEditedFileMappingData?filemappingid=" + Enc(id)));
            Assert.Equal("Record not found", (string)Api.Get("/api/MiscellaneousApi/DeleteFilemappingdata?filemappingid=" + Enc(id)));
        }

        [Fact]
        public void FileMapping_AFieldOrAMappedFieldIsUsedOnceACustomer()
        {
            int customer = NewCustomer();
            Save(Mapping(customer, "IFSC", "IFSCCode"));
            Save(Mapping(customer, "Mobile", "MobileNumber"));
            Assert.Equal("Field name already exists for this customer", Save(Mapping(customer, "ifsc", "Remarks")));
            Assert.Equal("Mapped field is already used for this customer", Save(Mapping(customer, "Bank IFSC", "IFSCCode")));
            // Another customer may use the same names; an update may not make a duplicate.
            Assert.Equal("Record saved successfully", Save(Mapping(NewCustomer(), "IFSC", "IFSCCode")));
            var change = Mapping(customer, "IFSC", "IFSCCode");
            change["filemappingid"] = (int)Listed(customer, "Mobile")["filemappingid"];
            Assert.Equal("Field name already exists for this customer", (string)Api.Post("/api/MiscellaneousApi/UpdateDataInFileMapping", change)["msg"]);
            Assert.Equal("MobileNumber", (string)Listed(customer, "Mobile")["mappedfieldname"]);
        }

        [Fact]
        public void MiscellaneousUpload_PostedFileIsRecordedListedAndTakenOff()
        {
            var form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(new byte[] { 1, 2, 3 }), "file", "misc_" + Run + ".xlsx");
            var stored = JToken.Parse(Api.Send(HttpMethod.Post, "/api/MiscellaneousApi/PostFile", null, form)
                .Content.ReadAsStringAsync().Result).ToString();
            Assert.StartsWith("misc_" + Run + "_", stored);

            var list = Api.Get("/api/MiscellaneousApi/GetAndInsertMiscellaneousData?userId=" + Enc(1) + "&fileName=" + Enc(stored));
            var row = list.First();
            Assert.Equal(stored, (string)row["FileName"]);
            Assert.Equal("misc_" + Run + ".xlsx", (string)row["OriginalFileName"]);

            Assert.Equal(System.Net.HttpStatusCode.NoContent, Api.Send(HttpMethod.Get, "/api/MiscellaneousApi/UpdateMiscellaneousdata?importId=" + Enc((int)row["ImportId"]), Api.AdminToken).StatusCode);
            var after = Api.Get("/api/MiscellaneousApi/GetAndInsertMiscellaneousData?userId=" + Enc(1) + "&fileName=" + Enc("misc_" + Run + "_again.xlsx"));
            Assert.DoesNotContain(after, r => (string)r["FileName"] == stored);
        }

        [Fact]
        public void EmailAlerts_QueuedAlertIsAddressedListedUntilSentThenMarked()
        {
            var alerts = new EmailServiceOralBAL();
            string subject = "Alert " + Run;
            alerts.InsertEmailAlerts("1", subject, "Delete Request has Been Approved For x", 1);
            var queued = alerts.GetEmailAlerts().Rows.Cast<System.Data.DataRow>().Single(r => (string)r["Subject"] == subject);
            Assert.Equal("1", queued["AlertTypeId"].ToString());
            Assert.Equal(Api.Admin, new LMSBankApi.DAL.clsEncr().Decrypt(alerts.GetEmailAddress(queued["AlertTypeId"].ToString(), 1)));

            alerts.UpdateEmailProcessed(queued["AlertId"].ToString());
            Assert.DoesNotContain(alerts.GetEmailAlerts().Rows.Cast<System.Data.DataRow>(), r => (string)r["Subject"] == subject);
        }
    }
}
