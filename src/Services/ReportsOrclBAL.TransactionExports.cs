/*
 * Records requests for four kinds of report export (transaction, adjustment transaction, AOE and
 * IEC payment, and admin), lists the export files a user has, and opens those files for reading.
 * Each Save method fills the class-level cmd member with filter parameters, hands it with a
 * procedure name and "AccountMaster" to ClsOracleDataBase.GetDataTable, and returns a fixed
 * message. Each listing method decrypts the user id, reads a ref cursor and maps each row to a
 * CreatedDate and a FileName. Each file method reads a folder from app settings, resolves the name
 * inside it with ResolveReportPath, and returns a read-only stream or null.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;

namespace LMSBankApi.Services
{
    public partial class ReportsOrclBAL
    {
        /// <summary>
        /// Queues a transaction report export by passing the filters to the
        /// SaveTransactionExportSweepDetails procedure, then returns a fixed message. A database
        /// failure is logged and rethrown, so the caller gets either that message or an exception,
        /// never both.
        /// </summary>
        public string SaveTransactionReportExportDetails(string debitAccountNumber, string creditAccountNumber, string fromDate, string toDate, string status, string transactionMode, string referenceNumber, string createdBy, string Filename, string ServiceStatus,string TotalCount)
        {
            try
            {
                clsEncr clsEncr = new clsEncr();
                // cmd is the class-level member, not a local, so this assignment replaces whatever
                // command it held before. OracleCommand binds parameters by position unless
                // BindByName is set, so the order of the Add calls below is what the procedure
                // sees, not the names.
                cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                // Account numbers go through clsEncr.Encrypt before binding. The bound value is
                // Encrypt's result, or null when Encrypt returns null.
                cmd.Parameters.Add("v_DebitAccountNumber", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (clsEncr.Encrypt(debitAccountNumber) == null ? (object)null : clsEncr.Encrypt(debitAccountNumber));
                cmd.Parameters.Add("v_CreditAccountNumber", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (clsEncr.Encrypt(creditAccountNumber) == null ? (object)null : clsEncr.Encrypt(creditAccountNumber));
                // Dates, status, mode and reference travel as plain strings; a null argument stays
                // null rather than becoming an empty string, and no date format is checked here.
                cmd.Parameters.Add("v_FromDate", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (fromDate == null ? (object)null : fromDate);
                cmd.Parameters.Add("v_ToDate", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (toDate == null ? (object)null : toDate);
                cmd.Parameters.Add("v_Status", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (status == null ? (object)null : status);
                cmd.Parameters.Add("v_TransactionMode", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (transactionMode == null ? (object)null: transactionMode);
                cmd.Parameters.Add("v_ReferenceNumber", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (referenceNumber == null ? (object)null : referenceNumber);
                // This uses the Add(name, value) overload, so the Oracle type is taken from the
                // value. A null or empty createdBy is sent as DBNull.Value; otherwise the argument
                // is passed through DecryptStringAES first, so callers must supply it in the form
                // that method accepts.
                cmd.Parameters.Add("v_CreatedBy", (string.IsNullOrEmpty(createdBy) != true) ? (object)(clsEncr.DecryptStringAES(createdBy)) : DBNull.Value);
                cmd.Parameters.Add("v_Filename", "");
                cmd.Parameters.Add("v_ServiceStatus", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (ServiceStatus == null ? (object)null : ServiceStatus);
                // The total count is bound as a Varchar2 string, so the caller decides its
                // formatting.
                cmd.Parameters.Add("v_TotalCount", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (TotalCount == null ? (object)null : TotalCount);

                // The procedure name and cmd go to ClsOracleDataBase.GetDataTable together with
                // "AccountMaster", as in every Save method here.
                DataTable dt = ClsOracleDataBase.GetDataTable("SaveTransactionExportSweepDetails", cmd, "AccountMaster");
            }
            catch (Exception ex)
            {
                // Logged under this class and method name, then rethrown with a bare throw so the
                // original stack trace is kept; the message below is reached only when no
                // exception occurs.
                CommanCls.logerrors("ReportsOrclBAL", "SaveTransactionReportExportDetails", ex);
                throw;
            }
            return "Please come after sometime.";
        }


        /// <summary>
        /// Same flow as SaveTransactionReportExportDetails, but for adjustment transactions: a
        /// payment type takes the place of the transaction mode and the procedure is
        /// SAVEADJUSTMENTTRANSACTIONEXPORTDETAILS.
        /// </summary>
        public string SaveAdjustmentTransactionReportExportDetails(string debitAccountNumber, string creditAccountNumber, string fromDate, string toDate, string PaymentType,string status,
            string referenceNumber,  string createdBy, string Filename, string ServiceStatus, string TotalCount)
        {
            try
            {
                clsEncr clsEncr = new clsEncr();
                cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                cmd.Parameters.Add("v_DebitAccountNumber", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (clsEncr.Encrypt(debitAccountNumber) == null ? (object)null : clsEncr.Encrypt(debitAccountNumber));
                cmd.Parameters.Add("v_CreditAccountNumber", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (clsEncr.Encrypt(creditAccountNumber) == null ? (object)null : clsEncr.Encrypt(creditAccountNumber));
                cmd.Parameters.Add("v_FromDate", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (fromDate == null ? (object)null : fromDate);
                cmd.Parameters.Add("v_ToDate", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (toDate == null ? (object)null : toDate);
                cmd.Parameters.Add("v_Status", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (status == null ? (object)null : status);
                // Bound after v_Status even though PaymentType comes before status in the method
                // signature; with positional binding the order of this list is what counts.
                cmd.Parameters.Add("v_PaymentType", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (PaymentType == null ? (object)null : PaymentType);
                cmd.Parameters.Add("v_ReferenceNumber", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (referenceNumber == null ? (object)null : referenceNumber);
                cmd.Parameters.Add("v_CreatedBy", (string.IsNullOrEmpty(createdBy) != true) ? (object)(clsEncr.DecryptStringAES(createdBy)) : DBNull.Value);
                cmd.Parameters.Add("v_Filename", "");
                cmd.Parameters.Add("v_ServiceStatus", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (ServiceStatus == null ? (object)null : ServiceStatus);
                cmd.Parameters.Add("v_TotalCount", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (TotalCount == null ? (object)null : TotalCount);

                DataTable dt = ClsOracleDataBase.GetDataTable("SAVEADJUSTMENTTRANSACTIONEXPORTDETAILS", cmd, "AccountMaster");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "SaveTransactionReportExportDetails", ex);
                throw;
            }
            return "Please come after sometime.";
        }

        /// <summary>
        /// Lists the transaction export files recorded for one user. UserId arrives in the form
        /// DecryptStringAES accepts and is decrypted before binding. Errors never propagate: they
        /// are logged and lstbank is returned, which is still the empty list unless the mapping
        /// finished, so callers cannot tell a failure from a user with no files.
        /// </summary>
        public List<TransactionExportSweepTransactionQueue> GetTransactionExportSweepReportUser(string UserId)
        {
            LMSBankApi.DAL.clsEncr clsEncr = new LMSBankApi.DAL.clsEncr();
            List<TransactionExportSweepTransactionQueue> lstbank = new List<TransactionExportSweepTransactionQueue>();
            try
            {
                UserId = clsEncr.DecryptStringAES(UserId);
                // The command here is a local, disposed when the block ends, unlike the
                // class-level one the Save methods assign.
                using (Oracle.ManagedDataAccess.Client.OracleCommand cmd = new Oracle.ManagedDataAccess.Client.OracleCommand())
                {
                    cmd.CommandText = "GetTransactionExportReportUser";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("v_UserId", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = UserId;
                    // The procedure's rows come back through this output ref cursor.
                    cmd.Parameters.Add("p_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                    DataTable dt = ClsOracleDataBase.GetDataTable(cmd);
                    // With no rows the empty list created above is returned, never null.
                    if (dt.Rows.Count > 0)
                    {
                        // CREATEDDATE is formatted as two-digit day and month, four-digit year and
                        // a 12-hour clock with the current culture's AM/PM marker, so a time of
                        // 13:05:09 shows as 01:05:09 PM; a null date becomes "". FILENAME uses
                        // ToString, so a DBNull there also yields an empty string.
                        lstbank = dt.Rows.Cast<DataRow>().Select(dr => new TransactionExportSweepTransactionQueue()
                        {
                            CreatedDate = dr["CREATEDDATE"] != DBNull.Value ? Convert.ToDateTime(dr["CREATEDDATE"]).ToString("dd-MM-yyyy hh:mm:ss tt") : "",
                            FileName = dr["FILENAME"].ToString(),
                        }).ToList();
                    }
                }
                return lstbank;
            }
            catch (Exception ex)
            {

                CommanCls.logerrors("ReportsOrclBAL", "GetTransactionExportSweepReportUser", ex);
                return lstbank;
            }
        }

        /// <summary>
        /// Same as GetTransactionExportSweepReportUser, for adjustment export files through
        /// GETADJUSTMENTTRANSACTIONEXPORTREPORTUSER; rows map to the same two values and errors are
        /// likewise logged and answered with the empty list.
        /// </summary>
        public List<AdjustmentTransactionExportTransactionQueue> GetAdjustmentTransactionExportReportUser(string UserId)
        {
            LMSBankApi.DAL.clsEncr clsEncr = new LMSBankApi.DAL.clsEncr();
            List<AdjustmentTransactionExportTransactionQueue> lstbank = new List<AdjustmentTransactionExportTransactionQueue>();
            try
            {
                UserId = clsEncr.DecryptStringAES(UserId);
                using (Oracle.ManagedDataAccess.Client.OracleCommand cmd = new Oracle.ManagedDataAccess.Client.OracleCommand())
                {
                    cmd.CommandText = "GETADJUSTMENTTRANSACTIONEXPORTREPORTUSER ";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("v_UserId", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = UserId;
                    cmd.Parameters.Add("p_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                    DataTable dt = ClsOracleDataBase.GetDataTable(cmd);
                    if (dt.Rows.Count > 0)
                    {
                        lstbank = dt.Rows.Cast<DataRow>().Select(dr => new AdjustmentTransactionExportTransactionQueue()
                        {
                            CreatedDate = dr["CREATEDDATE"] != DBNull.Value ? Convert.ToDateTime(dr["CREATEDDATE"]).ToString("dd-MM-yyyy hh:mm:ss tt") : "",
                            FileName = dr["FILENAME"].ToString(),
                        }).ToList();
                    }
                }
                return lstbank;
            }
            catch (Exception ex)
            {

                CommanCls.logerrors("ReportsOrclBAL", "GetTransactionExportSweepReportUser", ex);
                return lstbank;
            }
        }

        /// <summary>
        /// Opens a generated transaction report for reading. It returns null when the
        /// TransactionReport setting is missing or empty, when the name resolves outside that
        /// folder, or when no file is there. Any other error, including a null filename, is wrapped
        /// in an Exception whose InnerException is the original. The caller owns the returned
        /// stream and must dispose it.
        /// </summary>
        public System.IO.FileStream GetFileStreamAsyncTransactionReport(string filename)
        {
            try
            {
                string SFTPTransaction = ConfigurationManager.AppSettings["TransactionReport"];
                if (string.IsNullOrEmpty(SFTPTransaction))
                    return null;
                // ResolveReportPath returns null for names such as "..\a.csv" that leave the
                // configured folder; the null check below relies on that.
                string FilePath = ResolveReportPath(SFTPTransaction, filename);
                // This FileStream constructor shares the file for reading only, so other readers
                // can open it while the caller holds the stream, but writers cannot.
                if (FilePath != null && File.Exists(FilePath))
                {
                    // Create and return a FileStream to the file
                    return new FileStream(FilePath, FileMode.Open, FileAccess.Read);
                }
                else
                {
                    // File doesn't exist, return null
                    return null;
                }
            }
            catch (Exception ex)
            {
                // The outer message is generic, so callers that need the cause must look at
                // InnerException.
                throw new Exception("An error occurred while accessing the file", ex);
            }
        }

        /// <summary>
        /// Same as GetFileStreamAsyncTransactionReport, but the folder comes from the
        /// ExportAdjustTransactionReport setting.
        /// </summary>
        public System.IO.FileStream GetFileStreamAsyncAdjustmentTransactionReport(string filename)
        {
            try
            {
                string SFTPTransaction = ConfigurationManager.AppSettings["ExportAdjustTransactionReport"];
                if (string.IsNullOrEmpty(SFTPTransaction))
                    return null;
                string FilePath = ResolveReportPath(SFTPTransaction, filename);
                if (FilePath != null && File.Exists(FilePath))
                {
                    // Create and return a FileStream to the file
                    return new FileStream(FilePath, FileMode.Open, FileAccess.Read);
                }
                else
                {
                    // File doesn't exist, return null
                    return null;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("An error occurred while accessing the file", ex);
            }
        }

        /// <summary>
        /// Records an AOE and IEC payment export request through SAVEAOEANDIECPAYMENTEXPORTDETAILS.
        /// It follows the other Save methods but starts with a v_UlbName parameter and has no mode,
        /// payment type or reference filter; errors are logged and rethrown.
        /// </summary>
        public string SaveAOEANDIECReportExportDetails(string ulbName, string debitAccountNumber, string creditAccountNumber, string fromDate, string toDate, string status, string createdBy, string Filename, string ServiceStatus, string TotalCount)
        {
            try
            {
                clsEncr clsEncr = new clsEncr();
                cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                // ulbName is bound as given and comes first in positional order, ahead of the
                // account numbers.
                cmd.Parameters.Add("v_UlbName", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (ulbName == null ? null : ulbName);
                cmd.Parameters.Add("v_DebitAccountNumber", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (clsEncr.Encrypt(debitAccountNumber) == null ? (object)null : clsEncr.Encrypt(debitAccountNumber));
                cmd.Parameters.Add("v_CreditAccountNumber", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (clsEncr.Encrypt(creditAccountNumber) == null ? (object)null : clsEncr.Encrypt(creditAccountNumber));
                cmd.Parameters.Add("v_FromDate", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (fromDate == null ? (object)null : fromDate);
                cmd.Parameters.Add("v_ToDate", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (toDate == null ? (object)null : toDate);
                cmd.Parameters.Add("v_Status", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (status == null ? (object)null : status);
                cmd.Parameters.Add("v_CreatedBy", (string.IsNullOrEmpty(createdBy) != true) ? (object)(clsEncr.DecryptStringAES(createdBy)) : DBNull.Value);
                cmd.Parameters.Add("v_Filename", "");
                cmd.Parameters.Add("v_ServiceStatus", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (ServiceStatus == null ? (object)null : ServiceStatus);
                cmd.Parameters.Add("v_TotalCount", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (TotalCount == null ? (object)null : TotalCount);

                DataTable dt = ClsOracleDataBase.GetDataTable("SAVEAOEANDIECPAYMENTEXPORTDETAILS", cmd, "AccountMaster");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "SaveAOEANDIECReportExportDetails", ex);
                throw;
            }
            return "Please come after sometime.";
        }


        /// <summary>
        /// Lists a user's AOE and IEC payment export files through
        /// GETEXPORTAOEIECPAYMENTREPORTUSER, with the same user id decryption, date format and
        /// log-and-return-list error handling as the other listing methods.
        /// </summary>
        public List<ExportAOEANDIECTransactionQueue> GetTransactionExportAOEANDIECReportUser(string UserId)
        {
            LMSBankApi.DAL.clsEncr clsEncr = new LMSBankApi.DAL.clsEncr();
            List<ExportAOEANDIECTransactionQueue> lstbank = new List<ExportAOEANDIECTransactionQueue>();
            try
            {
                UserId = clsEncr.DecryptStringAES(UserId);
                using (Oracle.ManagedDataAccess.Client.OracleCommand cmd = new Oracle.ManagedDataAccess.Client.OracleCommand())
                {
                    cmd.CommandText = "GETEXPORTAOEIECPAYMENTREPORTUSER";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("v_UserId", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = UserId;
                    cmd.Parameters.Add("p_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                    DataTable dt = ClsOracleDataBase.GetDataTable(cmd);
                    if (dt.Rows.Count > 0)
                    {
                        lstbank = dt.Rows.Cast<DataRow>().Select(dr => new ExportAOEANDIECTransactionQueue()
                        {
                            CreatedDate = dr["CREATEDDATE"] != DBNull.Value ? Convert.ToDateTime(dr["CREATEDDATE"]).ToString("dd-MM-yyyy hh:mm:ss tt") : "",
                            FileName = dr["FILENAME"].ToString(),
                        }).ToList();
                    }
                }
                return lstbank;
            }
            catch (Exception ex)
            {

                CommanCls.logerrors("ReportsOrclBAL", "GetTransactionExportAOEANDIECReportUser", ex);
                return lstbank;
            }
        }


        /// <summary>
        /// Opens an AOE and IEC payment report from the folder named by the AOEandIECPaymentReport
        /// setting, with the same null returns and wrapped errors as the other file methods.
        /// </summary>
        public System.IO.FileStream GetFileStreamAsyncAOEANDIECReport(string filename)
        {
            try
            {
                string SFTPTransaction = ConfigurationManager.AppSettings["AOEandIECPaymentReport"];
                if (string.IsNullOrEmpty(SFTPTransaction))
                    return null;
                string FilePath = ResolveReportPath(SFTPTransaction, filename);
                if (FilePath != null && File.Exists(FilePath))
                {
                    // Create and return a FileStream to the file
                    return new FileStream(FilePath, FileMode.Open, FileAccess.Read);
                }
                else
                {
                    // File doesn't exist, return null
                    return null;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("An error occurred while accessing the file", ex);
            }
        }

        /// <summary>
        /// Records an admin report export through SaveExportAdminDetails. Its parameters are those
        /// of the transaction Save method without mode and reference, so v_CreatedBy directly
        /// follows v_Status in positional order.
        /// </summary>
        public string SaveAdminReportExportDetails(string debitAccountNumber, string creditAccountNumber, string fromDate, string toDate, string status, string createdBy, string Filename, string ServiceStatus, string TotalCount)
        {
            try
            {
                clsEncr clsEncr = new clsEncr();
                cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                cmd.Parameters.Add("v_DebitAccountNumber", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (clsEncr.Encrypt(debitAccountNumber) == null ? (object)null : clsEncr.Encrypt(debitAccountNumber));
                cmd.Parameters.Add("v_CreditAccountNumber", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (clsEncr.Encrypt(creditAccountNumber) == null ? (object)null : clsEncr.Encrypt(creditAccountNumber));
                cmd.Parameters.Add("v_FromDate", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (fromDate == null ? (object)null : fromDate);
                cmd.Parameters.Add("v_ToDate", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (toDate == null ? (object)null : toDate);
                cmd.Parameters.Add("v_Status", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (status == null ? (object)null : status);               
                cmd.Parameters.Add("v_CreatedBy", (string.IsNullOrEmpty(createdBy) != true) ? (object)(clsEncr.DecryptStringAES(createdBy)) : DBNull.Value);
                cmd.Parameters.Add("v_Filename", "");
                cmd.Parameters.Add("v_ServiceStatus", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (ServiceStatus == null ? (object)null : ServiceStatus);
                cmd.Parameters.Add("v_TotalCount", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = (TotalCount == null ? (object)null : TotalCount);

                DataTable dt = ClsOracleDataBase.GetDataTable("SaveExportAdminDetails", cmd, "AccountMaster");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "SaveAdminReportExportDetails", ex);
                throw;
            }
            return "Please come after sometime.";
        }


        /// <summary>
        /// Lists a user's admin export files through GetExportAdminReportUser; a failure is logged
        /// and yields the empty list.
        /// </summary>
        public List<ExportAdminTransactionQueue> GetTransactionExportAdminReportUser(string UserId)
        {
            LMSBankApi.DAL.clsEncr clsEncr = new LMSBankApi.DAL.clsEncr();
            List<ExportAdminTransactionQueue> lstbank = new List<ExportAdminTransactionQueue>();
            try
            {
                UserId = clsEncr.DecryptStringAES(UserId);
                using (Oracle.ManagedDataAccess.Client.OracleCommand cmd = new Oracle.ManagedDataAccess.Client.OracleCommand())
                {
                    cmd.CommandText = "GetExportAdminReportUser";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("v_UserId", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = UserId;
                    cmd.Parameters.Add("p_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                    DataTable dt = ClsOracleDataBase.GetDataTable(cmd);
                    if (dt.Rows.Count > 0)
                    {
                        lstbank = dt.Rows.Cast<DataRow>().Select(dr => new ExportAdminTransactionQueue()
                        {
                            CreatedDate = dr["CREATEDDATE"] != DBNull.Value ? Convert.ToDateTime(dr["CREATEDDATE"]).ToString("dd-MM-yyyy hh:mm:ss tt") : "",
                            FileName = dr["FILENAME"].ToString(),
                        }).ToList();
                    }
                }
                return lstbank;
            }
            catch (Exception ex)
            {

                CommanCls.logerrors("ReportsOrclBAL", "GetTransactionExportAdminReportUser", ex);
                return lstbank;
            }
        }


        /// <summary>
        /// Opens an admin report; its folder comes from the MonitoringandSupervisionPaymentReport
        /// setting, so moving the admin exports means changing that setting.
        /// </summary>
        public System.IO.FileStream GetFileStreamAsyncAdminReport(string filename)
        {
            try
            {
                string SFTPTransaction = ConfigurationManager.AppSettings["MonitoringandSupervisionPaymentReport"];
                if (string.IsNullOrEmpty(SFTPTransaction))
                    return null;
                string FilePath = ResolveReportPath(SFTPTransaction, filename);
                if (FilePath != null && File.Exists(FilePath))
                {
                    // Create and return a FileStream to the file
                    return new FileStream(FilePath, FileMode.Open, FileAccess.Read);
                }
                else
                {
                    // File doesn't exist, return null
                    return null;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("An error occurred while accessing the file", ex);
            }
        }

        /// <summary>
        /// Turns filename into an absolute path under baseFolder, or null if the result would lie
        /// outside it. With a base of C:\Reports, "a.csv" gives C:\Reports\a.csv, while "..\a.csv"
        /// gives C:\a.csv, which fails the prefix test and yields null. A rooted filename makes
        /// Path.Combine ignore the base, and it is likewise rejected unless it points inside the
        /// folder.
        /// </summary>
        private static string ResolveReportPath(string baseFolder, string filename)
        {
            // A relative baseFolder is resolved against the process's current directory.
            string root = Path.GetFullPath(baseFolder);
            // The trailing separator keeps a sibling folder such as C:\ReportsOld from passing the
            // prefix test against C:\Reports.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            // GetFullPath collapses "." and ".." segments, so the check below sees the real
            // target. An empty filename resolves to the folder itself, which passes here but then
            // fails File.Exists in the callers.
            string fullPath = Path.GetFullPath(Path.Combine(root, filename));
            // The comparison ignores case, so a path differing from the configured folder only in
            // letter case still counts as inside it. A null filename makes Path.Combine throw
            // ArgumentNullException, which the calling methods wrap.
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
        }

    }
}
