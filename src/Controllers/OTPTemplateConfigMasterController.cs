/*
 * Lets authorized callers add an OTP template configuration and fetch OTP templates. Each call
 * creates an OtpTempConfigOrclBAl and returns its result with Ok, and exceptions are logged with
 * CommanCls.logerrors and rethrown.
 */
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using System;
using System.Web.Http;

namespace LMSBankApi.Controllers
{
    [RoutePrefix("api/OTPTemplateConfigMasterApi")]
    [Authorize]
    public class OTPTemplateConfigMasterController : ApiController
    {
        private System.Data.SqlClient.SqlCommand cmd;
        OtpTempConfigOrclBAl _otpTempConfigOracleObj;

        #region OTP Template
        [Route("AddOTPTemplateConfig")]
        [HttpPost]
        public IHttpActionResult AddOTPTemplateConfig(OTPTemplateModel objOtpTemp)
        {
            try
            {
                // Writes an informational log entry, tagged as step 1, before the template is
                // saved.
                CommanCls.informationLog("MenuModuleApiController", "AddOTPTemplateConfig", "Add OTP Template Config", "Step 1");
                // The field is reassigned on every request, and Web API creates a controller
                // instance per request by default, so it carries no state between calls.
                _otpTempConfigOracleObj = new OtpTempConfigOrclBAl();
                return Ok(_otpTempConfigOracleObj.AddOTPTemplateConfig(objOtpTemp));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("OTPTemplateConfigMasterController", "AddOTPTemplateConfig", ex);
                throw ex;
            }
        }

        [HttpGet]
        [Route("GetOTPTemplates")]
        public IHttpActionResult GetOTPTemplates(string id)
        {
            try
            {
                _otpTempConfigOracleObj = new OtpTempConfigOrclBAl();
                // id comes from the query string as text and is passed unchanged, and the body is
                // whatever GetOTPTemplates returns.
                return Ok(_otpTempConfigOracleObj.GetOTPTemplates(id));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("OTPTemplateConfigMasterController", "GetOTPTemplates", ex);
                throw ex;
            }
        }

        #endregion
    }

}
