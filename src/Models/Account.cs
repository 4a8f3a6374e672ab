/*
 * Defines data-only classes for accounts, account types, upload rows, location lookups, limit
 * figures and a validation result, none with methods or checks. Location codes appear in two
 * forms: Account and UploadAccount carry them as strings such as DstCd and TehsilCd, while the
 * lookup rows whose names end in listac carry int LGD codes, so matching them needs a conversion.
 * Several similar fields also differ in numeric type from class to class.
 */
namespace LMSBankApi.Models
{
    public class Account
    {
        public string AccountId { get; set; }
        public string ContactPerson { get; set; }
        public string Cd { get; set; }
        public string DstCd { get; set; }
        public string PrvcCd { get; set; }
        public string MobileNumber { get; set; }
        public string EmailId { get; set; }
        public string AccountName { get; set; }
        public string CustomerName { get; set; }
        public string AccountStatus { get; set; }
        public string HoldingAccountStatus { get; set; }
        public string AccountType { get; set; }
        public string MIVIVOAccountType { get; set; }
        public string AccountNumber { get; set; }
        public string AccountDiscription { get; set; }
        public string BranchCode { get; set; }
        public string BranchName { get; set; }
        public string BICCode { get; set; }
        public string IFSCCode { get; set; }
        public string MICPCode { get; set; }
        public string CurrencyCode { get; set; }
        public string BaseCurrency { get; set; }
        public string ForeignCurrency { get; set; }
        /// <summary>
        /// Balances and utilization figures are strings, so arithmetic needs parsing first;
        /// decimal.Parse throws ArgumentNullException on null and FormatException on an empty
        /// string, and uses the current culture's separators when none is given.
        /// </summary>
        public string CurrentBalance { get; set; }
        public string TotalAllocatedBalance { get; set; }
        public string SanctionedAllocatedBalance { get; set; }
        public string SchemeCUtilization { get; set; }
        public string SchemeBUtilization { get; set; }
        public string SchemeAUtilization { get; set; }
        public string CorporationCode { get; set; }
        public string BankName { get; set; }
        public string CustomerId { get; set; }
        public string Correspondent { get; set; }
        public string AccountAddress { get; set; }
        public string AccountCode { get; set; }
        public string msg { get; set; }
        /// <summary>
        /// Unset bool flags read as false and unset ints such as reviewStatus and filterStatus read
        /// as 0, so an unassigned value cannot be told apart from an explicit 0 or false.
        /// </summary>
        public bool IsNegative { get; set; }
        public int reviewStatus { get; set; }
        public string userId { get; set; }
        public bool IsAccountTypeDisable { get; set; }
        public int filterStatus { get; set; }
        public int branchId { get; set; }
        public string filterNewStatus { get; set; }
        public int CreatedBy { get; set; }
        public int Updatedby { get; set; }
        public string RequestType { get; set; }
        public string CreatedDate { get; set; }
        public string DateCreated { get; set; }
        public string UserName { get; set; }
        public bool checkerAccess { get; set; }
        public bool adminAccess { get; set; }
        public string UpdatedName { get; set; }
        public string UpdatedDate { get; set; }
        public bool IsDisableAccount { get; set; }
        public string CustomerStatus { get; set; }
        public int IsRTGSEnable { get; set; }
        public int IsCorrespondentBank { get; set; }
        public int AccountlistCount { get; set; }
        public int MappedAccountId { get; set; }
        public string MappedAccountNumber { get; set; }
        public bool IsNotionalPoolAccount { get; set; }
        public bool IsNotionalMapped { get; set; }
        public string ViewMode { get; set; }
        public bool isIFSC { get; set; }
        public string TehsilCd { get; set; }
        public string BlockCd { get; set; }
        public string TownCd { get; set; }
        public string VillageCd { get; set; }
        public string HoldingAccount { get; set; }
        public string Users { get; set; }
        public string UtilizedAmt { get; set; }
        public string LimitAmt { get; set; }
        public string ULBName { get; set; }
        public string ZBA { get; set; }
        public string SNA { get; set; }
        /// <summary>
        /// Population is int and Area double here, while ULBAccountLimit holds both as decimal and
        /// AdminConfigMaster holds Area as int; moving Area 12.5 into an int needs an explicit
        /// cast, which truncates it to 12.
        /// </summary>
        public int Population { get; set; }
        public double Area { get; set; }
        public string ULBID { get; set; }
        public string ULBChildId { get; set; }

        public string ICEAccount { get; set; }
        public string HoldingACC { get; set; }
        public string AEOAccount { get; set; }

        public string SchemeCWOUtilization { get; set; }
        public string SchemeBWOUtilization { get; set; }
        public string SchemeAWOUtilization { get; set; }

    }

