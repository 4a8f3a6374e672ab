using System;
using System.Linq;
using LMSBankApi.DAL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>
    /// Reports (2): api/DynamicReportApi (definitions saved, their filters, their run) and the
    /// api/ReportsApi reports of ReportsOrclBAL.6 to .10.
    /// </summary>
    public class ReportTests2
    {
        const string Dyn = "/api/DynamicReportApi/", Rep = "/api/ReportsApi/";
        static readonly clsEncr Enc = new clsEncr();
        static string E(string plain) { return Uri.EscapeDataString(Api.Field(plain)); }
        static readonly string Run = DateTime.Now.Ticks.ToString().Substring(8);

        const string StatesQuery = "select c.countryname \"Country\", s.statename \"State\" from statemaster s " +
            "join countrymaster c on c.countryid = s.countryid order by s.statename";

        static int Define(string name)
        {
            var saved = Api.Post(Dyn + "SubmitReportConfig", new { ReportName = name, ReportHeader = "States " + Run,
                ReportDescription = "States of each country", ReportQuery = StatesQuery });
            Assert.Equal(new[] { "Country", "State" }, saved["ReportColumns"].Select(c => (string)c).ToArray());
            return (int)saved["ReportId"];
        }

        [Fact]
        public void DynamicReport_SavedWithFiltersListedAndRunByPageAndFilter()
        {
            string name = "States " + Run;
            int id = Define(name);
            Assert.Equal(id, Define(name));
            Assert.Equal("Report parameters saved successfully", (string)Api.Post(Dyn + "SubmitReportParameter",
                new { ReportId = id, ReportParameter = "[State:Dropdown]|[Country:Textbox]" }));
            Assert.Contains(Api.Get(Dyn + "getAllReportsConfig"), r => (int)r["ReportId"] == id && (string)r["ReportName"] == name);

            var page = Api.Post(Dyn + "GetReportData", new { ReportId = id, PageNo = 1, PageSize = 2, SortValue = "", LoginUserId = "1" });
            Assert.Equal(2, JArray.Parse((string)page["ReportData"]).Count);
            int total = (int)page["TotalNoOfRecords"];
            Assert.True(total >= 3);
            Assert.Equal(total, JArray.Parse((string)page["ReportAllData"]).Count);
            Assert.Equal("States " + Run, (string)page["ReportHeader"]);
            var filters = (JArray)page["ReportsFilters"];
            Assert.Equal(new[] { "State", "Country" }, filters.Select(f => (string)f["ParamName"]).ToArray());
            Assert.Contains("Gujarat", filters[0]["allDrpValues"].Select(v => (string)v));

            var one = Api.Post(Dyn + "GetReportData", new { ReportId = id, PageNo = 1, PageSize = 10, SortValue = "desc",
                columnName = "State", LoginUserId = "1", ReportsFilters = new[] {
                    new { ParamName = "State", ParamType = "Dropdown", ParamValue = "Gujarat", drpValues = new string[0] },
                    new { ParamName = "Country", ParamType = "Textbox", ParamValue = "India", drpValues = new string[0] } } });
            Assert.Equal(1, (int)one["TotalNoOfRecords"]);
            Assert.Equal("Gujarat", (string)JArray.Parse((string)one["ReportData"])[0]["State"]);
        }

        [Fact]
        public void DynamicReport_UnknownIdSavesNoFiltersAndRunsEmpty()
        {
            Assert.Equal("Report not found", (string)Api.Post(Dyn + "SubmitReportParameter", new { ReportId = -5, ReportParameter = "[State:Dropdown]" }));
            var none = Api.Post(Dyn + "GetReportData", new { ReportId = -5, PageNo = 1, PageSize = 10, SortValue = "" });
            Assert.Equal(0, (int)none["TotalNoOfRecords"]);
            Assert.Null((string)none["ReportData"]);
        }
        [Fact]
        public void TransactionReportPickers_ListTheCustomersAndTheirAccounts()
        {
            var customer = VendorData.ActiveCustomer();
            string number = "7712" + Run, name = "Report Account " + Run;
            int account = Convert.ToInt32(UserDb.Scalar(
                "insert into accountmaster (accountname, accountnumber, accounttype, customerid, branchid, bankname, accountstatus, reviewstatus, dstcd) " +
                "values (:p0, :p1, 'Current', :p2, 2, 'LMS Bank', 1, 1, '518') returning accountid", Enc.Encrypt(name), Enc.Encrypt(number), customer.Item1));

            var listed = Api.Get(Rep + "GetCustomerListForTransactionReport?Userid=" + E("1")).Single(c => (string)c["CustomerName"] == customer.Item2);
            Assert.Equal(customer.Item1.ToString(), Enc.DecryptStringAES((string)listed["CustPkId"]));
            Assert.Equal("Active", (string)listed["Status"]);

            var accounts = Api.Get(Rep + "GetAccountNumbers?userId=" + E("1") + "&CustID=" + E(customer.Item1.ToString()));
            Assert.Equal(number, Enc.DecryptStringAES((string)accounts.Single()["AccountNumber"]));
            Assert.Equal(name, (string)accounts.Single()["AccountName"]);

            var nssh = Api.Get(Rep + "GetAccountNumbersForNSSH?userId=" + E("1")).Single(a => Enc.DecryptStringAES((string)a["AccountId"]) == account.ToString());
            Assert.Equal(customer.Item1.ToString(), Enc.DecryptStringAES((string)nssh["CustomerId"]));
            Assert.Contains(number + "-" + name, Api.Get(Rep + "GetAccountList?UserId=" + E("1")).Select(a => (string)a));

            var district = Api.Get(Rep + "GetDistrictList?userId=" + E("1") + "&CustID=" + E(customer.Item1.ToString())).Single();
            Assert.Equal("Nagpur", Enc.DecryptStringAES((string)district["DistrictName"]));
            Assert.True(Api.Get(Rep + "GetDistrictList?userId=" + E("1") + "&CustID=").Count() > 1);
        }
        [Fact]
        public void RoleAuditHistory_ListsTheRolesChangesByAction()
        {
            string name = "Audited " + Run;
            string id = (string)Api.Post("/api/RoleMasterApi/CreateRole", new { roleID = "0", roleName = name, isActive = "1", userId = 1, roleModules = new object[0] })["roleID"];
            Api.Post("/api/RoleMasterApi/CreateRole", new { roleID = id, roleName = name + " B", isActive = "1", userId = 1, roleModules = new object[0] });
            Func<string, JToken> audit = action => Api.Get(Rep + "fnGetRoleMasterAuditHistory?RoleId=" + Uri.EscapeDataString(id) + "&loginUserId=" + E("1") +
                "&createdDate=" + DateTime.Now.ToString("yyyy-MM-dd") + "&pageNo=1&pageSize=10&roleName=&action=" + action + "&createdBy=");

            var edits = audit("Edit");
            var rename = edits.Single(r => (string)r["fieldValue"] == "Role Name");
            Assert.Equal(new[] { name, name + " B", "Edit" }, new[] { (string)rename["oldValue"], (string)rename["newValue"], (string)rename["action"] });
            Assert.Equal(edits.Count(), (int)rename["TotalCount"]);
            Assert.Equal(new[] { "Add", "Add" }, audit("Add").Select(r => (string)r["action"]).ToArray());
            Assert.Equal(3, audit("").Count());
        }

        [Fact]
        public void PayeeAuditHistories_ListThePayeesChanges()
        {
            string name = "Audit Payee " + Run;
            foreach (var table in new[] { "payee", "aeoandiecpayee" })
            {
                int payee = Convert.ToInt32(UserDb.Scalar("insert into " + table + "master (payeename) values (:p0) returning payeeid", Enc.Encrypt(name)));
                UserDb.Scalar("insert into " + table + "audithistory (payeeid, fieldname, oldvalue, newvalue, action, createdby) values (:p0, 'Mobile Number', :p1, :p2, 1, 1)",
                    payee, Enc.Encrypt("9000000001"), Enc.Encrypt("9000000002"));
                string path = table == "payee" ? "GetPayeeAuditHistory?action=Edit" : "fnGetAEOIECPayeeAuditHistory?actionName=Edit";
                var row = Api.Get(Rep + path + "&PayeeId=" + E(payee.ToString()) + "&loginUserId=" + E("1") + "&createdDate=undefined&pageNo=1&pageSize=10&payeeName=" + Uri.EscapeDataString(name)).Single();
                Assert.Equal(new[] { name, "Mobile Number", "9000000001", "9000000002", "Edit" },
                    new[] { (string)row["PayeeName"], (string)row["fieldValue"], (string)row["oldValue"], (string)row["newValue"], (string)row["action"] });
            }
        }
        [Fact]
        public void InterestReport_SumsEachMonthsDebitInterestOfTheYear()
        {
            UserDb.Scalar("insert into debitinterest (transactionid, customerid, interest, trandate) values (:p0, 1, 12.5, timestamp '2026-05-10 10:00')", "RPT" + Run);
            var year = Api.Get(Rep + "GetInterestReport?Financialyear=2026-2027");
            Assert.Equal(12, year["Labels"].Count());
            Assert.Equal("May-2026", (string)year["Labels"][1]);
            Assert.True((decimal)year["Data"][1] >= 12.5m);
            Assert.Empty(Api.Get(Rep + "GetInterestReport?Financialyear=1900-1901")["Labels"]);
        }
        [Fact]
        public void ReportExports_QueuedAndListedForTheirUserByReport()
        {
            string filters = "?ulbName=Ulb" + Run + "&Childid=&debitAccountNumber=100000000003&creditAccountNumber=&fromDate=2026-04-01&toDate=2026-04-30" +
                "&status=Success&transactionMode=&referenceNumber=&PaymentType=&Filename=&ServiceStatus=&createdDate=&createdBy=" + E("1") + "&TotalCount=5";
            // each report's save and list actions
            var reports = new[] { "Project", "Transaction", "AdjustmentTransaction", "AOEANDIEC", "Admin" };
            var lists = new[] { "GetTransactionExportProjectReportUser", "GetTransactionExportSweepReportUser", "GetAdjustmentTransactionExportReportUser",
                "GetTransactionExportAOEANDIECReportUser", "GetTransactionExportAdminReportUser" };
            Func<int[]> counts = () => lists.Select(l => Api.Get(Rep + l + "?UserId=" + E("1")).Count()).ToArray();
            var before = counts();
            for (int i = 0; i < reports.Length; i++)
            {
                Assert.Equal("Please come after sometime.", (string)Api.Get(Rep + "Save" + reports[i] + "ReportExportDetails" + filters));
                Assert.Equal(before.Select((n, k) => n + (k <= i ? 1 : 0)), counts());
            }
            Assert.Equal(Enc.Encrypt("100000000003"), (string)UserDb.Scalar("select debitaccountnumber from reportexportqueue where ulbname = :p0 and reporttype = 'PROJECT'", "Ulb" + Run));
        }
    }
}
