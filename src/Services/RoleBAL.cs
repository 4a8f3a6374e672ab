/*
 * Manages roles and their per-module permissions by calling stored procedures through clsDatabase,
 * each with a fresh SqlCommand that carries its parameters. Saving a role takes several calls in a
 * set order: upsert the role, upsert each submitted module, read back the role's modules, then
 * send zeroed flags for the modules that were not submitted. The read methods turn result rows
 * into models: role ids are AES-encrypted with clsEncr, and bit columns that read as "True" become
 * 1 or "1". Most methods reassign the shared cmd field, so concurrent calls on one instance would
 * overwrite each other's command. Exceptions propagate to the caller.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;



namespace LMSBankApi.Services
{
    public class RoleBAL
    {

        /// <summary>
        /// Each method that uses this field overwrites it with a new command, so no parameters
        /// carry over between calls; GetCreatedNUpatedDateOfRoleMaster declares a local command
        /// instead.
        /// </summary>
        SqlCommand cmd;
        RoleModel _objRole;
        /// <summary>
        /// Saves the role and then reconciles its module permissions, so every module known for the
        /// role ends up with the submitted flags or with all flags set to 0. Returns the same
        /// object it was given, with msg and roleID filled in from the procedure's output
        /// parameters.
        /// </summary>
        public RoleModel CreateRole(RoleModel objrole)
        {

            clsEncr encObj = new clsEncr();
            string vflag = "";
            try
            {
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@roleID", objrole.roleID);
                cmd.Parameters.AddWithValue("@roleName", objrole.roleName);
                cmd.Parameters.AddWithValue("@isActive", objrole.isActive);
                cmd.Parameters.AddWithValue("@createdBy", objrole.userId);
                // Both output parameters are read from cmd after GetDataSet returns, so this
                // command must still be the one in cmd at that point.
                cmd.Parameters.Add("@Message", SqlDbType.VarChar, 200);
                cmd.Parameters["@Message"].Direction = ParameterDirection.Output;
                cmd.Parameters.Add("@CurrentRoleId", SqlDbType.Int, 100);
                cmd.Parameters["@CurrentRoleId"].Direction = ParameterDirection.Output;
                DataSet ds = clsDatabase.GetDataSet("UDPInsertUpdateRole", cmd);
                objrole.msg = Convert.ToString(cmd.Parameters["@Message"].Value);
                // roleID comes back as a string. It is parsed to an int below only when the
                // procedure returns no result table, or returns a negative id.
                objrole.roleID = Convert.ToString(cmd.Parameters["@CurrentRoleId"].Value);
                // An empty module list sends "delete" as vflag. The first loop below then does
                // nothing, and every module read back for the role is sent with zero flags and
                // this "delete" flag.
                if (objrole.roleModules.Count == 0)
                {
                    vflag = "delete";

                }
                else
                {
                    vflag = "";
                }

                // The first cell of the first result table takes priority over the output
                // parameter. For example, a returned -1 with CurrentRoleId 7 gives roleID 7, while
                // a returned 12 is used as is. An empty first table would throw on Rows[0].
                int roleID;
                if (ds.Tables.Count > 0)
                {
                    roleID = Convert.ToInt32(ds.Tables[0].Rows[0][0]);
                }
                else
                {
                    roleID = Convert.ToInt32(objrole.roleID);
                }



                if (roleID < 0)
                {
                    roleID = Convert.ToInt32(objrole.roleID);
                }
                // Sends one insert-or-update call per submitted module, with that module's six
                // flags and the resolved roleID.
                for (int i = 0; i < objrole.roleModules.Count; i++)
                {
                    cmd = new SqlCommand();
                    cmd.Parameters.AddWithValue("@moduleName", objrole.roleModules[i].moduleName);
                    cmd.Parameters.AddWithValue("@add", objrole.roleModules[i].Add);
                    cmd.Parameters.AddWithValue("@edit", objrole.roleModules[i].Edit);
                    cmd.Parameters.AddWithValue("@view", objrole.roleModules[i].View);
                    cmd.Parameters.AddWithValue("@delete", objrole.roleModules[i].Delete);
                    cmd.Parameters.AddWithValue("@checker", objrole.roleModules[i].Checker);
                    cmd.Parameters.AddWithValue("@Import", objrole.roleModules[i].Import);
                    cmd.Parameters.AddWithValue("@roleId", roleID);
                    cmd.Parameters.AddWithValue("@createdBy", objrole.userId);
                    cmd.Parameters.AddWithValue("@vflag", vflag);

                    clsDatabase.GetDataSet("UDPInsertUpdateRoleModule", cmd);

                }

                // Reads the role's module list after the upserts, so that modules the caller left
                // out can be found.
                DataTable dtModule = new DataTable();
                SqlCommand cmdmodule = new SqlCommand();
                cmdmodule.Parameters.AddWithValue("@RoleId", roleID);
                DataSet dsmodule = clsDatabase.GetDataSet("UDPGetRoleModule", cmdmodule);
                dtModule = dsmodule.Tables[0];

                // Removes each row whose moduleName matches a submitted module, so only the
                // omitted modules remain. For example, submitting A against rows A, B and C leaves
                // B and C.
                for (int i = 0; i < objrole.roleModules.Count; i++)
                {
                    // Runs backward because Delete followed by AcceptChanges removes the row from
                    // the collection, and a forward index would skip the row that shifts into its
                    // place.
                    for (int j = dtModule.Rows.Count - 1; j >= 0; j--)
                    {

                        string oldModelName = objrole.roleModules[i].moduleName;
                        if (oldModelName.ToString() == dtModule.Rows[j]["moduleName"].ToString())
                        {
                            dtModule.Rows[j].Delete();
                            dtModule.Rows[j].AcceptChanges();
                        }
                    }
                }



                // Each remaining module is saved with every flag set to 0, which clears the
                // permissions the request left out rather than keeping the old ones.
                for (int d = 0; d < dtModule.Rows.Count; d++)
                {
                    cmd = new SqlCommand();
                    cmd.Parameters.AddWithValue("@moduleName", dtModule.Rows[d]["moduleName"]);
                    cmd.Parameters.AddWithValue("@add", 0);
                    cmd.Parameters.AddWithValue("@edit", 0);
                    cmd.Parameters.AddWithValue("@view", 0);
                    cmd.Parameters.AddWithValue("@delete", 0);
                    cmd.Parameters.AddWithValue("@checker", 0);
                    cmd.Parameters.AddWithValue("@Import", 0);
                    cmd.Parameters.AddWithValue("@roleId", roleID);
                    cmd.Parameters.AddWithValue("@createdBy", objrole.userId);
                    cmd.Parameters.AddWithValue("@vflag", vflag);

                    clsDatabase.GetDataSet("UDPInsertUpdateRoleModule", cmd);

                }

            }
            catch (Exception)
            {
                // A bare throw passes the original exception and its stack trace up unchanged.
                throw;
            }

            return objrole;
        }

        /// <summary>
        /// Loads roles through UDPGetRoles, filtered by the given roleId as the procedure
        /// interprets it.
        /// </summary>
        public List<RoleModel> GetRoles(int roleId)
        {
            DataTable dt;
            clsEncr encObj = new clsEncr();
            List<RoleModel> objRoles = new List<RoleModel>();
            try
            {
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@roleId", roleId);
                dt = clsDatabase.GetDataTable("UDPGetRoles", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    RoleModel objrole = new RoleModel();
                    // The database id is replaced by its AES-encrypted string, so callers only
                    // ever see the encrypted form. An empty id stays empty and is not encrypted.
                    objrole.roleID = dr["roleId"].ToString() == "" ? "" : encObj.EncryptStringAES(dr["roleId"].ToString());
                    objrole.roleName = dr["roleName"].ToString();
                    // Any value other than the text "True", including a null column, maps to "0".
                    objrole.isActive = dr["isActive"].ToString() == "True" ? "1" : "0";

                    objRoles.Add(objrole);
                }
                return objRoles;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Takes no filter. Unlike GetRoles, the vActive column is copied as text with no
        /// "True"/"1" mapping.
        /// </summary>
        public List<RoleModel> GetRolesWithStatus()
        {
            DataTable dt;
            clsEncr encObj = new clsEncr();
            List<RoleModel> objRoles = new List<RoleModel>();
            try
            {
                cmd = new SqlCommand();
                dt = clsDatabase.GetDataTable("UDPGetRolesWithStatus", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    RoleModel objrole = new RoleModel();
                    objrole.roleID = dr["roleId"].ToString() == "" ? "" : encObj.EncryptStringAES(dr["roleId"].ToString());
                    objrole.roleName = dr["roleName"].ToString();
                    objrole.isActive = dr["vActive"].ToString();
                    objRoles.Add(objrole);
                }
                return objRoles;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Get Modules and privillages
        /// </summary>
        /// <param name="roleId">RoleId</param>
        public List<ModuleModel> GetModules(int roleId)
        {
            DataTable dt;
            List<ModuleModel> objModule = new List<ModuleModel>();
            try
            {
                // The same command is built for both branches. Only the way rows are mapped
                // depends on roleId.
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@RoleId", roleId);
                dt = clsDatabase.GetDataTable("UDPGetRolesModule", cmd, "");
                // A roleId of 0 yields an empty grid: every module with all flags 0 and
                // unselected. Checker and IsCheckerSelected are left at their defaults in this
                // branch.
                if (roleId == 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        ModuleModel ObjRole = new ModuleModel();
                        // Parsing the string throws if moduleID is null or not numeric.
                        ObjRole.ModuleId = Convert.ToInt32(dr["moduleID"].ToString());
                        ObjRole.ModuleName = dr["moduleName"].ToString();
                        ObjRole.Add = 0;
                        ObjRole.Edit = 0;
                        ObjRole.View = 0;
                        ObjRole.Delete = 0;
                        ObjRole.Import = 0;
                        ObjRole.IsAddSelected = false;
                        ObjRole.IsEditSelected = false;
                        ObjRole.IsViewSelected = false;
                        ObjRole.IsDeleteSelected = false;
                        ObjRole.IsImportSelected = false;
                        objModule.Add(ObjRole);
                    }
                }
                else
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        ModuleModel ObjRole = new ModuleModel();
                        ObjRole.ModuleId = Convert.ToInt32(dr["moduleID"].ToString());
                        ObjRole.ModuleName = dr["moduleName"].ToString();
                        // Each bit column that reads as "True" becomes 1, and anything else
                        // becomes 0. The Is...Selected flags below mirror these values for the
                        // form.
                        ObjRole.Add = Convert.ToInt32(dr["add"].ToString() == "True" ? "1" : "0");
                        ObjRole.Edit = Convert.ToInt32(dr["edit"].ToString() == "True" ? "1" : "0");
                        ObjRole.View = Convert.ToInt32(dr["view"].ToString() == "True" ? "1" : "0");
                        ObjRole.Delete = Convert.ToInt32(dr["delete"].ToString() == "True" ? "1" : "0");
                        ObjRole.Checker = Convert.ToInt32(dr["checker"].ToString() == "True" ? "1" : "0");
                        ObjRole.Import = Convert.ToInt32(dr["Import"].ToString() == "True" ? "1" : "0");
                        if (ObjRole.Add == 1)
                        {
                            ObjRole.IsAddSelected = true;
                        }
                        else
                        {
                            ObjRole.IsAddSelected = false;

                        }
                        if (ObjRole.Edit == 1)
                        {
                            ObjRole.IsEditSelected = true;

                        }
                        else
                        {
                            ObjRole.IsEditSelected = false;

                        }
                        if (ObjRole.View == 1)
                        {
                            ObjRole.IsViewSelected = true;
                        }
                        else
                        {
                            ObjRole.IsViewSelected = false;
                        }
                        if (ObjRole.Delete == 1)
                        {
                            ObjRole.IsDeleteSelected = true;
                        }
                        else
                        {
                            ObjRole.IsDeleteSelected = false;
                        }
                        if (ObjRole.Checker == 1)
                        {
                            ObjRole.IsCheckerSelected = true;
                        }
                        else
                        {
                            ObjRole.IsCheckerSelected = false;
                        }
                        if (ObjRole.Import == 1)
                        {
                            ObjRole.IsImportSelected = true;
                        }
                        else
                        {
                            ObjRole.IsImportSelected = false;
                        }
                        objModule.Add(ObjRole);
                    }
                }
                return objModule;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Get Access for current Role
        /// </summary>
        /// <param name="userId">User Id</param>
        /// <param name="pageName">Current page Name</param>
        public List<RoleAccess> GetRolePrivillages(int userId, string pageName)
        {
            DataTable dt;
            List<RoleAccess> objRoles = new List<RoleAccess>();
            try
            {
                // Looks up one user's rights for a single page by name, so the list normally has
                // as many entries as the procedure returns rows for that pair.
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@userId", userId);
                cmd.Parameters.AddWithValue("@pageName", pageName);
                dt = clsDatabase.GetDataTable("UDPGetRoleAccess", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    RoleAccess objrole = new RoleAccess();
                    // Convert.ToBoolean on the text accepts only "True" or "False", ignoring case,
                    // and throws on an empty string. The view column is converted from the object
                    // directly instead.
                    objrole.AddAccess = Convert.ToBoolean(dr["add"].ToString());
                    objrole.EditAccess = Convert.ToBoolean(dr["edit"].ToString());
                    objrole.DeleteAccess = Convert.ToBoolean(dr["delete"].ToString());
                    objrole.CheckerAccess = Convert.ToBoolean(dr["checker"].ToString());
                    objrole.ViewAccess = Convert.ToBoolean(dr["view"]);
                    objrole.AddImportAccess = Convert.ToBoolean(dr["Import"].ToString());
                    // MappingPriv is set only for UserType "1". Every other value, including null,
                    // gives false.
                    if (dr["UserType"].ToString() == "1")
                    {
                        objrole.MappingPriv = true;
                    }
                    else
                    {
                        objrole.MappingPriv = false;
                    }
                    objRoles.Add(objrole);
                }
                return objRoles;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns a fixed success message whenever the procedure call does not throw. The returned
        /// data set is not inspected, so a role id that matches no row still reports success.
        /// </summary>
        public string DeleteRoleById(int id)
        {
            string Message = string.Empty;
            cmd = new SqlCommand();
            try
            {
                cmd.Parameters.AddWithValue("@roleId", id);
                DataSet dt = clsDatabase.GetDataSet("UDPDeleteRoleById", cmd);

                Message = "Role Deleted Successful.";
                return Message;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the procedure's scalar as an int, and the caller gives it meaning. A null scalar
        /// converts to 0, while DBNull would throw.
        /// </summary>
        public int IsRoleInUsed(int id)
        {
            cmd = new SqlCommand();
            try
            {
                cmd.Parameters.AddWithValue("@roleId", id);
                return Convert.ToInt32(clsDatabase.ExecuteScalar("UDPIsRoleInUsed", cmd));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Uses the same scalar-to-int pattern as IsRoleInUsed, passing the name as given with no
        /// trimming or case change.
        /// </summary>
        public int IsRoleNameDuplicate(string RoleName)
        {
            cmd = new SqlCommand();
            try
            {
                cmd.Parameters.AddWithValue("@roleName", RoleName);
                return Convert.ToInt32(clsDatabase.ExecuteScalar("UDPIsRoleNameDuplicate", cmd));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Expects two result tables: the first for the creator and creation date, the second for
        /// the last updater and update date. Each table adds an entry only when it has a row, so
        /// the list holds zero to two items, with CreatedDate and UpdatedDate on separate objects.
        /// </summary>
        public List<RoleCreatedUpdated> GetCreatedNUpatedDateOfRoleMaster(int RoleId)
        {
            List<RoleCreatedUpdated> obj = new List<RoleCreatedUpdated>();
            try
            {
                // This local command hides the shared field, so this method leaves cmd untouched.
                SqlCommand cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@RoleId", RoleId);

                DataSet d1 = clsDatabase.GetDataSet("GetCreatedNUpatedDateOfRoleMaster", cmd);
                // Only the first row of each table is read. The user name is built as "FirstName
                // LastName" with a single space, even when one of the parts is empty.
                if (d1.Tables[0].Rows.Count > 0)
                {
                    obj.Add(new RoleCreatedUpdated
                    {
                        UserName = d1.Tables[0].Rows[0]["FirstName"].ToString() + " " + d1.Tables[0].Rows[0]["LastName"].ToString(),
                        CreatedDate = d1.Tables[0].Rows[0]["createDate"].ToString()

                    });
                }
                // Indexing Tables[1] throws if the procedure returns only one result set.
                if (d1.Tables[1].Rows.Count > 0)
                {
                    obj.Add(new RoleCreatedUpdated
                    {
                        UserName = d1.Tables[1].Rows[0]["FirstName"].ToString() + " " + d1.Tables[1].Rows[0]["LastName"].ToString(),
                        UpdatedDate = d1.Tables[1].Rows[0]["updatedDate"].ToString()
                    });

                }

                return obj;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
