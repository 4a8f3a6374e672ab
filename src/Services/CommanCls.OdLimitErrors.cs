/*
 * Turns data from failed calls into text: it takes the reply text out of an ODLimitErrors object
 * and flattens request parameters plus headers into one line.
 */
using ExcelDataReader;
using LMSBankApi.Models;
using Microsoft.Win32;
using Newtonsoft.Json;
using Renci.SshNet;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace LMSBankApi.Services
{
    public partial class CommanCls
    {
        public static string ExtractMessageFromODLimitError(ODLimitErrors error)
        {
            string value = "";
            if (error != null)
            {
                // Later matches overwrite earlier ones, so the result is the ReplyText of the last
                // item whose whole chain is non-null, or empty if none has one.
                foreach (var odLimitErrorItem in error.Errors)
                {
                    if(odLimitErrorItem != null && odLimitErrorItem.ErrorMessage != null && odLimitErrorItem.ErrorMessage.Data != null && odLimitErrorItem.ErrorMessage.Data.TransactionStatus != null && odLimitErrorItem.ErrorMessage.Data.TransactionStatus.ReplyText != null)
                    {
                        value = odLimitErrorItem.ErrorMessage.Data.TransactionStatus.ReplyText;
                    }
                }
            }
            return value;
        }

        private static string extractRequest(Dictionary<string, string> headers, dynamic param)
        {
            string output = "";
            // Any exception is swallowed and the text built so far is returned: empty if
            // serialization fails, JSON only if header iteration fails.
            try
            {
                output = JsonConvert.SerializeObject(param);
                // Example: param {"a":1} with header h=x gives {"a":1}|h,x.
                foreach (var item in headers)
                {
                    output = output + "|" + item.Key + "," + item.Value;
                }
            }
            catch (Exception)
            {
            }
            return output;
        }
    }
}
