/*
 * One account, with integer account and customer ids and with its number, type and name as text.
 */
namespace LMSBankApi.Models
{
    public class FundDisbursemenetAccount
    {
        public int AccountId { get; set; }
        public string AccountNumber { get; set; }
        public int CustomerId { get; set; }
        public string AccountType { get; set; }
        public string AccountName { get; set; }
    }
}
