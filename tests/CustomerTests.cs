using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using LMSBankApi.Controllers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>The jobs of api/CustomerMasterApi, through the host.</summary>
    public class CustomerTests
    {
        static readonly string Run = DateTime.Now.Ticks.ToString().Substring(8);
        static int serial;

        /// <summary>A GSTIN of the form the upload checks, unique to the run and n.</summary>
        static string Gstin(int n)
        {
            var digits = (Run + n.ToString("D3")).Substring(Run.Length + 3 - 9);
            return "27" + new string(digits.Substring(0, 5).Select(d => (char)('A' + d - '0')).ToArray()) + digits.Substring(5, 4) + "A1Z5";
        }

        static string Q(string plain) { return Uri.EscapeDataString(Api.Field(plain)); }
        static string Plain(JToken encrypted) { return new LMSBankApi.DAL.clsEncr().DecryptStringAES((string)encrypted); }

        /// <summary>A new customer through SaveCustomerMasterDetailsGlms; answers the saved model.</summary>
        internal static JToken NewCustomer(string name = null, string gstin = null)
        {
            int n = System.Threading.Interlocked.Increment(ref serial);
            var id = "C" + Run + n;
            return Api.Post("/api/CustomerMasterApi/SaveCustomerMasterDetailsGlms", new
            {
                CustPkId = Api.Field("0"),
                CustomerType = "REAT",
                CustomerId = Api.Field(id),
                BranchName = "Mumbai Main",
                CustomerName = name ?? "Customer " + Run + " " + n,
                GSTIN = gstin ?? Gstin(n),
                ContactPerson = "Contact " + n,
                CorporationCode = "CC" + Run + n,
                DateOfEshtablishment = "2001-02-03",
                Description = "Made by CustomerTests",
                LoggedInUser = Api.Field("1"),
                Status = "2",
                ReviewStatus = 0,
                CountryId = 1, StateId = 1, CityId = 2,
                ModelType = "2",
                TransactionProcess = 1,
                numberOfSignatories = 1,
                accountNumber = Api.Field("1234567890" + n),
                accountHolderName = "Holder " + n,
                iFSCCode = "LMSB0000001",
            });
        }

        static JToken List(string customerName, string editCustomerId = "0")
        {
            return Api.Get("/api/CustomerMasterApi/GetCustomerMasterData?Userid=" + Q("1") + "&editCustomerId=" + Q(editCustomerId) +
                           "&PageNo=" + Q("1") + "&PageSize=" + Q("10") + "&CustomerName=" + Q(customerName) +
                           "&GSTIN=&CorpCode=&ModelType=&CreatedBy=&CreateDate=&requestType=&status=&SortOrder=");
        }

        [Fact]
        public void SaveListAndView_ANewCustomerGoesToTheCheckerAndIsListedAndShown()
        {
            var name = "Save View " + Run;
            var saved = NewCustomer(name);
            Assert.Equal("Customer information has been sent to checker for review", (string)saved["msg"]);
            var id = Plain(saved["CustPkId"]);
            Assert.True(int.Parse(id) > 0);

            var listed = List(name).Single();
            Assert.Equal(id, Plain(listed["CustPkId"]));
            Assert.Equal("Pending", (string)listed["Status"]);
            Assert.Equal("Add", (string)listed["RequestType"]);
            Assert.Equal("Maharashtra", (string)listed["State"]);
            Assert.Equal(1, (int)listed["CustomerListCount"]);

            var shown = Api.Get("/api/CustomerMasterApi/GetEditedCustomerMasterValues?customerId=" + Q(id));
            Assert.Equal(name, (string)shown["CustomerName"]);
            Assert.Equal("2001-02-03", (string)shown["DateOfEshtablishment"]);
            Assert.Equal("Pending", (string)shown["Status"]);
            Assert.Equal(1, (int)shown["ReviewStatus"]);
            Assert.StartsWith("1234567890", Plain(shown["accountNumber"]));
        }

        [Fact]
        public void SaveGlms_ADuplicateGstinIsRefusedWithItsMessage()
        {
            var first = NewCustomer();
            var again = NewCustomer(null, (string)first["GSTIN"]);
            Assert.Equal("GST Number already exists.", (string)again["msg"]);
            Assert.Empty(List((string)again["CustomerName"]));
        }

        [Fact]
        public void SaveCustomerMasterDetails_AddsAndEditsWithTheCheckersDecision()
        {
            var name = "Plain Save " + Run;
            var body = new JObject
            {
                ["CustPkId"] = "0", ["CustomerId"] = "P" + Run, ["BranchName"] = "Pune Camp", ["CustomerName"] = name,
                ["GSTIN"] = Gstin(900), ["ContactPerson"] = "Contact", ["CorporationCode"] = "PC" + Run,
                ["DateOfEshtablishment"] = "2010-05-06", ["EmailId"] = "cust" + Run + "@example.org", ["MobileNumber"] = "9876543210",
                ["Address1"] = "Line 1", ["Address2"] = "Line 2", ["CountryId"] = 1, ["StateId"] = 2, ["CityId"] = 4,
                ["Pincode"] = "380001", ["Description"] = "d", ["LoggedInUser"] = Api.Field("1"), ["Status"] = "2",
                ["SweepExecutionApproval"] = "1", ["FundDisbursementApproval"] = "0",
            };
            var saved = Api.Post("/api/CustomerMasterApi/SaveCustomerMasterDetails", body);
            var id = Plain(saved["CustPkId"]);
            Assert.Equal("Pending", (string)List(name).Single()["Status"]);

            // the checker approves the addition: Status 1, ReviewStatus 2
            body["CustPkId"] = id; body["Status"] = "1"; body["ReviewStatus"] = 2; body["LoggedInUser"] = Api.Field("1");
            Assert.Equal("Customer verified Successfully", (string)Api.Post("/api/CustomerMasterApi/SaveCustomerMasterDetails", body)["msg"]);
            var listed = List(name).Single();
            Assert.Equal("Active", (string)listed["Status"]);
            Assert.Equal("Ahmedabad", (string)listed["City"]);
        }

        static string Id(JToken saved) { return Plain(saved["CustPkId"]); }

        [Fact]
        public void EditDeleteAndAudit_FollowTheCheckerAndAreRecorded()
        {
            var saved = NewCustomer();
            var id = Id(saved);
            var name = (string)saved["CustomerName"];
            // bulk authorization approves the pending addition
            Api.Post("/api/CustomerMasterApi/CustomerBulkAuthorize?UserId=" + Q("1") + "&AuthorizeStatus=1",
                     new[] { new { CustPkId = id, ReviewStatus = 1 } });
            Assert.Equal("Active", (string)List(name).Single()["Status"]);

            // a maker's edit goes to the checker, who rejects it through the bulk authorization
            var edit = (JObject)saved;
            edit["CustPkId"] = Api.Field(id); edit["CustomerId"] = Api.Field((string)saved["CustomerId"]);
            edit["LoggedInUser"] = Api.Field("1"); edit["accountNumber"] = null;
            edit["ContactPerson"] = "Changed Contact"; edit["Status"] = "2";
            Api.Post("/api/CustomerMasterApi/SaveCustomerMasterDetailsGlms", edit);
            var listed = List(name).Single();
            Assert.Equal("Edit", (string)listed["RequestType"]);
            Assert.Equal("Pending", (string)listed["Status"]);
            Api.Post("/api/CustomerMasterApi/CustomerBulkAuthorize?UserId=" + Q("1") + "&AuthorizeStatus=0",
                     new[] { new { CustPkId = id, ReviewStatus = 4 } });
            Assert.Equal("Rejected", (string)List(name).Single()["Status"]);

            var audit = Api.Get("/api/CustomerMasterApi/GetCustomerAuditHistory?CustPKId=" + Q(id) + "&loginUserId=" + Q("1"));
            Assert.Contains(audit, a => (string)a["action"] == "Add" && (string)a["fieldValue"] == "customername" && (string)a["newValue"] == name);
            Assert.Contains(audit, a => (string)a["action"] == "Edit" && (string)a["fieldValue"] == "contactperson" && (string)a["newValue"] == "Changed Contact");
            var changed = Api.Get("/api/CustomerMasterApi/GetCreatedNUpatedDateOfCustomerMaster?customerId=" + Q(id));
            Assert.Equal(2, changed.Count());
            Assert.Equal("admin ", (string)changed[0]["UserName"]);

            // deleting an approved customer goes to the checker; approving it removes the customer
            Assert.Equal("Deleted Customer has been sent for checker review.",
                         (string)Api.Get("/api/CustomerMasterApi/DeleteCustomer?customerId=" + Q(id) + "&LoggedInUser=" + Q("1")));
            Assert.Equal("Delete", (string)List(name).Single()["RequestType"]);
            Api.Post("/api/CustomerMasterApi/CustomerBulkAuthorize?UserId=" + Q("1") + "&AuthorizeStatus=1",
                     new[] { new { CustPkId = id, ReviewStatus = 7 } });
            Assert.Empty(List(name));
            Assert.Contains(Api.Get("/api/CustomerMasterApi/GetCustomerAuditHistory?CustPKId=" + Q(id) + "&loginUserId=" + Q("1")),
                            a => (string)a["action"] == "Delete");
        }

        [Fact]
        public void DeleteCustomer_ANeverApprovedCustomerGoesAtOnce()
        {
            var saved = NewCustomer();
            Assert.Equal("Customer deleted successfully.",
                         (string)Api.Get("/api/CustomerMasterApi/DeleteCustomer?customerId=" + Q(Id(saved)) + "&LoggedInUser=" + Q("1")));
            Assert.Empty(List((string)saved["CustomerName"]));
        }

        [Fact]
        public void PickLists_ShowActiveCustomersAndTheOneAsked()
        {
            var active = NewCustomer();
            var activeId = Id(active);
            Api.Post("/api/CustomerMasterApi/CustomerBulkAuthorize?UserId=" + Q("1") + "&AuthorizeStatus=1",
                     new[] { new { CustPkId = activeId, ReviewStatus = 1 } });
            var pending = NewCustomer();
            var pendingId = Id(pending);
            Func<JToken, string, bool> has = (list, id) => list.Any(c => Plain(c["CustPkId"]) == id);

            var all = Api.Get("/api/CustomerMasterApi/GetCustomerMasterList");
            Assert.True(has(all, activeId) && !has(all, pendingId));
            var drop = Api.Get("/api/CustomerMasterApi/GetCustomerListForDropdown?Id=" + Q("0") + "&UserId=" + Q("1"));
            Assert.True(has(drop, activeId) && !has(drop, pendingId));
            var link = Api.Get("/api/CustomerMasterApi/GetCustomerNameForACLINK?Userid=" + Q("1") + "&editCustomerId=" + Q("0") + "&moduleName=");
            Assert.True(has(link, activeId) && !has(link, pendingId));
            var one = Api.Get("/api/CustomerMasterApi/GetCustomerNameForACLINK?Userid=" + Q("1") + "&editCustomerId=" + Q(pendingId) + "&moduleName=").Single();
            Assert.Equal("Pending", (string)one["Status"]);
            var codes = Api.Get("/api/CustomerMasterApi/GetCustomerCorporationCode?Userid=" + Q("1") + "&editCustomerId=" + Q(activeId)).Single();
            Assert.Equal((string)active["CorporationCode"], (string)codes["CorporationCode"]);

            var export = Api.Get("/api/CustomerMasterApi/GetCustomerMasterExport?Userid=" + Q("1"));
            var row = export.Single(c => Plain(c["CustPkId"]) == pendingId);
            Assert.Equal((string)pending["CustomerName"], (string)row["CustomerName"]);
        }

        [Fact]
        public void CheckCorporationCodeExists_CountsOtherCustomersOnly()
        {
            var saved = NewCustomer();
            var code = (string)saved["CorporationCode"];
            Func<string, string, int> check = (c, id) => (int)Api.Get("/api/CustomerMasterApi/CheckCorporationCodeExists?Code=" + Q(c) + "&Id=" + Q(id));
            Assert.Equal(1, check(code.ToLower(), "0"));
            Assert.Equal(0, check(code, Id(saved)));
            Assert.Equal(0, check("NOSUCH" + Run, "0"));
        }
    }
}
