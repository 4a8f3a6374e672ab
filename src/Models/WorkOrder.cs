/*
 * Flat work order record with scheme, ULB, SHG, ward, status, approval flags, audit fields and
 * sub-work-order fields, and no logic.
 */
namespace LMSBankApi.Models
{
    //WORKORDER DTO's
    public class WorkOrder
    {
        public string WorkOrderId { get; set; }
        public string WorkOrderNumber { get; set; }
        /// <summary>
        /// Amount, ReleasedAmount and the sub-work-order amount fields are strings, so this type
        /// does no numeric parsing or totalling.
        /// </summary>
        public string Amount { get; set; }
        public string SchemeId { get; set; }
        public string SubSchemeId { get; set; }
        public string SchemeName { get; set; }
        public string ULB { get; set; }
        public string WorkOrderCreateBy { get; set; }

        public string WorkOrderApplicableBy { get; set; }
        public int IsSHGApplicable { get; set; }
        public string SHGId { get; set; }
        public string WorkOrderStatus { get; set; }
        public int ReviewStatus { get; set; }
        public int WorkOrderStatusNumber { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string UpdatedBy { get; set; }
        public string UpdatedDate { get; set; }
        public string WorkOrderLetterName { get; set; }
        public string WorkOrderLetterPath { get; set; }
        public int IsLastApproved { get; set; }
        public string RequestType { get; set; }
        public string DateCreated { get; set; }
        public bool adminAccess { get; set; }
        public bool checkerAccess { get; set; }
        public string msg { get; set; }
        public bool isError { get; set; }
        public string ReleasedAmount { get; set; }
        public string userId { get; set; }
        public string CreatedName { get; set; }
        public int LoggedInUser { get; set; }
        public int CurrentWorkOrderId { get; set; }
        public string SubSchemeName { get; set; }
        public int WorkOrderListCount { get; set; }
        public string SHGName { get; set; }
        public string WardId { get; set; }
        public string WardName { get; set; }
        public string WorkType { get; set; }
        public string WOMenDays { get; set; }
        /// <summary>
        /// StartDate and EndDate are dynamic, so they hold whatever runtime type the caller
        /// assigns, and member access on them is resolved at run time. FormatedStartDate and
        /// FormatedEndDate are separate strings, not computed from them here.
        /// </summary>
        public dynamic StartDate { get; set; }
        public dynamic EndDate { get; set; }
        public string FormatedStartDate { get; set; }
        public string FormatedEndDate { get; set; }
        public bool CloseWorkOrder { get; set; }
        public string Remark { get; set; }
        public string SubWorkOrderNumber { get; set; }
        public string SubWorkOrderAmounts { get; set; }
        public string SubWorkOrderDesc { get; set; }
        /// <summary>
        /// ParentId is nullable, so an unset parent is null rather than 0, unlike the other int ids
        /// here.
        /// </summary>
        public int? ParentId { get; set; }
        public string SubWorkOrderTotalAmount { get; set; }
        public string Reason { get; set; }
        public int CanCreateSubWO { get; set; }
        /// <summary>
        /// UlbId and ULBChildId are ints while ULB is a string, and the type does not keep them in
        /// step.
        /// </summary>
        public int UlbId { get; set; }
        public int ULBChildId { get; set; }

    }
}
