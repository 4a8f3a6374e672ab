/*
 * Serves admin configuration data over HTTP routes that require an authenticated caller, handing
 * each request to a new AdminConfigMasterOrclBAL instance. Two GET actions read the config and its
 * edit view, and two POST actions save an edited or newly added record. Each action writes a start
 * log, calls the BAL, writes an end log and returns the BAL result with Ok. Failures are logged
 * with the action name and rethrown, so the caller gets the exception rather than a partial
 * result.
 */
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Web.Http;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// Combined with each Route attribute, this gives paths such as
    /// api/AdminConfigMasterApi/GetAdminConfigData. Authorize covers all four actions.
    /// </summary>
    [RoutePrefix("api/AdminConfigMasterApi")]
    [Authorize]
    public class AdminConfigMasterController : ApiController
    {
        OracleCommand orclcmd;
        /// <summary>
        /// Assigned a new instance at the start of every action, so no BAL state carries from one
        /// action to the next.
        /// </summary>
        AdminConfigMasterOrclBAL adminConfigMasterOrclBAL;
        public AdminConfigMasterController() { }

        [HttpGet]
        [Route("GetAdminConfigData")]
        public IHttpActionResult GetAdminConfigData()
        {
            // Placeholder only: either the BAL result replaces it or the catch rethrows, so this
            // instance is never returned.
            AdminConfigMasterModel ObjAdminConfig = new AdminConfigMasterModel();

            try
            {
                CommanCls.informationLog("AdminConfigMasterController", "GetAdminConfigData", "Get Admin Config Data", "Step 1");
                adminConfigMasterOrclBAL = new AdminConfigMasterOrclBAL();
                ObjAdminConfig = adminConfigMasterOrclBAL.GetAdminConfigData();
            }
            catch (Exception err)
            {
                CommanCls.logerrors("AdminConfigMasterController", "GetAdminConfigData", err);
                throw err;
            }
            // Runs only when the BAL call did not throw, so a "Step 5 End" entry marks a completed
            // request.
            CommanCls.informationLog("AdminConfigMasterController", "GetAdminConfigData", "Get Admin Config Data", "Step 5 End");
            return Ok(ObjAdminConfig);
        }

        [HttpGet]
        [Route("GetAdminConfigEditData")]
        public IHttpActionResult GetAdminConfigEditData()
        {
            EditAdminConfigMasterModel ObjAdminConfig = new EditAdminConfigMasterModel();

            try
            {
                CommanCls.informationLog("AdminConfigMasterController", "GetAdminConfigEditData", " Admin Config Edit Details", "Step 1");
                adminConfigMasterOrclBAL = new AdminConfigMasterOrclBAL();
                ObjAdminConfig = adminConfigMasterOrclBAL.GetAdminConfigEditData();
            }
            catch (Exception err)
            {
                CommanCls.logerrors("AdminConfigMasterController", "GetAdminConfigEditData", err);
                throw err;
            }
            CommanCls.informationLog("AdminConfigMasterController", "GetAdminConfigEditData", " Saved Admin Config Edit Details", "Step 5 End");
            return Ok(ObjAdminConfig);
        }

        /// <summary>
        /// Takes the same model type as SaveAdminConfigMasterDetails. The two actions differ only
        /// in which BAL method receives the model: the edit save here, and the add save below.
        /// </summary>
        [HttpPost]
        [Route("SaveAdminConfigMasterEditDetails")]
        public IHttpActionResult SaveAdminConfigMasterEditDetails(EditAdminConfigMasterModel ObjAdminConfig)
        {

            EditAdminConfigMasterModel objresult = new EditAdminConfigMasterModel();
            try
            {
                CommanCls.informationLog("AdminConfigMasterController", "SaveAdminConfigMasterEditDetails", "Save Admin Config Master Edit Details", "Step 1");
                adminConfigMasterOrclBAL = new AdminConfigMasterOrclBAL();
                // The client gets back the model that the BAL returns, not the one it posted.
                objresult = adminConfigMasterOrclBAL.SaveAdminConfigMasterEditDetails(ObjAdminConfig);
            }
            catch (Exception err)
            {
                CommanCls.logerrors("AdminConfigMasterController", "SaveAdminConfigMasterEditDetails", err);
                throw err;
            }
            CommanCls.informationLog("AdminConfigMasterController", "SaveAdminConfigMasterEditDetails", "Submitted Admin Config Master Edit Details", "Step 5 End");
            return Ok(objresult);
        }

        [HttpPost]
        [Route("SaveAdminConfigMasterDetails")]
        public IHttpActionResult SaveAdminConfigMasterDetails(EditAdminConfigMasterModel ObjAdminConfig)
        {
            EditAdminConfigMasterModel objresult = new EditAdminConfigMasterModel();
            try
            {
                CommanCls.informationLog("AdminConfigMasterController", "SaveAdminConfigMasterDetails", "Admin Config Master Add Details", "Step 1");
                adminConfigMasterOrclBAL = new AdminConfigMasterOrclBAL();
                // This is the add path. The log entries around it describe new details being
                // stored in the database.
                objresult = adminConfigMasterOrclBAL.SaveAdminConfigMasterDetails(ObjAdminConfig);
            }
            catch (Exception err)
            {
                CommanCls.logerrors("AdminConfigMasterController", "SaveAdminConfigMasterDetails", err);
                throw err;
            }
            CommanCls.informationLog("AdminConfigMasterController", "SaveAdminConfigMasterDetails", "Admin Config Master Add Details stored in database", "Step 5 End");
            return Ok(objresult);
        }
    }
}
