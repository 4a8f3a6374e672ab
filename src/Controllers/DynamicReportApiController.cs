/*
 * Serves a dynamic reporting API over Oracle, in which each report is stored as SQL text with a
 * header, a description and a parameter list. GetReportData is the main path. It loads a
 * definition with GetDynamicReportById, builds filters from the request or from the stored
 * ReportParams, and appends those filters, paging and sorting to the stored SQL as text. It then
 * runs a paged query and an unpaged one, turns the rows into JSON strings with
 * ConvertDataTabletoString, fills dropdown choices and counts the total rows. SubmitReportConfig
 * and SubmitReportParameter save definitions through stored procedures, and getAllReportsConfig
 * lists the saved reports.
 */
using LMSBankApi.DAL;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web;
using System.Web.Http.Results;
using System.Web.Script.Serialization;

namespace LMSBankApi.Controllers
{
    [RoutePrefix("api/DynamicReportApi")]
    [Authorize]
    public class DynamicReportApiController : ApiController
    {
        private OracleCommand orclcmd;
        private int rowCount;
        private string msg = string.Empty;
        private string items = "-1";
        private bool isValid = true;
        public DynamicReportApiController()
        {

        }
        /// <summary>
        /// Builds one dictionary per row, keyed by column name, and serializes the list as a JSON
        /// array. DateTime cells are rewritten as dd-MM-yyyy text, so 5 March 2024 becomes
        /// "05-03-2024". If re-parsing a date's text fails, the raw value is kept. All other cells
        /// are added unchanged.
        /// </summary>
        public string ConvertDataTabletoString(DataTable dt)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            foreach (DataRow dr in dt.Rows)
            {
                row = new Dictionary<string, object>();
                foreach (DataColumn col in dt.Columns)
                {
                    // The check uses the runtime type of the cell, so a DBNull cell in a date
                    // column takes the plain branch.
                    string s = Convert.ToString(dr[col].GetType());
                    if (s == "System.DateTime")
                    {
                        DateTime d;
                        bool isDate = DateTime.TryParse(dr[col].ToString(), out d);
                        if (isDate)
                        {
                            string date = d.ToString("dd-MM-yyyy");
                            row.Add(col.ColumnName, date);

                        }
                        else
                        {
                            row.Add(col.ColumnName, dr[col]);
                        }
                    }
                    else
                    {
                        row.Add(col.ColumnName, dr[col]);
                    }
                }

                rows.Add(row);
            }

