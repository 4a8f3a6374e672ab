/*
 * Drives the MiscellaneousApi, TahsilDashboardApi and AgencyWiseDetailsApi endpoints over HTTP
 * through the Api helper, and the e-mail alert queue directly through EmailServiceOralBAL, then
 * checks their answers. Most tests map a fresh customer (MappedCustomer or TahsilCustomer), upload
 * sheet rows through Upload, and then read lists, exports and reports back. Rows the endpoints
 * here don't create, such as customers, accounts, users and payment outcomes, are written straight
 * to the database with UserDb.Scalar. Every customer id comes from NewCustomer, which shares one
 * counter across the class, so no two tests in a run share an id. Run tags file names, subjects
 * and customer names.
 */
using System;
using System.IO;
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
        /// <summary>
        /// Tick count at class load, as text, appended to names so each run's files and rows can be
        /// picked out; later code also takes its last eight digits for account numbers.
        /// </summary>
        static readonly string Run = DateTime.Now.Ticks.ToString();
        /// <summary>
        /// The form Api.Field gives for "1", sent as creator, updater and UserId; the save test
        /// expects the listed creator's name to be "admin".
        /// </summary>
        static readonly string AdminId = Api.Field("1");
        // A customer id of this run's own, so that other runs' mappings never mix in.
        static readonly int Customer = 900000000 + (int)(DateTime.Now.Ticks / 10000 % 99999999);
        /// <summary>
        /// Counter shared by all tests of the class, raised only through Interlocked in
        /// NewCustomer.
        /// </summary>
        static int nextCustomer;

        static MiscTests()
        {
            // The folders an upload is archived to or set aside in (ArchivedFolder, ErrorFolder), which the host start makes.
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            Directory.CreateDirectory(Path.Combine(root, "App_Data/files/archived"));
            Directory.CreateDirectory(Path.Combine(root, "App_Data/files/error"));
        }

        /// <summary>
        /// The first call gives Customer + 1, the next Customer + 2. The atomic increment keeps ids
        /// distinct even when calls overlap.
        /// </summary>
        static int NewCustomer() { return Customer + System.Threading.Interlocked.Increment(ref nextCustomer); }

        /// <summary>
        /// Payload defaults are mandatory "Yes", length 50 and duplicate check on; callers change
        /// single keys before Save, as MappedCustomer does.
        /// </summary>
        static JObject Mapping(int customer, string field, string mapped, string datatype = "Text")
        {
            return new JObject
            {
                ["CustPkId"] = customer, ["customername"] = "Tahsil " + Run, ["fieldname"] = field,
                ["datatype"] = datatype, ["mappedfieldname"] = mapped, ["mandatoryornot"] = "Yes",
                ["length"] = "50", ["duplicatecheck"] = true, ["createdby"] = AdminId, ["updatedby"] = AdminId
            };
        }

        /// <summary>
        /// Only the "msg" text comes back; tests compare it with the server's messages, and callers
        /// that drop it assume the save went through.
        /// </summary>
        static string Save(JObject mapping) { return (string)Api.Post("/api/MiscellaneousApi/InsertDataInFileMappingTbl", mapping)["msg"]; }

        /// <summary>
        /// Reads every mapping visible to AdminId and keeps the one for this customer and field.
        /// SingleOrDefault gives null when none matches, which the rename and delete tests rely on,
        /// and throws when two match.
        /// </summary>
        static JToken Listed(int customer, string field)
        {
            return Api.Get("/api/MiscellaneousApi/GetFileMappingData?UserId=" + Uri.EscapeDataString(AdminId))
                .SingleOrDefault(m => (int)m["CustPkId"] == customer && (string)m["fieldname"] == field);
        }

        /// <summary>
        /// The value's text goes through Api.Field and is then URL-escaped, so it can sit in a
        /// query string.
        /// </summary>
        static string Enc(object plain) { return Uri.EscapeDataString(Api.Field(plain.ToString())); }

        /// <summary>
        /// The answer is parsed as JSON and turned back into text, which unwraps a JSON string into
        /// the bare stored file name that later calls take.
        /// </summary>
        static string PostFile(string name, byte[] content)
        {
            var form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(content), "file", name);
            return JToken.Parse(Api.Send(HttpMethod.Post, "/api/MiscellaneousApi/PostFile", Api.AdminToken, form).Content.ReadAsStringAsync().Result).ToString();
        }

        /// <summary>A customer with a mapping (Name, Account, Village, Amount) and an upload of its rows.</summary>
        static JToken Upload(int customer, int repair, params string[][] rows)
        {
            // Header row Name, Account, Village, Amount matches the field names that
            // MappedCustomer and TahsilCustomer save, so each sheet column finds its mapping.
            string stored = PostFile("tahsil_" + Run + ".xlsx", PaymentFileTests.Xlsx(new[] { new[] { "Name", "Account", "Village", "Amount" } }.Concat(rows).ToArray()));
            // Scheme 7 is the one the village report filter asks for. repaireFile is 0 or 1; with
            // 1 the invalid-rows test expects the same rows to be accepted, with their errors kept
            // apart.
            return Api.Get("/api/MiscellaneousApi/GetAndInsertImportFileData?userId=" + Enc(1) + "&fileName=" + Enc(stored) + "&CustId=" + Enc(customer)
                           + "&SchemeId=" + Enc(7) + "&BillId=" + Enc(3) + "&pageNo=1&repaireFile=" + repair);
        }

        /// <summary>
        /// Four mappings: only Account keeps the duplicate check and has length 12, Village is
        /// optional, and Amount is a Number. These give the invalid-rows test its cases: an empty
        /// name, a 13-digit account, "ten" as an amount, and a repeated account.
        /// </summary>
        static int MappedCustomer()
        {
            int customer = NewCustomer();
            var name = Mapping(customer, "Name", "BeneficiaryName");
            name["duplicatecheck"] = false;
            Save(name);
            var account = Mapping(customer, "Account", "AccountNumber");
            account["length"] = "12";
            Save(account);
            var village = Mapping(customer, "Village", "Village");
            village["duplicatecheck"] = false;
            village["mandatoryornot"] = "No";
            Save(village);
            var amount = Mapping(customer, "Amount", "Amount", "Number");
            amount["duplicatecheck"] = false;
            Save(amount);
            return customer;
        }

        [Fact]
        public void FileMapping_SaveListsTheMappingWithItsCreator()
        {
            int customer = NewCustomer();
            // A new field for a new customer must save with the success text.
            Assert.Equal("Record saved successfully", Save(Mapping(customer, "Payee Name", "BeneficiaryName")));
            var row = Listed(customer, "Payee Name");
            Assert.Equal("BeneficiaryName", (string)row["mappedfieldname"]);
            // The creator AdminId is listed by user name, so the list joins the creator to the
            // users' table.
            Assert.Equal("admin", (string)row["username"]);
            Assert.True((bool)row["duplicatecheck"]);
        }

        [Fact]
        public void GenerateExcelFormat_GivesTheCustomersFieldsInTheOrderDefined()
        {
            // Only this customer's two fields, in the order saved, must come back. The "Other"
            // field of a second customer tests that other customers' fields stay out.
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
            // Not bound to a customer: some returned field must be named Amount, and every
            // returned field must have the Number data type.
            var fields = Api.Get("/api/MiscellaneousApi/GetMappedFieldNames?datatype=" + Enc("Number"));
            Assert.Contains(fields, f => (string)f["columnname"] == "Amount");
            Assert.All(fields, f => Assert.Equal("Number", (string)f["datatype"]));
        }

        [Fact]
        public void FileMapping_EditLoadsTheMappingAndUpdateChangesIt()
        {
            int customer = NewCustomer();
            Save(Mapping(customer, "Acct", "AccountNumber"));
            // The mapping's id is read from the list, since Save returns only a message.
            int id = (int)Listed(customer, "Acct")["filemappingid"];
            var edited = Api.Get("/api/MiscellaneousApi/GetEditedFileMappingData?filemappingid=" + Enc(id)).Single();
            Assert.Equal("AccountNumber", (string)edited["mappedfieldname"]);

            // An update carrying filemappingid renames the field and changes its length and
            // duplicate check. The old name must no longer be listed, which shows the row is
            // changed in place, not copied.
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
            // The delete answers a bare string. A second delete of the same id must give "Record
            // not found", and the edit lookup must return an empty list.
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
            // "ifsc" clashes with "IFSC", so the field-name check is expected to ignore case. A
            // new mapped field (Remarks) does not escape the clash.
            Assert.Equal("Field name already exists for this customer", Save(Mapping(customer, "ifsc", "Remarks")));
            Assert.Equal("Mapped field is already used for this customer", Save(Mapping(customer, "Bank IFSC", "IFSCCode")));
            // Another customer may use the same names; an update may not make a duplicate.
            Assert.Equal("Record saved successfully", Save(Mapping(NewCustomer(), "IFSC", "IFSCCode")));
            // Renaming the Mobile mapping to IFSC must be refused, and the Mobile row must keep
            // its mapped field.
            var change = Mapping(customer, "IFSC", "IFSCCode");
            change["filemappingid"] = (int)Listed(customer, "Mobile")["filemappingid"];
            Assert.Equal("Field name already exists for this customer", (string)Api.Post("/api/MiscellaneousApi/UpdateDataInFileMapping", change)["msg"]);
            Assert.Equal("MobileNumber", (string)Listed(customer, "Mobile")["mappedfieldname"]);
        }

        [Fact]
        public void MiscellaneousUpload_PostedFileIsRecordedListedAndTakenOff()
        {
            // Three raw bytes are enough here, since only the recording of the upload is checked
            // and the file is never read as a sheet.
            var form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(new byte[] { 1, 2, 3 }), "file", "misc_" + Run + ".xlsx");
            var stored = JToken.Parse(Api.Send(HttpMethod.Post, "/api/MiscellaneousApi/PostFile", Api.AdminToken, form)
                .Content.ReadAsStringAsync().Result).ToString();
            // The stored name is the original name without its extension, followed by an
            // underscore and a suffix.
            Assert.StartsWith("misc_" + Run + "_", stored);

            // The list call takes a file name too; the first row returned must be the file just
            // posted, with both its stored and original names.
            var list = Api.Get("/api/MiscellaneousApi/GetAndInsertMiscellaneousData?userId=" + Enc(1) + "&fileName=" + Enc(stored));
            var row = list.First();
            Assert.Equal(stored, (string)row["FileName"]);
            Assert.Equal("misc_" + Run + ".xlsx", (string)row["OriginalFileName"]);

            // UpdateMiscellaneousdata answers 204 No Content. The next list call names another
            // file, and the taken-off upload must not appear in it.
            Assert.Equal(System.Net.HttpStatusCode.NoContent, Api.Send(HttpMethod.Get, "/api/MiscellaneousApi/UpdateMiscellaneousdata?importId=" + Enc((int)row["ImportId"]), Api.AdminToken).StatusCode);
            var after = Api.Get("/api/MiscellaneousApi/GetAndInsertMiscellaneousData?userId=" + Enc(1) + "&fileName=" + Enc("misc_" + Run + "_again.xlsx"));
            Assert.DoesNotContain(after, r => (string)r["FileName"] == stored);
        }

        [Fact]
        public void EmailAlerts_QueuedAlertIsAddressedListedUntilSentThenMarked()
        {
            // Calls the alert queue's business layer directly, without HTTP.
            var alerts = new EmailServiceOralBAL();
            string subject = "Alert " + Run;
            alerts.InsertEmailAlerts("1", subject, "Delete Request has Been Approved For x", 1);
            var queued = alerts.GetEmailAlerts().Rows.Cast<System.Data.DataRow>().Single(r => (string)r["Subject"] == subject);
            Assert.Equal("1", queued["AlertTypeId"].ToString());
            // The address stored for alert type "1" is decrypted with clsEncr and must equal the
            // Api.Admin value.
            Assert.Equal(Api.Admin, new LMSBankApi.DAL.clsEncr().Decrypt(alerts.GetEmailAddress(queued["AlertTypeId"].ToString(), 1)));

            // Once marked processed, the alert must drop out of GetEmailAlerts, which lists only
            // alerts still to be sent.
            alerts.UpdateEmailProcessed(queued["AlertId"].ToString());
            Assert.DoesNotContain(alerts.GetEmailAlerts().Rows.Cast<System.Data.DataRow>(), r => (string)r["Subject"] == subject);
        }
    

        [Fact]
        public void FileUpload_ValidRowsAreAcceptedAndListedWithTheirDownloads()
        {
            int customer = MappedCustomer();
            // Two valid rows; an empty appErrorMessage means the whole file was accepted.
            var answer = Upload(customer, 0, new[] { "Asha", "100000000001", "Wadi", "1500" }, new[] { "Ravi", "100000000002", "Wadi", "2500.50" });
            Assert.Equal("", (string)answer["appErrorMessage"]);
            var upload = answer["importedData"].First();
            Assert.Equal("Imported", (string)upload["status"]);
            Assert.Equal(2, (int)upload["successRecords"]);
            // customerid comes back AES-encrypted and must decrypt to the plain customer id.
            Assert.Equal(customer.ToString(), new LMSBankApi.DAL.clsEncr().DecryptStringAES((string)upload["customerid"]));
            int importId = (int)upload["importId"];

            var export = Api.Post("/api/MiscellaneousApi/ExportFormatted?importId=" + importId, null);
            // The formatted export uses mapped names (BeneficiaryName). Its amounts sum as 1500 +
            // 2500.50 = 4000.50, so the decimal part is kept.
            Assert.Equal(new[] { "Asha", "Ravi" }, export.Select(r => (string)r["BeneficiaryName"]).ToArray());
            Assert.Equal(4000.50m, export.Sum(r => (decimal)r["Amount"]));
            // Success records keep the sheet's own column names, so Account is read here; index 1
            // is Ravi's row, the second in the sheet.
            var success = Api.Post("/api/MiscellaneousApi/DownloadUploadSuccesRecord?importId=" + importId, null);
            Assert.Equal("100000000002", (string)success[1]["Account"]);
            Assert.Empty(Api.Post("/api/MiscellaneousApi/DownloadUploadErrorRecord?importId=" + importId, null));
            // History is looked up by original file name and user name, and must include this
            // import.
            var history = Api.Post("/api/MiscellaneousApi/showhistory?filename=" + Uri.EscapeDataString((string)upload["originalFileName"]) + "&username=admin", null);
            Assert.Contains(history, h => (int)h["ImportId"] == importId);
        }

        [Fact]
        public void FileUpload_InvalidRowsFailTheFileUnlessItIsRepaired()
        {
            // Five rows: the first is valid and the next four each break one rule of
            // MappedCustomer's mappings. The fifth repeats the first row's account; the repeated
            // name Asha is not an error, because Name has no duplicate check.
            int customer = MappedCustomer();
            var rows = new[]
            {
                new[] { "Asha", "200000000001", "Wadi", "100" },
                new[] { "", "200000000002", "Wadi", "100" },            // a mandatory field empty
                new[] { "Ravi", "2000000000030", "Wadi", "100" },       // longer than 12
                new[] { "Mina", "200000000004", "Wadi", "ten" },        // not a number
                new[] { "Asha", "200000000001", "Pali", "100" },        // account repeated
            };
            var failed = Upload(customer, 0, rows);
            // Without repair, any invalid row fails the whole file, and the message counts the
            // invalid rows out of all rows: 4 of 5.
            Assert.Equal("4 of 5 record(s) are invalid; see the error records", (string)failed["appErrorMessage"]);
            Assert.Equal("Failed", (string)failed["importedData"].First()["status"]);

            var repaired = Upload(customer, 1, rows);
            Assert.Equal("", (string)repaired["appErrorMessage"]);
            int importId = (int)repaired["importedData"].First()["importId"];
            // Error records come back in sheet order, one message per invalid row.
            var errors = Api.Post("/api/MiscellaneousApi/DownloadUploadErrorRecord?importId=" + importId, null).Select(r => (string)r["ErrorMessage"]).ToArray();
            Assert.Equal(new[] { "Name is required", "Account is longer than 12", "Amount must be a number", "Account 200000000001 is repeated" }, errors);
            // Only the one valid row reaches the formatted export.
            Assert.Single(Api.Post("/api/MiscellaneousApi/ExportFormatted?importId=" + importId, null));
        }
    

        /// <summary>A customer of the customers' table (the dashboard lists those), mapped for uploads.</summary>
        static int TahsilCustomer()
        {
            // The customer is inserted straight into customermaster, and its generated key is
            // returned. NewCustomer in the name keeps names apart within a run.
            int customer = Convert.ToInt32(UserDb.Scalar("insert into customermaster (customername, isdelete) values (:0, 0) returning custpkid", "Tahsil " + Run + " " + NewCustomer()));
            foreach (var field in new[] { "Name:BeneficiaryName", "Account:AccountNumber", "Village:Village", "Amount:Amount" })
            {
                // Each entry splits into field and mapped name at the colon; only Amount gets the
                // Number type, and all four have the duplicate check off.
                var mapping = Mapping(customer, field.Split(':')[0], field.Split(':')[1], field.StartsWith("Amount") ? "Number" : "Text");
                mapping["duplicatecheck"] = false;
                Save(mapping);
            }
            return customer;
        }

        /// <summary>The outcome of execution (a bank's answer, outside this code) for the rows of an amount.</summary>
        static void Paid(int importId, string status, decimal amount)
        {
            // Sets an outcome and today's execution time on this file's rows that have the given
            // amount. Tests give each row a different amount, so one call answers exactly one row.
            UserDb.Scalar("update tblvalidatefileupload set paymentstatus = :0, executeddate = localtimestamp where fileid = :1 and amount = :2 returning id", status, importId, amount);
        }

        /// <summary>
        /// Calls a dashboard action and expects exactly one row back.
        /// </summary>
        static JToken Tahsil(string action, string query) { return Api.Get("/api/TahsilDashboardApi/" + action + "?" + query).Single(); }

        [Fact]
        public void TahsilDashboard_FilesAndAmountsFollowTheUploadsAndTheirPayments()
        {
            int customer = TahsilCustomer();
            // Four accepted rows of 100 to 400, 1000 in all. The next upload fails on the amount
            // "many" and gives the failed file counted before execution.
            var accepted = Upload(customer, 0, new[] { "A", "1", "Wadi", "100" }, new[] { "B", "2", "Wadi", "200" }, new[] { "C", "3", "Pali", "300" }, new[] { "D", "4", "Pali", "400" });
            int importId = (int)accepted["importedData"].First()["importId"];
            Upload(customer, 0, new[] { "E", "5", "Wadi", "many" });
            Paid(importId, "Paid", 100);
            Paid(importId, "Failed", 200);
            Paid(importId, "Awaiting", 300);
            string plain = "type=" + Enc(1) + "&customerid=" + customer, encrypted = "type=" + Enc(1) + "&customerid=" + Enc(customer);

            Assert.Contains(Api.Get("/api/TahsilDashboardApi/GetCustomerListForTahsilDashboard?userid=" + Enc(1)), c => (int)c["CustPkId"] == customer);
            var before = Tahsil("GetFilesDetailsBeforeExecution", plain);
            // Before execution: none processing, the accepted file successful, the "many" file
            // failed.
            Assert.Equal(new[] { 0, 1, 1 }, new[] { (int)before["ProcessingFiles"], (int)before["SuccessfulFiles"], (int)before["FailedFiles"] });
            var after = Tahsil("GetFilesDetailsAfterExecution", plain);
            // After execution the accepted file is still processing, because the 400 row has no
            // outcome yet.
            Assert.Equal(new[] { 1, 0, 0 }, new[] { (int)after["ProcessingFiles"], (int)after["SuccessfulFiles"], (int)after["FailedFiles"] });

            var amounts = new[] { "Processingamount", "Paidamount", "FailCancelledamount", "Awaitingamount" };
            // Processing 400 is the unanswered row, paid 100, failed 200, awaiting 300; the
            // encrypted customer id must give the same amounts as the transaction card.
            Assert.Equal(new[] { 400.0, 100, 200, 300 }, amounts.Select(a => (double)Tahsil("GetCardDetailsForTahsilDashboard", encrypted)[a]));
            Assert.Equal(new[] { 400.0, 100, 200, 300 }, amounts.Select(a => (double)Tahsil("GetTranCardDetailsForTahsilDashboard", "customerid=" + Enc(customer))[a]));
            // Each amount as a percentage of the file's 1000 total: 400 / 1000 × 100 = 40, then
            // 10, 20 and 30.
            Assert.Equal(new[] { 40.0, 10, 20, 30 }, amounts.Select(a => (double)Tahsil("GetConversionRateDetails", encrypted)[a]));
            var day = Tahsil("GetTransactionDataForTahsilDashboard", "customerid=" + Enc(customer));
            Assert.Equal(100.0, (double)day["Paidamount"]);
            // The day row carries today's date in dd-MM-yyyy form, with only the 100 paid so far.
            Assert.Equal(DateTime.Today.ToString("dd-MM-yyyy"), (string)day["createddate"]);

            // Once every row is answered the file is done: failed when a row failed, else successful.
            Paid(importId, "Paid", 300);
            // All rows are now answered, but 200 is still Failed, so the file counts as failed.
            Paid(importId, "Cancelled", 400);
            after = Tahsil("GetFilesDetailsAfterExecution", plain);
            Assert.Equal(new[] { 0, 0, 1 }, new[] { (int)after["ProcessingFiles"], (int)after["SuccessfulFiles"], (int)after["FailedFiles"] });
            // Marking 200 and 400 paid leaves every row paid, so the file moves to successful.
            Paid(importId, "Paid", 200);
            Paid(importId, "Paid", 400);
            after = Tahsil("GetFilesDetailsAfterExecution", plain);
            Assert.Equal(new[] { 0, 1, 0 }, new[] { (int)after["ProcessingFiles"], (int)after["SuccessfulFiles"], (int)after["FailedFiles"] });
        }

        [Fact]
        public void VillageReports_CountAndListTheRowsOfEachVillageByOutcome()
        {
            int customer = TahsilCustomer();
            // Wadi gets rows 100 and 200, and Pali gets 300, which stays without an outcome.
            var answer = Upload(customer, 0, new[] { "A", "1", "Wadi", "100" }, new[] { "B", "2", "Wadi", "200" }, new[] { "C", "3", "Pali", "300" });
            int importId = (int)answer["importedData"].First()["importId"];
            Paid(importId, "Paid", 100);
            Paid(importId, "Failed", 200);
            // BillId "0" differs from the 3 sent at upload. The window from yesterday to today
            // includes today's upload.
            var filter = new JObject { ["CustPkId"] = customer.ToString(), ["SchemeId"] = "7", ["BillId"] = "0", ["Village"] = "Wadi",
                                       ["FromDate"] = DateTime.Today.AddDays(-1), ["ToDate"] = DateTime.Today };

            var wadi = Api.Post("/api/MiscellaneousApi/GetFileUpdDataForReport", filter).Single();
            Assert.Equal(importId.ToString(), (string)wadi["FileId"]);
            // Wadi: one paid row of 100.00, one failed row of 200.00, and two rows of 300.00 in
            // all. Amounts come back as text with two decimals.
            Assert.Equal(new[] { "1", "100.00", "1", "200.00", "2", "300.00" },
                new[] { (string)wadi["PaidCount"], (string)wadi["PaidAmount"], (string)wadi["FailCount"], (string)wadi["FailAmount"], (string)wadi["TotalCount"], (string)wadi["TotalAmount"] });
            var villages = Api.Post("/api/MiscellaneousApi/GetFileUpdDataForReportDownload", filter);
            // The download lists villages in name order, Pali before Wadi. Pali's one row has no
            // outcome, so it counts as awaiting.
            Assert.Equal(new[] { "Pali", "Wadi" }, villages.Select(v => (string)v["Village"]).ToArray());
            Assert.Equal("1", (string)villages[0]["AwaitingStatusCount"]);
            // A window starting tomorrow must return nothing.
            filter["FromDate"] = DateTime.Today.AddDays(1);
            filter["ToDate"] = DateTime.Today.AddDays(2);
            Assert.Empty(Api.Post("/api/MiscellaneousApi/GetFileUpdDataForReport", filter));

            string village = "villagename=" + Enc("Wadi") + "&fileid=" + importId + "&customerid=" + Enc(customer);
            // Of Wadi's rows, only B failed; both Wadi rows count as total records.
            Assert.Equal("B", (string)Api.Get("/api/MiscellaneousApi/GetFailedRecordsVillageReport?" + village + "&status=" + Enc("Failed")).Single()["BeneficiaryName"]);
            Assert.Equal(2, Api.Get("/api/MiscellaneousApi/GetTotalRecordsVillageReport?" + village).Count());
            // Execution success holds only the paid row, account "1"; execution errors hold only
            // the failed row.
            Assert.Equal("1", (string)Api.Post("/api/MiscellaneousApi/downloadExecutionSuccessRecords?importId=" + importId, null).Single()["Account"]);
            Assert.Equal("Failed", (string)Api.Post("/api/MiscellaneousApi/downloadExecutionErrorRecords?importId=" + importId, null).Single()["PaymentStatus"]);
        }

        [Fact]
        public void DownloadUploadedFile_ReadsAnUploadedSheetAndRefusesAPathOutsideTheUploads()
        {
            // A one-row sheet is posted, and its stored name is read back as rows keyed by the
            // header.
            string stored = PostFile("sheet_" + Run + ".xlsx", PaymentFileTests.Xlsx(new[] { "Village", "Amount" }, new[] { "Wadi", "10" }));
            var rows = Api.Post("/api/MiscellaneousApi/downloadUloadedFile?fileName=" + Uri.EscapeDataString(stored), null);
            Assert.Equal("Wadi", (string)rows.Single()["Village"]);
            // A name that climbs out of the uploads folder must be answered with 400 Bad Request.
            var outside = Api.Send(HttpMethod.Post, "/api/MiscellaneousApi/downloadUloadedFile?fileName=../Web.config", Api.AdminToken);
            Assert.Equal(System.Net.HttpStatusCode.BadRequest, outside.StatusCode);
        }
    

        /// <summary>
        /// Inserts a customer with the given status and reviewstatus 2. The test below expects
        /// status 1 to be listed and status 2 not.
        /// </summary>
        static int ActiveCustomer(int status = 1)
        {
            return Convert.ToInt32(UserDb.Scalar("insert into customermaster (customername, status, reviewstatus, isdelete) values (:0, :1, 2, 0) returning custpkid",
                                                 "Agency " + Run + " " + NewCustomer(), status));
        }

        [Fact]
        public void GetCustomerListForFileMapping_GivesActiveCustomersOnly()
        {
            int active = ActiveCustomer(), pending = ActiveCustomer(2);
            // Listed ids are AES-encrypted and are decrypted before comparison.
            var ids = Api.Get("/api/MiscellaneousApi/GetCustomerListForFileMapping?UserId=" + Enc(1))
                .Select(c => new LMSBankApi.DAL.clsEncr().DecryptStringAES((string)c["CustPkId"])).ToList();
            Assert.Contains(active.ToString(), ids);
            Assert.DoesNotContain(pending.ToString(), ids);
        }
    

        [Fact]
        public void ApproveRejectFile_MovesAnAcceptedUploadOnFromPendingApproval()
        {
            // Upload answers list the customer's earlier uploads too, and this test reads each
            // upload's workflow stage from those lists.
            int customer = MappedCustomer();
            var first = Upload(customer, 0, new[] { "Asha", "300000000001", "Wadi", "10" })["importedData"].First();
            Assert.Equal("Pending Approval", (string)first["workflowStageName"]);
            string decide = "/api/MiscellaneousApi/ApproveRejectFile?userId=" + Enc(1) + "&customerId=" + Enc(customer) + "&fileName=x&iid=";
            // Approving ("A") answers an empty list; the next upload's list must show the first
            // file as Approved.
            Assert.Empty(Api.Post(decide + (int)first["importId"] + "&approveReject=A", null));
            var second = Upload(customer, 0, new[] { "Ravi", "300000000002", "Wadi", "10" })["importedData"];
            Assert.Equal("Approved", (string)second.Single(u => (int)u["importId"] == (int)first["importId"])["workflowStageName"]);

            // Rejecting ("R") with remarks; the third upload's list must show the second file as
            // Rejected.
            Api.Post(decide + (int)second.First()["importId"] + "&approveReject=R&RejectionRemarks=wrong", null);
            var third = Upload(customer, 0, new[] { "Mina", "300000000003", "Wadi", "10" })["importedData"];
            Assert.Equal("Rejected", (string)third.Single(u => (int)u["importId"] == (int)second.First()["importId"])["workflowStageName"]);
        }
    
        [Fact]
        public void AgencyWiseDetails_ListsTheAgenciesAndTheirApprovedActiveAccounts()
        {
            int customer = ActiveCustomer();
            // LoginUserFixture.Stored gives the stored form of the account number; the number is
            // unique per run through Run's last eight digits.
            string stored = LoginUserFixture.Stored("5000" + Run.Substring(Run.Length - 8));
            int account = Convert.ToInt32(UserDb.Scalar("insert into accountmaster (accountname, accountnumber, customerid, accountstatus, reviewstatus) values (:0, :1, :2, 1, 2) returning accountid",
                                                        LoginUserFixture.Stored("Agency account"), stored, customer));
            // A second account of the same customer with reviewstatus 1, which must not be listed;
            // Single at the end proves only the reviewstatus 2 account is.
            UserDb.Scalar("insert into accountmaster (accountname, accountnumber, customerid, accountstatus, reviewstatus) values (:0, :1, :2, 1, 1) returning accountid",
                          LoginUserFixture.Stored("Pending account"), LoginUserFixture.Stored("5001" + Run.Substring(Run.Length - 8)), customer);
            var dec = new LMSBankApi.DAL.clsEncr();

            Assert.Contains(Api.Get("/api/AgencyWiseDetailsApi/GetCustomerListForAgencyWiseDetails?UserId=" + Enc(1)), c => dec.DecryptStringAES((string)c["CustPkId"]) == customer.ToString());
            var accounts = Api.Get("/api/AgencyWiseDetailsApi/GetAccountListForAgencyWiseDetails?UserId=" + Enc(1))
                .Where(a => dec.DecryptStringAES((string)a["CustPkId"]) == customer.ToString()).ToList();
            // Account id and number come back AES-encrypted. The number decrypts to the stored
            // form written above.
            Assert.Equal(account.ToString(), dec.DecryptStringAES((string)accounts.Single()["AccountId"]));
            Assert.Equal(stored, dec.DecryptStringAES((string)accounts.Single()["AccountNumber"]));
        }

        [Fact]
        public void FileMappings_AUserWhoWorksForCustomersSeesOnlyTheirs()
        {
            int mine = NewCustomer(), other = NewCustomer();
            Save(Mapping(mine, "Mine", "Village"));
            Save(Mapping(other, "Other", "Village"));
            // A user of type 2 is created for this test and mapped below to one customer only.
            int user = Convert.ToInt32(UserDb.Scalar("insert into usermaster (username, email, usertype) values (:0, :1, 2) returning userid", "misc" + Run, LoginUserFixture.Stored("misc" + Run + "@lmsbank.local")));
            try
            {
                UserDb.Scalar("insert into usercustomermapping (userid, customerid) values (:0, :1) returning userid", user, mine);
                var seen = Api.Get("/api/MiscellaneousApi/GetFileMappingData?UserId=" + Enc(user)).Select(m => (int)m["CustPkId"]).Distinct().ToList();
                // The user must see mappings of the mapped customer alone, though mappings of
                // "other" exist.
                Assert.Equal(new[] { mine }, seen);
                // Asking for another customer's Excel format must give an empty list.
                Assert.Empty(Api.Get("/api/MiscellaneousApi/GenerateExcelFormat?userid=" + Enc(user) + "&CustId=" + Enc(other)));
            }
            finally
            {
                // a bare user of this test's own, kept out of the users' lists
                UserDb.Scalar("delete from usercustomermapping where userid = :0 returning userid", user);
                // The user's customer mapping is removed first, so no mapping row is left naming a
                // removed user.
                UserDb.Scalar("delete from usermaster where userid = :0 returning userid", user);
            }
        }
    

        [Fact]
        public void FileUpload_AFileThatIsNoSheetIsSetAsideAndMarkedFailed()
        {
            int customer = MappedCustomer();
            // The bytes are plain text under an .xlsx name, so reading them as a sheet fails.
            string stored = PostFile("broken_" + Run + ".xlsx", System.Text.Encoding.UTF8.GetBytes("not a sheet"));
            // Empty SchemeId and BillId are sent; the file fails on its content before they
            // matter.
            var upload = Api.Get("/api/MiscellaneousApi/GetAndInsertImportFileData?userId=" + Enc(1) + "&fileName=" + Enc(stored) + "&CustId=" + Enc(customer)
                                 + "&SchemeId=&BillId=&pageNo=1&repaireFile=0")["importedData"].First();
            Assert.Equal(stored, (string)upload["fileName"]);
            Assert.Equal("Failed", (string)upload["status"]);
            Assert.False(string.IsNullOrEmpty((string)upload["failureDetail"]));
            // A failed file is moved to the error folder made in the static constructor, under its
            // stored name.
            Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../App_Data/files/error", stored)));
        }
    }
}
