/*
 * Reads, saves and moves fund disbursement indents through Oracle stored procedures. Each public
 * method first runs its incoming IDs and filters through clsEncr.DecryptStringAES. It then fills a
 * new OracleCommand with parameters, calls a ClsOracleDataBase helper, and maps the returned rows
 * onto FundDisbursement, Account or AccountCreatedUpdateDetail objects. Saves call two procedures
 * in order: the first saves the indent and returns its id, and the second records a status against
 * that id. fnFundTransfer looks up balances and transfer details, queues one TransactionQueue
 * entry, and then calls UpdateIndentMasterExecutionDetails to record the push. Every method
 * rebuilds the shared cmdOrc field before using it.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

namespace LMSBankApi.OracleServices
{
    /// <summary>
    /// Has no constructor or injected dependencies; every method reaches the database through the
    /// static ClsOracleDataBase helpers.
    /// </summary>
    public class FundDisbursementOrcBal
    {
        /// <summary>
        /// Shared by all methods and replaced at the start of each one, so it only ever holds the
        /// command built by the latest call on this instance.
        /// </summary>
        OracleCommand cmdOrc;

        /// <summary>
        /// Builds one page of indents for the user id in id and works out workflow approval flags
        /// for each row. All string filters arrive encrypted, while the two dates arrive as plain
        /// nullable values.
        /// </summary>
        public List<FundDisbursement> GetIndentData(string id, string PageNo, string PageSize, string SortOrder, DateTime? RequestedDate, string Amount, string CustomerName, string Status, string workFlowStageName, DateTime? CreatedDate)
        {
            try
            {
                DataSet dt;
                List<FundDisbursement> lstFundDisbursements = new List<FundDisbursement>();

                ASCIIEncoding ascii = new ASCIIEncoding();
                clsEncr EncryptDecrypt = new clsEncr();
                // The decrypted user id is kept apart from id because it is needed again later,
                // both as an int parameter and inside the approval check.
                string decryptedId = EncryptDecrypt.DecryptStringAES(id);
                PageNo = EncryptDecrypt.DecryptStringAES(PageNo);
                PageSize = EncryptDecrypt.DecryptStringAES(PageSize);
                SortOrder = EncryptDecrypt.DecryptStringAES(SortOrder);
                Amount = EncryptDecrypt.DecryptStringAES(Amount);
                CustomerName = EncryptDecrypt.DecryptStringAES(CustomerName);
                Status = EncryptDecrypt.DecryptStringAES(Status);
                workFlowStageName = EncryptDecrypt.DecryptStringAES(workFlowStageName);

                cmdOrc = new OracleCommand();

                cmdOrc.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(decryptedId);
                // An empty filter is passed as null rather than as an empty string, so an unset
                // page number, size, amount, name, status, stage or sort order reaches the
                // procedure with no value.
                cmdOrc.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = (PageNo == "" ? null : PageNo);
                cmdOrc.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = (PageSize == "" ? null : PageSize);
                cmdOrc.Parameters.Add("v_RequestedDate", OracleDbType.Date).Value = RequestedDate;
                cmdOrc.Parameters.Add("v_Amount", OracleDbType.Varchar2).Value = (Amount == "" ? null : Amount);
                cmdOrc.Parameters.Add("v_CustomerName", OracleDbType.Varchar2).Value = (CustomerName == "" ? null : CustomerName);
                cmdOrc.Parameters.Add("v_Status", OracleDbType.Int32).Value = (Status == "" ? null : Status);
                cmdOrc.Parameters.Add("v_workFlowStageName", OracleDbType.Varchar2).Value = (workFlowStageName == "" ? null : workFlowStageName);
                cmdOrc.Parameters.Add("v_CreatedDate", OracleDbType.Date).Value = CreatedDate;
                cmdOrc.Parameters.Add("v_SortOrder", OracleDbType.Varchar2).Value = (SortOrder == "" ? null : SortOrder);
                // GetIndentMaster fills two output cursors, which come back as Tables[0] (the
                // indent rows) and Tables[1] (the total count).
                cmdOrc.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmdOrc.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                dt = ClsOracleDataBase.GetDataSet("GetIndentMaster", cmdOrc);

                DataTable dtIndentMaster = dt.Tables[0];

                // This table is read only from its first row, and only when the page has rows; a
                // non-empty page with an empty count table would throw at the index.
                DataTable dtfundcount = dt.Tables[1];

                if (dtIndentMaster.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtIndentMaster.Rows)
                    {
                        FundDisbursement FundDisburs = new FundDisbursement();

                        FundDisburs.Id = Convert.ToInt32(dr["SolId"]);
                        FundDisburs.CustomerName = dr["CustomerName"].ToString();
                        FundDisburs.AccoutNumber = dr["AccountNumber"].ToString();
                        FundDisburs.BranchName = dr["BranchName"].ToString();
                        FundDisburs.IndentStatus = dr["IndentStatus"].ToString();
                        FundDisburs.RequestedDate = Convert.ToDateTime(dr["RequestedDate"]).ToString("yyyy-MM-dd");
                        FundDisburs.RequestedTime = dr["RequestedTime"].ToString();
                        FundDisburs.RequestedDateAndTime = dr["datefilter"].ToString();
                        FundDisburs.AmountList = dr["Amount"].ToString();
                        FundDisburs.CustomerId = Convert.ToInt32(dr["CustPkId"]);
                        FundDisburs.Amount = dr["Amount"].ToString();
                        FundDisburs.ToAccountType = dr["ToAccountType"].ToString();
                        FundDisburs.FromAccountType = dr["FromAccountType"].ToString();
                        FundDisburs.ToAccountId = Convert.ToInt32(dr["ToAccountId"]);
                        FundDisburs.FromAccountId = Convert.ToInt32(dr["FromAccountId"]);
                        FundDisburs.SchemeId = Convert.ToInt32(dr["SchemeId"]);
                        FundDisburs.Status = Convert.ToInt32(dr["Status"]);
                        FundDisburs.UserId = dr["CreatedBy"].ToString();
                        // An empty StatusByUserId column becomes 0, so a row that nobody has acted
                        // on still converts cleanly to an int.
                        FundDisburs.StatusByUserId = Convert.ToInt32((dr["StatusByUserId"].ToString() == "" ? "0" : dr["StatusByUserId"]));
                        FundDisburs.Comment1 = dr["Comment1"].ToString();
                        FundDisburs.Comment2 = dr["Comment2"].ToString();
                        FundDisburs.CreatedBy = dr["FirstName"].ToString();
                        // Both date strings come from the sortdate column: DateCreated as
                        // yyyy-MM-dd, and CreatedDate in day-first form with a 12-hour clock and
                        // AM/PM marker.
                        FundDisburs.DateCreated = Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd");
                        FundDisburs.CreatedDate = Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt");
                        FundDisburs.role = dr["role"].ToString();
                        FundDisburs.TransferTypeDesc = dr["transfertype"].ToString();
                        // Each item carries the same overall count taken from the second cursor,
                        // not a per-row value.
                        FundDisburs.FundListCount = Convert.ToInt32(dtfundcount.Rows[0]["count"].ToString());
                        //--------------------------------work flow code--------
                        string actionuserids = dr["actionuserids"].ToString().Replace("-1", dr["CreatedBy"].ToString());

                        // An empty workflow string takes the else branch, which sets stage 0 and
                        // no approval right, so the parsing below never runs on it.
                        if (actionuserids != "")
                        {
                            // Empty items are dropped, so a trailing comma does not create an
                            // entry. The code below still reads lstactionuserids[0], so there must
                            // be at least one entry.
                            List<string> lstactionuserids = actionuserids.Split('|')[0].Split(',').ToList().Where(o => o != "").ToList();

                            FundDisburs.stageWorkFlowName = actionuserids.Split('|')[1];
                            // The stage number is compared below with the third field of each
                            // entry, so it must be an integer string.
                            FundDisburs.workflowStageNumber = Convert.ToInt32(actionuserids.Split('|')[2]);

                            // Only a position of exactly 1 can allow approval in the expression
                            // below.
                            int curLoginPosition = Convert.ToInt32(actionuserids.Split('|')[3]);

                            // Collects the user ids of kind "A" entries whose stage is lower than
                            // the current stage. For "A:7:1,A:9:2" at stage 2, this gives [7].
                            List<int> lstuserranks =
                                lstactionuserids.Where(o => Convert.ToInt32(o.Split(':')[2]) < FundDisburs.workflowStageNumber
                                && o.Split(':')[0] == "A").Select(o => Convert.ToInt32(o.Split(':')[1])).ToList();


                            // The ternary applies to the whole OR, so the value is 0 if the user
                            // is in lstuserranks, if the first entry contains "R:" together with
                            // ":userId:", or if the position is not 1; otherwise it is 1. For
                            // example, "A:7:1,A:9:2|Checker|2|1" gives 1 for user 9 and 0 for user
                            // 7.
                            FundDisburs.canApproveRecord =
                                (lstuserranks.Contains(Convert.ToInt32(decryptedId)) ||
                                (lstactionuserids[0].Contains("R:") && lstactionuserids[0].Contains(":" + decryptedId + ":"))) ||
                                curLoginPosition != 1 ? 0 : 1;
                        }
                        else
                        {
                            // lastActionBy is set only on this path; rows that have workflow data
                            // leave it at its default.
                            FundDisburs.workflowStageNumber = 0;
                            FundDisburs.stageWorkFlowName = "";
                            FundDisburs.canApproveRecord = 0;
                            FundDisburs.lastActionBy = "Inserted by ";

                        }


                        //--------------End workflow code


                        lstFundDisbursements.Add(FundDisburs);
                    }
                }

                return lstFundDisbursements;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Inserts or updates an indent and then records its status. It returns the same object
        /// with UserId decrypted, the saved id and a message for the user.
        /// </summary>
        public FundDisbursement AddEditFundDisbursement(FundDisbursement FundDisburs)
        {
            try
            {
                string msg = string.Empty;
                ASCIIEncoding ascii = new ASCIIEncoding();
                clsEncr EncryptDecrypt = new clsEncr();
                // UserId is overwritten in place, so the returned object carries the decrypted id,
                // not the encrypted one.
                FundDisburs.UserId = EncryptDecrypt.DecryptStringAES(FundDisburs.UserId);

                cmdOrc = new OracleCommand();

                cmdOrc.Parameters.Add("v_SolId", OracleDbType.Int32).Value = FundDisburs.Id;
                cmdOrc.Parameters.Add("v_Amount", OracleDbType.Decimal).Value = FundDisburs.Amount;
                cmdOrc.Parameters.Add("v_RequestedDate", OracleDbType.Varchar2).Value = FundDisburs.RequestedDate;
                cmdOrc.Parameters.Add("v_RequestedTime", OracleDbType.Varchar2).Value = FundDisburs.RequestedTime;
                // The invoice text is stored as its ASCII bytes, and a null invoice becomes an
                // empty byte array. GetIndentDataById decodes it the same way.
                cmdOrc.Parameters.Add("v_Uploadedinvoice", OracleDbType.Blob).Value = ascii.GetBytes((FundDisburs.Uploadedinvoice == null ? "" : FundDisburs.Uploadedinvoice));
                cmdOrc.Parameters.Add("v_Status", OracleDbType.Int32).Value = FundDisburs.Status;
                cmdOrc.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(FundDisburs.UserId);
                cmdOrc.Parameters.Add("v_SchemeId", OracleDbType.Int32).Value = FundDisburs.SchemeId;
                cmdOrc.Parameters.Add("v_ToAccountType", OracleDbType.Varchar2).Value = FundDisburs.ToAccountType;
                cmdOrc.Parameters.Add("v_FromAccountType", OracleDbType.Varchar2).Value = FundDisburs.FromAccountType;
                cmdOrc.Parameters.Add("v_ToAccountId", OracleDbType.Int32).Value = FundDisburs.ToAccountId;
                cmdOrc.Parameters.Add("v_FromAccountId", OracleDbType.Int32).Value = FundDisburs.FromAccountId;
                cmdOrc.Parameters.Add("v_FundCustomerId", OracleDbType.Int32).Value = FundDisburs.CustomerId;
                cmdOrc.Parameters.Add("v_Comment1", OracleDbType.Varchar2).Value = FundDisburs.Comment1;
                cmdOrc.Parameters.Add("v_Comment2", OracleDbType.Varchar2).Value = FundDisburs.Comment2;
                cmdOrc.Parameters.Add("v_TransferType", OracleDbType.Int32).Value = FundDisburs.TransferType;
                cmdOrc.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                // The first cell of the first row is taken to be the saved indent id; it is used
                // for the status call and becomes the final Id.
                DataSet dt = ClsOracleDataBase.GetDataSet("InsertUpdateIndentMaster", cmdOrc);

                if (FundDisburs.Id > 0)
                {
                    FundDisburs.msg = "Record Updated Successfully";
                }
                else
                {
                    FundDisburs.msg = "Record Added Successfully";
                }

                // The status is recorded under the id that InsertUpdateIndentMaster returned, so a
                // newly inserted indent gets its status row even though FundDisburs.Id was still 0
                // when it was sent.
                OracleCommand cmdOrc2 = new OracleCommand();
                cmdOrc2.Parameters.Add("v_StatusId", OracleDbType.Int32).Value = FundDisburs.Status;
                cmdOrc2.Parameters.Add("v_StatusByUserId", OracleDbType.Int32).Value = FundDisburs.UserId;
                cmdOrc2.Parameters.Add("v_IndentId", OracleDbType.Int32).Value = Convert.ToInt32(dt.Tables[0].Rows[0][0]);
                cmdOrc2.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet dt1 = ClsOracleDataBase.GetDataSet("UDPAddIndentStatus", cmdOrc2);

                // The procedure's msg replaces the earlier added/updated text, so that text never
                // reaches the caller.
                FundDisburs.Statusmsg = Convert.ToString(dt1.Tables[0].Rows[0]["msg"]);
                FundDisburs.msg = FundDisburs.Statusmsg;
                // This test reads Id before it is overwritten on the next step, so Id == 0 still
                // means the call was an insert. Inserts and status 1 both get the checker message.
                if (FundDisburs.Id == 0 || FundDisburs.Status == 1)
                {
                    FundDisburs.msg = "Record has been sent to checker for Authorization.";
                }
                FundDisburs.Id = Convert.ToInt32(dt.Tables[0].Rows[0][0]);
                return FundDisburs;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Changes only the status of an existing indent through UpdateFundDisbursement, then
        /// records that status. The messages follow the same rules as AddEditFundDisbursement.
        /// </summary>
        public FundDisbursement UpdateFundDisbursement(FundDisbursement FundDisburs)
        {
            try
            {
                CommanCls.informationLog("AccountMasterApiController", "UpdateFundDisbursement", "Parameter Initialize", "Step 11");
                string msg = string.Empty;
                ASCIIEncoding ascii = new ASCIIEncoding();
                clsEncr EncryptDecrypt = new clsEncr();
                FundDisburs.UserId = EncryptDecrypt.DecryptStringAES(FundDisburs.UserId);

                cmdOrc = new OracleCommand();

                // Only the id, status and decrypted user id are sent; the other fields of the
                // object are ignored here.
                cmdOrc.Parameters.Add("v_SolId", OracleDbType.Int32).Value = FundDisburs.Id;
                cmdOrc.Parameters.Add("v_Status", OracleDbType.Int32).Value = FundDisburs.Status;
                cmdOrc.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(FundDisburs.UserId);

                cmdOrc.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AccountMasterApiController", "UpdateFundDisbursement", "SP UpdateFundDisbursement Exe ", "Step 12");
                DataSet dt = ClsOracleDataBase.GetDataSet("UpdateFundDisbursement", cmdOrc);

                if (FundDisburs.Id > 0)
                {
                    FundDisburs.msg = "Record Updated Successfully";
                }
                else
                {
                    FundDisburs.msg = "Record Added Successfully";
                }

                OracleCommand cmdOrc2 = new OracleCommand();
                cmdOrc2.Parameters.Add("v_StatusId", OracleDbType.Int32).Value = FundDisburs.Status;
                cmdOrc2.Parameters.Add("v_StatusByUserId", OracleDbType.Int32).Value = FundDisburs.UserId;
                // Unlike the add path, the status is recorded under the incoming Id, because this
                // path never creates a new indent.
                cmdOrc2.Parameters.Add("v_IndentId", OracleDbType.Int32).Value = FundDisburs.Id;
                cmdOrc2.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet dt1 = ClsOracleDataBase.GetDataSet("UDPAddIndentStatus", cmdOrc2);

                FundDisburs.Statusmsg = Convert.ToString(dt1.Tables[0].Rows[0]["msg"]);
                FundDisburs.msg = FundDisburs.Statusmsg;
                if (FundDisburs.Id == 0 || FundDisburs.Status == 1)
                {
                    FundDisburs.msg = "Record has been sent to checker for Authorization.";
                }
                // Id is replaced with the first cell that UpdateFundDisbursement returned, after
                // the status call has already used the incoming value.
                FundDisburs.Id = Convert.ToInt32(dt.Tables[0].Rows[0][0]);

                CommanCls.informationLog("AccountMasterApiController", "UpdateFundDisbursement", "Fetch FundDisburs details  ", "Step 13");
                return FundDisburs;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Saves a workflow stage name against the indent given by solId, not by Id, and returns
        /// the object with only UserId changed (now decrypted).
        /// </summary>
        public FundDisbursement UpdateFundDisbursementWorkflowName(FundDisbursement FundDisburs)
        {
            try
            {
                CommanCls.informationLog("AccountMasterApiController", "UpdateFundDisbursementWorkflowName", " Parameters Intialization", "Step 4 ");
                string msg = string.Empty;
                ASCIIEncoding ascii = new ASCIIEncoding();
                clsEncr EncryptDecrypt = new clsEncr();

                FundDisburs.UserId = EncryptDecrypt.DecryptStringAES(FundDisburs.UserId);

                cmdOrc = new OracleCommand();

                cmdOrc.Parameters.Add("v_SolId", OracleDbType.Int32).Value = FundDisburs.solId;
                cmdOrc.Parameters.Add("v_stageWorkFlowName", OracleDbType.Varchar2).Value = FundDisburs.stageWorkFlowName;
                cmdOrc.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(FundDisburs.UserId);

                cmdOrc.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AccountMasterApiController", "UpdateFundDisbursementWorkflowName", "SP UpdateFundDisbursementWorkflowName Exe", "Step 5 ");
                DataSet dt = ClsOracleDataBase.GetDataSet("UpdateFundDisbursementWorkflowName", cmdOrc);

                CommanCls.informationLog("AccountMasterApiController", "UpdateFundDisbursementWorkflowName", "Fetch FundDisburs Details", "Step 6 ");


                return FundDisburs;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //------ Delete Indent Master Data
        public string DeleteIndentById(string id, string UserId)
        {
            // The procedure's reply comes back through the v_Message cursor, and its first row's
            // msg column is returned as is; an empty result throws at the index.
            DataTable dt;
            string res = "";

            try
            {
                clsEncr EncryptDecrypt = new clsEncr();
                string decryptedId = EncryptDecrypt.DecryptStringAES(id);
                UserId = EncryptDecrypt.DecryptStringAES(UserId);

                cmdOrc = new OracleCommand();
                cmdOrc.Parameters.Add("v_IndentId", OracleDbType.Int32).Value = Convert.ToInt32(decryptedId);
                cmdOrc.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                cmdOrc.Parameters.Add("v_Message", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                dt = ClsOracleDataBase.GetDataTable("UDPDeleteIndentById", cmdOrc, "IndentMaster");

                res = dt.Rows[0]["msg"].ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return res;
        }


        /// <summary>
        /// Loads one indent for editing. If the procedure returns no row, a blank FundDisbursement
        /// is returned instead of null.
        /// </summary>
        public FundDisbursement GetIndentDataById(string editid)
        {
            DataTable dt;
            FundDisbursement FundDisburs = new FundDisbursement();

            try
            {
                clsEncr EncryptDecrypt = new clsEncr();
                string decryptedId = EncryptDecrypt.DecryptStringAES(editid);

                ASCIIEncoding ascii = new ASCIIEncoding();

                cmdOrc = new OracleCommand();
                cmdOrc.Parameters.Add("v_IndentId", OracleDbType.Int32).Value = Convert.ToInt32(decryptedId);
                cmdOrc.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                dt = ClsOracleDataBase.GetDataTable("GetIndentMasterById", cmdOrc, "IndentMaster");

                if (dt.Rows.Count > 0)
                {
                    FundDisburs.Id = Convert.ToInt32(dt.Rows[0]["SolId"]);
                    FundDisburs.CustomerName = dt.Rows[0]["CustomerName"].ToString();
                    FundDisburs.AccoutNumber = dt.Rows[0]["AccountNumber"].ToString();
                    FundDisburs.BranchName = dt.Rows[0]["BranchName"].ToString();
                    FundDisburs.IndentStatus = dt.Rows[0]["IndentStatus"].ToString();
                    FundDisburs.RequestedDate = Convert.ToDateTime(dt.Rows[0]["RequestedDate"]).ToString("yyyy-MM-dd");
                    FundDisburs.RequestedTime = dt.Rows[0]["RequestedTime"].ToString();
                    FundDisburs.CustomerId = Convert.ToInt32(dt.Rows[0]["CustPkId"]);
                    FundDisburs.Amount = dt.Rows[0]["Amount"].ToString();
                    FundDisburs.ToAccountType = dt.Rows[0]["ToAccountType"].ToString();
                    FundDisburs.FromAccountType = dt.Rows[0]["FromAccountType"].ToString();
                    FundDisburs.ToAccountId = Convert.ToInt32(dt.Rows[0]["ToAccountId"]);
                    FundDisburs.FromAccountId = Convert.ToInt32(dt.Rows[0]["FromAccountId"]);
                    FundDisburs.SchemeId = Convert.ToInt32(dt.Rows[0]["SchemeId"]);
                    FundDisburs.Status = Convert.ToInt32(dt.Rows[0]["Status"]);
                    FundDisburs.UserId = dt.Rows[0]["CreatedBy"].ToString();
                    FundDisburs.Comment1 = dt.Rows[0]["Comment1"].ToString();
                    FundDisburs.Comment2 = dt.Rows[0]["Comment2"].ToString();
                    // A DBNull blob turns into "" through ToString and is returned as an empty
                    // string; otherwise the bytes are decoded as ASCII, mirroring how the add path
                    // stores them.
                    FundDisburs.Uploadedinvoice = (dt.Rows[0]["Uploadedinvoice"].ToString() == "" ? "" : ascii.GetString(dt.Rows[0]["Uploadedinvoice"] as byte[]));
                    FundDisburs.FundDisbursementApproval = dt.Rows[0]["FUNDDISBURSEMENTAPPROVAL"].ToString();
                    // The numeric transfer type code is kept here. The list methods instead read
                    // the same column into TransferTypeDesc as text.
                    FundDisburs.TransferType = Convert.ToInt32(dt.Rows[0]["transfertype"].ToString());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return FundDisburs;
        }

        /// <summary>
        /// Removes the stored invoice for an indent. It returns the success text only when the
        /// first row's Msg is "1"; any other reply, or no rows, gives an empty string.
        /// </summary>
        public string fnDeleteInvoceCopy(string deleteID)
        {
            DataTable dt;
            string message = string.Empty;
            FundDisbursement FundDisburs = new FundDisbursement();

            try
            {
                clsEncr EncryptDecrypt = new clsEncr();
                string decryptedId = EncryptDecrypt.DecryptStringAES(deleteID);

                ASCIIEncoding ascii = new ASCIIEncoding();

                cmdOrc = new OracleCommand();
                cmdOrc.Parameters.Add("v_IndentId", OracleDbType.Int32).Value = Convert.ToInt32(decryptedId);
                cmdOrc.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                dt = ClsOracleDataBase.GetDataTable("UDPdeleteInvoceCopy", cmdOrc, "IndentMaster");
                if (dt.Rows.Count > 0 && dt.Rows[0]["Msg"].ToString() == "1")
                {
                    message = "File deleted successfully";
                }

                return message;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Returns up to two entries, the creator first and the last updater second. The list is
        /// built from whichever cursors have rows, so when there is no creator row the updater
        /// entry sits at index 0.
        /// </summary>
        public List<AccountCreatedUpdateDetail> GetCreatedNUpdatedDateOfFundDisbursemene(string FundId)
        {
            DataSet dt;
            List<AccountCreatedUpdateDetail> accountCreatedUpdateDetails = new List<AccountCreatedUpdateDetail>();

            try
            {
                clsEncr EncryptDecrypt = new clsEncr();
                string decryptedFundId = EncryptDecrypt.DecryptStringAES(FundId);

                cmdOrc = new OracleCommand();
                cmdOrc.Parameters.Add("v_FundId", OracleDbType.Int32).Value = Convert.ToInt32(decryptedFundId);
                cmdOrc.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                dt = ClsOracleDataBase.GetDataSet("GetCreatedNUpatedDateOfFundDisbusement", cmdOrc);

                // Only the first row of each table is read. Names are joined with a single space,
                // so a missing last name leaves a trailing space.
                if (dt.Tables[0].Rows.Count > 0)
                {
                    accountCreatedUpdateDetails.Add(new AccountCreatedUpdateDetail
                    {
                        UserName = dt.Tables[0].Rows[0]["FirstName"].ToString() + " " + dt.Tables[0].Rows[0]["LastName"].ToString(),
                        CreatedDate = dt.Tables[0].Rows[0]["CreatedDate"].ToString(),
                    });
                }

                if (dt.Tables[1].Rows.Count > 0)
                {
                    accountCreatedUpdateDetails.Add(new AccountCreatedUpdateDetail
                    {
                        UserName = dt.Tables[1].Rows[0]["FirstName"].ToString() + " " + dt.Tables[1].Rows[0]["LastName"].ToString(),
                        UpdatedDate = dt.Tables[1].Rows[0]["UpdatedDate"].ToString()
                    });

                }

                return accountCreatedUpdateDetails;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the number UDPISINDENTISEXIST reports for the given indent, customer and account
        /// pair. All four ids arrive encrypted and must decrypt to integers.
        /// </summary>
        public int fnDuplicateIndent(string IndentId, string CustId, string FromAccId, string ToAccId)
        {
            string msg = string.Empty;
            FundDisbursement FundDisburs = new FundDisbursement();

            try
            {
                clsEncr EncryptDecrypt = new clsEncr();
                IndentId = EncryptDecrypt.DecryptStringAES(IndentId);
                CustId = EncryptDecrypt.DecryptStringAES(CustId);
                FromAccId = EncryptDecrypt.DecryptStringAES(FromAccId);
                ToAccId = EncryptDecrypt.DecryptStringAES(ToAccId);

                ASCIIEncoding ascii = new ASCIIEncoding();

                cmdOrc = new OracleCommand();
                cmdOrc.Parameters.Add("v_IndentId", OracleDbType.Int32).Value = Convert.ToInt32(IndentId);
                cmdOrc.Parameters.Add("v_CustId", OracleDbType.Int32).Value = Convert.ToInt32(CustId);
                cmdOrc.Parameters.Add("v_FromAccountId", OracleDbType.Int32).Value = Convert.ToInt32(FromAccId);
                cmdOrc.Parameters.Add("v_ToAccountId", OracleDbType.Int32).Value = Convert.ToInt32(ToAccId);
                cmdOrc.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                var DupCount = ClsOracleDataBase.ExecuteScalar("UDPISINDENTISEXIST", cmdOrc);

                // The scalar is converted directly; a null scalar converts to 0.
                return Convert.ToInt32(DupCount);

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Lists the accounts the user may pick for a customer's fund request. Each account number
        /// is encrypted again before it is returned.
        /// </summary>
        public List<Account> GetAccountForFund(string UserId, string CustId)
        {
            try
            {
                clsEncr encryptDecrypt = new clsEncr();
                string DecUserId = encryptDecrypt.DecryptStringAES(UserId);
                string DecCustId = encryptDecrypt.DecryptStringAES(CustId);
                DataTable dataTable;

                List<Account> Accounts = new List<Account>();

                cmdOrc = new OracleCommand();
                cmdOrc.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(DecUserId);
                cmdOrc.Parameters.Add("v_CustId", OracleDbType.Int32).Value = Convert.ToInt32(DecCustId);

                dataTable = ClsOracleDataBase.GetDataTable("GetAccountForFund", cmdOrc, "");
                if (dataTable.Rows.Count > 0)
                {
                    // Every numeric column is parsed through its string form, so a DBNull value,
                    // which becomes "", would throw here.
                    Accounts = (from DataRow dr in dataTable.Rows
                                select new Account()
                                {
                                    AccountId = dr["AccountId"].ToString(),
                                    AccountType = dr["ACCOUNTTYPE"].ToString(),
                                    AccountNumber = encryptDecrypt.EncryptStringAES(dr["AccountNumber"].ToString()),
                                    IsCorrespondentBank = Convert.ToInt32(dr["IsCorrespondentBank"].ToString()),
                                    IsRTGSEnable = Convert.ToInt32(dr["isrtgsenable"].ToString()),
                                    MappedAccountId = Convert.ToInt32(dr["MappedAccountId"].ToString())
                                }).ToList();
                }

                return Accounts;
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// Queues one fund transfer for the indent and marks it as pushed. It returns an empty
        /// string on success or when the procedure finds no indent, and "Sweep Failed" when
        /// ISFAILED is set.
        /// </summary>
        public string fnFundTransfer(string FundId, string UserId)
        {
            CommanCls.informationLog("AccountMasterApiController", "fnFundTransfer", "Decrypt String", "Step 14");
            string message = "";
            try
            {
                List<AccountBalanceDetails> accountBeficiaryDetails = null;
                clsEncr encryptDecrypt = new clsEncr();
                string DecFundId = encryptDecrypt.DecryptStringAES(FundId);
                string DecUserId = encryptDecrypt.DecryptStringAES(UserId);

                List<string> accountnumbers = new List<string>();

                cmdOrc = new OracleCommand();
                cmdOrc.Parameters.Add("v_FundId", DecFundId);
                cmdOrc.Parameters.Add("v_Cur", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AccountMasterApiController", "fnFundTransfer", "SP UDPGetIndetMasterAccountNumberList", "Step 15");

                // The fund id is bound as the raw decrypted string here, while the later call
                // binds it as an Int32.
                DataTable dtAccountNumbers = ClsOracleDataBase.GetDataTable("UDPGetIndetMasterAccountNumberList", cmdOrc, "AccountNumbers");
                if (dtAccountNumbers.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtAccountNumbers.Rows)
                    {
                        // The column name is matched without regard to case by DataRow, so
                        // "AccountnUmber" reads the AccountNumber column.
                        accountnumbers.Add(dr["AccountnUmber"].ToString());
                    }

                    // Balances are fetched only when at least one account number came back;
                    // otherwise accountBeficiaryDetails stays null.
                    accountBeficiaryDetails = CommanCls.checkUpdateBalance(accountnumbers, true);
                }

                cmdOrc = new OracleCommand();
                cmdOrc.Parameters.Add("v_FundId", OracleDbType.Int32).Value = Convert.ToInt32(DecFundId);
                cmdOrc.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(DecUserId);
                cmdOrc.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AccountMasterApiController", "fnFundTransfer", "SP UDPGetIndentRequestInfo", "Step 16");
                // All transfer fields come from the first row of this result; any further rows are
                // ignored.
                DataTable dtIndentDetails = ClsOracleDataBase.GetDataTable("UDPGetIndentRequestInfo", cmdOrc, "IndentExecutionDetails");
                if (dtIndentDetails.Rows.Count > 0)
                {
                    // The flag is converted to an int and then to a bool, so 0 means the transfer
                    // is not failed and any other value means failed.
                    bool isFailed = Convert.ToBoolean(Convert.ToInt32(dtIndentDetails.Rows[0]["ISFAILED"]));
                    int transfertype = Convert.ToInt32(dtIndentDetails.Rows[0]["transfertype"]);
                    if (!isFailed)
                    {
                        List<dynamic> resList = new List<dynamic>();

                        // An ExpandoObject collects the row's values, and the TransactionQueue
                        // entry below is copied from a subset of them.
                        dynamic finacleSweepParams = new System.Dynamic.ExpandoObject();
                        finacleSweepParams.debitAcctNo = dtIndentDetails.Rows[0]["FromAccountNumber"].ToString();
                        finacleSweepParams.creditAcctNo = dtIndentDetails.Rows[0]["ToAccountNumber"].ToString();
                        finacleSweepParams.refNo = dtIndentDetails.Rows[0]["RefrenceNumber"].ToString();
                        finacleSweepParams.tranId = dtIndentDetails.Rows[0]["TRANID"].ToString();
                        finacleSweepParams.txnAmount = Convert.ToDouble(dtIndentDetails.Rows[0]["amount"]);
                        finacleSweepParams.transParticular = "CLMS" + dtIndentDetails.Rows[0]["TRANID"].ToString();
                        finacleSweepParams.tranRemarks = "From CLMS";
                        finacleSweepParams.debitIfsc = dtIndentDetails.Rows[0]["FromIFSCCode"].ToString();
                        finacleSweepParams.creditIfsc = dtIndentDetails.Rows[0]["ToIFSCCode"].ToString();
                        finacleSweepParams.debitAccName = dtIndentDetails.Rows[0]["FromAccountName"].ToString();
                        finacleSweepParams.creditAccName = dtIndentDetails.Rows[0]["ToAccountName"].ToString();
                        finacleSweepParams.remitterMobileNo = dtIndentDetails.Rows[0]["FromMobileNumber"].ToString();
                        finacleSweepParams.remitterAccNo = dtIndentDetails.Rows[0]["FromAccountNumber"].ToString();
                        finacleSweepParams.remitterCustomerName = dtIndentDetails.Rows[0]["FromAccountName"].ToString();
                        finacleSweepParams.tranRefNo = dtIndentDetails.Rows[0]["RefrenceNumber"].ToString();
                        finacleSweepParams.beneficiaryIFSC = dtIndentDetails.Rows[0]["ToIFSCCode"].ToString();
                        finacleSweepParams.beneficiaryAccNo = dtIndentDetails.Rows[0]["ToAccountNumber"].ToString();
                        finacleSweepParams.amount = Convert.ToDouble(dtIndentDetails.Rows[0]["amount"]);
                        finacleSweepParams.DebitSolId = dtIndentDetails.Rows[0]["DebitSolId"].ToString();
                        finacleSweepParams.CreditSolId = dtIndentDetails.Rows[0]["CreditSolId"].ToString();
                        finacleSweepParams.CreditACHCode = dtIndentDetails.Rows[0]["CreditACHCode"].ToString();
                        finacleSweepParams.CrdeitACHAddress = dtIndentDetails.Rows[0]["CrdeitACHAddress"].ToString();
                        finacleSweepParams.CreditACHEmailId = dtIndentDetails.Rows[0]["CreditACHEmailId"].ToString();
                        finacleSweepParams.DebitACHMobile = dtIndentDetails.Rows[0]["DebitACHMobile"].ToString();
                        finacleSweepParams.CreditACHMobile = dtIndentDetails.Rows[0]["CreditACHMobile"].ToString();
                        finacleSweepParams.DebitIsNotionalPoolAccount = dtIndentDetails.Rows[0]["DebitIsNotionalPoolAccount"].ToString();
                        finacleSweepParams.DebitMappedAccountId = dtIndentDetails.Rows[0]["DebitMappedAccountId"].ToString();
                        finacleSweepParams.CreditIsNotionalPoolAccount = dtIndentDetails.Rows[0]["CreditIsNotionalPoolAccount"].ToString();
                        finacleSweepParams.CreditMappedAccountId = dtIndentDetails.Rows[0]["CreditMappedAccountId"].ToString();
                        finacleSweepParams.DebitNotionalAccountNumber = dtIndentDetails.Rows[0]["DebitNotionalAccountNumber"].ToString();
                        finacleSweepParams.CreditNotionalAccountNumber = dtIndentDetails.Rows[0]["CreditNotionalAccountNumber"].ToString();
                        finacleSweepParams.remark = "IMPSP2A";
                        // The debit account's balance is matched by FORACID. SingleOrDefault gives
                        // the default value when nothing matches and throws if more than one entry
                        // matches.
                        finacleSweepParams.CurrentBalance = accountBeficiaryDetails.Where(x => x.FORACID == finacleSweepParams.debitAcctNo).Select(x => x.clrBalAmt).SingleOrDefault();
                        resList.Add(finacleSweepParams);

                        List<TransactionQueue> lsttransactionQueue = new List<TransactionQueue>();

                        JulianCalendar jc = new JulianCalendar();

                        // Day of year is computed with a JulianCalendar and padded to three
                        // digits, for example 5 becomes "005"; it is used only in type 4 reference
                        // numbers.
                        string DayOfYear = jc.GetDayOfYear(DateTime.Now).ToString().PadLeft(3, '0');

                        // The batch id is a timestamp down to milliseconds using a 12-hour clock,
                        // and it is sent both to the queue and to the execution-details update.
                        string Batchid = DateTime.Now.ToString("yyyyMMddhhmmssfff");

                        Random rnd = new Random();

                        TransactionQueue transactionQueue = new TransactionQueue();
                        transactionQueue.debitAcctNo = finacleSweepParams.debitAcctNo.ToString();
                        transactionQueue.creditAcctNo = finacleSweepParams.creditAcctNo.ToString();
                        // Type 4 uses the last digit of the year, the day of year, the 24-hour
                        // hour and a random number from 10000 to 99999 padded to six digits. Type
                        // 3 uses "CLMSH" with a date part. Any other type uses "CLMS" plus yyMMdd
                        // plus the fund id padded to six digits, so fund 42 ends in "000042".
                        transactionQueue.refNo = transfertype == 4 ? DateTime.Now.ToString("yyyy").Substring(3) + DayOfYear + DateTime.Now.ToString("HH")
                                                                                                        + rnd.Next(10000, 100000).ToString("D6")
                                                : transfertype == 3 ? "CLMSH" + DateTime.Now.ToString("yyddD") + Convert.ToInt32(DecFundId).ToString("D6") :
                                                "CLMS" + DateTime.Now.ToString("yyMMdd") + Convert.ToInt32(DecFundId).ToString("D6"); //Indent Number
                        // tranRefNo must be overwritten before transParticular is set two lines
                        // down, so the particular carries the generated reference, not the one
                        // from the database.
                        finacleSweepParams.tranRefNo = transactionQueue.refNo;
                        transactionQueue.txnAmount = finacleSweepParams.txnAmount.ToString();
                        transactionQueue.transParticular = finacleSweepParams.tranRefNo.ToString();
                        transactionQueue.tranRemarks = "Fund Disbursement";
                        // The transaction id is "SFD" plus the fund id padded to seven digits, so
                        // fund 42 gives "SFD0000042".
                        transactionQueue.tranId = "SFD" + Convert.ToInt32(DecFundId).ToString("D7");// Fund id;

                        transactionQueue.debitIfsc = finacleSweepParams.debitIfsc.ToString();

                        transactionQueue.creditIfsc = finacleSweepParams.creditIfsc.ToString();

                        transactionQueue.debitAccName = finacleSweepParams.debitAccName.ToString();
                        transactionQueue.creditAccName = finacleSweepParams.creditAccName.ToString();
                        // Types 3, 2 and 1 map to RTGS, NEFT and "Fund Trans"; every other type,
                        // including 4, is sent as IMPS.
                        transactionQueue.transactionMode = transfertype == 3 ? "RTGS" : (transfertype == 2 ? "NEFT" : (transfertype == 1 ? "Fund Trans" : "IMPS"));
                        transactionQueue.moduleName = "Fund Disbursement";
                        transactionQueue.solId = finacleSweepParams.DebitSolId.ToString();
                        transactionQueue.creditsolId = finacleSweepParams.CreditSolId.ToString();
                        transactionQueue.creditAccCode = finacleSweepParams.CreditACHCode.ToString();
                        transactionQueue.creditAccAddress = finacleSweepParams.CrdeitACHAddress.ToString();
                        transactionQueue.creditAccEmailId = finacleSweepParams.CreditACHEmailId.ToString();
                        transactionQueue.debitAccMobile = finacleSweepParams.DebitACHMobile.ToString();
                        transactionQueue.batchId = Batchid;
                        transactionQueue.creditAccMobile = finacleSweepParams.CreditACHMobile.ToString();
                        transactionQueue.DebitAccountCurrentBalance = finacleSweepParams.CurrentBalance;
                        transactionQueue.DebitIsNotionalPoolAccount = finacleSweepParams.DebitIsNotionalPoolAccount.ToString();
                        transactionQueue.CreditIsNotionalPoolAccount = finacleSweepParams.CreditIsNotionalPoolAccount.ToString();
                        transactionQueue.DebitNotionalAccountNumber = finacleSweepParams.DebitNotionalAccountNumber.ToString();
                        transactionQueue.CreditNotionalAccountNumber = finacleSweepParams.CreditNotionalAccountNumber.ToString();
                        lsttransactionQueue.Add(transactionQueue);

                        // The queue insert gets a connection from ClsOracleDataBase and null as
                        // its third argument, and it happens before the execution details are
                        // updated.
                        CommanCls.InsertIntoTransactionQueue(lsttransactionQueue, ClsOracleDataBase.getConnection(), null);

                        // The transaction-type letter follows the same mapping as transactionMode:
                        // 3 gives "r", 2 gives "n", 1 gives "Ft" and anything else "I". The
                        // reference and transaction id are read back from the queued entry.
                        UpdateIndentMasterExecutionDetails(DecFundId, "Pushed to queue", " ", "Pushed to queue", transfertype == 3 ? "r" : (transfertype == 2 ? "n" : (transfertype == 1 ? "Ft" : "I")), Convert.ToInt32(DecUserId), Batchid, lsttransactionQueue[0].refNo, lsttransactionQueue[0].tranId);
                    }
                    else
                    {
                        // A failed indent is neither queued nor updated.
                        message = "Sweep Failed";
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            CommanCls.informationLog("AccountMasterApiController", "fnFundTransfer", "Funtion End", "Step 17");
            return message;
        }

        /// <summary>
        /// Records how an indent was executed through UDPFundTranfer and returns the procedure's
        /// msg. It has no try/catch of its own, so database errors go straight to the caller.
        /// </summary>
        public string UpdateIndentMasterExecutionDetails(string FundId, string creditstatus, string standId, string postingStatus,
            string transactionType, int loginUserId, string batchId, string refno, string tranid)
        {
            DataTable dt;
            string msg = "";
            // Read from app settings on every call; a missing IntrestOnSweep key converts to 0.
            double IntrestRate = Convert.ToDouble(ConfigurationManager.AppSettings["IntrestOnSweep"]);
            cmdOrc = new OracleCommand();
            cmdOrc.Parameters.Add("v_FundId", OracleDbType.Int32).Value = Convert.ToInt32(FundId);
            cmdOrc.Parameters.Add("v_creditStatus", OracleDbType.Varchar2).Value = creditstatus;
            cmdOrc.Parameters.Add("v_stanId", OracleDbType.Varchar2).Value = standId;
            cmdOrc.Parameters.Add("v_postingStatus", OracleDbType.Varchar2).Value = postingStatus;
            cmdOrc.Parameters.Add("v_TransactionType", OracleDbType.Varchar2).Value = transactionType;
            cmdOrc.Parameters.Add("p_IntrestRate", OracleDbType.Decimal).Value = IntrestRate;
            cmdOrc.Parameters.Add("v_UserId", OracleDbType.Int32).Value = loginUserId;
            cmdOrc.Parameters.Add("v_batchId", OracleDbType.Varchar2).Value = batchId;
            cmdOrc.Parameters.Add("v_refno", OracleDbType.Varchar2).Value = refno;
            cmdOrc.Parameters.Add("v_tranid", OracleDbType.Varchar2).Value = tranid;
            cmdOrc.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            dt = ClsOracleDataBase.GetDataTable("UDPFundTranfer", cmdOrc, "IndentMaster");

            // The first row's msg is returned as is; an empty result throws at the index.
            msg = dt.Rows[0]["msg"].ToString();
            return msg;
        }

        /// <summary>
        /// Returns every indent for the user for export, with no paging, filters or workflow
        /// parsing.
        /// </summary>
        public List<FundDisbursement> GetExportIndentData(string id)
        {
            DataTable dt;
            List<FundDisbursement> lstFundDisbursements = new List<FundDisbursement>();

            try
            {


                ASCIIEncoding ascii = new ASCIIEncoding();
                clsEncr EncryptDecrypt = new clsEncr();
                string decryptedId = EncryptDecrypt.DecryptStringAES(id);

                cmdOrc = new OracleCommand();
                cmdOrc.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(decryptedId);
                cmdOrc.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("getindentmasterexport", cmdOrc, "");
                if (dt.Rows.Count > 0)
                {
                    // Rows are mapped the same way as in GetIndentData, except that the stage name
                    // is read straight from the WORKFLOWSTAGENAME column and no count or approval
                    // flag is set.
                    lstFundDisbursements = (from DataRow dr in dt.Rows
                                            select new FundDisbursement()
                                            {
                                                Id = Convert.ToInt32(dr["SolId"]),
                                                CustomerName = dr["CustomerName"].ToString(),
                                                AccoutNumber = dr["AccountNumber"].ToString(),
                                                BranchName = dr["BranchName"].ToString(),
                                                IndentStatus = dr["IndentStatus"].ToString(),
                                                RequestedDate = Convert.ToDateTime(dr["RequestedDate"]).ToString("yyyy-MM-dd"),
                                                RequestedTime = dr["RequestedTime"].ToString(),
                                                RequestedDateAndTime = dr["datefilter"].ToString(),
                                                AmountList = dr["Amount"].ToString(),
                                                CustomerId = Convert.ToInt32(dr["CustPkId"]),
                                                Amount = dr["Amount"].ToString(),
                                                ToAccountType = dr["ToAccountType"].ToString(),
                                                FromAccountType = dr["FromAccountType"].ToString(),
                                                ToAccountId = Convert.ToInt32(dr["ToAccountId"]),
                                                FromAccountId = Convert.ToInt32(dr["FromAccountId"]),
                                                SchemeId = Convert.ToInt32(dr["SchemeId"]),
                                                Status = Convert.ToInt32(dr["Status"]),
                                                UserId = dr["CreatedBy"].ToString(),
                                                StatusByUserId = Convert.ToInt32((dr["StatusByUserId"].ToString() == "" ? "0" : dr["StatusByUserId"])),
                                                Comment1 = dr["Comment1"].ToString(),
                                                Comment2 = dr["Comment2"].ToString(),
                                                CreatedBy = dr["FirstName"].ToString(),
                                                DateCreated = Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd"),
                                                CreatedDate = Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt"),
                                                role = dr["role"].ToString(),
                                                TransferTypeDesc = dr["transfertype"].ToString(),
                                                stageWorkFlowName = dr["WORKFLOWSTAGENAME"].ToString(),

                                            }).ToList();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return lstFundDisbursements;

        }
    }
}
