/*
 * Defines three branch shapes. BranchModel is the full record, with location, audit and review
 * fields. UploadBranch is one imported row where every column is text and location is given by
 * name. BranchCreatedUpdated holds the creating or updating user with text dates.
 */
using System;

namespace LMSBankApi.Models
{
    /// <summary>
    /// Branch master record. BranchId travels AES-encrypted.
    /// </summary>
    public class BranchModel
    {
        /// <summary>
        /// Text because it carries the encrypted form of the id; the integer CurrentBranchId is a
        /// separate field.
        /// </summary>
        public string BranchId { get; set; }
        public int CurrentBranchId { get; set; }
        public string Correspondent { get; set; }
        public string BankName { get; set; }
        public string BranchName { get; set; }
        public string BranchCode { get; set; }
        public string BICCode { get; set; }
        public string IFSCCode { get; set; }
        public string MICRCode { get; set; }
        public string solId { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        /// <summary>
        /// Location appears twice, as ids and as the names Country, State and City; nothing in this
        /// class keeps the two in step.
        /// </summary>
        public int CountryId { get; set; }
        public int StateId { get; set; }
        public int CityId { get; set; }
        public string Country { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        public string District { get; set; }
        public bool IsBranchExistInAccount { get; set; }
        public bool IsBranchDisabled { get; set; }
        /// <summary>
        /// CreatedBy and UpdatedBy are text here, while Holidays stores the same fields as
        /// integers.
        /// </summary>
        public string CreatedBy { get; set; }
        public string CreatedName { get; set; }
        /// <summary>
        /// DateCreated and CreatedDate are two separate text fields, and neither one is derived
        /// from the other.
        /// </summary>
        public string DateCreated { get; set; }
        public string CreatedDate { get; set; }
        public string UpdatedBy { get; set; }
        public string UpdatedName { get; set; }
        public string UpdatedDate { get; set; }
        public string Status { get; set; }
        public string RequestType { get; set; }
        /// <summary>
        /// ReviewStatus is an integer and Status is text; nothing here links the two.
        /// </summary>
        public int ReviewStatus { get; set; }
        public int LoggedInUser { get; set; }
        public string RTGS { get; set; }
        public int BranchListCount { get; set; }
        public string msg { get; set; }
    }

    /// <summary>
    /// One row of an uploaded branch file.
    /// </summary>
    public class UploadBranch
    {
        /// <summary>
        /// UploadBranch calls this column CorrespondentBank, while BranchModel calls it
        /// Correspondent.
        /// </summary>
        public string CorrespondentBank { get; set; }
        public string BankName { get; set; }
        public string BranchCode { get; set; }
        public string BranchName { get; set; }
        public string BICCode { get; set; }
        public string IFSCCode { get; set; }
        public string MICRCode { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Country { get; set; }
        public string State { get; set; }
        public string City { get; set; }
    }

    public class BranchCreatedUpdated
    {
        public string UserName { get; set; }
        public string CreatedDate { get; set; }
        public string UpdatedDate { get; set; }
    }
}
