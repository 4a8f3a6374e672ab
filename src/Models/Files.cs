/*
 * Holds three int counts: processing, successful and failed files.
 */
using System.Web;

namespace LMSBankApi.Models
{
    public class Files
    {
        public int ProcessingFiles { get; set; }
        public int SuccessfulFiles { get; set; }
        public int FailedFiles { get; set; }
    }
}
