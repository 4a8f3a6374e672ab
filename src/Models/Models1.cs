/*
 * Declares plain data-carrying classes with no behaviour of their own: every member is an
 * auto-property, except two initialized public fields on CustomerModel. Classes nest through
 * properties, for example BizRule holds ChildAccount items, BudgetMaster and SanctionBudgetAmount
 * hold ULBAccountLimit lists, CustomerModel holds BODTime and EODTime, and the dashboard types
 * hold Dashboard, Delta, Comparison and CurrentPeriod objects. No constructor or validation runs,
 * so each string, list and object property starts null, each number at zero and each bool false
 * unless an initializer says otherwise. Cashbook is the only class with property initializers,
 * covering its paging and filter defaults.
 */
using System;
using System.Collections.Generic;

namespace LMSBankApi.Models
{
    /// <summary>
    /// Identifies a bill both by the numeric billId and the text billNumber; status is a bare
    /// integer whose values this type does not define, and userid is text while updatedBy is an
    /// int.
    /// </summary>
    public class BillModel
    {
        public int billId { get; set; }
        public string billNumber { get; set; }
        public int schemeId { get; set; }
        public int status { get; set; }
        public string userid { get; set; }
        public int updatedBy { get; set; }
    }

    /// <summary>
    /// Groups a condition triple (Field, Condition, Value) with source and destination account
    /// data, a TxValue, Priority and Frequency. All three parts of the condition are plain strings,
    /// so any numeric comparison needs parsing by whoever evaluates them.
    /// </summary>
    public class BizRule
    {
        public int RuleId { get; set; }
        public string RuleName { get; set; }
        public int SchemeId { get; set; }
        public string TransactionType { get; set; }
        public string FromAccountType { get; set; }
        public string FromAccountNumber { get; set; }
        public string Field { get; set; }
        public string Condition { get; set; }
        public string Value { get; set; }
        public string ToAccountType { get; set; }
        /// <summary>
        /// Despite its name this holds a list of ChildAccount objects that carry only an AccountId,
        /// not account numbers; ToSAccountNumber below is a separate plain string. The list has no
        /// initializer, so it is null until assigned.
        /// </summary>
        public List<ChildAccount> ToAccountNumber { get; set; }
        public string ToSAccountNumber { get; set; }
        public string TxValue { get; set; }
        public int Priority { get; set; }
        public string Frequency { get; set; }
        public string Status { get; set; }
        public string CreatedBy { get; set; }
        /// <summary>
        /// CreatedDate and DateCreated are two independent strings; setting one leaves the other
        /// null.
        /// </summary>
        public string CreatedDate { get; set; }
        public string UpdatedDate { get; set; }
        public string UpdatedBy { get; set; }
        public string msg { get; set; }
        public string ErrorMsg { get; set; }
        public int ExOutput { get; set; }
        public string fromAccNumber { get; set; }
        /// <summary>
        /// Budget amounts travel as strings such as "1500.50", so they must be parsed before
        /// arithmetic, and a null or empty value makes a plain decimal.Parse throw.
        /// </summary>
        public string ParentBudgetAmt { get; set; }
        public string ChildBudgetAmt { get; set; }
        public int TransferType { get; set; }
        public string DateCreated { get; set; }
        public string UserId { get; set; }
        /// <summary>
        /// canApproveRecord is an int here and in Cashbook but a string in signatories, so a value
        /// cannot be copied between those types without conversion.
        /// </summary>
        public int canApproveRecord { get; set; }
        public int workflowStageNumber { get; set; }
        public string workflowStatus { get; set; }
    }

    /// <summary>
    /// Wraps a bare AccountId; BizRule.ToAccountNumber holds a list of these.
    /// </summary>
    public class ChildAccount
    {
        public int AccountId { get; set; }
    }

    /// <summary>
    /// AccountNumberWithBankName is stored apart from AccountNumber and BankName, so nothing keeps
    /// the combined text in step when either part changes; IsParent is an int while
    /// isSelsavoAccount is a bool.
    /// </summary>
    public class AccountList
    {
        public int AccountId { get; set; }
        public string AccountNumberWithBankName { get; set; }
        public string AccountNumber { get; set; }
        public bool isSelsavoAccount { get; set; }
        public string AccountType { get; set; }
        public int IsParent { get; set; }
        public string BankName { get; set; }
    }

