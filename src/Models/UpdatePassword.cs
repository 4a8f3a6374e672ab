/*
 * Pairs an int user id with a password string.
 */
using System.Web;

namespace LMSBankApi.Models
{
    public class UpdatePassword
    {
        public int UserId { get; set; }
        public string Password { get; set; }
    }
}
