/*
 * Plain data shapes for imported payment files. AdjustPaymentDto wraps a list of ImportedFile rows
 * together with a record count and flags. ImportFileExcelData holds one row that pairs an old and
 * a new UTR with a status and a remark. None of these types hold logic.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace LMSBankApi.DTOs
{
    public class AdjustPaymentDto
    {
        public int TotalNoOfRecords { get; set; }
        public bool Uploaded { get; set; }
        public int ImportId { get; set; }
        /// <summary>
        /// This is a bool here, while ImportedFile.ApprovedRejected is an int, so values moving
        /// between the two types need converting.
        /// </summary>
        public bool ApprovedRejected { get; set; }
        public List<ImportedFile> data { get; set; }

    }
    public class ImportFileExcelData
    {
        public int ImportId { get; set; }
        public string Remark { get; set; }
        public string NewUtr { get; set; }
        public string OldUtr { get; set; }
        public string Status { get; set; }
    }

    public class ImportedFile
    {
        public int Id { get; set; }
        public string FileName { get; set; }
        public string Status { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string UpdatedBy { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public int? RowCount { get; set; }
        public string ErrorFile { get; set; }
        public string PaymentType { get; set; }
        public int TotalRecords { get; set; }
        public int ApprovedRejected { get; set; }
        public string UserName { get; set; }
        public bool ShowErrorFile { get; set; }
        public string ApprovalStatus { get; set; }
        public string CanApproveRecord { get; set; }
    }
}
