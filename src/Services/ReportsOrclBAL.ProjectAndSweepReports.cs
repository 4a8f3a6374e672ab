/*
 * Reads paged payment and sweep report rows from Oracle stored procedures, turns them into model
 * lists, and triggers fresh status checks for queued fund transfers. Each report method decrypts
 * the AES-encrypted user id and encrypts the account filters. It then fills the class-level cmd
 * field with input parameters and an output ref cursor and maps the returned DataTable rows. Along
 * the way, encrypted columns pass through SafeDecrypt or SafeDecryptExecutedBy, which only decrypt
 * text that IsBase64String accepts. The status-check methods decrypt an id, load queued requests
 * from PostingSchedular.PaymentsServices, query and write back each one's status, and return the
 * last status seen. Errors are logged through CommanCls.logerrors and rethrown, except in
 * GetExportSweepReportUser, which logs and returns its list.
 */
using LMSBankApi.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Http.Filters;
using LMSBankApi.DAL;
using Oracle.ManagedDataAccess.Client;
using System.Security.Cryptography;
using Newtonsoft.Json;
using LMSBankApi.Services;


namespace LMSBankApi.Services
{
    public partial class ReportsOrclBAL
    {
        // Method to get all payment reports for PROJECT
        public List<PaymentsReports> GetProjectPaymentReportData(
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
     int isAdjustMent)
        {
            try
            {
                // Returns one page of PROJECT payment rows from ADJUSTMENTSPAYMENTSREPORTS. An
                // empty result gives an empty list, never null, and any failure is logged and
                // rethrown to the caller.
                clsEncr encryptDecrypt = new clsEncr();
                DataTable dataTable;
                List<PaymentsReports> paymentsReports = new List<PaymentsReports>();
                // Replaces the class-level cmd for this call. OracleCommand binds parameters by
                // position unless BindByName is set, so keep the Add order below in step with the
                // procedure's parameter list.
                cmd = new OracleCommand();

                // userId arrives AES-encrypted. The decrypted text must parse as an integer, and a
                // null or empty result is sent as 0 on the next line.
                userId = encryptDecrypt.DecryptStringAES(userId);

                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = string.IsNullOrEmpty(userId) ? 0 : Convert.ToInt32(userId);
                // A null ulb is sent as 0, but an empty or non-numeric string makes
                // Convert.ToInt32 throw a FormatException, which is logged and rethrown.
                cmd.Parameters.Add("v_ULB", OracleDbType.Int32).Value = Convert.ToInt32(ulb ?? "0");
                // Account filters are encrypted before binding, so the procedure compares them
                // against encrypted stored values. An empty filter is sent as null.
                cmd.Parameters.Add("v_DebitAccountNumber", OracleDbType.NVarchar2).Value = string.IsNullOrEmpty(debitAccountNumber) ? null : encryptDecrypt.Encrypt(debitAccountNumber);
                cmd.Parameters.Add("v_CreditAccountNumber", OracleDbType.NVarchar2).Value = string.IsNullOrEmpty(creditAccountNumber) ? null : encryptDecrypt.Encrypt(creditAccountNumber);
                cmd.Parameters.Add("v_FromDate", OracleDbType.NVarchar2).Value = fromDate == null ? null : fromDate;
                cmd.Parameters.Add("v_ToDate", OracleDbType.NVarchar2).Value = toDate == null ? null : toDate;
                cmd.Parameters.Add("v_Status", OracleDbType.NVarchar2).Value = status == null ? null : status;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.NVarchar2).Value = sortOrder;
                // Convert.ToInt32 turns a null PageNo or PageSize into 0 and throws on text that
                // is not a number.
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = Convert.ToInt32(PageNo);
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = Convert.ToInt32(PageSize);
                cmd.Parameters.Add("v_isAdjustMent", OracleDbType.Int32).Value = Convert.ToInt32(isAdjustMent);

                // Parameter for Report Type
                cmd.Parameters.Add("v_reportType", OracleDbType.NVarchar2).Value = "PROJECT";

                // The rows come back through this output ref cursor parameter rather than through
                // a return value.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;


                dataTable = ClsOracleDataBase.GetDataTable("ADJUSTMENTSPAYMENTSREPORTS", cmd, "AccountMaster");

                // Every column read by the mapping below must exist in the cursor, or the DataRow
                // indexer throws. DBNull cells become empty strings through ToString. A null ID,
                // Amount or TotalCount therefore reaches Convert as an empty string and throws a
                // FormatException.
                if (dataTable.Rows.Count > 0)
                {
                    // Encrypted columns go through SafeDecrypt, which leaves plain text untouched,
                    // and ExecutedBy goes through SafeDecryptExecutedBy to handle its two-part
                    // form. ExecutionDate uses a 12-hour clock with the current culture's AM/PM
                    // designator, so 14:05 shows as 02:05 PM, and a DBNull date gives an empty
                    // string.
                    paymentsReports = dataTable.Rows.Cast<DataRow>().Select(dr => new PaymentsReports()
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
                        ReportType = dr["REPORTTYPE"].ToString()
                    }).ToList();
                }

