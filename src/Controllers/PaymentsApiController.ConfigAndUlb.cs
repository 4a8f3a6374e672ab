/*
 * Exposes GET endpoints of the payments API. Each decrypts its AES-encrypted query arguments with
 * clsEncr, passes them as parameters to one Oracle stored procedure through ClsOracleDataBase, and
 * turns the first result table into a number, string, list or model for the response. Every
 * database call builds a fresh OracleCommand, adds its input parameters first and a RefCursor
 * output last, then runs GetDataTable or GetDataSet. GetAuthorizationOTP also checks a
 * business-hours window from BODEODConfigMasterOrclBAL and app settings, and may send an SMS.
 * Progress goes to CommanCls.informationLog; failures go to CommanCls.logerrors and are then
 * rethrown or returned as a 500.
 */
using LMSBankApi.Models;
using LMSBankApi.Services;
using LMSBankApi.DAL;
using LMSBankApi.OracleServices;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web.Http;

namespace LMSBankApi.Controllers
{
    public partial class PaymentsApiController : ApiController
    {
        /// <summary>
        /// Returns the integer in the first column of the first row that GETPAYMENTAUTHTYPE yields
        /// for the decrypted tracking id. It does no row check, so an empty result makes Rows[0]
        /// throw, and the catch logs and rethrows that exception.
        /// </summary>
        [Route("GetPaymentConfig")]
        [HttpGet]
        public IHttpActionResult GetPaymentConfig(string UserId, 
            string PaymentsTrackingId)
        {
            try
            {
                CommanCls.informationLog("PaymentsApiController", "GetPaymentConfig", "Get Payment Config for User", "Step 1");
                clsEncr crp = new clsEncr();
                PaymentsTrackingId = crp.DecryptStringAES(PaymentsTrackingId);
                OracleCommand cmd = new OracleCommand();
                // The decrypted text must be an integer: "42" gives 42 and null gives 0, while any
                // other text throws a FormatException that reaches the catch.
                cmd.Parameters.Add("p_PaymentsTrackingId", OracleDbType.Int32).Value = Convert.ToInt32(PaymentsTrackingId);
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("PaymentsApiController", "GetPaymentConfig", "SP GETPAYMENTAUTHTYPE Exe", "Step 2");
                DataTable oPaymentConfig = ClsOracleDataBase.GetDataTable("GETPAYMENTAUTHTYPE", cmd, "");
                CommanCls.informationLog("PaymentsApiController", "GetPaymentConfig", "Return Payment Config for User", "Step 3 End");
                return Ok(Convert.ToInt32(oPaymentConfig.Rows[0][0]));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterOrclBAL", "GetPaymentConfig", ex);
                // A bare throw rethrows the original exception unchanged, so Web API's error
                // handling decides the response the caller gets.
                throw;
            }
        }