    /// <summary>
    /// BOD and EOD are free-text strings with no enforced format, whereas CustomerModel splits its
    /// BODTime and EODTime into separate hour and minute strings.
    /// </summary>
    public class BODNEODConfigMasterModel
    {
        public int BODEODID { get; set; }
        public int CreatedBy { get; set; }
        public int UpdatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string DateCreated { get; set; }
        public string CreatedName { get; set; }
        public string UpdatedDate { get; set; }
        public string UpdatedName { get; set; }
        public int ReviewStatus { get; set; }
        public int LastUpdatedBy { get; set; }
        public string LastUpdatedDate { get; set; }
        public int Status { get; set; }
        public string firstname { get; set; }
        public string StatusName { get; set; }
        public string BOD { get; set; }
        public string EOD { get; set; }
    }

    /// <summary>
    /// Repeats every member of BODNEODConfigMasterModel and adds EDITBODEODID beside BODEODID; the
    /// two classes share no base type, so neither picks up a member added to the other.
    /// </summary>
    public class EditBODNEODConfigMasterModel
    {
        public int EDITBODEODID { get; set; }
        public int BODEODID { get; set; }
        public int CreatedBy { get; set; }
        public int UpdatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string DateCreated { get; set; }
        public string CreatedName { get; set; }
        public string UpdatedDate { get; set; }
        public string UpdatedName { get; set; }
        public int ReviewStatus { get; set; }
        public int LastUpdatedBy { get; set; }
        public string LastUpdatedDate { get; set; }
        public int Status { get; set; }
        public string firstname { get; set; }
        public string StatusName { get; set; }
        public string BOD { get; set; }
        public string EOD { get; set; }
    }

    /// <summary>
    /// Money values (AllocatedAmount, AfterDeduction, Tax, Adminexpenses, Pending, Allocated) are
    /// strings, while CurrentBudgetId, ReviewStatus, BudgetMasterListCount and CanAllocateFund are
    /// ints; Id itself is a string here.
    /// </summary>
    public class BudgetMaster
    {
        public string FinancialYear { get; set; }
        public string AllocatedAmount { get; set; }
        public string AfterDeduction { get; set; }
        public string Id { get; set; }
        public string Tax { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string ReleaseDate { get; set; }
        public string UpdatedDate { get; set; }
        public string FirstName { get; set; }
        public string CreatedName { get; set; }
        public string DateCreated { get; set; }
        public string UpdatedName { get; set; }
        public string Status { get; set; }
        public int ReviewStatus { get; set; }
        public string RequestType { get; set; }
        public string LoggedInUser { get; set; }
        public string BSD { get; set; }
        public int CurrentBudgetId { get; set; }
        public string msg { get; set; }
        public string Adminexpenses { get; set; }
        public string Pending { get; set; }
        public string Allocated { get; set; }
        public int BudgetMasterListCount { get; set; }
        public int CanAllocateFund { get; set; }
        /// <summary>
        /// Null on a new instance, so enumerating it needs a null check or an assignment first.
        /// </summary>
        public List<ULBAccountLimit> AccountDetails { get; set; }
    }

    /// <summary>
    /// Every member except CurrentId and AccountDetails is a string, ReviewStatus included,
    /// although BudgetMaster holds ReviewStatus as an int. BudgetId and BudgetMaster.Id are both
    /// strings, so they compare as text, where "07" and "7" differ.
    /// </summary>
    public class SanctionBudgetAmount
    {
        public string Id { get; set; }
        public string BudgetId { get; set; }
        public string SanctionAmount { get; set; }
        public string Tax { get; set; }
        public string Status { get; set; }
        public string ReviewStatus { get; set; }
        public string LoggedInUser { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string UpdatedDate { get; set; }
        public string msg { get; set; }
        public int CurrentId { get; set; }
        /// <summary>
        /// Four fixed allocation slots rather than a list, so a fifth allocation has no place
        /// without a new property.
        /// </summary>
        public string FundAllocation1 { get; set; }
        public string FundAllocation2 { get; set; }
        public string FundAllocation3 { get; set; }
        public string FundAllocation4 { get; set; }
        public List<ULBAccountLimit> AccountDetails { get; set; }
    }

    /// <summary>
    /// Pairs an integer flag with a message; this type assigns no meaning to particular flag
    /// values.
    /// </summary>
    public class FundAllocationValidationResult
    {
        public int flag { get; set; }
        public string message { get; set; }
    }

