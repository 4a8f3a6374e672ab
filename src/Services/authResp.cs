/*
 * Token response fields; expires_in is a string, so it needs parsing before it can be used as a
 * number.
 */
namespace LMSBankApi.Services
{
    public class authResp
    {
        public string access_token { get;set; }
        public string token_type { get; set; }
        public string expires_in { get; set; }
    }
}
