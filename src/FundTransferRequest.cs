/*
 * Bundles the details of a single transfer as flat string properties with no behaviour or
 * validation. Debit and credit sides appear as mirrored pairs of properties. Several reference and
 * status values sit side by side as independent properties, and nothing here keeps them in step.
 */
using System.Web;

public class FundTransferRequest
{
    public string reqMsgId { get; set; }
    public string debitAcctNo { get; set; }
    public string creditAcctNo { get; set; }
    /// <summary>
    /// The amount is held as text, so nothing here checks that it is numeric or positive; any
    /// arithmetic has to parse it first.
    /// </summary>
    public string txnAmount { get; set; }
    /// <summary>
    /// refNo and refNumber are separate properties; setting one leaves the other untouched.
    /// </summary>
    public string refNo { get; set; }
    public string transParticular { get; set; }
    public string tranRemarks { get; set; }
    public string lmsCreditTran { get; set; }
    public string creditIfsc { get; set; }
    public string debitIfsc { get; set; }
    public string rejectReasonCode { get; set; }
    public string rejectReasonDesc { get; set; }
    public string debitStatus { get; set; }
    public string creditStatus { get; set; }
    public string tranId { get; set; }
    public string stanId { get; set; }
    public string debitSolId { get; set; }
    public string creditSolId { get; set; }
    /// <summary>
    /// The credit_ and debit_ groups below use the same three fields per side, so a change to one
    /// side usually needs the same change on the other.
    /// </summary>
    public string credit_accClsFlag { get; set; }
    public string credit_freezCode { get; set; }
    public string credit_accountStatus { get; set; }
    public string debit_accClsFlag { get; set; }
    public string debit_freezCode { get; set; }
    public string debit_accountStatus { get; set; }
    public string tTUMFileName { get; set; }
    public string tran_Type { get; set; }
    public string creditAccName { get; set; }
    public string debitAccName { get; set; }
    public string timestamp { get; set; }
    public string TransactionQueueId { get; set; }
    public string transactionMode { get; set; }
    /// <summary>
    /// status and postingStatus are independent strings with no rule tying them together.
    /// </summary>
    public string status { get; set; }
    public string postingStatus { get; set; }
    public string batchId { get; set; }
    public string moduleName { get; set; }
    public string refNumber { get; set; }
    /// <summary>
    /// These pool fields sit alongside refNo, tranId and stanId but are stored separately, so both
    /// sets must be filled when both are needed.
    /// </summary>
    public string poolrefNo { get; set; }
    public string pooltranId { get; set; }
    public string poolstanId { get; set; }
    public string TransRef { get; set; }
}
