/*
 * One error entry: a string code and a nested ODLimtErrorMessage that carries status data.
 */
namespace LMSBankApi.Services
{
    public class ODLimitError
    {
        public string ErrorCode { get; set; }
        public ODLimtErrorMessage ErrorMessage { get; set; }
    }
}
