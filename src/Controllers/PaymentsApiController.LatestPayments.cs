/*
 * Reads the most recent payment-tracking rows for a user, and reports whether an account is mapped
 * to a user, both through Oracle stored procedures. GetLatestPayments runs on a connection and
 * transaction passed in by its caller. It decrypts the incoming ids, calls ADDPAYMENTSTRACKING
 * with the action "get" for page 1 of size 5, and turns each row into a Payment. For each row it
 * re-encrypts the sensitive columns with EncryptStringAES and works out from the workflow string
 * whether the current user may approve it. CheckAccountismapped is an HTTP GET endpoint that takes
 * no caller transaction, decrypts the user id and returns the procedure's output message wrapped
 * in OkReponse.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using LMSBankApi.DAL;
using LMSBankApi.OracleServices;
using Oracle.ManagedDataAccess.Client;
using LMSBankApi.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ExcelDataReader;
using Oracle.ManagedDataAccess;
using Google.Apis.Auth;
using Google.Apis.PlayIntegrity.v1;
using Google.Apis.PlayIntegrity.v1.Data;
using System.Security.Cryptography;
using System.Net.Sockets;
using static Google.Apis.PlayIntegrity.v1.Data.DecodeIntegrityTokenRequest;

namespace LMSBankApi.Controllers
{
    public partial class PaymentsApiController : ApiController
    {
        /// <summary>
        /// Returns the procedure's rows mapped to Payment objects; when payment.Action is
        /// "ApproveReject" it keeps only the rows the decrypted user may approve. The method
        /// neither commits nor rolls back tran, so the caller decides the transaction's outcome.
        /// </summary>
        public List<Payment> GetLatestPayments(Payment payment, OracleConnection conn, OracleTransaction tran)
        {

            try
            {
                CommanCls.informationLog("PaymentsApiController", "GetLatestPayments", "Get Latest Payments", "Step 1");
                clsEncr en = new clsEncr();

                // userId arrives encrypted, and the plain value is used twice: it is sent as
                // p_userId and compared with the workflow user ids below, where Convert.ToInt32
                // throws if it is not a whole number.
                string userId = en.DecryptStringAES(payment.userId);

                // Storing values in dataTable in PaymentsTracking SP
                OracleCommand cmdPaymentTrackingEditLocal = new OracleCommand();

                // The account, structure, batch and tracking-id inputs are fixed at 0 for this
                // read; the user, customer, filter, sort and payee values below are what vary
                // between calls.
                cmdPaymentTrackingEditLocal.Parameters.Add("p_DebitAccountId", OracleDbType.Int32).Value = 0;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_CreditAccountId", OracleDbType.Int32).Value = 0;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_CreditAccountNumber", OracleDbType.Varchar2).Value = 0;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_Amount", OracleDbType.Double).Value = payment.Amount;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_Comments", OracleDbType.Varchar2).Value = payment.Comments;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_StructureId", OracleDbType.Int32).Value = 0;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_userId", OracleDbType.Int32).Value = userId;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_batchId", OracleDbType.Int32).Value = 0;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_Action", OracleDbType.Varchar2).Value = "get";
                cmdPaymentTrackingEditLocal.Parameters.Add("p_paymentsTrackingId", OracleDbType.Int32).Value = 0;
                // A null CustomerId passes null to the procedure; any other value, including an
                // empty string, goes through DecryptStringAES first.
                cmdPaymentTrackingEditLocal.Parameters.Add("p_CustomerId", OracleDbType.Int64).Value = (payment.CustomerId == null ? null : en.DecryptStringAES(payment.CustomerId));
                // Page 1 with a page size of 5 is fixed here, so the caller's own PageNo is not
                // used for paging; it is sent as p_CanUserCreate further down.
                cmdPaymentTrackingEditLocal.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = 1;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_PageSize", OracleDbType.Int32).Value = 5;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_SortValue", OracleDbType.Varchar2).Value = payment.SortValue;

                cmdPaymentTrackingEditLocal.Parameters.Add("p_filterSchemeName", OracleDbType.Varchar2).Value = payment.filterSchemeName;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_filterSubSchemeName", OracleDbType.Varchar2).Value = payment.filterSubSchemeName;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_filterWorkOrder", OracleDbType.Varchar2).Value = payment.filterWorkOrder;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_filterAmount", OracleDbType.Varchar2).Value = payment.filterAmount;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_filterComments", OracleDbType.Varchar2).Value = payment.filterComments;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_filterStatus", OracleDbType.Varchar2).Value = payment.filterStatus;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_Ids", OracleDbType.Varchar2).Value = payment.filterIds;
                // The ad hoc credit-account fields are sent only when CreditAccountId is non-zero
                // and are null otherwise; the name goes through Encrypt while a non-empty email
                // goes through DecryptStringAES, so the two travel in different forms.
                cmdPaymentTrackingEditLocal.Parameters.Add("p_addhoqCrditAcIFSC", OracleDbType.Varchar2).Value = (payment.CreditAccountId != 0 ? payment.CreditIFSC : null);
                cmdPaymentTrackingEditLocal.Parameters.Add("p_addhoqCrditAcName", OracleDbType.Varchar2).Value = (payment.CreditAccountId != 0 ? en.Encrypt(payment.CreditACHName) : null);
                cmdPaymentTrackingEditLocal.Parameters.Add("p_addhoqCrditAcCode", OracleDbType.Varchar2).Value = (payment.CreditAccountId != 0 ? payment.CreditACHCode : null);
                cmdPaymentTrackingEditLocal.Parameters.Add("p_addhoqCrditAcAddress", OracleDbType.Varchar2).Value = (payment.CreditAccountId != 0 ? payment.CrdeitACHAddress : null);
                cmdPaymentTrackingEditLocal.Parameters.Add("p_addhoqCrditMobile", OracleDbType.Varchar2).Value = (payment.CreditAccountId != 0 ? payment.CreditACHMobile : null);
                cmdPaymentTrackingEditLocal.Parameters.Add("p_addhoqCrditAcEmailID", OracleDbType.Varchar2).Value = (payment.CreditAccountId != 0 ? (!string.IsNullOrEmpty(payment.CreditACHEmailId) ? en.DecryptStringAES(payment.CreditACHEmailId) : null) : null);

                cmdPaymentTrackingEditLocal.Parameters.Add("p_DebitIsNotionalPoolAccount", OracleDbType.Varchar2).Value = payment.DebitIsNotionalPoolAccount;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_DebitMappedAccountId", OracleDbType.Varchar2).Value = payment.DebitMappedAccountId;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_CreditIsNotionalPoolAccount", OracleDbType.Varchar2).Value = payment.CreditIsNotionalPoolAccount;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_CreditMappedAccountId", OracleDbType.Varchar2).Value = payment.CreditMappedAccountId;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_CanUserCreate", OracleDbType.Int32).Value = payment.PageNo; //Passing Cross channel or Left MenuLink Attribute                  
                cmdPaymentTrackingEditLocal.Parameters.Add("p_SCHEMEID", OracleDbType.Int32).Value = 0;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_SUBSCHEMEID", OracleDbType.Int32).Value = 0;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_WORKORDERID", OracleDbType.Int32).Value = 0;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_PAYEETYPE", OracleDbType.Int32).Value = payment.PayeeType;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_PAYEEID", OracleDbType.Int32).Value = payment.PayeeId;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_INVOICEID", OracleDbType.Varchar2).Value = payment.InvoiceId;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_INVOICEFILE", OracleDbType.Varchar2).Value = payment.InvoiceFile;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_TDS", OracleDbType.Double).Value = payment.TDS;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_IT", OracleDbType.Double).Value = payment.IT;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_IGST", OracleDbType.Double).Value = payment.IGST;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_CGST", OracleDbType.Double).Value = payment.CGST;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_SGST", OracleDbType.Double).Value = payment.SGST;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_SECDEP", OracleDbType.Double).Value = payment.SECDEP;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_MobileAuthentication", OracleDbType.Int32).Value = (payment.MobileAuthentication == true ? 1 : 0);
                cmdPaymentTrackingEditLocal.Parameters.Add("p_selectedUlbId", OracleDbType.Varchar2).Value = payment.selectedULBId;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_selectedChildId", OracleDbType.Int32).Value = payment.selectedChildId;

                cmdPaymentTrackingEditLocal.Parameters.Add("p_TotalNoOfRecords", OracleDbType.Int32).Direction = ParameterDirection.Output;
                cmdPaymentTrackingEditLocal.Parameters.Add("p_LastInsertedIdentity", OracleDbType.Int32).Direction = ParameterDirection.Output;

                CommanCls.informationLog("PaymentsApiController", "GetLatestPayments", "SP ADDPAYMENTSTRACKING Exe", "Step 2");
                // Passes the caller's connection and transaction through; each returned row is
                // mapped in the loop below, and an empty table yields an empty list.
                DataTable dtPaymentTrackingEditLocal = ClsOracleDataBase.GetTransactionDataTable("ADDPAYMENTSTRACKING", cmdPaymentTrackingEditLocal, conn, tran, "");
                List<Payment> ltPendingPayments = new List<Payment>();
                int i = 0;
                foreach (DataRow rw in dtPaymentTrackingEditLocal.Rows)
                {
                    i += 1;
                    Payment objPayment = new Payment();

                    objPayment.PaymentsTrackingId = Convert.ToInt32(rw["PaymentsTrackingId"]);
                    objPayment.DebitAccountId = Convert.ToInt32(rw["DebitAccountId"]);
                    objPayment.DebitACHName = rw["DebitACHName"].ToString();
                    objPayment.CreditAccountId = Convert.ToInt32(rw["CreditAccountId"]);
                    objPayment.CreditACHName = checkDecrypted(rw["CreditACHName"].ToString());

                    // Account numbers are read through Decrypt and returned in EncryptStringAES
                    // form, the same form that the incoming ids are decoded from with
                    // DecryptStringAES.
                    objPayment.DebitAccountNumber = en.EncryptStringAES(en.Decrypt(rw["DebitAccountNumber"].ToString()));
                    objPayment.CreditAccountNumber = en.EncryptStringAES(checkDecrypted(rw["CreditAccountNumber"].ToString()));
                    objPayment.StructureId = Convert.ToInt32(rw["StructureId"]);
                    objPayment.StructureTypeName = rw["StructureTypeName"].ToString();
                    objPayment.Comments = rw["Comments"].ToString();
                    objPayment.Amount = Convert.ToDouble(rw["Amount"]);
                    // An empty or NULL isExecuted becomes 0: for example, DBNull gives "" from
                    // Convert.ToString, which selects the string "0", and that converts to 0.
                    objPayment.isExecuted = Convert.ToInt32(Convert.ToString(rw["isExecuted"]) == "" ? "0" : rw["isExecuted"]);
                    objPayment.refNumber = rw["refNumber"].ToString();
                    // The row's userId is returned encrypted, while its plain value is still used
                    // for the "-1" replacement on the next line.
                    objPayment.userId = en.EncryptStringAES(rw["userId"].ToString());
                    // Every "-1" substring in actionuserids is replaced with the row's user id, so
                    // with a row userId of 7 an entry "R:-1:1" becomes "R:7:1".
                    string actuserIds = rw["actionuserids"].ToString().Replace("-1", rw["userId"].ToString());
                    objPayment.status = rw["status"].ToString();
                    // A non-empty actionuserids is read as at least four '|'-separated parts. Part
                    // 0 is a comma list of Type:UserId:Stage entries, part 2 is the current
                    // workflow stage and part 3 is the AllowFirstStageRejectionbyothers flag; part
                    // 1 is not read. Fewer parts, or non-numeric values, make the indexing or
                    // Convert.ToInt32 throw.
                    if (actuserIds != "")
                    {
                        // Empty entries are dropped, so a trailing comma adds no blank entry; the
                        // list must still hold at least one entry for actnstageids[0] below.
                        List<string> actnstageids = actuserIds.Split('|')[0].Split(',').ToList().Where(o => o != "").ToList();
                        objPayment.workflowStageNumber = Convert.ToInt32(actuserIds.Split('|')[2]);
                        int AllowFirstStageRejectionbyothers = Convert.ToInt32(actuserIds.Split('|')[3]);
                        // Collects the user ids of "A" entries whose stage is below the current
                        // one. Example: with "A:12:1,A:15:2,A:18:3" and stage 3 this gives [12,
                        // 15], and entry 18 is left out because its stage is not below 3.
                        List<int> lstActorUserIds = actnstageids.Where(o => (Convert.ToInt32(o.Split(':')[2]) < objPayment.workflowStageNumber && o.Split(':')[0] == "A")).Select(o => Convert.ToInt32(o.Split(':')[1])).ToList();
                        // Only the first entry's stage field decides the branch, and it is
                        // compared as text against "0".
                        string approvefinalstage = actnstageids[0].Split(':')[2];
                        if (approvefinalstage == "0")
                        {
                            objPayment.canApproveRecord = 0; // After Final Stage,Makers cannot approve,they can only reject and recall                            
                        }
                        else
                        {
                            // The record is approvable (1) only when all three hold: the user is
                            // not in lstActorUserIds, the first entry is not one containing both
                            // "R:" and ":userId:", and AllowFirstStageRejectionbyothers equals 1.
                            // Example with part 0 "A:12:1,A:15:2", stage 3 and flag 1: user 12
                            // gets 0 and user 20 gets 1; with flag 0 every user gets 0. The
                            // ternary applies to the whole || expression, and && binds tighter
                            // than || inside the parentheses.
                            objPayment.canApproveRecord = (lstActorUserIds.Contains(Convert.ToInt32(userId)) || (actnstageids[0].Contains("R:") && actnstageids[0].Contains(":" + userId + ":") || AllowFirstStageRejectionbyothers != 1) ? 0 : 1);
                            // actnstageids[0] is approval stage and userid is the maker who created payment << 
                            //(lstActorUserIds.Contains(Convert.ToInt32(userId)) - if user already approved for outher stages, then he cant approve last stage << 
                        }
                    }
                    else
                    {
                        objPayment.workflowStageNumber = 0;
                        objPayment.canApproveRecord = 0; // No workflow defined                        
                        objPayment.lastActionBy = "Inserted by ";
                    }
                    objPayment.DebitIFSC = rw["DebitIFSC"].ToString();
                    objPayment.CreditIFSC = rw["CreditIFSC"].ToString();
                    objPayment.DebitACHName = en.Decrypt(rw["DebitACHName"].ToString());
                    // Empty mobile columns stay empty rather than passing through Decrypt and
                    // EncryptStringAES; non-empty ones are converted the same way as the account
                    // numbers.
                    objPayment.DebitACHMobile = rw["DebitACHMobile"].ToString() != "" ? en.EncryptStringAES(en.Decrypt(rw["DebitACHMobile"].ToString())) : "";
                    objPayment.CreditACHMobile = rw["CreditACHMobile"].ToString() != "" ? en.EncryptStringAES(en.Decrypt(rw["CreditACHMobile"].ToString())) : "";
                    objPayment.CreditACHName = checkDecrypted(rw["CreditACHName"].ToString());
                    objPayment.DebitBankName = rw["DebitBankName"].ToString();
                    objPayment.CreditBankName = rw["CreditBankName"].ToString();
                    objPayment.batchId = Convert.ToInt32(rw["batchId"]);
                    objPayment.solId = rw["solId"].ToString();
                    objPayment.creditsolId = rw["creditsolId"].ToString();
                    objPayment.CustomerId = rw["CustomerId"].ToString();
                    objPayment.CustomerName = rw["CustomerName"].ToString();
                    objPayment.MMID = rw["MMID"].ToString();
                    objPayment.CreditACHCode = rw["CREDITACHCODE"].ToString();
                    objPayment.CrdeitACHAddress = rw["CRDEITACHADDRESS"].ToString();
                    // An empty email column is returned as the empty string; any other stored
                    // value goes straight to EncryptStringAES, with no Decrypt step, unlike the
                    // account numbers.
                    objPayment.CreditACHEmailId = (rw["CREDITACHEMAILID"].ToString() == "" ? rw["CREDITACHEMAILID"].ToString() : en.EncryptStringAES(rw["CREDITACHEMAILID"].ToString()));
                    objPayment.DebitIsNotionalPoolAccount = rw["DebitIsNotionalPoolAccount"].ToString();
                    objPayment.DebitMappedAccountId = rw["DebitMappedAccountId"].ToString();
                    objPayment.CreditIsNotionalPoolAccount = rw["CreditIsNotionalPoolAccount"].ToString();
                    objPayment.Scheme = rw["SCHEME"].ToString();
                    objPayment.SubScheme = rw["SUBSCHEME"].ToString();
                    objPayment.WorkOrder = rw["WORKORDER"].ToString();
                    objPayment.PayeeTypeName = rw["PayeeType"].ToString();
                    // Convert.ToBoolean maps a numeric 0 to false and any other number to true,
                    // and it throws on DBNull.
                    objPayment.MobileAuthentication = Convert.ToBoolean(rw["MOBILEAUTHENTICATION"]);
                    objPayment.CreditMappedAccountId = rw["CreditMappedAccountId"].ToString();
                    // Notional account numbers always pass through Decrypt and then
                    // EncryptStringAES, even when the column is empty.
                    objPayment.DebitNotionalAccountNumber = en.EncryptStringAES(en.Decrypt(rw["DebitNotionalAccountNumber"].ToString()));
                    objPayment.CreditNotionalAccountNumber = en.EncryptStringAES(en.Decrypt(rw["CreditNotionalAccountNumber"].ToString()));
                    objPayment.TDS = Convert.ToDouble(rw["TDS"]);
                    objPayment.IT = Convert.ToDouble(rw["IT"]);
                    objPayment.CGST = Convert.ToDouble(rw["CGST"]);
                    objPayment.SGST = Convert.ToDouble(rw["SGST"]);
                    objPayment.IGST = Convert.ToDouble(rw["IGST"]);
                    objPayment.SECDEP = Convert.ToDouble(rw["SECDEP"]);
                    objPayment.JobCardNumber = Convert.ToString(rw["JobCardNumber"]);
                    objPayment.createdDate = rw["EXEUTIONDATE"].ToString();

                    //list of pending payments, submitted awaiting, after submitting, payment can be approved by others
                    if (payment.Action != "ApproveReject" || (payment.Action == "ApproveReject" && objPayment.canApproveRecord == 1))
                    {
                        // Outside an ApproveReject request every mapped row is added; for
                        // ApproveReject only rows with canApproveRecord 1 are added, so the list
                        // can be shorter than the procedure's result.
                        ltPendingPayments.Add(objPayment);
                    }
                }
                CommanCls.informationLog("PaymentsApiController", "GetLatestPayments", "Return Latest Payments", "Step 3 End");
                return ltPendingPayments;
            }
            catch (Exception ex)
            {
                // throw; rethrows with the original stack trace, and nothing is logged or rolled
                // back here.
                throw;
            }
        }

        /// <summary>
        /// Handles GET CheckAccountismapped with an encrypted userid bound from the query string.
        /// It returns 200 with the procedure's v_message wrapped in OkReponse, or 500 after logging
        /// on failure.
        /// </summary>
        [HttpGet]
        [Route("CheckAccountismapped")]
        public IHttpActionResult CheckAccountismapped(string userid)
        {
            clsEncr en = new clsEncr();
            // Decryption runs before the try block, so an exception from DecryptStringAES is not
            // logged by CommanCls.logerrors and is not turned into the 500 response below.
            userid = en.DecryptStringAES(userid);
            try
            {
                CommanCls.informationLog("PaymentsApiController", "CheckAccountismapped", "Check Account is mapped for user", "Step 1");
                OracleCommand cmdaApp = new OracleCommand();
                // A null string converts to 0, while a decrypted value that is not a whole number
                // throws a FormatException, which the catch turns into a logged 500.
                cmdaApp.Parameters.Add("p_userid", OracleDbType.Int32).Value = Convert.ToInt32(userid);
                // The procedure fills a ref cursor and a message of up to 500 characters, and only
                // the message is sent back to the client.
                cmdaApp.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmdaApp.Parameters.Add("v_message", OracleDbType.Varchar2, 500).Direction = ParameterDirection.Output;
                CommanCls.informationLog("PaymentsApiController", "CheckAccountismapped", "SP CheckAccountismapped Exe", "Step 2");
                DataSet dsAu = ClsOracleDataBase.GetDataSet("CheckAccountismapped", cmdaApp);
                // The null-conditional operator leaves message null, instead of throwing, when the
                // parameter's Value is null.
                string message = (((OracleParameter)cmdaApp.Parameters["v_message"]).Value)?.ToString();
                OkReponse<string> ok = new OkReponse<string>(message);
                CommanCls.informationLog("PaymentsApiController", "CheckAccountismapped", "Return Account mapping status for user", "Step 3 End");
                return Ok(ok);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("Payments", "CheckAccountismapped", ex);
                // The error is logged with "Payments" and the method name first, and then
                // InternalServerError builds a 500 result from the same exception.
                return InternalServerError(ex);
            }
        }


    }
}
