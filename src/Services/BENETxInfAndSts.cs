/*
 * Per-transaction status with three strings plus Prtry and StsRsnInf objects, both created with
 * the instance so nested values can be assigned directly.
 */
namespace LMSBankApi.Services
{
    public class BENETxInfAndSts
    {
        public string OrgnlEndToEndId { get; set; }
        public string MIVIVOId { get; set; }
        public string TxSts { get; set; }
        public BENEPrtry Prtry = new BENEPrtry();
        public BENEStsRsnInf StsRsnInf = new BENEStsRsnInf();
    }
}
