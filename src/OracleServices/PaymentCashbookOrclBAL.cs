/*
 * Writes and reads cashbook entries through Oracle stored procedures. SaveCashbookDetails binds
 * the fields of a PaymentCashbook as inputs to INSERTDATAINCASHBOOK and hands the same object
 * back. GetCashbookData maps each row returned through a ref cursor into a new PaymentCashbook.
 * Both methods build a fresh OracleCommand per call and leave execution to ClsOracleDataBase.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LMSBankApi.DAL;
using LMSBankApi.Models;
using Oracle.ManagedDataAccess.Client;
using LMSBankApi.Services;

namespace LMSBankApi.OracleServices
{
    public class PaymentCashbookOrclBAL
    {
        private OracleCommand cmd;
        PaymentCashbook ObjCashbook = new PaymentCashbook();
        clsEncr encryptDecrypt = new clsEncr();

        public PaymentCashbook SaveCashbookDetails(PaymentCashbook paymentcashbook)
        {
            try
            {
                OracleCommand Oraclecmd = new OracleCommand();
                // Parameters bind by position unless BindByName is set, so this sequence must
                // follow the procedure's declared order. Inserting a field elsewhere would shift
                // every later value.
                Oraclecmd.Parameters.Add("v_ParentAcNo", OracleDbType.Varchar2).Value = paymentcashbook.ParentAcNo;
                Oraclecmd.Parameters.Add("v_ParentAcType", OracleDbType.Varchar2).Value = paymentcashbook.ParentAcType;
                Oraclecmd.Parameters.Add("v_HeadAcno", OracleDbType.Varchar2).Value = paymentcashbook.HeadAcNo;
                Oraclecmd.Parameters.Add("v_Particular", OracleDbType.Varchar2).Value = paymentcashbook.Particular;
                Oraclecmd.Parameters.Add("v_PaymentDate", OracleDbType.Varchar2).Value = paymentcashbook.Date;
                Oraclecmd.Parameters.Add("v_PaymentMode", OracleDbType.Varchar2).Value = paymentcashbook.Mode;
                Oraclecmd.Parameters.Add("v_PaymentType", OracleDbType.Varchar2).Value = paymentcashbook.Type;
                Oraclecmd.Parameters.Add("v_Remarks", OracleDbType.Varchar2).Value = paymentcashbook.Remarks;
                Oraclecmd.Parameters.Add("v_Transactionid", OracleDbType.Varchar2).Value = paymentcashbook.TransactionId;
                // Amount is sent as text, like the date above, so its format is whatever string
                // the caller supplied.
                Oraclecmd.Parameters.Add("v_Amount", OracleDbType.Varchar2).Value = paymentcashbook.Amount;

                Oraclecmd.Parameters.Add("v_Createdby", OracleDbType.Int32).Value = paymentcashbook.CreatedBy;
                DataSet ds = ClsOracleDataBase.GetDataSet("INSERTDATAINCASHBOOK", Oraclecmd);
               
                // The caller gets back the same instance it passed in, and nothing from the
                // procedure's result is copied into it.
                return paymentcashbook;
            }
            catch (Exception ex)
            {
                Services.CommanCls.logerrors("PaymentCashbookOrclBAL", "SaveCashbookDetails", ex);
                throw ex;
            }
        }

        public List<PaymentCashbook> GetCashbookData()
        {
            try
            {
                DataTable dt;
                DAL.clsEncr clsencr = new DAL.clsEncr();
                List<PaymentCashbook> returndata = new List<PaymentCashbook>();

                // Prepare Oracle parameters
                OracleCommand Oraclecmd = new OracleCommand();
                Oraclecmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // Only the output cursor is bound, so no filter reaches the procedure.
                dt = DAL.ClsOracleDataBase.GetDataTable("GetCashbookData", Oraclecmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    PaymentCashbook CashbookData = new PaymentCashbook();
                    // If a named column is missing, the indexer throws. ParentAcType and Remarks
                    // are never read back, so they keep their defaults.
                    CashbookData.ParentAcNo = dr["ParentAcNo"].ToString();
                    CashbookData.HeadAcNo = dr["HeadAcNo"].ToString();
                    CashbookData.Particular = dr["Particular"].ToString();
                    CashbookData.Date = dr["Date"].ToString();
                    CashbookData.Mode = dr["Mode"].ToString();
                    CashbookData.Type = dr["Type"].ToString();
                    CashbookData.TransactionId = dr["TransactionId"].ToString();
                    CashbookData.Amount = dr["Amount"].ToString();

                    returndata.Add(CashbookData);
                }

                return returndata;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
