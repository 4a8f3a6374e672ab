/*
 * Drives the configuration endpoints over HTTP and checks each change by reading it back: site
 * settings, admin settings, BOD and EOD times, OTP templates and workflow stages. Admin and
 * BOD/EOD changes take two posts. The first is a pending edit with ReviewStatus 4 to the edit
 * endpoint. The second is a decision on that edit's id to the details endpoint, where 5 applies
 * the edit and 6 rejects it. Refusals are checked twice: once for the refusal and once for the
 * stored value staying as it was. Values that must differ between runs come from
 * DateTime.Now.Ticks.
 */
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    public class ConfigTests
    {
        /// <summary>
        /// Escapes a value for use inside a query string; every caller here passes it the result of
        /// Api.Field.
        /// </summary>
        static string Q(string value) { return Uri.EscapeDataString(value); }

        /// <summary>
        /// Creates or edits the site configuration through one endpoint. With id 0 it sends
        /// CreatedBy and a null UpdatedBy; with any other id it sends the reverse. Only the sweep
        /// method and the period vary between calls. The response JSON is returned so callers can
        /// read SiteConfId or message.
        /// </summary>
        static JToken SaveSite(int id, string sweepMethod, string dateFrom, string dateTo)
        {
            return Api.Post("/api/SiteConfigration/AddEditSiteConfigration", new
            {
                SiteConfId = id, SweepMethod = sweepMethod, SweepTransactionToCustomer = "Yes", IsFinancialYear = "No",
                DateFrom = dateFrom, DateTo = dateTo, CBSIntegration = "Yes",
                CreatedBy = id == 0 ? Api.Field("1") : null, UpdatedBy = id == 0 ? null : Api.Field("1"),
                BODExecutionType = "1", BODTime = "09:00", EODExecutionType = "2", EODTime = "18:00"
            });
        }

        [Fact]
        public void SiteConfiguration_SaveGetEditAndDates()
        {
            // The save below reuses the SiteConfId read here, so it goes to whichever row
            // GetSiteConfiguration returns for this user: the create branch when the id is 0, the
            // edit branch otherwise.
            var current = Api.Get("/api/SiteConfigration/GetSiteConfiguration?UserID=" + Q(Api.Field("1")));
            var saved = SaveSite((int)current["SiteConfId"], "Real Time", "2026-04-01", "2027-03-31");
            int id = (int)saved["SiteConfId"];
            // A positive id shows that the save stored a row, whether it created it or edited it.
            Assert.True(id > 0);

            var site = Api.Get("/api/SiteConfigration/GetSiteConfiguration?UserID=" + Q(Api.Field("1")));
            Assert.Equal(id, (int)site["SiteConfId"]);
            Assert.Equal("Real Time", (string)site["SweepMethod"]);
            // Dates are sent year-month-day but come back month-day-year. The edit below therefore
            // sends its period in the month-day-year form.
            Assert.Equal("04-01-2026", (string)site["DateFrom"]);
            Assert.Equal("18:00", (string)site["EODTime"]);

            // Ticks % 1000 gives 0 to 999, so the method reads "Scheduled 0" to "Scheduled 999";
            // ticks ending in 4321 give "Scheduled 321". A fresh value lets the read-back show
            // this run's edit in most runs.
            string method = "Scheduled " + DateTime.Now.Ticks % 1000;
            Assert.Equal("Updated Successfully", (string)SaveSite(id, method, "04-01-2026", "03-31-2027")["message"]);
            Assert.Equal(method, (string)Api.Get("/api/SiteConfigration/GetSiteConfiguration?UserID=" + Q(Api.Field("1")))["SweepMethod"]);
            // The audit list for this SiteConfId must hold an entry with an UpdatedDate whose user
            // name is "System Administrator", the name shown for UpdatedBy 1.
            var dates = Api.Get("/api/SiteConfigration/GetCreatedByUpdatedBysiteconfiguration?SiteConfId=" + Q(Api.Field(id.ToString())));
            Assert.Contains(dates, d => (string)d["UpdatedDate"] != null && (string)d["UserName"] == "System Administrator");

            // A period that ends before it starts is refused and nothing changes.
            Assert.Throws<HttpRequestException>(() => SaveSite(id, "Other", "2027-04-01", "2026-03-31"));
            // The refused save tried "Other"; the sweep method still being this run's value shows
            // that nothing was stored.
            Assert.Equal(method, (string)Api.Get("/api/SiteConfigration/GetSiteConfiguration?UserID=" + Q(Api.Field("1")))["SweepMethod"]);
        }

        /// <summary>
        /// Builds an admin settings payload in which only the edit id, review status and admin
        /// expense vary. Among the fixed values are AuthFingerPrintAmount 100000 and EOD 23:59,
        /// which the test reads back from the live settings after approval.
        /// </summary>
        static object AdminEdit(int editId, int reviewStatus, double adminExpense)
        {
            return new
            {
                AdminEditId = editId, AdminId = 0, AdminExpense = adminExpense, Ulbaoe = 3, UlbIec = 4, Status = 1, ReviewStatus = reviewStatus,
                CreatedBy = 1, UpdatedBy = 1, AOE = 5, ICE = 6, Area = 7, AuditValue = 8, Tax = 9, PopulationPercentage = 10,
                BOD = "00:00", EOD = "23:59", AuthFingerPrintAmount = 100000, SHGReserve = 2, CoolingPeriod = 3, NEFTSuccessDays = 2
            };
        }

        [Fact]
        public void AdminConfiguration_EditIsAppliedOnlyWhenApproved()
        {
            // Ticks % 50 is 0 to 49, so the expense is 1 to 50; ticks ending in 1237 give 37 and
            // an expense of 38. A fresh value lets the read-back tell this edit from the previous
            // live one in most runs.
            double expense = 1 + DateTime.Now.Ticks % 50;
            // Edit id 0 with ReviewStatus 4 saves a new pending edit. The asserts that follow pass
            // only if the edit endpoint returns this newest edit.
            Api.Post("/api/AdminConfigMasterApi/SaveAdminConfigMasterEditDetails", AdminEdit(0, 4, expense));
            var edit = Api.Get("/api/AdminConfigMasterApi/GetAdminConfigEditData");
            Assert.Equal(expense, (double)edit["AdminExpense"]);
            Assert.Equal(4, (int)edit["ReviewStatus"]);
            int editId = (int)edit["AdminEditId"];

            // Posting ReviewStatus 5 with the edit's id to the details endpoint applies the edit,
            // after which the live settings carry its values.
            Api.Post("/api/AdminConfigMasterApi/SaveAdminConfigMasterDetails", AdminEdit(editId, 5, expense));
            var live = Api.Get("/api/AdminConfigMasterApi/GetAdminConfigData");
            Assert.Equal(expense, (double)live["AdminExpense"]);
            Assert.Equal(100000, (double)live["AuthFingerPrintAmount"]);
            Assert.Equal("23:59", (string)live["EOD"]);
            // The live settings name their last updater, UpdatedBy 1, as "System".
            Assert.Equal("System", (string)live["UpdatedName"]);

            // A rejected edit leaves the live values; a closed edit cannot be decided again.
            Api.Post("/api/AdminConfigMasterApi/SaveAdminConfigMasterEditDetails", AdminEdit(0, 4, expense + 1));
            // A second pending edit uses expense + 1, so a rejection that was wrongly applied
            // would show up as a changed live expense.
            int rejectedId = (int)Api.Get("/api/AdminConfigMasterApi/GetAdminConfigEditData")["AdminEditId"];
            Api.Post("/api/AdminConfigMasterApi/SaveAdminConfigMasterDetails", AdminEdit(rejectedId, 6, expense + 1));
            // ReviewStatus 6 was sent for this edit. The edit record keeps it, and the live
            // expense stays the approved one.
            Assert.Equal(6, (int)Api.Get("/api/AdminConfigMasterApi/GetAdminConfigEditData")["ReviewStatus"]);
            Assert.Equal(expense, (double)Api.Get("/api/AdminConfigMasterApi/GetAdminConfigData")["AdminExpense"]);
            // Approving the already rejected edit is expected to fail with an HttpRequestException
            // and to leave the live expense unchanged.
            Assert.Throws<HttpRequestException>(() => Api.Post("/api/AdminConfigMasterApi/SaveAdminConfigMasterDetails", AdminEdit(rejectedId, 5, expense + 1)));
            Assert.Equal(expense, (double)Api.Get("/api/AdminConfigMasterApi/GetAdminConfigData")["AdminExpense"]);
        }

        /// <summary>
        /// Builds a BOD/EOD payload. EDITBODEODID 0 asks for a new edit; a nonzero value names the
        /// edit being decided.
        /// </summary>
        static object BodEod(int editId, int reviewStatus, string bod, string eod)
        {
            return new { EDITBODEODID = editId, BODEODID = 0, Status = 1, ReviewStatus = reviewStatus, CreatedBy = 1, UpdatedBy = 1, BOD = bod, EOD = eod };
        }

        /// <summary>
        /// Runs a whole approval for one BOD time, with EOD fixed at 23:59. It saves a pending edit
        /// with status 4 and checks that the edit endpoint returns it. It then approves that edit
        /// with status 5 by its EDITBODEODID and returns the live settings.
        /// </summary>
        static JToken ApproveBodEod(string bod)
        {
            Api.Post("/api/BODNEODConfigMasterApi/SaveBODNEODConfigMasterEditDetails", BodEod(0, 4, bod, "23:59"));
            var edit = Api.Get("/api/BODNEODConfigMasterApi/GetBODNEODConfigEditData");
            Assert.Equal(bod, (string)edit["BOD"]);
            Assert.Equal(4, (int)edit["ReviewStatus"]);
            Api.Post("/api/BODNEODConfigMasterApi/SaveBODNEODConfigMasterDetails", BodEod((int)edit["EDITBODEODID"], 5, bod, "23:59"));
            return Api.Get("/api/BODNEODConfigMasterApi/GetBODNEODConfigData");
        }

        [Fact]
        public void BodEodConfiguration_EditThenApprove()
        {
            // Other areas' jobs run only between BOD and EOD, so the day stays open from 00:00 to 23:59.
            Assert.Equal("00:01", (string)ApproveBodEod("00:01")["BOD"]);
            // This second approval puts BOD back to 00:00 after the 00:01 check. Swapping the two
            // calls would leave 00:01 live.
            var live = ApproveBodEod("00:00");
            Assert.Equal("00:00", (string)live["BOD"]);
            Assert.Equal("23:59", (string)live["EOD"]);
            Assert.Equal(5, (int)live["ReviewStatus"]);
        }

        [Fact]
        public void BodEodConfiguration_RefusesBadTimes()
        {
            // Two edits are refused: one with a BOD later than its EOD, and one with an hour of
            // 25.
            Assert.Throws<HttpRequestException>(() => Api.Post("/api/BODNEODConfigMasterApi/SaveBODNEODConfigMasterEditDetails", BodEod(0, 4, "20:00", "08:00")));
            Assert.Throws<HttpRequestException>(() => Api.Post("/api/BODNEODConfigMasterApi/SaveBODNEODConfigMasterEditDetails", BodEod(0, 4, "25:00", "23:00")));
            // The latest edit is still not the refused 20:00, so the refusal stored no edit.
            Assert.NotEqual("20:00", (string)Api.Get("/api/BODNEODConfigMasterApi/GetBODNEODConfigEditData")["BOD"]);
        }

        [Fact]
        public void OtpTemplate_AddListEditAndDuplicateCode()
        {
            // Ticks make the code unique to this run; without them the duplicate check below could
            // also match an older template.
            string code = "OTP" + DateTime.Now.Ticks;
            // Id "0" adds a template, and the same endpoint edits when given an existing Id; the
            // msg text says which of the two it did.
            var added = Api.Post("/api/OTPTemplateConfigMasterApi/AddOTPTemplateConfig", new { Id = "0", SmsMessage = "Your OTP is {0}", TemplateCode = code, CreatedBy = "1" });
            Assert.Equal("Email/SMS template Added Successfully", (string)added["msg"]);
            // GetOTPTemplates with id 0 lists all templates. Single both finds the new template's
            // Id and fails if the code were stored twice.
            string id = (string)Api.Get("/api/OTPTemplateConfigMasterApi/GetOTPTemplates?id=" + Q(Api.Field("0"))).Single(t => (string)t["TemplateCode"] == code)["Id"];

            var edited = Api.Post("/api/OTPTemplateConfigMasterApi/AddOTPTemplateConfig", new { Id = id, SmsMessage = "OTP {0}, valid 5 minutes", TemplateCode = code, CreatedBy = "1", UpdatedBy = "1" });
            Assert.Equal("Email/SMS template Updated Successfully", (string)edited["msg"]);
            // Listing by that Id returns just one template, carrying the edited message.
            Assert.Equal("OTP {0}, valid 5 minutes", (string)Api.Get("/api/OTPTemplateConfigMasterApi/GetOTPTemplates?id=" + Q(Api.Field(id))).Single()["SmsMessage"]);

            // The same code in lower case is refused, so template codes are compared without
            // regard to case.
            Assert.Throws<HttpRequestException>(() => Api.Post("/api/OTPTemplateConfigMasterApi/AddOTPTemplateConfig", new { Id = "0", SmsMessage = "Again", TemplateCode = code.ToLower(), CreatedBy = "1" }));
            // Exactly one template still matches the code when case is ignored, so the refused add
            // stored nothing.
            Assert.Single(Api.Get("/api/OTPTemplateConfigMasterApi/GetOTPTemplates?id=" + Q(Api.Field("0"))), t => ((string)t["TemplateCode"]).ToUpper() == code.ToUpper());
        }

        /// <summary>
        /// Module id used by the workflow tests; the module list test checks that this id is named
        /// "Scheme Rule Execution".
        /// </summary>
        const int SchemeRuleExecution = 37;
        /// <summary>
        /// Created on first use and then shared, so every workflow test in this class works on the
        /// same new customer.
        /// </summary>
        static readonly Lazy<JToken> OwnCustomer = new Lazy<JToken>(() => CustomerTests.NewCustomer());
        /// <summary>
        /// CustPkId comes back encrypted; it is decrypted and parsed to an int each time the
        /// property is read.
        /// </summary>
        static int CustomerId { get { return int.Parse(new LMSBankApi.DAL.clsEncr().DecryptStringAES((string)OwnCustomer.Value["CustPkId"])); } }

        /// <summary>
        /// Builds one workflow stage for the module and the shared customer. It holds the stage
        /// number, the name, the stage to return to on rejection, and the role names sent as
        /// workflowParamaters. workFlowRoleId is always 0, so roles are given by name.
        /// </summary>
        static object Stage(int number, string name, int afterRejection, params string[] roles)
        {
            return new
            {
                workFlowModuleId = SchemeRuleExecution, workFlowRoleId = 0, workFlowStageName = name, workFlowStageNumber = number,
                approveButtonName = "Approve", rejectButtonName = "Reject & Return", stageNumberAfterRejection = afterRejection,
                workflowParamaters = roles, enLoginUserId = Api.Field("1"), customerId = CustomerId
            };
        }

        /// <summary>
        /// Lists the module's stages for the shared customer. The tests expect this list to be
        /// empty when they finish, so any stage saved is removed again.
        /// </summary>
        static JToken Stages()
        {
            return Api.Post("/api/WorkFlowConfigApi/GetWorkflowConfig", new { enLoginUserId = Api.Field("1"), workFlowModuleId = SchemeRuleExecution, customerId = CustomerId });
        }

        [Fact]
        public void Workflow_CustomersModulesAndRolesToChooseFrom()
        {
            string name = (string)OwnCustomer.Value["CustomerName"], id = CustomerId.ToString();
            var customers = Api.Get("/api/WorkFlowConfigApi/GetCustomerListForWorkFlow?UserId=" + Q(Api.Field("1")));
            // Customer ids in this list are encrypted, so each one is decrypted before it is
            // compared with the plain id.
            Assert.Contains(customers, c => (string)c["CustomerName"] == name && new LMSBankApi.DAL.clsEncr().DecryptStringAES((string)c["CustPkId"]) == id);
            var modules = Api.Get("/api/WorkFlowConfigApi/GetMenuModuleListForWorkFlow");
            Assert.Contains(modules, m => (int)m["moduleID"] == SchemeRuleExecution && (string)m["moduleName"] == "Scheme Rule Execution");
            // The module list must leave out Role Master while offering Scheme Rule Execution.
            Assert.DoesNotContain(modules, m => (string)m["moduleName"] == "Role Master");
            Assert.Contains(Api.Get("/api/WorkFlowConfigApi/GetRolesForWorkFlow?customerId=" + Q(Api.Field("0"))), r => (string)r["roleName"] == "Administrator");
        }

        [Fact]
        public void Workflow_SaveGetEditRemove()
        {
            string checker = "WF Checker " + DateTime.Now.Ticks;
            // A new role with a unique name, so that IsRoleInUsed below reflects only these
            // stages. The finally block deletes the role even if an assert fails.
            string roleId = (string)Api.Post("/api/RoleMasterApi/CreateRole", new { roleID = "0", roleName = checker, isActive = "1", userId = 1 })["roleID"];
            try
            {
                // Sends two stages at once. Maker has Administrator. Checker returns to stage 1 on
                // rejection and has the new role plus "administrator" in lower case, which is
                // accepted.
                string result = (string)Api.Post("/api/WorkFlowConfigApi/SendWorkflowConfig", new[] { Stage(1, "Maker", 0, "Administrator"), Stage(2, "Checker", 1, checker, "administrator") });
                Assert.StartsWith("Workflow configuration saved", result);
                var stages = Stages();
                Assert.Equal(new[] { "Maker", "Checker" }, stages.Select(s => (string)s["workFlowStageName"]));
                // The roles come back joined by a comma, in the order and case they were sent.
                Assert.Equal(checker + ",administrator", (string)stages[1]["roleName"]);
                Assert.Equal("Reject & Return", (string)stages[1]["rejectButtonName"]);
                Assert.Equal("Scheme Rule Execution", (string)stages[1]["moduleName"]);
                Assert.Equal((string)OwnCustomer.Value["CustomerName"], (string)stages[1]["customerName"]);
                // While a stage names the role, IsRoleInUsed gives 1.
                Assert.Equal(1, (int)Api.Get("/api/RoleMasterApi/IsRoleInUsed?RoleId=" + Q(roleId)));

                // Sending a stage number again edits that stage.
                Api.Post("/api/WorkFlowConfigApi/SendWorkflowConfig", new[] { Stage(2, "Final Checker", 0, checker) });
                var edited = Stages();
                // After the edit there are still two stages, and the second keeps its
                // workFlowConfigId, so no new row was added.
                Assert.Equal(2, edited.Count());
                Assert.Equal((int)stages[1]["workFlowConfigId"], (int)edited[1]["workFlowConfigId"]);
                Assert.Equal("Final Checker", (string)edited[1]["workFlowStageName"]);

                // Removing each stage by its workFlowConfigId empties the module. This frees the
                // role, which IsRoleInUsed then reports as 0 before the role is deleted.
                foreach (var stage in edited)
                    Assert.Equal("Workflow stage removed successfully", (string)Api.Post("/api/WorkFlowConfigApi/RemoveWorkflowConfig", new { workFlowConfigId = (int)stage["workFlowConfigId"] }));
                Assert.Empty(Stages());
                Assert.Equal(0, (int)Api.Get("/api/RoleMasterApi/IsRoleInUsed?RoleId=" + Q(roleId)));
            }
            finally
            {
                Api.Get("/api/RoleMasterApi/DeleteRoleById?RoleId=" + Q(roleId) + "&loginUserId=" + Q(Api.Field("1")));
            }
        }

        [Fact]
        public void Workflow_RefusesStagesItCannotRun()
        {
            // Unlike the other endpoints, SendWorkflowConfig answers refusals with a message
            // string instead of a failure. Three sends are refused: an unknown role, a stage 1
            // that returns to stage 1, and a stage with no roles.
            Assert.Equal("Role No Such Role does not exist",
                (string)Api.Post("/api/WorkFlowConfigApi/SendWorkflowConfig", new[] { Stage(1, "Maker", 0, "No Such Role") }));
            Assert.Equal("Stage 1 can only go back to an earlier stage after rejection",
                (string)Api.Post("/api/WorkFlowConfigApi/SendWorkflowConfig", new[] { Stage(1, "Maker", 1, "Administrator") }));
            Assert.Equal("Stage Maker needs at least one role",
                (string)Api.Post("/api/WorkFlowConfigApi/SendWorkflowConfig", new[] { Stage(1, "Maker", 0) }));
            // None of the refused sends stored a stage.
            Assert.Empty(Stages());
            // Removing an id that matches no stage gives a message rather than an error.
            Assert.Equal("Workflow stage not found", (string)Api.Post("/api/WorkFlowConfigApi/RemoveWorkflowConfig", new { workFlowConfigId = -1 }));
        }
    }
}
