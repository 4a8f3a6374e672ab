/*
 * Holds static helpers for account balances, payment workflow stages, the transaction queue,
 * spreadsheet import and account validation. The balance lookups split account numbers into XML
 * documents of up to 100 rows and send each one to an Oracle procedure through
 * ClsOracleDataBase.GetDataTable. They map the CurrentBalance and AccountNumber columns of the
 * result into AccountBalanceDetails. checkUpdateBalance combines such a lookup with an optional
 * write-back through AccountMasterOrclBAL.UpdateAccountBalance, using the same batch size. The
 * workflow update and the queue insert run on the connection and transaction the caller passes in,
 * so committing or rolling back is up to the caller. The two API wrappers add configured headers
 * to the caller's dictionary and then delegate to the shared HTTP helpers.
 */
using Google.Apis.Json;
using LMSBankApi.APIModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using LMSBankApi.DAL;
using Oracle.ManagedDataAccess.Client;
using Renci.SshNet;
using ExcelDataReader;
using static System.Net.Mime.MediaTypeNames;
using LMSBankApi.Services;

namespace LMSBankApi.Services
{
    public partial class CommanCls
    {

        /// <summary>
        /// Builds FundTransferDetails from dynamically typed items by member name, copying the
        /// transfer fields and setting creditStatus to "P" and stanId to "123" for every entry.
        /// Members are bound at runtime, so the shape and types of each item are only checked when
        /// this runs. An empty input gives an empty list.
        /// </summary>
        public static List<FundTransferDetails> fundTransferDummy(List<object> apiParams)
        {
            List<FundTransferDetails> paymentData = new List<FundTransferDetails>();
            foreach (dynamic item in apiParams)
            {
                FundTransferDetails p = new FundTransferDetails();
                p.debitAcctNo = item.debitAcctNo;
                p.creditAcctNo = item.creditAcctNo;
                p.refNo = item.refNo;
                p.txnAmount = item.txnAmount;
                p.transParticular = item.transParticular;
                p.tranRemarks = item.tranRemarks;
                p.creditStatus = "P";
                p.tranId = item.tranId;
                p.stanId = "123";
                paymentData.Add(p);
            }
            return paymentData;


        }
        /// <summary>
        /// Reads balances through getBalanceFromAccount in batches of 100 and appends every
        /// returned row to one list. The result follows the order the procedure returns rows, not
        /// the input order, and holds only the accounts the procedure returns. An empty input makes
        /// no database call and returns an empty list.
        /// </summary>
        public static List<AccountBalanceDetails> checkBalanceFromDb(List<string> accountNumberList)
        {
            List<AccountBalanceDetails> accountBalanceDetailsList = new List<AccountBalanceDetails>();
            int accountCount = 0;
            StringBuilder xmlData = new StringBuilder();
            xmlData.Append("<rows>");

            foreach (var accNo in accountNumberList)
            {
                accountCount++;
                xmlData.Append("<xmldata> <AccountNumber>" + accNo + "</AccountNumber></xmldata>");
                // Flushes after every 100th account and after the last one. For example, 250
                // accounts trigger calls at counts 100, 200 and 250, which is three procedure
                // calls, the last with 50 rows.
                if (accountCount % 100 == 0 || accountCount == accountNumberList.Count)
                {
                    xmlData.Append("</rows>");
                    OracleCommand cmd = new OracleCommand();
                    cmd.Parameters.Add("p_xmlData", OracleDbType.Varchar2).Value = xmlData.ToString();
                    DataTable dt = DAL.ClsOracleDataBase.GetDataTable("getBalanceFromAccount", cmd, "checkBalanceFromDb");
                    foreach (DataRow dr in dt.Rows)
                    {
                        AccountBalanceDetails obj = new AccountBalanceDetails();
                        obj.clrBalAmt = Convert.ToDouble(dr["CurrentBalance"].ToString() == "" ? "0" : dr["CurrentBalance"].ToString());
                        obj.FORACID = dr["AccountNumber"].ToString();
                        accountBalanceDetailsList.Add(obj);
                    }

                    // A fresh builder starts the next batch. Without it, the next document would
                    // begin after the previous closing tag and repeat the earlier rows.
                    xmlData = new StringBuilder();
                    xmlData.Append("<rows>");
                }
            }


            return accountBalanceDetailsList;
        }

