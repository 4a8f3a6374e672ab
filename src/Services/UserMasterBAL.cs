/*
 * Manages user master records: reading users, saving edits, self-registration, email checks,
 * deletion, bulk upload, and lookups of branches, customers, roles and audit names. Each method
 * puts a fresh SqlCommand in the shared cmd field, binds parameters, runs one routine through
 * clsDatabase, and maps rows or output parameters back into models. Where a password is bound it
 * first passes through clsEncr.Encrypt, and registration also encrypts names, birth date, email
 * and phone numbers. Error handling differs by method: GetUserData, SaveUserMasterDetails,
 * GetBranch and GetCustomer catch exceptions and return an ErrorMsg from CommanCls.ErrorFun, while
 * the others let errors reach the caller.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Web;

namespace LMSBankApi.Services
{
    public class UserMasterBAL
    {
        SqlCommand cmd;
        /// <summary>
        /// A single instance reused as the error entry by GetUserData, GetBranch and GetCustomer.
        /// Failing calls on the same object all add this very same UserModel and overwrite its
        /// ErrorMsg.
        /// </summary>
        UserModel Objuser = new UserModel();
        /// <summary>
        /// Reads users for the given id. A null flag falls back to "Get", and the flag and id are
        /// passed as they are to GetUserMaster.
        /// </summary>
        public List<UserModel> GetUserData(int id,string flag)
        {
            DataTable dtbl;
            List<UserModel> lstUser = new List<UserModel>();
            try
            {
                if (flag == null)
                {
                    flag = "Get";
                }
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@vFlag", flag);
                cmd.Parameters.AddWithValue("@UserId", id);
                dtbl = clsDatabase.GetDataTable("GetUserMaster", cmd, "userMaster");
                clsEncr ObjclsEncr = new clsEncr();
                if (dtbl.Rows.Count > 0)
                {
                    // Every column is copied as text except the location ids, which must be
                    // numeric, and BirthDate, which must be a date. BirthDate is reformatted, so a
                    // stored 5 March 1990 becomes "1990-03-05". Password fields are blanked rather
                    // than read back.
                    lstUser = dtbl.Rows.Cast<DataRow>().Select(dr => new UserModel
                    {
                        UserId = dr["UserId"].ToString(),
                        RoleName = dr["RoleName"].ToString(),
                        FirstName = dr["FirstName"].ToString(),
                        MiddleName = dr["MiddleName"].ToString(),
                        LastName = dr["LastName"].ToString(),
                        UserName = dr["vName"].ToString(),
                        Gender = dr["Gender"].ToString(),
                        EmailId = dr["Email"].ToString(),
                        MobileNumber = dr["MobileNumber"].ToString(),
                        CountryId = Convert.ToInt32(dr["CountryId"].ToString()),
                        StateId = Convert.ToInt32(dr["StateId"].ToString()),
                        CityId = Convert.ToInt32(dr["CityId"].ToString()),
                        State = Convert.ToString(dr["StateName"]),
                        City = Convert.ToString(dr["CityName"]),
                        IsActive = dr["IsActive"].ToString(),
                        AltMobileNumber = dr["AltMobileNumber"].ToString(),
                        Address = dr["Address"].ToString(),
                        AltAddress = dr["AlternateAddress"].ToString(),
                        limit = dr["limit"].ToString(),
                        BirthDate = Convert.ToDateTime(dr["BirthDate"]).ToString("yyyy-MM-dd"),
                        Pincode = dr["Pincode"].ToString(),
                        UserType = dr["UserType"].ToString(),
                        BankCorpUser = dr["BankCorpUser"].ToString(),
                        BranchUser = dr["BranchUser"].ToString(),
                        Password = "",
                        CnfrmPassword = "",
                        ErrorMsg=""
                    }).ToList();
                }
                return lstUser;
            }
            catch (Exception ex)
            {
                // lstUser is replaced only after the whole projection succeeds. A failure in the
                // query or in any row therefore returns a list holding just the shared Objuser
                // with its ErrorMsg set, and an exception with an empty Message returns an empty
                // list.
                if (ex.Message != "")
                {
                    CommanCls objcomm = new CommanCls();
                    Objuser.ErrorMsg = objcomm.ErrorFun();
                    lstUser.Add(Objuser);
                }
                return lstUser;
            }
        }
        public UserModel SaveUserMasterDetails(UserModel objuser)
        {
            clsEncr ObjclsEncr = new clsEncr();
            string errmsg = "";
            try
            {
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@UserId", objuser.UserId);
                // The selected roles are sent as one XML document built by GetXmlPath below,
                // rather than as a single id.
                cmd.Parameters.AddWithValue("@RoleId", GetXmlPath(objuser.RoleId));
                cmd.Parameters.AddWithValue("@FirstName", objuser.FirstName);
                cmd.Parameters.AddWithValue("@MiddleName", objuser.MiddleName);
                cmd.Parameters.AddWithValue("@LastName", objuser.LastName);
                cmd.Parameters.AddWithValue("@Password", ObjclsEncr.Encrypt(objuser.Password));
                cmd.Parameters.AddWithValue("@Gender", objuser.Gender);
                cmd.Parameters.AddWithValue("@BirthDate", objuser.BirthDate);
                cmd.Parameters.AddWithValue("@Email", objuser.EmailId);
                cmd.Parameters.AddWithValue("@MobileNumber", objuser.MobileNumber);
                cmd.Parameters.AddWithValue("@AltMobileNumber", objuser.AltMobileNumber);
                cmd.Parameters.AddWithValue("@Address", objuser.Address);
                cmd.Parameters.AddWithValue("@AltAddress", objuser.AltAddress);
                cmd.Parameters.AddWithValue("@CountryId", objuser.CountryId);
                cmd.Parameters.AddWithValue("@StateId", objuser.StateId);
                cmd.Parameters.AddWithValue("@CityId", objuser.CityId);
                cmd.Parameters.AddWithValue("@Pincode", objuser.Pincode);
                cmd.Parameters.AddWithValue("@IsActive", objuser.IsActive);
                cmd.Parameters.AddWithValue("@limit", objuser.limit);
                // These three values arrive as strings. Convert.ToInt32 turns null into 0 and
                // throws on other non-numeric text, which lands in the catch below.
                cmd.Parameters.AddWithValue("@UserType", Convert.ToInt32(objuser.UserType));
                cmd.Parameters.AddWithValue("@BankCorpUser", Convert.ToInt32(objuser.BankCorpUser));
                cmd.Parameters.AddWithValue("@BranchUser", Convert.ToInt32(objuser.BranchUser));
                cmd.Parameters.AddWithValue("@CreatedBy", objuser.CreatedBy);
                cmd.Parameters.AddWithValue("@UpdateBy", objuser.UpdatedBy);
                cmd.Parameters.Add("@Message", SqlDbType.VarChar, 200);
                cmd.Parameters["@Message"].Direction = ParameterDirection.Output;
                cmd.Parameters.AddWithValue("@Id", SqlDbType.Int);
                cmd.Parameters["@Id"].Direction = ParameterDirection.Output;
                DataSet DS = clsDatabase.GetDataSet("InsertUpdateUserMaster", cmd);
                // Both output values are read from cmd after the call. A database null in @Id
                // would leave UserId as an empty string.
                objuser.msg = Convert.ToString(cmd.Parameters["@Message"].Value);
                objuser.UserId = cmd.Parameters["@Id"].Value.ToString();
                return objuser;
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls objcomm = new CommanCls();
                    errmsg = objcomm.ErrorFun();
                    objuser.ErrorMsg = errmsg;
                }
                return objuser;
            }
        }
        /// <summary>
        /// No try block here, so database and encryption errors reach the caller directly. Each
        /// returned row's BranchId is encrypted with EncryptStringAES into RoleId, and an empty
        /// BranchId stays empty instead of being encrypted.
        /// </summary>
        public List<RoleClass> GetRoleById(int UserId)
        {
            DataTable dtbl;
            clsEncr Obj = new clsEncr();
            List<RoleClass> lsRole = new List<RoleClass>();
            cmd = new SqlCommand();
            cmd.Parameters.AddWithValue("@UserId", UserId);
            dtbl = clsDatabase.GetDataTable("UDPGetRolesByUserId", cmd, "");
            foreach (DataRow dr in dtbl.Rows)
            {
                RoleClass _roleClass = new RoleClass();
                _roleClass.RoleId = dr["BranchId"].ToString() == "" ? "" : Obj.EncryptStringAES(dr["BranchId"].ToString());
                lsRole.Add(_roleClass);
            }
            return lsRole;
        }
        public string GetXmlPath(List<RoleClass> roleClass)
        {
            StringBuilder sbuilder = new StringBuilder();
            sbuilder.Append("<rows>");
            foreach (RoleClass _roleClass in roleClass)
            {
                sbuilder.Append("<UserRole> <RoleId>" + _roleClass.RoleId + "</RoleId></UserRole>");

            }
            sbuilder.Append("</rows>");
            return sbuilder.ToString();
        }
        public int UserRegisteration(UserModel objuser)
        {
            clsEncr ObjclsEncr = new clsEncr();
            int ID = 0;
            try
            {
                // Write Information log
                CommanCls.informationLog("UserMasterBAL", "UserRegisteration", "User Registration process start", "Step 2");
                cmd = new SqlCommand();
                // Names, password, birth date, email and both phone numbers are encrypted before
                // binding. Gender, addresses, location ids and pincode are sent unchanged.
                cmd.Parameters.AddWithValue("@FirstName", ObjclsEncr.Encrypt(objuser.FirstName));
                cmd.Parameters.AddWithValue("@MiddleName", ObjclsEncr.Encrypt(objuser.MiddleName));
                cmd.Parameters.AddWithValue("@LastName", ObjclsEncr.Encrypt(objuser.LastName));
                cmd.Parameters.AddWithValue("@Password", ObjclsEncr.Encrypt(objuser.Password));

                cmd.Parameters.AddWithValue("@Gender", objuser.Gender);
                cmd.Parameters.AddWithValue("@BirthDate", ObjclsEncr.Encrypt(objuser.BirthDate));

                cmd.Parameters.AddWithValue("@Email", ObjclsEncr.Encrypt(objuser.EmailId));
                cmd.Parameters.AddWithValue("@MobileNumber", ObjclsEncr.Encrypt(objuser.MobileNumber));
                cmd.Parameters.AddWithValue("@AltMobileNumber", ObjclsEncr.Encrypt(objuser.AltMobileNumber));

                cmd.Parameters.AddWithValue("@Address", objuser.Address);
                cmd.Parameters.AddWithValue("@AltAddress", objuser.AltAddress);

                cmd.Parameters.AddWithValue("@CountryId", objuser.CountryId);
                cmd.Parameters.AddWithValue("@StateId", objuser.StateId);
                cmd.Parameters.AddWithValue("@CityId", objuser.CityId);
                cmd.Parameters.AddWithValue("@Pincode", objuser.Pincode);

                cmd.Parameters.AddWithValue("@UserId", SqlDbType.Int).Direction = ParameterDirection.Output;
                CommanCls.informationLog("UserMasterBAL", "UserRegisteration", "SP UserSignUp exe", "Step 3");
                DataSet DS = clsDatabase.GetDataSet("UserSignUp", cmd);
                ID = Convert.ToInt32(cmd.Parameters["@UserId"].Value);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            CommanCls.informationLog("UserMasterBAL", "UserRegisteration", "User Registration process end", "Step 4 End");
            return ID;
        }
        public int fnValidateEmail(string emailId)
        {
            int count = 0;
            try
            {
                CommanCls.informationLog("UserMasterBAL", "fnValidateEmail", "Email validation process start", "Step 2");
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@Email", emailId);
                cmd.Parameters.Add("@EmailExists", SqlDbType.VarChar, 10).Direction = ParameterDirection.Output;
                DataSet DS = clsDatabase.GetDataSet("UDPCheckExistEmail", cmd);
                count = Convert.ToInt32(cmd.Parameters["@EmailExists"].Value);
            }
            catch (Exception ex)
            {
                throw;
            }
            CommanCls.informationLog("UserMasterBAL", "fnValidateEmail", "Email validation process end", "Step 3 End");
            return count;
        }
        /// <summary>
        /// Returns the fixed success text whenever DeleteUserById runs without throwing. The call's
        /// DataSet is not checked, so the text does not reflect how many rows were affected.
        /// </summary>
        public string DeleteUserMasterById(int id)
        {
            string msg = string.Empty;
            cmd = new SqlCommand();
            try
            {
                cmd.Parameters.AddWithValue("@UserId", id);
                DataSet DS = clsDatabase.GetDataSet("DeleteUserById", cmd);
                msg = "User Deleted Successfully.";
                return msg;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// GetBranch and GetCustomer call the same routine and differ only in which columns they
        /// read. The flag must make UDPGetCustomerandBranch return BranchId and BranchName here;
        /// otherwise the column lookup throws and the catch returns the shared error entry.
        /// </summary>
        public List<UserModel> GetBranch(string flag)
        {
            List<UserModel> lstUser = new List<UserModel>();
            try
            {
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@vFlag", flag);
                DataTable dtbl = clsDatabase.GetDataTable("UDPGetCustomerandBranch", cmd, "barnchandCustomer");
                if (dtbl.Rows.Count > 0)
                {
                    lstUser = dtbl.Rows.Cast<DataRow>().Select(dr => new UserModel()
                    {
                        BankCorporateId = Convert.ToInt32(dr["BranchId"]),
                        BankCorporateName = dr["BranchName"].ToString()

                    }).ToList();

                }
                return lstUser;
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls objcomm = new CommanCls();
                    Objuser.ErrorMsg = objcomm.ErrorFun();
                    lstUser.Add(Objuser);
                }
                return lstUser;
            }
        }
        /// <summary>
        /// Same pattern as GetBranch, but maps CustPkId and CustomerName into the
        /// BankCorporateId/BankCorporateName pair, so both methods return the same shape.
        /// </summary>
        public List<UserModel> GetCustomer(string flag)
        {
            List<UserModel> lstUser = new List<UserModel>();
            try
            {
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@vFlag", flag);
                DataTable dtbl = clsDatabase.GetDataTable("UDPGetCustomerandBranch", cmd, "barnchandCustomer");
                if (dtbl.Rows.Count > 0)
                {
                    lstUser = dtbl.Rows.Cast<DataRow>().Select(dr => new UserModel()
                    {
                       BankCorporateId = Convert.ToInt32(dr["CustPkId"]),
                        BankCorporateName = dr["CustomerName"].ToString()

                    }).ToList();

                }
                return lstUser;
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls objcomm = new CommanCls();
                    Objuser.ErrorMsg = objcomm.ErrorFun();
                    lstUser.Add(Objuser);
                }
                return lstUser;
            }
        }
        public string fnUploadUser(string uploadUser, int UserId)
        {
            string msg = string.Empty;
            try
            {
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@UploadUserXml", uploadUser);
                cmd.Parameters.AddWithValue("@UserId", UserId);
                cmd.Parameters.Add("@Message", SqlDbType.VarChar, 200).Direction = ParameterDirection.Output;
                DataTable dt = clsDatabase.GetDataTable("UDPUploadUser", cmd, "uploadUser");
                msg = Convert.ToString(cmd.Parameters["@Message"].Value);
            }
            catch (Exception ex)
            {
                throw;
            }
            return msg;
        }
        /// <summary>
        /// Expects two result tables: the first row of table 0 gives the creator's name and
        /// CreatedDate, and the first row of table 1 gives the last updater's name and UpdatedDate.
        /// Each table adds at most one entry, so the list holds 0, 1 or 2 items. When only table 1
        /// has a row, the single entry at index 0 carries UpdatedDate and no CreatedDate. No try
        /// block, so errors reach the caller.
        /// </summary>
        public List<UserCreatedUpdated> GetCreatedNUpdatedUserMaster(int userId)
        {
            DataSet ds;
            List<UserCreatedUpdated> lstData = new List<UserCreatedUpdated>();
            cmd = new SqlCommand();
            cmd.Parameters.AddWithValue("@userId", userId);
            ds = clsDatabase.GetDataSet("GetCreatedNUpdatedUserMaster", cmd);
            if (ds.Tables[0].Rows.Count > 0)
            {
                lstData.Add(new UserCreatedUpdated()
                {
                    UserName = ds.Tables[0].Rows[0]["FirstName"].ToString() + " " + ds.Tables[0].Rows[0]["LastName"].ToString(),
                    CreatedDate = ds.Tables[0].Rows[0]["CreatedDate"].ToString()
                });
            }
            if (ds.Tables[1].Rows.Count > 0)
            {
                lstData.Add(new UserCreatedUpdated()
                {
                    UserName = ds.Tables[1].Rows[0]["FirstName"].ToString() + " " + ds.Tables[1].Rows[0]["LastName"].ToString(),
                    UpdatedDate = ds.Tables[1].Rows[0]["UpdatedDate"].ToString()
                });
            }
            return lstData;
        }
    }
}
