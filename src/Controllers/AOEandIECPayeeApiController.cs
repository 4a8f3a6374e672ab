/*
 * Exposes the payee endpoints under api/AOEandIECPayeeApi and handles bulk payee uploads. Most
 * actions log a step, create a fresh AOEandIECPayeeOrclBAL, return its result through Ok, and on
 * failure log the exception and rethrow it. The template upload path works in a fixed order.
 * Header names are checked first. GetXmlPath then resolves an MMID for each row, validates the row
 * and builds an XML document from the accepted rows, counting them in the shared rowCount field.
 * The stored procedure runs only when that count equals the number of rows submitted. The file
 * import path runs separately: PostFile stores uploads, and GetAndInsertImportFileData registers
 * an import, reads and validates the sheet, bulk-inserts it, runs the upload procedure, moves the
 * file and returns one page of import history.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using ExcelDataReader;
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// Every action needs an authenticated caller because of the Authorize filter. Each route is
    /// the prefix joined to the action's Route value, so GetPayeeList is served at
    /// api/AOEandIECPayeeApi/GetAEOandIECPayeeList.
    /// </summary>
    [RoutePrefix("api/AOEandIECPayeeApi")]
    [Authorize]
    public class AOEandIECPayeeApiController : ApiController
    {
        /// <summary>
        /// Shared command slot for InsertImportData, GetImportFileData,
        /// GetTemplateFileAEOIECPayeeData and ApprovalAEOIECFileData. Each of them assigns a new
        /// OracleCommand before adding parameters. GetImportFileData and
        /// GetTemplateFileAEOIECPayeeData read the total-count output parameter back from this same
        /// object after the call. Other methods declare a local cmd that hides this field.
        /// </summary>
        private OracleCommand cmd;
        /// <summary>
        /// Both GetXmlPath overloads add one here for each row they write into the XML. UploadPayee
        /// and UploadPayeeFromService compare it with the submitted row count to decide whether to
        /// save. Nothing in this class resets it, so a correct comparison depends on it being 0
        /// when an upload starts on this instance.
        /// </summary>
        private int rowCount = 0;
        string items = "";
        readonly string _AccLogFilePath;
        /// <summary>
        /// Holds the business-layer object. Each action that uses it overwrites it with a new
        /// instance first, so no state carries from one call to the next through this field.
        /// </summary>
        AOEandIECPayeeOrclBAL _PayeeOrclBalObj;
        string IsMobileValid = string.Empty;
        string IsEmailValid = string.Empty;
        clsEncr decrypt = new clsEncr();

        #region Payee Controller
        /// <summary>
        /// Function to get the list of payees
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="PayeeId"></param>
        /// <param name="PageNo"></param>
        /// <param name="PageSize"></param>
        /// <param name="PayeeName"></param>
        /// <param name="PayeeType"></param>
        /// <param name="jobCardNumber"></param>
        /// <param name="EmailId"></param>
        /// <param name="MobileNumber"></param>
        /// <param name="CreatedBy"></param>
        /// <param name="CreatedDate"></param>
        /// <param name="RequestType"></param>
        /// <param name="Status"></param>
        /// <param name="SortOrder"></param>
        /// <param name="flag"></param>
        /// <returns>List of payees with their details</returns>
        [HttpGet]
        [Route("GetAEOandIECPayeeList")]
        public IHttpActionResult GetPayeeList(string userId, string PayeeId, string PageNo, string PageSize, string PayeeName, string PayeeType, string jobCardNumber, string EmailId, string MobileNumber, string CreatedBy, DateTime? CreatedDate, string RequestType, string Status, string SortOrder, string flag)
        {
            // Passes all fifteen filters through unchanged; paging, sorting and the flag are not
            // parsed or checked here. CreatedDate is nullable, so an absent or empty query value
            // binds as null.
            try
            {
                CommanCls.informationLog("AOEandIECPayeeApiController", "GetPayeeList", "Get AOE and IEC PayeeList", "Step 1");
                _PayeeOrclBalObj = new AOEandIECPayeeOrclBAL();
                return Ok(_PayeeOrclBalObj.GetPayeeList(userId, PayeeId, PageNo, PageSize, PayeeName, PayeeType, jobCardNumber, EmailId, MobileNumber, CreatedBy, CreatedDate, RequestType, Status, SortOrder, flag));
            }
            catch (Exception ex)
            {
                // Logged under the controller label "AOEandIECPayeeController". The bare throw
                // rethrows the same exception with its original stack, so the client receives Web
                // API's error response rather than an Ok result.
                CommanCls.logerrors("AOEandIECPayeeController", "GetAOEandIECPayeeList", ex);
                throw;
            }
        }

        /// <summary>
        /// Function to Get Edited Payee Info By PayeeId
        /// </summary>
        /// <param name="payeeId"></param>
        /// <returns></returns>
        [Route("AEOandIECPayeeMaster")]
        [HttpGet]
        public IHttpActionResult GetEditedPayeeInfoByPayeeId(string payeeId)
        {
            // Forwards the payee id exactly as received; any decryption or parsing happens in the
            // business layer.
            try
            {
                CommanCls.informationLog("AOEandIECPayeeApiController", "GetEditedPayeeInfoByPayeeId", "Get Edited Payee Info By PayeeId", "Step 1 ");
                _PayeeOrclBalObj = new AOEandIECPayeeOrclBAL();
                return Ok(_PayeeOrclBalObj.GetEditedPayeeInfoByPayeeId(payeeId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AOEandIECPayeeController", "AEOandIECPayeeMaster", ex);
                throw;
            }
        }

        /// <summary>
        /// Function to add or edit a payee entry in the system.
        /// </summary>
        /// <param name="payee">Payee object containing the payee details.</param>
        /// <returns>Returns an OkNegotiatedContentResult with success or failure status.</returns>
        [HttpPost]
        [Route("AddEditAEOandIECPayee")]
        public IHttpActionResult AddEditPayee([FromBody] AOEandIECPayee payee, [FromUri]string MMID)
        {
            // The payee comes from the request body and MMID from the query string. If the body is
            // missing or cannot be bound, payee is null, the JointMembers access throws, and the
            // catch logs and rethrows.
            try
            {
                CommanCls.informationLog("AOEandIECPayeeApiController", "AddEditPayee", "To add or edit payee details", "Step 1");
                // A missing JointMembers list becomes an empty list, so the business layer and the
                // log line below always receive a list.
                if (payee.JointMembers == null)
                {
                    payee.JointMembers = new List<JointMembers>();
                }
                CommanCls.informationLog("AOEandIECPayeeApiController", "AddEditPayee", $"Received {payee.JointMembers?.Count ?? 0} JointMembers", "JointMembers Info");
                _PayeeOrclBalObj = new AOEandIECPayeeOrclBAL();
                // Returns whatever AddEditPayee yields, which is the success or failure status
                // described in the summary above.
                return Ok(_PayeeOrclBalObj.AddEditPayee(payee,MMID));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AOEandIECPayeeController", "AddEditAEOandIECPayee", ex);
                throw;
            }
        }


        /// <summary>
        /// Deletes a single Payee from the system based on the provided Payee ID and Status.
        /// </summary>
        /// <param name="id">The unique identifier for the Payee.</param>
        /// <param name="status">The status of the Payee.</param>
        /// <returns>An ActionResult indicating the outcome of the deletion operation.</returns>
        [Route("DeleteAOEandIECPayeeListById")]
        [HttpGet]
        public IHttpActionResult DeletePayeeListById(string id, string status, string userId)
        {
            // A GET request that deletes one payee: id, status and userId are forwarded as
            // strings, and the caller's result is returned as is.
            try
            {
                CommanCls.informationLog("AOEandIECPayeeApiController", "DeletePayeeListById", "Delete Payee List By Id", "Step 1");
                _PayeeOrclBalObj = new AOEandIECPayeeOrclBAL();
                return Ok(_PayeeOrclBalObj.DeletePayeeListById(id, status, userId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AOEandIECPayeeController", "DeleteAOEandIECPayeeListById", ex);
                throw;
            }
        }

        /// <summary>
        /// Deletes multiple Payees from the system based on the provided Payee ID and Status.
        /// </summary>
        /// <param name="id">The unique identifier for the Payee.</param>
        /// <param name="status">The status of the Payee.</param>
        /// <returns>An ActionResult indicating the outcome of the deletion operation.</returns>
        [Route("DeleteBulkAOEandIECPayeeListById")]
        [HttpGet]
        public IHttpActionResult DeleteBulPayeeListById(string id, string status, string userId)
        {
            // Same shape as the single delete but calls DeleteBulPayeeListById. The id string is
            // forwarded whole, so how several ids are packed into it is decided by the business
            // layer.
            try
            {
                CommanCls.informationLog("AOEandIECPayeeApiController", "DeleteBulPayeeListById", "Delete Bulk Payee List By Id", "Step 1");
                _PayeeOrclBalObj = new AOEandIECPayeeOrclBAL();
                return Ok(_PayeeOrclBalObj.DeleteBulPayeeListById(id, status, userId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AOEandIECPayeeController", "DeleteBulkAOEandIECPayeeListById", ex);
                throw;
            }
        }

        /// <summary>validates the account number, IFSC code, and mobile number provided in the request.</summary>
        /// <param name="PayeeName">Payee Name</param>
        /// <param name="AccountNumber">Account Number.</param>
        /// <param name="MobileOrIFSC">Mobile Number or IFSC Code.</param>
        /// <returns>This returns a string value indicating whether validation was successful or not.</returns>
        [HttpPost]
        [Route("ValidateAcNoOFSCMoNumber")]
        public IHttpActionResult ValidateAcNoOFSCMoNumber([FromUri] string PayeeName, [FromUri] string AccountNumber, [FromUri] string MobileOrIFSC)
        {
            // All three values come from the query string of a POST. The reply is the MMID string
            // from the overload below: an IMPS-generated MMID for a mobile number, the
            // ValidateIFSC result otherwise.
            return Ok(ValidateAcNoIFSCMoNumber(PayeeName, AccountNumber, MobileOrIFSC));
        }


        /// <summary>
        /// Validates the account number, IFSC code, and mobile number format.
        /// </summary>
        /// <param name="AccountNumber">The account number.</param>
        /// <param name="MobileOrIFSC">The IFSC code or mobile number.</param>
        /// <returns>A string indicating the validation result.</returns>
        public string ValidateAcNoIFSCMoNumber(string PayeeName, string AccountNumber, string MobileOrIFSC)
        {
            // Decides between the mobile and IFSC paths by whether MobileOrIFSC parses as a long,
            // then returns the MMID obtained for that path. UploadPayeeFromService's GetXmlPath
            // calls this once per row and treats an empty result as an invalid mobile or IFSC.
            try
            {
                CommanCls.informationLog("AOEandIECPayeeApiController", "ValidateAcNoIFSCMoNumber", "Validates account number, IFSC code, and mobile number format or existence.", "Step 1");
                // Used only to make a transaction reference number. Next(0, 99999999) yields 0 to
                // 99,999,998, and "D12" pads it to twelve digits, so 4567 becomes "000000004567".
                var rnd = new Random();
                long mobileNumber;
                string MMId = "";
                // long.TryParse with default styles accepts an optional sign and surrounding
                // whitespace. For example, "9876543210" takes the mobile path, while any value
                // containing letters, and null, takes the IFSC path.
                var isMobile = long.TryParse(MobileOrIFSC, out mobileNumber);
                if (isMobile)
                {

                    List<dynamic> lstData = new List<dynamic>();

                    // IMPSGenMMID takes a list, so the single request is wrapped in a one-element
                    // list. The property names on the ExpandoObject are the ones that call reads.
                    dynamic request = new System.Dynamic.ExpandoObject();
                    request.remitterMobileNo = MobileOrIFSC;
                    request.remitterAccNo = AccountNumber;
                    request.remitterCustomerName = PayeeName;
                    request.tranRefNo = rnd.Next(0, 99999999).ToString("D12");
                    lstData.Add(request);

                    var lstImpsDetails = CommanCls.IMPSGenMMID(lstData);

                    // Takes the MMID from the first response entry. When the response list is
                    // empty, FirstOrDefault yields null, so the method returns null rather than
                    // "".
                    MMId = lstImpsDetails.Select(i => i.RemitterMMID).FirstOrDefault();

                }
                else
                {
                    _PayeeOrclBalObj = new AOEandIECPayeeOrclBAL();
                    // On the IFSC path, ValidateIFSC's return value is used directly as the
                    // result.
                    MMId = _PayeeOrclBalObj.ValidateIFSC(MobileOrIFSC);
                }


                CommanCls.informationLog("AOEandIECPayeeApiController", "ValidateAcNoIFSCMoNumber", "Fetch the data", "Step 5 End");
                return MMId;
            }

            catch (Exception ex)
            {
                CommanCls.logerrors("AOEandIECPayeeController", "ValidateAcNoIFSCMoNumber", ex);
                throw;
            }
        }

        /// <summary>
        /// Batch form used by the first GetXmlPath. Mobile rows are collected into one IMPSGenMMID
        /// call and matched back by reference number, while IFSC rows are resolved one at a time
        /// through ValidateIFSC. Results are written into each item's MMID, and the same list
        /// object is returned after being changed in place.
        /// </summary>
        public List<UploadAOEandIECPayee> ValidateAcNoIFSCMoNumber(List<UploadAOEandIECPayee> lstPayee)
        {
            try
            {
                CommanCls.informationLog("AOEandIECPayeeApiController", "ValidateAcNoIFSCMoNumber", " Validate AcNo IFSC MoNumber", "Step 2");
                var rnd = new Random();
                List<dynamic> lstData = new List<dynamic>();

                int rowId = 0;
                foreach (var payee in lstPayee)
                {
                    long mobileNumber;
                    var isMobile = long.TryParse(payee.MobileOrIFSC, out mobileNumber);

                    if (isMobile)
                    {
                        dynamic request = new System.Dynamic.ExpandoObject();

                        request.remitterMobileNo = payee.MobileOrIFSC;
                        request.remitterAccNo = payee.PayeeAccountNumber;
                        request.remitterCustomerName = payee.PayeeName;
                        // The chained assignment stores the same twelve-digit reference on both
                        // the request and the payee. That shared value is the only link used later
                        // to copy each response's MMID back to the right row.
                        request.tranRefNo = payee.RefNo = rnd.Next(0, 99999999).ToString("D12");

                        lstData.Add(request);
                    }
                    else
                    {
                        // A new business-layer object is created for every IFSC row, and its
                        // ValidateIFSC result becomes that row's MMID.
                        _PayeeOrclBalObj = new AOEandIECPayeeOrclBAL();
                        payee.MMID = _PayeeOrclBalObj.ValidateIFSC(payee.MobileOrIFSC);
                    }
                }

                // The external call is skipped when no row had a numeric MobileOrIFSC. In that
                // case mobile MMIDs stay unset and only the IFSC rows carry values.
                if (lstData.Count != 0)
                {
                    var lstImpsDetails = CommanCls.IMPSGenMMID(lstData);

                    foreach (var data in lstImpsDetails)
                    {
                        // Each response is matched to the first payee whose RefNo equals its
                        // TranRefNo. If a response carries a reference that no payee has,
                        // FirstOrDefault returns null, the assignment throws, and the catch logs
                        // and rethrows.
                        lstPayee.Where(x => x.RefNo == data.TranRefNo).FirstOrDefault().MMID = data.RemitterMMID;
                    }
                }

                CommanCls.informationLog("AOEandIECPayeeApiController", "ValidateAcNoIFSCMoNumber", "Fetch the data", "Step 3 End");
                // Returns the same list instance it was given, now with MMID, and RefNo for mobile
                // rows, filled in.
                return lstPayee;
            }

            catch (Exception ex)
            {
                CommanCls.logerrors("AOEandIECPayeeController", "ValidateAcNoIFSCMoNumber", ex);
                throw;
            }
        }

        /// <summary>
        /// Upload the template file contents to the database.
        /// </summary>
        /// <param name="uploadPayee">Payee details data</param>
        /// <param name="headerColumns">Header of the template contents</param>
        /// <param name="UserId"> UserId</param>
        /// <returns>Returns the Record count, so that used to show status when importing from template file</returns>
        [Route("UploadAOEandIECPayee")]
        [HttpPost]
        public IHttpActionResult UploadPayee(List<UploadAOEandIECPayee> uploadPayee, string headerColumns, string UserId)
        {
            // headerColumns and UserId arrive AES-encrypted and are decrypted here, before the try
            // block. A decryption failure therefore skips this method's error logging.
            clsEncr encryptDecrypt = new clsEncr();
            headerColumns = encryptDecrypt.DecryptStringAES(headerColumns);
            string dt = string.Empty;
            string res = string.Empty;
            string UserID = encryptDecrypt.DecryptStringAES(UserId);
            bool isValidColumns = true;
            StringBuilder returnResult = new StringBuilder();
            List<string> payeeColumnList = new List<string>();
            // The only accepted header names. List.Contains compares exactly and case-sensitively,
            // and the split below does not trim. So "PayeeName,PayeeAccountNumber" passes but
            // "PayeeName, PayeeAccountNumber" fails on the leading space. Missing or reordered
            // columns are not checked, only unknown ones.
            payeeColumnList.Add("PayeeName");
            payeeColumnList.Add("PayeeAccountNumber");
            payeeColumnList.Add("PayeeAccountType");
            payeeColumnList.Add("MobileOrIFSC");
            StringBuilder incorrectColumn = new StringBuilder();
            string[] col = headerColumns.Split(',');
            foreach (var columnName in col)
            {
                // Every unknown name is collected. For example, a header of "PayeeName,Foo,Bar"
                // leaves isValidColumns false and incorrectColumn as "Foo, Bar, ".
                if (!payeeColumnList.Contains(columnName))
                {
                    isValidColumns = false;
                    incorrectColumn.Append(columnName + ", ");
                }
            }

            int result = 0;
            try
            {
                CommanCls.informationLog("AOEandIECPayeeApiController", "UploadPayee", "Uploads and saves payee details ", " Step 1 ");

                // if isValidColumns is 'True' then template has valid headers
                if (isValidColumns)
                {
                    // GetXmlPath appends one message per failed check, prefixed with the line
                    // number, into returnResult. It returns the XML of the rows that passed and
                    // raises rowCount once per such row.
                    string Record = GetXmlPath(uploadPayee, ref returnResult);
                    if (Record.Length > 0)
                    {
                        // The save is all or nothing. The procedure runs only if every submitted
                        // row was accepted. For example, with 10 rows and one rejected, rowCount
                        // is 9, nothing is saved, and result stays 0.
                        if (uploadPayee.Count() == rowCount)
                        {
                            OracleCommand cmd = new OracleCommand();
                            // The XML string goes in as an Oracle XmlType. The decrypted user id
                            // must be numeric, because Convert.ToInt32 throws on anything else,
                            // and that exception is logged and rethrown by the catch.
                            cmd.Parameters.Add("v_UploadPayeeXml", OracleDbType.XmlType).Value = Record;
                            cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserID);
                            cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                            CommanCls.informationLog("AOEandIECPayeeApiController", "UploadPayee", "SP UDPUploadPayee", " Step 2");
                            DataTable table = ClsOracleDataBase.GetDataTable("UDPUploadPayee", cmd, "uploadPayee");
                            // The first row's msg column of the returned cursor is read as the
                            // number of rows imported, and it is compared with the submitted count
                            // below. An empty cursor makes Rows[0] throw.
                            result = Convert.ToInt32(table.Rows[0]["msg"]);
                        }
                        else
                        {
                            result = 0;
                        }

                        // The reply starts with a colour keyword the client can split on, followed
                        // by HTML. For example, with 10 rows: 0 gives "Red" and "0/10", 10 gives
                        // "Green" and "10/10", and 7 gives "Orange" and "7/10".
                        if (result == 0)
                        {
                            res = "Red,<br/> Records 0/" + uploadPayee.Count.ToString() + " imported, Please see below details for Failed records ,<br/> <b>Import Summary</b> <br/>";
                        }
                        else if (result == uploadPayee.Count)
                        {
                            res = "Green,<br/> Records " + result.ToString() + "/" + uploadPayee.Count.ToString() + " imported,<br/>";
                        }
                        else
                        {
                            res = "Orange,<br/> Records " + result.ToString() + "/" + uploadPayee.Count.ToString() + " imported, Please see below details for Failed records,<br/> <b>Import Summary</b> <br/>";
                        }
                    }
                    CommanCls.informationLog("AOEandIECPayeeApiController", "UploadPayee", "Function End", " Step 3 ");
                    // Inserted at position 0 so the summary comes before the per-line messages
                    // GetXmlPath already appended. If no summary was built, an empty string is
                    // inserted.
                    returnResult.Insert(0, res);
                }
                else
                {
                    // With bad headers no row is examined and no database call is made. The reply
                    // only names the offending columns.
                    returnResult.Append("Red,<br/> 0 Column " + incorrectColumn.ToString() + " does not belong to the table ,<br/>");
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AOEandIECPayeeController", "UploadAOEandIECPayee", ex);
                throw;
            }
            return Ok(returnResult);
        }

        /// <summary>
        /// Generates an XML path string from the list of payee details.
        /// </summary>
        /// <param name="uploadPayee">List of payee details to be processed.</param>
        /// <param name="returnResult">StringBuilder to accumulate validation results.</param>
        /// <returns>XML path string representing the payee details.</returns>
        public string GetXmlPath(List<UploadAOEandIECPayee> uploadPayee, ref StringBuilder returnResult)
        {
            int lineNo = 1;
            // Counted across the whole batch, not per account number. Of all rows whose number
            // appears more than once, only the first one reached is let through. For example, rows
            // A, A, B, B: the first A passes at count 1, and the second A and both B rows are
            // rejected at counts 2, 3 and 4.
            int duplicateAccountNumberCount = 0;
            StringBuilder Record = new StringBuilder();
            try
            {
                CommanCls.informationLog("AOEandIECPayeeApiController", "GetXmlPath", "Retrieves the file path for the XML used in processing or import.", " Step 1");
                Record.Append("<UploadPayee>");
                // MMIDs for the whole batch are resolved up front, so item.MMID is already set
                // when the mobile/IFSC check further down reads it.
                uploadPayee = ValidateAcNoIFSCMoNumber(uploadPayee);
                foreach (var item in uploadPayee)
                {
                    bool isPayeeNumberDuplicate = true;
                    bool isSingleLiner = true;
                    bool isValid = true;
                    lineNo++;
                    string payeeAccountNo = string.Empty;
                    // isActive starts at 2, so a row without a name never counts as "already
                    // exists"; only a 1 from the name procedure blocks the row. AccountId stays 0
                    // unless the account lookup runs.
                    int AccountId = 0, isActive = 2;
                    if (item.PayeeName != "" && item.PayeeName != null)
                    {
                        OracleCommand objOracleCommand1 = new OracleCommand();
                        objOracleCommand1.Parameters.Add("v_PayeeName", OracleDbType.NVarchar2).Value = item.PayeeName;
                        objOracleCommand1.Parameters.Add("v_PayeeId", OracleDbType.Int32).Value = 0;
                        objOracleCommand1.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        CommanCls.informationLog("AOEandIECPayeeApiController", "GetXmlPath", "SP UDPISACCOUNTNAMEINUSED", "Step 2 ");
                        // Asks UDPISACCOUNTNAMEINUSED whether the name is taken, passing PayeeId 0
                        // to mean "no payee being edited". The scalar result is converted to int
                        // and stored in isActive.
                        isActive = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPISACCOUNTNAMEINUSED", objOracleCommand1));
                    }
                    // For rows with a number, UDPIsPayeeumberInUsed returns a row with result and
                    // acnumber. A nonzero result is reported below as "already exists" and keeps
                    // the row out of the XML. The acnumber value replaces the typed number in the
                    // XML.
                    if (item.PayeeAccountNumber != "" && item.PayeeAccountNumber != null)
                    {
                        payeeAccountNo = item.PayeeAccountNumber;
                        OracleCommand cmd = new OracleCommand();
                        cmd.Parameters.Add("v_PayeeAccountNumber", OracleDbType.NVarchar2).Value = payeeAccountNo;
                        cmd.Parameters.Add("v_PayeeId", OracleDbType.Int32).Value = 0;
                        cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                        CommanCls.informationLog("AOEandIECPayeeApiController", "GetXmlPath", "SP UDPIsPayeeumberInUsed", "Step 3 ");
                        DataTable dtblResult = ClsOracleDataBase.GetDataTable("UDPIsPayeeumberInUsed", cmd, "");

                        // Both columns are read from the first row, so an empty result table
                        // throws here and the whole upload fails through the catch.
                        AccountId = Convert.ToInt32(dtblResult.Rows[0]["result"].ToString());
                        payeeAccountNo = dtblResult.Rows[0]["acnumber"].ToString();
                    }

                    //PayeeName And PayeeAccountType null
                    if (string.IsNullOrEmpty(item.PayeeName))
                    {
                        // A required-field message does not clear isValid; the final condition
                        // below excludes such rows through its IsNullOrEmpty checks instead.
                        returnResult.Append(lineNo.ToString() + " Payee Name is required." + "<br>");
                    }

                    // When the name is already in use, isSingleLiner is cleared so the row is
                    // reported and left out. Names of up to 50 characters pass the length check,
                    // and CommanCls.AphaNumeric decides which characters are allowed.
                    if (!string.IsNullOrEmpty(item.PayeeName))
                    {
                        //isActive==1 payeeaccoutname is exist
                        if (isActive == 1)
                        {
                            isSingleLiner = false;
                            returnResult.Append(lineNo.ToString() + " Payee Name is already exists." + "<br>");
                        }

                        if (item.PayeeName.Length > 50)
                        {
                            isValid = false;
                            returnResult.Append(lineNo.ToString() + " Payee Name must be less than 50 Characters." + "<br/>");
                        }
                        if (!CommanCls.AphaNumeric(item.PayeeName))
                        {
                            returnResult.Append(lineNo.ToString() + " Please provide a valid Payee Name." + "<br/>");
                            isValid = false;
                        }
                    }

                    if (string.IsNullOrEmpty(item.PayeeAccountNumber))
                    {
                        returnResult.Append(lineNo.ToString() + " Payee Number is required." + "<br>");
                    }

                    if (!string.IsNullOrEmpty(item.PayeeAccountNumber) || AccountId != 0)
                    {
                        // Counts rows in this batch whose number is exactly equal, with no case
                        // folding or trimming, to this row's number. A count above 1 means the
                        // number is repeated within the file.
                        var lstNo = uploadPayee.Where(a => a.PayeeAccountNumber == item.PayeeAccountNumber).Select(a => new { a.PayeeAccountNumber });
                        if (AccountId != 0)
                        {
                            // A number already known to the database is reported here. Rejection
                            // itself comes from the AccountId == 0 test in the final condition,
                            // not from a flag.
                            returnResult.Append(lineNo.ToString() + " Payee Number is already exists." + "<br>");
                        }
                        else if (lstNo.Count() > 1)
                        {
                            duplicateAccountNumberCount++;
                            if (duplicateAccountNumberCount > 1)
                            {
                                isPayeeNumberDuplicate = false;
                                returnResult.Append(lineNo.ToString() + " Payee Number is already exists." + "<br>");
                            }
                        }
                        // Account numbers of up to 16 characters pass. Longer values and values
                        // AphaNumeric rejects clear isValid.
                        if (item.PayeeAccountNumber.Length > 16)
                        {
                            isValid = false;
                            returnResult.Append(lineNo.ToString() + " Payee Number must be less than 16 Characters." + "<br/>");
                        }

                        if (!CommanCls.AphaNumeric(item.PayeeAccountNumber))
                        {
                            returnResult.Append(lineNo.ToString() + " Please provide a valid Payee Number." + "<br/>");
                            isValid = false;
                        }
                    }
                    if (string.IsNullOrEmpty((item.PayeeAccountType)))
                    {
                        returnResult.Append(lineNo.ToString() + " Payee Type is required." + "<br>");
                    }

                    if (!string.IsNullOrEmpty(item.PayeeAccountType))
                    {
                        // IsAccountType returns "-1" for a type it does not recognise. For a
                        // recognised type, the value it returns is what later replaces the type
                        // text in the XML.
                        if (CommanCls.IsAccountType(item.PayeeAccountType) == "-1")
                        {
                            returnResult.Append(lineNo.ToString() + " Account Type not belong to table." + "<br>");
                        }
                    }

                    if (string.IsNullOrEmpty((item.MobileOrIFSC)))
                    {
                        returnResult.Append(lineNo.ToString() + " Mobile or IFSC is required." + "<br>");
                    }

                    if (!string.IsNullOrEmpty(item.MobileOrIFSC))
                    {
                        // Only an MMID of exactly "" marks the row invalid here. A row whose MMID
                        // was never set, or was set to null, does not trigger this message.
                        if (item.MMID == "")
                        {
                            isValid = false;
                            returnResult.Append(lineNo.ToString() + " Invalid Mobile Or IFSC." + "<br>");
                        }
                    }

                    // A row enters the XML only when all four fields are present, the number is
                    // not in the database, the type is known, and none of the duplicate,
                    // name-in-use or validity checks failed.
                    if (!string.IsNullOrEmpty(item.PayeeName) && !string.IsNullOrEmpty(item.PayeeAccountNumber) && !string.IsNullOrEmpty(item.PayeeAccountType) && !string.IsNullOrEmpty(item.MobileOrIFSC) && AccountId == 0 && CommanCls.IsAccountType(item.PayeeAccountType) != "-1")
                    {
                        if (isPayeeNumberDuplicate == true)
                        {
                            if (isSingleLiner == true)
                            {
                                if (isValid)
                                {
                                    //get primary key of account type
                                    item.PayeeAccountType = CommanCls.IsAccountType(item.PayeeAccountType);
                                    // One Rows element per accepted row. It uses the account
                                    // number returned by the lookup and the account-type key,
                                    // while the name and MobileOrIFSC are taken as typed.
                                    Record.Append("<Rows> " +
                                        "<PayeeName>" + item.PayeeName + "</PayeeName>" +
                                        "<PayeeAccountNumber>" + payeeAccountNo + "</PayeeAccountNumber>" +
                                        "<PayeeAccountType>" + item.PayeeAccountType + "</PayeeAccountType>" +
                                        "<MobileOrIFSC>" + item.MobileOrIFSC + "</MobileOrIFSC>" +
                                        "</Rows>");
                                    // Raising rowCount here, and only here, is what lets the
                                    // caller compare accepted rows with submitted rows.
                                    rowCount += 1;
                                }
                            }
                        }
                    }
                }
                Record.Append("</UploadPayee>");
                CommanCls.informationLog("AOEandIECPayeeApiController", "GetXmlPath", "Function End", "Step 4 End");
                return Record.ToString();
            }

            catch (Exception ex)
            {
                CommanCls.logerrors("PayeeMasterApiController", "GetXmlPath", ex);
                // The failure is logged under the label "PayeeMasterApiController", then rethrown
                // to UploadPayee, whose own catch logs it a second time.
                throw ex;
            }
        }

        /// <summary>
        /// Check Duplicate Payee AccountNumber ,Pass PayeeAccountNumber encrypted
        /// To Edit Ex-> encrypted payeeId 01 else 0
        /// </summary>
        /// <param name="PayeeAccountNumber"></param>
        /// <param name="PayeeId"></param>
        /// <returns></returns>
        [Route("fnDuplicatePayeeAccountNumber")]
        [HttpGet]
        public IHttpActionResult fnDuplicatePayeeAccountNumber(string PayeeAccountNumber, string PayeeId)
        {
            try
            {
                // Both query values arrive AES-encrypted. Per the summary, PayeeId decrypts to 0
                // for a new payee or to the id being edited, so the procedure can leave that
                // payee's own number out of the check.
                CommanCls.informationLog("AOEandIECPayeeApiController", "fnDuplicatePayeeAccountNumber", "Check Duplicate Payee AccountNumber", "Step 1 ");
                int result = 0;
                clsEncr encryptDecrypt = new clsEncr();
                PayeeAccountNumber = encryptDecrypt.DecryptStringAES(PayeeAccountNumber);
                PayeeId = encryptDecrypt.DecryptStringAES(PayeeId);
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_PayeeAccountNumber", OracleDbType.NVarchar2).Value = PayeeAccountNumber;
                cmd.Parameters.Add("v_PayeeId", OracleDbType.Int32).Value = Convert.ToInt32(PayeeId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AOEandIECPayeeApiController", "fnDuplicatePayeeAccountNumber", "SP UDPIsPayeeumberInUsed", "Step 2 ");
                // ExecuteScalar yields the first column of the first row of the cursor, converted
                // to int and returned to the client as is. A non-numeric decrypted PayeeId throws
                // at Convert.ToInt32 and is logged and rethrown.
                result = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPIsPayeeumberInUsed", cmd));
                CommanCls.informationLog("AOEandIECPayeeApiController", "fnDuplicatePayeeAccountNumber", "Function End", "Step 3 End ");
                return Ok(result);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AOEandIECPayeeController", "fnDuplicatePayeeAccountNumber", ex);
                throw ex;
            }
        }


        /// <summary>
        /// Function to Get the Created and Updated Date of the PayeeMaster
        /// </summary>
        /// <param name="PayeeID"></param>
        [HttpGet]
        [Route("GetCreatedNUpatedDateOfAOEandIECPayee")]
        public IHttpActionResult GetCreatedNUpatedDateOfPayeeMaster(string PayeeID)
        {
            try
            {
                // Forwards the raw PayeeID and returns the business layer's created and updated
                // dates.
                CommanCls.informationLog("AOEandIECPayeeApiController", "GetCreatedNUpatedDateOfPayeeMaster", "Get Created and Upated Date Of PayeeMaster", "Step 1");
                _PayeeOrclBalObj = new AOEandIECPayeeOrclBAL();
                return Ok(_PayeeOrclBalObj.GetCreatedNUpatedDateOfPayeeMaster(PayeeID));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AOEandIECPayeeController", "GetCreatedNUpatedDateOfAOEandIECPayee", ex);
                throw ex;
            }
        }
        
        /// <summary>
        /// Check Duplicate Payee Name ,Pass PayeeName encrypted,
        /// To Edit Ex-> encrypted payeeId 01 else 0
        /// </summary>
        /// <param name="PayeeName"></param>
        /// <param name="PayeeId"></param>
        /// <returns></returns>
        [Route("fnDuplicateAOEandIECPayeeName")]
        [HttpGet]
        public IHttpActionResult fnDuplicatePayeeName(string PayeeName, string PayeeId)
        {
            try
            {
                // Same pattern as the account-number check. Both values are decrypted, and the
                // name is trimmed before being compared, so " Acme " and "Acme" are checked as the
                // same name.
                CommanCls.informationLog("AOEandIECPayeeApiController", "fnDuplicatePayeeName", "Duplicate PayeeName", "Step 1");
                clsEncr encryptDecrypt = new clsEncr();

                PayeeName = encryptDecrypt.DecryptStringAES(PayeeName);
                PayeeId = encryptDecrypt.DecryptStringAES(PayeeId);
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_PayeeName", OracleDbType.Varchar2).Value = PayeeName.Trim();
                cmd.Parameters.Add("v_PayeeId", OracleDbType.Int32).Value = Convert.ToInt32(PayeeId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AOEandIECPayeeApiController", "fnDuplicatePayeeName", "SP UDPISPayeeNAMEINUSED", "Step 2");
                // The int from UDPISPayeeNAMEINUSED is returned unchanged for the client to
                // interpret.
                int result = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPISPayeeNAMEINUSED", cmd));
                CommanCls.informationLog("AOEandIECPayeeApiController", "fnDuplicatePayeeName", "Function End ", "Step 3 End");
                return Ok(result);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AOEandIECPayeeController", "fnDuplicateAOEandIECPayeeName", ex);
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Method to perform a bulk authorization operation on payees.
        /// </summary>
        /// <param name="UserId">User Id provided to authorize</param>
        /// <param name="payeeId">Payee Id provided to authorize</param>
        /// <param name="ReviewStatus">Review status provided while authorizing</param>
        /// <returns>Fetched data</returns>
        [HttpGet]
        [Route("BulkAuthorize")]
        public IHttpActionResult BulkAuthorize(string UserId, string payeeId, string ReviewStatus, string Status)
        {
            try
            {
                // The business layer's return value, if any, is discarded and the client always
                // gets an empty string on success. Failures are logged under the labels
                // "HolidayMasterApiController" and "AddEditHoliday".
                CommanCls.informationLog("AOEandIECPayeeApiController", "BulkAuthorize", "Bulk Authorize", "Step 1");
                _PayeeOrclBalObj = new AOEandIECPayeeOrclBAL();
                _PayeeOrclBalObj.BulkAuthorize(UserId, payeeId, ReviewStatus, Status);
                CommanCls.informationLog("AOEandIECPayeeApiController", "BulkAuthorize", "Fetch Data", "Step 5 End");
                return Ok("");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HolidayMasterApiController", "AddEditHoliday", ex);
                throw ex;
            }
        }

        /// <summary>
        /// BulkAuthorize
        /// </summary>
        /// <param name="payeeList"></param>
        /// <param name="userID"></param>
        /// <param name="Authorizestatus"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("BulkAuthorize1")]
        public IHttpActionResult BulkAuthorize1(List<AOEandIECPayee> payeeList, string userID, string Authorizestatus)
        {
            try
            {
                // The payee list comes from the request body, while userID and Authorizestatus
                // come from the query string. As above, only an empty string is returned on
                // success.
                CommanCls.informationLog("AOEandIECPayeeApiController", "BulkAuthorize1", "Bulk Authorize 1", "Step 1");
                _PayeeOrclBalObj = new AOEandIECPayeeOrclBAL();
                _PayeeOrclBalObj.BulkAuthorize1(payeeList, userID, Authorizestatus);
                CommanCls.informationLog("AOEandIECPayeeApiController", "BulkAuthorize1", "Fetch data", "Step 5 End");
                return Ok("");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AOEandIECPayeeController", "BulkAuthorize", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Function to upload payee information from a service using CSV data.
        /// </summary>
        /// <param name="uploadPayee">Collection of payee information</param>
        /// <param name="headerColumns">CSV column headers</param>
        /// <param name="UserId">User ID</param>
        /// <param name="FileName">Original CSV file name</param>
        /// <param name="importId">Import ID</param>
        /// <returns>Status message indicating success in importing payee data</returns>
        [Route("UploadAOEandIECPayeeFromService")]
        [HttpPost]
        public IHttpActionResult UploadPayeeFromService(List<UploadAOEandIECPayee> uploadPayee, string headerColumns, string UserId, string FileName, int importId)
        {
            // Same flow as UploadPayee, except that UserId is used without decryption, the file
            // name is stamped, and errors are written to a file and recorded against the import.
            UserMasterOrclBAL userMasterObj = new UserMasterOrclBAL();
            // Only the first two dot-separated pieces are kept. "payees.xlsx" with importId 7
            // becomes "payees_<stamp>_7.xlsx", and "a.b.c" keeps only "a" and "b". A name with no
            // dot makes fileComp[1] throw before the try block.
            var fileComp = FileName.Split(Convert.ToChar("."));
            // The stamp is entry 86 of the current culture's DateTime format list, with colons,
            // spaces and slashes removed, so its exact shape depends on the server's culture.
            FileName = fileComp[0] + "_" + System.DateTime.Now.GetDateTimeFormats()[86].Replace(":", "").Replace(" ", "").Replace("/", "") + "_" + importId.ToString() + "." + fileComp[1];
            string dt = string.Empty;
            string res = string.Empty;
            bool isValidColumns = true;
            StringBuilder returnResult = new StringBuilder();
            List<string> payeeColumnNames = new List<string>(); // payee column names
            payeeColumnNames.Add("PayeeName");                  // PayeeName field
            payeeColumnNames.Add("PayeeAccountNumber");         // PayeeAccountNumber field
            payeeColumnNames.Add("PayeeAccountType");           // PayeeAccountType field
            payeeColumnNames.Add("MobileOrIFSC");               // MobileOrIFSC number field
            StringBuilder incorrectColumn = new StringBuilder();
            string[] col = headerColumns.Split(',');
            foreach (var columnName in col)
            {
                if (!payeeColumnNames.Contains(columnName))
                {
                    isValidColumns = false;
                    incorrectColumn.Append(columnName + ", ");
                }
            }

            int result = 0;
            try
            {
                CommanCls.informationLog("AOEandIECPayeeApiController", "UploadPayeeFromService", "Fetches and uploads payee data from an external service", "Step 1");
                if (isValidColumns)
                {
                    // The second GetXmlPath overload receives the stamped file name, the user id
                    // and the import id so it can write an error file and update the import
                    // record.
                    string Record = GetXmlPath(uploadPayee, ref returnResult, FileName, UserId, importId);
                    if (Record.Length > 0)
                    {
                        if (uploadPayee.Count() == rowCount)
                        {
                            OracleCommand cmd = new OracleCommand();
                            cmd.Parameters.Add("v_UploadPayeeXml", OracleDbType.XmlType).Value = Record;
                            // UserId is bound as received to an Int32 parameter, so it must
                            // already be a plain number here, unlike in UploadPayee.
                            cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = UserId;
                            cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                            // Gets the result from database
                            CommanCls.informationLog("AOEandIECPayeeApiController", "UploadPayeeFromService", "SP UDPUploadPayee", "Step 2");
                            DataTable table = ClsOracleDataBase.GetDataTable("UDPUploadPayee", cmd, "uploadPayee");
                            result = Convert.ToInt32(table.Rows[0]["msg"]);

                            // After a save, the import record is updated with " " as its
                            // error-file path and the total submitted row count, on a connection
                            // from ClsOracleDataBase.getConnection.
                            ImportOracBAL import = new ImportOracBAL();
                            import.UpdateImportData(FileName, UserId, " ", (uploadPayee.Count), importId, ClsOracleDataBase.getConnection());


                        }
                        else
                        {
                            result = 0;
                        }
                        // Returns the procedure output result to display status of uploaded records.
                        if (result == 0)
                        {
                            res = "Red,<br/> Records 0/" + uploadPayee.Count.ToString() + " imported, Please see below details for Failed records ,<br/> <b>Import Summary</b> <br/>";
                        }
                        else if (result == uploadPayee.Count)
                        {
                            res = "Green,<br/> Records " + result.ToString() + "/" + uploadPayee.Count.ToString() + " imported,<br/>";
                        }
                        else
                        {
                            res = "Orange,<br/> Records " + result.ToString() + "/" + uploadPayee.Count.ToString() + " imported, Please see below details for Failed records,<br/> <b>Import Summary</b> <br/>";
                        }
                    }
                    // As in UploadPayee, the colour-coded summary is placed before the per-line
                    // messages.
                    returnResult.Insert(0, res);
                }
                else
                {
                    returnResult.Append("Red,<br/> 0 Column " + incorrectColumn.ToString() + " does not belong to the table ,<br/>");
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AOEandIECPayeeController", "UploadAOEandIECPayee", ex);
                throw;
            }
            CommanCls.informationLog("AOEandIECPayeeApiController", "UploadPayeeFromService", "Function End", "Step 3 End");
            return Ok(returnResult);
        }

        /// <summary>
        /// Generates an XML path string from the list of payee details and Insert the logs
        /// </summary>
        /// <param name="uploadPayee">List of payee details to be processed.</param>
        /// <param name="returnResult">StringBuilder to accumulate validation results.</param>
        /// <returns>XML path string representing the payee details.</returns>
        public string GetXmlPath(List<UploadAOEandIECPayee> uploadPayee, ref StringBuilder returnResult, string fileName, string UserId, int ImportId)
        {
            // Differs from the first overload in several ways. MMIDs are fetched one row at a
            // time, and the name-in-use check is absent. Messages end with "\r\n" instead of HTML
            // breaks, apart from the invalid mobile/IFSC message. A leading "gfbs" is stripped
            // from account numbers. Any exception is logged and swallowed instead of rethrown.
            int lineNo = 1;
            int duplicateAccountNumberCount = 0;
            StringBuilder Record = new StringBuilder();
            try
            {

                Record.Append("<UploadPayee>");
                foreach (var item in uploadPayee)
                {
                    bool isPayeeNumberDuplicate = true;
                    bool isSingleLiner = true;
                    bool isValid = true;
                    lineNo++;
                    string payeeAccountNo = string.Empty;
                    int AccountId = 0;
                    if (item.PayeeAccountNumber != "" && item.PayeeAccountNumber != null)
                    {
                        // The prefix test ignores case, so "GFBS123" and "gfbs123" both become
                        // "123" for the lookup and the XML. The length, AphaNumeric and duplicate
                        // checks still use the original value.
                        if (item.PayeeAccountNumber.ToLower().StartsWith("gfbs"))
                        {
                            payeeAccountNo = item.PayeeAccountNumber.Remove(0, 4);
                        }
                        else
                        {
                            payeeAccountNo = item.PayeeAccountNumber;
                        }
                        OracleCommand cmd = new OracleCommand();
                        cmd.Parameters.Add("v_PayeeAccountNumber", OracleDbType.NVarchar2).Value = payeeAccountNo;
                        cmd.Parameters.Add("v_PayeeId", OracleDbType.Int32).Value = 0;
                        cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        // Unlike the first overload, only the scalar result is read here. The
                        // stripped number, not a value returned by the procedure, is what goes
                        // into the XML.
                        AccountId = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPIsPayeeumberInUsed", cmd));
                    }

                    //PayeeName And PayeeAccountType null
                    if (string.IsNullOrEmpty(item.PayeeName))
                    {
                        returnResult.Append(lineNo.ToString() + " Payee Name is required." + "\r\n");
                    }

                    if (!string.IsNullOrEmpty(item.PayeeName))
                    {
                        if (item.PayeeName.Length > 50)
                        {
                            isValid = false;
                            returnResult.Append(lineNo.ToString() + " Payee Name must be less than 50 Characters." + "\r\n");
                        }
                        if (!CommanCls.AphaNumeric(item.PayeeName))
                        {
                            returnResult.Append(lineNo.ToString() + " Please provide a valid Payee Name." + "\r\n");
                            isValid = false;
                        }
                    }
                    if (string.IsNullOrEmpty(item.PayeeAccountNumber))
                    {
                        returnResult.Append(lineNo.ToString() + " Payee Number is required." + "\r\n");
                    }

                    if (!string.IsNullOrEmpty(item.PayeeAccountNumber) || AccountId != 0)
                    {
                        var lstNo = uploadPayee.Where(a => a.PayeeAccountNumber == item.PayeeAccountNumber).Select(a => new { a.PayeeAccountNumber });
                        if (AccountId != 0)
                        {
                            returnResult.Append(lineNo.ToString() + " Payee Number is already exists." + "\r\n");
                        }
                        else if (lstNo.Count() > 1)
                        {
                            // The same batch-wide counter as in the first overload: after the
                            // first repeated number has been let through, every later row with any
                            // repeated number is rejected.
                            duplicateAccountNumberCount++;
                            if (duplicateAccountNumberCount > 1)
                            {
                                isPayeeNumberDuplicate = false;
                                returnResult.Append(lineNo.ToString() + " Payee Number is already exists." + "\r\n");
                            }
                        }
                        if (item.PayeeAccountNumber.Length > 16)
                        {
                            isValid = false;
                            returnResult.Append(lineNo.ToString() + " Payee Number must be less than 16 Characters." + "\r\n");
                        }
                        if (!CommanCls.AphaNumeric(item.PayeeAccountNumber))
                        {
                            returnResult.Append(lineNo.ToString() + " Please provide a valid Payee Number." + "\r\n");
                            isValid = false;
                        }
                    }
                    if (string.IsNullOrEmpty((item.PayeeAccountType)))
                    {
                        returnResult.Append(lineNo.ToString() + " Account Type is required." + "\r\n");
                    }

                    if (!string.IsNullOrEmpty(item.PayeeAccountType))
                    {
                        if (CommanCls.IsAccountType(item.PayeeAccountType) == "-1")
                        {
                            returnResult.Append(lineNo.ToString() + " Account Type not belong to table." + "\r\n");
                        }
                    }

                    if (string.IsNullOrEmpty((item.MobileOrIFSC)))
                    {
                        returnResult.Append(lineNo.ToString() + " Mobile Or IFSC is required." + "\r\n");
                    }

                    if (!string.IsNullOrEmpty(item.MobileOrIFSC))
                    {
                        // One MMID lookup per row. A numeric MobileOrIFSC triggers its own
                        // IMPSGenMMID call, while anything else goes through ValidateIFSC on a new
                        // business-layer object.
                        var MMID = ValidateAcNoIFSCMoNumber(item.PayeeName, item.PayeeAccountNumber, item.MobileOrIFSC);

                        if (MMID == "")
                        {
                            isValid = false;
                            returnResult.Append(lineNo.ToString() + " Invalid Mobile Or IFSC." + "<br>");
                        }
                    }
                    // The same acceptance gate as the first overload, except that no name-in-use
                    // flag can fail, because isSingleLiner is never cleared here.
                    if (!string.IsNullOrEmpty(item.PayeeName) && !string.IsNullOrEmpty(item.PayeeAccountNumber) && !string.IsNullOrEmpty(item.PayeeAccountType) && !string.IsNullOrEmpty(item.MobileOrIFSC) && ((AccountId == 0) && CommanCls.IsAccountType(item.PayeeAccountType) != "-1"))
                    {
                        if (isPayeeNumberDuplicate == true)
                        {
                            if (isSingleLiner == true)
                            {
                                if (isValid)
                                {
                                    //get primary key of account type
                                    item.PayeeAccountType = CommanCls.IsAccountType(item.PayeeAccountType);
                                    Record.Append("<Rows> " +
                                    "<PayeeName>" + item.PayeeName + "</PayeeName>" +
                                    "<PayeeAccountNumber>" + payeeAccountNo + "</PayeeAccountNumber>" +
                                    "<PayeeAccountType>" + item.PayeeAccountType + "</PayeeAccountType>" +
                                    "<MobileOrIFSC>" + item.MobileOrIFSC + "</MobileOrIFSC>" +
                                    "</Rows>");
                                    rowCount += 1;
                                }
                            }
                        }
                    }
                }
                Record.Append("</UploadPayee>");

                string data = returnResult.ToString();
                // An error file is written only when some message was produced and a real import
                // id was given. The path is the ErrorFile setting plus file name plus "_" plus id
                // plus ".txt", joined without a separator, so the setting must end with one. For
                // example, "payees_X_7.xlsx" and id 7 give "payees_X_7.xlsx_7.txt".
                if (data != string.Empty && ImportId > 0)
                {
                    int count = (uploadPayee.Count);
                    string errorPath2 = System.Configuration.ConfigurationManager.AppSettings["ErrorFile"].ToString();
                    if (!System.IO.Directory.Exists(errorPath2))
                    {
                        System.IO.Directory.CreateDirectory(errorPath2);
                    }
                    string errorfilename1 = fileName + "_" + ImportId.ToString() + ".txt";
                    string errorfullpath = errorPath2 + errorfilename1;
                    // File.CreateText overwrites any existing file at this path, so a repeated
                    // import with the same name and id replaces the earlier log.
                    System.IO.StreamWriter sw = System.IO.File.CreateText(errorfullpath);
                    sw.WriteLine("-------------------START-------------" + System.DateTime.Now.ToString());
                    sw.WriteLine(data);
                    sw.WriteLine("-------------------END-------------" + System.DateTime.Now.ToString());
                    sw.Close();

                    // Records the error-file path and the total row count against the import,
                    // using the same update call that UploadPayeeFromService makes after a save.
                    ImportOracBAL import = new ImportOracBAL();

                    import.UpdateImportData(fileName, UserId, errorfullpath, (count), ImportId, ClsOracleDataBase.getConnection());


                }

                return Record.ToString();
            }

            catch (Exception ex)
            {
                // Logged but not rethrown. The caller gets the XML built so far, without its
                // closing tag, and rowCount covers only rows added before the failure, so the
                // all-or-nothing check normally stops the save.
                CommanCls.logerrors("AOEandIECPayeeController", "GetXmlPath", ex);
            }
            return Record.ToString();
        }

        /// <summary>
        /// It create .ttum file which having XML contents of BulkTtum[] class object datatable.
        /// </summary>
        /// <param name="lstbulkUploadTtum">list of bulk upload Ttums</param>
        /// <returns></returns>
        [HttpPost]
        [Route("BulkUploadTtum")]
        public IHttpActionResult BulkUploadTtum(List<BulkUploadTtum> lstbulkUploadTtum)
        {
            string fullFilePath = null;
            try
            {
                // CommanCls.createTtum writes the list to a file built with the "ttum" argument
                // and returns its full path. That path is then uploaded through CommanCls.sftp
                // using the host, user name, password and remote folder from the four BulkTtum
                // settings.
                fullFilePath = CommanCls.createTtum(lstbulkUploadTtum, "ttum");

                CommanCls.sftp(System.Configuration.ConfigurationManager.AppSettings["BulkTtumFtpServerHost"], System.Configuration.ConfigurationManager.AppSettings["BulkTtumFtpServerUname"], System.Configuration.ConfigurationManager.AppSettings["BulkTtumFtpServerPass"], fullFilePath, System.Configuration.ConfigurationManager.AppSettings["BulkTtumFtpPath"]);

                // The client gets an empty string whenever no exception escapes; any return value
                // from the upload call is not examined.
                return Ok("");

            }

            catch (Exception ex)
            {
                CommanCls.logerrors("AOEandIECPayeeController", "BulkUploadTtum", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Check payee duplicate ifsc or account number
        /// </summary>
        /// <param name="payeeId">Payee Id</param>
        /// <param name="AccountNumber">Account Number</param>
        /// <param name="IFSCCode">IFSC Code</param>
        /// <param name="UserId">User Id</param>
        /// <returns>Error Message</returns>
        [HttpGet]
        [Route("CheckAEOPayeeDuplicateIfscAndAccountNumber")]
        public IHttpActionResult CheckAEOPayeeDuplicateIfscAndAccountNumber(string payeeId, string AccountNumber, string IFSCCode, string UserId)
        {
            try
            {
                // Forwards all four values, raw, to the business layer and returns its data; per
                // the summary, that data is an error message.
                CommanCls.informationLog("AOEandIECPayeeApiController", "CheckAEOPayeeDuplicateIfscAndAccountNumber", "Check AEO Payee Duplicate Ifsc And AccountNumber", "Step 1");
                _PayeeOrclBalObj = new AOEandIECPayeeOrclBAL();
                var data = _PayeeOrclBalObj.CheckAEOPayeeDuplicateIfscAndAccountNumber(payeeId, AccountNumber, IFSCCode, UserId);
                CommanCls.informationLog("AOEandIECPayeeApiController", "CheckAEOPayeeDuplicateIfscAndAccountNumber", "Fetch the data", "Step 5 End");
                return Ok(data);
            }
            catch (Exception ex)
            {
                // Errors from this action are logged under the labels "HolidayMasterApiController"
                // and "AddEditHoliday".
                CommanCls.logerrors("HolidayMasterApiController", "AddEditHoliday", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Check IFSC Code in Database
        /// </summary>
        /// <param name="IFSCCode">IFSC Code from the user</param>
        /// <returns>Returns TRUE or FALSE</returns>
        [HttpGet]
        [Route("CheckIFSCCode")]
        public IHttpActionResult checkIFSCcode(string IFSCCode)
        {
            try
            {
                // Returns whatever VerifyIFSCCode produces; per the summary, that is TRUE or
                // FALSE.
                CommanCls.informationLog("AOEandIECPayeeApiController", "checkIFSCcode", "Validates the provided IFSC code for correctness or existence", "Step 1");
                _PayeeOrclBalObj = new AOEandIECPayeeOrclBAL();
                var dt = _PayeeOrclBalObj.VerifyIFSCCode(IFSCCode);
                CommanCls.informationLog("AOEandIECPayeeApiController", "checkIFSCcode", "Function End", "Step 5 End");
                return Ok(dt);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AOEandIECPayeeApiController", "checkIFSCcode", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Retrieves the column headers from a template file for uploading payment data.
        /// </summary>
        /// <param name="tfn">Template file name.</param>
        /// <returns>List of column headers from the template file.</returns>
        [Route("GetTemplateFileColumns")]
        [HttpPost]
        public IHttpActionResult GetTemplateFileColumns(string tfn)
        {
            try
            {
                // Reads only the header row of the named template. The file is looked up under the
                // uploadTemplateFilePath setting through GetPathInsideFolder, which throws
                // FileNotFoundException for names that would resolve outside that folder.
                List<string> columnNames = new List<string>();
                using (var stream = System.IO.File.Open(GetPathInsideFolder(ConfigurationManager.AppSettings["uploadTemplateFilePath"].ToString(), tfn), FileMode.Open, FileAccess.Read))
                {
                    // ExcelReaderFactory.CreateReader picks the reader from the file's content,
                    // not from its extension.
                    using (var reader = ExcelDataReader.ExcelReaderFactory.CreateReader(stream))
                    {
                        // UseHeaderRow makes the first row of each sheet the DataTable column
                        // names, so those names are what the loop below collects.
                        var conf = new ExcelDataReader.ExcelDataSetConfiguration
                        {
                            ConfigureDataTable = (_) => new ExcelDataReader.ExcelDataTableConfiguration()
                            {
                                UseHeaderRow = true
                            }
                        };

                        var dataSet = reader.AsDataSet(conf);
                        // Only the first sheet is read. A workbook with no sheet makes Tables[0]
                        // throw, and the catch logs the error under the labels
                        // "PaymentsApiController" and "GetAcccountList".
                        foreach (DataColumn dataColumn in dataSet.Tables[0].Columns)
                        {
                            columnNames.Add(dataColumn.ColumnName);
                        }
                    }
                }
                return Ok(columnNames);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "GetAcccountList", ex);
                throw;
            }
        }

        /// <summary>
        /// Joins a file name to its folder and makes sure the result lies within that folder.
        /// </summary>
        private static string GetPathInsideFolder(string folder, string fileName)
        {
            // An empty or null folder falls back to the current directory. A trailing separator is
            // added so the prefix test below cannot match a sibling folder, such as "D:\tpl"
            // matching "D:\tpl2\x.xlsx".
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            // "+" binds tighter than "==", which binds tighter than "?:". So the combined part is
            // "" when fileName is null or empty, and fileName otherwise. GetFullPath then
            // collapses ".." segments, and an absolute fileName replaces root entirely in
            // Path.Combine.
            string fullPath = Path.GetFullPath(Path.Combine(root, (folder ?? string.Empty) + (fileName ?? string.Empty) == (folder ?? string.Empty) ? string.Empty : (fileName ?? string.Empty)));
            // The resolved path must begin with root, compared without regard to case. For
            // example, root "D:\t\" with fileName "..\x.xlsx" resolves to "D:\x.xlsx" and is
            // rejected, the same as an empty name.
            if (string.IsNullOrEmpty(fileName) || !fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new FileNotFoundException("Template file not found.", fileName);
            }
            return fullPath;
        }


        /// <summary>
        /// String to store file path
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("PostFile")]
        public string PostFile()
        {
            try
            {
                CommanCls.informationLog("AOEandIECPayeeApiController", "PostFile", "Starts execution of the PostFile function ", "Step 1");
                // The upload folder is ~/ImportFiles under the site root. File.Exists is false for
                // a directory, so CreateDirectory runs on every call; it does nothing when the
                // folder already exists.
                string savePath = System.Web.HttpContext.Current.Server.MapPath("~/ImportFiles/");
                if (!File.Exists(savePath))
                {
                    string path = savePath;
                    Directory.CreateDirectory(path);
                }

                string fileName = null;
                var request = System.Web.HttpContext.Current.Request;
                if (request.Files.Count > 0)
                {
                    List<string> savePathnames = new List<string>();
                    foreach (string fileKeyName in request.Files)
                    {
                        var postedFile = request.Files[fileKeyName];
                        var originalFileName = Path.GetFileNameWithoutExtension(postedFile.FileName);
                        var extension = Path.GetExtension(postedFile.FileName);
                        // Files whose extension IsServerExecutable flags are skipped silently.
                        // They are not saved, not logged, and not counted in the reply.
                        if (CommanCls.IsServerExecutable(extension))
                        {
                            continue;
                        }
                        // Saved as base name, "_", a new GUID, "_", the day in dd-MM-yyyy form,
                        // then the original extension. For example, "payees.xlsx" becomes
                        // "payees_<guid>_<dd-MM-yyyy>.xlsx", so two uploads of the same file never
                        // overwrite each other.
                        var uniqueFileName = originalFileName + "_" + Guid.NewGuid().ToString() + "_" + DateTime.Now.ToString("dd-MM-yyyy") + extension;
                        var filePath = System.Web.HttpContext.Current.Server.MapPath("~/ImportFiles/" + uniqueFileName);
                        postedFile.SaveAs(filePath);
                        savePathnames.Add(filePath);
                        // When several files are posted, only the last saved name is returned. The
                        // result is null when no file was sent or every file was skipped.
                        fileName = uniqueFileName;
                        #region FileUploadInfo_Logs
                        string savedFileName = uniqueFileName; // "Name" you provided when saving
                        string originalName = originalFileName;
                        int fileSize = postedFile.ContentLength;
                        string contentType = postedFile.ContentType;
                        string uploadTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                        string ipAddress = System.Web.HttpContext.Current?.Request?.UserHostAddress;
                        // When X-Forwarded-For is present, its first comma-separated entry
                        // replaces the connection address in the log line.
                        string forwardedIP = System.Web.HttpContext.Current?.Request?.Headers["X-Forwarded-For"];
                        if (!string.IsNullOrEmpty(forwardedIP))
                        {
                            ipAddress = forwardedIP.Split(',').FirstOrDefault();
                        }

                        // The user is logged as "Anonymous" when there is no authenticated
                        // identity.
                        string uploadedBy = System.Web.HttpContext.Current.User?.Identity?.IsAuthenticated ?? false
                                        ? System.Web.HttpContext.Current.User.Identity.Name
                                        : "Anonymous";

                        string message = $"File Uploaded | Name: {savedFileName} | Original Name: {originalName} | Size: {fileSize} bytes | Type: {contentType} | Uploaded At: {uploadTime} | IP Address: {ipAddress} | Uploaded By: {uploadedBy}";

                        CommanCls.informationLog("AOEandIECPayeeApiController", "PostFile", message, "1102");

                        #endregion



                    }
                }
                return fileName;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AOEandIECPayeeController", "PostFile", ex);
                // Any failure returns this literal text in place of a file name, so the caller
                // receives a string in both cases.
                return "Something went wrong";
            }
        }

        /// <summary>
        /// Retrieves the import details and inserts the import files payee data in the system.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="fileName"></param>
        /// <returns>Returns the Grid Data. A IHttpActionResult with the payment data or an error message in case of failure.</returns>
        [Route("GetAndInsertImportFileData")]
        [HttpGet]
        public IHttpActionResult GetAndInsertImportFileData(string userId, string fileName, int pageNo)
        {
            try
            {
                clsEncr encryptDecrypt = new clsEncr();
                // The grid returned to the client always holds 5 rows per page.
                int pageSize = 5;
                string masterName = "AEOANDIECPAYEE";
                ImportOracBAL import = new ImportOracBAL();
                bool isUploadedSuccess = false;
                DataTable dt = new DataTable();
                List<string> invalidAccountNumbers = new List<string>();
                string decryptUserId = encryptDecrypt.DecryptStringAES(userId);
                // Path.GetFileName keeps only the last path segment of the decrypted name, so the
                // file is always looked for directly inside the configured folders.
                string decryptFileName = Path.GetFileName(encryptDecrypt.DecryptStringAES(fileName));
                // InsertImportData gets the still-encrypted name and user id and decrypts them
                // itself. It returns 0 if registration fails for any reason.
                int importId = InsertImportData(fileName, userId, masterName);
                string sourcePath1 = System.Configuration.ConfigurationManager.AppSettings["ProcessingSourceFolder"].ToString();
                string errorPath2 = System.Configuration.ConfigurationManager.AppSettings["ErrorFile"].ToString();
                string archivePath = System.Configuration.ConfigurationManager.AppSettings["ArchivedFolder"].ToString();
                string errorPath1 = System.Configuration.ConfigurationManager.AppSettings["ErrorFolder"].ToString();
                // Joined without a separator, so the ErrorFile setting must end with one. The same
                // path is passed to the upload procedure and to both error writers below.
                var errorfilename = errorPath2 + decryptFileName + "_" + importId.ToString() + ".txt";

                if (!string.IsNullOrWhiteSpace(decryptFileName))
                {
                    // The sheet is read from the ProcessingSourceFolder setting, not from
                    // ~/ImportFiles where PostFile saves files. If the decrypted name is blank, dt
                    // stays an empty table.
                    dt = CommanCls.ReadExcelFileData(sourcePath1 + "\\" + decryptFileName);
                    // If CommanCls.ValidateAccountNumber reports any invalid number, the whole
                    // file is refused: nothing is inserted, and only the error file and import
                    // counts are written.
                    invalidAccountNumbers = CommanCls.ValidateAccountNumber(dt, "AOE&IEC_PayeeUpload_Api");
                }
                if (invalidAccountNumbers.Count == 0)
                {
                    // When the import could not be registered (id 0), insertion is skipped but the
                    // grid page is still returned.
                    if (importId != 0)
                    {
                        ImportOracBAL import1 = new ImportOracBAL();
                        // decrypt fileName
                        fileName = Path.GetFileName(encryptDecrypt.DecryptStringAES(fileName));
                        try
                        {
                            // The sheet must contain an "Expense Payee Type" column. Without it
                            // the indexer returns null and this line throws, which sends the file
                            // to the error folder through the inner catch.
                            dt.Columns["Expense Payee Type"].ColumnName = "Payee Type";

                            foreach (DataRow dataRow in dt.Rows)
                            {
                                // The column is added once, on the first row. Despite its name, it
                                // receives the Encrypt result of the trimmed "Bank Account
                                // Number", so the staging table gets the encrypted form.
                                if (!dt.Columns.Contains("DECRYPTACCOUNTNUMBER"))
                                {
                                    dt.Columns.Add("DECRYPTACCOUNTNUMBER", typeof(string));
                                }

                                var decryptAccNo = encryptDecrypt.Encrypt(dataRow["Bank Account Number"].ToString().Trim());

                                dataRow["DECRYPTACCOUNTNUMBER"] = decryptAccNo;
                            }

                            // Bulk data insertion happens here
                            using (var connection = ClsOracleDataBase.getConnection())
                            {
                                connection.Open();
                                // Bulk-inserts every row into tblValidateAEOANDIECpayee tagged
                                // with the import id. An isError of 0 means the insert succeeded
                                // and the upload procedure may run on the same connection.
                                var columnName = ClsOracleDataBase.bulkInsertForUploadUsingArrBinding(dt, "tblValidateAEOANDIECpayee", importId.ToString(), connection);

                                if (columnName.isError == 0)
                                {
                                    // The procedure returns one row per rejected record, with srno
                                    // and errormessage columns. No rows means the whole file was
                                    // accepted.
                                    DataTable outputSet = import1.CallUploadSp(masterName, decryptUserId, importId.ToString(), errorfilename, connection);

                                    if (outputSet.Rows.Count == 0)
                                    {
                                        isUploadedSuccess = true;
                                    }

                                    // The source file is moved to the archive folder after the
                                    // procedure runs, whether or not records were rejected.
                                    // File.Move throws if the destination already exists, which
                                    // lands in the inner catch.
                                    string fullPath1 = Path.Combine(sourcePath1, fileName);

                                    if (File.Exists(fullPath1))
                                    {
                                        File.Move(fullPath1, Path.Combine(archivePath, fileName));
                                    }

                                    if (outputSet != null)
                                    {
                                        if (outputSet.Rows.Count != 0)
                                        {
                                            // Each rejected record becomes one "srno:errormessage"
                                            // line, and the error file is overwritten with them.
                                            StringBuilder sb = new StringBuilder();
                                            foreach (DataRow dr in outputSet.Rows)
                                            {
                                                sb.Append(dr["srno"].ToString() + ":" + dr["errormessage"].ToString() + Environment.NewLine);
                                            }
                                            File.WriteAllText(errorfilename, sb.ToString());
                                        }
                                        else
                                        {
                                            // Runs only after a fully clean upload. It encrypts
                                            // the stored fields of the payees created for this
                                            // import.
                                            ProcessValidPayeeAEOANDIECPAYEEMASTERUploadedDetails(encryptDecrypt, importId);
                                        }
                                    }
                                }
                                else
                                {
                                    // The bulk insert failed, so the file is moved to the error
                                    // folder from wherever it currently is: the source folder
                                    // first, otherwise the archive.
                                    string fullPath1 = Path.Combine(sourcePath1, fileName);
                                    string fullPath2 = Path.Combine(archivePath, fileName);

                                    if (File.Exists(fullPath1))
                                    {
                                        File.Move(fullPath1, Path.Combine(errorPath1, fileName));
                                    }
                                    else
                                    {
                                        if (File.Exists(fullPath2))
                                        {
                                            File.Move(fullPath2, Path.Combine(errorPath1, fileName));
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // Any exception during insertion is swallowed after moving the file to
                            // the error folder. The client still gets the grid page, with
                            // isSuccess false.
                            string fullPath1 = Path.Combine(sourcePath1, fileName);
                            string fullPath2 = Path.Combine(archivePath, fileName);

                            if (File.Exists(fullPath1))
                            {
                                File.Move(fullPath1, Path.Combine(errorPath1, fileName));
                            }
                            else
                            {
                                if (File.Exists(fullPath2))
                                {
                                    File.Move(fullPath2, Path.Combine(errorPath1, fileName));
                                }
                            }
                        }
                    }

                    // Gets the import grid data for the requested page
                    var data = Get_AOEAndIEC_PayeeUploadGridData(import, userId, masterName, pageNo, pageSize, encryptDecrypt);
                    // isSuccess is true only when the procedure returned no rejected rows.
                    // importid lets the client fetch the file's rows through
                    // GetTemplateFilePayeeData.
                    return Ok(new { DataTable = data.DataTable, totalnoofrecords = data.totalRecords, isSuccess = isUploadedSuccess, importid = importId });
                }
                else
                {
                    // The error file and the import counts are written in parallel. WaitAll blocks
                    // until both finish, and an exception in either surfaces as an
                    // AggregateException, which the outer catch logs and rethrows.
                    Task writeError = Task.Run(() => { WriteErrorInfoToFile(invalidAccountNumbers, errorfilename); });
                    Task writeErrorInfo = Task.Run(() => { UpdateErrorAOE_IEC_PayeeInfo(import, dt, invalidAccountNumbers.Count, errorfilename, importId); });

                    Task.WaitAll(writeError, writeErrorInfo);

                    // Gets the import grid data for the requested page
                    var data = Get_AOEAndIEC_PayeeUploadGridData(import, userId, masterName, pageNo, pageSize, encryptDecrypt);
                    return Ok(new { DataTable = data.DataTable, totalnoofrecords = data.totalRecords, isSuccess = isUploadedSuccess, importid = importId });
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "GetAndInsertImportFileData", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Selects the payees created by this import, then rewrites their name, account number and
        /// any non-empty mobile, email and address in encrypted form. Empty optional fields stay
        /// "". Each UPDATE matches rows by the plain account number, so every row in either table
        /// whose ACCOUNTNUMBER holds that plain value is rewritten.
        /// </summary>
        private void ProcessValidPayeeAEOANDIECPAYEEMASTERUploadedDetails(clsEncr encryptDecrypt, int imoprtId)
        {
            // imoprtId is an int, so the text placed into this query is always digits, possibly
            // with a leading minus sign.
            string selQry = "Select PayeeName,AccountNumber,MobileNumber,EmailId,Address from AEOANDIECPAYEEMASTER Where FILEID = " + imoprtId.ToString() + "";
            DataTable dtable = ClsOracleDataBase.GetDataTable(selQry);
            foreach (DataRow dr in dtable.Rows)
            {
                var mobNo = dr["MobileNumber"].ToString() == "" ? "" : encryptDecrypt.Encrypt(dr["MobileNumber"].ToString());
                var eml = dr["EmailId"].ToString() == "" ? "" : encryptDecrypt.Encrypt(dr["EmailId"].ToString());
                var adrs = dr["Address"].ToString() == "" ? "" : encryptDecrypt.Encrypt(dr["Address"].ToString());
                string updQry = "Update AEOANDIECPAYEEMASTER SET PayeeName = :p_PayeeName, ACCOUNTNUMBER = :p_EncAccountNumber, MobileNumber = :p_MobileNumber, EmailId = :p_EmailId, Address = :p_Address Where ACCOUNTNUMBER = :p_AccountNumber";
                string insQry = "Update AEOANDIECPAYEEMASTEREDITED SET PayeeName = :p_PayeeName, ACCOUNTNUMBER = :p_EncAccountNumber, MobileNumber = :p_MobileNumber, EmailId = :p_EmailId, Address = :p_Address Where ACCOUNTNUMBER = :p_AccountNumber";
                // The master table is updated first, then the edited table, with the same
                // encrypted values. Each call opens and disposes its own connection.
                ExecutePayeeUpdate(updQry, encryptDecrypt.Encrypt(dr["PayeeName"].ToString()), encryptDecrypt.Encrypt(dr["ACCOUNTNUMBER"].ToString()), mobNo, eml, adrs, dr["ACCOUNTNUMBER"].ToString());
                ExecutePayeeUpdate(insQry, encryptDecrypt.Encrypt(dr["PayeeName"].ToString()), encryptDecrypt.Encrypt(dr["ACCOUNTNUMBER"].ToString()), mobNo, eml, adrs, dr["ACCOUNTNUMBER"].ToString());
            }
        }

        /// <summary>
        /// Runs a parameterised update of the encrypted payee fields.
        /// </summary>
        private void ExecutePayeeUpdate(string query, string payeeName, string encAccountNumber, string mobileNumber, string emailId, string address, string accountNumber)
        {
            using (var connection = ClsOracleDataBase.getConnection())
            using (var command = new OracleCommand(query, connection))
            {
                // BindByName makes ODP.NET match parameters to the :p_ placeholders by name.
                // Without it they would bind by position, and the placeholder order in the SQL
                // differs from the order the parameters are added.
                command.BindByName = true;
                command.Parameters.Add("p_PayeeName", OracleDbType.Varchar2).Value = payeeName;
                command.Parameters.Add("p_EncAccountNumber", OracleDbType.Varchar2).Value = encAccountNumber;
                command.Parameters.Add("p_MobileNumber", OracleDbType.Varchar2).Value = mobileNumber;
                command.Parameters.Add("p_EmailId", OracleDbType.Varchar2).Value = emailId;
                command.Parameters.Add("p_Address", OracleDbType.Varchar2).Value = address;
                command.Parameters.Add("p_AccountNumber", OracleDbType.Varchar2).Value = accountNumber;
                // The connection is opened only after all parameters are set, and both it and the
                // command are disposed by the using blocks even if the update throws.
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Updates import information in the database with error details.
        /// </summary>
        /// <param name="import">ImportOracBAL bal class</param >
        /// <param name="dt">A DataTable representing the collected data.</param>
        /// <param name="failedRecords">count of invalid records</param>
        /// <param name="errorFilePath">File path of the error txt file</param>
        ///<param name="importId">Import Id</param>
        private void UpdateErrorAOE_IEC_PayeeInfo(ImportOracBAL import, DataTable dt, int failedRecords, string errorFilePath, int importId)
        {
            // Success is reported as the total minus the invalid count. For example, 20 rows with
            // 3 invalid numbers gives 20, 17 and 3.
            int totalRecords = dt.Rows.Count;
            int successRecords = totalRecords - failedRecords;
            import.Update_AOEAndIEC_ErrorImportDetails(totalRecords, successRecords, failedRecords, errorFilePath, importId);
        }

        /// <summary>
        /// Writes the invalid account number along with record index into the txt file(errorfilename path)
        /// </summary>
        /// <param name="invalidAccountNumbers">Payment records with invalid account numbers</param>
        /// <param name="errorfilename">Path of the error txt file</param>
        private void WriteErrorInfoToFile(List<string> invalidAccountNumbers, string errorfilename)
        {
            var sb = new StringBuilder();

            // One line per invalid number, numbered from 1 in list order, for example "1: Invalid
            // Account Number - X". The number is the list position, not the spreadsheet row.
            for (int i = 0; i < invalidAccountNumbers.Count; i++)
            {
                sb.Append($"{i + 1}: Invalid Account Number - {invalidAccountNumbers[i]}{Environment.NewLine}");
            }

            // WriteAllText overwrites any existing file at the path.
            File.WriteAllText(errorfilename, sb.ToString());
        }

        /// <summary>
        /// Retrieves grid data for uploading AOE and IEC Payees.
        /// </summary>
        /// <param name="import">ImportOracBAL instance for database operations.</param>
        /// <param name="userId">User ID for identification.</param>
        /// <param name="moduleName">Name of the module.</param>
        /// <param name="pageNo">Page number for pagination.</param>
        /// <param name="pageSize">Number of records per page.</param>
        /// <param name="encryptDecrypt">clsEncr instance for data encryption.</param>
        /// <returns>Returns a tuple containing DataTable with grid data and total record count.</returns>
        private (DataTable DataTable, int totalRecords) Get_AOEAndIEC_PayeeUploadGridData(ImportOracBAL import, string userId, string moduleName, int pageNo, int pageSize, clsEncr encryptDecrypt)
        {
            int totalRecords = 0;
            // Passing importid 0 makes GetImportFileData leave out p_importid, so the page lists
            // all of this user's imports rather than a single one.
            DataTable dataTable = GetImportFileData(userId, moduleName, pageNo, pageSize, ref totalRecords,0);

            foreach (DataRow dt in dataTable.Rows)
            {
                // USERNAME holds two whitespace-separated encrypted tokens. Each is decrypted and
                // the results are rejoined with a space. A value with fewer than two tokens makes
                // userName[1] throw.
                var userName = dt["USERNAME"].ToString().Split();
                dt["USERNAME"] = encryptDecrypt.Decrypt(userName[0].ToString()) + " " + encryptDecrypt.Decrypt(userName[1].ToString());
            }

            return (dataTable, totalRecords);
        }
        #region Insert Import File Data
        /// <summary>
        /// Inserts import data and returns the import ID.
        /// </summary>
        /// <param name="fileName">Name of the import file.</param>
        /// <param name="ImportedBy">ID of the user performing the import.</param>
        /// <param name="masterName">Name of the master entity.</param>
        /// <returns>Import ID.</returns>
        public int InsertImportData(string fileName, string ImportedBy, string masterName)
        {
            int ImportId = 0;
            clsEncr encryptDecrypt = new clsEncr();
            // Both values arrive AES-encrypted. The decrypted user id must be numeric for the
            // Int32 parameter.
            fileName = encryptDecrypt.DecryptStringAES(fileName);
            ImportedBy = encryptDecrypt.DecryptStringAES(ImportedBy);
            // The file name is split on "_". The registered original name is the first two parts
            // plus the extension, so "report_abc_def.xlsx" yields "report_abc.xlsx". A name with
            // no "_" makes FileName[1] throw.
            string[] FileName = fileName.Split('_');
            var extension = Path.GetExtension(fileName);
            if (fileName != "")
            {
                try
                {
                    var originalFileName = FileName[0] + "_" + FileName[1] + extension;
                    cmd = new OracleCommand();
                    cmd.Parameters.Add("v_FileName", OracleDbType.Varchar2).Value = fileName;
                    cmd.Parameters.Add("v_ImportedBy", OracleDbType.Int32).Value = Convert.ToInt32(ImportedBy);
                    cmd.Parameters.Add("v_originalFileName", OracleDbType.Varchar2).Value = originalFileName;
                    cmd.Parameters.Add("v_masterName", OracleDbType.Varchar2).Value = masterName;
                    cmd.Parameters.Add("v_ImportID", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    // The procedure returns a cursor whose first row's currentId column is the new
                    // import id.
                    DataSet ds = ClsOracleDataBase.GetDataSet("AEOANDIECPAYEEINSERTIMPORTDETAILS", cmd);
                    ImportId = Convert.ToInt32(ds.Tables[0].Rows[0]["currentId"]);
                }
                catch (Exception) { }
            }
            // Stays 0 for an empty decrypted name or any failure above.
            return ImportId;
        }

        /// <summary>
        /// Retrieves import file data based on the provided parameters.
        /// </summary>
        /// <param name="userId">User ID.</param>
        /// <param name="masterName">Name of the master entity.</param>
        /// <param name="pageNo">Page number for pagination.</param>
        /// <param name="pageSize">Number of records per page.</param>
        /// <param name="totalnoofrecords">Parameter to store the total number of records.</param>
        /// <returns>DataTable containing the import file data.</returns>
        public DataTable GetImportFileData(string userId, string masterName, int pageNo, int pageSize, ref int totalnoofrecords, int importid)
        {
            DataTable dataTable = new DataTable();
            clsEncr encryptDecrypt = new clsEncr();
            // userId arrives AES-encrypted. The decrypted value must be numeric.
            var UserId = encryptDecrypt.DecryptStringAES(userId);
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                cmd.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = pageNo;
                cmd.Parameters.Add("p_PageSize", OracleDbType.Int32).Value = pageSize;
                cmd.Parameters.Add("p_TotalNoOfRecords", OracleDbType.Int32).Direction = ParameterDirection.Output;
                // p_importid is added only for a nonzero id, so the procedure is called with four
                // or five parameters depending on the caller.
                if (importid != 0)
                {
                    cmd.Parameters.Add("p_importid", OracleDbType.Int32).Value = importid;
                }
                dataTable = ClsOracleDataBase.GetDataTable("GETIMPORTFILEDATAAEOANDIECPAYEE", cmd);
                // The total comes from the output parameter of the shared cmd field after
                // GetDataTable returns, so it depends on that call filling in output values.
                totalnoofrecords = Convert.ToInt32(cmd.Parameters["p_TotalNoOfRecords"].Value.ToString());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ImportOracBAL", "GetImportFileDataPayments", ex);
                throw ex;
            }
            return dataTable;
        }
        #endregion

        #region Download
        /// <summary>
        /// Forwards the report filters and the requester to the business layer, inserting "" as the
        /// ninth argument between RequestedBy and TotalCount, and returns its result. Errors are
        /// logged under the labels "ReportsApiController" and "SaveProjectReportExportDetails".
        /// </summary>
        [HttpGet]
        [Route("SaveAOEIECPayeeReportExportDetails")]
        public IHttpActionResult SaveAOEIECPayeeReportExportDetails(string PayeeName,
            string PayeeeType, string CreatedBy, string CreatedDate, string RequestType,
            string JobCardNumber, string Status, string RequestedBy, string TotalCount)
        {
            try
            {
                _PayeeOrclBalObj = new AOEandIECPayeeOrclBAL();
                return Ok(_PayeeOrclBalObj.SaveAOEIECPayeeReportExportDetails(PayeeName,
            PayeeeType, CreatedBy, CreatedDate, RequestType, JobCardNumber, Status, RequestedBy, "", TotalCount));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "SaveProjectReportExportDetails", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the business layer's export list for the given user id, passed as received.
        /// Errors are logged under the labels "ReportsApiController" and
        /// "GetTransactionExportProjectReportUser".
        /// </summary>
        [HttpGet]
        [Route("GetTransactionExportAOEIECPayeeReportUser")]
        public IHttpActionResult GetTransactionExportAOEIECPayeeReportUser(string UserId)
        {
            try
            {
                _PayeeOrclBalObj = new AOEandIECPayeeOrclBAL();
                return Ok(_PayeeOrclBalObj.GetTransactionExportAOEIECPayeeReportUser(UserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsApiController", "GetTransactionExportProjectReportUser", ex);
                throw;
            }
        }

        /// <summary>
        /// Sends a stored report file back as an attachment. The name is checked here, the business
        /// layer opens the stream, and the whole file is buffered in memory before the response is
        /// built.
        /// </summary>
        [System.Web.Http.HttpGet]
        [Route("GetDownloadAOEIECPayeeReportFile")]
        public async Task<IHttpActionResult> GetDownloadAOEIECPayeeReportFile(string UserId, string FileName)
        {
            try
            {
                // Only a bare file name is accepted. Anything with a directory part, "." or "..",
                // or an empty name returns 404 before the business layer is called.
                if (string.IsNullOrEmpty(FileName) || FileName != Path.GetFileName(FileName) || FileName == "." || FileName == "..")
                {
                    return NotFound();
                }

                _PayeeOrclBalObj = new AOEandIECPayeeOrclBAL();

                // A null stream means the business layer found no file, which also gives 404.
                FileStream fileStream = _PayeeOrclBalObj.GetFileStreamAsyncAOEIECPayeeReport(FileName);

                // Handle the case where GetFileStreamAsync returns null.
                if (fileStream == null)
                {
                    return NotFound(); // Returns a 404 Not Found response if the file doesn't exist.
                }

                MemoryStream memoryStream = new MemoryStream();
                // The full file is copied into memory, and the array is then sent as the response
                // body.
                await fileStream.CopyToAsync(memoryStream);

                // Close the original file stream to avoid potential resource leaks.
                fileStream.Close();
                var response = new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new ByteArrayContent(memoryStream.ToArray())
                };
                // The attachment header carries the requested name, and octet-stream makes the
                // browser save the file rather than display it.
                response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                {
                    FileName = FileName
                };
                response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                return ResponseMessage(response);
            }
            catch (Exception ex)
            {
                // Any failure becomes a 500 response whose inner exception is the original error;
                // nothing is logged here.
                return InternalServerError(new Exception("An error occurred while accessing the file", ex));
            }
        }
        #endregion

        #region TemplateFile
        /// <summary>
        /// Retrieves data from the template file and returns it as part of the response.
        /// </summary>
        /// <param name="userId">User Id.</param>
        /// <param name="importid">Import ID</param>
        /// <returns>Template file data-IHttpActionResult with the validation results or an error message in case of failure.</returns>
        [Route("GetTemplateFilePayeeData")]
        [HttpPost]
        public IHttpActionResult GetTemplateFilePayeeData(string userId, string importid, int pageNo)
        {
            try
            {
                clsEncr encryptDecrypt = new clsEncr();
                // Like the import grid, this page is fixed at 5 rows.
                int pageSize = 5;
                ImportOracBAL import = new ImportOracBAL();
                string decryptUserId = encryptDecrypt.DecryptStringAES(userId);

                int totalnoofrecords = 0;
                DataTable dataTable = new DataTable();
                // The still-encrypted userId is passed on, and the helper decrypts it.
                dataTable = GetTemplateFileAEOIECPayeeData(userId, importid, pageNo, pageSize, ref totalnoofrecords);

                foreach (DataRow dr in dataTable.Rows)
                {
                    // Each encrypted column is decrypted. DBNull and empty values become "" and
                    // are not passed to Decrypt.
                    dr["PAYEENAME"] = dr["PAYEENAME"] != DBNull.Value && dr["PAYEENAME"].ToString() != String.Empty ? encryptDecrypt.Decrypt(dr["PAYEENAME"].ToString()) : "";
                    dr["BANKACCOUNTNUMBER"] = dr["BANKACCOUNTNUMBER"] != DBNull.Value && dr["BANKACCOUNTNUMBER"].ToString() != String.Empty ? encryptDecrypt.Decrypt(dr["BANKACCOUNTNUMBER"].ToString()) : "";
                    dr["MobileNumber"] = dr["MobileNumber"] == DBNull.Value || dr["MobileNumber"].ToString() == String.Empty ? "" : encryptDecrypt.Decrypt(dr["MobileNumber"].ToString());
                    dr["EmailId"] = dr["EmailId"] == DBNull.Value || dr["EmailId"].ToString() == String.Empty ? "" : encryptDecrypt.Decrypt(dr["EmailId"].ToString());
                    dr["Address"] = dr["Address"] == DBNull.Value || dr["Address"].ToString() == String.Empty ? "" : encryptDecrypt.Decrypt(dr["Address"].ToString());
                }

                return Ok(new { DataTable = dataTable, totalnoofrecords = totalnoofrecords });
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "GetTemplateFilePaymentData", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Fetches one page of rows from a single import. importid is always sent and must parse as
        /// an int, and the total-row count is read back from the shared cmd field's output
        /// parameter.
        /// </summary>
        public DataTable GetTemplateFileAEOIECPayeeData(string userId, string importid, int pageNo, int pageSize, ref int totalnoofrecords)
        {
            clsEncr encryptDecrypt = new clsEncr();
            DataTable dataTable = new DataTable();
            clsEncr encryptionDecryption = new clsEncr();
            string UserId = encryptionDecryption.DecryptStringAES(userId);
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                cmd.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = pageNo;
                cmd.Parameters.Add("p_PageSize", OracleDbType.Int32).Value = pageSize;
                cmd.Parameters.Add("p_TotalNoOfRecords", OracleDbType.Int32).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("p_importid", OracleDbType.Int32).Value = Convert.ToInt32(importid);
                dataTable = ClsOracleDataBase.GetDataTable("GETTEMPLATEFILEAEOANDIECPAYEEATA", cmd);
                totalnoofrecords = Convert.ToInt32(cmd.Parameters["p_TotalNoOfRecords"].Value.ToString());

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ImportOracBAL", "GetTemplateFilePaymentData", ex);
                throw;
            }
            return dataTable;
        }
        #endregion

        #region ApprovalFileData
        /// <summary>
        /// Retrieves the File data after clicking the Approve button.
        /// </summary>
        /// <param name="userId">User ID.</param>
        /// <param name="importid">Import ID</param>
        /// <returns>All the File records-DataTable.</returns>
        [Route("ApprovalFileData")]
        [HttpPost]
        public IHttpActionResult ApprovalFileData(string userId, string importid, string approval)
        {
            // No logging or error handling here; exceptions from the helper propagate after it has
            // logged them.
            ImportOracBAL import = new ImportOracBAL();
            DataTable dataTable = new DataTable();
            dataTable = ApprovalAEOIECFileData(userId, importid, approval);
            return Ok(dataTable);
        }

        /// <summary>
        /// Passes the user id, the import id and the approval string through unchanged to
        /// ApprovalAEOANDIECpayeeFileData and returns the table it produces. There are no output
        /// parameters.
        /// </summary>
        public DataTable ApprovalAEOIECFileData(string userId, string importid, string Approval)
        {
            DataTable dataTable = new DataTable();
            clsEncr encryptDecrypt = new clsEncr();
            string UserId = encryptDecrypt.DecryptStringAES(userId);
            try
            {
                cmd = new OracleCommand();
                // Both ids must be numeric after decryption or conversion. A FormatException is
                // logged under "ImportOracBAL" and rethrown.
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                cmd.Parameters.Add("p_importid", OracleDbType.Int32).Value = Convert.ToInt32(importid);
                cmd.Parameters.Add("p_approval", OracleDbType.Varchar2).Value = Approval;
                dataTable = ClsOracleDataBase.GetDataTable("ApprovalAEOANDIECpayeeFileData", cmd);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ImportOracBAL", "ApprovalFileData", ex);
                throw;
            }
            return dataTable;
        }
        #endregion
    }
}
