/*
 * Validates a debit account by sending a request for the account number to the fcaccount360view
 * query through callLMSConnectApi, then decrypting the reply and deserializing it. One reference
 * id is built per call from the current fractional-second digits plus a random number, and it is
 * used both as the x-session-id header and as ExternalReferenceNo in the body.
 */
using LMSBankApi.APIModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Dynamic;
using System.Security.Cryptography;

namespace LMSBankApi.Services
{
    public partial class CommanCls
    {
        public static AccountValidateAPI validateDebitAccount(string accountNumber)
        {
            var sessionDate = DateTime.Now.ToString("ffff");
            string guid = NextSessionReferenceNumber(9999).ToString();
            // For example, "0423" and 517 give "0423gfms-517s"; the random part runs from 0 to
            // 9998.
            var uniqueId = sessionDate + "gfms-" + guid + "s";

            Dictionary<string, string> headerValue = new Dictionary<string, string>() { { "x-session-id", uniqueId } };
            dynamic headerObj = new ExpandoObject();
            headerObj.Data = new ExpandoObject();
            headerObj.Data.SessionContext = new ExpandoObject();
            headerObj.Data.SessionContext.BankCode = ConfigurationManager.AppSettings["apiBankCode"];
            headerObj.Data.SessionContext.TransactionBranch = ConfigurationManager.AppSettings["apiTransactionBranch"];
            headerObj.Data.SessionContext.ExternalReferenceNo = uniqueId;
            headerObj.Data.SessionContext.Channel = ConfigurationManager.AppSettings["apiSubChannel"];
            headerObj.Data.SessionContext.UserId = ConfigurationManager.AppSettings["apiSubUserIdValidateAccount"];
            headerObj.Data.SessionContext.ServiceCode = ConfigurationManager.AppSettings["apiServiceCodeValidateAccount"];
            headerObj.Data.SessionContext.UserNo = ConfigurationManager.AppSettings["apiUserNoValidateAccount"];
            headerObj.Data.AccountId = accountNumber;
            var getResponse = "";
            getResponse = callLMSConnectApi("/prov/v1/query/fcaccount360view", headerObj, headerValue);
            logerrors("fcaccount360view", "fcaccount360view", "fcaccount360view");
            // Backslashes are stripped from the decrypted text before it is parsed into
            // AccountValidateAPI.
            return JsonConvert.DeserializeObject<AccountValidateAPI>(decrypt(getResponse).Replace("\\", ""));
        }

        private static int NextSessionReferenceNumber(int maxExclusive)
        {
            var bytes = new byte[4];
            // Limit is the largest multiple of maxExclusive that fits in a uint, and draws at or
            // above it are retried so every remainder is equally likely; maxExclusive must be
            // positive, since zero divides by zero.
            uint limit = uint.MaxValue - (uint.MaxValue % (uint)maxExclusive);
            uint value;
            using (var rng = RandomNumberGenerator.Create())
            {
                do
                {
                    rng.GetBytes(bytes);
                    value = BitConverter.ToUInt32(bytes, 0);
                } while (value >= limit);
            }
            return (int)(value % (uint)maxExclusive);
        }
    }
}
