/*
 * Exposes role-management HTTP endpoints. Each action writes an information log entry, creates a
 * fresh RoleOrclBAl, and returns that object's result wrapped in a 200 OK. Inputs come from the
 * query string or request body and reach the business layer unchanged, with no parsing or
 * validation here. On any exception the action records it through CommanCls.logerrors and rethrows
 * it, so the failure reaches the Web API pipeline instead of producing an Ok result. The
 * _roleOracleObj field is overwritten at the start of every action, so no business-layer state
 * carries from one action call into the next.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data.SqlClient;
using System.Web.Http;
using System.Web.UI.WebControls;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// Every route below is prefixed with api/RoleMasterApi, and the class-level Authorize
    /// attribute makes each of them require an authenticated caller before the action body runs.
    /// </summary>
    [RoutePrefix("api/RoleMasterApi")]
    [Authorize]
    public class RoleMasterApiController : ApiController
    {
        private RoleBAL _roleObj;
        private SqlCommand cmd;
        /// <summary>
        /// Oracle-backed role business layer. Each action assigns a new instance before using it,
        /// so its value never outlives a single action call.
        /// </summary>
        private RoleOrclBAl _roleOracleObj;
        [Route("CreateRole")]
        [HttpPost]
        public IHttpActionResult CreateRole(RoleModel objrole)
        {
            try
            {
                CommanCls.informationLog("RoleMasterApiController", "CreateRole", "Create/Update Role", "Step 1");
                _roleOracleObj = new RoleOrclBAl();
                // Whatever the business layer returns becomes the response body. If it signals a
                // failure inside its own return value, the client still receives HTTP 200 with
                // that value.
                return Ok(_roleOracleObj.CreateRole(objrole));

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("RoleMasterApiController", "CreateRole", ex);
                // Logging comes before the rethrow, so the error is recorded even though the
                // client then gets the pipeline's error response instead of an Ok payload.
                throw ex;
            }
        }
        [HttpGet]
        [Route("GetRoles")]
        public IHttpActionResult GetRoles(string roleId)
        {
            try
            {
                CommanCls.informationLog("RoleMasterApiController", "GetRoles", "Get Roles by RoleId", "Step 1");
                _roleOracleObj = new RoleOrclBAl();
                // roleId is forwarded as the raw string the client sent, with no conversion to a
                // number here.
                return Ok(_roleOracleObj.GetRoles(roleId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("RoleMasterApiController", "GetRoles", ex);
                throw ex;
            }
        }
        /// <summary>
        /// CreatedDate is the only typed filter. Page number, page size, name, status, creator and
        /// sort order all stay strings and are handed over unparsed, so the business layer decides
        /// how to read them.
        /// </summary>
        [HttpGet]
        [Route("GetRolesWithStatus")]
        public IHttpActionResult GetRolesWithStatus(string loginUserId, string PageNo, string PageSize, string RoleName, string Status, string CreatedBy, DateTime? CreatedDate, string SortOrder)
        {
            try
            {
                CommanCls.informationLog("RoleMasterApiController", "GetRolesWithStatus", "Get Roles with status and filters", "Step 1");
                _roleOracleObj = new RoleOrclBAl();
                // All arguments but CreatedDate are strings, so swapping two of them would still
                // compile and silently send values to the wrong filters. Keep this order in step
                // with the business-layer signature.
                return Ok(_roleOracleObj.GetRolesWithStatus(loginUserId, PageNo, PageSize, RoleName, Status, CreatedBy, CreatedDate, SortOrder));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("RoleMasterApiController", "GetRolesWithStatus", ex);
                throw ex;
            }
        }
        [HttpGet]
        [Route("GetModules")]
        public IHttpActionResult GetModules(string RoleId)
        {
            try
            {
                CommanCls.informationLog("RoleMasterApiController", "GetModules", "Get Modules by RoleId", "Step 1");
                _roleOracleObj = new RoleOrclBAl();
                return Ok(_roleOracleObj.GetModules(RoleId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("RoleMasterApiController", "GetModules", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Deletion is exposed as a GET. The acting user arrives as the loginUserId query value,
        /// not from the authenticated identity, and is forwarded together with RoleId.
        /// </summary>
        [Route("DeleteRoleById")]
        [HttpGet]
        public IHttpActionResult DeleteRoleById(string RoleId, string loginUserId)
        {
            try
            {
                CommanCls.informationLog("RoleMasterApiController", "DeleteRoleById", "Delete Role by RoleId", "Step 1");
                _roleOracleObj = new RoleOrclBAl();
                return Ok(_roleOracleObj.DeleteRoleById(RoleId, loginUserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("RoleMasterApiController", "DeleteRoleById", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Privileges are looked up by user and page name, not by role id, so one call answers for
        /// a given user on a given page.
        /// </summary>
        [HttpGet]
        [Route("GetRolePrivillages")]
        public IHttpActionResult GetRolePrivillages(string userId, string pageName)
        {
            try
            {
                CommanCls.informationLog("RoleMasterApiController", "GetRolePrivillages", "Get Role Privillages by UserId and PageName", "Step 1");
                _roleOracleObj = new RoleOrclBAl();
                return Ok(_roleOracleObj.GetRolePrivillages(userId, pageName));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("RoleMasterApiController", "GetRolePrivillages", ex);
                throw ex;
            }
        }
        /// <summary>
        /// This check is a separate endpoint. DeleteRoleById above does not call it, so a client
        /// that needs the in-use guard must call this first and then delete.
        /// </summary>
        [Route("IsRoleInUsed")]
        [HttpGet]
        public IHttpActionResult IsRoleInUsed(string RoleId)
        {
            try
            {
                CommanCls.informationLog("RoleMasterApiController", "IsRoleInUsed", "Check if Role is in use by RoleId", "Step 1");
                _roleOracleObj = new RoleOrclBAl();
                return Ok(_roleOracleObj.IsRoleInUsed(RoleId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("RoleMasterApiController", "IsRoleInUsed", ex);
                throw ex;
            }
        }
        [Route("GetCreatedNUpatedDateOfRoleMaster")]
        [HttpGet]
        public IHttpActionResult GetCreatedNUpatedDateOfRoleMaster(string RoleId)
        {
            try
            {
                CommanCls.informationLog("RoleMasterApiController", "GetCreatedNUpatedDateOfRoleMaster", "Get Created and Updated Date of Role Master by RoleId", "Step 1");
                _roleOracleObj = new RoleOrclBAl();
                return Ok(_roleOracleObj.GetCreatedNUpatedDateOfRoleMaster(RoleId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("RoleMasterApiController", "GetCreatedNUpatedDateOfRoleMaster", ex);
                throw ex;
            }
        }

        /// <summary>
        /// The route and log entries use the fn-prefixed name while the business-layer method is
        /// IsRoleNameDuplicate. RoleId is passed along with the name being checked.
        /// </summary>
        [Route("fnIsRoleNameDuplicate")]
        [HttpGet]
        public IHttpActionResult fnIsRoleNameDuplicate(string RoleName, string RoleId)
        {
            try
            {
                CommanCls.informationLog("RoleMasterApiController", "fnIsRoleNameDuplicate", "Check if Role Name is duplicate", "Step 1");
                _roleOracleObj = new RoleOrclBAl();
                return Ok(_roleOracleObj.IsRoleNameDuplicate(RoleName, RoleId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("RoleMasterApiController", "fnIsRoleNameDuplicate", ex);
                throw ex;
            }
        }
    }
}
