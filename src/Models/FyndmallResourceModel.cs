/*
 * Plain data carriers with public auto-properties and no methods, so they keep no shared state and
 * need no call order. Chart shapes nest: a Series (name, value) sits in a Swimlane's list, and
 * Swimlanes are wrapped together with a CurrentMonth or CurrentWeek marker. Other groups cover
 * debit-interest listing, filtering and updates, limit records, fund disbursement, account
 * hierarchies and limit configuration. List-typed properties start as null unless assigned, except
 * treeNode.children. Only three properties have initializers: DPLimitModel.CreatedOn,
 * FundDisbursement.canUserCreate and treeNode.children.
 */
using System;
using System.Collections.Generic;

namespace LMSBankApi.Models
{
    /// <summary>
    /// A leaf menu entry with only text fields; it nests under MenuItems.children, so a menu is at
    /// most two levels deep.
    /// </summary>
    public class ChildrenMenu
    {
        public string title { get; set; }
        public string link { get; set; }
    }

    /// <summary>
    /// children is not initialized, so a MenuItems built without it has a null list; iterate only
    /// after checking or assigning it.
    /// </summary>
    public class MenuItems
    {
        public string title { get; set; }
        public string icon { get; set; }
        public List<ChildrenMenu> children { get; set; }
    }
    /// <summary>
    /// value is a double, so whole and fractional amounts share one type; the bar or point label is
    /// the free-text name.
    /// </summary>
    public class Series
    {
        public string name { get; set; }
        public double value { get; set; }
    }
    /// <summary>
    /// Groups several Series under one name; the wrappers below hold either one Swimlane or a list
    /// of them.
    /// </summary>
    public class Swimlane
    {
        public string name { get; set; }
        public List<Series> series { get; set; }
    }
    /// <summary>
    /// Pairs a flag with a MonthYear string; the string is stored as given, with no date parsing
    /// here.
    /// </summary>
    public class CurrentMonth
    {
        public bool IsCurrentMonth { get; set; }
        public string MonthYear { get; set; }
    }
    /// <summary>
    /// Holds several swimlanes plus one CurrentMonth marker, whereas SweepVolumeAreaChart further
    /// down holds a single Swimlane.
    /// </summary>
    public class MonthlySweepVolume
    {
        public List<Swimlane> swimlaneList { get; set; }
        public CurrentMonth currentMonth { get; set; }
    }
    /// <summary>
    /// Same shape as MonthlySweepVolume but marked by week through CurrentWeek instead of
    /// CurrentMonth.
    /// </summary>
    public class TotalNumberOfCustomers
    {
        public List<Swimlane> swimlaneList { get; set; }
        public CurrentWeek currentWeek { get; set; }
    }
    public class CurrentWeek
    {
        public bool IsCurrentWeek { get; set; }
        public string WeekLabel { get; set; }
    }
    /// <summary>
    /// Carries exactly one Swimlane, not a list, together with the month marker.
    /// </summary>
    public class SweepVolumeAreaChart
    {
        public Swimlane swimlane { get; set; }
        public CurrentMonth currentMonth { get; set; }
    }
    public class TransactionAreaChart
    {
        public List<Swimlane> swimlaneList { get; set; }
        public CurrentMonth currentMonth { get; set; }
    }
    /// <summary>
    /// TotalAccounts and CumulativeBalance are separate fields, so they are not derived from
    /// listSeries and can disagree with its contents if set independently.
    /// </summary>
    public class CustomerAccountBalance
    {
        public List<Series> listSeries { get; set; }
        public int TotalAccounts { get; set; }
        public double CumulativeBalance { get; set; }
    }
    public class CustomerRelationshipValue
    {
        public Swimlane swimlane { get; set; }
        public CurrentMonth currentMonth { get; set; }
    }
    /// <summary>
    /// Bundles the customer list with a separate int that names one customer id; a default instance
    /// leaves that id at 0.
    /// </summary>
    public class CustomerListForCustomerDashboard
    {
        public List<CustomerModel> customerModels { get; set; }
        public int MaxSweepNoCustomerId { get; set; }
    }

