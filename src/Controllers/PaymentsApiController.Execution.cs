/*
 * Processes checker decisions on payments and turns approved payments into bank transfer queue
 * rows, all inside one Oracle transaction. ApproveReject loads the selected payments and asks the
 * workflow for each one's next stage. It sets each payment's status and final-stage flag, returns
 * the payment limit on rejection and records the workflow step. It then writes all payments back
 * as batched XML, calls ExecutionMethod on approval, and commits once at the end or rolls back on
 * any exception. checkEncrypted and checkDecrypted tell plain from encrypted values by trying to
 * decrypt. PostFile saves uploaded files only inside the configured BOD–EOD time window.
 */
using ExcelDataReader;
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Text;
using System.Web;
using Google.Apis.Services;
using Google.Apis.Auth.OAuth2;
using System.IO;
using System.Data.SqlClient;
using System.ServiceModel.Channels;
using System.Net.Http.Headers;
using System.Collections;
using static LMSBankApi.Services.CommanCls;
using ExcelDataReader.Log;

namespace LMSBankApi.Controllers
{
    public partial class PaymentsApiController : ApiController
    {
        /// <summary>
        /// Builds one main transfer row per executable payment, plus one TDS row for each payment
        /// with TDS, and inserts them all in one call. It uses the caller's connection and
        /// transaction, so it sees the statuses that ApproveReject has just written and is undone
        /// by the caller's rollback.
        /// </summary>
        public List<Payment> ExecutionMethod(string userId, string selectedIds, Payment payment, OracleConnection conn, OracleTransaction trans)
        {
            try
            {
                DAL.clsEncr encryptDecrypt = new DAL.clsEncr();

                payment.userId = userId;
                payment.Action = "Execute";
                // An empty selection is sent as "-1" instead of an empty string, the same mapping
                // ApproveReject applies before its own getPayments call.
                payment.filterIds = selectedIds == "" ? "-1" : selectedIds;
                // Payments are reloaded with Action "Execute" rather than reusing the caller's
                // list, so queueing follows the rows as the database now returns them.
                List<Payment> payments = getPayments(payment, conn, trans).payments;

                List<string> bankAccounts = payments.Where(i => i.DebitBankName == "SELSAVO BANK" && i.status == "").Select(k => encryptDecrypt.DecryptStringAES(k.DebitAccountNumber))
                    .Union(payments.Where(i => i.CreditBankName == "SELSAVO BANK" && i.status == "").Select(j => encryptDecrypt.DecryptStringAES(j.CreditAccountNumber))).Distinct().ToList();

                List<TransactionQueue> transactionQueues = new List<TransactionQueue>();
                // A single Random is created before the loop so that successive Next calls in the
                // same request give different values; new instances created in quick succession
                // can repeat their sequence.
                Random rand1 = new Random();

                // Only payments whose reloaded status is empty or "Approved" are queued; every
                // other status is skipped without a row.
                foreach (Payment payment1 in payments.Where(i => i.status == "" || i.status == "Approved"))
                {
                    // Stays empty when the payment has no TDS, so the main row then carries an
                    // empty tdsMatchId.
                    string tdsMatchIdID = "";
                    TransactionQueue transactionQueue = new TransactionQueue();
                    // The TDS row is added before the main row, and both share tdsMatchIdID so the
                    // two legs can be paired later. The TDS row debits the same account and
                    // credits the TDS account found for it.
                    if (payment1.TDS > 0)
                    {

                        int idNumber;
                        idNumber = rand1.Next(0, 9999);
                        // The id is a 17-digit local timestamp followed by an unpadded random
                        // value from 0 to 9998. For example, 42 appends "42" and 5000 appends
                        // "5000", so the id length varies.
                        tdsMatchIdID = DateTime.Now.ToString("yyyyMMddHHmmssfff") + idNumber.ToString();


                        // Only the first returned row is used. An empty table makes Rows[0] throw,
                        // and the exception reaches ApproveReject, which rolls back. A nonzero
                        // selectedChildId switches to the child lookup procedure.
                        DataTable dt = getTDSAccountDetails(encryptDecrypt.DecryptStringAES(payment1.DebitAccountNumber), payment.selectedChildId, conn, trans);
                        TransactionQueue transactionQueue2 = new TransactionQueue();
                        // The stored account number is decrypted with DecryptStringAES and
                        // re-encrypted with Encrypt. This moves it into the form that
                        // getTransactionQueueByTransactionId later reverses with Decrypt.
                        transactionQueue2.debitAcctNo = encryptDecrypt.Encrypt(encryptDecrypt.DecryptStringAES(payment1.DebitAccountNumber));
                        // The TDS account number, IFSC and name are copied exactly as the lookup
                        // returns them and are not passed through Encrypt.
                        transactionQueue2.creditAcctNo = dt.Rows[0]["accountnumber"].ToString();
                        transactionQueue2.txnAmount = payment1.TDS.ToString();
                        transactionQueue2.transParticular = payment1.PaymentsTrackingId.ToString() + "tds";
                        transactionQueue2.tranRemarks = "payments tds";
                        transactionQueue2.Remarks = payment1.Comments.ToString();
                        transactionQueue2.debitIfsc = payment1.DebitIFSC;
                        transactionQueue2.creditIfsc = dt.Rows[0]["ifsccode"].ToString();
                        transactionQueue2.debitAccName = encryptDecrypt.Encrypt(payment1.DebitACHName);
                        transactionQueue2.creditAccName = dt.Rows[0]["accountname"].ToString();
                        // The first four IFSC characters identify the bank. Equal prefixes give an
                        // internal "Fund Trans", anything else gives "NEFT": "ABCD0001234" against
                        // "ABCD0009876" is Fund Trans, against "WXYZ0001234" it is NEFT. An IFSC
                        // shorter than four characters makes Substring throw.
                        transactionQueue2.transactionMode = payment1.DebitIFSC.Substring(0, 4) == dt.Rows[0]["ifsccode"].ToString().Substring(0, 4) ? "Fund Trans" : "NEFT";
                        transactionQueue2.moduleName = "payments tds";
                        transactionQueue2.tdsMatchId = tdsMatchIdID;
                        transactionQueue2.isTds = 1;
                        transactionQueues.Add(transactionQueue2);
                    }

                    transactionQueue.debitAcctNo = encryptDecrypt.Encrypt(encryptDecrypt.DecryptStringAES(payment1.DebitAccountNumber));
                    transactionQueue.creditAcctNo = encryptDecrypt.Encrypt(encryptDecrypt.DecryptStringAES(payment1.CreditAccountNumber));
                    transactionQueue.txnAmount = payment1.Amount.ToString();
                    transactionQueue.transParticular = payment1.PaymentsTrackingId.ToString();
                    transactionQueue.tranRemarks = "payments";
                    transactionQueue.Remarks = payment1.Comments.ToString();
                    transactionQueue.debitIfsc = payment1.DebitIFSC;
                    transactionQueue.creditIfsc = payment1.CreditIFSC;
                    transactionQueue.debitAccName = encryptDecrypt.Encrypt(payment1.DebitACHName);
                    // The credit name may arrive plain or already encrypted; checkEncrypted
                    // encrypts it only when it does not already decrypt.
                    transactionQueue.creditAccName = checkEncrypted(payment1.CreditACHName);
                    transactionQueue.creditAccCode = payment1.CreditACHCode;
                    transactionQueue.creditAccAddress = encryptDecrypt.Encrypt(payment1.CrdeitACHAddress);
                    // An empty email stays empty rather than being encrypted; otherwise it is
                    // converted from the AES form to the Encrypt form. Both mobile fields below
                    // follow the same rule.
                    transactionQueue.creditAccEmailId = payment1.CreditACHEmailId == "" ? payment1.CreditACHEmailId : encryptDecrypt.Encrypt(encryptDecrypt.DecryptStringAES(payment1.CreditACHEmailId));
                    transactionQueue.transactionMode = payment1.DebitIFSC.Substring(0, 4) == payment1.CreditIFSC.Substring(0, 4) ? "Fund Trans" : "NEFT";
                    transactionQueue.debitAccMobile = payment1.DebitACHMobile == "" ? payment1.DebitACHMobile : encryptDecrypt.Encrypt(encryptDecrypt.DecryptStringAES(payment1.DebitACHMobile));
                    transactionQueue.mmid = payment1.MMID;
                    transactionQueue.creditAccMobile = payment1.CreditACHMobile == "" ? payment1.CreditACHMobile : encryptDecrypt.Encrypt(encryptDecrypt.DecryptStringAES(payment1.CreditACHMobile));
                    transactionQueue.solId = payment1.solId;
                    transactionQueue.creditsolId = payment1.creditsolId;
                    transactionQueue.moduleName = "payments";
                    transactionQueue.tdsMatchId = tdsMatchIdID;
                    transactionQueue.isTds = 0;
                    transactionQueues.Add(transactionQueue);
                }
                // All rows, TDS and main legs, go in a single insert under the caller's
                // transaction, so nothing is queued unless the whole loop succeeded.
                CommanCls.InsertIntoTransactionQueue(transactionQueues, conn, trans);
                return payments;
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown so that ApproveReject's catch can roll back the
                // whole approval.
                CommanCls.logerrors("PaymentsApiController", "FT", ex);
                throw;
            }
        }

