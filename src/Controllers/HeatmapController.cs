/*
 * Serves GET endpoints under api/Heatmap that feed dashboard, heatmap and map views with district,
 * state, scheme, account, file, vendor and transaction figures. Every action except GetUddStatus
 * takes the same path: it writes an informational log entry, builds a fresh HeatmapOrclBAL, passes
 * its query-string values unchanged to the service method of the same name, and returns the result
 * in a 200 response. Only two actions do more than pass data through. GetUddStatus derives a
 * boolean from the service result, and GetAccountHierarchyDetails first checks the signed-in user.
 * Any exception inside an action's try block is logged through CommanCls.logerrors and rethrown,
 * so the Web API pipeline builds the error response.
 */
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using System;
using System.Collections.Generic;
using System.Web.Http;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// Each Route template is appended to this prefix, so for example GetSweepDetails is reached at
    /// api/Heatmap/GetSweepDetails. Web API route matching ignores case. The class-level Authorize
    /// attribute makes Web API answer 401 to any request without an authenticated principal before
    /// an action runs. Beyond that, only GetAccountHierarchyDetails checks anything about the user,
    /// through its explicit CheckSignedInUser call.
    /// </summary>
    [RoutePrefix("api/Heatmap")]
    [Authorize]
    public class HeatmapController : ApiController
    {
        /// <summary>
        /// Holds the service for the current request only, because every action overwrites it with
        /// a new HeatmapOrclBAL before use. Web API's default activator creates a new controller
        /// for each request, so concurrent requests never share this field. A new action that read
        /// it without assigning it first would find null.
        /// </summary>
        private HeatmapOrclBAL _heatmapService;

        //Dashboard
        //HeatMap Api's
        [HttpGet, Route("GetDistrictWiseDetails")]
        public IHttpActionResult GetDistrictWiseDetails(string customerid)
        {
            // Takes customerid from the query string, as in
            // api/Heatmap/GetDistrictWiseDetails?customerid=C1. The parameter has no default
            // value, so Web API will not select this action when the query leaves customerid out.
            try
            {
                // The informational entry is written before the service is created. A request
                // therefore leaves a trace even when construction or the query itself fails.
                CommanCls.informationLog("HeatmapController", "GetDistrictWiseDetails", "Get District Wise Details", "Step 1");
                // The service is built inside the try, so a failure in its constructor is also
                // caught, logged and rethrown.
                _heatmapService = new HeatmapOrclBAL();
                List<Heatmap> details = _heatmapService.GetDistrictWiseDetails(customerid);
                // The list goes out as-is. An empty list is still a 200 response whose JSON body
                // is an empty array, not a 404.
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetDistrictWiseDetails", ex);
                // A bare throw rethrows the original exception with its stack trace intact. After
                // logging, the caller still receives the pipeline's error response, normally a
                // 500. Every action in this class ends its catch block the same way.
                throw;
            }
        }

        [HttpGet, Route("GetSweepDetails")]
        public IHttpActionResult GetSweepDetails(string type,string customerid)
        {
            // Forwards type and customerid in that order. The controller gives type no meaning of
            // its own, so the accepted values are whatever HeatmapOrclBAL.GetSweepDetails
            // understands.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetSweepDetails", "Get Sweep Details", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<Dailysweep> details = _heatmapService.GetSweepDetails(type, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetSweepDetails", ex);
                throw;
            }
        }

        [HttpGet, Route("GetSchemeWiseAccountDetails")]
        public IHttpActionResult GetSchemeWiseAccountDetails(string schemeid,string customerid)
        {
            // Here the first argument is schemeid, not type. Both are plain strings, so swapping
            // the two query names silently changes which value the service treats as the scheme.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetSchemeWiseAccountDetails", "Get Scheme Wise Account Details", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<Schemeaccount> details = _heatmapService.GetSchemeWiseAccountDetails(schemeid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetSchemeWiseAccountDetails", ex);
                throw;
            }
        }

        [HttpGet, Route("GetPaymentDetails")]
        public IHttpActionResult GetPaymentDetails( string type,string customerid)
        {
            // Has the same two-value shape as GetSweepDetails. type and customerid reach the
            // service with no trimming, null check or format check in between.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetPaymentDetails", "Get Payment Details", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<Paymentdetails> details = _heatmapService.GetPaymentDetails(type,customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetPaymentDetails", ex);
                throw;
            }
        }

        [HttpGet, Route("GetSchemeDetails")]
        public IHttpActionResult GetSchemeDetails(string customerid)
        {
            // Scoped only by customerid and returns Schemedetails items.
            // GetCustomerwiseSchemeDetails below takes the same single input but returns
            // Customerscheme items.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetSchemeDetails", "Get Scheme Details", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<Schemedetails> details = _heatmapService.GetSchemeDetails(customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetSchemeDetails", ex);
                throw;
            }
        }

        [HttpGet, Route("GetCustomerwiseSchemeDetails")]
        public IHttpActionResult GetCustomerwiseSchemeDetails(string customerid)
        {
            // Forwards only customerid. Any narrowing of the schemes is left entirely to the
            // service.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetCustomerwiseSchemeDetails", "Get Customerwise Scheme Details", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<Customerscheme> details = _heatmapService.GetCustomerwiseSchemeDetails(customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetCustomerwiseSchemeDetails", ex);
                throw;
            }
        }

        [HttpGet, Route("GetFileDetails")]
        public IHttpActionResult GetFileDetails( string type)
        {
            // Unlike the actions above, the file queries take only type and no customer or user
            // identifier. The controller therefore applies no caller-specific filter.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetFileDetails", "Get File Details", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<Filedetails> details = _heatmapService.GetFileDetails(type);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetFileDetails", ex);
                throw;
            }
        }

        [HttpGet, Route("GetFilesByStatus")]
        public IHttpActionResult GetFilesByStatus(string type)
        {
            // Returns FileStatusdetails for the given type. Like GetFileDetails, it sends the
            // service nothing that identifies the caller.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetFilesByStatus", "Get Files By Status", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<FileStatusdetails> details = _heatmapService.GetFilesByStatus(type);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetFilesByStatus", ex);
                throw;
            }
        }

        [HttpGet, Route("GetUddStatus")]

        public IHttpActionResult GetUddStatus(string userid)
        {
            // This is the only action that builds its own response shape, and the only one that
            // writes no informational log entry before calling the service.
            try
            {
                _heatmapService = new HeatmapOrclBAL();

                // The service returns a single object, not a list. If it returned null, the member
                // reads below would throw, and the catch would log the error and rethrow it.
                var uddAndULb = _heatmapService.GetUddStatus(userid);

                // status is true only when uddStatus is exactly 1. For example, uddStatus 0 and
                // uddStatus 2 both give false, and the raw number is sent alongside so the client
                // can tell them apart.
                bool iReturn = uddAndULb.uddStatus == 1;

                // The anonymous type takes its property names from the members it reads. The JSON
                // therefore carries status, uddStatus, ULBID, ULBName, ULBChildID, ULBChildName
                // and Type, and renaming a member on the service's result type renames that
                // response field.
                return Ok(new { status = iReturn, uddAndULb.uddStatus, uddAndULb.ULBID, uddAndULb.ULBName, uddAndULb.ULBChildID, uddAndULb.ULBChildName, uddAndULb.Type });
            }
            catch (Exception ex)
            {
                // Errors from this action are recorded under the UserMasterApiController and
                // GetULBList labels passed here. Search the error log for those names, not for
                // HeatmapController or GetUddStatus.
                CommanCls.logerrors("UserMasterApiController", "GetULBList", ex);
                throw;
            }
        }

        [HttpGet, Route("GetTotalTransactionCount")]
        public IHttpActionResult GetTotalTransactionCount(string type)
        {
            // Forwards only type and returns TotalTransactionDetails items. Any grouping or
            // filtering that type selects happens inside the service.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetTotalTransactionCount", "Get Total Transaction Count", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<TotalTransactionDetails> details = _heatmapService.GetTotalTransactionCount(type);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetTotalTransactionCount", ex);
                throw;
            }
        }

        [HttpGet, Route("GetTotalFileCount")]
        public IHttpActionResult GetTotalFileCount()
        {
            // Takes no input, so the controller gives the service nothing that tells one caller
            // from another.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetTotalFileCount", "Get Total File Count", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<TotalFileCountDetails> details = _heatmapService.GetTotalFileCount();
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetTotalFileCount", ex);
                throw;
            }
        }

        [HttpGet, Route("GetBeneficiaryStatus")]
        public IHttpActionResult GetBeneficiaryStatus()
        {
            // Parameterless, like the status actions that follow. The service call receives no
            // customer, user or type value.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetBeneficiaryStatus", "Get Beneficiary Status", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<BeneficiaryStatus> details = _heatmapService.GetBeneficiaryStatus();
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetBeneficiaryStatus", ex);
                throw;
            }
        }

        [HttpGet, Route("GetVendorStatus")]
        public IHttpActionResult GetVendorStatus()
        {
            // Parameterless. The result depends only on HeatmapOrclBAL.GetVendorStatus and is
            // returned as a list of VendorStatus.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetVendorStatus", "Get Vendor Status", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<VendorStatus> details = _heatmapService.GetVendorStatus();
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetVendorStatus", ex);
                throw;
            }
        }

        [HttpGet, Route("GetTransactionStatus")]
        public IHttpActionResult GetTransactionStatus()
        {
            // This parameterless overload shares the GetTransactionStatus route template with the
            // five-argument overload further down. Web API selects this one when the request does
            // not supply all of Userid, customerid, Financialyear, ProjectName and ULBName.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetTransactionStatus", "Get Transaction Status", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<TransactionStatus> details = _heatmapService.GetTransactionStatus();
                return Ok(details);
            }
            catch (Exception ex)
            {
                // Logging and rethrowing sit on one line here, but they behave exactly like the
                // other catch blocks.
                CommanCls.logerrors("HeatmapController", "GetTransactionStatus", ex);throw;
            }
        }

        [HttpGet, Route("GetDscStatus")]
        public IHttpActionResult GetDscStatus()
        {
            // Parameterless. It returns DscStatus items straight from the service.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetDscStatus", "Get Dsc Status", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<DscStatus> details = _heatmapService.GetDscStatus();
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetDscStatus", ex);
                throw;
            }
        }

        [HttpGet, Route("GetLimitStatus")]
        public IHttpActionResult GetLimitStatus()
        {
            // Parameterless. It returns LimitStatus items straight from the service.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetLimitStatus", "Get Limit Status", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<LimitStatus> details = _heatmapService.GetLimitStatus();
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetLimitStatus", ex);
                throw;
            }
        }

        [HttpGet, Route("GetVendorProgress")]
        public IHttpActionResult GetVendorProgress(string type)
        {
            // Forwards type alone. The Progress items are returned without any change in the
            // controller.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetVendorProgress", "Get Vendor Progress", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<Progress> details = _heatmapService.GetVendorProgress(type);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetVendorProgress", ex);
                throw;
            }
        }

        [HttpGet, Route("GetMivivoSchemeDetails")]
        public IHttpActionResult GetMivivoSchemeDetails(string type)
        {
            // Forwards type alone to GetMivivoSchemeDetails and returns its MivivoSchemeDetails
            // list unchanged.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetMivivoSchemeDetails", "Get Mivivo Scheme Details", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<MivivoSchemeDetails> details = _heatmapService.GetMivivoSchemeDetails(type);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetMivivoSchemeDetails", ex);
                throw;
            }
        }

        [HttpGet, Route("GetOrgChartDetails")]
        public IHttpActionResult GetOrgChartDetails(string Userid, string customerid)
        {
            // Returns one LstnodesTiles object rather than a list. Whatever the service builds
            // from Userid and customerid is serialized as a single JSON object.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetOrgChartDetails", "Get Org Chart Details", "Step 1");
                _heatmapService = new HeatmapOrclBAL();

                LstnodesTiles details = _heatmapService.GetOrgChartDetails(Userid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetOrgChartDetails", ex);
                throw;
            }
        }

        [HttpGet, Route("GetSnaDetails")]
        public IHttpActionResult GetSnaDetails(string type)
        {
            // Forwards type alone and returns SnaDetails items.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetSnaDetails", "Get Sna Details", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<SnaDetails> details = _heatmapService.GetSnaDetails(type);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetSnaDetails", ex);
                throw;
            }
        }

        [HttpGet, Route("GetDistrictTransAmt")]
        public IHttpActionResult GetDistrictTransAmt(string type,string customerid)
        {
            // Uses the type-then-customerid order of GetSweepDetails and returns DistrictTransAmt
            // items.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetDistrictTransAmt", "Get District TransAmt", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<DistrictTransAmt> details = _heatmapService.GetDistrictTransAmt(type, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetDistrictTransAmt", ex);
                throw;
            }
        }

        [HttpGet, Route("GetRecordStatus")]
        public IHttpActionResult GetRecordStatus(string type)
        {
            // Forwards type alone and returns RecordStatus items.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetRecordStatus", "Get Record Status", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<RecordStatus> details = _heatmapService.GetRecordStatus(type);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetRecordStatus", ex);
                throw;
            }
        }

        [HttpGet, Route("GetTotalTransactionStatusCount")]
        public IHttpActionResult GetTotalTransactionStatusCount(string type, string Userid, string customerid)
        {
            // Passes type, Userid and customerid in that order. The same three-value order recurs
            // in many later actions, so a change to it must be matched in each call.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetTotalTransactionStatusCount", "Get Total Transaction Status Count", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<TotalTransactionStatusCount> details = _heatmapService.GetTotalTransactionStatusCount(type, Userid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetTotalTransactionStatusCount", ex);
                throw;
            }
        }

        //mapping
        [HttpGet, Route("GetDistrictwiseUtilization")]
        public IHttpActionResult GetDistrictwiseUtilization(string type, string Userid, string customerid)
        {
            // The district map actions from here on take Userid and customerid, and some add type
            // or statustype. This one also forwards type and returns districtutlization rows.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetDistrictwiseUtilization", "Get District wise Utilization", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<districtutlization> details = _heatmapService.GetDistrictwiseUtilization(type , Userid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetDistrictwiseUtilization", ex);
                throw;
            }
        }

        [HttpGet, Route("GetDistrictwiseLimit")]
        public IHttpActionResult GetDistrictwiseLimit(string Userid, string customerid)
        {
            try
            {
                // Has no type parameter. The districtlimit rows depend only on Userid and
                // customerid.
                CommanCls.informationLog("HeatmapController", "GetDistrictwiseLimit", "Get District wiseLimit", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<districtlimit> details = _heatmapService.GetDistrictwiseLimit(Userid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetDistrictwiseLimit", ex);
                throw;
            }
        }

        [HttpGet, Route("GetDistrictwiseBalance")]
        public IHttpActionResult GetDistrictwiseBalance(string Userid, string customerid)
        {
            try
            {
                // Takes the same two values as GetDistrictwiseLimit but returns districtbalance
                // rows.
                CommanCls.informationLog("HeatmapController", "GetDistrictwiseBalance", "Get Distric twise Balance", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<districtbalance> details = _heatmapService.GetDistrictwiseBalance(Userid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetDistrictwiseBalance", ex);
                throw;
            }
        }

        [HttpGet, Route("GetDistrictwiseTransactionCount")]
        public IHttpActionResult GetDistrictwiseTransactionCount(string statustype,string type, string Userid, string customerid)
        {
            // Four values go to the service in the order statustype, type, Userid, customerid. All
            // four are strings, so the compiler would not catch two of them being swapped in this
            // call.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetDistrictwiseTransactionCount", "Get District wise Transaction Count", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<districttransaction> details = _heatmapService.GetDistrictwiseTransactionCount(statustype,type, Userid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetDistrictwiseTransactionCount", ex);
                throw;
            }
        }

        [HttpGet, Route("GetTransactionCount")]
        public IHttpActionResult GetTransactionCount(string Userid, string customerid, string Financialyear,
            string ProjectName, string ULBName)
        {
            // Five filter values go to the service. With List<object>, the service alone decides
            // the element shape, and the serializer writes each element's runtime properties.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetTransactionCount", "Get Transaction Count", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<object> details = _heatmapService.GetTransactionCount(Userid, customerid, Financialyear, ProjectName, ULBName);
                return Ok(details);
            }
            catch (Exception ex)
            {
                // Failures here are logged under the GetDistrictwiseTransactionCount label passed
                // below, not under GetTransactionCount.
                CommanCls.logerrors("HeatmapController", "GetDistrictwiseTransactionCount", ex);
                throw;
            }
        }

        [HttpGet, Route("GetUtilizationstatus")]
        public IHttpActionResult GetUtilizationstatus(string Userid, string customerid)
        {
            // Returns a single utilizationstatus object for the user and customer.
            // GetAcUtilization and GetHeadWiseAcUtilization return the same type.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetUtilizationstatus", "Get Utilization status", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                utilizationstatus details = _heatmapService.GetUtilizationstatus(Userid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetUtilizationstatus", ex);
                throw;
            }
        }

        [HttpGet, Route("GetAccountNumberList")]
        public IHttpActionResult GetAccountNumberList(string Userid, string customerid)
        {
            // Returns accountnumberlist items. GetTribalAccountNumberList returns the same element
            // type from a different service method.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetAccountNumberList", "Get Account Number List", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<accountnumberlist> details = _heatmapService.GetAccountNumberList(Userid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetAccountNumberList", ex);
                throw;
            }
        }

        [HttpGet, Route("GetHeadComponentListForDashboard")]
        public IHttpActionResult GetHeadComponentListForDashboard(string customerid)
        {
            // Scoped only by customerid. Its catch block logs under the GetAccountNumberList
            // label, so errors appear under that name.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetHeadComponentListForDashboard", "Get Head Component List For Dashboard", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<headComponent> details = _heatmapService.GetHeadComponentListForDashboard( customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetAccountNumberList", ex);
                throw;
            }
        }

        [HttpGet, Route("GetAcUtilization")]
        public IHttpActionResult GetAcUtilization(string customerid, string accountnumber)
        {
            // Takes customerid first and accountnumber second, with no Userid. This differs from
            // the Userid-first order of the neighbouring actions.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetAcUtilization", "Get Account Utilization", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                utilizationstatus details = _heatmapService.GetAcUtilization(customerid, accountnumber);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetAcUtilization", ex);
                throw;
            }
        }

        [HttpGet, Route("GetHeadWiseAcUtilization")]
        public IHttpActionResult GetHeadWiseAcUtilization(string customerid, string accountnumber,string headComponent)
        {
            // Adds headComponent as a third string after accountnumber. The result is the same
            // single utilizationstatus shape that GetAcUtilization returns.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetHeadWiseAcUtilization", "Get HeadWise Account Utilization", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                utilizationstatus details = _heatmapService.GetHeadWiseAcUtilization(customerid, accountnumber, headComponent);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetHeadWiseAcUtilization", ex);
                throw;
            }
        }

        [HttpGet, Route("GetHeadWiseAcUtilizationDetails")]
        public IHttpActionResult GetHeadWiseAcUtilizationDetails(string customerid, string accountnumber, string headComponent)
        {
            // Takes the same three inputs as GetHeadWiseAcUtilization but returns a list of
            // accountwisedetails rows rather than one summary object.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetHeadWiseAcUtilizationDetails", "Get HeadWise Account Utilization Details", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<accountwisedetails> details = _heatmapService.GetHeadWiseAcUtilizationDetails(customerid, accountnumber, headComponent);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetHeadWiseAcUtilizationDetails", ex);
                throw;
            }
        }

        [HttpGet, Route("GetAccountwiseDetails")]
        public IHttpActionResult GetAccountwiseDetails(string Userid, string customerid)
        {
            // Returns accountwisedetails rows, the same element type as
            // GetHeadWiseAcUtilizationDetails, scoped by Userid and customerid.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetAccountwiseDetails", "Get Account wise Details", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<accountwisedetails> details = _heatmapService.GetAccountwiseDetails(Userid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetAccountwiseDetails", ex);
                throw;
            }
        }

        [HttpGet, Route("GetTransactionStackedData")]
        public IHttpActionResult GetTransactionStackedData(string type, string Userid, string customerid)
        {
            // Forwards type, Userid and customerid and returns transstackeddata items.
            // GetStackedTranCount returns the same element type.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetTransactionStackedData", "Get Transaction Stacked Data", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<transstackeddata> details = _heatmapService.GetTransactionStackedData(type, Userid,customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetTransactionStackedData", ex);
                throw;
            }
        }

        [HttpGet, Route("GetDistrictWiseDetailsDashBoard")]
        public IHttpActionResult GetDistrictWiseDetailsDashBoard(string Userid, string customerid)
        {
            // Has the same name stem as GetDistrictWiseDetails but takes Userid as well, calls a
            // different service method and returns districtwisedetails rather than Heatmap items.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetDistrictWiseDetailsDashBoard", "Get District Wise Details DashBoard", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<districtwisedetails> details = _heatmapService.GetDistrictWiseDetailsDashBoard(Userid,customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetDistrictWiseDetailsDashBoard", ex);
                throw;
            }
        }

        [HttpGet, Route("getAcWiseUtilizebyDuration")]
        public IHttpActionResult getAcWiseUtilizebyDuration(string type, string Userid, string customerid)
        {
            // The route and method name start with a lowercase g. Web API matches routes without
            // regard to case, so a request in either case reaches this action.
            try
            {
                CommanCls.informationLog("HeatmapController", "getAcWiseUtilizebyDuration", "get AcWiseUtilize by Duration", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<acutilize> details = _heatmapService.getAcWiseUtilizebyDuration(type,Userid,customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "getAcWiseUtilizebyDuration", ex);
                throw;
            }
        }

        [HttpGet, Route("GetTransactionDetailsdashboard")]
        public IHttpActionResult GetTransactionDetailsdashboard(string Userid, string customerid)
        {
            // Returns TransactionDetailsdashboard items for the user and customer.
            // GetTribalTopTransaction returns the same element type.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetTransactionDetailsdashboard", "Get Transaction Details dashboard", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<TransactionDetailsdashboard> details = _heatmapService.GetTransactionDetailsdashboard(Userid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetTransactionDetailsdashboard", ex);
                throw;
            }
        }

        [HttpGet, Route("GetAccountHierarchyDetails")]
        public IHttpActionResult GetAccountHierarchyDetails(string userId, string financialYear)
        {
            // This runs before the try block. If decryption or CheckSignedInUser fails, the
            // exception skips this action's informational and error logging and goes straight to
            // the pipeline. The check receives the value that DecryptStringAES returns.
            CommanCls.CheckSignedInUser(new DAL.clsEncr().DecryptStringAES(userId));
            try
            {
                CommanCls.informationLog("HeatmapController", "GetAccountHierarchyDetails", "Get Account Hierarchy Details", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                // The service receives userId in the form it arrived in the query. The decrypted
                // value is used only for the check above.
                List<treeNode> details = _heatmapService.GetAccountHierarchyDetails(userId, financialYear);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetAccountHierarchyDetails", ex);
                throw;
            }
        }
        [HttpGet, Route("GetAssociatedAcnoforDashboard")]
        public IHttpActionResult GetAssociatedAcnoforDashboard(string Userid, string customerid)
        {
            // Returns List<object>, so the service alone decides the element shape for the
            // associated accounts.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetAssociatedAcnoforDashboard", "Get Associated Acno for Dashboard", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List <object> details = _heatmapService.GetAssociatedAcnoforDashboard(Userid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetAssociatedAcnoforDashboard", ex);
                throw;
            }
        }

        [HttpGet, Route("GetTotalTribalTransactionStatusCount")]
        public IHttpActionResult GetTotalTribalTransactionStatusCount(string type, string Userid, string customerid)
        {
            // Takes the same three inputs and returns the same TotalTransactionStatusCount type as
            // GetTotalTransactionStatusCount, but it calls the tribal service method.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetTotalTribalTransactionStatusCount", "Get TotalTribal TransactionStatus Count", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<TotalTransactionStatusCount> details = _heatmapService.GetTotalTribalTransactionStatusCount(type, Userid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetTotalTribalTransactionStatusCount", ex);
                throw;
            }
        }

        [HttpGet, Route("GetMonthlyTribalAccountWiseTransaction")]
        public IHttpActionResult GetMonthlyTribalAccountWiseTransaction(string type, string Userid, string customerid, string AccountNumber)
        {
            // AccountNumber is the fourth value, after type, Userid and customerid. The result is
            // TribalTransStackedData items.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetMonthlyTribalAccountWiseTransaction", "Get Monthly Tribal AccountWise Transaction", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<TribalTransStackedData> details = _heatmapService.GetMonthlyTribalAccountWiseTransaction(type, Userid, customerid, AccountNumber);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetMonthlyTribalAccountWiseTransaction", ex);
                throw;
            }
        }

        [HttpGet, Route("GetDailyTribalAccountWiseTransaction")]
        public IHttpActionResult GetDailyTribalAccountWiseTransaction(string type, string Userid, string customerid, string AccountNumber)
        {
            // Has the same signature and element type as the monthly action above. Only the
            // service method differs.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetDailyTribalAccountWiseTransaction", "Get Daily Tribal Account Wise Transaction", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<TribalTransStackedData> details = _heatmapService.GetDailyTribalAccountWiseTransaction(type, Userid, customerid, AccountNumber);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetDailyTribalAccountWiseTransaction", ex);
                throw;
            }
        }

        [HttpGet, Route("GetTribalAccountNumberList")]
        public IHttpActionResult GetTribalAccountNumberList(string Userid, string customerid)
        {
            // Returns accountnumberlist items for the tribal set, through
            // GetTribalAccountNumberList.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetTribalAccountNumberList", "Get Tribal Account Number List", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<accountnumberlist> details = _heatmapService.GetTribalAccountNumberList(Userid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetTribalAccountNumberList", ex);
                throw;
            }
        }

        [HttpGet, Route("GetTribalAccountWiseBalance")]
        public IHttpActionResult GetTribalAccountWiseBalance(string Userid, string customerid)
        {
            // Reuses the TribalTransStackedData element type for balances, scoped by Userid and
            // customerid.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetTribalAccountWiseBalance", "Get Tribal Account Wise Balance", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<TribalTransStackedData> details = _heatmapService.GetTribalAccountWiseBalance(Userid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetTribalAccountWiseBalance", ex);
                throw;
            }
        }

        [HttpGet, Route("GetTribalTopTransaction")]
        public IHttpActionResult GetTribalTopTransaction(string Userid, string customerid)
        {
            // Returns TransactionDetailsdashboard items, the same shape as
            // GetTransactionDetailsdashboard, from the tribal service method.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetTribalTopTransaction", "Get Tribal Top Transaction", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<TransactionDetailsdashboard> details = _heatmapService.GetTribalTopTransaction(Userid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetTribalTopTransaction", ex);
                throw;
            }
        }

        [HttpGet, Route("GetStateUtilization")]
        public IHttpActionResult GetStateUtilization(string Userid, string customerid)
        {
            // The state-level actions reuse the district element types where they can. This one
            // returns districtutlization rows.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetStateUtilization", "Get State Utilization", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<districtutlization> details = _heatmapService.GetStateUtilization(Userid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetStateUtilization", ex);
                throw;
            }
        }
        [HttpGet, Route("GetStatewiseLimit")]
        public IHttpActionResult GetStatewiseLimit(string Userid, string customerid)
        {
            // Returns districtlimit rows, the same type as GetDistrictwiseLimit.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetStatewiseLimit", "Get State wise Limit", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<districtlimit> details = _heatmapService.GetStatewiseLimit(Userid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetStatewiseLimit", ex);
                throw;
            }
        }

        [HttpGet, Route("GetStatewiseBalance")]
        public IHttpActionResult GetStatewiseBalance(string Userid, string customerid)
        {
            // Unlike its district counterpart, this returns StateMap items. Its catch block logs
            // under the GetStateUtilization label.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetStatewiseBalance", "Get State wise Balance", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<StateMap> details = _heatmapService.GetStatewiseBalance(Userid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetStateUtilization", ex);
                throw;
            }
        }

        [HttpGet, Route("GetStateWiseTranCount")]
        public IHttpActionResult GetStateWiseTranCount(string statustype, string type, string Userid, string customerid)
        {
            // Mirrors GetDistrictwiseTransactionCount, with the same four string inputs in the
            // same order and the same districttransaction element type.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetStateWiseTranCount", "Get State Wise TranCount", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<districttransaction> details = _heatmapService.GetStateWiseTranCount(statustype, type, Userid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetStateWiseTranCount", ex);
                throw;
            }
        }

        [HttpGet, Route("GetStackedTranCount")]
        public IHttpActionResult GetStackedTranCount(string type, string Userid, string customerid)
        {
            // Returns transstackeddata items, the same type as GetTransactionStackedData.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetStackedTranCount", "Get Stacked Tran Count", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<transstackeddata> details = _heatmapService.GetStackedTranCount(type, Userid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetStackedTranCount", ex);
                throw;
            }
        }

        [HttpGet, Route("GetStatewiseDetails")]
        public IHttpActionResult GetStatewiseDetails(string Userid, string customerid)
        {
            // Returns districtwisedetails rows, the same type as GetDistrictWiseDetailsDashBoard.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetStatewiseDetails", "Get Statewise Details", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<districtwisedetails> details = _heatmapService.GetStatewiseDetails(Userid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetStatewiseDetails", ex);
                throw;
            }
        }

        //Dashboard For SchemeWise
        [HttpGet, Route("GetFundUtilizationStatus")]
        public IHttpActionResult GetFundUtilizationStatus(string Userid, string customerid, string Financialyear,
            string ProjectName, string ULBName)
        {
            // The scheme-wise dashboard actions take up to five filters: Userid, customerid,
            // Financialyear, ProjectName and ULBName. All of them are required, so Web API will
            // not select the action if one is missing.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetFundUtilizationStatus", "Get Fund Utilization Status", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<fundAllocationUtlization> details = _heatmapService.GetFundUtilizationStatus(Userid, customerid, Financialyear, ProjectName, ULBName);
                return Ok(details);
            }
            catch (Exception ex)
            {
                // This catch block and every catch after it in the class log under the
                // GetStateUtilization label. The error entry alone therefore does not show which
                // of these actions failed.
                CommanCls.logerrors("HeatmapController", "GetStateUtilization", ex);
                throw;
            }
        }

        [HttpGet, Route("GetHeadUtilization")]
        public IHttpActionResult GetHeadUtilization(string Userid, string customerid, string Financialyear, 
            string ProjectName, string ULBName)
        {
            // Returns List<object>, with the element shape chosen by the service. It takes the
            // same five filters as GetFundUtilizationStatus.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetHeadUtilization", "Get Head Utilization", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List <object> details = _heatmapService.GetHeadUtilization(Userid, customerid, Financialyear, ProjectName, ULBName);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetStateUtilization", ex);
                throw;
            }
        }

        [HttpGet, Route("GetInterestStatus")]
        public IHttpActionResult GetInterestStatus(string Userid, string customerid)
        {
            // Takes only Userid and customerid but returns the same fundAllocationUtlization type
            // as GetFundUtilizationStatus.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetInterestStatus", "Get Interest Status", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<fundAllocationUtlization> details = _heatmapService.GetInterestStatus(Userid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetStateUtilization", ex);
                throw;
            }
        }

        [HttpGet, Route("GetSubHeadWiseUtilization")]
        public IHttpActionResult GetSubHeadWiseUtilization(string Userid, string customerid, string Financialyear, 
            string ProjectName, string ULBName)
        {
            // Takes the five filters and returns List<object> from GetSubHeadWiseUtilization.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetSubHeadWiseUtilization", "Get SubHead Wise Utilization", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<object> details = _heatmapService.GetSubHeadWiseUtilization(Userid, customerid, Financialyear, ProjectName, ULBName);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetStateUtilization", ex);
                throw;
            }
        }

        [HttpGet, Route("GetVendorWiseUtilization")]
        public IHttpActionResult GetVendorWiseUtilization(string Userid, string customerid)
        {
            // Takes two inputs and returns List<object>. Vendor rows are serialized by their
            // runtime properties.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetVendorWiseUtilization", "Get Vendor Wise Utilization", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<object> details = _heatmapService.GetVendorWiseUtilization(Userid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetStateUtilization", ex);
                throw;
            }
        }

        [HttpGet, Route("GetBeneficiaryWiseUtilization")]
        public IHttpActionResult GetBeneficiaryWiseUtilization(string Userid, string customerid)
        {
            // Takes two inputs and returns List<object> from GetBeneficiaryWiseUtilization.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetBeneficiaryWiseUtilization", "Ge tBeneficiary Wise Utilization", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<object> details = _heatmapService.GetBeneficiaryWiseUtilization(Userid, customerid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetStateUtilization", ex);
                throw;
            }
        }

        [HttpGet, Route("GetTransactionStatus")]
        public IHttpActionResult GetTransactionStatus(string Userid, string customerid, string Financialyear, string ProjectName, string ULBName)
        {
            // This is the five-argument GetTransactionStatus overload. Web API selects it only
            // when all five query values are present; otherwise the parameterless overload above
            // handles the route.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetTransactionStatus", "Get Transaction Status", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<object> details = _heatmapService.GetTransactionStatus(Userid, customerid, Financialyear, ProjectName, ULBName);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetStateUtilization", ex);
                throw;
            }
        }

        [HttpGet, Route("GetULBStatus")]
        public IHttpActionResult GetULBStatus(string Userid, string customerid, string Financialyear, string ProjectName, string ULBName)
        {
            // Takes the five filters and returns typed ULBwiseUtilization rows rather than
            // List<object>.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetULBStatus", "Get ULB Status", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<ULBwiseUtilization> details = _heatmapService.GetULBStatus(Userid, customerid, Financialyear, ProjectName, ULBName);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetStateUtilization", ex);
                throw;
            }
        }

        [HttpGet, Route("GetULBWardWiseUtilization")]
        public IHttpActionResult GetULBWardWiseUtilization(string Userid, string customerid, string Financialyear, 
            string ProjectName, string ULBName)
        {
            // Takes the five filters and returns List<object> from GetULBWardWiseUtilization.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetULBWardWiseUtilization", "Get ULB Ward Wise Utilization", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<object> details = _heatmapService.GetULBWardWiseUtilization(Userid, customerid, Financialyear, ProjectName, ULBName);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetStateUtilization", ex);
                throw;
            }
        }

        [HttpGet, Route("GetWorkOrderUtilization")]
        public IHttpActionResult GetWorkOrderUtilization(string Userid, string customerid, string Financialyear, string ProjectName, string ULBName)
        {
            try
            {
                // The message text matches GetULBWardWiseUtilization's, so log entries from the
                // two actions differ only in the method label.
                CommanCls.informationLog("HeatmapController", "GetWorkOrderUtilization", "Get ULB Ward Wise Utilization", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<object> details = _heatmapService.GetWorkOrderUtilization(Userid, customerid, Financialyear, ProjectName, ULBName);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetStateUtilization", ex);
                throw;
            }
        }
        [HttpGet, Route("GetULBS")]
        public IHttpActionResult GetULBS(string Userid)
        {
            // Takes only Userid. The list of objects returned by the service is passed through as
            // it is.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetULBS", "Get ULBS", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<object> details = _heatmapService.GetULBS(Userid);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetStateUtilization", ex);
                throw;
            }
        }
        [HttpGet, Route("GetULBAddress")]
        public IHttpActionResult GetULBAddress(string Userid, string ULBIds = null)
        {
            // ULBIds defaults to null, so unlike every other parameter in this class it can be
            // left out of the query. When it is left out, the service receives null.
            try
            {
                CommanCls.informationLog("HeatmapController", "GetULBAddress", "Get ULB Address", "Step 1");
                _heatmapService = new HeatmapOrclBAL();
                List<object> details = _heatmapService.GetULBAddress(Userid, ULBIds);
                return Ok(details);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapController", "GetStateUtilization", ex);
                throw;
            }
        }
    }
}
