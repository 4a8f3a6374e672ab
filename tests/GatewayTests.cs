/*
 * Calls the code that reaches outside services the way the application does and checks the effect
 * on the other side. It goes through the static methods of CommanCls and, by reflection, the
 * internal PaymentsServices class. Balances are read through the account inquiry before and after
 * each posting, so asserts compare changes rather than fixed amounts. The OTP text is read from
 * the SMS outbox file and the uploaded file from the SFTP directory, both under Root. Reference
 * numbers come from Unique, so no posting collides with an earlier run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using LMSBankApi.APIModels;
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>
    /// The outside services as the code reaches them: the bank gateway stand-in behind the host's
    /// nginx (accounts of stubs/BankGateway/bank.json) and sshd for SFTP.
    /// </summary>
    public class GatewayTests
    {
        /// <summary>
        /// Four directories above the test output directory; the run/ paths the tests read are
        /// resolved from it.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        /// <summary>
        /// Account numbers for the transfer tests: the source account, the destination account, and
        /// an account the gateway reports as frozen.
        /// </summary>
        const string Pool = "100000000003", Vendor = "100000000004", Frozen = "100000000006";

        static int made;
        /// <summary>
        /// The counter makes two calls in the same tick differ. The result is the prefix, the tick
        /// count, a dash and then 1, 2, 3 and so on.
        /// </summary>
        static string Unique(string prefix) { return prefix + DateTime.Now.Ticks + "-" + ++made; }

        /// <summary>
        /// Transfer requests carry account numbers and the payee name encrypted with
        /// clsEncr.Encrypt.
        /// </summary>
        static string Stored(string plain) { return new clsEncr().Encrypt(plain); }

        /// <summary>The posting services, as the scheduler calls them (the class is internal).</summary>
        static FundTranResponse Posting(string method, FundTransferRequest request)
        {
            // The class is looked up by name in the assembly that holds CommanCls. It is created
            // with nonPublic set to true so that a non-public constructor can be used. GetMethod
            // returns null for a misspelt method name, and Invoke then fails.
            var type = typeof(CommanCls).Assembly.GetType("PostingSchedular.PaymentsServices");
            return (FundTranResponse)type.GetMethod(method).Invoke(Activator.CreateInstance(type, true), new object[] { request });
        }

        /// <summary>
        /// Each call gets a new refNo from Unique, so every request built here is a new
        /// transaction. creditIfsc is set only by the NEFT test.
        /// </summary>
        static FundTransferRequest Transfer(string from, string to, string amount, string ifsc = null)
        {
            return new FundTransferRequest { debitAcctNo = Stored(from), creditAcctNo = Stored(to), txnAmount = amount, refNo = Unique("GT"),
                tranRemarks = "gateway test", creditIfsc = ifsc, creditAccName = Stored("Test Payee") };
        }

        /// <summary>
        /// Single fails unless the inquiry returns exactly one account detail, so an unknown number
        /// throws here instead of giving a zero balance.
        /// </summary>
        internal static AccountDetail Account(string number) { return CommanCls.validateDebitAccount(number).Data.AccountDetails.Single(); }

        [Fact]
        public void SignInOtpReachesTheSmsOutbox()
        {
            // Signing in over HTTP is what sends the OTP. Every query value goes through Api.Field
            // and is then escaped.
            var login = Api.Send(HttpMethod.Post, "/api/UserLoginAPi/GetLoginData?username=" + Uri.EscapeDataString(Api.Field(Api.Admin)) + "&usertype=" +
                Uri.EscapeDataString(Api.Field("0")) + "&password=" + Uri.EscapeDataString(Api.Field(Api.AdminPassword)), Api.AdminToken, new StringContent(""));
            Assert.True(login.IsSuccessStatusCode);
            // The OTP that the login stored for user 1, once decrypted, is the text the SMS must
            // carry.
            string otp = new clsEncr().Decrypt((string)UserDb.Scalar("select userotp from usermaster where userid = 1"));
            // The outbox is tab separated; the last line sent to that number is the newest message
            // to it.
            string last = File.ReadAllLines(Path.Combine(Root, "run/gateway/sms-outbox.txt")).Last(l => l.Contains("\t9999999999\t"));
            Assert.EndsWith("\t" + otp + " is your OTP to sign in to GFMS. It is valid for 5 minutes. Do not share it with anyone.", last);
        }

        [Fact]
        public void FundTransferMovesTheAmountAndItsInquiryGivesItsStatus()
        {
            // Balances are taken before the transfer, so the asserts check a change of 125.50 on
            // each side, to two decimal places.
            double pool = Account(Pool).BalanceBook, vendor = Account(Vendor).BalanceBook;
            var request = Transfer(Pool, Vendor, "125.50");
            var posted = Posting("internalFundTransfer", request);
            Assert.Equal("Successful", posted.status);
            Assert.Equal(pool - 125.50, Account(Pool).BalanceBook, 2);
            Assert.Equal(vendor + 125.50, Account(Vendor).BalanceBook, 2);

            // The status check is asked with the same reference as the transfer.
            var status = Posting("internalFundTransferStatusCheck", new FundTransferRequest { TransRef = request.refNo, refNo = request.refNo });
            Assert.Equal("Successful", status.status);
            Assert.Equal("SUCCESSFUL", status.transactionStatus);
            // A reference that was never posted is reported as Failed, not as an error.
            var unknown = Posting("internalFundTransferStatusCheck", new FundTransferRequest { TransRef = Unique("NONE") });
            Assert.Equal("Failed", unknown.status);
            Assert.StartsWith("No transaction with reference NONE", unknown.transactionStatus);
        }

        [Fact]
        public void TransfersAreRefusedForUnknownAccountsShortFundsFrozenAccountsAndRepeatedReferences()
        {
            // An inquiry on an unknown account returns a nonzero error code and an empty account
            // list rather than throwing.
            var inquiry = CommanCls.validateDebitAccount("999999999999");
            Assert.NotEqual("0", inquiry.Data.TransactionStatus.ErrorCode);
            Assert.Empty(inquiry.Data.AccountDetails);

            double pool = Account(Pool).BalanceBook;
            // One more than the available balance, formatted with two decimals, so the debit just
            // fails; with 5000.00 available the request asks for 5001.00.
            double tooMuch = Account(Pool).AvailableBalance + 1;
            // Each refused request is paired with the start of its expected reason. The loop also
            // checks that the status check reports FAILED for each refused reference.
            var cases = new Dictionary<FundTransferRequest, string>
            {
                { Transfer("999999999999", Vendor, "10"), "Debit account 999999999999 does not exist" },
                { Transfer(Pool, "999999999998", "10"), "Credit account 999999999998 does not exist" },
                { Transfer(Pool, Vendor, tooMuch.ToString("0.00")), "Insufficient balance in account " + Pool },
                { Transfer(Frozen, Vendor, "10"), "Debit account " + Frozen + " is frozen" },
            };
            foreach (var c in cases)
            {
                var refused = Posting("internalFundTransfer", c.Key);
                Assert.Equal("Failed", refused.status);
                Assert.StartsWith(c.Value, refused.transactionStatus);
                Assert.Equal("FAILED", Posting("internalFundTransferStatusCheck", new FundTransferRequest { TransRef = c.Key.refNo }).transactionStatus);
            }
            // None of the refused transfers moved the source balance.
            Assert.Equal(pool, Account(Pool).BalanceBook, 2);

            // the same transfer twice is refused; another amount under its reference (a charge's GST) is posted
            var once = Transfer(Pool, Vendor, "1");
            Assert.Equal("Successful", Posting("internalFundTransfer", once).status);
            Assert.StartsWith("Duplicate reference", Posting("internalFundTransfer", once).transactionStatus);
            once.txnAmount = "0.18";
            Assert.Equal("Successful", Posting("internalFundTransfer", once).status);
            Assert.Equal(pool - 1.18, Account(Pool).BalanceBook, 2);
        }

        [Fact]
        public void NeftTransferLeavesTheBankAndItsStatusCheckGivesTheUtr_UnknownIfscIsRefused()
        {
            double pool = Account(Pool).BalanceBook;
            // A NEFT transfer to an account outside the bank comes back Pending, yet the source is
            // debited at once.
            var sent = Posting("neftRtgsFundTransfer", Transfer(Pool, "5550001112", "300", "ABCD0001001"));
            Assert.Equal("Pending", sent.status);
            Assert.Equal(pool - 300, Account(Pool).BalanceBook, 2);

            // The status check uses the TranRefNo that the send returned.
            var status = Posting("neftRtgsTransferStatusCheck", new FundTransferRequest { TransRef = sent.TranRefNo });
            Assert.Equal("Successful", status.status);
            Assert.StartsWith("LMSB", status.UtrRefNo);

            var refused = Posting("neftRtgsFundTransfer", Transfer(Pool, "5550001112", "300", "ZZZZ0009999"));
            Assert.Equal("Failed", refused.status);
            Assert.StartsWith("Invalid IFSC ZZZZ0009999", refused.transactionStatus);
            // The refused transfer leaves the balance at the earlier drop of 300.
            Assert.Equal(pool - 300, Account(Pool).BalanceBook, 2);
        }

        [Fact]
        public void SweepPostingsMoveTheAmountOrComeBackRejected()
        {
            double pool = Account(Pool).BalanceBook;
            // fundTransfer takes plain account numbers and a numeric amount, unlike the encrypted
            // FundTransferRequest. It answers one result per posting, in the same order: P for
            // posted, F for failed with a reason.
            var posted = CommanCls.fundTransfer(new List<object>
            {
                new { debitAcctNo = Pool, creditAcctNo = Vendor, refNo = Unique("SW"), txnAmount = 40.0, transParticular = "LMS1", tranRemarks = "sweep" },
                new { debitAcctNo = Pool, creditAcctNo = "999999999997", refNo = Unique("SW"), txnAmount = 40.0, transParticular = "LMS2", tranRemarks = "sweep" },
            });
            Assert.Equal(new[] { "P", "F" }, posted.Select(p => p.creditStatus));
            Assert.Equal("Credit account 999999999997 does not exist", posted[1].rejectReasonDesc);
            // Only the posted 40 left the pool.
            Assert.Equal(pool - 40, Account(Pool).BalanceBook, 2);
        }

        [Fact]
        public void OdLimitIsSetOnTheAccount_UnknownAccountIsRefused()
        {
            // The limit set here is read back as OdLimit through the account inquiry. An unknown
            // account gets Failed, with its reason in LimitStatus.
            var set = CommanCls.SetODLimit(new ODLimitReq { AccountNumber = Vendor, TxnAmt = "7500", RefNum = Unique("OD") });
            Assert.Equal("Success", set.status);
            Assert.Equal(7500, Account(Vendor).OdLimit);

            var refused = CommanCls.SetODLimit(new ODLimitReq { AccountNumber = "999999999999", TxnAmt = "7500", RefNum = Unique("OD") });
            Assert.Equal("Failed", refused.status);
            Assert.Equal("Account 999999999999 does not exist", refused.LimitStatus);
        }

        [Fact]
        public void IfscInquiryAnswersFromTheDirectory()
        {
            var branch = CommanCls.validateBranch("ABCD0001001").Data.IFSCDirLists.Single();
            Assert.Equal("ABCD Bank", branch.BankName);
            Assert.Equal("Nariman Point", branch.BranchName);
            // validateBranch answers null, not an empty list, for a code it cannot serve.
            Assert.Null(CommanCls.validateBranch("ZZZZ0009999"));
            Assert.Null(CommanCls.validateBranch("PQRS0002002")); // a NEFT-only branch, asked for RTGS
            // ValidateNeftRtgs checks each code against its own transaction type and answers in
            // input order. The same branch is therefore ACTIVE for NEFT and INACTIVE for RTGS.
            var status = CommanCls.ValidateNeftRtgs(new List<object> { new { ifscCode = "PQRS0002002", transactionType = "NEFT" }, new { ifscCode = "PQRS0002002", transactionType = "RTGS" } });
            Assert.Equal(new[] { "ACTIVE", "INACTIVE" }, status.Select(s => s.bankIfscStatus));
        }

        [Fact]
        public void LimitUtilisationComesFromTheAccountsOdLimitAndBalance()
        {
            // The Values endpoint reports the limit of one account, compared here with that
            // account's inquiry.
            var limit = Api.Get("/api/Values?UserID=lms&Password=lms").Single();
            var account = Account("1508104000031976");
            Assert.Equal("1508104000031976", (string)limit["AccountNumber"]);
            Assert.Equal(account.OdLimit, (double)limit["TotalLimit"]);
            // Only an overdrawn balance counts as use: a book balance of -2000 gives 2000, and a
            // positive one gives 0. The available limit is the OD limit less that use, so a limit
            // of 10000 and a balance of -2000 leave 8000.
            Assert.Equal(Math.Max(0, -account.BalanceBook), (double)limit["UtilizedLimit"]);
            Assert.Equal(account.OdLimit - (double)limit["UtilizedLimit"], (double)limit["AvailableLimit"]);
        }

        [Fact]
        public void EncryptionServiceRoundTrips()
        {
            string text = "{\"AccountId\":\"" + Pool + "\"} " + Unique("x");
            // The cipher text must not show the account number in plain.
            string cipher = CommanCls.encrypt(text);
            Assert.DoesNotContain(Pool, cipher);
            // decrypt takes the cipher wrapped in JSON quotes and returns the text with every
            // double quote preceded by a backslash.
            Assert.Equal(text.Replace("\"", "\\\""), CommanCls.decrypt("\"" + cipher + "\""));
        }

        [Fact]
        public void SftpUploadLandsTheFile()
        {
            // A unique file name in the temp directory, so the upload cannot be mistaken for a
            // file left by an earlier run.
            string name = Unique("BulkTtum") + ".ttum", local = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(local, "<ArrayOfBulkUploadTtum />");
            // Host, user, password and remote path come from the application settings.
            var s = System.Configuration.ConfigurationManager.AppSettings;
            CommanCls.sftp(s["BulkTtumFtpServerHost"], s["BulkTtumFtpServerUname"], s["BulkTtumFtpServerPass"], local, s["BulkTtumFtpPath"]);
            // The file appears under run/sftp/upload with the same content.
            Assert.Equal("<ArrayOfBulkUploadTtum />", File.ReadAllText(Path.Combine(Root, "run/sftp/upload", name)));
            // Only the local copy is deleted; the uploaded one stays.
            File.Delete(local);
        }
    }
}
