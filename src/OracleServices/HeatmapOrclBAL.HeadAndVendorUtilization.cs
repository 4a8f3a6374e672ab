/*
 * Reads utilization figures for heatmap views from Oracle stored procedures and returns them as
 * lists. Each public method decrypts the caller's AES-encrypted identifiers with its own clsEncr
 * and builds an OracleCommand with input parameters plus one ref-cursor output. It runs the
 * command through ClsOracleDataBase.GetDataTable and maps each returned row to one list item. The
 * methods share no state and can be called in any order. Failures are logged through CommanCls and
 * then propagate to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Net.Http;
using Oracle.ManagedDataAccess.Client;
using LMSBankApi.Models;
using Newtonsoft.Json;
using LMSBankApi.Services;
using LMSBankApi.DAL;
using System.Net.Http.Headers;
using System.Dynamic;
using static LMSBankApi.DAL.ClsOracleDataBase;
using System.Data.SqlClient;

namespace LMSBankApi.OracleServices
{
    public partial class HeatmapOrclBAL
    {

        /// <summary>
        /// Returns one dynamic item per scheme, holding allocated, utilized and balance limits for
        /// the given user, financial year, project and ULB. Userid, customerid and ProjectName
        /// arrive encrypted, while Financialyear and ULBName are bound as received.
        /// </summary>
        public List<dynamic> GetHeadUtilization(string Userid, string customerid, string Financialyear, string ProjectName, string ULBName)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetHeadUtilization", "Paramater Declarations", "Step 2");
                var clsen = new clsEncr();
                Userid = clsen.DecryptStringAES(Userid);
                customerid = clsen.DecryptStringAES(customerid);
                // ProjectName is optional, so a null value skips decryption and is bound as a null
                // parameter value instead of failing inside the decryptor.
                ProjectName = ProjectName != null ? clsen.DecryptStringAES(ProjectName) : ProjectName;
                DataTable dtfinancialYearDetails;
                List<dynamic> helist_UtilizationAgainstHead = new List<dynamic>();
                var cmd = new OracleCommand();
                // The decrypted Userid must be a numeric string that fits in Int64. Otherwise
                // Convert throws FormatException or OverflowException, and the catch block logs it
                // and rethrows.
                cmd.Parameters.Add("v_UserId", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                cmd.Parameters.Add("v_FinancialYear", OracleDbType.Varchar2).Value = Financialyear;
                cmd.Parameters.Add("v_ProjectName", OracleDbType.Varchar2).Value = ProjectName;
                cmd.Parameters.Add("v_ULBName", OracleDbType.Varchar2).Value = ULBName;
                // The ref cursor is the output that the helper reads into the DataTable. ODP.NET
                // binds by position unless binding by name is enabled, so the order of these Add
                // calls should follow the procedure's argument list.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetHeadUtilization", "SP GETHEADWISEUTILIZATION", "Step 3");
                dtfinancialYearDetails = LMSBankApi.DAL.ClsOracleDataBase.GetDataTable("GETHEADWISEUTILIZATION", cmd, "");

                // An empty cursor yields an empty list rather than null, so callers can enumerate
                // the result without a null check.
                foreach (DataRow dtfinancialYearDetailsrow in dtfinancialYearDetails.Rows)
                {
                    dynamic temp = new ExpandoObject();
                    // Every column is copied as a string. A database null becomes an empty string
                    // through DBNull.ToString, and a column name missing from the result throws
                    // ArgumentException. For example, a numeric AllocatedLimit of 5000 becomes
                    // "5000".
                    temp.SchemeName = dtfinancialYearDetailsrow["SCHEMENAME"].ToString();
                    temp.AllocatedLimit = dtfinancialYearDetailsrow["AllocatedLimit"].ToString();
                    temp.UtilizedLimit = dtfinancialYearDetailsrow["UtilizedLimit"].ToString();
                    temp.BalanceLimit = dtfinancialYearDetailsrow["BalanceLimit"].ToString();
                    helist_UtilizationAgainstHead.Add(temp);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetHeadUtilization", "Function end", "Step 4 End");
                return helist_UtilizationAgainstHead;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetStateUtilization", ex);
                // Rethrowing after logging means the caller still sees the failure, with the log
                // entry written first.
                throw ex;
            }
        }

        /// <summary>
        /// Returns one fundAllocationUtlization per row of GetStateWiseUtilization, filtered only
        /// by the user and customer identifiers.
        /// </summary>
        public List<fundAllocationUtlization> GetInterestStatus(string Userid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetInterestStatus", "Paramater Declarations", "Step 2");
                clsEncr clsen = new clsEncr();
                Userid = clsen.DecryptStringAES(Userid);
                customerid = clsen.DecryptStringAES(customerid);
                DataTable dtfundAllocationUtlization;
                List<fundAllocationUtlization> fundAllocListitem = new List<fundAllocationUtlization>();
                var cmd = new OracleCommand();
                cmd.Parameters.Add("v_Userid", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                // customerid must decrypt to a value within Int32 range. A value above 2147483647
                // throws OverflowException, even though the user id is bound as Int64.
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetInterestStatus", "SP GetStateWiseUtilization", "Step 3");
                dtfundAllocationUtlization = LMSBankApi.DAL.ClsOracleDataBase.GetDataTable("GetStateWiseUtilization", cmd, "");

                // The list length equals the row count returned by the procedure, so zero rows
                // give an empty list.
                foreach (DataRow dtfundAllocationUtlizationrow in dtfundAllocationUtlization.Rows)
                {
                    fundAllocationUtlization temp = new fundAllocationUtlization();
                    fundAllocListitem.Add(temp);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetInterestStatus", "Get the list fund Allocation Utlization", "Step 4 End");
                return fundAllocListitem;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetStateUtilization", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the sub-head breakdown as scheme, sub-scheme, ULB and utilized limit per row,
        /// using the same decryption and filters as GetHeadUtilization.
        /// </summary>
        public List<dynamic> GetSubHeadWiseUtilization(string Userid, string customerid, string Financialyear, string ProjectName, string ULBName)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetSubHeadWiseUtilization", "Paramater Declarations", "Step 2");
                var clsen = new clsEncr();
                Userid = clsen.DecryptStringAES(Userid);
                customerid = clsen.DecryptStringAES(customerid);
                // A null ProjectName again bypasses decryption, so callers may omit the project
                // and still get rows for the other filters.
                ProjectName = ProjectName != null ? clsen.DecryptStringAES(ProjectName) : ProjectName;
                DataTable dtfinancialYearDetails;

                 List<dynamic> SubheadWiseUtilization = new List<dynamic>();
                var cmd = new OracleCommand();
                cmd.Parameters.Add("v_Userid", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                cmd.Parameters.Add("v_FinancialYear", OracleDbType.Varchar2).Value = Financialyear;
                cmd.Parameters.Add("v_ProjectName", OracleDbType.Varchar2).Value = ProjectName;
                cmd.Parameters.Add("v_ULBName", OracleDbType.Varchar2).Value = ULBName;
                cmd.Parameters.Add("v_Cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetSubHeadWiseUtilization", "SP GetSubHeadWiseUtilization", "Step 3");
                // The result set must expose SCHEMENAME, SUBSCHEMENAME, ULBNAME and UtilizedLimit
                // columns for the mapping loop below to succeed.
                dtfinancialYearDetails = LMSBankApi.DAL.ClsOracleDataBase.GetDataTable("GETSubHeadWiseUtilization", cmd, "");

                foreach (DataRow dtfinancialYearDetailsrow in dtfinancialYearDetails.Rows)
                {
                    // Each row becomes an ExpandoObject, so the property names set here are
                    // exactly the keys a JSON serializer emits for the client.
                    dynamic temp = new ExpandoObject();
                    temp.SchemeName = dtfinancialYearDetailsrow["SCHEMENAME"].ToString();
                    temp.SubSchemeName = dtfinancialYearDetailsrow["SUBSCHEMENAME"].ToString();
                    temp.ULBName = dtfinancialYearDetailsrow["ULBNAME"].ToString();
                    temp.UtilizedLimit = dtfinancialYearDetailsrow["UtilizedLimit"].ToString();
                    SubheadWiseUtilization.Add(temp);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetSubHeadWiseUtilization", "Function End", "Step 4 End");
                return SubheadWiseUtilization;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetStateUtilization", ex);
                throw ex;
            }
        }
        
        /// <summary>
        /// Returns vendor payment rows of payee, date, amount, scheme, ULB and ward, filtered only
        /// by user id. customerid is decrypted but is not sent to the procedure.
        /// </summary>
        public List<dynamic> GetVendorWiseUtilization(string Userid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetVendorWiseUtilization", "Paramater Declarations", "Step 2");
                clsEncr clsen = new clsEncr();
                Userid = clsen.DecryptStringAES(Userid);
                customerid = clsen.DecryptStringAES(customerid);
                DataTable dtfundAllocationUtlization;

                List<dynamic> fundAllocListitem = new List<dynamic>();
                var cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetVendorWiseUtilization", "SP GETVendorWiseUtilization", "Step 3");
                // Only the user id and the output cursor are bound, so the procedure's signature
                // must take exactly these two arguments.
                dtfundAllocationUtlization = LMSBankApi.DAL.ClsOracleDataBase.GetDataTable("GETVendorWiseUtilization", cmd, "");

                foreach (DataRow dtfundAllocationUtlizationrow in dtfundAllocationUtlization.Rows)
                {
                    dynamic temp = new ExpandoObject();
                    temp.PayeeName = dtfundAllocationUtlizationrow["PAYEENAME"].ToString();
                    // If DATE1 comes back as a DateTime, ToString formats it with the current
                    // thread culture. The resulting string shape then depends on the server's
                    // regional settings, not on the database.
                    temp.Date = dtfundAllocationUtlizationrow["DATE1"].ToString();
                    temp.Amount = dtfundAllocationUtlizationrow["AMOUNT"].ToString();
                    temp.SchemeName = dtfundAllocationUtlizationrow["SCHEMENAME"].ToString();
                    // The ULB column lookup is case-insensitive in DataRow, so "ULBName" still
                    // matches a column returned as ULBNAME.
                    temp.ULBName = dtfundAllocationUtlizationrow["ULBName"].ToString();
                    temp.WardNumber = dtfundAllocationUtlizationrow["WARDNUMBER"].ToString();
                    fundAllocListitem.Add(temp);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetVendorWiseUtilization", "Function End", "Step 4 End");
                return fundAllocListitem;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetStateUtilization", ex);
                // As in the other methods, the exception is logged and rethrown, so an empty list
                // is never returned on failure.
                throw ex;
            }
        }

       
      
    }
}
