/*
 * Integration tests of the utilisation and budget reports, run against the live API and database.
 * `Make` builds a separate set of records for each test through the API and direct SQL. `Payment`
 * and `AoePayment` then add payments and move them through approval and bank posting. Each test
 * reads one or more report endpoints through the small query helpers and checks the totals against
 * the amounts it paid. Several tests share the lazily built `Paid` set, so they must only read
 * from it and never add payments to it. Names carry the `Run` suffix so that repeated runs against
 * the same database do not collide.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using LMSBankApi.DAL;
using LMSBankApi.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>
    /// api/ReportsApi utilisation and budget reports: what was allotted or budgeted against what was
    /// paid, by ward, work order, scheme head, sub-scheme, ULB account, ULB child and ULB budget.
    /// The data is made by the areas' own jobs: a ULB with a zone and a division, a ward, a scheme
    /// head with two components, a work order of the ward, and payments made, approved and posted.
    /// </summary>
    public class UtilisationReportTests
    {
        /// <summary>
        /// `R` and `Pay` are route prefixes joined to action names. Each report query ends in its
        /// own query string.
        /// </summary>
        const string R = "/api/ReportsApi/", Pay = "/api/PaymentsApi/";
        /// <summary>
        /// `Pool` is the debit account number given to every ULB account `Make` inserts. `Vendor`
        /// is the credit account number written into every payment body.
        /// </summary>
        const string Pool = "100000000003", Vendor = "100000000004";
        static readonly clsEncr Enc = new clsEncr();
        /// <summary>
        /// Ticks have many more than eight digits; dropping the first eight keeps the fast-changing
        /// tail, which differs between runs and is appended to every name and number the tests
        /// create.
        /// </summary>
        static readonly string Run = DateTime.Now.Ticks.ToString().Substring(8);
        /// <summary>
        /// The financial year starts in April. On a February day of year N, `Year` is N-1 and `Fy`
        /// is "(N-1)-N"; from April on, it is N and "N-(N+1)".
        /// </summary>
        static readonly int Year = DateTime.Today.Month < 4 ? DateTime.Today.Year - 1 : DateTime.Today.Year;
        static readonly string Fy = Year + "-" + (Year + 1);  // the financial year of today's payments
        /// <summary>
        /// The user id sent to the report endpoints is `Api.Field("1")`, escaped for use in a query
        /// string.
        /// </summary>
        static string U { get { return Uri.EscapeDataString(Api.Field("1")); } }
        /// <summary>
        /// Null becomes "", so an omitted filter is still sent as an empty parameter rather than
        /// left out.
        /// </summary>
        static string Q(string plain) { return Uri.EscapeDataString(plain ?? ""); }

        /// <summary>What one test's world holds: ids and names.</summary>
        class World
        {
            /// <summary>
            /// Database ids of the records one call to `Make` creates. `Zone` and `Division` are
            /// the two ULB children that `UlbTests.ApprovedUlb` leaves under the new ULB.
            /// </summary>
            public int Customer, Ulb, Zone, Division, Ward, Head, Drains, Roads, WorkOrder, Account, VendorAccount;
            /// <summary>
            /// The names and numbers the reports are filtered by. Each one includes the tag and
            /// `Run`, so one test's rows never match another's filters.
            /// </summary>
            public string UlbName, WardNumber, HeadName, HeadCode, WorkOrderNumber, AccountName;
        }

        /// <summary>
        /// Runs one SQL statement with `:p0`, `:p1`… bound in order and converts its single scalar
        /// result to an int. If the query finds no row, the conversion fails and so does the test.
        /// </summary>
        static int Int(string sql, params object[] args) { return Convert.ToInt32(UserDb.Scalar(sql, args)); }

        /// <summary>
        /// Builds a fresh world in dependency order: the ULB first, then its children, the ward,
        /// the scheme head and its components, a work order that uses all of these, and finally the
        /// two accounts. Changing this order would leave later lookups without the ids they need.
        /// </summary>
        static World Make(string tag)
        {
            // The tag keeps worlds made by different tests apart within one run, for example "Ut
            // Ulb P …" and "Ut Ulb C …".
            var w = new World { UlbName = "Ut Ulb " + tag + " " + Run, WardNumber = "UW" + tag + Run, HeadName = "Ut Head " + tag + " " + Run,
                                HeadCode = "UT" + tag + Run, WorkOrderNumber = "UTWO-" + tag + Run, AccountName = "Ut Account " + tag + " " + Run };
            w.Customer = VendorData.ActiveCustomer().Item1;
            w.Ulb = UlbTests.ApprovedUlb(w.UlbName);
            // The type value '2' is read as the zone and '1' as the division. These two lookups
            // assume exactly one child of each type per ULB; `Children` later expects both rows.
            w.Zone = Int("select id from ulbchild where ulbid = :p0 and type = '2'", w.Ulb);
            w.Division = Int("select id from ulbchild where ulbid = :p0 and type = '1'", w.Ulb);
            // The save call returns nothing the test uses, so the ward id is found afterwards by
            // its unique number.
            Api.Post("/api/WardMasterApi/SaveWardDetails", new { WardId = "0", WardNumber = w.WardNumber, WardName = "Ut Ward " + tag, ULB = w.Ulb.ToString(),
                                                                ReviewStatus = 1, WardMasterStatus = "2", LoggedInUser = 1, CreatedBy = "1", UpdatedBy = "1" });
            // The ward id is looked up by its number, which is unique thanks to the tag and `Run`.
            w.Ward = Int("select wardid from wardmaster where wardnumber = :p0", w.WardNumber);
            // Creates the head with a limit of 500000 and the two components "Drains" and "Roads".
            // That limit is the base of the 499874.5 remaining in the scheme test.
            Api.Post("/api/SchemeHeadApi/InsertUpdateSchemeHead", new
            {
                SchemeHeadId = 0, SchemeName = w.HeadName, SchemeCode = w.HeadCode, SchemeLimit = 500000, OfficeOrderNo = 7, Remarks = "", Status = "2",
                Reviewstatus = 1, Isdelete = 0, CreatedBy = Api.Field("1"),
                HeadLimitConfigarr = new[] { new { SchemeSubHead = "Drains", Status = "N" }, new { SchemeSubHead = "Roads", Status = "N" } }
            });
            // The head and component ids are read back by name because only the database holds
            // them after the insert.
            w.Head = Int("select schemeheadid from schemeheadmaster where schemename = :p0", w.HeadName);
            w.Drains = Int("select limitheadcomponentid from limitheadcomponent where schemeid = :p0 and headcomponent = 'Drains'", w.Head);
            w.Roads = Int("select limitheadcomponentid from limitheadcomponent where schemeid = :p0 and headcomponent = 'Roads'", w.Head);
            // The work order is worth 30000 and is booked under the head, its Drains component and
            // the ward. Every payment `Body` builds points at this order.
            var saved = Api.Post("/api/WorkOrderApi/SaveWorkOrderDetails", new
            {
                WorkOrderId = "0", WorkOrderNumber = w.WorkOrderNumber, Amount = "30000", SchemeId = w.Head.ToString(), SubSchemeId = w.Drains.ToString(),
                ULB = w.Ulb.ToString(), ReviewStatus = 1, WorkOrderStatus = "1", WorkOrderCreateBy = "Engineer", WorkOrderApplicableBy = "Contractor",
                IsSHGApplicable = 0, WardId = w.Ward.ToString(), WorkType = "Road", WOMenDays = "20", StartDate = "2026-01-01", EndDate = "2026-06-30",
                LoggedInUser = 1, CreatedBy = "1", UpdatedBy = "1", Remark = "", Reason = ""
            });
            // Unlike the ward and head, the work order id is taken directly from the save
            // response.
            w.WorkOrder = (int)saved["CurrentWorkOrderId"];
            // The ULB's account (the gateway's pool, so that postings go through) and the vendor's.
            Func<string, string, int?, int> account = (number, name, ulb) => Int(
                "insert into accountmaster (accountname, accountnumber, accounttype, customerid, branchid, bankname, accountstatus, reviewstatus, ulbid) " +
                "values (:p0, :p1, 'Current', :p2, 2, 'LMS Bank', 1, 1, :p3) returning accountid", Enc.Encrypt(name), Enc.Encrypt(number), w.Customer,
                ulb.HasValue ? (object)ulb.Value : DBNull.Value);
            // The ULB's own account carries the world's account name, which `Ulbs` filters by.
            w.Account = account(Pool, w.AccountName, w.Ulb);
            w.VendorAccount = account(Vendor, "Vendor Payments Account", null);
            return w;
        }

        /// <summary>
        /// Request body for the payments API, used both to add a payment and, with amount 0, to
        /// approve or reject one. `sub` of 0 falls back to the Drains component. `child` of 0 is
        /// passed through unchanged as `selectedChildId`.
        /// </summary>
        static object Body(World w, string action, double amount, int child = 0, int sub = 0)
        {
            return new
            {
                userId = Api.Field("1"), Action = action, CustomerId = Api.Field(w.Customer.ToString()), DebitAccountId = w.Account,
                CreditAccountId = w.VendorAccount, CreditAccountNumber = Vendor, Amount = amount, Comments = "Utilisation " + Run, StructureId = 1,
                CreditIFSC = "LMSB0000002", CreditACHName = "Vendor Payments Account", CreditACHCode = "V1", CrdeitACHAddress = "Camp, Pune",
                CreditACHMobile = "", CreditACHEmailId = "", PageNo = 1, PageSize = 50, RejectionRemarks = "Not due",
                SchemeId = w.Head, SubSchemeId = sub == 0 ? w.Drains : sub, WorkOrderId = w.WorkOrder, selectedULBId = w.Ulb.ToString(), selectedChildId = child
            };
        }

        /// <summary>A payment made and approved ("A") or rejected ("R"); an approved one posted to the bank when asked.</summary>
        static int Payment(World w, double amount, string decision = "A", bool post = true, int child = 0, int sub = 0)
        {
            // Sets up the payment approval workflow before any payment is added.
            PaymentTests.Workflow();
            var added = Api.Post(Pay + "GetPayments", Body(w, "add", amount, child, sub));
            // An empty `ErrorMsg` means the payment was accepted. Any other text stops the test
            // here, before a wrong id could be picked.
            Assert.Equal("", (string)added["ErrorMsg"]);
            // The response lists the payments. The highest tracking id is taken as the one just
            // added, so this relies on ids growing and on no other payment being added alongside
            // it.
            int id = (int)added["payments"].Max(p => (int)p["PaymentsTrackingId"]);
            // The decision and the id travel in the query string; the body only supplies the
            // `ApproveReject` action and the context.
            Api.Post(Pay + "ApproveReject?userId=" + U + "&selectedIds=" + id + "&approveReject=" + decision, Body(w, "ApproveReject", 0));
            // Rejected payments, and approved ones with `post` false, stop here. That gives the
            // posting test its two unpaid cases.
            if (decision == "A" && post)
                Assert.Equal("Successful", new ReportsOrclBAL().RetryPosting(Api.Field(id.ToString()), 0));
            return id;
        }

        /// <summary>An A &amp; OE payment of the ULB's account to a payee at another bank, approved and sent by NEFT
        /// (pending at the bank until its status is asked).</summary>
        static int AoePayment(World w, double amount)
        {
            // A & OE payments go through the PaymentULBApi routes and their own workflow, separate
            // from the payments API.
            const string Ulb = "/api/PaymentULBApi/";
            PaymentUlbTests.Workflow();
            // Reading `AoePayee.Value` creates the payee on first use; every later call reuses it.
            int payee = AoePayee.Value;
            // Builds the body for both steps. The payee is a configured one of type "1", and
            // `ulbChildId` is 0, so the payment belongs to the ULB's account and to no child.
            Func<string, double, object> body = (action, amt) => new
            {
                UserId = Api.Field("1"), Action = action, ULBAccountId = w.Account.ToString(), PayeeConfigType = "1", PayeeConfigId = payee.ToString(),
                Amount = amt, Remark = "Utilisation " + Run, ulbId = w.Ulb, ulbChildId = 0, PageNo = 1, PageSize = 50, RejectionRemarks = ""
            };
            var added = Api.Post(Ulb + "getULBPayments", body("add", amount));
            Assert.Equal("", (string)added["ErrorMsg"]);
            // As in `Payment`, the new payment is taken to be the one with the highest id.
            int id = (int)added["payments"].Max(p => (int)p["PaymentULBId"]);
            Api.Post(Ulb + "ApproveReject?userId=" + U + "&selectedIds=" + id + "&approveReject=A", body("ApproveReject", 0));
            // Straight after sending, the bank reports "Pending". The payment only becomes paid
            // once a status check returns "Successful".
            Assert.Equal("Pending", new ReportsOrclBAL().AeoAndIecRetryPosting(Api.Field(id.ToString()), 0));
            return id;
        }

        /// <summary>The A &amp; OE payee of the tests' payments (a payee's account is saved once).</summary>
        static readonly Lazy<int> AoePayee = new Lazy<int>(() => (int)Api.Post("/api/AOEandIECPayeeApi/AddEditAEOandIECPayee?MMID=", new
            {
                PayeeId = 0, PayeeTitle = "Mr", PayeeName = "Ut Payee " + Run, PayeeType = "A & OE", MobileNumber = "9876543210",
                EmailId = "payee@example.org", Address = "Main Road 1", BankName = "ABCD Bank", AccountNumber = "8" + Run + "7", IFSCCode = "ABCD0001001",
                AadharNumber = "123412341234", PAN = "ABCDE1234F", TAN = "", GSTIN = "", PayeeStatus = "1", ReviewStatus = 1, userId = Api.Field("1"),
                JobCardNumber = "JC" + Run, WardId = "3", Status = 0, OtherPayeeType = "Vendor", FatherName = "Father", AccountType = "Single"
            })["PayeeId"]);

        /// <summary>
        /// One world shared by the report tests: two posted payments of 100 and 25.5, so 125.5 paid
        /// against the one work order. It is built once, on first use, and the tests that use it
        /// only read it.
        /// </summary>
        static readonly Lazy<World> Paid = new Lazy<World>(() =>
        {
            var w = Make("P");
            Payment(w, 100);
            Payment(w, 25.5);
            // a second ward of the ULB, with no work orders
            Api.Post("/api/WardMasterApi/SaveWardDetails", new { WardId = "0", WardNumber = "UV" + Run, WardName = "Ut Ward P2", ULB = w.Ulb.ToString(),
                                                                ReviewStatus = 1, WardMasterStatus = "2", LoggedInUser = 1, CreatedBy = "1", UpdatedBy = "1" });
            return w;
        });

        /// <summary>
        /// Ward report for one ULB, with no ULB child. `number` of null means the world's own ward.
        /// Passing "" is not null, so it drops the ward filter and returns all of the ULB's wards.
        /// </summary>
        static JToken Wards(World w, string fy, string sort = "", string page = "1", string size = "10", string number = null)
        {
            return Api.Get(R + "GetWardUtilizationReport?ulb=" + w.Ulb + "&ulbchildid=0&wardName=&wardNumber=" + Q(number ?? w.WardNumber) + "&UserId=" + U +
                           "&financialYear=" + Q(fy) + "&sortOrder=" + Q(sort) + "&PageNo=" + page + "&PageSize=" + size);
        }

        /// <summary>
        /// `ulb` is a string so that a test can pass either the ULB's id or its name. The page
        /// parameters are sent empty.
        /// </summary>
        static JToken WorkOrders(World w, string ulb, string fy = "")
        {
            return Api.Get(R + "GetPaymentReport?ulb=" + Q(ulb) + "&ulbchildid=&projectName=" + Q(w.HeadName) + "&workorderNumber=" + Q(w.WorkOrderNumber) +
                           "&UserId=" + U + "&sortOrder=&PageNo=&PageSize=&financialYear=" + Q(fy));
        }

        /// <summary>
        /// ULB account report filtered by account name. `from` and `to` limit the payments by date,
        /// and empty values leave them unlimited.
        /// </summary>
        static JToken Ulbs(World w, string accountName, string from = "", string to = "", string fy = "")
        {
            return Api.Get(R + "GetUlbUtilizationReport?ulb=" + w.Ulb + "&ulbchildid=0&accountName=" + Q(accountName) + "&UserId=" + U +
                           "&sortOrder=&PageNo=1&PageSize=10&fromDate=" + Q(from) + "&toDate=" + Q(to) + "&financialYear=" + Q(fy));
        }

        /// <summary>
        /// Children report for the current financial year, sorted by child name, so the division
        /// row comes before the zone row. A `child` of "0" asks for all children of the ULB.
        /// </summary>
        static JToken Children(World w, string child = "0", string district = "")
        {
            return Api.Get(R + "GetUlbChildUtilizationReport?ulb=" + w.Ulb + "&ulbchildid=" + child + "&accountName=&districtName=" + Q(district) + "&UserId=" + U +
                           "&sortOrder=childname&PageNo=1&PageSize=10&fromDate=&toDate=&financialYear=" + Q(Fy));
        }

        [Fact]
        public void WardAndWorkOrderReports_ShowWhatTheWardsWorkOrdersWerePaid()
        {
            var w = Paid.Value;
            var ward = Wards(w, Fy).Single();
            // 100 + 25.5 = 125.5, both paid in the current financial year.
            Assert.Equal(125.5m, (decimal)ward["Utilization"]);
            Assert.Equal("Ut Ward P", (string)ward["WardName"]);
            Assert.Equal(w.UlbName, (string)ward["ULB"]);
            Assert.Equal(Fy, (string)ward["FinancialYear"]);
            // The world's ward number matches only its first ward, so the total is 1.
            Assert.Equal(1, (int)ward["TotalCount"]);

            var order = WorkOrders(w, w.Ulb.ToString()).Single();
            Assert.Equal(w.WorkOrder, (int)order["WorkOrderId"]);
            Assert.Equal(30000m, (decimal)order["WOActualAmount"]);
            Assert.Equal(125.5m, (decimal)order["TotalSpendAmount"]);
            // The balance is the order's amount less what was spent: 30000 − 125.5 = 29874.5.
            Assert.Equal(29874.5m, (decimal)order["BalanceAmount"]);
            Assert.Equal(w.HeadName, (string)order["ProjectName"]);
            Assert.Equal("Ut Ward P", (string)order["WardName"]);
            // The order was saved with status "1", which this report shows as "Open".
            Assert.Equal("Open", (string)order["WorkOrderStatus"]);
            Assert.Equal(Fy, (string)order["FINANCIALYEAR"]);
            // the ULB may be named instead of its id; an unknown one has no work orders
            Assert.Single(WorkOrders(w, w.UlbName));
            // The name filter uses `Run`, so it matches no ULB and the report returns an empty
            // list rather than an error.
            Assert.Empty(WorkOrders(w, "No Such Ulb " + Run));
        }

        [Fact]
        public void SchemeAndSubSchemeReports_ShowEachHeadsLimitAgainstItsPayments()
        {
            var w = Paid.Value;
            var scheme = Api.Get(R + "GetSchemeUtilizationReport?ulb=" + w.Ulb + "&ulbchildid=0&schemeName=" + Q(w.HeadName) + "&schemeCode=&ulbName=&UserId=" + U +
                                 "&financialYear=" + Q(Fy) + "&sortOrder=&PageNo=1&PageSize=10").Single();
            Assert.Equal(125.5m, (decimal)scheme["Utilization"]);
            Assert.Equal(500000m, (decimal)scheme["SchemeLimit"]);
            // What is left of the head is its limit less what was paid: 500000 − 125.5 = 499874.5.
            Assert.Equal(499874.5m, (decimal)scheme["UnUtilization"]);
            Assert.Equal(w.HeadCode, (string)scheme["SchemeCode"]);
            Assert.Equal(w.UlbName, (string)scheme["ulbname"]);

            // The filter is the head code only. Sorting by `headcomponent asc` puts Drains before
            // Roads.
            var subs = Api.Get(R + "GetSubSchemeUtilizationReport?ulb=" + w.Ulb + "&ulbchildid=0&schemeName=&subSchemeName=&schemeCode=" + Q(w.HeadCode) +
                               "&UserId=" + U + "&financialYear=" + Q(Fy) + "&sortOrder=" + Q("headcomponent asc") + "&PageNo=1&PageSize=10&AccountId=");
            Assert.Equal(new[] { "Drains", "Roads" }, subs.Select(s => (string)s["SubSchemeName"]));
            // Both payments were booked to Drains through `Body`'s default, so Roads shows 0.
            Assert.Equal(new[] { 125.5m, 0m }, subs.Select(s => (decimal)s["Utilization"]));
            // Each component row repeats the head's remainder rather than a figure of its own.
            Assert.All(subs, s => Assert.Equal(499874.5m, (decimal)s["UnUtilization"]));  // what is left of the head
        }

        /// <summary>The ULB's limit of the year, approved by the fund checker: 9000 allocated (A &amp; OE 900, IEC 450).</summary>
        static void Allocate(World w)
        {
            // Inserts the year's limit with status 2. The authorize call below is expected to
            // approve it, which the assertion then checks as status 1.
            int limit = Int("insert into ulblimitdetail (sanctionid, ulbid, financialyear, sanctionamount, allocatedlimit, balancelimit, ulbaandoelimit, ulbieclimit, status, reviewstatus, createdby) " +
                            "values (1, :p0, :p1, 9000, 9000, 9000, 900, 450, 2, 1, 1) returning id", w.Ulb, Fy);
            // `LimitId` is 0 and `ULBAccountId` carries the ULB's id. The amounts repeat the
            // inserted row.
            Api.Post("/api/ULBFundManagementApi/ULBFundAuthorize", new { LimitId = 0, SanctionAmount = "9000", AllocatedLimit = "9000", BalanceLimit = "9000",
                ULBAANDOELimit = "900", ULBIECLimit = "450", ULBAccountId = w.Ulb, LimitMasterStatus = "1", ReviewStatus = 2, UserId = Api.Field("1"), CreatedBy = "1" });
            Assert.Equal(1, Int("select status from ulblimitdetail where id = :p0", limit));
        }

        [Fact]
        public void PostedPayments_AreUsedOnce_ByTheirWorkOrderSubSchemeChildAndUlbFunds()
        {
            // A fresh world, so the later totals contain only this test's payments.
            var w = Make("F");
            Allocate(w);
            // The zone's row is fetched again on each call, so the final assertion sees its
            // balance after posting.
            Func<JToken> zone = () => UlbTests.ChildLimits(w.Ulb).Single(c => (int)c["ChildId"] == w.Zone);
            // Two limits of 5000 are set on the zone. Its outstanding balance starts from 5000,
            // which gives the 4960 checked at the end.
            UlbTests.SetLimit(zone(), 5000, 2, 1);
            UlbTests.SetLimit(zone(), 5000, 1, 2);
            // A 40 payment for the zone, posted. A 15 A & OE payment is left pending at the bank.
            int paid = Payment(w, 40, child: w.Zone);
            int aoe = AoePayment(w, 15);
            var bank = new ReportsOrclBAL();
            // The second round of checks must not count either payment again. Every total below
            // stays 40 and 15, not 80 and 30.
            foreach (int ask in new[] { 1, 2 })  // the bank is asked twice: each payment is used once
            {
                Assert.Equal("Successful", bank.CheckStatusPosting(Api.Field(paid.ToString()), 0));
                Assert.Equal("Successful", bank.AeoAndIecCheckStatusPosting(Api.Field(aoe.ToString()), 0));
            }

            // An empty value in each work order filter stands for "any".
            string none = Uri.EscapeDataString(Api.Field(""));
            var order = Api.Get(Pay + "GetWorkOrderList?WorkOrderType=" + none + "&SchemeId=" + none + "&SubSchemeId=" + none + "&userId=" + U + "&ulbid=" + w.Ulb + "&childId=0");
            // Only the 40 payment was booked to the work order; the A & OE payment has none.
            Assert.Equal("40.00", (string)order.Single(o => (string)o["WorkOrderNumber"] == w.WorkOrderNumber)["WoUtilized"]);
            var year = Api.Get("/api/ULBFundManagementApi/GetULBFundAllocated?UserId=" + U + "&Id=" + Q(Api.Field(w.Ulb.ToString())) + "&FinancialYear=" + Fy +
                               "&PageNo=" + Q(Api.Field("1")) + "&PageSize=" + Q(Api.Field("10")) + "&SortOrder=").Single();
            // The year used 55 in total: 40 went to projects, 15 to A & OE and nothing to IEC.
            Assert.Equal(new[] { "55.00", "40.00", "15.00", "0.00" }, new[] { "UtilizedAmount", "ProjectUtilizedAmount", "UtilizedANOEAmount", "UtilizedIECAmount" }
                                                                     .Select(k => (string)year[k]));
            var head = Api.Get("/api/SchemeMasterApi/GetSchemeReport?userId=" + U + "&ULBAccount=").Single(h => (string)h["SchemeName"] == w.HeadName);
            Assert.Equal("40.00", (string)head["UtilizedAmount"]);
            // The zone's balance is its limit less its payment: 5000 − 40 = 4960.
            Assert.Equal("4960.00", (string)zone()["outstandingbalance"]);
        }

        [Fact]
        public void UlbAndChildReports_ShowEachAccountsAndChildsLimitAgainstItsPayments()
        {
            var w = Make("C");
            Allocate(w);
            Payment(w, 40, child: w.Zone);
            int aoe = AoePayment(w, 15);  // of the ULB's account, for no child
            // Only the 40 is counted while the A & OE payment is still pending at the bank.
            Assert.Equal(40m, (decimal)Ulbs(w, w.AccountName).Single()["Utilization"]);  // not paid while pending at the bank
            // Once its status is checked and it is posted, the 15 counts as well.
            Assert.Equal("Successful", new ReportsOrclBAL().AeoAndIecCheckStatusPosting(Api.Field(aoe.ToString()), 0));

            var row = Ulbs(w, w.AccountName).Single();
            Assert.Equal(w.AccountName, (string)row["AccountName"]);
            Assert.Equal(9000m, (decimal)row["AllocatedLimit"]);
            Assert.Equal(55m, (decimal)row["Utilization"]);
            // What is left is the allocation less the payments: 9000 − 55 = 8945.
            Assert.Equal(8945m, (decimal)row["UnUtilization"]);
            Assert.Equal(Fy, (string)row["FinancialYear"]);

            var children = Children(w);
            // Children are sorted by name, so Division comes before Zone. This report labels each
            // row with the child's type and the ULB name under the `ulbchildid` field.
            Assert.Equal(new[] { "Division Ut Ulb C " + Run, "Zone Ut Ulb C " + Run }, children.Select(c => (string)c["ulbchildid"]));
            // The 40 belongs to the zone. The A & OE payment was made for no child, so the
            // division shows 0.
            Assert.Equal(new[] { 0m, 40m }, children.Select(c => (decimal)c["Utilization"]));
            Assert.Equal(2, (int)children[0]["TotalCount"]);
        }

        [Fact]
        public void OnlyPaymentsTheBankPosted_CountAsPaid()
        {
            var w = Make("S");
            // Of 10, 20 and 30 only the first is posted. The approved but unposted 20 and the
            // rejected 30 are left out of both reports.
            Payment(w, 10);
            Payment(w, 20, post: false);    // approved, not yet posted
            Payment(w, 30, decision: "R");  // rejected
            Assert.Equal(10m, (decimal)Wards(w, Fy).Single()["Utilization"]);
            Assert.Equal(10m, (decimal)WorkOrders(w, w.Ulb.ToString()).Single()["TotalSpendAmount"]);
        }

        [Fact]
        public void Filters_YearDatesAccountChildAndDistrict_AndPagingWithItsTotal()
        {
            var w = Paid.Value;
            // another year shows the ward with nothing paid in it; no year, each year with payments
            var before = Wards(w, "2020-2021").Single();
            Assert.Equal("2020-2021", (string)before["FinancialYear"]);
            Assert.Equal(0m, (decimal)before["Utilization"]);
            // With no year given, there is one row per year that has payments. All of this world's
            // payments fall in `Fy`, so there is exactly one row.
            Assert.Equal(Fy, (string)Wards(w, "").Single()["FinancialYear"]);
            Assert.Empty(WorkOrders(w, w.Ulb.ToString(), "2020-2021"));

            // the account's payments between the dates; an unknown account name has no rows
            Assert.Equal(125.5m, (decimal)Ulbs(w, w.AccountName, DateTime.Today.ToString("yyyy-MM-dd"), DateTime.Today.ToString("dd-MM-yyyy")).Single()["Utilization"]);
            // An end date before any of the world's payments leaves the account row in place with
            // nothing paid.
            Assert.Equal(0m, (decimal)Ulbs(w, w.AccountName, "", "2020-01-01").Single()["Utilization"]);
            Assert.Empty(Ulbs(w, "No Such Account " + Run));

            // Filtering by the zone's id leaves only that child.
            Assert.Equal("Zone Ut Ulb P " + Run, (string)Children(w, w.Zone.ToString()).Single()["ulbchildid"]);
            // The district filter matches no child, so the report has no rows.
            Assert.Empty(Children(w, "0", "No Such District"));

            // the ULB's two wards: one page of one row still counts both, sorted by what was paid
            var page = Wards(w, Fy, "utilization desc", "1", "1", "");
            Assert.Equal("Ut Ward P", (string)page.Single()["WardName"]);
            Assert.Equal(2, (int)page.Single()["TotalCount"]);
            Assert.Equal("Ut Ward P2", (string)Wards(w, Fy, "utilization desc", "2", "1", "").Single()["WardName"]);
            // Sorted ascending, the unpaid ward comes first.
            Assert.Equal("Ut Ward P2", (string)Wards(w, Fy, "utilization asc", "1", "1", "").Single()["WardName"]);
        }

        [Fact]
        public void BudgetReport_GivesEachUlbsYearAndTheYearBefore()
        {
            string name = "Ut Budget " + Run;
            int ulb = UlbTests.ApprovedUlb(name);
            // Two successive years are limited and approved for a fresh ULB. The report needs an
            // earlier year so it can show the year-before figures.
            foreach (var fy in new[] { "2025-2026", "2026-2027" })
            {
                UserDb.Scalar("insert into ulblimitdetail (sanctionid, ulbid, financialyear, sanctionamount, allocatedlimit, balancelimit, ulbaandoelimit, ulbieclimit, status, reviewstatus, createdby) " +
                              "values (1, :p0, :p1, 50000, 50000, 50000, 5000, 2000, 2, 1, 1) returning id", ulb, fy);
                Api.Post("/api/ULBFundManagementApi/ULBFundAuthorize", new { LimitId = 0, SanctionAmount = "50000", AllocatedLimit = "50000", BalanceLimit = "50000",
                    ULBAANDOELimit = "5000", ULBIECLimit = "2000", ULBAccountId = ulb, LimitMasterStatus = "1", ReviewStatus = 2, UserId = Api.Field("1"), CreatedBy = "1" });
            }
            // each approval allocated the year's funds; here they are released in other parts (a monitoring
            // rest beside the project part) and partly used, which no job of these areas makes
            const string Released = "update ulbfundallocation set amount = :p0, anoeamount = :p1, iecamount = :p2, projectamount = :p3, outstandingamount = :p4, " +
                                    "anoeoutstanding = :p5, iecoutstanding = :p6, projectoutstanding = :p7 where ulbid = :p8 and financialyear = :p9 returning id";
            UserDb.Scalar(Released, 10000, 1000, 500, 8000, 3000, 300, 200, 2000, ulb, "2025-2026");
            UserDb.Scalar(Released, 20000, 2000, 1000, 16000, 15000, 1500, 1000, 12500, ulb, "2026-2027");

            Func<string, JToken> report = fy => Api.Get(R + "GetBudgetReportFinancialYearWise?UserId=" + U + "&financialYear=" + Q(fy) + "&ULBNAME=" + Q(name));
            // The figures for the later year: allocated 20000, of which project 16000, A & OE 2000
            // and IEC 1000.
            var year = report("2026-2027").Single();
            Assert.Equal(name, (string)year["ULBNAME"]);
            Assert.Equal(50000m, (decimal)year["SanctionedAmount"]);
            Assert.Equal(20000m, (decimal)year["AllocatedAmount"]);
            Assert.Equal(16000m, (decimal)year["ProjectAllocatedAmount"]);
            Assert.Equal(12500m, (decimal)year["ProjectOutstandingAmount"]);
            Assert.Equal(2000m, (decimal)year["AeoAllocatedAmount"]);
            Assert.Equal(1000m, (decimal)year["IecAllocatedAmount"]);
            // The rest is 20000 − 16000 − 2000 − 1000 = 1000.
            Assert.Equal(1000m, (decimal)year["MsAllcoatedAmount"]);         // the rest of the allocation
            // The two unused amounts come from the earlier year's outstanding A & OE (300) and IEC
            // (200).
            Assert.Equal(300m, (decimal)year["PreviousYearAOEUnutilizedAmt"]);
            Assert.Equal(200m, (decimal)year["PreviousYearIECUnutilizedAmt"]);
            // The earlier year's rest: 10000 − 8000 − 1000 − 500 = 500.
            Assert.Equal(500m, (decimal)year["PreviousYearMonitoringAmt"]);
            // The earlier year's total less its outstanding amount: 10000 − 3000 = 7000.
            Assert.Equal(7000m, (decimal)year["PreviousYearUtilzedAmount"]);
            Assert.Equal(0, (int)year["USER_ULBID"]);                         // the administrator has no ULB of his own

            var all = report("");
            // With no year given, every year of the ULB is listed, newest first, and each row
            // carries the total of 2.
            Assert.Equal(new[] { "2026-2027", "2025-2026" }, all.Select(r => (string)r["financialYear"]));
            Assert.Equal(2, (int)all[0]["TotalCount"]);
            Assert.Equal(0m, (decimal)all[1]["PreviousYearUtilzedAmount"]);  // nothing the year before the first
        }

        [Fact]
        public void SchemeOfficeOrder_IsDownloadedFromTheReports()
        {
            var form = new MultipartFormDataContent();
            // Uploads a small file that starts with a PDF header as the form field "file".
            form.Add(new ByteArrayContent(Encoding.ASCII.GetBytes("%PDF-1.4\n% utilisation\n")), "file", "order.pdf");
            // The reply is a JSON string: the name under which the file was stored, which is then
            // used to download it.
            string stored = JToken.Parse(Api.Send(HttpMethod.Post, "/api/SchemeHeadApi/PostSchemeOfficeOrderFile", Api.AdminToken, form).Content.ReadAsStringAsync().Result).ToString();
            var download = Api.Send(HttpMethod.Get, R + "DownloadSchemeFile?filename=" + Q(stored), Api.AdminToken);
            Assert.Equal(HttpStatusCode.OK, download.StatusCode);
            // The download is sent as an attachment named with the stored name, and its content
            // comes back unchanged.
            Assert.Equal(stored, download.Content.Headers.ContentDisposition.FileName);
            Assert.StartsWith("%PDF-1.4\n% utilisation", download.Content.ReadAsStringAsync().Result);
            // A file name that points outside the stored files is answered with "not found", not
            // the file.
            Assert.Equal("not found", (string)Api.Get(R + "DownloadSchemeFile?filename=" + Q("../Web.config")));
        }
    }
}
