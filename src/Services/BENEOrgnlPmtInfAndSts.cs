/*
 * Wraps one BENETxInfAndSts that is created with the object, so TxInfAndSts starts non-null.
 */
namespace LMSBankApi.Services
{
    public class BENEOrgnlPmtInfAndSts
    {
        public BENETxInfAndSts TxInfAndSts = new BENETxInfAndSts();

    }
}
