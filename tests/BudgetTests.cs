/*
 * Drives the budget API through save, checker approval, sanctions and the ULB limits that
 * sanctions create. SaveBudget posts a budget with ULB shares built by Share, and Row reads the
 * single list row of a financial year. Decide approves or rejects whatever the budget has waiting
 * for the checker, and Sanction posts a sanction whose one ULB share is its whole amount. Each
 * test uses a ULB from UlbTests.ApprovedUlb and a financial year made of a letter plus Run, so
 * tests never share a year. Results are read back through the budget list and by-id views, the ULB
 * fund endpoints and ulblimitdetail.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>Budgets: save, estimate, approval, sanctions and the ULB limits they make.</summary>
    public class BudgetTests
    {
        static readonly string Run = DateTime.Now.Ticks.ToString().Substring(8);
        /// <summary>
        /// Applies Api.Field to the value and escapes it for a query string.
        /// </summary>
        static string Enc(string plain) { return Uri.EscapeDataString(Api.Field(plain)); }

        /// <summary>
        /// Only the ULB and the limit vary; the area, population and tax figures are the same for
        /// every share.
        /// </summary>
        static object Share(int ulbId, string ulbName, string limit)
        {
            return new { AccountId = "0", UlbId = ulbId, ULBName = ulbName, Area = 35, Population = 12000, AreaWattage = "40",
                         PopulationWattage = "60", AreaTaxColloection = "10", PopulationTaxColloection = "20",
                         isAreaTaxColloection = true, isPopulationTaxColloection = false, AllocationLimit = limit, BalanceLimit = "" };
        }

        /// <summary>
        /// id "0" creates a budget, while an existing id as a string saves an edit beside it.
        /// review is sent as ReviewStatus.
        /// </summary>
        static JToken SaveBudget(string id, string fy, string amount, int review, params object[] shares)
        {
            return Api.Post("/api/BudgetMasterApi/SaveBudgetMasterDetails", new
            {
                Id = id, FinancialYear = fy, AllocatedAmount = amount, BSD = "Budget " + fy, Tax = "5", Status = "2",
                ReviewStatus = review, LoggedInUser = "1", CreatedBy = "1", UpdatedBy = "1", AccountDetails = shares
            });
        }

        /// <summary>
        /// All filters are empty except the year and user. Single requires exactly one row for the
        /// year.
        /// </summary>
        static JToken Row(string fy)
        {
            return Api.Get("/api/BudgetMasterApi/GetBudgetData?Id=&PageNo=" + Enc("1") + "&PageSize=" + Enc("10") + "&Finacialyear=" + Enc(fy) +
                           "&AllocatedAmt=&Tax=&AfterDeduction=&CreatedBy=&CreatedDate=&RequestType=&Status=&SortOrder=&uid=" + Enc("1")).Single();
        }

        /// <summary>
        /// One endpoint decides whatever the budget has pending: a new budget, a sanction or an
        /// edit. The returned message says which one was decided.
        /// </summary>
        static string Decide(int budgetId, string answer)
        {
            return (string)Api.Get("/api/BudgetMasterApi/ApproveOrReject?Id=" + Enc(budgetId.ToString()) + "&status=" + Enc(answer) + "&uid=" + Enc("1"));
        }

        /// <summary>
        /// Id is empty, so each call adds a new sanction. The fund allocations sum to 100.
        /// </summary>
        static JToken Sanction(int budgetId, string amount, int ulbId, string ulbName)
        {
            return Api.Post("/api/BudgetMasterApi/SaveBudgetSanctionAmount", new
            {
                Id = "", BudgetId = budgetId.ToString(), SanctionAmount = amount, Tax = "5", FundAllocation1 = "50", FundAllocation2 = "30",
                FundAllocation3 = "20", FundAllocation4 = "0", CreatedBy = "1", UpdatedBy = "1",
                AccountDetails = new[] { Share(ulbId, ulbName, amount) }
            });
        }

        /// <summary>An approved budget of a new financial year with one ULB in its estimate.</summary>
        static int ApprovedBudget(string fy, int ulbId, string ulbName)
        {
            // 1000000 is allocated, with a 600000 estimate for the ULB.
            int id = (int)SaveBudget("0", fy, "1000000", 1, Share(ulbId, ulbName, "600000"))["CurrentBudgetId"];
            Assert.Equal("Budget approved successfully", Decide(id, "Approve"));
            return id;
        }

        [Fact]
        public void SaveBudgetMasterDetails_SavesABudgetWithItsEstimateForTheChecker()
        {
            string ulbName = "Budget Ulb " + Run;
            int ulbId = UlbTests.ApprovedUlb(ulbName);
            string fy = "B" + Run;
            var saved = SaveBudget("0", fy, "1000000", 1, Share(ulbId, ulbName, "600000"));
            Assert.Equal("Budget saved successfully", (string)saved["msg"]);
            int id = (int)saved["CurrentBudgetId"];
            // While one budget waits for the checker, no new budget can be created.
            Assert.Equal(0, (int)Api.Get("/api/BudgetMasterApi/CanCreateBudget"));  // one waits for the checker

            var row = Row(fy);
            Assert.Equal("Pending for Add", (string)row["RequestType"]);
            Assert.Equal(1, (int)row["BudgetMasterListCount"]);
            Assert.Equal(fy, (string)Api.Get("/api/BudgetMasterApi/GetBudgetDataById?Id=" + Uri.EscapeDataString((string)row["Id"]))["FinancialYear"]);
            var edit = Api.Get("/api/BudgetMasterApi/GetEditedBudgetInfoBy?Id=" + Uri.EscapeDataString((string)row["Id"]));
            Assert.Equal("Budget " + fy, (string)edit["BSD"]);
            var estimate = Api.Get("/api/BudgetMasterApi/GetSanctionedBudgetByBudgetId?Id=" + id)["AccountDetails"].Single();
            Assert.Equal(ulbName, (string)estimate["ULBName"]);
            Assert.Equal("600000.00", (string)estimate["AllocationLimit"]);

            // Re-saving the estimate replaces the ULB's limit: 600000 becomes 700000.
            Api.Post("/api/BudgetMasterApi/SaveBudgetEstimateAmount", new { BudgetId = id.ToString(), AccountDetails = new[] { Share(ulbId, ulbName, "700000") } });
            estimate = Api.Get("/api/BudgetMasterApi/GetSanctionedBudgetByBudgetId?Id=" + id)["AccountDetails"].Single();
            Assert.Equal("700000.00", (string)estimate["AllocationLimit"]);

            Assert.Equal("Budget approved successfully", Decide(id, "Approve"));
            Assert.Equal("Add Approved", (string)Row(fy)["RequestType"]);
            // Once approved, creating and validating budgets are allowed again.
            Assert.Equal(1, (int)Api.Get("/api/BudgetMasterApi/CanCreateBudget"));
            Assert.Equal(1, (int)Api.Get("/api/BudgetMasterApi/CheckBudgetValidation"));
        }

        [Fact]
        public void SaveBudgetSanctionAmount_MakesTheUlbLimitsThatTheCheckerApproves()
        {
            string ulbName = "Sanction Ulb " + Run;
            int ulbId = UlbTests.ApprovedUlb(ulbName);
            string fy = "S" + Run;
            int id = ApprovedBudget(fy, ulbId, ulbName);
            Assert.Contains(Api.Get("/api/BudgetMasterApi/GetULBAccounts?BudgetId=" + id), a => (int)a["UlbId"] == ulbId);
            // Nothing is sanctioned yet, so the whole 1000000 remains.
            Assert.Equal("1000000.00", (string)Api.Get("/api/BudgetMasterApi/AdminPercentage?id=" + id)["RemainingAllocatedAmount"]);

            var saved = Sanction(id, "400000", ulbId, ulbName);
            Assert.Equal("Sanction saved successfully", (string)saved["msg"]);
            int sanctionId = (int)saved["CurrentId"];
            Assert.Equal("Pending", (string)Api.Get("/api/BudgetMasterApi/GetSanctionedBudget?Id=" + id).Single()["ReviewStatus"]);
            var one = Api.Get("/api/BudgetMasterApi/GetSanctionedBudgetById?Id=" + sanctionId);
            Assert.Equal("400000.00", (string)one["SanctionAmount"]);
            Assert.Equal(ulbName, (string)one["AccountDetails"].Single()["ULBName"]);
            Assert.Equal(ulbName, (string)Api.Get("/api/BudgetMasterApi/GetULBFundAllocation?Id=" + sanctionId).Single()["ULBName"]);
            // The ULB's limit waits for the ULB fund checker (db/35_ulbs.sql).
            Assert.Equal(1, Convert.ToInt32(UserDb.Scalar("select reviewstatus from ulblimitdetail where sanctionid = :p0 and ulbid = :p1", sanctionId, ulbId)));

            Assert.Equal("Sanction approved successfully", Decide(id, "Approve"));
            Assert.Equal("Approved", (string)Api.Get("/api/BudgetMasterApi/GetSanctionedBudget?Id=" + id).Single()["ReviewStatus"]);
            Assert.Equal("400000.00", (string)Api.Get("/api/BudgetMasterApi/GETSanctionedAmt?Id=" + Enc(id.ToString())).Single()["AllocatedAmount"]);
            var row = Row(fy);
            // Pending is the remainder: 1000000 - 400000 = 600000.
            Assert.Equal("400000.00", (string)row["Allocated"]);
            Assert.Equal("600000.00", (string)row["Pending"]);
            Assert.Equal(1, (int)row["CanAllocateFund"]);

            // the ULB fund checker approves the limit the sanction made: the ULB's funds are allocated
            Assert.Equal(1, (int)Api.Get("/api/BudgetMasterApi/GetSanctionedBudgetById?Id=" + sanctionId)["AccountDetails"].Single()["IsFirstAllocation"]);
            // IsFirstAllocation is 1 until the ULB fund checker approves the limit. An empty
            // answer means the authorization succeeded.
            Assert.Equal("", UlbTests.Authorize(0, ulbId, "400000", "1", 2));
            var funds = Api.Get("/api/ULBFundManagementApi/GetULBFundAllocated?UserId=" + Enc("1") + "&Id=" + Enc(ulbId.ToString()) + "&FinancialYear=" + fy +
                                "&PageNo=" + Enc("1") + "&PageSize=" + Enc("10") + "&SortOrder=").Single();
            // The full 400000 is allocated and still available.
            Assert.Equal(new[] { "400000.00", "400000.00", "1000.00" }, new[] { (string)funds["AllocatedFund"], (string)funds["AvailableAmount"], (string)funds["AllocatedANOEAmount"] });
            // After the first allocation, the flag drops to 0.
            Assert.Equal(0, (int)Api.Get("/api/BudgetMasterApi/GetSanctionedBudgetById?Id=" + sanctionId)["AccountDetails"].Single()["IsFirstAllocation"]);
            Assert.Equal(0, (int)Api.Get("/api/PaymentsApi/ValidateFundAllocation")["flag"]);

            // an edit of the approved budget waits beside it; it may not go below what is sanctioned
            Assert.Equal("Allocated amount is less than the amount already sanctioned", (string)SaveBudget(id.ToString(), fy, "300000", 4)["msg"]);
            // 300000 was refused because it is below the 400000 sanctioned. 1200000 is accepted
            // and waits as an edit.
            Assert.Equal("Budget updated successfully", (string)SaveBudget(id.ToString(), fy, "1200000", 4)["msg"]);
            Assert.Equal("Pending for Edit", (string)Row(fy)["RequestType"]);
            // Until the edit is approved, the list still shows 1000000.
            Assert.Equal("1000000.00", (string)Row(fy)["AllocatedAmount"]);
            Assert.Equal("1200000.00", (string)Api.Get("/api/BudgetMasterApi/GetEditedBudgetInfoBy?Id=" + Enc(id.ToString()))["AllocatedAmount"]);
            Assert.Equal("Budget approved successfully", Decide(id, "Approve"));
            Assert.Equal("Edit Approved", (string)Row(fy)["RequestType"]);
            // After approval, the edited amount replaces it.
            Assert.Equal("1200000.00", (string)Row(fy)["AllocatedAmount"]);
        }

        [Fact]
        public void BudgetRules_RefuseADuplicateYearAnExcessSanctionAndDeletingASanctionedBudget()
        {
            string ulbName = "Rules Ulb " + Run;
            int ulbId = UlbTests.ApprovedUlb(ulbName);
            string fy = "R" + Run;
            int id = ApprovedBudget(fy, ulbId, ulbName);
            // A second budget for the same year is refused.
            Assert.Equal("Budget already exists for this financial year", (string)SaveBudget("0", fy, "5", 1)["msg"]);

            // One more than the 1000000 budget is refused.
            var excess = Sanction(id, "1000001", ulbId, ulbName);
            Assert.Equal("Sanction amount exceeds the budget", (string)excess["msg"]);
            // Nothing is stored for it, so the lookup answers null.
            Assert.Equal(JTokenType.Null, Api.Get("/api/BudgetMasterApi/GetSanctionedBudget?Id=" + id).Type);

            Sanction(id, "300000", ulbId, ulbName);
            Assert.Equal("Sanction rejected successfully", Decide(id, "Reject"));
            Assert.Equal("Rejected", (string)Api.Get("/api/BudgetMasterApi/GetSanctionedBudget?Id=" + id).Single()["ReviewStatus"]);
            // A rejected sanction does not block the budget, so a new one is added.
            Sanction(id, "300000", ulbId, ulbName);
            string del = "/api/BudgetMasterApi/DeleteBudgetDataById?Id=" + Enc(id.ToString()) + "&LoggedinUserId=" + Enc("1") + "&ReviewStatus=" + Enc("8");
            // Deletion is refused while a pending sanction exists.
            Assert.Equal("Budget has sanctions and cannot be deleted", (string)Api.Get(del));
            Assert.Equal("Sanction rejected successfully", Decide(id, "Reject"));
            // Once that sanction is rejected, deletion succeeds.
            Assert.Equal("Budget deleted successfully", (string)Api.Get(del));
            // The year then has no list rows.
            Assert.Empty(Api.Get("/api/BudgetMasterApi/GetBudgetData?Id=&PageNo=" + Enc("1") + "&PageSize=" + Enc("10") + "&Finacialyear=" + Enc(fy) +
                                 "&AllocatedAmt=&Tax=&AfterDeduction=&CreatedBy=&CreatedDate=&RequestType=&Status=&SortOrder=&uid=" + Enc("1")));
        }
    }
}
