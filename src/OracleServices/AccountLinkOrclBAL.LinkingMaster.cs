/*
 * Loads the account-link records that one user may see in one module and turns each row into an
 * AccountLinkMaster with its ids re-encrypted and its approval rights worked out. It then asks a
 * workflow procedure about each distinct customer to set whether the user may create records. It
 * can also delete a link by id. GetAccountLinkingMaster calls getApproveRejectWorkflow with action
 * "get". The Oracle command and the decrypt helper are instance fields shared by the methods that
 * use them.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using static LMSBankApi.Controllers.AccountMasterApiController;

namespace LMSBankApi.OracleServices
{
    public partial class AccountLinkOrclBAL 
    {
        /// <summary>
        /// UserId and moduleName arrive encrypted. The decrypted userId must be an integer string,
        /// or Convert.ToInt32 throws.
        /// </summary>
        public List<AccountLinkMaster> GetAccountLinkingMaster(string UserId, string moduleName)
        {
            List<AccountLinkMaster> allAccountLinkingMaster = new List<AccountLinkMaster>();
            try
            {
                CommanCls.informationLog("AccountMasterApiController", "GetAccountLinkingMaster", "Funtion start", "Step 2");
                string userId = decrypt.DecryptStringAES(UserId);
                moduleName = decrypt.DecryptStringAES(moduleName);
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = Convert.ToInt32(userId);
                cmd.Parameters.Add("p_moduleName", OracleDbType.Varchar2).Value = moduleName;
                // The procedure returns its rows through this output ref cursor, which
                // GetDataTable reads into the table.
                cmd.Parameters.Add("cur", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AccountMasterApiController", "GetAccountLinkingMaster", "SP Executed", "Step 3");
                var allAccountLinking = ClsOracleDataBase.GetDataTable("UDPGetAccountLinkingMaster", cmd, "AccountLinkingMaster");
                if (allAccountLinking.Rows.Count > 0)
                {
                    foreach (DataRow dr in allAccountLinking.Rows)
                    {
                        AccountLinkMaster site = new AccountLinkMaster();
                        // An empty id stays empty. Otherwise it is encrypted again, so the caller
                        // only ever gets encrypted keys.
                        site.AclinkId = dr["AclinkId"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["AclinkId"].ToString());
                        site.AccLinkName = dr["Acclinkname"].ToString();
                        site.status = dr["AcclinkStatus"].ToString();
                        site.CustomerId = dr["custPKId"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["custPKId"].ToString());
                        site.CustomerName = dr["CustomerName"].ToString();
                        site.StructorName = dr["StructorName"].ToString();
                        site.Priority = Convert.ToInt32(dr["Priority"].ToString());
                        site.CreatedBy = dr["FirstName"].ToString();
                        // DateCreated and CreatedDate are the same sortdate in two layouts: a
                        // sortable date only, and a day-first date with 12-hour time.
                        site.DateCreated = Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd");
                        site.CreatedDate = Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt");
                        // Status "1" maps to Active and "2" to Pending. Anything else, including
                        // an empty value, maps to Inactive.
                        site.CustomerStatus = dr["CustomerStatus"].ToString() == "1" ? "Active" : (dr["CustomerStatus"].ToString() == "2" ? "Pending" : "Inactive");
                        site.CreatedById = Convert.ToInt32(dr["CreatedBy"].ToString());
                        site.AccLinkStatusName = dr["ACCLINKSTATUSNAME"].ToString();
                        site.SweepExecutionApproval = Convert.ToInt32(dr["SWEEPEXECUTIONAPPROVAL"].ToString());
                        site.SweepApprovalRequestedBy = Convert.ToInt32(dr["SweepApprovalRequestedBy"].ToString());
                        site.RefAclinkId = dr["RefAclinkId"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["RefAclinkId"].ToString());
                        site.IsLastApproved = Convert.ToInt32(dr["IsLastApproved"]);
                        // SweepStatus is the one numeric column here that treats an empty value as
                        // 0. The Convert.ToInt32 calls above need a number.
                        site.sweepStatus = dr["SweepStatus"].ToString() == "" ? 0 : Convert.ToInt32(dr["SweepStatus"]);
                        // The string is "entries|workflowName|stageNumber|lastApproveFlag". Its
                        // entries are comma-separated "type:userId:stage" values. Every "-1"
                        // substring becomes the creator's id.
                        string actionuserids = dr["actionuserids"].ToString().Replace("-1", dr["CreatedBy"].ToString());
                        if (actionuserids != "")
                        {
                            var workFlowDetails = actionuserids.Split('|')[0].Split(',').ToList().Where(o => o != "").ToList();
                            site.stageWorkFlowName = actionuserids.Split('|')[1];
                            site.workflowStageNumber = Convert.ToInt32(actionuserids.Split('|')[2]);
                            Int32 LastApproveFlag = Convert.ToInt32(actionuserids.Split('|')[3]);
                            // Keeps the users who approved ("A") at a stage below the current one.
                            // At stage 3, the entries "A:12:1,A:15:3,R:20:2" yield [12].
                            var approvedUserIdByList = workFlowDetails
                                .Where(o => (Convert.ToInt32(o.Split(':')[2]) < site.workflowStageNumber) && o.Split(':')[0] == "A")
                                .Select(o => Convert.ToInt32(o.Split(':')[1])).ToList();
                            // canApproveRecord is 1 only if the user has not approved at an
                            // earlier stage, the first entry is not an "R" entry holding
                            // ":userId:", and the flag equals 1. With the entries above, user 12
                            // gets 0. User 40 with flag 1 gets 1.
                            site.canApproveRecord = (approvedUserIdByList.Contains(Convert.ToInt32(userId)) || ((workFlowDetails[0].Contains("R:")) && workFlowDetails[0].Contains(":" + userId + ":")) || LastApproveFlag != 1) ? 0 : 1;

                        }
                        else
                        {
                            // A record with no workflow string gets no approval rights and stage
                            // 0.
                            site.workflowStageNumber = 0;
                            site.stageWorkFlowName = "";
                            site.canApproveRecord = 0;
                            site.lastActionBy = "Inserted by ";
                        }


                        allAccountLinkingMaster.Add(site);
                    }
                    // CustomerId is decrypted back to an integer. Distinct makes each customer
                    // appear once in the workflow request.
                    List<int> customerIds = allAccountLinkingMaster.Select(o => Convert.ToInt32(decrypt.DecryptStringAES(o.CustomerId))).Distinct().ToList();
                    // userId passes on still encrypted because getApproveRejectWorkflow decrypts
                    // every element itself.
                    var inputXML = customerIds.Select(customerId => new approveRejectWorkflow()
                    {
                        moduleName = moduleName,
                        customerId = customerId,
                        userId = UserId
                    }).ToList();
                    var workFlowData = getApproveRejectWorkflow(inputXML, "get");
                    foreach (var am in allAccountLinkingMaster)
                    {
                        // canUserCreate is "1" when any returned row's customerid string equals
                        // this record's CustomerId, and "0" otherwise.
                        am.canUserCreate = workFlowData.AsEnumerable().Where(o => o["customerid"].ToString() == am.CustomerId.ToString()).Count() == 0 ? "0" : "1";
                    }
                }

            }
            catch
            {
                // The bare throw keeps the original stack trace. When an exception is raised, the
                // end log entry is not written.
                throw;
            }
            CommanCls.informationLog("AccountMasterApiController", "GetAccountLinkingMaster", "Funtion End", "Step 4 end");
            return allAccountLinkingMaster;
        }
        /// <summary>
        /// Serialises the requests as `&lt;rows&gt;&lt;xmldata&gt;…&lt;/xmldata&gt;&lt;/rows&gt;`
        /// XML and sends them in batches of up to 1000 elements. Each batch goes to the procedure
        /// chosen by Action, and the results are merged into one table.
        /// </summary>
        public DataTable getApproveRejectWorkflow(List<approveRejectWorkflow> appRejWorkflow, string Action)
        {
            try
            {
                CommanCls.informationLog("AccountMasterApiController", "getApproveRejectWorkflow", "Funtion Start", "Step 2");
                // Uses its own clsEncr instance to decrypt the userId of each element.
                clsEncr decrypt = new clsEncr();
                DataTable resultData = new DataTable();
                StringBuilder sb = new StringBuilder();
                sb.Append("<rows>");
                OracleCommand oraCmd = new OracleCommand();
                int count = 0;
                foreach (var ele in appRejWorkflow)
                {
                    count++;
                    var userId = decrypt.DecryptStringAES(ele.userId);
                    // modulePrimaryKey is left out of an element when it is 0. Every other field
                    // is always written.
                    sb.Append("<xmldata>" +
                      " <moduleName>" + ele.moduleName + "</moduleName>" +
                      (ele.modulePrimaryKey == 0 ? "" : "<modulePrimaryKey>" + ele.modulePrimaryKey.ToString() + "</modulePrimaryKey>") +
                      "<userId>" + userId + "</userId>" +
                      "<aproveReject>" + ele.aproveReject + "</aproveReject>" +
                      "<customerId>" + ele.customerId.ToString() + "</customerId>" +
                      "</xmldata>");
                    // The batch is sent every 1000th element and at the last one. For 2500
                    // elements, that means three calls: at 1000, 2000 and 2500. An empty list
                    // sends nothing and returns an empty table.
                    if (count % 1000 == 0 || count == appRejWorkflow.Count)
                    {
                        sb.Append("</rows>");
                        // A new command per batch keeps the parameters of earlier batches from
                        // piling up.
                        oraCmd = new OracleCommand();
                        oraCmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = sb.ToString();
                        // "appRej" runs approveRejectWorkflow. Any other action, such as "get",
                        // runs GetWorkFlowStatus. Merge appends each batch's rows to resultData.
                        resultData.Merge(ClsOracleDataBase.GetDataTable((Action == "appRej") ? "approveRejectWorkflow" : "GetWorkFlowStatus", oraCmd, ""));
                        // The buffer is reset and the root reopened so the next batch is a
                        // separate well-formed document.
                        sb = new StringBuilder();
                        sb.Append("<rows>");
                    }
                }
                CommanCls.informationLog("AccountMasterApiController", "getApproveRejectWorkflow", "Funtion End", "Step 3");
                return resultData;
            }
            catch (Exception ex)
            {
                // Logs the exception, then rethrows it unchanged.
                CommanCls.logerrors("PaymentsApiController", "GetAcccountList", ex);
                throw;
            }
        }
        /// <summary>
        /// Both arguments arrive encrypted and must decrypt to integers. The method returns the
        /// procedure's message text, not a success flag.
        /// </summary>
        public string DeleteAccountLinkMasterById(string id, string loggedInUser)
        {
            try
            {
                CommanCls.informationLog("AccountMasterApiController", "DeleteAccountLinkMasterById", "Funtion Start", "Step 2");
                id = decrypt.DecryptStringAES(id);
                loggedInUser = decrypt.DecryptStringAES(loggedInUser);
                string status = string.Empty;

                cmd = new OracleCommand();
                cmd.Parameters.Add("v_AccLinkId", OracleDbType.Int32).Value = Convert.ToInt32(id);
                cmd.Parameters.Add("v_loggedInUser", OracleDbType.Int32).Value = Convert.ToInt32(loggedInUser);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AccountMasterApiController", "DeleteAccountLinkMasterById", "SP executed", "Step 3");
                DataSet dt = ClsOracleDataBase.GetDataSet("DeleteAccountLinkById", cmd);
                // The procedure must return at least one row with a Message column, or this
                // indexing throws.
                status = dt.Tables[0].Rows[0]["Message"].ToString();
                CommanCls.informationLog("AccountMasterApiController", "DeleteAccountLinkMasterById", "Funtion End", "Step 4 End");
                return status;
            }
            catch
            {
                throw;
            }
        }

    }
}
