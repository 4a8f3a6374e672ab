/*
 * One report row per ward and financial year. Utilization values are strings, and TotalCount is an
 * int carried on each row.
 */
using System.Web;

namespace LMSBankApi.Models
{
    public class WardUtilizationReport
    {
        public string FinancialYear { get; set; }
        public string Utilization { get; set; }
        public string WardName { get; set; }
        public string WardNumber { get; set; }
        public string ULB { get; set; }
        public string UnUtilization { get; set; }
        public int TotalCount { get; set; }
        public string ulbchildid { get; set; }
    }
}
