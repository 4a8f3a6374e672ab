/*
 * Sends a NEFT/RTGS fund transfer to an external API and turns the reply into a FundTranResponse.
 * When the isDevMode setting is "true" it returns a canned pending response without making any
 * call. Otherwise it builds a nested dynamic request from appSettings values and the decrypted
 * request fields, posts it through callLMSConnectApi, and decrypts the reply. It first reads the
 * reply as a success body, then as an error body, and falls back to "Posting Error". Any exception
 * inside the main try becomes a "Posting Error" response instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Dynamic;
using Newtonsoft.Json;
using LMSBankApi.DAL;

using static LMSBankApi.Services.CommanCls;
namespace PostingSchedular
{
    partial class PaymentsServices
    {
        public FundTranResponse neftRtgsFundTransfer(FundTransferRequest objFundTransferBean)
        {
            FundTranResponse fundTranResponse = new FundTranResponse();
            // Only the exact string "true" takes this branch, and a missing key goes on to the
            // real call. The canned reply uses the same "Pending"/"0" pair that a SUCCESS reply
            // produces, so callers handle both alike.
            if (ConfigurationManager.AppSettings["isDevMode"] == "true")
            {
                fundTranResponse.status = "Pending";
                fundTranResponse.transactionStatus = "0";
                fundTranResponse.apiblob = "";
                fundTranResponse.apirequestblob = "";
                fundTranResponse.refNo = objFundTransferBean.refNo;
                return fundTranResponse;
            }


            try
            {
                WriteToErrorLog("fundTransfer", "neft started");
                // Both values hold the "ffff" fraction of the second, which is four digits. At
                // 12:00:00.1234 the session id becomes "1234gfms-1234s". The two DateTime.Now
                // reads are separate, so the two halves can differ.
                string sendBy = DateTime.Now.ToString("ffff");
                string responseTime = DateTime.Now.ToString("ffff");
                var sessionId = sendBy + "gfms-" + responseTime + "s";
                Dictionary<string, string> headersdict = new Dictionary<string, string>();
                headersdict.Add("x-session-id", sessionId);
                // The body is built from nested ExpandoObjects so that JSON serialization yields
                // Data.Header and Data.TxnDet objects with exactly these property names.
                dynamic rqstdata = new ExpandoObject();
                clsEncr objEncr = new clsEncr();
                rqstdata.Data = new ExpandoObject();
                rqstdata.Data.Header = new ExpandoObject();
                // A missing appSettings key gives null here, and that null is sent in the body.
                rqstdata.Data.Header.EntityId = ConfigurationManager.AppSettings["neftEntityId"];
                rqstdata.Data.Header.FunctionId = ConfigurationManager.AppSettings["neftFunctionId"];
                rqstdata.Data.Header.Action = ConfigurationManager.AppSettings["neftAction"];
                rqstdata.Data.Header.ModuleId = ConfigurationManager.AppSettings["neftModuleId"];
                rqstdata.Data.Header.UserId = ConfigurationManager.AppSettings["neftUserId"];
                rqstdata.Data.Header.HostCode = ConfigurationManager.AppSettings["neftHostCode"];
                rqstdata.Data.Header.Source = ConfigurationManager.AppSettings["neftSource"];
                rqstdata.Data.TxnDet = new ExpandoObject();
                rqstdata.Data.TxnDet.TxnBranch = ConfigurationManager.AppSettings["apiNeftFromBranch"];
                // BookDate, ActivationDate and Reqdexctndt all use the local current date in
                // yyyy-MM-dd form.
                rqstdata.Data.TxnDet.BookDate = DateTime.Now.ToString("yyyy-MM-dd");
                rqstdata.Data.TxnDet.HostCode = ConfigurationManager.AppSettings["neftHostCode"];
                rqstdata.Data.TxnDet.SourceCode = ConfigurationManager.AppSettings["neftSource"];
                rqstdata.Data.TxnDet.NetworkCode = ConfigurationManager.AppSettings["neftNetworkCode"]; ;
                rqstdata.Data.TxnDet.PmtType = "T";
                rqstdata.Data.TxnDet.ActivationDate = DateTime.Now.ToString("yyyy-MM-dd");
                rqstdata.Data.TxnDet.PrefundedPayments = "N";
                rqstdata.Data.TxnDet.CustcrdtrfinitPmtinfDto = new ExpandoObject();
                rqstdata.Data.TxnDet.CustcrdtrfinitPmtinfDto.Dbtradrline1 = "";
                rqstdata.Data.TxnDet.CustcrdtrfinitPmtinfDto.Dbtradrline2 = "";
                rqstdata.Data.TxnDet.CustcrdtrfinitPmtinfDto.Dbtradrline3 = "";
                rqstdata.Data.TxnDet.CustcrdtrfinitPmtinfDto.Dbtradrline4 = "";
                // DecryptCheck is applied to the debit account, creditor name and credit account.
                // The IFSC and amount are sent as received.
                rqstdata.Data.TxnDet.CustcrdtrfinitPmtinfDto.Dbtraccothrid = objEncr.DecryptCheck(objFundTransferBean.debitAcctNo);
                rqstdata.Data.TxnDet.CustcrdtrfinitPmtinfDto.Reqdexctndt = DateTime.Now.ToString("yyyy-MM-dd");
                rqstdata.Data.TxnDet.CustcrdtrfinitCdttxinfDto = new ExpandoObject();

                rqstdata.Data.TxnDet.CustcrdtrfinitCdttxinfDto.Rmtinfustrd1 = "";
                rqstdata.Data.TxnDet.CustcrdtrfinitCdttxinfDto.Rmtinfustrd2 = "";
                rqstdata.Data.TxnDet.CustcrdtrfinitCdttxinfDto.Rmtinfustrd2 = "";
                rqstdata.Data.TxnDet.CustcrdtrfinitCdttxinfDto.Rmtinfustrd4 = "";
                rqstdata.Data.TxnDet.CustcrdtrfinitCdttxinfDto.Rmtinfustrd5 = "";
                rqstdata.Data.TxnDet.CustcrdtrfinitCdttxinfDto.Rmtinfustrd6 = "";

                rqstdata.Data.TxnDet.CustcrdtrfinitCdttxinfDto.Cdtragtclrsysmmbid = objFundTransferBean.creditIfsc;
                rqstdata.Data.TxnDet.CustcrdtrfinitCdttxinfDto.Cdtrnm = objEncr.DecryptCheck(objFundTransferBean.creditAccName);
                rqstdata.Data.TxnDet.CustcrdtrfinitCdttxinfDto.Cdtradrline1 = "";
                rqstdata.Data.TxnDet.CustcrdtrfinitCdttxinfDto.Cdtradrline2 = "";
                rqstdata.Data.TxnDet.CustcrdtrfinitCdttxinfDto.Cdtradrline3 = "";
                rqstdata.Data.TxnDet.CustcrdtrfinitCdttxinfDto.Cdtradrline4 = "";

                rqstdata.Data.TxnDet.CustcrdtrfinitCdttxinfDto.Cdtraccothrid = objEncr.DecryptCheck(objFundTransferBean.creditAcctNo);
                rqstdata.Data.TxnDet.CustcrdtrfinitCdttxinfDto.Cdtracctpprtry = "";
                rqstdata.Data.TxnDet.CustcrdtrfinitCdttxinfDto.Instdamt = objFundTransferBean.txnAmount;
                rqstdata.Data.TxnDet.CustcrdtrfinitCdttxinfDto.Instdamtccy = "INR";

                // The request snapshot is stored before the call, and the outer catch does not
                // clear it, so it survives a failed call.
                fundTranResponse.apirequestblob = extractRequest(headersdict, rqstdata);

                string callresult = callLMSConnectApi("/prov/v1/transaction/neftrtgs", rqstdata, headersdict, "post");
                // Backslashes are removed so that escaped JSON in the decrypted reply can be
                // parsed. apiblob keeps this cleaned text.
                string decryptedraw = decrypt(callresult);
                string decryptedresult = decryptedraw.Replace("\\", "");
                fundTranResponse.apiblob = decryptedresult;
                fundTranResponse.refNo = objFundTransferBean.refNo;
                try
                {
                    NEFTAPI responseData = JsonConvert.DeserializeObject<NEFTAPI>(decrypt(callresult).Replace("\\", ""));
                    // A MSGSTATUS of "SUCCESS" maps to status "Pending" and transactionStatus "0".
                    // Any other value is copied into both fields unchanged.
                    fundTranResponse.status = responseData.Data.MSGSTATUS == "SUCCESS" ? "Pending" : responseData.Data.MSGSTATUS;
                    fundTranResponse.TranRefNo = responseData.Data.TxnRefNo;
                    fundTranResponse.transactionStatus = responseData.Data.MSGSTATUS == "SUCCESS" ? "0" : responseData.Data.MSGSTATUS; ;
                }
                catch
                {
                    try
                    {
                        // This second parse uses the raw decrypted text with only \" and \\
                        // unescaped, so the error body keeps its structure. Its message field
                        // carries a JSON object wrapped in quotes, and the quotes around the
                        // braces are stripped before it is read as NEFTError.
                        IFTBadReq iFTBadReq = JsonConvert.DeserializeObject<IFTBadReq>(decryptedraw.Replace("\\\"", "\"").Replace("\\\\", "\\"));
                        NEFTError errorReq = JsonConvert.DeserializeObject<NEFTError>(iFTBadReq.message.Replace("\\", "").Replace("\"{", "{").Replace("}\"", "}"));
                        fundTranResponse.status = "Failed";
                        fundTranResponse.transactionStatus = ExtractMessageFromNEFTError(errorReq);
                    }
                    catch
                    {
                        // This branch is reached when the reply matches neither the success shape
                        // nor the error shape. apiblob still holds the decrypted reply for
                        // inspection.
                        fundTranResponse.status = "Posting Error";
                        fundTranResponse.transactionStatus = "Posting Error";
                    }
                }
                WriteToErrorLog("updatetransactionqueue", "ft end");
            }
            catch (Exception ex)
            {
                // Failures in building the request, calling the API or decrypting end here.
                // apiblob is overwritten with the exception message. refNo is set again because
                // the throw may have come before it was assigned.
                fundTranResponse.status = "Posting Error";
                fundTranResponse.transactionStatus = "Posting Error";
                fundTranResponse.apiblob = ex.Message;
                WriteToErrorLog("updatetransactionqueue", ex.Message);
                fundTranResponse.refNo = objFundTransferBean.refNo;
            }

            return fundTranResponse;
        }
    } }
