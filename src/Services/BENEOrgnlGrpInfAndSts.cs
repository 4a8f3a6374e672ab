/*
 * Four string status fields plus a StsRsnInf field created at construction, so it starts non-null.
 */
namespace LMSBankApi.Services
{
    public class BENEOrgnlGrpInfAndSts
    {
        public string OrgnlMsgId { get; set; }
        public string OrgnlPmtInfId { get; set; }
        public string OrgnlNbOfTxs { get; set; }
        public string GrpSts { get; set; }
        public BENEStsRsnInf StsRsnInf = new BENEStsRsnInf();
   
    }
}