        /// <summary>
        /// Reads the queue rows for one queue id back into transfer requests, with p_istds passed
        /// through to the procedure. Unlike the other data calls here it takes no connection or
        /// transaction and goes through GetDataTable.
        /// </summary>
        public List<FundTransferRequest> getTransactionQueueByTransactionId(int Id,int istds)
        {
            CommanCls.informationLog("PaymentsApiController", "getTransactionQueueByTransactionId", "Get Transaction Queue by Transaction Id", "Step 1");
            DAL.clsEncr encryptDecrypt = new DAL.clsEncr();
            OracleCommand cmd = new OracleCommand();
            var parameter = cmd.Parameters.Add("p_transactionqueueId", OracleDbType.Int32);
            parameter.Value = Id;
            var parameter7 = cmd.Parameters.Add("p_istds", OracleDbType.Int32);
            parameter7.Value = istds;
            // The procedure returns its rows through this output ref cursor, which GetDataTable
            // turns into the table.
            var parameter4 = cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor);
            parameter4.Direction = ParameterDirection.Output;
            CommanCls.informationLog("PaymentsApiController", "getTransactionQueueByTransactionId", "SP GETTRANSACTIONQUEUEBYTRANID exe", "Step 2");
            DataTable dt = DAL.ClsOracleDataBase.GetDataTable("GETTRANSACTIONQUEUEBYTRANID", cmd);

