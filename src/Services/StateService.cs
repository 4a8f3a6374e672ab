/*
 * Reads state lists through clsDatabase and maps each row's StateId and StateName into State
 * objects. One method filters by country id and the other takes no filter. An empty table gives an
 * empty list.
 */
using System;
using System.Collections.Generic;
using System.Web;
using LMSBankApi.DAL;
using LMSBankApi.Models;
using System.Data;
using System.Data.SqlClient;

namespace LMSBankApi.Services
{
    public class StateService
    {
        public List<State> GetStates(int id)
        {
            DataTable dt;
            List<State> lst = new List<State>();
            SqlCommand cmd = new SqlCommand();
            cmd.Parameters.AddWithValue("@CountryId", id);
            // The country id is the only parameter, and an empty table name is passed.
            dt = clsDatabase.GetDataTable("UDPGetStateByCountryId", cmd, "");
            foreach (DataRow dr in dt.Rows)
            {
                State state = new State();
                // Parsed from the string form, so a NULL StateId throws FormatException.
                state.StateId = Convert.ToInt32(dr["StateId"].ToString());
                state.StateName = dr["StateName"].ToString();
                lst.Add(state);
            }
            return lst;
        }

        public List<State> GetAllStates()
        {
            DataTable dt;
            List<State> lst = new List<State>();
            SqlCommand cmd = new SqlCommand();
            // The command is sent with no parameters, so every row the procedure returns is
            // mapped.
            dt = clsDatabase.GetDataTable("UDPGetAllState", cmd, "");
            foreach (DataRow dr in dt.Rows)
            {
                State state = new State();
                state.StateId = Convert.ToInt32(dr["StateId"].ToString());
                state.StateName = dr["StateName"].ToString();
                lst.Add(state);
            }
            return lst;
        }
    }
}
