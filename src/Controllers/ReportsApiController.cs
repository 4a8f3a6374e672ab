/*
 * Exposes the reporting and payment-posting endpoints of the API as an ASP.NET Web API controller.
 * Nearly every action creates a new ReportsOrclBAL, passes its query-string or body values
 * straight through, and returns the result as a 200 OK. Failures are logged through
 * CommanCls.logerrors and rethrown, with four exceptions to that pattern. The two payment-status
 * POSTs report errors inside a CommonResponseDto. The file downloads read a FileStream from the
 * BAL into memory and send it as an octet-stream attachment. GetReportData runs SQL text stored in
 * the rptTmpQrys table, and fnGetEOD works out a date from the admin configuration.
 */
using LMSBankApi.DAL;
using LMSBankApi.DTOs;
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// Every action is reached at api/ReportsApi plus its own Route segment, for example GET
    /// api/ReportsApi/GetAllSweepReports. The class-level Authorize covers all the actions shown,
    /// since none of them carries an attribute that opts out.
    /// </summary>
    [RoutePrefix("api/ReportsApi")]
    [Authorize]
    public class ReportsApiController : ApiController
    {
        private ReportsServices _reportsService;
        /// <summary>
        /// Most actions overwrite this with a fresh ReportsOrclBAL before use, so no BAL state
        /// carries from one call to the next. Web API also builds a new controller instance per
        /// request, so concurrent requests never share it.
        /// </summary>
        ReportsOrclBAL _reportsOrclBalObj;
        /// <summary>
        /// Only fnGetEOD assigns and uses this field, to read the admin configuration.
        /// </summary>
        AdminConfigMasterOrclBAL adminConfigMasterOrclBAL;

        /// <summary>
        /// Returns one page of the sweep summary for a user. pageNo and pageSize bind from the
        /// query string as ints and are forwarded unchanged, and the BAL result is serialized
        /// inside a 200 OK.
        /// </summary>
        [HttpGet]
        [Route("GetAllSweepSummaryReports")]
        public IHttpActionResult GetAllSweepSummaryReports(string UserId, int pageNo, int pageSize)
        {
            // Every action built this way follows the same try/catch shape. The exception is
            // logged with the controller and action labels, then rethrown so the Web API pipeline
            // turns it into an error response.
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetAllSweepSummaryReports(UserId, pageNo, pageSize));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetAllSweepSummaryReports", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Role master audit trail. All eight query values, including the roleName, action and
        /// createdBy filters, go to the BAL in declaration order. createdDate stays raw text and is
        /// not parsed here.
        /// </summary>
        [HttpGet]
        [Route("fnGetRoleMasterAuditHistory")]
        public IHttpActionResult fnGetRoleMasterAuditHistory(string RoleId, string loginUserId, string createdDate, int pageNo, int pageSize, string roleName, string action, string createdBy)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.fnGetRoleMasterAuditHistory(RoleId, loginUserId, createdDate, pageNo, pageSize, roleName, action, createdBy));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "fnGetRoleMasterAuditHistory", ex);
                throw ex;
            }
        }
        /// <summary>
        /// The route segment is GetUserAuditHistory, while the C# method is named
        /// UGetUserAuditHistory. Clients only see the route string, so renaming the method does not
        /// change the URL.
        /// </summary>
        [HttpGet]
        [Route("GetUserAuditHistory")]
        public IHttpActionResult UGetUserAuditHistory(string UserId, string loginUserId, string createdDate, int pageNo, int pageSize, string actionName)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetUserAuditHistory(UserId, loginUserId, createdDate, pageNo, pageSize, actionName));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetUserAuditHistory", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Because actionName defaults to "", a request that omits it still matches this action,
        /// and the BAL then receives an empty string rather than null.
        /// </summary>
        [HttpGet]
        [Route("fnGetAccountAuditHistory")]
        public IHttpActionResult fnGetAccountAuditHistory(string AccountId, string loginUserId, string createdDate, int pageNo, int pageSize, string actionName = "")
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.fnGetAccountAuditHistory(AccountId, loginUserId, createdDate, pageNo, pageSize, actionName));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "fnGetAccountAuditHistory", ex);
                throw ex;
            }

        }

        /// <summary>
        /// Payment report with the widest filter set: thirteen values are passed straight to the
        /// BAL. PageNo and PageSize arrive as strings, unlike the int paging of the audit
        /// endpoints. isAdjustMent is an int, so its value must be numeric.
        /// </summary>
        [HttpGet]
        [Route("GetAllPaymentsReports")]
        public IHttpActionResult GetAllPaymentsReports(string userId, string ulb, string debitAccountNumber, string creditAccountNumber, string fromDate, string toDate, string status, string sortOrder, string PageNo, string PageSize, int isAdjustMent, string paymentType ,string referenceNumber)
        {

            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetAllPaymentsReports(userId, ulb, debitAccountNumber, creditAccountNumber, fromDate, toDate, status, sortOrder, PageNo, PageSize, isAdjustMent, paymentType,referenceNumber));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetAllPaymentsReports", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Adjustment transaction report. The BAL call receives twelve values, ending with refNo,
        /// module and PaymentType.
        /// </summary>
        [HttpGet]
        [Route("GetAllAdjustmentPaymentTransactionReports")]
        public IHttpActionResult GetAllAdjustmentPaymentTransactionReports(string userId, string debitAccountNumber, string creditAccountNumber, string fromDate, string toDate, string status, string sortOrder, string PageNo, string PageSize, string refNo, string module, string isTds ,string PaymentType )
        {

            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                // Argument order matters here because every value is a string, so the compiler
                // cannot catch two swapped filters.
                return Ok(_reportsOrclBalObj.GetAllAdjustmentPaymentTransactionReports(userId, debitAccountNumber, creditAccountNumber, fromDate, toDate, status, sortOrder, PageNo, PageSize, refNo, module,PaymentType));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetAllPaymentsReports", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Project payment report. Compared with GetAllPaymentsReports it adds childULB right after
        /// ulb and drops the paymentType and referenceNumber filters.
        /// </summary>
        [HttpGet]
        [Route("GetAllProjectPaymentsReports")]
        public IHttpActionResult GetAllProjectPaymentsReports(string userId, string ulb, string childULB, string debitAccountNumber, string creditAccountNumber, string fromDate, string toDate, string status, string sortOrder, string PageNo, string PageSize, int isAdjustMent)
        {

            try
            {
        
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetAllProjectPaymentsReports(userId, ulb, childULB, debitAccountNumber, creditAccountNumber, fromDate, toDate, status, sortOrder, PageNo, PageSize, isAdjustMent));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetAllProjectPaymentsReports", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Sweep transaction list. The nine filter and paging strings are forwarded in the order
        /// they are declared.
        /// </summary>
        [HttpGet]
        [Route("GetAllSweepReports")]
        public IHttpActionResult GetAllSweepReports(string userId, string debitAccountNumber, string creditAccountNumber, string fromDate, string toDate, string status, string sortOrder, string PageNo, string PageSize)
        {

            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetAllSweepReports(userId, debitAccountNumber, creditAccountNumber, fromDate, toDate, status, sortOrder, PageNo, PageSize));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetAllSweepReports", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Records the details of an export request through a GET. The BAL call takes nine string
        /// values: the account, date and status filters, then createdBy, Filename, ServiceStatus
        /// and TotalCount.
        /// </summary>
        [HttpGet]
        [Route("SaveExportDetails")]
        public IHttpActionResult SaveExportDetails(string debitAccountNumber, string creditAccountNumber, string fromDate, string toDate, string status, string createdDate, string createdBy, string Filename, string ServiceStatus, string TotalCount)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.SaveExportDetails(debitAccountNumber, creditAccountNumber, fromDate, toDate, status, createdBy, Filename, ServiceStatus, TotalCount));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetAllSweepReports", ex);
                throw ex;
            }
        }


        /// <summary>
        /// Lists the sweep-report exports for a user. This catch uses a bare throw, which rethrows
        /// the same exception object after logging.
        /// </summary>
        [HttpGet]
        [Route("GetExportSweepReportUser")]
        public IHttpActionResult GetExportSweepReportUser(string UserId)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetExportSweepReportUser(UserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetUserListForExport", ex);
                throw;
            }
        }


        /// <summary>
        /// Checks the posting status of one payment. The istds int flag travels with the Id, while
        /// the sweep variant below takes only the Id.
        /// </summary>
        [HttpGet]
        [Route("CheckStatusPosting")]
        public IHttpActionResult CheckStatusPosting(string Id,int istds)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.CheckStatusPosting(Id,istds));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "CheckStatusPosting", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Sweep version of the status check, keyed by Id alone.
        /// </summary>
        [HttpGet]
        [Route("CheckStatusPostingSweep")]
        public IHttpActionResult CheckStatusPostingSweep(string Id)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.CheckStatusPostingSweep(Id));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "CheckStatusPostingSweep", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Admin-expense version of the posting status check, taking the same Id and istds pair as
        /// CheckStatusPosting.
        /// </summary>
        [HttpGet]
        [Route("AdminExpenseCheckStatusPosting")]
        public IHttpActionResult AdminExpenseCheckStatusPosting(string Id, int istds)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.AdminExpenseCheckStatusPosting(Id, istds));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "AdminExpenseCheckStatusPosting", ex);
                throw ex;
            }
        }

        /// <summary>
        /// istds is an int? here, so an empty query value can reach the BAL as null instead of a
        /// number.
        /// </summary>
        [HttpGet]
        [Route("AeoAndIecCheckStatusPosting")]
        public IHttpActionResult AeoAndIecCheckStatusPosting(string Id, int? istds)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.AeoAndIecCheckStatusPosting(Id, istds));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "AeoAndIecCheckStatusPosting", ex);
                throw ex;
            }
        }


        /// <summary>
        /// Asks the BAL to retry posting an admin-expense payment identified by Id and the istds
        /// flag.
        /// </summary>
        [HttpGet]
        [Route("AdminExpenseRetryPosting")]
        public IHttpActionResult AdminExpenseRetryPosting(string Id, int istds)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.AdminExpenseRetryPosting(Id, istds));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "AdminExpenseRetryPosting", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Retry for the AEO and IEC payment type. Unlike the matching status check, istds is a
        /// plain int here.
        /// </summary>
        [HttpGet]
        [Route("AeoAndIecRetryPosting")]
        public IHttpActionResult AeoAndIecRetryPosting(string Id, int istds)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.AeoAndIecRetryPosting(Id, istds));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "AdminExpenseRetryPosting", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Retry posting for a regular payment, keyed by Id and istds.
        /// </summary>
        [HttpGet]
        [Route("RetryPosting")]
        public IHttpActionResult RetryPosting(string Id,int istds)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.RetryPosting(Id,istds));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "RetryPosting", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Retry posting for a sweep, keyed by Id alone.
        /// </summary>
        [HttpGet]
        [Route("RetryPostingSweep")]
        public IHttpActionResult RetryPostingSweep(string Id)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.RetryPostingSweep(Id));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "RetryPostingSweep", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Fetches the transaction status of a payment. The Id and istds pair is the same one the
        /// status-check and retry endpoints use.
        /// </summary>
        [HttpGet]
        [Route("GetTransactionStatus")]
        public IHttpActionResult GetTransactionStatus(string Id,int istds)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetTransactionStatus(Id,istds));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetTransactionStatus", ex);
                throw ex;
            }
        }

        /// <summary>
        /// The transaction-report variants take an extra module string next to Id and istds, and
        /// all three forward it in the same position.
        /// </summary>
        [HttpGet]
        [Route("GetTransactionReportTransactionStatus")]
        public IHttpActionResult GetTransactionReportTransactionStatus(string Id, int istds,string module)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetTransactionReportTransactionStatus(Id, istds, module));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetTransactionReportTransactionStatus", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Posting status check used from the transaction report, with module passed third.
        /// </summary>
        [HttpGet]
        [Route("GetTransactionReportCheckStatusPosting")]
        public IHttpActionResult GetTransactionReportCheckStatusPosting(string Id, int istds,string module)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetTransactionReportCheckStatusPosting(Id, istds, module));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetTransactionReportCheckStatusPosting", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Retry posting used from the transaction report. The arguments are identical to the two
        /// endpoints above.
        /// </summary>
        [HttpGet]
        [Route("GetTransactionReportRetryPosting")]
        public IHttpActionResult GetTransactionReportRetryPosting(string Id, int istds, string module)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetTransactionReportRetryPosting(Id, istds, module));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetTransactionReportRetryPosting", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Transaction status for a sweep, keyed only by Id.
        /// </summary>
        [HttpGet]
        [Route("GetTransactionStatusSweep")]
        public IHttpActionResult GetTransactionStatusSweep(string Id)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetTransactionStatusSweep(Id));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetTransactionStatusSweep", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Takes no parameters and returns whatever list of ULB IDs the BAL reports.
        /// </summary>
        [HttpGet]
        [Route("GetULBIDsWithTechnicalError")]
        public IHttpActionResult GetULBIDsWithTechnicalError()
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetULBIDsWithTechnicalError());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetTransactionStatusSweep", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Transaction status for admin-expense payments. istds is a plain int here, while the AEO
        /// and IEC variant below uses int?.
        /// </summary>
        [HttpGet]
        [Route("GetAdminExpenseTransactionStatus")]
        public IHttpActionResult GetAdminExpenseTransactionStatus(string Id, int istds)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetAdminExpenseTransactionStatus(Id, istds));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetAdminExpenseTransactionStatus", ex);
                throw ex;
            }
        }

        /// <summary>
        /// AEO and IEC transaction status. The nullable istds lets a blank value pass through as
        /// null.
        /// </summary>
        [HttpGet]
        [Route("GetAeoAndIecTransactionStatus")]
        public IHttpActionResult GetAeoAndIecTransactionStatus(string Id, int? istds)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetAeoAndIecTransactionStatus(Id, istds));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetAeoAndIecTransactionStatus", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Marks a payment as failed and records newRefNo and the acting userId. reportType
        /// defaults to "", so callers that omit it get an empty string.
        /// </summary>
        [HttpGet]
        [Route("MarkedAsFail")]
        public IHttpActionResult MarkedAsFail(string paymentId, string newRefNo, string userId, int istds, string reportType = "")
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.MarkedAsFail(paymentId, newRefNo, userId, istds, reportType));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "MarkedAsFail", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Unlike the GET actions, the ChangePaymentStatusDto comes from the JSON body because of
        /// FromBody.
        /// </summary>
        [HttpPost]
        [Route("ChangePaymentStatus")]
        public IHttpActionResult ChangePaymentStatus([FromBody] ChangePaymentStatusDto input)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();

                // The BAL builds the whole CommonResponseDto, including its status and message,
                // and the controller returns it unchanged.
                CommonResponseDto<string> res = _reportsOrclBalObj.ChangePaymentStatus(input);
                return Ok(res);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "ChangePaymentStatus", ex);
                // Errors are logged and not rethrown. The HTTP status stays 200 and the failure
                // shows only as status 500 with a generic message in the body, so clients must
                // inspect that field.
                return Ok(new CommonResponseDto<string>
                {
                    status = (int)HttpStatusCode.InternalServerError,
                    message = "Internal Server Error."
                });
            }
        }

        /// <summary>
        /// Checks whether a UTR number is already recorded and returns the BAL's answer as is.
        /// </summary>
        [HttpGet]
        [Route("CheckUtrExists")]
        public IHttpActionResult CheckUtrExists(string utrNo)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                var res = _reportsOrclBalObj.CheckUtrExists(utrNo);
                return Ok(res);

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "CheckUtrExists", ex);
                // A bare throw rethrows the original exception after logging.
                throw;
            }
        }

        /// <summary>
        /// Second step of the status change, taking the same ChangePaymentStatusDto body as
        /// ChangePaymentStatus.
        /// </summary>
        [HttpPost]
        [Route("ApproveRejectPaymentStatusChange")]
        public IHttpActionResult ApproveRejectPaymentStatusChange([FromBody] ChangePaymentStatusDto input)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();

                CommonResponseDto<string> res = _reportsOrclBalObj.ApproveRejectPaymentStatusChange(input);
                return Ok(res);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "ApproveRejectPaymentStatusChange", ex);
                // Same error contract as ChangePaymentStatus: HTTP 200 carrying a body status of
                // 500 with a fixed message.
                return Ok(new CommonResponseDto<string>
                {
                    status = (int)HttpStatusCode.InternalServerError,
                    message = "Internal Server Error."
                });
            }
        }

        /// <summary>
        /// Admin-expense version of MarkedAsFail. It takes no reportType parameter.
        /// </summary>
        [HttpGet]
        [Route("AdminExpenseMarkedAsFail")]
        public IHttpActionResult AdminExpenseMarkedAsFail(string paymentId, string newRefNo, string userId, int istds)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.AdminExpenseMarkedAsFail(paymentId, newRefNo, userId, istds));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "AdminExpenseMarkedAsFail", ex);
                throw ex;
            }
        }

        /// <summary>
        /// AEO and IEC version of MarkedAsFail, with a nullable istds.
        /// </summary>
        [HttpGet]
        [Route("AeoAndIecMarkedAsFail")]
        public IHttpActionResult AeoAndIecMarkedAsFail(string paymentId, string newRefNo, string userId, int? istds)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.AeoAndIecMarkedAsFail(paymentId, newRefNo, userId, istds));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "AeoAndIecMarkedAsFail", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Counterpart of MarkedAsFail, with the same five parameters and the same "" default for
        /// reportType.
        /// </summary>
        [HttpGet]
        [Route("MarkedAsSuccess")]
        public IHttpActionResult MarkedAsSuccess(string paymentId, string newRefNo, string userId, int istds, string reportType = "")
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.MarkedAsSuccess(paymentId, newRefNo, userId, istds, reportType));
            }
            catch (Exception ex)
            {
                // The log label is the bare word Success, so log searches must use that word
                // rather than the action name.
                CommanCls.logerrors("ReportsApiController", "Success", ex);
                throw ex;
            }
        }

        /// <summary>
        /// AEO and IEC mark-as-success. istds is a non-nullable int here, unlike
        /// AeoAndIecMarkedAsFail.
        /// </summary>
        [HttpGet]
        [Route("AeoAndIecMarkedAsSuccess")]
        public IHttpActionResult AeoAndIecMarkedAsSuccess(string paymentId, string newRefNo, string userId, int istds)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.AeoAndIecMarkedAsSuccess(paymentId, newRefNo, userId, istds));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "Success", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Admin-expense mark-as-success, with the same four parameters as
        /// AdminExpenseMarkedAsFail.
        /// </summary>
        [HttpGet]
        [Route("AdminExpenseMarkedAsSuccess")]
        public IHttpActionResult AdminExpenseMarkedAsSuccess(string paymentId, string newRefNo, string userId, int istds)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.AdminExpenseMarkedAsSuccess(paymentId, newRefNo, userId, istds));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "Success", ex);
                throw ex;
            }
        }

        /// <summary>
        /// paymentId is typed int here, while the other detail endpoints take their Id as a string.
        /// type is forwarded to select the tax detail kind.
        /// </summary>
        [HttpGet]
        [Route("GetPaymentTaxDetailsbyPaymentIdAndType")]
        public IHttpActionResult GetPaymentTaxDetailsbyPaymentIdAndType(int paymentId, string type)
        {

            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetPaymentTaxDetailsbyPaymentIdAndType(paymentId, type));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetPaymentTaxDetailsbyPaymentIdAndType", ex);
                throw ex;
            }
        }

        /// <summary>
        /// TDS details for a regular payment, looked up by a string Id.
        /// </summary>
        [HttpGet]
        [Route("GetPaymentTdsDetailsById")]
        public IHttpActionResult GetPaymentTdsDetailsById(string Id)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetPaymentTdsDetailsById(Id));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetPaymentTdsDetailsById", ex);
                throw ex;
            }
        }

        /// <summary>
        /// TDS details for an admin-expense payment, looked up by a string Id.
        /// </summary>
        [HttpGet]
        [Route("GetAdmExpTdsDetailsById")]
        public IHttpActionResult GetAdmExpTdsDetailsById(string Id)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetAdmExpTdsDetailsById(Id));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetAdmExpTdsDetailsById", ex);
                throw ex;
            }
        }

        /// <summary>
        /// TDS details for an AEO and IEC payment, looked up by a string Id.
        /// </summary>
        [HttpGet]
        [Route("GetAllAeoAndIecTdsDetailsById")]
        public IHttpActionResult GetAllAeoAndIecTdsDetailsById(string Id)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetAllAeoAndIecTdsDetailsById(Id));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetAllAeoAndIecTdsDetailsById", ex);
                throw ex;
            }
        }

        /// <summary>
        /// AEO and IEC payment report. It uses the same eleven filters as
        /// GetAllAdminPaymentsReports, forwarded in the same order.
        /// </summary>
        [HttpGet]
        [Route("GetAllAeoAndIecPaymentsReports")]
        public IHttpActionResult GetAllAeoAndIecPaymentsReports(string userId, string ulb, string debitAccountNumber, string creditAccountNumber, string fromDate, string toDate, string status, string sortOrder, string PageNo, string PageSize, int isAdjustMent)
        {

            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetAllAeoAndIecPaymentsReports(userId, ulb, debitAccountNumber, creditAccountNumber, fromDate, toDate, status, sortOrder, PageNo, PageSize, isAdjustMent));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetAllAeoAndIecPaymentsReports", ex);
                throw ex;
            }
        }


        /// <summary>
        /// General transaction report. isTds is an int here, and transMode is forwarded as the last
        /// argument.
        /// </summary>
        [HttpGet]
        [Route("GetAllPaymentTransactionReports")]
        public IHttpActionResult GetAllPaymentTransactionReports(string userId, string debitAccountNumber, string creditAccountNumber, string fromDate, string toDate, string status, string sortOrder, string PageNo, string PageSize, string refNo, string module, int isTds ,string transMode)
        {

            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetAllPaymentTransactionReports(userId, debitAccountNumber, creditAccountNumber, fromDate, toDate, status, sortOrder, PageNo, PageSize, refNo, module, isTds,transMode));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetAllPaymentTransactionReports", ex);
                throw ex;
            }
        }


        /// <summary>
        /// Admin payment report, with filters identical to the AEO and IEC report above.
        /// </summary>
        [HttpGet]
        [Route("GetAllAdminPaymentsReports")]
        public IHttpActionResult GetAllAdminPaymentsReports(string userId, string ulb, string debitAccountNumber, string creditAccountNumber, string fromDate, string toDate, string status, string sortOrder, string PageNo, string PageSize, int isAdjustMent)
        {

            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetAllAdminPaymentsReports(userId, ulb, debitAccountNumber, creditAccountNumber, fromDate, toDate, status, sortOrder, PageNo, PageSize, isAdjustMent));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetAllAdminPaymentsReports", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Cashbook report. Customer, CustAccountName and the DRCR selector are forwarded together
        /// with the date range and userId.
        /// </summary>
        [HttpGet]
        [Route("GetAllCashbookReport")]
        public IHttpActionResult GetAllCashbookReport(string Customer, string CustAccountName, string DRCR, string FromDate, string ToDate, string userId)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetAllCashbookReport(Customer, CustAccountName, DRCR, FromDate, ToDate, userId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetAllCashbookReport", ex);
                throw ex;
            }
        }

        /// <summary>
        /// The TransactionReports argument is a complex type in a POST, so Web API binds it from
        /// the request body by default. The whole object goes to the BAL.
        /// </summary>
        [HttpPost]
        [Route("GetAllTransactionReport")]
        public IHttpActionResult GetAllTransactionReport(TransactionReports transactionReports)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetAllTransactionReport(transactionReports));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetAllTransactionReport", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Lists the customers a user can pick from in the transaction report.
        /// </summary>
        [HttpGet]
        [Route("GetCustomerListForTransactionReport")]
        public IHttpActionResult GetCustomerListForTransactionReport(string Userid)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetCustomerListForTransactionReport(Userid));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetCustomerListForTransactionReport", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Account numbers for a user, narrowed to one customer by CustID.
        /// </summary>
        [HttpGet]
        [Route("GetAccountNumbers")]
        public IHttpActionResult GetAccountNumbers(string userId, string CustID)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetAccountNumbers(userId, CustID));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetAccountNumbers", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Builds a set of ad hoc result tables. Each row of rptTmpQrys supplies an id and a SQL
        /// text (Qry), and each query's result is returned under that id.
        /// </summary>
        [HttpGet]
        [Route("GetReportData")]
       
        public IHttpActionResult GetReportData()
        {
            try
            {
                // Maps each query's id to its result table. The dictionary gives every id a single
                // entry.
                Dictionary<int, DataTable> allTables = new Dictionary<int, System.Data.DataTable>();
                OracleCommand cmd = new OracleCommand();

                // Each row must have both an id column and a Qry column for the loop below. An
                // empty table yields an empty JSON array.
                DataTable tables = ClsOracleDataBase.GetDataTable("select * from rptTmpQrys");
                foreach (DataRow table in tables.Rows)
                {
                    cmd = new OracleCommand();
                    // Runs the stored SQL text exactly as held in the row. A query that fails
                    // aborts the whole response through the catch below.
                    DataTable dt = ClsOracleDataBase.GetDataTable(table["Qry"].ToString());
                    // The id goes through ToString and Convert.ToInt32, so a non-numeric id throws
                    // FormatException. A repeated id makes Dictionary.Add throw ArgumentException,
                    // and either error ends the request.
                    allTables.Add(Convert.ToInt32(table["id"].ToString()), dt);

                }
                // Each element has three parts: Key is the id, c is the list of column names in
                // table order, and Value is the table itself. For example, id 3 with columns NAME
                // and AMOUNT gives Key 3 and c ["NAME","AMOUNT"], followed by the rows.
                return Ok(allTables.Select(o => new { o.Key, c= o.Value.Columns.Cast<DataColumn>().AsEnumerable().Select(p=>p.ColumnName).ToList(), o.Value }));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetReportData", ex);
                throw ex;
            }
        }
        /// <summary>
        /// District list for a user and customer. It uses the same parameter pair as
        /// GetAccountNumbers.
        /// </summary>
        [HttpGet]
        [Route("GetDistrictList")]
        public IHttpActionResult GetDistrictList(string userId, string CustID)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetDistrictList(userId, CustID));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetDistrictList", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Account numbers for the NSSH selection, filtered only by userId.
        /// </summary>
        [HttpGet]
        [Route("GetAccountNumbersForNSSH")]
        public IHttpActionResult GetAccountNumbersForNSSH(string userId)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetAccountNumbersForNSSH(userId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetAccountNumbersForNSSH", ex);
                throw ex;
            }
        }

        /// <summary>
        /// createdDate binds from the query string as DateTime?, so it is null when omitted and
        /// only a parseable date reaches the BAL as a value.
        /// </summary>
        [HttpGet]
        [Route("GetLimitAuditHistory")]
        public IHttpActionResult GetLimitAuditHistory(string custId, string accountNumber, string action, DateTime? createdDate)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetLimitAuditHistory(custId, accountNumber, action, createdDate));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetLimitAuditHistory", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Ward utilization report, with ward name and number filters plus financialYear. The
        /// paging values are strings.
        /// </summary>
        [HttpGet]
        [Route("GetWardUtilizationReport")]
        public IHttpActionResult GetWardUtilizationReport(string ulb, string ulbchildid, string wardName, string wardNumber, string UserId,string financialYear, string sortOrder, string PageNo, string PageSize)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetWardUtilizationReport(ulb,ulbchildid,wardName,wardNumber, UserId,financialYear,sortOrder,PageNo,PageSize));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetWardUtilizationReport", ex);
                throw ex;
            }
        }




        /// <summary>
        /// Uses a local BAL instance instead of the shared field. The response is the
        /// List&lt;Account&gt; the BAL returns.
        /// </summary>
        [HttpGet]
        [Route("GetULBsList")]
        public IHttpActionResult GetULBsList(string UserId)
        {
            try
            {
                List<Account> res = new List<Account>();
                ReportsOrclBAL objBAL = new ReportsOrclBAL();

                res = objBAL.GetULBsList(UserId);
                return Ok(res);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetULBsList", ex);
                throw;
            }

        }

        /// <summary>
        /// Returns the BAL's account list for the user as plain strings.
        /// </summary>
        [HttpGet]
        [Route("GetAccountList")]
        public IHttpActionResult GetAccountList(string UserId)
        {
            try
            {
                List<string> res = new List<string>();
                ReportsOrclBAL objBAL = new ReportsOrclBAL();

                res = objBAL.GetAccountList(UserId);
                return Ok(res);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetAccountList", ex);
                throw;
            }

        }

        /// <summary>
        /// In the BAL call the order is PageNo, PageSize, sortOrder, then financialYear, which
        /// differs from the action's own parameter order. Check it against the BAL signature before
        /// reordering anything.
        /// </summary>
        [HttpGet]
        [Route("GetPaymentReport")]
        public IHttpActionResult GetPaymentReport(string ulb, string ulbchildid, string projectName, string workorderNumber, string UserId, string sortOrder, string PageNo, string PageSize,string financialYear)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetPaymentReport(ulb, ulbchildid, projectName, workorderNumber, UserId, PageNo, PageSize, sortOrder,financialYear));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetPaymentReport", ex);
                throw ex;
            }
        }

        /// <summary>
        /// ULB utilization report. Ten values are forwarded, with the date range and financialYear
        /// placed after the paging strings.
        /// </summary>
        [HttpGet]
        [Route("GetUlbUtilizationReport")]
        public IHttpActionResult GetUlbUtilizationReport(string ulb, string ulbchildid, string accountName, string UserId, string sortOrder, string PageNo, string PageSize,string fromDate ,string toDate,string financialYear)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetUlbUtilizationReport(ulb, ulbchildid, accountName, UserId, sortOrder, PageNo, PageSize,fromDate,toDate, financialYear));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetUlbUtilizationReport", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Child-ULB utilization report. It is the ULB version plus a districtName filter inserted
        /// after accountName.
        /// </summary>
        [HttpGet]
        [Route("GetUlbChildUtilizationReport")]
        public IHttpActionResult GetUlbChildUtilizationReport(string ulb, string ulbchildid, string accountName, string districtName, string UserId, string sortOrder, string PageNo, string PageSize, string fromDate, string toDate,string financialYear)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetUlbChildUtilizationReport(ulb, ulbchildid, accountName, districtName, UserId, sortOrder, PageNo, PageSize, fromDate, toDate, financialYear));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetUlbUtilizationReport", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Sub-scheme utilization. The last argument, AccountId, comes after the paging values.
        /// </summary>
        [HttpGet]
        [Route("GetSubSchemeUtilizationReport")]
        public IHttpActionResult GetSubSchemeUtilizationReport(string ulb, string ulbchildid, string schemeName,string subSchemeName,string schemeCode, string UserId,string financialYear, string sortOrder, string PageNo, string PageSize, string AccountId)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetSubSchemeUtilizationReport(ulb, ulbchildid, schemeName, subSchemeName, schemeCode, UserId,financialYear, sortOrder, PageNo, PageSize, AccountId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetSubSchemeUtilizationReport", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Scheme utilization. The ten values, including ulbName, are forwarded in declaration
        /// order.
        /// </summary>
        [HttpGet]
        [Route("GetSchemeUtilizationReport")]
        public IHttpActionResult GetSchemeUtilizationReport(string ulb, string ulbchildid, string schemeName, string schemeCode,string ulbName, string UserId,string financialYear, string sortOrder, string PageNo, string PageSize)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetSchemeUtilizationReport(ulb, ulbchildid, schemeName, schemeCode, ulbName, UserId, financialYear, sortOrder, PageNo, PageSize));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetSchemeUtilizationReport", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Served at DownloadSchemeFile. The BAL returns an already opened FileStream, or null when
        /// the file is not available.
        /// </summary>
        [HttpGet]
        [Route("DownloadSchemeFile")]
        public async Task<IHttpActionResult> GetFileAsync(string filename)
        {
            try
            {
                ReportsOrclBAL reportsOrclBal = new ReportsOrclBAL();
                // Despite its name, this BAL call is synchronous and returns the stream directly.
                FileStream fileStream = reportsOrclBal.GetFileStreamAsync(filename);
                if (fileStream != null)
                {
                    var result = new HttpResponseMessage(HttpStatusCode.OK);
                    // The whole file is read into memory and copied out with ToArray before the
                    // MemoryStream is disposed, so the response content keeps its bytes.
                    using (var memoryStream = new MemoryStream())
                    {
                        await fileStream.CopyToAsync(memoryStream);
                        // Closes the file handle once its bytes are copied, so the file is not
                        // held open while the response is sent.
                        fileStream.Close();
                        var fileBytes = memoryStream.ToArray();
                        result.Content = new ByteArrayContent(fileBytes);
                    }

                    // Marking the content as an attachment with the caller-supplied filename makes
                    // browsers save the file under that name instead of displaying it.
                    result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                    {
                        FileName = filename
                    };
                    result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

                    var response = ResponseMessage(result);
                    return response;
                }
                else
                {
                    // A missing file still gets HTTP 200, with the JSON string "not found" as the
                    // body. The other download actions in this controller return 404 instead.
                    return Ok("not found");
                }

            }
            catch (Exception ex)
            {
                // Errors here are wrapped in a new exception with a fixed message and are not
                // passed to logerrors.
                throw new Exception("An error occurred while accessing the file", ex);
            }
        }

        /// <summary>
        /// The route is GetPayeeAuditHistory, while the C# method is named UPGetPayeeAuditHistory.
        /// Seven values, including payeeName and action, are forwarded.
        /// </summary>
        [HttpGet]
        [Route("GetPayeeAuditHistory")]
        public IHttpActionResult UPGetPayeeAuditHistory(string PayeeId, string loginUserId, string createdDate, int pageNo, int pageSize, string payeeName, string action)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetPayeeAuditHistory(PayeeId, loginUserId, createdDate, pageNo, pageSize, payeeName, action));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetPayeeAuditHistory", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Work-order audit trail, filtered by workOrderNumber and action, with int paging.
        /// </summary>
        [HttpGet]
        [Route("fnGetWorkOrderAuditHistory")]
        public IHttpActionResult fnGetWorkOrderAuditHistory(string WorkOrderId, string loginUserId, string createdDate, int pageNo, int pageSize, string workOrderNumber, string action)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.fnGetWorkOrderAuditHistory(WorkOrderId, loginUserId, createdDate, pageNo, pageSize, workOrderNumber, action));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "fnGetWorkOrderAuditHistory", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Admin payee audit trail. Its catch logs under the label fnGetWorkOrderAuditHistory, so
        /// its errors appear under that name in the log.
        /// </summary>
        [HttpGet]
        [Route("fnGetAdminPayeeAuditHistory")]
        public IHttpActionResult fnGetAdminPayeeAuditHistory(string AdminPayeeId, string loginUserId, string createdDate, int pageNo, int pageSize, string payeeName, string actionName)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.fnGetAdminPayeeAuditHistory(AdminPayeeId, loginUserId, createdDate, pageNo, pageSize, payeeName, actionName));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "fnGetWorkOrderAuditHistory", ex);
                throw ex;
            }
        }

        /// <summary>
        /// AEO and IEC payee audit trail. Its parameters match the admin payee version.
        /// </summary>
        [HttpGet]
        [Route("fnGetAEOIECPayeeAuditHistory")]
        public IHttpActionResult fnGetAEOIECPayeeAuditHistory(string PayeeId, string loginUserId, string createdDate, int pageNo, int pageSize, string payeeName, string actionName)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.fnGetAEOIECPayeeAuditHistory(PayeeId, loginUserId, createdDate, pageNo, pageSize, payeeName, actionName));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "fnGetAEOIECPayeeAuditHistory", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the working date, the configured BOD value and the configured EOD time. The date
        /// rolls to tomorrow once the server clock passes the configured EOD.
        /// </summary>
        [HttpGet]
        [Route("fnGetEOD")]
        public IHttpActionResult fnGetEOD()
        {
            try
            {
                AdminConfigMasterModel modelobj = new AdminConfigMasterModel();
                adminConfigMasterOrclBAL = new AdminConfigMasterOrclBAL();
                modelobj = adminConfigMasterOrclBAL.GetAdminConfigData();
                string eod = "";
                string bod = "";
                string currentTime = "";
                // When no EOD is configured, the date step is skipped and eod goes out as an empty
                // string.
                if (modelobj.EOD != null)
                {
                    // TimeSpan.Parse expects a time-of-day string such as 18:00. Any other text
                    // throws FormatException, which is logged and rethrown.
                    TimeSpan timespanAdmin = TimeSpan.Parse(modelobj.EOD);
                    TimeSpan CurrentTimespan = DateTime.Now.TimeOfDay;
                    // The comparison is strictly greater than. With EOD 18:00, a request at 19:30
                    // returns tomorrow's date, while requests at 17:00 or exactly 18:00 return
                    // today's.
                    if (CurrentTimespan > timespanAdmin)
                    {
                        DateTime today = DateTime.Now;
                        today = today.AddDays(1);
                        // Uses server local time and formats it as a two-digit day, abbreviated
                        // month name and four-digit year, with the month name taken from the
                        // current culture.
                        eod = today.ToString("dd MMM yyyy");
                    }
                    else
                    {
                        DateTime today = DateTime.Now;
                        eod = today.ToString("dd MMM yyyy");
                    }
                }
                // BOD is passed through as stored in the configuration, even when EOD is missing.
                bod = modelobj.BOD;
                // currentTime carries the configured EOD string, not the server clock.
                currentTime = modelobj.EOD;
                _reportsOrclBalObj = new ReportsOrclBAL();
                // The anonymous object serializes as JSON with the lowercase keys eod, bod and
                // currentTime.
                var response = new { eod = eod, bod = bod, currentTime = currentTime };
                return Ok(response);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "fnGetEOD", ex);
                throw ex;
            }
        }


        /// <summary>
        /// Interest report for a single financial year string.
        /// </summary>
        [HttpGet]
        [Route("GetInterestReport")]
        public IHttpActionResult GetInterestReport(string Financialyear)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetInterestReport(Financialyear));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetInterestReport", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Downloads a sweep export file by name. UserId is part of the route's query contract, and
        /// the file is looked up only by FileName.
        /// </summary>
        [HttpGet]
        [Route("GetDownloadSweepReportFile")]
        public async Task<IHttpActionResult> GetDownloadSweepReportFile(string UserId, string FileName)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                // A null stream means the BAL has no such file, and the action answers with 404.
                FileStream fileStream = _reportsOrclBalObj.GetFileStreamAsyncSweepReport(FileName);                
                if (fileStream == null)
                {
                    return NotFound();
                }
                // The file is buffered fully in memory before sending, so very large exports use
                // memory in proportion to their size.
                var memoryStream = new MemoryStream();
                await fileStream.CopyToAsync(memoryStream);
                fileStream.Close();
                var response = new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new ByteArrayContent(memoryStream.ToArray())
                };
                response.Content.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment")
                {
                    FileName = FileName
                };
                response.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
                return ResponseMessage(response);
            }
            catch (Exception ex)
            {
                // Errors become an HTTP 500 carrying the wrapped exception, and logerrors is not
                // called.
                return InternalServerError(new Exception("An error occurred while accessing the file", ex));
            }
        }

        /// <summary>
        /// Saves the details of a transaction-report export. It adds transactionMode and
        /// referenceNumber to the sweep version's filters before createdBy.
        /// </summary>
        [HttpGet]
        [Route("SaveTransactionReportExportDetails")]
        public IHttpActionResult SaveTransactionReportExportDetails(string debitAccountNumber, string creditAccountNumber, string fromDate, string toDate, string status,string transactionMode, string referenceNumber, string createdBy, string Filename, string ServiceStatus, string TotalCount)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.SaveTransactionReportExportDetails(debitAccountNumber, creditAccountNumber, fromDate, toDate, status, transactionMode, referenceNumber,createdBy, Filename, ServiceStatus, TotalCount));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetAllSweepReports", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Adjustment export details. In the BAL call status comes before referenceNumber, the
        /// reverse of this action's parameter list.
        /// </summary>
        [HttpGet]
        [Route("SaveAdjustmentTransactionReportExportDetails")]
        public IHttpActionResult SaveAdjustmentTransactionReportExportDetails(string debitAccountNumber, string creditAccountNumber, string fromDate, string toDate, string PaymentType, string referenceNumber, string status, string createdBy, string Filename, string ServiceStatus, string TotalCount)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.SaveAdjustmentTransactionReportExportDetails(debitAccountNumber, creditAccountNumber, fromDate, toDate, PaymentType, status, referenceNumber, createdBy, Filename, ServiceStatus, TotalCount));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetAllSweepReports", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Export history of the transaction report for one user. A bare throw preserves the caught
        /// exception.
        /// </summary>
        [HttpGet]
        [Route("GetTransactionExportSweepReportUser")]
        public IHttpActionResult GetTransactionExportSweepReportUser(string UserId)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetTransactionExportSweepReportUser(UserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetUserListForExport", ex);
                throw;
            }
        }

        /// <summary>
        /// Export history of the adjustment transaction report for one user.
        /// </summary>
        [HttpGet]
        [Route("GetAdjustmentTransactionExportReportUser")]
        public IHttpActionResult GetAdjustmentTransactionExportReportUser(string UserId)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetAdjustmentTransactionExportReportUser(UserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetUserListForExport", ex);
                throw;
            }
        }



        /// <summary>
        /// Same download flow as the sweep file: 404 when the BAL returns null, otherwise an
        /// octet-stream attachment, and 500 on error.
        /// </summary>
        [HttpGet]
        [Route("GetDownloadTransactionReportFile")]
        public async Task<IHttpActionResult> GetDownloadTransactionReportFile(string UserId, string FileName)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                FileStream fileStream = _reportsOrclBalObj.GetFileStreamAsyncTransactionReport(FileName);
                if (fileStream == null)
                {
                    return NotFound();
                }
                var memoryStream = new MemoryStream();
                await fileStream.CopyToAsync(memoryStream);
                fileStream.Close();
                var response = new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new ByteArrayContent(memoryStream.ToArray())
                };
                response.Content.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment")
                {
                    FileName = FileName
                };
                response.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
                return ResponseMessage(response);
            }
            catch (Exception ex)
            {
                return InternalServerError(new Exception("An error occurred while accessing the file", ex));
            }
        }

        /// <summary>
        /// Adjustment-report download. Only the BAL lookup method differs from the other download
        /// actions.
        /// </summary>
        [HttpGet]
        [Route("GetDownloadAdjustmentTransactionReportFile")]
        public async Task<IHttpActionResult> GetDownloadAdjustmentTransactionReportFile(string UserId, string FileName)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                FileStream fileStream = _reportsOrclBalObj.GetFileStreamAsyncAdjustmentTransactionReport(FileName);
                if (fileStream == null)
                {
                    return NotFound();
                }
                var memoryStream = new MemoryStream();
                await fileStream.CopyToAsync(memoryStream);
                fileStream.Close();
                var response = new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new ByteArrayContent(memoryStream.ToArray())
                };
                response.Content.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment")
                {
                    FileName = FileName
                };
                response.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
                return ResponseMessage(response);
            }
            catch (Exception ex)
            {
                return InternalServerError(new Exception("An error occurred while accessing the file", ex));
            }
        }

        /// <summary>
        /// Saves the details of an AEO and IEC export, with ulbName added ahead of the account
        /// filters.
        /// </summary>
        [HttpGet]
        [Route("SaveAOEANDIECReportExportDetails")]
        public IHttpActionResult SaveAOEANDIECReportExportDetails(string ulbName,string debitAccountNumber, string creditAccountNumber, string fromDate, string toDate, string status, string createdDate,string createdBy,string totalCount)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                // Two empty strings go in the slots between createdBy and totalCount, and
                // createdDate is not among the forwarded values.
                return Ok(_reportsOrclBalObj.SaveAOEANDIECReportExportDetails(ulbName,debitAccountNumber, creditAccountNumber, fromDate, toDate, status, createdBy,"","", totalCount));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetAllSweepReports", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Export history of the AEO and IEC report for one user.
        /// </summary>
        [HttpGet]
        [Route("GetTransactionExportAOEANDIECReportUser")]
        public IHttpActionResult GetTransactionExportAOEANDIECReportUser(string UserId)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetTransactionExportAOEANDIECReportUser(UserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetUserListForExport", ex);
                throw;
            }
        }

        /// <summary>
        /// AEO and IEC file download, following the shared 404, attachment and 500 pattern.
        /// </summary>
        [HttpGet]
        [Route("GetDownloadAOEANDIECReportFile")]
        public async Task<IHttpActionResult> GetDownloadAOEANDIECReportFile(string UserId, string FileName)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                FileStream fileStream = _reportsOrclBalObj.GetFileStreamAsyncAOEANDIECReport(FileName);
                if (fileStream == null)
                {
                    return NotFound();
                }
                var memoryStream = new MemoryStream();
                await fileStream.CopyToAsync(memoryStream);
                fileStream.Close();
                var response = new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new ByteArrayContent(memoryStream.ToArray())
                };
                response.Content.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment")
                {
                    FileName = FileName
                };
                response.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
                return ResponseMessage(response);
            }
            catch (Exception ex)
            {
                return InternalServerError(new Exception("An error occurred while accessing the file", ex));
            }
        }

        /// <summary>
        /// Saves the details of an admin report export.
        /// </summary>
        [HttpGet]
        [Route("SaveAdminReportExportDetails")]
        public IHttpActionResult SaveAdminReportExportDetails(string debitAccountNumber, string creditAccountNumber, string fromDate, string toDate, string status, string createdDate,string createdBy,string totalCount)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                // As in the AEO and IEC save, two empty strings fill the slots between createdBy
                // and totalCount.
                return Ok(_reportsOrclBalObj.SaveAdminReportExportDetails(debitAccountNumber, creditAccountNumber, fromDate, toDate, status, createdBy, "", "", totalCount));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "SaveAdminReportExportDetails", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Export history of the admin report for one user, rethrown with a bare throw after
        /// logging.
        /// </summary>
        [HttpGet]
        [Route("GetTransactionExportAdminReportUser")]
        public IHttpActionResult GetTransactionExportAdminReportUser(string UserId)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetTransactionExportAdminReportUser(UserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetTransactionExportAdminReportUser", ex);
                throw;
            }
        }

        /// <summary>
        /// Admin report file download, using the same in-memory buffering and response headers as
        /// the other downloads.
        /// </summary>
        [HttpGet]
        [Route("GetDownloadAdminReportFile")]
        public async Task<IHttpActionResult> GetDownloadAdminReportFile(string UserId, string FileName)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                FileStream fileStream = _reportsOrclBalObj.GetFileStreamAsyncAdminReport(FileName);
                if (fileStream == null)
                {
                    return NotFound();
                }
                var memoryStream = new MemoryStream();
                await fileStream.CopyToAsync(memoryStream);
                fileStream.Close();
                var response = new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new ByteArrayContent(memoryStream.ToArray())
                };
                response.Content.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment")
                {
                    FileName = FileName
                };
                response.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
                return ResponseMessage(response);
            }
            catch (Exception ex)
            {
                return InternalServerError(new Exception("An error occurred while accessing the file", ex));
            }
        }

        /// <summary>
        /// Saves the details of a project report export. It includes ulbName and Childid, with
        /// empty strings in the two slots before totalCount.
        /// </summary>
        [HttpGet]
        [Route("SaveProjectReportExportDetails")]
        public IHttpActionResult SaveProjectReportExportDetails(string ulbName, string Childid, string debitAccountNumber, string creditAccountNumber, string fromDate, string toDate, string status, string createdDate,string createdBy, string totalCount)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.SaveProjectReportExportDetails(ulbName, Childid, debitAccountNumber, creditAccountNumber, fromDate, toDate, status, createdBy, "", "", totalCount));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "SaveProjectReportExportDetails", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Export history of the project report for one user.
        /// </summary>
        [HttpGet]
        [Route("GetTransactionExportProjectReportUser")]
        public IHttpActionResult GetTransactionExportProjectReportUser(string UserId)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetTransactionExportProjectReportUser(UserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetTransactionExportProjectReportUser", ex);
                throw;
            }
        }

        /// <summary>
        /// Project report file download, with the same 404 and 500 handling as the other export
        /// downloads.
        /// </summary>
        [HttpGet]
        [Route("GetDownloadProjectReportFile")]
        public async Task<IHttpActionResult> GetDownloadProjectReportFile(string UserId, string FileName)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                FileStream fileStream = _reportsOrclBalObj.GetFileStreamAsyncProjectReport(FileName);
                if (fileStream == null)
                {
                    return NotFound();
                }
                var memoryStream = new MemoryStream();
                await fileStream.CopyToAsync(memoryStream);
                fileStream.Close();
                var response = new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new ByteArrayContent(memoryStream.ToArray())
                };
                response.Content.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment")
                {
                    FileName = FileName
                };
                response.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
                return ResponseMessage(response);
            }
            catch (Exception ex)
            {
                return InternalServerError(new Exception("An error occurred while accessing the file", ex));
            }
        }
        /// <summary>
        /// Budget report for one financial year. It is filtered by the user and an ULBNAME string,
        /// which are forwarded in that order.
        /// </summary>
        [HttpGet]
        [Route("GetBudgetReportFinancialYearWise")]
        
        public IHttpActionResult GetBudgetReportFinancialYearWise(string UserId, string financialYear,string ULBNAME)
        {
            try
            {
                _reportsOrclBalObj = new ReportsOrclBAL();
                return Ok(_reportsOrclBalObj.GetBudgetReportFinancialYearWise(UserId, financialYear, ULBNAME));
            }
            catch (Exception ex)
            {
                // The log label here reads GetTransactionExportProjectReportUser, so errors from
                // this action appear under that name.
                CommanCls.logerrors("ReportsApiController", "GetTransactionExportProjectReportUser", ex);
                throw;
            }
        }
    }
}
