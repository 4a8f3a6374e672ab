/*
 * Drives the ULB, ward, talathi and fund endpoints end to end through Api, and uses direct UserDb
 * inserts where a test needs rows that no endpoint here creates. Every name, number and email
 * carries Run, a tick count taken once for the class, so repeated runs against the same database
 * don't trip the duplicate checks, and the name filters find only this run's rows. ApprovedUlb is
 * the shared setup: it saves a ULB with a zone and a division, reads back the id and children,
 * then saves again with the approving codes, and other tests build wards, limits and funds on it.
 * Records follow a maker-checker flow in which one save leaves a change pending and a later save
 * approves, rejects or applies it, so the calls inside each test must keep their order.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>ULBs, their children and limits, ULB funds, wards and talathis.</summary>
    public class UlbTests
    {
        /// <summary>
        /// Tests in one run share this value, so each test also uses its own name prefix to avoid
        /// clashing with the others.
        /// </summary>
        static readonly string Run = DateTime.Now.Ticks.ToString();
        /// <summary>
        /// The admin user id 1, passed through Api.Field and URL-escaped, which is the form the
        /// user-id query parameters take throughout these tests.
        /// </summary>
        static string Admin1 { get { return Uri.EscapeDataString(Api.Field("1")); } }

        /// <summary>
        /// Builds a ULB master with fixed geography and allocation flags; id "0" asks for a new ULB
        /// and an existing id for an update, while the status and review codes pick the step of the
        /// maker-checker flow, as the tests show (for example "2","1" sends a new ULB to the
        /// checker).
        /// </summary>
        static object Master(string id, string name, string status, string review)
        {
            return new { Id = id, ULBID = "U" + Run, ULBName = name, Population = "12000", Area = "35", Longitude = "72.8", Latitude = "19.0",
                         Status = status, ReviewStatus = review, CreatedBy = "1", UpdatedBy = "1", StateId = "1", DistrictId = "2",
                         Tax_allocation = true, Audit_allocation = false };
        }

        /// <summary>
        /// Posts a master with its children and returns the service's message string, which the
        /// tests compare word for word.
        /// </summary>
        static string Save(object master, params object[] children)
        {
            return (string)Api.Post("/api/ULBMasterApi/SaveULBDetails", new { Master = master, Children = children });
        }

        /// <summary>
        /// Reads the first page of up to ten ULB rows for the admin, filtered only by name, so
        /// callers that use Single rely on the Run suffix to keep the match unique.
        /// </summary>
        static JToken Grid(string name)
        {
            return Api.Get("/api/ULBMasterApi/GetULBData?id=" + Admin1 + "&ULBID=0&PageNo=1&PageSize=10&ULBName=" + Uri.EscapeDataString(name) +
                           "&Population=&Area=&Longitude=&Latitude=&ReviewStatus=&Status=&CreatedDate=&CreatedBy=&RequestType=&sortOrder=");
        }

        /// <summary>Makes an approved ULB with a zone and a division; answers its id.</summary>
        public static int ApprovedUlb(string name)
        {
            // The first save creates a pending ULB with a zone (type 2) and a division (type 1),
            // both sent with empty ids so they are added.
            Save(Master("0", name, "2", "1"), new { Id = "", Name = "Zone " + name, Type = "2", CreatedBy = "1" },
                 new { Id = "", Name = "Division " + name, Type = "1", CreatedBy = "1" });
            // The save answer holds no id, so it is read back from the grid by name.
            string id = (string)Grid(name).Single()["Id"];
            var children = Api.Get("/api/ULBMasterApi/GetULBChildData?ulbId=" + Uri.EscapeDataString(Api.Field(id)));
            // The second save approves the same id, and each child is resent with the id read
            // back, in the same shape the edit test uses for existing children.
            Save(Master(id, name, "1", "2"), children.Select(c => (object)new { Id = (string)c["Id"], Name = (string)c["Name"], Type = (string)c["Type"], UpdateBy = "1" }).ToArray());
            // The grid gives the id as a string; callers need it as an int for query strings and
            // inserts.
            return int.Parse(id);
        }

        [Fact]
        public void SaveULBDetails_SendsANewUlbToTheCheckerAndListsItWithItsChildren()
        {
            string name = "Ulb Save " + Run;
            Assert.Equal("ULB details have been sent to checker for review",
                         Save(Master("0", name, "2", "1"), new { Id = "", Name = "Zone 1", Type = "2", CreatedBy = "1" }));
            // The row shows the pending add and the creator's display name for user 1.
            var row = Grid(name).Single();
            Assert.Equal("Pending for Add", (string)row["RequestType"]);
            Assert.Equal("System", (string)row["CreatedBy"]);
            // This is the number of rows matching the filter (one here), the same figure Wards
            // later reports as WardListCount for its two rows.
            Assert.Equal("1", (string)row["ListCount"]);
            // Children are looked up by the ULB id passed through Api.Field.
            var child = Api.Get("/api/ULBMasterApi/GetULBChildData?ulbId=" + Uri.EscapeDataString(Api.Field((string)row["Id"]))).Single();
            Assert.Equal("Zone 1", (string)child["Name"]);
            Assert.Equal("0", (string)child["Active"]); // waits for the checker like its ULB
        }

        [Fact]
        public void SaveULBDetails_RefusesADuplicateName()
        {
            string name = "Ulb Dup " + Run;
            Save(Master("0", name, "2", "1"));
            // The second name differs only in letter case, so the duplicate check ignores case;
            // the grid still showing one row proves nothing was added.
            Assert.Equal("ULB name already exists", Save(Master("0", name.ToUpper(), "2", "1")));
            Assert.Single(Grid(name));
        }

        [Fact]
        public void UlbLists_ShowTheApprovedUlbAndItsChildren()
        {
            string name = "Ulb Lists " + Run;
            int id = ApprovedUlb(name);
            // Single picks this run's ULB by id from everything the admin sees in the list.
            var limit = Api.Get("/api/ULBMasterApi/GetULBList?userid=" + Admin1).Single(u => (string)u["Id"] == id.ToString());
            Assert.Equal("1", (string)limit["hasChild"]);
            var dash = Api.Get("/api/ULBMasterApi/GetULBListDashboard?userid=" + Admin1).Single(u => (string)u["Id"] == id.ToString());
            // The dashboard nests both the zone and the division under UlbChild.
            Assert.Equal(2, dash["UlbChild"].Count());
            // The reports list gives Id as a number, so this comparison is by int while the other
            // lists compare strings.
            Assert.Contains(Api.Get("/api/ULBMasterApi/GetUlbListByUserForReports?userId=" + Admin1), u => (int)u["Id"] == id);
            var pay = Api.Get("/api/ULBMasterApi/Get_User_ULB_Details_For_Payment?ulbId=" + id + "&userid=" + Admin1).Select(c => (string)c["Name"]);
            // Assert.Equal on sequences checks order too, so payment children must come back with
            // the division before the zone.
            Assert.Equal(new[] { "Division " + name, "Zone " + name }, pay);
            var report = Api.Get("/api/ULBMasterApi/GetUlbChildDetailsbyUlbAndUserId?ulbId=" + id + "&userid=" + Admin1);
            Assert.Equal(2, report.Count());
        }

        /// <summary>
        /// Shorthand for a value passed through Api.Field and then URL-escaped, the form the id
        /// query parameters take in these tests.
        /// </summary>
        static string Enc(string plain) { return Uri.EscapeDataString(Api.Field(plain)); }

        /// <summary>
        /// Saves a ward and returns the whole JSON answer, whose msg and CurrentId the tests read;
        /// WardId "0" adds a ward, otherwise it is the Api.Field form of the stored id.
        /// </summary>
        static JToken SaveWard(string wardId, string number, string name, int ulb, int review, string status)
        {
            return Api.Post("/api/WardMasterApi/SaveWardDetails", new { WardId = wardId, WardNumber = number, WardName = name, ULB = ulb.ToString(),
                                                                      ReviewStatus = review, WardMasterStatus = status, LoggedInUser = 1, CreatedBy = "1", UpdatedBy = "1" });
        }

        /// <summary>
        /// The number filter returns both this run's number and its "B" twin, as the two-row
        /// assertions show; sort goes in as sortOrder.
        /// </summary>
        static JToken Wards(string number, string sort = "")
        {
            return Api.Get("/api/WardMasterApi/GetWardMasterData?id=" + Admin1 + "&WardId=0&PageNo=1&PageSize=10&WardNumber=" + Uri.EscapeDataString(number) +
                           "&WardName=&ULB=&Status=&CreatedDate=&CreatedBy=&RequestType=&sortOrder=" + Uri.EscapeDataString(sort) + "&flag=");
        }

        [Fact]
        public void Wards_SaveListExportEditAndDelete()
        {
            int ulb = ApprovedUlb("Ulb Wards " + Run);
            // The ward form's ULB list must offer the new ULB, keyed as AccountId.
            Assert.Contains(Api.Get("/api/WardMasterApi/GetULBsList?UserId=" + Admin1), u => (string)u["AccountId"] == ulb.ToString());
            string number = "W" + Run;
            // Review 1 with status 2 sends a new ward to the checker, and the answer carries the
            // new key as CurrentId.
            var saved = SaveWard("0", number, "North", ulb, 1, "2");
            Assert.Equal("Ward details have been sent to checker for review", (string)saved["msg"]);
            string id = ((int)saved["CurrentId"]).ToString();
            // A second ward whose number extends the first gives the list, sort and count checks
            // two rows to work on.
            SaveWard("0", number + "B", "South", ulb, 1, "2");

            // Sorting by name descending puts South first, and the count field on a row gives the
            // total of two.
            var rows = Wards(number, "WardName desc");
            Assert.Equal(new[] { "South", "North" }, rows.Select(r => (string)r["WardName"]));
            Assert.Equal(2, (int)rows[0]["WardListCount"]);
            Assert.Equal("North", (string)Wards(number, "asc")[0]["WardName"]); // oldest first
            Assert.Equal("System", (string)rows[1]["CreatedName"]);
            // The export here filters by the exact number and name and reports the ULB as its
            // plain id.
            var export = Api.Get("/api/WardMasterApi/GetWardMasterExport?id=" + Admin1 + "&WardId=0&WardNumber=" + number + "&WardName=North&ULB=&Status=&CreatedDate=&CreatedBy=&RequestType=");
            Assert.Equal(ulb.ToString(), (string)export.Single()["ULB"]);

            // the checker approves; an edit waits beside the ward until it is approved
            SaveWard(Api.Field(id), number, "North", ulb, 2, "1");
            // Review 4 with status 2 files the rename as a pending edit; the list keeps North
            // while GetEditedWardIdId returns the new name.
            SaveWard(Api.Field(id), number, "North Renamed", ulb, 4, "2");
            Assert.Equal("North", (string)Wards(number, "WardName asc")[0]["WardName"]);
            var edited = Api.Get("/api/WardMasterApi/GetEditedWardIdId?WardId=" + Enc(id));
            Assert.Equal("North Renamed", (string)edited["WardName"]);
            Assert.Equal(Api.Field(id), (string)edited["WardId"]); // handed back encrypted
            // Review 5 with status 1 applies the edit, after which the list shows the new name
            // marked Edit Approved.
            SaveWard(Api.Field(id), number, "North Renamed", ulb, 5, "1");
            Assert.Contains(Wards(number), r => (string)r["WardName"] == "North Renamed" && (string)r["RequestType"] == "Edit Approved");
            // The answer holds two rows, creator first and updater second; only the second must
            // carry an update date.
            var who = Api.Get("/api/WardMasterApi/GetCreatedNUpatedDateOfWardMaster?WardId=" + Enc(id));
            Assert.Equal("System Administrator", (string)who[0]["UserName"]);
            Assert.NotNull((string)who[1]["UpdatedDate"]);

            // Deletion is a GET whose ward id and review code both go through Enc; afterwards only
            // the "B" ward matches the number filter.
            Assert.Equal("Ward deleted successfully", (string)Api.Get("/api/WardMasterApi/DeleteWardDataById?LoggedinUserId=" + Admin1 + "&WardId=" + Enc(id) + "&ReviewStatus=" + Enc("8")));
            Assert.Single(Wards(number));
        }

        [Fact]
        public void Wards_RefuseADuplicateNumberInTheSameUlbOnly()
        {
            int ulb = ApprovedUlb("Ulb Ward Dup " + Run);
            int other = ApprovedUlb("Ulb Ward Dup Other " + Run);
            string number = "D" + Run;
            SaveWard("0", number, "East", ulb, 1, "2");
            // The lowercased number still counts as a duplicate in the same ULB, and a refused
            // save answers CurrentId 0.
            var dup = SaveWard("0", number.ToLower(), "East again", ulb, 1, "2");
            Assert.Equal("Ward number already exists for this ULB", (string)dup["msg"]);
            Assert.Equal(0, (int)dup["CurrentId"]);
            // The same number under another approved ULB is accepted, so uniqueness is per ULB.
            Assert.NotEqual(0, (int)SaveWard("0", number, "East", other, 1, "2")["CurrentId"]);
            Assert.Equal("ULB not found", (string)SaveWard("0", number + "X", "Nowhere", -1, 1, "2")["msg"]);
        }

        /// <summary>
        /// Saves a talathi; the email comes from the name with spaces removed, the mobile ends with
        /// the last five digits of Run, the password is null unless given, and the creating user
        /// goes through Api.Field, unlike the plain "1" the ward and ULB saves send.
        /// </summary>
        static JToken SaveTalathi(string id, string name, string status, int review, string password = null)
        {
            return Api.Post("/api/TalathiMasterApi/InsertUpdateTalathiMaster", new { Talathiid = id, Name = name, MobileNumber = "98765" + Run.Substring(Run.Length - 5),
                Email = name.Replace(" ", "") + "@talathi.local", Password = password, City = "Pune", UrlCode = "T" + Run, TalathiStatus = "Active",
                Status = status, Reviewstatus = review, Isdelete = "0", CreatedBy = Api.Field("1") });
        }

        [Fact]
        public void Talathis_SaveListViewEditAndDelete()
        {
            string name = "Talathi " + Run;
            Assert.Equal("Talathi information has been sent to checker for review", (string)SaveTalathi("0", name, "2", 1)["msg"]);
            // The new talathi's id is found by name in the admin's list.
            string id = (string)Api.Get("/api/TalathiMasterApi/GetTalathiData?UserId=" + Admin1).First(t => (string)t["Name"] == name)["Talathiid"];
            // Status 1 with review 2 approves the add, and the answer is the same message the edit
            // approval gives later.
            Assert.Equal("Talathi verified Successfully", (string)SaveTalathi(id, name, "1", 2)["msg"]);

            // The page filters by name and Status=1, so only the approved talathi appears, with
            // the creator's login name and a total count of one.
            var page = Api.Get("/api/TalathiMasterApi/GetTalathiDataBySorting?Userid=" + Admin1 + "&Talathiid=0&PageNo=1&PageSize=5&Name=" + Uri.EscapeDataString(name) +
                               "&Email=&MobileNumber=&City=&TalathiStatus=&Status=1&UrlCode=&CreatedDate=&CreatedBy=&RequestType=&sortOrder=Name%20asc").Single();
            Assert.Equal("Add Approved", (string)page["RequestType"]);
            Assert.Equal("admin", (string)page["Username"]);
            Assert.Equal(1, (int)page["TalathiListCount"]);

            // Review 4 with status 2 stores the rename as a pending edit: the by-id lookup keeps
            // the old name while GetEditedTalathiData shows the new one until review 5 applies it.
            SaveTalathi(id, name + " Edited", "2", 4);
            Assert.Equal(name, (string)Api.Get("/api/TalathiMasterApi/GetTalathiDataById?TalathiId=" + Enc(id)).Single()["Name"]);
            Assert.Equal(name + " Edited", (string)Api.Get("/api/TalathiMasterApi/GetEditedTalathiData?TalathiId=" + Enc(id)).Single()["Name"]);
            Assert.Equal("Talathi verified Successfully", (string)SaveTalathi(id, name + " Edited", "1", 5)["msg"]);
            Assert.Equal(name + " Edited", (string)Api.Get("/api/TalathiMasterApi/GetTalathiDataById?TalathiId=" + Enc(id)).Single()["Name"]);

            // A second delete of the same id answers with a not-found message instead of failing.
            Assert.Equal("Talathi deleted successfully", (string)Api.Get("/api/TalathiMasterApi/DeleteTalathi?talathiid=" + Enc(id) + "&userid=" + Admin1));
            Assert.Empty(Api.Get("/api/TalathiMasterApi/GetTalathiDataById?TalathiId=" + Enc(id)));
            Assert.Equal("Talathi not found", (string)Api.Get("/api/TalathiMasterApi/DeleteTalathi?talathiid=" + Enc(id) + "&userid=" + Admin1));
        }

        [Fact]
        public void GetUserForTalathi_FindsTheUserOfAnActiveTalathiByEmailAndPassword()
        {
            string name = "Talathi User " + Run;
            string email = name.Replace(" ", "") + "@talathi.local";
            // The stored password is the value returned by clsEncr.Encrypt, while the lookup below
            // sends the plain password through Enc.
            SaveTalathi("0", name, "2", 1, new DAL.clsEncr().Encrypt("Tal@123"));
            string user = "/api/TalathiMasterApi/GetUserForTalathi?EmailId=" + Enc(email) + "&Password=";
            Assert.Equal(0, (int)Api.Get(user + Enc("Tal@123"))); // not yet approved
            string id = (string)Api.Get("/api/TalathiMasterApi/GetTalathiData?UserId=" + Admin1).First(t => (string)t["Name"] == name)["Talathiid"];
            SaveTalathi(id, name, "1", 2);
            // After approval the right password answers 1 and a wrong one 0, so both approval and
            // the password decide the result.
            Assert.Equal(1, (int)Api.Get(user + Enc("Tal@123")));
            Assert.Equal(0, (int)Api.Get(user + Enc("wrong")));
        }

        [Fact]
        public void SaveULBDetails_EditWaitsForTheCheckerWhoApprovesOrRejectsIt()
        {
            string name = "Ulb Edit " + Run;
            int id = ApprovedUlb(name);
            // This lookup returns OldValue and NewValue arrays, the live ULB beside its pending
            // edit.
            string byId = "/api/ULBMasterApi/GetULBDataById?id=" + Admin1 + "&ULBID=" + id;
            var zone = Api.Get("/api/ULBMasterApi/GetULBChildData?ulbId=" + Enc(id.ToString())).First(c => (string)c["Type"] == "2");

            // Review 4 with status 2 files the rename of the ULB and its zone as a pending edit.
            Save(Master(id.ToString(), name + " New", "2", "4"), new { Id = (string)zone["Id"], Name = "Zone Renamed", Type = "2", UpdateBy = "1" });
            var view = Api.Get(byId);
            Assert.Equal(name, (string)view["OldValue"].Single()["ULBName"]);
            Assert.Equal(name + " New", (string)view["NewValue"].Single()["ULBName"]);
            Assert.Equal("Zone Renamed", (string)Api.Get("/api/ULBMasterApi/GetULBChildData?ulbId=" + Enc(id.ToString())).First(c => (string)c["Id"] == (string)zone["Id"])["Name"]); // the name as last saved
            Assert.Contains(Api.Get("/api/ULBMasterApi/GetULBList?userid=" + Admin1), u => (string)u["ULBName"] == name); // still in use meanwhile

            // Review 6 with status 1 rejects the edit: NewValue empties, and the grid, still
            // matched by the old name, reports Edit Rejected.
            Save(Master(id.ToString(), name + " New", "1", "6"), new { Id = (string)zone["Id"], Name = "Zone Renamed", Type = "2", UpdateBy = "1" });
            Assert.Empty(Api.Get(byId)["NewValue"]);
            Assert.Equal("Edit Rejected", (string)Grid(name).Single()["RequestType"]);

            // A fresh edit is filed without children and then approved with review 5, which makes
            // the new name the live OldValue and leaves the renamed zone active.
            Save(Master(id.ToString(), name + " New", "2", "4"));
            Save(Master(id.ToString(), name + " New", "1", "5"), new { Id = (string)zone["Id"], Name = "Zone Renamed", Type = "2", UpdateBy = "1" });
            Assert.Equal(name + " New", (string)Api.Get(byId)["OldValue"].Single()["ULBName"]);
            Assert.Contains(Api.Get("/api/ULBMasterApi/GetULBChildData?ulbId=" + Enc(id.ToString())), c => (string)c["Name"] == "Zone Renamed" && (string)c["Active"] == "1");
        }

        [Fact]
        public void GetULBDeleteById_DeletesTheUlbAndAnswersNullForAnUnknownOne()
        {
            string name = "Ulb Delete " + Run;
            int id = ApprovedUlb(name);
            // Deleting answers a message and an IsDelete flag, and the ULB then drops out of both
            // the grid and the ULB list.
            var deleted = Api.Get("/api/ULBMasterApi/GetULBDeleteById?id=" + Admin1 + "&ULBID=" + id);
            Assert.Equal("ULB deleted successfully", (string)deleted["Message"]);
            Assert.Equal("1", (string)deleted["IsDelete"]);
            Assert.Empty(Grid(name));
            Assert.DoesNotContain(Api.Get("/api/ULBMasterApi/GetULBList?userid=" + Admin1), u => (string)u["Id"] == id.ToString());
            // A second delete of the same id answers JSON null instead of a message.
            Assert.Equal(JTokenType.Null, Api.Get("/api/ULBMasterApi/GetULBDeleteById?id=" + Admin1 + "&ULBID=" + id).Type);
        }

        /// <summary>
        /// Lists a ULB's children with their limit state; the ULB id goes in plain, without Enc.
        /// </summary>
        internal static JToken ChildLimits(int ulb) { return Api.Get("/api/ULBMasterApi/GetULBChildListbyId?ulbId=" + ulb); }

        /// <summary>
        /// Posts one limit change as a one-element array whose ids are copied from a ChildLimits
        /// row, so ChildLimitId is null before a child's first limit; any Message other than empty
        /// fails the calling test.
        /// </summary>
        internal static void SetLimit(JToken child, decimal? limit, int status, int review, string remark = null)
        {
            var answer = Api.Post("/api/ULBMasterApi/UpdateULBChildLimit", new[] { new { ChildId = (int)child["ChildId"], UlbId = (int)child["UlbId"],
                ChildLimitId = (int?)child["ChildLimitId"], ChildLimit = limit, Status = status, ReviewStatus = review, RejectionRemark = remark } });
            Assert.Equal("", (string)answer["Message"]);
        }

        [Fact]
        public void UpdateULBChildLimit_ALimitWaitsUntilApprovedAndARejectionKeepsTheOldOne()
        {
            int ulb = ApprovedUlb("Ulb Limits " + Run);
            // ChildType 2 is the zone that ApprovedUlb created.
            var zone = ChildLimits(ulb).Single(c => (int)c["ChildType"] == 2);
            Assert.Equal(JTokenType.Null, zone["ChildLimitId"].Type);
            Assert.Equal(0, (int)zone["Flag"]);

            // A first limit with review 1 waits: it shows as ChildLimit with Flag 1 while
            // Allocation stays 0.
            SetLimit(zone, 5000, 2, 1);
            zone = ChildLimits(ulb).Single(c => (int)c["ChildType"] == 2);
            Assert.Equal(5000m, (decimal)zone["ChildLimit"]);
            Assert.Equal("0", (string)zone["Allocation"]);
            Assert.Equal(1, (int)zone["Flag"]);

            // Approval with review 2 moves the 5000 into Allocation, formatted with two decimals.
            SetLimit(zone, 5000, 1, 2);
            zone = ChildLimits(ulb).Single(c => (int)c["ChildType"] == 2);
            Assert.Equal(0m, (decimal)zone["ChildLimit"]); // approved: nothing waits
            Assert.Equal("5000.00", (string)zone["Allocation"]);
            Assert.Equal(0, (int)zone["Flag"]);

            // An 8000 edit is filed with review 4, then rejected with review 6 and a null limit
            // using a freshly read row; Allocation keeps the approved 5000.
            SetLimit(zone, 8000, 2, 4);
            SetLimit(ChildLimits(ulb).Single(c => (int)c["ChildType"] == 2), null, 1, 6, "Too high");
            zone = ChildLimits(ulb).Single(c => (int)c["ChildType"] == 2);
            Assert.Equal("5000.00", (string)zone["Allocation"]);
            Assert.Equal("Too high", (string)zone["RejectionRemark"]);
            Assert.Equal("Edit Rejected", (string)zone["RequestType"]);
        }

        /// <summary>A limit of the ULB under a sanction, as the budgets area's sanction save makes it.</summary>
        static int Limit(int ulb, string fy, decimal allocated, decimal anoe, decimal iec)
        {
            // Inserts the limit under sanction 1, with the amount used for sanction, allocated and
            // balance alike, status 2 and review 1, and returns the new id; the values bind by
            // position to :0 through :6.
            return Convert.ToInt32(UserDb.Scalar(
                "insert into ulblimitdetail (sanctionid, ulbid, financialyear, sanctionamount, allocatedlimit, balancelimit, ulbaandoelimit, ulbieclimit, status, reviewstatus, createdby) " +
                "values (1, :0, :1, :2, :3, :4, :5, :6, 2, 1, 1) returning id", ulb, fy, allocated, allocated, allocated, anoe, iec));
        }

        static JToken FundRows(int ulb)
        {
            // Reads up to 500 fund rows for the admin, every paging value through Enc, and keeps
            // only this ULB's rows in a JArray so callers can index them and use Single.
            return new JArray(Api.Get("/api/ULBFundManagementApi/GetULBFundMaangement?UserId=" + Admin1 + "&Id=" + Enc("0") + "&PageNo=" + Enc("1") + "&PageSize=" + Enc("500") +
                                      "&CreatedBy=&SactionAmount=&CreatedDate=&RequestType=&Status=&SortOrder=").Where(r => (int)r["ULBAccountId"] == ulb));
        }

        /// <summary>
        /// Posts a checker decision on a ULB limit: editedId 0 acts on the limit itself and a
        /// non-zero id on a pending edit row, with the A&amp;OE and IEC parts always sent as 1000
        /// and 500; it returns the message, empty on success.
        /// </summary>
        internal static string Authorize(int editedId, int ulb, string allocated, string status, int review)
        {
            return (string)Api.Post("/api/ULBFundManagementApi/ULBFundAuthorize", new { LimitId = editedId, SanctionAmount = allocated, AllocatedLimit = allocated,
                BalanceLimit = allocated, ULBAANDOELimit = "1000", ULBIECLimit = "500", ULBAccountId = ulb, LimitMasterStatus = status, ReviewStatus = review,
                UserId = Api.Field("1"), CreatedBy = "1" });
        }

        [Fact]
        public void UlbFunds_ALimitIsListedAuthorizedAndItsChangeApproved()
        {
            int ulb = ApprovedUlb("Ulb Funds " + Run);
            // The inserted limit is pending, so the fund list shows it as Pending for Add, keyed
            // by UBLimitDetailId.
            int limit = Limit(ulb, "2026-2027", 40000, 1000, 500);
            var row = FundRows(ulb).Single();
            Assert.Equal("Pending for Add", (string)row["RequestType"]);
            Assert.Equal(limit, (int)row["UBLimitDetailId"]);

            // Status 1 with review 2 approves the add, and the 40000 then shows as the ULB's
            // unutilized amount.
            Assert.Equal("", Authorize(0, ulb, "40000", "1", 2));
            Assert.Equal("Add Approved", (string)FundRows(ulb).Single()["RequestType"]);
            Assert.Contains(Api.Get("/api/ULBMasterApi/GetULBList?userid=" + Admin1), u => (string)u["Id"] == ulb.ToString() && (string)u["Unutilized"] == "40000.00");

            // A pending edit is inserted directly against the limit; while it waits, the row
            // carries its LimitId and the edited 60000.
            int edited = Convert.ToInt32(UserDb.Scalar("insert into ulblimitdetailedit (ulblimitdetailid, sanctionamount, allocatedlimit, balancelimit, ulbaandoelimit, ulbieclimit, createdby) " +
                                                       "values (:0, 60000, 60000, 60000, 1000, 500, 1) returning editedlimitid", limit));
            row = FundRows(ulb).Single();
            Assert.Equal(edited, (int)row["LimitId"]);
            Assert.Equal("60000.00", (string)row["AllocatedLimit"]);
            // Review 5 approves the edit, after which LimitId goes back to 0.
            Assert.Equal("", Authorize(edited, ulb, "60000", "1", 5));
            row = FundRows(ulb).Single();
            Assert.Equal(0, (int)row["LimitId"]);
            Assert.Equal("60000.00", (string)row["AllocatedLimit"]);
            Assert.Equal("Edit Approved", (string)row["RequestType"]);

            // nothing waits any more: the error comes back as the code's message
            Assert.Equal("Error connecting to Server please try after sometime.", Authorize(0, ulb, "60000", "1", 2));
        }

        [Fact]
        public void UlbFunds_AllocatedAndUsedAmountsPerYearAndTheirDetails()
        {
            int ulb = ApprovedUlb("Ulb Allocated " + Run);
            Limit(ulb, "2026-2027", 50000, 5000, 2000);
            Authorize(0, ulb, "50000", "1", 2);  // allocates the limit's 50000 (A&OE 1000, IEC 500 as approved)
            // what payments have used of it (posted payments lower it, see UtilisationReportTests)
            UserDb.Scalar("update ulbfundallocation set outstandingamount = 45000 where ulbid = :0 returning id", ulb);

            // The expected figures follow from the setup: utilized is allocated minus outstanding
            // (50000 - 45000 = 5000), and the project share is allocated less the approved A&OE
            // and IEC parts (50000 - 1000 - 500 = 48500).
            var year = Api.Get("/api/ULBFundManagementApi/GetULBFundAllocated?UserId=" + Admin1 + "&Id=" + Enc(ulb.ToString()) + "&FinancialYear=2026-2027&PageNo=" + Enc("1") +
                               "&PageSize=" + Enc("10") + "&SortOrder=").Single();
            Assert.Equal("50000.00", (string)year["SanctionBudget"]);
            Assert.Equal("50000.00", (string)year["AllocatedFund"]);
            Assert.Equal("5000.00", (string)year["UtilizedAmount"]);
            Assert.Equal("0.00", (string)year["FundToBeReceived"]);
            Assert.Equal("48500.00", (string)year["ProjectFundAmount"]);
            Assert.Equal("1000.00", (string)year["ULBANOEAmount"]); // the approved A&OE part
            Assert.Equal(1, (int)year["ULBFundAllocatedCount"]);
            // Another financial year has no allocation for this ULB, so the list is empty.
            Assert.Empty(Api.Get("/api/ULBFundManagementApi/GetULBFundAllocated?UserId=" + Admin1 + "&Id=" + Enc(ulb.ToString()) + "&FinancialYear=2025-2026&PageNo=" + Enc("1") +
                                 "&PageSize=" + Enc("10") + "&SortOrder="));

            // The details show the allocated amount and the outstanding figure set by the update
            // above.
            var detail = Api.Get("/api/ULBFundManagementApi/GetAllocatedFundDetails?Id=" + Enc(ulb.ToString()) + "&fy=2026-2027").Single();
            Assert.Equal("50000.00", (string)detail["AllocatedBudgetAmount"]);
            Assert.Equal("45000.00", (string)detail["OutstandingAmount"]);
            Assert.Single(Api.Get("/api/ULBFundManagementApi/GetAllocatedFundDetails?Id=" + Enc(ulb.ToString()) + "&fy=")); // every year
        }

        /// <summary>A user bound to a ULB, a ULB child or a customer (as the users area saves them).</summary>
        static int User(string tag, int? ulb, int? child, int customer)
        {
            // Inserts a user of type 2 directly; ulb and child may be null, customer goes into
            // bankcorpuser, and Run in the email lets the cleanup remove only this run's users.
            return Convert.ToInt32(UserDb.Scalar("insert into usermaster (username, email, usertype, ulbid, ulbchildid, bankcorpuser) values (:0, :1, 2, :2, :3, :4) returning userid",
                                                 "ulbtests" + tag, "ulbtests" + tag + Run + "@lmsbank.local", ulb, child, customer));
        }

        [Fact]
        public void UlbLists_AUserSeesHisOwnUlbAndChildOrHisCustomersUlbs()
        {
            int mine = ApprovedUlb("Ulb Scope Mine " + Run);
            int other = ApprovedUlb("Ulb Scope Other " + Run);
            var children = Api.Get("/api/ULBMasterApi/GetULBChildData?ulbId=" + Enc(mine.ToString()));
            int zone = int.Parse((string)children.First(c => (string)c["Type"] == "2")["Id"]);
            // Ticks modulo 1000000 plus 1000000 gives a customer number from 1000000 to 1999999.
            int customer = (int)(DateTime.Now.Ticks % 1000000) + 1000000;
            int ulbUser = User("ulb", mine, null, 0), childUser = User("child", mine, zone, 0), customerUser = User("cust", null, null, customer);
            // The finally block removes the inserted users even when an assertion fails, so no
            // test users are left for later runs.
            try
            {
                // A ULB user sees only its own ULB with parentTran true, and may pay from both its
                // children but none of the other ULB's.
                var list = Api.Get("/api/ULBMasterApi/GetULBList?userid=" + Enc(ulbUser.ToString())).Single();
                Assert.Equal(mine.ToString(), (string)list["Id"]);
                Assert.Equal(1, (int)list["IsUserUlbUser"]);
                Assert.True((bool)list["parentTran"]);
                Assert.Equal(2, Api.Get("/api/ULBMasterApi/Get_User_ULB_Details_For_Payment?ulbId=" + mine + "&userid=" + Enc(ulbUser.ToString())).Count());
                Assert.Empty(Api.Get("/api/ULBMasterApi/Get_User_ULB_Details_For_Payment?ulbId=" + other + "&userid=" + Enc(ulbUser.ToString())));
                // State and district lookups take this user id in plain form and return the single
                // state and district of its ULB.
                Assert.Equal("Maharashtra", (string)Api.Get("/api/ULBMasterApi/GetStateList?userid=" + ulbUser).Single()["StateName"]);
                Assert.Equal("Pune", (string)Api.Get("/api/ULBMasterApi/GetDistrictList?userid=" + ulbUser).Single()["DistrictName"]);

                // A child user has parentTran false and sees only its zone in both the child
                // details and the dashboard.
                var childList = Api.Get("/api/ULBMasterApi/GetULBList?userid=" + Enc(childUser.ToString())).Single();
                Assert.Equal(1, (int)childList["IsUserChildUser"]);
                Assert.False((bool)childList["parentTran"]);
                Assert.Equal(zone, (int)Api.Get("/api/ULBMasterApi/GetUlbChildDetailsbyUlbAndUserId?ulbId=" + mine + "&userid=" + Enc(childUser.ToString())).Single()["Id"]);
                Assert.Equal(zone, (int)Api.Get("/api/ULBMasterApi/GetULBListDashboard?userid=" + Enc(childUser.ToString())).Single()["UlbChild"].Single()["Id"]);

                // a ULB made by a customer's user belongs to that customer
                Assert.Empty(Api.Get("/api/WardMasterApi/GetULBsList?UserId=" + Enc(customerUser.ToString())));
                string name = "Ulb Scope Customer " + Run;
                // A bare master with the approving codes and the customer's user as creator, sent
                // without children.
                Save(new { Id = "0", ULBName = name, Status = "1", ReviewStatus = "2", CreatedBy = customerUser.ToString() });
                Assert.Equal(name, (string)Api.Get("/api/WardMasterApi/GetULBsList?UserId=" + Enc(customerUser.ToString())).Single()["ULBName"]);
                // A user bound to ULB -1 sees nothing, and the reports list then answers an object
                // with a message instead of an empty array.
                Assert.Equal("No data found", (string)Api.Get("/api/ULBMasterApi/GetUlbListByUserForReports?userId=" + Enc(User("none", -1, null, 0).ToString()))["Message"]);
            }
            finally
            {
                // The name prefix and this run's email suffix cover every user made here,
                // including the one with the "none" tag.
                UserDb.Scalar("delete from usermaster where username like 'ulbtests%' and email like :0 returning userid", "%" + Run + "@lmsbank.local");
            }
        }

        [Fact]
        public void StatesAndDistricts_ForTheUlbForm()
        {
            // Asked for user 1, the lookups include another state with its id and a district with
            // its state code.
            Assert.Contains(Api.Get("/api/ULBMasterApi/GetStateList?userid=1"), st => (string)st["StateName"] == "Gujarat" && (string)st["StateId"] == "2");
            Assert.Contains(Api.Get("/api/ULBMasterApi/GetDistrictList?userid=1"), d => (string)d["DistrictName"] == "Surat" && (string)d["StateLgdCode"] == "24");
            var maharashtra = Api.Get("/api/ULBMasterApi/getDistrictListByState?stateId=1").Select(d => (string)d["DistrictName"]);
            // Districts by state must come back sorted by name, and an unknown state id gives an
            // empty list.
            Assert.Equal(new[] { "Mumbai", "Nagpur", "Pune" }, maharashtra);
            Assert.Empty(Api.Get("/api/ULBMasterApi/getDistrictListByState?stateId=999"));
        }
    }
}
