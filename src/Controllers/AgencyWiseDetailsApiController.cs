/*
 * Serves authenticated HTTP GET endpoints under api/AgencyWiseDetailsApi that return customer
 * lists, account lists, head component lists, agency-wise details and report data, and that update
 * a utilized amount. Each action builds a new AgencyWiseDetailsOrclBAL for the request, passes its
 * query-string values on unchanged, and wraps the result in a 200 OK. The actions share no state
 * with each other. When the BAL throws, the action logs the exception through CommanCls.logerrors
 * with a controller label and a method label, then rethrows it.
 */
using System;
using System.Net.Http;
using System.Web.Http;
using Oracle.ManagedDataAccess.Client;
using LMSBankApi.Models;
using LMSBankApi.Services;
using LMSBankApi.OracleServices;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// Each action's Route value is appended to this prefix. Because of [Authorize], requests
    /// without an authenticated user are rejected before any action body runs.
    /// </summary>
    [RoutePrefix("api/AgencyWiseDetailsApi")]
    [Authorize]
    public class AgencyWiseDetailsApiController : ApiController
    {
        OracleCommand orclcmd;
        int rowCount;
        String msg = string.Empty;
        private String items = "-1";
        private bool isValid = true;

        [HttpGet, Route("GetCustomerListForAgencyWiseDetails")]
        public IHttpActionResult GetCustomerListForAgencyWiseDetails(string UserId)
        {
            try
            {
                AgencyWiseDetailsOrclBAL obj = new AgencyWiseDetailsOrclBAL();
                return Ok(obj.GetCustomerListForAgencyWiseDetails(UserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AgencyWiseDetailsController", "GetCustomerListForAgencyWiseDetails", ex);
                // The exception is rethrown after logging, so the client gets an error response
                // instead of an OK result.
                throw ex;
            }
        }

        [HttpGet, Route("GetAccountListForAgencyWiseDetails")]
        public IHttpActionResult GetAccountListForAgencyWiseDetails(string UserId)
        {
            try
            {

                AgencyWiseDetailsOrclBAL obj = new AgencyWiseDetailsOrclBAL();
                return Ok(obj.GetAccountListForAgencyWiseDetails(UserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AgencyWiseDetailsController", "GetAccountListForAgencyWiseDetails", ex);
                throw ex;
            }
        }

        [HttpGet, Route("GetHeadComponentList")]
        public IHttpActionResult GetHeadComponentList(string Cname, string UserId)
        {
            try
            {

                AgencyWiseDetailsOrclBAL obj = new AgencyWiseDetailsOrclBAL();
                return Ok(obj.GetHeadComponentList(Cname, UserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AgencyWiseDetailsController", "GetHeadComponentList", ex);
                throw ex;
            }
        }

        [HttpGet, Route("fnGetAllList")]
        public IHttpActionResult fnGetAllList()
        {
            try
            {

                AgencyWiseDetailsOrclBAL obj = new AgencyWiseDetailsOrclBAL();
                return Ok(obj.fnGetAllList());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AgencyWiseDetailsController", "GetHeadComponentList", ex);
                throw ex;
            }
        }

        [HttpGet, Route("GetAllAgencyWiseDetails")]
        public IHttpActionResult GetAllAgencyWiseDetails(string AgencyName, string AccountNumber, string HeadComponent, string UserId)
        {
            try
            {
                AgencyWiseDetailsOrclBAL obj = new AgencyWiseDetailsOrclBAL();
                return Ok(obj.GetAllAgencyWiseDetails(AgencyName, AccountNumber, HeadComponent, UserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AgencyWiseDetailsController", "GetAllAgencyWiseDetails", ex);
                throw ex;
            }
        }

        [HttpGet, Route("fnGetReport")]
        public IHttpActionResult fnGetReport(string AgencyName, string AccountNumber, string HeadComponent, string UserId)
        {
            try
            {
                AgencyWiseDetailsOrclBAL obj = new AgencyWiseDetailsOrclBAL();
                return Ok(obj.fnGetReport(AgencyName, AccountNumber, HeadComponent, UserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AgencyWiseDetailsController", "GetAllAgencyWiseDetails", ex);
                throw ex;
            }
        }

        [HttpGet, Route("UpdateUtilizedAmount")]
        public IHttpActionResult UpdateUtilizedAmount(string limitId, string UTAmount,string HEADWISELIMITCONFIGURATIONID)
        {
            try
            {
                AgencyWiseDetailsOrclBAL obj = new AgencyWiseDetailsOrclBAL();
                return Ok(obj.UpdateUtilizedAmount(limitId, UTAmount, HEADWISELIMITCONFIGURATIONID));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AgencyWiseDetailsController", "UpdateUtilizedAmount", ex);
                throw ex;
            }
        }

    }
}
