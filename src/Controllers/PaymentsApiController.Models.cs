/*
 * Declares data-transfer classes for payments, with no behaviour beyond property defaults. Payment
 * carries one payment's debit and credit account details, amounts and deductions, workflow fields,
 * and the paging, sort and filter inputs sent when listing. PaymentsOpt wraps a list of Payment
 * with a total count, UploadPayments holds one row of uploaded payment data mostly as strings, and
 * approveRejectWorkflow and PaymentApproval carry approve/reject and OTP approval details.
 */
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Web;
using System.Web.Http;
using ExcelDataReader;
using System.Net.Mail;
using System.Web.UI.WebControls;
using LMSBankApi.DAL;
using System.Data.OleDb;
using System.Security.Policy;
using static System.Net.Mime.MediaTypeNames;
using System.ServiceModel;

namespace LMSBankApi.Controllers
{
    public partial class PaymentsApiController : ApiController
    {
    }

    /// <summary>
    /// A single class serves both as a request (PageNo, PageSize, SortValue and the filter fields)
    /// and as a result row (accounts, balances, status, workflow stage), so many properties stay
    /// unset in either use.
    /// </summary>
    public class Payment
    {
        /// <summary>
        /// When the client sends no values, paging defaults to page 1 with 5 records per page, and
        /// filterIds defaults to an empty string rather than null.
        /// </summary>
        public int PageNo { get; set; } = 1;
        public int PageSize { get; set; } = 5;
        public string filterIds { get; set; } = "";

        /// <summary>
        /// The internal setter means only code in this assembly can assign the error message, while
        /// callers can read it.
        /// </summary>
        public string ErrorMsg { get; internal set; }
        public int DebitAccountId { get; set; }
        public string DebitAccountNumber { get; set; }
        public double DebitBalance { get; set; }
        public double CreditBalance { get; set; }
        public int CreditAccountId { get; set; }
        public string CreditAccountNumber { get; set; }
        public double Amount { get; set; }
        public string Comments { get; set; }
        public int isExecuted { get; set; }
        public string status { get; set; }
        public string refNumber { get; set; }
        public long batchId { get; set; }
        public string userId { get; set; }
        public double BeforeBalDA { get; set; }
        public double AfterBalDA { get; set; }
        public double BeforeBalCA { get; set; }
        public double AfterBalCA { get; set; }
        public string Action { get; set; }
        public int PaymentsTrackingId { get; set; }
        public int StructureId { get; set; }
        public string StructureTypeName { get; set; }
        public string DebitIFSC { get; set; }
        public string CreditIFSC { get; set; }
        public string DebitACHName { get; set; }
        public string DebitACHMobile { get; set; }
        public string CreditACHName { get; set; }
        public string DebitBankName { get; set; }
        public string CreditBankName { get; set; }
        public string CustomerId { get; set; }
        public string CustomerName { get; set; }
        public string MMID { get; set; }
        public string CreditACHMobile { get; set; }
        /// <summary>
        /// canUserCreate is a string flag that defaults to "1", not a bool.
        /// </summary>
        public string canUserCreate { get; set; } = "1";
        public string SortValue { get; set; }
        public string filterSchemeName { get; set; }
        public string filterSubSchemeName { get; set; }
        public string filterWorkOrder { get; set; }
        public string filterAmount { get; set; }
        public string filterComments { get; set; }
        public string filterStatus { get; set; }
        public double CurrentBalance { get; set; }
        public string CreditACHCode { get; set; }
        public string CrdeitACHAddress { get; set; }
        public string CreditACHEmailId { get; set; }
        public string solId { get; set; }
        public string creditsolId { get; set; }
        public string DebitIsNotionalPoolAccount { get; set; }
        public string DebitMappedAccountId { get; set; }
        public string CreditIsNotionalPoolAccount { get; set; }
        public string CreditMappedAccountId { get; set; }
        public string DebitNotionalAccountNumber { get; set; }
        public string CreditNotionalAccountNumber { get; set; }
        public int canApproveRecord { get; set; }
        public int workflowStageNumber { get; set; }
        public string lastActionBy { get; set; }
        /// <summary>
        /// TDS, IT, CGST, SGST, IGST and SECDEP are held as doubles next to Amount; this class does
        /// no arithmetic between them.
        /// </summary>
        public double TDS { get; set; }
        public double IT { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double IGST { get; set; }
        public double SECDEP { get; set; }
        public int PayeeType { get; set; }
        public string InvoiceFile { get; set; }
        public string InvoiceId { get; set; }
        public int PayeeId { get; set; }
        public int WorkOrderId { get; set; }
        public int SubSchemeId { get; set; }
        public int SchemeId { get; set; }
        public string WorkOrder { get; set; }
        public string SubScheme { get; set; }
        public string Scheme { get; set; }
        public string PayeeTypeName { get; set; }

        /// <summary>
        /// MobileAuthentication is a plain bool, so it reads as false when the client omits it.
        /// </summary>
        public bool MobileAuthentication { get; set; }

        public int ApprovedRejected { get; set; }
       
        public string JobCardNumber { get; set; }
        public string RejectionRemarks { get; set; }
        public string createdDate { get; set; }

        public string selectedULBId { get; set; }
        public int selectedChildId { get; set; }
    }

