/*
 * Fetches every country from the UDPGetCountry stored procedure through a ref-cursor output
 * parameter and maps each row to a Country holding its id and name.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;

namespace LMSBankApi.OracleServices
{
    public class CountryOrclBAL
    {
        public List<Country> GetCountry()
        {
            try
            {
                DataTable dt;
                List<Country> lstCountry = new List<Country>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("UDPGetCountry", cmd);
                foreach (DataRow row in dt.Rows)
                {

                    Country cs = new Country();
                    // A null CountryId reads as an empty string, so Convert.ToInt32 throws a
                    // FormatException that reaches the caller through the rethrow below.
                    cs.CountryId = Convert.ToInt32(row["CountryId"].ToString());
                    cs.CountryName = row["CountryName"].ToString();
                    lstCountry.Add(cs);
                }
                return lstCountry;
            }
            catch (Exception ex)
            {
                throw ex;
            }


        }
    }
}
