/*
 * Carries one customer entry as three strings: key, name and id.
 */
namespace LMSBankApi.Models
{
    public class BeneficiaryMasterCustomerList
    {
        public string CustPkId { get; set; }
        public string Customername { get; set; }
        public string CustomerId { get; set; }
    }
}
