namespace LMSBankApi.DTOs
{
    /// <summary>
    /// Payee found by account number; the Credit* fields and JOBCARDNUMBER are filled only for
    /// some payment types.
    /// </summary>
    public class PayeeDetailsDto
    {
        public string PayeeId { get; set; }
        public string PayeeName { get; set; }
        public string AccountNumber { get; set; }
        public string BankName { get; set; }
        public string IFSCCode { get; set; }
        public string MobileNumber { get; set; }
        public string EmailId { get; set; }
        public string PayeeType { get; set; }
        public string JOBCARDNUMBER { get; set; }
        public string CreditAccountId { get; set; }
        public string CreditBankName { get; set; }
        public string CreditACHName { get; set; }
        public string CreditACHMobile { get; set; }
        public string CreditACHEmailId { get; set; }
        public string CreditIFSC { get; set; }
    }
}
