/*
 * Carries one state's id, name and code, the code stored as an integer.
 */
namespace LMSBankApi.Models
{
    public class BeneficiaryStatelist
    {
        public int statelgdcodeid { get; set; }
        public string statename { get; set; }
        public int statelgdcode { get; set; }
    }
}
