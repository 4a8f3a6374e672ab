/*
 * Drives the payment-file flow of the PaymentsApi end to end, through HTTP calls and rows written
 * straight to the database. Files are built in one of two ways: inserted as import rows and
 * checked with ImportOracBAL.CallUploadSp, or built as real .xlsx sheets and sent through PostFile
 * and GetAndInsertImportFileData. The file tests first save the two-stage workflow of module 24
 * and make approved payees. They then read results back through the file listing, the file's
 * payments, the transaction queue and the folders under App_Data. Run and the shared static serial
 * keep names, account numbers and file names unique across runs and calls.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using LMSBankApi.DAL;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using Newtonsoft.Json.Linq;
using Oracle.ManagedDataAccess.Client;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>
    /// api/PaymentsApi payment files: the rows of an upload checked into payments of the file (the
    /// upload step validateUploadPayments), the file listed and viewed, one payment taken out, the file
    /// approved through the workflow of module "Upload Payments" and its payments put on the queue.
    /// </summary>
    public class PaymentFileTests
    {
        const string Pay = "/api/PaymentsApi/";
        static readonly clsEncr Enc = new clsEncr();
        /// <summary>
        /// Substring(8) drops the first eight digits of the tick count and leaves the fast-changing
        /// rest. For example, ticks 638712345678901234 give 5678901234, so names made in this run
        /// differ from those of earlier runs.
        /// </summary>
        static readonly string Run = DateTime.Now.Ticks.ToString().Substring(8);
        /// <summary>
        /// Incremented by Payee, File and Upload, so no two calls in one run share an account
        /// number or a file name.
        /// </summary>
        static int serial;
        /// <summary>
        /// Passes the plain value through Api.Field, then percent-escapes the result for a query
        /// string.
        /// </summary>
        static string E(string plain) { return Uri.EscapeDataString(Api.Field(plain)); }

        /// <summary>
        /// Upload Payments (module 24): a maker's stage that the administrator does not hold (so his
        /// GetAndInsertImportFileData lists the files and uploads none) and a checker's stage for him.
        /// </summary>
        static void Workflow(bool adminUploads = false)
        {
            string maker = "File Maker " + Run;
            // The maker role is named per run and created only when rolemaster lacks it, so later
            // calls in the same run reuse it.
            if (UserDb.Scalar("select 1 from rolemaster where rolename = :p0", maker) == null)
                Api.Post("/api/RoleMasterApi/CreateRole", new { roleID = "0", roleName = maker, isActive = "1", userId = 1 });
            // Stage numbers come from the index: 1 for the maker and 2 for the checker. With
            // adminUploads the first stage goes to Administrator as well, so the administrator
            // holds both stages. The reply must start with the saved message, or the test stops
            // here.
            Assert.StartsWith("Workflow configuration saved", (string)Api.Post("/api/WorkFlowConfigApi/SendWorkflowConfig", new[] { "File Maker", "File Checker" }.Select((name, i) => new
            {
                workFlowModuleId = 24, workFlowRoleId = 0, workFlowStageName = name, workFlowStageNumber = i + 1,
                approveButtonName = "Approve", rejectButtonName = "Reject", stageNumberAfterRejection = 0,
                workflowParamaters = new[] { i == 0 && !adminUploads ? maker : "Administrator" }, enLoginUserId = Api.Field("1"), customerId = 0
            }).ToArray()));
        }

        /// <summary>An approved payee (PayeeMasterApi's own save and approval); answers its account number.</summary>
        static string Payee(string name)
        {
            // Run is already ten digits, so PadLeft changes nothing in practice. With Run
            // 5678901234 and serial reaching 3, the account is 856789012343.
            string account = "8" + Run.PadLeft(10, '0') + ++serial;
            var saved = Api.Post("/api/PayeeMasterApi/AddEditPayee", new
            {
                PayeeId = 0, PayeeTitle = "Mr", PayeeName = name, PayeeType = "Vendor", MobileNumber = "9876543210", EmailId = "payee@example.org",
                Address = "Main Road 1", BankName = "ABCD Bank", AccountNumber = account, IFSCCode = "ABCD0001001", AadharNumber = "123412341234",
                PAN = "ABCDE1234F", TAN = "", GSTIN = "", PayeeStatus = "1", ReviewStatus = 1, userId = Api.Field("1"), JobCardNumber = "JC" + Run + serial,
                WardId = "3", Status = 0, OtherPayeeType = "Vendor", FatherName = "Father", AccountType = "Single"
            });
            // Authorizing with ReviewStatus 1 and Status 2 makes the saved payee an approved one.
            // The check reports "is not a payee" for an account that no payee holds.
            Api.Get("/api/PayeeMasterApi/BulkAuthorize?UserId=" + E("1") + "&payeeId=" + E(((int)saved["PayeeId"]).ToString()) + "&ReviewStatus=" + E("1") + "&Status=" + E("2"));
            return account;
        }

        /// <summary>
        /// A payment file as GetAndInsertImportFileData leaves it before its check: the import (paid from
        /// a debit account of the gateway's pool) and its spreadsheet rows, the account column encrypted.
        /// </summary>
        static int File(params string[][] rows)
        {
            // Each file gets a new debit account row, so files never share an account id.
            int debit = Debit();
            string file = "Payments_" + Run + ++serial + ".xlsx";
            // The import is recorded with a current balance of 100000, and the generated importid
            // is read back through returning.
            int id = Convert.ToInt32(UserDb.Scalar("insert into importdetails (filename, originalfilename, mastername, importedby, accountid, currentbalance) " +
                                                   "values (:p0, :p1, 'Upload Payments', 1, :p2, 100000) returning importid", file, file, debit));
            foreach (var r in rows)
                UserDb.Scalar("insert into tblvalidatepayments (fileid, payeename, payeeaccountnumber, ifsccode, amount, invoicenumber, comments, status) " +
                              "values (:p0, :p1, :p2, 'ABCD0001001', :p3, :p4, 'File payment', 0) returning id", id, r[0], Enc.Encrypt(r[1]), r[2], r[3]);
            return id;
        }

        /// <summary>A debit account of the gateway's pool for the active customer.</summary>
        static int Debit()
        {
            // Every call inserts another row with the same encrypted number, so callers work with
            // the returned account id rather than the number.
            return Convert.ToInt32(UserDb.Scalar(
                "insert into accountmaster (accountname, accountnumber, accounttype, customerid, branchid, bankname, accountstatus, reviewstatus) " +
                "values (:p0, :p1, 'Current', :p2, 2, 'LMS Bank', 1, 1) returning accountid", Enc.Encrypt("Scheme Pool Account"),
                Enc.Encrypt("100000000003"), VendorData.ActiveCustomer().Item1));
        }

        /// <summary>The upload step (ImportOracBAL.CallUploadSp "Payments"): answers the failed rows.</summary>
        static DataTable Check(int importId)
        {
            using (var conn = new OracleConnection(ClsOracleDataBase.getConnectionString()))
            {
                conn.Open();
                var tran = conn.BeginTransaction();
                // The check runs in its own transaction and commits it, so the API calls that
                // follow on other connections see its results. The returned table holds only the
                // failed rows.
                DataTable failed = new ImportOracBAL().CallUploadSp("Payments", "1", importId.ToString(), "error_" + importId + ".txt", conn, tran, 0, 0);
                tran.Commit();
                return failed;
            }
        }

        static JToken Files(int importId)
        {
            // The file name is not one that File stores, so the call serves only to list the
            // import files. The listing is answered in tuple1.
            string url = Pay + "GetAndInsertImportFileData?userId=" + E("1") + "&fileName=" + E("Payments_" + Run + ".xlsx") + "&pageNo=1&accountId=" + E("0") + "&schemeId=" + E("0") +
                         "&subSchemeId=" + E("0") + "&payeeType=" + E("0") + "&schemeLimit=" + E("0") + "&workOrderId=" + E("0") + "&ulbid=0&childId=0" +
                         "&workOrderLimit=" + E("0") + "&SHGReserve=" + E("0") + "&isSHGapplicable=" + E("0") + "&currentBalance=" + E("0");
            // SingleOrDefault gives null when the import is not listed and throws if it is listed
            // twice.
            return Api.Post(url, new { })["tuple1"].SingleOrDefault(f => (int)f["ImportId"] == importId);
        }

        static JToken Payments(int importId)
        {
            return Api.Post(Pay + "GetTemplateFilePaymentData?userId=" + E("1") + "&importid=" + importId + "&pageNo=1", new { });
        }

        static void Decide(int importId, string approveReject)
        {
            // approveReject is "A" or "R". The remark travels URL-encoded and is read back from
            // importdetails as "Not due".
            Api.Post(Pay + "ApproveRejectFile?userId=" + E("1") + "&iid=" + importId + "&approveReject=" + approveReject +
                     "&ulbId=0&childId=0&RejectionRemarks=Not%20due", new { });
        }

        static object Queued(int pid)
        {
            // The queue keys payments by tracking id as text. The result is null when the payment
            // was never queued.
            return UserDb.Scalar("select txnamount from transactionqueue where modulename = 'payments' and transparticular = :p0", pid.ToString());
        }

        [Fact]
        public void PaymentFile_IsCheckedListedApprovedAndItsPaymentsQueued_ButOneTakenOut()
        {
            Workflow();
            string first = "File Payee A " + Run, second = "File Payee B " + Run;
            // Two rows with amounts 120.50 and 80, the second without an invoice. Payee approves
            // each payee and supplies its account number.
            int importId = File(new[] { first, Payee(first), "120.50", "FI" + Run }, new[] { second, Payee(second), "80", "" });
            Assert.Equal(0, Check(importId).Rows.Count);

            var listed = Files(importId);
            Assert.Equal("Pending Approval", (string)listed["Status"]);
            // 120.50 + 80 = 200.50, the sum of both rows.
            Assert.Equal(200.50m, (decimal)listed["TotalAmount"]);
            Assert.Equal(1, (int)listed["canApproveRecord"]);  // the administrator holds the checker's stage

            var viewed = Payments(importId);
            Assert.Equal(2, (int)viewed["totalRecords"]);
            Assert.Equal(new[] { first, second }, viewed["Tuple1"].Select(p => (string)p["CREDITACHNAME"]));
            // The first payment is kept, and the second is taken out before the file is decided.
            int kept = (int)viewed["Tuple1"][0]["PaymentsTrackingId"], out_ = (int)viewed["Tuple1"][1]["PaymentsTrackingId"];

            Api.Post(Pay + "RejectPaymentRecordSingle?pid=" + out_, new { });
            Assert.Equal("Rejected", (string)Payments(importId)["Tuple1"][1]["Status"]);

            Decide(importId, "A");  // the checker's stage is the last one
            Assert.Equal("Approved", (string)UserDb.Scalar("select status from paymentstracking where paymentstrackingid = :p0", kept));
            Assert.Equal(120.50m, Convert.ToDecimal(Queued(kept)));
            // The taken-out payment stays off the queue even though its file was approved.
            Assert.Null(Queued(out_));
            Assert.Equal("Executed", (string)Files(importId)["Status"]);
        }

        [Fact]
        public void PaymentFile_WithBadRowsMakesNoPayments_AndARejectedFileIsNotQueued()
        {
            Workflow();
            string name = "File Payee C " + Run, account = Payee(name);
            // Row one has amount 0. Row two has no name and an account that no payee holds. Both
            // rows therefore fail.
            int bad = File(new[] { name, account, "0", "" }, new[] { "", "9" + Run + "99", "15", "" });
            var failed = Check(bad);
            // srno follows the file's row order. One failed row can carry several messages, as row
            // two's name and payee errors show.
            Assert.Equal(new[] { "1", "2" }, failed.Rows.Cast<DataRow>().Select(r => r["srno"].ToString()));
            Assert.Contains("Amount must be", failed.Rows[0]["errormessage"].ToString());
            Assert.Contains("Payee Name is required", failed.Rows[1]["errormessage"].ToString());
            Assert.Contains("is not a payee", failed.Rows[1]["errormessage"].ToString());
            // A file with any failed row is listed as Failed and makes no payments.
            Assert.Equal("Failed", (string)Files(bad)["Status"]);
            Assert.Equal(0, (int)Payments(bad)["totalRecords"]);

            // A valid one-row file of the same payee is checked clean and then rejected as a
            // whole.
            int rejected = File(new[] { name, account, "30", "" });
            Assert.Equal(0, Check(rejected).Rows.Count);
            int pid = (int)Payments(rejected)["Tuple1"][0]["PaymentsTrackingId"];
            Decide(rejected, "R");
            Assert.Equal("Rejected", (string)Payments(rejected)["Tuple1"][0]["Status"]);
            Assert.Null(Queued(pid));
            // Rejecting the file rejects its payment, queues nothing and stores the remark that
            // Decide sent.
            Assert.Equal("Not due", (string)UserDb.Scalar("select rejectionremark from importdetails where importid = :p0", rejected));
        }
        [Fact]
        public void PaymentsFromService_AreMadeWhenEveryRowIsValid_AndNotOnAnUnknownColumnOrAccount()
        {
            var customer = VendorData.ActiveCustomer();
            // The service names its debit account by number, so a debit account with a number
            // unique to this run is inserted for the active customer.
            string debit = "66" + Run + "1", credit = "67" + Run + "2";
            UserDb.Scalar("insert into accountmaster (accountname, accountnumber, accounttype, customerid, branchid, bankname, accountstatus, reviewstatus) " +
                          "values (:p0, :p1, 'Current', :p2, 2, 'LMS Bank', 1, 1) returning accountid", Enc.Encrypt("Service Pool"), Enc.Encrypt(debit), customer.Item1);
            // send posts one NEFT row with the given header list and debit number. The comment
            // tags the payment so that made can find it.
            Func<string, string, string, object> send = (columns, debitNumber, comment) => Api.Post(Pay + "UploadPaymentsFromService?headerColumns=" +
                Uri.EscapeDataString(columns) + "&UserId=1&FileName=payments.xlsx&importId=0", new[] { new
                {
                    StructureTypeName = "NEFT", CustomerName = customer.Item2, DebitAccountNumber = debitNumber, CreditAccountNumber = credit,
                    Amount = "55.25", Comments = comment, CreditAccountIFSC = "ABCD0001001", CreditAccountHolderName = "Service Payee",
                    CreditAccountHolderCode = "SP1", CreditAccountHolderAddress = "Camp, Pune", CreditAccountHolderEmailId = "sp@example.org"
                } });
            // The lookup compares the encrypted credit number and holder name in SQL, so it relies
            // on Encrypt giving the same text for the same input. Null means no payment was made.
            Func<string, object> made = comment => UserDb.Scalar("select amount from paymentstracking where comments = :p0 and customerid = :p1 " +
                "and creditaccountnumber = :p2 and addhoqcrditacname = :p3", comment, customer.Item1, Enc.Encrypt(credit), Enc.Encrypt("Service Payee"));
            const string Columns = "StructureType,CustomerName,DebitAccountNumber,CreditAccountNumber,Amount,Comments,CreditAccountIFSC," +
                                   "CreditAccountHolderName,CreditAccountHolderCode,CreditAccountHolderAddress,CreditAccountHolderEmailId";

            send(Columns, debit, "Service " + Run);
            Assert.Equal(55.25m, Convert.ToDecimal(made("Service " + Run)));
            // with no credit account of its own, the payment is listed with CreditAccountId 0
            var listed = Api.Post(Pay + "GetPayments", new { userId = Api.Field("1"), Action = "get", CustomerId = Api.Field(customer.Item1.ToString()), PageNo = 1, PageSize = 50 });
            Assert.Equal(0, (int)listed["payments"].Single(p => (string)p["Comments"] == "Service " + Run)["CreditAccountId"]);
            // An extra header column, Bogus, makes the service make no payment.
            send(Columns + ",Bogus", debit, "Bogus column " + Run);
            Assert.Null(made("Bogus column " + Run));
            // Prefixing 1 gives a debit number that no account holds.
            send(Columns, "1" + debit, "Unknown debit " + Run);
            Assert.Null(made("Unknown debit " + Run));
        }

        /// <summary>
        /// Four directories above the test build output. The API's App_Data and ImportFiles folders
        /// are looked up under it.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        static readonly string[] Header = { "Payee Name", "Payee Account Number", "IFSC Code", "Amount", "Invoice Number", "Comments", "TDS" };

        /// <summary>An .xlsx of one sheet (the header row, then the rows), as ExcelDataReader reads it.</summary>
        internal static byte[] Xlsx(params string[][] rows)
        {
            // The using block does not dispose the stream, so its bytes can still be read after
            // the document is closed.
            var stream = new MemoryStream();
            using (var doc = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Create(stream, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
            {
                var book = doc.AddWorkbookPart();
                book.Workbook = new DocumentFormat.OpenXml.Spreadsheet.Workbook();
                var sheetPart = book.AddNewPart<DocumentFormat.OpenXml.Packaging.WorksheetPart>();
                var data = new DocumentFormat.OpenXml.Spreadsheet.SheetData();
                // Cells are inline strings without cell references, so no shared-string table is
                // needed and cells take their columns from their order in the row.
                foreach (var row in rows)
                    data.AppendChild(new DocumentFormat.OpenXml.Spreadsheet.Row(row.Select(v => new DocumentFormat.OpenXml.Spreadsheet.Cell
                    {
                        DataType = DocumentFormat.OpenXml.Spreadsheet.CellValues.InlineString,
                        InlineString = new DocumentFormat.OpenXml.Spreadsheet.InlineString(new DocumentFormat.OpenXml.Spreadsheet.Text(v))
                    })));
                sheetPart.Worksheet = new DocumentFormat.OpenXml.Spreadsheet.Worksheet(data);
                book.Workbook.AppendChild(new DocumentFormat.OpenXml.Spreadsheet.Sheets(new DocumentFormat.OpenXml.Spreadsheet.Sheet
                {
                    Id = book.GetIdOfPart(sheetPart), SheetId = 1, Name = "Sheet1"
                }));
            }
            // Read only after the using block, because the package is written into the stream when
            // the document is disposed; an earlier ToArray would return an incomplete file.
            return stream.ToArray();
        }

        /// <summary>PostFile, then GetAndInsertImportFileData of the stored file: answers the stored name and the answer.</summary>
        static Tuple<string, JToken> Upload(byte[] content, string schemeLimit = "1000")
        {
            PaymentTests.AllDayBusinessDay();  // PostFile refuses files outside the business day
            var form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(content), "file", "Payments_" + Run + ++serial + ".xlsx");
            // The reply body is a JSON string, so parsing it and calling ToString yields the
            // stored file name without quotes.
            string stored = JToken.Parse(Api.Send(HttpMethod.Post, Pay + "PostFile", Api.AdminToken, form).Content.ReadAsStringAsync().Result).ToString();
            // A new debit account, the given scheme limit and a current balance of 1000 go with
            // the request; the other limits are zero.
            string url = Pay + "GetAndInsertImportFileData?userId=" + E("1") + "&fileName=" + E(stored) + "&pageNo=1&accountId=" + E(Debit().ToString()) +
                         "&schemeId=" + E("0") + "&subSchemeId=" + E("0") + "&payeeType=" + E("0") + "&schemeLimit=" + E(schemeLimit) + "&workOrderId=" + E("0") +
                         "&ulbid=0&childId=0&workOrderLimit=" + E("0") + "&SHGReserve=" + E("0") + "&isSHGapplicable=" + E("0") + "&currentBalance=" + E("1000");
            return Tuple.Create(stored, Api.Post(url, new { }));
        }

        /// <summary>The uploaded file's status in the upload's own list of files.</summary>
        static string Status(Tuple<string, JToken> up)
        {
            // Single throws if the uploaded file is missing from tuple1 or appears twice, so a
            // lost upload fails here.
            return (string)up.Item2["tuple1"].Single(f => (int)f["ImportId"] == (int)up.Item2["importId"])["Status"];
        }

        [Fact]
        public void PaymentFileUpload_ReadsTheSheetIntoPaymentsOfTheFile_AndArchivesIt()
        {
            // The administrator also holds the maker's stage here, so GetAndInsertImportFileData
            // imports the stored file.
            Workflow(adminUploads: true);
            string first = "Sheet Payee A " + Run, second = "Sheet Payee B " + Run;
            // The second row leaves IFSC code, invoice and comments empty and is still imported.
            var up = Upload(Xlsx(Header, new[] { first, Payee(first), "ABCD0001001", "75.25", "SI" + Run, "Sheet payment", "" },
                                         new[] { second, Payee(second), "", "24.75", "", "", "" }));
            int importId = (int)up.Item2["importId"];
            Assert.True(importId > 0);
            Assert.True((bool)up.Item2["errorImportRecords"]);  // the code's name for "no row failed"
            Assert.Equal("Pending Approval", Status(up));

            var viewed = Payments(importId);
            Assert.Equal(new[] { first, second }, viewed["Tuple1"].Select(p => (string)p["CREDITACHNAME"]));
            Assert.Equal(new[] { 75.25m, 24.75m }, viewed["Tuple1"].Select(p => (decimal)p["Amount"]));
            Assert.Equal("SI" + Run, (string)viewed["Tuple1"][0]["InvoiceId"]);
            // After import, the sheet is moved from ImportFiles to App_Data/files/archived under
            // its stored name.
            Assert.True(System.IO.File.Exists(Path.Combine(Root, "App_Data/files/archived", up.Item1)));
            Assert.False(System.IO.File.Exists(Path.Combine(Root, "ImportFiles", up.Item1)));
        }

        [Fact]
        public void PaymentFileUpload_BadRowsGoToTheErrorFile_ATotalOverTheSchemeLimitFailsAll_AndANonSheetFails()
        {
            Workflow(adminUploads: true);
            string name = "Sheet Payee C " + Run, account = Payee(name);
            // Row one (amount 10) is valid and row two (amount 0) is not; the one bad row fails
            // the whole file.
            var bad = Upload(Xlsx(Header, new[] { name, account, "", "10", "", "", "" }, new[] { name, account, "", "0", "", "", "" }));
            int badId = (int)bad.Item2["importId"];
            Assert.False((bool)bad.Item2["errorImportRecords"]);
            Assert.Equal("Failed", Status(bad));
            Assert.Equal(0, (int)Payments(badId)["totalRecords"]);
            // The error file is named stored name, underscore, import id, ".txt". It starts with
            // the sheet row number (2 for the second data row) followed by the message.
            Assert.StartsWith("2:Amount must be", System.IO.File.ReadAllText(Path.Combine(Root, "App_Data/files/error", bad.Item1 + "_" + badId + ".txt")));

            // Each row alone is within the limit of 1000, but 600 + 500 = 1100 exceeds it, so
            // every row fails.
            var over = Upload(Xlsx(Header, new[] { name, account, "", "600", "", "", "" }, new[] { name, account, "", "500", "", "", "" }), "1000");
            Assert.Equal("Failed", Status(over));
            // string_agg joins the messages of all rows of the file, so a match in any row passes.
            Assert.Contains("exceeds the scheme limit", UserDb.Scalar("select string_agg(errormessage, ',') from tblvalidatepayments where fileid = :p0",
                                                                     (int)over.Item2["importId"]).ToString());

            // A header with the unknown column Bogus fails the file, and the stored file is moved
            // to App_Data/files/error.
            var unknown = Upload(Xlsx(new[] { "Payee Name", "Payee Account Number", "Amount", "Bogus" }, new[] { name, account, "10", "x" }));
            Assert.Equal("Failed", Status(unknown));
            Assert.True(System.IO.File.Exists(Path.Combine(Root, "App_Data/files/error", unknown.Item1)));

            // PostFile still stores bytes that are not a spreadsheet; the import then fails and
            // the file lands in the error folder.
            var broken = Upload(System.Text.Encoding.UTF8.GetBytes("not a sheet"));
            Assert.Equal("Failed", Status(broken));
            Assert.True(System.IO.File.Exists(Path.Combine(Root, "App_Data/files/error", broken.Item1)));
        }

        [Fact]
        public void PaymentTemplateFileColumns_AreTheTemplateSheetsHeader()
        {
            // A template holding only the header row, named per run.
            string template = "paymenttemplate_" + Run + ".xlsx", path = Path.Combine(Root, "App_Data/templates", template);
            System.IO.File.WriteAllBytes(path, Xlsx(Header));
            try
            {
                // The columns are expected in sheet order. The finally block deletes the template
                // even when the assertion fails.
                Assert.Equal(Header, Api.Post(Pay + "GetTemplateFileColumns?tfn=" + template, new { }).Select(c => (string)c));
            }
            finally { System.IO.File.Delete(path); }
        }
    }
}
