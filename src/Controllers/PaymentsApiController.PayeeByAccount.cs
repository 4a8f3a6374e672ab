/*
 * Looks up the payees linked to an account number through an Oracle stored procedure and returns
 * them as a list of payee DTOs. The three required query values are checked first, then the
 * trimmed account number is encrypted and passed with the user, payee type and payment type to
 * GETPAYEEDETAILSBYACCOUNTNUMBER. Each returned row is mapped to a DTO, with encrypted columns
 * decrypted and extra fields filled by payment type. Progress is logged in numbered steps, and any
 * exception is logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.Http;
using LMSBankApi.DAL;
using LMSBankApi.DTOs;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// Web API controller for Payment operations
    /// </summary>
    public partial class PaymentsApiController : ApiController
    {
        /// <summary>
        /// Get Payee details by account number
        /// </summary>
        [HttpGet]
        [Route("GetPayeeDetailsByAccountNumber")]
        public IHttpActionResult GetPayeeDetailsByAccountNumber(
            string accountNumber,
            string userid,
            string payeeType,
            string paymentType)
        {
            // userid is not validated, so a null or empty value is passed to the procedure
            // unchanged.
            try
            {
                CommanCls.informationLog("PaymentsApiController", "GetPayeeDetailsByAccountNumber",
                    "Get Payee details by account number", "Step 1");

                // Validate account number is required
                if (string.IsNullOrWhiteSpace(accountNumber))
                {
                    return BadRequest("Account number is required.");
                }

                // Validate payeeType is required
                if (string.IsNullOrWhiteSpace(payeeType))
                {
                    return BadRequest("PayeeType is required.");
                }

                // Validate paymentType is required
                if (string.IsNullOrWhiteSpace(paymentType))
                {
                    return BadRequest("Payment Type is required.");
                }

                // Execute stored procedure
                OracleCommand cmd = new OracleCommand();
                // The same instance encrypts the input account number and decrypts the name,
                // account and ACH name columns of every row.
                clsEncr objclsEncr = new clsEncr();

                // Trimming before encryption means " 123 " and "123" produce the same parameter
                // value; whitespace-only input was already rejected above.
                cmd.Parameters.Add("v_AccountNumber", OracleDbType.Varchar2).Value =
                    objclsEncr.Encrypt(accountNumber.Trim());
                cmd.Parameters.Add("v_userid", OracleDbType.Varchar2).Value = userid;
                cmd.Parameters.Add("v_payeeType", OracleDbType.Varchar2).Value = payeeType;
                cmd.Parameters.Add("v_paymentType", OracleDbType.Varchar2).Value = paymentType;
                // Keep this order, because ODP.NET binds parameters by position unless BindByName
                // is set.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("PaymentsApiController", "GetPayeeDetailsByAccountNumber",
                    "SP GETPAYEEDETAILSBYACCOUNTNUMBER exe", "Step 2");

                DataTable dt = ClsOracleDataBase.GetDataTable("GETPAYEEDETAILSBYACCOUNTNUMBER", cmd, "");

                List<PayeeDetailsDto> payeeDetailsList = new List<PayeeDetailsDto>();

                // No rows yields an empty list returned with 200 OK rather than a not-found
                // result.
                foreach (DataRow dr in dt.Rows)
                {
                    PayeeDetailsDto payeeDetails = new PayeeDetailsDto();

                    payeeDetails.PayeeId = dr["PAYEEID"].ToString();
                    // A DBNull column becomes an empty string through ToString before it reaches
                    // Decrypt.
                    payeeDetails.PayeeName = objclsEncr.Decrypt(dr["PAYEENAME"].ToString());
                    payeeDetails.AccountNumber = objclsEncr.Decrypt(dr["ACCOUNTNUMBER"].ToString());
                    payeeDetails.BankName = dr["BANKNAME"].ToString();
                    payeeDetails.IFSCCode = dr["IFSCCODE"].ToString();
                    payeeDetails.MobileNumber = dr["MOBILENUMBER"].ToString();
                    payeeDetails.EmailId = dr["EMAILID"].ToString();
                    payeeDetails.PayeeType = dr["PAYEETYPE"].ToString();

                    // Populate credit/project fields when paymentType is PROJECT
                    if (!string.IsNullOrEmpty(paymentType) && paymentType.ToUpper() == "PROJECT")
                    {
                        // For PROJECT, the result set must contain these credit columns, or the
                        // DataRow indexer throws and the request fails through the catch below.
                        payeeDetails.JOBCARDNUMBER = dr["JOBCARDNUMBER"].ToString();
                        payeeDetails.CreditAccountId = dr["CREDITACCOUNTID"].ToString();
                        payeeDetails.CreditBankName = dr["CREDITBANKNAME"].ToString();
                        payeeDetails.CreditACHName = objclsEncr.Decrypt(dr["CREDITACHNAME"].ToString());
                        payeeDetails.CreditACHMobile = dr["CREDITACHMOBILE"].ToString();
                        payeeDetails.CreditACHEmailId = dr["CREDITACHEMAILID"].ToString();
                        payeeDetails.CreditIFSC = dr["CREDITIFSC"].ToString();
                    }

                    // Populate JOBCARDNUMBER when paymentType is AOE or MONITORING
                    if (!string.IsNullOrEmpty(paymentType))
                    {
                        // The paymentType comparison ignores case, e.g. "aoe" matches, but the
                        // PAYEETYPE check below is case-sensitive and matches only "Beneficiary"
                        // exactly. Any other payment type leaves JOBCARDNUMBER and the credit
                        // fields at their defaults.
                        if (paymentType.ToUpper() == "AOE" || paymentType.ToUpper() == "MONITORING")
                        {
                            if (dr["PAYEETYPE"].ToString() == "Beneficiary")
                            {
                                payeeDetails.JOBCARDNUMBER = dr["JOBCARDNUMBER"].ToString();
                            }
                        }
                    }

                    payeeDetailsList.Add(payeeDetails);
                }

                CommanCls.informationLog("PaymentsApiController", "GetPayeeDetailsByAccountNumber",
                    "Return payee details list", "Step 3 End");

                return Ok(payeeDetailsList);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "GetPayeeDetailsByAccountNumber", ex);
                // A bare throw keeps the original stack trace, so the error is logged here and
                // still reaches Web API's error handling.
                throw;
            }
        }
    }
}
