/*
 * Exposes authenticated POST endpoints that list payment charges and move them through charge,
 * reversal and GST reversal requests and their approve or reject steps. Each action receives a
 * FilterPaymentsCharges body, creates a fresh PaymentChargeOracBal, passes the body to the
 * matching method and returns its result with a 200 response. Any exception is logged with the
 * controller and action name and then thrown again, so the client gets an error response instead
 * of a result.
 */
using System;
using System.Web;
using System.Web.Http;
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using LMSBankApi.OracleServices;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// Every route below starts with api/PaymentChargesApi, and the Authorize attribute turns away
    /// unauthenticated callers before any action runs.
    /// </summary>
    [RoutePrefix("api/PaymentChargesApi")]
    [Authorize]
    public class PaymentChargesApiController : ApiController
    {
        private PaymentChargesBAL _paymentChargeService;
        clsEncr clsEncr = new clsEncr();
        /// <summary>
        /// Reassigned at the start of each action; because Web API builds a new controller for each
        /// request, no instance is shared between calls.
        /// </summary>
        private PaymentChargeOracBal _swwpChange;

        [HttpPost]
        [Route("GetPaymentChargesList")]
        public IHttpActionResult GetPaymentChargesList(FilterPaymentsCharges filterPaymentsCharges)
        {
            try
            {
                // The filter object is bound from the POST body and forwarded as is; the
                // controller does no checks of its own on it.
                _swwpChange = new PaymentChargeOracBal();
                return Ok(_swwpChange.GetPaymentChargesList(filterPaymentsCharges));
            }
            catch (Exception ex)
            {
                // Logging comes before the rethrow so the failure is recorded even though the
                // caller only sees the error response.
                CommanCls.logerrors("PaymentChargesApiController", "GetPaymentChargesList", ex);
                throw ex;
            }
        }

        [HttpPost]
        [Route("SendForCharge")]
        public IHttpActionResult SendForCharge(FilterPaymentsCharges filterPaymentsCharges)
        {
            try
            {
                _swwpChange = new PaymentChargeOracBal();
                return Ok(_swwpChange.SendForCharge(filterPaymentsCharges));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentChargesApiController", "SendForCharge", ex);
                throw ex;
            }
        }

        [HttpPost]
        [Route("SendForReverse")]
        public IHttpActionResult SendForReverse(FilterPaymentsCharges filterPaymentsCharges)
        {
            try
            {
                _swwpChange = new PaymentChargeOracBal();
                return Ok(_swwpChange.SendForReverse(filterPaymentsCharges));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentChargesApiController", "SendForReverse", ex);
                throw ex;
            }
        }

        [HttpPost]
        [Route("SendForReverseGst")]
        public IHttpActionResult SendForReverseGst(FilterPaymentsCharges filterPaymentsCharges)
        {
            try
            {
                _swwpChange = new PaymentChargeOracBal();
                // Same flow as SendForReverse, but routed to the GST variant of the reversal
                // request.
                return Ok(_swwpChange.SendForReverseGst(filterPaymentsCharges));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentChargesApiController", "SendForReverseGst", ex);
                throw ex;
            }
        }

        [HttpPost]
        [Route("ChargeApproveReject")]
        public IHttpActionResult ChargeApproveReject(FilterPaymentsCharges filterPaymentsCharges)
        {
            try
            {
                _swwpChange = new PaymentChargeOracBal();
                // The controller forwards the filter unchanged and holds no approve or reject
                // logic of its own.
                return Ok(_swwpChange.chargeApproveReject(filterPaymentsCharges));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentChargesApiController", "chargeApproveReject", ex);
                throw ex;
            }
        }

        [HttpPost]
        [Route("ReversalApproveReject")]
        public IHttpActionResult ReversalApproveReject(FilterPaymentsCharges filterPaymentsCharges)
        {
            try
            {
                _swwpChange = new PaymentChargeOracBal();
                return Ok(_swwpChange.reversalApproveReject(filterPaymentsCharges));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentChargesApiController", "reversalApproveReject", ex);
                throw ex;
            }
        }

        [HttpPost]
        [Route("ReversalApproveRejectGst")]
        public IHttpActionResult ReversalApproveRejectGst(FilterPaymentsCharges filterPaymentsCharges)
        {
            try
            {
                _swwpChange = new PaymentChargeOracBal();
                return Ok(_swwpChange.reversalApproveRejectGst(filterPaymentsCharges));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentChargesApiController", "reversalApproveRejectGst", ex);
                throw ex;
            }
        }
    }
}