        /// <summary>
        /// Asks GETNEXTWORKFLOWSTAGEFORPAYMENTAPPROVAL for the next workflow stage of a payment,
        /// given the module and the approve or reject action. The rows come back through the
        /// P_cursor ref cursor. It takes no connection or transaction, unlike
        /// UpdateWorkflowAfterPaymentStatusChange.
        /// </summary>
        public static DataTable GetNextWorkflowDetailsForPaymentApproval(int paymentId,
            string moduleName, string approveReject)
        {
            OracleCommand cmd = new OracleCommand();
            cmd.Parameters.Add("P_paymentId", OracleDbType.Int32).Value = paymentId;
            cmd.Parameters.Add("P_moduleName", OracleDbType.Varchar2).Value = moduleName;
            cmd.Parameters.Add("P_approveReject", OracleDbType.Varchar2).Value = approveReject;
            cmd.Parameters.Add("P_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            DataTable dt = ClsOracleDataBase.GetDataTable("GETNEXTWORKFLOWSTAGEFORPAYMENTAPPROVAL", cmd, "");
            return dt;
        }

        /// <summary>
        /// Runs UPDATEWORKFLOW_AFTERPAYMENTSTATUSCHANGE on the caller's connection and transaction.
        /// The workflow update therefore commits or rolls back together with whatever the caller
        /// did in that same transaction. The workflow config id and user id are passed as Int32
        /// values.
        /// </summary>
        public static DataTable UpdateWorkflowAfterPaymentStatusChange(int paymentId,
            string moduleName, string approveReject, int workflowConfigId, int userid, OracleConnection con,
            OracleTransaction transaction)
        {
            OracleCommand cmd = new OracleCommand();
            cmd.Parameters.Add("P_paymentId", OracleDbType.Int32).Value = paymentId;
            cmd.Parameters.Add("P_moduleName", OracleDbType.Varchar2).Value = moduleName;
            cmd.Parameters.Add("P_approveReject", OracleDbType.Varchar2).Value = approveReject;
            cmd.Parameters.Add("p_workflowConfigId", OracleDbType.Int32).Value = workflowConfigId;
            cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = userid;
            DataTable dt = ClsOracleDataBase.GetTransactionDataTable("UPDATEWORKFLOW_AFTERPAYMENTSTATUSCHANGE", cmd, con, transaction, "");
            return dt;

        }

        /// <summary>
        /// Uses the same 100-account batching and column mapping as checkBalanceFromDb, but against
        /// the getZBABalance procedure. It passes the string "checkBalanceFromDb" as the third
        /// argument.
        /// </summary>
        public static List<AccountBalanceDetails> getZBABalance(List<string> accountNumberList)
        {
            List<AccountBalanceDetails> accountBalanceDetailsList = new List<AccountBalanceDetails>();
            int accountCount = 0;
            StringBuilder xmlData = new StringBuilder();
            xmlData.Append("<rows>");

            foreach (var accNo in accountNumberList)
            {
                accountCount++;
                xmlData.Append("<xmldata> <AccountNumber>" + accNo + "</AccountNumber></xmldata>");
                // Flush rule as in checkBalanceFromDb: 100 accounts give exactly one call, and 101
                // give two, the second carrying a single row.
                if (accountCount % 100 == 0 || accountCount == accountNumberList.Count)
                {
                    xmlData.Append("</rows>");
                    OracleCommand cmd = new OracleCommand();
                    cmd.Parameters.Add("p_xmlData", OracleDbType.Varchar2).Value = xmlData.ToString();
                    DataTable dt = DAL.ClsOracleDataBase.GetDataTable("getZBABalance", cmd, "checkBalanceFromDb");
                    foreach (DataRow dr in dt.Rows)
                    {
                        AccountBalanceDetails obj = new AccountBalanceDetails();
                        // An empty CurrentBalance becomes 0 here as well.
                        obj.clrBalAmt = Convert.ToDouble(dr["CurrentBalance"].ToString() == "" ? "0" : dr["CurrentBalance"].ToString());
                        obj.FORACID = dr["AccountNumber"].ToString();
                        accountBalanceDetailsList.Add(obj);
                    }

                    xmlData = new StringBuilder();
                    xmlData.Append("<rows>");
                }
            }


            return accountBalanceDetailsList;
        }
        /// <summary>
        /// Gets balances for the whole input list through checkBalanceFromFinacleDb, as both
        /// configuration branches do in their executed path. When updateToDatabase is true, it
        /// writes every fetched balance back in 100-row batches. The returned list holds what was
        /// read, whether or not it was written back.
        /// </summary>
        public static List<AccountBalanceDetails> checkUpdateBalance(List<string> accountNumberList, Boolean updateToDatabase)
        {
            // Only the exact, case-sensitive value "Y" selects this branch. A missing setting or
            // any other value falls through to the else branch.
            if (Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["isDummyTransactionMode"]) == "Y")
            {
                List<AccountBalanceDetails> accountBalanceDetailsList = checkBalanceFromFinacleDb(accountNumberList);

                if (updateToDatabase == true)
                {
                    StringBuilder xmlData = new StringBuilder();
                    xmlData.Append("<rows>");
                    AccountMasterOrclBAL accountMasterOrcl = new AccountMasterOrclBAL();


                    int accountCount = 0;
                    foreach (var accNo in accountBalanceDetailsList)
                    {
                        accountCount++;
                        // Each write-back row pairs the numeric balance, formatted by
                        // double.ToString, with its account number. A balance that was blank in
                        // the lookup is written as "0".
                        xmlData.Append("<xmldata> <CurrentBalance>" + accNo.clrBalAmt.ToString() + "" + "</CurrentBalance><AccountNumber>" + accNo.FORACID + "</AccountNumber></xmldata>");
                        // Flushes at every 100th fetched row and at the last one. For 150 rows,
                        // UpdateAccountBalance is called twice: once with 100 rows and once with
                        // 50.
                        if (accountCount % 100 == 0 || accountCount == accountBalanceDetailsList.Count)
                        {
                            xmlData.Append("</rows>");
                            // Each batch is a separate UpdateAccountBalance call, made with the
                            // document closed by the line above.
                            accountMasterOrcl.UpdateAccountBalance(xmlData.ToString());
                            xmlData = new StringBuilder();
                            xmlData.Append("<rows>");
                        }
                    }
                }

                return accountBalanceDetailsList;
            }

            else
            {
                List<AccountBalanceDetails> accNoCollection = new List<AccountBalanceDetails>(); ;
                foreach (string accNo in accountNumberList)
                {
                    if (accNo != "")
                    {
                        AccountBalanceDetails ls = new AccountBalanceDetails();
                        ls.FORACID = accNo;
                        accNoCollection.Add(ls);
                    }
                }

                List<AccountBalanceDetails> accountBalanceDetailsList = new List<AccountBalanceDetails>();
                string response = "";
                if (response == "")
                {
                    // The lookup here receives the unfiltered accountNumberList, including any
                    // blank entries.
                    accountBalanceDetailsList = checkBalanceFromFinacleDb(accountNumberList);
                }
                else
                {
                    accountBalanceDetailsList = JsonConvert.DeserializeObject<List<AccountBalanceDetails>>(response);
                    for (int i = 0; i < accountBalanceDetailsList.Count(); i++)
                    {
                        if (accountBalanceDetailsList[i].clrBalAmt == 0)
                        {
                            accountBalanceDetailsList[i] = checkBalanceFromFinacleDb(new List<string> { accountBalanceDetailsList[i].FORACID }).FirstOrDefault();
                        }
                    }
                }

                // Write-back identical to the dummy-mode branch, with the same 100-row batching.
                if (updateToDatabase == true)
                {
                    StringBuilder xmlData = new StringBuilder();
                    xmlData.Append("<rows>");
                    AccountMasterOrclBAL accountMasterOrcl = new AccountMasterOrclBAL();


                    int accountCount = 0;
                    foreach (var accNo in accountBalanceDetailsList)
                    {
                        accountCount++;
                        xmlData.Append("<xmldata> <CurrentBalance>" + accNo.clrBalAmt.ToString() + "" + "</CurrentBalance><AccountNumber>" + accNo.FORACID + "</AccountNumber></xmldata>");
                        if (accountCount % 100 == 0 || accountCount == accountBalanceDetailsList.Count)
                        {
                            xmlData.Append("</rows>");
                            accountMasterOrcl.UpdateAccountBalance(xmlData.ToString());
                            xmlData = new StringBuilder();
                            xmlData.Append("<rows>");
                        }
                    }
                }

                // Hands callers an empty list instead of null, so they can enumerate the result
                // without a null check.
                accountBalanceDetailsList = accountBalanceDetailsList == null ? new List<AccountBalanceDetails>() : accountBalanceDetailsList;
                return accountBalanceDetailsList;
            }

        }
        /// <summary>
        /// Batched lookup against getBalanceFromaFinacleDb, following the same 100-per-call pattern
        /// and blank-to-zero mapping as the other balance readers. It is the source both paths of
        /// checkUpdateBalance use. An empty input returns an empty list without a database call.
        /// </summary>
        private static List<AccountBalanceDetails> checkBalanceFromFinacleDb(List<string> accountNumberList)
        {
            List<AccountBalanceDetails> accountBalanceDetailsList = new List<AccountBalanceDetails>();
            int accountCount = 0;
            StringBuilder xmlData = new StringBuilder();
            xmlData.Append("<rows>");

            foreach (var accNo in accountNumberList)
            {
                accountCount++;
                xmlData.Append("<xmldata> <AccountNumber>" + accNo + "</AccountNumber></xmldata>");
                if (accountCount % 100 == 0 || accountCount == accountNumberList.Count)
                {
                    xmlData.Append("</rows>");
                    OracleCommand cmd = new OracleCommand();
                    cmd.Parameters.Add("p_xmlData", OracleDbType.Varchar2).Value = xmlData.ToString();
                    DataTable dt = DAL.ClsOracleDataBase.GetDataTable("getBalanceFromaFinacleDb", cmd, "checkBalanceFromFinacleDb");
                    foreach (DataRow dr in dt.Rows)
                    {
                        AccountBalanceDetails obj = new AccountBalanceDetails();
                        obj.clrBalAmt = Convert.ToDouble(dr["CurrentBalance"].ToString() == "" ? "0" : dr["CurrentBalance"].ToString());
                        obj.FORACID = dr["AccountNumber"].ToString();
                        accountBalanceDetailsList.Add(obj);
                    }

                    xmlData = new StringBuilder();
                    xmlData.Append("<rows>");
                }
            }


            return accountBalanceDetailsList;
        }

