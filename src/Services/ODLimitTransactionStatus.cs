/*
 * Status block held by ODLimitData. All fields are strings except the FCYHangeHandlingApplied flag
 * and ExtendedReply, whose type has no members. Unlike TransactionStatus_res, it also has
 * ReplyText.
 */
namespace LMSBankApi.Services
{
    public class ODLimitTransactionStatus
    {
        public string IsOverriden { get; set; }
        public string ReplyCode { get; set; }
        public string SpReturnValue { get; set; }
        public string ReplyText { get; set; }
        public string ExternalReferenceNo { get; set; }
        public string IsServiceChargeApplied { get; set; }
        public string ErrorCode { get; set; }
        public ODLimitExtendedReply ExtendedReply { get; set; }
        public bool FCYHangeHandlingApplied { get; set; }
    }
}
