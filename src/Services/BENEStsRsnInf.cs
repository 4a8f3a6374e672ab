/*
 * Wraps one BENERsn created at construction, so Rsn.Cd can be set without a null check.
 */
namespace LMSBankApi.Services
{
    public class BENEStsRsnInf
    {
        public BENERsn Rsn = new BENERsn();
    }
}
