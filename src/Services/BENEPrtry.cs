/*
 * Holds a single string Id; BENETxInfAndSts creates one per instance as its Prtry.
 */
namespace LMSBankApi.Services
{
    public class BENEPrtry
    {
        public string Id { get; set; }
    }
}