        /// <summary>
        /// Adds the configured userID and pwd headers to the caller's dictionary and sends the
        /// request to mivivoApiURL plus methodUrl, joined by plain concatenation. Dictionary.Add
        /// throws if either key is already there, so the same dictionary cannot be passed twice. A
        /// missing setting throws at ToString, and a null headers argument throws at the first Add.
        /// </summary>
        public static string callMivivoConnectApi(string methodUrl, Dictionary<string,string> parameters, Dictionary<string, string> headers, string getPost)

        {
            string apiUrl = ConfigurationManager.AppSettings["mivivoApiURL"];
            headers.Add("userID", ConfigurationManager.AppSettings["mivivoApiUID"].ToString());
            headers.Add("pwd", ConfigurationManager.AppSettings["mivivoApiPWD"].ToString());
            return getDataFromAPIPFMS(apiUrl+methodUrl, parameters, headers,getPost);
        }
        /// <summary>
        /// Logs the start, then adds the configured message, user and channel id headers plus a
        /// Bearer authorization header. It posts parameters to the baseURL setting joined with
        /// methodUrl.
        /// </summary>
        public static string callLMSConnectApi(string methodUrl, Object parameters, Dictionary<string, string> headers, string apiVerb = "post")

        {
            logerrors("AccountMasterApiController", "callLMSConnectApi", "api start");
            string apiUrl = ConfigurationManager.AppSettings["baseURL"];
            string strDateTime = DateTime.Now.ToString("ffff");
            string apiRandomValue = new Random(1000).Next(9999).ToString();
            
            string apiXRequestId = strDateTime + "gfms-" + apiRandomValue +"s";
            // The Funds/... and Account/... callers pass no headers.
            headers = headers ?? new Dictionary<string, string>();
            // Add throws ArgumentException if the caller's dictionary already holds any of these
            // four keys. A missing setting is added as a null value.
            headers.Add("x-message-id", ConfigurationManager.AppSettings["apiXMessageId"]);
            headers.Add("x-user-id", ConfigurationManager.AppSettings["apiXUserId"]);
            headers.Add("x-channel-id", ConfigurationManager.AppSettings["apiXChannelId"]);
            // Sends whatever value the class-level token holds at the moment of the call.
            headers.Add("Authorization", "Bearer " + token);
            return getDataFromAPIPost(apiUrl + methodUrl, parameters, headers, "post", true, true);
        }

