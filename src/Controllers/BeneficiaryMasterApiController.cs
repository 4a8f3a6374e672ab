/*
 * Exposes beneficiary master operations as authorized Web API endpoints under the
 * api/BeneficiaryMasterApi prefix. Most actions create a fresh BeneficiaryMasterOrclBAL (or
 * ImportOracBAL), pass their query-string or body arguments straight through, and wrap the result
 * in Ok. On failure, the action logs the exception through CommanCls.logerrors, tagged with a
 * controller name and the action name, and then rethrows it; PostFile instead returns a message
 * string. The bulk-authorize and delete actions first decrypt the caller's user id and check it
 * with CommanCls.CheckSignedInUser. The two upload actions save posted files under ImportFiles or
 * AffidavitFile, adding a GUID and the current date to each name.
 */
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Results;

namespace LMSBankApi.Controllers
{
    [RoutePrefix("api/BeneficiaryMasterApi")]
    [Authorize]
    public class BeneficiaryMasterApiController : ApiController
    {
        /// <summary>
        /// Shared field assigned by the export, bulk-authorize and account-details actions just
        /// before use, so it carries nothing from one call to the next; the other actions declare a
        /// local of the same name that hides it.
        /// </summary>
        BeneficiaryMasterOrclBAL _BenefAccountOrclBalObj;
        [HttpGet]
        [Route("GetBeneficiaryData")]
        public IHttpActionResult GetBeneficiaryData(string userId, string BeneficiaryId, string PageNo, string PageSize, string Customername, string BeneficiaryName, string BankName, string AccountNumber, string CreatedBy, DateTime? CreatedDate, string RequestType, string Status, string SortOrder, String flag)
        {
            // Starts empty but is replaced by the BAL result; on failure the method rethrows, so
            // the caller gets an error rather than this empty list.
            List<BeneficiaryMaster> list = new List<BeneficiaryMaster>();
            try
            {
                BeneficiaryMasterOrclBAL _BenefAccountOrclBalObj = new BeneficiaryMasterOrclBAL();
                // Paging, sorting and filter values travel as strings exactly as bound from the
                // query string; CreatedDate is nullable, so an omitted date reaches the BAL as
                // null.
                list = _BenefAccountOrclBalObj.GetBeneficiaryData(userId, BeneficiaryId, PageNo, PageSize, Customername, BeneficiaryName, BankName, AccountNumber, CreatedBy, CreatedDate, RequestType, Status, SortOrder, flag);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "GetBeneficiaryData", ex);
                throw ex;
            }
            return Ok(list);
        }


