/*
 * Plain data classes with no logic of their own. AdminExpensePayment carries one payment's
 * account, amount, tax and workflow fields, along with the paging, sorting and filter inputs.
 * AdminExpensePaymentsOpt returns a list of those records with a total count, a create flag and an
 * error message. UploadAdminExpensePayments holds a reduced row whose amount is still text.
 * Defaults come only from property initializers, so any property without one starts as null or
 * zero.
 */
using System;
using System.Collections.Generic;

namespace LMSBankApi.Controllers
{
    public class AdminExpensePayment
    {
        public string SNAAccountId { get; set; }
        public string SNAAccountName { get; set; }
        /// <summary>
        /// Stored as a double, so amounts are binary floating point values rather than exact
        /// decimals.
        /// </summary>
        public double Amount { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// An int flag rather than a bool: any integer is accepted, and no values are defined here.
        /// </summary>
        public int isExecuted { get; set; }
        public int PayeeId { get; set; }
        public string Status { get; set; }
        public int AdminExpensePaymentId { get; set; }
        public string SortValue { get; set; }
        public string FilterAmount { get; set; }
        public string FilterPayee { get; set; }
        public string FilterRemark { get; set; }
        public string FilterStatus { get; set; }
        public int CanApproveRecord { get; set; }
        public int WorkflowStageNumber { get; set; }
        public string LastActionBy { get; set; }
        public string PayeeName { get; set; }
        public string UserId { get; set; }
        public string Action { get; set; }
        /// <summary>
        /// With no paging given, an instance asks for page 1 with 5 rows, and nothing here rejects
        /// zero or negative values.
        /// </summary>
        public int PageNo { get; set; } = 1;
        public int PageSize { get; set; } = 5;
        /// <summary>
        /// Defaults to the string "1", unlike the int flags beside it, so it must be compared as
        /// text.
        /// </summary>
        public string CanUserCreate { get; set; } = "1";
        public int BalanceLimit { get; set; }
        public int ApprovedRejected { get; set; }
        public string ExcutionDate { get; set; }
        public string DebitIsNotionalPoolAccount { get; set; }
        public int DebitAccountId { get; set; } = 0;
        public string DebitAccountNumber { get; set; }
        public double DebitBalance { get; set; } = 0;
        public double CreditBalance { get; set; } = 0;
        public int CreditAccountId { get; set; } = 0;
        public string CreditAccountNumber { get; set; }
        public string StructureTypeName { get; set; }
        public string DebitIFSC { get; set; }
        public string CreditIFSC { get; set; }
        public string DebitACHName { get; set; }
        public string DebitACHMobile { get; set; }
        public string CreditACHName { get; set; }
        public string CreditACHMobile { get; set; }
        public string DebitBankName { get; set; }
        public string CreditBankName { get; set; }
        /// <summary>
        /// These deduction amounts start at 0, so an unset one contributes nothing if the amounts
        /// are added together.
        /// </summary>
        public double TDS { get; set; } = 0;
        public double IT { get; set; } = 0;
        public double CGST { get; set; } = 0;
        public double SGST { get; set; } = 0;
        public double IGST { get; set; } = 0;
        public double SECDEP { get; set; } = 0;
        public string FilterIds { get; set; } = "";
        public bool MobileAuthentication { get; set; } = false;
        public string JobCardNumber { get; set; }
        public string RejectionRemarks { get; set; }
        public string ErrorMsg { get; set; }
    }
    public class AdminExpensePaymentsOpt
    {
        public List<AdminExpensePayment> payments { get; set; }
        /// <summary>
        /// Held apart from payments, so it can exceed the list's length when only one page of
        /// records is returned.
        /// </summary>
        public int TotalNoOfRecords { get; set; }
        public string canUserCreate { get; set; }
        public string ErrorMsg { get; set; }
    }
    public class UploadAdminExpensePayments
    {
        /// <summary>
        /// Text here, unlike the double Amount on AdminExpensePayment, so it must be parsed before
        /// it can be used as a number.
        /// </summary>
        public string Amount { get; set; }
        public string Comments { get; set; }
        public int PayeeId { get; set; }
    }
}
