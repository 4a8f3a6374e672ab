/*
 * Defines data holders for an account link, its relations and sweep settings, with no logic of
 * their own. AccoutnLinkClass bundles one AccountLinkMaster with its list of AccountRelation rows
 * and a message, and AccountTypeClass pairs an Account list with an AccountType list.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace LMSBankApi.Models
{
    public class AccountLinkMaster
    {
        /// <summary>
        /// AclinkId is a string here but an int on AccountRelation, so linking the header to its
        /// rows needs a conversion; int.Parse("12") gives 12, while null throws
        /// ArgumentNullException and non-numeric text throws FormatException.
        /// </summary>
        public string AclinkId { get; set; }
        public string CustomerId { get; set; }
        public string OutputJson { get; set; }
        public string status { get; set; }
        public string statusList { get; set; }
        public string AccLinkName { get; set; }
        public string CustomerName { get; set; }
        public string Comments { get; set; }
        public string AccountType { get; set; }
        public string UserId { get; set; }
        /// <summary>
        /// CreatedBy and UpdatedBy are strings, while CreatedById and UpdatedById hold int values;
        /// each pair is set separately and nothing keeps them in step.
        /// </summary>
        public string CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string DateCreated { get; set; }
        public string UpdatedBy { get; set; }
        public string UpdatedDate { get; set; }
        public string Oldcomment { get; set; }
        public int StructorId { get; set; }
        public string StructorName { get; set; }
        public int Priority { get; set; }
        public string CustomerStatus { get; set; }
        public int CreatedById { get; set; }
        public int UpdatedById { get; set; }
        public int SweepExecutionApproval { get; set; }
        public string AccLinkStatusName { get; set; }
        public string NewAccLinkName { get; set; }
        public int SweepApprovalRequestedBy { get; set; }
        public string RefAclinkId { get; set; }
        public int IsLastApproved { get; set; }
        public int sweepStatus { get; set; }
        public string stageWorkFlowName { get; set; }
        public string oldAccStatus { get; set; }
        public int canApproveRecord { get; set; }
        public int workflowStageNumber { get; set; }
        public string lastActionBy { get; set; }
        public string moduleName { get; set; }
        /// <summary>
        /// The initializer gives canUserCreate a non-null value on every new instance, unlike the
        /// other string properties here, which start as null.
        /// </summary>
        public string canUserCreate { get; set; } = "";
    }
    public class AccoutnLinkClass
    {
        public AccountLinkMaster AccLink { get; set; }
        /// <summary>
        /// Null unless assigned, so iterating it without a null check throws
        /// NullReferenceException.
        /// </summary>
        public List<AccountRelation> AccLinkDetails { get; set; }
        public string msg { get; set; }
    }

    public class SweepNameCls
    {
        public string sweepName { get; set; }
        public int BodSweepExecutionType { get; set; }
        public int EodSweepExecutionType { get; set; }
    }
    public class AccountLinkStatus
    {
        public int AccLinkStatusId { get; set; }
        public string AccLinkStatusName { get; set; }
    }
    public class AccountProperties
    {
        public int AcPropertyId { get; set; }
        public int AcLinkRelationId { get; set; }
        public string AccountType { get; set; }
        public string SweepMethod { get; set; }
        /// <summary>
        /// Amounts are double, while the transfer limits and deficit below are int; a fractional
        /// limit such as 12.5 fits there only through an explicit cast, which truncates it to 12.
        /// </summary>
        public double FixedSweepAmount { get; set; }
        public double TargetBalanceAmount { get; set; }
        public string Frequency { get; set; }
        public string FrequencyDay { get; set; }
        public string FrequencyTime { get; set; }
        public int SweepPriority { get; set; }
        public string SweepDirection { get; set; }
        public bool ReverseSweep { get; set; }
        public string ReverseSweepFrequency { get; set; }
        public string ReverseFrequencyDay { get; set; }
        public string TriggerPoint { get; set; }
        public int TransferLimitPercentage { get; set; }
        public int TransferLimitValue { get; set; }
        public int MaximumAmtDeficit { get; set; }
        public int MaximumTransferFromParent { get; set; }
        public int MinimumTransferFromParent { get; set; }
        public int AboveSurplusFromChild { get; set; }
        public bool SweepStatus { get; set; }
        public double FixedSweepPercentAmt { get; set; }
        public string msg { get; set; }

        public string UserId { get; set; }
        public int StructorId { get; set; }
    }

    public class TypeMaster
    {
        public int TypeId { get; set; }
        public string Type { get; set; }
        public string value { get; set; }
    }
    public class AccountRelation
    {
        public int AcLinkRelationId { get; set; }
        public int AclinkId { get; set; }
        public int AccountId { get; set; }
        public int ParentId { get; set; }
        public int BlockId { get; set; }
        public string AccountNumber { get; set; }
        public double CurrentBalance { get; set; }
        public int Accountstatus { get; set; }
        public bool IsNotionalPoolAccount { get; set; }
        public string ACCOUNTNAME { get; set; }
        public string BANKNAME { get; set; }
        /// <summary>
        /// Each new relation starts with level 1 and visted false, so rows whose level is never set
        /// report 1, not 0.
        /// </summary>
        public int level { get; set; }= 1;
        public bool visted { get; set; }
        public double LimitAmt { get; set; }
        public double UtilizedAmt { get; set; }
    }
    public class AccountTypeClass
    {
        public List<Account> AccountsList { get; set; }
        public List<AccountType> AccountTypeList { get; set; }
    }

}
