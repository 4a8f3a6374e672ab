/*
 * Loads one user's profile by email through spUserLogin, copies the first returned row onto a
 * Login object, and passes the stored password through clsEncr.Decrypt.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using Oracle.ManagedDataAccess.Client;
using System;
using System.CodeDom;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace LMSBankApi.Services
{
    public class LoginBAL
    {
        private SqlCommand cmd;
        /// <summary>
        /// When no row comes back, the Login built at the start is returned untouched rather than
        /// null, so callers have to test its fields.
        /// </summary>
        public Login GetLoginData(string email)
        {

            try
            {
                Login _login= new Login();
                DataTable _dt = new DataTable();
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@Email", email);
                _dt = clsDatabase.GetDataTable("spUserLogin",cmd,"");
                if (_dt.Rows.Count> 0)
                {
                    clsEncr ecrobj =new clsEncr();
                    DataRow _dr =_dt.Rows[0];
                    _login.UserId= Convert.ToInt32(_dr["UserId"]);
                    _login.FirstName = _dr["FirstName"].ToString();
                    _login.LastName = _dr["LastName"].ToString();
                    _login.Password = ecrobj.Decrypt(_dr["Password"].ToString());
                    _login.Email = _dr["Email"].ToString();
                    _login.EmployeeId = Convert.ToInt32(_dr["EmployeeId"]);
                    _login.UserName = _dr["UserName"].ToString();
                    _login.MiddleName = _dr["MiddleName"].ToString();
                    _login.LastName = _dr["LastName"].ToString();
                    _login.Gender = _dr["Gender"].ToString();
                    _login.MobileNumber = _dr["MobileNumber"].ToString();
                    _login.AltMobileNumber = _dr["AltMobileNumber"].ToString();
                    _login.Email = _dr["Email"].ToString();
                    _login.Address = _dr["Address"].ToString();
                    _login.AlternateAddress = _dr["AlternateAddress"].ToString();
                    // These columns go through ToString first, so a null value becomes an empty
                    // string and Convert.ToInt32 throws FormatException; the whole call then fails
                    // instead of defaulting to 0.
                    _login.CountryId = Convert.ToInt32(_dr["CountryId"].ToString());
                    _login.StateId = Convert.ToInt32(_dr["StateId"].ToString());
                    _login.CityId = Convert.ToInt32(_dr["CityId"].ToString());
                    _login.Pincode = Convert.ToInt32(_dr["Pincode"].ToString());
                    _login.IsActive = Convert.ToInt32(_dr["IsActive"].ToString());
                    
                }
                return _login;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

    }
}
