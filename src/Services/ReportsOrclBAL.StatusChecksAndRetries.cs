/*
 * Checks and retries queued fund transfers and reads back stored transaction status text for
 * display. The worker methods decrypt an AES-encrypted Id with clsEncr and load queue rows through
 * a new PaymentsServices. Each row is then sent to fundTransferStatusCheck (status checks) or
 * fundTransfer (retries), and every response is written back with the matching update call. The
 * string returned is the last row's result. The GetTransactionReport methods pick a worker from
 * the module name. The lookup methods read the first row of a stored-procedure cursor through
 * ClsOracleDataBase. Failures are logged through CommanCls and rethrown, except in
 * isUlbTransactionPending and the detailed-message step, which absorb them.
 */
using LMSBankApi.DAL;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Oracle.ManagedDataAccess.Client;
using PostingSchedular;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace LMSBankApi.Services
{
    public partial class ReportsOrclBAL
    {
        /// <summary>
        /// Re-queries the transfer status of every admin-expense queue row for the decrypted Id and
        /// persists each answer. Conversion follows Convert.ToInt32: a null decryption result
        /// becomes 0, while empty or non-numeric text throws a FormatException that the catch logs
        /// and rethrows. When the getter returns no rows, the method returns "" and skips the
        /// completion log.
        /// </summary>
        public string AdminExpenseCheckStatusPosting(string Id, int istds)
        {
            try
            {
                clsEncr encr = new clsEncr();
                // Id is reassigned to its decrypted text, and everything below works on that value
                // rather than on the caller's encrypted string.
                Id = encr.DecryptStringAES(Id);
                PaymentsServices payServices = new PaymentsServices();
                string Result = "";
                // The ?? "0" turns a null Id into query id 0, so the getter still runs and simply
                // returns whatever rows match 0.
                List<FundTransferRequest> TransactionQueueData = payServices.getAdminExpTransactionQueueStatusCheck(Convert.ToInt32(Id ?? "0"), istds);
                CommanCls.logerrors("ReportsOrclBAL", "AdminExpenseCheckStatusPosting", "Status Check Running");
                if (TransactionQueueData.Count > 0)
                {
                    foreach (FundTransferRequest TransactionQueue in TransactionQueueData)
                    {
                        // This asks about an existing transfer instead of sending one again; the
                        // retry methods below call fundTransfer on the same kind of row.
                        FundTranResponse RespObj = payServices.fundTransferStatusCheck(TransactionQueue);
                        // Each response is stored before the next row is checked, so rows already
                        // processed keep their update if a later row throws. Every status-check
                        // method here passes 2 in this position, and every retry method passes 1.
                        payServices.updateAdminExpTransactionQueue(TransactionQueue.TransactionQueueId, RespObj.apiblob, RespObj.apirequestblob, RespObj.status, RespObj.transactionStatus, RespObj.refNo, TransactionQueue.transactionMode, 2, RespObj.UtrRefNo, RespObj.TranRefNo);
                        // Result is overwritten on each pass, so only the last row decides the
                        // return value. Example: if the first row answers status "A" and the
                        // second answers a transactionStatus containing "Invalid User Reference
                        // Number", that whole transactionStatus text is returned; in the reverse
                        // order, "A" is returned.
                        if (RespObj.transactionStatus.Contains("Invalid User Reference Number"))
                        {
                            Result = RespObj.transactionStatus;
                        }
                        else
                        {
                            Result = RespObj.status;
                        }
                    }
                    CommanCls.logerrors("ReportsOrclBAL", "AdminExpenseCheckStatusPosting", "Status Check Completed");
                    return Result;
                }
                return "";
            }
            catch (Exception ex)
            {
                // The exception is logged here, and "throw;" then passes it on with its original
                // stack trace, so callers still see the failure.
                CommanCls.logerrors("ReportsOrclBAL", "AdminExpenseCheckStatusPosting", ex);
                throw;
            }
        }

        /// <summary>
        /// Same flow as AdminExpenseCheckStatusPosting, except that the rows come from
        /// getAdminExpTransactionQueueStatusCheckByTransactionId. The responses still go to
        /// updateAdminExpTransactionQueue.
        /// </summary>
        public string AdminExpenseCheckStatusPostingByTransactionId(string Id, int istds)
        {
            try
            {
                clsEncr encr = new clsEncr();
                Id = encr.DecryptStringAES(Id);
                PaymentsServices payServices = new PaymentsServices();
                string Result = "";
                // The decrypted Id is passed to the by-transaction-id getter. This is the
                // admin-expense worker that GetTransactionReportCheckStatusPosting routes to.
                List<FundTransferRequest> TransactionQueueData = payServices.getAdminExpTransactionQueueStatusCheckByTransactionId(Convert.ToInt32(Id ?? "0"), istds);
                CommanCls.logerrors("ReportsOrclBAL", "AdminExpenseCheckStatusPostingByTransactionId", "Status Check Running");
                if (TransactionQueueData.Count > 0)
                {
                    foreach (FundTransferRequest TransactionQueue in TransactionQueueData)
                    {
                        FundTranResponse RespObj = payServices.fundTransferStatusCheck(TransactionQueue);
                        payServices.updateAdminExpTransactionQueue(TransactionQueue.TransactionQueueId, RespObj.apiblob, RespObj.apirequestblob, RespObj.status, RespObj.transactionStatus, RespObj.refNo, TransactionQueue.transactionMode, 2, RespObj.UtrRefNo, RespObj.TranRefNo);
                        // As in the other status checks, the "Invalid User Reference Number" text
                        // takes priority over status only for the row being processed. A later row
                        // replaces it again.
                        if (RespObj.transactionStatus.Contains("Invalid User Reference Number"))
                        {
                            Result = RespObj.transactionStatus;
                        }
                        else
                        {
                            Result = RespObj.status;
                        }
                    }
                    CommanCls.logerrors("ReportsOrclBAL", "AdminExpenseCheckStatusPostingByTransactionId", "Status Check Completed");
                    return Result;
                }
                return "";
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "AdminExpenseCheckStatusPostingByTransactionId", ex);
                throw;
            }
        }

        /// <summary>
        /// Status check for adjustment queue rows. Rows load through
        /// getAdjustmentTransactionQueueStatusCheckByTransactionId and answers are saved through
        /// updateAdjustmentTransactionQueue, with the same last-row-wins return as the
        /// admin-expense checks.
        /// </summary>
        public string AdjustmentCheckStatusPostingByTransactionId(string Id, int istds)
        {
            try
            {
                clsEncr encr = new clsEncr();
                Id = encr.DecryptStringAES(Id);
                PaymentsServices payServices = new PaymentsServices();
                string Result = "";
                List<FundTransferRequest> TransactionQueueData = payServices.getAdjustmentTransactionQueueStatusCheckByTransactionId(Convert.ToInt32(Id ?? "0"), istds);
                CommanCls.logerrors("ReportsOrclBAL", "AdjustmentCheckStatusPostingByTransactionId", "Status Check Running");
                if (TransactionQueueData.Count > 0)
                {
                    foreach (FundTransferRequest TransactionQueue in TransactionQueueData)
                    {
                        // Each row is queried on its own, in list order. One slow or failing call
                        // holds up or aborts the rest of the loop.
                        FundTranResponse RespObj = payServices.fundTransferStatusCheck(TransactionQueue);
                        payServices.updateAdjustmentTransactionQueue(TransactionQueue.TransactionQueueId, RespObj.apiblob, RespObj.apirequestblob, RespObj.status, RespObj.transactionStatus, RespObj.refNo, TransactionQueue.transactionMode, 2, RespObj.UtrRefNo, RespObj.TranRefNo);
                        if (RespObj.transactionStatus.Contains("Invalid User Reference Number"))
                        {
                            Result = RespObj.transactionStatus;
                        }
                        else
                        {
                            Result = RespObj.status;
                        }
                    }
                    CommanCls.logerrors("ReportsOrclBAL", "AdjustmentCheckStatusPostingByTransactionId", "Status Check Completed");
                    return Result;
                }
                return "";
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "AdjustmentCheckStatusPostingByTransactionId", ex);
                throw;
            }
        }

        /// <summary>
        /// AEO/IEC status check. istds is nullable here and is passed to the getter unchanged, so a
        /// null value reaches getAEONIECTransactionQueueStatusCheck as null.
        /// </summary>
        public string AeoAndIecCheckStatusPosting(string Id, int? istds)
        {
            try
            {
                clsEncr encr = new clsEncr();
                Id = encr.DecryptStringAES(Id);
                PaymentsServices payServices = new PaymentsServices();
                string Result = "";
                List<FundTransferRequest> TransactionQueueData = payServices.getAEONIECTransactionQueueStatusCheck(Convert.ToInt32(Id ?? "0"), istds);
                CommanCls.logerrors("ReportsOrclBAL", "AeoAndIecCheckStatusPosting", "Status Check Running");
                if (TransactionQueueData.Count > 0)
                {
                    foreach (FundTransferRequest TransactionQueue in TransactionQueueData)
                    {
                        FundTranResponse RespObj = payServices.fundTransferStatusCheck(TransactionQueue);
                        // Answers are written to the AEO/IEC queue through
                        // updateAEONIECTransactionQueue, with the same status-check code 2 as the
                        // other checks.
                        payServices.updateAEONIECTransactionQueue(TransactionQueue.TransactionQueueId, RespObj.apiblob, RespObj.apirequestblob, RespObj.status, RespObj.transactionStatus, RespObj.refNo, TransactionQueue.transactionMode, 2, RespObj.UtrRefNo, RespObj.TranRefNo);
                        if (RespObj.transactionStatus.Contains("Invalid User Reference Number"))
                        {
                            Result = RespObj.transactionStatus;
                        }
                        else
                        {
                            Result = RespObj.status;
                        }
                    }
                    // Completion is logged under the label "AeoAndIecStatusPosting" rather than
                    // this method's name, so a log search for one run needs both labels.
                    CommanCls.logerrors("ReportsOrclBAL", "AeoAndIecStatusPosting", "Status Check Completed");
                    return Result;
                }
                return "";
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "AeoAndIecCheckStatusPosting", ex);
                throw;
            }
        }

        /// <summary>
        /// By-transaction-id form of the AEO/IEC status check, the worker that
        /// GetTransactionReportCheckStatusPosting picks for "AANDOE And IEC". The nullable istds is
        /// forwarded unchanged, as in AeoAndIecCheckStatusPosting.
        /// </summary>
        public string AeoAndIecCheckStatusPostingByTransactionId(string Id, int? istds)
        {
            try
            {
                clsEncr encr = new clsEncr();
                Id = encr.DecryptStringAES(Id);
                PaymentsServices payServices = new PaymentsServices();
                string Result = "";
                List<FundTransferRequest> TransactionQueueData = payServices.getAEONIECTransactionQueueStatusCheckByTransactionId(Convert.ToInt32(Id ?? "0"), istds);
                CommanCls.logerrors("ReportsOrclBAL", "AeoAndIecCheckStatusPostingByTransactionId", "Status Check Running");
                if (TransactionQueueData.Count > 0)
                {
                    foreach (FundTransferRequest TransactionQueue in TransactionQueueData)
                    {
                        FundTranResponse RespObj = payServices.fundTransferStatusCheck(TransactionQueue);
                        payServices.updateAEONIECTransactionQueue(TransactionQueue.TransactionQueueId, RespObj.apiblob, RespObj.apirequestblob, RespObj.status, RespObj.transactionStatus, RespObj.refNo, TransactionQueue.transactionMode, 2, RespObj.UtrRefNo, RespObj.TranRefNo);
                        if (RespObj.transactionStatus.Contains("Invalid User Reference Number"))
                        {
                            Result = RespObj.transactionStatus;
                        }
                        else
                        {
                            Result = RespObj.status;
                        }
                    }
                    CommanCls.logerrors("ReportsOrclBAL", "AeoAndIecCheckStatusPostingByTransactionId", "Status Check Completed");
                    return Result;
                }
                return "";
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "AeoAndIecCheckStatusPostingByTransactionId", ex);
                throw;
            }
        }

        /// <summary>
        /// Runs the isUlbTransactionPending procedure for an account and id. It returns true only
        /// when the procedure's first row has a msg column that reads exactly "Not Found" after
        /// trimming, and false for any other text and for any failure.
        /// </summary>
        public bool isUlbTransactionPending(string acc, int id)
        {
            try
            {
                CommanCls.logerrors("checkulbTransaction", "checkulbTransaction acc", acc);
                // cmd is assigned without a declaration, so it is an instance member of the class
                // rather than a local. Calls on the same instance therefore reuse and replace one
                // command object.
                cmd = new OracleCommand();
                cmd.Parameters.Add(new OracleParameter("v_acc", OracleDbType.Varchar2)).Value = acc;
                cmd.Parameters.Add(new OracleParameter("v_Id", OracleDbType.Int32)).Value = id;
                // The procedure hands its rows back through this output ref cursor, and GetDataSet
                // turns the cursor into the table read below.
                cmd.Parameters.Add(new OracleParameter("v_Result", OracleDbType.RefCursor)).Direction = ParameterDirection.Output;
                CommanCls.informationLog("checkulbTransaction", "checkulbTransaction", " SP checkulbTransaction Exe", " 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("isUlbTransactionPending", cmd);
                // Only the first row of the first table is read. An empty result throws an index
                // error here, which the catch turns into false.
                string _res = ds.Tables[0].Rows[0]["msg"].ToString().Trim();
                CommanCls.logerrors("checkulbTransaction", "checkulbTransaction _res", _res);
                // The comparison is exact and case-sensitive after Trim. For example, " Not Found
                // " gives true, but "not found" gives false.
                return _res == "Not Found";

            }
            catch (Exception ex)
            {
                // Only the stack trace is logged, and the method answers false. To
                // RetryPostingSweep, a failed lookup therefore looks the same as a non-"Not Found"
                // answer and blocks the retry.
                CommanCls.logerrors("checkulbTransaction", "checkulbTransaction", ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Re-sends queued sweep transfers for the decrypted Id. It first asks
        /// isUlbTransactionPending about the first row's debit account, and retries nothing unless
        /// that check returns true.
        /// </summary>
        public string RetryPostingSweep(string Id)
        {
            try
            {
                clsEncr encr = new clsEncr();
                Id = encr.DecryptStringAES(Id);
                PaymentsServices payServices = new PaymentsServices();
                string Result = "";
                List<FundTransferRequest> TransactionQueueData = payServices.getTransactionQueueRetrySweep(Convert.ToInt32(Id ?? "0"));
                CommanCls.logerrors("ReportsOrclBAL", "RetryPostingSweep", "Retry Posting Running");

                // Only TransactionQueueData[0].debitAcctNo is checked, together with the decrypted
                // Id. Rows with other debit accounts are covered by that single answer. An empty
                // list skips the check and falls through to the "" return.
                if (TransactionQueueData.Count > 0 && !isUlbTransactionPending(TransactionQueueData[0].debitAcctNo, Convert.ToInt32(Id ?? "0")))
                {
                    // This fixed message is returned without calling fundTransfer, so no queue row
                    // is updated on this path.
                    return "Transaction foun with posting error";
                }

                if (TransactionQueueData.Count > 0)                {

                    foreach (FundTransferRequest TransactionQueue in TransactionQueueData)
                    {
                        CommanCls.logerrors("ReportsOrclBAL", "RetryPostingSweep", "Retry Posting New Ref No " + TransactionQueue.refNo);
                        // fundTransfer submits the row as a new transfer. The log line above
                        // records the refNo the row carries before sending.
                        FundTranResponse RespObj = payServices.fundTransfer(TransactionQueue);
                        // The sweep update takes fewer arguments than updateTransactionQueue, with
                        // no UtrRefNo or TranRefNo. The 1 marks this as a retry, as in the other
                        // retry methods.
                        payServices.updateTransactionQueueSweep(TransactionQueue.TransactionQueueId, RespObj.apiblob, RespObj.apirequestblob, RespObj.status, RespObj.transactionStatus, RespObj.refNo, TransactionQueue.transactionMode, 1);
                        Result = RespObj.status;
                    }
                    CommanCls.logerrors("ReportsOrclBAL", "RetryPostingSweep", "Retry Posting Completed");
                    return Result;
                }
                return "";
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "RetryPostingSweep", ex);
                throw;
            }
        }

        /// <summary>
        /// Re-sends every project-payment queue row that getTransactionQueue returns for the
        /// decrypted Id and istds. Each response is saved through updateTransactionQueue, and the
        /// last row's status is returned.
        /// </summary>
        public string RetryPosting(string Id, int istds)
        {
            try
            {
                clsEncr encr = new clsEncr();
                Id = encr.DecryptStringAES(Id);
                PaymentsServices payServices = new PaymentsServices();
                string Result = "";
                List<FundTransferRequest> TransactionQueueData = payServices.getTransactionQueue(Convert.ToInt32(Id ?? "0"), istds);
                CommanCls.logerrors("ReportsOrclBAL", "RetryPosting", "Retry Posting Running");
                if (TransactionQueueData.Count > 0)
                {
                    foreach (FundTransferRequest TransactionQueue in TransactionQueueData)
                    {
                        CommanCls.logerrors("ReportsOrclBAL", "RetryPosting", "Retry Posting New Ref No " + TransactionQueue.refNo);
                        // Rows are sent one at a time. If a call throws, the rows after it are
                        // neither sent nor updated, and the exception reaches the catch below.
                        FundTranResponse RespObj = payServices.fundTransfer(TransactionQueue);
                        payServices.updateTransactionQueue(TransactionQueue.TransactionQueueId, RespObj.apiblob, RespObj.apirequestblob, RespObj.status, RespObj.transactionStatus, RespObj.refNo, TransactionQueue.transactionMode, 1, RespObj.UtrRefNo, RespObj.TranRefNo);
                        Result = RespObj.status;
                    }
                    CommanCls.logerrors("ReportsOrclBAL", "RetryPosting", "Retry Posting Completed");
                    return Result;
                }
                return "";
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "RetryPosting", ex);
                throw;
            }
        }

        /// <summary>
        /// Project-payment retry keyed by transaction id. It first runs PROJECT_PAYMENT_RETRY with
        /// that id, then re-sends the queue rows returned by getTransactionQueueByTransactionId.
        /// </summary>
        public string RetryPostingByTransactionId(string Id, int istds)
        {
            try
            {
                clsEncr encr = new clsEncr();
                Id = encr.DecryptStringAES(Id);
                PaymentsServices payServices = new PaymentsServices();
                string Result = "";

                // A local command is used here, unlike the instance cmd in
                // isUlbTransactionPending. It carries only the p_transactionId input.
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add(new OracleParameter("p_transactionId", OracleDbType.Int32)).Value = Convert.ToInt32(Id ?? "0");
                // The procedure runs before the queue rows are read. Whatever it does to the
                // stored data is already in place when getTransactionQueueByTransactionId queries
                // them.
                DataTable dt = ClsOracleDataBase.GetDataTable("PROJECT_PAYMENT_RETRY", cmd, "");

                // Id is converted again here with the same null-to-0 rule used for the procedure
                // argument, so both calls receive the same number.
                List<FundTransferRequest> TransactionQueueData = payServices.getTransactionQueueByTransactionId(Convert.ToInt32(Id ?? "0"), istds);
                CommanCls.logerrors("ReportsOrclBAL", "RetryPostingByTransactionId", "Retry Posting Running");
                if (TransactionQueueData.Count > 0)
                {
                    foreach (FundTransferRequest TransactionQueue in TransactionQueueData)
                    {
                        CommanCls.logerrors("ReportsOrclBAL", "RetryPostingByTransactionId", "Retry Posting New Ref No " + TransactionQueue.refNo);
                        FundTranResponse RespObj = payServices.fundTransfer(TransactionQueue);
                        payServices.updateTransactionQueue(TransactionQueue.TransactionQueueId, RespObj.apiblob, RespObj.apirequestblob, RespObj.status, RespObj.transactionStatus, RespObj.refNo, TransactionQueue.transactionMode, 1, RespObj.UtrRefNo, RespObj.TranRefNo);
                        Result = RespObj.status;
                    }
                    CommanCls.logerrors("ReportsOrclBAL", "RetryPostingByTransactionId", "Retry Posting Completed");
                    return Result;
                }
                return "";
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "RetryPostingByTransactionId", ex);
                throw;
            }
        }

        /// <summary>
        /// Admin-expense retry. It runs ADMIN_PAYMENT_RETRY for the decrypted id, then re-sends the
        /// rows from getAdminExpTransactionQueue and stores each answer through
        /// updateAdminExpTransactionQueue.
        /// </summary>
        public string AdminExpenseRetryPosting(string Id, int istds)
        {
            try
            {
                clsEncr encr = new clsEncr();
                Id = encr.DecryptStringAES(Id);
                PaymentsServices payServices = new PaymentsServices();
                string Result = "";

                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add(new OracleParameter("p_transactionId", OracleDbType.Int32)).Value = Convert.ToInt32(Id ?? "0");
                // The procedure call comes first, in the same order as in
                // RetryPostingByTransactionId.
                DataTable dt = ClsOracleDataBase.GetDataTable("ADMIN_PAYMENT_RETRY", cmd, "");

                List<FundTransferRequest> TransactionQueueData = payServices.getAdminExpTransactionQueue(Convert.ToInt32(Id ?? "0"), istds);
                CommanCls.logerrors("ReportsOrclBAL", "AdminExpenseRetryPosting", "Retry Posting Running");
                if (TransactionQueueData.Count > 0)
                {
                    foreach (FundTransferRequest TransactionQueue in TransactionQueueData)
                    {
                        CommanCls.logerrors("ReportsOrclBAL", "AdminExpenseRetryPosting", "Retry Posting New Ref No " + TransactionQueue.refNo);
                        FundTranResponse RespObj = payServices.fundTransfer(TransactionQueue);
                        payServices.updateAdminExpTransactionQueue(TransactionQueue.TransactionQueueId, RespObj.apiblob, RespObj.apirequestblob, RespObj.status, RespObj.transactionStatus, RespObj.refNo, TransactionQueue.transactionMode, 1, RespObj.UtrRefNo, RespObj.TranRefNo);
                        Result = RespObj.status;
                    }
                    CommanCls.logerrors("ReportsOrclBAL", "AdminExpenseRetryPosting", "Retry Posting Completed");
                    return Result;
                }
                return "";
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "AdminExpenseRetryPosting", ex);
                throw;
            }
        }

        /// <summary>
        /// By-transaction-id admin-expense retry, the worker chosen for "Montoring And Supervision
        /// Expense" in GetTransactionReportRetryPosting. It runs AOEIEC_PAYMENT_RETRY, then
        /// re-sends the rows from getAdminExpTransactionQueueByTransactionId.
        /// </summary>
        public string AdminExpenseRetryPostingByTransactionId(string Id, int istds)
        {
            try
            {
                clsEncr encr = new clsEncr();
                Id = encr.DecryptStringAES(Id);
                PaymentsServices payServices = new PaymentsServices();
                string Result = "";

                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add(new OracleParameter("p_transactionId", OracleDbType.Int32)).Value = Convert.ToInt32(Id ?? "0");
                // The procedure name passed here is the one the code uses, and it runs before the
                // queue read below.
                DataTable dt = ClsOracleDataBase.GetDataTable("AOEIEC_PAYMENT_RETRY", cmd, "");

                List<FundTransferRequest> TransactionQueueData = payServices.getAdminExpTransactionQueueByTransactionId(Convert.ToInt32(Id ?? "0"), istds);
                CommanCls.logerrors("ReportsOrclBAL", "AdminExpenseRetryPostingByTransactionId", "Retry Posting Running");
                if (TransactionQueueData.Count > 0)
                {
                    foreach (FundTransferRequest TransactionQueue in TransactionQueueData)
                    {
                        CommanCls.logerrors("ReportsOrclBAL", "AdminExpenseRetryPostingByTransactionId", "Retry Posting New Ref No " + TransactionQueue.refNo);
                        FundTranResponse RespObj = payServices.fundTransfer(TransactionQueue);
                        // Each response goes back to the admin-expense queue with retry code 1 and
                        // the UtrRefNo and TranRefNo from the response.
                        payServices.updateAdminExpTransactionQueue(TransactionQueue.TransactionQueueId, RespObj.apiblob, RespObj.apirequestblob, RespObj.status, RespObj.transactionStatus, RespObj.refNo, TransactionQueue.transactionMode, 1, RespObj.UtrRefNo, RespObj.TranRefNo);
                        Result = RespObj.status;
                    }
                    CommanCls.logerrors("ReportsOrclBAL", "AdminExpenseRetryPostingByTransactionId", "Retry Posting Completed");
                    return Result;
                }
                return "";
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "AdminExpenseRetryPostingByTransactionId", ex);
                throw;
            }
        }

        /// <summary>
        /// Adjustment retry, the worker for "Adjustment Payment" in
        /// GetTransactionReportRetryPosting. It re-sends rows and saves the answers through
        /// updateAdjustmentTransactionQueue, with no procedure call beforehand.
        /// </summary>
        public string AdjustmentRetryPostingByTransactionId(string Id, int istds)
        {
            try
            {
                clsEncr encr = new clsEncr();
                Id = encr.DecryptStringAES(Id);
                PaymentsServices payServices = new PaymentsServices();
                string Result = "";
                // Rows load through the same getter that
                // AdjustmentCheckStatusPostingByTransactionId uses, so a check and a retry for one
                // id work on the same row set.
                List<FundTransferRequest> TransactionQueueData = payServices.getAdjustmentTransactionQueueStatusCheckByTransactionId(Convert.ToInt32(Id ?? "0"), istds);
                // The running, per-row and completion logs here use the label
                // "AdminExpenseRetryPostingByTransactionId". Log searches for adjustment retries
                // must use that label.
                CommanCls.logerrors("ReportsOrclBAL", "AdminExpenseRetryPostingByTransactionId", "Retry Posting Running");
                if (TransactionQueueData.Count > 0)
                {
                    foreach (FundTransferRequest TransactionQueue in TransactionQueueData)
                    {
                        CommanCls.logerrors("ReportsOrclBAL", "AdminExpenseRetryPostingByTransactionId", "Retry Posting New Ref No " + TransactionQueue.refNo);
                        FundTranResponse RespObj = payServices.fundTransfer(TransactionQueue);
                        payServices.updateAdjustmentTransactionQueue(TransactionQueue.TransactionQueueId, RespObj.apiblob, RespObj.apirequestblob, RespObj.status, RespObj.transactionStatus, RespObj.refNo, TransactionQueue.transactionMode, 1, RespObj.UtrRefNo, RespObj.TranRefNo);
                        Result = RespObj.status;
                    }
                    CommanCls.logerrors("ReportsOrclBAL", "AdminExpenseRetryPostingByTransactionId", "Retry Posting Completed");
                    return Result;
                }
                return "";
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "AdminExpenseRetryPostingByTransactionId", ex);
                throw;
            }
        }

        /// <summary>
        /// AEO/IEC retry. It re-sends rows from getAEONIECTransactionQueue and saves the answers
        /// through updateAEONIECTransactionQueue. Unlike the AEO/IEC status checks, istds here is a
        /// non-nullable int.
        /// </summary>
        public string AeoAndIecRetryPosting(string Id, int istds)
        {
            try
            {
                clsEncr encr = new clsEncr();
                Id = encr.DecryptStringAES(Id);
                PaymentsServices payServices = new PaymentsServices();
                string Result = "";
                List<FundTransferRequest> TransactionQueueData = payServices.getAEONIECTransactionQueue(Convert.ToInt32(Id ?? "0"), istds);
                CommanCls.logerrors("ReportsOrclBAL", "AeoAndIecRetryPosting", "Retry Posting Running");
                if (TransactionQueueData.Count > 0)
                {
                    foreach (FundTransferRequest TransactionQueue in TransactionQueueData)
                    {
                        CommanCls.logerrors("ReportsOrclBAL", "AeoAndIecRetryPosting", "Retry Posting New Ref No " + TransactionQueue.refNo);
                        // A new transfer is submitted for each row. If this call throws, the row
                        // is not updated and the rest of the loop is abandoned.
                        FundTranResponse RespObj = payServices.fundTransfer(TransactionQueue);
                        payServices.updateAEONIECTransactionQueue(TransactionQueue.TransactionQueueId, RespObj.apiblob, RespObj.apirequestblob, RespObj.status, RespObj.transactionStatus, RespObj.refNo, TransactionQueue.transactionMode, 1, RespObj.UtrRefNo, RespObj.TranRefNo);
                        Result = RespObj.status;
                    }
                    CommanCls.logerrors("ReportsOrclBAL", "AeoAndIecRetryPosting", "Retry Posting Completed");
                    return Result;
                }
                return "";
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "AeoAndIecRetryPosting", ex);
                throw;
            }
        }

        /// <summary>
        /// By-transaction-id AEO/IEC retry, the worker for "AANDOE And IEC" in
        /// GetTransactionReportRetryPosting. Rows come from
        /// getAEONIECTransactionQueueByTransactionId.
        /// </summary>
        public string AeoAndIecRetryPostingByTransactionId(string Id, int istds)
        {
            try
            {
                clsEncr encr = new clsEncr();
                Id = encr.DecryptStringAES(Id);
                PaymentsServices payServices = new PaymentsServices();
                string Result = "";
                List<FundTransferRequest> TransactionQueueData = payServices.getAEONIECTransactionQueueByTransactionId(Convert.ToInt32(Id ?? "0"), istds);
                CommanCls.logerrors("ReportsOrclBAL", "AeoAndIecRetryPostingByTransactionId", "Retry Posting Running");
                if (TransactionQueueData.Count > 0)
                {
                    foreach (FundTransferRequest TransactionQueue in TransactionQueueData)
                    {
                        CommanCls.logerrors("ReportsOrclBAL", "AeoAndIecRetryPostingByTransactionId", "Retry Posting New Ref No " + TransactionQueue.refNo);
                        FundTranResponse RespObj = payServices.fundTransfer(TransactionQueue);
                        // Responses are stored with retry code 1. The method then returns the
                        // status of the last row in the list.
                        payServices.updateAEONIECTransactionQueue(TransactionQueue.TransactionQueueId, RespObj.apiblob, RespObj.apirequestblob, RespObj.status, RespObj.transactionStatus, RespObj.refNo, TransactionQueue.transactionMode, 1, RespObj.UtrRefNo, RespObj.TranRefNo);
                        Result = RespObj.status;
                    }
                    CommanCls.logerrors("ReportsOrclBAL", "AeoAndIecRetryPostingByTransactionId", "Retry Posting Completed");
                    return Result;
                }
                return "";
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "AeoAndIecRetryPostingByTransactionId", ex);
                throw;
            }
        }

        /// <summary>
        /// Routes a status lookup by module name. The match is exact and case-sensitive, so any
        /// other spelling or a null module returns "". "Adjustment Payment" has no case here and
        /// also returns "".
        /// </summary>
        public string GetTransactionReportTransactionStatus(string Id, int istds, string module)
        {
            // Id is passed on still encrypted; each target method decrypts it itself.
            switch (module)
            {
                case "Project Payment":
                    return GetTransactionStatusByTransactionId(Id, istds);
                case "AANDOE And IEC":
                    return GetAeoAndIecTransactionStatusByTransactionId(Id, istds);
                case "Montoring And Supervision Expense":
                    return GetAdminExpenseTransactionStatusByTransactionId(Id, istds);
                default:
                    return "";
            }
        }

        /// <summary>
        /// Routes a status check to the by-transaction-id worker for the module. This switch
        /// handles four module names, including "Adjustment Payment", and answers "" for anything
        /// else.
        /// </summary>
        public string GetTransactionReportCheckStatusPosting(string Id, int istds, string module)
        {
            switch (module)
            {
                case "Project Payment":
                    return CheckStatusPostingByTransactionId(Id, istds);
                case "AANDOE And IEC":
                    return AeoAndIecCheckStatusPostingByTransactionId(Id, istds);
                case "Montoring And Supervision Expense":
                    return AdminExpenseCheckStatusPostingByTransactionId(Id, istds);
                case "Adjustment Payment":
                    return AdjustmentCheckStatusPostingByTransactionId(Id, istds);
                default:
                    return "";
            }
        }

        /// <summary>
        /// Routes a retry by module name, in the same four-way pattern as
        /// GetTransactionReportCheckStatusPosting. An unmatched name returns "" without touching
        /// any queue.
        /// </summary>
        public string GetTransactionReportRetryPosting(string Id, int istds, string module)
        {
            switch (module)
            {
                case "Project Payment":
                    return RetryPostingByTransactionId(Id, istds);
                case "AANDOE And IEC":
                    return AeoAndIecRetryPostingByTransactionId(Id, istds);
                case "Montoring And Supervision Expense":
                    return AdminExpenseRetryPostingByTransactionId(Id, istds);
                case "Adjustment Payment":
                    return AdjustmentRetryPostingByTransactionId(Id, istds);
                default:
                    return "";
            }
        }

        /// <summary>
        /// Reads the stored status for a decrypted payment-tracking id and istds. When the row has
        /// a non-blank status, a detail suffix from GetDetailedMessage is appended. With no row,
        /// the method returns "".
        /// </summary>
        public string GetTransactionStatus(string Id, int istds)
        {
            try
            {
                clsEncr encr = new clsEncr();
                OracleCommand cmd = new OracleCommand();
                Id = encr.DecryptStringAES(Id);
                string Result = "";
                // A null decryption result becomes 0, while non-numeric text throws. That
                // exception is logged by the catch and rethrown.
                cmd.Parameters.Add(new OracleParameter("p_paymentTrackingId", OracleDbType.Int32)).Value = Convert.ToInt32(Id ?? "0");
                cmd.Parameters.Add(new OracleParameter("p_istds", OracleDbType.Int32)).Value = istds;
                // The procedure returns its rows through this output cursor, which GetDataTable
                // reads into dt.
                cmd.Parameters.Add(new OracleParameter("p_cursor", OracleDbType.RefCursor)).Direction = ParameterDirection.Output;

                DataTable dt = ClsOracleDataBase.GetDataTable("GETTRANSACTIONSTATUSBYPAYMENTTRACKINGID", cmd, "");
                if (dt != null && dt.Rows.Count > 0)
                {
                    // DataRow values convert with ToString, so a DBNull column gives "". Only the
                    // first row is used even if more are returned.
                    Result = dt.Rows[0]["transactionstatus"].ToString() ?? "";
                    string status = dt.Rows[0]["status"].ToString() ?? "";
                    string errordescription = dt.Rows[0]["errordescription"].ToString() ?? "";

                    // The detail step runs only when status has visible text. A blank status
                    // leaves Result as the bare transactionstatus.
                    if (!string.IsNullOrWhiteSpace(status))
                    {
                        try
                        {
                            // GetDetailedMessage can return null, and appending null to a string
                            // adds nothing. Example: "REJECTED" with status "Failed" and a Reason
                            // entry "R" gives "REJECTED  - R". "SUCCESS" stays "SUCCESS".
                            Result += GetDetailedMessage(status, errordescription, Result);
                        }
                        catch (Exception)
                        {
                            //ignore preformat message fettch error
                        }
                    }
                }

                return Result;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "GetTransactionStatus", ex);
                throw;
            }
        }

        /// <summary>
        /// Builds the "  - &lt;reason&gt;" suffix from a stored error description. It does so only
        /// when transactionStatus is FAILED or REJECTED and paymentStatus is Failed, both ignoring
        /// case, and returns null in every other case.
        /// </summary>
        private string GetDetailedMessage(string paymentStatus, string errorDescription, string transactionStatus)
        {
            string detailedMessage = null;
            var failedStatuses = new[] { "FAILED", "REJECTED" };
            // transactionStatus is the argument passed to Equals, so a null value simply fails the
            // match. paymentStatus, however, must be non-null because Equals is called on it.
            if (failedStatuses.Any(q => q.Equals(transactionStatus, StringComparison.InvariantCultureIgnoreCase))
                && paymentStatus.Equals("Failed", StringComparison.InvariantCultureIgnoreCase))
            {
                try
                {
                    // Text holding backslash-quote pairs is wrapped in quotes and read as a JSON
                    // string literal to unescape it. Example: {\"Data\":1} becomes {"Data":1}. If
                    // that read fails, the original text is kept.
                    if (errorDescription.Contains("\\\""))
                    {
                        errorDescription = JsonConvert.DeserializeObject<string>("\"" + errorDescription + "\"");
                    }
                }
                catch (Exception)
                {
                    //ignore if deserialization fails
                }

                // The ErrorMessage branch expects JSON inside JSON. The top-level "message"
                // property holds a string that is itself parsed as a second JSON object.
                if (errorDescription.Contains("ErrorMessage"))
                {
                    JObject parsed = JObject.Parse(errorDescription);
                    var message = parsed["message"]?.ToString();
                    // If "message" is missing, null reaches JObject.Parse and throws.
                    // GetTransactionStatus catches that and keeps its status without a suffix.
                    JObject parsedMessage = JObject.Parse(message);

                    // Only the first entry of Errors is read. If the path is missing, the
                    // null-conditional chain yields null, and the suffix becomes just "  - ".
                    detailedMessage = "  - " + parsedMessage["Errors"]?[0]?["ErrorMessage"]?.ToString();
                }
                else if (errorDescription.Contains("Reason"))
                {
                    // The "Reason" branch runs only when "ErrorMessage" is absent, so text
                    // containing both words takes the branch above.
                    JObject parsed = JObject.Parse(errorDescription);

                    // Reads the first NEFT history entry's Reason. Example:
                    // {"Data":{"TxnDet":{"NeftHistoryDetailList":[{"Reason":"R"}]}}} gives "  -
                    // R".
                    detailedMessage = "  - " + parsed["Data"]?["TxnDet"]?["NeftHistoryDetailList"]?[0]?["Reason"]?.ToString();
                }
            }

            // Stays null when neither keyword appears in the description, even for a failed
            // payment.
            return detailedMessage;
        }

        /// <summary>
        /// Reads transactionstatus for a decrypted transaction-queue id and istds. It is the
        /// "Project Payment" target of GetTransactionReportTransactionStatus and adds no detail
        /// suffix.
        /// </summary>
        public string GetTransactionStatusByTransactionId(string Id, int istds)
        {
            try
            {
                clsEncr encr = new clsEncr();
                OracleCommand cmd = new OracleCommand();
                Id = encr.DecryptStringAES(Id);
                string Result = "";
                cmd.Parameters.Add(new OracleParameter("p_transactionqueueid", OracleDbType.Int32)).Value = Convert.ToInt32(Id ?? "0");
                cmd.Parameters.Add(new OracleParameter("p_istds", OracleDbType.Int32)).Value = istds;
                cmd.Parameters.Add(new OracleParameter("p_cursor", OracleDbType.RefCursor)).Direction = ParameterDirection.Output;

                // Only the first returned row is read. With no rows or a null table, the result is
                // "".
                DataTable dt = ClsOracleDataBase.GetDataTable("GETTRANSACTIONSTATUSBYTRANID", cmd, "");
                if (dt != null && dt.Rows.Count > 0)
                {
                    Result = dt.Rows[0]["transactionstatus"].ToString() ?? "";
                }
                return Result;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "GetTransactionStatusByTransactionId", ex);
                throw;
            }
        }

        /// <summary>
        /// Reads transactionstatus for a decrypted sweep id. No istds is sent, and the procedure
        /// takes only the id and the output cursor.
        /// </summary>
        public string GetTransactionStatusSweep(string Id)
        {
            try
            {
                clsEncr encr = new clsEncr();
                OracleCommand cmd = new OracleCommand();
                Id = encr.DecryptStringAES(Id);
                string Result = "";
                // The same null-to-0 conversion as the other lookups applies, so a missing
                // decryption result queries sweep id 0.
                cmd.Parameters.Add(new OracleParameter("p_SweepId", OracleDbType.Int32)).Value = Convert.ToInt32(Id ?? "0");
                cmd.Parameters.Add(new OracleParameter("p_cursor", OracleDbType.RefCursor)).Direction = ParameterDirection.Output;

                DataTable dt = ClsOracleDataBase.GetDataTable("GETTRANSACTIONSTATUSBYSWEEPID", cmd, "");
                if (dt != null && dt.Rows.Count > 0)
                {
                    Result = dt.Rows[0]["transactionstatus"].ToString() ?? "";
                }
                return Result;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("GetTransactionStatusSweep", "GetTransactionStatusSweep", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the ULB_NAMES text from the first row of Get_ULBIDs_With_Technical_Error, or an
        /// empty string when there is no row or the value converts to null. Failures are logged and
        /// rethrown.
        /// </summary>
        public string GetULBIDsWithTechnicalError()
        {
            try
            {
                OracleCommand cmd = new OracleCommand();
                string result = string.Empty;
                // CommandText and CommandType are set on the command, and the procedure name is
                // also passed to GetDataTable. The only parameter is the output cursor.
                cmd.CommandText = "Get_ULBIDs_With_Technical_Error";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new OracleParameter("v_cursor", OracleDbType.RefCursor)).Direction = ParameterDirection.Output;

                DataTable dt = ClsOracleDataBase.GetDataTable("Get_ULBIDs_With_Technical_Error", cmd, "");
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Only the first row's ULB_NAMES is read. A DBNull value converts to an empty
                    // string.
                    result = dt.Rows[0]["ULB_NAMES"]?.ToString() ?? string.Empty;
                }
                return result;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("GetULBIDsWithTechnicalError", "GetULBIDsWithTechnicalError", ex);
                throw;
            }
        }
    }
}