            List<FundTransferRequest> fundTransferRequests = new List<FundTransferRequest>();

            foreach (DataRow dr in dt.Rows)
            {
                FundTransferRequest fundTransferRequest = new FundTransferRequest();
                // Account numbers and names are decrypted with Decrypt, the counterpart of the
                // Encrypt form written by ExecutionMethod.
                fundTransferRequest.debitAcctNo = encryptDecrypt.Decrypt(dr["debitAcctNo"].ToString());
                fundTransferRequest.creditAcctNo = encryptDecrypt.Decrypt(dr["creditAcctNo"].ToString());
                fundTransferRequest.txnAmount = dr["txnAmount"].ToString();
                fundTransferRequest.refNo = dr["refNo"].ToString();
                fundTransferRequest.transParticular = dr["transParticular"].ToString();
                fundTransferRequest.tranRemarks = dr["tranRemarks"].ToString();
                fundTransferRequest.creditIfsc = dr["creditIfsc"].ToString();
                fundTransferRequest.debitIfsc = dr["debitIfsc"].ToString();
                fundTransferRequest.tranId = dr["tranId"].ToString();
                fundTransferRequest.stanId = dr["stanid"].ToString();
                fundTransferRequest.debitSolId = dr["solId"].ToString();
                // tran_Type and transactionMode both come from the transactionMode column, and
                // refNo feeds both refNo and refNumber; moduleName is fixed to "cb" whatever the
                // stored module was.
                fundTransferRequest.tran_Type = dr["transactionMode"].ToString();
                fundTransferRequest.creditAccName = encryptDecrypt.Decrypt(dr["creditAccName"].ToString());
                fundTransferRequest.debitAccName = encryptDecrypt.Decrypt(dr["debitAccName"].ToString());
                fundTransferRequest.timestamp = dr["timestamp"].ToString();
                fundTransferRequest.TransactionQueueId = dr["TransactionQueueId"].ToString();
                fundTransferRequest.transactionMode = dr["transactionMode"].ToString();
                fundTransferRequest.status = dr["status"].ToString();
                fundTransferRequest.batchId = dr["batchId"].ToString();
                fundTransferRequest.moduleName = "cb";
                fundTransferRequest.refNumber = dr["refNo"].ToString();
                fundTransferRequests.Add(fundTransferRequest);
            }
            CommanCls.informationLog("PaymentsApiController", "getTransactionQueueByTransactionId", "Successfully Get Transaction Queue by Transaction Id", "Step 3 End");
            return fundTransferRequests;
        }

