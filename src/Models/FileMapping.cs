/*
 * Data shapes for mapping the columns of uploaded files to a customer's fields, and for a file
 * upload report split by payment outcome. filemapping holds one mapping rule, and uploadFileOpt
 * wraps the column names found in an upload. CustomerList, SchemeList and BillList form a chain: a
 * bill points to its scheme, and a scheme points to its customer. FileUDPReport carries ids and
 * names from all three levels, plus its date range.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace LMSBankApi.Models
{
    /// <summary>
    /// One column mapping rule for a customer: the column name, its data type, whether it is
    /// mandatory, its length and whether duplicates are checked.
    /// </summary>
    public class filemapping
    {
        public int filemappingid { get; set; }
        public int CustPkId { get; set; }
        public string customername { get; set; }
        public string fieldname { get; set; }
        public string datatype { get; set; }
        public string mappedfieldname { get; set; }
        /// <summary>
        /// Held as a string, unlike duplicatecheck below, which is a Boolean.
        /// </summary>
        public string mandatoryornot { get; set; }
        /// <summary>
        /// Length is a string, so it must be parsed before any numeric comparison.
        /// </summary>
        public string length { get; set; }
        public Boolean duplicatecheck { get; set; }
        public int isdelete { get; set; }
        public string createddate { get; set; }
        public string updateddate { get; set; }
        public string createdby { get; set; }
        public string updatedby { get; set; }
        public string msg { get; set; }
        public string username { get; set; }
    }

    public class uploadfileColumns
    {
        public string columnName { get; set; }
    }

    /// <summary>
    /// Wraps the list of column names so that they travel as one object.
    /// </summary>
    public class uploadFileOpt
    {
        public List<uploadfileColumns> updFileCol { get; set; }
    }

    public class CustomerList
    {
        public string CustPkId { get; set; }
        public string Customername { get; set; }
    }   
    public class mappedfields
    {
        public string columnname { get; set; }
        public string datatype { get; set; }
    }

    public class SchemeList
    {
        public string SchemeId { get; set; }
        public string SchemeName { get; set; }
        /// <summary>
        /// Points the scheme to a CustPkId in CustomerList.
        /// </summary>
        public string SchemeCustomerId { get; set; }
    }
    public class BillList
    {
        public string BillId { get; set; }
        public string BillName { get; set; }
        /// <summary>
        /// Points the bill to a SchemeId in SchemeList.
        /// </summary>
        public string BillSchemeId { get; set; }
    }
    public class FileUDPReport
    {
        public string CustPkId { get; set; }
        public string FileId { get; set; }
        public string CustomerName { get; set; }
        public string TalathiId { get; set; }
        public string TahsildarName { get; set; }
        public string SchemeId { get; set; }
        public string SchemeName { get; set; }
        public string BillId { get; set; }
        public string BillName { get; set; }
        /// <summary>
        /// FromDate and ToDate are DateTime values, unlike the string dates used in the other
        /// models.
        /// </summary>
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public string Village { get; set; }
        /// <summary>
        /// Each outcome (cancelled, failed, awaiting status, paid) has a count and an amount, both
        /// strings, followed by the totals.
        /// </summary>
        public string CancelledCount { get; set; }
        public string CancelledAmount { get; set; }
        public string FailCount { get; set; }
        public string FailAmount { get; set; }
        public string AwaitingStatusCount { get; set; }
        public string AwaitingStatusAmount { get; set; }
        public string PaidCount { get; set; }
        public string PaidAmount { get; set; }
        public string TotalCount { get; set; }
        public string TotalAmount { get; set; }

    }
}
