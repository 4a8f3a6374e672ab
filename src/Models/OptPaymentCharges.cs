/*
 * Request and response shapes for payment charges. OptPaymentCharges returns one page of
 * PaymentCharges rows with a total count and customer names. FilterPaymentsCharges carries the
 * filter, sort and paging inputs. UpdatePaymentsCharges carries per-charge status, waive-off and
 * reversal fields, and mennualChargesData carries one charge amount change. No class holds logic;
 * every member is a plain property that callers set.
 */
using System.Collections.Generic;
using System.Web;

namespace LMSBankApi.Models
{
    public class OptPaymentCharges
    {
        /// <summary>
        /// Unlike the lists in InterestChartData, this list and CustomerNames are not initialised,
        /// so they stay null until something assigns them.
        /// </summary>
        public List<PaymentCharges> PaymentCharges { get; set; }
        public int TotalNoOfRecords { get; set; }
        public List<string> CustomerNames { get; set; }
    }
    public class FilterPaymentsCharges
    {
        public string customerName { get; set; }
        public string chargeType { get; set; }
        /// <summary>
        /// FromDate and ToDate are strings, so no date parsing or format check happens in this
        /// class.
        /// </summary>
        public string FromDate { get; set; }
        public string ToDate { get; set; }
        public string chargeStatus { get; set; }
        public string waiveoffstatus { get; set; }
        public string waiveoffstatusgst { get; set; }
        public string SortValue { get; set; }
        public string Ids { get; set; }
        /// <summary>
        /// PageNo and PageSize are plain ints, so they read as 0 when the caller does not supply
        /// them.
        /// </summary>
        public int PageNo { get; set; }
        public int PageSize { get; set; }
        public string LoginUserId { get; set; }
        public string ApprovalStatus { get; set; }
        /// <summary>
        /// Null unless the caller supplies it; each entry pairs a chargeId with a new and an old
        /// amount and a comment.
        /// </summary>
        public List<mennualChargesData> lstMennualChargesData { get; set; }
        /// <summary>
        /// isInterest is an int rather than a bool, so it accepts any integer value.
        /// </summary>
        public int isInterest { get; set; }
    }
    public class UpdatePaymentsCharges
    {
        public int chargeId { get; set; }
        /// <summary>
        /// The nullable numeric members of this class stay null when not supplied, so a caller can
        /// tell an omitted value apart from an explicit zero.
        /// </summary>
        public double? charges { get; set; }
        public string creditStatus { get; set; }
        public string rejectReasonDesc { get; set; }
        public string rejectReasonCode { get; set; }
        public string stanId { get; set; }
        public string tranId { get; set; }
        public string refNo { get; set; }
        public int? isWaiveOffApplied { get; set; }
        public int? waiveOffStatus { get; set; }
        public int? waiveOffStatusGst { get; set; }
        public string waiveOffComment { get; set; }
        public string waiveOffCommentGst { get; set; }
        public string gstStanId { get; set; }
        public string gstCreditStatus { get; set; }
        public string gstRejectReasonDesc { get; set; }
        public string gstRejectReasonCode { get; set; }
        public double? gst { get; set; }
        public string checkerStatus { get; set; }
        public int? chargeStatus { get; set; }
        public int? transCount { get; set; }
        public double? transBalance { get; set; }
        public int? sendForChargeBy { get; set; }
        public int? chargedOrWiwedOffBy { get; set; }
        
        public int? sendForReverseBy { get; set; }
        public int? sendForReverseGstBy { get; set; }
        public int? reveseOrRejectBy { get; set; }
        public int? reveseOrRejectGstBy { get; set; }
        public string reversalCreditStatus { get; set; }
        public string reversalRejectReasonDesc { get; set; }
        public string reversalRejectReasonCode { get; set; }
        public string reversalTranId { get; set; }
        public string reversalRefNo { get; set; }
        public string reversalCreditStatusGst { get; set; }
        public string reversalRejectReasonDescGst { get; set; }
        public string reversalRejectReasonCodeGst { get; set; }
        public string reversalTranIdGst { get; set; }
        public string reversalRefNoGst { get; set; }
        public string menualchargeComment { get; set; }
    }
    public class mennualChargesData
    {
        /// <summary>
        /// charge and oldcharge are non-nullable doubles, so an omitted value reads as 0.
        /// </summary>
        public int chargeId { get; set; }
        public double charge { get; set; }
        public string comment { get; set; }
        public double oldcharge { get; set; }
    }
}
