/*
 * Exposes the work order HTTP endpoints under api/WorkOrderApi, all behind authorization. Most
 * actions write a step log through CommanCls, create a new WorkOrderOrclBAL per call, pass the
 * query values through unchanged and wrap the result in Ok. Two actions skip the BAL: they decrypt
 * an incoming AES id, run an Oracle stored procedure through ClsOracleDataBase.GetDataSet with ref
 * cursor outputs, and map the first row of each result table. The upload action saves posted files
 * into the folder named by the WorkOrderOfficeLetter setting and returns the generated name. Most
 * failures are logged with CommanCls.logerrors and rethrown; the download action instead wraps the
 * error in a new exception.
 */
using LMSBankApi.Services;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Script.Serialization;
using Oracle.ManagedDataAccess.Client;
using System.Net.Http;
using System.Net;
using System.Net.Http.Headers;
using System.Web.Http.Results;
using LMSBankApi.DAL;
using LMSBankApi.Models;
using System.ServiceModel;

namespace LMSBankApi.Controllers
{
    [RoutePrefix("api/WorkOrderApi")]
    [Authorize]
    public class WorkOrderApiController : ApiController
    {
        private OracleCommand cmd = null;

        /// <summary>
        /// Passes every paging, filter and sort value to WorkOrderOrclBAL.GetWorkOrderData
        /// unchanged, so PageNo and PageSize arrive as strings and a missing CreatedDate arrives as
        /// null; this action does no validation of its own.
        /// </summary>
        [HttpGet]
        [Route("GetWorkOrderData")]
        public IHttpActionResult GetWorkOrderData(string id, int WorkOrderId, string PageNo, string PageSize, string WorkOrderNumber,string SchemeName,string ULB,string Status ,DateTime? CreatedDate, string CreatedBy ,string RequestType ,string sortOrder,string flag)

