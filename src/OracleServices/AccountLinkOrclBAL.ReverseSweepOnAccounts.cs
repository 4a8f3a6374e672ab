/*
 * Runs a reverse sweep for account links and returns a user-facing status message. Rows from the
 * stored procedure GetReversSweepAccountListBulkSweep are mapped to ReverseSweepManagement
 * objects. Ordinary accounts get balances from CommanCls.checkUpdateBalance, while notional-pool
 * accounts use the CurrentBalance column. Each row is then validated and recorded in sweep
 * tracking inside one Oracle transaction, and rows that pass are handed to addToSeepList and
 * performTempSweep, which share instance lists reset earlier in the run. After that commit, a
 * second transaction turns the collected sweep parameters into TransactionQueue entries and marks
 * their tracking as queued. On failure, tracking records for the loaded rows are deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LMSBankApi.Models;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using LMSBankApi.Services;
using LMSBankApi.DAL;
using System.Configuration;

namespace LMSBankApi.OracleServices
{
    public partial class AccountLinkOrclBAL
    {
        public string ReverseSweepOnAccounts(string acLinkId, string UserId, String customerIdList = "", String frequency = "", String triggerPoint = "", bool IsManual = false)
        {
            CommanCls.informationLog("AccountMasterApiController", "ReverseSweepOnAccounts", "Funtion Start", "Step 2");
            // The connection is opened before the try block, so a failure to open goes straight to
            // the caller rather than to the catch below.
            OracleConnection conn = ClsOracleDataBase.getConnection();
            // Convert.ToBoolean returns false for a missing (null) setting, so execution logging
            // is off unless IsSweepLogEnabled is set. A value that is not a boolean string throws
            // here, before the try block.
            var _isSweepLogEnabled = Convert.ToBoolean(ConfigurationManager.AppSettings["IsSweepLogEnabled"]);
            DataTable gettable = null;
            conn.Open();
            string result = "";
            bool isSweepExecutedSuccessfully = false;
            bool isSweepFailForAny = false;
            bool IsHoliday = false;
            bool IsCustomerActive = true;
            try
            {
                List<ReverseSweepManagement> objList = new List<ReverseSweepManagement>();

                // cmd is not declared locally, so it is a member of the partial class and is
                // replaced on each call.
                cmd = new OracleCommand();
                cmd.Connection = conn;

                // Both ids arrive as strings; a non-numeric value throws FormatException, which
                // the outer catch handles while gettable is still null, so no tracking records are
                // deleted.
                cmd.Parameters.Add("p_AcLinkId", OracleDbType.Int32).Value = Convert.ToInt32(acLinkId);
                cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                // The id list is sent as a CLOB rather than a Varchar2, so a long list is not held
                // to a Varchar2 size limit.
                cmd.Parameters.Add("p_AcLinkIdList", OracleDbType.Clob).Value = customerIdList;
                cmd.Parameters.Add("p_frequency", OracleDbType.Varchar2).Value = frequency;
                cmd.Parameters.Add("p_TriggerPoint", OracleDbType.Varchar2).Value = triggerPoint;
                cmd.Parameters.Add("p_IsManual", OracleDbType.Int32).Value = IsManual;
                cmd.Parameters.Add("cur", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("AccountMasterApiController", "ReverseSweepOnAccounts", "SP executed", "Step 3");
                // The procedure's result comes back through the output ref cursor "cur" and is
                // loaded into a DataTable named AccountMaster.
                gettable = ClsOracleDataBase.GetDataTable("GetReversSweepAccountListBulkSweep", cmd, "AccountMaster");
                if (gettable.Rows.Count > 0)
                {
                    // Numeric and flag columns go through ToString() before conversion, so a NULL
                    // value becomes "" and throws FormatException. Every such column must
                    // therefore be non-null in every row. Flag columns hold integers, and any
                    // nonzero value maps to true.
                    objList = (from DataRow dr in gettable.Rows
                               select new ReverseSweepManagement()
                               {
                                   TransactionId = Convert.ToInt32(dr["TransactionId"].ToString()),
                                   AccountRelationId = Convert.ToInt32(dr["AccountRelationId"].ToString()),
                                    AccountId = Convert.ToInt32(dr["AccountId"].ToString()),
                                    ParentId = Convert.ToInt32(dr["ParentId"].ToString()),
                                    BalanceTransfer = Convert.ToDouble(dr["BalanceTransfer"].ToString()),
                                    IsOverdraft = Convert.ToBoolean(Convert.ToInt32(dr["IsOverdraft"].ToString())),
                                   ReverseSweep = Convert.ToBoolean(Convert.ToInt32(dr["ReverseSweep"].ToString())),
                                   SweepDirection = dr["SweepDirection"].ToString(),
                                   SweepStatus = Convert.ToBoolean(Convert.ToInt32(dr["SweepStatus"].ToString())),
                                   IsHoliday = Convert.ToBoolean(Convert.ToInt32(dr["IsHoliday"].ToString())),
                                   CustomerStatus = Convert.ToBoolean(Convert.ToInt32(dr["CustomerStatus"].ToString())),
                                   AccountIsActive = Convert.ToInt32(dr["AccountIsActive"].ToString()),
                                   ParentAccountIsActive = Convert.ToInt32(dr["ParentAccountIsActive"].ToString()),
                                   AccountNumber = dr["AccountNumber"].ToString(),
                                   ParentAccountNumber = dr["ParentAccountNumber"].ToString(),
                                   SweepId = Convert.ToInt32(dr["SweepId"]),
                                   RefrenceNumber = Convert.ToString(dr["RefrenceNumber"]),
                                   SweepPriority = dr["SweepPriority"].ToString(),
                                   IsSweepFailed = Convert.ToBoolean(Convert.ToInt32(dr["IsSweepFail"].ToString())),
                                   UserTransactionLimit = Convert.ToDouble(dr["usertransactionlimit"]),
                                   MobileNumber = Convert.ToString(dr["MobileNumber"]),
                                   IsAccountNotionalPool = Convert.ToBoolean(Convert.ToInt32(dr["IsAccountNotionalPool"].ToString())),
                                   ChildMappedAccountNumber = Convert.ToString(dr["ChildMappedAccountNumber"]),
                                   ChildMappedAccountIFSCCode = Convert.ToString(dr["ChildMappedAccountIFSCCode"]),
                                   IsParentAccountNotionalPool = Convert.ToBoolean(Convert.ToInt32(dr["IsParentAccountNotionalPool"].ToString())),
                                   ParentMappedAccountNumber = Convert.ToString(dr["ParentMappedAccountNumber"]),
                                   ChildMappedAccountName = Convert.ToString(dr["ChildMappedAccountName"]),
                                   ParentMappedAccountName = Convert.ToString(dr["ParentMappedAccountName"]),
                                   CurrentBalance = Convert.ToDouble(dr["CurrentBalance"].ToString()),
                                   SweepMethod = dr["SweepMethod"].ToString(),
                                   childsolid = Convert.ToString(dr["childsolid"]),
                                   parentsolid = Convert.ToString(dr["parentsolid"]),
                                   parentEMAILID = Convert.ToString(dr["parentEMAILID"]),
                                   parentMOBILENUMBER = Convert.ToString(dr["parentMOBILENUMBER"]),
                                   parentACCOUNTCODE = Convert.ToString(dr["parentACCOUNTCODE"]),
                                   parentACCOUNTADDRESS = Convert.ToString(dr["parentACCOUNTADDRESS"]),
                                   childEMAILID = Convert.ToString(dr["childEMAILID"]),
                                   childMOBILENUMBER = Convert.ToString(dr["childMOBILENUMBER"]),
                                   childACCOUNTCODE = Convert.ToString(dr["childACCOUNTCODE"]),
                                   childACCOUNTADDRESS = Convert.ToString(dr["childACCOUNTADDRESS"]),
                               }).ToList();
                    // The holiday and customer-status flags are taken from the first row only, on
                    // the assumption that they are the same for the whole result set.
                    IsHoliday = objList[0].IsHoliday;
                    IsCustomerActive = objList[0].CustomerStatus;
                    // These are the distinct child accounts that are not notional-pool accounts,
                    // whose live balances are fetched below.
                    List<string> accountNumbers = objList
                    .Where(x => x.IsAccountNotionalPool == false)
                    .Select(i => i.AccountNumber).Distinct()
                    .ToList();
                    // Rows for notional-pool child accounts are kept whole, because their balance
                    // comes from the row's CurrentBalance and not from the balance lookup.
                    var lstNotonCirculatorDetaisl = objList
                            .Where(x => x.IsAccountNotionalPool == true)
                            .Select(i => i).ToList();
                    // Parent accounts are added when they are not already in the child list, are
                    // non-empty, and neither side is notional, so one balance call covers both
                    // sides. Example: rows A→P and B→P give [A, B], this adds [P], and the final
                    // list is [A, B, P].
                    var notionalPoolAccountnumbers = objList
                    .Where(x => accountNumbers.Contains(x.ParentAccountNumber) == false && x.IsAccountNotionalPool == false && x.ParentAccountNumber != "" && x.IsParentAccountNotionalPool == false)
                    .Select(i => i.ParentAccountNumber).Distinct().ToList();
                    accountNumbers.AddRange(notionalPoolAccountnumbers);

                    // The balance lookup is skipped when no ordinary accounts exist, leaving an
                    // empty list that the notional entries are appended to.
                    List<AccountBalanceDetails> lstBalanceDetails = accountNumbers.Count > 0 ? CommanCls.checkUpdateBalance(accountNumbers, true) : new List<AccountBalanceDetails>();
                    // Each notional row adds its own balance entry and account number, so a
                    // notional account that appears in several rows is added once per row.
                    foreach (ReverseSweepManagement notionalItem in lstNotonCirculatorDetaisl)
                    {
                        AccountBalanceDetails obj = new AccountBalanceDetails();
                        obj.FORACID = notionalItem.AccountNumber;
                        obj.clrBalAmt = notionalItem.CurrentBalance;
                        lstBalanceDetails.Add(obj);
                        accountNumbers.Add(notionalItem.AccountNumber);
                    }
                    // lstTempBalanceDetails is a member, not a local, and is rebuilt here for each
                    // run. It is the running-balance table read in the loop below and passed
                    // through addToTempSweepList and performTempSweep.
                    lstTempBalanceDetails = new List<TmpBalanceDetails>();
                    foreach (var AccountNumber in accountNumbers)
                    {
                        // FirstOrDefault on a double yields 0 when the balance lookup returned no
                        // entry for the account, so such an account starts at a zero balance.
                        addToTempSweepList(AccountNumber, 0, lstBalanceDetails.Where(i => i.FORACID == AccountNumber).Select(i => i.clrBalAmt).FirstOrDefault());
                    }
                    // These parameter lists are members reset for this run. Whatever they hold
                    // when read after the first commit comes from the helper calls made inside the
                    // loop below.
                    lstLMSSweepParams = new List<Object>();
                    lstFinacleSweepParams = new List<Object>();
                    lstNotionalAccountSweepParams = new List<Object>();
                    StringBuilder paramTrackingLog = new StringBuilder();
                    paramTrackingLog.Append("<rows>");
                    int sa_count = 0;
                    // Only rows with a non-negative ParentId are processed, and lst.Count is what
                    // UpdateSweepTrackingBulk receives as the total.
                    var lst = objList.Where(i => i.ParentId >= 0).ToList();

                    // The first transaction covers only the per-row tracking updates. It commits
                    // before any fund transfer is queued, so a failure here leaves nothing in the
                    // transaction queue.
                    OracleTransaction oraTran = conn.BeginTransaction();
                    WriteToSweepExecutionLog("ReverseSweepOnAccounts", "SQL Transaciton Begin", _isSweepLogEnabled);
                    try
                    {
                        foreach (ReverseSweepManagement item in lst)
                        {
                            // sa_count is passed by reference to UpdateSweepTrackingBulk together
                            // with lst.Count, so that helper can both read and change the running
                            // count.
                            sa_count++;
                            // Balances are read from the running table, not from the row, so any
                            // change performTempSweep makes there is visible to later rows that
                            // share the same account. A missing account reads as 0.
                            double childActualBalance = lstTempBalanceDetails.Where(i => i.AccountNumber == item.AccountNumber).Select(i => i.AccountBalance).FirstOrDefault();
                            double parentActualBalance = lstTempBalanceDetails.Where(i => i.AccountNumber == item.ParentAccountNumber).Select(i => i.AccountBalance).FirstOrDefault();
                            // Checks run in order and the first failure wins. An empty string
                            // means the row is valid. Example: SweepStatus true, AccountIsActive 1
                            // and ParentAccountIsActive 2 give "Parent Account is Pending in
                            // Account Master". Any direction other than exactly "Two-way Sweep"
                            // fails last.
                            string validationResult = !item.SweepStatus
                                                            ? "Account link is Inactive"
                                                            : item.AccountIsActive == 0
                                                                ? "Account is Inactive in Account Master"
                                                                : item.AccountIsActive == 2
                                                                    ? "Account is Pending in Account Master"
                                                                    : item.ParentAccountIsActive == 0
                                                                       ? "Parent Account is Inactive in Account Master"
                                                                       : item.ParentAccountIsActive == 2
                                                                            ? "Parent Account is Pending in Account Master"
                                                                            : item.SweepDirection != "Two-way Sweep"
                                                                                ? "Two - way Sweep is not active"
                                                                                : "";
                            double balanceTransfer = 0;

                            // directionSwitch is fixed at true, so each ternary below takes its
                            // first branch. The parent is debited and the child is credited.
                            bool directionSwitch = true;
                            int debitAccountId = directionSwitch ? item.ParentId : item.AccountId;
                            int creditAccountId = directionSwitch ? item.AccountId : item.ParentId;
                            string debitAcctNo = directionSwitch ? item.ParentAccountNumber : item.AccountNumber;
                            string creditAcctNo = directionSwitch ? item.AccountNumber : item.ParentAccountNumber;
                            string debitIfsc = directionSwitch ? item.ParentIFSCCode : item.IFSCCode;
                            string creditIfsc = directionSwitch ? item.IFSCCode : item.ParentIFSCCode;
                            string debitAccName = directionSwitch ? item.ParentAcName : item.AcccountName;
                            string creditAccName = directionSwitch ? item.AcccountName : item.ParentAcName;
                            string debitBankName = directionSwitch ? item.ParentBankName : item.BankName;
                            string creditBankName = directionSwitch ? item.BankName : item.ParentBankName;
                            // The names are crossed: with directionSwitch true,
                            // _childActualBalance holds the parent's balance and
                            // _parentActualBalance the child's. This keeps them in the same order
                            // as debitAcctNo and creditAcctNo when passed to performTempSweep.
                            double _childActualBalance = directionSwitch ? parentActualBalance : childActualBalance;
                            double _parentActualBalance = directionSwitch ? childActualBalance : parentActualBalance;
                            string _childsolid = directionSwitch ? item.childsolid : item.parentsolid;
                            string _parentsolid = directionSwitch ? item.parentsolid : item.childsolid;
                            string _parentEMAILID = directionSwitch ? item.parentEMAILID : item.childEMAILID;
                            string _parentMOBILENUMBER = directionSwitch ? item.parentMOBILENUMBER : item.childMOBILENUMBER;
                            string _parentACCOUNTCODE = directionSwitch ? item.parentACCOUNTCODE : item.childACCOUNTCODE;
                            string _parentACCOUNTADDRESS = directionSwitch ? item.parentACCOUNTADDRESS : item.childACCOUNTADDRESS;
                            string _childEMAILID = directionSwitch ? item.childEMAILID : item.parentEMAILID;
                            string _childMOBILENUMBER = directionSwitch ? item.childMOBILENUMBER : item.parentMOBILENUMBER;
                            string _childACCOUNTCODE = directionSwitch ? item.childACCOUNTCODE : item.parentACCOUNTCODE;
                            string _childACCOUNTADDRESS = directionSwitch ? item.childACCOUNTADDRESS : item.parentACCOUNTADDRESS;
                            // This first pass fills notional details only when the child is a
                            // notional-pool account. With directionSwitch true, the debit side is
                            // the parent account and the credit side is the child's mapped
                            // account. Otherwise these values stay empty or false.
                            string _debitNotionalAccountNumber = item.IsAccountNotionalPool ? directionSwitch ? item.ParentAccountNumber : item.ChildMappedAccountNumber : "";
                            string _creditNotionalAccountNumber = item.IsAccountNotionalPool ? directionSwitch ? item.ChildMappedAccountNumber : item.ParentAccountNumber : "";
                            string _debitNotionalAccountIFSC = item.IsAccountNotionalPool ? directionSwitch ? item.ParentIFSCCode : item.ChildMappedAccountIFSCCode : "";
                            string _creditNotionalAccountIFSC = item.IsAccountNotionalPool ? directionSwitch ? item.ChildMappedAccountIFSCCode : item.ParentIFSCCode : "";
                            string _debitNotionalAccountName = item.IsAccountNotionalPool ? directionSwitch ? item.ParentAcName : item.ChildMappedAccountName : "";
                            string _creditNotionalAccountName = item.IsAccountNotionalPool ? directionSwitch ? item.ChildMappedAccountName : item.ParentAcName : "";
                            bool _debitIsNotionalAccount = item.IsAccountNotionalPool ? directionSwitch ? item.IsParentAccountNotionalPool : item.IsAccountNotionalPool : false;
                            bool _creditIsNotionalAccount = item.IsAccountNotionalPool ? directionSwitch ? item.IsAccountNotionalPool : item.IsParentAccountNotionalPool : false;

                            // When the parent is notional, the account number, name and flag are
                            // overridden. The debit side becomes the parent's mapped account, and
                            // the credit side becomes the child's mapped account if the child is
                            // notional, otherwise the child account itself. The IFSC values keep
                            // what the first pass set.
                            _debitNotionalAccountNumber = item.IsParentAccountNotionalPool ? directionSwitch ? item.ParentMappedAccountNumber : item.IsAccountNotionalPool ? item.ChildMappedAccountNumber : item.AccountNumber : _debitNotionalAccountNumber;
                            _creditNotionalAccountNumber = item.IsParentAccountNotionalPool ? directionSwitch ? (item.IsAccountNotionalPool ? item.ChildMappedAccountNumber : item.AccountNumber) : item.ParentMappedAccountNumber : _creditNotionalAccountNumber;

                            _debitNotionalAccountName = item.IsParentAccountNotionalPool ? directionSwitch ? item.ParentMappedAccountName : item.IsAccountNotionalPool ? item.ChildMappedAccountName : item.AcccountName : _debitNotionalAccountName;
                            _creditNotionalAccountName = item.IsParentAccountNotionalPool ? directionSwitch ? (item.IsAccountNotionalPool ? item.ChildMappedAccountName : item.AcccountName) : item.ParentMappedAccountName : _creditNotionalAccountName;

                            // With directionSwitch true and a notional parent, the debit flag
                            // becomes true and the credit flag copies the child's notional flag.
                            _debitIsNotionalAccount = item.IsParentAccountNotionalPool ? directionSwitch ? item.IsParentAccountNotionalPool : item.IsAccountNotionalPool : _debitIsNotionalAccount;
                            _creditIsNotionalAccount = item.IsParentAccountNotionalPool ? directionSwitch ? item.IsAccountNotionalPool : item.IsParentAccountNotionalPool : _creditIsNotionalAccount;

                            // The transfer amount is taken from the row as given; the balances
                            // read above are not used to change it here.
                            balanceTransfer = item.BalanceTransfer;
                            string afterSweepParentBalance = "";
                            string afterSweepChildBalance = "";
                            // A failed row is still written to tracking below with its reason, but
                            // it is neither queued nor temp-swept. Its after-sweep balances stay
                            // empty strings, and isSweepFailForAny then shapes the final message.
                            if (validationResult != "")
                            {
                                isSweepFailForAny = true;
                                WriteToSweepExecutionLog("ReverseSweepOnAccounts", validationResult, _isSweepLogEnabled);
                            }
                            else
                            {
                                WriteToSweepExecutionLog("ReverseSweepOnAccounts", "Validation successful and performing temporary Sweep", _isSweepLogEnabled);
                                // !directionSwitch is passed, which is false on every row,
                                // alongside the debit/credit values resolved above.
                                addToSeepList(item.SweepId, item.SweepMethod, debitAccountId, creditAccountId, !directionSwitch, item.TransactionId, item.AccountRelationId, debitAcctNo, creditAcctNo, balanceTransfer, item.RefrenceNumber, debitIfsc,
                                    creditIfsc, debitAccName, creditAccName, item.StructureType, debitBankName, creditBankName, item.MobileNumber, item.IsAccountNotionalPool, item.IsParentAccountNotionalPool, _debitNotionalAccountNumber, _creditNotionalAccountNumber,
                                    _debitNotionalAccountIFSC, _creditNotionalAccountIFSC, _debitNotionalAccountName, _creditNotionalAccountName, _childsolid, _parentsolid,
                                    _parentEMAILID, _parentMOBILENUMBER, _parentACCOUNTCODE, _parentACCOUNTADDRESS, _childEMAILID, _childMOBILENUMBER, _childACCOUNTCODE, _childACCOUNTADDRESS, item.CurrentBalance, _debitIsNotionalAccount, _creditIsNotionalAccount
                                    );
                                // The balances are passed in the same order as the account
                                // numbers: debit account first, credit account second.
                                performTempSweep(balanceTransfer, debitAcctNo, creditAcctNo, _childActualBalance, _parentActualBalance);

                                // The after-sweep balances are read back by the row's own child
                                // and parent numbers. A missing account gives "0", and a valid row
                                // with both present gives the values left by performTempSweep.
                                afterSweepChildBalance = lstTempBalanceDetails.Where(i => i.AccountNumber == item.AccountNumber).Select(i => i.AccountBalance).FirstOrDefault().ToString();
                                afterSweepParentBalance = lstTempBalanceDetails.Where(i => i.AccountNumber == item.ParentAccountNumber).Select(i => i.AccountBalance).FirstOrDefault().ToString();
                            }
                            // The direction argument is "1" only for a "Two-way Sweep" row; since
                            // other directions fail validation, every valid row sends "1". The
                            // shared connection and transaction put the update inside the rollback
                            // scope.
                            UpdateSweepTrackingBulk(ref paramTrackingLog, ref sa_count, lst.Count, item.TransactionId.ToString(), debitAccountId.ToString(), creditAccountId.ToString(), item.SweepMethod, (item.SweepDirection == "Two-way Sweep" && directionSwitch ? 1 : 0).ToString(), item.StructureType, validationResult, afterSweepChildBalance, afterSweepParentBalance,conn,oraTran);
                            WriteToSweepExecutionLog("ReverseSweepOnAccounts", "called UpdateSweepTrackingBulk method", _isSweepLogEnabled);
                        }
                        // One commit covers the tracking of every row, so an exception on any row
                        // rolls back all of them.
                        oraTran.Commit();
                        WriteToSweepExecutionLog("ReverseSweepOnAccounts", "Commit successful.", _isSweepLogEnabled);
                    }
                    catch (Exception ex)
                    {
                        // After a rollback, the tracking records for every row in the result set
                        // are deleted. The method then returns without running the second transaction.
                        oraTran.Rollback();
                        // This message is returned directly, so no summary assignment below replaces it.
                        result = "Last transaction was rolledback due to some technical issues, please try again";
                        // Errors from this block are logged under the SweepOnAccounts label, which
                        // differs from the label used by the outer catch.
                        CommanCls.logerrors("AccountLinkOrclBAL", "SweepOnAccounts", ex);
                        WriteToSweepExecutionLog("ReverseSweepOnAccounts", ex.Message, _isSweepLogEnabled);
                        if (gettable.Rows.Count > 0)
                        {
                            DeleteSweepTrackingRecords(gettable);
                        }
                        // The connection is closed here because the early return skips the close
                        // and end-of-method logging at the bottom.
                        conn.Close();
                        return result;
                    }
                    // The second transaction groups the queue inserts with the post-queue tracking
                    // updates, so both commit or neither does.
                    oraTran = conn.BeginTransaction();
                    WriteToSweepExecutionLog("ReverseSweepOnAccounts", "SQL Transaction Begin", _isSweepLogEnabled);

                    // Notional-pool parameters are appended to the ordinary ones, so both kinds go
                    // into one queue batch. lstFinacleSweepParams itself now holds both kinds when
                    // it is passed to UpdateSweepTrackingBulkAfterTTUM.
                    lstFinacleSweepParams.AddRange(lstNotionalAccountSweepParams);
                    if (lstFinacleSweepParams.Count > 0)
                    {
                        List<object> fundTransferListResultSet = lstFinacleSweepParams;
                        double intrestRate = Convert.ToDouble(ConfigurationManager.AppSettings["IntrestOnSweep"]);
                        if (fundTransferListResultSet.Count > 0)
                        {
                            WriteToSweepExecutionLog("ReverseSweepOnAccounts", "loop for fundTransferList starts...", _isSweepLogEnabled);
                            List<TransactionQueue> lstFundTransfer = new List<TransactionQueue>();
                            var JulianCalendar = new System.Globalization.JulianCalendar();
                            // GetDayOfYear counts days in the Julian calendar, which can differ
                            // from the Gregorian day of year of DateTime.Now. PadLeft makes the
                            // value three digits, so day 7 becomes "007".
                            string tranId = JulianCalendar.GetDayOfYear(DateTime.Now).ToString().PadLeft(3, '0');
                            // The batch id is a 17-digit timestamp, which fits in the Int64 used
                            // for it below. "hh" is the 12-hour clock. Every entry in this run
                            // shares the same id.
                            string batchId = DateTime.Now.ToString("yyyyMMddhhmmssfff");
                            var rd = new Random();
                            // Entries are read as dynamic, so their members are bound at run time.
                            // An absent member throws there, which the outer catch handles after
                            // the first transaction has already committed.
                            foreach (dynamic item in fundTransferListResultSet)
                            {
                                TransactionQueue tq = new TransactionQueue();
                                tq.debitAcctNo = item.debitAcctNo;
                                tq.creditAcctNo = item.creditAcctNo;
                                tq.refNo = item.refNo;
                                tq.txnAmount = item.txnAmount.ToString();
                                tq.transParticular = item.transParticular;
                                tq.tranRemarks = "Account Link ReverseSweep";
                                tq.tranId = item.tranId;
                                tq.debitIfsc = item.debitIfsc;
                                tq.creditIfsc = item.creditIfsc;
                                tq.debitAccName = item.debitAccName;
                                tq.creditAccName = item.creditAccName;
                                // Credit-side contact fields come from the child* members and
                                // debit-side mobile and SOL from the parent* members, matching the
                                // parent-to-child direction set above.
                                tq.creditAccCode = item.childACCOUNTCODE;
                                tq.creditAccAddress = item.childACCOUNTADDRESS;
                                tq.creditAccEmailId = item.childEMAILID;
                                tq.transactionMode = "Fund Trans";
                                tq.DebitAccountCurrentBalance = item.CurrentBalance;
                                tq.debitAccMobile = item.parentMOBILENUMBER;
                                tq.batchId = batchId;
                                tq.creditAccMobile = item.childMOBILENUMBER;
                                tq.solId = item.parentsolid;
                                tq.creditsolId = item.childsolid;
                                // Each bool goes through Int32 to a string, so the queue receives
                                // "1" or "0".
                                tq.DebitIsNotionalPoolAccount = Convert.ToString(Convert.ToInt32(item.debitIsNotionalAccount));
                                tq.CreditIsNotionalPoolAccount = Convert.ToString(Convert.ToInt32(item.CreditIsNotionalAccount));
                                tq.DebitNotionalAccountNumber = item.DebitNotionalAccountNumber;
                                tq.CreditNotionalAccountNumber = item.CreditNotionalAccountNumber;
                                tq.moduleName = "Account Link ReverseSweep";
                                lstFundTransfer.Add(tq);
                            }
                            // This second pass marks the parameter objects themselves, not the
                            // queue entries, with the numeric batch id and queued status 'Q'.
                            // UpdateSweepTrackingBulkAfterTTUM reads them below. Any entry at all
                            // sets the success flag.
                            foreach (dynamic item in fundTransferListResultSet)
                            {
                                item.batchId = Convert.ToInt64(batchId);
                                item.SWEEPMESSAGE = 269;
                                item.POSTING_STATUS = 'Q';
                                item.TRANSACTIONSTATUS = 'Q';
                                isSweepExecutedSuccessfully = true;
                            }

                            // Both calls use the same connection and transaction, so the queue
                            // rows and the tracking updates become visible together at the commit
                            // below.
                            CommanCls.InsertIntoTransactionQueue(lstFundTransfer, conn, oraTran);
                            UpdateSweepTrackingBulkAfterTTUM(lstFinacleSweepParams, conn, oraTran);
                            WriteToSweepExecutionLog("ReverseSweepOnAccounts", "loop for fundTransferList Ends...", _isSweepLogEnabled);
                        }
                        WriteToSweepExecutionLog("ReverseSweepOnAccounts", "Called UpdateSweepTrackingBulk in Fund Transfer list loop", _isSweepLogEnabled);
                    }
                    // The commit also runs when no parameters were collected, closing an empty
                    // transaction.
                    oraTran.Commit();
                    WriteToSweepExecutionLog("ReverseSweepOnAccounts", "Commit successful.", _isSweepLogEnabled);
                    // Example: three rows with one failed validation and two queued give the
                    // partial message, and no queued rows with one failure give the unsuccessful
                    // message. When nothing failed and nothing was queued, the same "Pushed to
                    // Queue" text as full success is returned.
                    if (isSweepExecutedSuccessfully == true && isSweepFailForAny == false)
                    {
                        result = "ReverseSweep Execution Pushed to Queue, please check sweep summary report for more detail.";
                    }
                    if (isSweepExecutedSuccessfully == false && isSweepFailForAny == true)
                    {
                        result = "ReverseSweep Execution Unsuccessful, please check sweep summary report for more detail.";
                    }
                    if (isSweepExecutedSuccessfully == true && isSweepFailForAny == true)
                    {
                        result = "Partial ReverseSweep Execution Pushed to Queue,\u00A0please check sweep summary report for more detail.";
                    }
                    if (isSweepExecutedSuccessfully == false && isSweepFailForAny == false)
                    {
                        result = "ReverseSweep Execution Pushed to Queue, please check sweep summary report for more detail.";
                    }
                    WriteToSweepExecutionLog("ReverseSweepOnAccounts", result, _isSweepLogEnabled);
                }
                else
                {
                    // With an empty result set, no transaction is opened, nothing is deleted, and
                    // only this message is returned.
                    result = "No Transactions For Revese Sweep.";
                }
            }
            catch (Exception ex)
            {
                // This catch handles failures in the query, row mapping, balance lookup, or
                // anything after the first commit. It returns the same rollback message as the
                // inner catch.
                result = "Last transaction was rolledback due to some technical issues, please try again";
                CommanCls.logerrors("AccountLinkOrclBAL", "ReverseSweepOnAccounts", ex);
                WriteToSweepExecutionLog("ReverseSweepOnAccounts", ex.Message, _isSweepLogEnabled);
                // gettable is null when the failure happened before or during the query, so
                // deletion runs only once rows were loaded.
                if (gettable != null && gettable.Rows.Count > 0)
                {
                    DeleteSweepTrackingRecords(gettable);
                }
            }
            // This close and the logs below run on every path except the inner-catch return, which
            // closes and returns on its own.
            conn.Close();
            WriteToSweepExecutionLog("ReverseSweepOnAccounts", "SweepOnAccounts method Ends", _isSweepLogEnabled);
            CommanCls.informationLog("AccountMasterApiController", "ReverseSweepOnAccounts", "Funtion End", "Step 4 End");
            return result;
        }
    }
}
