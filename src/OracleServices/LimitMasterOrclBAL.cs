/*
 * Reads and updates DP limit records in Oracle through stored procedures, mapping ref-cursor rows
 * into models and decrypting account numbers and names as they are read. GetDPLimitMasterList and
 * GetDPLimitReportList map the same columns, and the report also adds a total-record count from a
 * second cursor. UpdateDPLimit runs an update procedure, then reloads pending records through
 * getAccountsForOD. For the matching account it checks the bank's current OD limit via CommanCls,
 * calls SetODLimit, and stores the outcome with updateDPlimitMaster. The list methods and
 * updateDPlimitMaster reassign the shared cmd field, while UpdateDPLimit and getAccountsForOD
 * build local commands.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Oracle.ManagedDataAccess.Client;
using LMSBankApi.Models;
using LMSBankApi.APIModels;
using LMSBankApi.DAL;
using LMSBankApi.Services;

namespace LMSBankApi.OracleServices
{
    public class LimitMasterOrclBAL
    {
        /// <summary>
        /// Replaced with a new OracleCommand at the start of GetDPLimitMasterList,
        /// updateDPlimitMaster and GetDPLimitReportList, so each call starts with an empty
        /// parameter list.
        /// </summary>
        OracleCommand cmd;
        DAL.clsEncr clsEncr = new DAL.clsEncr();
        /// <summary>
        /// Decrypts the account number and name columns in both list methods.
        /// </summary>
        DAL.clsEncr decrypt = new DAL.clsEncr();
        /// <summary>
        /// Passes createdDate to GETDPLIMISTMASTER and turns each row of the first returned table
        /// into a DPLimitModel. Returns an empty list when there is no dataset, no table or no
        /// rows. Exceptions are rethrown to the caller.
        /// </summary>
        public List<LMSBankApi.Models.DPLimitModel> GetDPLimitMasterList(string createdDate)
        {
            List<LMSBankApi.Models.DPLimitModel> _objDpLimitMasterList = new List<DPLimitModel>();
            try
            {
                
                cmd = new OracleCommand();
                // The date is passed as text exactly as received, so the procedure decides how the
                // format is read.
                cmd.Parameters.Add("p_createdDate", OracleDbType.NVarchar2).Value = createdDate;
                // The procedure's rows come back through this output cursor and are read below as
                // Tables[0].
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet dsCNT = ClsOracleDataBase.GetDataSet("GETDPLIMISTMASTER", cmd);
                if (dsCNT != null && dsCNT.Tables.Count > 0 && dsCNT.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = dsCNT.Tables[0];
                    foreach (DataRow row in dt.Rows)
                    {
                        // DBNull.ToString gives "", so a null or empty AccountNumber maps to ""
                        // without calling Decrypt. A null CREATEDON becomes DateTime.MinValue,
                        // while a null REINITIATEDON becomes null. FirstName and LastName are
                        // always passed to Decrypt.
                        _objDpLimitMasterList.Add(new DPLimitModel
                        {
                            Id  = row["ID"]?.ToString(),
                            ULBID=row["ULBID"]?.ToString(),
                            AccountID=row["AccountNumber"]?.ToString()=="" ? "": decrypt.Decrypt(row["AccountNumber"]?.ToString()),
                            UnutilisedLimit =row["UNUTILISEDLIMIT"]?.ToString(),
                            CreatedOn = row["CREATEDON"] == DBNull.Value ? DateTime.MinValue:Convert.ToDateTime(row["CREATEDON"]),
                            ReinitiatedOn= row["REINITIATEDON"]!=DBNull.Value? Convert.ToDateTime(row["REINITIATEDON"]):(DateTime?)null,
                            FirstName=decrypt.Decrypt(row["FirstName"].ToString()),
                            LastName = decrypt.Decrypt(row["LastName"].ToString()),
                            Status = row["STATUS"]?.ToString(),
                            LimitStatus = row["LIMITSTATUS"]?.ToString(),
                            RequestBody = row["REQUESTBODY"]?.ToString(),
                            ErrorBody = row["ERRORBODY"]?.ToString(),
                            ResponseBody = row["RESPONSEBODY"]?.ToString(),
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return _objDpLimitMasterList;
        }
        /// <summary>
        /// Decrypts the AES-encrypted UserId and runs SP_Update_DPLimitMaster for model.Id. It then
        /// scans every pending OD record for one whose decrypted account equals model.Acc. Returns
        /// true once the scan finishes, even if no account matched. Any exception is logged and
        /// turns into false.
        /// </summary>
        public bool UpdateDPLimit(DPLimitUpdateRequest model)
        {
            CommanCls.informationLog("UpdateDPLimit", "UpdateDPLimit", "UpdateDPLimit ", "Step 1");
            try
            {
                DAL.clsEncr objEncrptey = new clsEncr();
                string userId = objEncrptey.DecryptStringAES(model.UserId);
                using (var cmd = new OracleCommand())
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("p_Id", OracleDbType.Int32).Value = Convert.ToInt32(model.Id);
                    cmd.Parameters.Add("p_userid", OracleDbType.Int32).Value =userId;
                    DataSet dsCNT = ClsOracleDataBase.GetDataSet("SP_Update_DPLimitMaster", cmd);
                }

                CommanCls.informationLog("UpdateDPLimit", "UpdateDPLimit", "Updated ", "Step 2");
                // Pending records are read only after the update procedure has run.
                List<ODLimitReq> dPlimits = getAccountsForOD();

                foreach (ODLimitReq dpLimit in dPlimits)
                {
                    // This is plain string equality, so model.Acc must match the decrypted account
                    // number exactly. Every matching record is processed, not only the first.
                    if (model.Acc == dpLimit.AccountNumber)
                    {
                        CommanCls.informationLog("ProcessODLimit", "", "starting with account" + dpLimit.AccountNumber, "3");
                        CommanCls.informationLog("1", "", dpLimit.RefNum, "4");

                        AccountValidateAPI validateAccount = CommanCls.validateDebitAccount(model.Acc);

                        if (validateAccount != null && validateAccount.Data.AccountDetails.Count > 0 && validateAccount.Data.AccountDetails[0].OdLimit < Convert.ToDouble(dpLimit.TxnAmt))
                        {
                            LimitResponse limitRequest = CommanCls.SetODLimit(dpLimit);
                            // Stores SetODLimit's response and request blobs, statuses and
                            // reference number against the same record id.
                            updateDPlimitMaster(dpLimit.Id, limitRequest.apiblob, limitRequest.apirequestblob, limitRequest.status, limitRequest.LimitStatus, limitRequest.refNo);
                        }

                        CommanCls.informationLog("UpdateDPLimit", "", dpLimit.RefNum, "End");
                    }


                }
                return true;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterOrclRepository", "UpdateDPLimit", ex);
                return false;
            }
        }
        /// <summary>
        /// Writes the result of one OD limit call through sp_updateDpLimitMaster. Exceptions go
        /// back to the caller, so within UpdateDPLimit a failure here makes it return false.
        /// </summary>
        public void updateDPlimitMaster(string Id, string retval, string reqval, string status, string limitStatus, string refNo)
        {
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_id", OracleDbType.NVarchar2).Value = Id;
                // Each blob is cut to at most 4000 characters. A 5200-character response keeps
                // characters 0 to 3999, and a 300-character one passes unchanged.
                cmd.Parameters.Add("p_ftretval", OracleDbType.NVarchar2).Value = retval.Substring(0, Math.Min(4000, retval.Length));
                cmd.Parameters.Add("p_ftreqval", OracleDbType.NVarchar2).Value = reqval.Substring(0, Math.Min(4000, reqval.Length));
                cmd.Parameters.Add("p_status", OracleDbType.NVarchar2).Value = status;
                cmd.Parameters.Add("p_refNo", OracleDbType.NVarchar2).Value = refNo;
                cmd.Parameters.Add("p_limitStatus", OracleDbType.NVarchar2).Value = limitStatus;
                ClsOracleDataBase.ExecuteNonQuery("sp_updateDpLimitMaster", cmd);
        }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Reads pending records from GetPendingDPData into ODLimitReq objects, decrypting the
        /// account number and carrying UnutilisedLimit as TxnAmt. Errors are logged by message only
        /// and not rethrown. The caller then gets whatever rows were added before the failure, or
        /// an empty list.
        /// </summary>
        public List<ODLimitReq> getAccountsForOD()
        {
            List<ODLimitReq> dPlimitsList = new List<ODLimitReq>();
            clsEncr objEncrptey = new clsEncr();
            try
            {
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dtBranch = ClsOracleDataBase.GetDataTable("GetPendingDPData", cmd, "");
                foreach (DataRow dr in dtBranch.Rows)
                {
                    dPlimitsList.Add(new ODLimitReq
                    {
                        AccountNumber = objEncrptey.Decrypt(dr["AccountNumber"].ToString()),
                        TxnAmt = dr["UnutilisedLimit"].ToString(),
                        RefNum = dr["refnum"].ToString(),
                        Id = dr["id"].ToString(),

                    });
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("GetPendingDPData", "", ex.Message);
            }
            return dPlimitsList;
        }


        /// <summary>
        /// Uses the same row mapping as GetDPLimitMasterList, filtered by date range and paged
        /// through GETDPLIMITREPORTLIST. The literal text "undefined" in fromDate, ToDate or
        /// PageSize is sent as null, so the procedure applies its own handling for an unset value.
        /// </summary>
        public List<LMSBankApi.Models.DPLimitModel> GetDPLimitReportList(string fromDate, string ToDate, string PageSize, int PageNo)
        {
            List<LMSBankApi.Models.DPLimitModel> _objDpLimitMasterList = new List<DPLimitModel>();
            try
            {

                cmd = new OracleCommand();
                cmd.Parameters.Add("p_fromDate", OracleDbType.NVarchar2).Value = ((fromDate == "undefined") ? null : fromDate);
                cmd.Parameters.Add("p_ToDate", OracleDbType.NVarchar2).Value = ((ToDate == "undefined") ? null : ToDate);
                cmd.Parameters.Add("p_PageSize", OracleDbType.NVarchar2).Value = ((PageSize == "undefined") ? null : PageSize);
                cmd.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = Convert.ToInt32(PageNo);
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // The second cursor comes back as Tables[1] and its first cell is read as the
                // total count.
                cmd.Parameters.Add("p_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet dsCNT = ClsOracleDataBase.GetDataSet("GETDPLIMITREPORTLIST", cmd);
                if (dsCNT != null && dsCNT.Tables.Count > 0 && dsCNT.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = dsCNT.Tables[0];
                    DataTable dtTotal = dsCNT.Tables[1];
                    foreach (DataRow row in dt.Rows)
                    {
                        _objDpLimitMasterList.Add(new DPLimitModel
                        {
                            Id = row["ID"]?.ToString(),
                            ULBID = row["ULBID"]?.ToString(),
                            AccountID = row["AccountNumber"]?.ToString() == "" ? "" : decrypt.Decrypt(row["AccountNumber"]?.ToString()),
                            UnutilisedLimit = row["UNUTILISEDLIMIT"]?.ToString(),
                            CreatedOn = row["CREATEDON"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(row["CREATEDON"]),
                            ReinitiatedOn = row["REINITIATEDON"] != DBNull.Value ? Convert.ToDateTime(row["REINITIATEDON"]) : (DateTime?)null,
                            FirstName = decrypt.Decrypt(row["FirstName"].ToString()),
                            LastName = decrypt.Decrypt(row["LastName"].ToString()),
                            Status = row["STATUS"]?.ToString(),
                            LimitStatus = row["LIMITSTATUS"]?.ToString(),
                            RequestBody = row["REQUESTBODY"]?.ToString(),
                            ErrorBody = row["ERRORBODY"]?.ToString(),
                            ResponseBody = row["RESPONSEBODY"]?.ToString(),
                            TotalRecords = dtTotal.Rows[0][0]?.ToString(),
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return _objDpLimitMasterList;
        }
    }
}
