/*
 * Serves the BOD and EOD configuration master over four Web API actions that need an authorized
 * caller and all live under one route prefix. Each action builds a new BODEODConfigMasterOrclBAL,
 * passes its call through, and returns the BAL's result wrapped in Ok. The two GET actions read
 * the configuration data and the edit data. The two POST actions send an
 * EditBODNEODConfigMasterModel to the BAL and return the model the BAL gives back. Every action
 * writes an information log entry before the call and another after it, and on an exception writes
 * an error log and rethrows.
 */
using System;
using System.Web;
using System.Web.Http;
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// The class-level Authorize attribute applies to every action below, and each Route value is
    /// appended to this prefix.
    /// </summary>
    [RoutePrefix("api/BODNEODConfigMasterApi")]
    [Authorize]
    public class BODNEODConfigMasterController : ApiController
    {
        public BODNEODConfigMasterController()
        { }
        OracleCommand orclcmd;
        /// <summary>
        /// Each action assigns a new instance to this field before calling it, so no action depends
        /// on a value left by an earlier one.
        /// </summary>
        BODEODConfigMasterOrclBAL BodEoDConfigMasterOrclBAL;


        [HttpGet]
        [Route("GetBODNEODConfigData")]
        public IHttpActionResult GetBODNEODConfigData()
        {
            BODNEODConfigMasterModel BODNEODConfig = new BODNEODConfigMasterModel();
            try
            {
                CommanCls.informationLog("BODNEODConfigMasterController", "GetBODNEODConfigData", "Get BOD and EOD Config Data", "Step 1");
                BodEoDConfigMasterOrclBAL = new BODEODConfigMasterOrclBAL();
                BODNEODConfig =       BodEoDConfigMasterOrclBAL.GetBODNEODConfigData();
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BODNEODConfigMasterController", "GetBODNEODConfigData", ex);
                // The error is logged and then rethrown, so the closing log entry and the Ok
                // response are reached only when the BAL call returns normally.
                throw ex;
            }
            CommanCls.informationLog("BODNEODConfigMasterController", "GetBODNEODConfigData", "Function End", "Step 5 End");
            return Ok(BODNEODConfig);
        }

        [HttpGet]
        [Route("GetBODNEODConfigEditData")]
        public IHttpActionResult GetBODNEODConfigEditData()
        {
            // The edit-data model has the same type that both POST actions accept and return, so
            // data read here can be changed and posted back to either save action.
            EditBODNEODConfigMasterModel BODNEODConfig = new EditBODNEODConfigMasterModel();
            try
            {
                CommanCls.informationLog("BODNEODConfigMasterController", "GetBODNEODConfigEditData", "Get BOD and EOD Config Edit Data", "Step 1");
                BodEoDConfigMasterOrclBAL = new BODEODConfigMasterOrclBAL();
                BODNEODConfig = BodEoDConfigMasterOrclBAL.GetBODNEODConfigEditData();
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BODNEODConfigMasterController", "GetBODNEODConfigEditData", ex);
                throw ex;
            }
            CommanCls.informationLog("BODNEODConfigMasterController", "GetBODNEODConfigEditData", "Function End", "Step 5 End");
            return Ok(BODNEODConfig);
        }

        [HttpPost]
        [Route("SaveBODNEODConfigMasterEditDetails")]
        public IHttpActionResult SaveBODNEODConfigMasterEditDetails(EditBODNEODConfigMasterModel ObjConfig)
        {
            EditBODNEODConfigMasterModel BODNEODConfig = new EditBODNEODConfigMasterModel();
            try
            {
                CommanCls.informationLog("BODNEODConfigMasterController", "SaveBODNEODConfigMasterEditDetails", "Save BOD and EOD Config Master Edit Details", "Step 1");
                BodEoDConfigMasterOrclBAL = new BODEODConfigMasterOrclBAL();
                // The response carries the model returned by the BAL, not the object the client
                // posted.
                BODNEODConfig = BodEoDConfigMasterOrclBAL.SaveBODNEODConfigMasterEditDetails(ObjConfig);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BODNEODConfigMasterController", "SaveBODNEODConfigMasterEditDetails", ex);
                throw ex;
            }
            CommanCls.informationLog("BODNEODConfigMasterController", "SaveBODNEODConfigMasterEditDetails", "", "Step 5 End");
            return Ok(BODNEODConfig);
        }

        [HttpPost]
        [Route("SaveBODNEODConfigMasterDetails")]
        public IHttpActionResult SaveBODNEODConfigMasterDetails(EditBODNEODConfigMasterModel ObjConfig)
        {
            EditBODNEODConfigMasterModel BODNEODConfig = new EditBODNEODConfigMasterModel();
            try
            {
                CommanCls.informationLog("BODNEODConfigMasterController", "SaveBODNEODConfigMasterDetails", "Save BOD and EOD ConfigMaster Details", "Step 1");
                BodEoDConfigMasterOrclBAL = new BODEODConfigMasterOrclBAL();
                // The body is the same as the edit save, but a different BAL method is called, and
                // the logs carry their own step text.
                BODNEODConfig = BodEoDConfigMasterOrclBAL.SaveBODNEODConfigMasterDetails(ObjConfig);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BODNEODConfigMasterController", "SaveBODNEODConfigMasterDetails", ex);
                throw ex;
            }
            CommanCls.informationLog("BODNEODConfigMasterController", "SaveBODNEODConfigMasterDetails", "Stored Details BOD and EOD ConfigMaster Details", "Step 5 End");
            return Ok(BODNEODConfig);
        }
    }
}
