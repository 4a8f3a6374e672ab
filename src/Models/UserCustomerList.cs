/*
 * Wraps a list of UserCustomerModel items together with int user and customer ids and a message
 * string.
 */
using System.Collections.Generic;

namespace LMSBankApi.Models
{
    public class UserCustomerList
    {
        public List<UserCustomerModel> UserCustomerlist { get; set; }
        public int UserId { get; set; }
        public int CustomerId { get; set; }
        public string msg { get; set; }
        
    }
}
