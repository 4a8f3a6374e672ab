/*
 * Exposes a Web API under api/MiscellaneousApi, open only to authenticated callers, for uploading
 * spreadsheets, importing and paging their rows, maintaining file-to-field mappings, driving
 * approve/reject workflow steps and returning report and download tables. Nearly every action
 * builds a MiscellaneousOrclBAL or ImportOracBAL, passes the request values straight through and
 * wraps the result in Ok. Failures are logged through CommanCls.logerrors and rethrown, except in
 * PostFile, which returns an empty string. User and customer ids arrive AES-encrypted and are
 * decrypted with clsEncr before numeric use, and customer ids in import rows are encrypted again
 * before they go back out. The file name PostFile returns is relative to ~/ImportFiles/, the
 * folder that downloadUloadedFile resolves names against.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Web.Http;
using System.Web.UI;
using ExcelDataReader;
using static System.Net.Mime.MediaTypeNames;
using System.Configuration;
using Oracle.ManagedDataAccess.Client;
using System.Security.Policy;

namespace LMSBankApi.Controllers
{
    [RoutePrefix("api/MiscellaneousApi")]
    [Authorize]
    public class MiscellaneousController : ApiController
    {
        /// <summary>
        /// Holds the command for UpdateMiscellaneousdata, which replaces it on each call; Web API
        /// creates a new controller instance per request by default, so the field is not shared
        /// between requests.
        /// </summary>
        OracleCommand cmd;
        /// <summary>
        /// Used by UpdateMiscellaneousdata to turn the encrypted import id back into its numeric
        /// text.
        /// </summary>
        clsEncr decrypt = new clsEncr();
        /// <summary>
        /// Saves each file of the multipart request twice, once in the folder named by the
        /// MiscellaneousFiles app setting and once under ~/ImportFiles/, and returns the generated
        /// name of the last file saved. It returns null when the request carries no files, and an
        /// empty string when anything throws or when a file's extension fails
        /// CommanCls.IsSpreadsheet; files saved earlier in the loop stay on disk in that case.
        /// </summary>
        [HttpPost]
        [Route("PostFile")]
        public string PostFile()
        {
            try
            {
                
                string path = HttpContext.Current.Server.MapPath("~/ImportFiles/");
                if (!System.IO.File.Exists(path))
                {
                    // Directory.CreateDirectory returns without error when the folder already
                    // exists, so repeated uploads do not fail here.
                    Directory.CreateDirectory(path);
                }
                // Stays null when no files are posted, and that null is what the method returns.
                string fileLocation = null;

                var httpRequest = HttpContext.Current.Request;

                // Check if files are available
                if (httpRequest.Files.Count > 0)
                {
                    var files = new List<string>();

                    // iterate the files and save on the server
                    foreach (string file in httpRequest.Files)
                    {
                        HttpPostedFile postedFile = httpRequest.Files[file];
                        string fileOriginalLoc;
                        // The name and extension are split so the unique suffix can go between
                        // them and the saved file keeps its spreadsheet extension.
                        string fileName = Path.GetFileNameWithoutExtension(postedFile.FileName);  
                        string fileExtension = Path.GetExtension(postedFile.FileName);
                        if (!CommanCls.IsSpreadsheet(fileExtension))
                        {
                            return "";
                        }
                        // For an upload named report.xlsx this gives
                        // report_{guid}_dd-MM-yyyy.xlsx; the GUID keeps same-day uploads of the
                        // same name from overwriting each other.
                        var newFileName = fileName + "_" + System.Guid.NewGuid().ToString() + "_" + DateTime.Now.ToString("dd-MM-yyyy") + fileExtension;
                        string fileRelativeLoc = HttpContext.Current.Server.MapPath("~/ImportFiles/" + newFileName);
                        // The setting is joined to the name with no separator, so it must end with
                        // a path separator; if the key is missing, ToString throws and the catch
                        // returns an empty string.
                        fileOriginalLoc = System.Configuration.ConfigurationManager.AppSettings["MiscellaneousFiles"].ToString() + newFileName;
                        postedFile.SaveAs(fileOriginalLoc);
                        postedFile.SaveAs(fileRelativeLoc);
                        files.Add(fileRelativeLoc);
                        files.Add(fileOriginalLoc);

                        // Overwritten on each pass, so with several files only the last name
                        // reaches the caller.
                        fileLocation = newFileName;
                        
                    }
                }
                return fileLocation;

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousApiController", "PostFile", ex);
                return "";
            }
        }
        /// <summary>
        /// Records the named file as a FileUpload import for the user, then returns one page of
        /// that user's import rows. Each row gets workflowStageNumber and canApproveRecord worked
        /// out from its actionuserids column. The response also carries the total count and any
        /// message the insert reported.
        /// </summary>
        [Route("GetAndInsertImportFileData")]
        [HttpGet]
        public IHttpActionResult InsertImportDataFileUpload(string userId, string fileName, string CustId, string SchemeId, string BillId, int pageNo, int repaireFile)
        {
            try
            {
                LMSBankApi.Services.CommanCls.callMivivoConnectApi("/LocationAPI/GetStateLGD", new Dictionary<string, string> { }, new Dictionary<string, string> { }, null);
                //Recordslength will decide number of records to fetch
                int Recordslength = 5;
                // Needed both to decrypt the caller's id for the approval checks and to encrypt
                // customer ids on the way out.
                clsEncr clsEncr = new clsEncr();
                ImportOracBAL ob = new ImportOracBAL();
                int actualPagecount = 0;
                string ErrorMessage = "";
                // ErrorMessage is filled by reference and passed back to the client as
                // appErrorMessage, so an insert problem is reported without stopping the page from
                // loading.
                int importedId = ob.InsertImportDataFileUpload(fileName, userId, "FileUpload", CustId, SchemeId, BillId, repaireFile, ref ErrorMessage);
                // actualPagecount is set by reference and becomes totalRecordCount, which the
                // client can use for paging.
                DataTable dtUploadImportData = ob.GetImportFileDataFileUpload(userId, pageNo, Recordslength, ref actualPagecount);                
                foreach (DataRow dr in dtUploadImportData.Rows)
                {
                    // The text is split on '|': segment 0 is a comma list of status:userId:stage
                    // entries, segment 2 is the current stage and segment 3 is an uploader flag.
                    // At least four segments and one non-empty entry are needed, or the indexing
                    // below throws. Any "-1" is replaced with the row's own uploader id first.
                    string actionUserIds = dr["actionuserids"].ToString().Replace("-1", dr["userId"].ToString());
                    if (actionUserIds != "")
                    {
                        var users = actionUserIds.Split('|')[0].Split(',').ToList().Where(o=>o!="").ToList();
                        // The column is overwritten in place on the DataTable so the client gets
                        // the parsed stage rather than the raw value.
                        dr["workflowStageNumber"] = Convert.ToInt32(actionUserIds.Split('|')[2]);
                        int uploaderCanApprove = Convert.ToInt32(actionUserIds.Split('|')[3]);
                        // Example: for "A:7:1,R:9:2|x|2|1" the stage is 2 and only entry A:7:1 has
                        // status A with a stage below 2, so approvedUsers is [7].
                        List<int> approvedUsers = users.Where(o => Convert.ToInt32(o.Split(':')[2]) < Convert.ToInt32(dr["workflowStageNumber"]) && o.Split(':')[0] == "A").Select(o => Convert.ToInt32(o.Split(':')[1])).ToList();
                        string AprStage = users[0].Split(':')[2];
                        // A first entry at stage 0 makes the row non-approvable for everyone.
                        if (AprStage == "0")
                        {
                            dr["canApproveRecord"] = 0;
                        }
                        else
                        {
                            // The value is 0 when the caller already approved an earlier stage,
                            // when the first entry is an R entry naming the caller, or when the
                            // uploader flag is not 1; otherwise it is 1. With the example above,
                            // caller 7 gets 0 and caller 5 gets 1.
                            dr["canApproveRecord"] =
                                (approvedUsers.Contains(Convert.ToInt32(clsEncr.DecryptStringAES(userId))) || (users[0].Contains("R:") && users[0].Contains(":" + clsEncr.DecryptStringAES(userId) + ":")) || uploaderCanApprove != 1) ? 0 : 1;
                        }
                    }
                    else
                    {
                        // Rows with no workflow text get neutral values, so the client never sees
                        // a null in these columns.
                        dr["workflowStageNumber"] =0;
                        dr["canApproveRecord"] = 0;
                    }

                    if (dr["customerid"].ToString()!="")
                    {
                        // Customer ids leave in encrypted form, matching how ApproveRejectFile
                        // expects to receive them and decrypt them.
                        dr["customerid"] = clsEncr.EncryptStringAES(dr["customerid"].ToString());
                    }

                }
                
                return Ok(new {importedData= dtUploadImportData, totalRecordCount= actualPagecount, appErrorMessage = ErrorMessage });
                
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousApiController", "GetAndInsertImportFileData", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Records the named file for the user, then returns that user's miscellaneous rows as they
        /// stand after the insert.
        /// </summary>
        [Route("GetAndInsertMiscellaneousData")]
        [HttpGet]
        public IHttpActionResult GetAndInsertMiscellaneousData(string userId, string fileName)
        {
            try
            {
                MiscellaneousOrclBAL ob = new MiscellaneousOrclBAL();
                int importedId = ob.InsertMiscellaneousDetails(fileName, userId);

               DataTable dtsms = ob.GetMiscellaneousDetails(userId);
                
                return Ok(dtsms);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousController", "GetAndInsertMiscellaneousData", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Decrypts the import id and runs the UPDATEMISCELLANEOUSTBL procedure with it as
        /// v_importid; as a void action it answers 204 on success.
        /// </summary>
        [Route("UpdateMiscellaneousdata")]
        [HttpGet]
        public void UpdateMiscellaneousdata(string importId)
        {
            try
            {
                importId  = decrypt.DecryptStringAES(importId);
                cmd = new OracleCommand();
                // Convert.ToInt64 throws FormatException when the decrypted text is not numeric;
                // the catch logs the error and rethrows it.
                cmd.Parameters.Add("v_importid", OracleDbType.Int32).Value = Convert.ToInt64(importId);

                ClsOracleDataBase.ExecuteNonQuery("UPDATEMISCELLANEOUSTBL", cmd);

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousController", "UpdateMiscellaneousdata", ex);
                throw;
            }
        }

        /// <summary>
        /// Saves a new mapping taken from the request body and returns whatever the data layer
        /// reports for the insert.
        /// </summary>
        [HttpPost]
        [Route("InsertDataInFileMappingTbl")]
        public IHttpActionResult InsertDataInFileMappingTbl(filemapping Filemapping)
        {
            try
            {
                MiscellaneousOrclBAL ob = new MiscellaneousOrclBAL();
                return Ok(ob.InsertDataInFileMappingTbl(Filemapping));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousController", "InsertDataInFileMappingTbl", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the spreadsheet layout the data layer builds for the given user and customer.
        /// </summary>
        [HttpGet]
        [Route("GenerateExcelFormat")]
        public IHttpActionResult GenerateExcelFormat(string userid,string CustId)
        {
            try
            {
                MiscellaneousOrclBAL ob = new MiscellaneousOrclBAL();
                return Ok(ob.GenerateExcelFormat(userid, CustId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousController", "GenerateExcelFormat", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Lists the customers the given user can choose from when creating a mapping.
        /// </summary>
        [HttpGet]
        [Route("GetCustomerListForFileMapping")]
        public IHttpActionResult GetCustomerListForFileMapping(string UserId)
        {
            try
            {
                MiscellaneousOrclBAL ob = new MiscellaneousOrclBAL();
                return Ok(ob.GetCustomerListForFileMapping(UserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousController", "GetCustomerListForFileMapping", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the field names the data layer holds for the given data type.
        /// </summary>
        [HttpGet]
        [Route("GetMappedFieldNames")]
        public IHttpActionResult GetMappedFieldNames(string datatype)
        {
            try
            {
                MiscellaneousOrclBAL ob = new MiscellaneousOrclBAL();
                return Ok(ob.GetMappedFieldNames(datatype));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousController", "GetMappedFieldNames", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Lists the saved mappings visible to the given user.
        /// </summary>
        [HttpGet]
        [Route("GetFileMappingData")]
        public IHttpActionResult GetFileMappingData(string UserId)
        {
            try
            {
                MiscellaneousOrclBAL ob = new MiscellaneousOrclBAL();
                return Ok(ob.GetFileMappingData(UserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousController", "GetFileMappingData", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Loads one mapping by id so it can be edited and then sent to UpdateDataInFileMapping.
        /// </summary>
        [HttpGet]
        [Route("GetEditedFileMappingData")]
        public IHttpActionResult GetEditedFileMappingData(string filemappingid)
        {
            try
            {
                MiscellaneousOrclBAL ob = new MiscellaneousOrclBAL();
                return Ok(ob.GetEditedFileMappingData(filemappingid));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousController", "GetEditedFileMappingData", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Saves changes to an existing mapping from the request body.
        /// </summary>
        [HttpPost]
        [Route("UpdateDataInFileMapping")]
        public IHttpActionResult UpdateDataInFileMapping(filemapping Filemapping)
        {
            try
            {
                MiscellaneousOrclBAL ob = new MiscellaneousOrclBAL();
                return Ok(ob.UpdateDataInFileMapping(Filemapping));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousController", "UpdateDataInFileMapping", ex);
                throw;
            }
        }

        [HttpGet]
        [Route("GetSchemeList")]
        public IHttpActionResult GetSchemeList(string userId)
        {
            try
            {
                MiscellaneousOrclBAL ob = new MiscellaneousOrclBAL();
                return Ok(ob.GetSchemeList(userId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousController", "GetSchemeList", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Takes no parameters, so every caller gets the same bill list.
        /// </summary>
        [HttpGet]
        [Route("GetBillList")]
        public IHttpActionResult GetBillList()
        {
            try
            {
                MiscellaneousOrclBAL ob = new MiscellaneousOrclBAL();
                return Ok(ob.GetBillList());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousController", "GetBillList", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns report rows matching the filter object posted in the body;
        /// GetFileUpdDataForReportDownload takes the same filter type.
        /// </summary>
        [HttpPost]
        [Route("GetFileUpdDataForReport")]
        public IHttpActionResult GetFileUpdDataForReport(FileUDPReport FileUDPReport)
        {
            try
            {
                MiscellaneousOrclBAL ob = new MiscellaneousOrclBAL();
                return Ok(ob.GetFileUpdDataForReport(FileUDPReport));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousController", "GetFileUpdDataForReport", ex);
                throw ex;
            }
        }
       
        /// <summary>
        /// Wraps one FileUpload approve or reject decision in a single-item list and runs it
        /// through getApproveRejectWorkflow with the "appRej" action.
        /// </summary>
        [Route("ApproveRejectFile")]
        [HttpPost]
        public IHttpActionResult ApproveRejectFile(string userId, int iid,string customerId,string fileName, string approveReject, string RejectionRemarks = "")
        {
            try
            {

                clsEncr clsEncr = new clsEncr();

                string action = "FileUpload";
                ImportOracBAL ob = new ImportOracBAL();
                List<approveRejectWorkflow> objs = new List<approveRejectWorkflow>();
                approveRejectWorkflow obj= new approveRejectWorkflow();
                obj.aproveReject = approveReject;
                obj.moduleName = action;
                obj.modulePrimaryKey = iid;
                // Both ids must decrypt to integer text, or Convert.ToInt32 throws and the catch
                // rethrows after logging.
                obj.userId = Convert.ToInt32(clsEncr.DecryptStringAES(userId));
                obj.customerId = Convert.ToInt32(clsEncr.DecryptStringAES(customerId));
                objs.Add(obj);
                DataTable result = getApproveRejectWorkflow(objs, "appRej");
                ImportOracBAL ob1 = new ImportOracBAL();
                return Ok(new List<Payment>());

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "FT", ex);
                throw;
            }

        }
        /// <summary>
        /// Serialises the workflow items as xmldata elements inside a rows root and sends them in
        /// batches of up to 1000 as a CLOB parameter. "appRej" selects the approveRejectWorkflow
        /// procedure and "get" selects GetWorkFlowStatus. The result tables of all batches are
        /// merged into one; an empty list makes no database call and returns an empty table.
        /// </summary>
        public DataTable getApproveRejectWorkflow(List<approveRejectWorkflow> appRejWorkflow, string Action)
        {
            try
            {
                DataTable dtSchemes = new DataTable();
                StringBuilder sb = new StringBuilder();
                sb.Append("<rows>");
                OracleCommand cmd = new OracleCommand();
                int count = 0;
                foreach (approveRejectWorkflow obj in appRejWorkflow)
                {
                    count++;
                    // The modulePrimaryKey element is left out when the key is 0, and aproveReject
                    // is passed through SecurityElement.Escape so characters like < or & cannot
                    // break the XML.
                    sb.Append(@"<xmldata> <moduleName>" + obj.moduleName + "</moduleName>" + (obj.modulePrimaryKey == 0 ? "" : "<modulePrimaryKey>" + obj.modulePrimaryKey.ToString() + "</modulePrimaryKey>") + "<userId>" + obj.userId.ToString() + "</userId><aproveReject>" + System.Security.SecurityElement.Escape(obj.aproveReject) + "</aproveReject><customerId>" + obj.customerId.ToString() + "</customerId></xmldata>");
                    // For 2500 items this closes and sends a batch at 1000, 2000 and 2500, so
                    // there are three calls; the count check sends the final partial batch.
                    if (count % 1000 == 0 || count == appRejWorkflow.Count)
                    {
                        sb.Append("</rows>");
                        cmd = new OracleCommand();
                        cmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = sb.ToString();
                        dtSchemes.Merge(ClsOracleDataBase.GetDataTable(Action == "appRej"? "approveRejectWorkflow": Action == "get" ? "GetWorkFlowStatus":"", cmd, ""));
                        // The buffer is restarted with an opening tag so each batch is a complete
                        // document on its own.
                        sb = new StringBuilder();
                        sb.Append("<rows>");
                    }
                }
                return dtSchemes;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "GetAcccountList", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the data layer's formatted export table for one import.
        /// </summary>
        [Route("ExportFormatted")]
        [HttpPost]
        public IHttpActionResult ExportFormatted(int importId)
        {
            try
            {
                ImportOracBAL ob = new ImportOracBAL();
                DataTable dt = ob.ExportFormatted(importId);
                return Ok(dt);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "FT", ex);
                throw;
            }

        }
        /// <summary>
        /// Returns the rows of an import that failed at upload; the success variant below takes the
        /// same id.
        /// </summary>
        [Route("DownloadUploadErrorRecord")]
        [HttpPost]
        public IHttpActionResult DownloadUploadErrorRecord(int importId)
        {
            try
            {
                ImportOracBAL ob = new ImportOracBAL();
                DataTable dt = ob.DownloadUploadErrorRecord(importId);
                return Ok(dt);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "FT", ex);
                throw;
            }

        }


        [Route("DownloadUploadSuccesRecord")]
        [HttpPost]
        public IHttpActionResult DownloadUploadSuccesRecord(int importId)
        {
            try
            {
                ImportOracBAL ob = new ImportOracBAL();
                DataTable dt = ob.DownloadUploadSuccesRecord(importId);
                return Ok(dt);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "FT", ex);
                throw;
            }

        }
        /// <summary>
        /// Returns the rows that succeeded at execution; downloadExecutionErrorRecords returns the
        /// failed ones.
        /// </summary>
        [Route("downloadExecutionSuccessRecords")]
        [HttpPost]
        public IHttpActionResult downloadExecutionSuccessRecords(int importId)
        {
            try
            {
                ImportOracBAL ob = new ImportOracBAL();
                DataTable dt = ob.downloadExecutionSuccessRecords(importId);
                return Ok(dt);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "FT", ex);
                throw;
            }

        }

        [Route("downloadExecutionErrorRecords")]
        [HttpPost]
        public IHttpActionResult downloadExecutionErrorRecords(int importId)
        {
            try
            {
                ImportOracBAL ob = new ImportOracBAL();
                DataTable dt = ob.downloadExecutionErrorRecords(importId);
                return Ok(dt);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "FT", ex);
                throw;
            }

        }
        /// <summary>
        /// Reads the first worksheet of a stored upload into a table, using its first row as column
        /// names. Requests whose resolved path lies outside both upload folders get 400.
        /// </summary>
        [Route("downloadUloadedFile")]
        [HttpPost]
        public IHttpActionResult downloadUloadedFile(string fileName)
        {
            try
            {
                // GetFullPath collapses ".." segments, and Path.Combine returns fileName unchanged
                // when it is rooted, so the check below sees the real target whatever form the
                // name takes.
                string fullPath = Path.GetFullPath(Path.Combine(HttpContext.Current.Server.MapPath("~/ImportFiles/"), fileName));
                if (!IsInsideFolder(fullPath, System.Configuration.ConfigurationManager.AppSettings["MiscellaneousFiles"])
                    && !IsInsideFolder(fullPath, HttpContext.Current.Server.MapPath("~/ImportFiles/")))
                {
                    return BadRequest();
                }
                using (var stream = File.Open(fullPath, FileMode.Open, FileAccess.Read))
                {
                    // Auto-detect format, supports:
                    //  - Binary Excel files (2.0-2003 format; *.xls)
                    //  - OpenXml Excel files (2007 format; *.xlsx, *.xlsb)
                    using (var reader = ExcelReaderFactory.CreateReader(stream))
                    {
                        var conf = new ExcelDataSetConfiguration
                        {
                            ConfigureDataTable = (_) => new ExcelDataTableConfiguration
                            {
                                UseHeaderRow = true
                            }
                        };
                        var dataSet = reader.AsDataSet(conf);
                        // Only the first worksheet is returned; any others in the workbook are
                        // read but dropped.
                        var result = dataSet.Tables[0];
                        return Ok(result);
                    }
                }

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "FT", ex);
                throw;
            }

        }
        /// <summary>
        /// Tells whether fullPath lies under baseFolder by comparing them as strings; a null folder
        /// never matches.
        /// </summary>
        private static bool IsInsideFolder(string fullPath, string baseFolder)
        {
            if (baseFolder == null)
            {
                return false;
            }
            string root = Path.GetFullPath(baseFolder.Length == 0 ? Directory.GetCurrentDirectory() : baseFolder);
            // The trailing separator stops a folder such as D:\Import from also matching
            // D:\ImportOld\a.xlsx.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            // The comparison ignores case, in line with how Windows treats paths.
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Returns the history the data layer keeps for the given file name and user name.
        /// </summary>
        [Route("showhistory")]
        [HttpPost]
        public IHttpActionResult showhistory(string filename,string username)
        {
            try
            {
                ImportOracBAL ob = new ImportOracBAL();
                DataTable dt = ob.showhistory(filename,username);
                return Ok(dt);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousApiController", "showhistory", ex);
                throw ex;
            }

        }

        /// <summary>
        /// Deletes one mapping by id and returns the data layer's result.
        /// </summary>
        [Route("DeleteFilemappingdata")]
        [HttpGet]
        public IHttpActionResult DeleteFilemappingdata(string filemappingid)
        {
            try
            {
                MiscellaneousOrclBAL ob = new MiscellaneousOrclBAL();
                return Ok(ob.DeleteFilemappingdata(filemappingid));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousController", "DeleteFilemappingdata", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the failed rows matching the village, file, customer and status filters; the
        /// total report below uses the same filters without status.
        /// </summary>
        [Route("GetFailedRecordsVillageReport")]
        [HttpGet]
        public IHttpActionResult GetFailedRecordsVillageReport(string villagename, string fileid, string customerid, string status)
        {
            try
            {
                MiscellaneousOrclBAL ob = new MiscellaneousOrclBAL();
                return Ok(ob.GetFailedRecordsVillageReport(villagename, fileid, customerid, status));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousController", "GetFailedRecordsVillageReport", ex);
                throw;
            }
        }

        [Route("GetTotalRecordsVillageReport")]
        [HttpGet]
        public IHttpActionResult GetTotalRecordsVillageReport(string villagename, string fileid, string customerid)
        {
            try
            {
                MiscellaneousOrclBAL ob = new MiscellaneousOrclBAL();
                return Ok(ob.GetTotalRecordsVillageReport(villagename, fileid, customerid));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousController", "GetTotalRecordsVillageReport", ex);
                throw;
            }
        }

        /// <summary>
        /// Takes the same filter as GetFileUpdDataForReport but returns the data layer's download
        /// form of the report.
        /// </summary>
        [Route("GetFileUpdDataForReportDownload")]
        [HttpPost]
        public IHttpActionResult GetFileUpdDataForReportDownload(FileUDPReport FileUDPReport)
        {
            try
            {
                MiscellaneousOrclBAL ob = new MiscellaneousOrclBAL();
                return Ok(ob.GetFileUpdDataForReportDownload(FileUDPReport));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousController", "GetFileUpdDataForReportDownload", ex);
                throw ex;
            }
        }
    }
}
