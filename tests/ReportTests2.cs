/*
 * Exercises the saved dynamic report definitions and the report, audit-history and export
 * endpoints over HTTP, with a few calls made straight to the reports service. Each test seeds its
 * own rows, either through other APIs or through direct SQL on UserDb, and tags them with the
 * shared Run suffix so it can pick them out of lists that also hold other data. It then reads them
 * back through the endpoint under test and compares fields, counts and paging. Encrypted columns
 * are written with Enc.Encrypt and read back with Enc.DecryptStringAES, and request values go
 * through Api.Field. Users and files that a test creates only for itself are removed in finally
 * blocks.
 */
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
        /// <summary>
        /// Route prefixes for the two controllers; every request path in the class is one of these
        /// plus an action name.
        /// </summary>
        const string Dyn = "/api/DynamicReportApi/", Rep = "/api/ReportsApi/";
        /// <summary>
        /// One shared instance; every test uses it both to encrypt seeded column values and to
        /// decrypt what the endpoints return.
        /// </summary>
        static readonly clsEncr Enc = new clsEncr();
        /// <summary>
        /// Puts a plain value through Api.Field and then URL-escapes the result, so that whatever
        /// Api.Field produces is safe to place in a query string.
        /// </summary>
        static string E(string plain) { return Uri.EscapeDataString(Api.Field(plain)); }
        /// <summary>
        /// Set once when the class loads and shared by all its tests. It keeps the characters of
        /// the tick count from index 8 on: with ticks 638500000012345678 this gives 0012345678. The
        /// suffix changes with the clock, so names and numbers from separate runs differ.
        /// </summary>
        static readonly string Run = DateTime.Now.Ticks.ToString().Substring(8);

        const string StatesQuery = "select c.countryname \"Country\", s.statename \"State\" from statemaster s " +
            "join countrymaster c on c.countryid = s.countryid order by s.statename";

        /// <summary>
        /// Saves a report definition under the given name with StatesQuery. It checks that the
        /// server derived the two column names from the query, then returns the id it assigned.
        /// </summary>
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
            // Saving a second time under the same name must give back the first id and must not
            // add a new definition.
            Assert.Equal(id, Define(name));
            Assert.Equal("Report parameters saved successfully", (string)Api.Post(Dyn + "SubmitReportParameter",
                new { ReportId = id, ReportParameter = "[State:Dropdown]|[Country:Textbox]" }));
            Assert.Contains(Api.Get(Dyn + "getAllReportsConfig"), r => (int)r["ReportId"] == id && (string)r["ReportName"] == name);

            // Page 1 with a size of 2 and no sort or filters: ReportData holds just this page,
            // while ReportAllData holds every row.
            var page = Api.Post(Dyn + "GetReportData", new { ReportId = id, PageNo = 1, PageSize = 2, SortValue = "", LoginUserId = "1" });
            // ReportData is a JSON string inside the JSON response, so it is parsed a second time
            // before its rows are counted.
            Assert.Equal(2, JArray.Parse((string)page["ReportData"]).Count);
            int total = (int)page["TotalNoOfRecords"];
            // The state table needs at least three rows, so that a page of two is a real cut of
            // the result.
            Assert.True(total >= 3);
            Assert.Equal(total, JArray.Parse((string)page["ReportAllData"]).Count);
            Assert.Equal("States " + Run, (string)page["ReportHeader"]);
            var filters = (JArray)page["ReportsFilters"];
            Assert.Equal(new[] { "State", "Country" }, filters.Select(f => (string)f["ParamName"]).ToArray());
            // The dropdown filter comes with its list of choices, which includes the state used as
            // a filter value below.
            Assert.Contains("Gujarat", filters[0]["allDrpValues"].Select(v => (string)v));

            // Both filters at once, sorted descending on State. Together they must narrow the
            // result to a single row.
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
            // An id with no definition makes the parameter save answer with a message and not an
            // error.
            Assert.Equal("Report not found", (string)Api.Post(Dyn + "SubmitReportParameter", new { ReportId = -5, ReportParameter = "[State:Dropdown]" }));
            var none = Api.Post(Dyn + "GetReportData", new { ReportId = -5, PageNo = 1, PageSize = 10, SortValue = "" });
            Assert.Equal(0, (int)none["TotalNoOfRecords"]);
            // The cast of a missing or null token gives null, so this checks that no data string
            // was returned at all.
            Assert.Null((string)none["ReportData"]);
        }
        [Fact]
        public void TransactionReportPickers_ListTheCustomersAndTheirAccounts()
        {
            var customer = VendorData.ActiveCustomer();
            string number = "7712" + Run, name = "Report Account " + Run;
            // Adds an account directly, with an encrypted name and number, and keeps its id so it
            // can be found in the NSSH list below.
            int account = Convert.ToInt32(UserDb.Scalar(
                "insert into accountmaster (accountname, accountnumber, accounttype, customerid, branchid, bankname, accountstatus, reviewstatus, dstcd) " +
                "values (:p0, :p1, 'Current', :p2, 2, 'LMS Bank', 1, 1, '518') returning accountid", Enc.Encrypt(name), Enc.Encrypt(number), customer.Item1));

            // Single fails if the customer's name appears more than once or not at all in the
            // picker list.
            var listed = Api.Get(Rep + "GetCustomerListForTransactionReport?Userid=" + E("1")).Single(c => (string)c["CustomerName"] == customer.Item2);
            // The customer id comes back encrypted, so it is decrypted before comparison.
            Assert.Equal(customer.Item1.ToString(), Enc.DecryptStringAES((string)listed["CustPkId"]));
            Assert.Equal("Active", (string)listed["Status"]);

            var accounts = Api.Get(Rep + "GetAccountNumbers?userId=" + E("1") + "&CustID=" + E(customer.Item1.ToString()));
            Assert.Equal(number, Enc.DecryptStringAES((string)accounts.Single()["AccountNumber"]));
            Assert.Equal(name, (string)accounts.Single()["AccountName"]);

            // This list has no customer filter, so the row is picked by its decrypted account id.
            var nssh = Api.Get(Rep + "GetAccountNumbersForNSSH?userId=" + E("1")).Single(a => Enc.DecryptStringAES((string)a["AccountId"]) == account.ToString());
            Assert.Equal(customer.Item1.ToString(), Enc.DecryptStringAES((string)nssh["CustomerId"]));
            // The plain account list joins number and name with a hyphen, for example 7712…
            // followed by -Report Account ….
            Assert.Contains(number + "-" + name, Api.Get(Rep + "GetAccountList?UserId=" + E("1")).Select(a => (string)a));

            var district = Api.Get(Rep + "GetDistrictList?userId=" + E("1") + "&CustID=" + E(customer.Item1.ToString())).Single();
            Assert.Equal("Nagpur", Enc.DecryptStringAES((string)district["DistrictName"]));
            // With an empty CustID the district list is not narrowed to one customer and returns
            // more than one row.
            Assert.True(Api.Get(Rep + "GetDistrictList?userId=" + E("1") + "&CustID=").Count() > 1);
        }
        [Fact]
        public void RoleAuditHistory_ListsTheRolesChangesByAction()
        {
            string name = "Audited " + Run;
            // A roleID of "0" creates the role; the id in the response is then used to rename it,
            // which records an Edit.
            string id = (string)Api.Post("/api/RoleMasterApi/CreateRole", new { roleID = "0", roleName = name, isActive = "1", userId = 1, roleModules = new object[0] })["roleID"];
            Api.Post("/api/RoleMasterApi/CreateRole", new { roleID = id, roleName = name + " B", isActive = "1", userId = 1, roleModules = new object[0] });
            // The created date is always today, and roleName is always blank. An empty action or
            // createdBy leaves that filter off.
            Func<string, string, JToken> audit = (action, createdBy) => Api.Get(Rep + "fnGetRoleMasterAuditHistory?RoleId=" + Uri.EscapeDataString(id) + "&loginUserId=" + E("1") +
                "&createdDate=" + DateTime.Now.ToString("yyyy-MM-dd") + "&pageNo=1&pageSize=10&roleName=&action=" + action + "&createdBy=" + createdBy);

            var edits = audit("Edit", "");
            // Among the edit rows, the one for the name field carries the old and new names.
            var rename = edits.Single(r => (string)r["fieldValue"] == "Role Name");
            Assert.Equal(new[] { name, name + " B", "Edit" }, new[] { (string)rename["oldValue"], (string)rename["newValue"], (string)rename["action"] });
            // TotalCount on a row is the size of the whole filtered result; here it equals the
            // number of edit rows returned.
            Assert.Equal(edits.Count(), (int)rename["TotalCount"]);
            // Creating the role logs two Add rows.
            Assert.Equal(new[] { "Add", "Add" }, audit("Add", "").Select(r => (string)r["action"]).ToArray());
            // With no action filter the history has three rows: the two Adds and one Edit.
            Assert.Equal(3, audit("", "").Count());
            // the created-by filter takes the changing user's id
            Assert.Equal(3, audit("", E("1")).Count());
            // User 2 made none of these changes, so filtering on that user leaves nothing.
            Assert.Empty(audit("", E("2")));
        }

        [Fact]
        public void PayeeAuditHistories_ListThePayeesChanges()
        {
            string name = "Audit Payee " + Run;
            // The two payee kinds share a layout, so the same inserts run against <prefix>master
            // and <prefix>audithistory.
            foreach (var table in new[] { "payee", "aeoandiecpayee" })
            {
                int payee = Convert.ToInt32(UserDb.Scalar("insert into " + table + "master (payeename) values (:p0) returning payeeid", Enc.Encrypt(name)));
                UserDb.Scalar("insert into " + table + "audithistory (payeeid, fieldname, oldvalue, newvalue, action, createdby) values (:p0, 'Mobile Number', :p1, :p2, 1, 1)",
                    payee, Enc.Encrypt("9000000001"), Enc.Encrypt("9000000002"));
                // The two endpoints take the action under different parameter names, action and
                // actionName.
                string path = table == "payee" ? "GetPayeeAuditHistory?action=Edit" : "fnGetAEOIECPayeeAuditHistory?actionName=Edit";
                // The literal "undefined" is sent as the created date. Single requires the name,
                // id and action filters to leave exactly this one history row.
                var row = Api.Get(Rep + path + "&PayeeId=" + E(payee.ToString()) + "&loginUserId=" + E("1") + "&createdDate=undefined&pageNo=1&pageSize=10&payeeName=" + Uri.EscapeDataString(name)).Single();
                Assert.Equal(new[] { name, "Mobile Number", "9000000001", "9000000002", "Edit" },
                    new[] { (string)row["PayeeName"], (string)row["fieldValue"], (string)row["oldValue"], (string)row["newValue"], (string)row["action"] });
            }
        }
        [Fact]
        public void InterestReport_SumsEachMonthsDebitInterestOfTheYear()
        {
            // One debit-interest row of 12.5 dated 10 May 2026, inside the 2026-2027 financial
            // year.
            UserDb.Scalar("insert into debitinterest (transactionid, customerid, interest, trandate) values (:p0, 1, 12.5, timestamp '2026-05-10 10:00')", "RPT" + Run);
            var year = Api.Get(Rep + "GetInterestReport?Financialyear=2026-2027");
            // The year is reported as twelve monthly labels, with Data holding one sum per label.
            Assert.Equal(12, year["Labels"].Count());
            Assert.Equal("May-2026", (string)year["Labels"][1]);
            // Index 1 is May 2026, the second label. The check uses ">=" because other rows of the
            // same month also add to the sum.
            Assert.True((decimal)year["Data"][1] >= 12.5m);
            // A year with no interest rows returns no labels at all, rather than twelve zeros.
            Assert.Empty(Api.Get(Rep + "GetInterestReport?Financialyear=1900-1901")["Labels"]);
        }
        [Fact]
        public void ReportExports_QueuedAndListedForTheirUserByReport()
        {
            string filters = "?ulbName=Ulb" + Run + "&Childid=&debitAccountNumber=100000000003&creditAccountNumber=&fromDate=2026-04-01&toDate=2026-04-30" +
                "&status=Success&transactionMode=&referenceNumber=&PaymentType=&Filename=&ServiceStatus=&createdDate=&createdBy=" + E("1") + "&TotalCount=5";
            // each report's save and list actions
            var reports = new[] { "Project", "Transaction", "AdjustmentTransaction", "AOEANDIEC", "Admin" };
            // Listed in the same order as reports: entry k lists the exports saved by reports[k].
            var lists = new[] { "GetTransactionExportProjectReportUser", "GetTransactionExportSweepReportUser", "GetAdjustmentTransactionExportReportUser",
                "GetTransactionExportAOEANDIECReportUser", "GetTransactionExportAdminReportUser" };
            // Reads how many exports user 1 has in each list, in the order of lists.
            Func<int[]> counts = () => lists.Select(l => Api.Get(Rep + l + "?UserId=" + E("1")).Count()).ToArray();
            var before = counts();
            for (int i = 0; i < reports.Length; i++)
            {
                // Each save answers with the same waiting message, so success is judged by the
                // list counts, not by the reply.
                Assert.Equal("Please come after sometime.", (string)Api.Get(Rep + "Save" + reports[i] + "ReportExportDetails" + filters));
                // After saving report i, lists 0 to i must each be one higher than before and the
                // rest unchanged. For example, at i = 1, lists 0 and 1 are up by one and lists 2
                // to 4 are the same, so each save lands in its own list only.
                Assert.Equal(before.Select((n, k) => n + (k <= i ? 1 : 0)), counts());
            }
            // The queue stores the debit account encrypted. The comparison holds only if
            // Enc.Encrypt gives the same text each time for the same input.
            Assert.Equal(Enc.Encrypt("100000000003"), (string)UserDb.Scalar("select debitaccountnumber from reportexportqueue where ulbname = :p0 and reporttype = 'PROJECT'", "Ulb" + Run));
        }

        // ---- cashbook, transaction and payment reports, audit histories ----

        /// <summary>A new active customer (id, name) with one account of the given number and name.</summary>
        static Tuple<int, string, int> CustomerAccount(string number, string name)
        {
            var customer = VendorData.ActiveCustomer();
            int account = Convert.ToInt32(UserDb.Scalar(
                "insert into accountmaster (accountname, accountnumber, accounttype, customerid, branchid, bankname, accountstatus, reviewstatus, currentbalance) " +
                "values (:p0, :p1, 'Current', :p2, 2, 'LMS Bank', 1, 1, 900) returning accountid", Enc.Encrypt(name), Enc.Encrypt(number), customer.Item1));
            return Tuple.Create(customer.Item1, customer.Item2, account);
        }

        /// <summary>
        /// Read on every use, so it follows the clock; it is in the yyyy-MM-dd form the report
        /// filters take.
        /// </summary>
        static string Today { get { return DateTime.Now.ToString("yyyy-MM-dd"); } }

        [Fact]
        public void CashbookReport_ListsTheAccountsEntriesByCustomerTypeAndDay()
        {
            string number = "7713" + Run, name = "Cashbook Account " + Run;
            var acc = CustomerAccount(number, name);
            // Posts one debit of 12.5 and one credit of 40 against the new account through the
            // cashbook add action.
            foreach (var entry in new[] { Tuple.Create("Dr", 12.5), Tuple.Create("Cr", 40.0) })
                Api.Post("/api/PaymentCashbookApi/GetCashbook", new { userId = Api.Field("1"), Action = "add", DRCR = entry.Item1, DebitAccountId = acc.Item3,
                    Amount = entry.Item2, Comments = "Cash " + Run, PageNo = 1, PageSize = 10 });
            // The account name filter is fixed to this test's account. The customer may be given
            // as an id or as a name, and an empty DRCR leaves that filter off.
            Func<string, string, string, JToken> report = (customer, drcr, from) => Api.Get(Rep + "GetAllCashbookReport?Customer=" + Uri.EscapeDataString(customer) +
                "&CustAccountName=" + Uri.EscapeDataString(name) + "&DRCR=" + drcr + "&FromDate=" + from + "&ToDate=" + Today + "&userId=" + E("1"));

            var rows = report(acc.Item1.ToString(), "", Today);
            // Both entries come back, credit first, so rows[1] is the debit.
            Assert.Equal(new[] { "Cr", "Dr" }, rows.Select(r => (string)r["DRCR"]).ToArray());
            var dr = rows[1];
            Assert.Equal(new[] { acc.Item2, acc.Item1.ToString(), acc.Item3.ToString(), name, number, "Cash " + Run },
                new[] { (string)dr["Customer"], (string)dr["CustomerId"], (string)dr["CustomerAccountId"], (string)dr["CustomerAccountName"],
                        (string)dr["CustomerAccountNumber"], (string)dr["Comments"] });
            // The entry amount is shown next to the account's current balance, which is still the
            // seeded 900.
            Assert.Equal(new[] { 12.5, 900 }, new[] { (double)dr["Amount"], (double)dr["CurrentBalance"] });
            Assert.Equal(DateTime.Now.Date, ((DateTime)dr["ExecutionDate"]).Date);
            // by the customer's name and Cr only; a day after the entries has none
            Assert.Equal(40.0, (double)report(acc.Item2, "Cr", Today).Single()["Amount"]);
            // Starting the range tomorrow leaves out both of today's entries.
            Assert.Empty(report(acc.Item1.ToString(), "", DateTime.Now.AddDays(1).ToString("yyyy-MM-dd")));
        }

        [Fact]
        public void TransactionReport_PagesTheCustomersTransfersAndCountsThem()
        {
            string number = "7714" + Run;
            var acc = CustomerAccount(number, "Transfer Account " + Run);
            // the postings queue the debit account plain (fund transfers) or as stored (payments)
            for (int i = 1; i <= 3; i++)
                UserDb.Scalar("insert into transactionqueue (debitacctno, debitaccname, debitifsc, refno, txnamount, transactionmode, status, utrno) " +
                              "values (:p0, 'Transfer Account', 'LMSB0000001', :p1, :p2, 'NEFT', :p3, nullif(:p4, '')) returning transactionqueueid",
                              i == 3 ? Enc.Encrypt(number) : number, "TR" + Run + i, 10 * i, i == 1 ? "S" : "I", i == 1 ? "UTR" + Run : "");
            // The customer and account filters are both optional; each call below sets only one of
            // them. The date range is today only.
            Func<string, string, int, int, JToken> report = (customer, account, page, size) => Api.Post(Rep + "GetAllTransactionReport", new
            {
                FromDate = Today, ToDate = Today, AccountNumber = account, UserId = Api.Field("1"), CustomerId = customer, PageNo = page, PageSize = size
            });

            // By customer, page 1 of size 2: the count covers all three transfers, both plain and
            // encrypted account numbers.
            var first = report(Api.Field(acc.Item1.ToString()), null, 1, 2);
            Assert.Equal(3, (int)first["TotalNoOfRecords"]);
            var rows = first["TransactionReports"];
            // Newest first: the page holds the transfers with i = 3 and i = 2, and their reference
            // numbers come back encrypted.
            Assert.Equal(new[] { "TR" + Run + "3", "TR" + Run + "2" }, rows.Select(r => Enc.DecryptStringAES((string)r["REFNO"])).ToArray());
            Assert.Equal(new[] { number, "Transfer Account", "NEFT", "Initiated" }, new[] { Enc.DecryptStringAES((string)rows[0]["DEBITACCTNO"]),
                Enc.DecryptStringAES((string)rows[0]["DEBITACCNAME"]), Enc.DecryptStringAES((string)rows[0]["TRANSACTIONMODE"]), (string)rows[0]["STATUS"] });

            // By account, page 2 of size 2 holds only the third of three rows, the first insert.
            // Its amount 10 comes back as "10.00", status S as "Success", and the date as
            // dd-MM-yyyy.
            var last = report(null, Api.Field(number), 2, 2);
            Assert.Equal(3, (int)last["TotalNoOfRecords"]);
            var row = last["TransactionReports"].Single();
            Assert.Equal(new[] { "10.00", "Success", "UTR" + Run, DateTime.Now.ToString("dd-MM-yyyy") },
                new[] { Enc.DecryptStringAES((string)row["TXNAMOUNT"]), (string)row["STATUS"], (string)row["UTRNO"], (string)row["CREATEDDATE"] });
            // an account of no transfer: an empty page and a count of 0
            var none = report(null, Api.Field("7714000"), 1, 10);
            Assert.Equal(0, (int)none["TotalNoOfRecords"]);
            Assert.Empty(none["TransactionReports"]);
        }

        [Fact]
        public void TransactionAndPaymentExports_HoldEveryRowOfTheirFilters()
        {
            string number = "7717" + Run;
            var acc = CustomerAccount(number, "Export Account " + Run);
            // One transfer queued under the plain account number.
            UserDb.Scalar("insert into transactionqueue (debitacctno, refno, txnamount, status) values (:p0, :p1, 5, 'S') returning transactionqueueid", number, "EX" + Run);
            // Two payments with the statuses "Approved" and "Rejected" against the same account
            // and customer.
            foreach (var status in new[] { "Approved", "Rejected" })
                UserDb.Scalar("insert into paymentstracking (debitaccountid, amount, comments, userid, customerid, status) values (:p0, 7, :p1, 1, :p2, :p3) returning paymentstrackingid",
                              acc.Item3, "Export " + Run, acc.Item1, status);
            // The service is called directly here, and its export methods return DataTables rather
            // than JSON.
            var reports = new LMSBankApi.Services.ReportsOrclBAL();

            var transfers = reports.ExportTransactionReportExcel(Today, Today, Api.Field(number), Api.Field("1"), Api.Field(acc.Item1.ToString()), 1, 10);
            Assert.Equal("EX" + Run, (string)transfers.Rows.Cast<System.Data.DataRow>().Single()["refno"]);

            // By user, today's dates, account and customer: both payments are in the export, and
            // the debit account number comes back plain.
            var payments = reports.fnExportPaymentReportExcel(Api.Field("1"), Today, Today, Api.Field(number), null, Api.Field(acc.Item1.ToString()), null);
            Assert.Equal(2, payments.Rows.Count);
            Assert.Equal(number, (string)payments.Rows[0]["debitaccountnumber"]);
            // The dates are passed as the text "null" and the status as "Approved". Only one of
            // the two payments then remains.
            var approved = reports.fnExportPaymentReportExcel(Api.Field("1"), "null", "null", Api.Field(number), "admin", null, "Approved");
            Assert.Equal("Export " + Run, (string)approved.Rows.Cast<System.Data.DataRow>().Single()["comments"]);
        }

        [Fact]
        public void LimitAuditHistory_ListsWhatEachSaveAndDeleteOfALimitChanged()
        {
            const string Lm = "/api/LimitMasterApi/";
            string number = "7715" + Run;
            var acc = CustomerAccount(number, "Limit Account " + Run);
            // Builds one limit request. The id, amount and review status change between calls, and
            // the total limit always equals the amount.
            Func<int, int, int, object> limit = (id, amount, review) => new
            {
                LIMITCONFIGMASTERID = id, CustomerId = acc.Item1, TransferType = "NEFT", TransferTypeDesc = "NEFT", Tenure = 1, TenureDesc = "Yearly",
                AccountNumber = number, Amount = amount, LoginUserId = 1, ReviewStatus = review, FinYr = 2026, OfficeOrderNo = "77", Remarks = "audit",
                ControlSum = "0", TotalLimit = amount.ToString(), ChildAgencyLimit = "0"
            };
            // The first save takes an array and returns the saved rows; the new id is read from
            // the first one.
            int limitId = (int)Api.Post(Lm + "SubmitLimitConfig", new[] { limit(0, 1000, 1) })[0]["LIMITCONFIGMASTERID"];
            // The same id saved again with a new review status, then with the amount raised to
            // 1500, and then deleted.
            Api.Post(Lm + "singleSubmitLimitConfig", limit(limitId, 1000, 2));
            Api.Post(Lm + "singleSubmitLimitConfig", limit(limitId, 1500, 4));
            Api.Post(Lm + "DeleteLimitConfig", new { LIMITCONFIGMASTERID = limitId, LoginUserId = 1, ReviewStatus = 8 });
            // Every filter goes through E, including the action, which may be given as a name or
            // as a code.
            Func<string, string, string, JToken> audit = (customer, account, action) => Api.Get(Rep + "GetLimitAuditHistory?custId=" + E(customer) +
                "&accountNumber=" + E(account) + "&action=" + E(action) + "&createdDate=" + Today);

            var all = audit(acc.Item1.ToString(), number, "All");
            // Newest first: one Delete, two Edits and five Add rows from the first save.
            Assert.Equal(new[] { "Delete", "Edit", "Edit", "Add", "Add", "Add", "Add", "Add" }, all.Select(r => (string)r["action"]).ToArray());
            // A customer id of "0" still returns this account's edit rows. Among them, the Limit
            // field shows the raise from 1000 to 1500.
            var edit = audit("0", number, "Edit").Single(r => (string)r["fieldValue"] == "Limit");
            Assert.Equal(new[] { limitId.ToString(), acc.Item2, number, "Limit Account " + Run, "1000", "1500", Today },
                new[] { (string)edit["LimitConfigMasterId"], (string)edit["CustomerName"], (string)edit["AccountNumber"], (string)edit["AccountName"],
                        (string)edit["oldValue"], (string)edit["newValue"], (string)edit["DateCreated"] });
            Assert.False(string.IsNullOrEmpty((string)edit["modifiedUser"]));
            // the action by its code; another account has none
            Assert.Equal("1500", (string)audit(acc.Item1.ToString(), "0", "2").Single()["oldValue"]);
            Assert.Empty(audit(acc.Item1.ToString(), "7716" + Run, "All"));

            // an uploaded limit
            var form = new System.Net.Http.MultipartFormDataContent();
            // Four bytes are sent as an .xlsx named with Run, so that its import entry can be
            // found below.
            form.Add(new System.Net.Http.ByteArrayContent(new byte[] { 80, 75, 3, 4 }), "file", "limits" + Run + ".xlsx");
            // PostFile replies with a JSON string, the stored file name, which the import lookup
            // then uses.
            string file = (string)JToken.Parse(Api.Send(System.Net.Http.HttpMethod.Post, Lm + "PostFile", Api.AdminToken, form).Content.ReadAsStringAsync().Result);
            // The import list is matched on that stored name to get the import id the upload
            // needs.
            int import = (int)Api.Get(Lm + "GetAndInsertImportFileData?userId=" + E("1") + "&fileName=" + E(file)).First(i => (string)i["FileName"] == file)["ImportId"];
            // The header list names the uploaded fields. The row's Amount of 2500, not TotalLimit,
            // becomes the new value in the history. The reply's m_StringValue is expected to begin
            // with "Green".
            Assert.StartsWith("Green", Api.Post(Lm + "UploadLimitFromService?headerColumns=CustomerName,Frequency,FinancialYear,AccountNumber,ControlSum,TotalLimit," +
                "ExpenditureLimit,AllocationForChildAgencyLimit,Remarks&UserId=1&FileName=limits.xlsx&importId=" + import, new[] { new { CustomerName = acc.Item2,
                Frequency = "Yearly", FinancialYear = "2027", AccountNumber = number, ControlSum = "0", TotalLimit = "9000", Amount = 2500, ChildAgencyLimit = "0" } })["m_StringValue"].ToString());
            Assert.Equal("2500", (string)audit(acc.Item1.ToString(), number, "Upload").Single()["newValue"]);
        }

        [Fact]
        public void WorkOrderAuditHistory_ListsTheWorkOrdersChangesByActionAndPage()
        {
            int ulbId = UlbTests.ApprovedUlb("Ulb Audit " + Run);
            string number = "WOA-" + Run;
            // Saves a work order under a fixed number. An id of "0" creates it, and any other id
            // updates it.
            Func<string, string, int, JToken> save = (id, amount, review) => Api.Post("/api/WorkOrderApi/SaveWorkOrderDetails", new
            {
                WorkOrderId = id, WorkOrderNumber = number, Amount = amount, SchemeId = "", SubSchemeId = "", ULB = ulbId.ToString(), ReviewStatus = review,
                WorkOrderStatus = "1", WorkOrderCreateBy = "Engineer", WorkOrderApplicableBy = "Contractor", IsSHGApplicable = 0, WardId = "", WorkType = "Road",
                WOMenDays = "20", StartDate = "2026-01-01", EndDate = "2026-06-30", LoggedInUser = 1, CreatedBy = "1", UpdatedBy = "1", Remark = "", Reason = ""
            });
            // Creates the order for 50000 and keeps the id returned in CurrentWorkOrderId.
            int workOrder = (int)save("0", "50000", 1)["CurrentWorkOrderId"];
            // The update sends the WorkOrderId found in the edit form, not the integer id from the
            // create call.
            var form = Api.Get("/api/WorkOrderApi/GetEditedWorkOrderId?WorkOrderId=" + E(workOrder.ToString()) + "&CreatedSubWO=false");
            Assert.Equal("Work order updated successfully", (string)save((string)form["WorkOrderId"], "60000", 4)["msg"]);
            // Today's date is fixed. An empty action or work order number leaves that filter off,
            // and size sets the page size.
            Func<string, string, int, JToken> audit = (action, woNumber, size) => Api.Get(Rep + "fnGetWorkOrderAuditHistory?WorkOrderId=" + workOrder +
                "&loginUserId=" + E("1") + "&createdDate=" + Today + "&pageNo=1&pageSize=" + size + "&workOrderNumber=" + woNumber + "&action=" + action);

            // The update logs a single Edit row, with amounts in two decimals and a TotalCount of
            // 1.
            var edit = audit("Edit", "", 10).Single();
            Assert.Equal(new[] { number, "Amount", "50000.00", "60000.00", "Edit", Today, "1" },
                new[] { (string)edit["WorkOrderNumber"], (string)edit["fieldValue"], (string)edit["oldValue"], (string)edit["newValue"],
                        (string)edit["action"], (string)edit["DateCreated"], (string)edit["TotalCount"] });
            Assert.False(string.IsNullOrEmpty((string)edit["modifiedUser"]));
            var adds = audit("Add", number, 10);
            Assert.True(adds.Count() > 1);
            Assert.All(adds, r => Assert.Equal("Add", (string)r["action"]));
            var page = audit("", "", 2);
            Assert.Equal(2, page.Count());
            // A page of two rows still reports the full count: every Add plus the one Edit.
            Assert.Equal(adds.Count() + 1, (int)page[0]["TotalCount"]);
            // A work order number that matches nothing gives an empty list.
            Assert.Empty(audit("", "WOA-none" + Run, 10));

            // a ULB's user sees his own ULB's work orders only
            Func<int, int> ulbUser = ulb => Convert.ToInt32(UserDb.Scalar("insert into usermaster (username, email, usertype, ulbid) values (:p0, :p1, 2, :p2) returning userid",
                "rptulb" + ulb + Run, "rptulb" + ulb + Run + "@lmsbank.local", ulb));
            int own = ulbUser(ulbId), other = ulbUser(UlbTests.ApprovedUlb("Ulb Audit B " + Run));
            try
            {
                // With the created date left empty, counts the Edit rows that the given user can
                // see.
                Func<int, int> seen = u => Api.Get(Rep + "fnGetWorkOrderAuditHistory?WorkOrderId=" + workOrder + "&loginUserId=" + E(u.ToString()) +
                    "&createdDate=&pageNo=1&pageSize=10&workOrderNumber=&action=Edit").Count();
                // The user of the order's own ULB sees its one edit, and the user of the other ULB
                // sees none.
                Assert.Equal(new[] { 1, 0 }, new[] { seen(own), seen(other) });
            }
            finally
            {
                // Runs even when the checks fail, so these users are not left behind.
                UserDb.Scalar("delete from usermaster where userid in (:p0, :p1) returning userid", own, other);
            }
        }

        [Fact]
        public void AdminPayeeAuditHistory_ListsThePayeesChangesByAction()
        {
            const string Payee = "/api/PayeeMasterApi/";
            // Each digit of Run becomes a letter, 0 to 'a' and up to 9 to 'j'; for example, 0012
            // becomes "aabc". The payee name then holds no digits.
            string name = "Admin Payee " + new string(Run.Select(c => (char)('a' + c - '0')).ToArray());
            // The same JObject is posted twice: once to add the payee, and once more after its id
            // and bank name are changed, to edit it.
            var payee = new JObject
            {
                ["PayeeId"] = 0, ["PayeeTitle"] = "Mr", ["PayeeName"] = name, ["PayeeType"] = "Vendor", ["MobileNumber"] = "9876543210",
                ["EmailId"] = "payee@example.org", ["Address"] = "Main Road 1", ["BankName"] = "ABCD Bank", ["AccountNumber"] = "96" + Run,
                ["IFSCCode"] = "ABCD0001001", ["AadharNumber"] = "123412341234", ["PAN"] = "ABCDE1234F", ["TAN"] = "", ["GSTIN"] = "", ["PayeeStatus"] = "1",
                ["ReviewStatus"] = 1, ["userId"] = Api.Field("1"), ["JobCardNumber"] = "JC1", ["WardId"] = "3", ["Status"] = 0, ["OtherPayeeType"] = "Vendor",
                ["FatherName"] = "Father", ["AccountType"] = "Single"
            };
            int id = (int)Api.Post(Payee + "AddEditPayee", payee)["PayeeId"];
            // The new payee is authorized before it is edited, and again afterwards through
            // BulkAuthorize1, which takes a list of payee ids.
            Api.Get(Payee + "BulkAuthorize?UserId=" + E("1") + "&payeeId=" + E(id.ToString()) + "&ReviewStatus=" + E("1") + "&Status=" + E("2"));
            payee["PayeeId"] = id;
            payee["BankName"] = "Other Bank";
            Api.Post(Payee + "AddEditPayee", payee);
            Api.Post(Payee + "BulkAuthorize1?userID=" + E("1") + "&Authorizestatus=2", new[] { new { PayeeId = id } });
            Func<string, string, JToken> audit = (action, payeeName) => Api.Get(Rep + "fnGetAdminPayeeAuditHistory?AdminPayeeId=" + E(id.ToString()) +
                "&loginUserId=" + E("1") + "&createdDate=" + Today + "&pageNo=1&pageSize=10&payeeName=" + Uri.EscapeDataString(payeeName) + "&actionName=" + action);

            // The edit of the bank name is logged under the field name "BankName", with the old
            // and new banks as its values.
            var edit = audit("Edit", name).Single(r => (string)r["fieldValue"] == "BankName");
            Assert.Equal(new[] { name, "ABCD Bank", "Other Bank", "Edit", Today }, new[] { (string)edit["PayeeName"], (string)edit["oldValue"],
                (string)edit["newValue"], (string)edit["action"], (string)edit["DateCreated"] });
            Assert.False(string.IsNullOrEmpty((string)edit["modifiedUser"]));
            // TotalCount matches the number of Edit rows found for this payee and name.
            Assert.Equal(audit("Edit", name).Count(), (int)edit["TotalCount"]);
            // With no action filter there are more rows than the edits alone, because the add is
            // logged as well.
            Assert.True(audit("", "").Count() > audit("Edit", "").Count());
            // The payee name filter must match the whole name, so one extra letter leaves nothing.
            Assert.Empty(audit("Edit", name + "x"));
        }

        [Fact]
        public void CashbookAndTransactionReports_ShowACustomersUserHisOwnCustomersRowsOnly()
        {
            string number = "7718" + Run, name = "Own Account " + Run;
            var acc = CustomerAccount(number, name);
            // One cashbook debit and one queued transfer, both today, for the new account.
            Api.Post("/api/PaymentCashbookApi/GetCashbook", new { userId = Api.Field("1"), Action = "add", DRCR = "Dr", DebitAccountId = acc.Item3, Amount = 5, Comments = "Own " + Run, PageNo = 1, PageSize = 10 });
            UserDb.Scalar("insert into transactionqueue (debitacctno, refno, txnamount, status) values (:p0, :p1, 5, 'S') returning transactionqueueid", number, "OW" + Run);
            // Adds a user bound to a customer through bankcorpuser and returns its id as text.
            Func<int, string, string> user = (customer, tag) => UserDb.Scalar("insert into usermaster (username, email, usertype, bankcorpuser) values (:p0, :p1, 2, :p2) returning userid",
                "rpt" + tag + Run, "rpt" + tag + Run + "@lmsbank.local", customer).ToString();
            // One user belongs to this test's customer and the other to a different active
            // customer.
            string own = user(acc.Item1, "own"), other = user(VendorData.ActiveCustomer().Item1, "other");
            // Counts today's cashbook rows for this account name as seen by the given user.
            Func<string, int> cashbook = u => Api.Get(Rep + "GetAllCashbookReport?Customer=&CustAccountName=" + Uri.EscapeDataString(name) + "&DRCR=&FromDate=" + Today +
                "&ToDate=" + Today + "&userId=" + E(u)).Count();
            // Returns the transfer count for this account as seen by the given user.
            Func<string, int> transfers = u => (int)Api.Post(Rep + "GetAllTransactionReport", new
            {
                FromDate = Today, ToDate = Today, AccountNumber = Api.Field(number), UserId = Api.Field(u), PageNo = 1, PageSize = 10
            })["TotalNoOfRecords"];
            try
            {
                // the bank's user and the customer's own user see them; another customer's user does not
                Assert.Equal(new[] { 1, 1, 0 }, new[] { cashbook("1"), cashbook(own), cashbook(other) });
                // The transfer report applies the same rule as the cashbook report, with the same
                // 1, 1, 0 counts.
                Assert.Equal(new[] { 1, 1, 0 }, new[] { transfers("1"), transfers(own), transfers(other) });
            }
            finally
            {
                // the users' lists read every user as their own jobs save them: these bare rows go
                UserDb.Scalar("delete from usermaster where userid in (:p0, :p1) returning userid", int.Parse(own), int.Parse(other));
            }
        }

        [Fact]
        public void ReportData_RunsEachStoredQueryUnderItsId()
        {
            // The mask keeps the id non-negative and below 2^30, so adding 1 for the second id
            // cannot overflow.
            int first = Environment.TickCount & 0x3fffffff, second = first + 1;
            // Two stored queries: one returns a single state row, and the other a constant row
            // with two columns.
            UserDb.Scalar("insert into rpttmpqrys (id, qry) values (:0, :1), (:2, :3) returning id",
                first, "select statename \"State\" from statemaster where statename = 'Gujarat'", second, "select 2 as two, 'b' as letter");
            try
            {
                // The endpoint runs every stored query and returns one entry for each, with Key as
                // the id, c as its column names and Value as its rows.
                var tables = (JArray)Api.Get(Rep + "GetReportData");
                var one = tables.Single(t => (int)t["Key"] == first);
                Assert.Equal(new[] { "State" }, one["c"].Select(c => (string)c).ToArray());
                Assert.Equal("Gujarat", (string)one["Value"].Single()["State"]);
                var two = tables.Single(t => (int)t["Key"] == second);
                // The column names keep the aliases given in the query, in query order.
                Assert.Equal(new[] { "two", "letter" }, two["c"].Select(c => (string)c).ToArray());
                Assert.Equal("b", (string)two["Value"].Single()["letter"]);
            }
            finally
            {
                // Both stored queries are removed even if a check fails, so later runs do not
                // execute them.
                UserDb.Scalar("delete from rpttmpqrys where id in (:0, :1) returning id", first, second);
            }
        }

        [Fact]
        public void TransactionReportFile_IsDownloadedByItsName()
        {
            // The reports folder sits four directory levels above the test output, under
            // App_Data/reports. It is created if it is missing.
            string folder = System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../App_Data/reports"));
            string file = "transactionreport_" + Run + ".csv";
            System.IO.Directory.CreateDirectory(folder);
            // The file holds one known line, and the download must return exactly that line.
            System.IO.File.WriteAllText(System.IO.Path.Combine(folder, file), "Debit Account,Amount");
            try
            {
                Func<string, System.Net.Http.HttpResponseMessage> download = name =>
                    Api.Send(System.Net.Http.HttpMethod.Get, Rep + "GetDownloadTransactionReportFile?UserId=" + E("1") + "&FileName=" + name, Api.AdminToken);
                var response = download(file);
                Assert.Equal(System.Net.HttpStatusCode.OK, response.StatusCode);
                Assert.Equal("Debit Account,Amount", response.Content.ReadAsStringAsync().Result);
                // A name with no file behind it gives 404 Not Found.
                Assert.Equal(System.Net.HttpStatusCode.NotFound, download("none" + file).StatusCode);
            }
            finally
            {
                // The file is deleted whether or not the checks pass.
                System.IO.File.Delete(System.IO.Path.Combine(folder, file));
            }
        }
    }
}
