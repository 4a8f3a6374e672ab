/*
 * Shapes the data for linking a scheme to accounts. It covers a master record, a wrapper that
 * pairs that record with relation details and a message, a created and updated stamp, structure
 * types, and per-link fund and sweep properties that list rule ids. The classes only hold values.
 */
using System.Collections.Generic;
using System.Web;

namespace LMSBankApi.Models
{
    public class SchemeAccountLinkMaster
    {
        public int SchemeAclinkId { get; set; }
        public int CustomerId { get; set; }
        public string OutputJson { get; set; }
        public string SchemeAccountstatus { get; set; }

        public string Comments { get; set; }
        public string Oldcomment { get; set; }
        public string UserId { get; set; }
        public int SchemeId { get; set; }
        public int StructorId { get; set; }
        /// <summary>
        /// StructorName is an int here but a string on StructorType, so one cannot be assigned to
        /// the other without conversion.
        /// </summary>
        public int StructorName { get; set; }
        public int Priority { get; set; }
        public int CreatedBy { get; set; }
        public int UpdatedBy { get; set; }

    }

    public class schemeAccoutnLinkClass
    {
        public SchemeAccountLinkMaster SchemeAccountLink { get; set; }
        public List<SchemeAccountRelation> SchemeAccountLinkRelationDetails { get; set; }
        public string msg { get; set; }
    }


    public class SchemeAcCreatedUpdated
    {
        //only for update tab
        public int CreatedBy { get; set; }
        public int UpdatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string UpdatedDate { get; set; }
        public string UserName { get; set; }

    }

    public class StructorType
    {
        public int StructorId { get; set; }
        public string StructorName { get; set; }
    }

    public class SchemeAccountLinkProperty
    {
        public int SchemeAccountPropertyId { get; set; }
        public int SchemeAccountLinkRelationId { get; set; }
        public double BudgetedFund { get; set; }
        public double UtilizedFund { get; set; }
        /// <summary>
        /// Nothing here keeps UnUtilizedFund equal to BudgetedFund minus UtilizedFund. With 1000
        /// budgeted and 300 used, it reads 700 only if a caller sets it to 700.
        /// </summary>
        public double UnUtilizedFund { get; set; }
        public double TransferLimit { get; set; }
        public string SweepMethod { get; set; }
        public double FixedSweepAmount { get; set; }
        public double FixedSweeppercentAmt { get; set; }
        public int SweepPriority { get; set; }
        public string msg { get; set; }
        /// <summary>
        /// rules holds rule ids only, and it stays null unless a caller sets it.
        /// </summary>
        public List<rulesClass> rules { get; set; }
    }

    public class rulesClass
    {
        public int RuleId { get; set; }
    }
}
