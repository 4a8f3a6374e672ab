/*
 * NEFTAPI.Data holds header-style strings plus a list of code and description pairs. That list is
 * null until assigned.
 */
using System.Collections.Generic;
using System.Web;

public class NEFTData
{
    public string HostCode { get; set; }
    public string TxnRefNo { get; set; }
    public string BranchCode { get; set; }
    public string MessageStatus { get; set; }
    /// <summary>
    /// MessageStatus and MSGSTATUS are distinct properties; setting one does not fill the other.
    /// </summary>
    public string MSGSTATUS { get; set; }
    public string TXNID { get; set; }
    public List<NEFTResp> Resp { get; set; }
}
public class NEFTResp
{
    public string RespCode { get; set; }
    public string RespDesc { get; set; }
}
public class NEFTAPI
{
    public NEFTData Data { get; set; }
}
