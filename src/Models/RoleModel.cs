/*
 * Models roles and their per-module permissions, the audit trail of role changes, and the access
 * flags for a user. RoleModule, FrontendPermissionSnapshot and ModuleModel hold permissions as
 * ints, while RoleAccess and ModuleModel's Is...Selected fields use bools, so values moving
 * between the two need a conversion. RoleModel carries the current permission grid, old and new
 * snapshots, and three edited flags, so one request can state which parts of a role changed.
 */
using System.Collections.Generic;
using System.Web;

namespace LMSBankApi.Models
{
    public class RoleModel
    {
        /// <summary>
        /// roleID is a string while userId is an int, so role ids are compared as text.
        /// </summary>
        public string roleID { get; set; }
        public string roleName { get; set; }
        public string Status { get; set; }

        /// <summary>
        /// isActive is a string here, but ModuleModel.isActive is an int.
        /// </summary>
        public string isActive { get; set; }
        public int userId { get; set; }
        public string msg { get; set; }
        public string CreatedDate { get; set; }
        public string DateCreated { get; set; }

        public string CreatedName { get; set; }
        public bool  IsRoleDisable{ get; set; }
        public List<RoleModule> roleModules { get; set; }
        public int RoleListCount { get; set; }
        /// <summary>
        /// The three edited flags default to false when a request does not set them.
        /// </summary>
        public bool roleNameEdited { get; set; }
        public bool modulePermissionsEdited { get; set; }
        public bool statusEdited { get; set; }
        /// <summary>
        /// The old and new snapshots have the same fields as RoleModule, so matching them by
        /// moduleName gives each permission's before and after value.
        /// </summary>
        public List<FrontendPermissionSnapshot> modulePermissionsOld { get; set; }
        public List<FrontendPermissionSnapshot> modulePermissionsNew { get; set; }
    }



    /// <summary>
    /// Each permission is an int rather than a bool, and nothing here limits its range.
    /// </summary>
    public class RoleModule
    {
        public string moduleName { get; set; }
        public int Add { get; set; }
        public int Edit { get; set; }
        public int View { get; set; }
        public int Delete { get; set; }
        public int Checker { get; set; }
        public int Import { get; set; }
        public int Export { get; set; }
        public int SweepExecute { get; set; }
    }

    public class RoleAuditHistory
    {
        public string RoleName { get; set;}
        public string fieldValue { get; set; }
        public string oldValue { get; set; }
        public string newValue { get; set; }
        public string action { get; set; }
        public string modifiedUser { get; set; }
        public string createdDate { get; set; }
        public string DateCreated { get; set; }
        public int TotalCount { get; set; }
        /// <summary>
        /// diffJson is kept as raw text; nothing in this file parses it.
        /// </summary>
        public string diffJson { get; set; }
    }

    public class FrontendPermissionSnapshot
    {
        public string moduleName { get; set; }
        public int Add { get; set; }
        public int Edit { get; set; }
        public int View { get; set; }
        public int Delete { get; set; }
        public int Checker { get; set; }
        public int Import { get; set; }
        public int Export { get; set; }
        public int SweepExecute { get; set; }
    }

    public class ModuleModel
    {
        public int ModuleId { get; set; }
        public string ModuleName { get; set; }
        public int isActive { get; set; }
        public int Add { get; set; }
        public int Edit { get; set; }
        public int View { get; set; }
        public int Delete { get; set; }
        public int Checker { get; set; }
        public int Import { get; set; }
        public int Export { get; set; }
        public int  SweepExecute { get; set; }

        public bool IsAddSelected { get; set; }
        public bool IsEditSelected { get; set; }
        public bool IsViewSelected { get; set; }
        public bool IsDeleteSelected { get; set; }
        public bool IsCheckerSelected { get; set; }
        public bool IsImportSelected { get; set; }
        public bool IsExportSelected { get; set; }
        public bool IsSweepExecuteSelected { get; set; }
    }

    /// <summary>
    /// RoleAccess reduces permissions to one bool per action. It also adds MappingPriv, which has
    /// no matching column in the module grids.
    /// </summary>
    public class RoleAccess
    {
        public bool AddAccess { get; set; }
        public bool EditAccess { get; set; }
        public bool DeleteAccess { get; set; }
        public bool CheckerAccess { get; set; }
        public bool ViewAccess { get; set; }
        public bool MappingPriv { get; set; }
        public bool AddImportAccess { get; set; }
        public bool AddExportAccess { get; set; }
        public bool SweepExecutionAccess { get; set; }
    }

    /// <summary>
    /// CreatedBy and UpdatedBy are ints here, while PaymentULB holds the same names as strings.
    /// </summary>
    public class RoleCreatedUpdated
    {
        public int CreatedBy { get; set; }
        public int UpdatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string UpdatedDate { get; set; }
        public string UserName { get; set; }

    }



}
