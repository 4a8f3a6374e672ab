/*
 * Describes one sweep relation between a child account and its parent, with balances, sweep
 * settings, status flags and contact details for both sides. It only holds values; how those
 * values combine is decided by the code that fills and reads it.
 */
namespace LMSBankApi.Models
{
    public class ReverseSweepManagement
    {
        public int TransactionId { get; set; }
        public int AccountRelationId { get; set; }
        public int AccountId { get; set; }
        public int ParentId { get; set; }
        /// <summary>
        /// ReverseSweep, SweepStatus, IsHoliday and CustomerStatus are bools, while AccountIsActive
        /// and ParentAccountIsActive are ints, so active checks compare numbers instead of testing
        /// a flag.
        /// </summary>
        public bool ReverseSweep { get; set; }
        /// <summary>
        /// SweepPriority and SweepMethod are strings here, whereas SchemeAccountLinkProperty holds
        /// SweepPriority as an int.
        /// </summary>
        public string SweepPriority { get; set; }
        public string SweepMethod { get; set; }
        /// <summary>
        /// Money values are doubles, so sums and comparisons carry binary rounding; for example,
        /// 0.1 + 0.2 is not exactly 0.3.
        /// </summary>
        public double BalanceTransfer { get; set; }
        public string SweepDate { get; set; }
        public double CurrentBalance { get; set; }
        public double FixedSweepAmount { get; set; }
        public double FixedSweepPercentAmount { get; set; }
        public bool IsOverdraft { get; set; }
        public string SweepDirection { get; set; }
        public bool SweepStatus { get; set; }
        public bool IsHoliday { get; set; }
        public bool CustomerStatus { get; set; }
        public int AccountIsActive { get; set; }
        public int ParentAccountIsActive { get; set; }
        public string AccountNumber { get; set; }
        public string ParentAccountNumber { get; set; }
        public int SweepId { get; set; }
        /// <summary>
        /// RefrenceNumber is bound by this exact spelling under name-based binding such as
        /// Json.NET, so renaming it changes which key fills it.
        /// </summary>
        public string RefrenceNumber { get; set; }
        public string IFSCCode { get; set; }
        public double TargetBalanceAmount { get; set; }
        public string ParentIFSCCode { get; set; }
        public string AcccountName { get; set; }
        public string ParentAcName { get; set; }
        public string StructureType { get; set; }
        public string BankName { get; set; }
        public string ParentBankName { get; set; }
        public bool IsSweepFailed { get; set; }
        public double UserTransactionLimit { get; set; }
        public string MobileNumber { get; set; }
        /// <summary>
        /// Each side has a notional pool flag next to its own mapped account number, IFSC and name
        /// fields, which are kept apart from AccountNumber and IFSCCode.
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
}
