namespace LMSBankApi.Models
{
    /// <summary>
    /// Account row for agency-wise details; AccountId, AccountNumber and CustPkId hold
    /// AES-encrypted text.
    /// </summary>
    public class accountList
    {
        public string AccountId { get; set; }
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
        public string CustPkId { get; set; }
        public string CustomerName { get; set; }
    }
}
