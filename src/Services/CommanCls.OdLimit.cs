/*
 * Builds an overdraft limit maintenance request for one account, sends it to the
 * fcodlimitmaintenance endpoint through callLMSConnectApi, and turns the reply into a
 * LimitResponse. Almost every request field comes from appSettings. Only the account number,
 * reference number and amount come from the ODLimitReq. The request as sent and the decoded reply
 * are kept on the response as apirequestblob and apiblob. A reply with a positive LimitNo counts
 * as success, any other reply is reparsed as an error body, and an exception outside that parsing
 * gives "Posting Error".
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml.Serialization;
using System.Security.Cryptography;


using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using System.DirectoryServices.AccountManagement;

using Renci.SshNet;
using Newtonsoft.Json;
using System.ServiceModel;
using Google.Apis.PlayIntegrity.v1;
using Google.Apis.PlayIntegrity.v1.Data;
using Google.Apis.Services;
using LMSBankApi.Models;

namespace LMSBankApi.Services
{
    public partial class CommanCls
    {
        public static LimitResponse SetODLimit(ODLimitReq objFundTransferBean)
        {
            LimitResponse res = new LimitResponse();
            string FutureDate = System.Configuration.ConfigurationManager.AppSettings["FutureDate"];
            // When isDevMode is exactly "true", no request is built or sent. The caller's RefNum
            // is echoed back with status "Success" and empty blobs.
            if (System.Configuration.ConfigurationManager.AppSettings["isDevMode"] == "true")
            {
                res.status = "Success";
                res.apiblob = "";
                res.apirequestblob = "";
                res.refNo = objFundTransferBean.RefNum;
                return res;
            }
            try
            {
                // The first part is the date and time to the second and the second part is four
                // fractional-second digits, so extRef does not repeat across seconds. For example,
                // 250101120000 and 0123 give "250101120000gfms-0123s".
                String in1 = DateTime.Now.ToString("yyMMddHHmmss");
                String in2 = DateTime.Now.ToString("ffff");
                var extRef = in1 + "gfms-" + in2 + "s";
                Dictionary<string, string> headerParams = new Dictionary<string, string>();
                // The generated extRef goes out as the session id header, while the body's
                // ExternalReferenceNo carries the caller's RefNum.
                headerParams.Add("x-session-id", extRef);
                dynamic apiRequest = new System.Dynamic.ExpandoObject();
                apiRequest.Data = new System.Dynamic.ExpandoObject();
                apiRequest.Data.SessionContext = new System.Dynamic.ExpandoObject();

                apiRequest.Data.SessionContext.BankCode = ConfigurationManager.AppSettings["apiBankCode"];
                apiRequest.Data.SessionContext.TransactionBranch = ConfigurationManager.AppSettings["apiTransactionBranch"];
                apiRequest.Data.SessionContext.ExternalReferenceNo = objFundTransferBean.RefNum;
                apiRequest.Data.SessionContext.Channel = ConfigurationManager.AppSettings["apiSubChannel"];
                apiRequest.Data.SessionContext.UserId = ConfigurationManager.AppSettings["ODUserId"];
                apiRequest.Data.SessionContext.ServiceCode = ConfigurationManager.AppSettings["ODServiceCode"];
                apiRequest.Data.SessionContext.UserNo = ConfigurationManager.AppSettings["ODUserNo"];
                apiRequest.Data.AccountNo = objFundTransferBean.AccountNumber;
                apiRequest.Data.BusinessAquirerID = ConfigurationManager.AppSettings["BusinessAquirerID"];
                apiRequest.Data.CODMntAction = "A";
                // The sanction reference is the session id with its hyphen removed, so
                // "250101120000gfms-0123s" becomes "250101120000gfms0123s".
                apiRequest.Data.SanctionReferenceNumber = extRef.Replace("-", "");
                apiRequest.Data.OverdraftDetailDTO = new System.Dynamic.ExpandoObject();
                apiRequest.Data.OverdraftDetailDTO.DrawingPower = ConfigurationManager.AppSettings["DrawingPower"];

                // An empty FutureDate setting means today's date in yyyyMMdd, such as 20250101.
                // Any other value is sent as written. StartDate and NextExpiryDate below follow
                // the same rule, so all three dates are equal.
                apiRequest.Data.OverdraftDetailDTO.EndDate = FutureDate == "" ? DateTime.Now.ToString("yyyyMMdd") : FutureDate;
                apiRequest.Data.OverdraftDetailDTO.IsSecured = ConfigurationManager.AppSettings["IsSecured"];
                apiRequest.Data.OverdraftDetailDTO.FlgInternalFD = ConfigurationManager.AppSettings["FlgInternalFD"];
                apiRequest.Data.OverdraftDetailDTO.LimitNo = ConfigurationManager.AppSettings["LimitNo"];
                apiRequest.Data.OverdraftDetailDTO.LimitVariance = ConfigurationManager.AppSettings["LimitVariance"];
                apiRequest.Data.OverdraftDetailDTO.RenewalMode = ConfigurationManager.AppSettings["RenewalMode"];
                // The amount is rounded to a whole number, with midpoints going to the even
                // neighbour, so 1500.5 becomes 1500 and 1501.5 becomes 1502. If the conversion
                // throws, the outer catch reports "Posting Error".
                apiRequest.Data.OverdraftDetailDTO.LimitAmount = Math.Round(Convert.ToDouble(objFundTransferBean.TxnAmt));
                apiRequest.Data.OverdraftDetailDTO.LimitAgainstSalary = ConfigurationManager.AppSettings["LimitAgainstSalary"];
                apiRequest.Data.OverdraftDetailDTO.Reason = ConfigurationManager.AppSettings["Reason"];
                apiRequest.Data.OverdraftDetailDTO.StartDate = FutureDate == "" ? DateTime.Now.ToString("yyyyMMdd") : FutureDate;
                apiRequest.Data.OverdraftDetailDTO.NextExpiryDate = FutureDate == "" ? DateTime.Now.ToString("yyyyMMdd") : FutureDate;
                apiRequest.Data.OverdraftDetailDTO.FixedInterestRate = ConfigurationManager.AppSettings["FixedInterestRate"];
                apiRequest.Data.OverdraftDetailDTO.InternalAccountVariance = ConfigurationManager.AppSettings["InternalAccountVariance"];
                apiRequest.Data.OverdraftDetailDTO.NetInterestRate = ConfigurationManager.AppSettings["NetInterestRate"];



                // Captured before the call, so the request stays on the response even if the call
                // or decrypt throws.
                res.apirequestblob = extractRequest(headerParams, apiRequest);

                string url = "/prov/v1/query/fcodlimitmaintenance";
                // The reply goes through decrypt before use, and the result is stored unchanged
                // and parsed below.
                string encryptedLimit = callLMSConnectApi(url, apiRequest, headerParams, "post");
                string apiLimitResponse = decrypt(encryptedLimit);
                res.apiblob = apiLimitResponse;
                res.refNo = objFundTransferBean.RefNum;
                try
                {
                    // All backslashes are stripped so escaped quotes become plain JSON. A missing
                    // Data or TransactionStatus throws here and sends control to the error parsing
                    // in the catch.
                    LimitRes objLimRes = JsonConvert.DeserializeObject<LimitRes>(apiLimitResponse.Replace("\\", ""));
                    res.status = objLimRes.Data.LimitNo > 0 ? "Success" : "Failed";
                    // On a parsed reply, refNo is replaced by the external reference the service
                    // sends back.
                    res.refNo = objLimRes.Data.TransactionStatus.ExternalReferenceNo;
                }
                catch
                {
                    try
                    {
                        // The error body is only partly unescaped: \" becomes " and \\ becomes \,
                        // which leaves the message field as a string.
                        ODLimitErrorBadReq objLimRes = JsonConvert.DeserializeObject<ODLimitErrorBadReq>(apiLimitResponse.Replace(@"\""", "\"").Replace(@"\\", "\\"));
                        // The message field holds nested JSON. Removing its backslashes and the
                        // quotes around its outer braces turns "{...}" into {...}, so it parses as
                        // ODLimitErrors.
                        ODLimitErrors objLimErrors = JsonConvert.DeserializeObject<ODLimitErrors>(objLimRes.message.Replace(@"\", "").Replace(@"""{", "{").Replace(@"}""", "}"));

                        res.status = "Failed";
                        res.LimitStatus = ExtractMessageFromODLimitError(objLimErrors);
                    }
                    catch
                    {
                        // Reached when the reply fits neither the success shape nor the error
                        // shape.
                        res.status = "Failed";
                        res.LimitStatus = "Failed";
                    }
                }


            }




            catch (Exception ex)
            {
                // Overwrites any apiblob set earlier with the exception message. apirequestblob
                // keeps the request if it was already captured.
                res.status = "Posting Error";
                res.apiblob = ex.Message;
                res.LimitStatus = "Failed";
                res.refNo = objFundTransferBean.RefNum;
            }

            return res;

        }
    }
}
