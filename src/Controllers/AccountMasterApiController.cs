/*
 * Exposes the account master and account link HTTP endpoints under api/AccountMasterApi. Most
 * actions are thin wrappers: they write an information log, create a fresh business-layer object,
 * and return its result through Ok. Many of them first AES-decrypt query values with clsEncr.
 * ApproveReject records workflow decisions and, once a record reaches the Approved stage, triggers
 * fund transfers or sweeps. Bulk upload runs through UploadAccount or UploadAccountFromService,
 * which call a GetXmlPath overload to validate rows, build XML and count accepted rows in
 * rowCount; the import procedure runs only when every row passed.
 */
using LMSBankApi.Services;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization.Json;
using System.Web.Http;
using LMSBankApi.Models;
using System.Text;
using System.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.IO;
using System.Web;
using ExcelDataReader;
using Renci.SshNet.Common;
using LMSBankApi.OracleServices;
using Oracle.ManagedDataAccess.Client;
using LMSBankApi.DAL;
using System.Configuration;

namespace LMSBankApi.Controllers

{
    /// <summary>
    /// Every action requires an authenticated caller through Authorize. Each route is the prefix
    /// plus the action's own Route attribute. Each action assigns a new business-layer object to
    /// the field it uses right before calling it, so results never depend on an object left over
    /// from an earlier action.
    /// </summary>
    [RoutePrefix("api/AccountMasterApi")]
    [Authorize]
    public class AccountMasterApiController : ApiController
    {
        OracleCommand cmd;
        /// <summary>
        /// AccountService instance used by the by-id, account properties, type master and account
        /// type lookups; the action that needs it assigns it immediately before use.
        /// </summary>
        private AccountService _accountService;
        private AccountLinkService _accountLinkObj;
        /// <summary>
        /// Number of rows that GetXmlPath appended to the upload XML. It starts at zero on a new
        /// controller instance and is compared with the count of uploaded rows, so the import runs
        /// only when every row was accepted. A second GetXmlPath call on the same instance would
        /// keep adding to it.
        /// </summary>
        private int rowCount;
        private readonly string _AccLogFilePath;
        private static string Date;
        private static string seqfortheday;
        private static string filefortheday;
        string items = "";
        /// <summary>
        /// Business object for account master lists, edits, deletes, verification and code lists;
        /// each action replaces it with a new instance before calling it.
        /// </summary>
        private AccountMasterOrclBAL _AccountOrclBalObj;
        /// <summary>
        /// Business object for account link structures, properties, sweeps and workflow updates;
        /// each action replaces it with a new instance before calling it.
        /// </summary>
        private AccountLinkOrclBAL _accountlinkOrclBalObj;
        string IsMobileValid = string.Empty;
        string IsEmailValid = string.Empty;
        /// <summary>
        /// Shared clsEncr instance for actions that do not create their own. It decrypts AES query
        /// values and, in ApproveReject, re-encrypts the fund disbursement key with
        /// EncryptStringAES.
        /// </summary>
        clsEncr decrypt = new clsEncr();
        [System.Web.Http.HttpGet]
        [Route("GetAcccountList")]
        public IHttpActionResult GetAcccountList(string UserId, string EditeAccountId, string PageNo, string PageSize, string AccountName, string AccountNumber, string AccounType, string Branchname, string CreatedBy, DateTime? CreatedDate, string corpCode, string requestType, string Status, string SortOrder)
        {
            // Passes every filter, paging and sort value unchanged to
            // AccountMasterOrclBAL.GetAccountList. CreatedDate is nullable, so a request without a
            // date filter binds it as null. Any exception is logged with this controller and
            // action name and rethrown by the bare throw, which keeps its original stack trace.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(GetAcccountList), "Retrieves a list of account records", "Step 1");
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                return Ok(_AccountOrclBalObj.GetAccountList(UserId, EditeAccountId, PageNo, PageSize, AccountName, AccountNumber, AccounType, Branchname, CreatedBy, CreatedDate, corpCode, requestType, Status, SortOrder));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetAcccountList), ex);
                throw;
            }
        }

        [System.Web.Http.HttpGet]
        [Route("GetIndentAccountList")]
        public IHttpActionResult GetIndentAccountList(string IndentId)
        {
            // Looks up the accounts tied to one indent id. The closing "Step 5 End" log is written
            // only when the lookup returned without throwing.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(GetIndentAccountList), "Retrieves a list of indent-related account records", "Step 1");
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                var result = _AccountOrclBalObj.GetIndentAccountList(IndentId);
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(GetIndentAccountList), "Retrieve indent account list", "Step 5 End");
                return Ok(result);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetIndentAccountList), ex);
                throw;
            }
        }

        [System.Web.Http.HttpGet]
        [Route("GetAcccountListById")]
        public IHttpActionResult GetAcccountListById(int id)
        {
            // Uses AccountService rather than AccountMasterOrclBAL to fetch one account by its
            // integer id, and returns that result unchanged.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(GetAcccountListById), " Fetches details of a single account ", "Step 1");
                _accountService = new AccountService();
                return Ok(_accountService.GetAcccountListById(id));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetAcccountListById), ex);
                throw;
            }
        }

        [Route("GetEditedAccountInfoByAccountId")]
        [System.Web.Http.HttpGet]
        public IHttpActionResult GetEditedAccountInfoByAccountId(string accountId)
        {
            // Returns the edited copy of an account's details. Unlike several actions below,
            // accountId is passed through as received, without decryption.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(GetEditedAccountInfoByAccountId), "Retrieves the edited details of a specific account", "Step 1");
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                return Ok(_AccountOrclBalObj.GetEditedAccountInfoByAccountId(accountId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetEditedAccountInfoByAccountId), ex);
                throw;
            }
        }

        [System.Web.Http.HttpPost]
        [Route("AddEditAccount")]
        public IHttpActionResult AddEditAccount(Account account)
        {
            // Hands the posted Account body to AccountMasterOrclBAL.AddEditAccount and returns its
            // result unchanged; this action adds only logging around the call.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(AddEditAccount), " Adds a new account or updates existing account details", "Step 1");
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                return Ok(_AccountOrclBalObj.AddEditAccount(account));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(AddEditAccount), ex);
                throw;
            }
        }

        [System.Web.Http.HttpGet]
        [Route("VerifyAccountToBranch")]
        public IHttpActionResult VerifyAccountToBranch(string AccountNumber, string BranchId)
        {
            // Both query values arrive AES-encrypted and are decrypted with a local clsEncr. The
            // plain account number and branch id are then passed to VerifyAccountToBranch, and its
            // result is returned as produced.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(VerifyAccountToBranch), "Verify Account Branch Details", "Step 1");
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                clsEncr decrypt = new clsEncr();
                string acNo = decrypt.DecryptStringAES(AccountNumber);
                string branch = decrypt.DecryptStringAES(BranchId);
                return Ok(_AccountOrclBalObj.VerifyAccountToBranch(acNo, branch));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(VerifyAccountToBranch), ex);
                throw;
            }
        }

        [Route("DeleteAccountListById")]
        [System.Web.Http.HttpGet]
        public IHttpActionResult DeleteAccountListById(string id, string status,string userId)
        {
            // Single-record delete or status change. id, status and userId go to the business
            // layer unchanged, and the result of DeleteAccountListById is returned.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(DeleteAccountListById), "Delete Single Account Details", "Step 1");
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                return Ok(_AccountOrclBalObj.DeleteAccountListById(id, status, userId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(DeleteAccountListById), ex);
                throw;
            }
        }

        
        [Route("DeleteBulAccountListById")]
        [System.Web.Http.HttpGet]
        public IHttpActionResult DeleteBulAccountListById(string id, string status,string userId)
        {
            // Bulk counterpart of DeleteAccountListById. All ids travel in the single id string,
            // and that string is passed through unparsed, so its format is whatever
            // DeleteBulAccountListById expects.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(DeleteBulAccountListById), "Delete Bulk Account Details", "Step 1");
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                return Ok(_AccountOrclBalObj.DeleteBulAccountListById(id, status, userId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(DeleteBulAccountListById), ex);
                throw;
            }
        }

        [System.Web.Http.HttpPost]
        [Route("AccountLink")]
        public IHttpActionResult AccountLink(AccoutnLinkClass postData)
        {
            // Saves the posted account link structure through
            // AccountLinkOrclBAL.AddAccountLinkMaster and returns that call's result.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(AccountLink), "Add Account Link", "Step 1");
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                _accountlinkOrclBalObj = new AccountLinkOrclBAL();
                return Ok(_accountlinkOrclBalObj.AddAccountLinkMaster(postData));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(AccountLink), ex);
                throw;
            }
        }

        [System.Web.Http.HttpPost]
        [Route("AccountLinkForConfirmStructure")]
        public IHttpActionResult AccountLinkForConfirmStructure(AccoutnLinkClass postData)
        {
            // Takes the same AccoutnLinkClass body as AccountLink but routes it to
            // AddAccountLinkMasterForConfirmStructure, the confirmation variant of the save.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(AccountLinkForConfirmStructure), "Account Link for Confirmation", "Step 1");
                _accountlinkOrclBalObj = new AccountLinkOrclBAL();
                return Ok(_accountlinkOrclBalObj.AddAccountLinkMasterForConfirmStructure(postData));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(AccountLinkForConfirmStructure), ex);
                throw;
            }
        }

        [System.Web.Http.HttpGet]
        [Route("GetAcccountMasterLink")]
        public IHttpActionResult GetAcccountMasterLink(string AcLinkId, string LoginUserId,string WorkflowModuleName)
        {
            // Each query value is AES-decrypted first. The link id and the user id must then parse
            // as Int32: a decrypted "12" works, while non-numeric text makes Convert.ToInt32 throw
            // FormatException, which is logged and rethrown. The decrypted module name is passed
            // on as text.
            try
            {
                int a = Convert.ToInt32(decrypt.DecryptStringAES(AcLinkId));
                int b = Convert.ToInt32(decrypt.DecryptStringAES(LoginUserId));
                string c = decrypt.DecryptStringAES(WorkflowModuleName);
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(GetAcccountMasterLink), "Retrieves linked account details from the Account Master.", "Step 1");
                _accountlinkOrclBalObj = new AccountLinkOrclBAL();
                return Ok(_accountlinkOrclBalObj.GetAcccountMasterLink(a, b,c));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetAcccountMasterLink), ex);
                throw;
            }
        }

        
        [System.Web.Http.HttpGet]
        [Route("GetAcccountMasterLinkEdited")]
        public IHttpActionResult GetAcccountMasterLinkEdited(string AcLinkId, string LoginUserId,string WorkflowModuleName)
        {
            // Uses the same decryption and integer parsing as GetAcccountMasterLink, but reads the
            // edited version of the link structure from the business layer.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(GetAcccountMasterLinkEdited), "Retrieves and decrypts edited linked account details", "Step 1");
                int a = Convert.ToInt32(decrypt.DecryptStringAES(AcLinkId));
                int b = Convert.ToInt32(decrypt.DecryptStringAES(LoginUserId));
                string c = decrypt.DecryptStringAES(WorkflowModuleName);
                _accountlinkOrclBalObj = new AccountLinkOrclBAL();
                return Ok(_accountlinkOrclBalObj.GetAcccountMasterLinkEdited(a, b, c));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetAcccountMasterLink), ex);
                throw;
            }
        }


        [System.Web.Http.HttpPost]
        [Route("AddAccountProperties")]
        public IHttpActionResult AddAccountProperties(AccountProperties accountProperties)
        {
            // Stores the posted AccountProperties through AccountLinkOrclBAL. No information log
            // is written here; only failures are logged.
            try
            {
                _accountlinkOrclBalObj = new AccountLinkOrclBAL();
                return Ok(_accountlinkOrclBalObj.AddAccountProperties(accountProperties));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(AddAccountProperties), ex);
                throw;
            }
        }

        [System.Web.Http.HttpGet]
        [Route("GetAcccountProperties")]
        public IHttpActionResult GetAcccountProperties(int id)
        {
            // The empty AccountProperties created first is replaced by the service result, so the
            // response is exactly what GetAccountProperties returns for the id.
            try
            {
                _accountService = new AccountService();
                AccountProperties accountProperties = new AccountProperties();
                accountProperties = _accountService.GetAccountProperties(id);
                return Ok(accountProperties);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetAcccountProperties), ex);
                throw;
            }
        }
        [System.Web.Http.HttpGet]
        [Route("GetTypeMaster")]
        public IHttpActionResult GetTypeMaster()
        {
            // Returns the type master list from AccountService. The list created on the next lines
            // is overwritten by the service result, and the end log is written only on success.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(GetTypeMaster), "Fetches master data related to account types or classifications.", "Step 1");
                _accountService = new AccountService();
                List<TypeMaster> accountType = new List<TypeMaster>();
                accountType = _accountService.GetTypeMaster();
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(GetTypeMaster), "Retrieve type master data", "Step 5 End");
                return Ok(accountType);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetTypeMaster), ex);
                throw;
            }
        }

        [System.Web.Http.HttpGet]
        [Route("SweepOnAccounts")]
        public IHttpActionResult SweepOnAccounts(string AclinkId, string UserId)
        {
            // Runs a sweep for one decrypted account link id. The three empty strings and false
            // fill the remaining SweepOnAccounts arguments. ApproveReject calls the same method
            // with link id "0" and a comma-separated id list instead.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(SweepOnAccounts), "Fetches and decrypts sweep account details for processing or display.", "Step 1");
                AclinkId = decrypt.DecryptStringAES(AclinkId);
                UserId = decrypt.DecryptStringAES(UserId);
                _accountlinkOrclBalObj = new AccountLinkOrclBAL();
                return Ok(_accountlinkOrclBalObj.SweepOnAccounts(AclinkId, UserId, "", "", "", false));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(SweepOnAccounts), ex);
                throw;
            }
        }


        [System.Web.Http.HttpGet]
        [Route("ReverseSweepOnAccounts")]
        public IHttpActionResult ReverseSweepOnAccounts(string AcLinkId, string UserId)
        {
            // Reverse-sweep counterpart of SweepOnAccounts. It applies the same decryption to both
            // ids and passes the same empty trailing arguments.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(ReverseSweepOnAccounts), "Retrieves details of accounts configured for reverse sweep operations.", "Step 1");
                AcLinkId = decrypt.DecryptStringAES(AcLinkId);
                UserId = decrypt.DecryptStringAES(UserId);
                _accountlinkOrclBalObj = new AccountLinkOrclBAL();
                return Ok(_accountlinkOrclBalObj.ReverseSweepOnAccounts(AcLinkId, UserId, "", "", "", false));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(ReverseSweepOnAccounts), ex);
                throw;
            }
        }

        [Route("GetCustomerName")]
        [System.Web.Http.HttpGet]
        public IHttpActionResult GetCustomerName()
        {
            // The list starts empty and is returned after the try block. Because the catch
            // rethrows, an empty list is never sent for a failed lookup. The literal "customer" is
            // passed as the lookup key.
            List<CustomerModel> customerList = new List<CustomerModel>();
            try
            {
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                customerList = _AccountOrclBalObj.GetCustomer("customer");
            }
            catch (Exception ex)
            {
              
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetCustomerName), ex);
                throw;
            }
          
            return Ok(customerList);
        }

        [Route("GetHoldingAccount")]
        [System.Web.Http.HttpGet]
        public IHttpActionResult GetHoldingAccount(string AccountType)
        {
            // AccountType is passed unencrypted to GetHoldingAccount. The closing log after the
            // try block runs only when the lookup succeeded, because failures leave through the
            // rethrow.
            List<accountnumberlist> accountNumberList = new List<accountnumberlist>();
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(GetHoldingAccount), "Fetches a list of holding accounts from the system.", "Step 1");
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                accountNumberList = _AccountOrclBalObj.GetHoldingAccount(AccountType);
            }
            catch (Exception ex)
            {

                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetCustomerName), ex);
                throw;
            }
            CommanCls.informationLog(nameof(AccountMasterApiController), nameof(GetHoldingAccount), "Fetch holding account details", "Step 5 End");
            return Ok(accountNumberList);
        }

        [Route("GetBranchName")]
        [System.Web.Http.HttpGet]
        public IHttpActionResult GetBranchName()
        {
            // Follows the same pattern as GetCustomerName, with the literal "branch" as the lookup
            // key.
            List<BranchModel> customerList = new List<BranchModel>();
            try
            {
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                customerList = _AccountOrclBalObj.GetBranch("branch");
            }
            catch (Exception ex)
            {

                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetBranchName), ex);
                throw;
            }
            return Ok(customerList);
        }
        [Route("GetBranchNamewithZALTAVIA")]
        [System.Web.Http.HttpGet]
        public IHttpActionResult GetBranchNamewithZALTAVIA(string uid)
        {
            // Fetches the branch list for a given uid through GetBranchNamewithBDBL with the
            // "branch" key; uid is passed through as received.
            List<BranchModel> customerList = new List<BranchModel>();
            try
            {
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                customerList = _AccountOrclBalObj.GetBranchNamewithBDBL("branch", uid);
            }
            catch (Exception ex)
            {

                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetBranchNamewithZALTAVIA), ex);
                throw;
            }
            return Ok(customerList);
        }


        [Route("ValidateIFSCCode")]
        [System.Web.Http.HttpGet]
        public IHttpActionResult ValidateIFSCCode(string uid, string Ifsc)
        {
            // Delegates IFSC validation to VerifyIFSCCode with the caller's uid and code, and
            // returns the verification object as produced.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(ValidateIFSCCode), "Validates the structure and correctness of the provided IFSC code.", "Step 1");
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                var verifyResult = _AccountOrclBalObj.VerifyIFSCCode(uid, Ifsc);
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(ValidateIFSCCode), "Validate bank IFSC code", "Step 5 End");
                return Ok(verifyResult);
            }
            catch (Exception ex)
            {

                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetBranchNamewithZALTAVIA), ex);
                throw;
            }
           
        }

        [Route("GetAccountLinkingMaster")]
        [System.Web.Http.HttpGet]
        public IHttpActionResult GetAccountLinkingMaster(string UserId, string moduleName)
        {
            // Returns the account linking master data for a user id and module name, both passed
            // through without decryption.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(GetAccountLinkingMaster), "Retrieves master data related to account linking configurations", "Step 1");
                _accountlinkOrclBalObj = new AccountLinkOrclBAL();
                return Ok(_accountlinkOrclBalObj.GetAccountLinkingMaster(UserId, moduleName));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetAccountLinkingMaster), ex);
                throw;
            }
        }

        [System.Web.Http.HttpGet]
        [Route("GetAcccountListForAccLinkMaster")]
        public IHttpActionResult GetAcccountListForAccLinkMaster(string UserId, string CustomerId)
        {
            // Returns the accounts that can be offered when building an account link for a
            // customer; UserId and CustomerId are passed through unchanged.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(GetAcccountListForAccLinkMaster), "Fetches a list of accounts to be used", "Step 1");
                _accountlinkOrclBalObj = new AccountLinkOrclBAL();
                return Ok(_accountlinkOrclBalObj.GetAcccountListForAccLinkMaster(UserId, CustomerId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetAcccountListForAccLinkMaster), ex);
                throw;
            }
        }

        [System.Web.Http.HttpPost]
        [Route("ApproveReject")]
        public IHttpActionResult ApproveReject(List<approveRejectWorkflow> lstAppRejWorkFlow)
        {
            // Records the approve or reject action for every posted item, then reacts per module.
            // User, status, module, source module and, in the bulk branch, trigger point are read
            // from the first item only, so later items' values for these are ignored. An empty
            // list throws on index 0. The workflow table returned by getApproveRejectWorkflow in
            // "appRej" mode is also the response body.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(ApproveReject), "Handles approval or rejection actions in the account workflow.", "Step 1");
                string userId = lstAppRejWorkFlow[0].userId;
                string aproveReject = lstAppRejWorkFlow[0].status;
                string moduleName = lstAppRejWorkFlow[0].moduleName;
                string fromModule = lstAppRejWorkFlow[0].fromModule;
                AccountLinkOrclBAL _accountLinkOrclBAL = new AccountLinkOrclBAL();
                FundDisbursementOrcBal _fundDisbursementOrcBal= new FundDisbursementOrcBal();
                // dt holds one row per processed record; later steps read its modulePrimaryKey and
                // workFlowStageName columns.
                DataTable dt = _accountLinkOrclBAL.getApproveRejectWorkflow(lstAppRejWorkFlow, "appRej");


               
                    // For fund disbursement, the stage name from the first row is written back to
                    // the disbursement record before any approval handling. This needs at least
                    // one row in dt, otherwise Rows[0] throws. The module name must match the
                    // literal "Fund Disbursment" exactly, including its spelling.
                    if (moduleName == "Fund Disbursment")
                    {
                        FundDisbursement _fundDisbursement = new FundDisbursement();
                        _fundDisbursement.solId = dt.Rows[0]["modulePrimaryKey"].ToString();
                        _fundDisbursement.stageWorkFlowName = dt.Rows[0]["workFlowStageName"].ToString();
                        _fundDisbursement.UserId = userId;
                        _fundDisbursementOrcBal.UpdateFundDisbursementWorkflowName(_fundDisbursement);
                    }
                    // Bulk account link requests first update every posted link with status "2"
                    // and the raw workflow status as sweepStatus. modulePrimaryKey is a long and
                    // becomes the text AclinkId. Convert.ToInt32 throws if any status is not
                    // numeric.
                    if (fromModule == "Bulk AccLink")
                {
                    List<AccountLinkMaster> postData = new List<AccountLinkMaster>();
                    lstAppRejWorkFlow.ForEach(x => {
                        AccountLinkMaster obj = new AccountLinkMaster();
                        obj.AclinkId = Convert.ToString(x.modulePrimaryKey);
                        obj.status = "2";
                        obj.UserId = x.userId;
                        obj.sweepStatus = Convert.ToInt32(x.status);
                        postData.Add(obj);
                    });
                    _accountLinkOrclBAL.UpdateAccountLinkMaster(postData);
                }
                
                CommanCls.informationLog("AccountMasterApiController", "ApproveReject", "Condition added based Modulename", "Step 7");
                // Only records whose stage came back as exactly "Approved" get the follow-up
                // actions below. Rejected or intermediate stages stop after the workflow update.
                List<string> modulePrimaryKeyStringarray = dt.AsEnumerable().Where(dr => dr["workFlowStageName"].ToString() == "Approved").Select(dr => dr["modulePrimaryKey"].ToString()).ToList();
                if (modulePrimaryKeyStringarray.Count > 0)
                {
               
                    // This list is declared outside the loop. In the default branch, each
                    // UpdateAccountLinkMastertree call therefore receives every entry added so
                    // far, including those for earlier keys.
                    List<AccountLinkMaster> accountLinkMasters = new List<AccountLinkMaster>();
                    foreach (var item in modulePrimaryKeyStringarray)
                    {
                        // Approved fund disbursements are set to status 3 and then transferred.
                        // The key is used both as solId text and as the integer Id, so it must
                        // parse as Int32. fnFundTransfer receives the key AES-encrypted again,
                        // together with the first item's userId as posted.
                        if (moduleName == "Fund Disbursment")
                        {
                            FundDisbursement _fundDisbursed = new FundDisbursement();
                            _fundDisbursed.solId = item;
                            _fundDisbursed.Id = Convert.ToInt32(item);
                            _fundDisbursed.Status=Convert.ToInt32("3");
                            _fundDisbursed.UserId= userId;
                            _fundDisbursementOrcBal.UpdateFundDisbursement( _fundDisbursed);
                            string solid = decrypt.EncryptStringAES(item);
                            string loginUserId = lstAppRejWorkFlow[0].userId;
                            _fundDisbursementOrcBal.fnFundTransfer(solid, loginUserId);
                        }
                        else if (fromModule == "Bulk AccLink")
                        {
                            // For bulk links, the posted statuses are mapped once for the whole
                            // batch: "7" becomes 9, "8" becomes 10, and anything else is converted
                            // as is. For example, statuses 7, 8 and 5 on links 11, 12 and 13 give
                            // sweepStatus 9, 10 and 5, approveIds "11" and reverseIds "12". The
                            // break below ends the loop because all posted links are handled in
                            // this pass.
                            var triggerPoint = lstAppRejWorkFlow[0].triggerPoint;
                            List<AccountLinkMaster> postData = new List<AccountLinkMaster>();
                            lstAppRejWorkFlow.ForEach(x => {
                                AccountLinkMaster obj = new AccountLinkMaster();
                                obj.AclinkId = Convert.ToString(x.modulePrimaryKey);
                                obj.status = "2";
                                obj.UserId = x.userId;
                                obj.sweepStatus = Convert.ToInt32(x.status == "7" ? "9" : x.status == "8" ? "10" : x.status);
                                postData.Add(obj);
                            });
                            var aclinkeIds = string.Join(",",postData.Select(a => a.AclinkId).ToList());
                            var approveIds= string.Join(",",postData.Where(ob=>ob.sweepStatus ==9).Select(a => a.AclinkId).ToList());
                            var reverseIds = string.Join(",", postData.Where(ob => ob.sweepStatus == 10).Select(a => a.AclinkId).ToList());
                            _accountLinkOrclBAL.UpdateAccountLinkMaster(postData);
                            // The userId carried on the items is encrypted. It is decrypted here
                            // for the sweep calls, while postData keeps the encrypted form.
                            var loginUserId = decrypt.DecryptStringAES(userId);
                            // Trigger point "MOD" runs the sweeps immediately, passing link id "0"
                            // and the comma-separated id lists; an empty list skips its call. Any
                            // other trigger point only queues every posted id, approved or
                            // reversed, through AddSweepListToServiceTable.
                            if (triggerPoint == "MOD")
                            {
                                if (approveIds != "")
                                {
                                    _accountLinkOrclBAL.SweepOnAccounts("0", loginUserId, approveIds, "", "", false);
                                }
                                if (reverseIds != "")
                                {
                                    _accountLinkOrclBAL.ReverseSweepOnAccounts("0", loginUserId, reverseIds, "", "", false);
                                }
                            }
                            else
                            {
                                _accountLinkOrclBAL.AddSweepListToServiceTable(triggerPoint, "", aclinkeIds);
                            }
                            break;
                        }
                        else
                        {
                            // Default branch for single account links: "5" maps to "2", "7" to "9"
                            // and "8" to "10". aproveReject is overwritten in place, so after the
                            // first key it already holds the mapped value, which none of these
                            // tests match, and later keys keep it. Status "9" then sweeps this key
                            // and "10" reverse-sweeps it with the decrypted user id.
                            AccountLinkMaster obj = new AccountLinkMaster();
                            obj.AclinkId = Convert.ToString(item);
                            if (aproveReject == "5")
                                aproveReject = "2";
                            else if (aproveReject == "7")
                                aproveReject = "9";
                            else if (aproveReject == "8")
                                aproveReject = "10";
                            obj.status = aproveReject;
                            obj.UserId = userId;
                            accountLinkMasters.Add(obj);
                            var loginUserId = decrypt.DecryptStringAES(userId);
                            _accountLinkOrclBAL.UpdateAccountLinkMastertree(accountLinkMasters);
                            if (aproveReject == "9")
                            {
                                _accountLinkOrclBAL.SweepOnAccounts(item, loginUserId, "","", "", false);
                            }
                            if (aproveReject == "10")
                            {
                                _accountLinkOrclBAL.ReverseSweepOnAccounts(item, loginUserId, "", "", "", false);
                            }
                        }
                    }

                    
                }

                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(ApproveReject), "Approval/rejection logic executed", "Step 18 End");
                // The workflow table from getApproveRejectWorkflow is returned, not the outcome of
                // the module actions run above.
                return Ok(dt);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ApproveReject", "FT", ex);
                throw;
            }
        }

        [System.Web.Http.HttpPost]
        [Route("GetWorkFlowStatus")]
        public IHttpActionResult GetWorkFlowStatus(List<approveRejectWorkflow> lstAppRejWorkFlow)
        {
            // Reads the current workflow stage through getApproveRejectWorkflow in "floStatus"
            // mode and copies the first row into a workFlowConfig. With no rows, the defaults go
            // back: key 0, null names, stage 0, customer 0 and hasCreateRight false.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(GetWorkFlowStatus), "Retrieves the current status of the account workflow process", "Step 1");
                workFlowConfig _workFlowConfig = new workFlowConfig();
                clsEncr decrypt = new clsEncr();
                AccountLinkOrclBAL _accountLinkOrclBAL = new AccountLinkOrclBAL();
                DataTable dt = _accountLinkOrclBAL.getApproveRejectWorkflow(lstAppRejWorkFlow, "floStatus");
                if (dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];
                    // An empty MODULEPRIMARYKEY becomes 0. WORKFLOWSTAGENUMBER and customerid are
                    // converted directly, so they must hold integer text.
                    _workFlowConfig.MODULEPRIMARYKEY = dr["MODULEPRIMARYKEY"].ToString() == "" ? 0 : Convert.ToInt32(dr["MODULEPRIMARYKEY"].ToString());
                    _workFlowConfig.WORKFLOWSTAGENAME = dr["WORKFLOWSTAGENAME"].ToString();
                    _workFlowConfig.WORKFLOWSTAGENUMBER = Convert.ToInt32(dr["WORKFLOWSTAGENUMBER"].ToString());
                    _workFlowConfig.APPROVEBUTTONNAME = dr["APPROVEBUTTONNAME"].ToString();
                    _workFlowConfig.REJECTBUTTONNAME = dr["REJECTBUTTONNAME"].ToString();
                    _workFlowConfig.customerId = Convert.ToInt32(dr["customerid"].ToString());
                    // Creating is allowed only while the record is at stage "Not inserted" or
                    // "Inserted"; every other stage leaves hasCreateRight false.
                    if (_workFlowConfig.WORKFLOWSTAGENAME == "Not inserted" || _workFlowConfig.WORKFLOWSTAGENAME == "Inserted")
                    {
                        _workFlowConfig.hasCreateRight = true;
                    }
                }
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(GetWorkFlowStatus), "Retrieve workflow status", "Step 5 End");
                return Ok(_workFlowConfig);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("GetWorkFlowStatus", "FT", ex);
                throw;
            }
        }

        [System.Web.Http.HttpGet]
        [Route("GetAllAccountProperties")]
        public IHttpActionResult GetAllAccountProperties(int customerId)
        {
            // Returns all account properties for the integer customer id.
            // GetAllAccountPropertiesEdited below returns the edited set for the same id through
            // its own business-layer call.
            try
            {
                _accountlinkOrclBalObj = new AccountLinkOrclBAL();
                return Ok(_accountlinkOrclBalObj.GetAllAccountProperties(customerId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetAllAccountProperties), ex);
                throw;
            }
        }

        [System.Web.Http.HttpGet]
        [Route("GetAllAccountPropertiesEdited")]
        public IHttpActionResult GetAllAccountPropertiesEdited(int customerId)
        {
            try
            {
                _accountlinkOrclBalObj = new AccountLinkOrclBAL();
                return Ok(_accountlinkOrclBalObj.GetAllAccountPropertiesEdited(customerId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetAllAccountPropertiesEdited), ex);
                throw;
            }
        }

        [Route("DeleteAccountMasterLinkById")]
        [System.Web.Http.HttpGet]
        public IHttpActionResult DeleteAccountMasterLinkById(string id, string loggedInUser)
        {
            // Deletes an account link master by id on behalf of loggedInUser. Both values go to
            // DeleteAccountLinkMasterById unchanged, and its result is returned.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(DeleteAccountMasterLinkById), "Deletes an account master link record based", "Step 1");
                _accountlinkOrclBalObj = new AccountLinkOrclBAL();
                return Ok(_accountlinkOrclBalObj.DeleteAccountLinkMasterById(id, loggedInUser));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(DeleteAccountMasterLinkById), ex);
                throw;
            }
        }


        [System.Web.Http.HttpGet]
        [Route("GetAcccountType")]
        public IHttpActionResult GetAcccountType()
        {
            // Returns the account type list from AccountService, with a start log but no end log.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(GetAcccountType), "Retrieves the list of account types ", "Step 1");
                _accountService = new AccountService();
                return Ok(_accountService.GetAcccountType());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetAcccountType), ex);
                throw;
            }
        }

        [Route("UploadAccount")]
        [System.Web.Http.HttpPost]
        public IHttpActionResult UploadAccount(List<UploadAccount> uploadAccount, string headerColumns, string UserId)
        {
            // Validates an uploaded account spreadsheet and imports it. headerColumns and UserId
            // arrive AES-encrypted. The decrypted header is a comma-separated list of column
            // names, each of which must appear in the allowed list below. Matching is
            // case-sensitive and untrimmed, so "AccountName, AccountNumber" fails on the second
            // name because of its leading space.
            clsEncr decrypt = new clsEncr();
            string headCols = decrypt.DecryptStringAES(headerColumns);
            string fileName = string.Empty;
            string returnMsg = string.Empty;
            string userId = decrypt.DecryptStringAES(UserId);
            bool isValidHeader = true;
            StringBuilder invalideHeaders = new StringBuilder();
            // These are the allowed spreadsheet columns. A header may use any subset of them,
            // since only unknown names are rejected and missing ones are not checked.
            List<string> headerColList = new List<string>();
            headerColList.Add("AccountName");
            headerColList.Add("AccountNumber");
            headerColList.Add("AccountType");
            headerColList.Add("CustomerName");
            headerColList.Add("BranchName");
            headerColList.Add("ContactPerson");
            headerColList.Add("MobileNumber");
            headerColList.Add("EmailId");
            headerColList.Add("CurrentBalance");
            headerColList.Add("CurrencyCode");
            headerColList.Add("BaseCurrency");
            headerColList.Add("ForeignCurrency");
            headerColList.Add("AccountDiscription");
            headerColList.Add("AccountCode");
            headerColList.Add("AccountAddress");

            StringBuilder dataBuilder = new StringBuilder();
            // Each unknown column clears isValidHeader and is appended to the message, followed by
            // a comma and a space.
            string[] spltheadCols = headCols.Split(',');
            foreach (string cols in spltheadCols)
            {
                if (!headerColList.Contains(cols))
                {
                    isValidHeader = false;
                    invalideHeaders.Append(cols + ", ");

                }
            }
            int i = 0;
            try
            {

                if (isValidHeader)
                {
                    // GetXmlPath appends numbered row errors to dataBuilder and returns the XML of
                    // the accepted rows, raising rowCount for each one. When it returns, the
                    // string holds at least the root element, so its length is above zero.
                    string XmlPath = GetXmlPath(uploadAccount, ref dataBuilder);
                    if (XmlPath.Length > 0)
                    {
                        // The stored procedure runs only when every uploaded row was accepted; a
                        // single rejected row leaves i at 0 and nothing is imported.
                        // UDPUploadAccount reports the number of imported rows in the msg column
                        // of its first result row.
                        if (uploadAccount.Count() == rowCount)
                        {
                            OracleCommand cmd = new OracleCommand();
                            cmd.Parameters.Add("v_UploadAccountXml", OracleDbType.XmlType).Value = XmlPath;
                            cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(userId);
                            cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
						DataTable Dt = DAL.ClsOracleDataBase.GetDataTable("UDPUploadAccount", cmd, "uploadAccount");
                            i = Convert.ToInt32(Dt.Rows[0]["msg"]);

                        }
                        else
                        {
                            i = 0;
                        }
                        // The colour word before the first comma tells the client the outcome: Red
                        // when nothing was imported, Green when every row was, Orange otherwise.
                        // With 10 rows and i = 7, the message starts "Orange,<br/> Records 7/10
                        // imported".
                        if (i == 0)
                        {
                            returnMsg = "Red,<br/> Records 0/" + uploadAccount.Count.ToString() + " imported, Please see below details for Failed records ,<br/> <b>Import Summary</b> <br/>";
                        }
                        else if (i == uploadAccount.Count)
                        {
                            returnMsg = "Green,<br/> Records " + i.ToString() + "/" + uploadAccount.Count.ToString() + " imported,<br/>";
                        }
                        else
                        {
                            returnMsg = "Orange,<br/> Records " + i.ToString() + "/" + uploadAccount.Count.ToString() + " imported, Please see below details for Failed records,<br/> <b>Import Summary</b> <br/>";
                        }
                    }
                    // The summary is inserted before the per-row messages that GetXmlPath already
                    // wrote into dataBuilder, so the client reads the totals first.
                    dataBuilder.Insert(0, returnMsg);
                }
                else
                {
                    // A header failure skips row validation entirely, so the response lists only
                    // the unknown columns, with a "0 Column" prefix.
                    dataBuilder.Append("Red,<br/> 0 Column " + invalideHeaders.ToString() + " does not belong to the table ,<br/>");
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(UploadAccount), ex);
                throw;

            }
            return Ok(dataBuilder);
        }

        /// <summary>
        /// SecurityElement.Escape replaces &lt;, &gt;, &amp;, quote and apostrophe with XML
        /// entities, so these characters appear as text inside the row elements. A null value stays
        /// null and concatenates as empty text.
        /// </summary>
        private static string EscapeXmlValue(string value)
        {
            return System.Security.SecurityElement.Escape(value);
        }

        /// <summary>
        /// Validates each uploaded row against database lookups and length and format rules. Every
        /// failure is added to returnResult as a numbered HTML line, and a Rows element is appended
        /// for each row that passes all checks. iCounter starts at 1 and is raised before each row,
        /// so the first data row is reported as 2, the next as 3, and so on. Exceptions are logged
        /// and rethrown.
        /// </summary>
        public string GetXmlPath(List<UploadAccount> uploadAccount, ref StringBuilder returnResult)
        {

            int iCounter = 1;
            int accountNum = 0;
            StringBuilder sbr = new StringBuilder();
            try
            {
                sbr.Append(@"<UploadAccount>");
				
                foreach (var item in uploadAccount)
                {
                    
                    bool isValidRecord = true;
                    bool isAccountNameOk = true;
                    bool isAccTypeOk = true;
                    iCounter = iCounter + 1;
                    string AcNo = string.Empty;
                    string accountNumber = string.Empty;
                    string usedAccountNumber = string.Empty;
                    int Int_Customerid = 0;
                    int Int_Branchid = 0;
                    int Int_AcountuseNumber = 0;
                    // Int_accountname starts at 2, so a row without a name never counts as a
                    // duplicate name. A procedure result of 1 marks the name as already used.
                    int Int_accountname = 2;
                    int cust_status = 0;

                    // cmd carries the account number check; every other lookup builds its own
                    // OracleCommand.
                    OracleCommand cmd = new OracleCommand();

                    // Checks the name through UDPISACCOUNTNAMEINUSED with account id 0; the first
                    // value ExecuteScalar returns is converted to an integer.
                    if (item.AccountName != "" && item.AccountName != null)
                    {
                        OracleCommand cmdx = new OracleCommand();
                        cmdx.Parameters.Add("v_AccountName", OracleDbType.NVarchar2).Value = (item.AccountName);
                        cmdx.Parameters.Add("v_AccountId", OracleDbType.Int32).Value = (0);
                        cmdx.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                        Int_accountname = Convert.ToInt32(DAL.ClsOracleDataBase.ExecuteScalar("UDPISACCOUNTNAMEINUSED", cmdx));
                    }

                    // The branch name resolves to the BranchId of the first matching row. With no
                    // match, Int_Branchid stays 0, which later produces the "does not belong"
                    // message and blocks the row.
                    if (item.BranchName != "" && item.BranchName != null)
                    {
                        OracleCommand cmdx = new OracleCommand();
                        cmdx.Parameters.Add("v_BranchName", OracleDbType.Varchar2).Value = (item.BranchName);
                        System.Data.DataTable dtx = DAL.ClsOracleDataBase.GetDataTable("UDPIsExistBranchName", cmdx, "");
                        if (dtx.Rows.Count > 0)
                        {
                            DataRow drx = dtx.Rows[0];
                            Int_Branchid = Convert.ToInt32(drx["BranchId"].ToString());
                        }
                    }
                    // The account number is checked only once a branch is known. The procedure's
                    // result column is nonzero when the number is in use, and its acnumber column
                    // replaces AcNo, which is the value written into the XML. Rows[0] needs the
                    // procedure to return a row. Without a branch AcNo stays empty, but the row is
                    // blocked by the branch check.
                    if (item.AccountNumber != "" && item.AccountNumber != null && Int_Branchid > 0)
                    {
                        AcNo = item.AccountNumber;
                        cmd.Parameters.Add("v_AccountNumber", OracleDbType.NVarchar2).Value = (AcNo);
                        cmd.Parameters.Add("v_AccountId", OracleDbType.Int32).Value = (0);
                        cmd.Parameters.Add("v_BranchId", OracleDbType.Int32).Value = (Int_Branchid);
                        cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                        System.Data.DataTable dtAcc = DAL.ClsOracleDataBase.GetDataTable("UDPIsAccountumberInUsed", cmd, "");
                        Int_AcountuseNumber = Convert.ToInt32(dtAcc.Rows[0]["result"].ToString());
                        AcNo = dtAcc.Rows[0]["acnumber"].ToString();
                    }

                    // Resolves the customer id from the name. The next block repeats this lookup
                    // and also reads the customer status.
                    if (item.CustomerName != "" && item.CustomerName != null)
                    {
                        OracleCommand cmdx = new OracleCommand();
                        cmdx.Parameters.Add("v_CustomerName", OracleDbType.Varchar2).Value = (item.CustomerName);
                        System.Data.DataTable dtx = DAL.ClsOracleDataBase.GetDataTable("UDPIsExistCustomerName", cmdx, "");
                        if (dtx.Rows.Count > 0)
                        {
                            DataRow drx = dtx.Rows[0];
                            Int_Customerid = Convert.ToInt32(drx["CustPkId"].ToString());
                        }
                    }
                    // The status from UDPIsActiveCustomerName decides acceptance: 2 adds a pending
                    // message, 0 adds an inactive message, and any value other than 1 blocks the
                    // row at the final check. Rows[0] requires the status procedure to return a
                    // row whenever the customer exists.
                    if (item.CustomerName != "" && item.CustomerName != null)
                    {
                        OracleCommand cmdx = new OracleCommand();                        
                        cmdx.Parameters.Add("v_CustomerName", OracleDbType.Varchar2).Value = (item.CustomerName);
                        System.Data.DataTable dtx = DAL.ClsOracleDataBase.GetDataTable("UDPIsExistCustomerName", cmdx, "");
                        if (dtx.Rows.Count > 0)
                        {
                            DataRow drx = dtx.Rows[0];
                            Int_Customerid = Convert.ToInt32(drx["CustPkId"].ToString());
                            OracleCommand cmdy = new OracleCommand();
                            cmdy.Parameters.Add("v_CustomerName", OracleDbType.Varchar2).Value = (item.CustomerName);
                            System.Data.DataTable dty = DAL.ClsOracleDataBase.GetDataTable("UDPIsActiveCustomerName", cmdy, "");
                            DataRow dY = dty.Rows[0];
                            cust_status = Convert.ToInt32(dY["status"].ToString());
                            if (cust_status == 2)
                            {
                                returnResult.Append(iCounter.ToString() + " Customer is pending.<br>");
                            }
                            if (cust_status == 0)
                            {
                                returnResult.Append(iCounter.ToString() + " Customer is inactive.<br>");
                            }
                        }
                    }
                    // From here each field is checked in turn, and each failure adds a line
                    // prefixed with iCounter. One row can collect several messages, for example "3
                    // Account Name is required.<br>" and "3 Email is required.<br>".
                    if (string.IsNullOrEmpty(item.AccountName))
                    {
                        returnResult.Append(iCounter.ToString() + " Account Name is required.<br>");
                    }
                    if (!string.IsNullOrEmpty(item.AccountName))
                    {
                        if (Int_accountname == 1)
                        {
                            isAccountNameOk = false;
                            returnResult.Append(iCounter.ToString() + " Account Name is already exists.<br>");
                        }
                        // Length and character failures clear isAccTypeOk, the flag the final
                        // check uses for all such rules. A 50-character name passes and a
                        // 51-character name fails.
                        if (item.AccountName.Length > 50)
                        {
                            isAccTypeOk = false;
                            returnResult.Append(iCounter.ToString() + " Account Name must be less than 50 Characters.<br/>");
                        }
                        if (!CommanCls.AphaNumeric(item.AccountName))
                        {
                            returnResult.Append(iCounter.ToString() + " Please provide a valid Account Name.<br/>");
                            isAccTypeOk = false;
                        }
                    }
                    if (string.IsNullOrEmpty(item.AccountNumber))
                    {
                        returnResult.Append(iCounter.ToString() + " Account Number is required.<br>");
                    }
                    
                    // Entered when a number is given or when the database reported it as in use. A
                    // database hit takes precedence over the in-file duplicate test.
                    if (!string.IsNullOrEmpty(item.AccountNumber) || Int_AcountuseNumber != 0)
                    {
                        // Counts rows in this upload that share the number. accountNum is shared
                        // by all rows, so only the first row with any in-file duplicate passes;
                        // every later row with a duplicate, of that number or another, is
                        // rejected. Numbers A, A, B, B reject the second A and both B rows.
                        var duplicateAcountNumberList = (from a in uploadAccount where a.AccountNumber == item.AccountNumber select new { AccountNumber = a.AccountNumber });
                        if (Int_AcountuseNumber != 0)
                        {
                            returnResult.Append(iCounter.ToString() + " Account Number is already exists.<br>");
                        }
                        else if (duplicateAcountNumberList.Count() > 1)
                        {
                            accountNum++;
                            if (accountNum > 1)
                            {
                                isValidRecord = false;
                                returnResult.Append(iCounter.ToString() + " Account Number is already exists.<br>");
                            }
                        }

                        // Numbers of 16 characters or more are rejected, so at most 15 are
                        // accepted, and AphaNumeric must also accept the text.
                        if (item.AccountNumber.Length >= 16)
                        {
                            isAccTypeOk = false;
                            returnResult.Append(iCounter.ToString() + " Account Number must be less than 16 Characters.<br/>");
                        }
                        if (!CommanCls.AphaNumeric(item.AccountNumber))
                        {
                            returnResult.Append(iCounter.ToString() + " Please provide a valid Account Number.<br/>");
                            isAccTypeOk = false;
                        }
                    }
                    if (string.IsNullOrEmpty(item.AccountType))
                    {
                        returnResult.Append(iCounter.ToString() + " Account Type is required.<br>");
                    }
                    if (!string.IsNullOrEmpty(item.AccountType))
                    {
                        // IsAccountTypeForBulkUploadAccount returns "-1" for an unknown type. For
                        // a known type, its result replaces AccountType just before the row is
                        // written.
                        if (CommanCls.IsAccountTypeForBulkUploadAccount(item.AccountType) == "-1")
                        {
                            returnResult.Append(iCounter.ToString() + " Account Type not belong to table.<br>");
                        }
                    }
					
                    if (string.IsNullOrEmpty(item.CustomerName))
                    {
                        returnResult.Append(iCounter.ToString() + " Customer Name is required.<br>");
                    }
                    if (!string.IsNullOrEmpty(item.CustomerName))
                    {
                        // The customer id comes from the lookups above; 0 means no customer of
                        // that name was found.
                        if (Int_Customerid == 0)
                        {
                            returnResult.Append(iCounter.ToString() + " Customer Name not belong to table.<br>");
                        }
                    }
					
                    if (string.IsNullOrEmpty(item.ContactPerson))
                    {
                        returnResult.Append(iCounter.ToString() + " Contact Person is required.<br>");
                    }
                    if (!string.IsNullOrEmpty(item.ContactPerson))
                    {
                        if (item.ContactPerson.Length > 55)
                        {
                            isAccTypeOk = false;
                            returnResult.Append(iCounter.ToString() + " Contact Person Name must be less than 55 Characters.<br/>");
                        }
                        if (!CommanCls.AphaNumeric(item.ContactPerson))
                        {
                            returnResult.Append(iCounter.ToString() + " Please provide a valid Contact Person Name.<br/>");
                            isAccTypeOk = false;
                        }
                    }

                    if (string.IsNullOrEmpty(item.BranchName))
                    {
                        returnResult.Append(iCounter.ToString() + " Branch Name is required.<br>");
                    }
                    if (!string.IsNullOrEmpty(item.BranchName))
                    {
                        // Int_Branchid is 0 either because the lookup found no row or because the
                        // name lookup was skipped.
                        if (Int_Branchid == 0)
                        {
                            returnResult.Append(iCounter.ToString() + " Branch Name does not belong to table.<br>");
                        }
                    }

                    if (string.IsNullOrEmpty(item.MobileNumber))
                    {
                        returnResult.Append(iCounter.ToString() + " Mobile Number is required.<br>");
                    }
                    if (!string.IsNullOrEmpty(item.MobileNumber))
                    {
                        // IsPhoneNumber alone decides validity here, although the message asks for
                        // 10 digits.
                        if (!CommanCls.IsPhoneNumber(item.MobileNumber))
                        {
                            returnResult.Append(iCounter.ToString() + " Mobile Number must be 10 digits.<br>");
                        }
                    }
                    if (string.IsNullOrEmpty(item.EmailId))
                    {
                        returnResult.Append(iCounter.ToString() + " Email is required.<br>");
                    }
                    if (!string.IsNullOrEmpty(item.EmailId))
                    {
                        // Email must be at most 30 characters and must also pass IsValidEmail. The
                        // format failure adds a message but does not clear isAccTypeOk; the final
                        // check tests IsValidEmail itself.
                        if (item.EmailId.Length > 30)
                        {
                            isAccTypeOk = false;
                            returnResult.Append(iCounter.ToString() + " Email must be less than 30 Characters.<br/>");
                        }
                        if (!CommanCls.IsValidEmail(item.EmailId))
                        {
                            returnResult.Append(iCounter.ToString() + " Email must be in Correct Format.<br>");
                        }
                    }
                    // Currency code, base currency, foreign currency and description are optional.
                    // When present, they are capped at 20, 20, 20 and 100 characters.
                    if (!string.IsNullOrEmpty(item.CurrencyCode))
                    {
                        if (item.CurrencyCode.Length > 20)
                        {
                            isAccTypeOk = false;
                            returnResult.Append(iCounter.ToString() + " Currency Code must be less than 20 Characters.<br/>");
                        }
                    }
                    if (!string.IsNullOrEmpty(item.BaseCurrency))
                    {
                        if (item.BaseCurrency.Length > 20)
                        {
                            isAccTypeOk = false;
                            returnResult.Append(iCounter.ToString() + " Base Currency must be less than 20 Characters.<br/>");
                        }
                    }
                    if (!string.IsNullOrEmpty(item.ForeignCurrency))
                    {
                        if (item.ForeignCurrency.Length > 20)
                        {
                            isAccTypeOk = false;
                            returnResult.Append(iCounter.ToString() + " Foreign Currency must be less than 20 Characters.<br/>");
                        }
                    }
                    if (!string.IsNullOrEmpty(item.AccountDiscription))
                    {
                        if (item.AccountDiscription.Length > 100)
                        {
                            isAccTypeOk = false;
                            returnResult.Append(iCounter.ToString() + " Account Description must be less than 100 Characters.<br/>");
                        }
                    }
					

                    // A row is written only when every required field is present, phone and email
                    // are valid, the number is unused, and type, customer and branch are known. It
                    // must also have no in-file duplicate flag, an unused name, customer status 1,
                    // and no failed length or character rule.
                    if (!string.IsNullOrEmpty(item.AccountName) && !string.IsNullOrEmpty(item.AccountNumber) && !string.IsNullOrEmpty(item.AccountType) && !string.IsNullOrEmpty(item.CustomerName) && !string.IsNullOrEmpty(item.BranchName) && !string.IsNullOrEmpty(item.ContactPerson) && !string.IsNullOrEmpty(item.MobileNumber) && !string.IsNullOrEmpty(item.EmailId) && CommanCls.IsPhoneNumber(item.MobileNumber) && CommanCls.IsValidEmail(item.EmailId) && Int_AcountuseNumber == 0 && CommanCls.IsAccountTypeForBulkUploadAccount(item.AccountType) != "-1"&&Int_Customerid>0 && Int_Branchid>0)
                    {
                        if (isValidRecord)
                        {
                            if (isAccountNameOk)
                            {
                                if (cust_status == 1)
                                {
                                    if (isAccTypeOk)
                                    {
                                        item.AccountType = CommanCls.IsAccountTypeForBulkUploadAccount(item.AccountType);
                                        // Uploaded balances are not used here; every row is
                                        // written with CurrentBalance 0. AccountCode and
                                        // AccountAddress are not part of this row layout.
                                        string bal = "0";
                                        sbr.Append("<Rows> <AccountName>" + EscapeXmlValue(item.AccountName) + "</AccountName><AccountNumber>" + EscapeXmlValue(AcNo) + "</AccountNumber><AccountType>" + EscapeXmlValue(item.AccountType) + "</AccountType><CustomerId>" + Int_Customerid.ToString() + "</CustomerId><BranchId>" + Int_Branchid.ToString() + "</BranchId><ContactPerson>" + EscapeXmlValue(item.ContactPerson) + "</ContactPerson><MobileNumber>" + EscapeXmlValue(item.MobileNumber) + "</MobileNumber><EmailId>" + EscapeXmlValue(item.EmailId) + "</EmailId><CurrentBalance>" + bal + "</CurrentBalance><CurrencyCode>" + EscapeXmlValue(item.CurrencyCode) + "</CurrencyCode><BaseCurrency>" + EscapeXmlValue(item.BaseCurrency) + "</BaseCurrency><ForeignCurrency>" + EscapeXmlValue(item.ForeignCurrency) + "</ForeignCurrency><AccountDiscription>" + EscapeXmlValue(item.AccountDiscription) + "</AccountDiscription></Rows>");
                                        // rowCount grows only here, so it equals the number of
                                        // Rows elements written by this call.
                                        rowCount = rowCount + 1;
                                    }
                                }
                            }

                        }
                    }
                }

                sbr.Append(@"</UploadAccount>");

                return sbr.ToString();


            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetXmlPath), ex);
                throw ex;
            }
        }

        [Route("fnDuplicateAccountNumber")]
        [System.Web.Http.HttpGet]
        public IHttpActionResult fnDuplicateAccountNumber(string AccountNumber, string AccountId, string BranchId)
        {
            // Decrypts the three AES values, treats a missing account id or branch id as 0, and
            // asks UDPIsAccountumberInUsed whether the number is taken. The number is re-encrypted
            // with Encrypt before binding, so the procedure receives it in that form.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(fnDuplicateAccountNumber), "Checks for duplicate account numbers after decrypting the input data.", "Step 1");
                int i = 0;
                clsEncr decrypt = new clsEncr();
                string acNumberC = decrypt.DecryptStringAES(AccountNumber);
                string acNumber = acNumberC;
                string actId = decrypt.DecryptStringAES(AccountId);
                // Both a real null and the literal text "null" map to "0" before Convert.ToInt32;
                // any other non-numeric text throws.
                actId = (actId == null || actId == "null") ? "0" : actId;
                BranchId = decrypt.DecryptStringAES(BranchId);
                BranchId = (BranchId == null || BranchId == "null") ? "0" : BranchId;
                OracleCommand cmdx = new OracleCommand();
                cmdx.Parameters.Add("v_AccountNumber", OracleDbType.NVarchar2).Value = decrypt.Encrypt(acNumber);
                cmdx.Parameters.Add("v_AccountId", OracleDbType.Int32).Value = Convert.ToInt32(actId);
                cmdx.Parameters.Add("v_BranchId", OracleDbType.Int32).Value = Convert.ToInt32(BranchId);
                cmdx.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(fnDuplicateAccountNumber), " Sp Ececuted UDPIsAccountumberInUsed", "Step 2 ");

                // The first value of the result comes back as an integer. GetXmlPath treats a
                // nonzero result from the same procedure as a number already in use.
                i = Convert.ToInt32(DAL.ClsOracleDataBase.ExecuteScalar("UDPIsAccountumberInUsed", cmdx));
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(fnDuplicateAccountNumber), "Duplicate account number check completed", "Step 3 End ");

                return Ok(i);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(fnDuplicateAccountNumber), ex);
                throw ex;
            }
        }

        [Route("GetCreatedNUpatedDateOfAccountMaster")]
        [System.Web.Http.HttpGet]
        public IHttpActionResult GetCreatedNUpatedDateOfAccountMaster(string AccountID)
        {
            // Returns the creation and last-update information for the account id as given,
            // without decryption.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(GetCreatedNUpatedDateOfAccountMaster), "Retrieves the created and last updated dates for an account record", "Step 1");
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                return Ok(_AccountOrclBalObj.GetCreatedNUpatedDateOfAccountMaster(AccountID));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetCreatedNUpatedDateOfAccountMaster), ex);
                throw ex;
            }
        }


        [Route("fnDuplicateAccountName")]
        [System.Web.Http.HttpGet]
        public IHttpActionResult fnDuplicateAccountName(string AccountName, string AccountId,string CustomerNameId)
        {
            // Decrypts name, account id and customer id. The name is trimmed, so " Savings " and
            // "Savings" are checked the same way. Both ids must parse as integers, and the
            // customer id is bound to a Varchar2 parameter that holds that integer.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(fnDuplicateAccountName), "Checks for duplicate account names after decrypting the input data", "Step 1");
                clsEncr decrypt = new clsEncr();
                string acName = decrypt.DecryptStringAES(AccountName);
                string actId = decrypt.DecryptStringAES(AccountId);
                string cstmrnameid = decrypt.DecryptStringAES(CustomerNameId);
                OracleCommand cmdx = new OracleCommand();
                cmdx.Parameters.Add("v_AccountName", OracleDbType.Varchar2).Value = acName.Trim();
                cmdx.Parameters.Add("v_AccountId", OracleDbType.Int32).Value = Convert.ToInt32(actId);
                cmdx.Parameters.Add("v_CustomerId", OracleDbType.Varchar2).Value = Convert.ToInt32(cstmrnameid);
                 cmdx.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(fnDuplicateAccountName), "SP UDPISACCOUNTNAMEINUSED Exe", "Step 2");
                // The integer result is returned as is. GetXmlPath reads 1 from the same procedure
                // as a name already in use.
                int i = Convert.ToInt32(DAL.ClsOracleDataBase.ExecuteScalar("UDPISACCOUNTNAMEINUSED", cmdx));
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(fnDuplicateAccountName), "Duplicate account name check completed", "Step 3 End");
                return Ok(i);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(fnDuplicateAccountName),ex);
                throw;
            }
        }


        [System.Web.Http.HttpGet]
        [Route("GetMaxAccountLinkPrirority")]
        public IHttpActionResult GetMaxAccountLinkPrirority(string customerId)
        {
            // Returns the highest account link priority for the customer id, passed through as
            // received.
            try
            {
                _accountlinkOrclBalObj = new AccountLinkOrclBAL();
                return Ok(_accountlinkOrclBalObj.GetMaxAccountLinkPrirority(customerId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetMaxAccountLinkPrirority), ex);
                throw;
            }
        }

        [System.Web.Http.HttpGet]
        [Route("ResetTree")]
        public IHttpActionResult ResetTree(string AcLinkId, string LoginUserId)
        {
            // Builds the link structure to restore. If GetAccountLinkIdForResetTree returns 0,
            // link a is loaded itself and its status stays as stored; otherwise the returned link
            // is loaded and its status set to "2". Either way, the header and every detail row are
            // relabelled with a. For example, a = 15 returning 9 loads link 9 and sends it back as
            // link 15 with status "2".
            try
            {
                int a = Convert.ToInt32(decrypt.DecryptStringAES(AcLinkId));
                int b = Convert.ToInt32(decrypt.DecryptStringAES(LoginUserId));
                bool itsOk = true;
                _accountlinkOrclBalObj = new AccountLinkOrclBAL();
                var aclinkid = _accountlinkOrclBalObj.GetAccountLinkIdForResetTree(a);
                if (aclinkid == 0)
                {
                    aclinkid = a;
                    itsOk = false;
                }
                AccoutnLinkClass accoutnLinkClass = new AccoutnLinkClass();
                // The module name is fixed to "A/C Link Create" here instead of coming from the
                // caller.
                accoutnLinkClass = _accountlinkOrclBalObj.GetAcccountMasterLink(aclinkid, b,"A/C Link Create");
                accoutnLinkClass.AccLink.AclinkId = Convert.ToString(a);
                if (itsOk)
                {
                    accoutnLinkClass.AccLink.status = "2";
                }
                accoutnLinkClass.AccLinkDetails.ForEach(x =>
                {
                    x.AclinkId = a;
                });
                return Ok(accoutnLinkClass);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(ResetTree), ex);
                throw;
            }
        }

        [System.Web.Http.HttpGet]
        [Route("ResetTreeLable")]
        public IHttpActionResult ResetTreeLable(string AcLinkId, string LoginUserId)
        {
            // Chooses the confirmation text for a reset. The default mentions the last approved
            // change. Only when no reset target exists (result 0) and the link status is not "2"
            // does it switch to the last saved change. Target 0 with status "1" gives the
            // saved-change text; target 0 with status "2" keeps the approved text.
            try
            {
                int a = Convert.ToInt32(decrypt.DecryptStringAES(AcLinkId));
                int b = Convert.ToInt32(decrypt.DecryptStringAES(LoginUserId));
                string lableVal = "Are you sure you want to Reset to last approved change?";
                _accountlinkOrclBalObj = new AccountLinkOrclBAL();
                AccoutnLinkClass accoutnLinkClass = new AccoutnLinkClass();
                accoutnLinkClass = _accountlinkOrclBalObj.GetAcccountMasterLink(a, b, "A/C Link Create");
                var aclinkid = _accountlinkOrclBalObj.GetAccountLinkIdForResetTree(a);
                if (aclinkid == 0 && accoutnLinkClass.AccLink.status!="2")
                {
                    lableVal = "Are you sure you want to Reset to last saved change?";
                }
                return Ok(lableVal);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(ResetTreeLable), ex);
                throw;
            }
        }

        [Route("FnTTUMDownloadFile")]
        [System.Web.Http.HttpGet]
        public IHttpActionResult FnTTUMDownloadFile(string UserId)
        {
            // Generates the sweep transaction file for the decrypted user through
            // CreateSweepTransactionXlsx. It then looks for today's file, named
            // TTUM_SweepTransaction_ followed by the dd-MM-yyyy date and .txt. If the file exists,
            // its path relative to the site is returned for download; otherwise the string "1" is
            // returned.
            clsEncr decrypt = new clsEncr();
            UserId = decrypt.DecryptStringAES(UserId);
            CommanCls.CreateSweepTransactionXlsx(Convert.ToInt32(UserId));
            string fileName = "TTUM_SweepTransaction_" + System.DateTime.Now.ToString("dd-MM-yyyy") + ".txt";
            // MapPath resolves the folder inside the web application. FnDownloadTTUMTextFile
            // builds the same name and path to read the file.
            string physicalFile = System.Web.HttpContext.Current.Server.MapPath("~/SweepChargesXlsx/") + fileName;
            if (System.IO.File.Exists(physicalFile))
            {
                return Ok("SweepChargesXlsx/" + fileName);
            }

            return Ok("1");
        }

        [Route("SweepExecuteonPriority")]
        [System.Web.Http.HttpGet]
        public IHttpActionResult SweepExecuteonPriority(string AccLinkIdList, string UserId)
        {
            try
            {
                // The business method takes UserId first and the link id list second; neither
                // value is decrypted here.
                _accountlinkOrclBalObj = new AccountLinkOrclBAL();
                return Ok(_accountlinkOrclBalObj.SweepExecuteonPriority(UserId, AccLinkIdList));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(SweepExecuteonPriority), ex);
                throw;
            }
        }

        [Route("ReverseSweepExecuteonPriority")]
        [System.Web.Http.HttpPost]
        public IHttpActionResult ReverseSweepExecuteonPriority(List<AccountLinkMaster> acclinkList, string UserId)
        {
            try
            {
                // Passes the posted link list and the raw UserId to ReverseSweepExecuteonPriority
                // and returns its result.
                _accountlinkOrclBalObj = new AccountLinkOrclBAL();
                return Ok(_accountlinkOrclBalObj.ReverseSweepExecuteonPriority(acclinkList, UserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(ReverseSweepExecuteonPriority), ex);
                throw;
            }
        }

        [Route("FetchBalance")]
        [System.Web.Http.HttpGet]
        public IHttpActionResult FetchBalance(string AccountNumber)
        {
            try
            {
                // Asks checkUpdateBalance for one decrypted account number, with true as the
                // second argument, and returns clrBalAmt of the first result. An empty result list
                // makes balance[0] throw, which is logged and rethrown.
                clsEncr decrypt = new clsEncr();
                string acNo = decrypt.DecryptStringAES(AccountNumber);
                List<string> results = new List<string>();
                results.Add(acNo);
                List<AccountBalanceDetails> balance = CommanCls.checkUpdateBalance(results, true);
                return Ok(balance[0].clrBalAmt);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(FetchBalance), ex);
                throw;
            }
        }

        [Route("fnDuplicateAccountLinkName")]
        [System.Web.Http.HttpGet]
        public IHttpActionResult fnDuplicateAccountLinkName(string acLinkName, string acLinkId,string CustomerId)
        {
            try
            {
                // After decryption, empty ids become 0 and a null name becomes empty;
                // Convert.ToInt32 also yields 0 for a null string. The trimmed name, link id and
                // customer id then go to ISACCOUNTLINKNAMEINUSED.
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(fnDuplicateAccountLinkName), "Checks for duplicate account link names", "Step 1");
                acLinkName = decrypt.DecryptStringAES(acLinkName);
                string acLinkIdString = decrypt.DecryptStringAES(acLinkId);
                string CustomerIdString = decrypt.DecryptStringAES(CustomerId);
                int acLinkId1 = acLinkIdString == "" ? 0 : Convert.ToInt32(acLinkIdString);
                int CustomerId1 = CustomerIdString == "" ? 0 : Convert.ToInt32(CustomerIdString);
                if (acLinkName == null)
                    acLinkName = "";
                _accountlinkOrclBalObj = new AccountLinkOrclBAL();
                return Ok(_accountlinkOrclBalObj.ISACCOUNTLINKNAMEINUSED(acLinkName.Trim(), acLinkId1, CustomerId1));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(fnDuplicateAccountLinkName), ex);
                throw;
            }
        }
        [Route("FnDownloadTTUMTextFile")]
        [System.Web.Http.HttpGet]
        public HttpResponseMessage FnDownloadTTUMTextFile()
        {



            // Streams today's TTUM file as an attachment and deletes it from disk once its bytes
            // are in memory, so each file can be downloaded once. ReadAllBytes throws if no file
            // exists for today, and there is no try block here to log it.
            string fileName = "TTUM_SweepTransaction_" + System.DateTime.Now.ToString("dd-MM-yyyy") + ".txt";
            string physicalFile = System.Web.HttpContext.Current.Server.MapPath("~/SweepChargesXlsx/") + fileName;
            var response = Request.CreateResponse(HttpStatusCode.OK);
            var fileBytes = System.IO.File.ReadAllBytes(physicalFile);
            response.Content = new ByteArrayContent(fileBytes);
            response.Content.Headers.ContentLength = fileBytes.LongLength;
            response.Content.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
            response.Content.Headers.ContentDisposition.FileName = fileName;
            // GetMimeMapping picks the content type from the .txt extension of the file name.
            response.Content.Headers.ContentType =
                new System.Net.Http.Headers.MediaTypeHeaderValue(System.Web.MimeMapping.GetMimeMapping(fileName));
            // The response was created with status OK, so this test passes whenever execution
            // reaches it, and the file is deleted before the response is sent.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                if (System.IO.File.Exists(physicalFile))
                {
                    System.IO.File.Delete(physicalFile);
                }
            }
            return response;
        }
        [System.Web.Http.HttpGet]
        [Route("BulkAuthorize")]
        public IHttpActionResult BulkAuthorize(string UserId, string accountId, string ReviewStatus, string Status)
        {
            // Forwards the raw query values to BulkAuthorize and returns an empty string on
            // success; a failure reaches the caller only as the rethrown exception.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(BulkAuthorize), "Performs authorization for multiple accounts or records in bulk.", "Step 1");
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                _AccountOrclBalObj.BulkAuthorize(UserId, accountId, ReviewStatus, Status);
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(BulkAuthorize), "Bulk authorization process ended", "Step 5 End");
                return Ok("");
            }
            catch (Exception E)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(BulkAuthorize), E);
                throw E;
            }
        }

        [Route("fnGetSweepMethodSiteConfiguration")]
        [System.Web.Http.HttpGet]
        public IHttpActionResult fnGetSweepMethodSiteConfiguration()
        {
            // Returns the sweep method list from the site configuration; the empty list created
            // first is replaced by the business result.
            try
            {
                List<SweepNameCls> result = new List<SweepNameCls>();
                _accountlinkOrclBalObj = new AccountLinkOrclBAL();
                result=_accountlinkOrclBalObj.fnGetSweepMethodSiteConfiguration();
                return Ok(result);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(fnGetSweepMethodSiteConfiguration), ex);
                throw;
            }
        }

        [System.Web.Http.HttpPost]
        [Route("BulkAuthorize1")]
        public IHttpActionResult BulkAuthorize1(List<Account> accountList, string userID, string Authorizestatus)
        {
            // Posted-list variant of BulkAuthorize: the accounts, user and authorize status go to
            // BulkAuthorize1, and an empty string is returned on success.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(BulkAuthorize1), "Processes bulk authorization of accounts or records ", "Step 1");
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                _AccountOrclBalObj.BulkAuthorize1(accountList, userID, Authorizestatus);
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(BulkAuthorize1), " Fetched bulk authorization details", "Step 5 End");
                return Ok("");
            }
            catch (Exception E)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(BulkAuthorize1), E);
                throw E;
            }
        }
        [Route("fnIsSelsavoBank")]
        [System.Web.Http.HttpGet]
        public IHttpActionResult fnIsSelsavoBank(string BranchId)
        {
            // Returns the correspondentbank value from the first row for the decrypted branch id,
            // or an empty string when the procedure returns no rows. The branch id must parse as
            // Int32.
            string branchcode = string.Empty;
            try
            {
                clsEncr decrypt = new clsEncr();
                BranchId = decrypt.DecryptStringAES(BranchId);
                OracleCommand cmdx = new OracleCommand();
                cmdx.Parameters.Add("v_BranchId", OracleDbType.Int32).Value = (Convert.ToInt32(BranchId));
                cmdx.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                System.Data.DataTable dtx = DAL.ClsOracleDataBase.GetDataTable("UDPIsSelsavoBankYesNo", cmdx, "branchId");
                if (dtx.Rows.Count > 0)
                {
                    branchcode = dtx.Rows[0]["correspondentbank"].ToString();
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(fnIsSelsavoBank), ex);
                throw;
            }
            return Ok(branchcode);
        }

        [Route("GetAccoountLinkStatus")]
        [System.Web.Http.HttpGet]
        public IHttpActionResult GetAccoountLinkStatus()
        {
            try
            {
                // Returns the account link status list from AccountLinkOrclBAL, with no parameters
                // and no information log.
                _accountlinkOrclBalObj = new AccountLinkOrclBAL();
                return Ok(_accountlinkOrclBalObj.GetAccoountLinkStatus());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetAccoountLinkStatus), ex);
                throw;
            }
        }
        [Route("UploadAccountFromService")]
        [System.Web.Http.HttpPost]
        public IHttpActionResult UploadAccountFromService(List<UploadAccount> uploadAccount, string headerColumns, string UserId, string FileName, int importId)
        {
            // Service-side variant of UploadAccount. Header and user id arrive in plain text.
            // Compared with UploadAccount, the allowed columns add MIVIVOAccountType, IFSCCode,
            // DistrictCode and StateCode and drop BranchName. Validation runs through the
            // five-argument GetXmlPath, which can also write an error file for the import.
            UserMasterOrclBAL _userMasterOrclBAL = new UserMasterOrclBAL();
            // FileName is rebuilt from the name, a timestamp and the import id, so "accounts.xlsx"
            // with import 42 becomes "accounts_<stamp>_42.xlsx". Only the first two dot-separated
            // parts are used: a name without a dot makes index 1 throw, and "a.b.xlsx" keeps "b"
            // as the extension. The stamp is entry 86 of the server culture's format list, with
            // colons, spaces and slashes removed. This runs before the try block, so such failures
            // are not logged here.
            string[] spltFileName = FileName.Split(Convert.ToChar("."));
            FileName = spltFileName[0] + "_" + System.DateTime.Now.GetDateTimeFormats()[86].Replace(":", "").Replace(" ", "").Replace("/", "") + "_" + importId.ToString() + "." + spltFileName[1];

            string returnMsg = string.Empty;
            string fileName = string.Empty;
            string headCols = headerColumns;

            bool isValidHeader = true;
            StringBuilder invalideHeaders = new StringBuilder();
            List<string> headerColList = new List<string>();
            headerColList.Add("AccountName");
            headerColList.Add("AccountNumber");
            headerColList.Add("AccountType");
            headerColList.Add("MIVIVOAccountType");
            headerColList.Add("CustomerName");
            headerColList.Add("IFSCCode");
            headerColList.Add("ContactPerson");
            headerColList.Add("DistrictCode");
            headerColList.Add("StateCode");
            headerColList.Add("MobileNumber");
            headerColList.Add("EmailId");
            headerColList.Add("CurrentBalance");
            headerColList.Add("CurrencyCode");
            headerColList.Add("BaseCurrency");
            headerColList.Add("ForeignCurrency");
            headerColList.Add("AccountDiscription");
            headerColList.Add("AccountCode");
            headerColList.Add("AccountAddress");

            StringBuilder dataBuilder = new StringBuilder();
            string[] spltheadCols = headCols.Split(',');
            foreach (string cols in spltheadCols)
            {
                if (!headerColList.Contains(cols))
                {
                    isValidHeader = false;
                    invalideHeaders.Append(cols + ", ");

                }
            }
            int i = 0;
            try
            {

                if (isValidHeader)
                {
                    // The five-argument GetXmlPath logs its own exceptions and returns instead of
                    // rethrowing. A failure there therefore shows up as fewer counted rows, which
                    // skips the import.
                    string XmlPath = GetXmlPath(uploadAccount, ref dataBuilder, FileName, UserId, importId);
                    if (XmlPath.Length > 0)
                    {
                        // As in UploadAccount, the import runs only when every row was accepted.
                        // Afterwards, the import record is updated with the rebuilt file name and
                        // the total row count, with a single space where an error file path would
                        // go.
                        if (uploadAccount.Count() == rowCount)
                        {
                            OracleCommand cmd = new OracleCommand();
                            cmd.Parameters.Add("v_UploadAccountXml", OracleDbType.XmlType).Value = XmlPath;
                            cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = UserId;
                            cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
							DataTable Dt = DAL.ClsOracleDataBase.GetDataTable("UDPUploadAccount", cmd, "uploadAccount");
                            i = Convert.ToInt32(Dt.Rows[0]["msg"]);
                            ImportOracBAL _ImportOracBAL = new ImportOracBAL();
                            _ImportOracBAL.UpdateImportData(FileName, UserId, " ", uploadAccount.Count(), importId, ClsOracleDataBase.getConnection(), null);
                        }
                        else
                        {
                            i = 0;
                        }
                        // The colour-coded summary follows the same Red, Green, Orange rule as
                        // UploadAccount, based on the msg count against the uploaded rows.
                        if (i == 0)
                        {
                            returnMsg = "Red,<br/> Records 0/" + uploadAccount.Count.ToString() + " imported, Please see below details for Failed records ,<br/> <b>Import Summary</b> <br/>";
                        }
                        else if (i == uploadAccount.Count)
                        {
                            returnMsg = "Green,<br/> Records " + i.ToString() + "/" + uploadAccount.Count.ToString() + " imported,<br/>";
                        }
                        else
                        {
                            returnMsg = "Orange,<br/> Records " + i.ToString() + "/" + uploadAccount.Count.ToString() + " imported, Please see below details for Failed records,<br/> <b>Import Summary</b> <br/>";
                        }
                    }
                    dataBuilder.Insert(0, returnMsg);
                }
                else
                {
                    dataBuilder.Append("Red,<br/> 0 Column " + invalideHeaders.ToString() + " does not belong to the table ,<br/>");
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(UploadAccount), ex);
                throw;
            }
            return Ok(dataBuilder);
        }
        /// <summary>
        /// Service variant of row validation. Messages end with \r\n instead of HTML breaks, and
        /// the rule set depends on whether IsAccountType maps the type to "VirtualAccount". Virtual
        /// accounts skip the branch, contact, district, state, phone, email, address and currency
        /// checks. When any message exists and ImportId is positive, the messages are written to an
        /// error file linked to the import. Exceptions are logged, and the XML built so far is
        /// returned.
        /// </summary>
        public string GetXmlPath(List<UploadAccount> uploadAccount, ref StringBuilder returnResult, string fileName, string UserId, int ImportId)
        {

            int iCounter = 1;
            int accountNum = 0;
            StringBuilder sbr = new StringBuilder();
            string dataValidationMessage = String.Empty;
            try
            {
                sbr.Append(@"<UploadAccount>");
				
                foreach (var item in uploadAccount)
                {

                    bool isValidRecord = true;
                    bool isAccountNameOk = true;
                    bool isAccTypeOk = true;
                    iCounter = iCounter + 1;
                    string AcNo = string.Empty;
                    string accountNumber = string.Empty;
                    string usedAccountNumber = string.Empty;
                    int Int_Customerid = 0;
                    int Int_Branchid = 0;
                    int Int_AcountuseNumber = 0;
                    // Int_accountname starts at 2, so a row without a name never counts as an
                    // existing name.
                    int Int_accountname = 2;
                    int cust_status = 0;
                    // Int_Branchstatus holds the branch status for non-virtual rows: 2 is reported
                    // as pending, 0 as inactive.
                    int Int_Branchstatus = 0;

                    int cnt = 0;

                    // acType is computed once per row from the raw AccountType and decides which
                    // of the rule sets below applies.
                    string acType = CommanCls.IsAccountType(item.AccountType);

                    OracleCommand cmd = new OracleCommand();

                    // The customer id is resolved before the name check because
                    // UDPISACCOUNTNAMEINUSED here takes v_CustomerId as well. When no customer
                    // matches, the id goes in as "0".
                    if (item.CustomerName != "" && item.CustomerName != null)
                    {

                        OracleCommand cmdix = new OracleCommand();
                        cmdix.Parameters.Add("v_CustomerName", OracleDbType.Varchar2).Value = (item.CustomerName);
                        System.Data.DataTable dtx = DAL.ClsOracleDataBase.GetDataTable("UDPIsExistCustomerName", cmdix, "");
                        if (dtx.Rows.Count > 0)
                        {
                            DataRow drx = dtx.Rows[0];
                            Int_Customerid = Convert.ToInt32(drx["CustPkId"].ToString());
                        }
                    }
                    if (item.AccountName != "" && item.AccountName != null)
                    {
                        OracleCommand cmdx = new OracleCommand();
                        cmdx.Parameters.Add("v_AccountName", OracleDbType.NVarchar2).Value = (item.AccountName);
                        cmdx.Parameters.Add("v_AccountId", OracleDbType.Int32).Value = (0);
                        cmdx.Parameters.Add("v_CustomerId", OracleDbType.Varchar2).Value = (Int_Customerid.ToString());
                        cmdx.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                        Int_accountname = Convert.ToInt32(DAL.ClsOracleDataBase.ExecuteScalar("UDPISACCOUNTNAMEINUSED", cmdx));
                    }

                    if (item.CustomerName != "" && item.CustomerName != null)
                    {
                        OracleCommand cmdx = new OracleCommand();
                        cmdx.Parameters.Add("v_CustomerName", OracleDbType.Varchar2).Value = (item.CustomerName);
                        System.Data.DataTable dtx = DAL.ClsOracleDataBase.GetDataTable("UDPIsExistCustomerName", cmdx, "");
                        if (dtx.Rows.Count > 0)
                        {
                            DataRow drx = dtx.Rows[0];
                            Int_Customerid = Convert.ToInt32(drx["CustPkId"].ToString());
                        }
                    }
                    // Third customer lookup: a found row whose id is 0 gives the "not belong"
                    // message. Otherwise, the status procedure adds a pending message for 2 and an
                    // inactive one for 0, and only 1 lets the row be written.
                    if (item.CustomerName != "" && item.CustomerName != null)
                    {
                        OracleCommand cmdx = new OracleCommand();
                        cmdx.Parameters.Add("v_CustomerName", OracleDbType.Varchar2).Value = (item.CustomerName);
                        System.Data.DataTable dtx = DAL.ClsOracleDataBase.GetDataTable("UDPIsExistCustomerName", cmdx, "");
                        if (dtx.Rows.Count > 0)
                        {
                            DataRow drx = dtx.Rows[0];
                            Int_Customerid = Convert.ToInt32(drx["CustPkId"].ToString());
                            if(Int_Customerid==0)
                            {
                                returnResult.Append(iCounter.ToString() + " Customer Name not belong to table.\r\n");
                            }
                            else
                            {
                                OracleCommand cmdy = new OracleCommand();
                                cmdy.Parameters.Add("v_CustomerName", OracleDbType.Varchar2).Value = (item.CustomerName);
                                System.Data.DataTable dty = DAL.ClsOracleDataBase.GetDataTable("UDPIsActiveCustomerName", cmdy, "");
                                DataRow dY = dty.Rows[0];
                                cust_status = Convert.ToInt32(dY["status"].ToString());
                                if (cust_status == 2)
                                {
                                    returnResult.Append(iCounter.ToString() + " Customer is pending.\r\n");
                                }
                                if (cust_status == 0)
                                {
                                    returnResult.Append(iCounter.ToString() + " Customer is inactive.\r\n");
                                }
                            }
                            
                        }
                    }
					
					
                    // Non-virtual accounts must name a branch. A matched branch is then checked
                    // with UDPIsActiveBranchName, which adds a pending message for 2 and an
                    // inactive one for 0.
                    if (acType != "VirtualAccount")
                    {
                        if (string.IsNullOrEmpty(item.BranchName))
                        {
                            returnResult.Append(iCounter.ToString() + " Branch Name is required.\r\n");
                        }

                        if (item.BranchName != "" && item.BranchName != null)
                        {
                            OracleCommand cmdx = new OracleCommand();
                            cmdx.Parameters.Add("v_BranchName", OracleDbType.Varchar2).Value = (item.BranchName);

                            System.Data.DataTable dtx = DAL.ClsOracleDataBase.GetDataTable("UDPIsExistBranchName", cmdx, "");
                            if (dtx.Rows.Count > 0)
                            {
                                DataRow drx = dtx.Rows[0];
                                Int_Branchid = Convert.ToInt32(drx["BranchId"].ToString());

                                if (Int_Branchid == 0)
                                {
                                    returnResult.Append(iCounter.ToString() + " Branch Name does not belong to table.\r\n");
                                }

                                else
                                {
                                    OracleCommand cmdy = new OracleCommand();
                                    cmdy.Parameters.Add("v_BranchId", OracleDbType.Int32).Value = (Int_Branchid);
                                    
                                    cmdy.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                                    Int_Branchstatus = Convert.ToInt32(DAL.ClsOracleDataBase.ExecuteScalar("UDPIsActiveBranchName", cmdy));

                                    if (Int_Branchstatus == 2)
                                    {
                                        returnResult.Append(iCounter.ToString() + " Branch is pending.\r\n");
                                    }
                                    if (Int_Branchstatus == 0)
                                    {
                                       returnResult.Append(iCounter.ToString() + " Branch is inactive.\r\n");
                                    }
                                }

                            }
                        }
                    }

                    // Numbers beginning with "selsavo", in any letter case, are shortened with
                    // Remove before the in-use check, and the shortened value is what goes into
                    // the XML. The check runs even without a branch, passing branch id 0, and
                    // reads the first value ExecuteScalar returns.
                    if (item.AccountNumber != "" && item.AccountNumber != null)
                    {
                        if(item.AccountNumber.ToLower().StartsWith("selsavo"))
                        {
                            accountNumber = item.AccountNumber.Remove(0, 4);
                        }
                        else
                        {
                            accountNumber = item.AccountNumber;
                        }
                        
                        cmd.Parameters.Add("v_AccountNumber", OracleDbType.NVarchar2).Value = (accountNumber);
                        cmd.Parameters.Add("v_AccountId", OracleDbType.Int32).Value = (0);
                        cmd.Parameters.Add("v_BranchId", OracleDbType.Int32).Value = (Int_Branchid);
                        cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                        Int_AcountuseNumber = Convert.ToInt32(DAL.ClsOracleDataBase.ExecuteScalar("UDPIsAccountumberInUsed", cmd));

                    }

                    if (string.IsNullOrEmpty(item.AccountName))
                    {
                        returnResult.Append(iCounter.ToString() + " Account Name is required.\r\n");
                    }
                    if (!string.IsNullOrEmpty(item.AccountName))
                    {
                        if (Int_accountname == 1)
                        {
                            isAccountNameOk = false;
                            returnResult.Append(iCounter.ToString() + " Account Name is already exists.\r\n");
                        }
                        // Names may be up to 100 characters here and are checked with
                        // AlphaNumericSpecialChar rather than AphaNumeric.
                        if (item.AccountName.Length > 100)
                        {
                            isAccTypeOk = false;
                            returnResult.Append(iCounter.ToString() + " Account Name must be less than 100 Characters.\r\n");
                        }
                        if (!CommanCls.AlphaNumericSpecialChar(item.AccountName))
                        {
                            returnResult.Append(iCounter.ToString() + " Please provide a valid Account Name.\r\n");
                            isAccTypeOk = false;
                        }
                    }

                    if (string.IsNullOrEmpty(item.AccountNumber))
                    {
                        returnResult.Append(iCounter.ToString() + " Account Number is required.\r\n");
                    }
                    // Uses the same in-file duplicate rule as the two-argument version: accountNum
                    // is shared by all rows, so only the first row with any duplicated number
                    // escapes rejection.
                    if (!string.IsNullOrEmpty(item.AccountNumber) || Int_AcountuseNumber != 0)
                    {
                        var duplicateAcountNumberList = (from a in uploadAccount where a.AccountNumber == item.AccountNumber select new { AccountNumber = a.AccountNumber });
                        if (Int_AcountuseNumber != 0)
                        {
                            returnResult.Append(iCounter.ToString() + " Account Number is already exists.\r\n");
                        }
                        else if (duplicateAcountNumberList.Count() > 1)
                        {
                            accountNum++;
                            if (accountNum > 1)
                            {
                                isValidRecord = false;
                                returnResult.Append(iCounter.ToString() + " Account Number is already exists.\r\n");
                            }
                        }
                        // Numbers longer than 17 characters fail, and Numeric must accept the
                        // whole value, prefix included.
                        if (item.AccountNumber.Length > 17)
                        {
                            isAccTypeOk = false;
                            returnResult.Append(iCounter.ToString() + " Account Number must be less than 16 Characters.\r\n");
                        }
                        if (!CommanCls.Numeric(item.AccountNumber))
                        {
                            returnResult.Append(iCounter.ToString() + " Please provide a valid Account Number.\r\n");
                            isAccTypeOk = false;
                        }
                    }
                    if (string.IsNullOrEmpty(item.AccountType))
                    {
                        returnResult.Append(iCounter.ToString() + " Account Type is required.\r\n");
                    }
                    if (!string.IsNullOrEmpty(item.AccountType))
                    {
                        if (CommanCls.IsAccountTypeForBulkUploadAccount(item.AccountType) == "-1")
                        {
                            returnResult.Append(iCounter.ToString() + " Account Type not belong to table.\r\n");
                        }
                    }
					
                    if (string.IsNullOrEmpty(item.CustomerName))
                    {
                        returnResult.Append(iCounter.ToString() + " Customer Name is required.\r\n");
                    }
                    // The contact, district, state, MIVIVO type, phone, address, email and
                    // currency rules apply only to non-virtual accounts.
                    if (acType != "VirtualAccount")
                    {
                        if (string.IsNullOrEmpty(item.ContactPerson))
                        {
                            returnResult.Append(iCounter.ToString() + " Contact Person is required.\r\n");
                        }
                        if (!string.IsNullOrEmpty(item.ContactPerson))
                        {
                            if (item.ContactPerson.Length > 55)
                            {
                                isAccTypeOk = false;
                                returnResult.Append(iCounter.ToString() + " Contact Person Name must be less than 55 Characters.\r\n");
                            }
                            if (!CommanCls.AphaNumeric(item.ContactPerson))
                            {
                                returnResult.Append(iCounter.ToString() + " Please provide a valid Contact Person Name.\r\n");
                                isAccTypeOk = false;
                            }
                        }

                        if (string.IsNullOrEmpty(item.DstCd))
                        {
                            returnResult.Append(iCounter.ToString() + " District  Code is required.\r\n");
                        }
                        if (!string.IsNullOrEmpty(item.DstCd))
                        {
                            if (item.DstCd.Length > 10)
                            {
                                isAccTypeOk = false;
                                returnResult.Append(iCounter.ToString() + "  District  Code must be less than 10 Characters.\r\n");
                            }
                            if (!CommanCls.Numeric(item.DstCd))
                            {
                                returnResult.Append(iCounter.ToString() + " Please provide a valid District  Code.\r\n");
                                isAccTypeOk = false;
                            }
                        }
                        if (string.IsNullOrEmpty(item.MIVIVOAccountType))
                        {
                            returnResult.Append(iCounter.ToString() + " MIVIVOAccountType is required.\r\n");
                        }
                        if (!string.IsNullOrEmpty(item.MIVIVOAccountType))
                        {
                            if (item.MIVIVOAccountType.Length > 10)
                            {
                                isAccTypeOk = false;
                                returnResult.Append(iCounter.ToString() + " MIVIVOAccountType must be less than 10 Characters.\r\n");
                            }
                            if (!CommanCls.AphaNumeric(item.MIVIVOAccountType))
                            {
                                returnResult.Append(iCounter.ToString() + " Please provide a valid MIVIVOAccountType.\r\n");
                                isAccTypeOk = false;
                            }
                        }

                        if (string.IsNullOrEmpty(item.PrvcCd))
                        {
                            returnResult.Append(iCounter.ToString() + " State code is required.\r\n");
                        }
                        if (!string.IsNullOrEmpty(item.PrvcCd))
                        {
                            if (item.PrvcCd.Length > 10)
                            {
                                isAccTypeOk = false;
                                returnResult.Append(iCounter.ToString() + " State Code must be less than 10 Characters.\r\n");
                            }
                            if (!CommanCls.Numeric(item.PrvcCd))
                            {
                                returnResult.Append(iCounter.ToString() + " Please provide a valid State Code.\r\n");
                                isAccTypeOk = false;
                            }
                        }
                        // The district code is checked through GetDistrictName. A failing call,
                        // including a null result whose ToString throws, marks the row invalid
                        // with a district/state message.
                        if (item.DstCd != "" && item.PrvcCd != "")
                        {
                            OracleCommand cmdx = new OracleCommand();
                            cmdx.Parameters.Add("v_DstCd", OracleDbType.Varchar2).Value = (item.DstCd);
                          
                            cmdx.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                            string count = string.Empty;
                            try
                            {
                                count = DAL.ClsOracleDataBase.ExecuteScalar("GetDistrictName", cmdx).ToString();
                            }
                            catch
                            {
                                isAccTypeOk = false;
                                returnResult.Append(iCounter.ToString() + " Please provide valid district/State code\r\n");
                            }
                          
                        }
                        if (string.IsNullOrEmpty(item.MobileNumber))
                        {
                            returnResult.Append(iCounter.ToString() + " Mobile Number is required.\r\n");
                        }
                        if (!string.IsNullOrEmpty(item.MobileNumber))
                        {
                            // Unlike the two-argument version, the mobile number must also be
                            // exactly 10 characters long, besides passing IsPhoneNumber.
                            if (!CommanCls.IsPhoneNumber(item.MobileNumber)|| item.MobileNumber.Length !=10)
                            {
                                returnResult.Append(iCounter.ToString() + " Mobile Number must be 10 digits.\r\n");
                            }
                        }
                        if (string.IsNullOrEmpty(item.AccountAddress))
                        {
                            returnResult.Append(iCounter.ToString() + " Account Address is required.\r\n");
                        }
                        if (string.IsNullOrEmpty(item.EmailId))
                        {
                            returnResult.Append(iCounter.ToString() + " Email is required.\r\n");
                        }
                        if (!string.IsNullOrEmpty(item.EmailId))
                        {
                            // Email may be up to 50 characters here; the format check adds a
                            // message, and the final check tests IsValidEmail again.
                            if (item.EmailId.Length > 50)
                            {
                                isAccTypeOk = false;
                                returnResult.Append(iCounter.ToString() + " Email must be less than 50 Characters.\r\n");
                            }
                            if (!CommanCls.IsValidEmail(item.EmailId))
                            {
                                returnResult.Append(iCounter.ToString() + " Email must be in Correct Format.\r\n");
                            }
                        }
                        if (!string.IsNullOrEmpty(item.CurrencyCode))
                        {
                            if (item.CurrencyCode.Length > 20)
                            {
                                isAccTypeOk = false;
                                returnResult.Append(iCounter.ToString() + " CurrencyCode must be less than 20 Characters.\r\n");
                            }
                        }
                        if (!string.IsNullOrEmpty(item.BaseCurrency))
                        {
                            if (item.BaseCurrency.Length > 20)
                            {
                                isAccTypeOk = false;
                                returnResult.Append(iCounter.ToString() + " BaseCurrency must be less than 20 Characters.\r\n");
                            }
                        }
                        if (!string.IsNullOrEmpty(item.ForeignCurrency))
                        {
                            if (item.ForeignCurrency.Length > 20)
                            {
                                isAccTypeOk = false;
                                returnResult.Append(iCounter.ToString() + " ForeignCurrency must be less than 20 Characters.\r\n");
                            }
                        }
                        if (!string.IsNullOrEmpty(item.AccountDiscription))
                        {
                            if (item.AccountDiscription.Length > 100)
                            {
                                isAccTypeOk = false;
                                returnResult.Append(iCounter.ToString() + " Account Description must be less than 100 Characters.\r\n");
                            }
                        }
                    }
					
                    // Non-virtual rows need every required field, a valid phone and email, an
                    // unused number, and a known type, customer and branch. They also need no
                    // in-file duplicate flag, an unused name, customer status 1, and no failed
                    // length or character rule.
                    if (acType != "VirtualAccount")
                    {
                        if (!string.IsNullOrEmpty(item.AccountName) && !string.IsNullOrEmpty(item.AccountNumber) && !string.IsNullOrEmpty(item.AccountType) && !string.IsNullOrEmpty(item.CustomerName) && !string.IsNullOrEmpty(item.ContactPerson) && !string.IsNullOrEmpty(item.DstCd) && !string.IsNullOrEmpty(item.PrvcCd) && !string.IsNullOrEmpty(item.MobileNumber) && !string.IsNullOrEmpty(item.EmailId) && !string.IsNullOrEmpty(item.AccountAddress) && !string.IsNullOrEmpty(item.MIVIVOAccountType) && !string.IsNullOrEmpty(item.DstCd) && !string.IsNullOrEmpty(item.PrvcCd) && CommanCls.IsPhoneNumber(item.MobileNumber) && CommanCls.IsValidEmail(item.EmailId) && Int_AcountuseNumber == 0 && CommanCls.IsAccountTypeForBulkUploadAccount(item.AccountType) != "-1" && Int_Customerid > 0 && Int_Branchid > 0)
                        {
                            if (isValidRecord)
                            {
                                if (isAccountNameOk)
                                {
                                    if (cust_status == 1)
                                    {
                                        if (isAccTypeOk)
                                        {
                                            item.AccountType = CommanCls.IsAccountTypeForBulkUploadAccount(item.AccountType);
                                            string bal = "";
                                            // Accounts whose number starts with "selsavo" keep
                                            // their uploaded CurrentBalance, or "0" when it is
                                            // null; all others are written with 0.
                                            if (item.AccountNumber.ToLower().StartsWith("selsavo"))
                                            {
                                                bal = item.CurrentBalance == null ? "0" : item.CurrentBalance;
                                            }
                                            else
                                            {
                                                bal = "0";
                                            }
                                            // This row layout adds AccountCode, AccountAddress,
                                            // DSTCD and PRVCCD, and writes MIVIVOAccountType into
                                            // PFMSACCOUNTTYPE. Every value except the numeric ids
                                            // passes through EscapeXmlValue.
                                            sbr.Append(@"<Rows> <AccountName>" + EscapeXmlValue(item.AccountName) + "</AccountName><AccountNumber>" + EscapeXmlValue(accountNumber) + "</AccountNumber><AccountType>" + EscapeXmlValue(item.AccountType) + "</AccountType><CustomerId>" + Int_Customerid.ToString() + "</CustomerId><BranchId>" + Int_Branchid.ToString() + "</BranchId><ContactPerson>" + EscapeXmlValue(item.ContactPerson) + "</ContactPerson><MobileNumber>" + EscapeXmlValue(item.MobileNumber) + "</MobileNumber><EmailId>" + EscapeXmlValue(item.EmailId) + "</EmailId><CurrentBalance>" + EscapeXmlValue(bal) + "</CurrentBalance><CurrencyCode>" + EscapeXmlValue(item.CurrencyCode) + "</CurrencyCode><BaseCurrency>" + EscapeXmlValue(item.BaseCurrency) + "</BaseCurrency><ForeignCurrency>" + EscapeXmlValue(item.ForeignCurrency) + "</ForeignCurrency><AccountDiscription>" + EscapeXmlValue(item.AccountDiscription) + "</AccountDiscription><AccountCode>" + EscapeXmlValue(item.AccountCode) + "</AccountCode><AccountAddress>" + EscapeXmlValue(item.AccountAddress) + "</AccountAddress><DSTCD>" + EscapeXmlValue(item.DstCd) + "</DSTCD><PRVCCD>" + EscapeXmlValue(item.PrvcCd) + "</PRVCCD><PFMSACCOUNTTYPE>" + EscapeXmlValue(item.MIVIVOAccountType) + "</PFMSACCOUNTTYPE></Rows>");
                                            rowCount = rowCount + 1;
                                        }
                                    }
                                }

                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(item.AccountName) && !string.IsNullOrEmpty(item.AccountNumber) && !string.IsNullOrEmpty(item.AccountType) && !string.IsNullOrEmpty(item.CustomerName) && CommanCls.IsAccountTypeForBulkUploadAccount(item.AccountType) != "-1" && Int_Customerid > 0 )
                    {
                        // Virtual accounts reach here with only name, number, type and a resolved
                        // customer required. Customer status and branch are not tested, so
                        // BranchId can be written as 0.
                        if (isValidRecord)
                        {
                            if (isAccountNameOk)
                            {
                                if (isAccTypeOk)
                                {
                                    item.AccountType = CommanCls.IsAccountTypeForBulkUploadAccount(item.AccountType);
                                    string bal = "";
                                    if(item.AccountNumber.ToLower().StartsWith("selsavo"))
                                    {
                                        bal = item.CurrentBalance == null ? "0" : item.CurrentBalance;
                                    }
                                    else
                                    {
                                        bal = "0";
                                    }
                                    sbr.Append(@"<Rows> <AccountName>" + EscapeXmlValue(item.AccountName) + "</AccountName><AccountNumber>" + EscapeXmlValue(accountNumber) + "</AccountNumber><AccountType>" + EscapeXmlValue(item.AccountType) + "</AccountType><CustomerId>" + Int_Customerid.ToString() + "</CustomerId><BranchId>" + Int_Branchid.ToString() + "</BranchId><ContactPerson>" + EscapeXmlValue(item.ContactPerson) + "</ContactPerson><MobileNumber>" + EscapeXmlValue(item.MobileNumber) + "</MobileNumber><EmailId>" + EscapeXmlValue(item.EmailId) + "</EmailId><CurrentBalance>" + EscapeXmlValue(bal) + "</CurrentBalance><CurrencyCode>" + EscapeXmlValue(item.CurrencyCode) + "</CurrencyCode><BaseCurrency>" + EscapeXmlValue(item.BaseCurrency) + "</BaseCurrency><ForeignCurrency>" + EscapeXmlValue(item.ForeignCurrency) + "</ForeignCurrency><AccountDiscription>" + EscapeXmlValue(item.AccountDiscription) + "</AccountDiscription><AccountCode>" + EscapeXmlValue(item.AccountCode) + "</AccountCode><AccountAddress>" + EscapeXmlValue(item.AccountAddress) + "</AccountAddress><DSTCD>" + EscapeXmlValue(item.DstCd) + "</DSTCD><PRVCCD>" + EscapeXmlValue(item.PrvcCd) + "</PRVCCD><PFMSACCOUNTTYPE>" + EscapeXmlValue(item.MIVIVOAccountType) + "</PFMSACCOUNTTYPE></Rows>");
                                    // rowCount grows only where a Rows element is appended, in
                                    // either branch.
                                    rowCount = rowCount + 1;
                                }
                            }

                        }

                    }
                }


                sbr.Append(@"</UploadAccount>");
                // An error file is written only for a service import (ImportId above 0) that
                // produced messages. The ErrorFile setting is joined to the name without a
                // separator, so it must end with one. File "accounts_<stamp>_42.xlsx" with import
                // 42 gives "accounts_<stamp>_42.xlsx_42.txt".
                dataValidationMessage = returnResult.ToString();
                if (dataValidationMessage != string.Empty && ImportId > 0)
                {
                    int cid = uploadAccount.Count();
                    string directoryPath = ConfigurationManager.AppSettings["ErrorFile"].ToString();
                    if (!Directory.Exists(directoryPath))
                    {
                        Directory.CreateDirectory(directoryPath);
                    }
                    string outPutFileName = Path.GetFileName(fileName) + "_" + ImportId.ToString() + ".txt";
                    string fName = directoryPath + outPutFileName;
                    // File.CreateText overwrites any earlier file of the same name. The messages
                    // sit between START and END lines stamped with the server's local time.
                    System.IO.StreamWriter logger = System.IO.File.CreateText(fName);
                    logger.WriteLine("-------------------START-------------" + System.DateTime.Now.ToString());
                    logger.WriteLine(dataValidationMessage);
                    logger.WriteLine("-------------------END-------------" + System.DateTime.Now.ToString());
                    logger.Close();
                    ImportOracBAL _ImportOracBAL = new ImportOracBAL();
                    // The import record receives the error file path and the total number of
                    // uploaded rows, not the number accepted.
                    _ImportOracBAL.UpdateImportData(fileName, UserId, fName, cid, ImportId, ClsOracleDataBase.getConnection(), null);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged but not rethrown. The caller receives the XML built up
                // to the failure, possibly without its closing element, and rowCount counts only
                // rows written before it.
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetXmlPath), ex);

            }
            return sbr.ToString();
        }

        [Route("PostFile")]
        [System.Web.Http.HttpPost]
        public string PostFile()
        {
            // Saves each uploaded spreadsheet under ~/ImportFiles with a GUID and the dd-MM-yyyy
            // date added to its base name. For example, "accounts.xlsx" becomes
            // "accounts_<guid>_<date>.xlsx". Files that IsSpreadsheet rejects by extension are
            // skipped. The name of the last saved file is returned, or null when none was saved.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(PostFile), "Handles the upload and processing of a posted file.", "Step 1");
                string importFilePath = HttpContext.Current.Server.MapPath("~/ImportFiles/");
                // File.Exists is false for a folder, so CreateDirectory runs on each call; it
                // leaves an existing folder unchanged.
                if (!File.Exists(importFilePath))
                {
                    Directory.CreateDirectory(importFilePath);
                }
                string fileName = null;
                var httpRequest = HttpContext.Current.Request;
                if (httpRequest.Files.Count > 0)
                {
                    List<string> filePaths = new List<string>();
                    foreach (string file in httpRequest.Files)
                    {
                        var postedFile = httpRequest.Files[file];
                        string orignalFileName = Path.GetFileNameWithoutExtension(postedFile.FileName);
                        string lFileExtension = Path.GetExtension(postedFile.FileName);
                        if (!CommanCls.IsSpreadsheet(lFileExtension))
                        {
                            continue;
                        }
                        string lFileName = orignalFileName + "_" + Guid.NewGuid().ToString() + "_" + DateTime.Now.ToString("dd-MM-yyyy") + lFileExtension;
                        var filePath = HttpContext.Current.Server.MapPath("~/ImportFiles/" + lFileName);
                        postedFile.SaveAs(filePath);
                        filePaths.Add(filePath);

                        fileName = lFileName;
                    }
                }
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(PostFile), "Post file saved successfully", "Step 2 End");
                return fileName;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(PostFile), ex);
                // Any failure becomes the plain text "Something went wrong" with a normal response
                // instead of an error status.
                return "Something went wrong";
            }
        }
        [Route("GetAndInsertImportFileData")]
        [System.Web.Http.HttpGet]
        public IHttpActionResult GetAndInsertImportFileData(string userId, string fileName)
        {
            try
            {
                // Registers the named file as an AccountMaster import for the user, then returns
                // that user's AccountMaster import list. The new import id is not part of the
                // response.
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(GetAndInsertImportFileData), "Retrieves data from the import file and inserts it ", "Step 1");
                ImportOracBAL _ImportOracBAL = new ImportOracBAL();
                int lImportId = _ImportOracBAL.InsertImportData(fileName, userId, "AccountMaster", null, null, null);
                var result = _ImportOracBAL.GetImportFileData(userId, "AccountMaster");
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(GetAndInsertImportFileData), " Processed and inserted import file data ", "Step 5 End");
                return Ok(result);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetAndInsertImportFileData), ex);
                throw ex;
            }
        }

        [Route("fnAccountExistinAccountLink")]
        [System.Web.Http.HttpGet]
        public IHttpActionResult fnAccountExistinAccountLink(string AccountId)
        {
            try
            {
                // Returns, as text, the first value of UDPISACCOUNTUsedINAccountLinkMaster for the
                // decrypted account id. A null result makes ToString throw, which is logged and
                // rethrown.
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(fnAccountExistinAccountLink), "Checks whether the account already exists in the account link mapping. ", "Step 1");
                clsEncr decrypt = new clsEncr();

                string actId = decrypt.DecryptStringAES(AccountId);
                OracleCommand cmdx = new OracleCommand();

                cmdx.Parameters.Add("v_AccountId", OracleDbType.Int32).Value = Convert.ToInt32(actId);

                cmdx.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(fnAccountExistinAccountLink), "SP UDPISACCOUNTUsedINAccountLinkMaster Exe ", "Step 2");
                string result = DAL.ClsOracleDataBase.ExecuteScalar("UDPISACCOUNTUsedINAccountLinkMaster", cmdx).ToString();
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(fnAccountExistinAccountLink), " Fetched existing account link details", "Step 3 End");
                return Ok(result);


            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(fnAccountExistinAccountLink), ex);
                throw;
            }
        }
        [System.Web.Http.HttpGet]
        [Route("GetWorkflowStageNames")]
        public IHttpActionResult GetWorkflowStageNames(string moduleName)
        {
            // Returns only the workFlowStageName column of each row, in the order the procedure
            // returns them, for the decrypted module name.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(GetWorkflowStageNames), " Fetch workflow stage details ", "Step 1");
                DataTable dt;
                clsEncr decrypt = new clsEncr();
                string moduleName1 = decrypt.DecryptStringAES(moduleName);
                OracleCommand cmdx = new OracleCommand();
                cmdx.Parameters.Add("p_moduleName", OracleDbType.Varchar2).Value = moduleName1;
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(GetWorkflowStageNames), "SP GetWorkflowStageNames Exe ", "Step 2");
                dt = DAL.ClsOracleDataBase.GetDataTable("GetWorkflowStageNames", cmdx, "");
                List<string> modulePrimaryKeyStringarray = dt.AsEnumerable().Select(o => o["workFlowStageName"].ToString()).ToList();
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(GetWorkflowStageNames), "Fetched workflow stage names successfully. ", "Step 3 End");
                return Ok(modulePrimaryKeyStringarray);

            }

            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(PaymentsApiController), nameof(GetAcccountList), ex);
                throw;
            }
        }

        [Route("UpdateAccountLinkMaster")]
        [System.Web.Http.HttpPost]
        public IHttpActionResult UpdateAccountLinkMaster(List<AccountLinkMaster> postData)
        {
            // The same UpdateAccountLinkMaster call that ApproveReject uses for bulk links,
            // exposed directly for a posted list.
            try
            {
                _accountlinkOrclBalObj = new AccountLinkOrclBAL();
                return Ok(_accountlinkOrclBalObj.UpdateAccountLinkMaster(postData));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(UpdateAccountLinkMaster), ex);
                throw;
            }
        }

        [Route("AddSweepListToServiceTable")]
        [System.Web.Http.HttpGet]
        public void AddSweepListToServiceTable(string triggerPoint, string AcLinkIdList)
        {
            // Decrypts the trigger point and the comma-separated link id list and queues them, the
            // same call ApproveReject makes for non-MOD triggers. The void return yields an empty
            // 204 response on success.
            try
            {
                AcLinkIdList = decrypt.DecryptStringAES(AcLinkIdList);
                triggerPoint = decrypt.DecryptStringAES(triggerPoint);
                _accountlinkOrclBalObj = new AccountLinkOrclBAL();
                _accountlinkOrclBalObj.AddSweepListToServiceTable(triggerPoint, "", AcLinkIdList);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(AddSweepListToServiceTable), ex);
                throw;
            }
        }

        [System.Web.Http.HttpGet]
        [Route("GetAccountListForExport")]
        public IHttpActionResult GetAccountListForExport(string UserId)
        {
            // Returns the account records for export for the user id as given.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(GetAccountListForExport), "Fetches a list of account records to be used for data export.", "Step 1");
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                return Ok(_AccountOrclBalObj.GetAccountListForExport(UserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetAccountListForExport), ex);
                throw;
            }
        }

        [System.Web.Http.HttpGet]
        [Route("GetTownCodeList")]
        public IHttpActionResult GetTownCodeList()
        {
            // The town, block, village, tehsil and state lists come from parameterless
            // AccountMasterOrclBAL methods ending in 1; GetDistrictCodeList alone takes a state
            // code.
            try
            {
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                return Ok(_AccountOrclBalObj.GetTownCodeList1());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetTownCodeList), ex);
                throw;
            }
        }

        [System.Web.Http.HttpGet]
        [Route("GetBlockCodeList")]
        public IHttpActionResult GetBlockCodeList()
        {
            try
            {
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                return Ok(_AccountOrclBalObj.GetBlockCodeList1());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetBlockCodeList), ex);
                throw;
            }
        }
        [System.Web.Http.HttpGet]
        [Route("GetVillageCodeList")]
        public IHttpActionResult GetVillageCodeList()
        {
            try
            {
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                return Ok(_AccountOrclBalObj.GetVillageCodeList1());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetVillageCodeList), ex);
                throw;
            }
        }
        [System.Web.Http.HttpGet]
        [Route("GetTehsilCode")]
        public IHttpActionResult GetTehsilCode()
        {
            try
            {
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                return Ok(_AccountOrclBalObj.GetTehsilCode1());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetTehsilCode), ex);
                throw;
            }
        }
        [System.Web.Http.HttpGet]
        [Route("CheckSingleSNAAccountExists")]
        public IHttpActionResult CheckSingleSNAAccountExists()
        {
            // Returns the CheckSingleSNAAccountExists result unchanged, with only a start log.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(CheckSingleSNAAccountExists), "Check existing SNA account", "Step 1");
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                return Ok(_AccountOrclBalObj.CheckSingleSNAAccountExists());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(CheckSingleSNAAccountExists), ex);
                throw;
            }
        }
        [System.Web.Http.HttpGet]
        [Route("GetDistrictCodeList")]
        public IHttpActionResult GetDistrictCodeList(string statelgdcode)
        {
            // Returns the district codes for the given state code, passed through without
            // decryption.
            try
            {

                _AccountOrclBalObj = new AccountMasterOrclBAL();
                return Ok(_AccountOrclBalObj.GetDistrictCodeList1(statelgdcode));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetDistrictCodeList), ex);
                throw;
            }

        }

        [System.Web.Http.HttpGet]
        [Route("GetStateCodeList")]
        public IHttpActionResult GetStateCodeList()
        {
            try
            {
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                return Ok(_AccountOrclBalObj.GetStateCodeList1());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(GetStateCodeList), ex);
                throw;
            }

        }
		
        [System.Web.Http.HttpGet]
        [Route("fnGetAccountDetails")]
        public IHttpActionResult fnGetAccountDetails(string accountNumber)
        {
            // Returns account details for the plain account number from fnGetAccountDetails.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(fnGetAccountDetails), "Fetch account master details", "Step 1");
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                return Ok(_AccountOrclBalObj.fnGetAccountDetails(accountNumber));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(fnGetAccountDetails), ex);
                throw;
            }

        }
		
        [System.Web.Http.HttpGet]
        [Route("fnGetAdminExpensesAcc")]
        public IHttpActionResult fnGetAdminExpensesAcc()
        {
            // Returns the admin expense accounts from fnGetAdminExpensesAcc; the method takes no
            // input.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(fnGetAdminExpensesAcc), "Retrieve admin expense accounts", "Step 1");
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                return Ok(_AccountOrclBalObj.fnGetAdminExpensesAcc());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(fnGetAccountDetails), ex);
                throw;
            }

        }
		
        [System.Web.Http.HttpGet]
        [Route("fnGetHoldingAcc")]
        public IHttpActionResult fnGetHoldingAcc()
        {
            // Returns the holding accounts from fnGetHoldingAcc; unlike GetHoldingAccount, it
            // takes no account type.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(fnGetHoldingAcc), "Fetch holding account details", "Step 1");
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                return Ok(_AccountOrclBalObj.fnGetHoldingAcc());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(fnGetAccountDetails), ex);
                throw;
            }

        }
		
        [System.Web.Http.HttpGet]
        [Route("VerifyAccountNo")]
        public IHttpActionResult VerifyAccountNo(string AccountNo)
        {
            // Writes a "verify start" entry through logerrors in addition to the information log,
            // then returns the AccountValidationResult for the plain account number.
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(VerifyAccountNo), " Account number verification", "Step 1");
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(VerifyAccountNo), "verify start");
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                return Ok(_AccountOrclBalObj.VerifyAccountNo(AccountNo));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(VerifyAccountNo), ex);
                throw;
            }

        }

        [System.Web.Http.HttpGet]
        [Route("CheckSufficientBalance")]
        public IHttpActionResult CheckSufficientBalance(string AccountNo, string amt)
        {
            try
            {
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(CheckSufficientBalance), "Check if account has enough balance.", "Step 1 ");

                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(VerifyAccountNo), "verify start");
                _AccountOrclBalObj = new AccountMasterOrclBAL();
                AccountValidationResult accountValidationResult= _AccountOrclBalObj.VerifyAccountNo(AccountNo);
                if (accountValidationResult.AvailableBalance > Convert.ToDouble(amt))
                {
                    return Ok(true);
                }
                CommanCls.informationLog(nameof(AccountMasterApiController), nameof(CheckSufficientBalance), "Sufficient balance check completed", "Step 6 End ");
                return Ok(false);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(AccountMasterApiController), nameof(VerifyAccountNo), ex);
                throw;
            }

        }
        /// <summary>
        /// One item of the workflow request body. ApproveReject reads userId, status, moduleName,
        /// fromModule and triggerPoint from the first item, and modulePrimaryKey, userId and status
        /// from each item. The whole list also goes to getApproveRejectWorkflow.
        /// </summary>
        public class approveRejectWorkflow
        {
            public string moduleName { get; set; }
            /// <summary>
            /// modulePrimaryKey is a long; ApproveReject converts it to text for AclinkId.
            /// </summary>
            public long modulePrimaryKey { get; set; }
            public string userId { get; set; }
            public string aproveReject { get; set; }
            public int customerId { get; set; }
            /// <summary>
            /// Workflow action code as text. ApproveReject maps "5", "7" and "8" and converts the
            /// result to an integer sweepStatus.
            /// </summary>
            public string status { get; set; }
            public string modulePrimaryKeyStringarray { get; set; }
            public string fromModule { get; set; }
            public string triggerPoint { get; set; }
        }

        /// <summary>
        /// Response body of GetWorkFlowStatus, filled from the first row of the floStatus query or
        /// left at its defaults when there are no rows.
        /// </summary>
        public class workFlowConfig
        {
            public int MODULEPRIMARYKEY { get; set; }
            public string WORKFLOWSTAGENAME { get; set; }
            public int WORKFLOWSTAGENUMBER { get; set; }
            public string APPROVEBUTTONNAME { get; set; }
            public string REJECTBUTTONNAME { get; set; }
            /// <summary>
            /// True only when the stage name is "Not inserted" or "Inserted".
            /// </summary>
            public bool hasCreateRight { get; set; }
            public int customerId { get; set; }

        }
    }
}
