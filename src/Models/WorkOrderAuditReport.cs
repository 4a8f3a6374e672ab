/*
 * Defines two shapes of work-order history. WorkOrderAuditReport is one field-level change, with
 * its old and new values. WorkOrderCreatedUpdated holds the user plus the creation and update
 * dates as text.
 */
namespace LMSBankApi.Models
{
    /// <summary>
    /// One work-order audit row; createdDate is display text and DateCreated is yyyy-MM-dd.
    /// </summary>
    public class WorkOrderAuditReport
    {
        public string WorkOrderNumber { get; set; }
        public string fieldValue { get; set; }
        public string oldValue { get; set; }
        public string newValue { get; set; }
        public string action { get; set; }
        public string createdDate { get; set; }
        public string modifiedUser { get; set; }
        public string DateCreated { get; set; }
        /// <summary>
        /// A count carried on each row; nothing here computes it from a list.
        /// </summary>
        public int TotalCount { get; set; }
    }

    public class WorkOrderCreatedUpdated
    {
        public string UserName { get; set; }
        public string CreatedDate { get; set; }
        public string UpdatedDate { get; set; }
    }
}
