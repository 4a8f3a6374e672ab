/*
 * Reads every row returned by the UDPGetCountry procedure, which takes no parameters, into a list
 * of Country objects that hold only an id and a name.
 */
using LMSBankApi.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web.Configuration;
using LMSBankApi.DAL;

namespace LMSBankApi.Services
{
    public class CountryService
    {
        public List<Country> GetCountry()
        {
            var countryList = new List<Country>();
            DataTable dt;
            SqlCommand cmd = new SqlCommand();

            dt = clsDatabase.GetDataTable("UDPGetCountry", cmd, "");

            foreach (DataRow dr in dt.Rows)
            {
                Country country = new Country();
                // The id goes through ToString before conversion, so a NULL id becomes an empty
                // string and throws FormatException, and non-numeric text throws too.
                country.CountryId = Convert.ToInt32(dr["CountryId"].ToString());               
                country.CountryName =dr["CountryName"].ToString();               
                countryList.Add(country);
            }
            return countryList;
        }
    }
}
