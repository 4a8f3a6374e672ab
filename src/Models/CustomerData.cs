/*
 * Pairs an int customer key with a customer name string.
 */
using System.Web;

namespace LMSBankApi.Models
{
    public class CustomerData
    {
        public int CustPkId { get; set; }
        public string CustomerName { get; set; }
    }
}
