/*
 * Exposes authorized HTTP endpoints for limit configuration and head-wise limit configuration.
 * Most of them hand the request body or query values to LimitMasterServices and return its result
 * through Ok. Two file endpoints save uploaded files under server folders with unique names and
 * return the stored name. The bulk upload runs in a fixed order. UploadLimitFromService checks the
 * header names. GetXmlPath then validates every row against stored procedures, builds an XML batch
 * and counts accepted rows in the rowCount field. Only when that count equals the submitted row
 * count is the batch written and the import entry updated. Most endpoints log errors through
 * CommanCls.logerrors and rethrow them.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using Newtonsoft.Json;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Text;
using System.Web;
using System.Web.Http;
using System.Xml.Serialization;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// All actions here require an authenticated caller because of the class-level Authorize
    /// attribute, and their routes are relative to this prefix.
    /// </summary>
    [RoutePrefix("api/LimitMasterApi")]
    [Authorize]
    public class LimitMasterApiController : ApiController
    {
        /// <summary>
        /// Counts the rows GetXmlPath has accepted into the XML batch. It starts at zero on a new
        /// instance and is only increased there. UploadLimitFromService compares it with the
        /// submitted row count to decide whether to import. Calling GetXmlPath twice on one
        /// instance would carry the count over.
        /// </summary>
        int rowCount;
        /// <summary>
        /// Shared service instance used by SubmitLimitConfig and singleSubmitLimitConfig; the other
        /// actions create a local LimitMasterServices that hides this field.
        /// </summary>
        private LimitMasterServices ObjlimitMasterServices = new LimitMasterServices();
        /// <summary>
        /// for insert limit master config
        /// </summary>
        /// <returns></returns>

        [Route("SubmitLimitConfig")]
        [HttpPost]
        public IHttpActionResult SubmitLimitConfig(List<limitConfig> objlimitConfig)
        {
            // The whole list goes to SaveLimitConfig in one call and its return value becomes the
            // response body. Any exception is logged under this controller's name and rethrown, so
            // the caller still sees the failure.
            try
            {
                return Ok(ObjlimitMasterServices.SaveLimitConfig(objlimitConfig));


            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterApi", "SubmitLimitConfig", ex);
                throw ex;
            }
        }


        /// <summary>
        /// for insert limit master config
        /// </summary>
        /// <returns></returns>
        [Route("singleSubmitLimitConfig")]
        [HttpPost]
        public IHttpActionResult singleSubmitLimitConfig(limitConfig objlimitConfig)
        {
            try
            {
                // Single-record counterpart of SubmitLimitConfig, delegated to the service method
                // of the same name.
                return Ok(ObjlimitMasterServices.singleSubmitLimitConfig(objlimitConfig));


            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterApi", "SubmisingleSubmitLimitConfigtLimitConfig", ex);
                throw ex;
            }
        }

        /// <summary>
        /// For getting limit master config data
        /// </summary>
        /// <returns></returns>
        [Route("getLimitConfig")]
        [HttpPost]
        public IHttpActionResult getLimitConfig(limitConfig objlimitConfig)
        {
            try
            {
                // Creates its own service instance instead of using the field; the posted object
                // is passed through unchanged as the filter.
                LimitMasterServices ObjlimitMasterServices = new LimitMasterServices();
                return Ok(ObjlimitMasterServices.getLimitConfig(objlimitConfig));


            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterApi", "getLimitConfig", ex);
                throw ex;
            }
        }

        /// <summary>
        /// getLimitConfigExport
        /// </summary>
        /// <returns></returns>
        [Route("getLimitConfigExport")]
        [HttpGet]
        public IHttpActionResult getLimitConfigExport(string custId)
        {
            try
            {
                LimitMasterServices ObjlimitMasterServices = new LimitMasterServices();
                // The customer id from the query string is passed to the service unchanged.
                return Ok(ObjlimitMasterServices.getLimitConfigExport(custId));

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterApi", "getLimitConfigExport", ex);
                throw ex;
            }
        }

        /// <summary>
        /// For getting Account of the limit master config data
        /// </summary>
        /// <returns></returns>
        [Route("GetAcccountList")]
        [HttpPost]
        public IHttpActionResult GetAcccountList(limitConfig objlimitConfig)
        {
            try
            {
                LimitMasterServices ObjlimitMasterServices = new LimitMasterServices();
                // Returns whatever account list the service builds for the posted config object.
                return Ok(ObjlimitMasterServices.GetAcccountList(objlimitConfig));


            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterApi", "GetAcccountList", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Delete limit master config data
        /// </summary>
        /// <returns></returns>
        [Route("DeleteLimitConfig")]
        [HttpPost]
        public IHttpActionResult DeleteLimitConfig(limitConfig objlimitConfig)
        {
            try
            {
                LimitMasterServices ObjlimitMasterServices = new LimitMasterServices();
                // The posted object is handed to the service as is, and the service's result is
                // returned without change.
                return Ok(ObjlimitMasterServices.DeleteLimitConfig(objlimitConfig));


            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterApi", "DeleteLimitConfig", ex);
                throw ex;
            }
        }
        /// <summary>
        /// GetAndInsertImportFileData
        /// </summary>
        [Route("GetAndInsertImportFileData")]
        [HttpGet]
        public IHttpActionResult GetAndInsertImportFileData(string userId, string fileName)
        {
            try
            {
                // Records a new import entry for the file under the "LimitConfig" type, then reads
                // the import data for the same user and type. The insert runs first, so the read
                // comes after the new entry is written. The id returned by the insert is not part
                // of the response.
                ImportOracBAL objBAL = new ImportOracBAL();
                int importId = objBAL.InsertImportData(fileName, userId, "LimitConfig", null, null, null);
                DataTable dt = objBAL.GetImportFileData(userId, "LimitConfig");

                return Ok(dt);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterApiController", "GetAndInsertImportFileData", ex);
                throw ex;
            }
        }

        [HttpPost]
        [Route("PostFile")]
        public string PostFile()
        {
            try
            {
                // Files are stored in the ImportFiles folder under the application root.
                String path = HttpContext.Current.Server.MapPath("~/ImportFiles/");

                // File.Exists returns false for a directory path, so CreateDirectory runs on every
                // call; it leaves an existing folder unchanged.
                if (!File.Exists(path))
                {
                    string pathString = path;
                    System.IO.Directory.CreateDirectory(pathString);
                }
                string attachedFile = null;

                // check if any data file selected
                var httpRequest = HttpContext.Current.Request;
                // With no uploaded files, the method falls through to the final return null.
                if (httpRequest.Files.Count > 0)
                {
                    var docfiles = new List<string>();
                    foreach (string file in httpRequest.Files)
                    {
                        var postedFile = httpRequest.Files[file];

                        string oldFileName = Path.GetFileNameWithoutExtension(postedFile.FileName);
                        // prefix additional info to avoid overrides
                        string fileExtension = Path.GetExtension(postedFile.FileName);
                        // Extensions that CommanCls.IsServerExecutable flags are skipped without
                        // saving, so a request holding only such files returns null.
                        if (CommanCls.IsServerExecutable(fileExtension))
                        {
                            continue;
                        }
                        // The stored name is the original base name, a new GUID and the current
                        // date in dd-MM-yyyy form, with the extension kept. For example,
                        // "limits.xlsx" becomes "limits_<guid>_<dd-MM-yyyy>.xlsx", so repeated
                        // uploads of the same file do not overwrite each other.
                        string fileName = oldFileName + "_" + Guid.NewGuid().ToString() + "_"
                            + DateTime.Now.ToString("dd-MM-yyyy") + fileExtension;

                        var filePath = HttpContext.Current.Server.MapPath("~/ImportFiles/" + fileName);
                        postedFile.SaveAs(filePath);

                        docfiles.Add(filePath);
                        // Only the last saved name is kept, so with several files the caller
                        // receives just the final one.
                        attachedFile = fileName;
                    }
                    return attachedFile;
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterApiController", "PostFile", ex);
                // Rethrows the same exception after logging it.
                throw;
            }

            return null;
        }

        /// <summary>
        /// Imports a batch of limit rows on an all-or-nothing basis. It returns a StringBuilder
        /// that holds a colour word, a comma and an HTML summary, followed by the numbered row
        /// messages from GetXmlPath. Rows are written only when the header names are valid and
        /// every row passed validation.
        /// </summary>
        [Route("UploadLimitFromService")]
        [HttpPost]
        public IHttpActionResult UploadLimitFromService(List<UploadLimitConfig> UploadLimitConfig, string headerColumns, string UserId, string FileName, int importId)
        {
            UserMasterOrclBAL userBAL = new UserMasterOrclBAL();
            // The file name is rebuilt as base_stamp_importId.ext. The stamp is entry 86 of
            // DateTime.Now.GetDateTimeFormats() for the current culture, with colons, spaces and
            // slashes removed. Only the first two dot-separated parts are used, so "a.b.xlsx" with
            // import id 5 becomes "a_stamp_5.b". A name with no dot makes fileExt[1] throw, which
            // happens before the try block and so is not logged here.
            var fileExt = FileName.Split(Convert.ToChar("."));
            FileName = fileExt[0] + '_' + DateTime.Now.GetDateTimeFormats()[86].Replace(":", "").Replace(" ", "").Replace("/", "") + "_" + importId + '.' + fileExt[1];
            string msgstr = string.Empty;
            string msgColor = string.Empty;
            // Starts true and turns false if any header is outside explicitColList; it gates the
            // whole upload.
            bool IsValidRow = true;
            StringBuilder str = new StringBuilder();
            List<String> explicitColList = new List<string>() { "CustomerName", "Frequency", "FinancialYear", "AccountNumber", "ControlSum", "TotalLimit", "ExpenditureLimit", "AllocationForChildAgencyLimit", "Remarks" };
            StringBuilder invalidColumns = new StringBuilder();
            // Headers are split on commas only and compared case-sensitively without trimming. For
            // example, "CustomerName, Frequency" fails on " Frequency" because of its leading
            // space.
            string[] arrColumnheaders = headerColumns.Split(',');
            foreach (var item in arrColumnheaders)
            {
                if (!explicitColList.Contains(item))
                {
                    IsValidRow = false;
                    // Each unknown header is appended followed by ", ", and the list appears in
                    // the red message below.
                    invalidColumns.Append(item + ", ");
                }

            }

            int sucessRowsCount = 0;
            try
            {
                if (IsValidRow)
                {
                    // GetXmlPath appends row messages to str through the ref parameter and
                    // increases rowCount for every row it puts in the XML. If it throws, the catch
                    // below returns str with the messages gathered so far and no colour prefix.
                    string listData = GetXmlPath(UploadLimitConfig, ref str, UserId, FileName, importId);
                    if (listData.Length > 0)
                    {
                        // Rows are imported only when every submitted row was accepted; one
                        // rejected row leaves rowCount short and nothing is written. An empty list
                        // also passes this test, so the procedure is then called with a root
                        // element and no rows.
                        if (UploadLimitConfig.Count() == rowCount)//allowing to import
                        {
                            OracleCommand cmd = new OracleCommand();
                            // UDPUploadLimitConfig receives the whole batch as one XmlType
                            // parameter with the user id. The msg column of the first row in its
                            // cursor is read as the number of rows stored.
                            cmd.Parameters.Add("v_UploadLimitConfigXml", OracleDbType.XmlType).Value = listData;
                            cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = UserId;
                            cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                            var dtAccount = ClsOracleDataBase.GetDataTable("UDPUploadLimitConfig", cmd, "uploadAccount");
                            sucessRowsCount= Convert.ToInt32(dtAccount.Rows[0]["msg"]);

                            //Import summary table update
                            ImportOracBAL objBAL = new ImportOracBAL();

                            // Records the row count on the import entry with a single space in the
                            // error-file position. A full pass produces no row messages, so
                            // GetXmlPath wrote no log file.
                            objBAL.UpdateImportData(FileName, UserId," ", UploadLimitConfig.Count(), importId, ClsOracleDataBase.getConnection(), null);
                        }
                        else
                        {
                            sucessRowsCount = 0;//not allowed to import
                        }
                        // The colour word and a comma come before the HTML. Zero stored rows gives
                        // Red, all rows gives Green, and anything between gives Orange. For
                        // example, 3 rows with msg 2 gives "Orange,<br/> Records 2/3 imported,
                        // ...".
                        if (sucessRowsCount == 0)
                        {
                            msgColor = ("Red" + "," + "<br/>" + " Records " + 0 + "/" + UploadLimitConfig.Count.ToString() + " imported, Please see below details for Failed records ," + "<br/>" + " <b>Import Summary</b> <br/>");
                        }
                        else if (sucessRowsCount == UploadLimitConfig.Count)
                        {
                            msgColor = ("Green" + "," + "<br/>" + " Records " + sucessRowsCount + "/" + UploadLimitConfig.Count.ToString() + " imported" + "," + "<br/>" );
                        }
                        else
                        {
                            msgColor = ("Orange" + "," + "<br/>" + " Records " + sucessRowsCount + "/" + UploadLimitConfig.Count.ToString() + " imported, Please see below details for Failed records," + "<br/>" + " <b>Import Summary</b> <br/>");
                        }
                    }
                    // Inserting at position 0 puts the summary ahead of the row messages that
                    // GetXmlPath already appended.
                    str.Insert(0, msgColor);
                }
                else
                {
                    // With invalid headers, no row is validated or imported. For an unknown header
                    // "Amt" the text reads "Red,<br/> 0 Column Amt,  does not belong to the table
                    // ,<br/>".
                    str.Append("Red" + "," + "<br/>" + " 0 Column " + invalidColumns.ToString() + " does not belong to the table " + "," + "<br/>");
                }
            }
            catch (Exception ex)
            {
                // The exception is logged but not rethrown, so the caller still gets a success
                // status with whatever text str holds.
                CommanCls.logerrors("LimitMasterApiController", "UploadLimitFromService", ex);

            }
            return Ok(str);
        }




        /// <summary>
        /// Validates every uploaded row and appends numbered messages for each problem to
        /// returnResult. It returns an XML document with root UploadLimitConfig and one Rows
        /// element per accepted row. Checks mix in-memory rules with stored-procedure lookups for
        /// the customer, the account, an existing limit and the UPLOADLIMITCHECK rule. When any
        /// message was produced and importId is positive, the messages are also written to a text
        /// file, and its path is stored on the import entry.
        /// </summary>
        public string GetXmlPath(List<UploadLimitConfig> uploadLimitConfig, ref StringBuilder returnResult, string UserId, string FileName, int importId)
        {
            // Row numbers start at 2 because i is increased before any message is written, so the
            // first item is reported as 2 and the second as 3.
            int i = 1;
            StringBuilder sb = new StringBuilder();
            // This flag is shared by all rows and never reset in the loop. Once one row fails,
            // every later row is also left out of the XML and skips the IfLimitAlreadyExists
            // lookup. The caller's count check rejects the batch in that case anyway.
            bool IsValidRow = true;
            try
            {

                sb.Append("<UploadLimitConfig>");
                foreach (var item in uploadLimitConfig)
                {
                    string AccountNumber = string.Empty;
                    // Stays 0 when the name is missing or not found, which later triggers the
                    // "Customer not exists" message.
                    int CustomerId = 0;
                    i = i + 1;
                    int GlID = 0;
                    // Holds the id of the customer that owns the account, taken from
                    // CheckAccountNumber; the row is accepted only when it equals CustomerId.
                    int accountnum = 0;
                    int limitexists = 0;
                    string limitexistsmsg = string.Empty;
                    string funFinancialYearSet = "";
                    string funFinancialLastYearSet = "";
                    long limitsumFinacialYear = 0;
                    // Counts all items with the same FinancialYear and AccountNumber, including
                    // the current one, so every copy of a duplicate is reported. For example, two
                    // such rows at positions 2 and 3 both get the message.
                    bool isItemCountGreaterOne = uploadLimitConfig.Where(limit => limit.FinancialYear == item.FinancialYear && limit.AccountNumber == item.AccountNumber).Count() > 1;
                    // Sums TotalLimit over the whole file, regardless of year or account, and
                    // recomputes the same total for each item. If Convert.ToInt64 cannot convert a
                    // TotalLimit value, the exception ends the whole call before the numeric check
                    // below can report it.
                    limitsumFinacialYear = uploadLimitConfig.Sum(limit => Convert.ToInt64(limit.TotalLimit));
                    if (isItemCountGreaterOne)
                    {
                        IsValidRow = false;
                        returnResult.Append(i.ToString() + " Found Dublicate limit for Account " + item.AccountNumber + " with same Financial Year " + item.FinancialYear + " in uploaded file. \r\n");
                    }

                    OracleCommand receiveListaccnt = new OracleCommand();

                    // A missing name yields both this message and, further down, "Customer not
                    // exists", since CustomerId stays 0.
                    if (string.IsNullOrEmpty(item.CustomerName))
                    {
                        IsValidRow = false;
                        returnResult.Append(i.ToString() + " Customer Name is required . \r\n");
                    }
                    if (string.IsNullOrEmpty(item.AccountNumber))
                    {
                        IsValidRow = false;
                        returnResult.Append(i.ToString() + " Account Number is required . \r\n");
                    }


                    if (item.CustomerName != "" && item.CustomerName != null)
                    {


                        OracleCommand receiveList = new OracleCommand();
                        receiveList.Parameters.Add("v_CustomerName", OracleDbType.Varchar2).Value = item.CustomerName;
                        // UDPIsExistCustomerName matches the name. The first row's CustPkId
                        // becomes CustomerId, and an empty result leaves it at 0.
                        var dtCustomer = ClsOracleDataBase.GetDataTable("UDPIsExistCustomerName", receiveList, "");

                        if (dtCustomer.Rows.Count > 0)
                        {
                            DataRow tmp = dtCustomer.Rows[0];
                            CustomerId = Convert.ToInt32(tmp["CustPkId"].ToString());
                        }
                    }

                    if (item.AccountNumber != "" && item.AccountNumber != null)
                    {
                        accountnum = 0;
                        AccountNumber = item.AccountNumber;
                        OracleCommand receiveListAcc = new OracleCommand();
                        receiveListAcc.Parameters.Add("v_AccountNumber", OracleDbType.NVarchar2).Value = AccountNumber;
                        receiveListAcc.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        // The first column of CheckAccountNumber's first row decides whether the
                        // account exists, and CUSTOMERID gives the owning customer. Rows[0] is
                        // read without a count check, so an empty result throws out of the method.
                        var dtAccount = ClsOracleDataBase.GetDataTable("CheckAccountNumber", receiveListAcc, "");

                        if (Convert.ToInt32(dtAccount.Rows[0][0]) > 0)
                        {
                            accountnum = Convert.ToInt32(dtAccount.Rows[0]["CUSTOMERID"].ToString());
                        }
                        else
                        {
                            IsValidRow = false;
                            returnResult.Append(i.ToString() + " Account Number does not exsists with given Customer. \r\n");
                        }
                    }
                    // An empty frequency gets the required message. Otherwise the value must be
                    // exactly "Yearly" or "Daily", case included, so "yearly" is rejected.
                    if (string.IsNullOrEmpty(item.Frequency))
                    {
                        IsValidRow = false;
                        returnResult.Append(i.ToString() + " Frequency is required . \r\n");
                    }

                    if (!string.IsNullOrWhiteSpace(item.Frequency))
                    {
                        if (item.Frequency.ToString() != "Yearly" && item.Frequency.ToString() != "Daily")
                        {
                            IsValidRow = false;
                            returnResult.Append(i.ToString() + " Frequency should be Yearly or Daily.\r\n");
                        }
                    }



                    
                    // The existing-limit lookup runs only while IsValidRow is still true, so any
                    // earlier failure in this row or a previous one skips it.
                    if ((item.AccountNumber != "" && item.AccountNumber != null) && IsValidRow  )
                    {
                        OracleCommand receiveList11 = new OracleCommand();
                        receiveList11.Parameters.Add("v_AccountNumber", OracleDbType.NVarchar2).Value = AccountNumber;
                        receiveList11.Parameters.Add("v_CustomerId", OracleDbType.Int32).Value = CustomerId;
                        receiveList11.Parameters.Add("v_Frequency", OracleDbType.NVarchar2).Value = item.Frequency;
                        receiveList11.Parameters.Add("v_FinancialYear", OracleDbType.NVarchar2).Value = item.FinancialYear;
                        receiveList11.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        // Any returned row means a limit is already stored for that account,
                        // customer, frequency and year, and its LIMITCONFIGMASTERID fails the row
                        // below.
                        var dt = ClsOracleDataBase.GetDataTable("IfLimitAlreadyExists", receiveList11, "");

                        if (dt.Rows.Count > 0)
                        {
                            limitexists = Convert.ToInt32(dt.Rows[0]["LIMITCONFIGMASTERID"].ToString());

                        }
                    }
                    if (CustomerId == 0)
                    {
                        IsValidRow = false;
                        returnResult.Append(i.ToString() + " Customer not exists. \r\n");
                    }
                    if (limitexists != 0)
                    {
                        IsValidRow = false;
                        returnResult.Append(i.ToString() + " Limit already exists . \r\n");
                    }
                    if (string.IsNullOrEmpty(item.FinancialYear))
                    {
                        IsValidRow = false;
                        returnResult.Append(i.ToString() + " Financial Year is required. \r\n");
                    }

                    if (!string.IsNullOrEmpty(item.FinancialYear))
                    {
                        // Only values longer than four characters or rejected by CommanCls.Numeric
                        // fail. For example, "24-25" fails on length, while a value shorter than
                        // four characters passes the length test.
                        if (item.FinancialYear.Length > 4 || !CommanCls.Numeric(item.FinancialYear))
                        {
                            IsValidRow = false;
                            returnResult.Append(i.ToString() + " Financial Year is not valid Please enter in Numeric YYYY Format. \r\n");
                        }
                    }
                   

                    if (string.IsNullOrEmpty(item.TotalLimit.ToString()))
                    {
                        IsValidRow = false;
                        returnResult.Append(i.ToString() + " Total Limit is required . \r\n");
                    }
                    if (!CommanCls.Numeric(item.TotalLimit))
                    {
                        IsValidRow = false;
                        returnResult.Append(i.ToString() + " Total Limit should be numeric. \r\n");
                    }
                   
                    // Problems with Amount are reported under the label Expenditure Limit.
                    if (string.IsNullOrEmpty(item.Amount.ToString()))
                    {
                        IsValidRow = false;
                        returnResult.Append(i.ToString() + " Expenditure Limit is required . \r\n");
                    }
                    if (!CommanCls.Numeric(item.Amount.ToString()))
                    {
                        IsValidRow = false;
                        returnResult.Append(i.ToString() + " Expenditure Limit should be numeric. \r\n");
                    }
                    //total limit
                    int txtTotalLimitConfig = (item.TotalLimit.ToString() == "" ? 0 : Convert.ToInt32(item.TotalLimit));
                    //exponditure limit
                    int txtAmount = (item.Amount.ToString() == "" ? 0 : Convert.ToInt32(item.Amount));
                    // UPLOADLIMITCHECK runs only when the account and customer were both found,
                    // frequency and year are present, and both the row's limit and the file-wide
                    // sum are non-zero. Unlike the existing-limit lookup, it runs even if the row
                    // already failed, so its message can add to earlier ones.
                    if (accountnum != 0 && CustomerId != 0)
                    {
                        if (!string.IsNullOrEmpty(item.Frequency))
                        {
                            if (!string.IsNullOrEmpty(item.FinancialYear))
                            {
                                if (txtTotalLimitConfig != 0)
                                {
                                    if (Convert.ToInt64(limitsumFinacialYear) != 0)
                                    {
                                        try
                                        {
                                            OracleCommand receiveListlimit = new OracleCommand();
                                            receiveListlimit.Parameters.Add("p_AccountNumber", OracleDbType.Varchar2).Value = item.AccountNumber;
                                            receiveListlimit.Parameters.Add("p_CustomerId", OracleDbType.Varchar2).Value = CustomerId;
                                            receiveListlimit.Parameters.Add("p_TenureDesc", OracleDbType.Varchar2).Value = item.Frequency;
                                            receiveListlimit.Parameters.Add("p_FinancialYr", OracleDbType.Varchar2).Value = item.FinancialYear;
                                            // The row's limit is sent as Int32 and the file-wide
                                            // sum as Int64, so a single TotalLimit outside the
                                            // Int32 range throws in Convert.ToInt32.
                                            receiveListlimit.Parameters.Add("p_TotalLimit", OracleDbType.Int32).Value = Convert.ToInt32(item.TotalLimit);
                                            receiveListlimit.Parameters.Add("p_TotalLimitOfFile", OracleDbType.Int64).Value = limitsumFinacialYear;
                                            receiveListlimit.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                                            var dtLimit = ClsOracleDataBase.GetDataTable("UPLOADLIMITCHECK", receiveListlimit, "");

                                            if (dtLimit.Rows.Count > 0)
                                            {
                                                DataRow tmp = dtLimit.Rows[0];
                                                // A non-zero iserror fails the row and appends
                                                // errormessage as given; GlID only holds that flag.
                                                GlID = Convert.ToInt32(tmp["iserror"].ToString());
                                                limitexistsmsg = tmp["errormessage"].ToString();
                                                if (GlID != 0)
                                                {
                                                    IsValidRow = false;
                                                    returnResult.Append(i.ToString() + " " + limitexistsmsg + ". \r\n");

                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            CommanCls.logerrors("LimitMasterApiController", "GetXmlPath", e);
                                            // Rethrown after logging; the outer catch logs the
                                            // same exception again before passing it on.
                                            throw e;
                                        }






                                    }
                                }

                            }

                        }
                    }

                    // A row reaches the XML only when all required fields are present, the account
                    // was found, no limit is stored, the account is owned by the named customer
                    // and nothing has failed so far. An account owned by a different customer is
                    // left out without any message, which still leaves rowCount short.
                    if (!string.IsNullOrEmpty(item.CustomerName) && !string.IsNullOrEmpty(item.AccountNumber) && !string.IsNullOrEmpty(item.Frequency) && !string.IsNullOrEmpty(item.FinancialYear) && !string.IsNullOrEmpty(item.TotalLimit.ToString()))
                    {
                        if (accountnum != 0 && limitexists == 0 && CustomerId == accountnum)
                        {
                            if (IsValidRow)
                            {
                                // Values are written into the elements as plain text in the order
                                // shown. StartDate and EndDate come from strings that stay empty,
                                // and Remarks takes item.Renark.
                                sb.Append("<Rows> <CustomerId>" + CustomerId.ToString() + "</CustomerId>" +
                                   "<StructureType>" + item.StructureType + "</StructureType>" +
                                   "<Frequency>" + item.Frequency + "</Frequency>" +
                                   "<FinancialYear>" + item.FinancialYear + "</FinancialYear>" +
                                   "<Month>" + item.Month + "</Month>" +
                                   "<Quarter>" + item.Quarter + "</Quarter>" +
                                   "<AccountNumber>" + item.AccountNumber + "</AccountNumber>" +
                                   "<ControlSum>" + item.ControlSum + "</ControlSum>" +
                                   "<TotalLimit>" + item.TotalLimit + "</TotalLimit>" +
                                   "<Amount>" + item.Amount.ToString() + "</Amount>" +
                                   "<ChildAgencyLimit>" + item.ChildAgencyLimit + "</ChildAgencyLimit>" +
                                   "<StartDate>" + funFinancialYearSet + "</StartDate>" +
                                   "<EndDate>" + funFinancialLastYearSet + "</EndDate>" +
                                   "<Remarks>" + item.Renark + "</Remarks></Rows>");

                              // Only increased here, so rowCount equals the number of Rows
                              // elements written.
                              rowCount++;
                            }

                        }
                    }
                }
                sb.Append("</UploadLimitConfig>");
                
                string resultString = returnResult.ToString();
                

                // A log is written only when some message exists and importId is positive;
                // otherwise the import entry is left for the caller to update.
                if (resultString != string.Empty && importId>0)
                {
                    int ToatlRowCount = uploadLimitConfig.Count();
                    // The ErrorFile setting is joined to the file name by plain concatenation, so
                    // it must end with a path separator.
                    string path = ConfigurationManager.AppSettings["ErrorFile"].ToString();

                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    string filename = Path.GetFileNameWithoutExtension(FileName);
                    // FileName already holds the caller's stamp and import id, so the id appears
                    // twice; "limits_stamp_7.xlsx" with id 7 gives "limits_stamp_7_7.txt".
                    // File.CreateText replaces an existing file of that name.
                    string errlogfileName = filename + '_' + importId + ".txt";
                    string logFilePath = path + errlogfileName;
                    StreamWriter objusesrErrorlog = System.IO.File.CreateText(logFilePath);
                    objusesrErrorlog.WriteLine("-------------------START-------------" + DateTime.Now.ToString());
                    objusesrErrorlog.WriteLine(resultString);
                    objusesrErrorlog.WriteLine("-------------------END-------------" + DateTime.Now.ToString());
                    objusesrErrorlog.Close();

                    //Import summary table update
                    ImportOracBAL objBAL = new ImportOracBAL();

                    // When rows failed, this is the update that stores the log path, because the
                    // caller's own update runs only after every row passed.
                    objBAL.UpdateImportData(FileName, UserId, logFilePath, ToatlRowCount, importId, ClsOracleDataBase.getConnection(), null); 

                }

            }




            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterApiController", "GetXmlPath", ex);
                throw ex;
            }

            // Returns the XML even when rows failed; the caller uses rowCount to decide whether to
            // send it.
            return sb.ToString();
        }





        /// <summary>
        /// For postofficeorderfile file upload
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("PostOfficeOrderFile")]
        public string PostOfficeOrderFile()
        {
            try
            {
                string attachedFile = string.Empty;
                string filename = null;
                // CreateDirectory leaves an existing OfficeOrderLetters folder unchanged, so no
                // existence check is needed.
                System.IO.Directory.CreateDirectory(HttpContext.Current.Server.MapPath("~/OfficeOrderLetters/"));
                var httpRequest = HttpContext.Current.Request;
                if (httpRequest.Files.Count > 0)
                {
                    var docfiles = new List<string>();
                    foreach (string file in httpRequest.Files)
                    {
                        var postedFile = httpRequest.Files[file];
                        string oldFileName = Path.GetFileNameWithoutExtension(postedFile.FileName);
                        string fileExtension = Path.GetExtension(postedFile.FileName);
                        // Uses the same skip rule and naming scheme as PostFile, with files stored
                        // under OfficeOrderLetters instead.
                        if (CommanCls.IsServerExecutable(fileExtension))
                        {
                            continue;
                        }
                        string fileName = oldFileName + "_" + Guid.NewGuid().ToString() + "_"
                            + DateTime.Now.ToString("dd-MM-yyyy") + fileExtension;

                        var filePath = HttpContext.Current.Server.MapPath("~/OfficeOrderLetters/" + fileName);
                        postedFile.SaveAs(filePath);

                        docfiles.Add(filePath);
                        filename = fileName;

                    }
                    // Returns the last stored name, or null when every file was skipped.
                    return filename;
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterApiController", "PostOfficeOrderFile", ex);
                throw ex;
            }
            return null;
        }

        /// <summary>
        /// For Submit limit head master config
        /// </summary>
        /// <returns></returns> 

        [Route("SubmitHeadLimitConfig")]
        [HttpPost]
        public IHttpActionResult SubmitHeadLimitConfig(List<HeadWiseLimitConfig> objheadlimitConfig)
        {
            try
            {
                LimitMasterServices ObjlimitMasterServices = new LimitMasterServices();
                // The whole list goes to SaveHeadLimitConfig in one call, and its result becomes
                // the response body.
                return Ok(ObjlimitMasterServices.SaveHeadLimitConfig(objheadlimitConfig));

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterApi", "SubmitHeadLimitConfig", ex);
                throw ex;
            }
        }

        /// <summary>
        /// For getting head limit master config data
        /// </summary>
        /// <returns></returns>
        [Route("GetHeadLimitConfig")]
        [HttpPost]
        public IHttpActionResult GetHeadLimitConfig(HeadWiseLimitConfig objheadlimitConfig)
        {
            try
            {
                LimitMasterServices ObjlimitMasterServices = new LimitMasterServices();
                // The posted object is passed through unchanged as the filter for head-wise
                // limits.
                return Ok(ObjlimitMasterServices.GetHeadLimitConfig(objheadlimitConfig));

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterApi", "GetHeadLimitConfig", ex);
                throw ex;
            }
        }

        /// <summary>
        /// For getting limit header component
        /// </summary>
        /// <returns></returns>
        [Route("GetLimitHeadComponentList")]
        [HttpGet]
        public IHttpActionResult GetLimitHeadComponentList(string param)
        {
            try
            {
                LimitMasterServices ObjlimitMasterServices = new LimitMasterServices();
                // The param value from the query string is passed to the service unchanged.
                return Ok(ObjlimitMasterServices.GetLimitHeadComponentList(param));

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterApi", "GetLimitHeadComponentList", ex);
                throw ex;
            }
        }

        /// <summary>
        /// DeleteHeadLimit data
        /// </summary>
        /// <returns></returns>
        [Route("DeleteHeadLimit")]
        [HttpPost]
        public IHttpActionResult DeleteHeadLimit(HeadWiseLimitConfig objheadlimitConfig)
        {
            try
            {
                LimitMasterServices ObjlimitMasterServices = new LimitMasterServices();
                // Deletion is delegated with the posted object as is, and the service's result is
                // returned.
                return Ok(ObjlimitMasterServices.DeleteHeadLimit(objheadlimitConfig));

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterApi", "DeleteHeadLimit", ex);
                throw ex;
            }
        }

        /// <summary>
        /// for Update FolderPath In LimitConfig
        /// </summary>
        /// <returns></returns>

        [Route("UpdateFolderPathInLimitConfig")]
        [HttpGet]

        public IHttpActionResult UpdateFolderPathInLimitConfig(String limitconfigid, String filename)
        {
            try
            {
                LimitMasterServices ObjlimitMasterService = new LimitMasterServices();
                // Both values arrive as query-string text and are passed to the service unchanged.
                return Ok(ObjlimitMasterService.UpdateFolderPathInLimitConfig(limitconfigid, filename));

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterApi", "UpdateFolderPathInLimitConfig", ex);
                throw ex;
            }
        }

        /// <summary>
        /// for list of limitconfig
        /// </summary>
        /// <returns></returns>

        [Route("fngetlimitdata")]
        [HttpGet]
        public IHttpActionResult fngetlimitdata(string Userid, string PageNo, string PageSize, string TransferType,
                                                string Tenure, string FinYr, string AccountNumber, string Amount,
                                                string OfficeOrderNo, string CustId)
        {
            try
            {
                List<limitConfig> getDetailList = new List<limitConfig>();
                LimitMasterServices ObjlimitMasterService = new LimitMasterServices();

                // All paging and filter values arrive as query-string text and are handed to
                // GetLimitData in the same order. The service result replaces the empty list
                // created above.
                getDetailList = ObjlimitMasterService.GetLimitData(Userid, PageNo, PageSize, TransferType,
                                                                   Tenure, FinYr, AccountNumber, Amount,
                                                                   OfficeOrderNo, CustId);

                return Ok(getDetailList);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterApiController", "", ex);
                throw ex;
            }
        }

    }
}
