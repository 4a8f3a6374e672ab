/*
 * Exercises the role endpoints of the running host end to end, building each request URL from
 * values passed through Api.Field and then escaped by Q. Save and Module shape the one body that
 * both adds and edits a role: a roleID of "0" adds a role, and an existing id edits that role. The
 * main test takes one role through create, read, list, edit, audit and delete in that order, and
 * every step after the first save uses the id it returned. The other tests read, or try and fail
 * to change, role 1 and the module template.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    public class RoleTests
    {
        /// <summary>
        /// Built once and sent as the loginUserId of the listing and delete calls.
        /// </summary>
        static readonly string AdminId = Api.Field("1");
        /// <summary>
        /// Escapes a value for a query string, so spaces, '+' or '&amp;' inside a field cannot
        /// split or corrupt the URL.
        /// </summary>
        static string Q(string value) { return Uri.EscapeDataString(value); }

        /// <summary>
        /// Posts to CreateRole and returns the parsed reply. A roleId of "0" adds a role, any other
        /// id edits that role, and userId is always 1.
        /// </summary>
        static JToken Save(string roleId, string name, string isActive, params object[] modules)
        {
            return Api.Post("/api/RoleMasterApi/CreateRole", new { roleID = roleId, roleName = name, isActive = isActive, userId = 1, roleModules = modules });
        }

        static object Module(string name, int add, int edit, int view)
        {
            // Only Add, Edit and View vary, and every other right is sent as 0, so asserting those
            // three fields covers the whole grant.
            return new { moduleName = name, Add = add, Edit = edit, View = view, Delete = 0, Checker = 0, Import = 0, Export = 0, SweepExecute = 0 };
        }

        static JToken ListByName(string name)
        {
            // Asks for the first page of ten roles filtered by name alone. Every other filter is
            // sent empty, and CreatedDate is left blank without going through Api.Field.
            return Api.Get("/api/RoleMasterApi/GetRolesWithStatus?loginUserId=" + Q(AdminId) + "&PageNo=" + Q(Api.Field("1"))
                + "&PageSize=" + Q(Api.Field("10")) + "&RoleName=" + Q(Api.Field(name)) + "&Status=" + Q(Api.Field(""))
                + "&CreatedBy=" + Q(Api.Field("")) + "&CreatedDate=&SortOrder=" + Q(Api.Field("")));
        }

        [Fact]
        public void Role_SaveListViewEditDelete()
        {
            // Ticks make the name unique to this run, so each Single() below finds only this role
            // even when earlier runs left roles behind.
            string name = "Maker " + DateTime.Now.Ticks;
            var saved = Save("0", name, "1", Module("Payments", 1, 0, 1));
            Assert.Equal("Role Added Successfully", (string)saved["msg"]);
            string id = (string)saved["roleID"];

            var role = Api.Get("/api/RoleMasterApi/GetRoles?roleId=" + Q(id)).Single();
            Assert.Equal(name, (string)role["roleName"]);
            Assert.Equal("1", (string)role["isActive"]);
            var payments = Api.Get("/api/RoleMasterApi/GetModules?RoleId=" + Q(id)).Single(m => (string)m["ModuleName"] == "Payments");
            Assert.Equal(new[] { 1, 0, 1 }, new[] { (int)payments["Add"], (int)payments["Edit"], (int)payments["View"] });

            var listed = ListByName(name).Single();
            Assert.Equal("Active", (string)listed["isActive"]);
            Assert.Equal("System", (string)listed["CreatedName"]);
            Assert.Equal(1, (int)listed["RoleListCount"]);
            Assert.False((bool)listed["IsRoleDisable"]);

            // The edit renames the role, sets isActive to "0" and changes Payments from add/view
            // to edit/view, so the checks that follow can tell the new values from the old.
            var edited = Save(id, name + " B", "0", Module("Payments", 0, 1, 1));
            Assert.Equal("Role Updated Successfully", (string)edited["msg"]);
            Assert.Equal("0", (string)Api.Get("/api/RoleMasterApi/GetRoles?roleId=" + Q(id)).Single()["isActive"]);
            payments = Api.Get("/api/RoleMasterApi/GetModules?RoleId=" + Q(id)).Single(m => (string)m["ModuleName"] == "Payments");
            Assert.Equal(new[] { 0, 1, 1 }, new[] { (int)payments["Add"], (int)payments["Edit"], (int)payments["View"] });
            // One create and one edit give exactly two audit rows, and the second must carry an
            // UpdatedDate.
            var dates = Api.Get("/api/RoleMasterApi/GetCreatedNUpatedDateOfRoleMaster?RoleId=" + Q(id));
            Assert.Equal(2, dates.Count());
            Assert.All(dates, d => Assert.Equal("System Administrator", (string)d["UserName"]));
            Assert.NotNull((string)dates[1]["UpdatedDate"]);

            Assert.Equal(0, (int)Api.Get("/api/RoleMasterApi/IsRoleInUsed?RoleId=" + Q(id)));
            Assert.Equal("Role Deleted Successful.", (string)Api.Get("/api/RoleMasterApi/DeleteRoleById?RoleId=" + Q(id) + "&loginUserId=" + Q(AdminId)));
            Assert.Empty(Api.Get("/api/RoleMasterApi/GetRoles?roleId=" + Q(id)));
        }

        [Fact]
        public void DuplicateRoleName_IsFoundAndRefused()
        {
            // The check answers 1 for " administrator " even with its spaces and lower case, but
            // answers 0 when RoleId is 1, the role that owns the name, so a role may keep its own
            // name.
            Assert.Equal(1, (int)Api.Get("/api/RoleMasterApi/fnIsRoleNameDuplicate?RoleName=" + Q(Api.Field(" administrator ")) + "&RoleId=" + Q(Api.Field("0"))));
            Assert.Equal(0, (int)Api.Get("/api/RoleMasterApi/fnIsRoleNameDuplicate?RoleName=" + Q(Api.Field("Administrator")) + "&RoleId=" + Q(Api.Field("1"))));
            // Saving another role named "ADMINISTRATOR" must end in an HttpRequestException, and
            // afterwards the roleId 0 listing still holds exactly one role by that name in any
            // case.
            Assert.Throws<HttpRequestException>(() => Save("0", "ADMINISTRATOR", "1"));
            Assert.Single(Api.Get("/api/RoleMasterApi/GetRoles?roleId=" + Q(Api.Field("0"))), r => ((string)r["roleName"]).ToUpper() == "ADMINISTRATOR");
        }

        [Fact]
        public void RoleInUse_CannotBeDeleted()
        {
            Assert.Equal(1, (int)Api.Get("/api/RoleMasterApi/IsRoleInUsed?RoleId=" + Q(Api.Field("1"))));
            // Api.Send returns the raw response, so the status code can be read: deleting role 1,
            // which is in use, answers 500 and the role is still there.
            var response = Api.Send(HttpMethod.Get, "/api/RoleMasterApi/DeleteRoleById?RoleId=" + Q(Api.Field("1")) + "&loginUserId=" + Q(AdminId), Api.AdminToken);
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Single(Api.Get("/api/RoleMasterApi/GetRoles?roleId=" + Q(Api.Field("1"))));
        }

        [Fact]
        public void NewRoleTemplate_ListsEveryModuleWithNothingGranted()
        {
            // RoleId 0 gives the template a new role starts from: it must include "Role Master",
            // and no module may arrive with Add or View already selected.
            var modules = Api.Get("/api/RoleMasterApi/GetModules?RoleId=" + Q(Api.Field("0")));
            Assert.Contains(modules, m => (string)m["ModuleName"] == "Role Master");
            Assert.All(modules, m => Assert.False((bool)m["IsAddSelected"] || (bool)m["IsViewSelected"]));
        }

        [Fact]
        public void RolePrivileges_GiveTheUsersAccessToAPage()
        {
            var access = Api.Get("/api/RoleMasterApi/GetRolePrivillages?userId=" + Q(AdminId) + "&pageName=Role%20Master").Single();
            Assert.True((bool)access["AddAccess"] && (bool)access["ViewAccess"] && (bool)access["CheckerAccess"]);
            Assert.True((bool)access["MappingPriv"]);
            // An unknown page name yields no rows rather than a row with every right off.
            Assert.Empty(Api.Get("/api/RoleMasterApi/GetRolePrivillages?userId=" + Q(AdminId) + "&pageName=NoSuchPage"));
        }
    }
}
