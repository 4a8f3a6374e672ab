/*
 * Defines data holders for an admin payee and its joint members, an upload row, and rows for
 * customers, head components and agency-wise limit details, all without logic. AdminPayee and
 * UploadAdminPayee share many fields with the AOEandIECPayee classes but are separate types, so
 * values move between them only by copying.
 */
using System.Collections.Generic;
using System.Web;

namespace LMSBankApi.Models
{
    public class AdminPayee
    {
        public int AdminPayeeId { get; set; }
        public string PayeeTitle { get; set; }
        public string PayeeName { get; set; }
        public string AccountNumber { get; set; }
        public string BankName { get; set; }
        public string IFSCCode { get; set; }
        public string MobileNumber { get; set; }
        public string EmailId { get; set; }
        public string Address { get; set; }
        public decimal IsDelete { get; set; }
        public string PayeeStatus { get; set; }
        public decimal ReviewStatus { get; set; }
        public string RequestType { get; set; }
        public string UserName { get; set; }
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
        public int PayeeListCount { get; set; }
        public int CreatedBy { get; set; }
        public string PayeeType { get; set; }
        public string AccountType { get; set; }
        public string JobCardNumber { get; set; }
        public string FatherName { get; set; }
        public int Status { get; set; }
        public int PayeeStatusNumber { get; set; }
        /// <summary>
        /// Null on a new instance; AdminJointMembers has the same fields as JointMembers but is a
        /// different type, so a List&lt;JointMembers&gt; cannot be assigned here without converting
        /// each element.
        /// </summary>
        public List<AdminJointMembers> JointMembers { get; set; }
    }
    public class AdminJointMembers
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Isdelete { get; set; }
    }
    public class UploadAdminPayee
    {
        /// <summary>
        /// Has the same properties as UploadAOEandIECPayee but is a separate class.
        /// </summary>
        public string MobileOrIFSC { get; set; }
        public string PayeeName { get; set; }
        public string PayeeAccountNumber { get; set; }
        public string PayeeAccountType { get; set; }
        public int SrNO { get; set; }
        public string RefNo { get; set; }
        public string MMID { get; set; }
    }
    public class customerList
    {
        public string CustPkId { get; set; }
        public string Customername { get; set; }
    }
    public class headComponent
    {
        public string LIMITHEADCOMPONENTID { get; set; }
        public string HEADCOMPONENT { get; set; }
    }
    public class AgencyWiseDetails
    {
        public string CUSTPKID { get; set; }
        public string LIMITCONFIGMASTERID { get; set; }
        public string CUSTOMERNAME { get; set; }
        public string HEADCOMPONENT { get; set; }
        public string ACCOUNTNUMBER { get; set; }
        /// <summary>
        /// The amount fields are int and hold whole units only; an explicit cast from decimal
        /// truncates, e.g. 10.75m becomes 10, and values above int.MaxValue cannot be stored.
        /// </summary>
        public int AMOUNT { get; set; }
        public string AccountName { get; set; }
        public int COMPONENTAMOUNT { get; set; }
        public int UtilizedAmount { get; set; }
        /// <summary>
        /// BALANCE is set on its own; nothing here derives it from AMOUNT or UtilizedAmount.
        /// </summary>
        public int BALANCE { get; set; }
        public string REMARK { get; set; }
        /// <summary>
        /// Identifiers in this row, such as CUSTPKID and HEADWISELIMITCONFIGURATIONID, are strings.
        /// </summary>
        public string HEADWISELIMITCONFIGURATIONID { get; set; }
    }
}
