/*
 * Follows the same error-list nesting, but Data holds a Header and a TxnDet, much like
 * NeftRespData. Here TxnDet has a Description and no history list.
 */
using System.Collections.Generic;
using System.Web;

public class NEFTStatErrorData
{
    public NEFTStatErrorHeader Header { get; set; }
    public NEFTStatErrorTxnDet TxnDet { get; set; }
}

public class NEFTStatErrorError
{
    public string ErrorCode { get; set; }
    public NEFTStatErrorErrorMessage ErrorMessage { get; set; }
}

public class NEFTStatErrorErrorMessage
{
    public NEFTStatErrorData Data { get; set; }
}

public class NEFTStatErrorHeader
{
    public string TransactionStatus { get; set; }
}


public class NEFTStatError
{
    public List<NEFTStatErrorError> Errors { get; set; }
}  


public class NEFTStatErrorTxnDet
{
    public string TransactionStatus { get; set; }
    /// <summary>
    /// Description appears only in this error-side TxnDet, not in NeftRespTxnDet.
    /// </summary>
    public string Description { get; set; }
}
