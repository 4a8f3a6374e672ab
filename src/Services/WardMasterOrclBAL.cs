/*
 * Wraps the Oracle stored procedures behind a ward master screen: paged search, export, save,
 * delete, a single-ward lookup for editing, and the list of ULBs a user may pick from. Each method
 * decrypts the identifiers the caller sends, binds them as typed parameters on an OracleCommand,
 * runs a procedure through ClsOracleDataBase and maps the returned rows onto WardMaster or Account
 * objects. Every procedure returns its results through ref cursor output parameters, which become
 * the tables the mapping code reads. Errors are rethrown to the caller; only the two list queries
 * log them first.
 */
using LMSBankApi.Models;
using System;
using System.Collections.Generic;
using System.Data;
using LMSBankApi.DAL;
using Oracle.ManagedDataAccess.Client;
using System.Linq;

namespace LMSBankApi.Services
{
    public class WardMasterOrclBAL
    {
        /// <summary>
        /// Command shared by the instance methods; each method replaces it with a new OracleCommand
        /// before adding parameters, while GetULBsList uses a local command of its own.
        /// </summary>
        OracleCommand cmd;
        /// <summary>
        /// Two separate instances of the same class: this one decrypts ids in DeleteWardDataById
        /// and GetEditedWardId, and the one below serves SaveWardDetails, GetULBsList and the
        /// re-encryption in GetEditedWardId.
        /// </summary>
        clsEncr clsEncr = new clsEncr();
        clsEncr decrypt = new clsEncr();

