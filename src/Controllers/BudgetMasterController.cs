/*
 * Serves the budget master HTTP endpoints under one route prefix, and each request needs an
 * authenticated caller. Every action creates a new BudgetMasterOrclBAL, passes its query or body
 * arguments straight to the method of the same purpose, and returns what comes back. Most actions
 * write a "Step 1" information log first. On failure most log through CommanCls.logerrors and
 * rethrow, so the framework builds the error response instead of an Ok result. No state is kept
 * between requests, and ApproveOrReject is the one action that checks the signed-in user itself
 * before calling the business layer.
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
    /// The prefix joins each action's Route value, so GetBudgetData is reached at
    /// api/BudgetMasterApi/GetBudgetData. Authorize on the class covers every action, and
    /// unauthenticated calls are refused before any action body runs.
    /// </summary>
    [RoutePrefix("api/BudgetMasterApi")]
    [Authorize]
    public class BudgetMasterController : ApiController
    {
        /// <summary>
        /// Holds only the business object created by the running action. Every action assigns a new
        /// instance before using it, so nothing set in one call is read by another.
        /// </summary>
        BudgetMasterOrclBAL budgetMasterOrclBAL;
        OracleCommand orclcmd;

        [HttpGet]
        [Route("GetBudgetData")]
        public IHttpActionResult GetBudgetData(string Id, string PageNo, string PageSize, string Finacialyear, string AllocatedAmt,
            string Tax, string AfterDeduction, string CreatedBy, DateTime? CreatedDate, string RequestType, string Status, string SortOrder, string uid)
        {
            // The empty list is only a starting value. It is replaced by whatever GetBudgetData
            // returns, and it is never sent on failure because the exception is rethrown.
            List<BudgetMaster> lstBudget = new List<BudgetMaster>();
            try
            {
                CommanCls.informationLog("BudgetMasterController", "GetBudgetData", "Retrieves a list of Budget List Details", "Step 1");
                budgetMasterOrclBAL = new BudgetMasterOrclBAL();
                lstBudget = budgetMasterOrclBAL.GetBudgetData(Id, PageNo, PageSize, Finacialyear, AllocatedAmt, Tax, AfterDeduction, CreatedBy, CreatedDate, RequestType, Status,SortOrder, uid);
             
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BudgetMasterController", "GetBudgetData", ex);
                // Rethrowing after logging stops the closing log and Ok from running for a failed
                // call.
                throw ex;
            }
            CommanCls.informationLog("BudgetMasterController", "GetBudgetData", "Return Budget List Details ", "Step 5 End");
            return Ok(lstBudget);
        }

        [HttpGet]
        [Route("GetULBAccounts")]
        public IHttpActionResult GetULBAccounts(string BudgetId)
        {
            // The result is fully replaced by the business layer's list for the given BudgetId.
            List<ULBAccountLimit> lstULB = new List<ULBAccountLimit>();
            try
            {
                CommanCls.informationLog("BudgetMasterController", "GetULBAccounts", "Retrieves a list of ULB Accounts", "Step 1");
                budgetMasterOrclBAL = new BudgetMasterOrclBAL();
                lstULB= budgetMasterOrclBAL.GetULBAccounts(BudgetId);

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BudgetMasterController", "GetBudgetData", ex);
                throw ex;
            }
            CommanCls.informationLog("BudgetMasterController", "GetULBAccounts", "Return a list of ULB Accounts List", "Step 5 End");
            return Ok(lstULB);
        }

        [HttpGet]
        [Route("GetBudgetDataById")]
        public IHttpActionResult GetBudgetDataById(string Id)
        {
            // The fresh BudgetMaster is overwritten by the lookup result, so the response is
            // exactly what GetBudgetDataById returns for this Id.
            BudgetMaster model = new BudgetMaster();
            try
            {
                CommanCls.informationLog("BudgetMasterController", "GetBudgetDataById", "Retrieve specific budget record based on ID", "Step 1");
                budgetMasterOrclBAL = new BudgetMasterOrclBAL();
                model = budgetMasterOrclBAL.GetBudgetDataById(Id);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BudgetMasterController", "GetBudgetDataById", ex);
                throw ex;
            }
            CommanCls.informationLog("BudgetMasterController", "GetBudgetDataById", "Return the budget data based on Id", "Step 5 End");
            return Ok(model);
        }

        [HttpGet]
        [Route("GetEditedBudgetInfoBy")]
        public IHttpActionResult GetEditedBudgetInfoBy(string Id)
        {
            // The result is returned from inside the try, so this action writes no closing "Step 5
            // End" log.
            try
            {
                CommanCls.informationLog("BudgetMasterController", "GetEditedBudgetInfoBy", "Get Edited Budget Info By", "Step 1");
                budgetMasterOrclBAL = new BudgetMasterOrclBAL();
                return Ok(budgetMasterOrclBAL.GetEditedBudgetInfoBy(Id));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BranchMasterApiController", "GetEditedBranchInfoByAccountId", ex);
                // A bare throw rethrows the caught exception and keeps its original stack trace.
                throw;
            }
        }



        /// <summary>
        /// The URL comes from the Route attribute, SaveBudgetMasterDetails, not from the C# method
        /// name. The BudgetMaster parameter is bound from the POST body.
        /// </summary>
        [HttpPost]
        [Route("SaveBudgetMasterDetails")]
        public IHttpActionResult SaveBranchMasterDetails(BudgetMaster BudgetModel)
        {
            try
            {
                CommanCls.informationLog("BudgetMasterController", "SaveBranchMasterDetails", "Save Branch Master Details", "Step 1");
                budgetMasterOrclBAL = new BudgetMasterOrclBAL();
                // The incoming model is replaced by the one the business layer returns, so the
                // response echoes the saved state rather than the request as sent.
                BudgetModel = budgetMasterOrclBAL.SaveBudgetMasterDetails(BudgetModel);
               
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BudgetMasterController", "SaveBudgetMasterDetails", ex);
                throw ex;
            }
            CommanCls.informationLog("BudgetMasterController", "SaveBudgetMasterDetails", "Fetch and save budget master details", "Step 6 End");
            return Ok(BudgetModel);
        }

        /// <summary>
        /// Follows the same save-and-echo flow as the budget master save, using a
        /// SanctionBudgetAmount taken from the request body.
        /// </summary>
        [HttpPost]
        [Route("SaveBudgetSanctionAmount")]
        public IHttpActionResult SaveBudgetSanctionAmount(SanctionBudgetAmount model)
        {
            try
            {
                CommanCls.informationLog("BudgetMasterController", "SaveBudgetSanctionAmount", "Save Budget Sanction Amount", "Step 1");
                budgetMasterOrclBAL = new BudgetMasterOrclBAL();
                model = budgetMasterOrclBAL.SaveBudgetSanctionAmount(model);

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BudgetMasterController", "SaveBudgetMasterDetails", ex);
                throw ex;
            }
            CommanCls.informationLog("BudgetMasterController", "SaveBudgetSanctionAmount", "Fetch and save sanction amount", "Step 6 End");
            return Ok(model);
        }

        /// <summary>
        /// Takes the same SanctionBudgetAmount type as the sanction save. The two differ only in
        /// which business method receives it.
        /// </summary>
        [HttpPost]
        [Route("SaveBudgetEstimateAmount")]
        public IHttpActionResult SaveBudgetEstimateAmount(SanctionBudgetAmount model)
        {
            try
            {
                CommanCls.informationLog("BudgetMasterController", "SaveBudgetEstimateAmount", "Save Budget Estimate Amount", "Step 1");
                budgetMasterOrclBAL = new BudgetMasterOrclBAL();
                model = budgetMasterOrclBAL.SaveBudgetEstimateAmount(model);

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BudgetMasterController", "SaveBudgetMasterDetails", ex);
                throw ex;
            }
            CommanCls.informationLog("BudgetMasterController", "SaveBudgetEstimateAmount", "Save the estimated budget amount", "Step 5 End");
            return Ok(model);
        }

        /// <summary>
        /// Deletion is exposed as a GET. The caller's user id and a review status travel with the
        /// record Id in the query string.
        /// </summary>
        [HttpGet]
        [Route("DeleteBudgetDataById")]
        public IHttpActionResult DeletebudgetDataById(string Id, string LoggedinUserId, string ReviewStatus)
        {
            string result = string.Empty;
            try
            {
                CommanCls.informationLog("BudgetMasterController", "DeletebudgetDataById", "Delete budget Data By Id", "Step 1");
                budgetMasterOrclBAL = new BudgetMasterOrclBAL();
                // The string from the business layer is returned wrapped in Ok without inspection.
                result = budgetMasterOrclBAL.DeletebudgetDataById(Id, LoggedinUserId, ReviewStatus);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BudgetMasterController", "DeletebudgetDataById", ex);
                throw ex;
            }
            CommanCls.informationLog("BudgetMasterController", "DeletebudgetDataById", "Fetch and delete budget data by ID", "Step 5 End");
            return Ok(result);
        }

        [HttpGet]
        [Route("CanCreateBudget")]
        public IHttpActionResult CanCreateBudget()
        {
            int _result = 0;
            try
            {
                budgetMasterOrclBAL = new BudgetMasterOrclBAL();
                _result = budgetMasterOrclBAL.CanCreateBudget();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return Ok(_result);
        }

        [HttpGet]
        [Route("GetSanctionedBudget")]
        public object GETSANCTIONEDBUDGET(string Id)
        {
            try
            {
                CommanCls.informationLog("BudgetMasterController", "GETSANCTIONEDBUDGET", "Retrieve sanctioned budget", "Step 1");
                budgetMasterOrclBAL = new BudgetMasterOrclBAL();
                return budgetMasterOrclBAL.GETSANCTIONEDBUDGET(Id);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BudgetMasterController", "DeletebudgetDataById", ex);
                throw ex;
            }

        }

        [HttpGet]
        [Route("GetSanctionedBudgetById")]
        public object GetSanctionedBudgetById(string Id)
        {
            try
            {
                CommanCls.informationLog("BudgetMasterController", "GetSanctionedBudgetById", "Get Sanctioned Budget By Id", "Step 1");
                budgetMasterOrclBAL = new BudgetMasterOrclBAL();
                return budgetMasterOrclBAL.GetSanctionedBudgetById(Id);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BudgetMasterController", "DeletebudgetDataById", ex);
                throw ex;
            }

        }

        [HttpGet]
        [Route("GetSanctionedBudgetByBudgetId")]
        public object GetSanctionedBudgetByBudgetId(string Id)
        {
            try
            {
                CommanCls.informationLog("BudgetMasterController", "GetSanctionedBudgetByBudgetId", "Get Sanctioned Budget By Budget Id", "Step 1");
                budgetMasterOrclBAL = new BudgetMasterOrclBAL();
                return budgetMasterOrclBAL.GetSanctionedBudgetByBudgetId(Id);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BudgetMasterController", "DeletebudgetDataById", ex);
                throw ex;
            }

        }
        [HttpGet]
        [Route("ApproveOrReject")]
        public object ApproveOrReject(string Id, string status, string uid)
        {
            // Runs before the try. It decrypts uid with the AES helper and checks the signed-in
            // user, so a failure here skips this action's error log and the business call
            // entirely.
            CommanCls.CheckSignedInUser(new DAL.clsEncr().DecryptStringAES(uid));
            try
            {
                CommanCls.informationLog("BudgetMasterController", "ApproveOrReject", "Approval or Rejection process for the budget request", "Step 1");
                budgetMasterOrclBAL = new BudgetMasterOrclBAL();
                // The business layer receives uid still encrypted, not the decrypted value used in
                // the check above.
                return budgetMasterOrclBAL.ApproveOrReject(Id, status, uid);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BudgetMasterController", "DeletebudgetDataById", ex);
                throw ex;
            }
        }

        [HttpGet]
        [Route("AdminPercentage")]
        public IHttpActionResult AdminPercentage(string id)
        {
            try
            {
                CommanCls.informationLog("BudgetMasterController", "AdminPercentage", "Starts admin percentage calculation process.", "Step 1");
                budgetMasterOrclBAL = new BudgetMasterOrclBAL();
                return Ok(budgetMasterOrclBAL.AdminPercentage(id));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ULBFundManagementApiController", "ULBFundAuthorize", ex);
                throw ex;
            }
        }

        [HttpGet]
        [Route("GETSanctionedAmt")]
        public IHttpActionResult GETSanctionedAmt(string Id)
        {
            // Starts empty and is replaced by the business layer's list. The list is returned
            // without a closing log.
            List<BudgetMaster> lstBudget = new List<BudgetMaster>();
            try
            {
                CommanCls.informationLog("BudgetMasterController", "GETSanctionedAmt", "Retrieve sanctioned amount", "Step 1");
                budgetMasterOrclBAL = new BudgetMasterOrclBAL();
                lstBudget = budgetMasterOrclBAL.GETSanctionedAmt(Id);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BudgetMasterController", "GetBudgetData", ex);
                throw ex;
            }
            return Ok(lstBudget);
        }
        [HttpGet]
        [Route("CheckBudgetValidation")]
        public IHttpActionResult CheckBudgetValidation()
        {
            int _result = 0;
            try
            {
                budgetMasterOrclBAL = new BudgetMasterOrclBAL();
                _result = budgetMasterOrclBAL.CheckBudgetValidation();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return Ok(_result);
        }

        [HttpGet]
        [Route("GetULBFundAllocation")]
        public object GetULBFundAllocation(string Id)
        {
            try
            {
                CommanCls.informationLog("BudgetMasterController", "GetULBFundAllocation", "Get ULB Fund Allocation", "Step 1");
                budgetMasterOrclBAL = new BudgetMasterOrclBAL();
                var _result = budgetMasterOrclBAL.GetULBFundAllocation(Id);
                // The closing log is inside the try, after the business call, so it is written
                // only when GetULBFundAllocation succeeds.
                CommanCls.informationLog("BudgetMasterController", "GetULBFundAllocation", " Fetch ULB Fund Allocation", "Step 5 End");
                // Returned as a raw object, like the other sanctioned-budget lookups, rather than
                // through Ok.
                return _result;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BudgetMasterController", "GetBudgetData", ex);
                throw ex;
            }
        }
    }
}
