/*
 * One graph point: a sweep method, a day label, an int ordering value and a double balance
 * transfer.
 */
using System.Web;

namespace LMSBankApi.Models
{
    public class SweepTransGraphData
    {
        public string SweepMethod { get; set; }
        public string WDays { get; set; }
        public int DayOrder   { get; set; }
        public double   BalanceTransfer { get; set; }
    }
}
