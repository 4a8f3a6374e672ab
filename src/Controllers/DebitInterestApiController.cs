/*
 * Exposes debit-interest operations as authenticated HTTP POST endpoints under
 * api/DebitInterestApi. Each action takes a FilterDebitInterest, creates a new
 * DebitInterestOracBal, passes the filter to the matching method on it and returns that method's
 * result in a 200 response. Any exception is logged through CommanCls.logerrors with the
 * controller name and an operation label, then thrown again, so the failure still reaches the
 * caller.
 */
using System;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// Every route below starts with this prefix. The Authorize attribute rejects unauthenticated
    /// requests before any action runs.
    /// </summary>
    [RoutePrefix("api/DebitInterestApi")]
    [Authorize]
    public class DebitInterestApiController : ApiController
    {
        /// <summary>
        /// Each action assigns a new instance here before using it, so no data-layer state from an
        /// earlier call in this controller carries over.
        /// </summary>
        private DebitInterestOracBal _debitInterest;
        readonly clsEncr clsEncr = new clsEncr();

        #region  GetDebitInterestList
        /// <summary>
        /// Only POST is accepted. Web API binds the complex FilterDebitInterest parameter from the
        /// request body.
        /// </summary>
        [HttpPost]
        [Route("GetDebitInterestList")]
        public IHttpActionResult GetDebitInterestList(FilterDebitInterest filterDebitInterest)
        {
            try
            {
                _debitInterest = new DebitInterestOracBal();
                return Ok(_debitInterest.GetDebitInterestList(filterDebitInterest));
            }
            catch (Exception ex)
            {
                // The second argument tags the log entry with the failing operation.
                CommanCls.logerrors("DebitInterestApiController", "GetDebitInterestList", ex);
                throw ex;
            }
        }
        #endregion

        #region  SendForInterest
        [HttpPost]
        [Route("SendForInterest")]
        public IHttpActionResult SendForInterest(FilterDebitInterest filterDebitInterest)
        {
            try
            {
                _debitInterest = new DebitInterestOracBal();
                return Ok(_debitInterest.SendForInterest(filterDebitInterest));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("DebitInterestApiController", "SendForInterest", ex);
                throw ex;
            }
        }
        #endregion

        #region  SendForReverse
        [HttpPost]
        [Route("SendForReverse")]
        public IHttpActionResult SendForReverse(FilterDebitInterest filterDebitInterest)
        {
            try
            {
                _debitInterest = new DebitInterestOracBal();
                return Ok(_debitInterest.SendForReverse(filterDebitInterest));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("DebitInterestApiController", "SendForReverse", ex);
                throw ex;
            }
        }
        #endregion

        #region  interestApproveReject
        [HttpPost]
        [Route("InterestApproveReject")]
        public IHttpActionResult InterestApproveReject(FilterDebitInterest filterDebitInterest)
        {
            try
            {
                _debitInterest = new DebitInterestOracBal();
                return Ok(_debitInterest.interestApproveReject(filterDebitInterest));
            }
            catch (Exception ex)
            {
                // The log label uses the data-layer method name interestApproveReject rather than
                // the action name InterestApproveReject.
                CommanCls.logerrors("DebitInterestApiController", "interestApproveReject", ex);
                throw ex;
            }
        }
        #endregion

        #region  reversalApproveReject
        [HttpPost]
        [Route("ReversalApproveReject")]
        public IHttpActionResult ReversalApproveReject(FilterDebitInterest filterDebitInterest)
        {
            try
            {
                _debitInterest = new DebitInterestOracBal();
                return Ok(_debitInterest.reversalApproveReject(filterDebitInterest));
            }
            catch (Exception ex)
            {
                // The log label uses the lowercase data-layer name reversalApproveReject, not the
                // action name.
                CommanCls.logerrors("DebitInterestApiController", "reversalApproveReject", ex);
                throw ex;
            }
        }
        #endregion
    }
}