        /// <summary>
        /// Returns one page of wards matching the filters, with each item also carrying the total
        /// match count from a second cursor.
        /// </summary>
        public List<WardMaster> GetWardMasterData(string id, int WardId, string PageNo, string PageSize, string WardNumber,
           string WardName, string ULB, string Status, DateTime? CreatedDate, string CreatedBy, string RequestType,
           string sortOrder, string flag)
        {
            DataSet ds;
            // This local instance hides the clsEncr field for the rest of the method.
            LMSBankApi.DAL.clsEncr clsEncr = new LMSBankApi.DAL.clsEncr();

            // Runs before the try block, so a bad or undecryptable user id throws without going
            // through logerrors.
            id = clsEncr.DecryptStringAES(id);
            List<WardMaster> Wardlist = new List<WardMaster>();

            try
            {
                CommanCls.informationLog("WardMasterOrclBAL", "GetWardMasterData", "Decrypt parameter values to get ward data", "Step 2");
                cmd = new OracleCommand();


                // Convert.ToInt32 throws FormatException for a non-numeric decrypted id or page
                // value, before the procedure is called.
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(id);
                cmd.Parameters.Add("v_WardId", OracleDbType.Int32).Value = Convert.ToInt32(WardId);
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = Convert.ToInt32(PageNo);
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = Convert.ToInt32(PageSize);
                cmd.Parameters.Add("v_WardNumber", OracleDbType.Varchar2).Value = WardNumber;
                cmd.Parameters.Add("v_WardName", OracleDbType.Varchar2).Value = WardName;
                cmd.Parameters.Add("v_ULB", OracleDbType.Varchar2).Value = ULB;
                cmd.Parameters.Add("v_status", OracleDbType.Varchar2).Value = Status;
                cmd.Parameters.Add("v_requestType", OracleDbType.Int32).Value = RequestType;
                // The creator filter is sent in encrypted form, presumably to match how the
                // creator is stored; the export method passes it as given.
                cmd.Parameters.Add("v_createdby", OracleDbType.Varchar2).Value = clsEncr.Encrypt(CreatedBy);
                cmd.Parameters.Add("v_createddate", OracleDbType.Date).Value = CreatedDate;
                // An empty sort order goes to the procedure as null rather than as an empty
                // string.
                cmd.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = sortOrder == "" ? null : sortOrder;
                // The two output cursors arrive as ds.Tables[0] (the page rows) and ds.Tables[1]
                // (the count); their order here must match the procedure's parameter order.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;


                CommanCls.informationLog("WardMasterOrclBAL", "GetWardMasterData", "SP GetWardMaster Exe", "Step 3");

                ds = LMSBankApi.DAL.ClsOracleDataBase.GetDataSet("GetWardMaster", cmd);
                DataTable dt = ds.Tables[0];
                // The count table is only read inside the loop below, so an empty page returns an
                // empty list without touching it.
                DataTable dt1 = ds.Tables[1];

                foreach (DataRow dr in dt.Rows)
                {
                    WardMaster ward = new WardMaster();
                    ward.WardId = dr["WardId"].ToString();
                    ward.WardNumber = dr["WardNumber"].ToString();
                    ward.WardName = dr["WardName"].ToString();
                    // The ULB value comes from the ULBid column, whereas the export maps the ULB
                    // column.
                    ward.ULB = dr["ULBid"].ToString();
                    ward.ULBName = dr["ULBName"].ToString();
                    // The Status column goes to the string WardMasterStatus, while the
                    // WardMasterStatus column is parsed into the integer Status below.
                    ward.WardMasterStatus = dr["Status"].ToString();
                    // A null ReviewStatus becomes "" through ToString and maps to 0; any other
                    // value must parse as an integer.
                    ward.ReviewStatus = dr["ReviewStatus"].ToString() == "" ? 0 : Convert.ToInt32(dr["reviewstatus"].ToString());
                    ward.Status = Convert.ToInt32(dr["WardMasterStatus"].ToString());
                    ward.RequestType = dr["RequestType"].ToString();
                    ward.CreatedName = clsEncr.Decrypt(dr["CreatedName"].ToString());
                    ward.CreatedBy = dr["Createdby"].ToString();
                    // Both date strings come from the sortdate column: this one uses a 12-hour
                    // clock with the current culture's AM/PM designator (14:05 shows as 02:05 PM),
                    // the next only the date part for sorting or filtering.
                    ward.CreatedDate = Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt");
                    ward.DateCreated = Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd");
                    // The same total from the count cursor is copied onto every item so that the
                    // caller can build paging from any row.
                    ward.WardListCount = Convert.ToInt32(dt1.Rows[0]["count"].ToString());
                    Wardlist.Add(ward);
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("GetWardMasterData", "WardMasterOrclBAL", ex);
                throw;
            }
            CommanCls.informationLog("WardMasterOrclBAL", "GetWardMasterData", "Function End to get ward data", "Step 4 End");
            return Wardlist;
        }
        /// <summary>
        /// Inserts or updates one ward and returns the same object with the procedure's message and
        /// the id it affected.
        /// </summary>
        public WardMaster SaveWardDetails(WardMaster Ward)
        {
            try
            {
                CommanCls.informationLog("WardMasterOrclBAL", "SaveWardDetails", "Function Start to save Ward Data", "Step 2");
                cmd = new OracleCommand();
                // A WardId of "0" marks a new ward and is sent as-is; any other value is taken as
                // encrypted and decrypted. Note that the Ward object passed in keeps the decrypted
                // id afterwards.
                if (Ward.WardId != "0") { Ward.WardId = decrypt.DecryptStringAES(Ward.WardId); } else { Ward.WardId = "0"; }
                cmd.Parameters.Add("p_WardId", OracleDbType.Int32).Value = Convert.ToInt32(Ward.WardId);
                cmd.Parameters.Add("p_WardNumber", OracleDbType.Varchar2).Value = Ward.WardNumber;
                cmd.Parameters.Add("p_WardName", OracleDbType.Varchar2).Value = Ward.WardName;
                cmd.Parameters.Add("p_ULB", OracleDbType.Varchar2).Value = Ward.ULB;
                cmd.Parameters.Add("p_Reviewstatus", OracleDbType.Int32).Value = Ward.ReviewStatus;
                cmd.Parameters.Add("p_WardMasterStatus", OracleDbType.Varchar2).Value = Ward.WardMasterStatus;
                cmd.Parameters.Add("p_LoggedInUser", OracleDbType.Int32).Value = Ward.LoggedInUser;
                cmd.Parameters.Add("p_CreatedBy", OracleDbType.Varchar2).Value = Ward.CreatedBy;
                cmd.Parameters.Add("p_UpdtedBy", OracleDbType.Varchar2).Value = Ward.UpdatedBy;
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("WardMasterOrclBAL", "SaveWardDetails", "SP UDPINSERTUPDATEWARDMASTER Exe", "Step 3");

                // The result is read from the first row of the first table only, so the procedure
                // has to return at least one row holding Message and CurrentId.
                DataSet dt = ClsOracleDataBase.GetDataSet("UDPINSERTUPDATEWARDMASTER",cmd);
                 Ward.msg = dt.Tables[0].Rows[0]["Message"].ToString();
                 // CurrentId is the id the procedure reports, so for an insert it gives the caller
                 // the new ward's id while Ward.WardId still holds "0".
                 Ward.CurrentId = Convert.ToInt32(dt.Tables[0].Rows[0]["CurrentId"]);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            CommanCls.informationLog("WardMasterOrclBAL", "SaveWardDetails", "Function End to save Ward Data", "Step 4 End");
            return Ward;
        }

       
        /// <summary>
        /// Returns the ULBs available to the given user for a drop-down, each as an Account with
        /// its id and name.
        /// </summary>
        public List<Account> GetULBsList(string UserId)
        {
            try
            {
                CommanCls.informationLog("WardMasterOrclBAL", "GetULBsList", "Function start to get all ulbs", "Step 2");
                UserId = decrypt.DecryptStringAES(UserId);
                DataTable dt;
                List<Account> Acc = new List<Account>();
                OracleCommand cmd = new OracleCommand();

                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("WardMasterOrclBAL", "GetULBsList", "SP GETALLULB Exe", "Step 3");

                dt = ClsOracleDataBase.GetDataTable("GETALLULB", cmd, "");
                
                foreach (DataRow item in dt.Rows)
                {
                    Account account = new Account();
                    account.AccountId = item["Id"].ToString();
                    account.ULBName = item["ULBName"].ToString();
                    Acc.Add(account);
                }
                CommanCls.informationLog("WardMasterOrclBAL", "GetULBsList", "Function end to get all ulbs", "Step 4 End");
                // Sorted by ULB name in memory with the default string comparer, regardless of the
                // order the procedure returns.
                return Acc.OrderBy(x => x.ULBName).ToList();

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        
        /// <summary>
        /// Deletes a ward and returns the message text the procedure reports.
        /// </summary>
        public string DeleteWardDataById(string WardId, string LoggedinUserId, string ReviewStatus)
        {
            string msgdeletewardkey = string.Empty;

            try
            {
                CommanCls.informationLog("WardMasterOrclBAL", "DeleteWardDataById", "Function start to delete ward data", "Step 2");
                // All three inputs arrive encrypted and must decrypt to integers, or
                // Convert.ToInt32 throws before the procedure runs.
                WardId = clsEncr.DecryptStringAES(WardId);
                 LoggedinUserId = clsEncr.DecryptStringAES(LoggedinUserId);
                 ReviewStatus = clsEncr.DecryptStringAES(ReviewStatus);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_WardId", OracleDbType.Int32).Value = Convert.ToInt32(WardId);
                cmd.Parameters.Add("v_LoggedinUserId", OracleDbType.Int32).Value = Convert.ToInt32(LoggedinUserId);
                cmd.Parameters.Add("v_ReviewStatus", OracleDbType.Int32).Value = Convert.ToInt32(ReviewStatus);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("WardMasterOrclBAL", "DeleteWardDataById", "SP DELETEWARD Exe", "Step 3");
                DataTable dtresult = ClsOracleDataBase.GetDataTable("DELETEWARD", cmd, "delete");

                // The procedure's message is passed back unchanged to the caller for display; at
                // least one result row is expected.
                msgdeletewardkey = dtresult.Rows[0]["Message"].ToString();
            }
            catch (Exception)
            {
                throw;
            }
            CommanCls.informationLog("WardMasterOrclBAL", "DeleteWardDataById", "Function end to delete ward data", "Step 4 End");
            return msgdeletewardkey;
        }

        
        /// <summary>
        /// Loads one ward for the edit form, handing its id back encrypted so the caller can send
        /// it straight to SaveWardDetails.
        /// </summary>
        public WardMaster GetEditedWardId(string WardId)
        {
            try
            {
                CommanCls.informationLog("WardMasterOrclBAL", "GetEditedWardId", "Function Start to get Edited ward data", "Step 2");
                WardId = clsEncr.DecryptStringAES(WardId);
                WardMaster ward = new WardMaster();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_WardId", OracleDbType.Int32).Value = Convert.ToInt32(WardId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;


                CommanCls.informationLog("WardMasterOrclBAL", "GetEditedWardId", "SP GETEDITEDWARDBYID Exe", "Step 3");

                DataTable dt = ClsOracleDataBase.GetDataTable("GETEDITEDWARDBYID", cmd, "edit");

                // With no matching row the method returns an empty WardMaster rather than null.
                if (dt.Rows.Count > 0)
                {
                    // Re-encrypts the id with EncryptStringAES, the form that SaveWardDetails
                    // decrypts; an empty id stays empty.
                    ward.WardId = dt.Rows[0]["WardId"].ToString() == "" ? "" : decrypt.EncryptStringAES(dt.Rows[0]["WardId"].ToString());
                    ward.WardNumber = dt.Rows[0]["WardNumber"].ToString();
                    ward.WardName = dt.Rows[0]["WardName"].ToString();
                    ward.ULB = dt.Rows[0]["ULBId"].ToString();
                    ward.ULBName = dt.Rows[0]["ULBName"].ToString();
                    // The child ULB column is optional in the result set, so it is only read when
                    // the procedure returns it.
                    if (dt.Columns.Contains("CHILDULBID"))
                    { ward.ULBChildId = dt.Rows[0]["CHILDULBID"].ToString(); }
                    ward.CreatedBy = dt.Rows[0]["CreatedBy"].ToString();
                    ward.WardMasterStatus = dt.Rows[0]["WardMasterStatus"].ToString();
                    // A null or empty ReviewStatus becomes 0; otherwise the raw cell value is
                    // converted.
                    ward.ReviewStatus = Convert.ToInt32(dt.Rows[0]["ReviewStatus"].ToString() == "" ? 0 : dt.Rows[0]["ReviewStatus"]);
                }

                CommanCls.informationLog("WardMasterOrclBAL", "GetEditedWardId", "Function End to get Edited ward data", "Step 4 End");
                return ward;


            }
            catch (Exception)
            {
                throw;
            }
           

        }
        
        /// <summary>
        /// Returns every ward matching the filters in a single unpaged list for export, using the
        /// same filters and mapping as GetWardMasterData minus paging, sorting and the count.
        /// </summary>
        public List<WardMaster> GetWardMasterExport(string id, int WardId, string WardNumber, string WardName, string ULB,
          string Status, DateTime? CreatedDate, string CreatedBy, string RequestType)
        {
            DataSet ds;
            LMSBankApi.DAL.clsEncr clsEncr = new LMSBankApi.DAL.clsEncr();

            id = clsEncr.DecryptStringAES(id);
            List<WardMaster> Wardlist = new List<WardMaster>();

            try
            {
                CommanCls.informationLog("WardMasterOrclBAL", "GetWardMasterExport", "Function Start to export ward data", "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(id);
                cmd.Parameters.Add("v_WardId", OracleDbType.Int32).Value = Convert.ToInt32(WardId);
                cmd.Parameters.Add("v_WardNumber", OracleDbType.Varchar2).Value = WardNumber;
                cmd.Parameters.Add("v_WardName", OracleDbType.Varchar2).Value = WardName;
                cmd.Parameters.Add("v_ULB", OracleDbType.Varchar2).Value = ULB;
                cmd.Parameters.Add("v_status", OracleDbType.Varchar2).Value = Status;
                cmd.Parameters.Add("v_requestType", OracleDbType.Int32).Value = RequestType;
                // Unlike the paged search, the creator filter is passed in as it was given,
                // without the Encrypt step.
                cmd.Parameters.Add("v_createdby", OracleDbType.Varchar2).Value = CreatedBy;
                cmd.Parameters.Add("v_createddate", OracleDbType.Date).Value = CreatedDate;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("WardMasterOrclBAL", "GetWardMasterExport", "SP GETWardMASTERFOREXPORT Exe", "Step 2");

                // Only one output cursor is declared here, so the data set holds a single table.
                ds = LMSBankApi.DAL.ClsOracleDataBase.GetDataSet("GETWardMASTERFOREXPORT", cmd);
                DataTable dt = ds.Tables[0];
                foreach (DataRow dr in dt.Rows)
                {
                    WardMaster ward = new WardMaster();
                    ward.WardId = dr["WardId"].ToString();
                    ward.WardNumber = dr["WardNumber"].ToString();
                    ward.WardName = dr["WardName"].ToString();
                    ward.ULB = dr["ULB"].ToString();
                    ward.ULBName = dr["ULBName"].ToString();
                    ward.WardMasterStatus = dr["Status"].ToString();
                    ward.ReviewStatus = dr["ReviewStatus"].ToString() == "" ? 0 : Convert.ToInt32(dr["reviewstatus"].ToString());
                    ward.RequestType = dr["RequestType"].ToString();
                    // The creator's display name is stored encrypted and is decrypted with
                    // Decrypt, the counterpart of the Encrypt call used on the search filter.
                    ward.CreatedName = clsEncr.Decrypt(dr["CreatedName"].ToString());
                    ward.CreatedBy = dr["Createdby"].ToString();
                    ward.CreatedDate = Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt");
                    ward.DateCreated = Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd");
                    Wardlist.Add(ward);
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("GetWardMasterData", "WardMasterOrclBAL", ex);
                throw;
            }
            CommanCls.informationLog("WardMasterOrclBAL", "GetWardMasterExport", "Function End to export ward data", "Step 4 End");
            return Wardlist;
        }


    }
}
