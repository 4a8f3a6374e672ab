/*
 * Reads the current BOD/EOD configuration row and its edited counterpart from Oracle stored
 * procedures and maps the first returned row onto a model, then sends edited values back through
 * two save procedures. Each method builds a new OracleCommand into the shared cmd field, adds its
 * parameters and hands the command to ClsOracleDataBase. Every method logs a start step and an
 * execute step before the call, and logs its end step only when no exception was thrown.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using System.Web;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using LMSBankApi.DAL;
using System.Data.SqlTypes;
using LMSBankApi.Models;
using LMSBankApi.Services;

namespace LMSBankApi.OracleServices
{
    public class BODEODConfigMasterOrclBAL
    {
        #region BODNEODConfigMaster
        /// <summary>
        /// Reassigned at the start of every method, so it only ever holds the command built by the
        /// most recent call on this instance.
        /// </summary>
        OracleCommand cmd;
        clsEncr clsEncr = new clsEncr();
        clsEncr decrypt = new clsEncr();
        /// <summary>
        /// This instance decrypts the UpdatedName column in both read methods.
        /// </summary>
        clsEncr encryptDecrypt = new clsEncr();
        /// <summary>
        /// Calls GETBODNEODCONFIGMASTER, which returns its result through the v_cursor output ref
        /// cursor, and reads only the first row; when no rows come back, the returned model keeps
        /// its default values.
        /// </summary>
        public BODNEODConfigMasterModel GetBODNEODConfigData()
        {
            DataTable dt = new DataTable();
            var objBODEODConfig = new BODNEODConfigMasterModel();
            try
            {
                CommanCls.informationLog("BODEODConfigMasterOrclBAL", "GetBODNEODConfigData", "Function Start", "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("BODEODConfigMasterOrclBAL", "GetBODNEODConfigData", "SP GETBODNEODCONFIGMASTER Exe", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GETBODNEODCONFIGMASTER", cmd, "BODEODCONFIGMASTER");
                if (dt.Rows.Count > 0)
                {
                    // BODEODID, status and ReviewStatus are converted without a DBNull check, so a
                    // NULL in any of them makes Convert.ToInt32 throw InvalidCastException.
                    objBODEODConfig.BODEODID = Convert.ToInt32(dt.Rows[0]["BODEODID"]);
                    // The row indexer returns DBNull.Value for a database NULL, not a C# null, so
                    // the ?? fallback does not apply and Convert.ToString yields an empty string
                    // rather than 00:00.
                    objBODEODConfig.BOD = Convert.ToString(dt.Rows[0]["BOD"] ?? "00:00");
                    objBODEODConfig.EOD = Convert.ToString(dt.Rows[0]["EOD"] ?? "00:00");
                    objBODEODConfig.Status = Convert.ToInt32(dt.Rows[0]["status"]);
                    objBODEODConfig.ReviewStatus = Convert.ToInt32(dt.Rows[0]["ReviewStatus"]);
                    // An empty firstname, which includes a NULL column since DBNull converts to an
                    // empty string, is reported as Admin.
                    objBODEODConfig.firstname = dt.Rows[0]["firstname"].ToString() == "" ? "Admin" : dt.Rows[0]["firstname"].ToString();
                    objBODEODConfig.CreatedDate = Convert.ToString(dt.Rows[0]["CreatedDate"] ?? "");
                    // A NULL UpdatedName reaches Decrypt as an empty string.
                    objBODEODConfig.UpdatedName = encryptDecrypt.Decrypt(dt.Rows[0]["UpdatedName"].ToString());
                    objBODEODConfig.UpdatedDate = Convert.ToString(dt.Rows[0]["UpdatedDate"] ?? "");
                    // CreatedBy and UpdatedBy become 0 when the column is NULL, so 0 stands for no
                    // user.
                    objBODEODConfig.CreatedBy = dt.Rows[0]["CreatedBy"] != DBNull.Value ? Convert.ToInt32(dt.Rows[0]["CreatedBy"] ?? "") : 0;
                    objBODEODConfig.UpdatedBy = dt.Rows[0]["UpdatedBy"] != DBNull.Value ? Convert.ToInt32(dt.Rows[0]["UpdatedBy"] ?? "") : 0;
                }
            }
            catch (Exception ex)
            {
                // Rethrows to the caller, so the Function End log line is not written on failure.
                throw ex;
            }
            CommanCls.informationLog("BODEODConfigMasterOrclBAL", "GetBODNEODConfigData", "Function End", "Step 4");
            return objBODEODConfig;
        }

        /// <summary>
        /// Same read as GetBODNEODConfigData, but against GETBODNEODCONFIGEDITMASTER, whose row
        /// also supplies EDITBODEODID; the same DBNull rules apply to each column.
        /// </summary>
        public EditBODNEODConfigMasterModel GetBODNEODConfigEditData()
        {
            DataTable dt = new DataTable();
            var objBODEODConfig = new EditBODNEODConfigMasterModel();
            try
            {
                CommanCls.informationLog("BODEODConfigMasterOrclBAL", "GetBODNEODConfigEditData", "Function Start", "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("BODEODConfigMasterOrclBAL", "GetBODNEODConfigEditData", "SP GETBODNEODCONFIGEDITMASTER exe", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GETBODNEODCONFIGEDITMASTER", cmd, "BODEODCONFIGMASTEREDITED");
                if (dt.Rows.Count > 0)
                {
                    objBODEODConfig.EDITBODEODID = Convert.ToInt32(dt.Rows[0]["EDITBODEODID"]);
                    objBODEODConfig.BODEODID = Convert.ToInt32(dt.Rows[0]["BODEODID"]);
                    objBODEODConfig.Status = Convert.ToInt32(dt.Rows[0]["status"]);
                    objBODEODConfig.ReviewStatus = Convert.ToInt32(dt.Rows[0]["ReviewStatus"]);
                    objBODEODConfig.firstname = dt.Rows[0]["firstname"].ToString() == "" ? "Admin" : dt.Rows[0]["firstname"].ToString();
                    objBODEODConfig.CreatedDate = Convert.ToString(dt.Rows[0]["CreatedDate"] ?? "");
                    objBODEODConfig.CreatedBy = dt.Rows[0]["CreatedBy"] != DBNull.Value ? Convert.ToInt32(dt.Rows[0]["CreatedBy"] ?? "") : 0;
                    objBODEODConfig.UpdatedBy = dt.Rows[0]["UpdatedBy"] != DBNull.Value ? Convert.ToInt32(dt.Rows[0]["UpdatedBy"] ?? "") : 0;
                    objBODEODConfig.UpdatedName = encryptDecrypt.Decrypt(dt.Rows[0]["UpdatedName"].ToString());
                    objBODEODConfig.UpdatedDate = Convert.ToString(dt.Rows[0]["UpdatedDate"] ?? "");
                    objBODEODConfig.BOD = Convert.ToString(dt.Rows[0]["BOD"] ?? "00:00");
                    objBODEODConfig.EOD = Convert.ToString(dt.Rows[0]["EOD"] ?? "00:00");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            CommanCls.informationLog("BODEODConfigMasterOrclBAL", "GetBODNEODConfigEditData", "Function End", "Step 4");
            return objBODEODConfig;

        }

        /// <summary>
        /// Sends the edited values to SAVEBODNEODCONFIGEDITMASTER. OracleCommand binds parameters
        /// by position unless BindByName is set, so the order of the Add calls must match the
        /// procedure's parameter list.
        /// </summary>
        public EditBODNEODConfigMasterModel SaveBODNEODConfigMasterEditDetails(EditBODNEODConfigMasterModel ObjConfig)
        {
            try
            {
                CommanCls.informationLog("BODEODConfigMasterOrclBAL", "SaveBODNEODConfigMasterEditDetails", "Function Start", "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_BODEODEditId", OracleDbType.Int32).Value = ObjConfig.EDITBODEODID;
                cmd.Parameters.Add("p_BODEODId", OracleDbType.Int32).Value = ObjConfig.BODEODID;
                cmd.Parameters.Add("p_Status", OracleDbType.Int32).Value = ObjConfig.Status;
                cmd.Parameters.Add("p_ReviewStatus", OracleDbType.Int32).Value = ObjConfig.ReviewStatus;
                // CreatedBy and UpdatedBy are integers on the model but are sent as Varchar2, so
                // the provider passes them in text form.
                cmd.Parameters.Add("p_CreatedBy", OracleDbType.Varchar2).Value = ObjConfig.CreatedBy;
                cmd.Parameters.Add("p_UpdtedBy", OracleDbType.Varchar2).Value = ObjConfig.UpdatedBy;
                cmd.Parameters.Add("p_BOD", OracleDbType.Varchar2).Value = ObjConfig.BOD;
                cmd.Parameters.Add("p_EOD", OracleDbType.Varchar2).Value = ObjConfig.EOD;
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("BODEODConfigMasterOrclBAL", "SaveBODNEODConfigMasterEditDetails", "SP SAVEBODNEODCONFIGEDITMASTER Exe ", "Step 3");
                // The DataSet produced from p_cursor is not read; the method's result does not
                // depend on it.
                DataSet ds = ClsOracleDataBase.GetDataSet("SAVEBODNEODCONFIGEDITMASTER", cmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            CommanCls.informationLog("BODEODConfigMasterOrclBAL", "SaveBODNEODConfigMasterEditDetails", "Function End", "Step 4");
            // Returns the caller's own object with no values copied from the database.
            return ObjConfig;
        }

        /// <summary>
        /// Mirrors SaveBODNEODConfigMasterEditDetails but calls UPDATEBODNEODCONFIGEDITMASTER and
        /// inserts p_LoggedInUser as the fifth parameter, so positional order differs between the
        /// two save methods.
        /// </summary>
        public EditBODNEODConfigMasterModel SaveBODNEODConfigMasterDetails(EditBODNEODConfigMasterModel ObjConfig)
        {
            try
            {
                CommanCls.informationLog("BODEODConfigMasterOrclBAL", "SaveBODNEODConfigMasterDetails", "Function Start", "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_BODEODEditId", OracleDbType.Int32).Value = ObjConfig.EDITBODEODID;
                cmd.Parameters.Add("p_BODEODId", OracleDbType.Int32).Value = ObjConfig.BODEODID;
                cmd.Parameters.Add("p_Status", OracleDbType.Int32).Value = ObjConfig.Status;
                cmd.Parameters.Add("p_ReviewStatus", OracleDbType.Int32).Value = ObjConfig.ReviewStatus;
                // UpdatedBy is sent twice, here as an Int32 logged-in user and again below as the
                // Varchar2 p_UpdtedBy.
                cmd.Parameters.Add("p_LoggedInUser", OracleDbType.Int32).Value = ObjConfig.UpdatedBy;
                cmd.Parameters.Add("p_CreatedBy", OracleDbType.Varchar2).Value = ObjConfig.CreatedBy;
                cmd.Parameters.Add("p_UpdtedBy", OracleDbType.Varchar2).Value = ObjConfig.UpdatedBy;
                cmd.Parameters.Add("p_BOD", OracleDbType.Varchar2).Value = ObjConfig.BOD;
                cmd.Parameters.Add("p_EOD", OracleDbType.Varchar2).Value = ObjConfig.EOD;
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("BODEODConfigMasterOrclBAL", "SaveBODNEODConfigMasterDetails", "SP UPDATEBODNEODCONFIGEDITMASTER Exe", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("UPDATEBODNEODCONFIGEDITMASTER", cmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            CommanCls.informationLog("BODEODConfigMasterOrclBAL", "SaveBODNEODConfigMasterDetails", "Function End", "Step 4");
            // As in the edit save, the input model is returned unchanged whatever the procedure
            // did.
            return ObjConfig;
        }
        #endregion
    }
}
