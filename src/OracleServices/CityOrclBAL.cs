/*
 * Reads city lists and financial-year lists from Oracle stored procedures and maps each result row
 * into model objects. Each method builds a fresh OracleCommand with its input and ref-cursor
 * output parameters, then passes it with a procedure name to ClsOracleDataBase.GetDataTable. It
 * then copies named columns into a new list. The class holds no fields, so the methods share no
 * state and can be called in any order.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;

namespace LMSBankApi.OracleServices
{
    public class CityOrclBAL
    {
        /// <summary>
        /// Returns the cities for the state whose id is bound to the StateId parameter; an id that
        /// matches no rows yields an empty list rather than null.
        /// </summary>
        public List<City> GetCity(int id)
        {
            try
            {
                DataTable dt;
                List<City> lstCity = new List<City>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("@StateId", OracleDbType.Int32).Value = id;
                // The procedure returns its rows through this output ref cursor, and GetDataTable
                // hands them back as the table read below.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("UDPGetCityByStateId", cmd);
                foreach (DataRow row in dt.Rows)
                {

                    City cs =new City();
                    // Parsing through the string form means a null CityId becomes an empty string,
                    // so Convert.ToInt32 throws a FormatException, which the catch rethrows.
                    cs.CityId = Convert.ToInt32(row["CityId"].ToString());
                    cs.CityName = row["CityName"].ToString();
                   
                    lstCity.Add(cs);
                }
                return lstCity;
            }
            catch (Exception ex)
            {
                // Every failure, whether from the database call or from parsing a row, propagates
                // to the caller; nothing is swallowed here.
                throw ex;
            }
        }
        /// <summary>
        /// Uses the same row mapping as GetCity but has no filter parameter, so only the cursor is
        /// bound.
        /// </summary>
        public List<City> GetAllCity()
        {
            try
            {
                DataTable dt;
                List<City> lstCity = new List<City>();
                OracleCommand cmd = new OracleCommand();

                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("UDPGetAllCity", cmd);
                foreach (DataRow row in dt.Rows)
                {

                    City cs = new City();
                    cs.CityId = Convert.ToInt32(row["CityId"].ToString());
                    cs.CityName = row["CityName"].ToString();

                    lstCity.Add(cs);
                }
                return lstCity;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// The id defaults to 0 and is always sent as p_id. Here the cursor is added before the id,
        /// and the call passes an extra "budgetMaster" argument to GetDataTable.
        /// </summary>
        public List<FinancialYear> GetFinancialYears(int id = 0)
        {
            List<FinancialYear> lstFinancialYears = new List<FinancialYear>();
            try
            {
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("p_id", OracleDbType.Int32).Value = id;
                DataTable dt = ClsOracleDataBase.GetDataTable("Get_Financial_Year_Data", cmd, "budgetMaster");
                // The count check only skips an empty loop; an empty table still returns the empty
                // list created above.
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        FinancialYear FinancialYearsObj = new FinancialYear()
                        {
                            Id = Convert.ToInt32(row["Id"].ToString()),
                            Years = row["Years"].ToString() ?? ""
                        };
                        lstFinancialYears.Add(FinancialYearsObj);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return lstFinancialYears;
        }
    }
}