        {
            try
            {
                CommanCls.informationLog("WorkOrderApiController", "GetWorkOrderData", "Fetching Work Order Data", "Step 1");

                List<WorkOrder> orgModelList = new List<WorkOrder>();

                WorkOrderOrclBAL orgModelBAL = new WorkOrderOrclBAL();

                orgModelList = orgModelBAL.GetWorkOrderData(id, WorkOrderId, PageNo, PageSize, WorkOrderNumber, SchemeName, ULB, Status, CreatedDate, CreatedBy, RequestType, sortOrder, flag);
       
                CommanCls.informationLog("WorkOrderApiController", "GetWorkOrderData", "Successfully return list of Work Order Data", "Step 5 End");

                return Ok(orgModelList);

            }
            catch (Exception ex)
            {
                // Logs and rethrows, so the caller receives an error response instead of an Ok
                // result.
                CommanCls.logerrors("WorkOrderApiController", "GetWorkOrderData", ex);
                throw ex;
            }

        }
        /// <summary>
        /// WorkOrderId arrives as text and is converted with Convert.ToInt32: a null value becomes
        /// 0 and is still passed to the BAL, while text such as "12a" throws FormatException, which
        /// the catch logs and rethrows.
        /// </summary>
        [HttpGet]
        [Route("GetWorkOrderById")]
        public IHttpActionResult GetWorkOrderById(string WorkOrderId)
        {
            WorkOrder orgModel = new WorkOrder();


            try
            {
                CommanCls.informationLog("WorkOrderApiController", "GetWorkOrderById", "Fetch Work Order data by Work order Id", "Step 1");


                WorkOrderOrclBAL orgModelBAL = new WorkOrderOrclBAL();


                orgModel = orgModelBAL.GetWorkOrderById(Convert.ToInt32(WorkOrderId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BranchMasterApiController", "GetBranchDataById", ex);
                throw ex;
            }

            return Ok(orgModel);
        }

        [Route("GetCreatedNUpatedDateOfWorkOrderMaster")]
        [HttpGet]
        public IHttpActionResult GetCreatedNUpatedDateOfWorkOrderMaster(string WorkOrderId)
        {


            DataSet ds;
            List<WorkOrderCreatedUpdated> orgModelList = new List<WorkOrderCreatedUpdated>();

            try
            {
                CommanCls.informationLog("WorkOrderApiController", "GetCreatedNUpatedDateOfWorkOrderMaster", "Get Created and Updated Work Order", "Step 1");
                clsEncr objEnc = new clsEncr();
                // The id arrives AES-encrypted, so it is decrypted here before the integer
                // conversion below.
                WorkOrderId = objEnc.DecryptStringAES(WorkOrderId);

                clsEncr decr = new clsEncr();

                OracleCommand cmd = new OracleCommand();

                // One input id and two output ref cursors; the code below expects the first
                // cursor's rows in Tables[0] for creation and the second's in Tables[1] for the
                // last update.
                cmd.Parameters.Add("v_workOrderId", OracleDbType.Int32).Value = Convert.ToInt32(WorkOrderId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("WorkOrderApiController", "GetCreatedNUpatedDateOfWorkOrderMaster", "SP GETCREATEDNUPATEDDATEOFWORKORDERMASTER Exe", "Step 2");

                ds = ClsOracleDataBase.GetDataSet("GETCREATEDNUPATEDDATEOFWORKORDERMASTER", cmd);

                // Only the first row of each table is read, and the stored user names are
                // decrypted with Decrypt, a different method from the AES call used on the id. The
                // list holds zero, one or two entries: if only the update table has a row, the
                // single entry carries UpdatedDate and no CreatedDate, so clients must check which
                // date is set rather than rely on position.
                if (ds.Tables[0].Rows.Count > 0)
                {

                    orgModelList.Add(new WorkOrderCreatedUpdated
                    {
                        UserName = decr.Decrypt(ds.Tables[0].Rows[0]["FirstName"].ToString()) + " " + decr.Decrypt(ds.Tables[0].Rows[0]["LastName"].ToString()),
                        CreatedDate = ds.Tables[0].Rows[0]["CreatedDate"].ToString()
                    });
                }
                if (ds.Tables[1].Rows.Count > 0)
                {

                    orgModelList.Add(new WorkOrderCreatedUpdated
                    {

                        UserName = decr.Decrypt(ds.Tables[1].Rows[0]["FirstName"].ToString()) + " " + decr.Decrypt(ds.Tables[1].Rows[0]["LastName"].ToString()),
                        UpdatedDate = ds.Tables[1].Rows[0]["UpdatedDate"].ToString()
                    });
                }

                CommanCls.informationLog("WorkOrderApiController", "GetCreatedNUpatedDateOfWorkOrderMaster", "Function End to Get Created and Updated Work Order", "Step 3 End");

                return Ok(orgModelList);

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BranchMasterApiController", "GetCreatedNUpatedDateOfBranchMaster", ex);
                throw ex;
            }

        }

        [HttpPost]
        [Route("SaveWorkOrderDetails")]
        public IHttpActionResult SaveWorkOrderDetails(WorkOrder model)

        {
            try
            {

                CommanCls.informationLog("WorkOrderApiController", "SaveWorkOrderDetails", "Save Work Order Details", "Step 1");
                WorkOrderOrclBAL orgModelBAL = new WorkOrderOrclBAL();
               model= orgModelBAL.SaveWorkOrderDetails(model); 
            }
            
            catch (Exception ex)
            {
                CommanCls.logerrors("BranchMasterApiController", "SaveBranchMasterDetails", ex);
                throw ex;
            }

            return Ok(model);
        }

        [HttpGet]
        [Route("GetSchemeNameList")]
        public IHttpActionResult GetSchemeNameList(string custId)
        {
            try
            {
                CommanCls.informationLog("WorkOrderApiController", "GetSchemeNameList", "Get Scheme Name List", "Step 1");
                List<Schemelist> orgModelList = new List<Schemelist>();
                WorkOrderOrclBAL orgModelBAL = new WorkOrderOrclBAL();
                orgModelList = orgModelBAL.GetSchemeNameList(custId);

                return Ok(orgModelList);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "GetSchemeNameList", ex);
                throw;
            }
        }

        [HttpGet]
        [Route("GetSubSchemeList")]
        public IHttpActionResult GetSubSchemeNameList(string SchemeId)
        {
            try
            {
                CommanCls.informationLog("WorkOrderApiController", "GetSubSchemeNameList", "Get Sub Scheme Name List", "Step 1");
                List<SubSchemeList> orgModelList = new List<SubSchemeList>();
                WorkOrderOrclBAL orgModelBAL = new WorkOrderOrclBAL();
                orgModelList = orgModelBAL.GetSubSchemeNameList(SchemeId);

                return Ok(orgModelList);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "GetSchemeNameList", ex);
                throw;
            }
        }


        [HttpGet]
        [Route("GetSHGList")]
        public IHttpActionResult GetSHGList(string userId)
        {
            try
            {
                CommanCls.informationLog("WorkOrderApiController", "GetSHGList", "Get SHG List", "Step 1");
                List<SHGList> orgModelList = new List<SHGList>();
                WorkOrderOrclBAL orgModelBAL = new WorkOrderOrclBAL();
                orgModelList = orgModelBAL.GetSHGList(userId);

                return Ok(orgModelList);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "GetSchemeNameList", ex);
                throw;
            }
        }

