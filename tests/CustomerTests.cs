using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>The jobs of api/CustomerMasterApi, through the host.</summary>
    public class CustomerTests
    {
        static readonly string Run = DateTime.Now.Ticks.ToString().Substring(8);
        static int serial;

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
                GSTIN = gstin ?? "27AAAAA" + (Run + n).PadLeft(4, '0').Substring(0, 4) + "A1Z5",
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
                ["GSTIN"] = "27BBBBB" + Run.Substring(0, 4) + "B1Z5", ["ContactPerson"] = "Contact", ["CorporationCode"] = "PC" + Run,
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
    }
}