    //accountModels
    public class Cashbook
    {
        /// <summary>
        /// Debit and credit sides use parallel members (account id and number, IFSC, bank name, ACH
        /// name and mobile, sol id, notional flags and mapped ids). Amounts and balances are
        /// doubles, account ids ints, and batchId and CustomerId longs.
        /// </summary>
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
        /// <summary>
        /// BeforeBalDA, AfterBalDA, BeforeBalCA and AfterBalCA are independent doubles. Nothing
        /// here keeps an after value equal to its before value adjusted by Amount, for example 1000
        /// and 250 giving 750. That relation holds only if whoever fills the fields computes it.
        /// </summary>
        public double BeforeBalDA { get; set; }
        public double AfterBalDA { get; set; }
        public double BeforeBalCA { get; set; }
        public double AfterBalCA { get; set; }
        public string Action { get; set; }
        public int CashbookTrackingId { get; set; }
        public int StructureId { get; set; }
        public string StructureTypeName { get; set; }
        public string DebitIFSC { get; set; }
        public string CreditIFSC { get; set; }
        public string DebitACHName { get; set; }
        public string DebitACHMobile { get; set; }
        public string CreditACHName { get; set; }
        public string DebitBankName { get; set; }
        public string CreditBankName { get; set; }
        /// <summary>
        /// CustomerId is numeric while Customer, CustomerName and CustAccountName beside it are
        /// separate strings, and none is derived from another.
        /// </summary>
        public long CustomerId { get; set; }
        public string Customer { get; set; }
        public string CustomerName { get; set; }
        public string CustAccountName { get; set; }
        public string MMID { get; set; }
        public string CreditACHMobile { get; set; }

        public string SortValue { get; set; }

        /// <summary>
        /// The filter members are all text, so filterAmount is a string even though Amount is a
        /// double, and any numeric filtering needs a parse.
        /// </summary>
        public string filterCustomer { get; set; }
        public string filterDebitAccountNumber { get; set; }
        public string filterCustomerAccountNumber { get; set; }
        public string filterCreditAccountNumber { get; set; }
        public string filterAmount { get; set; }
        public string filterType { get; set; }

        public string filterComments { get; set; }
        public string filterStatus { get; set; }
        public string filterRefNo { get; set; }
        public double CurrentBalance { get; set; }
        public string CreditACHCode { get; set; }
        public string CrdeitACHAddress { get; set; }
        public string CreditACHEmailId { get; set; }
        /// <summary>
        /// Paging defaults to page 1 with 5 rows when a caller leaves these unset. A sent value of
        /// 0 or a negative number replaces the default, since no range check exists here.
        /// </summary>
        public int PageNo { get; set; } = 1;

        public int PageSize { get; set; } = 5;
        /// <summary>
        /// Starts as an empty string rather than null, though a caller or deserializer can still
        /// set it to null.
        /// </summary>
        public string filterIds { get; set; } = "";
        /// <summary>
        /// A text flag defaulting to "1". CashbooksOpt has its own canUserCreate with no default,
        /// so a wrapper starts null even when its rows start at "1".
        /// </summary>
        public string canUserCreate { get; set; } = "1";
        public string solId { get; set; }
        public string creditsolId { get; set; }

        //For Notional Account
        public string DebitIsNotionalPoolAccount { get; set; }
        /// <summary>
        /// The notional-pool flags and mapped ids are strings, not bool or int, so a test on them
        /// depends on the exact text the producer writes.
        /// </summary>
        public string DebitMappedAccountId { get; set; }
        public string CreditIsNotionalPoolAccount { get; set; }
        public string CreditMappedAccountId { get; set; }
        public string DebitNotionalAccountNumber { get; set; }
        public string CreditNotionalAccountNumber { get; set; }

        public int canApproveRecord { get; set; }

        public int workflowStageNumber { get; set; }
        public string lastActionBy { get; set; }
        public string DRCR { get; set; }
        /// <summary>
        /// EXECUTIONDATE is a plain string, so no date format or range is checked.
        /// </summary>
        public string EXECUTIONDATE { get; set; }
    }

    /// <summary>
    /// TotalNoOfRecords is independent of cashbooks.Count. If it counts every match, 12 records at
    /// the default PageSize of 5 span 3 pages, the last holding 2 rows. The list itself is null
    /// until assigned.
    /// </summary>
    public class CashbooksOpt
    {

