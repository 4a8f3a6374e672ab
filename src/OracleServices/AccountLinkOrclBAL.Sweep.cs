/*
 * Builds the database calls for sweeping balances between linked accounts, recording sweep headers
 * and per-transfer tracking rows, and computing sweep interest. Most methods build a fresh
 * OracleCommand in the shared cmd field and run a stored procedure on the caller's connection and
 * transaction, so they commit or roll back together. UpdateSweepMaster and UpdateSweepTracking
 * return ids read from the first row of a cursor, and the other calls take such ids as parameters.
 * The two bulk methods gather rows into a caller-owned XML builder and send them in batches of up
 * to 1000.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;

namespace LMSBankApi.OracleServices
{
    public partial class AccountLinkOrclBAL
    {
        /// <summary>
        /// Appends one FundTransferDetails per pool item to the list passed in and returns that
        /// same list. Each entry gets creditStatus "P" and stanId "-111", whatever the item holds.
        /// </summary>
        private List<FundTransferDetails> AddNotionalPoolAccountInFundTransferlist(List<FundTransferDetails> fundTransferlist, List<object> lstNotionalPoolAccountList)
        {
            // Items are bound at runtime through dynamic, so an item that lacks any of the read
            // members throws a RuntimeBinderException at the read.
            foreach (dynamic item in lstNotionalPoolAccountList)
            {
                FundTransferDetails obj = new FundTransferDetails();
                obj.debitAcctNo = item.debitAcctNo;
                obj.creditAcctNo = item.creditAcctNo;
                obj.refNo = item.refNo;
                obj.txnAmount = item.txnAmount;
                obj.transParticular = item.transParticular;
                obj.tranRemarks = item.tranRemarks;
                obj.creditStatus = "P";
                obj.tranId = item.tranId;
                obj.stanId = "-111";
                fundTransferlist.Add(obj);
            }
            return fundTransferlist;
        }

        /// <summary>
        /// Runs one sweep through SweepOnAccounts inside the caller's transaction and returns
        /// nothing. Errors come back only as exceptions from the data layer.
        /// </summary>
        public void Sweep(string sweepMethod, int FromAccount, int ToAccount, bool isPositiveBalance, int AccountRelatinId, int transactionId, OracleConnection sqlConnection, OracleTransaction transaction)
        {
            string query = string.Empty;
            cmd = new OracleCommand();
            cmd.Transaction = transaction;
            cmd.Connection = sqlConnection;
            cmd.Parameters.Add("p_SweepMethod", OracleDbType.Varchar2).Value = sweepMethod;
            cmd.Parameters.Add("p_FromAccount", OracleDbType.Int32).Value = FromAccount;
            cmd.Parameters.Add("p_ToAccount", OracleDbType.Int32).Value = ToAccount;
            cmd.Parameters.Add("p_IsBalancePositive", OracleDbType.Int32).Value = isPositiveBalance;
            cmd.Parameters.Add("p_AccountRelationId", OracleDbType.Int32).Value = AccountRelatinId;
            cmd.Parameters.Add("p_transactionId", OracleDbType.Int32).Value = transactionId;
            ClsOracleDataBase.GetDataSetTransaction("SweepOnAccounts", cmd);
        }

        /// <summary>
        /// Adds one xmldata row to ssb and sends the buffer to SweepOnAccountsBulk when scnt is a
        /// multiple of 1000 or equals lstcount. The caller increments scnt and must seed ssb with
        /// "&lt;rows&gt;", because this method adds that opening tag only after a flush. For
        /// example, with lstcount 2500 and scnt running 1 to 2500, batches go out at 1000, 2000 and
        /// 2500. A scnt of 0 would also flush right after the first row.
        /// </summary>
        public void SweepBulk(ref System.Text.StringBuilder ssb, ref int scnt, int lstcount, string SweepMethod, int FromAccountId, int ToAccountId, int isPositiveBalance, int AccountRelationId, int transactionId, double BalanceTransfer, OracleConnection sqlConnection, OracleTransaction transaction)
        {
            ssb.Append("<xmldata> <SweepMethod>" + SweepMethod + "</SweepMethod><FromAccountId>" + FromAccountId.ToString() + "</FromAccountId><ToAccountId>" + ToAccountId.ToString() + "</ToAccountId><isPositiveBalance>" + isPositiveBalance.ToString() + "</isPositiveBalance><AccountRelationId>" + AccountRelationId.ToString() + "</AccountRelationId><transactionId>" + transactionId.ToString() + "</transactionId><BalanceTransfer>" + BalanceTransfer.ToString() + "</BalanceTransfer></xmldata>");
            if (scnt % 1000 == 0 || scnt == lstcount)
            {
                // Closes the root element so the batch is a complete document before it is sent as
                // a CLOB.
                ssb.Append("</rows>");
                cmd = new OracleCommand();
                cmd.Transaction = transaction;
                cmd.Connection = sqlConnection;
                cmd.Parameters.Add("p_XMLData", OracleDbType.Clob).Value = ssb.ToString();
                ClsOracleDataBase.GetDataSetTransaction("SweepOnAccountsBulk", cmd);
                // Because ssb is passed by ref, this replaces the caller's builder, so the next
                // row starts a new "<rows>" document rather than extending the one just sent.
                ssb = new System.Text.StringBuilder();
                ssb.Append("<rows>");
            }
        }

        /// <summary>
        /// Reads CurrentBalance from the first row of the GetParentAccountBalance cursor. The
        /// transaction is optional here, so the balance can also be read outside a sweep.
        /// </summary>
        public double GetParentAccountBalance(int parentAccountID, OracleConnection sqlConnection, OracleTransaction transaction)
        {
            double Balance = 0;
            cmd = new OracleCommand();
            if (transaction != null)
            {
                cmd.Transaction = transaction;
            }
            cmd.Connection = sqlConnection;
            cmd.Parameters.Add("p_ParentAccountId", OracleDbType.Int32).Value = parentAccountID;
            cmd.Parameters.Add("cur", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            DataTable dt = ClsOracleDataBase.GetDataTableTransaction("GetParentAccountBalance", cmd, "");
            Balance = Convert.ToDouble(dt.Rows[0]["CurrentBalance"]);
            return Balance;
        }

        /// <summary>
        /// Creates or updates the sweep header for an account link and returns the SweepId found in
        /// the first row of the returned cursor.
        /// </summary>
        public int UpdateSweepMaster(int AcLinkId, bool IsReverseSweep, OracleConnection sqlConnection, OracleTransaction transaction, int UserId)
        {
            int SweepId;
            string result = string.Empty;
            cmd = new OracleCommand();
            cmd.Transaction = transaction;
            cmd.Connection = sqlConnection;
            cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = UserId;
            cmd.Parameters.Add("p_AcLinkId", OracleDbType.Int32).Value = AcLinkId;
            cmd.Parameters.Add("p_IsReverseSweep", OracleDbType.Int32).Value = IsReverseSweep;
            cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            DataTable dt = ClsOracleDataBase.GetDataTableTransaction("UpdateSweepMaster", cmd, "");
            SweepId = Convert.ToInt32(dt.Rows[0][("SweepId")]);
            return SweepId;
        }

        /// <summary>
        /// Records one leg of a sweep under SweepId and returns the new TransactionId from the
        /// first cursor row.
        /// </summary>
        public int UpdateSweepTracking(int SweepId, int accountRelationId, int fromAccountId, int toAccountId, string sweepMethod, bool isOverdraft, string transactionType, OracleConnection sqlConnection, OracleTransaction transaction)
        {
            int TransactionId;
            string result = string.Empty;
            cmd = new OracleCommand();
            cmd.Transaction = transaction;
            cmd.Connection = sqlConnection;
            cmd.Parameters.Add("p_SweepId", OracleDbType.Int32).Value = SweepId;
            cmd.Parameters.Add("p_AccountRelaitonId", OracleDbType.Int32).Value = accountRelationId;
            cmd.Parameters.Add("p_FromAccountId", OracleDbType.Int32).Value = fromAccountId;
            cmd.Parameters.Add("p_ToAccountId", OracleDbType.Int32).Value = toAccountId;
            cmd.Parameters.Add("p_SweepMethod", OracleDbType.Varchar2).Value = sweepMethod;
            cmd.Parameters.Add("p_IsOverdraft", OracleDbType.Int32).Value = isOverdraft;
            // The transfer type is sent as a short code. "NEFT" becomes "n", "RTGS" becomes "r"
            // and "Fund Transfer" becomes "ft", matched exactly and case-sensitively. Any other
            // value, null included, is sent as an empty string.
            cmd.Parameters.Add("p_TransType", OracleDbType.Varchar2).Value = (transactionType == "NEFT" ? "n" : transactionType == "RTGS" ? "r" : transactionType == "Fund Transfer" ? "ft" : "");
            // The user id comes from the instance field _UserId rather than a parameter, so it
            // must be set on this object before the call.
            cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = _UserId;
            cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            DataTable dt = ClsOracleDataBase.GetDataTableTransaction("UpdateSweepTracking", cmd, "");
            TransactionId = Convert.ToInt32(dt.Rows[0][("TransactionId")]);
            return TransactionId;
        }

        /// <summary>
        /// Writes the outcome of a tracking row. Callers can pass only the message, and the other
        /// fields then go as empty strings, -1 for both after-balances and null for refNo.
        /// </summary>
        public void UpdateSweepTrackingMessage(int transactionId, string message, OracleConnection sqlConnection, OracleTransaction transaction, string transctionStatus = "", string postingStatus = "", string rejectResonDesc = "", string rejectResonCode = "", string stanId = "", Double finFromAcAfterBalance = -1, Double finToAcAfterBalance = -1, string refNo = null)
        {
            string result = string.Empty;
            cmd = new OracleCommand();
            cmd.Transaction = transaction;
            cmd.Connection = sqlConnection;
            cmd.Parameters.Add("p_TransactionId", OracleDbType.Int32).Value = transactionId;
            cmd.Parameters.Add("p_message", OracleDbType.Varchar2).Value = message;
            cmd.Parameters.Add("p_transctionStatus", OracleDbType.Varchar2).Value = transctionStatus;
            cmd.Parameters.Add("p_postingStatus", OracleDbType.Varchar2).Value = postingStatus;
            cmd.Parameters.Add("p_rejectResonDesc", OracleDbType.Varchar2).Value = rejectResonDesc;
            cmd.Parameters.Add("p_rejectResonCode", OracleDbType.Varchar2).Value = rejectResonCode;
            cmd.Parameters.Add("p_stanId", OracleDbType.Varchar2).Value = stanId;
            cmd.Parameters.Add("p_finFromAccountAfterBal", OracleDbType.Double).Value = finFromAcAfterBalance;
            cmd.Parameters.Add("p_finToAccountAfterBal", OracleDbType.Double).Value = finToAcAfterBalance;
            cmd.Parameters.Add("p_refNo", OracleDbType.Varchar2).Value = refNo;
            ClsOracleDataBase.GetDataSetTransaction("UpdateSweepTrackingMessage", cmd);
        }

        /// <summary>
        /// Adds a sweep interest entry through AddAccountSweepIntrest. The rate is read from
        /// configuration on every call.
        /// </summary>
        public void CalculateIntrestOnSweep(int TransactionId, string intrestType, OracleConnection sqlConnection, OracleTransaction transaction)
        {
            //get interest rate from config file
            double _IntrestRate = Convert.ToDouble(System.Configuration.ConfigurationManager.AppSettings["IntrestOnSweep"]);
            cmd = new OracleCommand();
            cmd.Transaction = transaction;
            cmd.Connection = sqlConnection;
            cmd.Parameters.Add("p_TransactionId", OracleDbType.Int32).Value = TransactionId;
            cmd.Parameters.Add("p_IntrestType", OracleDbType.Varchar2).Value = intrestType;
            cmd.Parameters.Add("p_IntrestRate", OracleDbType.Double).Value = _IntrestRate;
            ClsOracleDataBase.GetDataSetTransaction("AddAccountSweepIntrest", cmd);
        }

        /// <summary>
        /// Follows the same batching scheme as SweepBulk, with its own builder and counter. Here
        /// the rate comes from the caller instead of configuration, and each batch goes to
        /// AddAccountSweepIntrestBulk.
        /// </summary>
        public void CalculateIntrestOnSweepBulk(ref System.Text.StringBuilder sbi, ref int cnti, int lstcount, int transactionId, double intrestRate, string IntrestType, OracleConnection sqlConnection, OracleTransaction transaction)
        {
            sbi.Append("<xmldata> <TransactionId>" + transactionId.ToString() + "</TransactionId><IntrestType>" + IntrestType + "</IntrestType><IntrestRate>" + intrestRate.ToString() + "</IntrestRate></xmldata>");
            if (cnti % 1000 == 0 || cnti == lstcount)
            {
                sbi.Append("</rows>");
                cmd = new OracleCommand();
                cmd.Transaction = transaction;
                cmd.Connection = sqlConnection;
                cmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = sbi.ToString();
                ClsOracleDataBase.GetDataSetTransaction("AddAccountSweepIntrestBulk", cmd);
                sbi = new System.Text.StringBuilder();
                sbi.Append("<rows>");
            }
        }

        /// <summary>
        /// Unlike the other writers, this method opens its own connection and transaction, queues
        /// the given account links for the trigger point, commits, and then closes the connection.
        /// </summary>
        public void AddSweepListToServiceTable(string triggerPoint, string frequency, string AccLinkIdList = "")
        {
            var conn = ClsOracleDataBase.getConnection();
            conn.Open();
            OracleTransaction transaction = conn.BeginTransaction();
            try
            {
                cmd = new OracleCommand();
                cmd.Connection = conn;
                cmd.Transaction = transaction;
                cmd.Parameters.Add("p_triggerPoint", OracleDbType.Varchar2).Value = triggerPoint;
                // An empty link list becomes a single id of 0 in the XML. For example, "" becomes
                // one AcLinkId element holding 0.
                cmd.Parameters.Add("p_AcLinkIdList", OracleDbType.Clob).Value = GetAcLinkXmlPath(AccLinkIdList);
                DataTable dt = ClsOracleDataBase.GetDataTableTransaction("AddSweepAccountListToServiceTbl", cmd, "AccountMaster");
                // The commit happens only after the procedure returns. If the call throws, the
                // exception is rethrown and the work is never committed.
                transaction.Commit();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            conn.Close();
        }

        /// <summary>
        /// Turns a comma-separated id string into a rows document. For example, "12,15" gives
        /// "&lt;rows&gt;&lt;AcLinkIdList&gt;
        /// &lt;AcLinkId&gt;12&lt;/AcLinkId&gt;&lt;/AcLinkIdList&gt;&lt;AcLinkIdList&gt;
        /// &lt;AcLinkId&gt;15&lt;/AcLinkId&gt;&lt;/AcLinkIdList&gt;&lt;/rows&gt;".
        /// </summary>
        public string GetAcLinkXmlPath(string AccLinkIdList)
        {
            if (string.IsNullOrEmpty(AccLinkIdList))
            { AccLinkIdList = "0"; }
            System.Text.StringBuilder ssb = new System.Text.StringBuilder();
            ssb.Append("<rows>");
            // Pieces are neither trimmed nor checked, so "12, 15" puts " 15" into the XML, and
            // "12,,15" adds an empty AcLinkId.
            string[] AccLinkIdArray = AccLinkIdList.Split(',');
            foreach (string AccLinkId in AccLinkIdArray)
            {
                ssb.Append("<AcLinkIdList> <AcLinkId>" + AccLinkId + "</AcLinkId></AcLinkIdList>");
            }
            ssb.Append("</rows>");
            return ssb.ToString();
        }
        /// <summary>
        /// Reads the frequency list without a transaction and maps each row by column name to a
        /// SweepFrequency.
        /// </summary>
        public List<SweepFrequency> GetSweepFrequencyList()
        {
            List<SweepFrequency> sweepFrequencies = new List<SweepFrequency>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("cur", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = ClsOracleDataBase.GetDataTable("GetSweepFrequencyList", cmd, "");
                if (dt.Rows.Count > 0)
                {
                    // ToList either completes or throws, so the returned list is either fully
                    // mapped or left empty.
                    sweepFrequencies = dt.Rows.Cast<DataRow>().Select(dr => new SweepFrequency
                    {
                        FrequencyId = Convert.ToInt32(dr["frequencyid"].ToString()),
                        Frequency = dr["frequencyname"].ToString(),
                        TriggerPoint = dr["triggerpoint"].ToString(),
                        NextDateApplicable = dr["nextdateapplicable"].ToString()
                    }).ToList();
                }
            }
            catch
            {
            }
            // An empty result set and any exception in the query or mapping both return an empty
            // list, so callers cannot tell them apart.
            return sweepFrequencies;
        }
    }
}
