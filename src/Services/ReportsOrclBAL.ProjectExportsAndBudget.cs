/*
 * Records project-report export requests, lists the export files a user has produced, reads budget
 * figures by financial year, and opens exported report files from a configured folder. Database
 * work goes through ClsOracleDataBase.GetDataTable with stored procedure names, and each
 * caller-supplied user id arrives AES-encrypted and is decrypted with clsEncr before it is bound.
 * The two list readers log failures and hand back whatever list they hold, which is empty on
 * error. The save method logs and rethrows, and the file reader wraps any exception in a new one.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Web.Http;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Dynamic;
using System.DirectoryServices.ActiveDirectory;
using System.DirectoryServices.AccountManagement;

namespace LMSBankApi.Services
{
    public partial class ReportsOrclBAL
    {
        /// <summary>
        /// Each method below declares its own clsEncr local, which hides this field inside those
        /// methods.
        /// </summary>
        clsEncr decrypt = new clsEncr();
        #region ProjectReport
        /// <summary>
        /// Binds the request to SaveExportProjectDetails on the shared cmd field rather than a
        /// local command. Account numbers are encrypted before binding and createdBy is decrypted,
        /// so the caller sends plain account numbers but an encrypted creator id. A database
        /// failure is logged and rethrown, so callers see the exception rather than the message.
        /// </summary>
        public string SaveProjectReportExportDetails(string ulbName, string Childid, string debitAccountNumber,
            string creditAccountNumber, string fromDate, string toDate, string status, string createdBy, string Filename, string ServiceStatus,string TotalCount)
        {
            try
            {
                LMSBankApi.DAL.clsEncr decrypt = new LMSBankApi.DAL.clsEncr();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_UlbName", OracleDbType.Varchar2).Value = (string)ulbName ?? null;
                cmd.Parameters.Add("v_CHILDID", OracleDbType.Varchar2).Value = (string)Childid ?? null;
                cmd.Parameters.Add("v_DebitAccountNumber", OracleDbType.Varchar2).Value = (string)decrypt.Encrypt(debitAccountNumber) ?? null;
                cmd.Parameters.Add("v_CreditAccountNumber", OracleDbType.Varchar2).Value = (string)decrypt.Encrypt(creditAccountNumber) ?? null;
                cmd.Parameters.Add("v_FromDate", OracleDbType.Varchar2).Value = (string)fromDate ?? null;
                cmd.Parameters.Add("v_ToDate", OracleDbType.Varchar2).Value = (string)toDate ?? null;
                cmd.Parameters.Add("v_Status", OracleDbType.Varchar2).Value = (string)status ?? null;
                // An empty or null createdBy binds DBNull instead of being passed to
                // DecryptStringAES.
                cmd.Parameters.Add("v_CreatedBy", !string.IsNullOrEmpty(createdBy) ? decrypt.DecryptStringAES(createdBy) : (object)DBNull.Value);
                // The Filename argument is not bound; this parameter always receives an empty
                // string.
                cmd.Parameters.Add("v_Filename", "");
                cmd.Parameters.Add("v_ServiceStatus", OracleDbType.Varchar2).Value = (string)ServiceStatus ?? null;
                cmd.Parameters.Add("v_TotalCount", OracleDbType.Varchar2).Value = (string)TotalCount ?? null;
                DataTable dt = ClsOracleDataBase.GetDataTable("SaveExportProjectDetails", cmd, "AccountMaster");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "SaveAdminReportExportDetails", ex);
                throw;
            }
            // Every successful call returns this same text, whatever the procedure did.
            return "Please come after sometime.";
        }
        /// <summary>
        /// Decrypts the user id, runs GetExportProjectReportUser with a ref cursor output, and maps
        /// each row to its creation time and file name.
        /// </summary>
        public List<Models.ExportProjectTransactionQueue> GetTransactionExportProjectReportUser(string UserId)
        {
            clsEncr decrypt = new clsEncr();
            List<Models.ExportProjectTransactionQueue> lstAdmin = new List<Models.ExportProjectTransactionQueue>();
            try
            {
                // Decryption is inside the try, so an id that fails to decrypt is logged and
                // yields an empty list.
                UserId = decrypt.DecryptStringAES(UserId);
                using (OracleCommand cmd = new OracleCommand())
                {
                    cmd.CommandText = "GetExportProjectReportUser";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("v_UserId", OracleDbType.Varchar2).Value = (string)UserId ?? null;
                    // The ref cursor output is where GetDataTable reads the procedure's rows from.
                    cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    DataTable dataTable = ClsOracleDataBase.GetDataTable(cmd);
                    // With zero rows the list stays empty rather than null. CREATEDDATE uses a
                    // 12-hour clock with an AM/PM marker, so 14:05:09 becomes 02:05:09 PM under an
                    // English culture; a null date gives an empty string, and FILENAME's ToString
                    // turns DBNull into an empty string.
                    if (dataTable.Rows.Count > 0)
                        lstAdmin = dataTable.Rows.Cast<DataRow>().Select(dr => new Models.ExportProjectTransactionQueue()
                        {
                            CreatedDate = dr["CREATEDDATE"] != DBNull.Value ? Convert.ToDateTime(dr["CREATEDDATE"]).ToString("dd-MM-yyyy hh:mm:ss tt") : "",
                            FileName = (dr["FILENAME"]).ToString(),
                            

                        }).ToList<Models.ExportProjectTransactionQueue>();
                }
                return lstAdmin;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "GetTransactionExportProjectReportUser", ex);
                return lstAdmin;
            }
        }
        /// <summary>
        /// Runs GetBudgetReportFinancialYearWise for the decrypted user, year and ULB name and maps
        /// each row into one BUDGETFINANCIALYEARWISE.
        /// </summary>
        public List<BUDGETFINANCIALYEARWISE> GetBudgetReportFinancialYearWise(string UserId,string financialYear, string ULBNAME)
        {
            clsEncr decrypt = new clsEncr();
            List<BUDGETFINANCIALYEARWISE> lstAdmin = new List<BUDGETFINANCIALYEARWISE>();
            try
            {
                UserId = decrypt.DecryptStringAES(UserId);
                using (OracleCommand cmd = new OracleCommand())
                {
                    cmd.CommandText = "GetBudgetReportFinancialYearWise";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("v_UserId", OracleDbType.Varchar2).Value = (string)UserId ?? null;
                    cmd.Parameters.Add("v_financialYear", OracleDbType.Varchar2).Value = (string)financialYear ?? null;
                    cmd.Parameters.Add("v_ULBNAME", OracleDbType.Varchar2).Value = (string)ULBNAME ?? null;
                    cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    DataTable dataTable = ClsOracleDataBase.GetDataTable(cmd);
                    // Each numeric column maps DBNull to 0, so a missing amount cannot be told
                    // apart from a real zero. Several property names differ from their columns,
                    // such as MsAllcoatedAmount from MSALLOCATEDAMT and PreviousYearMonitoringAmt
                    // from PYMonitoringUnutilizedAmt.
                    if (dataTable.Rows.Count > 0)
                        lstAdmin = dataTable.Rows.Cast<DataRow>().Select(dr => new BUDGETFINANCIALYEARWISE()
                        {
                            financialYear = (dr["financialYear"]).ToString(),
                            ULBNAME = (dr["ULBNAME"]).ToString(),
                            SanctionedAmount = dr["SANCTIONEDAMOUNT"] != DBNull.Value ? Convert.ToDecimal(dr["SANCTIONEDAMOUNT"]) : 0,
                            AllocatedAmount = dr["ALLOCATEDAMOUNT"] != DBNull.Value ? Convert.ToDecimal(dr["ALLOCATEDAMOUNT"]) : 0,
                            ProjectAllocatedAmount = dr["PROJECTALLOCATEDAMOUNT"] != DBNull.Value ? Convert.ToDecimal(dr["PROJECTALLOCATEDAMOUNT"]) : 0,
                            ProjectOutstandingAmount = dr["PROJECTOUTSTANDINGAMT"] != DBNull.Value ? Convert.ToDecimal(dr["PROJECTOUTSTANDINGAMT"]) : 0,
                            AeoAllocatedAmount = dr["AEOALLOCATEDAMOUNT"] != DBNull.Value ? Convert.ToDecimal(dr["AEOALLOCATEDAMOUNT"]) : 0,
                            IecAllocatedAmount = dr["IECALLOCATEDAMOUNT"] != DBNull.Value ? Convert.ToDecimal(dr["IECALLOCATEDAMOUNT"]) : 0,
                            MsAllcoatedAmount = dr["MSALLOCATEDAMT"] != DBNull.Value ? Convert.ToDecimal(dr["MSALLOCATEDAMT"]) : 0,
                            PreviousYearAOEUnutilizedAmt = dr["PYAOEUnutilizedAmount"] != DBNull.Value ? Convert.ToDecimal(dr["PYAOEUnutilizedAmount"]) : 0,
                            PreviousYearIECUnutilizedAmt = dr["PYIECUnutilizedAmount"] != DBNull.Value ? Convert.ToDecimal(dr["PYIECUnutilizedAmount"]) : 0,
                            PreviousYearMonitoringAmt = dr["PYMonitoringUnutilizedAmt"] != DBNull.Value ? Convert.ToDecimal(dr["PYMonitoringUnutilizedAmt"]) : 0,
                            PreviousYearUtilzedAmount = dr["PREVIOUSYEARUTILZEDAMOUNT"] != DBNull.Value ? Convert.ToDecimal(dr["PREVIOUSYEARUTILZEDAMOUNT"]) : 0,
                            TotalCount = dr["TOTALCOUNT"] != DBNull.Value ? Convert.ToInt32 (dr["TOTALCOUNT"]) : 0,
                            USER_ULBID = dr["USER_ULBID"] != DBNull.Value ? Convert.ToInt32(dr["USER_ULBID"]) : 0,


                        }).ToList<BUDGETFINANCIALYEARWISE>();
                }
                return lstAdmin;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "GetBudgetReportFinancialYearWise", ex);
                return lstAdmin;
            }
        }
        /// <summary>
        /// Returns an open read-only stream for a file under the ProjectPaymentReport folder, or
        /// null when the setting is missing, the resolved path leaves that folder, or the file does
        /// not exist.
        /// </summary>
        public FileStream GetFileStreamAsyncProjectReport(string filename)
        {
            try
            {

                string basePath = System.Configuration.ConfigurationManager.AppSettings["ProjectPaymentReport"];

                if (string.IsNullOrEmpty(basePath))
                {
                    return null;
                }

                // Resolving the base to a full path lets the prefix check below compare like with
                // like.
                string baseFullPath = Path.GetFullPath(basePath);
                // The trailing separator stops a sibling such as D:\ReportsOld from passing as a
                // prefix match for D:\Reports.
                if (!baseFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    baseFullPath += Path.DirectorySeparatorChar;
                }

                // GetFullPath collapses relative segments, so with base D:\Reports\ a name of
                // ..\x.txt resolves to D:\x.txt. A rooted name replaces the base entirely in
                // Path.Combine.
                string filePath = Path.GetFullPath(Path.Combine(baseFullPath, filename));

                // A resolved path outside the base folder, such as D:\x.txt, returns null instead
                // of opening anything.
                if (!filePath.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }

                if (File.Exists(filePath))
                {
                    // The stream is returned open, so the caller must dispose it to release the
                    // file handle.
                    return new FileStream(filePath, FileMode.Open, FileAccess.Read);
                }

                return null;
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception under a general message.
                throw new Exception("An error occurred while accessing the file", ex);
            }
        }
        #endregion
    }
}
