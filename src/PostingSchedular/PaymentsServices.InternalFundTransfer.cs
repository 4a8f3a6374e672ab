/*
 * Posts an internal fund transfer to a remote transaction API and turns the reply into a
 * FundTranResponse. In dev mode it returns a canned result without any network call. Otherwise it
 * builds a dynamic request body from app settings and the request bean, records the request, calls
 * the API, decrypts the reply and parses it. The reply is first read as a normal result and, if
 * that fails, as a bad-request envelope. Any exception outside that parsing becomes a "Posting
 * Error" result.
 */
using LMSBankApi.DAL;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Dynamic;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;

using static LMSBankApi.Services.CommanCls;
namespace PostingSchedular
{
    partial class PaymentsServices
    {
        /// <summary>
        /// Counts dev-mode calls on this instance so that every fifth dummy payment can be failed;
        /// it is never reset.
        /// </summary>
        private int cntrDummyPayments;

        /// <summary>
        /// Always returns a response object and never rethrows; the outcome is carried in status
        /// and transactionStatus.
        /// </summary>
        public FundTranResponse internalFundTransfer(FundTransferRequest objFundTransferBean)
        {
            clsEncr c = new clsEncr();
            FundTranResponse message = new FundTranResponse();
            if (ConfigurationManager.AppSettings["isDevMode"] == "true")
            {
                message.status = "Pending";
                message.transactionStatus = "0";
                message.apiblob = "";
                message.refNo = objFundTransferBean.refNo;
                message.TranRefNo = objFundTransferBean.TransRef;
                message.apirequestblob = "";
                // Calls 5, 10, 15 and so on on the same instance report "Failed"; all the others
                // stay "Pending".
                cntrDummyPayments++;
                if(cntrDummyPayments%5 == 0)
                {
                    message.status = "Failed";
                    message.transactionStatus = "Failed";
                }
                return message;
            }
            try
            {
                WriteToErrorLog("fundTransfer", "ft started");
                // "ffff" gives the ten-thousandths of a second, four digits. The clock is read
                // twice, so the two values can differ, giving a session id such as
                // "0412gfms-0413s".
                string strTid = DateTime.Now.ToString("ffff");
                string strTidAlt = DateTime.Now.ToString("ffff");

                var headers = new Dictionary<string, string>();

                string strSessionId = (strTid) + "gfms-" + (strTidAlt) + "s";
                headers.Add("x-session-id", strSessionId);
                dynamic data = new ExpandoObject();
                data.Data = new ExpandoObject();
                data.Data.SessionContext = new ExpandoObject();
                data.Data.SessionContext.BankCode = ConfigurationManager.AppSettings["apiBankCode"];
                data.Data.SessionContext.TransactionBranch = ConfigurationManager.AppSettings["apiTransactionBranch"];
                data.Data.SessionContext.Channel = ConfigurationManager.AppSettings["apiSubChannel"];
                data.Data.SessionContext.UserId = ConfigurationManager.AppSettings["apiSubUserId"];
                data.Data.SessionContext.ServiceCode = ConfigurationManager.AppSettings["apiServiceCode"];
                data.Data.SessionContext.UserNo = ConfigurationManager.AppSettings["apiUserNo"];
                data.Data.SessionContext.ExternalReferenceNo = objFundTransferBean.refNo;
                WriteToErrorLog("fundTransfer", "ref " + objFundTransferBean.refNo);
                data.Data.FromBranch = ConfigurationManager.AppSettings["apiFromBranch"];
                data.Data.FromAccountCurrency = 0;
                // Both account numbers pass through DecryptCheck before they go into the request
                // body.
                data.Data.FromAccountId = c.DecryptCheck(objFundTransferBean.debitAcctNo);
                data.Data.ToAccount = c.DecryptCheck(objFundTransferBean.creditAcctNo);
                data.Data.Amount = objFundTransferBean.txnAmount;
                data.Data.TransactionType = 3;
                data.Data.ToBranch = 0;
                data.Data.ToAccountCurrency = 1;
                data.Data.Narrative = objFundTransferBean.tranRemarks;

                // The request is captured before the call, but the outer catch clears it if
                // anything later throws.
                message.apirequestblob = extractRequest(headers, data);
                string result = callLMSConnectApi("/prov/v1/transaction/fcfundtransfer", data, headers, "post");

                var decryptedResult = decrypt(result);

                message.apiblob = decryptedResult;
                message.refNo = objFundTransferBean.refNo;

                try
                {
                    // Every backslash is removed before parsing. An ErrorCode of "0" maps to
                    // Successful/SUCCESSFUL. Any other code gives Failed, with the raw code kept
                    // as transactionStatus. A missing Data or TransactionStatus throws and falls
                    // through to the bad-request parse.
                    IFTAPI errorResult = Newtonsoft.Json.JsonConvert.DeserializeObject<IFTAPI>(decryptedResult.Replace("\\", "")); /*parse and determine success/failed status*/
                    message.status = ((errorResult as IFTAPI).Data.TransactionStatus.ErrorCode == "0" ? "Successful" : "Failed");
                    message.transactionStatus = ((errorResult as IFTAPI).Data.TransactionStatus.ErrorCode == "0" ? "SUCCESSFUL" : errorResult.Data.TransactionStatus.ErrorCode);
                }
                catch
                {
                    try
                    {
                        // The bad-request body has escaped quotes and backslashes, so these are
                        // unescaped first. Its message field holds JSON as a quoted string, which
                        // is unwrapped next.
                        IFTBadReq errorResultBadReq = Newtonsoft.Json.JsonConvert.DeserializeObject<IFTBadReq>(decryptedResult.Replace("\\\"", "\"").Replace("\\\\", "\\")); /*parse and determine success/failed status*/
                        // Removing the quotes around the braces lets the embedded error object
                        // parse as plain JSON.
                        IFTError errorResultM = Newtonsoft.Json.JsonConvert.DeserializeObject<IFTError>(errorResultBadReq.message.Replace("\\", "").Replace("\"{", "{").Replace("}\"", "}"));
                        message.status = "Failed";
                        message.transactionStatus = ExtractMessageFromError(errorResultM);
                    }
                    catch (Exception ex)
                    {
                        // If neither reply shape parses, the transfer is reported as a plain
                        // failure and the exception is logged.
                        message.status = "Failed";
                        message.transactionStatus = "Failed";

                        WriteToErrorLog("internalFundTransfer", ex.Message);
                        WriteToErrorLog("internalFundTransfer", ex.StackTrace);
                    }
                }
                WriteToErrorLog("updatetransactionqueue", "ft end");
            }
            catch (Exception ex)
            {
                // Reached when the API call, decryption or request building throws. The exception
                // text replaces the API reply blob.
                message.status = "Posting Error";
                message.transactionStatus = "Posting Error";
                message.apiblob = ex.Message;
                message.refNo = objFundTransferBean.refNo;
                message.apirequestblob = "";



                WriteToErrorLog("updatetransactionqueue", ex.Message);
                WriteToErrorLog("updatetransactionqueue", ex.StackTrace);
            }

            return message;
        }
    }
}
