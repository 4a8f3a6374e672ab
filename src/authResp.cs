/*
 * Holds three strings. expires_in is text, so it must be parsed before any time arithmetic.
 */
using System.Web;
public class authResp
{
    public string access_token { get; set; }
    public string token_type { get; set; }
    public string expires_in { get; set; }
}
