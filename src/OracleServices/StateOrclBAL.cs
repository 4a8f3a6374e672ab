/*
 * Loads state lists from Oracle stored procedures and maps each row to a State holding its id and
 * name. Both methods build their own command with an output ref cursor, map every row of the
 * returned table in order, and rethrow any failure to the caller.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using System;
using System.Collections.Generic;
using System.Data;

namespace LMSBankApi.OracleServices
{
    public class StateOrclBAL
    {
        /// <summary>
        /// Passes the country id unchanged as the filter. An id with no states yields an empty
        /// list.
        /// </summary>
        public List<State> GetStates(int id)
        {
            try
            {
                List<State> StatesList = new List<State>();
                DataTable ds;
                Oracle.ManagedDataAccess.Client.OracleCommand cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                cmd.Parameters.Add("v_CountryId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = id;
                cmd.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                ds = ClsOracleDataBase.GetDataTable("UDPGetStateByCountryId", cmd, "");
              
                foreach (DataRow row in ds.Rows)
                {
                    State m = new State();
                    // The id goes through ToString before parsing, so a null StateId becomes an
                    // empty string and throws FormatException.
                    m.StateId = Convert.ToInt32(row["StateId"].ToString());
                    m.StateName = row["StateName"].ToString();
                    StatesList.Add(m);
                }
                return StatesList;


            }
            catch (Exception ex)
            {

                throw ex;
            }
        }   

        /// <summary>
        /// Uses the same row mapping as GetStates but has no filter, so the output cursor is the
        /// only parameter.
        /// </summary>
        public List<State> GetAllStates()
        {
            try
            {
                List<State> StatesList = new List<State>();
                DataTable ds;
                Oracle.ManagedDataAccess.Client.OracleCommand cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                cmd.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                ds = ClsOracleDataBase.GetDataTable("UDPGetAllState", cmd, "");

                foreach (DataRow row in ds.Rows)
                {
                    State m = new State();
                    m.StateId = Convert.ToInt32(row["StateId"].ToString());
                    m.StateName = row["StateName"].ToString();
                    StatesList.Add(m);
                }
                return StatesList;


            }
            catch (Exception ex)
            {

                throw ex;
            }
        }
    }
}
