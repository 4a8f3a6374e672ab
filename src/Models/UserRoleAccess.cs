/*
 * UserRoleAccess holds one user, account and role triple of int ids, and UserRoleAccessClass wraps
 * a list of them.
 */
using System.Collections.Generic;

namespace LMSBankApi.Models
{
    public class UserRoleAccess
    {
        public int UserId { get; set; }
        public int AccountId { get; set; }
        public int RoleId { get; set; }
        
    }

    public class UserRoleAccessClass
    {
        public List<UserRoleAccess> UserRoleAccessDetails { get; set; }
    }
}
