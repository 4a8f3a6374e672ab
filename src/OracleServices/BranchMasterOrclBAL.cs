/*
 * Loads, saves, deletes and authorizes branch master records by calling Oracle stored procedures
 * through ClsOracleDataBase. Ids and filter values arrive as encrypted strings, are decrypted with
 * clsEncr, bound as command parameters, and ids read back from result rows are encrypted again
 * before they reach a BranchModel. Each method creates a new OracleCommand before adding its
 * parameters, so no parameters carry over from one call to the next. The list, by-id and export
 * readers map result columns into BranchModel objects. The save methods and the delete method read
 * a Message column from the first result row.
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
    public class BranchMasterOrclBAL
    {
        /// <summary>
        /// Shared command slot that most methods reassign at the start of their try block; the two
        /// BranchBulkAuthorize overloads declare a local cmd that hides this field.
        /// </summary>
        OracleCommand cmd;
        /// <summary>
        /// Used mainly to decrypt incoming arguments; the field named decrypt is a second instance
        /// of the same class, used both to encrypt ids read from the database and, in
        /// SaveBranchMasterDetails, to decrypt the incoming branch id.
        /// </summary>
        clsEncr clsEncr = new clsEncr();
        clsEncr decrypt = new clsEncr();

        /// <summary>
        /// Returns one page of branches matching the filters, each with the total match count from
        /// a second cursor. Every string argument is encrypted on entry, while CreatedDate arrives
        /// as a plain nullable date. An empty list comes back when the first cursor has no rows.
        /// </summary>
        public List<BranchModel> GetBranchData(string BranchId, string PageNo, string PageSize, string BankName, string BranchName, string BranchCode, string IFSCCode, string CreatedBy, DateTime? CreatedDate, string RequestType, string Status, string CorrespondentBank, string SortOrder, string uid)
        {
            // Decryption must happen before the empty checks below, because those checks compare
            // the decrypted text, not the encrypted input.
            BranchId = clsEncr.DecryptStringAES(BranchId);
            PageNo = clsEncr.DecryptStringAES(PageNo);
            PageSize = clsEncr.DecryptStringAES(PageSize);
            BankName = clsEncr.DecryptStringAES(BankName);
            BranchName = clsEncr.DecryptStringAES(BranchName);
            BranchCode = clsEncr.DecryptStringAES(BranchCode);
            IFSCCode = clsEncr.DecryptStringAES(IFSCCode);
            CreatedBy = clsEncr.DecryptStringAES(CreatedBy);

            RequestType = clsEncr.DecryptStringAES(RequestType);
            Status = clsEncr.DecryptStringAES(Status);
            CorrespondentBank = clsEncr.DecryptStringAES(CorrespondentBank);
            SortOrder = clsEncr.DecryptStringAES(SortOrder);
            uid = clsEncr.DecryptStringAES(uid);
            clsEncr encryptDecrypt = new clsEncr();
            DataSet ds;
            DataTable dt1;
            List<BranchModel> branchModel = new List<BranchModel>();

            try
            {
                cmd = new OracleCommand();
                // The branch id uses 0 as its "no filter" value, but the other filters are bound
                // as null when empty. For example, an empty BranchId binds 0 and an empty BankName
                // binds null. Non-numeric branch id text throws FormatException here.
                cmd.Parameters.Add("v_branchId", OracleDbType.Int32).Value = BranchId == "" ? 0 : Convert.ToInt32(BranchId);
                // Paging values are bound as decrypted text into Int32 parameters and are not
                // converted in C#, unlike the branch id above.
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = PageNo == "" ? null : PageNo;
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = PageSize == "" ? null : PageSize;
                cmd.Parameters.Add("v_BankName", OracleDbType.Varchar2).Value = BankName == "" ? null : BankName;

                cmd.Parameters.Add("v_BranchName", OracleDbType.Varchar2).Value = BranchName == "" ? null : BranchName;
                cmd.Parameters.Add("v_BranchCode", OracleDbType.Varchar2).Value = BranchCode == "" ? null : BranchCode;
                cmd.Parameters.Add("v_IFSCCode", OracleDbType.Varchar2).Value = IFSCCode == "" ? null : IFSCCode;
                cmd.Parameters.Add("v_CreatedBy", OracleDbType.Varchar2).Value = CreatedBy == "" ? null : CreatedBy;
                // The nullable date is bound as it is, so a missing date goes to the procedure
                // with no value.
                cmd.Parameters.Add("v_CreatedDate", OracleDbType.Date).Value = CreatedDate;

                cmd.Parameters.Add("v_RequestType", OracleDbType.Int32).Value = RequestType == "" ? null : RequestType;
                cmd.Parameters.Add("v_Status", OracleDbType.Int32).Value = Status == "" ? null : Status;
                cmd.Parameters.Add("v_CorespondentBank", OracleDbType.Varchar2).Value = CorrespondentBank == "" ? null : CorrespondentBank;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = SortOrder == "" ? null : SortOrder;
                // The user id has no empty check, unlike the filters above it, and is bound as
                // decrypted text.
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = uid;
                // The two output cursors must be added in this order, because Tables[0] below is
                // read as the branch rows and Tables[1] as the single-row total count.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                // GetBranchMaster is the same procedure that GetBranchDataById calls with all
                // filters unset.
                ds = ClsOracleDataBase.GetDataSet("GetBranchMaster", cmd);
                DataTable dt = ds.Tables[0];
                dt1 = ds.Tables[1];
                // When the first table has rows, the second must hold at least one row, because
                // every mapped branch reads BranchListCount from dt1.Rows[0].
                if (dt.Rows.Count > 0)
                {
                    // Each row becomes a BranchModel whose BranchId is encrypted again, and whose
                    // CreatedName is passed through encryptDecrypt.Decrypt. IsBranchExistInAccount
                    // must hold text that Convert.ToBoolean accepts, such as "True" or "False";
                    // "1" would throw. A DBNull sortdate or updateddate becomes null, which
                    // Convert.ToDateTime turns into DateTime.MinValue, so it shows as "01-01-0001
                    // 12:00 AM". A DBNull ReviewStatus gives "" from ToString and so maps to 0.
                    branchModel = dt.Rows.Cast<DataRow>().Select(dr => new BranchModel()
                    {
                        BranchId = dr["BranchId"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["BranchId"].ToString()),
                        BranchName = dr["BranchName"].ToString(),
                        Correspondent = dr["CorrespondentBank"].ToString(),
                        BankName = dr["BankName"].ToString().ToString(),
                        BranchCode = dr["BranchCode"].ToString(),
                        MICRCode = dr["MICRCode"].ToString(),
                        IFSCCode = dr["IFSCCode"].ToString(),
                        Country = Convert.ToString(dr["countryname"]),
                        State = Convert.ToString(dr["statename"]),
                        City = Convert.ToString(dr["CityName"]),
                        CountryId = Convert.ToInt32(dr["CountryId"]),
                        StateId = Convert.ToInt32(dr["StateId"]),
                        CityId = Convert.ToInt32(dr["CityId"]),
                        Address1 = dr["Address1"].ToString(),
                        Address2 = dr["Address2"].ToString(),
                        IsBranchExistInAccount = Convert.ToBoolean(dr["IsBranchExistInAccount"].ToString()),
                        CreatedName = encryptDecrypt.Decrypt(dr["FirstName"].ToString()),
                        DateCreated = Convert.ToDateTime(dr["sortdate"] == DBNull.Value ? null : dr["sortdate"]).ToString("yyyy-MM-dd").ToString(),
                        CreatedDate = Convert.ToDateTime(dr["sortdate"] == DBNull.Value ? null : dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt").ToString(),
                        UpdatedName = dr["UpdatedName"].ToString(),
                        UpdatedDate = Convert.ToDateTime(dr["updateddate"] == DBNull.Value ? null : dr["updateddate"]).ToString("dd-MM-yyyy hh:mm tt").ToString(),
                        IsBranchDisabled = false,
                        Status = dr["BranchStatus"].ToString(),
                        RequestType = dr["RequestType"].ToString(),
                        ReviewStatus = Convert.ToInt32(dr["ReviewStatus"].ToString() == "" ? 0 : dr["ReviewStatus"]),
                        CreatedBy = dr["CreatedBy"].ToString(),
                        UpdatedBy = dr["UpdatedBy"].ToString(),
                        RTGS = dr["ISRTGSENABLE"].ToString(),
                        BranchListCount=Convert.ToInt32(dt1.Rows[0]["count"].ToString()),
                    }).ToList();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return branchModel;
        }

        /// <summary>
        /// Takes a plain integer id, not an encrypted one, and returns an empty model when no row
        /// matches. It calls the same procedure as the list method, binding the id and leaving
        /// every other filter unset.
        /// </summary>
        public BranchModel GetBranchDataById(int BranchId)
        {
            DataTable dataTable;
            BranchModel branchModel = new BranchModel();
            try
            {
                cmd = new OracleCommand();
                // The id is bound as a plain integer here, with no decryption step.
                cmd.Parameters.Add("v_branchId", OracleDbType.Int32).Value = BranchId;
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = null;
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = null;
                cmd.Parameters.Add("v_BankName", OracleDbType.Varchar2).Value = null;
                cmd.Parameters.Add("v_BranchName", OracleDbType.Varchar2).Value = null;
                cmd.Parameters.Add("v_BranchCode", OracleDbType.Varchar2).Value = null;
                cmd.Parameters.Add("v_IFSCCode", OracleDbType.Varchar2).Value = null;
                cmd.Parameters.Add("v_CreatedBy", OracleDbType.Varchar2).Value = null;
                cmd.Parameters.Add("v_CreatedDate", OracleDbType.Date).Value = null;
                cmd.Parameters.Add("v_RequestType", OracleDbType.Int32).Value = null;
                cmd.Parameters.Add("v_Status", OracleDbType.Int32).Value = null;
                cmd.Parameters.Add("v_CorespondentBank", OracleDbType.Varchar2).Value = null;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = null;
                // Unlike in GetBranchData, the user id is also left null here.
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = null;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // Only the first cursor is read. The count cursor is still declared because the
                // procedure expects both outputs, but it is ignored.
                dataTable = ClsOracleDataBase.GetDataSet("GetBranchMaster", cmd).Tables[0];
                if (dataTable.Rows.Count > 0)
                {
                    // Only the first row is used, even if the procedure returns more. The numeric
                    // id is encrypted so callers get the same id form as from the list method.
                    branchModel.BranchId = dataTable.Rows[0]["BranchId"].ToString() == "" ? "" : decrypt.EncryptStringAES(dataTable.Rows[0]["BranchId"].ToString());
                    branchModel.Correspondent = dataTable.Rows[0]["CorrespondentBank"].ToString();
                    branchModel.BankName = dataTable.Rows[0]["BankName"].ToString();

                    branchModel.BranchName = dataTable.Rows[0]["BranchName"].ToString();
                    branchModel.BranchCode = dataTable.Rows[0]["BranchCode"].ToString();
                    // BICCode is read here, though the list mapping in GetBranchData does not read
                    // it.
                    branchModel.BICCode = dataTable.Rows[0]["BICCode"].ToString();

                    branchModel.IFSCCode = dataTable.Rows[0]["IFSCCode"].ToString();
                    branchModel.MICRCode = dataTable.Rows[0]["MICRCode"].ToString();
                    branchModel.Address1 = dataTable.Rows[0]["Address1"].ToString();

                    branchModel.Address2 = dataTable.Rows[0]["Address2"].ToString();

                    branchModel.CountryId = Convert.ToInt32(dataTable.Rows[0]["CountryId"]);
                    branchModel.StateId = Convert.ToInt32(dataTable.Rows[0]["StateId"]);
                    branchModel.CityId = Convert.ToInt32(dataTable.Rows[0]["CityId"]);

                    branchModel.Country = Convert.ToString(dataTable.Rows[0]["CountryName"]);
                    branchModel.State = Convert.ToString(dataTable.Rows[0]["StateName"]);
                    branchModel.City = Convert.ToString(dataTable.Rows[0]["CityName"]);
                    // An empty or DBNull CreatedBy is replaced with the literal "Admin". UpdatedBy
                    // below has no such default.
                    branchModel.CreatedBy = dataTable.Rows[0]["CreatedBy"].ToString() == "" ? "Admin" : dataTable.Rows[0]["CreatedBy"].ToString();
                    // Dates are copied as raw Convert.ToString output, so their format follows the
                    // current culture and not the fixed "dd-MM-yyyy hh:mm tt" pattern used by the
                    // list methods.
                    branchModel.CreatedDate = Convert.ToString(dataTable.Rows[0]["CreatedDate"]);
                    branchModel.UpdatedBy = dataTable.Rows[0]["UpdatedBy"].ToString();
                    branchModel.UpdatedDate = Convert.ToString(dataTable.Rows[0]["UpdatedDate"]);
                    branchModel.RTGS = dataTable.Rows[0]["ISRTGSENABLE"].ToString();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return branchModel;
        }
        /// <summary>
        /// Inserts or updates a branch through UDPINSERTUPDATEBRANCHMASTER and returns the same
        /// model object, with msg and CurrentBranchId filled in from the procedure's first result
        /// row.
        /// </summary>
        public BranchModel SaveBranchMasterDetails(BranchModel objbranch)
        {
            try
            {
                cmd = new OracleCommand();
                // A BranchId of exactly "0" is sent as "0", which the code uses to mean a new
                // branch. Any other value is treated as an encrypted id and decrypted first, so a
                // plain numeric id other than "0" would be passed to the decryptor.
                cmd.Parameters.Add("p_BranchId", OracleDbType.Int32).Value = objbranch.BranchId=="0" ? "0" : decrypt.DecryptStringAES(objbranch.BranchId);
                cmd.Parameters.Add("p_CorrespondentBank", OracleDbType.Varchar2).Value = objbranch.Correspondent;
                cmd.Parameters.Add("p_BankName", OracleDbType.Varchar2).Value = objbranch.BankName;
                cmd.Parameters.Add("p_BranchCode", OracleDbType.Varchar2).Value = objbranch.BranchCode;
                cmd.Parameters.Add("p_BranchName", OracleDbType.Varchar2).Value = objbranch.BranchName;
                cmd.Parameters.Add("p_BICCode", OracleDbType.Varchar2).Value = objbranch.BICCode;
                cmd.Parameters.Add("p_IFSCCode", OracleDbType.Varchar2).Value = objbranch.IFSCCode;
                cmd.Parameters.Add("p_solId", OracleDbType.Varchar2).Value = objbranch.solId;
                cmd.Parameters.Add("p_MICRCode", OracleDbType.Varchar2).Value = objbranch.MICRCode;
                cmd.Parameters.Add("p_Address1", OracleDbType.Varchar2).Value = objbranch.Address1;
                cmd.Parameters.Add("p_Address2", OracleDbType.Varchar2).Value = objbranch.Address2;
                cmd.Parameters.Add("p_CountryId", OracleDbType.Int32).Value = objbranch.CountryId;
                cmd.Parameters.Add("p_StateId", OracleDbType.Int32).Value = objbranch.StateId;
                cmd.Parameters.Add("p_CityId", OracleDbType.Int32).Value = objbranch.CityId;
                // Status is bound as it sits on the model into an Int32 parameter, with no
                // conversion in C#.
                cmd.Parameters.Add("p_BranchStatus", OracleDbType.Int32).Value = objbranch.Status;
                cmd.Parameters.Add("p_ReviewStatus", OracleDbType.Int32).Value = objbranch.ReviewStatus;
                cmd.Parameters.Add("p_LoggedInUser", OracleDbType.Int32).Value = objbranch.LoggedInUser;
                cmd.Parameters.Add("p_CreatedBy", OracleDbType.Varchar2).Value = objbranch.CreatedBy;
                cmd.Parameters.Add("p_UpdtedBy", OracleDbType.Varchar2).Value = objbranch.UpdatedBy;
                // RTGS must be integer text. A null string converts to 0, "1" converts to 1, and
                // text such as "True" throws FormatException before the procedure runs.
                cmd.Parameters.Add("p_IsRTGSEnable", OracleDbType.Int32).Value = Convert.ToInt32(objbranch.RTGS);
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // The procedure's result cursor must hold at least one row with Message and
                // CurrentBranchId columns, or the two reads below throw.
                var data = ClsOracleDataBase.GetDataSet("UDPINSERTUPDATEBRANCHMASTER", cmd);
                objbranch.msg = data.Tables[0].Rows[0]["Message"].ToString();
                // A DBNull CurrentBranchId would throw here, because Convert.ToInt32 does not
                // accept DBNull.
                objbranch.CurrentBranchId = Convert.ToInt32(data.Tables[0].Rows[0]["CurrentBranchId"]);
            }
            catch (Exception e)
            {
                throw e;
            }
            return objbranch;
        }

        /// <summary>
        /// Creates a branch while an account is being saved. It always inserts with id 0, fixed
        /// status values and a correspondent flag derived from the bank name. The informationLog
        /// calls record progress under AccountMasterOrclBAL step labels.
        /// </summary>
        public BranchModel SaveBranchMasterDetailsFromAccount(BranchModel objbranch)
        {
            try
            {
                CommanCls.informationLog("AccountMasterOrclBAL", "SaveBranchMasterDetailsFromAccount", "Save branch detailst", "Step 7");
                cmd = new OracleCommand();
                // A hard-coded 0 makes this call create a branch, because the model's BranchId is
                // never read in this method.
                cmd.Parameters.Add("p_BranchId", OracleDbType.Int32).Value = 0;
                // Only a bank name containing "selsavo" in any letter case is stored as
                // non-correspondent ("No"); every other bank name gives "Yes". BankName must not
                // be null or ToLower throws before the procedure runs.
                cmd.Parameters.Add("p_CorrespondentBank", OracleDbType.Varchar2).Value = objbranch.BankName.ToLower().Contains("selsavo") ? "No" : "Yes";
                cmd.Parameters.Add("p_BankName", OracleDbType.Varchar2).Value = objbranch.BankName;
                cmd.Parameters.Add("p_BranchCode", OracleDbType.Varchar2).Value = objbranch.BranchCode;
                cmd.Parameters.Add("p_BranchName", OracleDbType.Varchar2).Value = objbranch.BranchName;
                cmd.Parameters.Add("p_BICCode", OracleDbType.Varchar2).Value = objbranch.BICCode;
                cmd.Parameters.Add("p_IFSCCode", OracleDbType.Varchar2).Value = objbranch.IFSCCode;
                cmd.Parameters.Add("p_solId", OracleDbType.Varchar2).Value = objbranch.solId;
                cmd.Parameters.Add("p_MICRCode", OracleDbType.Varchar2).Value = objbranch.MICRCode;
                cmd.Parameters.Add("p_Address1", OracleDbType.Varchar2).Value = objbranch.Address1;
                cmd.Parameters.Add("p_Address2", OracleDbType.Varchar2).Value = objbranch.Address2;
                cmd.Parameters.Add("p_CountryId", OracleDbType.Int32).Value = objbranch.CountryId;
                cmd.Parameters.Add("p_StateId", OracleDbType.Int32).Value = objbranch.StateId;
                cmd.Parameters.Add("p_CityId", OracleDbType.Int32).Value = objbranch.CityId;
                // Branch status and review status are fixed at 1 and 2 here, and the model's
                // Status and ReviewStatus are ignored.
                cmd.Parameters.Add("p_BranchStatus", OracleDbType.Int32).Value = 1;
                cmd.Parameters.Add("p_ReviewStatus", OracleDbType.Int32).Value = 2;
                cmd.Parameters.Add("p_LoggedInUser", OracleDbType.Int32).Value = objbranch.LoggedInUser;
                cmd.Parameters.Add("p_CreatedBy", OracleDbType.Varchar2).Value = objbranch.CreatedBy;
                cmd.Parameters.Add("p_UpdtedBy", OracleDbType.Varchar2).Value = objbranch.UpdatedBy;
                cmd.Parameters.Add("p_IsRTGSEnable", OracleDbType.Int32).Value = Convert.ToInt32(objbranch.RTGS);
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AccountMasterOrclBAL", "SaveBranchMasterDetailsFromAccount", "SP UDPINSERTUPDATEBRANCHMASTERFromAccount Exe", "Step 8");
                // This calls a separate procedure from SaveBranchMasterDetails, and it reads back
                // the same Message and CurrentBranchId columns from the first row.
                var data = ClsOracleDataBase.GetDataSet("UDPINSERTUPDATEBRANCHMASTERFromAccount", cmd);
                objbranch.msg = data.Tables[0].Rows[0]["Message"].ToString();
                objbranch.CurrentBranchId = Convert.ToInt32(data.Tables[0].Rows[0]["CurrentBranchId"]);
            }
            catch (Exception e)
            {
                throw e;
            }
            // This closing log line is only reached on success; an exception leaves step 8 logged
            // only as the procedure start.
            CommanCls.informationLog("AccountMasterOrclBAL", "SaveBranchMasterDetailsFromAccount", "Branch details saved", "Step 8");
            return objbranch;
        }
        /// <summary>
        /// Deletes one branch and returns the procedure's Message text. All three arguments are
        /// encrypted and must decrypt to integer text, otherwise Convert.ToInt32 throws and the
        /// exception is rethrown.
        /// </summary>
        public string DeleteBranchDataById(string BranchId, string LoggedinUserId, string ReviewStatus)
        {
            string msg = string.Empty;
            try
            {
                BranchId = clsEncr.DecryptStringAES(BranchId);
                LoggedinUserId = clsEncr.DecryptStringAES(LoggedinUserId);
                ReviewStatus = clsEncr.DecryptStringAES(ReviewStatus);

                cmd = new OracleCommand();
                cmd.Parameters.Add("v_BranchId", OracleDbType.Int32).Value = Convert.ToInt32(BranchId);
                cmd.Parameters.Add("v_LoggedinUserId", OracleDbType.Int32).Value = Convert.ToInt32(LoggedinUserId);
                cmd.Parameters.Add("v_ReviewStatus", OracleDbType.Int32).Value = Convert.ToInt32(ReviewStatus);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // The result table must have a row, because the first row's Message column is read
                // with no count check.
                var result = ClsOracleDataBase.GetDataTable("DeleteBranch", cmd, "delete");
                msg = result.Rows[0]["Message"].ToString();
            }
            catch (Exception e)
            {
                throw;
            }
            return msg;
        }

        /// <summary>
        /// Calls BulkDeleteBranch for one decrypted id. On success it returns an empty string,
        /// because msg is never assigned and no result row is read.
        /// </summary>
        public string DeleteBulkBranchDataById(string BranchId)
        {
            string msg = string.Empty;
            try
            {
                BranchId = clsEncr.DecryptStringAES(BranchId);
                cmd = new OracleCommand();
                // The id is bound as decrypted text without Convert.ToInt32, and no cursor
                // parameter is added, unlike DeleteBranch.
                cmd.Parameters.Add("v_BranchId", OracleDbType.Int32).Value = BranchId;
                  ClsOracleDataBase.GetDataTable("BulkDeleteBranch", cmd, "delete");
            }
            catch (Exception e)
            {
                throw;
            }
            return msg;
        }
        /// <summary>
        /// Asks UDPIsBranchInUsed about one encrypted branch id and returns the scalar result as an
        /// int. The meaning of the returned number is decided by the procedure.
        /// </summary>
        public int IsBranchInUsed(string id)
        {
            cmd = new OracleCommand();
            try
            {
                id = clsEncr.DecryptStringAES(id);
                cmd.Parameters.Add("v_BranchId", OracleDbType.Int32).Value = Convert.ToInt32(id);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // Convert.ToInt32 of a null scalar gives 0, while a DBNull scalar throws
                // InvalidCastException.
                return Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPIsBranchInUsed", cmd));
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Reads the pending edited version of a branch, not the live record, from
        /// GetEditedBranchMasterById. It returns an empty model if there is no row.
        /// </summary>
        public BranchModel GetEditedBranchInfoByBranchId(string branchId)
        {
            try
            {
                branchId = clsEncr.DecryptStringAES(branchId);
                BranchModel branchModel = new BranchModel();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_BranchId", OracleDbType.Int32).Value = Convert.ToInt32(branchId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // Only the first row is mapped. The id is encrypted again on output, as the other
                // readers do.
                var editedBranchTable = ClsOracleDataBase.GetDataTable("GetEditedBranchMasterById", cmd, "edit");
                if (editedBranchTable.Rows.Count > 0)
                {
                    branchModel.BranchId = editedBranchTable.Rows[0]["BranchId"].ToString() == "" ? "" : decrypt.EncryptStringAES(editedBranchTable.Rows[0]["BranchId"].ToString());
                    branchModel.CountryId = Convert.ToInt32(editedBranchTable.Rows[0]["CountryId"].ToString());
                    branchModel.StateId = Convert.ToInt32(editedBranchTable.Rows[0]["StateId"].ToString());
                    branchModel.CityId = Convert.ToInt32(editedBranchTable.Rows[0]["CityId"]);

                    branchModel.Correspondent = editedBranchTable.Rows[0]["CorrespondentBank"].ToString();
                    branchModel.BankName = editedBranchTable.Rows[0]["BankName"].ToString();
                    branchModel.BranchName = editedBranchTable.Rows[0]["BranchName"].ToString();
                    branchModel.BranchCode = editedBranchTable.Rows[0]["BranchCode"].ToString();
                    branchModel.Address1 = editedBranchTable.Rows[0]["Address1"].ToString();
                    branchModel.Address2 = editedBranchTable.Rows[0]["Address2"].ToString();
                    
                    branchModel.BICCode = editedBranchTable.Rows[0]["BICCode"].ToString();
                    branchModel.IFSCCode = editedBranchTable.Rows[0]["IFSCCode"].ToString();
                    // solId is only mapped here, from the SOL_ID column, so this reader is the one
                    // that gives the save methods a value to send back.
                    branchModel.solId = editedBranchTable.Rows[0]["SOL_ID"].ToString();
                    branchModel.MICRCode = editedBranchTable.Rows[0]["MICRCode"].ToString();

                    branchModel.Country = editedBranchTable.Rows[0]["countryname"].ToString();
                    branchModel.State = Convert.ToString(editedBranchTable.Rows[0]["statename"].ToString());
                    branchModel.City = Convert.ToString(editedBranchTable.Rows[0]["cityname"].ToString());
                    branchModel.Status = editedBranchTable.Rows[0]["BranchStatus"].ToString();
                    // A DBNull ReviewStatus maps to 0 through its empty ToString text. Any other
                    // value must convert to an int.
                    branchModel.ReviewStatus = Convert.ToInt32(editedBranchTable.Rows[0]["ReviewStatus"].ToString() == "" ? 0 : editedBranchTable.Rows[0]["ReviewStatus"]);
                    branchModel.RTGS = editedBranchTable.Rows[0]["ISRTGSENABLE"].ToString();
                }
                return branchModel;
            }
            catch (Exception e)
            {
                throw;
            }
        }


        /// <summary>
        /// Authorizes or rejects one branch through BulkBranchAuthorize. It returns an empty string
        /// on success. On an exception with a non-empty message, it returns CommanCls.ErrorFun()
        /// text instead of throwing.
        /// </summary>
        public string BranchBulkAuthorize(string UserId, string BranchId, string ReviewStatus, string Status)
        {
            string response = "";
            try
            {
                BranchId = clsEncr.DecryptStringAES(BranchId);
                ReviewStatus = clsEncr.DecryptStringAES(ReviewStatus);
                Status = clsEncr.DecryptStringAES(Status);
                UserId = clsEncr.DecryptStringAES(UserId);

                
                // This local command hides the class field, so this call does not touch the field
                // that the other methods reuse.
                OracleCommand cmd = new OracleCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                // Values are added with Add(name, value), so the provider infers Int32 from the
                // converted integers instead of being given an OracleDbType. Any argument that
                // does not decrypt to integer text throws here and lands in the catch below.
                cmd.Parameters.Add("v_BranchId", Convert.ToInt32(BranchId));
                cmd.Parameters.Add("v_ReviewStatus", Convert.ToInt32(ReviewStatus));
                cmd.Parameters.Add("v_Status", Convert.ToInt32(Status));
                cmd.Parameters.Add("v_UserId", Convert.ToInt32(UserId));
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                var dt = ClsOracleDataBase.GetDataTable("BulkBranchAuthorize", cmd, "");
                // The procedure's result table is not inspected, so reaching this line means
                // success and returns the empty string.
                return response;
            }
            catch (Exception e)
            {
                // An exception with an empty message returns "", which callers cannot tell apart
                // from success.
                if (e.Message != "")
                {
                    CommanCls CC = new CommanCls();
                    response = CC.ErrorFun();
                }
                return response;
            }
        }

        /// <summary>
        /// Runs BulkBranchAuthorize once per branch in the list. Each row's own ReviewStatus is
        /// combined with one shared AuthorizeStatus and user id. An empty list makes no calls and
        /// returns "".
        /// </summary>
        public string BranchBulkAuthorize(List<BranchModel> branchList, string UserId, string AuthorizeStatus)
        {
            string response = "";
            try
            {
                clsEncr decryptObj = new clsEncr();
                // The user id is decrypted once, before the loop, and reused for every branch.
                string decrypUserId = decryptObj.DecryptStringAES(UserId);

                if (branchList.Count  > 0)
                {
                    for (int i = 0; i < branchList.Count; i++)
                    {
                        // A new command is made on each pass, because OracleCommand parameters
                        // would otherwise pile up across iterations.
                        OracleCommand cmd = new OracleCommand();
                        cmd.CommandType = CommandType.StoredProcedure;
                        // Each model's BranchId must be encrypted. It is bound as decrypted text,
                        // not converted to int, unlike in the single-branch overload.
                        cmd.Parameters.Add("v_BranchId", clsEncr.DecryptStringAES(branchList[i].BranchId));
                        cmd.Parameters.Add("v_ReviewStatus", branchList[i].ReviewStatus);
                        cmd.Parameters.Add("v_Status", Convert.ToInt32(AuthorizeStatus));
                        cmd.Parameters.Add("v_UserId", Convert.ToInt32(decrypUserId));
                        cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        // The calls are independent. If one fails, the branches before it stay
                        // processed, the rest are skipped, and the ErrorFun text is returned.
                        var dt = ClsOracleDataBase.GetDataTable("BulkBranchAuthorize", cmd, "");
                    }
                }               
                return response;
            }
            catch (Exception e)
            {
                if (e.Message != "")
                {
                    CommanCls CC = new CommanCls();
                    response = CC.ErrorFun();
                }
                return response;
            }
        }

        /// <summary>
        /// Returns the table from UDPGetImportFileData for one encrypted user id and a master type
        /// name, such as the branch master.
        /// </summary>
        public DataTable GetAndInsertImportFileData(string userId, string masterName)
        {
            DataTable dt = new DataTable();
            clsEncr decrypObj = new clsEncr();
            // Decryption runs outside the try block, so a failure here propagates directly without
            // passing through the rethrow below.
            string decrypUserId = decrypObj.DecryptStringAES(userId);
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(decrypUserId);
                // masterName is bound as received, with no decryption and no empty-to-null
                // mapping.
                cmd.Parameters.Add("v_masterType", OracleDbType.Varchar2).Value = masterName;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("UDPGetImportFileData", cmd, "");
            }
            catch (Exception e)
            {
                throw;
            }
            return dt;
        }

        /// <summary>
        /// Only the branch id and user id are encrypted here; the other filters are bound as
        /// received, except that empty request type, status and date are bound as null.
        /// </summary>
        public List<BranchModel> GetBranchMasterExport(string BranchId, string BankName, string BranchName, string BranchCode, string BICCode, string Correspondent, string CreatedDate, string CreatedName, string RequestType, string BranchNewStatus, string sortOrder, string UserId)
        {
            // The local decrypt declared just below hides the class field of the same name for the
            // rest of this method.
            BranchId = clsEncr.DecryptStringAES(BranchId);
            UserId = clsEncr.DecryptStringAES(UserId);
            clsEncr decrypt = new clsEncr();
            DataTable dataTable;
            List<BranchModel> branchList = new List<BranchModel>();
            try
            {
                cmd = new OracleCommand();
                // An empty branch id or user id binds 0, matching the list method's "no filter"
                // value.
                cmd.Parameters.Add("v_branchId", OracleDbType.Int32).Value = BranchId == "" ? 0 : Convert.ToInt32(BranchId);
                cmd.Parameters.Add("v_BankName", OracleDbType.Varchar2).Value = BankName;
                cmd.Parameters.Add("v_BranchName", OracleDbType.Varchar2).Value = BranchName;
                cmd.Parameters.Add("v_BranchCode", OracleDbType.Varchar2).Value = BranchCode;
                cmd.Parameters.Add("v_BICCode", OracleDbType.Varchar2).Value = BICCode;
                cmd.Parameters.Add("v_CreatedBy", OracleDbType.Varchar2).Value = CreatedName;
                // The date arrives as text, and an empty value binds null. Non-empty text is
                // handed to an OracleDbType.Date parameter without being parsed in C#.
                cmd.Parameters.Add("v_CreatedDate", OracleDbType.Date).Value = CreatedDate == "" ? null : CreatedDate;
                cmd.Parameters.Add("v_RequestType", OracleDbType.Int32).Value = RequestType == "" ? null : RequestType;
                cmd.Parameters.Add("v_Status", OracleDbType.Int32).Value = BranchNewStatus == "" ? null : BranchNewStatus;
                cmd.Parameters.Add("v_CorespondentBank", OracleDbType.Varchar2).Value = Correspondent;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = sortOrder;
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = UserId == "" ? 0 : Convert.ToInt32(UserId);

                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // GetBranchMasterForExport has a single cursor and no paging, so every matching
                // row is returned and there is no count table.
                dataTable = ClsOracleDataBase.GetDataTable("GetBranchMasterForExport", cmd, "");
                if (dataTable.Rows.Count > 0)
                {
                    // This mapping differs from GetBranchData in three ways: CreatedName is copied
                    // without decryption, BICCode is read, and sortdate has no DBNull guard. A
                    // null sortdate therefore throws InvalidCastException, while an empty
                    // updateddate becomes "" instead of a MinValue date.
                    branchList = dataTable.Rows.Cast<DataRow>().Select(dr => new BranchModel()
                    {
                        BranchId = dr["BranchId"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["BranchId"].ToString()),
                        BranchName = dr["BranchName"].ToString(),
                        Correspondent = dr["CorrespondentBank"].ToString(),
                        BankName = dr["BankName"].ToString().ToString(),
                        BranchCode = dr["BranchCode"].ToString(),
                        BICCode = dr["BICCode"].ToString(),
                        MICRCode = dr["MICRCode"].ToString(),
                        IFSCCode = dr["IFSCCode"].ToString(),
                        Country = Convert.ToString(dr["countryname"]),
                        State = Convert.ToString(dr["statename"]),
                        City = Convert.ToString(dr["CityName"]),
                        CountryId = Convert.ToInt32(dr["CountryId"]),
                        StateId = Convert.ToInt32(dr["StateId"]),
                        CityId = Convert.ToInt32(dr["CityId"]),
                        Address1 = dr["Address1"].ToString(),
                        Address2 = dr["Address2"].ToString(),
                        IsBranchExistInAccount = Convert.ToBoolean(dr["IsBranchExistInAccount"].ToString()),
                        CreatedName = dr["FirstName"].ToString(),
                        DateCreated = Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd"),
                        CreatedDate = Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt"),
                        UpdatedName = dr["UpdatedName"].ToString(),
                        UpdatedDate = dr["updateddate"].ToString() == "" ? "" : Convert.ToDateTime(dr["updateddate"]).ToString("dd-MM-yyyy hh:mm tt"),
                        IsBranchDisabled = false,
                        Status = dr["BranchStatus"].ToString(),
                        RequestType = dr["RequestType"].ToString(),
                        ReviewStatus = Convert.ToInt32(dr["ReviewStatus"].ToString() == "" ? 0 : dr["ReviewStatus"]),
                        CreatedBy = dr["CreatedBy"].ToString(),
                        RTGS = dr["ISRTGSENABLE"].ToString(),
                    }).ToList();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            // An empty list is returned when no rows match.
            return branchList;
        }

    
    }

}
