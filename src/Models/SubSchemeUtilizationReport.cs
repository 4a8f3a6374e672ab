/*
 * One row of a sub-scheme utilization report: text values for year, names, codes and utilization,
 * plus an int TotalCount that is 0 when unset.
 */
using System.Web;

namespace LMSBankApi.Models
{
    public class SubSchemeUtilizationReport
    {

        public string financialYear { get; set; }
        public string ulbname { get; set; }
        public string childName { get; set; }
        public string Utilization { get; set; }
        public string SchemeName { get; set; }
        public string SchemeCode { get; set; }
        public string SubSchemeName { get; set; }
        public string UnUtilization { get; set; }
        public int TotalCount { get; set; }
    }
}
