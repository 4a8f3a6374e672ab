/*
 * Carries one beneficiary row with identity, address, contact, bank and Aadhar data. Every member
 * is a string except reviewStatus and BeneficiarylistCount, which are ints. Dates, PIN codes,
 * account numbers and LGD codes therefore keep leading zeros and any format, and none is validated
 * here. StateLGDCode is text, whereas BeneficiaryStatelist stores its state code as an int.
 */
using System.Net.Http;
using System.Web;

namespace LMSBankApi.Models
{
    public class UploadBeneficiaryMaster
    {
        public string BeneficiaryId { get; set; }
        public string BeneficiaryTitle { get; set; }
        public string BeneficiaryName { get; set; }
        public string Address { get; set; }
        public string StateLGDCode { get; set; }
        public string StateName { get; set; }
        public string DistrictLGDCode { get; set; }
        public string DistrictName { get; set; }
        public string PinCode { get; set; }
        public string Gender { get; set; }
        public string BirthDate { get; set; }
        public string MobileNumber { get; set; }
        public string Email { get; set; }
        public string BankName { get; set; }
        public string IFSCCode { get; set; }
        public string BankAccountNumber { get; set; }
        public string AadharNumber { get; set; }
        public string CustomerId { get; set; }
        public string CustomerName { get; set; }
        public string IsActive { get; set; }
        public string Status { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string UpdatedBy { get; set; }
        public string UpdatedDate { get; set; }
        public int reviewStatus { get; set; }
        public string RequestType { get; set; }
        /// <summary>
        /// A count stored on each row, with no tie to how many rows a caller actually holds.
        /// </summary>
        public int BeneficiarylistCount { get; set; }
        public string msg { get; set; }
        public string loggedInUser { get; set; }
    }
}
