/*
 * Reads, saves and deletes fund-disbursement indent records and their invoice copies through
 * stored procedures called via clsDatabase. Invoices travel as text: they are ASCII-encoded to
 * bytes when saved and ASCII-decoded when read, so any non-ASCII character comes back as '?'.
 * Saving is a two-step sequence, and the id returned by the first procedure feeds the status row
 * written by the second. Each method builds its own SqlCommand, and database or conversion errors
 * are rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using LMSBankApi.DAL;
using LMSBankApi.Models;
using System.Text;
using System.Globalization;

namespace LMSBankApi.Services
{
    public class FunddisbursementBAL
    {
        /// <summary>
        /// Shared command field that each method reassigns at its start; the last method uses a
        /// local variable of the same name instead.
        /// </summary>
        private SqlCommand cmd;
        public List<FundDisbursement> GetIndentData(int id)
        {
            List<FundDisbursement> clientInfo = new List<FundDisbursement>();
            DataTable dt;
            try
            {
                ASCIIEncoding ascii = new ASCIIEncoding();
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@UserId", id);
                dt = clsDatabase.GetDataTable("GetIndentMaster", cmd, "IndentMaster");

                if (dt.Rows.Count > 0)
                {
                    // Id comes from SolId, the creator's first name goes into CreatedBy, and
                    // Amount fills both Amount and AmountList. RequestedDateAndTime joins the date
                    // as day/month/year with RequestedTime, which must be exactly HH:mm:ss or
                    // ParseExact throws, then shows it in the current culture's short time form,
                    // so 14:05:00 becomes 2:05 PM under en-US. A blank StatusByUserId becomes 0.
                    // The invoice column must hold bytes in every row, since the as-cast otherwise
                    // gives null and GetString rejects null.
                    clientInfo = dt.AsEnumerable().Select(dr => new FundDisbursement
                    {
                        Id = Convert.ToInt32(dr["SolId"]),
                        CustomerName = dr["CustomerName"].ToString(),
                        AccoutNumber = dr["AccountNumber"].ToString(),
                        BranchName = dr["BranchName"].ToString(),
                        IndentStatus = dr["IndentStatus"].ToString(),
                        RequestedDate = Convert.ToDateTime(dr["RequestedDate"]).ToString("yyyy-MM-dd"),
                        RequestedTime = dr["RequestedTime"].ToString(),
                        RequestedDateAndTime = Convert.ToDateTime(dr["RequestedDate"]).ToString("dd/MM/yyyy") +" "+ DateTime.ParseExact(dr["RequestedTime"].ToString(), "HH:mm:ss",CultureInfo.InvariantCulture).ToShortTimeString(),
                        AmountList = dr["Amount"].ToString(),
                        CustomerId = Convert.ToInt32(dr["CustPkId"]),
                        Amount = dr["Amount"].ToString(),
                        ToAccountType = dr["ToAccountType"].ToString(),
                        FromAccountType = dr["FromAccountType"].ToString(),
                        ToAccountId = Convert.ToInt32(dr["ToAccountId"]),
                        FromAccountId = Convert.ToInt32(dr["FromAccountId"]),
                        SchemeId = Convert.ToInt32(dr["SchemeId"]),
                        Status = Convert.ToInt32(dr["Status"]),
                        UserId = dr["CreatedBy"].ToString(),
                        StatusByUserId = Convert.ToInt32(dr["StatusByUserId"].ToString() == "" ? "0" : dr["StatusByUserId"]),
                        Comment1 = dr["Comment1"].ToString(),
                        Comment2 = dr["Comment2"].ToString(),
                        Uploadedinvoice =
                         ascii.GetString(dr["Uploadedinvoice"] as byte[]),
                        CreatedBy = dr["FirstName"].ToString(),
                        CreatedDate = dr["CreatedDate"].ToString()

                    }).ToList();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return clientInfo;

        }


        public FundDisbursement AddEditFundDisbursement(FundDisbursement FundDisburs)

              {
            try

            {
                string msg = string.Empty;
                ASCIIEncoding ascii = new ASCIIEncoding();
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@SolId", FundDisburs.Id);
                cmd.Parameters.AddWithValue("@Amount", FundDisburs.Amount);
                cmd.Parameters.AddWithValue("@RequestedDate", FundDisburs.RequestedDate);
                cmd.Parameters.AddWithValue("@RequestedTime", FundDisburs.RequestedTime);
                // A null invoice is sent as an empty byte array rather than as a NULL parameter.
                cmd.Parameters.AddWithValue("@Uploadedinvoice", ascii.GetBytes(FundDisburs.Uploadedinvoice == null ? "" : FundDisburs.Uploadedinvoice));
                cmd.Parameters.AddWithValue("@Status", FundDisburs.Status);
                cmd.Parameters.AddWithValue("@userId", FundDisburs.UserId);
                cmd.Parameters.AddWithValue("@SchemeId", FundDisburs.SchemeId);
                cmd.Parameters.AddWithValue("@ToAccountType", FundDisburs.ToAccountType);
                cmd.Parameters.AddWithValue("@FromAccountType", FundDisburs.FromAccountType);
                cmd.Parameters.AddWithValue("@ToAccountId", FundDisburs.ToAccountId);
                cmd.Parameters.AddWithValue("@FromAccountId", FundDisburs.FromAccountId);
                cmd.Parameters.AddWithValue("@CustomerId", FundDisburs.CustomerId);
                cmd.Parameters.AddWithValue("@Comment1", FundDisburs.Comment1);
                cmd.Parameters.AddWithValue("@Comment2", FundDisburs.Comment2);
                // Output parameters must be added before the call so that their values can be read
                // back from cmd afterwards.
                cmd.Parameters.Add("@Message", SqlDbType.VarChar, 100);
                cmd.Parameters["@Message"].Direction = ParameterDirection.Output;

                cmd.Parameters.Add("@CurrentId", SqlDbType.Int, 100);
                cmd.Parameters["@CurrentId"].Direction = ParameterDirection.Output;

                clsDatabase.GetDataSet("InsertUpdateIndentMaster", cmd);
                FundDisburs.msg = Convert.ToString(cmd.Parameters["@Message"].Value);
                // If the procedure leaves @CurrentId NULL, Convert.ToInt32 throws here and the
                // status step never runs.
                FundDisburs.Id = Convert.ToInt32(cmd.Parameters["@CurrentId"].Value);

                //Code for adding status in status table 
                cmd = new SqlCommand();
                // A fresh command is needed because the first one still holds the indent
                // parameters. The status row reuses the saved status and user id.
                cmd.Parameters.AddWithValue("@StatusId", FundDisburs.Status);
                cmd.Parameters.AddWithValue("@StatusByUserId", FundDisburs.UserId);
                cmd.Parameters.AddWithValue("@IndentId", FundDisburs.Id);
                cmd.Parameters.Add("@Message", SqlDbType.VarChar, 100);
                cmd.Parameters["@Message"].Direction = ParameterDirection.Output;
                clsDatabase.GetDataSet("UDPAddIndentStatus", cmd);
                FundDisburs.Statusmsg = Convert.ToString(cmd.Parameters["@Message"].Value);

                return FundDisburs;
            }
            catch
            {
                throw;
            }

        }


        /// <summary>
        /// Lists accounts from UDPGetAccountNumber. A blank CustomerId becomes 0, while a blank or
        /// non-numeric AccountId throws FormatException.
        /// </summary>
        public List<FundDisbursemenetAccount> GetFundDisbursemenetAccount()
        {
            try
            {
                DataTable dt;
                List<FundDisbursemenetAccount> fundDisbursemenetAccount = new List<FundDisbursemenetAccount>();
                cmd = new SqlCommand();
                dt = clsDatabase.GetDataTable("UDPGetAccountNumber", cmd, "AccountMaster");
                if (dt.Rows.Count > 0)
                {
                    fundDisbursemenetAccount = dt.AsEnumerable().Select(dr => new FundDisbursemenetAccount
                    {
                        AccountId = Convert.ToInt32(dr["AccountId"].ToString()),
                        AccountNumber = dr["AccountNumber"].ToString(),
                        CustomerId = Convert.ToInt32(dr["CustomerId"].ToString() == "" ? "0" : dr["CustomerId"].ToString()),
                        AccountType = dr["AccountType"].ToString(),
                        AccountName = dr["AccountName"].ToString()
                    }).ToList();
                }
                return fundDisbursemenetAccount;
            }
            catch
            {
                throw;
            }
        }



        /// <summary>
        /// Returns the same success text whenever the procedure call does not throw, and it does
        /// not check that a row with this id existed.
        /// </summary>
        public string DeleteIndentById(int id)
        {
            DataTable dt;
            string msg = "";
            try
            {
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@IndentId", id);
                dt = clsDatabase.GetDataTable("UDPDeleteIndentById", cmd, "IndentMaster");
                msg = "Record Deleted Successful.";
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return msg;
        }


        /// <summary>
        /// Loads one indent by id from the first returned row. Unlike GetIndentData, it leaves
        /// RequestedDateAndTime, AmountList, StatusByUserId, CreatedBy and CreatedDate unset. With
        /// no rows the returned object has no fields set.
        /// </summary>
        public FundDisbursement GetIndentDataById(int editid)
        {
            DataTable dt;
            FundDisbursement fundDisbursementById = new FundDisbursement();
            try
            {
               
                ASCIIEncoding ascii = new ASCIIEncoding();
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@IndentId", editid);
                dt = clsDatabase.GetDataTable("GetIndentMasterById", cmd, "IndentMaster");
                if (dt.Rows.Count > 0)
                {
                    // Every integer and date column read here must be present and non-NULL, or the
                    // conversion throws and the call fails.
                    fundDisbursementById.Id = Convert.ToInt32(dt.Rows[0]["SolId"]);
                    fundDisbursementById.CustomerName = dt.Rows[0]["CustomerName"].ToString();
                    fundDisbursementById.AccoutNumber = dt.Rows[0]["AccountNumber"].ToString();
                    fundDisbursementById.BranchName = dt.Rows[0]["BranchName"].ToString();
                    fundDisbursementById.IndentStatus = dt.Rows[0]["IndentStatus"].ToString();
                    fundDisbursementById.RequestedDate = Convert.ToDateTime(dt.Rows[0]["RequestedDate"]).ToString("yyyy-MM-dd");
                    fundDisbursementById.RequestedTime = dt.Rows[0]["RequestedTime"].ToString();
                    fundDisbursementById.CustomerId = Convert.ToInt32(dt.Rows[0]["CustPkId"]);
                    fundDisbursementById.Amount = dt.Rows[0]["Amount"].ToString();
                    fundDisbursementById.ToAccountType = dt.Rows[0]["ToAccountType"].ToString();
                    fundDisbursementById.FromAccountType = dt.Rows[0]["FromAccountType"].ToString();
                    fundDisbursementById.ToAccountId = Convert.ToInt32(dt.Rows[0]["ToAccountId"]);
                    fundDisbursementById.FromAccountId = Convert.ToInt32(dt.Rows[0]["FromAccountId"]);
                    fundDisbursementById.SchemeId = Convert.ToInt32(dt.Rows[0]["SchemeId"]);
                    fundDisbursementById.Status = Convert.ToInt32(dt.Rows[0]["Status"]);
                    fundDisbursementById.UserId = dt.Rows[0]["CreatedBy"].ToString();
                    fundDisbursementById.Comment1 = dt.Rows[0]["Comment1"].ToString();
                    fundDisbursementById.Comment2 = dt.Rows[0]["Comment2"].ToString();
                    // As in GetIndentData, the invoice is ASCII-decoded here; a missing invoice
                    // gives an empty string.
                    fundDisbursementById.Uploadedinvoice = dt.Rows[0]["Uploadedinvoice"] is byte[] invoiceBytes ? ascii.GetString(invoiceBytes) : dt.Rows[0]["Uploadedinvoice"].ToString();
                }
            }
            catch (Exception ex)
            {
                throw ex;

            }
            return fundDisbursementById;
        }

        /// <summary>
        /// Asks UDPdeleteInvoceCopy to remove an indent's invoice. The result is the success text
        /// only when the first row's Msg column is "1", and an empty string otherwise, including
        /// when no rows come back.
        /// </summary>
        public string fnDeleteInvoceCopy(int deleteID)
        {
            DataTable dt;
            string fundDisbursementById = string.Empty;
            FundDisbursement fund=new FundDisbursement();
            try
            {
                ASCIIEncoding ascii = new ASCIIEncoding();
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@IndentId", deleteID);
                dt = clsDatabase.GetDataTable("UDPdeleteInvoceCopy", cmd, "IndentMaster");                

                // The && short-circuits, so an empty table never reaches the Rows[0] lookup.
                if (dt.Rows.Count > 0&& dt.Rows[0]["Msg"].ToString() == "1")
                {
                             fundDisbursementById = "File deleted successfully";                    
                }
                return fundDisbursementById;
            }
            catch (Exception ex)
            {
                throw ex;

            }
          
        }

        /// <summary>
        /// Builds up to two entries: the creator from the first result set, then the last updater
        /// from the second, each with first and last name joined by a space. The procedure must
        /// return both result sets. When the first set is empty the updater entry is the only one,
        /// so callers cannot tell the two apart by position alone.
        /// </summary>
        public List<AccountCreatedUpdateDetail> GetCreatedNUpdatedDateOfFundDisbursemene(int FundId)
        {
            DataSet ds;
            List<AccountCreatedUpdateDetail> createdList = new List<AccountCreatedUpdateDetail>();
            try
            {
                // This local command hides the shared cmd field within this method.
                SqlCommand cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@FundId", FundId);
                ds = clsDatabase.GetDataSet("GetCreatedNUpatedDateOfFundDisbusement", cmd);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    createdList.Add(new AccountCreatedUpdateDetail
                    {
                        UserName = ds.Tables[0].Rows[0]["FirstName"].ToString() + " " + ds.Tables[0].Rows[0]["LastName"].ToString(),
                        CreatedDate = ds.Tables[0].Rows[0]["CreatedDate"].ToString()
                    });
                }
                if (ds.Tables[1].Rows.Count > 0)
                {
                    createdList.Add(new AccountCreatedUpdateDetail
                    {
                        UserName = ds.Tables[1].Rows[0]["FirstName"].ToString() + " " + ds.Tables[1].Rows[0]["LastName"].ToString(),
                        UpdatedDate = ds.Tables[1].Rows[0]["UpdatedDate"].ToString()
                    });
                }

                return createdList;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
