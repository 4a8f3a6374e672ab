/*
 * Holds one account's link record as plain properties: identifiers, current balance, budgeted
 * amount, rule count and two notional flags.
 */
using System;
using System.Data.OleDb;
using Oracle.ManagedDataAccess.Client;



namespace LMSBankApi.Models
{
    public class SchemeAccountRelation
    {

        public Int32 scAcLinkRelationId { get; set; }
        public Int32 scAclinkId { get; set; }
        public Int32 AccountId { get; set; }
        public Int32 ParentId { get; set; }
        public Int32 BlockId { get; set; }
        public string AccountNumber { get; set; }
        public double CurrentBalance { get; set; }
        public double scBudgetedAmount { get; set; }
        public Int32 RuleCount { get; set; }
        /// <summary>
        /// IsNotionalPoolAccount is a bool while IsNotionalMapped is an Int32, so the two flags
        /// have different value ranges.
        /// </summary>
        public Boolean IsNotionalPoolAccount { get; set; }
        public Int32 IsNotionalMapped { get; set; }





    }
}