        /// <summary>
        /// Opens its own connection and transaction; limit adjustments, workflow updates, payment
        /// updates and queue inserts all share it, so they commit together or roll back together.
        /// </summary>
        [HttpPost]
        [Route("ApproveReject")]
        public IHttpActionResult ApproveReject(string userId, string selectedIds, string approveReject, Payment payment)
        {
            using (var conn = new OracleConnection(ClsOracleDataBase.getConnectionString()))
            {
                conn.Open();
                OracleTransaction trans = conn.BeginTransaction();

                try
                {
                    CommanCls.informationLog("PaymentsApiController", "ApproveReject", "Approve Reject by Checker", "Step 1");
                    DAL.clsEncr encryptDecrypt = new DAL.clsEncr();
                    int lastWFStageNum = 0;
                    payment.userId = userId;
                    payment.Action = "ApproveReject";
                    payment.filterIds = selectedIds == "" ? "-1" : selectedIds;

                    // Read once from the request payment and copied to each rejected item.
                    string rejectionRemark = payment.RejectionRemarks;

                    string moduleTask = "Payments";

                    CommanCls.PaymentLog("PaymentsApiController", "ApproveReject", $"Approve Reject by Checker 1 " , "810");

                    List<Payment> payments = getPayments(payment, conn, trans).payments;

                    CommanCls.PaymentLog("PaymentsApiController", "ApproveReject", $"getPayments called 2", "812");

                    // When no payments match, an empty list is returned and nothing is committed.
                    if (payments.Count() != 0)
                    {
                        CommanCls.PaymentLog("PaymentsApiController", "ApproveReject", $"payments.Count() 3", "815");
                        foreach (Payment ItemPayment in payments)
                        {
                            CommanCls.PaymentLog("PaymentsApiController", "ApproveReject", $"GetNextWorkflowDetailsForPaymentApproval 4", "819");
                            // The workflow lookup gets no connection or transaction, and only the
                            // first row of its result is used for each payment.
                            DataTable dtBDOWorkFlowDetails = CommanCls.GetNextWorkflowDetailsForPaymentApproval(ItemPayment.PaymentsTrackingId, moduleTask, approveReject);
                            CommanCls.PaymentLog("PaymentsApiController", "ApproveReject", $"GetNextWorkflowDetailsForPaymentApproval 5", "821");
                            lastWFStageNum = Convert.ToInt32(dtBDOWorkFlowDetails.Rows[0]["LastWorkflowStageNumber"].ToString());
                            int workFlowStageNumber = Convert.ToInt32(dtBDOWorkFlowDetails.Rows[0]["workFlowStageNumber"].ToString());
                            int workFlowConfigId = Convert.ToInt32(dtBDOWorkFlowDetails.Rows[0]["workflowConfigId"].ToString());

                            CommanCls.PaymentLog("PaymentsApiController", "ApproveReject", $"GetNextWorkflowDetailsForPaymentApproval 5.1", "826");
                            // The payment's new status is the name of the workflow stage returned
                            // for this decision.
                            ItemPayment.status = dtBDOWorkFlowDetails.Rows[0]["workFlowStageName"].ToString();
                            // A payment counts as finally decided when its stage is the last stage
                            // or stage 0. With a last stage of 3, stage 3 gives 1, stage 2 gives
                            // 0, and stage 0 gives 1.
                            ItemPayment.ApprovedRejected = (lastWFStageNum == workFlowStageNumber || workFlowStageNumber == 0) ? 1 : 0;
                            payment.lastActionBy = userId;
                            CommanCls.PaymentLog("PaymentsApiController", "ApproveReject", $"GetNextWorkflowDetailsForPaymentApproval 5", "831");
                            // Rejection is matched ignoring case, so "r" also counts, while the
                            // execution step below runs only for exactly "A".
                            if (approveReject.Equals("R", StringComparison.OrdinalIgnoreCase))
                            {
                                CommanCls.PaymentLog("PaymentsApiController", "ApproveReject", $"approveReject.Equals(R, StringComparison.OrdinalIgnoreCase) 5.1", "836");
                                ItemPayment.RejectionRemarks = rejectionRemark;
                                // On rejection, the amount plus TDS is credited back to the acting
                                // user's limit. For example, Amount 1000 and TDS 100 return 1100.
                                // The user id is decrypted with DecryptStringAES from
                                // payment.userId, which was set from userId above.
                                adjustPaymentLimit(Convert.ToInt32(encryptDecrypt.DecryptStringAES(payment.userId)), ItemPayment.PaymentsTrackingId, "Credit", ItemPayment.Amount + ItemPayment.TDS, conn, trans);
                                CommanCls.PaymentLog("PaymentsApiController", "ApproveReject", $"adjustPaymentLimit 5.2", "840");
                            }
                            CommanCls.PaymentLog("PaymentsApiController", "ApproveReject", $"before UpdateWorkflowAfterPaymentStatusChange 6", "842");
                            // Records this decision in the workflow under the same transaction,
                            // using the workflowConfigId read for this payment.
                            CommanCls.UpdateWorkflowAfterPaymentStatusChange(ItemPayment.PaymentsTrackingId, moduleTask, approveReject, workFlowConfigId, Convert.ToInt32(encryptDecrypt.DecryptStringAES(userId)), conn, trans);
                            CommanCls.PaymentLog("PaymentsApiController", "ApproveReject", $"after UpdateWorkflowAfterPaymentStatusChange 6.1", "846");
                        }
                        CommanCls.PaymentLog("PaymentsApiController", "ApproveReject", $"before updatePayments 7", "849");
                        // All new statuses are written in batched XML before ExecutionMethod runs.
                        // ExecutionMethod then reloads the payments on the same transaction and
                        // queues them by the status it reads back.
                        updatePayments(payments, userId, conn, trans);
                        CommanCls.PaymentLog("PaymentsApiController", "ApproveReject", $"after updatePayments 7.1", "851");
                        if (approveReject == "A")
                        {
                            // Only an exact "A" queues transfers; the returned list is not used,
                            // and the response carries the payments as updated in this loop.
                            ExecutionMethod(userId, selectedIds, payment, conn, trans);
                        }

                        CommanCls.PaymentLog("PaymentsApiController", "ApproveReject", $"after ExecutionMethod 8", "856");

                        // The single commit point. Any exception before it reaches the catch,
                        // which rolls back every write made above.
                        trans.Commit();
                        CommanCls.informationLog("PaymentsApiController", "ApproveReject", "Retrun payment list after approve", "Step 2a End");
                        return Ok(payments);
                    }
                    else
                    {
                        CommanCls.informationLog("PaymentsApiController", "ApproveReject", "Retrun payment list Reject", "Step 2b End");
                        CommanCls.PaymentLog("PaymentsApiController", "ApproveReject", $"step 9", "865");
                        return Ok(new List<Payment>());
                    }
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    CommanCls.PaymentLog("PaymentsApiController", "ApproveReject", $"exception", "873");
                    CommanCls.logerrors("PaymentsApiController", "ApproveReject - Error ", ex);
                    throw;
                }
                finally
                {
                    // The connection is also disposed by the using block; closing here runs even
                    // when the exception is rethrown.
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Runs the limit procedure within the caller's transaction. The user id, record id,
        /// direction and amount are all bound as Clob parameters, and ApproveReject calls it with
        /// "Credit" to return a rejected payment's amount plus TDS.
        /// </summary>
        public void adjustPaymentLimit(int userid, long recordid, string debitCredit, double amount, OracleConnection conn, OracleTransaction tran)
        {
            try
            {
                CommanCls.informationLog("PaymentsApiController", "adjustPaymentLimit", "Ajust Payment Limit", "Step 1");
                OracleCommand cmd = new OracleCommand();
                var parameter = cmd.Parameters.Add("p_userid", OracleDbType.Clob);
                parameter.Value = userid;
                var parameter2 = cmd.Parameters.Add("p_pid", OracleDbType.Clob);
                parameter2.Value = recordid;
                var parameter3 = cmd.Parameters.Add("p_debitcredit", OracleDbType.Clob);
                parameter3.Value = debitCredit;
                var parameter4 = cmd.Parameters.Add("p_amount", OracleDbType.Clob);
                parameter4.Value = amount;
                CommanCls.informationLog("PaymentsApiController", "adjustPaymentLimit", "SP adjustLimitPayments Exe", "Step 2 End");
                ClsOracleDataBase.ExecuteNonQueryTransaction("adjustLimitPayments", cmd,conn,tran);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("adjustPaymentLimit", "", ex);
                throw;
            }
        }

        /// <summary>
        /// Looks up the TDS account for a debit account within the caller's transaction. A childId
        /// of 0 calls getTDSAccountDetails with the account and cursor only; any other value adds
        /// p_childUlbId and calls GETCHILDTDSACCOUNTDETAILS.
        /// </summary>
        public DataTable getTDSAccountDetails(string accountnumber,int chidlId, OracleConnection conn, OracleTransaction trans)
        {
            try
            {
                CommanCls.informationLog("PaymentsApiController", "getTDSAccountDetails", "Get TDS Account Details", "Step 1");
                OracleCommand cmd = new OracleCommand();
                var parameter = cmd.Parameters.Add("p_accountnumber", OracleDbType.Varchar2);
                // The caller passes a decrypted number, so checkEncrypted turns it into the
                // Encrypt form before it is sent; an already-encrypted value would pass unchanged.
                parameter.Value = checkEncrypted(accountnumber);
                if (chidlId != 0)
                {
                    var parameter2 = cmd.Parameters.Add("p_childUlbId ", OracleDbType.Int32);
                    parameter2.Value = chidlId;
                }
                var parameter1 = cmd.Parameters.Add("p_Cursor", OracleDbType.RefCursor);
                parameter1.Direction = ParameterDirection.Output;
                CommanCls.informationLog("PaymentsApiController", "getTDSAccountDetails", "SP getTDSAccountDetails Exe", "Step 2 End");
                DataTable dt = ClsOracleDataBase.GetTransactionDataTable(chidlId == 0 ? "getTDSAccountDetails" : "GETCHILDTDSACCOUNTDETAILS", cmd, conn, trans);
                return dt;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("adjustPaymentLimit", "", ex);
                throw;
            }
        }

        /// <summary>
        /// Treats a value as already encrypted when Decrypt succeeds and returns it unchanged,
        /// discarding the decrypted result. When Decrypt throws any exception, it returns Encrypt
        /// of the input. Plain text that happens to decrypt without error is therefore passed
        /// through as if encrypted.
        /// </summary>
        public string checkEncrypted(string data)
        {
            DAL.clsEncr encryptDecrypt = new DAL.clsEncr();
            try
            {
                string decryptDAULoan = encryptDecrypt.Decrypt(data);
                return data;
            }
            catch
            {
                return encryptDecrypt.Encrypt(data);
            }
        }

        /// <summary>
        /// The inverse test: returns the decrypted value when Decrypt succeeds, and the input
        /// unchanged when it throws.
        /// </summary>
        public string checkDecrypted(string data)
        {
            try
            {
                DAL.clsEncr encryptDecrypt = new DAL.clsEncr();
                return encryptDecrypt.Decrypt(data);
            }
            catch
            {
                return data;
            }

        }

        /// <summary>
        /// Sends workflow entries as XML in batches of up to 1000 and merges every batch's result
        /// into one table. Action "appRej" calls approveRejectWorkflow and "get" calls
        /// GetWorkFlowStatus. An empty list makes no call and returns an empty table.
        /// </summary>
        public DataTable getApproveRejectWorkflow(List<approveRejectWorkflow> appRejWorkflow, string Action, OracleConnection conn, OracleTransaction tran)
        {
            try
            {
                CommanCls.informationLog("PaymentsApiController", "getApproveRejectWorkflow", "Get Approve Reject Workflow", "Step 1");
                DataTable dt = new DataTable();
                StringBuilder commands = new StringBuilder();
                commands.Append("<rows>");
                OracleCommand cmd = new OracleCommand();
                var i = 0;
                foreach (var Item in appRejWorkflow)
                {
                    i += 1;

                    // A modulePrimaryKey of 0 leaves out the modulePrimaryKey element for that row
                    // instead of sending 0.
                    commands.Append("<xmldata> <moduleName>" + Item.moduleName + "</moduleName>" + (Item.modulePrimaryKey == 0 ? "" : "<modulePrimaryKey>" + Item.modulePrimaryKey.ToString() + "</modulePrimaryKey>") + "<userId>" + Item.userId.ToString() + "</userId><aproveReject>" + Item.aproveReject + "</aproveReject><customerId>" + Item.customerId.ToString() + "</customerId></xmldata>");

                    // A batch is flushed every 1000 items and at the last item. For 2500 items the
                    // calls happen at 1000, 2000 and 2500, three in all; for exactly 1000 there is
                    // one call, since both tests hold at once.
                    if (i % 1000 == 0 || i == appRejWorkflow.Count)
                    {
                        commands.Append("</rows>");

                        cmd = new OracleCommand();
                        var parameter = cmd.Parameters.Add("p_xmlData", OracleDbType.Clob);
                        parameter.Value = commands.ToString();
                        CommanCls.informationLog("PaymentsApiController", "getApproveRejectWorkflow", "SP approveRejectWorkflow  OR GetWorkFlowStatus Exe", "Step 2");
                        dt.Merge(ClsOracleDataBase.GetTransactionDataTable(Action == "appRej" ? "approveRejectWorkflow" : Action == "get" ? "GetWorkFlowStatus" : "", cmd, conn, tran));
                        // A new builder with the opening tag starts the next batch, so each call
                        // receives a complete rows document.
                        commands = new StringBuilder();
                        commands.Append("<rows>");
                    }
                }
                CommanCls.informationLog("PaymentsApiController", "getApproveRejectWorkflow", "Successfully Get Approve Reject Workflow", "Step 3 End");
                return dt;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "GetAcccountList", ex);
                throw;
            }
        }

        /// <summary>
        /// Writes payments back through UPDATEPAYMENTSTRACKING in the caller's transaction, as XML
        /// batches of up to 1000 rows using the same flush rule as getApproveRejectWorkflow. The
        /// payment's userId and the acting UserId are both decrypted with DecryptStringAES before
        /// they go into the XML.
        /// </summary>
        public void updatePayments(List<Payment> payments, string UserId, OracleConnection conn, OracleTransaction tran)
        {
            try
            {
                CommanCls.informationLog("PaymentsApiController", "updatePayments", "Start Update payments and store in XML Data", "Step 1");
                double IntrestOnSweep = Convert.ToDouble(ConfigurationManager.AppSettings["IntrestOnSweep"]);
                DAL.clsEncr encryptDecrypt = new DAL.clsEncr();
                StringBuilder commands = new StringBuilder();
                commands.Append("<rows>");
                OracleCommand cmd = new OracleCommand();
                var i = 0;
                foreach (var Item in payments)
                {
                    i += 1;

                    // Free-text fields are passed through SecurityElement.Escape, so comments,
                    // credit names, addresses and rejection remarks cannot break the XML; for
                    // example "A & B" becomes "A &amp; B". The other fields are inserted as they
                    // are.
                    commands.Append("<xmldata> <PaymentsTrackingId>" + Item.PaymentsTrackingId.ToString() + "</PaymentsTrackingId>" +
                        "<DebitAccountId>" + Item.DebitAccountId.ToString() + "</DebitAccountId>" +
                        "<CreditAccountId>" + Item.CreditAccountId.ToString() + "</CreditAccountId><Amount>" + Item.Amount.ToString() + "</Amount>" +
                        "<Comments>" + System.Security.SecurityElement.Escape(Item.Comments) + "</Comments><StructureId>" + Item.StructureId.ToString() + "</StructureId>" +
                        "<Status>" + Item.status + "</Status><RefNumber>" + Item.refNumber + "</RefNumber>"+
                        "<BeforeBalDA>" + Item.BeforeBalDA.ToString() + "</BeforeBalDA>" +
                        "<AfterBalDA>" + Item.AfterBalDA.ToString() + "</AfterBalDA>" +
                        "<BeforeBalCA>" + Item.BeforeBalCA.ToString() + "</BeforeBalCA>" +
                        "<AfterBalCA>" + Item.AfterBalCA.ToString() + "</AfterBalCA>" +
                        "<isExecuted>" + Item.isExecuted.ToString() + "</isExecuted>" +
                        "<batchId>" + Item.batchId.ToString() + "</batchId>" +
                        "<userId>" + encryptDecrypt.DecryptStringAES(Item.userId) + "</userId>" +
                        "<addhoqCrditAcIFSC>" + Item.CreditIFSC + "</addhoqCrditAcIFSC>" +
                        "<addhoqCrditAcName>" + System.Security.SecurityElement.Escape(Item.CreditACHName) + "</addhoqCrditAcName>" +
                        "<addhoqCrditAcCode>" + Item.CreditACHCode + "</addhoqCrditAcCode>" +
                        "<addhoqCrditAcAddress>" + System.Security.SecurityElement.Escape(Item.CrdeitACHAddress) + "</addhoqCrditAcAddress>" +
                        "<addhoqCrditAcEmailID>" + Item.CreditACHEmailId + "</addhoqCrditAcEmailID>" +
                        "<approvedRejected>" + Item.ApprovedRejected.ToString() + "</approvedRejected>" +
                        "<RejectionRemark>" + System.Security.SecurityElement.Escape(Item.RejectionRemarks) + "</RejectionRemark>" +
                        "<UpdatedBy>" + encryptDecrypt.DecryptStringAES(UserId) + "</UpdatedBy></xmldata>");

                    // With 1001 payments the first call carries 1000 rows and the second carries
                    // the last one; the procedure's result table is not read.
                    if (i % 1000 == 0 || i == payments.Count)
                    {
                        commands.Append("</rows>");

                        cmd = new OracleCommand();
                        var parameter = cmd.Parameters.Add("p_xmlData", OracleDbType.Clob);
                        parameter.Value = commands.ToString();
                        CommanCls.informationLog("PaymentsApiController", "updatePayments", "SP UPDATEPAYMENTSTRACKING Exe", "Step 2 End");
                        ClsOracleDataBase.GetTransactionDataTable("UPDATEPAYMENTSTRACKING", cmd, conn, tran);

                        commands = new StringBuilder();
                        commands.Append("<rows>");
                    }
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "GetAcccountList", ex);
                throw;
            }
        }

        /// <summary>
        /// Saves uploaded files into the processing folder and returns the last saved name. It
        /// returns null when no file is saved, and returns a message string instead of throwing on
        /// error.
        /// </summary>
        [HttpPost]
        [Route("PostFile")]
        public string PostFile()
        {
            try
            {
                CommanCls.informationLog("PaymentsApiController", "PostFile", "Starts execution of the PostFile function ", "Step 1");
                string ProcessingSourceFolder = System.Configuration.ConfigurationManager.AppSettings["ProcessingSourceFolder"];
                string fileName = null;

                // Getting BOD EOD File Upload TimeSpan 

                BODEODConfigMasterOrclBAL bODEODConfigMaster = new BODEODConfigMasterOrclBAL();

                BODNEODConfigMasterModel bODEOD = bODEODConfigMaster.GetBODNEODConfigData();

                // When no BOD/EOD configuration is returned, uploads are allowed at any time.
                if (bODEOD != null)
                {
                    // With BOD 09:00 and EOD 18:00, a request at 08:59 or 18:01 is refused, while
                    // one at exactly 09:00 or 18:00 passes because both comparisons are strict.
                    TimeSpan BOD = TimeSpan.Parse(bODEOD.BOD);
                    TimeSpan EOD = TimeSpan.Parse(bODEOD.EOD);
                    TimeSpan currentTime = DateTime.Now.TimeOfDay;
                    //File Upload is not allowed before BOD and after EOD
                    if (currentTime < BOD || currentTime > EOD)
                    {
                        return "File upload is disabled between BOD and EOD time.";
                    }
                }
                // End Getting BOD EOD File Upload TimeSpan 

                var httpRequest = HttpContext.Current.Request;
                // A request with no files skips the loop and returns null.
                if (httpRequest.Files.Count > 0)
                {
                    var docfiles = new List<string>();
                    foreach (string file in httpRequest.Files)
                    {
                        var postedFile = httpRequest.Files[file];
                        var fileName1 = Path.GetFileNameWithoutExtension(postedFile.FileName);
                        var extension = Path.GetExtension(postedFile.FileName);
                        // Files whose extension IsServerExecutable flags are skipped silently:
                        // they are not saved, logged or reported to the caller.
                        if (CommanCls.IsServerExecutable(extension))
                        {
                            continue;
                        }
                        // "report.xlsx" becomes "report_<new guid>_dd-MM-yyyy.xlsx" using the
                        // local date; the guid keeps same-named uploads from overwriting each
                        // other. The folder is joined by plain concatenation, so its setting must
                        // end with a path separator.
                        var fileName2 = (fileName1 + "_" + Guid.NewGuid().ToString() + "_" + DateTime.Now.ToString("dd-MM-yyyy") + extension);
                        var filePath = ProcessingSourceFolder + fileName2;
                        postedFile.SaveAs(filePath);
                        docfiles.Add(filePath);
                        // Overwritten on each saved file, so with several uploads only the last
                        // saved name is returned.
                        fileName = fileName2;

                        // start logging
                       
                        string savedFileName = fileName2;
                        int fileSize = postedFile.ContentLength;
                        string fileType = postedFile.ContentType;

                        // The log time is UTC, while the date in the saved file name uses local
                        // time.
                        string uploadTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                        string uploaderIp = HttpContext.Current?.Request?.UserHostAddress;

                        // Try to get IP from X-Forwarded-For if user is behind a proxy/load balancer
                        string forwardedFor = HttpContext.Current?.Request?.Headers["X-Forwarded-For"];
                        if (!string.IsNullOrEmpty(forwardedFor))
                        {
                            // The forwarded header overrides the direct address, and its first
                            // comma-separated entry is used without trimming.
                            uploaderIp = forwardedFor.Split(',').FirstOrDefault(); // first IP is the original client
                        }
                        // Anything other than an authenticated identity is logged as "Anonymous".
                        string uploadedBy =
                        HttpContext.Current.User?.Identity?.IsAuthenticated == true
                        ? HttpContext.Current.User.Identity.Name
                        : "Anonymous";

                        string info = $"File Uploaded | Name: {savedFileName} | Original Name: {fileName1} | Size: {fileSize} bytes | " +
                          $"Type: {fileType} | Uploaded At: {uploadTime} | IP Address: {uploaderIp} | Uploaded By: {uploadedBy}";

                        CommanCls.informationLog("PaymentsApiController", "PostFile", $"{info}", "1102");
                    }
                  
                }
                return fileName;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "PostFile", ex);
                // Any failure, including a file save error, is logged and returned as this fixed
                // text, so callers must compare the result string instead of catching an
                // exception.
                return "Something went wrong";
            }
        }
    }
}
