/*
 * Returns a project's payee list over an HTTP GET. The user id and payee type arrive AES-encrypted
 * and are decrypted before being passed, with the ULB id and child id, to the GETProjectPayeeType
 * stored procedure. Each result row becomes a dynamic object with a re-encrypted payee id and
 * decrypted name and account number. Rows with certain review statuses are then removed and the
 * rest are returned as 200 OK; any exception is logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Oracle.ManagedDataAccess.Client;
using System.Data;
using LMSBankApi.DAL;
using System.Dynamic;
using LMSBankApi.Services;

namespace LMSBankApi.Controllers
{

    public partial class PaymentsApiController : ApiController
    {

        /// <summary>
        /// This service is used to Get the Project wise payee list
        /// </summary>
        [HttpGet]
        [Route("GetProjectPayeeList")]
        public IHttpActionResult GetProjectPayeeList(string PayeeType, string userid, string ulbid, string childId)
        {
            try
            {
                CommanCls.informationLog("PaymentsApiController", "GetProjectPayeeList", "Get Project Payee List", "Step 1");

                DataTable dt;
                clsEncr objEncr = new clsEncr();

                OracleCommand cmd = new OracleCommand();

                // ODP.NET binds parameters by position by default, so this order has to match the
                // procedure's parameter list.
                cmd.Parameters.Add("v_userId", OracleDbType.Varchar2).Value = objEncr.DecryptStringAES(userid);
                cmd.Parameters.Add("v_PayeeType", OracleDbType.Varchar2).Value = objEncr.DecryptStringAES(PayeeType);
                cmd.Parameters.Add("v_UserULBID", OracleDbType.Varchar2).Value = ulbid;
                cmd.Parameters.Add("v_selectedChildId", OracleDbType.Varchar2).Value = childId;
                // The procedure returns its rows through this output ref cursor, which
                // GetDataTable reads into dt.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("PaymentsApiController", "GetProjectPayeeList", "SP GETProjectPayeeType exe", "Step 2");

                dt = ClsOracleDataBase.GetDataTable("GETProjectPayeeType", cmd, "");

                var dataSource = new List<dynamic>();
                foreach (DataRow t in dt.Rows)
                {
                    dynamic data = new ExpandoObject();
                    // The id goes back to the client AES-encrypted, the same form the incoming ids
                    // use.
                    data.PayeeId = objEncr.EncryptStringAES(t["PAYEEID"].ToString());
                    // Name and account number are stored encrypted and are decrypted with Decrypt,
                    // not DecryptStringAES.
                    data.PayeeName = objEncr.Decrypt(t["PAYEENAME"].ToString());
                    data.AccountNumber = objEncr.Decrypt(t["ACCOUNTNUMBER"].ToString());
                    data.IFSC = t["IFSCCODE"].ToString();
                    data.BankName = t["BANKNAME"].ToString();
                    data.MobileNumber = t["MOBILENUMBER"].ToString();
                    data.Email = t["EMAILID"].ToString();
                    data.reviewSatatus = t["REVIEWSTATUS"].ToString();
                    data.JobCardNumber = t["JobCardNumber"].ToString();

                    dataSource.Add(data);
                }
                // Statuses are compared as strings, so a status of "4" is dropped while "2" or an
                // empty value from a null column is kept.
                dataSource = dataSource.Where(x => x.reviewSatatus != "1" && x.reviewSatatus != "4" &&
                               x.reviewSatatus != "7" && x.reviewSatatus != "8").ToList();
                CommanCls.informationLog("PaymentsApiController", "GetProjectPayeeList", "Sucessfully retrieve Project Payee List", "Step 3 End");
                return Ok(dataSource);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "GetPayeeList", ex);
                // Rethrowing with a bare throw keeps the original stack trace after logging.
                throw;
            }
        }
    }
}