        [HttpGet]
        [Route("GetEditedBeneficiaryData")]
        public IHttpActionResult GetEditedBeneficiaryData(string beneficiaryId, String flag)
        {
            // Replaced by the BAL result for the given beneficiary id and flag; never returned
            // empty on failure, because the catch rethrows.
            List<BeneficiaryMaster> list = new List<BeneficiaryMaster>();
            try
            {
                BeneficiaryMasterOrclBAL _BenefAccountOrclBalObj = new BeneficiaryMasterOrclBAL();
                // The flag argument is forwarded untouched, so any meaning it has is decided
                // inside the BAL.
                list = _BenefAccountOrclBalObj.GetEditedBeneficiaryData(beneficiaryId, flag);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "GetEditedBeneficiaryData", ex);
                throw ex;
            }
            return Ok(list);
        }

        [HttpGet]
        [Route("GetBeneficiaryListForExport")]
        public IHttpActionResult GetBeneficiaryListForExport(string UserId)
        {
            List<BeneficiaryMaster> _listBenef = new List<BeneficiaryMaster>();
            try
            {
                // Assigns the shared field rather than a local, then returns inside the try so the
                // catch only logs and rethrows.
                _BenefAccountOrclBalObj = new BeneficiaryMasterOrclBAL();
                _listBenef = _BenefAccountOrclBalObj.GetBeneficiaryListForExport(UserId);
                return Ok(_listBenef);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "GetBeneficiaryListForExport", ex);

                throw ex;
            }

        }

        [HttpPost]
        [Route("BulkBeneficiaryAuthorize")]
        public IHttpActionResult BulkBeneficiaryAuthorize(List<BeneficiaryMaster> listBeneficiary, string UserID, string AuthorizeStatus)
        {
            // Runs before the try, so if decryption or the signed-in check throws, the error is
            // not logged by this action and no authorization is attempted.
            CommanCls.CheckSignedInUser(new DAL.clsEncr().DecryptStringAES(UserID));
            try
            {
                _BenefAccountOrclBalObj = new BeneficiaryMasterOrclBAL();
                // The BAL receives UserID still in its encrypted form; only the check above uses
                // the decrypted value.
                _BenefAccountOrclBalObj.BeneficiaryMasterBulkAuthorize1(listBeneficiary, UserID, AuthorizeStatus);
                // The response body is an empty string; success is signalled only by the status.
                return Ok("");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "BulkBeneficiaryAuthorize", ex);
                throw ex;
            }

        }

        [HttpGet]
        [Route("DeleteBeneficiaryMasterById")]
        public IHttpActionResult DeleteBeneficiaryMasterById(string id, string loggedinUserId)
        {
            // Same guard as the bulk authorize: the decrypted id is checked first, outside the
            // try, while the BAL below is given the encrypted loggedinUserId.
            CommanCls.CheckSignedInUser(new DAL.clsEncr().DecryptStringAES(loggedinUserId));
            try
            {
                BeneficiaryMasterOrclBAL _benfobj = new BeneficiaryMasterOrclBAL();
                // The string the BAL returns is sent back as is, so the caller reads the delete
                // outcome from this text.
                string result = _benfobj.DeleteBeneficiaryMasterById(id, loggedinUserId);
                return Ok(result);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "DeleteBeneficiaryMasterById", ex);
                // Bare throw rethrows after logging while keeping the original stack trace.
                throw;
            }
        }

        [HttpGet]
        [Route("GetCreatedNUpdatedBeneficiaryMaster")]
        public IHttpActionResult GetCreatedNUpdatedBeneficiaryMaster(string BeneficiaryId)
        {
            // Holds created and updated records for one beneficiary; it is replaced by the BAL
            // result before being returned.
            List<BeneficiaryCreatedUpdated> _createdNupdatedBeneficiaryList = new List<BeneficiaryCreatedUpdated>();
            try
            {
                BeneficiaryMasterOrclBAL _BeneficiaryMasterOrclBalObj = new BeneficiaryMasterOrclBAL();
                _createdNupdatedBeneficiaryList = _BeneficiaryMasterOrclBalObj.GetCreatedNUpdatedBeneficiaryMaster(BeneficiaryId);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "GetCreatedNUpdatedBeneficiaryMaster", ex);
                throw ex;
            }
            return Ok(_createdNupdatedBeneficiaryList);
        }

        [HttpPost]
        [Route("SaveBeneficiaryMasterDetails")]
        public IHttpActionResult SaveBeneficiaryMasterDetails(BeneficiaryMaster data)
        {

            try
            {
                BeneficiaryMasterOrclBAL _BenefAccountOrclBalObj = new BeneficiaryMasterOrclBAL();
                // The posted object is overwritten with what the BAL returns, so the response
                // reflects the saved state as the BAL reports it, not the request body.
                data = _BenefAccountOrclBalObj.SaveBeneficiaryMasterDetails(data);

            }
            catch (Exception ex)
            {

                CommanCls.logerrors("BeneficiaryMasterApiController", "SaveBeneficiaryMasterDetails", ex);
                throw ex;
            }
            return Ok(data);
        }

        /// <summary>
        /// First of four lookups that narrow a location step by step: states take no input,
        /// districts take a state LGD code, blocks a district code and panchayats a block code.
        /// </summary>
        [HttpGet]
        [Route("GetStateCodeList")]
        public IHttpActionResult GetStateCodeList()
        {
            try
            {
                BeneficiaryMasterOrclBAL _BeneficiaryMasterOrclBalObj = new BeneficiaryMasterOrclBAL();
                // The empty list is discarded at once by the assignment that follows.
                List<BeneficiaryStatelist> _beneficiaryStatelistList = new List<BeneficiaryStatelist>();
                _beneficiaryStatelistList = _BeneficiaryMasterOrclBalObj.GetStateCodeList();
                return Ok(_beneficiaryStatelistList);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "GetStateCodeList", ex);
                throw;
            }
        }

        [HttpGet]
        [Route("GetDistrictCodeList")]
        public IHttpActionResult GetDistrictCodeList(string statelgdcode)
        {
            try
            {
                BeneficiaryMasterOrclBAL _BeneficiaryMasterOrclBalObj = new BeneficiaryMasterOrclBAL();
                List<BeneficiaryDistrictlist> _beneficiaryDistrictlistList = new List<BeneficiaryDistrictlist>();
                // Whatever the BAL returns for the given state code is sent back unchanged,
                // including an empty list.
                _beneficiaryDistrictlistList = _BeneficiaryMasterOrclBalObj.GetDistrictCodeList(statelgdcode);
                return Ok(_beneficiaryDistrictlistList);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "GetDistrictCodeList", ex);
                throw;
            }
        }

        [HttpGet]
        [Route("GetBlockCodeList")]
        public IHttpActionResult GetBlockCodeList(string distLGD)
        {
            try
            {
                BeneficiaryMasterOrclBAL _BeneficiaryMasterOrclBalObj = new BeneficiaryMasterOrclBAL();
                List<BeneficiaryBlocklist> _beneficiaryBlocklistList = new List<BeneficiaryBlocklist>();
                // Filters blocks by the district code passed in distLGD.
                _beneficiaryBlocklistList = _BeneficiaryMasterOrclBalObj.GetBlockCodeList(distLGD);
                return Ok(_beneficiaryBlocklistList);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "GetBlockCodeList", ex);
                throw;
            }
        }

        [HttpGet]
        [Route("GetPanchayatCodeList")]
        public IHttpActionResult GetPanchayatCodeList(string blockLGD)
        {
            try
            {
                BeneficiaryMasterOrclBAL _BeneficiaryMasterOrclBalObj = new BeneficiaryMasterOrclBAL();
                List<BeneficiaryPanchayatList> _beneficiaryPanchayatListList = new List<BeneficiaryPanchayatList>();
                // Filters panchayats by the block code passed in blockLGD.
                _beneficiaryPanchayatListList = _BeneficiaryMasterOrclBalObj.GetPanchayatCodeList(blockLGD);
                return Ok(_beneficiaryPanchayatListList);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "GetPanchayatCodeList", ex);
                throw;
            }
        }

        [HttpGet]
        [Route("GetCustomerListForBenef")]
        public IHttpActionResult GetCustomerListForBenef(string userId)
        {
            List<BeneficiaryMasterCustomerList> list = new List<BeneficiaryMasterCustomerList>();
            try
            {
                BeneficiaryMasterOrclBAL _BenefAccountOrclBalObj = new BeneficiaryMasterOrclBAL();
                // Returns the customers the BAL associates with userId, for choosing the owner of
                // a beneficiary.
                list = _BenefAccountOrclBalObj.GetCustomerListForBenef(userId);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "GetCustomerListForBenef", ex);
                throw ex;
            }
            return Ok(list);
        }


        [Route("UploadBeneficiaryFromService")]
        [HttpPost]
        public IHttpActionResult UploadBeneficiaryFromService(List<UploadBeneficiaryMaster> uploadBenef, string headerColumns, string UserId, string FileName, int importId)
        {
            try
            {
                BeneficiaryMasterOrclBAL oracleStoreproc = new BeneficiaryMasterOrclBAL();
                // Header columns, file name and import id are forwarded with the rows, and the BAL
                // result is returned directly.
                return Ok(oracleStoreproc.UploadBeneficiaryFromService(uploadBenef, headerColumns, UserId, FileName, importId));

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "UploadBeneficiaryFromService", ex);

                throw ex;
            }

        }

        /// <summary>
        /// Route and method names keep their upper-case form, so callers must use
        /// IFBENEFICIARYEXISTS exactly.
        /// </summary>
        [Route("IFBENEFICIARYEXISTS")]
        [HttpGet]
        public IHttpActionResult IFBENEFICIARYEXISTS(string BankAccountNumber, int CustomerId, string IFSCCode)
        {
            try
            {
                BeneficiaryMasterOrclBAL oracleStoreproc = new BeneficiaryMasterOrclBAL();
                // The existence check is keyed on account number, customer id and IFSC code
                // together; the BAL answer is passed back unchanged.
                return Ok(oracleStoreproc.IFBENEFICIARYEXISTS(BankAccountNumber, CustomerId, IFSCCode));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "IFBENEFICIARYEXISTS", ex);
                throw ex;
            }
        }

        [HttpPost]
        [Route("PostFile")]
        public string PostFile()
        {
            try
            {
                // Resolves the virtual ~/ImportFiles/ folder to a physical path on the server.
                var Data = HttpContext.Current.Server.MapPath("~/ImportFiles/");

                // File.Exists returns false for a directory path, so CreateDirectory runs on every
                // call; it leaves an existing folder as it is.
                if (!System.IO.File.Exists(Data))
                {
                    var p = Data;
                    System.IO.Directory.CreateDirectory(p);
                }

                // Stays null when the request has no files or every file is skipped, so the caller
                // then receives null.
                string result = null;

                var httpRequest = HttpContext.Current.Request;
                //Upload Files 
                if (httpRequest.Files.Count > 0)
                {
                    var docfiles = new List<string>();
                    foreach (string file in httpRequest.Files)
                    {
                        var postedFile = httpRequest.Files[file];

                        string filenameoriginal = Path.GetFileNameWithoutExtension(postedFile.FileName);
                        string extension = System.IO.Path.GetExtension(postedFile.FileName);
                        // Files whose extension CommanCls flags as server-executable are skipped
                        // without saving and without any message.
                        if (CommanCls.IsServerExecutable(extension))
                            continue;
                        // For an upload named report.xlsx this yields
                        // report_{guid}_dd-MM-yyyy.xlsx; the GUID keeps same-day uploads of one
                        // name from overwriting each other.
                        string filename = filenameoriginal + '_' + Guid.NewGuid().ToString() + '_' + DateTime.Now.ToString("dd-MM-yyyy") + extension;


                        var filePath = HttpContext.Current.Server.MapPath("~/ImportFiles/" + filename);
                        postedFile.SaveAs(filePath);
                        docfiles.Add(filePath);

                        // With several files, each iteration overwrites result, so only the last
                        // saved name is returned.
                        result = filename;
                    }
                }
                return result;

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefApiController", "PostFile", ex);

                // Errors are logged and turned into this fixed message, returned in place of a
                // file name, so the response does not signal failure through an exception.
                return "Something went wrong";
            }

        }

        [Route("GetAndInsertImportFileData")]
        [HttpGet]
        public IHttpActionResult GetAndInsertImportFileData(string userId, string fileName)
        {
            try
            {
                ImportOracBAL oracleStoreproc = new ImportOracBAL();

                // Records an import of type Beneficiaries for the given file and user, passing
                // null for the three remaining arguments.
                int i = oracleStoreproc.InsertImportData(fileName, userId, "Beneficiaries", null, null, null);

                // Reads back the import data for the same user and the Beneficiaries type, after
                // the insert above.
                var data = oracleStoreproc.GetImportFileData(userId, "Beneficiaries");
                return Ok(data);

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefApiController", "GetAndInsertImportFileData", ex);

                throw ex;
            }
        }

        [HttpPost]
        [Route("PostOfficeOrderFile")]
        public List<string> PostOfficeOrderFile()
        {
            // Receives two entries for each saved file, original name then full server path, so
            // two uploads give four entries in that order.
            List<string> strFormSetResult = new List<string>();
            try
            {
                string result = string.Empty;
                string filename = null;

                var httpRequest = HttpContext.Current.Request;
                if (httpRequest.Files.Count > 0)
                {
                    var docfiles = new List<string>();
                    foreach (string file in httpRequest.Files)
                    {
                        var postedFile = httpRequest.Files[file];

                        string filenameoriginal = Path.GetFileNameWithoutExtension(postedFile.FileName);
                        string extension = System.IO.Path.GetExtension(postedFile.FileName);
                        // Executable extensions are skipped just as in PostFile, so a skipped file
                        // adds no entries to the result.
                        if (CommanCls.IsServerExecutable(extension))
                            continue;
                        string time = System.DateTime.Now.ToString("dd-MM-yyyy");
                        string guid = System.Guid.NewGuid().ToString();
                        // Same naming pattern as PostFile: the original name, a GUID and the
                        // current day joined by underscores, keeping the extension.
                        string filenamecombo = filenameoriginal + '_' + guid + '_' + time + extension;
                        string filePath = HttpContext.Current.Server.MapPath("~/AffidavitFile/" + filenamecombo);
                        // Creates the AffidavitFile folder when needed; the call leaves an
                        // existing folder as it is, so repeating it for each file has no further
                        // effect.
                        Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                        postedFile.SaveAs(filePath);
                        docfiles.Add(filePath);
                        filename = filenamecombo;
                        // The client-supplied name is returned here, not the generated one; the
                        // generated name appears only inside the path that follows.
                        strFormSetResult.Add(postedFile.FileName); //return File Name
                        strFormSetResult.Add(filePath); //return File path


                    }
                }
                // Returns an empty list when no file was posted or all were skipped.
                return strFormSetResult;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefController", "PostOfficeOrderFile", ex);
                throw ex;
            }

        }

        [Route("fnGetAccountDetails")]
        [HttpGet]
        public IHttpActionResult fnGetAccountDetails(string accountNumber)
        {
            try
            {
                _BenefAccountOrclBalObj = new BeneficiaryMasterOrclBAL();
                // The account number is passed to the BAL and its details are returned as is; any
                // exception is logged and rethrown with its stack intact.
                return Ok(_BenefAccountOrclBalObj.fnGetAccountDetails(accountNumber));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiController", "fnGetAccountDetails", ex);
                throw;

            }
        }


    }
}
