/*
 * Holds chart labels and decimal values as two lists that start empty rather than null.
 */
using System.Collections.Generic;
using System.Web;

namespace LMSBankApi.Models
{
    public class InterestChartData
    {
        public List<string> Labels { get; set; } = new List<string>();
        public List<decimal> Data { get; set; } = new List<decimal>();
    }

}
