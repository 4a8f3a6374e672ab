/*
 * Links users to customers. AddUpadateUserCustomer serializes the selected pairs with GetXmlPath,
 * sends them in one database call, and returns the routine's message on the same object it
 * received. GetCustomerListForUser reads customers back, turning empty columns into zeros and
 * marking which rows carry a linked user.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Web;

namespace LMSBankApi.Services
{
    public class UserCustomer
    {
        SqlCommand cmd;
        public UserCustomerList AddUpadateUserCustomer(UserCustomerList UsercustomerList)
        {
            try
            {
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@UserId", UsercustomerList.UserId);
                cmd.Parameters.AddWithValue("@CustomerId", UsercustomerList.CustomerId);
                cmd.Parameters.AddWithValue("@XMLData", GetXmlPath(UsercustomerList.UserCustomerlist));
                cmd.Parameters.Add("@Message", SqlDbType.VarChar, 100);
                cmd.Parameters["@Message"].Direction = ParameterDirection.Output;
                DataSet DS = clsDatabase.GetDataSet("UDPInsertUpdateUserCustomer", cmd);
                UsercustomerList.msg = Convert.ToString(cmd.Parameters["@Message"].Value);
                return UsercustomerList;
            }
           catch
            {
                throw;
            }
        }
        /// <summary>
        /// Wraps each pair in a UserCustomer element inside one rows root. A pair with UserId 5 and
        /// CustomerId 9 becomes one UserCustomer element holding UserId 5 and CustomerId 9, and an
        /// empty list yields just the empty rows root. Values are appended as raw text, so they
        /// must not contain XML markup characters.
        /// </summary>
        public string GetXmlPath(List<UserCustomerModel> _userCustomer)
        {
            StringBuilder sbuilder = new StringBuilder();
            sbuilder.Append("<rows>");
            foreach (UserCustomerModel _UserCustomer in _userCustomer)
            {
                sbuilder.Append("<UserCustomer> <UserId>" + _UserCustomer.UserId + "</UserId><CustomerId>" + _UserCustomer.CustomerId + "</CustomerId></UserCustomer>");

            }
            sbuilder.Append("</rows>");
            return sbuilder.ToString();
        }
        public List<UserCustomerModel> GetCustomerListForUser(int UserId)
        {
            try
            {
                UserCustomerModel _UserCustomerModel = null;
                List<UserCustomerModel> lstUserCustomer = new List<UserCustomerModel>();
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@UserId", UserId);
                DataTable dtbl = clsDatabase.GetDataTable("UDPGetCustomerListForUser", cmd, "");
                foreach (DataRow dr in dtbl.Rows)
                {
                    _UserCustomerModel = new UserCustomerModel();
                    _UserCustomerModel.CustomerName = dr["CustomerName"].ToString();
                    // A database null turns into an empty string via ToString. These ternaries map
                    // such missing ids to "0" so the Convert.ToInt32 calls below get numeric text
                    // instead of an empty string.
                    _UserCustomerModel.CustomerId = dr["CustPkId"].ToString() == "" ? "0" : dr["CustPkId"].ToString();
                    _UserCustomerModel.UserId = dr["ucUserId"].ToString() == "" ? "0" : dr["ucUserId"].ToString();
                    _UserCustomerModel.CountryId = Convert.ToInt32(dr["CountryId"].ToString()== "" ? "0" : dr["CountryId"].ToString());
                    _UserCustomerModel.StateId = Convert.ToInt32(dr["StateId"].ToString() == "" ? "0" : dr["StateId"].ToString());
                    _UserCustomerModel.CityId = Convert.ToInt32(dr["CityId"].ToString() == "" ? "0" : dr["CityId"].ToString());
                    _UserCustomerModel.CorporationCode = dr["CorporationCode"].ToString();
                    _UserCustomerModel.City = dr["CityName"].ToString();
                    _UserCustomerModel.State = dr["StateName"].ToString();
                    
                    // A row counts as selected only when its ucUserId is present and non-zero. A
                    // row with no linked user got "0" above and so is marked false.
                    if (Convert.ToInt32(_UserCustomerModel.UserId) == 0)
                    {
                        _UserCustomerModel.isCustomerSelected = false;
                    }
                    else
                    {
                        _UserCustomerModel.isCustomerSelected = true;
                    }
                    lstUserCustomer.Add(_UserCustomerModel);
                }
                return lstUserCustomer;
            }
            catch
            {
                throw;
            }
        }
    }
}
