/*
 * Defines two customer shapes. UploadCustomer is one imported row. CustomerCreatedUpdated holds
 * the creating or updating user with text dates.
 */
namespace LMSBankApi.Models
{
    /// <summary>
    /// One row of an imported customer file; every column arrives as text.
    /// </summary>
    public class UploadCustomer
    {
        /// <summary>
        /// CustomerId is text in upload rows.
        /// </summary>
        public string CustomerId { get; set; }
        public string BranchName { get; set; }
        public string CustomerName { get; set; }
        public string GSTIN { get; set; }
        public string CorporationCode { get; set; }
        /// <summary>
        /// Kept as text; nothing here parses this date or checks its format.
        /// </summary>
        public string DateOfEstablishment { get; set; }
        public string ContactPerson { get; set; }
        public string MobileNumber { get; set; }
        public string Email { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Location is given by name, not by id.
        /// </summary>
        public string Country { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        public string ZipCode { get; set; }
    }

    public class CustomerCreatedUpdated
    {
        public string UserName { get; set; }
        public string CreatedDate { get; set; }
        public string UpdatedDate { get; set; }
    }
}
