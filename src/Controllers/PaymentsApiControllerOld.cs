/*
 * Exposes HTTP endpoints for a payments module: looking up workflow stage names, listing or adding
 * payment records, and executing selected payments. GetPayments and Execute each open one Oracle
 * connection and transaction, hand both to a worker method, and commit only if it returns without
 * throwing. getPayments sends one large parameter set to the ADDPAYMENTSTRACKING procedure, which
 * both filters and pages the list. For the "add" action it also inserts a row. It then maps each
 * returned row to a Payment, working out from the row's action-user string whether the caller may
 * approve it. After a successful add it runs the workflow, status update and payment-limit steps
 * inside the same transaction.
 */
using LMSBankApi.DAL;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Http;

namespace LMSBankApi.Controllers
{
    public partial class PaymentsApiController : ApiController
    {
        /// <summary>
        /// Returns only the workFlowStageName column of each row the GetWorkflowStageNames
        /// procedure yields for the module, as a list of strings. This uses a plain data-table call
        /// outside any transaction.
        /// </summary>
        [HttpGet]
        [Route("GetWorkflowStageNames")]
        public IHttpActionResult GetWorkflowStageNames(string moduleName)
        {
            try
            {
                CommanCls.informationLog("PaymentsApiController", "GetWorkflowStageNames", "Get Workflow Statge Names by ModuleName", "Step 1");

                DataTable dt;
                OracleCommand oraCmd = new OracleCommand();

                // The command object only carries parameters here. ClsOracleDataBase.GetDataTable
                // is given the procedure name separately.
                oraCmd.Parameters.Add("p_moduleName", OracleDbType.Varchar2).Value = moduleName;

                CommanCls.informationLog("PaymentsApiController", "GetWorkflowStageNames", "SP GetWorkflowStageNames Exe", "Step 2");

                dt = ClsOracleDataBase.GetDataTable("GetWorkflowStageNames", oraCmd, ""); 

                // A row without a workFlowStageName column makes the indexer throw. An empty
                // result gives an empty list rather than an error.
                List<string> z = dt.AsEnumerable().Select(o => o["workFlowStageName"].ToString()).ToList();

                CommanCls.informationLog("PaymentsApiController", "GetWorkflowStageNames", "Successfully retrieve Workflow Statge Names by ModuleName", "Step 3 End");

                return Ok(z);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "GetAcccountList", ex);
                // The exception is logged and rethrown unchanged, so the caller sees the original
                // error and stack.
                throw;
            }
        }        

