/*
 * Exposes authorized POST endpoints for credit interest charges. Each endpoint creates a fresh
 * CreditInterestChargesOrclBAL, hands the request body to the matching method and wraps the result
 * in Ok. The first three endpoints return credit interest data, and the charge, approval, reject
 * and insert endpoints return the boolean the data layer reports. Any exception is logged through
 * CommanCls.logerrors and rethrown, so the client gets an error response instead of a body.
 */
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Web.Http;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// Every route below is appended to this prefix, and Authorize makes all of them reject
    /// unauthenticated callers before any method runs.
    /// </summary>
    [RoutePrefix("api/CreditInterestsChargeApi")]
    [Authorize]
    public class CreditChargeApiController : ApiController
    {
        [Route("fnSaveCreditInterest")]
        [HttpPost]
        public IHttpActionResult fnSaveCreditInterest(CreditInterest _creditInterest)
        {
            string successData = "";            
            CreditInterestChargesOrclBAL creditInterestChargesOrclBAL=new CreditInterestChargesOrclBAL();
            try
            {
                // The data layer answers with one string of the form id~message, so "15~Saved"
                // splits into "15" and "Saved", which sets CreditInterestId to 15 and Message to
                // "Saved".
                successData = creditInterestChargesOrclBAL.SaveCreditInterestDetails(_creditInterest);

                string[] arr = successData.Split('~');

                // Only a positive id counts as success, and for zero or a negative value the
                // incoming object is echoed back unchanged. A non-numeric first part makes
                // Convert.ToInt32 throw, and the catch block logs and rethrows it.
                if (Convert.ToInt32(arr[0]) > 0)
                {
                    _creditInterest.CreditInterestId = Convert.ToInt32(arr[0]);
                    _creditInterest.Message = arr[1];
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CreditInterestsChargeApi", "fnSaveCreditInterest", ex);
                // A bare throw keeps the original stack trace, and Web API turns the unhandled
                // exception into an error response, so Ok is reached only when no step threw.
                throw;
            }
            return Ok(_creditInterest);
        }

        [Route("fnGetCreditInterestConfig")]
        [HttpPost]
        public IHttpActionResult fnGetCreditInterestConfig(CreditInterest _creditInterest)
        {
            List<CreditInterest> _itemList = null;
          
            CreditInterestChargesOrclBAL creditInterestChargesOrclBAL = new CreditInterestChargesOrclBAL();
            try
            {

                _itemList = creditInterestChargesOrclBAL.GetCreditInterestConfig(_creditInterest);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CreditInterestsChargeApi", "fnGetCreditInterestConfig", ex);
                throw;
            }
            // The list is returned exactly as GetCreditInterestConfig produced it, so an empty or
            // null result still gets a 200 response.
            return Ok(_itemList);
        }

        [Route("fnGetAccountforCreditInterest")]
        [HttpPost]
        public IHttpActionResult GetAccountforCreditInterest(CreditInterest _creditInterest)
        {
            OptCreditInterestCharges GetAccountforCreditInterest = null;

            CreditInterestChargesOrclBAL creditInterestChargesOrclBAL = new CreditInterestChargesOrclBAL();
            try
            {

                GetAccountforCreditInterest = creditInterestChargesOrclBAL.GetAccountforCreditInterest(_creditInterest);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CreditInterestsChargeApi", "GetAccountforCreditInterest", ex);
                throw;
            }
            return Ok(GetAccountforCreditInterest);
        }

        [Route("SendForCharge")]
        [HttpPost]
        public IHttpActionResult SendForCharge(List<CreditInterestVM> filterCreditInterestCharges)
        {
            bool result = false;
            
            try
            {
                CreditInterestChargesOrclBAL creditInterestChargesOrclBAL = new CreditInterestChargesOrclBAL();
                // The whole list goes to the data layer in a single call, so the data layer
                // decides how many entries are charged and whether a partial failure yields false
                // or an exception.
                result=creditInterestChargesOrclBAL.SendForCharge(filterCreditInterestCharges);                
            }
            catch (Exception ex)
            {
                result = false;
                CommanCls.logerrors("CreditChargeApiController", "SendForCharge", ex);
                throw ex;
            }
            return Ok(result);
        }

        [Route("sendForChargeApproval")]
        [HttpPost]
        public IHttpActionResult sendForChargeApproval(List<CreditInterestVM> filterCreditInterestCharges)
        {
            bool result = false;
            
            try
            {
                CreditInterestChargesOrclBAL creditInterestChargesOrclBAL = new CreditInterestChargesOrclBAL();
                // Takes the same list shape as SendForCharge, but sends it to the approval step.
                result = creditInterestChargesOrclBAL.sendForChargeApproval(filterCreditInterestCharges);                
            }
            catch (Exception ex)
            {
                result = false;
                CommanCls.logerrors("CreditChargeApiController", "sendForApproval", ex);
                throw ex;
            }
            return Ok(result);
        }

        [Route("sendForChargeReject")]
        [HttpPost]
        public IHttpActionResult sendForChargeReject(List<CreditInterestVM> filterCreditInterestCharges)
        {
            bool result = false;
            
            try
            {
                CreditInterestChargesOrclBAL creditInterestChargesOrclBAL = new CreditInterestChargesOrclBAL();
                // The response body is only the true or false returned for the whole list, with no
                // result for each entry.
                result = creditInterestChargesOrclBAL.sendForChargeReject(filterCreditInterestCharges);               
            }
            catch (Exception ex)
            {
                result = false;
                CommanCls.logerrors("CreditChargeApiController", "sendForChargeReject", ex);
                throw ex;
            }
            return Ok(result);
        }

        [Route("InsertIntoCreditInterest")]
        [HttpPost]
        public IHttpActionResult InsertIntoCreditInterest(CreditInterestVM objCreditInterestVM)
        {
            bool result = false;
            
            try
            {
                CreditInterestChargesOrclBAL creditInterestChargesOrclBAL = new CreditInterestChargesOrclBAL();
                // Takes a single CreditInterestVM rather than a list and reports success as the
                // boolean from the data layer.
                result = creditInterestChargesOrclBAL.InsertIntoCreditInterest(objCreditInterestVM);
            }
            catch (Exception ex)
            {
                result = false;
                CommanCls.logerrors("CreditChargeApiController", "InsertIntoCreditInterest", ex);
                throw ex;
            }
            return Ok(result);
        }
    }
}