        [HttpGet]
        [Route("DeleteWorkOrderDataById")]
        public IHttpActionResult DeleteWorkOrderDataById(string WorkorderId, string LoggedinUserId, string ReviewStatus)

        {

            string str = string.Empty;

            try
            {
                CommanCls.informationLog("WorkOrderApiController", "DeleteWorkOrderDataById", "Delete Work Order data by Id", "Step 1");
                WorkOrderOrclBAL orgModelBAL = new WorkOrderOrclBAL();
                str = orgModelBAL.DeleteWorkOrderDataById(WorkorderId, LoggedinUserId, ReviewStatus);

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BranchMasterApiController", "DeleteBranchDataById", ex);
                throw ex;
            }

            return Ok(str);
        }


        [HttpGet]
        [Route("GetWardList")]
        public IHttpActionResult GetWardList(string UserId)
        {
            try
            {
                CommanCls.informationLog("WorkOrderApiController", "GetWardList", "Get Ward List", "Step 1");
                List<WardMaster> orgModelList = new List<WardMaster>();
                WorkOrderOrclBAL orgModelBAL = new WorkOrderOrclBAL();
                orgModelList = orgModelBAL.GetWardList(UserId);

                return Ok(orgModelList);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("WardMasterController", "GetSchemeNameList", ex);
                throw;
            }
        }


        [HttpGet]
        [Route("GetULBName")]
        public IHttpActionResult GetULBName(string UserId)
        {
            try
            {
                CommanCls.informationLog("WorkOrderOrclBAL", "GetEditedWorkOrderId", "Get the ULB name for the given user ID", "Step 1");

                WorkOrderOrclBAL orgModelList = new WorkOrderOrclBAL();

                string ULBName = orgModelList.GetULBName(UserId);

                CommanCls.informationLog("WorkOrderOrclBAL", "GetEditedWorkOrderId", "Successfully Get the ULB name for the given user ID", "Step 5");


                return Ok(ULBName);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("WardMasterController", "GetSchemeNameList", ex);
                throw;
            }
        }


        [HttpGet]
        [Route("GetEditedWorkOrderId")]
        public IHttpActionResult GetEditedWorkOrderId(string WorkOrderId, bool CreatedSubWO)

        {
            WorkOrderOrclBAL objOrgBal = null;

            try
            {
                CommanCls.informationLog("WorkOrderApiController", "GetEditedWorkOrderId", "Get Edited Work order by Id", "Step 4");
                objOrgBal = new WorkOrderOrclBAL();

                return Ok(objOrgBal.GetEditedWorkOrderId(WorkOrderId , CreatedSubWO));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BranchMasterApiController", "GetEditedBranchInfoByAccountId", ex);
                throw;
            }
        }


        [HttpGet]
        [Route("GetWorkOrderMasterExport")]
        public IHttpActionResult GetBranchMasterExport(string BranchId, string BankName, string BranchName, string BranchCode, string BICCode, string Correspondent, string CreatedDate, string CreatedName, string RequestType, string BranchNewStatus, string sortOrder, string UserId)
        {


            List<BranchModel> orgModelList = new List<BranchModel>();

            try
            {

                WorkOrderOrclBAL orgModelBAL = new WorkOrderOrclBAL();


                orgModelList = orgModelBAL.GetBranchMasterExport(BranchId, BankName, BranchName, BranchCode, BICCode, Correspondent, CreatedDate, CreatedName, RequestType, BranchNewStatus, sortOrder, UserId);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BranchMasterApiController", "GetBranchMasterExport", ex);
                throw ex;
            }

            return Ok(orgModelList);
        }


