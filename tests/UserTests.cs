/*
 * Drives the api/UserMasterApi jobs through the host and checks them against the usermaster tables
 * and the answers of other jobs. Each test builds its own users with the nested User class. User's
 * tag makes the names, e-mail and mobile unique per run, and SaveUserMasterDetails stores the
 * user. Approved then authorizes with status 2, after which the user can sign in. The class
 * deletes none of the rows it makes, so list checks filter by the test's own values or test for
 * containment rather than exact totals. Customers, accounts and ULBs come from CustomerTests,
 * UlbTests and the account jobs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using LMSBankApi.DAL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>The jobs of api/UserMasterApi, driven through the host. Every user is made by the save job.</summary>
    public class UserTests
    {
        /// <summary>
        /// One clsEncr shared by Plain and Stored.
        /// </summary>
        static readonly clsEncr Enc = new clsEncr();
        /// <summary>
        /// User 1's id in Api.Field form. It is used as the maker, the updater and the logged-in
        /// user throughout.
        /// </summary>
        static readonly string Admin = Api.Field("1");
        /// <summary>
        /// Shared by User and ApprovedAccount and appended to their tags, so two made within the
        /// same tick still differ.
        /// </summary>
        static int seq;

        static string F(string plain) { return Api.Field(plain); }
        static string Plain(JToken field) { return Enc.DecryptStringAES((string)field); }
        static string Stored(string plain) { return Enc.Encrypt(plain); }

        static string Job(string job, params string[] nameValues)
        {
            var query = new List<string>();
            // A null value is sent as empty.
            for (int i = 0; i < nameValues.Length; i += 2) query.Add(nameValues[i] + "=" + Uri.EscapeDataString(nameValues[i + 1] ?? ""));
            return "/api/UserMasterApi/" + job + "?" + string.Join("&", query);
        }

        /// <summary>A new user as the user form sends it; names, e-mail and mobile are unique to the run.</summary>
        class User
        {
            /// <summary>
            /// Null until the first save that is not refused as a duplicate. Column and Authorize
            /// parse it, so they need a saved user.
            /// </summary>
            public string Id;   // plain
            public string Email, Mobile, First, Password = "Welcome@123";
            public JObject Form;

            public User(string role = "1")
            {
                // Ticks as text from index 8 onward, plus seq. For example, ticks
                // 123456789012345678 and seq 3 give "90123456783".
                string tag = DateTime.Now.Ticks.ToString().Substring(8) + (++seq);
                Email = "u" + tag + "@users.test";
                // Pads to nine digits and keeps the last nine, then puts 7 in front. The tag
                // "90123456783" (11 characters) keeps "123456783", giving "7123456783".
                Mobile = "7" + tag.PadLeft(9, '0').Substring(tag.Length > 9 ? tag.Length - 9 : 0);
                First = "Usr" + tag;
                // RoleId is a list of one object, role "1" by default. The creator fields all name
                // user 1.
                Form = new JObject
                {
                    ["UserId"] = "0", ["RoleId"] = new JArray(new JObject { ["RoleId"] = role }), ["UserName"] = First,
                    ["FirstName"] = First, ["MiddleName"] = "", ["LastName"] = "Tester", ["Password"] = Password,
                    ["Gender"] = "F", ["BirthDate"] = "1990-05-01", ["EmailId"] = Email, ["EmailId2"] = "",
                    ["AdUserId"] = "", ["MobileNumber"] = Mobile, ["AltMobileNumber"] = "", ["TransactionLimit"] = "5000",
                    ["CountryId"] = 1, ["StateId"] = 1, ["CityId"] = 1, ["Pincode"] = "400001", ["IsActive"] = "1",
                    ["limit"] = "", ["UserType"] = "2", ["BankCorpUser"] = "0", ["BranchUser"] = "0",
                    ["CreatedBy"] = Admin, ["UpdatedBy"] = Admin, ["loggedInUser"] = Admin, ["reviewStatus"] = 1,
                    ["NetBankingLoginId"] = "", ["ULBID"] = "", ["ULBChildID"] = "", ["EMPDESIGNATION"] = "Clerk",
                    ["EMPGRADE"] = "A", ["AssociatedAcNoCustomer"] = new JArray()
                };
            }

            /// <summary>
            /// The id comes from the first answer unless its msg mentions "exist". It is then
            /// written into the form, so every later Save edits the same row. A weak password's
            /// answer has UserId "-1" and no such msg, so Id becomes "-1".
            /// </summary>
            public JToken Save(int reviewStatus = 1)
            {
                Form["reviewStatus"] = reviewStatus;
                var saved = Api.Post("/api/UserMasterApi/SaveUserMasterDetails", Form);
                if (Id == null && !((string)saved["msg"]).Contains("exist")) Id = Plain(saved["UserId"]);
                Form["UserId"] = Id;
                return saved;
            }

            public object Column(string column) { return UserDb.Scalar("select " + column + " from usermaster where userid = :0", int.Parse(Id)); }

            /// <summary>
            /// Sends the user's current reviewstatus with the status, so the call names the request
            /// the user actually has.
            /// </summary>
            public void Authorize(int status)
            {
                Api.Get(Job("UserMasterBulkAuthorize", "UserId", Admin, "UserMasterId", F(Id), "ReviewStatus", F(Column("reviewstatus").ToString()), "Status", F(status.ToString())));
            }

            /// <summary>
            /// Answers only the status of the token request. It defaults to the user's current
            /// password.
            /// </summary>
            public HttpStatusCode SignIn(string password = null) { return Api.RequestToken(Email, password ?? Password).StatusCode; }
        }

        static User Approved(string role = "1")
        {
            var u = new User(role);
            u.Save();
            u.Authorize(2);
            return u;
        }

        [Fact]
        public void SaveUserMasterDetails_StoresTheUserAsSignInReadsIt_AndApprovalLetsItSignIn()
        {
            var u = new User();
            var saved = u.Save();
            Assert.Equal("User details Saved Successfully", (string)saved["msg"]);
            // The stored e-mail and password must equal Stored of the plain values.
            Assert.Equal(Stored(u.Email), u.Column("email"));
            Assert.Equal(Stored(u.Password), u.Column("password"));
            Assert.Equal(HttpStatusCode.BadRequest, u.SignIn());   // awaiting approval
            // Authorizing with status 2 sets reviewstatus 2, after which the token request
            // succeeds.
            u.Authorize(2);
            Assert.Equal(2, Convert.ToInt32(u.Column("reviewstatus")));
            Assert.Equal(HttpStatusCode.OK, u.SignIn());
        }

        [Fact]
        public void ApprovalThroughTheForm_TextsTheNewUserHisPassword()
        {
            var u = new User();
            u.Save();
            // A second save with reviewStatus 2 approves through the form itself.
            Assert.Equal("User details Approved Successfully", (string)u.Save(2)["msg"]);
            // The outbox file lies four directories above the test binaries. The last line holding
            // the mobile between tabs is the newest message to it.
            string outbox = System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../run/gateway/sms-outbox.txt"));
            string sms = System.IO.File.ReadAllLines(outbox).Last(l => l.Contains("\t" + u.Mobile + "\t"));
            Assert.Contains("Your GFMS user account has been approved. Your password is " + u.Password + ".", sms);
            Assert.Equal(HttpStatusCode.OK, u.SignIn());
        }

        [Fact]
        public void SaveUserMasterDetails_RefusesATakenEmailOrMobileAndAWeakPassword()
        {
            var u = Approved();
            // The constructor has already put a fresh e-mail into Form, so the form field must be
            // set as well as the property.
            var again = new User { Email = u.Email };
            again.Form["EmailId"] = u.Email;
            Assert.Equal("Email Id already exists", (string)again.Save()["msg"]);
            var mobile = new User();
            mobile.Form["MobileNumber"] = u.Mobile;
            Assert.Equal("Mobile Number already exists", (string)mobile.Save()["msg"]);
            var weak = new User();
            weak.Form["Password"] = "weak";
            // A weak password is refused by a UserId of -1, not by a message.
            Assert.Equal("-1", (string)weak.Save()["UserId"]);
        }

        [Fact]
        public void GetUserData_ListsFiltersAndCountsUsers_GetEditedUserDataGivesOne()
        {
            var u = Approved();
            // Filtering by the e-mail alone must give exactly this user. Its Password field comes
            // back empty.
            var list = Api.Get(Job("GetUserData", "id", F("0"), "loginUserId", Admin, "PageNo", F("1"), "PageSize", F("10"),
                "UserName", "", "Email", F(u.Email), "Mobile", "", "UserType", "", "CreatedBy", "", "CreatedDate", "", "RequestType", "",
                "Status", "", "SortOrder", "", "flag", ""));
            var row = list.Single();
            Assert.Equal(u.Id, Plain(row["UserId"]));
            Assert.Equal(u.First, (string)row["FirstName"]);
            Assert.Equal(u.Mobile, Plain(row["MobileNumber"]));
            Assert.Equal(1, (int)row["UserlistCount"]);
            Assert.Equal("Administrator", Plain(row["RoleNames"]));
            Assert.Equal("System", (string)row["CreatedName"]);
            Assert.Equal("", (string)row["Password"]);

            var all = Api.Get(Job("GetUserData", "id", F("0"), "loginUserId", Admin, "PageNo", F("1"), "PageSize", F("2"),
                "UserName", "", "Email", "", "Mobile", "", "UserType", "", "CreatedBy", "", "CreatedDate", "", "RequestType", "", "Status", "", "SortOrder", "", "flag", ""));
            Assert.Equal(2, all.Count());
            // UserlistCount is the total, not the page size: at least the two seeded users plus
            // this one.
            Assert.True((int)all[0]["UserlistCount"] >= 3);

            var edited = Api.Get(Job("GetEditedUserData", "id", F(u.Id), "flag", "Get")).Single();
            Assert.Equal(u.Email, Plain(edited["EmailId"]));
            Assert.Equal("1990-05-01", Plain(edited["BirthDate"]));
            Assert.Equal("5000.00", (string)edited["TransactionLimit"]);
            // The limit saved as "5000" is read back as 5000 through the BAL.
            Assert.Equal(5000d, new LMSBankApi.OracleServices.UserMasterOrclBAL().GetUserTransactionLimit(int.Parse(u.Id)));
            Assert.Equal("Clerk", (string)edited["EMPDESIGNATION"]);
        }

        /// <summary>
        /// Starts from the blank defaults and replaces the value that follows each filter name. For
        /// example, List("Mobile", "7123") sets the Mobile value to F("7123"). A filter name must
        /// be one of the default names.
        /// </summary>
        static JToken List(params string[] filters)
        {
            var query = new List<string> { "id", F("0"), "loginUserId", Admin, "PageNo", F("1"), "PageSize", F("50"), "UserName", "", "Email", "",
                "Mobile", "", "UserType", "", "CreatedBy", "", "CreatedDate", "", "RequestType", "", "Status", "", "SortOrder", "", "flag", "" };
            for (int i = 0; i < filters.Length; i += 2) query[query.IndexOf(filters[i]) + 1] = F(filters[i + 1]);
            return Api.Get(Job("GetUserData", query.ToArray()));
        }

        [Fact]
        public void GetUserData_FiltersByNameMobileTypeRequestAndStatus()
        {
            // UserType "1" with no approval, next to an approved user whose LastName edit becomes
            // an edit request.
            var pending = new User();
            pending.Form["UserType"] = "1";
            pending.Save();
            var edited = Approved();
            edited.Form["LastName"] = "Changed";
            edited.Save();
            Func<JToken, string[]> ids = list => list.Select(r => Plain(r["UserId"])).ToArray();
            Assert.Equal(new[] { pending.Id }, ids(List("UserName", pending.First)));
            Assert.Equal(new[] { edited.Id }, ids(List("Mobile", edited.Mobile)));
            Assert.Contains(pending.Id, ids(List("UserType", "1", "Status", "1", "RequestType", "1")));
            Assert.DoesNotContain(edited.Id, ids(List("UserType", "1")));
            var editRequests = ids(List("RequestType", "2", "Status", "1"));
            Assert.Contains(edited.Id, editRequests);
            Assert.DoesNotContain(pending.Id, editRequests);
            // The edited user shows RequestType "2".
            Assert.Equal("2", (string)List("Mobile", edited.Mobile).Single()["RequestType"]);
            Assert.Empty(List("UserName", pending.First, "Status", "2"));
            Assert.Equal(edited.Id, ids(List())[0]);                         // newest first
            Assert.Contains(ids(List("SortOrder", "asc"))[0], new[] { "1", "2" });  // the seeded users are the oldest
        }

        [Fact]
        public void GetUserListForExport_AndGetUserList_IncludeTheUser()
        {
            var u = Approved();
            var export = Api.Get(Job("GetUserListForExport", "UserId", Admin));
            Assert.Contains(export, r => (string)r["EmailId"] == u.Email && (string)r["UserName"] == u.First + " Tester");
            var list = Api.Get(Job("GetUserList", "UserId", Admin));
            Assert.Null((string)list[0]["ErrorMsg"]);
            Assert.Contains(list, r => Plain(r["UserId"]) == u.Id);
        }

        [Fact]
        public void Edit_AwaitsApproval_KeepsTheOldRoles_AndARejectionPutsThemBack()
        {
            // A second role is inserted directly, so the edit can change the user's role.
            int role2 = Convert.ToInt32(UserDb.Scalar("insert into rolemaster (rolename) values (:0) returning roleid", "UserTestsRole" + DateTime.Now.Ticks));
            var u = Approved();
            u.Form["RoleId"] = new JArray(new JObject { ["RoleId"] = role2.ToString() });
            u.Form["LastName"] = "Edited";
            Assert.Equal("User details Updated Successfully", (string)u.Save()["msg"]);
            // An edit of an approved user leaves reviewstatus 4. The new last name is stored at
            // once, while the audit history keeps the old one.
            Assert.Equal(4, Convert.ToInt32(u.Column("reviewstatus")));
            Assert.Equal(Stored("Edited"), u.Column("lastname"));
            Func<string, string[]> roles = job => Api.Get(Job(job, "UserId", F(u.Id))).Select(r => Plain(r["RoleId"])).ToArray();
            Assert.Equal(new[] { role2.ToString() }, roles("GetRoleByuserId"));
            Assert.Equal(new[] { "1" }, roles("GetOldRoleByuserId"));
            Assert.Equal(Stored("Tester"), UserDb.Scalar("select oldvalue from useraudithistory where userid = :0 and fieldname = 'LastName'", int.Parse(u.Id)));
            // the roles given at creation (no old value) are kept encrypted too
            Assert.Equal(Stored("Administrator"), UserDb.Scalar("select newvalue from useraudithistory where userid = :0 and fieldname = 'Role' and action = 3", int.Parse(u.Id)));

            Api.Post(Job("BulkUserAuthorize", "userID", Admin, "AuthorizeStatus", "3"),
                new[] { new { UserId = F(u.Id), reviewStatus = 1 } });   // not the request the user has: left alone
            Assert.Equal(4, Convert.ToInt32(u.Column("reviewstatus")));
            Assert.Equal("A request of this user is awaiting authorization", (string)Api.Get(Job("DeleteUserMasterById", "id", F(u.Id), "loggedinUserId", Admin)));
            Api.Post(Job("BulkUserAuthorize", "userID", Admin, "AuthorizeStatus", "3"),
                new[] { new { UserId = F(u.Id), reviewStatus = 4 } });
            // Rejecting the request the user has sets reviewstatus 6 and restores role 1.
            Assert.Equal(6, Convert.ToInt32(u.Column("reviewstatus")));
            Assert.Equal(new[] { "1" }, roles("GetRoleByuserId"));
            Assert.Equal(HttpStatusCode.OK, u.SignIn());   // a rejected edit may still sign in
        }

        [Fact]
        public void GetCreatedNUpdatedUserMaster_NamesTheMakerAndTheDates()
        {
            var u = Approved();
            var dates = Api.Get(Job("GetCreatedNUpdatedUserMaster", "userId", F(u.Id)));
            // Row 0 carries the maker and the creation date; row 1 carries the update date, both
            // as dd-MM-yyyy.
            Assert.Equal("System Administrator", (string)dates[0]["UserName"]);
            Assert.StartsWith(DateTime.Now.ToString("dd-MM-yyyy"), (string)dates[0]["CreatedDate"]);
            Assert.StartsWith(DateTime.Now.ToString("dd-MM-yyyy"), (string)dates[1]["UpdatedDate"]);
        }

        [Fact]
        public void DeleteUserMasterById_AsksForDeletion_ApprovalDeletesAndQueuesTheMakersEmail()
        {
            var u = Approved();
            // A user may not ask to delete itself.
            Assert.Equal("You cannot delete your own user", (string)Api.Get(Job("DeleteUserMasterById", "id", Admin, "loggedinUserId", Admin)));
            var maker = Approved();
            maker.SignIn();
            Assert.Equal("User Delete Request Sent Successfully", (string)Api.Get(Job("DeleteUserMasterById", "id", F(u.Id), "loggedinUserId", F(maker.Id))));
            // The delete request sets reviewstatus 7. A save with reviewStatus 8 approves it and
            // sets isdelete.
            Assert.Equal(7, Convert.ToInt32(u.Column("reviewstatus")));
            Assert.Equal("User Delete Request Approved Successfully", (string)u.Save(8)["msg"]);
            Assert.Equal(1, Convert.ToInt32(u.Column("isdelete")));
            Assert.Equal(HttpStatusCode.BadRequest, u.SignIn());
            Assert.Equal("User does not exist", (string)Api.Get(Job("DeleteUserMasterById", "id", F(u.Id), "loggedinUserId", Admin)));
            // The newest alert whose alerttypeid is the maker's id must carry the approval text
            // with the user's full name.
            Assert.Equal("Delete Request has Been Approved For " + u.First + " Tester",
                UserDb.Scalar("select body from emailalerts where alerttypeid = :0 order by alertid desc", maker.Id));
        }

        [Fact]
        public void Passwords_GetUpdateAndHistoryCheck()
        {
            var u = Approved();
            // GetUserPassword answers an AES field, while GetDecryptPassword takes the stored
            // column as it is.
            Assert.Equal(u.Password, Plain(Api.Get(Job("GetUserPassword", "userId", F(u.Id)))));
            Assert.Equal(u.Password, (string)Api.Get(Job("GetDecryptPassword", "password", (string)u.Column("password"))));
            Func<string, string, string> update = (current, next) =>
                (string)Api.Post(Job("UpdatePassword", "userId", F(u.Id), "currentPass", F(current), "password", F(next)), null);
            Assert.Equal("ERROR : Current password is incorrect", update("Wrong@1234", "Newpass@123"));
            // The current password is refused as the new one because it is in the last three.
            Assert.Equal("ERROR : New password must not be the same as any of the last 3 passwords", update(u.Password, u.Password));
            Assert.Equal("Updated successfully", update(u.Password, "Newpass@123"));
            Assert.Equal(HttpStatusCode.OK, u.SignIn("Newpass@123"));
            // After the change, the old password is still found.
            Assert.True((bool)Api.Get(Job("fnUserPasswordExist", "Password", F(u.Password), "UserId", F(u.Id))));
            Assert.False((bool)Api.Get(Job("fnUserPasswordExist", "Password", F("Never@1234"), "UserId", F(u.Id))));
        }

        [Fact]
        public void UnlockUser_LetsALockedUserSignInAgain()
        {
            var u = Approved();
            // Three wrong sign-ins set userlocked to 1, and then even the right password is
            // refused.
            for (int i = 0; i < 3; i++) u.SignIn("Wrong@1234");
            Assert.Equal(1, Convert.ToInt32(u.Column("userlocked")));
            Assert.Equal(HttpStatusCode.BadRequest, u.SignIn());
            Assert.Equal("User unlocked successfully", (string)Api.Get(Job("UnlockUser", "userId", F(u.Id))));
            Assert.Equal(HttpStatusCode.OK, u.SignIn());
        }

        [Fact]
        public void MobileEmailAndNetBankingChecks_FindOnlyOtherUsers()
        {
            var u = Approved();
            u.Form["NetBankingLoginId"] = "nb" + u.First;
            u.Save();
            // The answers show 1 for a taken e-mail and 2 for a taken mobile. The user's own id
            // gives 0 for its own values.
            Func<string, string, string, int> exists = (id, email, mobile) =>
                (int)Api.Get(Job("UDPISMOBILEEXISTS", "UserId", F(id), "Email", F(email), "Mobile", F(mobile), "userLogin", "nobody"));
            Assert.Equal(1, exists("0", u.Email, "7000000000"));
            Assert.Equal(2, exists("0", "free@users.test", u.Mobile));
            Assert.Equal(0, exists(u.Id, u.Email, u.Mobile));
            Assert.Equal(1, (int)Api.Get(Job("fnIsMobileExistsEditMode", "UserId", "0", "Mobile", u.Mobile)));
            // Edit mode takes the plain id with the stored mobile and finds no other user.
            Assert.Equal(0, (int)Api.Get(Job("fnIsMobileExistsEditMode", "UserId", u.Id, "Mobile", Stored(u.Mobile))));
            var other = new User();
            other.Form["NetBankingLoginId"] = "nb" + u.First;
            Assert.Equal("NetBanking Login Id already exists, Please enter new NetBanking Login Id.", (string)other.Save()["msg"]);
        }

        [Fact]
        public void UserRegisteration_StoresANewUserOnceAndRefusesTheEmailAgain()
        {
            var u = new User();
            var form = new { FirstName = u.First, MiddleName = "", LastName = "Tester", Password = u.Password, Gender = "M",
                BirthDate = "1991-02-03", EmailId = u.Email, MobileNumber = u.Mobile, AltMobileNumber = "", Address = "Street 1",
                AltAddress = "", CountryId = 1, StateId = 1, CityId = 1, Pincode = "400001" };
            // The new id must lie above the two seeded users.
            int id = int.Parse((string)Api.Post("/api/UserMasterApi/UserRegisteration", form)["UserId"]);
            Assert.True(id > 2);
            Assert.Equal(Stored(u.Email), UserDb.Scalar("select email from usermaster where userid = :0", id));
            Assert.Equal(Stored(u.Password), UserDb.Scalar("select password from usermaster where userid = :0", id));
            // Registering the same form again gives -1.
            Assert.Equal("-1", (string)Api.Post("/api/UserMasterApi/UserRegisteration", form)["UserId"]);
            Assert.Equal(HttpStatusCode.OK, Api.Send(HttpMethod.Post, "/api/UserMasterApi?emailId=" + Uri.EscapeDataString(u.Email), Api.AdminToken, new StringContent("")).StatusCode);
        }

        [Fact]
        public void UploadUser_MakesEachValidRowAUserAwaitingApproval_AndRefusesATakenEmail()
        {
            var u = new User();
            // The header list passes through F; the rows are sent plain.
            string header = F("FirstName,MiddleName,LastName,Password,Gender,BirthDate,EmailId,MobileNumber,OtherNumber,TransactionLimit,Role,UserType,BankCorpUser,BranchUser");
            var rows = new[] { new { FirstName = u.First, MiddleName = "", LastName = "Loaded", Password = u.Password, Gender = "Female",
                BirthDate = "25-12-1990", EmailId = u.Email, MobileNumber = u.Mobile, OtherNumber = "", TransactionLimit = "2500",
                Role = "Administrator", UserType = "Bank User", BankCorpUser = "", BranchUser = "", AssociatedAccountNumber = "" } };
            Func<string> upload = () => (string)Api.Post(Job("UploadUser", "headerColumns", header, "UserId", "1"), rows)["m_StringValue"];
            Assert.Equal("Green,<br/> Records 1/1 imported,<br/>", upload());
            var user = UserDb.Row("select userid, firstname, birthdate, password, usertype, reviewstatus from usermaster where email = :0", Stored(u.Email));
            // Skips the userid. The birth date is stored as yyyy-MM-dd from the uploaded
            // dd-MM-yyyy. "Bank User" is stored as usertype 1, and the row waits with reviewstatus
            // 1.
            Assert.Equal(new object[] { Stored(u.First), Stored("1990-12-25"), Stored(u.Password), 1, 1 }, user.ItemArray.Skip(1).ToArray());
            Assert.Equal(1, Convert.ToInt32(UserDb.Scalar("select roleid from userrolemapping where userid = :0", user[0])));
            // Uploading the same rows again reports the taken e-mail.
            Assert.Contains("EmailId already exists", upload());
        }

        /// <summary>An approved customer, made by the customers' own save and authorization jobs.</summary>
        static JToken ApprovedCustomer()
        {
            // The customer is saved and then authorized with status 1 through the customers' bulk
            // job.
            var saved = CustomerTests.NewCustomer();
            Api.Post("/api/CustomerMasterApi/CustomerBulkAuthorize?UserId=" + Uri.EscapeDataString(Admin) + "&AuthorizeStatus=1",
                     new[] { new { CustPkId = Plain(saved["CustPkId"]), ReviewStatus = 1 } });
            return saved;
        }

        [Fact]
        public void UserCustomerMapping_SavedCustomersAreListedAsSelected()
        {
            var customer = ApprovedCustomer();
            string custId = Plain(customer["CustPkId"]);
            var u = Approved();
            var saved = Api.Post("/api/UserMasterApi/AddUpadateUserCustomer", new
            {
                UserId = int.Parse(u.Id), CustomerId = 0,
                UserCustomerlist = new[] { new { UserId = u.Id, CustomerId = custId } }
            });
            Assert.Equal("User customer mapping saved successfully", (string)saved["msg"]);
            var listed = Api.Get(Job("GetCustomerListForUser", "UserId", F(u.Id)));
            var mine = listed.Single(c => Plain(c["CustomerId"]) == custId);
            Assert.True((bool)mine["isCustomerSelected"]);
            Assert.Equal("Active", (string)mine["Status"]);
            // The list also holds customers not mapped to this user.
            Assert.Contains(listed, c => !(bool)c["isCustomerSelected"]);
            Assert.Equal(new[] { custId }, Api.Get(Job("GetCustomerListForDropdown", "Id", "null", "UserId", F(u.Id))).Select(c => Plain(c["CustPkId"])).ToArray());
            Assert.Contains(Api.Get(Job("GetCustomerListForDropdown", "Id", F(u.Id), "UserId", Admin)), c => Plain(c["CustPkId"]) == custId);
            // An unknown user id is refused by message.
            Assert.Equal("User does not exist", (string)Api.Post("/api/UserMasterApi/AddUpadateUserCustomer",
                new { UserId = 999999, CustomerId = 0, UserCustomerlist = new object[0] })["msg"]);
        }

        [Fact]
        public void GetBankUserandCorporateUser_GivesBranchesOrCustomers()
        {
            var customer = ApprovedCustomer();
            // Type 1 lists branches, with "Pune Camp" as id 2; type 2 lists customers; type 3
            // lists nothing.
            Assert.Contains(Api.Get(Job("GetBankUserandCorporateUser", "UserType", "1")), b => (string)b["BankCorporateName"] == "Pune Camp" && (int)b["BankCorporateId"] == 2);
            Assert.Contains(Api.Get(Job("GetBankUserandCorporateUser", "UserType", "2")), c => (string)c["BankCorporateName"] == (string)customer["CustomerName"]);
            Assert.Empty(Api.Get(Job("GetBankUserandCorporateUser", "UserType", "3")));
        }

        [Fact]
        public void GovernmentAndBranchUsers_AreListedWithTheirCustomerAndBranch()
        {
            var customer = ApprovedCustomer();
            var u = new User();
            // Ties the user to the customer, so both the list and the edit form carry it.
            u.Form["BankCorpUser"] = Plain(customer["CustPkId"]);
            u.Save();
            var row = Api.Get(Job("GetEditedUserData", "id", F(u.Id), "flag", "Get")).Single();
            Assert.Equal((string)customer["CustomerName"], (string)Api.Get(Job("GetUserData", "id", F(u.Id), "loginUserId", Admin, "PageNo", F("1"),
                "PageSize", F("10"), "UserName", "", "Email", "", "Mobile", "", "UserType", "", "CreatedBy", "", "CreatedDate", "",
                "RequestType", "", "Status", "", "SortOrder", "", "flag", "")).Single()["CustomerName"]);
            Assert.Equal(Plain(customer["CustPkId"]), (string)row["BankCorpUser"]);

            var b = new User();
            string header = F("FirstName,MiddleName,LastName,Password,Gender,BirthDate,EmailId,MobileNumber,OtherNumber,TransactionLimit,Role,UserType,BankCorpUser,BranchUser");
            Func<string, string, string, string> upload = (type, corp, branch) => (string)Api.Post(Job("UploadUser", "headerColumns", header, "UserId", "1"),
                new[] { new { FirstName = b.First, MiddleName = "", LastName = "Branch", Password = b.Password, Gender = "Male", BirthDate = "05-05-1990",
                    EmailId = b.Email, MobileNumber = b.Mobile, OtherNumber = "", TransactionLimit = "", Role = "Administrator", UserType = type,
                    BankCorpUser = corp, BranchUser = branch, AssociatedAccountNumber = "" } })["m_StringValue"];
            // Unknown branch or customer names are refused by message. A known branch is stored as
            // usertype 3 with branchuser 2.
            Assert.Contains("Please enter correct Branch User", upload("Branch User", "", "No Such Branch"));
            Assert.Contains("Please enter correct Bank Corporate User", upload("Corporate User", "No Such Customer", ""));
            Assert.Equal("Green,<br/> Records 1/1 imported,<br/>", upload("Branch User", "", "Pune Camp"));
            Assert.Equal(new object[] { 3, 2 }, UserDb.Row("select usertype, branchuser from usermaster where email = :0", Stored(b.Email)).ItemArray);
        }

        [Fact]
        public void ImportFile_IsRecorded_AndTheServiceUploadOfItsUsersMarksItProcessed()
        {
            var file = new MultipartFormDataContent();
            // Three bytes are enough here; the answer is the stored file name as a JSON string.
            file.Add(new ByteArrayContent(new byte[] { 1, 2, 3 }), "file", "users.xlsx");
            string name = (string)JToken.Parse(Api.Send(HttpMethod.Post, "/api/UserMasterApi/PostFile", Api.AdminToken, file).Content.ReadAsStringAsync().Result);
            var imports = Api.Get(Job("GetAndInsertImportFileData", "userId", Admin, "fileName", F(name)));
            int importId = (int)imports.Single(i => (string)i["FileName"] == name)["ImportId"];

            var u = new User();
            var rows = new[] { new { FirstName = u.First, MiddleName = "", LastName = "Imported & Co", Password = u.Password, Gender = "Male",
                BirthDate = "05-05-1990", EmailId = u.Email, MobileNumber = u.Mobile, OtherNumber = "", TransactionLimit = "100",
                Role = "Administrator", UserType = "Bank User", BankCorpUser = "", BranchUser = "", Status = "Active" } };  // no associated account
            // The service upload has its own header list, and the rows carry Status.
            Api.Post(Job("UploadUserfromService", "headerColumns", "FirstName,MiddleName,LastName,Password,Gender,BirthDate,EmailId,MobileNumber," +
                "OtherNumber,TransactionLimit,Role,UserType,Customer Name (Only for Government User),AssociatedAccountNumber",
                "UserId", "1", "FileName", name, "importId", importId.ToString()), rows);
            // The "&" in the last name is stored as sent.
            Assert.Equal(new object[] { Stored(u.First), Stored("Imported & Co") }, UserDb.Row("select firstname, lastname from usermaster where email = :0", Stored(u.Email)).ItemArray);
            // After the upload, the import row reads Processed with a count of 1.
            Assert.Equal(new object[] { "Processed", 1 }, UserDb.Row("select status, totalcount from importdetails where importid = :0", importId).ItemArray);
        }

        [Fact]
        public void UlbLists_AUlbUserSeesHisUlbWithItsZonesAndDivisions()
        {
            string name = "User Ulb " + DateTime.Now.Ticks;
            // UlbTests.ApprovedUlb makes a zone and a division named after it, and this test
            // checks both.
            int ulb = UlbTests.ApprovedUlb(name);
            var u = new User();
            u.Form["ULBID"] = ulb.ToString();
            u.Save();
            var listed = Api.Get(Job("GetULBList", "userid", F(u.Id))).Single();
            // The ULB user sees only his own ULB, with HasChild "1". User 1 sees it among others.
            Assert.Equal(new[] { ulb.ToString(), name, "1" }, new[] { (string)listed["Id"], (string)listed["UlbName"], (string)listed["HasChild"] });
            Assert.Equal(1, (int)listed["DivisionChildrenCount"]);
            Assert.Equal(1, (int)listed["ZoneChildrenCount"]);
            Assert.Contains(Api.Get(Job("GetULBList", "userid", Admin)), x => (string)x["Id"] == ulb.ToString());

            var details = Api.Get(Job("GetULBDetails", "userid", F(u.Id))).Single(d => (string)d["ULBID"] == ulb.ToString());
            Assert.Equal("Zone " + name, (string)details["UlbZones"].Single()["Name"]);
            Assert.Equal("Division " + name, (string)details["UlbDivisions"].Single()["Name"]);
            var children = Api.Get(Job("GetULBChildList", "ULBID", ulb.ToString()));
            Assert.Equal("Division " + name, (string)children["DivisionChildren"].Single()["ChildUlbName"]);
            Assert.Equal("Zone " + name, (string)children["ZoneChildren"].Single()["ChildUlbName"]);
            Assert.Equal(ulb.ToString(), (string)Api.Get(Job("GetEditedUserData", "id", F(u.Id), "flag", "Get")).Single()["ULBID"]);
            Assert.Equal(name, (string)Api.Get(Job("GetUserData", "id", F(u.Id), "loginUserId", Admin, "PageNo", F("1"), "PageSize", F("10"),
                "UserName", "", "Email", "", "Mobile", "", "UserType", "", "CreatedBy", "", "CreatedDate", "", "RequestType", "", "Status", "",
                "SortOrder", "", "flag", "")).Single()["UlbName"]);
        }

        [Fact]
        public void UpdateTokenInDb_RegistersTheTokenThatTheTokenCheckAccepts()
        {
            var u = Approved();
            string token = "usertests-" + Guid.NewGuid().ToString("N");
            Assert.Equal("Updated", (string)Api.Get(Job("UpdateTokenInDb", "userName", F(u.Email), "token", token)));
            Assert.True(new LMSBankApi.OracleServices.UserMasterOrclBAL().CheckUserToken(token));
            Assert.False(new LMSBankApi.OracleServices.UserMasterOrclBAL().CheckUserToken(token + "x"));
        }

        [Fact]
        public void DesignationAndGradeLists_GiveTheirEntries()
        {
            Assert.Contains(Api.Get("/api/UserMasterApi/GetDesignationList"), d => (string)d["Name"] == "Clerk");
            Assert.Contains(Api.Get("/api/UserMasterApi/GetGradeList"), g => (string)g["Value"] == "A");
        }

        /// <summary>An approved account, made by the accounts' own save and authorization jobs; answers its id and number.</summary>
        static string[] ApprovedAccount()
        {
            // "8", the ticks from index 6 onward and seq make the account number unique per run.
            string number = "8" + DateTime.Now.Ticks.ToString().Substring(6) + (++seq);
            var saved = Api.Post("/api/AccountMasterApi/AddEditAccount", new
            {
                AccountId = "0", AccountName = "User Fund " + number, AccountNumber = number, AccountType = "SavingAccount",
                BranchName = "1", AccountStatus = "1", ContactPerson = "Ravi Kumar", MobileNumber = "9876543210",
                EmailId = "ravi@example.com", MIVIVOAccountType = "SNA", CurrencyCode = "INR", userId = Admin
            });
            string id = (string)saved["AccountId"];
            // Authorizes the new account with status 1.
            Api.Get("/api/AccountMasterApi/BulkAuthorize?UserId=" + Uri.EscapeDataString(Admin) + "&accountId=" + Uri.EscapeDataString(F(id)) +
                    "&ReviewStatus=" + Uri.EscapeDataString(F("1")) + "&Status=" + Uri.EscapeDataString(F("1")));
            return new[] { id, number };
        }

        [Fact]
        public void AddUserRoleAccessForAccount_GivesTheUserTheAccountsOfHisRoles()
        {
            var account = ApprovedAccount();
            var u = Approved();
            // Grants role 1 access to the account. The list is asked for by the plain id and gives
            // the number encrypted.
            Api.Post("/api/UserMasterApi/AddUserRoleAccessForAccount",
                new { UserRoleAccessDetails = new[] { new { UserId = int.Parse(u.Id), AccountId = int.Parse(account[0]), RoleId = 1 } } });
            var listed = Api.Get(Job("GetAcccountListForUserRole", "id", u.Id)).Single();
            Assert.Equal(account[0], (string)listed["AccountId"]);
            Assert.Equal("Active", (string)listed["AccountStatus"]);
            Assert.Equal(Stored(account[1]), (string)listed["AccountNumber"]);
        }

        [Fact]
        public void AssociatedAccounts_SavedWithTheUser_AreListedAndLeaveHimOutOfTheNonMappedUsers()
        {
            var account = ApprovedAccount();
            var u = new User();
            // The account is tied to the user by its number when the user is saved.
            u.Form["AssociatedAcNoCustomer"] = new JArray(new JObject { ["CorporateName"] = "", ["AssociatedAcNumber"] = account[1], ["Status"] = "Active" });
            u.Save();
            u.Authorize(2);
            var other = Approved();
            var mapping = Api.Get(Job("GetUserAccountMappingData", "userid", F(u.Id))).Single();
            Assert.Equal(Stored(account[1]), (string)mapping["AssociatedAcNumber"]);
            Assert.Equal("Active", (string)mapping["Status"]);
            // The account's id is passed under the UserId name. A user mapped to the account is
            // left out, while another approved user is listed.
            var nonMapped = Api.Get(Job("GetUserNonMappedUser", "UserId", F(account[0]))).Select(r => Plain(r["UserId"])).ToList();
            Assert.DoesNotContain(u.Id, nonMapped);
            Assert.Contains(other.Id, nonMapped);
            Assert.Contains(Api.Get(Job("GetAssociatedAcList", "UserId", F(u.Id), "Customerid", F("undefined"))), a => Plain(a["accountid"]) == account[0]);
        }

        [Fact]
        public void UserFiles_PostedFileCanBeDownloaded()
        {
            var content = new MultipartFormDataContent();
            content.Add(new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes("user file")), "file", "idproof.txt");
            var response = Api.Send(HttpMethod.Post, "/api/UserMasterApi/PostUserFile", Api.AdminToken, content);
            string name = (string)JToken.Parse(response.Content.ReadAsStringAsync().Result);
            // The stored name begins with the uploaded file's base name and an underscore.
            Assert.StartsWith("idproof_", name);
            var download = Api.Send(HttpMethod.Get, Job("DownloadUserFile", "filename", name), Api.AdminToken);
            Assert.Equal("user file", download.Content.ReadAsStringAsync().Result);
            // A name leading out of the upload folder is answered "not found".
            Assert.Equal("not found", (string)Api.Get(Job("DownloadUserFile", "filename", "../Web.config")));
        }
    }
}
