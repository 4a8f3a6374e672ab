/*
 * Two authorized POST endpoints return a customer's accounts and credit accounts. Each one
 * decrypts the incoming user and customer ids and passes them to an Oracle stored procedure
 * through ClsOracleDataBase.GetDataTable. It then maps each returned row to a dynamic object,
 * encrypting identifying fields on the way out. Both endpoints log numbered steps through
 * CommanCls and log any exception before rethrowing it.
 */
using LMSBankApi.DAL;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Web;
using System.Web.Http;

namespace LMSBankApi.Controllers
{
    [Authorize]
    public partial class PaymentsApiController : ApiController
    {
        /// <summary>
        /// Returns the general account list. The response shape matches GetCreditAcccounts, except
        /// that ACHMobile is blank and ACHEmail is absent.
        /// </summary>
        [HttpPost]
        [Route("GetAcccounts")]
        public IHttpActionResult GetAcccountList(string uid, string custid)
        {
            try
            {
                CommanCls.informationLog("PaymentsApiController", "GetAcccountList", "Get Account List by uid and custid", "Step 1");

                DataTable dtAccounts;
                clsEncr objEncr = new clsEncr();

                OracleCommand cmd = new OracleCommand();

                // uid always arrives encrypted. If the decrypted text is not numeric,
                // Convert.ToInt32 throws, and the catch below logs and rethrows the exception.
                cmd.Parameters.Add("p_Userid", OracleDbType.Int32).Value = Convert.ToInt32(objEncr.DecryptStringAES(uid));
                // custid may be sent plain or encrypted. A value such as "1024" that
                // CommanCls.Numeric accepts is converted directly; anything else is decrypted
                // first.
                cmd.Parameters.Add("p_custid", OracleDbType.Int32).Value = CommanCls.Numeric(custid) ? Convert.ToInt32(custid) : Convert.ToInt32(objEncr.DecryptStringAES(custid));

                // This output ref cursor lets the procedure hand back its rows.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("PaymentsApiController", "GetAcccountList", "SP GETACCOUNTNUMBERSPAYMENTS Exe", "Step 2");

                dtAccounts = ClsOracleDataBase.GetDataTable("GETACCOUNTNUMBERSPAYMENTS", cmd, "");

                var liAccounts = new List<dynamic>();

                foreach (DataRow drown in dtAccounts.Rows)
                {
                    dynamic temp = new ExpandoObject();
                    // AccountId and AccountNumber are encrypted with the same clsEncr that
                    // decrypted the inputs, so raw keys are never returned. MappedAccountId, by
                    // contrast, goes out unencrypted.
                    temp.AcId = objEncr.EncryptStringAES(drown["AccountId"].ToString());
                    temp.AcNo = objEncr.EncryptStringAES(drown["AccountNumber"].ToString());
                    temp.BankName = drown["BankName"].ToString();
                    temp.IFSC = drown["IFSC"].ToString();
                    temp.ACHName = drown["ACHName"].ToString();
                    // The mobile number is not taken from the row here and is always sent empty.
                    temp.ACHMobile = "";
                    temp.CustomerName = drown["CustomerName"].ToString();
                    temp.IsNotionalPoolAccount = drown["IsNotionalPoolAccount"].ToString();
                    temp.MappedAccountId = drown["MappedAccountId"].ToString();
                    liAccounts.Add(temp);
                }

                CommanCls.informationLog("PaymentsApiController", "GetAcccountList", "Successfully retrieve Account List", "Step 3 End");

                return Ok(liAccounts);
            }
            catch (Exception e)
            {
                CommanCls.logerrors("PaymentsApiController", "GetAcccountList", e);
                // The bare throw keeps the original stack trace after logging.
                throw;
            }
        }

        

        // GetCreditAcccounts
        [HttpPost]
        [Route("GetCreditAcccounts")]
        public IHttpActionResult GetCreditAcccounts(string uid, string custid)
        {
            // Unlike GetAcccountList, both ids here are always decrypted, with no numeric shortcut
            // for custid.
            try
            {
                CommanCls.informationLog("PaymentsApiController", "GetCreditAcccounts", "Get Credit Accounts by uid and custid", "Step 1");

                DataTable dtAccounts;
                clsEncr objEncr = new clsEncr();

                OracleCommand cmd = new OracleCommand();

                cmd.Parameters.Add("p_Userid", OracleDbType.Int32).Value = objEncr.DecryptStringAES(uid);
                cmd.Parameters.Add("p_custid", OracleDbType.Int32).Value = objEncr.DecryptStringAES(custid);

                CommanCls.informationLog("PaymentsApiController", "GetCreditAcccounts", "SP GETCRACCOUNTNUMBERSPAYMENTS exe", "Step 2");
                dtAccounts = ClsOracleDataBase.GetDataTable("GETCRACCOUNTNUMBERSPAYMENTS", cmd, "");

                var liAccounts = new List<dynamic>();

                foreach (DataRow drown in dtAccounts.Rows)
                {
                    dynamic temp = new ExpandoObject();
                    temp.AcId = objEncr.EncryptStringAES(drown["AccountId"].ToString());
                    temp.AcNo = objEncr.EncryptStringAES(drown["AccountNumber"].ToString());
                    temp.BankName = drown["BankName"].ToString();
                    temp.IFSC = drown["IFSC"].ToString();
                    temp.ACHName = drown["ACHName"].ToString();
                    // A blank or whitespace-only mobile or email becomes "" instead of being
                    // encrypted, so clients can tell a missing value from an encrypted one.
                    temp.ACHMobile = string.IsNullOrWhiteSpace(drown["ACHMobile"].ToString()) ? "" : objEncr.EncryptStringAES(drown["ACHMobile"].ToString());
                    temp.ACHEmail = string.IsNullOrWhiteSpace(drown["ACHEmail"].ToString()) ? "" : objEncr.EncryptStringAES(drown["ACHEmail"].ToString());
                    temp.CustomerName = drown["CustomerName"].ToString();
                    temp.IsNotionalPoolAccount = drown["IsNotionalPoolAccount"].ToString();
                    temp.MappedAccountId = drown["MappedAccountId"].ToString();
                    liAccounts.Add(temp);
                }

                CommanCls.informationLog("PaymentsApiController", "GetCreditAcccounts", "Successfully retrieve Credit Accounts by uid and custid", "Step 3 End");

                return Ok(liAccounts);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "GetCreditAcccounts", ex);
                // The exception propagates to Web API after logging, so no partial list is
                // returned.
                throw;
            }
        }
    }
}
