/*
 * Holds one row of the rule summary report. A row carries the rule's definition (source and target
 * account type and id, field, condition, value, amount, priority and frequency), names, balances
 * and contact details for the accounts, and the rule's workflow state. All members are plain
 * settable properties.
 */
using System.Web;

namespace LMSBankApi.Models
{
    public class RuleSummaryReports
    {
        public int RuleId { get; set; }
        public int SchemeId { get; set; }
        public string TransactionType { get; set; }
        public string RuleName { get; set; }
        public string FromAccountType { get; set; }
        /// <summary>
        /// FromAccountId and ToAccountId are strings, although RuleId and SchemeId are ints.
        /// </summary>
        public string FromAccountId { get; set; }
        public string Field { get; set; }
        public string Condition { get; set; }
        public string Value { get; set; }
        public string ToAccountType { get; set; }
        public string ToAccountId { get; set; }
        /// <summary>
        /// TransactionAmount, ParentBalance and ChildBalance are text, so arithmetic on them needs
        /// parsing first.
        /// </summary>
        public string TransactionAmount { get; set; }
        public int Priority { get; set; }
        public string Frequency { get; set; }
        public int IsFailed { get; set; }
        public int CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string ExecutionDetail { get; set; }

        public string SchemeName { get; set; }
        public string FromAccountName { get; set; }
        public string ToAccountName { get; set; }
        public string ParentBalance { get; set; }
        public string ChildBalance { get; set; }

        public string DateCreated { get; set; }
        public string FromAccountNumber { get; set; }
        public string ToAccountNumber { get; set; }
        public string transfertype { get; set; }
        public string FromIFSCCode { get; set; }
        public string ToIFSCCode { get; set; }
        public string RefrenceNumber { get; set; }
        public string TransactionId { get; set; }

        public string FromMobileNumber { get; set; }

        public string childEMAILID { get; set; }
        public string childMOBILENUMBER { get; set; }
        public string childACCOUNTCODE { get; set; }
        public string childACCOUNTADDRESS { get; set; }
        public string parentsolid { get; set; }
        public string childsolid { get; set; }

        /// <summary>
        /// IsChildToParent is an int flag, and nothing here limits its values.
        /// </summary>
        public int IsChildToParent { get; set; }


        // Add NewField for New Sweep 
        public bool DEBITISNOTIONALPOOLACCOUNT { get; set; }

        public string DEBITMappedAccountNumber { get; set; }

        public string CREDITMappedAccountNumber { get; set; }

        public bool CREDITISNOTIONALPOOLACCOUNT { get; set; }


        public string CREDITMappedAccountIFSCCode { get; set; }

        public string CREDITMappedAccountName { get; set; }
        
        public string DEBITMappedAccountName { get; set; }

        /// <summary>
        /// canApproveRecord and workflowStageNumber match CanApproveRecord and WorkflowStageNumber
        /// on PaymentULB except for the lowercase first letter. Json.NET binds either casing by
        /// default, but a case-sensitive mapper would not.
        /// </summary>
        public int canApproveRecord { get; set; }

        public int workflowStageNumber { get; set; }
        public string workflowStatus { get; set; }


    }


}
