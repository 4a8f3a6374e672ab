/*
 * A separate error shape with a numeric status code and message text.
 */
namespace LMSBankApi.Services
{
    public class ODLimitErrorBadReq
    {
        public int statusCode { get; set; }
        public string message { get; set; }
    }
}
