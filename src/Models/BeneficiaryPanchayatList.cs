/*
 * Carries one panchayat's numeric id, name and code, kept as text.
 */
namespace LMSBankApi.Models
{
    public class BeneficiaryPanchayatList
    {
        public int panchayatLGDCodeid { get; set; }
        public string panchayatName { get; set; }
        public string panchayatLGDCode { get; set; }
    }
}
