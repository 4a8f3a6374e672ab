/*
 * Serves authenticated, read-only GET endpoints under api/CountryApi that return country, state,
 * city and financial-year lists. Each action creates a new data-access object for that one call
 * and wraps its result in a 200 OK response. On any exception, the action logs it under the
 * controller and action name and then rethrows it, so no action returns a partial result.
 */
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using System;
using System.Collections.Generic;
using System.Web.Http;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// The class-level Authorize attribute applies to every action below, so callers must be
    /// authenticated to reach any route.
    /// </summary>
    [RoutePrefix("api/CountryApi")]
    [Authorize]
    public class CountryApiController : ApiController
    {
        [HttpGet]
        [Route("GetCountry")]
        public IHttpActionResult GetCountry()
        {
            try
            {
                CountryOrclBAL orclBAL = new CountryOrclBAL();
                return Ok(orclBAL.GetCountry());
            }
            catch (Exception ex)
            {
                // Logging happens before the rethrow so that a failure is recorded even though the
                // caller gets an error response.
                CommanCls.logerrors("CountryApiController", "GetCountry",ex);
                throw ex;
            }
        }


        [HttpGet]
        [Route("GetStates")]
        public IHttpActionResult GetStates(int id)
        {
            try
            {
                StateOrclBAL orclBAL = new StateOrclBAL();
                return Ok(orclBAL.GetStates(id));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CountryApiController", "GetStates",ex);
                throw ex;
            }
        }
        
        
        [HttpGet]
        [Route("GetAllStates")]
        public IHttpActionResult GetAllStates()
        {
            try
            {
                StateOrclBAL orclBAL = new StateOrclBAL();
                return Ok(orclBAL.GetAllStates());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CountryApiController", "GetAllStates",ex);
                throw ex;
            }
        }
        
        [HttpGet]
        [Route("GetCity")]
        public IHttpActionResult GetCity(int id)
        {
            try
            {
                CityOrclBAL orclBAL = new CityOrclBAL();
                return Ok(orclBAL.GetCity(id));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CountryApiController", "GetCity",ex);
                throw ex;
            }
        }
        
        [HttpGet]
        [Route("GetAllCity")]
        public IHttpActionResult GetAllCity()
        {
            try
            {
                CityOrclBAL orclBAL = new CityOrclBAL();
                return Ok(orclBAL.GetAllCity());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CountryApiController", "GetAllCity",ex);
                throw ex;
            }
        }
        
        [HttpGet]
        [Route("GetFinancialYearData")]
        public IHttpActionResult GetFinancialYearData(int id)
        {
            // The list starts empty, but because the catch block always rethrows, it reaches Ok
            // only after GetFinancialYears returns.
            List<Models.FinancialYear> financials = new List<Models.FinancialYear>();
            try
            {
                // Financial years are fetched through the city data-access object, not through a
                // separate class.
                CityOrclBAL orclBAL = new CityOrclBAL();
                financials = orclBAL.GetFinancialYears(id);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CountryApiController", "GetFinancialYearData", ex);
                throw ex;
            }
            return Ok(financials);
        }
    }
}
