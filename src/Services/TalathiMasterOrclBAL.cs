/*
 * Saves, lists, looks up and deletes talathi records by calling Oracle stored procedures through
 * ClsOracleDataBase and mapping the returned cursor rows onto Talathi objects. Identifiers and
 * credentials come in AES-encrypted, and each method decrypts them before binding them as command
 * parameters. Each method assigns a new OracleCommand to the shared cmd field, adds its parameters
 * in order and ends with one or two output RefCursor parameters that carry the result set.
 * Failures are logged through CommanCls.logerrors with the class and method name, then rethrown
 * unchanged so callers still see the original exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;

using LMSBankApi.DAL;
using Oracle.ManagedDataAccess.Client;
using LMSBankApi.Models;
namespace LMSBankApi.Services
{
    public class TalathiMasterOrclBAL
    {
        clsEncr encryptDecrypt = new clsEncr();
        /// <summary>
        /// Reassigned at the start of every method, so parameters bound by an earlier call are
        /// never carried into the next procedure call.
        /// </summary>
        private OracleCommand cmd;

        /// <summary>
        /// Sends the talathi to INSERTUPDATETALATHIMASTER and returns the same instance it was
        /// given, with only msg possibly set; rows returned by the procedure are not copied back
        /// onto it.
        /// </summary>
        public Talathi InsertUpdateTalathiMaster(Talathi talathi)
        {
            try
            {
                DataTable dt = new DataTable();
                clsEncr encrptr = new clsEncr();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_TalathiId", OracleDbType.Varchar2).Value = talathi.Talathiid;
                cmd.Parameters.Add("v_name", OracleDbType.Varchar2).Value = talathi.Name;
                cmd.Parameters.Add("v_mobilenumber", OracleDbType.Varchar2).Value = talathi.MobileNumber;
                cmd.Parameters.Add("v_email", OracleDbType.Varchar2).Value = talathi.Email;
                cmd.Parameters.Add("v_password", OracleDbType.Varchar2).Value = talathi.Password;
                cmd.Parameters.Add("v_city", OracleDbType.Varchar2).Value = talathi.City;
                cmd.Parameters.Add("v_urlcode", OracleDbType.Varchar2).Value = talathi.UrlCode;
                cmd.Parameters.Add("v_talathistatus", OracleDbType.Varchar2).Value = talathi.TalathiStatus;
                cmd.Parameters.Add("v_status", OracleDbType.Int32).Value = talathi.Status;
                cmd.Parameters.Add("v_reviewstatus", OracleDbType.Int32).Value = talathi.Reviewstatus;
                cmd.Parameters.Add("v_isdelete", OracleDbType.Varchar2).Value = talathi.Isdelete;
                // CreatedBy must decrypt to an integer string, or Convert.ToInt32 throws a
                // FormatException, which is logged and rethrown. The same decrypted id is bound as
                // both v_userId and v_updtedBy.
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(encrptr.DecryptStringAES(talathi.CreatedBy));
                cmd.Parameters.Add("v_updtedBy", OracleDbType.Varchar2).Value = Convert.ToInt32(encrptr.DecryptStringAES(talathi.CreatedBy));
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("INSERTUPDATETALATHIMASTER", cmd);

                // Chooses msg from the pair (Status, Reviewstatus). For example, Status "2" gives
                // the review message whatever Reviewstatus is. ("1",5) gives the verified message
                // and ("0",3) gives the rejected one. A pair matching no branch, such as ("1",7),
                // leaves msg as the caller set it.
                if (talathi.Status == "2")
                {
                    talathi.msg = "Talathi information has been sent to checker for review";
                }
                else if ((talathi.Status == "1" && talathi.Reviewstatus == 2) || (talathi.Status == "1" && talathi.Reviewstatus == 5) || (talathi.Status == "0" && talathi.Reviewstatus == 8))
                {
                    talathi.msg = "Talathi verified Successfully";
                }
                else if ((talathi.Status == "1" && talathi.Reviewstatus == 6 || (talathi.Status == "0" && talathi.Reviewstatus == 3) || (talathi.Status == "1" && talathi.Reviewstatus == 9)))
                {
                    talathi.msg = "Talathi Rejected Successfully";
                }
                return talathi;

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("TalathiMasterOrclBAL", "InsertUpdateTalathiMaster", ex);
                throw;
            }
        }

        /// <summary>
        /// Lists talathi rows for one user. The id is decrypted before the try block, so a
        /// decryption failure reaches the caller without being logged here.
        /// </summary>
        public List<Talathi> GetTalathiData(string UserId)
        {
            clsEncr decrptr = new clsEncr();
            UserId = decrptr.DecryptStringAES(UserId);
            DataTable dt;
            List<Talathi> lstTalathi = new List<Talathi>();
            try
            {
                cmd = new OracleCommand();
                // An empty string makes Convert.ToInt32 throw a FormatException. A null gives 0,
                // which is then sent as the user id.
                cmd.Parameters.Add("v_userid", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GETTALATHIDATA", cmd);
                foreach (DataRow dr in dt.Rows)
                {
                    Talathi talathi = new Talathi();
                    talathi.Talathiid = dr["Talathiid"].ToString();
                    talathi.Name = dr["Name"].ToString();
                    talathi.MobileNumber = dr["MobileNumber"].ToString();
                    talathi.Email = dr["Email"].ToString();
                    talathi.Password = dr["Password"].ToString();
                    talathi.City = dr["City"].ToString();
                    talathi.UrlCode = dr["UrlCode"].ToString();
                    talathi.TalathiStatus = dr["TalathiStatus"].ToString();
                    talathi.CreatedDate = dr["createddate"].ToString();
                    talathi.Updateddate = dr["updateddate"].ToString();
                    talathi.CreatedBy = dr["createdby"].ToString();
                    talathi.Status = dr["Status"].ToString();
                    // A database NULL turns into "" when ToString is called on it, so a missing
                    // review status becomes 0 rather than making the parse throw.
                    talathi.Reviewstatus = dr["Reviewstatus"].ToString() == "" ? 0 : Convert.ToInt32(dr["Reviewstatus"].ToString());
                    lstTalathi.Add(talathi);
                }

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("TalathiMasterOrclBAL", "GetTalathiData", ex);
                throw;
            }
            return lstTalathi;
        }



        /// <summary>
        /// Returns one page of filtered, sorted talathi rows. Talathiid, PageNo and PageSize must
        /// parse as integers, since an empty string throws before the procedure runs. A null string
        /// converts to 0.
        /// </summary>
        public List<Talathi> GetTalathiDataBySorting(string Userid, string Talathiid, string PageNo, string PageSize, string Name, string Email, string MobileNumber, string City, string TalathiStatus, string Status,string UrlCode,string CreatedDate, string CreatedBy, string RequestType, string sortOrder)
        {
            clsEncr decrptr = new clsEncr();
            Userid = decrptr.DecryptStringAES(Userid);
            DataSet ds;
            List<Talathi> lstTalathi = new List<Talathi>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_userid", OracleDbType.Int32).Value = Convert.ToInt32(Userid);
                cmd.Parameters.Add("v_TalathiId", OracleDbType.Int32).Value = Convert.ToInt32(Talathiid);
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = Convert.ToInt32(PageNo);
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = Convert.ToInt32(PageSize);
                cmd.Parameters.Add("v_name", OracleDbType.Varchar2).Value = Name;
                cmd.Parameters.Add("v_mobilenumber", OracleDbType.Varchar2).Value = MobileNumber;
                cmd.Parameters.Add("v_email", OracleDbType.Varchar2).Value = Email;
                cmd.Parameters.Add("v_city", OracleDbType.Varchar2).Value = City;
                cmd.Parameters.Add("v_urlcode", OracleDbType.Varchar2).Value = UrlCode;
                cmd.Parameters.Add("v_talathistatus", OracleDbType.Varchar2).Value = TalathiStatus;
                cmd.Parameters.Add("v_status", OracleDbType.Varchar2).Value = Status;
                // The string RequestType and CreatedDate values are bound as they are. Converting
                // them to the declared Int32 and Date types is left to the Oracle provider when
                // the command runs.
                cmd.Parameters.Add("v_requestType", OracleDbType.Int32).Value = RequestType;
                cmd.Parameters.Add("v_createdby", OracleDbType.Varchar2).Value = CreatedBy;
                cmd.Parameters.Add("v_createddate", OracleDbType.Date).Value = CreatedDate;
                // An empty sort order is sent as null, so the procedure gets no sort value instead
                // of an empty string.
                cmd.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = sortOrder == ""?null:sortOrder;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // Two output cursors produce two tables. The first holds the talathi rows, and the
                // second is read for a single count value.
                ds = ClsOracleDataBase.GetDataSet("GETTALATHIDATABYSORTING", cmd);
                DataTable dtTab1 = ds.Tables[0];
                DataTable dtTab2 = ds.Tables[1];
                foreach (DataRow dr in dtTab1.Rows)
                {
                    Talathi talathi = new Talathi();
                    talathi.Talathiid = dr["Talathiid"].ToString();
                    talathi.Name = dr["Name"].ToString();
                    talathi.MobileNumber = dr["MobileNumber"].ToString();
                    talathi.Email = dr["Email"].ToString();
                    talathi.Password = dr["Password"].ToString();
                    talathi.City = dr["City"].ToString();
                    talathi.UrlCode = dr["UrlCode"].ToString();
                    talathi.TalathiStatus = dr["TalathiStatus"].ToString();
                    talathi.CreatedDate = dr["createddate"].ToString();
                    talathi.CreatedBy = dr["createdby"].ToString();
                    talathi.Status = dr["Status"].ToString();
                    talathi.Reviewstatus = dr["reviewstatus"].ToString() == "" ? 0 : Convert.ToInt32(dr["reviewstatus"].ToString());
                    talathi.RequestType = dr["requesttype"].ToString();
                    talathi.Username = dr["createdname"].ToString();
                    // The total from the second table is copied onto every item. For example, if
                    // it reports 25, each returned talathi has TalathiListCount 25. When the first
                    // table is empty, the loop never runs and the second table is not read. When
                    // it has rows but the second table has none, indexing Rows[0] throws, and the
                    // error is logged and rethrown.
                    talathi.TalathiListCount = Convert.ToInt32(dtTab2.Rows[0]["count"].ToString());
                    lstTalathi.Add(talathi);
                }

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("TalathiMasterOrclBAL", "GetTalathiDataBySorting", ex);
                throw;
            }
            return lstTalathi;
        }


        /// <summary>
        /// Decrypts the id and maps each row from GETTALATHIDATABYID. The result is a list, so no
        /// match gives an empty list rather than null.
        /// </summary>
        public List<Talathi> GetTalathiDataById(string TalathiId)
        {
            clsEncr decrptr = new clsEncr();
            TalathiId = decrptr.DecryptStringAES(TalathiId);
            DataTable dt;
            List<Talathi> lstTalathi = new List<Talathi>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_talathid", OracleDbType.Int32).Value = Convert.ToInt32(TalathiId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GETTALATHIDATABYID", cmd);
                foreach (DataRow dr in dt.Rows)
                {
                    Talathi talathi = new Talathi();
                    talathi.Talathiid = dr["Talathiid"].ToString();
                    talathi.Name = dr["Name"].ToString();
                    talathi.MobileNumber = dr["MobileNumber"].ToString();
                    talathi.Email = dr["Email"].ToString();
                    talathi.Password = dr["Password"].ToString();
                    talathi.City = dr["City"].ToString();
                    talathi.UrlCode = dr["UrlCode"].ToString();
                    talathi.TalathiStatus = dr["TalathiStatus"].ToString();
                    talathi.CreatedDate = dr["createddate"].ToString();
                    talathi.Updateddate = dr["updateddate"].ToString();
                    talathi.CreatedBy = dr["createdby"].ToString();
                    talathi.Status = dr["Status"].ToString();
                    talathi.Reviewstatus = dr["Reviewstatus"].ToString() == "" ? 0 : Convert.ToInt32(dr["Reviewstatus"].ToString());
                    lstTalathi.Add(talathi);
                }

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("TalathiMasterOrclBAL", "GetTalathiDataById", ex);
                throw;
            }
            return lstTalathi;
        }

        /// <summary>
        /// Maps rows the same way as GetTalathiDataById but reads them from
        /// GETEDITEDTALATHIMASTERBYID, so the two can be compared field by field.
        /// </summary>
        public List<Talathi> GetEditedTalathiData(string TalathiId)
        {
            clsEncr decrptr = new clsEncr();
            TalathiId = decrptr.DecryptStringAES(TalathiId);
            DataTable dt;
            List<Talathi> lstTalathi = new List<Talathi>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_talathid", OracleDbType.Int32).Value = Convert.ToInt32(TalathiId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GETEDITEDTALATHIMASTERBYID", cmd);
                foreach (DataRow dr in dt.Rows)
                {
                    Talathi talathi = new Talathi();
                    talathi.Talathiid = dr["Talathiid"].ToString();
                    talathi.Name = dr["Name"].ToString();
                    talathi.MobileNumber = dr["MobileNumber"].ToString();
                    talathi.Email = dr["Email"].ToString();
                    talathi.Password = dr["Password"].ToString();
                    talathi.City = dr["City"].ToString();
                    talathi.UrlCode = dr["UrlCode"].ToString();
                    talathi.TalathiStatus = dr["TalathiStatus"].ToString();
                    talathi.CreatedDate = dr["createddate"].ToString();
                    talathi.Updateddate = dr["updateddate"].ToString();
                    talathi.CreatedBy = dr["createdby"].ToString();
                    talathi.Status = dr["Status"].ToString();
                    talathi.Reviewstatus = dr["Reviewstatus"].ToString() == "" ? 0 : Convert.ToInt32(dr["Reviewstatus"].ToString());
                    lstTalathi.Add(talathi);
                }

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("TalathiMasterOrclBAL", "GetEditedTalathiData", ex);
                throw;
            }
            return lstTalathi;
        }

        /// <summary>
        /// Resolves an email and password to a user id, returning 0 when nothing matches.
        /// </summary>
        public int GetUserForTalathi(string EmailId, string Password)
        {
            clsEncr decrptr = new clsEncr();
            EmailId = decrptr.DecryptStringAES(EmailId);
            Password = decrptr.DecryptStringAES(Password);
            string pwd = "";
            // The decrypted password is passed through Encrypt before it is bound, so the
            // procedure receives that encrypted form and never the plain text. An empty password
            // is sent as an empty string without being encrypted.
            if (Password != "")
            {
                pwd = decrptr.Encrypt(Password);
            }
            DataTable dt;
            var userid = 0;
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_email", OracleDbType.Varchar2).Value = EmailId;
                cmd.Parameters.Add("v_password", OracleDbType.Varchar2).Value = pwd;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GETUSERFORTALATHI", cmd);
                foreach (DataRow dr in dt.Rows)
                {
                    // When several rows come back, each one overwrites userid, so the last row
                    // wins. When no rows come back, the initial 0 is returned. An empty userid
                    // cell also yields 0.
                    userid = dr["userid"].ToString() == "" ? 0 : Convert.ToInt32(dr["userid"].ToString());
                }

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("TalathiMasterOrclBAL", "GetTalathiData", ex);
                throw;
            }
            return userid;
        }

        /// <summary>
        /// Deletes a talathi on behalf of a user and returns the procedure's scalar result as a
        /// string. Both ids are decrypted inside the try block, so decryption and parse failures
        /// are logged before they are rethrown.
        /// </summary>
        public string DeleteTalathi(string talathiid,string userid)
        {   
            string RetVal = string.Empty;
            try
            {   
                LMSBankApi.DAL.clsEncr decrptr = new LMSBankApi.DAL.clsEncr();
                talathiid = decrptr.DecryptStringAES(talathiid);
                userid = decrptr.DecryptStringAES(userid);
                
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_talathiid", OracleDbType.Int32).Value = Convert.ToInt32(talathiid);
                cmd.Parameters.Add("v_userid", OracleDbType.Int32).Value = Convert.ToInt32(userid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // Convert.ToString turns a null scalar into an empty string, so callers get ""
                // rather than null when the procedure returns no value.
                RetVal = Convert.ToString(ClsOracleDataBase.ExecuteScalar("DeleteTalathi", cmd));

                return RetVal;
                
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("TalathiMasterOrclBAL", "DeleteTalathi", ex);
                throw;
            }
        }
    }
}
