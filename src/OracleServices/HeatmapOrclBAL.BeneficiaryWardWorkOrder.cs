/*
 * Three queries back a utilisation heatmap. Each decrypts the AES-encrypted user and customer ids,
 * binds the numeric user id and any filters to a new OracleCommand with an output ref cursor, and
 * runs a stored procedure through ClsOracleDataBase.GetDataTable. Each row of the resulting
 * DataTable is copied into an ExpandoObject whose members are all strings. The list goes back to
 * the caller, and only the ward-wise query sorts it. Calls share no state, and every method logs
 * its steps through CommanCls, then logs and rethrows any exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Web;
using Oracle.ManagedDataAccess.Client;
using LMSBankApi.Services;
using LMSBankApi.DAL;

namespace LMSBankApi.OracleServices
{
    public partial class HeatmapOrclBAL
    {
        #region[Getbeneficiarywiseutilisation]
        /// <summary>
        /// Builds one entry per row the procedure returns for the user, with payee, date, amount,
        /// scheme, ULB and ward. An empty cursor yields an empty list rather than null.
        /// </summary>
        public List<dynamic> GetBeneficiaryWiseUtilization(string Userid,string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetBeneficiaryWiseUtilization", "Paramater Declarations", "Step 2");
                clsEncr clsencr = new clsEncr();
                Userid = clsencr.DecryptStringAES(Userid);
                customerid = clsencr.DecryptStringAES(customerid);
                DataTable dtSTatejson;
                List<dynamic> lstSTatejson = new List<dynamic>();
                OracleCommand drJson = new OracleCommand();
                // The decrypted user id must parse as a 64-bit integer. Text such as "12a" makes
                // Convert.ToInt64 throw FormatException, which the catch block logs and rethrows.
                drJson.Parameters.Add("v_UserId", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                // The output ref cursor is how the procedure hands back its result set, which
                // GetDataTable turns into dtSTatejson.
                drJson.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetBeneficiaryWiseUtilization", "SP GETBeneficiaryWiseUtilization", "Step 3");
                dtSTatejson = ClsOracleDataBase.GetDataTable("GETBeneficiaryWiseUtilization", drJson, "");


                // Each cell goes through ToString, so a database null becomes an empty string, and
                // numbers and dates arrive in their text form. A column name the result lacks
                // throws ArgumentException.
                foreach (DataRow item in dtSTatejson.Rows)
                {
                    dynamic stateList = new ExpandoObject();
                    stateList.PayeeName = item["PAYEENAME"].ToString();
                    stateList.Date = item["DATE1"].ToString();
                    stateList.Amount = item["AMOUNT"].ToString();
                    stateList.SchemeName = item["SCHEMENAME"].ToString();
                    stateList.ULBName = item["ULBName"].ToString();
                    stateList.WardNumber = item["WARDNUMBER"].ToString();
                    lstSTatejson.Add(stateList);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetBeneficiaryWiseUtilization", "Get the beneficiary wisr utlization list", "Step 4 End");
                return lstSTatejson;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetStateUtilization", ex);
                throw ex;
            }
        }
        #endregion[Getbeneficiarywiseutilisation]
        #region[GetULBWardWiseUtilization]
        /// <summary>
        /// Returns allocated and utilised limits per ward, filtered by financial year, project and
        /// ULB name, and sorted by ULB.
        /// </summary>
        public List<dynamic> GetULBWardWiseUtilization(string Userid, string customerid,string Financialyear,string ProjectName,string ULBName)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetULBWardWiseUtilization", "Paramater Declarations", "Step 2");
                clsEncr clsencr = new clsEncr();
                Userid = clsencr.DecryptStringAES(Userid);
                customerid = clsencr.DecryptStringAES(customerid);
                // ProjectName is optional and is decrypted only when present, so a null goes to
                // the procedure unchanged. Financialyear and ULBName are sent exactly as received.
                ProjectName = ProjectName != null ? clsencr.DecryptStringAES(ProjectName) : ProjectName;
                DataTable dtSTatejson;
                List<dynamic> lstSTatejson = new List<dynamic>();
                OracleCommand drJson = new OracleCommand();
                drJson.Parameters.Add("v_UserId", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                drJson.Parameters.Add("v_FinancialYear", OracleDbType.Varchar2).Value =Financialyear;
                drJson.Parameters.Add("v_ProjectName", OracleDbType.Varchar2).Value = ProjectName;
                drJson.Parameters.Add("v_ULBName", OracleDbType.Varchar2).Value = ULBName;
                drJson.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetULBWardWiseUtilization", "SP GETULBWARDWISEUTILIZATION", "Step 3");
                dtSTatejson = ClsOracleDataBase.GetDataTable("GETULBWARDWISEUTILIZATION", drJson, "");

                foreach (DataRow item in dtSTatejson.Rows)
                {
                    dynamic stateList = new ExpandoObject();
                    stateList.ULBName = item["ULBNAME"].ToString();
                    stateList.WardName = item["WARDNAME"].ToString();
                    // DataRow lookup by name falls back to a case-insensitive match, so
                    // "UtilizedLimit" still resolves if the cursor reports the column in another
                    // case.
                    stateList.UtilizedLimit = item["UtilizedLimit"].ToString();
                    stateList.AllocatedLimit = item["ALLOCATIONLIMIT"].ToString();
                    lstSTatejson.Add(stateList);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetULBWardWiseUtilization", "Function end", "Step 4 End");
                // OrderBy is stable, so wards of the same ULB keep the procedure's order. For
                // example, rows (B, w1), (A, w2), (B, w3) come out as (A, w2), (B, w1), (B, w3).
                return lstSTatejson.OrderBy(x => x.ULBName).ToList();
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetStateUtilization", ex);
                throw ex;
            }
        }
        #endregion[GetULBWardWiseUtilization]
        #region[GetWorkOrderUtilization]
        /// <summary>
        /// Takes the same filters and decryption as the ward-wise query but returns one entry per
        /// work order, in the order the procedure yields them, with no sorting.
        /// </summary>
        public List<dynamic> GetWorkOrderUtilization(string Userid, string customerid, string Financialyear, string ProjectName, string ULBName)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetWorkOrderUtilization", "Paramater Declarations", "Step 2");
                clsEncr clsencr = new clsEncr();
                Userid = clsencr.DecryptStringAES(Userid);
                customerid = clsencr.DecryptStringAES(customerid);
                // As in the ward-wise query, a null ProjectName skips decryption and is bound as
                // is.
                ProjectName = ProjectName != null ? clsencr.DecryptStringAES(ProjectName) : ProjectName;
                DataTable dtSTatejson;
                List<dynamic> lstSTatejson = new List<dynamic>();
                OracleCommand drJson = new OracleCommand();
                drJson.Parameters.Add("v_UserId", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                drJson.Parameters.Add("v_FinancialYear", OracleDbType.Varchar2).Value = Financialyear;
                drJson.Parameters.Add("v_ProjectName", OracleDbType.Varchar2).Value = ProjectName;
                drJson.Parameters.Add("v_ULBName", OracleDbType.Varchar2).Value = ULBName;
                drJson.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetWorkOrderUtilization", "SP GETWORKORDERUTILIZATIONSTATUS", "Step 3");
                dtSTatejson = ClsOracleDataBase.GetDataTable("GETWORKORDERUTILIZATIONSTATUS", drJson, "");

                foreach (DataRow item in dtSTatejson.Rows)
                {
                    dynamic stateList = new ExpandoObject();
                    stateList.ULBName = item["ULBNAME"].ToString();
                    // The lowercase column name relies on the same case-insensitive lookup as the
                    // mixed-case limit column below.
                    stateList.WorkOrderNumber = item["workordernumber"].ToString();
                    stateList.UtilizedLimit = item["UtilizedLimit"].ToString();
                    stateList.AllocatedLimit = item["ALLOCATIONLIMIT"].ToString();
                    lstSTatejson.Add(stateList);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetWorkOrderUtilization", "Function end", "Step 4 End");
                return lstSTatejson;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetStateUtilization", ex);
                // Rethrowing after logging lets the caller see the failure instead of an empty
                // list.
                throw ex;
            }
        }
        #endregion[GetWorkOrderUtilization]

    }
}
