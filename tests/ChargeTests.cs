/*
 * Covers the charge master, sweep and payment charges, and debit and credit interest through their
 * API controllers, seeding customers, accounts, sweeps and payments directly through UserDb.
 * SaveConfig writes a charge or interest configuration, and Sweep and Account create the transfers
 * that charges are computed on. Filter builds the shared list and approval body. Each workflow
 * follows maker-checker: user "1" lists and sends, user "2" approves with "A" or rejects with "R",
 * and an approval posted by the sending user leaves the row pending. Balance effects are read
 * through GatewayTests.Account on charge account 100000000001.
 */
using System;
using System.Linq;
using LMSBankApi.DAL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>Charges and interest: the charge master, sweep and payment charges, debit and credit interest.</summary>
    public class ChargeTests
    {
        static readonly clsEncr Enc = new clsEncr();
        static readonly string Run = DateTime.Now.Ticks.ToString().Substring(6);
        const string Master = "/api/SweepChsrgesMasterApi/";

        /// <summary>
        /// Passes the plain value through Api.Field and URL-escapes the result for query strings.
        /// </summary>
        static string Q(string plain) { return Uri.EscapeDataString(Api.Field(plain)); }

        /// <summary>A new customer: its id and name.</summary>
        static Tuple<int, string> Customer(string tag)
        {
            // The name embeds the tag and Run, so list endpoints filtered by customer name return
            // only this test's rows.
            string name = "Charged " + tag + " " + Run;
            var c = CustomerTests.NewCustomer(name);
            // NewCustomer returns CustPkId in encrypted form, so it is decrypted with
            // Enc.DecryptStringAES before being parsed as the numeric id.
            return Tuple.Create(int.Parse(Enc.DecryptStringAES((string)c["CustPkId"])), name);
        }

        /// <summary>
        /// An id of 0 creates a configuration and any other id edits it; a null ranges or accounts
        /// argument is sent as an empty array. Frequency 3, type 11 and charge account 100000000001
        /// are fixed for every call. The whole answer is returned, and callers read its
        /// SweepCharges object.
        /// </summary>
        internal static JToken SaveConfig(int customerId, string method, string rate, int reviewStatus = 2, int isInterest = 0,
                                 int id = 0, object ranges = null, object accounts = null)
        {
            return Api.Post(Master + "fnSaveSweepCharges", new
            {
                SweepCharges = new { SweepChargeId = id, CustomerId = customerId, ChargesMethod = method, Rate = rate,
                                     UserId = Api.Field("1"), FrequencyId = 3, TypeId = 11, RangeType = "1", Status = "1",
                                     ReviewStatus = reviewStatus, ChargeAccountNumber = "100000000001", IsMennualChargeAllowed = 0 },
                sweepChargeLsts = ranges ?? new object[0], isPayments = 0, isInterest = isInterest,
                AccSweepChargesDetails = accounts ?? new object[0]
            });
        }

        /// <summary>A successful sweep transfer of the customer between two of its accounts (bank numbers 2 and 3).</summary>
        static void Sweep(int customerId, decimal amount)
        {
            // Both accounts are inserted fresh on every call, each with a balance of 5000.
            int from = Account(customerId, "100000000002"), to = Account(customerId, "100000000003");
            // The returned aclinkid ties sweepmaster and sweeptracking to this customer's link.
            var link = UserDb.Scalar("insert into accountlinkmaster (customerid, acclinkname, createdby) values (:0, :1, 1) returning aclinkid",
                                     customerId, "Charge link " + Run);
            UserDb.Scalar("insert into sweepmaster (aclinkid, createdby) values (:0, 1) returning sweepid", link);
            // Transaction status 'P' with the given balancetransfer is the row that the charge and
            // interest lists compute from.
            UserDb.Scalar("insert into sweeptracking (sweepid, aclinkid, fromaccountid, toaccountid, sweepmethod, transactionstatus, balancetransfer, createdby) " +
                          "values (0, :0, :1, :2, 'Target Balance', 'P', :3, 1) returning transactionid", link, from, to, amount);
        }

        static int Account(int customerId, string number)
        {
            // The account is active with a balance of 5000, and the name and number are passed
            // through Enc.Encrypt; the new accountid is returned.
            return Convert.ToInt32(UserDb.Scalar("insert into accountmaster (accountname, accountnumber, customerid, accountstatus, currentbalance) " +
                                                 "values (:0, :1, :2, 1, 5000) returning accountid",
                                                 Enc.Encrypt("Account " + number), Enc.Encrypt(number), customerId));
        }

        /// <summary>
        /// Leave approval null to list or send; pass "A" or "R" to approve or reject as the given
        /// user. The manual-data lists are empty unless a test replaces them.
        /// </summary>
        internal static object Filter(string name, string user, string approval = null, int isInterest = 0, string module = "Sweep")
        {
            return new { customerName = name, LoginUserId = Api.Field(user), ApprovalStatus = approval, PageNo = 1, PageSize = 10,
                         isInterest = isInterest, ModuleName = module, lstMennualChargesData = new object[0],
                         lstMennualInterestData = new object[0] };
        }

        [Fact]
        public void MasterSavesViewsAndRefusesASecondConfiguration()
        {
            Assert.Contains(Api.Get(Master + "GetChargeTypeData"), t => (string)t["SweepChargeType"] == "Percentage");
            var ft = Api.Get(Master + "GetFrequencyAndTypeData");
            Assert.Contains(ft["frequencylst"], t => (string)t["Frequency"] == "Monthly");
            Assert.NotEmpty(ft["typelst"]);

            var c = Customer("master");
            // Review status 1 is read back as "1" from GetPaymentsChargesReviewStatus below.
            var saved = SaveConfig(c.Item1, "3", "1", reviewStatus: 1)["SweepCharges"];
            int id = (int)saved["SweepChargeId"];
            Assert.True(id > 0);
            Assert.Equal("Record Saved Successfully.", (string)saved["Message"]);

            var view = Api.Get(Master + "GetChargeTypeById?chargeTypeId=" + Q(id.ToString()) + "&customerId=" + Q(c.Item1.ToString()) + "&isPayments=0&isInterest=0")["SweepCharges"];
            Assert.Equal("3", (string)view["ChargesMethod"]);
            Assert.Equal("1", (string)view["Rate"]);
            Assert.Equal("1", (string)Api.Get(Master + "GetPaymentsChargesReviewStatus?chargesid=" + id + "&isPayments=0&isInterest=0"));

            // a second configuration of the same kind is refused; the id stays as sent
            var again = SaveConfig(c.Item1, "1", "5")["SweepCharges"];
            Assert.Equal(0, (int)again["SweepChargeId"]);

            // an edit with ranges (method 2) keeps the ranges
            SaveConfig(c.Item1, "2", "0", id: id, ranges: new[] { new { FromRange = 0, ToRange = 1000, Total = "5" },
                                                                   new { FromRange = 1001, ToRange = 999999, Total = "25" } });
            var edited = Api.Get(Master + "fnGetEditedSweepChargeTypeById?chargeTypeId=" + Q(id.ToString()) + "&customerId=" + Q(c.Item1.ToString()) + "&isPayments=0&isInterest=0");
            Assert.Equal(new[] { "5", "25" }, edited["sweepChargeLsts"].Select(r => (string)r["Total"]).ToArray());
            var dates = Api.Get(Master + "GetCreatedNUpatedDateOfSweepMaster?sweepID=" + Q(id.ToString()));
            // After a save and an edit, the endpoint returns two entries for this sweep
            // configuration.
            Assert.Equal(2, dates.Count());
        }

        [Fact]
        public void AccountWiseConfigurationIsSavedAndListed()
        {
            var c = Customer("accountwise");
            int a = Account(c.Item1, "100000000002"), b = Account(c.Item1, "100000000003");
            int id = (int)SaveConfig(c.Item1, "1", "5")["SweepCharges"]["SweepChargeId"];
            string cust = Api.Field(c.Item1.ToString());
            // This edit switches the configuration to method 6 and adds per-account details:
            // account a uses charge type 2 with a flat range of 0 to 500 at rate 4, and account b
            // uses charge type 1 at rate 9.
            SaveConfig(c.Item1, "6", "0", id: id, accounts: new object[] {
                new { AccSweepChargesId = 0, SweepChargeId = id, AccountId = a, CustomerId = cust, AccountNumber = "100000000002",
                      ChargeAccountNumber = "100000000001", ChargeType = 2, Rate = "", Frequency = 3, Type = 11, RangeType = 1,
                      CreditAccChargeDetails = new object[0],
                      accFlatRangeDetails = new[] { new { AccFlatRangeId = 0, AccSweepChargesId = 0, FromRange = 0, ToRange = 500, Rate = "4" } } },
                new { AccSweepChargesId = 0, SweepChargeId = id, AccountId = b, CustomerId = cust, AccountNumber = "100000000003",
                      ChargeAccountNumber = "100000000001", ChargeType = 1, Rate = "9", Frequency = 3, Type = 11, RangeType = 1,
                      CreditAccChargeDetails = new object[0], accFlatRangeDetails = new object[0] } });
            // origList holds one entry per configured account, so each rate is looked up by
            // AccountId.
            var config = Api.Post(Master + "GetAccountWiseSweepChargesConfig?CustomerId=" + Q(c.Item1.ToString()) + "&sweepChargeId=" + id, new { });
            var orig = config["origList"];
            Assert.Equal(2, orig.Count());
            Assert.Equal("4", (string)orig.Single(x => (int)x["AccountId"] == a)["accFlatRangeDetails"].Single()["Rate"]);
            Assert.Equal("9", (string)orig.Single(x => (int)x["AccountId"] == b)["Rate"]);
        }

        [Fact]
        public void SweepChargeIsSentApprovedByAnotherUserPostedAndReversalRejected()
        {
            var c = Customer("sweep");
            // Method 3 at rate 1 with the default review status 2.
            SaveConfig(c.Item1, "3", "1");
            Sweep(c.Item1, 2000);
            const string B = "/api/SweepChargesApi/";

            var list = Api.Post(B + "GetSweepChargesList", Filter(c.Item2, "1"));
            var row = list["SweepCharges"].Single();
            Assert.Equal("Uncharged", (string)row["chargeStatus"]);
            // The expected 20 is 1 percent of the 2000 sweep, and the 3.6 GST is 18 percent of 20.
            Assert.Equal(20.0, (double)row["charges"]);
            Assert.Equal(3.6, (double)row["GST"]);

            // User 1 is the maker here, so its approval below must leave the charge pending.
            Assert.True((bool)Api.Post(B + "SendForCharge", Filter(c.Item2, "1")));
            // the maker cannot approve
            Api.Post(B + "ChargeApproveReject", Filter(c.Item2, "1", "A"));
            Assert.Equal("Pending", (string)Api.Post(B + "GetSweepChargesList", Filter(c.Item2, "1"))["SweepCharges"][0]["chargeStatus"]);

            // The balance is read before the checker approves, so the comparison below isolates
            // this charge.
            double charged = GatewayTests.Account("100000000001").BalanceBook;
            Api.Post(B + "ChargeApproveReject", Filter(c.Item2, "2", "A"));
            row = Api.Post(B + "GetSweepChargesList", Filter(c.Item2, "1"))["SweepCharges"][0];
            Assert.Equal("Charged", (string)row["chargeStatus"]);
            // the charge and its GST, both under the charge's reference
            var status = UserDb.Row("select creditstatus, gstcreditstatus from chargetransactions where chargeid = :0", (int)row["ChargeID"]);
            Assert.Equal(new object[] { "P", "P" }, status.ItemArray);
            // The charge account drops by 20 plus 3.6 of GST, 23.6, compared to two decimal
            // places.
            Assert.Equal(charged - 23.6, GatewayTests.Account("100000000001").BalanceBook, 2);

            // The reversal of the charge itself is rejected, so only the GST reversal below goes
            // through.
            Api.Post(B + "SendForReverse", Filter(c.Item2, "1"));
            Api.Post(B + "ReversalApproveReject", Filter(c.Item2, "2", "R"));
            Assert.Equal("Rejected", (string)Api.Post(B + "GetSweepChargesList", Filter(c.Item2, "1"))["SweepCharges"][0]["WaiveStatus"]);
            // the GST is given back through the gateway once another user approves
            Api.Post(B + "SendForReverseGst", Filter(c.Item2, "1"));
            Api.Post(B + "ReversalApproveRejectGst", Filter(c.Item2, "2", "A"));
            Assert.Equal("Approved", (string)Api.Post(B + "GetSweepChargesList", Filter(c.Item2, "1"))["SweepCharges"][0]["WaiveStatusGst"]);
            // After the approved GST reversal, the reversal GST credit status is 'P'.
            Assert.Equal("P", (string)UserDb.Scalar("select reversalcreditstatusgst from chargetransactions where chargeid = :0", (int)row["ChargeID"]));

            Assert.Contains(Api.Get(B + "GetCustomerListForSweepCharges?UserId=" + Q("1")), x => (string)x["CustomerName"] == c.Item2);
            var graph = Api.Get(B + "GetSweepTransGraphData?customerId=" + c.Item1 + "&type=3");
            // Graph type 3 returns this customer's single sweep with its 2000 transfer.
            Assert.Equal(2000.0, (double)graph.Single()["BalanceTransfer"]);
            string file = (string)Api.Get(B + "FnTTUMSweepChargesFile?UserId=" + Q("1"));
            Assert.StartsWith("SweepChargesXlsx/TTUM_SweepCharges_", file);
            string text = Api.Send(System.Net.Http.HttpMethod.Get, B + "FnDownloadTTUMTextFile", Api.AdminToken).Content.ReadAsStringAsync().Result;
            // The TTUM line lists the charge account, currency, D for debit, the 23.60 total and a
            // reference of LMS followed by the charge id, with fields separated by five spaces.
            Assert.Contains("100000000001     INR     LMS     D     23.60     LMS" + (int)row["ChargeID"], text);
        }

        [Fact]
        public void PaymentChargeIsChargedAndItsReversalApprovedThroughTheGateway()
        {
            var c = Customer("payment");
            // isPayments 1 stores this as a payment-charge configuration, and
            // IsMennualChargeAllowed 1 lets the checker override the amount.
            Api.Post(Master + "fnSaveSweepCharges", new
            {
                SweepCharges = new { SweepChargeId = 0, CustomerId = c.Item1, ChargesMethod = "1", Rate = "15", UserId = Api.Field("1"),
                                     FrequencyId = 3, TypeId = 11, RangeType = "1", Status = "1", ReviewStatus = 2,
                                     ChargeAccountNumber = "100000000001", IsMennualChargeAllowed = 1 },
                sweepChargeLsts = new object[0], isPayments = 1, isInterest = 0, AccSweepChargesDetails = new object[0]
            });
            // a payment that db/60_payments.sql has posted successfully
            UserDb.Scalar("insert into paymentstracking (debitaccountid, customerid, amount, postingstatus, addhoqcrditacname) " +
                          "values (:0, :1, 800, 'Successful', :2) returning paymentstrackingid",
                          Account(c.Item1, "100000000002"), c.Item1, Enc.Encrypt("Payee " + Run));
            const string B = "/api/PaymentChargesApi/";
            var row = Api.Post(B + "GetPaymentChargesList", Filter(c.Item2, "1"))["PaymentCharges"].Single();
            Assert.Equal("Uncharged", (string)row["chargeStatus"]);
            // The charge equals the rate of 15 rather than a share of the 800 payment.
            Assert.Equal(15.0, (double)row["charges"]);
            Assert.Equal("Payee " + Run, (string)row["ToAccountName"]);

            Assert.True((bool)Api.Post(B + "SendForCharge", Filter(c.Item2, "1")));
            // the checker changes the charge by hand, with a comment
            var approve = JObject.FromObject(Filter(c.Item2, "2", "A"));
            // The manual entry replaces the computed 15 with 10 for this charge id.
            approve["lstMennualChargesData"] = JArray.FromObject(new[] { new { chargeId = (int)row["ChargeID"], charge = 10.0, comment = "agreed" } });
            Api.Post(B + "ChargeApproveReject", approve);
            row = Api.Post(B + "GetPaymentChargesList", Filter(c.Item2, "1"))["PaymentCharges"].Single();
            Assert.Equal("Charged", (string)row["chargeStatus"]);
            Assert.Equal(10.0, (double)row["charges"]);
            // Trimmed so padding in the stored comment does not affect the comparison.
            Assert.Equal("agreed", ((string)row["menualchargeComment"]).Trim());

            // These outcomes are the reverse of the sweep test: the charge reversal is approved
            // and the GST reversal is rejected.
            Api.Post(B + "SendForReverse", Filter(c.Item2, "1"));
            Api.Post(B + "ReversalApproveReject", Filter(c.Item2, "2", "A"));
            Api.Post(B + "SendForReverseGst", Filter(c.Item2, "1"));
            Api.Post(B + "ReversalApproveRejectGst", Filter(c.Item2, "2", "R"));
            row = Api.Post(B + "GetPaymentChargesList", Filter(c.Item2, "1"))["PaymentCharges"].Single();
            Assert.Equal("Approved", (string)row["WaiveStatus"]);
            Assert.Equal("Rejected", (string)row["WaiveStatusGst"]);
        }

        [Fact]
        public void DebitInterestIsDeductedThroughTheGateway()
        {
            var c = Customer("debit");
            // isInterest 1 stores a debit-interest configuration of method 1 at rate 7.
            SaveConfig(c.Item1, "1", "7", isInterest: 1);
            Sweep(c.Item1, 1000);
            const string B = "/api/DebitInterestApi/";
            var row = Api.Post(B + "GetDebitInterestList", Filter(c.Item2, "1"))["DebitInterest"].Single();
            Assert.Equal("Not Deducted", (string)row["interestStatus"]);
            // The interest equals the rate of 7 on the 1000 sweep.
            Assert.Equal(7.0, (double)row["interest"]);

            Api.Post(B + "SendForInterest", Filter(c.Item2, "1"));
            Api.Post(B + "InterestApproveReject", Filter(c.Item2, "2", "A"));
            row = Api.Post(B + "GetDebitInterestList", Filter(c.Item2, "1"))["DebitInterest"].Single();
            Assert.Equal("Deducted", (string)row["interestStatus"]);

            Api.Post(B + "SendForReverse", Filter(c.Item2, "1"));
            Api.Post(B + "ReversalApproveReject", Filter(c.Item2, "2", "A"));
            // Reading element 0 rather than calling Single still covers this customer's only row.
            Assert.Equal("Approved", (string)Api.Post(B + "GetDebitInterestList", Filter(c.Item2, "1"))["DebitInterest"][0]["WaiveStatus"]);
        }

        [Fact]
        public void CreditInterestIsConfiguredSentAndApprovedIntoTheQueue()
        {
            var c = Customer("credit");
            // The account exists before any credit-interest configuration, so it is picked up by
            // the account query below.
            Account(c.Item1, "100000000006");
            const string B = "/api/CreditInterestsChargeApi/";
            // Tenure 1 is read back as "Monthly", and Rate 50 becomes the InterestAmount of the
            // account row.
            var saved = Api.Post(B + "fnSaveCreditInterest", new { CreditInterestId = 0, Tenure = 1, isFixed = "1", Rate = 50,
                                                                      CustomerId = c.Item1, LoginUserId = 1, ReviewStatus = 1, Status = 1 });
            Assert.True((int)saved["CreditInterestId"] > 0);
            var config = Api.Post(B + "fnGetCreditInterestConfig", new { CustomerId = c.Item1 });
            Assert.Equal("Monthly", (string)config[0]["TENUREDESC"]);

            // Fills the credit-interest rows that fnGetAccountforCreditInterest lists.
            Assert.True((bool)Api.Post(B + "InsertIntoCreditInterest", new { CUSTOMERID = c.Item1, LoginId = 1 }));
            var accounts = Api.Post(B + "fnGetAccountforCreditInterest", new { CustomerId = c.Item1, LoginUserId = 1, PageNo = 1, PageSize = 10 });
            var acc = accounts["CreditInterestCharges"].Single();
            Assert.Equal("100000000006", (string)acc["accountnumber"]);
            Assert.Equal(50, (int)acc["InterestAmount"]);

            // The listed row is sent back as the request body, with the login id added to it.
            acc["LoginId"] = 1;
            Assert.True((bool)Api.Post(B + "SendForCharge", new[] { acc }));
            Assert.True((bool)Api.Post(B + "sendForChargeApproval", new[] { acc }));
            // The newest queue entry for the credited account carries the module name of the
            // credit-interest charge.
            Assert.Equal("Credit Charge Interest", (string)UserDb.Scalar("select modulename from transactionqueue where creditacctno = '100000000006' order by transactionqueueid desc limit 1"));
            var after = Api.Post(B + "fnGetAccountforCreditInterest", new { CustomerId = c.Item1, LoginUserId = 1, PageNo = 1, PageSize = 10 });
            // After approval, the account row's chargeStatus becomes 4.
            Assert.Equal(4, (int)after["CreditInterestCharges"][0]["chargeStatus"]);
            // A reject of the same row is still answered with true after the approval.
            Assert.True((bool)Api.Post(B + "sendForChargeReject", new[] { acc }));
        }
    }
}
