using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Http;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using System.Security.Cryptography.Xml;
using LMSBankApi.Services;
using System.Text;
using System.Net;
using System.Configuration;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Net.Http.Headers;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// Authorize applies to every action in the class except extractThumbPrint, which opts out with
    /// AllowAnonymous; all routes below are relative to this prefix.
    /// </summary>
    [RoutePrefix("api/CustomerMasterApi")]
    [Authorize]
    public class CustomerMasterApiController : ApiController
    {
        SqlCommand cmd;
        /// <summary>
        /// Shared command slot used by UploadCustomer and both GetXmlPath overloads. Each use
        /// assigns a new OracleCommand before adding parameters, so no parameters carry over from
        /// an earlier lookup or upload call.
        /// </summary>
        OracleCommand orclcmd;
        /// <summary>
        /// Holds the Message value returned by UDPUploadCustomer, or "0" when the batch was not
        /// sent. The upload actions choose the Red, Green or Orange summary from it, and the
        /// non-"0" path converts it with Convert.ToInt32, so it must be numeric there.
        /// </summary>
        string msg = string.Empty;
        string items = "-1";
        /// <summary>
        /// Starts true and is set to false by a failed Date Of Establishment parse in either
        /// GetXmlPath overload. Nothing in this class sets it back, so after one bad date every
        /// later row in the same request fails the final inclusion check.
        /// </summary>
        bool isValid = true;
        /// <summary>
        /// Counts the rows appended to the XML batch by GetXmlPath. The upload actions compare it
        /// with the number of uploaded rows and call the import procedure only when the two are
        /// equal. Web API creates a controller per request, so it starts at 0 for each upload.
        /// </summary>
        private int rowCount;
        private RSA rsa;

        /// <summary>
        /// Returns one page of customer rows. Paging, filter and sort values go unchanged to
        /// CustomerMasterOrclBAL.GetCustomerMasterGLMS, which does the querying, and the list it
        /// returns becomes the 200 response body; a null CreateDate is passed through as is.
        /// </summary>
        [HttpGet]
        [Route("GetCustomerMasterData")]
        public IHttpActionResult GetCustomerMasterData(string Userid, string editCustomerId, string PageNo, string PageSize, string CustomerName, string GSTIN, string CorpCode, string ModelType, string CreatedBy, DateTime? CreateDate, string requestType, string status, string SortOrder)
        {
            try
            {
                List<CustomerModel> ListCustomer = new List<CustomerModel>();

                CustomerMasterOrclBAL objOracleCustomerMaster = new CustomerMasterOrclBAL();
                ListCustomer = objOracleCustomerMaster.GetCustomerMasterGLMS(Userid, editCustomerId, PageNo, PageSize, CustomerName, GSTIN,CorpCode, ModelType, CreatedBy, CreateDate, requestType, status, SortOrder);
                return Ok(ListCustomer);


            }
            catch (Exception ex)
            {
                // Logs the failure under the controller and action names, then rethrows so the
                // client still gets an error response instead of an empty list.
                CommanCls.logerrors("CustomerMasterApiController", "GetCustomerMasterData", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Approves ("A") or rejects ("R") the pending DSC enrolment file of a customer. Approval
        /// marks the file "Pending Signature" and registers a token through the GetTocken helper.
        /// Rejection deletes the generated XML and moves the workflow to whatever stage
        /// approveRejectWorkflow reports.
        /// </summary>
        [HttpGet]
        [Route("ApproveRejectDSC")]
        public IHttpActionResult ApproveRejectDSC(string userId, string customerId, string approveReject)
        {
            try
            {
                clsEncr objEncr = new clsEncr();
                ImportOracBAL objOraclieImportBAL = new ImportOracBAL();
                // customerId arrives AES-encrypted; the decrypted value is the key used to find
                // the customer's DSCEnroll sftp record.
                customerId = objEncr.DecryptStringAES(customerId);
                // Only the first row of the sftp details is read. An empty result makes Rows[0]
                // throw, which lands in the catch below and fails the request.
                DataTable dt = objOraclieImportBAL.getSftpDetails(customerId, "DSCEnroll");
                Int64 fileId = Convert.ToInt64(dt.Rows[0]["fileId"].ToString());
                List<approveRejectWorkflow> appRejWorkflow = new List<approveRejectWorkflow>();
                approveRejectWorkflow appRejWorkflow1 = new approveRejectWorkflow();
                appRejWorkflow1.aproveReject = approveReject;
                appRejWorkflow1.moduleName = "DSCEnroll";
                appRejWorkflow1.modulePrimaryKey = fileId;
                // The workflow entry needs the decrypted numeric user id. The original encrypted
                // userId is kept for the GetTocken call below, because that helper decrypts it
                // itself and would fail on an already decrypted value.
                appRejWorkflow1.userId = Convert.ToInt32(objEncr.DecryptStringAES(userId));
                appRejWorkflow1.customerId = Convert.ToInt32(dt.Rows[0]["customerid"].ToString());
                appRejWorkflow.Add(appRejWorkflow1);
                // Any value other than "A" or "R" skips both branches and changes nothing in the
                // database.
                if (approveReject == "A")
                {
                    string mivivoXmlfilePath = dt.Rows[0]["mivivoXmlfilePath"].ToString();
                    // The status is set to "Pending Signature" before the token is registered, so
                    // the file already shows as waiting for signature when checkToken runs.
                    objOraclieImportBAL.updateSftpdetailsDsc("Pending Signature", fileId);

                    // The message id passed to checkToken is the XML file name without folder or
                    // extension: a path ending in dsc_123.xml gives "dsc_123". The file path and
                    // the numeric customer id from the sftp row go along with it.
                    GetTocken(userId, fileId.ToString(), Path.GetFileNameWithoutExtension(mivivoXmlfilePath), "DSCEnroll", mivivoXmlfilePath,Convert.ToInt32(dt.Rows[0]["customerid"].ToString()));

                }
                else if (approveReject == "R")
                {
                    // An empty path means no XML was generated, so there is nothing to delete;
                    // File.Delete runs only when a path is stored.
                    if (dt.Rows[0]["mivivoXmlfilePath"].ToString() != "")
                    {
                        File.Delete(dt.Rows[0]["mivivoXmlfilePath"].ToString());
                    }
                    // Rejection goes through the workflow procedure first, and the stage name it
                    // returns in the first row becomes the new sftp status of the file.
                    DataTable dtWorkFlow = getApproveRejectWorkflow(appRejWorkflow, "appRej");
                    objOraclieImportBAL.updateSftpdetailsDsc(dtWorkFlow.Rows[0]["workFlowStageName"].ToString(), fileId);
                }

                // The reply text depends only on whether approveReject equals "A"; every other
                // value produces "Rejected".
                return Ok(approveReject == "A" ? "Approved" : "Rejected");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CutomerMasterApiController", "ApproveRejectDSC", ex);
                throw;
            }
        }

        /// <summary>
        /// Passes the user, the edited customer and the module name to the BAL and returns the
        /// customer list it builds for account linking.
        /// </summary>
        [HttpGet]
        [Route("GetCustomerNameForACLINK")]
        public IHttpActionResult GetCustomerNameForACLINK(string Userid, string editCustomerId,string moduleName)
        {
            try
            {
                List<CustomerModel> ListCustomer = new List<CustomerModel>();
                CustomerMasterOrclBAL objOracleCustomerMaster = new CustomerMasterOrclBAL();
                ListCustomer = objOracleCustomerMaster.GetCustomerNameForACLINK(Userid, editCustomerId,moduleName);
                return Ok(ListCustomer);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "GetCustomerNameForACLINK", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Signs an XML file in place with the given RSA key: the file is read, passed to SignXml,
        /// which appends an enveloped signature under the root element, and saved back to the same
        /// path, replacing the unsigned content.
        /// </summary>
        public void addSignature(string mivivoXmlfilePath,RSA rsa)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // Whitespace is kept exactly as read, so the text that gets signed is the same
                // text that is saved and later verified; reformatting after signing would change
                // the digest.
                doc.PreserveWhitespace = true;
                string docText = File.ReadAllText(mivivoXmlfilePath);
                doc.LoadXml(docText);

                // Sign the XML document.
                SignXml(doc, rsa);

                // Save overwrites the source file; if signing throws, the file is left untouched
                // because Save is never reached.
                doc.Save(mivivoXmlfilePath);
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Sends workflow entries to the database as XML and merges every result into one
        /// DataTable. Action "appRej" runs approveRejectWorkflow, "get" runs GetWorkFlowStatus.
        /// Callers in this class pass one entry and read Rows[0], so they depend on the procedure
        /// returning at least one row.
        /// </summary>
        public DataTable getApproveRejectWorkflow(List<approveRejectWorkflow> appRejWorkflow, string Action)
        {
            try
            {
                DataTable dtRetVal = new DataTable();
                StringBuilder xmlString = new StringBuilder();
                xmlString.Append("<rows>");
                OracleCommand orclcmd = new OracleCommand();
                int rowCntr = 0;
                foreach (approveRejectWorkflow objWF in appRejWorkflow)
                {
                    rowCntr++;
                    // An entry whose modulePrimaryKey is 0 is written without a modulePrimaryKey
                    // element, so the procedure sees no key for it rather than the value 0.
                    xmlString.Append("<xmldata> <moduleName>" + objWF.moduleName + "</moduleName>"
                        + (objWF.modulePrimaryKey == 0 ? "" : ("<modulePrimaryKey>" + objWF.modulePrimaryKey.ToString() + "</modulePrimaryKey>"))
                        + "<userId>" + objWF.userId.ToString() + "</userId><aproveReject>" + objWF.aproveReject + "</aproveReject><customerId>" + objWF.customerId.ToString() + "</customerId></xmldata>");
                    // Entries are sent in batches of 1000 and the last partial batch is flushed
                    // with the final entry. With 2500 entries, calls go out after entries 1000,
                    // 2000 and 2500, three calls in all.
                    if (rowCntr % 1000 == 0 || rowCntr == appRejWorkflow.Count)
                    {
                        xmlString.Append("</rows>");
                        orclcmd = new OracleCommand();
                        orclcmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = xmlString.ToString();
                        // Merge adds each batch's rows to the same table. For an Action other than
                        // "appRej" or "get" the procedure name passed is empty.
                        dtRetVal.Merge(ClsOracleDataBase.GetDataTable(Action == "appRej" ? "approveRejectWorkflow" : (Action == "get" ? "GetWorkFlowStatus" : ""), orclcmd));
                        // The builder is reset and reopened with "<rows>" so the next batch is a
                        // separate well-formed document.
                        xmlString = new StringBuilder();
                        xmlString.Append("<rows>");
                    }

                }
                // An empty input list sends nothing and returns an empty table with no columns.
                return dtRetVal;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "GetAcccountList", ex);
                throw;
            }
        }


        /// <summary>
        /// Adds an enveloped XML digital signature over the whole document using rsaKey and appends
        /// the resulting Signature element as the last child of the root element. The document is
        /// changed in place; the caller decides where to save it.
        /// </summary>
        public static void SignXml(XmlDocument xmlDoc, RSA rsaKey)
        {
            // Both arguments are checked before any signing work; a null document or key raises
            // ArgumentException naming the argument.
            if (xmlDoc == null)
            {
                throw new ArgumentException("xmlDoc");
            }
            if (rsaKey == null)
            {
                throw new ArgumentException("rsaKey");
            }
            SignedXml signedXml = new SignedXml(xmlDoc);
            signedXml.SigningKey = rsaKey;
            Reference reference = new Reference();
            // An empty Uri makes the reference cover the entire document, not a single element
            // chosen by id.
            reference.Uri = "";
            // The enveloped transform leaves the Signature element itself out of the digest, so
            // appending it to the same document afterwards does not invalidate the signature.
            XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();
            reference.AddTransform(env);
            signedXml.AddReference(reference);
            // ComputeSignature builds the digest and signature value with SigningKey; GetXml then
            // produces the Signature element, which must be imported into xmlDoc before it can be
            // appended there.
            signedXml.ComputeSignature();
            XmlElement xmlDigitalSignature = signedXml.GetXml();
            xmlDoc.DocumentElement.AppendChild(xmlDoc.ImportNode(xmlDigitalSignature, true));
        }



        public bool getSignature()
        {
            try
            {
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the corporation code list the BAL builds for the given user and edited customer.
        /// </summary>
        [HttpGet]
        [Route("GetCustomerCorporationCode")]
        public IHttpActionResult GetCustomerCorporationCode(string Userid, string editCustomerId)
        {
            try
            {
                List<CustomerModel> ListCustomer = new List<CustomerModel>();
                CustomerMasterOrclBAL objOracleCustomerMaster = new CustomerMasterOrclBAL();
                ListCustomer = objOracleCustomerMaster.GetCustomerCorporationCode(Userid, editCustomerId);
                return Ok(ListCustomer);
            }
            catch(Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "GetCustomerCorporationCode", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the creation and last-update details the BAL reads for one customer.
        /// </summary>
        [HttpGet]
        [Route("GetCreatedNUpatedDateOfCustomerMaster")]
        public IHttpActionResult GetCreatedNUpatedDateOfCustomerMaster(string customerId)
        {
            try
            {
                List<CustomerCreatedUpdated> ListCustomer = new List<CustomerCreatedUpdated>();
                CustomerMasterOrclBAL objOracleCustomerMaster = new CustomerMasterOrclBAL();
                ListCustomer = objOracleCustomerMaster.GetCreatedNUpatedDateOfCustomerMaster(customerId);
                return Ok(ListCustomer);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "GetCreatedNUpatedDateOfCustomerMaster", ex);
                throw ex;
            }
        }


        /// <summary>
        /// Saves a customer through the BAL and replies with the posted objcustomer; Result is not
        /// part of the response.
        /// </summary>
        [HttpPost]
        [Route("SaveCustomerMasterDetails")]
        public IHttpActionResult SaveCustomerMasterDetails(CustomerModel objcustomer)
        {
            try
            {
                CustomerMasterOrclBAL objOracleCustomerMaster = new CustomerMasterOrclBAL();
                CustomerModel Result = objOracleCustomerMaster.SaveCustomerMasterDetails(objcustomer);
                return Ok(objcustomer);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "SaveCustomerMasterDetails", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Deletes a customer on behalf of LoggedInUser and returns the result string from the BAL;
        /// result starts empty, so an empty reply means the BAL returned nothing.
        /// </summary>
        [HttpGet]
        [Route("DeleteCustomer")]
        public IHttpActionResult DeleteCustomer(string customerId, string LoggedInUser)
        {
            CustomerModel objcustomer = new CustomerModel();
            string result = string.Empty;
            try
            {
                CustomerMasterOrclBAL objOracleCustomerMaster = new CustomerMasterOrclBAL();
                result = objOracleCustomerMaster.DeleteCustomer(customerId, LoggedInUser);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "DeleteCustomer", ex);
                throw ex;
            }
            return Ok(result);
        }

        /// <summary>
        /// Returns whatever the BAL reports for whether Code is already used; Id is passed along
        /// with it, so the record being edited can be told apart from other records.
        /// </summary>
        [HttpGet]
        [Route("CheckCorporationCodeExists")]
        public IHttpActionResult CheckCorporationCodeExists(string Code, string Id)
        {
            try
            {
                CustomerMasterOrclBAL objOracleCustomerMaster = new CustomerMasterOrclBAL();
                return Ok(objOracleCustomerMaster.CheckCorporationCodeExists(Code, Id));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "CheckCorporationCodeExists", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the full customer master list with no filters.
        /// </summary>
        [HttpGet]
        [Route("GetCustomerMasterList")]
        public IHttpActionResult GetCustomerMasterList()
        {
            try
            {
                List<CustomerModel> ListCustomer = new List<CustomerModel>();
                CustomerMasterOrclBAL objOracleCustomerMaster = new CustomerMasterOrclBAL();
                ListCustomer = objOracleCustomerMaster.GetCustomerMasterList();
                return Ok(ListCustomer);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "GetCustomerMasterList", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Imports customers posted from the UI. headerColumns and UserId come AES-encrypted. After
        /// the header names are checked, the rows are validated and turned into XML, and the XML
        /// goes to UDPUploadCustomer only if every row passed. The reply is a single message
        /// string: a colour token, "@", a summary, then the per-row messages.
        /// </summary>
        [Route("UploadCustomer")]
        [HttpPost]
        public IHttpActionResult UploadCustomer(List<UploadCustomer> uploadCustomer, string headerColumns, string UserId)
        {
            string identifentAlert = string.Empty;
            StringBuilder validationMsg = new StringBuilder();
            clsEncr objEncr = new clsEncr();
            // Decryption runs before the try block, so a header value that fails to decrypt is not
            // logged by this action.
            string headerColumns1 = objEncr.DecryptStringAES(headerColumns);
            try
            {
                bool isHeaderCorrect = true;
                // These 15 names are the only header columns accepted; this list and the one in
                // UploadCustomerFromService must stay in step.
                List<string> _AlowableColumns = new List<string>();
                _AlowableColumns.Add("CustomerId");
                _AlowableColumns.Add("CustomerName");
                _AlowableColumns.Add("GSTIN");
                _AlowableColumns.Add("CorporationCode");
                _AlowableColumns.Add("DateOfEstablishment");
                _AlowableColumns.Add("ContactPerson");
                _AlowableColumns.Add("MobileNumber"); 
                _AlowableColumns.Add("Email");
                _AlowableColumns.Add("Address1");
                _AlowableColumns.Add("Address2");

                _AlowableColumns.Add("Country");
                _AlowableColumns.Add("State");
                _AlowableColumns.Add("City");
                _AlowableColumns.Add("ZipCode");
                _AlowableColumns.Add("Description");

                StringBuilder incorrectSensitiveValue = new StringBuilder();
                string[] DataRows1 = headerColumns1.Split(',');
                for (int i = 0; i < DataRows1.Length; i++)           // alowing entity only columns which are given at _AlowableColumns
                {
                    // Each comma-separated name must match a listed column exactly, including case
                    // and spaces. "CustomerId, CustomerName" fails because the second name is "
                    // CustomerName" with a leading space, and it is reported as an unknown column.
                    if (!_AlowableColumns.Contains(DataRows1[i]))
                    {
                        isHeaderCorrect = false;
                        incorrectSensitiveValue.Append(DataRows1[i] + ", ");
                    }
                }
                if (isHeaderCorrect)
                {

                    // GetXmlPath appends per-row messages to validationMsg through the ref
                    // argument and increments rowCount once for each row it adds to the XML.
                    string xmlPath = GetXmlPath(uploadCustomer, headerColumns1, ref validationMsg);
                    if (xmlPath.Length > 0)
                    {
                        // All-or-nothing import: with 10 rows of which 9 pass, rowCount is 9, the
                        // XML is not sent, msg becomes "0" and the reply shows "Records 0 / 10
                        // imported" in red with the failure details.
                        if (uploadCustomer.Count() == rowCount)
                        {
                            clsEncr objUserEncr = new clsEncr();
                            string decryptedUserId = objUserEncr.DecryptStringAES(UserId);
                            orclcmd = new OracleCommand();
                            // The XML text itself, not a file path, is bound as an XmlType
                            // parameter.
                            orclcmd.Parameters.Add("v_UploadCustomerXml", OracleDbType.XmlType).Value = xmlPath;
                            // The decrypted user id must be an integer, or Convert.ToInt32 throws
                            // and the catch below logs and rethrows.
                            orclcmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(decryptedUserId);
                            orclcmd.Parameters.Add("v_Cursor", OracleDbType.RefCursor, ParameterDirection.Output);
                            DataTable Dt = ClsOracleDataBase.GetDataTable("UDPUploadCustomer", orclcmd, "uploadCustomer");
                            // The procedure reports the number of imported rows in the Message
                            // column of its first row.
                            msg = Convert.ToString(Dt.Rows[0]["Message"]);
                        }
                        else
                        {
                            msg = "0";
                        }
                        // "0" means nothing was imported, either because the batch was not sent or
                        // because the procedure imported no rows.
                        if (msg == "0")
                        {
                            identifentAlert = "Records " + msg + " / " + uploadCustomer.Count + " imported, Please see below details for Failed records";
                            // The summary is inserted at position 0 so it comes before the per-row
                            // messages GetXmlPath already appended. The "Red,@" prefix carries the
                            // colour ahead of the text.
                            validationMsg.Insert(0, "Red,@" + identifentAlert + ",<br/> <b>Import Summary</b> <br/> ");
                        }
                        else
                        {
                            // When the procedure imported every row, the reply is green with no
                            // failure section; a partial count gives orange plus the details.
                            if (Convert.ToInt32(msg) == uploadCustomer.Count)
                            {
                                identifentAlert = "Records " + msg + " / " + uploadCustomer.Count + " imported";

                                validationMsg.Insert(0, "Green,@" + identifentAlert + ",<br/>");
                            }
                            else
                            {
                                identifentAlert = "Records " + msg + " / " + uploadCustomer.Count + " imported, Please see below details for Failed records";
                                validationMsg.Insert(0, "Orange,@" + identifentAlert + ",<br/> <b>Import Summary</b> <br/>");
                            }
                        }

                    }
                    else
                    {
                        msg = "File not found";
                        validationMsg.Insert(0, msg + "<br/>");
                    }
                }
                else
                {
                    // A bad header stops the import before any row is checked or any database call
                    // is made; the unknown names are listed, each followed by ", ".
                    validationMsg.Insert(0, "Red,@" + incorrectSensitiveValue.ToString() + " Column does not belong to the table ,<br/>");
                }

            }
            catch (Exception ex1)
            {
                CommanCls.logerrors("CustomerMasterApiController", "UploadCustomer", ex1);
                throw ex1;
            }
            // The same builder carries the summary and the row messages back to the client.
            return Ok(validationMsg);
        }

        /// <summary>
        /// Validates each uploaded row for the UI import and builds the XML batch. Each row costs
        /// four database calls (corporation code, country, state, city) before the field checks.
        /// Messages are prefixed with a row label and end in "&lt;br/&gt;". A row goes into the XML
        /// only if every check passes, and each such row increments rowCount.
        /// </summary>
        public string GetXmlPath(List<UploadCustomer> customer, string headerColumns1, ref StringBuilder returnResult)
        {
            int error = 1;
            // Starts at 2, a value that is neither 0 nor 1, so until a lookup returns 0 a row
            // cannot pass the final check. A row without a corporation code keeps the previous
            // row's result, but it fails the required-field check anyway.
            int intCountValidate = 2;
            // Incremented before each row is checked, so the first data row is labelled 2, the
            // second 3, and so on.
            int count12 = 1;
            // Counts rows whose corporation code appears more than once in the upload. It is
            // shared by all duplicated codes, not kept per code.
            int intCountryValidate = 0;
            int intStateValidate = 0;
            int intCityValidate = 0;
            bool isMaxLength;
            bool isUniqueCode;

            StringBuilder BatchXL = new StringBuilder();
            try
            {
                BatchXL.Append("<UploadCustomer>");
                foreach (UploadCustomer item in customer)
                {
                    isMaxLength = true;
                    isUniqueCode = true;
                    count12 = count12 + 1;
                    DataTable ds = new DataTable();
                    // The database check runs only for a non-empty code; the stored procedure's
                    // scalar result is read as 1 for a code that already exists.
                    if (item.CorporationCode != "" && item.CorporationCode != null)
                    {
                        orclcmd = new OracleCommand();
                        orclcmd.Parameters.Add("v_Code", OracleDbType.Varchar2).Value = item.CorporationCode;
                        orclcmd.Parameters.Add("v_CustPkId", OracleDbType.Int32).Value = 0;
                        orclcmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        // A lookup result of 0 is required later for the row to be included.
                        intCountValidate = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPCheckCorporationCodeExists", orclcmd));
                    }

                    OracleCommand orclcmd1 = new OracleCommand();
                    orclcmd1.Parameters.Add("v_Flag", OracleDbType.Varchar2).Value = "Country";
                    orclcmd1.Parameters.Add("v_CountryName", OracleDbType.Varchar2).Value = item.Country;
                    orclcmd1.Parameters.Add("v_StateName", OracleDbType.Varchar2).Value = "";
                    orclcmd1.Parameters.Add("v_CityName", OracleDbType.Varchar2).Value = "";
                    orclcmd1.Parameters.Add("v_iCountryId", OracleDbType.Int32).Value = 0;
                    orclcmd1.Parameters.Add("v_iStateId", OracleDbType.Int32).Value = 0;
                    orclcmd1.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    // The country lookup returns an id, 0 when not found, which then scopes the
                    // state lookup.
                    int intValidateCountry = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPValidateStateCity", orclcmd1));


                    OracleCommand orclcmd2 = new OracleCommand();
                    orclcmd2.Parameters.Add("v_Flag", OracleDbType.Varchar2).Value = "State";
                    orclcmd2.Parameters.Add("v_CountryName", OracleDbType.Varchar2).Value = "";
                    orclcmd2.Parameters.Add("v_StateName", OracleDbType.Varchar2).Value = item.State;
                    orclcmd2.Parameters.Add("v_CityName", OracleDbType.Varchar2).Value = "";
                    orclcmd2.Parameters.Add("v_iCountryId", OracleDbType.Int32).Value = intValidateCountry;
                    orclcmd2.Parameters.Add("v_iStateId", OracleDbType.Int32).Value = 0;
                    orclcmd2.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    // The state is looked up within the country id from the previous call; 0 here
                    // produces the "does not belong to the selected country" message.
                    intStateValidate = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPValidateStateCity", orclcmd2));


                    OracleCommand orclcmd3 = new OracleCommand();
                    orclcmd3.Parameters.Add("v_Flag", OracleDbType.Varchar2).Value = "City";
                    orclcmd3.Parameters.Add("v_CountryName", OracleDbType.Varchar2).Value = "";
                    orclcmd3.Parameters.Add("v_StateName", OracleDbType.Varchar2).Value = "";
                    orclcmd3.Parameters.Add("v_CityName", OracleDbType.Varchar2).Value = item.City;
                    orclcmd3.Parameters.Add("v_iCountryId", OracleDbType.Int32).Value = 0;
                    orclcmd3.Parameters.Add("v_iStateId", OracleDbType.Int32).Value = intStateValidate;
                    orclcmd3.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    // The city is looked up within the state id found above, so a state that was
                    // not found also leaves the city unmatched unless the procedure finds it with
                    // state id 0.
                    intCityValidate = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPValidateStateCity", orclcmd3));



                    if (string.IsNullOrEmpty(item.CustomerId))
                    {
                        // Missing required fields only add a message; the row is kept out of the
                        // XML by the combined non-empty check near the end of the loop.
                        returnResult.Append(count12.ToString() + " Customer Id is required. <br/>");
                    }
                    if (!string.IsNullOrEmpty(item.CustomerId))
                    {
                        // Lengths up to 20 pass; 21 or more clears isMaxLength and adds the
                        // message.
                        if(item.CustomerId.Length > 20)
                        {
                            isMaxLength = false;

                            returnResult.Append(count12.ToString() + " Customer Id must be less than 20 Characters.<br/>");
                        }
                        if (!CommanCls.AphaNumeric(item.CustomerId))
                        {
                            returnResult.Append(count12.ToString() + " Please provide a valid Customer Id.<br/>");
                            isMaxLength = false;
                        }
                    }
                    if (string.IsNullOrEmpty(item.CustomerName))
                    {
                        returnResult.Append(count12.ToString() + " Customer Name is required. <br/>");
                    }
                    if (!string.IsNullOrEmpty(item.CustomerName))
                    {
                        // Leading and trailing ampersands are stripped before the length and
                        // character checks: "&&Acme&" becomes "Acme". Ampersands inside the name
                        // are kept.
                        if (item.CustomerName.StartsWith("&"))
                        {
                            item.CustomerName = item.CustomerName.TrimStart('&');
                        }
                        if (item.CustomerName.EndsWith("&"))
                        {
                            var lastSymbol = item.CustomerName.LastIndexOf(item.CustomerName);
                            if (lastSymbol != -1)
                            {
                                item.CustomerName = item.CustomerName.TrimEnd('&');
                            }
                        }
                        // The limit applies to the trimmed name, before HtmlEncode, so a
                        // 50-character name that contains "&" is longer than 50 in the XML.
                        if (item.CustomerName.Length > 50)
                        {
                            isMaxLength = false;

                            returnResult.Append(count12.ToString() + " Customer Name must be less than 50 Characters.<br/>");
                        }
                        if (!CommanCls.AphaNumericwithandSymbol(item.CustomerName))
                        {
                            returnResult.Append(count12.ToString() + " Please provide a valid Customer Name.<br/>");
                            isMaxLength = false;
                        }
                    }
                    if (string.IsNullOrEmpty(item.GSTIN))
                    {
                        returnResult.Append(count12.ToString() + " GST Number is required. <br/>");
                    }

                    if (!string.IsNullOrEmpty(item.GSTIN))
                    {
                        // The pattern reads two digits, five letters, four digits, a letter, a
                        // letter or digit, a Z and a letter or digit. IgnoreCase accepts lowercase
                        // letters, and Match searches for the pattern anywhere within the value.
                        if (!Regex.Match(item.GSTIN, @"\d{2}[A-Z]{5}\d{4}[A-Z]{1}[A-Z\d]{1}[Z]{1}[A-Z\d]{1}", RegexOptions.IgnoreCase).Success)
                        {
                            returnResult.Append(count12.ToString() + " Please provide a valid GST Number.<br/>");
                        }
                    }
                    if (string.IsNullOrEmpty(item.CorporationCode))
                    {
                        returnResult.Append(count12.ToString() + " Corporation Code is required. <br/>");
                    }
                    if (!string.IsNullOrEmpty(item.CorporationCode))
                    {
                        if (item.CorporationCode.Length > 20)
                        {
                            isMaxLength = false;

                            returnResult.Append(count12.ToString() + " Corporation Code must be less than 20 Characters.<br/>");
                        }
                        if (!CommanCls.AphaNumeric(item.CorporationCode))
                        {
                            returnResult.Append(count12.ToString() + " Please provide a valid Corporation Code.<br/>");
                            isMaxLength = false;
                        }
                    }
                    // 1 from the database lookup means the code is already on file. error counts
                    // these rows and is used in the in-file duplicate test below.
                    if (intCountValidate == 1)
                    {
                        returnResult.Append(count12.ToString() + " Corporation code already Exists. <br/>");
                        error++;
                    }
                    if (!string.IsNullOrEmpty(item.CorporationCode))
                    {
                        // Counts how many uploaded rows share this row's code. With codes "A" in
                        // rows 2 and 3, row 2 raises the counter to 1 and passes; row 3 raises it
                        // to 2 and is flagged, provided error is not equal to 3.
                        var SelectedItem = from ad in customer where ad.CorporationCode == item.CorporationCode select new { CorporationCode = ad.CorporationCode };
                        if (SelectedItem.Count() > 1)
                        {
                            intCountryValidate = intCountryValidate + 1;

                            // Because the counter is shared, with codes A, A, B, B only the first
                            // A passes: the first B sees a counter of 3 and is flagged.
                            if (intCountryValidate > 1 && error != count12)
                            {
                                isUniqueCode = false;
                                returnResult.Append(count12.ToString() + " Corporation code is already Exists.<br>");
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(item.DateOfEstablishment))
                    {
                        returnResult.Append(count12.ToString() + " Date Of Establishment is required. <br/>");
                    }
                    if (!string.IsNullOrEmpty(item.DateOfEstablishment))
                    {
                        Regex _objRegex = new Regex("(((0|1)[0-9]|2[0-9]|3[0-1])-(0[1-9]|1[0-2])-((19|20)\\d\\d))$");
                        // The regex result is replaced on the next statement; TryParseExact
                        // decides validity. It needs exactly dd-MM-yyyy, so "5-3-yyyy" or day 31
                        // in month 02 both fail.
                        bool isValidDate = _objRegex.IsMatch(item.DateOfEstablishment.Trim());
                        DateTime dt;
                        isValidDate = DateTime.TryParseExact(item.DateOfEstablishment,
                                   "dd-MM-yyyy",
                                   new CultureInfo("en-GB"),
                                   DateTimeStyles.None,
                                   out dt);
                        if (!isValidDate)
                        {
                            // The field, not a local, is cleared, which keeps every later row in
                            // this request out of the XML as well.
                            isValid = false;
                            returnResult.Append(count12.ToString() + " Date Of Establishment provided is not in the DD-MM-YYYY Format. <br/>");
                        }
                    }
                    
                    if (string.IsNullOrEmpty(item.ContactPerson))
                    {
                        returnResult.Append(count12.ToString() + " Contact Person is required. <br/>");
                    }
                    if (!string.IsNullOrEmpty(item.ContactPerson))
                    {
                        if (item.ContactPerson.Length > 50)
                        {
                            isMaxLength = false;

                            returnResult.Append(count12.ToString() + " ContactPerson must be less than 50 Characters.<br/>");
                        }
                        // CommanCls.AphaNumeric decides which characters are allowed here, for
                        // ContactPerson and for the address and description fields below.
                        if (!CommanCls.AphaNumeric(item.ContactPerson))
                        {
                            returnResult.Append(count12.ToString() + " Please provide a valid ContactPerson.<br/>");
                            isMaxLength = false;
                        }
                    }
                    if (string.IsNullOrEmpty(item.MobileNumber))
                    {
                        returnResult.Append(count12.ToString() + " Mobile Number is required. <br/>");
                    }
                    if (!string.IsNullOrEmpty(item.MobileNumber))
                    {
                        // The phone and email checks here only report; the same two checks are
                        // repeated as the outer gate for building the row.
                        if (!CommanCls.IsPhoneNumber(item.MobileNumber))
                        {
                            returnResult.Append(count12.ToString() + " Please provide valid Mobile Number. <br/>");
                        }
                    }
                    if (string.IsNullOrEmpty(item.Email))
                    {
                        returnResult.Append(count12.ToString() + " Email Id is required. <br/>");
                    }
                    if (!string.IsNullOrEmpty(item.Email))
                    {
                        if (!CommanCls.IsValidEmail(item.Email))
                        {
                            returnResult.Append(count12.ToString() + " Please provid valid Email Id. <br/>");
                        }
                    }
                    if (string.IsNullOrEmpty(item.Address1))
                    {
                        returnResult.Append(count12.ToString() + " Address1 is required. <br/>");
                    }

                    if (!string.IsNullOrEmpty(item.Address1))
                    {
                        if (item.Address1.Length > 55)
                        {
                            isMaxLength = false;

                            returnResult.Append(count12.ToString() + " Address1 must be less than 55 Characters.<br/>");
                        }
                        if (!CommanCls.AphaNumeric(item.Address1))
                        {
                            returnResult.Append(count12.ToString() + " Please provide a valid Address1.<br/>");
                            isMaxLength = false;
                        }
                    }

                    if (!string.IsNullOrEmpty(item.Address2))
                    {
                        if (item.Address2.Length > 55)
                        {
                            isMaxLength = false;

                            returnResult.Append(count12.ToString() + " Address2 must be less than 55 Characters.<br/>");
                        }
                        if (!CommanCls.AphaNumeric(item.Address2))
                        {
                            returnResult.Append(count12.ToString() + " Please provide a valid Address2.<br/>");
                            isMaxLength = false;
                        }
                    }

                    if (!string.IsNullOrEmpty(item.Description))
                    {
                        if (item.Description.Length > 55)
                        {
                            isMaxLength = false;

                            returnResult.Append(count12.ToString() + " Description must be less than 55 Characters.<br/>");
                        }
                        if (!CommanCls.AphaNumeric(item.Description))
                        {
                            returnResult.Append(count12.ToString() + " Please provide a valid Description.<br/>");
                            isMaxLength = false;
                        }
                    }
                    if (string.IsNullOrEmpty(item.Country))
                    {
                        returnResult.Append(count12.ToString() + " Country is required. <br/>");
                    }
                    if (string.IsNullOrEmpty(item.State))
                    {
                        returnResult.Append(count12.ToString() + " State is required. <br/>");
                    }
                    if (!string.IsNullOrEmpty(item.State))
                    {
                        // Only reported when a state was given; an empty state already has its own
                        // required message.
                        if (intStateValidate == 0)
                        {
                            returnResult.Append(count12.ToString() + " State Provided does not belong to the selected country. <br/>");
                        }
                    }
                    if (string.IsNullOrEmpty(item.City))
                    {
                        returnResult.Append(count12.ToString() + " City is required. <br/>");
                    }
                    if (!string.IsNullOrEmpty(item.City))
                    {
                        if (intCityValidate == 0)
                        {
                            returnResult.Append(count12.ToString() + " City Provided does not belong to the selected state. <br/>");
                        }
                    }


                    // A row with a missing or invalid mobile number or email is never encoded or
                    // added, whatever its other fields hold.
                    if (!string.IsNullOrEmpty(item.MobileNumber) && !string.IsNullOrEmpty(item.Email) && CommanCls.IsPhoneNumber(item.MobileNumber) && CommanCls.IsValidEmail(item.Email))
                    {
                        // Encoding turns "&" into "&amp;", so the name can go into the
                        // concatenated XML element without breaking it. Other fields are added as
                        // they are.
                        item.CustomerName = WebUtility.HtmlEncode(item.CustomerName);

                        // ZipCode is required here but its format is not checked. Country must be
                        // present, but only its lookup feeds the state check; it is not written to
                        // the XML.
                        if (!string.IsNullOrEmpty(item.CustomerId) && !string.IsNullOrEmpty(item.CustomerName) && !string.IsNullOrEmpty(item.GSTIN) && !string.IsNullOrEmpty(item.CorporationCode) && !string.IsNullOrEmpty(item.DateOfEstablishment) && !string.IsNullOrEmpty(item.ContactPerson) && !string.IsNullOrEmpty(item.MobileNumber) && !string.IsNullOrEmpty(item.Email) && !string.IsNullOrEmpty(item.Address1) && !string.IsNullOrEmpty(item.Country) && !string.IsNullOrEmpty(item.State) && !string.IsNullOrEmpty(item.City) && !string.IsNullOrEmpty(item.ZipCode) && intCountValidate == 0 && intCityValidate != 0 && intStateValidate != 0 && isValid)
                        {
                            if (isUniqueCode)
                            {
                                if(isMaxLength)
                                {
                                    // ParseExact cannot fail here because a bad date would have
                                    // cleared isValid, which the condition above requires. The
                                    // date is rewritten as yyyy-MM-dd, so day 05, month 03 comes
                                    // out as yyyy-03-05.
                                    BatchXL.Append("<Rows> <CustomerId>" + item.CustomerId + "</CustomerId><BranchName>" + item.BranchName + "</BranchName><CustomerName>" + item.CustomerName + "</CustomerName><GSTIN>" + item.GSTIN + "</GSTIN><ContactPerson>" + item.ContactPerson + "</ContactPerson><CorporationCode>" + item.CorporationCode + "</CorporationCode><DateOfEstablishment>" + DateTime.ParseExact(item.DateOfEstablishment, "dd-MM-yyyy", new CultureInfo("en-GB")).ToString("yyyy-MM-dd") + "</DateOfEstablishment><Email>" + item.Email + "</Email><MobileNumber>" + item.MobileNumber + "</MobileNumber><Description>" + item.Description + "</Description><Address1>" + item.Address1 + "</Address1><Address2>" + item.Address2 + "</Address2><State>" + item.State + "</State><City>" + item.City + "</City><PinCode>" + item.ZipCode + "</PinCode></Rows>");
                                    // One increment per row added; the caller compares the total
                                    // with the number of uploaded rows.
                                    rowCount++;
                                }
                            }
                        }
                    }
                }
                // The batch is always closed, so the result is never empty: with no valid rows it
                // is just the opening and closing UploadCustomer tags.
                BatchXL.Append("</UploadCustomer>");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "GetXmlPath", ex);
                // Exceptions are logged and rethrown, so the calling UploadCustomer also logs and
                // fails the request.
                throw ex;
            }
            return BatchXL.ToString();
        }

        /// <summary>
        /// Returns the customer list for a dropdown, given the selected Id and the user.
        /// </summary>
        [HttpGet]
        [Route("GetCustomerListForDropdown")]
        public IHttpActionResult GetCustomerListForDropdown(string Id, string UserId)
        {
            try
            {
                List<CustomerModel> ListCustomer = new List<CustomerModel>();
                CustomerMasterOrclBAL objOracleCustomerMaster = new CustomerMasterOrclBAL();
                ListCustomer = objOracleCustomerMaster.GetCustomerListForDropdown(Id, UserId);
                return Ok(ListCustomer);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "GetCustomerListForDropdown", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the stored values of one customer for the edit form.
        /// </summary>
        [HttpGet]
        [Route("GetEditedCustomerMasterValues")]
        public IHttpActionResult GetEditedCustomerMasterValues(string customerId)
        {
            try
            {
                CustomerModel objcustomer = new CustomerModel();
                CustomerMasterOrclBAL objOracleCustomerMaster = new CustomerMasterOrclBAL();
                objcustomer = objOracleCustomerMaster.GetEditedCustomerMasterValues(customerId);
                return Ok(objcustomer);

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "GetEditedCustomerMasterValues", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Reads the limit ledger through LimitMasterServices rather than the customer BAL.
        /// </summary>
        [Route("GetLimitLedger")]
        [HttpGet]
        public IHttpActionResult GetLimitLedger()
        {
            try
            {
                LimitMasterServices objLmMasterService = new LimitMasterServices();
                return Ok(objLmMasterService.GetLimitLedger());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterApi", "GetAcccountList", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Applies AuthorizeStatus to every posted customer through the BAL and replies with an
        /// empty string on success.
        /// </summary>
        [HttpPost]
        [Route("CustomerBulkAuthorize")]
        public IHttpActionResult CustomerBulkAuthorize(List<CustomerModel> listCustomer, string UserId, string AuthorizeStatus)
        {
            try
            {
                CustomerMasterOrclBAL objOracleCustomerMaster = new CustomerMasterOrclBAL();
                objOracleCustomerMaster.CustomerBulkAuthorize(listCustomer, UserId, AuthorizeStatus);
                return Ok("");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "CustomerBulkAuthorize", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Returns the audit history of one customer as seen by loginUserId.
        /// </summary>
        [HttpGet]
        [Route("GetCustomerAuditHistory")]
        public IHttpActionResult GetCustomerAuditHistory(string CustPKId, string loginUserId)
        {
            try
            {
                CustomerMasterOrclBAL objOracleCustomerMaster = new CustomerMasterOrclBAL();
                return Ok(objOracleCustomerMaster.GetCustomerAuditHistory(CustPKId, loginUserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "GetCustomerAuditHistory", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Import variant called by a service for a file registered under importId. headerColumns
        /// and UserId arrive in plain text here. Row problems are also written to an error file,
        /// and the import record is updated with the file name and row count.
        /// </summary>
        [Route("UploadCustomerFromService")]
        [HttpPost]
        public IHttpActionResult UploadCustomerFromService(List<UploadCustomer> uploadCustomer, string headerColumns, string UserId, string FileName, int importId)
        {

            UserMasterOrclBAL objUserMasterServices = new UserMasterOrclBAL();
            
            // The name is split on every dot: "cust.xlsx" gives "cust_<stamp>_42.xlsx" for
            // importId 42, but "a.b.xlsx" keeps only "b" as the extension. A name without a dot
            // throws here, before the try block, so it is not logged.
            string[] fileNameExt = FileName.Split(Convert.ToChar("."));
            // Index 86 of the current culture's DateTime format list supplies the stamp; colons,
            // spaces and slashes are removed so it fits in a file name.
            FileName = fileNameExt[0] + "_" + DateTime.Now.GetDateTimeFormats()[86].Replace(":", "").Replace(" ", "").Replace("/", "") + "_" + importId.ToString() + "." + fileNameExt[1];

            string identifentAlert = string.Empty;
            StringBuilder validationMsg = new StringBuilder();
            try
            {
                bool isHeaderCorrect = true;
                List<string> _AlowableColumns = new List<string>();
                _AlowableColumns.Add("CustomerId");
                _AlowableColumns.Add("CustomerName");
                _AlowableColumns.Add("GSTIN");
                _AlowableColumns.Add("CorporationCode");
                _AlowableColumns.Add("DateOfEstablishment");
                _AlowableColumns.Add("ContactPerson");
                _AlowableColumns.Add("MobileNumber");
                _AlowableColumns.Add("Email");
                _AlowableColumns.Add("Address1");
                _AlowableColumns.Add("Address2");
                _AlowableColumns.Add("Country");
                _AlowableColumns.Add("State");
                _AlowableColumns.Add("City");
                _AlowableColumns.Add("ZipCode");
                _AlowableColumns.Add("Description");

                StringBuilder incorrectSensitiveValue = new StringBuilder();
                // Unlike UploadCustomer, the header list is not decrypted.
                string[] DataRows1 = headerColumns.Split(',');
                for (int i = 0; i < DataRows1.Length; i++)           // alowing entity only columns which are given at _AlowableColumns
                {
                    if (!_AlowableColumns.Contains(DataRows1[i]))
                    {
                        isHeaderCorrect = false;
                        incorrectSensitiveValue.Append(DataRows1[i] + ", ");
                    }
                }
                if (isHeaderCorrect)
                {

                    // The six-argument overload also writes the error file and updates the import
                    // record when any row has a message.
                    string xmlPath = GetXmlPath(uploadCustomer, headerColumns, ref validationMsg, FileName, UserId, importId);
                    if (xmlPath.Length > 0)
                    {
                        if (uploadCustomer.Count() == rowCount)
                        {
                            orclcmd = new OracleCommand();
                            orclcmd.Parameters.Add("v_UploadCustomerXml", OracleDbType.XmlType).Value = xmlPath;
                            // UserId is expected as a plain integer string here.
                            orclcmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                            orclcmd.Parameters.Add("v_Cursor", OracleDbType.RefCursor, ParameterDirection.Output);
                            DataTable Dt = ClsOracleDataBase.GetDataTable("UDPUploadCustomer", orclcmd, "uploadCustomer");
                            msg = Convert.ToString(Dt.Rows[0]["Message"]);
                            ImportOracBAL objOraBAL = new ImportOracBAL();
                            // After a successful procedure call the import record is updated with
                            // " " as the error-file path and the total row count.
                            objOraBAL.UpdateImportData(FileName, UserId, " ", uploadCustomer.Count(), importId, ClsOracleDataBase.getConnection());

                        }
                        else
                        {
                            msg = "0";
                        }


                        // The summary rules and colour prefixes are the same as in UploadCustomer.
                        if (msg == "0")
                        {
                            identifentAlert = "Records " + msg + " / " + uploadCustomer.Count + " imported, Please see below details for Failed records";
                            validationMsg.Insert(0, "Red,@" + identifentAlert + ",<br/> <b>Import Summary</b> <br/> ");
                        }
                        else
                        {
                            if (Convert.ToInt32(msg) == uploadCustomer.Count)
                            {
                                identifentAlert = "Records " + msg + " / " + uploadCustomer.Count + " imported";
                                validationMsg.Insert(0, "Green,@" + identifentAlert + ",<br/>");
                            }
                            else
                            {
                                identifentAlert = "Records " + msg + " / " + uploadCustomer.Count + " imported, Please see below details for Failed records";
                                validationMsg.Insert(0, "Orange,@" + identifentAlert + ",<br/> <b>Import Summary</b> <br/>");
                            }
                        }

                    }
                    else
                    {
                        msg = "File not found";
                        validationMsg.Insert(0, msg + "<br/>");
                    }
                }
                else
                {
                    validationMsg.Insert(0, "Red,@" + incorrectSensitiveValue.ToString() + " Column does not belong to the table ,<br/>");
                }

            }
            catch (Exception ex1)
            {
                CommanCls.logerrors("CustomerMasterApiController", "UploadCustomerFromService", ex1);
                throw;
            }
            return Ok(validationMsg);
        }
        /// <summary>
        /// Service import counterpart of the other GetXmlPath. Differences: messages end in "\r\n"
        /// (the GSTIN messages still end in "&lt;br/&gt;"), ampersands are not trimmed, address and
        /// description fields get no character check, ZipCode is optional but checked when given,
        /// more fields are HTML-encoded, and the date goes into the XML as received. Errors are
        /// logged and not rethrown.
        /// </summary>
        public string GetXmlPath(List<UploadCustomer> customer, string headerColumns, ref StringBuilder returnResult, string fileName, string UserId, int ImportId)
        {
            int error = 1;
            int intCountValidate = 2;
            int count12 = 1;
            int intCountryValidate = 0;
            int intStateValidate = 0;
            int intCityValidate = 0;
            bool isValidMaxLength;
            bool isUniqueCode;
            // Declared outside the loop and changed only for rows that have a zip code, so a row
            // without one keeps the previous row's result.
            bool isValidZipCode = true;


            StringBuilder BatchXL = new StringBuilder();
            try
            {
                BatchXL.Append("<UploadCustomer>");
                foreach (UploadCustomer item in customer)
                {
                    isValidMaxLength = true;
                    isUniqueCode = true;
                    count12 = count12 + 1;
                    DataTable dsCorp = new DataTable();
                    if (item.CorporationCode != "" && item.CorporationCode != null)
                    {
                        orclcmd = new OracleCommand();
                        orclcmd.Parameters.Add("v_Code", OracleDbType.Varchar2).Value = item.CorporationCode;
                        orclcmd.Parameters.Add("v_CustPkId", OracleDbType.Int32).Value = 0;
                        orclcmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        intCountValidate = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPCheckCorporationCodeExists", orclcmd));
                    }

                    OracleCommand orclcmd1 = new OracleCommand();
                    orclcmd1.Parameters.Add("v_Flag", OracleDbType.Varchar2).Value = "Country";
                    orclcmd1.Parameters.Add("v_CountryName", OracleDbType.Varchar2).Value = item.Country;
                    orclcmd1.Parameters.Add("v_StateName", OracleDbType.Varchar2).Value = "";
                    orclcmd1.Parameters.Add("v_CityName", OracleDbType.Varchar2).Value = "";
                    orclcmd1.Parameters.Add("v_iCountryId", OracleDbType.Int32).Value = 0;
                    orclcmd1.Parameters.Add("v_iStateId", OracleDbType.Int32).Value = 0;
                    orclcmd1.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    int intValidateCountry = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPValidateStateCity", orclcmd1));


                    OracleCommand orclcmd2 = new OracleCommand();
                    orclcmd2.Parameters.Add("v_Flag", OracleDbType.Varchar2).Value = "State";
                    orclcmd2.Parameters.Add("v_CountryName", OracleDbType.Varchar2).Value = "";
                    orclcmd2.Parameters.Add("v_StateName", OracleDbType.Varchar2).Value = item.State;
                    orclcmd2.Parameters.Add("v_CityName", OracleDbType.Varchar2).Value = "";
                    orclcmd2.Parameters.Add("v_iCountryId", OracleDbType.Int32).Value = intValidateCountry;
                    orclcmd2.Parameters.Add("v_iStateId", OracleDbType.Int32).Value = 0;
                    orclcmd2.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    intStateValidate = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPValidateStateCity", orclcmd2));


                    OracleCommand orclcmd3 = new OracleCommand();
                    orclcmd3.Parameters.Add("v_Flag", OracleDbType.Varchar2).Value = "City";
                    orclcmd3.Parameters.Add("v_CountryName", OracleDbType.Varchar2).Value = "";
                    orclcmd3.Parameters.Add("v_StateName", OracleDbType.Varchar2).Value = "";
                    orclcmd3.Parameters.Add("v_CityName", OracleDbType.Varchar2).Value = item.City;
                    orclcmd3.Parameters.Add("v_iCountryId", OracleDbType.Int32).Value = 0;
                    orclcmd3.Parameters.Add("v_iStateId", OracleDbType.Int32).Value = intStateValidate;
                    orclcmd3.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    intCityValidate = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPValidateStateCity", orclcmd3));



                    if (string.IsNullOrEmpty(item.CustomerId))
                    {
                        // Line breaks instead of "<br/>" because these messages also end up in the
                        // plain-text error file.
                        returnResult.Append(count12.ToString() + " Customer Id is required. \r\n");
                    }
                    if (!string.IsNullOrEmpty(item.CustomerId))
                    {

                        if (item.CustomerId.Length > 20)
                        {
                            isValidMaxLength = false;
                            returnResult.Append(count12.ToString() + " Customer Id must be less than 20 Characters.\r\n");
                        }
                        if (!CommanCls.AphaNumeric(item.CustomerId))
                        {
                            returnResult.Append(count12.ToString() + " Please provide a valid Customer Id.\r\n");
                            isValidMaxLength = false;
                        }
                    }
                    if (string.IsNullOrEmpty(item.CustomerName))
                    {
                        returnResult.Append(count12.ToString() + " Customer Name is required. \r\n");
                    }
                    // No ampersand trimming here; a leading or trailing "&" is left for
                    // AphaNumericwithandSymbol to judge.
                    if (!string.IsNullOrEmpty(item.CustomerName))
                    {
                        if (item.CustomerName.Length > 50)
                        {
                            isValidMaxLength = false;

                            returnResult.Append(count12.ToString() + " Customer Name must be less than 50 Characters.\r\n");
                        }
                        if (!CommanCls.AphaNumericwithandSymbol(item.CustomerName))
                        {
                            returnResult.Append(count12.ToString() + " Please provide a valid Customer Name.\r\n");
                            isValidMaxLength = false;
                        }
                    }
                    if (string.IsNullOrEmpty(item.GSTIN))
                    {
                        returnResult.Append(count12.ToString() + " GST Number is required. <br/>");
                    }
                    if (!string.IsNullOrEmpty(item.GSTIN))
                    {
                        if (!Regex.Match(item.GSTIN, @"\d{2}[A-Z]{5}\d{4}[A-Z]{1}[A-Z\d]{1}[Z]{1}[A-Z\d]{1}", RegexOptions.IgnoreCase).Success)
                        {
                            returnResult.Append(count12.ToString() + " Please provide a valid GST Number.<br/>");
                        }
                    }
                    if (string.IsNullOrEmpty(item.CorporationCode))
                    {
                        returnResult.Append(count12.ToString() + " Corporation Code is required. \r\n");
                    }
                    if (!string.IsNullOrEmpty(item.CorporationCode))
                    {
                        if (item.CorporationCode.Length > 20)
                        {
                            isValidMaxLength = false;

                            returnResult.Append(count12.ToString() + " Corporation Code must be less than 20 Characters.\r\n");
                        }
                        if (!CommanCls.AphaNumeric(item.CorporationCode))
                        {
                            returnResult.Append(count12.ToString() + " Please provide a valid Corporation Code.\r\n");
                            isValidMaxLength = false;
                        }
                    }
                    if (intCountValidate == 1)
                    {
                        returnResult.Append(count12.ToString() + " Corporation code already Exists. \r\n");
                        error++;
                    }
                    if (!string.IsNullOrEmpty(item.CorporationCode))
                    {
                        // Same shared counter rule as the other overload: only the first
                        // duplicated row in the whole upload escapes the message.
                        var SelectedItem = from ad in customer where ad.CorporationCode == item.CorporationCode select new { CorporationCode = ad.CorporationCode };
                        if (SelectedItem.Count() > 1)
                        {
                            intCountryValidate = intCountryValidate + 1;

                            if (intCountryValidate > 1 && error != count12)
                            {
                                isUniqueCode = false;

                                returnResult.Append(count12.ToString() + " Corporation code is already Exists. \r\n");
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(item.DateOfEstablishment))
                    {
                        returnResult.Append(count12.ToString() + " Date Of Establishment is required. \r\n");
                    }
                    if (!string.IsNullOrEmpty(item.DateOfEstablishment))
                    {
                        Regex _objRegex = new Regex("(((0|1)[0-9]|2[0-9]|3[0-1])-(0[1-9]|1[0-2])-((19|20)\\d\\d))$");
                        bool isValidDate = _objRegex.IsMatch(item.DateOfEstablishment.Trim());
                        DateTime dt;
                        isValidDate = DateTime.TryParseExact(item.DateOfEstablishment,
                                   "dd-MM-yyyy",
                                   new CultureInfo("en-GB"),
                                   DateTimeStyles.None,
                                   out dt);
                        if (!isValidDate)
                        {
                            // Clears the shared field, so every later row in this request is left
                            // out of the XML.
                            isValid = false;
                            returnResult.Append(count12.ToString() + " Date Of Establishment provided is not in the DD-MM-YYYY Format. \r\n");
                        }
                    }
                    
                    if (string.IsNullOrEmpty(item.ContactPerson))
                    {
                        returnResult.Append(count12.ToString() + " Contact Person is required. \r\n");
                    }
                    if (!string.IsNullOrEmpty(item.ContactPerson))
                    {
                        if (item.ContactPerson.Length > 50)
                        {
                            isValidMaxLength = false;

                            returnResult.Append(count12.ToString() + " ContactPerson must be less than 50 Characters.\r\n");
                        }
                        if (!CommanCls.AphaNumeric(item.ContactPerson))
                        {
                            returnResult.Append(count12.ToString() + " Please provide a valid ContactPerson.\r\n");
                            isValidMaxLength = false;
                        }
                    }
                    if (string.IsNullOrEmpty(item.MobileNumber))
                    {
                        returnResult.Append(count12.ToString() + " Mobile Number is required. \r\n");
                    }
                    if (!string.IsNullOrEmpty(item.MobileNumber))
                    {
                        if (!CommanCls.IsPhoneNumber(item.MobileNumber))
                        {
                            returnResult.Append(count12.ToString() + " Please provide valid Mobile Number. \r\n");
                        }
                    }
                    if (string.IsNullOrEmpty(item.Email))
                    {
                        returnResult.Append(count12.ToString() + " Email Id is required. \r\n");
                    }
                    if (!string.IsNullOrEmpty(item.Email))
                    {
                        if (!CommanCls.IsValidEmail(item.Email))
                        {
                            returnResult.Append(count12.ToString() + " Please provid valid Email Id. \r\n");
                        }
                    }
                    if (string.IsNullOrEmpty(item.Address1))
                    {
                        returnResult.Append(count12.ToString() + " Address1 is required. \r\n");
                    }

                    // Only the length is checked for Address1; its characters are HTML-encoded
                    // later instead of being validated.
                    if (!string.IsNullOrEmpty(item.Address1))
                    {
                        if (item.Address1.Length > 55)
                        {
                            isValidMaxLength = false;

                            returnResult.Append(count12.ToString() + " Address1 must be less than 55 Characters.\r\n");
                        }                        
                    }

                    if (!string.IsNullOrEmpty(item.Address2))
                    {
                        if (item.Address2.Length > 55)
                        {
                            isValidMaxLength = false;

                            returnResult.Append(count12.ToString() + " Address2 must be less than 55 Characters.\r\n");
                        }
                    }

                    if (!string.IsNullOrEmpty(item.Description))
                    {
                        if (item.Description.Length > 55)
                        {
                            isValidMaxLength = false;

                            returnResult.Append(count12.ToString() + " Description must be less than 55 Characters.\r\n");
                        }
                    }
                    if (string.IsNullOrEmpty(item.Country))
                    {
                        returnResult.Append(count12.ToString() + " Country is required. \r\n");
                    }
                    if (string.IsNullOrEmpty(item.State))
                    {
                        returnResult.Append(count12.ToString() + " State is required. \r\n");
                    }
                    if (!string.IsNullOrEmpty(item.State))
                    {
                        if (intStateValidate == 0)
                        {
                            returnResult.Append(count12.ToString() + " State Provided does not belong to the selected country. \r\n");
                        }
                    }
                    if (string.IsNullOrEmpty(item.City))
                    {
                        returnResult.Append(count12.ToString() + " City is required. \r\n");
                    }
                    if (!string.IsNullOrEmpty(item.City))
                    {
                        if (intCityValidate == 0)
                        {
                            returnResult.Append(count12.ToString() + " City Provided does not belong to the selected state. \r\n");
                        }
                    }

                    if (!string.IsNullOrEmpty(item.ZipCode))
                    {
                        // Both conditions must hold: IsValidZipCode must accept the value and it
                        // must be exactly 6 characters. "56001" fails on length.
                        if (!CommanCls.IsValidZipCode(item.ZipCode) || item.ZipCode.Length != 6)
                        {
                            returnResult.Append(count12.ToString() + " Zip code should be 6 digits. \r\n");
                            isValidZipCode = false;
                        }
                        else
                        {
                            isValidZipCode = true;
                        }

                    }


                    if (!string.IsNullOrEmpty(item.MobileNumber) && !string.IsNullOrEmpty(item.Email) && CommanCls.IsPhoneNumber(item.MobileNumber) && CommanCls.IsValidEmail(item.Email))
                    {
                        // Encoding happens after the length checks, so encoded values can be
                        // longer than the limits checked above.
                        item.CustomerName = System.Net.WebUtility.HtmlEncode(item.CustomerName);
                        item.Address1 = System.Net.WebUtility.HtmlEncode(item.Address1);
                        item.Address2 = System.Net.WebUtility.HtmlEncode(item.Address2);
                        item.Description = System.Net.WebUtility.HtmlEncode(item.Description);
                        // Unlike the other overload, ZipCode is not among the required fields; an
                        // empty zip passes if the previous row's zip check did.
                        if (!string.IsNullOrEmpty(item.CustomerId) && !string.IsNullOrEmpty(item.CustomerName) && !string.IsNullOrEmpty(item.GSTIN) && !string.IsNullOrEmpty(item.CorporationCode) && !string.IsNullOrEmpty(item.DateOfEstablishment) && !string.IsNullOrEmpty(item.ContactPerson) && !string.IsNullOrEmpty(item.MobileNumber) && !string.IsNullOrEmpty(item.Email) && !string.IsNullOrEmpty(item.Address1) && !string.IsNullOrEmpty(item.Country) && !string.IsNullOrEmpty(item.State) && !string.IsNullOrEmpty(item.City) && intCountValidate == 0 && intCityValidate != 0 && intStateValidate != 0 && isValid)
                        {
                            if (isUniqueCode)
                            {
                                if (isValidMaxLength)
                                {
                                    if (isValidZipCode)
                                    {
                                        // BranchName, GSTIN, State and City are encoded inline;
                                        // DateOfEstablishment is written in its original
                                        // dd-MM-yyyy form.
                                        BatchXL.Append("<Rows> <CustomerId>" + item.CustomerId + "</CustomerId><BranchName>" + System.Net.WebUtility.HtmlEncode(item.BranchName) + "</BranchName><CustomerName>" + item.CustomerName + "</CustomerName><GSTIN>" + System.Net.WebUtility.HtmlEncode(item.GSTIN) + "</GSTIN><ContactPerson>" + item.ContactPerson + "</ContactPerson><CorporationCode>" + item.CorporationCode + "</CorporationCode><DateOfEstablishment>" + item.DateOfEstablishment + "</DateOfEstablishment><Email>" + item.Email + "</Email><MobileNumber>" + item.MobileNumber + "</MobileNumber><Description>" + item.Description + "</Description><Address1>" + item.Address1 + "</Address1><Address2>" + item.Address2 + "</Address2><State>" + System.Net.WebUtility.HtmlEncode(item.State) + "</State><City>" + System.Net.WebUtility.HtmlEncode(item.City) + "</City><PinCode>" + item.ZipCode + "</PinCode></Rows>");
                                        rowCount++;
                                    }
                                }
                            }
                        }
                    }
                }
                BatchXL.Append("</UploadCustomer>");

                string returnMessage = returnResult.ToString();
                // The error file is written only when at least one message exists and the import
                // has a positive id.
                if ((returnMessage != string.Empty) && (ImportId > 0))
                {
                    int noOfRows = customer.Count();
                    // The folder comes from the ErrorFile app setting and is joined to the file
                    // name without a separator, so the setting must end with one.
                    string dir = ConfigurationManager.AppSettings["ErrorFile"].ToString();
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }

                    // With fileName "cust_<stamp>_42.xlsx" and ImportId 42 the file is
                    // "cust_<stamp>_42.xlsx_42.txt".
                    string txtfile = fileName + "_" + ImportId.ToString() + ".txt";
                    
                    string filePath = dir + txtfile;

                    // CreateText overwrites an existing file of the same name. The messages are
                    // written between START and END markers that carry the local time.
                    StreamWriter OpenFile = System.IO.File.CreateText(filePath);
                    OpenFile.WriteLine("-------------------START-------------" + DateTime.Now.ToString());
                    OpenFile.WriteLine(returnMessage);
                    OpenFile.WriteLine("-------------------END-------------" + DateTime.Now.ToString());
                    OpenFile.Close();
                    ImportOracBAL objOracleImportBAL = new ImportOracBAL();
                    // The import record points at the error file and holds the total number of
                    // uploaded rows, not the number that passed.
                    objOracleImportBAL.UpdateImportData(fileName, UserId, filePath, noOfRows, ImportId, ClsOracleDataBase.getConnection());
                }
            }
            catch (Exception ex)
            {
                // Errors are logged but not rethrown, so the caller gets whatever BatchXL holds;
                // after a mid-loop failure that text has no closing tag and rowCount is short,
                // which leads to the "0" summary.
                CommanCls.logerrors("CustomerMasterApiController", "GetXmlPath", ex);
            }
            // Returns the XML text, not a path, despite the method name.
            return BatchXL.ToString();
        }

        /// <summary>
        /// Saves uploaded files under ~/ImportFiles/ with a GUID and the current day added to each
        /// name, and returns the last saved file name. Files with server-executable extensions, as
        /// decided by CommanCls.IsServerExecutable, are skipped.
        /// </summary>
        [HttpPost]
        [Route("PostFile")]
        public string PostFile()
        {
            try
            {
                string dir = HttpContext.Current.Server.MapPath("~/ImportFiles/");


                // File.Exists returns false for a directory path, so CreateDirectory runs on every
                // request; it does nothing when the folder already exists.
                if (!File.Exists(dir))
                {
                    var dirpath = dir;
                    Directory.CreateDirectory(dirpath);
                }

                string outputFileName = null;
                var httpRequest = HttpContext.Current.Request;
                if (httpRequest.Files.Count > 0)
                {
                    List<string> filePaths = new List<string>();
                    foreach (string file in httpRequest.Files)
                    {
                        HttpPostedFile postedFile = httpRequest.Files[file];

                        //Get FileName
                        string fileName = Path.GetFileNameWithoutExtension(postedFile.FileName);

                        //file extension
                        string extension = Path.GetExtension(postedFile.FileName);
                        // A skipped file does not change outputFileName, so a request holding only
                        // such files returns null.
                        if (CommanCls.IsServerExecutable(extension))
                        {
                            continue;
                        }

                        //new file path with date appended
                        string outputFileName1 = fileName + "_" + Guid.NewGuid().ToString() + "_" + (DateTime.Now.ToString("dd-MM-yyyy")) + extension;


                        // "cust.xlsx" is saved as "cust_<guid>_dd-MM-yyyy.xlsx"; the GUID keeps
                        // two uploads of the same name on the same day from overwriting each
                        // other.
                        var filePath = HttpContext.Current.Server.MapPath("~/ImportFiles/" + outputFileName1);
                        postedFile.SaveAs(filePath);



                        filePaths.Add(filePath);
                        outputFileName = outputFileName1;

                    }

                }
                // Only the name is returned, not the full path; with several files, the last one
                // wins.
                return outputFileName;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "PostFile", ex);
                // Failures come back as the text "Something went wrong" with a success status, so
                // callers must check the returned string.
                return "Something went wrong";
            }
        }



        /// <summary>
        /// Registers an uploaded file as a CustomerMaster import for the user, then returns that
        /// user's CustomerMaster import list, which includes the new entry.
        /// </summary>
        [Route("GetAndInsertImportFileData")]
        [HttpGet]
        public IHttpActionResult GetAndInsertImportFileData(string userId, string fileName)
        {
            try
            {
                ImportOracBAL objOraBAL = new ImportOracBAL();
                int Id = objOraBAL.InsertImportData(fileName, userId, "CustomerMaster", null, null, null);

                DataTable dt = objOraBAL.GetImportFileData(userId, "CustomerMaster");
                return Ok(dt);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "GetAndInsertImportFileData", ex);
                throw ex;
            }
        }


        /// <summary>
        /// Returns the customer rows used for export for the given user.
        /// </summary>
        [HttpGet]
        [Route("GetCustomerMasterExport")]
        public IHttpActionResult GetCustomerMasterExport(string Userid)
        {
            try
            {
                List<CustomerModel> ListCustomer = new List<CustomerModel>();
                CustomerMasterOrclBAL objOracleCustomerMaster = new CustomerMasterOrclBAL();
                ListCustomer = objOracleCustomerMaster.GetCustomerMasterExport(Userid);
                return Ok(ListCustomer);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "GetCustomerMasterExport", ex);
                throw ex;
            }
        }

        /// <summary>
        /// GLMS save path; like SaveCustomerMasterDetails, it replies with the posted object.
        /// </summary>
        [HttpPost]
        [Route("SaveCustomerMasterDetailsGlms")]
        public IHttpActionResult SaveCustomerMasterDetailsGlms(CustomerModel objcustomer)
        {
            try
            {
                CustomerMasterOrclBAL objOracleCustomerMaster = new CustomerMasterOrclBAL();
                CustomerModel Result = objOracleCustomerMaster.SaveCustomerMasterDetailsGlms(objcustomer);
                return Ok(objcustomer);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "SaveCustomerMasterDetails", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Reads each uploaded certificate file, adds the certificate to the current user's
        /// personal store and returns its thumbprint. With several files, the thumbprint of the
        /// last one is returned; with none, the result is empty.
        /// </summary>
        [HttpPost]
        [Route("PostFileSignature")]
        public string PostFileSignature()
        {
            try
            {
                // The ThumbprintPath folder is created if needed, but the certificate is put in
                // the certificate store rather than saved there.
                string dir = ConfigurationManager.AppSettings["ThumbprintPath"];
                string result = "";


                if (!File.Exists(dir))
                {
                    var dirpath = dir;
                    Directory.CreateDirectory(dirpath);
                }

                var httpRequest = HttpContext.Current.Request;
                if (httpRequest.Files.Count > 0)
                {
                    List<string> filePaths = new List<string>();
                    foreach (string file in httpRequest.Files)
                    {
                        HttpPostedFile postedFile = httpRequest.Files[file];
                        dir = dir + postedFile.FileName;

                        Stream S1 = postedFile.InputStream;
                        // The whole upload stream is read into memory to build the certificate;
                        // the cast to int limits it to int.MaxValue bytes.
                        int Len = (int)S1.Length;
                        byte[] imgData = new byte[Len];
                        Len = S1.Read(imgData, 0, Len);
                        S1.Close();

                        byte[] tmp = imgData;
                        // X509Certificate2 parses the raw bytes; content that is not a certificate
                        // throws, which is logged and rethrown.
                        X509Certificate2 cert = new X509Certificate2(tmp);
                        result = cert.Thumbprint;
                        // The parameterless X509Store is the current user's My store; MaxAllowed
                        // together with ReadWrite lets Add run.
                        X509Store store = new X509Store();
                        store.Open(OpenFlags.MaxAllowed | OpenFlags.ReadWrite);
                        store.Add(cert);
                        store.Close();
                    }

                }
                return result;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "PostFileSignature", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Open to unauthenticated callers. Lets a user pick a certificate from the current user's
        /// store and returns its validity dates, serial number, issuer, thumbprint and an expiry
        /// flag.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        [Route("extractThumbPrint")]
        public ExtractDscData extractThumbPrint()
        {
            try
            {
                ExtractDscData extractDscData = new ExtractDscData();
                // This constructor opens the My store of the current user, read-only;
                // IncludeArchived also lists archived certificates.
                X509Store x509Store = new X509Store(StoreLocation.CurrentUser);
                x509Store.Open(OpenFlags.IncludeArchived);
                X509Certificate2Collection collection = new X509Certificate2Collection();


                var x509certificate2EnumeratorForDsc = x509Store.Certificates.GetEnumerator();
                while (x509certificate2EnumeratorForDsc.MoveNext())
                {
                    X509Certificate2 x509 = x509certificate2EnumeratorForDsc.Current;
                    collection.Add(x509);
                }

                // SelectFromCollection shows a Windows selection dialog on the machine running
                // this code; one certificate can be picked.
                X509Certificate2Collection SignerCerts = X509Certificate2UI.SelectFromCollection(collection, "Select Certificate", "select certificate to extract Thumb print.", X509SelectionFlag.SingleSelection);
                // Cancelling leaves the collection empty, so SignerCerts[0] throws and the catch
                // logs and rethrows.
                X509Certificate2 objSigner = (X509Certificate2)SignerCerts[0];
                // Dates are month-first (MM-dd-yyyy), unlike the dd-MM-yyyy used in the import
                // checks: day 05 of month 03 becomes "03-05-yyyy".
                extractDscData.startDate = objSigner.NotBefore.ToString("MM-dd-yyyy");
                extractDscData.endDate = objSigner.NotAfter.ToString("MM-dd-yyyy");
                extractDscData.certificateNumber = objSigner.SerialNumber;
                extractDscData.certificateIssuer = objSigner.Issuer;
                extractDscData.certificateThumbPrint = objSigner.Thumbprint;
                // 0 while NotAfter is still later than the local time, 1 once the certificate has
                // expired.
                extractDscData.IsDSCExpire = objSigner.NotAfter > DateTime.Now ? 0 : 1;
                x509Store.Close();
                return extractDscData;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "extractThumbPrint", ex);
                throw ex;
            }

        }

        /// <summary>
        /// Returns the districts for a state LGD code through GetDistrictCodeList1.
        /// </summary>
        [HttpGet]
        [Route("GetDistrictCodeList")]
        public IHttpActionResult GetDistrictCodeList(string statelgdcode)
        {
            try
            {
                List<custdistrictlist> Listdistrict = new List<custdistrictlist>();
                CustomerMasterOrclBAL objOraclecustlist = new CustomerMasterOrclBAL();
                Listdistrict = objOraclecustlist.GetDistrictCodeList1(statelgdcode);
                return Ok(Listdistrict);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "GetDistrictCodeList", ex);
                throw;
            }
        }
        /// <summary>
        /// Returns the state list through GetStateCodeList1.
        /// </summary>
        [HttpGet]
        [Route("GetStateCodeList")]
        public IHttpActionResult GetStateCodeList()
        {
            try
            {
                List<custstatelist> ListState = new List<custstatelist>();
                CustomerMasterOrclBAL objOraclecustlist = new CustomerMasterOrclBAL();
                ListState = objOraclecustlist.GetStateCodeList1();
                return Ok(ListState);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "GetStateCodeList", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the schemes the BAL lists for the given customer.
        /// </summary>
        [HttpGet]
        [Route("GetSchemeNameList")]
        public IHttpActionResult GetSchemeNameList(string custId)
        {
            try
            {
                List<Schemelist> Listscheme = new List<Schemelist>();
                CustomerMasterOrclBAL objOraclecustlist = new CustomerMasterOrclBAL();
                Listscheme = objOraclecustlist.GetSchemeNameList(custId);
                return Ok(Listscheme);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "GetSchemeNameList", ex);
                throw;
            }
        }
        /// <summary>
        /// Saves each uploaded DSC certificate file into the ThumbprintPath folder under a GUID-
        /// and date-suffixed name and returns the full path of the last saved file, or an empty
        /// string when none were posted.
        /// </summary>
        [HttpPost]
        [Route("PostDscCertificate")]
        public string PostDscCertificate()
        {
            string result = "";
            try
            {
                string dir = ConfigurationManager.AppSettings["ThumbprintPath"];

                if (!File.Exists(dir))
                {
                    var dirpath = dir;
                    Directory.CreateDirectory(dirpath);
                }

                string outputFileName = null;
                var httpRequest = HttpContext.Current.Request;
                if (httpRequest.Files.Count > 0)
                {
                    List<string> filePaths = new List<string>();
                    foreach (string file in httpRequest.Files)
                    {
                        HttpPostedFile postedFile = httpRequest.Files[file];
                        //Get FileName
                        string fileName = Path.GetFileNameWithoutExtension(postedFile.FileName);

                        //file extension
                        string extension = Path.GetExtension(postedFile.FileName);

                        //new file path with date appended
                        string outputFileName1 = fileName + "_" + Guid.NewGuid().ToString() + "_" + (DateTime.Now.ToString("dd-MM-yyyy")) + extension;
                        // The folder setting is joined straight to the file name, so it must end
                        // with a path separator.
                        result = dir + outputFileName1;
                        postedFile.SaveAs(result);


                        filePaths.Add(result);
                        outputFileName = outputFileName1;

                    }

                }
                return result;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "PostDscCertificate", ex);
                throw;
            }

        }

        /// <summary>
        /// Saves the posted signatories through the BAL and returns its result.
        /// </summary>
        [HttpPost]
        [Route("SaveDscDetails")]
        public IHttpActionResult SaveDscDetails(List<signatories> objSign)
        {
            try
            {
                CustomerMasterOrclBAL objOracleCustomerMaster = new CustomerMasterOrclBAL();
                var result = objOracleCustomerMaster.SaveDscDetails(objSign);
                return Ok(result);
            }

            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "SaveDscDetails", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the stored signatories of the edited customer.
        /// </summary>
        [HttpGet]
        [Route("GetDsc")]
        public IHttpActionResult GetDsc(string editedcustId)
        {

            try
            {
                CustomerMasterOrclBAL objOracleCustomerMaster = new CustomerMasterOrclBAL();
                List<signatories> Result = objOracleCustomerMaster.GetDsc(editedcustId);
                return Ok(Result);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "GetDsc", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Deletes one signatory by id and returns the BAL's result string.
        /// </summary>
        [HttpGet]
        [Route("DeleteSignatoryById")]
        public IHttpActionResult DeleteSignatoryById(string DscSignatoryId)
        {
            try
            {
                CustomerMasterOrclBAL objOracleCustomerMaster = new CustomerMasterOrclBAL();
                string Result = objOracleCustomerMaster.DeleteSignatoryById(DscSignatoryId);
                return Ok(Result);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "DeleteSignatoryById", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the DSC file status of a customer and whether the approve option should be
        /// shown. showApproveDSC is 1 only when the workflow has a row whose stage is not Approved,
        /// Rejected or Inserted.
        /// </summary>
        [HttpGet]
        [Route("GetDscFileStatus")]
        public IHttpActionResult GetDscFileStatus(string Customerid, string userid)
        {
            try
            {
                CustomerMasterOrclBAL objOracleCustomerMaster = new CustomerMasterOrclBAL();
                Int64 DSCEnrollPriId = 0;
                // The BAL returns the status text and sets DSCEnrollPriId through ref; if it stays
                // 0, the workflow XML carries no modulePrimaryKey.
                string Result = objOracleCustomerMaster.GetDscFileStatus(Customerid,ref DSCEnrollPriId);
                clsEncr objEncr = new clsEncr();
                List<approveRejectWorkflow> appRejWorkflow = new List<approveRejectWorkflow>();
                
                
                approveRejectWorkflow appRejWorkflow1 = new approveRejectWorkflow();
                appRejWorkflow1.aproveReject = "";
                appRejWorkflow1.moduleName = "DSCEnroll";
                appRejWorkflow1.modulePrimaryKey = DSCEnrollPriId;
                appRejWorkflow1.userId = Convert.ToInt32(objEncr.DecryptStringAES(userid));
                // The BAL call above receives Customerid still encrypted; the workflow entry needs
                // the decrypted integer, as does userid.
                appRejWorkflow1.customerId = Convert.ToInt32(objEncr.DecryptStringAES(Customerid));
                appRejWorkflow.Add(appRejWorkflow1);
                ImportOracBAL objOraBAL = new ImportOracBAL();

                // "get" runs GetWorkFlowStatus; the empty aproveReject means only a status lookup
                // is wanted.
                DataTable dt  = getApproveRejectWorkflow(appRejWorkflow, "get");
                int showApproveDSC = 1;
                if(dt.Rows.Count != 0)
                {
                    // A finished or just-inserted stage hides the approve option; any other stage
                    // name leaves it at 1.
                    if (dt.Rows[0]["WORKFLOWSTAGENAME"].ToString() == "Approved" || dt.Rows[0]["WORKFLOWSTAGENAME"].ToString() == "Rejected" || dt.Rows[0]["WORKFLOWSTAGENAME"].ToString() == "Inserted")
                    {
                        showApproveDSC = 0;
                    }
                }
                else
                {
                    // No workflow row at all also hides the option.
                    showApproveDSC = 0;
                }
                
                // An anonymous object carrying the status text and the 0 or 1 flag.
                return Ok(new { status = Result, showApproveDSC = showApproveDSC });
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "DeleteSignatoryById", ex);
                throw ex;
            }
        }

        [HttpGet]
        [Route("GetSchemeDetailsFromPFMSAPI")]
        public IHttpActionResult GetSchemeDetailsFromPFMSAPI(string sc)
        {
            try
            {
                return Ok("");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "GetSchemeDetailsFromPFMSAPI", ex);
                throw;
            }
        }

        [HttpGet]
        [Route("ValidateIFSCPFMS")]
        public IHttpActionResult ValidateIFSCPFMS (string ifsc)
        {
            try
            {
                return Ok(1);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterApiController", "ValidateIFSCPFMS", ex);
                throw;
            }
        }
        /// <summary>
        /// Expires the DSCEnroll token of a customer's file for the user. key arrives as the
        /// encrypted customer id and is reused, first for the decrypted customer id and then for
        /// the file id from the sftp record.
        /// </summary>
        [Route("ExpireTocken")]
        [HttpPost]
        public IHttpActionResult ExpireTocken(string userId, string key)
        {
            try
            {
                clsEncr objEncr = new clsEncr();
                ImportOracBAL objOraclieImportBAL = new ImportOracBAL();
                key = objEncr.DecryptStringAES(key);
                DataTable dt = objOraclieImportBAL.getSftpDetails(key, "DSCEnroll");
                // As in ApproveRejectDSC, only the first sftp row is read; an empty result throws
                // here.
                key = dt.Rows[0]["fileId"].ToString();
                string userIdIndex = objEncr.DecryptStringAES(userId);
                dt = new DataTable();

                OracleCommand cmdGetImprtData = new OracleCommand();
                // Both the decrypted user id and the file id are bound as Int32 parameters.
                cmdGetImprtData.Parameters.Add("p_userId", OracleDbType.Int32).Value = userIdIndex;
                cmdGetImprtData.Parameters.Add("p_key", OracleDbType.Int32).Value = key;
                cmdGetImprtData.Parameters.Add("p_moduleName", OracleDbType.Varchar2).Value = "DSCEnroll";

                // The procedure's result table is discarded; success replies with an empty string.
                ClsOracleDataBase.GetDataTable("ExpireToken", cmdGetImprtData, "");
                return Ok("");
            }
            catch (Exception ex)
            {

                CommanCls.logerrors("CustomerMasterApiController", "ExpireTocken", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Completes DSC approval for a signed file. If checkToken returns a row for the user and
        /// file, the workflow is advanced with "A", the customer's DSC is approved, the sftp status
        /// is set to the new stage and, once the stage is "Approved", the XML is copied to the
        /// replica folder. Replies 1 when a token row was found, otherwise 0.
        /// </summary>
        [Route("GetTocken")]
        [HttpPost]
        public IHttpActionResult GetTocken(string userId,string key)
        {
            clsEncr objEncr = new clsEncr();
            ImportOracBAL objOraclieImportBAL = new ImportOracBAL();
            key = objEncr.DecryptStringAES(key);
            DataTable dt = objOraclieImportBAL.getSftpDetails(key, "DSCEnroll");
            key = dt.Rows[0]["fileId"].ToString();
            // Called with an empty message id and path and customer id 0, so it passes only the
            // user and file to checkToken; the registering call in ApproveRejectDSC supplies those
            // details.
            DataTable dtToken = GetTocken(userId, key, "", "DSCEnroll","",0);
            if(dtToken.Rows.Count != 0)
            {
                List<approveRejectWorkflow> appRejWorkflow = new List<approveRejectWorkflow>();
                approveRejectWorkflow appRejWorkflow1 = new approveRejectWorkflow();
                appRejWorkflow1.aproveReject = "A";
                appRejWorkflow1.moduleName = "DSCEnroll";
                appRejWorkflow1.modulePrimaryKey = Convert.ToInt64(key);
                appRejWorkflow1.userId = Convert.ToInt32(objEncr.DecryptStringAES(userId));
                appRejWorkflow1.customerId = Convert.ToInt32(dtToken.Rows[0]["customerid"].ToString());
                appRejWorkflow.Add(appRejWorkflow1);

                string mivivoXmlfilePath = dtToken.Rows[0]["mivivoXmlfilePath"].ToString();
                string messageId = dtToken.Rows[0]["messageId"].ToString();

                // The workflow runs first because its stage name drives both the sftp status
                // update and the copy decision below.
                DataTable dtWorkFlow = getApproveRejectWorkflow(appRejWorkflow, "appRej");

                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_customerId", OracleDbType.Varchar2).Value = dtToken.Rows[0]["customerid"].ToString();
                cmd.Parameters.Add("v_approveReject", OracleDbType.Varchar2).Value = "A";
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // Approves the DSC on the customer record; the customer id comes from the token
                // row, not from the request.
                DataTable dtCust = ClsOracleDataBase.GetDataTable("UDPAPPROVEREJECTDSC", cmd, "CustomerMaster");

                // The file id is converted to Int32 here, while ApproveRejectDSC passes Int64 to
                // the same method.
                objOraclieImportBAL.updateSftpdetailsDsc(dtWorkFlow.Rows[0]["workFlowStageName"].ToString(), Convert.ToInt32(key));

                if (dtWorkFlow.Rows[0]["WorkflowStageName"].ToString() == "Approved")
                {
                    // The target name is the replica folder, a backslash, then "DSCEnroll" glued
                    // to the file name: dsc_123.xml is copied as DSCEnrolldsc_123.xml. File.Copy
                    // throws if that file already exists, and this action has no catch to log it.
                    File.Copy(mivivoXmlfilePath, ConfigurationManager.AppSettings["sftpReplicaFolder"].ToString() + "\\" + "DSCEnroll" + Path.GetFileName(mivivoXmlfilePath));
                }
            }
            // Any exception in this action reaches the client unlogged, since it has no try block.
            return Ok(dtToken.Rows.Count == 0 ? 0 : 1);
        }

        /// <summary>
        /// Calls the checkToken procedure with the decrypted user id, the file key, the message id,
        /// the module, the XML path and the customer id, and returns its table. ApproveRejectDSC
        /// calls it with full details when a file is approved; the GetTocken action calls it with
        /// empty details to look a token up.
        /// </summary>
        public DataTable GetTocken(string userId,string key,string messageId,string moduleName,string mivivoXmlfilePath,int customerId)
        {
            try
            {
                clsEncr objEncr = new clsEncr();
                string userIdIndex = objEncr.DecryptStringAES(userId);
                DataTable dt;

                OracleCommand cmdGetImprtData = new OracleCommand();
                // userId must arrive encrypted; it is decrypted here, so callers pass the value
                // exactly as received.
                cmdGetImprtData.Parameters.Add("p_userId", OracleDbType.Int32).Value = userIdIndex;
                cmdGetImprtData.Parameters.Add("p_key", OracleDbType.Int32).Value = key;
                cmdGetImprtData.Parameters.Add("p_messageId", OracleDbType.Varchar2).Value = messageId;
                cmdGetImprtData.Parameters.Add("p_moduleName", OracleDbType.Varchar2).Value = moduleName;
                cmdGetImprtData.Parameters.Add("p_mivivoXmlfilePath", OracleDbType.Varchar2).Value = mivivoXmlfilePath;
                cmdGetImprtData.Parameters.Add("p_customerId", OracleDbType.Int32).Value = customerId;
                // Unlike most procedure calls in this class, no RefCursor output parameter is
                // added here; GetDataTable is called with an empty third argument.
                dt = ClsOracleDataBase.GetDataTable("checkToken", cmdGetImprtData, "");
                return dt;
            }
            catch (Exception ex)
            {

                CommanCls.logerrors("CustomerMasterApiController", "GetTocken", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Decrypts the state and district LGD codes and returns the message the ValidateDSCLGDCode
        /// procedure gives for that pair.
        /// </summary>
        [Route("ValidateDSCLGDCode")]
        [HttpGet]
        public IHttpActionResult ValidateDSCLGDCode(string StateLGDCode,string DistrictLGDCode)
        {
            try
            {
                clsEncr objEncr = new clsEncr();
                StateLGDCode = objEncr.DecryptStringAES(StateLGDCode);
                DistrictLGDCode = objEncr.DecryptStringAES(DistrictLGDCode);
                DataTable dt = new DataTable();
                OracleCommand cmdGetImprtData = new OracleCommand();
                // Both decrypted codes must be integers; anything else throws FormatException,
                // which is logged and rethrown.
                cmdGetImprtData.Parameters.Add("p_StateLGDCode", OracleDbType.Int32).Value = Convert.ToInt32(StateLGDCode);
                cmdGetImprtData.Parameters.Add("p_DistrictLGDCode", OracleDbType.Int32).Value = Convert.ToInt32(DistrictLGDCode);
                cmdGetImprtData.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("ValidateDSCLGDCode", cmdGetImprtData, "");
                // Only the message of the first row is returned; an empty result throws here.
                return Ok(dt.Rows[0]["message"].ToString());
            }
            catch (Exception ex)
            {

                CommanCls.logerrors("CustomerMasterApiController", "ValidateDSCLGDCode", ex);
                throw ex;
            }
        }
    }
}
