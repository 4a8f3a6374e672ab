/*
 * Calls Oracle stored procedures for account-link work: reverse sweeps, highest link priority, the
 * link to reset a tree from, link-name use checks, sweep-method and link-status lookups, bulk link
 * status updates, and lists of stored file contents. It also writes an optional daily sweep
 * execution log to disk. Most methods build an OracleCommand with input values and a RefCursor
 * output, then hand it to ClsOracleDataBase, which runs the named procedure and returns a
 * DataTable. Several methods reuse the class member cmd rather than a local command. User IDs and
 * customer IDs arrive AES-encrypted and are decrypted before being converted to Int32.
 */
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.IO;
using System.Linq;
using static LMSBankApi.Services.CommanCls;
using LMSBankApi.Services;
using System.Configuration;
using LMSBankApi.Models;
using LMSBankApi.DAL;
using System.Net.Http.Headers;

namespace LMSBankApi.OracleServices
{
    public partial class AccountLinkOrclBAL
    {
        /// <summary>
        /// Instance fields, so each AccountLinkOrclBAL object starts with its own empty lists.
        /// </summary>
        List<object> lstLMSSweepParams = new List<object>();
        List<object> lstLMSSReverseweepParams = new List<object>();
        List<object> lstFinacleSweepParams = new List<object>();
        List<object> lstFinacleRevereseSweepParams = new List<object>();
        List<TmpBalanceDetails> lstTempBalanceDetails = new List<TmpBalanceDetails>();

        List<object> lstNotionalAccountSweepParams = new List<object>();



