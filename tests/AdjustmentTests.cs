/*
 * Runs the adjustment-payment API end to end against a live database. PaidPayment seeds an
 * account, a posted payment and a successful queue row that carries a fresh UTR. Upload builds a
 * sheet from Header plus the given rows, posts it, then imports the stored name. Decide approves
 * or rejects a file by its id. Each test then checks the returned file list, the rows view, the
 * error file on disk or the tables themselves. Run and serial make every UTR and file name unique,
 * so rows left by earlier runs never collide.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using LMSBankApi.DAL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>
    /// api/AdjustmentPaymentApi: a file of returned transfers (old UTR, new UTR, remark) uploaded,
    /// checked, listed and viewed, then approved (each return recorded on the queue as module
    /// 'adjustment', the payment failed) or rejected.
    /// </summary>
    public class AdjustmentTests
    {
        const string Adj = "/api/AdjustmentPaymentApi/";
        static readonly clsEncr Enc = new clsEncr();
        /// <summary>
        /// The tick count's digits from index 8 on, the fastest-changing ones, so each run gets a
        /// different value; it becomes part of every UTR and uploaded file name.
        /// </summary>
        static readonly string Run = DateTime.Now.Ticks.ToString().Substring(8);
        /// <summary>
        /// Four levels up from the test binary's folder. ErrorText and the template test look up
        /// files in App_Data beneath this folder.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        static readonly string[] Header = { "Old UTR Number", "New UTR Number", "Remark" };
        /// <summary>
        /// Shared by every test in the class and only ever increased, so no two Utr calls in one
        /// run return the same string.
        /// </summary>
        static int serial;

        /// <summary>
        /// Example: kind "NEW", Run "4567890123" and serial already at 2 give "NEW45678901233". The
        /// result is letters and digits only, so it passes the row rule that refuses "OLD-1".
        /// </summary>
        static string Utr(string kind) { return kind + Run + ++serial; }

        /// <summary>
        /// A project payment that the bank paid (its queue row successful with a UTR), as the payment
        /// and posting jobs leave it: answers the payment id and the UTR.
        /// </summary>
        static Tuple<int, string> PaidPayment(decimal amount)
        {
            // Item1 of the active customer is used as the owner of both the account and the
            // payment.
            int customer = VendorData.ActiveCustomer().Item1;
            // Account number and name are stored encrypted, which is why the approval test
            // decrypts debitacctno and creditacctno before comparing.
            int debit = Convert.ToInt32(UserDb.Scalar(
                "insert into accountmaster (accountname, accountnumber, accounttype, customerid, branchid, bankname, accountstatus, reviewstatus) " +
                "values (:p0, :p1, 'Current', :p2, 2, 'LMS Bank', 1, 1) returning accountid", Enc.Encrypt("Scheme Pool Account"), Enc.Encrypt("100000000003"), customer));
            // The payment is already approved, executed and posted Successful; an approved
            // adjustment later turns postingstatus to Failed.
            int pid = Convert.ToInt32(UserDb.Scalar(
                "insert into paymentstracking (debitaccountid, creditaccountnumber, amount, comments, structureid, userid, customerid, addhoqcrditacifsc, " +
                "addhoqcrditacname, status, postingstatus, isexecuted, approvedrejected) values (:p0, :p1, :p2, 'Adjusted payment', 1, 1, :p3, 'LMSB0000002', " +
                ":p4, 'Approved', 'Successful', 1, 1) returning paymentstrackingid", debit, Enc.Encrypt("100000000004"), amount, customer, Enc.Encrypt("Returned Payee")));
            // The OLD UTR goes into both utrno and tranrefno of the queue row; it is the value an
            // adjustment row must name as its old UTR.
            string utr = Utr("OLD");
            // transparticular holds the payment id as text. Returns and the approval test find the
            // return row through this same column.
            UserDb.Scalar("insert into transactionqueue (debitacctno, creditacctno, refno, txnamount, transparticular, tranremarks, remarks, debitifsc, creditifsc, " +
                          "debitaccname, creditaccname, transactionmode, status, modulename, poststatus, transactionstatus, utrno, tranrefno) values (:p0, :p1, :p2, :p3, " +
                          ":p4, 'payments', 'Adjusted payment', 'LMSB0000001', 'LMSB0000002', :p5, :p6, 'Fund Trans', 'S', 'payments', 'Successful', 'Success', :p7, :p8) " +
                          "returning transactionqueueid", Enc.Encrypt("100000000003"), Enc.Encrypt("100000000004"), "R" + utr, amount, pid.ToString(),
                          Enc.Encrypt("Scheme Pool Account"), Enc.Encrypt("Returned Payee"), utr, utr);
            return Tuple.Create(pid, utr);
        }

        /// <summary>PostFile, then GetAndInsertImportFileData of the stored file (payment type 1, project payments).</summary>
        static JToken Upload(params string[][] rows) { return Upload(1, rows); }

        /// <summary>
        /// PostFile's JSON answer is a string holding the stored file name. That name is escaped
        /// and passed to GetAndInsertImportFileData, whose answer (Uploaded, ImportId, data) is
        /// what callers receive.
        /// </summary>
        static JToken Upload(int paymentType, params string[][] rows)
        {
            var form = new MultipartFormDataContent();
            // Header is always the first sheet row, so each row argument lines up as old UTR, new
            // UTR, remark.
            form.Add(new ByteArrayContent(PaymentFileTests.Xlsx(new[] { Header }.Concat(rows).ToArray())), "file", "adjust_" + Run + ".xlsx");
            string stored = JToken.Parse(Api.Send(HttpMethod.Post, Adj + "PostFile", Api.AdminToken, form).Content.ReadAsStringAsync().Result).ToString();
            return Api.Post(Adj + "GetAndInsertImportFileData?userId=1&fileName=" + Uri.EscapeDataString(stored) + "&pageNo=1&pageSize=50&paymentType=" + paymentType, new { });
        }

        /// <summary>The newest file of the list (the one just uploaded).</summary>
        static JToken Newest(JToken answer) { return answer["data"].OrderByDescending(f => (int)f["Id"]).First(); }

        /// <summary>
        /// The file entry's ErrorFile is a name under App_Data/files; tests read it only for files
        /// shown with an error file.
        /// </summary>
        static string ErrorText(JToken file) { return File.ReadAllText(Path.Combine(Root, "App_Data/files", (string)file["ErrorFile"])); }

        static JToken Rows(int importId) { return Api.Get(Adj + "GetAdjsutmentFileDataByImportId?importId=" + importId); }

        /// <summary>
        /// approveReject is "A" or "R". The remark is escaped because it is sent in the query
        /// string. The answer's data lists the files after the decision.
        /// </summary>
        static JToken Decide(int fileId, string approveReject, string remark = "")
        {
            return Api.Post(Adj + "ApproveRejectFile?userId=1&fileId=" + fileId + "&rejectionRemark=" + Uri.EscapeDataString(remark) +
                            "&approveReject=" + approveReject + "&pageNo=1&pageSize=50", new { });
        }

        /// <summary>
        /// Counts the queue rows written for a payment's return. The tests expect 1 after an
        /// approval, still 1 after a repeated approval, and 0 after a rejection.
        /// </summary>
        static int Returns(int pid)
        {
            return Convert.ToInt32(UserDb.Scalar("select count(*) from transactionqueue where modulename = 'adjustment' and transparticular = :p0", pid.ToString()));
        }

        [Fact]
        public void AdjustmentFile_IsCheckedListedAndViewed()
        {
            var paid = PaidPayment(40);
            string fresh = Utr("NEW");
            var answer = Upload(new[] { paid.Item2, fresh, "Returned by the payee's bank" });
            Assert.True((bool)answer["Uploaded"]);
            // The file is picked by ImportId, not by Newest, so the entry checked is exactly the
            // one this upload created.
            var file = answer["data"].Single(f => (int)f["Id"] == (int)answer["ImportId"]);
            Assert.Equal("Processed", (string)file["Status"]);
            Assert.Equal("Pending Approval", (string)file["ApprovalStatus"]);
            // CanApproveRecord comes back as a string, "1" or "0".
            Assert.Equal("1", (string)file["CanApproveRecord"]);
            Assert.Equal(1, (int)file["RowCount"]);
            Assert.False((bool)file["ShowErrorFile"]);

            // Before approval, the imported row already shows Status "Failed" together with both
            // UTRs and the remark.
            var row = Rows((int)answer["ImportId"]).Single();
            Assert.Equal(new[] { paid.Item2, fresh, "Failed", "Returned by the payee's bank" },
                         new[] { (string)row["OldUtr"], (string)row["NewUtr"], (string)row["Status"], (string)row["Remark"] });
        }

        [Fact]
        public void AdjustmentFile_ApprovedRecordsTheReturnOnTheQueueOnce_AndARejectedOneNothing()
        {
            var paid = PaidPayment(65.5m);
            string fresh = Utr("NEW");
            int id = (int)Upload(new[] { paid.Item2, fresh, "Account closed" })["ImportId"];
            // The return row reverses the original transfer.
            var decided = Decide(id, "A")["data"].Single(f => (int)f["Id"] == id);
            Assert.Equal("Approved", (string)decided["ApprovalStatus"]);
            Assert.Equal("0", (string)decided["CanApproveRecord"]);

            // Debit becomes the payee account 100000000004 and credit the pool account
            // 100000000003. The amount stays 65.5 and the new UTR becomes utrno.
            var back = UserDb.Row("select debitacctno, creditacctno, txnamount, utrno, status from transactionqueue where modulename = 'adjustment' and transparticular = :p0",
                                  paid.Item1.ToString());
            Assert.Equal("100000000004", Enc.Decrypt((string)back["debitacctno"]));
            Assert.Equal("100000000003", Enc.Decrypt((string)back["creditacctno"]));
            Assert.Equal(65.5m, (decimal)back["txnamount"]);
            Assert.Equal(fresh, (string)back["utrno"]);
            Assert.Equal("Failed", (string)UserDb.Scalar("select postingstatus from paymentstracking where paymentstrackingid = :p0", paid.Item1));
            // A second approval of the same file must not add another return row; the count stays
            // at 1.
            Decide(id, "A");
            Assert.Equal(1, Returns(paid.Item1));

            var other = PaidPayment(12);
            // A second paid payment is used so that the rejection's effect on the queue is counted
            // separately from the approved one.
            int rejected = (int)Upload(new[] { other.Item2, Utr("NEW"), "Wrong file" })["ImportId"];
            var file = Decide(rejected, "R", "Not returned")["data"].Single(f => (int)f["Id"] == rejected);
            Assert.Equal("Rejected", (string)file["ApprovalStatus"]);
            Assert.Equal("Rejected", (string)Rows(rejected).Single()["Status"]);
            // After rejection there is no return row, and the payment keeps postingstatus
            // Successful.
            Assert.Equal(0, Returns(other.Item1));
            Assert.Equal("Successful", (string)UserDb.Scalar("select postingstatus from paymentstracking where paymentstrackingid = :p0", other.Item1));
        }

        [Fact]
        public void TemplateFileColumns_AreTheSheetsHeader_AndANameOutsideTheFolderIsRefused()
        {
            // The template name includes Run so parallel or repeated runs don't overwrite each
            // other's file.
            string template = "adjusttemplate_" + Run + ".xlsx", path = Path.Combine(Root, "App_Data/templates", template);
            File.WriteAllBytes(path, PaymentFileTests.Xlsx(Header));
            try
            {
                // The columns come back in the same order as Header.
                Assert.Equal(Header, Api.Post(Adj + "GetTemplateFileColumns?tfn=" + template, new { }).Select(c => (string)c));
                // A name that climbs out of the templates folder is answered with 400 Bad Request.
                var outside = Api.Send(HttpMethod.Post, Adj + "GetTemplateFileColumns?tfn=" + Uri.EscapeDataString("../directory.txt"), Api.AdminToken);
                Assert.Equal(HttpStatusCode.BadRequest, outside.StatusCode);
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void AdjustmentFile_OfAnUnknownOldUtrFails_WithItsErrorFile_AsDoesAPaymentOfAnotherType()
        {
            string unknown = Utr("NOPE");
            var answer = Upload(new[] { unknown, Utr("NEW"), "Returned" });
            // One unknown old UTR makes the whole upload fail. The file gets an error file and
            // cannot be approved.
            Assert.False((bool)answer["Uploaded"]);
            var file = Newest(answer);
            Assert.Equal("Failed", (string)file["Status"]);
            Assert.True((bool)file["ShowErrorFile"]);
            Assert.Equal("0", (string)file["CanApproveRecord"]);
            Assert.Contains("old utr numbers " + unknown + " does not exists.", ErrorText(file));

            // The UTR exists, but for payment type 1. Uploading it as type 3 still reports it as
            // not existing, so the old-UTR lookup is limited to the file's payment type.
            string project = PaidPayment(9).Item2;  // a project payment's UTR, named as an admin-expense payment's
            Assert.Contains("old utr numbers " + project + " does not exists.", ErrorText(Newest(Upload(3, new[] { project, Utr("NEW"), "Returned" }))));
        }

        [Fact]
        public void AdjustmentFile_RulesOfTheRows_MandatoryAlphanumericUniqueNewAndNotAdjustedTwice()
        {
            var paid = PaidPayment(10);
            // An empty Remark gives exactly this text, with no other errors listed.
            Assert.Equal("columns Remark are mandatory.", ErrorText(Newest(Upload(new[] { paid.Item2, Utr("NEW"), "" }))));
            // The hyphen in "OLD-1" breaks the alphanumeric rule.
            Assert.StartsWith("utr numbers OLD-1 must be in alpha numeric", ErrorText(Newest(Upload(new[] { "OLD-1", Utr("NEW"), "Returned" }))));
            string twice = Utr("NEW");
            // Two rows share one new UTR; the duplicate message names it once.
            Assert.Equal("utr numbers " + twice + " are duplicate.",
                         ErrorText(Newest(Upload(new[] { paid.Item2, twice, "Returned" }, new[] { PaidPayment(5).Item2, twice, "Returned" }))));

            // known.Item2 is already a queue utrno, so using it as a new UTR is refused.
            var known = PaidPayment(7);  // a new UTR that the bank gave another transfer already
            Assert.Contains("new utr numbers " + known.Item2 + " are already exists.", ErrorText(Newest(Upload(new[] { paid.Item2, known.Item2, "Returned" }))));

            // This valid upload stays pending, and its old UTR stays taken.
            Assert.True((bool)Upload(new[] { paid.Item2, Utr("NEW"), "Returned" })["Uploaded"]);  // waits for approval
            // Naming the same old UTR again in a later file is refused while that adjustment
            // exists.
            Assert.Contains("old utr numbers " + paid.Item2 + " already exist in payments.", ErrorText(Newest(Upload(new[] { paid.Item2, Utr("NEW"), "Again" }))));
        }
    }
}
