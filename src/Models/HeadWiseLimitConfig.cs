/*
 * Data shapes for spending limits set per scheme head, the list of head components, and files
 * taken in over SFTP for limits. LimitAuditReport holds audit rows that record each change to a
 * limit setting as an old and a new value.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace LMSBankApi.Models
{
    /// <summary>
    /// A limit for one head component under one limit configuration, with the amount held as a
    /// string.
    /// </summary>
    public class HeadWiseLimitConfig
    {
        public int HeadWiseLimitConfiguratonId { get; set; }
        /// <summary>
        /// Id of the limit configuration master record that this head limit belongs to.
        /// </summary>
        public int LimitConfigMasterIdforHead { get; set; }
        public int LimitHeadComponentId { get; set; }
        public int SchemeHeadId { get; set; }        
        public string Schemename { get; set; }
        public String HeadComponent { get; set; }
        public string HeadWiseLimitAmount { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// ReviewStatus is numeric, while Status is text.
        /// </summary>
        public int ReviewStatus { get; set; }
        public int Isdelete { get; set; }
        public String msg { get; set; }
        public String CreatedBy { get; set; }
        public String CreatedDate { get; set; }
        public String UpdatedBy { get; set; }
        public String UpdatedDate { get; set;}
    }

    public class LimitHeadComponentslist
    {
        public int LimitHeadComponentId { get; set; }
        public string HeadComponent { get; set; }
    }

    public class limitSftpFiles
    {
        public string filpath { get; set; }
        public string batchid { get; set; }
        /// <summary>
        /// Ids of the records linked to this file and batch.
        /// </summary>
        public List<int> connectedids { get; set; }
    }

	/// <summary>
	/// One audit row per changed field, with the old and new values, the action taken and the user
	/// who made the change.
	/// </summary>
	public class LimitAuditReport
	{
		public string CustomerName { get; set; }
		public string AccountNumber { get; set; }
		public string AccountName { get; set; }
		public string LimitConfigMasterId { get; set; }		
		public string fieldValue { get; set; }
		public string oldValue { get; set; }
		public string newValue { get; set; }
		public string action { get; set; }
		public string modifiedUser { get; set; }
		public string createdDate { get; set; }
		public string DateCreated { get; set; }
	}
}
