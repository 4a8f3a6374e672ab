using System;
using System.Linq;
using LMSBankApi.DAL;
using LMSBankApi.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>api/ReportsApi (ReportsOrclBAL.cs to .5): the payment reports and audit histories.</summary>
    public class ReportTests
    {
        const string Rep = "/api/ReportsApi/";
        static readonly clsEncr Enc = new clsEncr();
        static readonly string Run = DateTime.Now.Ticks.ToString().Substring(6);
        static string E(string plain) { return Uri.EscapeDataString(Api.Field(plain)); }

        /// <summary>A posted payment between two new accounts, with its queue row (numbers encrypted, as the payments queue them); answers its id.</summary>
        static int PostedPayment(string debit, string credit, string utr)
        {
            Func<string, string, int> account = (number, name) => Convert.ToInt32(UserDb.Scalar(
                "insert into accountmaster (accountname, accountnumber, accounttype, branchid, bankname, accountstatus, reviewstatus) " +
                "values (:p0, :p1, 'Current', 2, 'LMS Bank', 1, 1) returning accountid", Enc.Encrypt(name), Enc.Encrypt(number)));
            int id = Convert.ToInt32(UserDb.Scalar(
                "insert into paymentstracking (debitaccountid, creditaccountid, creditaccountnumber, amount, comments, userid, status, " +
                "isexecuted, refnumber, postingstatus) values (:p0, :p1, :p2, 75.50, :p3, 1, 'Success', 1, :p4, 'S') returning paymentstrackingid",
                account(debit, "Report Pool " + Run), account(credit, "Report Vendor " + Run), Enc.Encrypt(credit), "Report " + Run, "REF" + Run));
            UserDb.Scalar("insert into transactionqueue (debitacctno, creditacctno, refno, txnamount, transparticular, modulename, status, " +
                          "transactionstatus, utrno) values (:p0, :p1, :p2, 75.50, :p3, 'payments', 'S', 'Success', :p4) returning transactionqueueid",
                          Enc.Encrypt(debit), Enc.Encrypt(credit), "REF" + Run, id.ToString(), utr);
            return id;
        }

        [Fact]
        public void PaymentReports_ListAPostedPaymentByAccountAndReference()
        {
            string debit = "71" + Run, credit = "72" + Run, utr = "UTR" + Run;
            int id = PostedPayment(debit, credit, utr);

            var all = Api.Get(Rep + "GetAllPaymentsReports?userId=" + E("1") + "&ulb=0&debitAccountNumber=" + debit + "&creditAccountNumber=" +
                              "&fromDate=&toDate=&status=&sortOrder=desc&PageNo=1&PageSize=10&isAdjustMent=0&paymentType=&referenceNumber=REF" + Run);
            var row = all.Single();
            Assert.Equal(id, (int)row["PaymentId"]);
            Assert.Equal(credit, (string)row["CreditAccountNumber"]);
            Assert.Equal("Report Pool " + Run, (string)row["DebitAccountName"]);
            Assert.Equal(utr, (string)row["UtrNo"]);
            Assert.Equal("Success", (string)row["TransactionStatus"]);
            Assert.Equal(1, (int)row["TotalCount"]);

            var project = Api.Get(Rep + "GetAllProjectPaymentsReports?userId=" + E("1") + "&ulb=0&childULB=0&debitAccountNumber=&creditAccountNumber=" + credit +
                                  "&fromDate=" + DateTime.Today.ToString("yyyy-MM-dd") + "&toDate=" + DateTime.Today.ToString("yyyy-MM-dd") +
                                  "&status=Success&sortOrder=desc&PageNo=1&PageSize=10&isAdjustMent=0");
            Assert.Equal(id, (int)project.Single()["PaymentId"]);

            // Another report type or a status it does not have finds nothing.
            Assert.Empty(Api.Get(Rep + "GetAllPaymentsReports?userId=" + E("1") + "&ulb=0&debitAccountNumber=" + debit + "&creditAccountNumber=" +
                                 "&fromDate=&toDate=&status=&sortOrder=desc&PageNo=1&PageSize=10&isAdjustMent=0&paymentType=ADMIN&referenceNumber="));
            Assert.Empty(Api.Get(Rep + "GetAllProjectPaymentsReports?userId=" + E("1") + "&ulb=0&childULB=0&debitAccountNumber=&creditAccountNumber=" + credit +
                                 "&fromDate=&toDate=&status=Failed&sortOrder=desc&PageNo=1&PageSize=10&isAdjustMent=0"));
        }

        [Fact]
        public void TransactionStatus_OfAPaymentAndOfItsQueueRow_AndTheUlbsWithATechnicalError()
        {
            string debit = "73" + Run, credit = "74" + Run;
            int id = PostedPayment(debit, credit, "UTR" + Run);
            Assert.Equal("Success", (string)Api.Get(Rep + "GetTransactionStatus?Id=" + E(id.ToString()) + "&istds=0"));
            Assert.Equal("", (string)Api.Get(Rep + "GetTransactionStatus?Id=" + E(id.ToString()) + "&istds=1"));

            // A failed posting: the bank's reason follows its status.
            long q = Convert.ToInt64(UserDb.Scalar("select transactionqueueid from transactionqueue where modulename = 'payments' and transparticular = :p0", id.ToString()));
            UserDb.Scalar("update transactionqueue set status = 'E', transactionstatus = 'FAILED', apiresponse = :p0 where transactionqueueid = :p1 returning 1",
                          "{\"Data\":{\"TxnDet\":{\"NeftHistoryDetailList\":[{\"Reason\":\"Account closed\"}]}}}", q);
            UserDb.Scalar("update paymentstracking set status = 'Failed', ulbid = (select min(id) from ulbmaster) where paymentstrackingid = :p0 returning 1", id);
            Assert.Equal("FAILED  - Account closed", (string)Api.Get(Rep + "GetTransactionStatus?Id=" + E(id.ToString()) + "&istds=0"));
            Assert.Equal("FAILED", (string)Api.Get(Rep + "GetTransactionReportTransactionStatus?Id=" + E(q.ToString()) + "&istds=0&module=" + Uri.EscapeDataString("Project Payment")));
            var ulb = UserDb.Scalar("select ulbname from ulbmaster order by id limit 1");
            if (ulb != null) Assert.Contains((string)ulb, (string)Api.Get(Rep + "GetULBIDsWithTechnicalError"));
        }

        [Fact]
        public void UserAuditHistory_ListsAChangeOfAUserByDayAndAction()
        {
            string field = "ReportField" + Run;
            UserDb.Scalar("insert into useraudithistory (userid, fieldname, oldvalue, newvalue, action, createdby) values (1, :p0, :p1, :p2, 4, 1) returning 1",
                          field, Enc.Encrypt("before"), Enc.Encrypt("after"));
            string q = Rep + "GetUserAuditHistory?UserId=" + E("1") + "&loginUserId=" + E("1") + "&createdDate=" + DateTime.Today.ToString("yyyy-MM-dd") +
                       "&pageNo=1&pageSize=1000&actionName=";
            var row = Api.Get(q + "Upload").Single(r => (string)r["fieldValue"] == field);
            Assert.Equal("before", (string)row["oldValue"]);
            Assert.Equal("after", (string)row["newValue"]);
            Assert.Equal("Upload", (string)row["action"]);
            Assert.DoesNotContain(Api.Get(q + "Delete"), r => (string)r["fieldValue"] == field);
        }

        [Fact]
        public void TransactionReport_ListsTheQueueRowByModuleAndAccount_AndThePaymentsDeductions()
        {
            string debit = "75" + Run, credit = "76" + Run;
            int id = PostedPayment(debit, credit, "UTR" + Run);
            UserDb.Scalar("update paymentstracking set tds = 2.5, cgst = 1.25 where paymentstrackingid = :p0 returning 1", id);
            string q = Rep + "GetAllPaymentTransactionReports?userId=" + E("1") + "&debitAccountNumber=" + debit + "-Pool&creditAccountNumber=" +
                       "&fromDate=&toDate=&status=Success&sortOrder=desc&PageNo=1&PageSize=10&refNo=REF" + Run + "&isTds=0&transMode=&module=";
            var row = Api.Get(q + Uri.EscapeDataString("Project Payment")).Single();
            Assert.Equal(credit, (string)row["CreditAccountNumber"]);
            Assert.Equal("Project Payment", (string)row["Module"]);
            Assert.Equal("UTR" + Run, (string)row["UtrNo"]);
            Assert.Equal(75.5, (double)row["Amount"]);
            Assert.Empty(Api.Get(q + Uri.EscapeDataString("AANDOE And IEC")));

            var tds = Api.Get(Rep + "GetPaymentTdsDetailsById?Id=" + E(id.ToString())).Single();
            Assert.Equal(1.25, (double)tds["CGST"]);
            Assert.Equal("Report Vendor " + Run, (string)tds["CreditAccountName"]);
        }

        static string Mark(string action, int id, string newRef)
        {
            return (string)Api.Get(Rep + action + "?paymentId=" + E(id.ToString()) + "&newRefNo=" + newRef + "&userId=" + E("1") + "&istds=0&reportType=PROJECT");
        }

        [Fact]
        public void MarkedAsFailThenSuccess_SetTheTransferAndThePayment_AndAFinishedTransferIsNotMarkedAgain()
        {
            int id = PostedPayment("77" + Run, "78" + Run, "");
            UserDb.Scalar("update transactionqueue set status = 'P', transactionstatus = 'PENDING' where modulename = 'payments' and transparticular = :p0 returning 1", id.ToString());

            Assert.Equal("Failed", Mark("MarkedAsFail", id, "NEWF" + Run));
            var q = UserDb.Row("select q.status, q.refno, p.postingstatus from transactionqueue q join paymentstracking p on q.transparticular = p.paymentstrackingid::text " +
                               "where q.modulename = 'payments' and p.paymentstrackingid = :p0", id);
            Assert.Equal("F", (string)q["status"]);
            Assert.Equal("NEWF" + Run, (string)q["refno"]);
            Assert.Equal("Failed", (string)q["postingstatus"]);
            Assert.Equal("", Mark("MarkedAsFail", id, "NEWF2" + Run));

            Assert.Equal("Successful", Mark("MarkedAsSuccess", id, "UTRS" + Run));
            Assert.Equal("Successful", (string)UserDb.Scalar("select postingstatus from paymentstracking where paymentstrackingid = :p0", id));
            Assert.True((bool)Api.Get(Rep + "CheckUtrExists?utrNo=UTRS" + Run));
            Assert.Equal("", Mark("MarkedAsSuccess", id, "UTRS2" + Run));
        }

        [Fact]
        public void PaymentStatusChange_IsRequestedThenApprovedAndShownInTheReport_AndAnIncompleteRequestIsRefused()
        {
            int id = PostedPayment("79" + Run, "80" + Run, "UTR" + Run);
            string utr = "UTRC" + Run;
            Assert.False((bool)Api.Get(Rep + "CheckUtrExists?utrNo=" + utr));
            var change = new { PaymentId = id, UserId = 1, PaymentType = "PROJECT", UtrNo = utr, Status = "Reversed", Remark = "Returned by the bank" };
            Assert.Equal(400, (int)Api.Post(Rep + "ChangePaymentStatus", new { PaymentId = id, UserId = 1, PaymentType = "PROJECT", Status = "Reversed" })["status"]);
            Assert.Equal(200, (int)Api.Post(Rep + "ChangePaymentStatus", change)["status"]);
            Assert.Equal(500, (int)Api.Post(Rep + "ChangePaymentStatus", change)["status"]);
            Assert.True((bool)Api.Get(Rep + "CheckUtrExists?utrNo=" + utr));

            var decide = new { PaymentId = id, UserId = 1, PaymentType = "PROJECT", ApproveReject = "Approve" };
            Assert.Equal(200, (int)Api.Post(Rep + "ApproveRejectPaymentStatusChange", decide)["status"]);
            Assert.Equal(500, (int)Api.Post(Rep + "ApproveRejectPaymentStatusChange", decide)["status"]);
            var row = Api.Get(Rep + "GetAllPaymentsReports?userId=" + E("1") + "&ulb=0&debitAccountNumber=79" + Run + "&creditAccountNumber=" +
                              "&fromDate=&toDate=&status=&sortOrder=desc&PageNo=1&PageSize=10&isAdjustMent=0&paymentType=PROJECT&referenceNumber=").Single();
            Assert.Equal(utr, (string)row["NewUTRNo"]);
            Assert.Equal("Returned by the bank", (string)row["ReversalRemark"]);
            Assert.Equal("Reversed", (string)UserDb.Scalar("select postingstatus from paymentstracking where paymentstrackingid = :p0", id));
        }

        [Fact]
        public void SweepReports_ListATransferByAccount_AndTheSummaryShowsItInPlainText()
        {
            Func<string, string, int> account = (number, name) => Convert.ToInt32(UserDb.Scalar(
                "insert into accountmaster (accountname, accountnumber, accounttype, branchid, bankname, accountstatus, reviewstatus) " +
                "values (:p0, :p1, 'Current', 2, 'LMS Bank', 1, 1) returning accountid", Enc.Encrypt(name), Enc.Encrypt(number)));
            string from = "81" + Run, to = "82" + Run;
            int id = Convert.ToInt32(UserDb.Scalar(
                "insert into sweeptracking (sweepid, aclinkid, fromaccountid, toaccountid, transactionstatus, refno, balancetransfer) " +
                "values (0, 0, :p0, :p1, 'P', :p2, 1200.75) returning transactionid", account(from, "Sweep From " + Run), account(to, "Sweep To " + Run), "SW" + Run));

            string q = Rep + "GetAllSweepReports?userId=" + E("1") + "&debitAccountNumber=" + from + "&creditAccountNumber=&fromDate=&toDate=&sortOrder=desc&PageNo=1&PageSize=10&status=";
            var row = Api.Get(q + "Success").Single();
            Assert.Equal(id, (int)row["SweepId"]);
            Assert.Equal(to, (string)row["CreditAccountNumber"]);
            Assert.Equal("Sweep From " + Run, (string)row["DebitAccountName"]);
            Assert.Equal(1200.75, (double)row["Amount"]);
            Assert.Empty(Api.Get(q + "Failed"));

            var summary = Api.Get(Rep + "GetAllSweepSummaryReports?UserId=" + E("1") + "&pageNo=1&pageSize=100");
            var line = summary.First(r => (string)r["UTRNo"] == "SW" + Run);
            Assert.Equal(from, (string)line["FromAccountNumber"]);
            Assert.Equal("Sweep To " + Run, (string)line["ToAccountName"]);
            Assert.Equal("Success", (string)line["SweepStatus"]);
        }

        [Fact]
        public void SweepExport_IsQueuedAndListedForItsUser()
        {
            string list = Rep + "GetExportSweepReportUser?UserId=" + E("1");
            int before = Api.Get(list).Count();
            Assert.Equal("Please come after sometime.", (string)Api.Get(Rep + "SaveExportDetails?debitAccountNumber=81" + Run + "&creditAccountNumber=&fromDate=&toDate=" +
                         "&status=&createdDate=&createdBy=" + E("1") + "&Filename=&ServiceStatus=&TotalCount=1"));
            var after = Api.Get(list);
            Assert.Equal(before + 1, after.Count());
            Assert.StartsWith(DateTime.Now.ToString("dd-MM-yyyy"), (string)after.First()["CreatedDate"]);
        }

        [Fact]
        public void TransactionReportRetry_SendsAFailedTransferAgainUnderANewReference()
        {
            int id = PostedPayment("83" + Run, "84" + Run, "");
            long q = Convert.ToInt64(UserDb.Scalar("update transactionqueue set status = 'F', refno = :p0, transactionstatus = 'FAILED' " +
                                                   "where modulename = 'payments' and transparticular = :p1 returning transactionqueueid", "OLD" + Run, id.ToString()));
            string result = (string)Api.Get(Rep + "GetTransactionReportRetryPosting?Id=" + E(q.ToString()) + "&istds=0&module=" + Uri.EscapeDataString("Project Payment"));
            Assert.False(string.IsNullOrEmpty(result));
            var row = UserDb.Row("select refno, poststep from transactionqueue where transactionqueueid = :p0", q);
            Assert.NotEqual("OLD" + Run, (string)row["refno"]);
            Assert.Equal(1, Convert.ToInt32(row["poststep"]));
        }
    }
}