        public List<Cashbook> cashbooks { get; set; }
        public int TotalNoOfRecords { get; set; }
        public string canUserCreate { get; set; }
    }

    public class City
    {
        public int CityId { get; set; }
        public string CityName { get; set; }
    }

    public class Country
    {
        public int CountryId { get; set; }
        public string CountryName { get; set; }
    }


    /// <summary>
    /// Combines customer profile, scheme, sweep-charge, mandate and DSC data in one type. Several
    /// concepts appear twice in different forms, for instance CountryId, StateId and CityId as ints
    /// beside Country, State and City as strings, and nothing keeps each pair consistent.
    /// </summary>
    public class CustomerModel
    {
        public string CustomerType { get; set; }
        public string CustPkId { get; set; }
        public string Status { get; set; }
        public string CustomerId { get; set; }
        public int UserId { get; set; }
        public string BranchName { get; set; }
        public string CustomerName { get; set; }
        public string GSTIN { get; set; }
        public string ContactPerson { get; set; }
        public string UserName { get; set; }
        public string CorporationCode { get; set; }
        public string DateOfEshtablishment { get; set; }
        public string EmailId { get; set; }
        public string MobileNumber { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public int CountryId { get; set; }
        public int customertranstype { get; set; }
        public int StateId { get; set; }
        public int CityId { get; set; }
        public int SchemeHeadId { get; set; }
        public string Country { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        public string Schemename { get; set; }
        public string IsActive { get; set; }
        public string Pincode { get; set; }
        public string Description { get; set; }
        public string msg { get; set; }
        public int SweepChargeId { get; set; }
        public string SweepChargeType { get; set; }
        /// <summary>
        /// Rate is text beside SweepChargeType, so a value like "1.5" must be parsed, and whether
        /// it is a percentage or a flat amount is decided by the consumer, not here.
        /// </summary>
        public string Rate { get; set; }
        public int CreatedBy { get; set; }
        public int UpdatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string DateCreated { get; set; }
        public string UpdatedDate { get; set; }
        public string CreatedName { get; set; }
        public string UpdatedName { get; set; }
        public string ErrorMsg { get; set; }
        public bool IsCustomerDisable { get; set; }
        public int ReviewStatus { get; set; }

        /// <summary>
        /// Unlike the other members these are public fields with initializers. Each new
        /// CustomerModel therefore already has non-null BODTime and EODTime objects whose hour and
        /// minute start null. Code that reflects only over properties will not see these fields.
        /// </summary>
        public BODTime BODTime = new BODTime();
        public EODTime EODTime = new EODTime();

        public string LoggedInUser { get; set; }
        public string SweepExecutionApproval { get; set; }
        public string FundDisbursementApproval { get; set; }
        public string SweepChargeStatus { get; set; }

        /// <summary>
        /// SweepChargereviewstatus is an int while SweepChargeStatus above is a string; they are
        /// separate values.
        /// </summary>
        public int SweepChargereviewstatus { get; set; }

        public int CustomerListCount { get; set; }
        public string RequestType { get; set; }
        public string AddtlInf { get; set; }
        public string uniqueMessageId { get; set; }
        /// <summary>
        /// The only DateTime in this file; a new instance holds DateTime.MinValue until it is set,
        /// while all other dates here are strings.
        /// </summary>
        public DateTime messageDateTime { get; set; }
        public string schemeCode { get; set; }
        public string intiatingPartyName { get; set; }
        public string intiatingPartyId { get; set; }
        public string processId { get; set; }
        public string transactionType { get; set; }
        public string accountNumber { get; set; }
        public string accountHolderName { get; set; }
        public string accountType { get; set; }
        public string financialInstitution { get; set; }
        public string iFSCCode { get; set; }
        public string mandateId { get; set; }
        /// <summary>
        /// An int count with no signatories list on this type, so nothing checks it against actual
        /// entries.
        /// </summary>
        public int numberOfSignatories { get; set; }
        public string purposeEnrl { get; set; }
        public string memFld { get; set; }
        public string Thumbprint { get; set; }
        public string signatureFile { get; set; }
        /// <summary>
        /// Holds a Stream reference. The model does not implement IDisposable, so whoever assigns
        /// the stream must close it. A stream read once may need rewinding before a second read.
        /// </summary>
        public System.IO.Stream DscStream { get; set; }
        public string DscStatus { get; set; }
        public string DscReviewStatus { get; set; }

        public string dbtMissionSchemeCode { get; set; }
        public string ModelType { get; set; }

        /// <summary>
        /// These switches are ints rather than bools, so values other than 0 and 1 are
        /// representable and nothing here restricts them.
        /// </summary>
        public int TransactionProcess { get; set; }
        public int EnableOTP { get; set; }
         public int EnableDSC { get; set; }

    }

    /// <summary>
    /// Holds one signatory's certificate, identity, address and limit data; unlike CustomerModel's
    /// int ReviewStatus, ReviewStatus and canApproveRecord here are strings.
    /// </summary>
    public class signatories
    {
        public long DSCsignatoriesId { get; set; }
        public string startDate { get; set; }
        public string endDate { get; set; }
        public string partyName { get; set; }
        public string certificateNumber { get; set; }
        public string certificateIssuer { get; set; }
        public string certificateThumbPrint { get; set; }
        /// <summary>
        /// Three thumbprint strings sit side by side, and nothing keeps
        /// DuplicateCertificateThumbPrint or certificateThumbPrintString equal to
        /// certificateThumbPrint.
        /// </summary>
        public string DuplicateCertificateThumbPrint { get; set; }
        public string certificateThumbPrintString { get; set; }
        public string aadharNumber { get; set; }
        public string panNumber { get; set; }
        public string designation { get; set; }
        public string department { get; set; }
        public string subDepartment { get; set; }
        public string streetName { get; set; }
        public string buildingNumber { get; set; }
        public string postalCode { get; set; }
        public string townName { get; set; }
        public string districtCensusCode { get; set; }
        public string stateCensusCode { get; set; }
        public string phoneNumber { get; set; }
        public string mobileNumber { get; set; }
        public string emailAddress { get; set; }
        /// <summary>
        /// Limits are whole-number ints, so fractional amounts cannot be expressed, and nothing
        /// enforces min not exceeding max: min 5000 with max 1000 is accepted by the type.
        /// </summary>
        public int minAmtDbtTran { get; set; }
        public int maxAmtDbtTran { get; set; }
        public string CustIdForDsc { get; set; }
        /// <summary>
        /// Typed as object, so readers must cast to whatever was stored, and a wrong cast throws
        /// InvalidCastException at run time.
        /// </summary>
        public Object FileObject { get; set; }
        public string AddCanc { get; set; }
        public string ApprovalStatus { get; set; }

        public string canApproveRecord { get; set; }
        public string message { get; set; }
        public string MessageID { get; set; }
        public string UserId { get; set; }
        public string DscStatus { get; set; }

        public string ReviewStatus { get; set; }
    }


    /// <summary>
    /// Same shape as BeneficiaryDistrictlist except that districtlgdcode is an int here, so a code
    /// written "0123" becomes 123 and no longer matches its text form.
    /// </summary>
    public class custdistrictlist
    {
        public int districtlgdcodeid { get; set; }
        public string districtname { get; set; }
        public int districtlgdcode { get; set; }

    }

    /// <summary>
    /// Identical in shape and member types to BeneficiaryStatelist, including the int state code.
    /// </summary>
    public class custstatelist
    {
        public int statelgdcodeid { get; set; }
        public string statename { get; set; }
        public int statelgdcode { get; set; }
    }

    public class Schemelist
    {
        public int SchemeHeadId { get; set; }
        public string Schemename { get; set; }
    }

    public class SubSchemeList
    {
        public int SubSchemeId { get; set; }
        public string SubSchemename { get; set; }
    }

    public class SHGList
    {
        public int SHGId { get; set; }
        public string SHGName { get; set; }
    }

    /// <summary>
    /// Holds the certificate fields that signatories also carries, with dates as strings;
    /// IsDSCExpire is an int flag rather than a bool.
    /// </summary>
    public class ExtractDscData
    {
        public string startDate { get; set; }
        public string endDate { get; set; }
        public string certificateNumber { get; set; }
        public string certificateIssuer { get; set; }
        public string certificateThumbPrint { get; set; }
        public int IsDSCExpire { get; set; }
    }

    /// <summary>
    /// hour and minute are separate strings, so "9" and "09" are both storable and no 0-23 or 0-59
    /// range is checked; EODTime has the same shape but no shared base type.
    /// </summary>
    public class BODTime
    {
        public string hour { get; set; }
        public string minute { get; set; }
    }

    public class EODTime
    {
        public string hour { get; set; }
        public string minute { get; set; }
    }


    /// <summary>
    /// Month labels are strings while the matching balances are doubles, so pairing PreviousMonth
    /// with PreviousMonthBalance is by convention only.
    /// </summary>
    public class Dashboard
    {
        public int CustomerCount { get; set; }
        public double CurrentBalance { get; set; }
        public string PreviousMonth { get; set; }
        public string CurrentMonth { get; set; }
        public double PreviousMonthBalance { get; set; }
        public double CurrentMonthBalance { get; set; }
    }

    public class SweepVolume
    {
        public List<Dashboard> dashboardList { get; set; }
        public List<Swimlane> swimlaneList { get; set; }

        public CurrentMonth currentMonth { get; set; }
    }


    public class DashboardPiChart
    {

        public double value { get; set; }
        public string name { get; set; }

    }

    public class StateContribution
    {
        public List<DashboardPiChart> dashboardPiChartsList { get; set; }
        public CurrentMonth currentMonth { get; set; }
    }


    /// <summary>
    /// Direction is held in the bool up, separate from the int value; nothing stops value from also
    /// being negative, so the two can disagree.
    /// </summary>
    public class Delta
    {
        public bool up { get; set; }
        public int value { get; set; }
    }

    public class LiveUpdateChart
    {
        /// <summary>
        /// The inner ArrayLists are untyped, so each element comes back as object and must be cast,
        /// and numbers unboxed, by the reader.
        /// </summary>
        public List<System.Collections.ArrayList> liveChart { get; set; }
        public Delta delta { get; set; }
        public double dailyIncome { get; set; }
    }

    public class TrafficList
    {
        public string date { get; set; }
        public int value { get; set; }
        public Delta delta { get; set; }

        public Comparison comparison { get; set; }
    }

    public class RegionCustomerCount
    {
        public List<TrafficList> trafficList { get; set; }

        public CurrentPeriod currentPeriod { get; set; }
    }

    /// <summary>
    /// Holds the previous and next neighbours of a point as separate date strings and int values.
    /// </summary>
    public class Comparison
    {
        public string prevDate { get; set; }
        public int prevValue { get; set; }
        public string nextDate { get; set; }
        public int nextValue { get; set; }
    }

    public class TrafficBar
    {
        public string StateName { get; set; }
        public double CurrentBalance { get; set; }
    }

    public class CurrentPeriod
    {
        /// <summary>
        /// One bool covers week, month or year alike, so which period applies is not encoded here;
        /// only the PeriodLabel text can tell them apart.
        /// </summary>
        public bool IsCurrentWeekORMonthORYear { get; set; }
        public string PeriodLabel { get; set; }
    }

    public class RegionRelationshipValue
    {
        public List<TrafficBar> trafficBarsList { get; set; }
        public CurrentPeriod currentPeriod { get; set; }
    }

    public class Transaction
    {
        public List<Summary> summary { get; set; }

        public List<string> chartLabel { get; set; }
        /// <summary>
        /// linesData is a list of object, so its element shape is fixed by whoever fills it, not by
        /// this type.
        /// </summary>
        public List<object> linesData { get; set; }
    }

    public class Summary
    {
        public string title { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// value and activeProgress are independent doubles; neither is bounded, so a progress above
    /// 100 or below 0 is representable.
    /// </summary>
    public class ProgressInfo
    {
        public string title { get; set; }
        public double value { get; set; }
        public double activeProgress { get; set; }
        public string description { get; set; }
    }

    public class OutlineUserData
    {
        public string label { get; set; }
        public int value { get; set; }
    }

    /// <summary>
    /// NewUsersPerc and OldUsersPerc are separate doubles. Nothing forces them to sum to 100, as
    /// 62.5 and 37.5 do.
    /// </summary>
    public class UserAnalytics
    {
        public List<int> innerLinePoints { get; set; }
        public List<OutlineUserData> OutlineData { get; set; }
        public int pieChartValue { get; set; }

        public int NewUsersCount { get; set; }
        public double NewUsersPerc { get; set; }
        public double OldUsersPerc { get; set; }
        public List<Series> series { get; set; }


        public CurrentMonth currentMonth { get; set; }

        public int TotalUsers { get; set; }
        public int TodayNewBankUser { get; set; }
        public int TodayNewCorporateUser { get; set; }

    }
}
