/*
 * Exposes authenticated HTTP endpoints for verifying batches of transactions and their
 * office-order files. Each action builds a new PPAVerificationService and wraps its return value
 * in a 200 OK. The endpoints fetch a user's batch numbers, load a batch's transactions, submit,
 * approve or reject them, and upload or fetch the office-order file by batch id. The two upload
 * actions read multipart files straight from HttpContext.Current rather than from parameters, and
 * save each allowed file under a unique generated name. Every action logs any exception through
 * CommanCls.logerrors and then rethrows it, so the failure still reaches the Web API pipeline.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Http;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// All routes sit under api/PPAVerification, and the class-level Authorize attribute requires
    /// an authenticated caller for every action.
    /// </summary>
    [RoutePrefix("api/PPAVerification")]
    [Authorize]
    public class PPAVerificationController : ApiController
    {

        private clsEncr decrypt = new clsEncr();

        public PPAVerificationController()
        {

        }
       

        [HttpGet]
        [Route("GetBatchNumber")]
        public IHttpActionResult GetBatchNumber(string UserId)
        {
            // A fresh service is created per request, so no state carries over between calls;
            // whatever it returns, null included, becomes the OK body.
            try
            {
                PPAVerificationService ObjPPAVerificationService = new PPAVerificationService();                
                return Ok(ObjPPAVerificationService.GetBatchNumber(UserId));
            }
            catch (Exception ex)
            {
                // The bare throw keeps the original stack trace while still letting Web API turn
                // the exception into an error response.
                CommanCls.logerrors("PPAVerificationController", "GetBatchNumber", ex);
                throw;
            }
        }

        [HttpGet]
        [Route("GetTransactionDataViaBatchId")]
        public IHttpActionResult GetTransactionDataViaBatchId(string BatchId, string UserId)
        {
            try
            {
                PPAVerificationService ObjPPAVerificationService = new PPAVerificationService();
                return Ok(ObjPPAVerificationService.GetTransactionDataViaBatchId(BatchId, UserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PPAVerificationController", "GetTransactionDataViaBatchId", ex);
                throw;
            }
        }

        /// <summary>
        /// The list is bound from the request body and handed to the service as is, so a null or
        /// empty list gets whatever handling the service gives it.
        /// </summary>
        [HttpPost]
        [Route("SubmitForApproval")]
        public IHttpActionResult SubmitForApproval(List<BatchTransactionModel> LstBatchTransactionModel)
        {
            try
            {
                PPAVerificationService ObjPPAVerificationService = new PPAVerificationService();
                return Ok(ObjPPAVerificationService.SubmitForApproval(LstBatchTransactionModel));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PPAVerificationController", "SubmitForApproval", ex);
                throw;
            }
        }
        /// <summary>
        /// Approve and reject take the same view-model type and differ only in which service method
        /// receives it.
        /// </summary>
        [HttpPost]
        [Route("ApproveBatchTransaction")]
        public IHttpActionResult ApproveBatchTransaction(BatchTransactionModelVM ObjBatchTransactionModelVM)
        {
            try
            {
                PPAVerificationService ObjPPAVerificationService = new PPAVerificationService();
                return Ok(ObjPPAVerificationService.ApproveBatchTransaction(ObjBatchTransactionModelVM));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PPAVerificationController", "ApproveBatchTransaction", ex);
                throw;
            }
        }

        [HttpPost]
        [Route("RejectBatchTransaction")]
        public IHttpActionResult RejectBatchTransaction(BatchTransactionModelVM ObjBatchTransactionModelVM)
        {
            try
            {
                PPAVerificationService ObjPPAVerificationService = new PPAVerificationService();
                return Ok(ObjPPAVerificationService.RejectBatchTransaction(ObjBatchTransactionModelVM));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PPAVerificationController", "RejectBatchTransaction", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns a plain string, not an IHttpActionResult: the generated name of the file saved
        /// last, or null when no file is sent or every file is skipped.
        /// </summary>
        [HttpPost]
        [Route("PostFile")]
        public string PostFile()
        {
            try
            {
                // MapPath turns the virtual folder into a physical path on the server.
                var filepath = HttpContext.Current.Server.MapPath("~/ImportFiles/");
                // Directory.CreateDirectory leaves an existing folder as it is, so this step can
                // run on every request.
                if (!System.IO.File.Exists(filepath))
                {
                    Directory.CreateDirectory(filepath);
                }



                string createdFileName = null;

                var httpRequest = HttpContext.Current.Request;
                if (httpRequest.Files.Count > 0)
                {
                    var docfiles = new List<string>();
                    foreach (string file in httpRequest.Files)
                    {
                        var postedFile = httpRequest.Files[file];


                        string actualFileName = Path.GetFileNameWithoutExtension(postedFile.FileName);
                        string extension = Path.GetExtension(postedFile.FileName);
                        // Files flagged by CommanCls.IsServerExecutable are skipped without an
                        // error, so they simply never appear in the result.
                        if (CommanCls.IsServerExecutable(extension))
                        {
                            continue;
                        }
                        // The GUID keeps names unique even for repeated uploads on the same day;
                        // for example, report.pdf is stored as report_{guid}_{dd-MM-yyyy}.pdf,
                        // with the original extension kept last.
                        string fileName = actualFileName + "_" + Guid.NewGuid().ToString() + "_" + DateTime.Now.ToString("dd-MM-yyyy") + extension;


                        var filePath = HttpContext.Current.Server.MapPath("~/ImportFiles/" + fileName);
                        postedFile.SaveAs(filePath);

                        docfiles.Add(filePath);
                        // This is overwritten on each pass, so with several files only the last
                        // saved name is returned.
                        createdFileName = fileName;
                    }
                }
                return createdFileName;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "PostFile", ex);
                throw;
            }
        }


        /// <summary>
        /// To Post Office order File on server 
        /// </summary>
        [HttpPost]
        [Route("PostPPAOfficeOrderFile")]
        public IHttpActionResult PostPPAOfficeOrderFile()
        {
            try
            {
                // The target is a physical folder path read from the PPAOfficeOrderLetter app
                // setting; if the key is missing, ToString throws, and the exception is logged and
                // rethrown.
                var filepath = System.Configuration.ConfigurationManager.AppSettings["PPAOfficeOrderLetter"].ToString();
                
                string createdFileName = null;
                // These stay at 0 or null when no file is posted, and they are still passed to the
                // service below.
                int UserId = 0;
                string actualFileName = null;
                string serverFilePath = null;
                string BatchId = null;

                if (!System.IO.File.Exists(filepath))
                {
                    Directory.CreateDirectory(filepath);
                }
                var httpRequest = HttpContext.Current.Request;
                if (httpRequest.Files.Count > 0)
                {

                    // BatchId and LoginUserId are read from the request's form or query values
                    // only when files are present; a missing value throws on ToString, and a
                    // non-numeric LoginUserId makes Convert.ToInt32 throw.
                    BatchId = httpRequest.Params["BatchId"].ToString();
                    UserId = Convert.ToInt32(httpRequest.Params["LoginUserId"].ToString());
                    var docfiles = new List<string>();
                    foreach (string file in httpRequest.Files)
                    {
                        var postedFile = httpRequest.Files[file];
                        string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(postedFile.FileName);
                        // actualFileName keeps the client's full name with its extension, while
                        // createdFileName below is the name the file is stored under.
                        actualFileName = postedFile.FileName;
                        string extension = Path.GetExtension(postedFile.FileName);
                        if (CommanCls.IsServerExecutable(extension))
                        {
                            continue;
                        }
                        // The naming scheme matches PostFile, but the file is saved under the
                        // configured folder through Path.Combine.
                        createdFileName = fileNameWithoutExtension + "_" + Guid.NewGuid().ToString() + "_" + DateTime.Now.ToString("dd-MM-yyyy") + extension;
                        serverFilePath = Path.Combine(filepath, createdFileName);
                        postedFile.SaveAs(serverFilePath);
                        docfiles.Add(serverFilePath);
                    }
                }
                // The service receives the last saved file's stored name, original name and full
                // path, together with the user id and batch id.
                PPAVerificationService ObjPPAVerificationService = new PPAVerificationService();
                return Ok(ObjPPAVerificationService.PostPPAOfficeOrderFile(createdFileName, actualFileName, serverFilePath, UserId, BatchId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterApiController", "PostOfficeOrderFile", ex);
                throw ex;
            }
        }


        /// <summary>
        /// Returns whatever the service finds for the batch id, wrapped in OK.
        /// </summary>
        [HttpGet]
        [Route("GetPPAOfficeOrderFileByBatchID")]
        public IHttpActionResult GetPPAOfficeOrderFileByBatchID(string BatchId)
        {
            try
            {
                PPAVerificationService ObjPPAVerificationService = new PPAVerificationService();
                return Ok(ObjPPAVerificationService.GetPPAOfficeOrderFileByBatchID(BatchId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PPAVerificationController", "RejectBatchTransaction", ex);
                throw;
            }
        }

    }
}
