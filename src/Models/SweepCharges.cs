/*
 * Plain data shapes with no behavior beyond a few property initializers. They cover sweep and
 * payment charge setup, charge records and their updates, credit interest, sweep execution rows,
 * and report and export-queue rows. Several classes wrap one list of rows with a separate total
 * count and a list of names, and the filter classes carry PageNo and PageSize beside their
 * criteria. Configuration nests from SweepChargesClass down to per-account charges and their range
 * rows, and AccSweepCharges can nest further copies of itself. Many dates, rates and amounts
 * travel as strings, so any parsing or validation happens wherever these objects are filled or
 * read.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LMSBankApi.Models
{
    /// <summary>
    /// One charge row as listed. The first group describes the transfer, its charge and GST
    /// amounts, and their status strings. The second group adds ids, account and customer names,
    /// and who moved the row through each step. The "...By" fields are strings here, but
    /// UpdateSweepCharges carries the same names as nullable ints, so moving values between the two
    /// needs conversion.
    /// </summary>
    public class SweepCharges
    {
        public int CustomerId { get; set; }
        public string TransactionId { get; set; }
        public string FromAccountName { get; set; }
        public string ToAccountName { get; set; }
        public double BalanceTransfer { get; set; }
        /// <summary>
        /// Charge and GST are separate doubles. Each has its own status, waive status,
        /// send-for-reverse and reverse-or-reject fields, so the two states are recorded
        /// independently of each other.
        /// </summary>
        public double charges { get; set; }
        public double GST { get; set; }
        public string chargeStatus { get; set; }
        public string GSTStatus { get; set; }
        public string ChargeType { get; set; }
        public string WaiveStatus { get; set; }
        public string WaiveStatusGst { get; set; }

        public int ChargeID { get; set; }
        public string ChargeAccountNumber { get; set; }
        public string CustomerName { get; set; }
        public string AccountNumber { get; set; }
        public int NumberOfTransaction { get; set; }
        /// <summary>
        /// Held as text, not DateTime, so this type enforces no date format.
        /// </summary>
        public string TransactionDate { get; set; }
        public string sendForChargeBy { get; set; }
        public string chargedOrWiwedOffBy { get; set; }
        public string sendForReverseBy { get; set; }
        public string reveseOrRejectBy { get; set; }
        public string sendForReverseGstBy { get; set; }
        public string reveseOrRejectGstBy { get; set; }
        /// <summary>
        /// An int flag, not a bool. SweepChargesModel gives its same-named setting a default of 1,
        /// but this row type has no initializer, so an unset value reads 0.
        /// </summary>
        public int isMennualChargeAllowed { get; set; }
        public string menualchargeComment { get; set; }
        public string TransStatus { get; set; }
    }
    /// <summary>
    /// Result envelope for a charge listing. TotalNoOfRecords is kept apart from the list, so it
    /// can differ from SweepCharges.Count when only one page of rows is returned. CustomerNames
    /// travels alongside the rows.
    /// </summary>
    public class OptSweepCharges
    {
        public List<SweepCharges> SweepCharges { get; set; }
        public int TotalNoOfRecords { get; set; }
        public List<string> CustomerNames { get; set; }
    }
    /// <summary>
    /// Query criteria for charge listings. The dates stay strings. PageNo and PageSize are plain
    /// ints with no initializer, so both read 0 unless set, unlike TransactionReports, which starts
    /// them at 1 and 5.
    /// </summary>
    public class FilterSweepCharges
    {
        public string customerName { get; set; }
        public string chargeType { get; set; }
        public string FromDate { get; set; }
        public string ToDate { get; set; }
        public string chargeStatus { get; set; }
        public string waiveoffstatus { get; set; }
        public string waiveoffstatusgst { get; set; }
        public string SortValue { get; set; }
        public string Ids { get; set; }
        public int PageNo { get; set; }
        public int PageSize { get; set; }
        public string LoginUserId { get; set; }
        public string ApprovalStatus { get; set; }
        /// <summary>
        /// Not initialized, so it is null until assigned; code that iterates it must check for null
        /// first.
        /// </summary>
        public List<mennualChargesData> lstMennualChargesData { get; set; }
        /// <summary>
        /// Starts as "Sweep" and keeps that value unless it is explicitly overwritten, so a filter
        /// meant for another module has to assign it.
        /// </summary>
        public string ModuleName { get; set; } = "Sweep";
        public int isInterest { get; set; }
    }
    /// <summary>
    /// Change set for one charge, identified by chargeId. Apart from chargeId, every value is
    /// nullable or a string, so an omitted field stays null and can be told apart from a real zero.
    /// For example, a request carrying only chargeId 12 and waiveOffStatus 1 leaves charges, gst
    /// and chargeStatus null rather than 0.
    /// </summary>
    public class UpdateSweepCharges
    {
        /// <summary>
        /// Non-nullable, so a missing value reads 0 instead of null.
        /// </summary>
        public int chargeId { get; set; }
        public double? charges { get; set; }
        public string creditStatus { get; set; }
        public string rejectReasonDesc { get; set; }
        public string rejectReasonCode { get; set; }
        public string stanId { get; set; }
        public string tranId { get; set; }
        public string refNo { get; set; }
        public int? isWaiveOffApplied { get; set; }
        public int? waiveOffStatus { get; set; }
        public int? waiveOffStatusGst { get; set; }
        public string waiveOffComment { get; set; }
        public string waiveOffCommentGst { get; set; }
        /// <summary>
        /// From here the GST side repeats the charge side's stan, credit status and reject reason
        /// fields, so each outcome is recorded separately.
        /// </summary>
        public string gstStanId { get; set; }
        public string gstCreditStatus { get; set; }
        public string gstRejectReasonDesc { get; set; }
        public string gstRejectReasonCode { get; set; }
        public double? gst { get; set; }
        public string checkerStatus { get; set; }
        public int? chargeStatus { get; set; }
        public int? transCount { get; set; }
        public double? transBalance { get; set; }
        public int? sendForChargeBy { get; set; }
        public int? chargedOrWiwedOffBy { get; set; }
        public int? sendForReverseBy { get; set; }
        public int? sendForReverseGstBy { get; set; }
        public int? reveseOrRejectBy { get; set; }
        public int? reveseOrRejectGstBy { get; set; }
        /// <summary>
        /// Reversal results come in two parallel sets: this one for the charge, and the ...Gst set
        /// below for GST. Each mirrors the forward fields above.
        /// </summary>
        public string reversalCreditStatus { get; set; }
        public string reversalRejectReasonDesc { get; set; }
        public string reversalRejectReasonCode { get; set; }
        public string reversalTranId { get; set; }
        public string reversalRefNo { get; set; }
        public string reversalCreditStatusGst { get; set; }
        public string reversalRejectReasonDescGst { get; set; }
        public string reversalRejectReasonCodeGst { get; set; }
        public string reversalTranIdGst { get; set; }
        public string reversalRefNoGst { get; set; }
        public string menualchargeComment { get; set; }
    }

    /// <summary>
    /// Payment charge setup: one PaymentChargesModel header plus its list of range rows, the same
    /// shape SweepChargesClass uses for sweep charges.
    /// </summary>
    public class PaymentChargesClass
    {
        public PaymentChargesModel PaymentCharges { get; set; }
        public List<PaymentChargeLst> paymentChargeLsts { get; set; }
    }
    /// <summary>
    /// Has the same properties as SweepChargesModel, except that it lacks UpdatedBy and
    /// IsMennualChargeAllowed and its id and type are prefixed PaymentCharge. Rate and
    /// WithEffectDate are strings. xmlFlatRange carries range data as one string next to the
    /// wrapper's typed list, and nothing here keeps the two consistent.
    /// </summary>
    public class PaymentChargesModel
    {
        public int PaymentChargeId { get; set; }
        public string PaymentChargeType { get; set; }
        public int CustomerId { get; set; }
        public string ChargesMethod { get; set; }
        public string Rate { get; set; }
        public string Message { get; set; }
        public string xmlFlatRange { get; set; }
        public string UserId { get; set; }
        public int FrequencyId { get; set; }
        public string Frequency { get; set; }
        public int TypeId { get; set; }
        public bool IsApproved { get; set; }
        public string WithEffectDate { get; set; }
        public string TypeName { get; set; }
        public string RangeType { get; set; }
        public string Status { get; set; }
        public int ReviewStatus { get; set; }
        public string RequestType { get; set; }
        public int CreatedBy { get; set; }

        public string ChargeAccountNumber { get; set; }
    }
    /// <summary>
    /// One range band with integer bounds. The band's value is held in Total as text, so
    /// non-integer or formatted values pass through unparsed. It has the same shape as
    /// SweepChargeLst.
    /// </summary>
    public class PaymentChargeLst
    {
        public int FromRange { get; set; }
        public int ToRange { get; set; }
        public string Total { get; set; }
    }
    /// <summary>
    /// Sweep charge setup bundle: the charge header, its range rows, per-account charge details and
    /// two flags. None of the lists is initialized, so each is null until set.
    /// </summary>
    public class SweepChargesClass
    {
        public SweepChargesModel SweepCharges { get; set; }
        public List<SweepChargeLst> sweepChargeLsts { get; set; }
        /// <summary>
        /// Int flags, not bools. The type puts no limit on them, so values other than 0 and 1 can
        /// be held.
        /// </summary>
        public int isPayments { get; set; }
        public int isInterest { get; set; }
        public List<AccSweepCharges> AccSweepChargesDetails { get; set; }
    }

    /// <summary>
    /// Credit interest setting that doubles as a query, since it also carries Ids, PageNo and
    /// PageSize. Rate is an int, so a value such as 7.5 cannot be held and must be rounded before
    /// assignment. ReviewStatus is the only nullable number, so an unset review reads null while an
    /// unset Status reads 0.
    /// </summary>
    public class CreditInterest
    {
        public int Tenure { get; set; }
        public string isFixed { get; set; }
        public int Rate { get; set; }
        public int CustomerId { get; set; }
        public int LoginUserId { get; set; }
        public int CreditInterestId { get; set; }
        public string Message { get; set; }
        public int Status { get; set; }
        public int? ReviewStatus { get; set; }
        public int CREATEDBY { get; set; }
        public int UPDATEBY { get; set; }  
        public string INTERESTTYPEDESC { get; set; }
        public string TENUREDESC { get; set; }
        public string LastChargedDate { get; set; }
        public string Ids { get; set; }
        public int PageNo { get; set; }
        public int PageSize { get; set; }
        /// <summary>
        /// Display names and text dates sit beside the numeric CREATEDBY and UPDATEBY ids. Keeping
        /// these fields in agreement with the ids is up to whoever fills them.
        /// </summary>
        public string createdbyname { get; set; }
        public string updatebyname { get; set; }
        public string CREATEDDATE { get; set; }
        public string UPDATEDDATE { get; set; }
    }
    /// <summary>
    /// Per-account interest row. avgamount, RATE and InterestAmount are ints, so an average of
    /// 1500.75 would have to be stored as 1500 or 1501 by whoever fills it. nextChargeDate is a
    /// non-nullable DateTime and reads DateTime.MinValue when never set, while the other dates here
    /// are strings.
    /// </summary>
    public class CreditInterestVM
    { 
        public int elementaccountid { get; set; }
        public int accountid { get; set; }
        public int avgamount { get; set; }
        public string accountnumber { get; set; }
        public string LASTCHARGEDDATE { get; set; }
        public string INTERESTTYPEDESC { get; set; }
        public int INTERESTTYPE { get; set; }
        public int RATE { get; set; }
        public string TENUREDESC { get; set; }
        public int CUSTOMERID { get; set; }
        public int InterestAmount { get; set; }
        public string ACCOUNTNAME { get; set; }
        public int chargeStatus { get; set; }
        public int LoginId { get; set; }
        public int Reviewstatus { get; set; }
        public int creditinterestchargeaccountmasterid { get; set; }
        /// <summary>
        /// Starts as a single space rather than null. A row that is never filled still has a
        /// non-null, non-empty reference, and a check for an empty string will not catch it.
        /// </summary>
        public string refno { get; set; } = " ";
        public string SolId { get; set; }
        public DateTime nextChargeDate { get; set; }
        public bool IsDisabled { get; set; }
        public string LASTINTRESTCHARGEDDATE { get; set; }
    }

    /// <summary>
    /// Same envelope pattern as OptSweepCharges: a list of interest rows, a separate total and the
    /// account names.
    /// </summary>
    public class OptCreditInterestCharges
    {
        public List<CreditInterestVM> CreditInterestCharges { get; set; }
        public int TotalNoOfRecords { get; set; }
        public List<string> AccountNames { get; set; }
    }

    /// <summary>
    /// Header of a sweep charge configuration. IsMennualChargeAllowed starts at 1. Every other int
    /// starts at 0, IsApproved at false and every string at null.
    /// </summary>
    public class SweepChargesModel
    {
        public int SweepChargeId { get; set; }
        public string SweepChargeType { get; set; }
        public int CustomerId { get; set; }
        public string ChargesMethod { get; set; }
        public string Rate { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Range data as one string, carried alongside the typed SweepChargeLst list on
        /// SweepChargesClass; nothing here keeps the two consistent.
        /// </summary>
        public string xmlFlatRange { get; set; }
        public string UserId { get; set; }
        public int FrequencyId { get; set; }
        public string Frequency { get; set; }
        public int TypeId { get; set; }
        public bool IsApproved { get; set; }
        public string WithEffectDate { get; set; }
        public string TypeName { get; set; }
        public string RangeType { get; set; }
        public string Status { get; set; }
        public int ReviewStatus { get; set; }
        public string RequestType { get; set; }
        public int CreatedBy { get; set; }
        public int UpdatedBy { get; set; }
        public int IsMennualChargeAllowed { get; set; } = 1;
        public string ChargeAccountNumber { get; set; }
    }

    /// <summary>
    /// Same shape as PaymentChargeLst: integer bounds and a text Total.
    /// </summary>
    public class SweepChargeLst
    {
        public int FromRange { get; set; }
        public int ToRange { get; set; }
        public string Total { get; set; }
    }

    /// <summary>
    /// Both lists use the full SweepChargesModel as their item type. Its FrequencyId/Frequency and
    /// TypeId/TypeName pairs match the two list names.
    /// </summary>
    public class FrequencyTypecls
    {
        public List<SweepChargesModel> frequencylst { get; set; }
        public List<SweepChargesModel> typelst { get; set; }
    }
    /// <summary>
    /// Charge settings for one account, linked to its header by SweepChargeId. ChargeType,
    /// Frequency, Type and RangeType are int codes here, while SweepChargesModel holds the matching
    /// values as strings, ids and labels. CustomerId is a string here but an int there, so mapping
    /// between the two needs conversion.
    /// </summary>
    public class AccSweepCharges
    {
        public int AccSweepChargesId { get; set; }
        public int SweepChargeId { get; set; }

        public int AccountId { get; set; }
        public string AccountNumber { get; set; }
        public string CustomerId { get; set; }
        public int ChargeType { get; set; }
        public string Rate { get; set; }
        public int Frequency { get; set; }
        public int Type { get; set; }
        public int RangeType { get; set; }
        public string ChargeAccountNumber { get; set; }
        /// <summary>
        /// Not initialized, so it is null until assigned, unlike CreditAccChargeDetails below.
        /// </summary>
        public List<accFlatRangeDetail> accFlatRangeDetails { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add to it at once. Its items are AccSweepCharges
        /// themselves, and each starts with its own empty list, so the nesting can go to any depth.
        /// A recursive walk ends at items whose list is empty.
        /// </summary>
        public List<AccSweepCharges> CreditAccChargeDetails { get; set; } = new List<AccSweepCharges>();
    }
    /// <summary>
    /// One range band of an account's charge, tied back by AccSweepChargesId. Unlike
    /// SweepChargeLst, its value is named Rate rather than Total, and it is still text.
    /// </summary>
    public class accFlatRangeDetail
    {
        public int AccFlatRangeId { get; set; }
        public int AccSweepChargesId { get; set; }
        public int FromRange { get; set; }
        public int ToRange { get; set; }
        public string Rate { get; set; }

    }

    /// <summary>
    /// Smaller sweep row keyed by scLinkId and ScAccountRelationId, sharing its balance, sweep
    /// amount and activity fields with SweepManagement. As there, AccountIsActive and
    /// ParentAccountIsActive are ints while IsHoliday and CustomerStatus are bools.
    /// </summary>
    public class SchemeSweepManagement
    {
        public int scLinkId { get; set; }
        public int TransactionId { get; set; }
        public int ScAccountRelationId { get; set; }
        public int AccountId { get; set; }
        public int ParentId { get; set; }
        public string SweepMethod { get; set; }
        public double CurrentBalance { get; set; }
        public double FixedSweepAmount { get; set; }
        public bool IsHoliday { get; set; }
        public int AccountIsActive { get; set; }
        public int ParentAccountIsActive { get; set; }
        public bool CustomerStatus { get; set; }
        public double FixedSweepPercentAmount { get; set; }
    }
	 
	 
    /// <summary>
    /// One sweep link between an account and its parent. It carries balances and sweep settings,
    /// then most account details twice: once for the account and once with a Parent or parent
    /// prefix. The account-side contact fields use a child prefix instead.
    /// </summary>
    public class SweepManagement
    {
        public int AcLinkId { get; set; }
        public int TransactionId { get; set; }
        public int AccountRelationId { get; set; }
        public int AccountId { get; set; }
        public int ParentId { get; set; }
        public string SweepPriority { get; set; }
        public string SweepMethod { get; set; }
        /// <summary>
        /// SweepMethod above is free text, so this type does not tie it to any one of the amount
        /// fields CurrentBalance, FixedSweepAmount, TargetBalanceAmount or FixedSweepPercentAmount.
        /// </summary>
        public double CurrentBalance { get; set; }
        public double FixedSweepAmount { get; set; }
        public double TargetBalanceAmount { get; set; }
        public bool ReverseSweep { get; set; }
        public string SweepDirection { get; set; }
        public bool SweepStatus { get; set; }
        public bool IsHoliday { get; set; }
        public int AccountIsActive { get; set; }
        public int ParentAccountIsActive { get; set; }
        public bool CustomerStatus { get; set; }
        public double FixedSweepPercentAmount { get; set; }
        public string AccountNumber { get; set; }
        public string ParentAccountNumber { get; set; }
        public int SweepId { get; set; }
        public string RefrenceNumber { get; set; }
        public string IFSCCode { get; set; }
        public string ParentIFSCCode { get; set; }
        public string AcccountName { get; set; }
        public string ParentAcName { get; set; }
        public string StructureType { get; set; }
        public string BankName { get; set; }
        public string ParentBankName { get; set; }
        public int UserId { get; set; }
        public double UserTransactionLimit { get; set; }
        public string MobileNumber { get; set; }
        /// <summary>
        /// The child side has mapped number, IFSC code and name fields. The parent side has only a
        /// mapped number and a name, with no mapped IFSC field.
        /// </summary>
        public bool IsAccountNotionalPool { get; set; }
        public string ChildMappedAccountNumber { get; set; }
        public string ChildMappedAccountIFSCCode { get; set; }
        public bool IsParentAccountNotionalPool { get; set; }
        public string ParentMappedAccountNumber { get; set; }
        public string ChildMappedAccountName { get; set; }
        public string ParentMappedAccountName { get; set; }
        public string parentsolid { get; set; }
        public string childsolid { get; set; }
        public string parentEMAILID { get; set; }
        public string parentMOBILENUMBER { get; set; }
        public string parentACCOUNTCODE { get; set; }
        public string parentACCOUNTADDRESS { get; set; }
        public string childEMAILID { get; set; }
        public string childMOBILENUMBER { get; set; }
        public string childACCOUNTCODE { get; set; }
        public string childACCOUNTADDRESS { get; set; }
    }
    /// <summary>
    /// Frequency lookup row. TriggerPoint and NextDateApplicable are strings, so their format is
    /// set by whoever fills them.
    /// </summary>
    public class SweepFrequency
    {
        public int FrequencyId { get; set; }
        public string Frequency { get; set; }
        public string TriggerPoint { get; set; }
        public string NextDateApplicable { get; set; }
    }
    /// <summary>
    /// Minimal sweep record tying SweepId to AcLinkId, the same link key that SweepManagement
    /// carries.
    /// </summary>
    public class SweepMaster
    {
        public int SweepId { get; set; }
        public int AcLinkId { get; set; }
        public bool IsReversSweep { get; set; }
    }

    /// <summary>
    /// Row of a sweep summary report. TotalCount sits on each row rather than on a wrapper, so the
    /// count travels with every row instead of once per page. CreatedDate is a DateTime, while
    /// datefilter beside it is a string.
    /// </summary>
    public class SweepSummaryReports
    {
        public string CustomerName { get; set; }
        public string FromAccountName { get; set; }
        public string FromAccountNumber { get; set; }
        public string ToAccountName { get; set; }
        public string ToAccountNumber { get; set; }
        public double BalanceTransfer { get; set; }
        public double IntrestRate { get; set; }
        public string IntrestType { get; set; }
        public double IntrestAmount { get; set; }
        public double SweepCharge { get; set; }
        public string SweepMessage { get; set; }
        public string SweepStatus { get; set; }
        public DateTime CreatedDate { get; set; }
        public string datefilter { get; set; }
        public string UTRNo { get; set; }
        public string StructureType { get; set; }
        public int TotalCount { get; set; }
    }
    /// <summary>
    /// Payment report row in which TDS, IT, CGST, SGST, IGST and SECDEP are doubles while the dates
    /// are strings. As in the other report classes, TotalCount is carried on each row.
    /// </summary>
    public class PaymentsReports
    {
        public int PaymentId { get; set; }
        public string DebitAccountNumber { get; set; }
        public string DebitAccountName { get; set; }
        public string CreditAccountNumber { get; set; }
        public string CreditAccountName { get; set; }
        public double Amount { get; set; }
        public double TDS { get; set; }
        public string Comments { get; set; }
        public string RefNo { get; set; }
        public string Status { get; set; }
        public string TransactionStatus { get; set; }
        public string UlbName { get; set; }
        public string ChildULBName { get; set; }
        public string ExecutedBy { get; set; }
        public string SturctureTypeName { get; set; }
        public string ExecutionDate { get; set; }
        public string DebitDate { get; set; }
        public int TotalCount { get; set; }
        public string RejectedRemark { get; set; }
        public double IT { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double IGST { get; set; }
        public double SECDEP { get; set; }
        public string UtrNo { get; set; }
        public string ReportType { get; set; }
        public string NewUTRNo { get; set; }
        public string ReversalRemark { get; set; }
        public string PaymentType { get; set; }
    }
    /// <summary>
    /// Cross-module row. Module labels the source, and IsTds is an int flag, not the TDS amount the
    /// other payment reports carry.
    /// </summary>
    public class AllPaymentTransactionReports
    {
        public int PaymentId { get; set; }
        public string DebitAccountNumber { get; set; }
        public string DebitAccountName { get; set; }
        public string CreditAccountNumber { get; set; }
        public string CreditAccountName { get; set; }
        public double Amount { get; set; }
        public string Comments { get; set; }
        public string RefNo { get; set; }
        public string Status { get; set; }
        public string Module { get; set; }
        public string SturctureTypeName { get; set; }
        public int TotalCount { get; set; }
        public int IsTds { get; set; }
        public string TransactionStatus { get; set; }
        public string UtrNo { get; set; }
        public string ExecutionDate { get; set; }
        public string DebitDate { get; set; }
    }
    /// <summary>
    /// Same layout as AdminPaymentsReports, keyed by SweepId instead of PaymentId. It adds a Step
    /// number and has no DebitDate or UtrNo.
    /// </summary>
    public class SweepReports
    {
        public int SweepId { get; set; }
        public string DebitAccountNumber { get; set; }
        public string DebitAccountName { get; set; }
        public string CreditAccountNumber { get; set; }
        public string CreditAccountName { get; set; }
        public double Amount { get; set; }
        public double TDS { get; set; }
        public string Comments { get; set; }
        public string RefNo { get; set; }
        public string Status { get; set; }
        public string UlbName { get; set; }
        public string ExecutedBy { get; set; }
        public string SturctureTypeName { get; set; }
        public string ExecutionDate { get; set; }
        public int TotalCount { get; set; }
        public int Step { get; set; }
        public string RejectedRemark { get; set; }
    }
    public class AdminPaymentsReports
    {
        public int PaymentId { get; set; }
        public string DebitAccountNumber { get; set; }
        public string DebitAccountName { get; set; }
        public string CreditAccountNumber { get; set; }
        public string CreditAccountName { get; set; }
        public double Amount { get; set; }
        public double TDS { get; set; }
        public string Comments { get; set; }
        public string RefNo { get; set; }
        public string Status { get; set; }
        public string UlbName { get; set; }
        public string ExecutedBy { get; set; }
        public string SturctureTypeName { get; set; }
        public string ExecutionDate { get; set; }
        public string DebitDate { get; set; }
        public int TotalCount { get; set; }
        public string RejectedRemark { get; set; }
        public string UtrNo { get; set; }
    }
    /// <summary>
    /// The AdminPaymentsReports shape plus PayeeType, TransactionStatus and ChildUlbName.
    /// </summary>
    public class AeoAndIecPaymentsReports
    {
        public int PaymentId { get; set; }
        public string DebitAccountNumber { get; set; }
        public string DebitAccountName { get; set; }
        public string CreditAccountNumber { get; set; }
        public string CreditAccountName { get; set; }
        public string PayeeType { get; set; }
        public double Amount { get; set; }
        public string Comments { get; set; }
        public string RefNo { get; set; }
        public double TDS { get; set; }
        public string Status { get; set; }
        public string TransactionStatus { get; set; }
        public string UlbName { get; set; }
        public string ExecutedBy { get; set; }
        public string SturctureTypeName { get; set; }
        public string ExecutionDate { get; set; }
        public string DebitDate { get; set; }
        public int TotalCount { get; set; }
        public string RejectedRemark { get; set; }
        public string UtrNo { get; set; }
        public string ChildUlbName { get; set; }
    }
    /// <summary>
    /// Ledger row with mixed types. DebitAccountBalance is a string, but CurrentBalance and Amount
    /// are doubles. ExecutionDate is a DateTime, while datefilter is text. DRCR is a string whose
    /// values this type does not restrict.
    /// </summary>
    public class CashbookReport
    {
        public string CashbookTrackingId { get; set; }
        public string DebitAccountName { get; set; }
        public string DebitAccountNumber { get; set; }
        public string DebitAccountBalance { get; set; }
        public string CreditAccountName { get; set; }
        public string CreditAccountNumber { get; set; }
        public double Amount { get; set; }
        public string Comments { get; set; }
        public string RefNo { get; set; }
        public string Status { get; set; }
        public DateTime ExecutionDate { get; set; }
        public string UserName { get; set; }
        public string datefilter { get; set; }
        public string SturctureTypeName { get; set; }
        public string Interest { get; set; }
        public string Customer { get; set; }
        public string CustomerId { get; set; }
        public string CustomerName { get; set; }
        public string CustomerAccountId { get; set; }
        public string CustomerAccountName { get; set; }
        public string CustomerAccountNumber { get; set; }
        public string DRCR { get; set; }
        public double CurrentBalance { get; set; }
    }

    /// <summary>
    /// Serves as both the filter and the result row for transaction reports: FromDate, ToDate,
    /// SortValue, Duration, PageNo and PageSize sit beside the text result fields. PageNo and
    /// PageSize start at 1 and 5, so a request that sets neither carries page 1 with size 5.
    /// FromDate and ToDate are non-nullable and read DateTime.MinValue when unset.
    /// </summary>
    public class TransactionReports
    {
        public string BatchTransactionRadio { get; set; }
        public string DEBITACCTNO { get; set; }
        public string CREDITACCTNO { get; set; }
        public string REFNO { get; set; }
        /// <summary>
        /// Both amount fields are strings, so sums or comparisons need parsing first.
        /// </summary>
        public string DTXNAMOUNT { get; set; }
        public string TXNAMOUNT { get; set; }
        public string TRANSPARTICULAR { get; set; }
        public string TRANREMARKS { get; set; }
        public string DEBITIFSC { get; set; }
        public string CREDITIFSC { get; set; }
        public string DEBITACCNAME { get; set; }
        public string CREDITACCNAME { get; set; }
        public string TRANSACTIONMODE { get; set; }
        public string BATCHID { get; set; }
        public string STATUS { get; set; }
        public string CREATEDDATE { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public string AccountNumber { get; set; }
        public string SortValue { get; set; }
        public string UTRNO { get; set; }
        public string FTONO { get; set; }
        public string Reason { get; set; }
        public string CustomerId { get; set; }
        public string UserId { get; set; }
        public int Duration { get; set; }
        public int PageNo { get; set; } = 1;
        public int PageSize { get; set; } = 5;
        public string UTR { get; set; }
        public string DISTRICTNAME { get; set; }
        public string DISTRICTLGDCODE { get; set; }
        public string RowNumber { get; set; }
    }
    /// <summary>
    /// Envelope pairing a list of TransactionReports with a separate total count.
    /// </summary>
    public class TransactionReportsOpt
    {
        public List<TransactionReports> TransactionReports { get; set; }
        public int TotalNoOfRecords { get; set; }
    }
    /// <summary>
    /// Account lookup row in which every value, including the ids and IsSNA, is held as text.
    /// </summary>
    public class TransactionAccountNumber
    {
        public string AccountId { get; set; }
        public string AccountNumber { get; set; }
        public string AccountName { get; set; }
        public string CustomerId { get; set; }
        public string IsSNA { get; set; }
    }
    /// <summary>
    /// District lookup row in which every value is a string.
    /// </summary>
    public class TransactionDistrictList
    {
        public string DistrictLgdCodeId { get; set; }
        public string DistrictName { get; set; }
        public string DistrictLgdCode { get; set; }
        public string StateLgdCode { get; set; }
    }
    /// <summary>
    /// Export queue entries share one core: debit and credit account, a text date range, status,
    /// creator, creation date and FileName. This sweep variant has only that core, and so does
    /// ExportAdminTransactionQueue.
    /// </summary>
    public class ExportSweepTransactionQueue
    {
        public string DebitAccountNumber { get; set; }
        public string CreditAccountNumber { get; set; }
        public string FromDate { get; set; }
        public string ToDate { get; set; }
        public string Status { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string FileName { get; set; }
    }

    /// <summary>
    /// The core export fields plus TransactionMode and ReferenceNumber.
    /// </summary>
    public class TransactionExportSweepTransactionQueue
    {
        public string DebitAccountNumber { get; set; }
        public string CreditAccountNumber { get; set; }
        public string FromDate { get; set; }
        public string ToDate { get; set; }
        public string Status { get; set; }
        public string TransactionMode { get; set; }
        public string ReferenceNumber { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string FileName { get; set; }
    }

    /// <summary>
    /// The TransactionExportSweepTransactionQueue shape plus ModuleType.
    /// </summary>
    public class AdjustmentTransactionExportTransactionQueue
    {
        public string DebitAccountNumber { get; set; }
        public string CreditAccountNumber { get; set; }
        public string FromDate { get; set; }
        public string ToDate { get; set; }
        public string Status { get; set; }
        public string TransactionMode { get; set; }
        public string ReferenceNumber { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string FileName { get; set; }
        public string ModuleType { get; set; }
    }
    /// <summary>
    /// The core export fields plus ULBName; ExportProjectTransactionQueue has the same properties.
    /// </summary>
    public class ExportAOEANDIECTransactionQueue
    {
        public string ULBName { get; set; }
        public string DebitAccountNumber { get; set; }
        public string CreditAccountNumber { get; set; }
        public string FromDate { get; set; }
        public string ToDate { get; set; }
        public string Status { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string FileName { get; set; }
    }
    public class ExportAdminTransactionQueue
    {
        public string DebitAccountNumber { get; set; }
        public string CreditAccountNumber { get; set; }
        public string FromDate { get; set; }
        public string ToDate { get; set; }
        public string Status { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string FileName { get; set; }
    }
    public class ExportProjectTransactionQueue
    {
        public string ULBName { get; set; }
        public string DebitAccountNumber { get; set; }
        public string CreditAccountNumber { get; set; }
        public string FromDate { get; set; }
        public string ToDate { get; set; }
        public string Status { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string FileName { get; set; }
    }
}
