/*
 * Flat user record with identity, contact, address, role, account, audit and review fields, and no
 * logic. RoleId holds a list of RoleClass entries, and AssociatedAcNoCustomer holds a list of
 * account mappings.
 */
using System.Collections.Generic;

namespace LMSBankApi.Models
{
    //Add User
    public class UserModel
    { 
        /// <summary>
        /// UserId is a string here, while UpdatePassword, UserCustomerList and UserRoleAccess use
        /// an int UserId, so values need converting when moving between these models.
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// Each RoleClass holds one string RoleId. Role, RoleName and RoleNames are separate
        /// strings that this type does not keep in step with the list.
        /// </summary>
        public List<RoleClass> RoleId { get; set; }
        public string Role { get; set; }
        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Password and CnfrmPassword are independent strings; this type does not compare them.
        /// </summary>
        public string Password { get; set; }
        public string CnfrmPassword { get; set; }
        public string Gender { get; set; }
        /// <summary>
        /// BirthDate and formatedBithDate are separate strings, and neither is derived from the
        /// other in this type.
        /// </summary>
        public string BirthDate { get; set; }
        public string EmailId { get; set; }
        public string MobileNumber { get; set; }
        public string AltMobileNumber { get; set; }
        public string Address { get; set; }
        public string AltAddress { get; set; }
        /// <summary>
        /// CountryId, StateId and CityId are ints that default to 0 when unset; they sit alongside
        /// the Country, State and City name strings.
        /// </summary>
        public int CountryId { get; set; }
        public int StateId { get; set; }
        public int CityId { get; set; }
        public string Country { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        public string IsActive { get; set; }
        public string Pincode { get; set; }
        public string limit { get; set; }
        public string UserType { get; set; }
        public string BankCorpUser { get; set; }
        public int BankCorporateId { get; set; }
        public string BranchUser { get; set; }
        public string BankCorporateName { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }
        public string Message { get; set; }
        public string RoleName { get; set; }
        public string ErrorMsg { get; set; }
        public string msg { get; set; }
        public string  TransactionLimit{ get; set; }
        public string CreatedDate { get; set; }
        public string DateCreated { get; set; }
        public string UpdatedDate { get; set; }
        public int UserFilterStatus { get; set; }
        public string UserCreationFileName { get; set; }
        public string UserCreationFilePath { get; set; }
        public string CreatedName { get; set; }
        public string UpdatedName { get; set; }
        public string UserTypedesc { get; set; }
        public string UserTypeName { get; set; }
        public string loggedInUser { get; set; }
        public int reviewStatus { get; set; }
        public string RoleNames { get; set; }
        public string formatedBithDate { get; set; }
     
        public string CustomerName { get; set; }
        public string BranchName { get; set; }
        public string RequestType { get; set; }
        public bool IsUserDisabled { get; set; }
        public int UserlistCount { get; set; }

        public string FinacleUserID { get; set; }
        public string AssociatedAcNo { get; set; }
        public string NetBankingLoginId { get; set; }
        public int EditedNetBankingLoginId { get; set; } // For Check edited

        /// <summary>
        /// USERLOCKED and ISDORMANT are bools, while UserMaster.userLocked in UserMasterRepository
        /// is an int.
        /// </summary>
        public bool USERLOCKED { get; set; }
        public bool ISDORMANT { get; set; }

        public List<AssociatedAcNoCustomer> AssociatedAcNoCustomer { get; set; }
        public string EmailId2 { get; set; }
        public string AdUserId { get; set; }
        public int IsMobileApp { get; set; }
        public int UserStatus { get; set; }
        /// <summary>
        /// ULBID, ULBIDS, ChildULBID and ULBChildID are four distinct string members; setting one
        /// does not set the others.
        /// </summary>
        public string ULBID { get; set; }
        public string UlbName { get; set; }
        public string ChildULBID { get; set; }
        public string UlbChildName { get; set; }
        public int UddStatus { get; set; }
        public bool ChildUser { get; set; }
        public string ULBChildID { get; set; }
        public string EMPDESIGNATION { get; set; }
        public string EMPGRADE { get; set; }
        public string ULBIDS { get; set; }
        public string IFSCCode { get; set; }
    }
}
