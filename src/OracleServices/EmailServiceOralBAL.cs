/*
 * Wraps four Oracle stored procedures for email alerts: inserting an alert, reading alerts,
 * looking up an address for an alert, and marking an alert processed. Each method builds a new
 * OracleCommand in the shared cmd field, adds named parameters, and passes it with the procedure
 * name to ClsOracleDataBase.GetDataTable. Failures are logged through CommanCls.logerrors with the
 * class and method name, then rethrown.
 */
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data;
using System.Web;
using LMSBankApi.DAL;

namespace LMSBankApi.OracleServices
{
    public class EmailServiceOralBAL
    {
        /// <summary>
        /// Reassigned at the start of every method, so it only holds the most recently built
        /// command.
        /// </summary>
        OracleCommand cmd;
        public void InsertEmailAlerts(string alertTypeID, string subject, string body, int alertType)
        {
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_SenderEmail", OracleDbType.Varchar2).Value = alertTypeID;
                cmd.Parameters.Add("v_Subject", OracleDbType.Varchar2).Value = subject;
                cmd.Parameters.Add("v_body", OracleDbType.Varchar2).Value = body;
                cmd.Parameters.Add("v_alertType", OracleDbType.Int32).Value = alertType;
                // A ref cursor output is registered, but the returned table is not used.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                DataTable dt = ClsOracleDataBase.GetDataTable("UDPInsertAlerts", cmd, "");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("EmailServiceOralBAL", "InsertEmailAlerts", ex);
                throw ex;
            }
        }
        public DataTable GetEmailAlerts()
        {
            DataTable dt = new DataTable();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("UDPGetAlerts", cmd, "");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("EmailServiceOralBAL", "GetEmailAlerts", ex);
                throw ex;
            }
            return dt;
        }
        public string GetEmailAddress(string alertTypeId, int alertType)
        {
            DataTable dt = new DataTable();
            try
            {
                cmd = new OracleCommand();
                // Convert.ToInt32 turns a null id into 0 and throws FormatException for
                // non-numeric text, which the catch logs and rethrows.
                cmd.Parameters.Add("v_alertTypeId", OracleDbType.Int32).Value = Convert.ToInt32(alertTypeId);
                cmd.Parameters.Add("v_alertType", OracleDbType.Int32).Value = alertType;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("UDPGetAlertData", cmd, "");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("EmailServiceOralBAL", "GetEmailAddress", ex);
                throw ex;
            }
            // This runs outside the try, so an empty result raises an index exception here without
            // being logged.
            return dt.Rows[0]["Emilid"].ToString();
        }
        public void UpdateEmailProcessed(string alertId)
        {
            try
            {
                cmd = new OracleCommand();
                // Unlike the other calls, no ref cursor output parameter is registered for this
                // procedure.
                cmd.Parameters.Add("v_alertId", OracleDbType.Int32).Value = alertId;
                DataTable dt = ClsOracleDataBase.GetDataTable("UDPUpdateAlertStatus", cmd, "");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("EmailServiceOralBAL", "UpdateEmailProcessed", ex);
                throw ex;
            }
        }
    }
}
