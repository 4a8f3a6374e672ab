/*
 * Two authorized POST endpoints read Oracle stored procedures through
 * ClsOracleDataBase.GetDataTable and shape the rows into dynamic objects for the client. Each
 * endpoint binds a ref cursor output parameter, runs its procedure, and encrypts identifier
 * columns with clsEncr AES before returning. Other columns go out as plain text. Step logs come
 * before and after the procedure call, and any exception is logged and rethrown.
 */
using System;
using System.Data;
using System.Web.Http;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System.Net;
using LMSBankApi.DAL;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using Google.Apis.Auth;
using Renci.SshNet.Sftp;
using Renci.SshNet;
using Google.Apis.Auth.OAuth2;
using Newtonsoft.Json;
using static Google.Apis.Requests.BatchRequest;
using System.Security.Cryptography;
using System.Net.Http.Headers;
using System.Web.Http.Filters;
using System.Web;
using static System.Net.WebRequestMethods;

namespace LMSBankApi.Controllers
{
    [RoutePrefix("api/PaymentsApi")]
    [Authorize]
    public partial class PaymentsApiController : ApiController
    {
        private OracleCommand orclcmd;
        private int rowCount;
        string msg = string.Empty;
        string items = "-1";
        bool isValid = true;

        [HttpPost]
        [Route("GetULBAccountDetails")]
        public IHttpActionResult GetULBAccountDetails(string uid)
        {
            try
            {
                CommanCls.informationLog("PaymentsApiController", "GetULBAccountDetails", "Get ULB Account details by uid", "Step 1");
                var _objsec = new clsEncr();
                DataTable _objtbl1 = new DataTable();
                OracleCommand cmd = new OracleCommand();
                // The uid arrives AES-encrypted and is decrypted into the integer user id; a
                // decrypted value that is not numeric makes Convert.ToInt32 throw, which reaches
                // the catch below.
                cmd.Parameters.Add("p_Userid", OracleDbType.Int32).Value = Convert.ToInt32(_objsec.DecryptStringAES(uid));
                // The procedure returns its rows through this ref cursor output, which
                // GetDataTable reads into the table.
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("PaymentsApiController", "GetULBAccountDetails", "SP GETULBACCOUNTDETAILS Exe", "Step 2");
                _objtbl1 = ClsOracleDataBase.GetDataTable("GETULBACCOUNTDETAILS", cmd, "");
                // A single object is reused across rows, so with several rows only the last row's
                // values remain; with no rows the response is an empty object.
                dynamic finalacc = new System.Dynamic.ExpandoObject();
                foreach (DataRow row in _objtbl1.Rows)
                {
                    // Account id and number leave encrypted, while bank name, IFSC and holder name
                    // are returned as stored.
                    finalacc.AcId = _objsec.EncryptStringAES(row["AccountId"].ToString());
                    finalacc.AcNo = _objsec.EncryptStringAES(row["AccountNumber"].ToString());
                    finalacc.BankName = row["BankName"].ToString();
                    finalacc.IFSC = row["IFSC"].ToString();
                    finalacc.ACHName = row["ACHName"].ToString();

                }
                CommanCls.informationLog("PaymentsApiController", "GetULBAccountDetails", "Successfully get ULB Account details by uid", "Step 3 End");
                return Ok(finalacc);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "GetAcccountList", ex);
                // A bare throw keeps the original stack trace after logging, so the error still
                // reaches the Web API pipeline.
                throw;
            }
        }

        [HttpPost]
        [Route("GetSchemeList")]
        public IHttpActionResult GetSchemeList()
        {
            try
            {
                CommanCls.informationLog("PaymentsApiController", "GetSchemeList", "Get Scheme List", "Step 1");
                var _objsec = new clsEncr();
                DataTable _objtbl1 = new DataTable();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("PaymentsApiController", "GetSchemeList", "SP GETSCHEMELIST exe", "Step 2");
                _objtbl1 = ClsOracleDataBase.GetDataTable("GETSCHEMELIST", cmd, "");
                // With no rows the endpoint returns an empty list rather than failing.
                List<dynamic> finalSchlist = new List<dynamic>();
                foreach (DataRow row in _objtbl1.Rows)
                {
                    // A fresh object per row keeps each scheme a separate list entry, unlike the
                    // single reused object in GetULBAccountDetails.
                    dynamic sch = new System.Dynamic.ExpandoObject();
                    // The scheme id is encrypted the same way as the account ids; the scheme name
                    // stays readable.
                    sch.schemeId = _objsec.EncryptStringAES(row["schemeid"].ToString());
                    sch.schemeName = row["schemename"].ToString();
                    finalSchlist.Add(sch);
                }
                CommanCls.informationLog("PaymentsApiController", "GetSchemeList", "Return all Scheme List", "Step 3 End");
                return Ok(finalSchlist);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "GetAcccountList", ex);
                throw;
            }
        }
    }
}
