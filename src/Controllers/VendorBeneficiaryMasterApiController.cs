/*
 * Serves HTTP endpoints for vendor beneficiary records: filtered and paged listing, single-record
 * and audit lookups, export, save, delete and bulk authorization. It also serves bulk upload, a
 * duplicate-account check, location and customer lookup lists, and file uploads to two server
 * folders. Most actions create a new data-layer object inside a try block, pass their query or
 * body arguments straight through, and wrap the result in Ok. On an exception, every action logs
 * it through CommanCls.logerrors and rethrows it, so the failure still reaches the Web API
 * pipeline. PostFile returns a stored file name, and GetAndInsertImportFileData takes a file name
 * to record an import.
 */
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// Every action's route sits under api/VendorBeneficiaryMasterApi, and the class-level
    /// Authorize attribute covers all of them, so unauthenticated requests are refused before any
    /// action body runs.
    /// </summary>
    [RoutePrefix("api/VendorBeneficiaryMasterApi")]
    [Authorize]
    public class VendorBeneficiaryMasterApiController : ApiController
    {
        /// <summary>
        /// Only fnGetAccountDetails assigns this field, and it reads it in the same call; the other
        /// actions use local instances. Web API creates a controller per request, so the value does
        /// not carry from one request to the next.
        /// </summary>
        VendorBeneficiaryMasterOrclBAL _BenefAccountOrclBalObj;
        #region GetBeneficiaryData
        /// <summary>
        /// All filter, paging and sort values arrive as query strings, with only CreatedDate typed,
        /// as a nullable DateTime. They go to GetVendorBeneficiaryData unchanged and in the same
        /// order, so any parsing of PageNo or PageSize and any use of flag happen there.
        /// </summary>
        [HttpGet]
        [Route("GetBeneficiaryData")]
        public IHttpActionResult GetBeneficiaryData(string userId, string BeneficiaryId, string PageNo, string PageSize, string Customername, string BeneficiaryName,
            string BankName, string AccountNumber, string CreatedBy, DateTime? CreatedDate, string RequestType, string Status, string SortOrder, string flag)
        {

            List<VendorBeneficiaryMaster> vendorBeneficiaryMaster = new List<VendorBeneficiaryMaster>();
            try
            {

                VendorBeneficiaryMasterOrclBAL beneficiaryMasterOrclBAL = new VendorBeneficiaryMasterOrclBAL();
                vendorBeneficiaryMaster = beneficiaryMasterOrclBAL.GetVendorBeneficiaryData(userId, BeneficiaryId, PageNo, PageSize, Customername,
            BeneficiaryName, BankName, AccountNumber, CreatedBy, CreatedDate, RequestType, Status, SortOrder, flag);
            }
            catch (Exception ex)
            {
                // The error is logged under the name BeneficiaryMasterApiController, as in most
                // actions here, so log searches need that name rather than this class's name. The
                // exception is then rethrown, not turned into a result.
                CommanCls.logerrors("BeneficiaryMasterApiController", "GetBeneficiaryData", ex);
                throw ex;
            }
            // This returns whatever the data layer produced; a successful call always replaces the
            // empty list assigned at the top.
            return Ok(vendorBeneficiaryMaster);
        }
        #endregion

        #region GetEditedBeneficiaryData
        [HttpGet]
        [Route("GetEditedBeneficiaryData")]
        public IHttpActionResult GetEditedBeneficiaryData(string beneficiaryId, string flag)
        {
            List<VendorBeneficiaryMaster> vendorBeneficiaryMaster = new List<VendorBeneficiaryMaster>();
            try
            {

                VendorBeneficiaryMasterOrclBAL beneficiaryMasterOrclBAL = new VendorBeneficiaryMasterOrclBAL();
                // The beneficiary id and flag are passed through untouched, and the result comes
                // back as a list even though only one id is given.
                vendorBeneficiaryMaster = beneficiaryMasterOrclBAL.GetEditedVendorBeneficiaryData(beneficiaryId, flag);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "GetEditedBeneficiaryData", ex);
                throw ex;
            }
            return Ok(vendorBeneficiaryMaster);
        }
        #endregion

        #region GetBeneficiaryListForExport
        [HttpGet]
        [Route("GetBeneficiaryListForExport")]
        public IHttpActionResult GetBeneficiaryListForExport(string UserId)
        {
            try
            {
                VendorBeneficiaryMasterOrclBAL beneficiaryMasterOrclBAL = new VendorBeneficiaryMasterOrclBAL();
                // This returns the export rows for the given user directly, with no local copy
                // kept.
                return Ok(beneficiaryMasterOrclBAL.GetVendorBeneficiaryListForExport(UserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "GetBeneficiaryListForExport", ex);
                throw ex;
            }

        }
        #endregion

        #region BulkBeneficiaryAuthorize
        [HttpPost]
        [Route("BulkBeneficiaryAuthorize")]
        public IHttpActionResult BulkBeneficiaryAuthorize(List<VendorBeneficiaryMaster> listBeneficiary, string UserID, string AuthorizeStatus)
        {
            // The UserID arrives encrypted: it is decrypted with clsEncr.DecryptStringAES only for
            // CheckSignedInUser. That check runs before the try block, so anything it throws skips
            // the logging below. The data layer receives the still-encrypted UserID.
            CommanCls.CheckSignedInUser(new DAL.clsEncr().DecryptStringAES(UserID));
            try
            {
                VendorBeneficiaryMasterOrclBAL beneficiaryMasterOrclBAL = new VendorBeneficiaryMasterOrclBAL();
                // AuthorizeStatus is applied to the whole posted list in one call. On success the
                // body is an empty string, so the caller gets no per-record outcome.
                beneficiaryMasterOrclBAL.VendorBeneficiaryMasterBulkAuthorize1(listBeneficiary, UserID, AuthorizeStatus);
                return Ok("");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "BulkBeneficiaryAuthorize", ex);
                throw ex;
            }

        }
        #endregion

        #region DeleteBeneficiaryMasterById
        /// <summary>
        /// Deletion is exposed as a GET that takes the record id and the acting user as query
        /// strings, and the data layer's return value is passed back as it is.
        /// </summary>
        [HttpGet]
        [Route("DeleteBeneficiaryMasterById")]
        public IHttpActionResult DeleteBeneficiaryMasterById(string id, string loggedinUserId)
        {
            try
            {
                VendorBeneficiaryMasterOrclBAL beneficiaryMasterOrclBAL = new VendorBeneficiaryMasterOrclBAL();
                return Ok(beneficiaryMasterOrclBAL.DeleteVendorBeneficiaryMasterById(id, loggedinUserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "DeleteBeneficiaryMasterById", ex);
                throw;
            }
        }
        #endregion

        #region GetCreatedNUpdatedBeneficiaryMaster
        [HttpGet]
        [Route("GetCreatedNUpdatedBeneficiaryMaster")]
        public IHttpActionResult GetCreatedNUpdatedBeneficiaryMaster(string BeneficiaryId)
        {
            List<VendorBeneficiaryCreatedUpdated> vendorBeneficiaryCreatedUpdated = new List<VendorBeneficiaryCreatedUpdated>();
            try
            {
                VendorBeneficiaryMasterOrclBAL beneficiaryMasterOrclBAL = new VendorBeneficiaryMasterOrclBAL();
                // This fetches the created and updated history rows for one beneficiary id.
                vendorBeneficiaryCreatedUpdated = beneficiaryMasterOrclBAL.GetCreatedNUpdatedVendorBeneficiaryMaster(BeneficiaryId);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "GetCreatedNUpdatedBeneficiaryMaster", ex);
                throw ex;
            }
            return Ok(vendorBeneficiaryCreatedUpdated);
        }
        #endregion

        #region SaveBeneficiaryMasterDetails
        [HttpPost]
        [Route("SaveBeneficiaryMasterDetails")]
        public IHttpActionResult SaveBeneficiaryMasterDetails(VendorBeneficiaryMaster data)
        {

            try
            {
                VendorBeneficiaryMasterOrclBAL beneficiaryMasterOrclBAL = new VendorBeneficiaryMasterOrclBAL();
                // The object the data layer returns replaces the posted one, so any values that
                // method sets on the record reach the caller.
                data = beneficiaryMasterOrclBAL.SaveVendorBeneficiaryMasterDetails(data);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "SaveBeneficiaryMasterDetails", ex);
                throw ex;
            }
            return Ok(data);
        }
        #endregion

        #region GetStateCodeList
        [HttpGet]
        [Route("GetStateCodeList")]
        public IHttpActionResult GetStateCodeList()
        {
            try
            {
                VendorBeneficiaryMasterOrclBAL stateOrcObj = new VendorBeneficiaryMasterOrclBAL();
                // The state list needs no input and is returned as the data layer builds it.
                return Ok(stateOrcObj.GetStateCodeList());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "GetStateCodeList", ex);
                throw;
            }

        }
        #endregion

        #region GetDistrictCodeList
        [HttpGet]
        [Route("GetDistrictCodeList")]
        public IHttpActionResult GetDistrictCodeList(string statelgdcode)
        {
            try
            {
                VendorBeneficiaryMasterOrclBAL districtOrcObj = new VendorBeneficiaryMasterOrclBAL();
                // Districts are looked up by the statelgdcode query value. The block and panchayat
                // actions below have the same shape, with distLGD and blockLGD as their inputs.
                return Ok(districtOrcObj.GetDistrictCodeList(statelgdcode));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "GetDistrictCodeList", ex);
                throw;
            }

        }
        #endregion

        #region GetBlockCodeList
        [HttpGet]
        [Route("GetBlockCodeList")]
        public IHttpActionResult GetBlockCodeList(string distLGD)
        {
            try
            {
                VendorBeneficiaryMasterOrclBAL blockOrcObj = new VendorBeneficiaryMasterOrclBAL();
                return Ok(blockOrcObj.GetBlockCodeList(distLGD));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "GetBlockCodeList", ex);
                throw;
            }

        }
        #endregion

        #region GetPanchayatCodeList
        [HttpGet]
        [Route("GetPanchayatCodeList")]
        public IHttpActionResult GetPanchayatCodeList(string blockLGD)
        {
            try
            {
                VendorBeneficiaryMasterOrclBAL panchayatOrcObj = new VendorBeneficiaryMasterOrclBAL();
                return Ok(panchayatOrcObj.GetPanchayatCodeList(blockLGD));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "GetPanchayatCodeList", ex);
                throw;
            }

        }
        #endregion

        #region GetCustomerListForBenef
        [HttpGet]
        [Route("GetCustomerListForBenef")]
        public IHttpActionResult GetCustomerListForBenef(string userId)
        {
            try
            {
                VendorBeneficiaryMasterOrclBAL customerOrcObj = new VendorBeneficiaryMasterOrclBAL();
                // This returns the customers available to the given user for choosing a
                // beneficiary's customer.
                return Ok(customerOrcObj.GetCustomerListForBenef(userId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "GetCustomerListForBenef", ex);
                throw ex;
            }

        }
        #endregion

        #region UploadBeneficiaryFromService
        [Route("UploadBeneficiaryFromService")]
        [HttpPost]
        public IHttpActionResult UploadBeneficiaryFromService(List<VendorUploadBeneficiaryMaster> uploadBenef, string headerColumns, string UserId, string FileName, int importId)
        {
            try
            {
                VendorBeneficiaryMasterOrclBAL beneficiaryMasterOrclBAL = new VendorBeneficiaryMasterOrclBAL();
                // Web API's default binding takes the row list from the body, and headerColumns,
                // UserId, FileName and importId from the query string. All of them go to
                // UploadBeneficiaryFromService in one call, and its result is returned.
                return Ok(beneficiaryMasterOrclBAL.UploadBeneficiaryFromService(uploadBenef, headerColumns, UserId, FileName, importId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "UploadBeneficiaryFromService", ex);
                throw ex;
            }

        }
        #endregion

        #region  IFBENEFICIARYEXISTS
        [Route("IFBENEFICIARYEXISTS")]
        [HttpGet]
        public IHttpActionResult IFBENEFICIARYEXISTS(string BankAccountNumber, int CustomerId, string IFSCCode)
        {
            try
            {
                // Unlike the other actions, this check uses BeneficiaryMasterOrclBAL rather than
                // the vendor class, passing it the account number, customer id and IFSC code.
                BeneficiaryMasterOrclBAL beneficiaryMasterOrclBAL = new BeneficiaryMasterOrclBAL();
                return Ok(beneficiaryMasterOrclBAL.IFBENEFICIARYEXISTS(BankAccountNumber, CustomerId, IFSCCode));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "IFBENEFICIARYEXISTS", ex);
                throw ex;
            }

        }
        #endregion

        #region PostFile
        [Route("PostFile")]
        [HttpPost]
        public string PostFile()
        {
            try
            {
                // This resolves the ImportFiles folder under the application root to a physical
                // path.
                string fileSaveLocation = HttpContext.Current.Server.MapPath("~/ImportFiles/");

                // The folder is created whenever this check is false. Directory.CreateDirectory
                // leaves an existing folder as it is, so repeated calls are harmless.
                if (!File.Exists(fileSaveLocation))
                {
                    Directory.CreateDirectory(fileSaveLocation);
                }
                // This stays null when no files are sent or every file is skipped, and the caller
                // then gets null back.
                string fileName = null;
                HttpRequest request = HttpContext.Current.Request;
                if (request.Files.Count > 0)
                {
                    // Iterating request.Files yields the form field keys, and each key fetches its
                    // posted file.
                    foreach (string file in request.Files)
                    {
                        HttpPostedFile postedFile = request.Files[file];
                        string name = System.IO.Path.GetFileNameWithoutExtension(postedFile.FileName);
                        string extension = System.IO.Path.GetExtension(postedFile.FileName);
                        // A file whose extension makes CommanCls.IsServerExecutable return true is
                        // skipped without an error and leaves nothing in the result.
                        if (CommanCls.IsServerExecutable(extension))
                        {
                            continue;
                        }
                        // A GUID and the day-month-year go between the base name and the
                        // extension, so report.xlsx becomes report_<guid>_<dd-MM-yyyy>.xlsx. Two
                        // uploads with the same name therefore do not overwrite each other.
                        string new_FileName = name + "_" + Guid.NewGuid().ToString() + "_" + DateTime.Now.ToString("dd-MM-yyyy") + extension;
                        string filepath = HttpContext.Current.Server.MapPath("~/ImportFiles/" + new_FileName);
                        postedFile.SaveAs(filepath);
                        // This is overwritten on each pass, so when several files are sent only
                        // the last saved name is returned.
                        fileName = new_FileName;
                    }
                }
                return fileName;
            }
            catch (Exception ex)
            {
                // This action logs under BenefApiController, not the name most other actions use.
                CommanCls.logerrors("BenefApiController", "PostFile", ex);
                throw;
            }
        }
        #endregion

        #region GetAndInsertImportFileData
        [Route("GetAndInsertImportFileData")]
        [HttpGet]
        public IHttpActionResult GetAndInsertImportFileData(string userId, string fileName)
        {
            try
            {
                ImportOracBAL importOrclBal = new ImportOracBAL();
                // This records the import of fileName for the user under the Beneficiaries module
                // name. The read below runs after this insert and uses the same user and module
                // name.
                importOrclBal.InsertImportData(fileName, userId, "Beneficiaries", null, null, null);
                DataTable dismissOrclBal = importOrclBal.GetImportFileData(userId, "Beneficiaries");
                // The DataTable is returned as it is and serialized by the configured formatter.
                return Ok(dismissOrclBal);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefApiController", "GetAndInsertImportFileData", ex);
                throw ex;
            }

        }
        #endregion

        #region PostOfficeOrderFile
        [Route("PostOfficeOrderFile")]
        [HttpPost]
        public List<string> PostOfficeOrderFile()
        {
            // Each saved file adds two entries: the client's original file name, then the full
            // server path it was stored at. For example, a.pdf gives [a.pdf,
            // <root>\AffidavitFile\a_<guid>_<dd-MM-yyyy>.pdf]. Skipped files add nothing.
            List<string> list = new List<string>();
            try
            {
                HttpRequest request = HttpContext.Current.Request;
                // The folder is created on every call, and CreateDirectory leaves an existing
                // folder untouched.
                Directory.CreateDirectory(HttpContext.Current.Server.MapPath("~/AffidavitFile/"));
                if (request.Files.Count > 0)
                {
                    foreach (string file in request.Files)
                    {
                        HttpPostedFile postedFile = request.Files[file];
                        string name = System.IO.Path.GetFileNameWithoutExtension(postedFile.FileName);
                        string extension = System.IO.Path.GetExtension(postedFile.FileName);
                        if (CommanCls.IsServerExecutable(extension))
                        {
                            continue;
                        }
                        string new_FileName = name + "_" + Guid.NewGuid().ToString() + "_" + DateTime.Now.ToString("dd-MM-yyyy") + extension;
                        string filepath = HttpContext.Current.Server.MapPath("~/AffidavitFile/" + new_FileName);
                        postedFile.SaveAs(filepath);
                        // The original name is added here, not new_FileName, so a caller pairs
                        // each even entry with the path after it to find the stored file.
                        list.Add(postedFile.FileName);
                        list.Add(filepath);
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                // This action logs under BenefController.
                CommanCls.logerrors("BenefController", "PostOfficeOrderFile", ex);
                throw ex;
            }
        }
        #endregion

        #region fnGetAccountDetails
        [HttpGet]
        [Route("fnGetAccountDetails")]
        public IHttpActionResult fnGetAccountDetails(string accountNumber)
        {
            try
            {
                _BenefAccountOrclBalObj = new VendorBeneficiaryMasterOrclBAL();
                // This returns the account details that the data layer finds for the given account
                // number.
                return Ok(_BenefAccountOrclBalObj.fnGetAccountDetails(accountNumber));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "fnGetAccountDetails", ex);
                throw;
            }

        }
        #endregion
    }
}
