/*
 * Reads and writes one set of admin configuration values through Oracle stored procedures. Two
 * read methods each run a procedure that returns rows through an output ref cursor. They copy only
 * the first row into a model and pass UpdatedName through Decrypt on the way. Two save methods
 * bind each model property as an input parameter, run SaveAdminConfigEditMaster or
 * updateadminconfigeditmaster, and then return the model they were given. All four methods build a
 * new command in the shared cmd field and log start, procedure-call and end steps through
 * CommanCls. Any exception is rethrown, so the end log is written only on success.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using System;
using System.Data;
using System.Web;
using Oracle.ManagedDataAccess.Client;
using System.Security.Cryptography;

namespace LMSBankApi.OracleServices
{
    /// <summary>
    /// Keeps no configuration values between calls: each method builds its own command, runs one
    /// procedure and returns a model.
    /// </summary>
    public class AdminConfigMasterOrclBAL
    {
        /// <summary>
        /// Every method assigns a new OracleCommand here before adding parameters, so the field
        /// only ever holds the command of the latest call.
        /// </summary>
        private OracleCommand cmd;


        clsEncr clsEncr = new clsEncr();
        clsEncr decrypt = new clsEncr();
        /// <summary>
        /// Its Decrypt is applied to the UpdatedName column by both read methods.
        /// </summary>
        clsEncr encryptDecrypt = new clsEncr();


        /// <summary>
        /// Runs GETADMINCONFIGMASTER and maps the first row of its cursor into an
        /// AdminConfigMasterModel. If the cursor returns no rows, the method still succeeds and
        /// returns the new model with none of its properties set here. Unlike the edit read, it
        /// does not map AdminEditId or NEFTSuccessDays.
        /// </summary>
        public AdminConfigMasterModel GetAdminConfigData()
        {
            DataTable dt;
            AdminConfigMasterModel AdminConfigRow = new AdminConfigMasterModel();
            try
            {
                CommanCls.informationLog("AdminConfigMasterOrclBAL", "GetAdminConfigData", "Funtion Start", "Step 2");
                cmd = new OracleCommand();
                // The procedure hands back its rows through this output ref cursor, so the
                // parameter has to be on the command before GetDataTable runs it.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AdminConfigMasterOrclBAL", "GetAdminConfigData", "SP GETADMINCONFIGMASTER", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GETADMINCONFIGMASTER", cmd, "ADMIN_CONFIG_MASTER");
                // Only row 0 is mapped; any further rows from the cursor are ignored.
                if (dt.Rows.Count > 0)
                {
                    AdminConfigRow.AdminId = Convert.ToInt32(dt.Rows[0]["AdminId"]);
                    AdminConfigRow.AdminExpense = Convert.ToDouble(dt.Rows[0]["AdminExpense"]);
                    AdminConfigRow.UlbIec = Convert.ToDouble(dt.Rows[0]["ulbiec"]);
                    AdminConfigRow.Ulbaoe = Convert.ToDouble(dt.Rows[0]["ulbaandoe"]);
                    AdminConfigRow.Status = Convert.ToInt32(dt.Rows[0]["status"]);
                    AdminConfigRow.ReviewStatus = Convert.ToInt32(dt.Rows[0]["ReviewStatus"]);
                    AdminConfigRow.firstname = dt.Rows[0]["firstname"].ToString() == "" ? "Admin" : dt.Rows[0]["CreatedBy"].ToString();
                    AdminConfigRow.CreatedDate = Convert.ToString(dt.Rows[0]["CreatedDate"] ?? "");
                    // A NULL UpdatedName becomes an empty string through ToString before it
                    // reaches Decrypt; any other stored text is passed unchanged.
                    AdminConfigRow.UpdatedName = encryptDecrypt.Decrypt(dt.Rows[0]["UpdatedName"].ToString());
                    AdminConfigRow.UpdatedDate = Convert.ToString(dt.Rows[0]["UpdatedDate"] ?? "");
                    AdminConfigRow.CreatedBy = Convert.ToInt32(dt.Rows[0]["CreatedBy"] ?? "");
                    AdminConfigRow.UpdatedBy = Convert.ToInt32(dt.Rows[0]["UpdatedBy"] ?? "");
                    AdminConfigRow.AOE = Convert.ToDouble(dt.Rows[0]["AOE"]);
                    AdminConfigRow.Area = Convert.ToDouble(dt.Rows[0]["Area"]);
                    AdminConfigRow.ICE = Convert.ToDouble(dt.Rows[0]["ICE"]);
                    AdminConfigRow.AuditValue = Convert.ToDouble(dt.Rows[0]["AuditValue"]);
                    AdminConfigRow.Tax = Convert.ToDouble(dt.Rows[0]["Tax"]);
                    AdminConfigRow.PopulationPercentage = Convert.ToDouble(dt.Rows[0]["PopulationPercentage"]);
                    AdminConfigRow.BOD = Convert.ToString(dt.Rows[0]["BOD"] ?? "00:00");
                    AdminConfigRow.EOD = Convert.ToString(dt.Rows[0]["EOD"] ?? "00:00");
                    // These optional columns map a database NULL to 0 instead of throwing. For
                    // example, an AuthFingerPrintAmount of NULL gives 0, while 2500 gives 2500.0.
                    AdminConfigRow.AuthFingerPrintAmount = dt.Rows[0]["AuthFingerPrintAmount"] == DBNull.Value ? 0 : Convert.ToDouble(dt.Rows[0]["AuthFingerPrintAmount"]);
                    AdminConfigRow.SHGReserve = dt.Rows[0]["SHGRESERVE"] == DBNull.Value ? 0 : Convert.ToDouble(dt.Rows[0]["SHGRESERVE"]);
                    AdminConfigRow.CoolingPeriod = dt.Rows[0]["CoolingPeriod"] == DBNull.Value ? 0 : Convert.ToInt32(dt.Rows[0]["CoolingPeriod"]);
                }

            }
            catch (Exception Ex)
            {

                // Passes the exception on to the caller, so the Function End log below is skipped
                // whenever the read fails.
                throw Ex;
            }

            CommanCls.informationLog("AdminConfigMasterOrclBAL", "GetAdminConfigData", "Function End", "Step 4");
            return AdminConfigRow;
        }       
        /// <summary>
        /// Uses the same steps as GetAdminConfigData but runs GETADMINCONFIGEDITMASTER and fills an
        /// EditAdminConfigMasterModel, which also carries AdminEditId and NEFTSuccessDays. An empty
        /// cursor again yields the new model with nothing set here.
        /// </summary>
        public EditAdminConfigMasterModel GetAdminConfigEditData()
        {
            DataTable dt;
            EditAdminConfigMasterModel AdminConfigEditRow = new EditAdminConfigMasterModel();
            try
            {
                CommanCls.informationLog("AdminConfigMasterOrclBAL", "GetAdminConfigEditData", "Funtion Start", "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AdminConfigMasterOrclBAL", "GetAdminConfigEditData", "SP GETADMINCONFIGEDITMASTER ", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GETADMINCONFIGEDITMASTER", cmd, "ADMINCONFIGEDITMASTER");
                if (dt.Rows.Count > 0)
                {
                    // AdminEditId and AdminId are required columns: a NULL in either one throws
                    // before any later column is mapped.
                    AdminConfigEditRow.AdminEditId = Convert.ToInt32(dt.Rows[0]["AdminEditId"]);
                    AdminConfigEditRow.AdminId = Convert.ToInt32(dt.Rows[0]["AdminId"]);
                    AdminConfigEditRow.AdminExpense = Convert.ToDouble(dt.Rows[0]["AdminExpense"]);
                    AdminConfigEditRow.UlbIec = Convert.ToDouble(dt.Rows[0]["ulbiec"]);
                    AdminConfigEditRow.Ulbaoe = Convert.ToDouble(dt.Rows[0]["ulbaandoe"]);
                    AdminConfigEditRow.AOE = Convert.ToDouble(dt.Rows[0]["AOE"]);
                    AdminConfigEditRow.Area = Convert.ToDouble(dt.Rows[0]["Area"]);
                    AdminConfigEditRow.ICE = Convert.ToDouble(dt.Rows[0]["ICE"]);
                    AdminConfigEditRow.AuditValue = Convert.ToDouble(dt.Rows[0]["AuditValue"]);
                    AdminConfigEditRow.Tax = Convert.ToDouble(dt.Rows[0]["Tax"]);
                    AdminConfigEditRow.PopulationPercentage = Convert.ToDouble(dt.Rows[0]["PopulationPercentage"]);
                    AdminConfigEditRow.Status = Convert.ToInt32(dt.Rows[0]["status"]);
                    AdminConfigEditRow.ReviewStatus = Convert.ToInt32(dt.Rows[0]["ReviewStatus"]);
                    AdminConfigEditRow.firstname = dt.Rows[0]["firstname"].ToString() == "" ? "Admin" : dt.Rows[0]["CreatedBy"].ToString();
                    AdminConfigEditRow.CreatedDate = Convert.ToString(dt.Rows[0]["CreatedDate"] ?? "");
                    AdminConfigEditRow.CreatedBy = Convert.ToInt32(dt.Rows[0]["CreatedBy"] ?? "");
                    AdminConfigEditRow.UpdatedBy = Convert.ToInt32(dt.Rows[0]["UpdatedBy"] ?? "");
                    AdminConfigEditRow.UpdatedName = encryptDecrypt.Decrypt(dt.Rows[0]["UpdatedName"].ToString());
                    AdminConfigEditRow.UpdatedDate = Convert.ToString(dt.Rows[0]["UpdatedDate"] ?? "");
                    AdminConfigEditRow.BOD = Convert.ToString(dt.Rows[0]["BOD"] ?? "00:00");
                    AdminConfigEditRow.EOD = Convert.ToString(dt.Rows[0]["EOD"] ?? "00:00");
                    AdminConfigEditRow.AuthFingerPrintAmount = dt.Rows[0]["AuthFingerPrintAmount"] == DBNull.Value ? 0 : Convert.ToDouble(dt.Rows[0]["AuthFingerPrintAmount"]);
                    AdminConfigEditRow.SHGReserve = dt.Rows[0]["SHGRESERVE"] == DBNull.Value ? 0 : Convert.ToDouble(dt.Rows[0]["SHGRESERVE"]);
                    AdminConfigEditRow.CoolingPeriod = dt.Rows[0]["CoolingPeriod"] == DBNull.Value ? 0 : Convert.ToInt32(dt.Rows[0]["CoolingPeriod"]);
                    // Like the other optional columns, a NULL NEFTSuccessDays reads as 0.
                    AdminConfigEditRow.NEFTSuccessDays = dt.Rows[0]["NEFTSuccessDays"] == DBNull.Value ? 0 : Convert.ToInt32(dt.Rows[0]["NEFTSuccessDays"]);

                }

            }
            catch (Exception Ex)
            {

                // Rethrows to the caller; the end-step log below runs only when the read and
                // mapping complete.
                throw Ex;
            }
            CommanCls.informationLog("AdminConfigMasterOrclBAL", "GetAdminConfigEditData", "Function End ", "Step 4");
            return AdminConfigEditRow;
        }

        /// <summary>
        /// Binds every field of the edit model as an input to SaveAdminConfigEditMaster and returns
        /// the same object it received. No values from the procedure's result are copied back into
        /// it, so callers see only their own input.
        /// </summary>
        public EditAdminConfigMasterModel SaveAdminConfigMasterEditDetails(EditAdminConfigMasterModel ObjAdminConfig)
        {
            try
            {
                CommanCls.informationLog("AdminConfigMasterOrclBAL", "SaveAdminConfigMasterEditDetails", "Function Start ", "Step 2");
                cmd = new OracleCommand();
                // ODP.NET binds parameters by position unless BindByName is set, so these Add
                // calls must follow the procedure's parameter order. Adding, removing or
                // reordering one needs a matching change in the procedure.
                cmd.Parameters.Add("p_AdminEditId", OracleDbType.Int32).Value = ObjAdminConfig.AdminEditId;
                cmd.Parameters.Add("p_AdminId", OracleDbType.Int32).Value = ObjAdminConfig.AdminId;
                cmd.Parameters.Add("P_AdminExpense", OracleDbType.Double).Value = ObjAdminConfig.AdminExpense;
                cmd.Parameters.Add("p_Ulbaoe", OracleDbType.Double).Value = ObjAdminConfig.Ulbaoe;
                cmd.Parameters.Add("p_Ulbaec", OracleDbType.Double).Value = ObjAdminConfig.UlbIec;
                cmd.Parameters.Add("p_Status", OracleDbType.Int32).Value = ObjAdminConfig.Status;
                cmd.Parameters.Add("p_ReviewStatus", OracleDbType.Int32).Value = ObjAdminConfig.ReviewStatus;
                cmd.Parameters.Add("p_CreatedBy", OracleDbType.Varchar2).Value = ObjAdminConfig.CreatedBy;
                cmd.Parameters.Add("p_UpdtedBy", OracleDbType.Varchar2).Value = ObjAdminConfig.UpdatedBy;
                cmd.Parameters.Add("p_AOE", OracleDbType.Double).Value = ObjAdminConfig.AOE;
                cmd.Parameters.Add("p_ICE", OracleDbType.Double).Value = ObjAdminConfig.ICE;
                cmd.Parameters.Add("p_Area", OracleDbType.Double).Value = ObjAdminConfig.Area;
                cmd.Parameters.Add("p_AuditValue", OracleDbType.Double).Value = ObjAdminConfig.AuditValue;
                cmd.Parameters.Add("p_Tax", OracleDbType.Double).Value = ObjAdminConfig.Tax;
                cmd.Parameters.Add("p_PopulationPercentage", OracleDbType.Double).Value = ObjAdminConfig.PopulationPercentage;
                cmd.Parameters.Add("p_BOD", OracleDbType.Varchar2).Value = ObjAdminConfig.BOD;
                cmd.Parameters.Add("p_EOD", OracleDbType.Varchar2).Value = ObjAdminConfig.EOD;
                cmd.Parameters.Add("p_AuthFingerPrintAmount", OracleDbType.Double).Value = ObjAdminConfig.AuthFingerPrintAmount;
                cmd.Parameters.Add("p_SHGReserve", OracleDbType.Double).Value = ObjAdminConfig.SHGReserve;
                cmd.Parameters.Add("p_CoolingPeriod", OracleDbType.Int32).Value = ObjAdminConfig.CoolingPeriod;
                cmd.Parameters.Add("p_NEFTSuccessDays", OracleDbType.Int32).Value = ObjAdminConfig.NEFTSuccessDays;
                // The output cursor is part of the parameter list, so it must stay in place for
                // the positional binding to line up.
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AdminConfigMasterOrclBAL", "SaveAdminConfigMasterEditDetails", "SP SaveAdminConfigEditMaster Exe", "Step 3");
                // The procedure runs through GetDataSet; any database error raised here goes to
                // the catch and is rethrown.
                var ds = ClsOracleDataBase.GetDataSet("SaveAdminConfigEditMaster", cmd);
            }
            catch (Exception Ex)
            {

                throw Ex;
            }
            // Reached only when the procedure call returned without an exception.
            CommanCls.informationLog("AdminConfigMasterOrclBAL", "SaveAdminConfigMasterEditDetails", "Function End", "Step 4");
            return ObjAdminConfig;
        }
        /// <summary>
        /// Takes the same parameters as SaveAdminConfigMasterEditDetails plus p_LoggedInUser, and
        /// runs updateadminconfigeditmaster instead. Like the edit save, it returns the input model
        /// unchanged.
        /// </summary>
        public EditAdminConfigMasterModel SaveAdminConfigMasterDetails(EditAdminConfigMasterModel ObjAdminConfig)
        {
            try
            {
                CommanCls.informationLog("AdminConfigMasterOrclBAL", "SaveAdminConfigMasterDetails", "Function Start", "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_AdminEditId", OracleDbType.Int32).Value = ObjAdminConfig.AdminEditId;
                cmd.Parameters.Add("p_AdminId", OracleDbType.Int32).Value = ObjAdminConfig.AdminId;
                cmd.Parameters.Add("P_AdminExpense", OracleDbType.Double).Value = ObjAdminConfig.AdminExpense;
                cmd.Parameters.Add("p_Ulbaoe", OracleDbType.Double).Value = ObjAdminConfig.Ulbaoe;
                cmd.Parameters.Add("p_Ulbaec", OracleDbType.Double).Value = ObjAdminConfig.UlbIec;
                cmd.Parameters.Add("p_Status", OracleDbType.Int32).Value = ObjAdminConfig.Status;
                cmd.Parameters.Add("p_ReviewStatus", OracleDbType.Int32).Value = ObjAdminConfig.ReviewStatus;
                // p_LoggedInUser takes UpdatedBy, so the same user id is bound twice: here as
                // Int32 and again below as p_UpdtedBy. Its place between p_ReviewStatus and
                // p_CreatedBy must match the procedure when binding is positional.
                cmd.Parameters.Add("p_LoggedInUser", OracleDbType.Int32).Value = ObjAdminConfig.UpdatedBy;
                cmd.Parameters.Add("p_CreatedBy", OracleDbType.Varchar2).Value = ObjAdminConfig.CreatedBy;
                cmd.Parameters.Add("p_UpdtedBy", OracleDbType.Varchar2).Value = ObjAdminConfig.UpdatedBy;
                cmd.Parameters.Add("p_AOE", OracleDbType.Double).Value = ObjAdminConfig.AOE;
                cmd.Parameters.Add("p_ICE", OracleDbType.Double).Value = ObjAdminConfig.ICE;
                cmd.Parameters.Add("p_Area", OracleDbType.Double).Value = ObjAdminConfig.Area;
                cmd.Parameters.Add("p_AuditValue", OracleDbType.Double).Value = ObjAdminConfig.AuditValue;
                cmd.Parameters.Add("p_Tax", OracleDbType.Double).Value = ObjAdminConfig.Tax;
                cmd.Parameters.Add("p_PopulationPercentage", OracleDbType.Double).Value = ObjAdminConfig.PopulationPercentage;
                cmd.Parameters.Add("p_BOD", OracleDbType.Varchar2).Value = ObjAdminConfig.BOD;
                cmd.Parameters.Add("p_EOD", OracleDbType.Varchar2).Value = ObjAdminConfig.EOD;
                cmd.Parameters.Add("p_AuthFingerPrintAmount", OracleDbType.Double).Value = ObjAdminConfig.AuthFingerPrintAmount;
                cmd.Parameters.Add("p_SHGReserve", OracleDbType.Double).Value = ObjAdminConfig.SHGReserve;
                cmd.Parameters.Add("p_CoolingPeriod", OracleDbType.Int32).Value = ObjAdminConfig.CoolingPeriod;
                cmd.Parameters.Add("p_NEFTSuccessDays", OracleDbType.Int32).Value = ObjAdminConfig.NEFTSuccessDays;
                // Output cursor required by the procedure's parameter list; the DataSet it fills
                // is not mapped back into the model.
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AdminConfigMasterOrclBAL", "SaveAdminConfigMasterDetails", "SP updateadminconfigeditmaster Exe ", "Step 3");
                // Any failure in the call is rethrown by the catch, so the caller gets the
                // exception instead of the returned model.
                var ds = ClsOracleDataBase.GetDataSet("updateadminconfigeditmaster", cmd);
            }
            catch (Exception Ex)
            {

                throw Ex;
            }
            CommanCls.informationLog("AdminConfigMasterOrclBAL", "SaveAdminConfigMasterDetails", "Function End", "Step 4");
            // Returns the caller's model as passed in; it reflects what was sent, not what the
            // database stored.
            return ObjAdminConfig;
        }
    }
}
