/*
 * Serves the authenticated HTTP endpoints for maintaining users: listing and editing users, roles,
 * ULB and customer lookups, password and token updates, bulk authorisation, and file upload and
 * download. Most actions write an information log step, create a new business-layer object (mostly
 * UserMasterOrclBAL) and return its result through Ok; on failure they log the error and rethrow
 * it. Bulk import is the one area with its own logic. UploadUser and UploadUserfromService first
 * check the header names against a fixed list. A GetXmlPath overload then validates each row, runs
 * Oracle lookup procedures and builds an <UploadUser> XML document of accepted rows. The rowCount
 * field links these steps: GetXmlPath increments it for each accepted row, and the batch goes to
 * fnUploadUser only when rowCount equals the number of input rows.
 */
using LMSBankApi.DAL;
using LMSBankApi.DTOs;
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Security;
using System.Web;
using System.Web.Http;
using System.Web.Http.Results;

namespace LMSBankApi.Controllers
{

    /// <summary>
    /// The class-level [Authorize] means every action needs an authenticated caller, and all routes
    /// sit under api/UserMasterApi. The business-layer fields are assigned a new instance inside
    /// each action before that action uses them, so no action reads a value another action left
    /// behind. The exception is rowCount, which GetXmlPath writes and the upload actions read
    /// straight afterwards on the same instance.
    /// </summary>
    [RoutePrefix("api/UserMasterApi")]
    [Authorize]
    public class UserMasterApiController : ApiController
    {
        SqlCommand cmd;
        /// <summary>
        /// UserMasterBAL instance used by registration, email validation and the bank/corporate
        /// listing; each of those actions creates a new one before calling it.
        /// </summary>
        UserMasterBAL _Objuser;
        ManageAccess _ManageAccessObj;
        RoleBAL _roleObj;
        UserCustomer _userCustObj;
        /// <summary>
        /// Number of rows GetXmlPath has appended to the upload XML. It starts at zero, is only
        /// ever incremented, and is compared with the input row count right after one GetXmlPath
        /// call.
        /// </summary>
        int rowCount;
        /// <summary>
        /// Oracle-backed user business object. Most actions assign a new UserMasterOrclBAL here at
        /// their start rather than reusing one.
        /// </summary>
        UserMasterOrclBAL userMasterOrcl;
        string items = "-1";
        /// <summary>
        /// Paged, filtered and sorted user listing. Every query value, including the optional
        /// CreatedDate, is forwarded unchanged to UserMasterOrclBAL.GetUserData. The controller
        /// does not parse PageNo or PageSize and does not interpret flag or SortOrder, so their
        /// meaning is decided in that layer. A failure is logged under this action's name and
        /// rethrown to the Web API pipeline.
        /// </summary>
        [HttpGet]
        [Route("GetUserData")]
        public IHttpActionResult GetUserData(string id, string loginUserId, string PageNo, string PageSize, string UserName, string Email, string Mobile, string UserType, string CreatedBy, Nullable<DateTime> CreatedDate, string RequestType, string Status, string SortOrder, string flag)
        {
            List<UserModel> lstUser = new List<UserModel>();
            try
            {
                CommanCls.informationLog("UserMasterApiController", "GetUserData", "Get User Data", "Step 1");
                userMasterOrcl = new UserMasterOrclBAL();
                lstUser = userMasterOrcl.GetUserData(id, loginUserId, PageNo, PageSize, UserName, Email, Mobile, UserType, CreatedBy, CreatedDate, RequestType, Status, SortOrder, flag);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "GetUserData", ex);
                throw ex;
            }
            return Ok(lstUser);
        }

