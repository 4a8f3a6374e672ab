using System;
using System.Linq;
using LMSBankApi.DAL;
using LMSBankApi.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>
    /// api/PaymentsApi: a payment made, approved through the workflow of module Payments, queued,
    /// and posted to the bank by PaymentsServices (the reports' retry and status check).
    /// </summary>
    public class PaymentTests
    {
        const string Pay = "/api/PaymentsApi/";
        const string Pool = "100000000003", Vendor = "100000000004";
        static readonly clsEncr Enc = new clsEncr();
        static readonly string Run = DateTime.Now.Ticks.ToString().Substring(8);
        static int serial;
        static string E(string plain) { return Uri.EscapeDataString(Api.Field(plain)); }

        /// <summary>An approved customer with a debit (the gateway's pool) and a credit account (its vendor account).</summary>
        static Tuple<int, int, int> Accounts()
        {
            int customer = VendorData.ActiveCustomer().Item1;
            Func<string, string, int> account = (number, name) => Convert.ToInt32(UserDb.Scalar(
                "insert into accountmaster (accountname, accountnumber, accounttype, customerid, branchid, bankname, accountstatus, reviewstatus) " +
                "values (:p0, :p1, 'Current', :p2, 2, 'LMS Bank', 1, 1) returning accountid", Enc.Encrypt(name), Enc.Encrypt(number), customer));
            return Tuple.Create(customer, account(Pool, "Scheme Pool Account"), account(Vendor, "Vendor Payments Account"));
        }

        /// <summary>Payments: a maker's stage and a checker's stage, both for the administrator.</summary>
        static void Workflow()
        {
            Assert.StartsWith("Workflow configuration saved", (string)Api.Post("/api/WorkFlowConfigApi/SendWorkflowConfig", new[] { "Maker", "Payment Checker" }.Select((name, i) => new
            {
                workFlowModuleId = 23, workFlowRoleId = 0, workFlowStageName = name, workFlowStageNumber = i + 1,
                approveButtonName = "Approve", rejectButtonName = "Reject", stageNumberAfterRejection = 0,
                workflowParamaters = new[] { "Administrator" }, enLoginUserId = Api.Field("1"), customerId = 0
            }).ToArray()));
        }

        static object Body(Tuple<int, int, int> acc, string action, double amount, string invoice = null, int payee = 0)
        {
            return new
            {
                userId = Api.Field("1"), Action = action, CustomerId = Api.Field(acc.Item1.ToString()), DebitAccountId = acc.Item2,
                CreditAccountId = acc.Item3, CreditAccountNumber = Vendor, Amount = amount, Comments = "Payment " + Run + " " + ++serial,
                StructureId = 1, CreditIFSC = "LMSB0000002", CreditACHName = "Vendor Payments Account", CreditACHCode = "V1",
                CrdeitACHAddress = "Camp, Pune", CreditACHMobile = "", CreditACHEmailId = "", InvoiceId = invoice, PayeeId = payee,
                PageNo = 1, PageSize = 50, RejectionRemarks = "Not due"
            };
        }

        static JToken Decide(Tuple<int, int, int> acc, int id, string approveReject)
        {
            return Api.Post(Pay + "ApproveReject?userId=" + Uri.EscapeDataString(Api.Field("1")) + "&selectedIds=" + id +
                            "&approveReject=" + approveReject, Body(acc, "ApproveReject", 0));
        }

        static JToken Row(JToken list, int id) { return list["payments"].Single(p => (int)p["PaymentsTrackingId"] == id); }

        [Fact]
        public void Payment_IsMadeApprovedQueuedAndPostedToTheBank()
        {
            Workflow();
            var acc = Accounts();
            var added = Api.Post(Pay + "GetPayments", Body(acc, "add", 12.25));
            Assert.Equal("1", (string)added["canUserCreate"]);
            Assert.Equal("", (string)added["ErrorMsg"]);
            int id = (int)added["payments"].Max(p => (int)p["PaymentsTrackingId"]);
            var row = Row(added, id);
            Assert.Equal("Payment Checker", (string)row["status"]);
            Assert.Equal(12.25, (double)row["Amount"]);
            Assert.Equal(Pool, Enc.DecryptStringAES((string)row["DebitAccountNumber"]));

            var listed = Api.Post(Pay + "GetPayments", Body(acc, "get", 0));
            Assert.Equal(1, (int)listed["TotalNoOfRecords"]);
            Assert.Equal("Payment Checker", (string)Row(listed, id)["status"]);
            Assert.Equal(1, (int)Row(listed, id)["canApproveRecord"]);

            var approved = Decide(acc, id, "A");
            Assert.Equal("Approved", (string)approved.Single()["status"]);
            var queued = UserDb.Row("select status, txnamount, transactionmode, debitacctno from transactionqueue where modulename = 'payments' and transparticular = :p0", id.ToString());
            Assert.Equal("I", (string)queued["status"]);
            Assert.Equal(12.25m, (decimal)queued["txnamount"]);
            Assert.Equal("Fund Trans", (string)queued["transactionmode"]);
            Assert.Equal(Pool, Enc.Decrypt((string)queued["debitacctno"]));
            // Execute again queues nothing more: the payment is executed once.
            Api.Post(Pay + "Execute?userId=" + Uri.EscapeDataString(Api.Field("1")) + "&selectedIds=" + id, Body(acc, "Execute", 0));
            Assert.Equal(1L, Convert.ToInt64(UserDb.Scalar("select count(*) from transactionqueue where modulename = 'payments' and transparticular = :p0", id.ToString())));

            var reports = new ReportsOrclBAL();
            Assert.Equal("Successful", reports.RetryPosting(Api.Field(id.ToString()), 0));
            var posted = UserDb.Row("select q.status, q.refno, p.postingstatus, p.refnumber from transactionqueue q join paymentstracking p " +
                                    "on p.paymentstrackingid::text = q.transparticular where q.modulename = 'payments' and q.transparticular = :p0", id.ToString());
            Assert.Equal("S", (string)posted["status"]);
            Assert.Equal("Successful", (string)posted["postingstatus"]);
            Assert.Equal((string)posted["refno"], (string)posted["refnumber"]);
            Assert.Equal("", reports.RetryPosting(Api.Field(id.ToString()), 0));  // a posted payment is not posted twice
            Assert.Equal("Successful", reports.CheckStatusPosting(Api.Field(id.ToString()), 0));
        }

        [Fact]
        public void RejectedPayment_IsNotQueuedAndGivesItsLimitBack_AndADuplicateInvoiceIsRefused()
        {
            Workflow();
            var acc = Accounts();
            string invoice = "INV" + Run;
            var added = Api.Post(Pay + "GetPayments", Body(acc, "add", 40, invoice, 7));
            int id = (int)added["payments"].Max(p => (int)p["PaymentsTrackingId"]);
            Assert.Equal("Duplicate", (string)Api.Get(Pay + "CheckDuplicateInvoiceAndPayee?InvoiceNumber=" + E(invoice) + "&PayeeId=" + E("7")));
            var again = Api.Post(Pay + "GetPayments", Body(acc, "add", 40, invoice, 7));
            Assert.Contains("already paid", (string)again["ErrorMsg"]);
            Assert.Single(again["payments"]);

            var rejected = Decide(acc, id, "R");
            Assert.Equal("Rejected", (string)rejected.Single()["status"]);
            Assert.Null(UserDb.Scalar("select 1 from transactionqueue where modulename = 'payments' and transparticular = :p0", id.ToString()));
            Assert.Equal("Credit", (string)UserDb.Scalar("select debitcredit from paymentlimitledger where paymentid = :p0 order by id desc limit 1", id));
            Assert.Empty(Decide(acc, id, "A"));  // nothing is waiting any more
            Assert.Equal("Valid", (string)Api.Get(Pay + "CheckDuplicateInvoiceAndPayee?InvoiceNumber=" + E(invoice) + "&PayeeId=" + E("7")));
        }
    }
}
