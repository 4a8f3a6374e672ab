/*
 * Carries one account-to-customer mapping with int ids, an account number string, a name and a
 * status; UserModel holds a list of these.
 */
using System.Web;

namespace LMSBankApi.Models
{
    public class AssociatedAcNoCustomer
    {
        public int CustomerId { get; set; }
        public int AccountId { get; set; }
        public string AssociatedAcNumber { get; set; }
        public int UserId { get; set; }
        public string CorporateName { get; set; }
        public int UserAccountmappingId { get; set; }
        public string Status { get; set; }
    }
}