        /// <summary>
        /// Forwards id and flag to GetEditedUserData and returns its list. The empty list created
        /// first is replaced on success; on failure the error is logged and rethrown, so the caller
        /// never receives that empty default.
        /// </summary>
        [HttpGet]
        [Route("GetEditedUserData")]
        public IHttpActionResult GetEditedUserData(string id, string flag)
        {
            List<UserModel> lstUser = new List<UserModel>();
            try
            {
                CommanCls.informationLog("UserMasterApiController", "GetEditedUserData", "Get Edited User Data", "Step 1");
                userMasterOrcl = new UserMasterOrclBAL();
                lstUser = userMasterOrcl.GetEditedUserData(id, flag);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "GetEditedUserData", ex);
                throw ex;
            }
            return Ok(lstUser);
        }

        /// <summary>
        /// Sends a stored file back as a download. The stream from the business layer is copied
        /// completely into memory, so the whole file is held as a byte array before the response is
        /// built. The reply is a 200 with Content-Disposition set to attachment, naming the
        /// requested file, and the generic application/octet-stream type. When no stream comes
        /// back, the reply is still a 200 whose body is the text "not found" rather than a 404, so
        /// clients must inspect the body.
        /// </summary>
        [HttpGet]
        [Route("DownloadUserFile")]
        public async Task<IHttpActionResult> GetFileAsync(string filename)
        {
            try
            {
                UserMasterOrclBAL beneficiaryVerificationOrclBAL = new UserMasterOrclBAL();
                var stream = beneficiaryVerificationOrclBAL.GetFileStreamAsync(filename);
                if (stream != null)
                {
                    var response = new HttpResponseMessage(HttpStatusCode.OK);
                    // The copy finishes inside the using block, so the byte array is taken before
                    // the MemoryStream is disposed. ByteArrayContent then owns that array, not the
                    // stream.
                    using (var memoryStream = new MemoryStream())
                    {
                        await stream.CopyToAsync(memoryStream);
                        byte[] data = memoryStream.ToArray();
                        response.Content = new ByteArrayContent(data);
                    }

                    response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                    {
                        FileName = filename
                    };
                    response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

                    var result = ResponseMessage(response);

                    return result;
                }
                else
                {
                    return Ok("not found");
                }

            }
            catch (Exception ex)
            {
                // Any failure is wrapped in a new Exception that carries the original as
                // InnerException. Unlike most actions here, nothing is written to the error log
                // first.
                throw new Exception("An error occured while accessing the file", ex);
            }
        }

        /// <summary>
        /// Returns the designation list from UserMasterOrclBAL and takes no input. A failure is
        /// logged and rethrown with a bare throw, which keeps the original stack trace.
        /// </summary>
        [HttpGet]
        [Route("GetDesignationList")]
        public IHttpActionResult GetDesignationList()
        {
            try
            {
                CommanCls.informationLog("ULBMasterController", "GetDesignationList", "Get Designation List", "Step 1");
                UserMasterOrclBAL userMasterOrclBAL = new UserMasterOrclBAL();
                List<EmpDesignation> lstDegs = userMasterOrclBAL.GetDesignationList();
                return Ok(lstDegs);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ULBMasterController", "GetULBList", ex);
                throw;
            }
        }
        /// <summary>
        /// Same pattern as GetDesignationList but returns EmpGrade entries from GetGradeList.
        /// </summary>
        [HttpGet]
        [Route("GetGradeList")]
        public IHttpActionResult GetGradeList()
        {
            try
            {
                CommanCls.informationLog("ULBMasterController", "GetGradeList", "Get Grade List", "Step 1");
                UserMasterOrclBAL userMasterOrclBAL = new UserMasterOrclBAL();
                List<EmpGrade> lstGrades = userMasterOrclBAL.GetGradeList();
                return Ok(lstGrades);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ULBMasterController", "GetULBList", ex);
                throw;
            }
        }

        /// <summary>
        /// Saves every uploaded file into the folder named by the UserFileUpload app setting and
        /// writes one audit log line per saved file. Files whose extension
        /// CommanCls.IsServerExecutable flags are skipped without any message. The return value is
        /// the generated name of the last file saved. It is null when the request had no files or
        /// every file was skipped, so a caller sending several files learns only one name.
        /// </summary>
        [HttpPost]
        [Route("PostUserFile")]
        public string PostUserFile()
        {
            try
            {
                string filename = null;
                string originalFilename = null;
                string filepath = null;
                // Files are read from HttpContext.Current.Request rather than from a bound
                // parameter, so this action relies on the ASP.NET host and declares no parameters.
                HttpRequest request = HttpContext.Current.Request;
                if (request.Files.Count > 0)
                {
                    List<string> docfiles = new List<string>();
                    // Enumerating request.Files yields the form field keys, and each key is used
                    // to fetch its HttpPostedFile.
                    foreach (string file in request.Files)
                    {
                        HttpPostedFile postedFile = request.Files[file];
                        // Extract the filename from the posted file
                        string uploadedFileName = Path.GetFileNameWithoutExtension(postedFile.FileName);
                        originalFilename = postedFile.FileName;
                        string extension = Path.GetExtension(postedFile.FileName);
                        if (CommanCls.IsServerExecutable(extension))
                        {
                            continue;
                        }
                        // The generated name keeps the original base name and extension and
                        // inserts a new GUID and the local date. For example, report.pdf becomes
                        // report_<guid>_dd-MM-yyyy.pdf. Because of the GUID, uploading the same
                        // file again never overwrites the earlier copy.
                        filename = uploadedFileName + "_" + Guid.NewGuid().ToString() + "_" + DateTime.Now.ToString("dd-MM-yyyy") + extension;
                        // Path.Combine joins the configured folder and the generated name. Nothing
                        // here creates that folder, so it must already exist when SaveAs runs.
                        filepath = Path.Combine(System.Configuration.ConfigurationManager.AppSettings["UserFileUpload"], filename);
                        postedFile.SaveAs(filepath);

                        // Get additional file details
                        string savedFileName = originalFilename;
                        int fileSize = postedFile.ContentLength;
                        string fileType = postedFile.ContentType;
                        // The audit time is UTC in a sortable yyyy-MM-dd HH:mm:ss form, while the
                        // date in the file name is the local date.
                        string uploadTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                        string ipAddress = HttpContext.Current?.Request.UserHostAddress;
                        // Check if request is forwarded through a proxy
                        string forwardedIP = HttpContext.Current?.Request.Headers["X-Forwarded-For"];
                        // X-Forwarded-For can list several addresses separated by commas. When the
                        // header is present, its first entry replaces UserHostAddress in the audit
                        // line.
                        if (!string.IsNullOrEmpty(forwardedIP))
                        {
                            ipAddress = forwardedIP.Split(',').FirstOrDefault(); // Take the first IP from the list
                        }
                        // Falls back to the literal "Anonymous" when the current HttpContext user
                        // is missing or not authenticated.
                        string userIdentity = (HttpContext.Current.User?.Identity?.IsAuthenticated == true)
                                                 ? HttpContext.Current.User.Identity.Name
                                                 : "Anonymous";
                        // Prepare audit message
                        string auditMessage = $"File Uploaded | Name: {savedFileName} | Original Name: {uploadedFileName} | size: {fileSize} bytes | Type : {fileType} | Uploaded At: {uploadTime} | IP Address : {ipAddress} | Uploaded By: {userIdentity}";

                        // Log the file upload event
                        CommanCls.informationLog("UserMasterApiController", "PostUserFile", auditMessage, "174");
                    }
                }
                return filename;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "PostUserFile", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the UserCreatedUpdated records that GetCreatedNUpdatedUserMaster produces for
        /// the given user id. Both the shape of the list and its filtering are decided in the
        /// business layer.
        /// </summary>
        [HttpGet]
        [Route("GetCreatedNUpdatedUserMaster")]
        public IHttpActionResult GetCreatedNUpdatedUserMaster(string userId)
        {
            List<UserCreatedUpdated> lstUser = new List<UserCreatedUpdated>();
            try
            {
                CommanCls.informationLog("UserMasterApiController", "GetCreatedNUpdatedUserMaster", "Get Created N Updated User Master", "Step 1");
                userMasterOrcl = new UserMasterOrclBAL();
                lstUser = userMasterOrcl.GetCreatedNUpdatedUserMaster(userId);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "GetCreatedNUpdatedUserMaster", ex);
                throw ex;
            }
            return Ok(lstUser);
        }
        /// <summary>
        /// Runs the supplied string through clsEncr.Decrypt and returns the plain result as the
        /// response body. The catch only rethrows, so errors reach the pipeline without an error
        /// log entry.
        /// </summary>
        [HttpGet]
        [Route("GetDecryptPassword")]
        public IHttpActionResult GetDecryptPassword(string password)
        {
            try
            {
                clsEncr cls = new clsEncr();
                string pwd = cls.Decrypt(password);
                return Ok(pwd);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Forwards UserId to UserMasterOrclBAL.GetRoleById and returns the RoleClass list it
        /// produces.
        /// </summary>
        [HttpGet]
        [Route("GetRoleByuserId")]
        public IHttpActionResult GetRoleByuserId(string UserId)
        {
            List<RoleClass> lstrole = new List<RoleClass>();
            try
            {
                CommanCls.informationLog("UserMasterApiController", "GetRoleByuserId", "Get Role By user Id", "Step 1");
                userMasterOrcl = new UserMasterOrclBAL();
                lstrole = userMasterOrcl.GetRoleById(UserId);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "GetRoleByuserId", ex);
                throw ex;
            }
            return Ok(lstrole);
        }
        /// <summary>
        /// Same shape as GetRoleByuserId, but calls GetOldRoleByuserId in the business layer.
        /// </summary>
        [HttpGet]
        [Route("GetOldRoleByuserId")]
        public IHttpActionResult GetOldRoleByuserId(string UserId)
        {
            List<RoleClass> lstrole = new List<RoleClass>();
            try
            {
                CommanCls.informationLog("UserMasterApiController", "GetOldRoleByuserId", "Get Old Role By user Id", "Step 1");
                userMasterOrcl = new UserMasterOrclBAL();
                lstrole = userMasterOrcl.GetOldRoleByuserId(UserId);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "GetOldRoleByuserId", ex);
                throw ex;
            }
            return Ok(lstrole);
        }
        /// <summary>
        /// The posted UserModel is passed to SaveUserMasterDetails and then replaced by the object
        /// that call returns. The response body is therefore whatever that method hands back, which
        /// need not match the posted values.
        /// </summary>
        [HttpPost]
        [Route("SaveUserMasterDetails")]
        public IHttpActionResult SaveUserMasterDetails(UserModel objuser)
        {
            try
            {
                CommanCls.informationLog("UserMasterApiController", "SaveUserMasterDetails", "Save User Master Details", "Step 1");
                userMasterOrcl = new UserMasterOrclBAL();
                objuser = userMasterOrcl.SaveUserMasterDetails(objuser);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "SaveUserMasterDetails", ex);
                throw ex;
            }
            return Ok(objuser);

        }

        /// <summary>
        /// Returns the ULB list for a user id. Unlike GetULBDetails below, this action writes an
        /// information log step first.
        /// </summary>
        [HttpGet]
        [Route("GetULBList")]
        public IHttpActionResult GetULBList(string userid)
        {
            try
            {
                CommanCls.informationLog("UserMasterApiController", "GetULBList", "Get ULB List", "Step 1");
                userMasterOrcl = new UserMasterOrclBAL();
                List<ULBListModel> lstuesrType = userMasterOrcl.GetULBList(userid);
                return Ok(lstuesrType);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "GetULBList", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns ULBDetailsDTO rows for the user id straight from the business layer; only
        /// failures are logged.
        /// </summary>
        [HttpGet]
        [Route("GetULBDetails")]
        public IHttpActionResult GetULBDetails(string userid)
        {
            try
            {
                userMasterOrcl = new UserMasterOrclBAL();
                List<ULBDetailsDTO> lstuesrType = userMasterOrcl.GetULBDetails(userid);
                return Ok(lstuesrType);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "GetULBDetails", ex);
                throw;
            }
        }
        /// <summary>
        /// Returns a single ULBChildResponse object for one ULB id rather than a list.
        /// </summary>
        [HttpGet]
        [Route("GetULBChildList")]
        public IHttpActionResult GetULBChildList(string ULBID)
        {
            try
            {
                CommanCls.informationLog("UserMasterApiController", "GetULBChildList", "Get ULB Child List", "Step 1");
                userMasterOrcl = new UserMasterOrclBAL();
                ULBChildResponse lstuesrType = userMasterOrcl.GetULBChildList(ULBID);
                return Ok(lstuesrType);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "GetULBList", ex);
                throw;
            }
        }

        /// <summary>
        /// Registration goes through UserMasterBAL, not the Oracle business class used by most
        /// other actions. Whatever UserRegisteration returns is converted to a string and stored in
        /// objsignup.UserId. The same model is then echoed back, so the client reads the outcome
        /// from UserId.
        /// </summary>
        [HttpPost]
        [Route("UserRegisteration")]
        public IHttpActionResult UserRegisteration(UserModel objsignup)
        {
            try
            {
                CommanCls.informationLog("UserMasterApiController", "UserRegisteration", "User Registeration", "Step 1");
                _Objuser = new UserMasterBAL();
                objsignup.UserId = _Objuser.UserRegisteration(objsignup).ToString();
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "UserRegisteration", ex);
                throw ex;
            }
            return Ok(objsignup);

        }

        /// <summary>
        /// Calls UserMasterBAL.fnValidateEmail for the given address. On success the response is an
        /// empty 200; on failure the error is logged and rethrown.
        /// </summary>
        public IHttpActionResult fnValidateEmailId(String emailId)
        {
            try
            {
                CommanCls.informationLog("UserMasterApiController", "fnValidateEmailId", "Validate Email Id", "Step 1");
                _Objuser = new UserMasterBAL();
                int data = _Objuser.fnValidateEmail(emailId);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "fnValidateEmailId", ex);
                throw;
            }
            return Ok();
        }

        /// <summary>
        /// Stores role access through ManageAccess.AddUserRoleAccessForAccount and echoes the
        /// posted object back. The string result of that call is kept only in a local variable.
        /// </summary>
        [HttpPost]
        [Route("AddUserRoleAccessForAccount")]
        public IHttpActionResult AddUserRoleAccessForAccount(UserRoleAccessClass postData)
        {
            try
            {
                CommanCls.informationLog("UserMasterApiController", "AddUserRoleAccessForAccount", "Add User Role Access For Account", "Step 1");
                string res = "";
                _ManageAccessObj = new ManageAccess();
                res = _ManageAccessObj.AddUserRoleAccessForAccount(postData);
                return Ok(postData);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "AddUserRoleAccessForAccount", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the Account list that ManageAccess.GetAcccountListForUserRole finds for the
        /// given numeric id.
        /// </summary>
        [HttpGet]
        [Route("GetAcccountListForUserRole")]
        public IHttpActionResult GetAcccountListForUserRole(int id)
        {
            try
            {
                CommanCls.informationLog("UserMasterApiController", "GetAcccountListForUserRole", "Get Acccount List For User Role", "Step 1");
                _ManageAccessObj = new ManageAccess();
                List<Account> lstAcc = new List<Account>();
                lstAcc = _ManageAccessObj.GetAcccountListForUserRole(id);
                return Ok(lstAcc);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "GetAcccountListForUserRole", ex);
                throw;
            }
        }

        /// <summary>
        /// Deletion is exposed as an HTTP GET. The id of the record to delete and the id of the
        /// user performing it go to DeleteUserMasterById, and the string it returns becomes the
        /// response body.
        /// </summary>
        [HttpGet]
        [Route("DeleteUserMasterById")]
        public IHttpActionResult DeleteUserMasterById(string id, string loggedinUserId)
        {
            try
            {
                CommanCls.informationLog("UserMasterApiController", "DeleteUserMasterById", "Delete User Master By Id", "Step 1");
                userMasterOrcl = new UserMasterOrclBAL();
                string lstUser = userMasterOrcl.DeleteUserMasterById(id, loggedinUserId);
                return Ok(lstUser);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "DeleteUserMasterById", ex);
                throw;
            }
        }

        /// <summary>
        ///Get Branch Users if UserType=1 or Corporate Users if UserType=2
        /// </summary>
        /// <param name="UserType">1 -> Branch User; 2-> Corporate User; else -> empty result</param>
        /// <returns> Return Branch User if User Type=1 , Corporate User if UserType=2 or else an empty list</returns>
        [Route("GetBankUserandCorporateUser")]
        [HttpGet]
        public IHttpActionResult GetBankUserandCorporateUser(string UserType)
        {
            List<UserModel> lstModel = new List<UserModel>();
            try
            {
                _Objuser = new UserMasterBAL();
                // UserType.Equals throws a NullReferenceException when the query parameter is
                // missing; that exception is logged and rethrown. The two if statements are
                // independent, but because "1" and "2" differ, at most one of them runs.
                if (UserType.Equals("1"))
                {
                    lstModel = _Objuser.GetBranch("branch");
                }
                if (UserType.Equals("2"))
                {
                    lstModel = _Objuser.GetCustomer("customer");
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "GetBankUserandCorporateUser", ex);
                throw;
            }
            return Ok(lstModel);
        }


        /// <summary>
        /// The local _userCustObj is a UserCustomerOrclBAL and hides the field of the same name
        /// inside this method. The customer list it returns goes straight into Ok.
        /// </summary>
        [Route("GetCustomerListForUser")]
        [HttpGet]
        public IHttpActionResult GetCustomerListForUser(string UserId)
        {
            try
            {
                CommanCls.informationLog("UserMasterApiController", "GetCustomerListForUser", "Get Customer List For User", "Step 1");
                UserCustomerOrclBAL _userCustObj = new UserCustomerOrclBAL();
                return Ok(_userCustObj.GetCustomerListForUser(UserId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "GetCustomerListForUser", ex);
                throw;
            }
        }
        /// <summary>
        /// Passes the posted UserCustomerList to UserCustomerOrclBAL.AddUpadateUserCustomer and
        /// returns that method's result directly.
        /// </summary>
        [HttpPost]
        [Route("AddUpadateUserCustomer")]
        public IHttpActionResult AddUpadateUserCustomer(UserCustomerList _userCust)
        {
            try
            {
                CommanCls.informationLog("UserMasterApiController", "AddUpadateUserCustomer", "Add Upadate User Customer", "Step 1");
                UserCustomerOrclBAL _userCustObj = new UserCustomerOrclBAL();
                return Ok(_userCustObj.AddUpadateUserCustomer(_userCust));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "AddUpadateUserCustomer", ex);
                throw;
            }
        }


        /// <summary>
        /// Interactive bulk import. Every comma-separated header name must appear in lstColumns
        /// exactly as written. List.Contains compares case-sensitively and nothing is trimmed, so
        /// "firstname" or " LastName" fails. Only unknown names are caught; a header list that
        /// leaves out a column still passes. The response text starts with a colour word (Red,
        /// Green or Orange) before the first comma, followed by an HTML-formatted summary and
        /// per-row messages.
        /// </summary>
        [Route("UploadUser")]
        [HttpPost]
        public IHttpActionResult UploadUser(List<UploadUser> uploadUsers, string headerColumns, string UserId)
        {
            clsEncr clsEncr = new clsEncr();
            // headerColumns arrives AES-encrypted. Decryption happens before the try block, so a
            // malformed value throws without the error log entry the later catch would write.
            string decryptHeaderColumns = clsEncr.DecryptStringAES(headerColumns);

            string returnCheck = string.Empty;
            string status = string.Empty;
            bool validateReturn = true;
            StringBuilder returnResult = new StringBuilder();
            List<string> lstColumns = new List<string>();
            lstColumns.Add("FirstName");
            lstColumns.Add("MiddleName");
            lstColumns.Add("LastName");
            lstColumns.Add("Password");
            lstColumns.Add("Gender");
            lstColumns.Add("BirthDate");
            lstColumns.Add("EmailId");
            lstColumns.Add("MobileNumber");
            lstColumns.Add("OtherNumber");
            lstColumns.Add("TransactionLimit");
            lstColumns.Add("Role");
            lstColumns.Add("UserType");
            lstColumns.Add("BankCorpUser");
            lstColumns.Add("BranchUser");
            StringBuilder errorColumns = new StringBuilder();
            // Split keeps empty entries. A trailing comma therefore produces an empty name, which
            // is not in lstColumns and fails the header check.
            var strarr = decryptHeaderColumns.Split(',');

            foreach (var item in strarr)
            {
                if (!lstColumns.Contains(item))
                {
                    validateReturn = false;
                    errorColumns.Append(item + ", ");
                }
            }
            try
            {
                if (validateReturn)
                {
                    // GetXmlPath appends per-row messages to returnResult through ref and
                    // increments rowCount for each accepted row. It always returns at least
                    // <UploadUser></UploadUser>, so this length check passes whenever it returns.
                    var returnFlag = GetXmlPath(uploadUsers, ref returnResult);
                    if (returnFlag.Length > 0)
                    {
                        userMasterOrcl = new UserMasterOrclBAL();
                        // The batch is all-or-nothing: fnUploadUser runs only when every input row
                        // was appended. For example, 5 rows with one failure give rowCount 4, so
                        // returnCheck becomes "0" and nothing is sent to the database.
                        if (uploadUsers.Count() == rowCount)
                            returnCheck = userMasterOrcl.fnUploadUser(returnFlag, UserId);
                        else
                            returnCheck = "0";

                        // returnCheck is compared as text with the input count. With 5 rows, "0"
                        // gives "Red 0/5", "5" gives "Green 5/5", and any other value such as "3"
                        // gives "Orange 3/5" with a pointer to the failure details that follow.
                        if (returnCheck == "0")
                            status = "Red,<br/> Records 0/" + uploadUsers.Count.ToString() + " imported, Please see below details for Failed records ,<br/> <b>Import Summary</b> <br/>";
                        else if (returnCheck == uploadUsers.Count.ToString())
                            status = "Green,<br/> Records " + returnCheck + "/" + uploadUsers.Count.ToString() + " imported,<br/>";
                        else
                            status = "Orange,<br/> Records " + returnCheck + "/" + uploadUsers.Count.ToString() + " imported, Please see below details for Failed records,<br/> <b>Import Summary</b> <br/>";
                    }
                    // The status is inserted at position 0 so that it comes before the per-row
                    // messages GetXmlPath already appended.
                    returnResult.Insert(0, status);
                }
                else
                {
                    // The unknown header names are listed, each followed by ", ", for example
                    // "Phone, Fax, ". No row is validated in this case.
                    returnResult.Append("Red,<br/> 0 Column " + errorColumns.ToString() + " does not belong to the table ,<br/>");
                }
            }
            catch (Exception ex)
            {
                // Errors here are logged and not rethrown. The client still gets a 200 with
                // whatever returnResult held at that point, which may lack the status line.
                CommanCls.logerrors("UserMasterApiController", "UploadUser", ex);
            }
            return Ok(returnResult);
        }

      

        /// <summary>
        /// Validates each uploaded row and builds the XML document sent to fnUploadUser. A row's
        /// fate depends on three flags. validateData is reset for each row and covers required
        /// fields, formats and database lookups. valid covers the length and character checks on
        /// names and email. rowResult marks rows with a repeated email. A row is appended, and
        /// rowCount incremented, only when all three hold. Every message is prefixed with the row
        /// number and ends in an HTML line break.
        /// </summary>
        public string GetXmlPath(List<UploadUser> users, ref StringBuilder returnResult)
        {
            // count starts at 1 and is incremented before any message is written, so the first
            // data row is reported as 2, the second as 3, and so on.
            int count = 1;
            int mailCount = 0;
            bool rowResult;
            bool valid = true;
            StringBuilder resultantString = new StringBuilder();

            OracleCommand lst1 = new OracleCommand();

            try
            {
                resultantString.Append("<UploadUser>");
                foreach (UploadUser item in users)
                {
                    rowResult = true;
                    count++;
                    bool validateData = true;
                    string usertypeid = string.Empty;
                    string custid = string.Empty;
                    string branchUserId = string.Empty;


                    #region Firstname
                    // An empty FirstName clears validateData. A non-null FirstName is also limited
                    // to 40 characters and must pass CommanCls.AphaNumeric, and failing either of
                    // those clears valid instead. A 40-character name passes, while a 41-character
                    // one gets the "less than 40" message.
                    if (string.IsNullOrEmpty(item.FirstName))
                    {
                        validateData = false;
                        returnResult.Append(count.ToString() + " FirstName is required. <br/>");
                    }
                    if (item.FirstName != null)
                    {
                        if (item.FirstName.Length > 40)
                        {
                            valid = false;
                            returnResult.Append(count.ToString() + " FirstName must be less than 40 Characters.. <br/>");
                        }
                        if (!CommanCls.AphaNumeric(item.FirstName))
                        {
                            returnResult.Append(count.ToString() + " Please provide a valid FirstName.<br/>");
                            valid = false;
                        }
                    }
                    #endregion

                    #region Middlename
                    // MiddleName is optional; only a non-null value is checked for length and
                    // characters, and failing either check clears valid.
                    if (item.MiddleName != null)
                    {
                        if (item.MiddleName.Length > 40)
                        {
                            valid = false;
                            returnResult.Append(count.ToString() + " MiddleName must be less than 40 Characters.. <br/>");
                        }
                        if (!CommanCls.AphaNumeric(item.MiddleName))
                        {
                            returnResult.Append(count.ToString() + " Please provide a valid MiddleName.<br/>");
                            valid = false;
                        }
                    }
                    #endregion
                    #region lastname
                    // Same rules as FirstName: required, at most 40 characters, and checked with
                    // AphaNumeric.
                    if (string.IsNullOrEmpty(item.LastName))
                    {
                        validateData = false;
                        returnResult.Append(count.ToString() + " LastName is required. <br/>");
                    }
                    if (item.LastName != null)
                    {
                        if (item.LastName.Length > 40)
                        {
                            valid = false;
                            returnResult.Append(count.ToString() + " LastName must be less than 40 Characters.. <br/>");
                        }
                        if (!CommanCls.AphaNumeric(item.LastName))
                        {
                            returnResult.Append(count.ToString() + " Please provide a valid LastName.<br/>");
                            valid = false;
                        }
                    }
                    #endregion
                    #region Gender
                    // Gender must be "male" or "female" in any letter case, because ToLower makes
                    // "MALE" and "Female" valid. An empty string fails the required check and also
                    // reaches the second check, so it produces two messages.
                    if (string.IsNullOrEmpty(item.Gender))
                    {
                        validateData = false;
                        returnResult.Append(count.ToString() + " Gender is required. <br/>");
                    }
                    if (item.Gender != null)
                    {
                        if (item.Gender.ToLower() != "male" && item.Gender.ToLower() != "female")
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " Please provide a valid Gender. <br/>");
                        }
                    }
                    #endregion
                    #region Password
                    // Length must be 8 to 16 characters inclusive. An 8-character value passes and
                    // a 17-character value fails. No content rules apply here; the value is
                    // encrypted later, just before it is written to the XML.
                    if (string.IsNullOrEmpty(item.Password))
                    {
                        validateData = false;
                        returnResult.Append(count.ToString() + " Password is required. <br/>");
                    }
                    if (!string.IsNullOrEmpty(item.Password))
                    {
                        if (item.Password.Length < 8)
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " Password must be Minimum of 8 characters. <br/>");
                        }
                        if (item.Password.Length > 16)
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " Password must be Maximum of 16 characters. <br/>");
                        }
                    }
                    #endregion
                    #region BirthDate
                    // The outcome comes from TryParseExact with the dd-MM-yyyy format, en-GB
                    // culture and no style flags. "05-03-1990" passes. "5-3-1990", "05/03/1990",
                    // "31-02-1990" and values with surrounding spaces all fail.
                    if (string.IsNullOrEmpty(item.BirthDate))
                    {
                        validateData = false;
                        returnResult.Append(count.ToString() + " BirthDate is required. <br/>");
                    }
                    if (!string.IsNullOrEmpty(item.BirthDate))
                    {
                        String pattern = "(((0|1)[0-9]|2[0-9]|3[0-1])-(0[1-9]|1[0-2])-((19|20)\\d\\d))$";

                        Regex reg = new Regex(pattern);
                        bool matches = reg.IsMatch(item.BirthDate.Trim());
                        DateTime dDate;
                        matches = DateTime.TryParseExact(item.BirthDate, "dd-MM-yyyy", new System.Globalization.CultureInfo("en-GB", true), System.Globalization.DateTimeStyles.None, out dDate);
                        if (!matches)
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " Birth Date provided is not in the DD-MM-YYYY Format. <br/>");
                        }
                    }
                    #endregion
                    #region EmailId
                    // EmailId must pass CommanCls.IsValidEmail and stay within 40 characters. A
                    // format failure clears validateData, while a length failure clears valid.
                    if (string.IsNullOrEmpty(item.EmailId))
                    {
                        validateData = false;
                        returnResult.Append(count.ToString() + " EmailId is required. <br/>");
                    }
                    if (!string.IsNullOrEmpty(item.EmailId))
                    {
                        if (!CommanCls.IsValidEmail(item.EmailId))
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " Email must be in Correct Format. <br/>");
                        }
                        if (item.EmailId.Length > 40)
                        {
                            valid = false;
                            returnResult.Append(count.ToString() + " EmailId must be less than 40 Characters. <br/>");
                        }

                    }
                    // Rows whose EmailId occurs more than once in the batch (exact, case-sensitive
                    // match) increase mailCount. Once mailCount exceeds 1, the row is marked
                    // through rowResult and left out of the XML, while its remaining checks still
                    // run and report.
                    if (!string.IsNullOrEmpty(item.EmailId))
                    {
                        var occurence = from a in users
                                        where a.EmailId == item.EmailId
                                        select new { a.EmailId };
                        if (occurence.Count() > 1)
                        {
                            mailCount++;
                            if (mailCount > 1)
                            {
                                rowResult = false;
                                returnResult.Append(count.ToString() + " EmailId already Exists.<br>");
                            }
                        }
                    }
                    // UDPCheckExistEmail returns a cursor. Any returned row means the address is
                    // already stored, which fails the row.
                    if (!string.IsNullOrEmpty(item.EmailId))
                    {
                        DataTable lst = new DataTable();
                        lst1 = new OracleCommand();
                        lst1.Parameters.Add("v_Email", OracleDbType.Varchar2).Value = item.EmailId;
                        lst1.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        lst = ClsOracleDataBase.GetDataTable("UDPCheckExistEmail", lst1, "CheckExistEmail");
                        if (lst.Rows.Count > 0)
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " EmailId already exists. <br/>");
                        }
                    }
                    #endregion
                    #region MobileNumber
                    // A mobile number must pass IsPhoneNumber and be exactly 10 characters long. A
                    // value failing both checks adds the same message twice.
                    if (string.IsNullOrEmpty(item.MobileNumber))
                    {
                        validateData = false;
                        returnResult.Append(count.ToString() + " MobileNumber is required. <br/>");
                    }
                    if (!string.IsNullOrEmpty(item.MobileNumber))
                    {

                        if (!CommanCls.IsPhoneNumber(item.MobileNumber))
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " Mobile Number must be 10 digits. <br/>");
                        }
                        if (item.MobileNumber.Length != 10)
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " Mobile Number must be 10 digits. <br/>");
                        }

                    }
                    // OtherNumber is optional. When present, it goes through the same two checks
                    // as MobileNumber, each with its own message.
                    if (!string.IsNullOrEmpty(item.OtherNumber))
                    {

                        if (!CommanCls.IsPhoneNumber(item.OtherNumber))
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " Alternative Mobile Number must digit. <br/>");
                        }
                        if (item.OtherNumber.Length != 10)
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " Alternative Mobile Number must be 10 digits. <br/>");
                        }

                    }

                    // UDPUserMOBILEEXISTS returns a scalar, and exactly 1 means the number is
                    // taken. A null result converts to 0 through Convert.ToInt32 and counts as
                    // free.
                    if (!string.IsNullOrEmpty(item.MobileNumber))
                    {
                        lst1 = new OracleCommand();
                        lst1.Parameters.Add("v_Mobile", OracleDbType.Varchar2).Value = item.MobileNumber;
                        lst1.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        var returnmobile = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPUserMOBILEEXISTS", lst1));
                        if (returnmobile == 1)
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " Mobile Number already exists. <br/>");
                        }
                    }
                    #endregion
                    #region TransactionLimit
                    // TransactionLimit is optional. The regex flags any character other than a
                    // digit or '.', so "2500.50" passes and "2,500" fails. Values longer than 15
                    // characters also fail.
                    if (!string.IsNullOrEmpty(item.TransactionLimit))
                    {
                        if (Regex.IsMatch(item.TransactionLimit, "[^0-9.]"))
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " Transaction Limit should accept only Number. <br/>");
                        }
                        if (item.TransactionLimit.Length > 15)
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " Transaction Limit must be 15 digits. <br/>");
                        }
                    }
                    #endregion
                    #region Role
                    // Role is looked up by name with UDPIsRoleExists, and a scalar of 0 means
                    // unknown. The name itself, not an id, is what later goes into the XML.
                    if (string.IsNullOrEmpty(item.Role))
                    {
                        validateData = false;
                        returnResult.Append(count.ToString() + " Role is required. <br/>");
                    }
                    if (!string.IsNullOrEmpty(item.Role))
                    {
                        lst1 = new OracleCommand();
                        lst1.Parameters.Add("v_Role", OracleDbType.Varchar2).Value = item.Role;
                        lst1.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        var returnrole = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPIsRoleExists", lst1));
                        if (returnrole == 0)
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " Role does not belong to the table. <br/>");
                        }
                    }
                    #endregion
                    #region UserType
                    if (string.IsNullOrEmpty(item.UserType))
                    {
                        validateData = false;
                        returnResult.Append(count.ToString() + " UserType is required. <br/>");
                    }
                    // The label is matched case-insensitively. "bank user" maps to 1 with customer
                    // and branch ids "0". "corporate user" maps to 2 and needs BankCorpUser
                    // resolved to a customer id. "branch user" maps to 3 and needs BranchUser
                    // resolved to a branch id. Any other text fails the row, and the id strings
                    // stay empty.
                    if (!string.IsNullOrEmpty(item.UserType))
                    {
                        if (item.UserType.ToLower() == "bank user")
                        {
                            usertypeid = "1";
                            custid = "0";
                            branchUserId = "0";
                        }
                        else if (item.UserType.ToLower() == "corporate user")
                        {
                            usertypeid = "2";
                            branchUserId = "0";
                            if (string.IsNullOrEmpty(item.BankCorpUser))
                            {
                                validateData = false;
                                returnResult.Append(count.ToString() + " Bank Corporate User is required. <br/>");
                            }
                            if (!string.IsNullOrEmpty(item.BankCorpUser))
                            {
                                lst1 = new OracleCommand();
                                lst1.Parameters.Add("v_CustomerName", OracleDbType.Varchar2).Value = item.BankCorpUser;
                                lst1.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                                // The scalar is turned into text, and "0" signals that no customer
                                // has that name, which fails the row.
                                custid = ClsOracleDataBase.ExecuteScalar("UDPGetCustIdByCustomerName", lst1).ToString();
                                if (custid == "0")
                                {
                                    validateData = false;
                                    returnResult.Append(count.ToString() + " Please enter correct Bank Corporate User. <br/>");
                                }
                            }
                        }
                        else if (item.UserType.ToLower() == "branch user")
                        {
                            usertypeid = "3";
                            custid = "0";
                            if (string.IsNullOrEmpty(item.BranchUser))
                            {
                                validateData = false;
                                returnResult.Append(count.ToString() + " BranchUser is required. <br/>");
                            }
                            if (!string.IsNullOrEmpty(item.BranchUser))
                            {
                                lst1 = new OracleCommand();
                                // Searches by branch name: the flag is the fixed value "Branch"
                                // and the branch code is sent as an empty string. A result of "0"
                                // fails the row.
                                lst1.Parameters.Add("v_Flag", OracleDbType.Varchar2).Value = "Branch";
                                lst1.Parameters.Add("v_BranchName", OracleDbType.Varchar2).Value = item.BranchUser;
                                lst1.Parameters.Add("v_BranchCode", OracleDbType.Varchar2).Value = "";
                                lst1.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                                branchUserId = ClsOracleDataBase.ExecuteScalar("UDPGetBranchIdByBranchName", lst1).ToString();
                                if (branchUserId == "0")
                                {
                                    validateData = false;
                                    returnResult.Append(count.ToString() + " Please enter correct Branch User. <br/>");
                                }
                            }
                        }
                        else
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " Please enter correct UserType. <br/>");
                        }
                    }


                    #endregion
                    // Only rows passing both validateData and valid are built. Gender had to be
                    // male or female to get here, so the ternary stores M for male and F for
                    // female.
                    if (validateData)
                    {
                        if (valid)
                        {
                            string utype = string.Empty;
                            string gender = string.Empty;
                            clsEncr enc = new clsEncr();
                            if (!string.IsNullOrEmpty(item.Gender))
                            {
                                gender = item.Gender.ToLower() == "male" ? "M" : "F";
                            }
                            // The password is encrypted with clsEncr.Encrypt, and only that output
                            // goes into the XML.
                            string password = enc.Encrypt(item.Password);

                            if (rowResult)
                            {
                                // One <Rows> element per accepted row. BirthDate is rewritten from
                                // dd-MM-yyyy to yyyy-MM-dd, so 05-03-1990 becomes 1990-03-05. This
                                // ParseExact uses the same format and culture as the earlier
                                // TryParseExact, which already accepted the string.
                                // TransactionLimit is written under the element name Transaction.
                                resultantString.Append(
                                    "<Rows> <FirstName>" +
                                    item.FirstName +
                                    "</FirstName>" +
                                    "<MiddleName>" +
                                    item.MiddleName +
                                    "</MiddleName>" +
                                    "<LastName>" +
                                    item.LastName +
                                    "</LastName>" +
                                    "<Password>" +
                                    password +
                                    "</Password>" +
                                    "<Gender>" +
                                    gender +
                                    "</Gender>" +
                                    "<BirthDate>" +
                                    DateTime.ParseExact(item.BirthDate, "dd-MM-yyyy", new System.Globalization.CultureInfo("en-GB", true)).ToString("yyyy-MM-dd") +
                                    "</BirthDate>" +
                                    "<EmailId>" +
                                    item.EmailId +
                                    "</EmailId>" +
                                    "<MobileNumber>" +
                                    item.MobileNumber +
                                    "</MobileNumber>" +
                                    "<OtherNumber>" +
                                    item.OtherNumber +
                                    "</OtherNumber>" +
                                    "<Transaction>" +
                                    item.TransactionLimit +
                                    "</Transaction>" +
                                    "<Role>" +
                                    item.Role +
                                    "</Role>" +
                                    "<UserType>" +
                                    usertypeid +
                                    "</UserType>" +
                                    "<BankCorpUser>" +
                                    custid +
                                    "</BankCorpUser>" +
                                    "<BranchUser>" +
                                    branchUserId +
                                    "</BranchUser></Rows>"
                                    );
                                // Counts appended rows for the caller, which compares this total
                                // with the number of input rows.
                                rowCount++;
                            }
                        }
                    }
                }

                // The closing tag is added after the loop. An exception in the loop is logged and
                // rethrown, so the caller never receives partial XML from this overload.
                resultantString.Append("</UploadUser>");
                return resultantString.ToString();
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "GetXmlPath", ex);
                throw;
            }
        }

        /// <summary>
        /// Checks whether an email, mobile number or login is already in use for a user. UserId,
        /// Email and Mobile arrive AES-encrypted and are decrypted with DecryptStringAES. Email and
        /// Mobile are then encrypted again with clsEncr.Encrypt, and userLogin is encrypted the
        /// same way without an AES step, so the procedure receives Encrypt output. There is no
        /// try/catch: a non-numeric decrypted UserId makes Convert.ToInt32 throw a FormatException
        /// with no error log entry. The integer from UDPISEMAILMOBILEEXISTS is returned as it is.
        /// </summary>
        [Route("UDPISMOBILEEXISTS")]
        [HttpGet]
        public IHttpActionResult UDPISMOBILEEXISTS(string UserId, string Email, string Mobile,string userLogin)
        {
            CommanCls.informationLog("UserMasterApiController", "UDPISMOBILEEXISTS", "Check Mobile Exists", "Step 1");
            string result = string.Empty;
            clsEncr clsEncr = new clsEncr();
            string EncUserId = clsEncr.DecryptStringAES(UserId);
            string EncEmail = clsEncr.DecryptStringAES(Email);
            string EncMobile = clsEncr.DecryptStringAES(Mobile);
            OracleCommand lstcom = new OracleCommand();
            OracleCommand lstobj = new OracleCommand();
            lstcom.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(EncUserId);
            lstcom.Parameters.Add("v_Email", OracleDbType.NVarchar2).Value =clsEncr.Encrypt(EncEmail);
            lstcom.Parameters.Add("v_Mobile", OracleDbType.NVarchar2).Value = clsEncr.Encrypt(EncMobile);
            lstcom.Parameters.Add("v_Userlogin", OracleDbType.NVarchar2).Value = clsEncr.Encrypt(userLogin);
            lstcom.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            CommanCls.informationLog("UserMasterApiController", "UDPISMOBILEEXISTS", " SP UDPISEMAILMOBILEEXISTS Exe", "Step 2");
            int returnData = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPISEMAILMOBILEEXISTS", lstcom));
            CommanCls.informationLog("UserMasterApiController", "UDPISMOBILEEXISTS", "End UDPISMOBILEEXISTS method", "Step 3 End");
            return Ok(returnData);
        }

        /// <summary>
        /// Edit-mode check that sends UserId and the mobile number in plain form to
        /// UDPISMOBILEEXISTS and returns its integer. There is no try/catch here either, so errors
        /// are not logged by this action.
        /// </summary>
        [Route("fnIsMobileExistsEditMode")]
        [HttpGet]
        public IHttpActionResult fnIsMobileExistsEditMode(int UserId, string Mobile)
        {
            CommanCls.informationLog("UserMasterApiController", "fnIsMobileExistsEditMode", "Check Mobile Exists in Edit Mode", "Step 1");
            string result = string.Empty;
            OracleCommand lstcom = new OracleCommand();
            lstcom.Parameters.Add("v_UserId", OracleDbType.Int32).Value = UserId;
            lstcom.Parameters.Add("v_Mobile", OracleDbType.NVarchar2).Value = Mobile;
            lstcom.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            CommanCls.informationLog("UserMasterApiController", "fnIsMobileExistsEditMode", " SP UDPISMOBILEEXISTS Exe", "Step 2");
            int returnData = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPISMOBILEEXISTS", lstcom));
            CommanCls.informationLog("UserMasterApiController", "fnIsMobileExistsEditMode", "End fnIsMobileExistsEditMode method", "Step 3 End");
            return Ok(returnData);
        }

        #region GetCustomerListForDropdown
        /// <summary>
        /// Returns the dropdown customer list that UserCustomerOrclBAL.GetCustomerListForDropdown
        /// builds from Id and UserId.
        /// </summary>
        [HttpGet]
        [Route("GetCustomerListForDropdown")]
        public IHttpActionResult GetCustomerListForDropdown(string Id, string UserId)
        {
            try
            {
                CommanCls.informationLog("UserMasterApiController", "GetCustomerListForDropdown", "Get Customer List For Dropdown", "Step 1");
                UserCustomerOrclBAL userCustomerOrcl = new UserCustomerOrclBAL();
                List<CustomerModel> lstCust = new List<CustomerModel>();
                CustomerMasterOrclBAL custObj = new CustomerMasterOrclBAL();
                lstCust = userCustomerOrcl.GetCustomerListForDropdown(Id, UserId);
                return Ok(lstCust);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "GetCustomerListForDropdown", ex);
                throw ex;
            }
        }
        #endregion
        #region UserMasterBulkAuthorize
        /// <summary>
        /// Through an HTTP GET, applies ReviewStatus and Status to the records named by
        /// UserMasterId on behalf of UserId. Success always returns an empty string; failures are
        /// logged and rethrown.
        /// </summary>
        [HttpGet]
        [Route("UserMasterBulkAuthorize")]
        public IHttpActionResult UserMasterBulkAuthorize(string UserId, string UserMasterId, string ReviewStatus, string Status)
        {
            try
            {
                CommanCls.informationLog("UserMasterApiController", "UserMasterBulkAuthorize", "Bulk Aythorize User Master", "Step 1");
                userMasterOrcl = new UserMasterOrclBAL();
                userMasterOrcl.UserMasterBulkAuthorize(UserId, UserMasterId, ReviewStatus, Status);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "UserMasterBulkAuthorize", ex);
                throw ex;
            }
            return Ok("");
        }

        /// <summary>
        /// POST variant that takes a whole list of UserModel objects and one AuthorizeStatus and
        /// delegates to UserMasterBulkAuthorize1. Only errors are logged; there is no information
        /// step.
        /// </summary>
        [HttpPost]
        [Route("BulkUserAuthorize")]
        public IHttpActionResult BulkUserAuthorize(List<UserModel> userList, string userID, string AuthorizeStatus)
        {
            try
            {
                userMasterOrcl = new UserMasterOrclBAL();
                userMasterOrcl.UserMasterBulkAuthorize1(userList, userID, AuthorizeStatus);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "BulkUserAuthorize", ex);
                throw ex;
            }
            return Ok("");
        }
        #endregion

        #region UpdateTokenInDb
        /// <summary>
        /// The to object binds from the query string. Only userName is AES-decrypted, and the
        /// decrypted value overwrites the bound one before UpdateTokenInDb runs. token is stored
        /// exactly as received. Success returns the text "Updated".
        /// </summary>
        [HttpGet]
        [Route("UpdateTokenInDb")]
        public IHttpActionResult UpdateTokenInDb([FromUri] to to)
        {
            try
            {
                CommanCls.informationLog("UserMasterApiController", "UpdateTokenInDb", "BUpdate Token In Db", "Step 1");
                clsEncr obj = new clsEncr();
                to.userName = obj.DecryptStringAES(to.userName);
                userMasterOrcl = new UserMasterOrclBAL();
                userMasterOrcl.UpdateTokenInDb(to.userName, to.token);
                return Ok("Updated");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "UpdateTokenInDb", ex);
                throw ex;
            }
        }
        #endregion
        /// <summary>
        /// Forwards the password and user id as received to fnUserPasswordExist and returns its
        /// result. Only failures are logged.
        /// </summary>
        [HttpGet]
        [Route("fnUserPasswordExist")]
        public IHttpActionResult fnUserPasswordExist(string Password, string UserId)
        {
            try
            {
                userMasterOrcl = new UserMasterOrclBAL();
                return Ok(userMasterOrcl.fnUserPasswordExist(Password, UserId));
            }
            catch (Exception ex)
            {

                CommanCls.logerrors("UserMasterApiController", "fnUserPasswordExist", ex);
                throw ex;
            }
        }
       
        /// <summary>
        /// Import driven by a stored import record (importId). Compared with UploadUser,
        /// headerColumns is plain text. The allowed headers include "Customer Name (Only for
        /// Government User)" and "AssociatedAccountNumber" instead of BankCorpUser and BranchUser.
        /// Validation uses the five-argument GetXmlPath, which can write an error file. The
        /// response holds only the row messages, with no colour status line, and errors are logged
        /// and rethrown rather than swallowed.
        /// </summary>
        [Route("UploadUserfromService")]
        [HttpPost]
        public IHttpActionResult UploadUserfromService(List<UploadUser> uploadUsers, string headerColumns, string UserId, string FileName, int importId)
        {
            // This local userMasterOrcl hides the field, and it is replaced by a new instance
            // again before fnUploadUser is called.
            UserMasterOrclBAL userMasterOrcl = new UserMasterOrclBAL();

            string returnCheck = string.Empty;
            string status = string.Empty;
            bool validateReturn = true;
            StringBuilder returnResult = new StringBuilder();
            List<string> lstColumns = new List<string>();
            lstColumns.Add("FirstName");
            lstColumns.Add("MiddleName");
            lstColumns.Add("LastName");
            lstColumns.Add("Password");
            lstColumns.Add("Gender");
            lstColumns.Add("BirthDate");
            lstColumns.Add("EmailId");
            lstColumns.Add("MobileNumber");
            lstColumns.Add("OtherNumber");
            lstColumns.Add("TransactionLimit");
            lstColumns.Add("Role");
            lstColumns.Add("UserType");
            lstColumns.Add("Customer Name (Only for Government User)");
            lstColumns.Add("AssociatedAccountNumber");
            StringBuilder errorColumns = new StringBuilder();
            // Applies the same exact, case-sensitive header check as UploadUser, but without
            // decrypting first.
            var strarr = headerColumns.Split(',');

            foreach (var item in strarr)
            {
                if (!lstColumns.Contains(item))
                {
                    validateReturn = false;
                    errorColumns.Append(item + ", ");
                }
            }
            try
            {
                if (validateReturn)
                {
                    var returnFlag = GetXmlPath(uploadUsers, ref returnResult, FileName, UserId, importId);
                    if (returnFlag.Length > 0)
                    {
                        userMasterOrcl = new UserMasterOrclBAL();
                        // Applies the same all-or-nothing rule as UploadUser. After a full upload,
                        // UpdateImportData records the file name, user and row count against
                        // importId. It passes a single space as the error-file path and a
                        // connection from ClsOracleDataBase.getConnection.
                        if (uploadUsers.Count() == rowCount)
                        {
                            returnCheck = userMasterOrcl.fnUploadUser(returnFlag, UserId);
                            ImportOracBAL import = new ImportOracBAL();
                            import.UpdateImportData(FileName, UserId, " ", uploadUsers.Count(), importId, ClsOracleDataBase.getConnection(), null);
                        }
                        else
                            returnCheck = "0";
                    }
                }
                else
                {
                    returnResult.Append("Red,<br/> 0 Column " + errorColumns.ToString() + " does not belong to the table ,<br/>");
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "UploadUserfromService", ex);
                throw;
            }
            return Ok(returnResult);
        }

        
        /// <summary>
        /// Service counterpart of GetXmlPath. Only validateData and rowResult decide whether a row
        /// is kept. The name length and character checks, the 16-character password cap, the
        /// 40-character email cap and the male/female restriction are absent here. Messages end
        /// with \r\n instead of &lt;br/&gt; because they are written to a text file. Exceptions are
        /// logged and not rethrown, so the method returns whatever XML was built so far, possibly
        /// without its closing tag.
        /// </summary>
        public  string GetXmlPath(List<UploadUser> users, ref StringBuilder returnResult, string fileName, string UserId, int ImportId)
        {
            // As in the other overload, the first data row is reported as 2.
            int count = 1;
            int mailCount = 0;
            bool rowResult;
            StringBuilder resultantString = new StringBuilder();
            OracleCommand lst1 = new OracleCommand();

            try
            {
                resultantString.Append("<UploadUser>");
                foreach (UploadUser item in users)
                {
                    rowResult = true;
                    count++;
                    bool validateData = true;
                    string usertypeid = string.Empty;
                    string custid = string.Empty;
                    string branchUserId = string.Empty;


                    #region Firstname
                    if (string.IsNullOrEmpty(item.FirstName))
                    {
                        validateData = false;
                        returnResult.Append(count.ToString() + " FirstName is required. \r\n");
                    }
                    #endregion

                    #region lastname
                    if (string.IsNullOrEmpty(item.LastName))
                    {
                        validateData = false;
                        returnResult.Append(count.ToString() + " LastName is required. \r\n");
                    }
                    #endregion
                    #region Gender
                    if (string.IsNullOrEmpty(item.Gender))
                    {
                        validateData = false;
                        returnResult.Append(count.ToString() + " Gender is required. \r\n");
                    }
                    #endregion
                    #region Password
                    if (string.IsNullOrEmpty(item.Password))
                    {
                        validateData = false;
                        returnResult.Append(count.ToString() + " Password is required. \r\n");
                    }
                    // Only the 8-character minimum applies to the password in this overload.
                    if (!string.IsNullOrEmpty(item.Password))
                    {
                        if (item.Password.Length < 8)
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " Password must be Minimum of 8 characters. \r\n");
                        }
                    }
                    #endregion
                    #region BirthDate
                    if (string.IsNullOrEmpty(item.BirthDate))
                    {
                        validateData = false;
                        returnResult.Append(count.ToString() + " BirthDate is required. \r\n");
                    }
                    // BirthDate must parse as dd-MM-yyyy under en-GB, but unlike the other
                    // overload it is written to the XML unchanged.
                    if (!string.IsNullOrEmpty(item.BirthDate))
                    {
                        String pattern = "(((0|1)[0-9]|2[0-9]|3[0-1])-(0[1-9]|1[0-2])-((19|20)\\d\\d))$";

                        Regex reg = new Regex(pattern);
                        bool matches = reg.IsMatch(item.BirthDate.Trim());
                        DateTime dDate;
                        matches = DateTime.TryParseExact(item.BirthDate, "dd-MM-yyyy", new System.Globalization.CultureInfo("en-GB", true), System.Globalization.DateTimeStyles.None, out dDate);
                        if (!matches)
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " Birth Date provided is not in the DD-MM-YYYY Format. \r\n");
                        }
                    }
                    #endregion
                    #region EmailId
                    if (string.IsNullOrEmpty(item.EmailId))
                    {
                        validateData = false;
                        returnResult.Append(count.ToString() + " EmailId is required. \r\n");
                    }
                    if (!string.IsNullOrEmpty(item.EmailId))
                    {
                        if (!CommanCls.IsValidEmail(item.EmailId))
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " Email must be in Correct Format. \r\n");
                        }

                    }
                    // Same batch-wide duplicate-email rule as the other overload: once mailCount
                    // exceeds 1, rowResult keeps the row out of the XML.
                    if (!string.IsNullOrEmpty(item.EmailId))
                    {
                        var occurence = from a in users
                                        where a.EmailId == item.EmailId
                                        select new { a.EmailId };
                        if (occurence.Count() > 1)
                        {
                            mailCount++;
                            if (mailCount > 1)
                            {
                                rowResult = false;
                                returnResult.Append(count.ToString() + " EmailId already Exists.\r\n");
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(item.EmailId))
                    {
                        DataTable lst = new DataTable();
                        lst1 = new OracleCommand();
                        lst1.Parameters.Add("v_Email", OracleDbType.Varchar2).Value = item.EmailId;
                        lst1.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        lst = ClsOracleDataBase.GetDataTable("UDPCheckExistEmail", lst1, "CheckExistEmail");
                        if (lst.Rows.Count > 0)
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " EmailId already exists. \r\n");
                        }
                    }
                    #endregion
                    #region MobileNumber
                    if (string.IsNullOrEmpty(item.MobileNumber))
                    {
                        validateData = false;
                        returnResult.Append(count.ToString() + " MobileNumber is required. \r\n");
                    }
                    if (!string.IsNullOrEmpty(item.MobileNumber))
                    {

                        // A single combined test: failing IsPhoneNumber or not having exactly 10
                        // characters produces one message.
                        if (!CommanCls.IsPhoneNumber(item.MobileNumber) || item.MobileNumber.Length != 10)
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " Mobile Number must be 10 digits. \r\n");
                        }

                    }
                    if (!string.IsNullOrEmpty(item.OtherNumber))
                    {

                        if (!CommanCls.IsPhoneNumber(item.OtherNumber))
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " Alternative Mobile Number must digit. \r\n");
                        }
                        if (item.OtherNumber.Length != 10)
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " Alternative Mobile Number must be 10 digits. \r\n");
                        }

                    }

                    if (!string.IsNullOrEmpty(item.MobileNumber))
                    {
                        lst1 = new OracleCommand();
                        lst1.Parameters.Add("v_Mobile", OracleDbType.Varchar2).Value = item.MobileNumber;
                        lst1.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        var returnmobile = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPUserMOBILEEXISTS", lst1));
                        if (returnmobile == 1)
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " Mobile Number already exists. \r\n");
                        }
                    }
                    #endregion
                    #region TransactionLimit
                    // Only digits are allowed here, so "2500.50" fails, and there is no length
                    // limit.
                    if (!string.IsNullOrEmpty(item.TransactionLimit))
                    {
                        if (Regex.IsMatch(item.TransactionLimit, "[^0-9]"))
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " Transaction Limit should accept only Number. \r\n");
                        }
                    }
                    #endregion
                    #region Role
                    if (string.IsNullOrEmpty(item.Role))
                    {
                        validateData = false;
                        returnResult.Append(count.ToString() + " Role is required. \r\n");
                    }
                    if (!string.IsNullOrEmpty(item.Role))
                    {
                        lst1 = new OracleCommand();
                        lst1.Parameters.Add("v_Role", OracleDbType.Varchar2).Value = item.Role;
                        lst1.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        var returnrole = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPIsRoleExists", lst1));
                        if (returnrole == 0)
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " Role does not belong to the table. \r\n");
                        }
                    }
                    #endregion
                    #region UserType
                    if (string.IsNullOrEmpty(item.UserType))
                    {
                        validateData = false;
                        returnResult.Append(count.ToString() + " UserType is required. \r\n");
                    }
                    if (!string.IsNullOrEmpty(item.UserType))
                    {
                        if (item.UserType.ToLower() == "bank user")
                        {
                            usertypeid = "1";
                            custid = "0";
                            branchUserId = "0";
                        }
                        else if (item.UserType.ToLower() == "government official")
                        {
                            // The second label here is "government official" rather than
                            // "corporate user". It still maps to user type 2 and resolves
                            // BankCorpUser to a customer id by name, where "0" fails the row.
                            usertypeid = "2";
                            branchUserId = "0";
                            if (string.IsNullOrEmpty(item.BankCorpUser))
                            {
                                validateData = false;
                                returnResult.Append(count.ToString() + " Bank Government User is required. \r\n");
                            }
                            if (!string.IsNullOrEmpty(item.BankCorpUser))
                            {
                                lst1 = new OracleCommand();
                                lst1.Parameters.Add("v_CustomerName", OracleDbType.Varchar2).Value = item.BankCorpUser;
                                lst1.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                                custid = ClsOracleDataBase.ExecuteScalar("UDPGetCustIdByCustomerName", lst1).ToString();
                                if (custid == "0")
                                {
                                    validateData = false;
                                    returnResult.Append(count.ToString() + " Please enter correct Bank Corporate User. \r\n");
                                }
                            }
                        }
                        else if (item.UserType.ToLower() == "branch user")
                        {
                            usertypeid = "3";
                            custid = "0";
                            if (string.IsNullOrEmpty(item.BranchUser))
                            {
                                validateData = false;
                                returnResult.Append(count.ToString() + " BranchUser is required. \r\n");
                            }
                            if (!string.IsNullOrEmpty(item.BranchUser))
                            {
                                lst1 = new OracleCommand();
                                lst1.Parameters.Add("v_Flag", OracleDbType.Varchar2).Value = "Branch";
                                lst1.Parameters.Add("v_BranchName", OracleDbType.Varchar2).Value = item.BranchUser;
                                lst1.Parameters.Add("v_BranchCode", OracleDbType.Varchar2).Value = "";
                                lst1.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                                // Uses UDPGetBranchIdByBranchNameForUser and reads the branchid
                                // column of the first returned row. No rows gives "0", which fails
                                // the row.
                                DataTable lst = ClsOracleDataBase.GetDataTable("UDPGetBranchIdByBranchNameForUser", lst1, "branch");
                                if (lst.Rows.Count > 0)
                                {
                                    branchUserId = lst.Rows[0]["branchid"].ToString();
                                }
                                else
                                { branchUserId = "0"; }
                                if (branchUserId == "0")
                                {
                                    validateData = false;
                                    returnResult.Append(count.ToString() + " Please enter correct Branch User. \r\n");
                                }
                            }
                        }
                        else
                        {
                            validateData = false;
                            returnResult.Append(count.ToString() + " Please enter correct UserType. \r\n");
                        }
                        // A null or whitespace-only account number skips this check. Otherwise
                        // CHECKACCOUNTNUMBER must return a row whose first column, read as text,
                        // equals custid. For a government official whose customer resolved to 42,
                        // the account must map to 42. For bank and branch users custid is "0", so
                        // the account must map to 0.
                        if (!string.IsNullOrEmpty(item.AssociatedAccountNumber?.Trim()))
                        {
                            if (!string.IsNullOrEmpty(item.AssociatedAccountNumber.Trim()))
                            {
                                DataTable lst = new DataTable();
                                lst1 = new OracleCommand();
                                lst1.Parameters.Add("v_AccountNumber", OracleDbType.Varchar2).Value = item.AssociatedAccountNumber;
                                lst1.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                                lst = ClsOracleDataBase.GetDataTable("CHECKACCOUNTNUMBER", lst1, "CheckExistEmail");
                                if (lst.Rows.Count == 0 || lst.Rows[0][0].ToString() != custid)
                                {
                                    validateData = false;
                                    returnResult.Append(count.ToString() + " Associated Account Number is not belong to provided Customer Name. \r\n");
                                }
                            }
                            else
                            {
                                validateData = false;
                                returnResult.Append(count.ToString() + " Associated Account Number is required. \r\n");
                            }
                        }
                    }
                    #endregion
                    // A row goes into the XML when validateData and rowResult both hold. Gender is
                    // only required in this overload, so any value other than "male" (in any case)
                    // is written as F.
                    if (validateData)
                    {
                        string utype = string.Empty;
                        string gender = string.Empty;
                        clsEncr enc = new clsEncr();
                        if (!string.IsNullOrEmpty(item.Gender))
                        {
                            gender = item.Gender.ToLower() == "male" ? "M" : "F";
                        }
                        string password = enc.Encrypt(item.Password);

                        if (rowResult)
                        {
                            // Status, FirstName, MiddleName and LastName pass through
                            // SecurityElement.Escape, which turns <, >, &, quotes and apostrophes
                            // into entities; the other values are concatenated as they are. This
                            // XML also carries Status, FinacleUserID and AssociatedAccountNumber
                            // and has no BranchUser element.
                            resultantString.Append(
                                   "<Rows> <Status>" +
                                   SecurityElement.Escape(item.Status) +
                                   "</Status>" +
                               "<FirstName>" +
                               SecurityElement.Escape(item.FirstName) +
                               "</FirstName>" +
                               "<MiddleName>" +
                               SecurityElement.Escape(item.MiddleName) +
                               "</MiddleName>" +
                               "<LastName>" +
                               SecurityElement.Escape(item.LastName) +
                               "</LastName>" +
                               "<Password>" +
                               password +
                               "</Password>" +
                               "<Gender>" +
                               gender +
                               "</Gender>" +
                               "<BirthDate>" +
                               item.BirthDate +
                               "</BirthDate>" +
                               "<EmailId>" +
                               item.EmailId +
                               "</EmailId>" +
                               "<MobileNumber>" +
                               item.MobileNumber +
                               "</MobileNumber>" +
                               "<OtherNumber>" +
                               item.OtherNumber +
                               "</OtherNumber>" +
                               "<Transaction>" +
                               item.TransactionLimit +
                               "</Transaction>" +
                               "<Role>" +
                               item.Role +
                               "</Role>" +
                               "<UserType>" +
                               usertypeid +
                               "</UserType>" +
                               "<FinacleUserID>" +
                               item.FinacleUserID +
                               "</FinacleUserID>" +
                               "<BankCorpUser>" +
                               custid +
                               "</BankCorpUser>" +
                               "<AssociatedAccountNumber>" +
                               item.AssociatedAccountNumber +
                               "</AssociatedAccountNumber>" +
                               "</Rows>"
                               );
                            rowCount++;
                        }
                    }
                }

                // Every message in this overload also fails its row. A non-empty returnResult
                // therefore means the batch will not reach fnUploadUser, and together with a
                // positive ImportId it triggers the error file.
                resultantString.Append("</UploadUser>");
                string resultantstr = returnResult.ToString();
                if (resultantstr != string.Empty && ImportId > 0)
                {
                    var userCount = users.Count();
                    // The path is the ErrorFile setting directly concatenated with the name, so
                    // the setting must end with a directory separator. For example, fileName
                    // "staff.xlsx" and ImportId 7 give "<ErrorFile>staff_7.txt".
                    string importfilepath = System.Configuration.ConfigurationManager.AppSettings["ErrorFile"].ToString();
                    if (!Directory.Exists(importfilepath))
                    {
                        Directory.CreateDirectory(importfilepath);
                    }
                    string filenmwithoutext = Path.GetFileNameWithoutExtension(fileName);
                    string importName = filenmwithoutext + "_" + ImportId.ToString() + ".txt";
                    string path = importfilepath + importName;
                    // File.CreateText overwrites any earlier file with the same name. The messages
                    // are framed by START and END lines stamped with the local time.
                    StreamWriter sw = File.CreateText(path);
                    sw.WriteLine("-------------------START-------------" + DateTime.Now.ToString());
                    sw.WriteLine(resultantstr);
                    sw.WriteLine("-------------------END-------------" + DateTime.Now.ToString());
                    sw.Close();
                    // UpdateImportData stores the error-file path and the total input row count
                    // against this import.
                    ImportOracBAL import = new ImportOracBAL();
                    import.UpdateImportData(fileName, UserId, path, userCount, ImportId, ClsOracleDataBase.getConnection(), null);
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "GetXmlPath", ex);
            }
            return resultantString.ToString();
        }

        /// <summary>
        /// Saves uploaded files into the application's ~/ImportFiles/ folder and skips extensions
        /// that IsServerExecutable flags. Saved names follow the same base_guid_date.ext pattern as
        /// PostUserFile. Returns the generated name of the last saved file, null when nothing was
        /// saved, or an empty string when an exception occurs, which is logged and not rethrown.
        /// </summary>
        [HttpPost]
        [Route("PostFile")]
        public string PostFile()
        {
            try
            {
                var folderName = System.Web.HttpContext.Current.Server.MapPath("~/ImportFiles/");
                string filename = null;
                // File.Exists returns false for a directory, so CreateDirectory runs on every
                // call. CreateDirectory leaves an existing folder unchanged, so in effect this
                // makes sure the folder exists.
                if (!System.IO.File.Exists(folderName))
                {
                    System.IO.Directory.CreateDirectory(folderName);
                }
                filename = null;
                HttpRequest request = HttpContext.Current.Request;
                if (request.Files.Count > 0)
                {
                    List<string> docfiles = new List<string>();
                    foreach (string file in request.Files)
                    {
                        var postedFile = request.Files[file];
                        // Extract the filename from the posted file
                        string uploadedFileName = Path.GetFileNameWithoutExtension(postedFile.FileName);
                        string extension = Path.GetExtension(postedFile.FileName);
                        if (CommanCls.IsServerExecutable(extension))
                        {
                            continue;
                        }
                        string savedFileName = uploadedFileName + "_" + Guid.NewGuid().ToString() + "_" + DateTime.Now.ToString("dd-MM-yyyy") + extension;
                        string filepath = System.Web.HttpContext.Current.Server.MapPath("~/ImportFiles/" + savedFileName);
                        postedFile.SaveAs(filepath);
                        docfiles.Add(filepath);
                        filename = savedFileName;
                    }
                }
                return filename;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "PostFile", ex);
                return "";
            }
        }

        /// <summary>
        /// Registers a new import record for fileName under the "UserMaster" type, then returns
        /// that user's list of UserMaster import records.
        /// </summary>
        [Route("GetAndInsertImportFileData")]
        [HttpGet]
        public IHttpActionResult GetAndInsertImportFileData(string userId, string fileName)
        {
            try
            {
                ImportOracBAL import = new ImportOracBAL();
                var importId = import.InsertImportData(fileName, userId, "UserMaster", null, null, null);
                var lst = import.GetImportFileData(userId, "UserMaster");
                return Ok(lst);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "GetAndInsertImportFileData", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Returns the export user list from GetUesrListForExport for the given user id; the route
        /// spells "User" while the method and business call use "Uesr".
        /// </summary>
        [Route("GetUserListForExport")]
        [HttpGet]
        public IHttpActionResult GetUesrListForExport(string UserId)
        {
            try
            {
                userMasterOrcl = new UserMasterOrclBAL();
                List<UserModel> lstCompany = new List<UserModel>();
                lstCompany = userMasterOrcl.GetUesrListForExport(UserId);
                return Ok(lstCompany);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "GetUserListForExport", ex);
                throw;
            }
        }

        #region UserList
        /// <summary>
        /// Returns the user list that UserMasterOrclBAL.GetUserList builds for UserId.
        /// </summary>
        [Route("GetUserList")]
        [HttpGet]
        public IHttpActionResult GetUserList(string UserId)
        {
            try
            {
                userMasterOrcl = new UserMasterOrclBAL();
                List<UserModel> lstUsers = new List<UserModel>();
                lstUsers = userMasterOrcl.GetUserList(UserId);
                return Ok(lstUsers);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "GetUserListForExport", ex);
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Returns the associated account list for a user and customer id pair, straight from
        /// GetAssociatedAcList.
        /// </summary>
        [Route("GetAssociatedAcList")]
        [HttpGet]
        public IHttpActionResult GetAssociatedAcList(string UserId,string Customerid)
        {
          
            try
            {
                List<AssociatedAcList> lst = new List<AssociatedAcList>();
                userMasterOrcl = new UserMasterOrclBAL();
                lst = userMasterOrcl.GetAssociatedAcList(UserId, Customerid);
                return Ok(lst);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "GetAssociatedAcList", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the single string that UserMasterOrclBAL.GetUserPassword gives for the user id.
        /// </summary>
        [Route("GetUserPassword")]
        [HttpGet]
        public IHttpActionResult GetUserPassword(string userId)
        {
            try
            {
                userMasterOrcl = new UserMasterOrclBAL();
                string lstUsersp = userMasterOrcl.GetUserPassword(userId);
                return Ok(lstUsersp);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "GetUserPassword", ex);
                throw;
            }
        }

        /// <summary>
        /// Although the verb is POST, all three values bind from the query string, because Web API
        /// binds simple-type parameters from the URI unless they are marked [FromBody]. The current
        /// and new passwords go to UpdatePassword, and its result string is returned.
        /// </summary>
        [Route("UpdatePassword")]
        [HttpPost]
        public IHttpActionResult UpdatePassword(string userId, string currentPass, string password)
        {
            try
            {
                userMasterOrcl = new UserMasterOrclBAL();
                string result = userMasterOrcl.UpdatePassword(userId, currentPass,password);
                return Ok(result);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "UpdatePassword", ex);
                throw;
            }
        }
        #region GetUserAccountMappingData
        /// <summary>
        /// Returns the AssociatedAcNoCustomer mappings for a user id from
        /// GetUserAccountMappingData.
        /// </summary>
        [HttpGet]
        [Route("GetUserAccountMappingData")]
        public IHttpActionResult GetUserAccountMappingData(string userid)
        {
            try
            {
                CommanCls.informationLog("UserMasterAPiController", "GetUserAccountMappingData", "Get User Account MApping Data", "Step 1");
                userMasterOrcl = new UserMasterOrclBAL();
                List<AssociatedAcNoCustomer> lstuser = userMasterOrcl.GetUserAccountMappingData(userid);
                return Ok(lstuser);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "GetUserAccountMappingData", ex);
                throw ex;
            }
        }
        #endregion
        #region UnlockUser
        /// <summary>
        /// Passes the user id to UnlockUser and returns the string that call produces.
        /// </summary>
        [HttpGet]
        [Route("UnlockUser")]
        public IHttpActionResult UnlockUser(string userId)
        {
            try
            {
                userMasterOrcl = new UserMasterOrclBAL();
                string resuser = userMasterOrcl.UnlockUser(userId);               
                return Ok(resuser);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "UnlockUser", ex);
                throw ex;
            }
        }
        #endregion
        #region Check Bank User
        /// <summary>
        /// Forwards data to checkEmployeeID and returns its result unchanged.
        /// </summary>
        [HttpGet]
        [Route("checkbankuser")]
        public IHttpActionResult checkbankuser(string data)
        {
            try
            {
                CommanCls.informationLog("UserMasterApiController", "checkbankuser", "Check bank user", "Step 1");
                userMasterOrcl = new UserMasterOrclBAL();
                return Ok(userMasterOrcl.checkEmployeeID(data));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "UnlockUser", ex);
                throw ex;
            }
        }
        #endregion
        /// <summary>
        /// Returns the UserModel list that GetUserNonMappedUser builds for UserId.
        /// </summary>
        [Route("GetUserNonMappedUser")]
        [HttpGet]
        public IHttpActionResult GetUserNonMappedUser(string UserId)
        {
            try
            {
                userMasterOrcl = new UserMasterOrclBAL();
                List<UserModel> lstUsers = new List<UserModel>();
                lstUsers = userMasterOrcl.GetUserNonMappedUser(UserId);
                return Ok(lstUsers);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "GetUserListForExport", ex);
                throw;
            }
        }
    }
}
