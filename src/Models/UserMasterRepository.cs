/*
 * Validates user logins and checks whether an email exists, both through Oracle stored procedures.
 * ValidateUser passes the submitted password through clsEncr, then loads the user row from
 * UDPCHECKUSERFORAUTHENTICATION. It picks a branch from four things: whether the user exists,
 * whether the password matches, isSSO and isads. Those branches either call LockUser or record an
 * invalid attempt through UnSuccessAtmOrclBAL. Each database call first replaces the public cmd
 * field with a new OracleCommand. Exceptions in the two validation methods are logged through
 * CommanCls.logerrors and rethrown.
 */
using LMSBankApi.DAL;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data;

namespace LMSBankApi.Models
{
    public class UserMasterRepository : IDisposable
    {
        public OracleCommand cmd;


        /// <summary>
        /// Returns null for an empty username. Otherwise it returns a UserMaster whose suspended
        /// and reviewstatus come from the row, and whose userLocked and invalidLogin are set by the
        /// branch taken.
        /// </summary>
        public UserMaster ValidateUser(string username, string password, bool isSSO, string ui, bool isads = false)
        {
            try
            {
                UserMaster userMaster = new UserMaster();
                LMSBankApi.DAL.clsEncr EC = new LMSBankApi.DAL.clsEncr();
                LMSBankApi.DAL.clsEncr EC2 = new LMSBankApi.DAL.clsEncr();
                string pass = "";
                // DecryptStringAES is tried first, and Decrypt only when that returns "keyError".
                // Exceptions are swallowed, so pass stays "" if the first call throws and stays
                // "keyError" if the fallback throws.
                try
                {
                    pass = "";
                    pass = EC.DecryptStringAES(password);
                    if (pass == "keyError")
                    {
                        pass = EC.Decrypt(password);
                    }
                }
                catch
                {
                }
                string v = "";
                if (pass != "")
                {
                    v = EC2.Encrypt(pass);
                }

                if (username != "")
                {
                    userMaster.userName = username;
                    cmd = new OracleCommand();
                    cmd.Parameters.Add("v_Email", OracleDbType.Varchar2).Value = username;
                    // The flag sent is "1" only when username also equals ui, but the branches
                    // below test isSSO alone.
                    cmd.Parameters.Add("v_isSSO", OracleDbType.Varchar2).Value = (isSSO && username == ui) ? "1" : "0";
                    cmd.Parameters.Add("v_isAds", OracleDbType.Varchar2).Value = isads ? "1" : "0";
                    cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    DataTable dt = ClsOracleDataBase.GetDataTable("UDPCHECKUSERFORAUTHENTICATION", cmd, "");

                    // Every read uses Rows[0], so an empty result throws here and lands in the
                    // logging catch.
                    bool UserEXIST = Convert.ToBoolean(dt.Rows[0]["UserExist"]);

                    string storedPass = EC.Decrypt(dt.Rows[0]["Password"].ToString());
                    userMaster.suspended = Convert.ToInt32(dt.Rows[0]["suspended"]);
                    userMaster.reviewstatus = Convert.ToInt32(dt.Rows[0]["reviewstatus"]);

                    // With isads true, an existing user passes without a password match. On this
                    // non-SSO success path LockUser gets reset flag 1, and an empty userLocked
                    // value is read as 0.
                    if (UserEXIST && (storedPass == pass || isads) && !isSSO)
                    {
                        DataTable dt1 = LockUser(Convert.ToInt32(dt.Rows[0]["userid"]), 1);
                        userMaster.userLocked = Convert.ToInt32(dt1.Rows[0]["userLocked"].ToString() == "" ? "0" : dt1.Rows[0]["userLocked"].ToString());
                        return userMaster;
                    }

                    // SSO success skips LockUser, so userLocked stays 0.
                    if (UserEXIST && (storedPass == pass || isads) && isSSO)
                    {
                        return userMaster;
                    }
                    else if (UserEXIST && storedPass != pass && !isads)
                    {
                        // This branch handles an existing user with a password mismatch and isads
                        // false. Non-SSO attempts are recorded and sent to LockUser with flag 0,
                        // but LockUser is skipped when pass is "keyError". invalidLogin becomes 1
                        // in every case.
                        UnSuccessAtmOrclBAL UA = new UnSuccessAtmOrclBAL();
                        if (!isSSO)
                            UA.AddInavlidAttempt(username, password);
                        if (pass != "keyError" && !isSSO)
                        {
                            DataTable dt1 = LockUser(Convert.ToInt32(dt.Rows[0]["userid"]));
                            userMaster.userLocked = Convert.ToInt32(dt1.Rows[0]["userLocked"]);
                        }
                        userMaster.invalidLogin = 1;

                        return userMaster;
                    }
                    else if (UserEXIST == false)
                    {
                        // For an unknown user the attempt is recorded even for SSO, and
                        // invalidLogin becomes 1.
                        UnSuccessAtmOrclBAL UA = new UnSuccessAtmOrclBAL();

                        UA.AddInavlidAttempt(username, password);
                        userMaster.invalidLogin = 1;

                        return userMaster;
                    }
                    else
                    {
                        return userMaster;
                    }
                }
                else
                {
                    return null;
                }

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterRepository", "ValidateUser", ex);
                throw;
            }
        }

