using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI.WebControls;

namespace LMSBankApi.OracleServices
{
    public class HolidayMasterOrclBAL
    {

        DAL.clsEncr decrypt = new DAL.clsEncr();
        /// <summary>
        /// Shared Holidays object that carries the error text in the catch blocks of
        /// GetHolidayMaster and GetHolidayMasterExport. It is appended to the returned list, so a
        /// failed listing ends with an element whose ErrorMsg is set.
        /// </summary>
        LMSBankApi.Models.Holidays Objholiday = new Models.Holidays();
        /// <summary>
        /// Command field that most methods reassign at the start of each call. UploadHoliday and
        /// both BulkAuthorize overloads declare a local cmd that hides this field, and GetXmlPath
        /// uses its own separately named commands.
        /// </summary>
        OracleCommand cmd;
        /// <summary>
        /// Running count of rows that GetXmlPath accepted and wrote into the XML, one increment per
        /// appended Rows element. UploadHoliday compares it with the uploaded list's Count. On a
        /// fresh instance, five uploaded rows with five accepted give 5 == 5 and the XML is sent;
        /// with four accepted, nothing is sent and the summary reports 0 imported.
        /// </summary>
        int rowCount;
        /// <summary>
        /// Per-row flag for the single-date path. The first GetXmlPath sets it to true at the start
        /// of each row, the Date checks clear it, and it must be true before a single-date row is
        /// written to the XML.
        /// </summary>
        bool isValidSingleDate = true;
        /// <summary>
        /// Cleared when DateFrom fails the format check or is not later than the current moment.
        /// Together with isValidToDate it gates whether a multiple-date row is written to the XML.
        /// </summary>
        bool isValidFromDate = true;
        /// <summary>
        /// Cleared when DateTo fails the format check, is not in the future, is not after DateFrom,
        /// or when NoDays is 0 for a range. It gates the multiple-date XML row together with
        /// isValidFromDate.
        /// </summary>
        bool isValidToDate = true;
        #region Get Holiday List    
        /// <summary>
        /// Aim:To fetch Holiday Details
        /// </summary>
        /// <param name="HolidayId"></param>
        /// <param name="PageNo"></param>
        /// <param name="PageSize"></param>
        /// <param name="BankName"></param>
        /// <param name="HolidayName"></param>
        /// <param name="HolidayType"></param>
        /// <param name="CreatedBy"></param>
        /// <param name="CreatedDate"></param>
        /// <param name="HolidayDate"></param>
        /// <param name="RequestType"></param>
        /// <param name="Status"></param>
        /// <param name="SortOrder"></param>
        /// <returns></returns>
        public List<Holidays> GetHolidayMaster(string HolidayId, string PageNo, string PageSize, string BankName, string HolidayName, string HolidayType, string CreatedBy, DateTime? CreatedDate, DateTime? HolidayDate, string RequestType, string Status, string SortOrder)
        {
            // The result list is created before the try block so the catch block can return it. On
            // failure it holds any rows already mapped, followed by the Objholiday error item.
            List<Holidays> lstHolidays = new List<Holidays>();
            try
            {
                CommanCls.informationLog("HolidayMasterOrclBAL", "GetHolidayMaster", "Function start", "Step 2");
                DAL.clsEncr decrypt = new clsEncr();
                // Every filter arrives AES-encrypted and is replaced in place by its plain text.
                // Below, an empty decrypted value is sent as null, except HolidayId, which becomes
                // 0.
                HolidayId = decrypt.DecryptStringAES(HolidayId);
                PageNo = decrypt.DecryptStringAES(PageNo);
                PageSize = decrypt.DecryptStringAES(PageSize);
                BankName = decrypt.DecryptStringAES(BankName);
                HolidayName = decrypt.DecryptStringAES(HolidayName);
                HolidayType = decrypt.DecryptStringAES(HolidayType);
                CreatedBy = decrypt.DecryptStringAES(CreatedBy);
                RequestType = decrypt.DecryptStringAES(RequestType);
                Status = decrypt.DecryptStringAES(Status);
                SortOrder = decrypt.DecryptStringAES(SortOrder);
                // Second clsEncr instance, used only to decode the FirstName column of each result
                // row with Decrypt rather than the AES routine.
                DAL.clsEncr enc = new DAL.clsEncr();
                cmd = new OracleCommand();          //new oracle dbhelper function use to fill dataset which take (sp name and parameters)
                // An empty id is sent as 0. A non-numeric decrypted value makes Convert.ToInt32
                // throw, which ends in the catch block with the error item.
                cmd.Parameters.Add("v_holidayId", OracleDbType.Int32).Value = HolidayId == "" ? 0 : Convert.ToInt32(HolidayId);
                // Page number and page size are passed as their decrypted text into Int32-typed
                // parameters, with no conversion here. Empty text is sent as null.
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = PageNo == "" ? null : PageNo;
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = PageSize == "" ? null : PageSize;
                cmd.Parameters.Add("v_BankName", OracleDbType.Varchar2).Value = BankName == "" ? null : BankName;
                cmd.Parameters.Add("v_HolidayName", OracleDbType.Varchar2).Value = HolidayName == "" ? null : HolidayName;
                cmd.Parameters.Add("v_HolidayType", OracleDbType.Varchar2).Value = HolidayType == "" ? null : HolidayType;
                // CreatedBy is AES-decrypted and then re-encoded with clsEncr.Encrypt before it is
                // sent. This is the same scheme whose Decrypt is applied to the FirstName column
                // further down, so the filter value matches that encoding.
                cmd.Parameters.Add("v_CreatedBy", OracleDbType.Varchar2).Value = CreatedBy == "" ? null : decrypt.Encrypt(CreatedBy);
                // Both nullable dates are assigned as they are. A null DateTime? leaves the
                // parameter value null, and no decryption applies because these arguments are not
                // strings.
                cmd.Parameters.Add("v_CreatedDate", OracleDbType.Date).Value = CreatedDate;
                cmd.Parameters.Add("v_HolidayDate", OracleDbType.Date).Value = HolidayDate;
                cmd.Parameters.Add("v_RequestType", OracleDbType.Int32).Value = RequestType == "" ? null : RequestType;
                cmd.Parameters.Add("v_Status", OracleDbType.Int32).Value = Status == "" ? null : Status;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = SortOrder == "" ? null : SortOrder;
                // The procedure fills two ref cursors. The code reads the first resulting table as
                // the page of holiday rows and the second as a one-row table holding the total
                // count used for paging.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;//cursor parameter is a reference type parameter
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HolidayMasterOrclBAL", "GetHolidayMaster", "SP GETHOLIDAYMASTER ", "Step 3");
                DataSet dtst = ClsOracleDataBase.GetDataSet("GETHOLIDAYMASTER", cmd);
                DataTable dt1 = dtst.Tables[0];
                DataTable total = dtst.Tables[1];
                // When no rows come back the list stays empty. The count table is not read at all
                // in that case.
                if (dt1.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt1.Rows)
                    {
                        LMSBankApi.Models.Holidays HolidayObj = new Models.Holidays();

                        // Integer columns are converted through ToString, so a DBNull becomes an
                        // empty string and Convert.ToInt32 throws. The catch block then returns
                        // the rows mapped so far plus the error item instead of a complete list.
                        HolidayObj.HolidayId = Convert.ToInt32(dr["HolidayId"].ToString());
                        HolidayObj.CountryId = Convert.ToInt32(dr["CountryId"].ToString());
                        HolidayObj.StateId = Convert.ToInt32(dr["StateId"].ToString());
                        HolidayObj.CityId = Convert.ToInt32(dr["CityId"]);
                        // The conditional yields the cell's text either way, so the net effect is
                        // ToString, with DBNull mapped to an empty string.
                        HolidayObj.CorrespondentBank = dr["CorrespondentBank"].ToString() == "" ? "" : dr["CorrespondentBank"].ToString();
                        HolidayObj.BankName = dr["BankName"].ToString() == "" ? "" : dr["BankName"].ToString();
                        HolidayObj.BranchName = dr["BranchName"].ToString() == "" ? "" : dr["BranchName"].ToString();
                        HolidayObj.BranchCode = dr["BranchCode"].ToString() == "" ? "" : dr["BranchCode"].ToString();
                        HolidayObj.Leave = dr["Leave"].ToString();
                        // Each date is emitted twice: as yyyy-MM-dd here for date inputs and
                        // sorting, and as dd-MM-yyyy in the formated fields below for display. Day
                        // 5 of month 3 gives yyyy-03-05 and 05-03-yyyy. An empty cell gives an
                        // empty string in both.
                        HolidayObj.Date = dr["Date_"].ToString() == "" ? "" : Convert.ToDateTime(dr["Date_"]).ToString("yyyy-MM-dd");
                        HolidayObj.HolidayType = dr["HolidayType"].ToString();
                        HolidayObj.Holiday = dr["Holiday"].ToString();
                        HolidayObj.DateFrom = dr["DateFrom"].ToString() == "" ? "" : Convert.ToDateTime(dr["DateFrom"]).ToString("yyyy-MM-dd");
                        HolidayObj.DateTo = dr["DateTo"].ToString() == "" ? "" : Convert.ToDateTime(dr["DateTo"]).ToString("yyyy-MM-dd");
                        HolidayObj.NoDays = Convert.ToInt32(dr["NoDays"].ToString());
                        HolidayObj.IsHolidayWorking = dr["IsHolidayWorking"].ToString();
                        // FirstName is read in encoded form and decoded with clsEncr.Decrypt,
                        // while UpdatedName below is copied as it comes.
                        HolidayObj.CreatedName = enc.Decrypt(dr["FirstName"].ToString());
                        // sortdate must be non-null. It produces both a sortable yyyy-MM-dd
                        // DateCreated and a 12-hour CreatedDate with an AM/PM marker, for example
                        // 05-03-yyyy 02:30 PM.
                        HolidayObj.DateCreated = Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd");
                        HolidayObj.CreatedDate = Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt");
                        HolidayObj.UpdatedName = dr["UpdatedName"].ToString();
                        HolidayObj.UpdatedDate = dr["UpdatedDate"].ToString() == "" ? "" : Convert.ToDateTime(dr["UpdatedDate"]).ToString("dd-MM-yyyy hh:mm tt");
                        HolidayObj.Status = dr["HolidayStatus"].ToString();
                        HolidayObj.RequestType = dr["RequestType"].ToString();
                        // An empty ReviewStatus maps to 0. Otherwise the raw cell object is
                        // converted, so a non-numeric value throws.
                        HolidayObj.ReviewStatus = Convert.ToInt32(dr["ReviewStatus"].ToString() == "" ? 0 : dr["ReviewStatus"]);
                        HolidayObj.BranchId = dr["branchid"].ToString() == "" ? "" : dr["branchid"].ToString();
                        HolidayObj.formatedDate = dr["Date_"].ToString() == "" ? "" : Convert.ToDateTime(dr["Date_"]).ToString("dd-MM-yyyy");
                        HolidayObj.formatedFrDate = dr["DateFrom"].ToString() == "" ? "" : Convert.ToDateTime(dr["DateFrom"]).ToString("dd-MM-yyyy");
                        HolidayObj.formatedToDate = dr["DateTo"].ToString() == "" ? "" : Convert.ToDateTime(dr["DateTo"]).ToString("dd-MM-yyyy");
                        HolidayObj.CorrespondentName = dr["CorrespondentBankName"].ToString() == "" ? "" : dr["CorrespondentBankName"].ToString();
                        HolidayObj.IsHolidayWorkingName = dr["IsHolidayWorkingName"].ToString();
                        HolidayObj.CreatedBy = Convert.ToInt32(dr["CreatedBy"]);
                        // Always false at mapping time; nothing in this method enables it.
                        HolidayObj.IsholidayDisabled = false;
                        // Every item carries the same grand total taken from the first row of the
                        // count table, not the number of rows on this page. If that table were
                        // empty, indexing Rows[0] would throw.
                        HolidayObj.HolidayListCount = Convert.ToInt32(total.Rows[0]["count"].ToString());
                        // A null updater becomes 0 so the int property can be filled for records
                        // that were never updated.
                        HolidayObj.UpdatedBy = dr["UpdatedBy"].ToString() == "" ? 0 : Convert.ToInt32(dr["UpdatedBy"]);
                        HolidayObj.HolidayStatusNumber = Convert.ToInt32(dr["HolidayStatusNumber"]);
                        lstHolidays.Add(HolidayObj);
                    }
                }
                CommanCls.informationLog("HolidayMasterOrclBAL", "GetHolidayMaster", "Function End ", "Step 4");
                return lstHolidays;
            }
            catch (Exception ex)
            {
                // The error item is appended only when the exception message is non-empty. Either
                // way, the list is returned to the caller rather than the exception being thrown.
                if (ex.Message != "")
                {
                    CommanCls objcls = new CommanCls();
                    // The text produced by CommanCls.ErrorFun is stored on the shared Objholiday,
                    // and that same object is appended as the last list element.
                    Objholiday.ErrorMsg = objcls.ErrorFun();
                    lstHolidays.Add(Objholiday);
                }
                return lstHolidays;
            }
        }
        #endregion

