/*
 * Drives the payment endpoints over HTTP and checks their effects in the database. It covers ULB A
 * & OE / IEC payments, administrative expense payments from an SNA account, cashbook entries, PPA
 * batches, approval OTPs, the budget check and bulk payment files. Each test seeds its own rows
 * (workflow stages, a ULB with fixed limits, accounts, payees), with names kept unique by Run and
 * serial. It then calls add, list, approve, reject and execute, and reads balance limits and the
 * transaction queue to see amounts held, given back or queued. File tests upload a sheet built
 * from the template's own columns, import it, then decide on the whole file or take single rows
 * out.
 */
using System;
using System.Linq;
using LMSBankApi.DAL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>
    /// api/PaymentULBApi: an A &amp; OE / IEC payment of a ULB to an AOE/IEC payee, held against the
    /// ULB's limit, approved through the workflow of module 'AOE and IEC Payments' and queued.
    /// </summary>
    public class PaymentUlbTests
    {
        const string Ulb = "/api/PaymentULBApi/";
        /// <summary>
        /// Values inserted straight into the database are encrypted with this instance first, and
        /// ids and fields the API returns encrypted are decrypted with it before they are compared.
        /// </summary>
        static readonly clsEncr Enc = new clsEncr();
        /// <summary>
        /// The tick count without its first six digits keeps only the fast-changing tail, so names,
        /// account numbers and batch ids from one run do not collide with an earlier run's rows.
        /// </summary>
        static readonly string Run = DateTime.Now.Ticks.ToString().Substring(6);
        /// <summary>
        /// Bumped by each helper that creates a ULB or a payee, so several created in one run still
        /// get distinct ids, names and account numbers.
        /// </summary>
        static int serial;
        /// <summary>
        /// Passes a plain value through Api.Field and escapes the result, so it can be placed in a
        /// query string.
        /// </summary>
        static string E(string plain) { return Uri.EscapeDataString(Api.Field(plain)); }

        /// <summary>A ULB with an A &amp; OE limit of 100 and an IEC limit of 50, and its account.</summary>
        static Tuple<int, int> UlbAndAccount()
        {
            // Both arguments read the same serial: ++serial bumps it while the first is built, and
            // the name reuses that value. The id returned by the insert is the key that the limit
            // and account rows point to.
            int ulb = Convert.ToInt32(UserDb.Scalar("insert into ulbmaster (ulbid, ulbname, status) values (:p0, :p1, 1) returning id",
                                                    "U" + Run + ++serial, "Pay ULB " + Run + " " + serial));
            // Sets 100 as the A & OE limit and 50 as the IEC limit. GetPayeeAmountLimit reports
            // these as BalanceLimit for config type 1 and 2, which is why the tests start from 100
            // and 50.
            UserDb.Scalar("insert into ulblimitdetail (sanctionid, ulbid, financialyear, sanctionamount, allocatedlimit, balancelimit, ulbaandoelimit, ulbieclimit, status, reviewstatus, createdby) " +
                          "values (1, :p0, '2026-2027', 150, 150, 150, 100, 50, 1, 1, 1) returning id", ulb);
            // Name and number are stored encrypted; the number reuses the serial bumped just
            // above, so each ULB's account number differs within a run.
            int account = Convert.ToInt32(UserDb.Scalar(
                "insert into accountmaster (accountname, accountnumber, accounttype, ulbid, branchid, bankname, accountstatus, reviewstatus) " +
                "values (:p0, :p1, 'Current', :p2, 2, 'LMS Bank', 1, 1) returning accountid",
                Enc.Encrypt("ULB Account " + Run), Enc.Encrypt("5" + Run + serial), ulb));
            return Tuple.Create(ulb, account);
        }

        /// <summary>
        /// Creates an AOE/IEC payee of the given type ("A &amp; OE" or "IEC") through the payee API
        /// and returns its new id. Each call bumps serial, so two payees made in one run have
        /// different names and account numbers.
        /// </summary>
        static int Payee(string type)
        {
            var answer = Api.Post("/api/AOEandIECPayeeApi/AddEditAEOandIECPayee?MMID=", new
            {
                PayeeId = 0, PayeeTitle = "Mr", PayeeName = "Ulb Payee " + Run + " " + ++serial, PayeeType = type, MobileNumber = "9876543210",
                EmailId = "payee@example.org", Address = "Main Road 1", BankName = "ABCD Bank", AccountNumber = "8" + Run + serial,
                IFSCCode = "ABCD0001001", AadharNumber = "123412341234", PAN = "ABCDE1234F", TAN = "", GSTIN = "", PayeeStatus = "1",
                ReviewStatus = 1, userId = Api.Field("1"), JobCardNumber = "JC" + Run, WardId = "3", Status = 0, OtherPayeeType = "Vendor",
                FatherName = "Father", AccountType = "Single"
            });
            return (int)answer["PayeeId"];
        }

        /// <summary>AOE and IEC Payments: a maker's stage and a checker's stage, both for the administrator (customer 3707, as the code asks).</summary>
        internal static void Workflow()
        {
            // On a repeat call, "on conflict do nothing" lets the insert pass quietly, so every
            // test can call Workflow regardless of order.
            UserDb.Scalar("insert into customermaster (custpkid, customername, status, reviewstatus, isdelete) " +
                          "values (3707, 'Urban Development Department', 1, 2, 0) on conflict do nothing returning custpkid");
            // After this, a new payment's Status reads "ULB Checker", and CanApproveRecord is 1
            // for the administrator who approves in these tests.
            PaymentTests.Stages(25, 3707, "ULB Checker");
        }

        /// <summary>
        /// One request shape serves add, get, ApproveReject and Execute; fields an action does not
        /// use are still sent. Item2 (the account) goes in ULBAccountId and Item1 (the ULB) in
        /// ulbId. configType 1 is A &amp; OE and 2 is IEC, as the limits checked after adds show. A
        /// payee of 0 is refused as "Invalid payee".
        /// </summary>
        static object Body(Tuple<int, int> ulb, string action, double amount, int configType = 1, int payee = 0)
        {
            return new
            {
                UserId = Api.Field("1"), Action = action, ULBAccountId = ulb.Item2.ToString(), PayeeConfigType = configType.ToString(),
                PayeeConfigId = payee.ToString(), Amount = amount, Remark = "Ulb payment " + Run, ulbId = ulb.Item1, ulbChildId = 0,
                PageNo = 1, PageSize = 50, RejectionRemarks = "Not due"
            };
        }

        /// <summary>
        /// The payment id goes in the query and the body carries a zero amount. The answer is a
        /// list of the decided payments with their new Status, and it is empty when nothing could
        /// be decided, such as approving an already rejected one.
        /// </summary>
        static JToken Decide(Tuple<int, int> ulb, int id, string approveReject)
        {
            return Api.Post(Ulb + "ApproveReject?userId=" + E("1") + "&selectedIds=" + id + "&approveReject=" + approveReject, Body(ulb, "ApproveReject", 0));
        }

        /// <summary>
        /// Reads the ULB's remaining balance for one config type as a double, so tests can compare
        /// it with whole numbers like 70.
        /// </summary>
        static double Limit(Tuple<int, int> ulb, string configType)
        {
            return (double)Api.Get(Ulb + "GetPayeeAmountLimit?UserId=" + E("1") + "&ConfigType=" + E(configType) + "&ulbid=" + ulb.Item1)["BalanceLimit"];
        }

        [Fact]
        public void UlbPayment_IsMadeWithinTheLimitApprovedAndQueued()
        {
            // Workflow must come first: without its stages a new payment would not reach the "ULB
            // Checker" status asserted below.
            Workflow();
            var ulb = UlbAndAccount();
            int payee = Payee("A & OE");
            var config = Api.Get(Ulb + "GetPayeeConfig?UserId=" + E("1") + "&ConfigType=" + E("1") + "&ulbid=" + ulb.Item1);
            // Payee ids come back encrypted, so each is decrypted before it is compared with the
            // id the payee API returned.
            Assert.Contains(config, p => Enc.DecryptStringAES((string)p["PayeeId"]) == payee.ToString());
            Assert.Equal("100.00", (string)config.First()["PayeeAmountLimit"]);
            Assert.Contains(Api.Post(Ulb + "GetPayeeList", new { }), p => (int)p["Id"] == payee);

            // Adding 30 under config type 1 holds it against the A & OE limit at once: 100 - 30 =
            // 70, while IEC stays at 50.
            var added = Api.Post(Ulb + "getULBPayments", Body(ulb, "add", 30, 1, payee));
            Assert.Equal("", (string)added["ErrorMsg"]);
            var row = added["payments"].Single();
            int id = (int)row["PaymentULBId"];
            Assert.Equal("ULB Checker", (string)row["Status"]);
            Assert.Equal(70, Limit(ulb, "1"));
            Assert.Equal(50, Limit(ulb, "2"));

            var listed = Api.Post(Ulb + "getULBPayments", Body(ulb, "get", 0));
            // The ULB was created in this test, so its list holds just the one payment.
            Assert.Equal(1, (int)listed["TotalNoOfRecords"]);
            Assert.Equal(1, (int)listed["payments"].Single()["CanApproveRecord"]);

            var approved = Decide(ulb, id, "A");
            Assert.Equal("Approved", (string)approved.Single()["Status"]);
            // Approval writes one queue row whose transparticular is the payment id; "I" status,
            // amount 30 and NEFT mode are expected.
            var queued = UserDb.Row("select status, txnamount, transactionmode from transactionqueue where modulename = 'AOE and IEC Payments' and transparticular = :p0", id.ToString());
            Assert.Equal("I", (string)queued["status"]);
            Assert.Equal(30m, (decimal)queued["txnamount"]);
            Assert.Equal("NEFT", (string)queued["transactionmode"]);
            Api.Post(Ulb + "Execute?userId=" + E("1") + "&selectedIds=" + id, Body(ulb, "Execute", 0));
            // Execute must leave the queue at one row for the payment rather than queue it again.
            Assert.Equal(1L, Convert.ToInt64(UserDb.Scalar("select count(*) from transactionqueue where modulename = 'AOE and IEC Payments' and transparticular = :p0", id.ToString())));
        }

        [Fact]
        public void UlbPayment_OverTheLimitIsRefused_AndARejectedOneGivesItsLimitBack()
        {
            Workflow();
            var ulb = UlbAndAccount();
            int payee = Payee("IEC");
            // 40 under IEC leaves 50 - 40 = 10.
            var added = Api.Post(Ulb + "getULBPayments", Body(ulb, "add", 40, 2, payee));
            int id = (int)added["payments"].Single()["PaymentULBId"];
            Assert.Equal(10, Limit(ulb, "2"));
            // A further 20 exceeds the 10 left, so it is refused; the next line's payee id of 0 is
            // refused too. Neither is stored, so the list below still holds one payment.
            Assert.Contains("balance limit", (string)Api.Post(Ulb + "getULBPayments", Body(ulb, "add", 20, 2, payee))["ErrorMsg"]);
            Assert.Contains("Invalid payee", (string)Api.Post(Ulb + "getULBPayments", Body(ulb, "add", 5, 2, 0))["ErrorMsg"]);
            Assert.Single(Api.Post(Ulb + "getULBPayments", Body(ulb, "get", 0))["payments"]);
            var rejected = Decide(ulb, id, "R");
            Assert.Equal("Rejected", (string)rejected.Single()["Status"]);
            // Rejection gives the held 40 back, restoring IEC to 50, and nothing is queued for the
            // payment.
            Assert.Equal(50, Limit(ulb, "2"));
            Assert.Null(UserDb.Scalar("select 1 from transactionqueue where modulename = 'AOE and IEC Payments' and transparticular = :p0", id.ToString()));
            Assert.Empty(Decide(ulb, id, "A"));
        }
            const string Admin = "/api/AdminExpensePaymentApi/";

        [Fact]
        public void AdminExpensePayment_IsMadeApprovedAndQueued_AndARejectedOneGivesItsLimitBack()
        {
            // Stages with customer 0 set "Admin Checker" as the first stage of new administrative
            // expense payments.
            PaymentTests.Stages(27, 0, "Admin Checker");
            // An account flagged sna '1' with no ULB; it is the SNA account whose AdminAmountLimit
            // the checks below read.
            int sna = Convert.ToInt32(UserDb.Scalar(
                "insert into accountmaster (accountname, accountnumber, accounttype, branchid, bankname, accountstatus, reviewstatus, sna) " +
                "values (:p0, :p1, 'Current', 2, 'LMS Bank', 1, 1, '1') returning accountid", Enc.Encrypt("SNA Account " + Run), Enc.Encrypt("6" + Run)));
            var saved = Api.Post("/api/PayeeMasterApi/AddEditPayee", new
            {
                PayeeId = 0, PayeeTitle = "Mr", PayeeName = "Admin Payee " + Run, PayeeType = "Vendor", MobileNumber = "9876543210", EmailId = "payee@example.org",
                Address = "Main Road 1", BankName = "LMS Bank", AccountNumber = "4" + Run, IFSCCode = "LMSB0000002", AadharNumber = "123412341234",
                PAN = "ABCDE1234F", TAN = "", GSTIN = "", PayeeStatus = "1", ReviewStatus = 1, userId = Api.Field("1"), JobCardNumber = "JC" + Run,
                WardId = "3", Status = 0, OtherPayeeType = "Vendor", FatherName = "Father", AccountType = "Single"
            });
            int payee = (int)saved["PayeeId"];
            Assert.Contains(Api.Post(Admin + "GetPayeeList", new { }), p => (int)p["Id"] == payee);
            // AccountIds come back encrypted, so each is decrypted to find this test's account.
            // The limit is read before and after each step rather than assumed, since only
            // differences are asserted.
            Func<double> limit = () => (double)Api.Get(Admin + "GetSNAAccount?userId=" + E("1")).Single(a => Enc.DecryptStringAES((string)a["AccountId"]) == sna.ToString())["AdminAmountLimit"];
            double before = limit();
            Func<string, double, object> body = (action, amount) => new
            {
                UserId = Api.Field("1"), Action = action, SNAAccountId = sna.ToString(), PayeeId = payee, Amount = amount, Remark = "Admin " + Run,
                PageNo = 1, PageSize = 50, RejectionRemarks = "Not due"
            };
            Func<int, string, JToken> decide = (id, ar) => Api.Post(Admin + "ApproveReject?userId=" + E("1") + "&selectedIds=" + id + "&approveReject=" + ar, body("ApproveReject", 0));

            // Adding 25 lowers the SNA limit by 25 right away, before any approval.
            var first = Api.Post(Admin + "GetAdminExpensePayments", body("add", 25));
            Assert.Equal("", (string)first["ErrorMsg"]);
            int paid = (int)first["payments"].Single()["AdminExpensePaymentId"];
            Assert.Equal("Admin Checker", (string)first["payments"].Single()["Status"]);
            Assert.Equal(before - 25, limit());
            Assert.Equal("Approved", (string)decide(paid, "A").Single()["Status"]);
            var queued = UserDb.Row("select status, txnamount, transactionmode from transactionqueue where modulename = 'Monitoring and Supervision Payments' and transparticular = :p0", paid.ToString());
            Assert.Equal(25m, (decimal)queued["txnamount"]);
            // Administrative payments queue under module 'Monitoring and Supervision Payments'
            // with mode "Fund Trans", unlike NEFT for ULB payments.
            Assert.Equal("Fund Trans", (string)queued["transactionmode"]);

            var second = Api.Post(Admin + "GetAdminExpensePayments", body("add", 15));
            // The answer lists both payments, so the highest id is the one just added.
            int refused = (int)second["payments"].Max(p => (int)p["AdminExpensePaymentId"]);
            Assert.Equal(2, (int)Api.Post(Admin + "GetAdminExpensePayments", body("get", 0))["TotalNoOfRecords"]);
            Assert.Equal("Rejected", (string)decide(refused, "R").Single()["Status"]);
            // After rejection the limit is back to before - 25: the 15 held by the second payment
            // is given back, while the approved 25 stays spent.
            Assert.Equal(before - 25, limit());
            Assert.Null(UserDb.Scalar("select 1 from transactionqueue where modulename = 'Monitoring and Supervision Payments' and transparticular = :p0", refused.ToString()));
        }
            [Fact]
        public void CashbookEntry_IsAddedAndListedForItsAccount()
        {
            var ulb = UlbAndAccount();
            // Account ids in the answer are encrypted and are decrypted before comparing with the
            // new ULB account's id.
            Assert.Contains(Api.Post("/api/PaymentCashbookApi/GetAcccounts?uid=" + E("1"), new { }), a => Enc.DecryptStringAES((string)a["AcId"]) == ulb.Item2.ToString());
            Func<string, double, JToken> call = (action, amount) => Api.Post("/api/PaymentCashbookApi/GetCashbook", new
            {
                userId = Api.Field("1"), Action = action, DRCR = "Dr", DebitAccountId = ulb.Item2, Amount = amount, Comments = "Cash " + Run, PageNo = 1, PageSize = 10
            });
            // A debit of 12.5 on the new account; since the account is fresh, the list that
            // follows holds exactly this one entry.
            call("add", 12.5);
            var listed = call("get", 0);
            Assert.Equal(1, (int)listed["TotalNoOfRecords"]);
            var row = listed["cashbooks"].Single();
            Assert.Equal(12.5, (double)row["Amount"]);
            Assert.Equal("Dr", (string)row["DRCR"]);
            Assert.Equal("Cash " + Run, (string)row["Comments"]);
        }
            [Fact]
        public void PpaBatch_IsSubmittedApprovedAndRejected_AndItsOfficeOrderKept()
        {
            const string Ppa = "/api/PPAVerification/";
            string batch = "PPA" + Run;
            // Rows go straight into ppatransactions under one batch number, each with a distinct
            // credit reference, so the batch is pending without going through any upload.
            Func<string, int> row = credit => Convert.ToInt32(UserDb.Scalar(
                "insert into ppatransactions (batchnumber, debitamount, cpsmscredittran, creditaccountnumber, creditaccountname, creditifsc, pmtmtd, makerid) " +
                "values (:p0, 10, :p1, '123456789', 'Vendor', 'ABCD0001001', 'NEFT', 'M1') returning id", batch, credit));
            int first = row("C1" + Run), second = row("C2" + Run);
            Assert.Contains(Api.Get(Ppa + "GetBatchNumber?UserId=" + E("1")), b => (string)b["batchId"] == batch);
            var rows = Api.Get(Ppa + "GetTransactionDataViaBatchId?BatchId=" + E(batch) + "&UserId=" + E("1"));
            // The batch lists its rows in insertion order, first then second.
            Assert.Equal(new[] { first, second }, rows.Select(r => (int)r["id"]).ToArray());

            Assert.Equal("Action Executed Successfully", (string)Api.Post(Ppa + "SubmitForApproval", new[] { new { id = first, UserId = Api.Field("1") }, new { id = second, UserId = Api.Field("1") } }));
            // Submitting moves each row to approval status "BM".
            Assert.Equal("BM", (string)UserDb.Scalar("select approvalstatus from ppatransactions where id = :p0", first));
            Api.Post(Ppa + "ApproveBatchTransaction", new { Status = "A", UserId = Api.Field("1"), LstBatchTransactionModel = new[] { new { id = first } } });
            // An approved row leaves the batch list, and only the second row remains pending.
            Assert.Equal(new[] { second }, Api.Get(Ppa + "GetTransactionDataViaBatchId?BatchId=" + E(batch) + "&UserId=" + E("1")).Select(r => (int)r["id"]).ToArray());
            Assert.Equal("Batch Rejected Successfully", (string)Api.Post(Ppa + "RejectBatchTransaction", new { Status = "R", UserId = Api.Field("1"), LstBatchTransactionModel = new[] { new { id = second } } }));
            // Once its last row is rejected, the batch no longer appears among batch numbers.
            Assert.DoesNotContain(Api.Get(Ppa + "GetBatchNumber?UserId=" + E("1")), b => (string)b["batchId"] == batch);

            // The office order upload is multipart: batch id and login user as text parts, plus a
            // three-byte file named order.pdf.
            var form = new System.Net.Http.MultipartFormDataContent();
            form.Add(new System.Net.Http.StringContent(batch), "BatchId");
            form.Add(new System.Net.Http.StringContent("1"), "LoginUserId");
            form.Add(new System.Net.Http.ByteArrayContent(new byte[] { 1, 2, 3 }), "file", "order.pdf");
            // Sent with the admin token through Api.Send; the body is read synchronously and
            // parsed as a JSON list of saved files.
            var saved = JToken.Parse(Api.Send(System.Net.Http.HttpMethod.Post, Ppa + "PostPPAOfficeOrderFile", Api.AdminToken, form).Content.ReadAsStringAsync().Result);
            Assert.Equal("order.pdf", (string)saved.Single()["FileName"]);
            var kept = Api.Get(Ppa + "GetPPAOfficeOrderFileByBatchID?BatchId=" + batch).Single();
            Assert.Equal("order.pdf", (string)kept["FileName"]);
        }
            [Theory]
        [InlineData(Ulb)]
        [InlineData(Admin)]
        public void ApprovalOtp_IsSentAndVerified(string api)
        {
            var admin = UserDb.Row("select email, mobilenumber from usermaster where userid = 1");
            // Email and mobile are stored encrypted and are decrypted before being sent as the OTP
            // request's username and mobile number.
            string email = Enc.Decrypt((string)admin["email"]), mobile = Enc.Decrypt((string)admin["mobilenumber"]);
            string payment = "8" + Run + api.Length;
            PaymentTests.AllDayBusinessDay();
            int answer = (int)Api.Get(api + "GetAuthorizationOTP?username=" + E(email) + "&mobileNumber=" + E(mobile) + "&paymentid=" + E(payment) +
                                      "&userId=" + E("1") + "&OTPVerify=0");
            if (answer == -1) return;  // outside business hours the code sends none
            // 1 means an OTP was sent; it is then read back, decrypted, from the newest paymentotp
            // row for this payment id.
            Assert.Equal(1, answer);
            string otp = Enc.Decrypt((string)UserDb.Scalar("select otp from paymentotp where paymentid = :p0 order by id desc limit 1", payment));
            string verify = api + "VerifyPaymentApprovalOtp?UserId=" + E("1") + "&mobileNumber=" + E(mobile) + "&paymentFileId=" + E(payment) + "&OTPVerify=0&otpNumber=";
            Assert.Null((string)Api.Get(verify + E(otp))["ErrorMsg"]);
            // The wrong code is chosen so that it never equals the real one: 222222 when the real
            // OTP is 111111, otherwise 111111.
            Assert.Equal("Invalid OTP", (string)Api.Get(verify + E(otp == "111111" ? "222222" : "111111"))["ErrorMsg"]);
        }
            [Fact]
        public void CheckBudgetMasterData_TellsWhetherTheCurrentYearHasAnActiveBudget()
        {
            // The expected answer comes from the database itself: an active, undeleted budget for
            // the financial year marked current.
            bool active = UserDb.Scalar("select 1 from budgetmaster b join financialyearmaster f on f.name = b.financialyear " +
                                        "where f.iscurrentfy = 1 and b.status = 1 and b.isdelete = 0 limit 1") != null;
            Assert.Equal(active ? "Budget is available" : "Budget is not configured for the current financial year",
                         (string)Api.Get(Ulb + "checkBudgetMasterData"));
        }
            // ---- payment files: PostFile, GetAndInsertImportFileData (checked rows), the file's payments, approval ----
        static readonly string Root = System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));

        /// <summary>Uploads a sheet with the template's columns, each row a column name to value map.</summary>
        static string PostFile(string api, string template, params System.Collections.Generic.Dictionary<string, string>[] rows)
        {
            // The sheet's columns come from the API's own template, so every row must hold a value
            // for each column; r[h] throws KeyNotFoundException for a missing one.
            PaymentTests.AllDayBusinessDay();
            string[] header = Api.Post(api + "GetTemplateFileColumns?tfn=" + template, null).Select(c => (string)c).ToArray();
            // The header row comes first, then each row's values in header order, built into an
            // xlsx by PaymentFileTests.Xlsx.
            return PostFile(api, PaymentFileTests.Xlsx(new[] { header }.Concat(rows.Select(r => header.Select(h => r[h]).ToArray())).ToArray()));
        }

        static string PostFile(string api, byte[] content)
        {
            var form = new System.Net.Http.MultipartFormDataContent();
            form.Add(new System.Net.Http.ByteArrayContent(content), "file", "pay_" + Run + ".xlsx");
            // The parsed answer of PostFile is returned as text; callers pass it as fileName to
            // the import.
            return JToken.Parse(Api.Send(System.Net.Http.HttpMethod.Post, api + "PostFile", Api.AdminToken, form).Content.ReadAsStringAsync().Result).ToString();
        }

        static System.Collections.Generic.Dictionary<string, string> Row(int payee, string table, string type, string amount)
        {
            // A payee of 0 yields an unknown payee named "Nobody" with a fresh "99" account
            // number, which the import flags as not an AOE/IEC payee.
            var stored = payee == 0 ? null : UserDb.Row("select payeename, accountnumber, ifsccode from " + table + " where payeeid = :p0", payee);
            var row = new System.Collections.Generic.Dictionary<string, string>
            {
                { "Payee Name", stored == null ? "Nobody" : Enc.Decrypt((string)stored["payeename"]) },
                { "Payee Account Number", stored == null ? "99" + Run : Enc.Decrypt((string)stored["accountnumber"]) },
                { "IFSC Code", stored == null ? "ABCD0001001" : (string)stored["ifsccode"] }, { "Net Amount", amount }, { "Remark", "File " + Run }
            };
            // Only the ULB template has an Expense Type column; the administrative callers pass
            // null and leave it out.
            if (type != null) row["Expense Type"] = type;
            return row;
        }

        static void UlbFileWorkflow()
        {
            Workflow();
            // Adds the file approval stages on top of the payment ones, so an imported ULB file
            // reads "ULB File Checker".
            PaymentTests.Stages(26, 3707, "ULB File Checker");
        }

        static JToken UlbFile(Tuple<int, int> ulb, params System.Collections.Generic.Dictionary<string, string>[] rows)
        {
            return UlbFile(ulb, PostFile(Ulb, "AOEIECPaymentTemplate.xlsx", rows));
        }

        static JToken UlbFile(Tuple<int, int> ulb, string stored)
        {
            // Imports an already uploaded file for the ULB's account; the answer lists the ULB's
            // files, the new importid and userIdFound, which is false when the file failed.
            return Api.Post(Ulb + "GetAndInsertImportFileData?userId=" + E("1") + "&fileName=" + E(stored) + "&pageNo=1&ULBAccountId=" + ulb.Item2 +
                            "&ulbid=" + ulb.Item1 + "&childId=0", new { });
        }

        static void DecideFile(string api, int import, string approveReject, string ulb = "")
        {
            // The ULB API also needs ulbId and childId, which callers pass as the last argument;
            // the administrative API gets none.
            Api.Post(api + "ApproveRejectFile?userId=" + E("1") + "&iid=" + import + "&approveReject=" + approveReject + ulb + "&RejectionRemarks=Not%20due", new { });
        }

        static object Queued(string module, object id)
        {
            // Gives the queued amount for a payment, or null when the module has no queue row for
            // it.
            return UserDb.Scalar("select txnamount from transactionqueue where modulename = :p0 and transparticular = :p1", module, id.ToString());
        }

        [Fact]
        public void UlbPaymentFile_IsCheckedHoldsTheLimitsIsApprovedAndQueued_ButOneTakenOut()
        {
            UlbFileWorkflow();
            var ulb = UlbAndAccount();
            int aoe = Payee("A & OE"), iec = Payee("IEC");
            // 30 A & OE plus 20 IEC: the file totals 50 and at import holds 70 and 30 against the
            // two limits.
            var answer = UlbFile(ulb, Row(aoe, "aeoandiecpayeemaster", "A & OE", "30"), Row(iec, "aeoandiecpayeemaster", "IEC", "20"));
            Assert.True((bool)answer["userIdFound"]);
            int import = (int)answer["importid"];
            var file = answer["resultdt"].Single(f => (int)f["ImportId"] == import);
            Assert.Equal("ULB File Checker", (string)file["Status"]);
            Assert.Equal(50m, (decimal)file["TotalAmount"]);
            Assert.Equal(1, (int)file["canApproveRecord"]);
            Assert.Equal(70, Limit(ulb, "1"));
            Assert.Equal(30, Limit(ulb, "2"));

            var viewed = Api.Post(Ulb + "GetTemplateFilePaymentData?userId=" + E("1") + "&importid=" + import + "&pageNo=1", new { });
            Assert.Equal(2, (int)viewed["totalnoofrecords"]);
            Assert.Equal(new[] { "A & OE", "IEC" }, viewed["result"].Select(p => (string)p["EXPENSETYPE"]));
            Assert.StartsWith("Ulb Payee " + Run, (string)viewed["result"][0]["PAYEENAME"]);
            // Rows come back in sheet order, so the first is the A & OE row kept and the second
            // the IEC row taken out.
            int kept = (int)viewed["result"][0]["pid"], taken = (int)viewed["result"][1]["pid"];

            Api.Post(Ulb + "RejectPaymentRecordSingle?pid=" + taken, new { });
            // Taking out the 20 IEC row returns it to the IEC limit, back to 50.
            Assert.Equal(50, Limit(ulb, "2"));
            DecideFile(Ulb, import, "A", "&ulbId=" + ulb.Item1 + "&childId=0");
            Assert.Equal(30m, Convert.ToDecimal(Queued("AOE and IEC Payments", kept)));
            Assert.Null(Queued("AOE and IEC Payments", taken));
            Assert.Equal("Executed", (string)UserDb.Scalar("select status from importdetails where importid = :p0", import));
            // After approval A & OE stays at 70: the held 30 is spent, not given back.
            Assert.Equal(70, Limit(ulb, "1"));
        }

        [Fact]
        public void UlbPaymentFile_BadRowsAnUnreadableSheetOrATotalOverTheLimitFailIt_AndARejectedFileGivesItsLimitBack()
        {
            UlbFileWorkflow();
            var ulb = UlbAndAccount();
            int iec = Payee("IEC"), aoe = Payee("A & OE");
            // The row with payee 0 has a bad payee and a zero amount; the last gives an A & OE
            // payee the IEC type. The first row is valid.
            var bad = UlbFile(ulb, Row(iec, "aeoandiecpayeemaster", "IEC", "10"), Row(0, "aeoandiecpayeemaster", "IEC", "0"), Row(aoe, "aeoandiecpayeemaster", "IEC", "5"));
            Assert.False((bool)bad["userIdFound"]);
            var failed = bad["resultdt"].Single(f => (int)f["ImportId"] == (int)bad["importid"]);
            Assert.Equal("Failed", (string)failed["Status"]);
            string[] errors = System.IO.File.ReadAllLines(System.IO.Path.Combine(Root, (string)failed["FailureDetail"]));
            // The error file holds one line per bad data row, numbered by its place among the data
            // rows, so the valid first row has none.
            Assert.Equal(new[] { "2:Payee Account Number is not an AOE/IEC payee, Amount must be a number greater than zero", "3:Payee is not an IEC payee" }, errors);

            // Three bytes that are not a sheet fail the import; a copy under the file's name is
            // kept in App_Data/files/error.
            var unread = UlbFile(ulb, PostFile(Ulb, new byte[] { 1, 2, 3 }));
            var broken = unread["resultdt"].Single(f => (int)f["ImportId"] == (int)unread["importid"]);
            Assert.Equal("Failed", (string)broken["Status"]);
            Assert.False(string.IsNullOrEmpty((string)broken["FailureDetail"]));
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Root, "App_Data/files/error", (string)broken["FileName"])));

            // Each row fits alone, but 30 + 30 = 60 exceeds the IEC limit of 50, so the whole file
            // fails. No failed file holds any limit or leaves tracking rows.
            var over = UlbFile(ulb, Row(iec, "aeoandiecpayeemaster", "IEC", "30"), Row(iec, "aeoandiecpayeemaster", "IEC", "30"));
            Assert.Equal("Failed", (string)over["resultdt"].Single(f => (int)f["ImportId"] == (int)over["importid"])["Status"]);
            Assert.Equal(50, Limit(ulb, "2"));
            Assert.Equal(0L, Convert.ToInt64(UserDb.Scalar("select count(*) from aeoandiecpaymentstracking where importid in (:p0, :p1)", (int)bad["importid"], (int)over["importid"])));

            // A file of 45 holds IEC down to 50 - 45 = 5; rejecting it returns all 45 and marks
            // both tracking and import rows "Rejected".
            int import = (int)UlbFile(ulb, Row(iec, "aeoandiecpayeemaster", "IEC", "45"))["importid"];
            Assert.Equal(5, Limit(ulb, "2"));
            DecideFile(Ulb, import, "R", "&ulbId=" + ulb.Item1 + "&childId=0");
            Assert.Equal(50, Limit(ulb, "2"));
            Assert.Equal("Rejected", (string)UserDb.Scalar("select status from aeoandiecpaymentstracking where importid = :p0", import));
            Assert.Equal("Rejected", (string)UserDb.Scalar("select status from importdetails where importid = :p0", import));
        }

        [Fact]
        public void AdminExpensePaymentFile_OverTheGivenLimitFails_WithinItIsApprovedAndQueued_ButOneTakenOut()
        {
            // The module id is looked up by name, and the stages for it make "Admin File Checker"
            // the first status of an uploaded file.
            int module = Convert.ToInt32(UserDb.Scalar("select moduleid from modulemaster where modulename = 'Upload Monitoring and Supervision Payments'"));
            PaymentTests.Stages(module, 0, "Admin File Checker");
            int sna = Convert.ToInt32(UserDb.Scalar(
                "insert into accountmaster (accountname, accountnumber, accounttype, branchid, bankname, accountstatus, reviewstatus, sna) " +
                "values (:p0, :p1, 'Current', 2, 'LMS Bank', 1, 1, '1') returning accountid", Enc.Encrypt("SNA File Account " + Run), Enc.Encrypt("7" + Run)));
            int payee = (int)Api.Post("/api/PayeeMasterApi/AddEditPayee", new
            {
                PayeeId = 0, PayeeTitle = "Mr", PayeeName = "Admin File Payee " + Run, PayeeType = "Vendor", MobileNumber = "9876543210", EmailId = "payee@example.org",
                Address = "Main Road 1", BankName = "LMS Bank", AccountNumber = "3" + Run, IFSCCode = "LMSB0000002", AadharNumber = "123412341234",
                PAN = "ABCDE1234F", TAN = "", GSTIN = "", PayeeStatus = "1", ReviewStatus = 1, userId = Api.Field("1"), JobCardNumber = "JC" + Run,
                WardId = "3", Status = 0, OtherPayeeType = "Vendor", FatherName = "Father", AccountType = "Single"
            })["PayeeId"];
            Func<double> limit = () => (double)Api.Get(Admin + "GetSNAAccount?userId=" + E("1")).Single(a => Enc.DecryptStringAES((string)a["AccountId"]) == sna.ToString())["AdminAmountLimit"];
            // The administrative import takes the account and a given limit in its query. Its
            // answer parts are named by position: m_Item1 lists files, m_Item3 tells success,
            // m_Item4 is the import id.
            Func<string, string, JToken> upload = (stored, given) => Api.Post(Admin + "GetAndInsertImportFileData?userId=" + E("1") + "&fileName=" + E(stored) + "&pageNo=1&snaAccount=" +
                                                                             E(sna.ToString()) + "&snaAccountLimit=" + E(given), new { });
            double before = limit();

            // Rows of 25 and 15 fit the given 100, so the file is accepted and lowers the SNA
            // limit by 40.
            int import = (int)upload(PostFile(Admin, "AdminExpensePaymentTemplate.xlsx", Row(payee, "payeemaster", null, "25"), Row(payee, "payeemaster", null, "15")), "100")["m_Item4"];
            Assert.Equal(before - 40, limit());
            // 60 exceeds the given 50, so this file fails and leaves the limit at before - 40.
            var over = upload(PostFile(Admin, "AdminExpensePaymentTemplate.xlsx", Row(payee, "payeemaster", null, "60")), "50");  // lists the files before it
            Assert.False((bool)over["m_Item3"]);
            Assert.Equal("Failed", (string)UserDb.Scalar("select status from importdetails where importid = :p0", (int)over["m_Item4"]));
            Assert.Equal(before - 40, limit());
            var file = over["m_Item1"].Single(f => (int)f["ImportId"] == import);
            Assert.Equal("Admin File Checker", (string)file["Status"]);
            Assert.Equal(1, (int)file["canApproveRecord"]);

            var viewed = Api.Post(Admin + "GetTemplateFilePaymentData?userId=" + E("1") + "&importid=" + import + "&pageNo=1", new { });
            Assert.Equal(2, (int)viewed["m_Item2"]);
            Assert.Equal("Admin File Payee " + Run, (string)viewed["m_Item1"][0]["PAYEENAME"]);
            Assert.Equal("SNA File Account " + Run, (string)viewed["m_Item1"][0]["SNAACCOUNTNAME"]);
            // In sheet order the 25 row is kept and the 15 row taken out; removing it gives 15
            // back, leaving before - 25.
            int kept = (int)viewed["m_Item1"][0]["pid"], taken = (int)viewed["m_Item1"][1]["pid"];
            Api.Post(Admin + "RejectPaymentRecordSingle?pid=" + taken, new { });
            Assert.Equal(before - 25, limit());
            DecideFile(Admin, import, "A");
            // Approval queues only the kept row's 25, and the import is marked "Executed".
            Assert.Equal(25m, Convert.ToDecimal(Queued("Monitoring and Supervision Payments", kept)));
            Assert.Null(Queued("Monitoring and Supervision Payments", taken));
            Assert.Equal("Executed", (string)UserDb.Scalar("select status from importdetails where importid = :p0", import));
        }
    }
}
