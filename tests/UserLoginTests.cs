/*
 * Drives the login jobs of api/UserLoginAPi through the host and checks what they leave in Oracle.
 * LoginUserFixture inserts one user with encrypted columns before the class's tests run. It
 * deletes that user, along with its history, role, attempt and dashboard-session rows, both before
 * inserting and on disposal. xUnit hands that single fixture to every test of UserLoginTests, so
 * the tests share its row and its mutable Password field. A test that changes the password records
 * the new one there, and later sign-ins read it. UserDb opens a fresh connection for each call and
 * answers the first row, or that row's first column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Http;
using LMSBankApi.DAL;
using LMSBankApi.OracleServices;
using Newtonsoft.Json.Linq;
using Oracle.ManagedDataAccess.Client;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>SQL on the Oracle stand-in's database, with :0, :1 ... placeholders.</summary>
    public static class UserDb
    {
        /// <summary>
        /// Binds args in order as p0, p1 and so on; ODP.NET binds by position unless BindByName is
        /// set, so :0 in the SQL takes args[0] whatever the names. The whole result is loaded into
        /// a DataTable before the connection is disposed, so the returned row stays readable
        /// afterwards. No rows gives null.
        /// </summary>
        public static DataRow Row(string sql, params object[] args)
        {
            using (var con = new OracleConnection(ClsOracleDataBase.getConnectionString()))
            {
                con.Open();
                var cmd = new OracleCommand(sql, con);
                for (int i = 0; i < args.Length; i++) cmd.Parameters.Add(new OracleParameter("p" + i, args[i]));
                var table = new DataTable();
                table.Load(cmd.ExecuteReader());
                return table.Rows.Count > 0 ? table.Rows[0] : null;
            }
        }

        /// <summary>
        /// Turns both "no row" and a database NULL into null, so callers can test one value. It is
        /// used for inserts, updates and deletes too; the fixture reads the new userid of an insert
        /// from its returning clause this way.
        /// </summary>
        public static object Scalar(string sql, params object[] args)
        {
            var row = Row(sql, args);
            return row == null || row[0] == DBNull.Value ? null : row[0];
        }
    }

    /// <summary>A user of these tests' own, made at the start and deleted at the end.</summary>
    public class LoginUserFixture : IDisposable
    {
        /// <summary>
        /// Email and Mobile are written in their encrypted form, and Email is also the key by which
        /// Remove finds every row of this user.
        /// </summary>
        public const string Email = "logintests@lmsbank.local";
        public const string Mobile = "9876500001";
        public const string BirthDate = "1985-06-15";
        /// <summary>
        /// Read from the insert's returning clause; readonly, so all tests address the same
        /// usermaster row.
        /// </summary>
        public readonly int UserId;
        public string Password = "Login@12345"; // the current one; tests that change it keep it here

        /// <summary>
        /// Remove runs first so that rows left by a run that never reached Dispose don't give the
        /// e-mail a second match. Every text column goes through Stored, because the assertions and
        /// lookups compare encrypted text.
        /// </summary>
        public LoginUserFixture()
        {
            Remove();
            UserId = Convert.ToInt32(UserDb.Scalar(
                "insert into usermaster (username, firstname, lastname, email, password, gender, birthdate, mobilenumber, usertype, passcreationdate, hasresetpassword) " +
                "values ('logintests', :0, :1, :2, :3, 'F', :4, :5, 2, localtimestamp, 1) returning userid",
                Stored("Login"), Stored("Tester"), Stored(Email), Stored(Password), Stored(BirthDate), Stored(Mobile)));
            // Seeds the password history with the first password as well, next to the usermaster
            // row.
            UserDb.Scalar("insert into userpasswordhistory (userid, password) values (:0, :1) returning id", UserId, Stored(Password));
        }

        /// <summary>
        /// The lookups in Remove and the assertions that compare columns to Stored(x) only match if
        /// Encrypt gives the same output each time for the same input.
        /// </summary>
        public static string Stored(string plain) { return new clsEncr().Encrypt(plain); }

        /// <summary>
        /// The column name is spliced into the SQL; only the userid is bound. An empty column value
        /// comes back as null through Scalar.
        /// </summary>
        public object Column(string column) { return UserDb.Scalar("select " + column + " from usermaster where userid = :0", UserId); }

        /// <summary>
        /// The assignments are spliced in as written, and may use SQL such as localtimestamp. The
        /// returning clause gives the statement a row for Scalar's reader.
        /// </summary>
        public void Set(string assignments) { UserDb.Scalar("update usermaster set " + assignments + " where userid = :0 returning userid", UserId); }

        /// <summary>The plain text of an OTP that the code stored encrypted.</summary>
        public string Otp(string column) { return new clsEncr().Decrypt((string)Column(column)); }

        public void Dispose() { Remove(); }

        /// <summary>
        /// Deletes the rows that point at the user before the usermaster row itself. Dashboard
        /// sessions are matched by the logintests- prefix that the tests put on their session ids,
        /// not by user.
        /// </summary>
        static void Remove()
        {
            string user = "(select userid from usermaster where email = :0)";
            UserDb.Scalar("delete from userpasswordhistory where userid in " + user, Stored(Email));
            UserDb.Scalar("delete from userrolemapping where userid in " + user, Stored(Email));
            UserDb.Scalar("delete from unsuccessfulloginattempt where username = :0", Stored(Email));
            UserDb.Scalar("delete from userdashboardsession where sessionid like 'logintests-%'");
            UserDb.Scalar("delete from usermaster where email = :0", Stored(Email));
        }
    }

    /// <summary>
    /// One fixture instance serves every test here, so a test that depends on a counter, such as
    /// mpinattempts, sets it first instead of relying on test order.
    /// </summary>
    public class UserLoginTests : IClassFixture<LoginUserFixture>
    {
        readonly LoginUserFixture u;
        public UserLoginTests(LoginUserFixture fixture) { u = fixture; }

        /// <summary>
        /// The fixture user's id in the form Api.Field gives, passed wherever a job takes a user
        /// id.
        /// </summary>
        string Id { get { return Api.Field(u.UserId.ToString()); } }

        static string F(string plain) { return Api.Field(plain); }

        /// <summary>
        /// Response fields are read with DecryptStringAES, while stored columns are read with
        /// Decrypt in LoginUserFixture.Otp.
        /// </summary>
        static string Plain(JToken field) { return new clsEncr().DecryptStringAES((string)field); }

        /// <summary>
        /// nameValues holds name, value pairs, so it needs an even count. Only the values are
        /// escaped. For example, Job("X", "a", "1 2") gives "/api/UserLoginAPi/X?a=1%202".
        /// </summary>
        static string Job(string job, params string[] nameValues)
        {
            var query = new List<string>();
            for (int i = 0; i < nameValues.Length; i += 2) query.Add(nameValues[i] + "=" + Uri.EscapeDataString(nameValues[i + 1]));
            return "/api/UserLoginAPi/" + job + "?" + string.Join("&", query);
        }

        /// <summary>
        /// A POST gets an empty body. Any status other than 200 fails the test, with the path,
        /// status and body in the message. An empty body becomes a JSON null, so callers can still
        /// cast it to string.
        /// </summary>
        static JToken Call(HttpMethod method, string path, string token)
        {
            var response = Api.Send(method, path, token, method == HttpMethod.Post ? new StringContent("") : null);
            var text = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.StatusCode == HttpStatusCode.OK, path + " -> " + response.StatusCode + ": " + text);
            return text == "" ? JValue.CreateNull() : JToken.Parse(text);
        }

        static JToken Get(string path) { return Call(HttpMethod.Get, path, Api.AdminToken); }
        static JToken Post(string path) { return Call(HttpMethod.Post, path, Api.AdminToken); }

        /// <summary>A bearer token of the fixture's own user.</summary>
        string OwnToken() { return (string)JObject.Parse(Api.RequestToken(LoginUserFixture.Email, u.Password).Content.ReadAsStringAsync().Result)["access_token"]; }

        /// <summary>
        /// "Pw@", eight hex digits and "a1A" make 14 characters with a symbol, a digit and both
        /// cases. Each call differs, so the result is never one of the user's earlier passwords.
        /// </summary>
        static string NewPassword() { return "Pw@" + Guid.NewGuid().ToString("N").Substring(0, 8) + "a1A"; }

        /// <summary>
        /// Any code other than the right one. 222222 is used only when the right code is 111111.
        /// </summary>
        static string Wrong(string otp) { return otp == "111111" ? "222222" : "111111"; }

        /// <summary>/token now takes the new password and no longer the old one.</summary>
        void AssertPasswordIsNow(string password)
        {
            // u.Password moves to the new value before the asserts, so if one fails, later tests
            // still sign in with the password the server now holds.
            string old = u.Password;
            u.Password = password;
            Assert.Equal(HttpStatusCode.BadRequest, Api.RequestToken(LoginUserFixture.Email, old).StatusCode);
            Assert.Equal(HttpStatusCode.OK, Api.RequestToken(LoginUserFixture.Email, password).StatusCode);
        }

        [Fact]
        public void GetLoginData_GivesTheAdminsLoginDataAndStartsItsSession()
        {
            // usertype "0" and the admin's credentials, each passed through F. The session id in
            // the answer must be the one now written on user 1's row.
            var login = Post(Job("GetLoginData", "username", F(Api.Admin), "usertype", F("0"), "password", F(Api.AdminPassword)));
            Assert.Null((string)login["ErrorMsg"]);
            Assert.Equal(1, (int)login["UserId"]);
            Assert.Equal(Api.Admin, (string)login["Email"]);
            Assert.Equal("Administrator", Plain(login["RoleName"]));
            Assert.Equal((string)login["Sessionid"], (string)UserDb.Scalar("select sessionid from usermaster where userid = 1"));
        }

        [Fact]
        public void ResendOTPNumber_StoresAnOtpThatVerifyOTPNumberAcceptsAndNoOther()
        {
            // The code is read back from the userotp column, because the test never sees the
            // message that was sent.
            Assert.Equal("OTP sent successfully.", (string)Get(Job("ResendOTPNumber", "UserId", Id, "mobileNumber", LoginUserFixture.Mobile)));
            string otp = u.Otp("userotp");
            var right = Get(Job("VerifyOTPNumber", "UserId", Id, "otpNumber", otp));
            Assert.Null((string)right["ErrorMsg"]);
            Assert.Equal(u.UserId, (int)right["UserId"]);
            // A wrong code still gets 200; the refusal comes back in ErrorMsg.
            Assert.Equal("Invalid OTP", (string)Get(Job("VerifyOTPNumber", "UserId", Id, "otpNumber", Wrong(otp)))["ErrorMsg"]);
        }

        [Fact]
        public void ResendOTPMobileNumber_StoresAnOtpThatVerifyMobileOTPNumberAcceptsAndNoOther()
        {
            Assert.Equal("OTP sent successfully.", (string)Get(Job("ResendOTPMobileNumber", "UserId", Id, "mobileNumber", LoginUserFixture.Mobile)));
            string otp = u.Otp("mobileotp");
            var right = Get(Job("VerifyMobileOTPNumber", "UserId", Id, "otpNumber", otp));
            Assert.Null((string)right["ErrorMsg"]);
            Assert.Equal(u.UserId, (int)right["UserId"]);
            Assert.Equal("Invalid OTP", (string)Get(Job("VerifyMobileOTPNumber", "UserId", Id, "otpNumber", Wrong(otp)))["ErrorMsg"]);
        }

        [Fact]
        public void UpdateSessionId_StoresTheUsersWebSession()
        {
            // The Guid makes each run's session id new, so the final assert can only pass if this
            // call wrote it.
            string session = "logintests-" + Guid.NewGuid().ToString("N");
            Get(Job("UpdateSessionId", "email", LoginUserFixture.Email, "sessionid", session));
            Assert.Equal(session, u.Column("sessionid"));
        }

        [Fact]
        public void ValidateForgotPassword_SendsResetOtp_UpdateForgotPasswordSetsThePasswordWithIt()
        {
            // Called with no bearer token. The mobile-number parameter name is spelled as the job
            // expects it.
            Func<string, JToken> validate = dob => Call(HttpMethod.Post, Job("ValidateForgotPassword",
                "username", F(LoginUserFixture.Email), "moblieNumber", F(LoginUserFixture.Mobile), "dob", F(dob)), null);
            // A birth date one day off the stored one must give "0".
            Assert.Equal("0", Plain(validate("1985-06-16")["userExist"]));
            var found = validate(LoginUserFixture.BirthDate);
            Assert.Equal("1", Plain(found["userExist"]));
            Assert.Equal(u.UserId.ToString(), Plain(found["userId"]));

            string otp = u.Otp("resetotp"), password = NewPassword();
            // The userId is sent back exactly as ValidateForgotPassword returned it.
            Func<string, string> update = code => (string)Call(HttpMethod.Get, Job("UpdateForgotPassword", "userId", (string)found["userId"], "otp", F(code), "password", F(password)), null);
            Assert.Equal("ERROR : Invalid OTP", update(Wrong(otp)));
            Assert.Equal("Password Updated successfully", update(otp));
            AssertPasswordIsNow(password);
        }

        [Fact]
        public void ResendForgotPasswordOtp_SendsResetOtp_UpdateDefaultPasswordSetsThePasswordWithIt()
        {
            // No token is sent. The code this job stores in resetotp is read afterwards and given
            // to UpdateDefaultPassword.
            Call(HttpMethod.Get, Job("ResendForgotPasswordOtp", "userid", Id), null);
            string password = NewPassword();
            Assert.Equal("Password Updated successfully", (string)Get(Job("UpdateDefaultPassword", "userId", Id, "otp", F(u.Otp("resetotp")), "password", F(password))));
            AssertPasswordIsNow(password);
        }

        [Fact]
        public void ValidateToken_MatchesOnlyTheUsersResetToken()
        {
            // Stores the encrypted token with an expiry ten minutes after the database's local
            // time, so the check runs inside that window.
            u.Set("resettoken = '" + LoginUserFixture.Stored("reset-link-token") + "', resettokenexpiry = localtimestamp + interval '10 minutes'");
            Func<string, string> check = token => Plain(Call(HttpMethod.Get, Job("ValidateToken", "token", F(token), "resetUserId", Id), null)["tokenMatched"]);
            Assert.Equal("Token matched", check("reset-link-token"));
            Assert.Equal("Invalid token", check("other-link-token"));
        }

        [Fact]
        public void UpdtePassword_ChangesWhatTokenAccepts_OnlyForTheSignedInUser()
        {
            string password = NewPassword();
            string job = Job("UpdtePassword", "password", F(password), "userId", Id);
            // The admin's token is refused with 403 for another user's id. The same request then
            // succeeds with the user's own token.
            Assert.Equal(HttpStatusCode.Forbidden, Api.Send(HttpMethod.Post, job, Api.AdminToken, new StringContent("")).StatusCode);
            Assert.Equal("Password updated successfully.", (string)Call(HttpMethod.Post, job, OwnToken()));
            AssertPasswordIsNow(password);
        }

        [Fact]
        public void UpdateMPin_SetsThePinThatTheAppValidates()
        {
            // The pin is set through the API and then checked straight through
            // UserMasterOrclBAL.ValidateMpin, whose dynamic answer carries status "TRUE" or
            // "FALSE".
            Assert.Equal("mPin updated successfully.", (string)Call(HttpMethod.Post, Job("UpdateMPin", "mpin", "4826", "userId", Id, "deviceId", "logintests-device"), OwnToken()));
            dynamic right = new UserMasterOrclBAL().ValidateMpin("4826", "logintests-device", Id);
            dynamic wrong = new UserMasterOrclBAL().ValidateMpin("4827", "logintests-device", Id);
            Assert.Equal("TRUE", (string)right.status);
            Assert.Equal("FALSE", (string)wrong.status);
        }

        [Fact]
        public void SetDataForDashboard_KeepsTheHandOverRowWithIpAndToken()
        {
            string session = "logintests-" + Guid.NewGuid().ToString("N");
            // The session id carries the logintests- prefix, so Remove deletes this dashboard row.
            Get(Job("SetDataForDashboard", "user", F(LoginUserFixture.Email), "pass", F(u.Password), "userId", Id, "sessionId", session));
            var row = UserDb.Row("select username, useridenc, ip, token from userdashboardsession where sessionid = :0", session);
            // Expected in the column order of the select: the e-mail as F gives it, the id, the
            // local caller's address and the admin token that made the request.
            Assert.Equal(new object[] { F(LoginUserFixture.Email), Id, "127.0.0.1", Api.AdminToken }, row.ItemArray);
        }

        [Fact]
        public void MobileLogout_EndsTheMobileSessionThatGetLoginDataStarted()
        {
            // ismobile "yes" makes the login answer a MobileSessionId and write it to
            // mobilesessionid.
            var login = Post(Job("GetLoginData", "username", F(LoginUserFixture.Email), "usertype", F("0"), "password", F(u.Password), "ismobile", F("yes")));
            string session = (string)login["MobileSessionId"];
            Assert.Equal(session, u.Column("mobilesessionid"));
            string storedId = LoginUserFixture.Stored(u.UserId.ToString());
            // The user id is sent in its stored encrypted form. A session id with an extra "0"
            // must leave the stored session in place.
            Get(Job("MobileLogout", "mobileSessionId", session + "0", "userId", storedId));
            Assert.Equal(session, u.Column("mobilesessionid"));
            Assert.Equal("User Logout.", (string)Get(Job("MobileLogout", "mobileSessionId", session, "userId", storedId)));
            Assert.Null(u.Column("mobilesessionid"));
        }

        [Fact]
        public void CheckMobilePinAttempt_CountsWrongPinsAndBlocksAtThree()
        {
            // Starts from zero. Each call then counts one wrong pin: 0→1 leaves 2, 1→2 leaves 1,
            // and 2→3 blocks.
            u.Set("mpinattempts = 0");
            Func<string> check = () => (string)Get(Job("CheckMobilePinAttempt", "UserId", Id));
            Assert.Equal("Invalid mPIN. 2 attempt(s) left.", check());
            Assert.Equal("Invalid mPIN. 1 attempt(s) left.", check());
            Assert.Equal("mPIN blocked after 3 wrong attempts. Please set a new mPIN.", check());
        }

        [Fact]
        public void ResetMobilePinAttempt_ClearsTheWrongPinCount()
        {
            // Sets the count to the blocking value, so the reset is seen to bring it down to 0.
            u.Set("mpinattempts = 3");
            Get(Job("ResetMobilePinAttempt", "UserId", Id));
            Assert.Equal(0, Convert.ToInt32(u.Column("mpinattempts")));
        }
    }
}
