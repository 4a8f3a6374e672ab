/*
 * Exercises the cashbook import endpoints over HTTP and checks their results both in the API
 * answers and by querying the database directly. Account seeds a bank-owned account straight into
 * accountmaster. File uploads a header-only CSV and looks up the import id that the server
 * registered for the stored name. Upload then sends the actual rows against that name and id, so
 * File must run before Upload. The Run suffix and the serial counter keep account numbers and
 * transaction ids distinct between runs and between calls.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using LMSBankApi.DAL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>
    /// api/PaymentCashbookApi's cashbook file: the page posts the file (PostFile), registers the
    /// import (GetAndInsertImportFileData) and sends the rows it read from the file
    /// (UploadHolidayFromService), which become executed entries of their parent account's cashbook.
    /// </summary>
    public class CashbookTests
    {
        const string Cb = "/api/PaymentCashbookApi/";
        const string Columns = "ParentAccount,Head,TransactionParticular,TransactionID,Date,Mode,Type,Remarks,Amount";
        static readonly clsEncr Enc = new clsEncr();
        /// <summary>
        /// Drops the first six characters of the tick count, so an 18-digit tick string leaves 12
        /// digits; the value is shared by every test in the class for the whole run.
        /// </summary>
        static readonly string Run = DateTime.Now.Ticks.ToString().Substring(6);
        /// <summary>
        /// Pre-incremented in each use, so the first account of a run ends in 1 and the next in 2.
        /// </summary>
        static int serial;

        /// <summary>An active account of the bank's (no customer), by its plain number.</summary>
        static Tuple<int, string> Account()
        {
            // With Run "123456789012" and serial 1 this gives "771234567890121"; the rows later
            // name the account by this plain number.
            string number = "77" + Run + ++serial;
            // No customerid is set, and accountstatus and reviewstatus are both 1; the name and
            // number are passed through Enc.Encrypt before insertion, while the id comes back from
            // the returning clause.
            int id = Convert.ToInt32(UserDb.Scalar(
                "insert into accountmaster (accountname, accountnumber, accounttype, branchid, bankname, accountstatus, reviewstatus) " +
                "values (:p0, :p1, 'Current', 2, 'LMS Bank', 1, 1) returning accountid", Enc.Encrypt("Cashbook " + Run), Enc.Encrypt(number)));
            return Tuple.Create(id, number);
        }

        /// <summary>
        /// Defaults describe a valid debit of 1500 dated in DD-MM-YYYY; tests override one argument
        /// to make a row fail a single check.
        /// </summary>
        static object Row(string account, string id, string type = "Dr", string amount = "1500", string date = "05-12-2026")
        {
            return new
            {
                ParentAccount = account, ParentAccountType = "Current", Head = "100000000002", TransactionParticular = "Office rent",
                TransactionID = id, Date = date, Mode = "NEFT", Type = type, Remarks = "Rent of December", Amount = amount
            };
        }

        /// <summary>Posts a file made here and registers its import; gives the stored name and the import id.</summary>
        static Tuple<string, int> File()
        {
            var form = new MultipartFormDataContent();
            // The file carries only the header line, because the rows reach the server through
            // Upload; the file only supplies a stored name.
            form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes(Columns + "\n")), "file", "cashbook" + Run + ".csv");
            // The response body is parsed as a JSON token, and its string form is the name under
            // which the server stored the file.
            string name = JToken.Parse(Api.Send(HttpMethod.Post, Cb + "PostFile", Api.AdminToken, form).Content.ReadAsStringAsync().Result).ToString();
            var imports = Api.Get(Cb + "GetAndInsertImportFileData?userId=" + Uri.EscapeDataString(Api.Field("1")) + "&fileName=" + Uri.EscapeDataString(Api.Field(name)));
            // First throws if no import is listed under the stored name, which fails the calling
            // test early.
            return Tuple.Create(name, (int)imports.First(i => (string)i["FileName"] == name)["ImportId"]);
        }

        static string Upload(Tuple<string, int> file, string columns, params object[] rows)
        {
            // headerColumns is sent as the raw comma list, which lets a test leave a column out;
            // the answer is a colour-prefixed status message.
            var answer = Api.Post(Cb + "UploadHolidayFromService?headerColumns=" + columns + "&UserId=1&FileName=" + Uri.EscapeDataString(file.Item1) + "&importId=" + file.Item2, rows);
            return (string)answer;
        }

        [Fact]
        public void CashbookFile_IsUploadedAndItsRowsListedInTheAccountsCashbook()
        {
            var account = Account();
            var file = File();
            // The second row's Type "Credit" is expected back as "Cr" at the DRCR check below.
            Assert.StartsWith("Green,<br/> Records 2/2 imported", Upload(file, Columns, Row(account.Item2, "TX1" + Run), Row(account.Item2, "TX2" + Run, "Credit", "250")));
            Assert.Equal("Processed", (string)UserDb.Scalar("select status from importdetails where importid = :p0", file.Item2));

            var listed = Api.Post(Cb + "GetCashbook", new { userId = Api.Field("1"), Action = "get", DebitAccountId = account.Item1, PageNo = 1, PageSize = 10 });
            Assert.Equal(2, (int)listed["TotalNoOfRecords"]);
            // Ordering by tracking id restores insert order, so the Dr row of 1500 comes before
            // the Cr row of 250.
            var rows = listed["cashbooks"].OrderBy(r => (int)r["CashbookTrackingId"]).ToArray();
            Assert.Equal(new[] { "Dr", "Cr" }, rows.Select(r => (string)r["DRCR"]));
            Assert.Equal(new[] { 1500.0, 250.0 }, rows.Select(r => (double)r["Amount"]));
            Assert.All(rows, r => Assert.Equal("05-12-2026", (string)r["EXECUTIONDATE"]));
            Assert.All(rows, r => Assert.Equal(1, (int)r["isExecuted"]));
        }

        [Fact]
        public void CashbookFile_WithAMissingColumnOrABadRow_ImportsNothing()
        {
            var account = Account();
            var file = File();
            // Dropping Amount from the header is rejected before any row is read; the same file
            // and import are reused for the next upload.
            Assert.StartsWith("Red,<br/> 0 Column Amount, does not belong to the table", Upload(file, Columns.Replace(",Amount", ""), Row(account.Item2, "TX1" + Run)));

            // Only the second row has an ISO date, yet the expected count is 0/2, so one bad row
            // rejects the whole batch.
            string answer = Upload(file, Columns, Row(account.Item2, "TX1" + Run), Row(account.Item2, "TX2" + Run, date: "2026-12-05"));
            Assert.StartsWith("Red,<br/> Records 0/2 imported", answer);
            Assert.Contains("3 Date provided is not in the DD-MM-YYYY Format.", answer);
            // The failure detail names a text file built from the stored name and the import id.
            Assert.EndsWith(file.Item1 + "_" + file.Item2 + ".txt", (string)UserDb.Scalar("select failuredetail from importdetails where importid = :p0", file.Item2));
            Assert.Null(UserDb.Scalar("select 1 from cashbooktracking where debitaccountid = :p0", account.Item1));
        }

        [Fact]
        public void CashbookUpload_SkipsUnknownAccounts_BadAmountsAndTypes_AndRepeatedTransactions()
        {
            var account = Account();
            string unknown = "79" + Run + ++serial;
            // Only the first row is valid: the others use an unknown account, a non-numeric or
            // zero amount, an unknown type, or repeat TX1.
            string answer = Upload(File(), Columns,
                Row(account.Item2, "TX1" + Run), Row(unknown, "TX2" + Run), Row(account.Item2, "TX3" + Run, amount: "abc"),
                Row(account.Item2, "TX4" + Run, amount: "0"), Row(account.Item2, "TX5" + Run, type: "Transfer"), Row(account.Item2, "TX1" + Run, "Cr"));
            Assert.StartsWith("Orange,<br/> Records 1/6 imported", answer);
            Assert.Equal("TX1" + Run, (string)UserDb.Scalar("select string_agg(transactionid, ',') from cashbooktracking where debitaccountid = :p0", account.Item1));

            // TX1 is already in the cashbook, so a fresh file containing only that row imports
            // nothing.
            Assert.StartsWith("Red,<br/> Records 0/1 imported", Upload(File(), Columns, Row(account.Item2, "TX1" + Run)));
        }

        [Fact]
        public void PpaFile_IsStoredUnderANewName_AndValiDateIfscKnowsTheBanksCodes()
        {
            var form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes("BatchId\nPPA1\n")), "file", "ppa" + Run + ".csv");
            string name = JToken.Parse(Api.Send(HttpMethod.Post, "/api/PPAVerification/PostFile", Api.AdminToken, form).Content.ReadAsStringAsync().Result).ToString();
            // The stored name keeps the upload's base name and adds a 36-character hex-and-dash
            // segment and a 2-2-4 digit date before ".csv".
            Assert.Matches("^ppa" + Run + "_[0-9a-f-]{36}_[0-9]{2}-[0-9]{2}-[0-9]{4}\\.csv$", name);

            Assert.Equal(1, (int)Api.Post(Cb + "valiDateIFSC?IFSC=LMSB0000001", null));
            Assert.Equal(0, (int)Api.Post(Cb + "valiDateIFSC?IFSC=ZZZZ0999999", null));
        }
    }
}
