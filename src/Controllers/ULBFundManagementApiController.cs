/*
 * Exposes authorized Web API endpoints under api/ULBFundManagementApi that list fund-management
 * requests, authorize a selected fund record, and list allocated funds and their details. Each
 * action writes an information log entry, creates a fresh ULBFundManagementOrclBAL, passes its
 * query or body values through unchanged, and returns the BAL result in a 200 response. On any
 * exception the action logs it through CommanCls.logerrors and rethrows, so failures go to the Web
 * API pipeline rather than coming back as a shaped response.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// Every action here inherits this route prefix, and the class-level Authorize attribute means
    /// each one requires an authenticated caller.
    /// </summary>
    [RoutePrefix("api/ULBFundManagementApi")]
    [Authorize]
    public class ULBFundManagementApiController : ApiController
    {
        OracleCommand cmd;
        /// <summary>
        /// Each action assigns a new instance before using it, so no BAL state carries over from
        /// one action to another.
        /// </summary>
        ULBFundManagementOrclBAL _fundManagementOrclBAL;
        clsEncr decrypt = new clsEncr();

        /// <summary>
        /// All filter, paging and sort values arrive as strings, with CreatedDate as a nullable
        /// DateTime, and are passed on without parsing or checks here.
        /// </summary>
        [HttpGet]
        [Route("GetULBFundMaangement")]
        public IHttpActionResult GetAcccountList(string UserId, string Id, string PageNo, string PageSize, string CreatedBy, string SactionAmount, DateTime? CreatedDate, string RequestType, string Status, string SortOrder)
        {
            try
            {
                CommanCls.informationLog("ULBFundManagementApiController", "GetULBFundMaangement", "Get Account List", "Step 1");
                _fundManagementOrclBAL = new ULBFundManagementOrclBAL();
                return Ok(_fundManagementOrclBAL.GetFundManagement(UserId, Id, PageNo, PageSize, CreatedBy, SactionAmount, CreatedDate, RequestType, Status, SortOrder));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ULBFundManagementApiController", "GetULBFundMaangement", ex);
                // Rethrows after logging, so the caller gets the failure instead of an Ok wrapping
                // nothing.
                throw;
            }
        }

        /// <summary>
        /// The selected record is bound from the request body, and whatever ULBFundAuthorize
        /// returns becomes the response body.
        /// </summary>
        [HttpPost]
        [Route("ULBFundAuthorize")]

        public IHttpActionResult ULBFundAuthorize(ULBFundManagement SelectedULBFundManagement)
        {
            try
            {
                CommanCls.informationLog("ULBFundManagementApiController", "ULBFundAuthorize", "Authorize ULB Fund", "Step 1");
                _fundManagementOrclBAL = new ULBFundManagementOrclBAL();
                return Ok(_fundManagementOrclBAL.ULBFundAuthorize(SelectedULBFundManagement));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ULBFundManagementApiController", "ULBFundAuthorize", ex);
                throw ex;
            }
        }

        /// <summary>
        /// FinancialYear is passed as a string alongside the paging and sort values; this action
        /// does no filtering itself.
        /// </summary>
        [HttpGet]
        [Route("GetULBFundAllocated")]
        public IHttpActionResult GetULBFundAllocated(string UserId, string Id, string FinancialYear, string PageNo, string PageSize, string SortOrder)
        {

            try
            {
                CommanCls.informationLog("ULBFundManagementApiController", "GetULBFundAllocated", "Get ULB Fund Allocated", "Step 1");
                _fundManagementOrclBAL = new ULBFundManagementOrclBAL();
                return Ok(_fundManagementOrclBAL.GetULBFundAllocated(UserId, Id, FinancialYear, PageNo, PageSize, SortOrder));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ULBFundManagementApiController", "GetULBFundAllocated", ex);
                throw;
            }
        }



        /// <summary>
        /// Returns details for one allocation, identified by Id and the year value fy.
        /// </summary>
        [HttpGet]
        [Route("GetAllocatedFundDetails")]
        public IHttpActionResult GetAllocatedFundDetails(string Id, string fy)
        {

            try
            {
                // The log entries here use the GetULBFundAllocated name, so this action's log
                // lines appear under that name.
                CommanCls.informationLog("ULBFundManagementApiController", "GetULBFundAllocated", "Get ULB Fund Allocated Details", "Step 1");
                _fundManagementOrclBAL = new ULBFundManagementOrclBAL();
                return Ok(_fundManagementOrclBAL.GetAllocatedFundDetails(Id, fy));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ULBFundManagementApiController", "GetULBFundAllocated", ex);
                throw;
            }
        }
    }


}
