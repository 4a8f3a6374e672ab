/*
 * Drives the payee master API and the AOE and IEC payee API over HTTP through the Api helper, then
 * checks what the service wrote, either with UserDb queries or by reading files under Root. Every
 * name and account number comes from Run and the shared counter next, so rows from earlier runs do
 * not collide with this run's rows. Save has to run before Listed, Edited or Authorize, because it
 * copies the new PayeeId back into the payee object. A later Save of that same object then becomes
 * an edit. Most tests are theories that run once per route prefix, and the helpers pick routes and
 * tables by comparing the prefix with Payee.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using LMSBankApi.DAL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>The jobs of api/PayeeMasterApi and api/AOEandIECPayeeApi.</summary>
    public class PayeeTests
    {
        /// <summary>
        /// Each helper compares its api argument with this constant, so any other string takes the
        /// AOE and IEC branch.
        /// </summary>
        const string Payee = "/api/PayeeMasterApi/";
        const string Aoe = "/api/AOEandIECPayeeApi/";
        /// <summary>
        /// Ticks taken once when the class loads. Name uses its last 8 digits and Account uses its
        /// last 10, so these values differ from run to run.
        /// </summary>
        static readonly string Run = DateTime.Now.Ticks.ToString();
        /// <summary>
        /// Four parent steps up from the folder the tests run from. Paths the service reports, such
        /// as FAILUREDETAIL, and the archived, error, templates, reports and sftp folders are all
        /// resolved against it.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        /// <summary>
        /// Passed through the same Api.Field transform as Enc, but not URL-escaped, because it
        /// travels inside the JSON body as userId.
        /// </summary>
        static readonly string AdminId = Api.Field("1");
        /// <summary>
        /// Shared by Name and Account. Interlocked.Increment gives each call its own number, so two
        /// calls never return the same suffix within one run.
        /// </summary>
        static int next;

        /// <summary>
        /// Creates the archived and error folders before any test runs, because the import tests
        /// look for uploaded files in them with File.Exists.
        /// </summary>
        static PayeeTests()
        {
            Directory.CreateDirectory(Path.Combine(Root, "App_Data/files/archived"));
            Directory.CreateDirectory(Path.Combine(Root, "App_Data/files/error"));
        }

        /// <summary>
        /// Query-string values go through Api.Field and are then escaped, because the result may
        /// hold characters that are not legal in a URL.
        /// </summary>
        static string Enc(object plain) { return Uri.EscapeDataString(Api.Field(plain.ToString())); }

        /// <summary>A name and an account number of this run's own (letters only in the name).</summary>
        static string Name()
        {
            // Only letters are used because the save refuses names like "Bad@Name". For example,
            // if Run ends in 12345678 and n is 3, the name is "Payee bcdefghi d".
            int n = System.Threading.Interlocked.Increment(ref next);
            return "Payee " + Letters(Run.Substring(Run.Length - 8)) + " " + Letters(n.ToString());
        }

        /// <summary>
        /// Maps '0' to 'a' through '9' to 'j' by character offset, so "07" becomes "ah". The input
        /// is expected to contain only digits.
        /// </summary>
        static string Letters(string digits) { return new string(digits.Select(c => (char)('a' + c - '0')).ToArray()); }

        /// <summary>
        /// Builds "9", then 10 digits of Run, then the counter padded to at least 3 digits. For
        /// example, Run ending in 0123456789 with counter 5 gives 90123456789005. Past 999 the
        /// counter simply adds more digits.
        /// </summary>
        static string Account() { return "9" + Run.Substring(Run.Length - 10) + System.Threading.Interlocked.Increment(ref next).ToString("D3"); }

        /// <summary>
        /// Builds a complete add request. PayeeId 0 marks it as new, ReviewStatus 1 and the fixed
        /// contact data are what the tests later read back, and ifsc defaults to a code the save
        /// accepts.
        /// </summary>
        static JObject NewPayee(string name, string account, string ifsc = "ABCD0001001")
        {
            return new JObject
            {
                ["PayeeId"] = 0, ["PayeeTitle"] = "Mr", ["PayeeName"] = name, ["PayeeType"] = "Vendor",
                ["MobileNumber"] = "9876543210", ["EmailId"] = "payee@example.org", ["Address"] = "Main Road 1",
                ["BankName"] = "ABCD Bank", ["AccountNumber"] = account, ["IFSCCode"] = ifsc, ["AadharNumber"] = "123412341234",
                ["PAN"] = "ABCDE1234F", ["TAN"] = "", ["GSTIN"] = "", ["PayeeStatus"] = "1", ["ReviewStatus"] = 1,
                ["userId"] = AdminId, ["JobCardNumber"] = "JC1", ["WardId"] = "3", ["Status"] = 0,
                ["OtherPayeeType"] = "Vendor", ["FatherName"] = "Father", ["AccountType"] = "Single"
            };
        }

        /// <summary>
        /// The AOE route ends in an empty MMID parameter. The returned PayeeId is written into the
        /// payee, so saving the same object again sends an edit, and the caller reads the id from
        /// there.
        /// </summary>
        static string Save(string api, JObject payee)
        {
            var answer = Api.Post(api == Payee ? Payee + "AddEditPayee" : Aoe + "AddEditAEOandIECPayee?MMID=", payee);
            payee["PayeeId"] = answer["PayeeId"];
            return (string)answer["msg"];
        }

        /// <summary>
        /// Asks for the first page of the list filtered only by PayeeId, with every other filter
        /// left empty. SingleOrDefault returns null when the payee is no longer listed, as after a
        /// delete, and throws if more than one row comes back.
        /// </summary>
        static JToken Listed(string api, int id)
        {
            string list = api == Payee
                ? Payee + "GetPayeeList?userId=" + Enc(1) + "&PayeeId=" + Enc(id) + "&PageNo=" + Enc(1) + "&PageSize=" + Enc(10)
                  + "&PayeeName=&PayeeType=&EmailId=&MobileNumber=&CreatedBy=&CreatedDate=&RequestType=&Status=&SortOrder=&flag=&JobCardNumber="
                : Aoe + "GetAEOandIECPayeeList?userId=" + Enc(1) + "&PayeeId=" + Enc(id) + "&PageNo=" + Enc(1) + "&PageSize=" + Enc(10)
                  + "&PayeeName=&PayeeType=&jobCardNumber=&EmailId=&MobileNumber=&CreatedBy=&CreatedDate=&RequestType=&Status=&SortOrder=&flag=";
            return Api.Get(list).SingleOrDefault();
        }

        /// <summary>
        /// The two APIs name this view differently. The tests use it to read an edit that is still
        /// waiting beside the approved row, and to read joint members.
        /// </summary>
        static JToken Edited(string api, int id)
        {
            return Api.Get(api + (api == Payee ? "GetEditedPayeeInfoByPayeeId" : "AEOandIECPayeeMaster") + "?payeeId=" + Enc(id));
        }

        /// <summary>
        /// reviewStatus is the step the payee is expected to be waiting at, and status is the
        /// result sent. RejectionAndDeleteFollowTheReviewSteps shows a call whose step does not
        /// match leaves the payee unchanged.
        /// </summary>
        static void Authorize(string api, int id, int reviewStatus, int status)
        {
            Api.Get(api + "BulkAuthorize?UserId=" + Enc(1) + "&payeeId=" + Enc(id) + "&ReviewStatus=" + Enc(reviewStatus) + "&Status=" + Enc(status));
        }

        /// <summary>The text of an upload's answer (a StringBuilder, serialized with its field).</summary>
        static string Text(JToken answer) { return answer.Type == JTokenType.String ? (string)answer : (string)answer["m_StringValue"]; }

        /// <summary>
        /// Table names used by the direct UserDb checks. Like the routes, anything other than Payee
        /// maps to the AOE table.
        /// </summary>
        static string Table(string api) { return api == Payee ? "payeemaster" : "aeoandiecpayeemaster"; }

        /// <summary>
        /// Review statuses walk from 1 (added, waiting) to 2 (approved), then 4 (edit waiting) to 5
        /// (edit approved). RequestType stays "Add" for the first save.
        /// </summary>
        [Theory]
        [InlineData(Payee)]
        [InlineData(Aoe)]
        public void SaveListViewEditAndApprove(string api)
        {
            string name = Name(), account = Account();
            var payee = NewPayee(name, account);
            // Save writes the new id into payee, so the id read on the next line comes from the
            // service's answer.
            Assert.Contains("saved successfully", Save(api, payee));
            int id = (int)payee["PayeeId"];
            Assert.True(id > 0);

            // The list returns the plain values, while the table row read below holds them
            // encrypted.
            var row = Listed(api, id);
            Assert.Equal(name, (string)row["PayeeName"]);
            Assert.Equal(account, (string)row["AccountNumber"]);
            Assert.Equal("payee@example.org", (string)row["EmailId"]);
            Assert.Equal(1, (int)row["ReviewStatus"]);
            Assert.Equal("Add", (string)row["RequestType"]);
            // names, account numbers and contacts are stored encrypted
            var stored = UserDb.Row("select payeename, accountnumber, mobilenumber from " + Table(api) + " where payeeid = :0", id);
            Assert.Equal(new clsEncr().Encrypt(name), (string)stored["payeename"]);
            Assert.Equal(new clsEncr().Encrypt(account), (string)stored["accountnumber"]);

            // Step 1 with result 2 approves the new payee.
            Authorize(api, id, 1, 2);
            Assert.Equal(2, (int)Listed(api, id)["ReviewStatus"]);

            // an edit of an approved payee waits beside it until the checker approves it
            payee["PayeeName"] = name + "x";
            // BankName and TAN change too, so the audit checks below have an old value, and a
            // first-time value in TAN's case, to look at.
            payee["BankName"] = "Other Bank";
            payee["TAN"] = "MUMA12345B";
            // This save goes through as an edit because Save kept the PayeeId from the first call.
            Assert.Contains("updated successfully", Save(api, payee));
            row = Listed(api, id);
            // Until the edit is approved, the list keeps the old name, and only Edited shows the
            // new one.
            Assert.Equal(4, (int)row["ReviewStatus"]);
            Assert.Equal(name, (string)row["PayeeName"]);
            Assert.Equal(name + "x", (string)Edited(api, id)["PayeeName"]);
            // Unlike Authorize, this route takes a JSON array of ids and only an Authorizestatus,
            // so one call approves every payee listed in it.
            Api.Post(api + "BulkAuthorize1?userID=" + Enc(1) + "&Authorizestatus=2", new[] { new { PayeeId = id } });
            row = Listed(api, id);
            // After approval the list shows the edited name, and the status moves to 5 rather than
            // back to 2.
            Assert.Equal(5, (int)row["ReviewStatus"]);
            Assert.Equal(name + "x", (string)row["PayeeName"]);
            Assert.Equal("Other Bank", (string)Edited(api, id)["BankName"]);

            // Exactly two entries are expected, for the creation and the update. The first carries
            // the creator's user name and the second an update date.
            var dates = Api.Get(api + (api == Payee ? "GetCreatedNUpatedDateOfPayeeMaster" : "GetCreatedNUpatedDateOfAOEandIECPayee") + "?PayeeID=" + Enc(id));
            Assert.Equal(2, dates.Count());
            Assert.Equal("System Administrator", (string)dates[0]["UserName"]);
            Assert.False(string.IsNullOrEmpty((string)dates[1]["UpdatedDate"]));
            // the audit keeps the changed fields, encrypted by the code after the save
            string audit = api == Payee ? "select oldvalue, newvalue from payeeaudithistory where payeeid = :0 and fieldname = 'BankName' and action = 1"
                                        : "select oldvalue, newvalue from aeoandiecpayeeaudithistory where payeeid = :0 and fieldname = 'BankName' and action = 1";
            // Action 1 rows are read from the audit table matching the api. Only newvalue is
            // compared, against the encrypted text.
            Assert.Equal(new clsEncr().Encrypt("Other Bank"), (string)UserDb.Row(audit, id)["newvalue"]);
            // a field set for the first time has an empty old value; its new value is encrypted too
            Assert.Equal(new clsEncr().Encrypt("MUMA12345B"), (string)UserDb.Row(audit.Replace("'BankName'", "'TAN'"), id)["newvalue"]);
        }

        /// <summary>
        /// Rejection is step 1 with result 3. A payee that was never approved is deleted at once,
        /// while deleting an approved one puts it at status 7 until the checker decides.
        /// </summary>
        [Theory]
        [InlineData(Payee)]
        [InlineData(Aoe)]
        public void RejectionAndDeleteFollowTheReviewSteps(string api)
        {
            var a = NewPayee(Name(), Account());
            Save(api, a);
            int first = (int)a["PayeeId"];
            // Result 3 rejects the new payee.
            Authorize(api, first, 1, 3);
            Assert.Equal(3, (int)Listed(api, first)["ReviewStatus"]);
            // a step the payee no longer waits at is left alone
            Authorize(api, first, 1, 2);
            Assert.Equal(3, (int)Listed(api, first)["ReviewStatus"]);

            // a payee never approved is deleted at once; an approved one waits for the checker
            string del = api == Payee ? "DeletePayeeListById" : "DeleteAOEandIECPayeeListById";
            // Deletes the rejected payee with status "Active". It is expected to disappear from
            // the list right away.
            Assert.Contains("deleted successfully", (string)Api.Get(api + del + "?id=" + Enc(first) + "&status=" + Enc("Active") + "&userId=" + Enc(1)));
            Assert.Null(Listed(api, first));

            var b = NewPayee(Name(), Account());
            Save(api, b);
            int second = (int)b["PayeeId"];
            Authorize(api, second, 1, 2);
            string bulk = api == Payee ? "DeleteBulPayeeListById" : "DeleteBulkAOEandIECPayeeListById";
            // The bulk delete route takes status "1" rather than "Active". For an approved payee
            // it answers "sent for approval" instead of deleting.
            Assert.Contains("sent for approval", (string)Api.Get(api + bulk + "?id=" + Enc(second) + "&status=" + Enc("1") + "&userId=" + Enc(1)));
            Assert.Equal(7, (int)Listed(api, second)["ReviewStatus"]);
            // A second delete request while status 7 is pending is refused with "already pending".
            Assert.Contains("already pending", (string)Api.Get(api + del + "?id=" + Enc(second) + "&status=" + Enc("Active") + "&userId=" + Enc(1)));
            // The checker approves step 7, so the payee leaves the list.
            Authorize(api, second, 7, 2);
            Assert.Null(Listed(api, second));
            // The row stays in the table with isdelete set to 1, so the delete is a flag rather
            // than a removal.
            Assert.Equal(1, Convert.ToInt32(UserDb.Scalar("select isdelete from " + Table(api) + " where payeeid = :0", second)));
        }

        /// <summary>
        /// One payee is saved first, so its account number and name exist for the duplicate checks
        /// that follow.
        /// </summary>
        [Theory]
        [InlineData(Payee)]
        [InlineData(Aoe)]
        public void DuplicatesAndInvalidNamesAreRefused(string api)
        {
            string name = Name(), account = Account();
            var payee = NewPayee(name, account);
            Save(api, payee);
            int id = (int)payee["PayeeId"];

            // A new name with an account number already taken is refused.
            Assert.Contains("already exists", Save(api, NewPayee(Name(), account)));
            // The '@' fails the name check, which is why Name uses letters only.
            Assert.StartsWith("Please provide a valid", Save(api, NewPayee("Bad@Name", Account())));
            // An empty account number gets this exact message, compared in full.
            Assert.Equal("account number and ifsc code is mandatory.", Save(api, NewPayee(Name(), "")));

            string dupAccount = api + "fnDuplicatePayeeAccountNumber?PayeeAccountNumber=";
            if (api == Payee)
            {
                // PayeeId 0 means "a new payee", so the existing account counts as a duplicate
                // (1). Passing the owner's own id excludes it (0), which is what an edit needs.
                Assert.Equal(1, (int)Api.Get(dupAccount + Enc(account) + "&PayeeId=" + Enc(0)));
                Assert.Equal(0, (int)Api.Get(dupAccount + Enc(account) + "&PayeeId=" + Enc(id)));
                Assert.Equal(1, (int)Api.Get(api + "fnDuplicatePayeeName?PayeeName=" + Enc(name) + "&PayeeId=" + Enc(0)));
                Assert.Equal(0, (int)Api.Get(api + "fnDuplicatePayeeName?PayeeName=" + Enc(name + "q") + "&PayeeId=" + Enc(0)));
            }
            else
            {
                // both pages ask the payee master's numbers and names
                var other = NewPayee(Name(), Account());
                // The other payee is saved on the payee master route, so the AOE duplicate routes
                // are expected to report its number and name. They report 0 for the AOE payee's
                // own values.
                Save(Payee, other);
                Assert.Equal(1, (int)Api.Get(dupAccount + Enc((string)other["AccountNumber"]) + "&PayeeId=" + Enc(0)));
                Assert.Equal(0, (int)Api.Get(dupAccount + Enc(account) + "&PayeeId=" + Enc(0)));
                Assert.Equal(1, (int)Api.Get(api + "fnDuplicateAOEandIECPayeeName?PayeeName=" + Enc((string)other["PayeeName"]) + "&PayeeId=" + Enc(0)));
                Assert.Equal(0, (int)Api.Get(api + "fnDuplicateAOEandIECPayeeName?PayeeName=" + Enc(name) + "&PayeeId=" + Enc(0)));
            }
            string check = api == Payee ? "CheckPayeeDuplicateIfscAndAccountNumber" : "CheckAEOPayeeDuplicateIfscAndAccountNumber";
            // The account is escaped but not passed through Api.Field on this route. A new payee
            // (id 0) gets a message starting with "Duplicate A".
            Assert.StartsWith("Duplicate A", (string)Api.Get(api + check + "?payeeId=" + Enc(0) + "&AccountNumber=" + Uri.EscapeDataString(account)
                                                           + "&IFSCCode=ABCD0001001&UserId=" + Enc(1)));
            // With the owner's id the same pair is not a duplicate, and the answer is an empty
            // string.
            Assert.Equal("", (string)Api.Get(api + check + "?payeeId=" + Enc(id) + "&AccountNumber=" + Uri.EscapeDataString(account)
                                             + "&IFSCCode=ABCD0001001&UserId=" + Enc(1)));
        }

        /// <summary>
        /// Joint accounts are only exercised on the AOE route. Members are sent with Id 0 to be
        /// created, and with their stored Id to be changed.
        /// </summary>
        [Fact]
        public void AoeJointAccountKeepsItsMembers()
        {
            var payee = NewPayee(Name(), Account());
            payee["AccountType"] = "Joint";
            payee["JointMembers"] = new JArray(new JObject { ["Id"] = 0, ["Name"] = "Member One", ["Isdelete"] = "0" },
                                               new JObject { ["Id"] = 0, ["Name"] = "Member Two", ["Isdelete"] = "0" });
            Save(Aoe, payee);
            int id = (int)payee["PayeeId"];
            var view = Edited(Aoe, id);
            Assert.Equal("Joint", (string)view["AccountType"]);
            Assert.Equal(new[] { "Member One", "Member Two" }, view["JointMembers"].Select(m => (string)m["Name"]).ToArray());
            // Member names are stored encrypted in payeejointmembers. The lowest memberid is the
            // first member sent.
            Assert.Equal(new clsEncr().Encrypt("Member One"), (string)UserDb.Scalar("select membername from payeejointmembers where payeeid = :0 order by memberid limit 1", id));

            // a member marked deleted leaves the list, a renamed one keeps its place
            int first = (int)view["JointMembers"][0]["Id"], second = (int)view["JointMembers"][1]["Id"];
            // Ids come from the view, so the first member is renamed in place. The second carries
            // Isdelete "1" and is expected to drop out of the view.
            payee["JointMembers"] = new JArray(new JObject { ["Id"] = first, ["Name"] = "Member Uno", ["Isdelete"] = "0" },
                                               new JObject { ["Id"] = second, ["Name"] = "Member Two", ["Isdelete"] = "1" });
            Save(Aoe, payee);
            Assert.Equal(new[] { "Member Uno" }, Edited(Aoe, id)["JointMembers"].Select(m => (string)m["Name"]).ToArray());
        }

        /// <summary>
        /// Only a payee whose PayeeType is SHG appears in the work order SHG list, keyed by its
        /// PayeeId and name. A plain vendor saved alongside it must not appear.
        /// </summary>
        [Fact]
        public void AnShgPayeeIsASelfHelpGroupForWorkOrders()
        {
            var shg = NewPayee(Name(), Account());
            shg["PayeeType"] = "SHG";
            Save(Payee, shg);
            var vendor = NewPayee(Name(), Account());
            Save(Payee, vendor);
            // Lists self-help groups through the work order API with user 1, so the check crosses
            // into another controller.
            var groups = Api.Get("/api/WorkOrderApi/GetSHGList?userId=" + Enc(1));
            Assert.Contains(groups, g => (int)g["SHGId"] == (int)shg["PayeeId"] && (string)g["SHGName"] == (string)shg["PayeeName"]);
            Assert.DoesNotContain(groups, g => (int)g["SHGId"] == (int)vendor["PayeeId"]);
        }

        [Fact]
        public void IfscChecksAskTheDirectoryAndTheGateway()
        {
            // Both routes are called with a null body and the values in the query. LMSB0000001 is
            // expected to give "0" on the payee route, and the unknown ZZZZ0000009 an empty string
            // on the AOE route.
            Assert.Equal("0", (string)Api.Post(Payee + "ValidateAcNoOFSCMoNumber?PayeeName=A&AccountNumber=1&MobileOrIFSC=LMSB0000001", null));
            Assert.Equal("", (string)Api.Post(Aoe + "ValidateAcNoOFSCMoNumber?PayeeName=A&AccountNumber=1&MobileOrIFSC=ZZZZ0000009", null));
            // The same ABCD0001001 code that NewPayee uses passes ValidateIfscCode, while
            // ZZZZ0000009 does not.
            Assert.True((bool)Api.Get(Payee + "ValidateIfscCode?IFSCCode=ABCD0001001"));
            Assert.False((bool)Api.Get(Payee + "ValidateIfscCode?IFSCCode=ZZZZ0000009"));
            Assert.True((bool)Api.Get(Aoe + "CheckIFSCCode?IFSCCode=LMSB0000002"));
        }

        /// <summary>
        /// The upload answer may be a plain string or a serialized StringBuilder, so every answer
        /// is read through Text.
        /// </summary>
        [Theory]
        [InlineData(Payee, "UploadPayee")]
        [InlineData(Aoe, "UploadAOEandIECPayee")]
        public void TemplateUploadChecksColumnsAndRows(string api, string job)
        {
            string header = Enc("PayeeName,PayeeAccountNumber,PayeeAccountType,MobileOrIFSC");
            // An unknown header column is reported by its name, before any rows are looked at.
            string wrong = Text(Api.Post(api + job + "?headerColumns=" + Enc("PayeeName,Colour") + "&UserId=" + Enc(1), new object[0]));
            Assert.Contains("Column Colour", wrong);

            // A single row that breaks three rules at once: an empty name, an account type not in
            // the table, and an unknown IFSC. Each rule is expected to add its own message.
            var rows = new[] { new { PayeeName = "", PayeeAccountNumber = Account(), PayeeAccountType = "Shoe A/c", MobileOrIFSC = "ZZZZ0000009" } };
            string refused = Text(Api.Post(api + job + "?headerColumns=" + header + "&UserId=" + Enc(1), rows));
            Assert.Contains("Payee Name is required", refused);
            Assert.Contains("Account Type not belong to table", refused);
            Assert.Contains("Invalid Mobile Or IFSC", refused);

            // nothing to import: the procedure answers 0 records
            Assert.Contains("Records 0/0 imported", Text(Api.Post(api + job + "?headerColumns=" + header + "&UserId=" + Enc(1), new object[0])));

            // from the service, the errors of an import go to its error file and its record
            string stored = PostFile(Payee, "service_" + Run + ".xlsx", new byte[] { 1 });
            int import = (int)Api.Get(Payee + "GetAndInsertImportFileData?userId=" + Enc(1) + "&fileName=" + Enc(stored))
                .First(i => (string)i["FileName"] == stored)["ImportId"];
            string fromService = api + (api == Payee ? "UploadPayeeFromService" : "UploadAOEandIECPayeeFromService");
            // The service route takes the header only URL-escaped, with UserId and importId in
            // plain text, unlike the template route, which uses Enc.
            string service = Text(Api.Post(fromService + "?headerColumns=" + Uri.EscapeDataString("PayeeName,PayeeAccountNumber,PayeeAccountType,MobileOrIFSC")
                                              + "&UserId=1&FileName=payees.xlsx&importId=" + import, rows));
            Assert.Contains("Payee Name is required", service);
            // The failed rows are expected to be recorded against the given import. The status,
            // the count of one row, and the relative path of the error file are all checked.
            var record = UserDb.Row("select status, failuredetail, totalcount from importdetails where importid = :0", import);
            Assert.Equal("Processed with errors", (string)record["status"]);
            Assert.Equal(1, Convert.ToInt32(record["totalcount"]));
            Assert.Contains("Payee Name is required", File.ReadAllText(Path.Combine(Root, (string)record["failuredetail"])));
        }

        [Theory]
        [InlineData(Payee, "UploadPayee")]
        [InlineData(Aoe, "UploadAOEandIECPayee")]
        [InlineData(Payee, "UploadPayeeFromService")]
        [InlineData(Aoe, "UploadAOEandIECPayeeFromService")]
        public void UploadImportsGoodRowsAsPayeesAndRefusesOneInUse(string api, string job)
        {
            // The two service jobs and the two template jobs share this test. Only the query
            // string differs, as the lambda below shows.
            bool service = job.EndsWith("FromService");
            // Service calls pass importId 0, so no import record is tied to these uploads.
            Func<object[], string> upload = rows => Text(Api.Post(api + job + "?headerColumns=" + (service
                ? Uri.EscapeDataString("PayeeName,PayeeAccountNumber,PayeeAccountType,MobileOrIFSC") + "&UserId=1&FileName=payees.xlsx&importId=0"
                : Enc("PayeeName,PayeeAccountNumber,PayeeAccountType,MobileOrIFSC") + "&UserId=" + Enc(1)), rows));
            string[] names = { Name(), Name() }, accounts = { Account(), Account() };
            // Two good rows with the LMSB0000001 IFSC are expected to report "Records 2/2
            // imported".
            Assert.Contains("Records 2/2 imported", upload(names.Select((n, i) => (object)new
                { PayeeName = n, PayeeAccountNumber = accounts[i], PayeeAccountType = "Saving A/c", MobileOrIFSC = "LMSB0000001" }).ToArray()));
            for (int i = 0; i < 2; i++)
            {
                // the AOE uploads make payee master rows, as UDPUploadPayee does
                int id = Convert.ToInt32(UserDb.Scalar("select payeeid from payeemaster where payeename = :0", new clsEncr().Encrypt(names[i])));
                var row = Listed(Payee, id);
                Assert.Equal(new[] { names[i], accounts[i], "LMSB0000001" }, new[] { (string)row["PayeeName"], (string)row["AccountNumber"], (string)row["IFSCCode"] });
            }
            // the template uploads refuse a name that an account has (UDPISACCOUNTNAMEINUSED); the service's, an account number in use
            string taken = Name();
            // A temporary account holding an encrypted name, returning its id so it can be removed
            // afterwards.
            object account = UserDb.Scalar("insert into accountmaster (accountname, accountnumber, customerid) values (:0, :1, 1) returning accountid",
                new clsEncr().Encrypt(taken), new clsEncr().Encrypt(Account()));
            // The template jobs get the taken account name. The service jobs get an unused name
            // but accounts[0], which the first upload just imported.
            string refused = upload(new object[] { new { PayeeName = service ? Name() : taken, PayeeAccountNumber = service ? accounts[0] : Account(),
                                                         PayeeAccountType = "Saving A/c", MobileOrIFSC = "LMSB0000001" } });
            // Removes the temporary account before the asserts, so a failed assertion still leaves
            // accountmaster as it was.
            UserDb.Scalar("delete from accountmaster where accountid = :0 returning accountid", account);
            Assert.Contains("Records 0/1 imported", refused);
            Assert.Contains(service ? "Payee Number is already exists" : "Payee Name is already exists", refused);
            // a row whose IFSC the bank does not know is refused
            string unknownIfsc = upload(new object[] { new { PayeeName = Name(), PayeeAccountNumber = Account(), PayeeAccountType = "Saving A/c", MobileOrIFSC = "ZZZZ0000009" } });
            Assert.Contains("Records 0/1 imported", unknownIfsc);
            Assert.Contains("Invalid Mobile Or IFSC", unknownIfsc);
        }

        /// <summary>
        /// Sends the bytes as the "file" part of a multipart form with the admin token. ToString on
        /// the parsed JSON token gives the stored name without JSON quotes when the answer is a
        /// string.
        /// </summary>
        static string PostFile(string api, string name, byte[] content)
        {
            var form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(content), "file", name);
            string text = Api.Send(HttpMethod.Post, api + "PostFile", Api.AdminToken, form).Content.ReadAsStringAsync().Result;
            return JToken.Parse(text).ToString();
        }

        /// <summary>
        /// Eleven columns for a vendor file, also used as the expected template columns in
        /// ImportListAndTemplateColumns.
        /// </summary>
        static readonly string[] VendorHeader = { "Payee Title", "Payee Name", "Email Id", "Mobile Number", "Address", "Bank Name",
                                                  "Bank Account Number", "IFSC Code", "PAN", "TAN", "GSTIN" };

        [Fact]
        public void PayeeFileUpload_ValidRowsWaitForTheFilesApproval()
        {
            string a1 = Account(), a2 = Account(), n1 = Name();
            // Two rows: the first fully filled, the second with empty optional fields, a different
            // bank and an LMSB IFSC. Both are expected to pass.
            string stored = PostFile(Payee, "payees_" + Run + ".xlsx", PaymentFileTests.Xlsx(VendorHeader,
                new[] { "Mr", n1, "one@example.org", "9876543210", "Road 1", "ABCD Bank", a1, "ABCD0001001", "ABCDE1234F", "", "" },
                new[] { "Ms", Name(), "", "", "", "LMS Bank", a2, "LMSB0000001", "", "", "" }));
            // The answer keys are spelled "isExetuteSP" and "ImoprtId" as the service returns
            // them. The grid can list other imports, so the row is found by IMPORTID.
            var answer = Api.Get(Payee + "GetAndInsertImportFilePayeeData?userId=" + Enc(1) + "&fileName=" + Enc(stored) + "&pageNo=1&payeeType=Vendor");
            Assert.True((bool)answer["isExetuteSP"]);
            int import = (int)answer["ImoprtId"];
            var grid = answer["paymentGridData"].First(r => (int)r["IMPORTID"] == import);
            Assert.Equal("Pending Approval", (string)grid["STATUS"]);
            Assert.Equal(2, (int)grid["TOTALRECORDS"]);
            Assert.Equal("System Administrator", (string)grid["USERNAME"]);
            // An accepted file is expected to be moved into the archived folder under its stored
            // name.
            Assert.True(File.Exists(Path.Combine(Root, "App_Data/files/archived", stored)));

            // The rows are read back decrypted and in file order, while the table copy of the
            // first account stays encrypted.
            var rows = Api.Post(Payee + "GetFileAdminExpensePayeeData?userId=" + Enc(1) + "&importid=" + import + "&pageNo=1", null);
            Assert.Equal(2, (int)rows["count"]);
            Assert.Equal(n1, (string)rows["paymentgrid"][0]["PAYEENAME"]);
            Assert.Equal(a1, (string)rows["paymentgrid"][0]["BANKACCOUNTNUMBER"]);
            Assert.Equal("one@example.org", (string)rows["paymentgrid"][0]["EmailId"]);
            Assert.Equal(new clsEncr().Encrypt(a1), (string)UserDb.Scalar("select accountnumber from payeemaster where importid = :0 order by payeeid limit 1", import));

            // Approval "A" approves the whole file, after which its first payee is listed as
            // approved (2) with the Vendor type.
            var approved = Api.Post(Payee + "ApprovalFileData?userId=" + Enc(1) + "&importid=" + import + "&approval=A", null);
            Assert.Equal("File approved successfully", (string)approved[0]["Message"]);
            int id = Convert.ToInt32(UserDb.Scalar("select payeeid from payeemaster where importid = :0 order by payeeid limit 1", import));
            var listed = Listed(Payee, id);
            Assert.Equal(2, (int)listed["ReviewStatus"]);
            Assert.Equal("Vendor", (string)listed["PayeeType"]);

            // the same accounts again: every row is refused with its reason in the error file
            stored = PostFile(Payee, "again_" + Run + ".xlsx", PaymentFileTests.Xlsx(VendorHeader,
                new[] { "Mr", Name(), "", "98765", "", "ABCD Bank", a1, "ABCD0001001", "", "", "" }));
            // The second file reuses a1 and has a 5-digit mobile number. isExetuteSP false and the
            // "Failed" status mean none of its rows were taken.
            answer = Api.Get(Payee + "GetAndInsertImportFilePayeeData?userId=" + Enc(1) + "&fileName=" + Enc(stored) + "&pageNo=1&payeeType=Vendor");
            Assert.False((bool)answer["isExetuteSP"]);
            grid = answer["paymentGridData"].First(r => (int)r["IMPORTID"] == (int)answer["ImoprtId"]);
            Assert.Equal("Failed", (string)grid["STATUS"]);
            // FAILUREDETAIL is relative to Root. The file names the row number, then the duplicate
            // account message.
            string errors = File.ReadAllText(Path.Combine(Root, (string)grid["FAILUREDETAIL"]));
            Assert.Contains("1:Bank Account Number already exists", errors);
            Assert.Contains("valid Mobile Number", errors);
        }

        [Theory]
        [InlineData("Beneficiary", "Job Card Number,Ward")]
        [InlineData("SHG", "")]
        public void PayeeFileUpload_TheColumnsGiveTheLayout(string payeeType, string extra)
        {
            // an Aadhar column with a job card makes beneficiaries, without one self-help groups
            string account = Account(), name = Name();
            var header = new[] { "Payee Title", "Payee Name", "Email Id", "Mobile Number", "Address", "Bank Name", "Bank Account Number", "IFSC Code", "Aadhar Number" }
                .Concat(extra.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)).ToArray();
            // Take trims the row to the header's width. For SHG the header has 9 columns, so the
            // job card and ward values are dropped, while Beneficiary keeps all 11.
            var row = new[] { "Mrs", name, "", "9876543210", "", "ABCD Bank", account, "ABCD0001001", "432143214321", "JC77", "12" }.Take(header.Length).ToArray();
            string stored = PostFile(Payee, "layout_" + Run + ".xlsx", PaymentFileTests.Xlsx(header, row));
            var answer = Api.Get(Payee + "GetAndInsertImportFilePayeeData?userId=" + Enc(1) + "&fileName=" + Enc(stored) + "&pageNo=1&payeeType=" + payeeType);
            Assert.True((bool)answer["isExetuteSP"]);
            // Aadhar is stored as given, without encryption. The job card is read through ToString
            // because SHG rows may return it as a non-string value, and isshg is 1 only for SHG.
            var payee = UserDb.Row("select payeeid, payeetype, aadharnumber, jobcardnumber, wardid, isshg from payeemaster where importid = :0", (int)answer["ImoprtId"]);
            Assert.Equal(payeeType, (string)payee["payeetype"]);
            Assert.Equal("432143214321", (string)payee["aadharnumber"]);
            Assert.Equal(payeeType == "SHG" ? "" : "JC77", payee["jobcardnumber"].ToString());
            Assert.Equal(payeeType == "SHG" ? 1 : 0, Convert.ToInt32(payee["isshg"]));
            // The name is checked through the edit view, which returns it decrypted.
            Assert.Equal(name, (string)Edited(Payee, Convert.ToInt32(payee["payeeid"]))["PayeeName"]);
        }

        [Theory]
        [InlineData(Payee)]
        [InlineData(Aoe)]
        public void FileUpload_AnAccountTheBankDoesNotKnowRefusesTheFile(string api)
        {
            // An account number built from "55" and 10 digits of Run, which the bank is expected
            // not to know.
            string account = "55" + Run.Substring(Run.Length - 10);
            string[] header = { "Payee Title", "Payee Name", "Expense Payee Type", "Email Id", "Mobile Number", "Address", "Bank Name",
                                "Bank Account Number", "IFSC Code", "Aadhar Number", "Job Card Number" };
            string stored = PostFile(api, "unknown_" + Run + ".xlsx", PaymentFileTests.Xlsx(header,
                new[] { "Mr", Name(), "IEC", "", "", "", "Zaltavia Bank", account, "ZALTAVIA001", "123412341234", "JC1" }));
            // The two routes return differently shaped answers. The ?? operators below take
            // whichever key the route used for the import id and the grid.
            var answer = api == Payee
                ? Api.Get(api + "GetAndInsertImportFilePayeeData?userId=" + Enc(1) + "&fileName=" + Enc(stored) + "&pageNo=1&payeeType=Vendor")
                : Api.Get(api + "GetAndInsertImportFileData?userId=" + Enc(1) + "&fileName=" + Enc(stored) + "&pageNo=1");
            int import = (int)(answer["ImoprtId"] ?? answer["importid"]);
            var grid = (answer["paymentGridData"] ?? answer["DataTable"]).First(r => (int)r["IMPORTID"] == import);
            Assert.Equal("Failed", (string)grid["STATUS"]);
            Assert.Equal(1, (int)grid["FAILEDRECORDS"]);
            Assert.Equal(0, (int)grid["SUCCESSRECORDS"]);
            // The error file reports row 1 with the account number, and no payee row is tied to
            // the import, read from importid or fileid depending on the table.
            Assert.Contains("1: Invalid Account Number - " + account, File.ReadAllText(Path.Combine(Root, (string)grid["FAILUREDETAIL"])));
            Assert.Null(UserDb.Scalar("select payeeid from " + Table(api) + " where " + (api == Payee ? "importid" : "fileid") + " = :0", import));
        }

        [Fact]
        public void AoeFileUpload_ValidRowsWaitForTheFilesApproval()
        {
            string a1 = Account(), n1 = Name();
            string[] header = { "Payee Title", "Payee Name", "Expense Payee Type", "Email Id", "Mobile Number", "Address", "Bank Name",
                                "Bank Account Number", "IFSC Code", "Aadhar Number", "Job Card Number" };
            string stored = PostFile(Aoe, "aoe_" + Run + ".xlsx", PaymentFileTests.Xlsx(header,
                new[] { "Mr", n1, "IEC", "aoe@example.org", "9876543210", "Road 2", "ABCD Bank", a1, "ABCD0001001", "123412341234", "JC9" }));
            var answer = Api.Get(Aoe + "GetAndInsertImportFileData?userId=" + Enc(1) + "&fileName=" + Enc(stored) + "&pageNo=1");
            // The AOE import answers with isSuccess and a lowercase importid, unlike the payee
            // master import.
            Assert.True((bool)answer["isSuccess"]);
            Assert.True(File.Exists(Path.Combine(Root, "App_Data/files/archived", stored)));
            int import = (int)answer["importid"];
            Assert.Equal("Pending Approval", (string)answer["DataTable"].First(r => (int)r["IMPORTID"] == import)["STATUS"]);

            var rows = Api.Post(Aoe + "GetTemplateFilePayeeData?userId=" + Enc(1) + "&importid=" + import + "&pageNo=1", null);
            Assert.Equal(1, (int)rows["totalnoofrecords"]);
            var row = rows["DataTable"][0];
            Assert.Equal(n1, (string)row["PAYEENAME"]);
            Assert.Equal(a1, (string)row["BANKACCOUNTNUMBER"]);
            // A row of Expense Payee Type IEC is expected to be listed with OTHERPAYEETYPE
            // Beneficiary.
            Assert.Equal("Beneficiary", (string)row["OTHERPAYEETYPE"]);

            // Once the file is rejected, a later approval of the same file finds nothing waiting
            // and says so. The payee stays rejected (3).
            Assert.Equal("File rejected successfully", (string)Api.Post(Aoe + "ApprovalFileData?userId=" + Enc(1) + "&importid=" + import + "&approval=R", null)[0]["Message"]);
            Assert.Equal("No payee of this file waits for approval",
                         (string)Api.Post(Aoe + "ApprovalFileData?userId=" + Enc(1) + "&importid=" + import + "&approval=A", null)[0]["Message"]);
            int id = Convert.ToInt32(UserDb.Scalar("select payeeid from aeoandiecpayeemaster where fileid = :0", import));
            Assert.Equal(3, (int)Listed(Aoe, id)["ReviewStatus"]);

            // a file without the payee type column goes to the error folder
            string wrong = PostFile(Aoe, "aoewrong_" + Run + ".xlsx", PaymentFileTests.Xlsx(header.Where(h => h != "Expense Payee Type").ToArray(),
                new[] { "Mr", Name(), "", "", "", "ABCD Bank", Account(), "ABCD0001001", "123412341234", "JC9" }));
            // Leaving out the Expense Payee Type column makes the import fail, and the file goes
            // to the error folder instead of the archived one.
            Assert.False((bool)Api.Get(Aoe + "GetAndInsertImportFileData?userId=" + Enc(1) + "&fileName=" + Enc(wrong) + "&pageNo=1")["isSuccess"]);
            Assert.True(File.Exists(Path.Combine(Root, "App_Data/files/error", wrong)));
        }

        [Fact]
        public void ImportListAndTemplateColumns()
        {
            // Without pageNo, this route returns the list of imports, which must include the one
            // just posted.
            string stored = PostFile(Payee, "master_" + Run + ".xlsx", new byte[] { 1 });
            var imports = Api.Get(Payee + "GetAndInsertImportFileData?userId=" + Enc(1) + "&fileName=" + Enc(stored));
            Assert.Contains(imports, i => (string)i["FileName"] == stored);

            string template = "payeetemplate_" + Run + ".xlsx";
            // The template is written straight into the templates folder. Both APIs must read the
            // same header row back by name, and finally removes the file even if an assert fails.
            File.WriteAllBytes(Path.Combine(Root, "App_Data/templates", template), PaymentFileTests.Xlsx(VendorHeader));
            try
            {
                Assert.Equal(VendorHeader, Api.Post(Payee + "GetTemplateFileColumns?tfn=" + template, null).Select(c => (string)c).ToArray());
                Assert.Equal(VendorHeader, Api.Post(Aoe + "GetTemplateFileColumns?tfn=" + template, null).Select(c => (string)c).ToArray());
            }
            finally
            {
                File.Delete(Path.Combine(Root, "App_Data/templates", template));
            }
        }

        [Theory]
        [InlineData(Payee)]
        [InlineData(Aoe)]
        public void BulkTtumIsSentOverSftp(string api)
        {
            string reference = "REF" + Run;
            // One TTUM line with a unique reference. The answer is an empty string, and the line
            // must show up in a BulkTtum*.ttum file under run/sftp/upload.
            Assert.Equal("", (string)Api.Post(api + "BulkUploadTtum", new[] { new { foracid = "100000000001", sol_id = "001", part_tran_type = "D", tran_amt = "10.00", ref_num = reference } }));
            // All matching files are searched, including older ones, so only the run-unique
            // reference ties a file to this call.
            var sent = Directory.GetFiles(Path.Combine(Root, "run/sftp/upload"), "BulkTtum*.ttum").Select(File.ReadAllText);
            Assert.Contains(sent, text => text.Contains(reference));
        }

        [Theory]
        [InlineData(Payee, "SavePayeeReportExportDetails", "GetTransactionExportPayeeReportUser", "GetDownloadPayeeReportFile")]
        [InlineData(Aoe, "SaveAOEIECPayeeReportExportDetails", "GetTransactionExportAOEIECPayeeReportUser", "GetDownloadAOEIECPayeeReportFile")]
        public void ReportExportIsQueuedAndItsFileDownloaded(string api, string save, string list, string download)
        {
            // A user id made of "7" and 6 digits of Run, so the queue count below is not changed
            // by other tests.
            string user = "7" + Run.Substring(Run.Length - 6);
            int before = Api.Get(api + list + "?UserId=" + Enc(user)).Count();
            // Queuing a report answers with a fixed wait message. Exactly one new request must
            // then be listed for the user.
            Assert.Equal("Please come after sometime.", (string)Api.Get(api + save + "?PayeeName=&PayeeeType=Vendor&CreatedBy=&CreatedDate=&RequestType=&JobCardNumber=&Status=&RequestedDate=&RequestedBy="
                                                                        + Enc(user) + "&TotalCount=5"));
            var queued = Api.Get(api + list + "?UserId=" + Enc(user));
            Assert.Equal(before + 1, queued.Count());
            Assert.False(string.IsNullOrEmpty((string)queued[0]["REQUESTDATE"]));

            string file = "payeereport_" + Run + ".csv";
            string folder = Path.Combine(Root, "App_Data/reports");
            Directory.CreateDirectory(folder);
            // A report file is written by hand in App_Data/reports so the download can be checked
            // byte for byte. finally removes it.
            File.WriteAllText(Path.Combine(folder, file), "Payee,Account");
            try
            {
                var response = Api.Send(HttpMethod.Get, api + download + "?UserId=" + Enc(user) + "&FileName=" + file, Api.AdminToken);
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Equal("Payee,Account", response.Content.ReadAsStringAsync().Result);
                // A file name that does not exist in the folder gives 404 rather than an empty
                // body.
                Assert.Equal(HttpStatusCode.NotFound, Api.Send(HttpMethod.Get, api + download + "?UserId=" + Enc(user) + "&FileName=none" + file, Api.AdminToken).StatusCode);
            }
            finally
            {
                File.Delete(Path.Combine(folder, file));
            }
        }
    }
}
