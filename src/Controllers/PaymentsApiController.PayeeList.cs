/*
 * Returns a user's payees of a given type as JSON. Both query values arrive encrypted and are
 * decrypted before being passed to the GETPayeeType stored procedure, which returns its rows
 * through a ref cursor. Each row becomes a dynamic object with selected fields re-encrypted or
 * decrypted. Rows with certain review statuses are then dropped. Progress steps are logged, and
 * any exception is logged and rethrown.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using ExcelDataReader;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Oracle.ManagedDataAccess.Client;
using Renci.SshNet;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Policy;
using System.Web;
using System.Web.Http;
using System.Xml.Serialization;

namespace LMSBankApi.Controllers
{
    public partial class PaymentsApiController : ApiController
    {
        [HttpGet]
        [Route("GetPayeeList")]
        public IHttpActionResult GetPayeeList(string PayeeType, string userid)
        {
            try
            {
                LMSBankApi.Services.CommanCls.informationLog("PaymentsApiController", "GetPayeeList", "Get Payee List by decrypt Userid and Payee Type", "Step 1");
                DataTable dt;
                clsEncr clsEncr = new clsEncr();
                OracleCommand cmd = new OracleCommand();
                // Both request values are decrypted with DecryptStringAES before binding, so the
                // procedure receives plain values.
                cmd.Parameters.Add("v_userId", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = clsEncr.DecryptStringAES(userid);
                cmd.Parameters.Add("v_PayeeType", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = clsEncr.DecryptStringAES(PayeeType);
                // The output ref cursor carries the result set, which GetDataTable reads into dt.
                cmd.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                LMSBankApi.Services.CommanCls.informationLog("PaymentsApiController", "GetPayeeList", "SP GETPayeeType exe", "Step 2");
                dt = LMSBankApi.DAL.ClsOracleDataBase.GetDataTable("GETPayeeType", cmd, "");
                List<dynamic> res = new List<dynamic>();
                foreach (DataRow dr in dt.Rows)
                {
                    dynamic PayeeList = new ExpandoObject();
                    // The id goes back out in encrypted form rather than as stored.
                    PayeeList.PayeeId = clsEncr.EncryptStringAES(dr["PAYEEID"].ToString());
                    // Name and account number are decrypted with Decrypt, a different method from
                    // the DecryptStringAES used on the request values.
                    PayeeList.PayeeName = clsEncr.Decrypt(dr["PAYEENAME"].ToString());
                    PayeeList.AccountNumber = clsEncr.Decrypt(dr["ACCOUNTNUMBER"].ToString());
                    PayeeList.IFSC = dr["IFSCCODE"].ToString();
                    PayeeList.BankName = dr["BANKNAME"].ToString();
                    PayeeList.MobileNumber = dr["MOBILENUMBER"].ToString();
                    PayeeList.Email = dr["EMAILID"].ToString();
                    // The misspelled property name is also the JSON key and is read by the filter
                    // below, so renaming it means changing both.
                    PayeeList.reviewSatatus = dr["REVIEWSTATUS"].ToString();
                    PayeeList.JobCardNumber = dr["JobCardNumber"].ToString();
                    // Every row is added here and filtered afterwards by exact string match on the
                    // status.
                    res.Add(PayeeList);
                }

                //Removing the record which are rejected and NUllified
                res = res.Where(x => x.reviewSatatus != "1" && x.reviewSatatus != "4" && x.reviewSatatus != "7" && x.reviewSatatus != "8").ToList(); //PMD-692

                LMSBankApi.Services.CommanCls.informationLog("PaymentsApiController", "GetPayeeList", "Retrieve the Payee List", "Step 3 End");
                // The expando objects serialize as JSON objects keyed by the names set above, or
                // as an empty array when no rows remain.
                return Ok(res);
            }
            catch (Exception ex)
            {
                LMSBankApi.Services.CommanCls.logerrors("PaymentsApiController", "GetPayeeList", ex);
                // A bare throw keeps the original stack trace after logging.
                throw;
            }
        }
    }
}
