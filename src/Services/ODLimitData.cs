/*
 * Wraps one ODLimitTransactionStatus, and ODLimtErrorMessage holds it as Data.
 */
namespace LMSBankApi.Services
{
    public class ODLimitData
    {
        public ODLimitTransactionStatus TransactionStatus { get; set; }
    }
}
