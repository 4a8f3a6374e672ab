/*
 * One row of a scheme utilization report; every value is a string except TotalCount, an int that
 * defaults to 0.
 */
using System.Web;

namespace LMSBankApi.Models
{
    public class SchemeUtilizationReport
    {
        public string Utilization { get; set; }
        public string SchemeName { get; set; }
        public string SchemeCode { get; set; }
        public string SchemeLimit { get; set; }
        public string OfficeOrderName { get; set; }
        public string UnUtilization { get; set; }
        public string FinancialYear { get; set; }
        public string ulbname { get; set; }
        public string childName { get; set; }
        /// <summary>
        /// TotalCount is repeated on each row rather than held on a wrapper object.
        /// </summary>
        public int TotalCount { get; set; }

    }
}
