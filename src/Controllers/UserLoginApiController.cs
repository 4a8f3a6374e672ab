/*
 * Serves the sign-in, one-time-code, password-reset, mPIN, dashboard-token and mobile-logout
 * endpoints of the Web API. Most actions first pass their query arguments through
 * clsEncr.DecryptStringAES. They turn selected values into the clsEncr.Encrypt form and bind them
 * as parameters of named Oracle procedures run through ClsOracleDataBase.GetDataTable, then read
 * the first row of the result. Sign-in and OTP work goes through LoginOrclBAL and
 * UserMasterOrclBAL. The password flows call the procedures directly and send SMS text through
 * CommanCls.SendSmsMessage only when the isDevMode setting is false. Failures either come back as
 * HTTP 200 with CommanCls.ErrorFun text, or are logged and rethrown.
 */
using System;
using System.Web;
using System.Web.Http;
using System.Data;
using System.Linq;
using LMSBankApi.Models;
using System.Net;
using System.Net.Http;
using LMSBankApi.Services;
using LMSBankApi.DAL;
using LMSBankApi.OracleServices;
using Oracle.ManagedDataAccess.Client;
using System.Web.UI.WebControls;
using System.Data.Common;
using System.IO.Compression;
using System.DirectoryServices.AccountManagement;
using System.Configuration;
using System.Diagnostics.Eventing.Reader;
using System.Text.RegularExpressions;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// The class-level Authorize attribute requires an authenticated caller on every action except
    /// the four marked AllowAnonymous: ResendForgotPasswordOtp, ValidateForgotPassword,
    /// ValidateToken and UpdateForgotPassword.
    /// </summary>
    [RoutePrefix("api/UserLoginAPi")]
    [Authorize]
    public class UserLoginApiController : ApiController
    {
        /// <summary>
        /// Used only in catch blocks, where ErrorFun supplies the error text sent to the client in
        /// place of the exception message.
        /// </summary>
        CommanCls Objcls = new CommanCls();
        /// <summary>
        /// Reassigned at the start of each action that uses it. GetLoginData,
        /// ResendForgotPasswordOtp, the inner block of ValidateForgotPassword and both
        /// password-update actions declare a local of the same name that hides this field.
        /// </summary>
        private OracleCommand OrclCmd;
        /// <summary>
        /// Shared by the actions for both directions: DecryptStringAES on incoming arguments, and
        /// Encrypt or EncryptStringAES on values bound or returned. UpdateDefaultPassword and
        /// UpdateForgotPassword declare a local with the same name that hides it.
        /// </summary>
        clsEncr decrypt = new clsEncr();
        private Object encrpt;

        /// <summary>
        /// Decodes the sign-in arguments and resolves the account in one of two ways: through the
        /// getssodetails lookup when usertype is -11, or through a domain credential check for
        /// usertype 1 when directory login is enabled. It then stores the caller's bearer token and
        /// returns the Login model built by LoginOrclBAL.GetLoginData. Failures return a Login
        /// whose ErrorMsg is set, still with HTTP 200.
        /// </summary>
        [HttpPost]
        [Route("GetLoginData")]
        public IHttpActionResult GetLoginData(string username, string usertype, string password, string ismobile = null, string isMpin = null)
        {
            // Used only in the -11 branch to reverse the Encrypt form of the user name.
            clsEncr objclsnew = new clsEncr();
            var request = Request;

            // Get the Authorization header value
            var headers = request.Headers;
            // Left empty when there is no Authorization header, and passed to UpdateTokenInDb as
            // the empty string.
            string tokenEndpoint = "";
            if (headers.Contains("Authorization"))
            {
                // Only the first Authorization value is read.
                tokenEndpoint = headers.GetValues("Authorization").First();
                // Drops the first seven characters, the length of a scheme word plus its space.
                // For example, "Bearer abc" is 10 characters long, so Len is 3 and the result is
                // "abc". The scheme itself is not checked.
                var Len = tokenEndpoint.Length - 7;
                tokenEndpoint = tokenEndpoint.Substring(7, Len);
            }
            // All three arguments must arrive encoded for DecryptStringAES. The ismobile argument
            // is decoded only when it was supplied.
            username = decrypt.DecryptStringAES(username);
            usertype = decrypt.DecryptStringAES(usertype);
            password = decrypt.DecryptStringAES(password);
            // From here on, username holds the Encrypt form. The -11 branch and the directory
            // branch reverse it with Decrypt before using it.
            username = decrypt.Encrypt(username);
            if (ismobile != null)
            {
                // When ismobile is omitted it stays null, which differs from "yes", so the token
                // update below still runs.
                ismobile = decrypt.DecryptStringAES(ismobile);
            }

            bool isSSOLogin = false;
            // The -11 branch swaps the incoming name and type for the Email and usertype columns
            // of the first getssodetails row, and marks the call as SSO so that the directory
            // check is skipped. An empty result throws on Rows[0] and ends in the catch block.
            if (usertype == "-11")
            {
                OracleCommand OrclCmd = new OracleCommand();
                // Spaces are turned back into '+' because a '+' in a query string arrives as a
                // space after URL decoding, and the encoded text can contain '+'.
                string val = objclsnew.Decrypt(username.Replace(" ", "+"));
                // Only the text before the first '|' is used as the SSO user id. For example,
                // "42|abc" gives "42".
                val = val.Split('|')[0];
                username = val;
                OrclCmd.Parameters.Add("p_ssouserid", OracleDbType.Varchar2).Value = val;
                DataTable dt = LMSBankApi.DAL.ClsOracleDataBase.GetDataTable("getssodetails", OrclCmd, "");
                username = dt.Rows[0]["Email"].ToString();
                usertype = dt.Rows[0]["usertype"].ToString();
                isSSOLogin = true;
            }
            string DisplayUserName = username.ToLower();
            Models.Login vmLogin = new Models.Login();
            bool Action = false;
            // Convert.ToBoolean on a missing AdsLoginEnabled setting gives false. The -11 test
            // here sees usertype after the SSO branch may already have replaced it with the
            // database value.
            bool isAdsEnable = Convert.ToBoolean(ConfigurationManager.AppSettings["AdsLoginEnabled"]) && usertype != "-11";
            // Read before the try block, so a missing AdsDomainName setting throws out of the
            // action instead of producing an ErrorMsg.
            string domainName = ConfigurationManager.AppSettings["AdsDomainName"].ToString();
            try
            {
                if (!string.IsNullOrEmpty(usertype))
                {
                    // A usertype that is not numeric throws FormatException into the catch block.
                    // Action becomes true only for the value 1.
                    int val = Convert.ToInt32(usertype);
                    Action = (val == 1) ? true : false;
                }
                if (Action && isAdsEnable && !isSSOLogin)
                {
                    // The domain needs the plain name, so the Encrypt form made at the top is
                    // reversed here.
                    username = decrypt.Decrypt(username);
                    // The context is opened with the caller's own name and password as its
                    // credentials, and ValidateCredentials then checks the same pair against the
                    // domain named by AdsDomainName.
                    using (PrincipalContext context = new PrincipalContext(ContextType.Domain, domainName, username.ToString(), password.ToString()))
                    {
                        if (!context.ValidateCredentials(username, password))
                        {
                            vmLogin.ErrorMsg = "Invalid Credentials";
                            // Returns early with HTTP 200, so neither the token update nor
                            // GetLoginData runs for a rejected directory login.
                            return Ok(vmLogin);
                        }
                        Models.UserMasterRepository userMasterRepository = new Models.UserMasterRepository();

                        // The Encrypt form of the name is passed in two argument positions.
                        // Whatever ValidateUserByEmailId returns replaces username for the token
                        // update and for GetLoginData.
                        string userName = userMasterRepository.ValidateUserByEmailId(decrypt.Encrypt(username.ToString()), false, "", "", decrypt.Encrypt(username.ToString()));
                        username = userName;
                    };
                }
                UserMasterOrclBAL objMstrBL = new UserMasterOrclBAL();
                // The bearer token is stored against the user only for calls not flagged as
                // mobile.
                if (ismobile != "yes")
                {
                    objMstrBL.UpdateTokenInDb(username, tokenEndpoint);
                }

                LoginOrclBAL objLoginBL = new LoginOrclBAL();
                // Receives the possibly replaced username and usertype and the decoded password.
                // The isMpin argument is passed as received, without the DecryptStringAES step
                // that ismobile goes through.
                Models.Login login = objLoginBL.GetLoginData(username, usertype, password, isSSOLogin, ismobile, isMpin);

                return Ok(login);

            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    vmLogin.ErrorMsg = Objcls.ErrorFun();

                }
                // Logged after ErrorMsg is set. The client sees only the ErrorFun text.
                CommanCls.logerrors("UserLoginApiController", "GetLoginData", ex);
                return Ok(vmLogin);
            }

        }
        /// <summary>
        /// Delegates to LoginOrclBAL.VerifyOTP with mode 0, and VerifyMobileOTPNumber below passes
        /// 1. UserId is passed as received, without decoding. Failures are not logged and return an
        /// empty Login with ErrorMsg.
        /// </summary>
        [HttpGet]
        [Route("VerifyOTPNumber")]
        public IHttpActionResult VerifyOTPNumber(string UserId, int otpNumber)
        {
            Models.Login login = new Models.Login();

            try
            {
                LoginOrclBAL objLoginBL = new LoginOrclBAL();
                return Ok(objLoginBL.VerifyOTP(UserId, otpNumber, 0));


            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    login.ErrorMsg = Objcls.ErrorFun();

                }
                return Ok(login);
            }

        }

        /// <summary>
        /// Same as VerifyOTPNumber except for the third VerifyOTP argument, 1 instead of 0.
        /// </summary>
        [HttpGet]
        [Route("VerifyMobileOTPNumber")]
        public IHttpActionResult VerifyMobileOTPNumber(string UserId, int otpNumber)
        {
            Models.Login login = new Models.Login();

            try
            {
                LoginOrclBAL objLoginBL = new LoginOrclBAL();
                return Ok(objLoginBL.VerifyOTP(UserId, otpNumber, 1));


            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    login.ErrorMsg = Objcls.ErrorFun();

                }
                return Ok(login);
            }

        }
        /// <summary>
        /// Binds the session id to the account identified by the Encrypt form of the plain email.
        /// Failures are logged and rethrown, so the caller gets an error response rather than an
        /// ErrorMsg.
        /// </summary>
        [HttpGet]
        [Route("UpdateSessionId")]
        public IHttpActionResult UpdateSessionId(string email, string sessionid)
        {
            try
            {
                LoginOrclBAL objLoginBL = new LoginOrclBAL();
                clsEncr clsEnc = new clsEncr();
                objLoginBL.UpdateSessionId(clsEnc.Encrypt(email), sessionid);

                return Ok();
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserLoginApiController", "UpdateSessionId", ex);
                throw ex;
            }


        }

        /// <summary>
        /// Decodes UserId and parses it as an integer before asking LoginOrclBAL.GenerateOTP for a
        /// new code. A value that does not decode to digits throws into the catch block and returns
        /// a Login with ErrorMsg. mobileNumber is passed as received.
        /// </summary>
        [HttpGet]
        [Route("ResendOTPNumber")]
        public IHttpActionResult ResendOTPNumber(string UserId, string mobileNumber)
        {
            Models.Login login = new Models.Login();

            try
            {
                LoginOrclBAL objLoginBL = new LoginOrclBAL();
                clsEncr clsEnc = new clsEncr();

                string userId = clsEnc.DecryptStringAES(UserId);
                int logID = Convert.ToInt32(userId);
                return Ok(objLoginBL.GenerateOTP(logID, mobileNumber));
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    login.ErrorMsg = Objcls.ErrorFun();

                }
                return Ok(login);
            }

        }

        /// <summary>
        /// Same as ResendOTPNumber but calls GenerateOTPForMobile.
        /// </summary>
        [HttpGet]
        [Route("ResendOTPMobileNumber")]
        public IHttpActionResult ResendOTPMobileNumber(string UserId, string mobileNumber)
        {
            Models.Login login = new Models.Login();

            try
            {
                LoginOrclBAL objLoginBL = new LoginOrclBAL();
                clsEncr clsEnc = new clsEncr();
                string userId = clsEnc.DecryptStringAES(UserId);

                int logID = Convert.ToInt32(userId);
                return Ok(objLoginBL.GenerateOTPForMobile(logID, mobileNumber));
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    login.ErrorMsg = Objcls.ErrorFun();

                }
                return Ok(login);
            }

        }

        /// <summary>
        /// Anonymous endpoint that issues a fresh reset code for the decoded user id.
        /// ADDRESETPASSWORDOTP stores the code both plain and in Encrypt form, and returns the
        /// mobile number and message text. The response is an empty 200 whether or not an SMS went
        /// out. Failures are logged and rethrown.
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        [Route("ResendForgotPasswordOtp")]
        public IHttpActionResult ResendForgotPasswordOtp(string userid)
        {
            try
            {
                clsEncr clsEnc = new clsEncr();
                String randomOTP = CommanCls.GetOTPOrDefault();
                string encryptOtp = clsEnc.Encrypt(randomOTP);
                userid = decrypt.DecryptStringAES(userid);

                OracleCommand OrclCmd = new OracleCommand();
                // A null decoded id is bound as 0.
                OrclCmd.Parameters.Add("v_userid", OracleDbType.Int32).Value = Convert.ToInt32(userid ?? "0");
                OrclCmd.Parameters.Add("v_otp", OracleDbType.Varchar2).Value = randomOTP;
                OrclCmd.Parameters.Add("v_encryptOtpNumber", OracleDbType.Varchar2).Value = encryptOtp;
                // Output ref cursor that GetDataTable reads back into the returned table.
                OrclCmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dtOtpData = ClsOracleDataBase.GetDataTable("ADDRESETPASSWORDOTP", OrclCmd, "");

                if (dtOtpData != null && dtOtpData.Rows.Count > 0)
                {
                    // MOBILE_NO comes back in Encrypt form and is reversed with Decrypt before
                    // sending.
                    string mobilenumber = clsEnc.Decrypt(dtOtpData.Rows[0]["MOBILE_NO"].ToString().Trim()) ?? "";
                    string smsmessage = dtOtpData.Rows[0]["MESSAGE"].ToString().Trim() ?? "";

                    // A missing isDevMode setting defaults to "true", which suppresses the SMS.
                    // Only an explicit "false" sends it.
                    bool isdevmode = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["isDevMode"] ?? "true");
                    if (isdevmode == false && !string.IsNullOrEmpty(mobilenumber) && !string.IsNullOrEmpty(smsmessage))
                    {
                        // logerrors is used here as a trace log around the SMS call, recording
                        // both the call and the raw response.
                        CommanCls.logerrors("UserLoginApiController", "ResendForgotPasswordOtp", "called SendSmsMessage Method");
                        string apiresult = CommanCls.SendSmsMessage(mobilenumber, smsmessage);
                        CommanCls.logerrors("UserLoginApiController", "ResendForgotPasswordOtp", "Got Response : " + apiresult);
                    }
                }

                return Ok();
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserLoginApiController", "ResendForgotPasswordOtp", ex);
                throw;
            }

        }


        /// <summary>
        /// Anonymous first step of the forgot-password flow. It checks the decoded email, mobile
        /// number and date of birth through UDPForgotPassword, and for a match creates and texts a
        /// reset code as ResendForgotPasswordOtp does. It returns the forgotPassword model with
        /// fields encoded by EncryptStringAES. There is no outer try block, so decode or lookup
        /// failures propagate.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        [Route("ValidateForgotPassword")]
        public IHttpActionResult ValidateForgotPassword(string username, string moblieNumber, string dob)
        {
            Models.forgotPassword forgotPass = new forgotPassword();
            username = decrypt.DecryptStringAES(username);
            moblieNumber = decrypt.DecryptStringAES(moblieNumber);
            dob = decrypt.DecryptStringAES(dob);

            // The lookup runs only when the decoded mobile number is exactly 10 characters. Any
            // other length skips to the else branch with userExist "0".
            if (username != null && moblieNumber.ToString().Length == 10)
            {
                DataTable tbl = new DataTable();
                OrclCmd = new OracleCommand();
                clsEncr objClsEncr = new clsEncr();
                OrclCmd.Parameters.Add("v_Email", OracleDbType.Varchar2).Value = objClsEncr.Encrypt(username.ToString());
                OrclCmd.Parameters.Add("v_mobileNumber", OracleDbType.Varchar2).Value = objClsEncr.Encrypt(moblieNumber.ToString());
                // The date of birth is normalised before encoding, so the stored form must match.
                // For example, "1990-03-15 00:00" becomes "1990-03-15" and is then passed through
                // Encrypt.
                OrclCmd.Parameters.Add("v_dob", OracleDbType.Varchar2).Value = objClsEncr.Encrypt(Convert.ToDateTime(dob.ToString()).ToString("yyyy-MM-dd"));
                // v_FromAuth is always 0 from this action.
                OrclCmd.Parameters.Add("v_FromAuth", OracleDbType.Int32).Value = 0;
                OrclCmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                tbl = LMSBankApi.DAL.ClsOracleDataBase.GetDataTable("UDPForgotPassword", OrclCmd, "");
                // An empty result throws on Rows[0].
                forgotPass.userExist = tbl.Rows[0]["UserExist"].ToString();
                forgotPass.userId = tbl.Rows[0]["UserId"].ToString();

                // UserExist is parsed as an integer, then made a bool: "0" is false and any other
                // number is true.
                if (Convert.ToBoolean(Convert.ToInt32(forgotPass.userExist)))
                {

                    try
                    {
                        clsEncr clsEnc = new clsEncr();
                        String randomOTP = CommanCls.GetOTPOrDefault();
                        string encryptOtp = clsEnc.Encrypt(randomOTP);


                        OracleCommand OrclCmd = new OracleCommand();
                        // The code is keyed by the UserId the lookup returned, not by anything the
                        // caller sent.
                        OrclCmd.Parameters.Add("v_userid", OracleDbType.Int32).Value = Convert.ToInt32((tbl.Rows[0]["UserId"].ToString() ?? "0"));
                        OrclCmd.Parameters.Add("v_otp", OracleDbType.Varchar2).Value = randomOTP;
                        OrclCmd.Parameters.Add("v_encryptOtpNumber", OracleDbType.Varchar2).Value = encryptOtp;
                        OrclCmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        DataTable dtOtpData = ClsOracleDataBase.GetDataTable("ADDRESETPASSWORDOTP", OrclCmd, "");

                        if (dtOtpData != null && dtOtpData.Rows.Count > 0)
                        {
                            // Same send rules as ResendForgotPasswordOtp: decode MOBILE_NO, and
                            // text only when isDevMode is explicitly false and both values are
                            // non-empty.
                            string mobilenumber = objClsEncr.Decrypt(dtOtpData.Rows[0]["MOBILE_NO"].ToString().Trim()) ?? "";
                            string smsmessage = dtOtpData.Rows[0]["MESSAGE"].ToString().Trim() ?? "";

                            bool isdevmode = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["isDevMode"] ?? "true");
                            if (isdevmode == false && !string.IsNullOrEmpty(mobilenumber) && !string.IsNullOrEmpty(smsmessage))
                            {
                                CommanCls.logerrors("UserLoginApiController", "ValidateForgotPassword", "called SendSmsMessage Method");
                                string apiresult = CommanCls.SendSmsMessage(mobilenumber, smsmessage);
                                CommanCls.logerrors("UserLoginApiController", "ValidateForgotPassword", "Got Response : " + apiresult);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        CommanCls.logerrors("UserLoginApiController", "ValidateForgotPassword", ex);
                        throw;
                    }
                }
            }
            else
            {
                // userId is left unset on this path.
                forgotPass.userExist = "0";
            }
            // Outgoing fields are encoded with EncryptStringAES, the counterpart of the
            // DecryptStringAES step applied to the inputs.
            forgotPass.userExist = decrypt.EncryptStringAES(forgotPass.userExist);
            forgotPass.userId = decrypt.EncryptStringAES(forgotPass.userId);
            forgotPass.tokenMatched = forgotPass.tokenMatched == null ? null : decrypt.EncryptStringAES(forgotPass.userId);
            return Ok(forgotPass);
        }

        /// <summary>
        /// Anonymous check of a reset token for a user id. The decoded token is put into Encrypt
        /// form before ValidateToken compares it. The tokenMessage text of the first row, or
        /// "Unable to fetch data." when there is none, comes back encoded in tokenMatched. Failures
        /// are logged and return HTTP 500 carrying the exception.
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        [Route("ValidateToken")]
        public IHttpActionResult ValidateToken(string token, string resetUserId)
        {
            try
            {
                Models.forgotPassword forgotPass = new forgotPassword();

                token = decrypt.DecryptStringAES(token);
                resetUserId = decrypt.DecryptStringAES(resetUserId);
                token = decrypt.Encrypt(token);

                OrclCmd = new OracleCommand();

                // A null token is bound as "-1" and a null user id as 0.
                OrclCmd.Parameters.Add("v_token", OracleDbType.Varchar2).Value = token ?? "-1";
                OrclCmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(resetUserId ?? "0");


                OrclCmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable tokenMessage = LMSBankApi.DAL.ClsOracleDataBase.GetDataTable("ValidateToken", OrclCmd, "");
                if (tokenMessage.Rows.Count > 0)
                {
                    string message = tokenMessage.Rows[0]["tokenMessage"].ToString();
                    forgotPass.tokenMatched = decrypt.EncryptStringAES(message);
                }
                else
                {
                    forgotPass.tokenMatched = decrypt.EncryptStringAES("Unable to fetch data.");
                }

                return Ok(forgotPass);
            }

            catch (Exception ex)
            {
                CommanCls.logerrors("UserLoginApiController", "ValidateToken", ex);
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Sets a new password in Encrypt form for the decoded user id through UpdatePassword. The
        /// returned table is not inspected, so the success message is returned whenever no
        /// exception occurs. Failures are logged and rethrown.
        /// </summary>
        [HttpPost]
        [Route("UpdtePassword")]
        public IHttpActionResult UpdtePassword(string password, string userId)
        {
            clsEncr clsEnc = new clsEncr();
            string message = "";
            try
            {
                password = decrypt.DecryptStringAES(password);
                userId = decrypt.DecryptStringAES(userId);
                // Runs before any database work. If it throws, the update is skipped and the
                // exception goes through the catch block.
                CommanCls.CheckSignedInUser(userId);
                OrclCmd = new OracleCommand();
                OrclCmd.Parameters.Add("v_password", OracleDbType.Varchar2).Value = clsEnc.Encrypt(password);
                OrclCmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(userId);

                DataTable tbl = LMSBankApi.DAL.ClsOracleDataBase.GetDataTable("UpdatePassword", OrclCmd, "");

                message = "Password updated successfully.";
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserLoginApiController", "UpdtePassword", ex);
                throw;
            }



            return Ok(message);
        }

        /// <summary>
        /// Resets the password using a decoded user id, a plain OTP and a new password. It reports
        /// the Result text of UDPRESETUSERDEFAULTPASSWORD, or a default error string. On the exact
        /// text "Password Updated successfully" it texts the user through GENERATERESETPASSWORDSMS.
        /// Failures are not logged; they turn Result into "ERROR : " followed by the ErrorFun text.
        /// </summary>
        [HttpGet]
        [Route("UpdateDefaultPassword")]
        public IHttpActionResult UpdateDefaultPassword(string userId, string otp, string password)
        {
            string Result = "ERROR : Unable to update default password something went wrong";
            bool Action = true;
            try
            {
                clsEncr decrypt = new clsEncr();
                clsEncr encrypt = new clsEncr();
                string StrUserID = decrypt.DecryptStringAES(userId);
                string StrOTP = decrypt.DecryptStringAES(otp);
                string StrPassword = decrypt.DecryptStringAES(password);

                // An empty decoded password skips the pattern check and goes on to the update.
                if (StrPassword != "")
                {
                    // The four lookaheads require a digit, a lowercase letter, an uppercase letter
                    // and one of @#$%, followed by 8 to 40 characters. The pattern is unanchored,
                    // so Match succeeds if any position satisfies it. For example, "Abcdef1@"
                    // passes, and so does a longer string containing such a run.
                    Regex RgxChckPwd = new Regex("((?=.*\\d)(?=.*[a-z])(?=.*[A-Z])(?=.*[@#$%]).{8,40})");
                    Match RgxMtchPwd = RgxChckPwd.Match(StrPassword);

                    if (!RgxMtchPwd.Success)
                    {
                        Action = false;
                        Result = "ERROR : Password must be atleast 8 characters in length with 1 uppercase, 1 digit and 1 special character";
                    }
                }

                if (Action)
                {
                    string EncryptedPassword = encrypt.Encrypt(StrPassword);

                    OracleCommand OrclCmd = new OracleCommand();
                    OrclCmd.CommandType = CommandType.StoredProcedure;
                    OrclCmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(StrUserID);
                    // The OTP is bound as plain text here. UpdateForgotPassword binds the Encrypt
                    // form instead.
                    OrclCmd.Parameters.Add("v_OTP", OracleDbType.Varchar2).Value = StrOTP;
                    OrclCmd.Parameters.Add("v_Password", OracleDbType.Varchar2).Value = EncryptedPassword;
                    OrclCmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    DataTable Data = ClsOracleDataBase.GetDataTable("UDPRESETUSERDEFAULTPASSWORD", OrclCmd, "");
                    if (Data != null)
                    {
                        if (Data.Rows.Count > 0)
                        {
                            // Only the first row's Result column is used. The default message
                            // remains when the table is null or empty.
                            Result = Data.Rows[0]["Result"].ToString() ?? "ERROR : Unable to update default password something went wrong";
                        }
                    }
                    // The SMS step depends on this exact text returned by the procedure.
                    if (Result == "Password Updated successfully")
                    {
                        OracleCommand OrclCmdMsg = new OracleCommand();
                        OrclCmdMsg.CommandType = CommandType.StoredProcedure;
                        OrclCmdMsg.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(StrUserID);
                        OrclCmdMsg.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        DataTable Datamsg = ClsOracleDataBase.GetDataTable("GENERATERESETPASSWORDSMS", OrclCmdMsg, "");
                        if (Datamsg != null)
                        {
                            //SendSmsMessage
                            if (Datamsg.Rows.Count > 0)
                            {

                                // MOBILE_NO is used as returned here, with no Decrypt step as in
                                // the forgot-code paths.
                                string mobilenumber = Datamsg.Rows[0]["MOBILE_NO"].ToString().Trim() ?? "";
                                string smsmessage = Datamsg.Rows[0]["MESSAGE"].ToString().Trim() ?? "";
                                if (!string.IsNullOrEmpty(mobilenumber) && !string.IsNullOrEmpty(smsmessage))
                                {
                                    // The SMS is sent only when both values are non-empty and
                                    // isDevMode is explicitly "false".
                                    bool isdevmode = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["isDevMode"] ?? "true");
                                    if (isdevmode == false)
                                    {
                                        CommanCls.logerrors("UserLoginApiController", "UpdateDefaultPassword", "called SendSmsMessage Method");
                                        string apiresult = CommanCls.SendSmsMessage(mobilenumber, smsmessage);
                                        CommanCls.logerrors("UserLoginApiController", "UpdateDefaultPassword", "Got Response : " + apiresult);
                                    }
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
                    Result = "ERROR : ";
                    Result = Result + Objcls.ErrorFun();
                }
            }
            return Ok(Result);
        }

        /// <summary>
        /// Anonymous counterpart of UpdateDefaultPassword with the same password pattern, result
        /// handling and SMS step. The differences are that the OTP goes to the procedure in Encrypt
        /// form and that the procedure is UDPRESETUSERFORGOTPASSWORD.
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        [Route("UpdateForgotPassword")]
        public IHttpActionResult UpdateForgotPassword(string userId, string otp, string password)
        {
            string Result = "ERROR : Unable to update password something went wrong";
            bool Action = true;
            try
            {
                clsEncr decrypt = new clsEncr();
                clsEncr encrypt = new clsEncr();
                string StrUserID = decrypt.DecryptStringAES(userId);
                string StrOTP = decrypt.DecryptStringAES(otp);
                string StrPassword = decrypt.DecryptStringAES(password);

                if (StrPassword != "")
                {
                    Regex RgxChckPwd = new Regex("((?=.*\\d)(?=.*[a-z])(?=.*[A-Z])(?=.*[@#$%]).{8,40})");
                    Match RgxMtchPwd = RgxChckPwd.Match(StrPassword);

                    if (!RgxMtchPwd.Success)
                    {
                        Action = false;
                        Result = "ERROR : Password must be atleast 8 characters in length with 1 uppercase, 1 digit and 1 special character";
                    }
                }

                if (Action)
                {
                    string EncryptedPassword = encrypt.Encrypt(StrPassword);

                    OracleCommand OrclCmd = new OracleCommand();
                    OrclCmd.CommandType = CommandType.StoredProcedure;
                    OrclCmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(StrUserID);
                    // The OTP is put into Encrypt form before binding, to match the encrypted copy
                    // that ADDRESETPASSWORDOTP stored.
                    OrclCmd.Parameters.Add("v_OTP", OracleDbType.Varchar2).Value = decrypt.Encrypt(StrOTP);
                    OrclCmd.Parameters.Add("v_Password", OracleDbType.Varchar2).Value = EncryptedPassword;
                    OrclCmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    DataTable Data = ClsOracleDataBase.GetDataTable("UDPRESETUSERFORGOTPASSWORD", OrclCmd, "");
                    if (Data != null)
                    {
                        if (Data.Rows.Count > 0)
                        {
                            Result = Data.Rows[0]["Result"].ToString() ?? "ERROR : Unable to update password something went wrong";
                        }
                    }
                    // As in UpdateDefaultPassword, only this exact Result text triggers the
                    // confirmation SMS.
                    if (Result == "Password Updated successfully")
                    {
                        OracleCommand OrclCmdMsg = new OracleCommand();
                        OrclCmdMsg.CommandType = CommandType.StoredProcedure;
                        OrclCmdMsg.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(StrUserID);
                        OrclCmdMsg.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        DataTable Datamsg = ClsOracleDataBase.GetDataTable("GENERATERESETPASSWORDSMS", OrclCmdMsg, "");
                        if (Datamsg != null)
                        {
                            //SendSmsMessage
                            if (Datamsg.Rows.Count > 0)
                            {

                                string mobilenumber = Datamsg.Rows[0]["MOBILE_NO"].ToString().Trim() ?? "";
                                string smsmessage = Datamsg.Rows[0]["MESSAGE"].ToString().Trim() ?? "";
                                if (!string.IsNullOrEmpty(mobilenumber) && !string.IsNullOrEmpty(smsmessage))
                                {
                                    bool isdevmode = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["isDevMode"] ?? "true");
                                    if (isdevmode == false)
                                    {
                                        CommanCls.logerrors("UserLoginApiController", "UpdateForgotPassword", "called SendSmsMessage Method");
                                        string apiresult = CommanCls.SendSmsMessage(mobilenumber, smsmessage);
                                        CommanCls.logerrors("UserLoginApiController", "UpdateForgotPassword", "Got Response : " + apiresult);
                                    }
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
                    Result = "ERROR : ";
                    Result = Result + Objcls.ErrorFun();
                }
            }
            return Ok(Result);
        }

        /// <summary>
        /// Exposed under the route UpdateMPin. It decodes and checks the user id, then passes mpin
        /// and deviceId to UPDATEMPIN as received. It returns fixed text once the procedure
        /// completes. Failures are logged under the label "mPin" and rethrown.
        /// </summary>
        [HttpPost]
        [Route("UpdateMPin")]
        public IHttpActionResult SetMpin(string mpin, string userId, string deviceId)
        {
            clsEncr clsEnc = new clsEncr();
            string message = "";
            try
            {
                userId = decrypt.DecryptStringAES(userId);
                CommanCls.CheckSignedInUser(userId);
                OrclCmd = new OracleCommand();

                OrclCmd.Parameters.Add("v_mpin", OracleDbType.Varchar2).Value = mpin;
                OrclCmd.Parameters.Add("v_deviceId", OracleDbType.Varchar2).Value = deviceId;
                OrclCmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(userId);

                DataTable tbl = LMSBankApi.DAL.ClsOracleDataBase.GetDataTable("UPDATEMPIN", OrclCmd, "");

                message = "mPin updated successfully.";
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserLoginApiController", "mPin", ex);
                throw;
            }



            return Ok(message);
        }

        /// <summary>
        /// Records the caller's session against its bearer token through UPDATEUSERTOKENDASHBOARD.
        /// The four arguments are bound as received, and the client IP and bearer token come from
        /// the current request. It returns fixed text once the procedure completes, and rethrows
        /// after logging.
        /// </summary>
        [HttpGet]
        [Route("SetDataForDashboard")]
        public IHttpActionResult SetDataForDashboard(string user, string pass, string userId, string sessionId)
        {
            clsEncr clsEnc = new clsEncr();
            string message = "";
            try
            {
                OrclCmd = new OracleCommand();

                OrclCmd.Parameters.Add("v_username", OracleDbType.Varchar2).Value = user;
                OrclCmd.Parameters.Add("v_pass", OracleDbType.Varchar2).Value = pass;
                // May bind null when GetClientIp finds no address source.
                OrclCmd.Parameters.Add("v_IP", OracleDbType.Varchar2).Value = GetClientIp();
                OrclCmd.Parameters.Add("v_userIdEnc", OracleDbType.Varchar2).Value = userId;
                // Null when the Authorization header is missing or its scheme is not bearer.
                OrclCmd.Parameters.Add("v_token", OracleDbType.Varchar2).Value = GetToken();
                OrclCmd.Parameters.Add("v_sessionId", OracleDbType.Varchar2).Value = sessionId;

                DataTable tbl = LMSBankApi.DAL.ClsOracleDataBase.GetDataTable("UPDATEUSERTOKENDASHBOARD", OrclCmd, "");

                message = "mPin updated successfully.";
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserLoginApiController", "mPin", ex);
                throw;
            }



            return Ok(message);
        }

        /// <summary>
        /// Ends the given mobile session for the user id obtained from clsEncr.Decrypt, not
        /// DecryptStringAES as elsewhere. Failures are logged under the label
        /// "UserMasterApiController" and rethrown.
        /// </summary>
        [HttpGet]
        [Route("MobileLogout")]
        public IHttpActionResult MobileLogout(string mobileSessionId, string userId)
        {

            string message = "";
            clsEncr clsEnc = new clsEncr();
            try
            {
                OrclCmd = new OracleCommand();

                OrclCmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = clsEnc.Decrypt(userId);
                OrclCmd.Parameters.Add("v_sessionId", OracleDbType.Varchar2).Value = mobileSessionId;

                DataTable tbl = LMSBankApi.DAL.ClsOracleDataBase.GetDataTable("MobilesessionLogout", OrclCmd, "");

                message = "User Logout.";
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "MobilesessionLogout", ex);
                throw ex;
            }
            return Ok(message);
        }
        /// <summary>
        /// Returns the server's local time as text: two-digit day, abbreviated month name from the
        /// current culture, four-digit year, and a 12-hour clock with AM/PM designator.
        /// </summary>
        [HttpGet]
        [Route("GetTodayDate")]
        public IHttpActionResult GetTodayDate()
        {
            string message = "";
            try
            {
                message = DateTime.Now.ToString("dd MMM yyyy hh:mm:ss tt");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterApiController", "GetTodayDate", ex);
                throw ex;
            }
            return Ok(message);
        }
        /// <summary>
        /// Looks for the caller's address in three places in turn: the ASP.NET HttpContext stored
        /// by web hosting under "MS_HttpContext", then the WCF remote endpoint property used by
        /// self-hosting, then HttpContext.Current. It returns null when none of them is present.
        /// </summary>
        private string GetClientIp(HttpRequestMessage request = null)
        {
            request = request ?? Request;

            if (request.Properties.ContainsKey("MS_HttpContext"))
            {
                return ((HttpContextWrapper)request.Properties["MS_HttpContext"]).Request.UserHostAddress;
            }

            if (request.Properties.ContainsKey(System.ServiceModel.Channels.RemoteEndpointMessageProperty.Name))
            {
                System.ServiceModel.Channels.RemoteEndpointMessageProperty prop = (System.ServiceModel.Channels.RemoteEndpointMessageProperty)request.Properties[System.ServiceModel.Channels.RemoteEndpointMessageProperty.Name];
                return prop.Address;
            }

            if (HttpContext.Current != null)
            {
                return HttpContext.Current.Request.UserHostAddress;
            }

            return null;
        }

        /// <summary>
        /// Returns the Authorization header's parameter only when its scheme equals "bearer"
        /// regardless of case. Otherwise, or when the header is absent, it returns null.
        /// </summary>
        private string GetToken(HttpRequestMessage request = null)
        {
            request = request ?? Request;
            // Get the Authorization header value
            if (request.Headers.Contains("Authorization"))
            {
                var authorizationHeader = request.Headers.Authorization;
                if (authorizationHeader != null && string.Equals(authorizationHeader.Scheme, "bearer", StringComparison.OrdinalIgnoreCase))
                {
                    // Parameter normally holds only the token, so this Replace leaves it unchanged
                    // unless the token itself contains the lowercase text "bearer ".
                    return authorizationHeader.Parameter.Replace("bearer ", "");
                }
            }
            return null;
        }
        /// <summary>
        /// Passes UserId as received to LoginOrclBAL.CheckMobilePinAttempt. On failure it returns
        /// the ErrorFun text as a bare string rather than a model, and does not log.
        /// </summary>
        [HttpGet]
        [Route("CheckMobilePinAttempt")]
        public IHttpActionResult CheckMobilePinAttempt(string UserId)
        {
            string message = "";

            try
            {
                LoginOrclBAL objLoginBL = new LoginOrclBAL();
                return Ok(objLoginBL.CheckMobilePinAttempt(UserId));
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    message = Objcls.ErrorFun();

                }
            }
            return Ok(message);
        }

        /// <summary>
        /// Same shape as CheckMobilePinAttempt but calls ResetMobilePinAttempt.
        /// </summary>
        [HttpGet]
        [Route("ResetMobilePinAttempt")]
        public IHttpActionResult ResetMobilePinAttempt(string UserId)
        {
            string message = "";

            try
            {
                LoginOrclBAL objLoginBL = new LoginOrclBAL();
                return Ok(objLoginBL.ResetMobilePinAttempt(UserId));
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    message = Objcls.ErrorFun();

                }
            }
            return Ok(message);
        }

    }

}
