/*
 * Checks uploaded payment rows against the user's structure types, customers and accounts, and
 * turns the rows that pass into an XML string. Errors for each row go into a caller-supplied
 * StringBuilder and, when an import id is given, into an error file. The same partial controller
 * also exposes endpoints that check an IFSC, read the header columns of an Excel template, and
 * handle payment-approval OTPs. One endpoint generates an OTP and passes it to a stored procedure.
 * A second endpoint compares the submitted OTP with the value its procedure returns. The remaining
 * endpoints read a customer's OTP and DSC flags, check holidays and validate fund allocation,
 * delegating to Oracle procedures or BAL classes.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using ExcelDataReader;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Web.Http;
using System.Dynamic;
using System.Text;
using System.Net;
using System.Runtime.InteropServices;

namespace LMSBankApi.Controllers
{
    public partial class PaymentsApiController : ApiController
    {
        #region GetStructureList
        /// <summary>
        /// Lookup data is loaded once before the loop. Every row then runs through all checks, so
        /// one row can add several messages to returnResult. Only rows that fail no check are
        /// written as Rows elements in the returned XML. Messages are appended to the caller's
        /// builder, so text already in it counts as an error when the file is written below.
        /// </summary>
        public string GetXmlPath(List<UploadPayments> payments, string headerColumns, ref StringBuilder returnResult, string fileName, string UserId, int ImportId)
        {
            // Row numbers in messages start at 1 and advance for every row, valid or not. The
            // first input row is therefore reported as "1".
            int rCount = 1;
            StringBuilder sXml = new StringBuilder();
            SchemeMasterOrclBAL objSDetails = new SchemeMasterOrclBAL();
            List<StructorType> structorTypes = objSDetails.GetStructorType();
            OracleCommand oraCmm = new OracleCommand();
            oraCmm.Parameters.Add("p_Userid", OracleDbType.Int32).Value = UserId;
            // The ACCOUNTNUMBER column is compared with Encrypt(input) below, so it holds
            // encrypted account numbers.
            var accountList = ClsOracleDataBase.GetDataTable("GETAccountNumbersPayments", oraCmm);
            List<CustomerModel> CustomerMasterList = new List<CustomerModel>();
            CustomerMasterOrclBAL objBal = new CustomerMasterOrclBAL();
            clsEncr security = new clsEncr();
            // CustPkId values in this list come back encrypted and are decrypted with
            // DecryptStringAES when CustomerId is set.
            CustomerMasterList = objBal.GetCustomerNameForACLINK(security.EncryptStringAES(UserId.ToString()), security.EncryptStringAES("0"), null);
            try
            {
                sXml.Append("<UploadPayments>");
                foreach (var item in payments)
                {
                    // Encoding runs before validation, so structure and customer names are
                    // compared in their encoded form; a name containing "&" matches only a stored
                    // name that also reads "&amp;". The encoded values are also what go into the
                    // XML, so markup characters in the input appear as entities. These assignments
                    // change the objects in the caller's list.
                    item.StructureTypeName = WebUtility.HtmlEncode(item.StructureTypeName);
                    item.CustomerName = WebUtility.HtmlEncode(item.CustomerName);
                    item.DebitAccountNumber = WebUtility.HtmlEncode(item.DebitAccountNumber);
                    item.CreditAccountNumber = WebUtility.HtmlEncode(item.CreditAccountNumber);
                    item.Amount = WebUtility.HtmlEncode(item.Amount);
                    item.Comments = WebUtility.HtmlEncode(item.Comments);
                    item.CreditAccountIFSC = WebUtility.HtmlEncode(item.CreditAccountIFSC);
                    item.CreditAccountHolderName = WebUtility.HtmlEncode(item.CreditAccountHolderName);
                    item.CreditAccountHolderCode = WebUtility.HtmlEncode(item.CreditAccountHolderCode);
                    item.CreditAccountHolderAddress = WebUtility.HtmlEncode(item.CreditAccountHolderAddress);
                    item.CreditAccountHolderEmailId = WebUtility.HtmlEncode(item.CreditAccountHolderEmailId);

                    DataRow[] debitAccountDetail=null;
                    DataRow[] creditAccountDetail=null;
                    // Despite its name, this flag becomes true when any check fails, and only rows
                    // still false are added to the XML.
                    bool isValid = false;
                    if (string.IsNullOrEmpty(item.StructureTypeName))
                    {
                        returnResult.Append(rCount.ToString() + " Structure Type is required. \r\n");
                        isValid = true;
                    }
                    else if (!structorTypes.Select(i => i.StructorName).ToList().Contains(item.StructureTypeName))
                    {
                        returnResult.Append(rCount.ToString() + " Structure Type is Invalid. \r\n");
                        isValid = true;
                    }
                    if (string.IsNullOrEmpty(item.CustomerName))
                    {
                        returnResult.Append(rCount.ToString() + " Customer Name is required. \r\n");
                        isValid = true;
                    }
                    else
                    if (CustomerMasterList.Where(i => i.CustomerName == item.CustomerName).Count() == 0)
                    {
                        returnResult.Append(rCount.ToString() + " Customer is Invalid. \r\n");
                        isValid = true;
                    }
                    if (string.IsNullOrEmpty(item.DebitAccountNumber))
                    {
                        returnResult.Append(rCount.ToString() + " Debit Account Number is required. \r\n");
                        isValid = true;
                    }
                    if (string.IsNullOrEmpty(item.CreditAccountNumber))
                    {
                        returnResult.Append(rCount.ToString() + " Credit Account Number is required. \r\n");
                        isValid = true;
                    }
                    if (string.IsNullOrEmpty(item.Amount))
                    {
                        returnResult.Append(rCount.ToString() + " Amount is required. \r\n");
                        isValid = true;
                    }
                    // Account lookups run only when both numbers are present. If either is
                    // missing, the details stay null, but the "required" message has already set
                    // the flag, so they are never read.
                    if (!string.IsNullOrEmpty(item.DebitAccountNumber) && !string.IsNullOrEmpty(item.CreditAccountNumber))
                    {
                        debitAccountDetail = accountList.Select("ACCOUNTNUMBER = '" + security.Encrypt(item.DebitAccountNumber) + "'");
                        creditAccountDetail = accountList.Select("ACCOUNTNUMBER = '" + security.Encrypt(item.CreditAccountNumber) + "'");
                        if (debitAccountDetail.Length == 0)
                        {
                            returnResult.Append(rCount.ToString() + " Invalid Debit Account Number. \r\n");
                            isValid = true;
                        }
                        // A credit account that is not in the user's list is accepted as ad hoc
                        // for any structure except IMPS. In that case all five beneficiary fields
                        // must be non-empty. This test compares with "", so a null field does not
                        // produce the message. IMPS rows skip the credit-account lookup result
                        // entirely.
                        if (creditAccountDetail.Length == 0 && item.StructureTypeName != "IMPS")
                        {
                            if (item.CreditAccountIFSC == "" || item.CreditAccountHolderName == "" || item.CreditAccountHolderCode == "" || item.CreditAccountHolderAddress == "" || item.CreditAccountHolderEmailId == "")
                            {
                                returnResult.Append(rCount.ToString() + " Credit Account IFSC and Holder Name is mandatory in case of add hoq credit accounts.. \r\n");
                                isValid = true;
                            }
                        }
                    }
                    if (!isValid)
                    {
                        // The earlier name check guarantees a match here, so FirstOrDefault
                        // returns a real structure id.
                        item.StructureId = structorTypes.Where(i => i.StructorName == item.StructureTypeName).Select(i => i.StructorId).FirstOrDefault().ToString();
                        // This is safe to index: a zero-length debit lookup sets the flag, so a
                        // row reaching here has at least one matching account.
                        item.DebitAccountId = debitAccountDetail[0]["accountid"].ToString();
                        if (item.StructureTypeName != "IMPS")
                        {
                            //Commom for NEFT and RTGS
                            if (item.CreditAccountIFSC == "" || item.CreditAccountHolderName == "")
                            {
                                item.CreditAccountId = creditAccountDetail[0]["accountid"].ToString();
                            }
                        }
                        // When several customers share a name, the first one's encrypted key is
                        // used. For example, two entries named "ABC Ltd" resolve to whichever the
                        // list returns first.
                        item.CustomerId = Convert.ToInt32(security.DecryptStringAES(CustomerMasterList.Where(i => i.CustomerName == item.CustomerName).Select(i => i.CustPkId).FirstOrDefault()));
                        // Values are concatenated without further escaping. They rely on the HTML
                        // encoding done at the top of the loop, and the element names and order
                        // are fixed.
                        sXml.Append("<Rows>" + " <DebitAccountId>" + item.DebitAccountId + "</DebitAccountId><CreditAccountId>" + item.CreditAccountId + "</CreditAccountId>" + "<CreditAccountNumber>" + item.CreditAccountNumber + "</CreditAccountNumber>" + "<Amount>" + item.Amount + "</Amount>" + "<StructureId>" + item.StructureId + "</StructureId>" + "<Comments>" + item.Comments + "</Comments><CustomerId>" + item.CustomerId.ToString() + "</CustomerId>"
                            + "<CreditAccountIFSC>" + item.CreditAccountIFSC + "</CreditAccountIFSC>" + "<CreditAccountHolderName>" + item.CreditAccountHolderName + "</CreditAccountHolderName>" + "<CreditAccountHolderCode>" + item.CreditAccountHolderCode + "</CreditAccountHolderCode>" + "<CreditAccountHolderAddress>" + item.CreditAccountHolderAddress + "</CreditAccountHolderAddress>" + "<CreditAccountHolderEmailId>" + item.CreditAccountHolderEmailId + "</CreditAccountHolderEmailId>" + "</Rows>");
                        // rowCount counts only rows that reached the XML, while rCount counts
                        // every input row.
                        rowCount++;
                    }
                    rCount++;
                }
                sXml.Append("</UploadPayments>");

                var errorMessage = returnResult.ToString();
                // An error file is written only when there is error text and ImportId is positive.
                // Otherwise the caller sees the errors only through returnResult.
                if (errorMessage != string.Empty && ImportId > 0)
                {
                    int TotalRows = payments.Count();
                    var errorFilePath = ConfigurationManager.AppSettings["ErrorFile"].ToString();
                    if (!Directory.Exists(errorFilePath))
                    {
                        Directory.CreateDirectory(errorFilePath);
                    }
                    // The file name is built as fileName_ImportId.txt. For example, "pay.xlsx"
                    // with import 42 gives "pay.xlsx_42.txt".
                    var fileNameError = fileName + "_" + ImportId.ToString() + ".txt";
                    // The folder setting is joined by plain concatenation, so it must end with a
                    // path separator, as in "C:\Err\" + "pay.xlsx_42.txt".
                    var filePath = @errorFilePath + fileNameError;
                    // File.CreateText overwrites any existing file at this path, so re-running the
                    // same import id replaces the earlier log.
                    StreamWriter sw = File.CreateText(filePath);
                    sw.WriteLine("-------------------START-------------" + DateTime.Now.ToString());
                    sw.WriteLine(errorMessage);
                    sw.WriteLine("-------------------END-------------" + DateTime.Now.ToString());
                    sw.Close();

                    ImportOracBAL _objBal = new ImportOracBAL();
                    // The total passed here counts all uploaded rows, valid and invalid, along
                    // with the path of the error file just written.
                    _objBal.UpdateImportData(fileName, UserId, filePath, TotalRows, ImportId, ClsOracleDataBase.getConnection(), null);
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsMasterApiController", "GetXmlPath", ex);
                // A bare throw after logging keeps the original stack trace for the caller.
                throw;
            }
            return sXml.ToString();
        }

        /// <summary>
        /// Returns the first column of the first row the ValidateIFSC procedure yields, converted
        /// to an int. An empty result throws when Rows[0] is read.
        /// </summary>
        [Route("valiDateIFSC")]
        [HttpPost]
        public IHttpActionResult valiDateIFSC(string IFSC)
        {
            try
            {
                DataTable result;
                OracleCommand oraCmm = new OracleCommand();
                oraCmm.Parameters.Add("v_IFSC", OracleDbType.Varchar2).Value = IFSC;
                result = ClsOracleDataBase.GetDataTable("ValidateIFSC", oraCmm);
                return Ok(Convert.ToInt32(result.Rows[0][0]));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "GetAcccountList", ex);
                throw;
            }
        }

        [Route("GetTemplateFileColumns")]
        [HttpPost]
        public IHttpActionResult GetTemplateFileColumns(string tfn)
        {
            try
            {
                List<string> fileColumns = new List<string>();
                string templateFolder = ConfigurationManager.AppSettings["uploadTemplateFilePath"].ToString();
                // The name is appended without a separator, so the folder setting must end with
                // one.
                string tfp = templateFolder + tfn;
                // This rejects names that resolve outside the template folder. For example, with
                // the folder "C:\Tpl\" and tfn "..\web.config", the full path "C:\web.config"
                // fails the prefix test and a 400 is returned.
                if (!IsInsideFolder(templateFolder, tfp))
                {
                    return BadRequest();
                }
                using (var stream = File.Open(tfp, FileMode.Open, FileAccess.Read))
                {
                    using (var reader = ExcelReaderFactory.CreateReader(stream))
                    {
                        // UseHeaderRow makes the first sheet row become the DataTable column
                        // names. Those names are the only thing read from the file.
                        var result = reader.AsDataSet(new ExcelDataSetConfiguration()
                        {
                            ConfigureDataTable = _ => new ExcelDataTableConfiguration() { UseHeaderRow = true }
                        });

                        foreach (DataColumn column in result.Tables[0].Columns)
                        {
                            fileColumns.Add(column.ColumnName);
                        }
                    }
                }
                return Ok(fileColumns);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "GetTemplateFileColumns", ex);
                throw;
            }
        }
        /// <summary>
        /// Both paths are made absolute before comparing, so ".." segments are resolved first. The
        /// match is a case-insensitive prefix test and requires the file path to be strictly
        /// longer, so the folder itself is rejected. With an empty base, the current directory plus
        /// a trailing separator is used. Otherwise the root keeps whatever trailing separator the
        /// setting has.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string filePath)
        {
            string root = string.IsNullOrEmpty(baseFolder)
                ? Directory.GetCurrentDirectory().TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar
                : Path.GetFullPath(baseFolder);
            string fullPath = Path.GetFullPath(filePath);
            return fullPath.Length > root.Length && fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        [Route("APIFT")]
        [HttpPost]
        public IHttpActionResult ApiFundTransfer()
        {
            return Ok();
        }
        #endregion

        [HttpGet]
        #region GetValidateEmailAndMobileNumber
        [Route("GetValidateEmailAndMobileNumber")]
        public IHttpActionResult GetValidateEmailAndMobileNumber(string username, string mobileNumber, String paymentid)
        {
            CommanCls.informationLog("PaymentsApiController", "GetValidateEmailAndMobileNumber", "Validate Email and Mobile number by username and mob No.", "Step 1");
            PaymentApproval pa = new PaymentApproval();
            clsEncr ed = new clsEncr();
            username = ed.DecryptStringAES(username);
            mobileNumber = ed.DecryptStringAES(mobileNumber);
            paymentid = ed.DecryptStringAES(paymentid);
            string Time = ConfigurationManager.AppSettings["Time"].ToString();
            // The length check counts characters. "9876543210" passes, while "+919876543210" falls
            // to the else branch and returns userExist false.
            if (username != null && mobileNumber.ToString().Length == 10)
            {
                CommanCls.informationLog("PaymentsApiController", "GetValidateEmailAndMobileNumber", "Check the condition if Mobile no is equal to 10 digit", "Step 2");
                DataTable tempDT = new DataTable();
                OracleCommand oracleCommand = new OracleCommand();
                oracleCommand.Parameters.Add("v_Email", OracleDbType.Varchar2).Value = username.ToString();
                oracleCommand.Parameters.Add("v_mobileNumber", OracleDbType.Varchar2).Value = mobileNumber.ToString();
                // This call always sends 0 for v_FromAuth.
                oracleCommand.Parameters.Add("v_FromAuth", OracleDbType.Int32).Value = 0;
                oracleCommand.Parameters.Add("v_fileid", OracleDbType.Varchar2).Value = paymentid;
                oracleCommand.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("PaymentsApiController", "GetValidateEmailAndMobileNumber", "SP VALIDATEEMAILANDMOBILEFORPAYMENTAPPROVAL Exe", "Step 3");
                tempDT = ClsOracleDataBase.GetDataTable("VALIDATEEMAILANDMOBILEFORPAYMENTAPPROVAL", oracleCommand);
                // Only the first row is read, so the procedure must return at least one row or
                // indexing throws.
                pa.userExist = Convert.ToBoolean(tempDT.Rows[0]["UserExist"]);
                pa.userId = Convert.ToInt32(tempDT.Rows[0]["UserId"]);
                pa.alreadysend = Convert.ToInt32(tempDT.Rows[0]["alreadysend"]);
                if (pa.userExist)
                {
                    try
                    {
                        CommanCls.informationLog("PaymentsApiController", "GetValidateEmailAndMobileNumber", "After validate mobile number check that user exist", "Step 4");
                        // The OTP is stored through ADDPAYMENTOTP only when the user exists. A
                        // non-existent user gets a response without any OTP being created.
                        string otp = CommanCls.GetOTPOrDefault();
                        string Msg = null;
                        OracleCommand oracleCommand2 = new OracleCommand();
                        oracleCommand2.Parameters.Add("p_userid", OracleDbType.Varchar2).Value = Convert.ToInt32(tempDT.Rows[0]["UserId"]);
                        // "91" is prefixed to the mobile number here. VerifyPaymentApprovalOtp
                        // prepends the same prefix before encrypting, so both endpoints pass the
                        // number in the same form.
                        oracleCommand2.Parameters.Add("p_mobileNumber", OracleDbType.Varchar2).Value = "91" + mobileNumber.ToString();
                        // Msg is never assigned, so p_Msg is always sent as null.
                        oracleCommand2.Parameters.Add("p_Msg", OracleDbType.Varchar2).Value = Msg;
                        oracleCommand2.Parameters.Add("p_otp", OracleDbType.Varchar2).Value = otp;
                        oracleCommand2.Parameters.Add("p_fileid", OracleDbType.Varchar2).Value = paymentid;
                        oracleCommand2.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        CommanCls.informationLog("PaymentsApiController", "GetValidateEmailAndMobileNumber", "SP ADDPAYMENTOTP Exe", "Step 5");
                        // The returned table is not read; the call is made for the stored OTP it
                        // records.
                        DataTable tempDT1 = ClsOracleDataBase.GetDataTable("ADDPAYMENTOTP", oracleCommand2);
                    }
                    catch (Exception ex)
                    {
                        CommanCls.logerrors("Payments", "GetValidateEmailAndMobileNumber", ex);
                        throw ex;
                    }
                }
            }
            else
            {
                pa.userExist = false;
            }
            CommanCls.informationLog("PaymentsApiController", "GetValidateEmailAndMobileNumber", "if user exist then return OTP", "Step 6 End");
            return Ok(pa);
        }
        #endregion

        #region VerifyPaymentApprovalOtp
        [Route("VerifyPaymentApprovalOtp")]
        [HttpGet]
        public IHttpActionResult VerifyPaymentApprovalOtp(string UserId, string mobileNumber, string otpNumber, string paymentFileId, string OTPVerify)
        {
            try
            {
                CommanCls.informationLog("PaymentsApiController", "VerifyPaymentApprovalOtp", "Verify OTP fro Approval Payment", "Step 1");
                DataSet lstdt;
                clsEncr security = new clsEncr();
                UserId = security.DecryptStringAES(UserId);
                mobileNumber = security.DecryptStringAES(mobileNumber);
                otpNumber = security.DecryptStringAES(otpNumber);
                paymentFileId = security.DecryptStringAES(paymentFileId);
                mobileNumber = "91"+mobileNumber.ToString();
                mobileNumber = security.Encrypt(mobileNumber);
                PaymentApproval pa = new PaymentApproval();
                OracleCommand oracleCommand = new OracleCommand();
                oracleCommand.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                oracleCommand.Parameters.Add("v_mobileNumber", OracleDbType.Varchar2).Value = mobileNumber;
                oracleCommand.Parameters.Add("v_paymentId", OracleDbType.Varchar2).Value = paymentFileId;
                // OTPVerify is passed through as received; unlike the other arguments, it is not
                // decrypted.
                oracleCommand.Parameters.Add("v_verifyImportOTP", OracleDbType.Varchar2).Value = OTPVerify;
                oracleCommand.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                oracleCommand.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("PaymentsApiController", "VerifyPaymentApprovalOtp", "SP VERIFYPAYMENTOTP Exe", "Step 2");
                lstdt = ClsOracleDataBase.GetDataSet("VERIFYPAYMENTOTP", oracleCommand);
                
                
                DataTable dt1 = lstdt.Tables[0];
                DataTable dt2 = lstdt.Tables[1];
                // Each row overwrites the same fields, so when several rows come back, the last
                // one decides the stored OTP and the expiry result.
                foreach (DataRow row in dt1.Rows)
                {
                    pa.otp = security.Decrypt(row["OTP"].ToString());
                    pa.userId = Convert.ToInt32(row["USERID"].ToString());
                    pa.MOBILE_NO = security.Decrypt(row["MOBILE_NO"].ToString());
                    pa.CREATION_DATE = Convert.ToDateTime(row["CREATION_DATE"].ToString());


                    if (row["OTP_CREATION_DATE"] != DBNull.Value)
                    {
                        DateTime otpCreationDate = Convert.ToDateTime(row["OTP_CREATION_DATE"]);
                        // The creation time is compared with local server time. An OTP older than
                        // two minutes is marked expired, for example one created at 10:00 and
                        // checked at 10:02:30.
                        if ((DateTime.Now - otpCreationDate) > TimeSpan.FromMinutes(2))
                        {
                            pa.ErrorMsg = "OTP Expired";
                        }
                    }
                    // The second cursor does not depend on the row, so every pass sets the same
                    // flag from its first row.
                    if (dt2.Rows.Count > 0)
                    {
                        pa.MobileAuthenticationRequired = Convert.ToBoolean(dt2.Rows[0]["MobileAuthentication"]);
                    }
                }
                // This runs after the expiry check and overwrites its message. A wrong OTP always
                // reports "Invalid OTP", and a correct but late one reports "OTP Expired". With no
                // rows, pa.otp stays null and any submitted OTP reports as invalid.
                if (pa.otp != otpNumber)
                {
                    pa.ErrorMsg = "Invalid OTP";
                }
                pa.otp = null;
                pa.MOBILE_NO = null;

                CommanCls.informationLog("PaymentsApiController", "VerifyPaymentApprovalOtp", "Return Msg that OTP is Valid or Invalid", "Step 3 End");
                return Ok(pa);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("Payments", "VerifyPaymentApprovalOtp", ex);
                throw ex;
            }
        }
        #endregion

        #region getAuthTypeOfCustomerUGLMS
        /// <summary>
        /// getAuthTypeOfCustomerUGLMS
        /// </summary>
        [Route("getAuthTypeOfCustomerUGLMS")]
        [HttpGet]
        public IHttpActionResult getAuthTypeOfCustomerUGLMS(string PaymentsTrackingId, string Type)
        {
            try
            {
                CommanCls.informationLog("PaymentsApiController", "getAuthTypeOfCustomerUGLMS", "Get Authorization Type of Customer UGLMS", "Step 1");

                clsEncr security = new clsEncr();
                PaymentsTrackingId = security.DecryptStringAES(PaymentsTrackingId);

                OracleCommand oracleCommand = new OracleCommand();
                oracleCommand.Parameters.Add("p_PaymentsTrackingId", OracleDbType.Int32).Value = Convert.ToInt32(PaymentsTrackingId);
                oracleCommand.Parameters.Add("p_Type", OracleDbType.Varchar2).Value = Type;
                oracleCommand.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("PaymentsApiController", "getAuthTypeOfCustomerUGLMS", "SP getAuthTypeOfCustomerUGLMS Exe", "Step 2");
                DataTable dt = ClsOracleDataBase.GetDataTable("getAuthTypeOfCustomerUGLMS", oracleCommand, "getAuthTypeOfCustomerUGLMS");
                dynamic expando = new ExpandoObject();
                // An empty column becomes 0, and any other value is parsed as an integer, with
                // non-zero meaning true. For example, "" and "0" give false, and "1" gives true. A
                // non-numeric value throws.
                expando.EnableOTP = Convert.ToBoolean(dt.Rows[0]["ISOTPENABLED"].ToString() == "" ? 0 : Convert.ToInt32(dt.Rows[0]["ISOTPENABLED"].ToString()));
                expando.EnableDSC = Convert.ToBoolean(dt.Rows[0]["ISDSCENABLED"].ToString() == "" ? 0 : Convert.ToInt32(dt.Rows[0]["ISDSCENABLED"].ToString()));

                CommanCls.informationLog("PaymentsApiController", "getAuthTypeOfCustomerUGLMS", "Return Authorization Type of Customer UGLMS", "Step 3 End");
                return Ok(expando);

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterOrclBAL", "getAuthTypeOfCustomerUGLMS", ex);
                throw;
            }
        }
        #endregion
        #region CheckIsHoliday
        /// <summary>
        /// CheckIsHoliday
        /// </summary>
        [Route("CheckIsHoliday")]
        [HttpGet]
        public IHttpActionResult CheckIsHoliday(string custid)
        {
            try
            {
                CommanCls.informationLog("PaymentsApiController", "CheckIsHoliday", "Check Is Holiday for Customer", "Step 1");

                ValidateHolidayOrclBAL _objbalbal = new ValidateHolidayOrclBAL();
                var result = _objbalbal.ValidateHoliday(custid);
                return Ok(result);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterOrclBAL", "getAuthTypeOfCustomerUGLMS", ex);
                throw;
            }
        }
        #endregion
        #region ValidateFundAllocation
        /// <summary>
        /// ValidateFundAllocation
        /// </summary>
        [Route("ValidateFundAllocation")]
        [HttpGet]
        public IHttpActionResult ValidateFundAllocation()
        {
            try
            {
                ValidateHolidayOrclBAL _objbalbal = new ValidateHolidayOrclBAL();
                var result = _objbalbal.ValidateFundAllocation();
                return Ok(result);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

    }

}
