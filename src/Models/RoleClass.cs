/*
 * Two single-string holders: RoleClass with a RoleId, and UserMapped with Ids.
 */
namespace LMSBankApi.Models
{
    public class RoleClass
    {
        public string RoleId { get; set; }
    }

    public class UserMapped
    {
        public string Ids { get; set; }
    }
}
