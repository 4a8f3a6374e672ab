/*
 * Asks the core banking API for the outcome of an earlier fund transfer, either an internal
 * transfer or a NEFT/RTGS one. Each check builds a nested dynamic request from app settings and
 * the caller's TransRef, records it with extractRequest, posts it through callLMSConnectApi and
 * decrypts the reply. It reads the reply as a success shape first, then as an error envelope with
 * JSON inside its message, and otherwise sets a fixed status. Dev mode skips the API and returns
 * canned results. The only shared state is a counter that the internal check uses in dev mode.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Dynamic;
using System.Security.Cryptography;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Oracle.ManagedDataAccess.Client;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;

using static LMSBankApi.Services.CommanCls;
namespace PostingSchedular
{
    partial class PaymentsServices
    {
        /// <summary>
        /// Counts dev-mode internal checks on this instance so that every third one returns a
        /// canned failure.
        /// </summary>
        private int cntrDummyPaymentStatus;

        /// <summary>
        /// Returns status "Successful" only when the reply's status is exactly "SUCCESSFUL",
        /// "Failed" for any other readable reply, and "Status Error" when no reply shape can be
        /// read or an exception escapes.
        /// </summary>
        public FundTranResponse internalFundTransferStatusCheck(FundTransferRequest objFundTransferBean)
        {
            FundTranResponse objFundTransfer = new FundTranResponse();

            // The setting must equal "true" exactly, so "True" or a missing key takes the real API
            // path.
            if (System.Configuration.ConfigurationManager.AppSettings["isDevMode"] == "true")
            {
                objFundTransfer.status = "Successful";
                objFundTransfer.transactionStatus = "S";
                objFundTransfer.apiblob = "";
                objFundTransfer.apirequestblob = "";
                objFundTransfer.refNo = objFundTransferBean.refNo;

                cntrDummyPaymentStatus++;
                // Calls 1 and 2 return the "Successful" values set above, call 3 is overwritten to
                // "Failed" with "Failed dummy", then call 6, and so on.
                if (cntrDummyPaymentStatus % 3 == 0)
                {
                    objFundTransfer.status = "Failed";
                    objFundTransfer.transactionStatus = "Failed dummy";
                }
                return objFundTransfer;
            }

            try
            {
                WriteToErrorLog("fundTransferStatusCheck", "ft started");
                var lettersSessionIdOne = System.DateTime.Now.ToString("ffff");
                var lettersSessionIdTwo = System.DateTime.Now.ToString("ffff");

                // Each part is the four fractional-second digits of the current time, for example
                // "1234gfms-1236s". The same ID goes in the header and in ExternalReferenceNo so
                // the two match.
                string sessionID = lettersSessionIdOne + "gfms-" + lettersSessionIdTwo + "s";
                Dictionary<string, string> objHeaderPara = new Dictionary<string, string>();
                objHeaderPara.Add("x-session-id", sessionID);

                // Each nested ExpandoObject must exist before members are set on it, because
                // setting a member on a null dynamic value throws a RuntimeBinderException.
                dynamic FTObj = new System.Dynamic.ExpandoObject();
                FTObj.Data = new System.Dynamic.ExpandoObject();
                FTObj.Data.SessionContext = new System.Dynamic.ExpandoObject();

                FTObj.Data.SessionContext.BankCode = System.Configuration.ConfigurationManager.AppSettings["apiBankCode"];
                FTObj.Data.SessionContext.TransactionBranch = System.Configuration.ConfigurationManager.AppSettings["apiTransactionBranch"];
                FTObj.Data.SessionContext.Channel = System.Configuration.ConfigurationManager.AppSettings["apiSubChannel"];
                FTObj.Data.SessionContext.UserId = System.Configuration.ConfigurationManager.AppSettings["apiSubUserId"];
                FTObj.Data.SessionContext.ServiceCode = System.Configuration.ConfigurationManager.AppSettings["apiServiceCodeFTStatusCheck"];
                FTObj.Data.SessionContext.UserNo = System.Configuration.ConfigurationManager.AppSettings["apiUserNo"];
                FTObj.Data.SessionContext.ExternalReferenceNo = sessionID;
                WriteToErrorLog("updatetransactionqueue", "ref " + objFundTransferBean.TransRef);
                // The query is keyed by TransRef, while the dev-mode and exception paths echo
                // refNo instead.
                FTObj.Data.UserReferenceNumber = objFundTransferBean.TransRef;
                // Stores the request as sent, but the outer catch clears it again if anything
                // later throws.
                objFundTransfer.apirequestblob = extractRequest(objHeaderPara, FTObj);

                string apiResponse = callLMSConnectApi("/prov/v1/query/fctransactioninq", FTObj, objHeaderPara, "post");

                // A failed call or decrypt throws into the outer catch, so apiblob then holds the
                // exception message instead of a reply.
                string Response = decrypt(apiResponse);
                objFundTransfer.apiblob = Response;
                objFundTransfer.refNo = objFundTransferBean.TransRef;

                try
                {
                    // Backslashes are stripped so that escaped JSON parses. A null status maps to
                    // "Failed", and a missing Data object throws into the fallback below.
                    var jsonOb = JsonConvert.DeserializeObject<IFTResp>(Response.Replace("\\", ""));
                    objFundTransfer.status = jsonOb.Data.TransactionstatusBasedOnTheUserReferenceNumber == "SUCCESSFUL" ? "Successful" : "Failed";
                    objFundTransfer.transactionStatus = jsonOb.Data.TransactionstatusBasedOnTheUserReferenceNumber;
                }
                catch
                {
                    try
                    {
                        // The error envelope's message holds JSON as a string, so escapes are
                        // undone and the quotes around its braces are dropped before the inner
                        // object is parsed and its text extracted.
                        var jsonOb = JsonConvert.DeserializeObject<IFTBadReq>(Response.Replace("\\\"", "\"").Replace("\\\\", "\\"));
                        var jsonObjMessage = JsonConvert.DeserializeObject<IFTStatError>(jsonOb.message.Replace("\\", "").Replace("\"{", "{").Replace("}\"", "}"));
                        objFundTransfer.status = "Failed";
                        objFundTransfer.transactionStatus = ExtractMessageFromStatusError(jsonObjMessage);
                    }
                    catch
                    {
                        // Any reply neither shape can read ends as "Status Error" instead
                        // of an exception.
                        objFundTransfer.status = "Status Error";
                        objFundTransfer.transactionStatus = "Status Error";
                    }
                }
                // Logged only when no exception reached the outer catch.
                WriteToErrorLog("updatetransactionqueue", "ft end");
            }
            catch (System.Exception e)
            {
                // Covers configuration, call and decrypt failures, and the refNo echo here differs
                // from the TransRef set on the normal path.
                objFundTransfer.status = "Status Error";
                objFundTransfer.transactionStatus = "Status Error";
                objFundTransfer.apiblob = e.Message;
                objFundTransfer.apirequestblob = "";
                objFundTransfer.refNo = objFundTransferBean.refNo;
            }
            return objFundTransfer;
        }

        /// <summary>
        /// Asks the core API for the status of an earlier NEFT/RTGS transfer by its TransRef. The
        /// entry for that reference (or the first one) gives "Successful", "Failed" or "Pending"
        /// and its UTR; an error reply gives "Failed" with its text, and any exception outside
        /// the parsing steps gives "Status Error". The endpoint comes from neftStatusCheckUrl.
        /// </summary>
        public FundTranResponse neftRtgsTransferStatusCheck(FundTransferRequest objFundTransferBean)
        {
            FundTranResponse objFundTransfer = new FundTranResponse();

            // Unlike the internal check, dev mode always reports success here and never touches
            // the counter.
            if (ConfigurationManager.AppSettings["isDevMode"] == "true")
            {
                objFundTransfer.status = "Successful";
                objFundTransfer.transactionStatus = "S";
                objFundTransfer.apiblob = "";
                objFundTransfer.apirequestblob = "";
                objFundTransfer.refNo = objFundTransferBean.refNo;
                return objFundTransfer;
            }

            try
            {
                WriteToErrorLog("neftRtgsTransferStatusCheck", "neft status started");
                string sessionID = DateTime.Now.ToString("ffff") + "gfms-" + DateTime.Now.ToString("ffff") + "s";
                Dictionary<string, string> objHeaderPara = new Dictionary<string, string>();
                objHeaderPara.Add("x-session-id", sessionID);

                // neftHostCode and neftSource fill both the Header and TxnDet sections.
                dynamic rqstdata = new ExpandoObject();
                rqstdata.Data = new ExpandoObject();
                rqstdata.Data.Header = new ExpandoObject();
                rqstdata.Data.Header.EntityId = ConfigurationManager.AppSettings["neftEntityId"];
                rqstdata.Data.Header.FunctionId = ConfigurationManager.AppSettings["neftFunctionId"];
                rqstdata.Data.Header.Action = ConfigurationManager.AppSettings["neftAction"];
                rqstdata.Data.Header.ModuleId = ConfigurationManager.AppSettings["neftModuleId"];
                rqstdata.Data.Header.UserId = ConfigurationManager.AppSettings["neftUserId"];
                rqstdata.Data.Header.HostCode = ConfigurationManager.AppSettings["neftHostCode"];
                rqstdata.Data.Header.Source = ConfigurationManager.AppSettings["neftSource"];
                rqstdata.Data.TxnDet = new ExpandoObject();
                rqstdata.Data.TxnDet.TxnBranch = ConfigurationManager.AppSettings["apiNeftFromBranch"];
                rqstdata.Data.TxnDet.HostCode = ConfigurationManager.AppSettings["neftHostCode"];
                rqstdata.Data.TxnDet.SourceCode = ConfigurationManager.AppSettings["neftSource"];
                rqstdata.Data.TxnDet.NetworkCode = ConfigurationManager.AppSettings["neftNetworkCode"];
                rqstdata.Data.TxnDet.TxnRefNo = objFundTransferBean.TransRef;

                objFundTransfer.apirequestblob = extractRequest(objHeaderPara, rqstdata);

                string apiResponse = callLMSConnectApi(ConfigurationManager.AppSettings["neftStatusCheckUrl"], rqstdata, objHeaderPara, "post");

                string Response = decrypt(apiResponse);
                objFundTransfer.apiblob = Response;
                // refNo keeps the caller's value and TranRefNo carries the TransRef used in the
                // query.
                objFundTransfer.refNo = objFundTransferBean.refNo;
                objFundTransfer.TranRefNo = objFundTransferBean.TransRef;

                try
                {
                    NeftResp jsonOb = JsonConvert.DeserializeObject<NeftResp>(Response.Replace("\\", ""));
                    // A missing history list is treated as empty so the lookup below needs no null
                    // check.
                    List<NeftRespNeftHistoryDetailList> history = jsonOb.Data.TxnDet.NeftHistoryDetailList ?? new List<NeftRespNeftHistoryDetailList>();
                    // For history [A, B] with TransRef equal to B's TxnRefno, B is used. With no
                    // match A is used, and with an empty list entry is null and the top-level
                    // TransactionStatus is read instead.
                    NeftRespNeftHistoryDetailList entry = history.Find(h => h.TxnRefno == objFundTransferBean.TransRef) ?? (history.Count > 0 ? history[0] : null);
                    string txnStatus = entry != null ? entry.TxnStatus : jsonOb.Data.TxnDet.TransactionStatus;
                    string upperStatus = (txnStatus ?? "").ToUpper();
                    // Matching is case-insensitive: "success" gives Successful, "REJECTED" or
                    // "FAILURE" gives Failed, and "PROCESSING", an empty status or a null status
                    // gives Pending.
                    objFundTransfer.status = upperStatus == "SUCCESS" || upperStatus == "SUCCESSFUL" ? "Successful"
                        : (upperStatus.Contains("FAIL") || upperStatus.Contains("REJECT") ? "Failed" : "Pending");
                    objFundTransfer.transactionStatus = txnStatus;
                    // Stays null when no history entry was found, even if a top-level status was
                    // read.
                    objFundTransfer.UtrRefNo = entry != null ? entry.UtrRefNo : null;
                }
                catch
                {
                    try
                    {
                        // Same envelope unwrapping as the internal check, but the inner message is
                        // read as an NEFTStatError.
                        var jsonOb = JsonConvert.DeserializeObject<IFTBadReq>(Response.Replace("\\\"", "\"").Replace("\\\\", "\\"));
                        var jsonObjMessage = JsonConvert.DeserializeObject<NEFTStatError>(jsonOb.message.Replace("\\", "").Replace("\"{", "{").Replace("}\"", "}"));
                        objFundTransfer.status = "Failed";
                        objFundTransfer.transactionStatus = ExtractMessageFromNEFTStatusError(jsonObjMessage);
                    }
                    catch
                    {
                        // Here an unreadable reply reports "Failed", whereas the internal check
                        // reports "Status Error".
                        objFundTransfer.status = "Failed";
                        objFundTransfer.transactionStatus = "Failed";
                    }
                }
                WriteToErrorLog("neftRtgsTransferStatusCheck", "neft status end");
            }
            catch (System.Exception e)
            {
                objFundTransfer.status = "Status Error";
                objFundTransfer.transactionStatus = "Status Error";
                objFundTransfer.apiblob = e.Message;
                objFundTransfer.apirequestblob = "";
                objFundTransfer.refNo = objFundTransferBean.refNo;
                // Unlike the internal check, this one also logs the exception message.
                WriteToErrorLog("neftRtgsTransferStatusCheck", e.Message);
            }
            return objFundTransfer;
        }
    }
}
