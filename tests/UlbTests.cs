using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>ULBs, their children and limits, ULB funds, wards and talathis.</summary>
    public class UlbTests
    {
        static readonly string Run = DateTime.Now.Ticks.ToString();
        static string Admin1 { get { return Uri.EscapeDataString(Api.Field("1")); } }

        static object Master(string id, string name, string status, string review)
        {
            return new { Id = id, ULBID = "U" + Run, ULBName = name, Population = "12000", Area = "35", Longitude = "72.8", Latitude = "19.0",
                         Status = status, ReviewStatus = review, CreatedBy = "1", UpdatedBy = "1", StateId = "27", DistrictId = "519",
                         Tax_allocation = true, Audit_allocation = false };
        }

        static string Save(object master, params object[] children)
        {
            return (string)Api.Post("/api/ULBMasterApi/SaveULBDetails", new { Master = master, Children = children });
        }

        static JToken Grid(string name)
        {
            return Api.Get("/api/ULBMasterApi/GetULBData?id=" + Admin1 + "&ULBID=0&PageNo=1&PageSize=10&ULBName=" + Uri.EscapeDataString(name) +
                           "&Population=&Area=&Longitude=&Latitude=&ReviewStatus=&Status=&CreatedDate=&CreatedBy=&RequestType=&sortOrder=");
        }

        /// <summary>Makes an approved ULB with a zone and a division; answers its id.</summary>
        public static int ApprovedUlb(string name)
        {
            Save(Master("0", name, "2", "1"), new { Id = "", Name = "Zone " + name, Type = "2", CreatedBy = "1" },
                 new { Id = "", Name = "Division " + name, Type = "1", CreatedBy = "1" });
            string id = (string)Grid(name).Single()["Id"];
            var children = Api.Get("/api/ULBMasterApi/GetULBChildData?ulbId=" + Uri.EscapeDataString(Api.Field(id)));
            Save(Master(id, name, "1", "2"), children.Select(c => (object)new { Id = (string)c["Id"], Name = (string)c["Name"], Type = (string)c["Type"], UpdateBy = "1" }).ToArray());
            return int.Parse(id);
        }

        [Fact]
        public void SaveULBDetails_SendsANewUlbToTheCheckerAndListsItWithItsChildren()
        {
            string name = "Ulb Save " + Run;
            Assert.Equal("ULB details have been sent to checker for review",
                         Save(Master("0", name, "2", "1"), new { Id = "", Name = "Zone 1", Type = "2", CreatedBy = "1" }));
            var row = Grid(name).Single();
            Assert.Equal("Pending for Add", (string)row["RequestType"]);
            Assert.Equal("System", (string)row["CreatedBy"]);
            Assert.Equal("1", (string)row["ListCount"]);
            var child = Api.Get("/api/ULBMasterApi/GetULBChildData?ulbId=" + Uri.EscapeDataString(Api.Field((string)row["Id"]))).Single();
            Assert.Equal("Zone 1", (string)child["Name"]);
            Assert.Equal("0", (string)child["Active"]); // waits for the checker like its ULB
        }

        [Fact]
        public void SaveULBDetails_RefusesADuplicateName()
        {
            string name = "Ulb Dup " + Run;
            Save(Master("0", name, "2", "1"));
            Assert.Equal("ULB name already exists", Save(Master("0", name.ToUpper(), "2", "1")));
            Assert.Single(Grid(name));
        }

        [Fact]
        public void UlbLists_ShowTheApprovedUlbAndItsChildren()
        {
            string name = "Ulb Lists " + Run;
            int id = ApprovedUlb(name);
            var limit = Api.Get("/api/ULBMasterApi/GetULBList?userid=" + Admin1).Single(u => (string)u["Id"] == id.ToString());
            Assert.Equal("1", (string)limit["hasChild"]);
            var dash = Api.Get("/api/ULBMasterApi/GetULBListDashboard?userid=" + Admin1).Single(u => (string)u["Id"] == id.ToString());
            Assert.Equal(2, dash["UlbChild"].Count());
            Assert.Contains(Api.Get("/api/ULBMasterApi/GetUlbListByUserForReports?userId=" + Admin1), u => (int)u["Id"] == id);
            var pay = Api.Get("/api/ULBMasterApi/Get_User_ULB_Details_For_Payment?ulbId=" + id + "&userid=" + Admin1).Select(c => (string)c["Name"]);
            Assert.Equal(new[] { "Division " + name, "Zone " + name }, pay);
            var report = Api.Get("/api/ULBMasterApi/GetUlbChildDetailsbyUlbAndUserId?ulbId=" + id + "&userid=" + Admin1);
            Assert.Equal(2, report.Count());
        }
    }
}
