/*
 * Reads and updates payment transaction queue data through Oracle stored procedures run by
 * ClsOracleDataBase. Each method except the update first puts a new OracleCommand in the class's
 * shared cmd field, so the command's parameters last only for that one call. getTransactionQ maps
 * ref cursor rows into TransactionQueue objects, and updateTransactionQueue sends status changes
 * for those objects back as XML batches. The other methods return bulk transfer status by id, read
 * a holiday flag and advance sweep frequency dates.
 */
using LMSBankApi.DAL;
using LMSBankApi.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Text;
using Oracle.ManagedDataAccess.Client;

namespace LMSBankApi.OracleServices
{
    public partial class AccountLinkOrclBAL
    {
        #region PaymentsDAL
        public List<TransactionQueue> getTransactionQ()
        {
            List<TransactionQueue> list = new List<TransactionQueue>();
            try
            {
                cmd = new OracleCommand();
                // The rows read below come back through this output ref cursor parameter.
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = ClsOracleDataBase.GetDataTable("getTransactionQueue", cmd, "AccountMaster");
                foreach (DataRow dr in dt.Rows)
                {

                    TransactionQueue tq = new TransactionQueue();
                    tq.TransactionQueueId = Convert.ToInt64(dr["TransactionQueueId"]);
                    tq.debitAcctNo = dr["debitAcctNo"].ToString();
                    tq.creditAcctNo = dr["creditAcctNo"].ToString();
                    tq.refNo = dr["refNo"].ToString();
                    tq.txnAmount = dr["txnAmount"].ToString();
                    tq.transParticular = dr["transParticular"].ToString();
                    tq.tranRemarks = dr["tranRemarks"].ToString();
                    tq.tranId = dr["tranId"].ToString();
                    tq.debitIfsc = dr["debitIfsc"].ToString();
                    tq.creditIfsc = dr["creditIfsc"].ToString();
                    tq.debitAccName = dr["debitAccName"].ToString();
                    tq.creditAccName = dr["creditAccName"].ToString();
                    tq.creditAccCode = dr["creditAccCode"].ToString();
                    tq.creditAccAddress = dr["creditAccAddress"].ToString();
                    tq.creditAccEmailId = dr["creditAccEmailId"].ToString();
                    tq.transactionMode = dr["transactionMode"].ToString();
                    tq.debitAccMobile = dr["debitAccMobile"].ToString();
                    tq.mmid = dr["mmid"].ToString();
                    tq.batchId = dr["batchId"].ToString();
                    tq.creditAccMobile = dr["creditAccMobile"].ToString();
                    tq.solId = dr["solId"].ToString();
                    tq.creditsolId = dr["creditsolId"].ToString();
                    tq.moduleName = dr["moduleName"].ToString();
                    tq.status = dr["status"].ToString();
                    tq.DebitAmount = Convert.ToDouble(dr["txnAmount"]);
                    tq.DebitAccountCurrentBalance = Convert.ToDouble(dr["DEBITACCOUNTCURRENTBALANCE"]);
                    list.Add(tq);
                }
            }
            catch (Exception ex)
            {
                // No partial list is returned; the caller gets either every row or the exception.
                throw (ex);
            }
            return list;
        }
        public DataTable getBulkTransactrionStatus(string ttoTransId)
        {
            cmd = new OracleCommand();
            // The id is bound as Varchar2, and the table is returned exactly as the procedure
            // filled it.
            cmd.Parameters.Add("p_ttoTransId", OracleDbType.Varchar2).Value = ttoTransId;
            DataTable dt = ClsOracleDataBase.GetDataTable("GETBULKTRANSACCTIONSTATUS", cmd, "BulkTransaction");
            return dt;
        }
        public bool GetHoliday()
        {
            bool IsHoliday = false;
            try
            {
                cmd = new OracleCommand();
                DataTable dt = ClsOracleDataBase.GetDataTable("GetHoliday", cmd, "AccountMaster");
                // Only the first row's flag is read. An empty table or a non-boolean value throws,
                // the empty catch hides it, and the method returns false.
                IsHoliday = Convert.ToBoolean(dt.Rows[0]["IsHoliday"]);
            }
            catch (Exception ex)
            { }
            return IsHoliday;
        }
        public void UpdateNextApplicableDateForServiceSweep(int frequencyId, int isUpdate)
        {
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_FrequencyId", OracleDbType.Int32).Value = frequencyId;
                cmd.Parameters.Add("p_IsUpdate", OracleDbType.Int32).Value = isUpdate;
                // The returned table is never read, so the call matters only for what the
                // procedure changes. Any exception is ignored.
                DataTable dt = ClsOracleDataBase.GetDataTable("UpdateNextApplicableDateForServiceSweep", cmd, "SweepFreqeuencyList");
            }
            catch (Exception ex)
            { }
        }
        public void updateTransactionQueue(List<TransactionQueue> tql)
        {

            try
            {
                // Entries are joined into one <rows> document of <xmldata> elements, and the text
                // is written into the markup exactly as it is.
                StringBuilder sb = new StringBuilder();
                sb.Append("<rows>");
                OracleCommand cmd_appkey = new OracleCommand(); int counter = 0;
                foreach (TransactionQueue tq in tql)
                {
                    counter = counter + 1;
                    sb.Append("<xmldata> <TransactionQueueId>" + tq.TransactionQueueId.ToString() + "</TransactionQueueId><transactionMode>" + tq.transactionMode + "</transactionMode><status>" + tq.status + "</status><postingStatus>" + tq.postingStatus + "</postingStatus><batchId>" + tq.batchId + "</batchId><moduleName>" + tq.moduleName + "</moduleName><refNumber>" + tq.refNo + "</refNumber></xmldata>");
                    // This sends a batch every 1000 entries and once more at the last entry. With
                    // 2500 entries it makes calls after 1000, 2000 and 2500; an empty list makes
                    // no call.
                    if (counter % 1000 == 0 || counter == tql.Count)
                    {
                        sb.Append("</rows>");
                        cmd_appkey = new OracleCommand();
                        cmd_appkey.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = sb.ToString();
                        // Each batch is a separate call, so a failure partway through leaves the
                        // earlier batches already sent.
                        ClsOracleDataBase.GetDataSet("updateTransactionQueue", cmd_appkey);
                        // The builder is reset and reopened with <rows> so the next batch is its
                        // own complete document.
                        sb = new StringBuilder();
                        sb.Append("<rows>");
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown unchanged, so callers still see the
                // failure.
                CommanCls.logerrors("PaymentsApiController", "GetAcccountList", ex);
                throw;
            }
        }
        #endregion
    }
}
