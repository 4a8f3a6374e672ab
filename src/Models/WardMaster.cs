/*
 * Holds one ward record: its ULB and child ids, status and review fields, audit fields and a list
 * count, with no logic.
 */
namespace LMSBankApi.Models
{
    public class WardMaster
    {
        public string WardId { get; set; }
        public string WardNumber { get; set; }

        public string WardName { get; set; }

        public string ULB { get; set; }

        public string ULBName { get; set; }

        public string ULBChildId { get; set; }

        /// <summary>
        /// IsDelete is a decimal, unlike the int Status and ReviewStatus fields.
        /// </summary>
        public decimal IsDelete { get; set; }

        public string WardMasterStatus { get; set; }

        public int ReviewStatus { get; set; }

        public int Status { get; set; }

        public string RequestType { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedName { get; set; }
        public string CreatedDate { get; set; }

        public string DateCreated { get; set; }
        public string UpdatedBy { get; set; }
        public string UpdatedDate { get; set; }
        
        /// <summary>
        /// LoggedInUser is an int while userId is a string, and the type does not link them.
        /// </summary>
        public int LoggedInUser { get; set; }
        public int WardListCount { get; set; }
        public string msg { get; set; }
        public string userId { get; set; }
        public int CurrentId { get; set; }
    }
}
