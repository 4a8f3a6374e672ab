/*
 * Serves scheme-head endpoints. Most actions log an information entry, create a SchemeHeadOrclBAL,
 * and return its result as 200 OK, logging and rethrowing on failure. Two actions handle files
 * directly. DownloadSchemeFile accepts only a bare file name, gets a stream for it from the
 * business layer, buffers it in memory and returns it as an attachment. PostSchemeOfficeOrderFile
 * takes multipart uploads, accepts only files whose extension and first bytes look like a PDF,
 * saves each under a unique name in the folder given by the SchemeOfficeOrder app setting, logs
 * metadata about it and returns the stored name.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using static System.Collections.Specialized.BitVector32;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// Every route is prefixed with api/SchemeHeadApi, and Authorize requires an authenticated
    /// caller for all actions in this class.
    /// </summary>
    [RoutePrefix("api/SchemeHeadApi")]
    [Authorize]
    public class SchemeHeadApiController : ApiController
    {
        private OracleCommand cmd;
        clsEncr decrypt = new clsEncr();

        [Route("GetSchemeSubHeadCompList")]
        [HttpGet]
        public IHttpActionResult GetSchemeSubHeadCompList()
        {
            try
            {
                CommanCls.informationLog("SchemeHeadApiController", "GetSchemeSubHeadCompList", "Get Scheme Sub Head Comp List", "Step 1");
                SchemeHeadOrclBAL objSchemehead = new SchemeHeadOrclBAL();
                return Ok(objSchemehead.GetSchemeSubHeadCompList());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeHeadApiController", "GetSchemeSubHeadCompList", ex);
                throw ex;
            }
        }

        [HttpPost]
        [Route("InsertUpdateSchemeHead")]
        public IHttpActionResult InsertUpdateSchemeHead(SchemeHead schemehead)
        {
            try
            {
                CommanCls.informationLog("SchemeHeadApiController", "InsertUpdateSchemeHead", "Insert/Update Scheme Head", "Step 1");
                SchemeHeadOrclBAL objSchemehead = new SchemeHeadOrclBAL();
                return Ok(objSchemehead.InsertUpdateSchemeHead(schemehead));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeHeadApiController", "InsertUpdateSchemeHead", ex);
                throw;
            }

        }
        [HttpGet]
        [Route("GetEditedSchemeHead")]
        public IHttpActionResult GetEditedSchemeHead(string SchemeHeadId)
        {
            try
            {
                CommanCls.informationLog("SchemeHeadApiController", "GetEditedSchemeHead", "Get Edited Scheme Head", "Step 1");
                SchemeHeadOrclBAL objSchemehead = new SchemeHeadOrclBAL();
                return Ok(objSchemehead.GetEditedSchemeHead(SchemeHeadId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeHeadApiController", "GetEditedSchemeHead", ex);
                throw ex;
            }

        }

        /// <summary>
        /// Clients reach this action through the DownloadSchemeFile route; the method name
        /// GetFileAsync is not part of the URL.
        /// </summary>
        [HttpGet]
        [Route("DownloadSchemeFile")]
        public async Task<IHttpActionResult> GetFileAsync(string filename)
        {
            try
            {
                // On Windows, Path.GetInvalidFileNameChars includes both directory separators.
                // Together with the "." and ".." checks, only a bare file name gets through, so
                // "sub/a.pdf" or ".." is answered as not found before the business layer is
                // called.
                if (string.IsNullOrEmpty(filename)
                    || filename.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0
                    || filename == "."
                    || filename == "..")
                {
                    // A rejected name gets status 200 with the text "not found", just like a
                    // missing file below, so callers must inspect the body instead of the status
                    // code.
                    return Ok("not found");
                }

                SchemeHeadOrclBAL objSchemehead = new SchemeHeadOrclBAL();
                // The business-layer result is used directly as a stream. A null result means
                // there is nothing to send and falls through to the "not found" reply.
                var stream = objSchemehead.GetFileStreamAsync(filename);

                if (stream != null)
                {
                    var response = new HttpResponseMessage(HttpStatusCode.OK);
                    // The whole file is copied into memory and then into a byte array, so memory
                    // use grows with file size. The memory stream can be disposed afterwards
                    // because ByteArrayContent keeps the array.
                    using (var memoryStream = new MemoryStream())
                    {
                        await stream.CopyToAsync(memoryStream);
                        var bytes = memoryStream.ToArray();
                        response.Content = new ByteArrayContent(bytes);
                    }

                    // The attachment disposition with the requested name makes browsers save the
                    // file instead of displaying it. The generic octet-stream type is used
                    // whatever the file holds.
                    response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                    {
                        FileName = filename
                    };
                    response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

                    return ResponseMessage(response);
                }

                return Ok("not found");

            }
            catch (Exception ex)
            {
                // This catch does not call logerrors. It wraps the failure in a new exception with
                // a generic message and keeps the original as InnerException.
                throw new Exception("An error occurred while accessing the file", ex);
            }
        }
        /// <summary>
        /// SchemeHeadId is the only integer and CreatedDate the only date. id, paging, the filters,
        /// RequestType, sortOrder and flag are forwarded as unparsed strings in this exact order.
        /// </summary>
        [HttpGet]
        [Route("GetSchemeHeadData")]
        public IHttpActionResult GetSchemeHeadData(string id, int SchemeHeadId, string PageNo, string PageSize, string SchemeName, string SchemeCode, string SchemeLimit, string Status, DateTime? CreatedDate, string CreatedBy, string RequestType, string sortOrder, string flag)
        {
            try
            {
                CommanCls.informationLog("SchemeHeadApiController", "GetSchemeHeadData", "Get Scheme Head Data", "Step 1");
                List<SchemeHead> dt = new List<SchemeHead>();
                SchemeHeadOrclBAL objSchemehead = new SchemeHeadOrclBAL();
                dt = objSchemehead.GetSchemeHeadData(id, SchemeHeadId, PageNo, PageSize, SchemeName, SchemeCode, SchemeLimit, Status, CreatedDate, CreatedBy, RequestType, sortOrder, flag);
                return Ok(dt);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeHeadApiController", "GetSchemeHeadData", ex);
                throw ex;
            }
        }
        [Route("GetHeadComp")]
        [HttpGet]
        public IHttpActionResult GetHeadComp(string SchemeHeadID, string sortOrder)
        {
            try
            {
                // GetHeadComp and DeleteHeadComp log under the name LimitMasterApi, not this
                // controller's name, so search for that name when tracing their log entries.
                CommanCls.informationLog("LimitMasterApi", "GetHeadComp", "Get Head Comp List", "Step 1");
                SchemeHeadOrclBAL objSchemehead = new SchemeHeadOrclBAL();
                return Ok(objSchemehead.GetHeadComp(SchemeHeadID, sortOrder));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterApi", "GetHeadComp", ex);
                throw ex;
            }
        }
        /// <summary>
        /// The whole HeadLimitConfig is bound from the POST body and passed on as is. Which of its
        /// fields identify the row is left to the business layer.
        /// </summary>
        [Route("DeleteHeadComp")]
        [HttpPost]
        public IHttpActionResult DeleteHeadComp(HeadLimitConfig objheadlimitConfig)
        {
            try
            {
                CommanCls.informationLog("LimitMasterApi", "DeleteHeadComp", "Delete Head Comp", "Step 1");
                SchemeHeadOrclBAL objSchemehead = new SchemeHeadOrclBAL();
               return Ok(objSchemehead.DeleteHeadComp(objheadlimitConfig));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterApi", "DeleteHeadComp", ex);
                throw ex;
            }
        }
        /*SchemeOfficeOrderFileUpload*/
        [HttpPost]
        [Route("PostSchemeOfficeOrderFile")]
        public string PostSchemeOfficeOrderFile()
        {
            // The method returns a plain string, not an action result. The stored file name, null,
            // or "Invalid file." is serialized as the body, and rejections still arrive with
            // status 200.
            try
            {
                // newfilename stays null when no files are posted, so such a request returns null.
                // With several files, each one is validated and saved in turn but only the last
                // name is returned. A later invalid file returns "Invalid file." even though
                // earlier files are already on disk.
                string newfilename = null;
                string originalFileName = null;
                string fullPath = null;

                // Uploaded files are read from HttpContext.Current.Request, not from action
                // parameters.
                HttpRequest httpRequest = HttpContext.Current.Request;

                if (httpRequest.Files.Count > 0)
                {
                    // Enumerating the file collection yields the form field keys, and each key is
                    // then used to fetch its posted file.
                    foreach (string file in httpRequest.Files)
                    {
                        var postedFile = httpRequest.Files[file];

                        //Get Original File Name
                        string fileName = Path.GetFileNameWithoutExtension(postedFile.FileName);
                        // The client-supplied name is kept only for the log message below.
                        originalFileName = postedFile.FileName;

                        // Path.GetExtension includes the dot and returns an empty string when
                        // there is no extension, so extensionless names fail the ".pdf" test. The
                        // comparison ignores case, so "Report.PDF" passes.
                        string extension = Path.GetExtension(postedFile.FileName);

                        // Extension validation
                        if (!extension.Equals(".pdf", StringComparison.OrdinalIgnoreCase))
                        {
                            return "Invalid file.";
                        }

                        // Magic number validation (PDF)
                        try
                        {
                            // The first five bytes must read "%PDF-". A file shorter than that
                            // leaves zero bytes in the buffer and fails. Any exception during the
                            // read or the rewind becomes "Invalid file." instead of an error.
                            var stream = postedFile.InputStream;
                            byte[] header = new byte[5];
                            stream.Read(header, 0, 5);

                            string headerText = System.Text.Encoding.ASCII.GetString(header);

                            if (!headerText.StartsWith("%PDF-"))
                            {
                                return "Invalid file.";
                            }

                            // Returns the stream to its start after the five-byte header read.
                            stream.Position = 0; // reset stream
                        }
                        catch
                        {
                            return "Invalid file.";
                        }

                        //New file Name
                        newfilename = fileName + "_" + Guid.NewGuid().ToString() + "_" + DateTime.Now.ToString("dd-MM-yyyy") + extension;

                        //Save file
                        var directoryPath = ConfigurationManager.AppSettings["SchemeOfficeOrder"];
                        // The name built just above is the base name, an underscore, a new GUID,
                        // an underscore, the local date as dd-MM-yyyy and the original extension,
                        // so "order.PDF" becomes order_{guid}_{dd-MM-yyyy}.PDF. The GUID keeps
                        // same-day uploads of one file apart. A missing or empty SchemeOfficeOrder
                        // setting throws here, and the outer catch logs and rethrows it.
                        if (string.IsNullOrEmpty(directoryPath))
                        {
                            throw new Exception("File path not configured.");
                        }

                        // fileName went through GetFileNameWithoutExtension, which drops any
                        // client-side folder part, so only the bare name is joined to the
                        // configured folder.
                        fullPath = Path.Combine(directoryPath, newfilename);

                        postedFile.SaveAs(fullPath);

                        // Size and MIME type come from the upload itself. The type is whatever the
                        // client declared, and both values are used only in the log line.
                        var fileSize = postedFile.ContentLength;
                        var mimeType = postedFile.ContentType;

                        // Optional metadata
                        var uploadedAt = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");

                        string ipAddress = HttpContext.Current?.Request?.UserHostAddress;

                        // If behind proxy  get real IP
                        var forwardedFor = HttpContext.Current?.Request?.Headers["X-Forwarded-For"];
                        if (!string.IsNullOrEmpty(forwardedFor))
                        {
                            // When X-Forwarded-For is present it replaces the direct peer address
                            // with its first comma-separated entry, so "client, proxy1" yields
                            // "client".
                            ipAddress = forwardedFor.Split(',').FirstOrDefault();
                        }

                       
                        // The authenticated identity name is used when there is one; otherwise the
                        // log records "Anonymous".
                        string loggedInUser = HttpContext.Current.User?.Identity?.IsAuthenticated == true
                                                ? HttpContext.Current.User.Identity.Name
                                                : "Anonymous";

                        string logMessage = string.Format(
                            "File Uploaded | Name: {0} | Original Name: {1} | Size: {2} bytes | Type: {3} | Uploaded At: {4} | IP Address: {5} | Uploaded By: {6}",
                            newfilename,
                            originalFileName,
                            fileSize,
                            mimeType,
                            uploadedAt,
                            ipAddress,
                            loggedInUser
                        );

                        // One information entry is written per saved file, after the file is
                        // already on disk.
                        CommanCls.informationLog("SchemeHeadApiController", "PostSchemeOfficeOrderFile", logMessage, "1102");


                    }
                }
                // Only the last processed file's stored name reaches the client.
                return newfilename;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeHeadApiController", "PostSchemeOfficeOrderFile", ex);
                throw;
            }


        }
        [HttpGet]
        [Route("GetSchemeListForExport")]
        public IHttpActionResult GetSchemeListForExport(string UserId)
        {

            try
            {
                CommanCls.informationLog("SchemeHeadApiController", "GetSchemeListForExport", "Get Scheme List For Export", "Step 1");
                SchemeHeadOrclBAL objSchemehead = new SchemeHeadOrclBAL();
                return Ok(objSchemehead.GetSchemeListForExport(UserId));
            }
            catch (Exception ex)
            {
                // Failures here are logged under the UserMasterApiController and
                // GetUserListForExport names, so they appear there in the error log and not under
                // this controller.
                CommanCls.logerrors("UserMasterApiController", "GetUserListForExport", ex);
                throw;
            }
        }

        /// <summary>
        /// Deletion is exposed as a GET. The acting user comes from the loggedinUserId query value,
        /// and failures are logged under the UserMasterApiController and DeleteUserMasterById
        /// names.
        /// </summary>
        [HttpGet]
        [Route("DeleteSchemeMasterById")]
        public IHttpActionResult DeleteSchemeMasterById(string id, string loggedinUserId)
        {

            try
            {
                CommanCls.informationLog("SchemeHeadApiController", "DeleteSchemeMasterById", "Delete Scheme Master By Id", "Step 1");
                SchemeHeadOrclBAL objSchemehead = new SchemeHeadOrclBAL();
                return Ok(objSchemehead.DeleteSchemeMasterById(id, loggedinUserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "DeleteUserMasterById", ex);
                throw;
            }
        }
    }
}
