/*
 * A plain data class describing one queued transfer: debit and credit account details, amounts,
 * status and posting fields, the file it came from, and a deduction flag. It has no logic and no
 * initializers, so every string starts null and every number starts at zero.
 */
namespace LMSBankApi.Controllers
{
    public class AdminExpenseTransactionQueue
    {
        /// <summary>
        /// A long, so this queue id has a wider range than the int fields such as fileid and
        /// currentProcessId.
        /// </summary>
        public long TransactionQueueId { get; set; }
        public string debitAcctNo { get; set; }
        public string creditAcctNo { get; set; }
        public string creditPoolAcctNo { get; set; }
        public string refNo { get; set; }
        /// <summary>
        /// The amount appears both as text here and as a double in Amount, and nothing in the class
        /// keeps the two in step.
        /// </summary>
        public string txnAmount { get; set; }
        public double Amount { get; set; }
        public string transParticular { get; set; }
        public string tranRemarks { get; set; }
        public string Remarks { get; set; }
        public string tranId { get; set; }
        public string debitIfsc { get; set; }
        public string creditIfsc { get; set; }
        public string debitAccName { get; set; }
        public string creditAccName { get; set; }
        public string creditAccCode { get; set; }
        public string creditAccAddress { get; set; }
        public double DebitAccountCurrentBalance { get; set; }
        public double DebitAmount { get; set; }
        public string creditAccEmailId { get; set; }
        public string transactionMode { get; set; }
        public string debitAccMobile { get; set; }
        public string mmid { get; set; }
        public string batchId { get; set; }
        public string creditAccMobile { get; set; }
        public string solId { get; set; }
        public string creditsolId { get; set; }
        public string creditPoolsolId { get; set; }
        public string status { get; set; }
        public int currentProcessId { get; set; }
        public string postingStatus { get; set; }
        public string moduleName { get; set; }
        public string ttoTransId { get; set; }
        /// <summary>
        /// These pool markers are strings rather than bools, so their accepted values depend
        /// entirely on what callers write into them.
        /// </summary>
        public string DebitIsNotionalPoolAccount { get; set; }
        public string CreditIsNotionalPoolAccount { get; set; }
        public string DebitNotionalAccountNumber { get; set; }
        public string CreditNotionalAccountNumber { get; set; }
        public string fileName { get; set; }
        public int fileid { get; set; }
        public string schemecode { get; set; }
        public string debitAgencyCode { get; set; }
        public string tdsMatchId { get; set; }
        /// <summary>
        /// An int flag, with tdsMatchId above as a separate text field; no link between the two is
        /// enforced here.
        /// </summary>
        public int isTds { get; set; }
    }
}
