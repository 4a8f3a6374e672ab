/*
 * Fetches map coordinates for ULBs from Oracle. GetULBAddress decrypts the user id and passes it,
 * with an optional ULBIds filter, to the GETDASHBOARDULBADDRESS stored procedure. It then turns
 * each returned row into a dynamic object holding the id, name, longitude and latitude as strings.
 * Progress is logged at numbered steps, and any failure is logged and then rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Dynamic;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Oracle.ManagedDataAccess.Client;
using System.Net.Mail;

namespace LMSBankApi.OracleServices
{
    public partial class HeatmapOrclBAL
    {
        public List<object> GetULBAddress(string Userid, string ULBIds)
        {
            try
            {
                Services.CommanCls.informationLog("HeatmapOrclBAL", "GetULBAddress", "Paramater Declarations", "Step 2");

                DAL.clsEncr clsencr = new DAL.clsEncr();
                // The incoming id is encrypted text, and after decryption it must be numeric:
                // Convert.ToInt64 throws when it binds the value, and the catch block logs that
                // error and rethrows it.
                Userid = clsencr.DecryptStringAES(Userid);
                // A blank or whitespace-only filter becomes null, so it is sent as DBNull and
                // logged as "ALL". For example, "  " is never passed as a string of spaces.
                ULBIds = string.IsNullOrWhiteSpace(ULBIds) ? null : ULBIds;

                DataTable dt;
                List<object> returndata = new List<object>();

                // Prepare Oracle parameters
                OracleCommand Oraclecmd = new OracleCommand();
                // Oracle binds parameters by position unless BindByName is set, so this order must
                // match the procedure's parameter list.
                Oraclecmd.Parameters.Add("v_UserId", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                Oraclecmd.Parameters.Add("v_ULBIDS", OracleDbType.Varchar2).Value = string.IsNullOrEmpty(ULBIds) ? (object)DBNull.Value : ULBIds;
                Oraclecmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                Services.CommanCls.informationLog("HeatmapOrclBAL", "GetULBAddress", "SP -GETDASHBOARDULBAddress with ULBIds: " + (ULBIds ?? "ALL"), "Step 3");

                // Execute stored procedure
                dt = DAL.ClsOracleDataBase.GetDataTable("GETDASHBOARDULBADDRESS", Oraclecmd, "");

                foreach (DataRow dr in dt.Rows)
                {
                    // ToString turns a null database column into an empty string, so missing
                    // coordinates arrive as "" rather than null.
                    dynamic ULBAddress = new ExpandoObject();
                    ULBAddress.ULBId = dr["ID"].ToString();
                    ULBAddress.UlbName = dr["ULBNAME"].ToString();
                    ULBAddress.Longitude = dr["LONGITUDE"].ToString();
                    ULBAddress.Latitude = dr["LATITUDE"].ToString();
                    returndata.Add(ULBAddress);
                }

                Services.CommanCls.informationLog("HeatmapOrclBAL", "GetULBAddress", "Function End", "Step 4 End");
                return returndata;
            }
            catch (Exception ex)
            {
                Services.CommanCls.logerrors("HeatmapOrclBAL", "GetULBAddress", ex);
                throw ex;
            }
        }
    }
}
