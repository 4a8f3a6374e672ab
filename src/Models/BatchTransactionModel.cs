/*
 * Holds batch transaction rows as strings apart from the int id, plus a wrapper that carries a
 * list of rows with a status and a user id.
 */
using System.Collections.Generic;

namespace LMSBankApi.Models
{
    public class BatchTransactionModel
    {
        public string batchId { get; set; }
        public int id { get; set; }
        public string batchnumber { get; set; }
        /// <summary>
        /// debitamount is a string, so it must be parsed before it can be summed.
        /// </summary>
        public string debitamount { get; set; }
        public string cpsmscredittran { get; set; }
        public string creditaccountnumber { get; set; }
        public string creditaccountname { get; set; }
        public string creditifsc { get; set; }
        public string pmtmtd { get; set; }
        public string createdate { get; set; }
        public string debitstatus { get; set; }
        public string makerid { get; set; }
        public string status { get; set; }
        public string UserId { get; set; }
    }

    public class BatchTransactionModelVM
    {
        /// <summary>
        /// Null until assigned, so callers must null-check it before iterating.
        /// </summary>
        public List<BatchTransactionModel> LstBatchTransactionModel { get; set; }
        public string Status { get; set; }
        public string UserId { get; set; }
    }
}
