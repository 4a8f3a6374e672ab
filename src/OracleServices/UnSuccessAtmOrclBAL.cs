/*
 * Calls two Oracle procedures keyed by user name through ClsOracleDataBase. The result of
 * RemoveUnSuccessAtm is ignored, and the scalar result of sp_InvalidAtemptUser is returned as an
 * integer.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using LMSBankApi.DAL;

namespace LMSBankApi.OracleServices
{
    public class UnSuccessAtmOrclBAL
    {
        OracleCommand cmd;
        public string RemoveUnSuccess(string username)
        {
            cmd = new OracleCommand();
            cmd.Parameters.Add("v_UserName", OracleDbType.Varchar2).Value = username;
            ClsOracleDataBase.GetDataSet("RemoveUnSuccessAtm", cmd);
            // This fixed message is returned whatever the procedure did; only an exception from
            // GetDataSet signals failure.
            return "Id disable successfully";
        }


        public int AddInavlidAttempt(string username, string password)
        {
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserName", OracleDbType.Varchar2).Value = username;
                cmd.Parameters.Add("v_Password", OracleDbType.Varchar2).Value = password;
                cmd.Parameters.Add("v_Message", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                // Convert.ToInt32 turns a null scalar into 0 and throws on DBNull or non-numeric
                // values.
                int i = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("sp_InvalidAtemptUser", cmd));
                return i;
            }
            catch
            {
                throw;
            }
        }
    }
}
