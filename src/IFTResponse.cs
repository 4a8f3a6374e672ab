/*
 * Models a nesting from IFTResp.Data to a status object. Data also holds a plain string beside
 * that object. The status type carries the same fields as TransactionStatusIFT minus Memo. Its
 * ExtendedReply type declares no members.
 */
using System.Web;

public class IFTRespData
{
    public IFTRespTransactionStatus TransactionStatus { get; set; }
    /// <summary>
    /// A plain string held next to the structured TransactionStatus; nothing links the two values.
    /// </summary>
    public string TransactionstatusBasedOnTheUserReferenceNumber { get; set; }
}

public class IFTRespExtendedReply
{ 
}
public class IFTResp
{
    public IFTRespData Data { get; set; }

    
}

public class IFTRespTransactionStatus
{
    public string IsOverriden { get; set; }
    public string ReplyCode { get; set; }
    public string SpReturnValue { get; set; }
    public string ExternalReferenceNo { get; set; }
     
    public string IsServiceChargeApplied { get; set; }
    public string ErrorCode { get; set; }
    public IFTRespExtendedReply ExtendedReply { get; set; }
    /// <summary>
    /// Defaults to false when unset, the same as an explicit false.
    /// </summary>
    public bool FCYHangeHandlingApplied { get; set; }
}
