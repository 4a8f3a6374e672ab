/*
 * Serves authenticated sweep-charge endpoints that mostly forward a bound filter or query value to
 * a fresh SweepChargeOracBal and return its result with a 200 response, logging and rethrowing any
 * failure. Graph data is the exception and comes from SweepChargesBAL instead. Two GET actions
 * share a file named from today's date: FnTTUMSweepChargesFile must generate it and report its
 * relative path before FnDownloadTTUMTextFile, called on the same day, can stream it back.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using LMSBankApi.OracleServices;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// Routes start with api/SweepChargesApi, and the Authorize attribute applies to every action,
    /// including both file endpoints.
    /// </summary>
    [RoutePrefix("api/SweepChargesApi")]
    [Authorize]
    public class SweepChargesApiController : ApiController
    {
        private SweepChargesBAL _sweepChargeService;
        clsEncr clsEncr = new clsEncr();
        /// <summary>
        /// Reassigned inside each action that uses it; a new controller for each request means no
        /// state carries over between calls.
        /// </summary>
        private SweepChargeOracBal _swwpChange;


        [HttpPost]
        [Route("GetSweepChargesList")]
        public IHttpActionResult GetSweepChargesList(FilterSweepCharges filterSweepCharges)
        {
            try
            {
                // The filter is bound from the POST body and passed on unchanged; the controller
                // adds no checks of its own.
                _swwpChange = new SweepChargeOracBal();
                return Ok(_swwpChange.GetSweepChargesList(filterSweepCharges));

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SweepChargesApiController", "GetSweepChargesList", ex);
                throw ex;
            }
        }


        [HttpPost]
        [Route("SendForCharge")]
        public IHttpActionResult SendForCharge(FilterSweepCharges filterSweepCharges)
        {
            try
            {
                _swwpChange = new SweepChargeOracBal();
                return Ok(_swwpChange.SendForCharge(filterSweepCharges));
            }
            catch (Exception ex)
            {

                CommanCls.logerrors("SweepChargesApiController", "SendForCharge", ex);
                throw ex;
            }
        }

        [HttpPost]
        [Route("SendForReverse")]
        public IHttpActionResult SendForReverse(FilterSweepCharges filterSweepCharges)
        {
            try
            {
                _swwpChange = new SweepChargeOracBal();
                return Ok(_swwpChange.SendForReverse(filterSweepCharges));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SweepChargesApiController", "SendForReverse", ex);
                throw ex;
            }
        }

        [HttpPost]
        [Route("SendForReverseGst")]
        public IHttpActionResult SendForReverseGst(FilterSweepCharges filterSweepCharges)
        {
            try
            {
                _swwpChange = new SweepChargeOracBal();
                return Ok(_swwpChange.SendForReverseGst(filterSweepCharges));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SweepChargesApiController", "SendForReverseGst", ex);
                throw ex;
            }
        }

        [HttpPost]
        [Route("ChargeApproveReject")]
        public IHttpActionResult ChargeApproveReject(FilterSweepCharges filterSweepCharges)
        {
            try
            {
                _swwpChange = new SweepChargeOracBal();
                return Ok(_swwpChange.chargeApproveReject(filterSweepCharges));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SweepChargesApiController", "chargeApproveReject", ex);
                throw ex;
            }
        }

        [HttpPost]
        [Route("ReversalApproveReject")]
        public IHttpActionResult ReversalApproveReject(FilterSweepCharges filterSweepCharges)
        {
            try
            {
                _swwpChange = new SweepChargeOracBal();
                return Ok(_swwpChange.reversalApproveReject(filterSweepCharges));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SweepChargesApiController", "reversalApproveReject", ex);
                throw ex;
            }
        }

        [HttpPost]
        [Route("ReversalApproveRejectGst")]
        public IHttpActionResult ReversalApproveRejectGst(FilterSweepCharges filterSweepCharges)
        {
            try
            {
                _swwpChange = new SweepChargeOracBal();
                return Ok(_swwpChange.reversalApproveRejectGst(filterSweepCharges));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SweepChargesApiController", "reversalApproveRejectGst", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Both arguments are simple types on a GET action, so Web API binds them from the query
        /// string; for example ?customerId=12&amp;type=1 arrives as 12 and 1.
        /// </summary>
        [HttpGet]
        [Route("GetSweepTransGraphData")]
        public IHttpActionResult GetSweepTransGraphData(int customerId,int type)
        {
            try
            {
                // This is the one action that uses SweepChargesBAL rather than SweepChargeOracBal,
                // so its result comes from a different service class than the rest of the
                // controller.
                _sweepChargeService = new SweepChargesBAL();
                return Ok(_sweepChargeService.GetSweepTransGraphData(customerId, type));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SweepChargesApiController", "GetSweepTransGraphData", ex);
                throw ex;
            }
        }

        [HttpGet]
        [Route("GetCustomerListForSweepCharges")]
        public IHttpActionResult GetCustomerListForSweepCharges(string UserId)
        {
            try
            {
                // UserId is forwarded as received; unlike in FnTTUMSweepChargesFile, it is not
                // decrypted here.
                _swwpChange = new SweepChargeOracBal();
                return Ok(_swwpChange.GetCustomerListForSweepCharges(UserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SweepChargesApiController", "GetCustomerListForSweepCharges", ex);
                throw ex;
            }

        }

        [Route("FnTTUMSweepChargesFile"), HttpGet]
        public IHttpActionResult FnTTUMSweepChargesFile(string UserId)
        {
            clsEncr clsEncr = new clsEncr();
            // The query value is decrypted and must yield an integer string for Convert.ToInt32.
            // These steps sit outside the try block, so a decryption or format failure propagates
            // without passing through logerrors.
            UserId = clsEncr.DecryptStringAES(UserId);
            // The generator runs first so that the existence check below sees whatever file it
            // writes for today.
            CommanCls.CreateSweepChargeXlsx(Convert.ToInt32(UserId));
            // The name embeds today's date as two-digit day, two-digit month and four-digit year
            // joined by hyphens. FnDownloadTTUMTextFile rebuilds the same name, so a download on a
            // later day looks for a different file.
            string FileName = @"TTUM_SweepCharges_" + DateTime.Now.ToString("dd-MM-yyyy") + ".txt";
            string ServerPath = HttpContext.Current.Server.MapPath("~/SweepChargesXlsx/") + FileName;
            try
            {
                if (System.IO.File.Exists(ServerPath))
                {
                    // The client gets a path relative to the application root rather than the
                    // physical server path, so it can build a URL from it.
                    string Path = "SweepChargesXlsx/" + FileName;
                    return Ok(Path);
                }
                else
                {
                    // The string 1 tells the caller that no file exists for today.
                    return Ok("1");
                }

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SweepChargesApiController", "FnTTUMSweepChargesFile", ex);
                throw ex;
            }

        }

        [Route("FnDownloadTTUMTextFile"), HttpGet]
        public HttpResponseMessage FnDownloadTTUMTextFile()
        {
            string FileName = @"TTUM_SweepCharges_" + DateTime.Now.ToString("dd-MM-yyyy") + ".txt";
            // Built exactly as in FnTTUMSweepChargesFile, so this only finds a file generated
            // earlier on the same day.
            string ServerPath = HttpContext.Current.Server.MapPath("~/SweepChargesXlsx/") + FileName;
            HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.OK);
            try
            {
                // The whole file is read into memory; if it does not exist, ReadAllBytes throws
                // and the catch logs the error before rethrowing it.
                var fileBytes = System.IO.File.ReadAllBytes(ServerPath);
                response.Content = new ByteArrayContent(fileBytes);
                response.Content.Headers.ContentLength = fileBytes.LongLength;
                // An attachment disposition carrying the file name makes browsers save the
                // response under that name instead of displaying it.
                response.Content.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
                response.Content.Headers.ContentDisposition.FileName = FileName;
                // MimeMapping picks the content type from the .txt extension of the name.
                response.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(System.Web.MimeMapping.GetMimeMapping(FileName));

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SweepChargesApiController", "FnDownloadTTUMTextFile", ex);
                throw;
            }
            return response;
        }

    }
}
