/*
 * Defines plain property holders for a payee record, its joint members and one upload row, with no
 * validation or logic, so each value is kept exactly as assigned. An AOEandIECPayee owns a list of
 * JointMembers, while UploadAOEandIECPayee is a separate flat row with its own smaller field set.
 */
using System.Collections.Generic;
using System.Web;

namespace LMSBankApi.Models
{
    public class AOEandIECPayee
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
        /// IsDelete, ReviewStatus and IsLastApproved are decimal, unlike the int Status and
        /// PayeeStatusNumber below; copying one into an int needs an explicit cast that drops the
        /// fraction, e.g. 1.5m becomes 1.
        /// </summary>
        public decimal IsDelete { get; set; }
        public string PayeeStatus { get; set; }
        public decimal ReviewStatus { get; set; }
        public string RequestType { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// CreatedDate and DateCreated are both free-form strings that nothing here parses, so
        /// their format is whatever the assigning code supplies.
        /// </summary>
        public string CreatedDate { get; set; }
        public string DateCreated { get; set; }
        public string UpdatedBy { get; set; }
        public string UpdatedName { get; set; }
        public string UpdatedDate { get; set; }
        public decimal IsLastApproved { get; set; }
        public bool adminAccess { get; set; }
        public bool checkerAccess { get; set; }
        public string msg { get; set; }
        public string userId { get; set; }
        public int filterStatus { get; set; }
        public int AOEandIECPayeeListCount { get; set; }
        public int CreatedBy { get; set; }
        public string OtherPayeeType { get; set; }
        public string JobCardNumber { get; set; }
        public string FatherName { get; set; }
        public string WardId { get; set; }
        public int Status { get; set; }
        public int PayeeStatusNumber { get; set; }
        public string AccountType { get; set; }
        /// <summary>
        /// Null on a new instance because it has no initializer, so iterating it without a null
        /// check throws NullReferenceException.
        /// </summary>
        public List<JointMembers> JointMembers { get; set; }
    }
    public class JointMembers
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Isdelete is a string here but IsDelete on the payee is decimal, so comparing them needs
        /// a conversion.
        /// </summary>
        public string Isdelete { get; set; }
    }
    public class UploadAOEandIECPayee
    {
        public string MobileOrIFSC { get; set; }
        public string PayeeName { get; set; }
        public string PayeeAccountNumber { get; set; }
        public string PayeeAccountType { get; set; }
        public int SrNO { get; set; }
        public string RefNo { get; set; }
        public string MMID { get; set; }
    }
}