    /// <summary>
    /// A read row for one interest entry; the acting-user fields are strings here, while the
    /// matching fields in UpdateDebitInterest are int?, so values must be converted when moving
    /// between the two.
    /// </summary>
    public class DebitInterest
    {
        public int CustomerId {  get; set; }
        public string TransactionId { get; set; }
        public string FromAccountName { get; set; }
        public string ToAccountName { get; set; }
        /// <summary>
        /// BalanceTransfer and interest are doubles, so amounts carry binary floating-point
        /// rounding; for example 0.1 + 0.2 gives 0.30000000000000004.
        /// </summary>
        public double BalanceTransfer { get; set; }
        public double interest { get; set; }
        public string interestStatus { get; set; }
        public string InterestType { get; set; }
        public string WaiveStatus { get; set; }
        public int InterestId { get; set; }
        public string CustomerName { get; set; }
        public string DebitAccountNumber { get; set; }
        public string CreditAccountNumber { get; set; }
        public int NumberOfTransaction { get; set; }
        /// <summary>
        /// The date is kept as a string, so ordering or comparing by it follows text order, not
        /// calendar order, unless it is parsed first.
        /// </summary>
        public string TransactionDate { get; set; }
        public string sendForInterestBy { get; set; }
        public string interestOrWiwedOffBy { get; set; }
        public string sendForReverseBy { get; set; }
        public string reveseOrRejectBy { get; set; }
        /// <summary>
        /// Held as an int rather than a bool, so values other than 0 and 1 are representable.
        /// </summary>
        public int isMennualInterestAllowed { get; set; }
        public string menualinterestComment { get; set; }
        public string TransStatus { get; set; }
    }

    /// <summary>
    /// TotalNoOfRecords is set independently of the list, so it can report a total larger than
    /// DebitInterest.Count, as a paged result would need.
    /// </summary>
    public class OptDebitInterest
    { 
        public List<DebitInterest> DebitInterest { get; set; }
        public int TotalNoOfRecords { get; set; }
        /// <summary>
        /// The names list is separate from DebitInterest and is not kept in step with its
        /// CustomerName values.
        /// </summary>
        public List<string> CustomerNames {get; set; }
    }
    /// <summary>
    /// Filter inputs are strings; an empty or null value carries no meaning in this class itself,
    /// and FromDate and ToDate are not parsed or range-checked here.
    /// </summary>
    public class FilterDebitInterest
    {
        public string customerName { get; set; }
        public string interestType { get; set; }
        public string FromDate { get; set; }
        public string ToDate { get; set; }
        public string interestStatus { get; set; }
        public string waiveoffstatus { get; set; }

        //Offset or SortValue
        public string SortValue { get; set; }
        /// <summary>
        /// Ids is a single string, not a list, so several ids have to be packed into and unpacked
        /// from one value.
        /// </summary>
        public string Ids { get; set; }
        /// <summary>
        /// PageNo and PageSize are ints that default to 0; nothing here enforces a minimum, unlike
        /// limitConfig, which carries its own paging fields as strings.
        /// </summary>
        public int PageNo { get; set; }
        public int PageSize { get; set; }
        public string LoginUserId { get; set; }
        public string ApprovalStatus { get; set; }   //PENDING/APPROVED/REJECTED
        /// <summary>
        /// Carries a batch of manual interest edits, each pairing a new value with its previous
        /// one.
        /// </summary>
        public List<mennualInterestData> lstMennualInterestData { get; set; }
    }
    /// <summary>
    /// Nearly every member is nullable, so a null value means "not supplied" and stays distinct
    /// from a real 0 or empty string; InterestId is the exception and defaults to 0.
    /// </summary>
    public class UpdateDebitInterest {
        public int InterestId { get; set; }
        /// <summary>
        /// A nullable double: leaving it null differs from setting 0.0.
        /// </summary>
        public double? interest { get; set; }
        public string creditStatus {  get; set; }
        public string rejectReasonDesc { get; set; }
        public string rejectReasonCode { get; set; }
        public string stanId { get; set; }
        public string tranId { get; set; }
        public string refNo { get; set; }
        /// <summary>
        /// isWaiveOffApplied has no documented codes, unlike waiveOffStatus and interestStatus, so
        /// its values cannot be read from this class.
        /// </summary>
        public int? isWaiveOffApplied { get; set; }
        public int? waiveOffStatus { get; set; }  //0-PENDING,1-APPLIED,2-REJECTED
        public string waiveOffComment { get; set; }
        public string checkerStatus { get; set; }
        public int? interestStatus { get; set; }   //0-PENDING,1-APPROVED,2-REJECTED
        public int? transCount { get; set; }
        public double? transBalance { get; set; }
        /// <summary>
        /// The four acting-user fields are int? here but strings in DebitInterest.
        /// </summary>
        public int? sendForInterestBy { get; set; }
        public int? interestOrWiwedOffBy { get; set; }
        public int? sendForReverseBy { get; set; }
        public int? reveseOrRejectBy { get; set; }
        /// <summary>
        /// The reversal fields mirror creditStatus, rejectReasonDesc, rejectReasonCode, tranId and
        /// refNo one for one, so a reversal outcome is stored beside the original outcome rather
        /// than overwriting it.
        /// </summary>
        public string reversalCreditStatus { get; set; }
        public string reversalRejectReasonDesc { get; set; }
        public string reversalRejectReasonCode { get; set; }
        public string reversalTranId { get; set; }
        public string reversalRefNo { get; set; }

