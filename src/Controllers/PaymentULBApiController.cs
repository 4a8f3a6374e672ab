/*
 * Serves the ULB-side AOE and IEC payment screens as an authorized Web API and keeps all of its
 * data in Oracle stored procedures. Single payments run through getPayments, which creates or
 * lists records; ApproveReject then moves them through workflow stages and adjusts the payee
 * limit, and on approval ExecutionMethod builds bank transfer rows for InsertIntoTransactionQueue.
 * Bulk payments run from PostFile, which saves the upload, to GetAndInsertImportFileData, which
 * validates and stages an Excel sheet, to ApproveRejectFile, which queues the whole file once its
 * last stage approves. Each write endpoint opens one OracleConnection and transaction and passes
 * them to every helper, and only that endpoint commits or rolls back. User ids, config types and
 * OTP data arrive AES-encrypted and are decoded with clsEncr; account numbers and names are stored
 * encrypted.
 */
using ExcelDataReader;
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web.Http;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// The controller has no fields: each action creates its own clsEncr and Oracle commands, so
    /// requests share state only through the database.
    /// </summary>
    [RoutePrefix("api/PaymentULBApi")]
    [Authorize]
    public class PaymentULBApiController : ApiController
    {
        /// <summary>
        /// Runs GETPAYEELIST and returns one { Id, Name } object per row, with the payee name
        /// decrypted; an empty cursor gives an empty list.
        /// </summary>
        [HttpPost]
        [Route("GetPayeeList")]
        public IHttpActionResult GettPayeeList()
        {
            try
            {
                DataTable _dtdata = new DataTable();
                const string _processName = "GETPAYEELIST";                
                clsEncr EDC = new clsEncr();
                Oracle.ManagedDataAccess.Client.OracleCommand _command = new Oracle.ManagedDataAccess.Client.OracleCommand();
                // The procedure returns its rows through this output ref cursor, which
                // GetDataTable reads into the returned table.
                _command.Parameters.Add("p_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                _dtdata = ClsOracleDataBase.GetDataTable(_processName, _command);

                var payeeList = new List<dynamic>();
                foreach (DataRow row in _dtdata.Rows)
                {
                    dynamic item = new System.Dynamic.ExpandoObject();
                    item.Id = row["payeeid"];
                    // Payee names are stored encrypted, so each one is decrypted before it leaves
                    // the API; a value that fails to decrypt throws and ends the whole request.
                    item.Name = EDC.Decrypt(row["payeename"].ToString());

                    payeeList.Add(item);
                }

                return Ok(payeeList);
            }
            catch (Exception ex)
            {
                LMSBankApi.Services.CommanCls.logerrors("PaymentULBApiController", "GetAcccountList", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the ULB account row for the caller; only userId is sent to GetUserULB, and it
        /// must arrive AES-encrypted.
        /// </summary>
        [HttpGet]
        [Route("GetUserULB")]
        public IHttpActionResult GetUserULB(string userId,string ulbid,string childId)
        {
            clsEncr EDC = new clsEncr();
            // Decryption happens before the try block, so a bad userId throws without reaching the
            // error log below.
            userId = EDC.DecryptStringAES(userId);
            try
            {
                DataSet _dtdata = new DataSet();
                const string _processName = "GetUserULB";
                Oracle.ManagedDataAccess.Client.OracleCommand _command = new Oracle.ManagedDataAccess.Client.OracleCommand();
                _command.Parameters.Add("p_userid", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = userId;
                _command.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                _dtdata = ClsOracleDataBase.GetDataSet(_processName, _command);
                Account _account = new Account();
                // With no rows an Account with default properties is returned rather than a 404,
                // so callers must check AccountId themselves.
                if (_dtdata.Tables.Count > 0 && _dtdata.Tables[0].Rows.Count > 0)
                {
                    _account.AccountId = _dtdata.Tables[0].Rows[0]["AccountId"].ToString();
                    _account.ULBName = _dtdata.Tables[0].Rows[0]["Ulbname"].ToString();
                    _account.CurrentBalance = _dtdata.Tables[0].Rows[0]["CurrentBalance"].ToString();
                    _account.TotalAllocatedBalance = _dtdata.Tables[0].Rows[0]["TotalAllocatedBalance"].ToString();
                    _account.SanctionedAllocatedBalance = _dtdata.Tables[0].Rows[0]["SanctionedAllocatedBalance"].ToString();
                    _account.AccountStatus = _dtdata.Tables[0].Rows[0]["AccountStatus"].ToString();
                    // Only the account number is decrypted; the balances and status pass through
                    // as the strings the procedure returns.
                    _account.AccountNumber = EDC.Decrypt(_dtdata.Tables[0].Rows[0]["ACCOUNTNUMBER"].ToString());
                }
                return Ok(_account);
            }
            catch (Exception ex)
            {
                LMSBankApi.Services.CommanCls.logerrors("Payments", "GetValidateEmailAndMobileNumber", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Lists the payees set up for the caller's config type in the selected ULB and attaches
        /// the remaining balance limit to each row.
        /// </summary>
        [HttpGet]
        [Route("GetPayeeConfig")]
        public IHttpActionResult GetPayeeConfig(string UserId,string ConfigType,string ulbid)
        {
            try
            {
                clsEncr EDC = new clsEncr();

                UserId = EDC.DecryptStringAES(UserId);
                // ConfigType arrives encrypted; the decrypted value "1" picks "A & OE", and
                // anything else, including an empty string, picks "IEC".
                ConfigType = EDC.DecryptStringAES(ConfigType);
                DataSet _dtResult = new DataSet();
                const string _procName = "GETAeoIecPayeeMaster";
                Oracle.ManagedDataAccess.Client.OracleCommand _command = new Oracle.ManagedDataAccess.Client.OracleCommand();
                _command.Parameters.Add("v_userid", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                _command.Parameters.Add("v_configType", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = ConfigType == "1" ? "A & OE" : "IEC";
                // Convert.ToInt64 turns a null ulbid into 0 and throws FormatException for text
                // such as "undefined".
                _command.Parameters.Add("v_selectedUlbId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt64(ulbid);
                _command.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // The procedure fills two cursors: Tables[0] holds the payee rows and Tables[1]
                // holds the balance row that is read below.
                _command.Parameters.Add("v_cursor1", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                _dtResult = ClsOracleDataBase.GetDataSet(_procName, _command);
                DataTable _dtl = _dtResult.Tables[0];
                DataTable _dtbalance = _dtResult.Tables[1];
                List<dynamic> results = new List<dynamic>();
                if (_dtl.Rows.Count > 0)
                {
                    foreach (DataRow _dr in _dtl.Rows)
                    {
                        dynamic data = new System.Dynamic.ExpandoObject();
                        // The payee id is AES-encrypted on the way out, in the same form the
                        // client sends ids back in.
                        data.PayeeId = EDC.EncryptStringAES(_dr["PAYEEID"].ToString());
                        data.PayeeName = EDC.Decrypt(_dr["PAYEENAME"].ToString());
                        // Every payee gets the same limit, taken from the first balance row, or
                        // "0" when there is no balance row.
                        data.PayeeAmountLimit= _dtbalance.Rows.Count>0?_dtbalance.Rows[0]["BalanceLimit"].ToString():"0";
                        data.JobCardNumber = _dr["JOBCARDNUMBER"].ToString() ?? null;
                        data.OtherPayeeType = _dr["otherpayeetype"].ToString() ?? null;
                        results.Add(data);
                    }
                }
                else
                {
                    // With no payees the list still holds one object that carries only
                    // PayeeAmountLimit, so the client can show the limit on an empty screen.
                    dynamic data = new System.Dynamic.ExpandoObject();
                    data.PayeeAmountLimit = _dtbalance.Rows.Count>0? _dtbalance.Rows[0]["BalanceLimit"].ToString():"0";
                    results.Add(data);
                }

                return Ok(results);
            }
            catch (Exception ex)
            {
                LMSBankApi.Services.CommanCls.logerrors("PaymentsApiController", "GetWorkOrderList", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns { BalanceLimit } for the caller's config type and ULB, using the same "1" → "A
        /// &amp; OE", other → "IEC" mapping as GetPayeeConfig.
        /// </summary>
        [HttpGet]
        [Route("GetPayeeAmountLimit")]
        public IHttpActionResult GetPayeeAmountLimit(string UserId, string ConfigType,string ulbid)
        {
            try
            {

                clsEncr EDC = new clsEncr();

                UserId = EDC.DecryptStringAES(UserId);
                ConfigType = EDC.DecryptStringAES(ConfigType);

                
                const string _procName = "GETPAYEEACCOUNTLIMIT";
                Oracle.ManagedDataAccess.Client.OracleCommand _command = new Oracle.ManagedDataAccess.Client.OracleCommand();
                _command.Parameters.Add("v_userid", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                _command.Parameters.Add("v_configType", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = ConfigType == "1" ? "A & OE" : "IEC";
                _command.Parameters.Add("v_selectedUlbId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt64(ulbid);

                _command.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                DataTable _dtResult = ClsOracleDataBase.GetDataTable(_procName, _command);
                // Stays null when the procedure returns no row, so the JSON carries BalanceLimit:
                // null instead of "0".
                string _limit = null;
                if (_dtResult.Rows.Count > 0)
                {
                    _limit = _dtResult.Rows[0]["BalanceLimit"].ToString();
                }

                return Ok(new { BalanceLimit = _limit });
            }
            catch (Exception ex)
            {
                LMSBankApi.Services.CommanCls.logerrors("PaymentsApiController", "accountlimt", ex);
                throw;
            }
        }


        /// <summary>
        /// HTTP entry for getPayments: it runs the list or add request inside one transaction and
        /// commits only if getPayments returns without throwing.
        /// </summary>
        [HttpPost]
        [Route("getULBPayments")]
        public IHttpActionResult GetPayments(PaymentULB payment)
        {
            using (var conn = new Oracle.ManagedDataAccess.Client.OracleConnection(ClsOracleDataBase.getConnectionString()))
            {
                conn.Open();
                // The transaction is handed to getPayments so that the insert, the workflow row,
                // the status update and the limit debit commit or roll back together.
                var tran = conn.BeginTransaction();
                try
                {
                    var result = getPayments(payment,conn,tran);
                    tran.Commit();
                    return Ok(result);
                }
                catch (Exception ex)
                {
                    // Any exception from the chain undoes every write made on this connection,
                    // including the limit adjustment.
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
        /// Calls ADDAeoandIecPAYMENTSTRACKING with the request's fields and filters; the procedure
        /// inserts or lists according to payment.Action and returns the matching page of rows. Each
        /// row is mapped to a PaymentULB, decrypting the account fields, and is given a workflow
        /// stage and an approve flag for the caller. For "add", a successful insert is also entered
        /// into the workflow, given its first stage name and charged against the payee limit, all
        /// on the caller's transaction.
        /// </summary>
        public PaymentULBOpt getPayments(PaymentULB payment, Oracle.ManagedDataAccess.Client.OracleConnection conn, Oracle.ManagedDataAccess.Client.OracleTransaction tran)
        {
            try
            {
                clsEncr EDC = new clsEncr();
                var _uId = EDC.DecryptStringAES(payment.UserId);
                string errorMsg = "";
                // Before an add, GetWorkFlowStatus is asked whether the caller has a workflow
                // entry for this module; the answer is sent to the procedure as p_CanUserCreate.
                if (payment.Action == "add")
                {

                List<approveRejectWorkflow> approveRejectWorkflows = new List<approveRejectWorkflow>()
                {
                    new approveRejectWorkflow()
                    {
                        moduleName = "AOE and IEC Payments",
                        userId = Convert.ToInt32(_uId)
                    }
                };
                 var _dtr = getApproveRejectWorkflow(approveRejectWorkflows, "get",conn,tran);
                    // Any returned row means the user may create, giving "1"; an empty result
                    // gives "0". For actions other than "add" the value sent by the client is
                    // passed through unchanged.
                    payment.CanUserCreate = _dtr.Rows.Count == 0 ? "0" : "1";
                }
                Oracle.ManagedDataAccess.Client.OracleCommand _command = new Oracle.ManagedDataAccess.Client.OracleCommand();
                // Keep the names and order of these parameters in step with the procedure's
                // parameter list, because LatestgetPayments builds the same list and both call the
                // same procedure.
                _command.Parameters.Add("p_PaymentULBId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = payment.PaymentULBId;
                _command.Parameters.Add("p_ULBAccountId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = payment.ULBAccountId;
                _command.Parameters.Add("p_ConfigType", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = payment.PayeeConfigType;
                _command.Parameters.Add("p_ConfigId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = payment.PayeeConfigId;
                _command.Parameters.Add("p_Amount", Oracle.ManagedDataAccess.Client.OracleDbType.Double).Value = payment.Amount;
                _command.Parameters.Add("p_Remark", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = payment.Remark;
                _command.Parameters.Add("p_userId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = _uId;
                _command.Parameters.Add("p_Action", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = payment.Action;
                _command.Parameters.Add("p_Ids", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = payment.filterIds;
                _command.Parameters.Add("p_CanUserCreate", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = payment.CanUserCreate;

                _command.Parameters.Add("p_filterConfigType", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = payment.filterConfigType;
                _command.Parameters.Add("p_filterAmount", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = payment.filterAmount;
                _command.Parameters.Add("p_filterRemark", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = payment.filterRemark;
                _command.Parameters.Add("p_filterStatus", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = payment.filterStatus;
                _command.Parameters.Add("p_PageNo", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = payment.PageNo; ;
                _command.Parameters.Add("p_PageSize", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = payment.PageSize;
                _command.Parameters.Add("p_SortValue", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = payment.SortValue;
            _command.Parameters.Add("p_TDS", Oracle.ManagedDataAccess.Client.OracleDbType.Double).Value = payment.TDS;
                _command.Parameters.Add("p_IT", Oracle.ManagedDataAccess.Client.OracleDbType.Double).Value = payment.IT;
                _command.Parameters.Add("p_IGST", Oracle.ManagedDataAccess.Client.OracleDbType.Double).Value = payment.IGST;
                _command.Parameters.Add("p_CGST", Oracle.ManagedDataAccess.Client.OracleDbType.Double).Value = payment.CGST;
            _command.Parameters.Add("p_SGST", Oracle.ManagedDataAccess.Client.OracleDbType.Double).Value = payment.SGST;
            _command.Parameters.Add("p_SECDEP", Oracle.ManagedDataAccess.Client.OracleDbType.Double).Value = payment.SECDEP;
            // A bool? that is null or false is sent as 0; only true is sent as 1.
            _command.Parameters.Add("p_MobileAuthentication", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = payment.MobileAuthentication == true ? 1 : 0;
            _command.Parameters.Add("p_selectedUlbId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = payment.ulbId;
            _command.Parameters.Add("p_selectedChildUlbId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = payment.ulbChildId;
            // Both outputs are read after the call: the total count for paging and the new row's
            // id, which the post-insert step needs.
            _command.Parameters.Add("p_TotalNoOfRecords", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Direction = ParameterDirection.Output;
                _command.Parameters.Add("p_LastInsertedIdentity", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Direction = ParameterDirection.Output;

                var _dt = ClsOracleDataBase.GetTransactionDataTable("ADDAeoandIecPAYMENTSTRACKING", _command, conn, tran);




                List<PaymentULB> results = new List<PaymentULB>();
                int count = 0;
                // Each row turns into one PaymentULB; the count variable is incremented and
                // nothing else reads it.
                foreach (DataRow r in _dt.Rows)
                {
                    count++;
                    PaymentULB data = new PaymentULB();
                    data.PaymentULBId = Convert.ToInt32(r["AeoandIecPaymentId"]);
                    data.ULBAccountId = r["ULBAccountId"].ToString();
                    data.PayeeConfigType = r["ConfigType"].ToString();
                    data.PayeeConfigId = r["ConfigId"].ToString();
                    data.PayeeName = EDC.Decrypt(r["Payeename"].ToString());
                    data.Remark = r["Remark"].ToString();
                    data.Amount = Convert.ToDouble(r["Amount"]);
                    data.Status = r["Status"].ToString();
                    data.DebitAccountNumber = EDC.Decrypt(r["DEBITACCOUNTNUMBER"].ToString());
                    data.DebitACHName = EDC.Decrypt(r["DEBITACHNAME"].ToString());
                    data.DebitIFSC = r["DEBITIFSC"].ToString();
                    data.CreditAccountNumber = EDC.Decrypt(r["CREDITACCOUNTNUMBER"].ToString());
                    data.CreditIFSC = r["CREDITIFSC"].ToString();
                    data.CreatedDate = r["CreatedDate"].ToString();
                    data.CreditACHName = EDC.Decrypt(r["CREDITACHNAME"].ToString());
                    data.CreditACHMobile = EDC.Decrypt(r["CREDITACHMOBILE"].ToString());
                    data.StructureTypeName = r["STRUCTURETYPENAME"].ToString();
                    data.MobileAuthentication = r["MobileAuthentication"]!=DBNull.Value? Convert.ToBoolean(r["MobileAuthentication"]):false;
                    data.TDS = Convert.ToDouble(r["TDS"].ToString() == "" ? "0" : r["TDS"].ToString());
                    data.CGST = Convert.ToDouble(r["CGST"].ToString() == "" ? "0" : r["CGST"].ToString());
                    data.SGST = Convert.ToDouble(r["SGST"].ToString() == "" ? "0" : r["SGST"].ToString());
                    data.IGST = Convert.ToDouble(r["IGST"].ToString() == "" ? "0" : r["IGST"].ToString());
                    data.SECDEP = Convert.ToDouble(r["SECDEP"].ToString() == "" ? "0" : r["SECDEP"].ToString());
                    data.IT = Convert.ToDouble(r["IT"].ToString() == "" ? "0" : r["IT"].ToString());
                    data.JobCardNumber = r["JOBCARDNUMBER"].ToString();
                    // The owner's id is encrypted again so that updatePayments and later requests
                    // can decrypt it the same way they decrypt client ids.
                    data.UserId = EDC.EncryptStringAES(r["userId"].ToString());
                    // Every "-1" in the actions string is replaced by the record owner's id before
                    // parsing, so that placeholder counts as the creator.
                    string action = r["actionuserids"] != DBNull.Value ? r["actionuserids"].ToString().Replace("-1", r["userId"].ToString()) : "";
                    data.Status = r["status"] != DBNull.Value ? r["status"].ToString() : "";

                    if (action != "")
                    { // Split the input by '|'
                        // The format read below is "entries|...|currentStage|loopFlag"; the
                        // entries part is a comma list of "flag:userId:stage" items.
                        var parts = action.Split('|');

                        // The first part contains the list of autho values
                        var authoValues = parts[0].Split(',').ToList().Where(o => o != "").ToList();

                        // A row whose actions string has fewer than four '|' parts throws here and
                        // fails the whole request.
                        data.WorkflowStageNumber = Convert.ToInt32(parts[2]);
                        var _isLoop = Convert.ToInt32(parts[3]);
                        // Extract the user IDs where A is true and workflow stage number is less than the current workflow stage number
                        var _returnedIds = authoValues.Where(o => Convert.ToInt32(o.Split(':')[2]) < data.WorkflowStageNumber && o.Split(':')[0] == "A")
                                                    .Select(o => Convert.ToInt32(o.Split(':')[1])).ToList();

                        // Only the first entry's third field decides whether sequence checks apply
                        // at all.
                        var autho = authoValues[0].Split(':');

                    var _isAuthoSequence = autho[2];
                    // && binds tighter than ||, so the record is blocked when the caller already
                    // approved earlier, when the first entry both contains "R:" and names the
                    // caller, or when the loop flag is not 1. Example: "A:5:1,P:7:2|x|2|1" gives 1
                    // for user 7 and 0 for user 5. A first entry whose stage field is "0" gives 0
                    // for everyone.
                    data.CanApproveRecord = _isAuthoSequence == "0" ? 0 : (
                             (_returnedIds.Contains(Convert.ToInt32(_uId)) || (authoValues[0].Contains("R:") && authoValues[0].Contains(":" + _uId + ":") || _isLoop != 1)) ? 0 : 1);
                    }
                    else
                    {
                        // Rows with no actions string are stage 0 and can't be approved by anyone.
                        data.WorkflowStageNumber = 0;
                        data.CanApproveRecord = 0;
                        data.LastActionBy = "Inserted by ";
                    }
                    // For ApproveReject only the rows this user may approve are kept; every other
                    // action keeps all rows, and "Execute" depends on this.
                    if (payment.Action != "ApproveReject" || ( payment.Action == "ApproveReject" && data.CanApproveRecord == 1))
                    {
                        results.Add(data);
                    }
                }
                // The procedure reports validation errors in an ErrorMsg column of the first row;
                // an empty result leaves errorMsg as "".
                if (_dt.Rows.Count > 0)
                {
                    errorMsg = _dt.Rows[0]["ErrorMsg"].ToString();
                }
                // The follow-up writes run only for a real insert: action "add", a user allowed to
                // create, and no error text from the procedure.
                if (payment.Action == "add" && payment.CanUserCreate == "1" && string.IsNullOrWhiteSpace(errorMsg))
                {
                    // This is the id the procedure wrote to p_LastInsertedIdentity during the
                    // insert call above.
                    var lastInsertedId = Convert.ToInt64(_command.Parameters["p_LastInsertedIdentity"].Value.ToString());
                    List<approveRejectWorkflow> approveRejectWorkflows = new List<approveRejectWorkflow>()
                    {
                        new approveRejectWorkflow()
                        {
                            // "I" with the new primary key asks approveRejectWorkflow to start
                            // this record's workflow; the first result row returns the key and the
                            // stage name.
                            aproveReject="I",
                            moduleName = "AOE and IEC Payments",
                            modulePrimaryKey = lastInsertedId,
                            userId = Convert.ToInt32(_uId)
                        }
                    };
                    var _dt1 = getApproveRejectWorkflow(approveRejectWorkflows, "appRej",conn,tran);
                    // Rows[0] is read without a check, so an empty result from
                    // approveRejectWorkflow throws and the endpoint rolls back the insert.
                    var lstAppId = _dt1.Rows[0]["modulePrimaryKey"].ToString();

                    // Fetches page 1 of up to five rows through the "get" action, so the record
                    // just inserted can be found by id and given its stage name.
                    var getInsertedPayment = LatestgetPayments(payment,conn,tran);
                    var updateStatusOfValidateData = getInsertedPayment.Where(pay => pay.PaymentULBId.ToString() == lstAppId).ToList();

                    // Index 0 throws if the new id is not among the rows LatestgetPayments
                    // returned, which also rolls the insert back.
                    updateStatusOfValidateData[0].Status = _dt1.Rows[0]["workFlowStageName"].ToString();
                    // Saves the stage name as the record's status through
                    // UPDATEAeoandIecPAYMENTSTRACKING, on the same transaction.
                    updatePayments(updateStatusOfValidateData, _uId,conn,tran);

                    // The new status is also copied into both in-memory lists; First() on results
                    // throws if this page of results does not contain the new id.
                    getInsertedPayment.Where(pay => pay.PaymentULBId.ToString() == lstAppId).First().Status = _dt1.Rows[0]["workFlowStageName"].ToString();
                    //payment pushed to approval stage and will be moved to debit
                    results.Where(pay => pay.PaymentULBId.ToString() == lstAppId).First().Status = _dt1.Rows[0]["workFlowStageName"].ToString();

                    // The limit is charged with Amount plus TDS, so 1000 with 100 TDS takes 1100;
                    // rejection in ApproveReject credits the same sum back.
                    adjustPaymentLimit(Convert.ToInt32(_uId), lastInsertedId, "Debit", payment.Amount + payment.TDS,payment.PayeeConfigType,conn,tran);
                }
        
                // The total count is taken from the output parameter, so it covers every matching
                // row, not just this page.
                return new PaymentULBOpt()
                {
                    payments = results,
                    TotalNoOfRecords = Convert.ToInt32(_command.Parameters["p_TotalNoOfRecords"].Value.ToString()),
                    canUserCreate = payment.CanUserCreate,
                    ErrorMsg= errorMsg
                };
            }
            catch (Exception ex)
            {
                LMSBankApi.Services.CommanCls.logerrors("PaymentULBApiController", "GetAcccountList", ex);
                throw;
            }
        }
        /// <summary>
        /// Runs the same procedure and row mapping as getPayments but forces action "get", page 1,
        /// size 5 and zero ids. getPayments uses it to reload recent rows after an insert, and it
        /// returns only the list, without totals or error text.
        /// </summary>
        public List<PaymentULB> LatestgetPayments(PaymentULB payment, Oracle.ManagedDataAccess.Client.OracleConnection conn, Oracle.ManagedDataAccess.Client.OracleTransaction tran)
        {
            try
            {
                clsEncr EDC = new clsEncr();
                var _uId = EDC.DecryptStringAES(payment.UserId);
                
                if (payment.Action == "add")
                {

                    List<approveRejectWorkflow> approveRejectWorkflows = new List<approveRejectWorkflow>()
                {
                    new approveRejectWorkflow()
                    {
                        moduleName = "AOE and IEC Payments",
                        userId = Convert.ToInt32(_uId)
                    }
                };
                    var _dtr = getApproveRejectWorkflow(approveRejectWorkflows, "get", conn, tran);
                    payment.CanUserCreate = _dtr.Rows.Count == 0 ? "0" : "1";
                }
                Oracle.ManagedDataAccess.Client.OracleCommand _command = new Oracle.ManagedDataAccess.Client.OracleCommand();
                // Zeros for the id and config values mean the call reads rows instead of acting on
                // one record, whatever the request held.
                _command.Parameters.Add("p_PaymentULBId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = 0;
                _command.Parameters.Add("p_ULBAccountId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = payment.ULBAccountId;
                _command.Parameters.Add("p_ConfigType", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = 0;
                _command.Parameters.Add("p_ConfigId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = 0;
                _command.Parameters.Add("p_Amount", Oracle.ManagedDataAccess.Client.OracleDbType.Double).Value = payment.Amount;
                _command.Parameters.Add("p_Remark", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = payment.Remark;
                _command.Parameters.Add("p_userId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = _uId;
                _command.Parameters.Add("p_Action", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = "get";
                _command.Parameters.Add("p_Ids", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = payment.filterIds;
                _command.Parameters.Add("p_CanUserCreate", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = payment.CanUserCreate;

                _command.Parameters.Add("p_filterConfigType", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = payment.filterConfigType;
                _command.Parameters.Add("p_filterAmount", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = payment.filterAmount;
                _command.Parameters.Add("p_filterRemark", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = payment.filterRemark;
                _command.Parameters.Add("p_filterStatus", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = payment.filterStatus;
                // Only five rows are fetched, so the record just inserted has to fall within that
                // first page under the request's sort and filters.
                _command.Parameters.Add("p_PageNo", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = 1; ;
                _command.Parameters.Add("p_PageSize", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = 5;
                _command.Parameters.Add("p_SortValue", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = payment.SortValue;
                _command.Parameters.Add("p_TDS", Oracle.ManagedDataAccess.Client.OracleDbType.Double).Value = payment.TDS;
                _command.Parameters.Add("p_IT", Oracle.ManagedDataAccess.Client.OracleDbType.Double).Value = payment.IT;
                _command.Parameters.Add("p_IGST", Oracle.ManagedDataAccess.Client.OracleDbType.Double).Value = payment.IGST;
                _command.Parameters.Add("p_CGST", Oracle.ManagedDataAccess.Client.OracleDbType.Double).Value = payment.CGST;
                _command.Parameters.Add("p_SGST", Oracle.ManagedDataAccess.Client.OracleDbType.Double).Value = payment.SGST;
                _command.Parameters.Add("p_SECDEP", Oracle.ManagedDataAccess.Client.OracleDbType.Double).Value = payment.SECDEP;
                _command.Parameters.Add("p_MobileAuthentication", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = payment.MobileAuthentication == true ? 1 : 0;
                _command.Parameters.Add("p_selectedUlbId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = payment.ulbId;
                _command.Parameters.Add("p_selectedChildUlbId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = payment.ulbChildId;
                _command.Parameters.Add("p_TotalNoOfRecords", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Direction = ParameterDirection.Output;
                _command.Parameters.Add("p_LastInsertedIdentity", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Direction = ParameterDirection.Output;

                var _dt = ClsOracleDataBase.GetTransactionDataTable("ADDAeoandIecPAYMENTSTRACKING", _command, conn, tran);




                List<PaymentULB> results = new List<PaymentULB>();
                int count = 0;
                foreach (DataRow r in _dt.Rows)
                {
                    count++;
                    PaymentULB data = new PaymentULB();
                    data.PaymentULBId = Convert.ToInt32(r["AeoandIecPaymentId"]);
                    data.ULBAccountId = r["ULBAccountId"].ToString();
                    data.PayeeConfigType = r["ConfigType"].ToString();
                    data.PayeeConfigId = r["ConfigId"].ToString();
                    data.PayeeName = EDC.Decrypt(r["Payeename"].ToString());
                    data.Remark = r["Remark"].ToString();
                    data.Amount = Convert.ToDouble(r["Amount"]);
                    data.Status = r["Status"].ToString();
                    data.DebitAccountNumber = EDC.Decrypt(r["DEBITACCOUNTNUMBER"].ToString());
                    data.DebitACHName = EDC.Decrypt(r["DEBITACHNAME"].ToString());
                    data.DebitIFSC = r["DEBITIFSC"].ToString();
                    data.CreditAccountNumber = EDC.Decrypt(r["CREDITACCOUNTNUMBER"].ToString());
                    data.CreditIFSC = r["CREDITIFSC"].ToString();
                    data.CreatedDate = r["CreatedDate"].ToString();
                    data.CreditACHName = EDC.Decrypt(r["CREDITACHNAME"].ToString());
                    data.CreditACHMobile = EDC.Decrypt(r["CREDITACHMOBILE"].ToString());
                    data.StructureTypeName = r["STRUCTURETYPENAME"].ToString();
                    data.MobileAuthentication = r["MobileAuthentication"] != DBNull.Value ? Convert.ToBoolean(r["MobileAuthentication"]) : false;
                    // Unlike getPayments, this checks DBNull and whitespace first and converts the
                    // raw value, so "  " becomes 0 instead of throwing.
                    data.TDS = r["TDS"] == DBNull.Value || string.IsNullOrWhiteSpace(r["TDS"].ToString()) ? 0 : Convert.ToDouble(r["TDS"]);
                    data.CGST = r["CGST"] == DBNull.Value || string.IsNullOrWhiteSpace(r["CGST"].ToString()) ? 0 : Convert.ToDouble(r["CGST"]);
                    data.SGST = r["SGST"] == DBNull.Value || string.IsNullOrWhiteSpace(r["SGST"].ToString()) ? 0 : Convert.ToDouble(r["SGST"]);
                    data.IGST = r["IGST"] == DBNull.Value || string.IsNullOrWhiteSpace(r["IGST"].ToString()) ? 0 : Convert.ToDouble(r["IGST"]);
                    data.SECDEP = r["SECDEP"] == DBNull.Value || string.IsNullOrWhiteSpace(r["SECDEP"].ToString()) ? 0 : Convert.ToDouble(r["SECDEP"]);
                    data.IT = r["IT"] == DBNull.Value || string.IsNullOrWhiteSpace(r["IT"].ToString()) ? 0 : Convert.ToDouble(r["IT"]);
                    data.JobCardNumber = r["JOBCARDNUMBER"].ToString();
                    data.UserId = EDC.EncryptStringAES(r["userId"].ToString());
                    string action = r["actionuserids"] != DBNull.Value ? r["actionuserids"].ToString().Replace("-1", r["userId"].ToString()) : "";
                    data.Status = r["status"] != DBNull.Value ? r["status"].ToString() : "";

                    // The stage and approve-flag rules below match getPayments; change both
                    // together so that listing and reloading agree.
                    if (action != "")
                    { // Split the input by '|'
                        var parts = action.Split('|');

                        // The first part contains the list of autho values
                        var authoValues = parts[0].Split(',').ToList().Where(o => o != "").ToList();

                        data.WorkflowStageNumber = Convert.ToInt32(parts[2]);
                        var _isLoop = Convert.ToInt32(parts[3]);
                        // Extract the user IDs where A is true and workflow stage number is less than the current workflow stage number
                        var _returnedIds = authoValues.Where(o => Convert.ToInt32(o.Split(':')[2]) < data.WorkflowStageNumber && o.Split(':')[0] == "A")
                                                    .Select(o => Convert.ToInt32(o.Split(':')[1])).ToList();

                        var autho = authoValues[0].Split(':');

                        var _isAuthoSequence = autho[2];
                        data.CanApproveRecord = _isAuthoSequence == "0" ? 0 : (
                                 (_returnedIds.Contains(Convert.ToInt32(_uId)) || (authoValues[0].Contains("R:") && authoValues[0].Contains(":" + _uId + ":") || _isLoop != 1)) ? 0 : 1);
                    }
                    else
                    {
                        data.WorkflowStageNumber = 0;
                        data.CanApproveRecord = 0;
                        data.LastActionBy = "Inserted by ";
                    }
                    // The Action here is the caller's original one, not "get", so an ApproveReject
                    // caller still sees only the rows they may approve.
                    if (payment.Action != "ApproveReject" || (payment.Action == "ApproveReject" && data.CanApproveRecord == 1))
                    {
                        results.Add(data);
                    }
                }
               
                return results;
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Sends workflow entries to Oracle as
        /// &lt;rows&gt;&lt;xmldata&gt;…&lt;/xmldata&gt;&lt;/rows&gt; XML in chunks of at most 1000
        /// and merges every returned table into one. "appRej" calls approveRejectWorkflow, "get"
        /// calls GetWorkFlowStatus, and any other Action passes an empty procedure name. An empty
        /// list makes no database call and returns an empty table.
        /// </summary>
        public DataTable getApproveRejectWorkflow(List<approveRejectWorkflow> appRejWorkflow, string Action, Oracle.ManagedDataAccess.Client.OracleConnection conn, Oracle.ManagedDataAccess.Client.OracleTransaction tran)
        {
            try
            {
                DataTable _datatable = new DataTable();
                var result = new StringBuilder();
                result.Append("<rows>");
                Oracle.ManagedDataAccess.Client.OracleCommand _command = new Oracle.ManagedDataAccess.Client.OracleCommand();
                int count = 0;
                foreach (approveRejectWorkflow app in appRejWorkflow)
                {
                    count++;
                    // modulePrimaryKey is left out when it is 0, which is how the "get" lookups
                    // ask about the module in general rather than one record. Values are
                    // concatenated without XML escaping, and customerId is a fixed literal.
                    result.Append("<xmldata> <moduleName>" + app.moduleName + "</moduleName>" +
                        (app.modulePrimaryKey == 0 ? "" : "<modulePrimaryKey>" + app.modulePrimaryKey.ToString() + "</modulePrimaryKey>")
                        + "<userId>" + app.userId.ToString() + "</userId><aproveReject>" + app.aproveReject + "</aproveReject><customerId>" + 3707.ToString() + "</customerId></xmldata>");
                    // Flushes at each 1000th item and at the last one. Example: 2500 entries give
                    // three calls, of 1000, 1000 and 500 entries.
                    if (count % 1000 == 0 || count == appRejWorkflow.Count)
                    {
                        result.Append("</rows>");
                        _command = new Oracle.ManagedDataAccess.Client.OracleCommand();
                        _command.Parameters.Add("p_xmlData", Oracle.ManagedDataAccess.Client.OracleDbType.Clob).Value = result.ToString();
                        // Merge adds each chunk's rows to the table returned to the caller, so
                        // callers see a single result.
                        _datatable.Merge(ClsOracleDataBase.GetTransactionDataTable(Action == "appRej" ? "approveRejectWorkflow" : Action == "get" ? "GetWorkFlowStatus" : "", _command,conn,tran));
                        // A new builder starts for the next chunk, so no entries are sent twice.
                        result = new StringBuilder();
                        result.Append("<rows>");
                    }
                }
                return _datatable;
            }
            catch (Exception ex)
            {
                LMSBankApi.Services.CommanCls.logerrors("PaymentULBApiController", "GetAcccountList", ex);
                throw;
            }
        }



        /// <summary>
        /// Writes status, approval flags and remarks for each payment to
        /// UPDATEAeoandIecPAYMENTSTRACKING as XML, batched like getApproveRejectWorkflow.
        /// updatedByUserId is written as given; ApproveReject passes the encrypted client id and
        /// getPayments passes the decrypted one.
        /// </summary>
        public void updatePayments(List<PaymentULB> payments,string updatedByUserId, Oracle.ManagedDataAccess.Client.OracleConnection conn, Oracle.ManagedDataAccess.Client.OracleTransaction tran)
        {
            try
            {
                clsEncr EDC = new clsEncr();
                var result = new StringBuilder();
                result.Append("<rows>");
                Oracle.ManagedDataAccess.Client.OracleCommand _command = new Oracle.ManagedDataAccess.Client.OracleCommand();
                int count = 0;
                foreach (PaymentULB pay in payments)
                {
                    count++;
                    // Each record's UserId is decrypted here, so it must hold the AES form that
                    // getPayments produces. Every "&" in the finished fragment becomes "&amp;" so
                    // that remarks such as "A & OE" still parse as XML.
                    result.Append(("<xmldata> <AeoandIecPaymentId>" + pay.PaymentULBId.ToString() + "</AeoandIecPaymentId><ConfigType>" + pay.PayeeConfigType + "</ConfigType><ConfigId>" + pay.PayeeConfigId +
                        "</ConfigId><Amount>" + pay.Amount.ToString() + "</Amount><Remark>" + pay.Remark + "</Remark><Status>" + pay.Status + "</Status><isExecuted>" + pay.IsExecuted.ToString() + "</isExecuted><userId>" + EDC.DecryptStringAES(pay.UserId) + "</userId>" +
                        "<approvedRejected>" + pay.ApprovedRejected.ToString() + "</approvedRejected><RejectionRemark>" + pay.RejectionRemarks + "</RejectionRemark><UpdatedBy>" + updatedByUserId + "</UpdatedBy></xmldata>").Replace("&", "&amp;"));
                    // One procedure call per 1000 payments and one for the remainder; an empty
                    // list makes no call.
                    if (count % 1000 == 0 || count == payments.Count)
                    {
                        result.Append("</rows>");
                        _command = new Oracle.ManagedDataAccess.Client.OracleCommand();
                        _command.Parameters.Add("p_xmlData", Oracle.ManagedDataAccess.Client.OracleDbType.Clob).Value = result.ToString();
                        // The full XML of the batch, including remarks, is written to the
                        // information log before the call.
                        CommanCls.informationLog("PaymentUlb", "ApproveReject", "UPDATEAeoandIecPAYMENTSTRACKING SP CALL " + result.ToString(), "557");
                        ClsOracleDataBase.GetTransactionDataTable("UPDATEAeoandIecPAYMENTSTRACKING", _command,conn,tran);
                        result = new StringBuilder();
                        result.Append("<rows>");
                    }
                }
            }
            catch (Exception ex)
            {
             CommanCls.informationLog("PaymentUlb", "ApproveReject", "UPDATEAeoandIecPAYMENTSTRACKING SP CALL Error "+ex.Message, "566");

                LMSBankApi.Services.CommanCls.logerrors("PaymentULBApiController", "GetAcccountList", ex);
                throw;
            }
        }



        /// <summary>
        /// Moves the selected payments the caller may approve to the next workflow stage and
        /// records the decision. A rejection credits the held Amount plus TDS back to the limit,
        /// and an "A" decision then runs ExecutionMethod for the same ids. Everything shares one
        /// transaction, so a failure in execution also undoes the approvals.
        /// </summary>
        [HttpPost]
        [Route("ApproveReject")]
        public IHttpActionResult ApproveReject(string userId, string selectedIds, string approveReject, PaymentULB payment)
        {
            using (var conn = new Oracle.ManagedDataAccess.Client.OracleConnection(ClsOracleDataBase.getConnectionString()))
            {
                conn.Open();
                var tran = conn.BeginTransaction();
                try
                {
                    clsEncr EDC = new clsEncr();

                    var _result = 0;
                    //approve and reject section
                    payment.UserId = userId;
                    payment.Action = "ApproveReject";
                    // An empty selection is sent as "-1" rather than "" in the p_Ids filter.
                    payment.filterIds = selectedIds == "" ? "-1" : selectedIds;
                    var approveAndRejectLogUserRemark = payment.RejectionRemarks;
                    var _modelName = "AOE and IEC Payments";
                    // With Action "ApproveReject", getPayments returns only the rows where
                    // CanApproveRecord is 1.
                    var getApproveRecords = getPayments(payment,conn,tran);
                    List<PaymentULB> pay = getApproveRecords.payments;
                    if (pay.Count > 0)
                    {
                        foreach (var g in pay)
                        {
                        // This lookup gets no conn or tran, so it runs outside this transaction
                        // and cannot see its uncommitted changes; Rows[0] must exist.
                        var _approvewfData = CommanCls.GetNextWorkflowDetailsForPaymentApproval(g.PaymentULBId, _modelName, approveReject);
                          _result = Convert.ToInt32(_approvewfData.Rows[0]["LastWorkflowStageNumber"].ToString());
                            var worklowStageNumber = Convert.ToInt32(_approvewfData.Rows[0]["workFlowStageNumber"].ToString());
                         var workflowConfigId = Convert.ToInt32(_approvewfData.Rows[0]["workflowConfigId"].ToString());
                            g.Status = _approvewfData.Rows[0]["workFlowStageName"].ToString();
                            // The decision is final (1) when the next stage is 0 or is the last
                            // stage number; otherwise the record stays pending (0) at its new
                            // stage.
                            g.ApprovedRejected = worklowStageNumber == 0 || worklowStageNumber == _result ? 1 : 0;
                            payment.LastActionBy = userId;
                            // The reject test ignores case, but the execution test below compares
                            // approveReject with "A" exactly.
                            if (approveReject.Equals("R", StringComparison.OrdinalIgnoreCase))
                            {
                                g.RejectionRemarks = approveAndRejectLogUserRemark;
                                // The limit is credited with the same Amount + TDS sum that was
                                // debited when the payment was created.
                                adjustPaymentLimit(Convert.ToInt32(EDC.DecryptStringAES(payment.UserId)), g.PaymentULBId, "Credit", g.Amount + g.TDS, g.PayeeConfigType, conn, tran);
                            }
                            // Records this user's decision against the workflow config returned
                            // above, inside the transaction.
                            CommanCls.UpdateWorkflowAfterPaymentStatusChange(g.PaymentULBId, _modelName, approveReject, workflowConfigId, Convert.ToInt32(EDC.DecryptStringAES(userId)),conn,tran);


                        }

                        // All status changes are written in one batch after the loop, with the
                        // still-encrypted userId as UpdatedBy.
                        updatePayments(pay, userId, conn, tran);
                        // Execution runs on every "A" call, whether or not the last stage was
                        // reached; ExecutionMethod reloads the records with Action "Execute".
                        if (approveReject == "A")
                        {
                            //execution 
                            ExecutionMethod(userId, selectedIds, payment, conn, tran);
                        }

                        tran.Commit();
                        return Ok(pay);
                    }


                    // When there is nothing to approve an empty list is returned and Commit is
                    // never called.
                    return Ok(new List<Payment>());
                }
                catch (Exception ex)
                {
                    LMSBankApi.Services.CommanCls.logerrors("PaymentsApiController", "FT", ex);
                    tran.Rollback();
                    CommanCls.informationLog("PaymentUlb", "ApproveReject", "error main "+ex.Message, "662");

                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }


         }
        /// <summary>
        /// Debits or credits a payee limit through adjustLimitANOENICEPayments; debitCredit is
        /// "Debit" when a payment is created and "Credit" when it is rejected. It runs only on the
        /// caller's transaction.
        /// </summary>
        public void adjustPaymentLimit(int userid, long recordid,string debitCredit,double amount,string configType, Oracle.ManagedDataAccess.Client.OracleConnection conn, Oracle.ManagedDataAccess.Client.OracleTransaction tran)
        {
            try
            {
                Oracle.ManagedDataAccess.Client.OracleCommand _command = new Oracle.ManagedDataAccess.Client.OracleCommand();
                _command.Parameters.Add("p_userid", Oracle.ManagedDataAccess.Client.OracleDbType.Int16).Value = userid;
                _command.Parameters.Add("p_pid", Oracle.ManagedDataAccess.Client.OracleDbType.Int16).Value = recordid;
                _command.Parameters.Add("p_debitcredit", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = debitCredit;
                _command.Parameters.Add("p_amount", Oracle.ManagedDataAccess.Client.OracleDbType.Double).Value = amount;
                // configType must be numeric text: "1" becomes 1, while "" or "IEC" throws
                // FormatException and rolls back the caller's transaction.
                _command.Parameters.Add("p_configType", Oracle.ManagedDataAccess.Client.OracleDbType.Int16).Value = Convert.ToInt16(configType);
                
                ClsOracleDataBase.ExecuteNonQueryTransaction("adjustLimitANOENICEPayments", _command, conn, tran);

            }
            catch (Exception ex)
            {
                LMSBankApi.Services.CommanCls.logerrors("adjustPaymentLimit", "", ex);
                throw;
            }
        }



        /// <summary>
        /// HTTP entry for ExecutionMethod: it validates the selected payments, queues bank
        /// transfers for the valid ones and commits; any exception rolls everything back.
        /// </summary>
        [HttpPost]
        [Route("Execute")]
        public IHttpActionResult Execute(string userId, string selectedIds, PaymentULB payment)
        {
            using (var conn = new Oracle.ManagedDataAccess.Client.OracleConnection(ClsOracleDataBase.getConnectionString()))
            {
                conn.Open();
                var tran = conn.BeginTransaction();
                try
                {
                    var pay = ExecutionMethod(userId, selectedIds, payment, conn, tran);





                    tran.Commit();



                    return Ok(pay);
                }
                catch (Exception ex)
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
        /// Reloads the selected payments, writes a validation message into each Status (or "" if it
        /// passes) and builds transfer rows for the valid ones. A payment with TDS produces two
        /// rows, a TDS transfer and the main transfer, linked by a shared match id. All rows go to
        /// InsertIntoTransactionQueue on the caller's transaction, and the whole list is returned,
        /// invalid ones included.
        /// </summary>
        public List<PaymentULB> ExecutionMethod(string userId, string selectedIds, PaymentULB payment, Oracle.ManagedDataAccess.Client.OracleConnection conn, Oracle.ManagedDataAccess.Client.OracleTransaction trans)
        {
            try
            {

                clsEncr EDC = new clsEncr();

                payment.UserId = userId;
                // With Action "Execute", getPayments applies no approve filter, so every selected
                // record comes back.
                payment.Action = "Execute";
                payment.filterIds = selectedIds == "" ? "-1" : selectedIds;
                var pay = getPayments(payment, conn, trans).payments;
                foreach (var s in pay)
                {
                        
                    // Checks run in order and the first failure wins. Example: PayeeConfigType
                    // "2", PayeeConfigId "0" and Amount 500 give "Payee Config Required"; all
                    // checks passing give "".
                    s.Status = s.PayeeConfigType == "0" ? "Payee Config Required" :
                             s.PayeeConfigId == "0" ? "Payee Config Required" :
                             s.Amount <= 0 ? "should be greater Than 0" :
                             s.Remark == "" ? "Remark is required" : "";
                }
              
                 //where i.Status == "" selective pay and sending to execute

                 var TransactionQueue = new List<AeoNIecTransactionQueue>();
                Random random = new Random();
                // Only payments that passed validation are queued; the others keep their message
                // and are returned unqueued.
                foreach (var trn in pay.Where(i => i.Status == ""))
                {
                    string tdsMatchId = "";
                    // TDS greater than 0 adds a separate transfer of the TDS amount to the TDS
                    // account linked to the debit account.
                    if (trn.TDS>0)
                    {
                        Random r = new Random();
                        AeoNIecTransactionQueue tdstrn = new AeoNIecTransactionQueue();
                        int trancount = r.Next(0, 9999);
                        // The id is a yyyyMMddHHmmssfff timestamp followed by an unpadded number
                        // from 0 to 9998, and it is shared with the main transfer below.
                        tdsMatchId = DateTime.Now.ToString("yyyyMMddHHmmssfff") + trancount.ToString();
                        // Rows[0] is read without a check, so a debit account with no TDS account
                        // row throws and stops execution.
                        DataTable tdsDetails=getTDSAccountDetails(trn.DebitAccountNumber);
                        var tdsifsc= tdsDetails.Rows[0]["ifsccode"].ToString();
                        // Debit account number and name come decrypted from getPayments and are
                        // encrypted again for the queue.
                        tdstrn.debitAcctNo = EDC.Encrypt(trn.DebitAccountNumber);
                        // The TDS account's number and name are copied as stored, with no
                        // encryption step.
                        tdstrn.creditAcctNo = tdsDetails.Rows[0]["accountnumber"].ToString();
                        tdstrn.txnAmount = trn.TDS.ToString();
                        tdstrn.transParticular = trn.PaymentULBId.ToString() + "tds";
                        tdstrn.tranRemarks = "payments tds";
                        tdstrn.Remarks = trn.Remark.ToString();
                        tdstrn.debitIfsc = trn.DebitIFSC;
                        tdstrn.creditIfsc = tdsifsc;
                        tdstrn.debitAccName = EDC.Encrypt(trn.DebitACHName);
                        tdstrn.creditAccName = tdsDetails.Rows[0]["accountname"].ToString();
                        // The TDS leg uses IsSameBankIFSCCode to pick the mode, while the main leg
                        // below compares the IFSC prefixes directly.
                        tdstrn.transactionMode =CommanCls.IsSameBankIFSCCode(trn.DebitIFSC, tdsifsc) ?"Fund Trans":"NEFT";
                        tdstrn.moduleName = "AOE and IEC Payments tds";
                        tdstrn.creditAccMobile = trn.CreditACHMobile;
                        tdstrn.DebitIsNotionalPoolAccount = trn.DebitIsNotionalPoolAccount;
                        tdstrn.tdsMatchId = tdsMatchId;
                        tdstrn.isTds = 1;
                        TransactionQueue.Add(tdstrn);
                    }
                    // The main transfer carries the full Amount; TDS is a separate transfer, which
                    // together make up the Amount + TDS charged at creation.
                    var trns = new AeoNIecTransactionQueue();
                    trns.debitAcctNo = EDC.Encrypt(trn.DebitAccountNumber);
                    trns.creditAcctNo = EDC.Encrypt(trn.CreditAccountNumber);
                    trns.txnAmount = trn.Amount.ToString();
                    trns.transParticular = trn.PaymentULBId.ToString();
                    trns.tranRemarks = "payments";
                    trns.Remarks = trn.Remark.ToString();
                    trns.debitIfsc = trn.DebitIFSC;
                    trns.creditIfsc = trn.CreditIFSC;
                    trns.debitAccName = EDC.Encrypt(trn.DebitACHName);
                    // checkEncrypted returns the name unchanged if it already decrypts, and
                    // encrypts it otherwise.
                    trns.creditAccName = checkEncrypted(trn.CreditACHName);
                    trns.transactionMode =trn.StructureTypeName;
                    // This replaces the StructureTypeName just assigned. Matching first four IFSC
                    // characters mean the same bank, so "ABCD0000001" and "ABCD0000002" give "Fund
                    // Trans"; an IFSC shorter than four characters throws.
                    trns.transactionMode = trn.DebitIFSC.Substring(0, 4) == trn.CreditIFSC.Substring(0, 4) ? "Fund Trans" : "NEFT";
                    trns.creditAccMobile = EDC.Encrypt(trn.CreditACHMobile);
                    trns.moduleName = "AOE and IEC Payments";
                    trns.DebitIsNotionalPoolAccount = trn.DebitIsNotionalPoolAccount;
                    // Without TDS this is "", so only paired transfers share a match id.
                    trns.tdsMatchId = tdsMatchId;
                    trns.isTds = 0;
                    TransactionQueue.Add(trns);

                }
                CommanCls.informationLog("PaymentUlb", "ApproveReject", "inside execution "+JsonConvert.SerializeObject(TransactionQueue), "821");
                // The creator id is decrypted here, while the caller passes the encrypted id
                // elsewhere.
                InsertIntoTransactionQueue(TransactionQueue, EDC.DecryptStringAES(userId), conn, trans);

                CommanCls.informationLog("PaymentUlb", "ApproveReject", "after insertion ", "826");
                // Returned rows keep their validation messages, so the client can see which
                // payments were not queued.
                return pay;
            }
            catch (Exception ex)
            {
                LMSBankApi.Services.CommanCls.logerrors("PaymentsApiController", "FT", ex);
                throw;

            }

        }

        /// <summary>
        /// Looks up the TDS account linked to a debit account through getTDSAccountDetails. It runs
        /// on its own connection, not on the caller's transaction.
        /// </summary>
        public DataTable getTDSAccountDetails(string accountnumber)
        {
            try
            {
                Oracle.ManagedDataAccess.Client.OracleCommand command = new Oracle.ManagedDataAccess.Client.OracleCommand();
                // checkEncrypted makes sure the lookup key is in encrypted form, whichever form
                // the caller passed.
                command.Parameters.Add("p_accountnumber", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = checkEncrypted(accountnumber);
                command.Parameters.Add("p_Cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                return ClsOracleDataBase.GetDataTable("getTDSAccountDetails", command);
            }
            catch (Exception ex)
            {
                LMSBankApi.Services.CommanCls.logerrors("getTDSAccountDetails", "", ex);
                throw;
            }
        }


        /// <summary>
        /// Returns data unchanged if clsEncr.Decrypt accepts it, and returns EDC.Encrypt(data) if
        /// Decrypt throws. A plain string that happens to decrypt without error is returned as
        /// plain text.
        /// </summary>
        public string checkEncrypted(string data)
        {
            clsEncr EDC = new clsEncr();
            try
            {
                var _a = EDC.Decrypt(data);
                return data;
            }
            catch
            {
                return EDC.Encrypt(data);
                
            }
        }

        /// <summary>
        /// Writes transfer rows to ADDTOAEONIECTRANSACTIONQUEUE as XML, up to 1000 per call, on the
        /// caller's transaction. Each row is given status "I" and the creator id; an empty list
        /// makes no call.
        /// </summary>
        public static void InsertIntoTransactionQueue(
     List<AeoNIecTransactionQueue> transactions,
     string createdByUserId, Oracle.ManagedDataAccess.Client.OracleConnection conn, Oracle.ManagedDataAccess.Client.OracleTransaction tran)
        {
            try
            {
                var xml = new StringBuilder();
                xml.Append("<rows>");
                Oracle.ManagedDataAccess.Client.OracleCommand _command = new Oracle.ManagedDataAccess.Client.OracleCommand();
                int count = 0;
                foreach (var t in transactions)
                {
                    count++;
  
                    // Fields are concatenated as they are, with no "&" escaping (unlike
                    // updatePayments), so every value has to be valid XML text; the encrypted
                    // fields are written in their stored form.
                    xml.Append(("<xmldata> " +
                        "<debitAcctNo>" + t.debitAcctNo + "</debitAcctNo>" +
                        "<creditAcctNo>" + t.creditAcctNo + "</creditAcctNo>" +
                        "<refNo>" + t.refNo + "</refNo>" +
                        "<txnAmount>" + t.txnAmount + "</txnAmount>" +
                        "<transParticular>" + t.transParticular + "</transParticular>" +
                        "<tranRemarks>" + t.tranRemarks + "</tranRemarks>" +
                        "<Remarks>" + t.Remarks + "</Remarks>" +
                        "<tranId>" + t.tranId + "</tranId>" +
                        "<debitIfsc>" + t.debitIfsc + "</debitIfsc>" +
                        "<creditIfsc>" + t.creditIfsc + "</creditIfsc>" +
                        "<debitAccName>" + t.debitAccName + "</debitAccName>" +
                        "<creditAccName>" + t.creditAccName + "</creditAccName>" +
                        "<creditAccCode>" + t.creditAccCode + "</creditAccCode>" +
                        "<creditAccAddress>" + t.creditAccAddress + "</creditAccAddress>" +
                        "<creditAccEmailId>" + t.creditAccEmailId + "</creditAccEmailId>" +
                        "<transactionMode>" + t.transactionMode + "</transactionMode>" +
                        "<debitAccMobile>" + t.debitAccMobile + "</debitAccMobile>" +
                        "<creditAccMobile>" + t.creditAccMobile + "</creditAccMobile>" +
                        "<mmid>" + t.mmid + "</mmid>" +
                        "<batchId>" + t.batchId + "</batchId>" +
                        "<status>I</status>" +
                        "<solId>" + t.solId + "</solId>" +
                        "<creditsolId>" + t.creditsolId + "</creditsolId>" +
                        "<moduleName>" + t.moduleName + "</moduleName>" +
                        "<currentBalance>" + t.DebitAccountCurrentBalance.ToString() + "</currentBalance>" +
                        "<DebitIsNotionalPoolAccount>" + t.DebitIsNotionalPoolAccount + "</DebitIsNotionalPoolAccount>" +
                        "<CreditIsNotionalPoolAccount>" + t.CreditIsNotionalPoolAccount + "</CreditIsNotionalPoolAccount>" +
                        "<DebitNotionalAccountNumber>" + t.DebitNotionalAccountNumber + "</DebitNotionalAccountNumber>" +
                        "<CreditNotionalAccountNumber>" + t.CreditNotionalAccountNumber + "</CreditNotionalAccountNumber>" +
                        "<TdsMatchId>" + t.tdsMatchId + "</TdsMatchId>" +
                        "<IsTds>" + t.isTds.ToString() + "</IsTds>" +
                        "<CREATEDBY>" + createdByUserId + "</CREATEDBY>" +
                        "</xmldata>"));
                    // Same flush rule as the other XML builders: every 1000th row and the last
                    // row, with a fresh builder after each call.
                    if (count % 1000 == 0 || count == transactions.Count)
                    {
                        xml.Append("</rows>");
                        _command = new Oracle.ManagedDataAccess.Client.OracleCommand();
                        _command.Parameters.Add("p_xmlData", Oracle.ManagedDataAccess.Client.OracleDbType.Clob).Value = xml.ToString();
                      // The whole batch XML is serialized to JSON and written to the information
                      // log before the procedure runs.
                      CommanCls.informationLog("PaymentUlb", "ApproveReject", "ADDTOAEONIECTRANSACTIONQUEUE CAlling " +
                          JsonConvert.SerializeObject(xml.ToString()), "937");
                        ClsOracleDataBase.GetTransactionDataTable("ADDTOAEONIECTRANSACTIONQUEUE", _command, conn, tran);
                        xml = new StringBuilder();
                        xml.Append("<rows>");
                    }
                }                
            }
            catch (Exception ex)
            {
                LMSBankApi.Services.CommanCls.logerrors("CommanCls", "AddToTransactionQueue", ex);
                throw;
            }
        }


        /// <summary>
        /// Creates an OTP for approving a payment and sends it by SMS. Returns -1 outside the
        /// BOD–EOD window, 1 once the OTP row exists, and an empty 200 when the input is rejected
        /// or no row comes back.
        /// </summary>
        [HttpGet]
        [Route("GetAuthorizationOTP")]
        public IHttpActionResult GetAuthorizationOTP(string username, string mobileNumber, string paymentid, string userId, string OTPVerify)
        {
            clsEncr EDC = new clsEncr();
            username = EDC.DecryptStringAES(username);
            mobileNumber = EDC.DecryptStringAES(mobileNumber);
            userId = EDC.DecryptStringAES(userId);
            paymentid = EDC.DecryptStringAES(paymentid);
            BODEODConfigMasterOrclBAL objBODEODConfigMasterOrclBAL = new BODEODConfigMasterOrclBAL();
            // If no BOD/EOD config is found the time check is skipped and OTPs can be issued at
            // any hour.
            BODNEODConfigMasterModel modelBODNEODConfigMaster = objBODEODConfigMasterOrclBAL.GetBODNEODConfigData();
            if (modelBODNEODConfigMaster != null)
            {
                TimeSpan bodTime = TimeSpan.Parse(modelBODNEODConfigMaster.BOD);
                TimeSpan eodTime = TimeSpan.Parse(modelBODNEODConfigMaster.EOD);
                TimeSpan currentTime = DateTime.Now.TimeOfDay;
                // The window is inclusive and uses server local time. Example: BOD 09:00 and EOD
                // 17:00 reject 08:59 and 17:01 but accept 17:00.
                if (currentTime < bodTime || currentTime > eodTime)
                {
                    return Ok(-1);
                }
            }
            // The decrypted mobile number must be exactly 10 characters; otherwise no OTP is made
            // and an empty 200 is returned.
            if (username != null && mobileNumber.ToString().Length == 10)
            {
                try
                {
                    Random rnd = new Random();
                    // The OTP text comes from CommanCls.GetOTPOrDefault; the Random created above
                    // plays no part in it.
                    string _finalOtpNumber = LMSBankApi.Services.CommanCls.GetOTPOrDefault();
                    string _msg = null;
                    var _encryptOtp = EDC.Encrypt(_finalOtpNumber);
                    // The country prefix "91" is added, so a 10-digit number becomes a
                    // 12-character value, and that value is also encrypted.
                    var strMobileNo = string.IsNullOrEmpty(mobileNumber) ? "" : "91" + mobileNumber;
                    var _encryptMobileNumber = EDC.Encrypt(strMobileNo);

                    Oracle.ManagedDataAccess.Client.OracleCommand _command = new Oracle.ManagedDataAccess.Client.OracleCommand();
                    // Both plain and encrypted forms of the OTP and mobile number go to the
                    // procedure, which builds the SMS text and stores the record.
                    _command.Parameters.Add("p_userid", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = Convert.ToInt32(userId);
                    _command.Parameters.Add("p_mobileNumber", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = strMobileNo;
                    _command.Parameters.Add("p_Msg", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = _msg;
                    _command.Parameters.Add("p_otp", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = _finalOtpNumber;
                    _command.Parameters.Add("p_paymentid", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = paymentid;
                    _command.Parameters.Add("v_verifyImportOTP", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = OTPVerify;

                    _command.Parameters.Add("v_encryptOtpNumber", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = _encryptOtp;
                    _command.Parameters.Add("v_encryptMobileNumber", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = _encryptMobileNumber;

                    _command.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    DataTable _dtResult = ClsOracleDataBase.GetDataTable("GENERATEAOENIECPAYMENTOTP", _command);
                    if (_dtResult != null && _dtResult.Rows.Count > 0)
                    {
                        string mobile_no = _dtResult.Rows[0]["MOBILE_NO"].ToString()?.Trim() ?? "";
                        string message = _dtResult.Rows[0]["MESSAGE"].ToString()?.Trim() ?? "";
                        // A missing isDevMode setting counts as "true", so unless it is set to
                        // false the call returns 1 without sending any SMS.
                        bool isDevMode = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["isDevMode"] ?? "true");
                        if (isDevMode)
                        {
                            return Ok(1);
                        }
                        // The SMS goes only when the procedure returned both a number and a
                        // message; the gateway's reply is logged, not checked.
                        if (!string.IsNullOrEmpty(mobile_no) && !string.IsNullOrEmpty(message))
                        {
                            LMSBankApi.Services.CommanCls.logerrors("PaymentsULBController", "GetAuthorizationOTP", "called SendSmsMessage Method");
                            string response = LMSBankApi.Services.CommanCls.SendSmsMessage(mobile_no, message);
                            LMSBankApi.Services.CommanCls.logerrors("PaymentsULBController", "GetAuthorizationOTP", "Got Response : " + response);
                        }
                        return Ok(1);
                    }
                    // Reached when the procedure returns no row; the empty 200 differs from the 1
                    // returned on success.
                    return Ok();
                }
                catch (Exception ex)
                {
                    LMSBankApi.Services.CommanCls.logerrors("Payments", "GetValidateEmailAndMobileNumber", ex);
                    throw ex;
                }

            }
            else
            {
                return Ok();
            }


        }

        /// <summary>
        /// Checks an entered OTP against the one stored for the payment and user. Returns a
        /// PaymentApproval whose ErrorMsg is "OTP Expired", "Invalid OTP" or unset, together with
        /// the MobileAuthenticationRequired flag.
        /// </summary>
        [Route("VerifyPaymentApprovalOtp")]
        [HttpGet]
        public IHttpActionResult VerifyPaymentApprovalOtp(string UserId, string mobileNumber, string otpNumber, string paymentFileId, string OTPVerify)
        {
            try
            {
                DataSet _dtResult = new DataSet();
                clsEncr EDC = new clsEncr();
                UserId = EDC.DecryptStringAES(UserId);
                mobileNumber = EDC.DecryptStringAES(mobileNumber);
                otpNumber = EDC.DecryptStringAES(otpNumber);
                paymentFileId = EDC.DecryptStringAES(paymentFileId);
                // The number is prefixed and encrypted the same way GetAuthorizationOTP did, so
                // the procedure can match the stored encrypted value.
                mobileNumber = "91" + mobileNumber.ToString();
                mobileNumber = EDC.Encrypt(mobileNumber);
                PaymentApproval _model = new PaymentApproval();
                Oracle.ManagedDataAccess.Client.OracleCommand _command = new Oracle.ManagedDataAccess.Client.OracleCommand();
                _command.Parameters.Add("v_UserId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                _command.Parameters.Add("v_mobileNumber", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = mobileNumber;
                _command.Parameters.Add("v_paymentId", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = paymentFileId;
                _command.Parameters.Add("v_verifyImportOTP", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = OTPVerify;
                _command.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                _command.Parameters.Add("v_cursor1", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                _dtResult = ClsOracleDataBase.GetDataSet("VERIFYAOENIECPAYMENTOTP", _command);
                DataTable _dt1 = _dtResult.Tables[0];
                DataTable _checkIfOTPExpired = _dtResult.Tables[1];
                // Each row overwrites the model, so when several rows come back the last one
                // decides the result.
                foreach (DataRow dr in _dt1.Rows)
                {
                    _model.otp = EDC.Decrypt(dr["OTP"].ToString());
                    _model.userId = Convert.ToInt32(dr["USERID"].ToString());
                    _model.MOBILE_NO = EDC.Decrypt(dr["MOBILE_NO"].ToString());
                    _model.CREATION_DATE = Convert.ToDateTime(dr["CREATION_DATE"].ToString());
                    if (dr["OTP_CREATION_DATE"] != DBNull.Value)
                    {
                        var _dtmm = Convert.ToDateTime(dr["OTP_CREATION_DATE"]);
                        // Expiry is two minutes by local clock. Example: an OTP created at
                        // 10:00:00 is expired from 10:02:00.001.
                        if ((DateTime.Now - _dtmm) > TimeSpan.FromMinutes(2))
                        {
                            _model.ErrorMsg = "OTP Expired";
                        }
                    }
                    // The flag is read from the first row of the second cursor, once for each row
                    // of the first cursor.
                    if (_checkIfOTPExpired.Rows.Count > 0)
                    {
                        _model.MobileAuthenticationRequired = (_checkIfOTPExpired.Rows[0]["MobileAuthentication"] != DBNull.Value ? Convert.ToBoolean(_checkIfOTPExpired.Rows[0]["MobileAuthentication"]) : false);
                    }
                }
                // A wrong OTP replaces any "OTP Expired" message; a correct but expired OTP keeps
                // "OTP Expired". With no rows the model keeps its starting values and the
                // comparison uses those.
                if (_model.otp != otpNumber)
                {
                    _model.ErrorMsg = "Invalid OTP";
                    return Ok(_model);
                }
                return Ok(_model);                
            }
            catch (Exception ex)
            {
                LMSBankApi.Services.CommanCls.logerrors("Payments", "VerifyPaymentApprovalOtp", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Opens the named template file from the configured template folder and returns the header
        /// names of its first sheet.
        /// </summary>
        [Route("GetTemplateFileColumns")]
        [HttpPost]
        public IHttpActionResult GetTemplateFileColumns(string tfn)
        {
            try
            {
                var columnnames = new List<string>();
                // GetTemplateFilePath throws UnauthorizedAccessException for names that resolve
                // outside the configured folder; that reaches the catch, is logged and rethrown.
                string _templatePath = GetTemplateFilePath(System.Configuration.ConfigurationManager.AppSettings["uploadTemplateFilePath"].ToString(), tfn);
                using (var stream = File.Open(_templatePath, FileMode.Open, FileAccess.Read))
                {
                    var _excel = ExcelDataReader.ExcelReaderFactory.CreateReader(stream);
                    // UseHeaderRow makes the first sheet row the DataTable column names, which are
                    // what this endpoint returns.
                    var _excelConfig = new ExcelDataReader.ExcelDataSetConfiguration()
                    {
                        ConfigureDataTable = _ => new ExcelDataReader.ExcelDataTableConfiguration() { UseHeaderRow = true }
                    };

                    var dataSet = _excel.AsDataSet(_excelConfig);
                    foreach (DataColumn column in dataSet.Tables[0].Columns)
                    {
                        columnnames.Add(column.ColumnName);
                    }
                    
                }
                return Ok(columnnames);
            }
            catch (Exception ex)
            {
                LMSBankApi.Services.CommanCls.logerrors("PaymentsApiController", "GetAcccountList", ex);
                throw;
            }
        }

        /// <summary>
        /// Builds basePath + fileName and requires the full result to sit under basePath's
        /// directory. Example: "C:\T\" gives root "C:\T\"; "a.xlsx" resolves to "C:\T\a.xlsx" and
        /// is returned, while "..\a.xlsx" resolves to "C:\a.xlsx" and throws.
        /// </summary>
        private static string GetTemplateFilePath(string basePath, string fileName)
        {
            // Appending "_" before taking the directory name makes a basePath that ends in a
            // separator resolve to that folder itself.
            string _root = Path.GetDirectoryName(Path.GetFullPath(basePath + "_"));
            if (!_root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                _root += Path.DirectorySeparatorChar;
            }
            // basePath and fileName are joined by plain concatenation, so basePath must end with a
            // separator for the file to land inside that folder.
            string _fullPath = Path.GetFullPath(basePath + fileName);
            if (!_fullPath.StartsWith(_root, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("Invalid template file name.");
            }
            return _fullPath;
        }

        /// <summary>
        /// Saves the request's uploaded files under ~/ImportFiles with unique names and returns the
        /// last saved name. Returns null when nothing was saved, a message outside the BOD–EOD
        /// window, and "Something went wrong" on any exception instead of an error status.
        /// </summary>
        [HttpPost]
        [Route("PostFile")]
        public string PostFile()
        {
            try
            {
                LMSBankApi.Services.CommanCls.informationLog("PaymentULBApiController", "PostFile", "Starts execution of the PostFile function ", "Step 1");


                var _path = System.Web.HttpContext.Current.Server.MapPath("~/ImportFiles/");

                // File.Exists is false for a folder, so CreateDirectory runs on every call; it
                // does nothing when the folder already exists.
                if (!File.Exists(_path))
                {
                    string dirPath = _path;
                    System.IO.Directory.CreateDirectory(dirPath);
                }
                string fileName = null;
                BODEODConfigMasterOrclBAL objBODEODConfigMasterOrclBAL = new BODEODConfigMasterOrclBAL();
                BODNEODConfigMasterModel modelBODNEODConfigMaster = objBODEODConfigMasterOrclBAL.GetBODNEODConfigData();
                if (modelBODNEODConfigMaster != null)
                {
                    TimeSpan bodTime = TimeSpan.Parse(modelBODNEODConfigMaster.BOD);
                    TimeSpan eodTime = TimeSpan.Parse(modelBODNEODConfigMaster.EOD);
                    TimeSpan currentTime = DateTime.Now.TimeOfDay;
                    // Same inclusive local-time window as the OTP endpoint; outside it no file is
                    // saved.
                    if (currentTime < bodTime || currentTime > eodTime)
                    {
                        return "File upload is disabled between BOD and EOD time.";
                    }
                }
                var httpRequest = System.Web.HttpContext.Current.Request;
                if (httpRequest.Files.Count > 0)
                {
                    List<string> lstFiles = new List<string>();

                    foreach (string file in httpRequest.Files)
                    {
                        var postedFile = httpRequest.Files[file];
                        string _name = Path.GetFileNameWithoutExtension(postedFile.FileName);
                        string _ext = Path.GetExtension(postedFile.FileName);
                        // Files whose extension CommanCls.IsServerExecutable flags are skipped
                        // without any message.
                        if (CommanCls.IsServerExecutable(_ext))
                        {
                            continue;
                        }

                        // create a new file name every time a file is uploaded
                        string _date = _name + "_" + System.Guid.NewGuid().ToString() + "_" + DateTime.Now.ToString("dd-MM-yyyy") + _ext;
                        // The new name is original name + "_" + GUID + "_" + dd-MM-yyyy +
                        // extension, so two uploads of "pay.xlsx" on the same day still get
                        // different files.
                        var filePath = System.Web.HttpContext.Current.Server.MapPath("~/ImportFiles/" + _date);

                        postedFile.SaveAs(filePath);
                        lstFiles.Add(filePath);
                        // With several files only the last saved name is returned, although every
                        // file is written to disk.
                        fileName = _date;

                        string uploadedFileName = _date;
                        int fileSize = postedFile.ContentLength;
                        string fileType = postedFile.ContentType;
                        string uploadedAt = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                        string remoteIP = System.Web.HttpContext.Current?.Request?.UserHostAddress;

                        // If behind a proxy, you can check for forwarded IP
                        string forwardedFor = System.Web.HttpContext.Current?.Request?.Headers["X-Forwarded-For"];
                        if (!string.IsNullOrEmpty(forwardedFor))
                        {
                            // When X-Forwarded-For is present its first listed address replaces
                            // UserHostAddress in the log line.
                            remoteIP = forwardedFor.Split(',').FirstOrDefault();
                        }

                        string userName = System.Web.HttpContext.Current.User?.Identity?.IsAuthenticated == true
                            ? System.Web.HttpContext.Current.User.Identity.Name
                            : "Anonymous";

                        // Log message
                        string logMessage = $"File Uploaded | Name: {uploadedFileName} | Original Name: {_name} | Size: {fileSize} bytes | Type: {fileType} | Uploaded At: {uploadedAt} | IP Address: {remoteIP} | Uploaded By: {userName}";

                        CommanCls.informationLog("PaymentULBApiController", "PostFile", logMessage, "1102");

                    }
                }
                LMSBankApi.Services.CommanCls.informationLog("PaymentULBApiController", "PostFile", "Function End", "Step 2 End");


                // This name is what the client later passes, in encrypted form, to
                // GetAndInsertImportFileData.
                return fileName;
            }
            catch (Exception ex)
            {
                LMSBankApi.Services.CommanCls.logerrors("PaymentsApiController", "PostFile", ex);
                return "Something went wrong";
            }
        }

        /// <summary>
        /// Imports an uploaded Excel file of payments and returns one page of import rows. A user
        /// with a workflow entry gets an import record, the sheet is bulk-loaded into a validation
        /// table and checked by the upload procedure, and the file goes to the archive or error
        /// folder. All database work shares one transaction that is committed at the end.
        /// </summary>
        [Route("GetAndInsertImportFileData")]
        [HttpPost]
        public IHttpActionResult GetAndInsertImportFileData(string userId, string fileName, int pageNo, string ULBAccountId, string ulbid,string childId,string MobileAuthentication = "0")
        {
            using (var conn = new Oracle.ManagedDataAccess.Client.OracleConnection(ClsOracleDataBase.getConnectionString()))
            {
                conn.Open();
                var tran = conn.BeginTransaction();
                try
                {


                    List<approveRejectWorkflow> approveRejectWorkflows = new List<approveRejectWorkflow>();
                    clsEncr EDC = new clsEncr();

                    // Number of records to be displayed at a time
                    int _pageSize = 5;
                    //to update the status of the file in the m_upload 
                    var _moduleName = "Upload AOE And IEC Payments";



                    ImportOracBAL _import = new ImportOracBAL();
                    var _uId = EDC.DecryptStringAES(userId);
                    approveRejectWorkflows.Add(new approveRejectWorkflow()
                    {
                        moduleName = _moduleName,
                        userId = Convert.ToInt32(_uId)
                    });
                    // The "get" lookup on the upload module decides creation rights, as in
                    // getPayments; without them nothing is imported but the listing below still
                    // runs.
                    var _dt = getApproveRejectWorkflow(approveRejectWorkflows, "get",conn,tran);
                    var _canUserCreate = _dt.Rows.Count == 0 ? 0 : 1;

                    bool userIdFound = false;
                    // The import record is created with the file name still encrypted; a 0 id
                    // skips the file processing below.
                    var importid = _canUserCreate==1? _import.InsertImportDataAEOandIECPayments(fileName, userId, _moduleName, ULBAccountId, ulbid, childId, conn, tran):0;
               
                    if (importid != 0 && _canUserCreate==1)
                    {

                        string _TargetPath = System.Configuration.ConfigurationManager.AppSettings["ProcessingSourceFolder"].ToString();
                        var _import1 = new ImportOracBAL();
                        string _Errorfile = System.Configuration.ConfigurationManager.AppSettings["ErrorFile"].ToString();
                        string _Archivefile = System.Configuration.ConfigurationManager.AppSettings["ArchivedFolder"].ToString();
                        string _ErrorFolder = System.Configuration.ConfigurationManager.AppSettings["ErrorFolder"].ToString();
                        var _import12 = new ImportOracBAL();
                        // The name is decrypted only now, to find the file in
                        // ProcessingSourceFolder.
                        fileName = EDC.DecryptStringAES(fileName);
                        try
                        {
                            // File errors inside this try are caught below and recorded against
                            // the import, so the transaction still commits with that error status.
                            using (var stream = File.Open(Path.Combine(_TargetPath, fileName), FileMode.Open, FileAccess.Read))
                            {
                                var _excel = ExcelDataReader.ExcelReaderFactory.CreateReader(stream);
                                var _excelConfig = new ExcelDataReader.ExcelDataSetConfiguration()
                                {
                                    ConfigureDataTable = _ => new ExcelDataReader.ExcelDataTableConfiguration() { UseHeaderRow = true }
                                };

                                var dataSet = _excel.AsDataSet(_excelConfig);
                                //remove blank columns
                                var workSheet = dataSet.Tables[0];

                                // Going backwards keeps indexes valid while removing. Example:
                                // [Amount, Column3, Remark] removes only Column3; any header
                                // containing "column" in any case is dropped.
                                for (int i = (workSheet.Columns.Count - 1); i >= 0; i--)
                                {
                                    if ((workSheet.Columns[i].ColumnName.IndexOf("Column", StringComparison.OrdinalIgnoreCase)) >= 0)
                                        workSheet.Columns.RemoveAt(i);
                                }

                                // Encrypt PayeeAccountNumber
                                string originalColumnName = "Payee Account Number";
                                string tempColumnName = "Temp Payee Account Number"; // Temporary column name
                                // Account numbers are encrypted into a new column before loading;
                                // a null cell becomes "".
                                workSheet.Columns.Add(tempColumnName, typeof(string));
                                foreach (DataRow row in workSheet.Rows)
                                {
                                    if (row[originalColumnName] != DBNull.Value)
                                    {
                                        row[tempColumnName] = EDC.Encrypt(row[originalColumnName].ToString());
                                    }
                                    else
                                    {
                                        row[tempColumnName] = string.Empty;
                                    }
                                }
                                // After the rename the encrypted column sits last in the table, so
                                // the bulk insert has to match columns by name, not position.
                                workSheet.Columns.Remove(originalColumnName);
                                workSheet.Columns[tempColumnName].ColumnName = originalColumnName; // Rename temp column back to original name
                               
                                // The sheet is loaded into tblValidateAEOANDIECPAYMENTSTRACKING on
                                // the same transaction, tagged with the import id.
                                dynamic _result = ClsOracleDataBase.bulkInsertForUploadUsingArrBinding(workSheet, "tblValidateAEOANDIECPAYMENTSTRACKING", importid.ToString(),conn,tran,1);
                               
                                stream.Close();
                                // A load without error runs the upload procedure, which returns
                                // one row per invalid record.
                                if (_result.isError == 0)
                                {
                                    var _File = _Errorfile + fileName + "_" + importid + ".txt";
                                    var result = _import12.CallUploadSp("AEOANDIECPAYMENTSTRACKING", _uId, importid.ToString(), _File, conn, tran, Convert.ToInt32(ulbid), Convert.ToInt32(childId));                                    
                                    // userIdFound is true only when the procedure reported no
                                    // errors.
                                    if (result.Rows.Count == 0)
                                    {
                                        userIdFound = true;
                                    }

                                    // The file is archived even when some rows fail; those
                                    // failures go to a separate error file.
                                    System.IO.File.Move(Path.Combine(_TargetPath, fileName), Path.Combine(_Archivefile, fileName));

                                    // Each error becomes a line "srno:errormessage" in the file
                                    // named after the import, written outside the transaction.
                                    if (result != null && result.Rows.Count != 0)
                                    {
                                        StringBuilder _log = new StringBuilder();

                                        foreach (DataRow _dr in result.Rows)
                                        {
                                            _log.Append(_dr["srno"].ToString() + ":" + _dr["errormessage"].ToString() + Environment.NewLine);
                                        }
                                        System.IO.File.WriteAllText(_File, _log.ToString());
                                    }
                                }
                                else
                                {
                                    // A failed load sends the file to the error folder, replacing
                                    // any file of the same name, and sets the import status to -1
                                    // with the loader's message.
                                    var sourcePath = System.IO.Path.Combine(_TargetPath, fileName);

                                    var destinationPath = System.IO.Path.Combine(_ErrorFolder, fileName);
                                    // Check if the destination file already exists
                                    if (File.Exists(destinationPath))
                                    {
                                        // Replace the existing file
                                        File.Delete(destinationPath);
                                    }
                                    System.IO.File.Move(sourcePath, destinationPath);
                                    _import12.UpdateAEOANDIECPAYMENTSTRACKINGImportData(fileName, _uId, _result.message, -1, importid, conn, tran);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception from reading or processing takes the same error-folder
                            // path, storing the exception text; if this move also fails the outer
                            // catch rolls everything back.
                            var sourcePath = System.IO.Path.Combine(_TargetPath, fileName);

                            var destinationPath = System.IO.Path.Combine(_ErrorFolder, fileName);
                            // Check if the destination file already exists
                            if (File.Exists(destinationPath))
                            {
                                // Replace the existing file
                                File.Delete(destinationPath);
                            }
                            System.IO.File.Move(sourcePath, destinationPath);
                            _import12.UpdateAEOANDIECPAYMENTSTRACKINGImportData(fileName, _uId, ex.Message, -1, importid, conn, tran);
                        }
                    }
                    int totalnoofrecords = 0;
                    // Client ids of "undefined" become 0; the page size is fixed at five.
                    var resultdt = _import.GetImportFileDataAEOIECPayments(userId, _moduleName, pageNo, _pageSize, ref totalnoofrecords,0, Convert.ToInt32(MobileAuthentication), ulbid == "undefined" ? 0 :  Convert.ToInt32(ulbid), childId == "undefined" ? 0 : Convert.ToInt32(childId),conn,tran);

                    foreach (DataRow dr in resultdt.Rows)
                    {

                        //logic for user permissions
                        var resact = dr["actionuserids"].ToString().Replace("-1", dr["userId"].ToString());
                        // The stage and approve-flag rules match getPayments and are written into
                        // the DataTable row, which must already have these columns.
                        if (resact != "")
                        {
                            var authoValues = resact.Split('|')[0].Split(',').ToList().Where(o=>o!="").ToList();


                            dr["workflowStageNumber"] = Convert.ToInt32(resact.Split('|')[2]);
                            var _isLoop = Convert.ToInt32(resact.Split('|')[3]);
                            // Extract the user IDs where A is true and workflow stage number is less than the current workflow stage number
                            var _returnedIds = authoValues.Where(o => Convert.ToInt32(o.Split(':')[2]) < Convert.ToInt32(dr["workflowStageNumber"]) && o.Split(':')[0] == "A")
                                                        .Select(o => Convert.ToInt32(o.Split(':')[1])).ToList();
                            var autho = authoValues[0].Split(':');                         

                            var _isAuthoSequence = autho[2];
                            dr["canApproveRecord"] = _isAuthoSequence == "0" ? 0 : (
                                     (_returnedIds.Contains(Convert.ToInt32(_uId))|| (authoValues[0].Contains("R:") && authoValues[0].Contains(":" + _uId + ":") || _isLoop != 1)) ? 0 : 1);

                        }
                        else
                        {
                            dr["workflowStageNumber"] = 0;
                            dr["canApproveRecord"] = 0;
                        }
                        // A non-empty customer id is encrypted before the table is returned.
                        if (dr["customerid"].ToString() != "")
                        {
                            dr["customerid"] = EDC.EncryptStringAES(dr["customerid"].ToString());
                        }
                        // A username made of two encrypted parts joined by a space is decrypted
                        // part by part; a name without a space stays as stored.
                        if (dr["username"] != DBNull.Value && !string.IsNullOrEmpty(dr["username"].ToString()) && dr["username"].ToString().Contains(" "))
                        {
                            dr["username"] = EDC.Decrypt(dr["username"].ToString().Split(' ')[0]) + " " + EDC.Decrypt(dr["username"].ToString().Split(' ')[1]);
                        }
                    }

                    // The commit comes after building the response rows, so the import and the
                    // error status written above are kept even when the file failed.
                    tran.Commit();
                    return Ok(new { resultdt, totalnoofrecords, userIdFound, importid });
                }
                catch (Exception ex)
                {
                    LMSBankApi.Services.CommanCls.logerrors("PaymentsApiController", "GetAndInsertImportFileData", ex);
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
        /// Moves an imported file to its next workflow stage and, once the last stage approves,
        /// hands it to EXECUTEAEOIECBULKFILE for execution. Returns an empty list in every
        /// successful case.
        /// </summary>
        [HttpPost]
        [Route("ApproveRejectFile")]
        public IHttpActionResult ApproveRejectFile(string userId, int iid, string approveReject, string ulbId, string childId, string RejectionRemarks = "", int mobileAuthentication = 0)
        {
            using (var conn = new Oracle.ManagedDataAccess.Client.OracleConnection(ClsOracleDataBase.getConnectionString()))
            {
                conn.Open();
                var tran = conn.BeginTransaction();

                try
                {
                    clsEncr EDC = new clsEncr();
                    ImportOracBAL _ob = new ImportOracBAL();

                    List<approveRejectWorkflow> appRejWorkFlow = new List<approveRejectWorkflow>();
                    var _lastWorkFlowStageNumber = 0;
                    var _result = 0;
                    var _moduleName = "Upload AOE And IEC Payments";

                    // Reads import rows in the transaction; nothing here uses the result, but the
                    // call fails the request if the read fails.
                    var _validatedData = _ob.GetImportFileDataAEOIECPayments(userId, "Payments", 1, 5, ref _result, iid, mobileAuthentication, ulbId == "undefined" ? 0 : Convert.ToInt32(ulbId), childId == "undefined" ? 0 : Convert.ToInt32(childId),conn,tran);

                    var _uId= Convert.ToInt32(EDC.DecryptStringAES(userId));
                    // This lookup runs outside the transaction; with no rows nothing is updated
                    // and the empty transaction is committed.
                    var _approvewfData = CommanCls.GetNextWorkflowDetailsForPaymentApproval(iid, _moduleName, approveReject); 
                    if(_approvewfData.Rows.Count>0)
                    {
                        // The approval is complete when the next stage is 0 or equals the last
                        // stage number, the same rule ApproveReject uses for single payments.
                        _lastWorkFlowStageNumber = Convert.ToInt32(_approvewfData.Rows[0]["LastWorkflowStageNumber"].ToString());                         
                        var _workFlowStageNumber = Convert.ToInt32(_approvewfData.Rows[0]["workFlowStageNumber"].ToString());
                        var workflowConfigId = Convert.ToInt32(_approvewfData.Rows[0]["workflowConfigId"].ToString());
                        //pending stage? change the status who has approved. if approved the record is not to be qued for retry.
                        //else auto execution will be done

                        var isApprovalStageCompleted = (_workFlowStageNumber == 0 || _workFlowStageNumber == _lastWorkFlowStageNumber);
                        // The file's status, decision, remarks and completion flag are written
                        // before the workflow row is updated, inside the transaction.
                        updateImportDetails(_approvewfData.Rows[0]["workFlowStageName"].ToString(), iid, approveReject, mobileAuthentication, RejectionRemarks, _uId, isApprovalStageCompleted, conn, tran);
                        CommanCls.UpdateWorkflowAfterPaymentStatusChange(iid, _moduleName, approveReject, workflowConfigId, _uId, conn, tran);
                        // Non-short-circuit & gives the same result here; a file is queued only on
                        // an "A" decision at the final stage.
                        if (approveReject == "A" & isApprovalStageCompleted)
                        {
                            //to be queued for retrying the transaction after the proper configuration
                            SendToQueueFileRecords(iid, conn, tran);
                        }
                    }
                    tran.Commit();
                    return Ok(new List<Payment>());
                }
                catch (Exception ex)
                {
                    LMSBankApi.Services.CommanCls.logerrors("PaymentsApiController", "FT", ex);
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
        /// Sends a file's new stage name, decision, rejection remark and a 1/0 stage-complete flag
        /// to UPDATEAEOIECIMPORTDETAILS on the caller's transaction.
        /// </summary>
        public void updateImportDetails(string status, int importid,string approvereject,int mobileAuthentication, string RejectionRemark,int userid, bool isApprovalStageCompleted, Oracle.ManagedDataAccess.Client.OracleConnection conn, Oracle.ManagedDataAccess.Client.OracleTransaction tran)
        {
            try
            {
                Oracle.ManagedDataAccess.Client.OracleCommand _command = new Oracle.ManagedDataAccess.Client.OracleCommand();
                _command.Parameters.Add("p_status", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = status;
                _command.Parameters.Add("p_importid", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = importid;
                _command.Parameters.Add("p_approvereject", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = approvereject;
                _command.Parameters.Add("p_mobileAuthentication", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = mobileAuthentication;
                _command.Parameters.Add("p_rejectionRemark", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = RejectionRemark;
                _command.Parameters.Add("p_UserId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = userid;
                _command.Parameters.Add("p_ApprovedStageCompleted", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = (isApprovalStageCompleted == true ? 1 : 0);
               
                ClsOracleDataBase.GetTransactionDataTable("UPDATEAEOIECIMPORTDETAILS", _command,conn,tran);
            }
            catch (Exception ex)
            {
                LMSBankApi.Services.CommanCls.logerrors("ImportOracBAL", "updateImportDetails", ex);
                throw ex;
            }
        }


        /// <summary>
        /// Runs EXECUTEAEOIECBULKFILE for the import on the caller's transaction, so execution
        /// commits or rolls back with the approval.
        /// </summary>
        public void SendToQueueFileRecords(int importid, Oracle.ManagedDataAccess.Client.OracleConnection conn, Oracle.ManagedDataAccess.Client.OracleTransaction tran)
        {
            try
            {
                Oracle.ManagedDataAccess.Client.OracleCommand _command = new Oracle.ManagedDataAccess.Client.OracleCommand();
                _command.Parameters.Add("p_importid", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = importid;
                var _dt=ClsOracleDataBase.GetTransactionDataTable("EXECUTEAEOIECBULKFILE",_command,conn,tran);                
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Returns one page of five template payment rows for an import, with payee names
        /// decrypted, and the total row count.
        /// </summary>
        [Route("GetTemplateFilePaymentData")]
        [HttpPost]
        public IHttpActionResult GetTemplateFilePaymentData(string userId,string importid,int pageNo)
        {
            try
            {
                clsEncr EDC = new clsEncr();
                // Number of records to be displayed at a time
                int _pageSize = 5;
                ImportOracBAL _import = new ImportOracBAL();
                var _uId = EDC.DecryptStringAES(userId);
                int totalnoofrecords = 0;
                // The overload runs outside any transaction and sets totalnoofrecords through ref.
                var result = GetTemplateFilePaymentData(userId, importid, pageNo, _pageSize,ref totalnoofrecords);
                foreach (DataRow dr in result.Rows)
                {
                    // Null payee names are left as DBNull; other names are decrypted in place in
                    // the returned table.
                    if (dr["PAYEENAME"] != DBNull.Value)
                    {
                        dr["PAYEENAME"] = EDC.Decrypt(dr["PAYEENAME"].ToString());
                    }
                }
                
                return Ok(new { result, totalnoofrecords });



            }
            catch (Exception ex)
            {
                LMSBankApi.Services.CommanCls.logerrors("PaymentsApiController", "GetTemplateFilePaymentData", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Runs GETTEMPLATEFILEAEOIECPAYMENTDATA for the decrypted user and file id and returns the
        /// page; the total is written into the ref argument.
        /// </summary>
        public DataTable GetTemplateFilePaymentData(string userId, string importid, int pageNo, int pageSize,ref int totalnoofrecords)
        {
            DataTable _datatable = new DataTable();
            clsEncr EDC = new clsEncr();
            var _uId = EDC.DecryptStringAES(userId);
            try
            {
                Oracle.ManagedDataAccess.Client.OracleCommand _command = new Oracle.ManagedDataAccess.Client.OracleCommand();
                _command.Parameters.Add("p_userId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(_uId);
                _command.Parameters.Add("p_PageNo", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = pageNo;
                _command.Parameters.Add("p_PageSize", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = pageSize;
                _command.Parameters.Add("p_TotalNoOfRecords", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Direction = ParameterDirection.Output;
                _command.Parameters.Add("p_fileid", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = importid;
                _datatable = ClsOracleDataBase.GetDataTable("GETTEMPLATEFILEAEOIECPAYMENTDATA", _command);
                // The output parameter is read only after the call returns, and a non-numeric
                // value would throw here.
                totalnoofrecords = Convert.ToInt32(_command.Parameters["p_TotalNoOfRecords"].Value.ToString());
               
            }
            catch (Exception ex)
            {
                LMSBankApi.Services.CommanCls.logerrors("ImportOracBAL", "GetTemplateFilePaymentData", ex);
                throw;
            }
            return _datatable;
        }

        /// <summary>
        /// Rejects one payment record by id and returns an empty string; the procedure's result is
        /// not returned to the client.
        /// </summary>
        [HttpPost]
        [Route("RejectPaymentRecordSingle")]
        public IHttpActionResult RejectPaymentRecordSingle(string pid)
        {
            try
            {

                ImportOracBAL _ob = new ImportOracBAL();

                var result = RejectPaymentRecordSingleByid(pid);
                return Ok("");


            }
            catch (Exception ex)
            {
                LMSBankApi.Services.CommanCls.logerrors("PaymentsApiController", "RejectPaymentRecordSingle", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Calls REJECTAOEIECPAYMENTRECORDSINGLE outside any transaction; the string pid is sent as
        /// an Int32 parameter.
        /// </summary>
        public DataTable RejectPaymentRecordSingleByid(string pid)
        {
            DataTable _datatable = new DataTable();
            try
            {
                Oracle.ManagedDataAccess.Client.OracleCommand _command = new Oracle.ManagedDataAccess.Client.OracleCommand();
                _command.Parameters.Add("p_pid", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = pid;
                _datatable = ClsOracleDataBase.GetDataTable("REJECTAOEIECPAYMENTRECORDSINGLE", _command);
            }
            catch (Exception ex)
            {
                LMSBankApi.Services.CommanCls.logerrors("ImportOracBAL", "RejectPaymentRecordSingle", ex);
                throw;
            }
            return _datatable;
        }



        /// <summary>
        /// Returns the message column of the first row from CheckBudgetMasterdata, or an empty
        /// string when there are no rows.
        /// </summary>
        [Route("checkBudgetMasterData")]
        [HttpGet]
        public string CheckBudgetMasterData()
        {
            try
            {
                
                string result = string.Empty;
                    
                    Oracle.ManagedDataAccess.Client.OracleCommand _command = new Oracle.ManagedDataAccess.Client.OracleCommand();
                    
                    _command.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                    System.Data.DataTable _result = LMSBankApi.DAL.ClsOracleDataBase.GetDataTable("CheckBudgetMasterdata", _command);
                   
                    if (_result.Rows.Count > 0)
                    {
                        result = _result.Rows[0]["message"].ToString();
                      
                    }
                
                return  result;
            }
            catch (Exception ex)
            {
               LMSBankApi.Services.CommanCls.logerrors("PaymentsApiController", "CheckBudgetMasterdata", ex);
                throw;
            }

        }

    }
}
