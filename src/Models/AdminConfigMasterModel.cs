/*
 * Defines two data holders for admin configuration values, a plain one and one used for edits,
 * with rates and amounts held as double and no range checks.
 */
using System.Web;

namespace LMSBankApi.Models
{
    public class AdminConfigMasterModel
    {
        /// <summary>
        /// Numeric fields start at 0 when unset, so a new model looks the same as one whose values
        /// were deliberately set to 0.
        /// </summary>
        public int AdminId { get; set; }
        public double AdminExpense { get; set; }
        public double Ulbaoe { get; set; }
        public double UlbIec { get; set; }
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
        public double AOE { get; set; }
        public double ICE { get; set; }
        public double Area { get; set; }
        public double Tax { get; set; }
        public double AuditValue { get; set; }
        public double PopulationPercentage { get; set; }
        /// <summary>
        /// BOD and EOD are strings, unlike the numeric settings around them, and nothing here
        /// checks their format.
        /// </summary>
        public string BOD { get; set; }
        public string EOD { get; set; }
        public double AuthFingerPrintAmount { get; set; }
        public double SHGReserve { get; set; }
        public double CoolingPeriod { get; set; }
    }
    /// <summary>
    /// Repeats every AdminConfigMasterModel property with the same type and adds AdminEditId and
    /// NEFTSuccessDays; it does not inherit from that class, so a property added to one must be
    /// added to the other by hand.
    /// </summary>
    public class EditAdminConfigMasterModel
    {
        public int AdminId { get; set; }
        public int AdminEditId { get; set; }
        public double AdminExpense { get; set; }
        public double Ulbaoe { get; set; }
        public double UlbIec { get; set; }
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
        public double AOE { get; set; }
        public double ICE { get; set; }
        public double Area { get; set; }
        public double Tax { get; set; }
        public double AuditValue { get; set; }
        public double PopulationPercentage { get; set; }
        public string BOD { get; set; }
        public string EOD { get; set; }
        public double AuthFingerPrintAmount { get; set; }
        public double SHGReserve { get; set; }
        public double CoolingPeriod { get; set; }
        /// <summary>
        /// NEFTSuccessDays is int, unlike the double CoolingPeriod, so it holds whole numbers only.
        /// </summary>
        public int NEFTSuccessDays { get; set; }
    }
}
