/*
 * Value holders for ULB funds and structure. ULBFundManagement and ULBFundAllocated carry limit
 * and budget figures, and AllocatedAmount carries one allocation entry. ULBMaster is a ULB record,
 * ULBChild and ULBChildLimit describe its children and their limits, and ULBMasterlimit holds a
 * ULB with a list of ULBChildList entries. ULBSaveRequest groups a master with its children for
 * one save, ULBMasterGetById pairs old and new ULBMaster lists, and two further classes are
 * utilization report rows. No class holds logic.
 */
using System;
using System.Collections.Generic;
using System.Web;

using Oracle.ManagedDataAccess.Client;

namespace LMSBankApi.Models
{
    public class ULBFundManagement
    {
        /// <summary>
        /// LimitId and the other ids are non-nullable ints, so an omitted id reads as 0.
        /// </summary>
        public int LimitId { get; set; }
        public int UBLimitDetailId { get; set; }
        public int SanctionId { get; set; }
        /// <summary>
        /// Money values here are strings, so sums or comparisons need parsing first; for example,
        /// an ordinal text comparison of "900" with "1000" puts "1000" first.
        /// </summary>
        public string SanctionAmount { get; set; }
        public int ULBAccountId { get; set; }
        public string ULBName { get; set; }
        public string AllocatedLimit { get; set; }
        public string BalanceLimit { get; set; }
        /// <summary>
        /// IsDelete is a bool in this class but a string in ULBMaster and ULBChild.
        /// </summary>
        public bool IsDelete { get; set; }
        public string LimitMasterStatus { get; set; }
        public int ReviewStatus { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string UpdatedBy { get; set; }
        public string UpdatedDate { get; set; }
        public int IsLastApproved { get; set; }
        public string DateCreated { get; set; }
        public string UserName { get; set; }
        public string RequestType { get; set; }
        public string CreatedName { get; set; }
        public string ULBAANDOELimit { get; set; }
        public string ULBIECLimit { get; set; }
        /// <summary>
        /// ULBFundListCount is an int carried on each row rather than on a wrapper object.
        /// </summary>
        public int ULBFundListCount { get; set; }
        public int IsUserMapped { get; set; }
        public string UserId { get; set; }

    }

    public class ULBFundAllocated
    {

        public Int32 Id { get; set; }
        public Int32 UlbId { get; set; }
        public String FinancialYear { get; set; }    
        public String SanctionBudget { get; set; }
        public String UtilizedBudget { get; set; }
        /// <summary>
        /// UnutilizedBudget is the only decimal among the amounts in this class, which are
        /// otherwise strings, so it alone can be used in arithmetic without parsing.
        /// </summary>
        public decimal UnutilizedBudget { get; set; }
        public String FundToBeReceived { get; set; }

        public String AllocatedFund { get; set; }
        public String UtilizedAmount { get; set; }
        public String AvailableAmount { get; set; }
        public String ULBANOEAmount { get; set; }
        public string UtilizedANOEAmount { get; set; }
        public string UnutilizedANOEAmount { get; set; }
        public string ULBIECAmount { get; set; }
        public string UtilizedIECAmount { get; set; }
        public string UnutilizedIECAmount { get; set; }
        public String ulbname { get; set; }
        public String childName { get; set; }

        public int ULBFundAllocatedCount { get; set; }

        public String AllocatedANOEAmount { get; set; }
        public String AllocatedIECAmount { get; set; }

        public string ProjectUtilizedAmount { get; set; }
        public string ProjectAvailableAmount { get; set; }
        public string ProjectFundAmount { get; set; }

        public string ProjectSanctionedAmount { get; set; }

        public string FundAllocatedAOEAvailableAmount { get; set; }

        public string FundAllocatedIECAvailableAmount { get; set; }

        public string FundAllocatedProjectAvailableAmount { get; set; }

        public string AllocatedFundUnutililize { get; set; }


    }

    public class AllocatedAmount
    {
        public int Id { get; set; }
        public string AllocatedBudgetDate { get; set; }
        public string AllocatedBudgetAmount { get; set; }
        public string ULBANOEAmount { get; set; }
        public string ULBIECAmount { get; set; }

        /// <summary>
        /// The outstanding amounts mirror the allocated ones above (overall, ANOE, IEC and
        /// project), each held as a separate string.
        /// </summary>
        public string OutstandingAmount { get; set; }

        public string ULBANOEOutstandingAmount { get; set; }

        public string ULBIECOutstandingAmount{ get; set; }

        public string ULBProjectOutstandingAmount { get; set; }

        public string ULBProjectAmount { get; set; }
    }

    public class ULBMaster
    {