        /// <summary>
        /// Runs LOCKUSER with the reset flag as given. ValidateUser passes 1 after a match and 0
        /// after a mismatch, then reads userLocked from the first returned row.
        /// </summary>
        public DataTable LockUser(int UserId, int isResetInvalidAttempts = 0)
        {
            cmd = new OracleCommand();
            cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = UserId;
            cmd.Parameters.Add("p_isResetInvalidAttempts", OracleDbType.Int32).Value = isResetInvalidAttempts;
            DataTable chkusr = ClsOracleDataBase.GetDataTable("LOCKUSER", cmd, "");
            return chkusr;
        }

        /// <summary>
        /// Returns "0" without querying when emailId is empty; otherwise it returns the first row's
        /// IsEmailExist value as a string.
        /// </summary>
        public string ValidateUserByEmailId(string emailId, bool isSSO, string random, string ip, string aduserid)
        {
            try
            {
                if (emailId != "")
                {
                    cmd = new OracleCommand();
                    cmd.Parameters.Add("v_Email", OracleDbType.Varchar2).Value = emailId;
                    cmd.Parameters.Add("v_isSSO", OracleDbType.Varchar2).Value = isSSO ? "1" : "0";
                    cmd.Parameters.Add("v_random", OracleDbType.Varchar2).Value = random;
                    cmd.Parameters.Add("v_ip", OracleDbType.Varchar2).Value = ip;
                    cmd.Parameters.Add("v_aduserid", OracleDbType.Varchar2).Value = aduserid;
                    cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    string bool1;
                    DataTable dt = ClsOracleDataBase.GetDataTable("UDPUserEmailIdExist", cmd, "");
                    bool1 = Convert.ToString(dt.Rows[0]["IsEmailExist"]);
                    return bool1;
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("UserMasterRepository", "ValidateUserByEmailId", ex);
                throw;
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// ValidateUser fills only userName, suspended, reviewstatus, userLocked and invalidLogin;
        /// the other members keep their defaults. UserCreationFileName can be set only from within
        /// the assembly.
        /// </summary>
        public class UserMaster
        {
            public string userName { get; set; }
            public string passWord { get; set; }
            public int userLocked { get; set; }
            public int invalidLogin { get; set; }
            public int userId { get; set; }
            public string mobileNumber { get; set; }
            public int userType { get; set; }
            public int suspended { get; set; }
            public int reviewstatus { get; set; }
            public string UserCreationFileName { get; internal set; }
        }
    }

    public class ssoVal
    {
    }
}
