/*
 * Reads paged report data from Oracle stored procedures and turns each result row into a model
 * list: sweep summaries, user and account audit history, and payment and adjustment transaction
 * reports. Each query method decrypts its incoming ids with DecryptStringAES, puts a new
 * OracleCommand in the shared cmd field, adds named parameters, runs a procedure through
 * ClsOracleDataBase.GetDataTable, then projects the DataTable rows with LINQ. Audit rows pass
 * their old and new values through decrpytValue, which decrypts comma-separated pieces and falls
 * back to the raw text. Every query method logs a failure through CommanCls.logerrors and rethrows
 * it.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;

namespace LMSBankApi.Services
{
    public partial class ReportsOrclBAL
    {
        /// <summary>
        /// Instance-wide command that each query method overwrites with a fresh OracleCommand
        /// before adding parameters, so it only ever holds the parameters of the latest call made
        /// on this instance.
        /// </summary>
        OracleCommand cmd;

        /// <summary>
        /// Gets sweep transaction reports with pagination
        /// </summary>
        /// <param name="UserId">Encrypted user id</param>
        /// <param name="pageNo">Page number for pagination</param>
        /// <param name="pageSize">Number of records per page</param>
        /// <returns>List of sweep transaction reports</returns>
        public List<SweepSummaryReports> GetAllSweepSummaryReports(string UserId, int pageNo, int pageSize)
        {
            try
            {
                DataTable dtResult = null;
                clsEncr encryptDecrypt = new clsEncr();
                // UserId must decrypt to an integer string, because Convert.ToInt32 turns the
                // decrypted text into v_UserId; non-numeric text throws FormatException into the
                // catch, while a null result would become 0.
                UserId = encryptDecrypt.DecryptStringAES(UserId);
                List<SweepSummaryReports> AccountMasterlist = new List<SweepSummaryReports>();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                // pageNo and pageSize are already ints, so Convert.ToInt32 passes them through
                // unchanged; paging itself happens inside the procedure.
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = Convert.ToInt32(pageNo);
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = Convert.ToInt32(pageSize);
                // Only the three input parameters are sent here, and the returned table is named
                // AccountMaster.
                dtResult = ClsOracleDataBase.GetDataTable("SweepSummaryReportsList", cmd, "AccountMaster");

                // With no rows the empty list created above is returned, so callers get an empty
                // list rather than null.
                if (dtResult.Rows.Count > 0)
                {
                    // IntrestRate comes from the IntrestOnSweep app setting, not from the row, so
                    // every row in a result carries the same rate, and a missing setting converts
                    // to 0. DBNull.ToString() is "", so an empty datefilter stays "" while any
                    // other value is reformatted as yyyy-MM-dd. CreatedDate has no such guard and
                    // throws on DBNull. TotalCount is read from each row and holds the overall
                    // count used for paging.
                    AccountMasterlist = dtResult.Rows.Cast<DataRow>().Select(dr => new SweepSummaryReports
                    {
                        CustomerName = dr["CustomerName"].ToString(),
                        FromAccountName = dr["FromAccountName"].ToString(),
                        FromAccountNumber = dr["FromAccountNumber"].ToString(),
                        ToAccountName = dr["ToAccountName"].ToString(),
                        ToAccountNumber = dr["ToAccountNumber"].ToString(),
                        BalanceTransfer = Convert.ToDouble(dr["BalanceTransfer"].ToString()),
                        IntrestType = dr["IntrestType"].ToString(),
                        IntrestRate = Convert.ToDouble(ConfigurationManager.AppSettings["IntrestOnSweep"]),
                        IntrestAmount = Convert.ToDouble(dr["IntrestAmount"]),
                        SweepCharge = Convert.ToDouble(dr["SweepCharge"]),
                        SweepMessage = dr["SweepMessage"].ToString(),
                        SweepStatus = dr["SweepStatus"].ToString(),
                        CreatedDate = Convert.ToDateTime(dr["CreatedDate"].ToString()),
                        datefilter = dr["datefilter"].ToString()=="" ? "" : Convert.ToDateTime(dr["datefilter"]).ToString("yyyy-MM-dd"),
                        UTRNo = dr["UTRNo"].ToString(),
                        StructureType = dr["StructureType"].ToString(),
                        TotalCount = Convert.ToInt32(dr["TotalCount"].ToString())
                    }).ToList();
                }

                return AccountMasterlist;
            }
            catch (Exception ex)
            {
                // Logs with the class and method name, then the bare throw rethrows the same
                // exception with its stack trace intact.
                CommanCls.logerrors("ReportsOrclBAL", "GetAllSweepSummaryReports", ex);
                throw;
            }

        }
        public List<UserAuditReport> GetUserAuditHistory(string UserId, string loginUserId, string createdDate, int pageNo, int pageSize, string actionName = "")
        {
            clsEncr encryptDecrypt;
            try
            {
                encryptDecrypt = new clsEncr();

                DataTable dtResult;
                string userID = "0";
                // Only the literal text "null" skips decryption and leaves userID at "0", which is
                // sent as v_UserId; a real null reference still goes to DecryptStringAES.
                if (UserId != "null")
                {
                    userID = encryptDecrypt.DecryptStringAES(UserId);
                }
                DateTime? createdDateFilter = null;
                // Null, empty, "undefined" or text that DateTime.TryParse rejects under the
                // current culture leaves the filter null, which becomes DBNull.Value below.
                if (!string.IsNullOrEmpty(createdDate) && createdDate != "undefined")
                {
                    DateTime parsedDate;
                    if (DateTime.TryParse(createdDate, out parsedDate))
                    {
                        createdDateFilter = parsedDate;
                    }
                }
                // Unlike UserId, loginUserId is always decrypted, so it must be valid encrypted
                // text for every call.
                loginUserId = encryptDecrypt.DecryptStringAES(loginUserId);

                List<UserAuditReport> AccountMasterlist = new List<UserAuditReport>();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(userID);
                cmd.Parameters.Add("v_userloginId", OracleDbType.Int32).Value = Convert.ToInt32(loginUserId);
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = Convert.ToInt32(pageNo);
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = Convert.ToInt32(pageSize);
                // Casting to object lets the ?? operator choose between a boxed DateTime and
                // DBNull.Value, which have no common type otherwise.
                cmd.Parameters.Add("v_CreatedDate", OracleDbType.Date).Value = (object)createdDateFilter ?? DBNull.Value;
                // The action name, defaulting to "", is turned into the integer v_Action by
                // GetActionNumberByName before it is sent.
                cmd.Parameters.Add("v_Action", OracleDbType.Int32).Value = (object)GetActionNumberByName(actionName);
                // The procedure returns its rows through this output RefCursor, which GetDataTable
                // reads into the table.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dtResult = ClsOracleDataBase.GetDataTable("UDPGetUserAuditHistory", cmd, "reports");

                if (dtResult.Rows.Count > 0)
                {
                    // Names are stored encrypted, so first and last name are decrypted separately
                    // and joined with a space. Old and new values go through decrpytValue, and the
                    // stored action code is turned back into a name with GetAuditActionNameByCode.
                    // createdDate is shown in 12-hour form with AM/PM, such as 05-03-2024 02:30
                    // PM, and is "" for DBNull. DateCreated reads the same column without that
                    // guard, so a DBNull date still throws there.
                    AccountMasterlist = dtResult.Rows.Cast<DataRow>().Select(dr => new UserAuditReport
                    {
                        userName = encryptDecrypt.Decrypt(dr["firstname"].ToString()) + " " + encryptDecrypt.Decrypt(dr["lastname"].ToString()),
                        fieldValue = dr["fieldName"].ToString(),
                        oldValue = decrpytValue(dr["oldValue"].ToString()),
                        newValue = decrpytValue(dr["newValue"].ToString()),
                        action = GetAuditActionNameByCode(dr["action"].ToString()),
                        createdDate = dr["createdDate"].ToString() == "" ? "" : Convert.ToDateTime(dr["createdDate"]).ToString("dd-MM-yyyy hh:mm tt"),
                        modifiedUser = encryptDecrypt.Decrypt(dr["modifiedBy"].ToString()),
                        DateCreated = Convert.ToDateTime(dr["createdDate"]).ToString("yyyy-MM-dd"),
                        TotalCount = Convert.ToInt32(dr["TotalCount"].ToString()),
                    }).ToList();
                }

                return AccountMasterlist;
            }
            catch (Exception ex)
            {
                // The failure is logged under this method's name and rethrown to the caller.
                CommanCls.logerrors("ReportsOrclBAL", "GetUserAuditHistory", ex);
                throw;
            }

        }
        /// <summary>
        /// Works like GetUserAuditHistory, but filters by an encrypted account id and calls
        /// UDPGetAccountAuditHistory with the same paging, date and action parameters.
        /// </summary>
        public List<AccountAuditReport> fnGetAccountAuditHistory(string AccountId, string loginUserId, string createdDate, int pageNo, int PageSize, string actionName = "")
        {
            clsEncr encryptDecrypt;
            try
            {
                encryptDecrypt = new clsEncr();

                DataTable dtResult;

                // There is no "null" shortcut here; AccountId is always decrypted and must convert
                // to an integer for v_AccountId.
                string accountId = encryptDecrypt.DecryptStringAES(AccountId);
                loginUserId = encryptDecrypt.DecryptStringAES(loginUserId);
                List<AccountAuditReport> AccountMasterlist = new List<AccountAuditReport>();
                DateTime? createdDateFilter = null;
                // Same date rule as the user audit query: an empty, "undefined" or unparseable
                // date means no date filter.
                if (!string.IsNullOrEmpty(createdDate) && createdDate != "undefined")
                {
                    DateTime parsedDate;
                    if (DateTime.TryParse(createdDate, out parsedDate))
                    {
                        createdDateFilter = parsedDate;
                    }
                }
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_AccountId", OracleDbType.Int32).Value = Convert.ToInt32(accountId);
                cmd.Parameters.Add("v_userloginId", OracleDbType.Int32).Value = Convert.ToInt32(loginUserId);
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = Convert.ToInt32(pageNo);
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = Convert.ToInt32(PageSize);
                cmd.Parameters.Add("v_CreatedDate", OracleDbType.Date).Value = (object)createdDateFilter ?? DBNull.Value;
                cmd.Parameters.Add("v_Action", OracleDbType.Int32).Value = (object)GetActionNumberByName(actionName);
                // The rows come back through this output cursor, as in the user audit query.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dtResult = ClsOracleDataBase.GetDataTable("UDPGetAccountAuditHistory", cmd, "reports");

                if (dtResult.Rows.Count > 0)
                {
                    // Each row maps like a user audit row, except that the decrypted AccountName
                    // replaces the user's name. The same two date formats apply, and DateCreated
                    // again has no DBNull guard.
                    AccountMasterlist = dtResult.Rows.Cast<DataRow>().Select(dr => new AccountAuditReport
                    {
                        AccountName = encryptDecrypt.Decrypt(dr["AccountName"].ToString()),
                        fieldValue = dr["fieldName"].ToString(),
                        oldValue = decrpytValue(dr["oldValue"].ToString()),
                        newValue = decrpytValue(dr["newValue"].ToString()),
                        action = GetAuditActionNameByCode(dr["action"].ToString()),
                        createdDate = dr["createdDate"].ToString() == "" ? "" : Convert.ToDateTime(dr["createdDate"]).ToString("dd-MM-yyyy hh:mm tt"),
                        modifiedUser = encryptDecrypt.Decrypt(dr["modifiedBy"].ToString()),
                        DateCreated = Convert.ToDateTime(dr["createdDate"]).ToString("yyyy-MM-dd"),
                        TotalCount = Convert.ToInt32(dr["TotalCount"].ToString()),
                    }).ToList();
                }

                return AccountMasterlist;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "fnGetAccountAuditHistory", ex);
                throw;
            }

        }
        /// <summary>
        /// Returns a string in every path, although the return type is dynamic: the decrypted
        /// value, or the original input if anything fails.
        /// </summary>
        public dynamic decrpytValue(string data)
        {
            try
            {
                string dataValue = "";
                clsEncr encryptDecrypt = new clsEncr();
                // A null input throws here, and the catch then returns that null. Text with commas
                // is handled as a list, for example "a,b", which becomes Decrypt(a) + "," +
                // Decrypt(b).
                if (data.Contains(","))
                {
                    string[] value1 = data.Split(',');
                    foreach (var item in value1)
                    {
                        // While the text built so far is still blank, the next decrypted piece
                        // replaces it instead of being appended, so a leading piece that decrypts
                        // to whitespace leaves no leading comma.
                        dataValue = string.IsNullOrWhiteSpace(dataValue) ? encryptDecrypt.Decrypt(item) : dataValue + "," + encryptDecrypt.Decrypt(item);
                    }
                }
                else
                {
                    dataValue = encryptDecrypt.Decrypt(data);
                }
                return dataValue;
            }
            catch (Exception ex)
            {
                // If any single piece fails to decrypt, the whole original input is returned, and
                // the pieces already decrypted are discarded.
                return data;
            }
        }
        public List<PaymentsReports> GetAllPaymentsReports(
            string userId,
            string ulb,
            string debitAccountNumber,
            string creditAccountNumber,
            string fromDate,
            string toDate,
            string status,
            string sortOrder,
            string PageNo,
            string PageSize,
            int isAdjustMent,
            string paymentType,
            string referenceNumber)
        {
            clsEncr encryptDecrypt;
            try
            {
                encryptDecrypt = new clsEncr();
                userId = encryptDecrypt.DecryptStringAES(userId);
                DataTable dtResult;
                List<PaymentsReports> paymentMasterlist = new List<PaymentsReports>();
                cmd = new OracleCommand();

                // Add parameters
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = string.IsNullOrEmpty(userId) ? 0 : Convert.ToInt32(userId);
                // A null ulb becomes 0, but an empty or non-numeric string throws FormatException.
                cmd.Parameters.Add("v_ULB", OracleDbType.Int32).Value = Convert.ToInt32(ulb ?? "0");
                // Account number filters are encrypted before they are sent, matching the rows,
                // whose account numbers come back encrypted and are decrypted during mapping. An
                // empty filter is sent as null.
                cmd.Parameters.Add("v_DebitAccountNumber", OracleDbType.NVarchar2).Value = string.IsNullOrEmpty(debitAccountNumber) ? null : encryptDecrypt.Encrypt(debitAccountNumber);
                cmd.Parameters.Add("v_CreditAccountNumber", OracleDbType.NVarchar2).Value = string.IsNullOrEmpty(creditAccountNumber) ? null : encryptDecrypt.Encrypt(creditAccountNumber);
                // The dates are passed as raw strings, so their format is left to the procedure to
                // interpret.
                cmd.Parameters.Add("v_FromDate", OracleDbType.NVarchar2).Value = fromDate == null ? null : fromDate;
                cmd.Parameters.Add("v_ToDate", OracleDbType.NVarchar2).Value = toDate == null ? null : toDate;
                cmd.Parameters.Add("v_Status", OracleDbType.NVarchar2).Value = status == null ? null : status;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.NVarchar2).Value = sortOrder;
                // The page values arrive as strings; null converts to 0, and non-numeric text
                // throws.
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = Convert.ToInt32(PageNo);
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = Convert.ToInt32(PageSize);
                cmd.Parameters.Add("v_isAdjustMent", OracleDbType.Int32).Value = Convert.ToInt32(isAdjustMent);
                // paymentType is sent as v_reportType, and the procedure's rows return it in the
                // REPORTTYPE column.
                cmd.Parameters.Add("v_reportType", OracleDbType.NVarchar2).Value = paymentType == null ? null : paymentType;
                cmd.Parameters.Add("v_referenceNumber", OracleDbType.NVarchar2).Value = referenceNumber == null ? null : referenceNumber;
                // Output cursor through which ADJUSTMENTSPAYMENTSREPORTS returns the page of rows.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                dtResult = ClsOracleDataBase.GetDataTable("ADJUSTMENTSPAYMENTSREPORTS", cmd, "AccountMaster");

                if (dtResult.Rows.Count > 0)
                {
                    // Account numbers, names and ExecutedBy go through the SafeDecrypt helpers,
                    // and RejectedRemark goes through checkDecrypted. DBNull.ToString() gives "",
                    // so the ?? fallbacks never apply: an empty TotalCount, tds or Amount throws
                    // FormatException, while empty text columns simply stay "". ExecutionDate is
                    // the one date with an explicit DBNull check, and it becomes "" when the
                    // column is null.
                    paymentMasterlist = dtResult.Rows.Cast<DataRow>().Select(dr => new PaymentsReports
                    {
                        PaymentId = Convert.ToInt32(dr["ID"].ToString()),
                        DebitAccountNumber = SafeDecrypt(encryptDecrypt, dr["DebitAccountNumber"].ToString()),
                        CreditAccountNumber = SafeDecrypt(encryptDecrypt, dr["CreditAccountNumber"].ToString()),
                        DebitAccountName = SafeDecrypt(encryptDecrypt, dr["DebitAccountName"].ToString()),
                        CreditAccountName = SafeDecrypt(encryptDecrypt, dr["CreditAccountName"].ToString()),
                        Amount = Convert.ToDouble(dr["Amount"].ToString()),
                        Comments = dr["Comments"].ToString(),
                        RefNo = dr["RefNo"].ToString() ?? "",
                        Status = dr["Status"].ToString(),
                        TransactionStatus = dr["TransactionStatus"].ToString(),
                        ExecutionDate = dr["ExecutionDate"] != DBNull.Value ? Convert.ToDateTime(dr["ExecutionDate"]).ToString("dd-MM-yyyy hh:mm tt") : "",
                        UlbName = dr["ULB"].ToString(),
                        ExecutedBy = SafeDecryptExecutedBy(encryptDecrypt, dr["ExecutedBy"].ToString()),
                        SturctureTypeName = dr["SturctureTypeName"].ToString(),
                        TotalCount = Convert.ToInt32(dr["TotalCount"].ToString() ?? "0"),
                        TDS = Convert.ToDouble(dr["tds"].ToString() ?? "0"),
                        RejectedRemark = checkDecrypted(dr["RejectedRemark"].ToString()),
                        UtrNo = dr["utrnum"].ToString() ?? "",
                        ReportType = dr["REPORTTYPE"].ToString(),
                        NewUTRNo = dr["NEWUTRNO"].ToString(),
                        ReversalRemark = dr["REVERSALREMARK"].ToString(),
                    }).ToList();
                }

                return paymentMasterlist;
            }
            catch (Exception ex)
            {
                // Failures are logged under this method's name and rethrown.
                CommanCls.logerrors("ReportsOrclBAL", "GetAllPaymentsReports", ex);
                throw;
            }
        }

        /// <summary>
        /// Gets adjustment payment transaction reports
        /// </summary>
        /// <param name="userId">User ID for filtering</param>
        /// <param name="debitAccountNumber">Debit account number filter</param>
        /// <param name="creditAccountNumber">Credit account number filter</param>
        /// <param name="fromDate">From date filter</param>
        /// <param name="toDate">To date filter</param>
        /// <param name="status">Status filter</param>
        /// <param name="sortOrder">Sort order</param>
        /// <param name="PageNo">Page number</param>
        /// <param name="PageSize">Page size</param>
        /// <param name="refNo">Reference number filter</param>
        /// <param name="module">Module filter</param>
        /// <param name="PaymentType">Payment type filter</param>
        /// <returns>List of payment reports</returns>
        public List<PaymentsReports> GetAllAdjustmentPaymentTransactionReports(string userId, string debitAccountNumber, string creditAccountNumber, string fromDate, string toDate, string status, string sortOrder, string PageNo, string PageSize, string refNo, string module, string PaymentType)
        {
            clsEncr encryptDecrypt;
            try
            {
                // Works like GetAllPaymentsReports but calls ADJUSTMENTTRANSACTIONREPORTSLIST; it
                // sends no ULB or adjustment flag and adds a PaymentType filter.
                encryptDecrypt = new clsEncr();
                userId = encryptDecrypt.DecryptStringAES(userId);
                DataTable dtResult;
                List<PaymentsReports> paymentMasterlist = new List<PaymentsReports>();
                cmd = new OracleCommand();
                // An empty decrypted id becomes 0, while any other value must be numeric.
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = string.IsNullOrEmpty(userId) ? 0 : Convert.ToInt32(userId);
                cmd.Parameters.Add("v_DebitAccountNumber", OracleDbType.NVarchar2).Value = string.IsNullOrEmpty(debitAccountNumber) ? null : encryptDecrypt.Encrypt(debitAccountNumber);
                cmd.Parameters.Add("v_CreditAccountNumber", OracleDbType.NVarchar2).Value = string.IsNullOrEmpty(creditAccountNumber) ? null : encryptDecrypt.Encrypt(creditAccountNumber);
                cmd.Parameters.Add("v_FromDate", OracleDbType.NVarchar2).Value = fromDate == null ? null : fromDate;
                cmd.Parameters.Add("v_ToDate", OracleDbType.NVarchar2).Value = toDate == null ? null : toDate;
                cmd.Parameters.Add("v_Status", OracleDbType.NVarchar2).Value = status == null ? null : status;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.NVarchar2).Value = sortOrder;
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = Convert.ToInt32(PageNo);
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = Convert.ToInt32(PageSize);
                // module is sent under the v_reportType parameter name, and refNo is sent as
                // v_referenceNumber.
                cmd.Parameters.Add("v_reportType", OracleDbType.NVarchar2).Value = module == null ? null : module;
                cmd.Parameters.Add("v_referenceNumber", OracleDbType.NVarchar2).Value = refNo == null ? null : refNo;
                // Both "undefined" and null are sent as null, so neither one filters by payment
                // type.
                cmd.Parameters.Add("v_PaymentType", OracleDbType.NVarchar2).Value = PaymentType == "undefined" ? null : PaymentType == null ? null : PaymentType;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dtResult = ClsOracleDataBase.GetDataTable("ADJUSTMENTTRANSACTIONREPORTSLIST", cmd, "AccountMaster");

                if (dtResult.Rows.Count > 0)
                {
                    // These columns are read from the transaction queue, not the payment table:
                    // PaymentId comes from TRANSACTIONQUEUEID, ExecutionDate from LASTSTATUSDATE,
                    // and Comments from REVERSALREMARK. SturctureTypeName is always the fixed text
                    // "Fund Trans". As in the payments report, an empty TXNAMOUNT or TotalCount
                    // throws, because the ?? fallbacks never apply.
                    paymentMasterlist = dtResult.Rows.Cast<DataRow>().Select(dr => new PaymentsReports
                    {
                        PaymentId = Convert.ToInt32(dr["TRANSACTIONQUEUEID"].ToString()),
                        DebitAccountNumber = SafeDecrypt(encryptDecrypt, dr["DEBITACCTNO"].ToString()),
                        CreditAccountNumber = SafeDecrypt(encryptDecrypt, dr["CREDITACCTNO"].ToString()),
                        DebitAccountName = SafeDecrypt(encryptDecrypt, dr["DEBITACCNAME"].ToString()),
                        CreditAccountName = SafeDecrypt(encryptDecrypt, dr["CREDITACCNAME"].ToString()),

                        Amount = Convert.ToDouble(dr["TXNAMOUNT"].ToString()),
                        SturctureTypeName = "Fund Trans",
                        RefNo = dr["REFNO"].ToString() ?? "",
                        NewUTRNo = dr["NEWUTRNUMBER"].ToString() ?? "",
                        UtrNo = dr["UTRNUM"].ToString() ?? "",
                        ExecutionDate = dr["LASTSTATUSDATE"] != DBNull.Value ? Convert.ToDateTime(dr["LASTSTATUSDATE"]).ToString("dd-MM-yyyy hh:mm tt") : "",
                        Status = dr["STATUS"].ToString(),
                        TransactionStatus = dr["PAYMENTSTATUS"].ToString(),
                        Comments = dr["REVERSALREMARK"].ToString(),
                        PaymentType = dr["PAYMENTTYPE"].ToString(),
                        TotalCount = Convert.ToInt32(dr["TotalCount"].ToString() ?? "0"),
                    }).ToList();
                }

                return paymentMasterlist;
            }
            catch (Exception ex)
            {
                // The log entry uses the label GetAllPaymentsReports, so failures from this method
                // share a log label with the payments report.
                CommanCls.logerrors("ReportsOrclBAL", "GetAllPaymentsReports", ex);
                throw;
            }
        }
    }
}
