/*
 * Saves user-role assignments on accounts and lists the accounts that AccountListForUserRole
 * returns for a user id, both through stored procedures run by clsDatabase. The save path
 * serializes the caller's UserRoleAccess list to XML with GetXmlPath, sends it as @XMLData and
 * returns the procedure's @Message text. Both public calls write numbered progress entries through
 * CommanCls.informationLog before and after the database call.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using System;
using System.Collections.Generic;
using System.CodeDom;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Web;

namespace LMSBankApi.Services
{
    public class ManageAccess
    {
        private SqlCommand cmd;
        public string AddUserRoleAccessForAccount(UserRoleAccessClass UserRoleAccess)
        {

            try
            {
                CommanCls.informationLog("ManageAccess", "AddUserRoleAccessForAccount", " Function Start for Add user Role","Step 2");
               string _message=string.Empty;
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@XMLData", GetXmlPath(UserRoleAccess.UserRoleAccessDetails));
                cmd.Parameters.Add("@Message", SqlDbType.VarChar, 100);
                cmd.Parameters["@Message"].Direction = ParameterDirection.Output;
                CommanCls.informationLog("ManageAccess", "AddUserRoleAccessForAccount", " SP AddUserRoleAccessForAccounts Exe", "Step 3");
                // GetDataSet only runs the procedure here; the returned data set is ignored and
                // only the output parameter is read.
                clsDatabase.GetDataSet("AddUserRoleAccessForAccounts", cmd);
                _message = Convert.ToString(cmd.Parameters["@Message"].Value);
                CommanCls.informationLog("ManageAccess", "AddUserRoleAccessForAccount", " Function End for Add user Role", "Step 4 End");
                return _message;
            }
            catch
            {
                throw;

            }
        }


        /// <summary>
        /// Wraps each entry as &lt;UserAccessForAccounts&gt; holding UserId, AccountId and RoleId,
        /// all under one &lt;rows&gt; root, with values written by ToString and not escaped. An
        /// empty list gives '&lt;rows&gt;&lt;/rows&gt;', and a null list throws
        /// NullReferenceException at the foreach.
        /// </summary>
        public string GetXmlPath(List<UserRoleAccess> UserRoleAccessForAccountList)
        {
            StringBuilder xmlsb = new StringBuilder();
            xmlsb.Append("<rows>");

            foreach (UserRoleAccess _stock in UserRoleAccessForAccountList)
            {
                xmlsb.Append("<UserAccessForAccounts> <UserId>" + _stock.UserId.ToString() + "</UserId><AccountId>" + _stock.AccountId.ToString() +
                    "</AccountId><RoleId>" + _stock.RoleId.ToString() +
                    "</RoleId></UserAccessForAccounts>");
            }
            xmlsb.Append("</rows>");
            return xmlsb.ToString();
        }

        public List<Account> GetAcccountListForUserRole(int id)
        {
            try
            {
                CommanCls.informationLog("ManageAccess", "GetAcccountListForUserRole", " Function Start for Get Account List For User Role", "Step 2");
                DataTable dt;
                List<Account> acclist = new List<Account>();
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@UserId", id);
                CommanCls.informationLog("ManageAccess", "GetAcccountListForUserRole", " SP AccountListForUserRole Exe", "Step 3");
                dt = clsDatabase.GetDataTable("AccountListForUserRole", cmd, "AccountMaster");
                if (dt.Rows.Count > 0)
                {
                    // AccountStatus text 'True' becomes 'Active' and anything else becomes
                    // 'Inactive', while the other columns are copied as strings; no rows gives an
                    // empty list.
                    acclist = dt.Rows.Cast<DataRow>().Select(dr => new Account
                    {
                        AccountId = dr["AccountId"].ToString(),
                        AccountStatus = dr["AccountStatus"].ToString()== "True"? "Active" : "Inactive",
                        AccountType =dr["AccountType"].ToString(),
                        AccountNumber =dr["AccountNumber"].ToString(),
                        AccountDiscription =dr["AccountDiscription"].ToString(),
                        CurrencyCode =dr["CurrencyCode"].ToString(),
                        BaseCurrency =dr["BaseCurrency"].ToString(),
                        ForeignCurrency =dr["ForeignCurrency"].ToString(),
                        CurrentBalance =dr["CurrentBalance"].ToString(),
                    }

                    ).ToList();

                }
                CommanCls.informationLog("ManageAccess", "GetAcccountListForUserRole", " Function End for Get Account List For User Role", "Step 4 End");
                return acclist;
            }
            catch
            {
                throw;
            }
        }
    }
}
