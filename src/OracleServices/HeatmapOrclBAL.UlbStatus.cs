/*
 * Reads ULB-level dashboard data for one user from Oracle stored procedures and turns the rows
 * into objects for the caller. Each method AES-decrypts the incoming user id, adds input
 * parameters and RefCursor outputs to an OracleCommand, runs the procedure through
 * ClsOracleDataBase, and maps each returned row. GetULBStatus returns typed ULBwiseUtilization
 * items built by joining three result sets on ULB name. GetTransactionStatus and GetULBS return
 * ExpandoObject rows whose property names are set at runtime. Each method logs any exception and
 * then rethrows it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using LMSBankApi.Services;
using LMSBankApi.Models;
using System.Dynamic;
using LMSBankApi.DAL;
using Oracle.ManagedDataAccess.Client;

namespace LMSBankApi.OracleServices
{
    public partial class HeatmapOrclBAL
    {
        /// <summary>
        /// Builds one ULBwiseUtilization per row of the first cursor, which supplies the project
        /// figures. The AOE and IEC figures come from the second and third cursors, using the first
        /// row whose ULBNAME equals this row's name. For example, two ULB rows in the first cursor
        /// give a list of two items.
        /// </summary>
        public List<ULBwiseUtilization> GetULBStatus(string Userid, string customerid, string Financialyear, string ProjectName, string ULBName)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetULBStatus", "Paramater Declarations", "Step 2");
                var clsEncr = new clsEncr();
                // Userid must decrypt to a whole number because it is converted to Int64 below.
                // Any other text makes Convert.ToInt64 throw, and that failure goes to the catch
                // block.
                Userid = clsEncr.DecryptStringAES(Userid);
                customerid = clsEncr.DecryptStringAES(customerid);
                // A null ProjectName is passed on without decryption, so the procedure receives
                // null for v_ProjectName. Financialyear and ULBName are sent exactly as the caller
                // gave them.
                ProjectName = ProjectName != null ? clsEncr.DecryptStringAES(ProjectName) : ProjectName;
                DataSet Response;
                List<ULBwiseUtilization> list = new List<ULBwiseUtilization>();
                OracleCommand oraCmd = new OracleCommand();
                // Unless the helper switches the command to bind by name, ODP.NET binds parameters
                // by position. The order in which they are added therefore has to match the
                // procedure's parameter list.
                oraCmd.Parameters.Add("v_UserId", OracleDbType.Long).Value = Convert.ToInt64(Userid);
                oraCmd.Parameters.Add("v_FinancialYear", OracleDbType.NVarchar2).Value = Financialyear;
                oraCmd.Parameters.Add("v_ProjectName", OracleDbType.NVarchar2).Value = ProjectName;
                oraCmd.Parameters.Add("v_ULBName", OracleDbType.NVarchar2).Value = ULBName;
                // The three output cursors come back as Tables[0], Tables[1] and Tables[2] of the
                // DataSet, in the order they are declared here.
                oraCmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                oraCmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                oraCmd.Parameters.Add("v_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetULBStatus", "SP GETULBSTATUS", "Step 3");
                Response = ClsOracleDataBase.GetDataSet("GETULBSTATUS", oraCmd);
                foreach (DataRow row in Response.Tables[0].Rows)
                {
                    ULBwiseUtilization utilization = new ULBwiseUtilization();
                    utilization.ULBName = row["ULBNAME"].ToString();
                    utilization.ProjectUtilizedLimit = (row["UtilizedLimit"].ToString() != " ") ? Convert.ToDouble(row["UtilizedLimit"].ToString()) : 0;
                    utilization.ProjectOutstandingAmt = (row["OUTSTANDINGAMT"].ToString() != " ") ? Convert.ToDouble(row["OUTSTANDINGAMT"].ToString()) : 0;
                    utilization.ProjectAllocatedLimit = (row["ALLOCATIONLIMIT"].ToString() != " ") ? Convert.ToDouble(row["ALLOCATIONLIMIT"].ToString()) : 0;
                    utilization.ProjectUnutilizedLimit = (row["UnutilizedLimt"].ToString() != " ") ? Convert.ToDouble((row["UnutilizedLimt"].ToString())) : 0;
                    // DataTable.Select filters the second table by this ULB name and index [0]
                    // takes the first match. If no row matches, the indexing throws, the whole
                    // call ends in the catch block, and no partial list is returned. Each field
                    // repeats the same filter.
                    utilization.AOEUtilizedLimit = Convert.ToDouble(Response.Tables[1].Select($"ULBNAME = '{row["ULBNAME"].ToString()}'")[0]["AOEUtilizedLimit"].ToString());
                    utilization.AOEOutstandingAmt = Convert.ToDouble(Response.Tables[1].Select($"ULBNAME = '{row["ULBNAME"].ToString()}'")[0]["AEOOUTSTANDINGAMT"].ToString());
                    utilization.AOEAllocatedLimit = Convert.ToDouble(Response.Tables[1].Select($"ULBNAME = '{row["ULBNAME"].ToString()}'")[0]["AOEALLOCATIONLIMIT"].ToString());
                    utilization.AOEUnutilizedLimit = Convert.ToDouble(Response.Tables[1].Select($"ULBNAME = '{row["ULBNAME"].ToString()}'")[0]["AOEUnutilizedLimit"].ToString());
                    // The third table supplies the IEC figures. Its utilized and allocated columns
                    // are read under names beginning with ICE, while its outstanding and
                    // unutilized columns begin with IEC.
                    utilization.IECUtilizedLimit = Convert.ToDouble(Response.Tables[2].Select($"ULBNAME = '{row["ULBNAME"].ToString()}'")[0]["ICEUtilizedLimit"].ToString());
                    utilization.IECOutstandingAmt = Convert.ToDouble(Response.Tables[2].Select($"ULBNAME = '{row["ULBNAME"].ToString()} '")[0]["IECOUTSTANDINGAMT"].ToString());
                    utilization.IECUnutilizedLimit = Convert.ToDouble(Response.Tables[2].Select($"ULBNAME = '{row["ULBNAME"].ToString()}'")[0]["IECUnutilizedLimit"].ToString());
                    utilization.IECAllocatedLimit = Convert.ToDouble(Response.Tables[2].Select($"ULBNAME = '{row["ULBNAME"].ToString()}'")[0]["ICEALLOCATIONLIMIT"].ToString());
                    list.Add(utilization);
                }

                CommanCls.informationLog("HeatmapOrclBAL", "GetULBStatus", "Get the list ULB wise Utilization", "Step 4 End");
                return list;
            }
            catch (Exception ex)
            {
                // Logging comes before the rethrow, so each failure is recorded and callers still
                // get an exception instead of an empty list.
                CommanCls.logerrors("HeatmapOrclBAL", "GetStateUtilization", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns one dynamic row per transaction with six string properties. Every value goes
        /// through ToString, so dates and amounts reach the caller as text, and a database null
        /// becomes an empty string.
        /// </summary>
        public List<Object> GetTransactionStatus(string Userid, string customerid, string Financialyear, string ProjectName, string ULBName)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetTransactionStatus", "Paramater Declarations", "Step 2");
                var clsEncr = new clsEncr();
                Userid = clsEncr.DecryptStringAES(Userid);
                customerid = clsEncr.DecryptStringAES(customerid);
                ProjectName = ProjectName != null ? clsEncr.DecryptStringAES(ProjectName) : ProjectName;
                DataTable Response;
                List<Object> list = new List<Object>();
                OracleCommand oraCmd = new OracleCommand();
                oraCmd.Parameters.Add("v_UserId", OracleDbType.Long).Value = Convert.ToInt64(Userid);
                oraCmd.Parameters.Add("v_FinancialYear", OracleDbType.NVarchar2).Value = Financialyear;
                oraCmd.Parameters.Add("v_ProjectName", OracleDbType.NVarchar2).Value = ProjectName;
                oraCmd.Parameters.Add("v_ULBName", OracleDbType.NVarchar2).Value = ULBName;
                oraCmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetTransactionStatus", "SP GETTRANSACTIONSTATUS", "Step 3");
                // This procedure declares only one output cursor, so GetDataTable is used instead
                // of GetDataSet.
                Response = ClsOracleDataBase.GetDataTable("GETTRANSACTIONSTATUS", oraCmd, "");
                foreach (DataRow row in Response.Rows)
                {
                    // ExpandoObject lets these properties be assigned through dynamic without a
                    // declared model type.
                    dynamic list1 = new ExpandoObject();
                    list1.CreatedDate = row["CREATEDDATE"].ToString();
                    list1.WorkOrder = row["WORKORDERNUMBER"].ToString();
                    list1.SchemeName = row["SCHEMENAME"].ToString();
                    list1.ULBName = row["ULBName"].ToString();
                    list1.Amount = row["AMOUNT"].ToString();
                    list1.WardNumber = row["WARDNUMBER"].ToString();
                    list.Add(list1);
                }

                CommanCls.informationLog("HeatmapOrclBAL", "GetTransactionStatus", "Function End", "Step 4 End");
                return list;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetStateUtilization", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Lists the account id and name of each ULB that GETDASHBOARDULBS returns for the
        /// decrypted user id.
        /// </summary>
        public List<Object> GetULBS(string Userid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetULBS", "Paramater Declarations", "Step 2");
                var clsEncr = new clsEncr();
                Userid = clsEncr.DecryptStringAES(Userid);
                DataTable Response;
                List<Object> list = new List<Object>();
                OracleCommand oraCmd = new OracleCommand();
                oraCmd.Parameters.Add("v_UserId", OracleDbType.Long).Value = Convert.ToInt64(Userid);
                oraCmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetULBS", "SP GETDASHBOARDULBS", "Step 3");
                Response = ClsOracleDataBase.GetDataTable("GETDASHBOARDULBS", oraCmd, "");
                foreach (DataRow row in Response.Rows)
                {
                    dynamic list1 = new ExpandoObject();
                    list1.AccountId = row["ACCOUNTID"].ToString();
                    list1.UlbName = row["ULBNAME"].ToString();
                    list.Add(list1);
                }

                CommanCls.informationLog("HeatmapOrclBAL", "GetULBS", "Function End", "Step 4 End");
                // The sort key is typed as dynamic, so OrderBy uses the default object comparer.
                // That comparer falls back to string comparison, which is culture-sensitive.
                // Entries with the same name keep their database order because OrderBy is stable.
                return list.OrderBy(x => ((dynamic)x).UlbName).ToList();
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetStateUtilization", ex);
                throw ex;
            }
        }
    }
}
