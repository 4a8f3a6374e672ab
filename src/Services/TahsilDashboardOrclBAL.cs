/*
 * Reads dashboard figures from Oracle stored procedures and returns them as lists of model
 * objects. Each public method follows the same path: it decrypts some or all of its string
 * arguments with clsEncr.DecryptStringAES, parses them to Int32 and binds them to a new
 * OracleCommand together with an output RefCursor, then passes that command to
 * ClsOracleDataBase.GetDataTable with a procedure name and maps each returned row into a model.
 * The methods share no state, so they can be called in any order. Any failure is logged through
 * CommanCls.logerrors with the class and method name, then rethrown to the caller.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;

namespace LMSBankApi.Services
{
    public class TahsilDashboardOrclBAL
    {
        private OracleCommand cmd;
        private clsEncr encryptDecrypt = new clsEncr();

        /// <summary>
        /// Returns file counts from AFTEREXECFILESTAHSILDASHBOARD. Only type is decrypted here;
        /// customerid is parsed as it arrives, so callers must pass it as a plain integer string.
        /// </summary>
        public List<Files> GetFilesDetailsAfterExecution(string type, string customerid)
        {
            try
            {
                clsEncr encdes = new clsEncr();
                // The decrypted text must be a whole number. Otherwise Convert.ToInt32 throws
                // FormatException, and the catch block logs and rethrows it.
                type = encdes.DecryptStringAES(type);
                List<Files> files = new List<Files>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_type", OracleDbType.Int32).Value = Convert.ToInt32(type);
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                // ODP.NET binds parameters by position unless BindByName is set. The inputs
                // therefore come first and the output cursor last, matching the order of the
                // procedure's arguments.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // GetDataTable receives the procedure name and the prepared command, and it fills
                // a DataTable from the returned cursor. If the cursor has no rows, the loop does
                // not run and the method returns an empty list.
                DataTable dtTable = ClsOracleDataBase.GetDataTable("AFTEREXECFILESTAHSILDASHBOARD", cmd, "");
                foreach (DataRow row in dtTable.Rows)
                {
                    Files LIObj = new Files();
                    // Each row is turned into a string and then parsed. A database NULL becomes an
                    // empty string, which makes Convert.ToInt32 throw, so any row with a NULL
                    // count fails the whole call. The cursor column SuccessFiles is stored in the
                    // SuccessfulFiles property.
                    LIObj.ProcessingFiles = Convert.ToInt32(row["ProcessingFiles"].ToString());
                    LIObj.SuccessfulFiles = Convert.ToInt32(row["SuccessFiles"].ToString());
                    LIObj.FailedFiles = Convert.ToInt32(row["FailedFiles"].ToString());
                    files.Add(LIObj);
                }
                return files;
            }
            catch (Exception ex)
            {
                // The method name is passed as a literal, so it must be updated by hand if this
                // method is renamed.
                CommanCls.logerrors("TahsilDashboardOrclBAL", "GetFilesDetailsAfterExecution", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Unlike the file-count methods, this one decrypts both arguments before parsing. It reads
        /// four amount columns from GETCARDDETAILSTAHSILDASHBOARD.
        /// </summary>
        public List<CardData> GetCardDetailsForTahsilDashboard(string type, string customerid)
        {
            try
            {
                clsEncr encdes = new clsEncr();
                type = encdes.DecryptStringAES(type);
                customerid = encdes.DecryptStringAES(customerid);
                List<CardData> cardData = new List<CardData>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_type", OracleDbType.Int32).Value = Convert.ToInt32(type);
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dtTable = ClsOracleDataBase.GetDataTable("GETCARDDETAILSTAHSILDASHBOARD", cmd, "");
                foreach (DataRow row in dtTable.Rows)
                {
                    CardData card = new CardData();
                    card.Processingamount = Convert.ToDouble(row["Processingamount"].ToString());
                    card.Paidamount = Convert.ToDouble(row["Paidamount"].ToString());
                    card.FailCancelledamount = Convert.ToDouble(row["FailCancelledamount"].ToString());
                    card.Awaitingamount = Convert.ToDouble(row["Awaitingamount"].ToString());
                    cardData.Add(card);
                }
                return cardData;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("TahsilDashboardOrclBAL", "GetCardDetailsForTahsilDashboard", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Takes only an encrypted customer id. It adds one TransactionData item for each cursor
        /// row from GETTRANDETAILSTAHSILDASHBOARD, carrying the four amounts and a creation date.
        /// </summary>
        public List<TransactionData> GetTransactionDataForTahsilDashboard(string customerid)
        {
            try
            {
                clsEncr encdes = new clsEncr();
                customerid = encdes.DecryptStringAES(customerid);
                List<TransactionData> cardData = new List<TransactionData>();
                OracleCommand cmd = new OracleCommand();
                // This procedure receives only the customer id and the cursor. No v_type parameter
                // is bound for it.
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dtTable = ClsOracleDataBase.GetDataTable("GETTRANDETAILSTAHSILDASHBOARD", cmd, "");
                foreach (DataRow row in dtTable.Rows)
                {
                    TransactionData tran = new TransactionData();
                    tran.Processingamount = Convert.ToDouble(row["Processingamount"].ToString());
                    tran.Paidamount = Convert.ToDouble(row["Paidamount"].ToString());
                    tran.FailCancelledamount = Convert.ToDouble(row["FailCancelledamount"].ToString());
                    tran.Awaitingamount = Convert.ToDouble(row["Awaitingamount"].ToString());
                    // createddate is stored as whatever string form the cursor value has, so its
                    // format depends on the column type and the culture. A NULL becomes an empty
                    // string rather than causing an error.
                    tran.createddate = Convert.ToString(row["createddate"].ToString());
                    cardData.Add(tran);
                }
                return cardData;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("TahsilDashboardOrclBAL", "GetTransactionDataForTahsilDashboard", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Lists customers for a user. The encrypted user id is decrypted and bound as v_UserId,
        /// and each row becomes a CustomerData holding custpkid and customername.
        /// </summary>
        public List<CustomerData> GetCustomerListForTahsilDashboard(string userid)
        {
            try
            {
                clsEncr encdes = new clsEncr();
                userid = encdes.DecryptStringAES(userid);
                List<CustomerData> cardData = new List<CustomerData>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(userid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dtTable = ClsOracleDataBase.GetDataTable("GETCUSTOMERSFORTAHSILDASHBOARD", cmd, "");
                foreach (DataRow row in dtTable.Rows)
                {
                    CustomerData tran = new CustomerData();
                    // The id is parsed strictly, so a NULL custpkid throws. customername is stored
                    // as text, and a NULL there becomes an empty string.
                    tran.CustPkId = Convert.ToInt32(row["custpkid"].ToString());
                    tran.CustomerName = Convert.ToString(row["customername"].ToString());
                    cardData.Add(tran);
                }
                return cardData;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("TahsilDashboardOrclBAL", "GetCustomerListForTahsilDashboard", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Takes only the encrypted customer id. It maps the same four amount columns as the card
        /// method, but reads them from GETTRANCARDDATATAHSILDASHBOARD into TransactionCardData.
        /// </summary>
        public List<TransactionCardData> GetTranCardDetailsForTahsilDashboard(string customerid)
        {
            try
            {
                clsEncr encdes = new clsEncr();
                customerid = encdes.DecryptStringAES(customerid);
                List<TransactionCardData> TranCardData = new List<TransactionCardData>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dtTable = ClsOracleDataBase.GetDataTable("GETTRANCARDDATATAHSILDASHBOARD", cmd, "");
                foreach (DataRow row in dtTable.Rows)
                {
                    TransactionCardData card = new TransactionCardData();
                    card.Processingamount = Convert.ToDouble(row["Processingamount"].ToString());
                    card.Paidamount = Convert.ToDouble(row["Paidamount"].ToString());
                    card.FailCancelledamount = Convert.ToDouble(row["FailCancelledamount"].ToString());
                    card.Awaitingamount = Convert.ToDouble(row["Awaitingamount"].ToString());
                    TranCardData.Add(card);
                }
                return TranCardData;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("TahsilDashboardOrclBAL", "GetTranCardDetailsForTahsilDashboard", ex);
                throw ex;
            }
        }


        /// <summary>
        /// Decrypts both type and customerid. It reads the four amount columns from
        /// GETCONVERSRATETAHSILDASHBOARD into ConversionData, using the same parsing rules as the
        /// other amount methods.
        /// </summary>
        public List<ConversionData> GetConversionRateDetails(string type, string customerid)
        {
            try
            {
                clsEncr encdes = new clsEncr();
                type = encdes.DecryptStringAES(type);
                customerid = encdes.DecryptStringAES(customerid);
                List<ConversionData> conversionData = new List<ConversionData>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_type", OracleDbType.Int32).Value = Convert.ToInt32(type);
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dtTable = ClsOracleDataBase.GetDataTable("GETCONVERSRATETAHSILDASHBOARD", cmd, "");
                foreach (DataRow row in dtTable.Rows)
                {
                    ConversionData conversion = new ConversionData();
                    conversion.Processingamount = Convert.ToDouble(row["Processingamount"].ToString());
                    conversion.Paidamount = Convert.ToDouble(row["Paidamount"].ToString());
                    conversion.FailCancelledamount = Convert.ToDouble(row["FailCancelledamount"].ToString());
                    conversion.Awaitingamount = Convert.ToDouble(row["Awaitingamount"].ToString());
                    conversionData.Add(conversion);
                }
                return conversionData;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("TahsilDashboardOrclBAL", "GetConversionRateDetails", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Has the same shape as GetFilesDetailsAfterExecution but calls
        /// BEFOREEXECFILESTAHSILDASHBOARD. Here too only type is decrypted, and customerid must
        /// already be a plain integer string.
        /// </summary>
        public List<Files> GetFilesDetailsBeforeExecution(string type, string customerid)
        {
            try
            {
                clsEncr encdes = new clsEncr();
                type = encdes.DecryptStringAES(type);
                List<Files> files = new List<Files>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_type", OracleDbType.Int32).Value = Convert.ToInt32(type);
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dtTable = ClsOracleDataBase.GetDataTable("BEFOREEXECFILESTAHSILDASHBOARD", cmd, "");
                foreach (DataRow row in dtTable.Rows)
                {
                    Files LIObj = new Files();
                    // The column names must match the procedure's cursor exactly as they do in the
                    // after-execution method. A missing column makes the row indexer throw
                    // ArgumentException, which the catch block then logs and rethrows.
                    LIObj.ProcessingFiles = Convert.ToInt32(row["ProcessingFiles"].ToString());
                    LIObj.SuccessfulFiles = Convert.ToInt32(row["SuccessFiles"].ToString());
                    LIObj.FailedFiles = Convert.ToInt32(row["FailedFiles"].ToString());
                    files.Add(LIObj);
                }
                return files;
            }
            catch (Exception ex)
            {
                // The log entry names this method, so the two file-count methods can be told apart
                // in the log even though their code is nearly the same.
                CommanCls.logerrors("TahsilDashboardOrclBAL", "GetFilesDetailsBeforeExecution", ex);
                throw ex;
            }
        }


    }
}
