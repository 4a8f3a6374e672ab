/*
 * Nests the parts of a limit response: LimitRes wraps Data, which holds a transaction status,
 * overdraft and collateral details, the limit number and sanction strings. The classes carry no
 * logic.
 */
namespace LMSBankApi.Services
{
    public class LimitRes
    {
        public Data Data { get; set; }
    }
    /// <summary>
    /// LimitNo is an int here but a string inside OverdraftDetailDTO, so the two cannot be swapped
    /// without conversion.
    /// </summary>
    public class Data
    {
        public TransactionStatus_res TransactionStatus { get; set; }
        public OverdraftDetailDTO OverdraftDetailDTO { get; set; }
        public TermDepositCollateralDTO TermDepositCollateralDTO { get; set; }
        public int LimitNo { get; set; }
        public string SanctionAuthority { get; set; }
        public string SanctionReference { get; set; }
    }
    /// <summary>
    /// Rates, amounts, dates and flags are all kept as strings, so any arithmetic or date handling
    /// needs explicit parsing.
    /// </summary>
    public class OverdraftDetailDTO
    {
        public string NetInterestRate { get; set; }
        public string LimitNo { get; set; }
        public string DrawingPower { get; set; }
        public string EndDate { get; set; }
        public string FlgInternalFD { get; set; }
        public string CodIntIndex { get; set; }
        public string FixedInterestRate { get; set; }
        public string InternalAccountVariance { get; set; }
        public string IsSecured { get; set; }
        public string LimitAmount { get; set; }
        public string Reason { get; set; }
        public string StartDate { get; set; }
        public string LimitAgainstSalary { get; set; }
        public string RenewalMode { get; set; }
        public string NextexpiryDate { get; set; }
    }
    /// <summary>
    /// Only CollateralCode and DepositId are numeric; every other field is a string.
    /// </summary>
    public class TermDepositCollateralDTO
    {
        public int CollateralCode { get; set; }
        public string CollateralType { get; set; }
        public string AccountId { get; set; }
        public int DepositId { get; set; }
        public string Description { get; set; }
        public string IsInterestRateChangePropagated { get; set; }
        public string CollateralValue { get; set; }
    }
    /// <summary>
    /// Has the same fields as ODLimitTransactionStatus except ReplyText, which it lacks, and its
    /// ExtendedReply has a different type.
    /// </summary>
    public class TransactionStatus_res
    {
        public string IsOverriden { get; set; }
        public string ReplyCode { get; set; }
        public string SpReturnValue { get; set; }
        public string ExternalReferenceNo { get; set; }
        public string IsServiceChargeApplied { get; set; }
        public string ErrorCode { get; set; }
        public APIModels.ExtendedReply ExtendedReply { get; set; }
        public bool FCYHangeHandlingApplied { get; set; }
    }
}
