/*
 * Pair of strings, Cd and AddtlInf, nested inside BENEStsRsnInf as its Rsn.
 */
namespace LMSBankApi.Services
{
    public class BENERsn
    {
        public string Cd { get; set; }
        public string AddtlInf { get; set; }
    }
}
