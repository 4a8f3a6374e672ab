/*
 * Carries seven string properties and no logic; each one stays null until something assigns it.
 */
using System.Web;

public class FundTranResponse
{
    public string status { get; set; }
    public string transactionStatus { get; set; }
    public string apirequestblob { get; set; }
    public string apiblob { get; set; }
    public string refNo { get; set; }
    public string UtrRefNo { get; set; }
    public string TranRefNo { get; set; }
}
