/*
 * Data shapes for payees: the full payee record with bank, tax and contact details, the members of
 * a joint account, and one row from an uploaded payee file.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace LMSBankApi.Models
{
    /// <summary>
    /// A payee together with its review and approval state and the access flags of the user viewing
    /// it.
    /// </summary>
    public class Payee
    {
        public int PayeeId { get; set; }
        public string PayeeTitle { get; set; }
        public string PayeeName { get; set; }
        public string PayeeType { get; set; }
        public string AadharNumber { get; set; }
        public string AccountNumber { get; set; }
        public string BankName { get; set; }
        public string IFSCCode { get; set; }
        public string PAN { get; set; }
        public string TAN { get; set; }
        public string GSTIN { get; set; }
        public string MobileNumber { get; set; }
        public string EmailId { get; set; }
        public string Address { get; set; }
        /// <summary>
        /// IsDelete, ReviewStatus and IsLastApproved are Decimal, not the int or bool used for
        /// flags elsewhere.
        /// </summary>
        public Decimal IsDelete { get; set; }
        public string PayeeStatus { get; set; }
        public Decimal ReviewStatus { get; set; }
        public string RequestType { get; set; }
        public string UserName { get; set; }
        public string CreatedDate { get; set; }
        public string DateCreated { get; set; }
        public string UpdatedBy { get; set; }
        public string UpdatedName { get;set;}
        public string UpdatedDate { get; set; }
        public Decimal IsLastApproved { get; set; }
        /// <summary>
        /// adminAccess and checkerAccess describe the viewing user, not the payee.
        /// </summary>
        public bool adminAccess { get; set; }
        public bool checkerAccess { get; set; }
        public String msg { get; set; }
        public string userId { get; set; }
        /// <summary>
        /// filterStatus and PayeeListCount serve list requests and list results rather than a
        /// single payee.
        /// </summary>
        public int filterStatus { get; set; }
        public int PayeeListCount { get; set; }
        public int CreatedBy { get; set; }
        public string JobCardNumber { get; set; }
        public string FatherName { get; set; }
        public string WardId { get; set; }
        public int Status { get; set; }
        public int StatusNumber { get; set; }
        public string AccountType { get; set; }
        /// <summary>
        /// Holder names for a joint account; each member carries its own delete flag.
        /// </summary>
        public List<PayeeJointMembers> JointMembers { get; set; }
    }
    public class PayeeJointMembers
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Isdelete { get; set; }
    }
    /// <summary>
    /// One uploaded row, in which a single column carries either a mobile number or an IFSC code.
    /// </summary>
    public class UploadPayee
    {
        public string MobileOrIFSC { get; set; }
        public string PayeeName { get; set; }
        public string PayeeAccountNumber { get; set; }
        public string PayeeAccountType { get; set; }
        /// <summary>
        /// Serial number of the row in the upload.
        /// </summary>
        public int SrNO { get; set; }
        public string RefNo { get; set; }
        public string MMID { get; set; }

    }
}
