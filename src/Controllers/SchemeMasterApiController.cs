/*
 * Serves the scheme master endpoints under api/SchemeMasterApi, all behind the Authorize filter,
 * as thin wrappers over SchemeMasterOrclBAL. Every action except PostFile stores a new
 * SchemeMasterOrclBAL in _schemeOrclObj, passes its parameters to the matching BAL method and
 * wraps the result in Ok; most also write an information log first. Ids for the account-link,
 * sweep and reset actions arrive encrypted, go through clsEncr.DecryptStringAES, and are converted
 * to int where the BAL needs a number. Failures go to CommanCls.logerrors and are rethrown, except
 * in PostFile, which saves uploaded files and returns an empty string on failure.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;

namespace LMSBankApi.Controllers
{
    [RoutePrefix("api/SchemeMasterApi")]
    [Authorize]
    public class SchemeMasterApiController : ApiController
    {
        private SchemeMasterBAL _schemeObj; 

        /// <summary>
        /// Replaced with a new instance at the top of each action, so nothing held by one BAL
        /// object reaches a later call through this field.
        /// </summary>
        private SchemeMasterOrclBAL _schemeOrclObj;

        /// <summary>
        /// Only ResetTreeLable uses this shared instance; the other decrypting actions declare a
        /// local clsEncr with the same name, which hides this field inside those methods.
        /// </summary>
        private clsEncr decrypt = new clsEncr();

        /// <summary>
        /// Returns the scheme list for the given user; UserId is passed through as plain text, with
        /// no decryption or conversion here.
        /// </summary>
        [HttpGet]
        [Route("GetSchemMasterList")]
        public IHttpActionResult GetSchemMasterList(string UserId)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterApiController", "GetSchemMasterList", "Get Scheme Master List by Userid", "Step 1");
                _schemeOrclObj = new SchemeMasterOrclBAL();
                return Ok(_schemeOrclObj.GetSchemMasterList(UserId));
            }
            catch (Exception ex)
            {
                // The error is logged under this controller and action name and then rethrown, so
                // the caller gets the framework's error response rather than an Ok body; the other
                // actions follow the same pattern.
                CommanCls.logerrors("SchemeMasterApiController", "GetSchemMasterList", ex);               
                throw ex;                
            }
        }

        /// <summary>
        /// Looks up schemes by a plain id string that goes to GetSchemMasterListByid unchanged.
        /// </summary>
        [HttpGet]
        [Route("GetSchemMasterListById")]
        public IHttpActionResult GetSchemMasterListById(string id)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterApiController", "GetSchemMasterListById", "Get Scheme Master List by Id", "Step 1");
                _schemeOrclObj = new SchemeMasterOrclBAL();
                return Ok(_schemeOrclObj.GetSchemMasterListByid(id));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "GetSchemMasterListById", ex);
                throw ex;
            }
        }
        /// <summary>
        /// SchemeId is used as sent, with no decryption, and whatever GetEditedSchemMasterListById
        /// returns is passed back.
        /// </summary>
        [HttpGet]
        [Route("GetEditedSchemMasterListById")]
        public IHttpActionResult GetEditedSchemMasterListById(string SchemeId)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterApiController", "GetEditedSchemMasterListById", "Get Edited Scheme Master List by Id", "Step 1");
                _schemeOrclObj = new SchemeMasterOrclBAL();
                return Ok(_schemeOrclObj.GetEditedSchemMasterListById(SchemeId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "GetEditedSchemMasterListById", ex);
                throw ex;
            }
        }


        /// <summary>
        /// One POST serves both adding and editing: the whole model bound from the request body
        /// goes unchanged to AddEditScheme and its result is returned in Ok; the controller itself
        /// does no validation.
        /// </summary>
        [HttpPost]
        [Route("AddEditScheme")]
        public IHttpActionResult AddEditScheme(SchemeMasterModel scheme)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterApiController", "AddEditScheme", "Add/Edit Scheme Master", "Step 1");

                _schemeOrclObj = new SchemeMasterOrclBAL();
                return Ok(_schemeOrclObj.AddEditScheme(scheme));
                
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "AddEditScheme", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Deletion runs as a GET, with the scheme id and the acting user id read from the query
        /// string; both go to DeleteSchemeById unchanged.
        /// </summary>
        [HttpGet]
        [Route("DeleteSchemeById")]
        public IHttpActionResult DeleteSchemeById(string id,string userid)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterApiController", "DeleteSchemeById", "Delete Scheme Master by Id", "Step 1");

                _schemeOrclObj = new SchemeMasterOrclBAL();
                return Ok(_schemeOrclObj.DeleteSchemeById(id,userid));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "DeleteSchemeById", ex);
                throw ex;
                               
            }
        }


        /// <summary>
        /// Unlike DeleteSchemeById, no user id is taken; the single id string goes to
        /// BulkDeleteSchemeById without any splitting or parsing here.
        /// </summary>
        [HttpGet]
        [Route("BulkDeleteSchemeById")]
        public IHttpActionResult BulkDeleteSchemeById(string id)
        {
            try
            {
                  CommanCls.informationLog("SchemeMasterApiController", "BulkDeleteSchemeById", "Bulk Delete Scheme Master by Id", "Step 1");

                _schemeOrclObj = new SchemeMasterOrclBAL();
                return Ok(_schemeOrclObj.BulkDeleteSchemeById(id));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "BulkDeleteSchemeById", ex);
                throw ex;                              
            }
        }

        /// <summary>
        /// Returns the created and updated details of one scheme; SchemeID is passed as plain text,
        /// unlike the encrypted account-link ids handled further down.
        /// </summary>
        [Route("GetCreatedNUpatedDateOfSchemeMaster")]
        [HttpGet]
        public IHttpActionResult GetCreatedNUpatedDateOfSchemeMaster(string SchemeID)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterApiController", "GetCreatedNUpatedDateOfSchemeMaster", "Get Created and Updated Date of Scheme Master", "Step 1");
                _schemeOrclObj=new SchemeMasterOrclBAL();
                return Ok(_schemeOrclObj.GetCreatedNUpatedDateOfSchemeMaster(SchemeID));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "GetCreatedNUpatedDateOfSchemeMaster", ex);
                throw ex;              
            }
        }

        /// <summary>
        /// The account property model bound from the request body goes to
        /// InsertUpdateSchemeAccountProperties unchanged, and its result is returned as is.
        /// </summary>
        [HttpPost]
        [Route("InsertUpdateSchemeAccountProperties")]
        public IHttpActionResult InsertUpdateSchemeAccountProperties(SchemeAccountLinkProperty schemeAccountProperties)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterApiController", "InsertUpdateSchemeAccountProperties", "Insert/Update Scheme Account Properties", "Step 1");
                _schemeOrclObj = new SchemeMasterOrclBAL();
                return Ok(_schemeOrclObj.InsertUpdateSchemeAccountProperties(schemeAccountProperties));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "InsertUpdateSchemeAccountProperties", ex);                
                throw ex;
            }
        }

        /// <summary>
        /// Takes the combined schemeAccoutnLinkClass, the same type that
        /// GetSchemeAcccountMasterLink and ResetTree return, and saves it through the BAL.
        /// </summary>
        [HttpPost]
        [Route("InsertUpdateSchemeAccountLinkMaster")]
        public IHttpActionResult InsertUpdateSchemeAccountLinkMaster(schemeAccoutnLinkClass postData)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterApiController", "InsertUpdateSchemeAccountLinkMaster", "Insert/Update Scheme Account Link Master", "Step 1");
                _schemeOrclObj = new SchemeMasterOrclBAL();
                return Ok(_schemeOrclObj.InsertUpdateSchemeAccountLinkMaster(postData));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "InsertUpdateSchemeAccountLinkMaster", ex);               
                throw ex;                
            }
        }
        //GetSchemeAccountProperties
        [HttpGet]
        [Route("GetSchemeAccountProperties")]
        public IHttpActionResult GetSchemeAccountProperties(int customerId)      
         {
            // Unlike GetMaxSchemeAccountLinkPrirority, which takes the customer id as a string,
            // this action binds it as an int, so no conversion happens here.
            try
            {
                CommanCls.informationLog("SchemeMasterApiController", "GetSchemeAccountProperties", "Get Scheme Account Properties by CustomerId", "Step 1");
                _schemeOrclObj = new SchemeMasterOrclBAL();
                return Ok(_schemeOrclObj.GetSchemeAccountProperties(customerId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "GetSchemeAccountProperties", ex);
                throw ex;
            }
           
        }

        /// <summary>
        /// scAcLinkId arrives encrypted: it is decrypted and then parsed with Convert.ToInt32, so
        /// decrypted text that is not a whole number throws a FormatException, which is logged and
        /// rethrown like any other failure.
        /// </summary>
        [HttpGet]
        [Route("GetSchemeAcccountMasterLink")]
        public IHttpActionResult GetSchemeAcccountMasterLink(string scAcLinkId) 
        {
            try
            {
                CommanCls.informationLog("SchemeMasterApiController", "GetSchemeAcccountMasterLink", "Get Scheme Account Master Link by scAcLinkId", "Step 1");
                clsEncr decrypt = new clsEncr();
                int AcLinkID = Convert.ToInt32(decrypt.DecryptStringAES(scAcLinkId));
                _schemeOrclObj=new SchemeMasterOrclBAL();
                return Ok(_schemeOrclObj.GetSchemeAcccountMasterLink(AcLinkID));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "GetSchemeAcccountMasterLink", ex);
                throw ex;
            }
           
        }

        /// <summary>
        /// The same created and updated lookup as for schemes, but for one account link;
        /// ScAccountID is passed as plain text.
        /// </summary>
        [Route("GetCreatedNUpatedDateOfSchemeAccountLink")]
        [HttpGet]
        public IHttpActionResult GetCreatedNUpatedDateOfSchemeAccountLink(string ScAccountID)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterApiController", "GetCreatedNUpatedDateOfSchemeAccountLink", "Get Created and Updated Date of Scheme Account Link", "Step 1");
                _schemeOrclObj = new SchemeMasterOrclBAL();
                return Ok(_schemeOrclObj.GetCreatedNUpatedDateOfSchemeAccountLink(ScAccountID));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "GetCreatedNUpatedDateOfSchemeAccountLink", ex);
                throw ex;                
            }
        }

        /// <summary>
        /// Takes no input; the list of structure types comes straight from GetStructorType.
        /// </summary>
        [Route("GetStructorType")]
        [HttpGet]
        public IHttpActionResult GetStructorType()
        {
            try
            {
                CommanCls.informationLog("SchemeMasterApiController", "GetStructorType", "Get Structor Type", "Step 1");
                _schemeOrclObj = new SchemeMasterOrclBAL();
                return Ok(_schemeOrclObj.GetStructorType());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "GetStructorType", ex);
                throw ex;               
            }
            
        }

        //GetMaxSchemeAccountLinkPrirority
        [HttpGet]
        [Route("GetMaxSchemeAccountLinkPrirority")]
        public IHttpActionResult GetMaxSchemeAccountLinkPrirority(string customerId)
        {
            // Returns the customer's highest link priority as computed by the BAL; the customer id
            // string is not converted or decrypted here.
            try
            {
                CommanCls.informationLog("SchemeMasterApiController", "GetMaxSchemeAccountLinkPrirority", "Get Max Scheme Account Link Prirority by CustomerId", "Step 1");
                _schemeOrclObj = new SchemeMasterOrclBAL();
                return Ok(_schemeOrclObj.GetMaxSchemeAccountLinkPrirority(customerId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "GetMaxSchemeAccountLinkPrirority", ex);
                throw;               
            }
        }
		/// <summary>
		/// Loads the data a link tree should be reset to. The decrypted link id is passed to
		/// GetSchemeAccountLinkIdForResetTree. A non-zero answer names another link record whose
		/// data is loaded, then relabelled with the requested id and marked with status "2". An
		/// answer of 0 loads the requested link itself and leaves its status alone. ResetTreeLable
		/// runs the same lookup to choose its confirmation text.
		/// </summary>
		[HttpGet]
        [Route("ResetTree")]
        public IHttpActionResult ResetTree(string scAccLinkId)
        {
            try
            {

                clsEncr decrypt = new clsEncr();
                int schemeAccountLinkId = Convert.ToInt32(decrypt.DecryptStringAES(scAccLinkId));

                // Starts true and is cleared below when the lookup finds no other record.
                bool isReset = true;
                
                _schemeOrclObj = new SchemeMasterOrclBAL();

                var fetchschemeAccountLinkId = _schemeOrclObj.GetSchemeAccountLinkIdForResetTree(schemeAccountLinkId);
                // 0 means no other record exists for this reset, so the requested link's own data
                // is loaded and isReset turns false.
                if (fetchschemeAccountLinkId == 0)
                {
                    fetchschemeAccountLinkId = schemeAccountLinkId;
                    isReset = false;
                }

                // The new object is replaced by the BAL result on the next statement; only that
                // result is used.
                schemeAccoutnLinkClass response=new schemeAccoutnLinkClass();

                response = _schemeOrclObj.GetSchemeAcccountMasterLink(fetchschemeAccountLinkId);

                // The loaded record may belong to the fetched id, so its own id and every relation
                // detail's scAclinkId are overwritten with the requested id. For example, a
                // request for 15 whose lookup gives 9 returns link 9's data labelled 15 with
                // status "2"; a lookup of 0 returns link 15 with its stored status.
                response.SchemeAccountLink.SchemeAclinkId = schemeAccountLinkId;
                if (isReset)
                {
                    response.SchemeAccountLink.SchemeAccountstatus = "2";
                }
                response.SchemeAccountLinkRelationDetails.ForEach(x => x.scAclinkId = schemeAccountLinkId);
                return Ok(response);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "ResetTree", ex);
                throw;
            }


        }

        /// <summary>
        /// Returns the confirmation text for ResetTree. The text names the last approved change
        /// unless the lookup returns 0 and the link's current status is not "2"; only then does it
        /// name the last saved change. So a lookup of 0 with any status other than "2" gives the
        /// saved wording, and a lookup of 0 with status "2", or any non-zero lookup, keeps the
        /// approved wording.
        /// </summary>
        [HttpGet]
        [Route("ResetTreeLable")]
        public IHttpActionResult ResetTreeLable(string scAcLinkId)
        {
            try
            {
                // Decrypts with the shared decrypt field rather than a local instance; the
                // decrypted text must parse as an int.
                int schemeAccountLinkId =Convert.ToInt32(decrypt.DecryptStringAES(scAcLinkId));

                string message = "Are you sure you want to Reset to last approved change?";
                _schemeOrclObj = new SchemeMasterOrclBAL();
                schemeAccoutnLinkClass response=new schemeAccoutnLinkClass();
                // The link is loaded before the lookup because the status test below reads its
                // SchemeAccountstatus.
                response = _schemeOrclObj.GetSchemeAcccountMasterLink(schemeAccountLinkId);
                var fetchschemeAccountLinkId = _schemeOrclObj.GetSchemeAccountLinkIdForResetTree(schemeAccountLinkId);
                if (fetchschemeAccountLinkId == 0 && response.SchemeAccountLink.SchemeAccountstatus != "2")
                {
                    message = "Are you sure you want to Reset to last saved change?";
                }
                return Ok(message);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "ResetTreeLable", ex);
                throw ;
            }
        }

        /// <summary>
        /// All three query values arrive encrypted and are decrypted in place. The link id and
        /// scheme id are then converted to int, while the user id goes to SweepOnSchemeAccounts as
        /// decrypted text. A value that does not parse throws, and the error is logged and
        /// rethrown.
        /// </summary>
        [HttpGet]
        [Route("SweepOnSchemeAccounts")]
        public IHttpActionResult SweepOnSchemeAccounts(string ScAclinkId, string UserId,string SchemeId)        
        {
            try
            {
                CommanCls.informationLog("SchemeMasterApiController", "SweepOnSchemeAccounts", "Sweep On Scheme Accounts", "Step 1");
                clsEncr decrypt = new clsEncr();
                ScAclinkId = decrypt.DecryptStringAES(ScAclinkId);
                UserId = decrypt.DecryptStringAES(UserId);
                SchemeId = decrypt.DecryptStringAES(SchemeId);
                _schemeOrclObj = new SchemeMasterOrclBAL();

                return Ok(_schemeOrclObj.SweepOnSchemeAccounts(Convert.ToInt32(ScAclinkId), UserId, Convert.ToInt32(SchemeId)));

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "SweepOnSchemeAccounts", ex);
                throw;
            }
        }

		/// <summary>
		/// GET variant that passes the four query strings unchanged to SchemeBulkAuthorize and
		/// writes no information log; no BAL result is returned, so success is an Ok with an empty
		/// string.
		/// </summary>
		[HttpGet]
        [Route("SchemeBulkAuthorize")]
        public IHttpActionResult SchemeBulkAuthorize(string UserId, string SchemeId, string ReviewStatus, string Status)
        {
            try
            {
                _schemeOrclObj = new SchemeMasterOrclBAL();
                _schemeOrclObj.SchemeBulkAuthorize(UserId, SchemeId, ReviewStatus, Status);
                return Ok("");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "SchemeBulkAuthorize", ex);
                throw ex;
               
            }
        }
        //BulkSchemeAuthorize
        [HttpPost]
        [Route("BulkSchemeAuthorize")]
        public IHttpActionResult BulkSchemeAuthorize(List<SchemeMasterModel> schemeList,string userID,string AuthorizeStatus)
        {
            // Web API binds the scheme list from the request body and userID and AuthorizeStatus
            // from the query string. The list overload of SchemeBulkAuthorize does the work, and
            // as in the GET variant the reply is an empty string.
            try
            {
                _schemeOrclObj = new SchemeMasterOrclBAL();
                _schemeOrclObj.SchemeBulkAuthorize(schemeList, userID, AuthorizeStatus);
                return Ok("");
            }
            catch (Exception ex)
            {

                CommanCls.logerrors("SchemeMasterApiController", "BulkHolidayAuthorize", ex);
                throw ex;

            }
        }

        /// <summary>
        /// Passes both the candidate name and the scheme id to the BAL and returns its answer as
        /// is; how the id takes part in the duplicate check is decided there.
        /// </summary>
        [Route("fnDuplicateSchemeName")]
        [HttpGet]
        public IHttpActionResult fnDuplicateSchemeName(string SchemeName,string SchemeId)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterApiController", "fnDuplicateSchemeName", "Check Duplicate Scheme Name", "Step 1");
                _schemeOrclObj = new SchemeMasterOrclBAL();
                return Ok(_schemeOrclObj.fnDuplicateSchemeName(SchemeName,SchemeId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "fnDuplicateSchemeName", ex);
                throw ex;                
            }
        }

        /// <summary>
        /// The scheme id goes unchanged to GetSchemeListForDropdown, which builds the returned
        /// list.
        /// </summary>
        [HttpGet]
        [Route("GetSchemeListForDropdown")]
        public IHttpActionResult GetSchemeListForDropdown(string SchemeId)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterApiController", "GetSchemeListForDropdown", "Get Scheme List For Dropdown", "Step 1");
                _schemeOrclObj = new SchemeMasterOrclBAL();
                return Ok(_schemeOrclObj.GetSchemeListForDropdown(SchemeId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "GetSchemeListForDropdown", ex);
                throw ex;               
            }
        }

        /// <summary>
        /// User and customer ids arrive as plain strings and are neither decrypted nor converted
        /// here.
        /// </summary>
        [HttpGet]
        [Route("GetAcccountListForSchemeParentAccount")]
        public IHttpActionResult GetAcccountListForSchemeParentAccount(string UserId,string CustomerId)            
        {
            try
            {
                CommanCls.informationLog("SchemeMasterApiController", "GetAcccountListForSchemeParentAccount", "Get Account List For Scheme Parent Account", "Step 1");
                
                _schemeOrclObj = new SchemeMasterOrclBAL();
                return Ok(_schemeOrclObj.GetAcccountListForSchemeParentAccount(UserId,CustomerId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "GetAcccountListForSchemeParentAccount", ex);
                throw;                
            }
        }

        //getschemeaccountmasterlinkEdited
        [HttpGet]
        [Route("getschemeaccountmasterlinkEdited")]
        public IHttpActionResult getschemeaccountmasterlinkEdited(string scAcLinkId)
        {
            // Uses the same decryption and int conversion as GetSchemeAcccountMasterLink, but
            // reads through getschemeaccountmasterlinkEdited.
            try
            {
                CommanCls.informationLog("SchemeMasterApiController", "getschemeaccountmasterlinkEdited", "Get Scheme Account Master Link Edited by scAcLinkId", "Step 1");
                clsEncr decrypt = new clsEncr();
                int AcLinkID = Convert.ToInt32(decrypt.DecryptStringAES(scAcLinkId));
                _schemeOrclObj = new SchemeMasterOrclBAL();
                return Ok(_schemeOrclObj.getschemeaccountmasterlinkEdited(AcLinkID));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "getschemeaccountmasterlinkEdited", ex);
                throw ex;
            }
        }

        [HttpPost]
        [Route("ClearTree")]
        public IHttpActionResult ClearTree(SchemeAccountLinkMaster ScAcLinkClass)
        {
            // The posted link master goes to ClearTree and the reply is an Ok with no body; no
            // value from ClearTree is passed back to the caller.
            try
            {
                CommanCls.informationLog("SchemeMasterApiController", "ClearTree", "Clear Tree", "Step 1");
                clsEncr decrypt = new clsEncr();
                _schemeOrclObj = new SchemeMasterOrclBAL();
                _schemeOrclObj.ClearTree(ScAcLinkClass);
                return Ok();

            }

           
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "ClearTree", ex);
                throw ex;
                
            }
        }


		//AddBillToScheme
        [HttpPost]
        [Route("AddBillToScheme")]
        public IHttpActionResult AddBillToScheme(BillModel objBillModel)
        {
            // The bill model from the request body goes unchanged to AddBillToScheme, and its
            // result is returned in Ok.
            try
            {
                CommanCls.informationLog("SchemeMasterApiController", "AddBillToScheme", "Add Bill To Scheme", "Step 1");
                _schemeOrclObj = new SchemeMasterOrclBAL();                               
                return Ok(_schemeOrclObj.AddBillToScheme(objBillModel));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "AddBillToScheme", ex);
                throw ex;
            }
        }

        //GetBillToScheme
        [HttpPost]
        [Route("GetBillToScheme")]
        public IHttpActionResult GetBillToScheme(BillModel objBillModel)
        {
            // Reading is done through a POST: the lookup criteria travel as a full BillModel in
            // the request body.
            try
            {
                CommanCls.informationLog("SchemeMasterApiController", "GetBillToScheme", "Get Bill To Scheme", "Step 1");
                _schemeOrclObj = new SchemeMasterOrclBAL();
                return Ok(_schemeOrclObj.GetBillToScheme(objBillModel));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "GetBillToScheme", ex);
                throw ex;
            }
        }
		

        [HttpPost]
        [Route("PostFile")]
        public string PostFile()
        {
            // Saves the files of a multipart upload into ~/ImportFiles under new unique names. It
            // returns a plain string rather than an action result: the last saved name, null when
            // nothing was saved, or an empty string on any exception.
            try
            {
                string createPath = HttpContext.Current.Server.MapPath("~/ImportFiles/");
                if (!File.Exists(createPath))
                {
                    string subPath = createPath;
                    // CreateDirectory does nothing if the folder already exists, so calling it on
                    // every upload is harmless.
                    System.IO.Directory.CreateDirectory(subPath);
                }
                // Stays null when the request has no files or every file is skipped by the
                // extension check.
                var fileName = (string)null;
                // Get List of uploaded files
                HttpFileCollection httpRequest = HttpContext.Current.Request.Files;

                //  Check if files are available
                if (httpRequest.Count > 0)
                {
                    List<string> filePath = new List<string>();

                    // Interate the uploaded files
                    foreach (string file in httpRequest)
                    {
                        // Enumerating an HttpFileCollection yields the form field names, so each
                        // name is used to fetch its posted file.
                        var postedFile = httpRequest[file];
                        string fName = Path.GetFileNameWithoutExtension(postedFile.FileName);
                        string fExt = Path.GetExtension(postedFile.FileName) ?? "";
                        // Files whose extension CommanCls.IsServerExecutable flags are skipped
                        // without being saved and without any message to the caller.
                        if (CommanCls.IsServerExecutable(fExt))
                        {
                            continue;
                        }
                        // The GUID keeps names unique even for the same file uploaded twice on one
                        // day; for example, report.xlsx is saved as
                        // report_{guid}_{dd-MM-yyyy}.xlsx, with the extension kept last.
                        string fNewName = fName + "_" + System.Guid.NewGuid().ToString() + "_" + DateTime.Now.ToString("dd-MM-yyyy") + fExt;
                        var filePath1 = HttpContext.Current.Server.MapPath("~/ImportFiles/" + fNewName);
                        postedFile.SaveAs(filePath1);
                        filePath.Add(filePath1);
                        // Overwritten on each saved file, so with several uploads only the last
                        // saved name is returned.
                        fileName = fNewName;
                    }
                }
                return fileName;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "PostFile", ex);
                // Errors are logged but not rethrown here; the caller sees an empty string, which
                // is distinct from the null returned when nothing was saved.
                return "";
            }
        }
        #region RGEN-1363
        [HttpGet]
        [Route("GetSchemeReport")]
        public IHttpActionResult GetSchemeReport(string userId, string ULBAccount)
        {
            // Report rows for the user and ULBAccount come straight from GetSchemeReport; neither
            // value is decrypted here.
            try
            {
                CommanCls.informationLog("SchemeMasterApiController", "GetSchemeReport", "Get Scheme Report", "Step 1");
                _schemeOrclObj = new SchemeMasterOrclBAL();
                return Ok(_schemeOrclObj.GetSchemeReport(userId, ULBAccount));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "GetBillToScheme", ex);
                throw ex;
            }
        }
        #endregion
        #region RGEN-1472
        [HttpGet]
        [Route("GetSubSchemeReport")]
        public IHttpActionResult GetSubSchemeReport(string userId, string ULBAccount)
        {
            // Same shape as GetSchemeReport, with the same two plain-text parameters, but reads
            // through GetSubSchemeReport.
            try
            {
                CommanCls.informationLog("SchemeMasterApiController", "GetSubSchemeReport", "Get Sub Scheme Report", "Step 1");
                _schemeOrclObj = new SchemeMasterOrclBAL();
                return Ok(_schemeOrclObj.GetSubSchemeReport(userId, ULBAccount));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeMasterApiController", "GetBillToScheme", ex);
                throw ex;
            }
        }
        #endregion
    }
}
