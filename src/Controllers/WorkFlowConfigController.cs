/*
 * Serves authenticated endpoints for workflow configuration. They list menu modules, roles for a
 * customer and customers for a user, and they send, read and remove workflow config entries. Each
 * action writes a step log, creates a new WorkFlowConfigOrclBAL, forwards its arguments unchanged
 * and returns the BAL's result through Ok. Exceptions are logged with the controller and action
 * name and then rethrown. The controller has no fields, so no state is shared between actions.
 */
using LMSBankApi.Models;
using LMSBankApi.Services;
using System;
using System.Collections.Generic;
using System.Web.Http;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// All routes below sit under api/WorkFlowConfigApi, and Authorize requires an authenticated
    /// caller for each action.
    /// </summary>
    [RoutePrefix("api/WorkFlowConfigApi")]
    [Authorize]
    public class WorkFlowConfigController : ApiController
    {
        //workflow
        [HttpGet]
        [Route("GetMenuModuleListForWorkFlow")]
        public IHttpActionResult GetMenuModuleListForWorkFlow()
        {
            try
            {
                CommanCls.informationLog("WorkFlowConfigController", "GetMenuModuleListForWorkFlow", "Get Menu Module List for Work flow", "Step 1");
                WorkFlowConfigOrclBAL _WorkFlowConfigOrclBAL = new WorkFlowConfigOrclBAL();
                // Takes no input. The module list is returned exactly as the BAL builds it.
                return Ok(_WorkFlowConfigOrclBAL.GetMenuModuleListForWorkFlow());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("WorkFlowConfigController", "GetMenuModuleListForWorkFlow", ex);
                throw ex;
            }
        }
        [HttpGet]
        [Route("GetRolesForWorkFlow")]
        public IHttpActionResult GetRolesForWorkFlow(string customerId)
        {
            try
            {
                CommanCls.informationLog("WorkFlowConfigController", "GetRolesForWorkFlow", "Get Roles for WorkFlow", "Step 1");
                WorkFlowConfigOrclBAL _WorkFlowConfigOrclBAL = new WorkFlowConfigOrclBAL();
                // customerId is forwarded as a string with no null or format check in this action.
                return Ok(_WorkFlowConfigOrclBAL.GetRolesForWorkFlow(customerId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("WorkFlowConfigController", "GetRolesForWorkFlow", ex);
                throw ex;
            }
        }
        [HttpPost]
        [Route("SendWorkflowConfig")]
        public IHttpActionResult SendWorkflowConfig(List<WORKFLOWCONFIG> workflowArr)
        {
            try
            {
                CommanCls.informationLog("WorkFlowConfigController", "SendWorkflowConfig", "Send WorkFlow Config", "Step 1");
                WorkFlowConfigOrclBAL _WorkFlowConfigOrclBAL = new WorkFlowConfigOrclBAL();
                return Ok(_WorkFlowConfigOrclBAL.SendWorkflowConfig(workflowArr));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("WorkFlowConfigController", "SendWorkflowConfig", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Uses POST, so the lookup criteria arrive as a WORKFLOWCONFIG body rather than as query
        /// values.
        /// </summary>
        [HttpPost]
        [Route("GetWorkflowConfig")]
        public IHttpActionResult GetWorkflowConfig(WORKFLOWCONFIG workflowArr)
        {
            try
            {
                CommanCls.informationLog("WorkFlowConfigController", "GetWorkflowConfig", "Get Work Flow Config", "Step 1");
                WorkFlowConfigOrclBAL _WorkFlowConfigOrclBAL = new WorkFlowConfigOrclBAL();
                return Ok(_WorkFlowConfigOrclBAL.GetWorkflowConfig(workflowArr));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("WorkFlowConfigController", "GetWorkflowConfig", ex);
                throw ex;
            }

        }
        [HttpPost]
        [Route("RemoveWorkflowConfig")]
        public IHttpActionResult RemoveWorkflowConfig(WORKFLOWCONFIG workFlowConfigId)
        {
            try
            {
                CommanCls.informationLog("WorkFlowConfigController", "RemoveWorkflowConfig", "Remove Workflow Config", "Step 1");
                WorkFlowConfigOrclBAL _WorkFlowConfigOrclBAL = new WorkFlowConfigOrclBAL();
                return Ok(_WorkFlowConfigOrclBAL.RemoveWorkflowConfig(workFlowConfigId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("WorkFlowConfigController", "RemoveWorkflowConfig", ex);
                throw ex;
            }

        }
        [HttpGet]
        [Route("GetCustomerListForWorkFlow")]
        public IHttpActionResult GetCustomerListForWorkFlow(string UserId)
        {
            try
            {
                CommanCls.informationLog("WorkFlowConfigController", "GetCustomerListForWorkFlow", "Get Customer list workflow", "Step 1");
                WorkFlowConfigOrclBAL _WorkFlowConfigOrclBAL = new WorkFlowConfigOrclBAL();
                // UserId is forwarded unchanged, and the BAL's customer list is returned as is.
                return Ok(_WorkFlowConfigOrclBAL.GetCustomerListForWorkFlow(UserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("WorkFlowConfigController", "GetCustomerListForWorkFlow", ex);
                throw ex;
            }
        }
    }
}