            return serializer.Serialize(rows);
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal: O'Neil becomes
        /// O''Neil. Null stays null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Doubles each double quote so the value can sit inside a "..." quoted Oracle identifier.
        /// Null stays null.
        /// </summary>
        private static string EscapeSqlIdentifier(string value)
        {
            return value?.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Trims the value and compares it ignoring case. Only "desc" gives desc; anything else,
        /// null included, gives asc, so only these two keywords reach the SQL.
        /// </summary>
        private static string SortDirection(string value)
        {
            return string.Equals(value?.Trim(), "desc", StringComparison.OrdinalIgnoreCase) ? "desc" : "asc";
        }

        /// <summary>
        /// Returns the posted object with the current page, all filtered rows, column names,
        /// dropdown choices, total count and header fields filled in. If no definition row matches
        /// ReportId, it comes back with only ReportColumns reset to an empty list.
        /// </summary>
        [HttpPost]
        [Route("GetReportData")]
        public IHttpActionResult GetReportData(ReportsData reportsData)
        {
            int TotalCount = 0;
            try
            {
                DataTable dt = new DataTable();
                OracleCommand cmd = new OracleCommand();
                reportsData.ReportColumns = new List<string>();
                cmd.Parameters.Add("p_ReportId", OracleDbType.Int32).Value = reportsData.ReportId;
                dt = ClsOracleDataBase.GetDataTable("GetDynamicReportById", cmd, "");
                 
                if (dt.Rows.Count > 0)
                {
                    // reportQuery is wrapped and filtered below. reportQuery1 keeps the bare
                    // stored SQL, which is later run unfiltered to fill allDrpValues.
                    string reportQuery = dt.Rows[0]["ReportQry"].ToString();
                    string reportQuery1 = dt.Rows[0]["ReportQry"].ToString();

                    if (reportsData.ReportsFilters == null)
                    {
                        reportsData.ReportsFilters = new List<ReportsFilter>();
                    }
                    // With no posted filters, they come from ReportParams, a '|'-separated list of
                    // [Name:Type] entries. "[Branch:Dropdown]|[Day:Date]" gives the filters
                    // Branch/Dropdown and Day/Date. Empty pieces are skipped, and each entry needs
                    // a ':'.
                    if (reportsData.ReportsFilters.Count == 0)
                    {
                        string[] reportParams = dt.Rows[0]["ReportParams"].ToString().Split('|');
                        foreach (string s in reportParams)
                        {
                            if (s != "")
                            {
                                ReportsFilter filter = new ReportsFilter();
                                // Split and Replace strip the brackets: "[Branch" becomes Branch
                                // and "Dropdown]" becomes Dropdown.
                                filter.ParamName = s.Split(':')[0].Replace("[", "");
                                filter.ParamType = s.Split(':')[1].Replace("]", "");
                                filter.drpValues = new List<string>();
                                reportsData.ReportsFilters.Add(filter);
                            }
                        }
                    }
                    // Oracle assigns rownum only to rows that pass the WHERE clause, so SrNo
                    // numbers the filtered rows from 1. "where 1 = 1" lets each filter be appended
                    // as " and ...". The outer parenthesis is left open here and closed later with
                    // ")b".
                    reportQuery = "select * from (select rownum SrNo,a.* from (" + reportQuery + ")a where 1 = 1";

                    foreach (ReportsFilter filter in reportsData.ReportsFilters)
                    {
                        // A Dropdown filter is skipped while its value is the "Select..."
                        // placeholder, and a Textbox filter is skipped when empty. ParamName is
                        // quoted as an identifier, so it must match the inner query's column name
                        // exactly, including case.
                        if (filter.ParamType == "Dropdown" && filter.ParamValue != null && filter.ParamValue != "Select...")
                        {
                            reportQuery = reportQuery + " and \"" + EscapeSqlIdentifier(filter.ParamName) + "\" = '" + EscapeSqlLiteral(filter.ParamValue) + "'";
                        }
                        if (filter.ParamType == "Textbox" && filter.ParamValue != null && filter.ParamValue != "")
                        {
                            reportQuery = reportQuery + " and \"" + EscapeSqlIdentifier(filter.ParamName) + "\" = '" + EscapeSqlLiteral(filter.ParamValue) + "'";
                        }
                        if (filter.ParamType == "Date" && filter.ParamValue != null && filter.ParamValue != "")
                        {
                            // A Date value is parsed with the DD-MM-YY mask, for example
                            // "05-03-24".
                            reportQuery = reportQuery + " and \"" + EscapeSqlIdentifier(filter.ParamName) + "\" like TO_DATE('" + EscapeSqlLiteral(filter.ParamValue) + "','DD-MM-YY')";

                        }
                        if (filter.ParamType == "Daterange" && filter.ParamValue != null && filter.ParamValue != "")
                        {
                            // Daterange is gated on ParamValue but reads ParamValueFrom and
                            // ParamValueTo. trunc drops the time, so rows on the end day itself
                            // are included.
                            reportQuery = reportQuery + " and trunc(\"" + EscapeSqlIdentifier(filter.ParamName) + "\") between TO_DATE('" + EscapeSqlLiteral(filter.ParamValueFrom) + "','DD-MM-YY') and TO_DATE('" + EscapeSqlLiteral(filter.ParamValueTo) + "','DD-MM-YY')";

                        }
                    }

                    // Closes the wrapper without paging. This text feeds ReportAllData and the
                    // total count, and its [#UserId#] placeholder gets LoginUserId with single
                    // quotes doubled.
                    string reportQueryAll = reportQuery + ")b";
                    reportQueryAll = reportQueryAll.Replace("[#UserId#]", EscapeSqlLiteral(reportsData.LoginUserId));

                    // Keeps rows whose SrNo is between (PageNo-1)*PageSize+1 and PageNo*PageSize.
                    // PageNo 3 with PageSize 10 gives rows 21 to 30. PageSize 0 gives 1 to 0,
                    // which is no rows.
                    reportQuery = reportQuery + ")b where b.SrNo Between ((" + reportsData.PageNo.ToString() + "-1)*" + reportsData.PageSize.ToString() + " +1) AND (" + reportsData.PageNo.ToString() + " * " + reportsData.PageSize.ToString() + ")";
                    // The order by comes after SrNo is fixed, so it reorders only the rows already
                    // chosen for this page.
                    if (reportsData.SortValue != "")
                    {
                        reportQuery = reportQuery + "order by \"" + EscapeSqlIdentifier(reportsData.columnName) + "\" " + SortDirection(reportsData.SortValue);
                    }
                    reportQuery = reportQuery.Replace("[#UserId#]", EscapeSqlLiteral(reportsData.LoginUserId));
                    DataTable dta = ClsOracleDataBase.GetDataTable(reportQuery);
                    DataTable dtAll = ClsOracleDataBase.GetDataTable(reportQueryAll);

                    // The paged result includes SrNo, so it appears in ReportColumns ahead of the
                    // report's own columns.
                    foreach (DataColumn dcol in dta.Columns)
                    {
                        reportsData.ReportColumns.Add(dcol.ColumnName);
                    }

                    reportsData.ReportData = ConvertDataTabletoString(dta);
                    reportsData.ReportAllData = ConvertDataTabletoString(dtAll);

                    if (reportsData.ReportsFilters.Count != 0)
                    {
                        foreach (ReportsFilter filter in reportsData.ReportsFilters)
                        {
                            if (filter.ParamType == "Dropdown")
                            {
                                filter.drpValues.Add("Select...");
                                // drpValues lists the distinct non-blank values on the current
                                // page. allDrpValues runs the bare stored SQL once per Dropdown
                                // filter. Both start with "Select...", the placeholder skipped
                                // when filtering. drpValues must already be a list, as it is for
                                // filters built from ReportParams.
                                List<string> dr = dta.AsEnumerable().Where(o => o[filter.ParamName].ToString().Trim() != "").Select(o => o[filter.ParamName].ToString()).Distinct().ToList();
                                filter.drpValues.AddRange(dr);
                                filter.allDrpValues = new List<string>();
                                DataTable dtd = ClsOracleDataBase.GetDataTable(reportQuery1);
                                List<string> dr1 = dtd.AsEnumerable().Where(o => o[filter.ParamName].ToString().Trim() != "").Select(o => o[filter.ParamName].ToString()).Distinct().ToList();
                                filter.allDrpValues.Add("Select...");
                                filter.allDrpValues.AddRange(dr1);
                            }

                        }
                    }

                    // Counts the unpaged filtered rows so the caller can work out the number of
                    // pages.
                    TotalCount = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("select count(*) from (" + reportQueryAll + ") c"));
                    reportsData.TotalNoOfRecords = TotalCount;
                    reportsData.ReportHeader = dt.Rows[0]["ReportHeader"].ToString();
                    reportsData.ReportDescription = dt.Rows[0]["reportDescription"].ToString();
                    // ReportId is replaced by the stored DynamicReportId.
                    reportsData.ReportId = Convert.ToInt32(dt.Rows[0]["DynamicReportId"]);
                }
              
                    return Ok(reportsData);
             
            }
            catch (Exception ex)
            {
                // Logs the error with the class and method name, then rethrows it so the request
                // still fails.
                CommanCls.logerrors(this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
                throw;
            }
        }




        /// <summary>
        /// Saves a report's name, header, description and SQL through the SubmitReportConfig
        /// procedure, which returns two cursors. Column names from the first cursor are appended to
        /// ReportColumns, and the "ids" value in the second cursor's first row becomes ReportId.
        /// </summary>
        [HttpPost]
        [Route("SubmitReportConfig")]
        public IHttpActionResult SubmitReportConfig(ReportsData ObjReportsData)
        {
            try
            {
                List<string> reportColumns = new List<string>();
                OracleCommand orclcmd = new OracleCommand();
                orclcmd.Parameters.Add("p_ReportName", OracleDbType.Varchar2).Value = ObjReportsData.ReportName;
                orclcmd.Parameters.Add("p_ReportHeader", OracleDbType.Varchar2).Value = ObjReportsData.ReportHeader;
                orclcmd.Parameters.Add("p_ReportDescription", OracleDbType.Varchar2).Value = ObjReportsData.ReportDescription;
                orclcmd.Parameters.Add("p_ReportQuery", OracleDbType.Varchar2).Value = ObjReportsData.ReportQuery;
                orclcmd.Parameters.Add("p_loginId", OracleDbType.Int32).Value = 22;
                orclcmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                orclcmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet ds = ClsOracleDataBase.GetDataSet("SubmitReportConfig", orclcmd);
                DataTable dt = ds.Tables[0];
                DataTable dt1 = ds.Tables[1];
                if (ObjReportsData.ReportColumns == null)
                {
                    ObjReportsData.ReportColumns = new List<string>();
                }
                foreach (System.Data.DataColumn col in dt.Columns)
                {
                    ObjReportsData.ReportColumns.Add(col.ColumnName);
                }
                // Requires the second cursor to return at least one row.
                ObjReportsData.ReportId = Convert.ToInt32(dt1.Rows[0]["ids"]);
                return Ok(ObjReportsData);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
                throw;
            }
        }

        /// <summary>
        /// Sends ReportId and the ReportParameter text to the SubmitReportParameter procedure and
        /// returns the Message column of its first row as the response body.
        /// </summary>
        [HttpPost]
        [Route("SubmitReportParameter")]
        public IHttpActionResult SubmitReportParameter(ReportsData ObjReportsData)
        {
            try
            {
                List<string> reportColumns = new List<string>();
                OracleCommand orclcmd = new OracleCommand();
                orclcmd.Parameters.Add("p_ReportId", OracleDbType.Int32).Value = ObjReportsData.ReportId;
                orclcmd.Parameters.Add("p_ReportParameter", OracleDbType.Varchar2).Value = ObjReportsData.ReportParameter;
                orclcmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet ds = ClsOracleDataBase.GetDataSet("SubmitReportParameter", orclcmd);
                DataTable dt = ds.Tables[0];
                string msg = dt.Rows[0]["Message"].ToString();
                return Ok(msg);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
                throw;
            }
        }

        /// <summary>
        /// Lists each saved report with only its id, menu name and description set. With no rows it
        /// returns an empty list.
        /// </summary>
        [HttpGet]
        [Route("getAllReportsConfig")]
        public IHttpActionResult getAllReportsConfig()
        {
            try
            {
                List<ReportsData> reportColumns = new List<ReportsData>();
                DataTable dt = new DataTable();
                OracleCommand orclcmd = new OracleCommand();
                orclcmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("getAllReportsConfig", orclcmd, "");
                if (dt.Rows.Count > 0)
                {
                    reportColumns = (from DataRow dr in dt.Rows
                                     select new ReportsData()
                                     {
                                         ReportId = Convert.ToInt32(dr["DYNAMICREPORTID"].ToString()),
                                         ReportName = dr["REPORTMENUNAME"].ToString(),
                                         ReportDescription = dr["REPORTDESCRIPTION"].ToString(),
                                     }).ToList();
                }

                return Ok(reportColumns);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
                throw;
            }
        }


    }
        /// <summary>
        /// Holds one report parameter. Dropdown, Textbox and Date read ParamValue, while Daterange
        /// reads ParamValueFrom and ParamValueTo. drpValues holds choices from the current page,
        /// and allDrpValues holds choices from the whole stored query.
        /// </summary>
        public class ReportsFilter
    {
        public string ParamName { get; set; }
        public string ParamValue { get; set; }
        public string ParamValueFrom { get; set; }
        public string ParamValueTo { get; set; }
        public string ParamType { get; set; }

