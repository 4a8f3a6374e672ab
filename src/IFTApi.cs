/*
 * Describes a three-level nesting. IFTAPI.Data holds an ITFData, whose TransactionStatus holds the
 * reply strings and an ExtendedReplyIFT. Every level is null until assigned, so callers must check
 * each step.
 */
using System.Web;

public class IFTAPI
{ 
    public ITFData Data { get; set; }
}

public  class ITFData
{
    public TransactionStatusIFT TransactionStatus { get; set; }
}
/// <summary>
/// Declares no members, so an instance carries no data.
/// </summary>
public  class ExtendedReplyIFT
{
     
}

public  class TransactionStatusIFT
{
    public string IsOverriden { get; set; }
    public string ReplyCode { get; set; }
    public string SpReturnValue { get; set; }
    public string Memo { get; set; }
    public string ExternalReferenceNo { get; set; }
    public string IsServiceChargeApplied { get; set; }
    public string ErrorCode { get; set; }
    public ExtendedReplyIFT ExtendedReply { get; set; }
    /// <summary>
    /// The only non-string field; it defaults to false, so an unset value looks the same as an
    /// explicit false.
    /// </summary>
    public bool FCYHangeHandlingApplied { get; set; }
}
