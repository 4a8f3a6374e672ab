/*
 * Holds one beneficiary record as a flat set of mostly string properties with no validation, so
 * ids, dates, codes and flags such as IsActive are kept exactly as assigned.
 */
namespace LMSBankApi.Models
{
    public class BeneficiaryMaster
    {
        public string BeneficiaryId { get; set; }
        public string BeneficiaryTitle { get; set; }
        public string BeneficiaryName { get; set; }
        public string Address { get; set; }
        /// <summary>
        /// LGD codes are strings here but int in the Account lookup rows, so matching them needs a
        /// conversion, and that conversion drops leading zeros.
        /// </summary>
        public string StateLGDCode { get; set; }
        public string StateName { get; set; }
        public string DistrictLGDCode { get; set; }
        public string DistrictName { get; set; }
        public string BlockLGDCode { get; set; }
        public string BlockName { get; set; }
        public string PanchayatLGDCode { get; set; }
        public string PanchayatName { get; set; }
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
        public string CreatedId { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string UpdatedId { get; set; }
        public string UpdatedBy { get; set; }
        public string UpdatedDate { get; set; }
        /// <summary>
        /// reviewStatus and BeneficiarylistCount are the only int properties, and both are 0 on a
        /// new instance.
        /// </summary>
        public int reviewStatus { get; set; }
        /// <summary>
        /// Affidavit and its file name and file path are three separate strings, and nothing here
        /// keeps them consistent.
        /// </summary>
        public string Affidavit { get; set; }
        public string AffidavitfileName { get; set; }
        public string AffidavitfilePath { get; set; }
        public string RequestType { get; set; }
        public int BeneficiarylistCount { get; set; }
        public string msg { get; set; }
        public string loggedInUser { get; set; }
    }
}
