/*
 * Role administration against Oracle stored procedures: creating and updating roles with their
 * per-module permission flags, listing and paging roles, loading a role's modules, reading a
 * user's page access, deleting roles, and checking whether a role is in use or its name is a
 * duplicate. Ids and filters arrive as encrypted strings. Each method decrypts them, binds them to
 * a fresh OracleCommand, hands that command to ClsOracleDataBase, and re-encrypts any role id it
 * returns. Each method logs its steps through CommanCls.informationLog. Exceptions reach the
 * caller, except the decryption attempts that CreateRole swallows.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace LMSBankApi.OracleServices
{
    public class RoleOrclBAl
    {
        /// <summary>
        /// Shared helper that every method uses to decrypt incoming ids and filters, and to encrypt
        /// or decrypt values going to or coming from the database. Some methods also create local
        /// clsEncr instances for the same kind of calls.
        /// </summary>
        clsEncr encryptDecrypt = new clsEncr();
        /// <summary>
        /// Command held as a field. Each method assigns a new OracleCommand before adding
        /// parameters, because adding the same parameter names to an earlier command would leave
        /// the old parameters in its collection.
        /// </summary>
        OracleCommand cmd;
        private RoleModel _objRole;

        /// <summary>
        /// Saves a role through UDPInsertUpdateRole, then sends one UDPInsertUpdateRoleModule call
        /// for each entry in roleModules, using the id the first procedure returned. The same
        /// objrole instance comes back with msg set and roleID replaced by the encrypted saved id.
        /// </summary>
        public RoleModel CreateRole(RoleModel objrole)
        {
            clsEncr encrypt = new clsEncr();
            clsEncr decrypt = new clsEncr();
            string successMsg = "";
            try
            {
                CommanCls.informationLog("RoleOrclBAl", "CreateRole", " Function start to Create/Update Role", "Step 2");
                cmd = new OracleCommand();
                int roleId = 0;
                // The incoming id may be plain, encrypted once or encrypted twice. The first
                // decrypt removes one layer, and a second runs only when the result is still not
                // numeric. A failed decrypt is swallowed, so the value stays as it was. If nothing
                // parses, a numeric raw roleID is used directly: "12" that fails to decrypt stays
                // "12" and parses to 12. Anything else leaves roleId at 0, which is what the
                // procedure receives.
                if (!string.IsNullOrEmpty(objrole.roleID) && objrole.roleID != "0")
                {
                    string roleIdstring = objrole.roleID;
                    try
                    {
                        roleIdstring = encryptDecrypt.DecryptStringAES(roleIdstring);
                    }
                    catch
                    {

                    }
                    if (!CommanCls.Numeric(roleIdstring))
                    {
                        try
                        {
                            roleIdstring = encryptDecrypt.DecryptStringAES(roleIdstring);
                        }
                        catch
                        {

                        }
                    }
                    if (!int.TryParse(roleIdstring, out roleId) && CommanCls.Numeric(objrole.roleID))
                    {
                        Int32.TryParse(objrole.roleID, out roleId);
                    }
                }
                cmd.Parameters.Add("v_roleID", OracleDbType.Int32).Value = roleId;
                cmd.Parameters.Add("v_roleName", OracleDbType.Varchar2).Value = objrole.roleName;
                // An isActive value that CommanCls.Numeric rejects is sent as 0, so
                // Convert.ToInt32 is never reached with text it cannot parse.
                cmd.Parameters.Add("v_isActive", OracleDbType.Int32).Value = CommanCls.Numeric(objrole.isActive) ? Convert.ToInt32(objrole.isActive) : 0;
                cmd.Parameters.Add("v_createdBy", OracleDbType.Int32).Value = objrole.userId;
                // Output cursor whose first row carries the saved role's id, read below as
                // currentId and as column 0.
                cmd.Parameters.Add("v_CurrentRoleId", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("RoleOrclBAl", "CreateRole", " SP UDPInsertUpdateRole Exe", "Step 3");
                // The result is read from row 0 of Tables[0], so the procedure must return at
                // least one row or the indexing below throws.
                DataSet ds = ClsOracleDataBase.GetDataSet("UDPInsertUpdateRole", cmd);
                // The message depends on the incoming roleID text, not on the parsed id, so only
                // the literal "0" gives the added message.
                if (objrole.roleID == "0")
                {
                    objrole.msg = "Role Added Successfully";
                }
                else
                {
                    objrole.msg = "Role Updated Successfully";
                }
                // roleID is overwritten with the encrypted currentId, or with an empty string when
                // that column is empty. The caller therefore gets the id back in the encrypted
                // form the other methods decrypt.
                objrole.roleID = ds.Tables[0].Rows[0]["currentId"].ToString() == "" ? "" : encrypt.EncryptStringAES(ds.Tables[0].Rows[0]["currentId"].ToString());
                bool isModuleExist = objrole.roleModules != null && objrole.roleModules.Count > 0;
                string vFlag = "";

                int currentRoleId = 0;
                if (ds.Tables.Count > 0)
                {
                    // Column 0 of the first result row becomes the role id that every module row
                    // below is linked to.
                    currentRoleId = Convert.ToInt32(ds.Tables[0].Rows[0][0]);
                }
                else {
                    currentRoleId = Convert.ToInt32(objrole.roleID);
                }
                if (currentRoleId < 0) {
                    currentRoleId = Convert.ToInt32(objrole.roleID);
                }
                bool Isinsert = (roleId == 0);

                DataTable dt = null;
                if (isModuleExist)
                {
                    for (int i = 0; i < objrole.roleModules.Count; i++)
                    {
                        // A new command for each module means each call carries only its own
                        // twelve parameters.
                        cmd = new OracleCommand();
                        cmd.Parameters.Add("v_moduleName", OracleDbType.Varchar2).Value = objrole.roleModules[i].moduleName;
                        cmd.Parameters.Add("v_add", OracleDbType.Int32).Value = objrole.roleModules[i].Add;
                        cmd.Parameters.Add("v_edit", OracleDbType.Int32).Value = objrole.roleModules[i].Edit;
                        cmd.Parameters.Add("v_view", OracleDbType.Int32).Value = objrole.roleModules[i].View;
                        cmd.Parameters.Add("v_delete", OracleDbType.Int32).Value = objrole.roleModules[i].Delete;
                        cmd.Parameters.Add("v_checker", OracleDbType.Int32).Value = objrole.roleModules[i].Checker;
                        cmd.Parameters.Add("v_Import", OracleDbType.Int32).Value = objrole.roleModules[i].Import;
                        cmd.Parameters.Add("v_Export", OracleDbType.Int32).Value = objrole.roleModules[i].Export;
                        cmd.Parameters.Add("v_SweepExecute", OracleDbType.Int32).Value = objrole.roleModules[i].SweepExecute;
                        // Module rows are written against the id returned by UDPInsertUpdateRole,
                        // not the parsed incoming id, which is 0 when none was supplied.
                        cmd.Parameters.Add("v_roleId", OracleDbType.Int32).Value = currentRoleId;
                        cmd.Parameters.Add("v_createdBy", OracleDbType.Int32).Value = objrole.userId;
                        cmd.Parameters.Add("v_vflag", OracleDbType.Varchar2).Value = vFlag;
                        CommanCls.informationLog("RoleOrclBAl", "CreateRole", " SP UDPInsertUpdateRoleModule Exe", "Step 3a");
                        // Module calls run one after another, and the returned DataSet is not
                        // read. An exception on one module stops the loop, so later entries in
                        // roleModules are not sent.
                        ClsOracleDataBase.GetDataSet("UDPInsertUpdateRoleModule", cmd);
                    }
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            CommanCls.informationLog("RoleOrclBAl", "CreateRole", " Return RoleModel object", "Step 4 End");
            return objrole;
        }

        /// <summary>
        /// Decrypts roleId, passes it to UDPGetRoles as an Int32, and maps each row to a RoleModel
        /// with only roleID, roleName and isActive filled. A decrypted value that is not a whole
        /// number makes Convert.ToInt32 throw before any database call.
        /// </summary>
        public List<RoleModel> GetRoles(string roleId)
        {
            clsEncr encrypt = new clsEncr();
            DataTable dt;
            List<RoleModel> lstrole = new List<RoleModel>();
            try
            {
                CommanCls.informationLog("RoleOrclBAl", "GetRoles", " Function start to Get Roles", "Step 2");
                roleId= encryptDecrypt.DecryptStringAES(roleId);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_roleId", OracleDbType.Int32).Value = Convert.ToInt32(roleId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("RoleOrclBAl", "GetRoles", " SP UDPGetRoles Exe", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("UDPGetRoles", cmd, "");
                foreach (DataRow dRow in dt.Rows)
                {
                    RoleModel objRole = new RoleModel();
                    // Ids go back out encrypted with EncryptStringAES, the form the other methods
                    // decrypt on the way in. An empty roleId column stays empty.
                    objRole.roleID = dRow["roleId"].ToString() == "" ? "" : encrypt.EncryptStringAES(dRow["roleId"].ToString());
                    objRole.roleName = dRow["roleName"].ToString();
                    // Anything other than the exact text "1" is returned as "0", including a null
                    // column, which reads as "".
                    objRole.isActive = dRow["isActive"].ToString()=="1"?"1":"0";
                    lstrole.Add(objRole);
                }
                CommanCls.informationLog("RoleOrclBAl", "GetRoles", " Return List<RoleModel> object", "Step 4 End");
                return lstrole;
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Decrypts every string filter, binds the filters to UDPGetRolesWithStatus and reads two
        /// results: the matching role rows, and a row holding a count. CreatedDate is bound as
        /// given, without decryption.
        /// </summary>
        public List<RoleModel> GetRolesWithStatus(string loginUserId,string PageNo, string PageSize, string RoleName,string Status, string CreatedBy, DateTime? CreatedDate,string SortOrder)
        {
             clsEncr decrypt;
            try
            {
                CommanCls.informationLog("RoleOrclBAl", "GetRolesWithStatus", " Decrypt the Parameter Values", "Step 2");
                decrypt = new clsEncr();
                loginUserId = decrypt.DecryptStringAES(loginUserId);
                PageNo = decrypt.DecryptStringAES(PageNo);
                PageSize = decrypt.DecryptStringAES(PageSize);
                RoleName = decrypt.DecryptStringAES(RoleName);
                Status = decrypt.DecryptStringAES(Status);
                CreatedBy = decrypt.DecryptStringAES(CreatedBy);
                SortOrder = decrypt.DecryptStringAES(SortOrder);
                List<RoleModel> _objRoles = new List<RoleModel>();

                cmd = new OracleCommand();
                // After decryption an empty string means no value. loginUserId becomes 0 and the
                // other string filters are bound as null. PageNo and PageSize are bound as strings
                // to Int32 parameters.
                cmd.Parameters.Add("v_loginUserId", OracleDbType.Int32).Value = loginUserId == "" ? 0 :  Convert.ToInt32(loginUserId);
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = PageNo == "" ? null : PageNo;
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = PageSize == "" ? null : PageSize;
                cmd.Parameters.Add("v_RoleName", OracleDbType.Varchar2).Value = RoleName == "" ? null : RoleName;
                cmd.Parameters.Add("v_Status", OracleDbType.Varchar2).Value = Status == "" ? null : Status;
                // The creator filter is encrypted with Encrypt, the counterpart of the Decrypt
                // applied to FirstName below, so it is compared in stored form rather than as
                // plain text.
                cmd.Parameters.Add("v_CreatedBy", OracleDbType.Varchar2).Value = CreatedBy == "" ? null : encryptDecrypt.Encrypt(CreatedBy);
                cmd.Parameters.Add("v_CreatedDate", OracleDbType.Date).Value = CreatedDate;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = SortOrder == "" ? null : SortOrder;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("RoleOrclBAl", "GetRolesWithStatus", " SP UDPGetRolesWithStatus Exe", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("UDPGetRolesWithStatus", cmd);
                // Both tables are indexed before the row check, so the procedure must return two
                // results even when no role matches.
                DataTable dt = ds.Tables[0];
                DataTable dt1 = ds.Tables[1];
                if (dt.Rows.Count > 0)
                {
                    // Every role gets the same RoleListCount, taken from the first row of the
                    // second table. When the first table is empty, an empty list is returned and
                    // the count is never read.
                    _objRoles = (from DataRow dr in dt.Rows
                                 select new RoleModel()
                                 {
                                     // sortdate feeds two strings: a yyyy-MM-dd date, and a
                                     // dd-MM-yyyy hh:mm tt value on a 12-hour clock whose AM/PM
                                     // designator follows the current culture. IsRoleDisable is
                                     // true when UserRoleCount is above 0.
                                     roleID = dr["roleId"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["roleId"].ToString()),
                                     roleName = dr["roleName"].ToString(),
                                     isActive = dr["vActive"].ToString(),
                                     CreatedName = encryptDecrypt.Decrypt(dr["FirstName"].ToString()),
                                     DateCreated = Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd"),
                                     CreatedDate = Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt"),
                                     IsRoleDisable = (Convert.ToInt32(dr["UserRoleCount"]) > 0),
                                     RoleListCount = Convert.ToInt32(dt1.Rows[0]["count"].ToString())
                                 }).ToList();


                }
                CommanCls.informationLog("RoleOrclBAl", "GetRolesWithStatus", " Return List<RoleModel> object", "Step 4 End");
                return _objRoles;
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Loads the module list for a role from UDPGetRolesModule. When the decrypted roleId is
        /// "0", every module comes back with all flags at 0 and unselected, and the permission
        /// columns are ignored. Any other id copies each permission column as 0 or 1 and sets the
        /// matching selection flag.
        /// </summary>
        public List<ModuleModel> GetModules(string roleId)
        {
            DataTable dt;
            List<ModuleModel> lstModule = new List<ModuleModel>();
            try
            {
                CommanCls.informationLog("RoleOrclBAl", "GetModules", " Function start to Get Modules by RoleId", "Step 2");
                roleId=encryptDecrypt.DecryptStringAES(roleId);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_RoleId", OracleDbType.Int32).Value = Convert.ToInt32(roleId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("RoleOrclBAl", "GetModules", " SP UDPGetRolesModule Exe", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("UDPGetRolesModule", cmd, "");
                // The comparison uses the decrypted text, so only exactly "0" takes the
                // blank-template branch. A value such as "00" would take the else branch.
                if (roleId == "0")
                {
                    foreach (DataRow dRow in dt.Rows)
                    {
                        ModuleModel objmoduleModel = new ModuleModel();
                        objmoduleModel.ModuleId = Convert.ToInt32(dRow["moduleID"].ToString());
                        objmoduleModel.ModuleName = dRow["moduleName"].ToString();
                        // Checker and IsCheckerSelected are not assigned in this branch and keep
                        // the defaults ModuleModel gives them.
                        objmoduleModel.Add = 0;
                        objmoduleModel.Edit = 0;
                        objmoduleModel.View = 0;
                        objmoduleModel.Delete = 0;
                        objmoduleModel.Import = 0;
                        objmoduleModel.Export = 0;
                        objmoduleModel.SweepExecute = 0;
                        objmoduleModel.IsAddSelected = false;
                        objmoduleModel.IsEditSelected = false;
                        objmoduleModel.IsViewSelected = false;
                        objmoduleModel.IsDeleteSelected = false;
                        objmoduleModel.IsImportSelected = false;
                        objmoduleModel.IsExportSelected = false;
                        objmoduleModel.IsSweepExecuteSelected = false;
                        lstModule.Add(objmoduleModel);
                    }
                }
                else
                {
                    foreach (DataRow dRow in dt.Rows)
                    {
                        ModuleModel objmoduleModel = new ModuleModel();
                        objmoduleModel.ModuleId = Convert.ToInt32(dRow["moduleID"].ToString());
                        objmoduleModel.ModuleName = dRow["moduleName"].ToString();
                        // Each flag is 1 only when the column text is exactly "1". A 0, a null or
                        // any other value becomes 0. For example, a view_ of "1" gives View = 1,
                        // and below that IsViewSelected = true.
                        objmoduleModel.Add = Convert.ToInt32(dRow["add_"].ToString() == "1" ? "1" : "0");
                        objmoduleModel.Edit = Convert.ToInt32(dRow["edit"].ToString() == "1" ? "1" : "0");
                        objmoduleModel.View = Convert.ToInt32(dRow["view_"].ToString() == "1" ? "1" : "0");
                        objmoduleModel.Delete = Convert.ToInt32(dRow["Delete_"].ToString() == "1" ? "1" : "0");
                        objmoduleModel.Checker = Convert.ToInt32(dRow["checker"].ToString() == "1" ? "1" : "0");
                        objmoduleModel.Import = Convert.ToInt32(dRow["Import"].ToString() == "1" ? "1" : "0");
                        objmoduleModel.Export = Convert.ToInt32(dRow["Export"].ToString() == "1" ? "1" : "0");
                        objmoduleModel.SweepExecute = Convert.ToInt32(dRow["SweepExecute"].ToString() == "1" ? "1" : "0");
                        // Each selection flag mirrors its numeric flag, so the two stay in step: 1
                        // gives true and 0 gives false.
                        if (objmoduleModel.Add == 1)
                        {
                            objmoduleModel.IsAddSelected = true;
                        }
                        else
                        {
                            objmoduleModel.IsAddSelected = false;
                        }
                        if (objmoduleModel.Edit == 1)
                        {
                            objmoduleModel.IsEditSelected = true;
                        }
                        else
                        {
                            objmoduleModel.IsEditSelected = false;
                        }
                        if (objmoduleModel.View == 1)
                        {
                            objmoduleModel.IsViewSelected = true;
                        }
                        else
                        {
                            objmoduleModel.IsViewSelected = false;
                        }
                        if (objmoduleModel.Delete == 1)
                        {
                            objmoduleModel.IsDeleteSelected = true;
                        }
                        else
                        {
                            objmoduleModel.IsDeleteSelected = false;
                        }

                        if (objmoduleModel.Checker == 1)
                        {
                            objmoduleModel.IsCheckerSelected = true;
                        }
                        else
                        {
                            objmoduleModel.IsCheckerSelected = false;
                        }
                        if (objmoduleModel.Import == 1)
                        {
                            objmoduleModel.IsImportSelected = true;
                        }
                        else
                        {
                            objmoduleModel.IsImportSelected = false;
                        }
                        if (objmoduleModel.Export == 1)
                        {
                            objmoduleModel.IsExportSelected = true;
                        }
                        else
                        {
                            objmoduleModel.IsExportSelected = false;
                        }
                        if (objmoduleModel.SweepExecute == 1)
                        {
                            objmoduleModel.IsSweepExecuteSelected = true;
                        }
                        else
                        {
                            objmoduleModel.IsSweepExecuteSelected = false;
                        }

                        lstModule.Add(objmoduleModel);
                    }

                }
                CommanCls.informationLog("RoleOrclBAl", "GetModules", " Return List<ModuleModel> object", "Step 4 End");
                return lstModule;
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Returns one RoleAccess per row that UDPGetRoleAccess gives for the user and page name,
        /// with each permission column turned into a bool.
        /// </summary>
        public List<RoleAccess> GetRolePrivillages(string userId, string pageName)
        {
            DataTable dt;
            List<RoleAccess> lstAccess = new List<RoleAccess>();
            try
            {
                CommanCls.informationLog("RoleOrclBAl", "GetRolePrivillages", " Function start to Get Role Privillages", "Step 2");
                // Uses the same one- or two-layer decryption as CreateRole, but with no catch, so
                // a failed decrypt propagates. The result is bound as a string to the Int32
                // parameter.
                string decUserid= encryptDecrypt.DecryptStringAES(userId);
                if (!CommanCls.Numeric(decUserid))
                {
                    decUserid = encryptDecrypt.DecryptStringAES(decUserid);
                }
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = decUserid;
                cmd.Parameters.Add("v_pageName", OracleDbType.Varchar2).Value = pageName;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("RoleOrclBAl", "GetRolePrivillages", " SP UDPGetRoleAccess Exe", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("UDPGetRoleAccess", cmd, "");
                foreach (DataRow dRow in dt.Rows)
                {
                    RoleAccess objRoleAccess = new RoleAccess();
                    // Convert.ToBoolean turns a nonzero number into true and zero into false, and
                    // throws on DBNull, so every permission column must be non-null.
                    objRoleAccess.AddAccess = Convert.ToBoolean(dRow["add_"]);
                    objRoleAccess.EditAccess = Convert.ToBoolean(dRow["edit"]);
                    objRoleAccess.DeleteAccess = Convert.ToBoolean(dRow["Delete_"]);
                    objRoleAccess.CheckerAccess = Convert.ToBoolean(dRow["checker"]);
                    objRoleAccess.ViewAccess = Convert.ToBoolean(dRow["view_"]);
                    objRoleAccess.AddImportAccess = Convert.ToBoolean(dRow["Import"]);
                    objRoleAccess.AddExportAccess = Convert.ToBoolean(dRow["EXPORT"]);
                    objRoleAccess.SweepExecutionAccess = Convert.ToBoolean(dRow["SweepExecute"]);
                    // MappingPriv is true only when UserType reads exactly "2".
                    if (dRow["UserType"].ToString() == "2")
                    {
                        objRoleAccess.MappingPriv = true;
                    }
                    else
                    {
                        objRoleAccess.MappingPriv = false;
                    }
                    lstAccess.Add(objRoleAccess);
                }
                CommanCls.informationLog("RoleOrclBAl", "GetRolePrivillages", " Return List<RoleAccess> object", "Step 4 End");
                return lstAccess;
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Decrypts both ids and runs UDPDELETEROLEBYID, ignoring its scalar result. The fixed
        /// success text is returned whenever no exception occurs. A failure reaches the caller as
        /// an exception, never as a different message.
        /// </summary>
        public string DeleteRoleById(string id, string loginUserId)
        {
            string returnMssg = string.Empty;
            cmd = new OracleCommand();
            try
            {
                CommanCls.informationLog("RoleOrclBAl", "DeleteRoleById", " Function start to Delete Role by Id", "Step 2");
                id = encryptDecrypt.DecryptStringAES(id);
                loginUserId= encryptDecrypt.DecryptStringAES(loginUserId);
                cmd.Parameters.Add("v_roleId", OracleDbType.Int32).Value = Convert.ToInt32(id);
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(loginUserId);
                CommanCls.informationLog("RoleOrclBAl", "DeleteRoleById", " SP UDPDELETEROLEBYID Exe", "Step 3");
                ClsOracleDataBase.ExecuteScalar("UDPDELETEROLEBYID", cmd);
                returnMssg = "Role Deleted Successful.";
                CommanCls.informationLog("RoleOrclBAl", "DeleteRoleById", " Return message string", "Step 4 End");
                return returnMssg;
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Returns the scalar from UDPIsRoleInUsed, as an int, for the decrypted role id. A null
        /// scalar becomes 0 through Convert.ToInt32, while a DBNull would make that conversion
        /// throw.
        /// </summary>
        public int IsRoleInUsed(string id)
        {
            cmd = new OracleCommand();
            try
            {
                CommanCls.informationLog("RoleOrclBAl", "IsRoleInUsed", " Function start to check Is Role In Used", "Step 2");
                id = encryptDecrypt.DecryptStringAES(id);
                cmd.Parameters.Add("v_roleId", OracleDbType.Int32).Value = Convert.ToInt32(id);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("RoleOrclBAl", "IsRoleInUsed", " SP UDPIsRoleInUsed Exe", "Step 3 End");
                return Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPIsRoleInUsed", cmd));
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }


        /// <summary>
        /// Trims and upper-cases the decrypted name before binding, so " admin " and "Admin" both
        /// arrive as "ADMIN". The decrypted role id is sent alongside it. The scalar result is
        /// converted to int the same way as in IsRoleInUsed.
        /// </summary>
        public int IsRoleNameDuplicate(string RoleName,string RoleId)
        {
            cmd = new OracleCommand();
            try
            {
                CommanCls.informationLog("RoleOrclBAl", "IsRoleNameDuplicate", " Function start to check Is Role Name Duplicate", "Step 2");
                RoleName = encryptDecrypt.DecryptStringAES(RoleName);
                RoleId = encryptDecrypt.DecryptStringAES(RoleId);
                cmd.Parameters.Add("v_rolename", OracleDbType.Varchar2).Value = RoleName.Trim().ToUpper();
                cmd.Parameters.Add("v_roleId", OracleDbType.Int32).Value = Convert.ToInt32(RoleId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("RoleOrclBAl", "IsRoleNameDuplicate", " SP UDPIsRoleNameDuplicate Exe", "Step 3 End");
                return Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPIsRoleNameDuplicate", cmd));
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }
        /// <summary>
        /// Builds up to two entries. One comes from the first result, with a name and createDate.
        /// The other comes from the second result, with a name and updatedDate. Each is added only
        /// when its table has rows, so if the first table is empty the update entry sits at index
        /// 0. Entries are told apart by which date is set, not by position.
        /// </summary>
        public List<RoleCreatedUpdated> GetCreatedNUpatedDateOfRoleMaster(string RoleId)
        {
            DataSet ds;
            List<RoleCreatedUpdated> _objRoleCreatedUpdatedData = new List<RoleCreatedUpdated>();
            try
            {
                CommanCls.informationLog("RoleOrclBAl", "GetCreatedNUpatedDateOfRoleMaster", " Function start to Get Created and Updated Date of Role Master", "Step 2");
                RoleId = encryptDecrypt.DecryptStringAES(RoleId);
                cmd = new OracleCommand();
                // A decrypted id that is not a whole number makes Convert.ToInt32 throw here,
                // before the procedure runs.
                cmd.Parameters.Add("v_RoleId", OracleDbType.Int32).Value = Convert.ToInt32(RoleId);
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("RoleOrclBAl", "GetCreatedNUpatedDateOfRoleMaster", " SP GetCreatedNUpatedDateOfRoleMaster Exe", "Step 3");
                ds = ClsOracleDataBase.GetDataSet("GetCreatedNUpatedDateOfRoleMaster", cmd);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // Only row 0 of each table is read. First and last name are each passed
                    // through Decrypt and joined with a single space.
                    _objRoleCreatedUpdatedData.Add(new RoleCreatedUpdated()
                    {
                        UserName = encryptDecrypt.Decrypt(ds.Tables[0].Rows[0]["FirstName"].ToString()) + " " + encryptDecrypt.Decrypt(ds.Tables[0].Rows[0]["LastName"].ToString()),
                        CreatedDate = ds.Tables[0].Rows[0]["createDate"].ToString()
                    }
                        );
                }
                if (ds.Tables[1].Rows.Count > 0)
                {
                    _objRoleCreatedUpdatedData.Add(new RoleCreatedUpdated()
                    {
                        UserName = encryptDecrypt.Decrypt(ds.Tables[1].Rows[0]["FirstName"].ToString()) + " " + encryptDecrypt.Decrypt(ds.Tables[1].Rows[0]["LastName"].ToString()),
                        UpdatedDate = ds.Tables[1].Rows[0]["updatedDate"].ToString()
                    }
                   );
                }
                CommanCls.informationLog("RoleOrclBAl", "GetCreatedNUpatedDateOfRoleMaster", " Return List<RoleCreatedUpdated> object", "Step 4 End");
                return _objRoleCreatedUpdatedData;
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }
    }
}
