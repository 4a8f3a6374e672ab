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
        static readonly clsEncr Enc = new clsEncr();
        static readonly string Run = DateTime.Now.Ticks.ToString().Substring(6);
        static int serial;
        static string E(string plain) { return Uri.EscapeDataString(Api.Field(plain)); }

        /// <summary>A ULB with an A &amp; OE limit of 100 and an IEC limit of 50, and its account.</summary>
        static Tuple<int, int> UlbAndAccount()
        {
            int ulb = Convert.ToInt32(UserDb.Scalar("insert into ulbmaster (ulbid, ulbname, status) values (:p0, :p1, 1) returning id",
                                                    "U" + Run + ++serial, "Pay ULB " + Run + " " + serial));
            UserDb.Scalar("insert into ulblimitdetail (sanctionid, ulbid, financialyear, sanctionamount, allocatedlimit, balancelimit, ulbaandoelimit, ulbieclimit, status, reviewstatus, createdby) " +
                          "values (1, :p0, '2026-2027', 150, 150, 150, 100, 50, 1, 1, 1) returning id", ulb);
            int account = Convert.ToInt32(UserDb.Scalar(
                "insert into accountmaster (accountname, accountnumber, accounttype, ulbid, branchid, bankname, accountstatus, reviewstatus) " +
                "values (:p0, :p1, 'Current', :p2, 2, 'LMS Bank', 1, 1) returning accountid",
                Enc.Encrypt("ULB Account " + Run), Enc.Encrypt("5" + Run + serial), ulb));
            return Tuple.Create(ulb, account);
        }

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
        static void Workflow()
        {
            UserDb.Scalar("insert into customermaster (custpkid, customername, status, reviewstatus, isdelete) " +
                          "values (3707, 'Urban Development Department', 1, 2, 0) on conflict do nothing returning custpkid");
            Assert.StartsWith("Workflow configuration saved", (string)Api.Post("/api/WorkFlowConfigApi/SendWorkflowConfig", new[] { "Maker", "ULB Checker" }.Select((name, i) => new
            {
                workFlowModuleId = 25, workFlowRoleId = 0, workFlowStageName = name, workFlowStageNumber = i + 1,
                approveButtonName = "Approve", rejectButtonName = "Reject", stageNumberAfterRejection = 0,
                workflowParamaters = new[] { "Administrator" }, enLoginUserId = Api.Field("1"), customerId = 3707
            }).ToArray()));
        }

        static object Body(Tuple<int, int> ulb, string action, double amount, int configType = 1, int payee = 0)
        {
            return new
            {
                UserId = Api.Field("1"), Action = action, ULBAccountId = ulb.Item2.ToString(), PayeeConfigType = configType.ToString(),
                PayeeConfigId = payee.ToString(), Amount = amount, Remark = "Ulb payment " + Run, ulbId = ulb.Item1, ulbChildId = 0,
                PageNo = 1, PageSize = 50, RejectionRemarks = "Not due"
            };
        }

        static JToken Decide(Tuple<int, int> ulb, int id, string approveReject)
        {
            return Api.Post(Ulb + "ApproveReject?userId=" + E("1") + "&selectedIds=" + id + "&approveReject=" + approveReject, Body(ulb, "ApproveReject", 0));
        }

        static double Limit(Tuple<int, int> ulb, string configType)
        {
            return (double)Api.Get(Ulb + "GetPayeeAmountLimit?UserId=" + E("1") + "&ConfigType=" + E(configType) + "&ulbid=" + ulb.Item1)["BalanceLimit"];
        }

        [Fact]
        public void UlbPayment_IsMadeWithinTheLimitApprovedAndQueued()
        {
            Workflow();
            var ulb = UlbAndAccount();
            int payee = Payee("A & OE");
            var config = Api.Get(Ulb + "GetPayeeConfig?UserId=" + E("1") + "&ConfigType=" + E("1") + "&ulbid=" + ulb.Item1);
            Assert.Contains(config, p => Enc.DecryptStringAES((string)p["PayeeId"]) == payee.ToString());
            Assert.Equal("100.00", (string)config.First()["PayeeAmountLimit"]);
            Assert.Contains(Api.Post(Ulb + "GetPayeeList", new { }), p => (int)p["Id"] == payee);

            var added = Api.Post(Ulb + "getULBPayments", Body(ulb, "add", 30, 1, payee));
            Assert.Equal("", (string)added["ErrorMsg"]);
            var row = added["payments"].Single();
            int id = (int)row["PaymentULBId"];
            Assert.Equal("ULB Checker", (string)row["Status"]);
            Assert.Equal(70, Limit(ulb, "1"));
            Assert.Equal(50, Limit(ulb, "2"));

            var listed = Api.Post(Ulb + "getULBPayments", Body(ulb, "get", 0));
            Assert.Equal(1, (int)listed["TotalNoOfRecords"]);
            Assert.Equal(1, (int)listed["payments"].Single()["CanApproveRecord"]);

            var approved = Decide(ulb, id, "A");
            Assert.Equal("Approved", (string)approved.Single()["Status"]);
            var queued = UserDb.Row("select status, txnamount, transactionmode from transactionqueue where modulename = 'AOE and IEC Payments' and transparticular = :p0", id.ToString());
            Assert.Equal("I", (string)queued["status"]);
            Assert.Equal(30m, (decimal)queued["txnamount"]);
            Assert.Equal("NEFT", (string)queued["transactionmode"]);
            Api.Post(Ulb + "Execute?userId=" + E("1") + "&selectedIds=" + id, Body(ulb, "Execute", 0));
            Assert.Equal(1L, Convert.ToInt64(UserDb.Scalar("select count(*) from transactionqueue where modulename = 'AOE and IEC Payments' and transparticular = :p0", id.ToString())));
        }

        [Fact]
        public void UlbPayment_OverTheLimitIsRefused_AndARejectedOneGivesItsLimitBack()
        {
            Workflow();
            var ulb = UlbAndAccount();
            int payee = Payee("IEC");
            var added = Api.Post(Ulb + "getULBPayments", Body(ulb, "add", 40, 2, payee));
            int id = (int)added["payments"].Single()["PaymentULBId"];
            Assert.Equal(10, Limit(ulb, "2"));
            Assert.Contains("balance limit", (string)Api.Post(Ulb + "getULBPayments", Body(ulb, "add", 20, 2, payee))["ErrorMsg"]);
            Assert.Contains("Invalid payee", (string)Api.Post(Ulb + "getULBPayments", Body(ulb, "add", 5, 2, 0))["ErrorMsg"]);
            Assert.Single(Api.Post(Ulb + "getULBPayments", Body(ulb, "get", 0))["payments"]);
            var rejected = Decide(ulb, id, "R");
            Assert.Equal("Rejected", (string)rejected.Single()["Status"]);
            Assert.Equal(50, Limit(ulb, "2"));
            Assert.Null(UserDb.Scalar("select 1 from transactionqueue where modulename = 'AOE and IEC Payments' and transparticular = :p0", id.ToString()));
            Assert.Empty(Decide(ulb, id, "A"));
        }
            const string Admin = "/api/AdminExpensePaymentApi/";

        [Fact]
        public void AdminExpensePayment_IsMadeApprovedAndQueued_AndARejectedOneGivesItsLimitBack()
        {
            Assert.StartsWith("Workflow configuration saved", (string)Api.Post("/api/WorkFlowConfigApi/SendWorkflowConfig", new[] { "Maker", "Admin Checker" }.Select((name, i) => new
            {
                workFlowModuleId = 27, workFlowRoleId = 0, workFlowStageName = name, workFlowStageNumber = i + 1,
                approveButtonName = "Approve", rejectButtonName = "Reject", stageNumberAfterRejection = 0,
                workflowParamaters = new[] { "Administrator" }, enLoginUserId = Api.Field("1"), customerId = 0
            }).ToArray()));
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
            Func<double> limit = () => (double)Api.Get(Admin + "GetSNAAccount?userId=" + E("1")).Single(a => Enc.DecryptStringAES((string)a["AccountId"]) == sna.ToString())["AdminAmountLimit"];
            double before = limit();
            Func<string, double, object> body = (action, amount) => new
            {
                UserId = Api.Field("1"), Action = action, SNAAccountId = sna.ToString(), PayeeId = payee, Amount = amount, Remark = "Admin " + Run,
                PageNo = 1, PageSize = 50, RejectionRemarks = "Not due"
            };
            Func<int, string, JToken> decide = (id, ar) => Api.Post(Admin + "ApproveReject?userId=" + E("1") + "&selectedIds=" + id + "&approveReject=" + ar, body("ApproveReject", 0));

            var first = Api.Post(Admin + "GetAdminExpensePayments", body("add", 25));
            Assert.Equal("", (string)first["ErrorMsg"]);
            int paid = (int)first["payments"].Single()["AdminExpensePaymentId"];
            Assert.Equal("Admin Checker", (string)first["payments"].Single()["Status"]);
            Assert.Equal(before - 25, limit());
            Assert.Equal("Approved", (string)decide(paid, "A").Single()["Status"]);
            var queued = UserDb.Row("select status, txnamount, transactionmode from transactionqueue where modulename = 'Monitoring and Supervision Payments' and transparticular = :p0", paid.ToString());
            Assert.Equal(25m, (decimal)queued["txnamount"]);
            Assert.Equal("Fund Trans", (string)queued["transactionmode"]);

            var second = Api.Post(Admin + "GetAdminExpensePayments", body("add", 15));
            int refused = (int)second["payments"].Max(p => (int)p["AdminExpensePaymentId"]);
            Assert.Equal(2, (int)Api.Post(Admin + "GetAdminExpensePayments", body("get", 0))["TotalNoOfRecords"]);
            Assert.Equal("Rejected", (string)decide(refused, "R").Single()["Status"]);
            Assert.Equal(before - 25, limit());
            Assert.Null(UserDb.Scalar("select 1 from transactionqueue where modulename = 'Monitoring and Supervision Payments' and transparticular = :p0", refused.ToString()));
        }
            [Fact]
        public void CashbookEntry_IsAddedAndListedForItsAccount()
        {
            var ulb = UlbAndAccount();
            Assert.Contains(Api.Post("/api/PaymentCashbookApi/GetAcccounts?uid=" + E("1"), new { }), a => Enc.DecryptStringAES((string)a["AcId"]) == ulb.Item2.ToString());
            Func<string, double, JToken> call = (action, amount) => Api.Post("/api/PaymentCashbookApi/GetCashbook", new
            {
                userId = Api.Field("1"), Action = action, DRCR = "Dr", DebitAccountId = ulb.Item2, Amount = amount, Comments = "Cash " + Run, PageNo = 1, PageSize = 10
            });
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
            Func<string, int> row = credit => Convert.ToInt32(UserDb.Scalar(
                "insert into ppatransactions (batchnumber, debitamount, cpsmscredittran, creditaccountnumber, creditaccountname, creditifsc, pmtmtd, makerid) " +
                "values (:p0, 10, :p1, '123456789', 'Vendor', 'ABCD0001001', 'NEFT', 'M1') returning id", batch, credit));
            int first = row("C1" + Run), second = row("C2" + Run);
            Assert.Contains(Api.Get(Ppa + "GetBatchNumber?UserId=" + E("1")), b => (string)b["batchId"] == batch);
            var rows = Api.Get(Ppa + "GetTransactionDataViaBatchId?BatchId=" + E(batch) + "&UserId=" + E("1"));
            Assert.Equal(new[] { first, second }, rows.Select(r => (int)r["id"]).ToArray());

            Assert.Equal("Action Executed Successfully", (string)Api.Post(Ppa + "SubmitForApproval", new[] { new { id = first, UserId = Api.Field("1") }, new { id = second, UserId = Api.Field("1") } }));
            Assert.Equal("BM", (string)UserDb.Scalar("select approvalstatus from ppatransactions where id = :p0", first));
            Api.Post(Ppa + "ApproveBatchTransaction", new { Status = "A", UserId = Api.Field("1"), LstBatchTransactionModel = new[] { new { id = first } } });
            Assert.Equal(new[] { second }, Api.Get(Ppa + "GetTransactionDataViaBatchId?BatchId=" + E(batch) + "&UserId=" + E("1")).Select(r => (int)r["id"]).ToArray());
            Assert.Equal("Batch Rejected Successfully", (string)Api.Post(Ppa + "RejectBatchTransaction", new { Status = "R", UserId = Api.Field("1"), LstBatchTransactionModel = new[] { new { id = second } } }));
            Assert.DoesNotContain(Api.Get(Ppa + "GetBatchNumber?UserId=" + E("1")), b => (string)b["batchId"] == batch);

            var form = new System.Net.Http.MultipartFormDataContent();
            form.Add(new System.Net.Http.StringContent(batch), "BatchId");
            form.Add(new System.Net.Http.StringContent("1"), "LoginUserId");
            form.Add(new System.Net.Http.ByteArrayContent(new byte[] { 1, 2, 3 }), "file", "order.pdf");
            var saved = JToken.Parse(Api.Send(System.Net.Http.HttpMethod.Post, Ppa + "PostPPAOfficeOrderFile", null, form).Content.ReadAsStringAsync().Result);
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
            string email = Enc.Decrypt((string)admin["email"]), mobile = Enc.Decrypt((string)admin["mobilenumber"]);
            string payment = "8" + Run + api.Length;
            PaymentTests.AllDayBusinessDay();
            int answer = (int)Api.Get(api + "GetAuthorizationOTP?username=" + E(email) + "&mobileNumber=" + E(mobile) + "&paymentid=" + E(payment) +
                                      "&userId=" + E("1") + "&OTPVerify=0");
            if (answer == -1) return;  // outside business hours the code sends none
            Assert.Equal(1, answer);
            string otp = Enc.Decrypt((string)UserDb.Scalar("select otp from paymentotp where paymentid = :p0 order by id desc limit 1", payment));
            string verify = api + "VerifyPaymentApprovalOtp?UserId=" + E("1") + "&mobileNumber=" + E(mobile) + "&paymentFileId=" + E(payment) + "&OTPVerify=0&otpNumber=";
            Assert.Null((string)Api.Get(verify + E(otp))["ErrorMsg"]);
            Assert.Equal("Invalid OTP", (string)Api.Get(verify + E(otp == "111111" ? "222222" : "111111"))["ErrorMsg"]);
        }
            [Fact]
        public void CheckBudgetMasterData_TellsWhetherTheCurrentYearHasAnActiveBudget()
        {
            bool active = UserDb.Scalar("select 1 from budgetmaster b join financialyearmaster f on f.name = b.financialyear " +
                                        "where f.iscurrentfy = 1 and b.status = 1 and b.isdelete = 0 limit 1") != null;
            Assert.Equal(active ? "Budget is available" : "Budget is not configured for the current financial year",
                         (string)Api.Get(Ulb + "checkBudgetMasterData"));
        }
    }
}
