/*
 * One payment charge row, the element type of OptPaymentCharges.PaymentCharges, combining
 * transaction, account, charge, GST and status values; amounts are doubles while statuses and user
 * fields are strings.
 */
using System.Web;


namespace LMSBankApi.Models
{
    public class PaymentCharges
    {
       

        public int CustomerId { get; set; }
        public string TransactionId { get; set; }

        public string FromAccountName { get; set; }

        public string ToAccountName { get; set; }

        public double BalanceTransfer { get; set; }
        public double charges { get; set; }
        public double GST { get; set; }
        public string chargeStatus { get; set; }
        public string GSTStatus { get; set; }
        public string ChargeType { get; set; }
        public string WaiveStatus { get; set; }
        public string WaiveStatusGst { get; set; }
        public int ChargeID { get; set; }
        public string ChargeAccountNumber { get; set; }
        public string CustomerName { get; set; }
        public string AccountNumber { get; set; }
        public int NumberOfTransaction { get; set; }


        /// <summary>
        /// TransactionDate is kept as a string, so its format is set wherever the row is filled.
        /// </summary>
        public string TransactionDate { get; set; }

        /// <summary>
        /// These user fields are strings here, while UpdatePaymentsCharges holds members with the
        /// same names as nullable ints.
        /// </summary>
        public string sendForChargeBy { get; set; }
        public string chargedOrWiwedOffBy { get; set; }
        public string sendForReverseBy { get; set; }
        public string reveseOrRejectBy { get; set; }
        public string sendForReverseGstBy { get; set; }
        public string reveseOrRejectGstBy { get; set; }
        /// <summary>
        /// An int flag, so an unset value reads as 0.
        /// </summary>
        public int isMennualChargeAllowed { get; set; }
        public string menualchargeComment { get; set; }

        public string TransStatus { get; set; }



    }
}
