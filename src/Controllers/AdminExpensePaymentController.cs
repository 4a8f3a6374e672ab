/*
 * Serves Web API endpoints for admin-expense payments: reading SNA accounts and payees, adding and
 * paging payments, moving them through an approval workflow, queuing approved payments as bank
 * transfer legs with a separate TDS leg, issuing and checking approval OTPs, and importing
 * payments in bulk from Excel files. ApproveReject, Execute, GetAdminExpensePayments,
 * GetAndInsertImportFileData and ApproveRejectFile each open one Oracle connection and transaction
 * and pass them to helpers such as getPayments, updatePayments, adjustPaymentLimit,
 * ExecutionMethod and InsertIntoTransactionQueue. They commit at the end and roll back when an
 * exception escapes. getPayments drives ADDADMINEXPENSEPAYMENTSTRACKING through the request's
 * Action value ("add", "ApproveReject", "Execute" and others). The list helpers send their data as
 * <rows><xmldata> XML in batches of 1000.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web;
using System.Web.Http;
using System.Web.UI;
using ExcelDataReader;
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// Every route sits under api/AdminExpensePaymentApi, and [Authorize] requires an authenticated
    /// caller for each action.
    /// </summary>
    [RoutePrefix("api/AdminExpensePaymentApi")]
    [Authorize]
    public class AdminExpensePaymentController : ApiController
    {
        string p_Errormsg;

        /// <summary>
        /// Returns one entry per row of GetSNAUser's first cursor. The second cursor supplies a
        /// single BalanceLimit that is shared by every entry, or "0" when that cursor is empty.
        /// </summary>
        [HttpGet]
        [Route("GetSNAAccount")]
        public IHttpActionResult getSNAAccount(string userId)
        {
            clsEncr clsEncr = new clsEncr();
            // userId arrives in the form that clsEncr.DecryptStringAES reads and is decoded before
            // binding. A value that fails to decode throws before the try block, so this method
            // does not log it.
            userId = clsEncr.DecryptStringAES(userId);
            try
            {
                CommanCls.informationLog("AdminExpensePaymentController", "getSNAAccount", "Fetch SNA account details ", "Step 1");
               
                OracleCommand cmd = new OracleCommand();
               
                cmd.Parameters.Add("p_userid", OracleDbType.Varchar2).Value = userId;
                // The two output cursors become ds.Tables[0] (accounts) and ds.Tables[1] (limit).
                // Their order here must match the order in which the procedure opens them.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("AdminExpensePaymentController", "getSNAAccount", "SP GetSNAUser Exec ", "Step 2");
                DataSet ds = ClsOracleDataBase.GetDataSet("GetSNAUser", cmd);
                DataTable dt = ds.Tables[0];
                DataTable dt1 = ds.Tables[1];

                var data = new List<dynamic>();
                foreach (DataRow dr in dt.Rows)
                {
                    dynamic listData = new ExpandoObject();

                    // The account id is encoded with EncryptStringAES on the way out, while the
                    // stored name and number columns are decoded with clsEncr.Decrypt.
                    listData.AccountId = clsEncr.EncryptStringAES(dr["AccountId"].ToString());
                    listData.AccountName = clsEncr.Decrypt(dr["AccountName"].ToString());
                    // Only the first row of the limit table is read. If that row holds
                    // BalanceLimit 5000, every account entry carries "5000".
                    listData.AdminAmountLimit = dt1.Rows.Count == 0 ? "0" : dt1.Rows[0]["BalanceLimit"].ToString();
                    listData.Accountnumber = clsEncr.Decrypt(dr["Accountnumber"].ToString());
                    // ACCOUNTSTATUS 1 maps to "y" and any other integer maps to "n". An empty or
                    // non-numeric status makes Convert.ToInt32 throw, and the whole request fails.
                    listData.CanAccountBeUsedForPayment = Convert.ToInt32(dr["ACCOUNTSTATUS"].ToString()) == 1 ? "y" : "n";
                    data.Add(listData);
                }

                CommanCls.informationLog("AdminExpensePaymentController", "getSNAAccount", "Function End ", "Step 3 End");

                return Ok(data);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("Payments", "GetValidateEmailAndMobileNumber", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Lists payees from GETADMINEXPENSEPAYEE, which takes no input and returns one output
        /// cursor. PayeeName is decoded with clsEncr.Decrypt, and the other columns pass through as
        /// text.
        /// </summary>
        [HttpPost]
        [Route("GetPayeeList")]
        public IHttpActionResult GettPayeeList()
        {
            try
            {
                CommanCls.informationLog("AdminConfigMasterController", "GettPayeeList", "Get Details List of Payee List", "Step 1");
                DataTable dt;
                clsEncr clsEncr = new clsEncr();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("AdminConfigMasterController", "GettPayeeList", "SP GETADMINEXPENSEPAYEE Exe ", "Step 2");
                dt = ClsOracleDataBase.GetDataTable("GETADMINEXPENSEPAYEE", cmd, "");

                var data = new List<dynamic>();

                foreach (DataRow dr in dt.Rows)
                {
                    dynamic listData = new ExpandoObject();
                    // PayeeId is copied as the raw column object, so a DBNull stays DBNull in the
                    // response instead of becoming an empty string.
                    listData.Id = dr["PayeeId"];
                    listData.Name = clsEncr.Decrypt(dr["PayeeName"].ToString());
                    listData.PayeeType = dr["PayeeType"].ToString();
                    listData.JobCardNumber = dr["JobCardNumber"].ToString();
                    data.Add(listData);
                }

                CommanCls.informationLog("AdminConfigMasterController", "GettPayeeList", "Fetch Details of Payee List", "Step 3 End");

                return Ok(data);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AdminExpensePaymentApiController", "GetAcccountList", ex);
                throw;
            }
        }

        /// <summary>
        /// Lists or adds payments through getPayments inside one transaction. For an "add" request
        /// the insert, the workflow registration, the status write and the limit debit are
        /// committed together. Any exception rolls all of them back and is rethrown.
        /// </summary>
        [HttpPost]
        [Route("GetAdminExpensePayments")]
        public IHttpActionResult GetPayments(AdminExpensePayment payment)
        {

            using (OracleConnection conn = new OracleConnection(ClsOracleDataBase.getConnectionString()))
            {
                conn.Open();
                // The transaction is passed to each database helper that getPayments calls, so
                // they all run on this one connection.
                OracleTransaction tran = conn.BeginTransaction();
                try
                {
                    AdminExpensePaymentsOpt paymentsOpt = getPayments(payment, conn, tran);

                    tran.Commit();

                    return Ok(paymentsOpt);

                }
                catch (Exception)
                {
                    tran.Rollback();
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }

        }

        /// <summary>
        /// Approves ("A") or rejects ("R") the selected payments in one transaction. getPayments
        /// returns only the payments the caller may act on. Each one is moved one workflow step,
        /// the rows are updated in one bulk call, and on approval ExecutionMethod queues the
        /// transfers.
        /// </summary>
        [HttpPost]
        [Route("ApproveReject")]
        public IHttpActionResult ApproveReject(string userId, string selectedIds, string approveReject, AdminExpensePayment payment)
        {

            using (OracleConnection conn = new OracleConnection(ClsOracleDataBase.getConnectionString()))
            {
                conn.Open();
                OracleTransaction tran = conn.BeginTransaction();
                try
                {
                    CommanCls.informationLog("AdminExpensePaymentApiController", "ApproveReject", "Approve Reject Flow", "Step 1");
                    clsEncr clsEncr = new clsEncr();

                    int lastStage = 0;
                    // UserId stays in its encoded form because getPayments and updatePayments
                    // decode it themselves. An empty selectedIds becomes "-1", so the procedure
                    // always receives a non-empty id list.
                    payment.UserId = userId;
                    payment.Action = "ApproveReject";
                    payment.FilterIds = (selectedIds == "") ? "-1" : selectedIds;
                    string rejectReamrk = payment.RejectionRemarks;
                    string module = "Monitoring and Supervision Payments";

                    // With Action "ApproveReject", getPayments keeps only rows whose
                    // CanApproveRecord is 1. Selected ids the caller may not act on are therefore
                    // dropped without an error.
                    List<AdminExpensePayment> paymentss = getPayments(payment, conn, tran).payments;
                    if (paymentss.Count() != 0)
                    {
                        foreach (var pay in paymentss)
                        {
                            // GetNextWorkflowDetailsForPaymentApproval must return at least one
                            // row for each payment. An empty table makes Rows[0] throw, and the
                            // whole batch rolls back.
                            DataTable dt = CommanCls.GetNextWorkflowDetailsForPaymentApproval(pay.AdminExpensePaymentId, module, approveReject);
                            lastStage = Convert.ToInt32(dt.Rows[0]["LastWorkflowStageNumber"].ToString());
                            int wstagenumber = Convert.ToInt32(dt.Rows[0]["workFlowStageNumber"].ToString());
                            int workflowConfigId = Convert.ToInt32(dt.Rows[0]["workflowConfigId"].ToString());
                            pay.Status = dt.Rows[0]["workFlowStageName"].ToString();
                            // A record counts as finished when the next stage is 0 or equals the
                            // last stage. With LastWorkflowStageNumber 3, next stage 3 gives
                            // ApprovedRejected 1 and next stage 2 gives 0.
                            pay.ApprovedRejected = ((wstagenumber == 0 || wstagenumber == lastStage) ? 1 : 0);
                            payment.LastActionBy = userId;
                            // Rejection is matched without regard to case, while the execution
                            // step below matches "A" exactly.
                            if (approveReject.Equals("R", StringComparison.OrdinalIgnoreCase))
                            {

                                pay.RejectionRemarks = rejectReamrk;
                                // Rejection returns Amount plus TDS to the SNA account limit, the
                                // same total that getPayments debited when the payment was added.
                                // For example, Amount 10000 with TDS 200 gives a credit of 10200.
                                adjustPaymentLimit(Convert.ToInt32(clsEncr.DecryptStringAES(payment.UserId)), pay.AdminExpensePaymentId, "Credit", pay.Amount + pay.TDS, pay.SNAAccountId, conn, tran);
                            }
                            // The workflow row is advanced here, before updatePayments writes the
                            // new status. Both steps use the same transaction.
                            CommanCls.UpdateWorkflowAfterPaymentStatusChange(pay.AdminExpensePaymentId, module, approveReject, workflowConfigId, Convert.ToInt32(clsEncr.DecryptStringAES(userId)), conn, tran);

                        }

                        // One bulk call writes Status, ApprovedRejected and RejectionRemarks for
                        // every payment in the list.
                        updatePayments(paymentss, userId, conn, tran);

                        if (approveReject == "A")
                        {
                            // ExecutionMethod reuses the same payment object, sets its Action to
                            // "Execute" and reloads the selected ids. Because it runs in this
                            // transaction, it sees the statuses just written.
                            ExecutionMethod(userId, selectedIds, payment, conn, tran);
                        }
                        CommanCls.informationLog("AdminExpensePaymentApiController", "ApproveReject", "Function end", "Step 7 End");
                        tran.Commit();
                        return Ok(paymentss);
                    }
                    // No payment was actionable for this caller: the transaction, which holds no
                    // changes, is committed and an empty list is returned.
                    tran.Commit();
                    return Ok(new List<Payment>());

                }
                catch (Exception ex)
                {
                    CommanCls.logerrors("PaymentsApiController", "FT", ex);
                    tran.Rollback();
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }

        }

        /// <summary>
        /// Runs ADDADMINEXPENSEPAYMENTSTRACKING with the request's Action and maps each returned
        /// row to an AdminExpensePayment, deriving WorkflowStageNumber and CanApproveRecord from
        /// the row's actionuserids text. For "add" it first checks creation rights. After a
        /// successful insert it registers the new record in the workflow, writes its status and
        /// debits the SNA limit. It returns the list, the total count, the creation flag and the
        /// procedure's error message.
        /// </summary>
        public AdminExpensePaymentsOpt getPayments(AdminExpensePayment payment, OracleConnection conn, OracleTransaction tran)
        {
            try
            {
                CommanCls.informationLog("AdminExpensePaymentApiController", "getPayments", "Get Details of Payment List", "Step 2");
                clsEncr clsEncr = new clsEncr();
                // payment.UserId must decode to integer text; Int32.Parse and Convert.ToInt32
                // further down throw otherwise.
                string userid = clsEncr.DecryptStringAES(payment.UserId);
                string p_Errormsg = "";
                DataTable dt;
                // For "add", the caller may create only if GetWorkFlowStatus returns a row for
                // this module and user. CanUserCreate becomes "1" or "0" accordingly.
                if (payment.Action == "add")
                {
                    List<approveRejectWorkflow> appRejWorkflow = new List<approveRejectWorkflow>
                   {
                       new approveRejectWorkflow
                       {
                           moduleName = "Monitoring and Supervision Payments",
                           userId = Convert.ToInt32(userid)
                       }
                   };
                    DataTable dts = getApproveRejectWorkflow(appRejWorkflow, "get", conn, tran);
                    payment.CanUserCreate = (dts.Rows.Count == 0) ? "0" : "1";
                }

                OracleCommand cmd = new OracleCommand();

                cmd.Parameters.Add("p_SNAAccountId", OracleDbType.Int32).Value = (payment.SNAAccountId);
                cmd.Parameters.Add("P_PayeeId", OracleDbType.Int32).Value = (payment.PayeeId);
                cmd.Parameters.Add("P_Amount", OracleDbType.Double).Value = (payment.Amount);
                cmd.Parameters.Add("P_UserId", OracleDbType.Int32).Value = (Int32.Parse(userid));
                cmd.Parameters.Add("P_Remark", OracleDbType.Varchar2).Value = (payment.Remark);
                cmd.Parameters.Add("P_Action", OracleDbType.Varchar2).Value = (payment.Action);
                cmd.Parameters.Add("P_Ids", OracleDbType.Clob).Value = (payment.FilterIds);
                cmd.Parameters.Add("P_AdminExpensePaymentId", OracleDbType.Int32).Value = payment.AdminExpensePaymentId;
                // For actions other than "add", CanUserCreate comes from the request and must
                // parse as an integer.
                cmd.Parameters.Add("P_CanUserCreate", OracleDbType.Int32).Value = Int32.Parse(payment.CanUserCreate);
                // This output parameter receives the new record's id after an insert.
                // P_TotalNoOfRecords below returns the row count used for paging.
                cmd.Parameters.Add("P_LastInsertedIdentity", OracleDbType.Int32).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("P_SortValue", OracleDbType.Varchar2).Value = (payment.SortValue);
                cmd.Parameters.Add("P_filterAmount", OracleDbType.Varchar2).Value = (payment.FilterAmount);
                cmd.Parameters.Add("P_filterPayee", OracleDbType.Varchar2).Value = (payment.FilterPayee);
                cmd.Parameters.Add("P_filterRemark", OracleDbType.Varchar2).Value = (payment.FilterRemark);
                cmd.Parameters.Add("P_filterStatus", OracleDbType.Varchar2).Value = (payment.FilterStatus);
                cmd.Parameters.Add("P_PageNo", OracleDbType.Int32).Value = (payment.PageNo);
                cmd.Parameters.Add("P_PageSize", OracleDbType.Int32).Value = (payment.PageSize);
                cmd.Parameters.Add("p_TDS", OracleDbType.Double).Value = (payment.TDS);
                cmd.Parameters.Add("p_IT", OracleDbType.Double).Value = (payment.IT);
                cmd.Parameters.Add("p_IGST", OracleDbType.Double).Value = (payment.IGST);
                cmd.Parameters.Add("p_CGST", OracleDbType.Double).Value = (payment.CGST);
                cmd.Parameters.Add("p_SGST", OracleDbType.Double).Value = (payment.SGST);
                cmd.Parameters.Add("p_SECDEP", OracleDbType.Double).Value = (payment.SECDEP);
                // MobileAuthentication true is sent as 1 and false as 0.
                cmd.Parameters.Add("p_MobileAuthentication", OracleDbType.Int32).Value = (payment.MobileAuthentication == true ? 1 : 0);
                cmd.Parameters.Add("P_TotalNoOfRecords", OracleDbType.Int32).Direction = ParameterDirection.Output;

                CommanCls.informationLog("AdminExpensePaymentApiController", "getPayments", "SP ADDADMINEXPENSEPAYMENTSTRACKING Exe", "Step 3");
                dt = ClsOracleDataBase.GetTransactionDataTable("ADDADMINEXPENSEPAYMENTSTRACKING", cmd, conn, tran, "");

                List<AdminExpensePayment> paymentList = new List<AdminExpensePayment>();

                int rownum = 0;
                foreach (DataRow row in dt.Rows)
                {
                    rownum = rownum + 1;
                    AdminExpensePayment load = new AdminExpensePayment();
                    load.AdminExpensePaymentId = Convert.ToInt32(row["AdminExpensePaymentId"]);
                    load.SNAAccountId = row["SNAAccount"].ToString();
                    load.Remark = row["Remark"].ToString();
                    load.PayeeId = Convert.ToInt32(row["PayeeId"]);
                    load.Amount = Convert.ToDouble(row["Amount"]);
                    // A NULL isExecuted becomes 0.
                    load.isExecuted = row["isExecuted"] != DBNull.Value ? Convert.ToInt32(row["isExecuted"]) : 0;
                    load.UserId = clsEncr.EncryptStringAES(row["userId"].ToString());
                    load.PayeeName = row["PayeeName"] != DBNull.Value ? clsEncr.Decrypt(row["PayeeName"].ToString()) : "";
                    // Account numbers and holder names arrive encoded and are decoded here.
                    // ExecutionMethod encodes the debit fields again before queueing them.
                    load.DebitAccountNumber = clsEncr.Decrypt(row["DEBITACCOUNTNUMBER"].ToString());
                    load.DebitACHName = clsEncr.Decrypt(row["DEBITACHNAME"].ToString());
                    load.DebitIFSC = row["DEBITIFSC"].ToString();
                    load.CreditAccountNumber = clsEncr.Decrypt(row["CREDITACCOUNTNUMBER"].ToString());
                    load.CreditIFSC = row["CREDITIFSC"].ToString();
                    load.CreditACHName = clsEncr.Decrypt(row["CREDITACHNAME"].ToString());
                    load.CreditACHMobile = row["CREDITACHMOBILE"].ToString();
                    load.StructureTypeName = row["STRUCTURETYPENAME"].ToString();
                    load.ExcutionDate = row["CREATEDDATE"].ToString();
                    load.MobileAuthentication = row["MobileAuthentication"] != DBNull.Value ? Convert.ToBoolean(row["MobileAuthentication"]) : false;

                    // Every occurrence of the text "-1" in actionuserids is replaced by the row's
                    // userId. A NULL value yields "", which leads to the no-workflow branch below.
                    string workflowDetails = (row["actionuserids"] != DBNull.Value) ? row["actionuserids"].ToString().Replace("-1", row["userId"].ToString()) : "";
                    load.Status = (row["status"] != DBNull.Value) ? row["status"].ToString() : "";
                    if (workflowDetails != "")
                    {
                        // actionuserids is read as pipe-separated parts: part 0 is a comma list of
                        // "action:userId:stage" entries, part 2 is the current stage, and part 3
                        // is the first-approval flag. For example, "A:12:1,A:15:2|x|2|1" gives
                        // entries A:12:1 and A:15:2, stage 2 and flag 1. Empty entries are
                        // dropped.
                        List<string> userListWithApproveReject = workflowDetails.Split('|')[0].Split(',').ToList().Where(o => o != "").ToList();

                        load.WorkflowStageNumber = Convert.ToInt32(workflowDetails.Split('|')[2]);
                        int firstUserApproved = Convert.ToInt32(workflowDetails.Split('|')[3]);
                        // Collects the users who approved ("A") at a stage below the current one.
                        // In the example this is [12], because stage 1 < 2 while A:15:2 is at the
                        // current stage.
                        List<int> beforeStageUserIds = userListWithApproveReject.Where(o => Convert.ToInt32(o.Split(':')[2]) < load.WorkflowStageNumber && o.Split(':')[0] == "A").Select(o => Convert.ToInt32(o.Split(':')[1])).ToList();
                        // The stage field of the first entry is checked. When it is "0",
                        // CanApproveRecord is 0 for every user.
                        string ifApproval = userListWithApproveReject[0].Split(':')[2];
                        if (ifApproval == "0")
                        {
                            load.CanApproveRecord = 0;
                        }
                        else
                        {
                            // Otherwise the user is blocked if they approved at an earlier stage,
                            // if the first entry is a rejection containing ":userid:", or if the
                            // flag is not 1. In the example, userid 15 gets 1 and userid 12 gets
                            // 0.
                            load.CanApproveRecord = (beforeStageUserIds.Contains(Convert.ToInt32(userid)) || (userListWithApproveReject[0].Contains("R:") && userListWithApproveReject[0].Contains(":" + userid + ":") || (firstUserApproved != 1)) ? 0 : 1);
                        }

                    }
                    else
                    {
                        // Without workflow text the record is at stage 0 and cannot be approved.
                        // LastActionBy is given a fixed prefix.
                        load.WorkflowStageNumber = 0;
                        load.CanApproveRecord = 0;
                        load.LastActionBy = "Inserted by ";
                    }

                    load.TDS = Convert.ToDouble(row["TDS"]);
                    load.IT = Convert.ToDouble(row["IT"]);
                    load.CGST = Convert.ToDouble(row["CGST"]);
                    load.SGST = Convert.ToDouble(row["SGST"]);
                    load.IGST = Convert.ToDouble(row["IGST"]);
                    load.SECDEP = Convert.ToDouble(row["SECDEP"]);
                    load.JobCardNumber = row["JobCardNumber"].ToString();
                    // With Action "ApproveReject", only approvable rows are kept. Every other
                    // action keeps all returned rows.
                    if (payment.Action != "ApproveReject" || (payment.Action == "ApproveReject" && load.CanApproveRecord == 1))
                    {
                        paymentList.Add(load);
                    }

                }
                // ErrorMsg is read from the first row only. With no rows it stays "", so an insert
                // with an empty result set is treated as successful.
                if (dt.Rows.Count != 0)
                {
                    p_Errormsg = dt.Rows[0]["ErrorMsg"].ToString();
                }

                // The post-insert steps need all three conditions. An add that lacks rights or
                // reports an error leaves the workflow and the limit untouched.
                if (payment.Action == "add" && payment.CanUserCreate == "1" && string.IsNullOrWhiteSpace(p_Errormsg))
                {
                    // The new id is read from the output parameter that the insert sets.
                    long recordId = Convert.ToInt64(cmd.Parameters["p_LastInsertedIdentity"].Value.ToString());
                    List<approveRejectWorkflow> appRejWorkflow = new List<approveRejectWorkflow>
                   {
                       new approveRejectWorkflow
                       {
                           // "I" registers the new record with the workflow under its primary key,
                           // for this module and user.
                           aproveReject = "I",
                           moduleName = "Monitoring and Supervision Payments",
                           modulePrimaryKey =recordId,
                           userId=Convert.ToInt32(userid)
                       }
                   };
                    DataTable dtl = getApproveRejectWorkflow(appRejWorkflow, "appRej", conn, tran);
                    // LastgetPayments reloads page 1 of five rows with Action "get". The new id
                    // must be among those rows; otherwise paymenttem[0] throws and the caller
                    // rolls back.
                    List<AdminExpensePayment> paymentLists = LastgetPayments(payment, conn, tran);
                    // Find the AdminExpensePayment object based on the workflow ID
                    string lstAppId = (Convert.ToString(dtl.Rows[0]["modulePrimaryKey"]));
                    List<AdminExpensePayment> paymenttem = paymentLists.Where(pay => pay.AdminExpensePaymentId.ToString() == lstAppId).ToList();
                    // The stage name returned by approveRejectWorkflow becomes the record's
                    // status. updatePayments then writes it to the table.
                    paymenttem[0].Status = (Convert.ToString(dtl.Rows[0]["workFlowStageName"]));

                    updatePayments(paymenttem, payment.UserId, conn, tran);

                    // The same status is copied into both in-memory lists so the response shows
                    // it. The First() call on paymentList throws if the insert's result rows did
                    // not include the new id.
                    paymentLists.Where(pay => pay.AdminExpensePaymentId.ToString() == lstAppId).First().Status = (Convert.ToString(dtl.Rows[0]["workFlowStageName"]));
                    paymentList.Where(pay => pay.AdminExpensePaymentId.ToString() == lstAppId).First().Status = (Convert.ToString(dtl.Rows[0]["workFlowStageName"]));

                    // Debits Amount plus TDS from the SNA account limit for the creating user.
                    // Amount 10000 with TDS 200 debits 10200, and a later rejection credits the
                    // same sum back.
                    adjustPaymentLimit(Convert.ToInt32(userid), recordId, "Debit", (payment.Amount + payment.TDS), payment.SNAAccountId, conn, tran);

                }
                CommanCls.informationLog("AdminExpensePaymentApiController", "getPayments", "Function End", "Step 4");

                int totalcnt = 0;
                // TryParse leaves totalcnt at 0 when the output is null or not numeric.
                int.TryParse(cmd.Parameters["p_TotalNoOfRecords"].Value.ToString(), out totalcnt);
                return new AdminExpensePaymentsOpt { payments = paymentList, TotalNoOfRecords = totalcnt, canUserCreate = payment.CanUserCreate, ErrorMsg = p_Errormsg };

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AdminExpensePaymentApiController", "GetAcccountList", ex);
                throw;
            }
        }
        /// <summary>
        /// Serializes workflow requests as XML and runs approveRejectWorkflow for Action "appRej"
        /// or GetWorkFlowStatus for "get". The result of every batch is merged into one table. An
        /// empty input list makes no call and returns an empty table.
        /// </summary>
        public DataTable getApproveRejectWorkflow(List<approveRejectWorkflow> appRejWorkflow, string Action, OracleConnection connection, OracleTransaction transaction = null)
        {

            try
            {
                CommanCls.informationLog("AdminExpensePaymentApiController", "getApproveRejectWorkflow", "Approve Reject Flow", "Step 5");
                DataTable dt = new DataTable();
                StringBuilder sb = new StringBuilder();
                sb.Append("<rows>");
                OracleCommand cmd = new OracleCommand();
                var n = 0;
                foreach (var mod in appRejWorkflow)
                {
                    n++;
                    // modulePrimaryKey is left out when it is 0, as in the "get" checks that only
                    // set the module and user. A null aproveReject produces an empty element.
                    sb.Append("<xmldata>" +
                      " <moduleName>" + mod.moduleName + "</moduleName>" +
                      (mod.modulePrimaryKey == 0 ? "" : "<modulePrimaryKey>" + mod.modulePrimaryKey.ToString() + "</modulePrimaryKey>") +
                      "<userId>" + mod.userId.ToString() + "</userId>" +
                      "<aproveReject>" + mod.aproveReject + "</aproveReject>" +
                      "<customerId>" + mod.customerId.ToString() + "</customerId></xmldata>");
                    // A batch is sent after every 1000th entry and once more after the last entry.
                    // 2500 entries make three calls of 1000, 1000 and 500; exactly 1000 entries
                    // make one call.
                    if ((n % 1000) == 0 || n == appRejWorkflow.Count())
                    {
                        sb.Append("</rows>");
                        cmd = new OracleCommand();
                        cmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = sb.ToString();
                        // Any Action other than "appRej" or "get" passes an empty procedure name.
                        dt.Merge(ClsOracleDataBase.GetTransactionDataTable((Action == "appRej") ? "approveRejectWorkflow" : (Action == "get" ? "GetWorkFlowStatus" : ""), cmd, connection, transaction, ""));
                        // The builder restarts with an opening <rows> tag for the next batch.
                        sb = new StringBuilder();
                        sb.Append("<rows>");
                    }
                }
                CommanCls.informationLog("AdminExpensePaymentApiController", "getApproveRejectWorkflow", "Approve Reject Flow Completed", "Step 6 ");

                return dt;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AdminExpensePaymentApiController", "GetAcccountList", ex);
                throw;
            }
        }

        /// <summary>
        /// Writes the status fields of a list of payments through
        /// UPDATEADMINEXPENSEPAYMENTSTRACKING, in batches of 1000 using the same pattern as
        /// getApproveRejectWorkflow. Nothing is sent for an empty list.
        /// </summary>
        public void updatePayments(List<AdminExpensePayment> payments, string UserId, OracleConnection connection, OracleTransaction transaction = null)
        {

            try
            {
                CommanCls.informationLog("AdminExpensePaymentApiController", "updatePayments", "update Payments Method", "Step 9");
                double IntrestOnSweep = Convert.ToDouble(ConfigurationManager.AppSettings["IntrestOnSweep"]);
                clsEncr clsEncr = new clsEncr();
                StringBuilder sb = new StringBuilder();
                sb.Append("<rows>");
                OracleCommand cmd = new OracleCommand();
                var n = 0;

                foreach (var payment in payments)
                {
                    n++;
                    // Both each payment's own UserId and the acting UserId are decoded with
                    // DecryptStringAES, so both must arrive in that encoded form.
                    sb.Append(
                        "<xmldata> " +
                        "<AdminExpensePaymentId>" + payment.AdminExpensePaymentId.ToString() + "</AdminExpensePaymentId>" +
                        "<PayeeId>" + payment.PayeeId.ToString() + "</PayeeId>" +
                        "<Amount>" + payment.Amount.ToString() + "</Amount>" +
                        "<Remark>" + payment.Remark + "</Remark>" +
                        "<Status>" + payment.Status + "</Status>" +
                        "<userId>" + clsEncr.DecryptStringAES(payment.UserId) + "</userId>" +
                        "<approvedRejected>" + payment.ApprovedRejected.ToString() + "</approvedRejected>" +
                        "<RejectionRemark>" + payment.RejectionRemarks + "</RejectionRemark>" +
                        "<UpdatedBy>" + clsEncr.DecryptStringAES(UserId) + "</UpdatedBy>" +
                        "</xmldata>");
                    if ((n % 1000) == 0 || n == payments.Count())
                    {
                        sb.Append("</rows>");
                        cmd = new OracleCommand();
                        cmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = sb.ToString();
                        CommanCls.informationLog("AdminExpensePaymentApiController", "getApproveRejectWorkflow", "SP UPDATEADMINEXPENSEPAYMENTSTRACKING Exec", "Step 10");
                        // The procedure's result table is discarded; a failure surfaces only as an
                        // exception.
                        ClsOracleDataBase.GetTransactionDataTable("UPDATEADMINEXPENSEPAYMENTSTRACKING", cmd, connection, transaction, "");
                        sb = new StringBuilder();
                        sb.Append("<rows>");
                    }
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AdminExpensePaymentApiController", "GetAcccountList", ex);
                throw;
            }
        }

        /// <summary>
        /// Queues the selected payments for transfer in a transaction of its own. ApproveReject
        /// reaches the same ExecutionMethod inside its own transaction after an approval.
        /// </summary>
        [HttpPost]
        [Route("Execute")]
        public IHttpActionResult Execute(string userId, string selectedIds, AdminExpensePayment payment)
        {

            using (OracleConnection conn = new OracleConnection(ClsOracleDataBase.getConnectionString()))
            {
                conn.Open();
                OracleTransaction tran = conn.BeginTransaction();
                try
                {
                    List<AdminExpensePayment> payments = ExecutionMethod(userId, selectedIds, payment, conn, tran);
                    tran.Commit();
                    return Ok(payments);
                }
                catch (Exception)
                {
                    tran.Rollback();
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }

        }

        /// <summary>
        /// Loads the selected payments with Action "Execute" and builds transaction-queue rows for
        /// each one: a TDS leg first when TDS is above 0, then the main leg. All rows are inserted
        /// in one bulk call, and the loaded payments are returned.
        /// </summary>
        public List<AdminExpensePayment> ExecutionMethod(string userId, string selectedIds, AdminExpensePayment payment, OracleConnection conn, OracleTransaction trans)
        {

            try
            {
                CommanCls.informationLog("AdminExpensePaymentApiController", "Execute", "Execute Payments", "Step 1");
                clsEncr clsEncr = new clsEncr();
                // These assignments change the caller's payment object, which ApproveReject passes
                // in after using it.
                payment.UserId = userId;
                payment.Action = "Execute";
                payment.FilterIds = (selectedIds == "") ? "-1" : selectedIds;

                List<AdminExpensePayment> paymentList = getPayments(payment, conn, trans).payments;
                List<AdminExpenseTransactionQueue> transactionQueues = new List<AdminExpenseTransactionQueue>();
                var random = new Random();

                foreach (var pay in paymentList)
                {
                    string matchid = "";
                    AdminExpenseTransactionQueue as1 = new AdminExpenseTransactionQueue();
                    // A TDS leg moves the TDS amount from the payment's debit account to the
                    // account that getTDSAccountDetails returns. Amount 10000 with TDS 200 queues
                    // a 200 leg and a 10000 leg.
                    if (pay.TDS > 0)
                    {
                        Random rnd = new Random();
                        int nr = rnd.Next(0, 9999);
                        // matchid links the TDS leg to its main leg. It is the current time as
                        // yyyyMMddHHmmssfff followed by a random number from 0 to 9998.
                        matchid = DateTime.Now.ToString("yyyyMMddHHmmssfff") + nr.ToString();
                        // The TDS account lookup must return a row; Rows[0] throws otherwise.
                        DataTable dtd = getTDSAccountDetails(pay.DebitAccountNumber, conn, trans);
                        AdminExpenseTransactionQueue as2 = new AdminExpenseTransactionQueue();
                        // getPayments decoded the debit fields, so they are encoded again with
                        // clsEncr.Encrypt. The TDS account's number and name are taken as the
                        // lookup returns them.
                        as2.debitAcctNo = clsEncr.Encrypt(pay.DebitAccountNumber);
                        as2.creditAcctNo = dtd.Rows[0]["accountnumber"].ToString();
                        as2.txnAmount = (pay.TDS).ToString();
                        // transParticular is the payment id with "tds" appended, so payment 57
                        // gives "57tds" here and "57" on the main leg.
                        as2.transParticular = pay.AdminExpensePaymentId.ToString() + "tds";
                        as2.tranRemarks = "payments tds";
                        as2.Remarks = pay.Remark.ToString();
                        as2.debitIfsc = pay.DebitIFSC;
                        as2.creditIfsc = dtd.Rows[0]["ifsccode"].ToString();
                        as2.debitAccName = clsEncr.Encrypt(pay.DebitACHName);
                        as2.creditAccName = dtd.Rows[0]["accountname"].ToString();
                        // The first four characters of both IFSC codes are compared. "ABCD0001234"
                        // and "ABCD0009999" give "Fund Trans"; different prefixes give "NEFT". A
                        // code shorter than four characters makes Substring throw.
                        as2.transactionMode = (pay.DebitIFSC.Substring(0, 4) == (dtd.Rows[0]["ifsccode"].ToString()).Substring(0, 4)) ? "Fund Trans" : "NEFT";
                        as2.moduleName = "payments tds";
                        as2.tdsMatchId = matchid;
                        as2.isTds = 1;
                        transactionQueues.Add(as2);
                    }

                    as1.debitAcctNo = clsEncr.Encrypt(pay.DebitAccountNumber);
                    as1.creditAcctNo = clsEncr.Encrypt(pay.CreditAccountNumber);
                    as1.txnAmount = (pay.Amount).ToString();
                    as1.transParticular = pay.AdminExpensePaymentId.ToString();
                    as1.tranRemarks = "AdminExpensePayment";
                    as1.Remarks = pay.Remark.ToString();
                    as1.debitIfsc = pay.DebitIFSC;
                    as1.creditIfsc = pay.CreditIFSC;
                    as1.debitAccName = clsEncr.Encrypt(pay.DebitACHName);
                    // checkEncrypted encodes the credit name only if clsEncr.Decrypt rejects it,
                    // so a value already in encoded form is not encoded twice.
                    as1.creditAccName = checkEncrypted(pay.CreditACHName);
                    as1.transactionMode = (pay.DebitIFSC.Substring(0, 4) == (pay.CreditIFSC).Substring(0, 4)) ? "Fund Trans" : "NEFT";
                    as1.creditAccMobile = clsEncr.Encrypt(pay.CreditACHMobile);
                    as1.moduleName = "Monitoring and Supervision Payments";
                    // Without TDS, matchid stays "" and the main leg carries an empty match id.
                    as1.tdsMatchId = matchid;
                    as1.isTds = 0;
                    transactionQueues.Add(as1);
                }

                // One bulk insert covers every leg. An empty payment list sends nothing.
                InsertIntoTransactionQueue(transactionQueues, conn, trans);
                CommanCls.informationLog("AdminExpensePaymentApiController", "Execute", "Execute Payment Details", "Step 9 End");
                return paymentList;

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "FT", ex);
                throw;
            }
        }

        /// <summary>
        /// Serializes queue rows as XML and calls ADDTOADMINEXPENSETRANSACTIONQUEUE for every 1000
        /// rows, on the caller's transaction. It is static and uses only its parameters.
        /// </summary>
        public static void InsertIntoTransactionQueue(List<AdminExpenseTransactionQueue> transactions, OracleConnection conn, OracleTransaction trans)
        {
            try
            {

                CommanCls.informationLog("AdminExpensePaymentApiController", "InsertIntoTransactionQueue", "Insert payment into queue", "Step 7");
                StringBuilder sb = new StringBuilder();
                sb.Append("<rows>");
                OracleCommand cmd = new OracleCommand();
                var n = 0;
                foreach (var transaction in transactions)
                {
                    n++;
                    // Every row is queued with status I. Fields that ExecutionMethod leaves unset,
                    // such as refNo, tranId or batchId, are written as empty elements when they
                    // are null.
                    sb.Append(
                         "<xmldata> " +
                         "<debitAcctNo>" + transaction.debitAcctNo + "</debitAcctNo>" +
                         "<creditAcctNo>" + transaction.creditAcctNo + "</creditAcctNo>" +
                         "<refNo>" + transaction.refNo + "</refNo>" +
                         "<txnAmount>" + transaction.txnAmount + "</txnAmount>" +
                         "<transParticular>" + transaction.transParticular + "</transParticular>" +
                         "<tranRemarks>" + transaction.tranRemarks + "</tranRemarks>" +
                         "<Remarks>" + transaction.Remarks + "</Remarks>" +
                         "<tranId>" + transaction.tranId + "</tranId>" +
                         "<debitIfsc>" + transaction.debitIfsc + "</debitIfsc>" +
                         "<creditIfsc>" + transaction.creditIfsc + "</creditIfsc>" +
                         "<debitAccName>" + transaction.debitAccName + "</debitAccName>" +
                         "<creditAccName>" + transaction.creditAccName + "</creditAccName>" +
                         "<creditAccCode>" + transaction.creditAccCode + "</creditAccCode>" +
                         "<creditAccAddress>" + transaction.creditAccAddress + "</creditAccAddress>" +
                         "<creditAccEmailId>" + transaction.creditAccEmailId + "</creditAccEmailId>" +
                         "<transactionMode>" + transaction.transactionMode + "</transactionMode>" +
                         "<debitAccMobile>" + transaction.debitAccMobile + "</debitAccMobile>" +
                         "<creditAccMobile>" + transaction.creditAccMobile + "</creditAccMobile>" +
                         "<mmid>" + transaction.mmid + "</mmid>" +
                         "<batchId>" + transaction.batchId + "</batchId>" +
                         "<status>I</status>" +
                         "<solId>" + transaction.solId + "</solId>" +
                         "<creditsolId>" + transaction.creditsolId + "</creditsolId>" +
                         "<moduleName>" + transaction.moduleName + "</moduleName>" +
                         "<currentBalance>" + transaction.DebitAccountCurrentBalance + "</currentBalance>" +
                         "<DebitIsNotionalPoolAccount>" + transaction.DebitIsNotionalPoolAccount + "</DebitIsNotionalPoolAccount>" +
                         "<CreditIsNotionalPoolAccount>" + transaction.CreditIsNotionalPoolAccount + "</CreditIsNotionalPoolAccount>" +
                         "<DebitNotionalAccountNumber>" + transaction.DebitNotionalAccountNumber + "</DebitNotionalAccountNumber>" +
                         "<CreditNotionalAccountNumber>" + transaction.CreditNotionalAccountNumber + "</CreditNotionalAccountNumber>" +
                         "<TdsMatchId>" + transaction.tdsMatchId + "</TdsMatchId>" +
                         "<IsTds>" + transaction.isTds + "</IsTds>" +
                         "</xmldata>");
                    // Uses the same flush rule as the other batch helpers: one call after every
                    // 1000th row and one after the last row.
                    if ((n % 1000) == 0 || n == transactions.Count())
                    {
                        sb.Append("</rows>");
                        cmd = new OracleCommand();
                        cmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = sb.ToString();
                        CommanCls.informationLog("AdminExpensePaymentApiController", "InsertIntoTransactionQueue", "SP ADDTOADMINEXPENSETRANSACTIONQUEUE ", "Step 8 ");
                        ClsOracleDataBase.GetTransactionDataTable("ADDTOADMINEXPENSETRANSACTIONQUEUE", cmd, conn, trans, "");
                        sb = new StringBuilder();
                        sb.Append("<rows>");
                    }
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CommanCls", "AddToTransactionQueue", ex);
                throw;
            }
        }

        /// <summary>
        /// Creates an approval OTP through GENERATEADMINEXPENSEPAYMENTOTP and sends it by SMS
        /// unless dev mode is on. Returns -1 outside the BOD–EOD window, 1 after the procedure
        /// returns a row, and an empty 200 response otherwise.
        /// </summary>
        [HttpGet]
        [Route("GetAuthorizationOTP")]
        public IHttpActionResult GetAuthorizationOTP(string username, string mobileNumber, string paymentid, string userId,string OTPVerify)
        {
            clsEncr clsEncr = new clsEncr();

            // All four inputs arrive AES-encoded and are decoded before any check is made.
            username = clsEncr.DecryptStringAES(username);
            mobileNumber = clsEncr.DecryptStringAES(mobileNumber);
            userId = clsEncr.DecryptStringAES(userId);
            paymentid = clsEncr.DecryptStringAES(paymentid);

            BODEODConfigMasterOrclBAL bODEODConfigMaster = new BODEODConfigMasterOrclBAL();

            BODNEODConfigMasterModel bODEODConfigMasterModel = bODEODConfigMaster.GetBODNEODConfigData();
            if (bODEODConfigMasterModel != null)
            {
                TimeSpan BODTime = TimeSpan.Parse(bODEODConfigMasterModel.BOD);
                TimeSpan EODTime = TimeSpan.Parse(bODEODConfigMasterModel.EOD);
                TimeSpan currentTime = DateTime.Now.TimeOfDay;
                // Outside the window the endpoint answers -1. With BOD 09:00 and EOD 18:00, a
                // request at 18:30 or 08:59 gets -1 and one at 12:00 proceeds. If no config row is
                // returned, no time check is made.
                if ((currentTime < BODTime) || (currentTime > EODTime))
                {
                    return Ok(-1);
                }
            }
            string time = ConfigurationManager.AppSettings["Time"].ToString();
            // Only a decoded mobile number of exactly 10 characters is accepted; anything else
            // gets an empty 200 response.
            if (username != null && ((mobileNumber.ToString()).Length == 10))
            {
                try
                {
                    CommanCls.informationLog("AdminExpensePaymentApiController", "GetAuthorizationOTP", "Fetch OTP for authorization", "Step 1");
                    var random = new Random();
                    // The OTP comes from CommanCls.GetOTPOrDefault. Both its plain form and its
                    // clsEncr.Encrypt form are passed to the procedure.
                    string otpNumber = CommanCls.GetOTPOrDefault();
                    string msg = null;
                    string otpNumberEncr = clsEncr.Encrypt(otpNumber);
                    // The stored number is "91" followed by the ten digits, and it is also passed
                    // encoded as v_encryptMobileNumber.
                    string mobile = string.IsNullOrEmpty(mobileNumber) ? "" : "91" + mobileNumber;
                    string mobileNumberEncr = clsEncr.Encrypt(mobile);

                    OracleCommand cmd = new OracleCommand();
                    cmd.Parameters.Add("p_userid", OracleDbType.Varchar2).Value = Convert.ToInt32(userId);
                    cmd.Parameters.Add("p_mobileNumber", OracleDbType.Varchar2).Value = mobile;
                    cmd.Parameters.Add("p_Msg", OracleDbType.Varchar2).Value = msg;
                    cmd.Parameters.Add("p_otp", OracleDbType.Varchar2).Value = otpNumber;
                    cmd.Parameters.Add("p_paymentid", OracleDbType.Varchar2).Value = paymentid;

                    cmd.Parameters.Add("v_verifyImportOTP", OracleDbType.Varchar2).Value = OTPVerify;

                    cmd.Parameters.Add("v_encryptOtpNumber", OracleDbType.Varchar2).Value = otpNumberEncr;
                    cmd.Parameters.Add("v_encryptMobileNumber", OracleDbType.Varchar2).Value = mobileNumberEncr;

                   

                    cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    CommanCls.informationLog("AdminExpensePaymentApiController", "GetAuthorizationOTP", "SP GENERATEADMINEXPENSEPAYMENTOTP", "Step 2");

                    DataTable dataTableResponse = ClsOracleDataBase.GetDataTable("GENERATEADMINEXPENSEPAYMENTOTP", cmd, "");

                    if (dataTableResponse != null && dataTableResponse.Rows.Count > 0)
                    {
                        string mobileNumber_1 = dataTableResponse.Rows[0]["MOBILE_NO"].ToString();
                        string message = dataTableResponse.Rows[0]["MESSAGE"].ToString().Trim();
                        // A missing isDevMode setting counts as true. SMS is sent only when the
                        // setting parses as false.
                        bool isDevMode = Convert.ToBoolean(ConfigurationManager.AppSettings["isDevMode"] ?? "true");

                        if (isDevMode)
                        {
                            // In DEV mode – skip sending SMS
                            return Ok(1);
                        }

                        // The SMS goes to the procedure's MOBILE_NO with its MESSAGE text. If
                        // either is empty, nothing is sent but 1 is still returned.
                        if (!string.IsNullOrEmpty(mobileNumber_1) && !string.IsNullOrEmpty(message))
                        {
                            CommanCls.logerrors("AdminExpensePaymentsController", "GetAuthorizationOTP", "called SendSmsMessage Method");
                            string response = CommanCls.SendSmsMessage(mobileNumber_1, message);
                            CommanCls.logerrors("AdminExpensePaymentsController", "GetAuthorizationOTP", "Got Response : " + response);

                        }
                        CommanCls.informationLog("AdminExpensePaymentApiController", "GetAuthorizationOTP", "Function End", "Step 3 End");
                        return Ok(1);

                    }
                    else
                    {
                        // The procedure returned no row, so the response is an empty 200.
                        return Ok();
                    }

                }
                catch (Exception ex)
                {
                    CommanCls.logerrors("AdminExpensePaymentsController", "GetAuthorizationOTP", ex);
                    throw ex;
                }
            }
            else
            {
                return Ok();
            }
        }

        /// <summary>
        /// Checks a submitted OTP against the row that VERIFYADMINEXPPAYMENTOTP returns. The result
        /// is reported in PaymentApproval.ErrorMsg, not through the HTTP status.
        /// </summary>
        [Route("VerifyPaymentApprovalOtp")]
        [HttpGet]
        public IHttpActionResult VerifyPaymentApprovalOtp(string UserId, string mobileNumber, string otpNumber, string paymentFileId,string OTPVerify)
        {
            try
            {
                CommanCls.informationLog("AdminExpensePaymentApiController", "VerifyPaymentApprovalOtp", "OTP verification for approval", "Step 1");

                DataSet ds;
                clsEncr clsEncr = new clsEncr();
                UserId = clsEncr.DecryptStringAES(UserId);
                mobileNumber = clsEncr.DecryptStringAES(mobileNumber);
                otpNumber = clsEncr.DecryptStringAES(otpNumber);
                paymentFileId = clsEncr.DecryptStringAES(paymentFileId);

                // The mobile number is rebuilt as "91" plus the number and encoded with
                // clsEncr.Encrypt, matching the form that GetAuthorizationOTP passes as
                // v_encryptMobileNumber.
                mobileNumber = "91" + mobileNumber.ToString();
                mobileNumber = clsEncr.Encrypt(mobileNumber);

                PaymentApproval paymentApproval = new PaymentApproval();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                cmd.Parameters.Add("v_mobileNumber", OracleDbType.Varchar2).Value = mobileNumber;
                cmd.Parameters.Add("v_paymentId", OracleDbType.Varchar2).Value = paymentFileId;
                cmd.Parameters.Add("v_verifyImportOTP", OracleDbType.Varchar2).Value = OTPVerify;

                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AdminExpensePaymentApiController", "GetAuthorizationOTP", "SP VERIFYADMINEXPPAYMENTOTP", "Step 2");

                ds = ClsOracleDataBase.GetDataSet("VERIFYADMINEXPPAYMENTOTP", cmd);
                DataTable dtApproval = ds.Tables[0];
                DataTable dataTable = ds.Tables[1];

                // If several rows come back, the values of the last row remain.
                foreach (DataRow dr in dtApproval.Rows)
                {
                    paymentApproval.otp = clsEncr.Decrypt(dr["OTP"].ToString());
                    paymentApproval.userId = Convert.ToInt32(dr["USERID"].ToString());
                    paymentApproval.MOBILE_NO = clsEncr.Decrypt(dr["MOBILE_NO"].ToString());
                    paymentApproval.CREATION_DATE = Convert.ToDateTime(dr["CREATION_DATE"].ToString());
                    // Check OTP expiry
                    if (dr["OTP_CREATION_DATE"] != DBNull.Value)
                    {
                        DateTime otpCreationDate = Convert.ToDateTime(dr["OTP_CREATION_DATE"]);
                        // An OTP older than two minutes is marked expired: one created at 10:00:00
                        // and checked at 10:02:01 gives "OTP Expired". A NULL creation date skips
                        // this check.
                        if (DateTime.Now - otpCreationDate > TimeSpan.FromMinutes(2))
                        {
                            paymentApproval.ErrorMsg = "OTP Expired";
                        }
                    }
                    if (dataTable.Rows.Count > 0)
                    {
                        // The MobileAuthentication flag is read from the first row of the second
                        // cursor, with NULL treated as false.
                        paymentApproval.MobileAuthenticationRequired = (dataTable.Rows[0]["MobileAuthentication"] != DBNull.Value) ? Convert.ToBoolean(dataTable.Rows[0]["MobileAuthentication"]) : false;
                    }


                }

                // The value comparison runs last, so a mismatch overwrites "OTP Expired" with
                // "Invalid OTP". With no rows, otp stays null and the result is "Invalid OTP".
                if (paymentApproval.otp != otpNumber)
                {
                    paymentApproval.ErrorMsg = "Invalid OTP";
                }
                CommanCls.informationLog("AdminExpensePaymentApiController", "GetAuthorizationOTP", "Function End", "Step 3 End");
                return Ok(paymentApproval);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("Payments", "VerifyPaymentApprovalOtp", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Moves an SNA account limit by amount through adjustLimitAdminExpensesPayments. "Debit"
        /// is used when a payment is added and "Credit" when it is rejected, so the two calls
        /// balance.
        /// </summary>
        public void adjustPaymentLimit(int userid, long recordid, string debitCredit, double amount, string ulbaccountid, OracleConnection connection, OracleTransaction transaction = null)
        {
            try
            {
                CommanCls.informationLog("AdminExpensePaymentApiController", "adjustPaymentLimit", "Paramter declaration", "Step 1");

                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("p_userid", OracleDbType.Int16).Value = userid;
                cmd.Parameters.Add("p_pid", OracleDbType.Int16).Value = recordid;
                cmd.Parameters.Add("p_debitcredit", OracleDbType.Varchar2).Value = debitCredit;
                cmd.Parameters.Add("p_amount", OracleDbType.Double).Value = amount;
                // ulbaccountid must be numeric text within Int16 range; a value above 32767 makes
                // Convert.ToInt16 throw OverflowException.
                cmd.Parameters.Add("p_ulbaccountid", OracleDbType.Int16).Value = Convert.ToInt16(ulbaccountid);
                CommanCls.informationLog("AdminExpensePaymentApiController", "adjustPaymentLimit", "Function End ", "Step 2 End");

                ClsOracleDataBase.ExecuteNonQueryTransaction("adjustLimitAdminExpensesPayments", cmd, connection, transaction);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("adjustPaymentLimit", "", ex);
                throw;
            }
        }

        /// <summary>
        /// Looks up the TDS account for a debit account number on the caller's transaction. The
        /// number is passed in encoded form through checkEncrypted.
        /// </summary>
        public DataTable getTDSAccountDetails(string accountnumber, OracleConnection conn, OracleTransaction trans)
        {
            try
            {
                CommanCls.informationLog("AdminExpensePaymentApiController", "getTDSAccountDetails", "Retrieves TDS Account Details", "Step 5");
                OracleCommand cmd = new OracleCommand();
                clsEncr clsEncr = new clsEncr();
                cmd.Parameters.Add("p_accountnumber", OracleDbType.Varchar2).Value = checkEncrypted(accountnumber);
                cmd.Parameters.Add("p_Cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("AdminExpensePaymentApiController", "SP getTDSAccountDetails Exe ", "SP getTDSAccountDetails Exe ", "Step 6");

                return ClsOracleDataBase.GetTransactionDataTable("getTDSAccountDetails", cmd, conn, trans, "");

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("adjustPaymentLimit", "", ex);
                throw;
            }

        }

        /// <summary>
        /// Accepts only a bare file name. "report.xlsx" passes, while "../report.xlsx" or
        /// "a\\b.xlsx" differ from Path.GetFileName and throw, as do null, empty, "." and "..".
        /// </summary>
        private static string GetPlainFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || fileName != Path.GetFileName(fileName) || fileName == "." || fileName == "..")
            {
                throw new ArgumentException("Invalid file name.");
            }
            return fileName;
        }

        /// <summary>
        /// Returns data unchanged when clsEncr.Decrypt succeeds on it, and otherwise returns
        /// clsEncr.Encrypt(data). The decoded value itself is discarded.
        /// </summary>
        public string checkEncrypted(string data)
        {
            clsEncr clsEncr = new clsEncr();
            try
            {
                string encrypted = clsEncr.Decrypt(data);
                return data;
            }
            catch
            {
                return clsEncr.Encrypt(data);
            }
        }

        /// <summary>
        /// Returns the header names of the first sheet of a template file. tfn must be a bare name
        /// and is appended directly to uploadTemplateFilePath, so that setting needs its trailing
        /// separator.
        /// </summary>
        [Route("GetTemplateFileColumns")]
        [HttpPost]
        public IHttpActionResult GetTemplateFileColumns(string tfn)
        {
            try
            {
                CommanCls.informationLog("AdminExpensePaymentApiController", "GetTemplateFileColumns", "Initiating process to retrieve template file column structure.", "Step 1");

                List<string> columns = new List<string>();

                using (var stream = File.Open(ConfigurationManager.AppSettings["uploadTemplateFilePath"].ToString() + GetPlainFileName(tfn), FileMode.Open, FileAccess.Read))
                {
                    using (var reader = ExcelReaderFactory.CreateReader(stream))
                    {
                        var conf = new ExcelDataSetConfiguration
                        {
                            ConfigureDataTable = _ => new ExcelDataTableConfiguration { UseHeaderRow = true }
                        };
                        var ds = reader.AsDataSet(conf);
                        foreach (DataColumn column in ds.Tables[0].Columns)
                        {
                            columns.Add(column.ColumnName);
                        }


                    }
                }
                CommanCls.informationLog("AdminExpensePaymentApiController", "GetTemplateFileColumns", "GetTemplateFileColumns End ", "Step 2 End");
                return Ok(columns);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "GetAcccountList", ex);
                throw;
            }
        }

        /// <summary>
        /// Saves uploaded Excel files under ~/ImportFiles with a unique name and returns that name.
        /// Problems are reported as message strings with status 200 rather than as errors.
        /// </summary>
        [HttpPost]
        [Route("PostFile")]
        public string PostFile()
        {
            try
            {
                CommanCls.informationLog("AdminExpensePaymentApiController", "PostFile", "Starts execution of the PostFile function ", "Step 1");
                string p1 = ConfigurationManager.AppSettings["ProcessingSourceFolder"];
                string filename = null;

                BODEODConfigMasterOrclBAL bODEODConfigMaster = new BODEODConfigMasterOrclBAL();

                BODNEODConfigMasterModel bODEODConfigMasterModel = bODEODConfigMaster.GetBODNEODConfigData();
                if (bODEODConfigMasterModel != null)
                {
                    TimeSpan BODTime = TimeSpan.Parse(bODEODConfigMasterModel.BOD);
                    TimeSpan EODTime = TimeSpan.Parse(bODEODConfigMasterModel.EOD);

                    TimeSpan currentTime = DateTime.Now.TimeOfDay;

                    // Uploads are refused outside the BOD–EOD window, using the same rule as
                    // GetAuthorizationOTP.
                    if ((currentTime < BODTime) || (currentTime > EODTime))
                    {
                        return "File upload is disabled between EOD and BOD time.";
                    }
                }

                var httpRequest = HttpContext.Current.Request;

                if (httpRequest.Files.Count > 0)
                {
                    List<string> lstUploadedFiles = new List<string>();
                    foreach (string file in httpRequest.Files)
                    {
                        var postedFile = httpRequest.Files[file];

                        if (postedFile != null && postedFile.ContentLength > 0)
                        {
                            string originalFileName = Path.GetFileNameWithoutExtension(postedFile.FileName);
                            string fileType = Path.GetExtension(postedFile.FileName);
                            string[] fileFormats = { ".xlsx", ".xls" };
                            // The extension check is exact and case-sensitive: ".xlsx" and ".xls"
                            // pass, while ".XLSX" or ".csv" return "Invalid file.".
                            if (!fileFormats.Contains(fileType))
                            {
                                return "Invalid file.";
                            }
                            try
                            {
                                // The upload is copied to memory and opened with
                                // ExcelReaderFactory only to confirm that it parses. A file that
                                // fails to open returns "Invalid file" and is not saved.
                                using (var ms = new MemoryStream())
                                {
                                    postedFile.InputStream.CopyTo(ms);
                                    ms.Position = 0;

                                    using (var reader = ExcelReaderFactory.CreateReader(ms))
                                    {
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                return "Invalid file";
                            }

                            // The saved name is the original base name, a new GUID and the day as
                            // dd-MM-yyyy, then the extension, so repeated uploads of the same file
                            // do not overwrite each other.
                            filename = originalFileName + "_" + Guid.NewGuid().ToString() + "_" + DateTime.Now.ToString("dd-MM-yyyy") + fileType;
                            var filePath = HttpContext.Current.Server.MapPath("~/ImportFiles/" + filename);

                            // The input stream is rewound before SaveAs, since CopyTo left its
                            // position at the end.
                            postedFile.InputStream.Position = 0;
                            postedFile.SaveAs(filePath);


                            lstUploadedFiles.Add(filePath);
                            string safeFileName = filename;
                            int fileSize = postedFile.ContentLength;
                            string contentType = postedFile.ContentType;
                            string uploadTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                            string clientIp = HttpContext.Current?.Request?.UserHostAddress;
                            string forwardedFor = HttpContext.Current?.Request?.Headers["X-Forwarded-For"];
                            // When X-Forwarded-For is present, its first comma-separated entry
                            // replaces UserHostAddress in the audit line.
                            if (!string.IsNullOrEmpty(forwardedFor)) clientIp = forwardedFor.Split(',').FirstOrDefault();

                            string uploadedBy = HttpContext.Current.User?.Identity?.IsAuthenticated ?? false
                                ? HttpContext.Current.User.Identity.Name
                                : "Anonymous";

                            string auditMessage = $"File Uploaded | Name: {safeFileName} | Original Name: {originalFileName} | Size: {fileSize} bytes | Type: {contentType} | Uploaded At: {uploadTime} | IP Address: {clientIp} | Uploaded By: {uploadedBy}";
                            CommanCls.informationLog("AdminExpensePaymentApiController", "PostFile", auditMessage, "1102");

                        }
                    }
                }
                CommanCls.informationLog("AdminExpensePaymentApiController", "PostFile", "Function End ", "Step 2 End");
                // With several files, only the last saved name is returned; with none, the result
                // is null.
                return filename;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "PostFile", ex);
                return "Something went wrong";
            }
        }

        /// <summary>
        /// Imports an uploaded Excel file of payments in one transaction. It checks upload rights,
        /// records the import, encodes payee account numbers, bulk-inserts the rows for validation
        /// and runs the upload procedure. The source file is then moved to the archive or error
        /// folder, and the first page of imports is returned with workflow flags.
        /// </summary>
        [Route("GetAndInsertImportFileData")]
        [HttpPost]
        public IHttpActionResult GetAndInsertImportFileData(string userId, string fileName, int pageNo, string snaAccount, string snaAccountLimit, string MobileAuthentication = "0")
        {
            using (OracleConnection conn = new OracleConnection(ClsOracleDataBase.getConnectionString()))
            {
                conn.Open();
                OracleTransaction trans = conn.BeginTransaction();
                try
                {
                    CommanCls.informationLog("AdminExpensePaymentApiController", "GetAndInsertImportFileData", "Get And Insert Import File Data details  ", "Step 1");

                    List<approveRejectWorkflow> appRejWorkflow = new List<approveRejectWorkflow>();

                    clsEncr clsEncr = new clsEncr();

                    // Page size is fixed at five rows for the returned import list.
                    int pageSize = 5;
                    string module = "Upload Monitoring and Supervision Payments";

                    ImportOracBAL uploadBAL = new ImportOracBAL();
                    string uid = clsEncr.DecryptStringAES(userId);
                    snaAccount = clsEncr.DecryptStringAES(snaAccount);
                    snaAccountLimit = clsEncr.DecryptStringAES(snaAccountLimit);
                    approveRejectWorkflow aj = new approveRejectWorkflow();
                    {
                        aj.moduleName = module;
                        aj.userId = Convert.ToInt32(uid);
                    }
                    appRejWorkflow.Add(aj);
                    DataTable dt = getApproveRejectWorkflow(appRejWorkflow, "get", conn, trans);
                    // Upload is allowed only when GetWorkFlowStatus returns a row for this module
                    // and user. Otherwise no import is created and importid1 stays 0.
                    int userCanUploadFile = dt.Rows.Count == 0 ? 0 : 1;
                    bool lastStageCompleted = false;

                    CommanCls.informationLog("AdminExpensePaymentApiController", "GetAndInsertImportFileData", "InsertImportDataAdminExpensePayments Start", "Step 2");

                    // The import record receives fileName as it arrived, still encoded; the
                    // decoded tfn is used only for file paths.
                    int importid1 = userCanUploadFile == 1 ? uploadBAL.InsertImportDataAdminExpensePayments(fileName, userId, module, snaAccount, snaAccountLimit, conn, trans) : 0;
                    CommanCls.informationLog("AdminExpensePaymentApiController", "GetAndInsertImportFileData", "InsertImportDataAdminExpensePayments reponse", "Step 2");

                    if (importid1 != 0 && userCanUploadFile == 1)
                    {
                        string p1 = ConfigurationManager.AppSettings["ProcessingSourceFolder"].ToString();
                        ImportOracBAL uploadBA1 = new ImportOracBAL();
                        string file3 = ConfigurationManager.AppSettings["ErrorFile"].ToString();
                        string p2 = ConfigurationManager.AppSettings["ArchivedFolder"].ToString();
                        string p3 = ConfigurationManager.AppSettings["ErrorFolder"].ToString();

                        ImportOracBAL uploadBAL2 = new ImportOracBAL();

                        // The decoded name must be a bare file name, so the paths built below stay
                        // inside the configured folders.
                        string tfn = GetPlainFileName(clsEncr.DecryptStringAES(fileName));


                        try
                        {
                            using (var stream = File.Open(Path.Combine(p1, tfn), FileMode.Open, FileAccess.Read))
                            {
                                using (var reader = ExcelReaderFactory.CreateReader(stream))
                                {
                                    var conf = new ExcelDataSetConfiguration
                                    {
                                        ConfigureDataTable = _ => new ExcelDataTableConfiguration { UseHeaderRow = true }
                                    };
                                    var ds = reader.AsDataSet(conf);
                                    DataTable table = ds.Tables[0];

                                    string accOri = "Payee Account Number";
                                    string accTem = "Temp Payee Account Number";
                                    // Encoded values are written into a new string column, which
                                    // takes the original column's name once the loop has finished.
                                    table.Columns.Add(accTem, typeof(string)); // Add temp column
                                    table.Columns.Add("PayeeType", typeof(string));

                                    // PayeeType depends only on the header: a "Job Card Number"
                                    // column marks every row "Beneficiary", and its absence marks
                                    // every row "Vendor".
                                    if (table.Columns.Contains("Job Card Number"))
                                    {
                                        foreach (DataRow row in table.Rows)
                                        {
                                            row["PayeeType"] = "Beneficiary";
                                        }
                                    }
                                    if (!(table.Columns.Contains("Job Card Number")))
                                    {
                                        foreach (DataRow row in table.Rows)
                                        {
                                            row["PayeeType"] = "Vendor";
                                        }
                                    }
                                    foreach (DataRow row in table.Rows)
                                    {
                                        // A NULL account cell becomes "" rather than an encoded
                                        // empty string. The sheet must have a "Payee Account
                                        // Number" column; without it this indexing throws and the
                                        // catch below moves the file to the error folder.
                                        if (row[accOri] != DBNull.Value)
                                        {
                                            row[accTem] = clsEncr.Encrypt(row[accOri].ToString());
                                        }
                                        else
                                        {
                                            row[accTem] = string.Empty;
                                        }

                                    }
                                    CommanCls.informationLog("AdminExpensePaymentApiController", "GetAndInsertImportFileData", "bulk Insert For Upload Using ArrBinding", "Step 3");
                                    // The plain column is dropped and the encoded one is renamed.
                                    // The table keeps the header "Payee Account Number" but holds
                                    // only encoded values, now placed just before PayeeType at the
                                    // end.
                                    table.Columns.Remove(accOri);
                                    table.Columns[accTem].ColumnName = accOri;

                                    // Rows go to tblValidateAdminExpensepayment tagged with
                                    // importid1. An isError of 0 means the bulk insert succeeded.
                                    var i = ClsOracleDataBase.bulkInsertForUploadUsingArrBinding(table, "tblValidateAdminExpensepayment", importid1.ToString(), conn, trans, 1);

                                    // The stream is closed before the file is moved below, since
                                    // an open handle would block File.Move.
                                    stream.Close();

                                    if (i.isError == 0)
                                    {
                                        // The error report path is the ErrorFile setting plus the
                                        // file name, "_", the import id and ".txt". For example,
                                        // data.xlsx with import 31 gives data.xlsx_31.txt after
                                        // the ErrorFile prefix.
                                        string file5 = file3 + tfn + "_" + importid1.ToString() + ".txt";
                                        DataTable dt2 = uploadBAL2.CallUploadSp("ADMINEXPENSEPAYMENTS", uid, importid1.ToString(), file5, conn, trans);
                                        // No rows from the upload procedure mean no validation
                                        // errors, and this is reported back as lastStageCompleted
                                        // true.
                                        if (dt2.Rows.Count == 0)
                                        {
                                            lastStageCompleted = true;
                                        }
                                        File.Move(Path.Combine(p1, tfn), Path.Combine(p2, tfn));

                                        if (dt2 != null && dt2.Rows.Count != 0)
                                        {
                                            StringBuilder sb = new StringBuilder();
                                            foreach (DataRow row in dt2.Rows)
                                            {
                                                // Each error line is srno, a colon and the error
                                                // message, one line per returned row.
                                                sb.Append(row["srno"].ToString() + ":" + row["errormessage"].ToString() + Environment.NewLine);
                                            }
                                            File.WriteAllText(file5, sb.ToString());
                                        }

                                    }
                                    else
                                    {
                                        // A failed bulk insert moves the file to the error folder
                                        // and marks the import with status -1 and the insert's
                                        // message.
                                        File.Move(Path.Combine(p1, tfn), Path.Combine(p3, tfn));
                                        uploadBAL2.UpdateImportDataTran(tfn, uid, i.message, -1, importid1, conn, trans);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions during processing are handled here and not rethrown, so
                            // the import record and its -1 status are still committed.
                            File.Move(Path.Combine(p1, tfn), Path.Combine(p3, tfn));
                            uploadBAL2.UpdateImportDataTran(tfn, uid, ex.Message, -1, importid1, conn, trans);
                        }
                    }

                    int totalcnt = 0;

                    // importid 0 lists the user's imports without narrowing to one file. This call
                    // receives no connection or transaction from this method.
                    DataTable dt1 = GetImportFileDataPayments(userId, module, pageNo, pageSize, ref totalcnt, 0, MobileAuthentication);

                    CommanCls.informationLog("AdminExpensePaymentApiController", "GetAndInsertImportFileData", "GetImportFileDataPayments", "Step 4");

                    foreach (DataRow dr in dt1.Rows)
                    {
                        // Uses the same actionuserids parsing and approval rule as getPayments,
                        // writing the results into the row's workflowStageNumber and
                        // canApproveRecord columns. A NULL value becomes "" through ToString and
                        // takes the else branch.
                        string actionuserids = (dr["actionuserids"].ToString()).Replace("-1", dr["userId"].ToString());
                        if (actionuserids != "")
                        {
                            List<string> userListWithApproveReject = actionuserids.Split('|')[0].Split(',').ToList().Where(o => o != "").ToList();
                            dr["workflowStageNumber"] = Convert.ToInt32(actionuserids.Split('|')[2]);
                            int firstUserApproved = Convert.ToInt32(actionuserids.Split('|')[3]);
                            List<int> beforeStageUserIds = userListWithApproveReject.Where(o => Convert.ToInt32(o.Split(':')[2]) < Convert.ToInt32(dr["workflowStageNumber"]) && o.Split(':')[0] == "A").Select(o => Convert.ToInt32(o.Split(':')[1])).ToList();
                            string ifApproval = userListWithApproveReject[0].Split(':')[2];
                            if (ifApproval == "0")
                            {
                                dr["canApproveRecord"] = 0;
                            }
                            else
                            {
                                dr["canApproveRecord"] = (beforeStageUserIds.Contains(Convert.ToInt32(uid)) || (userListWithApproveReject[0].Contains("R:") && userListWithApproveReject[0].Contains(":" + uid + ":")) || (firstUserApproved != 1)) ? 0 : 1;
                            }
                        }
                        else
                        {
                            dr["workflowStageNumber"] = 0;
                            dr["canApproveRecord"] = 0;
                        }
                        if (dr["customerid"].ToString() != "")
                        {
                            // customerid is sent to the client AES-encoded; an empty value is left
                            // as it is.
                            dr["customerid"] = clsEncr.EncryptStringAES(dr["customerid"].ToString());
                        }
                        if (dr["username"] != DBNull.Value && !string.IsNullOrEmpty(dr["username"].ToString()))
                        {
                            if (dr["username"].ToString().Contains(" "))
                            {
                                // A username containing a space is treated as two encoded halves,
                                // each decoded separately; text after a second space is dropped. A
                                // name without a space is returned as stored.
                                dr["username"] = clsEncr.Decrypt(dr["username"].ToString().Split(' ')[0]) + " " + clsEncr.Decrypt(dr["username"].ToString().Split(' ')[1]);
                            }
                        }

                    }
                    CommanCls.informationLog("AdminExpensePaymentApiController", "GetAndInsertImportFileData", "GetImportFileDataPayments", "Step 5 End");

                    trans.Commit();

                    // The tuple holds the page of imports, the total count, whether validation
                    // left no errors, and the new import id (0 if none was created).
                    return Ok(new Tuple<DataTable, int, bool, int>(dt1, totalcnt, lastStageCompleted, importid1));

                }
                catch (Exception)
                {
                    trans.Rollback();
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Pages a user's import records through UDPGETIMPORTFILEADMINEXPENSEPAYMENTS and reports
        /// the total through totalnoofrecords. p_importid is bound only when importid is non-zero,
        /// so 0 leaves that parameter out of the call.
        /// </summary>
        public DataTable GetImportFileDataPayments(string userId, string masterName, int pageNo, int pageSize, ref int totalnoofrecords, int importid, string MobileAuthentication)
        {
            OracleCommand cmd = new OracleCommand(); ;
            DataTable dt = new DataTable();
            clsEncr clsEncr = new clsEncr();
            string uid = clsEncr.DecryptStringAES(userId);
            try
            {
                CommanCls.informationLog("AdminExpensePaymentApiController", "GetImportFileDataPayments", "Funtion Start", "Step 2");

                cmd = new OracleCommand();
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(uid);
                cmd.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = pageNo;
                cmd.Parameters.Add("p_PageSize", OracleDbType.Int32).Value = pageSize;
                cmd.Parameters.Add("p_MobileAuthentication", OracleDbType.Int32).Value = (MobileAuthentication == "1" ? 1 : 0);
                cmd.Parameters.Add("p_TotalNoOfRecords", OracleDbType.Int32).Direction = ParameterDirection.Output;
                if (importid != 0)
                {
                    cmd.Parameters.Add("p_importid", OracleDbType.Int32).Value = importid;
                }
                CommanCls.informationLog("AdminExpensePaymentApiController", "GetImportFileDataPayments", "SP UDPGETIMPORTFILEADMINEXPENSEPAYMENTS", "Step 3");

                dt = ClsOracleDataBase.GetDataTable("UDPGETIMPORTFILEADMINEXPENSEPAYMENTS", cmd, "");
                // Convert.ToInt32 throws if the total-count output is not numeric text.
                totalnoofrecords = Convert.ToInt32(cmd.Parameters["p_TotalNoOfRecords"].Value.ToString());

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ImportOracBAL", "GetImportFileDataPayments", ex);
                throw ex;
            }
            CommanCls.informationLog("AdminExpensePaymentApiController", "GetImportFileDataPayments", "Funtion End", "Step 4 ");

            return dt;

        }

        /// <summary>
        /// Moves a whole import file one workflow step in one transaction. When an approval
        /// completes the last stage, the file's records are sent to the queue. Every successful
        /// call returns an empty list.
        /// </summary>
        [HttpPost]
        [Route("ApproveRejectFile")]
        public IHttpActionResult ApproveRejectFile(string userId, int iid, string approveReject, string RejectionRemarks = "", int mobileAuthentication = 0)
        {
            using (OracleConnection conn = new OracleConnection(ClsOracleDataBase.getConnectionString()))
            {
                conn.Open();
                OracleTransaction tran = conn.BeginTransaction();

                try
                {
                    clsEncr clsEncr = new clsEncr();

                    ImportOracBAL uploadBAL = new ImportOracBAL();

                    int totalcnt = 0;
                    int lastStage = 0;
                    bool lastStageCompleted = false;

                    // userId is decoded once to an int for the workflow and import updates.
                    int uid = Convert.ToInt32(clsEncr.DecryptStringAES(userId));

                    string module = "Upload Monitoring and Supervision Payments";
                    CommanCls.informationLog("AdminExpensePaymentApiController", "ApproveRejectFile", "Funtion Start", "Step 1");

                    DataTable dtt = GetImportFileDataPayments(userId, "Payments", 1, 5, ref totalcnt, iid, mobileAuthentication.ToString());

                    CommanCls.informationLog("AdminExpensePaymentApiController", "ApproveRejectFile", "Call GetNextWorkflowDetailsForPaymentApproval", "Step 1.1");
                    DataTable dt = CommanCls.GetNextWorkflowDetailsForPaymentApproval(iid, module, approveReject);
                    // With no next-workflow row nothing is updated, and the transaction commits
                    // without changes.
                    if (dt.Rows.Count > 0)
                    {
                        lastStage = Convert.ToInt32(dt.Rows[0]["LastWorkflowStageNumber"].ToString());
                        int wstagenumber = Convert.ToInt32(dt.Rows[0]["workFlowStageNumber"].ToString());
                        int workflowConfigId = Convert.ToInt32(dt.Rows[0]["workflowConfigId"].ToString());
                        // Stage 0 or the last stage completes the approval.
                        // LastWorkflowStageNumber 2 with next stage 2 gives true, and with next
                        // stage 1 gives false.
                        lastStageCompleted = (wstagenumber == 0 || wstagenumber == lastStage) ? true : false;


                        CommanCls.informationLog("AdminExpensePaymentApiController", "ApproveRejectFile", "Call UpdateWorkflowAfterPaymentStatusChange", "Step 1.2");
                        CommanCls.UpdateWorkflowAfterPaymentStatusChange(iid, module, approveReject, workflowConfigId, uid, conn, tran);
                        updateImportDetails(dt.Rows[0]["workFlowStageName"].ToString(), iid, approveReject, mobileAuthentication, RejectionRemarks, uid, lastStageCompleted, conn, tran);

                        // Queuing requires both an exact "A" and the last stage, so intermediate
                        // approvals and rejections only update the status.
                        if (approveReject == "A" && lastStageCompleted)
                        {
                            SendToQueueFileRecords(iid, conn, tran);
                        }
                    }

                    CommanCls.informationLog("AdminExpensePaymentApiController", "ApproveRejectFile", "Funtion End", "Step 9 End");

                    tran.Commit();

                    return Ok(new List<Payment>()); ;

                }
                catch (Exception ex)
                {
                    tran.Rollback();

                    CommanCls.logerrors("PaymentsApiController", "FT", ex);

                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Writes the file's new status, decision, remark and stage-completed flag (1 or 0) through
        /// UPDATEADMINEXPIMPORTDETAILS on the caller's transaction.
        /// </summary>
        public void updateImportDetails(string status, int importid, string approvereject, int mobileAuthentication, string RejectionRemark, int userId, bool isApprovalStageCompleted, OracleConnection conn, OracleTransaction trans)
        {
            try
            {
                CommanCls.informationLog("AdminExpensePaymentApiController", "updateImportDetails", "Funtion Start", "Step 7");
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("p_status", OracleDbType.Varchar2).Value = status;
                cmd.Parameters.Add("p_importid", OracleDbType.Int32).Value = importid;
                cmd.Parameters.Add("p_approvereject", OracleDbType.Varchar2).Value = approvereject;
                cmd.Parameters.Add("p_mobileAuthentication", OracleDbType.Int32).Value = mobileAuthentication;
                cmd.Parameters.Add("p_rejectionRemark", OracleDbType.Varchar2).Value = RejectionRemark;
                cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = userId;
                cmd.Parameters.Add("p_ApprovedStageCompleted", OracleDbType.Int32).Value = (isApprovalStageCompleted == true ? 1 : 0);
                CommanCls.informationLog("AdminExpensePaymentApiController", "updateImportDetails", "SP UPDATEADMINEXPIMPORTDETAILS Exec ", "Step 8 End");

                ClsOracleDataBase.GetTransactionDataTable("UPDATEADMINEXPIMPORTDETAILS", cmd, conn, trans, "");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ImportOracBAL", "updateImportDetails", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Runs EXECUTEADMINEXPBULKFILE for the import on the caller's transaction. Errors pass
        /// unchanged to ApproveRejectFile, which rolls back.
        /// </summary>
        public void SendToQueueFileRecords(int importid, OracleConnection conn, OracleTransaction trans)
        {
            try
            {
                CommanCls.informationLog("AdminExpensePaymentApiController", "SendToQueueFileRecords", "Sends file records", "Step 1");
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("p_importid", OracleDbType.Int32).Value = importid;
                CommanCls.informationLog("AdminExpensePaymentApiController", "SendToQueueFileRecords", "SP EXECUTEADMINEXPBULKFILE ", "Step 2 End");
                ClsOracleDataBase.GetTransactionDataTable("EXECUTEADMINEXPBULKFILE", cmd, conn, trans, "");
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns one page of five payment rows from an imported file, with credit account number,
        /// SNA account name and payee name decoded for display, together with the total count.
        /// </summary>
        [Route("GetTemplateFilePaymentData")]
        [HttpPost]
        public IHttpActionResult GetTemplateFilePaymentData(string userId, string importid, int pageNo)
        {
            try
            {
                CommanCls.informationLog("AdminExpensePaymentApiController", "GetTemplateFilePaymentData", "Fetches payment data from the uploaded template file for processing.", "Step 1");

                clsEncr clsEncr = new clsEncr();
                int pageSize = 5;
                ImportOracBAL uploadBAL = new ImportOracBAL();
                string uid = clsEncr.DecryptStringAES(userId);

                int totalcnt = 0;
                DataTable dt = GetTemplateFilePaymentData(userId, importid, pageNo, pageSize, ref totalcnt);
                foreach (DataRow row in dt.Rows)
                {
                    // These three columns must hold encoded text. Each is decoded in place in the
                    // DataTable before it is serialized.
                    row["CREDITACCOUNTNUMBER"] = clsEncr.Decrypt(row["CREDITACCOUNTNUMBER"].ToString());
                    row["SNAACCOUNTNAME"] = clsEncr.Decrypt(row["SNAACCOUNTNAME"].ToString());
                    row["PAYEENAME"] = clsEncr.Decrypt(row["PAYEENAME"].ToString());
                }
                CommanCls.informationLog("AdminExpensePaymentApiController", "GetTemplateFilePaymentData", "Function End ", "Step 5 End");
                return Ok(new Tuple<DataTable, int>(dt, totalcnt));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "GetTemplateFilePaymentData", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Runs GETTEMPLATEFILEADMINEXPPAYMENTDATA for one file id and page. importid is text bound
        /// to an Int32 parameter, so it must be numeric.
        /// </summary>
        public DataTable GetTemplateFilePaymentData(string userId, string importid, int pageNo, int pageSize, ref int totalnoofrecords)
        {
            DataTable dt = new DataTable();

            clsEncr clsEncr = new clsEncr();
            string uid = clsEncr.DecryptStringAES(userId);
            try
            {
                CommanCls.informationLog("AdminExpensePaymentApiController", "GetTemplateFilePaymentData", "Paramter declaration", "Step 2");

                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(uid);
                cmd.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = pageNo;
                cmd.Parameters.Add("p_PageSize", OracleDbType.Int32).Value = pageSize;
                cmd.Parameters.Add("p_TotalNoOfRecords", OracleDbType.Int32).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("p_fileid", OracleDbType.Int32).Value = importid;
                CommanCls.informationLog("AdminExpensePaymentApiController", "GetTemplateFilePaymentData", "SP GETTEMPLATEFILEADMINEXPPAYMENTDATA  ", "Step 3");

                dt = ClsOracleDataBase.GetDataTable("GETTEMPLATEFILEADMINEXPPAYMENTDATA", cmd, "");
                totalnoofrecords = Convert.ToInt32(cmd.Parameters["p_TotalNoOfRecords"].Value.ToString());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ImportOracBAL", "GetTemplateFilePaymentData", ex);
                throw;
            }
            CommanCls.informationLog("AdminExpensePaymentApiController", "GetTemplateFilePaymentData", "Funtion End ", "Step 4");
            return dt;

        }

        /// <summary>
        /// Rejects one imported payment record by id and answers an empty string on success. The
        /// procedure's result table is not returned.
        /// </summary>
        [HttpPost]
        [Route("RejectPaymentRecordSingle")]
        public IHttpActionResult RejectPaymentRecordSingle(string pid)
        {
            try
            {
                CommanCls.informationLog("AdminExpensePaymentApiController", "RejectPaymentRecordSingle", " Reject Payment Record Single Details", "Step 1");

                ImportOracBAL uploadBAL = new ImportOracBAL();
                DataTable dt = RejectPaymentRecordSingleByid(pid);
                CommanCls.informationLog("AdminExpensePaymentApiController", "RejectPaymentRecordSingle", "Ends RejectPaymentRecordSingle function and returns the response", "Step 5 End");

                return Ok("");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "RejectPaymentRecordSingle", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Runs REJECTADADMINEXPENSEPAYMENTRECORDSINGLE through GetDataTable, without a connection
        /// or transaction from a caller. pid is text bound to an Int32 parameter.
        /// </summary>
        public DataTable RejectPaymentRecordSingleByid(string pid)
        {
            DataTable dt = new DataTable();
            try
            {
                CommanCls.informationLog("AdminExpensePaymentApiController", "RejectPaymentRecordSingleByid", " Rejects a single payment record based on the provided ID", "Step 2");

                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("p_pid", OracleDbType.Int32).Value = pid;
                CommanCls.informationLog("AdminExpensePaymentApiController", "RejectPaymentRecordSingleByid", " SP REJECTADADMINEXPENSEPAYMENTRECORDSINGLE Exec ", "Step 3");

                dt = ClsOracleDataBase.GetDataTable("REJECTADADMINEXPENSEPAYMENTRECORDSINGLE", cmd, "");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ImportOracBAL", "RejectPaymentRecordSingle", ex);
                throw;
            }

            CommanCls.informationLog("AdminExpensePaymentApiController", "RejectPaymentRecordSingleByid", "Funtion End", "Step 4 End");
            return dt;

        }

        /// <summary>
        /// Reloads payments after an insert. It uses the same procedure and row mapping as
        /// getPayments, but with Action "get", zero ids and amount, page 1 and size 5, and no
        /// post-insert steps. getPayments calls it to find the record it has just created.
        /// </summary>
        public List<AdminExpensePayment> LastgetPayments(AdminExpensePayment payment, OracleConnection conn, OracleTransaction trans)
        {
            try
            {
                CommanCls.informationLog("AdminExpensePaymentApiController", "getPayments", "Get Details of Payment List", "Step 2");

                clsEncr clsEncr = new clsEncr();
                string userid = clsEncr.DecryptStringAES(payment.UserId);

                DataTable dt;
                // When called from getPayments, the Action is still "add", so the creation-rights
                // check runs again and yields the same CanUserCreate.
                if (payment.Action == "add")
                {
                    List<approveRejectWorkflow> appRejWorkflow = new List<approveRejectWorkflow>
                   {
                       new approveRejectWorkflow
                       {
                           moduleName = "Monitoring and Supervision Payments",
                           userId = Convert.ToInt32(userid)
                       }
                   };
                    DataTable dts = getApproveRejectWorkflow(appRejWorkflow, "get", conn, trans);
                    payment.CanUserCreate = (dts.Rows.Count == 0) ? "0" : "1";
                }

                OracleCommand cmd = new OracleCommand();
                // Zeros and the fixed "get" action make the procedure list payments instead of
                // inserting one. Filters, sort and FilterIds still come from the request.
                cmd.Parameters.Add("p_SNAAccountId", OracleDbType.Int32).Value = 0;
                cmd.Parameters.Add("P_PayeeId", OracleDbType.Int32).Value = 0;
                cmd.Parameters.Add("P_Amount", OracleDbType.Double).Value = 0;
                cmd.Parameters.Add("P_UserId", OracleDbType.Int32).Value = (Int32.Parse(userid));
                cmd.Parameters.Add("P_Remark", OracleDbType.Varchar2).Value = payment.Remark;
                cmd.Parameters.Add("P_Action", OracleDbType.Varchar2).Value = "get";
                cmd.Parameters.Add("P_Ids", OracleDbType.Clob).Value = payment.FilterIds;
                cmd.Parameters.Add("P_AdminExpensePaymentId", OracleDbType.Int32).Value = 0;
                cmd.Parameters.Add("P_CanUserCreate", OracleDbType.Int32).Value = Int32.Parse(payment.CanUserCreate);
                cmd.Parameters.Add("P_LastInsertedIdentity", OracleDbType.Int32).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("P_SortValue", OracleDbType.Varchar2).Value = (payment.SortValue);
                cmd.Parameters.Add("P_filterAmount", OracleDbType.Varchar2).Value = (payment.FilterAmount);
                cmd.Parameters.Add("P_filterPayee", OracleDbType.Varchar2).Value = (payment.FilterPayee);
                cmd.Parameters.Add("P_filterRemark", OracleDbType.Varchar2).Value = (payment.FilterRemark);
                cmd.Parameters.Add("P_filterStatus", OracleDbType.Varchar2).Value = (payment.FilterStatus);
                cmd.Parameters.Add("P_PageNo", OracleDbType.Int32).Value = 1;
                cmd.Parameters.Add("P_PageSize", OracleDbType.Int32).Value = 5;
                cmd.Parameters.Add("p_TDS", OracleDbType.Double).Value = (payment.TDS);
                cmd.Parameters.Add("p_IT", OracleDbType.Double).Value = (payment.IT);
                cmd.Parameters.Add("p_IGST", OracleDbType.Double).Value = (payment.IGST);
                cmd.Parameters.Add("p_CGST", OracleDbType.Double).Value = (payment.CGST);
                cmd.Parameters.Add("p_SGST", OracleDbType.Double).Value = (payment.SGST);
                cmd.Parameters.Add("p_SECDEP", OracleDbType.Double).Value = (payment.SECDEP);
                cmd.Parameters.Add("p_MobileAuthentication", OracleDbType.Int32).Value = (payment.MobileAuthentication == true ? 1 : 0);
                cmd.Parameters.Add("P_TotalNoOfRecords", OracleDbType.Int32).Direction = ParameterDirection.Output;

                CommanCls.informationLog("AdminExpensePaymentApiController", "getPayments", "SP ADDADMINEXPENSEPAYMENTSTRACKING Exe", "Step 3");
                dt = ClsOracleDataBase.GetTransactionDataTable("ADDADMINEXPENSEPAYMENTSTRACKING", cmd, conn, trans, "");

                List<AdminExpensePayment> paymentList = new List<AdminExpensePayment>();

                int rownum = 0;
                foreach (DataRow row in dt.Rows)
                {
                    rownum = rownum + 1;
                    AdminExpensePayment load = new AdminExpensePayment();
                    load.AdminExpensePaymentId = Convert.ToInt32(row["AdminExpensePaymentId"]);
                    load.SNAAccountId = row["SNAAccount"].ToString();
                    load.Remark = row["Remark"].ToString();
                    load.PayeeId = Convert.ToInt32(row["PayeeId"]);
                    load.Amount = Convert.ToDouble(row["Amount"]);
                    load.isExecuted = row["isExecuted"] != DBNull.Value ? Convert.ToInt32(row["isExecuted"]) : 0;
                    load.UserId = clsEncr.EncryptStringAES(row["userId"].ToString());
                    load.PayeeName = row["PayeeName"] != DBNull.Value ? clsEncr.Decrypt(row["PayeeName"].ToString()) : "";
                    load.DebitAccountNumber = clsEncr.Decrypt(row["DEBITACCOUNTNUMBER"].ToString());
                    load.DebitACHName = clsEncr.Decrypt(row["DEBITACHNAME"].ToString());
                    load.DebitIFSC = row["DEBITIFSC"].ToString();
                    load.CreditAccountNumber = clsEncr.Decrypt(row["CREDITACCOUNTNUMBER"].ToString());
                    load.CreditIFSC = row["CREDITIFSC"].ToString();
                    load.CreditACHName = clsEncr.Decrypt(row["CREDITACHNAME"].ToString());
                    load.CreditACHMobile = row["CREDITACHMOBILE"].ToString();
                    load.StructureTypeName = row["STRUCTURETYPENAME"].ToString();
                    load.ExcutionDate = row["CREATEDDATE"].ToString();
                    load.MobileAuthentication = row["MobileAuthentication"] != DBNull.Value ? Convert.ToBoolean(row["MobileAuthentication"]) : false;

                    string workflowDetails = (row["actionuserids"] != DBNull.Value) ? row["actionuserids"].ToString().Replace("-1", row["userId"].ToString()) : "";
                    load.Status = (row["status"] != DBNull.Value) ? row["status"].ToString() : "";
                    if (workflowDetails != "")
                    {
                        List<string> userListWithApproveReject = workflowDetails.Split('|')[0].Split(',').ToList().Where(o => o != "").ToList();
                        load.WorkflowStageNumber = Convert.ToInt32(workflowDetails.Split('|')[2]);
                        int firstUserApproved = Convert.ToInt32(workflowDetails.Split('|')[3]);
                        List<int> beforeStageUserIds = userListWithApproveReject.Where(o => Convert.ToInt32(o.Split(':')[2]) < load.WorkflowStageNumber && o.Split(':')[0] == "A").Select(o => Convert.ToInt32(o.Split(':')[1])).ToList();
                        string ifApproval = userListWithApproveReject[0].Split(':')[2];
                        if (ifApproval == "0")
                        {
                            load.CanApproveRecord = 0;
                        }
                        else
                        {
                            load.CanApproveRecord = (beforeStageUserIds.Contains(Convert.ToInt32(userid)) || (userListWithApproveReject[0].Contains("R:") && userListWithApproveReject[0].Contains(":" + userid + ":") || (firstUserApproved != 1)) ? 0 : 1);
                        }

                    }
                    else
                    {
                        load.WorkflowStageNumber = 0;
                        load.CanApproveRecord = 0;
                        load.LastActionBy = "Inserted by ";
                    }

                    load.TDS = Convert.ToDouble(row["TDS"]);
                    load.IT = Convert.ToDouble(row["IT"]);
                    load.CGST = Convert.ToDouble(row["CGST"]);
                    load.SGST = Convert.ToDouble(row["SGST"]);
                    load.IGST = Convert.ToDouble(row["IGST"]);
                    load.SECDEP = Convert.ToDouble(row["SECDEP"]);
                    load.JobCardNumber = row["JobCardNumber"].ToString();
                    // When called from getPayments, the Action is "add", so every returned row is
                    // kept.
                    if (payment.Action != "ApproveReject" || (payment.Action == "ApproveReject" && load.CanApproveRecord == 1))
                    {
                        paymentList.Add(load);
                    }

                }
                return paymentList;

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AdminExpensePaymentApiController", "error", ex);
                throw;
            }
        }
    }
}
