/*
 * Fetches paged audit-history rows for payees, work orders, roles and two kinds of admin or
 * expense payees from Oracle stored procedures, and also builds an interest chart series and opens
 * sweep report files. Each audit method decrypts the AES-encrypted ids it receives and turns an
 * optional date string into a nullable date. It then binds its filters onto a new command stored
 * in the class-level cmd and reads the procedure's ref cursor through
 * ClsOracleDataBase.GetDataTable on the "reports" connection. Each row becomes a model, with
 * numeric action codes turned into names by GetAuditActionNameByCode and name filters turned into
 * codes by GetActionNumberByName. Failures are logged through CommanCls.logerrors and rethrown.
 */
using LMSBankApi.Common;
using LMSBankApi.DAL;
using LMSBankApi.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;

namespace LMSBankApi.Services
{
    public partial class ReportsOrclBAL
    {
        /// <summary>
        /// Returns one page of payee audit entries. Every filter is optional except loginUserId,
        /// which must decrypt to an integer, or Convert.ToInt32 throws and the error is logged and
        /// rethrown. Because no BindByName is set, ODP.NET binds these parameters by position, so
        /// the order of the Add calls below must follow the procedure's parameter order.
        /// </summary>
        public List<PayeeAuditHistory> GetPayeeAuditHistory(string PayeeId,  string loginUserId,string createdDate, int pageNo, int pageSize,string payeeName, string action)
        {
            try
            {
                clsEncr encryptDecrypt = new clsEncr();
                string PayId = "0";
                // This compares against the literal text "null" as sent by a client, not a null
                // reference, and that text maps the payee id to 0. Any other value, including an
                // empty one, goes through DecryptStringAES.
                if (PayeeId != "null")
                {
                    PayId = encryptDecrypt.DecryptStringAES(PayeeId);
                }
                DateTime? DateCreated = null;
                DataTable dt = new DataTable();

                // An empty date, the text "undefined" or any text that DateTime.TryParse rejects
                // under the current culture all leave DateCreated null, so the procedure receives
                // no date filter instead of an error.
                if (!string.IsNullOrEmpty(createdDate) && createdDate != "undefined")
                {
                    if (DateTime.TryParse(createdDate, out DateTime parsedDate))
                    {
                        DateCreated = parsedDate;
                    }
                }
                loginUserId = encryptDecrypt.DecryptStringAES(loginUserId);
                List<PayeeAuditHistory> ds = new List<PayeeAuditHistory>();
                // Each call replaces the class-level command before binding, so no parameters from
                // an earlier call remain.
                cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                cmd.Parameters.Add("v_payeeId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(PayId);
                cmd.Parameters.Add("v_userloginId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(loginUserId);
                // The cast to object is needed because DateTime? and DBNull have no common type
                // for ??. A null date boxes to null and falls through to DBNull.Value.
                cmd.Parameters.Add("v_createdDate", Oracle.ManagedDataAccess.Client.OracleDbType.Date).Value = (object)DateCreated ?? DBNull.Value;
                cmd.Parameters.Add("v_pageNo", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(pageNo);
                cmd.Parameters.Add("v_pageSize", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(pageSize);
                // The name filter is encrypted before binding, so the procedure matches it against
                // the encrypted form of stored payee names.
                cmd.Parameters.Add("v_payeeName", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = encryptDecrypt.Encrypt(payeeName);
                // Blank or unrecognised action names bind as a null Int32, which means no action
                // filter.
                cmd.Parameters.Add("v_Action", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = GetActionNumberByName(action);

                // The procedure returns its rows through this output ref cursor, and GetDataTable
                // reads them into dt.
                cmd.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("UDPGETPAYEEMASTERAUDITHISTORY", cmd, "reports");

                // With zero rows the empty list built above is returned, never null.
                if (dt.Rows.Count > 0)
                {
                    // DBNull.ToString() gives "", so a missing createdDate becomes "" in both date
                    // fields instead of failing in Convert.ToDateTime. Otherwise createdDate is
                    // shown as "dd-MM-yyyy hh:mm tt", where 14:05 becomes 02:05 PM, and
                    // DateCreated is "yyyy-MM-dd". TotalCount is read from each row, and an empty
                    // value there makes Convert.ToInt32 throw.
                    ds = (from DataRow dr in dt.Rows
                          select new PayeeAuditHistory
                          {
                              // checkDecrypted is used for the name and the old and new values, so
                              // a value that fails to decrypt is shown as it is stored instead of
                              // aborting the page.
                              PayeeName = checkDecrypted(dr["payeename"].ToString()),
                              fieldValue = dr["fieldName"].ToString(),
                              oldValue = checkDecrypted(dr["oldValue"].ToString()),
                              newValue = checkDecrypted(dr["newValue"].ToString()),
                              action = GetAuditActionNameByCode(dr["action"].ToString()),
                              createdDate = dr["createdDate"].ToString() ==""? "": Convert.ToDateTime(dr["createdDate"]).ToString("dd-MM-yyyy hh:mm tt"),
                              modifiedUser = encryptDecrypt.Decrypt(dr["modifiedBy"].ToString()),
                              DateCreated = dr["createdDate"].ToString() == "" ? "" : Convert.ToDateTime(dr["createdDate"]).ToString("yyyy-MM-dd"),
                              TotalCount = Convert.ToInt32(dr["TotalCount"].ToString()),
                          }).ToList();
                }
                return ds;

            }
            catch (Exception ex)
            {
                // The plain throw keeps the original stack trace after logging, so callers still
                // see the real failure.
                CommanCls.logerrors("ReportsOrclBAL", "GetPayeeAuditHistory", ex);
                throw;
            }
        }

        /// <summary>
        /// Converts a stored action code to a display name and is the reverse of
        /// GetActionNumberByName, so "Add" becomes 3 and maps back to "Add". A blank code gives "".
        /// Any other unknown code, such as "7", is shown as "Edit".
        /// </summary>
        private string GetAuditActionNameByCode(string code)
        {
            string action = "";

            if (!string.IsNullOrWhiteSpace(code))
            {
                switch (code.Trim())
                {
                    case "1": action = "Edit"; break;
                    case "2": action = "Delete"; break;
                    case "3": action = "Add"; break;
                    case "4": action = "Upload"; break;
                    default: action = "Edit"; break;
                }

            }

            return action;
        }
        /// <summary>
        /// Tries Decrypt and, if it throws, returns the input unchanged. This lets columns that
        /// hold a mix of encrypted and plain text be shown without failing. It only catches
        /// exceptions: a decrypt that succeeds returns whatever Decrypt produced.
        /// </summary>
        public string checkDecrypted(string data)
        {
            try
            {
                clsEncr encryptDecrypt = new clsEncr();
                return encryptDecrypt.Decrypt(data);

            }catch  {
                
                return data;
            }
        }
        /// <summary>
        /// Work-order audit page. Unlike the payee methods, WorkOrderId arrives as plain integer
        /// text and is not decrypted: a blank id becomes "0" and then 0, and "12" becomes 12.
        /// Non-numeric text throws in Convert.ToInt32. Parameters bind by position, so the Add
        /// order must match UDPGetWorkOrderAuditHistory.
        /// </summary>
        public List<WorkOrderAuditReport> fnGetWorkOrderAuditHistory(string WorkOrderId, string loginUserId, string createdDate, int pageNo, int pageSize, string workOrderNumber, string action)
        {
            try
            {
                clsEncr encryptDecrypt = new clsEncr();
                loginUserId = encryptDecrypt.DecryptStringAES(loginUserId);
                DataTable dt = new DataTable();
                List<WorkOrderAuditReport> ds = new List<WorkOrderAuditReport>();

                DateTime? DateCreated = null;

                if (!string.IsNullOrEmpty(createdDate) && createdDate != "undefined")
                {
                    if (DateTime.TryParse(createdDate, out DateTime parsedDate))
                    {
                        DateCreated = parsedDate;
                    }
                }
                cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                cmd.Parameters.Add("v_WorkOrderId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(string.IsNullOrWhiteSpace(WorkOrderId) ? "0" : WorkOrderId);
                cmd.Parameters.Add("v_userloginId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(loginUserId);
                cmd.Parameters.Add("v_createdDate", Oracle.ManagedDataAccess.Client.OracleDbType.Date).Value = (object)DateCreated ?? DBNull.Value;
                // The work order number is bound as given, without encryption, unlike the payee
                // name filters.
                cmd.Parameters.Add("v_workOrderNumber", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = workOrderNumber;
                cmd.Parameters.Add("v_Action", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = GetActionNumberByName(action);
                cmd.Parameters.Add("v_pageNo", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(pageNo);
                cmd.Parameters.Add("v_pageSize", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(pageSize);

                cmd.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("UDPGetWorkOrderAuditHistory", cmd, "reports");

                if (dt.Rows.Count > 0)
                {
                    ds = (from DataRow dr in dt.Rows
                          select new WorkOrderAuditReport
                          {
                              // The number column is read as stored. Old and new values go through
                              // decrpytValue, not checkDecrypted.
                              WorkOrderNumber= dr["WORKORDERNUMBER"].ToString(),
                              fieldValue = dr["fieldName"].ToString(),
                              oldValue = decrpytValue(dr["oldValue"].ToString()),
                              newValue = decrpytValue(dr["newValue"].ToString()),
                              action = GetAuditActionNameByCode(dr["action"].ToString()),
                              createdDate = dr["createdDate"].ToString() == "" ? "" : Convert.ToDateTime(dr["createdDate"]).ToString("dd-MM-yyyy hh:mm tt"),
                              modifiedUser = encryptDecrypt.Decrypt(dr["modifiedBy"].ToString()),
                              DateCreated = dr["createdDate"].ToString() == "" ? "" : Convert.ToDateTime(dr["createdDate"]).ToString("yyyy-MM-dd"),
                              TotalCount = Convert.ToInt32(dr["TotalCount"].ToString()),
                          }).ToList();
                }
                return ds;

            }
            catch (Exception ex)
            {
                // Errors from this method are logged under the label passed here, so that string
                // is what to search for in the log.
                CommanCls.logerrors("ReportsOrclBAL", "fnGetAccountAuditHistory", ex);
                throw;
            }
        }
        /// <summary>
        /// Role audit page. A null, empty or whitespace RoleId becomes 0, whereas the payee method
        /// only treats the text "null" that way. createdBy is an extra optional filter on who made
        /// the change.
        /// </summary>
        public List<RoleAuditHistory> fnGetRoleMasterAuditHistory(string RoleId, string loginUserId, string createdDate, int pageNo, int pageSize, string roleName, string action, string createdBy)
        {
            try
            {
                clsEncr encryptDecrypt = new clsEncr();
                string roleId = "0";
                if (!string.IsNullOrWhiteSpace(RoleId))
                {
                     roleId = encryptDecrypt.DecryptStringAES(RoleId);
                }
               
                DataTable dt = new DataTable();
                List<RoleAuditHistory> ds = new List<RoleAuditHistory>();

                DateTime? DateCreated = null;

                if (!string.IsNullOrEmpty(createdDate) && createdDate != "undefined")
                {
                    if (DateTime.TryParse(createdDate, out DateTime parsedDate))
                    {
                        DateCreated = parsedDate;
                    }
                }
                // loginUserId is decrypted after the role id and the date, so a bad role id fails
                // first, and both failures end in the catch below.
                loginUserId = encryptDecrypt.DecryptStringAES(loginUserId);
                cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                cmd.Parameters.Add("v_roleId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(roleId);
                cmd.Parameters.Add("v_userloginId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(loginUserId);
                cmd.Parameters.Add("v_createdDate", Oracle.ManagedDataAccess.Client.OracleDbType.Date).Value = (object)DateCreated ?? DBNull.Value;
                cmd.Parameters.Add("v_pageNo", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(pageNo);
                cmd.Parameters.Add("v_pageSize", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(pageSize);
                cmd.Parameters.Add("v_roleName", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = roleName;
                cmd.Parameters.Add("v_Action", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = GetActionNumberByName(action);
                // createdBy arrives AES-encrypted and is bound decrypted; empty sends null.
                cmd.Parameters.Add("v_createdBy", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = string.IsNullOrEmpty(createdBy) ? (object)DBNull.Value : encryptDecrypt.DecryptStringAES(createdBy);

                cmd.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("UDPGETROLEMASTERAUDITHISTORY", cmd, "reports");

                if (dt.Rows.Count > 0)
                {
                    ds = (from DataRow dr in dt.Rows
                          select new RoleAuditHistory
                          {
                              // Role old and new values are returned exactly as stored, with no
                              // decryption attempt. Only modifiedBy is decrypted, and Decrypt
                              // throwing there fails the whole call.
                              RoleName = dr["RoleName"].ToString(),
                              fieldValue = dr["fieldName"].ToString(),
                              oldValue = dr["oldValue"].ToString(),
                              newValue = dr["newValue"].ToString(),
                              action = GetAuditActionNameByCode(dr["action"].ToString()),
                              createdDate = dr["createdDate"].ToString() == "" ? "" : Convert.ToDateTime(dr["createdDate"]).ToString("dd-MM-yyyy hh:mm tt"),
                              modifiedUser = encryptDecrypt.Decrypt(dr["modifiedBy"].ToString()),
                              DateCreated = dr["createdDate"].ToString() == "" ? "" : Convert.ToDateTime(dr["createdDate"]).ToString("yyyy-MM-dd"),
                              TotalCount = Convert.ToInt32(dr["TotalCount"].ToString()),
                          }).ToList();
                }
                return ds;

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "fnGetRoleMasterAuditHistory", ex);
                throw;
            }
        }
        /// <summary>
        /// Admin-payee audit page. AdminPayeeId and loginUserId are always decrypted, with no blank
        /// or "null" handling. A value that does not decrypt to an integer therefore makes the call
        /// throw.
        /// </summary>
        public List<AdminExpensePayeeAuditReport> fnGetAdminPayeeAuditHistory(string AdminPayeeId, string loginUserId, string createdDate, int pageNo, int pageSize, string payeeName, string actionName)
        {
            try
            {
                clsEncr encryptDecrypt = new clsEncr();
                string AdmPayId = encryptDecrypt.DecryptStringAES(AdminPayeeId);
                loginUserId = encryptDecrypt.DecryptStringAES(loginUserId);
                DataTable dt = new DataTable();
                List<AdminExpensePayeeAuditReport> ds = new List<AdminExpensePayeeAuditReport>();

                DateTime? DateCreated = null;

                if (!string.IsNullOrEmpty(createdDate) && createdDate != "undefined")
                {
                    if (DateTime.TryParse(createdDate, out DateTime parsedDate))
                    {
                        DateCreated = parsedDate;
                    }
                }
                cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                // BindByName makes ODP.NET match parameters to the procedure by name. That is why
                // v_CreatedDate can be added after the paging values here without matching the
                // procedure's parameter order.
                cmd.BindByName = true;
                cmd.Parameters.Add("v_AdminPayeeId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(AdmPayId);
                cmd.Parameters.Add("v_userloginId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(loginUserId);
                // The name is encrypted and bound as NVarchar2, so matching is against encrypted
                // stored names.
                cmd.Parameters.Add("v_payeName", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = encryptDecrypt.Encrypt(payeeName) ;
                cmd.Parameters.Add("v_action", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = GetActionNumberByName(actionName);
                cmd.Parameters.Add("v_pageNo", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(pageNo);
                cmd.Parameters.Add("v_pageSize", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(pageSize);

                cmd.Parameters.Add("v_CreatedDate", Oracle.ManagedDataAccess.Client.OracleDbType.Date).Value = (object)DateCreated ?? DBNull.Value;
                cmd.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("UDPGetAdminPayeeAuditHistory", cmd, "reports");

                if (dt.Rows.Count > 0)
                {
                    ds = (from DataRow dr in dt.Rows
                          select new AdminExpensePayeeAuditReport
                          {
                              // PayeeName uses Decrypt directly instead of checkDecrypted. A row
                              // whose name fails to decrypt throws and fails the whole page, which
                              // is then logged and rethrown.
                              PayeeName= encryptDecrypt.Decrypt( dr["PayeeName"].ToString()),
                              fieldValue = dr["fieldName"].ToString(),   
                              oldValue = decrpytValue( dr["oldValue"].ToString()),
                              newValue = decrpytValue(dr["newValue"].ToString()),
                              action = GetAuditActionNameByCode(dr["action"].ToString()),
                              createdDate = dr["createdDate"].ToString() == "" ? "": Convert.ToDateTime(dr["createdDate"]).ToString("dd-MM-yyyy hh:mm tt"),
                              modifiedUser = encryptDecrypt.Decrypt(dr["modifiedBy"].ToString()),
                              DateCreated = dr["createdDate"].ToString() == "" ? "" : Convert.ToDateTime(dr["createdDate"]).ToString("yyyy-MM-dd"),
                              TotalCount = Convert.ToInt32(dr["TotalCount"].ToString()),
                          }).ToList();
                }
                return ds;

            }
            catch (Exception ex)
            {
                // This method logs under the same label as the work-order method, so log entries
                // under that label can come from either.
                CommanCls.logerrors("ReportsOrclBAL", "fnGetAccountAuditHistory", ex);
                throw;
            }
        }
        /// <summary>
        /// Turns an action filter name into the numeric code the procedures expect. The name is
        /// trimmed first but compared case-sensitively, so " Edit " gives 1 while "edit" or any
        /// other unknown name gives null. Null is also returned for blank input and is bound as a
        /// missing filter.
        /// </summary>
        private int? GetActionNumberByName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return null;

            switch (name.Trim())
            {
                case "Add": return 3;
                case "Edit": return 1;
                case "Delete": return 2;
                case "Upload": return 4;
                default: return null;
            }
        }

        /// <summary>
        /// Same result model and row mapping as the admin-payee method, but read from
        /// UDPGETAEOIECPAYEEAUDITHISTORY. BindByName is not set, so parameters bind by position and
        /// the Add order below, with paging before date, name and action, must match that
        /// procedure. The ids are decrypted with no blank handling.
        /// </summary>
        public List<AdminExpensePayeeAuditReport> fnGetAEOIECPayeeAuditHistory(string PayeeId, string loginUserId, string createdDate, int pageNo, int pageSize, string payeeName, string actionName)
        {
            try
            {
                clsEncr encryptDecrypt = new clsEncr();
                string PayId = encryptDecrypt.DecryptStringAES(PayeeId);
                loginUserId = encryptDecrypt.DecryptStringAES(loginUserId);
                DataTable dt = new DataTable();
                List<AdminExpensePayeeAuditReport> ds = new List<AdminExpensePayeeAuditReport>();
                // The command is created before date parsing here, but nothing is bound to it
                // until the date is settled.
                cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                DateTime? DateCreated = null;

                if (!string.IsNullOrEmpty(createdDate) && createdDate != "undefined")
                {
                    if (DateTime.TryParse(createdDate, out DateTime parsedDate))
                    {
                        DateCreated = parsedDate;
                    }
                }

                cmd.Parameters.Add("v_AdminPayeeId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(PayId);
                cmd.Parameters.Add("v_userloginId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(loginUserId);
                cmd.Parameters.Add("v_pageNo", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(pageNo);
                cmd.Parameters.Add("v_pageSize", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(pageSize);

                cmd.Parameters.Add("v_CreatedDate", Oracle.ManagedDataAccess.Client.OracleDbType.Date).Value = (object)DateCreated ?? DBNull.Value;
                // As in the payee method, the name filter is encrypted before binding.
                cmd.Parameters.Add("v_payeeName", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = encryptDecrypt.Encrypt(payeeName);
                cmd.Parameters.Add("v_action", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = GetActionNumberByName(actionName);

                cmd.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("UDPGETAEOIECPAYEEAUDITHISTORY", cmd, "reports");

                if (dt.Rows.Count > 0)
                {
                    ds = (from DataRow dr in dt.Rows
                          select new AdminExpensePayeeAuditReport
                          {
                              // A name that fails Decrypt throws and fails the whole page.
                              PayeeName = encryptDecrypt.Decrypt(dr["PayeeName"].ToString()),
                              fieldValue = dr["fieldName"].ToString(),
                              oldValue = decrpytValue(dr["oldValue"].ToString()),
                              newValue = decrpytValue(dr["newValue"].ToString()),
                              action = GetAuditActionNameByCode(dr["action"].ToString()),
                              createdDate = dr["createdDate"].ToString() == "" ? "": Convert.ToDateTime(dr["createdDate"]).ToString("dd-MM-yyyy hh:mm tt"),
                              modifiedUser = encryptDecrypt.Decrypt(dr["modifiedBy"].ToString()),
                              DateCreated = dr["createdDate"].ToString() == "" ? "" : Convert.ToDateTime(dr["createdDate"]).ToString("yyyy-MM-dd"),
                              TotalCount = Convert.ToInt32(dr["TotalCount"].ToString()),
                          }).ToList();
                }
                return ds;

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "fnGetAEOIECPayeeAuditHistory", ex);
                throw;
            }
        }

        /// <summary>
        /// Builds the chart series for one financial year from GET_INTEREST. It uses a local
        /// command instead of the shared cmd and passes an empty connection key, unlike the
        /// "reports" key used by the audit methods. Labels and Data are filled in step, so
        /// Labels[i] always pairs with Data[i].
        /// </summary>
        public InterestChartData GetInterestReport(string Financialyear)
        {
            try
            {
                DataTable dt = new DataTable();

                Oracle.ManagedDataAccess.Client.OracleCommand interestCmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                interestCmd.Parameters.Add("p_fin_year", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = Financialyear;
                interestCmd.Parameters.Add("p_data", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                // The year text is passed through unchanged, so its format must be whatever
                // GET_INTEREST expects.
                dt = ClsOracleDataBase.GetDataTable("GET_INTEREST", interestCmd, "");

                InterestChartData interestCreditData = new InterestChartData();

                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // A database null is DBNull, not a null reference, so ?. does not trigger
                        // for it. DBNull.ToString() gives "", so a null label becomes "".
                        interestCreditData.Labels.Add(dr["LABEL"]?.ToString());
                        // A null amount is charted as 0 so that every label still has a value in
                        // the same position.
                        interestCreditData.Data.Add(dr["AMOUNT"] != DBNull.Value ? Convert.ToDecimal(dr["AMOUNT"]) : 0);
                    }
                }
                return interestCreditData;

            }
            catch (Exception ex)
            {
                // Errors are logged under the label passed here and then rethrown unchanged.
                CommanCls.logerrors("ReportsOrclBAL", "GetInterestCreditData", ex);
                throw;
            }
        }

        /// <summary>
        /// Opens a read-only stream on a file inside the folder set by the SweepReport app setting.
        /// It returns null when the setting is missing or empty, when the name resolves outside
        /// that folder, or when the file does not exist. On success the caller owns the stream and
        /// must dispose it.
        /// </summary>
        public FileStream GetFileStreamAsyncSweepReport(string filename)    
        {
            try
            {
                string sweepReportPath = ConfigurationManager.AppSettings["SweepReport"];

                if (string.IsNullOrEmpty(sweepReportPath))
                {
                    return null;
                }                
               
                // Both paths are made absolute before comparing, so ".." segments are resolved
                // first. With a base of C:\reports, the name "..\x.txt" becomes C:\x.txt and fails
                // the prefix check below. A rooted filename is returned as is by Path.Combine and
                // is caught by the same check.
                string basePath = Path.GetFullPath(sweepReportPath);
                string fullPath = Path.GetFullPath(Path.Combine(basePath, filename));
                // The trailing separator stops a sibling folder from passing. Without it,
                // C:\reportsOld\a.csv would start with C:\reports; with it, the prefix is
                // C:\reports\ and the sibling fails. A base that already ends with the separator
                // is left as it is.
                string basePrefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;

                // The prefix test ignores case to match case-insensitive file system paths.
                if (!fullPath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }

                if (File.Exists(fullPath))
                {
                    // FileMode.Open throws if the file is removed between the Exists check and
                    // this call, and that exception is wrapped by the catch below.
                    return new FileStream(fullPath, FileMode.Open, FileAccess.Read);
                }
                else
                {
                    return null; 
                }
            }
            catch (Exception ex)
            {               
                // Unlike the other methods, nothing is logged here. Every failure, including a
                // null filename reaching Path.Combine, is rethrown with a generic message, and the
                // cause is kept as the inner exception.
                throw new Exception("An error occurred while accessing the file", ex);
            }
        }
    }
}
