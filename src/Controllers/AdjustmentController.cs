/*
 * Exposes authenticated Web API endpoints for bulk adjustment payment spreadsheets. PostFile
 * stores an uploaded spreadsheet on the server under a unique name and returns that name.
 * GetAndInsertImportFileData takes a file name, has the business layer import it, and then returns
 * one page of the user's imported files. ApproveRejectFile records a decision on an import and
 * returns the refreshed page. The remaining actions read the header row of a configured template
 * workbook and return the stored rows of one import.
 */
using LMSBankApi.DTOs;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using ExcelDataReader;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// Every route in this controller sits under this prefix, and the Authorize attribute requires
    /// an authenticated caller.
    /// </summary>
    [RoutePrefix("api/AdjustmentPaymentApi")]
    [Authorize]
    public class AdjustmentController : ApiController
    {


        [HttpPost]
        [Route("PostFile")]
        public string PostFile()
        {

            try
            {
                CommanCls.informationLog("AdjustmentPaymentApiController", "PostFile", "Starts execution", "Step 1");
                HttpRequest request = HttpContext.Current.Request;


                string serverFolder = HttpContext.Current.Server.MapPath("~/AdjustmentImport/");
                if (!Directory.Exists(serverFolder))
                {
                    Directory.CreateDirectory(serverFolder);
                }

                // When the request has no file, the caller gets null instead of an error.
                if (request.Files.Count == 0)
                {
                    return null;
                }


                HttpPostedFile file = request.Files[0];
                // The random name has its dot removed and is joined with a millisecond timestamp
                // so that repeated uploads never overwrite each other. For example, "rates.xlsx"
                // is saved as "rates_<token>_<ddMMyyyy>_<HHmmssfff>.xlsx".
                string ext = Path.GetRandomFileName().Replace(".", "");
                string FileName = Path.GetFileNameWithoutExtension(file.FileName);
                string FileExtension = Path.GetExtension(file.FileName);
                // A file whose extension is not a spreadsheet type is rejected with null before
                // anything is written to disk.
                if (!CommanCls.IsSpreadsheet(FileExtension))
                {
                    return null;
                }
                string relativeFileName = $"{FileName}_{ext}_{DateTime.Now:ddMMyyyy_HHmmssfff}{FileExtension}";
                string uniqueFileName = Path.Combine(serverFolder, relativeFileName);
                file.SaveAs(uniqueFileName);
                // Only the name relative to the import folder is returned, never the full server
                // path.
                return relativeFileName;


            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AdjustmentPaymentApiController", "PostFile", ex);
                return null;
            }
        }

        [Route("GetAndInsertImportFileData")]
        [HttpPost]
        public IHttpActionResult GetAndInsertImportFileData(string userId, string fileName, int pageNo, int pageSize, string paymentType)
        {
            // This user check runs outside the try block, so any exception it raises is not turned
            // into a 500 by the catch below.
            CommanCls.CheckSignedInUser(userId);

            try
            {


                AdjustPaymentDto AdjPayDto = new AdjustPaymentDto();
                PaymentAdjustmentOrclBAL adjustBal = new PaymentAdjustmentOrclBAL();

                List<ImportedFile> result;

                // A blank file name skips the import step, so the same action also serves as a
                // plain page fetch.
                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    var id = adjustBal.ProcessBulkAdjustmentInsertUpdate(userId, fileName, paymentType);
                    // Uploaded is true only when the returned id is positive. An id of zero or
                    // less is still copied to ImportId.
                    AdjPayDto.Uploaded = id > 0;
                    AdjPayDto.ImportId = id;
                }

                // The string userId is converted here. A non-numeric value throws, the catch logs
                // it, and the caller gets a 500.
                result = adjustBal.GetImportedFileData(Convert.ToInt32(userId), pageNo, pageSize);

                AdjPayDto.data = result;
                // The total count comes from the TotalRecords value on the first row. An empty
                // page gives 0.
                AdjPayDto.TotalNoOfRecords = result.FirstOrDefault()?.TotalRecords ?? 0;
                return Ok(AdjPayDto);

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AdjustmentController", "GetAndInsertImportFileData", ex);
                return InternalServerError();
            }

        }


        [Route("ApproveRejectFile")]
        [HttpPost]
        public IHttpActionResult ApproveRejectFile(int userId, int fileId, string rejectionRemark, string approveReject, int pageNo, int pageSize)
        {
            CommanCls.CheckSignedInUser(userId.ToString());

            try
            {

                AdjustPaymentDto AdjPayDto = new AdjustPaymentDto();
                PaymentAdjustmentOrclBAL adjustBal = new PaymentAdjustmentOrclBAL();

                // The decision is applied before the list is read, so the returned page already
                // shows the change.
                adjustBal.ApproveRejectFile(userId, fileId, rejectionRemark, approveReject);


                var result = adjustBal.GetImportedFileData(userId, pageNo, pageSize);


                // This flag is set whenever the call above returns without throwing.
                AdjPayDto.ApprovedRejected = true;
                AdjPayDto.data = result;
                AdjPayDto.TotalNoOfRecords = result.FirstOrDefault()?.TotalRecords ?? 0;

                return Ok(AdjPayDto);

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AdjustmentController", "ApproveRejectFile", ex);
                return InternalServerError();
            }

        }


        [Route("GetTemplateFileColumns")]
        [HttpPost]
        public IHttpActionResult GetTemplateFileColumns(string tfn)
        {

            try
            {
                if (string.IsNullOrWhiteSpace(tfn))
                {
                    return BadRequest("input parameter is not valid");
                }

                CommanCls.informationLog("AdjustmentPaymentApiController", "GetTemplateFileColumns", "Initiating process to retrieve template file column structure.", "Step 1");
                List<string> ColsHeaderName = new List<string>();

                string template_FName = tfn;
                string templateBasePath = System.Configuration.ConfigurationManager.AppSettings["uploadTemplateFilePath"].ToString();
                // Appending "_" and taking the directory gives the base folder whether or not the
                // setting ends in a separator. That folder is then given exactly one trailing
                // separator. For example, "C:\T\" becomes "C:\T\", so a sibling folder such as
                // "C:\T2" cannot pass the prefix check.
                string templateDir = Path.GetDirectoryName(Path.GetFullPath(templateBasePath + "_"))
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string templateFullPath = Path.GetFullPath(templateBasePath + template_FName);
                // The resolved template path must stay inside the base folder. A name such as
                // "..\x.xlsx" that resolves outside it gets BadRequest.
                if (!templateFullPath.StartsWith(templateDir, StringComparison.OrdinalIgnoreCase))
                {
                    return BadRequest("input parameter is not valid");
                }

                using (var stream = System.IO.File.Open(templateFullPath, FileMode.Open, FileAccess.Read))
                {




                    // The factory picks the workbook format from the stream's contents.
                    var reader = ExcelReaderFactory.CreateReader(stream);

                    // UseHeaderRow makes the first row the column names, so the list built below
                    // holds the template's headers and not generic column labels.
                    var conf = new ExcelDataSetConfiguration
                    {
                        ConfigureDataTable = _ => new ExcelDataTableConfiguration
                        {
                            UseHeaderRow = true
                        }
                    };

                    var dataset = reader.AsDataSet(conf);

                    // Only the first worksheet is read.
                    foreach (DataColumn c in dataset.Tables[0].Columns)
                    {
                        ColsHeaderName.Add(c.ColumnName); // Adds the column name to the list
                    }



                }

                CommanCls.informationLog("AdminExpensePaymentApiController", "GetTemplateFileColumns", $"GetTemplateFileColumns End ", "Step 2 End"); ;
                return Ok(ColsHeaderName);

            }
            catch (Exception ex)
            {


                CommanCls.logerrors("PaymentsApiController", "GetAcccountList", ex);
                // After logging, this action rethrows the exception, while the other actions here
                // return InternalServerError.
                throw;
            }
        }

        [HttpGet]
        [Route("GetAdjsutmentFileDataByImportId")]
        public IHttpActionResult GetAdjsutmentFileDataByImportId(int importId) {


            try
            {
                PaymentAdjustmentOrclBAL adjustBal = new PaymentAdjustmentOrclBAL();
                // The rows for the given import id are returned exactly as the business layer
                // supplies them.
                List<ImportFileExcelData> result = adjustBal.GetAdjsutmentFileDataByImportId(importId);

                return Ok(result);

            }
            catch(Exception ex)
            {
                CommanCls.logerrors("AdjustmentController", "GetAdjsutmentFileDataByImportId", ex);
                return InternalServerError();
            }
        }


    }
}