        public string menualinterestComment {  get; set; }
    }
    /// <summary>
    /// One manual interest edit; interestId links it to an interest row, as in InterestId
    /// elsewhere.
    /// </summary>
    public class mennualInterestData
    {
        public int interestId { get; set; }
        public double interest { get; set; }
        public string comment { get; set; }
        /// <summary>
        /// Keeps the previous amount next to the new one, so both values arrive together; for
        /// example interest 120.5 with oldinterest 100.0 records a change of 20.5.
        /// </summary>
        public double oldinterest { get; set; }
    }
    /// <summary>
    /// Every value here is a string except the two DateTime fields, so amounts such as
    /// UnutilisedLimit and counts such as TotalRecords get no numeric check at this level.
    /// </summary>
    public class DPLimitModel
    {
        public string Id { get; set; }
        public string ULBID { get; set; }
        public string AccountID { get; set; }
        public string UnutilisedLimit { get; set; }
        /// <summary>
        /// Nullable, so a record that was never reinitiated can carry null instead of
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? ReinitiatedOn { get; set; }
        public string ReinitiatedBy { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Status { get; set; }
        public string LimitStatus { get; set; }

        /// <summary>
        /// Initialized from local time each time an instance is constructed, so every new object
        /// carries a timestamp even if the caller never sets one; for example, two objects built a
        /// second apart get different values.
        /// </summary>
        public DateTime CreatedOn { get; set; } = DateTime.Now;
        /// <summary>
        /// The request, error and response bodies are kept as raw strings alongside the record.
        /// </summary>
        public string RequestBody { get; set; }
        public string ErrorBody { get; set; }
        public string ResponseBody { get; set; }
        public string TotalRecords { get; set; }
    }
    /// <summary>
    /// A minimal request with three strings; Id and Acc are not validated here.
    /// </summary>
    public class DPLimitUpdateRequest 
    { 
        public string Id { get; set; }
        public string UserId { get; set; }
        public string Acc { get; set; }
    }
    /// <summary>
    /// TxnAmt is a string, so any number format or non-numeric text can be placed in it.
    /// </summary>
    public class ODLimitReq
    {
        public string AccountNumber { get; set; }
        public string RefNum { get; set; }
        public string TxnAmt { get; set; }
        public string Id { get; set; }
    }
    public class FinancialYear
    {
        public int Id { get; set; }
        public string Years { get; set; }
    }
    /// <summary>
    /// StartDate and EndDate are strings, and CurrentFY is an int rather than a bool.
    /// </summary>
    public class FinancialYearData
    {
        public int FinancialYearId { get; set; }
        public string FinancialYearName { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public int CurrentFY { get; set; }
    }
    /// <summary>
    /// Status is an int while IndentStatus is a string, so the two status fields use different
    /// types.
    /// </summary>
    public class FundDisbursement
    {
        public int Id { get; set; }
        /// <summary>
        /// Amount and AmountList are both strings, so amounts are not checked as numbers here.
        /// </summary>
        public string Amount { get; set; }
        public string AmountList { get; set; }
        /// <summary>
        /// Typed as object, so it accepts any value, such as a DateTime or a string; readers must
        /// test its runtime type before using it.
        /// </summary>
        public object RequestedDate { get; set; }
        public string RequestedTime { get; set; }
        public string RequestedDateAndTime { get; set; }
        public string Uploadedinvoice { get; set; }
        /// <summary>
        /// The int fields below default to 0 when unset, so 0 cannot be told apart from "not
        /// supplied".
        /// </summary>
        public int Status { get; set; }
        public string UserId { get; set; }
        public int StatusByUserId { get; set; }
        public string msg { get; set; }
        public string Statusmsg { get; set; }
        public string CustomerName { get; set; }
        public string AccoutNumber { get; set; }
        public string BranchName { get; set; }
        public string IndentStatus { get; set; }
        public string ReferanceId { get; set; }
        public int SchemeId { get; set; }
        public int ToAccountId { get; set; }
        public int FromAccountId { get; set; }
        public string FromAccountType { get; set; }
        public string ToAccountType { get; set; }
        public int CustomerId { get; set; }
        public string Comment1 { get; set; }
        public string Comment2 { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string role { get; set; }
        public string flag { get; set; }
        public string DateCreated { get; set; }
        public string FundDisbursementApproval { get; set; }
        public int TransferType { get; set; }
        public string TransferTypeDesc { get; set; }
        public int FundListCount { get; set; }
        public string DebitIFSC { get; set; }
        public string CreditIFSC { get; set; }
        public string DebitACHName { get; set; }
        public string DebitACHMobile { get; set; }
        public string CreditACHName { get; set; }
        public string CreditACHCode { get; set; }
        public string CrdeitACHAddress { get; set; }
        public string CreditACHEmailId { get; set; }
        public string solId { get; set; }
        public string creditsolId { get; set; }
        public string MMID { get; set; }
        public string CreditACHMobile { get; set; }
        public string stageWorkFlowName { get; set; }
        public string oldAccStatus { get; set; }
        //0-No Permisson,1-User Can Create maker and Appove checker Both,2-User Can  Appove checker only, 3-User Can  create fundDisbursement without approval
        public int canApproveRecord { get; set; }
        /// <summary>
        /// Defaults to an empty string rather than null, so reading it on a fresh instance never
        /// yields null.
        /// </summary>
        public string canUserCreate { get; set; } = "";
        public int workflowStageNumber { get; set; }
        public string lastActionBy { get; set; }
        public string moduleName { get; set; }
    }
    /// <summary>
    /// Has the same three fields as DistrictTransAmt further down.
    /// </summary>
    public class Heatmap
    {
        public int customerid { get; set; }
        public string districtName { get; set; }
        public double transacamountinlac { get; set; }

    }
    /// <summary>
    /// The approval value is a string, and the date is stored as text.
    /// </summary>
    public class Dailysweep
    {
        public int customerid { get; set; }
        public string createddate { get; set; }
        public double sweepamountinlac { get; set; }
        public string approved { get; set; }
    }
    /// <summary>
    /// The balance and spent amount are separate doubles; the type itself keeps no relation between
    /// them.
    /// </summary>
    public class Schemeaccount
    {
        public int schemeid { get; set; }
        public int customerid { get; set; }
        public string schemename { get; set; }
        public string fromaccountname { get; set; }
        public string toaccountname { get; set; }
        public double accountbalance { get; set; }
        public double spentamount { get; set; }
    }
    public class Paymentdetails
    {
        public int customerid { get; set; }
        public string customername { get; set; }
        public string createddate { get; set; }
        public double amountinlac { get; set; }
    }
    /// <summary>
    /// totalschemes is a string while the three amount totals are doubles.
    /// </summary>
    public class Schemedetails
    {
        public string totalschemes { get; set; }
        public double totalutilizedamountinlac { get; set; }
        public double totalunutilizedamountinlac { get; set; }
        public double totalbudgetamountinlac { get; set; }
    }
    public class Customerscheme
    {
        public int customerid { get; set; }
        public int schemeid { get; set; }
        public string schemename { get; set; }
        public string customername { get; set; }
        public double budgetamount { get; set; }
        public double utilizedamount { get; set; }
        public double unutilizedamount { get; set; }
    }
    public class Filedetails
    {
        public int fileid { get; set; }
        public string createddate { get; set; }
        public string filename { get; set; }
        public string filetype { get; set; }
        public string filestatus { get; set; }
    }
    /// <summary>
    /// The three counts are ints that default to 0; filetype tags which file type they belong to.
    /// </summary>
    public class FileStatusdetails
    {
        public int scount { get; set; }
        public int pcount { get; set; }
        public int fcount { get; set; }
        public string filetype { get; set; }
    }
    /// <summary>
    /// The next several classes share the same four int counts with no behavior of their own;
    /// RecordStatus adds a Recordtype string to the same four counts.
    /// </summary>
    public class TotalTransactionDetails
    {
        public int tcount { get; set; }
        public int scount { get; set; }
        public int fcount { get; set; }
        public int pcount { get; set; }
    }
    public class TotalFileCountDetails
    {
        public int tcount { get; set; }
        public int scount { get; set; }
        public int fcount { get; set; }
        public int pcount { get; set; }
    }
    public class BeneficiaryStatus
    {
        public int tcount { get; set; }
        public int scount { get; set; }
        public int fcount { get; set; }
        public int pcount { get; set; }
    }
    public class VendorStatus
    {
        public int tcount { get; set; }
        public int scount { get; set; }
        public int fcount { get; set; }
        public int pcount { get; set; }
    }
    public class TransactionStatus
    {
        public int tcount { get; set; }
        public int scount { get; set; }
        public int fcount { get; set; }
        public int pcount { get; set; }
    }
    public class DscStatus
    {
        public int tcount { get; set; }
        public int scount { get; set; }
        public int fcount { get; set; }
        public int pcount { get; set; }
    }
    public class LimitStatus
    {
        public int tcount { get; set; }
        public int scount { get; set; }
        public int fcount { get; set; }
        public int pcount { get; set; }
    }

