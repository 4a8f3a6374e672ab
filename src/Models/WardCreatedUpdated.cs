/*
 * Holds the user who created or updated a record, with both dates as text.
 */
namespace LMSBankApi.Models
{
    public class WardCreatedUpdated
    {
        public string UserName { get; set; }
        public string CreatedDate { get; set; }
        public string UpdatedDate { get; set; }
    }
}