        [HttpGet]
        [Route("DownloadWorkOrderFile")]
        public async Task<IHttpActionResult> GetFileAsync(string filename)
        {
            try
            {
                var BAL = new WorkOrderOrclBAL();
                var fileStream = BAL.GetFileStreamAsync(filename);

                // A null stream means the BAL found nothing; that case still answers 200 with the
                // string "not found" as the body, so callers must tell it apart from file bytes by
                // the content.
                if (fileStream != null)
                {
                    var result = new HttpResponseMessage(HttpStatusCode.OK);
                    using (var memoryStream = new MemoryStream())
                    {
                        // The whole file is buffered in memory before sending, so each download
                        // holds the full file size in RAM at once.
                        await fileStream.CopyToAsync(memoryStream);
                        var fileBytes = memoryStream.ToArray();
                        result.Content = new ByteArrayContent(fileBytes);
                    }
                    // These headers can only be set after Content is assigned above, since a new
                    // HttpResponseMessage starts with no content object.
                    result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                    {
                        FileName = filename
                    };
                    result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

                    return ResponseMessage(result);
                }
                else
                {
                    return Ok("not found");
                }
            }
            catch (Exception ex)
            {
                // Unlike the other actions, the error is not logged here; it is wrapped in a new
                // exception with the original as InnerException.
                throw new Exception("An error occurred while accessing the file", ex);
            }
        }

        [HttpPost]
        [Route("PostWorkOrderFile")]
        public string PostWorkOrderFile()
        {
            try
            {
                string FinalName = null;
                string OriginalCopy = null;
                string path = null;
                var httpRequest = HttpContext.Current.Request;
                if (httpRequest.Files.Count > 0)
                {
                    var docfiles = new List<string>();
                    // With several files each one is saved, but FinalName is overwritten on every
                    // pass, so only the last name is returned.
                    foreach (string file in httpRequest.Files)
                    {
                        var postedFile = httpRequest.Files[file];
                        string orginalfilename = Path.GetFileNameWithoutExtension(postedFile.FileName);
                        OriginalCopy = postedFile.FileName;
                        string extension = Path.GetExtension(postedFile.FileName);
                        // An extension flagged by CommanCls.IsServerExecutable stops the upload
                        // with 400; files saved earlier in the same loop stay on disk, and the
                        // catch below logs this exception before rethrowing it.
                        if (CommanCls.IsServerExecutable(extension))
                        {
                            throw new HttpResponseException(HttpStatusCode.BadRequest);
                        }
                        // The GUID keeps names unique when the same file is uploaded twice on one
                        // day; for example report.pdf becomes report_{guid}_{dd-MM-yyyy}.pdf,
                        // using the server's local date.
                        FinalName = orginalfilename + "_" + Guid.NewGuid().ToString() + "_" + System.DateTime.Now.ToString("dd-MM-yyyy") + extension;
                        // The target folder comes from the WorkOrderOfficeLetter app setting; if
                        // that key is absent Path.Combine receives null and throws
                        // ArgumentNullException.
                        path = Path.Combine(System.Configuration.ConfigurationManager.AppSettings["WorkOrderOfficeLetter"], FinalName);
                        postedFile.SaveAs(path);
                        docfiles.Add(path);

                        #region LogData
                        string fileName = OriginalCopy;
                        int fileSize = postedFile.ContentLength; // Size in bytes
                        string contentType = postedFile.ContentType; // MIME type
                        // The log timestamp is UTC while the date in FinalName uses local time, so
                        // the two can differ near midnight.
                        string uploadTimestamp = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"); // UTC timestamp

                        string ipAddress = System.Web.HttpContext.Current?.Request?.UserHostAddress; // Get client IP
                        string forwardedIp = System.Web.HttpContext.Current?.Request?.Headers["X-Forwarded-For"]; // Get IP behind proxy
                        // When a proxy header is present it replaces UserHostAddress; the header
                        // may list several comma-separated addresses.
                        if (!string.IsNullOrEmpty(forwardedIp))
                        {
                            ipAddress = forwardedIp.Split(',').FirstOrDefault(); // Use the first IP from proxy chain
                        }
                        // Falls back to Anonymous when there is no user or identity as well as
                        // when the identity is not authenticated.
                        string userName = System.Web.HttpContext.Current.User?.Identity?.IsAuthenticated ?? false
                            ? System.Web.HttpContext.Current.User.Identity.Name
                            : "Anonymous"; // Get user name if authenticated


                        // Create a log message with all the relevant information
                        string logMessage = $"File Uploaded | Name: {fileName} | Original Name: {orginalfilename} | Size: {fileSize} bytes | Type: {contentType} | Uploaded At: {uploadTimestamp} | IP Address: {ipAddress} | Uploaded By: {userName}";
                                      

                        CommanCls.informationLog("WorkOrderApiController", "PostFile", logMessage, "1102");

                        #endregion
                    }
                }
                return FinalName;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("WorkOrderApiController", "PostWorkOrderFile", ex);
                throw ex;
            }
        }

