namespace LMSBankApi.Models
{
    /// <summary>
    /// One user audit row; createdDate is display text and DateCreated is yyyy-MM-dd.
    /// </summary>
    public class UserAuditReport
    {
        public string userName { get; set; }
        public string fieldValue { get; set; }
        public string oldValue { get; set; }
        public string newValue { get; set; }
        public string action { get; set; }
        public string createdDate { get; set; }
        public string modifiedUser { get; set; }
        public string DateCreated { get; set; }
        public int TotalCount { get; set; }
    }
}
