/*
 * Builds one set of rows for a new customer and checks the Heatmap dashboard endpoints against
 * sums and counts worked out from those rows. The fixture adds customers and accounts through the
 * API, then writes district, ULB, balance and all other rows straight to the database with UserDb.
 * xUnit builds the fixture once and passes the same instance to each test through IClassFixture.
 * Names carry Seq, so tests find this run's rows among older ones. Most expected figures trace to
 * the fixture, such as 1000 + 500 + 700 = 2200 for successful recent transfers.
 */
using System;
using System.Linq;
using LMSBankApi.DAL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>
    /// The dashboards of api/Heatmap. They only read: one customer with two linked accounts (made
    /// through the customer and account jobs) and the rows the dashboards read about them
    /// (transfers, limits, a ULB with its funds, work orders, a scheme, a sweep) inserted here.
    /// </summary>
    public class HeatmapFixture
    {
        static readonly clsEncr Enc = new clsEncr();
        /// <summary>
        /// Ticks modulo 10^11 have at most 11 digits, which the D11 format pads. Each account
        /// number below is therefore one leading digit and 11 digits: a Seq of 42 makes ParentNo
        /// 800000000042.
        /// </summary>
        public readonly long Seq = DateTime.Now.Ticks % 100000000000L;
        /// <summary>
        /// Ids of the rows the constructor creates, which the tests use to find and compare their
        /// own data.
        /// </summary>
        public readonly int Customer, Bare, Parent, Child, Ulb, Head, Component, Scheme, Link;
        public readonly string ParentNo, ChildNo, District, UlbName, HeadName, WorkOrder, Ward;

        public HeatmapFixture()
        {
            // CustPkId comes back encrypted and is decrypted to the numeric customer id.
            Customer = int.Parse(Enc.DecryptStringAES((string)CustomerTests.NewCustomer()["CustPkId"]));
            // The new customer is authorized before any accounts are added to it.
            Api.Post("/api/CustomerMasterApi/CustomerBulkAuthorize?UserId=" + Q("1") + "&AuthorizeStatus=1", new[] { new { CustPkId = Customer.ToString(), ReviewStatus = 1 } });
            District = "HmDistrict " + Seq;
            UlbName = "HmUlb " + Seq;
            // Longitude and latitude are stored as text; GetULBAddress must return them unchanged.
            Ulb = Convert.ToInt32(UserDb.Scalar("insert into ulbmaster (ulbid, ulbname, longitude, latitude, customerid, status) values (:0, :1, '73.85', '18.52', :2, 1) returning id",
                "U" + Seq, UlbName, Customer));
            ParentNo = "8" + Seq.ToString("D11");
            ChildNo = "9" + Seq.ToString("D11");
            // Balances of 5000 and 2500 add up to the 7500 that the district and state balance
            // views expect.
            Parent = NewAccount(ParentNo, "HmParent " + Seq, 5000);
            Child = NewAccount(ChildNo, "HmChild " + Seq, 2500);
            // a second customer whose one account has no limit
            Bare = int.Parse(Enc.DecryptStringAES((string)CustomerTests.NewCustomer()["CustPkId"]));
            int bare = NewAccount("6" + Seq.ToString("D11"), "HmBare " + Seq, 4000);
            UserDb.Row("update accountmaster set customerid = :0, ulbid = null, districtname = null where accountid = :1", Bare, bare);

            // The parent's yearly limit of 10000, with a head component of 4000 of which 1500 are used.
            HeadName = "HmHead " + Seq;
            // The head that the limit component, the work order and the payments all refer to.
            Head = Convert.ToInt32(UserDb.Scalar("insert into schemeheadmaster (schemename, schemecode, schemelimit, status) values (:0, :1, 90000, 1) returning schemeheadid", HeadName, "H" + Seq));
            Component = Convert.ToInt32(UserDb.Scalar("insert into limitheadcomponent (schemeid, headcomponent, status) values (:0, :1, 'A') returning limitheadcomponentid", Head, "HmComp " + Seq));
            // The parent's account number is stored encrypted in the limit row.
            int limit = Convert.ToInt32(UserDb.Scalar("insert into limitconfigmaster (customerid, transfertype, transfertypedesc, tenure, tenuredesc, accountnumber, amount, financialyear, totallimit, reviewstatus) "
                + "values (:0, 'NEFT', 'NEFT', 1, 'Yearly', :1, 10000, 2026, 10000, 1) returning limitconfigmasterid", Customer, Enc.Encrypt(ParentNo)));
            // 4000 less the 1500 used leaves the 2500 balance that GetHeadWiseAcUtilization
            // expects.
            UserDb.Row("insert into headwiselimitconfiguration (limitconfigmasterid, limitheadcomponentid, schemeid, headcomponent, headwiselimitamount, utilizedamount, status) values (:0, :1, :2, :3, 4000, 1500, 1)",
                limit, Component, Head, "HmComp " + Seq);

            // Transfers in this year from the parent: 1000 and 500 done, 200 failed, 300 pending; 700 done from the child.
            Transfer(ParentNo, 1000, "S"); Transfer(ParentNo, 500, "S"); Transfer(ParentNo, 200, "F"); Transfer(ParentNo, 300, "P"); Transfer(ChildNo, 700, "S");
            // and 50 from the child two years ago, outside every period but "all"
            UserDb.Row("insert into transactionqueue (debitacctno, refno, txnamount, status, createddate) values (:0, :1, 50, 'S', localtimestamp - interval '2 years')", ChildNo, "HO" + Seq);

            // The link parent -> child, and a sweep of 2.5 lakh on it.
            Link = Convert.ToInt32(UserDb.Scalar("insert into accountlinkmaster (customerid, acclinkname, acclinkstatus) values (:0, :1, 1) returning aclinkid", Customer, "HmLink " + Seq));
            // The parent row has parentid -1, and the child row names the parent's accountid; the
            // org chart shows -1 as the root's fromId.
            UserDb.Row("insert into accountlinkrelation (aclinkid, aclinkrelationid, accountid, parentid) values (:0, 1, :1, -1), (:2, 2, :3, :4)", Link, Parent, Link, Child, Parent);
            int sweep = Convert.ToInt32(UserDb.Scalar("insert into sweepmaster (aclinkid, triggerpoint, frequency) values (:0, 'Daily', 'Daily') returning sweepid", Link));
            // 250000 / 100000 = 2.5, the sweepamountinlac the scheme test expects.
            UserDb.Row("insert into sweeptracking (sweepid, aclinkid, fromaccountid, toaccountid, transactionstatus, balancetransfer) values (:0, :1, :2, :3, 'S', 250000)", sweep, Link, Parent, Child);

            // A scheme of 3 lakh on the parent, 1 lakh of it used.
            Scheme = Convert.ToInt32(UserDb.Scalar("insert into schememaster (smschemename, smbudgetamount, smutilizedamount, smcustomerid, accountid) values (:0, 300000, 100000, :1, :2) returning smschemeid",
                "HmScheme " + Seq, Customer, Parent));

            // The ULB's funds of 2026-2027 and one work order (amount 800, released 600) in one ward, paid by a transfer.
            UserDb.Row("insert into ulbfundallocation (ulbid, financialyear, amount, anoeamount, iecamount, projectamount, anoeoutstanding, iecoutstanding, projectoutstanding) "
                + "values (:0, '2026-2027', 1000, 100, 50, 850, 40, 10, 350)", Ulb);
            // The ward and work order names carry Seq, and the tests match payment rows by them.
            Ward = "W" + Seq;
            int ward = Convert.ToInt32(UserDb.Scalar("insert into wardmaster (wardnumber, wardname, ulbid, status) values (:0, :1, :2, 1) returning wardid", Ward, "Ward " + Seq, Ulb));
            WorkOrder = "WO" + Seq;
            // Links the work order to the head, the component, the ULB and the ward, which the ULB
            // views group by.
            int wo = Convert.ToInt32(UserDb.Scalar("insert into workordermaster (workordernumber, amount, releasedamount, schemeid, subschemeid, ulb, ulbid, wardid, status) "
                + "values (:0, 800, 600, :1, :2, :3, :4, :5, 1) returning workorderid", WorkOrder, Head, Component, UlbName, Ulb, ward));

            // Paid on the work order: 600 to a vendor (paid out) and 90 to him (failed at the bank); 150 to a beneficiary.
            int vendor = Payee("HmVendor " + Seq, "Vendor", ward), beneficiary = Payee("HmBeneficiary " + Seq, "Beneficiary", ward);
            // The beneficiary payment has no work order, so it is missing from the work-order
            // payment list but still counts in the beneficiary view.
            Payment(vendor, wo, 600, "Successful"); Payment(vendor, wo, 90, "Failed"); Payment(beneficiary, null, 150, "Successful");
        }

        /// <summary>
        /// Makes one account in the form the dashboards read. It inserts a finaclegam row holding
        /// the bank's balance, then adds the account and authorizes it through the API. Finally it
        /// writes customer, district, ULB and currentbalance directly. Returns the accountmaster id
        /// parsed from the AccountId the API answers with.
        /// </summary>
        int NewAccount(string number, string name, int balance)
        {
            UserDb.Row("insert into finaclegam (foracid, acct_name, clr_bal_amt, ifsc_code) values (:0, :1, :2, 'LMSB0000001')", number, name, balance);
            string account = (string)Api.Post("/api/AccountMasterApi/AddEditAccount", new
            {
                AccountId = "0", AccountName = name, AccountNumber = number, AccountType = "SavingAccount", BranchName = "1",
                AccountStatus = "1", ContactPerson = "Ravi Kumar", MobileNumber = "9876543210", EmailId = "ravi@example.com",
                MIVIVOAccountType = "SNA", CurrencyCode = "INR", CustomerId = Customer.ToString(), userId = Api.Field("1")
            })["AccountId"];
            int id = int.Parse(account);
            Api.Get("/api/AccountMasterApi/BulkAuthorize?UserId=" + Q("1") + "&accountId=" + Q(account) + "&ReviewStatus=" + Q("1") + "&Status=" + Q("1"));
            UserDb.Row("update accountmaster set customerid = :0, districtname = :1, ulbid = :2, currentbalance = :3 where accountid = :4", Customer, District, Ulb, balance, id);
            return id;
        }

        /// <summary>
        /// Adds a payee with its personal fields encrypted. Its account number is "5" followed by
        /// Seq, the same credit account the payments use.
        /// </summary>
        int Payee(string name, string type, int ward)
        {
            return Convert.ToInt32(UserDb.Scalar("insert into payeemaster (payeetitle, payeename, payeetype, mobilenumber, address, emailid, bankname, accountnumber, ifsccode, accounttype, wardid, status, customerid, createdby) "
                + "values ('Mr', :0, :1, :2, :3, :4, 'LMS Bank', :5, 'LMSB0000001', 'Single', :6, 1, :7, 1) returning payeeid",
                Enc.Encrypt(name), type, Enc.Encrypt("9876543210"), Enc.Encrypt("Pune"), Enc.Encrypt("payee@example.com"), Enc.Encrypt("5" + Seq), ward.ToString(), Customer));
        }

        /// <summary>
        /// Records one approved payment from the parent account under the head and component. A
        /// null work order is written as DBNull.Value; the cast to object lets ?? combine int? with
        /// DBNull. posted holds the bank's result, and the failed vendor payment is left out of the
        /// vendor view.
        /// </summary>
        void Payment(int payee, int? workorder, decimal amount, string posted)
        {
            UserDb.Row("insert into paymentstracking (debitaccountid, creditaccountnumber, amount, userid, customerid, schemeid, subschemeid, workorderid, payeeid, ulbid, status, postingstatus) "
                + "values (:0, :1, :2, 1, :3, :4, :5, :6, :7, :8, 'Approved', :9)",
                Parent, Enc.Encrypt("5" + Seq), amount, Customer, Head, Component, (object)workorder ?? DBNull.Value, payee, Ulb, posted);
        }

        /// <summary>
        /// The refno joins Seq and the amount, so it is unique only while one run's amounts differ,
        /// as 1000, 500, 200, 300 and 700 do. createddate is left to the table, unlike the old
        /// transfer, which sets it two years back.
        /// </summary>
        void Transfer(string from, decimal amount, string status)
        {
            UserDb.Row("insert into transactionqueue (debitacctno, creditacctno, refno, txnamount, debitaccname, debitifsc, status) values (:0, '123456789012', :1, :2, 'Hm', 'LMSB0000001', :3)",
                from, "HM" + Seq + amount, amount, status);
        }

        /// <summary>
        /// Passes a value through Api.Field and escapes it for the query string, the form the
        /// Heatmap endpoints take their parameters in.
        /// </summary>
        public static string Q(string plain) { return Uri.EscapeDataString(Api.Field(plain)); }
    }

    /// <summary>
    /// xUnit creates one HeatmapFixture for all tests of this class, so the rows are inserted once
    /// and every test reads the same set.
    /// </summary>
    public class HeatmapTests : IClassFixture<HeatmapFixture>
    {
        const string H = "/api/Heatmap/";
        readonly HeatmapFixture f;
        readonly string cust, user;
        static readonly clsEncr Enc = new clsEncr();

        public HeatmapTests(HeatmapFixture fixture)
        {
            f = fixture;
            // Query fragments that every test reuses: the fixture's customer and user 1.
            cust = "customerid=" + HeatmapFixture.Q(f.Customer.ToString());
            user = "Userid=" + HeatmapFixture.Q("1");
        }

        static string Q(string plain) { return HeatmapFixture.Q(plain); }
        /// <summary>
        /// Picks this run's row by district name; Single fails if the district is missing or listed
        /// twice.
        /// </summary>
        JToken Mine(JToken list, string key) { return list.Single(r => (string)r[key] == f.District); }

        [Fact]
        public void District_maps_sum_the_customers_transfers_limits_and_balances()
        {
            // 0.02 lakh matches the 2200 of successful recent transfers at two decimals: 2200 /
            // 100000 = 0.022.
            Assert.Equal(0.02, (double)Mine(Api.Get(H + "GetDistrictWiseDetails?" + cust), "districtName")["transacamountinlac"]);
            Assert.Equal(0.02, (double)Mine(Api.Get(H + "GetDistrictTransAmt?type=" + Q("4") + "&" + cust), "districtName")["transacamountinlac"]);
            string both = user + "&" + cust;
            // Type 4 covers the last year, so the successful 1000 + 500 + 700 = 2200 count while
            // the 50 from two years back does not.
            Assert.Equal(2200, (double)Mine(Api.Get(H + "GetDistrictwiseUtilization?type=" + Q("4") + "&" + both), "districtName")["transacamountinlac"]);
            // The parent's 10000 is the district's only limit; its balance is 5000 + 2500.
            Assert.Equal(10000, (double)Mine(Api.Get(H + "GetDistrictwiseLimit?" + both), "districtName")["transactamount"]);
            Assert.Equal(7500, (double)Mine(Api.Get(H + "GetDistrictwiseBalance?" + both), "districtName")["transactamount"]);
            // status 1 success, 2 failure, 0 all
            Assert.Equal(3, (int)Mine(Api.Get(H + "GetDistrictwiseTransactionCount?statustype=1&type=" + Q("4") + "&" + both), "districtName")["count"]);
            Assert.Equal(1, (int)Mine(Api.Get(H + "GetDistrictwiseTransactionCount?statustype=2&type=" + Q("4") + "&" + both), "districtName")["count"]);
            // Counting every status gives 5: 3 successful, 1 failed and 1 pending, with the old
            // transfer outside the period.
            Assert.Equal(5, (int)Mine(Api.Get(H + "GetDistrictwiseTransactionCount?statustype=0&type=" + Q("4") + "&" + both), "districtName")["count"]);
            var stacked = Mine(Api.Get(H + "GetTransactionStackedData?type=" + Q("4") + "&" + both), "districtName");
            // The stacked view splits the same 5 into 3 successful, 1 failed and 1 pending.
            Assert.Equal(new[] { 3, 1, 1 }, new[] { (int)stacked["scount"], (int)stacked["fcount"], (int)stacked["pcount"] });
            var d = Mine(Api.Get(H + "GetDistrictWiseDetailsDashBoard?" + both), "districtName");
            // With no period, utilisation takes every successful transfer, the old 50 included:
            // 2200 + 50 = 2250.
            Assert.Equal(new double[] { 10000, 2250, 7500 }, new[] { (double)d["limit"], (double)d["utilizedamount"], (double)d["balanceamount"] });
        }

        [Fact]
        public void State_maps_answer_for_the_customer()
        {
            string both = user + "&" + cust;
            // 2250 again includes the old 50, since these views take no period.
            Assert.Equal(2250, Api.Get(H + "GetStateUtilization?" + both).Sum(r => (double)r["transacamountinlac"]));
            Assert.Equal(10000, Api.Get(H + "GetStatewiseLimit?" + both).Sum(r => (double)r["transactamount"]));
            Assert.Equal(7500, Api.Get(H + "GetStatewiseBalance?" + both).Sum(r => (double)r["Amount"]));
            Assert.Equal(1, Api.Get(H + "GetStateWiseTranCount?statustype=3&type=" + Q("4") + "&" + both).Sum(r => (int)r["count"]));
            Assert.Equal(3, Api.Get(H + "GetStackedTranCount?type=" + Q("4") + "&" + both).Sum(r => (int)r["scount"]));
            Assert.Equal(2250, Api.Get(H + "GetStatewiseDetails?" + both).Sum(r => (double)r["utilizedamount"]));
            Assert.Single(Api.Get(H + "GetInterestStatus?" + both));
        }

        [Fact]
        public void Status_tiles_count_success_failure_and_pending()
        {
            string both = user + "&" + cust;
            foreach (var path in new[] { "GetTotalTransactionStatusCount", "GetTotalTribalTransactionStatusCount" })
            {
                // Both tile endpoints give a total of 5 = 3 + 1 + 1 for the last year.
                var t = Api.Get(H + path + "?type=" + Q("4") + "&" + both)[0];
                Assert.Equal(new[] { 5, 3, 1, 1 }, new[] { (int)t["tcount"], (int)t["scount"], (int)t["fcount"], (int)t["pcount"] });
            }
            // the period: 1 today, 4 the last year, any other all
            Assert.Equal(5, (int)Api.Get(H + "GetTotalTransactionStatusCount?type=" + Q("1") + "&" + both)[0]["tcount"]);
            // Type 0 adds the old transfer, making 6.
            Assert.Equal(6, (int)Api.Get(H + "GetTotalTransactionStatusCount?type=" + Q("0") + "&" + both)[0]["tcount"]);
            // Two file rows under one name, one Success and one Failed, for the file views below.
            UserDb.Row("insert into sftpfileregister (filename, filetype, status) values (:0, 'HMTYPE', 'Success'), (:1, 'HMTYPE', 'Failed')", "hm" + f.Seq + ".xml", "hm" + f.Seq + ".xml");
            foreach (var path in new[] { "GetTotalTransactionCount?type=" + Q("4"), "GetTransactionStatus", "GetTotalFileCount", "GetBeneficiaryStatus",
                                         "GetVendorStatus", "GetDscStatus", "GetLimitStatus" })
            {
                var t = Api.Get(H + path)[0];
                // These endpoints count all rows, so only the identity total = success + failure +
                // pending is checked, not fixed numbers.
                Assert.Equal((int)t["tcount"], (int)t["scount"] + (int)t["fcount"] + (int)t["pcount"]);
            }
            // At least, not exactly, because rows from other runs count too.
            Assert.True((int)Api.Get(H + "GetTotalTransactionCount?type=" + Q("4"))[0]["tcount"] >= 5);
            Assert.True((int)Api.Get(H + "GetTotalFileCount")[0]["scount"] >= 1);
            var records = Api.Get(H + "GetRecordStatus?type=" + Q("4"));
            Assert.True((int)records.Single(r => (string)r["Recordtype"] == "Transaction")["scount"] >= 3);
            // Both rows of the file are listed for type 1.
            Assert.Equal(2, Api.Get(H + "GetFileDetails?type=" + Q("1")).Count(r => (string)r["filename"] == "hm" + f.Seq + ".xml"));
            var bytype = Api.Get(H + "GetFilesByStatus?type=" + Q("1")).Single(r => (string)r["filetype"] == "HMTYPE");
            Assert.True((int)bytype["scount"] >= 1 && (int)bytype["fcount"] >= 1);
        }

        [Fact]
        public void Account_views_list_the_accounts_with_limit_utilisation_and_balance()
        {
            string both = user + "&" + cust;
            var list = Api.Get(H + "GetAccountNumberList?" + both);
            // The list holds the customer's two accounts, parent first, with encrypted numbers;
            // Bare's account belongs to another customer.
            Assert.Equal(new[] { f.ParentNo, f.ChildNo }, list.Select(r => Enc.DecryptStringAES((string)r["accountnumber"])).ToArray());
            Assert.Equal(2, Api.Get(H + "GetTribalAccountNumberList?" + both).Count());
            var parent = Api.Get(H + "GetAccountwiseDetails?" + both).Single(r => Enc.DecryptStringAES((string)r["accountnumber"]) == f.ParentNo);
            // Parent: limit 10000, utilized 1500 from its successful 1000 + 500, balance 5000.
            Assert.Equal(new double[] { 10000, 1500, 5000 }, new[] { (double)parent["limit"], (double)parent["utilizedamount"], (double)parent["balanceamount"] });
            // The child's balance comes back encrypted and formatted with two decimals.
            Assert.Contains(Api.Get(H + "GetTribalAccountWiseBalance?" + both), r => Enc.DecryptStringAES((string)r["balance"]) == "2500.00");
            Assert.Equal(2200, Api.Get(H + "getAcWiseUtilizebyDuration?type=" + Q("4") + "&" + both).Sum(r => (double)r["utilization"]));
            var ac = Api.Get(H + "GetAcUtilization?" + cust + "&accountnumber=" + Q(f.ParentNo));
            // For the parent alone, 1500 used out of 10000 leaves 8500.
            Assert.Equal(new double[] { 1500, 8500 }, new[] { (double)ac["utilized"], (double)ac["balance"] });
            // the customer's whole limit (10000, on the parent alone) against the use of both accounts
            var all = Api.Get(H + "GetUtilizationstatus?" + both);
            Assert.Equal(new double[] { 2250, 7750 }, new[] { (double)all["utilized"], (double)all["balance"] });
            // no limit at all: the balance is the one the bank holds for the account
            var bare = Api.Get(H + "GetUtilizationstatus?" + user + "&customerid=" + Q(f.Bare.ToString()));
            Assert.Equal(new double[] { 0, 4000 }, new[] { (double)bare["utilized"], (double)bare["balance"] });
            string associated = Convert.ToString(UserDb.Scalar("select coalesce(associatedaccountnumber, '') from usermaster where userid = 1"));
            // The dashboard returns the user's associated account encrypted; an empty value is
            // compared as it is.
            Assert.Equal(new[] { associated }, Api.Get(H + "GetAssociatedAcnoforDashboard?" + user + "&customerid=" + f.Customer).Select(a => (string)a == "" ? "" : Enc.DecryptStringAES((string)a)));
        }

        [Fact]
        public void Transaction_views_list_and_group_the_transfers()
        {
            string both = user + "&" + cust;
            var details = Api.Get(H + "GetTransactionDetailsdashboard?" + both);
            // Six rows: the five recent transfers and the old one.
            Assert.Equal(6, details.Count());
            Assert.Contains(details, r => Enc.DecryptStringAES((string)r["debitacctno"]) == f.ChildNo && (string)r["Status"] == "Success");
            var top = Api.Get(H + "GetTribalTopTransaction?" + both)[0];
            // The top transaction is the parent's 1000, with the account number and status text
            // encrypted.
            Assert.Equal(new object[] { 1000.0, f.ParentNo, "Success" }, new object[] { (double)top["txnamount"], Enc.DecryptStringAES((string)top["debitacctno"]), Enc.DecryptStringAES((string)top["Status"]) });
            // ALL sums the successful 2200 of both accounts; the parent alone gives 1000 + 500 =
            // 1500.
            Assert.Equal(2200, Api.Get(H + "GetMonthlyTribalAccountWiseTransaction?type=" + Q("4") + "&" + both + "&AccountNumber=" + Q("ALL")).Sum(r => (double)r["amount"]));
            Assert.Equal(1500, Api.Get(H + "GetDailyTribalAccountWiseTransaction?type=" + Q("4") + "&" + both + "&AccountNumber=" + Q(f.ParentNo)).Sum(r => (double)r["amount"]));
            Assert.Equal(0.02, Api.Get(H + "GetPaymentDetails?type=" + Q("1") + "&" + cust).Sum(r => (double)r["amountinlac"]));
            var counts = Api.Get(H + "GetTransactionCount?" + both + "&Financialyear=2026-2027&ProjectName=&ULBName=" + Uri.EscapeDataString(f.UlbName));
            Assert.Equal(new double[] { 3, 1, 1 }, counts.Select(r => (double)r["TransactionCount"]).ToArray());
        }

        [Fact]
        public void Head_component_views_answer_the_heads_limit_and_use()
        {
            var heads = Api.Get(H + "GetHeadComponentListForDashboard?customerid=" + f.Customer);
            var head = heads.Single();
            // The component id comes back encrypted and is passed on in that form.
            Assert.Equal(f.Component.ToString(), Enc.DecryptStringAES((string)head["LIMITHEADCOMPONENTID"]));
            string q = cust + "&accountnumber=" + Q(f.ParentNo) + "&headComponent=" + Uri.EscapeDataString((string)head["LIMITHEADCOMPONENTID"]);
            var util = Api.Get(H + "GetHeadWiseAcUtilization?" + q);
            // Head-wise use of the parent: 1500 of the 4000 component limit, leaving 2500.
            Assert.Equal(new double[] { 1500, 2500 }, new[] { (double)util["utilized"], (double)util["balance"] });
            Assert.NotEmpty(Api.Get(H + "GetHeadWiseAcUtilizationDetails?" + q));
        }

        [Fact]
        public void Hierarchy_views_draw_the_linked_accounts()
        {
            var chart = Api.Get(H + "GetOrgChartDetails?" + user + "&" + cust);
            var nodes = chart["lstnodesTiles"];
            // Two nodes: the parent, which is the root with fromId -1, and the child, whose label
            // carries its account number.
            Assert.Equal(2, nodes.Count());
            Assert.Equal("-1", (string)nodes.Single(n => (string)n["id"] == f.Parent.ToString())["fromId"]);
            Assert.Contains("A/c No : " + f.ChildNo, (string)nodes.Single(n => (string)n["id"] == f.Child.ToString())["name"]);
            Assert.Equal(1, (int)chart["ccount"]);
            // One arrow, starting at the parent's id.
            Assert.Equal(f.Parent.ToString(), (string)chart["Arrow"].Single()[0]);
            var tree = Api.Get(H + "GetAccountHierarchyDetails?userId=" + Q("1") + "&financialYear=2026-2027");
            var root = tree.SingleOrDefault(n => ((string)n["name"]).Contains("Account Number : " + f.ParentNo));
            if (root != null)
                Assert.Contains("Account Number : " + f.ChildNo, (string)root["children"].Single()["name"]);
            else // when these two are the only linked accounts, the code keeps the child alone
                Assert.Contains(tree, n => ((string)n["name"]).Contains("Account Number : " + f.ChildNo));
            var sna = Api.Get(H + "GetSnaDetails?type=" + Q("4")).Single(r => (string)r["childacno"] == f.ParentNo);
            // The parent's SNA debit is its successful 1000 + 500.
            Assert.Equal(1500, (double)sna["debitamt"]);
        }

        [Fact]
        public void Scheme_and_sweep_views_answer_the_customers_schemes()
        {
            var total = Api.Get(H + "GetSchemeDetails?" + cust)[0];
            // In lakh: 1 scheme, a 300000 budget as 3, 100000 used as 1, and 2 unused.
            Assert.Equal(new double[] { 1, 3, 1, 2 }, new[] { (double)total["totalschemes"], (double)total["totalbudgetamountinlac"],
                                                             (double)total["totalutilizedamountinlac"], (double)total["totalunutilizedamountinlac"] });
            // 300000 - 100000 = 200000 unused, this time as a plain amount.
            Assert.Equal(200000, (double)Api.Get(H + "GetCustomerwiseSchemeDetails?" + cust).Single()["unutilizedamount"]);
            var acc = Api.Get(H + "GetSchemeWiseAccountDetails?schemeid=" + Q(f.Scheme.ToString()) + "&" + cust).Single();
            Assert.Equal("HmParent " + f.Seq, (string)acc["fromaccountname"]);
            Assert.Contains(Api.Get(H + "GetMivivoSchemeDetails?type=" + Q("1")), r => (string)r["schemename"] == "HmScheme " + f.Seq);
            Assert.Equal(2.5, (double)Api.Get(H + "GetSweepDetails?type=" + Q("1") + "&" + cust).Single()["sweepamountinlac"]);
            // The parent appears with its balance of 5000.
            Assert.Contains(Api.Get(H + "GetVendorProgress?type=" + Q("4")), r => (string)r["accountnumber"] == f.ParentNo && (double)r["balance"] == 5000);
        }

        [Fact]
        public void Ulb_views_answer_funds_heads_wards_and_work_orders()
        {
            string q = user + "&" + cust + "&Financialyear=2026-2027&ProjectName=&ULBName=" + Uri.EscapeDataString(f.UlbName);
            var fund = Api.Get(H + "GetFundUtilizationStatus?" + q);
            // Project funds: 850 allocated and 350 outstanding, so 850 - 350 = 500 used. Admin
            // expense: 100 allocated, 40 outstanding, 60 used.
            Assert.Equal(new double[] { 850, 500, 350 }, fund.Select(r => (double)r["ProjectPayment"]).ToArray());
            Assert.Equal(new double[] { 100, 60, 40 }, fund.Select(r => (double)r["AdminExpPayment"]).ToArray());
            var ulb = Api.Get(H + "GetULBStatus?" + q).Single();
            // IEC use is 50 allocated less 10 outstanding, which is 40.
            Assert.Equal(new double[] { 500, 60, 40 }, new[] { (double)ulb["ProjectUtilizedLimit"], (double)ulb["AOEUtilizedLimit"], (double)ulb["IECUtilizedLimit"] });
            // 600 matches both the work order's released amount and the successful vendor payment.
            Assert.Equal(600, Api.Get(H + "GetHeadUtilization?" + q).Single(r => (string)r["SchemeName"] == f.HeadName)["UtilizedLimit"].Value<double>());
            Assert.Equal("HmComp " + f.Seq, (string)Api.Get(H + "GetSubHeadWiseUtilization?" + q).Single()["SubSchemeName"]);
            var wo = Api.Get(H + "GetWorkOrderUtilization?" + q).Single();
            // Amounts come back as text with two decimals: 600 released of the 800 allocated.
            Assert.Equal(new[] { f.WorkOrder, "600.00", "800.00" }, new[] { (string)wo["WorkOrderNumber"], (string)wo["UtilizedLimit"], (string)wo["AllocatedLimit"] });
            Assert.Equal("Ward " + f.Seq, (string)Api.Get(H + "GetULBWardWiseUtilization?" + q).Single()["WardName"]);
            var paid = Api.Get(H + "GetTransactionStatus?" + q);
            // Sorting by length puts "90.00" before "600.00". The failed 90 is listed, while the
            // beneficiary's 150, which has no work order, is not.
            Assert.Equal(new[] { "90.00", "600.00" }, paid.Select(r => (string)r["Amount"]).OrderBy(a => a.Length).ToArray());
            Assert.All(paid, r => Assert.Equal(new[] { f.WorkOrder, f.Ward, f.HeadName }, new[] { (string)r["WorkOrder"], (string)r["WardNumber"], (string)r["SchemeName"] }));
            Assert.Equal(2, Api.Get(H + "GetULBS?" + user).Count(r => (string)r["UlbName"] == f.UlbName));
            var address = Api.Get(H + "GetULBAddress?" + user + "&ULBIds=" + f.Ulb).Single();
            Assert.Equal(new[] { f.UlbName, "73.85", "18.52" }, new[] { (string)address["UlbName"], (string)address["Longitude"], (string)address["Latitude"] });
            // only what the bank paid out counts
            var vendor = Api.Get(H + "GetVendorWiseUtilization?" + user + "&" + cust).Single(r => (string)r["PayeeName"] == "HmVendor " + f.Seq);
            // 600, not 690: the vendor's failed 90 is left out.
            Assert.Equal(new[] { "600.00", f.UlbName, f.Ward }, new[] { (string)vendor["Amount"], (string)vendor["ULBName"], (string)vendor["WardNumber"] });
            // The beneficiary's 150 counts in full even without a work order.
            Assert.Equal("150.00", (string)Api.Get(H + "GetBeneficiaryWiseUtilization?" + user + "&" + cust).Single(r => (string)r["PayeeName"] == "HmBeneficiary " + f.Seq)["Amount"]);
        }

        [Fact]
        public void Udd_status_tells_a_department_user_from_an_unknown_one()
        {
            var udd = Api.Get(H + "GetUddStatus?userid=" + Q("1"));
            // User 1 is reported as a department user.
            Assert.True((bool)udd["status"]);
            // an unknown user: no row, so no department
            var none = Api.Get(H + "GetUddStatus?userid=" + Q("987654321"));
            Assert.False((bool)none["status"]);
            // The unknown user's uddStatus is 0.
            Assert.Equal(0, (int)none["uddStatus"]);
        }
    }
}
