/*
 * Plain request body: the payment and user ids are integers and the other five fields are text.
 */
namespace LMSBankApi.DTOs
{
    public class ChangePaymentStatusDto
    {
        public int PaymentId { get; set; }
        public int UserId { get; set; }
        public string PaymentType { get; set; }
        public string ApproveReject { get; set; }
        public string UtrNo { get; set; }
        public string Status { get; set; }
        public string Remark { get; set; }
    }
}
