/*
 * Carries four double totals: processing, paid, failed or cancelled, and awaiting amounts.
 */
using System.Web;

namespace LMSBankApi.Models
{
    public class CardData
    {
        public double Processingamount { get; set; }
        public double Paidamount { get; set; }
        public double FailCancelledamount { get; set; }
        public double Awaitingamount { get; set; }
    }
}