        [HttpGet]
        [Route("GetSubWorKOrderDetails")]
        public IHttpActionResult GetSubWorKOrderDetails(string WorkOrderId)
        {
            try
            {
                var worKOrderBAL = new WorkOrderOrclBAL();
                var budgetHeads = worKOrderBAL.GetSubWorKOrderDetails(WorkOrderId);
                if(budgetHeads!=null && budgetHeads.Count > 0)
                {
                    return Ok(budgetHeads);
                }
                else
                {
                    return Ok(new { Message = "No sub work order details found." });
                }
                
            }
            catch( Exception ex)
            {
                CommanCls.logerrors("BudgetMasterController", "GetBudgetData", ex);
                throw ex;
            }
        }
        clsEncr decrypt = new clsEncr();

        [HttpGet]
        [Route("GetUserULB")]
        public IHttpActionResult GetUserULB(string userId)
        {
            clsEncr decr = new clsEncr();
            userId = decr.DecryptStringAES(userId);
            try
            {
                CommanCls.informationLog("WorkOrderApiController", "GetUserULB", "Decrypt user id and start function to fetch ULB Name", "Step 1");

                DataSet ds;

                OracleCommand cmd = new OracleCommand();
                // Calls GETWORKORDERULBLIMIT with the decrypted id as text and one output ref
                // cursor.
                cmd.Parameters.Add("p_userid", OracleDbType.Varchar2).Value = userId;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("WorkOrderApiController", "GetUserULB", "SP GETWorkOrderULBLimit Exe", "Step 2");
                ds = ClsOracleDataBase.GetDataSet("GETWORKORDERULBLIMIT", cmd); 

                Account model = new Account();

                // Both the table count and the row count are checked; with no row the client gets
                // a new Account with every field at its default. Only the first row is mapped and
                // each column is turned into a string, so a database NULL becomes an empty string.
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    model.AccountId = ds.Tables[0].Rows[0]["AccountId"].ToString();
                    model.ULBName = ds.Tables[0].Rows[0]["Ulbname"].ToString();
                    model.CurrentBalance = ds.Tables[0].Rows[0]["CurrentBalance"].ToString();
                    model.TotalAllocatedBalance = ds.Tables[0].Rows[0]["TotalAllocatedBalance"].ToString();
                    model.SanctionedAllocatedBalance = ds.Tables[0].Rows[0]["SanctionedAllocatedBalance"].ToString();
                    model.SchemeCUtilization = ds.Tables[0].Rows[0]["schemeCUtilization"].ToString();
                    model.SchemeBUtilization = ds.Tables[0].Rows[0]["schemeBUtilization"].ToString();
                    model.SchemeAUtilization = ds.Tables[0].Rows[0]["schemeAUtilization"].ToString();
                    model.SchemeCWOUtilization = ds.Tables[0].Rows[0]["SchemeCWOUtilization"].ToString();
                    model.SchemeBWOUtilization = ds.Tables[0].Rows[0]["SchemeBWOUtilization"].ToString();
                    model.SchemeAWOUtilization = ds.Tables[0].Rows[0]["SchemeAWOUtilization"].ToString();
                }


                CommanCls.informationLog("WorkOrderApiController", "GetUserULB", "Fetch ULB name and Availbale limit", "Step 3");

                return Ok(model);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("Payments", "GetValidateEmailAndMobileNumber", ex);
                throw ex;
            }
        }
    }
}