        #region ReverseSweep
        /// <summary>
        /// Moves balanceTransfer from FromAccount to ToAccount for transactionId through the
        /// ReverseSweepOnAccounts procedure. It runs on the caller's connection and transaction, so
        /// the caller decides whether to commit or roll back.
        /// </summary>
        public void ReverseSweep(int FromAccount, int ToAccount, double balanceTransfer, int transactionId, OracleConnection sqlConnection, OracleTransaction transaction)
        {
            string msg = string.Empty;
            cmd = new OracleCommand();
            // The transaction must belong to sqlConnection. ODP.NET rejects a command whose
            // transaction comes from a different connection.
            cmd.Transaction = transaction;
            cmd.Connection = sqlConnection;
            {
                cmd.Parameters.Add("p_FromAccount", OracleDbType.Int32).Value = FromAccount;
                cmd.Parameters.Add("p_ToAccount", OracleDbType.Int32).Value = ToAccount;
                cmd.Parameters.Add("p_BalanceTransfer", OracleDbType.Double).Value = balanceTransfer;
                cmd.Parameters.Add("p_transactionId", OracleDbType.Int32).Value = transactionId;
            }

            // The returned DataSet is discarded. Only the procedure's side effects matter here.
            ClsOracleDataBase.GetDataSetTransaction("ReverseSweepOnAccounts", cmd);
        }
        #endregion
        #region GetMaxAccountLinkPrirority
        /// <summary>
        /// Returns the MaxPriority value from the first row of the result. The customerId must
        /// decrypt to an integer string, or Convert.ToInt32 throws FormatException.
        /// </summary>
        public int GetMaxAccountLinkPrirority(string customerId)
        {
            try
            {
                customerId = decrypt.DecryptStringAES(customerId); ;
                int linkid = 0;
                cmd = new OracleCommand();
                {
                    cmd.Parameters.Add("v_CustomerId", OracleDbType.Int32).Value = Convert.ToInt32(customerId);
                    // GetDataTable fills the returned table from this output RefCursor.
                    cmd.Parameters.Add("cur2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                }
                DataTable dt = ClsOracleDataBase.GetDataTable("GetMaxAccountLinkPrirority", cmd, "");

                // An empty result throws IndexOutOfRangeException on Rows[0]. A NULL MaxPriority
                // throws InvalidCastException, because Convert.ToInt32 cannot convert DBNull.
                linkid = Convert.ToInt32(dt.Rows[0]["MaxPriority"]);
                return linkid;
            }
            catch
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }
        #endregion

        #region GetAccountLinkIdForResetTree
        /// <summary>
        /// Looks up the AcLinkId to use as the root when resetting the tree for refAcLinkId.
        /// </summary>
        public int GetAccountLinkIdForResetTree(int refAcLinkId)
        {
            try
            {
                int masterAccId = 0;
                cmd = new OracleCommand();
                {
                    cmd.Parameters.Add("p_AclinkId", OracleDbType.Int32).Value = refAcLinkId;
                    cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                }
                DataTable dt = ClsOracleDataBase.GetDataTable("GetAccountLinkIdForResetTree", cmd, "");
                // A NULL AcLinkId becomes an empty string through ToString, and Convert.ToInt32
                // then throws FormatException.
                masterAccId = Convert.ToInt32(dt.Rows[0]["AcLinkId"].ToString());
                return masterAccId;
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region Account Links
        /// <summary>
        /// Runs a sweep for customerIdList with "0" as the first argument and the decrypted user
        /// ID. Only two exact message texts are passed back to the caller; any other result,
        /// including an error text, becomes the generic success message.
        /// </summary>
        public string SweepExecuteonPriority(string UserId, string customerIdList)
        {
            string message = "";
            string msg = "";
            UserId = decrypt.DecryptStringAES(UserId);
            message = SweepOnAccounts("0", UserId, customerIdList, "", "", false);
            // The comparison is exact and case-sensitive. If SweepOnAccounts changes its wording
            // even slightly, the code falls through to the success message.
            if (message == "Today is a non working day, therefore sweep can not be executed.")
            {
                msg = message;
            }
            else if (message == "Customer is Inactive")
            {
                msg = message;
            }
            else
            {
                msg = "Sweep Execution done, Please check sweeep summary report.";
            }
            return msg;
        }
        /// <summary>
        /// Runs a reverse sweep for each link in ascending Priority order and reports based on the
        /// last link's message only.
        /// </summary>
        public string ReverseSweepExecuteonPriority(List<AccountLinkMaster> acclinkList, string UserId)
        {
            string message = "";
            string msg = "";
            UserId = decrypt.DecryptStringAES(UserId);
            // List is sorted by priority
            acclinkList = acclinkList.OrderBy(x => x.Priority).Select(x => x).ToList();
            foreach (AccountLinkMaster item in acclinkList)
            {
                message = ReverseSweepOnAccounts(item.AclinkId.ToString(), UserId, "", "", "", false);
            }
            // An empty acclinkList leaves message as "", so the success message is returned even
            // though nothing ran.
            if (message == "Today is a non working day, therefore Reverse sweep can not be executed.")
            {
                msg = message;
            }
            else if (message == "Customer is Inactive")
            {
                msg = message;
            }
            else if (message == "No transaction for Reverse Sweep")
            {
                msg = message;
            }
            else
            {
                msg = "Reverse Sweep Execution done, Please check sweeep summary report.";
            }
            return msg;
        }
        #endregion

        #region ISACCOUNTLINKNAMEINUSED
        /// <summary>
        /// Returns the procedure's scalar result as an int. The local cmd here hides the class
        /// member cmd, so other methods' commands are untouched.
        /// </summary>
        public int ISACCOUNTLINKNAMEINUSED(string accLinkName, int aclinkId, int customerid)
        {
            int isaccountlinked = 0;
            try
            {
                CommanCls.informationLog("AccountMasterApiController", "ISACCOUNTLINKNAMEINUSED", "Function Start", "Step 2");
                OracleCommand cmd = new OracleCommand();
                {
                    cmd.Parameters.Add("v_AccountLinkName", OracleDbType.NVarchar2).Value = accLinkName;
                    cmd.Parameters.Add("v_AccLinkId", OracleDbType.Int32).Value = aclinkId;
                    cmd.Parameters.Add("v_CustomerId", OracleDbType.Int32).Value = customerid;
                    cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                }
                CommanCls.informationLog("AccountMasterApiController", "ISACCOUNTLINKNAMEINUSED", "SP UDPISACCOUNTLINKNAMEINUSED ", "Step 3 End");
                // Convert.ToInt32 converts a null object to 0. A non-numeric value throws.
                isaccountlinked = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPISACCOUNTLINKNAMEINUSED", cmd));
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            return isaccountlinked;
        }
        /// <summary>
        /// Reads the sweep method name and the BOD and EOD execution types from site configuration,
        /// one SweepNameCls per row. An empty table gives an empty list.
        /// </summary>
        public List<SweepNameCls> fnGetSweepMethodSiteConfiguration()
        {
            List<SweepNameCls> lstSweepNames = new List<SweepNameCls>();
            try
            {
                string _outmsg = string.Empty;
                OracleCommand cmd = new OracleCommand();
                {
                    cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                }
                DataTable tbl = ClsOracleDataBase.GetDataTable("UDPGetSweepNameFromSiteConfiguration", cmd, "sweepName");
                if (tbl.Rows.Count > 0)
                {
                    // A NULL in either execution-type column throws InvalidCastException, so each
                    // row must carry both values.
                    lstSweepNames = tbl.Rows.Cast<DataRow>().Select(dr => new SweepNameCls { sweepName = dr["sweepmethod"].ToString(), BodSweepExecutionType = Convert.ToInt32(dr["BODSWEEPEXECUTIONTYPE"]), EodSweepExecutionType = Convert.ToInt32(dr["EODSWEEPEXECUTIONTYPE"]) }).ToList();
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            return lstSweepNames;
        }
        #endregion
        #region GetAccoountLinkStatus
        /// <summary>
        /// Returns every link status as an id/name pair. An empty table gives an empty list.
        /// </summary>
        public List<AccountLinkStatus> GetAccoountLinkStatus()
        {
            List<AccountLinkStatus> lstAclinkStatus = new List<AccountLinkStatus>();
            try
            {
                OracleCommand cmd = new OracleCommand();
                {
                    cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                }
                DataTable tbl = ClsOracleDataBase.GetDataTable("UDPGetAccountLinkStatus", cmd, "AccountLinkStatus");
                if (tbl.Rows.Count > 0)
                {
                    // The id goes through ToString first, so a NULL id becomes "" and
                    // Convert.ToInt32 throws FormatException.
                    lstAclinkStatus = tbl.Rows.Cast<DataRow>().Select(dr => new AccountLinkStatus { AccLinkStatusId = Convert.ToInt32(dr["AccLinkStatusId"].ToString()), AccLinkStatusName = dr["AccLinkStatusName"].ToString() }).ToList();
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            return lstAclinkStatus;
        }
        #endregion
        /// <summary>
        /// Saves status, user and sweep status for each link with one procedure call per item, and
        /// always returns an empty string. The caller's objects are changed: UserId holds the
        /// decrypted value afterwards, and status may be replaced.
        /// </summary>
        public string UpdateAccountLinkMaster(List<AccountLinkMaster> accountData)
        {
            try
            {
                string msg = "";
                CommanCls.informationLog("AccountMasterApiController", "UpdateAccountLinkMaster", "Paramaters Intialize", "Step 4 ");
                for (int i = 0; i < accountData.Count; i++)
                {
                    // Status "9" on an approved stage is swapped back to the previous status
                    // before saving. Example: status "9", stageWorkFlowName "Approved",
                    // oldAccStatus "1" sends 1 as v_AccountStatus.
                    if (accountData[i].status == "9" && accountData[i].stageWorkFlowName=="Approved")
                    {
                        accountData[i].status = accountData[i].oldAccStatus;
                    }
                    cmd = new OracleCommand();                    
                    // Decrypting in place means passing the same list a second time would try to
                    // decrypt plaintext.
                    accountData[i].UserId = decrypt.DecryptStringAES(accountData[i].UserId);
                    {
                        cmd.Parameters.Add("v_AclinkId", OracleDbType.Int32).Value = Convert.ToInt32(accountData[i].AclinkId);
                        cmd.Parameters.Add("v_AccountStatus", OracleDbType.Int32).Value = Convert.ToInt32(accountData[i].status);
                        cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(accountData[i].UserId);
                        cmd.Parameters.Add("v_AccountSweepStatus", OracleDbType.Int32).Value = Convert.ToInt32(accountData[i].sweepStatus);
                    }
                    CommanCls.informationLog("AccountMasterApiController", "UpdateAccountLinkMaster", "SP UpdateAccountLinkMaster", "Step 5");
                    ClsOracleDataBase.GetDataTable("UpdateAccountLinkMaster", cmd, "");
                }
                CommanCls.informationLog("AccountMasterApiController", "UpdateAccountLinkMaster", "Fetch msg details", "Step 6 ");
                return msg;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Same per-item update as UpdateAccountLinkMaster, but for the tree procedure. It sends no
        /// sweep status and does not apply the status "9" rule.
        /// </summary>
        public string UpdateAccountLinkMastertree(List<AccountLinkMaster> accountData)
        {
            try
            {
                string msg = "";
                for (int i = 0; i < accountData.Count; i++)
                {
                    cmd = new OracleCommand();
                    accountData[i].UserId = decrypt.DecryptStringAES(accountData[i].UserId);
                    {
                        cmd.Parameters.Add("v_AclinkId", OracleDbType.Int32).Value = Convert.ToInt32(accountData[i].AclinkId);
                        cmd.Parameters.Add("v_AccountStatus", OracleDbType.Int32).Value = Convert.ToInt32(accountData[i].status);
                        cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(accountData[i].UserId);
                    }
                    ClsOracleDataBase.GetDataTable("UpdateAccountLinkMastertree", cmd, "");
                }
                return msg;
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }
        /// <summary>
        /// Appends an entry only when IsSweeplogEnabled is true. A missing
        /// SweepExecutionlogFilePath setting makes ToString throw NullReferenceException.
        /// </summary>
        public void WriteToSweepExecutionLog(string methodName, string message, bool IsSweeplogEnabled)
        {
            if (IsSweeplogEnabled)
            {
                string logFilePath = ConfigurationManager.AppSettings["SweepExecutionlogFilePath"].ToString();
                if (!Directory.Exists(logFilePath))
                {
                    Directory.CreateDirectory(logFilePath);
                }
                // The directory and file name are joined without a separator, so the configured
                // path must end with one. For example, "C:\Logs\" gives
                // "C:\Logs\LMSSweepExecutionLog" plus the yyyyMMdd date and ".log", one file per
                // day.
                string curFile = @"" + logFilePath + "LMSSweepExecutionLog" + DateTime.Now.ToString("yyyyMMdd") + ".log";
                // AppendAllText creates the file if it does not exist. "hh" is a 12-hour clock
                // with no AM/PM marker, so morning and evening times look alike.
                File.AppendAllText(curFile, "Time : " + DateTime.Now.ToString("hh:mm:ss") + Environment.NewLine
                    + "Method Name : " + methodName + Environment.NewLine
                    + "Message:" + message + Environment.NewLine +
                    "--------------" + Environment.NewLine);
            }
        }
        /// <summary>
        /// Returns the xmlfile column of each row as a string, in cursor order. A NULL value
        /// becomes an empty string.
        /// </summary>
        public List<string> getDatatoFetchAccountFile()
        {
            List<string> lstStringAccFiles = new List<string>();
            try
            {
                cmd = new OracleCommand();
                {
                    cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                }
                DataTable tbl = ClsOracleDataBase.GetDataTable("getDatatoFetchAccountFile", cmd, "AccountMaster");

                foreach (DataRow dr in tbl.Rows)
                {
                    string AccountLinkFile = dr["xmlfile"].ToString();
                    lstStringAccFiles.Add(AccountLinkFile);
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            return lstStringAccFiles;
        }
        /// <summary>
        /// Same row-to-string mapping as getDatatoFetchAccountFile, using the transaction-file
        /// procedure instead.
        /// </summary>
        public List<string> getDatatoFetchTransactionFile()
        {
            List<string> lstStringAccFiles = new List<string>();
            try
            {
                cmd = new OracleCommand();
                {
                    cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                }
                DataTable tbl = ClsOracleDataBase.GetDataTable("getDatatoFetchTransactionFile", cmd, "AccountMaster");

                foreach (DataRow dr in tbl.Rows)
                {
                    string AccountLinkFile = dr["xmlfile"].ToString();
                    lstStringAccFiles.Add(AccountLinkFile);
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            return lstStringAccFiles;
        }
    }
}
