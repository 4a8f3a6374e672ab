/*
 * Carries one district's numeric id, name and code, kept as text.
 */
namespace LMSBankApi.Models
{
    public class BeneficiaryDistrictlist
    {
        public int districtlgdcodeid { get; set; }
        public string districtname { get; set; }
        public string districtlgdcode { get; set; }

    }
}