    /// <summary>
    /// CustomerId is int here but string on Account, so joining the two needs a conversion.
    /// </summary>
    public class AccountType
    {
        public int AccountTypeId { get; set; }
        public string AccountTypeName { get; set; }
        public int CustomerId { get; set; }
        public string AccountTypeValue { get; set; }

    }
    /// <summary>
    /// Carries a subset of Account's fields as strings, plus SrNO and ChildAgencyUniqueCode, which
    /// Account does not have.
    /// </summary>
    public class UploadAccount
    {
        public string ContactPerson { get; set; }
        public string Cd { get; set; }
        public string DstCd { get; set; }
        public string PrvcCd { get; set; }
        public string MobileNumber { get; set; }
        public string EmailId { get; set; }
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
        public string AccountType { get; set; }
        public string CustomerName { get; set; }
        public string BranchName { get; set; }
        public string AccountDiscription { get; set; }
        public string CurrencyCode { get; set; }
        public string BaseCurrency { get; set; }
        public string ForeignCurrency { get; set; }
        public string CurrentBalance { get; set; }
        public int SrNO { get; set; }
        public string AccountAddress { get; set; }
        public string AccountCode { get; set; }
        public string IFSCCode { get; set; }
        public bool isIFSC { get; set; }
        public string TehsilCd { get; set; }
        public string BlockCd { get; set; }
        public string TownCd { get; set; }
        public string VillageCd { get; set; }
        public string MIVIVOAccountType { get; set; }
        public string ChildAgencyUniqueCode { get; set; }
    }
    /// <summary>
    /// Each lookup row pairs an int id, a name and an int LGD code; as an int, a code parsed from
    /// "0045" keeps only 45, so leading zeros are lost.
    /// </summary>
    public class townlistac
    {
        public int id { get; set; }
        public string townname { get; set; }
        public int townlgdcode { get; set; }
    }
    public class villagelistac
    {
        public int id { get; set; }
        public string villagename { get; set; }
        public int villagelgdcode { get; set; }
    }
    public class blocklistac
    {
        public int id { get; set; }
        public string blockname { get; set; }
        public int blocklgdcode { get; set; }
    }
    public class tehsillistac
    {
        public int id { get; set; }
        public string tehsilname { get; set; }
        public int tehsillgdcode { get; set; }
    }
    /// <summary>
    /// The district and state rows call their key fields districtlgdcodeid and statelgdcodeid, not
    /// id, so code written for the other lookup rows cannot read them by the same property name.
    /// </summary>
    public class districtlistac
    {
        public int districtlgdcodeid { get; set; }
        public string districtname { get; set; }
        public int districtlgdcode { get; set; }
    }
    public class statelistac
    {
        public int statelgdcodeid { get; set; }
        public string statename { get; set; }
        public int statelgdcode { get; set; }
    }
    public class accountDetails
    {
        public string accountAddress1 { get; set; }
        public string accountAddress2 { get; set; }
        public string accountIfsc { get; set; }
        public string accountBranchName { get; set; }
        public string balance { get; set; }
        public string AccountName { get; set; }
    }
    /// <summary>
    /// Population and Area are decimal, while limits, wattages and tax collections are strings; the
    /// two bool flags default to false and IsFirstAllocation to 0.
    /// </summary>
    public class ULBAccountLimit
    {
        public decimal Population { get; set; }
        public decimal Area { get; set; }
        public string ULBName { get; set; }
        public string AccountId { get; set; }
        public string PopulationWattage { get; set; }
        public string AreaWattage { get; set; }
        public string PopulationTaxColloection { get; set; }
        public string AreaTaxColloection { get; set; }
        public string AnnualAmount { get; set; }
        public string AllocationLimit { get; set; }
        public bool isPopulationTaxColloection { get; set; }
        public bool isAreaTaxColloection { get; set; }
        public int UlbId { get; set; }
        public string BalanceLimit { get; set; }
        public string AEObalancelimit { get; set; }
        public string IECbalancelimit { get; set; }
        public int IsFirstAllocation { get; set; }
    }
    /// <summary>
    /// AdminExpense is decimal here but double on AdminConfigMasterModel; a double-to-decimal cast
    /// throws OverflowException for NaN, infinities or values beyond decimal's range.
    /// </summary>
    public class AdminConfigMaster
    {
        public decimal AdminExpense { get; set; }
        public decimal ULBAANDOE { get; set; }
        public decimal ULBIEC { get; set; }
        public string RemainingAllocatedAmount { get; set; }
        public string Utilized { get; set; }
        public int Area { get; set; }
        public int Tax { get; set; }
        public int AuditValue { get; set; }
        public int Population { get; set; }
    }
    /// <summary>
    /// A new result has IsValid false and AvailableBalance 0, so a result that is never filled in
    /// reads as invalid with no balance.
    /// </summary>
    public class AccountValidationResult
    {
        public double AvailableBalance { get; set; }
        public bool IsValid { get; set; }
    }
}
