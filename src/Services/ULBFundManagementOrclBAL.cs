/*
 * Wraps four Oracle stored procedures that list fund management limits, list ULB fund allocations,
 * list allocated fund details and authorize an edited limit. The three read methods decrypt their
 * encrypted string arguments with clsEncr, turn empty strings into null (or 0 for some ids), run
 * the procedure through ClsOracleDataBase.GetDataSet and project the first result table into a
 * model list. Where a procedure returns a second cursor, its first row's count is copied onto
 * every mapped item as the total for paging. Read methods log and rethrow failures, while the
 * authorize method returns an empty string on success or ErrorFun's text on failure.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace LMSBankApi.Services
{
    public class ULBFundManagementOrclBAL
    {
        /// <summary>
        /// Only ULBFundAuthorize uses this instance, to decrypt the model's UserId; the read
        /// methods create their own clsEncr locally.
        /// </summary>
        private clsEncr encryptDecrypt = new clsEncr();
        /// <summary>
        /// Replaced with a new command at the start of each read method, so it only ever holds the
        /// parameters of the latest read call on this instance; ULBFundAuthorize declares a local
        /// of the same name and leaves this field untouched.
        /// </summary>
        OracleCommand cmd;
        static int sequenceNumber;
        static int fileNumber;
        static string Date;
        static string seqfortheday;
        static string filefortheday;
        /// <summary>
        /// Get Data of Fund Management Having Limit Master and Edited Limit
        /// Handled Exceptions
        /// </summary>
        /// <param name="UserId">LoggedIn User Id</param>
        /// <param name="Id">UserRoleMasterId</param>
        /// <returns>Success, Fund Management Data Fetched</returns>
        public List<ULBFundManagement> GetFundManagement(string UserId, string Id, string PageNo, string PageSize, string CreatedBy, string SactionAmount, DateTime? CreatedDate, string RequestType, string Status, string SortOrder)
        {
            // Any failure from decryption, conversion or the database lands in the catch below, is
            // logged and then rethrown to the caller.
            try
            {
                CommanCls.informationLog("ULBFundManagementOrclBAL", "GetFundManagement", "Function Start to Get Fund Management", "Step 2");
                clsEncr ObjEncrypt = new clsEncr();
                // Each encrypted argument is replaced by its decrypted text in place; CreatedBy
                // and SactionAmount are not decrypted and go to the procedure as received.
                UserId = ObjEncrypt.DecryptStringAES(UserId);
                Id = ObjEncrypt.DecryptStringAES(Id);
                PageNo = ObjEncrypt.DecryptStringAES(PageNo);
                PageSize = ObjEncrypt.DecryptStringAES(PageSize);
                RequestType = ObjEncrypt.DecryptStringAES(RequestType);
                Status = ObjEncrypt.DecryptStringAES(Status);
                SortOrder = ObjEncrypt.DecryptStringAES(SortOrder);
                List<ULBFundManagement> lULBFundManagement = new List<ULBFundManagement>();
                //fetch data of Fund Management Against Database SP
                cmd = new OracleCommand();
                // UserId has no empty check, so it must decrypt to a numeric string; a non-numeric
                // value makes Convert.ToInt32 throw and the call fails.
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                // An empty Id is sent as 0 rather than null, unlike the optional filters below.
                cmd.Parameters.Add("v_Id", OracleDbType.Int32).Value = Id == "" ? 0 : Convert.ToInt32(Id);
                // The paging and filter values stay strings even though the parameter is Int32;
                // each empty string is sent as null, otherwise the provider must convert the text,
                // so "2" works but "abc" fails at execution.
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = PageNo == "" ? null : PageNo;
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = PageSize == "" ? null : PageSize;
                cmd.Parameters.Add("v_createdBy", OracleDbType.Varchar2).Value = CreatedBy == "" ? null : CreatedBy;
                // The nullable date is passed as is, so a missing date goes to the procedure as a
                // null parameter value.
                cmd.Parameters.Add("v_createdDate", OracleDbType.Date).Value = CreatedDate;
                cmd.Parameters.Add("v_requestType", OracleDbType.Int32).Value = RequestType == "" ? null : RequestType;
                cmd.Parameters.Add("v_status", OracleDbType.Int32).Value = Status == "" ? null : Status;
                cmd.Parameters.Add("v_sactionAmount", OracleDbType.Varchar2).Value = SactionAmount == "" ? null : SactionAmount;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = SortOrder == "" ? null : SortOrder;
                // Two output cursors: the first carries the page of rows and the second a single
                // row with a count column, read back as Tables[0] and Tables[1].
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("ULBFundManagementOrclBAL", "GetFundManagement", "SP GETFUNDMANAGEMENTMASTER Exe", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("GETFUNDMANAGEMENTMASTER", cmd);
                DataTable dt = ds.Tables[0];
                // dt1 is only read inside the projection, at Rows[0], so whenever the first cursor
                // has rows the count cursor must return at least one row.
                DataTable dt1 = ds.Tables[1];
                //check if any data on Database
                if (dt.Rows.Count > 0)
                {
                    //get data from database and save in Fund management Model
                    lULBFundManagement = (from dr in dt.Rows.Cast<DataRow>()
                                          select new ULBFundManagement
                                          {
                                              // A database null comes back as DBNull whose
                                              // ToString is empty, so null EDITEDLimitId,
                                              // ReviewStatus and IsUserMapped become 0; the other
                                              // integer columns have no such guard and a null
                                              // there throws during mapping.
                                              LimitId = Convert.ToInt32(dr["EDITEDLimitId"].ToString() == "" ? 0 : dr["EDITEDLimitId"]),
                                              UBLimitDetailId = Convert.ToInt32(dr["ULBLimitDetailID"].ToString()),
                                              SanctionId = Convert.ToInt32(dr["SANCTIONID"].ToString()),
                                              SanctionAmount = dr["SANCTIONAMT"].ToString(),
                                              ULBAccountId = Convert.ToInt32(dr["ulbid"].ToString()),
                                              AllocatedLimit = dr["ALLOCATEDLIMIT"].ToString(),
                                              BalanceLimit = dr["BALANCELIMIT"].ToString(),
                                              ULBAANDOELimit = dr["ULBAANDOELimit"].ToString(),
                                              ULBIECLimit = dr["ULBIECLimit"].ToString(),
                                              ReviewStatus = Convert.ToInt32(dr["ReviewStatus"].ToString() == "" ? 0 : dr["ReviewStatus"]),
                                              LimitMasterStatus = dr["Status"].ToString(),
                                              RequestType = dr["RequestType"].ToString(),
                                              DateCreated = Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd"),
                                              CreatedDate = Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt"),
                                              CreatedName = dr["Firstname"].ToString(),
                                              CreatedBy = dr["CreatedBy"].ToString(),
                                              ULBFundListCount = Convert.ToInt32(dt1.Rows[0]["count"].ToString()),
                                              IsUserMapped = Convert.ToInt32(dr["IsUserMapped"].ToString() == "" ? 0 : dr["IsUserMapped"]),
                                          }).ToList();
                }
                // With no rows in the first table the list created above is returned empty, and
                // the count table is never read.
                CommanCls.informationLog("ULBFundManagementOrclBAL", "GetFundManagement", "Function End to Get Fund Management", "Step 4 End");
                return lULBFundManagement;
            }
            catch (Exception e)
            {
                // Logs the exception with class and method names before passing it on, so callers
                // still see the failure.
                CommanCls.logerrors("ULBFundManagementOrclBAL", "GetFundManagement", e);
                throw e;
            }
        }

        /// <summary>
        /// Update Status to Approved and Update Edited Limit in Limit Master
        /// Handled Exceptions
        /// </summary>
        /// <param name="SelectedULBFundManagement">Update Edited Limit</param>
        /// <returns>Approve Status</returns>
        public string ULBFundAuthorize(ULBFundManagement SelectedULBFundManagement)
        {
            // Stays empty unless the catch sets it, so an empty string is the success result.
            string result = "";
            try
            {
                CommanCls.informationLog("ULBFundManagementOrclBAL", "ULBFundAuthorize", "Function Start to Authorize ULB Fund", "Step 2");
                //call SP store procedure
                OracleCommand cmd = new OracleCommand();
                // Set explicitly here, while the read methods leave command type to whatever
                // ClsOracleDataBase applies.
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("v_EDITEDLIMITID", OracleDbType.Int32).Value = SelectedULBFundManagement.LimitId;
                cmd.Parameters.Add("v_SANCTIONAMOUNT", OracleDbType.Varchar2).Value = SelectedULBFundManagement.SanctionAmount;
                cmd.Parameters.Add("v_ALLOCATEDLIMIT", OracleDbType.Varchar2).Value = SelectedULBFundManagement.AllocatedLimit;
                cmd.Parameters.Add("v_BALANCELIMIT", OracleDbType.Varchar2).Value = SelectedULBFundManagement.BalanceLimit;
                cmd.Parameters.Add("v_ULBAANDOELimit", OracleDbType.Varchar2).Value = SelectedULBFundManagement.ULBAANDOELimit;
                cmd.Parameters.Add("v_ULBIECLimit", OracleDbType.Varchar2).Value = SelectedULBFundManagement.ULBIECLimit;
                // ULBAccountId and ReviewStatus are integers in the model but are bound to
                // Varchar2 parameters, so the provider sends their text form.
                cmd.Parameters.Add("v_ULBAccountId", OracleDbType.Varchar2).Value = SelectedULBFundManagement.ULBAccountId;
                cmd.Parameters.Add("v_Status", OracleDbType.Varchar2).Value = SelectedULBFundManagement.LimitMasterStatus;
                cmd.Parameters.Add("v_ReviewStatus", OracleDbType.Varchar2).Value = SelectedULBFundManagement.ReviewStatus;
                // The same encrypted UserId is decrypted twice, once for the logged-in user and
                // once for the updated-by parameter, so both carry the same value.
                cmd.Parameters.Add("v_LoggedInUser", OracleDbType.Int32).Value = encryptDecrypt.DecryptStringAES(SelectedULBFundManagement.UserId);
                cmd.Parameters.Add("v_CreatedBy", OracleDbType.Varchar2).Value = SelectedULBFundManagement.CreatedBy;
                cmd.Parameters.Add("v_UpdtedBy", OracleDbType.Varchar2).Value = encryptDecrypt.DecryptStringAES(SelectedULBFundManagement.UserId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("ULBFundManagementOrclBAL", "ULBFundAuthorize", "SP ULBFUNDAUTHORIZE Exe", "Step 3 End");
                // The returned table is not inspected; success is judged only by the call not
                // throwing.
                DataTable dt = ClsOracleDataBase.GetDataTable("ULBFUNDAUTHORIZE", cmd, "");
                // Returns the empty string, meaning the procedure ran without an exception.
                return result;

            }
            catch (Exception e)
            {
                // Only a non-empty exception message produces the ErrorFun text; an exception with
                // an empty message would return the empty string and look like success.
                if (e.Message != "")
                {
                    CommanCls cm = new CommanCls();
                    // The error text from ErrorFun is returned to the caller instead of
                    // rethrowing, so this method never throws for database failures.
                    result = cm.ErrorFun();
                }
                return result;
            }
        }

        /// <summary>
        /// Get Allocated Amount to ULB
        /// Handled Exceptions
        /// </summary>
        /// <param name="UserId">LoggedIn User Id</param>
        /// <param name="Id">UserRoleMaster</param>
        /// <param name="FinancialYear">Financial Year</param>
        /// <returns>Success, Get ULB Allocated Amount</returns>
        public List<ULBFundAllocated> GetULBFundAllocated(string UserId, string Id, string FinancialYear, string PageNo, string PageSize, string SortOrder)
        {
            try
            {
                // Logs under the name GetFundAllocatedAmount, the same name used by
                // GetAllocatedFundDetails, so log entries from both methods share that label.
                CommanCls.informationLog("ULBFundManagementOrclBAL", "GetFundAllocatedAmount", "Decrypt Parameter values", "Step 2");
                //Pass Id,FinancialYear where join Limit ulbId Created to SP
                clsEncr ObjEncrypt = new clsEncr();
                // FinancialYear is not decrypted; it is bound as received, and only an empty value
                // becomes null.
                UserId = ObjEncrypt.DecryptStringAES(UserId);
                Id = ObjEncrypt.DecryptStringAES(Id);
                PageNo = ObjEncrypt.DecryptStringAES(PageNo);
                PageSize = ObjEncrypt.DecryptStringAES(PageSize);
                SortOrder = ObjEncrypt.DecryptStringAES(SortOrder);
                List<ULBFundAllocated> lULBFundAllocated = new List<ULBFundAllocated>();
                // Reassigns the shared cmd field, discarding any command left by an earlier read
                // call.
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                // Unlike GetFundManagement, Id is bound as Varchar2 and an empty value becomes
                // null instead of 0.
                cmd.Parameters.Add("v_Id", OracleDbType.Varchar2).Value = Id == "" ? null : Id;
                cmd.Parameters.Add("v_financialYear", OracleDbType.Varchar2).Value = FinancialYear == "" ? null : FinancialYear;
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = PageNo == "" ? null : PageNo;
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = PageSize == "" ? null : PageSize;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = SortOrder == "" ? null : SortOrder;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // As in GetFundManagement, the second cursor carries the total row count used for
                // paging.
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("ULBFundManagementOrclBAL", "GetFundAllocatedAmount", "SP GETULBFUNDALLOCATION Exe", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("GETULBFUNDALLOCATION", cmd);
                DataTable dt = ds.Tables[0];
                DataTable dt1 = ds.Tables[1];
                //check if any data on Database
                if (dt.Rows.Count > 0)
                {
                    //get data from database and save in ULB Fund Allocated Model
                    lULBFundAllocated = (from dr in dt.Rows.Cast<DataRow>()
                                         select new ULBFundAllocated
                                         {
                                             // IsNullOrWhiteSpace also maps blank or
                                             // whitespace-only values to 0, not just database
                                             // nulls; UtilizedBudget below is filled from the same
                                             // UtilizedAmount column as UtilizedAmount, and amount
                                             // columns are kept as their string form without
                                             // parsing.
                                             Id = Convert.ToInt32(string.IsNullOrWhiteSpace(dr["Id"].ToString()) ? 0 : dr["Id"]),
                                             UlbId = Convert.ToInt32(string.IsNullOrWhiteSpace(dr["UlbId"].ToString()) ? 0 : dr["UlbId"]),
                                             ulbname = dr["ulbname"].ToString(),
                                             FinancialYear = dr["FinancialYear"].ToString(),
                                             FundToBeReceived = dr["FundToBeReceived"].ToString(),
                                             AllocatedFund = dr["AllocatedFund"].ToString(),
                                             UtilizedAmount = dr["UtilizedAmount"].ToString(),
                                             AvailableAmount = dr["AvailableAmount"].ToString(),
                                             SanctionBudget = dr["SanctionBudget"].ToString(),
                                             UtilizedBudget = dr["UtilizedAmount"].ToString(),
                                             ULBIECAmount = dr["ULBIECAmount"].ToString(),
                                             UtilizedIECAmount = dr["UtilizedIECAmount"].ToString(),
                                             UnutilizedIECAmount = dr["UnutilizedIECAmount"].ToString(),
                                             ULBANOEAmount = dr["ULBANOEAmount"].ToString(),
                                             UtilizedANOEAmount = dr["UtilizedANOEAmount"].ToString(),
                                             UnutilizedANOEAmount = dr["UnutilizedANOEAmount"].ToString(),
                                             AllocatedIECAmount = dr["AllocatedIEC"].ToString(),
                                             AllocatedANOEAmount = dr["AllocatedANOE"].ToString(),
                                             FundAllocatedAOEAvailableAmount = dr["FundAOEAvailableAmount"].ToString(),
                                             FundAllocatedIECAvailableAmount = dr["FundIECAvailabeAmount"].ToString(),
                                             FundAllocatedProjectAvailableAmount = dr["FundProjectAvailableAmount"].ToString(),
                                             ULBFundAllocatedCount = Convert.ToInt32(dt1.Rows[0]["count"].ToString()),
                                             ProjectAvailableAmount = dr["ProjectAvailableAmount"].ToString(),
                                             ProjectFundAmount = dr["ProjectFundAmount"].ToString(),
                                             ProjectUtilizedAmount = dr["ProjectUtilizedAmount"].ToString(),
                                             ProjectSanctionedAmount = dr["ProjectSanctionedAmount"].ToString(),
                                             AllocatedFundUnutililize = dr["AllocateFundUnutilized"].ToString(),
                                         }).ToList();
                }
                // Reached with an empty list when the first table has no rows.
                CommanCls.informationLog("ULBFundManagementOrclBAL", "GetFundAllocatedAmount", "Function End to Get Fund Allocated Amount", "Step 4 End");
                // Each item carries the same ULBFundAllocatedCount, taken from the first row of
                // the count table.
                return lULBFundAllocated;
            }
            catch (Exception e)
            {
                // Logs and rethrows, so a failed decryption or a missing column surfaces to the
                // caller.
                CommanCls.logerrors("ULBFundManagementOrclBAL", "GetFundAllocatedAmount", e);
                throw e;
            }
        }

        /// <summary>
        /// Get Allocated Fund Details
        /// Handled Exceptions
        /// </summary>
        /// <param name="Id">UserRoleMasterId</param>
        /// <param name="fy">Financial Year</param>
        /// <returns>Success, Allocated Fund Data Fetched</returns>
        public List<AllocatedAmount> GetAllocatedFundDetails(string Id, string fy)
        {
            try
            {
                // Reuses the GetFundAllocatedAmount label in its log entries.
                CommanCls.informationLog("ULBFundManagementOrclBAL", "GetFundAllocatedAmount", "Function start to get Allocated Fund Details", "Step 2");
                clsEncr ObjEncrypt = new clsEncr();
                // Only Id is decrypted here; fy is used exactly as passed in.
                Id = ObjEncrypt.DecryptStringAES(Id);
                List<AllocatedAmount> lAllocatedFund = new List<AllocatedAmount>();
                //fetch data of Fund Management Against Database SP
                cmd = new OracleCommand();
                // An empty decrypted Id is sent as 0; any other non-numeric text throws in
                // Convert.ToInt32.
                cmd.Parameters.Add("v_Id", OracleDbType.Int32).Value = Id == "" ? 0 : Convert.ToInt32(Id);
                // fy has no empty check, so an empty string is bound as is rather than converted
                // to null.
                cmd.Parameters.Add("v_fy", OracleDbType.Varchar2).Value = fy;
                // Only one cursor is requested, so no count table is read and the items carry no
                // total.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("ULBFundManagementOrclBAL", "GetFundAllocatedAmount", "SP GETALLOCATEDFUNDDETAILS Exe", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("GETALLOCATEDFUNDDETAILS", cmd);
                // The procedure is expected to return at least one table; Tables[0] is read
                // without checking the table count.
                DataTable dt = ds.Tables[0];
                //check if any data on Database
                if (dt.Rows.Count > 0)
                {
                    //get data from database and save in Fund management Model
                    lAllocatedFund = (from dr in dt.Rows.Cast<DataRow>()
                                      select new AllocatedAmount
                                      {
                                          // A null Id maps to 0; the amount and date columns are
                                          // copied as strings, so a null column becomes an empty
                                          // string.
                                          Id = Convert.ToInt32(dr["Id"].ToString() == "" ? 0 : dr["Id"]),
                                          AllocatedBudgetDate = dr["AllocatedBudgetDate"].ToString(),
                                          AllocatedBudgetAmount = dr["AllocatedBudgetAmount"].ToString(),
                                          ULBProjectAmount = dr["ULBPROJECTAMOUNT"].ToString(),
                                          OutstandingAmount = dr["OUTSTANDINGAMT"].ToString(),
                                          ULBANOEAmount = dr["ULBANOEAmount"].ToString(),
                                          ULBANOEOutstandingAmount = dr["AEOOUTSTANDINGAMT"].ToString(),
                                          ULBIECAmount = dr["ULBIECAmount"].ToString(),
                                          ULBIECOutstandingAmount = dr["IECOUTSTANDINGAMT"].ToString(),
                                      }).ToList();
                }
                // Logs completion; an empty result is returned as an empty list, not null.
                CommanCls.informationLog("ULBFundManagementOrclBAL", "GetFundAllocatedAmount", "Function End to get Allocated Fund Details", "Step 4 End");
                return lAllocatedFund;
            }
            catch (Exception e)
            {
                // Logs the failure and rethrows it to the caller.
                CommanCls.logerrors("ULBFundManagementOrclBAL", "GetFundAllocatedAmount", e);
                throw e;
            }
        }

    }
}
