/*
 * Reads cities from stored procedures into City objects, either every city or those for one state
 * id. Each method puts any parameters on a SqlCommand and passes it to clsDatabase.GetDataTable.
 * It then copies each row's CityId and CityName columns into a new list, so results keep the
 * table's row order.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web;

namespace LMSBankApi.Services
{
    public class CityService
    {
        public List<City> GetCity(int id)
        {
            System.Data.DataTable dtTable;
            List<City> csObj = new List<City>();
            SqlCommand cmdExcel = new SqlCommand();
            // The state id goes in as @StateId; if no rows match, the loop never runs and an empty
            // list is returned.
            cmdExcel.Parameters.AddWithValue("@StateId", id);
            dtTable = clsDatabase.GetDataTable("UDPGetCityByStateId", cmdExcel, "");

            foreach (System.Data.DataRow drTableRow in dtTable.Rows)
            {
                City c_obj = new City();
                // A NULL CityId turns into an empty string here, so Convert.ToInt32 throws a
                // FormatException.
                c_obj.CityId = Convert.ToInt32(drTableRow["CityId"].ToString());
                c_obj.CityName = drTableRow["CityName"].ToString();

                // add them to our collection of objects
                csObj.Add(c_obj);
            }
            return csObj;
        }

        public List<City> GetAllCity()
        {
            System.Data.DataTable dtTable;
            List<City> csObj = new List<City>();
            SqlCommand cmdExcel = new SqlCommand();
            // Unlike GetCity, the command carries no parameters.
            dtTable = clsDatabase.GetDataTable("UDPGetAllCity", cmdExcel, "");

            foreach (System.Data.DataRow drTableRow in dtTable.Rows)
            {
                City c_obj = new City();
                c_obj.CityId = Convert.ToInt32(drTableRow["CityId"].ToString());
                c_obj.CityName = drTableRow["CityName"].ToString();

                // add them to our collection of objects
                csObj.Add(c_obj);
            }
            return csObj;
        }

      
    }
}
