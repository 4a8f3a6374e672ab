/*
 * Exposes read-only GET endpoints under api/TahsilDashboardApi that feed dashboard data by passing
 * query-string values straight to TahsilDashboardOrclBAL and returning its result as a 200
 * response. Every action has the same shape: build a fresh BAL object, call the BAL method of the
 * same name with the same arguments, and wrap the result in Ok. Failures are logged through
 * CommanCls.logerrors with the controller and action names, then rethrown so Web API's own error
 * handling produces the response. No action validates or transforms its inputs.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// The prefix combines with each action's Route, so for example
    /// GetCardDetailsForTahsilDashboard is reached at
    /// api/TahsilDashboardApi/GetCardDetailsForTahsilDashboard; Authorize covers every action, so
    /// unauthenticated callers are turned away before any action body runs.
    /// </summary>
    [RoutePrefix("api/TahsilDashboardApi")]
    [Authorize]
    public class TahsilDashboardApiController : ApiController
    {
        private OracleCommand cmd; //Globle cmd Object
        /// <summary>
        /// Reassigned at the start of every action; Web API creates a new controller for each
        /// request, so this instance is not shared between requests.
        /// </summary>
        TahsilDashboardOrclBAL _TahsilDashboardOrclBAL;

        //GetFilesDetailsAfterExecution
        [HttpGet]
        [Route("GetFilesDetailsAfterExecution")]
        public IHttpActionResult GetFilesDetailsAfterExecution(string type, string customerid)
        {
            try
            {
                _TahsilDashboardOrclBAL = new TahsilDashboardOrclBAL();
                // type and customerid are forwarded unchanged, so null or empty query values reach
                // the BAL as they are.
                return Ok(_TahsilDashboardOrclBAL.GetFilesDetailsAfterExecution(type, customerid));
            }
            catch (Exception e)
            {
                // Logging runs before the rethrow, so the failure is recorded even though the
                // client only sees the framework's error response.
                CommanCls.logerrors("TahsilDashboardApiController", "GetFilesDetailsAfterExecution", e);
                // A bare throw keeps the original stack trace on the rethrown exception.
                throw;
            }
        }

        [HttpGet]
        [Route("GetCardDetailsForTahsilDashboard")]
        public IHttpActionResult GetCardDetailsForTahsilDashboard(string type, string customerid)
        {
            try
            {
                _TahsilDashboardOrclBAL = new TahsilDashboardOrclBAL();
                return Ok(_TahsilDashboardOrclBAL.GetCardDetailsForTahsilDashboard(type, customerid));
            }
            catch (Exception e)
            {
                CommanCls.logerrors("TahsilDashboardApiController", "GetCardDetailsForTahsilDashboard", e);
                throw;
            }
        }

        [HttpGet]
        [Route("GetTransactionDataForTahsilDashboard")]
        public IHttpActionResult GetTransactionDataForTahsilDashboard(string customerid)
        {
            try
            {
                _TahsilDashboardOrclBAL = new TahsilDashboardOrclBAL();
                // Takes only customerid, unlike the actions that also take a type.
                return Ok(_TahsilDashboardOrclBAL.GetTransactionDataForTahsilDashboard(customerid));
            }
            catch (Exception e)
            {
                CommanCls.logerrors("TahsilDashboardApiController", "GetTransactionDataForTahsilDashboard", e);
                throw;
            }
        }

        [HttpGet]
        [Route("GetCustomerListForTahsilDashboard")]
        public IHttpActionResult GetCustomerListForTahsilDashboard(string userid)
        {
            try
            {
                _TahsilDashboardOrclBAL = new TahsilDashboardOrclBAL();
                // Keyed by userid rather than customerid, so this call lists customers for a user
                // instead of reading one customer's data.
                return Ok(_TahsilDashboardOrclBAL.GetCustomerListForTahsilDashboard(userid));
            }
            catch (Exception e)
            {
                CommanCls.logerrors("TahsilDashboardApiController", "GetCustomerListForTahsilDashboard", e);
                throw;
            }
        }


        [HttpGet]
        [Route("GetTranCardDetailsForTahsilDashboard")]
        public IHttpActionResult GetTranCardDetailsForTahsilDashboard(string customerid)
        {
            try
            {
                _TahsilDashboardOrclBAL = new TahsilDashboardOrclBAL();
                return Ok(_TahsilDashboardOrclBAL.GetTranCardDetailsForTahsilDashboard(customerid));
            }
            catch (Exception e)
            {
                CommanCls.logerrors("TahsilDashboardApiController", "GetTranCardDetailsForTahsilDashboard", e);
                throw;
            }
        }

        [HttpGet]
        [Route("GetConversionRateDetails")]
        public IHttpActionResult GetConversionRateDetails(string type, string customerid)
        {
            try
            {
                _TahsilDashboardOrclBAL = new TahsilDashboardOrclBAL();
                // Same pattern as the file actions: type and customerid pass straight through and
                // the BAL result becomes the response body.
                return Ok(_TahsilDashboardOrclBAL.GetConversionRateDetails(type, customerid));
            }
            catch (Exception e)
            {
                CommanCls.logerrors("TahsilDashboardApiController", "GetConversionRateDetails", e);
                throw;
            }
        }

        [HttpGet]
        [Route("GetFilesDetailsBeforeExecution")]
        public IHttpActionResult GetFilesDetailsBeforeExecution(string type, string customerid)
        {
            try
            {
                _TahsilDashboardOrclBAL = new TahsilDashboardOrclBAL();
                return Ok(_TahsilDashboardOrclBAL.GetFilesDetailsBeforeExecution(type, customerid));
            }
            catch (Exception e)
            {
                CommanCls.logerrors("TahsilDashboardApiController", "GetFilesDetailsBeforeExecution", e);
                throw;
            }
        }

        clsEncr decrypt = new clsEncr();
    }
}
