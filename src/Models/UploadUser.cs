/*
 * Defines three user shapes. UploadUser is one imported row. UserCreatedUpdated holds the creating
 * or updating user with text dates. The class to pairs a user name with a token.
 */
namespace LMSBankApi.Models
{
    /// <summary>
    /// One row of an imported user file; every column arrives as text.
    /// </summary>
    public class UploadUser
    {
        /// <summary>
        /// Status is the first column of the row and, like every column here, is text.
        /// </summary>
        public string Status { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Password { get; set; }
        public string Gender { get; set; }
        public string BirthDate { get; set; }
        public string EmailId { get; set; }
        public string MobileNumber { get; set; }
        public string OtherNumber { get; set; }
        /// <summary>
        /// Held as text, so a value such as "50000" is not checked as a number here.
        /// </summary>
        public string TransactionLimit { get; set; }
        public string Role { get; set; }
        public string UserType { get; set; }
        public string FinacleUserID { get; set; }
        /// <summary>
        /// BankCorpUser and BranchUser are text, not booleans.
        /// </summary>
        public string BankCorpUser { get; set; }
        public string BranchUser { get; set; }
        public string AssociatedAccountNumber { get; set; }
    }

    public class UserCreatedUpdated
    {
        public string UserName { get; set; }
        public string CreatedDate { get; set; }
        public string UpdatedDate { get; set; }
    }

    /// <summary>
    /// User name and token passed to UpdateTokenInDb.
    /// </summary>
    public class to
    {
        /// <summary>
        /// Both members are lower camel case, unlike most models here.
        /// </summary>
        public string userName { get; set; }
        public string token { get; set; }
    }
}
