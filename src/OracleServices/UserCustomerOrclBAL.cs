/*
 * Links users to customers through Oracle stored procedures. One method saves a user's customer
 * list by serialising it to XML and reading back a status message. The other two read customer
 * lists, where ids arrive and leave encrypted through clsEncr and are decrypted to integers only
 * for the database parameters. Each method builds a new OracleCommand in the shared cmd field,
 * adds its parameters and an output ref cursor, and passes it to ClsOracleDataBase.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace LMSBankApi.OracleServices
{
    public class UserCustomerOrclBAL
    {
        /// <summary>
        /// Holds the command of the latest call; every method replaces it with a new OracleCommand
        /// before adding parameters, so no parameters carry over between calls.
        /// </summary>
        OracleCommand cmd;

        /// <summary>
        /// This method is used for Add Update CustomerUser Details.
        /// </summary>
        /// <param name="UsercustomerList"></param>
        /// <returns>Return Success/Error</returns>
        public UserCustomerList AddUpadateUserCustomer(UserCustomerList UsercustomerList)
        {
            try
            {
                
                CommanCls.informationLog("UserCustomerOrclBAL", "AddUpadateUserCustomer", "Start AddUpadateUserCustomer method", "Step 2");


                cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = UsercustomerList.UserId;
                cmd.Parameters.Add("v_CustomerId", OracleDbType.Int32).Value = UsercustomerList.CustomerId;
                // The row list goes to the procedure as one XmlType value built by GetXmlPath; the
                // model's UserId and CustomerId are sent as separate Int32 parameters alongside
                // it.
                cmd.Parameters.Add("v_XMLData", OracleDbType.XmlType).Value = GetXmlPath(UsercustomerList.UserCustomerlist);
                // The procedure returns its result through this output ref cursor, which
                // GetDataSet reads into the DataSet.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("UserCustomerOrclBAL", "AddUpadateUserCustomer", $"SP UDPInsertUpdateUserCustomer Exe", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("UDPInsertUpdateUserCustomer", cmd);
                // Takes Message from the first row of the first table; if the procedure returns no
                // rows this indexing throws instead of leaving msg empty.
                UsercustomerList.msg = Convert.ToString(ds.Tables[0].Rows[0]["Message"]);

                CommanCls.informationLog("UserCustomerOrclBAL", "AddUpadateUserCustomer", "End AddUpadateUserCustomer method", "Step 4 End");
                // Returns the same object it was given, with only msg changed.
                return UsercustomerList;
            }
            catch (Exception)
            {
                throw;
            }
        }

       

        /// <summary>
        /// Builds the XML for the save procedure, one Rows element per model, each holding escaped
        /// UserId and CustomerId strings exactly as the models carry them. For one model with
        /// UserId "5" and CustomerId "9" the result is &lt;UserCustomer&gt;&lt;Rows&gt;
        /// &lt;UserId&gt;5&lt;/UserId&gt;&lt;CustomerId&gt;9&lt;/CustomerId&gt;&lt;/Rows&gt;&lt;/UserCustomer&gt;;
        /// an empty list gives just &lt;UserCustomer&gt;&lt;/UserCustomer&gt;.
        /// </summary>
        public string GetXmlPath(List<UserCustomerModel> _userCustomer)
        {
            System.Text.StringBuilder strXml = new System.Text.StringBuilder();
            strXml.Append("<UserCustomer>");
            foreach (var _userCustomerlist in _userCustomer)
            {
                // SecurityElement.Escape replaces characters such as < and & so a value cannot
                // break the XML structure.
                strXml.Append("<Rows> " +
                                 "<UserId>" + System.Security.SecurityElement.Escape(Convert.ToString(_userCustomerlist.UserId)) + "</UserId>" +
                                 "<CustomerId>" + System.Security.SecurityElement.Escape(Convert.ToString(_userCustomerlist.CustomerId)) + "</CustomerId>" +
                                 "</Rows>");
            }
            strXml.Append("</UserCustomer>");
            return strXml.ToString();
        }

        /// <summary>
        /// This method is used for Get the List of Customer mapped to user.
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns>Return CustomerList mapped to user</returns>
        public List<UserCustomerModel> GetCustomerListForUser(string UserId)
        {
            try
            {
                
                CommanCls.informationLog("UserCustomerOrclBAL", "GetCustomerListForUser", "Start GetCustomerListForUser method", "Step 2");
                
                DataTable dt = new DataTable();
                clsEncr encryptDecrypt = new clsEncr();
                // The caller's id is encrypted; after decryption it must be numeric, or
                // Convert.ToInt32 throws a FormatException.
                string _UserId = encryptDecrypt.DecryptStringAES(UserId);
                List<UserCustomerModel> CustomerList = new List<UserCustomerModel>();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(_UserId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("UserCustomerOrclBAL", "GetCustomerListForUser", $"SP UDPGetCustomerListForUser Exe", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("UDPGetCustomerListForUser", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    UserCustomerModel customer = new UserCustomerModel();
                    customer.CustomerName = dr["CustomerName"].ToString();
                    // An empty column stays an empty string instead of being encrypted, so a
                    // customer with no mapping keeps an empty UserId.
                    customer.CustomerId = dr["CustPkId"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["CustPkId"].ToString());
                    customer.UserId = dr["ucUserId"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["ucUserId"].ToString());
                    // Empty location ids become 0 rather than failing the integer conversion.
                    customer.CountryId = Convert.ToInt32(dr["CountryId"].ToString() == "" ? "0" : dr["CountryId"].ToString());
                    customer.StateId = Convert.ToInt32(dr["StateId"].ToString() == "" ? "0" : dr["StateId"].ToString());
                    customer.CityId = Convert.ToInt32(dr["CityId"].ToString() == "" ? "0" : dr["CityId"].ToString());
                    customer.CorporationCode = dr["CorporationCode"].ToString();
                    customer.City = dr["CityName"].ToString(); 
                    customer.State = dr["StateName"].ToString();
                    // Only a status of exactly "1" is Active; any other value, including empty, is
                    // Inactive.
                    customer.Status = Convert.ToString(dr["status"]) == "1" ? "Active" : "Inactive";

                    // Marks a customer as selected when a mapped user id exists and is not 0. For
                    // example, an empty ucUserId gives "" and so 0, not selected; ucUserId 7 is
                    // encrypted above, decrypted back to "7" here, and gives selected.
                    if ((Convert.ToInt32(customer.UserId == "" ? "0" : encryptDecrypt.DecryptStringAES(customer.UserId)) == 0))
                    {
                        customer.isCustomerSelected = false;
                    }
                    else
                    {
                        customer.isCustomerSelected = true;
                    }

                    CustomerList.Add(customer);
                }
                CommanCls.informationLog("UserCustomerOrclBAL", "GetCustomerListForUser", "End GetCustomerListForUser method", "Step 4 End");
                return CustomerList;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This method is used for Get the List of Customer for dropdown.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="UserId"></param>
        /// <returns>Return CustomerList for dropdown</returns>
        public List<CustomerModel> GetCustomerListForDropdown(string userId,string UserId)
        {
            DataTable dt = new DataTable();
            List<CustomerModel> Customerlist = new List<CustomerModel>();
            clsEncr encryptDecrypt = new clsEncr();
            // The literal text "null" stands for no user and becomes 0; any other value is
            // decrypted. Both decryptions run before the try block.
            string _uid = userId =="null"? "0" : encryptDecrypt.DecryptStringAES(userId);
              string _UserId = encryptDecrypt.DecryptStringAES(UserId);

            try
            {

                CommanCls.informationLog("UserCustomerOrclBAL", "GetCustomerListForDropdown", "Start GetCustomerListForDropdown method", "Step 2");
                
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_uId", OracleDbType.Int32).Value = Convert.ToInt32(_uid);
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(_UserId);

                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("UserCustomerOrclBAL", "GetCustomerListForDropdown", $"SP UDPGetCustomerListForDropdownwithuser Exe", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("UDPGetCustomerListForDropdownwithuser", cmd, "CustomerMaster");

                // With no rows the empty list created above is returned.
                if (dt.Rows.Count > 0)
                {
                    // Only CustPkId is encrypted here, and Status is passed through raw, unlike
                    // the Active/Inactive text built in GetCustomerListForUser.
                    Customerlist = dt.Rows.Cast<DataRow>().Select(dr =>
                    new CustomerModel
                    {
                        CustPkId = encryptDecrypt.EncryptStringAES(dr["CustPkId"].ToString()),
                        CustomerName = dr["CustomerName"].ToString(),
                        Status = dr["status"].ToString()
                    }).ToList();
                }
                CommanCls.informationLog("UserCustomerOrclBAL", "GetCustomerListForDropdown", "End GetCustomerListForDropdown method", "Step 4 End");

                return Customerlist;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }


       
    }
}