        /// <summary>
        /// Wraps getPayments in one transaction, so the insert, workflow, status update and limit
        /// adjustment it may perform all commit or roll back together.
        /// </summary>
        [HttpPost]
        [Route("GetPayments")]
        public IHttpActionResult GetPayments(Payment payment)
        {
            using (OracleConnection conn = new OracleConnection(ClsOracleDataBase.getConnectionString()))
            {
                conn.Open();
                // The transaction is begun before the try so that both the commit and the rollback
                // can reach it. The connection is closed in finally and disposed by the using
                // block.
                OracleTransaction tran = conn.BeginTransaction();
                try
                {
                    PaymentsOpt z = getPayments(payment, conn, tran);

                    // The commit runs before Ok is built. Nothing is committed if getPayments
                    // throws partway through an add.
                    tran.Commit();
                    return Ok(z);
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    CommanCls.logerrors("PaymentsApiController", "GetPayments - Error", ex);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Shared worker that needs an already-open connection and a live transaction from its
        /// caller. Every database call inside it runs on that transaction, and it never commits or
        /// rolls back itself.
        /// </summary>
        public PaymentsOpt getPayments(Payment payment, OracleConnection conn, OracleTransaction tran)
        {
            try
            {
                CommanCls.informationLog("PaymentsApiController", "getPayments", "Get Payments data for View", "Step 1");

                clsEncr dd = new clsEncr();
                // payment.userId arrives in encoded form. The decoded value uId feeds the stored
                // procedure, the workflow calls and the per-row approval checks, and must convert
                // to Int32 wherever Convert.ToInt32 is applied.
                string uId = dd.DecryptStringAES(payment.userId);

                string dbErrMsg = "";
   
                CommanCls.PaymentLog("PaymentsApiController", "getPayments - 1", "get payment called", "415");

                // Only the "add" action checks whether the user can create payments. For other
                // actions canUserCreate keeps whatever value the request carried and is passed on
                // as is.
                if (payment.Action == "add")
                {
                    List<approveRejectWorkflow> approve = new List<approveRejectWorkflow>();
                    approveRejectWorkflow aObj = new approveRejectWorkflow();
                    aObj.moduleName = "Payments";
                    aObj.userId = Convert.ToInt32(uId);
                    approve.Add(aObj);

                    CommanCls.PaymentLog("PaymentsApiController", "getPayments - 2", "before approve reject", "425");
                    DataTable dt = getApproveRejectWorkflow(approve, "get", conn, tran);
                    // Any workflow row returned for this user and the "Payments" module means the
                    // user may create, so the flag becomes "1". An empty result gives "0". The
                    // string is later bound to an Int32 parameter and checked again before the
                    // post-insert steps.
                    payment.canUserCreate = dt.Rows.Count == 0 ? "0" : "1";
                    CommanCls.PaymentLog("PaymentsApiController", "getPayments - 3", "after approve reject", "431");
                }

                DataTable dtPayments, dtPaymentsTracking;
                OracleCommand oraCmd = new OracleCommand();

                oraCmd.Parameters.Add("p_DebitAccountId", OracleDbType.Int32).Value = payment.DebitAccountId;
                oraCmd.Parameters.Add("p_CreditAccountId", OracleDbType.Int32).Value = payment.CreditAccountId;
                // The credit account number is run through Encrypt before it is stored, while
                // incoming userId and CustomerId values are decoded with DecryptStringAES. The two
                // directions use different methods.
                oraCmd.Parameters.Add("p_CreditAccountNumber", OracleDbType.Varchar2).Value = dd.Encrypt(payment.CreditAccountNumber);
                oraCmd.Parameters.Add("p_Amount", OracleDbType.Double).Value = payment.Amount;
                oraCmd.Parameters.Add("p_Comments", OracleDbType.Varchar2).Value = payment.Comments;
                oraCmd.Parameters.Add("p_StructureId", OracleDbType.Int32).Value = payment.StructureId;
                oraCmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = uId;
                oraCmd.Parameters.Add("p_batchId", OracleDbType.Int32).Value = payment.batchId;
                oraCmd.Parameters.Add("p_Action", OracleDbType.Varchar2).Value = payment.Action;
                oraCmd.Parameters.Add("p_paymentsTrackingId", OracleDbType.Int32).Value = payment.PaymentsTrackingId;

                // A null CustomerId is sent as a database null. Any other value is decoded first
                // and must then be usable as an Int64 parameter value.
                oraCmd.Parameters.Add("p_CustomerId", OracleDbType.Int64).Value = payment.CustomerId == null ? null : dd.DecryptStringAES(payment.CustomerId);

                oraCmd.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = payment.PageNo;
                oraCmd.Parameters.Add("p_PageSize", OracleDbType.Int32).Value = payment.PageSize;
                oraCmd.Parameters.Add("p_SortValue", OracleDbType.Varchar2).Value = payment.SortValue;
                oraCmd.Parameters.Add("p_filterSchemeName", OracleDbType.Varchar2).Value = payment.filterSchemeName;
                oraCmd.Parameters.Add("p_filterSubSchemeName", OracleDbType.Varchar2).Value = payment.filterSubSchemeName;
                oraCmd.Parameters.Add("p_filterWorkOrder", OracleDbType.Varchar2).Value = payment.filterWorkOrder;
                oraCmd.Parameters.Add("p_filterAmount", OracleDbType.Varchar2).Value = payment.filterAmount;
                oraCmd.Parameters.Add("p_filterComments", OracleDbType.Varchar2).Value = payment.filterComments;
                oraCmd.Parameters.Add("p_filterStatus", OracleDbType.Varchar2).Value = payment.filterStatus;
                oraCmd.Parameters.Add("p_Ids", OracleDbType.Varchar2).Value = payment.filterIds;
                // The ad-hoc credit details (IFSC, name, code, address, mobile, email) are sent
                // only when CreditAccountId is non-zero. With CreditAccountId 0 all six go as
                // null.
                oraCmd.Parameters.Add("p_addhoqCrditAcIFSC", OracleDbType.Varchar2).Value = payment.CreditAccountId != 0 ? payment.CreditIFSC : null;

                oraCmd.Parameters.Add("p_addhoqCrditAcName", OracleDbType.Varchar2).Value = payment.CreditAccountId != 0 ? dd.Encrypt(payment.CreditACHName) : null;

                oraCmd.Parameters.Add("p_addhoqCrditAcCode", OracleDbType.Varchar2).Value = payment.CreditAccountId != 0 ? payment.CreditACHCode : null;
                oraCmd.Parameters.Add("p_addhoqCrditAcAddress", OracleDbType.Varchar2).Value = payment.CreditAccountId != 0 ? payment.CrdeitACHAddress : null;
                oraCmd.Parameters.Add("p_addhoqCrditMobile", OracleDbType.Varchar2).Value = payment.CreditAccountId != 0 ? payment.CreditACHMobile : null;

                // With a non-zero CreditAccountId, an empty or null email still goes as null. Only
                // a non-empty value is decoded with DecryptStringAES.
                oraCmd.Parameters.Add("p_addhoqCrditAcEmailID", OracleDbType.Varchar2).Value = payment.CreditAccountId != 0 ? (string.IsNullOrEmpty(payment.CreditACHEmailId) ? null : dd.DecryptStringAES(payment.CreditACHEmailId)) : null;

                oraCmd.Parameters.Add("p_DebitIsNotionalPoolAccount", OracleDbType.Varchar2).Value = payment.DebitIsNotionalPoolAccount;
                oraCmd.Parameters.Add("p_DebitMappedAccountId", OracleDbType.Varchar2).Value = payment.DebitMappedAccountId;
                oraCmd.Parameters.Add("p_CreditIsNotionalPoolAccount", OracleDbType.Varchar2).Value = payment.CreditIsNotionalPoolAccount;
                oraCmd.Parameters.Add("p_CreditMappedAccountId", OracleDbType.Varchar2).Value = payment.CreditMappedAccountId;

                // This carries the "0"/"1" result from the add check, or the value the caller sent
                // for any other action.
                oraCmd.Parameters.Add("p_CanUserCreate", OracleDbType.Int32).Value = payment.canUserCreate;

                oraCmd.Parameters.Add("p_SCHEMEID", OracleDbType.Int32).Value = payment.SchemeId;
                oraCmd.Parameters.Add("p_SUBSCHEMEID", OracleDbType.Int32).Value = payment.SubSchemeId;
                oraCmd.Parameters.Add("p_WORKORDERID", OracleDbType.Int32).Value = payment.WorkOrderId;

                oraCmd.Parameters.Add("p_PAYEETYPE", OracleDbType.Int32).Value = payment.PayeeType;
                oraCmd.Parameters.Add("p_PAYEEID", OracleDbType.Int32).Value = payment.PayeeId;
                oraCmd.Parameters.Add("p_INVOICEID", OracleDbType.Varchar2).Value = payment.InvoiceId;
                oraCmd.Parameters.Add("p_INVOICEFILE", OracleDbType.Varchar2).Value = payment.InvoiceFile;
                oraCmd.Parameters.Add("p_TDS", OracleDbType.Double).Value = payment.TDS;
                oraCmd.Parameters.Add("p_IT", OracleDbType.Double).Value = payment.IT;
                oraCmd.Parameters.Add("p_IGST", OracleDbType.Double).Value = payment.IGST;
                oraCmd.Parameters.Add("p_CGST", OracleDbType.Double).Value = payment.CGST;
                oraCmd.Parameters.Add("p_SGST", OracleDbType.Double).Value = payment.SGST;
                oraCmd.Parameters.Add("p_SECDEP", OracleDbType.Double).Value = payment.SECDEP;
                // Anything other than false is sent as 1, and false is sent as 0.
                oraCmd.Parameters.Add("p_MobileAuthentication", OracleDbType.Int32).Value = payment.MobileAuthentication != false ? 1 : 0;
                
                oraCmd.Parameters.Add("p_selectedUlbId", OracleDbType.Varchar2).Value = payment.selectedULBId;
                oraCmd.Parameters.Add("p_selectedChildId", OracleDbType.Int32).Value = payment.selectedChildId;

                // Both output parameters are read only after the procedure has run.
                // TotalNoOfRecords feeds the paging total in the response, and
                // LastInsertedIdentity is the id of a newly added payment.
                oraCmd.Parameters.Add("p_TotalNoOfRecords", OracleDbType.Int32).Direction = ParameterDirection.Output;
                oraCmd.Parameters.Add("p_LastInsertedIdentity", OracleDbType.Int32).Direction = ParameterDirection.Output;

                CommanCls.informationLog("PaymentsApiController", "getPayments", "SP ADDPAYMENTSTRACKING Exe", "Step 2");

                // One procedure call both performs the action (such as add) and returns the page
                // of tracking rows, so the inserted row may appear in this same result.
                dtPaymentsTracking = ClsOracleDataBase.GetTransactionDataTable("ADDPAYMENTSTRACKING", oraCmd, conn, tran, "");

                CommanCls.PaymentLog("PaymentsApiController", "getPayments - 3.0", "after ADDPAYMENTSTRACKING ", "488");

                List<Payment> pDetails = new List<Payment>();

                int CurrentRecord = 0;
                foreach (DataRow dr in dtPaymentsTracking.Rows)
                {
                    CurrentRecord++;
                    Payment p = new Payment();

                    p.PaymentsTrackingId = Convert.ToInt32(dr["PaymentsTrackingId"]);
                    p.DebitAccountId = Convert.ToInt32(dr["DebitAccountId"]);
                    p.DebitACHName = dr["DebitACHName"].ToString();
                    p.CreditAccountId = Convert.ToInt32(dr["CreditAccountId"]);
                    p.CreditACHName = checkDecrypted(dr["CreditACHName"].ToString());
                    // Stored account numbers are turned back with Decrypt and then re-encoded with
                    // EncryptStringAES, so the response never carries the stored form.
                    p.DebitAccountNumber = dd.EncryptStringAES(dd.Decrypt(dr["DebitAccountNumber"].ToString()));

                    p.CreditAccountNumber = dd.EncryptStringAES(checkDecrypted(dr["CreditAccountNumber"].ToString()));

                    p.StructureId = Convert.ToInt32(dr["StructureId"]);
                    p.StructureTypeName = dr["StructureTypeName"].ToString();
                    p.Comments = dr["Comments"].ToString();
                    p.Amount = Convert.ToDouble(dr["Amount"]);
                    // A DBNull or empty isExecuted becomes 0. Any other value must convert to
                    // Int32.
                    p.isExecuted = Convert.ToInt32((Convert.ToString(dr["isExecuted"]) == "") ? "0" : dr["isExecuted"]);
                    p.refNumber = dr["refNumber"].ToString();
                    p.userId = dd.EncryptStringAES(dr["userId"].ToString());
                    // Every "-1" substring in the action-user string is replaced with the row's
                    // creator id before parsing. An empty string skips the parsing and leaves the
                    // row unapprovable.
                    string _actionUsers = dr["actionuserids"].ToString().Replace("-1", dr["userId"].ToString());
                    p.status = dr["status"].ToString();
                    if (_actionUsers != "")
                    {
                        // The string splits on '|'. Field 0 holds comma-separated entries of the
                        // form letter:userId:stage, field 2 is the current stage number and field
                        // 3 is a flag. For example, "A:5:1,P:7:2|x|2|1" gives the entries
                        // ["A:5:1","P:7:2"], stage 2 and flag 1.
                        List<string> actionFormat = _actionUsers.Split('|')[0].Split(',').ToList().Where(o => o != "").ToList();
                        p.workflowStageNumber = Convert.ToInt32(_actionUsers.Split('|')[2]);
                        int appflag = Convert.ToInt32(_actionUsers.Split('|')[3]);

                        // Keeps the user ids of "A" entries whose stage is below the current
                        // stage. In the example only "A:5:1" qualifies, so actionUsers is [5].
                        List<int> actionUsers = actionFormat.Where(o => Convert.ToInt32(o.Split(':')[2]) < p.workflowStageNumber && o.Split(':')[0] == "A").Select(o => Convert.ToInt32(o.Split(':')[1])).ToList();

                        // The stage field of the first entry decides the workflow type. A value of
                        // "0" makes every row unapprovable regardless of the user.
                        string workFlowType = actionFormat[0].Split(':')[2];
                        if (workFlowType == "0")
                        {
                            p.canApproveRecord = 0;
                        }
                        else
                        {
                            // Approval is refused (0) when any of these holds: the user appears in
                            // actionUsers, the first entry contains "R:" together with ":uId:", or
                            // the flag is not 1. In the example, user 5 gets 0 and user 7 gets 1.
                            p.canApproveRecord = (actionUsers.Contains(Convert.ToInt32(uId)) || (actionFormat[0].Contains("R:") && actionFormat[0].Contains(":" + uId + ":")) || appflag != 1) ? 0 : 1;
                        }
                    }
                    else
                    {
                        // With no action-user data the row is treated as stage 0 and is not
                        // approvable.
                        p.workflowStageNumber = 0;
                        p.canApproveRecord = 0;
                        p.lastActionBy = "Inserted by ";
                    }

                    p.DebitIFSC = dr["DebitIFSC"].ToString();
                    p.CreditIFSC = dr["CreditIFSC"].ToString();
                    p.DebitACHName = dd.Decrypt(dr["DebitACHName"].ToString());
                    p.DebitACHMobile = dr["DebitACHMobile"].ToString() != "" ? dd.EncryptStringAES(dd.Decrypt(dr["DebitACHMobile"].ToString())) : "";
                    p.CreditACHMobile = dr["CreditACHMobile"].ToString() != "" ? dd.EncryptStringAES(dd.Decrypt(dr["CreditACHMobile"].ToString())) : "";
                    p.CreditACHName = checkDecrypted(dr["CreditACHName"].ToString());
                    p.DebitBankName = dr["DebitBankName"].ToString();
                    p.CreditBankName = dr["CreditBankName"].ToString();
                    p.batchId = Convert.ToInt32(dr["batchId"]);
                    p.solId = dr["solId"].ToString();
                    p.creditsolId = dr["creditsolId"].ToString();
                    p.CustomerId = dr["CustomerId"].ToString();
                    p.CustomerName = dr["CustomerName"].ToString();
                    p.MMID = dr["MMID"].ToString();

                    p.CreditACHCode = dr["CREDITACHCODE"].ToString();
                    p.CrdeitACHAddress = dr["CRDEITACHADDRESS"].ToString();
                    // An empty stored email stays empty. Otherwise the stored value is re-encoded
                    // with EncryptStringAES without a Decrypt step first, unlike the account
                    // numbers and mobiles.
                    p.CreditACHEmailId = dr["CREDITACHEMAILID"].ToString() == "" ? dr["CREDITACHEMAILID"].ToString() : dd.EncryptStringAES(dr["CREDITACHEMAILID"].ToString());

                    p.DebitIsNotionalPoolAccount = dr["DebitIsNotionalPoolAccount"].ToString();
                    p.DebitMappedAccountId = dr["DebitMappedAccountId"].ToString();
                    p.CreditIsNotionalPoolAccount = dr["CreditIsNotionalPoolAccount"].ToString();

                    p.Scheme = dr["SCHEME"].ToString();
                    p.SubScheme = dr["SUBSCHEME"].ToString();
                    p.WorkOrder = dr["WORKORDER"].ToString();
                    p.PayeeTypeName = dr["PayeeType"].ToString();

                    p.MobileAuthentication = Convert.ToBoolean(dr["MOBILEAUTHENTICATION"]);
                    p.CreditMappedAccountId = dr["CreditMappedAccountId"].ToString();


                    // Notional account numbers go through the same Decrypt-then-EncryptStringAES
                    // round trip as the main account numbers.
                    p.DebitNotionalAccountNumber = dd.EncryptStringAES(dd.Decrypt(dr["DebitNotionalAccountNumber"].ToString()));
                    p.CreditNotionalAccountNumber = dd.EncryptStringAES(dd.Decrypt(dr["CreditNotionalAccountNumber"].ToString()));


                    p.TDS = Convert.ToDouble(dr["TDS"]);
                    p.IT = Convert.ToDouble(dr["IT"]);
                    p.CGST = Convert.ToDouble(dr["CGST"]);
                    p.SGST = Convert.ToDouble(dr["SGST"]);
                    p.IGST = Convert.ToDouble(dr["IGST"]);
                    p.SECDEP = Convert.ToDouble(dr["SECDEP"]);

                    p.JobCardNumber = Convert.ToString(dr["JobCardNumber"]);


                    p.createdDate = dr["EXEUTIONDATE"].ToString();

                    // For the "ApproveReject" action only rows this user may approve are returned.
                    // Every other action returns all mapped rows, so the list can be shorter than
                    // the page the procedure returned.
                    if(payment.Action != "ApproveReject" || (payment.Action == "ApproveReject" && p.canApproveRecord == 1))
                        pDetails.Add(p);
                }

                CommanCls.PaymentLog("PaymentsApiController", "getPayments - 4.0", "after ADDPAYMENTSTRACKING loop", "574");

                // The procedure reports a problem through an ErrorMsg column. Only the first row
                // is read, and an empty result leaves the message empty.
                if (dtPaymentsTracking.Rows.Count != 0)
                {
                    dbErrMsg = dtPaymentsTracking.Rows[0]["ErrorMsg"].ToString();
                }

                CommanCls.PaymentLog("PaymentsApiController", "getPayments - 5.0", "after ADDPAYMENTSTRACKING error msg " + dbErrMsg, "488");

                // The post-insert steps run only for an add by a permitted user with no database
                // error message. Otherwise LastInsertedIdentity is never read.
                if (payment.Action == "add" && payment.canUserCreate == "1" && string.IsNullOrWhiteSpace(dbErrMsg))
                {
                    CommanCls.PaymentLog("PaymentsApiController", "getPayments - 6.0", "add action", "583");
                    // The output value is read as a string and parsed. A null output makes
                    // ToString throw here, inside the transaction.
                    long moduleprimarykey = Convert.ToInt64(oraCmd.Parameters["p_LastInsertedIdentity"].Value.ToString());

                    List<approveRejectWorkflow> approve = new List<approveRejectWorkflow>();
                    approveRejectWorkflow aObj = new approveRejectWorkflow();
                    aObj.aproveReject = "I";
                    aObj.moduleName = "Payments";
                    aObj.modulePrimaryKey = moduleprimarykey;
                    aObj.userId = Convert.ToInt32(uId);
                    aObj.customerId = 0;
                    approve.Add(aObj);

                    CommanCls.PaymentLog("PaymentsApiController", "getPayments - 6.1", "approve reject called ", "594");

                    DataTable dtappRecords = getApproveRejectWorkflow(approve, "appRej", conn, tran);

                    CommanCls.PaymentLog("PaymentsApiController", "getPayments - 6.1", "approve reject called done", "596");

                    // Only the first row of the workflow result is used. Its modulePrimaryKey
                    // picks the payment to update and its workFlowStageName becomes that payment's
                    // status.
                    string lstAppId = dtappRecords.Rows[0]["modulePrimaryKey"].ToString();

                    List<Payment> latestPayIns = GetLatestPayments(payment, conn, tran);

                    CommanCls.PaymentLog("PaymentsApiController", "getPayments  - 6.2", "GetLatestPayments call completed ", "599");

                    // The match is by string comparison of PaymentsTrackingId. Indexing [0] throws
                    // if GetLatestPayments does not return the new record, which rolls back the
                    // whole add.
                    var filterPayIn = latestPayIns.Where(pay => pay.PaymentsTrackingId.ToString() == lstAppId).ToList();
                    filterPayIn[0].status = dtappRecords.Rows[0]["workFlowStageName"].ToString();
                    CommanCls.PaymentLog("PaymentsApiController", "getPayments  - 6.3", "updatePayments call start ", "604");
                    updatePayments(filterPayIn, payment.userId, conn, tran);
                    CommanCls.PaymentLog("PaymentsApiController", "getPayments  - 6.4", "updatePayments call End", "606");


                    // The same status is written onto the matching entries in latestPayIns and in
                    // the response list pDetails. First throws if the inserted row is not among
                    // the returned page.
                    latestPayIns.Where(pay => pay.PaymentsTrackingId.ToString() == lstAppId).First().status = dtappRecords.Rows[0]["workFlowStageName"].ToString();
                    pDetails.Where(pay => pay.PaymentsTrackingId.ToString() == lstAppId).First().status = dtappRecords.Rows[0]["workFlowStageName"].ToString();
                    
                    CommanCls.PaymentLog("PaymentsApiController", "getPayments  - 6.5", "updatePayments call mapping ", "609");
                    // The limit is adjusted by the amount plus TDS. For example, Amount 1000 with
                    // TDS 20 debits 1020 against the new payment's id.
                    adjustPaymentLimit(Convert.ToInt32(uId), moduleprimarykey, "Debit", payment.Amount + payment.TDS, conn, tran);

                    CommanCls.PaymentLog("PaymentsApiController", "getPayments  - 6.5", "adjustPaymentLimit call  ", "612");
                }


                CommanCls.informationLog("PaymentsApiController", "getPayments", "Successfully retrieve the payemnts data for view", "Step 3 End");

                // TotalNoOfRecords comes from the output parameter and reflects the procedure's
                // own count, not the possibly filtered size of pDetails.
                return new PaymentsOpt { payments = pDetails, TotalNoOfRecords = Convert.ToInt32(oraCmd.Parameters["p_TotalNoOfRecords"].Value.ToString()), canUserCreate = payment.canUserCreate, ErrorMsg = dbErrMsg };
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "GetAcccountList", ex);
                throw;
            }
        }


        /// <summary>
        /// Runs ExecutionMethod on a fresh connection and transaction, committing on success and
        /// rolling back on any exception before rethrowing it.
        /// </summary>
        [HttpPost]
        [Route("Execute")]
        public IHttpActionResult Execute(string userId, string selectedIds, Payment payment)
        {
            using (OracleConnection conn = new OracleConnection(ClsOracleDataBase.getConnectionString()))
            {
                conn.Open();
                OracleTransaction tran = conn.BeginTransaction();
                try
                {
                    // userId, selectedIds and payment are passed to ExecutionMethod unchanged. It
                    // gets the same connection and transaction, so all of its work commits
                    // together.
                    List<Payment> z = ExecutionMethod(userId, selectedIds, payment, conn, tran);
                    tran.Commit();
                    return Ok(z);
                }
                catch (Exception)
                {
                    // Unlike GetPayments, no error is logged here before the exception is
                    // rethrown.
                    tran.Rollback();
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }
    }
}