    /// <summary>
    /// Pairs a list of Payment with a separately set total count and the canUserCreate flag, so
    /// TotalNoOfRecords need not equal payments.Count.
    /// </summary>
    public class PaymentsOpt
    {
        public List<Payment> payments { get; set; }
        public int TotalNoOfRecords { get; set; }
        public string canUserCreate { get; set; }

        public string ErrorMsg { get; internal set; }
    }

    /// <summary>
    /// Amount, StructureId and the account ids are strings here, unlike the numeric fields of
    /// Payment, so any numeric parsing and handling of bad text has to happen wherever these values
    /// are converted.
    /// </summary>
    public class UploadPayments
    {
        public string DebitAccountNumber { get; set; }
        public string CreditAccountNumber { get; set; }
        public string Amount { get; set; }
        public string Comments { get; set; }
        public string StructureTypeName { get; set; }
        public string StructureId { get; set; }
        public string DebitAccountId { get; set; }
        public string CreditAccountId { get; set; }
        /// <summary>
        /// CustomerId is the one int field, so a non-numeric customer id cannot be held here.
        /// </summary>
        public int CustomerId { get; set; }
        public string CustomerName { get; set; }
        public string CreditAccountIFSC { get; set; }
        public string CreditAccountHolderName { get; set; }
        public string CreditAccountHolderCode { get; set; }
        public string CreditAccountHolderAddress { get; set; }
        public string CreditAccountHolderEmailId { get; set; }
    }
    /// <summary>
    /// Identifies a workflow record by module name and a long primary key, along with the acting
    /// user, the customer and the approve/reject choice as a string.
    /// </summary>
    public class approveRejectWorkflow
    {
        public string moduleName { get; set; }
        public long modulePrimaryKey { get; set; }
        public int userId { get; set; }
        public string aproveReject { get; set; }
        public int customerId { get; set; }
    }

    /// <summary>
    /// Carries the state of an OTP-based payment approval: whether the user exists, the OTP and
    /// mobile number, its creation time, an alreadysend value, an error message and whether mobile
    /// authentication is required.
    /// </summary>
    public class PaymentApproval
    {
        public bool userExist { get; set; }
        public int userId { get; set; }
        public string paymentId { get; set; }
        public string tokenMatched { get; set; }
        public string otp { get; set; }
        public string MOBILE_NO { get; set; }
        /// <summary>
        /// CREATION_DATE is a non-nullable DateTime, so it reads as DateTime.MinValue when never
        /// set.
        /// </summary>
        public DateTime CREATION_DATE { get; set; }
        public string ErrorMsg { get; set; }
        public int alreadysend { get; set; }
        public bool MobileAuthenticationRequired { get; set; }

    }





}