    /// <summary>
    /// Three doubles per account; no relation between them is computed here.
    /// </summary>
    public class Progress
    {
        public string accountnumber { get; set; }
        public double vspent { get; set; }
        public double bspent { get; set; }
        public double balance { get; set; }
    }

    public class MivivoSchemeDetails
    {
        public string schemename { get; set; }
        public string createddate { get; set; }
        public double budgetinlac { get; set; }
        public double utilizedinlac { get; set; }
        public double unutilizedinlac { get; set; }
    }
    /// <summary>
    /// accountid and parentid are ints, so a parent is referenced by id rather than by an object
    /// link; SnaDetails repeats these six fields and adds debit and credit amounts.
    /// </summary>
    public class OrgChartDetails
    {
        public string childacno { get; set; }
        public string childacname { get; set; }
        public double childlimit { get; set; }
        public int accountid { get; set; }
        public int parentid { get; set; }
        public double currentbalance { get; set; }
    }
    /// <summary>
    /// One org-chart tile; fromId refers to the id of the parent tile.
    /// </summary>
    public class nodesTiles
    {
        public string name { get; set; }
        public string id { get; set; }
        public string layout { get; set; }
        public string fromId { get; set; }
        public string title { get; set; }
        public string description { get; set; }
    }
    /// <summary>
    /// Holds the tile list, a list of string lists, and a separate int count.
    /// </summary>
    public class LstnodesTiles
    {
        public List<nodesTiles> lstnodesTiles { get; set; }
        /// <summary>
        /// Each inner list is a List&lt;string&gt;; its length is not fixed by the type.
        /// </summary>
        public List<List<string>> Arrow { get; set; }
        public int ccount { get; set; }
    }
    /// <summary>
    /// Flat hierarchy record linked by string id and fromId, as in nodesTiles, unlike treeNode,
    /// which nests its children directly.
    /// </summary>
    public class AccountHierarchy
    {
        public string name { get; set; }
        public string AccountNumber { get; set; }
        public string id { get; set; }
        public string fromId { get; set; }
    }
    /// <summary>
    /// A recursive node: each child is itself a treeNode, so depth is bounded only by the data.
    /// </summary>
    public class treeNode
    {
        public string name { get; set; }
        public string AccountNumber { get; set; }
        /// <summary>
        /// Initialized to an empty list, so a new node reports zero children and children.Add works
        /// without a null check.
        /// </summary>
        public List<treeNode> children { get; set; } = new List<treeNode>();
    }
    public class SnaDetails
    {
        public string childacno { get; set; }
        public string childacname { get; set; }
        public double childlimit { get; set; }
        public int accountid { get; set; }
        public int parentid { get; set; }
        public double currentbalance { get; set; }
        public double debitamt { get; set; }
        public double creditamt { get; set; }
    }
    public class DistrictTransAmt
    {
        public int customerid { get; set; }
        public string districtName { get; set; }
        public double transacamountinlac { get; set; }
    }
    /// <summary>
    /// The only counts class with a type label, which lets several kinds of record share one list
    /// of rows.
    /// </summary>
    public class RecordStatus
    {
        public string Recordtype { get; set; }
        public int tcount { get; set; }
        public int scount { get; set; }
        public int fcount { get; set; }
        public int pcount { get; set; }
    }
    public class TotalTransactionStatusCount
    {
        public int tcount { get; set; }
        public int scount { get; set; }
        public int fcount { get; set; }
        public int pcount { get; set; }
    }
    public class districtutlization
    {
        public string districtName { get; set; }
        public string StateName { get; set; }
        public double transacamountinlac { get; set; }
    }
    /// <summary>
    /// districtlimit and districtbalance have identical fields, so they differ only by type name.
    /// </summary>
    public class districtlimit
    {
        public string districtName { get; set; }
        public double transactamount { get; set; }
    }
    public class districtbalance
    {
        public string districtName { get; set; }
        public double transactamount { get; set; }
    }
    public class districttransaction
    {
        public string districtName { get; set; }
        public string StateName { get; set; }
        public double count { get; set; }
    }
    /// <summary>
    /// Two doubles with no derived total.
    /// </summary>
    public class utilizationstatus
    {
        public double utilized { get; set; }
        public double balance { get; set; }
    }
    public class accountnumberlist
    {
        public string accountnumber { get; set; }
        public string isAssociated { get; set; }
        public string accountname { get; set; }

    }
    public class accountwisedetails
    {
        public string accountnumber { get; set; }
        public double utilizedamount { get; set; }
        public double balanceamount { get; set; }
        public double limit { get; set; }
        public string headComponent { get; set; }
        public string accountname { get; set; }
    }
    /// <summary>
    /// Combines district and state names with the same four int counts used by the status classes.
    /// </summary>
    public class transstackeddata
    {
        public string districtName { get; set; }
        public string StateName { get; set; }
        public int tcount { get; set; }
        public int scount { get; set; }
        public int fcount { get; set; }
        public int pcount { get; set; }
    }

