/*
 * Runs login and one-time-password (OTP) checks against Oracle stored procedures and maps the
 * result rows into a Login model. GetLoginData reads the user row and works out password-expiry
 * days and dormancy from appSettings. It then records the login or marks the user dormant, and
 * sets an error for deleted, dormant or inactive users. For an active user with OTP enabled, it
 * calls GenerateOTP or GenerateOTPForMobile and stores the session id. VerifyOTP later compares a
 * submitted code with the stored encrypted one inside a five-minute window, and the PIN-attempt
 * methods pass a decrypted user id to their procedures.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Newtonsoft.Json;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Configuration;
using System.Data;
using System.Linq;

namespace LMSBankApi.OracleServices
{
    public class LoginOrclBAL
    {
        /// <summary>
        /// Each method that uses this field (GetLoginData, VerifyOTP, both OTP generators and both
        /// PIN-attempt methods) replaces it with a new command before adding parameters, so calls
        /// running at the same time on one instance share it; checkUserLogin and the session-id
        /// updaters use a local command instead.
        /// </summary>
        public OracleCommand cmd;
        /// <summary>
        /// Returns a Login whose ErrorMsg is null when the user may go on. When spUserLogin returns
        /// no row, the model keeps the values of a new Login. ismobile "yes" selects the mobile
        /// path, and on that path a non-null isMpin skips mobile OTP generation.
        /// </summary>
        public Login GetLoginData(string email, string _userType, string password, bool issso, string ismobile = null, string isMpin = null)
        {
            try
            {
                // User type "0" is sent as 2; any value that is not numeric makes Convert.ToInt32
                // throw when the parameter is built, and the catch logs and rethrows it.
                if (_userType == "0")
                {
                    _userType = "2";
                }
                Login loginModel = new Login();
                // Session lookups and session-id writes below go through this separate instance.
                LoginOrclBAL loginService = new LoginOrclBAL();

                clsEncr objEncr = new clsEncr();
                // Built from the current time down to four fractional digits. It becomes either
                // the web or the mobile session id and is stored through UpdateSessionId or
                // UpdateApkSessionId.
                string tempsession = DateTime.Now.ToString("yyyymmddhhmmssffff");
                // Read before any update in this call, so IsUserLoggedIn reflects the state stored
                // before this login; checkUserLogin throws if GetsessionId returns no row.
                string isUserLoggedIn = loginService.checkUserLogin(email);
                string _password = "";
                if (password != "")
                {
                    _password = objEncr.Encrypt((password));
                }

                else if (loginModel.IsActive == 1 && loginModel.IsOTPEnabled && ismobile == "yes" && loginModel.ErrorMsg == null)
                {

                }
                DataTable dt = new DataTable();
                cmd = new OracleCommand();

                // spUserLogin looks the user up by email and numeric user type and returns its row
                // through the v_cursor ref cursor.
                cmd.Parameters.Add("v_Email", OracleDbType.Varchar2).Value = email;

                cmd.Parameters.Add("v_UserType", OracleDbType.Int32).Value = Convert.ToInt32(_userType);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("spUserLogin", cmd, "");
                // Logs the returned row count, including zero when no user matched.
                CommanCls.logerrors("GetLoginData", "spUserLogin", dt.Rows.Count.ToString());


                // Only the first row is read.
                if (dt.Rows.Count > 0)
                {

                    clsEncr objEncrypt = new clsEncr();
                    DataRow r = dt.Rows[0];
                    loginModel.UserId = Convert.ToInt32(r["UserId"].ToString());
                    // Name, email, middle name and mobile columns are stored encrypted and
                    // decrypted here; the other text columns are copied as-is, and Password is
                    // kept in its stored form in encryptPassword.
                    loginModel.FirstName = objEncr.Decrypt(r["FirstName"].ToString());
                    loginModel.LastName = objEncr.Decrypt(r["LastName"].ToString());
                    loginModel.encryptPassword = r["Password"].ToString();
                    loginModel.Email = objEncr.Decrypt(r["Email"].ToString());
                    // Numeric columns go through ToString and then Convert.ToInt32, so a DBNull
                    // column becomes "" and throws FormatException, which ends in the catch.
                    loginModel.EmployeeId = Convert.ToInt32(r["EmployeeId"].ToString());
                    loginModel.UserName = r["UserName"].ToString();
                    loginModel.MiddleName = objEncr.Decrypt(r["MiddleName"].ToString());
                    loginModel.Gender = r["Gender"].ToString();
                    loginModel.MobileNumber = objEncr.Decrypt(r["MobileNumber"].ToString());
                    loginModel.AltMobileNumber = r["AltMobileNumber"].ToString();
                    loginModel.Address = r["Address"].ToString();
                    loginModel.Ulbname = r["ulbname"].ToString();
                    loginModel.AlternateAddress = r["AlternateAddress"].ToString();
                    loginModel.CountryId = Convert.ToInt32(r["CountryId"].ToString());
                    loginModel.StateId = Convert.ToInt32(r["StateId"].ToString());
                    loginModel.CityId = Convert.ToInt32(r["CityId"].ToString());
                    loginModel.Pincode = Convert.ToInt32(r["Pincode"].ToString());
                    loginModel.IsActive = Convert.ToInt32(r["IsActive"].ToString());
                    loginModel.UserType = Convert.ToInt32(r["UserType"].ToString());
                    // RoleName is returned AES-encrypted with EncryptStringAES rather than in
                    // clear text.
                    loginModel.RoleName = objEncrypt.EncryptStringAES(r["RoleName"].ToString());
                    loginModel.Isdelete = Convert.ToInt32(r["Isdelete"]);
                    loginModel.UserStatus = Convert.ToInt32(r["UserStatus"]);
                    loginModel.isDormant = Convert.ToInt32(r["IsDormant"]);
                    // IsGFBS and IsOTPEnabled come from appSettings, not the row; a missing
                    // setting reaches Convert.ToBoolean as null and gives false.
                    loginModel.IsGFBS = Convert.ToBoolean(ConfigurationManager.AppSettings["IsGFBS"]);
                    // An empty date column becomes an empty string; otherwise the date is
                    // re-rendered in the current culture's default format.
                    loginModel.LastLoginDate = r["LastLoginDate"].ToString() != "" ? Convert.ToDateTime(r["LastLoginDate"]).ToString() : "";
                    loginModel.Mobilelastlogin = r["MOBILELASTLOGIN"].ToString() != "" ? Convert.ToDateTime(r["MOBILELASTLOGIN"]).ToString() : "";
                    loginModel.IsOTPEnabled = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOTPEnabled"]);
                    // Exactly one of Sessionid and MobileSessionId gets tempsession, depending on
                    // whether ismobile is "yes"; the other is empty.
                    loginModel.Sessionid = ismobile != "yes" ? tempsession : "";
                    loginModel.MobileSessionId = ismobile == "yes" ? tempsession : "";
                    loginModel.IsUserLoggedIn = isUserLoggedIn;

                    // Without a password creation date, the current time is used, so dateDiff is
                    // zero days and the full PassExpiry remains.
                    DateTime lastRestDateTime = r["passcreationdate"].ToString() != "" ? Convert.ToDateTime(r["passcreationdate"]) : DateTime.Now;
                    DateTime currentDate = DateTime.Now;
                    TimeSpan dateDiff = currentDate - lastRestDateTime;
                    // Days left before the password expires, clamped at zero. With PassExpiry 90
                    // and a password set 100 days ago, 90 - 100 = -10 becomes 0, which later sends
                    // v_resetpass = 1.
                    loginModel.PassExpiry = Math.Max(0, (Convert.ToInt32(ConfigurationManager.AppSettings["PassExpiry"]) - dateDiff.Days));
                    // A stored IsActive of 2 is raised to 1 when reviewstatus is 4 or 7; every
                    // other combination keeps the stored value.
                    loginModel.IsActive = (Convert.ToInt32(r["reviewstatus"].ToString()) == 4 || Convert.ToInt32(r["reviewstatus"].ToString()) == 7) && loginModel.IsActive == 2 ? 1 : loginModel.IsActive;

                    // A user with no LastLoginDate counts as logging in now, giving a 0-day gap,
                    // so they pass the dormancy test.
                    DateTime lastLogin = r["LastLoginDate"].ToString() != "" ? Convert.ToDateTime(r["LastLoginDate"]) : DateTime.Now;
                    // Mobile logins always take the update branch; web logins take it only when
                    // fewer than DormantDays whole days have passed since the last login. With
                    // DormantDays 90, a last login 90 days ago fails the < test and marks the user
                    // dormant.
                    if (((currentDate - lastLogin).Days < Convert.ToInt32(ConfigurationManager.AppSettings["DormantDays"]) && ismobile != "yes") || ismobile == "yes")
                    {
                        var cmdd = new OracleCommand();
                        cmdd.Parameters.Add("v_Email", OracleDbType.Varchar2).Value = email;
                        // v_resetpass is 1 exactly when PassExpiry has reached 0; v_ismobile is 1
                        // for mobile logins and 0 otherwise.
                        cmdd.Parameters.Add("v_resetpass", OracleDbType.Int32).Value = loginModel.PassExpiry == 0 ? 1 : 0;
                        cmdd.Parameters.Add("v_ismobile", OracleDbType.Int32).Value = ismobile != "yes" ? 0 : 1;
                        bool ss = ClsOracleDataBase.ExecuteNonQuery("UDPUpdateCurrentLoginDate", cmdd) > 0;
                    }
                    else
                    {
                        // A web user past the dormancy limit is sent by id to
                        // UDPUpdateUserDormantStatus. The model gets isDormant 1, UserStatus 0 and
                        // an error message, which also blocks the OTP steps below.
                        OracleCommand cmdds = new OracleCommand();
                        cmdds.Parameters.Add("v_Id", OracleDbType.Varchar2).Value = loginModel.UserId;
                        bool ss = ClsOracleDataBase.ExecuteNonQuery("UDPUpdateUserDormantStatus", cmdds) > 0;
                        loginModel.ErrorMsg = "User is dormanted.Please Contact Administrator";
                        loginModel.isDormant = 1;
                        loginModel.UserStatus = 0;
                    }


                    // Each check below fills ErrorMsg only while it is still empty, so the first
                    // message set wins. The dormancy message from the else branch above outranks
                    // all of these, and "User Does Not Exist." outranks the dormant and inactive
                    // messages.
                    if (loginModel.Isdelete == 1 || Convert.ToInt32(r["reviewstatus"].ToString()) == 8)
                    {
                        if (loginModel.ErrorMsg == null || loginModel.ErrorMsg == "")
                        {
                            loginModel.ErrorMsg = "User Does Not Exist.";
                        }
                    }
                    if (loginModel.UserStatus == 0 && loginModel.isDormant == 1)
                    {
                        if (loginModel.ErrorMsg == null || loginModel.ErrorMsg == "")
                        {
                            loginModel.ErrorMsg = "User is dormanted.Please Contact Administrator.";
                        }
                    }
                    // UserStatus 0 with isDormant 0 is reported as inactive rather than dormant.
                    if (loginModel.UserStatus == 0 && loginModel.isDormant == 0)
                    {
                        if (loginModel.ErrorMsg == null || loginModel.ErrorMsg == "")
                        {
                            loginModel.ErrorMsg = "User is Inactive.";
                        }
                    }
                }
                // OTP is generated only when IsActive is 1, OTP is enabled in config and no error
                // was set. Web logins get GenerateOTP plus a stored web session id; mobile logins
                // get GenerateOTPForMobile and an APK session id only when isMpin is null.
                if (loginModel.IsActive == 1 && loginModel.IsOTPEnabled && ismobile != "yes" && loginModel.ErrorMsg == null)
                {
                    // Runs on this instance and replaces its cmd; the returned status text is not
                    // used.
                    GenerateOTP(loginModel.UserId, loginModel.MobileNumber);
                    loginService.UpdateSessionId(email, tempsession);
                }
                else if (loginModel.IsActive == 1 && loginModel.IsOTPEnabled && ismobile == "yes" && loginModel.ErrorMsg == null)
                {
                    if (isMpin == null)
                    {
                        GenerateOTPForMobile(loginModel.UserId, loginModel.MobileNumber);
                        loginService.UpdateApkSessionId(email, tempsession);
                    }
                }

                // Every mobile login without an error stores the APK session id here, even when
                // OTP is disabled or isMpin was given; after the OTP branch above, the same value
                // is written a second time.
                if (ismobile == "yes" && loginModel.ErrorMsg == null)
                {
                    loginService.UpdateApkSessionId(email, tempsession);
                }

                return loginModel;

            }
            catch (Exception ex)
            {
                // Logged under GetLoginData and passed on to the caller.
                CommanCls.logerrors("LoginOrclBAL", "GetLoginData", ex);
                throw (ex);
            }
        }
        /// <summary>
        /// Returns GetsessionId's IsUserLoggedIn column from the first row as text. If no row comes
        /// back, Rows[0] throws IndexOutOfRangeException, which is logged and rethrown.
        /// </summary>
        public string checkUserLogin(string email)
        {
            try
            {
                string isUserLoggedIn = "";
                OracleCommand cmd = new OracleCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("p_email", email);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable resultdt = ClsOracleDataBase.GetDataTable("GetsessionId", cmd, "");
                isUserLoggedIn = resultdt.Rows[0]["IsUserLoggedIn"].ToString();

                return isUserLoggedIn;

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LoginOrclBAL", "checkUserLogin", ex);
                throw (ex);
            }
        }

        /// <summary>
        /// Stores the web session id for the email through UpdateSessionId; the scalar result is
        /// not read.
        /// </summary>
        public void UpdateSessionId(string email, string sessionid)
        {
            try
            {
                OracleCommand cmd = new OracleCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("p_email", email);
                cmd.Parameters.Add("p_sessionid", sessionid);
                ClsOracleDataBase.ExecuteScalar("UpdateSessionId", cmd);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LoginOrclBAL", "UpdateSessionId", ex);
                throw (ex);
            }
        }
        /// <summary>
        /// Mobile counterpart of UpdateSessionId, writing through UPDATEAPKSESSIONID; its failures
        /// are logged under the name UpdateSessionId.
        /// </summary>
        public void UpdateApkSessionId(string email, string sessionid)
        {
            try
            {
                OracleCommand cmd = new OracleCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("p_email", email);
                cmd.Parameters.Add("p_sessionid", sessionid);
                ClsOracleDataBase.ExecuteScalar("UPDATEAPKSESSIONID", cmd);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LoginOrclBAL", "UpdateSessionId", ex);
                throw (ex);
            }
        }

        /// <summary>
        /// Loads the user by the AES-decrypted userId and checks otpNumber against UserOTP, or
        /// against MobileOTP when ismobile is 1. ErrorMsg stays null on success; otherwise the last
        /// failing check wins, so a wrong code reports "Invalid OTP" even when it is also expired.
        /// With no row, an unfilled model is returned.
        /// </summary>
        public Login VerifyOTP(string userId, int otpNumber, int ismobile)
        {
            try
            {
                Login loginModel = new Login();
                DataTable resultdt = new DataTable();
                clsEncr objEncr = new clsEncr();
                cmd = new OracleCommand();
                string uId = objEncr.DecryptStringAES(userId);
                // The decrypted id is converted to int before binding, so a decryption result that
                // is not numeric throws here.
                cmd.Parameters.Add("v_UserId", OracleDbType.Varchar2).Value = Convert.ToInt32(uId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                resultdt = ClsOracleDataBase.GetDataTable("spUserLoginForOTP", cmd, "");
                if (resultdt.Rows.Count > 0)
                {
                    DataRow r = resultdt.Rows[0];
                    loginModel.UserId = Convert.ToInt32(r["UserId"].ToString());
                    loginModel.FirstName = objEncr.Decrypt(r["FirstName"].ToString());
                    loginModel.LastName = objEncr.Decrypt(r["LastName"].ToString());
                    // Unlike GetLoginData, Password is decrypted into Password and also kept raw
                    // in encryptPassword, while Email, MiddleName and MobileNumber are copied
                    // without decryption.
                    loginModel.Password = objEncr.Decrypt(r["Password"].ToString());
                    loginModel.encryptPassword = r["Password"].ToString();
                    loginModel.Email = r["Email"].ToString();
                    loginModel.EmployeeId = Convert.ToInt32(r["EmployeeId"].ToString());
                    loginModel.UserName = r["UserName"].ToString();
                    loginModel.MiddleName = r["MiddleName"].ToString();
                    loginModel.Gender = r["Gender"].ToString();
                    loginModel.MobileNumber = r["MobileNumber"].ToString();
                    loginModel.AltMobileNumber = r["AltMobileNumber"].ToString();
                    loginModel.Email = r["Email"].ToString();
                    loginModel.Address = r["Address"].ToString();
                    loginModel.AlternateAddress = r["AlternateAddress"].ToString();
                    loginModel.CountryId = Convert.ToInt32(r["CountryId"].ToString());
                    loginModel.StateId = Convert.ToInt32(r["StateId"].ToString());
                    loginModel.CityId = Convert.ToInt32(r["CityId"].ToString());
                    loginModel.Pincode = Convert.ToInt32(r["Pincode"].ToString());
                    loginModel.IsActive = Convert.ToInt32(r["IsActive"].ToString());
                    loginModel.UserType = Convert.ToInt32(r["UserType"].ToString());
                    // A stored "0" or DBNull yields 0; otherwise the encrypted code is decrypted
                    // and parsed. DBNull.ToString() is "", which passes the first test, so the
                    // DBNull test decides.
                    loginModel.UserOTP = (r["UserOTP"].ToString() != "0" && r["UserOTP"] != DBNull.Value) ? Convert.ToInt32(objEncr.Decrypt(r["UserOTP"].ToString())) : 0;
                    loginModel.IsActive = (Convert.ToInt32(r["reviewstatus"].ToString()) == 4 || Convert.ToInt32(r["reviewstatus"].ToString()) == 7) && loginModel.IsActive == 2 ? 1 : loginModel.IsActive;
                    // True only for a non-null, non-zero column.
                    loginModel.HasResetPassword = r["HasResetPassword"] != DBNull.Value && Convert.ToInt32(r["HasResetPassword"].ToString()) != 0;
                    if (ismobile == 1)
                    {
                        loginModel.MobileOTP = (r["MobileOTP"].ToString() != "0" && r["MobileOTP"] != DBNull.Value) ? Convert.ToInt32(objEncr.Decrypt(r["MobileOTP"].ToString())) : 0;
                        if (r["MobileOTPTime"] == DBNull.Value)
                        {
                            loginModel.OTPCreatedTime = null;
                            loginModel.ErrorMsg = "OTP Time not available";
                        }
                        else
                        {
                            loginModel.MobileOTP = (r["MobileOTP"].ToString() != "0" && r["MobileOTP"] != DBNull.Value) ? Convert.ToInt32(objEncr.Decrypt(r["MobileOTP"].ToString())) : 0;
                            DateTime MobileOTPTime = Convert.ToDateTime(r["MobileOTPTime"]);
                            // A code older than five minutes by server clock expires: one stored
                            // at 10:00 is rejected after 10:05.
                            if (MobileOTPTime < DateTime.Now.AddMinutes(-5))
                            {
                                loginModel.OTPCreatedTime = null;
                                loginModel.ErrorMsg = "OTP Expired";
                            }
                        }
                        // Checked after the time tests, so a mismatch overwrites an expiry or
                        // missing-time message.
                        if (loginModel.MobileOTP != otpNumber)
                        {
                            loginModel.ErrorMsg = "Invalid OTP";
                        }
                    }
                    else
                    {
                        // The web OTP follows the same rules, using OTPTime and UserOTP.
                        if (r["OTPTime"] == DBNull.Value)
                        {
                            loginModel.OTPCreatedTime = null;
                            loginModel.ErrorMsg = "OTP Time not available";
                        }
                        else
                        {
                            DateTime utno = Convert.ToDateTime(r["OTPTime"]);
                            if (utno < DateTime.Now.AddMinutes(-5))
                            {
                                loginModel.OTPCreatedTime = null;
                                loginModel.ErrorMsg = "OTP Expired";
                            }
                        }
                        if (loginModel.UserOTP != otpNumber)
                        {
                            loginModel.ErrorMsg = "Invalid OTP";
                        }
                    }
                }
                return loginModel;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Gets a code from CommanCls.GetOTPOrDefault and stores it, plain and encrypted, with the
        /// mobile number through UDPGenerateOTP. It then sends the SMS text the procedure returns.
        /// The result is "OTP sent successfully." when the procedure returned a row, and "" when it
        /// returned none.
        /// </summary>
        public string GenerateOTP(int userId, string mobileNo)
        {
            try
            {
                string isSms = "";
                clsEncr objEncr = new clsEncr();
                Random random = new Random();
                string OTPNO = CommanCls.GetOTPOrDefault();
                var encryptOtpNumber = objEncr.Encrypt(OTPNO);
                // A non-empty number gets the 91 prefix, so 1234567890 becomes 911234567890; null
                // or empty stays "". The prefixed form is what gets bound as v_mobileNumber.
                var mno = string.IsNullOrEmpty(mobileNo) ? "" : "91" + mobileNo;
                var encryptMobileNumber = objEncr.Encrypt(mno); ;
                mobileNo = mno;
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = userId;
                cmd.Parameters.Add("v_mobileNumber", OracleDbType.Varchar2).Value = mobileNo;
                cmd.Parameters.Add("v_otpNumber", OracleDbType.Varchar2).Value = OTPNO;
                cmd.Parameters.Add("v_encryptOtpNumber", OracleDbType.Varchar2).Value = encryptOtpNumber;
                cmd.Parameters.Add("v_encryptMobileNumber", OracleDbType.Varchar2).Value = encryptMobileNumber;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = DAL.ClsOracleDataBase.GetDataTable("UDPGenerateOTP", cmd, "");
                if (dt != null && dt.Rows.Count > 0)
                {
                    // The SMS target and text come from the procedure's row, not from the
                    // arguments.
                    string mobileNumber = dt.Rows[0]["MOBILE_NO"].ToString().Trim() ?? "";
                    string messageBody = dt.Rows[0]["MESSAGE"].ToString().Trim() ?? "";
                    // A missing isDevMode setting counts as true, and in that mode the success
                    // text is returned without sending an SMS.
                    bool isDevelopmentMode = Convert.ToBoolean(ConfigurationManager.AppSettings["isDevMode"] ?? "true");
                    if (isDevelopmentMode)
                    {
                        isSms = "OTP sent successfully.";
                        return isSms;
                    }

                    // Only a row with both a number and a message calls SendSmsMessage; the
                    // gateway response is only logged, and the success text is returned either
                    // way.
                    if (!String.IsNullOrEmpty(mobileNumber) && !String.IsNullOrEmpty(messageBody))
                    {
                        CommanCls.logerrors("LoginOrclBAL", "GenerateOTP", "Called SendSmsMessage method");
                        string responseMessages = CommanCls.SendSmsMessage(mobileNumber, messageBody);
                        CommanCls.logerrors("LoginOrclBAL", "GenerateOTP", responseMessages);
                    }

                    isSms = "OTP sent successfully.";
                }
                return isSms;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LoginOrclBAL", "GenerateOTP", ex);
                throw;
            }
        }
        /// <summary>
        /// Same flow as GenerateOTP, stored through UDPGENERATEMOBILEOTP; VerifyOTP with ismobile 1
        /// checks the MobileOTP column instead of UserOTP.
        /// </summary>
        public string GenerateOTPForMobile(int userId, string mobileNo)
        {
            try
            {
                string isSms = "";
                clsEncr objEncr = new clsEncr();
                Random random = new Random();
                string OTPNO = CommanCls.GetOTPOrDefault();
                var encryptOtpNumber = objEncr.Encrypt(OTPNO);
                var mno = string.IsNullOrEmpty(mobileNo) ? "" : "91" + mobileNo;
                var encryptMobileNumber = objEncr.Encrypt(mno); ;
                mobileNo = mno;
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = userId;
                cmd.Parameters.Add("v_mobileNumber", OracleDbType.Varchar2).Value = mobileNo;
                cmd.Parameters.Add("v_otpNumber", OracleDbType.Varchar2).Value = OTPNO;
                cmd.Parameters.Add("v_encryptOtpNumber", OracleDbType.Varchar2).Value = encryptOtpNumber;
                cmd.Parameters.Add("v_encryptMobileNumber", OracleDbType.Varchar2).Value = encryptMobileNumber;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = DAL.ClsOracleDataBase.GetDataTable("UDPGENERATEMOBILEOTP", cmd, "");
                if (dt != null && dt.Rows.Count > 0)
                {
                    string mobileNumber = dt.Rows[0]["MOBILE_NO"].ToString().Trim() ?? "";
                    string messageBody = dt.Rows[0]["MESSAGE"].ToString().Trim() ?? "";
                    bool isDevelopmentMode = Convert.ToBoolean(ConfigurationManager.AppSettings["isDevMode"] ?? "true");
                    if (isDevelopmentMode)
                    {
                        isSms = "OTP sent successfully.";
                        return isSms;
                    }
                    if (!String.IsNullOrEmpty(mobileNumber) && !String.IsNullOrEmpty(messageBody))
                    {
                        CommanCls.logerrors("LoginOrclBAL", "GenerateOTPForMobile", "Called SendSmsMessage method");
                        string responseMessages = CommanCls.SendSmsMessage(mobileNumber, messageBody);
                        CommanCls.logerrors("LoginOrclBAL", "GenerateOTPForMobile", responseMessages);
                    }

                    isSms = "OTP sent successfully.";
                }
                return isSms;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LoginOrclBAL", "GenerateOTPForMobile", ex);
                throw;
            }
        }
        /// <summary>
        /// Passes the AES-decrypted user id to HANDLEMOBILEPINATTEMPT and returns the RESULT column
        /// of its first row, or "" when no row comes back.
        /// </summary>
        public string CheckMobilePinAttempt(string userId)
        {
            try
            {
                string result = "";
                clsEncr objEncr = new clsEncr();
                string uId = objEncr.DecryptStringAES(userId);
                // A null decryption result maps to user id 0; a non-numeric string still throws
                // FormatException, which is logged and rethrown.
                int id = Convert.ToInt32(uId ?? "0");
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = id;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = ClsOracleDataBase.GetDataTable("HANDLEMOBILEPINATTEMPT", cmd, "");
                if (dt != null && dt.Rows.Count > 0)
                {
                    result = dt.Rows[0]["RESULT"].ToString() ?? "Error: Something went wrong";
                }
                return result;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LoginOrclBAL", "CheckMobilePinAttempt", ex);
                throw;
            }
        }
        /// <summary>
        /// Same shape as CheckMobilePinAttempt, but calls RESETMOBILEPINATTEMPT.
        /// </summary>
        public string ResetMobilePinAttempt(string userId)
        {
            try
            {
                string result = "";
                clsEncr objEncr = new clsEncr();
                string uId = objEncr.DecryptStringAES(userId);
                int id = Convert.ToInt32(uId ?? "0");
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = id;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = ClsOracleDataBase.GetDataTable("RESETMOBILEPINATTEMPT", cmd, "");
                if (dt != null && dt.Rows.Count > 0)
                {
                    result = dt.Rows[0]["RESULT"].ToString() ?? "Error: Something went wrong";
                }
                return result;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LoginOrclBAL", "ResetMobilePinAttempt", ex);
                throw;
            }
        }
    }
}
