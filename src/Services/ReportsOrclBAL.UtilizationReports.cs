/*
 * Reads lookup lists and paged payment and utilization reports from Oracle stored procedures, and
 * opens scheme office-order files from a configured folder. Each database method turns the
 * incoming UserId into a numeric id with the class's decrypt field. It then fills an OracleCommand
 * with named parameters that end in a ref-cursor output and passes it, with a procedure name, to
 * ClsOracleDataBase.GetDataTable. Each row of the returned table becomes a model object, with
 * DBNull turned into null or a fixed default. The first three methods build a local command, while
 * the four utilization reports assign the class-level cmd field afresh on every call. Paging and
 * sort values go to the procedures rather than being applied here.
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
using System.Web;

namespace LMSBankApi.Services
{
    public partial class ReportsOrclBAL
    {
        /// <summary>
        /// Returns the user's ULBs as Account objects, where AccountId holds the row's id column
        /// and ULBName its name. The list is sorted by name here, whatever order the procedure
        /// returns.
        /// </summary>
        public List<Account> GetULBsList(string UserId)
        {
            try
            {
                // The decrypted UserId must be a numeric string, or Convert.ToInt32 below throws a
                // FormatException, which the catch block rethrows.
                UserId = decrypt.DecryptStringAES(UserId);
                var table = new DataTable();
                List<Account> lstBindData = new List<Account>();
                OracleCommand lstParameters = new OracleCommand();
                lstParameters.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                // The ref-cursor output parameter carries the procedure's result set, which
                // GetDataTable returns as the table read below.
                lstParameters.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                table = ClsOracleDataBase.GetDataTable("GETALLULB", lstParameters);
                foreach (DataRow dr in table.Rows)
                {
                    Account data = new Account();
                    data.AccountId = dr["id"].ToString();
                    data.ULBName = dr["ULBName"].ToString();
                    lstBindData.Add(data);
                }
                // OrderBy is a stable sort using the default culture-aware string comparison, so
                // ULBs with equal names keep the order the procedure gave them.
                return lstBindData.OrderBy(x => x.ULBName).ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns the user's account numbers as plain strings, in the order the procedure returns
        /// them. Values that contain a dash have both sides passed through checkDecrypted before
        /// being added.
        /// </summary>
        public List<string> GetAccountList(string UserId)
        {
            try
            {
                UserId = decrypt.DecryptStringAES(UserId);
                var table = new DataTable();
                List<string> lstBindData = new List<string>();
                OracleCommand lstParameters = new OracleCommand();
                lstParameters.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                lstParameters.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                table = ClsOracleDataBase.GetDataTable("GETALLACCOUNTS", lstParameters);
                foreach (DataRow dr in table.Rows)
                {
                    // DataRow values never give null from ToString; a DBNull column becomes an
                    // empty string, so an empty account number skips the rewrite and is still
                    // added as "".
                    string value = dr["AccountNumber"].ToString() ?? "";
                    // Worked example: "X - Y" splits into "X " and " Y", trims them to "X" and
                    // "Y", and becomes checkDecrypted("X") + "-" + checkDecrypted("Y"). For
                    // "X-Y-Z" only the first two segments are used, so "Z" does not appear in the
                    // result.
                    if(!string.IsNullOrEmpty(value) && value.Contains("-"))
                    {
                        // The rebuilt value is written back into the row, so the Add call below
                        // reads the rewritten number rather than the raw one.
                        dr["AccountNumber"] = checkDecrypted(value.Split('-')[0].Trim()) + "-" + checkDecrypted(value.Split('-')[1].Trim());
                    }
                    
                    lstBindData.Add(dr["AccountNumber"].ToString()??"");
                }
                return lstBindData;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns one page of work-order payment rows for the given ULB, child ULB, project, work
        /// order and financial year. Blank paging inputs fall back to defaults, and each row's
        /// TotalCount gives the full result size for the pager.
        /// </summary>
        public List<PaymentReport> GetPaymentReport(string ulb, string ulbchildid, string projectName, string workorderNumber, string UserId, string PageNo, string PageSize, string sortOrder, string financialYear)
        {
            LMSBankApi.DAL.clsEncr encryptDecrypt = new LMSBankApi.DAL.clsEncr();
            try
            {
                UserId = decrypt.DecryptStringAES(UserId);
                var table = new DataTable();
                OracleCommand lstParameters = new OracleCommand();
                lstParameters.Parameters.Add("v_ULB", OracleDbType.Varchar2).Value = ulb;
                int _ulbChildId;
                // A missing or non-numeric child id is sent as 0. For example, "abc" fails
                // TryParse and becomes 0, while "12" is sent as 12.
                if (string.IsNullOrWhiteSpace(ulbchildid) || !int.TryParse(ulbchildid, out _ulbChildId))
                {
                    _ulbChildId = 0;
                }
                lstParameters.Parameters.Add("v_CHILDULBID", OracleDbType.Int32).Value = _ulbChildId;
                lstParameters.Parameters.Add("v_projectName", OracleDbType.Varchar2).Value = projectName;
                lstParameters.Parameters.Add("v_workorderNumber", OracleDbType.Varchar2).Value = workorderNumber;
                // OracleCommand binds parameters by position unless BindByName is set, so these
                // Add calls should keep the procedure's parameter order.
                lstParameters.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                // An empty sortOrder is sent as null instead of "", so the procedure sees no sort
                // value. A null sortOrder also stays null.
                lstParameters.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = sortOrder=="" ? null : sortOrder;
                // Blank PageNo gives page 1 and blank PageSize gives 10 rows. A non-blank but
                // non-numeric value such as "x" makes Convert.ToInt32 throw.
                lstParameters.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = string.IsNullOrWhiteSpace(PageNo) ? 1 : Convert.ToInt32(PageNo);
                lstParameters.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = string.IsNullOrWhiteSpace(PageSize) ? 10 : Convert.ToInt32(PageSize);
                lstParameters.Parameters.Add("v_financialYear", OracleDbType.Varchar2).Value = financialYear;
                lstParameters.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                table = ClsOracleDataBase.GetDataTable("GETWorkOrderPaymentReport", lstParameters);

                List<PaymentReport> data = new List<PaymentReport>();
                // When the procedure returns no rows the method returns an empty list, never null.
                if (table.Rows.Count > 0)
                {
                    // Each field takes its column's text, or null when the column is DBNull.
                    // WorkOrderAmount is the exception and falls back to "-". TotalCount is
                    // expected to hold a number in every row.
                    data = table.Rows.Cast<DataRow>().Select(dr => new PaymentReport
                    {
                        WorkOrderId = dr["WorkOrderNumber"] != DBNull.Value ? Convert.ToInt32(dr["WorkOrderId"]) : 0,
                        WorkOrderNumber = dr["WorkOrderNumber"] != DBNull.Value ? dr["WorkOrderNumber"].ToString() : null,
                        ParentWorkOrderNumber = dr["ParentWorkordernumber"] != DBNull.Value ? dr["ParentWorkordernumber"].ToString() : null,
                        WOActualAmount = dr["WOActualAmount"] != DBNull.Value ? dr["WOActualAmount"].ToString() : null,
                        WorkOrderAmount = dr["WorkOrderAmount"] != DBNull.Value ? dr["WorkOrderAmount"].ToString() : "-",
                        BalanceAmount = dr["BalanceAmount"] != DBNull.Value ? dr["BalanceAmount"].ToString() : null,
                        SubWorkOrderAmount = dr["SubWoTotal"] != DBNull.Value ? dr["SubWoTotal"].ToString() : null,
                        TotalSpendAmount = dr["TotalSpendAmount"] != DBNull.Value ? dr["TotalSpendAmount"].ToString() : null,
                        ProjectName = dr["ProjectName"] != DBNull.Value ? dr["ProjectName"].ToString() : null,
                        WardName = dr["WardName"] != DBNull.Value ? dr["WardName"].ToString() : null,
                        ULB = dr["ULB"] != DBNull.Value ? dr["ULB"].ToString() : null,
                        ulbchildid = dr["childname"] != DBNull.Value ? dr["childname"].ToString() : null,
                        WorkoOderLetterName = dr["workorderlettername"] != DBNull.Value ? dr["workorderlettername"].ToString() : null,
                        FINANCIALYEAR = dr["FINANCIALYEAR"] != DBNull.Value ? dr["FINANCIALYEAR"].ToString() : null,
                        WorkOrderStatus = dr["WorkOrderStatus"] != DBNull.Value ? dr["WorkOrderStatus"].ToString() : null,
                        TotalCount = Convert.ToInt32(dr["TotalCount"].ToString() ?? "0"),
                    }).ToList();
                }
                return data;
            }
            catch (Exception ex)
            {
                // Failures are logged under this class and method name before the exception is
                // rethrown to the caller.
                CommanCls.logerrors("ReportsOrclBAL", "GetPaymentReport", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns one page of utilization rows per ULB and account, filtered by ULB, child ULB,
        /// account name, date range and financial year. Unlike the payment report, the paging
        /// values here have no defaults.
        /// </summary>
        public List<UlbUtilizationReport> GetUlbUtilizationReport(string ulb, string ulbchildid, string accountName, string UserId, string sortOrder, string PageNo, string PageSize, string fromDate, string toDate, string financialYear)
        {
            try
            {
                UserId = decrypt.DecryptStringAES(UserId);
                LMSBankApi.DAL.clsEncr encryptDecrypt = new LMSBankApi.DAL.clsEncr();
                var table = new DataTable();
                List<UlbUtilizationReport> data = new List<UlbUtilizationReport>();
                // The command is stored in the shared cmd field rather than a local, and is
                // replaced with a new instance on each call.
                cmd = new OracleCommand();

                // Convert.ToInt32 maps a null string to 0, so null ulb and ulbchildid are both
                // sent as 0. An empty or non-numeric string throws a FormatException instead.
                cmd.Parameters.Add("v_ULB", OracleDbType.Int32).Value = Convert.ToInt32(ulb ?? "0");
                cmd.Parameters.Add("v_ulbchildid", OracleDbType.Int32).Value = Convert.ToInt32(ulbchildid);
                // The account-name filter passes through decrypt.Encrypt before it is sent. The
                // accountname column that comes back is reversed with clsEncr.Decrypt during
                // mapping.
                cmd.Parameters.Add("v_accountName", OracleDbType.Varchar2).Value = decrypt.Encrypt(accountName);
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                cmd.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = sortOrder;
                // A null PageNo or PageSize converts to 0 and is sent as such. An empty string
                // throws.
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = Convert.ToInt32(PageNo);
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = Convert.ToInt32(PageSize);
                cmd.Parameters.Add("v_FromDate", OracleDbType.Varchar2).Value = fromDate;
                cmd.Parameters.Add("v_ToDate", OracleDbType.Varchar2).Value = toDate;
                cmd.Parameters.Add("v_FinancialYear", OracleDbType.Varchar2).Value = financialYear;

                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                table = ClsOracleDataBase.GetDataTable("GetUlbUtilizationReport", cmd);

                if (table.Rows.Count > 0)
                {
                    // Each row's unutilized figure comes from the UnUtilizedAmount column, and
                    // AccountName is decoded through the encryptDecrypt instance created above.
                    // Any other DBNull column becomes null.
                    data = table.Rows.Cast<DataRow>().Select(dr => new UlbUtilizationReport
                    {
                        Utilization = dr["utilization"] != DBNull.Value ? dr["utilization"].ToString() : null,
                        AccountName = dr["accountname"] != DBNull.Value ? encryptDecrypt.Decrypt(dr["accountname"].ToString()) : null,
                        AllocatedLimit = dr["AllocatedLIMIT"] != DBNull.Value ? dr["AllocatedLIMIT"].ToString() : null,
                        FinancialYear = dr["FINANCIALYEAR"] != DBNull.Value ? dr["FINANCIALYEAR"].ToString() : null,
                        ULB = dr["ulb"] != DBNull.Value ? dr["ulb"].ToString() : null,
                        ulbchildid = dr["childname"] != DBNull.Value ? dr["childname"].ToString() : null,
                        UnUtilization = dr["UnUtilizedAmount"] != DBNull.Value ? dr["UnUtilizedAmount"].ToString() : null,
                        TotalCount = Convert.ToInt32(dr["TotalCount"].ToString() ?? "0"),
                    }).ToList();
                }

                return data;
            }
            catch (Exception ex)
            {
                // Logs the failure and rethrows the same exception object with a bare throw.
                CommanCls.logerrors("ReportsOrclBAL", "GetUlbUtilizationReport", ex);
                throw;
            }
        }

        /// <summary>
        /// Same query shape as the ULB utilization report, with an extra district-name filter, run
        /// against the child-ULB utilization procedure.
        /// </summary>
        public List<UlbChildUtilizationReport> GetUlbChildUtilizationReport(string ulb, string ulbchildid, string accountName, string districtName, string UserId, string sortOrder, string PageNo, string PageSize, string fromDate, string toDate, string financialYear)
        {
            try
            {
                UserId = decrypt.DecryptStringAES(UserId);
                LMSBankApi.DAL.clsEncr encryptDecrypt = new LMSBankApi.DAL.clsEncr();
                var table = new DataTable();
                List<UlbChildUtilizationReport> data = new List<UlbChildUtilizationReport>();
                cmd = new OracleCommand();

                // The null-to-0 and empty-string-throws conversion rules for ulb, ulbchildid,
                // PageNo and PageSize match the ULB utilization report.
                cmd.Parameters.Add("v_ULB", OracleDbType.Int32).Value = Convert.ToInt32(ulb ?? "0");
                cmd.Parameters.Add("v_ulbchildid", OracleDbType.Int32).Value = Convert.ToInt32(ulbchildid);
                cmd.Parameters.Add("v_accountName", OracleDbType.Varchar2).Value = decrypt.Encrypt(accountName);
                // districtName is sent as given, without the encoding step applied to accountName.
                cmd.Parameters.Add("v_districtName", OracleDbType.Varchar2).Value = districtName;
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                cmd.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = sortOrder;
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = Convert.ToInt32(PageNo);
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = Convert.ToInt32(PageSize);
                cmd.Parameters.Add("v_FromDate", OracleDbType.Varchar2).Value = fromDate;
                cmd.Parameters.Add("v_ToDate", OracleDbType.Varchar2).Value = toDate;
                cmd.Parameters.Add("v_FinancialYear", OracleDbType.Varchar2).Value = financialYear;

                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                table = ClsOracleDataBase.GetDataTable("GETULBCHILDUTILIZATIONREPORT", cmd);

                if (table.Rows.Count > 0)
                {
                    // Unlike the ULB report, UnUtilization is not read from any column and is
                    // always set to "0" for every row. DistrictName is added from the districtname
                    // column.
                    data = table.Rows.Cast<DataRow>().Select(dr => new UlbChildUtilizationReport
                    {
                        Utilization = dr["utilization"] != DBNull.Value ? dr["utilization"].ToString() : null,
                        AccountName = dr["accountname"] != DBNull.Value ? encryptDecrypt.Decrypt(dr["accountname"].ToString()) : null,
                        DistrictName = dr["districtname"] != DBNull.Value ? dr["districtname"].ToString() : null,
                        AllocatedLimit = dr["AllocatedLIMIT"] != DBNull.Value ? dr["AllocatedLIMIT"].ToString() : null,
                        FinancialYear = dr["FINANCIALYEAR"] != DBNull.Value ? dr["FINANCIALYEAR"].ToString() : null,
                        ULB = dr["ulb"] != DBNull.Value ? dr["ulb"].ToString() : null,
                        ulbchildid = dr["childname"] != DBNull.Value ? dr["childname"].ToString() : null,
                        UnUtilization = "0",
                        TotalCount = Convert.ToInt32(dr["TotalCount"].ToString() ?? "0"),
                    }).ToList();
                }

                return data;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "GetUlbChildUtilizationReport", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns one page of utilization per scheme and sub-scheme for the given ULB, child ULB,
        /// scheme filters and financial year.
        /// </summary>
        public List<SubSchemeUtilizationReport> GetSubSchemeUtilizationReport(string ulb, string ulbchildid, string schemeName, string subSchemeName, string schemeCode,string UserId, string financialYear, string sortOrder, string PageNo, string PageSize,string AccountId) 
        {
            try
            {
                UserId = decrypt.DecryptStringAES(UserId);
                var table = new DataTable();
                List<SubSchemeUtilizationReport> data = new List<SubSchemeUtilizationReport>();
                cmd = new OracleCommand();

                // The three scheme filters are passed as given, so null values reach the procedure
                // as null.
                cmd.Parameters.Add("v_SchemeName", OracleDbType.Varchar2).Value = schemeName;
                cmd.Parameters.Add("v_SubSchemeName", OracleDbType.Varchar2).Value = subSchemeName;
                cmd.Parameters.Add("v_SchemeCode", OracleDbType.Varchar2).Value = schemeCode;

                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                cmd.Parameters.Add("v_financialYear", OracleDbType.Varchar2).Value = financialYear;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = sortOrder;
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = Convert.ToInt32(PageNo);
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = Convert.ToInt32(PageSize);
                cmd.Parameters.Add("v_UlbId", OracleDbType.Int32).Value = Convert.ToInt32(ulb ?? "0");
                // A null child id is sent as 0 explicitly. An empty or non-numeric string still
                // makes Convert.ToInt32 throw.
                cmd.Parameters.Add("v_CHILDULBID", OracleDbType.Int32).Value = (ulbchildid == null? 0 : Convert.ToInt32(ulbchildid));

                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                table = ClsOracleDataBase.GetDataTable("GetSubSchemeUtilizationReport", cmd);

                if (table.Rows.Count > 0)
                {
                    // The sub-scheme name comes from the headcomponent column and the unutilized
                    // amount from balance. TotalCount repeats the full result size on each row.
                    data = table.Rows.Cast<DataRow>().Select(dr => new SubSchemeUtilizationReport
                    {
                        financialYear = dr["financialyear"] != DBNull.Value ? dr["financialyear"].ToString() : null,
                        ulbname = dr["ulbname"] != DBNull.Value ? dr["ulbname"].ToString() : null,
                        childName = dr["childName"] != DBNull.Value ? dr["childName"].ToString() : null,
                        Utilization = dr["utilization"] != DBNull.Value ? dr["utilization"].ToString() : null,
                        SchemeName = dr["schemename"] != DBNull.Value ? dr["schemename"].ToString() : null,
                        SubSchemeName = dr["headcomponent"] != DBNull.Value ? dr["headcomponent"].ToString() : null,
                        SchemeCode = dr["schemecode"] != DBNull.Value ? dr["schemecode"].ToString() : null,
                        UnUtilization = dr["balance"] != DBNull.Value ? dr["balance"].ToString() : null,
                        TotalCount = Convert.ToInt32(dr["TotalCount"].ToString() ?? "0"),
                    }).ToList();
                }
                return data;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "GetSubSchemeUtilizationReport", ex);
                throw;
            }
        }
        /// <summary>
        /// Returns one page of scheme-level utilization, including each scheme's limit and
        /// office-order name, for the given ULB, child ULB, scheme filters and financial year.
        /// </summary>
        public List<SchemeUtilizationReport> GetSchemeUtilizationReport(string ulb, string ulbchildid, string schemeName, string schemeCode,string ulbName, string UserId, string financialYear, string sortOrder, string PageNo, string PageSize)
        {
            try
            {
                UserId = decrypt.DecryptStringAES(UserId);
                var table = new DataTable();
                List<SchemeUtilizationReport> data = new List<SchemeUtilizationReport>();
                cmd = new OracleCommand();

                cmd.Parameters.Add("v_SchemeName", OracleDbType.Varchar2).Value = schemeName;
                cmd.Parameters.Add("v_SchemeCode", OracleDbType.Varchar2).Value = schemeCode;
                cmd.Parameters.Add("v_UlbId", OracleDbType.Int32).Value = Convert.ToInt32(ulb ?? "0");
                // A null child id is sent as 0 and a null ulb as 0. PageNo and PageSize follow the
                // same Convert.ToInt32 rules as the other utilization reports.
                cmd.Parameters.Add("v_CHILDULBID", OracleDbType.Int32).Value = (ulbchildid==null? 0: Convert.ToInt32(ulbchildid));
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                cmd.Parameters.Add("v_financialYear", OracleDbType.Varchar2).Value = financialYear;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = sortOrder;
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = Convert.ToInt32(PageNo);
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = Convert.ToInt32(PageSize);

                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                table = ClsOracleDataBase.GetDataTable("GetSchemeUtilizationReport", cmd);

                if (table.Rows.Count > 0)
                {
                    // Rows also carry schemelimit and officeordername, and the unutilized amount
                    // comes from the balance column.
                    data = table.Rows.Cast<DataRow>().Select(dr => new SchemeUtilizationReport
                    {
                        Utilization = dr["utilization"] != DBNull.Value ? dr["utilization"].ToString() : null,
                        SchemeName = dr["schemename"] != DBNull.Value ? dr["schemename"].ToString() : null,
                        SchemeLimit = dr["schemelimit"] != DBNull.Value ? dr["schemelimit"].ToString() : null,
                        SchemeCode = dr["schemecode"] != DBNull.Value ? dr["schemecode"].ToString() : null,
                        FinancialYear = dr["FINANCIALYEAR"] != DBNull.Value ? dr["FINANCIALYEAR"].ToString() : null,
                        ulbname = dr["ulbname"] != DBNull.Value ? dr["ulbname"].ToString() : null,
                        childName = dr["childName"] != DBNull.Value ? dr["childName"].ToString() : null,
                        OfficeOrderName = dr["officeordername"] != DBNull.Value ? dr["officeordername"].ToString() : null,
                        UnUtilization = dr["balance"] != DBNull.Value ? dr["balance"].ToString() : null,
                        TotalCount = Convert.ToInt32(dr["TotalCount"].ToString() ?? "0"),
                    }).ToList();
                }
                return data;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "GetSchemeUtilizationReport", ex);
                throw;
            }
        }

        /// <summary>
        /// Opens a named file inside the folder given by the SchemeOfficeOrder app setting and
        /// returns a read-only stream that the caller must dispose. It returns null when the
        /// setting is missing, when the name resolves outside the folder, or when no such file
        /// exists.
        /// </summary>
        public FileStream GetFileStreamAsync(string filename)
        {
            try
            {
                // An unset or empty setting means no folder to search, so the method returns null
                // before touching the file system.
                string folderPath = ConfigurationManager.AppSettings["SchemeOfficeOrder"];
                if (string.IsNullOrEmpty(folderPath))
                {
                    return null;//not Found
                }
                string basePath = Path.GetFullPath(folderPath);
                // A trailing separator is added before the prefix check. Without it, a folder
                // "C:\orders" would also match "C:\orders2\a.pdf", because that string starts with
                // "C:\orders".
                string baseWithSeparator = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
                // GetFullPath resolves ".." segments. For example, "..\web.config" against
                // "C:\orders" becomes "C:\web.config". A rooted filename such as "D:\x.pdf" makes
                // Path.Combine ignore basePath entirely.
                string filepath = Path.GetFullPath(Path.Combine(basePath, filename));
                // The resolved path must start with the folder path plus its separator, compared
                // without regard to case. "C:\web.config" fails against "C:\orders\", so the
                // method returns null.
                if (!filepath.StartsWith(baseWithSeparator, StringComparison.OrdinalIgnoreCase))
                {
                    return null;//not Found
                }
                if (File.Exists(filepath))
                {
                    // If the file disappears between the Exists check and this open, FileStream
                    // throws, and the catch below wraps the error.
                    var stream = new FileStream(filepath, FileMode.Open, FileAccess.Read);
                    return stream;
                }
                return null;//not Found
            }
            catch (Exception ex)
            {
                // Any failure, such as a null filename or a path with invalid characters, is
                // rethrown as a general Exception with the original kept as its inner exception.
                throw new Exception("An error occurred while accessing the file",ex);
            }
        }
    }

}
