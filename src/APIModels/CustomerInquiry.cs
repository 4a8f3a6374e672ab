/*
 * Describes the account validation reply: a root whose Data holds a transaction status, a list of
 * account details, customer memos and one customer record with its addresses. The types hold
 * values only through public get/set properties and contain no logic, so their shape alone decides
 * what a reply can carry.
 */
using System.Collections.Generic;

namespace LMSBankApi.APIModels
{
    /// <summary>
    /// Root of the reply; all content sits under Data, so a reply without it leaves Data null.
    /// </summary>
    public class AccountValidateAPI
    {
        public AccountData Data { get; set; }
    }
    /// <summary>
    /// One account per entry. Amounts are doubles and so carry binary floating-point rounding,
    /// while dates such as DatAcctOpen, DatValue and DatRestrictionStart stay as unparsed strings.
    /// </summary>
    public class AccountDetail
    {
        public string ModuleCode { get; set; }
        public string ProductName { get; set; }
        public string AccountId { get; set; }
        public int CurrencyCode { get; set; }
        public string CurrencyShortName { get; set; }
        public string CustomerRelationship { get; set; }
        public double BalanceBook { get; set; }
        public double UnclearFunds { get; set; }
        public string Classification { get; set; }
        public string Reason { get; set; }
        public double BillAmount { get; set; }
        public double OriginalBalance { get; set; }
        public string CurrentStatus { get; set; }
        public string CurrentStatusDescription { get; set; }
        public double AcyAmount { get; set; }
        public double AvailableBalance { get; set; }        
        public double lcyAmount { get; set; }
        public double TotalAcyAmount { get; set; }
        public double TotalLcyAmount { get; set; }
        public string BranchName { get; set; }
        public string ExternalAccountId { get; set; }
        public double FutureDatedAmount { get; set; }
        /// <summary>
        /// SafeDepositBoxId, MonthsSinceActive, CodDepNo and ProdCode are non-nullable ints, so an
        /// absent value reads as 0.
        /// </summary>
        public int SafeDepositBoxId { get; set; }
        public string DatAcctOpen { get; set; }
        public string DatRelation { get; set; }
        public int MonthsSinceActive { get; set; }
        public double BalUncollecPrinc { get; set; }
        public double BalUncollecInt { get; set; }
        public double TotalBalUncollecPrinc { get; set; }
        public double TotalBalUncollecInt { get; set; }
        public double TotalBalBook { get; set; }
        public string DatValue { get; set; }
        public double BalPrincipal { get; set; }
        public double RatInt { get; set; }
        public int CodDepNo { get; set; }
        public double AmtInstal { get; set; }
        public double OtherArr { get; set; }
        public string BranchCode { get; set; }
        public string FlagTdLinkage { get; set; }
        public double AmountMaturity { get; set; }
        public string DatRestrictionStart { get; set; }
        public string DescRestriction { get; set; }
        public string MakerRestriction { get; set; }
        public double AmtAvgMonBal { get; set; }
        public double AmtAvgPrevMonBal { get; set; }
        public double OdLimit { get; set; }
        public double AuthorizedOdLimit { get; set; }
        public double AmtHold { get; set; }
        /// <summary>
        /// AmtLien and CasaMinimumBalance are strings, unlike the double amounts around them, so
        /// they must be parsed before any arithmetic.
        /// </summary>
        public string AmtLien { get; set; }
        public int ProdCode { get; set; }
        public string CasaMinimumBalance { get; set; }
    }
    public class Address
    {
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string Line3 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string Zip { get; set; }
        public string NumCopies { get; set; }
    }
    /// <summary>
    /// The customer record; Address is a list, so several addresses can be held, and BirthDate and
    /// the Aadhaar update date stay as text.
    /// </summary>
    public class CustomerInfo
    {
        public string CustomerId { get; set; }
        public string NationalIdentificationCode { get; set; }
        public string Prefix { get; set; }
        public string FirstName { get; set; }
        public string MidName { get; set; }
        public string LastName { get; set; }
        public string ShortName { get; set; }
        public string FullName { get; set; }

        public List<Address> Address { get; set; }
        public string BirthDate { get; set; }
        public string CategoryType { get; set; }
        public string Sex { get; set; }

        /// <summary>
        /// Both availability flags are non-nullable, so a missing value reads as false.
        /// </summary>
        public bool IsImageAvailable { get; set; }        
        public bool IsSignatureAvailable { get; set; }
        public string CombWithdrawBal { get; set; }
        public string AgeOfCustRel { get; set; }
        public string AadhaarNumberUpdatedDate { get; set; }
        public string HomeBranch { get; set; }
        public string MobileNumber { get; set; }
        public string EmailId { get; set; }
        public string IcType { get; set; }
        public string IcTypeDesc { get; set; }
    }

    /// <summary>
    /// Has no properties, so each memo entry keeps no data; only the number of entries in
    /// AccountData.CustomerMemo carries information.
    /// </summary>
    public class CustomerMemo
    {

    }

    /// <summary>
    /// Payload under AccountValidateAPI.Data, grouping the status, the account list, the memos and
    /// the customer record; each stays null when the reply leaves it out.
    /// </summary>
    public class AccountData
    {
        public TransactionStatus TransactionStatus { get; set; }
        public List<AccountDetail> AccountDetails { get; set; }
        public List<CustomerMemo> CustomerMemo { get; set; }
        public CustomerInfo CustomerInfo { get; set; }
    }



    /// <summary>
    /// Empty type, so ExtendedReply keeps nothing from the reply.
    /// </summary>
    public class ExtendedReply
    {

    }

    /// <summary>
    /// Outcome fields of the reply; apart from ExtendedReply and the final bool they are all
    /// strings, so codes such as ReplyCode and ErrorCode are compared as text.
    /// </summary>
    public class TransactionStatus
    {
        public string IsOverriden { get; set; }
        public string ReplyCode { get; set; }
        public string SpReturnValue { get; set; }
        public string ExternalReferenceNo { get; set; }
        public string IsServiceChargeApplied { get; set; }
        public string ErrorCode { get; set; }
        public ExtendedReply ExtendedReply { get; set; }
        public bool FCYHangeHandlingApplied { get; set; }
    }
}
