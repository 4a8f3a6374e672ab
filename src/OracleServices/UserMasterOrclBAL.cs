/*
 * Implements the user-master operations of the API on top of Oracle stored procedures called
 * through ClsOracleDataBase: listing, editing, saving, deleting and authorizing users, plus role,
 * ULB, account-mapping, password, token, session and MPIN checks. Most identifiers and filters
 * arrive wrapped by clsEncr and are opened with DecryptStringAES first. Personal fields are
 * written with Encrypt and read back with Decrypt, and values going back out are usually
 * re-wrapped with EncryptStringAES. Most methods replace the shared cmd field with a new
 * OracleCommand before adding parameters, so one instance should not serve calls in parallel. Many
 * list methods report failure by returning the shared Objuser with ErrorMsg set; the rest log and
 * rethrow.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using LMSBankApi.DAL;
using LMSBankApi.DTOs;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;

namespace LMSBankApi.OracleServices
{
    /// <summary>
    /// Its only instance state is the reused command field, the error placeholder model and one
    /// clsEncr helper. Every method therefore builds its own parameters from scratch.
    /// </summary>
    public class UserMasterOrclBAL
    {
        /// <summary>
        /// This is the single error carrier that failing list methods append after setting ErrorMsg
        /// from CommanCls.ErrorFun. The same object is reused, so a message set by one failed call
        /// stays on it for later calls on this instance.
        /// </summary>
        private UserModel Objuser = new UserModel();
        /// <summary>
        /// Most methods overwrite this field with a new OracleCommand. Several later methods
        /// declare a local cmd that hides it, and those leave the field untouched.
        /// </summary>
        OracleCommand cmd;
        /// <summary>
        /// A shared clsEncr used in both directions: DecryptStringAES and Decrypt on input,
        /// EncryptStringAES and Encrypt on output.
        /// </summary>
        clsEncr decrypt = new clsEncr();
        /// <summary>
        /// Returns one page of users matching the filters. Every string argument is opened with
        /// DecryptStringAES; CreatedDate is used unchanged. Filters that are empty after opening
        /// are sent as null. The procedure returns rows plus a separate count table. On success the
        /// result is the projected rows, or an empty list when no rows match. On any exception the
        /// result is a one-element list holding Objuser with ErrorMsg set.
        /// </summary>
        public List<UserModel> GetUserData(string id, string loginUserId, string PageNo, string PageSize, string UserName, string Email,
            string Mobile, string UserType, string CreatedBy, DateTime? CreatedDate, string RequestType, string Status, string SortOrder, string flag)
        {
            DataTable dT1;
            var User = new List<UserModel>();
            try
            {
                CommanCls.informationLog("UserMasterOrclBAL", "GetUserData", "Decrypt parameter value to get User data", "Step 2");
                // id has to open to an integer string or to empty. Empty becomes user id 0 below;
                // any other non-numeric text makes Convert.ToInt32 throw, and the catch block
                // handles it.
                id = decrypt.DecryptStringAES(id);
                loginUserId = decrypt.DecryptStringAES(loginUserId);
                PageNo = decrypt.DecryptStringAES(PageNo);
                PageSize = decrypt.DecryptStringAES(PageSize);
                UserName = decrypt.DecryptStringAES(UserName);
                Email = decrypt.DecryptStringAES(Email);
                Mobile = decrypt.DecryptStringAES(Mobile);
                UserType = decrypt.DecryptStringAES(UserType);
                CreatedBy = decrypt.DecryptStringAES(CreatedBy);
                RequestType = decrypt.DecryptStringAES(RequestType);
                Status = decrypt.DecryptStringAES(Status);
                SortOrder = decrypt.DecryptStringAES(SortOrder);
                flag = decrypt.DecryptStringAES(flag);
                // The literal text "null" is treated as no creator filter, so it is sent as a null
                // parameter rather than searched for.
                if (CreatedBy == "null")
                {
                    CreatedBy = "";
                }
                // After opening, an empty flag selects the default "Get" mode of the procedure.
                if (flag == "")
                {
                    flag = "Get";
                }
                DataSet ds;
                // Convert.ToInt32 on a missing setting (a null string) yields 0, so without
                // DormantDays configured the procedure receives 0.
                int DormantDays = Convert.ToInt32(ConfigurationManager.AppSettings["DormantDays"]);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_vFlag", OracleDbType.Varchar2).Value = flag;
                // For example, id "15" binds 15 and id "" binds 0. Unlike the other filters, this
                // one is never sent as null.
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = id == "" ? 0 : Convert.ToInt32(id);
                // The page values stay strings bound to Int32 parameters, so the provider converts
                // them. A non-numeric page number fails at execution and goes to the catch block.
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = PageNo == "" ? (object)null : PageNo;
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = PageSize == "" ? (object)null : PageSize;
                cmd.Parameters.Add("v_loginUserId", OracleDbType.Int32).Value = loginUserId == "" ? (object)null : loginUserId;
                // The name, email, phone and creator filters are encrypted with Encrypt before
                // binding, which is the same form the save path uses for stored email and mobile
                // values.
                cmd.Parameters.Add("v_UserName", OracleDbType.Varchar2).Value = UserName == "" ? (object)null : decrypt.Encrypt(UserName);
                cmd.Parameters.Add("v_Email", OracleDbType.Varchar2).Value = Email == "" ? (object)null : decrypt.Encrypt(Email);
                cmd.Parameters.Add("v_Phone", OracleDbType.Varchar2).Value = Mobile == "" ? (object)null : decrypt.Encrypt(Mobile);
                cmd.Parameters.Add("v_UsrType", OracleDbType.Int32).Value = UserType == "" ? (object)null : UserType;
                cmd.Parameters.Add("v_CreatedBy", OracleDbType.Varchar2).Value = CreatedBy == "" ? (object)null : decrypt.Encrypt(CreatedBy);
                cmd.Parameters.Add("v_CreatedDate", OracleDbType.Date).Value = CreatedDate;
                cmd.Parameters.Add("v_RequestType", OracleDbType.Int32).Value = RequestType == "" ? (object)null : RequestType;
                cmd.Parameters.Add("v_Status", OracleDbType.Varchar2).Value = Status == "" ? (object)null : Status;
                // The dormancy threshold from configuration is bound as a Varchar2 value, even
                // though it was read as an integer.
                cmd.Parameters.Add("v_Dormnant", OracleDbType.Varchar2).Value = DormantDays;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = SortOrder == "" ? (object)null : SortOrder;
                CommanCls.informationLog("UserMasterOrclBAL", "GetUserData", "SP GETUSERMASTER Exe", "Step 3");
                // Two result sets are expected: user rows in Tables[0] and a single row with a
                // count column in Tables[1]. The count is read only when user rows exist.
                ds = ClsOracleDataBase.GetDataSet("GETUSERMASTER", cmd);
                DataTable dT = ds.Tables[0];
                dT1 = ds.Tables[1];
                // With no matching rows the empty list is returned as is, and neither the
                // projection nor the count table is touched.
                if (dT.Rows.Count > 0)
                {
                    // Any exception inside the projection abandons the whole list. For example, an
                    // empty CountryId, StateId or CityId makes Convert.ToInt32 throw, and the
                    // catch block runs instead. UserlistCount copies the same total from the count
                    // table onto every row, so a client can page without a separate call.
                    User = (from DataRow dr in dT.Rows
                            select new UserModel()
                            {
                                // Identifiers and role names are wrapped with EncryptStringAES.
                                // Stored encrypted fields such as email and mobile go through
                                // Decrypt first and are then wrapped. First, middle and last names
                                // are only decrypted, so they come back plain. UserName joins the
                                // three decrypted parts with single spaces and is built only when
                                // vName is non-empty; an empty middle name gives two spaces. Both
                                // password fields are blanked. ISDORMANT treats DBNull as 0, so a
                                // null column reads as false.
                                UserId = dr["UserId"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["UserId"].ToString()),
                                RoleName = dr["RoleName"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["RoleName"].ToString()),
                                FirstName = decrypt.Decrypt(dr["FirstName"].ToString()),
                                MiddleName = decrypt.Decrypt(dr["MiddleName"].ToString()),
                                LastName = decrypt.Decrypt(dr["LastName"].ToString()),
                                UserName = dr["vName"].ToString() == "" ? "" : decrypt.EncryptStringAES(decrypt.Decrypt(dr["FirstName"].ToString()) + " " + decrypt.Decrypt(dr["MiddleName"].ToString()) + " " + decrypt.Decrypt(dr["LastName"].ToString())),
                                Gender=dr["Gender"].ToString(),
                                EmailId = dr["Email"].ToString() == "" ? "" : decrypt.EncryptStringAES(decrypt.Decrypt(dr["Email"].ToString())),
                                MobileNumber = dr["MobileNumber"].ToString() == "" ? "" : decrypt.EncryptStringAES(decrypt.Decrypt(dr["MobileNumber"].ToString())),
                                CountryId = Convert.ToInt32(dr["CountryId"].ToString()),
                                StateId = Convert.ToInt32(dr["StateId"].ToString()),
                                CityId = Convert.ToInt32(dr["CityId"].ToString()),

                                State = Convert.ToString(dr["StateName"]),
                                City = Convert.ToString(dr["CityName"]),
                               
                                IsActive = dr["IsActive"].ToString(),
                                AltMobileNumber = dr["AltMobileNumber"].ToString() == "" ? "" : decrypt.EncryptStringAES(decrypt.Decrypt(dr["AltMobileNumber"].ToString())),
                                Address = dr["Address"].ToString(),
                                AdUserId = decrypt.Decrypt(dr["aduserid"].ToString()),
                                AltAddress = dr["AlternateAddress"].ToString(),
                                limit = dr["limit"].ToString(),
                                BirthDate = decrypt.EncryptStringAES(decrypt.Decrypt(dr["BirthDate"].ToString())),
                                Pincode = dr["Pincode"].ToString(),
                                UserType = dr["UserType"].ToString(),
                                BankCorpUser = dr["BankCorpUser"].ToString(),
                                BranchUser = dr["BranchUser"].ToString(),
                                Password = "",
                                CnfrmPassword = "",

                                ErrorMsg = "",
                                TransactionLimit = Convert.ToString(dr["TransactionLimit"]),
                                //added code for adding createdDate and updatedDate
                                DateCreated = dr["sortdate"].ToString() == "" ? "" : Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd"),
                                CreatedDate = dr["sortdate"].ToString() == "" ? "" : Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt"),
                                CreatedName = decrypt.Decrypt(dr["CreatedName"].ToString()),
                                UpdatedName = decrypt.Decrypt(dr["UpdatedName"].ToString()),
                                UpdatedDate = dr["updateddate"].ToString() == "" ? "" : Convert.ToDateTime(dr["updateddate"]).ToString("dd-MM-yyyy hh:mm tt"),
                                
                                UserTypedesc = dr["UserTypedesc"].ToString(),
                                UserTypeName = dr["UserTypeName"].ToString(),
                                reviewStatus = Convert.ToInt32(dr["ReviewStatus"].ToString()),
                                RoleNames = dr["RoleNames"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["RoleNames"].ToString()),
                                formatedBithDate = decrypt.Decrypt(dr["BirthDate"].ToString()),
                                CustomerName = dr["CustomerName"].ToString(),
                                BranchName = dr["BranchName"].ToString(),
                                UserFilterStatus = Convert.ToInt32(dr["UserFilterStatus"]),
                                RequestType = dr["RequestType"].ToString() == "" ? "" : (dr["RequestType"].ToString()),
                                CreatedBy = dr["createdby"].ToString(),

                                UpdatedBy = dr["updatedby"].ToString(),

                                
                                IsUserDisabled = false,

                                UserlistCount = Convert.ToInt32(dT1.Rows[0]["count"].ToString()),

                                FinacleUserID = dr["FinacleUserID"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["FinacleUserID"].ToString()),
                                AssociatedAcNo = dr["associatedaccountnumber"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["associatedaccountnumber"].ToString()),
                                USERLOCKED = Convert.ToInt32(dr["USERLOCKED"]) != 0,
                                ChildUser = Convert.ToInt32(dr["ChildUser"]) != 0,

                                NetBankingLoginId = dr["NetBankingLoginId"].ToString() == "" ? "" : dr["NetBankingLoginId"].ToString(),
                                IsMobileApp = Convert.ToInt32(dr["IsMobileApp"].ToString()),
                                UserStatus = Convert.ToInt32(dr["UserStatus"].ToString()),
                                UddStatus = dr["UddStatus"] == DBNull.Value ? 0 : Convert.ToInt32(dr["UddStatus"]),

                                ULBID = dr["ULBID"].ToString(),
                                ULBChildID = dr["ULBCHILDID"].ToString(),
                                EMPDESIGNATION = dr["EMPDESIGNATION"].ToString(),
                                EMPGRADE = dr["EMPGRADE"].ToString(),
                                ULBIDS = dr["ULBIDS"].ToString(),
                                UserCreationFileName = dr["UserCreationFileName"].ToString(),
                                UserCreationFilePath = dr["UserCreationFilePath"].ToString(),
                                EmailId2=dr["Email2"].ToString() == "" || dr["Email2"].ToString() == null ? "" : decrypt.Decrypt(dr["Email2"].ToString()),
                                UlbName = dr["ULBNAME"].ToString(),
                                UlbChildName = dr["ULBCHILDNAME"].ToString(),
                                ISDORMANT = Convert.ToInt32(dr["ISDORMANT"] == DBNull.Value ? 0 : dr["ISDORMANT"]) != 0
                            }).ToList();


                }
                CommanCls.informationLog("UserMasterOrclBAL", "GetUserData", "Function End to get user data", "Step 4 End");
                return User;
            }
            catch (Exception ex)
            {
              
                // An exception message is practically never empty, so failures return a list whose
                // only element is the shared Objuser. Callers tell this apart from real data by
                // its ErrorMsg.
                if (ex.Message != "")
                {
                    CommanCls c = new CommanCls();

                    Objuser.ErrorMsg = c.ErrorFun();
                    User.Add(Objuser);
                }

                return User;

            }
        }
        /// <summary>
        /// Loads one user for the edit screen, using the same row-to-model shape as GetUserData
        /// with these differences: a missing country, state or city id defaults to 1; UserName
        /// wraps the stored vName directly; the decrypted password is returned in both password
        /// fields; the child ULB id comes from column ULBCHILDID1; and the IFSC code is included.
        /// Failures follow the same one-element Objuser pattern.
        /// </summary>
        public List<UserModel> GetEditedUserData(string id, string flag)
        {
            clsEncr encryptDecrypt = new clsEncr();
            DataTable dt = new DataTable();
            var User = new List<UserModel>();
            try
            {
                CommanCls.informationLog("UserMasterOrclBAL", "GetEditedUserData", "Decrypt parameter value to get Edited User data", "Step 2");
                // The id must open to an integer string; otherwise Convert.ToInt32 throws on the
                // next command line and the catch block runs.
                string UserId = encryptDecrypt.DecryptStringAES(id);
                if (flag == null)
                {
                    flag = "Get";
                }
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                // The procedure returns its rows through this output ref cursor, which
                // GetDataTable reads into a table named "userMaster".
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("UserMasterOrclBAL", "GetEditedUserData", "SP UDPGETEDITEDUSERMASTERDATA Exe", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("UDPGETEDITEDUSERMASTERDATA", cmd, "userMaster");
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        UserModel objuser = new UserModel();
                        objuser.UserId = dr["UserId"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["UserId"].ToString());
                        objuser.RoleName = dr["RoleName"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["RoleName"].ToString());
                        objuser.FirstName = encryptDecrypt.Decrypt(dr["FirstName"].ToString());
                        objuser.MiddleName = encryptDecrypt.Decrypt(dr["MiddleName"].ToString());
                        objuser.LastName = encryptDecrypt.Decrypt(dr["LastName"].ToString());
                        objuser.UserName = dr["vName"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["vName"].ToString());
                        objuser.Gender = dr["Gender"].ToString();
                        objuser.EmailId = dr["Email"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(encryptDecrypt.Decrypt(dr["Email"].ToString()));
                        objuser.MobileNumber = dr["MobileNumber"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(encryptDecrypt.Decrypt(dr["MobileNumber"].ToString()));
                        // For example, an empty CountryId column yields 1 here, whereas
                        // GetUserData would throw on the same row.
                        objuser.CountryId = dr["CountryId"].ToString() == "" ? 1 : Convert.ToInt32(dr["CountryId"].ToString());
                        objuser.StateId = dr["StateId"].ToString() == "" ? 1 : Convert.ToInt32(dr["StateId"].ToString());
                        objuser.CityId = dr["CityId"].ToString() == "" ? 1 : Convert.ToInt32(dr["CityId"].ToString());
                        objuser.State = Convert.ToString(dr["StateName"]);
                        objuser.City = Convert.ToString(dr["CityName"]);

                        objuser.IsActive = dr["IsActive"].ToString();
                        objuser.AltMobileNumber = dr["AltMobileNumber"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(encryptDecrypt.Decrypt(dr["AltMobileNumber"].ToString()));
                        objuser.Address = dr["Address"].ToString();
                        objuser.AltAddress = dr["AlternateAddress"].ToString();
                        objuser.limit = dr["limit"].ToString();
                        objuser.BirthDate = encryptDecrypt.EncryptStringAES(encryptDecrypt.Decrypt(dr["BirthDate"].ToString()));
                        objuser.Pincode = dr["Pincode"].ToString();
                        objuser.UserType = dr["UserType"].ToString();
                        objuser.BankCorpUser = dr["BankCorpUser"].ToString();
                        objuser.BranchUser = dr["BranchUser"].ToString();
                        objuser.USERLOCKED = Convert.ToInt32(dr["USERLOCKED"]) != 0;
                        // The stored password is only decrypted, not re-wrapped, and the same
                        // plain value also fills CnfrmPassword so the edit form starts with
                        // matching fields.
                        objuser.Password = dr["Password"].ToString() == "" ? "" : encryptDecrypt.Decrypt(dr["Password"].ToString());
                        objuser.CnfrmPassword = dr["Password"].ToString() == "" ? "" : encryptDecrypt.Decrypt(dr["Password"].ToString());

                        objuser.ErrorMsg = "";
                        objuser.TransactionLimit = Convert.ToString(dr["TransactionLimit"]);

                        //added code for adding createdDate and updatedDate
                        objuser.DateCreated = dr["sortdate"].ToString() == "" ? "" : Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd");
                        objuser.CreatedDate = dr["sortdate"].ToString() == "" ? "" : Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt");
                        objuser.UpdatedDate = dr["updateddate"].ToString() == "" ? "" : Convert.ToDateTime(dr["updateddate"]).ToString("dd-MM-yyyy hh:mm tt");

                        objuser.UserTypedesc = dr["UserTypedesc"].ToString();
                        objuser.UserTypeName = dr["UserTypeName"].ToString();
                        objuser.reviewStatus = Convert.ToInt32(dr["ReviewStatus"].ToString());
                        objuser.formatedBithDate = encryptDecrypt.Decrypt(dr["BirthDate"].ToString());

                        // DataTable column lookup falls back to a case-insensitive match when
                        // there is no exact one, so "FinacleUserId" and "FinacleUserID" reach the
                        // same column.
                        objuser.FinacleUserID = dr["FinacleUserId"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["FinacleUserID"].ToString());
                        objuser.AssociatedAcNo = dr["associatedaccountnumber"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["associatedaccountnumber"].ToString());

                        objuser.NetBankingLoginId = dr["NetBankingLoginId"].ToString() == "" ? "" : dr["NetBankingLoginId"].ToString();
                        objuser.IsMobileApp = Convert.ToInt32(dr["IsMobileApp"].ToString());
                        objuser.UserStatus = Convert.ToInt32(dr["UserStatus"].ToString());
                        objuser.UddStatus = dr["UddStatus"] == DBNull.Value ? 0 : Convert.ToInt32(dr["UddStatus"]);

                        objuser.ULBID = dr["ULBID"].ToString();
                        objuser.UserCreationFileName = dr["UserCreationFileName"].ToString();
                        objuser.UserCreationFilePath = dr["UserCreationFilePath"].ToString();
                        // A non-empty second email is decrypted and returned plain, not wrapped,
                        // unlike EmailId above.
                        objuser.EmailId2 = dr["Email2"].ToString() == "" || dr["Email2"].ToString() == null ? "" : encryptDecrypt.Decrypt(dr["Email2"].ToString());
                        objuser.AdUserId = dr["AdUserId"].ToString() == "" || dr["AdUserId"].ToString() == null ? "" : encryptDecrypt.Decrypt(dr["AdUserId"].ToString());

                        objuser.ChildUser = Convert.ToInt32(dr["ChildUser"]) != 0;
                        objuser.ULBChildID = dr["ULBCHILDID1"].ToString();
                        objuser.EMPDESIGNATION = dr["EMPDESIGNATION"].ToString();
                        objuser.EMPGRADE = dr["EMPGRADE"].ToString();
                        objuser.ULBIDS = dr["ULBIDS"].ToString();

                        objuser.EMPDESIGNATION = dr["EMPDESIGNATION"].ToString();
                        objuser.IFSCCode = dr["IFSCODE"].ToString();

                        // DBNull counts as 0, so a user with no dormancy value loads as not
                        // dormant; any non-zero value means dormant.
                        objuser.ISDORMANT = Convert.ToInt32(dr["ISDORMANT"] == DBNull.Value ? 0 : dr["ISDORMANT"]) != 0;

                        User.Add(objuser);
                    }

                }
                CommanCls.informationLog("UserMasterOrclBAL", "GetEditedUserData", "Function End to get Edited user data", "Step 4 End");
                return User;
            }
            catch (Exception ex)
            {
                
                // Same failure contract as GetUserData: a list holding only the shared Objuser
                // with ErrorMsg set.
                if (ex.Message != "")
                {
                    CommanCls c = new CommanCls();

                    Objuser.ErrorMsg = c.ErrorFun();
                    User.Add(Objuser);
                }
                return User;
            }
        }
        /// <summary>
        /// Opens a file from the configured UserFileUpload folder for reading. It returns null when
        /// the setting is missing, when the resolved path lies outside that folder, or when the
        /// file does not exist. The caller owns the returned stream and must dispose it. This
        /// method runs synchronously.
        /// </summary>
        public FileStream GetFileStreamAsync(string filename)
        {
            try
            {
                string path = System.Configuration.ConfigurationManager.AppSettings["UserFileUpload"];

                // Ensure path is not null or empty
                if (string.IsNullOrEmpty(path))
                {
                    return null;
                }

                string basePath = Path.GetFullPath(path);
                string fullPath = Path.GetFullPath(Path.Combine(basePath, filename));
                string baseWithSeparator = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;

                // Only files inside the upload folder are served
                if (!fullPath.StartsWith(baseWithSeparator, StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }

                // Check if the file exists
                if (System.IO.File.Exists(fullPath))
                {
                    // The stream is opened read-only with FileMode.Open, so a file removed after
                    // the Exists check makes this throw into the wrapping catch.
                    return new FileStream(fullPath, FileMode.Open, FileAccess.Read);
                }

                return null;  // File not found
            }
            catch (Exception ex)
            {
                // Every failure, including access-denied and sharing errors, reaches the caller as
                // a generic Exception with the original kept as InnerException.
                throw new Exception("An error occurred while accessing the file", ex);
            }
        }
        /// <summary>
        /// Validates and then inserts or updates a user through UDPINSERTUPDATEUSERMASTER,
        /// returning the same model. A validation failure sets msg and UserId "-1" and returns
        /// before any write. After the save it encrypts any plain audit values, sends
        /// delete-decision alerts for review statuses above 7, and sends the password SMS on
        /// approval. Exceptions thrown inside the try put the ErrorFun text into msg; exceptions in
        /// the validation steps before it reach the caller.
        /// </summary>
        public UserModel SaveUserMasterDetails(UserModel objuser)
        {
            clsEncr clsEncr = new clsEncr();
            string Message = String.Empty;

            string Encr_NewPassword = "";
            string NewPassword = "";
            // An empty password skips both encryption and the rule check below, so the procedure
            // receives an empty string for p_password.
            if (objuser.Password != "")
            {
                NewPassword = objuser.Password;
                Encr_NewPassword = clsEncr.Encrypt(NewPassword);
            }
        
            // The lookaheads require a digit, a lowercase letter, an uppercase letter and one of
            // @#$%, plus at least 8 characters. For example, Abcdef1@ passes, and abcdef1@ fails
            // for lack of an uppercase letter.
            if (NewPassword != "" && !Regex.Match(NewPassword, @"((?=.*\d)(?=.*[a-z])(?=.*[A-Z])(?=.*[@#$%]).{8,40})").Success)
            {
                objuser.msg = "Password must be atleast 8 characters in length with 1 uppercase, 1 digit and 1 special character";
                objuser.UserId = "-1";
                return objuser;
            }
            // The NetBanking id is checked for uniqueness only when one is given and
            // EditedNetBankingLoginId is 0. The scalar 1 means the id is taken.
            if (!string.IsNullOrEmpty(objuser.NetBankingLoginId)&&objuser.EditedNetBankingLoginId==0)
            {
                int val = 0;
                OracleCommand oOracleCommand = new OracleCommand();
                oOracleCommand.Parameters.Add("v_NetBankingLoginId", OracleDbType.NVarchar2).Value =objuser.NetBankingLoginId;
                oOracleCommand.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                
                val = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("IsNetBankingIDExist", oOracleCommand));
                if (val == 1)
                {
                    objuser.msg = "NetBanking Login Id already exists, Please enter new NetBanking Login Id.";
                    objuser.UserId = "-1";
                    return objuser;

                }
            }
            //Code Added for validating (AlphaNumeric) all name fields along with Mobile and email1.
            if (!string.IsNullOrEmpty(objuser.FirstName) && !CommanCls.AlphaNumericFront(objuser.FirstName))
            {
                objuser.msg = "Please provide valid First Name";
                objuser.UserId = "-1";
                return objuser;
            }
            // The name checks run in the order first, middle, last, and each empty name is
            // allowed. The first failure decides the message, and no later checks run.
            if (!string.IsNullOrEmpty(objuser.MiddleName) && !CommanCls.AlphaNumericFront(objuser.MiddleName))
            {
                objuser.msg = "Please provide valid Middle Name";
                objuser.UserId = "-1";
                return objuser;
            }
            if (!string.IsNullOrEmpty(objuser.LastName) && !CommanCls.AlphaNumericFront(objuser.LastName))
            {
                objuser.msg = "Please provide valid Last Name";
                objuser.UserId = "-1";
                return objuser;
            }
            // Only the second email is format-checked here. EmailId is stored without a format
            // check in this method.
            if (!string.IsNullOrEmpty(objuser.EmailId2) && !CommanCls.IsValidEmail(objuser.EmailId2))
            {
                objuser.msg = "Email must be in Correct Format";
                objuser.UserId = "-1";
                return objuser;
            }
            // An empty mobile number passes and is later encrypted as given.
            if (!string.IsNullOrEmpty(objuser.MobileNumber) && !CommanCls.IsPhoneNumber(objuser.MobileNumber))
            {
                objuser.msg = "Please provide valid Mobile Number";
                objuser.UserId = "-1";
                return objuser;
            }
            try
            {
                CommanCls.informationLog("UserMasterOrclBAL", "SaveUserMasterDetails", "Function start to save user details", "Step 2");
                cmd = new OracleCommand();
                // UserId is bound as received, with no DecryptStringAES, unlike the creator and
                // updater ids below.
                cmd.Parameters.Add("p_userid", OracleDbType.Int32).Value = objuser.UserId;
                // Roles are sent as one XML string built by GetXmlPath, which drops duplicate role
                // ids.
                cmd.Parameters.Add("p_roleid", OracleDbType.Varchar2).Value = GetXmlPath(objuser.RoleId);
                cmd.Parameters.Add("p_employeeid", OracleDbType.Int32).Value = 0;
                cmd.Parameters.Add("p_username", OracleDbType.Varchar2).Value = objuser.UserName;
                // Names, birth date, emails, AD id and phone numbers are stored in Encrypt form,
                // which GetUserData and GetEditedUserData reverse with Decrypt.
                cmd.Parameters.Add("p_firstname", OracleDbType.Varchar2).Value = clsEncr.Encrypt(objuser.FirstName);
                cmd.Parameters.Add("p_middlename", OracleDbType.Varchar2).Value = clsEncr.Encrypt(objuser.MiddleName);
                cmd.Parameters.Add("p_lastname", OracleDbType.Varchar2).Value = clsEncr.Encrypt(objuser.LastName);
                cmd.Parameters.Add("p_password", OracleDbType.Varchar2).Value = Encr_NewPassword;
                cmd.Parameters.Add("p_gender", OracleDbType.Varchar2).Value = objuser.Gender;
                cmd.Parameters.Add("p_birthdate", OracleDbType.Varchar2).Value = clsEncr.Encrypt(objuser.BirthDate);
                cmd.Parameters.Add("p_email", OracleDbType.Varchar2).Value = clsEncr.Encrypt(objuser.EmailId);
                cmd.Parameters.Add("p_email2", OracleDbType.Varchar2).Value = clsEncr.Encrypt(objuser.EmailId2);
                cmd.Parameters.Add("p_AdUserId", OracleDbType.Varchar2).Value =  clsEncr.Encrypt(objuser.AdUserId);
                cmd.Parameters.Add("p_mobilenumber", OracleDbType.Varchar2).Value = clsEncr.Encrypt(objuser.MobileNumber);
                cmd.Parameters.Add("p_altmobilenumber", OracleDbType.Varchar2).Value = clsEncr.Encrypt(objuser.AltMobileNumber);
                // An empty limit becomes 0. Otherwise the text is parsed as a decimal: "2500.50"
                // binds 2500.50, and non-numeric text throws into the catch block.
                cmd.Parameters.Add("p_transactionlimit", OracleDbType.Long).Value = objuser.TransactionLimit == "" ? 0 : Convert.ToDecimal(objuser.TransactionLimit);
                // Both address parameters are bound as empty strings whatever the model holds.
                cmd.Parameters.Add("p_address", OracleDbType.Varchar2).Value = "";
                cmd.Parameters.Add("p_altaddress", OracleDbType.Varchar2).Value = "";
                cmd.Parameters.Add("p_countryid", OracleDbType.Int32).Value = objuser.CountryId;
                cmd.Parameters.Add("p_stateid", OracleDbType.Int32).Value = objuser.StateId;
                cmd.Parameters.Add("p_cityid", OracleDbType.Int32).Value = objuser.CityId;
                cmd.Parameters.Add("p_pincode", OracleDbType.Varchar2).Value = objuser.Pincode;
                cmd.Parameters.Add("p_isactive", OracleDbType.Varchar2).Value = objuser.IsActive;
                cmd.Parameters.Add("p_limit", OracleDbType.Int32).Value = objuser.limit;
                cmd.Parameters.Add("p_usertype", OracleDbType.Int32).Value = Convert.ToInt32(objuser.UserType);
                cmd.Parameters.Add("p_bankcorpuser", OracleDbType.Int32).Value = Convert.ToInt32(objuser.BankCorpUser);
                cmd.Parameters.Add("p_branchuser", OracleDbType.Int32).Value = Convert.ToInt32(objuser.BranchUser);
                // A null creator defaults to user id 1. A non-null value must open with
                // DecryptStringAES to an integer string, or the save aborts into the catch block.
                // The updater follows the same rule.
                cmd.Parameters.Add("p_createdby", OracleDbType.Int32).Value = objuser.CreatedBy == null ? 1 : Convert.ToInt32(clsEncr.DecryptStringAES(objuser.CreatedBy));
                cmd.Parameters.Add("p_updateby", OracleDbType.Int32).Value = objuser.UpdatedBy == null ? 1 : Convert.ToInt32(clsEncr.DecryptStringAES(objuser.UpdatedBy));
                // The logged-in user has no fallback, so a null or unopenable value aborts the
                // save into the catch block.
                cmd.Parameters.Add("p_loggedinuser", OracleDbType.Int32).Value = Convert.ToInt32(clsEncr.DecryptStringAES(objuser.loggedInUser));
                cmd.Parameters.Add("p_reviewstatus", OracleDbType.Int32).Value = objuser.reviewStatus;
                cmd.Parameters.Add("p_FinacleUserID", OracleDbType.Varchar2).Value = objuser.FinacleUserID;
                cmd.Parameters.Add("p_AssociatedAcNo", OracleDbType.Varchar2).Value = objuser.AssociatedAcNo;
                cmd.Parameters.Add("p_NetBankingLoginId", OracleDbType.Varchar2).Value = objuser.NetBankingLoginId;
                cmd.Parameters.Add("p_isMobileApp", OracleDbType.Varchar2).Value = objuser.IsMobileApp;
                cmd.Parameters.Add("p_UserStatus", OracleDbType.Varchar2).Value = objuser.UserStatus;
                cmd.Parameters.Add("p_UddStatus", OracleDbType.Int32).Value = objuser.UddStatus;


                cmd.Parameters.Add("p_ULBID", OracleDbType.Int32).Value = objuser.ULBID == "" ? 0 : Convert.ToInt32(objuser.ULBID);
                cmd.Parameters.Add("p_UserCreationFileName", OracleDbType.Varchar2).Value = objuser.UserCreationFileName;
                cmd.Parameters.Add("p_UserCreationFilePath", OracleDbType.Varchar2).Value = objuser.UserCreationFilePath;
                // The boolean flags are sent as 1 or 0.
                cmd.Parameters.Add("p_USERLOCKED", OracleDbType.Varchar2).Value = objuser.USERLOCKED != false ? 1 : 0;
                cmd.Parameters.Add("p_isDormant", OracleDbType.Varchar2).Value = objuser.ISDORMANT != false ? 1 : 0;

                cmd.Parameters.Add("p_childuser", OracleDbType.Int32).Value = objuser.ChildUser != false ? 1 : 0;
                cmd.Parameters.Add("p_ULBCHILDID", OracleDbType.Int32).Value = objuser.ULBChildID == "" ? 0 : Convert.ToInt32(objuser.ULBChildID);
                cmd.Parameters.Add("p_EMPDESIGNATION", OracleDbType.Varchar2).Value = objuser.EMPDESIGNATION;
                cmd.Parameters.Add("p_EMPGRADE", OracleDbType.Varchar2).Value = objuser.EMPGRADE;
                cmd.Parameters.Add("p_ULBIDS", OracleDbType.Varchar2).Value = objuser.ULBIDS;
                cmd.Parameters.Add("p_IFSCCODE", OracleDbType.Varchar2).Value = objuser.IFSCCode;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // This XML is built before the save procedure runs. Building it performs one
                // lookup query per associated account entry and fills in their customer and
                // account ids.
                cmd.Parameters.Add("v_xml", OracleDbType.Clob).Value = GetXmlForAssociatedAcNo(objuser.AssociatedAcNoCustomer, objuser.UserId);

                CommanCls.informationLog("UserMasterOrclBAL", "SaveUserMasterDetails", "SP UDPINSERTUPDATEUSERMASTER Exe", "Step 3");
                // Row 0 of the first result table must carry Message and UserId. An empty table
                // throws into the catch block.
                DataSet ds = ClsOracleDataBase.GetDataSet("UDPINSERTUPDATEUSERMASTER", cmd);
                objuser.msg = ds.Tables[0].Rows[0]["Message"].ToString();

                // The id returned by the procedure is wrapped for the caller. The audit query
                // below opens it again to get the integer.
                objuser.UserId = decrypt.EncryptStringAES(ds.Tables[0].Rows[0]["UserId"].ToString());
             

                // Every audit row for this user is read back. A row is rewritten when either value
                // fails isEncrypted, and only the failing side is encrypted. For example, OLDVALUE
                // "abc" with an already encrypted NEWVALUE gets only OLDVALUE encrypted. Single
                // quotes are doubled because the values go into a SQL literal.
                string str = "Select userauditID, OLDVALUE , NEWVALUE from useraudithistory Where USERID =  " + Convert.ToInt32(clsEncr.DecryptStringAES(objuser.UserId));
                DataTable dtx = ClsOracleDataBase.GetDataTable(str);
                foreach (DataRow dr in dtx.Rows)
                {
                    if(!isEncrypted(dr["OLDVALUE"].ToString()) || !isEncrypted(dr["NEWVALUE"].ToString()))
                    {
                        str = "Update useraudithistory SET  OLDVALUE = '" + 
                            (isEncrypted(dr["OLDVALUE"].ToString()) ? dr["OLDVALUE"].ToString() : clsEncr.Encrypt(dr["OLDVALUE"].ToString())).Replace("'", "''") + 
                            "', NEWVALUE ='" + (isEncrypted(dr["NEWVALUE"].ToString()) ? dr["NEWVALUE"].ToString() : clsEncr.Encrypt(dr["NEWVALUE"].ToString())).Replace("'", "''") + 
                            "' Where userauditID = '" + dr["userauditID"].ToString().Replace("'", "''") + "'";
                        ClsOracleDataBase.ExecuteNonQuery(str);
                        str = "";
                    }
                  
                }
                // Review statuses above 7 with an updater present go to sendDeletEmail, which
                // sends alerts only for 8 and 9.
                if (objuser.UpdatedBy != null && objuser.reviewStatus > 7)
                {
                    string LoggedInUser = clsEncr.DecryptStringAES(objuser.UpdatedBy);
                    sendDeletEmail(ds.Tables[0].Rows[0]["UserId"].ToString(), LoggedInUser, objuser.reviewStatus, objuser.FirstName + " " + objuser.LastName);
                }
               
                // The SMS step needs both the exact approval message text and review status 2. It
                // receives the plain NewPassword, which is empty when no password was supplied.
                if (objuser.msg == "User details Approved Successfully" && objuser.reviewStatus == 2)
                {
                    
                    SavePasswordMessage(objuser.UserId, NewPassword);
                }
                CommanCls.informationLog("UserMasterOrclBAL", "SaveUserMasterDetails", "Function End to save user details", "Step 4 End");
                return objuser;
            }
            catch (Exception ex)
            {
               
                // Only msg changes on failure. UserId keeps whatever it held, which is the already
                // wrapped new id if the failure came after the save.
                if (ex.Message != "")
                {
                    CommanCls clsLoginDAL = new CommanCls();

                    Message = clsLoginDAL.ErrorFun();
                    objuser.msg = Message;
                }
                return objuser;
            }

        }
        /// <summary>
        /// Returns every ULB with its zones and divisions. The procedure is always called with user
        /// id 0 and fills three cursors: ULBs, zones and divisions. Zones and divisions attach to a
        /// ULB by comparing ULBID as strings, so a ULB with no matches gets empty lists. There is
        /// no catch here, so database or conversion errors reach the caller.
        /// </summary>
        internal List<ULBDetailsDTO> GetULBDetails(string userid)
        {
            cmd = new OracleCommand();
            cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = 0;
            cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            cmd.Parameters.Add("p_cursorZones", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            cmd.Parameters.Add("p_cursorDivisions", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

            DataSet ds = ClsOracleDataBase.GetDataSet("ULBDETAILS", cmd);
            DataTable dT = ds.Tables[0];
            var zoneTable = ds.Tables[1];
            var divTable = ds.Tables[2];

            // Both child tables are scanned once per ULB row, so the cost grows with ULB count
            // times child row count.
            List<ULBDetailsDTO> ulbList = (from DataRow dr in dT.Rows
                    select new ULBDetailsDTO()
                    {
                        ULBID = dr["ULBID"].ToString(),
                        ULBName = dr["ULBNAME"].ToString(),
                        UlbZones = zoneTable.Rows.Cast<DataRow>()
                                                        .Where(zoneDr => zoneDr["ULBID"].ToString() == dr["ULBID"].ToString())
                                                        .Select(zoneDr => new UlbZone
                                                        {
                                                            Id = Convert.ToInt32(zoneDr["zoneId"]),
                                                            Name = zoneDr["ZoneName"].ToString()
                                                        }).ToList(),

                        UlbDivisions = divTable.Rows.Cast<DataRow>()
                                                            .Where(divDr => divDr["ULBID"].ToString() == dr["ULBID"].ToString())
                                                            .Select(divDr => new UlbDivision
                                                            {
                                                                Id = Convert.ToInt32(divDr["DivisionId"]),
                                                                Name = divDr["DivisionName"].ToString()
                                                            }).ToList()

                    }).ToList();
            return ulbList;
        }
        /// <summary>
        /// Lists active ULBs for a wrapped user id. Exceptions are logged and rethrown rather than
        /// turned into an error item. A DBNull child count makes Convert.ToInt32 throw, and that
        /// error is rethrown too.
        /// </summary>
        public List<ULBListModel> GetULBList(string userid)
        {
            DataSet ds;
            clsEncr decryptEncrypt = new clsEncr();
            userid=decryptEncrypt.DecryptStringAES(userid);
            var ULB = new List<ULBListModel>();

            try
            {
                CommanCls.informationLog("ULBMaterOrclBAL", "GetUlbList", "Function start to get ULB list", "Step 2");

                cmd = new OracleCommand();
                cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = Convert.ToInt32(userid);
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("ULBMaterOrclBAL", "GetUlbList", "SP GetActiveULBMaster Exe", "Step 3");
                ds = ClsOracleDataBase.GetDataSet("GetActiveULBMaster", cmd);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    ULB.Add(new ULBListModel
                    {
                        Id = dr["ID"].ToString(),
                        UlbName = dr["ULBNAME"].ToString(),
                        HasChild = dr["HASCHILD"].ToString(),
                        DivisionChildrenCount = Convert.ToInt32(dr["DIVISIONCHILDRENCOUNT"]),
                        ZoneChildrenCount = Convert.ToInt32(dr["ZONECHILDRENCOUNT"])
                    });
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ULBMaterOrclBAL", "GetUlbList", ex);
                throw;
            }
            CommanCls.informationLog("ULBMaterOrclBAL", "GetUlbList", "Function End to get ULB list", "Step 4 End");
            return ULB;
        }
        /// <summary>
        /// Loads the child entries of one ULB and splits them by TYPE: "1" entries become division
        /// children and "2" entries become zone children. Entries of any other type are returned in
        /// neither list. ULBID is a plain integer string here and is not opened with
        /// DecryptStringAES.
        /// </summary>
        public ULBChildResponse GetULBChildList(String ULBID)
        {
            DataSet ds;
            clsEncr decryptEncrypt = new clsEncr();
            var ULB = new List<ChildULBListModel>();

            try
            {
                CommanCls.informationLog("ULBMaterOrclBAL", "GetUlbList", "Function start to get ULB Child list", "Step 2");

                cmd = new OracleCommand();
                cmd.Parameters.Add("p_UlbId", OracleDbType.Int32).Value = Convert.ToInt32(ULBID);
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("p_cursorCount", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("ULBMaterOrclBAL", "GetUlbList", "SP Get_ULBCHILDDEATILS_Data Exe", "Step 3");
                ds = ClsOracleDataBase.GetDataSet("Get_ULBCHILDDEATILS_Data", cmd);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    ULB.Add(new ChildULBListModel
                    {
                        Id = Convert.ToInt32(dr["ID"]),
                        ULBID = dr["ULBID"].ToString(),
                        ChildUlbName = dr["NAME"].ToString(),
                        Type = dr["TYPE"].ToString()
                    });
                }

                var DivisionChildren = ULB.Where(x => x.Type == "1").ToList();
                var ZoneChildren = ULB.Where(x => x.Type == "2").ToList();

                CommanCls.informationLog("ULBMaterOrclBAL", "GetUlbList", "Function End to get ULB Child list", "Step 4 End");
                return new ULBChildResponse()
                {
                    DivisionChildren = DivisionChildren,
                    ZoneChildren = ZoneChildren
                };
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ULBMaterOrclBAL", "GetUlbList", ex);
                throw;
            }
        }
        /// <summary>
        /// Decides whether a stored audit value already looks encrypted. Null or empty counts as
        /// encrypted. Otherwise the text must decode as Base64 and decrypt with AES under a key and
        /// IV derived by Rfc2898DeriveBytes from a fixed passphrase and salt. Any exception, such
        /// as bad Base64 or a padding failure, gives false. The decrypted text is never compared
        /// with anything, so the answer only says that decryption completed.
        /// </summary>
        public static bool isEncrypted(string cipherText)
        {
            string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
            try
            {
                if(cipherText == "" || cipherText == null)
                {
                    return true;
                }

                // Spaces are turned back into '+' before decoding, because Base64 text that has
                // passed through URL decoding can arrive with '+' changed to space.
                cipherText = cipherText.Replace(" ", "+");
                byte[] cipherBytes = Convert.FromBase64String(cipherText);
                using (Aes encryptor = Aes.Create())
                {
                    Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(EncryptionKey, Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"));
                    // Key and IV come from the same derivation stream: the first 32 bytes form the
                    // key and the next 16 the IV, so the order of these two calls matters.
                    encryptor.Key = pdb.GetBytes(32);
                    encryptor.IV = pdb.GetBytes(16);
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                        {
                            cs.Write(cipherBytes, 0, cipherBytes.Length);
                            cs.Close();
                        }
                        cipherText = Encoding.Unicode.GetString(ms.ToArray());
                    }
                }
                return true;
                
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// After an approval, asks PasswordMessgeSave to build a password SMS for the user and
        /// sends it. userId must be wrapped. The SMS is sent only when the procedure returns a row
        /// with both MOBILE_NO and MESSAGE non-empty. The stored mobile number is decrypted and
        /// prefixed with "91" before sending. A failure here propagates into the caller's catch
        /// block.
        /// </summary>
        public void SavePasswordMessage(string userId, string decryptPassword)
        {

            cmd = new OracleCommand();
            cmd.Parameters.Add("V_UserId", OracleDbType.Int32).Value = Convert.ToInt32(decrypt.DecryptStringAES(userId));
            cmd.Parameters.Add("v_decryptPassword", OracleDbType.NVarchar2).Value = decryptPassword;
            cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
           DataTable dt= ClsOracleDataBase.GetDataTable("PasswordMessgeSave", cmd, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                // ToString never returns null, so empty columns arrive as "" and are stopped by
                // the IsNullOrEmpty check below.
                string mobileNo = (dt.Rows[0]["MOBILE_NO"].ToString().Trim()) ?? "";
                string message = (dt.Rows[0]["MESSAGE"].ToString().Trim()) ?? "";
                if (!string.IsNullOrEmpty(mobileNo) && !string.IsNullOrEmpty(message))
                {
                    string MobNo = "91" + decrypt.Decrypt(mobileNo);
                    CommanCls.logerrors("UserMasterOrclBal", "SavePasswordMessage", "called SendSmsMessage Method");
                    var response = CommanCls.SendSmsMessage(MobNo, message);
                    CommanCls.logerrors("UserMasterOrclBal", "SavePasswordMessage", "Got Response : " + response);
                }
            }
        }
        /// <summary>
        /// Sends the delete-decision alert to the user's creator. userID and loggedInUser are plain
        /// integer strings. The procedure must return a row with CheckerAccess and createdUserId;
        /// an empty result makes Rows[0] throw to the caller. Without checker access nothing is
        /// sent. Review status 8 sends the approved text, 9 sends the rejected text, and any other
        /// status sends nothing.
        /// </summary>
        public void sendDeletEmail(string userID, string loggedInUser, int reviewStatus, string userName)
        {
            cmd = new OracleCommand();
            cmd.Parameters.Add("V_UserId", OracleDbType.Int32).Value = Convert.ToInt32(userID);
            cmd.Parameters.Add("v_loggedInUser", OracleDbType.Int32).Value = Convert.ToInt32(loggedInUser);
            cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            DataTable dt = ClsOracleDataBase.GetDataTable("UDPcheckUserAccess", cmd, "");
            bool checkerAccess = Convert.ToBoolean(dt.Rows[0]["CheckerAccess"]);
            string createdBy = dt.Rows[0]["createdUserId"].ToString();
            if (checkerAccess)
            {
                CommanCls c = new CommanCls();
                string data = "";
               

                if (reviewStatus == 8)
                {
                    data = "Delete Request has Been Approved For " + userName;
                    EmailServiceOralBAL obj = new EmailServiceOralBAL();
                    obj.InsertEmailAlerts(createdBy, "GFBS User Delete", data, Convert.ToInt32(AlertTypes.userMaster));
                }
                else if (reviewStatus == 9)
                {
                    data = "Delete Request has Been Rejected For " + userName;
                    EmailServiceOralBAL obj = new EmailServiceOralBAL();
                    obj.InsertEmailAlerts(createdBy, "GFBS User Delete", data, Convert.ToInt32(AlertTypes.userMaster));
                }
            }

        }
        /// <summary>
        /// Returns the user's current role ids, each wrapped with EncryptStringAES; an empty id
        /// stays empty. Exceptions propagate unchanged.
        /// </summary>
        public List<RoleClass> GetRoleById(String UserId)
        {
            DataTable dt = new DataTable();
            var roleList = new List<RoleClass>();
            try
            {
                CommanCls.informationLog("UserMasterOrclBAL", "GetRoleById", "Decrypt parameter value to get Roles by UserId", "Step 2");
                cmd = new OracleCommand();
                clsEncr decryptEncrypt = new clsEncr();
                string UserIdData = decryptEncrypt.DecryptStringAES(UserId);
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserIdData);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("UserMasterOrclBAL", "GetRoleById", "SP UDPGetRolesByUserId Exe", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("UDPGetRolesByUserId", cmd, "");

                foreach (DataRow dr in dt.Rows)
                {
                    RoleClass role = new RoleClass();
                    role.RoleId = dr["roleId"].ToString() == "" ? "" : decryptEncrypt.EncryptStringAES(dr["roleId"].ToString());
                    roleList.Add(role);
                }
                CommanCls.informationLog("UserMasterOrclBAL", "GetRoleById", "Function End to get Roles by UserId", "Step 4 End");
                return roleList;
            }
            catch (Exception )
            {
                throw;
            }
        }
        /// <summary>
        /// Same shape as GetRoleById, but reads the user's previous roles from GetOldRoleByuserId.
        /// </summary>
        public List<RoleClass> GetOldRoleByuserId(String UserId)
        {
            DataTable dt = new DataTable();
            var roleList = new List<RoleClass>();
            try
            {
                CommanCls.informationLog("UserMasterOrclBAL", "GetOldRoleByuserId", "Decrypt userid to get Old Roles by UserId", "Step 2");
                cmd = new OracleCommand();
                clsEncr decryptEncrypt = new clsEncr();
                string UserIdData = decryptEncrypt.DecryptStringAES(UserId);
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserIdData);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("UserMasterOrclBAL", "GetOldRoleByuserId", "SP GetOldRoleByuserId Exe", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetOldRoleByuserId", cmd, "");

                foreach (DataRow dr in dt.Rows)
                {
                    RoleClass role = new RoleClass();
                    role.RoleId = dr["roleId"].ToString() == "" ? "" : decryptEncrypt.EncryptStringAES(dr["roleId"].ToString());
                    roleList.Add(role);
                }
                CommanCls.informationLog("UserMasterOrclBAL", "GetOldRoleByuserId", "Function End to get Old Roles by UserId", "Step 4 End");
                return roleList;
            }
            catch (Exception )
            {
                throw;
            }
        }
        /// <summary>
        /// Builds the role XML for the save procedure and keeps the first entry of each RoleId. For
        /// example, ids 3, 5, 3 give &lt;rows&gt;&lt;UserRole&gt;
        /// &lt;RoleId&gt;3&lt;/RoleId&gt;&lt;/UserRole&gt;&lt;UserRole&gt;
        /// &lt;RoleId&gt;5&lt;/RoleId&gt;&lt;/UserRole&gt;&lt;/rows&gt;. An empty list gives
        /// &lt;rows&gt;&lt;/rows&gt;, and a null list makes GroupBy throw.
        /// </summary>
        public string GetXmlPath(List<RoleClass> roleClass)
        {
            System.Text.StringBuilder dirXml = new System.Text.StringBuilder();
            dirXml.Append("<rows>");
            var rolList = roleClass.GroupBy(x => x.RoleId).Select(x => x.First()).ToList();
            foreach (var item in rolList)
            {
                dirXml.Append("<UserRole> <RoleId>" + item.RoleId + "</RoleId></UserRole>");
            }
            dirXml.Append("</rows>");
            return dirXml.ToString();
        }
        /// <summary>
        /// Works the same way as GetXmlPath, but for ULB ids wrapped in ULB elements.
        /// </summary>
        public string GetXmlPath1(List<ULBListModel> ULBListModel)
        {
            System.Text.StringBuilder dirXml = new System.Text.StringBuilder();
            dirXml.Append("<rows>");
            var ULBList = ULBListModel.GroupBy(x => x.Id).Select(x => x.First()).ToList();
            foreach (var item in ULBList)
            {
                dirXml.Append("<ULB> <Id>" + item.Id + "</Id></ULB>");
            }
            dirXml.Append("</rows>");
            return dirXml.ToString();
        }
        /// <summary>
        /// Returns the number of rows UDPCheckExistEmail finds for the email, so 0 means the email
        /// is unused.
        /// </summary>
        public int fnValidateEmail(string emailId)
        {
            int flag = 0;
            try
            {

                cmd = new OracleCommand();
                cmd.Parameters.Add("@Email", OracleDbType.Varchar2).Value = emailId;
                cmd.Parameters.Add("@EmailExists", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            
                flag = ClsOracleDataBase.GetDataSet("UDPCheckExistEmail", cmd).Tables[0].Rows.Count;
               
            }
            catch (Exception)
            {
                throw;
            }
            return flag;
        }
        /// <summary>
        /// Deletes or requests deletion of a user through DeleteUserById. Both ids must be wrapped.
        /// Whatever the first cell of the first row holds is returned as the message.
        /// </summary>
        public string DeleteUserMasterById(String id, String loggedinUserId)
        {
            string message = string.Empty;
            cmd = new OracleCommand();
            try
            {
                CommanCls.informationLog("UserMasterOrclBAL", "DeleteUserMasterById", "Function start to delete user by id", "Step 2");
                string ids = decrypt.DecryptStringAES(id);
                string loggedUserId = decrypt.DecryptStringAES(loggedinUserId);
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(ids);
                cmd.Parameters.Add("v_loggedinUserId", OracleDbType.Int32).Value = Convert.ToInt32(loggedUserId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("UserMasterOrclBAL", "DeleteUserMasterById", "SP DeleteUserById Exe", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("DeleteUserById", cmd);
                message = Convert.ToString(ds.Tables[0].Rows[0][0]);

                CommanCls.informationLog("UserMasterOrclBAL", "DeleteUserMasterById", "Function End to delete user by id", "Step 4 End");
                return message;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// GetBranch and GetCustomer call the same procedure. The flag selects the row set, and
        /// each row's id and name are mapped into BankCorporateId and BankCorporateName. Failures
        /// return the shared Objuser with ErrorMsg.
        /// </summary>
        public List<UserModel> GetBranch(String flag)
        {
            var BarnchandCustomer = new List<UserModel>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_vFlag", OracleDbType.Varchar2).Value = flag;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = ClsOracleDataBase.GetDataTable("UDPGetCustomerandBranch", cmd, "barnchandCustomer");

                if (dt.Rows.Count > 0)
                {
                    BarnchandCustomer = (from DataRow dr in dt.Rows
                                         select new UserModel()
                                         {
                                             BankCorporateId = Convert.ToInt32(dr["BranchId"]),
                                             BankCorporateName = dr["BranchName"].ToString(),

                                         }).ToList();


                }
                return BarnchandCustomer;
            }
            catch (Exception ex)
            {
               
                if (ex.Message != "")
                {
                    CommanCls c = new CommanCls();
                    Objuser.ErrorMsg = c.ErrorFun();
                    BarnchandCustomer.Add(Objuser);
                }
                return BarnchandCustomer;

            }
        }
        /// <summary>
        /// Reads the customer columns CustPkId and CustomerName from the same procedure GetBranch
        /// uses.
        /// </summary>
        public List<UserModel> GetCustomer(String flag)
        {
            var BarnchandCustomer = new List<UserModel>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_vFlag", OracleDbType.Varchar2).Value = flag;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = ClsOracleDataBase.GetDataTable("UDPGetCustomerandBranch", cmd, "barnchandCustomer");

                if (dt.Rows.Count > 0)
                {
                    BarnchandCustomer = (from DataRow dr in dt.Rows
                                         select new UserModel()
                                         {
                                             BankCorporateId = Convert.ToInt32(dr["CustPkId"]),
                                             BankCorporateName = dr["CustomerName"].ToString(),
                                         }).ToList();


                }
                return BarnchandCustomer;
            }
            catch (Exception ex)
            {

                if (ex.Message != "")
                {
                    CommanCls c = new CommanCls();
                    Objuser.ErrorMsg = c.ErrorFun();
                    BarnchandCustomer.Add(Objuser);
                }
                return BarnchandCustomer;

            }
        }
        /// <summary>
        /// Sends a whole upload batch as one XmlType parameter and returns the procedure's Message.
        /// UserId is a plain integer string here, not opened with DecryptStringAES.
        /// </summary>
        public string fnUploadUser(string uploadUser, String UserId)
        {
            string message = string.Empty;
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_UploadUserXml", OracleDbType.XmlType).Value = uploadUser;
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                cmd.Parameters.Add("v_Cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
              
                DataTable dt = ClsOracleDataBase.GetDataTable("UDPUploadUser", cmd, "uploadUser");
                message = Convert.ToString(dt.Rows[0]["Message"]);

            }
            catch (Exception)
            {
                throw;
            }
            return message;
        }
        /// <summary>
        /// Returns two entries: the first holds the user's name and created date, the second the
        /// same name with the updated date. A missing side gives an entry with null values. The
        /// name in the second entry also comes from the first table.
        /// </summary>
        public List<UserCreatedUpdated> GetCreatedNUpdatedUserMaster(string userId)
        {
            try
            {
                CommanCls.informationLog("UserMasterOrclBAL", "GetCreatedNUpdatedUserMaster", "Function start to get Update and created user", "Step 2");
                DataSet ds = new DataSet();
                var userWiseData = new List<UserCreatedUpdated>();
                string Id = "";
                
                try
                {
                    // Numeric input is used as is. Otherwise DecryptStringAES is tried, and
                    // Decrypt is the fallback when that yields empty. Errors here are swallowed,
                    // leaving Id empty, so Convert.ToInt32 below throws and the outer catch
                    // rethrows.
                    if (!CommanCls.Numeric(userId))
                    {
                        Id = decrypt.DecryptStringAES(userId);
                        if (Id == "")
                        {
                            Id = decrypt.Decrypt(userId);
                        }
                    }
                    else
                    {
                        Id = userId;
                    }
                }
                catch
                {

                }
                

                cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(Id);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                
                CommanCls.informationLog("UserMasterOrclBAL", "GetCreatedNUpdatedUserMaster", "SP GetCreatedNUpdatedUserMaster Exe", "Step 3");
                ds = ClsOracleDataBase.GetDataSet("GetCreatedNUpdatedUserMaster", cmd);
                
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        userWiseData.Add(new UserCreatedUpdated
                        {

                            UserName = decrypt.Decrypt(ds.Tables[0].Rows[0]["FirstName"].ToString()) + " " + decrypt.Decrypt(ds.Tables[0].Rows[0]["LastName"].ToString()),
                            CreatedDate = ds.Tables[0].Rows[0]["CreatedDate"].ToString()

                        });
                    }
                    else
                    {
                        userWiseData.Add(new UserCreatedUpdated
                        {

                            UserName = null,
                            CreatedDate = null

                        });
                    }
                    if (ds.Tables[1].Rows.Count > 0)
                    {
                        userWiseData.Add(new UserCreatedUpdated
                        {

                            UserName = decrypt.Decrypt(ds.Tables[0].Rows[0]["FirstName"].ToString()) + " " + decrypt.Decrypt(ds.Tables[0].Rows[0]["LastName"].ToString()),
                            UpdatedDate = ds.Tables[1].Rows[0]["UpdatedDate"].ToString()
                        });
                        
                    }
                    else
                    {
                        userWiseData.Add(new UserCreatedUpdated
                        {

                            UserName = null,
                            UpdatedDate = null

                        });
                    }
                }
                CommanCls.informationLog("UserMasterOrclBAL", "GetCreatedNUpdatedUserMaster", "Function end to get Update and created user", "Step 4 End");
                return userWiseData;
            }
            catch (Exception )
            {
                throw;
            }
        }
        /// <summary>
        /// Returns the user's transaction limit as a double. On any failure it returns 0 and only
        /// sets ErrorMsg on the shared Objuser, which this method never returns, so callers see 0.
        /// A null scalar also converts to 0.
        /// </summary>
        public double GetUserTransactionLimit(int id)
        {
            clsEncr decryptEncrypt = new clsEncr();
            double limit = 0;
            try
            {
                CommanCls.informationLog("UserMasterOrclBAL", "GetUserTransactionLimit", "Function start to get User Transaction Limit", "Step 1");
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = id;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("UserMasterOrclBAL", "GetUserTransactionLimit", "SP UDPGetUserTransactionLimit Exe", "Step 2");
                limit = Convert.ToDouble(ClsOracleDataBase.ExecuteScalar("UDPGetUserTransactionLimit", cmd));
            }
            catch (Exception ex)
            {
               
                if (ex.Message != "")
                {
                    CommanCls c = new CommanCls();

                    Objuser.ErrorMsg = c.ErrorFun();
                }
            }
            CommanCls.informationLog("UserMasterOrclBAL", "GetUserTransactionLimit", "Function end to get User Transaction Limit", "Step 3 End");
            return limit;
        }
        /// <summary>
        /// Authorizes or rejects one user through BulkUserMasterAuthorize. All four strings must be
        /// wrapped integers. It returns "" on success or the ErrorFun text on failure. The
        /// Add(name, value) overload lets the provider infer the parameter types.
        /// </summary>
        public string UserMasterBulkAuthorize(string UserId, string UserMasterId, string ReviewStatus, string Status)
        {
            string message = "";
            try
            {
                CommanCls.informationLog("UserMasterOrclBAL", "UserMasterBulkAuthorize", "Function Start to bulk authorize user master", "Step 2");
                string Ids = decrypt.DecryptStringAES(UserId);
                string userMasterId = decrypt.DecryptStringAES(UserMasterId);
                string reviewStatus = decrypt.DecryptStringAES(ReviewStatus);
                string status = decrypt.DecryptStringAES(Status);
                OracleCommand cmd = new OracleCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("p_UserId", Convert.ToInt32(userMasterId));
                cmd.Parameters.Add("v_ReviewStatus", Convert.ToInt32(reviewStatus));
                cmd.Parameters.Add("v_Status", Convert.ToInt32(status));
                cmd.Parameters.Add("v_UserId", Convert.ToInt32(Ids));

                CommanCls.informationLog("UserMasterOrclBAL", "UserMasterBulkAuthorize", "SP BulkUserMasterAuthorize Exe", "Step 3");
                DataTable objeTable = ClsOracleDataBase.GetDataTable("BulkUserMasterAuthorize", cmd, "");
               
                CommanCls.informationLog("UserMasterOrclBAL", "UserMasterBulkAuthorize", "Function End to bulk authorize user master", "Step 4 End");
                return message;
            }
            catch (Exception ex)
            {
               
                if (ex.Message != "")
                {
                    CommanCls clsLoginDAL = new CommanCls();

                    message = clsLoginDAL.ErrorFun();
                }
                return message;

            }
        }
        /// <summary>
        /// Runs BulkUserMasterAuthorize once per user, using each user's review status and one
        /// shared status. The calls are separate, so an exception part way leaves earlier users
        /// already processed, skips the rest, and returns the ErrorFun text. An empty list does
        /// nothing and returns "".
        /// </summary>
        public string UserMasterBulkAuthorize1(List<UserModel> userList, string UserId, string AuthorizeStatus)
        {
            string message = "";
            int count = 1;
            try
            {

                string Ids = decrypt.DecryptStringAES(UserId);
                if(userList.Count > 0)
                {
                    for (int j = 0; j < userList.Count; j++)
                    {
                        OracleCommand cmd = new OracleCommand();
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add("p_UserId", Convert.ToInt32(decrypt.DecryptStringAES(userList[j].UserId)));
                        cmd.Parameters.Add("v_ReviewStatus", userList[j].reviewStatus);
                        cmd.Parameters.Add("v_Status", Convert.ToInt32(AuthorizeStatus));
                        cmd.Parameters.Add("v_UserId", Convert.ToInt32(Ids));

                        DataTable objeTable = ClsOracleDataBase.GetDataTable("BulkUserMasterAuthorize", cmd, "");
                        
                    }
                }
                
                return message;
            }
            catch (Exception ex)
            {
               
                if (ex.Message != "")
                {
                    CommanCls clsLoginDAL = new CommanCls();

                    message = clsLoginDAL.ErrorFun();
                }
                return message;

            }
        }


        /// <summary>
        /// Records a login: stores the token for the user, then updates the last login date. Both
        /// procedures get the same value from checkDecryptedValue. Any error is logged and
        /// rethrown.
        /// </summary>
        public void UpdateTokenInDb(string userName, string token)
        {
            try
            {
                
                CommanCls.informationLog("UserMasterOrclBAL", "UpdateTokenInDb", "Decrypt username", "Step 2");
                OracleCommand cmd = new OracleCommand();
                clsEncr decryptEncrypt = new clsEncr();
              
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("p_userName", checkDecryptedValue(userName));
                cmd.Parameters.Add("p_token", token);
                CommanCls.informationLog("UserMasterOrclBAL", "UpdateTokenInDb", "SP UDPUpdateToken Exe", "Step 3");
                ClsOracleDataBase.ExecuteScalar("UDPUpdateToken", cmd);
                OracleCommand cmd2 = new OracleCommand();
                cmd2.CommandType = CommandType.StoredProcedure;
                cmd2.Parameters.Add("v_Email", OracleDbType.Varchar2).Value = checkDecryptedValue(userName);
                CommanCls.informationLog("UserMasterOrclBAL", "UpdateTokenInDb", "SP UDPUpdateLastLoginDate Exe", "Step 4 End");
                ClsOracleDataBase.ExecuteNonQuery("UDPUpdateLastLoginDate", cmd2);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterOrclBAL", "UpdateTokenInDb", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Returns the input unchanged if Decrypt accepts it, and otherwise returns its Encrypt
        /// form. Either way the result is in stored form, whether the caller passed plain or
        /// encrypted text.
        /// </summary>
        public string checkDecryptedValue(string data)
        {
            clsEncr cls = new clsEncr();
            try
            {
                string val = cls.Decrypt(data);
                return data;
            }
            catch
            {
                return cls.Encrypt(data);
            }
        }

        /// <summary>
        /// Checks an MPIN through validate_user_login and returns a dynamic object with msg, status
        /// and MpinSetOn. days is the configured PassExpiry minus whole days since the MPIN was
        /// set. For example, with PassExpiry 90 and an MPIN set 85 days ago, days is 5, and a
        /// "TRUE" status gets the expiry warning. A negative result marks the MPIN expired and sets
        /// status to boolean false. At exactly 0 the procedure's message stays.
        /// </summary>
        public dynamic ValidateMpin(string mpin, string deviceId, string userid)
        {

            try
            {
                string message = "";
                string enyUserId = userid;
                userid = decrypt.DecryptStringAES(userid);
                OracleCommand cmd = new OracleCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("p_mpin", mpin);
                cmd.Parameters.Add("p_userid", OracleDbType.Int32).Value = userid;
                cmd.Parameters.Add("p_deviceId", OracleDbType.Varchar2).Value = deviceId;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = ClsOracleDataBase.GetDataTable("validate_user_login", cmd, "validate_user_login");
                message = Convert.ToString(dt.Rows[0]["Message"]);
                dynamic apiResponse = new ExpandoObject();
                apiResponse.msg = (message);
                apiResponse.status = (dt.Rows[0]["status"].ToString());
                // MPINUPDATEDON must parse as a date; a null column makes Convert.ToDateTime
                // throw, which is logged and rethrown.
                apiResponse.MpinSetOn = (Convert.ToDateTime(dt.Rows[0]["MPINUPDATEDON"].ToString()));
                DateTime UpdateMpinOn = DateTime.Now;
                int days = Convert.ToInt32(ConfigurationManager.AppSettings["PassExpiry"]) - (UpdateMpinOn.Subtract(apiResponse.MpinSetOn).Days);
                if ((days <= 10 && days > 0) && (apiResponse.status == "TRUE"))
                {
                    apiResponse.msg = ("Mpin will expire in " + days + ".Please reset Mpin.");
                }
                else if (days < 0)
                {
                    apiResponse.msg = ("Mpin Expired");
                    apiResponse.status = (false);
                }
                
                
                return apiResponse;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterOrclBAL", "UpdateTokenInDb", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Looks up a mobile session by session id and client IP. With no rows, the returned object
        /// has only isValid=false, so callers must check isValid before reading TID, UID or the
        /// others, which exist only on a hit.
        /// </summary>
        public dynamic ValidateMobileUser(string mSessionId, string ipadddr)
        {
            try
            {
                OracleCommand cmd = new OracleCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("p_mSessionId", mSessionId);
                cmd.Parameters.Add("p_userIp", ipadddr);
                DataTable dt = ClsOracleDataBase.GetDataTable("getMobileSessions", cmd, "");
                dynamic apiResponse = new ExpandoObject();
                if (dt.Rows.Count == 0)
                {
                    apiResponse.isValid = (false);
                }
                else
                {
                    apiResponse.TID = (dt.Rows[0]["TID"].ToString());
                    apiResponse.TExp = (dt.Rows[0]["TExp"].ToString());
                    apiResponse.UID = (dt.Rows[0]["UID"].ToString());
                    apiResponse.UType = (dt.Rows[0]["UType"].ToString());
                    apiResponse.PID = (dt.Rows[0]["PID"].ToString());
                    apiResponse.LoginUserId = (dt.Rows[0]["LoginUserId"].ToString());
                    apiResponse.isValid = (true);
                }
                
                return apiResponse;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterOrclBAL", "UpdateTokenInDb", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Returns the row count of usermaster as text, by running the query directly rather than
        /// through a stored procedure.
        /// </summary>
        public string testdb()
        {
            try
            {
                OracleCommand cmd = new OracleCommand("select count(1) from usermaster");
                return Convert.ToString(ClsOracleDataBase.ExecuteScalar(cmd));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterOrclBAL", "UpdateTokenInDb", ex);
                throw ex;
            }
        }
        /// <summary>
        /// CheckUserToken, CheckUserSession and CheckUserApkSession each turn one scalar into a
        /// bool. A non-zero number gives true and a null result gives false.
        /// </summary>
        public bool CheckUserToken(string token)
        {
            OracleCommand cmd = new OracleCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("p_token", token);
            cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            bool isValid = Convert.ToBoolean(ClsOracleDataBase.ExecuteScalar("UDPCheckUserToken", cmd));
            return isValid;
        }
        public bool CheckUserSession(string sessionid)
        {
            OracleCommand cmd = new OracleCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("p_sessionid", sessionid);
            cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            bool isValid = Convert.ToBoolean(ClsOracleDataBase.ExecuteScalar("CheckUserSession", cmd));
            return isValid;
        }
        public bool CheckUserApkSession(string sessionid)
        {
            OracleCommand cmd = new OracleCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("p_sessionid", sessionid);
            cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            bool isValid = Convert.ToBoolean(ClsOracleDataBase.ExecuteScalar("CheckUserApkSession", cmd));
            return isValid;
        }
        /// <summary>
        /// Checks the current password: the wrapped password is opened, re-encrypted into stored
        /// form with Encrypt, and compared by UDPIsPasswordExists.
        /// </summary>
        public bool fnUserPasswordExist(string Password, String UserId)
        {
            clsEncr clsEncr = new clsEncr();
            clsEncr clsEncr1 = new clsEncr();
            string UserIds = clsEncr.DecryptStringAES(UserId);
            string CurrentPassAES = clsEncr.DecryptStringAES(Password);
            string currentPass = clsEncr1.Encrypt(CurrentPassAES);
            OracleCommand cmd = new OracleCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserIds);
            cmd.Parameters.Add("v_Password", OracleDbType.Varchar2).Value = currentPass.ToString();
            cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            bool isValid = Convert.ToBoolean(ClsOracleDataBase.ExecuteScalar("UDPIsPasswordExists", cmd));
            return isValid;
        }
        /// <summary>
        /// Builds plain rows for export. Personal fields are decrypted and left plain, ids are not
        /// wrapped, and both password fields are masked. vName is split on whitespace, and its
        /// first two parts are decrypted separately, so a vName with fewer than two parts throws
        /// and the error item is returned. RoleNames and formatedBithDate are still wrapped.
        /// </summary>
        public List<UserModel> GetUesrListForExport(string UserId)
        {
            clsEncr encryptDecrypt = new clsEncr();
            var User = new List<UserModel>();
            try
            {
                UserId = decrypt.DecryptStringAES(UserId);
                cmd = new OracleCommand();
               cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                DataTable dt = ClsOracleDataBase.GetDataTable("GetUserMasterExport", cmd, "");
                if (dt.Rows.Count > 0)
                {
                    User = (from DataRow dr in dt.Rows
                            select new UserModel()
                            {
                                UserId = dr["UserId"].ToString() == "" ? "" : dr["UserId"].ToString(),
                                RoleName = dr["RoleName"].ToString() == "" ? "" : dr["RoleName"].ToString(),
                                FirstName = encryptDecrypt.Decrypt(dr["FirstName"].ToString()),
                                MiddleName = encryptDecrypt.Decrypt(dr["MiddleName"].ToString()),
                                LastName = encryptDecrypt.Decrypt(dr["LastName"].ToString()),
                                UserName = (decrypt.Decrypt(dr["vName"].ToString().Split()[0]) + " " + encryptDecrypt.Decrypt(dr["vName"].ToString().Split()[1])),
                                Gender =dr["Gender"].ToString(),
                                EmailId = dr["Email"].ToString() == "" ? "" : decrypt.Decrypt(dr["Email"].ToString()),
                                MobileNumber = dr["MobileNumber"].ToString() == "" ? "" : decrypt.Decrypt(dr["MobileNumber"].ToString()),
                                CountryId = Convert.ToInt32(dr["CountryId"].ToString()),
                                StateId = Convert.ToInt32(dr["StateId"].ToString()),
                                CityId = Convert.ToInt32(dr["CityId"].ToString()),

                                State = Convert.ToString(dr["StateName"]),
                                City = Convert.ToString(dr["CityName"]),

                                IsActive = dr["IsActive"].ToString(),
                                AltMobileNumber = dr["AltMobileNumber"].ToString() == "" ? "" : decrypt.Decrypt(dr["AltMobileNumber"].ToString()),
                                Address = dr["Address"].ToString(),
                                AltAddress = dr["AlternateAddress"].ToString(),
                                limit = dr["limit"].ToString(),
                                BirthDate = decrypt.Decrypt(dr["BirthDate"].ToString()),
                                Pincode = dr["Pincode"].ToString(),
                                UserType = dr["UserType"].ToString(),
                                BankCorpUser = dr["BankCorpUser"].ToString(),
                                BranchUser = dr["BranchUser"].ToString(),
                                Password = "********",
                                CnfrmPassword = "********",

                                ErrorMsg = "",
                                TransactionLimit = Convert.ToString(dr["TransactionLimit"]),
                                //added code for adding createdDate and updatedDate
                                DateCreated = dr["sortdate"].ToString() == "" ? "" : Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd"),
                                CreatedDate = dr["sortdate"].ToString() == "" ? "" : Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt"),
                                CreatedName = decrypt.Decrypt(dr["CreatedName"].ToString()),
                                UpdatedName = dr["UpdatedName"].ToString(),
                                UpdatedDate = dr["updateddate"].ToString() == "" ? "" : Convert.ToDateTime(dr["updateddate"]).ToString("dd-MM-yyyy hh:mm tt"),
                                UserTypedesc = dr["UserTypedesc"].ToString(),
                                UserTypeName = dr["UserTypeName"].ToString(),
                                reviewStatus = Convert.ToInt32(dr["ReviewStatus"].ToString()),
                                RoleNames = dr["RoleNames"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["RoleNames"].ToString()),
                                formatedBithDate = decrypt.EncryptStringAES(decrypt.Decrypt(dr["BirthDate"].ToString())),
                                CustomerName = dr["CustomerName"].ToString(),
                                BranchName = dr["BranchName"].ToString(),
                                RequestType = dr["RequestType"].ToString() == "" ? "" : (dr["RequestType"].ToString()),
                                CreatedBy = dr["createdby"].ToString(),
                                IsUserDisabled = false
                            }).ToList();


                }
                return User;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterOrclBAL", "Userlist", ex);
                if (ex.Message != "")
                {
                    CommanCls c = new CommanCls();

                    Objuser.ErrorMsg = c.ErrorFun();
                    User.Add(Objuser);
                }
                return User;
            }
        }
        /// <summary>
        /// Lists users for a wrapped id that is bound as v_AccountId. Only id, role, first and last
        /// name and email are filled, and the email comes back plain.
        /// </summary>
        public List<UserModel> GetUserNonMappedUser(string UserId)
        {
            clsEncr encryptDecrypt = new clsEncr();
            var User = new List<UserModel>();
            try
            {
                UserId = decrypt.DecryptStringAES(UserId);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_AccountId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                DataTable dt = ClsOracleDataBase.GetDataTable("GetUserNonMappedUser", cmd, "");
                if (dt.Rows.Count > 0)
                {
                    User = (from DataRow dr in dt.Rows
                            select new UserModel()
                            {
                                UserId = dr["UserId"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["UserId"].ToString()),
                                RoleName = dr["RoleName"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["RoleName"].ToString()),
                                FirstName = encryptDecrypt.Decrypt(dr["FirstName"].ToString()),
                                LastName = encryptDecrypt.Decrypt(dr["LastName"].ToString()),
                                EmailId = dr["Email"].ToString() == "" ? "" : decrypt.Decrypt(dr["Email"].ToString()),
                            }).ToList();
                }
                return User;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterOrclBAL", "Userlist", ex);
                if (ex.Message != "")
                {
                    CommanCls c = new CommanCls();

                    Objuser.ErrorMsg = c.ErrorFun();
                    User.Add(Objuser);
                }
                return User;
            }
        }
        /// <summary>
        /// Runs GetConcatenatedUsers into a 4000-character output parameter, then loads the export
        /// rows for the same user. Names are returned exactly as stored, without Decrypt, while ids
        /// and vName are wrapped.
        /// </summary>
        public List<UserModel> GetUserList(string UserId)
        {

            var ConcatenatedCustomerIds = new List<UserMapped>();
            var User = new List<UserModel>();
            try
            {
                UserId = decrypt.DecryptStringAES(UserId);
                cmd = new OracleCommand();
                
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                OracleParameter outputParam = new OracleParameter("p_concatenated_items", OracleDbType.Varchar2, 4000)
                {
                    Direction = ParameterDirection.Output
                };
                cmd.Parameters.Add(outputParam);
                ClsOracleDataBase.ExecuteNonQuery("GetConcatenatedUsers", cmd);

                // The output value is read only after ExecuteNonQuery has run, because the
                // provider fills output parameters during execution.
                string concatenatedItems = outputParam.Value.ToString();
                if (!string.IsNullOrEmpty(concatenatedItems))
                {
                    ConcatenatedCustomerIds.Add(new UserMapped
                    {
                        Ids = concatenatedItems
                    });
                }
                cmd = new OracleCommand();
                
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);


                DataTable dt = ClsOracleDataBase.GetDataTable("GetUserMasterExport", cmd, "");
                if (dt.Rows.Count > 0)
                {
                    User = (from DataRow dr in dt.Rows
                            select new UserModel()
                            {
                                UserId = dr["UserId"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["UserId"].ToString()),
                                FirstName = dr["FirstName"].ToString(),
                                MiddleName = dr["MiddleName"].ToString(),
                                LastName = dr["LastName"].ToString(),
                                UserName = (dr["vName"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["vName"].ToString())),
                                IsUserDisabled = false
                            }).ToList();


                }
                return User;
            }
            catch (Exception ex)
            {
                
                if (ex.Message != "")
                {
                    CommanCls c = new CommanCls();

                    Objuser.ErrorMsg = c.ErrorFun();
                    User.Add(Objuser);
                }
                return User;
            }

        }
        /// <summary>
        /// GetDesignationList and GetGradeList map Id, NAME and VALUE, turning DBNull into empty
        /// strings. Errors are logged and rethrown.
        /// </summary>
        public List<EmpDesignation> GetDesignationList()
        {
            DataSet ds;
            var ULB = new List<EmpDesignation>();

            try
            {
                CommanCls.informationLog("UserMasterOrclBAL", "GetDesignationList", "Function start to get Designation List", "Step 2");

                cmd = new OracleCommand();
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("UserMasterOrclBAL", "GetDesignationList", "SP GetDesignationList Exe", "Step 3");
                ds = ClsOracleDataBase.GetDataSet("GetDesignationList", cmd);
                DataTable dT = ds.Tables[0];
                foreach (DataRow dr in dT.Rows)
                {
                    EmpDesignation DesignationList = new EmpDesignation();
                    DesignationList.Id = dr["Id"] != DBNull.Value ? dr["Id"].ToString() : string.Empty;
                    DesignationList.Name = dr["NAME"] != DBNull.Value ? dr["NAME"].ToString() : string.Empty;
                    DesignationList.Value = dr["VALUE"] != DBNull.Value ? dr["VALUE"].ToString() : string.Empty;
                    ULB.Add(DesignationList);
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterOrclBAL", "GetDesignationList", ex);
                throw;
            }
            CommanCls.informationLog("UserMasterOrclBAL", "GetDesignationList", "Function end to get Designation List", "Step 4 End");
            return ULB;
        }
        public List<EmpGrade> GetGradeList()
        {
            DataSet ds;
            var ULB = new List<EmpGrade>();

            try
            {
                CommanCls.informationLog("UserMasterOrclBAL", "GetGradeList", "Function start to get Grade List", "Step 2");

                cmd = new OracleCommand();
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("UserMasterOrclBAL", "GetGradeList", "SP GetGradeList Exe", "Step 3");
                ds = ClsOracleDataBase.GetDataSet("GetGradeList", cmd);

                DataTable dT = ds.Tables[0];
                foreach (DataRow dr in dT.Rows)
                {
                    EmpGrade EmpGrade = new EmpGrade();
                    EmpGrade.Id = dr["Id"] != DBNull.Value ? dr["Id"].ToString() : string.Empty;
                    EmpGrade.Name = dr["NAME"] != DBNull.Value ? dr["NAME"].ToString() : string.Empty;
                    EmpGrade.Value = dr["VALUE"] != DBNull.Value ? dr["VALUE"].ToString() : string.Empty;
                    ULB.Add(EmpGrade);
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ULBMaterOrclBAL", "GetGradeList", ex);
                throw;
            }
            CommanCls.informationLog("UserMasterOrclBAL", "GetGradeList", "Function end to get Grade List", "Step 4 End");
            return ULB;
        }
        /// <summary>
        /// Returns a new empty list for every input without querying anything.
        /// </summary>
        public List<UserMapped> GetConcatenatedUsers(int UserId)
        {
            var UserIds = new List<UserMapped>();
            return UserIds;
        }
        /// <summary>
        /// Lists the accounts open to a user for a customer. A customer id that opens to the
        /// literal "undefined" is sent as 0, and any other non-numeric value throws. Account id and
        /// number are wrapped; the name is returned plain.
        /// </summary>
        public List<AssociatedAcList> GetAssociatedAcList(String UserId, String Customerid)
        {
            try
            {
                UserId = decrypt.DecryptStringAES(UserId);
                Customerid = decrypt.DecryptStringAES(Customerid);
                DataTable dt;

                var AssociatedAcListClass = new List<AssociatedAcList>();
              
                OracleCommand cmd = new OracleCommand();

                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                if(Customerid== "undefined" )
                {
                    cmd.Parameters.Add("v_Customerid", OracleDbType.Int32).Value = 0;
                }
                else
                {
                    cmd.Parameters.Add("v_Customerid", OracleDbType.Int32).Value = Convert.ToInt32(Customerid);
                }
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GetAssociatedAcList", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    AssociatedAcList AssociatedAc = new AssociatedAcList();
                    AssociatedAc.accountid = dr["accountid"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["accountid"].ToString());
                    AssociatedAc.accountnumber = dr["accountnumber"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["accountnumber"].ToString());
                    AssociatedAc.accountname = dr["accountname"].ToString();
                    AssociatedAcListClass.Add(AssociatedAc);
                }
                return AssociatedAcListClass;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Reads the stored password, decrypts it and returns it wrapped with EncryptStringAES. A
        /// null scalar makes ToString throw, and that error is rethrown.
        /// </summary>
        public string GetUserPassword(string userId)
        {
            try
            {
                string data;
                clsEncr encryptDecrypt = new clsEncr();
                string UserIdData = encryptDecrypt.DecryptStringAES(userId);
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserID", OracleDbType.Int32).Value = Convert.ToInt32(UserIdData);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                data = ClsOracleDataBase.ExecuteScalar("GetUserPassword", cmd).ToString();
                data = encryptDecrypt.Decrypt(data);
                data = encryptDecrypt.EncryptStringAES(data);
                return data;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Changes a password. All three inputs must be wrapped. The current and new values are
        /// converted to stored form and checked by UDPUserPassword. A new password that breaks the
        /// rule returns a message starting "ERROR :" without calling the database. Otherwise the
        /// procedure's message is returned, or the ErrorFun text on failure.
        /// </summary>
        public string UpdatePassword(string userId, string currentPass, string password)
        {
            string message = "";
            string responseCode;
            bool flag = true;
            try
            {
                clsEncr encryptDecrypt = new clsEncr();
                clsEncr clsEncr = new clsEncr();
                string UserIds = encryptDecrypt.DecryptStringAES(userId);
                string CurrentPassAES = encryptDecrypt.DecryptStringAES(currentPass);
                string NewPassAES = encryptDecrypt.DecryptStringAES(password);
                string currentPass1 = clsEncr.Encrypt(CurrentPassAES);
                string Password1 = clsEncr.Encrypt(NewPassAES);


                // This is the same rule SaveUserMasterDetails applies: a digit, a lowercase
                // letter, an uppercase letter, one of @#$% and at least 8 characters. An empty new
                // password skips the check.
                if (NewPassAES != "" && !Regex.Match(NewPassAES, @"((?=.*\d)(?=.*[a-z])(?=.*[A-Z])(?=.*[@#$%]).{8,40})").Success)
                {
                    flag = false;
                    message = "ERROR : Password must be atleast 8 characters in length with 1 uppercase, 1 digit and 1 special character";
                    responseCode = "-1";
                }

                if (flag)
                {
                    OracleCommand cmd = new OracleCommand();
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserIds);
                    cmd.Parameters.Add("v_CurrentPassword", OracleDbType.Varchar2).Value = currentPass1.ToString();
                    cmd.Parameters.Add("v_Password", OracleDbType.Varchar2).Value = Password1.ToString();
                    cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    message = ClsOracleDataBase.ExecuteScalar("UDPUserPassword", cmd).ToString();
                    // The SMS step runs only on this exact success text.
                    if (message == "Updated successfully")
                    {
                        OracleCommand cmd1 = new OracleCommand();
                        cmd1.CommandType = CommandType.StoredProcedure;
                        cmd1.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserIds);
                        cmd1.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                       DataTable dt= ClsOracleDataBase.GetDataTable("GENERATERESETPASSWORDSMS", cmd1, "");

                        if (dt != null && dt.Rows.Count > 0)
                        {
                            string mobileNo = (dt.Rows[0]["MOBILE_NO"].ToString().Trim()) ?? "";
                            string message1 = (dt.Rows[0]["MESSAGE"].ToString().Trim()) ?? "";
                            if (!string.IsNullOrEmpty(mobileNo) && !string.IsNullOrEmpty(message1))
                            {
                                // A missing isDevMode setting defaults to "true", so the SMS is
                                // sent only when the setting is explicitly false. The mobile
                                // number is used as returned, without the Decrypt and "91" prefix
                                // that SavePasswordMessage applies.
                                bool isDevMode = Convert.ToBoolean(ConfigurationManager.AppSettings["isDevMode"] ?? "true");
                                if (!isDevMode)
                                {

                                    CommanCls.logerrors("UserMasterOrclBal", "UpdatePassword", "called SendSmsMessage Method");
                                    var response = CommanCls.SendSmsMessage(mobileNo, message1);
                                    CommanCls.logerrors("UserMasterOrclBal", "UpdatePassword", "Got Response : " + response);

                                }
                            }

                        }
                    }
                }



         
    }
            catch (Exception ex)
            {
               
                if (ex.Message != "")
                {
                    CommanCls clsLoginDAL = new CommanCls();

                    message = clsLoginDAL.ErrorFun();
                }
            }
            return message;
        }
        /// <summary>
        /// Builds the account-mapping XML for the save procedure. Each entry is looked up by
        /// corporate name and account number. A hit overwrites CustomerId and AccountId on the
        /// caller's own objects; a miss keeps whatever ids they held. userid is written into every
        /// element as given. A null list throws, and the error is logged and rethrown.
        /// </summary>
        public string GetXmlForAssociatedAcNo(List<AssociatedAcNoCustomer> AssociatedAc, string userid)
        {
            System.Text.StringBuilder dirXml = new System.Text.StringBuilder();
            string message = "";
            clsEncr encryptDecrypt = new clsEncr();
            try
            {
                dirXml.Append("<rows>");

                foreach (AssociatedAcNoCustomer acNoCustomer in AssociatedAc)
                {
                    OracleCommand cmd = new OracleCommand();
                    cmd.Parameters.Add("v_CorporateName", OracleDbType.Varchar2).Value = acNoCustomer.CorporateName;
                    cmd.Parameters.Add("v_AssociatedAcNumber", OracleDbType.Varchar2).Value = acNoCustomer.AssociatedAcNumber;
                    cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    DataTable dt = ClsOracleDataBase.GetDataTable("GetAcIdAndCustIdList", cmd, "");
                    if (dt.Rows.Count > 0)
                    {
                        DataRow dr = dt.Rows[0];
                        acNoCustomer.CustomerId = Convert.ToInt32(dr["CustomerId"].ToString());
                        acNoCustomer.AccountId = Convert.ToInt32(dr["AccountId"].ToString());
                    }


                    // For example, user 7 mapped to customer 3 and account 12 with Status A gives
                    // <AssociatedAcNoCustomer>
                    // <UserId>7</UserId><CustomerId>3</CustomerId><AccountId>12</AccountId><Status>A</Status></AssociatedAcNoCustomer>.
                    dirXml.Append("<AssociatedAcNoCustomer> <UserId>" + userid + "</UserId><CustomerId>" + acNoCustomer.CustomerId.ToString() + "</CustomerId><AccountId>" + acNoCustomer.AccountId.ToString() + "</AccountId><Status>" + acNoCustomer.Status + "</Status></AssociatedAcNoCustomer>");
                }
                dirXml.Append("</rows>");
                return dirXml.ToString();
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterOrclBAL", "GetXmlForAssociatedAcNo", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Returns the user's account mappings with corporate name, account number and status
        /// exactly as stored. UserAccountmappingId must be numeric, or the error is logged and
        /// rethrown.
        /// </summary>
        public List<AssociatedAcNoCustomer> GetUserAccountMappingData(String userid)
        {

            try
            {
                CommanCls.informationLog("UserMasterOrclBAL", "GetUserAccountMappingData", "get User Account mapping data by userid", "Step 2");
                DataTable dt;
                clsEncr decryptEncrypt = new clsEncr();
                string UserIdData = decryptEncrypt.DecryptStringAES(userid);
                var dirAssociatedAcNoCustomerClass = new List<AssociatedAcNoCustomer>();

                OracleCommand cmd = new OracleCommand();

                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserIdData);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("UserMasterOrclBAL", "GetUserAccountMappingData", "SP GetUserAccountMappingData Exe", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetUserAccountMappingData", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    AssociatedAcNoCustomer AssociatedAcNoCustomer = new AssociatedAcNoCustomer();

                    AssociatedAcNoCustomer.UserAccountmappingId = Convert.ToInt32(dr["UserAccountmappingId"].ToString());
                    AssociatedAcNoCustomer.CorporateName = dr["CorporateName"].ToString();
                    AssociatedAcNoCustomer.AssociatedAcNumber = dr["AssociatedAcNumber"].ToString();
                    AssociatedAcNoCustomer.Status = dr["Status"].ToString();
                    dirAssociatedAcNoCustomerClass.Add(AssociatedAcNoCustomer);
                }
                CommanCls.informationLog("UserMasterOrclBAL", "GetUserAccountMappingData", "Functrion End to get User Account mapping data by userid", "Step 4 End");
                return dirAssociatedAcNoCustomerClass;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterOrclBAL", "GetUserAccountMappingData", ex);
                throw ex;
            }
        }
    
        /// <summary>
        /// Unlocks a user by wrapped id and returns the procedure's scalar as text.
        /// </summary>
        public string UnlockUser(string userId)
        {
            try
            {
                string data;
                clsEncr encryptDecrypt = new clsEncr();
                userId = encryptDecrypt.DecryptStringAES(userId);
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserID", OracleDbType.Int32).Value = Convert.ToInt32(userId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                data = ClsOracleDataBase.ExecuteScalar("UnlockUser", cmd).ToString();
                return data;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterOrclBAL", "UnlockUser", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Checks an employee id against the directory and returns erroMsg, mail and isValid. When
        /// isDevMode is true every id is accepted. A missing setting converts to false, so the LDAP
        /// check runs. A hit returns the input id as mail, not a directory attribute. A missing
        /// entry or any directory error gives "User Not Found".
        /// </summary>
        public dynamic checkEmployeeID(string emp)
        {
            dynamic retObj = new ExpandoObject();
            bool isDevMode = Convert.ToBoolean(ConfigurationManager.AppSettings["isDevMode"]);
            if (isDevMode) {
                retObj.erroMsg = ("");
                retObj.mail = (emp);
                retObj.isValid = (true);
                return retObj;
            }
            int port = Convert.ToInt32(ConfigurationManager.AppSettings["AdsDomainPort"]);
            // A missing AdsDomainPort setting converts to 0, which puts port 0 into the LDAP path.
            var ldapstring = "LDAP://" + ConfigurationManager.AppSettings["AdsDomainName"] + ":" + port;
            try
            {
                CommanCls.informationLog("UserMasterOrclBAL", "GetUserAccountMappingData", "Function start to check bank user", "Step 2");

                DirectoryEntry entry = new DirectoryEntry(ldapstring);
                DirectorySearcher searcher = new DirectorySearcher(entry);
                // Backslash is escaped first so the escapes added after it are not escaped again.
                // The other replacements stop *, parentheses and NUL in the id from changing the
                // search filter.
                string safeEmp = (emp ?? "").Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
                searcher.Filter = "(&(objectCategory=person)(sAMAccountName=" + safeEmp + "))";
                // FindOne returns null when nothing matches, which leaves the not-found values set
                // just below in place.
                SearchResult result = searcher.FindOne();
                retObj.erroMsg = ("User Not Found");
                retObj.mail = ("");
                retObj.isValid = (false);
                if (result != null)
                {
                    retObj.erroMsg = ("");
                    retObj.mail = (emp);
                    retObj.isValid = (true);
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("Catch LDAP", "error", ex);
                retObj.erroMsg = ("User Not Found");
                retObj.mail = ("");
                retObj.isValid = (false);
            }

            CommanCls.informationLog("UserMasterOrclBAL", "GetUserAccountMappingData", "Functrion End to Check bank user", "Step 3 End");
            return retObj;
        }




    }


}
