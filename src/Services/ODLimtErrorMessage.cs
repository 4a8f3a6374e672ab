/*
 * Holds the ODLimitData nested inside each ODLimitError message.
 */
namespace LMSBankApi.Services
{
    public class ODLimtErrorMessage
    {
        public ODLimitData Data { get; set; }
    }
}
