/*
 * Holds one account entry as three strings: id, number and name.
 */
using System.Web;

namespace LMSBankApi.Models
{
    public class AssociatedAcList
    {
        public string accountid { get; set; }
        public string accountnumber { get; set; }
        public string accountname { get; set; }
    }
}
