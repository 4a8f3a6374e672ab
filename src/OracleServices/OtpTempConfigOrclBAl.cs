/*
 * Saves and reads OTP/SMS message templates in Oracle through stored procedures.
 * AddOTPTemplateConfig sends one template to UDPInsertUpdateOTPTemplateConfig and sets a result
 * message depending on whether Id is "0". GetOTPTemplates decrypts an AES-encrypted id and maps
 * the returned rows into OTPTemplateModel objects. Both methods log numbered progress steps
 * through CommanCls and replace the shared cmd field on each call.
 */
using System;

using System.Collections.Generic;
using System.Data;
using System.Web;
using Oracle.ManagedDataAccess.Client;
using LMSBankApi.Models;
using LMSBankApi.DAL;
using LMSBankApi.Services;
namespace LMSBankApi.OracleServices
{
    public class OtpTempConfigOrclBAl
    {
        /// <summary>
        /// Replaced with a new OracleCommand at the start of each method call.
        /// </summary>
        OracleCommand cmd;

        OTPTemplateModel _objOtpTemp;
        clsEncr encryptDecrypt = new clsEncr();

        /// <summary>
        /// Sends the template fields to the procedure and returns the same object with msg filled
        /// in. Id "0" counts as a new template and any other value as an update. Exceptions
        /// propagate, and msg is set only after the procedure call returns.
        /// </summary>
        public OTPTemplateModel AddOTPTemplateConfig(OTPTemplateModel objOtpTemp)
        {
            clsEncr encryptDecrypt = new clsEncr();
            DAL.clsEncr objEncrptey = new clsEncr();
            try
            {
                CommanCls.informationLog("OtpTempConfigOrclBAl", "AddOTPTemplateConfig", "Paramaters declaration", "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_id", OracleDbType.Int32).Value = Convert.ToInt32(objOtpTemp.Id);
                cmd.Parameters.Add("v_smsMessage", OracleDbType.NVarchar2).Value = objOtpTemp.SmsMessage;
                cmd.Parameters.Add("v_templateCode", OracleDbType.NVarchar2).Value = objOtpTemp.TemplateCode;
                // An empty CreatedBy is sent as 0, and any other value must parse as an integer.
                // For example, "" becomes 0 and "12" becomes 12.
                cmd.Parameters.Add("v_createdBy", OracleDbType.Int32).Value = objOtpTemp.CreatedBy == "" ? 0 : Convert.ToInt32(objOtpTemp.CreatedBy);
                cmd.Parameters.Add("v_updatedBy", OracleDbType.Int32).Value = objOtpTemp.UpdatedBy;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("OtpTempConfigOrclBAl", "AddOTPTemplateConfig", "SP UDPInsertUpdateOTPTemplateConfig", "Step 3");
                DataSet dsCNT = ClsOracleDataBase.GetDataSet("UDPInsertUpdateOTPTemplateConfig", cmd);

                // This compares Id as text, the same value that was converted to an integer for
                // v_id above.
                if (objOtpTemp.Id == "0")
                {
                    objOtpTemp.msg = "Email/SMS template Added Successfully";
                }
                else
                {
                    objOtpTemp.msg = "Email/SMS template Updated Successfully";
                }
            }
            catch (Exception)
            {

                throw;
            }


            CommanCls.informationLog("OtpTempConfigOrclBAl", "AddOTPTemplateConfig", "Add OTP Template config", "Step 4 End");
            return objOtpTemp;
        }

        /// <summary>
        /// Decrypts the id, passes it to UDPGetOTPTemplates and builds one model per row, filling
        /// only Id, SmsMessage and TemplateCode. The decrypted id must parse as an integer, or
        /// Convert.ToInt32 throws and the exception is rethrown.
        /// </summary>
        public List<OTPTemplateModel> GetOTPTemplates(string id)
        {
            DataTable dt;
            DAL.clsEncr objEncrptey = new clsEncr();
            List<OTPTemplateModel> _objOtpTempList = new List<OTPTemplateModel>();
            try
            {
                CommanCls.informationLog("OtpTempConfigOrclBAl", "GetOTPTemplates", "Paramters declaration", "Step 2");
                // The parameter is overwritten with its decrypted value before being converted.
                id = encryptDecrypt.DecryptStringAES(id);		  

                cmd = new OracleCommand();
                cmd.Parameters.Add("v_id", OracleDbType.Int32).Value = Convert.ToInt32(id);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("OtpTempConfigOrclBAl", "GetOTPTemplates", "SP UDPGetOTPTemplates Exe", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("UDPGetOTPTemplates", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {

                    OTPTemplateModel _objOtpTemplate = new OTPTemplateModel();
                    _objOtpTemplate.Id = dr["id"].ToString();
                    _objOtpTemplate.SmsMessage = dr["smsMessage"].ToString();
                    _objOtpTemplate.TemplateCode = dr["templateCode"].ToString();

                    _objOtpTempList.Add(_objOtpTemplate);
                }
                CommanCls.informationLog("OtpTempConfigOrclBAl", "GetOTPTemplates", "Get Otp template list", "Step 4 End");
                return _objOtpTempList;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
