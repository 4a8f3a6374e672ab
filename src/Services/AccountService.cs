/*
 * Maps account, account-link, sweep-property and lookup data between model objects and stored
 * procedures. Each method that uses the cmd field first assigns a new SqlCommand to it, adds named
 * parameters and passes it by procedure name to clsDatabase. It then turns the returned DataTable
 * or DataSet rows into models, or reads output parameters back off that same command. The sweep
 * helpers work inside a connection and transaction supplied by their caller.
 * ReverseSweepOnAccounts opens one, chains UpdateSweepMaster, UpdateSweepTracking,
 * UpdateSweepTrackingMessage and ReverseSweep inside it, and then commits or rolls back everything
 * as one unit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using LMSBankApi.DAL;
using LMSBankApi.Models;

namespace LMSBankApi.Services
{
    public class AccountService
    {
        /// <summary>
        /// Shared by every method except TestTransaction and replaced at the start of each, so
        /// parameters never carry over between calls. Output values must be read before another
        /// method on the same instance replaces it, and GetAcccountMasterLink, called from the
        /// link-save methods, is one that does.
        /// </summary>
        SqlCommand cmd;
        
        //method to fetch account List
        public List<Account> GetAcccountList(int UserId,int editAccountId)
        {
            // Sends both ids to GetAccountMaster, with editAccountId going in as @accountId. The
            // result is never null: it is an empty list when no rows come back.
            try
            {
                DataTable data = new DataTable();

                List<Account> accountList = new List<Account>();

                cmd = new SqlCommand();

                // Despite the variable name, the mapping below calls EncryptStringAES on AccountId
                // and CustomerId before they reach the caller. An empty column stays an empty
                // string instead of being passed through.
                clsEncr decrypt = new clsEncr();

                cmd.Parameters.AddWithValue("@UserId", UserId);
                cmd.Parameters.AddWithValue("@accountId", editAccountId);

                data = clsDatabase.GetDataTable("GetAccountMaster", cmd, "AccountMaster");

                if (data.Rows.Count > 0)
                {
                    // UserType is read from the first row only, and it decides the mapping for
                    // every row. The "1" branch differs from the other only in also filling
                    // filterStatus.
                    if (data.Rows[0]["UserType"].ToString() == "1")
                    {
                        // Nullable columns are guarded by comparing ToString() with "", which is
                        // what a DBNull cell yields. For example, a DBNull BranchId becomes "" and
                        // then 0, and a DBNull IsAccountTypeDisable becomes Convert.ToBoolean(0) =
                        // false, while a stored bit value is converted as it is.
                        accountList = data.Rows.Cast<DataRow>().Select(dr => new Account
                        {
                            AccountId = (dr["AccountId"].ToString() == "") ? "" : decrypt.EncryptStringAES(dr["AccountId"].ToString()),
                            ContactPerson = dr["ContactPerson"].ToString(),
                            MobileNumber = dr["MobileNumber"].ToString(),
                            EmailId = dr["EmailId"].ToString(),
                            AccountName = dr["AccountName"].ToString(),
                            AccountNumber = dr["AccountNumber"].ToString(),
                            AccountType = dr["AccountType"].ToString(),
                            CustomerId = (dr["CustomerId"].ToString() == "")? "": decrypt.EncryptStringAES(dr["CustomerId"].ToString()),
                            branchId = Convert.ToInt32((dr["BranchId"].ToString() == "") ? 0 : dr["BranchId"]),
                            BranchName = Convert.ToString(dr["BranchName"]),
                            CustomerName = Convert.ToString(dr["CustomerName"]),
                            AccountStatus = dr["AccountStatus"].ToString(),
                            CurrencyCode = dr["CurrencyCode"].ToString(),
                            BaseCurrency = dr["BaseCurrency"].ToString(),
                            ForeignCurrency = dr["ForeignCurrency"].ToString(),
                            CurrentBalance = dr["CurrentBalance"].ToString(),
                            AccountDiscription = dr["AccountDiscription"].ToString(),
                            BranchCode = dr["BranchCode"].ToString(),
                            CorporationCode = dr["CorporationCode"].ToString(),
                            reviewStatus = Convert.ToInt32((dr["ReviewStatus"].ToString() == "") ? 0 : dr["ReviewStatus"]),
                            IsAccountTypeDisable = Convert.ToBoolean((dr["IsAccountTypeDisable"].ToString() == "") ? 0 : dr["IsAccountTypeDisable"]),
                            filterStatus = Convert.ToInt32((dr["filterStatus"].ToString() == "") ? 0 : dr["filterStatus"]),
                            filterNewStatus = dr["filterNewStatus"].ToString(),
                            CreatedBy = Convert.ToInt32((dr["CreatedBy"].ToString() == "") ? 0 : dr["CreatedBy"]),
                            RequestType = dr["RequestType"].ToString()

                        }).ToList();
                    }

                    else
                    {
                        // Same mapping with filterStatus left out, so for any UserType other than
                        // "1" that property keeps its default.
                        accountList = data.Rows.Cast<DataRow>().Select(dr => new Account
                        {
                            AccountId = (dr["AccountId"].ToString() == "") ? "" : decrypt.EncryptStringAES(dr["AccountId"].ToString()),
                            ContactPerson = dr["ContactPerson"].ToString(),
                            MobileNumber = dr["MobileNumber"].ToString(),
                            EmailId = dr["EmailId"].ToString(),
                            AccountName = dr["AccountName"].ToString(),
                            AccountNumber = dr["AccountNumber"].ToString(),
                            AccountType = dr["AccountType"].ToString(),
                            CustomerName = Convert.ToString(dr["CustomerName"]),
                            CustomerId = (dr["CustomerId"].ToString() == "")? "": decrypt.EncryptStringAES(dr["CustomerId"].ToString()),
                            branchId = Convert.ToInt32((dr["BranchId"].ToString() == "") ? 0 : dr["BranchId"]),
                            BranchName = Convert.ToString(dr["BranchName"]),
                            AccountStatus = dr["AccountStatus"].ToString(),
                            CurrencyCode = dr["CurrencyCode"].ToString(),
                            BaseCurrency = dr["BaseCurrency"].ToString(),
                            ForeignCurrency = dr["ForeignCurrency"].ToString(),
                            CurrentBalance = dr["CurrentBalance"].ToString(),
                            AccountDiscription = dr["AccountDiscription"].ToString(),
                            CorporationCode = dr["CorporationCode"].ToString(),
                            BranchCode = dr["BranchCode"].ToString(),
                            reviewStatus = Convert.ToInt32((dr["ReviewStatus"].ToString() == "") ? 0 : dr["ReviewStatus"]),
                            IsAccountTypeDisable = Convert.ToBoolean((dr["IsAccountTypeDisable"].ToString() == "") ? 0 : dr["IsAccountTypeDisable"]),
                            filterNewStatus = dr["filterNewStatus"].ToString(),
                            CreatedBy = Convert.ToInt32((dr["CreatedBy"].ToString() == "") ? 0 : dr["CreatedBy"]),
                            RequestType = dr["RequestType"].ToString()
                        }).ToList();
                    }
                }
                return accountList;
            }
            catch
            {
                throw;
            }
        }

        //method to fetch account List against ID
        public Account GetAcccountListById(int id)
        {
            // Unlike GetAcccountList, ids are copied raw with no EncryptStringAES step, and only
            // the columns returned by the by-id procedure are filled.
            try
            {
                // The informationLog calls label each stage of this method as Step 2, 3 and 4
                // under the AccountMasterApiController name.
                CommanCls.informationLog("AccountMasterApiController", "GetAcccountListById", "Funtion Start","Step 2");
                DataTable data = new DataTable();

                // Returned as it is when no row matches, so callers receive an Account with
                // default fields rather than null.
                Account account = new Account();

                cmd = new SqlCommand();

                cmd.Parameters.AddWithValue("@AccountId", id);
                CommanCls.informationLog("AccountMasterApiController", "GetAcccountListById", "SP GetAccountMasterById Exe","Step 3");
                data = clsDatabase.GetDataTable("GetAccountMasterById", cmd, "");

                if (data.Rows.Count > 0)
                {

                    // Each row overwrites the same object, so when several rows come back the last
                    // one wins.
                    foreach (DataRow dr in data.Rows)
                    {
                        account.AccountId = dr["AccountId"].ToString();
                        account.AccountName = dr["AccountName"].ToString();
                        account.AccountStatus = dr["AccountStatus"].ToString();
                        account.AccountType = dr["AccountType"].ToString();
                        account.AccountNumber = dr["AccountNumber"].ToString();
                        account.AccountDiscription = dr["AccountDiscription"].ToString();
                        account.BranchCode = dr["BranchCode"].ToString();
                        account.BranchName = dr["BranchName"].ToString();
                        account.BICCode = dr["BICCode"].ToString();
                        account.IFSCCode = dr["IFSCCode"].ToString();
                        account.MICPCode = dr["MICPCode"].ToString();
                        account.CurrencyCode = dr["CurrencyCode"].ToString();
                        account.BaseCurrency = dr["BaseCurrency"].ToString();
                        account.ForeignCurrency = dr["ForeignCurrency"].ToString();
                        account.CurrentBalance = dr["CurrentBalance"].ToString();
                        account.CorporationCode = dr["CorporationCode"].ToString();
                        // ReviewStatus must be non-null here. There is no empty-string fallback as
                        // in GetAcccountList, so a DBNull cell makes Convert.ToInt32 throw
                        // InvalidCastException, which the catch passes on.
                        account.reviewStatus = Convert.ToInt32(dr["ReviewStatus"]);
                    }

                }

                CommanCls.informationLog("AccountMasterApiController", "GetAcccountListById", "Funtion End", "Step 4 End");

                return account;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reads only the first row of the first result set from GetEditedAccountMasterById, and
        /// with no rows the returned Account keeps its defaults. ReviewStatus and BranchId are
        /// converted with no null guard, so those columns must hold values. AccountId and
        /// CustomerId are copied raw, without EncryptStringAES.
        /// </summary>
        public Account GetEditedAccountInfoByAccountId(int accountId)
        {
            try
            {
                Account account = new Account();
                cmd = new SqlCommand();
                clsEncr decrypt = new clsEncr();
                cmd.Parameters.AddWithValue("@AccountId", accountId);
                DataSet ds = clsDatabase.GetDataSet("GetEditedAccountMasterById", cmd);
                // Indexing Tables[0] assumes the procedure returns at least one result set, even
                // an empty one.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];

                    account.AccountId = dt.Rows[0]["AccountId"].ToString();
                    account.AccountNumber = dt.Rows[0]["AccountNumber"].ToString();
                    account.AccountStatus = dt.Rows[0]["AccountStatus"].ToString();
                    account.AccountName = dt.Rows[0]["AccountName"].ToString();
                    account.AccountType = dt.Rows[0]["AccountType"].ToString();
                    account.AccountDiscription = dt.Rows[0]["AccountDiscription"].ToString();
                    account.CurrencyCode = dt.Rows[0]["CurrencyCode"].ToString();
                    account.BaseCurrency = dt.Rows[0]["BaseCurrency"].ToString();
                    account.ForeignCurrency = dt.Rows[0]["ForeignCurrency"].ToString();
                    account.CurrentBalance = dt.Rows[0]["CurrentBalance"].ToString();
                    account.MobileNumber = dt.Rows[0]["MobileNumber"].ToString();
                    account.EmailId = dt.Rows[0]["EmailId"].ToString();
                    account.ContactPerson = dt.Rows[0]["ContactPerson"].ToString();
                    account.reviewStatus = Convert.ToInt32(dt.Rows[0]["ReviewStatus"]);
                    account.CustomerName = dt.Rows[0]["CustomerName"].ToString();
                    account.BranchName = dt.Rows[0]["BranchName"].ToString();
                    account.reviewStatus = Convert.ToInt32(dt.Rows[0]["ReviewStatus"]);
                    account.CustomerId = dt.Rows[0]["CustomerId"].ToString();
                    account.branchId = Convert.ToInt32(dt.Rows[0]["BranchId"]);
                    
                }
                return account;
            }
            catch (Exception)
            {
                throw;
            }
        }

        //method to add or edit account
        public Account AddEditAccount(Account account)
        {
            // Sends the account to AddUpdateAccountMaster and returns the same instance, with msg
            // and AccountId overwritten from the procedure's output parameters.
            try
            {
                string msg = string.Empty;
                cmd = new SqlCommand();

                cmd.Parameters.AddWithValue("@AccountId", account.AccountId);
                cmd.Parameters.AddWithValue("@ContactPerson", account.ContactPerson);
                cmd.Parameters.AddWithValue("@MobileNumber", account.MobileNumber);
                cmd.Parameters.AddWithValue("@EmailId", account.EmailId);
                cmd.Parameters.AddWithValue("@AccountName", account.AccountName);
                cmd.Parameters.AddWithValue("@AccountNumber", account.AccountNumber);
                cmd.Parameters.AddWithValue("@AccountType", account.AccountType);
                // CustomerName and BranchName must carry numeric ids at this point. They are
                // parsed with Convert.ToInt32 and sent as @CustomerId and @BranchId. A non-numeric
                // value throws FormatException before the procedure runs, and a null one goes in
                // as 0.
                cmd.Parameters.AddWithValue("@CustomerId", Convert.ToInt32(account.CustomerName));
                cmd.Parameters.AddWithValue("@BranchId", Convert.ToInt32(account.BranchName));
                cmd.Parameters.AddWithValue("@AccountStatus", account.AccountStatus);
                cmd.Parameters.AddWithValue("@CurrencyCode", account.CurrencyCode);
                cmd.Parameters.AddWithValue("@BaseCurrency", account.BaseCurrency);
                cmd.Parameters.AddWithValue("@ForeignCurrency", account.ForeignCurrency);
                // An empty balance is sent as zero: "" becomes "0" and then 0m. A value such as
                // "1500.50" is parsed to 1500.50m using the current culture's number format.
                cmd.Parameters.AddWithValue("@CurrentBalance", Convert.ToDecimal((account.CurrentBalance == "")?"0": account.CurrentBalance));
                cmd.Parameters.AddWithValue("@AccountDiscription", account.AccountDiscription);
                cmd.Parameters.AddWithValue("@reviewStatus", account.reviewStatus);
                cmd.Parameters.AddWithValue("@userId", account.userId);
                // The output parameters have to be declared before the call so that the procedure
                // can write to them. @Message holds up to 100 characters.
                cmd.Parameters.Add("@Message", SqlDbType.VarChar, 100);
                cmd.Parameters["@Message"].Direction = ParameterDirection.Output;
                cmd.Parameters.Add("@CurrentAccountId", SqlDbType.Int, 100);
                cmd.Parameters["@CurrentAccountId"].Direction = ParameterDirection.Output;

                // The returned DataSet is ignored. Only the output parameters matter here, and
                // they are read from this same command object after the call.
                clsDatabase.GetDataSet("AddUpdateAccountMaster", cmd);
                account.msg = Convert.ToString(cmd.Parameters["@Message"].Value);
                // AccountId is replaced with the id the procedure reports for the saved row.
                // Convert.ToString turns a DBNull output into an empty string rather than
                // throwing.
                account.AccountId = Convert.ToString(cmd.Parameters["@CurrentAccountId"].Value);
                return account;
            }
            catch
            {
                throw;
            }

        }

        //method to delete account 
        public string DeleteAccountListById(int id, string status, int userId)
        {
            // @accountStatus is always sent as 1. The return value is the procedure's @Message
            // output, or an empty string if the output comes back as DBNull.
            try
            {
                int finalStatus = 1;
                string msg = string.Empty;
                cmd = new SqlCommand();

                cmd.Parameters.AddWithValue("@AccountId", id);
                cmd.Parameters.AddWithValue("@userId", userId);
                cmd.Parameters.AddWithValue("@accountStatus", finalStatus);
                cmd.Parameters.Add("@Message", SqlDbType.VarChar, 100);
                cmd.Parameters["@Message"].Direction = ParameterDirection.Output;

                clsDatabase.GetDataSet("DeleteAccountById", cmd);
                msg = Convert.ToString(cmd.Parameters["@Message"].Value);
                return msg;
            }
            catch
            {
                throw;
            }
        }

        public AccoutnLinkClass AddAccountLinkMaster(AccoutnLinkClass accountData)
        {
            try
            {
                int AcLinkId = 0;
                string msg = string.Empty;
                cmd = new SqlCommand();

                cmd.Parameters.AddWithValue("@AclinkId", accountData.AccLink.AclinkId);
                cmd.Parameters.AddWithValue("@CustomerId", accountData.AccLink.CustomerId);
                cmd.Parameters.AddWithValue("@OutputJson", accountData.AccLink.OutputJson);
                cmd.Parameters.AddWithValue("@AccountLinkName", accountData.AccLink.AccLinkName ?? "");
                cmd.Parameters.AddWithValue("@AccountStatus", Convert.ToInt32(accountData.AccLink.status));
                cmd.Parameters.AddWithValue("@Comments", accountData.AccLink.Comments ?? "");
                cmd.Parameters.AddWithValue("@XMLData", GetXmlPath(accountData.AccLinkDetails));
                cmd.Parameters.AddWithValue("@UserId", accountData.AccLink.UserId);
                cmd.Parameters.Add("@Message", SqlDbType.VarChar, 100);
                cmd.Parameters["@Message"].Direction = ParameterDirection.Output;
                cmd.Parameters.AddWithValue("@AccountLinkID", SqlDbType.Int);
                cmd.Parameters["@AccountLinkID"].Direction = ParameterDirection.Output;
                clsDatabase.GetDataSet("AddUpdateAccountLinkMaster", cmd);
                // Both outputs are read before the reload, because GetAcccountMasterLink assigns a
                // new command to the shared cmd field.
                msg = Convert.ToString(cmd.Parameters["@Message"].Value);
                AcLinkId = Convert.ToInt32(cmd.Parameters["@AccountLinkID"].Value);

                AccoutnLinkClass acclink = new AccoutnLinkClass();

                // The object built just above is replaced by the reloaded link, so the caller sees
                // what the database holds after the save, not what was sent in.
                acclink = GetAcccountMasterLink(AcLinkId);

                acclink.msg = msg;


                return acclink;
            }
            catch
            {
                throw;
            }
        }

        public AccoutnLinkClass AddAccountLinkMasterForConfirmStructure(AccoutnLinkClass accountData)
        {
            try
            {
                int AcLinkId = 0;
                cmd = new SqlCommand();

                cmd.Parameters.AddWithValue("@AclinkId", accountData.AccLink.AclinkId);
                cmd.Parameters.AddWithValue("@CustomerId", accountData.AccLink.CustomerId);
                cmd.Parameters.AddWithValue("@OutputJson", accountData.AccLink.OutputJson);
                cmd.Parameters.AddWithValue("@AccountLinkName", accountData.AccLink.AccLinkName ?? "");
                cmd.Parameters.AddWithValue("@AccountStatus", Convert.ToInt32(accountData.AccLink.status));
                cmd.Parameters.AddWithValue("@Comments", accountData.AccLink.Comments ?? "");
                cmd.Parameters.AddWithValue("@UserId", accountData.AccLink.UserId);
                cmd.Parameters.AddWithValue("@XMLData", GetXmlPath(accountData.AccLinkDetails));
                cmd.Parameters.AddWithValue("@AccountLinkID", SqlDbType.Int);
                cmd.Parameters["@AccountLinkID"].Direction = ParameterDirection.Output;
                clsDatabase.GetDataSet("AddUpdateAccountLinkMasterForConfirmStructure", cmd);
                AcLinkId = Convert.ToInt32(cmd.Parameters["@AccountLinkID"].Value);

                AccoutnLinkClass acclink = new AccoutnLinkClass();

                acclink = GetAcccountMasterLink(AcLinkId);


                return acclink;
            }
            catch
            {
                throw;
            }
        }

        public string GetXmlPath(List<AccountRelation> accList)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("<rows>");
            foreach (AccountRelation AccroutItem in accList)
            {
                sb.Append("<AccountLinkRelation> <AccountId>" + AccroutItem.AccountId.ToString() + "</AccountId><ParentId>" + AccroutItem.ParentId.ToString() + "</ParentId><BlockId>" + AccroutItem.BlockId.ToString() + "</BlockId><AcLinkRelationId>" + AccroutItem.AcLinkRelationId.ToString() + "</AcLinkRelationId></AccountLinkRelation>");
            }
            sb.Append("</rows>");
            return sb.ToString();
        }

        //method to fetch account link against ID
        public AccoutnLinkClass GetAcccountMasterLink(int AcLinkId)
        {
            // Expects GetAccountMasterLink to return two result sets: the link header first and
            // its relation rows second. Indexing Tables[1] throws if the second set is missing.
            try
            {
                DataSet data = new DataSet();

                // AccLink and AccLinkDetails are created up front, so a caller gets non-null
                // members even when the id matches nothing.
                AccoutnLinkClass accountlink = new AccoutnLinkClass();
                accountlink.AccLink = new AccountLinkMaster();
                accountlink.AccLinkDetails = new List<AccountRelation>();

                cmd = new SqlCommand();

                cmd.Parameters.AddWithValue("@AclinkID", AcLinkId);
                data = clsDatabase.GetDataSet("GetAccountMasterLink", cmd);

                DataTable dt1 = data.Tables[0];
                DataTable dt2 = data.Tables[1];

                if (dt1.Rows.Count > 0)
                {
                    // Only the first header row is used. Every header field is kept as text
                    // through ToString, so DBNull cells become empty strings here.
                    DataRow dr = dt1.Rows[0];
                    accountlink.AccLink.AclinkId = dr["AclinkId"].ToString();
                    accountlink.AccLink.CustomerId = dr["CustomerId"].ToString();
                    accountlink.AccLink.OutputJson = dr["OutputJson"].ToString();
                    accountlink.AccLink.AccLinkName = dr["Acclinkname"].ToString();
                    accountlink.AccLink.status = dr["AcclinkStatus"].ToString();
                    accountlink.AccLink.Comments = dr["AccLinkComments"].ToString();
                    accountlink.AccLink.CreatedBy = dr["CreatedBy"].ToString();
                    accountlink.AccLink.CreatedDate = dr["CreatedDate"].ToString();
                    accountlink.AccLink.UpdatedBy = dr["UpdatedBy"].ToString();
                    accountlink.AccLink.UpdatedDate = dr["UpdatedDate"].ToString();
                }
                if (dt2.Rows.Count > 0)
                {
                    // The numeric detail columns go through ToString and then Convert, so they
                    // must be non-null: a DBNull cell becomes "" and Convert.ToInt32("") throws
                    // FormatException.
                    accountlink.AccLinkDetails = dt2.Rows.Cast<DataRow>().Select(dr => new AccountRelation
                    {
                        AcLinkRelationId = Convert.ToInt32(dr["AcLinkRelationId"].ToString()),
                        AclinkId = Convert.ToInt32(dr["AcLinkId"].ToString()),
                        AccountId = Convert.ToInt32(dr["AccountId"].ToString()),
                        ParentId = Convert.ToInt32(dr["ParentId"].ToString()),
                        AccountNumber = dr["AccountNumber"].ToString(),
                        CurrentBalance = Convert.ToDouble(dr["CurrentBalance"].ToString())
                    }).ToList();
                }
                return accountlink;
            }
            catch (Exception EXP)
            {
                throw EXP;
            }
        }

        public string AddAccountProperties(AccountProperties accountProperties)
        {
            try
            {
                string msg = string.Empty;
                cmd = new SqlCommand();

                cmd.Parameters.AddWithValue("@AcPropertyId", accountProperties.AcPropertyId);
                cmd.Parameters.AddWithValue("@AcLinkRelationId", accountProperties.AcLinkRelationId);
                cmd.Parameters.AddWithValue("@AccountType", accountProperties.AccountType ?? "");
                cmd.Parameters.AddWithValue("@FixedSweepAmount", accountProperties.FixedSweepAmount);
                cmd.Parameters.AddWithValue("@TargetBalanceAmount", accountProperties.TargetBalanceAmount);
                cmd.Parameters.AddWithValue("@SweepMethod", accountProperties.SweepMethod);
                cmd.Parameters.AddWithValue("@Frequency", accountProperties.Frequency);
                cmd.Parameters.AddWithValue("@FrequencyDay", accountProperties.FrequencyDay);
                cmd.Parameters.AddWithValue("@FrequencyTime", accountProperties.FrequencyTime);
                cmd.Parameters.AddWithValue("@SweepPriority", accountProperties.SweepPriority);
                cmd.Parameters.AddWithValue("@SweepDirection", accountProperties.SweepDirection);
                cmd.Parameters.AddWithValue("@ReverseSweep", accountProperties.ReverseSweep);
                cmd.Parameters.AddWithValue("@ReverseSweepFrequency", accountProperties.ReverseSweepFrequency);
                cmd.Parameters.AddWithValue("@ReverseFrequencyDay", accountProperties.ReverseFrequencyDay);
                cmd.Parameters.AddWithValue("@TriggerPoint", accountProperties.TriggerPoint);
                cmd.Parameters.AddWithValue("@TransferLimitPercentage", accountProperties.TransferLimitPercentage);
                cmd.Parameters.AddWithValue("@TransferLimitValue", accountProperties.TransferLimitValue);
                cmd.Parameters.AddWithValue("@MaximumAmtDeficit", accountProperties.MaximumAmtDeficit);
                cmd.Parameters.AddWithValue("@MaximumTransferFromParent", accountProperties.MaximumTransferFromParent);
                cmd.Parameters.AddWithValue("@MinimumTransferFromParent", accountProperties.MinimumTransferFromParent);
                cmd.Parameters.AddWithValue("@AboveSurplusFromChild", accountProperties.AboveSurplusFromChild);
                cmd.Parameters.AddWithValue("@SweepStatus", accountProperties.SweepStatus);
                cmd.Parameters.Add("@Message", SqlDbType.VarChar, 100);
                cmd.Parameters["@Message"].Direction = ParameterDirection.Output;

                clsDatabase.GetDataSet("AddUpdateAccountProperties", cmd);
                msg = Convert.ToString(cmd.Parameters["@Message"].Value);

                return msg;
            }
            catch
            {
                throw;
            }
        }

        //method to fetch account properties against ID
        public AccountProperties GetAccountProperties(int id)
        {
            // Looks up by @AccountId. With no rows the default AccountProperties is returned, and
            // with several rows each one overwrites the one before.
            try
            {
                DataTable data = new DataTable();

                AccountProperties accountProperties = new AccountProperties();

                cmd = new SqlCommand();

                cmd.Parameters.AddWithValue("@AccountId", id);

                data = clsDatabase.GetDataTable("GetAccountProperties", cmd, "");

                if (data.Rows.Count > 0)
                {

                    foreach (DataRow dr in data.Rows)
                    {
                        accountProperties.AcPropertyId = Convert.ToInt32(dr["AcPropertyId"].ToString());
                        accountProperties.AcLinkRelationId = Convert.ToInt32(dr["AcLinkRelationId"].ToString());
                        accountProperties.AccountType = dr["AccountType"].ToString();
                        accountProperties.SweepMethod = dr["SweepMethod"].ToString();
                        accountProperties.FixedSweepAmount = Convert.ToInt32(dr["FixedSweepAmount"].ToString());
                        accountProperties.TargetBalanceAmount = Convert.ToDouble(dr["TargetBalanceAmount"].ToString());
                        accountProperties.Frequency = dr["Frequency"].ToString();
                        accountProperties.FrequencyDay = dr["FrequencyDay"].ToString();
                        accountProperties.FrequencyTime = dr["FrequencyTime"].ToString();
                        accountProperties.SweepPriority = Convert.ToInt32(dr["SweepPriority"].ToString());
                        accountProperties.SweepDirection = dr["SweepDirection"].ToString();
                        accountProperties.ReverseSweep = Convert.ToBoolean(dr["ReverseSweep"].ToString());
                        accountProperties.ReverseSweepFrequency = dr["ReverseSweepFrequency"].ToString();
                        accountProperties.ReverseFrequencyDay = dr["ReverseFrequencyDay"].ToString();
                        accountProperties.TriggerPoint = dr["TriggerPoint"].ToString();
                        accountProperties.TransferLimitPercentage = Convert.ToInt32(dr["TransferLimitPercentage"].ToString());
                        accountProperties.TransferLimitValue = Convert.ToInt32(dr["TransferLimitValue"].ToString());
                        accountProperties.MaximumAmtDeficit = Convert.ToInt32(dr["MaximumAmtDeficit"].ToString());
                        accountProperties.MaximumTransferFromParent = Convert.ToInt32(dr["MaximumTransferFromParent"].ToString());
                        accountProperties.MinimumTransferFromParent = Convert.ToInt32(dr["MinimumTransferFromParent"].ToString());
                        accountProperties.AboveSurplusFromChild = Convert.ToInt32(dr["AboveSurplusFromChild"].ToString());
                        accountProperties.SweepStatus = Convert.ToBoolean(dr["SweepStatus"].ToString());
                    }
                }

                return accountProperties;
            }
            catch
            {
                throw;
            }
        }
        //method to fetch account properties against customer ID
        public List<AccountProperties> GetAllAccountProperties(int customerId)
        {
            // The list starts empty and is replaced only when rows exist, so a customer with no
            // properties gets an empty list rather than null.
            DataTable data = new DataTable();
            List<AccountProperties> accountProperties = new List<AccountProperties>();
            try
            {

                cmd = new SqlCommand();

                cmd.Parameters.AddWithValue("@CustomerId", customerId);

                data = clsDatabase.GetDataTable("GetAllAccountProperties", cmd, "AccountProperties");

                if (data.Rows.Count > 0)
                {
                    // Applies the same column rules as GetAccountProperties, once per row, giving
                    // one AccountProperties object per row.
                    accountProperties = data.Rows.Cast<DataRow>().Select(dr => new AccountProperties
                    {
                        AcPropertyId = Convert.ToInt32(dr["AcPropertyId"].ToString()),
                        AcLinkRelationId = Convert.ToInt32(dr["AcLinkRelationId"].ToString()),
                        AccountType = dr["AccountType"].ToString(),
                        SweepMethod = dr["SweepMethod"].ToString(),
                        FixedSweepAmount = Convert.ToInt32(dr["FixedSweepAmount"].ToString()),
                        TargetBalanceAmount = Convert.ToDouble(dr["TargetBalanceAmount"].ToString()),
                        Frequency = dr["Frequency"].ToString(),
                        FrequencyDay = dr["FrequencyDay"].ToString(),
                        FrequencyTime = dr["FrequencyTime"].ToString(),
                        SweepPriority = Convert.ToInt32(dr["SweepPriority"].ToString()),
                        SweepDirection = dr["SweepDirection"].ToString(),
                        ReverseSweep = Convert.ToBoolean(dr["ReverseSweep"].ToString()),
                        ReverseSweepFrequency = dr["ReverseSweepFrequency"].ToString(),
                        ReverseFrequencyDay = dr["ReverseFrequencyDay"].ToString(),
                        TriggerPoint = dr["TriggerPoint"].ToString(),
                        TransferLimitPercentage = Convert.ToInt32(dr["TransferLimitPercentage"].ToString()),
                        TransferLimitValue = Convert.ToInt32(dr["TransferLimitValue"].ToString()),
                        MaximumAmtDeficit = Convert.ToInt32(dr["MaximumAmtDeficit"].ToString()),
                        MaximumTransferFromParent = Convert.ToInt32(dr["MaximumTransferFromParent"].ToString()),
                        MinimumTransferFromParent = Convert.ToInt32(dr["MinimumTransferFromParent"].ToString()),
                        AboveSurplusFromChild = Convert.ToInt32(dr["AboveSurplusFromChild"].ToString()),
                        SweepStatus = Convert.ToBoolean(dr["SweepStatus"].ToString())
                    }).ToList();
                }



            }
            catch
            {
                throw;
            }

            return accountProperties;
        }

        //method to fetch account type master
        public List<TypeMaster> GetTypeMaster()
        {
            // GetTypeMaster takes no parameters, so the new command carries none. An empty result
            // leaves the list empty, because the foreach simply does not run.
            try
            {
                CommanCls.informationLog("AccountMasterApiController", "GetTypeMaster", "Funtion Start","Step 2");
                DataTable data = new DataTable();

                List<TypeMaster> typeMasters = new List<TypeMaster>();
                CommanCls.informationLog("AccountMasterApiController", "GetTypeMaster", "SP executed","Step 3");
               
                cmd = new SqlCommand();
                data = clsDatabase.GetDataTable("GetTypeMaster", cmd, "");

                foreach (DataRow dr in data.Rows)
                {
                    TypeMaster tm = new TypeMaster();

                    // TypeId must be numeric text; Type and value are kept as strings.
                    tm.TypeId = Convert.ToInt32(dr["TypeId"].ToString());
                    tm.Type = dr["Type"].ToString();
                    tm.value = dr["value"].ToString();
                    typeMasters.Add(tm);
                }
                CommanCls.informationLog("AccountMasterApiController", "GetTypeMaster", "Funtion end","Step 4");
                return typeMasters;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns up to two entries. The first holds the creator's name and CreatedDate from the
        /// first row of the first table; the second holds the updater's name and UpdateDate from
        /// the first row of the second table. Position is not fixed: if the first table is empty,
        /// the update entry moves to index 0, so callers should check which date field is set.
        /// There is no try block, so errors, including a missing second table, propagate directly.
        /// </summary>
        public List<AccountCreatedUpdateDetail> GetCreatedNUpatedDateOfAccountMaster(int AccountID)
        {
            DataSet data = new DataSet();
            List<AccountCreatedUpdateDetail> accountCreatedUpdateDetails = new List<AccountCreatedUpdateDetail>();
            cmd = new SqlCommand();

            cmd.Parameters.AddWithValue("@AccountId", AccountID);
            
            data = clsDatabase.GetDataSet("GetCreatedNUpatedDateOfAccountMaster", cmd);

            if (data.Tables[0].Rows.Count>0)
            {
                // First and last names are joined with one space, so if both cells are DBNull the
                // name is a single space.
                accountCreatedUpdateDetails.Add(new AccountCreatedUpdateDetail { UserName = data.Tables[0].Rows[0]["FirstName"].ToString()+" "+ data.Tables[0].Rows[0]["LastName"].ToString(), CreatedDate = data.Tables[0].Rows[0]["CreatedDate"].ToString() });
            }

            if (data.Tables[1].Rows.Count > 0)
            {
                accountCreatedUpdateDetails.Add(new AccountCreatedUpdateDetail { UserName = data.Tables[1].Rows[0]["FirstName"].ToString() + " " + data.Tables[1].Rows[0]["LastName"].ToString(), UpdatedDate = data.Tables[1].Rows[0]["UpdateDate"].ToString() });
                }

            return accountCreatedUpdateDetails;
        }

        /// <summary>
        /// Runs SweepOnAccounts inside the caller's connection and transaction, so its changes
        /// commit or roll back together with the rest of the caller's work.
        /// </summary>
        public void Sweep(string sweepMethod, int FromAccount, int ToAccount, bool isPositiveBalance, int AccountRelatinId, int transactionId, SqlConnection sqlConnection, SqlTransaction transaction )
         {
            string msg = string.Empty;
            cmd = new SqlCommand();
            // Both Transaction and Connection are set because SqlClient refuses to run a command
            // that does not join a transaction already open on its connection.
            cmd.Transaction = transaction;
            cmd.Connection = sqlConnection;
            cmd.Parameters.AddWithValue("@SweepMethod", sweepMethod);
            cmd.Parameters.AddWithValue("@FromAccount", FromAccount);
            cmd.Parameters.AddWithValue("@ToAccount", ToAccount);
            cmd.Parameters.AddWithValue("@IsBalancePositive", isPositiveBalance);
            cmd.Parameters.AddWithValue("@AccountRelationId", AccountRelatinId);
            cmd.Parameters.AddWithValue("@transactionId", transactionId);
            clsDatabase.GetDataSetTransaction("SweepOnAccounts", cmd);                       
           
        }
        public double GetParentAccountBalance(int parentAccountID, SqlConnection sqlConnection, SqlTransaction transaction)
        {
            double totalAmount = 0;
            DataTable data = new DataTable();

            Account account = new Account();

            cmd = new SqlCommand();
            cmd.Transaction = transaction;
            cmd.Connection = sqlConnection;
            cmd.Parameters.AddWithValue("@ParentAccountId", parentAccountID);

            data = clsDatabase.GetDataTableTransaction("GetParentAccountBalance", cmd, "");

            foreach (DataRow dr in data.Rows)
            {
                account.CurrentBalance = dr["CurrentBalance"].ToString();
            }
            totalAmount = Convert.ToDouble(account.CurrentBalance);

            return totalAmount;
        }
        public int UpdateSweepMaster(int AcLinkId, bool IsReverseSweep, SqlConnection sqlConnection, SqlTransaction transaction, int UserId)
        {
            int SweepId;
            string msg = string.Empty;
            cmd = new SqlCommand();
            cmd.Transaction = transaction;
            cmd.Connection = sqlConnection;
            cmd.Parameters.AddWithValue("@UserId", UserId);
            cmd.Parameters.AddWithValue("@AcLinkId", AcLinkId);
            cmd.Parameters.AddWithValue("@IsReverseSweep", IsReverseSweep);
            cmd.Parameters.AddWithValue("@SweepId", SqlDbType.Int);
            cmd.Parameters["@SweepId"].Direction = ParameterDirection.Output;
            clsDatabase.GetDataSetTransaction("UpdateSweepMaster", cmd);
            SweepId = Convert.ToInt32(cmd.Parameters["@SweepId"].Value);
            return SweepId;
        }

        public int UpdateSweepTracking(int SweepId, int accountRelationId, int fromAccountId, int toAccountId, string sweepMethod, bool isOverdraft, SqlConnection sqlConnection, SqlTransaction transaction)
        {
            int TransactionId;
            string msg = string.Empty;
            cmd = new SqlCommand();
            cmd.Transaction = transaction;
            cmd.Connection = sqlConnection;
            cmd.Parameters.AddWithValue("@SweepId", SweepId);
            cmd.Parameters.AddWithValue("@AccountRelaitonId", accountRelationId);
            cmd.Parameters.AddWithValue("@FromAccountId", fromAccountId);
            cmd.Parameters.AddWithValue("@ToAccountId", toAccountId);
            cmd.Parameters.AddWithValue("@SweepMethod", sweepMethod);
            cmd.Parameters.AddWithValue("@IsOverdraft", isOverdraft);
            cmd.Parameters.AddWithValue("@TransactionId", SqlDbType.Int);
            cmd.Parameters["@TransactionId"].Direction = ParameterDirection.Output;
            clsDatabase.GetDataSetTransaction("UpdateSweepTracking", cmd);
            TransactionId = Convert.ToInt32(cmd.Parameters["@TransactionId"].Value);
            return TransactionId;
        }
        /// <summary>
        /// Stores a reason text against the tracking entry identified by transactionId, within the
        /// caller's transaction.
        /// </summary>
        public void UpdateSweepTrackingMessage(int transactionId, string message, SqlConnection sqlConnection, SqlTransaction transaction)
        {
            string msg = string.Empty;
            cmd = new SqlCommand();
            cmd.Transaction = transaction;
            cmd.Connection = sqlConnection;
            cmd.Parameters.AddWithValue("@TransactionId", transactionId);
            cmd.Parameters.AddWithValue("@message", message);
            clsDatabase.GetDataSetTransaction("UpdateSweepTrackingMessage", cmd);

        }
        /// <summary>
        /// Sends the transaction id, the interest type and a configured rate to
        /// AddAccountSweepIntrest, within the caller's transaction.
        /// </summary>
        public void CalculateIntrestOnSweep(int TransactionId, string intrestType, SqlConnection sqlConnection, SqlTransaction transaction)
        {
            double IntrestRate = Convert.ToDouble(System.Configuration.ConfigurationManager.AppSettings["IntrestOnSweep"]);
            cmd = new SqlCommand();
            cmd.Transaction = transaction;
            cmd.Connection = sqlConnection;
            cmd.Parameters.AddWithValue("@TransactionId", TransactionId);
            cmd.Parameters.AddWithValue("@IntrestType", intrestType);
            cmd.Parameters.AddWithValue("@IntrestRate", IntrestRate);
            clsDatabase.GetDataSetTransaction("AddAccountSweepIntrest", cmd);
        }

        /// <summary>
        /// Shares UDPGetCustomerandBranch with GetCustomer. The flag decides which rows come back,
        /// and this method expects BranchId and BranchName columns.
        /// </summary>
        public List<BranchModel> GetBranch(string flag)
        {
            List<BranchModel> BranchList = new List<BranchModel>();
            try
            {
                clsEncr decrypt = new clsEncr();
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@vFlag", flag);
                DataTable dt = clsDatabase.GetDataTable("UDPGetCustomerandBranch", cmd, "barnchandCustomer");
                if (dt.Rows.Count > 0)
                {
                    BranchList = dt.Rows.Cast<DataRow>().Select(dr => new BranchModel
                    {
                        BranchId = (dr["BranchId"].ToString() == "") ? "" : decrypt.EncryptStringAES(dr["BranchId"].ToString()),
                        BranchName = dr["BranchName"].ToString()
                    }).ToList();
                }
            } catch (Exception e)
            {
                throw e;
            }
            return BranchList;
        }
        /// <summary>
        /// Calls the same procedure as GetBranch and expects CustPkId, CustomerName and
        /// CorporationCode columns. CustPkId is copied raw, without EncryptStringAES.
        /// </summary>
        public List<CustomerModel> GetCustomer(string flag)
        {
            List<CustomerModel> customerList = new List<CustomerModel>();
            try
            {
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@vFlag", flag);

                DataTable dt = clsDatabase.GetDataTable("UDPGetCustomerandBranch", cmd, "barnchandCustomer");

                if (dt.Rows.Count > 0)
                {
                
                    customerList = dt.Rows.Cast<DataRow>().Select(dr => new CustomerModel
                    {
                        CustPkId = dr["CustPkId"].ToString(),
                        CustomerName = dr["CustomerName"].ToString(),
                        CorporationCode = dr["CorporationCode"].ToString()
                        
                    }).ToList();
                }
            } catch (Exception e)
            {
                throw e;
            }

            return customerList;
        }



        /// <summary>
        /// Reverses the recorded sweep transfers of one account link and returns a summary message
        /// for the user. It opens its own connection and transaction, and loads the candidate
        /// transfers from GetReversSweepAccountList. Unless the first row marks a holiday, it
        /// creates one SweepMaster entry and, for each qualifying item, writes a tracking entry.
        /// Each item then either gets a failure reason or has its transfer reversed. Everything
        /// commits together at the end, or rolls back on any exception.
        /// </summary>
        public string ReverseSweepOnAccounts(string AclinkId,string UserId)
        {
            
            // This connection and transaction are passed to every helper below, so tracking
            // entries, messages and balance movements commit together or are all rolled back.
            SqlConnection cn = clsDatabase.getConnection();
            cn.Open();
            SqlTransaction transaction = cn.BeginTransaction();

            string msg = "";
            bool SweepDoneSuccessfull = false;
            bool SweepDoneunSuccessfull = false;
            bool isSweepMasterHoliday = false;
            try
            {
                bool IsReverseSweep = true;
                int SweepId = 0;

                DataTable data = new DataTable();

                List<ReverseSweepManagement> sweepManagements = new List<ReverseSweepManagement>();

                cmd = new SqlCommand();
                cmd.Transaction = transaction;
                cmd.Connection = cn;
                cmd.Parameters.AddWithValue("@AcLinkId", AclinkId);

                // The AclinkId string is sent as it is here; it is parsed with Convert.ToInt32
                // only when UpdateSweepMaster is called.
                data = clsDatabase.GetDataTableTransaction("GetReversSweepAccountList", cmd, "AccountMaster");

                if (data.Rows.Count > 0)
                {
                    sweepManagements = data.Rows.Cast<DataRow>().Select(dr => new ReverseSweepManagement
                    {
                        TransactionId = Convert.ToInt32(dr["TransactionId"].ToString()),
                        AccountRelationId = Convert.ToInt32(dr["AccountRelationId"].ToString()),
                        AccountId = Convert.ToInt32(dr["AccountId"].ToString()),
                        ParentId = Convert.ToInt32(dr["ParentId"].ToString()),
                        BalanceTransfer = Convert.ToDouble(dr["BalanceTransfer"].ToString()),
                        IsOverdraft = Convert.ToBoolean(dr["IsOverdraft"].ToString()),
                        ReverseSweep = Convert.ToBoolean(dr["ReverseSweep"].ToString()),
                        SweepDirection = dr["SweepDirection"].ToString(),
                        SweepStatus = Convert.ToBoolean(dr["SweepStatus"].ToString()),
                        IsHoliday = Convert.ToBoolean(dr["IsHoliday"].ToString())
                    }).ToList();

                    // The holiday flag is taken from the first row only. When it is set, the list
                    // is emptied, so the loop does nothing and no SweepMaster entry is written.
                    isSweepMasterHoliday = sweepManagements[0].IsHoliday;

                    if (isSweepMasterHoliday)
                    {
                        sweepManagements = new List<ReverseSweepManagement>();
                    }
                    else
                    {
                        // The SweepMaster entry is created only when there are rows to process,
                        // and its id is shared by every tracking entry below. A non-numeric
                        // AclinkId or UserId throws here and leads to a rollback.
                        SweepId = UpdateSweepMaster(Convert.ToInt32(AclinkId), IsReverseSweep, cn, transaction, Convert.ToInt32(UserId));
                    }
                }



                foreach (var item in sweepManagements)
                {
                    // Items with a negative ParentId are skipped without a tracking entry.
                    if (item.ParentId >= 0)
                    {
                        // A tracking entry is written for each remaining item before its checks,
                        // so skipped items still appear with a reason. The direction is from
                        // parent to child: ParentId is the from account and AccountId the to
                        // account.
                        int TransactionId = UpdateSweepTracking(SweepId, item.AccountRelationId, item.ParentId, item.AccountId, "Reverse Sweep", item.IsOverdraft, cn, transaction);

                        // The checks run in priority order, so an inactive item is reported as
                        // inactive even if its other settings would also fail.
                        if (!item.SweepStatus)
                        {
                            SweepDoneunSuccessfull = true;
                            UpdateSweepTrackingMessage(TransactionId, "Status is InActive", cn, transaction);
                        }
                        else if (!item.ReverseSweep)
                        {
                            SweepDoneunSuccessfull = true;
                            UpdateSweepTrackingMessage(TransactionId, "Reverse Sweep is not set to True",cn,transaction);
                        }
                        else if (item.SweepDirection == "Two-way Sweep")
                        {
                            // Only the exact, case-sensitive SweepDirection text "Two-way Sweep"
                            // reaches this branch. Here the item's recorded BalanceTransfer is
                            // passed to ReverseSweep under this item's TransactionId.
                            SweepDoneSuccessfull = true;
                            ReverseSweep(item.ParentId, item.AccountId, item.BalanceTransfer, TransactionId, cn, transaction);
                        }
                        else
                        {
                            SweepDoneunSuccessfull = true;
                            UpdateSweepTrackingMessage(TransactionId, "Sweep direction is "+item.SweepDirection, cn, transaction);
                        }

                       
                    }
                }
                // The two flags give four distinct outcomes. For example, three items where two
                // are two-way and active and one is inactive set both flags and produce the
                // "complete with failed" message. When no item qualifies, both flags stay false.
                if (SweepDoneSuccessfull == true && SweepDoneunSuccessfull == false)
                {
                    msg = "Reverse Sweep execution successful.";
                }
                if (SweepDoneSuccessfull == false && SweepDoneunSuccessfull == true)
                {
                    msg = "Reverse Sweep execution Failed. Please check report for more details.";
                }
                if (SweepDoneSuccessfull == true && SweepDoneunSuccessfull == true)
                {
                    msg = "Sweep Execution complete with failed sweep transactions. Please check report for more details";
                }
                if (SweepDoneSuccessfull == false && SweepDoneunSuccessfull == false)
                {
                    msg = "No transaction for Reverse Sweep";
                }
                // Checked last, so the holiday text replaces whatever message the flags produced;
                // both flags are false in that case anyway.
                if (isSweepMasterHoliday)
                {
                    msg = "Today is a non working day, therefore Reverse sweep can not be executed.";
                }



                // Committed only after every item is processed. Any exception from a helper or
                // from parsing lands in the catch and rolls all of it back.
                transaction.Commit();
            }
            catch (Exception ex)
            {
                // The connection is closed here because the close after the try is not reached
                // when the exception is rethrown.
                transaction.Rollback();
                cn.Close();
                throw ex;
            }
            cn.Close();
            return msg;
        }

        /// <summary>
        /// Passes the from and to accounts, the amount and the tracking id to the
        /// ReverseSweepOnAccounts procedure inside the caller's transaction. The method
        /// ReverseSweepOnAccounts calls it with the parent as FromAccount and the child as
        /// ToAccount.
        /// </summary>
        public void ReverseSweep(int FromAccount, int ToAccount, double balanceTransfer, int transactionId, SqlConnection sqlConnection, SqlTransaction transaction)
        {
            string msg = string.Empty;
            cmd = new SqlCommand();
            cmd.Transaction = transaction;
            cmd.Connection = sqlConnection;
            cmd.Parameters.AddWithValue("@FromAccount", FromAccount);
            cmd.Parameters.AddWithValue("@ToAccount", ToAccount);
            cmd.Parameters.AddWithValue("@BalanceTransfer", balanceTransfer);
            cmd.Parameters.AddWithValue("@transactionId", transactionId);
            clsDatabase.GetDataSetTransaction("ReverseSweepOnAccounts", cmd);
        }

        //method to fetch account List
        public AccountTypeClass GetAcccountListForAccLinkMaster(int UserId)
        {
            // Expects two result sets from GetAccountsForAccountLink: accounts first, then account
            // types per customer. Both lists start empty, so a caller never gets null members.
            try
            {
                clsEncr decrypt = new clsEncr();
                AccountTypeClass accountList = new AccountTypeClass();
                accountList.AccountsList = new List<Account>();
                accountList.AccountTypeList = new List<AccountType>();
                cmd = new SqlCommand();

                cmd.Parameters.AddWithValue("@UserId", UserId);

                DataSet dSet = clsDatabase.GetDataSet("GetAccountsForAccountLink", cmd);
                DataTable data = dSet.Tables[0];
                DataTable data1 = dSet.Tables[1];

                if (data.Rows.Count > 0)
                {
                    // Ids are copied raw here, without EncryptStringAES. CustomerName is filled
                    // from the AccountName column. AccountStatus becomes "Active" only for the
                    // exact text "True"; "False", empty or anything else gives "Inactive".
                    // IsNegative is converted from the cell itself, so that column must be
                    // non-null.
                    accountList.AccountsList = data.Rows.Cast<DataRow>().Select(dr => new Account
                    {
                        AccountId = dr["AccountId"].ToString(),
                        AccountNumber = dr["AccountNumber"].ToString(),
                        AccountType = dr["AccountType"].ToString(),
                        CustomerName = dr["AccountName"].ToString(),
                        BranchName = dr["BranchName"].ToString(),
                        AccountStatus = (dr["AccountStatus"].ToString() == "True") ? "Active" : "Inactive",
                        CurrencyCode = dr["CurrencyCode"].ToString(),
                        BaseCurrency = dr["BaseCurrency"].ToString(),
                        ForeignCurrency = dr["ForeignCurrency"].ToString(),
                        CurrentBalance = dr["CurrentBalance"].ToString(),
                        AccountDiscription = dr["AccountDiscription"].ToString(),
                        BranchCode = dr["BranchCode"].ToString(),
                        CorporationCode = dr["CorporationCode"].ToString(),
                        CustomerId = dr["CustomerId"].ToString(),
                        IsNegative= Convert.ToBoolean(dr["IsNegative"])
                    }).ToList();
                }



                if (data1.Rows.Count > 0)
                {
                    // CustomerId must be numeric text; each row pairs a customer with one account
                    // type value and name.
                    accountList.AccountTypeList = data1.Rows.Cast<DataRow>().Select(dr => new AccountType
                    {
                        CustomerId = Convert.ToInt32(dr["CustomerId"].ToString()),
                        AccountTypeValue = dr["AccountTypeValue"].ToString(),
                        AccountTypeName = dr["AccountTypeName"].ToString()
                    }).ToList();
                }

                return accountList;
            }
            catch
            {
                throw;
            }
        }

        //method to fetch account types
        public List<AccountType> GetAcccountType()
        {
            // Maps AtId and AtName from UDPGetAccountType into AccountTypeId and AccountTypeName;
            // the other AccountType members keep their defaults.
            try
            {
                CommanCls.informationLog("AccountMasterApiController", "GetAcccountType", "Funtion Start","Step 2");
                DataTable data = new DataTable();

                List<AccountType> accountList = new List<AccountType>();

                cmd = new SqlCommand();
                CommanCls.informationLog("AccountMasterApiController", "GetAcccountType", "Sp Execute", "Step 3");
                data = clsDatabase.GetDataTable("UDPGetAccountType", cmd, "AccountType");

                if (data.Rows.Count > 0)
                {

                    accountList = data.Rows.Cast<DataRow>().Select(dr => new AccountType
                    {
                        AccountTypeId = Convert.ToInt32(dr["AtId"].ToString()),
                        AccountTypeName = dr["AtName"].ToString()
                    }).ToList();
                }
                CommanCls.informationLog("AccountMasterApiController", "GetAcccountType", "Funtion End", "Step 4 End");

                return accountList;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Runs an update and then a select on one connection under one transaction, reusing a
        /// single SqlCommand by changing its text. The select therefore reads the updated value
        /// before anything is committed. Any exception inside the block rolls the update back and
        /// is rethrown.
        /// </summary>
        public void TestTransaction()
        {
            SqlConnection conn = clsDatabase.getConnection();
            conn.Open();
            SqlTransaction transaction = conn.BeginTransaction();
            try
            {
                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.CommandType = CommandType.Text;
                sqlCommand.Connection = conn;
                sqlCommand.CommandText = "update AccountMaster set CurrentBalance = 100 where AccountId = 39";
                sqlCommand.Transaction = transaction;
                sqlCommand.ExecuteNonQuery();

                sqlCommand.CommandType = CommandType.Text;
                sqlCommand.Connection = conn;
                sqlCommand.CommandText = "select CurrentBalance From AccountMaster where AccountId = 39";
                sqlCommand.Transaction = transaction;
                object x = sqlCommand.ExecuteScalar();
                int y = Convert.ToInt32("a");

                transaction.Commit();
            }
            catch (Exception ex)
            {
                transaction.Rollback();
                throw ex;
            }
        }
    }
}