        public List<string> drpValues { get; set; }

        public List<string> allDrpValues { get; set; }

    }

    /// <summary>
    /// Carries both the request and the response for the report actions. PageNo defaults to 1 when
    /// the caller leaves it out.
    /// </summary>
    public class ReportsData
        {
        public int ReportId { get; set; }
        public string ReportName { get; set; }
        public string ReportQuery { get; set; }
        public string ReportParameter { get; set; }
        public string ReportHeader { get; set; }
        public string ReportDescription { get; set; }
        /// <summary>
        /// ReportData holds the current page and ReportAllData all filtered rows, each as a JSON
        /// array from ConvertDataTabletoString.
        /// </summary>
        public string ReportData { get; set; }
        public string ReportAllData { get; set; }
        public List<string> ReportColumns { get; set; }
        public List<ReportsFilter> ReportsFilters { get; set; }
        public int TotalNoOfRecords { get; set; }
        public int PageNo { get; set; } = 1;
        public int PageSize { get; set; }
        /// <summary>
        /// "desc" in any case sorts by columnName descending, and any other value sorts ascending.
        /// </summary>
        public string SortValue { get; set; }
        /// <summary>
        /// Replaces the [#UserId#] placeholder in the stored SQL, with single quotes doubled.
        /// </summary>
        public string LoginUserId { get; set; }
        public string columnName { get; set; }
        public string drpfilter { get; set; }
        public string txtfilter { get; set; }
        public string crdfilter { get; set; }
        public string fromCrdfilter { get; set; }
        public string toCrdfilter { get; set; }

    }
}
