/*
 * Turns nested error payloads from transfer replies into flat text, and builds a one-line text
 * form of an outgoing request for logging. Each of the four extractors walks its own error shape
 * and keeps only the entries whose whole chain of parents is non-null. Each kept text is appended
 * with a trailing " , " separator. The request builder logs its own exceptions through the shared
 * error log and returns whatever text it had built by then.
 */
using LMSBankApi.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Web.Http;
using Oracle.ManagedDataAccess.Client;
using LMSBankApi.Common;
using System.Web.Http.Results;

namespace PostingSchedular
{
    partial class PaymentsServices
    {
        public string ExtractMessageFromError(IFTError error)
        {
            string message = "";
            if (error != null)
            {
                // Entries that fail the null checks are skipped, so a null error or no usable
                // entries gives an empty string.
                foreach (IFTErrorError error1 in error.Errors)
                {
                    if (error1 != null && error1.ErrorMessage != null && error1.ErrorMessage.Data != null && error1.ErrorMessage.Data.TransactionStatus != null)
                    {
                        // ReplyText is appended without its own null check; in C# a null string
                        // concatenates as empty, leaving just the separator.
                        message = message + error1.ErrorMessage.Data.TransactionStatus.ReplyText + " , ";
                        if (error1.ErrorMessage.Data.TransactionStatus.ExtendedReply != null && error1.ErrorMessage.Data.TransactionStatus.ExtendedReply.Messages != null)
                        {
                            // Extended messages follow their reply text, so replies "A" then "B"
                            // with extended message "x" on A give "A , x , B , ".
                            foreach (IFTErrorMessage pmessage in error1.ErrorMessage.Data.TransactionStatus.ExtendedReply.Messages)
                            {
                                if (pmessage.Message != null)
                                {
                                    message = message + pmessage.Message + " , ";
                                }
                            }
                        }

                    }
                }
            }
            return message;
        }
        public string ExtractMessageFromNEFTError(NEFTError error)
        {
            string message = "";
            if (error != null)
            {
                foreach (NEFTErrorError error1 in error.Errors)
                {
                    if (error1 != null && error1.ErrorMessage != null && error1.ErrorMessage.Data != null && error1.ErrorMessage.Data.Resp != null)
                    {
                        // An entry may carry several Resp items, and each non-null description is
                        // added in list order.
                        foreach (NEFTErrorResp pmessage in error1.ErrorMessage.Data.Resp)
                        {
                            if (pmessage.RespDesc != null)
                            {
                                message = message + pmessage.RespDesc + " , ";
                            }

                        }
                    }
                }
            }
            return message;
        }
        public string ExtractMessageFromStatusError(IFTStatError error)
        {
            string message = "";
            if (error != null)
            {
                foreach (IFTStatErrorError error1 in error.Errors)
                {
                    if (error1 != null && error1.ErrorMessage != null && error1.ErrorMessage.Data != null && error1.ErrorMessage.Data.TransactionStatus != null)
                    {
                        // Unlike the first extractor, this one checks ReplyText for null, so an
                        // entry without text adds no separator.
                        if (error1.ErrorMessage.Data.TransactionStatus.ReplyText != null)
                        {
                            message = message + error1.ErrorMessage.Data.TransactionStatus.ReplyText + " , ";
                        }

                    }
                }
            }
            return message;
        }
        public string ExtractMessageFromNEFTStatusError(NEFTStatError error)
        {
            string message = "";
            if (error != null)
            {
                foreach (NEFTStatErrorError error1 in error.Errors)
                {
                    if (error1 != null && error1.ErrorMessage != null && error1.ErrorMessage.Data != null && error1.ErrorMessage.Data.TxnDet != null)
                    {
                        // Only Description is taken from TxnDet, one per error entry.
                        if (error1.ErrorMessage.Data.TxnDet.Description != null)
                        {
                            message = message + error1.ErrorMessage.Data.TxnDet.Description + " , ";
                        }
                    }
                }
            }
            return message;
        }
        /// <summary>
        /// Produces the serialized param followed by one "|key,value" segment per header, in
        /// dictionary enumeration order; param {x:1} with header h=v gives {"x":1}|h,v.
        /// </summary>
        private string extractRequest(Dictionary<string, string> headers, dynamic param)
        {
            string request = "";
            try
            {
                // Serialization comes first, so headers are only appended when it succeeds.
                request = JsonConvert.SerializeObject(param);
                foreach (KeyValuePair<string, string> entry in headers)
                {
                    request = request + "|" + entry.Key + "," + entry.Value;
                }
            }
            catch (Exception ex)
            {
                // If serialization throws, the result stays empty; if a later header step throws,
                // the JSON and any headers already appended are kept.
                WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.Message);
            }
            return request;
        }

        /// <summary>
        /// Writes one line to the shared error log under this class's name.
        /// </summary>
        private void WriteToErrorLog(string functionName, string message)
        {
            // The class name is passed as a fixed literal, so every entry from this class is
            // grouped under the same source label.
            LMSBankApi.Services.CommanCls.logerrors("PaymentsServices", functionName, message);
        }
    }
}