        /// <summary>
        /// Every member of ULBMaster is a string except Tax_allocation and Audit_allocation, so
        /// counts such as ListCount and flags such as Status arrive as text.
        /// </summary>
        public string Id { get; set; }
        public string ULBID { get; set; }
        public string ULBName { get; set; }
        public string Population { get; set; }
        public string Area { get; set; }
        public string Longitude { get; set; }
        public string Latitude { get; set; }
        public string Status { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string UpdatedBy { get; set; }
        public string UpdatedDate { get; set; }
        public string ReviewStatus { get; set; }

        public string IsDelete { get; set; }

        public string ListCount { get; set; }

        public string CreatedById { get; set; }

        public string Statustype { get; set; }
        public string RequestType { get; set; }
        public string Unutilized { get; set; }
        public string hasChild { get; set; }
        /// <summary>
        /// DistrictId_Copy and DistrictId are separate properties; nothing in this class copies one
        /// into the other.
        /// </summary>
        public string DistrictId_Copy { get; set; }
        public string StateId { get; set; }
        public string DistrictId { get; set; }
        /// <summary>
        /// Bools default to false, so an omitted allocation flag reads as off.
        /// </summary>
        public bool Tax_allocation { get; set; }
        public bool Audit_allocation { get; set; }


        public string Message { get; set; }


    }

    public class ULBSaveRequest
    {
        /// <summary>
        /// Master and Children are not initialised, so each is null unless the caller sends it.
        /// </summary>
        public ULBMaster Master { get; set; }
        public List<ULBChild> Children { get; set; }
        
    }

    public class ULBMasterGetById 
    {
        /// <summary>
        /// OldValue and NewValue are lists, so each side of a lookup by id can hold several rows or
        /// none.
        /// </summary>
        public List<ULBMaster> OldValue { get; set; }
        public List<ULBMaster> NewValue { get; set; }
    }


    public class ULBChild
    {
        public string Id { get; set; }
        /// <summary>
        /// UlbId is a string here but an int in ULBChildLimit and ULBFundAllocated.
        /// </summary>
        public string UlbId { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Active { get; set; }
        public string IsDelete { get; set; }
        public string CreatedBy { get; set; }
        public string UpdateBy { get; set; }
        public string CreatedOn { get; set; }
        public string UpdatedOn { get; set; }
        /// <summary>
        /// NEWNAME is a separate member from Name; this class does not set either one from the
        /// other.
        /// </summary>
        public string NEWNAME { get; set; }

    }

    public class ULBChildLimit
    {
        public int ChildId { get; set; }
        public int UlbId { get; set; }
        public string ChildName { get; set; }
        public int ChildType { get; set; }
        /// <summary>
        /// ChildLimitId and ChildLimit are nullable, so a child without a limit reads as null
        /// rather than 0; ChildLimit is a decimal, while Newlimit and Allocation are strings.
        /// </summary>
        public int? ChildLimitId { get; set; }
        public decimal? ChildLimit { get; set; }
        public int Status { get; set; }
        public int ReviewStatus { get; set; }
        public string Status_Type { get; set; }
        public string RequestType { get; set; }
        public string Utilized { get; set; }
        public string Newlimit { get; set; }
        public string Allocation { get; set; }
        public string outstandingbalance { get; set; }
        public int Flag { get; set; }
        public string RejectionRemark { get; set; }

    }

    public class ULBMasterlimit
    {
        public string Id { get; set; }
        public string hasChild { get; set; }
        public string ULBName { get; set; }
        public string Unutilized { get; set; }
        public string schemeCWorkOrder { get; set; }
        public string schemeBWorkOrder { get; set; }
        public string schemeAWorkOrder { get; set; }

        /// <summary>
        /// IsUserUlbUser and IsUserChildUser are ints while parentTran is a bool, so an unset value
        /// reads as 0 for the first two and false for the third.
        /// </summary>
        public int IsUserUlbUser { get; set; }
        public int IsUserChildUser { get; set; }
        public bool parentTran { get; set; }
        /// <summary>
        /// UlbChild is null until set; each entry holds only an id and a name.
        /// </summary>
        public List<ULBChildList> UlbChild { get; set; }

    }

    public class ULBChildList
    {
        public int Id { get; set; }
        public string Name { get; set; }


    }

    /// <summary>
    /// UlbUtilizationReport and UlbChildUtilizationReport declare the same members with the same
    /// types, so data moves between them field by field.
    /// </summary>
    public class UlbUtilizationReport
    {
        public string Utilization { get; set; }
        public string AccountName { get; set; }
        public string DistrictName { get; set; }
        public string ULB { get; set; }
        public string UnUtilization { get; set; }
        public string AllocatedLimit { get; set; }
        public string FinancialYear { get; set; }
        public int TotalCount { get; set; }

        public string ulbchildid { get; set; }

    }

    public class UlbChildUtilizationReport
    {
        public string Utilization { get; set; }
        public string AccountName { get; set; }
        public string DistrictName { get; set; }
        public string ULB { get; set; }
        public string UnUtilization { get; set; }
        public string AllocatedLimit { get; set; }
        public string FinancialYear { get; set; }
        public int TotalCount { get; set; }

        public string ulbchildid { get; set; }

    }
}
