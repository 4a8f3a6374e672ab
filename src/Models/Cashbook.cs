/*
 * Plain data shapes for cashbook entries and for a paged payment listing. Amounts and dates are
 * held as strings, so any parsing or checking happens wherever these objects are filled or read.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace LMSBankApi.Models
{
    /// <summary>
    /// One cashbook entry as stored, tied to a parent account and a head account; CreatedBy is its
    /// only numeric field.
    /// </summary>
    public class  PaymentCashbook
    {
        public string ParentAcNo { get; set; }
        public string ParentAcType { get; set; }
        public string HeadAcNo { get; set; }
        public string Particular { get; set; }
        public string Date { get; set; }
        public string Mode { get; set; }
        public string Type { get; set; }
        public string Remarks { get; set; }
        public string TransactionId { get; set; }
        public string Amount { get; set; }
        public string CreatedDate { get; set; }
        public int CreatedBy { get; set; }
        public string  Isdelete { get; set; }
    }
    /// <summary>
    /// One row read from an uploaded cashbook file, carrying the same facts as PaymentCashbook
    /// under different property names.
    /// </summary>
    public class UploadCashbook
    {
        public string ParentAccount { get; set; }
        public string ParentAccountType { get; set; }
        public string Head { get; set; }
        public string TransactionParticular { get; set; }
        public string TransactionID { get; set; }
        public string Date { get; set; }
        public string Mode { get; set; }
        public string Type { get; set; }
        public string Remarks { get; set; }
        public string Amount { get; set; }
    }
    
    /// <summary>
    /// One page of PaymentULB records, plus the total record count across all pages.
    /// </summary>
    public class PaymentULBOpt
    {
        public List<PaymentULB> payments { get; set; }
        public int TotalNoOfRecords { get; set; }
        public string canUserCreate { get; set; }
        /// <summary>
        /// The setter is internal, so only code in this assembly can set the error text.
        /// </summary>
        public string ErrorMsg { get; internal set; }
    }
}