        #region Add Edit Holiday    
        /// <summary>
        /// Aim:To Add or Edit Holiday details
        /// </summary>
        /// <param name="HolidayObj"></param>
        /// <returns></returns>
        public Holidays AddEditHoliday(Holidays HolidayObj)
        {
            DAL.clsEncr decrypt = new clsEncr();
            // Decryption of the user id happens outside the try block, so a failure here reaches
            // the caller as an exception. The decrypted value is converted three times below, for
            // the creator, the updater and the user id.
            string userId = decrypt.DecryptStringAES(HolidayObj.UserId.ToString());
            string ErrMsg = "";
            int ReturnValue = 0;
            try
            {
                CommanCls.informationLog("HolidayMasterOrclBAL", "AddEditHoliday", "Function Start", "Step 2");
                cmd = new OracleCommand();
                // This is one of the few calls that sets CommandType explicitly. Parameters are
                // added with Add(name, value), so their Oracle types come from the .NET values
                // passed.
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("v_HolidayId", HolidayObj.HolidayId);
                cmd.Parameters.Add("v_CountryId", HolidayObj.CountryId);
                cmd.Parameters.Add("v_StateId", HolidayObj.StateId);
                cmd.Parameters.Add("v_CityId", HolidayObj.CityId);
                cmd.Parameters.Add("v_CorrespondentBank", HolidayObj.CorrespondentBank);
                cmd.Parameters.Add("v_BankName", HolidayObj.BankName);
                cmd.Parameters.Add("v_BranchName", HolidayObj.BranchId);
                cmd.Parameters.Add("v_BranchCode", HolidayObj.BranchCode);
                cmd.Parameters.Add("v_Leave", HolidayObj.Leave);
                // Date, DateFrom and DateTo travel as the model's string values, with no
                // reformatting in this method.
                cmd.Parameters.Add("v_Date", HolidayObj.Date);
                cmd.Parameters.Add("v_HolidayType", HolidayObj.HolidayType);
                cmd.Parameters.Add("v_Holiday", HolidayObj.Holiday);
                cmd.Parameters.Add("v_DateFrom", HolidayObj.DateFrom);
                cmd.Parameters.Add("v_DateTo", HolidayObj.DateTo);
                cmd.Parameters.Add("v_NoDays", HolidayObj.NoDays);
                cmd.Parameters.Add("v_IsHolidayWorking", HolidayObj.IsHolidayWorking);
                cmd.Parameters.Add("v_createdBy", Convert.ToInt32(userId));
                cmd.Parameters.Add("v_updtedBy", Convert.ToInt32(userId));
                // Status is a string on the model and must hold an integer. Otherwise
                // Convert.ToInt32 throws and the object comes back with ErrorMsg set.
                cmd.Parameters.Add("v_Status", Convert.ToInt32(HolidayObj.Status));
                cmd.Parameters.Add("v_ReviewStatus", HolidayObj.ReviewStatus);
                cmd.Parameters.Add("v_UserId", Convert.ToInt32(userId));
                // The output cursor yields a single row. Its currentId, NewMessage and
                // ReviewStatus columns are copied back onto the same object below.
                cmd.Parameters.Add("v_Message", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HolidayMasterOrclBAL", "AddEditHoliday", "SP INSERTUPDATEHOLIDAYMASTER", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("INSERTUPDATEHOLIDAYMASTER", cmd);
                // The incoming object is updated in place and returned. The caller therefore gets
                // whatever id the procedure reports as currentId, together with its message and
                // the review status it settled on.
                HolidayObj.HolidayId = Convert.ToInt32(ds.Tables[0].Rows[0]["currentId"]);
                HolidayObj.Message = Convert.ToString(ds.Tables[0].Rows[0]["NewMessage"]);
                HolidayObj.ReviewStatus = Convert.ToInt32(ds.Tables[0].Rows[0]["ReviewStatus"]);
                CommanCls.informationLog("HolidayMasterOrclBAL", "AddEditHoliday", "Function End", "Step 4");
                return HolidayObj;
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls objcls = new CommanCls();
                    ErrMsg = objcls.ErrorFun();
                    // On failure the same object comes back with ErrorMsg filled. HolidayId,
                    // Message and ReviewStatus keep the values they had when the exception
                    // occurred.
                    HolidayObj.ErrorMsg = ErrMsg;
                }
                return HolidayObj;
            }
        }
        #endregion

