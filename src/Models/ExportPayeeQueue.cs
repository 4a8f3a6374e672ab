/*
 * Flat row of ten string payee queue fields, dates included, so date text is stored as given;
 * ExportAOEIECPayeeQueue has the same members.
 */
using System.Web;

namespace LMSBankApi.Models
{
    public class ExportPayeeQueue
    {
        public string PAYEENAME { get; set; }
        public string PAYEETYPE { get; set; }
        public string CREATEDBY { get; set; }
        public string CREATEDDATE { get; set; }
        public string REQUESTTYPE { get; set; }
        public string STATUS {get;set;}
        public string JOBCARDNUMBER {get;set;}
        public string REQUESTDATE { get; set; }
        public string REQUESTCREATEDBY { get; set; }
        public string FILENAME { get; set; }

    }
}
