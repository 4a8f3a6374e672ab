/*
 * Integration tests for the report endpoints. Each test seeds rows straight into the database
 * through UserDb, or creates them through other APIs, then calls the report routes through Api and
 * checks the JSON answers and the rows those calls change. PostedPayment and UlbPayment each build
 * a payment together with its transactionqueue row, and Queue reads that row back by module name
 * and payment id. Every value a test creates carries the Run suffix with its own two-digit prefix,
 * so each test finds only its own rows among the others in the tables. Retry, mark and status
 * calls change the queue row, and later assertions rely on that state, so the order of steps
 * inside a test matters.
 */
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
        /// <summary>
        /// Route prefix shared by every report call; other controllers are addressed by full paths.
        /// </summary>
        const string Rep = "/api/ReportsApi/";
        /// <summary>
        /// One encryptor for the class. Account names and numbers are stored encrypted, and the
        /// assertions compare the reports' answers with the plain values, so the reports must hand
        /// them back decrypted.
        /// </summary>
        static readonly clsEncr Enc = new clsEncr();
        /// <summary>
        /// Ticks with the first six digits dropped, e.g. 638500000012345678 gives "000012345678".
        /// It is fixed once per process, so tests that share it tell their data apart by the prefix
        /// put in front of it.
        /// </summary>
        static readonly string Run = DateTime.Now.Ticks.ToString().Substring(6);
        /// <summary>
        /// Passes a plain value through Api.Field and then escapes the result, because it is placed
        /// in a query string.
        /// </summary>
        static string E(string plain) { return Uri.EscapeDataString(Api.Field(plain)); }

        /// <summary>A posted payment between two new accounts, with its queue row (numbers encrypted, as the payments queue them); answers its id.</summary>
        static int PostedPayment(string debit, string credit, string utr)
        {
            // Inserts an active, reviewed current account with an encrypted name and number and
            // answers the new accountid.
            Func<string, string, int> account = (number, name) => Convert.ToInt32(UserDb.Scalar(
                "insert into accountmaster (accountname, accountnumber, accounttype, branchid, bankname, accountstatus, reviewstatus) " +
                "values (:p0, :p1, 'Current', 2, 'LMS Bank', 1, 1) returning accountid", Enc.Encrypt(name), Enc.Encrypt(number)));
            // The payment is already executed and Success with amount 75.50. Its refnumber is
            // "REF"+Run, the same for every call in a process, so report filters on the reference
            // must be paired with the account number to hit one row.
            int id = Convert.ToInt32(UserDb.Scalar(
                "insert into paymentstracking (debitaccountid, creditaccountid, creditaccountnumber, amount, comments, userid, status, " +
                "isexecuted, refnumber, postingstatus) values (:p0, :p1, :p2, 75.50, :p3, 1, 'Success', 1, :p4, 'S') returning paymentstrackingid",
                account(debit, "Report Pool " + Run), account(credit, "Report Vendor " + Run), Enc.Encrypt(credit), "Report " + Run, "REF" + Run));
            // The queue row links back to the payment by putting its id, as text, in
            // transparticular under module 'payments'. Other tests look the row up or update it on
            // exactly that pair.
            UserDb.Scalar("insert into transactionqueue (debitacctno, creditacctno, refno, txnamount, transparticular, modulename, status, " +
                          "transactionstatus, utrno) values (:p0, :p1, :p2, 75.50, :p3, 'payments', 'S', 'Success', :p4) returning transactionqueueid",
                          Enc.Encrypt(debit), Enc.Encrypt(credit), "REF" + Run, id.ToString(), utr);
            // Answers the paymentstrackingid. The queue row's id is not returned, so callers query
            // it by transparticular.
            return id;
        }

        /// <summary>
        /// Checks that the general and project payment reports both find the seeded payment, and
        /// that a different payment type or status filter finds nothing.
        /// </summary>
        [Fact]
        public void PaymentReports_ListAPostedPaymentByAccountAndReference()
        {
            // Prefixes 71 and 72 keep these accounts apart from those of the other tests, which
            // use the same Run.
            string debit = "71" + Run, credit = "72" + Run, utr = "UTR" + Run;
            int id = PostedPayment(debit, credit, utr);

            // Empty parameters are passed rather than left out. The filter here is on the debit
            // number plus the reference.
            var all = Api.Get(Rep + "GetAllPaymentsReports?userId=" + E("1") + "&ulb=0&debitAccountNumber=" + debit + "&creditAccountNumber=" +
                              "&fromDate=&toDate=&status=&sortOrder=desc&PageNo=1&PageSize=10&isAdjustMent=0&paymentType=&referenceNumber=REF" + Run);
            // Single fails on zero or several rows, so it also proves the reference and debit
            // filter pick out just this payment.
            var row = all.Single();
            Assert.Equal(id, (int)row["PaymentId"]);
            Assert.Equal(credit, (string)row["CreditAccountNumber"]);
            // The name was stored encrypted in PostedPayment, so this checks that the report
            // decrypts the debit account name.
            Assert.Equal("Report Pool " + Run, (string)row["DebitAccountName"]);
            Assert.Equal(utr, (string)row["UtrNo"]);
            Assert.Equal("Success", (string)row["TransactionStatus"]);
            // TotalCount reports the number of matching rows before paging, which is 1 here.
            Assert.Equal(1, (int)row["TotalCount"]);

            // The project report is filtered by credit number, today's date on both ends and
            // status Success. The payment was inserted today, so it falls inside the range.
            var project = Api.Get(Rep + "GetAllProjectPaymentsReports?userId=" + E("1") + "&ulb=0&childULB=0&debitAccountNumber=&creditAccountNumber=" + credit +
                                  "&fromDate=" + DateTime.Today.ToString("yyyy-MM-dd") + "&toDate=" + DateTime.Today.ToString("yyyy-MM-dd") +
                                  "&status=Success&sortOrder=desc&PageNo=1&PageSize=10&isAdjustMent=0");
            Assert.Equal(id, (int)project.Single()["PaymentId"]);

            // Another report type or a status it does not have finds nothing.
            Assert.Empty(Api.Get(Rep + "GetAllPaymentsReports?userId=" + E("1") + "&ulb=0&debitAccountNumber=" + debit + "&creditAccountNumber=" +
                                 "&fromDate=&toDate=&status=&sortOrder=desc&PageNo=1&PageSize=10&isAdjustMent=0&paymentType=ADMIN&referenceNumber="));
            // The same credit filter with status Failed must find nothing, since the payment's
            // status is Success.
            Assert.Empty(Api.Get(Rep + "GetAllProjectPaymentsReports?userId=" + E("1") + "&ulb=0&childULB=0&debitAccountNumber=&creditAccountNumber=" + credit +
                                 "&fromDate=&toDate=&status=Failed&sortOrder=desc&PageNo=1&PageSize=10&isAdjustMent=0"));
        }

        /// <summary>
        /// Shows the status text of a payment before and after its queue row fails, the queue row's
        /// own status, and that the payment's ULB appears in the technical-error list.
        /// </summary>
        [Fact]
        public void TransactionStatus_OfAPaymentAndOfItsQueueRow_AndTheUlbsWithATechnicalError()
        {
            string debit = "73" + Run, credit = "74" + Run;
            int id = PostedPayment(debit, credit, "UTR" + Run);
            // With istds=0 the answer is the Success status of the freshly posted payment; with
            // istds=1 the answer for this payment is the empty string.
            Assert.Equal("Success", (string)Api.Get(Rep + "GetTransactionStatus?Id=" + E(id.ToString()) + "&istds=0"));
            Assert.Equal("", (string)Api.Get(Rep + "GetTransactionStatus?Id=" + E(id.ToString()) + "&istds=1"));

            // A failed posting: the bank's reason follows its status.
            long q = Convert.ToInt64(UserDb.Scalar("select transactionqueueid from transactionqueue where modulename = 'payments' and transparticular = :p0", id.ToString()));
            // Puts the queue row into status E with the bank reply JSON whose Reason the status
            // call is expected to report. The trailing returning clause lets the update run
            // through UserDb.Scalar.
            UserDb.Scalar("update transactionqueue set status = 'E', transactionstatus = 'FAILED', apiresponse = :p0 where transactionqueueid = :p1 returning 1",
                          "{\"Data\":{\"TxnDet\":{\"NeftHistoryDetailList\":[{\"Reason\":\"Account closed\"}]}}}", q);
            UserDb.Scalar("update paymentstracking set status = 'Failed', ulbid = (select min(id) from ulbmaster) where paymentstrackingid = :p0 returning 1", id);
            // The expected text is the queue's transactionstatus, two spaces, a dash and the bank
            // reason pulled from the apiresponse JSON, exactly as written.
            Assert.Equal("FAILED  - Account closed", (string)Api.Get(Rep + "GetTransactionStatus?Id=" + E(id.ToString()) + "&istds=0"));
            // Asked by queue id under the "Project Payment" module, the answer is the bare
            // transactionstatus without the reason.
            Assert.Equal("FAILED", (string)Api.Get(Rep + "GetTransactionReportTransactionStatus?Id=" + E(q.ToString()) + "&istds=0&module=" + Uri.EscapeDataString("Project Payment")));
            var ulb = UserDb.Scalar("select ulbname from ulbmaster order by id limit 1");
            // If ulbmaster is empty the check is skipped, since there is no ULB name to look for.
            if (ulb != null) Assert.Contains((string)ulb, (string)Api.Get(Rep + "GetULBIDsWithTechnicalError"));
        }

        /// <summary>
        /// Checks that a user audit row is found by day and action name, with its encrypted old and
        /// new values returned as plain text.
        /// </summary>
        [Fact]
        public void UserAuditHistory_ListsAChangeOfAUserByDayAndAction()
        {
            string field = "ReportField" + Run;
            // Action code 4 is stored as a number. The assertions below expect it to be listed
            // under the action name "Upload".
            UserDb.Scalar("insert into useraudithistory (userid, fieldname, oldvalue, newvalue, action, createdby) values (1, :p0, :p1, :p2, 4, 1) returning 1",
                          field, Enc.Encrypt("before"), Enc.Encrypt("after"));
            // The action name is left open at the end of the query so the same query can be reused
            // for "Upload" and "Delete".
            string q = Rep + "GetUserAuditHistory?UserId=" + E("1") + "&loginUserId=" + E("1") + "&createdDate=" + DateTime.Today.ToString("yyyy-MM-dd") +
                       "&pageNo=1&pageSize=1000&actionName=";
            // The page size of 1000 leaves room for the other audit rows of user 1 on the same
            // day; the field name picks out this test's row.
            var row = Api.Get(q + "Upload").Single(r => (string)r["fieldValue"] == field);
            Assert.Equal("before", (string)row["oldValue"]);
            Assert.Equal("after", (string)row["newValue"]);
            Assert.Equal("Upload", (string)row["action"]);
            // Filtering on another action must leave this row out.
            Assert.DoesNotContain(Api.Get(q + "Delete"), r => (string)r["fieldValue"] == field);
        }

        /// <summary>
        /// Checks that the transaction report lists the queue row by module and debit account, and
        /// that the deduction details of the payment show the CGST that was set.
        /// </summary>
        [Fact]
        public void TransactionReport_ListsTheQueueRowByModuleAndAccount_AndThePaymentsDeductions()
        {
            string debit = "75" + Run, credit = "76" + Run;
            int id = PostedPayment(debit, credit, "UTR" + Run);
            // Sets TDS 2.5 and CGST 1.25 on the payment after it is posted. Only the CGST is
            // checked, through GetPaymentTdsDetailsById.
            UserDb.Scalar("update paymentstracking set tds = 2.5, cgst = 1.25 where paymentstrackingid = :p0 returning 1", id);
            // The debit filter is the number followed by "-Pool", and the report is still expected
            // to find the row. The module is appended at the call site so the query can be reused.
            string q = Rep + "GetAllPaymentTransactionReports?userId=" + E("1") + "&debitAccountNumber=" + debit + "-Pool&creditAccountNumber=" +
                       "&fromDate=&toDate=&status=Success&sortOrder=desc&PageNo=1&PageSize=10&refNo=REF" + Run + "&isTds=0&transMode=&module=";
            // Module "Project Payment" is expected to select queue rows of module 'payments'.
            var row = Api.Get(q + Uri.EscapeDataString("Project Payment")).Single();
            Assert.Equal(credit, (string)row["CreditAccountNumber"]);
            Assert.Equal("Project Payment", (string)row["Module"]);
            Assert.Equal("UTR" + Run, (string)row["UtrNo"]);
            Assert.Equal(75.5, (double)row["Amount"]);
            // The same filters under the "AANDOE And IEC" module must find nothing.
            Assert.Empty(Api.Get(q + Uri.EscapeDataString("AANDOE And IEC")));

            // Looked up by payment id; the credit account name comes back decrypted.
            var tds = Api.Get(Rep + "GetPaymentTdsDetailsById?Id=" + E(id.ToString())).Single();
            Assert.Equal(1.25, (double)tds["CGST"]);
            Assert.Equal("Report Vendor " + Run, (string)tds["CreditAccountName"]);
        }

        /// <summary>
        /// Calls one of the mark actions for a project payment with the given new reference and
        /// answers the plain string the route returns. An empty string is what the tests expect
        /// when a mark is refused.
        /// </summary>
        static string Mark(string action, int id, string newRef)
        {
            return (string)Api.Get(Rep + action + "?paymentId=" + E(id.ToString()) + "&newRefNo=" + newRef + "&userId=" + E("1") + "&istds=0&reportType=PROJECT");
        }

        /// <summary>
        /// Walks a pending project transfer through a fail mark and then a success mark, and checks
        /// that a repeat of either mark is refused.
        /// </summary>
        [Fact]
        public void MarkedAsFailThenSuccess_SetTheTransferAndThePayment_AndAFinishedTransferIsNotMarkedAgain()
        {
            // An empty UTR, so the success mark below supplies the first UTR this payment has.
            int id = PostedPayment("77" + Run, "78" + Run, "");
            // Marks accept only a transfer the tests have put into a state they allow, so the
            // queue row is first moved to pending (P / PENDING).
            UserDb.Scalar("update transactionqueue set status = 'P', transactionstatus = 'PENDING' where modulename = 'payments' and transparticular = :p0 returning 1", id.ToString());

            // The fail mark answers "Failed" and writes the new reference onto the queue row, as
            // the next rows show.
            Assert.Equal("Failed", Mark("MarkedAsFail", id, "NEWF" + Run));
            // The queue row is joined to its payment by casting the payment id to text, matching
            // how PostedPayment filled transparticular.
            var q = UserDb.Row("select q.status, q.refno, p.postingstatus from transactionqueue q join paymentstracking p on q.transparticular = p.paymentstrackingid::text " +
                               "where q.modulename = 'payments' and p.paymentstrackingid = :p0", id);
            Assert.Equal("F", (string)q["status"]);
            Assert.Equal("NEWF" + Run, (string)q["refno"]);
            Assert.Equal("Failed", (string)q["postingstatus"]);
            // Once the transfer is F, a second fail mark answers the empty string and changes
            // nothing.
            Assert.Equal("", Mark("MarkedAsFail", id, "NEWF2" + Run));

            // A transfer already marked failed can still be marked successful; this reference
            // becomes the payment's UTR.
            Assert.Equal("Successful", Mark("MarkedAsSuccess", id, "UTRS" + Run));
            Assert.Equal("Successful", (string)UserDb.Scalar("select postingstatus from paymentstracking where paymentstrackingid = :p0", id));
            // CheckUtrExists must now find the reference given to the success mark.
            Assert.True((bool)Api.Get(Rep + "CheckUtrExists?utrNo=UTRS" + Run));
            // A repeat success mark is refused with the empty string.
            Assert.Equal("", Mark("MarkedAsSuccess", id, "UTRS2" + Run));
        }

        /// <summary>
        /// Covers a request to change a payment's status and its approval: an incomplete request is
        /// refused, repeats are refused, and once approved the new UTR and remark show in the
        /// report.
        /// </summary>
        [Fact]
        public void PaymentStatusChange_IsRequestedThenApprovedAndShownInTheReport_AndAnIncompleteRequestIsRefused()
        {
            int id = PostedPayment("79" + Run, "80" + Run, "UTR" + Run);
            string utr = "UTRC" + Run;
            // Checked first so the later true result can only come from the change request.
            Assert.False((bool)Api.Get(Rep + "CheckUtrExists?utrNo=" + utr));
            var change = new { PaymentId = id, UserId = 1, PaymentType = "PROJECT", UtrNo = utr, Status = "Reversed", Remark = "Returned by the bank" };
            // Without UtrNo and Remark the request answers status 400.
            Assert.Equal(400, (int)Api.Post(Rep + "ChangePaymentStatus", new { PaymentId = id, UserId = 1, PaymentType = "PROJECT", Status = "Reversed" })["status"]);
            Assert.Equal(200, (int)Api.Post(Rep + "ChangePaymentStatus", change)["status"]);
            // Sending the same request again, while the first one is still open, answers 500.
            Assert.Equal(500, (int)Api.Post(Rep + "ChangePaymentStatus", change)["status"]);
            // The requested UTR already counts as existing before the change is approved.
            Assert.True((bool)Api.Get(Rep + "CheckUtrExists?utrNo=" + utr));

            var decide = new { PaymentId = id, UserId = 1, PaymentType = "PROJECT", ApproveReject = "Approve" };
            // Approval answers 200 the first time and 500 on a repeat.
            Assert.Equal(200, (int)Api.Post(Rep + "ApproveRejectPaymentStatusChange", decide)["status"]);
            Assert.Equal(500, (int)Api.Post(Rep + "ApproveRejectPaymentStatusChange", decide)["status"]);
            // Filtered by debit number and payment type PROJECT, the report must show the approved
            // change's UTR and remark.
            var row = Api.Get(Rep + "GetAllPaymentsReports?userId=" + E("1") + "&ulb=0&debitAccountNumber=79" + Run + "&creditAccountNumber=" +
                              "&fromDate=&toDate=&status=&sortOrder=desc&PageNo=1&PageSize=10&isAdjustMent=0&paymentType=PROJECT&referenceNumber=").Single();
            Assert.Equal(utr, (string)row["NewUTRNo"]);
            Assert.Equal("Returned by the bank", (string)row["ReversalRemark"]);
            // After approval the payment's posting status is the requested status.
            Assert.Equal("Reversed", (string)UserDb.Scalar("select postingstatus from paymentstracking where paymentstrackingid = :p0", id));
        }

        /// <summary>
        /// Shows that the sweep report lists a transfer by account, that its status call follows
        /// the queue row, and that the sweep summary shows the accounts in plain text.
        /// </summary>
        [Fact]
        public void SweepReports_ListATransferByAccount_AndTheSummaryShowsItInPlainText()
        {
            // The same account builder as in PostedPayment, repeated here because sweeps store
            // account ids rather than numbers.
            Func<string, string, int> account = (number, name) => Convert.ToInt32(UserDb.Scalar(
                "insert into accountmaster (accountname, accountnumber, accounttype, branchid, bankname, accountstatus, reviewstatus) " +
                "values (:p0, :p1, 'Current', 2, 'LMS Bank', 1, 1) returning accountid", Enc.Encrypt(name), Enc.Encrypt(number)));
            string from = "81" + Run, to = "82" + Run;
            // The sweep row is stored with transactionstatus 'P' and amount 1200.75, and its refno
            // is "SW"+Run.
            int id = Convert.ToInt32(UserDb.Scalar(
                "insert into sweeptracking (sweepid, aclinkid, fromaccountid, toaccountid, transactionstatus, refno, balancetransfer) " +
                "values (0, 0, :p0, :p1, 'P', :p2, 1200.75) returning transactionid", account(from, "Sweep From " + Run), account(to, "Sweep To " + Run), "SW" + Run));

            // The status value is left open at the end of the query, as in the other report tests.
            string q = Rep + "GetAllSweepReports?userId=" + E("1") + "&debitAccountNumber=" + from + "&creditAccountNumber=&fromDate=&toDate=&sortOrder=desc&PageNo=1&PageSize=10&status=";
            // Filtering on "Success" is expected to find this row even though it was stored with
            // 'P'; filtering on "Failed" must not.
            var row = Api.Get(q + "Success").Single();
            Assert.Equal(id, (int)row["SweepId"]);
            Assert.Equal(to, (string)row["CreditAccountNumber"]);
            Assert.Equal("Sweep From " + Run, (string)row["DebitAccountName"]);
            Assert.Equal(1200.75, (double)row["Amount"]);
            Assert.Empty(Api.Get(q + "Failed"));
            // No queue row exists yet, so the sweep status is empty.
            Assert.Equal("", (string)Api.Get(Rep + "GetTransactionStatusSweep?Id=" + E(id.ToString())));
            // Sweep queue rows are linked by transparticular "CLMS" followed by the sweep id, with
            // module 'Account Link Sweep'. Their account numbers are written in plain text here,
            // not encrypted.
            UserDb.Scalar("insert into transactionqueue (debitacctno, creditacctno, refno, txnamount, transparticular, modulename, status, transactionstatus) " +
                          "values (:p0, :p1, :p2, 1200.75, :p3, 'Account Link Sweep', 'S', 'SUCCESSFUL') returning 1", from, to, "SW" + Run, "CLMS" + id);
            // The sweep status now comes from the queue row's transactionstatus.
            Assert.Equal("SUCCESSFUL", (string)Api.Get(Rep + "GetTransactionStatusSweep?Id=" + E(id.ToString())));

            // The summary has no account filter, so the row is found by its UTRNo, which is the
            // sweep's refno.
            var summary = Api.Get(Rep + "GetAllSweepSummaryReports?UserId=" + E("1") + "&pageNo=1&pageSize=100");
            var line = summary.First(r => (string)r["UTRNo"] == "SW" + Run);
            Assert.Equal(from, (string)line["FromAccountNumber"]);
            Assert.Equal("Sweep To " + Run, (string)line["ToAccountName"]);
            // The summary is expected to show SweepStatus "Success" for this row.
            Assert.Equal("Success", (string)line["SweepStatus"]);
        }

        /// <summary>
        /// Queues a sweep export and checks that the user's export list grows by one.
        /// </summary>
        [Fact]
        public void SweepExport_IsQueuedAndListedForItsUser()
        {
            string list = Rep + "GetExportSweepReportUser?UserId=" + E("1");
            // Counted first because other exports of user 1 may already exist.
            int before = Api.Get(list).Count();
            // The route answers with this fixed message once the export request is saved.
            Assert.Equal("Please come after sometime.", (string)Api.Get(Rep + "SaveExportDetails?debitAccountNumber=81" + Run + "&creditAccountNumber=&fromDate=&toDate=" +
                         "&status=&createdDate=&createdBy=" + E("1") + "&Filename=&ServiceStatus=&TotalCount=1"));
            var after = Api.Get(list);
            Assert.Equal(before + 1, after.Count());
            // The first row listed is expected to carry today's date in dd-MM-yyyy form.
            Assert.StartsWith(DateTime.Now.ToString("dd-MM-yyyy"), (string)after.First()["CreatedDate"]);
        }

        /// <summary>
        /// Retrying a failed transfer from the transaction report sends it again under a new
        /// reference and resets its posting step.
        /// </summary>
        [Fact]
        public void TransactionReportRetry_SendsAFailedTransferAgainUnderANewReference()
        {
            int id = PostedPayment("83" + Run, "84" + Run, "");
            // Fails the queue row under the reference "OLD"+Run. The update's returning clause
            // hands back the row's id in the same call.
            long q = Convert.ToInt64(UserDb.Scalar("update transactionqueue set status = 'F', refno = :p0, transactionstatus = 'FAILED' " +
                                                   "where modulename = 'payments' and transparticular = :p1 returning transactionqueueid", "OLD" + Run, id.ToString()));
            // The retry is addressed by queue id and module, not by payment id.
            string result = (string)Api.Get(Rep + "GetTransactionReportRetryPosting?Id=" + E(q.ToString()) + "&istds=0&module=" + Uri.EscapeDataString("Project Payment"));
            Assert.False(string.IsNullOrEmpty(result));
            var row = UserDb.Row("select refno, poststep from transactionqueue where transactionqueueid = :p0", q);
            // The retry must have replaced the old reference, and poststep must read 1 afterwards.
            Assert.NotEqual("OLD" + Run, (string)row["refno"]);
            Assert.Equal(1, Convert.ToInt32(row["poststep"]));
        }

        // ---- The ULB (A & OE / IEC) and admin-expense payments: their reports, status, retry and marks ----
        /// <summary>An A &amp; OE payment (CGST 1.5) of a new ULB from an account numbered debit to a new AOE/IEC payee of another bank, approved and so queued; answers the ULB and the payment.</summary>
        static Tuple<int, int> UlbPayment(string debit)
        {
            // The customer row uses a fixed key, and on conflict do nothing lets every call run
            // this insert again without error.
            UserDb.Scalar("insert into customermaster (custpkid, customername, status, reviewstatus, isdelete) " +
                          "values (3707, 'Urban Development Department', 1, 2, 0) on conflict do nothing returning custpkid");
            // Set up through the payment tests' helper with this customer key, before the payment
            // is added and approved below.
            PaymentTests.Stages(25, 3707, "ULB Checker");
            int ulb = Convert.ToInt32(UserDb.Scalar("insert into ulbmaster (ulbid, ulbname, status) values (:p0, :p1, 1) returning id", "R" + Run + debit.Length, "Report ULB " + Run + " " + debit.Length));
            // A limit row for the new ULB with sanction 150, split 100 A & OE and 50 IEC, enough
            // for the payment of 30 made below.
            UserDb.Scalar("insert into ulblimitdetail (sanctionid, ulbid, financialyear, sanctionamount, allocatedlimit, balancelimit, ulbaandoelimit, ulbieclimit, status, reviewstatus, createdby) " +
                          "values (1, :p0, '2026-2027', 150, 150, 150, 100, 50, 1, 1, 1) returning id", ulb);
            // The debit account belongs to the new ULB, with the account number stored encrypted
            // like the others.
            int account = Convert.ToInt32(UserDb.Scalar(
                "insert into accountmaster (accountname, accountnumber, accounttype, ulbid, branchid, bankname, accountstatus, reviewstatus) " +
                "values (:p0, :p1, 'Current', :p2, 1, 'LMS Bank', 1, 1) returning accountid", Enc.Encrypt("Report ULB Account " + Run), Enc.Encrypt(debit), ulb));
            int payee = (int)Api.Post("/api/AOEandIECPayeeApi/AddEditAEOandIECPayee?MMID=", new
            {
                PayeeId = 0, PayeeTitle = "Mr", PayeeName = "Report Payee " + Run, PayeeType = "A & OE", MobileNumber = "9876543210",
                EmailId = "payee@example.org", Address = "Main Road 1", BankName = "ABCD Bank", AccountNumber = "85" + Run + debit.Length % 10, IFSCCode = "ABCD0001001",
                AadharNumber = "123412341234", PAN = "ABCDE1234F", TAN = "", GSTIN = "", PayeeStatus = "1", ReviewStatus = 1, userId = Api.Field("1"),
                JobCardNumber = "JC" + Run, WardId = "3", Status = 0, OtherPayeeType = "Vendor", FatherName = "Father", AccountType = "Single"
            })["PayeeId"];
            // Builds the request body for a given action. The add and the approval share the same
            // ULB, account, payee, amount 30 and CGST 1.5.
            Func<string, object> body = action => new
            {
                UserId = Api.Field("1"), Action = action, ULBAccountId = account.ToString(), PayeeConfigType = "1", PayeeConfigId = payee.ToString(),
                Amount = 30, CGST = 1.5, Remark = "Report ULB payment " + Run, ulbId = ulb, ulbChildId = 0, PageNo = 1, PageSize = 50
            };
            // The add answers the page of payments; with a new ULB it holds just this one, whose
            // id is taken.
            int id = (int)Api.Post("/api/PaymentULBApi/getULBPayments", body("add"))["payments"].Single()["PaymentULBId"];
            // Approving the payment answers its status as "Approved"; a payment in that status is
            // expected to have a queue row.
            Assert.Equal("Approved", (string)Api.Post("/api/PaymentULBApi/ApproveReject?userId=" + E("1") + "&selectedIds=" + id + "&approveReject=A", body("ApproveReject")).Single()["Status"]);
            return Tuple.Create(ulb, id);
        }

        /// <summary>
        /// Reads the queue row of a payment by module name and payment id. Its fields are re-read
        /// after each call so that state changes are seen.
        /// </summary>
        static System.Data.DataRow Queue(string module, int id)
        {
            return UserDb.Row("select transactionqueueid, status, refno, transactionstatus from transactionqueue where modulename = :p0 and transparticular = :p1", module, id.ToString());
        }

        /// <summary>
        /// Walks an approved ULB payment through the report, its deductions, the first posting and
        /// the status check, and checks that a transfer already made is not marked failed.
        /// </summary>
        [Fact]
        public void UlbPaymentReport_ListsTheApprovedPayment_AndItsRetryPostsItToTheBank()
        {
            var made = UlbPayment("100000000001");
            int id = made.Item2;
            // The status filter is left open at the end of the query so "Rejected" and "Success"
            // can be appended later.
            string list = Rep + "GetAllAeoAndIecPaymentsReports?userId=" + E("1") + "&ulb=" + made.Item1 + "&debitAccountNumber=&creditAccountNumber=85" + Run + "2" +
                          "&fromDate=&toDate=&sortOrder=desc&PageNo=1&PageSize=10&isAdjustMent=0&status=";
            var row = Api.Get(list).Single();
            Assert.Equal(id, (int)row["PaymentId"]);
            Assert.Equal("100000000001", (string)row["DebitAccountNumber"]);
            Assert.Equal("Report Payee " + Run, (string)row["CreditAccountName"]);
            Assert.Equal("Report ULB " + Run + " 12", (string)row["UlbName"]);
            Assert.Equal("Approved", (string)row["Status"]);
            Assert.Equal(30, (double)row["Amount"]);
            // A status filter the payment does not have must find nothing.
            Assert.Empty(Api.Get(list + "Rejected"));
            // The CGST of 1.5 must come back from both deduction lookups; the second is addressed
            // by plain payment id and type AEOIEC.
            Assert.Equal(1.5, (double)Api.Get(Rep + "GetAllAeoAndIecTdsDetailsById?Id=" + E(id.ToString())).Single()["CGST"]);
            Assert.Equal(1.5, (double)Api.Get(Rep + "GetPaymentTaxDetailsbyPaymentIdAndType?paymentId=" + id + "&type=AEOIEC").Single()["CGST"]);

            // Nothing posted yet: no status to check; the retry sends the NEFT, which waits at the bank
            // (and is not sent twice) until the status check finds it done.
            Assert.Equal("", (string)Api.Get(Rep + "AeoAndIecCheckStatusPosting?Id=" + E(id.ToString()) + "&istds=0"));
            // Before any posting the status check answers empty. The retry then posts the transfer
            // and answers "Pending", leaving the queue row at P.
            Assert.Equal("Pending", (string)Api.Get(Rep + "AeoAndIecRetryPosting?Id=" + E(id.ToString()) + "&istds=0"));
            Assert.Equal("P", (string)Queue("AOE and IEC Payments", id)["status"]);
            // A second retry while the transfer is pending answers empty, so it is not sent twice.
            Assert.Equal("", (string)Api.Get(Rep + "AeoAndIecRetryPosting?Id=" + E(id.ToString()) + "&istds=0"));
            // The status check moves the row to S.
            Assert.Equal("Successful", (string)Api.Get(Rep + "AeoAndIecCheckStatusPosting?Id=" + E(id.ToString()) + "&istds=0"));
            var q = Queue("AOE and IEC Payments", id);
            Assert.Equal("S", (string)q["status"]);
            // The bank's transactionstatus is taken from the row rather than assumed, and every
            // status route must repeat it unchanged.
            string bank = (string)Queue("AOE and IEC Payments", id)["transactionstatus"];
            Assert.False(string.IsNullOrEmpty(bank));
            Assert.Equal(bank, (string)Api.Get(Rep + "GetAeoAndIecTransactionStatus?Id=" + E(id.ToString()) + "&istds=0"));
            string tq = q["transactionqueueid"].ToString();
            // The transaction-report routes reach the same row by queue id under the "AANDOE And
            // IEC" module.
            Assert.Equal(bank, (string)Api.Get(Rep + "GetTransactionReportTransactionStatus?Id=" + E(tq) + "&istds=0&module=" + Uri.EscapeDataString("AANDOE And IEC")));
            Assert.Equal("Successful", (string)Api.Get(Rep + "GetTransactionReportCheckStatusPosting?Id=" + E(tq) + "&istds=0&module=" + Uri.EscapeDataString("AANDOE And IEC")));
            // Filtered on Success, the report's RefNo must be the reference on the queue row.
            Assert.Equal((string)q["refno"], (string)Api.Get(list + "Success").Single()["RefNo"]);

            // A transfer the bank has made is not marked failed.
            Assert.Equal("", (string)Api.Get(Rep + "AeoAndIecMarkedAsFail?paymentId=" + E(id.ToString()) + "&newRefNo=X" + Run + "&userId=" + E("1") + "&istds=0"));
            Assert.Equal("S", (string)Queue("AOE and IEC Payments", id)["status"]);
        }

        /// <summary>
        /// Walks an admin payment the bank refuses: each retry fails under a new reference, the
        /// bank's reason is reported, and then the payment is marked successful once.
        /// </summary>
        [Fact]
        public void AdminPaymentRefusedByTheBank_IsRetriedUnderANewReference_ThenMarkedFailedOrSuccessful()
        {
            // Set up through the payment tests' helper with no customer, before the admin payment
            // is created.
            PaymentTests.Stages(27, 0, "Admin Checker");
            string sna = "86" + Run;
            // The debit account is flagged with sna '1'. The assertions below expect the bank to
            // reject this account number as unknown.
            int account = Convert.ToInt32(UserDb.Scalar(
                "insert into accountmaster (accountname, accountnumber, accounttype, branchid, bankname, accountstatus, reviewstatus, sna) " +
                "values (:p0, :p1, 'Current', 2, 'LMS Bank', 1, 1, '1') returning accountid", Enc.Encrypt("Report SNA " + Run), Enc.Encrypt(sna)));
            int payee = (int)Api.Post("/api/PayeeMasterApi/AddEditPayee", new
            {
                PayeeId = 0, PayeeTitle = "Mr", PayeeName = "Report Admin Payee " + Run, PayeeType = "Vendor", MobileNumber = "9876543210", EmailId = "payee@example.org",
                Address = "Main Road 1", BankName = "LMS Bank", AccountNumber = "87" + Run, IFSCCode = "LMSB0000002", AadharNumber = "123412341234",
                PAN = "ABCDE1234F", TAN = "", GSTIN = "", PayeeStatus = "1", ReviewStatus = 1, userId = Api.Field("1"), JobCardNumber = "JC" + Run,
                WardId = "3", Status = 0, OtherPayeeType = "Vendor", FatherName = "Father", AccountType = "Single"
            })["PayeeId"];
            // Request body for the admin payment: amount 20 and IGST 2.25. The add answers the
            // payment's id.
            Func<string, object> body = action => new
            {
                UserId = Api.Field("1"), Action = action, SNAAccountId = account.ToString(), PayeeId = payee, Amount = 20, IGST = 2.25,
                Remark = "Report admin " + Run, PageNo = 1, PageSize = 50
            };
            int id = (int)Api.Post("/api/AdminExpensePaymentApi/GetAdminExpensePayments", body("add"))["payments"].Single()["AdminExpensePaymentId"];
            // The approval's answer is not checked; the report below must show the payment as
            // Approved.
            Api.Post("/api/AdminExpensePaymentApi/ApproveReject?userId=" + E("1") + "&selectedIds=" + id + "&approveReject=A", body("ApproveReject"));

            string list = Rep + "GetAllAdminPaymentsReports?userId=" + E("1") + "&ulb=0&debitAccountNumber=" + sna + "&creditAccountNumber=" +
                          "&fromDate=&toDate=&status=&sortOrder=desc&PageNo=1&PageSize=10&isAdjustMent=0";
            var row = Api.Get(list).Single();
            Assert.Equal(id, (int)row["PaymentId"]);
            Assert.Equal("Report Admin Payee " + Run, (string)row["CreditAccountName"]);
            Assert.Equal("Approved", (string)row["Status"]);
            Assert.Equal(2.25, (double)Api.Get(Rep + "GetAdmExpTdsDetailsById?Id=" + E(id.ToString())).Single()["IGST"]);

            // The bank knows no such debit account: the transfer fails, and each retry sends it under a new reference.
            Assert.Equal("Failed", (string)Api.Get(Rep + "AdminExpenseRetryPosting?Id=" + E(id.ToString()) + "&istds=0"));
            var q = Queue("Monitoring and Supervision Payments", id);
            string first = (string)q["refno"], tq = q["transactionqueueid"].ToString();
            Assert.Equal("F", (string)q["status"]);
            System.Threading.Thread.Sleep(1100);  // the queue's references are made to the second
            Assert.Equal("Failed", (string)Api.Get(Rep + "AdminExpenseRetryPosting?Id=" + E(id.ToString()) + "&istds=0"));
            string second = (string)Queue("Monitoring and Supervision Payments", id)["refno"];
            Assert.NotEqual(first, second);
            System.Threading.Thread.Sleep(1100);
            // The transaction-report retry reaches the same row by queue id and module name as
            // written, and it must also change the reference.
            Assert.Equal("Failed", (string)Api.Get(Rep + "GetTransactionReportRetryPosting?Id=" + E(tq) + "&istds=0&module=" + Uri.EscapeDataString("Montoring And Supervision Expense")));
            Assert.NotEqual(second, (string)Queue("Monitoring and Supervision Payments", id)["refno"]);
            // Once failed, the status check answers empty.
            Assert.Equal("", (string)Api.Get(Rep + "AdminExpenseCheckStatusPosting?Id=" + E(id.ToString()) + "&istds=0"));
            // The status text begins with the bank's message naming the debit number, and the
            // transaction-report route must return the same text.
            string reason = (string)Api.Get(Rep + "GetAdminExpenseTransactionStatus?Id=" + E(id.ToString()) + "&istds=0");
            Assert.StartsWith("Debit account " + sna + " does not exist", reason);
            Assert.Equal(reason, (string)Api.Get(Rep + "GetTransactionReportTransactionStatus?Id=" + E(tq) + "&istds=0&module=" + Uri.EscapeDataString("Montoring And Supervision Expense")));

            // A failed transfer is not marked failed again; paid outside, it is marked successful with the bank's UTR, once.
            Func<string, string, string> mark = (action, reference) => (string)Api.Get(Rep + action + "?paymentId=" + E(id.ToString()) + "&newRefNo=" + reference +
                                                                                         "&userId=" + E("1") + "&istds=0&reportType=ADMIN");
            Assert.Equal("", mark("AdminExpenseMarkedAsFail", "F" + Run));
            // The admin success mark answers "Successful"; after it, the generic success and fail
            // marks are refused with empty strings.
            Assert.Equal("Successful", mark("AdminExpenseMarkedAsSuccess", "UTRA" + Run));
            Assert.Equal("", mark("MarkedAsSuccess", "UTRB" + Run));
            Assert.Equal("", mark("MarkedAsFail", "F" + Run));
            Assert.Equal("S", (string)Queue("Monitoring and Supervision Payments", id)["status"]);
            // Replace changes the only "&status=" in the list query into a Successful filter.
            row = Api.Get(list.Replace("&status=", "&status=Successful")).Single();
            Assert.Equal("UTRA" + Run, (string)row["UtrNo"]);
            // The marked reference becomes both the UTR and the reference in the report.
            Assert.Equal("UTRA" + Run, (string)row["RefNo"]);
        }

        /// <summary>
        /// Fails a pending ULB transfer through the generic mark with reportType AEOIEC, then marks
        /// it successful through the ULB route.
        /// </summary>
        [Fact]
        public void UlbPaymentMarks_APendingTransferFailedThenSuccessful()
        {
            // The debit length here differs from the other ULB test's 12 digits, so the ULB and
            // payee made by UlbPayment differ from that test's.
            int id = UlbPayment("88" + Run).Item2;
            // The transfer must first be pending for the fail mark to take it.
            UserDb.Scalar("update transactionqueue set status = 'P', refno = :p0 where modulename = 'AOE and IEC Payments' and transparticular = :p1 returning 1", "PEND" + Run, id.ToString());
            Func<string, string, string> mark = (action, reference) => (string)Api.Get(Rep + action + "?paymentId=" + E(id.ToString()) + "&newRefNo=" + reference +
                                                                                         "&userId=" + E("1") + "&istds=0&reportType=AEOIEC");
            Assert.Equal("Failed", mark("MarkedAsFail", "NEWF" + Run));
            Assert.Equal("F", (string)Queue("AOE and IEC Payments", id)["status"]);
            // The ULB payment keeps its own posting status in aeoandiecpaymentstracking, which the
            // mark updates.
            Assert.Equal("Failed", (string)UserDb.Scalar("select postingstatus from aeoandiecpaymentstracking where aeoandiecpaymentid = :p0", id));
            // A second fail mark through the ULB route is refused with an empty string once the
            // row is F.
            Assert.Equal("", mark("AeoAndIecMarkedAsFail", "NEWF2" + Run));
            Assert.Equal("Successful", mark("AeoAndIecMarkedAsSuccess", "UTRU" + Run));
            // The success mark's reference replaces the queue row's refno.
            Assert.Equal("UTRU" + Run, (string)Queue("AOE and IEC Payments", id)["refno"]);
            Assert.Equal("Successful", (string)UserDb.Scalar("select postingstatus from aeoandiecpaymentstracking where aeoandiecpaymentid = :p0", id));
        }

        /// <summary>
        /// Adds an account, authorizes it and renames it, then reads the account audit by action.
        /// </summary>
        [Fact]
        public void AccountAuditHistory_ListsTheAccountsAddAndItsEditedFields()
        {
            const string Acc = "/api/AccountMasterApi/";
            // The number ends in 7 and starts with 9, so it stays apart from the other tests'
            // two-digit prefixes.
            string number = "9" + Run + "7", name = "Audit Fund " + Run;
            // Saves the account through the account API; id "0" adds a new one, and any other id
            // edits that account with the same fields and the given name.
            Func<string, string, JToken> save = (id, accountName) => Api.Post(Acc + "AddEditAccount", new
            {
                AccountId = id, AccountName = accountName, AccountNumber = number, AccountType = "SavingAccount", BranchName = "1", AccountStatus = "1",
                ContactPerson = "Ravi Kumar", MobileNumber = "9876543210", EmailId = "ravi@example.com", MIVIVOAccountType = "SNA", CurrencyCode = "INR", userId = Api.Field("1")
            });
            string account = (string)save("0", name)["AccountId"];
            // The account is authorized before it is edited.
            Api.Get(Acc + "BulkAuthorize?UserId=" + E("1") + "&accountId=" + E(account) + "&ReviewStatus=" + E("1") + "&Status=" + E("1"));
            // Only the name changes, so the edit should give one audit row.
            save(account, name + " B");

            // Reads today's audit of this account with the given action name, where the empty
            // string applies no action filter.
            Func<string, JToken> audit = action => Api.Get(Rep + "fnGetAccountAuditHistory?AccountId=" + E(account) + "&loginUserId=" + E("1") +
                                                          "&createdDate=" + DateTime.Today.ToString("yyyy-MM-dd") + "&pageNo=1&pageSize=100&actionName=" + action);
            var added = audit("Add");
            // The add writes a row per field; at least the account number must be there as plain
            // text.
            Assert.Contains(added, r => (string)r["fieldValue"] == "accountnumber" && (string)r["newValue"] == number);
            // Every add row is expected to show the name the account was added with.
            Assert.All(added, r => Assert.Equal(name, (string)r["AccountName"]));
            var edit = audit("Edit").Single();
            Assert.Equal("accountname", (string)edit["fieldValue"]);
            Assert.Equal(name, (string)edit["oldValue"]);
            Assert.Equal(name + " B", (string)edit["newValue"]);
            // With no action filter, the audit must count as the add rows plus the one edit.
            Assert.Equal(added.Count() + 1, audit("").Count());
            Assert.Empty(audit("Delete"));
        }

        /// <summary>
        /// Places a file in the report folder and fetches it through each report download route,
        /// checking its bytes, its file name, and 404 for a missing name or a path outside the
        /// folder.
        /// </summary>
        [Fact]
        public void ReportDownloads_ServeTheExportServicesFileFromTheReportFolder_AndNothingElse()
        {
            // The folder is four levels above the test binaries, under App_Data/reports.
            string folder = System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../App_Data/reports"));
            System.IO.Directory.CreateDirectory(folder);
            string name = "Report_" + Run + ".xlsx";
            // Writes five fixed bytes, which each route must return byte for byte.
            System.IO.File.WriteAllBytes(System.IO.Path.Combine(folder, name), new byte[] { 80, 75, 3, 4, 7 });
            foreach (var route in new[] { "GetDownloadSweepReportFile", "GetDownloadTransactionReportFile", "GetDownloadAdjustmentTransactionReportFile",
                                          "GetDownloadAOEANDIECReportFile", "GetDownloadAdminReportFile", "GetDownloadProjectReportFile" })
            {
                // Sends the request with the admin token and answers the raw HTTP response, so
                // status codes and headers can be checked.
                Func<string, System.Net.Http.HttpResponseMessage> get = file => Api.Send(System.Net.Http.HttpMethod.Get,
                    Rep + route + "?UserId=" + E("1") + "&FileName=" + Uri.EscapeDataString(file), Api.AdminToken);
                var answer = get(name);
                Assert.Equal(System.Net.HttpStatusCode.OK, answer.StatusCode);
                Assert.Equal(new byte[] { 80, 75, 3, 4, 7 }, answer.Content.ReadAsByteArrayAsync().Result);
                // The file is served as an attachment under its own name.
                Assert.Equal(name, answer.Content.Headers.ContentDisposition.FileName);
                Assert.Equal(System.Net.HttpStatusCode.NotFound, get("Missing_" + name).StatusCode);
                // A name that climbs out of the folder also answers 404.
                Assert.Equal(System.Net.HttpStatusCode.NotFound, get("../../Web.config").StatusCode);
            }
        }
        /// <summary>
        /// Builds an approved adjustment for a payment's queue row and checks the adjustment report
        /// under matching and non-matching payment types and modules.
        /// </summary>
        [Fact]
        public void AdjustmentReport_ListsTheReturnedTransferWithItsNewUtr_ByPaymentTypeAndModule()
        {
            string utr = "UTRO" + Run, newUtr = "UTRN" + Run;
            int id = PostedPayment("89" + Run, "90" + Run, utr);
            // Adjustments point at the queue row, not at the payment.
            long q = Convert.ToInt64(UserDb.Scalar("select transactionqueueid from transactionqueue where modulename = 'payments' and transparticular = :p0", id.ToString()));
            int file = Convert.ToInt32(UserDb.Scalar("insert into paymentadjustmentfile (filename, paymenttype, status, rowcount, createdby) values (:p0, '1', 'Processed', 1, 1) returning id", "Adjust" + Run + ".xlsx"));
            // The adjustment row pairs the old UTR with the new one, with status Failed and a
            // remark.
            UserDb.Scalar("insert into paymentadjustment (importid, paymenttype, oldutr, newutr, status, remark, transactionqueueid, createdby) " +
                          "values (:p0, 1, :p1, :p2, 'Failed', 'Returned by the bank', :p3, 1) returning id", file, utr, newUtr, q);
            // The approval's answer is not checked; the report below must list the adjustment.
            Api.Post("/api/AdjustmentPaymentApi/ApproveRejectFile?userId=1&fileId=" + file + "&rejectionRemark=&approveReject=A&pageNo=1&pageSize=10", new { });
            string list = Rep + "GetAllAdjustmentPaymentTransactionReports?userId=" + E("1") + "&debitAccountNumber=89" + Run + "&creditAccountNumber=&fromDate=&toDate=" +
                          "&status=&sortOrder=desc&PageNo=1&PageSize=10&refNo=&isTds=0&module=";
            // Module "Project Payment" with PaymentType PROJECT must find the one adjustment row.
            var row = Api.Get(list + Uri.EscapeDataString("Project Payment") + "&PaymentType=PROJECT").Single();
            // In this report PaymentId is the queue row's id, read as a long.
            Assert.Equal(q, (long)row["PaymentId"]);
            Assert.Equal("90" + Run, (string)row["CreditAccountNumber"]);
            Assert.Equal(newUtr, (string)row["NewUTRNo"]);
            Assert.Equal(utr, (string)row["UtrNo"]);
            Assert.Equal("Failed", (string)row["TransactionStatus"]);
            Assert.Equal("Returned by the bank", (string)row["Comments"]);
            Assert.Equal("PROJECT", (string)row["PaymentType"]);
            Assert.Equal(1, (int)row["TotalCount"]);
            // Another payment type, or another module, must find nothing.
            Assert.Empty(Api.Get(list + Uri.EscapeDataString("Project Payment") + "&PaymentType=ADMIN"));
            Assert.Empty(Api.Get(list + Uri.EscapeDataString("AANDOE And IEC") + "&PaymentType=undefined"));
        }

        /// <summary>
        /// Shows that a sweep retry is refused while another queue row on the same accounts is in
        /// error, and that once it is cleared the failed transfer is posted.
        /// </summary>
        [Fact]
        public void SweepRetry_IsRefusedWhileAnotherTransferOfTheAccountHasAPostingError_ThenPostsTheFailedTransfer()
        {
            // A failed sweep of 10 with no accounts set; its queue row below supplies the account
            // numbers.
            int id = Convert.ToInt32(UserDb.Scalar("insert into sweeptracking (sweepid, aclinkid, transactionstatus, refno, balancetransfer) values (0, 0, 'F', :p0, 10) returning transactionid", "SWR" + Run));
            // Writes a sweep queue row between two fixed accounts with the given particular,
            // status and reference, and answers its id.
            Func<string, string, string, long> queue = (particular, status, reference) => Convert.ToInt64(UserDb.Scalar(
                "insert into transactionqueue (debitacctno, creditacctno, refno, txnamount, transparticular, tranremarks, debitifsc, creditifsc, transactionmode, modulename, status) " +
                "values ('100000000002', '100000000001', :p0, 10, :p1, 'Account Link Sweep', 'LMSB0000001', 'LMSB0000001', 'Fund Trans', 'Account Link Sweep', :p2) returning transactionqueueid",
                reference, particular, status));
            queue("CLMS" + id, "F", "SWR" + Run);
            // A second row on the same accounts but under another particular, in status E.
            long other = queue("CLMSX" + Run, "E", "SWX" + Run);
            string retry = Rep + "RetryPostingSweep?Id=" + E(id.ToString()), check = Rep + "CheckStatusPostingSweep?Id=" + E(id.ToString());
            // While that row is E, the retry answers this fixed message, and the status check
            // answers empty.
            Assert.Equal("Transaction foun with posting error", (string)Api.Get(retry));
            Assert.Equal("", (string)Api.Get(check));

            // With the other row moved to F, nothing on these accounts is left in E.
            UserDb.Scalar("update transactionqueue set status = 'F' where transactionqueueid = :p0 returning 1", other);
            // The retry now posts the sweep's own row, which ends at S.
            Assert.Equal("Successful", (string)Api.Get(retry));
            Assert.Equal("S", (string)UserDb.Scalar("select status from transactionqueue where transparticular = :p0", "CLMS" + id));
            // A repeat retry after success answers empty, while the status check reports
            // Successful.
            Assert.Equal("", (string)Api.Get(retry));
            Assert.Equal("Successful", (string)Api.Get(check));
            // The sweep status is no longer empty once its queue row has been posted.
            Assert.NotEqual("", (string)Api.Get(Rep + "GetTransactionStatusSweep?Id=" + E(id.ToString())));
        }
    }
}
