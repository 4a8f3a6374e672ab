/*
 * One field-level customer change with its old and new values. Unlike the other audit rows, it
 * uses CreatedUser and has no TotalCount.
 */
namespace LMSBankApi.Models
{
    public class CustomerAuditReport
    {
        public string CustomerName { get; set; }
        public string fieldValue { get; set; }
        public string oldValue { get; set; }
        public string newValue { get; set; }
        public string action { get; set; }
        public string createdDate { get; set; }
        public string CreatedUser { get; set; }
        public string DateCreated { get; set; }
    }
}
