/*
 * Flat set of six string fields for a limit call's outcome, including request and response text
 * and a reference number.
 */
namespace LMSBankApi.Services
{
    public class LimitResponse
    {
        public string status { get; set; }
        public string ErrorCode { get; set; }
        public string apirequestblob { get; set; }
        public string apiblob { get; set; }
        public string refNo { get; set; }
        public string LimitStatus { get; set; }
    }
}
