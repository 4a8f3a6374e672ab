/*
 * Holds one budget row per financial year and ULBNAME: decimal sanctioned, allocated, utilized and
 * unutilized amounts plus previous-year figures, with no logic tying them together.
 */
using System.Web;

namespace LMSBankApi.Models
{
    public class BUDGETFINANCIALYEARWISE
    {

        public string financialYear { get; set; }
        public string ULBNAME { get; set; }
        /// <summary>
        /// Amounts are decimal, so they keep exact base-ten values; no field in this type is
        /// computed from the others.
        /// </summary>
        public decimal SanctionedAmount { get; set; }
        public decimal AllocatedAmount { get; set; }
        public decimal UtilizedAmount { get; set; }
        public decimal UnutilzedAmount { get; set; }
        public decimal PreviousYearUtilzedAmount { get; set; }
        public int TotalCount { get; set; }
        public decimal AeoAllocatedAmount { get; set; }
        public decimal IecAllocatedAmount { get; set; }
        public decimal PreviousYearIECUnutilizedAmt { get; set; }
        public decimal PreviousYearAOEUnutilizedAmt { get; set; }
        public decimal MsAllcoatedAmount { get; set; }
        public decimal PreviousYearMonitoringAmt { get; set; }
        /// <summary>
        /// USER_ULBID is an int while ULBID is a string, and the type does not keep them in step.
        /// </summary>
        public int USER_ULBID { get; set; }
        public string ULBID { get; set; }
        public decimal ProjectAllocatedAmount { get; set; }
        public decimal ProjectOutstandingAmount { get; set; }

        
         
    }
}