                return paymentsReports;
            }
            catch (Exception ex)
            {
                // The error is logged under the name GetAllPaymentsReports, and the bare throw
                // rethrows it with its original stack trace.
                CommanCls.logerrors("ReportsOrclBAL", "GetAllPaymentsReports", ex);
                throw;
            }
        }

        public List<PaymentsReports> GetAllProjectPaymentsReports(string userId, string ulb, string childULB, string debitAccountNumber, string creditAccountNumber, string fromDate, string toDate, string status, string sortOrder, string PageNo, string PageSize, int isAdjustMent)
        {
            try
            {
                // Returns one page of rows from PAYMENTSREPORTSLIST. Unlike
                // GetProjectPaymentReportData, it adds a child ULB filter, sends no report type,
                // and also maps DebitDate and ChildULBName.
                clsEncr encryptDecrypt = new clsEncr();
                DataTable GetAllSweepReportsReports;
                List<PaymentsReports> paymentsReports = new List<PaymentsReports>();
                cmd = new OracleCommand();
                userId = encryptDecrypt.DecryptStringAES(userId);
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = string.IsNullOrEmpty(userId) ? 0 : Convert.ToInt32(userId);
                cmd.Parameters.Add("v_ULB", OracleDbType.Int32).Value = Convert.ToInt32(ulb == null ? "0" : ulb);
                // Unlike ulb, childULB treats an empty string as 0 as well as null, so only
                // non-numeric text throws here.
                cmd.Parameters.Add("v_ChildULB", OracleDbType.Int32).Value = string.IsNullOrEmpty(childULB) ? 0 : Convert.ToInt32(childULB);
                cmd.Parameters.Add("v_DebitAccountNumber", OracleDbType.NVarchar2).Value = string.IsNullOrEmpty(debitAccountNumber) ? null : encryptDecrypt.Encrypt(debitAccountNumber);
                cmd.Parameters.Add("v_CreditAccountNumber", OracleDbType.NVarchar2).Value = string.IsNullOrEmpty(creditAccountNumber) ? null : encryptDecrypt.Encrypt(creditAccountNumber);
                cmd.Parameters.Add("v_FromDate", OracleDbType.NVarchar2).Value = fromDate == null ? null : fromDate;
                cmd.Parameters.Add("v_ToDate", OracleDbType.NVarchar2).Value = toDate == null ? null : toDate;
                cmd.Parameters.Add("v_Status", OracleDbType.NVarchar2).Value = status == null ? null : status;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.NVarchar2).Value = sortOrder;
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = Convert.ToInt32(PageNo);
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = Convert.ToInt32(PageSize);
                cmd.Parameters.Add("v_isAdjustMent", OracleDbType.Int32).Value = Convert.ToInt32(isAdjustMent);
                // This procedure also returns its rows through an output ref cursor named
                // v_cursor.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                GetAllSweepReportsReports = ClsOracleDataBase.GetDataTable("PAYMENTSREPORTSLIST", cmd, "AccountMaster");
                if (GetAllSweepReportsReports.Rows.Count > 0)
                {
                    // Shared columns are mapped the same way as in GetProjectPaymentReportData.
                    // DebitDate is formatted like ExecutionDate, and a DBNull CHILDULBNAME becomes
                    // an empty string.
                    paymentsReports = (from DataRow dr in GetAllSweepReportsReports.Rows
                                       select new PaymentsReports()
                                       {
                                           PaymentId = Convert.ToInt32(dr["ID"].ToString()),
                                           DebitAccountNumber = SafeDecrypt(encryptDecrypt, dr["DebitAccountNumber"].ToString()),
                                           CreditAccountNumber = SafeDecrypt(encryptDecrypt, dr["CreditAccountNumber"].ToString()),
                                           DebitAccountName = SafeDecrypt(encryptDecrypt, dr["DebitAccountName"].ToString()),
                                           CreditAccountName = SafeDecrypt(encryptDecrypt, dr["CreditAccountName"].ToString()),
                                           Amount = Convert.ToDouble(dr["Amount"].ToString()),
                                           Comments = dr["Comments"].ToString(),
                                           RefNo = dr["RefNo"].ToString() == null ? "" : dr["RefNo"].ToString(),
                                           Status = dr["Status"].ToString(),
                                           TransactionStatus = dr["TransactionStatus"].ToString(),
                                           ExecutionDate = dr["ExecutionDate"] != DBNull.Value ? Convert.ToDateTime(dr["ExecutionDate"]).ToString("dd-MM-yyyy hh:mm tt") : "",
                                           DebitDate = dr["DebitDate"] != DBNull.Value ? Convert.ToDateTime(dr["DebitDate"]).ToString("dd-MM-yyyy hh:mm tt") : "",
                                           UlbName = dr["ULB"].ToString(),
                                           ChildULBName = dr["CHILDULBNAME"] != DBNull.Value ? dr["CHILDULBNAME"].ToString() : "",
                                           ExecutedBy = SafeDecryptExecutedBy(encryptDecrypt, dr["ExecutedBy"].ToString()),
                                           SturctureTypeName = dr["SturctureTypeName"].ToString(),
                                           TotalCount = Convert.ToInt32(dr["TotalCount"].ToString() == null ? "0" : dr["TotalCount"].ToString()),
                                           TDS = Convert.ToDouble(dr["tds"].ToString() == null ? "0" : dr["tds"].ToString()),
                                           RejectedRemark = checkDecrypted(dr["RejectedRemark"].ToString()),
                                           UtrNo = dr["utrnum"].ToString() == null ? "" : dr["utrnum"].ToString(),
                                       }).ToList();
                }
                return paymentsReports;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "GetAllPaymentsReports", ex);
                throw;
            }
        }



        // Helper method to safely decrypt only encrypted data
        private string SafeDecrypt(clsEncr encryptDecrypt, string encryptedValue)
        {
            // Null and empty input is returned unchanged without any decoding attempt.
            if (string.IsNullOrEmpty(encryptedValue))
                return encryptedValue;

            // Only values that decode as Base64 are passed to Decrypt. Digit-only text can pass
            // too: an 8-character value such as 12345678 is valid Base64, so it is handed to
            // Decrypt, and if Decrypt throws, the catch below returns it unchanged.
            try
            {
                // Check if the value looks like encrypted data (Base64)
                if (IsBase64String(encryptedValue) && encryptedValue.Length % 4 == 0)
                {
                    // The decrypted text replaces the stored value only when Decrypt returns
                    // without throwing.
                    return encryptDecrypt.Decrypt(encryptedValue);
                }
                else
                {
                    // Return as-is if it doesn't look encrypted
                    return encryptedValue;
                }
            }
            catch (CryptographicException)
            {
                // Cryptographic error - return original value
                return encryptedValue;
            }
            catch (Exception)
            {
                // Any other error - return original value
                return encryptedValue;
            }
        }

        /// <summary>
        /// Decrypts an ExecutedBy value stored either as one encrypted token or as two tokens
        /// joined by a single space. For anything else, or on any exception, it returns the
        /// original text.
        /// </summary>
        private string SafeDecryptExecutedBy(clsEncr encryptDecrypt, string executedByValue)
        {
            if (string.IsNullOrEmpty(executedByValue))
                return executedByValue;

            // The whole-value test runs first, and the value is split on spaces only when that
            // test fails.
            try
            {
                // Check if it's a single encrypted value
                if (IsBase64String(executedByValue) && executedByValue.Length % 4 == 0)
                {
                    return encryptDecrypt.Decrypt(executedByValue);
                }
                else
                {
                    // Check if it's two encrypted values separated by space
                    string[] parts = executedByValue.Split(' ');
                    // Exactly two parts, both Base64, are decrypted and rejoined with one space;
                    // for example AAAA BBBB splits into two 4-character parts. A value with three
                    // parts, or with a plain-text part, comes back whole. If either Decrypt
                    // throws, the catch returns the full original rather than a half-decrypted
                    // string.
                    if (parts.Length == 2 &&
                        IsBase64String(parts[0]) && IsBase64String(parts[1]) &&
                        parts[0].Length % 4 == 0 && parts[1].Length % 4 == 0)
                    {
                        return encryptDecrypt.Decrypt(parts[0]) + " " + encryptDecrypt.Decrypt(parts[1]);
                    }
                    else
                    {
                        // Not encrypted or mixed content
                        return executedByValue;
                    }
                }
            }
            catch (CryptographicException)
            {
                // Cryptographic error - return original value
                return executedByValue;
            }
            catch (Exception)
            {
                // Any other error - return original value
                return executedByValue;
            }
        }

        // Helper method to check whether a string is valid Base64
        private bool IsBase64String(string base64)
        {
            // The length test rejects most plain text before the trial decode. A 3-character value
            // such as abc fails here without being decoded.
            if (string.IsNullOrEmpty(base64) || base64.Length % 4 != 0)
                return false;

            try
            {
                // Convert.FromBase64String throws a FormatException on characters or padding
                // outside Base64. The catch turns any exception into false, so this check never
                // throws to its callers.
                Convert.FromBase64String(base64);
                return true;
            }
            catch
            {
                return false;
            }
        }

        // Helper method to safely encrypt parameters only when needed
        private string EncryptParameter(clsEncr encryptDecrypt, string value)
        {
            // Null or empty input becomes null so it binds as a database null. A value that
            // already decodes as Base64 is taken as encrypted and returned as is, so 1234 (four
            // valid Base64 characters) is passed through unencrypted. All other text goes through
            // Encrypt.
            if (string.IsNullOrEmpty(value))
                return null;

            // If already encrypted (Base64 format), return as-is
            if (IsBase64String(value) && value.Length % 4 == 0)
            {
                return value;
            }
            else
            {
                // Not encrypted, encrypt it
                return encryptDecrypt.Encrypt(value);
            }
        }

        /// <summary>
        /// Returns one page of sweep rows from SweepReportsList. Unlike the payment reports, it
        /// calls Decrypt directly, so a column value Decrypt cannot handle ends the whole call
        /// through the catch below.
        /// </summary>
        public List<SweepReports> GetAllSweepReports(string userId, string debitAccountNumber, string creditAccountNumber, string fromDate, string toDate, string status, string sortOrder, string PageNo, string PageSize)
        {
            try
            {
                clsEncr encryptDecrypt = new clsEncr();
                DataTable GetAllSweepReportsReports;
                userId = encryptDecrypt.DecryptStringAES(userId);
                List<SweepReports> sweepReports = new List<SweepReports>();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = string.IsNullOrEmpty(userId) ? 0 : Convert.ToInt32(userId);
                // Encrypt is called twice, once for the null test and once for the value, and a
                // null result is bound as null. Unlike the payment reports, an empty filter is
                // still passed to Encrypt.
                cmd.Parameters.Add("v_DebitAccountNumber", OracleDbType.NVarchar2).Value = encryptDecrypt.Encrypt(debitAccountNumber) == null ? null : encryptDecrypt.Encrypt(debitAccountNumber);
                cmd.Parameters.Add("v_CreditAccountNumber", OracleDbType.NVarchar2).Value = encryptDecrypt.Encrypt(creditAccountNumber) == null ? null : encryptDecrypt.Encrypt(creditAccountNumber);
                cmd.Parameters.Add("v_FromDate", OracleDbType.NVarchar2).Value = fromDate == null ? null : fromDate;
                cmd.Parameters.Add("v_ToDate", OracleDbType.NVarchar2).Value = toDate == null ? null : toDate;
                cmd.Parameters.Add("v_Status", OracleDbType.NVarchar2).Value = status == null ? null : status;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.NVarchar2).Value = sortOrder;
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = Convert.ToInt32(PageNo);
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = Convert.ToInt32(PageSize);
                // This procedure's output cursor is named p_cursor rather than v_cursor.
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                GetAllSweepReportsReports = ClsOracleDataBase.GetDataTable("SweepReportsList", cmd, "AccountMaster");
                if (GetAllSweepReportsReports.Rows.Count > 0)
                {
                    foreach (DataRow dr in GetAllSweepReportsReports.Rows)
                    {
                        SweepReports sweepReport = new SweepReports();
                        // A DBNull Id becomes an empty string through ToString, not null, so the
                        // null test does not apply and Convert.ToInt32 throws. The same holds for
                        // Amount, TotalCount and Step below.
                        sweepReport.SweepId = Convert.ToInt32(dr["Id"].ToString() == null ? "0" : dr["Id"].ToString());
                        // Decrypt runs twice for each of these columns, and a null result becomes
                        // an empty string.
                        sweepReport.DebitAccountNumber = encryptDecrypt.Decrypt(dr["DebitAccountNumber"].ToString()) == null ? "" : encryptDecrypt.Decrypt(dr["DebitAccountNumber"].ToString());
                        sweepReport.CreditAccountNumber = encryptDecrypt.Decrypt(dr["CreditAccountNumber"].ToString()) == null ? "" : encryptDecrypt.Decrypt(dr["CreditAccountNumber"].ToString());
                        sweepReport.DebitAccountName = encryptDecrypt.Decrypt(dr["DebitAccountName"].ToString()) == null ? "" : encryptDecrypt.Decrypt(dr["DebitAccountName"].ToString());
                        sweepReport.CreditAccountName = encryptDecrypt.Decrypt(dr["CreditAccountName"].ToString()) == null ? "" : encryptDecrypt.Decrypt(dr["CreditAccountName"].ToString());
                        sweepReport.Amount = Convert.ToDouble(dr["Amount"].ToString() == null ? "0" : dr["Amount"].ToString());
                        sweepReport.Comments = dr["Comments"].ToString() == null ? "" : dr["Comments"].ToString();
                        sweepReport.RefNo = dr["RefNo"].ToString() == null ? "" : dr["RefNo"].ToString();
                        sweepReport.Status = dr["Status"].ToString() == null ? "" : dr["Status"].ToString();
                        // Uses the same 12-hour format as the payment reports, and a DBNull date
                        // gives an empty string.
                        sweepReport.ExecutionDate = dr["ExecutionDate"] != DBNull.Value ? Convert.ToDateTime(dr["ExecutionDate"]).ToString("dd-MM-yyyy hh:mm tt") : "";
                        sweepReport.TotalCount = Convert.ToInt32(dr["TotalCount"].ToString() == null ? "0" : dr["TotalCount"].ToString());
                        sweepReport.Step = Convert.ToInt32(dr["Step"].ToString() == null ? "0" : dr["Step"].ToString());
                        sweepReport.SturctureTypeName = dr["SturctureTypeName"].ToString() == null ? "" : dr["SturctureTypeName"].ToString();
                        sweepReports.Add(sweepReport);
                    }
                }
                return sweepReports;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "GetAllSweepReports", ex);
                throw;
            }
        }

        /// <summary>
        /// Sends export filter values to SaveExportSweepDetails and then returns a fixed wait
        /// message, whatever the procedure returns.
        /// </summary>
        public string SaveExportDetails(string debitAccountNumber, string creditAccountNumber, string fromDate, string toDate, string status, string createdBy, string Filename, string ServiceStatus, string TotalCount)
        {
            try
            {
                clsEncr encryptDecrypt = new clsEncr();
                DataTable dt;
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_DebitAccountNumber", OracleDbType.NVarchar2).Value = encryptDecrypt.Encrypt(debitAccountNumber) == null ? null : encryptDecrypt.Encrypt(debitAccountNumber);
                cmd.Parameters.Add("v_CreditAccountNumber", OracleDbType.NVarchar2).Value = encryptDecrypt.Encrypt(creditAccountNumber) == null ? null : encryptDecrypt.Encrypt(creditAccountNumber);
                cmd.Parameters.Add("v_FromDate", OracleDbType.NVarchar2).Value = fromDate == null ? null : fromDate;
                cmd.Parameters.Add("v_ToDate", OracleDbType.NVarchar2).Value = toDate == null ? null : toDate;
                cmd.Parameters.Add("v_Status", OracleDbType.NVarchar2).Value = status == null ? null : status;
                // createdBy is AES-decrypted before binding, and an empty value becomes DBNull.
                // This parameter and v_Filename use the Add(name, value) overload, so their Oracle
                // types are inferred from the values. v_Filename always receives an empty string.
                cmd.Parameters.Add("v_CreatedBy", string.IsNullOrEmpty(createdBy) ? (object)DBNull.Value : encryptDecrypt.DecryptStringAES(createdBy));
                cmd.Parameters.Add("v_Filename", (object)"");
                cmd.Parameters.Add("v_ServiceStatus", OracleDbType.NVarchar2).Value = ServiceStatus == null ? null : ServiceStatus;
                cmd.Parameters.Add("v_TotalCount", OracleDbType.NVarchar2).Value = TotalCount == null ? null : TotalCount;
                dt = ClsOracleDataBase.GetDataTable("SaveExportSweepDetails", cmd, "AccountMaster");
                return "Please come after sometime.";
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "GetAllSweepReports", ex);
                throw;
            }

        }

        /// <summary>
        /// Lists the export files queued for a user by GetExportSweepReportUser. Unlike the other
        /// methods it does not rethrow: on any error it logs and returns the list as it stands,
        /// which is empty unless the failure came after mapping.
        /// </summary>
        public List<ExportSweepTransactionQueue> GetExportSweepReportUser(string UserId)
        {
            clsEncr encryptDecrypt = new clsEncr();
            List<ExportSweepTransactionQueue> exportSweepTransactionQueues = new List<ExportSweepTransactionQueue>();
            try
            {
                UserId = encryptDecrypt.DecryptStringAES(UserId);
                // A local command in a using block shadows the shared cmd field and is disposed at
                // the end of the block. It sets its own procedure name and command type because it
                // uses the GetDataTable overload that takes only the command.
                using (OracleCommand cmd = new OracleCommand())
                {
                    cmd.CommandText = "GetExportSweepReportUser";
                    cmd.CommandType = CommandType.StoredProcedure;
                    // The decrypted user id is bound as text here, not as Int32 as in the report
                    // methods, so it is never parsed.
                    cmd.Parameters.Add("v_UserId", OracleDbType.NVarchar2).Value = UserId;
                    cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    DataTable DataTable = ClsOracleDataBase.GetDataTable(cmd);
                    if (DataTable.Rows.Count > 0)
                    {
                        exportSweepTransactionQueues = (from DataRow dr in DataTable.Rows
                                                        select
                                                        new ExportSweepTransactionQueue()
                                                        {
                                                            // CREATEDDATE keeps seconds in its format, unlike
                                                            // the report dates, and a DBNull value gives an
                                                            // empty string.
                                                            CreatedDate = dr["CREATEDDATE"] != DBNull.Value ? Convert.ToDateTime(dr["CREATEDDATE"]).ToString("dd-MM-yyyy hh:mm:ss tt") : "",
                                                            FileName = dr["FILENAME"].ToString()
                                                        }).ToList();
                    }
                }
                return exportSweepTransactionQueues;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "GetExportSweepReportUser", ex);
                return exportSweepTransactionQueues;
            }
        }

        /// <summary>
        /// Re-checks the transfer status of every queued request found for the decrypted Id and the
        /// istds flag, writing each fresh result back through updateTransactionQueue.
        /// </summary>
        public string CheckStatusPosting(string Id, int istds)
        {
            try
            {
                clsEncr encryptDecrypt = new clsEncr();
                Id = encryptDecrypt.DecryptStringAES(Id);
                PostingSchedular.PaymentsServices services = new PostingSchedular.PaymentsServices();
                string status = "";
                // A null Id is sent as 0. Empty or non-numeric text makes Convert.ToInt32 throw,
                // and the exception is logged and rethrown.
                List<FundTransferRequest> fundTransferRequests = services.getTransactionQueueStatusCheck(Convert.ToInt32(Id == null ? "0" : Id), istds);
                CommanCls.logerrors("ReportsOrclBAL", "CheckStatusPosting", "Status Check Running");
                // status is overwritten on each pass, so only the last request's result is
                // returned. For example, if the second of two responses has a transactionStatus
                // containing Invalid User Reference Number, that transactionStatus text is
                // returned instead of its status. With no requests the method returns an empty
                // string.
                if (fundTransferRequests.Count > 0)
                {
                    foreach (FundTransferRequest item in fundTransferRequests)
                    {
                        // Each response is written to the queue before the loop moves on. If a
                        // later item fails, the earlier updates stay in place, and the exception
                        // is logged and rethrown.
                        FundTranResponse fundTranResponse = services.fundTransferStatusCheck(item);
                        services.updateTransactionQueue(item.TransactionQueueId, fundTranResponse.apiblob, fundTranResponse.apirequestblob, fundTranResponse.status, fundTranResponse.transactionStatus, fundTranResponse.refNo, item.transactionMode, 2, fundTranResponse.UtrRefNo, fundTranResponse.TranRefNo);
                        if (fundTranResponse.transactionStatus.Contains("Invalid User Reference Number"))
                        {
                            status = fundTranResponse.transactionStatus;
                        }
                        else
                        {
                            status = fundTranResponse.status;
                        }
                    }
                    CommanCls.logerrors("ReportsOrclBAL", "CheckStatusPosting", "Status Check Completed");
                    return status;
                }
                return "";
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "CheckStatusPosting", ex);
                throw;
            }
        }
        /// <summary>
        /// Follows the same flow as CheckStatusPosting, but the queued requests are looked up by
        /// transaction id through getTransactionQueueStatusCheckByTransactionId.
        /// </summary>
        public string CheckStatusPostingByTransactionId(string Id, int istds)
        {
            try
            {
                clsEncr encryptDecrypt = new clsEncr();
                Id = encryptDecrypt.DecryptStringAES(Id);
                PostingSchedular.PaymentsServices services = new PostingSchedular.PaymentsServices();
                string status = "";
                List<FundTransferRequest> fundTransferRequests = services.getTransactionQueueStatusCheckByTransactionId(Convert.ToInt32(Id == null ? "0" : Id), istds);
                CommanCls.logerrors("ReportsOrclBAL", "TransactionCheckStatusPostin", "Status Check Running");
                if (fundTransferRequests.Count > 0)
                {
                    foreach (FundTransferRequest item in fundTransferRequests)
                    {
                        FundTranResponse fundTranResponse = services.fundTransferStatusCheck(item);
                        // Serialising the response for the information log has its own try. A
                        // logging or serialisation failure therefore cannot stop the queue update
                        // that follows.
                        try
                        {
                            CommanCls.informationLog("ReportsOrclBAL", "CheckStatusPostingByTransactionId", "ftretval - " + JsonConvert.SerializeObject(fundTranResponse), "813");
                        }
                        catch (Exception) { }
                        services.updateTransactionQueue(item.TransactionQueueId, fundTranResponse.apiblob, fundTranResponse.apirequestblob, fundTranResponse.status, fundTranResponse.transactionStatus, fundTranResponse.refNo, item.transactionMode, 2, fundTranResponse.UtrRefNo, fundTranResponse.TranRefNo);
                        if (fundTranResponse.transactionStatus.Contains("Invalid User Reference Number"))
                        {
                            status = fundTranResponse.transactionStatus;
                        }
                        else
                        {
                            status = fundTranResponse.status;
                        }
                    }
                    CommanCls.logerrors("ReportsOrclBAL", "TransactionCheckStatusPostin", "Status Check Completed");
                    return status;
                }
                return "";
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "TransactionCheckStatusPostin", ex);
                throw;
            }
        }

        /// <summary>
        /// Sweep variant of the status check. Requests come from
        /// getTransactionQueueStatusCheckSweep with no istds flag, and results go to
        /// updateTransactionQueueSweep, which takes no UTR or transaction reference numbers.
        /// </summary>
        public string CheckStatusPostingSweep(string Id)
        {
            try
            {
                clsEncr encryptDecrypt = new clsEncr();
                Id = encryptDecrypt.DecryptStringAES(Id);
                PostingSchedular.PaymentsServices services = new PostingSchedular.PaymentsServices();
                string status = "";
                List<FundTransferRequest> fundTransferRequests = services.getTransactionQueueStatusCheckSweep(Convert.ToInt32(Id == null ? "0" : Id));
                CommanCls.logerrors("ReportsOrclBAL", "CheckStatusPosting", "Status Check Running");
                if (fundTransferRequests.Count > 0)
                {
                    foreach (FundTransferRequest item in fundTransferRequests)
                    {
                        FundTranResponse fundTranResponse = services.fundTransferStatusCheck(item);
                        // The same last-item-wins rule as in CheckStatusPosting applies, so only
                        // the final request's status or invalid-reference text is returned.
                        services.updateTransactionQueueSweep(item.TransactionQueueId, fundTranResponse.apiblob, fundTranResponse.apirequestblob, fundTranResponse.status, fundTranResponse.transactionStatus, fundTranResponse.refNo, item.transactionMode, 2);
                        if (fundTranResponse.transactionStatus.Contains("Invalid User Reference Number"))
                        {
                            status = fundTranResponse.transactionStatus;
                        }
                        else
                        {
                            status = fundTranResponse.status;
                        }
                    }
                    CommanCls.logerrors("ReportsOrclBAL", "CheckStatusPosting", "Status Check Completed");
                    return status;
                }
                return "";
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "CheckStatusPosting", ex);
                throw;
            }
        }
    }
}
