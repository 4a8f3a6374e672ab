/*
 * Models an error payload. IFTError.Errors is a list of entries, and each entry has an ErrorCode
 * plus ErrorMessage.Data.TransactionStatus. That status's ExtendedReply.Messages is a list in
 * which each item pairs an IFTErrorCode with message text. Lists and nested objects are null until
 * assigned, so walking the chain needs a null check at every level.
 */
using System.Collections.Generic;
using System.Web;

/// <summary>
/// Stands alone: none of the other types here refers to it.
/// </summary>
public class IFTBadReq
{
    public string statusCode { get; set; }
    public string message { get; set; }
}
public class IFTErrorCode
{
    /// <summary>
    /// A bool, so it defaults to false when never set.
    /// </summary>
    public bool Mutable { get; set; }
    public string EnumValue { get; set; }
    public string Value { get; set; }
}
public class IFTErrorData
{
    public IFTErrorTransactionStatus TransactionStatus { get; set; }
}

public class IFTErrorError
{
    public string ErrorCode { get; set; }
    public IFTErrorErrorMessage ErrorMessage { get; set; }
}

public class IFTErrorErrorMessage
{
    public IFTErrorData Data { get; set; }
}

public class  IFTErrorExtendedReply
{
    public List<IFTErrorMessage> Messages { get; set; }
}

public class IFTErrorMessage
{
    public IFTErrorCode Code { get; set; }
    public string Message { get; set; }
}
public class IFTError
{
    public List<IFTErrorError> Errors { get; set; }
}
 

 
public class IFTErrorTransactionStatus
{
    public string IsOverriden { get; set; }
    public string ReplyCode { get; set; }
    public string SpReturnValue { get; set; }
    /// <summary>
    /// ReplyText is present in this status shape but absent from the success-side status types.
    /// </summary>
    public string ReplyText { get; set; }
    public string Memo { get; set; }
    public string ExternalReferenceNo { get; set; }
    public string IsServiceChargeApplied { get; set; }
    public string ErrorCode { get; set; }
    public IFTErrorExtendedReply ExtendedReply { get; set; }
    public bool FCYHangeHandlingApplied { get; set; }
}
