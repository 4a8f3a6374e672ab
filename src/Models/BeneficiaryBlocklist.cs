/*
 * Carries one block's numeric id, name and text-valued code.
 */
namespace LMSBankApi.Models
{
    public class BeneficiaryBlocklist
    {
        public int blocklgdcodeid { get; set; }
        public string blockname { get; set; }
        public string blocklgdcode { get; set; }

    }
}
