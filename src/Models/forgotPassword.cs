/*
 * Result of a password reset check: whether the user exists, the user's id, and whether the token
 * matched, all as strings.
 */
using System.Web;

namespace LMSBankApi.Models
{
    public class forgotPassword
    {
        public string userExist { get; set; }
        public string userId { get; set; }
        public string tokenMatched { get; set; }
    }
}