        /// <summary>
        /// Returns -1 outside the business-hours window, 1 once GENERATEPAYMENTOTP has run, and an
        /// empty 200 when the username or mobile-number check fails. OTPVerify is the only argument
        /// not decrypted; it reaches v_verifyImportOTP exactly as received.
        /// </summary>
        [HttpGet]
        [Route("GetAuthorizationOTP")]
        public IHttpActionResult GetAuthorizationOTP(string username, string mobileNumber, string paymentid, string userId, string OTPVerify)
        {
            clsEncr crp = new clsEncr();
            username = crp.DecryptStringAES(username);
            mobileNumber = crp.DecryptStringAES(mobileNumber);
            userId = crp.DecryptStringAES(userId);
            paymentid = crp.DecryptStringAES(paymentid);

            BODEODConfigMasterOrclBAL bodEodBal = new BODEODConfigMasterOrclBAL();
            var bodEodObj = bodEodBal.GetBODNEODConfigData();

            // When no BOD/EOD configuration comes back, no time window is applied and OTP
            // generation goes ahead at any hour.
            if (bodEodObj != null)
            {
                // TimeSpan.Parse reads text such as "09:30" as 9h30m. Text it cannot parse throws
                // here, outside any try, so nothing is logged for it.
                TimeSpan bod = TimeSpan.Parse(bodEodObj.BOD);
                TimeSpan eod = TimeSpan.Parse(bodEodObj.EOD);
                TimeSpan currentTime = DateTime.Now.TimeOfDay;

                // Server local time is compared against inclusive bounds. With BOD 09:00 and EOD
                // 18:00, 18:00:00 passes and 18:00:01 returns -1. BOD must be earlier than EOD,
                // because with 22:00 and 06:00 every time of day fails one of the two tests.
                if (currentTime < bod || currentTime > eod)
                {
                    return Ok(-1);
                }
            }

            var time = ConfigurationManager.AppSettings["Time"].ToString();
            // Needs a non-null username and a decrypted mobile number exactly ten characters long;
            // a null mobile number throws here before the try.
            if (username != null && mobileNumber.ToString().Length == 10)
            {
                try
                {
                    CommanCls.informationLog("PaymentsApiController", "GetAuthorizationOTP", "Check the condition if Mobile no is equal to 10 digit", "Step 1");
                    Random r = new Random();
                    // The same OTP is sent to the procedure twice: in plain text as p_otp and
                    // encrypted with crp.Encrypt as v_encryptOtpNumber.
                    string Number = CommanCls.GetOTPOrDefault();
                    string Msg = null;
                    OracleCommand cmd = new OracleCommand();
                    var inputotp = crp.Encrypt(Number);
                    // Prefixing "91" turns the ten-character number into twelve characters. Both
                    // this value and its encrypted form are passed to the procedure.
                    var ReceiverMobileNo1 = string.IsNullOrEmpty(mobileNumber) ? "" : "91" + mobileNumber;
                    var encryptmobileNo = crp.Encrypt(ReceiverMobileNo1);
                    // The parameter is declared Varchar2, but the decrypted userId is converted to
                    // an int first, so non-numeric text throws into the catch.
                    cmd.Parameters.Add("p_userid", OracleDbType.Varchar2).Value = Convert.ToInt32(userId);
                    cmd.Parameters.Add("p_mobileNumber", OracleDbType.Varchar2).Value = ReceiverMobileNo1; ;
                    cmd.Parameters.Add("p_Msg", OracleDbType.Varchar2).Value = Msg;
                    cmd.Parameters.Add("p_otp", OracleDbType.Varchar2).Value = Number;
                    cmd.Parameters.Add("p_paymentid", OracleDbType.Varchar2).Value = paymentid;
                    cmd.Parameters.Add("v_verifyImportOTP", OracleDbType.Varchar2).Value = OTPVerify;
                    cmd.Parameters.Add("v_encryptOtpNumber", OracleDbType.Varchar2).Value = inputotp;
                    cmd.Parameters.Add("v_encryptMobileNumber", OracleDbType.Varchar2).Value = encryptmobileNo;
                    cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    CommanCls.informationLog("PaymentsApiController", "GetAuthorization", "SP GENERATEPAYMENTOTP Exe", "Step 2");
                    DataTable dt = ClsOracleDataBase.GetDataTable("GENERATEPAYMENTOTP", cmd, "");
                    // The SMS recipient and message text are taken from the procedure's MOBILE_NO
                    // and MESSAGE columns, not from the request arguments.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        string sMobileNo = dt.Rows[0]["MOBILE_NO"].ToString().Trim() ?? "";
                        string msg = dt.Rows[0]["MESSAGE"].ToString().Trim() ?? "";
                        // A missing isDevMode setting counts as "true", so SMS is sent only when
                        // the setting is explicitly "false". Convert.ToBoolean accepts "true" or
                        // "false" in any case and throws on other text.
                        bool IsDevMode = Convert.ToBoolean(ConfigurationManager.AppSettings["isDevMode"] ?? "true");

                        // In dev mode the OTP has already been stored by the procedure, and the
                        // method returns 1 without sending an SMS.
                        if (IsDevMode) { return Ok(1); }

                        // The SMS is sent only when both columns hold text; otherwise it is
                        // skipped and the result is still 1.
                        if (!string.IsNullOrEmpty(sMobileNo) && !string.IsNullOrEmpty(msg))
                        {
                                CommanCls.logerrors("Payments", "GetAuthorizationOTP", "called SendSmsMessage Method");
                                // The gateway response is only logged and never checked, so the
                                // caller gets 1 whether or not the SMS was delivered.
                                var resp = CommanCls.SendSmsMessage(sMobileNo, msg);
                                CommanCls.logerrors("Payments", "GetAuthorizationOTP", "Got Response : " + resp);
                        }
                        return Ok(1);
                    }
                    CommanCls.informationLog("PaymentsApiController", "GetAuthorization", "End of Get Authorization OTP Method", "Step 3 End");
                    // Reached when the procedure returns no rows; the caller still receives 1, the
                    // same as on success.
                    return Ok(1);
                }
                catch (Exception ex)
                {
                    // Logs the failure under "Payments", then rethrows so the caller receives an
                    // error response.
                    CommanCls.logerrors("Payments", "GetAuthorizationOTP", ex);
                    throw ex;
                }
            }
            else
            {
                return Ok();
            }
        }

