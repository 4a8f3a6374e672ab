/*
 * Turns sweep results into XML batches and sends each batch to an Oracle stored procedure. It also
 * keeps a per-account list of projected balances for sweeps that are only simulated. Callers hold
 * the StringBuilder, which must start with "<rows>", and advance the counter between calls. Each
 * flush reuses the class-level cmd field. The projected balances live in the shared
 * lstTempBalanceDetails list.
 */
using LMSBankApi.DAL;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Web.Http;
using System.Web;
using System.Data.SqlClient;
using System.Net.Mail;

namespace LMSBankApi.OracleServices
{
    public partial class AccountLinkOrclBAL
    {
        /// <summary>
        /// Appends one sweep result as an xmldata element to the shared batch; sb is passed by ref
        /// because it is replaced after each flush. The error message and reject description are escaped; other values are concatenated as is.
        /// </summary>
        private void UpdateSweepTrackingBulk(ref StringBuilder sb, ref int cnt, int listCount, string TransactionId, string debitAccId,
           string creditAccId, string sweepMethod, string isNegative, string StructureType, string errorMessage, string lmsFromAcAfterBalance,
           string lmsToAcAfterBalance, OracleConnection sqlConnection, OracleTransaction sqlTransaction, string transctionStatus = "", string postingStatus = "",
           string rejectResonDesc = "", string rejectResonCode = "", string stanId = "", string finFromAcAfterBalance = "", string finToAcAfterBalance = "", string refNo = "")
        {
            // StructureType maps to a short code: "NEFT" becomes "n", "RTGS" becomes "r", "Fund
            // Transfer" becomes "ft" and "IMPS" becomes "i". Any other value, including null,
            // leaves the element empty.
            sb.Append("<xmldata> <transactionId>" + TransactionId + "</transactionId><debitAccId>" + debitAccId + "</debitAccId><creditAccId>" + creditAccId + "</creditAccId>" +
                "<sweepMethod>" + sweepMethod + "</sweepMethod><isNegative>" + isNegative + "</isNegative><structureType>" + (StructureType == "NEFT" ? "n" : StructureType == "RTGS" ? "r" : StructureType == "Fund Transfer" ? "ft" : StructureType == "IMPS" ? "i" : "") + "</structureType><errorMessage>" + SecurityElement.Escape(errorMessage) + "</errorMessage>" +
                "<transctionStatus>" + transctionStatus + "</transctionStatus><postingStatus>" + postingStatus + "</postingStatus>" +
                "<rejectResonDesc>" + SecurityElement.Escape(rejectResonDesc) + "</rejectResonDesc><rejectResonCode>" + rejectResonCode + "</rejectResonCode><stanId>" + stanId + "</stanId>" +
                "<finFromAcAfterBalance>" + finFromAcAfterBalance + "</finFromAcAfterBalance><finToAcAfterBalance>" + finToAcAfterBalance + "</finToAcAfterBalance>" +
                "<lmsFromAcAfterBalance>" + lmsFromAcAfterBalance + "</lmsFromAcAfterBalance><lmsToAcAfterBalance>" + lmsToAcAfterBalance + "</lmsToAcAfterBalance>" +
                "<refNo>" + refNo + "</refNo></xmldata>");

            // The counter is read here but not changed, so the caller must increment it. For
            // example, with listCount 2500 the batch is sent at 1000, 2000 and 2500. With
            // listCount 2000 both conditions hold on the same call, but it flushes only once.
            if (cnt % 1000 == 0 || cnt == listCount)
            {
                sb.Append("</rows>");
                cmd = new OracleCommand();
                cmd.Transaction = sqlTransaction;
                cmd.Connection = sqlConnection;
                // The whole batch goes to the procedure as a single CLOB parameter rather than as
                // one call per row.
                cmd.Parameters.Add("p_XMLData", OracleDbType.Clob).Value = sb.ToString();
                ClsOracleDataBase.GetDataTableTransaction("UpdateSweepTrackingBulk", cmd, "");
                // The caller's builder is replaced and reopened with "<rows>", so the next
                // appended element lands inside a fresh root.
                sb = new StringBuilder();
                sb.Append("<rows>");
            }
        }

        /// <summary>
        /// New balances come from the balances passed in, not from earlier list entries. For
        /// example, from 500, to 100 and amount 200 give 300 for both accounts.
        /// </summary>
        private void performTempSweep(double sweepamount, string fromAccountNumber, string toAccountNumber, double fromAccountBalance, double toAccountBalance)
        {
            addToTempSweepList(fromAccountNumber, fromAccountBalance, fromAccountBalance - sweepamount);
            addToTempSweepList(toAccountNumber, toAccountBalance, toAccountBalance + sweepamount);
        }
        private void addToTempSweepList(string AccountNumber, double currentBal, double amount)
        {
            // Account numbers must match exactly. If there are duplicates, only the first entry is
            // used.
            TmpBalanceDetails obj = lstTempBalanceDetails.Where(i => i.AccountNumber == AccountNumber).FirstOrDefault();
            if (obj == null)
            {
                obj = new TmpBalanceDetails();
                lstTempBalanceDetails.Add(obj);
            }
            obj.AccountNumber = AccountNumber;
            // The balance is overwritten, not added, so a repeated account keeps only its latest
            // figure.
            obj.AccountBalance = amount;
        }
    }
}
