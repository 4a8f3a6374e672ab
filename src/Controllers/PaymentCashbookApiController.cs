/*
 * Exposes an authorized Web API controller for cashbook work: saving uploaded spreadsheets,
 * recording imports, validating rows and loading them in bulk through an Oracle procedure,
 * checking an IFSC code, listing accounts, and calling the cashbook tracking procedure that
 * returns a page of entries. The bulk path starts in UploadHolidayFromService, which checks the
 * header names and then calls GetXml. GetXml validates each row, collects error text, and emits
 * XML only for rows that pass, counting them in the rowCount field; the database load runs only
 * when that count equals the number of rows sent. Errors are logged through CommanCls.logerrors;
 * PostFile returns an empty string and the other actions rethrow. In GetAcccountList and
 * getCashbook the user id arrives encrypted with clsEncr and is decrypted before binding, and
 * account numbers are encrypted before they are returned.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Web.Http;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// Every action sits under api/PaymentCashbookApi, and the Authorize attribute requires an
    /// authenticated caller for all of them.
    /// </summary>
    [RoutePrefix("api/PaymentCashbookApi")]
    [Authorize]
    public class PaymentCashbookApiController : ApiController
    {
        PaymentChargesBAL _paymentChargeService = null;
        PaymentChargeOracBal _swwpChange = null;
        /// <summary>
        /// Shared by GetAcccountList for decrypting the incoming user id and encrypting outgoing
        /// account fields; getCashbook declares its own local instance instead.
        /// </summary>
        clsEncr clsEncr = new clsEncr();

        /// <summary>
        /// Running count of rows GetXml has accepted and written as XML; UploadHolidayFromService
        /// compares it with the number of rows received to decide whether to call the upload
        /// procedure.
        /// </summary>
        int rowCount = 0;

        /// <summary>
        /// Saves each posted spreadsheet under ImportFiles with a unique name and returns that
        /// name, which later calls use as the import's file name.
        /// </summary>
        [HttpPost]
        [Route("PostFile")]
        public string PostFile()
        {
            try
            {
                // Resolves the ImportFiles folder under the application root; the folder is
                // created here so that SaveAs below has a directory to write into.
                string dirpath = HttpContext.Current.Server.MapPath("~/ImportFiles/");
                if (File.Exists(dirpath) == false)
                {
                    Directory.CreateDirectory(dirpath);
                }
                // Stays null when the request has no files or when every posted file is skipped as
                // a non-spreadsheet, so callers can receive null rather than a name.
                string uploadedfileName = null;
                var httpRequest = HttpContext.Current.Request;
                if (httpRequest.Files.Count > 0)
                {
                    var docfiles = new List<string>();
                    // Iterating HttpFileCollection yields form field keys, which is why each
                    // posted file is looked up by key on the next line.
                    foreach (string file in httpRequest.Files)
                    {
                        var postedFile = httpRequest.Files[file];
                        string originalFileName = Path.GetFileNameWithoutExtension(postedFile.FileName);
                        string fileExtension = Path.GetExtension(postedFile.FileName);
                        // Files whose extension CommanCls.IsSpreadsheet rejects are skipped
                        // silently and produce no error for the caller.
                        if (!CommanCls.IsSpreadsheet(fileExtension))
                        {
                            continue;
                        }
                        // Combines the original base name, a new GUID and the current day so names
                        // cannot collide; for example ledger.xlsx becomes
                        // ledger_<guid>_dd-MM-yyyy.xlsx with the day filled in.
                        string uniqueFileName = originalFileName + "_" + Guid.NewGuid().ToString() + "_" + DateTime.Now.ToString("dd-MM-yyyy") + fileExtension;
                        var filePath = HttpContext.Current.Server.MapPath("~/ImportFiles/" + uniqueFileName);
                        postedFile.SaveAs(filePath);
                        docfiles.Add(filePath);
                        // Overwritten on each saved file, so with several spreadsheets only the
                        // last one's name is returned.
                        uploadedfileName = uniqueFileName;
                    }
                }


                return uploadedfileName;
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as an empty string instead of an error status,
                // so callers must treat "" as failure.
                CommanCls.logerrors("PaymentCashbookApiController", "PostFile", ex);
                return "";
            }
        }

        /// <summary>
        /// Records a Cashbook import for the given user and file, then returns that user's Cashbook
        /// import records as a DataTable serialized in the response.
        /// </summary>
        [Route("GetAndInsertImportFileData")]
        [HttpGet]
        public IHttpActionResult GetAndInsertImportFileData(string userId, string fileName)
        {
            try
            {
                ImportOracBAL importBal = new ImportOracBAL();

                // The insert has to come before the read so that the returned table already
                // includes the new import.
                int id = importBal.InsertImportData(fileName, userId, "Cashbook");
                DataTable dt = importBal.GetImportFileData(userId, "Cashbook");
                return Ok(dt);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentCashbookApiController", "GetAndInsertImportFileData", ex);
                throw ex;
            }
        }



        /// <summary>
        /// Checks that the uploaded sheet has the required columns, validates every row, and, only
        /// when all rows pass, sends them as one XML document to UDPUploadCashbook; it returns a
        /// coloured summary followed by the per-row errors.
        /// </summary>
        [Route("UploadHolidayFromService")]
        [HttpPost]
        public IHttpActionResult UploadHolidayFromService(List<UploadCashbook> uploadCashbooks, string headerColumns, string UserId, string FileName, int importId)
        {
            string retResult = string.Empty;
            bool returnValue = true;
            // Required header names; each must appear exactly, case-sensitive, among the
            // comma-separated headerColumns.
            List<string> UploadHladers = new List<string>();
            StringBuilder returnResult = new StringBuilder();
            UploadHladers.Add("ParentAccount");
            UploadHladers.Add("Head");
            UploadHladers.Add("TransactionParticular");
            UploadHladers.Add("TransactionID");
            UploadHladers.Add("Date");
            UploadHladers.Add("Mode");
            UploadHladers.Add("Type");
            UploadHladers.Add("Remarks");
            UploadHladers.Add("Amount");

            StringBuilder checkContent = new StringBuilder();
            // Splits on commas only, so a header with a surrounding space, such as "Amount ", does
            // not match "Amount" and is reported missing.
            string[] myNewString = headerColumns.Split(',');
            foreach (string item in UploadHladers)
            {
                // Every missing name is appended with a trailing comma; for headerColumns
                // "ParentAccount,Head" the list becomes
                // TransactionParticular,TransactionID,Date,Mode,Type,Remarks,Amount, and no rows
                // are validated.
                if (!myNewString.Contains(item))
                {
                    returnValue = false;
                    checkContent.Append(item + ",");
                }
            }
            // Number of rows the procedure reports as imported; stays 0 when the upload procedure
            // is not called.
            int result = 0;
            try
            {
                if (returnValue)
                {

                    // GetXml appends per-row error lines to returnResult and bumps rowCount for
                    // each accepted row, so both are read after this call.
                    string xmlData = GetXml(uploadCashbooks, ref returnResult, UserId, FileName, importId);

                    if (xmlData.Length > 0)
                    {

                        // All-or-nothing gate: with 10 rows sent and 7 valid, rowCount is 7, the
                        // procedure is skipped, and the summary reads Red with 0/10.
                        if (uploadCashbooks.Count() == rowCount)
                        {
                            OracleCommand command = new OracleCommand();
                            // The XML built by GetXml is bound as an XmlType, and the result set
                            // comes back through the v_cursor ref cursor.
                            command.Parameters.Add("v_uploadCadhbook", OracleDbType.XmlType).Value = xmlData;
                            command.Parameters.Add("v_UserId", OracleDbType.Int32).Value = UserId;
                            command.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                            DataTable dataTable = ClsOracleDataBase.GetDataTable("UDPUploadCashbook", command, "UploadCashbook");
                            // The first row's msg column is read as the count of imported rows,
                            // which the branches below compare with the number sent.
                            result = Convert.ToInt32(dataTable.Rows[0]["msg"]);
                            ImportOracBAL importBal = new ImportOracBAL();


                            // Records the final count against importId; the path argument is a
                            // single space here because no error file applies on this path.
                            importBal.UpdateImportData(FileName, UserId, " ", uploadCashbooks.Count(), importId, ClsOracleDataBase.getConnection());

                        }
                        else
                        {
                            result = 0;
                        }

                        // The summary starts with a colour word and a comma, followed by HTML
                        // fragments: Red for none imported, Green when msg equals the row count
                        // (10 of 10), Orange otherwise (for example 8 of 10).
                        if (result == 0)
                        {
                            retResult = "Red,<br/> Records " + 0 + "/" + uploadCashbooks.Count.ToString() + " imported, Please see below details for Failed records ,<br/> <b>Import Summary</b> <br/>";
                        }
                        else if (uploadCashbooks.Count == result)
                        {
                            retResult = "Green,<br/> Records " + result.ToString() + "/" + uploadCashbooks.Count.ToString() + " imported,<br/>";
                        }
                        else
                        {
                            retResult = "Orange,<br/> Records " + result.ToString() + "/" + uploadCashbooks.Count.ToString() + " imported, Please see below details for Failed records,<br/> <b>Import Summary</b> <br/>";
                        }
                    }

                    // Inserting at position 0 puts the summary ahead of the per-row error lines
                    // that GetXml already appended.
                    returnResult.Insert(0, retResult);

                }
                else
                {
                    // Header failure returns only this Red message listing the missing columns;
                    // GetXml is not called, so no rows are validated.
                    returnResult.Append("Red,<br/> 0 Column " + checkContent.ToString() + " does not belong to the table ,<br/>");
                }
            }
            catch (Exception ex)
            {

                CommanCls.logerrors("PaymentCashbookApiController", "UploadHolidayFromService", ex);
                throw ex;
            }


            return Ok(returnResult.ToString());
        }


        /// <summary>
        /// Validates every row, writes one error line per failed check, and builds
        /// &lt;UploadCashbook&gt; XML holding a &lt;Rows&gt; element for each row that passes; when
        /// any error exists and importId is positive, it writes the errors to a text file and
        /// records that file on the import.
        /// </summary>
        public string GetXml(List<UploadCashbook> uploadCashbooks, ref StringBuilder returnResult, string UserId, string FileName, int importId)
        {
            // Starts at 1 and is incremented before the checks, so the first item is reported as
            // row 2, the second as 3, and so on.
            int rowNo = 1;
            StringBuilder xmlBuilder = new StringBuilder();
            try
            {
                xmlBuilder.Append("<UploadCashbook>");
                foreach (var item in uploadCashbooks)
                {
                    bool returnVal = true;
                    // All of a row's checks run even after one fails, so a single row can produce
                    // several error lines.
                    rowNo++;
                    // Each field gets two checks: a required check when it is empty, and a format
                    // check through CommanCls when it has a value; only one of the two can fire
                    // for a given value.
                    if (string.IsNullOrEmpty(item.ParentAccount))
                    {
                        returnResult.Append(rowNo.ToString() + " Parent Account number is required. \r\n");
                        returnVal = false;
                    }
                    if (!string.IsNullOrEmpty(item.ParentAccount) && CommanCls.AphaNumeric(item.ParentAccount) == false)
                    {
                        returnResult.Append(rowNo.ToString() + " Please provide a Parent Account number.\r\n");
                        returnVal = false;
                    }

                    if (string.IsNullOrEmpty(item.ParentAccountType))
                    {
                        returnResult.Append(rowNo.ToString() + " Parent Account type required. \r\n");
                        returnVal = false;
                    }
                    if (!string.IsNullOrEmpty(item.ParentAccountType) && CommanCls.OnlyAlphabet(item.ParentAccountType) == false)
                    {
                        returnResult.Append(rowNo.ToString() + " Please provide a Parent Account type. \r\n");
                        returnVal = false;
                    }

                    if (string.IsNullOrEmpty(item.Head))
                    {
                        returnResult.Append(rowNo.ToString() + " Head Account number is required. \r\n");
                        returnVal = false;
                    }
                    if (!string.IsNullOrEmpty(item.Head) && CommanCls.AphaNumeric(item.Head) == false)
                    {
                        returnResult.Append(rowNo.ToString() + " Please provide a Head Account number. \r\n");
                        returnVal = false;
                    }

                    if (string.IsNullOrEmpty(item.TransactionParticular))
                    {
                        returnResult.Append(rowNo.ToString() + " Transaction Particular is required. \r\n");
                        returnVal = false;
                    }
                    if (!string.IsNullOrEmpty(item.TransactionParticular) && CommanCls.AphaNumeric(item.TransactionParticular) == false)
                    {
                        returnResult.Append(rowNo.ToString() + " Please provide a Transaction Particular. \r\n");
                        returnVal = false;
                    }

                    if (string.IsNullOrEmpty(item.TransactionID))
                    {
                        returnResult.Append(rowNo.ToString() + " Transaction ID is required. \r\n");
                        returnVal = false;
                    }
                    if (!string.IsNullOrEmpty(item.TransactionID) && CommanCls.AphaNumeric(item.TransactionID) == false)
                    {
                        returnResult.Append(rowNo.ToString() + " Please provide a Transaction ID. \r\n");
                        returnVal = false;
                    }

                    // The row passes the date check only when TryParseExact accepts the exact
                    // dd-MM-yyyy form under en-GB; for example 05-03-2024 passes, while 5-3-2024
                    // and 2024-03-05 fail.
                    if (string.IsNullOrEmpty(item.Date))
                    {
                        returnResult.Append(rowNo.ToString() + " Date is required. \r\n");
                        returnVal = false;

                    }
                    if (string.IsNullOrEmpty(item.Date) == false)
                    {
                        System.Text.RegularExpressions.Regex pattern1 = new System.Text.RegularExpressions.Regex(
        @"(((0|1)[0-9]|2[0-9]|3[0-1])-(0[1-9]|1[0-2])-((19|20)\d\d))$");
                        bool matches = pattern1.IsMatch(item.Date.Trim());
                        DateTime result;
                        matches = DateTime.TryParseExact(
      item.Date,
                       "dd-MM-yyyy",
                       new System.Globalization.CultureInfo("en-GB"),
                       System.Globalization.DateTimeStyles.None,
                       out result);
                        // A date that fails parsing adds the format message but no required
                        // message, because the value is not empty.
                        if (!matches)
                        {
                            returnVal = false;
                            returnResult.Append(rowNo.ToString() + " Date provided is not in the DD-MM-YYYY Format. \r\n");
                        }
                    }


                    if (string.IsNullOrEmpty(item.Mode))
                    {
                        returnResult.Append(rowNo.ToString() + " Mode is required. \r\n");
                        returnVal = false;
                    }
                    if (!string.IsNullOrEmpty(item.Mode) && CommanCls.AphaNumeric(item.Mode) == false)
                    {
                        returnResult.Append(rowNo.ToString() + " Please provide a Mode. \r\n");
                        returnVal = false;
                    }

                    if (string.IsNullOrEmpty(item.Type))
                    {
                        returnResult.Append(rowNo.ToString() + " Type is required. \r\n");
                        returnVal = false;
                    }
                    if (!string.IsNullOrEmpty(item.Type) && CommanCls.AphaNumeric(item.Type) == false)
                    {
                        returnResult.Append(rowNo.ToString() + " Please provide a Type. \r\n");
                        returnVal = false;
                    }

                    if (string.IsNullOrEmpty(item.Remarks))
                    {
                        returnResult.Append(rowNo.ToString() + " Remarks is required. \r\n");
                        returnVal = false;
                    }
                    if (!string.IsNullOrEmpty(item.Remarks) && CommanCls.AphaNumeric(item.Remarks) == false)
                    {
                        returnResult.Append(rowNo.ToString() + " Please provide a Remarks. \r\n");
                        returnVal = false;
                    }

                    if (string.IsNullOrEmpty(item.Amount))
                    {
                        returnResult.Append(rowNo.ToString() + " Amount is required. \r\n");
                        returnVal = false;

                    }
                    if (!string.IsNullOrEmpty(item.Amount) && CommanCls.AphaNumeric(item.Amount) == false)
                    {
                        returnResult.Append(rowNo.ToString() + " Please provide a Amount. \r\n");
                        returnVal = false;
                    }


                    // A row is emitted only when every field has a value and none of the checks
                    // above cleared returnVal.
                    if (!string.IsNullOrEmpty(item.ParentAccount) && !string.IsNullOrEmpty(item.Head) && !string.IsNullOrEmpty(item.TransactionParticular) && !string.IsNullOrEmpty(item.ParentAccountType) && !string.IsNullOrEmpty(item.TransactionID) && !string.IsNullOrEmpty(item.Date) && !string.IsNullOrEmpty(item.Mode) &&
  !string.IsNullOrEmpty(item.Type) && !string.IsNullOrEmpty(item.Remarks) && !string.IsNullOrEmpty(item.Amount))
                    {
                        if (returnVal)
                        {

                            // Field values are concatenated into the element text as given, so
                            // PAYMENTDATE carries the dd-MM-yyyy text and AMOUNT carries the raw
                            // string.
                            xmlBuilder.Append("<Rows> <PARENTACNO>" + item.ParentAccount + "</PARENTACNO><PARENTACTYPE>" + item.ParentAccountType + "</PARENTACTYPE><HEADACNO>" + item.Head + "</HEADACNO><PARTICULAR>" + item.TransactionParticular + "</PARTICULAR><TRANSACTIONID>" + item.TransactionID + "</TRANSACTIONID><PAYMENTDATE>" + item.Date + "</PAYMENTDATE><PAYMENTMODE>" + item.Mode + "</PAYMENTMODE><PAYMENTTYPE>" + item.Type + "</PAYMENTTYPE><REMARKS>" + item.Remarks + "</REMARKS><AMOUNT>" + item.Amount + "</AMOUNT></Rows>");
                            // This increment is what UploadHolidayFromService compares with the
                            // number of rows sent.
                            rowCount++;
                        }
                    }
                }
                // The closing tag is always written, so even with no valid rows the result is an
                // empty <UploadCashbook></UploadCashbook> document.
                xmlBuilder.Append("</UploadCashbook>");

                string content = returnResult.ToString();
                // Any appended error text, from any row, triggers the error file; rows that passed
                // are not listed in it.
                if (content != string.Empty)
                {
                    // The error file is written only when there is an import record to attach it
                    // to.
                    if (importId > 0)
                    {

                        // The total number of rows submitted is what is passed to UpdateImportData
                        // here, not the number that passed validation.
                        int SuccessCnt = uploadCashbooks.Count();
                        // The ErrorFile setting is joined directly to the file name below, so it
                        // must end with its own directory separator.
                        string saveToFile = ConfigurationManager.AppSettings["ErrorFile"].ToString();

                        if (!Directory.Exists(saveToFile))
                        {
                            Directory.CreateDirectory(saveToFile);
                        }
                        // System.IO.Path is written in full because the local variable named Path,
                        // declared in this block, would otherwise shadow the type; for example
                        // book.xlsx with importId 42 becomes book.xlsx_42.txt.
                        string FileNameNew = System.IO.Path.GetFileName(FileName) + "_" + importId.ToString() + ".txt";

                        // File.CreateText overwrites an existing file with the same name, so a
                        // repeat run for the same file and import replaces the earlier error log.
                        string Path = saveToFile + FileNameNew;
                        //Begins the write content to your .txt file
                        System.IO.StreamWriter createText = File.CreateText(Path);
                        // The error text is wrapped in START and END marker lines stamped with the
                        // local time.
                        createText.WriteLine("-------------------START-------------" + DateTime.Now.ToString());
                        createText.WriteLine(content);
                        createText.WriteLine("-------------------END-------------" + DateTime.Now.ToString());
                        createText.Close();
                        //you have created TXT file with the content; let's save this reference to our database
                        ImportOracBAL importBal = new ImportOracBAL();


                        // Saves the error file path on the import record; UploadHolidayFromService
                        // may update the same importId again after a successful load.
                        importBal.UpdateImportData(FileName, UserId, Path, SuccessCnt, importId, ClsOracleDataBase.getConnection());
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and rethrown, so the upload action's catch block logs them a
                // second time.
                CommanCls.logerrors("PaymentCashbookApiController", "GetXml", ex);
                throw ex;
            }

            // Callers read rowCount and returnResult together with this string to decide whether
            // to load it.
            return xmlBuilder.ToString();
        }


        /// <summary>
        /// Passes the IFSC code to the ValidateIFSC procedure and returns the first column of the
        /// first row as an integer.
        /// </summary>
        [Route("valiDateIFSC")]
        [HttpPost]
        public IHttpActionResult valiDateIFSC(string IFSC)
        {
            try
            {

                OracleCommand command = new OracleCommand();
                command.Parameters.Add("v_IFSC", OracleDbType.Varchar2).Value = IFSC;
                // The empty third argument gives the resulting table no name.
                DataTable dataTable = ClsOracleDataBase.GetDataTable("ValidateIFSC", command, "");
                // If the procedure returns no rows, Rows[0] throws, and the catch below logs and
                // rethrows.
                return Ok(Convert.ToInt32(dataTable.Rows[0][0]));
            }
            catch (Exception ex)
            {

                // A bare throw rethrows while keeping the original stack trace.
                CommanCls.logerrors("PaymentCashbookApiController", "valiDateIFSC", ex);
                throw;
            }
        }

        //oracle code
        [HttpPost]
        [Route("GetAcccounts")]
        public IHttpActionResult GetAcccountList(string uid)
        {
            // Lists the accounts for the encrypted user id, encrypting identifiers and mobile
            // numbers before they leave the API.
            try
            {
                // The caller sends the user id encrypted with clsEncr; it is decrypted before
                // being bound as an Int32 parameter.
                uid = clsEncr.DecryptStringAES(uid);
                OracleCommand command = new OracleCommand();
                command.Parameters.Add("p_Userid", OracleDbType.Int32).Value = uid;
                // GETACCOUNTNUMBERSNotinalPooling supplies each account along with its
                // notional-pool flag and mapped account id.
                DataTable dataTable = ClsOracleDataBase.GetDataTable("GETACCOUNTNUMBERSNotinalPooling", command, "");
                List<dynamic> Accounts = new List<dynamic>();
                foreach (DataRow r in dataTable.Rows)
                {
                    dynamic account = new ExpandoObject();
                    // A DBNull column turns into "" through ToString, and empty values are
                    // returned as "" instead of being encrypted; AcId, AcNo and ACHMobile are
                    // encrypted only when present.
                    account.AcId = r["AccountId"].ToString() == "" ? "" : clsEncr.EncryptStringAES(r["AccountId"].ToString());
                    account.AcNo = r["AccountNumber"].ToString() == "" ? "" : clsEncr.EncryptStringAES(r["AccountNumber"].ToString());
                    account.BankName = r["BankName"].ToString() == "" ? "" : r["BankName"].ToString();
                    account.IFSC = r["IFSC"].ToString();
                    account.ACHName = r["ACHName"].ToString();
                    // IFSC, names and type fields are returned in plain text; only the account id,
                    // account number and mobile number are encrypted.
                    account.ACHMobile = r["ACHMobile"].ToString() == "" ? "" : clsEncr.EncryptStringAES(r["ACHMobile"].ToString());
                    account.CustomerName = r["CustomerName"].ToString();
                    account.IsNotionalPoolAccount = r["IsNotionalPoolAccount"].ToString();
                    account.MappedAccountId = r["MappedAccountId"].ToString();
                    account.pfmsaccounttype = r["pfmsaccounttype"].ToString();
                    account.accounttype = r["ACCOUNTTYPE"].ToString();
                    Accounts.Add(account);
                }
                // ExpandoObject items serialize as plain objects whose property names match the
                // names assigned above.
                return Ok(Accounts);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentCashbookApiController", "GetAcccountList", ex);
                throw;
            }

        }

        /// <summary>
        /// Thin action wrapper that returns whatever getCashbook builds.
        /// </summary>
        [HttpPost]
        [Route("GetCashbook")]
        public IHttpActionResult GetCashbook(Cashbook cashbook)
        {
            return Ok(getCashbook(cashbook));
        }

        /// <summary>
        /// Sends a cashbook request to the ADDCASHBOOKTRACKING procedure and maps the returned
        /// rows, together with the total-record output, into CashbooksOpt.
        /// </summary>
        public CashbooksOpt getCashbook(Cashbook cashbook)
        {
            try
            {
                // This local instance shadows the controller's clsEncr field for the rest of the
                // method.
                clsEncr clsEncr = new clsEncr();
                // The incoming userId is encrypted and is decrypted before being bound as
                // p_userId.
                string _userId = clsEncr.DecryptStringAES(cashbook.userId);

                OracleCommand command = new OracleCommand();
                command.Parameters.Add("p_DRCR", OracleDbType.Varchar2).Value = cashbook.DRCR;
                command.Parameters.Add("p_DebitAccountId", OracleDbType.Int32).Value = cashbook.DebitAccountId;
                command.Parameters.Add("p_CreditAccountId", OracleDbType.Int32).Value = cashbook.CreditAccountId;
                command.Parameters.Add("p_CreditAccountNumber", OracleDbType.Varchar2).Value = cashbook.CreditAccountNumber;
                command.Parameters.Add("p_Amount", OracleDbType.Double).Value = cashbook.Amount;
                command.Parameters.Add("p_Comments", OracleDbType.Varchar2).Value = cashbook.Comments;
                command.Parameters.Add("p_StructureId", OracleDbType.Int32).Value = cashbook.StructureId;
                command.Parameters.Add("p_userId", OracleDbType.Int32).Value = _userId;
                command.Parameters.Add("p_batchId", OracleDbType.Int32).Value = cashbook.batchId;
                command.Parameters.Add("p_Action", OracleDbType.Varchar2).Value = cashbook.Action;
                command.Parameters.Add("p_cashbookTrackingId", OracleDbType.Int32).Value = cashbook.CashbookTrackingId;
                command.Parameters.Add("p_CustomerId", OracleDbType.Int64).Value = cashbook.CustomerId;
                command.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = cashbook.PageNo;
                command.Parameters.Add("p_PageSize", OracleDbType.Int32).Value = cashbook.PageSize;
                command.Parameters.Add("p_SortValue", OracleDbType.Varchar2).Value = cashbook.SortValue;
                command.Parameters.Add("p_filterCustomer", OracleDbType.Varchar2).Value = cashbook.filterCustomer;
                command.Parameters.Add("p_filterDebitAccountNumber", OracleDbType.Varchar2).Value = cashbook.filterDebitAccountNumber;
                command.Parameters.Add("p_filterCustomerAccountNumber", OracleDbType.Varchar2).Value = cashbook.filterCustomerAccountNumber;
                command.Parameters.Add("p_filterCreditAccountNumber", OracleDbType.Varchar2).Value = cashbook.filterCreditAccountNumber;
                command.Parameters.Add("p_filterAmount", OracleDbType.Varchar2).Value = cashbook.filterAmount;
                command.Parameters.Add("p_filterType", OracleDbType.Varchar2).Value = cashbook.filterType;
                command.Parameters.Add("p_filterComments", OracleDbType.Varchar2).Value = cashbook.filterComments;
                command.Parameters.Add("p_filterStatus", OracleDbType.Varchar2).Value = cashbook.filterStatus;
                command.Parameters.Add("p_filterRefNo", OracleDbType.Varchar2).Value = cashbook.filterRefNo;
                command.Parameters.Add("p_Ids", OracleDbType.Varchar2).Value = cashbook.filterIds;
                // When CreditAccountId is 0, the credit side is an ad hoc account, so its IFSC,
                // name, code, address and email are sent; for any other id these five parameters
                // are null.
                command.Parameters.Add("p_addhoqCrditAcIFSC", OracleDbType.Varchar2).Value = cashbook.CreditAccountId == 0 ? cashbook.CreditIFSC : null;
                command.Parameters.Add("p_addhoqCrditAcName", OracleDbType.Varchar2).Value = cashbook.CreditAccountId == 0 ? cashbook.CreditACHName : null;
                command.Parameters.Add("p_addhoqCrditAcCode", OracleDbType.Varchar2).Value = cashbook.CreditAccountId == 0 ? cashbook.CreditACHCode : null;
                command.Parameters.Add("p_addhoqCrditAcAddress", OracleDbType.Varchar2).Value = cashbook.CreditAccountId == 0 ? cashbook.CrdeitACHAddress : null;
                command.Parameters.Add("p_addhoqCrditAcEmailID", OracleDbType.Varchar2).Value = cashbook.CreditAccountId == 0 ? cashbook.CreditACHEmailId : null;
                command.Parameters.Add("p_DebitIsNotionalPoolAccount", OracleDbType.Varchar2).Value = cashbook.DebitIsNotionalPoolAccount;
                command.Parameters.Add("p_DebitMappedAccountId", OracleDbType.Varchar2).Value = cashbook.DebitMappedAccountId;
                command.Parameters.Add("p_CreditIsNotionalPoolAccount", OracleDbType.Varchar2).Value = cashbook.CreditIsNotionalPoolAccount;
                command.Parameters.Add("p_CreditMappedAccountId", OracleDbType.Varchar2).Value = cashbook.CreditMappedAccountId;
                command.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = cashbook.PageNo;
                // The two output parameters are filled by the procedure; p_TotalNoOfRecords is
                // read after the call to give the total count for paging.
                command.Parameters.Add("p_TotalNoOfRecords", OracleDbType.Int32).Direction = ParameterDirection.Output;
                command.Parameters.Add("p_LastInsertedIdentity", OracleDbType.Int32).Direction = ParameterDirection.Output;
                // Whether the call inserts or only reads depends on p_Action and the other inputs,
                // which this method passes through unchanged.
                DataTable dataTable = ClsOracleDataBase.GetDataTable("ADDCASHBOOKTRACKING", command, "");


                List<Cashbook> cashbooks = new List<Cashbook>();
                // This local counter shadows the rowCount field, so reading cashbooks never
                // affects the upload count.
                int rowCount = 0;
                foreach (DataRow r in dataTable.Rows)
                {
                    rowCount++;
                    Cashbook cashbokon = new Cashbook();
                    cashbokon.CashbookTrackingId = Convert.ToInt32(r["CashbookTrackingId"]);
                    cashbokon.DebitAccountId = Convert.ToInt32(r["DebitAccountId"]);
                    // An empty or DBNull CreditAccountId maps to 0, matching the ad hoc
                    // credit-account convention used in the parameters above.
                    cashbokon.CreditAccountId = Convert.ToInt32(r["CreditAccountId"].ToString() == "" ? "0" : r["CreditAccountId"].ToString());
                    cashbokon.DebitACHName = r["DebitACHName"].ToString();
                    // Account numbers are encrypted when present and left as "" when empty, the
                    // same rule GetAcccountList applies.
                    cashbokon.DebitAccountNumber = r["DebitAccountNumber"].ToString() == "" ? "" : clsEncr.EncryptStringAES(r["DebitAccountNumber"].ToString());
                    cashbokon.CreditACHName = r["CreditACHName"].ToString();
                    cashbokon.CreditAccountNumber = r["CreditAccountNumber"].ToString() == "" ? "" : clsEncr.EncryptStringAES(r["CreditAccountNumber"].ToString());
                    cashbokon.Comments = r["Comments"].ToString();
                    cashbokon.Amount = Convert.ToDouble(r["Amount"]);
                    cashbokon.isExecuted = Convert.ToInt32(r["isExecuted"]);
                    // The user id is encrypted again before being returned, so clients only ever
                    // handle the encrypted form.
                    cashbokon.userId = clsEncr.EncryptStringAES(r["userId"].ToString());
                    cashbokon.DebitIFSC = r["DebitIFSC"].ToString();
                    cashbokon.DebitBankName = r["DebitBankName"].ToString();
                    cashbokon.CustomerId = Convert.ToInt64(r["CustomerId"]);
                    cashbokon.CustomerName = r["CustomerName"].ToString() == "" ? "" : r["CustomerName"].ToString();
                    cashbokon.DebitBalance = Convert.ToDouble(r["DebitAccountBalance"]);
                    cashbokon.DRCR = r["DRCR"].ToString();
                    cashbokon.DebitACHName = r["DebitACHName"].ToString();
                    // REVIEWEDDATE is returned as dd-MM-yyyy text in EXECUTIONDATE; a DBNull there
                    // makes Convert.ToDateTime throw, and the catch below logs and rethrows it.
                    cashbokon.EXECUTIONDATE = Convert.ToDateTime(r["REVIEWEDDATE"]).ToString("dd-MM-yyyy");

                    cashbooks.Add(cashbokon);
                }

                CashbooksOpt cashbooksOptobj = new CashbooksOpt();
                cashbooksOptobj.cashbooks = cashbooks;
                // The output value is read through ToString and parsed, so it is available only
                // after GetDataTable has run the procedure.
                cashbooksOptobj.TotalNoOfRecords = Convert.ToInt32(((OracleParameter)command.Parameters["p_TotalNoOfRecords"]).Value.ToString());

                // Set to "1" on every successful call regardless of the data returned.
                cashbooksOptobj.canUserCreate = "1";
                return cashbooksOptobj;
            }
            catch (Exception ex)
            {
                // GetCashbook has no catch of its own, so this log and rethrow is the action's
                // only error handling.
                CommanCls.logerrors("PaymentCashbookApiController", "getCashbook", ex);
                throw;
            }

        }
    }
}
