/*
 * Reads, saves and reloads account-link structures through Oracle stored procedures, encrypting
 * ids on their way out to callers and decrypting them on their way in. Each public method assigns
 * a fresh OracleCommand to the shared `cmd` field, adds parameters in the order the procedure
 * expects, runs it through ClsOracleDataBase.GetDataSet, and maps the returned cursors into model
 * objects. The two save methods pass the relation tree as XML built by GetXmlPath, then call
 * GetAcccountMasterLink to return the saved record. GetAcccountMasterLink reassigns `cmd` again,
 * which is harmless because the caller's procedure has already run by then.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Text;
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Newtonsoft.Json;
using Oracle.ManagedDataAccess.Client;

namespace LMSBankApi.OracleServices
{
    public partial class AccountLinkOrclBAL
    {
        /// <summary>
        /// Shared by every method on the instance; each method overwrites it before adding
        /// parameters, so one instance should not run two of these methods at the same time.
        /// </summary>
        OracleCommand cmd = null;
        int _UserId;
        /// <summary>
        /// Despite its name, this instance is used both to decrypt incoming ids and to encrypt ids
        /// for the response in GetAcccountMasterLink.
        /// </summary>
        clsEncr decrypt = new clsEncr();
        /// <summary>
        /// Returns the accounts a customer can link plus that customer's account types; both ids
        /// arrive encrypted and must decrypt to integers, or Convert.ToInt32 throws.
        /// </summary>
        public AccountTypeClass GetAcccountListForAccLinkMaster(string UserId, string CustomerId)
        {
            try
            {
                CommanCls.informationLog("AccountMasterApiController", "GetAcccountListForAccLinkMaster", "Funtion Start", "Step 2");
                DataSet Ds;
                List<string> accountNumberList = new List<string>();
                clsEncr encryptDecrypt = new clsEncr();

                string _UserId = encryptDecrypt.DecryptStringAES(UserId);
                string _CustomerId = encryptDecrypt.DecryptStringAES(CustomerId);
                AccountTypeClass AccountTypelist = new AccountTypeClass();
                // Initialized before the query so an empty cursor returns empty lists rather than
                // nulls.
                AccountTypelist.AccountsList = new List<Account>();
                AccountTypelist.AccountTypeList = new List<AccountType>();

                cmd = new OracleCommand();
                cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = Convert.ToInt32(_UserId);
                cmd.Parameters.Add("p_CustomerId", OracleDbType.Int32).Value = Convert.ToInt32(_CustomerId);
                cmd.Parameters.Add("cur", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("cur2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AccountMasterApiController", "GetAcccountListForAccLinkMaster", "SP Executed", "Step 3");
                // The procedure fills two ref cursors, which arrive in parameter order: Tables[0]
                // from `cur` holds accounts and Tables[1] from `cur2` holds account types.
                Ds = ClsOracleDataBase.GetDataSet("GetAccountsForAccountLink", cmd);
                DataTable dtAccountsList = Ds.Tables[0];
                DataTable dtAccountTypeList = Ds.Tables[1];
                if (dtAccountsList.Rows.Count > 0)
                {
                    // Each row becomes an Account. AccountId, AccountNumber and CustomerId are
                    // encrypted unless empty. CustomerName is copied from the AccountName column.
                    // A status of "True" maps to "Active" and anything else to "Inactive". The 0/1
                    // flag columns become booleans, where any non-zero value is true. USERS is a
                    // comma list whose entries are each encrypted and rejoined, e.g. "12,34"
                    // becomes "enc(12),enc(34)".
                    AccountTypelist.AccountsList = (from dr in dtAccountsList.Rows.Cast<DataRow>()
                                                    select new Account
                                                    {
                                                        AccountId = dr["AccountId"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["AccountId"].ToString()),
                                                        AccountName = dr["AccountName"].ToString(),
                                                        AccountNumber = dr["AccountNumber"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["AccountNumber"].ToString()),
                                                        AccountType = dr["AccountType"].ToString(),
                                                        CustomerName = dr["AccountName"].ToString(),
                                                        BranchName = dr["BranchName"].ToString(),
                                                        AccountStatus = dr["AccountStatus"].ToString() == "True" ? "Active" : "Inactive",
                                                        CurrencyCode = dr["CurrencyCode"].ToString(),
                                                        BaseCurrency = dr["BaseCurrency"].ToString(),
                                                        ForeignCurrency = dr["ForeignCurrency"].ToString(),
                                                        CurrentBalance = dr["CurrentBalance"].ToString(),
                                                        LimitAmt = dr["Limit"].ToString(),
                                                        UtilizedAmt = dr["Utilized"].ToString(),
                                                        AccountDiscription = dr["AccountDiscription"].ToString(),
                                                        BranchCode = dr["BranchCode"].ToString(),
                                                        CorporationCode = dr["CorporationCode"].ToString(),
                                                        CustomerId = dr["CustomerId"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["CustomerId"].ToString()),
                                                        IsNegative = Convert.ToBoolean(dr["IsNegative"]),
                                                        CustomerStatus = dr["CustomerStatus"].ToString(),
                                                        BankName = dr["BankName"].ToString(),
                                                        IFSCCode = dr["IFSCCode"].ToString(),
                                                        IsRTGSEnable = Convert.ToInt32(dr["ISRTGSENABLE"].ToString()),
                                                        IsNotionalPoolAccount = Convert.ToBoolean(Convert.ToInt32(dr["ISNOTIONALPOOLACCOUNT"].ToString())),
                                                        IsNotionalMapped = Convert.ToBoolean(Convert.ToInt32(dr["IsNotionalMapped"].ToString())),

                                                        Users = String.IsNullOrEmpty(dr["USERS"].ToString()) == true ? "" : String.Join(",", dr["USERS"].ToString().Split(',').ToList().Select(o => encryptDecrypt.EncryptStringAES(o)))
                                                    }).ToList();
                }
                if (dtAccountTypeList.Rows.Count > 0)
                {
                    AccountTypelist.AccountTypeList = (from dr in dtAccountTypeList.Rows.Cast<DataRow>()
                                                       select new AccountType
                                                       {
                                                           CustomerId = Convert.ToInt32(dr["CustomerId"].ToString()),
                                                           AccountTypeValue = dr["AccountTypeValue"].ToString(),
                                                           AccountTypeName = dr["AccountTypeName"].ToString(),

                                                       }).ToList();
                }

                // AccountNumber was encrypted at mapping time, so it is decrypted back to the
                // plain number here. Notional pool accounts are left out of the balance refresh.
                accountNumberList = AccountTypelist.AccountsList.Where(acc => acc.IsNotionalPoolAccount == false).Select(j => encryptDecrypt.DecryptStringAES(j.AccountNumber)).ToList();
                // The returned list is discarded, so AccountsList still carries the CurrentBalance
                // values read from the query.
                CommanCls.checkUpdateBalance(accountNumberList, true);
                CommanCls.informationLog("AccountMasterApiController", "GetAcccountListForAccLinkMaster", "SP Executed", "Step 4 End");
                return AccountTypelist;
            }
            catch
            {
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }
        /// <summary>
        /// Saves a new or edited account link. It works out the status to store and the comment
        /// history text, sends the header and the XML relation tree to AddUpdateAccountLinkMaster,
        /// and returns the record reloaded by id with the procedure's message attached.
        /// </summary>
        public AccoutnLinkClass AddAccountLinkMaster(AccoutnLinkClass accountData)
        {
            try
            {

                CommanCls.informationLog("AccountMasterApiController", "AddAccountLinkMaster", "Funtion Start", "Step 2");

                int newId = 0;
                string message = string.Empty;
                cmd = new OracleCommand();
                string accLinkHistoryComment = "";
                int countAccLinkName = 0;
                // Decrypts in place, so the caller's object holds the plain user id after this
                // call.
                accountData.AccLink.UserId = decrypt.DecryptStringAES(accountData.AccLink.UserId);

                AccoutnLinkClass objaccountData = new AccoutnLinkClass();

                if (accountData.AccLink.AccLinkName != "")
                {
                    // AclinkId and CustomerId go through Convert.ToInt32 here, so they must be
                    // plain numeric strings; a null string converts to 0.
                    countAccLinkName = this.ISACCOUNTLINKNAMEINUSED(accountData.AccLink.AccLinkName.Trim(), Convert.ToInt32(accountData.AccLink.AclinkId), Convert.ToInt32(accountData.AccLink.CustomerId));
                }

                // Since && binds tighter than ||, this matches status 2, 9 or 10 at any stage
                // other than "Approved". Such a status is not stored; the record reverts to its
                // old status, except that an old status of "3" becomes "5". Example: status "9" at
                // stage "Pending" with old status "3" stores "5", and with old status "1" it
                // stores "1".
                if (accountData.AccLink.status == "2" && accountData.AccLink.stageWorkFlowName != "Approved" ||
                 accountData.AccLink.status == "9" && accountData.AccLink.stageWorkFlowName != "Approved" ||
                  accountData.AccLink.status == "10" && accountData.AccLink.stageWorkFlowName != "Approved")
                {
                    if (accountData.AccLink.oldAccStatus == "3")
                    {
                        accountData.AccLink.status = "5";

                    }
                    else
                    { accountData.AccLink.status = accountData.AccLink.oldAccStatus; }
                }

                // Comment history is built only for status 2 or 3, checked after the rewrite
                // above.
                if (accountData.AccLink.status == "2" || accountData.AccLink.status == "3")
                {
                    if (accountData.AccLink.Oldcomment != "" || accountData.AccLink.Comments != "")
                    {
                        if (accountData.AccLink.Oldcomment != "")
                        {

                            // Removing carriage returns and trimming both texts lets the old text
                            // be cut out of the new one, leaving only what was typed since.
                            // Example: old "first note" and new "first note\r\nsecond" give
                            // "\nsecond", and removing the newline at the next step leaves
                            // "second".
                            string oldcommentMt = accountData.AccLink.Oldcomment.Replace("\r", "").Trim();
                            string commentMt = accountData.AccLink.Comments.Replace("\r", "").Trim();
                            accLinkHistoryComment = commentMt.Replace(oldcommentMt, "");
                            accLinkHistoryComment = accLinkHistoryComment.Replace("\n", "");
                        }
                        else
                            accLinkHistoryComment = accountData.AccLink.Comments;

                        if (accLinkHistoryComment != "")
                        { accLinkHistoryComment = Environment.NewLine + accLinkHistoryComment + " - " + DateTime.Now.ToString("dd/MM/yyyy"); }
                        if (accountData.AccLink.Oldcomment != "")
                        {
                            // The previous history follows the new entry with no separator, so the
                            // newest entry comes first.
                            accLinkHistoryComment = accLinkHistoryComment + accountData.AccLink.Oldcomment;
                        }

                    }

                }
                // The assignment also writes the "0" default back into accountData when AclinkId
                // is null.
                cmd.Parameters.Add("p_AclinkId", OracleDbType.Int32).Value = accountData.AccLink.AclinkId = accountData.AccLink.AclinkId == null ? "0" : accountData.AccLink.AclinkId;
                cmd.Parameters.Add("p_CustomerId", OracleDbType.Int32).Value = accountData.AccLink.CustomerId;
                cmd.Parameters.Add("p_OutputJson", OracleDbType.Clob).Value = accountData.AccLink.OutputJson;
                cmd.Parameters.Add("p_AccountLinkName", OracleDbType.Varchar2).Value = accountData.AccLink.AccLinkName ?? "";
                cmd.Parameters.Add("p_AccountStatus", OracleDbType.Int32).Value = Convert.ToInt32(accountData.AccLink.status);
                // When no history text was built, for example for other statuses or when nothing
                // new was typed, the stored old comment is sent instead of the request's Comments.
                cmd.Parameters.Add("p_Comments", OracleDbType.Varchar2).Value = accLinkHistoryComment == "" ? accountData.AccLink.Oldcomment : accLinkHistoryComment;
                // GetXmlPath rewrites ParentId and AcLinkRelationId on the AccLinkDetails items it
                // serializes.
                cmd.Parameters.Add("p_XMLData", OracleDbType.Clob).Value = this.GetXmlPath(accountData.AccLinkDetails);
                cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = Convert.ToInt32(accountData.AccLink.UserId);
                cmd.Parameters.Add("p_StructureId", OracleDbType.Int32).Value = accountData.AccLink.StructorId;
                cmd.Parameters.Add("p_PriorityNumber", OracleDbType.Int32).Value = accountData.AccLink.Priority;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AccountMasterApiController", "AccountLink", "Sp AddUpdateAccountLinkMaster Exe", "Step 3");

                DataSet Ds = ClsOracleDataBase.GetDataSet("AddUpdateAccountLinkMaster", cmd);
                // The procedure's cursor must return at least one row; its first row supplies both
                // the message and the saved id.
                message = Ds.Tables[0].Rows[0]["Message"].ToString();
                newId = Convert.ToInt32(Ds.Tables[0].Rows[0]["AcLinkId"]);

                // Reloading through GetAcccountMasterLink under the "A/C Link Create" module
                // returns fresh ids, refreshed balances and approval flags, rather than echoing
                // the request back.
                objaccountData = this.GetAcccountMasterLink(newId, Convert.ToInt32(accountData.AccLink.UserId), "A/C Link Create");
                objaccountData.msg = message;
                CommanCls.informationLog("AccountMasterApiController", "AddAccountLinkMaster", "Funtion End", "Step 4");
                return objaccountData;
            }
            catch (Exception ex)
            {
                // Logs the error, then rethrows with the original stack trace.
                CommanCls.logerrors("AccountLinkOrclBAL", "AddAccountLinkMaster", ex);
                throw;
            }
        }
        /// <summary>
        /// Saves through AddUpdateAccountLinkMasterForConfirmStructure. Unlike
        /// AddAccountLinkMaster, it does not default AclinkId, sends Comments as given (null
        /// becomes ""), sends no structure id, and passes the XML as Varchar2 rather than Clob.
        /// </summary>
        public AccoutnLinkClass AddAccountLinkMasterForConfirmStructure(AccoutnLinkClass accountData)
        {
            try
            {
                CommanCls.informationLog("AccountMasterApiController", "AddAccountLinkMasterForConfirmStructure", "Funtion Start", "Step 2");
                int newId = 0;
                string message = string.Empty;
                string moduleName = "";
                cmd = new OracleCommand();
                accountData.AccLink.UserId = decrypt.DecryptStringAES(accountData.AccLink.UserId);
                // The module name is kept so the same workflow module is used when the record is
                // reloaded.
                moduleName = accountData.AccLink.moduleName;
                cmd.Parameters.Add("p_AclinkId", OracleDbType.Int32).Value = accountData.AccLink.AclinkId;
                cmd.Parameters.Add("p_CustomerId", OracleDbType.Int32).Value = accountData.AccLink.CustomerId;
                cmd.Parameters.Add("p_OutputJson", OracleDbType.Clob).Value = accountData.AccLink.OutputJson;
                cmd.Parameters.Add("p_AccountLinkName", OracleDbType.Varchar2).Value = accountData.AccLink.AccLinkName ?? "";
                cmd.Parameters.Add("p_AccountStatus", OracleDbType.Int32).Value = Convert.ToInt32(accountData.AccLink.status);
                cmd.Parameters.Add("p_Comments", OracleDbType.Varchar2).Value = accountData.AccLink.Comments ?? "";
                cmd.Parameters.Add("p_XMLData", OracleDbType.Varchar2).Value = this.GetXmlPath(accountData.AccLinkDetails);
                cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = Convert.ToInt32(accountData.AccLink.UserId);
                cmd.Parameters.Add("p_PriorityNumber", OracleDbType.Int32).Value = accountData.AccLink.Priority;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AccountMasterApiController", "AddAccountLinkMasterForConfirmStructure", "SP AddUpdateAccountLinkMasterForConfirmStructure execute", "Step 3");
                DataSet Ds = ClsOracleDataBase.GetDataSet("AddUpdateAccountLinkMasterForConfirmStructure", cmd);
                newId = Convert.ToInt32(Ds.Tables[0].Rows[0]["AcLinkId"]);
                AccoutnLinkClass accData = new AccoutnLinkClass();
                accData = this.GetAcccountMasterLinkEdited(newId, Convert.ToInt32(accountData.AccLink.UserId), moduleName);
                // GetAcccountMasterLinkEdited is tried first; when it yields no relation rows, the
                // record is loaded through GetAcccountMasterLink under the same module.
                if (accData.AccLinkDetails.Count == 0)
                {
                    accData = this.GetAcccountMasterLink(newId, Convert.ToInt32(accountData.AccLink.UserId), moduleName);
                }
                CommanCls.informationLog("AccountMasterApiController", "AddAccountLinkMasterForConfirmStructure", " AddAccountLinkMasterForConfirmStructure Funtion End", "Step 4 End");
                return accData;
            }
            catch
            {
                throw;
            }

        }
        /// <summary>
        /// Serializes the relation list into a &lt;rows&gt; XML string. It changes each ParentId
        /// from a block reference into the parent's AccountId, and gives unsaved items new relation
        /// ids above the current maximum.
        /// </summary>
        public string GetXmlPath(List<AccountRelation> accList)
        {
            StringBuilder strXML = new StringBuilder();
            strXML.Append("<rows>");
            int maxId = GetMaxAcLinkRelationId();
            // Items are mutated in place, so the list must still hold block-based ParentIds when
            // this runs. Lookups go by BlockId, which is never changed, so items rewritten earlier
            // do not disturb later lookups.
            foreach (AccountRelation item in accList)
            {
                // First item whose BlockId equals this item's ParentId. Any ParentId other than -1
                // must match some BlockId, or resultM is null at the next step.
                AccountRelation resultM = accList.Where(x => x.BlockId == item.ParentId).Select(x => x).FirstOrDefault();

                if (item.ParentId != -1)
                {
                    // Example: parent {BlockId 1, AccountId 100} and child {BlockId 2, ParentId 1}
                    // give the child ParentId 100. A root keeps -1.
                    item.ParentId = resultM.AccountId;
                }
                // Zero marks an unsaved relation. Example: with a current maximum of 40, two new
                // items get 41 and 42 in list order.
                if (item.AcLinkRelationId == 0)
                {
                    maxId++;
                    item.AcLinkRelationId = maxId;
                }
                strXML.Append("<AccountLinkRelation> <AccountId>" + item.AccountId + "</AccountId><ParentId>" + item.ParentId + "</ParentId><BlockId>" + item.BlockId + "</BlockId><AcLinkRelationId>" + item.AcLinkRelationId + "</AcLinkRelationId></AccountLinkRelation>");
            }
            strXML.Append("</rows>");
            return strXML.ToString();
        }
        /// <summary>
        /// Loads one account link, meaning the header row from `cur` and the relation rows from
        /// `cur2`. It works out whether userId may approve at the current workflow stage, and
        /// replaces account balances with refreshed ones.
        /// </summary>
        public AccoutnLinkClass GetAcccountMasterLink(int AcLinkId, int userId, string workFlowModule)
        {
            try
            {
                CommanCls.informationLog("AccountMasterApiController", "GetAcccountMasterLink", "Funtion Start", "Step 2");
                AccoutnLinkClass objAccountlink = new AccoutnLinkClass();
                objAccountlink.AccLink = new AccountLinkMaster();
                objAccountlink.AccLinkDetails = new List<AccountRelation>();


                cmd = new OracleCommand();
                cmd.Parameters.Add("p_AclinkID", OracleDbType.Int32).Value = AcLinkId;
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = userId;
                cmd.Parameters.Add("p_workFlowModule", OracleDbType.NVarchar2).Value = workFlowModule;
                cmd.Parameters.Add("cur", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("cur2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AccountMasterApiController", "GetAcccountMasterLink", "Sp GetAccountMasterLink executed", "Step 3");
                DataSet Ds = ClsOracleDataBase.GetDataSet("GetAccountMasterLink", cmd);
                DataTable dtAccountslink = Ds.Tables[0];
                DataTable dtAccountsList = Ds.Tables[1];
                if (dtAccountslink.Rows.Count > 0)
                {
                    DataRow dr = dtAccountslink.Rows[0];
                    // Ids are encrypted for the response, matching the decryption the save methods
                    // perform on the way in.
                    objAccountlink.AccLink.AclinkId = dr["AclinkId"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["AclinkId"].ToString());
                    objAccountlink.AccLink.CustomerId = dr["CustomerId"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["CustomerId"].ToString());
                    objAccountlink.AccLink.CustomerName = dr["CustomerName"].ToString();
                    objAccountlink.AccLink.OutputJson = dr["OutputJson"].ToString();
                    objAccountlink.AccLink.AccLinkName = dr["Acclinkname"].ToString();
                    objAccountlink.AccLink.status = dr["AcclinkStatus"].ToString();
                    objAccountlink.AccLink.Comments = dr["AccLinkComments"].ToString();
                    // Comments and Oldcomment start equal, so a later AddAccountLinkMaster can cut
                    // the old text out of the edited text.
                    objAccountlink.AccLink.Oldcomment = dr["AccLinkComments"].ToString();
                    objAccountlink.AccLink.CreatedBy = dr["CreatedBy"].ToString();
                    objAccountlink.AccLink.CreatedDate = dr["CreatedDate"].ToString();
                    objAccountlink.AccLink.UpdatedBy = dr["UpdatedBy"].ToString();
                    objAccountlink.AccLink.UpdatedDate = dr["UpdatedDate"].ToString();
                    // These columns are converted directly, so an empty value throws; only
                    // SweepStatus maps empty to 0.
                    objAccountlink.AccLink.Priority = Convert.ToInt32(dr["PriorityNumber"].ToString());
                    objAccountlink.AccLink.CreatedById = Convert.ToInt32(dr["CreatedById"].ToString());
                    objAccountlink.AccLink.UpdatedById = Convert.ToInt32(dr["updatedById"].ToString());
                    objAccountlink.AccLink.SweepExecutionApproval = Convert.ToInt32(dr["SWEEPEXECUTIONAPPROVAL"].ToString());
                    objAccountlink.AccLink.NewAccLinkName = dr["newacclinkname"].ToString();
                    objAccountlink.AccLink.SweepApprovalRequestedBy = Convert.ToInt32(dr["SweepApprovalRequestedBy"].ToString());
                    objAccountlink.AccLink.sweepStatus = dr["SweepStatus"].ToString() == "" ? 0 : Convert.ToInt32(dr["SweepStatus"]);
                    // Every "-1" substring is replaced with the creator's id. The text is
                    // pipe-separated: [0] is a comma list of "code:userId:stage" entries, [1] is
                    // the stage name, [2] is the stage number, and [3] is a flag that must be 1.
                    string userActionRole = dr["actionuserids"].ToString().Replace("-1", dr["CreatedById"].ToString());
                    if (userActionRole != "")
                    {
                        List<string> actionuserids = userActionRole.Split('|')[0].Split(',').ToList().Where(o => o != "").ToList();

                        objAccountlink.AccLink.stageWorkFlowName = userActionRole.Split('|')[1];     // current stage name
                        objAccountlink.AccLink.workflowStageNumber = Convert.ToInt32(userActionRole.Split('|')[2]);      // current stage number

                        int MBCreatedId = Convert.ToInt32(userActionRole.Split('|')[3]);
                        // User ids from "A" entries whose stage is lower than the current stage.
                        List<Int32> Approved = actionuserids.Where(o => Convert.ToInt32(o.Split(':')[2]) < objAccountlink.AccLink.workflowStageNumber && o.Split(':')[0] == "A").Select(o => Convert.ToInt32(o.Split(':')[1])).ToList();
                        // The conditional binds loosest, so the result is 1 only if the user is
                        // not in Approved, the first entry is not an "R" entry containing
                        // ":userId:", and the flag is 1. Example: "A:5:1,A:7:2|L2|2|1" gives user
                        // 5 the value 0 (in Approved) and user 9 the value 1.
                        objAccountlink.AccLink.canApproveRecord = Approved.Contains(Convert.ToInt32(userId)) || (actionuserids[0].Contains("R:") && actionuserids[0].Contains(":" + Convert.ToInt32(userId).ToString() + ":")) || MBCreatedId != 1 ? 0 : 1;

                    }
                    else
                    {
                        // With no workflow data, nobody can approve and the record is marked as
                        // newly inserted.
                        objAccountlink.AccLink.workflowStageNumber = 0;
                        objAccountlink.AccLink.canApproveRecord = 0;
                        objAccountlink.AccLink.lastActionBy = "Inserted by ";
                        objAccountlink.AccLink.canUserCreate = "true";
                    }
                }
                if (dtAccountsList.Rows.Count > 0)
                {
                    objAccountlink.AccLinkDetails = (from dr in dtAccountsList.Rows.Cast<DataRow>()
                                                     select new AccountRelation
                                                     {
                                                         // An empty Limit falls back to 50000000 and an empty
                                                         // Utilized falls back to 0; the other numeric
                                                         // columns must hold values.
                                                         AcLinkRelationId = Convert.ToInt32(dr["AcLinkRelationId"].ToString()),
                                                         AclinkId = Convert.ToInt32(dr["AcLinkId"].ToString()),
                                                         AccountId = Convert.ToInt32(dr["AccountId"].ToString()),
                                                         ParentId = Convert.ToInt32(dr["ParentId"].ToString()),
                                                         AccountNumber = dr["AccountNumber"].ToString(),
                                                         CurrentBalance = Convert.ToDouble(dr["CurrentBalance"].ToString()),
                                                         LimitAmt = dr["Limit"].ToString() != "" ? Convert.ToDouble(dr["Limit"].ToString()) : Convert.ToDouble(50000000),
                                                         UtilizedAmt = dr["Utilized"].ToString() != "" ? Convert.ToDouble(dr["Utilized"]) : 0,
                                                         Accountstatus = Convert.ToInt32(dr["accountstatus"].ToString()),
                                                         IsNotionalPoolAccount = Convert.ToBoolean(Convert.ToInt32(dr["ISNOTIONALPOOLACCOUNT"].ToString())),
                                                         ACCOUNTNAME = dr["ACCOUNTNAME"].ToString(),
                                                         BANKNAME = dr["BANKNAME"].ToString()
                                                     }).ToList();
                    // Account numbers here are plain, not encrypted, so they go straight to the
                    // balance refresh. Duplicates are dropped, and the call is skipped when every
                    // account is a notional pool account.
                    List<string> accountNumberList = objAccountlink.AccLinkDetails.Where(x => x.IsNotionalPoolAccount == false).Select(i => i.AccountNumber).Distinct().ToList();
                    List<AccountBalanceDetails> bsList = accountNumberList.Count > 0 ? CommanCls.checkUpdateBalance(accountNumberList, true) : new List<AccountBalanceDetails>();
                    // Notional pool accounts are added with their stored balance so the loop below
                    // handles every account the same way.
                    foreach (AccountRelation acc in objAccountlink.AccLinkDetails.Where(x => x.IsNotionalPoolAccount == true))
                    {
                        AccountBalanceDetails obj = new AccountBalanceDetails();
                        obj.FORACID = acc.AccountNumber;
                        obj.clrBalAmt = acc.CurrentBalance;
                        bsList.Add(obj);
                    }
                    // Every relation row that shares an account number gets that balance; rows
                    // whose number is absent from bsList keep the balance from the query.
                    foreach (AccountBalanceDetails item in bsList)
                    {
                        IEnumerable<AccountRelation> accountRelation = objAccountlink.AccLinkDetails.Where(x => x.AccountNumber == item.FORACID);

                        foreach (AccountRelation acc in accountRelation)
                        {
                            acc.CurrentBalance = item.clrBalAmt;
                        }
                    }
                }
                CommanCls.informationLog("AccountMasterApiController", "GetAcccountMasterLink", "Funtion End ", "Step 4 End");
                return objAccountlink;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }
    }
}
