/*
 * Runs the sweeps of one account link and returns a status message. It loads the sweep rows
 * through the GetSweepAccountListBulkSweep procedure and refreshes live balances for non-notional
 * accounts. It then replays every sweep against an in-memory balance list, so each sweep sees the
 * balances left by the ones before it. The first transaction writes a tracking row for every
 * sweep, whether it passed or failed. The second transaction queues the passing transfers and
 * updates tracking. The helper methods of this partial class share state with this method through
 * the instance fields cmd, _UserId, lstTempBalanceDetails and the three sweep-parameter lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Data;
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System.Configuration;
using OracleParameter = Oracle.ManagedDataAccess.Client.OracleParameter;
using OracleCommand = Oracle.ManagedDataAccess.Client.OracleCommand;

namespace LMSBankApi.OracleServices
{
    public partial class AccountLinkOrclBAL
    {

        /// <summary>
        /// UserId is parsed before the try block, so a non-numeric value throws to the caller.
        /// acLinkId is parsed inside the try, so a bad value there ends in the generic rolled-back
        /// message. customerIdList is turned into a CLOB by GetAcLinkXmlPath. frequency,
        /// triggerPoint and IsManual are only passed through to the procedure.
        /// </summary>
        public string SweepOnAccounts(string acLinkId, string UserId, string customerIdList = "", string frequency = "", string triggerPoint = "",bool IsManual =false)
        {
            CommanCls.informationLog("AccountMasterApiController", "SweepOnAccounts", "Funtion Start", "Step 2");
            // A missing setting gives false through Convert.ToBoolean on a null string, which
            // turns logging off. Text other than true or false throws before the try block is
            // entered.
            bool IsSweepLogEnabled = Convert.ToBoolean(ConfigurationManager.AppSettings["IsSweepLogEnabled"]);
            WriteToSweepExecutionLog("SweepOnAccounts", "SweepOnAccounts method starts", IsSweepLogEnabled);
            // The connection is opened outside the try. The two early returns and the first catch
            // close it themselves; every other path reaches the Close after the outer catch.
            OracleConnection conn = ClsOracleDataBase.getConnection();
            OracleTransaction trn;

            List<SweepManagement> retvalFinal = new List<SweepManagement>();
            conn.Open();
            DataTable dt = null;
            string message = "";
            bool isSweepExecuted = false;
            bool isHoliday = false;
            bool customerStatus = false;
            bool isTransctionPushed = false;

            // The parsed id is kept in the _UserId field, which is later passed to
            // CreateSweepTransactionXlsx when the report is built.
            _UserId = Convert.ToInt32(UserId);
            try
            {
                WriteToSweepExecutionLog("SweepOnAccounts", "Get Data of Sweep List", IsSweepLogEnabled);
                cmd = new OracleCommand();
                cmd.Connection = conn;

                // The procedure returns one row per sweep through the output ref cursor "cur".
                // GetDataTable reads that cursor into dt.
                cmd.Parameters.Add("p_AcLinkId", OracleDbType.Int32).Value = Convert.ToInt32(acLinkId);
                cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                cmd.Parameters.Add("p_AcLinkIdList", OracleDbType.Clob).Value  = GetAcLinkXmlPath(customerIdList);
                cmd.Parameters.Add("p_frequency", OracleDbType.Varchar2).Value = frequency;
                cmd.Parameters.Add("p_TriggerPoint", OracleDbType.Varchar2).Value = triggerPoint;
                cmd.Parameters.Add("p_IsManual", OracleDbType.Int32).Value = IsManual;
                cmd.Parameters.Add("cur", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("AccountMasterApiController", "GetSweepAccountListBulkSweep", "SP Executed", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetSweepAccountListBulkSweep", cmd, "AccountMaster");

                // With no rows, retvalFinal stays empty and customerStatus stays false, so the
                // count check below returns "No Transaction for MOD Sweep."
                if (dt.Rows.Count > 0)
                {
                    WriteToSweepExecutionLog("SweepOnAccounts",  dt.Rows.Count + " records return from the database.", IsSweepLogEnabled);

                    // Flag columns arrive as 0/1 numbers and go through ToInt32 before ToBoolean.
                    // A null in any column parsed as a number or bool makes the mapping throw,
                    // which is handled by the outer catch.
                    retvalFinal = ((from dr in dt.Rows.Cast<DataRow>()
                                    select new SweepManagement
                                    {
                                        AcLinkId = Convert.ToInt32(dr["AcLinkId"].ToString()),
                                        AccountRelationId = Convert.ToInt32(dr["AcLinkRelationId"].ToString()),
                                        AccountId = Convert.ToInt32(dr["AccountId"].ToString()),
                                        ParentId = Convert.ToInt32(dr["ParentId"].ToString()),
                                        SweepPriority = dr["SweepPriority"].ToString(),
                                        SweepMethod = dr["SweepMethod"].ToString(),
                                        ReverseSweep = Convert.ToBoolean(Convert.ToInt32(dr["ReverseSweep"].ToString())),
                                        CurrentBalance = Convert.ToDouble(dr["CurrentBalance"].ToString()),
                                        FixedSweepAmount = Convert.ToDouble(dr["FixedSweepAmount"].ToString()),
                                        TargetBalanceAmount = Convert.ToDouble(dr["TargetBalanceAmount"].ToString()),
                                        SweepDirection = dr["SweepDirection"].ToString(),
                                        SweepStatus = Convert.ToBoolean(Convert.ToInt32(dr["SweepStatus"].ToString())),
                                        AccountIsActive = Convert.ToInt32(dr["AccountIsActive"].ToString()),
                                        ParentAccountIsActive = Convert.ToInt32(dr["ParentAccountIsActive"].ToString()),
                                        CustomerStatus = Convert.ToBoolean(Convert.ToInt32(dr["CustomerStatus"].ToString())),
                                        FixedSweepPercentAmount = Convert.ToDouble(dr["FixedSweepPercentAmount"].ToString()),
                                        AccountNumber = dr["AccountNumber"].ToString(),
                                        ParentAccountNumber = dr["ParentAccountNumber"].ToString(),
                                        SweepId = Convert.ToInt32(dr["SweepId"]),
                                        RefrenceNumber = Convert.ToString(dr["RefrenceNumber"]),
                                        IFSCCode = Convert.ToString(dr["IFSCCode"]),
                                        ParentIFSCCode = Convert.ToString(dr["ParentIFSCCode"]),
                                        AcccountName = Convert.ToString(dr["AcccountName"]),
                                        ParentAcName = Convert.ToString(dr["ParentAcName"]),
                                        StructureType = Convert.ToString(dr["StructureType"]),
                                        BankName = Convert.ToString(dr["BankName"]),
                                        ParentBankName = Convert.ToString(dr["ParentBankName"]),
                                        TransactionId = Convert.ToInt32(dr["TransactionId"]),
                                        IsHoliday = Convert.ToBoolean(dr["IsHoliday"]),
                                        UserTransactionLimit = Convert.ToDouble(dr["usertransactionlimit"]),
                                        MobileNumber = Convert.ToString(dr["MobileNumber"]),
                                        IsAccountNotionalPool = Convert.ToBoolean(Convert.ToInt32(dr["IsAccountNotionalPool"].ToString())),
                                        ChildMappedAccountNumber = Convert.ToString(dr["ChildMappedAccountNumber"]),
                                        ChildMappedAccountIFSCCode = Convert.ToString(dr["ChildMappedAccountIFSCCode"]),
                                        IsParentAccountNotionalPool = Convert.ToBoolean(Convert.ToInt32(dr["IsParentAccountNotionalPool"].ToString())),
                                        ParentMappedAccountNumber = Convert.ToString(dr["ParentMappedAccountNumber"]),
                                        ChildMappedAccountName = Convert.ToString(dr["ChildMappedAccountName"]),
                                        ParentMappedAccountName = Convert.ToString(dr["ParentMappedAccountName"])
                                        ,
                                        childsolid = Convert.ToString(dr["childsolid"]),
                                        parentsolid = Convert.ToString(dr["parentsolid"]),
                                        parentEMAILID = Convert.ToString(dr["parentEMAILID"]),
                                        parentMOBILENUMBER = Convert.ToString(dr["parentMOBILENUMBER"]),
                                        parentACCOUNTCODE = Convert.ToString(dr["parentACCOUNTCODE"]),
                                        parentACCOUNTADDRESS = Convert.ToString(dr["parentACCOUNTADDRESS"]),
                                        childEMAILID = Convert.ToString(dr["childEMAILID"]),
                                        childMOBILENUMBER = Convert.ToString(dr["childMOBILENUMBER"]),
                                        childACCOUNTCODE = Convert.ToString(dr["childACCOUNTCODE"]),
                                        childACCOUNTADDRESS = Convert.ToString(dr["childACCOUNTADDRESS"])

                                    }).ToList());
                    
                    // Customer status is read from the first row only, and it gates the whole run
                    // at the check below.
                    isHoliday = retvalFinal[0].IsHoliday;
                    customerStatus = retvalFinal[0].CustomerStatus;
                    
                    WriteToSweepExecutionLog("SweepOnAccounts", "Assigning datatable values and convert it into list successfully.", IsSweepLogEnabled);
                }
                
                // Rows with a negative ParentId are kept out of the sweep set. They stay in
                // retvalFinal, however, so their accounts still take part in the balance lookups.
                var SweepOnAccounts = retvalFinal.Where(i => i.ParentId >= 0).ToList();

                if (SweepOnAccounts.Count <= 0)
                {
                    message = "No Transaction for MOD Sweep.";
                    WriteToSweepExecutionLog("SweepOnAccounts", message, IsSweepLogEnabled);
                    conn.Close();
                    return message;
                }
                // This check comes after the count check, so an empty result always reports "No
                // Transaction" rather than an inactive customer.
                if (!customerStatus)
                {
                    message = "Customer is Inactive";
                    WriteToSweepExecutionLog("SweepOnAccounts", message, IsSweepLogEnabled);
                    conn.Close();
                    return message;

                }





                // Builds the list of accounts whose live balance is fetched. It starts with
                // distinct non-notional child accounts, then adds parents that are not already
                // listed, not empty, and not notional, taken from rows whose child is not
                // notional. Example: rows A→P, B→P and P→Q give [A, B, P], then Q is added, giving
                // [A, B, P, Q].
                var accountNumbers = (from i in retvalFinal where !i.IsAccountNotionalPool select i.AccountNumber).Distinct().ToList();
                var notionalPoolAccounts =( from i in retvalFinal where i.IsAccountNotionalPool select i).ToList();
                var parentAccountList = (from x in retvalFinal where !accountNumbers.Contains(x.ParentAccountNumber)
                                         && x.IsAccountNotionalPool == false
                                         && x.ParentAccountNumber != ""
                                         && x.IsParentAccountNotionalPool == false
                                         select x.ParentAccountNumber).Distinct().ToList();
                accountNumbers.AddRange(parentAccountList);


                // The bank lookup is skipped entirely when there are no non-notional accounts.
                // Results are matched by FORACID and carry the cleared balance in clrBalAmt.
                List<AccountBalanceDetails> balanceDetails = accountNumbers.Count > 0 ? CommanCls.checkUpdateBalance(accountNumbers,true) : new List<AccountBalanceDetails>();

                // Overwrites the CurrentBalance of each row whose child account matches a fetched
                // balance. If several entries match, the last one wins. Parent balances are not
                // written onto rows; they are kept only in balanceDetails.
                retvalFinal.ForEach(Obj =>
                {

                    balanceDetails.ForEach(x =>
                    {
                        if (x.FORACID == Obj.AccountNumber)
                        {
                            Obj.CurrentBalance = x.clrBalAmt;
                        }
                    });

                });
                WriteToSweepExecutionLog("SweepOnAccounts", "Called checkUpdateBalance Method to check Account balance and update in db", IsSweepLogEnabled);
                // Notional-pool accounts get no live balance. Their stored CurrentBalance is
                // appended as if it had been fetched. These accounts are not deduplicated, so an
                // account found in several rows is added once per row.
                foreach (var obj in notionalPoolAccounts)
                {
                    AccountBalanceDetails accountBalanceDetails = new AccountBalanceDetails();
                    accountBalanceDetails.FORACID = obj.AccountNumber;
                    accountBalanceDetails.clrBalAmt = obj.CurrentBalance;
                    balanceDetails.Add(accountBalanceDetails);
                    accountNumbers.Add(obj.AccountNumber);

                }



                // Seeds the running balance list that every sweep reads and updates. An account
                // with no balance entry starts at 0, because FirstOrDefault returns the default
                // double.
                lstTempBalanceDetails = new List<TmpBalanceDetails>();
                foreach (string AccountNumber in accountNumbers)
                {
                    addToTempSweepList(AccountNumber, 0, balanceDetails.Where(i => i.FORACID == AccountNumber).Select(i => i.clrBalAmt).FirstOrDefault());

                }


                // These lists are reset at the start of each call, so parameters from an earlier
                // run on the same instance are not queued again. The second phase reads
                // lstFinacleSweepParams and lstNotionalAccountSweepParams after the helpers have
                // filled them.
                lstLMSSweepParams = new List<object>();
                lstFinacleSweepParams = new List<object>();
                lstNotionalAccountSweepParams = new List<object>();


                // The tracking XML is built across the loop. It is passed by reference, together
                // with the row counters, into UpdateSweepTrackingBulk.
                StringBuilder srcXmlData = new StringBuilder();
                srcXmlData.Append("<rows>");
                int xmlRowCount = 0;
                // This is the same set as SweepOnAccounts and still holds invalid sweeps. Each one
                // gets a tracking row with its failure text.
                List<SweepManagement> lstValidSweeps = SweepOnAccounts.Where(i => i.ParentId >= 0).ToList();
                int recordCount = 0;
                // First transaction: writes tracking rows for every sweep, both failed and valid.
                // Any exception rolls back and deletes the tracking records, and the method
                // returns without reaching the queue step.
                trn = conn.BeginTransaction();
                WriteToSweepExecutionLog("SweepOnAccounts", "SQL Transaciton Begin", IsSweepLogEnabled);
                try
                {
                    foreach (var item in lstValidSweeps)

                    {
                        xmlRowCount = xmlRowCount + 1;
                        // Balances are taken from the running list and not from the row. A sweep
                        // therefore sees the effect of earlier sweeps in procedure row order.
                        // Example: if child A moved 1000 into parent P earlier, a later sweep
                        // reads P's balance with that 1000 included.
                        double sourceBalance = lstTempBalanceDetails.Where(i => i.AccountNumber == item.AccountNumber).Select(i => i.AccountBalance).FirstOrDefault();
                        double targetBalance = lstTempBalanceDetails.Where(i => i.AccountNumber == item.ParentAccountNumber).Select(i => i.AccountBalance).FirstOrDefault();
                        string sweepStatus;
                        // Configuration checks run in order and the first failure sets the
                        // message. An empty string means the sweep passed. AccountIsActive values
                        // 0 and 2 are reported as inactive and pending.
                        if (!item.SweepStatus)
                        {
                            sweepStatus = "Account link is Inactive";
                        }
                        else if (item.AccountIsActive == 0)
                        {
                            sweepStatus = "Account is Inactive in Account Master";
                        }
                        else if (item.AccountIsActive == 2)
                        {
                            sweepStatus = "Account is Pending in Account Master";
                        }
                        else if (item.ParentAccountIsActive == 0)
                        {
                            sweepStatus = "Parent Account is Inactive in Account Master";
                        }
                        else if (item.ParentAccountIsActive == 2)
                        {
                            sweepStatus = "Parent Account is Pending in Account Master";
                        }
                        else if (string.IsNullOrEmpty(item.SweepPriority) || item.SweepPriority == "0")
                        {
                            sweepStatus = "Priority is not set";
                        }
                        else if (string.IsNullOrEmpty(item.SweepMethod) || item.SweepMethod == "Select Sweep method")
                        {
                            sweepStatus = "Sweep method is not set";
                        }
                        else
                            sweepStatus = "";

                        double transferAmount = 0;

                        // Chooses the direction. Parent-to-child is true. Child-to-parent, and any
                        // other non-two-way value, is false. For a two-way sweep, the zero, fixed
                        // and percent methods are true only when the child balance is negative,
                        // and the target method only when the child is below target. Example:
                        // two-way zero balance with the child at -500 gives true, so the parent
                        // funds the child; with the child at 300 it gives false.
                        bool isNormalSweep = item.SweepDirection == "One-way (parent to child)" ? true :
                                            item.SweepDirection == "One-way (child to parent)" ? false :
                                            item.SweepDirection != "Two-way Sweep" ? false :
                                            new List<string> { "Zero Balance Sweep", "Fixed Sweep", "Fixed Sweep Percent" }.Contains(item.SweepMethod) && sourceBalance < 0 ? true :
                                            item.SweepMethod == "Target Balance/Minimum Balance sweep" && sourceBalance < item.TargetBalanceAmount ? true :
                                            false;

                        //normalSweep is used  to determine from which account to which amount has to be transfered.
                        //normalSweep if true - then sweep will happened from targetAccount(ParentAccount) --- >  Source Account(Child)
                        //normalSweep if false - then sweep will happened from Source(Child) --- >  targetAccount(ParentAccount)


                        int sourceAccountId = isNormalSweep ? item.ParentId : item.AccountId;
                        // Every source and target field is swapped together, so all later steps
                        // work only with debit (source) and credit (target) values.
                        int targetAccountId = isNormalSweep ? item.AccountId : item.ParentId;
                        string sourceAccountNumber = isNormalSweep ? item.ParentAccountNumber : item.AccountNumber;
                        string targetAccountNumber = isNormalSweep ? item.AccountNumber : item.ParentAccountNumber;
                        string sourceIFSCCode = isNormalSweep ? item.ParentIFSCCode : item.IFSCCode;
                        string targetIFSCCode = isNormalSweep ? item.IFSCCode : item.ParentIFSCCode;
                        string sourceAccountName = isNormalSweep ? item.ParentAcName : item.AcccountName;
                        string targetAccountName = isNormalSweep ? item.AcccountName : item.ParentAcName;
                        string sourceBankName = isNormalSweep ? item.ParentBankName : item.BankName;
                        string targetBankName = isNormalSweep ? item.BankName : item.ParentBankName;
                        // In a normal sweep the debit balance is the parent's balance
                        // (targetBalance) and the credit balance is the child's (sourceBalance).
                        // The meaning of the names flips here.
                        double sourceAccountBalance = isNormalSweep ? targetBalance : sourceBalance;
                        double targetAccountBalance = isNormalSweep ? sourceBalance : targetBalance;

                        // Sol, email, mobile, code and address are chosen by direction. Note that
                        // sourceSol takes the parent value in a normal sweep, like the other
                        // source fields.
                        string sourceSol = isNormalSweep ? item.parentsolid : item.childsolid;
                        string targetSol = isNormalSweep ? item.childsolid : item.parentsolid;
                        string sourceEmailId = isNormalSweep ? item.parentEMAILID : item.childEMAILID;
                        string sourceMobileNumber = isNormalSweep ? item.parentMOBILENUMBER : item.childMOBILENUMBER;
                        string sourceAccountCode = isNormalSweep ? item.parentACCOUNTCODE : item.childACCOUNTCODE;
                        string sourceAddress = isNormalSweep ? item.parentACCOUNTADDRESS : item.childACCOUNTADDRESS;

                        string targetEmailId = isNormalSweep ? item.childEMAILID : item.parentEMAILID;
                        string targetMobileNumber = isNormalSweep ? item.childMOBILENUMBER : item.parentMOBILENUMBER;
                        string targetAccountCode = isNormalSweep ? item.childACCOUNTCODE : item.parentACCOUNTCODE;
                        string targetAddress = isNormalSweep ? item.childACCOUNTADDRESS : item.parentACCOUNTADDRESS;



                        // When the child is a notional-pool account, the child side is replaced by
                        // its mapped real account, name and IFSC code. Example: a notional child
                        // in a normal sweep gives source = ParentAccountNumber and target =
                        // ChildMappedAccountNumber. When neither side is notional, these stay
                        // empty or false.
                        string sourceIsNonMasterAc1 = item.IsAccountNotionalPool ? isNormalSweep ? item.ParentAccountNumber : item.ChildMappedAccountNumber : "";
                        string targetIsNonMasterAc1 = item.IsAccountNotionalPool ? isNormalSweep ? item.ChildMappedAccountNumber : item.ParentAccountNumber : "";
                        string sourceIsNonMasterAcIFCE1 = item.IsAccountNotionalPool ? isNormalSweep ? item.ParentIFSCCode : item.ChildMappedAccountIFSCCode : "";
                        string targetIsNonMasterAcIFSCE1 = item.IsAccountNotionalPool ? isNormalSweep ? item.ChildMappedAccountIFSCCode : item.ParentIFSCCode : "";
                        string sourceIsNonMasterAccName1 = item.IsAccountNotionalPool ? isNormalSweep ? item.ParentAcName : item.ChildMappedAccountName : "";
                        string targetIsNonMasterAccName1 = item.IsAccountNotionalPool ? isNormalSweep ? item.ChildMappedAccountName : item.ParentAcName : "";
                        bool sourceIsaccountNotionalPool1 = item.IsAccountNotionalPool ? isNormalSweep ? item.IsParentAccountNotionalPool : item.IsAccountNotionalPool : false;
                        bool targetIsaccountNotionalPool1 = item.IsAccountNotionalPool ? isNormalSweep ? item.IsAccountNotionalPool : item.IsParentAccountNotionalPool : false;


                        // When the parent is notional, the parent side is replaced by its mapped
                        // account. This replaces the values set just above, but only for account
                        // numbers, names and flags; the IFSC codes from the block above stay as
                        // they are. If both sides are notional in a normal sweep: source =
                        // ParentMappedAccountNumber, target = ChildMappedAccountNumber.
                        sourceIsNonMasterAc1 = item.IsParentAccountNotionalPool ? isNormalSweep ? item.ParentMappedAccountNumber : item.IsAccountNotionalPool ? item.ChildMappedAccountNumber : item.AccountNumber : sourceIsNonMasterAc1;
                        targetIsNonMasterAc1 = item.IsParentAccountNotionalPool ? isNormalSweep ? (item.IsAccountNotionalPool ? item.ChildMappedAccountNumber : item.AccountNumber) : item.ParentMappedAccountNumber : targetIsNonMasterAc1;
                        sourceIsNonMasterAccName1 = item.IsParentAccountNotionalPool ? isNormalSweep ? item.ParentMappedAccountName : item.IsAccountNotionalPool ? item.ChildMappedAccountName : item.AcccountName : sourceIsNonMasterAccName1;
                        targetIsNonMasterAccName1 = item.IsParentAccountNotionalPool ? isNormalSweep ? (item.IsAccountNotionalPool ? item.ChildMappedAccountName : item.AcccountName) : item.ParentMappedAccountName : targetIsNonMasterAccName1;
                        sourceIsaccountNotionalPool1 = item.IsParentAccountNotionalPool ? isNormalSweep ? item.IsParentAccountNotionalPool : item.IsAccountNotionalPool : sourceIsaccountNotionalPool1;
                        targetIsaccountNotionalPool1 = item.IsParentAccountNotionalPool ? isNormalSweep ? item.IsAccountNotionalPool : item.IsParentAccountNotionalPool : targetIsaccountNotionalPool1;

                        //TargetBalanceAmount is preference value in case of target balance.

                        transferAmount = item.SweepMethod == "Zero Balance Sweep" ? (item.SweepDirection == "Two-way Sweep" && isNormalSweep) ? Math.Abs(targetAccountBalance) : sourceAccountBalance
                               : item.SweepMethod == "Fixed Sweep" ? item.FixedSweepAmount
                               : item.SweepMethod == "Fixed Sweep Percent" ? item.FixedSweepPercentAmount * sourceAccountBalance / 100
                               : item.SweepMethod == "Target Balance/Minimum Balance sweep" ? (item.SweepDirection == "Two-way Sweep" && isNormalSweep) ? item.TargetBalanceAmount - targetAccountBalance : sourceAccountBalance - item.TargetBalanceAmount
                               : 0.00;


                        if (sweepStatus == "")
                        {
                            // This runs only after the configuration checks pass, and the first
                            // failing check wins. An amount of 0 or less counts as insufficient
                            // balance, so an unrecognised method fails here. Example: a fixed
                            // amount of 500 against a debit balance of 300 fails as insufficient.
                            // An amount of exactly 200000 passes both the RTGS and the IMPS check.
                            sweepStatus = item.SweepDirection == "Select Sweep Direction" ? "Sweep Direction not set"
                                : sourceAccountBalance < transferAmount || transferAmount <= 0 ? "Insufficient balance in Debit Account"
                                : transferAmount > item.UserTransactionLimit ? "User transction limit exeeds"
                                : sourceAccountBalance == item.TargetBalanceAmount && item.SweepMethod == "Target Balance/Minimum Balance sweep" ? "Account Balance is equal to Target/Minimum Balance"
                                : item.StructureType == "RTGS" && transferAmount < 200000 ? "For RTGS transfer amount has to be 2 Lakhs or above." : item.StructureType == "IMPS" && transferAmount > 200000 ? "For IMPS transfer amount should be below 2 Lakhs." : "";

                        }

                        string tempSourceBalance = "";
                        string tempTargetBalance = "";
                        // isSweepExecuted is set when a sweep fails validation, and the final
                        // message relies on it as "some sweep failed".
                        if (sweepStatus != "")
                        {
                            isSweepExecuted = true;
                            WriteToSweepExecutionLog("SweepOnAccounts", sweepStatus, IsSweepLogEnabled);

                        }
                        else
                        {
                            WriteToSweepExecutionLog("SweepOnAccounts", "Validation successful and performing temporary Sweep", IsSweepLogEnabled);

                            // The arguments to addToSeepList are all ordered debit-then-credit.
                            // The reverse flag is the inverse of isNormalSweep.
                            addToSeepList(item.SweepId, item.SweepMethod, sourceAccountId, targetAccountId,
                                            !isNormalSweep, item.TransactionId, item.AccountRelationId, sourceAccountNumber,
                                            targetAccountNumber, transferAmount, item.RefrenceNumber, sourceIFSCCode,
                                            targetIFSCCode, sourceAccountName, targetAccountName, item.StructureType,
                                            sourceBankName, targetBankName, item.MobileNumber, item.IsAccountNotionalPool,
                                            item.IsParentAccountNotionalPool, sourceIsNonMasterAc1, targetIsNonMasterAc1,
                                            sourceIsNonMasterAcIFCE1, targetIsNonMasterAcIFSCE1, sourceIsNonMasterAccName1,
                                            targetIsNonMasterAccName1, sourceSol, targetSol, sourceEmailId, sourceMobileNumber,
                                            sourceAccountCode, sourceAddress, targetEmailId, targetMobileNumber, targetAccountCode, targetAddress,
                                            sourceAccountBalance, sourceIsaccountNotionalPool1, targetIsaccountNotionalPool1);
                            // The moved amount is applied to the running balances, so the next
                            // iterations see it.
                            performTempSweep(transferAmount, sourceAccountNumber, targetAccountNumber, sourceAccountBalance, targetAccountBalance);
                            // These post-sweep balances are looked up by child and parent account,
                            // not by debit and credit. Sweeps that failed keep empty strings here.
                            tempSourceBalance = lstTempBalanceDetails.Where(i => i.AccountNumber == item.AccountNumber).Select(i => i.AccountBalance).FirstOrDefault().ToString();
                            tempTargetBalance = lstTempBalanceDetails.Where(i => i.AccountNumber == item.ParentAccountNumber).Select(i => i.AccountBalance).FirstOrDefault().ToString();

                        }

                        // recordCount is the total number of sweeps and xmlRowCount is the number
                        // of rows seen so far. Both go to UpdateSweepTrackingBulk along with the
                        // XML builder and the open transaction.
                        recordCount = lstValidSweeps.Count;

                        // The reverse argument is "1" only for a two-way sweep that runs parent to
                        // child.
                        UpdateSweepTrackingBulk(ref srcXmlData, ref xmlRowCount, recordCount, item.TransactionId.ToString(), sourceAccountId.ToString(),
                        targetAccountId.ToString(), item.SweepMethod,
                        (item.SweepDirection == "Two-way Sweep" && isNormalSweep) ? "1" : "0", item.StructureType, sweepStatus, tempSourceBalance, tempTargetBalance, conn, trn
                        , "", "", "", "", "", "", "", "");

                        
                        WriteToSweepExecutionLog("SweepOnAccounts", "called UpdateSweepTrackingBulk method", IsSweepLogEnabled);
                    }
                    // The commit happens only after every sweep has a tracking row, so either all
                    // of them are committed or none are.
                    trn.Commit();
                    WriteToSweepExecutionLog("SweepOnAccounts", "Commit successful.", IsSweepLogEnabled);
                }
                catch (Exception ex)
                {
                    // The tracking records are deleted after the rollback, using the loaded rows
                    // in dt. The method then returns without queuing anything.
                    trn.Rollback();
                    message = "Last transaction was rolledback due to some technical issues, please try again";
                    CommanCls.logerrors("AccountLinkOrclBAL", "SweepOnAccounts", ex);
                    WriteToSweepExecutionLog("SweepOnAccounts", ex.Message, IsSweepLogEnabled);

                    if (dt.Rows.Count > 0)
                    {
                        //deleting inserted queue if any exception happened.
                        DeleteSweepTrackingRecords(dt);
                    }
                    conn.Close();
                    return message;
                }

                // A failure in this second phase goes to the outer catch. That catch logs the
                // error and deletes the tracking records for dt.
                trn = conn.BeginTransaction();

                WriteToSweepExecutionLog("SweepOnAccounts", "SQL Transaction Begin", IsSweepLogEnabled);

                // Notional-pool transfers are queued together with ordinary transfers, in the same
                // batch and the same transaction.
                lstFinacleSweepParams.AddRange(lstNotionalAccountSweepParams);
                if (lstFinacleSweepParams.Count != 0)
                {
                    var postTransactionList = new List<TransactionQueue>();
                    var julian = new System.Globalization.JulianCalendar();
                    int startDateInt = julian.GetDayOfYear(DateTime.Now);
                    string date = startDateInt.ToString().PadLeft(3, '0');
                    // Every transfer in this run shares one 17-digit batch id built from the
                    // clock. Because it has 17 digits, the Int64 conversion below stays in range.
                    string BatchId = DateTime.Now.ToString("yyyyMMddhhmmssfff");
                    Random rnd = new Random();

                    // The parameter objects are read dynamically, so a member missing at runtime
                    // throws. The outer catch handles that.
                    foreach (dynamic transaction in lstFinacleSweepParams)
                    {
                        var transactionObject = new TransactionQueue();

                        transactionObject.debitAcctNo = transaction.debitAcctNo;
                        transactionObject.creditAcctNo = transaction.creditAcctNo;
                        transactionObject.refNo = transaction.refNo;
                        transactionObject.txnAmount = transaction.txnAmount.ToString();
                        transactionObject.Amount = transaction.txnAmount;
                        transactionObject.transParticular = transaction.transParticular;
                        transactionObject.tranRemarks = "Account Link Sweep";
                        transactionObject.tranId = transaction.tranId;
                        transactionObject.debitIfsc = transaction.debitIfsc;
                        transactionObject.creditIfsc = transaction.creditIfsc;
                        transactionObject.debitAccName = transaction.debitAccName;
                        transactionObject.creditAccName = transaction.creditAccName;
                        transactionObject.creditAccCode = transaction.childACCOUNTCODE;
                        transactionObject.creditAccAddress = transaction.childACCOUNTADDRESS;
                        transactionObject.creditAccEmailId = transaction.childEMAILID;
                        // The "Fund Transfer" structure type is stored as the mode "Fund Trans".
                        // All other types are copied as they are.
                        transactionObject.transactionMode = transaction.StructureType == "Fund Transfer" ? "Fund Trans" : transaction.StructureType;
                        transactionObject.DebitAccountCurrentBalance = transaction.CurrentBalance;
                        transactionObject.debitAccMobile = transaction.parentMOBILENUMBER;
                        transactionObject.batchId = BatchId;
                        transactionObject.creditAccMobile = transaction.childMOBILENUMBER;
                        transactionObject.solId = transaction.parentsolid;
                        transactionObject.creditsolId = transaction.childsolid;
                        transactionObject.DebitIsNotionalPoolAccount = Convert.ToString(Convert.ToInt32(transaction.debitIsNotionalAccount));
                        transactionObject.CreditIsNotionalPoolAccount = Convert.ToString(Convert.ToInt32(transaction.CreditIsNotionalAccount));
                        transactionObject.DebitNotionalAccountNumber = transaction.DebitNotionalAccountNumber;
                        transactionObject.CreditNotionalAccountNumber = transaction.CreditNotionalAccountNumber;
                        transactionObject.moduleName = "Account Link Sweep";


                        // RTGS transfers are queued only above 200000; every other mode is always
                        // queued. Example: an RTGS transfer of exactly 200000 passes the earlier
                        // check but is not queued here, and is marked failed in the loop below.
                        if ((transactionObject.transactionMode == "RTGS" && transactionObject.Amount > 200000) || transactionObject.transactionMode != "RTGS")
                        {
                            postTransactionList.Add(transactionObject);
                        }
                    }

                    // The condition is the same as in the loop above, so a parameter object is
                    // marked queued exactly when its transfer was added to postTransactionList.
                    // UpdateSweepTrackingBulkAfterTTUM then reads these marks.
                    foreach (dynamic transaction in lstFinacleSweepParams)
                    {
                        if ((transaction.StructureType == "RTGS" && transaction.txnAmount > 200000) || (transaction.StructureType != "RTGS"))
                        {
                            transaction.batchId = Convert.ToInt64(BatchId);
                            transaction.SWEEPMESSAGE = 269;
                            transaction.POSTING_STATUS = 'Q';
                            transaction.TRANSACTIONSTATUS = 'Q';
                            isTransctionPushed = true;
                        }
                        else
                        {
                            // A non-queued RTGS transfer counts as a failure, so it affects the
                            // final message the same way a validation failure does.
                            transaction.SWEEPMESSAGE = 24;
                            isSweepExecuted = true;
                            transaction.POSTING_STATUS = "F";
                            transaction.TRANSACTIONSTATUS = "F";
                        }

                    }

                    // The queue insert and the tracking update share this transaction, so they
                    // commit together.
                    CommanCls.InsertIntoTransactionQueue(postTransactionList, conn, trn);
                    UpdateSweepTrackingBulkAfterTTUM(lstFinacleSweepParams, conn, trn);


                }

                // The commit also runs when nothing was queued, which closes the transaction that
                // was opened above.
                trn.Commit();

                WriteToSweepExecutionLog("SweepOnAccounts", "Commit successful.", IsSweepLogEnabled);

                // Messages by case: only queued transfers gives Pushed; only failures gives
                // Unsuccessful, with no report; both gives Partial; neither, for example when no
                // sweep passed to the queue lists, gives the Successful message. The report is
                // built in every case except Unsuccessful.
                if (isTransctionPushed && !isSweepExecuted)
                {
                    CommanCls.CreateSweepTransactionXlsx(_UserId);

                    message = "Sweep Execution Pushed to Queue, please check sweep summary report for more detail.";
                }
                else if (isTransctionPushed == false && isSweepExecuted)
                {
                    message = "Sweep Execution Unsuccessful, please check sweep summary report for more detail.";
                }
                else if (isTransctionPushed == true && isSweepExecuted == true)
                {
                    CommanCls.CreateSweepTransactionXlsx(_UserId);
                    message = "Partial Sweep Execution Pushed to Queue,\u00A0please check sweep summary report for more detail.";
                }
                else if (isTransctionPushed == false && isSweepExecuted == false)
                {
                    CommanCls.CreateSweepTransactionXlsx(_UserId);
                    message = "Sweep Successful Pushed to Queue , please check sweep summary report for more detail.";

                }

                WriteToSweepExecutionLog("SweepOnAccounts", message, IsSweepLogEnabled);

            }
            catch (Exception ex)
            {
                message = "Last transaction was rolledback due to some technical issues, please try again";
                CommanCls.logerrors("AccountLinkOrclBAL", "SweepOnAccounts", ex);
                WriteToSweepExecutionLog("SweepOnAccounts", ex.Message, IsSweepLogEnabled);

                // dt can still be null if the failure happened before the procedure call, so the
                // row check is guarded.
                if (dt != null && dt.Rows.Count > 0)
                {
                    //deleting inserted queue if any exception happened.
                    DeleteSweepTrackingRecords(dt);
                }

            }
            // Both normal completion and the outer catch end here, so the connection is closed and
            // the end of the run is logged on both paths.
            conn.Close();
            WriteToSweepExecutionLog("SweepOnAccounts", "SweepOnAccounts method Ends", IsSweepLogEnabled);
            CommanCls.informationLog("AccountMasterApiController", "SweepOnAccounts", "Funtion End", "Step 3 End");
            return message;
        }
    }
}
