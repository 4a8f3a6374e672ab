/*
 * Saves, lists and deletes account-link records by calling stored procedures through clsDatabase.
 * AddAccountLinkMaster turns the relation list into an XML string with GetXmlPath, sends it along
 * with the link fields, and returns the @Message output parameter. DeleteAccountLinkMasterById
 * returns the same kind of message. GetAccountLinkingMaster maps the rows of the returned table to
 * AccountLinkMaster objects. Before each database call, a method stores a fresh SqlCommand in the
 * shared cmd field.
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
    public class AccountLinkService
    {
        /// <summary>
        /// Each method replaces this command before use, so parameters from an earlier call never
        /// carry over.
        /// </summary>
        private SqlCommand cmd;

        public string AddAccountLinkMaster(AccoutnLinkClass accountData)
        {
            try
            {
                var Returnmessage = string.Empty;
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@AclinkId", accountData.AccLink.AclinkId);
                cmd.Parameters.AddWithValue("@CustomerId", accountData.AccLink.CustomerId);
                cmd.Parameters.AddWithValue("@OutputJson", accountData.AccLink.OutputJson);
                cmd.Parameters.AddWithValue("@XMLData", GetXmlPath(accountData.AccLinkDetails));
                // The output parameter holds up to 100 characters, and its Value is read only
                // after the procedure has run.
                cmd.Parameters.Add("@Message", SqlDbType.VarChar, 100);
                cmd.Parameters["@Message"].Direction = ParameterDirection.Output;
                clsDatabase.ExecuteNonQuery("AddUpdateAccountMaster", cmd);
                Returnmessage = Convert.ToString(cmd.Parameters["@Message"].Value);
                return Returnmessage;
            }
            catch
            {
                // The bare throw rethrows the exception with its original stack trace intact.
                throw;
            }
        }
        /// <summary>
        /// For one relation with AccountId 5, ParentId 2 and BlockId 1, this returns
        /// "&lt;rows&gt;&lt;AccountLinkRelation&gt;
        /// &lt;AccountId&gt;5&lt;/AccountId&gt;&lt;ParentId&gt;2&lt;/ParentId&gt;&lt;BlockId&gt;1&lt;/BlockId&gt;&lt;/AccountLinkRelation&gt;&lt;/rows&gt;";
        /// an empty list gives "&lt;rows&gt;&lt;/rows&gt;".
        /// </summary>
        public string GetXmlPath(List<AccountRelation> accList)
        {
           
                StringBuilder xmlstb = new StringBuilder();
                xmlstb.Append("<rows>");

                foreach (AccountRelation action in accList)
                {
                xmlstb.Append("<AccountLinkRelation> <AccountId>" + action.AccountId.ToString() + "</AccountId><ParentId>" + action.ParentId.ToString() + "</ParentId><BlockId>" + action.BlockId.ToString() + "</BlockId></AccountLinkRelation>");

                }
                xmlstb.Append("</rows>");
                
                return xmlstb.ToString();
            
        }
        public List<AccountLinkMaster> GetAccountLinkingMaster(int UserId)
        {
            try
            {
                DataTable dtAccounts;
                List<AccountLinkMaster> AccList = new List<AccountLinkMaster>();
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@UserId", UserId);
                dtAccounts = clsDatabase.GetDataTable("UDPGetAccountLinkingMaster", cmd, "AccountLinkingMaster");

                // When there are no rows, the empty list created above is returned instead of
                // null.
                if (dtAccounts.Rows.Count > 0)
                {
                    // Columns map by name: AcclinkStatus goes to status and custPKId goes to
                    // CustomerId.
                    AccList = dtAccounts.Rows.Cast<DataRow>().Select(dr =>
                    new AccountLinkMaster()
                    {                     
                        AclinkId = dr["AclinkId"].ToString(),
                      
                        AccLinkName = dr["Acclinkname"].ToString(),
                        status = dr["AcclinkStatus"].ToString(),
                        CustomerId = dr["custPKId"].ToString(),
                        CustomerName = dr["CustomerName"].ToString()

                    }).ToList();
                }
                return AccList;
            }
            catch
            {
                throw;
            }
        }

        public string DeleteAccountLinkMasterById(int id)
        {
            try
            {
                var returnMessage = string.Empty;
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@AccLinkId", id);
                cmd.Parameters.Add("@Message", SqlDbType.VarChar, 100);
                cmd.Parameters["@Message"].Direction = ParameterDirection.Output;

                // The returned data set is discarded, and only the @Message output value is used
                // as the result.
                clsDatabase.GetDataSet("DeleteAccountLinkById", cmd);
                returnMessage = Convert.ToString(cmd.Parameters["@Message"].Value);
                return returnMessage;
            }
            catch
            {
                throw;
            }
        }
    }
}