        /// <summary>
        /// Has no HttpGet attribute, but Web API's naming convention maps a method whose name
        /// starts with "Get" to GET. Decryption runs inside the try here, so every failure is
        /// logged and returned as a 500 instead of being rethrown.
        /// </summary>
        [Route("GetUserULBDetails")]
        public IHttpActionResult GetUserULBDetails(string userId)
        {
            clsEncr crp = new clsEncr();
            try
            {
                CommanCls.informationLog("PaymentsApiController", "GetUserULBDetails", "Get ULB name by userid", "Step 1");
                userId = crp.DecryptStringAES(userId);
                DataSet dsUserULBList;
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("p_UserId", OracleDbType.Varchar2).Value = userId;
                cmd.Parameters.Add("p_Result", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("PaymentsApiController", "GetUserULBDetails", "SP Get_User_ULB_Details Exe", "Step 2");
                dsUserULBList = ClsOracleDataBase.GetDataSet("Get_User_ULB_Details", cmd);

                // The null check and both count checks come before any indexing, so an empty
                // result reaches the "No data found" branch and never throws.
                if (dsUserULBList != null && dsUserULBList.Tables.Count > 0 && dsUserULBList.Tables[0].Rows.Count > 0)
                {
                    // Builds one object per row. A database NULL in ID becomes 0, and a NULL in
                    // ULBNAME becomes "" because DBNull's ToString returns an empty string.
                    var result = dsUserULBList.Tables[0].AsEnumerable()
                   .Select(row => new
                   {
                          Id = row["ID"] != DBNull.Value ? Convert.ToInt32(row["ID"]) : 0,
                          UlbName = row["ULBNAME"]?.ToString()
                    }).ToList();
                    CommanCls.informationLog("PaymentsApiController", "GetUserULBDetails", "Return ULB Name by given user id", "Step 3 End");
                    return Ok(result);
                }
                else
                {
                    // On no data the response is a single object with a Value property rather than
                    // an array, so callers must tell the two shapes apart.
                    return Ok(new { Value = "No data found" }); ;
                }


            }
            catch (Exception ex)
            {
                CommanCls.logerrors("User", "GetUserULB", ex);
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Only userId is decrypted; ulbid and childId go to the procedure exactly as received.
        /// Decryption runs before the try, so a failure there is not logged by this method.
        /// </summary>
        [HttpGet]
        [Route("GetUserULB")]
        public IHttpActionResult GetUserULB(string userId,string ulbid,string childId)
        {
            clsEncr crp = new clsEncr();
            userId = crp.DecryptStringAES(userId);
            try
            {
                CommanCls.informationLog("PaymentsApiController", "GetUserULB", "Get ULB details by userid and ulbid", "Step 1");
                DataSet ulbDataSet;
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_userId", OracleDbType.Varchar2).Value = userId;
                cmd.Parameters.Add("v_selectedUlbId", OracleDbType.Varchar2).Value = ulbid;
                cmd.Parameters.Add("v_selectedChildId", OracleDbType.Varchar2).Value = childId;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("PaymentsApiController", "GetUserULB", "SP GETUSERULB_PROJECTPAYMENT Exe", "Step 2");
                ulbDataSet = ClsOracleDataBase.GetDataSet("GETUSERULB_PROJECTPAYMENT", cmd);
                // When the procedure returns no rows, this Account is returned with none of its
                // properties set.
                Account ulb = new Account();
                if (ulbDataSet.Tables.Count > 0 && ulbDataSet.Tables[0].Rows.Count > 0)
                {
                    // Only the first row is read and any further rows are ignored. Every column is
                    // copied as text, with NULL becoming "".
                    ulb.AccountId = ulbDataSet.Tables[0].Rows[0]["AccountId"].ToString();
                    ulb.ULBName = ulbDataSet.Tables[0].Rows[0]["Ulbname"].ToString();
                    ulb.CurrentBalance = ulbDataSet.Tables[0].Rows[0]["CurrentBalance"].ToString();
                    ulb.TotalAllocatedBalance = ulbDataSet.Tables[0].Rows[0]["TotalAllocatedBalance"].ToString();
                    ulb.SanctionedAllocatedBalance = ulbDataSet.Tables[0].Rows[0]["SanctionedAllocatedBalance"].ToString();
                    ulb.SchemeCUtilization = ulbDataSet.Tables[0].Rows[0]["schemeCUtilization"].ToString();
                    ulb.SchemeBUtilization = ulbDataSet.Tables[0].Rows[0]["schemeBUtilization"].ToString();
                    ulb.SchemeAUtilization = ulbDataSet.Tables[0].Rows[0]["schemeAUtilization"].ToString();
                    ulb.AccountStatus = ulbDataSet.Tables[0].Rows[0]["AccountStatus"].ToString();
                    ulb.HoldingAccountStatus = ulbDataSet.Tables[0].Rows[0]["HoldingAccountStatus"].ToString();

                }
                CommanCls.informationLog("PaymentsApiController", "GetUserULB", "Return ULB details by given user id and ulbid", "Step 3 End");
                return Ok(ulb);
            }
            catch (Exception ex)
            {

                CommanCls.logerrors("Payments", "GetValidateEmailAndMobileNumber", ex);

                throw ex;
            }
        }


        /// <summary>
        /// Answers with one of three strings: "Invalid Input", "Duplicate" or "Valid".
        /// </summary>
        [HttpGet]
        [Route("CheckDuplicateInvoiceAndPayee")]
        public IHttpActionResult CheckDuplicateInvoiceAndPayee(string InvoiceNumber, string PayeeId)
        {
            try
            {
                CommanCls.informationLog("PaymentsApiController", "CheckDuplicateInvoiceAndPayee", "Check Duplicate Invoice and Payee", "Step 1");
                clsEncr crp = new clsEncr();
                InvoiceNumber = crp.DecryptStringAES(InvoiceNumber);
                PayeeId = crp.DecryptStringAES(PayeeId);

                // Empty or null values after decryption return "Invalid Input" without querying
                // the database.
                if (string.IsNullOrEmpty(InvoiceNumber) || string.IsNullOrEmpty(PayeeId)) { return Ok("Invalid Input"); }

                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("p_inoviceId", OracleDbType.Varchar2).Value = InvoiceNumber;
                // PayeeId must decrypt to integer text, or Convert.ToInt32 throws into the catch.
                cmd.Parameters.Add("p_payeeId", OracleDbType.Int32).Value = Convert.ToInt32(PayeeId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("PaymentsApiController", "CheckDuplicateInvoiceAndPayee", "SP CheckDuplicateInvoiceAndPayee Exe", "Step 2");
                DataSet oDataSet = ClsOracleDataBase.GetDataSet("CheckDuplicateInvoiceAndPayee", cmd);

                // Any returned row at all counts as a duplicate; its contents are never read.
                if (oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                {
                    return Ok("Duplicate");
                }
                CommanCls.informationLog("PaymentsApiController", "CheckDuplicateInvoiceAndPayee", "Return Valid if no duplicate found", "Step 3 End");
                return Ok("Valid");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("Payments", "CheckDuplicateInvoiceAndPayee", ex);

                throw ex;
            }
        }

        /// <summary>
        /// Calls the GetUserULB procedure and fills only AccountId, ULBName and CurrentBalance on
        /// the returned Account.
        /// </summary>
        [HttpGet]
        [Route("GetUserULBAllocatedAmt")]
        public IHttpActionResult GetUserULBAllocatedAmt(string userId)
        {
            clsEncr crp = new clsEncr();
            userId = crp.DecryptStringAES(userId);
            try
            {
                CommanCls.informationLog("PaymentsApiController", "GetUserULBAllocatedAmt", "Get ULB allocated amount by userid", "Step 1");
                DataSet ulbDataSet;
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("p_userid", OracleDbType.Varchar2).Value = userId;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("PaymentsApiController", "GetUserULBAllocatedAmt", "SP GetUserULB Exe", "Step 2");
                ulbDataSet = ClsOracleDataBase.GetDataSet("GetUserULB", cmd);
                Account ulb = new Account();
                // With no rows, an Account with none of its properties set is returned.
                if (ulbDataSet.Tables.Count > 0 && ulbDataSet.Tables[0].Rows.Count > 0)
                {
                    ulb.AccountId = ulbDataSet.Tables[0].Rows[0]["AccountId"].ToString();
                    ulb.ULBName = ulbDataSet.Tables[0].Rows[0]["Ulbname"].ToString();
                    ulb.CurrentBalance = ulbDataSet.Tables[0].Rows[0]["CurrentBalance"].ToString();


                }
                CommanCls.informationLog("PaymentsApiController", "GetUserULBAllocatedAmt", "Return ULB allocated amount by given user id", "Step 3 End");
                return Ok(ulb);
            }
            catch (Exception ex)
            {

                CommanCls.logerrors("Payments", "GetValidateEmailAndMobileNumber", ex);

                throw ex;
            }
        }

        /// <summary>
        /// Returns a WorkOrder built from the first row of GETWORKORDERDETAILSBYID, or one with no
        /// properties set when there are no rows.
        /// </summary>
        [HttpGet]
        [Route("GetWorkOrderDetails")]
        public IHttpActionResult GetWorkOrderDetails(string workOrderId)
        {
            clsEncr crp = new clsEncr();
            workOrderId = crp.DecryptStringAES(workOrderId);
            try
            {
                CommanCls.informationLog("PaymentsApiController", "GetWorkOrderDetails", "Get Work Order details by workorderid", "Step 1");
                DataSet workOrderData;
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("p_workorderid", OracleDbType.Varchar2).Value = workOrderId;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("PaymentsApiController", "GetWorkOrderDetails", "SP GETWORKORDERDETAILSBYID Exe", "Step 2");
                workOrderData = ClsOracleDataBase.GetDataSet("GETWORKORDERDETAILSBYID", cmd);
                WorkOrder workOrder = new WorkOrder();
                if (workOrderData.Tables.Count > 0 && workOrderData.Tables[0].Rows.Count > 0)
                {
                    // Each value is the ToString of whatever the column holds. A date that arrives
                    // as a DateTime is therefore formatted in the server's current culture, and
                    // NULL becomes "".
                    workOrder.WorkOrderId = workOrderData.Tables[0].Rows[0]["workorderid"].ToString();
                    workOrder.WorkType = workOrderData.Tables[0].Rows[0]["worktype"].ToString();
                    workOrder.StartDate = workOrderData.Tables[0].Rows[0]["startdate"].ToString();
                    workOrder.EndDate = workOrderData.Tables[0].Rows[0]["enddate"].ToString();
                    workOrder.WOMenDays = workOrderData.Tables[0].Rows[0]["womendays"].ToString();
                }
                CommanCls.informationLog("PaymentsApiController", "GetWorkOrderDetails", "Return Work Order details by given workorderid", "Step 3 End");

                return Ok(workOrder);
            }
            catch (Exception ex)
            {

                CommanCls.logerrors("Payments", "GetWorkOrderDetails", ex);
                throw ex;
            }
        }

     }


}
