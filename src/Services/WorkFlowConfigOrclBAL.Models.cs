/*
 * Data shapes for workflow stage configuration. WORKFLOWCONFIG carries one stage of a module's
 * approval flow, both into the XML built for saving and out of the rows read back.
 * idWORKFLOWCONFIG pairs a login id with a module id.
 */
using System.Collections.Generic;
using System.Web;
using Oracle.ManagedDataAccess.Client;
using Newtonsoft.Json;
using LMSBankApi.Models;
using Newtonsoft.Json.Linq;

namespace LMSBankApi.Services
{
    public class WORKFLOWCONFIG
    {
        public int workFlowConfigId { get; set; }
        public int workFlowModuleId { get; set; }
        public int workFlowRoleId { get; set; }
        public string workFlowStageName { get; set; }
        public int workFlowStageNumber { get; set; }
        public string approveButtonName { get; set; }
        public string rejectButtonName { get; set; }
        public int stageNumberAfterRejection { get; set; }
        /// <summary>
        /// GetXmlPath joins these values with commas into one XML element. GetWorkflowConfig never
        /// fills this list; it puts the stored text into roleName instead.
        /// </summary>
        public List<string> workflowParamaters { get; set; }
        public string moduleName { get; set; }
        public string roleName { get; set; }
        /// <summary>
        /// Holds the login user id in AES-encrypted form. The service decrypts it and converts it
        /// to an integer before calling the database.
        /// </summary>
        public string enLoginUserId { get; set; }
        public int customerId { get; set; }
        public string customerName { get; set; }
    }
    public class idWORKFLOWCONFIG
    {
        public string LoginId { get; set; }
        public int workFlowModuleId { get; set; }
     }
}
