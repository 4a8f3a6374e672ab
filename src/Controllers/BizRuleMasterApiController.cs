/*
 * Serves business-rule endpoints for schemes and accounts under one authorized route prefix. Most
 * actions create a BizRuleMasterOrclBAL, pass their parameters through, and return the result in
 * Ok; on an exception they log and rethrow. CanUserAdd and ApproveReject first decrypt the user
 * and customer ids. They then build approveRejectWorkflow records for the module "Scheme Rule
 * Execution" and send them through getApproveRejectWorkflow, which writes the records as XML and
 * calls an Oracle procedure in batches. ApproveReject runs the approve or reject step first, then
 * resets the workflow for rules that reached "Approved", executes those rules, and returns a
 * summary for each rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;

using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Security;
using System.Text;
using System.Web.Http; //Added for the WebAPI
using Oracle.ManagedDataAccess.Client;
using LMSBankApi.DAL;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using DataTable = System.Data.DataTable;
using LMSBankApi.Models;


namespace LMSBankApi.Controllers
{
    [RoutePrefix("api/BizRuleMasterApi")]
    [Authorize]
    public class BizRuleMasterApiController : ApiController
    {
        public BizRuleMasterApiController()
        { }

        /// <summary>
        /// Each action assigns a new BAL to this field before using it, so it carries nothing from
        /// one action to the next.
        /// </summary>
        BizRuleMasterOrclBAL _ObjRule;
        BizRuleServiceBAL ObjRule;

        SqlCommand cmd;


        /// <summary>
        /// All four query values go to the BAL unchanged, and any filtering happens there.
        /// </summary>
        [HttpGet]
        [Route("GetBIZRuleMaster")]
        public IHttpActionResult GetBIZRuleMaster(string schemeId, string FromAccountId, string userId, string customerId)
        {

            try
            {

                List<BizRule> ust = new List<BizRule>();
                _ObjRule = new BizRuleMasterOrclBAL();
                ust = _ObjRule.GetBIZRuleMaster(schemeId, FromAccountId, userId, customerId);
                return Ok(ust);

            }
            catch (Exception ex)
            {

                CommanCls.logerrors("BizRuleMasterApiController", "GetBIZRuleMaster", ex);
                throw ex;
            }

        }

        /// <summary>
        /// uid and cid arrive encrypted; each is decrypted and converted to Int32, and a decrypted
        /// value that is not a number makes Convert.ToInt32 throw into the catch.
        /// </summary>
        [HttpPost]
        [Route("CanUserAdd")]
        public IHttpActionResult CanUserAdd(string uid,string cid)
        {
            try
            {
                clsEncr ObjEnc = new clsEncr();
                List<approveRejectWorkflow> appRejWorkflow = new List<approveRejectWorkflow> { };
                // This record has no primary key and no approve or reject code, so its
                // modulePrimaryKey of 0 leaves that element out of the XML.
                approveRejectWorkflow workFlowOBj = new approveRejectWorkflow();
                workFlowOBj.moduleName = "Scheme Rule Execution";
                workFlowOBj.userId = Convert.ToInt32(ObjEnc.DecryptStringAES(uid));
                workFlowOBj.customerId = Convert.ToInt32(ObjEnc.DecryptStringAES(cid));
                appRejWorkflow.Add(workFlowOBj);
                DataTable workFlowResult = getApproveRejectWorkflow(appRejWorkflow, "get");
                // The answer is the string "1" when the "get" call returns any row for this user,
                // customer and module, and "0" when it returns none.
                return Ok(workFlowResult.Rows.Count == 0 ? "0" : "1");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BizRuleMasterApiController", "GetBIZRuleMaster", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Action picks the procedure: "appRej" runs approveRejectWorkflow, "resetScheme" runs
        /// resetSchemeRuleWorkflow, "get" runs GetWorkFlowStatus, and any other value passes an
        /// empty procedure name. The rows from all batches are combined into one DataTable.
        /// </summary>
        public DataTable getApproveRejectWorkflow(List<approveRejectWorkflow> appRejWorkflow, string Action)
        {
            try
            {
                DataTable xmlResult = new DataTable();
                StringBuilder sb = new StringBuilder();
                sb.Append("<rows>");
                OracleCommand sqcmd = new OracleCommand();
                // Holds the number of records appended so far, and the batch check below uses it
                // to decide when to send.
                int counter = 0;


                foreach (approveRejectWorkflow workFlowOBj in appRejWorkflow)
                {
                    counter++;
                    // The string fields go through SecurityElement.Escape, so characters such as <
                    // or & cannot break the XML, and the numeric fields are written with ToString.
                    // The modulePrimaryKey element is written only when the key is not 0.
                    sb.Append("<xmldata>" +
                       " <moduleName>" + SecurityElement.Escape(workFlowOBj.moduleName) + "</moduleName>"
                       + (workFlowOBj.modulePrimaryKey == 0 ? "" : "<modulePrimaryKey>" + workFlowOBj.modulePrimaryKey.ToString() + "</modulePrimaryKey>")
                       + "<userId>" + workFlowOBj.userId.ToString() + "</userId>"
                       + "<aproveReject>" + SecurityElement.Escape(workFlowOBj.aproveReject) + "</aproveReject>"
                       + "<customerId>" + workFlowOBj.customerId.ToString()+ "</customerId></xmldata>");

                    // A batch is sent after every 1000th record and after the last one. For 2500
                    // records, sends happen at 1000, 2000 and 2500, giving calls of 1000, 1000 and
                    // 500 rows. An empty list makes no call and returns an empty table.
                    if (counter % 1000 == 0 || counter == appRejWorkflow.Count)
                    {
                        sb.Append("</rows>");
                        sqcmd = new OracleCommand();
                        // The whole batch document goes to the procedure as a single CLOB
                        // parameter named p_xmlData.
                        sqcmd.Parameters.Add(new OracleParameter("p_xmlData", OracleDbType.Clob)).Value = sb.ToString();
                        // Merge appends this batch's rows to the rows already collected, so the
                        // caller sees one table for all batches.
                        xmlResult.Merge(ClsOracleDataBase.GetDataTable(
                            Action == "appRej" ? "approveRejectWorkflow" : Action == "resetScheme" ? "resetSchemeRuleWorkflow" : Action == "get" ? "GetWorkFlowStatus" : "", sqcmd, ""));
                        // The builder starts again with an opening tag, so the next batch is its
                        // own complete document.
                        sb = new StringBuilder();
                        sb.Append("<rows>");
                    }
                }
                return xmlResult;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "GetAcccountList", ex);
                throw;
            }
        }


        [HttpGet]
        [Route("GetBIzRuleMasterListById")]
        public IHttpActionResult GetBIzRuleMasterListById(string ruleId)
        {

            try
            {

                List<BizRule> ust = new List<BizRule>();
                _ObjRule = new BizRuleMasterOrclBAL();
                ust = _ObjRule.GetBIzRuleMasterListById(ruleId);
                return Ok(ust);

            }
            catch (Exception ex)
            {

                CommanCls.logerrors("BizRuleMasterApiController", "GetBIzRuleMasterListById", ex);
                throw ex;
            }

        }

        [HttpPost]
        [Route("SaveBizRuleMaster")]
        public IHttpActionResult SaveBizRuleMaster(BizRule objRule)
        {

            try
            {
                _ObjRule = new BizRuleMasterOrclBAL();
                // The response carries the rule returned by the BAL in place of the posted object.
                objRule = _ObjRule.SaveBizRuleMaster(objRule);
                return Ok(objRule);
            }
            catch (Exception ex)
            {

                CommanCls.logerrors("BizRuleMasterApiController", "SaveBizRuleMaster", ex);
                throw ex;
            }
        }

        string msg = string.Empty;

        [HttpGet]
        [Route("DeleteBIZRuleMaster")]
        public IHttpActionResult DeleteBIZRuleMaster(string RuleId)
        {
            try
            {
                _ObjRule = new BizRuleMasterOrclBAL();
                // The message string from the BAL is returned as it is, and the msg field only
                // holds it for the response.
                msg = _ObjRule.DeleteBIZRuleMaster(RuleId);
                return Ok(msg);

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BizRuleMasterApiController", "DeleteBIZRuleMaster", ex);
                throw ex;
            }
        }

        [HttpGet]
        [Route("BIZPriorityIcrement")]
        public IHttpActionResult BIZPriorityIcrement(string RuleId, string Frequency, string schemeId)
        {

            try
            {
                _ObjRule = new BizRuleMasterOrclBAL();
                // The BAL works out the priority from the rule, frequency and scheme, and the
                // integer it returns is the whole response.
                int CurPriority = _ObjRule.BIZPriorityIcrement(RuleId, Frequency, schemeId);
                return Ok(CurPriority);

            }
            catch (Exception ex)
            {

                CommanCls.logerrors("BizRuleMasterApiController", "BIZPriorityIcrement", ex);
                throw ex;
            }


        }

        [Route("GetCreatedNUpatedDateOfBizRuleMaster")]
        [HttpGet]
        public IHttpActionResult GetCreatedNUpatedDateOfBizRuleMaster(string RuleID)
        {
            try
            {


                List<BizCreatedUpdated> ust = new List<BizCreatedUpdated>();
                _ObjRule = new BizRuleMasterOrclBAL();
                ust = _ObjRule.GetCreatedNUpatedDateOfBizRuleMaster(RuleID);

                return Ok(ust);

            }
            catch (Exception ex)
            {

                CommanCls.logerrors("BizRuleMasterApiController", "GetCreatedNUpatedDateOfBizRuleMaster", ex);
                throw ex;
            }
        }


        [HttpPost]
        [Route("SaveBizRuleExecuteMaster")]
        public IHttpActionResult SaveBizRuleExecuteMaster(BizRule objRule)
        {

            try
            {
                RuleSummaryReports result = new RuleSummaryReports();
                _ObjRule = new BizRuleMasterOrclBAL();
                // Executes one rule and returns its summary report.
                result = _ObjRule.SaveBizRuleExecuteMaster(objRule);
                return Ok(result);
            }
            catch (Exception ex)
            {

                CommanCls.logerrors("BizRuleMasterApiController", "SaveBizRuleExecuteMaster", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Each rule runs in list order with a new BAL, so the results come back in the same order
        /// as the input. An exception on any rule ends the loop, and the request fails without
        /// returning the results already collected.
        /// </summary>
        [HttpPost]
        [Route("BulkSaveBizRuleExecuteMaster")]
        public IHttpActionResult BulkSaveBizRuleExecuteMaster(List<BizRule> objRule)
        {

            try
            {
                List<RuleSummaryReports> result = new List<RuleSummaryReports>();
                for (int i = 0; i < objRule.Count(); i++)
                {
                    RuleSummaryReports TempResult = new RuleSummaryReports();
                    _ObjRule = new BizRuleMasterOrclBAL();
                    TempResult = _ObjRule.SaveBizRuleExecuteMaster(objRule[i]);
                    result.Add(TempResult);
                }

                return Ok(result);
            }
            catch (Exception ex)
            {

                CommanCls.logerrors("BizRuleMasterApiController", "BulkSaveBizRuleExecuteMaster", ex);
                throw ex;
            }
        }




        /// <summary>
        /// apprej is the approve or reject code applied to the posted rules, while uid and cid are
        /// decrypted to integers the same way as in CanUserAdd.
        /// </summary>
        [HttpPost]
        [Route("ApproveReject")]
        public IHttpActionResult ApproveReject(List<BizRule> objRule,string uid,string cid,string apprej)
        {
            try
            {
                clsEncr ObjEnc = new clsEncr();
                int userId = Convert.ToInt32(ObjEnc.DecryptStringAES(uid));
                int customerId = Convert.ToInt32(ObjEnc.DecryptStringAES(cid));

                List<RuleSummaryReports> result = new List<RuleSummaryReports>();

                List<approveRejectWorkflow> appRejWorkflow = new List<approveRejectWorkflow> { };
                List<approveRejectWorkflow> newAppRejWorkflow = new List<approveRejectWorkflow> { };

                foreach (BizRule dr in objRule)
                {
                    approveRejectWorkflow workFlowOBj = new approveRejectWorkflow();
                    // A rule whose status is "Send for approval" is sent with the code "I" rather
                    // than with apprej.
                    workFlowOBj.aproveReject = (dr.workflowStatus == "Send for approval") ? "I" : apprej;
                    workFlowOBj.moduleName = "Scheme Rule Execution";
                    workFlowOBj.modulePrimaryKey = dr.RuleId;
                    workFlowOBj.userId = userId;
                    workFlowOBj.customerId = customerId;


                    // Any rule whose status is not "Send for approval" is included, while a "Send
                    // for approval" rule is included only when apprej is "A". For example, with
                    // apprej "R", a "Send for approval" rule is left out and a rule with any other
                    // status is sent with "R".
                    if ((dr.workflowStatus == "Send for approval" && apprej == "A") || (dr.workflowStatus != "Send for approval"))
                    {
                        appRejWorkflow.Add(workFlowOBj);
                    }
                }
                // The returned rows supply modulePrimaryKey, workFlowStageName and
                // workFlowStageNumber for the rules that were sent.
                DataTable xmlRes = getApproveRejectWorkflow(appRejWorkflow, "appRej");

                foreach (DataRow dr in xmlRes.Rows)
                {
                    // The stage name is copied onto the matching posted rule. First needs every
                    // returned key to match a posted RuleId, or it throws into the catch.
                    objRule.Where(o => o.RuleId.ToString() == dr["modulePrimaryKey"].ToString()).First().workflowStatus = dr["workFlowStageName"].ToString();

                    if (dr["workFlowStageName"].ToString() == "Approved")
                    {
                        // Only rules whose new stage is "Approved" are collected for the reset
                        // call.
                        newAppRejWorkflow.Add(appRejWorkflow.Where(o => o.modulePrimaryKey.ToString() == dr["modulePrimaryKey"].ToString()).First());
                    }
                }


                // The result of the reset call is discarded. When no rule reached "Approved", the
                // list is empty and no database call is made.
                getApproveRejectWorkflow(newAppRejWorkflow, "resetScheme");

                for (int i = 0; i < objRule.Count(); i++)
                {
                    // A rule with no row in the approve or reject result, for example one filtered
                    // out above, is skipped, so the response can hold fewer entries than were
                    // posted.
                    DataRow singleRec = xmlRes.AsEnumerable().Where(o => o["modulePrimaryKey"].ToString() == objRule[i].RuleId.ToString()).FirstOrDefault();
                    if (singleRec == null)
                    {
                        continue;
                    }
                    // At this point the status is the stage name copied from the workflow result,
                    // so only rules that reached "Approved" are executed.
                    if (objRule[i].workflowStatus == "Approved")
                    {
                        RuleSummaryReports TempResult = new RuleSummaryReports();
                        _ObjRule = new BizRuleMasterOrclBAL();
                        TempResult = _ObjRule.SaveBizRuleExecuteMaster(objRule[i]);
                        // An executed rule's summary is marked "Send for approval", takes its
                        // stage number from the workflow row, and has canApproveRecord set to 0.
                        TempResult.workflowStatus = "Send for approval";
                        TempResult.workflowStageNumber = Convert.ToInt32(singleRec["workFlowStageNumber"].ToString());
                        TempResult.canApproveRecord = 0;
                        result.Add(TempResult);
                    }
                    else
                    {
                        // A rule that did not reach "Approved" is not executed; its summary gets
                        // IsFailed 0 and carries the apprej code as its status rather than the
                        // stage name.
                        RuleSummaryReports temp = new RuleSummaryReports();
                        temp.RuleName = objRule[i].RuleName;
                        temp.IsFailed = 0;
                        temp.workflowStatus = apprej;
                        temp.RuleId = objRule[i].RuleId;
                        temp.workflowStageNumber = Convert.ToInt32(singleRec["workFlowStageNumber"].ToString());
                        temp.canApproveRecord = 0;
                        result.Add(temp);
                    }
                }
                return Ok(result);
            }
            catch (Exception ex)
            {

                CommanCls.logerrors("BizRuleMasterApiController", "BulkSaveBizRuleExecuteMaster", ex);
                throw ex;
            }
        }


        [HttpGet]
        [Route("GetRuleSummaryReports")]
        public IHttpActionResult GetRuleSummaryReports(string UserId)
        {
            try
            {
                List<RuleSummaryReports> ust = new List<RuleSummaryReports>();
                _ObjRule = new BizRuleMasterOrclBAL();
                ust = _ObjRule.GetRuleSummaryReports(UserId);
                return Ok(ust);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BizRuleMasterApiController", "GetRuleSummaryReports", ex);
                throw ex;
            }
        }

        [HttpGet]
        [Route("GetBIZRuleMasterByAccountId")]
        public IHttpActionResult GetBIZRuleMasterByAccountId(string schemeId, string AccountID)
        {

            try
            {
                List<BizRule> ust = new List<BizRule>();
                _ObjRule = new BizRuleMasterOrclBAL();
                ust = _ObjRule.GetBIZRuleMasterByAccountId(schemeId, AccountID);
                return Ok(ust);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BizRuleMasterApiController", "GetBIZRuleMasterByAccountId", ex);
                throw ex;
            }

        }


        [HttpGet]
        [Route("GetAccountsForRule")]
        public IHttpActionResult GetAccountsForRule(string SchemeId, string SchemeAcLinkId)
        {

            try
            {

                List<AccountList> FromAccList = new List<AccountList>();
                _ObjRule = new BizRuleMasterOrclBAL();
                FromAccList = _ObjRule.GetAccountsForRule(SchemeId, SchemeAcLinkId);

                return Ok(FromAccList);

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BizRuleMasterApiController", "GetAccountsForRule", ex);
                throw ex;
            }

        }

        [Route("fnDuplicateRuleName")]
        [HttpGet]
        public IHttpActionResult fnDuplicateRuleName(string SchemeId, string RuleId, string RuleName)
        {
            try
            {
                _ObjRule = new BizRuleMasterOrclBAL();
                // The BAL's answer to whether the name already exists for this scheme and rule is
                // returned directly.
                return Ok(_ObjRule.fnDuplicateRuleName(SchemeId, RuleId, RuleName));

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BizRuleMasterApiController", "fnDuplicateSchemeName", ex);
                throw ex;
            }
        }
    }
}
