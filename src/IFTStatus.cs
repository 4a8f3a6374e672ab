/*
 * Mirrors the IFTError nesting: a list of errors, each with ErrorCode and
 * ErrorMessage.Data.TransactionStatus. Unlike IFTErrorTransactionStatus, this status has no Memo
 * or ExternalReferenceNo. Its ExtendedReply type declares no members, so it holds no messages.
 */
using System.Collections.Generic;
using System.Web;

public class IFTStatErrorData
{
    public IFTStatErrorTransactionStatus TransactionStatus { get; set; }
}

public class IFTStatErrorError
{
    public string ErrorCode { get; set; }
    public IFTStatErrorErrorMessage ErrorMessage { get; set; }
}

public class IFTStatErrorErrorMessage
{
    public IFTStatErrorData Data { get; set; }
}

/// <summary>
/// Has no members, so it carries no detail.
/// </summary>
public class IFTStatErrorExtendedReply
{
}

public class IFTStatError
{
    /// <summary>
    /// Null until assigned; it may hold zero or more errors.
    /// </summary>
    public List<IFTStatErrorError> Errors { get; set; }
}


public class IFTStatErrorTransactionStatus
{
    public string IsOverriden { get; set; }
    public string ReplyCode { get; set; }
    public string SpReturnValue { get; set; }
    public string ReplyText { get; set; }
    public string IsServiceChargeApplied { get; set; }
    public string ErrorCode { get; set; }
    public IFTStatErrorExtendedReply ExtendedReply { get; set; }
    public bool FCYHangeHandlingApplied { get; set; }
}