    /// <summary>
    /// date, month and year are three separate strings, and balance is a string while amount is a
    /// double.
    /// </summary>
    public class TribalTransStackedData
    {
        public string date { get; set; }
        public string month { get; set; }
        public string year { get; set; }
        public string accountnumber { get; set; }
        public string accountname { get; set; }
        public string balance { get; set; }
        public double amount { get; set; }
        public int tcount { get; set; }
        public int scount { get; set; }
        public int fcount { get; set; }
        public int pcount { get; set; }
    }
    
    public class districtwisedetails
    {
        public string districtName { get; set; }
        public string StateName { get; set; }
        public double utilizedamount { get; set; }
        public double limit { get; set; }
        public double balanceamount { get; set; }
    }
    public class acutilize
    {
        public string accountnumber { get; set; }
        public double utilization { get; set; }
        public string accountname { get; set; }

    }
    public class TransactionDetailsdashboard
    {
        public string debitacctno { get; set; }
        public string creditacctno { get; set; }
        public string refno { get; set; }
        public double txnamount { get; set; }
        public string debitifsc { get; set; }
        public string creditifsc { get; set; }
        public string debitaccname { get; set; }
        public string creditaccname { get; set; }
        public string Status { get; set; }
        public string createddate { get; set; }
        public double debitaccountcurrentbalance {  get; set; }
        public string trantype {  get; set; }
    }
   public class StateMap
    {
        public string StateName { get; set; }
        public double Amount { get; set; }
    }
    public class fundAllocationUtlization
    {       
        public string FundAllocationDetail { get; set; }
        public double ProjectPayment { get; set; }
        public double AdminExpPayment { get; set; }
    }
    /// <summary>
    /// Three groups (Project, IEC, AOE) each carry Utilized, Allocated, Outstanding and Unutilized
    /// limits as doubles; none is computed from the others here.
    /// </summary>
    public class ULBwiseUtilization
    {
        public string ULBName { get; set; }
        public double ProjectUtilizedLimit { get; set; }
        public double ProjectAllocatedLimit { get; set; }
        public double IECUtilizedLimit { get; set; }
        public double IECAllocatedLimit { get; set; }
        public double AOEUtilizedLimit { get; set; }
        public double AOEAllocatedLimit { get; set; }
        public double ProjectOutstandingAmt { get; set; }
        public double AOEOutstandingAmt { get; set; }
        public double IECOutstandingAmt { get; set; }
        public double ProjectUnutilizedLimit { get; set; }
        public double AOEUnutilizedLimit { get; set; }
        public double IECUnutilizedLimit { get; set; }
    }
    /// <summary>
    /// uddStatus is an int, while the ids and names are strings.
    /// </summary>
    public class UddAndULB
    {
        public int uddStatus { get; set; }
        public string ULBID { get; set; }
        public string ULBName { get; set; }
        public string ULBChildID { get; set; }
        public string ULBChildName { get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// Pairs a holiday flag with an error text, so one result can carry both.
    /// </summary>
    public class Holiday
    {
        public string Errormsg { get; set; }
        public bool IsHoliday { get; set; }
    }

    public class  IsHolidayWorking
    {
        
    }

    /// <summary>
    /// Mirrors OptDebitInterest: a list plus an independent total count.
    /// </summary>
    public class limitConfigOpt
    {
        public List<limitConfig> listLimitConfig { get; set; }
        public int TotalNoOfRecords { get; set; }
    }

    /// <summary>
    /// C# member names are case-sensitive, so totalLimit (int) and TotalLimit (string) further down
    /// are two distinct properties.
    /// </summary>
    public class limitConfig
    {
        public int LIMITCONFIGMASTERID { get; set; }
        public string userid { get; set; }
        public string TransferType { get; set; }
        public int Tenure { get; set; }
        public string AccountNumber { get; set; }
        public string AccountName { get; set; }
        /// <summary>
        /// Amount, CalculatedAmount, oldLimit and totalLimit are ints, so they hold whole numbers
        /// only, up to 2,147,483,647.
        /// </summary>
        public int Amount { get; set; }
        public int CalculatedAmount { get; set; }
        public string CustomerName { get; set; }
        public string TransferTypeDesc { get; set; }
        public string TenureDesc { get; set; }
        public int CustomerId { get; set; }
        public int LoginUserId { get; set; }
        public string CREATEDDATE { get; set; }
        public int CREATEDBY { get; set; }
        public string UPDATEDDATE { get; set; }
        public int UPDATEBY { get; set; }
        public int ReviewStatus { get; set; }
        public int FinYr { get; set; }
        public int oldLimit { get; set; }
        public int CustomerListCount { get; set; }

        public string intiatingPartyId { get; set; }
        public string Cd { get; set; }
        public string DstCd { get; set; }
        public string PrvcCd { get; set; }
        public int fileId { get; set; }
        public string mivivoStatus { get; set; }
        public string Information { get; set; }

        public string Month { get; set; }
        public string Quarter { get; set; }
        public bool iserror { get; set; }
        public string errormessage { get; set; }
        public string sucessmessage { get; set; }

        public string OfficeOrderFileName { get; set; }
        public string folderpath { get; set; }
        public string OfficeOrderNo { get; set; }


        public string Remarks { get; set; }
        public int totalLimit { get; set; }
        public int cntagency { get; set; }
        /// <summary>
        /// pageNo and pageSize are strings here, unlike FilterDebitInterest's int paging fields, so
        /// they need parsing before use in arithmetic.
        /// </summary>
        public string pageNo { get; set; }
        public string pageSize { get; set; }
        public int totalCount { get; set; }
        public bool IsLimitSelected { get; set; }
        public string CREATEUPDATEDNAME { get; set; }


        /// <summary>
        /// Each of these three strings has an Old-prefixed counterpart below, so the current and
        /// previous values travel together in one object.
        /// </summary>
        public string ControlSum { get; set; }
        public string TotalLimit { get; set; }
        public string ChildAgencyLimit { get; set; }
        public string OldControlSum { get; set; }
        public string OldTotalLimit { get; set; }
        public string OldChildAgencyLimit { get; set; }

    }
}
