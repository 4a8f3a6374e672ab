/*
 * Builds an RTGS IFSC inquiry request and sends it with a session header through
 * callLMSConnectApi. It then decrypts the reply, removes its backslashes and deserializes the text
 * into IFSCValidationAPI.
 */
using System;
using System.Collections.Generic;
using System.Web;
using LMSBankApi.APIModels;
using Newtonsoft.Json;
using Oracle.ManagedDataAccess.Client;
using System.Security.Cryptography;
using ExcelDataReader;


namespace LMSBankApi.Services
{
    public partial class CommanCls
    {
        public static IFSCValidationAPI validateBranch(String IFSCCode)
        {
            // "ffff" keeps only the first four digits of the fraction of a second, so
            // 10:15:30.12345 gives "1234".
            String x_req_time = DateTime.Now.ToString("ffff");
            // The fixed seed makes Next(9999) return the same number on every call, so only the
            // leading time digits change the id.
            String x_session_id = x_req_time + "gfms-" + new Random(1000).Next(9999) + "s";
            Dictionary<String, String> Header = new Dictionary<string, string>();
            Header.Add("x-session-id", x_session_id);
            dynamic Param = new System.Dynamic.ExpandoObject();
            Param.Data = new System.Dynamic.ExpandoObject();
            Param.Data.Header = new System.Dynamic.ExpandoObject();
            Param.Data.Header.FunctionId = "PMDIFSQR";
            Param.Data.Header.Action = "NEW";
            Param.Data.Header.ModuleId = "PM";
            Param.Data.Header.UserId = "FCATOP";
            Param.Data.Header.HostCode = "INDIA";
            Param.Data.Header.Source = "FCAT";
            Param.Data.TxnDet = new System.Dynamic.ExpandoObject();
            Param.Data.TxnDet.NetworkServiceId = "RTGS";
            Param.Data.TxnDet.BranchName = "";
            Param.Data.TxnDet.BankName = "";
            Param.Data.TxnDet.IFSCCode = IFSCCode;
            Param.Data.TxnDet.City = "";
            String ValidationResult = callLMSConnectApi("/prov/v1/query/fcifscinquiry", Param, Header);
            // Every backslash is removed before parsing, including any inside field values.
            return JsonConvert.DeserializeObject<IFSCValidationAPI>(decrypt(ValidationResult).Replace("\\", ""));
        }
    }
}
