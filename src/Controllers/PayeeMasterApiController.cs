/*
 * Serves the payee master screens over HTTP: listing, editing, deleting, duplicate checks,
 * authorisation, spreadsheet imports, template columns, TTUM file transfer and report downloads.
 * Most actions write a step log, create a PayeeMasterOrclBAL or ImportOracBAL, return its result
 * in 200 OK, and log then rethrow any exception. The two upload actions pass rows to a GetXmlPath
 * overload, which validates each row, collects numbered messages and appends accepted rows to an
 * XML document. It also raises the shared rowCount field, and the stored procedure runs only when
 * rowCount equals the submitted row count. The file import path loads a sheet from a processing
 * folder into a validation table, runs an upload procedure, moves the file, and then encrypts the
 * stored payee fields.
 */
using LMSBankApi.DAL;
using LMSBankApi.APIModels;
using LMSBankApi.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Http;
using ExcelDataReader;
using Oracle.ManagedDataAccess.Client;
using System.Xml.Linq;
using System.Text;
using System.Configuration;
using LMSBankApi.Services;
using System.Data;
using LMSBankApi.OracleServices;
using System.Threading.Tasks;
using System.Dynamic;
using System.Net.Http;
using System.Net;
using System.Net.Http.Headers;
using Microsoft.CSharp.RuntimeBinder;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// Every action is routed under api/PayeeMasterApi, and the Authorize attribute applies to all
    /// of them, so each one needs an authenticated caller.
    /// </summary>
    [RoutePrefix("api/PayeeMasterApi")]
    [Authorize]
    public class PayeeMasterApiController : ApiController
    {
        OracleCommand cmd;
        /// <summary>
        /// Holds the number of rows that either GetXmlPath overload accepted into the upload XML.
        /// It starts at zero with each controller instance and only grows, and the upload actions
        /// compare it with the number of submitted rows.
        /// </summary>
        int rowCount = 0;
        private readonly string _AccLogFilePath;
        /// <summary>
        /// Each action that uses it assigns a new PayeeMasterOrclBAL first, so no business-layer
        /// state is carried from one call to the next through this field.
        /// </summary>
        private PayeeMasterOrclBAL _PayeeOrclBalObj;
        string items = "";

        public PayeeMasterApiController()
        {
        }
        private string IsMobileValid = string.Empty;
        private string IsEmailValid = string.Empty;
        /// <summary>
        /// Several methods declare a local clsEncr named decrypt, which hides this field inside
        /// those methods.
        /// </summary>
        clsEncr decrypt = new clsEncr();

        #region PayeeMaster
        /***********************************************************************************
            Procedure Name : GetPayeeList
            Purpose        : Get Payee list 
        ************************************************************************************/

        [HttpGet]
        [Route("GetPayeeList")]
        public IHttpActionResult GetPayeeList(string userId, string PayeeId, string PageNo, string PageSize, 
            string PayeeName, string PayeeType, string EmailId, string MobileNumber, string CreatedBy, 
            DateTime? CreatedDate, string RequestType, string Status, string SortOrder, string flag,string JobCardNumber)
        {
            // Forwards every filter, paging and sort argument unchanged to the business layer and
            // returns its result. Any exception is logged under this controller's name and then
            // rethrown, so Web API turns it into an error response.
            try
            {
                CommanCls.informationLog("PayeeMasterApiController", "GetPayeeList", "Get Payee List", "Step 1");
                _PayeeOrclBalObj = new PayeeMasterOrclBAL();
                return Ok(_PayeeOrclBalObj.GetPayeeList(userId, PayeeId, PageNo, PageSize, PayeeName, PayeeType, EmailId, MobileNumber, CreatedBy,CreatedDate,RequestType,Status,SortOrder,flag,JobCardNumber));
            }
            catch (Exception exe)
            {
                CommanCls.logerrors("PayeeMasterApiController", "GetPayeeList", exe);
                throw;
            }
        }

        /***********************************************************************************
            Procedure Name : GetEditedPayeeInfoByPayeeId
            Purpose        : Get Edited Payee Info By PayeeId 
        ************************************************************************************/

        [Route("GetEditedPayeeInfoByPayeeId")]
        [HttpGet]
        public IHttpActionResult GetEditedPayeeInfoByPayeeId(string payeeId)
        {
            // Same wrapper shape as GetPayeeList. The payee id is forwarded as the raw
            // query-string value, without parsing or decryption here.
            try
            {
                CommanCls.informationLog("PayeeMasterApiController", "GetEditedPayeeInfoByPayeeId", "Get Edited Payee Information By PayeeId", "Step 1");
                _PayeeOrclBalObj = new PayeeMasterOrclBAL();
                return Ok(_PayeeOrclBalObj.GetEditedPayeeInfoByPayeeId(payeeId));
            }
            catch (Exception exe)
            {
                CommanCls.logerrors("PayeeMasterApiController", "GetEditedPayeeInfoByPayeeId", exe);
                throw;
            }
        }

        /***********************************************************************************
            Procedure Name : AddEditPayee
            Purpose        : Add Edit Payee Records
        ************************************************************************************/

        [HttpPost]
        [Route("AddEditPayee")]
        public IHttpActionResult AddEditPayee(Payee payee)
        {
            // The Payee body is bound from the request and handed over unchanged. The choice
            // between adding and editing is made inside PayeeMasterOrclBAL.AddEditPayee, not here.
            try
            {
                CommanCls.informationLog("PayeeMasterApiController", "AddEditPayee", "Add or Edit Payee details", "Step 1");
                _PayeeOrclBalObj = new PayeeMasterOrclBAL();
                return Ok(_PayeeOrclBalObj.AddEditPayee(payee));
            }
            catch (Exception exe)
            {
                CommanCls.logerrors("PayeeMasterApiController", "AddEditPayee", exe);
                throw;
            }
        }

        /***********************************************************************************
            Procedure Name : DeletePayeeListById
            Purpose        : Delete Payee List by Id
        ************************************************************************************/

        [Route("DeletePayeeListById")]
        [HttpGet]
        public IHttpActionResult DeletePayeeListById(string id, string status,string userId)
        {
            // Both delete actions answer HTTP GET. The id, status and user id strings go to the
            // business layer untouched, and its return value becomes the response body.
            try
            {
                CommanCls.informationLog("PayeeMasterApiController", "DeletePayeeListById", "Delete Payee record ById", "Step 1");
                _PayeeOrclBalObj = new PayeeMasterOrclBAL();
                return Ok(_PayeeOrclBalObj.DeletePayeeListById(id, status, userId));
            }
            catch (Exception exe)
            {
                CommanCls.logerrors("PayeeMasterApiController", "DeletePayeeListById", exe);
                throw;
            }
        }
        /***********************************************************************************
            Procedure Name : DeleteBulPayeeListById
            Purpose        : Delete Bulk Payee List by Id
        ************************************************************************************/

        [Route("DeleteBulPayeeListById")]
        [HttpGet]
        public IHttpActionResult DeleteBulPayeeListById(string id, string status, string userId)
        {
            // Bulk variant of the delete above, with the same wrapper and error handling. How many
            // payees the id string may name is decided by DeleteBulPayeeListById.
            try
            { 
            CommanCls.informationLog("PayeeMasterApiController", "DeleteBulPayeeListById", "Delete Bulk payee records", "Step 1");
			 _PayeeOrclBalObj = new PayeeMasterOrclBAL();
                return Ok(_PayeeOrclBalObj.DeleteBulPayeeListById(id, status, userId));
            }
            catch (Exception exe)
            {
                CommanCls.logerrors("PayeeMasterApiController", "DeleteBulPayeeListById", exe);
                throw;
            }
        }

        /***********************************************************************************
            Procedure Name : ValidateAcNoOFSCMoNumber
            Purpose        : Validate Ac No and Mo Number
        ************************************************************************************/

        [HttpPost]
        [Route("ValidateAcNoOFSCMoNumber")]
        public IHttpActionResult ValidateAcNoOFSCMoNumber([FromUri]string PayeeName,[FromUri]string AccountNumber, [FromUri]string MobileOrIFSC)
        {
            // The three values are read from the query string because of [FromUri], even though
            // the verb is POST. The response body is the lookup string that the overload below
            // produces.
            return Ok(ValidateAcNoIFSCMoNumber(PayeeName,AccountNumber,MobileOrIFSC));
        }

        /// <summary>
        /// Picks one of two lookups by the shape of MobileOrIFSC. A value that parses as a long is
        /// treated as a mobile number and sent to the IMPS MMID service, and anything else is
        /// treated as an IFSC and checked through ValidateIFSC. Callers treat an empty result as a
        /// failed check, as the second GetXmlPath does.
        /// </summary>
        public string ValidateAcNoIFSCMoNumber(string PayeeName, string AccountNumber, string MobileOrIFSC)
        {
            
            try
            {
                CommanCls.informationLog("PayeeMasterApiController", "ValidateAcNoIFSCMoNumber", "Validate Account number,IFSC Code,Mobile Number", "Step 1");

                // A new Random per call is seeded from the clock. It only supplies the transaction
                // reference for the IMPS request.
                Random rnd = new Random();
                long mob = 0;
                string result = "";

                // long.TryParse with default styles allows a leading sign and surrounding white
                // space. A value such as " 98" still takes the mobile branch, while any value
                // containing letters takes the IFSC branch.
                if (long.TryParse(MobileOrIFSC, out mob))
                {

                    // The IMPS helper takes a list of dynamic objects. Their property names
                    // remitterMobileNo, remitterAccNo, remitterCustomerName and tranRefNo form its
                    // input, and ExpandoObject lets those properties be set by name.
                    List<dynamic> dl = new List<dynamic>();
                    dynamic dData = new ExpandoObject();
                    dData.remitterMobileNo = MobileOrIFSC;
                    dData.remitterAccNo = AccountNumber;
                    dData.remitterCustomerName = PayeeName;
                    // Next(0, 99999999) yields a value from 0 to 99999998, and the D12 format
                    // left-pads it with zeros to twelve digits. For example, 4521 becomes
                    // 000000004521.
                    dData.tranRefNo = rnd.Next(0, 99999999).ToString("D12");
                    dl.Add(dData);

                    List<ImpsDetails> impxResult = CommanCls.IMPSGenMMID(dl);
                    // Only the RemitterMMID of the first result is used. An empty result list
                    // yields null rather than an empty string.
                    result = impxResult.Select(i => i.RemitterMMID).FirstOrDefault();
                }
                else
                {
                    _PayeeOrclBalObj = new PayeeMasterOrclBAL();
                    // The result of ValidateIFSC is returned as is, in the place an MMID would
                    // otherwise take.
                    result = _PayeeOrclBalObj.ValidateIFSC(MobileOrIFSC);
                }
                CommanCls.informationLog("PayeeMasterApiController", "ValidateAcNoIFSCMoNumber", "Validated Account Number , IFSC Code, Mobile Number", "Step 4 End");
                return result;
            }
            catch (Exception exe)
            {
                CommanCls.logerrors("PayeeMasterApiController", "ValidateAcNoIFSCMoNumber", exe);
                throw;
            }
        }

    
    /// <summary>
    /// Batch form used by the first GetXmlPath. Rows with a numeric MobileOrIFSC are gathered into
    /// one IMPS request, and the other rows are looked up one at a time through ValidateIFSC. Each
    /// result is written into the MMID of the same UploadPayee objects, and the same list is
    /// returned, so the caller's list is changed in place.
    /// </summary>
    public List<UploadPayee> ValidateAcNoIFSCMoNumber(List<UploadPayee> lstPayee)
        {
          
            try
            {
                CommanCls.informationLog("PayeeMasterApiController", "ValidateAcNoIFSCMoNumber", "Validate Account number, IFSC Mobile Number", "Step 1");
                

                Random rnd = new Random();

                List<dynamic> dl = new List<dynamic>();

                foreach (UploadPayee up in lstPayee)
                {
                    // Declared per row so that TryParse starts from zero for each item. Only
                    // success or failure of the parse is used, never the parsed number.
                    long mob = 0;
                    if (long.TryParse(up.MobileOrIFSC, out mob))
                    {
                        dynamic dData = new ExpandoObject();
                        dData.remitterMobileNo = up.MobileOrIFSC;
                        dData.remitterAccNo = up.PayeeAccountNumber;
                        dData.remitterCustomerName = up.PayeeName;
                        // The reference is stored both in the request and in the row's RefNo. This
                        // lets each IMPS reply be matched back to its upload row after the batch
                        // call.
                        dData.tranRefNo = up.RefNo = rnd.Next(0, 99999999).ToString("D12"); ;
                        dl.Add(dData);
                    }
                    else
                    {
                        // A fresh business object is created for each IFSC row. For these rows
                        // MMID ends up holding the IFSC lookup result rather than an IMPS MMID,
                        // and GetXmlPath tests both the same way.
                        _PayeeOrclBalObj = new PayeeMasterOrclBAL();
                        up.MMID = _PayeeOrclBalObj.ValidateIFSC(up.MobileOrIFSC);
                    }
                }

                

                // IMPS is called only when at least one row had a numeric MobileOrIFSC, and then
                // once for all such rows.
                if (dl.Count != 0)
                {
                    List<ImpsDetails> impxResult = CommanCls.IMPSGenMMID(dl);
                    foreach (ImpsDetails impsDetails in impxResult)
                    {
                        // Each IMPS result goes to the first upload row whose RefNo equals the
                        // result's TranRefNo. IFSC rows never received a RefNo here, so only
                        // mobile rows can match.
                        UploadPayee payee = lstPayee.Where(k => k.RefNo == impsDetails.TranRefNo).FirstOrDefault();
                        payee.MMID = impsDetails.RemitterMMID;
                    }
                }
                CommanCls.informationLog("PayeeMasterApiController", "ValidateAcNoIFSCMoNumber", "Fetch the data ", "Step 4 End");
                return lstPayee;
            }
            catch (Exception exe)
            {
                CommanCls.logerrors("PayeeMasterApiController", "ValidateAcNoIFSCMoNumber", exe);
                throw;
            }
        }

        /***********************************************************************************
            Procedure Name : UploadPayee
            Purpose        : Upload Payee 
        ************************************************************************************/
        [Route("UploadPayee")]
        [HttpPost]
        public IHttpActionResult UploadPayee(List<UploadPayee> uploadPayee, string headerColumns, string UserId)
        {
            // headerColumns and UserId arrive AES-encrypted and are decrypted before any check.
            // This happens outside the try block, so a decryption failure is not logged by this
            // method.
            clsEncr cleObj = new clsEncr();
            headerColumns = cleObj.DecryptStringAES(headerColumns);
            string insertedRecord = string.Empty;
            string Result = string.Empty;
            string Userid = cleObj.DecryptStringAES(UserId);
            bool checkFlag = true;
            StringBuilder ErrorResult = new StringBuilder();
            // These are the allowed column names. Every supplied header must be in this list, but
            // the check does not require all four to be present and does not look at their order.
            List<string> headerList = new List<string>
            {
                 "PayeeName",
                 "PayeeAccountNumber",
                 "PayeeAccountType",
                 "MobileOrIFSC"
            };

            StringBuilder columnNotFound = new StringBuilder();
            // Example: headers "PayeeName,Amount" set checkFlag to false and leave columnNotFound
            // as "Amount, ", which the red message uses. List.Contains compares strings exactly
            // and case-sensitively, so " PayeeName" with a leading space also fails.
            string[] stringArr = headerColumns.Split(',');
            foreach (string element in stringArr)
            {
                if (!headerList.Contains(element))
                {
                    checkFlag = false;
                    columnNotFound.Append(element + ", ");
                }
            }
            int refid = 0;
            try
            {
                CommanCls.informationLog("PayeeMasterApiController", "UploadPayee", " Upload Payee list by export", "Step 1");
                // A header failure skips row validation entirely. The response then holds only the
                // red column message.
                if (checkFlag)
                {
                    // Validates every row, appends a numbered message for each failure to
                    // ErrorResult, and raises rowCount for each accepted row.
                    string xmlString = GetXmlPath(uploadPayee, ref ErrorResult);

                    if (xmlString.Length > 0)
                    {

                        // All or nothing: the stored procedure runs only when every submitted row
                        // was accepted. An empty upload list makes both counts zero, so in that
                        // case the procedure is still called, with the empty wrapper document.
                        if (uploadPayee.Count() == rowCount)
                        {
                            OracleCommand cmd = new OracleCommand();
                            cmd.Parameters.Add("v_UploadPayeeXml", OracleDbType.XmlType).Value = xmlString;
                            // Userid is the decrypted id and must be numeric. Otherwise
                            // Convert.ToInt32 throws, and the exception is logged and rethrown by
                            // the catch.
                            cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(Userid);
                            cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                            CommanCls.informationLog("PayeeMasterApiController", "UploadPayee", "SP UDPUploadPayee", "Step 2");
                            // UDPUploadPayee receives the XML and returns a cursor. The msg column
                            // of its first row is read as the number of records imported, and the
                            // table must have at least one row.
                            DataTable dr = ClsOracleDataBase.GetDataTable("UDPUploadPayee", cmd, "uploadPayee");

                            refid = Convert.ToInt32(dr.Rows[0]["msg"]);
                        }
                        else
                        {
                            refid = 0;
                        }

                        // The colour of the summary follows the result: 0 imported gives Red, all
                        // rows gives Green, and anything between gives Orange. For example, 10
                        // rows with msg 7 give "Orange,<br/> Records 7/10 imported...". The text
                        // always starts with the colour word and a comma, followed by HTML.
                        if (refid == 0)
                        {
                            Result = "Red,<br/> Records 0/" + uploadPayee.Count.ToString() + " imported, Please see below details for Failed records ,<br/> <b>Import Summary</b> <br/>";
                        }
                        else if (refid == uploadPayee.Count)
                        {
                            Result = "Green,<br/> Records " + refid.ToString() + "/" + uploadPayee.Count.ToString() + " imported,<br/>";
                        }
                        else
                        {
                            Result = "Orange,<br/> Records " + refid.ToString() + "/" + uploadPayee.Count.ToString() + " imported, Please see below details for Failed records,<br/> <b>Import Summary</b> <br/>";
                        }
                    }

                    // Inserting at position 0 puts the summary ahead of the per-row messages that
                    // GetXmlPath has already appended. When the XML was empty, Result stays empty
                    // and nothing is inserted.
                    ErrorResult.Insert(0, Result);




                }
                else
                {
                    ErrorResult.Append("Red,<br/> 0 Column " + columnNotFound.ToString() + " does not belong to the table ,<br/>");
                }
            }
            catch (Exception exe)
            {
                CommanCls.logerrors("PayeeMasterApiController", "UploadPayee", exe);
                throw;
            }
            CommanCls.informationLog("PayeeMasterApiController", "UploadPayee", "Saved the upload payee details", "Step 3 End");
            return Ok(ErrorResult);
        }
       
        /// <summary>
        /// Builds an &lt;UploadPayee&gt; document with one &lt;Rows&gt; element per row that passes
        /// every check, and appends a numbered message to returnResult for each failure. It first
        /// fills in MMIDs through the list overload of ValidateAcNoIFSCMoNumber. Then, for each
        /// row, it queries the database for name and account-number clashes, checks lengths,
        /// characters, account type and MMID, and writes the row only when all of these hold.
        /// </summary>
        public string GetXmlPath(List<UploadPayee> uploadPayee, ref StringBuilder returnResult)
        {
            // count starts at 1 and is increased before a row is checked, so messages number rows
            // from 2. The first item is reported as 2 and the third as 4.
            Int32 count = 1;
            // IsAccount counts, across the whole list, the rows whose account number occurs more
            // than once in the upload. It is a single counter, not one per number.
            Int32 IsAccount = 0;
            StringBuilder query = new StringBuilder();

            try
            {
                CommanCls.informationLog("PayeeMasterApiController", "GetXmlPath", "Get XML Path Details", "Step 1");
                query.Append("<UploadPayee>");

                // Reassigning uploadPayee keeps the same list, because the overload fills MMID in
                // place and returns its argument.
                uploadPayee = ValidateAcNoIFSCMoNumber(uploadPayee);

                foreach (UploadPayee item in uploadPayee)
                {
                    // These are the per-row gates. checkMmid fails on an empty MMID, and
                    // checkIfscNbank fails on a length or character error.
                    // checkduplicatePayeeCodename fails when the name is already in use or the
                    // account number repeats. A row is written only while all three stay true.
                    bool checkMmid = true; 
                    bool checkIfscNbank = true;
                    bool checkduplicatePayeeCodename = true;
                    count++;

                    string CompleteString = String.Empty;
                    int checkAvailabilityPayeeName = 0;
                    int checkAvailabilityAccount = 1;
                    int checkAccountInAmsPayee = 0;
                    OracleCommand cmd = new OracleCommand();

                    // The name clash check calls UDPISACCOUNTNAMEINUSED with PayeeId 0 and reads
                    // its scalar. A value of 1 marks the name as already used, and the check is
                    // skipped when the name is empty.
                    if (item.PayeeName != "" && item.PayeeName != null)
                    {
                        OracleCommand cmd1 = new OracleCommand();
                        cmd1.Parameters.Add("v_PayeeName", OracleDbType.NVarchar2).Value = item.PayeeName;
                        cmd1.Parameters.Add("v_PayeeId", OracleDbType.Int32).Value = 0;
                        cmd1.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        CommanCls.informationLog("PayeeMasterApiController", "GetXmlPath", "SP UDPISACCOUNTNAMEINUSED", "Step 2");
                        checkAvailabilityPayeeName = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPISACCOUNTNAMEINUSED", cmd1));
                    }
                    if (item.PayeeAccountNumber != "" && item.PayeeAccountNumber != null)
                    {
                        CompleteString = item.PayeeAccountNumber;
                        OracleCommand cmd2 = new OracleCommand();
                        cmd2.Parameters.Add("v_PayeeAccountNumber", OracleDbType.NVarchar2).Value = CompleteString;
                        cmd2.Parameters.Add("v_PayeeId", OracleDbType.Int32).Value = 0;
                        cmd2.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        CommanCls.informationLog("PayeeMasterApiController", "GetXmlPath", "SP UDPIsPayeeumberInUsed", "Step 3");
                        // Here UDPIsPayeeumberInUsed is read as a table. Its result column is a
                        // non-zero flag when the number is already stored, and its acnumber column
                        // replaces CompleteString. The XML therefore carries the procedure's form
                        // of the number, not the uploaded text.
                        DataTable dtAcc = ClsOracleDataBase.GetDataTable("UDPIsPayeeumberInUsed", cmd2, "");
                        // Rows[0] must exist. An empty result raises an exception, which is logged
                        // and rethrown below and ends the whole upload.
                        checkAccountInAmsPayee = Convert.ToInt32(dtAcc.Rows[0]["result"].ToString());
                        CompleteString = dtAcc.Rows[0]["acnumber"].ToString();
                    }

                    //--PayeeName--//
                    if (string.IsNullOrEmpty(item.PayeeName))
                    {
                        // A missing name is reported but does not change any gate. The row is
                        // still kept out of the XML by the all-fields-present test further down.
                        returnResult.Append(count.ToString() + " Payee Name is required.<br>");
                    }

                    if (!string.IsNullOrEmpty(item.PayeeName))
                    {
                        // A name already held in the database blocks this row through
                        // checkduplicatePayeeCodename, and the message is still recorded.
                        if (checkAvailabilityPayeeName == 1)
                        {
                            checkduplicatePayeeCodename = false;
                            returnResult.Append(count.ToString() + " Payee Name is already exists.<br>");
                        }
                        // A 50-character name passes and a 51-character name fails.
                        if (item.PayeeName.Length > 50)
                        {
                            checkIfscNbank = false;
                            returnResult.Append(count.ToString() + " Payee Name must be less than 50 Characters.<br/>");
                        }
                        // The character rule is defined in CommanCls.AphaNumeric. A false result
                        // blocks the row through checkIfscNbank.
                        if (!CommanCls.AphaNumeric(item.PayeeName))
                        {
                            returnResult.Append(count.ToString() + " Please provide a valid Payee Name.<br/>");
                            checkIfscNbank = false;
                        }

                    }


                    if (string.IsNullOrEmpty(item.PayeeAccountNumber))
                    {
                        returnResult.Append(count.ToString() + " Payee Number is required.<br>");
                    }

                    // This block runs only when a number was supplied. The second condition can
                    // only be true in that case as well, because checkAccountInAmsPayee is set
                    // only for non-empty numbers, so the Length call below never sees null.
                    if (!string.IsNullOrEmpty(item.PayeeAccountNumber) || checkAccountInAmsPayee != 0)
                    {
                        var resss = uploadPayee.Where(a => a.PayeeAccountNumber == item.PayeeAccountNumber)
                           .Select(a => new { a.PayeeAccountNumber });

                        // A number already in the database is reported here. The row is kept out
                        // of the XML later by the checkAccountInAmsPayee == 0 test rather than by
                        // a gate flag.
                        if (checkAccountInAmsPayee != 0)
                        {
                            returnResult.Append(count.ToString() + " Payee Number is already exists.<br>");
                        }
                        else if (resss.Count() > 1)
                        {
                            // With account numbers A, A, B, B in the upload, the first A raises
                            // IsAccount to 1 and passes. The second A, the first B and the second
                            // B each take it past 1 and are rejected.
                            IsAccount++;
                            if (IsAccount > 1)
                            {
                                checkduplicatePayeeCodename = false;
                                returnResult.Append(count.ToString() + " Payee Number is already exists.<br>");
                            }
                        }

                        // A 16-character number passes and a 17-character number fails. The check
                        // uses the uploaded text, not the value returned by the database.
                        if (item.PayeeAccountNumber.Length > 16)
                        {
                            checkIfscNbank = false;
                            returnResult.Append(count.ToString() + " Payee Number must be less than 16 Characters.<br/>");
                        }
                        if (!CommanCls.AphaNumeric(item.PayeeAccountNumber))
                        {
                            returnResult.Append(count.ToString() + " Please provide a valid Payee Number.<br/>");
                            checkIfscNbank = false;
                        }
                    }
                    //--PayeeType--//
                    if (string.IsNullOrEmpty(item.PayeeAccountType))
                    {
                        returnResult.Append(count.ToString() + " Payee Type is required.<br>");
                    }
                    if (!string.IsNullOrEmpty(item.PayeeAccountType))
                    {
                        // IsAccountType returns "-1" for a type it does not recognise. Any other
                        // return value is the code written into the XML later.
                        if (CommanCls.IsAccountType(item.PayeeAccountType) == "-1")
                            returnResult.Append(count.ToString() + " Account Type not belong to table.<br>");
                    }

                    //--MobileOrIFSC--//
                    if (string.IsNullOrEmpty(item.MobileOrIFSC))
                    {
                        returnResult.Append(count.ToString() + " Mobile or IFSC is required.<br>");
                    }
                    if (!string.IsNullOrEmpty(item.MobileOrIFSC))
                    {
                        // Only an empty string counts as invalid here. That is what an IFSC lookup
                        // or IMPS reply returns for a failed check, and it blocks the row through
                        // checkMmid.
                        if (item.MMID == "")
                        {
                            checkMmid = false;
                            returnResult.Append(count.ToString() + " Invalid Mobile Or IFSC.<br>");
                        }
                    }

                    // To be written, a row needs all four fields present, a number not already in
                    // the database, a known account type, and every gate flag still true.
                    if (!string.IsNullOrEmpty(item.PayeeName) && !string.IsNullOrEmpty(item.PayeeAccountNumber) && !string.IsNullOrEmpty(item.PayeeAccountType) && !string.IsNullOrEmpty(item.MobileOrIFSC))
                    {
                        if (checkAccountInAmsPayee == 0)
                        {
                            if (CommanCls.IsAccountType(item.PayeeAccountType) != "-1")
                            { 
                                if (checkMmid)
                                {
                                    if (checkIfscNbank)
                                        if (checkAvailabilityAccount == 1)
                                        {
                                            if (checkduplicatePayeeCodename)
                                            {
                                                // The account type on the row is replaced by the
                                                // code from IsAccountType. The number written is
                                                // CompleteString from the database check.
                                                item.PayeeAccountType = CommanCls.IsAccountType(item.PayeeAccountType);
                                                query.Append("<Rows> <PayeeName>" + item.PayeeName + "</PayeeName><PayeeAccountNumber>" + CompleteString + "</PayeeAccountNumber><PayeeAccountType>" + item.PayeeAccountType + "</PayeeAccountType><MobileOrIFSC>" + item.MobileOrIFSC + "</MobileOrIFSC></Rows>");
                                                // Each accepted row becomes one <Rows> element with
                                                // the four fields in a fixed order. rowCount is
                                                // raised at the same time, and the caller compares
                                                // it with the upload size.
                                                rowCount++;
                                            }
                                        }
                                }
                            }
                        }
                    }
                }
                // With no accepted rows the result is "<UploadPayee></UploadPayee>". That is still
                // non-empty, so the caller's length test passes and its rowCount comparison
                // decides the outcome.
                query.Append("</UploadPayee>");
                CommanCls.informationLog("PayeeMasterApiController", "GetXmlPath", "Function end", "Step 4 End");
                return query.ToString();
            }
            catch (Exception exe)
            {
                CommanCls.logerrors("PayeeMasterApiController", "GetXmlPath", exe);
                // The error is logged and rethrown, so UploadPayee's own catch logs it a second
                // time before the request fails.
                throw exe;
            }

        }
        /***********************************************************************************
           Procedure Name : fnDuplicatePayeeAccountNumber
           Purpose        : Duplicate Payee Account Number
       ************************************************************************************/

        [Route("fnDuplicatePayeeAccountNumber")]
        [HttpGet]
        public IHttpActionResult fnDuplicatePayeeAccountNumber(string PayeeAccountNumber, string PayeeId)
        {
            // Both query values arrive AES-encrypted, and PayeeId must be numeric after
            // decryption. Only the scalar of UDPIsPayeeumberInUsed is returned here, while the
            // first GetXmlPath reads the same procedure as a table.
            try
            {
                CommanCls.informationLog("PayeeMasterApiController", "fnDuplicatePayeeAccountNumber", " Check Duplicate Payee Account Number", "Step 1");
                Int32 count = 0;
                clsEncr decrypt = new clsEncr();
                PayeeAccountNumber = decrypt.DecryptStringAES(PayeeAccountNumber);
                PayeeId = decrypt.DecryptStringAES(PayeeId);
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_PayeeAccountNumber", OracleDbType.NVarchar2).Value = PayeeAccountNumber;
                cmd.Parameters.Add("v_PayeeId", OracleDbType.Int32).Value = Convert.ToInt32(PayeeId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("PayeeMasterApiController", "fnDuplicatePayeeAccountNumber", "SP UDPIsPayeeumberInUsed Exe", "Step 2");
                count = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPIsPayeeumberInUsed", cmd));
                CommanCls.informationLog("PayeeMasterApiController", "fnDuplicatePayeeAccountNumber", "Fetch Duplicate Payee Account Number", "Step 3 End");
                return Ok(count);
            }
            catch (Exception exe)
            {
                CommanCls.logerrors("PayeeMasterApiController", "fnDuplicatePayeeAccountNumber", exe);
                throw exe;
            }
        }

        /***********************************************************************************
           Procedure Name : GetCreatedNUpatedDateOfPayeeMaster
           Purpose        : Get Created and Upated Date of Payee Master
        ************************************************************************************/
        [Route("GetCreatedNUpatedDateOfPayeeMaster")]
        [HttpGet]
        public IHttpActionResult GetCreatedNUpatedDateOfPayeeMaster(string PayeeID)
        {
            // Plain wrapper: the payee id is passed to the business layer as received, and its
            // result is returned.
            try
            {
                CommanCls.informationLog("PayeeMasterApiController", "GetCreatedNUpatedDateOfPayeeMaster", "Get Created and Upated Date of Payee Master", "Step 1");
                _PayeeOrclBalObj = new PayeeMasterOrclBAL();
                return Ok(_PayeeOrclBalObj.GetCreatedNUpatedDateOfPayeeMaster(PayeeID));
            }
            catch (Exception exe)
            {
                CommanCls.logerrors("PayeeMasterApiController", "GetCreatedNUpatedDateOfPayeeMaster", exe);
                throw exe;
            }
        }

        /***********************************************************************************
           Procedure Name : fnDuplicatePayeeName
           Purpose        : Check for Duplicate payee Name
        ************************************************************************************/

        [Route("fnDuplicatePayeeName")]
        [HttpGet]
        public IHttpActionResult fnDuplicatePayeeName(string PayeeName, string PayeeId)
        {
            // The decrypted name is trimmed and then encrypted again with clsEncr.Encrypt before
            // the lookup, so UDPISPayeeNAMEINUSED receives the encrypted form. Trimming happens
            // before encryption, so surrounding spaces do not affect the value sent. The id must
            // be numeric after decryption.
            try
            {
                CommanCls.informationLog("PayeeMasterApiController", "fnDuplicatePayeeName", "Check Duplicate Payee Name", "Step 1");
                clsEncr decrypt = new clsEncr();
                PayeeName = decrypt.DecryptStringAES(PayeeName);
                PayeeId = decrypt.DecryptStringAES(PayeeId);
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_PayeeName", OracleDbType.Varchar2).Value = decrypt.Encrypt(PayeeName.Trim());
                cmd.Parameters.Add("v_PayeeId", OracleDbType.Int32).Value = Convert.ToInt32(PayeeId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("PayeeMasterApiController", "fnDuplicatePayeeName", "SP UDPISPayeeNAMEINUSED ", "Step 2");
                Int32 count = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPISPayeeNAMEINUSED", cmd));
                CommanCls.informationLog("PayeeMasterApiController", "fnDuplicatePayeeName", "Fetch data", "Step 3 End");
                return Ok(count);
            }
            catch (Exception exe)
            {
                CommanCls.logerrors("PayeeMasterApiController", "fnDuplicatePayeeName", exe);
                throw;
            }
        }

        /***********************************************************************************
           Procedure Name : BulkAuthorize
           Purpose        : Authorize Multiple Payee records in Single time
        ************************************************************************************/

        [Route("BulkAuthorize")]
        [HttpGet]
        public IHttpActionResult BulkAuthorize(string UserId,string payeeId, string ReviewStatus, string Status)
        {
            // The user id, the payee id string and both statuses are forwarded unchanged. An empty
            // string is returned as the success body.
            try
            {
                CommanCls.informationLog("PayeeMasterApiController", "BulkAuthorize", "Authorizes multiple payee records in a single operation", "Step 1");
                _PayeeOrclBalObj = new PayeeMasterOrclBAL();
                _PayeeOrclBalObj.BulkAuthorize( UserId, payeeId, ReviewStatus, Status);
                CommanCls.informationLog("PayeeMasterApiController", "BulkAuthorize", "Function end", "Step 2 End");
                return Ok("");
            }
            catch (Exception exe)
            {
                CommanCls.logerrors("HolidayMasterApiController", "AddEditHoliday", exe);
                throw exe;
            }
        }

        /***********************************************************************************
           Procedure Name : BulkAuthorize1
           Purpose        : Authorize Multiple Payee records in Single time
        ************************************************************************************/
        [HttpPost]
        [Route("BulkAuthorize1")]
        public IHttpActionResult BulkAuthorize1(List<Payee> payeeList, string userID,string Authorizestatus)
        {
            // The payee list comes from the request body, and userID and Authorizestatus come from
            // the query string. On success the response body is an empty string.
            try
            {
                CommanCls.informationLog("PayeeMasterApiController", "BulkAuthorize1", "Bulk Authorize 1", "Step 1");
                _PayeeOrclBalObj = new PayeeMasterOrclBAL();
                _PayeeOrclBalObj.BulkAuthorize1(payeeList,userID, Authorizestatus);
                CommanCls.informationLog("PayeeMasterApiController", "BulkAuthorize1", "Function end", "Step 2 End");
                return Ok("");
            }
            catch (Exception exe)
            {
                CommanCls.logerrors("PayeeMasterApiController", "BulkAuthorize", exe);
                throw exe;
            }
        }

        /***********************************************************************************
           Procedure Name : UploadPayeeFromService
           Purpose        : Upload Payee
        ************************************************************************************/
        [Route("UploadPayeeFromService")]
        [HttpPost]
        public IHttpActionResult UploadPayeeFromService(List<UploadPayee> uploadPayee, string headerColumns, string UserId,string FileName,int importId)
        {
            // Service variant of UploadPayee. UserId and headerColumns are used as sent, without
            // AES decryption, and the file name is stamped for the import record. The second
            // GetXmlPath overload resolves MMIDs row by row, writes an error file and updates the
            // import row identified by importId.
            UserMasterOrclBAL userDetailsBALObj = new UserMasterOrclBAL();
            // Splitting on '.' keeps only the first two parts, so "payees.xlsx" becomes
            // payees_<stamp>_<importId>.xlsx. A name with no dot makes type[1] throw outside the
            // try block, and "a.b.xlsx" ends in ".b".
            string[] type = FileName.Split(Convert.ToChar("."));
            // GetDateTimeFormats returns culture-dependent strings, so the text at this index
            // depends on the server's culture. Colons, spaces and slashes are then removed, so the
            // stamp contains none of them.
            FileName = type[0] + "_" + DateTime.Now.GetDateTimeFormats()[86].Replace(":", "").Replace(" ", "").Replace("/", "") + "_" + importId + "."+type[1];
            string insertedRecord = string.Empty;
            string Result = string.Empty;
            bool checkFlag = true;
            StringBuilder ErrorResult = new StringBuilder();
            List<string> headerList = new List<string>
            {
                 "PayeeName",
                 "PayeeAccountNumber",
                 "PayeeAccountType",
                 "MobileOrIFSC"
            };

            StringBuilder columnNotFound = new StringBuilder();
            string[] stringArr = headerColumns.Split(',');
            foreach (string element in stringArr)
            {
                if (!headerList.Contains(element))
                {
                    checkFlag = false;
                    columnNotFound.Append(element + ", ");
                }
            }
            int refid = 0;
            try
            {
                CommanCls.informationLog("PayeeMasterApiController", "UploadPayeeFromService", " Upload Payee From Service", "Step 1");
                if (checkFlag)
                {
                    // Unlike the first overload, this one also receives the stamped FileName, the
                    // user id and importId. It uses them to write the error file and update the
                    // import record.
                    string xmlString = GetXmlPath(uploadPayee, ref ErrorResult, FileName, UserId,importId);

                    if (xmlString.Length > 0)
                    {

                        if (uploadPayee.Count() == rowCount)
                        {
                            OracleCommand cmd = new OracleCommand();
                            cmd.Parameters.Add("v_UploadPayeeXml", OracleDbType.XmlType).Value = xmlString;
                            // UserId is assigned as a string to an Int32 parameter, so converting
                            // it is left to the Oracle provider when the command runs.
                            cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = UserId;
                            cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                            CommanCls.informationLog("PayeeMasterApiController", "UploadPayeeFromService", "SP UDPUploadPayee", "Step 2");
                            DataTable dr = ClsOracleDataBase.GetDataTable("UDPUploadPayee", cmd, "uploadPayee");

                            refid = Convert.ToInt32(dr.Rows[0]["msg"]);
                            // After a successful procedure call, the import record is updated with
                            // a single-space error path and the full submitted row count.
                            ImportOracBAL import = new ImportOracBAL();
                            import.UpdateImportData(FileName, UserId, " ", uploadPayee.Count(), importId, ClsOracleDataBase.getConnection());
                        }
                        else
                        {
                            refid = 0;
                        }

                        if (refid == 0)
                        {
                            Result = "Red,<br/> Records 0/" + uploadPayee.Count.ToString() + " imported, Please see below details for Failed records ,<br/> <b>Import Summary</b> <br/>";
                        }
                        else if (refid == uploadPayee.Count)
                        {
                            Result = "Green,<br/> Records " + refid.ToString() + "/" + uploadPayee.Count.ToString() + " imported,<br/>";
                        }
                        else
                        {
                            Result = "Orange,<br/> Records " + refid.ToString() + "/" + uploadPayee.Count.ToString() + " imported, Please see below details for Failed records,<br/> <b>Import Summary</b> <br/>";
                        }
                    }
                    CommanCls.informationLog("PayeeMasterApiController", "UploadPayeeFromService", "Function End", "Step 3 ");
                    // The summary goes in front of the row messages, as in UploadPayee. It stays
                    // empty when the XML came back empty.
                    ErrorResult.Insert(0, Result);
                }
                else
                {
                    ErrorResult.Append("Red,<br/> 0 Column " + columnNotFound.ToString() + " does not belong to the table ,<br/>");
                }
            }
            catch (Exception exe)
            {
                CommanCls.logerrors("PayeeMasterApiController", "UploadPayee", exe);
                throw;
            }
            CommanCls.informationLog("PayeeMasterApiController", "UploadPayeeFromService", "Fetch the data", "Step 4 End");
            return Ok(ErrorResult);
        }

        /// <summary>
        /// Differs from the first overload in four ways. It runs no database name-clash check, and
        /// it resolves each MMID through the string overload of ValidateAcNoIFSCMoNumber. Its
        /// messages end with CRLF for a text file, and it logs exceptions without rethrowing, so
        /// the caller gets whatever XML was built so far. After the loop, any messages are written
        /// to an error file when ImportId is positive.
        /// </summary>
        public string GetXmlPath(List<UploadPayee> uploadPayee, ref StringBuilder returnResult,string fileName, string UserId,int ImportId)
        {
            // Row numbers start at 2, as in the first overload: count is increased before the
            // first message.
            Int32 count = 1;
            Int32 IsAccount = 0;
            StringBuilder query = new StringBuilder();

            try
            {
                CommanCls.informationLog("PayeeMasterApiController", "GetXmlPath", "Get Xml Path", "Step 2");
                query.Append("<UploadPayee>");

                foreach (UploadPayee item in uploadPayee)
                {
                    bool checkMmid = true;
                    bool checkIfscNbank = true;
                    bool checkduplicatePayeeCodename = true;
                    count++;
                    string CompleteString = String.Empty;
                    int checkAccountInAmsPayee = 0; 
                    OracleCommand cmd = new OracleCommand();

                    if (item.PayeeAccountNumber != "" && item.PayeeAccountNumber != null)
                    {
                        // An account number that starts with "selsavo" in any letter case loses
                        // its first four characters, both for the lookup and in the XML. Other
                        // numbers are used unchanged.
                        if (item.PayeeAccountNumber.ToLower().StartsWith("selsavo"))
                            CompleteString = item.PayeeAccountNumber.Remove(0, 4);
                        else
                            CompleteString = item.PayeeAccountNumber;

                        OracleCommand cmd2 = new OracleCommand();
                        cmd2.Parameters.Add("v_PayeeAccountNumber", OracleDbType.NVarchar2).Value = CompleteString;
                        cmd2.Parameters.Add("v_PayeeId", OracleDbType.Int32).Value = 0;
                        cmd2.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        CommanCls.informationLog("PayeeMasterApiController", "GetXmlPath", "SP UDPIsPayeeumberInUsed ", "Step 3");
                        // Here only the scalar of the procedure is read, so CompleteString keeps
                        // the uploaded number, possibly shortened, instead of a value returned by
                        // the database.
                        checkAccountInAmsPayee = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPIsPayeeumberInUsed", cmd2));

                    }

                    //--PayeeName--//
                    if (string.IsNullOrEmpty(item.PayeeName))
                    {
                        returnResult.Append(count.ToString() + " Payee Name is required.\r\n");
                    }

                    if (!string.IsNullOrEmpty(item.PayeeName))
                    {
                        if (item.PayeeName.Length > 50)
                        {
                            checkIfscNbank = false;
                            returnResult.Append(count.ToString() + " Payee Name must be less than 50 Characters.\r\n");
                        }

                        if (!CommanCls.AphaNumeric(item.PayeeName))
                        {
                            returnResult.Append(count.ToString() + " Please provide a valid Payee Name.\r\n");
                            checkIfscNbank = false;
                        }
                    }


                    if (string.IsNullOrEmpty(item.PayeeAccountNumber))
                    {
                        returnResult.Append(count.ToString() + " Payee Number is required.\r\n");
                    }

                    if (!string.IsNullOrEmpty(item.PayeeAccountNumber) || checkAccountInAmsPayee != 0)
                    {
                        // Duplicates within the upload are found by comparing the raw
                        // PayeeAccountNumber, not CompleteString. The counter works the same way
                        // as in the first overload.
                        var resss = uploadPayee.Where(a => a.PayeeAccountNumber == item.PayeeAccountNumber)
                           .Select(a => new { a.PayeeAccountNumber });

                        if (checkAccountInAmsPayee != 0)
                            returnResult.Append(count.ToString() + " Payee Number is already exists.\r\n");
                        else if (resss.Count() > 1)
                        {
                            IsAccount++;
                            if (IsAccount > 1)
                            {
                                checkduplicatePayeeCodename = false;
                                returnResult.Append(count.ToString() + " Payee Number is already exists.\r\n");
                            }
                        }
                        // The 16-character limit and the character rule apply to the raw uploaded
                        // text, including any prefix that was removed above.
                        if (item.PayeeAccountNumber.Length > 16)
                        {
                            checkIfscNbank = false;
                            returnResult.Append(count.ToString() + " Payee Number must be less than 16 Characters.\r\n");
                        }
                        if (!CommanCls.AphaNumeric(item.PayeeAccountNumber))
                        {
                            returnResult.Append(count.ToString() + " Please provide a valid Payee Number.\r\n");
                            checkIfscNbank = false;
                        }
                    }

                    //--PayeeType--//
                    if (string.IsNullOrEmpty(item.PayeeAccountType))
                    {
                        returnResult.Append(count.ToString() + " Account Type is required.\r\n");
                    }
                    if (!string.IsNullOrEmpty(item.PayeeAccountType))
                    {
                        if (CommanCls.IsAccountType(item.PayeeAccountType) == "-1")
                            returnResult.Append(count.ToString() + " Account Type not belong to table.\r\n");
                    }

                    //--MobileOrIFSC--//
                    if (string.IsNullOrEmpty(item.MobileOrIFSC))
                    {
                        returnResult.Append(count.ToString() + " Mobile Or IFSC is required.\r\n");
                    }
                    if (!string.IsNullOrEmpty(item.MobileOrIFSC))
                    {
                        // Runs one lookup per row: a numeric value makes its own IMPS call, and
                        // any other value goes through ValidateIFSC. The returned MMID is used
                        // only for this empty test and is not stored on the row.
                        string mmid = ValidateAcNoIFSCMoNumber(item.PayeeName, item.PayeeAccountNumber, item.MobileOrIFSC);
                        if (mmid == "")
                        {
                            checkMmid = false;
                            returnResult.Append(count.ToString() + " Invalid Mobile Or IFSC.<br>");
                        }
                    }

                    if (!string.IsNullOrEmpty(item.PayeeName) && !string.IsNullOrEmpty(item.PayeeAccountNumber) && !string.IsNullOrEmpty(item.PayeeAccountType) && !string.IsNullOrEmpty(item.MobileOrIFSC))
                    {
                        if (checkAccountInAmsPayee == 0)
                        {
                            if (CommanCls.IsAccountType(item.PayeeAccountType) != "-1")
                            {
                                if (checkMmid)
                                {
                                    if (checkIfscNbank)
                                    {
                                        // An accepted row is written with the stored account-type
                                        // code and CompleteString, and rowCount is raised.
                                        if (checkduplicatePayeeCodename)
                                        {
                                            item.PayeeAccountType = CommanCls.IsAccountType(item.PayeeAccountType);
                                            query.Append("<Rows> <PayeeName>" + item.PayeeName + "</PayeeName><PayeeAccountNumber>" + CompleteString + "</PayeeAccountNumber><PayeeAccountType>" + item.PayeeAccountType + "</PayeeAccountType><MobileOrIFSC>" + item.MobileOrIFSC + "</MobileOrIFSC></Rows>");
                                            rowCount++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                query.Append("</UploadPayee>");
                // UploadPayeeFromService passes in a fresh builder, so any text here is made up of
                // this method's own row messages.
                string errorResult = returnResult.ToString();
                if (errorResult != string.Empty && ImportId>0)
                {
                    int total_count = uploadPayee.Count();
                    // ErrorFile is read from appSettings. A missing key makes ToString throw, and
                    // the catch below logs that.
                    string serverPath = ConfigurationManager.AppSettings["ErrorFile"].ToString();
                    if (!Directory.Exists (serverPath))
                    {
                        Directory.CreateDirectory (serverPath);
                    }
                    // Paths are joined by simple concatenation. With ErrorFile set to D:\Errors\,
                    // fileName payees_x_5.xlsx and ImportId 5, the result is
                    // D:\Errors\payees_x_5.xlsx_5.txt.
                    string ErrorfileName = fileName + "_" + ImportId + ".txt";
                    string filePath = serverPath + ErrorfileName;
                    // File.CreateText overwrites any existing file of the same name. Start and end
                    // marker lines with the current time frame the message block.
                    StreamWriter writer = System.IO.File.CreateText(filePath);
                    writer.WriteLine("-------------------START-------------" + System.DateTime.Now.ToString());
                    writer.WriteLine(errorResult);
                    writer.WriteLine("-------------------END-------------" + System.DateTime.Now.ToString());
                    writer.Close();
                    // The import record receives the error file path and the total number of
                    // submitted rows.
                    ImportOracBAL import = new ImportOracBAL();
                    import.UpdateImportData(fileName, UserId, filePath, total_count, ImportId, ClsOracleDataBase.getConnection());
                }
            }
            catch (Exception exe)
            {
                // Unlike the first overload, the exception is only logged, so the upload action
                // carries on with a partial XML string.
                CommanCls.logerrors("PayeeMasterApiController", "GetXmlPath", exe);
            }
            CommanCls.informationLog("PayeeMasterApiController", "GetXmlPath", "Function End", "Step 4 End");
            CommanCls.informationLog("PayeeMasterApiController", "GetXmlPath", "Function End", "Step 4");
            return query.ToString();
        }

            /***********************************************************************************
             Procedure Name : PostFile
             Purpose        : PostFile
        ************************************************************************************/
            [HttpPost]
            [Route("PostFile")]
            public string PostFile()
            {
                // Saves every uploaded file under ~/ImportFiles with a unique name and returns the
                // name of the last file saved. The result is null when the request had no files or
                // every file was skipped. It is the text "Something went wrong" when an exception
                // occurs, because the catch returns instead of rethrowing.
                try
                {
                    CommanCls.informationLog("PayeeMasterApiController", "PostFile", "Starts execution of the PostFile function ", "Step 1");
                    string server_path = HttpContext.Current.Server.MapPath("~/ImportFiles/");

                    // File.Exists is false for a folder, so CreateDirectory runs on every call.
                    // CreateDirectory does nothing when the folder already exists.
                    if (!File.Exists(server_path))
                    {
                        var path = server_path;
                        Directory.CreateDirectory(path);
                    }
                    string fileName = null;
                    //Checking at least one file received.
                    var httpRequest = HttpContext.Current.Request;
                    if (httpRequest.Files.Count > 0)
                    {
                        List<string> Paths = new List<string>();
                        foreach (string file in httpRequest.Files)
                        {
                            var postedFile = httpRequest.Files[file];

                            // Get original filename
                            var originalFileName = Path.GetFileNameWithoutExtension(postedFile.FileName);
                            var fileExtension = Path.GetExtension(postedFile.FileName);
                            // Files whose extension CommanCls.IsServerExecutable flags are skipped
                            // without any note in the response.
                            if (CommanCls.IsServerExecutable(fileExtension))
                            {
                                continue;
                            }

                            // Add GUID and date to new filename
                            var newFileName = $"{originalFileName}_{Guid.NewGuid().ToString()}_{DateTime.Now.ToString("dd-MM-yyyy")}{fileExtension}";

                            // The saved name has the form originalName_GUID_dd-MM-yyyy.ext, for
                            // example payees_<guid>_<dd-MM-yyyy>.xlsx. The GUID keeps files
                            // uploaded on the same day under the same name apart.
                            var filePath = HttpContext.Current.Server.MapPath("~/ImportFiles/" + newFileName);

                            postedFile.SaveAs(filePath);

                            Paths.Add(filePath);
                            // fileName is overwritten for each file, so when several files are
                            // posted all of them are saved but only the last name is returned.
                            fileName = newFileName;

                            // Log information about the uploaded file
                            string logFileName = newFileName;
                            int fileSize = postedFile.ContentLength;
                            string fileType = postedFile.ContentType;
                            string uploadedTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                            string ipAddress = HttpContext.Current?.Request?.UserHostAddress;
                            // When X-Forwarded-For is present, the logged address is the first
                            // entry in that header, taken as sent. Otherwise it is the direct
                            // client address.
                            string forwardedFor = HttpContext.Current?.Request?.Headers["X-Forwarded-For"];
                            if (!string.IsNullOrEmpty(forwardedFor))
                            {
                                ipAddress = forwardedFor.Split(',').FirstOrDefault();
                            }

                            // The uploader is recorded as "Anonymous" unless the current principal
                            // is authenticated.
                            string uploadedBy = HttpContext.Current?.User?.Identity?.IsAuthenticated == true
                                ? HttpContext.Current.User.Identity.Name
                                : "Anonymous";

                            string logMessage = $"File Uploaded | Name: {logFileName} | Original Name: {originalFileName} | Size: {fileSize} bytes | Type: {fileType} | Uploaded At: {uploadedTime} | IP Address: {ipAddress} | Uploaded By: {uploadedBy}";

                            CommanCls.informationLog("PayeeMasterApiController", "PostFile", logMessage, "1102");
                        }
                    }

                    CommanCls.informationLog("PayeeMasterApiController", "PostFile", "Function End", "Step 2 End");
                    return fileName;
                }
                catch (Exception exe)
                {
                    CommanCls.logerrors("PayeeMasterApiController", "PostFile", exe);
                    return "Something went wrong";
                }
            }


        /***********************************************************************************
           Procedure Name : GetAndInsertImportFileData
           Purpose        : Get and inserts data into the payee masters
        ************************************************************************************/
        [Route("GetAndInsertImportFileData")]
        [HttpGet]
        public IHttpActionResult GetAndInsertImportFileData(string userId, string fileName)
        {
            try
            {
                // Records the file under the PayeeMaster module and then returns the import data
                // for this user and module. The lookup takes no import id.
                CommanCls.informationLog("PayeeMasterApiController", "GetAndInsertImportFileData", "Reads data from the imported file and inserts it into the payee master", "Step 1");
                ImportOracBAL import = new ImportOracBAL();
                int impoImportIdData = import.InsertImportData(fileName, userId, "PayeeMaster" );
                DataTable dt = import.GetImportFileData(userId, "PayeeMaster");
                CommanCls.informationLog("PayeeMasterApiController", "GetAndInsertImportFileData", "Function End", "Step 2 End");
                return Ok(dt);
            }
            catch (Exception exe)
            {
                CommanCls.logerrors("PayeeMasterApiController", "GetAndInsertImportFileData", exe);
                throw exe;
            }
        }
        /***********************************************************************************
            Procedure Name : BulkUploadTtum
            Purpose        : Create and send Bulk TTUM file
        ************************************************************************************/
        [HttpPost]
        [Route("BulkUploadTtum")]
        public IHttpActionResult BulkUploadTtum(List<BulkUploadTtum> lstbulkUploadTtum)
        {
            // createTtum writes the records to a file and returns its path. The file is then sent
            // over SFTP using the host, user name, password and remote folder from appSettings.
            // There is no entry log, and a failure in either step is logged and rethrown.
            string path = null;
            try
            {
                path = CommanCls.createTtum(lstbulkUploadTtum, "ttum");
                CommanCls.sftp
                    (ConfigurationManager.AppSettings["BulkTtumFtpServerHost"],
                    ConfigurationManager.AppSettings["BulkTtumFtpServerUname"],
                    ConfigurationManager.AppSettings["BulkTtumFtpServerPass"],
                    path, ConfigurationManager.AppSettings["BulkTtumFtpPath"]);
                return Ok("");
            }
            catch (Exception exe)
            {
                CommanCls.logerrors("PayeeMasterApiController", "BulkUploadTtum", exe);
                throw exe;
            }
        }

        [HttpGet]
        [Route("CheckPayeeDuplicateIfscAndAccountNumber")]
        public IHttpActionResult CheckPayeeDuplicateIfscAndAccountNumber(string payeeId, string AccountNumber, string IFSCCode, string UserId)
        {
            // The business layer's string result is returned unchanged.
            try
            {
                CommanCls.informationLog("PayeeMasterApiController", "CheckPayeeDuplicateIfscAndAccountNumber", "Check Payee Duplicate IFSC and AccountNumber", "Step 1");
                _PayeeOrclBalObj = new PayeeMasterOrclBAL();
                string count = _PayeeOrclBalObj.CheckPayeeDuplicateIfscAndAccountNumber(payeeId, AccountNumber, IFSCCode, UserId);
                CommanCls.informationLog("PayeeMasterApiController", "CheckPayeeDuplicateIfscAndAccountNumber", "Function end", "Step 5 End");
                return Ok(count);
            }
            catch (Exception exe)
            {
                CommanCls.logerrors("HolidayMasterApiController", "AddEditHoliday", exe);
                throw exe;
            }
        }
        #endregion PayeeMaster

        /// <summary>
        /// Returns a bare Boolean instead of IHttpActionResult, so Web API writes true or false
        /// directly as the body.
        /// </summary>
        [HttpGet]
        [Route("ValidateIfscCode")]
        public Boolean ValidateIfscCode(string IFSCCode)
        {
            try
            {
                CommanCls.informationLog("PayeeMasterApiController", "ValidateIfscCode", "Validate Ifsc Code", "Step 1");
                Boolean flag = false;
                ValidateIfscResponse validateIfscResponse = new ValidateIfscResponse();
                // A missing isDevMode setting defaults to "true", which makes every code pass
                // without calling the branch service. Only an explicit false reaches
                // validateBranch. A value that is neither true nor false makes Convert.ToBoolean
                // throw, and the catch turns that into false.
                bool isDevMode = Convert.ToBoolean(ConfigurationManager.AppSettings["isDevMode"] ?? "true");
                if (isDevMode)
                {
                    flag = true;
                }
                else
                {
                    CommanCls.informationLog("PayeeMasterApiController", "ValidateIfscCode", " Check validate Branch", "Step 2");
                    IFSCValidationAPI result = CommanCls.validateBranch(IFSCCode);
                    // validateBranch signals an unknown branch code by returning null. Any
                    // non-null result counts as valid, whatever its contents.
                    if (result == null)
                    {
                        flag = false;

                    }
                    else
                    {
                        flag = true;
                    }
                }
                CommanCls.informationLog("PayeeMasterApiController", "ValidateIfscCode", " Function End", "Step 2");
                return flag;
            }
            catch (Exception exe)
            {
                CommanCls.logerrors("PayeeMasterApiController", "ValidateIfscCode", exe);
                // Every exception, including one from the branch service, is logged and reported
                // to the caller as false.
                return false;
            }
        }

        /// <summary>
        /// Opens the named template in the configured folder, reads it with ExcelDataReader and
        /// returns the column names of the first sheet. Because UseHeaderRow is set, those names
        /// come from the sheet's first row. tfn is a simple-type parameter, so Web API binds it
        /// from the query string even on POST.
        /// </summary>
        [Route("GetTemplateFileColumns")]
        [HttpPost]
        public IHttpActionResult GetTemplateFileColumns(string tfn)
        {
            try
            {
                CommanCls.informationLog("PayeeMasterApiController", "GetTemplateFileColumns", "Get Template File Columns", "Step 1");
                List<string> customerFile = new List<string>();
                // ResolveTemplateFilePath rejects a name that would resolve outside the template
                // folder before any file is opened.
                string templateFilePath = ResolveTemplateFilePath(ConfigurationManager.AppSettings["uploadTemplateFilePath"].ToString(), tfn);
                using (var stream = File.Open(templateFilePath, FileMode.Open, FileAccess.Read))
                {

                    // Auto-detect format, supports:
                    //  - Binary Excel files (2.0-2003 format; *.xls)
                    //  - OpenXml Excel files (2007 format; *.xlsx, *.xlsb)
                    var reader = ExcelReaderFactory.CreateReader(stream);

                    // CreateReader detects the workbook format itself. AsDataSet loads every
                    // sheet, but only Tables[0] is used.
                    var result = reader.AsDataSet(new ExcelDataSetConfiguration()
                    {
                        ConfigureDataTable = (_) => new ExcelDataTableConfiguration()
                        {
                            UseHeaderRow = true
                        }
                    });

                    foreach (DataColumn dc in result.Tables[0].Columns)
                    {
                        customerFile.Add(dc.ColumnName);
                    }
                }

                CommanCls.informationLog("PayeeMasterApiController", "GetTemplateFileColumns", "Function end", "Step 2 End");
                return Ok(customerFile);
            }
            catch (Exception exe)
            {
                CommanCls.logerrors("PaymentsApiController", "GetAcccountList", exe);
                throw;
            }
        }

        /// <summary>
        /// Both paths go through GetFullPath, so ".." segments are resolved before the prefix test.
        /// For example, folder C:\T\ with name ..\x.xlsx gives C:\x.xlsx, which does not start with
        /// C:\T\ and throws ArgumentException. An empty folder falls back to the current directory
        /// as the base.
        /// </summary>
        private static string ResolveTemplateFilePath(string templateFolder, string templateFileName)
        {
            string baseFullPath = Path.GetFullPath(string.IsNullOrEmpty(templateFolder) ? "." + Path.DirectorySeparatorChar : templateFolder);
            // The folder and the name are joined by plain concatenation, so the folder value's own
            // trailing separator decides where the name lands.
            string fullPath = Path.GetFullPath(templateFolder + templateFileName);
            if (!fullPath.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Invalid template file name.", nameof(templateFileName));
            }
            return fullPath;
        }

        [Route("GetFileAdminExpensePayeeData")]
        [HttpPost]
        public IHttpActionResult GetFileAdminExpensePayeeData(string userId, string importid, int pageNo)
        {
            // Returns one page of five rows from an import, with the stored encrypted payee fields
            // decrypted for display. It also returns the total row count, which GetFilePayeeData
            // fills through its ref argument.
            try
            {
                CommanCls.informationLog("PayeeMasterApiController", "GetFileAdminExpensePayeeData", " GetFileAdminExpensePayeeData", "Step 1");
                clsEncr cleObj = new clsEncr();
                int pageSize = 5;
                ImportOracBAL import = new ImportOracBAL();
                string Userid = cleObj.DecryptStringAES(userId);
                int count = 0;
                DataTable dt = import.GetFilePayeeData(userId, importid, pageNo, pageSize, ref count);
                foreach (DataRow row in dt.Rows)
                {
                    // Each encrypted column is decrypted only when it holds a non-empty value, and
                    // DBNull or empty becomes "". The table must contain all five columns, or the
                    // column indexer throws.
                    row["PAYEENAME"] = row["PAYEENAME"] != DBNull.Value && row["PAYEENAME"].ToString() != "" ? cleObj.Decrypt(row["PAYEENAME"].ToString()) : "";
                    row["BANKACCOUNTNUMBER"] = row["BANKACCOUNTNUMBER"] != DBNull.Value && row["BANKACCOUNTNUMBER"].ToString() != "" ? cleObj.Decrypt(row["BANKACCOUNTNUMBER"].ToString()) : "";
                    row["MobileNumber"] = row["MobileNumber"] == DBNull.Value || row["MobileNumber"].ToString() == "" ? "" : cleObj.Decrypt(row["MobileNumber"].ToString());
                    row["EmailId"] = row["EmailId"] == DBNull.Value || row["EmailId"].ToString() == "" ? "" : cleObj.Decrypt(row["EmailId"].ToString());
                    row["Address"] = row["Address"] == DBNull.Value || row["Address"].ToString() == "" ? "" : cleObj.Decrypt(row["Address"].ToString());
                }
                CommanCls.informationLog("PayeeMasterApiController", "GetFileAdminExpensePayeeData", "Function End", "Step 2 End");
                // The grid and the total count are returned together, so the client can page
                // through the rows five at a time.
                return Ok(new { paymentgrid = dt, count = count });
            }
            catch (Exception exe)
            {
                CommanCls.logerrors("PaymentsApiController", "GetTemplateFilePaymentData", exe);
                throw exe;
            }
        }

        /// <summary>
        /// Has no try/catch and no error log: an exception from ApprovalPayeeFileData goes straight
        /// to Web API.
        /// </summary>
        [Route("ApprovalFileData")]
        [HttpPost]
        public IHttpActionResult ApprovalFileData(string userId, string importid, string approval)
        {
            CommanCls.informationLog("PayeeMasterApiController", "ApprovalFileData", "ApprovalFileData", "Step 1");
            ImportOracBAL import = new ImportOracBAL();
            DataTable dt = import.ApprovalPayeeFileData(userId, importid, approval);
            CommanCls.informationLog("PayeeMasterApiController", "ApprovalFileData", "ApprovalFileData", "Step 2 End");
            return Ok(dt);
        }
        [Route("GetAndInsertImportFilePayeeData")]
        [HttpGet]
        public IHttpActionResult GetAndInsertImportFilePayeeData(string userId, string fileName, int pageNo, string payeeType)
        {
            // Processes a payee sheet already placed in the processing folder. It registers an
            // import, reads the sheet and checks account numbers, then either records the errors
            // or bulk-loads the rows into the PAYEE validation table and runs the upload
            // procedure. It returns the first page of import history. isExetuteSP is true only
            // when the procedure returned no error rows, and ImoprtId echoes the import id.
            try
            {
                CommanCls.informationLog("PayeeMasterApiController", "GetAndInsertImportFilePayeeData", "GetAndInsertImportFilePayeeData", "Step 1");

                clsEncr cleObj = new clsEncr();
                int pageSize = 5;
                // The module name takes part in the bulk-insert table name tblValidatePAYEE and is
                // also passed to the procedure and the grid query.
                string moduleName = "PAYEE";
                ImportOracBAL import = new ImportOracBAL();
                bool isProcessInserted = false;
                string userIdDecrypted = cleObj.DecryptStringAES(userId);
                string folderAddress = ConfigurationManager.AppSettings["ProcessingSourceFolder"].ToString();
                // Path.GetFileName drops any folder part of the decrypted name, so only a file
                // directly inside ProcessingSourceFolder is read.
                string filePath = Path.GetFileName(cleObj.DecryptStringAES(fileName));
                DataTable dtImportdata = new DataTable();
                List<string> invalidAccountNumbers = new List<string>();

                // The import row is created from the still-encrypted fileName and userId before
                // the sheet is read.
                int importId = import.InsertImportDataPayee(fileName, userId, moduleName, payeeType);

                // An empty name skips reading, so dtImportdata stays an empty table and
                // invalidAccountNumbers stays empty. The flow then continues as if validation had
                // passed.
                if(!string.IsNullOrWhiteSpace(filePath))
                {
                    dtImportdata = CommanCls.ReadExcelFileData(folderAddress + "\\" + filePath);

                    //It validates account numbers against the database and returns a list of invalid account numbers.
                    invalidAccountNumbers = CommanCls.ValidateAccountNumber(dtImportdata, "PayeeMasterApi");
                }

                string errFile = ConfigurationManager.AppSettings["ErrorFile"].ToString();
                string archivedFolderPath = ConfigurationManager.AppSettings["ArchivedFolder"].ToString();
                string errorFolderPath = ConfigurationManager.AppSettings["ErrorFolder"].ToString();
                // Built by concatenation: ErrorFile set to D:\Err\, file payees.xlsx and import 12
                // give D:\Err\payees.xlsx_12.txt. The same path is used on both branches.
                string errorfilename = errFile + filePath + "_" + importId + ".txt";

                if (invalidAccountNumbers.Count == 0)
                {
                    //validation part
                    if (importId != 0)
                    {
                        // Loading happens only when InsertImportDataPayee returned a non-zero id.
                        // Otherwise only the grid is returned.
                        ImportOracBAL import1 = new ImportOracBAL();
                        fileName = Path.GetFileName(cleObj.DecryptStringAES(fileName));
                        try
                        {
                            //Update with Bank Account Number
                            foreach (DataRow row in dtImportdata.Rows)
                            {
                                // The column is added on the first pass only. Contains is false
                                // just once, so later rows reuse it.
                                if (!dtImportdata.Columns.Contains("DECRYPTACCOUNTNUMBER"))
                                {
                                    dtImportdata.Columns.Add("DECRYPTACCOUNTNUMBER", typeof(string));
                                }
                                // The column named DECRYPTACCOUNTNUMBER receives the encrypted,
                                // trimmed value of "Bank Account Number". A sheet without that
                                // column makes the indexer throw, and the catch then moves the
                                // file to the error folder.
                                string decrypt = cleObj.Encrypt(row["Bank Account Number"].ToString().Trim());
                                row["DECRYPTACCOUNTNUMBER"] = decrypt;
                            }
                            // One connection serves both the bulk insert and the upload procedure,
                            // and the using block disposes it afterwards.
                            using (OracleConnection con = ClsOracleDataBase.getConnection())
                            {
                                con.Open();
                                // Inserts the rows with array binding into tblValidatePAYEE,
                                // tagged with the import id. An isError of 0 means the insert
                                // succeeded.
                                var result = ClsOracleDataBase.bulkInsertForUploadUsingArrBinding(dtImportdata, "tblValidate" + moduleName, importId.ToString(), con);
                                if (result.isError == 0)
                                {
                                    // CallUploadSp returns one row per failed record, with srno
                                    // and errormessage columns. Zero rows means the whole import
                                    // was accepted.
                                    DataTable dt = import1.CallUploadSp(moduleName, userIdDecrypted, importId.ToString(), errorfilename, con);


                                    if (dt.Rows.Count == 0)
                                    {
                                        isProcessInserted = true;
                                    }
                                    // The source file is archived once the procedure has run,
                                    // whether or not it reported errors. Only a failed bulk insert
                                    // or an exception sends it to the error folder.
                                    File.Move(Path.Combine(folderAddress, fileName), Path.Combine(archivedFolderPath, fileName));
                                    if (dt != null)
                                    {
                                        if (dt.Rows.Count != 0)
                                        {
                                            StringBuilder error = new StringBuilder();
                                            foreach (DataRow row in dt.Rows)
                                            {
                                                // Each error line has the form srno:errormessage,
                                                // for example 3:<errormessage>, followed by a
                                                // newline.
                                                error.Append(row["srno"].ToString() + ":" + row["errormessage"].ToString() + Environment.NewLine);
                                            }
                                            File.WriteAllText(errorfilename, error.ToString());
                                        }
                                        else
                                        {
                                            // Encryption of the stored payee fields runs only for
                                            // an import with no error rows.
                                            ProcessValidPayeeMasterUploadedDetails(cleObj, importId);
                                        }
                                    }
                                }
                                else
                                {
                                    File.Move(Path.Combine(folderAddress, fileName), Path.Combine(errorFolderPath, fileName));
                                }
                            }
                        }
                        catch (Exception Exe)
                        {
                            // The exception is not logged. The only trace is the file being moved
                            // to the error folder.
                            File.Move(Path.Combine(folderAddress, fileName), Path.Combine(errorFolderPath, fileName));
                        }
                    }
                    // The grid comes from the user's PAYEE imports, with user names decrypted, and
                    // the page size is five.
                    var tuple = GetPayeeUploadGridData(import, userId, moduleName, pageNo, pageSize, cleObj);
                    return Ok(new { paymentGridData = tuple.Item1, count = tuple.Item2, isExetuteSP = isProcessInserted, ImoprtId = importId });

                }
                else
                {
                    // The error file write and the import row update run in parallel. Both must
                    // finish before the grid is read and the response is built.
                    Task UploadDataErrorInfo = Task.Run(() => WriteErrorInfoToFile(invalidAccountNumbers, errorfilename));
                    Task UploadError = Task.Run(() => UpdateErrorPayeeInfo(import, dtImportdata, invalidAccountNumbers.Count, errorfilename, importId));
                    Task.WaitAll(UploadError, UploadDataErrorInfo);

                    var tuple = GetPayeeUploadGridData(import, userId, moduleName, pageNo, pageSize, cleObj);
                    return Ok(new { paymentGridData = tuple.Item1, count = tuple.Item2, isExetuteSP = isProcessInserted, ImoprtId = importId });
                }
            }
            catch (Exception exe)
            {
                CommanCls.logerrors("PayeeMasterApiController", "GetAndInsertImportFileData", exe);
                throw;
            }
        }

        //Encrypts the validated Payee Master upload data in the PAYEEMASTER and PAYEEMASTEREDITED tables
        private static void ProcessValidPayeeMasterUploadedDetails(clsEncr encryptDecrypt,int imoprtId)
        {
            // Reads the rows that the upload procedure stored in PAYEEMASTER for this import. They
            // are encrypted below, so they must still hold unencrypted values when this runs.
            string tblPAYEEuploadRead = $"Select PayeeName,ACCOUNTNUMBER,MobileNumber,EmailId,Address from pAYEEmASTER Where IMPORTID = {imoprtId}";
            DataTable dtValidPayeeDetails = ClsOracleDataBase.GetDataTable(tblPAYEEuploadRead);
            foreach (DataRow row in dtValidPayeeDetails.Rows)
            {
                //Encrypted Variables
                string encryptedPayeeMobile = row["MobileNumber"].ToString() == "" ? "" : encryptDecrypt.Encrypt(row["MobileNumber"].ToString());
                string encryptedPayeeEmail = row["EmailId"].ToString() == "" ? "" : encryptDecrypt.Encrypt(row["EmailId"].ToString());
                string encryptedPayeeAddress = row["Address"].ToString() == "" ? "" : encryptDecrypt.Encrypt(row["Address"].ToString());
                string encryptedPayeeName = encryptDecrypt.Encrypt(row["PayeeName"].ToString());
                string encryptedAccountNumber = encryptDecrypt.Encrypt(row["ACCOUNTNUMBER"].ToString());
                string accountNumber = row["ACCOUNTNUMBER"].ToString();

                // Each update matches on the plain account number alone, not on IMPORTID, so every
                // row in that table holding this number is rewritten. PAYEEMASTEREDITED gets the
                // same values.
                string updateQuery = "Update pAYEEmASTER SET PayeeName = :PayeeName, ACCOUNTNUMBER = :EncryptedAccountNumber, MobileNumber = :MobileNumber, EmailId = :EmailId, Address = :Address Where ACCOUNTNUMBER = :AccountNumber";
                string updateQuery1 = "Update pAYEEmASTEREDITED SET PayeeName = :PayeeName, ACCOUNTNUMBER = :EncryptedAccountNumber, MobileNumber = :MobileNumber, EmailId = :EmailId, Address = :Address Where ACCOUNTNUMBER = :AccountNumber";
                ExecutePayeeUpdate(updateQuery, encryptedPayeeName, encryptedAccountNumber, encryptedPayeeMobile, encryptedPayeeEmail, encryptedPayeeAddress, accountNumber);
                ExecutePayeeUpdate(updateQuery1, encryptedPayeeName, encryptedAccountNumber, encryptedPayeeMobile, encryptedPayeeEmail, encryptedPayeeAddress, accountNumber);
                updateQuery = "";
                updateQuery1 = "";
            }
        }

        /// <summary>
        /// Opens a new connection for each statement and binds the six values by name with
        /// BindByName. Their order in Parameters therefore does not have to follow the order of the
        /// placeholders in the SQL.
        /// </summary>
        private static void ExecutePayeeUpdate(string query, string payeeName, string encryptedAccountNumber, string mobileNumber, string emailId, string address, string accountNumber)
        {
            using (OracleConnection con = ClsOracleDataBase.getConnection())
            {
                con.Open();
                using (OracleCommand updateCmd = new OracleCommand(query, con))
                {
                    updateCmd.BindByName = true;
                    updateCmd.Parameters.Add("PayeeName", OracleDbType.Varchar2).Value = payeeName;
                    updateCmd.Parameters.Add("EncryptedAccountNumber", OracleDbType.Varchar2).Value = encryptedAccountNumber;
                    updateCmd.Parameters.Add("MobileNumber", OracleDbType.Varchar2).Value = mobileNumber;
                    updateCmd.Parameters.Add("EmailId", OracleDbType.Varchar2).Value = emailId;
                    updateCmd.Parameters.Add("Address", OracleDbType.Varchar2).Value = address;
                    updateCmd.Parameters.Add("AccountNumber", OracleDbType.Varchar2).Value = accountNumber;
                    updateCmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// The success count is the sheet rows minus the invalid numbers. For example, 20 rows with
        /// 3 invalid numbers record 17 successes and 3 failures against the error file path.
        /// </summary>
        private void UpdateErrorPayeeInfo(ImportOracBAL import, DataTable dt, int failedRecords, string errorFilePath, int importId)
        {
            int totalRecords = dt.Rows.Count;
            int successRecords = totalRecords - failedRecords;
            import.UpdateErrorImportDetails(totalRecords, successRecords, failedRecords, errorFilePath, importId);
        }

        /// <summary>
        /// Lines are numbered from 1, for example "1: Invalid Account Number - &lt;number&gt;".
        /// File.WriteAllText replaces any existing file at that path.
        /// </summary>
        private void WriteErrorInfoToFile(List<string> invalidAccountNumbers, string errorfilename)
        {
            StringBuilder errorBuilder = new StringBuilder();
            for (int i = 0; i < invalidAccountNumbers.Count; i++)
            {
                errorBuilder.Append($"{i + 1}: Invalid Account Number - {invalidAccountNumbers[i]}{Environment.NewLine}");
            }
            File.WriteAllText(errorfilename, errorBuilder.ToString());
        }
        /// <summary>
        /// Fetches a page of the user's PAYEE imports and fills totalElements by ref. USERNAME is
        /// split on white space, and its first two tokens are decrypted separately and rejoined
        /// with one space. A value with fewer than two tokens throws IndexOutOfRangeException, and
        /// any further tokens are dropped.
        /// </summary>
        private (DataTable, int) GetPayeeUploadGridData(ImportOracBAL import, string userId,string moduleName,int pageNo, int pageSize, clsEncr encryptDecrypt)
        {
            int totalElements = 0;
            DataTable dt = import.GetImportFileDataPayee(userId, moduleName, pageNo, pageSize, ref totalElements, 0);

            foreach (DataRow row in dt.Rows)
            {
                string[] names = row["USERNAME"].ToString().Split();
                row["USERNAME"] = encryptDecrypt.Decrypt(names[0].ToString()) + " " + encryptDecrypt.Decrypt(names[1].ToString());
            }
            return (dt, totalElements);
        }
        /***********************************************************************************
        Procedure Name : SavePayeeReportExportDetails
        Purpose        : Save Payee Report Export Details
     ***********************************************************************************/
        [HttpGet]
        [Route("SavePayeeReportExportDetails")]
        public IHttpActionResult SavePayeeReportExportDetails(string PayeeName, string PayeeeType, string CreatedBy,string CreatedDate, string RequestType, string JobCardNumber, string Status, string RequestedDate, string RequestedBy, string TotalCount)
        {
            // Forwards the filters to the business layer with an empty string in the argument
            // position after RequestedBy. There is no entry log, and failures are logged and
            // rethrown.
            try
            {
                _PayeeOrclBalObj = new PayeeMasterOrclBAL();

                return Ok(_PayeeOrclBalObj.SavePayeeReportExportDetails(PayeeName, PayeeeType, CreatedBy, CreatedDate, RequestType, JobCardNumber, Status, RequestedBy, "", TotalCount));
            }
            catch (Exception exe)
            {
                CommanCls.logerrors("ReportsApiController", "SaveProjectReportExportDetails", exe);
                throw exe;
            }
        }
        /***********************************************************************************
     Procedure Name : GetTransactionExportPayeeReportUser
     Purpose        : Get Transaction Export Payee Report User
  ***********************************************************************************/
        [HttpGet]
        [Route("GetTransactionExportPayeeReportUser")]
        public IHttpActionResult GetTransactionExportPayeeReportUser(string UserId)
        {
            // Returns the business layer's result for this user id, without the usual step logs.
            try
            {
                _PayeeOrclBalObj = new PayeeMasterOrclBAL();
                return Ok(_PayeeOrclBalObj.GetTransactionExportPayeeReportUser(UserId));
            }
            catch (Exception exe)
            {
                CommanCls.logerrors("ReportsApiController", "GetTransactionExportProjectReportUser", exe);
                throw;
            }
        }
        /***********************************************************************************
    Procedure Name : GetDownloadPayeeReportFile
    Purpose        : Get Download Payee Report File
 ************************************************************************************/
        [HttpGet]
        [Route("GetDownloadPayeeReportFile")]
        public async Task<IHttpActionResult> GetDownloadPayeeReportFile(string UserId, string FileName)
        {
            // The business layer opens the report by FileName and returns null when it cannot, and
            // that null becomes a 404 response.
            try
            {
                _PayeeOrclBalObj = new PayeeMasterOrclBAL();
                FileStream fileStream = _PayeeOrclBalObj.GetFileStreamAsyncPayeeReport(FileName);
                if (fileStream == null)
                {
                    return NotFound();
                }
                // The whole file is buffered in memory before it is sent, so memory use grows with
                // the file size. The source stream is closed after the copy.
                MemoryStream memoryStream = new MemoryStream();
                await fileStream.CopyToAsync(memoryStream);
                fileStream.Close();

                HttpResponseMessage response = new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new ByteArrayContent(memoryStream.ToArray())
                };
                // The content is marked as an attachment under the requested FileName and typed as
                // application/octet-stream, whatever the file actually contains.
                response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                {
                    FileName = FileName
                };
                response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

                return ResponseMessage(response);
            }
            catch (Exception ex)
            {
                // Any failure, including one while opening the file, gives a 500 response with a
                // general message that wraps the original exception.
                return InternalServerError(new Exception("An error occurred while accessing the file", ex));
            }
        }
    }
}