        /// <summary>
        /// Queues the transfers through ADDTOTRANSACTIONQUEUE as XML rows with status I, in
        /// batches of 1000, on the caller's connection and optional transaction.
        /// </summary>
        public static void InsertIntoTransactionQueue(List<TransactionQueue> transactions, OracleConnection conn, OracleTransaction trans = null)
        {
            try
            {
                // One builder accumulates rows until a batch boundary, so memory use stays around
                // one batch at a time.
                StringBuilder sb = new StringBuilder();
                sb.Append("<rows>");
                OracleCommand cmd = new OracleCommand();
                var n = 0;
                foreach (var transaction in transactions)
                {
                    n++;
                    // String concatenation renders null members as empty elements, so a missing
                    // field reaches the procedure as an empty tag rather than failing here.
                    sb.Append(
                         "<xmldata> " +
                         "<debitAcctNo>" + transaction.debitAcctNo + "</debitAcctNo>" +
                         "<creditAcctNo>" + transaction.creditAcctNo + "</creditAcctNo>" +
                         "<refNo>" + transaction.refNo + "</refNo>" +
                         "<txnAmount>" + transaction.txnAmount + "</txnAmount>" +
                         "<transParticular>" + transaction.transParticular + "</transParticular>" +
                         "<tranRemarks>" + transaction.tranRemarks + "</tranRemarks>" +
                         "<Remarks>" + transaction.Remarks + "</Remarks>" +
                         "<tranId>" + transaction.tranId + "</tranId>" +
                         "<debitIfsc>" + transaction.debitIfsc + "</debitIfsc>" +
                         "<creditIfsc>" + transaction.creditIfsc + "</creditIfsc>" +
                         "<debitAccName>" + transaction.debitAccName + "</debitAccName>" +
                         "<creditAccName>" + transaction.creditAccName + "</creditAccName>" +
                         "<creditAccCode>" + transaction.creditAccCode + "</creditAccCode>" +
                         "<creditAccAddress>" + transaction.creditAccAddress + "</creditAccAddress>" +
                         "<creditAccEmailId>" + transaction.creditAccEmailId + "</creditAccEmailId>" +
                         "<transactionMode>" + transaction.transactionMode + "</transactionMode>" +
                         "<debitAccMobile>" + transaction.debitAccMobile + "</debitAccMobile>" +
                         "<creditAccMobile>" + transaction.creditAccMobile + "</creditAccMobile>" +
                         "<mmid>" + transaction.mmid + "</mmid>" +
                         "<batchId>" + transaction.batchId + "</batchId>" +
                         "<status>I</status>" +
                         "<solId>" + transaction.solId + "</solId>" +
                         "<creditsolId>" + transaction.creditsolId + "</creditsolId>" +
                         "<moduleName>" + transaction.moduleName + "</moduleName>" +
                         "<currentBalance>" + transaction.DebitAccountCurrentBalance + "</currentBalance>" +
                         "<DebitIsNotionalPoolAccount>" + transaction.DebitIsNotionalPoolAccount + "</DebitIsNotionalPoolAccount>" +
                         "<CreditIsNotionalPoolAccount>" + transaction.CreditIsNotionalPoolAccount + "</CreditIsNotionalPoolAccount>" +
                         "<DebitNotionalAccountNumber>" + transaction.DebitNotionalAccountNumber + "</DebitNotionalAccountNumber>" +
                         "<CreditNotionalAccountNumber>" + transaction.CreditNotionalAccountNumber + "</CreditNotionalAccountNumber>" +
                         "<TdsMatchId>" + transaction.tdsMatchId + "</TdsMatchId>" +
                         "<IsTds>" + transaction.isTds + "</IsTds>" +
                         "</xmldata>");
                    // Flushes at every 1000th transaction and at the last one. For example, 2500
                    // transactions make three ADDTOTRANSACTIONQUEUE calls, with 1000, 1000 and 500
                    // rows. An empty list makes no call.
                    if ((n % 1000) == 0 || n == transactions.Count)
                    {
                        sb.Append("</rows>");
                        cmd = new OracleCommand();
                        // The batch goes as a Clob, which has no Varchar2 length cap, since a
                        // 1000-row document is much larger than the 100-row balance documents.
                        cmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = sb.ToString();
                        // The returned table is discarded. All batches share conn and trans, so a
                        // rollback by the caller undoes every batch inserted so far.
                        ClsOracleDataBase.GetTransactionDataTable("ADDTOTRANSACTIONQUEUE", cmd, conn, trans, "");
                        sb = new StringBuilder();
                        sb.Append("<rows>");
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs under the name AddToTransactionQueue and rethrows with the original stack.
                // The caller's transaction handling still sees the failure.
                logerrors("CommanCls", "AddToTransactionQueue", ex);
                throw;
            }
        }

        /// <summary>
        /// Opens the file read-only with no sharing allowed, so the open fails if another process
        /// has the file open. A missing path throws FileNotFoundException.
        /// </summary>
        public static DataTable ReadExcelFileData(string filePath)
        {
            var stream = File.Open(filePath, FileMode.Open, FileAccess.Read);
            // Auto-detect format, supports:
            // - Binary Excel files (2.0-2003 format; *.xls)
            // - OpenXml Excel files (2007 format; *.xlsx, *.xlsb)
            var reader = ExcelDataReader.ExcelReaderFactory.CreateReader(stream);
            var conf = new ExcelDataReader.ExcelDataSetConfiguration
            {
                // Gets or sets a value indicating whether to set the DataColumn.DataType 
                // property in a second pass.
                UseColumnDataType = false,

                // Gets or sets a callback to determine which row is the header row. 
                // Only called when UseHeaderRow = true.
                ConfigureDataTable = _ => new ExcelDataReader.ExcelDataTableConfiguration
                {
                    // Gets or sets a value indicating whether to use a row from the 
                    // data as column names.
                    UseHeaderRow = true
                }
            };
            var dataSet = reader.AsDataSet(conf);
            // Only the first worksheet is returned; any other sheets are ignored. Column names
            // come from the header row, so lookups by name, like those in the DataTable overload
            // of ValidateAccountNumber, need the header text to match exactly.
            var dataTable = dataSet.Tables[0];
            stream.Close();
            return dataTable;
        }

        /// <summary>
        /// Returns true without any remote check in dev mode, when the IFSC code or account number
        /// is blank, or when the IFSC code lacks the fixed prefix. Only the remaining accounts go
        /// to validateDebitAccount. Those pass only when the error code is "0" and at least one
        /// AccountDetails entry comes back.
        /// </summary>
        public static bool ValidateAccountNumber(string accountNumber,string ifscCode,string logApiName)
        {
            informationLog(logApiName, "ValidateAccountNumber", "Validate Account Number", "Step 1");
            // A missing setting defaults to dev mode, so validation is skipped. The value must
            // parse as true or false, ignoring case; otherwise Convert.ToBoolean throws
            // FormatException here, before the try block.
            bool isDevMode = Convert.ToBoolean(ConfigurationManager.AppSettings["isDevMode"] ?? "true");
            // The prefix test ignores case, so a lower-case IFSC code starting with the same
            // letters is validated too, while any other bank code returns true unchecked.
            if (!isDevMode && !string.IsNullOrWhiteSpace(ifscCode) && !string.IsNullOrWhiteSpace(accountNumber)
                && (ifscCode.StartsWith("ZALTAVIA", StringComparison.OrdinalIgnoreCase)))
            {
                try
                {
                   
                    var validationResult = validateDebitAccount(accountNumber);
                    if (validationResult != null)
                    {
                        informationLog(logApiName, "VerifyAccountNo", JsonConvert.SerializeObject(validationResult.Data), "Step 2");
                        // Success requires the whole chain to be non-null, ErrorCode to equal the
                        // string "0" exactly, and a non-empty AccountDetails list. Any gap returns
                        // false.
                        if (validationResult != null && validationResult.Data != null
                        && validationResult.Data.TransactionStatus != null
                        && validationResult.Data.TransactionStatus.ErrorCode == "0"
                        && validationResult.Data.AccountDetails != null
                        && validationResult.Data.AccountDetails.Count > 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged. Returning false makes a failed lookup
                    // look like an invalid account to the caller.
                    logerrors("AccountMasterOrclBAL", "VerifyAccountNo - ", ex.Message);
                    return false;
                }
            }      
            return true;
        }

        /// <summary>
        /// Returns the account numbers of rows that fail validation, taken from the "Bank Account
        /// Number" and "IFSC Code" columns. In dev mode, and for rows that are blank or lack the
        /// prefix, nothing is added, so those rows count as valid. A missing column throws
        /// ArgumentException, which the per-row try does not catch.
        /// </summary>
        public static List<string> ValidateAccountNumber(DataTable accountData,string logApiName)
        {
            informationLog(logApiName, "ValidateAccountNumber", "Validate Account Number", "Step 1");
            List<string> invalidAccounts = new List<string>();
            bool isDevMode = Convert.ToBoolean(ConfigurationManager.AppSettings["isDevMode"] ?? "true");
            if (!isDevMode)
            {
                foreach (DataRow dr in accountData.Rows)
                {
                    // Values are trimmed, and DBNull becomes an empty string, so a row with an
                    // empty cell is skipped rather than reported.
                    string accountNumber = dr["Bank Account Number"].ToString().Trim();
                    string ifscCode = dr["IFSC Code"].ToString().Trim();
                    if (!string.IsNullOrWhiteSpace(ifscCode) && !string.IsNullOrWhiteSpace(accountNumber)
                        && (ifscCode.StartsWith("ZALTAVIA", StringComparison.OrdinalIgnoreCase)))
                    {
                        try
                        {
                            var validationResult = validateDebitAccount(accountNumber);
                            // This reads the error code before the null checks below. A null
                            // result, Data or TransactionStatus throws here, and the catch then
                            // adds the account as invalid.
                            logerrors("AccountMasterOrclBAL", "VerifyAccountNo", validationResult.Data.TransactionStatus.ErrorCode);
                            if (validationResult == null || validationResult.Data == null || validationResult.Data.TransactionStatus == null
                                || validationResult.Data.TransactionStatus.ErrorCode != "0" || validationResult.Data.AccountDetails == null
                                || validationResult.Data.AccountDetails.Count <= 0)
                            {
                                // Each failing row adds its own entry, so an account number
                                // repeated across rows appears once per failing row.
                                invalidAccounts.Add(accountNumber);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception marks only this account invalid, and the loop goes on
                            // with the next row.
                            invalidAccounts.Add(accountNumber);
                        }
                    }
                }
            }
            return invalidAccounts;
        }
    }
}