        #region Delete Holiday    
        /// <summary>
        /// Aim:Method is used to Delete Holiday Details
        /// </summary>
        /// <param name="HolidayId"></param>
        /// <param name="LoggedinUserId"></param>
        /// <param name="ReviewStatus"></param>
        /// <returns></returns>
        public string DeleteHolidayMaster(string HolidayId,string LoggedinUserId,string ReviewStatus)
        {
            string OutPut = string.Empty;
            // The command is created before the try block and decryption happens inside it, so any
            // bad input ends in the catch block and is returned as text.
            cmd = new OracleCommand();
            try
            {
                CommanCls.informationLog("HolidayMasterOrclBAL", "DeleteHolidayMaster", "Function start", "Step 2");
                DAL.clsEncr decrypt = new clsEncr();
                // All three arguments must decrypt to integers. An empty result makes
                // Convert.ToInt32 throw, and the method then returns the ErrorFun text.
                string strHolidayId = decrypt.DecryptStringAES(HolidayId);
                string strLoggedinUserId = decrypt.DecryptStringAES(LoggedinUserId);
                string strReviewStatus = decrypt.DecryptStringAES(ReviewStatus);
                cmd.Parameters.Add("v_HolidayId", OracleDbType.Int32).Value = Convert.ToInt32(strHolidayId);
                cmd.Parameters.Add("v_LoggedinUserId", OracleDbType.Int32).Value = Convert.ToInt32(strLoggedinUserId);
                cmd.Parameters.Add("v_ReviewStatus", OracleDbType.Int32).Value = Convert.ToInt32(strReviewStatus);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;//cursor parameter is a reference type parameter
                CommanCls.informationLog("HolidayMasterOrclBAL", "DeleteHolidayMaster", "SP DeleteHolidayMaster ", "Step 3");
                // The procedure's single cursor is read into a table named delete. The first row's
                // Message column is the return value.
                DataTable dtst = ClsOracleDataBase.GetDataTable("DeleteHolidayMaster", cmd, "delete");
                // If the cursor returns no rows, Rows[0] throws. The procedure's message and the
                // error text both reach the caller as one plain string, so callers can only tell
                // them apart by content.
                OutPut = dtst.Rows[0]["Message"].ToString();
                CommanCls.informationLog("HolidayMasterOrclBAL", "DeleteHolidayMaster", "Function End ", "Step 4");
                return OutPut;
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls objcls = new CommanCls();
                    OutPut = objcls.ErrorFun();
                }
                return OutPut;
            }
        }
        #endregion

        #region Get Created  and Updated Details    
        /// <summary>
        /// Aim:To Fetch Created and Updated User And Date Of Holiday
        /// </summary>
        /// <param name="holidayId"></param>
        /// <returns></returns>
        public List<HolidayCreatedUpdated> GetCreatedNUpatedDateOfHolidayMaster(string holidayId)
        {
            string ErrMsg = string.Empty;
            var lstcreatedNupdated = new List<HolidayCreatedUpdated>();
            try
            {
                CommanCls.informationLog("HolidayMasterOrclBAL", "GetCreatedNUpatedDateOfHolidayMaster", "Get Created and Upated Date Of Holiday Master", "Step 2");
                DAL.clsEncr decrypt = new DAL.clsEncr();
                // The encrypted id is decrypted and must be an integer, or the catch block returns
                // the list as built so far.
                string hldrId = decrypt.DecryptStringAES(holidayId);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_holidayId", OracleDbType.Int32).Value = Convert.ToInt32(hldrId);
                // Two cursors come back. The first table holds the creator row and the second
                // holds the last updater row, each with FirstName, LastName and a date column.
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;//cursor parameter is a reference type parameter
                CommanCls.informationLog("HolidayMasterOrclBAL", "GetCreatedNUpatedDateOfHolidayMaster", "SP GetCreatedNUpatedDateOfHolidayMaster", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("GetCreatedNUpatedDateOfHolidayMaster", cmd);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // The user name is built from the decoded first and last names joined by a
                    // space. Only CreatedDate is filled on this entry, and the date is kept as the
                    // database text.
                    lstcreatedNupdated.Add(new HolidayCreatedUpdated
                    {
                        UserName = decrypt.Decrypt(ds.Tables[0].Rows[0]["FirstName"].ToString()) + " " + decrypt.Decrypt(ds.Tables[0].Rows[0]["LastName"].ToString()),
                        CreatedDate = ds.Tables[0].Rows[0]["createddate"].ToString()
                    });
                }
                // The updater entry is added only when the second table has a row. The list can
                // therefore hold zero, one or two items, and callers should tell them apart by
                // which date property is set, not by position.
                if (ds.Tables[1].Rows.Count > 0)
                {
                    lstcreatedNupdated.Add(new HolidayCreatedUpdated
                    {
                        UserName = decrypt.Decrypt(ds.Tables[1].Rows[0]["FirstName"].ToString()) + " " + decrypt.Decrypt(ds.Tables[1].Rows[0]["LastName"].ToString()),
                        UpdatedDate = ds.Tables[1].Rows[0]["UpdatedDate"].ToString()
                    });
                }
                CommanCls.informationLog("HolidayMasterOrclBAL", "GetCreatedNUpatedDateOfHolidayMaster", "Function End", "Step 4");
                return lstcreatedNupdated;
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls objcls = new CommanCls();
                    ErrMsg = objcls.ErrorFun();
                }
                // On failure the list is returned with any entries already added, and the ErrorFun
                // text does not reach the caller.
                return lstcreatedNupdated;
            }
        }
        #endregion

        #region Holiday Working Save    
        /// <summary>
        /// Aim:To Add Or Edit Holiday as working
        /// </summary>
        /// <param name="HolidayId"></param>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public string HolidayAsWorking(string HolidayId,string UserId)
        {
            string ErrMsg = string.Empty;
            cmd = new OracleCommand();
            try
            {
                CommanCls.informationLog("HolidayMasterOrclBAL", "HolidayAsWorking", "Function start", "Step 2");
                DAL.clsEncr decrypt = new clsEncr();
                string strHolidayId = decrypt.DecryptStringAES(HolidayId);
                string strUserId = decrypt.DecryptStringAES(UserId);
                cmd.CommandType = CommandType.StoredProcedure;
                // These parameters use an @ prefix and carry the decrypted strings as they are, so
                // their Oracle types are inferred from string values rather than declared as
                // Int32.
                cmd.Parameters.Add("@HolidayId", strHolidayId);
                cmd.Parameters.Add("@UserId", strUserId);
                CommanCls.informationLog("HolidayMasterOrclBAL", "HolidayAsWorking", "SP InsertUpdateHolidayAsWorking ", "Step 3");
                // The returned data set is ignored. Reaching the next line counts as success.
                ClsOracleDataBase.GetDataSet("InsertUpdateHolidayAsWorking", cmd);
                CommanCls.informationLog("HolidayMasterOrclBAL", "HolidayAsWorking", "Function End ", "Step 4");
                // Callers receive either this fixed confirmation text or the ErrorFun text from
                // the catch block.
                return ErrMsg = "Holiday as working save";
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {

                    CommanCls objcls = new CommanCls();
                    ErrMsg = objcls.ErrorFun();
                }
                return ErrMsg;
            }
        }
        #endregion

        #region Upload Attachment    
        /// <summary>
        /// Aim:Method used to upload holidays
        /// </summary>
        /// <param name="uploadHoliday"></param>
        /// <param name="headerColumns"></param>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public StringBuilder UploadHoliday(List<UploadHoliday> uploadHoliday, string headerColumns, string UserId)
        {

            DAL.clsEncr decrypt = new clsEncr();
            // The header list arrives encrypted and is decrypted outside the try block. UserId is
            // decrypted later, only when every row has been accepted.
            string headerColumns1 = decrypt.DecryptStringAES(headerColumns);
            string OutPut = string.Empty;
            string ErrMsg = string.Empty;
            StringBuilder returnResult = new StringBuilder();
            try
            {
                CommanCls.informationLog("HolidayMasterOrclBAL", "UploadHoliday", "Function start", "Step 2");
                bool isValidColumn = true;
                //Holiday Table Columns names in a list
                List<String> tablecolumns = new List<String>()
                {
                 "CorrespondentBank",
                 "BankName",
                 "BranchName",
                 "BranchCode",
                 "Leave",
                 "Date",
                 "HolidayType",
                 "Holiday",
                 "DateFrom",
                 "DateTo",
                 "NoDays",
                 "IsHolidayWorking",
                 "Country",
                 "State",
                 "City"

                };
                StringBuilder sbErrorColumns = new StringBuilder();
                // Headers are split on commas without trimming. "BankName, BranchName" yields "
                // BranchName" with a leading space, which fails the lookup and is reported as a
                // bad column.
                string[] headers = headerColumns1.Split(',');
                foreach (string item in headers)
                {
                    // Every unknown header is collected, each followed by ", ". Headers
                    // "BankName,Region" produce the text "Red,@Region,  Column does not belong to
                    // the table ,<br/>".
                    if (!tablecolumns.Contains(item))
                    {
                        isValidColumn = false;
                        sbErrorColumns.Append(item + ", ");
                    }
                }
                if (isValidColumn)
                {
                    // GetXmlPath appends one line per failed check to returnResult, which is
                    // passed by reference. It returns the XML of accepted rows and increments
                    // rowCount once per accepted row.
                    string xmlpath = GetXmlPath(uploadHoliday, headerColumns1, ref returnResult);

                    if (xmlpath.Length > 0)
                    {
                        //To match count of upload data
                        if (uploadHoliday.Count() == rowCount)
                        {
                            DAL.clsEncr decryptUser = new DAL.clsEncr();
                            string strUserId = decryptUser.DecryptStringAES(UserId);
                            OracleCommand cmd = new OracleCommand();
                            // The whole XML text is bound to an XmlType parameter, and the
                            // decrypted user id must be an integer.
                            cmd.Parameters.Add("v_UploadHolidayXml", OracleDbType.XmlType).Value = xmlpath;
                            cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(strUserId);
                            cmd.Parameters.Add("v_Cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                            CommanCls.informationLog("HolidayMasterOrclBAL", "UploadHoliday", "SP UDPUploadHoliday ", "Step 3");
                            DataTable dt = ClsOracleDataBase.GetDataTable("UDPUploadHoliday", cmd, "uploadHoliday");
                            // The procedure's Message is expected to be a count of imported rows.
                            // A non-numeric value makes the Convert.ToInt32 below throw, and the
                            // method returns returnResult without any summary.
                            OutPut = Convert.ToString(dt.Rows[0]["Message"]);
                        }
                        else
                        {
                            OutPut = "0";
                        }
                        // There are three outcomes, each led by a colour word and a comma. Red
                        // means nothing was imported, Green means the reported count equals the
                        // input count, and Orange covers any other count. With 10 rows and a
                        // reported "7", the text is "Orange,<br/> Records 7 / 10 imported, Please
                        // see below details for Failed records".
                        if (OutPut == "0")
                        {
                            ErrMsg = "Records " + OutPut.ToString() + " / " + uploadHoliday.Count.ToString() + " imported, Please see below details for Failed records";
                            // Insert at position 0 puts the summary ahead of the per-row messages
                            // that GetXmlPath already appended.
                            returnResult.Insert(0, "Red,<br/> " + ErrMsg + ",<br/> <b>Import Summary</b> <br/> ");
                        }
                        else if (Convert.ToInt32(OutPut) == uploadHoliday.Count)
                        {
                            ErrMsg = "Records " + OutPut.ToString() + " / " + uploadHoliday.Count.ToString() + " imported";
                            returnResult.Insert(0, "Green,<br/> " + ErrMsg + ",<br/>");
                        }
                        else
                        {
                            ErrMsg = "Records " + OutPut.ToString() + " / " + uploadHoliday.Count.ToString() + " imported, Please see below details for Failed records";
                            returnResult.Insert(0, "Orange,<br/> " + ErrMsg + ",<br/> <b>Import Summary</b> <br/>");
                        }
                    }
                    else
                    {
                        OutPut = "File not found";
                        returnResult.Insert(0, OutPut + "<br/>");
                    }
                }
                else
                {
                    // A header failure skips row validation entirely. Only the list of bad column
                    // names is returned, with no per-row messages.
                    returnResult.Insert(0,"Red,@" + sbErrorColumns.ToString() + " Column does not belong to the table ,<br/>");
                }
            }
            catch (Exception ex)
            {
                // The exception is logged under the controller's name, and returnResult is
                // returned with whatever messages it held when the failure occurred.
                CommanCls.logerrors("HolidayMasterApiController", "UploadHoliday", ex);
            }
            CommanCls.informationLog("HolidayMasterOrclBAL", "UploadHoliday", "Function End ", "Step 4");
            return returnResult;
        }

        /// <summary>
        /// Aim:Method used to create xml for upload holiday data
        /// </summary>
        /// <param name="uploadHoliday"></param>
        /// <param name="headerColumns1"></param>
        /// <param name="returnResult"></param>
        /// <returns></returns>
        public string GetXmlPath(List<UploadHoliday> uploadHoliday, string headerColumns1, ref StringBuilder returnResult)
        {
            // The loop checks every upload row in turn. It resolves branch, country, state and
            // city through lookup procedures, appends numbered error lines to returnResult, runs a
            // duplicate check, and writes one Rows element only when every check for either the
            // single-date or the date-range shape passes. An exception thrown from a lookup or a
            // date conversion is not caught here, so it ends the whole upload in the caller's
            // catch block.
            bool corrBank;
            bool isholidayType = true;
            bool isleave = true;
            int emptyrows = 0;
            int lastRow = 1;
            int branchId = 0;
            string branchCode = string.Empty;
            // lastRow starts at 1 and is advanced once before the loop, so the first item is
            // reported as row 2, one past a header row. The second item is row 3, and so on.
            lastRow++;
            string currentDate = Convert.ToDateTime(DateTime.Today).ToString("dd-MM-yyyy");
            // Only cityCode gets an initializer. stateCode is always assigned by the state lookup
            // before it is read.
            int stateCode, cityCode = 0;
            StringBuilder sb = new StringBuilder();
            sb.Append("<UploadHoliday>");
            foreach (var item in uploadHoliday)
            {
                // corrBank and isValidSingleDate are set back to true at the start of each row, so
                // failures on one row do not block the next row on these two checks.
                corrBank = true;
                isValidSingleDate = true;
                DataTable dttable = new DataTable();
                //Check branch code and branch id properly matches
                if (item.BranchCode != "" && item.BranchCode != null)
                {
                    OracleCommand dsBranchCode = new OracleCommand();
                    OracleCommand dsBrnachId = new OracleCommand();
                    dsBrnachId.Parameters.Add("v_Flag", OracleDbType.Varchar2).Value = "Branch";
                    dsBrnachId.Parameters.Add("v_BranchName", OracleDbType.Varchar2).Value = item.BranchName;
                    dsBrnachId.Parameters.Add("v_BranchCode", OracleDbType.Varchar2).Value = "";
                    dsBrnachId.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    DataTable dtBrnachId = ClsOracleDataBase.GetDataTable("UDPGetBranchIdByBranchNameforHoliday", dsBrnachId, "tblbranch");
                    if (dtBrnachId.Rows.Count > 0)
                    {
                        // A branch name that matches nothing leaves branchId at 0. That later
                        // produces the "does not belong" message and blocks the row from the XML.
                        branchId = Convert.ToInt32(dtBrnachId.Rows[0]["branchid"]);
                    }
                    else
                    {
                        branchId = 0;
                    }
                    OracleCommand dsBranchBrnachCode = new OracleCommand();
                    dsBranchBrnachCode.Parameters.Add("v_Flag", OracleDbType.Varchar2).Value = "Code";
                    dsBranchBrnachCode.Parameters.Add("v_BranchName", OracleDbType.Varchar2).Value = "";
                    dsBranchBrnachCode.Parameters.Add("v_BranchCode", OracleDbType.Varchar2).Value = item.BranchCode;
                    dsBranchBrnachCode.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    DataTable dtBranchBrnachCode = ClsOracleDataBase.GetDataTable("UDPGetBranchIdByBranchNameforHoliday", dsBranchBrnachCode, "code");

                    if (dtBranchBrnachCode.Rows.Count > 0)
                    {
                        // The branch code written to the XML is this looked-up value, not the text
                        // from the file.
                        branchCode = Convert.ToString(dtBranchBrnachCode.Rows[0]["branchcode"]);
                    }
                    else
                    {
                        branchCode = "";
                    }
                }
                //CorrespondentBank
                if (item.CorrespondentBank == null)
                {
                    returnResult.Append(lastRow.ToString() + " Correspondent Bank is required.<br/>");
                }
                //Bankname
                if (item.BankName == null)
                {
                    returnResult.Append(lastRow.ToString() + " Bank Name is required.<br/>");
                }
                if (item.CorrespondentBank != null)
                {
                    // The comparison is case-insensitive, so YES, Yes and yes are all accepted.
                    // Any other value clears corrBank and keeps the row out of the XML.
                    if (item.CorrespondentBank.ToLower() != "no" && item.CorrespondentBank.ToLower() != "yes")
                    {
                        corrBank = false;
                        returnResult.Append(lastRow.ToString() + " Correspondent Bank Type does not belong to the table.<br/>");
                    }

                    // A row marked as not correspondent must name the one home bank, in either of
                    // two spellings compared in lower case. Any other bank name clears corrBank.
                    if (item.CorrespondentBank.ToLower() == "no")
                    {
                        string strbankName = item.BankName.ToLower();

                        if ((item.BankName.ToLower() != "selsavo") && (item.BankName.ToLower() != "selsavo bank"))
                        {
                            corrBank = false;
                            returnResult.Append(lastRow.ToString() + " Bank name is other than SELSAVO BANK.<br/>");
                        }
                    }
                }
                //Branch Code
                if (item.BranchCode == null)
                {
                    returnResult.Append(lastRow.ToString() + "  Branch Code is required.<br/>");
                }
                if (item.BranchCode != null)
                {
                    // A branch code was supplied but the Code lookup found nothing, so branchCode
                    // is empty.
                    if (branchCode == "" || branchCode == null)
                    {
                        returnResult.Append(lastRow.ToString() + " Branch code does not belong to the table.<br/>");
                    }
                }
                //Branch Name
                if (item.BranchName == null)
                {
                    returnResult.Append(lastRow.ToString() + " Branch Name is required.<br/>");
                }
                // A branch name was supplied but the Branch lookup returned no id.
                if (item.BranchName != null && branchId == 0)
                {
                    returnResult.Append(lastRow.ToString() + " Branch Name does not belong to the table.<br/>");
                }
                //Leave
                if (item.Leave == null)
                {
                    returnResult.Append(lastRow.ToString() + " Leave is required.<br/>");
                }
                //HolidayType
                if (item.HolidayType == null)
                {
                    returnResult.Append(lastRow.ToString() + " Holiday Type is required.<br/>");
                }
                if (item.HolidayType != null)
                {
                    // Holiday type must be national or regional in any letter case. Any other
                    // value clears isholidayType for the rest of the loop.
                    if (item.HolidayType.ToLower() != "national" && item.HolidayType.ToLower() != "regional")
                    {
                        returnResult.Append(lastRow.ToString() + " Holiday Type does not belong to the table.<br/>");
                        isholidayType = false;
                    }
                }
                if (item.Leave != null)
                {
                    // Leave must be single or multiple in any letter case. A single leave needs
                    // Date and must not have both DateFrom and DateTo. A multiple leave needs both
                    // range dates and no Date. Each breach clears isleave.
                    if (item.Leave.ToLower() != "single" && item.Leave.ToLower() != "multiple")
                    {
                        returnResult.Append(lastRow.ToString() + " Leave does not belong to the table.<br/>");
                        isleave = false;
                    }
                    if (item.Leave.ToLower() == "single")
                    {
                        if (item.Date == null)
                        {
                            returnResult.Append(lastRow.ToString() + " Date is required.<br/>");
                            isleave = false;
                        }
                        if (item.DateFrom != null && item.DateTo != null)
                        {
                            returnResult.Append(lastRow.ToString() + " If Leave type is Single then FromDate and ToDate is not required.<br/>");
                            isleave = false;
                        }
                    }

                    if (item.Leave.ToLower() == "multiple")
                    {
                        if (item.DateFrom == null)
                        {
                            returnResult.Append(lastRow.ToString() + " FromDate is required.<br/>");
                            isleave = false;
                        }
                        if (item.DateTo == null)
                        {
                            returnResult.Append(lastRow.ToString() + " ToDate is required.<br/>");
                            isleave = false;
                        }
                        if (item.Date != null)
                        {
                            returnResult.Append(lastRow.ToString() + " If Leave is Multiple then Date is not required.<br/>");
                            isleave = false;
                        }
                    }
                }
                //Holiday
                if (item.Holiday == null)
                {
                    returnResult.Append(lastRow.ToString() + " Holiday is required.<br/>");
                }
                //Country
                if (item.Country == null)
                {
                    returnResult.Append(lastRow.ToString() + " Country is required.<br/>");
                }
                //State
                if (item.State == null)
                {
                    returnResult.Append(lastRow.ToString() + "  State is required.<br/>");
                }
                //City
                if (item.City == null)
                {
                    returnResult.Append(lastRow.ToString() + " City is required.<br/>");
                }
                //IsHolidayWorking
                if (item.IsHolidayWorking == null)
                {
                    returnResult.Append(lastRow.ToString() + " IsHolidayWorking is required.<br/>");
                }
                //CountryId
                OracleCommand dsCountryId = new OracleCommand();
                dsCountryId.Parameters.Add("v_Flag", OracleDbType.Varchar2).Value = "Country";
                dsCountryId.Parameters.Add("v_CountryName", OracleDbType.Varchar2).Value = item.Country;
                dsCountryId.Parameters.Add("v_StateName", OracleDbType.Varchar2).Value = null;
                dsCountryId.Parameters.Add("v_CityName", OracleDbType.Varchar2).Value = null;
                dsCountryId.Parameters.Add("v_iCountryId", OracleDbType.Int32).Value = 0;
                dsCountryId.Parameters.Add("v_iStateId", OracleDbType.Int32).Value = 0;
                dsCountryId.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                int countryId = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPValidateStateCity", dsCountryId));
                //StateId
                OracleCommand dsStateId = new OracleCommand();
                dsStateId.Parameters.Add("v_Flag", OracleDbType.Varchar2).Value = "State";
                dsStateId.Parameters.Add("v_CountryName", OracleDbType.Varchar2).Value = null;
                dsStateId.Parameters.Add("v_StateName", OracleDbType.Varchar2).Value = item.State;
                dsStateId.Parameters.Add("v_CityName", OracleDbType.Varchar2).Value = null;
                dsStateId.Parameters.Add("v_iCountryId", OracleDbType.Int32).Value = countryId;
                dsStateId.Parameters.Add("v_iStateId", OracleDbType.Int32).Value = 0;
                dsStateId.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                stateCode = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPValidateStateCity", dsStateId));

                //CityId
                OracleCommand dsCityId = new OracleCommand();
                dsCityId.Parameters.Add("v_Flag", OracleDbType.Varchar2).Value = "City";
                dsCityId.Parameters.Add("v_CountryName", OracleDbType.Varchar2).Value = null;
                dsCityId.Parameters.Add("v_StateName", OracleDbType.Varchar2).Value = null;
                dsCityId.Parameters.Add("v_CityName", OracleDbType.Varchar2).Value = item.City;
                dsCityId.Parameters.Add("v_iCountryId", OracleDbType.Int32).Value = 0;
                dsCityId.Parameters.Add("v_iStateId", OracleDbType.Int32).Value = stateCode;
                dsCityId.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cityCode = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPValidateStateCity", dsCityId));
                // The "does not belong" messages are added only when a value was given. A missing
                // state or city is already reported by the required-field checks above.
                if (item.State != null && stateCode == 0)
                {
                    returnResult.Append(lastRow.ToString() + " State Provided does not belong to the selected country.<br/>");
                }
                if (item.City != null && cityCode == 0)
                {
                    returnResult.Append(lastRow.ToString() + " City Provided does not belong to the selected state.<br/>");
                }
                if (item.Date != null && !string.IsNullOrEmpty(item.Date))
                {
                    // The pattern accepts a two-digit day from 01 to 31, a separator that is a
                    // dash, space, slash or dot, a two-digit month from 01 to 12, another such
                    // separator, and a year from 1900 to 2099. The two separators need not match,
                    // and values like 31/02 pass the pattern.
                    Regex regex = new Regex(@"^(0[1-9]|[12][0-9]|3[01])[- /.](0[1-9]|1[012])[- /.](19|20)\d\d$");
                    bool dateFormat = regex.IsMatch(item.Date);

                    DateTime parsedDate;
                    // TryParse uses the current culture. A date on or before the present moment is
                    // rejected, and since a date-only value means midnight, today itself fails and
                    // only tomorrow onward passes. Text that does not parse skips this message and
                    // relies on the format check below.
                    if (DateTime.TryParse(item.Date, out parsedDate) && parsedDate <= DateTime.Now)
                    {
                        isValidSingleDate = false;
                        returnResult.Append(lastRow.ToString() + " Date should be greater than current date. <br/>");
                    }
                    // The format check is independent of the parse above, so one row can receive
                    // both messages.
                    if (!dateFormat)
                    {
                        isValidSingleDate = false;
                        returnResult.Append(lastRow.ToString() + " Date provided is not in the DD/MM/YYYY Format. <br/>");
                    }                    
                }
                // Range checks run only when both ends are present. Convert.ToDateTime throws on
                // text it cannot parse under the current culture, which ends the upload in
                // UploadHoliday's catch block.
                if (item.DateFrom != null && item.DateTo != null)
                {
                    if (!string.IsNullOrEmpty(item.DateFrom))
                    {
                        Regex regex = new Regex(@"^(0[1-9]|[12][0-9]|3[01])[- /.](0[1-9]|1[012])[- /.](19|20)\d\d$");
                        bool FrDate = regex.IsMatch(item.DateFrom);
                        if (!FrDate)
                        {
                            isValidFromDate = false;
                            returnResult.Append(lastRow.ToString() + " DateFrom provided is not in the DD/MM/YYYY Format. <br/>");
                        }
                        if (Convert.ToDateTime(item.DateFrom) <= DateTime.Now)
                        {
                            isValidFromDate = false;
                            returnResult.Append(lastRow.ToString() + " DateFrom should be greater than current date. <br/>");
                        }
                    }

                    if (!string.IsNullOrEmpty(item.DateTo))
                    {
                        Regex regex = new Regex(@"^(0[1-9]|[12][0-9]|3[01])[- /.](0[1-9]|1[012])[- /.](19|20)\d\d$");

                        bool ToDate = regex.IsMatch(item.DateTo);
                        if (!ToDate)
                        {
                            isValidToDate = false;
                            returnResult.Append(lastRow.ToString() + " DateTo provided     is not in the DD/MM/YYYY Format. <br/>");
                        }
                        if (Convert.ToDateTime(item.DateTo) <= DateTime.Now)
                        {
                            isValidToDate = false;
                            returnResult.Append(lastRow.ToString() + " DateTo should be greater than current date. <br/>");
                        }

                        // The range must be strictly increasing. A DateFrom equal to DateTo, or
                        // after it, is rejected with the "To date should be greater" message.
                        if (Convert.ToDateTime(item.DateFrom) >= Convert.ToDateTime(item.DateTo))
                        {
                            isValidToDate = false;
                            returnResult.Append(lastRow.ToString() + " To date should be greater than From date. <br/>");
                        }
                    }
                }
                // A range with NoDays of 0 is rejected. NoDays is not compared with the number of
                // days in the range.
                if (item.DateFrom != null && item.DateTo != null && item.NoDays == 0)
                {
                    isValidToDate = false;
                    returnResult.Append(lastRow.ToString() + " Number of Days is required.<br/>");
                }

                //new holiday already exist check
                int isExists = 0;
                // The duplicate check runs for every row with HolidayId 0, meaning a new record,
                // the same way IsHolidayExist is called. Dates are reformatted to dd/MM/yyyy.
                // Convert.ToDateTime of a null string gives DateTime.MinValue rather than
                // throwing.
                OracleCommand dsholiday = new OracleCommand();
                dsholiday.Parameters.Add("v_HolidayId", OracleDbType.Int32).Value = 0;
                dsholiday.Parameters.Add("v_Leave", OracleDbType.Varchar2).Value = item.Leave;
                dsholiday.Parameters.Add("v_BankName", OracleDbType.Varchar2).Value = item.BankName;
                dsholiday.Parameters.Add("v_BranchName", OracleDbType.Varchar2).Value = item.BranchCode;
                if (item.Leave != null && item.Leave.ToLower() == "single")
                {
                    dsholiday.Parameters.Add("v_Date", OracleDbType.Varchar2).Value = Convert.ToDateTime(item.Date).ToString("dd/MM/yyyy");
                    dsholiday.Parameters.Add("v_DateFrom", OracleDbType.Varchar2).Value = "";
                    dsholiday.Parameters.Add("v_DateTo", OracleDbType.Varchar2).Value = "";

                }
                else
                {
                    dsholiday.Parameters.Add("v_Date", OracleDbType.Varchar2).Value = "";
                    dsholiday.Parameters.Add("v_DateFrom", OracleDbType.Varchar2).Value = Convert.ToDateTime(item.DateFrom).ToString("dd/MM/yyyy");
                    dsholiday.Parameters.Add("v_DateTo", OracleDbType.Varchar2).Value = Convert.ToDateTime(item.DateTo).ToString("dd/MM/yyyy");
                }

                dsholiday.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // Only a result of exactly 1 produces the "already exists" message, while the
                // acceptance blocks below require exactly 0.
                isExists = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPIsHolidayExist", dsholiday));
                if (isExists == 1)
                {
                    returnResult.Append(lastRow.ToString() + " Holiday already exists.<br/>");
                }

                // Single-date acceptance requires every text field present, Date set, both range
                // dates null, and the state and city resolved. The nested checks then require a
                // valid bank flag and date, a valid holiday type and leave, a resolved branch id
                // and code, and no duplicate.
                if (item.CorrespondentBank != null && item.BankName != null && item.BranchCode != null && item.BranchName != null && item.Country != null && item.State != null && item.City != null && item.HolidayType != null && item.Holiday != null && item.Date != null && item.DateFrom == null && item.DateTo == null && stateCode != 0 && item.IsHolidayWorking != null && cityCode != 0)
                {
                    if (corrBank && isValidSingleDate)
                    {
                        if (emptyrows == 0)
                        {
                            if (isholidayType)
                            {
                                if (isleave)
                                {
                                    if (branchId != 0 && branchCode != "")
                                    {
                                        if (isExists == 0)
                                        {
                                            string corrbankflag = "";
                                            string strLeave = "";
                                            string strHolidayType = "";
                                            string strisholidayworking = "";
                                            // Values are normalised before writing. A leave of
                                            // SINGLE becomes Single, and holiday type gets the
                                            // same capitalisation. Correspondent yes becomes 1 and
                                            // anything else 0. IsHolidayWorking yes becomes 1, so
                                            // Y or true become 0.
                                            if (item.Leave.ToLower() == "single")
                                            {
                                                strLeave = "Single";
                                            }
                                            if (item.Leave.ToLower() == "multiple")
                                            {
                                                strLeave = "Multiple";
                                            }
                                            if (item.HolidayType.ToLower() == "national")
                                            {
                                                strHolidayType = "National";
                                            }
                                            if (item.HolidayType.ToLower() == "regional")
                                            {
                                                strHolidayType = "Regional";
                                            }
                                            if (item.CorrespondentBank.ToLower() == "yes")
                                            {
                                                corrbankflag = "1";
                                            }
                                            else
                                            {
                                                corrbankflag = "0";
                                            }
                                            if (item.IsHolidayWorking.ToLower() == "yes")
                                            {
                                                strisholidayworking = "1";
                                            }
                                            else
                                            {
                                                strisholidayworking = "0";
                                            }
                                            //unique record single holiday date based
                                            if (emptyrows == 0)
                                            {
                                                // Free text from the file passes through
                                                // SecurityElement.Escape, which turns characters
                                                // such as &, < and > into XML entities. The bank
                                                // name "A&B" is written as A&amp;B. Date keeps the
                                                // uploaded text.
                                                sb.Append("<Rows> <CorrespondentBank>" + corrbankflag + "</CorrespondentBank><BankName>" + SecurityElement.Escape(item.BankName) + "</BankName><BranchCode>" + SecurityElement.Escape(branchCode) + "</BranchCode><BranchId>" + branchId.ToString() + "</BranchId><Leave>" + strLeave + "</Leave><Date>" + SecurityElement.Escape(item.Date) + "</Date><HolidayType>" + strHolidayType + "</HolidayType><Holiday>" + SecurityElement.Escape(item.Holiday) + "</Holiday>" +
                                                    "<NoDays>" + item.NoDays.ToString() + "</NoDays><IsHolidayWorking>" + strisholidayworking + "</IsHolidayWorking><Country>" + SecurityElement.Escape(item.Country) + "</Country><State>" + SecurityElement.Escape(item.State) + "</State><city>" + SecurityElement.Escape(item.City) + "</city></Rows>");
                                                // One increment per written row. UploadHoliday needs
                                                // this count to equal the list count before it sends
                                                // anything.
                                                rowCount++;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Range acceptance mirrors the single-date gate but requires Date to be null, both
                // range dates present and NoDays non-zero. It is gated on isValidFromDate and
                // isValidToDate instead of isValidSingleDate.
                if (item.CorrespondentBank != null && item.BankName != null && item.BranchCode != null && item.BranchName != null && item.Country != null && item.State != null && item.City != null && item.HolidayType != null && item.Holiday != null && item.Date == null && item.DateFrom != null && item.DateTo != null && item.NoDays != 0 && stateCode != 0 && item.IsHolidayWorking != null && cityCode != 0)
                {
                    if (corrBank && isValidFromDate && isValidToDate)
                    {
                        if (emptyrows == 0)
                        {
                            if (isholidayType)
                            {
                                if (isleave)
                                {
                                    if (branchId != 0 && branchCode != "")
                                    {
                                        if (isExists == 0)
                                        {
                                            string corrbankflag = "";
                                            string strLeave = "";
                                            string strHolidayType = "";
                                            string strisholidayworking = "";
                                            if (item.Leave.ToLower() == "single")
                                            {
                                                strLeave = "Single";
                                            }
                                            if (item.Leave.ToLower() == "multiple")
                                            {
                                                strLeave = "Multiple";
                                            }
                                            if (item.HolidayType.ToLower() == "national")
                                            {
                                                strHolidayType = "National";
                                            }
                                            if (item.HolidayType.ToLower() == "regional")
                                            {
                                                strHolidayType = "Regional";
                                            }
                                            if (item.CorrespondentBank.ToLower() == "yes")
                                            {
                                                corrbankflag = "1";
                                            }
                                            else
                                            {
                                                corrbankflag = "0";
                                            }
                                            if (item.IsHolidayWorking.ToLower() == "yes")
                                            {
                                                strisholidayworking = "1";
                                            }
                                            else
                                            {
                                                strisholidayworking = "0";
                                            }
                                            //unique record multiple dates based
                                            if (emptyrows == 0)
                                            {
                                                // Range rows carry DateFrom and DateTo, in the
                                                // uploaded text, where single rows carry Date. The
                                                // remaining tags follow the same order.
                                                sb.Append("<Rows> <CorrespondentBank>" + corrbankflag + "</CorrespondentBank><BankName>" + item.BankName + "</BankName><BranchCode>" + branchCode + "</BranchCode><BranchId>" + branchId.ToString() + "</BranchId><Leave>" + strLeave + "</Leave><HolidayType>" +
                                                    strHolidayType + "</HolidayType><Holiday>" + item.Holiday + "</Holiday><DateFrom>" + item.DateFrom + "</DateFrom><DateTo>" + item.DateTo + "</DateTo>" +
                                                    "<NoDays>" + item.NoDays.ToString() + "</NoDays><IsHolidayWorking>" + strisholidayworking + "</IsHolidayWorking><Country>" + item.Country + "</Country><State>" + item.State + "</State><city>" + item.City + "</city></Rows>");
                                                rowCount++;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The row number advances for every item, accepted or not, so message numbers stay
                // aligned with positions in the file.
                lastRow++;
            }
            // The closing tag is always written. An input with no accepted rows still returns a
            // non-empty document containing only the root element.
            sb.Append("</UploadHoliday>");
            return sb.ToString();
        }
        #endregion

        #region Get Record By Id    
        /// <summary>
        /// Aim:To Get record by Id to Update details
        /// </summary>
        /// <param name="holidayId"></param>
        /// <returns></returns>
        public Holidays GetEditedHolidayInfoByAccountId(string holidayId)
        {
            string ErrMsg = string.Empty;
            Holidays HolidayObj = new Holidays();
            try
            {
                CommanCls.informationLog("HolidayMasterOrclBAL", "GetEditedHolidayInfoByAccountId", "Function start", "Step 2");
                DAL.clsEncr decrypt = new clsEncr();
                string hldrId = decrypt.DecryptStringAES(holidayId);
                cmd = new OracleCommand();
                // The decrypted id text is assigned to an Int32 parameter directly, without
                // Convert.ToInt32 as the other methods use.
                cmd.Parameters.Add("v_holidayId", OracleDbType.Int32).Value = hldrId;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;//cursor parameter is a reference type parameter
                CommanCls.informationLog("HolidayMasterOrclBAL", "GetEditedHolidayInfoByAccountId", "SP GetEditedHolidayMasterById ", "Step 3");
                DataTable dt = ClsOracleDataBase.GetDataTable("GetEditedHolidayMasterById", cmd, "edit");
                // When no row matches, a Holidays object with default values is returned. Callers
                // see HolidayId 0 rather than an error.
                if (dt.Rows.Count > 0)
                {
                    // Only the first row is mapped. The fields mirror the listing mapping, minus
                    // the creator, updater, branch name and count fields.
                    HolidayObj.HolidayId = Convert.ToInt32(dt.Rows[0]["HolidayId"].ToString());
                    HolidayObj.CountryId = Convert.ToInt32(dt.Rows[0]["CountryId"].ToString());
                    HolidayObj.StateId = Convert.ToInt32(dt.Rows[0]["StateId"].ToString());
                    HolidayObj.CityId = Convert.ToInt32(dt.Rows[0]["CityId"]);
                    HolidayObj.CorrespondentBank = dt.Rows[0]["CorrespondentBank"].ToString();
                    HolidayObj.BankName = dt.Rows[0]["BankName"].ToString();
                    HolidayObj.BranchCode = dt.Rows[0]["BranchCode"].ToString();
                    HolidayObj.Leave = dt.Rows[0]["Leave"].ToString();
                    HolidayObj.Date = dt.Rows[0]["Date_"].ToString() == "" ? "" : Convert.ToDateTime(dt.Rows[0]["Date_"]).ToString("yyyy-MM-dd");
                    HolidayObj.HolidayType = dt.Rows[0]["HolidayType"].ToString();
                    HolidayObj.Holiday = dt.Rows[0]["Holiday"].ToString();
                    HolidayObj.DateFrom = dt.Rows[0]["DateFrom"].ToString() == "" ? "" : Convert.ToDateTime(dt.Rows[0]["DateFrom"]).ToString("yyyy-MM-dd");
                    HolidayObj.DateTo = dt.Rows[0]["DateTo"].ToString() == "" ? "" : Convert.ToDateTime(dt.Rows[0]["DateTo"]).ToString("yyyy-MM-dd");
                    HolidayObj.NoDays = Convert.ToInt32(dt.Rows[0]["NoDays"].ToString());
                    HolidayObj.IsHolidayWorking = dt.Rows[0]["IsHolidayWorking"].ToString();
                    HolidayObj.Status = dt.Rows[0]["HolidayStatus"].ToString();
                    HolidayObj.ReviewStatus = Convert.ToInt32(dt.Rows[0]["ReviewStatus"].ToString() == "" ? 0 : dt.Rows[0]["ReviewStatus"]);
                    HolidayObj.BranchId = dt.Rows[0]["branchid"].ToString();
                    HolidayObj.formatedDate = dt.Rows[0]["Date_"].ToString() == "" ? "" : Convert.ToDateTime(dt.Rows[0]["Date_"]).ToString("dd-MM-yyyy");
                    HolidayObj.formatedFrDate = dt.Rows[0]["DateFrom"].ToString() == "" ? "" : Convert.ToDateTime(dt.Rows[0]["DateFrom"]).ToString("dd-MM-yyyy");
                    HolidayObj.formatedToDate = dt.Rows[0]["DateTo"].ToString() == "" ? "" : Convert.ToDateTime(dt.Rows[0]["DateTo"]).ToString("dd-MM-yyyy");
                    HolidayObj.CorrespondentName = dt.Rows[0]["CorrespondentBankName"].ToString();
                    HolidayObj.IsHolidayWorkingName = dt.Rows[0]["IsHolidayWorkingName"].ToString();
                }
                CommanCls.informationLog("HolidayMasterOrclBAL", "GetEditedHolidayInfoByAccountId", "Function End ", "Step 4");
                return HolidayObj;
            }
            catch (Exception ex)
            {
                // On failure the object is returned as filled up to the failing column.
                if (ex.Message != "")
                {
                    CommanCls objcls = new CommanCls();
                    ErrMsg = objcls.ErrorFun();
                }
                return HolidayObj;
            }
        }
        #endregion

        #region Get Branch    
        /// <summary>
        /// Aim : To get branch details
        /// </summary>
        /// <param name="flag"></param>
        /// <param name="uid"></param>
        /// <returns></returns>
        public List<LMSBankApi.Models.BranchModel> GetBranch(string flag, string uid)
        {
            DAL.clsEncr decrypt = new clsEncr();
            // The user id is decrypted outside the try block, while the flag is sent as given.
            uid = decrypt.DecryptStringAES(uid);
            string ErrMsg = string.Empty;
            List<LMSBankApi.Models.BranchModel> lstBranch = new List<Models.BranchModel>();
            try
            {
                CommanCls.informationLog("HolidayMasterOrclBAL", "GetBranch", "Function start", "Step 2");
                cmd = new OracleCommand();
                // Parameters are added in the order flag, cursor, user id. The decrypted user id
                // text is assigned to an Int32 parameter without conversion.
                cmd.Parameters.Add("v_vflag", OracleDbType.Varchar2).Value = flag;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = uid;
                CommanCls.informationLog("HolidayMasterOrclBAL", "GetBranch", "SP UDPGetCustomerandBranch ", "Step 3");
                DataTable dt1 = ClsOracleDataBase.GetDataTable("UDPGetCustomerandBranch", cmd, "barnchandCustomer");
                if (dt1.Rows.Count > 0)
                {
                    // Each row becomes a BranchModel whose BranchId is re-encrypted with
                    // EncryptStringAES. fnBranchCodeById decrypts that same value back.
                    lstBranch = (from DataRow dr in dt1.Rows
                                 select new LMSBankApi.Models.BranchModel()
                                 {
                                     // An empty branch id stays empty instead of being encrypted.
                                     BranchId = dr["BranchId"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["BranchId"].ToString()),
                                     BranchName = (dr["BankName"].ToString().Length > 10 ? dr["BankName"].ToString().Substring(0, 9) + "..." : dr["BankName"].ToString()) + " - " + dr["BranchName"].ToString(),
                                     Correspondent = dr["CorrespondentBank"].ToString()
                                 }).ToList();
                }
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls objcls = new CommanCls();
                    ErrMsg = objcls.ErrorFun();
                }
                // Unlike most methods here, the exception is rethrown after ErrorFun runs, so
                // callers must handle it, and the end-of-function log line is not written.
                throw ex;
            }
            CommanCls.informationLog("HolidayMasterOrclBAL", "GetBranch", "Function End ", "Step 4");
            return lstBranch;
        }
        #endregion

        #region Branch Code By Id    
        /// <summary>
        /// Aim: To get Branch Code by Branch Id
        /// </summary>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public string fnBranchCodeById(string BranchId)
        {
            string branchCode = string.Empty;
            try
            {
                CommanCls.informationLog("HolidayMasterOrclBAL", "fnBranchCodeById", "Function start", "Step 2");
                DAL.clsEncr decrypt = new clsEncr();
                // Expects the encrypted id produced by GetBranch. The decrypted text is sent as a
                // Varchar2 parameter.
                string branchId = decrypt.DecryptStringAES(BranchId);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_BranchId", OracleDbType.Varchar2).Value = branchId;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HolidayMasterOrclBAL", "fnBranchCodeById", "SP UDPGetBranchCode ", "Step 3");
                DataTable dtBranchBrnachCode = ClsOracleDataBase.GetDataTable("UDPGetBranchCode", cmd, "barnchandCustomer");
                // Only the first row's branchcode is read. When no branch matches, Rows[0] throws,
                // and the error is logged and rethrown to the caller.
                branchCode = dtBranchBrnachCode.Rows[0]["branchcode"].ToString();
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HolidayMasterApiController", "fnBranchCodeById", ex);
                throw;
            }
            CommanCls.informationLog("HolidayMasterOrclBAL", "fnBranchCodeById", "Function End ", "Step 4");
            return branchCode;
        }
        #endregion

        #region Bulk Authorize    
        /// <summary>
        /// Aim:To Perform Bulk Authorize 
        /// </summary>
        /// <param name="UserId"></param>
        /// <param name="HolidayId"></param>
        /// <param name="ReviewStatus"></param>
        /// <param name="Status"></param>
        /// <returns></returns>
        public string BulkAuthorize(string UserId,string HolidayId,string ReviewStatus,string Status)
        {
            string ErrMsg = "";
            int ReturnValue = 0;
            try
            {
                CommanCls.informationLog("HolidayMasterOrclBAL", "BulkAuthorize", "Function start", "Step 2");
                // All four arguments are decrypted and must be integers. Any conversion failure
                // returns the ErrorFun text.
                DAL.clsEncr decrypt = new clsEncr();
                string strHolidayId = decrypt.DecryptStringAES(HolidayId);
                string strUserId = decrypt.DecryptStringAES(UserId);
                string strReviewStatus = decrypt.DecryptStringAES(ReviewStatus);
                string strStatus = decrypt.DecryptStringAES(Status);

                // This local command hides the cmd field, so the shared field is left untouched.
                OracleCommand cmd = new OracleCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("v_HolidayId", Convert.ToInt32(strHolidayId));
                cmd.Parameters.Add("v_ReviewStatus", Convert.ToInt32(strReviewStatus));
                cmd.Parameters.Add("v_Status", Convert.ToInt32(strStatus));
                cmd.Parameters.Add("v_UserId", Convert.ToInt32(strUserId));
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HolidayMasterOrclBAL", "BulkAuthorize", "SP BULkAddEditApprovedRejected ", "Step 3");
                // The procedure's result table is not read. An empty returned string means
                // success, and any non-empty string is the ErrorFun text.
                DataTable ds = ClsOracleDataBase.GetDataTable("BULkAddEditApprovedRejected", cmd,"");
                CommanCls.informationLog("HolidayMasterOrclBAL", "BulkAuthorize", "Function End ", "Step 4");
                return ErrMsg;
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls objcls = new CommanCls();
                    ErrMsg = objcls.ErrorFun();
                }
                return ErrMsg;
            }
        }

        /// <summary>
        /// Aim:Method used to Bulk authorize holiday
        /// </summary>
        /// <param name="holidayList"></param>
        /// <param name="UserId"></param>
        /// <param name="Status"></param>
        /// <returns></returns>
        public string BulkAuthorize(List<Holidays> holidayList, string UserId, string Status)
        {
            string ErrMsg = "";
            try
            {
                CommanCls.informationLog("HolidayMasterOrclBAL", "BulkAuthorize", "Function start", "Step 2");
                DAL.clsEncr decrypt = new clsEncr();
                // Only the user id is decrypted. Holiday ids and review statuses come from the
                // list as plain model values.
                string strUserId = decrypt.DecryptStringAES(UserId);
                // An empty list makes no database calls and returns an empty string.
                if (holidayList.Count > 0)
                {
                    // Each holiday is sent in its own procedure call with its own ReviewStatus and
                    // the shared Status. If a later call throws, the loop stops, and calls already
                    // made are not undone by this method.
                    for (int i = 0; i < holidayList.Count; i++)
                    {
                        OracleCommand cmd = new OracleCommand();
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add("v_HolidayId", holidayList[i].HolidayId);
                        cmd.Parameters.Add("v_ReviewStatus", holidayList[i].ReviewStatus);
                        // Status must be an integer string. A bad value throws on the first
                        // iteration, before any holiday is sent.
                        cmd.Parameters.Add("v_Status", Convert.ToInt32(Status));
                        cmd.Parameters.Add("v_UserId", Convert.ToInt32(strUserId));
                        cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        CommanCls.informationLog("HolidayMasterOrclBAL", "BulkAuthorize", "SP BULkAddEditApprovedRejected ", "Step 3");
                        DataTable ds = ClsOracleDataBase.GetDataTable("BULkAddEditApprovedRejected", cmd, "");
                    }
                }
                CommanCls.informationLog("HolidayMasterOrclBAL", "BulkAuthorize", "Function End ", "Step 4");
                return ErrMsg;
                
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls objcls = new CommanCls();
                    ErrMsg = objcls.ErrorFun();
                }
                return ErrMsg;
            }
        }
        #endregion

        #region Check Holiday Exist    
        /// <summary>
        /// Aim:To Chck if Holiday already exist or not
        /// </summary>
        /// <param name="HolidayId"></param>
        /// <param name="Leave"></param>
        /// <param name="BankName"></param>
        /// <param name="BranchName"></param>
        /// <param name="Date"></param>
        /// <param name="DateFrom"></param>
        /// <param name="DateTo"></param>
        /// <returns></returns>
        public int IsHolidayExist(string HolidayId, string Leave, string BankName, string BranchName, string Date, string DateFrom, string DateTo)
        {
            try
            {
                CommanCls.informationLog("HolidayMasterOrclBAL", "IsHolidayExist", "Function start", "Step 2");
                int isExists = 0;
                DAL.clsEncr decrypt = new clsEncr();
                // All seven arguments arrive encrypted. HolidayId must decrypt to an integer, and
                // GetXmlPath passes 0 here for new rows.
                string strHolidayId = decrypt.DecryptStringAES(HolidayId);
                string strLeave = decrypt.DecryptStringAES(Leave);
                string strBankName = decrypt.DecryptStringAES(BankName);
                string strBranchName = decrypt.DecryptStringAES(BranchName);
                string strDate = decrypt.DecryptStringAES(Date);
                string strDateFrom = decrypt.DecryptStringAES(DateFrom);
                string strDateTo = decrypt.DecryptStringAES(DateTo);
                OracleCommand dsholiday = new OracleCommand();
                // The leave comparison is exact and case-sensitive. Only Single takes this branch,
                // and single, SINGLE or any other value goes to the range branch.
                if (strLeave == "Single")
                {
                    dsholiday.Parameters.Add("v_HolidayId", OracleDbType.Int32).Value = Convert.ToInt32(strHolidayId);
                    dsholiday.Parameters.Add("v_Leave", OracleDbType.Varchar2).Value = strLeave.Trim();
                    dsholiday.Parameters.Add("v_BankName", OracleDbType.Varchar2).Value = strBankName.Trim();
                    dsholiday.Parameters.Add("v_BranchName", OracleDbType.Varchar2).Value = strBranchName.Trim();
                    // In the single case only Date is reformatted to dd/MM/yyyy, and the range
                    // values are sent as they were decrypted. The range branch does the reverse.
                    dsholiday.Parameters.Add("v_Date", OracleDbType.Varchar2).Value = Convert.ToDateTime(strDate).ToString("dd/MM/yyyy");
                    dsholiday.Parameters.Add("v_DateFrom", OracleDbType.Varchar2).Value = strDateFrom;
                    dsholiday.Parameters.Add("v_DateTo", OracleDbType.Varchar2).Value = strDateTo;
                    dsholiday.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    CommanCls.informationLog("HolidayMasterOrclBAL", "IsHolidayExist", "SP UDPIsHolidayExist ", "Step 3");
                    // The scalar is converted to int, and 1 is the value GetXmlPath treats as a
                    // duplicate. A null scalar converts to 0.
                    isExists = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPIsHolidayExist", dsholiday));
                    CommanCls.informationLog("HolidayMasterOrclBAL", "IsHolidayExist", "Fetch HolidayExist data", "Step 4");
                    return isExists;
                }
                else
                {
                    dsholiday.Parameters.Add("v_HolidayId", OracleDbType.Int32).Value = Convert.ToInt32(strHolidayId);
                    dsholiday.Parameters.Add("v_Leave", OracleDbType.Varchar2).Value = strLeave.Trim();
                    dsholiday.Parameters.Add("v_BankName", OracleDbType.Varchar2).Value = strBankName.Trim();
                    dsholiday.Parameters.Add("v_BranchName", OracleDbType.Varchar2).Value = strBranchName.Trim();
                    dsholiday.Parameters.Add("v_Date", OracleDbType.Varchar2).Value = strDate;
                    dsholiday.Parameters.Add("v_DateFrom", OracleDbType.Varchar2).Value = Convert.ToDateTime(strDateFrom).ToString("dd/MM/yyyy");
                    dsholiday.Parameters.Add("v_DateTo", OracleDbType.Varchar2).Value = Convert.ToDateTime(strDateTo).ToString("dd/MM/yyyy");
                    dsholiday.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    CommanCls.informationLog("HolidayMasterOrclBAL", "IsHolidayExist", "SP UDPIsHolidayExist ", "Step 3");
                    isExists = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPIsHolidayExist", dsholiday));
                    CommanCls.informationLog("HolidayMasterOrclBAL", "IsHolidayExist", "Fetch HolidayExist data", "Step 4");
                    return isExists;
                }
            }
            catch (Exception ex)
            {
                // Errors, including unparsable dates, are logged and rethrown, so the caller
                // decides how to respond.
                CommanCls.logerrors("HolidayMasterApiController", "IsHolidayExist", ex);
                throw;
            }
        }
        #endregion

        #region Upload 
        /// <summary>
        /// Aim:To upload Holidays 
        /// </summary>
        /// <param name="uploadHoliday"></param>
        /// <param name="headerColumns"></param>
        /// <param name="UserId"></param>
        /// <param name="FileName"></param>
        /// <param name="importId"></param>
        /// <returns></returns>
        public StringBuilder UploadHoliday(List<UploadHoliday> uploadHoliday, string headerColumns, string UserId,string FileName,int importId)
        {

            UserMasterOrclBAL objMasterBal = new UserMasterOrclBAL();
                       
            // The stored file name becomes the text before the first dot, an underscore, a
            // timestamp, an underscore, the import id, a dot and the text after the first dot.
            // "holidays.xlsx" with import id 42 becomes "holidays_<stamp>_42.xlsx". A name with no
            // dot makes mySplit[1] throw before the try block.
            if (FileName != "")
            {
                string[] mySplit = FileName.Split(System.Convert.ToChar("."));
                // One entry from the current culture's list of date-time formats is taken by
                // index, and its colons, spaces and slashes are removed so the result can be used
                // in a file name.
                FileName = mySplit[0] + "_" + DateTime.Now.GetDateTimeFormats()[86].Replace(":", "").Replace(" ", "").Replace("/", "") + "_" + importId.ToString() + "." + mySplit[1];
            }
            string OutPut = string.Empty;
            string ErrMsg = string.Empty;
            StringBuilder returnResult = new StringBuilder();
            try
            {
                CommanCls.informationLog("HolidayMasterOrclBAL", "UploadHoliday", "Function Start", "Step 2");
                bool isValidColumn = true;
                //Holiday Table Columns names in a list
                List<String> tablecolumns = new List<String>()
                {
                 "CorrespondentBank",
                 "BankName",
                 "BranchName",
                 "BranchCode",
                 "Leave",
                 "Date",
                 "HolidayType",
                 "Holiday",
                 "DateFrom",
                 "DateTo",
                 "NoDays",
                 "IsHolidayWorking",
                 "Country",
                 "State",
                 "City"
                     
                };
                StringBuilder sbErrorColumns = new StringBuilder();
                // This overload uses the header list and UserId as given, without AES decryption,
                // unlike the three-argument overload.
                string[] headers = headerColumns.Split(',');
                foreach (string item in headers)
                {
                    if (!tablecolumns.Contains(item))
                    {
                        isValidColumn = false;
                        sbErrorColumns.Append(item + ", ");
                    }
                }
                if (isValidColumn)
                {
                    // The six-argument GetXmlPath also writes the error text file and updates the
                    // import record when any row produced a message.
                    string xmlpath = GetXmlPath(uploadHoliday, headerColumns, ref returnResult, FileName, UserId, importId);

                    if (xmlpath.Length > 0)
                    {
                        //To match count of upload data
                        if (uploadHoliday.Count() == rowCount)
                        {
                            OracleCommand cmd = new OracleCommand();
                            cmd.Parameters.Add("v_UploadHolidayXml", OracleDbType.XmlType).Value = xmlpath;
                            // UserId is converted directly and must already be a plain integer
                            // string.
                            cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                            cmd.Parameters.Add("v_Cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                            CommanCls.informationLog("HolidayMasterOrclBAL", "UploadHoliday", "SP UDPUploadHoliday", "Step 3");
                            DataTable dt = ClsOracleDataBase.GetDataTable("UDPUploadHoliday", cmd, "uploadHoliday");
                            OutPut = Convert.ToString(dt.Rows[0]["Message"]);
                            ImportOracBAL ImportDao = new ImportOracBAL();
                            // After a successful procedure call, the import record gets the
                            // renamed file name, a blank error path and the total row count. The
                            // connection comes from ClsOracleDataBase.
                            ImportDao.UpdateImportData(FileName, UserId, " ", uploadHoliday.Count(), importId, ClsOracleDataBase.getConnection(), null);
                        }
                        else
                        {
                            OutPut = "0";
                        }
                        if (OutPut == "0")
                        {
                            ErrMsg = "Records " + OutPut.ToString() + " / " + uploadHoliday.Count.ToString() + " imported, Please see below details for Failed records";
                            // The summary prefixes here use "@" after the colour word and comma,
                            // whereas the other overload uses "<br/>". Callers of each overload
                            // must expect their own format.
                            returnResult.Insert(0, "Red,@" + ErrMsg + ",<br/> <b>Import Summary</b> <br/> ");
                        }
                        else if (Convert.ToInt32(OutPut) == uploadHoliday.Count)
                        {
                            ErrMsg = "Records " + OutPut.ToString() + " / " + uploadHoliday.Count.ToString() + " imported";
                            returnResult.Insert(0, "Green,@" + ErrMsg + ",<br/>");
                        }
                        else
                        {
                            ErrMsg = "Records " + OutPut.ToString() + " / " + uploadHoliday.Count.ToString() + " imported, Please see below details for Failed records";
                            returnResult.Insert(0, "Orange,@" + ErrMsg + ",<br/> <b>Import Summary</b> <br/>");
                        }
                    }
                    else
                    {
                        OutPut = "File not found";
                        returnResult.Insert(0,  OutPut + "<br/>");
                    }
                }
                else
                {
                    returnResult.Insert(0,"Red,@" + sbErrorColumns.ToString() + " Column does not belong to the table ,<br/>");
                }
            }
            catch (Exception ex)
            {
                // The error is logged and returnResult comes back with any messages gathered so
                // far. The ErrorFun text is not added to it.
                CommanCls.logerrors("HolidayMasterApiController", "UploadHoliday", ex);
                if (ex.Message != "")
                {
                    CommanCls objcls = new CommanCls();
                    OutPut = objcls.ErrorFun();
                }
                return returnResult;
            }
            CommanCls.informationLog("HolidayMasterOrclBAL", "UploadHoliday", "Function End", "Step 4");
            return returnResult;
        }

        /// <summary>
        /// Aim:To Create xml path for HolidayMaster
        /// </summary>
        /// <param name="uploadHoliday"></param>
        /// <param name="headerColumns"></param>
        /// <param name="returnResult"></param>
        /// <param name="fileName"></param>
        /// <param name="UserId"></param>
        /// <param name="ImportId"></param>
        /// <returns></returns>
        public string GetXmlPath(List<UploadHoliday> uploadHoliday, string headerColumns, ref StringBuilder returnResult,string fileName,string UserId,int ImportId)
        {
            // Applies the same row checks and XML building as the first overload, with messages
            // mostly ending in \r\n, some rule differences and yyyy-MM-dd dates in the duplicate
            // check. After the loop, if any message was produced and ImportId is positive, the
            // messages are written to a text file and the import record is updated with that
            // file's path.
            bool corrBank;
            bool isholidayType = true;
            bool isleave = true;
            int emptyrows = 0;
            int lastRow = 1;
            int branchId = 0;
            string branchCode = string.Empty;
            lastRow++;
            string currentDate = Convert.ToDateTime(DateTime.Today).ToString("dd-MM-yyyy");
            int stateCode,cityCode = 0;
            StringBuilder sb = new StringBuilder();
            sb.Append("<UploadHoliday>");
            foreach (var item in uploadHoliday)
            {
                // corrBank starts as true for each row. The other validity flags keep whatever
                // values earlier rows left.
                corrBank = true;
                DataTable dttable = new DataTable();
                //Check branch code and branch id properly matches
                if (item.BranchCode != "" && item.BranchCode != null)
                {
                    OracleCommand dsBranchCode = new OracleCommand();
                    OracleCommand dsBrnachId = new OracleCommand();
                    dsBrnachId.Parameters.Add("v_Flag", OracleDbType.Varchar2).Value = "Branch";
                    dsBrnachId.Parameters.Add("v_BranchName", OracleDbType.Varchar2).Value = item.BranchName;
                    dsBrnachId.Parameters.Add("v_BranchCode", OracleDbType.Varchar2).Value = "";
                    dsBrnachId.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    DataTable dtBrnachId = ClsOracleDataBase.GetDataTable("UDPGetBranchIdByBranchNameforHoliday", dsBrnachId, "tblbranch");
                    if (dtBrnachId.Rows.Count > 0)
                    {
                        branchId = Convert.ToInt32(dtBrnachId.Rows[0]["branchid"]);
                    }
                    else
                    {
                        branchId = 0;
                    }
                    OracleCommand dsBranchBrnachCode = new OracleCommand();
                    dsBranchBrnachCode.Parameters.Add("v_Flag", OracleDbType.Varchar2).Value = "Code";
                    dsBranchBrnachCode.Parameters.Add("v_BranchName", OracleDbType.Varchar2).Value = "";
                    dsBranchBrnachCode.Parameters.Add("v_BranchCode", OracleDbType.Varchar2).Value = item.BranchCode;
                    dsBranchBrnachCode.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    DataTable dtBranchBrnachCode = ClsOracleDataBase.GetDataTable("UDPGetBranchIdByBranchNameforHoliday", dsBranchBrnachCode, "code");
                    
                    if (dtBranchBrnachCode.Rows.Count > 0)
                    {
                        branchCode = Convert.ToString(dtBranchBrnachCode.Rows[0]["branchcode"]);
                    }
                    else
                    {
                        branchCode = "";
                    }
                }
                //CorrespondentBank
                if (item.CorrespondentBank == null)
                {
                    returnResult.Append(lastRow.ToString() + " Correspondent Bank is required.\r\n");
                }
                //Bankname
                if (item.BankName == null)
                {
                    returnResult.Append(lastRow.ToString() + " Bank Name is required.\r\n");
                }
                if (item.CorrespondentBank != null)
                {
                    if (item.CorrespondentBank.ToLower() != "no" && item.CorrespondentBank.ToLower() != "yes")
                    {
                        corrBank = false;
                        returnResult.Append(lastRow.ToString() + " Correspondent Bank Type does not belong to the table.\r\n");
                    }

                    if (item.CorrespondentBank.ToLower() == "no")
                    {
                        string strbankName = item.BankName.ToLower();

                        if ((item.BankName.ToLower() != "selsavo") && (item.BankName.ToLower() != "selsavo bank"))
                        {
                            corrBank = false;
                            returnResult.Append(lastRow.ToString() + " Bank name is other than SELSAVO BANK.\r\n");
                        }
                    }
                }
                //Branch Code
                if (item.BranchCode == null)
                {
                    returnResult.Append(lastRow.ToString() + "  Branch Code is required.\r\n");
                }
                if (item.BranchCode != null)
                {
                    if (branchCode == "" || branchCode == null)
                    {
                        returnResult.Append(lastRow.ToString() + " Branch code does not belong to the table.\r\n");
                    }
                }
                //Branch Name
                if (item.BranchName == null)
                {
                    returnResult.Append(lastRow.ToString() + " Branch Name is required.\r\n");
                }
                if (item.BranchName != null && branchId == 0)
                {
                    returnResult.Append(lastRow.ToString() + " Branch Name does not belong to the table.\r\n");
                }
                //Leave
                if (item.Leave == null || item.Leave == "")
                {
                    returnResult.Append(lastRow.ToString() + " Leave is required.\r\n");
                }
                //HolidayType
                if (item.HolidayType == null)
                {
                    returnResult.Append(lastRow.ToString() + " Holiday Type is required.\r\n");
                }
                if (item.HolidayType != null)
                {
                    if (item.HolidayType.ToLower() != "national" && item.HolidayType.ToLower() != "regional")
                    {
                        returnResult.Append(lastRow.ToString() + " Holiday Type does not belong to the table.\r\n");
                        isholidayType = false;
                    }
                }
                if (item.Leave != null)
                {
                    if (item.Leave.ToLower() != "single" && item.Leave.ToLower() != "multiple")
                    {
                        returnResult.Append(lastRow.ToString() + " Leave does not belong to the table.\r\n");
                        isleave = false;
                    }
                    if (item.Leave.ToLower() == "single")
                    {
                        if (item.Date == null)
                        {
                            returnResult.Append(lastRow.ToString() + " Date is required.\r\n");
                            isleave = false;
                        }
                        if (item.DateFrom != null && item.DateTo != null)
                        {
                            returnResult.Append(lastRow.ToString() + " If Leave type is Single then FromDate and ToDate is not required.\r\n");
                            isleave = false;
                        }
                    }

                    if (item.Leave.ToLower() == "multiple")
                    {
                        if (item.DateFrom == null)
                        {
                            returnResult.Append(lastRow.ToString() + " FromDate is required.\r\n");
                            isleave = false;
                        }
                        if (item.DateTo == null)
                        {
                            returnResult.Append(lastRow.ToString() + " ToDate is required.\r\n");
                            isleave = false;
                        }
                        if (item.Date != null)
                        {
                            returnResult.Append(lastRow.ToString() + " If Leave is Multiple then Date is not required.\r\n");
                            isleave = false;
                        }
                    }
                }
                //Holiday
                if (item.Holiday == null || item.Holiday == "")
                {
                    returnResult.Append(lastRow.ToString() + " Holiday is required.\r\n");
                }
                //Country
                if (item.Country == null)
                {
                    returnResult.Append(lastRow.ToString() + " Country is required.\r\n");
                }
                //State
                if (item.State == null)
                {
                    returnResult.Append(lastRow.ToString() + "  State is required.\r\n");
                }
                //City
                if (item.City == null)
                {
                    returnResult.Append(lastRow.ToString() + " City is required.\r\n");
                }
                //IsHolidayWorking
                if (item.IsHolidayWorking == null)
                {
                    returnResult.Append(lastRow.ToString() + " IsHolidayWorking is required.\r\n");
                }
                //CountryId
                OracleCommand dsCountryId = new OracleCommand();
                dsCountryId.Parameters.Add("v_Flag", OracleDbType.Varchar2).Value = "Country";
                dsCountryId.Parameters.Add("v_CountryName", OracleDbType.Varchar2).Value = item.Country;
                dsCountryId.Parameters.Add("v_StateName", OracleDbType.Varchar2).Value = null;
                dsCountryId.Parameters.Add("v_CityName", OracleDbType.Varchar2).Value = null;
                dsCountryId.Parameters.Add("v_iCountryId", OracleDbType.Int32).Value = 0;
                dsCountryId.Parameters.Add("v_iStateId", OracleDbType.Int32).Value = 0;
                dsCountryId.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                int countryId = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPValidateStateCity", dsCountryId));
                //StateId
                OracleCommand dsStateId = new OracleCommand();
                dsStateId.Parameters.Add("v_Flag", OracleDbType.Varchar2).Value = "State";
                dsStateId.Parameters.Add("v_CountryName", OracleDbType.Varchar2).Value = null;
                dsStateId.Parameters.Add("v_StateName", OracleDbType.Varchar2).Value = item.State;
                dsStateId.Parameters.Add("v_CityName", OracleDbType.Varchar2).Value = null;
                dsStateId.Parameters.Add("v_iCountryId", OracleDbType.Int32).Value = countryId;
                dsStateId.Parameters.Add("v_iStateId", OracleDbType.Int32).Value = 0;
                dsStateId.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                stateCode = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPValidateStateCity", dsStateId));

                //CityId
                OracleCommand dsCityId = new OracleCommand();
                dsCityId.Parameters.Add("v_Flag", OracleDbType.Varchar2).Value = "City";
                dsCityId.Parameters.Add("v_CountryName", OracleDbType.Varchar2).Value = null;
                dsCityId.Parameters.Add("v_StateName", OracleDbType.Varchar2).Value = null;
                dsCityId.Parameters.Add("v_CityName", OracleDbType.Varchar2).Value = item.City;
                dsCityId.Parameters.Add("v_iCountryId", OracleDbType.Int32).Value = 0;
                dsCityId.Parameters.Add("v_iStateId", OracleDbType.Int32).Value = stateCode;
                dsCityId.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cityCode = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPValidateStateCity", dsCityId));
                if (item.State != null && stateCode == 0)
                {
                    returnResult.Append(lastRow.ToString() + " State Provided does not belong to the selected country.\r\n");
                }
                if (item.City != null && cityCode == 0)
                {
                    returnResult.Append(lastRow.ToString() + " City Provided does not belong to the selected state.\r\n");
                }
                if (item.Date != null && !string.IsNullOrEmpty(item.Date))
                {
                    Regex regex = new Regex(@"^(0[1-9]|[12][0-9]|3[01])[- /.](0[1-9]|1[012])[- /.](19|20)\d\d$");
                    bool dateFormat = regex.IsMatch(item.Date);

                    // Today's date is rebuilt from its parts as d-M-yyyy and parsed back to
                    // midnight. Day 5 of month 3 gives "5-3-yyyy", and a Date at or before that
                    // midnight is rejected, so today fails and tomorrow passes.
                    int currenttday = DateTime.Now.Day;
                    int currentmonth = DateTime.Now.Month;
                    int currentyear = DateTime.Now.Year;
                    string stCurDate = currenttday + "-" + currentmonth + "-" + currentyear;
                    // Convert.ToDateTime throws on a Date the current culture cannot parse.
                    // Because this happens before the format check, an unparsable date ends the
                    // whole upload instead of adding a message.
                    DateTime dt = Convert.ToDateTime(item.Date);
                    DateTime mindate = DateTime.MinValue;
                    DateTime maxtdate = new DateTime(2020, 10, 30);
                    if (Convert.ToDateTime(item.Date) <= Convert.ToDateTime(stCurDate))
                    {
                        isValidSingleDate = false;
                        returnResult.Append(lastRow.ToString() + " Date should be greater than current date. <br/>");
                    }
                    if (!dateFormat)
                    {
                        isValidSingleDate = false;
                        returnResult.Append(lastRow.ToString() + " Date provided is not in the DD/MM/YYYY Format. \r\n");
                    }
                }
                if (item.DateFrom != null && item.DateTo != null)
                {
                    if (!string.IsNullOrEmpty(item.DateFrom))
                    {
                        Regex regex = new Regex(@"^(0[1-9]|[12][0-9]|3[01])[- /.](0[1-9]|1[012])[- /.](19|20)\d\d$");
                        bool FrDate = regex.IsMatch(item.DateFrom);
                        if (!FrDate)
                        {
                            isValidFromDate = false;
                            returnResult.Append(lastRow.ToString() + " DateFrom provided is not in the DD/MM/YYYY Format. \r\n");
                        }
                        if (Convert.ToDateTime(item.DateFrom) <= DateTime.Now)
                        {
                            isValidFromDate = false;
                            returnResult.Append(lastRow.ToString() + " DateFrom should be greater than current date. <br/>");
                        }
                    }

                    if (!string.IsNullOrEmpty(item.DateTo))
                    {
                        Regex regex = new Regex(@"^(0[1-9]|[12][0-9]|3[01])[- /.](0[1-9]|1[012])[- /.](19|20)\d\d$");

                        bool ToDate = regex.IsMatch(item.DateTo);
                        if (!ToDate)
                        {
                            isValidToDate = false;
                            returnResult.Append(lastRow.ToString() + " DateTo provided is not in the DD/MM/YYYY Format. \r\n");
                        }
                        if (Convert.ToDateTime(item.DateTo) <= DateTime.Now)
                        {
                            isValidToDate = false;
                            returnResult.Append(lastRow.ToString() + " DateTo should be greater than current date. <br/>");
                        }

                        if (Convert.ToDateTime(item.DateFrom) >= Convert.ToDateTime(item.DateTo))
                        {
                            isValidToDate = false;
                            returnResult.Append(lastRow.ToString() + " To date should be greater than From date. <br/>");
                        }
                    }
                }
                // In this overload a missing NoDays adds the message but does not clear
                // isValidToDate. For a range row, the acceptance condition's NoDays != 0 test is
                // what blocks it.
                if (item.DateFrom != null && item.DateTo != null && item.NoDays == 0)
                {
                    returnResult.Append(lastRow.ToString() + " Number of Days is required.\r\n");
                }

                //new holiday already exist check
                int isExists = 0;
                OracleCommand dsholiday = new OracleCommand();
                dsholiday.Parameters.Add("v_HolidayId", OracleDbType.Int32).Value = 0;
                dsholiday.Parameters.Add("v_Leave", OracleDbType.Varchar2).Value = item.Leave;
                dsholiday.Parameters.Add("v_BankName", OracleDbType.Varchar2).Value = item.BankName;
                dsholiday.Parameters.Add("v_BranchName", OracleDbType.Varchar2).Value = item.BranchCode;
                if (item.Leave.ToLower() == "single")
                {
                    // Here the single date is sent as yyyy-MM-dd, while the first overload sends
                    // dd/MM/yyyy.
                    dsholiday.Parameters.Add("v_Date", OracleDbType.Varchar2).Value = Convert.ToDateTime(item.Date).ToString("yyyy-MM-dd");
                    dsholiday.Parameters.Add("v_DateFrom", OracleDbType.Varchar2).Value = "";
                    dsholiday.Parameters.Add("v_DateTo", OracleDbType.Varchar2).Value = "";

                }
                else
                {
                    var singleDt = Convert.ToDateTime(item.DateFrom).ToString("yyyy-MM-dd");
                    dsholiday.Parameters.Add("v_Date", OracleDbType.Varchar2).Value = "";
                    // Range dates are assigned as DateTime values to Varchar2 parameters instead
                    // of formatted text.
                    dsholiday.Parameters.Add("v_DateFrom", OracleDbType.Varchar2).Value = Convert.ToDateTime(item.DateFrom);
                    dsholiday.Parameters.Add("v_DateTo", OracleDbType.Varchar2).Value = Convert.ToDateTime(item.DateTo);                    
                }

                dsholiday.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                isExists = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPIsHolidayExist", dsholiday));
                if (isExists == 1)
                {
                    returnResult.Append(lastRow.ToString() + " Holiday already exists.\r\n");
                }

                if (item.CorrespondentBank != null && item.BankName != null && item.BranchCode != null && item.BranchName != null && item.Country != null && item.State != null && item.City != null && item.HolidayType != null && item.Holiday != null && item.Date != null && item.DateFrom == null && item.DateTo == null && stateCode != 0 && item.IsHolidayWorking != null && cityCode != 0)
                {
                    if (corrBank && isValidSingleDate)
                    {
                        if (emptyrows == 0)
                        {
                            if (isholidayType)
                            {
                                if (isleave)
                                {
                                    if (branchId != 0 && branchCode != "")
                                    {
                                        if (isExists == 0)
                                        {
                                            string corrbankflag = "";
                                            string strLeave = "";
                                            string strHolidayType = "";
                                            string strisholidayworking = "";
                                            if (item.Leave.ToLower() == "single")
                                            {
                                                strLeave = "Single";
                                            }
                                            if (item.Leave.ToLower() == "multiple")
                                            {
                                                strLeave = "Multiple";
                                            }
                                            if (item.HolidayType.ToLower() == "national")
                                            {
                                                strHolidayType = "National";
                                            }
                                            if (item.HolidayType.ToLower() == "regional")
                                            {
                                                strHolidayType = "Regional";
                                            }
                                            if (item.CorrespondentBank.ToLower() == "yes")
                                            {
                                                corrbankflag = "1";
                                            }
                                            else
                                            {
                                                corrbankflag = "0";
                                            }
                                            if (item.IsHolidayWorking.ToLower() == "yes")
                                            {
                                                strisholidayworking = "1";
                                            }
                                            else
                                            {
                                                strisholidayworking = "0";
                                            }
                                            //unique Holiday
                                            if (emptyrows == 0)
                                            {
                                                // Values are concatenated into the XML directly, and
                                                // Date keeps the uploaded text.
                                                sb.Append("<Rows> <CorrespondentBank>" + corrbankflag + "</CorrespondentBank><BankName>" + item.BankName + "</BankName><BranchCode>" + branchCode + "</BranchCode><BranchId>" + branchId.ToString() + "</BranchId><Leave>" + strLeave + "</Leave><Date>" + item.Date + "</Date><HolidayType>" + strHolidayType + "</HolidayType><Holiday>" + item.Holiday + "</Holiday>" +
                                                    "<NoDays>" + item.NoDays.ToString() + "</NoDays><IsHolidayWorking>" + strisholidayworking + "</IsHolidayWorking><Country>" + item.Country + "</Country><State>" + item.State + "</State><city>" + item.City + "</city></Rows>");
                                                rowCount++;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (item.CorrespondentBank != null && item.BankName != null && item.BranchCode != null && item.BranchName != null && item.Country != null && item.State != null && item.City != null && item.HolidayType != null && item.Holiday != null && item.Date == null && item.DateFrom != null && item.DateTo != null && item.NoDays != 0 && stateCode != 0 && item.IsHolidayWorking != null && cityCode != 0)
                {
                    if (corrBank && isValidFromDate && isValidToDate)
                    {
                        if (emptyrows == 0)
                        {
                            if (isholidayType)
                            {
                                if (isleave)
                                {
                                    if (branchId != 0 && branchCode != "")
                                    {
                                        if (isExists == 0)
                                        {
                                            string corrbankflag = "";
                                            string strLeave = "";
                                            string strHolidayType = "";
                                            string strisholidayworking = "";
                                            if (item.Leave.ToLower() == "single")
                                            {
                                                strLeave = "Single";
                                            }
                                            if (item.Leave.ToLower() == "multiple")
                                            {
                                                strLeave = "Multiple";
                                            }
                                            if (item.HolidayType.ToLower() == "national")
                                            {
                                                strHolidayType = "National";
                                            }
                                            if (item.HolidayType.ToLower() == "regional")
                                            {
                                                strHolidayType = "Regional";
                                            }
                                            if (item.CorrespondentBank.ToLower() == "yes")
                                            {
                                                corrbankflag = "1";
                                            }
                                            else
                                            {
                                                corrbankflag = "0";
                                            }
                                            if (item.IsHolidayWorking.ToLower() == "yes")
                                            {
                                                strisholidayworking = "1";
                                            }
                                            else
                                            {
                                                strisholidayworking = "0";
                                            }
                                            //unique Holiday
                                            if (emptyrows == 0)
                                            {
                                                sb.Append("<Rows> <CorrespondentBank>" + corrbankflag + "</CorrespondentBank><BankName>" + item.BankName + "</BankName><BranchCode>" + branchCode + "</BranchCode><BranchId>" + branchId.ToString() + "</BranchId><Leave>" + strLeave + "</Leave><HolidayType>" +
                                                    strHolidayType + "</HolidayType><Holiday>" + item.Holiday + "</Holiday><DateFrom>" + item.DateFrom + "</DateFrom><DateTo>" + item.DateTo + "</DateTo>" +
                                                    "<NoDays>" + item.NoDays.ToString() + "</NoDays><IsHolidayWorking>" + strisholidayworking + "</IsHolidayWorking><Country>" + item.Country + "</Country><State>" + item.State + "</State><city>" + item.City + "</city></Rows>");
                                                rowCount++;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                lastRow++;
            }
            sb.Append("</UploadHoliday>");
            // The error file is written only when validation produced any text and an import id
            // was supplied. A zero or negative ImportId skips both the file and the import-record
            // update.
            string ErrLog = returnResult.ToString();
            if (ErrLog != string.Empty && ImportId > 0)
            {
                try
                {
                    int totalRecords = uploadHoliday.Count();
                    // The folder comes from the ErrorFile app setting and is created when missing.
                    // The path is joined by plain concatenation, so the setting needs a trailing
                    // directory separator.
                    string errorFolder = ConfigurationManager.AppSettings["ErrorFile"].ToString();
                    if (!Directory.Exists(errorFolder))
                    {
                        Directory.CreateDirectory(errorFolder);
                    }
                    // The error file name is the stored upload name plus the import id and .txt.
                    // "holidays_<stamp>_42.xlsx" becomes "holidays_<stamp>_42.xlsx_42.txt".
                    string errorFileName = Path.GetFileName(fileName) + "_" + ImportId.ToString() + ".txt";
                    string errorFilePath = errorFolder + errorFileName;
                    // File.CreateText replaces any existing file with the same name. START and END
                    // marker lines with the current time bracket the collected messages.
                    StreamWriter writer = File.CreateText(errorFilePath);
                    writer.WriteLine("-------------------START-------------" + DateTime.Now.ToString());
                    writer.WriteLine(ErrLog);
                    writer.WriteLine("-------------------END-------------" + DateTime.Now.ToString());
                    writer.Close();
                    ImportOracBAL ImportDao = new ImportOracBAL();
                    // The import record is updated with this file's path so the failed-row details
                    // can be located later.
                    ImportDao.UpdateImportData(fileName, UserId, errorFilePath, totalRecords, ImportId, ClsOracleDataBase.getConnection(), null);
                }
                catch (Exception ex)
                {
                    // Failures while writing the file or updating the record are logged and
                    // swallowed, and the XML is still returned to the caller.
                    CommanCls.logerrors("HolidayMasterApiController", "GetXmlPath", ex);
                }
            }
            return sb.ToString();
        }
        #endregion

        #region Export Holiday
        /// <summary>
        /// Aim:To fetch Holiday Details for export
        /// </summary>
        /// <param name="HolidayId"></param>
        /// <returns></returns>
        public List<Holidays> GetHolidayMasterExport(string HolidayId)
        {
            List<Holidays> lstHolidays = new List<Holidays>();
            try
            {
                CommanCls.informationLog("HolidayMasterOrclBAL", "GetHolidayMasterExport", "Function Start", "Step 2");
                DAL.clsEncr decrypt = new DAL.clsEncr();
                HolidayId = decrypt.DecryptStringAES(HolidayId);
                cmd = new OracleCommand();
                // An empty decrypted id is sent as 0, and any other value must be an integer.
                cmd.Parameters.Add("v_holidayId", OracleDbType.Int32).Value = HolidayId == "" ? 0 : Convert.ToInt32(HolidayId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;//cursor parameter is a reference type parameter
                CommanCls.informationLog("HolidayMasterOrclBAL", "GetHolidayMasterExport", "SP GetHolidayMasterForExport", "Step 3");
                DataTable dt = ClsOracleDataBase.GetDataTable("GetHolidayMasterForExport", cmd, "");
                if (dt.Rows.Count > 0)
                {
                    // The export mapping follows the listing mapping, but it also decodes
                    // UpdatedName with Decrypt. It omits HolidayListCount, UpdatedBy and
                    // HolidayStatusNumber, and leaves empty text columns as ToString gives them.
                    lstHolidays = (from DataRow dr in dt.Rows
                                   select new Holidays()
                                   {
                                       HolidayId = Convert.ToInt32(dr["HolidayId"].ToString()),
                                       CountryId = Convert.ToInt32(dr["CountryId"].ToString()),
                                       StateId = Convert.ToInt32(dr["StateId"].ToString()),
                                       CityId = Convert.ToInt32(dr["CityId"]),
                                       CorrespondentBank = dr["CorrespondentBank"].ToString(),
                                       BankName = dr["BankName"].ToString(),
                                       BranchName = dr["BranchName"].ToString(),
                                       BranchCode = dr["BranchCode"].ToString(),
                                       Leave = dr["Leave"].ToString(),
                                       Date = dr["Date_"].ToString() == "" ? "" : Convert.ToDateTime(dr["Date_"]).ToString("yyyy-MM-dd"),
                                       HolidayType = dr["HolidayType"].ToString(),
                                       Holiday = dr["Holiday"].ToString(),
                                       DateFrom = dr["DateFrom"].ToString() == "" ? "" : Convert.ToDateTime(dr["DateFrom"]).ToString("yyyy-MM-dd"),
                                       DateTo = dr["DateTo"].ToString() == "" ? "" : Convert.ToDateTime(dr["DateTo"]).ToString("yyyy-MM-dd"),
                                       NoDays = Convert.ToInt32(dr["NoDays"].ToString()),
                                       IsHolidayWorking = dr["IsHolidayWorking"].ToString(),
                                       CreatedName = decrypt.Decrypt(dr["FirstName"].ToString()),
                                       DateCreated = Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd"),
                                       CreatedDate = Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt"),
                                       UpdatedName = decrypt.Decrypt(dr["UpdatedName"].ToString()),
                                       UpdatedDate = dr["UpdatedDate"].ToString() == "" ? "" : Convert.ToDateTime(dr["UpdatedDate"]).ToString("dd-MM-yyyy hh:mm tt"),
                                       Status = dr["HolidayStatus"].ToString(),
                                       RequestType = dr["RequestType"].ToString(),
                                       ReviewStatus = Convert.ToInt32(dr["ReviewStatus"].ToString() == "" ? 0 : dr["ReviewStatus"]),
                                       BranchId = dr["branchid"].ToString(),
                                       formatedDate = dr["Date_"].ToString() == "" ? "" : Convert.ToDateTime(dr["Date_"]).ToString("dd-MM-yyyy"),
                                       formatedFrDate = dr["DateFrom"].ToString() == "" ? "" : Convert.ToDateTime(dr["DateFrom"]).ToString("dd-MM-yyyy"),
                                       formatedToDate = dr["DateTo"].ToString() == "" ? "" : Convert.ToDateTime(dr["DateTo"]).ToString("dd-MM-yyyy"),
                                       CorrespondentName = dr["CorrespondentBankName"].ToString(),
                                       IsHolidayWorkingName = dr["IsHolidayWorkingName"].ToString(),
                                       CreatedBy = Convert.ToInt32(dr["CreatedBy"]),
                                       IsholidayDisabled = false
                                   }).ToList();
                }
                CommanCls.informationLog("HolidayMasterOrclBAL", "GetHolidayMasterExport", "Function End", "Step 4");
                return lstHolidays;
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls objcls = new CommanCls();
                    // On failure the shared Objholiday carries the ErrorFun text and is appended,
                    // so the export list ends with the error element.
                    Objholiday.ErrorMsg = objcls.ErrorFun();
                    lstHolidays.Add(Objholiday);
                }
                return lstHolidays;
            }
        }
        #endregion
    }
}
