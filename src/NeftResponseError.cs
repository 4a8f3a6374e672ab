/*
 * NEFTError.Errors is a list of entries. Each entry reaches, through ErrorMessage.Data, a status
 * string, an ID and a list of code and description pairs.
 */
using System.Collections.Generic;
using System.Web;

public class NEFTErrorData
{
    public string MSGSTATUS { get; set; }
    public string TXNID { get; set; }
    /// <summary>
    /// Null until assigned and possibly empty.
    /// </summary>
    public List<NEFTErrorResp> Resp { get; set; }
}

public class NEFTErrorError
{
    public string ErrorCode { get; set; }
    public NEFTErrorErrorMessage ErrorMessage { get; set; }
}

public class NEFTErrorErrorMessage
{
    public NEFTErrorData Data { get; set; }
}


public class NEFTErrorResp
{
    public string RespCode { get; set; }
    public string RespDesc { get; set; }
}

public class NEFTError
{
    public List<NEFTErrorError> Errors { get; set; }
}
