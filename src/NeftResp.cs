/*
 * Nests NeftResp.Data into a Header and a TxnDet, and each of these holds its own
 * TransactionStatus string with nothing keeping them equal. TxnDet also carries a list of history
 * entries. Every field in an entry is a string, including the amount, currency and value date.
 * That list is null until assigned and can hold any number of entries.
 */
using System.Collections.Generic;
using System.Web;

public class NeftRespData
{
    public NeftRespHeader Header { get; set; }
    public NeftRespTxnDet TxnDet { get; set; }
}

public class NeftRespHeader
{
    public string TransactionStatus { get; set; }
}

public class NeftRespNeftHistoryDetailList
{
    public string TxnRefno { get; set; }
    public string TxnBranch { get; set; }
    public string HostCode { get; set; }
    public string SourceCode { get; set; }
    public string NetworkCode { get; set; }
    public string DrAccNo { get; set; }
    public string DrAccType { get; set; }
    public string DrName { get; set; }
    /// <summary>
    /// The amount and the value date below are held as text, so callers must parse them before any
    /// arithmetic or date comparison.
    /// </summary>
    public string TxnAmt { get; set; }
    public string TxnCcy { get; set; }
    public string BenAccNo { get; set; }
    public string BenIfscCode { get; set; }
    public string BenCcy { get; set; }
    public string BenAccBrnch { get; set; }
    public string BenName { get; set; }
    public string TxnValueDate { get; set; }
    public string CustomerNo { get; set; }
    public string TxnStatus { get; set; }
    public string PaymentType { get; set; }
    public string AuthStatus { get; set; }
    public string InitiateChannel { get; set; }
    /// <summary>
    /// UtrRefNo shares its name with a property on FundTranResponse; nothing here copies the value
    /// between the two.
    /// </summary>
    public string UtrRefNo { get; set; }
}



public class NeftResp
{
    public NeftRespData Data { get; set; }
    
}


public class NeftRespTxnDet
{
    public string TransactionStatus { get; set; }
    /// <summary>
    /// Null until assigned; when it is set it may be empty, so indexing the first entry needs a
    /// count check.
    /// </summary>
    public List<NeftRespNeftHistoryDetailList> NeftHistoryDetailList { get; set; }
}
