/*
 * Integration tests that drive the work order endpoints over HTTP through the Api helper and check
 * the results both in the API's answers and, through UserDb, in the database tables. Each test
 * creates its own approved ULB, and where needed its own wards, scheme head or user, with names
 * that end in Run, so lookups by name or number find only the rows of the current run. Save and
 * List wrap the save and paged list calls that most tests share. ApprovedWard and the scheme head
 * lambda each save a record and then save it again with review status 2 to approve it.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>Work orders and their sub work orders, lookups, export and letter files.</summary>
    public class WorkOrderTests
    {
        /// <summary>
        /// Tick count taken once when the class is first used and shared by every test in it, so
        /// all names made in one run carry the same suffix and differ from those of earlier runs.
        /// </summary>
        static readonly string Run = DateTime.Now.Ticks.ToString();
        /// <summary>
        /// Passes the value through Api.Field and then escapes it for a query string; the ids and
        /// user ids in these endpoints' query strings are sent in this form.
        /// </summary>
        static string Enc(string plain) { return Uri.EscapeDataString(Api.Field(plain)); }

        /// <summary>
        /// Posts a complete work order form and returns the response JSON. Id "0" creates a new
        /// order, while an id taken from the edit form updates that order. A parentId and subNumber
        /// make it a sub work order of that parent. The fixed dates are what the first test reads
        /// back as EndDate.
        /// </summary>
        static JToken Save(string id, string number, string amount, int ulbId, int? parentId = null, string subNumber = null, int review = 1, string wardId = "",
                           string schemeId = "", string subSchemeId = "")
        {
            return Api.Post("/api/WorkOrderApi/SaveWorkOrderDetails", new
            {
                WorkOrderId = id, WorkOrderNumber = number, SubWorkOrderNumber = subNumber, Amount = amount, SchemeId = schemeId, SubSchemeId = subSchemeId, ULB = ulbId.ToString(),
                ReviewStatus = review, WorkOrderStatus = "1", WorkOrderCreateBy = "Engineer", WorkOrderApplicableBy = "Contractor",
                IsSHGApplicable = 0, WardId = wardId, WorkType = "Road", WOMenDays = "20", StartDate = "2026-01-01", EndDate = "2026-06-30",
                LoggedInUser = 1, CreatedBy = "1", UpdatedBy = "1", Remark = "", ParentId = parentId, Reason = ""
            });
        }

        /// <summary>
        /// Lists page 1 of up to 10 rows as user 1, filtered only by work order number. The number
        /// is escaped as plain text, not through Api.Field.
        /// </summary>
        static JToken List(string number)
        {
            return Api.Get("/api/WorkOrderApi/GetWorkOrderData?id=" + Enc("1") + "&WorkOrderId=0&PageNo=1&PageSize=10&WorkOrderNumber=" +
                           Uri.EscapeDataString(number) + "&SchemeName=&ULB=&Status=&CreatedDate=&CreatedBy=&RequestType=&sortOrder=&flag=");
        }

        /// <summary>
        /// Walks one work order through save, list, edit, update and delete, then checks the audit
        /// rows left behind.
        /// </summary>
        [Fact]
        public void SaveWorkOrderDetails_SavesListsEditsAndDeletesAWorkOrder()
        {
            string ulbName = "Ulb WOa " + Run;
            int ulbId = UlbTests.ApprovedUlb(ulbName);
            string ward = "WW" + Run;
            string wardId = ApprovedWard(ulbId, ward);
            // The new ward must already show up in user 1's ward list before any work order uses
            // it.
            Assert.Contains(Api.Get("/api/WorkOrderApi/GetWardList?UserId=" + Enc("1")), w => (string)w["WardName"] == ward);

            // the scheme head and its component (db/45_schemes.sql) the work order is paid from
            string head = "WO Head " + Run;
            // Head number 0 inserts the head, and the number of an existing head resubmits it;
            // review and status are passed as a pair, 1 and "2" for the maker, 2 and "1" for the
            // checker.
            Func<int, int, string, JToken> saveHead = (headNo, review, status) => Api.Post("/api/SchemeHeadApi/InsertUpdateSchemeHead", new
            {
                SchemeHeadId = headNo, SchemeName = head, SchemeCode = "WOH" + Run, SchemeLimit = 500000, OfficeOrderNo = 7, Remarks = "", Status = status,
                Reviewstatus = review, Isdelete = 0, CreatedBy = Api.Field("1"), HeadLimitConfigarr = new[] { new { SchemeSubHead = "Civil Works", Status = "N" } }
            });
            saveHead(0, 1, "2");
            // The insert's response is not read, so the new head's id is taken from the table by
            // its unique name.
            saveHead(Convert.ToInt32(UserDb.Scalar("select schemeheadid from schemeheadmaster where schemename = :p0", head)), 2, "1");  // the checker approves it
            // Single fails if the approved head is missing from the list or appears more than
            // once.
            string headId = (string)Api.Get("/api/WorkOrderApi/GetSchemeNameList?custId=1").Single(h => (string)h["Schemename"] == head)["SchemeHeadId"];
            var component = Api.Get("/api/WorkOrderApi/GetSubSchemeList?SchemeId=" + headId).Single();
            Assert.Equal("Civil Works", (string)component["SubSchemename"]);

            string number = "WO-" + Run;
            var saved = Save("0", number, "50000", ulbId, wardId: wardId, schemeId: headId, subSchemeId: (string)component["SubSchemeId"]);
            Assert.Equal("Work order saved successfully", (string)saved["msg"]);
            Assert.False((bool)saved["isError"]);
            int id = (int)saved["CurrentWorkOrderId"];

            var row = List(number).Single();
            Assert.Equal(ulbName, (string)row["ULB"]);
            // ApprovedWard names the ward "North " plus its number, so the list shows that name
            // here.
            Assert.Equal("North " + ward, (string)row["WardName"]);
            Assert.Equal(head, (string)row["SchemeName"]);
            Assert.Equal("Civil Works", (string)row["SubSchemeName"]);
            // Amounts come back as text with two decimals, so the saved "50000" reads as
            // "50000.00".
            Assert.Equal("50000.00", (string)row["Amount"]);
            Assert.Equal("Pending for Add", (string)row["RequestType"]);
            Assert.Equal(1, (int)row["CanCreateSubWO"]);

            // The edit form's WorkOrderId, not the plain id, is what Save is given to update this
            // order.
            var edit = Api.Get("/api/WorkOrderApi/GetEditedWorkOrderId?WorkOrderId=" + Enc(id.ToString()) + "&CreatedSubWO=false");
            Assert.Equal(ulbId, (int)edit["UlbId"]);
            Assert.Equal("2026-06-30", (string)edit["EndDate"]);
            // Resaving with review status 4 updates the existing row, as the message and the
            // amount read back below show.
            var updated = Save((string)edit["WorkOrderId"], number, "60000", ulbId, review: 4, wardId: wardId, schemeId: headId,
                               subSchemeId: (string)component["SubSchemeId"]);
            Assert.Equal("Work order updated successfully", (string)updated["msg"]);
            Assert.Equal("60000.00", (string)Api.Get("/api/WorkOrderApi/GetWorkOrderById?WorkOrderId=" + id)["Amount"]);
            // One entry for the creation and one for the update.
            Assert.Equal(2, Api.Get("/api/WorkOrderApi/GetCreatedNUpatedDateOfWorkOrderMaster?WorkOrderId=" + Enc(id.ToString())).Count());

            // Deletion goes through a GET with review status 8 and answers a plain message string.
            string del = "/api/WorkOrderApi/DeleteWorkOrderDataById?WorkorderId=" + Enc(id.ToString()) + "&LoggedinUserId=" + Enc("1") + "&ReviewStatus=" + Enc("8");
            Assert.Equal("Work order deleted successfully", (string)Api.Get(del));
            Assert.Empty(List(number));
            // each step is kept for the audit report: 3 add, 1 edit, 2 delete
            Assert.Equal("50000.00 60000.00", (string)UserDb.Scalar("select oldvalue || ' ' || newvalue from workorderaudithistory where workorderid = :p0 and action = 1 and fieldname = 'Amount'", id));
            // Exactly one audit row with action 2 is expected for this order.
            Assert.Equal(1, Convert.ToInt32(UserDb.Scalar("select count(*) from workorderaudithistory where workorderid = :p0 and action = 2", id)));
        }

        [Fact]
        public void SubWorkOrders_StayWithinTheParentAmountAndKeepTheParentFromDeletion()
        {
            int ulbId = UlbTests.ApprovedUlb("Ulb WOb " + Run);
            string number = "WOP-" + Run;
            // Parent order of 10000, the limit against which its sub work orders are checked.
            int parent = (int)Save("0", number, "10000", ulbId)["CurrentWorkOrderId"];
            // a work order kept without dates loads for editing with empty dates
            UserDb.Scalar("update workordermaster set startdate = null, enddate = null where workorderid = :p0 returning 1", parent);
            Assert.Equal("", (string)Api.Get("/api/WorkOrderApi/GetEditedWorkOrderId?WorkOrderId=" + Enc(parent.ToString()) + "&CreatedSubWO=false")["StartDate"]);
            // With CreatedSubWO=true the edit form is prefilled for a new child, its ParentId
            // pointing at the parent.
            var form = Api.Get("/api/WorkOrderApi/GetEditedWorkOrderId?WorkOrderId=" + Enc(parent.ToString()) + "&CreatedSubWO=true");
            Assert.Equal(parent, (int)form["ParentId"]);

            var sub = Save((string)form["WorkOrderId"], number, "6000", ulbId, parent, number + "-1");
            Assert.Equal("Sub work order saved successfully", (string)sub["msg"]);
            Assert.Equal(number + "-1", (string)sub["WorkOrderNumber"]);
            // 6000 already saved plus 4001 gives 10001, one above the parent's 10000, so this
            // second child is refused.
            var excess = Save((string)form["WorkOrderId"], number, "4001", ulbId, parent, number + "-2");
            Assert.True((bool)excess["isError"]);
            Assert.Equal("Sub work order amounts exceed the work order amount", (string)excess["msg"]);
            var subs = Api.Get("/api/WorkOrderApi/GetSubWorKOrderDetails?WorkOrderId=" + parent);
            Assert.Equal(number + "-1", (string)subs.Single()["WorkOrderNumber"]);
            // The total counts only the saved child, 6000.00, not the refused one. First picks the
            // parent's row because the number filter can also match the child's number, which
            // starts with the parent's.
            Assert.Equal("6000.00", (string)List(number).First(r => (int)r["WorkOrderId"] == parent)["SubWorkOrderTotalAmount"]);

            Assert.Equal("Work order has sub work orders and cannot be deleted",
                         (string)Api.Get("/api/WorkOrderApi/DeleteWorkOrderDataById?WorkorderId=" + Enc(parent.ToString()) + "&LoggedinUserId=" + Enc("1") + "&ReviewStatus=" + Enc("8")));
        }

        /// <summary>
        /// The second number differs only in letter case and must still count as a duplicate.
        /// </summary>
        [Fact]
        public void SaveWorkOrderDetails_RefusesADuplicateNumber()
        {
            int ulbId = UlbTests.ApprovedUlb("Ulb WOc " + Run);
            string number = "WOD-" + Run;
            Save("0", number, "100", ulbId);
            var dup = Save("0", number.ToLower(), "200", ulbId);
            Assert.True((bool)dup["isError"]);
            Assert.Equal("Work order number already exists", (string)dup["msg"]);
            // Single confirms that the refused save added no second row.
            Assert.Single(List(number));
        }

        /// <summary>
        /// Saves a ward for the ULB as pending with review status 1, then resubmits it under its
        /// new id with review status 2 to approve it. Returns the id in plain form.
        /// </summary>
        static string ApprovedWard(int ulbId, string number)
        {
            var ws = new { WardId = "0", WardNumber = number, WardName = "North " + number, ULB = ulbId.ToString(), ReviewStatus = 1, WardMasterStatus = "2",
                           LoggedInUser = 1, CreatedBy = "1", UpdatedBy = "1" };
            string wardId = ((int)Api.Post("/api/WardMasterApi/SaveWardDetails", ws)["CurrentId"]).ToString();
            Api.Post("/api/WardMasterApi/SaveWardDetails", new { WardId = Api.Field(wardId), ws.WardNumber, ws.WardName, ws.ULB, ReviewStatus = 2,
                                                                 WardMasterStatus = "1", ws.LoggedInUser, ws.CreatedBy, ws.UpdatedBy });
            return wardId;
        }

        /// <summary>A user of the ULB, made through the users' own save job; answers its id.</summary>
        static string UlbUser(int ulbId)
        {
            // The last digits of the current tick count, so each call gives a different user name,
            // email and mobile number.
            string tag = DateTime.Now.Ticks.ToString().Substring(9);
            var form = new JObject
            {
                ["UserId"] = "0", ["RoleId"] = new JArray(new JObject { ["RoleId"] = "1" }), ["UserName"] = "Wo" + tag, ["FirstName"] = "Wo" + tag,
                ["MiddleName"] = "", ["LastName"] = "Ulb", ["Password"] = "Welcome@123", ["Gender"] = "F", ["BirthDate"] = "1990-05-01",
                ["EmailId"] = "wo" + tag + "@users.test", ["EmailId2"] = "", ["AdUserId"] = "", ["MobileNumber"] = "6" + tag, ["AltMobileNumber"] = "",
                ["TransactionLimit"] = "5000", ["CountryId"] = 1, ["StateId"] = 1, ["CityId"] = 1, ["Pincode"] = "400001", ["IsActive"] = "1",
                ["limit"] = "", ["UserType"] = "2", ["BankCorpUser"] = "0", ["BranchUser"] = "0", ["CreatedBy"] = Api.Field("1"),
                ["UpdatedBy"] = Api.Field("1"), ["loggedInUser"] = Api.Field("1"), ["reviewStatus"] = 1, ["NetBankingLoginId"] = "",
                ["ULBID"] = ulbId.ToString(), ["ULBChildID"] = "", ["EMPDESIGNATION"] = "Clerk", ["EMPGRADE"] = "A", ["AssociatedAcNoCustomer"] = new JArray()
            };
            // The response carries the new user's id in encrypted form; it is decrypted here so
            // that later calls can pass it through Enc like any plain id.
            return new LMSBankApi.DAL.clsEncr().DecryptStringAES((string)Api.Post("/api/UserMasterApi/SaveUserMasterDetails", form)["UserId"]);
        }

        /// <summary>
        /// A ULB user must get his own ULB's name, wards and work orders, while user 1 belongs to
        /// no ULB.
        /// </summary>
        [Fact]
        public void WorkOrderLookups_AnswerForTheUsersUlbAndTheExportListsBranches()
        {
            string ulbName = "Ulb WOd " + Run;
            int ulbId = UlbTests.ApprovedUlb(ulbName), otherUlb = UlbTests.ApprovedUlb("Ulb WOe " + Run);
            string ward = "WL" + Run;
            ApprovedWard(ulbId, ward);
            // The ward of the other ULB lets the Single below prove that the user's ward list
            // leaves it out.
            ApprovedWard(otherUlb, ward + "X");
            string user = UlbUser(ulbId);
            Assert.Equal(ulbName, (string)Api.Get("/api/WorkOrderApi/GetULBName?UserId=" + Enc(user)));
            Assert.Equal(ward, (string)Api.Get("/api/WorkOrderApi/GetWardList?UserId=" + Enc(user)).Single()["WardName"]);
            Assert.Equal(ulbName, (string)Api.Get("/api/WorkOrderApi/GetUserULB?userId=" + Enc(user))["ULBName"]);
            // a ULB's user sees the work orders of his ULB only
            Save("0", "WOU-" + Run, "100", ulbId);
            Save("0", "WOV-" + Run, "100", otherUlb);
            // Filtering by Run alone matches both WOU- and WOV- orders, so only the ULB scoping
            // can bring the result down to one row.
            var seen = Api.Get("/api/WorkOrderApi/GetWorkOrderData?id=" + Enc(user) + "&WorkOrderId=0&PageNo=1&PageSize=10&WorkOrderNumber=" + Run +
                               "&SchemeName=&ULB=&Status=&CreatedDate=&CreatedBy=&RequestType=&sortOrder=&flag=");
            Assert.Equal("WOU-" + Run, (string)seen.Single()["WorkOrderNumber"]);

            Assert.Equal("", (string)Api.Get("/api/WorkOrderApi/GetULBName?UserId=" + Enc("1")));  // the administrator acts for no ULB
            // Only the shape of the answer is checked, an array, whatever its length.
            Assert.IsType<JArray>(Api.Get("/api/WorkOrderApi/GetSHGList?userId=" + Enc("1")));
            // The export is filtered by branch name "Mumbai" and must list exactly one branch,
            // "Mumbai Main".
            var export = Api.Get("/api/WorkOrderApi/GetWorkOrderMasterExport?BranchId=&BankName=&BranchName=Mumbai&BranchCode=&BICCode=&Correspondent=" +
                                 "&CreatedDate=&CreatedName=&RequestType=&BranchNewStatus=&sortOrder=&UserId=" + Enc("1"));
            Assert.Equal("Mumbai Main", (string)export.Single()["BranchName"]);
        }

        [Fact]
        public void WorkOrderLetters_AreUploadedAndDownloaded()
        {
            // The folder of the setting WorkOrderOfficeLetter, in the tree the host runs in.
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
            // The upload folder must exist before the upload endpoint writes the file there.
            Directory.CreateDirectory(Path.Combine(root, "App_Data", "files", "officeorder"));
            var form = new MultipartFormDataContent();
            // The file part is named "file" and carries the file name letter.pdf.
            form.Add(new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes("letter " + Run)), "file", "letter.pdf");
            // Send returns the raw HTTP response, so the status code and body can be read
            // directly.
            var posted = Api.Send(HttpMethod.Post, "/api/WorkOrderApi/PostWorkOrderFile", Api.AdminToken, form);
            Assert.Equal(HttpStatusCode.OK, posted.StatusCode);
            // The body is a JSON string holding the stored file name, which starts with "letter_",
            // the uploaded name's stem followed by an underscore.
            string name = JToken.Parse(posted.Content.ReadAsStringAsync().Result).ToString();
            Assert.StartsWith("letter_", name);

            var got = Api.Send(HttpMethod.Get, "/api/WorkOrderApi/DownloadWorkOrderFile?filename=" + Uri.EscapeDataString(name), Api.AdminToken);
            Assert.Equal("letter " + Run, got.Content.ReadAsStringAsync().Result);
            // The escaped name decodes to "../secret.pdf", a path that reaches above the folder;
            // the endpoint answers "not found" instead of a file.
            Assert.Equal("not found", (string)Api.Get("/api/WorkOrderApi/DownloadWorkOrderFile?filename=..%2Fsecret.pdf"));
        }
    }
}
