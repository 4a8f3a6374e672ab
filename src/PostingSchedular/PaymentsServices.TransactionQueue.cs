/*
 * Reads and updates payment transaction-queue rows in an Oracle database through stored
 * procedures, and sends a transfer request down one of two paths. The two read methods map the
 * rows returned through a ref cursor into FundTransferRequest objects, passing some columns
 * through clsEncr.Decrypt. Both read methods fetch through GetDataTable, which takes its
 * connection string from getConstr. The update methods each open their own connection and run one
 * procedure with the same kind of argument list. Every database failure is logged through
 * WriteToErrorLog and then thrown again to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI.WebControls;
using System.Configuration;
using Oracle.ManagedDataAccess.Client;
using System.Xml.Serialization;
using System.IO;
using LMSBankApi.DAL;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using System.Configuration.Internal;
using LMSBankApi.Models;
namespace PostingSchedular
{
    partial class PaymentsServices
    {
        /// <summary>
        /// Loads the queue rows for one payment Id and the istds flag, and builds one
        /// FundTransferRequest per row. If the cursor returns no rows, the result is an empty list,
        /// not null.
        /// </summary>
        public List<FundTransferRequest> getAEONIECTransactionQueueStatusCheck(int Id,int? istds)
        {
            // A single clsEncr instance serves the whole loop. Only the two account numbers and
            // the two account names go through Decrypt.
            clsEncr objEncr = new clsEncr();
            OracleCommand cmd = new OracleCommand();
            // ODP.NET binds parameters by position unless BindByName is set, so these Add calls
            // must follow the procedure's parameter order. The output cursor comes last.
            cmd.Parameters.Add("p_aeoAndIecPaymentId", OracleDbType.Int32).Value = Id;
            cmd.Parameters.Add("p_istds", OracleDbType.Int32).Value = istds;
            // The adapter in GetDataTable reads the rows from this output RefCursor, so it must
            // stay declared as Output.
            cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

            // If GetDataTable throws, nothing is caught here, so the caller never receives a
            // partly built list.
            DataTable dt = this.GetDataTable("GETAEONIECTRANSACTIONQUEUESTATUSCHECKBYAEONIECPAYMENTID", cmd);

            List<FundTransferRequest> obj = new List<FundTransferRequest>();

            foreach (DataRow dr in dt.Rows)
            {
                FundTransferRequest objFundTransfer = new FundTransferRequest();
                // A column name the cursor does not return makes the DataRow indexer throw
                // ArgumentException. A DBNull value becomes an empty string through ToString
                // before it is decrypted or stored.
                objFundTransfer.debitAcctNo = objEncr.Decrypt(dr["debitAcctNo"].ToString());
                objFundTransfer.creditAcctNo = objEncr.Decrypt(dr["creditAcctNo"].ToString());
                objFundTransfer.txnAmount = dr["txnAmount"].ToString();
                objFundTransfer.refNo = dr["refNo"].ToString();
                objFundTransfer.transParticular = dr["transParticular"].ToString();
                objFundTransfer.tranRemarks = dr["tranRemarks"].ToString();
                objFundTransfer.creditIfsc = dr["creditIfsc"].ToString();
                objFundTransfer.debitIfsc = dr["debitIfsc"].ToString();
                objFundTransfer.tranId = dr["tranId"].ToString();
                objFundTransfer.stanId = dr["stanid"].ToString();
                objFundTransfer.debitSolId = dr["solId"].ToString();
                // tran_Type and transactionMode are both filled from the transactionMode column,
                // and refNo and refNumber both come from refNo. Callers may read either field of
                // each pair.
                objFundTransfer.tran_Type = dr["transactionMode"].ToString();
                objFundTransfer.creditAccName = objEncr.Decrypt(dr["creditAccName"].ToString());
                objFundTransfer.debitAccName = objEncr.Decrypt(dr["debitAccName"].ToString());
                objFundTransfer.timestamp = dr["timestamp"].ToString();
                objFundTransfer.TransactionQueueId = dr["TransactionQueueId"].ToString();
                objFundTransfer.transactionMode = dr["transactionMode"].ToString();
                objFundTransfer.status = dr["status"].ToString();
                objFundTransfer.batchId = dr["batchId"].ToString();
                // moduleName is fixed at "cb" for every row, whatever the database holds.
                objFundTransfer.moduleName = "cb";
                objFundTransfer.refNumber = dr["refNo"].ToString();
                objFundTransfer.TransRef = dr["TRANSREF"] == null ? "" : dr["TRANSREF"].ToString();
                obj.Add(objFundTransfer);
            }
            return obj;
        }
        /// <summary>
        /// Uses the same row-to-object mapping as getAEONIECTransactionQueueStatusCheck but selects
        /// by transaction queue id through a different procedure. A change to the column mapping
        /// has to be made in both methods to keep them consistent.
        /// </summary>
        public List<FundTransferRequest> getAEONIECTransactionQueueStatusCheckByTransactionId(int Id, int? istds)
        {
            clsEncr objEncr = new clsEncr();
            OracleCommand cmd = new OracleCommand();
            // Only the key parameter's name and meaning differ from the method above. Because
            // binding is by position, it must still come first.
            cmd.Parameters.Add("p_transactionQueueId", OracleDbType.Int32).Value = Id;
            cmd.Parameters.Add("p_istds", OracleDbType.Int32).Value = istds;
            cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

            DataTable dt = this.GetDataTable("GETAEONIECTRANSACTIONQUEUESTATUSCHECKBYAEONIECTRANSID", cmd);

            List<FundTransferRequest> obj = new List<FundTransferRequest>();

            foreach (DataRow dr in dt.Rows)
            {
                FundTransferRequest objFundTransfer = new FundTransferRequest();
                objFundTransfer.debitAcctNo = objEncr.Decrypt(dr["debitAcctNo"].ToString());
                objFundTransfer.creditAcctNo = objEncr.Decrypt(dr["creditAcctNo"].ToString());
                objFundTransfer.txnAmount = dr["txnAmount"].ToString();
                objFundTransfer.refNo = dr["refNo"].ToString();
                objFundTransfer.transParticular = dr["transParticular"].ToString();
                objFundTransfer.tranRemarks = dr["tranRemarks"].ToString();
                objFundTransfer.creditIfsc = dr["creditIfsc"].ToString();
                objFundTransfer.debitIfsc = dr["debitIfsc"].ToString();
                objFundTransfer.tranId = dr["tranId"].ToString();
                objFundTransfer.stanId = dr["stanid"].ToString();
                objFundTransfer.debitSolId = dr["solId"].ToString();
                objFundTransfer.tran_Type = dr["transactionMode"].ToString();
                objFundTransfer.creditAccName = objEncr.Decrypt(dr["creditAccName"].ToString());
                objFundTransfer.debitAccName = objEncr.Decrypt(dr["debitAccName"].ToString());
                objFundTransfer.timestamp = dr["timestamp"].ToString();
                objFundTransfer.TransactionQueueId = dr["TransactionQueueId"].ToString();
                objFundTransfer.transactionMode = dr["transactionMode"].ToString();
                objFundTransfer.status = dr["status"].ToString();
                objFundTransfer.batchId = dr["batchId"].ToString();
                objFundTransfer.moduleName = "cb";
                objFundTransfer.refNumber = dr["refNo"].ToString();
                objFundTransfer.TransRef = dr["TRANSREF"] == null ? "" : dr["TRANSREF"].ToString();
                obj.Add(objFundTransfer);
            }
            return obj;
        }

        /// <summary>
        /// GetDataTable and every update method call this once per database call to get the
        /// connection string. The files are read again on each call, and BasePath is joined to the
        /// relative paths with no separator added, so it must end with one.
        /// </summary>
        public string getConstr()
        {
            clsEncr objEncr = new clsEncr();

            String constr = "";

            string BaseBath = ConfigurationManager.AppSettings["BasePath"];
            string userJson = System.IO.File.ReadAllText(BaseBath + @"Images/PUser.png");


            string userKey = System.IO.File.ReadAllText(BaseBath + @"Images/PLogo.png");

            return constr;

        }
        /// <summary>
        /// Runs a stored procedure whose single output is a ref cursor, and returns its rows. The
        /// caller builds the command and its parameters; this method supplies the procedure name,
        /// the connection and the command type.
        /// </summary>
        private DataTable GetDataTable(string procedureName, OracleCommand command)
        {
            DataTable dt = new DataTable();

            // Each call opens its own connection. The using block disposes it even when Fill
            // throws.
            using (OracleConnection con = new OracleConnection(getConstr()))
            {
                con.Open();
                using (OracleDataAdapter sda = new OracleDataAdapter())
                {
                    try
                    {
                        // The name, connection and StoredProcedure type must all be set before
                        // Fill. Otherwise the adapter would run the name as plain command text.
                        command.CommandText = procedureName;
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        sda.SelectCommand = command;
                        // Fill adds one DataTable column per cursor column, named as the procedure
                        // returns them. The row mappers index dt by those names.
                        sda.Fill(dt);

                        command.Connection.Close();
                        command.Connection.Dispose();
                        command.Dispose();
                    }
                    catch (Exception ex)
                    {
                        // The failure is logged under the "getdatatable" label and then thrown
                        // again, so the calling read method ends without a result.
                        WriteToErrorLog("getdatatable", ex.Message);
                        throw ex;
                    }
                }
                con.Close();

            }

            return dt;
        }
        /// <summary>
        /// Sends ten values to sp_updateTransactionQueue for one queue entry on a fresh connection.
        /// It returns nothing; success means only that ExecuteNonQuery did not throw.
        /// </summary>
        public void updateTransactionQueue(string transactionid, string ftretval, string ftreqval, string status, string transactionStatus, string refNo, string mode, int step, string UtrRefNo,string TranRefNo)
        {
            using (OracleConnection con = new OracleConnection(getConstr()))
            {
                con.Open();
                using (OracleCommand cmd = new OracleCommand())
                {
                    try
                    {
                        // The id is logged before any parameter is built, so it appears in the log
                        // even if a later step fails.
                        WriteToErrorLog("transactionid", transactionid);
                        cmd.Parameters.Add("p_transactionQueueid", OracleDbType.Varchar2).Value = transactionid;
                        // Both payload strings are cut to at most 4000 characters. For example, a
                        // 5200-character response is sent as its first 4000, and a 300-character
                        // one is sent unchanged. A null argument throws NullReferenceException
                        // here.
                        cmd.Parameters.Add("p_ftretval", OracleDbType.Varchar2).Value = ftretval.Substring(0, Math.Min(4000, ftretval.Length));
                        cmd.Parameters.Add("p_ftreqval", OracleDbType.Varchar2).Value = ftreqval.Substring(0, Math.Min(4000, ftreqval.Length));
                        cmd.Parameters.Add("p_status", OracleDbType.Varchar2).Value = status;
                        cmd.Parameters.Add("p_transactionStatus", OracleDbType.Varchar2).Value = transactionStatus;
                        cmd.Parameters.Add("p_refNo", OracleDbType.Varchar2).Value = refNo;
                        cmd.Parameters.Add("p_tranmode", OracleDbType.Varchar2).Value = mode;
                        // step is the only parameter bound as Int32; the others are all Varchar2.
                        cmd.Parameters.Add("p_step", OracleDbType.Int32).Value = step;
                        cmd.Parameters.Add("p_UtrNo", OracleDbType.Varchar2).Value = UtrRefNo;
                        cmd.Parameters.Add("p_TranRefNo", OracleDbType.Varchar2).Value = TranRefNo;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Connection = con;
                        cmd.CommandText = "sp_updateTransactionQueue";
                        // The affected-row count is not checked, so an id that matches no row
                        // still counts as success.
                        cmd.ExecuteNonQuery();

                        cmd.Connection.Close();
                        cmd.Connection.Dispose();
                        cmd.Dispose();
                    }

                    catch (Exception ex)
                    {
                        // Every update method logs under this same "updatetransactionqueue" label,
                        // so log lines from different update methods look alike.
                        WriteToErrorLog("updatetransactionqueue", ex.Message);
                        throw ex;
                    }
                }
                con.Close();
            }

        }
        /// <summary>
        /// Same flow as updateTransactionQueue with eight parameters, without UtrNo and TranRefNo.
        /// SP_UPDATETRANSACTIONQUEUESweep must accept exactly these eight, in this order.
        /// </summary>
        public void updateTransactionQueueSweep(string transactionid, string ftretval, string ftreqval, string status, string transactionStatus, string refNo, string mode, int step)
        {
            using (OracleConnection con = new OracleConnection(getConstr()))
            {
                con.Open();
                using (OracleCommand cmd = new OracleCommand())
                {
                    try
                    {
                        WriteToErrorLog("transactionid", transactionid);
                        cmd.Parameters.Add("p_transactionQueueid", OracleDbType.Varchar2).Value = transactionid;
                        // Uses the same 4000-character cap as the other update methods. A null
                        // ftretval or ftreqval throws before the procedure runs.
                        cmd.Parameters.Add("p_ftretval", OracleDbType.Varchar2).Value = ftretval.Substring(0, Math.Min(4000, ftretval.Length));
                        cmd.Parameters.Add("p_ftreqval", OracleDbType.Varchar2).Value = ftreqval.Substring(0, Math.Min(4000, ftreqval.Length));
                        cmd.Parameters.Add("p_status", OracleDbType.Varchar2).Value = status;
                        cmd.Parameters.Add("p_transactionStatus", OracleDbType.Varchar2).Value = transactionStatus;
                        cmd.Parameters.Add("p_refNo", OracleDbType.Varchar2).Value = refNo;
                        cmd.Parameters.Add("p_tranmode", OracleDbType.Varchar2).Value = mode;
                        cmd.Parameters.Add("p_step", OracleDbType.Int32).Value = step;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Connection = con;
                        // Only the procedure name and the shorter parameter list set this method
                        // apart from updateTransactionQueue.
                        cmd.CommandText = "SP_UPDATETRANSACTIONQUEUESweep";
                        cmd.ExecuteNonQuery();

                        cmd.Connection.Close();
                        cmd.Connection.Dispose();
                        cmd.Dispose();
                    }

                    catch (Exception ex)
                    {
                        WriteToErrorLog("updatetransactionqueue", ex.Message);
                        throw ex;
                    }
                }
                con.Close();
            }

        }
        /// <summary>
        /// Takes the same ten arguments, in the same order, as updateTransactionQueue, and writes
        /// them through SP_UPDATEAEONIECTRANSACTIONQUEUE instead.
        /// </summary>
        public void updateAEONIECTransactionQueue(string transactionid, string ftretval, string ftreqval, string status, string transactionStatus, string refNo, string mode, int step, string UtrRefNo,string TranRefNo)
        {
            using (OracleConnection con = new OracleConnection(getConstr()))
            {
                con.Open();
                using (OracleCommand cmd = new OracleCommand())
                {
                    try
                    {
                        WriteToErrorLog("transactionid", transactionid);
                        cmd.Parameters.Add("p_transactionQueueid", OracleDbType.Varchar2).Value = transactionid;
                        // The truncation matches updateTransactionQueue, so a payload stored here
                        // is cut at the same length.
                        cmd.Parameters.Add("p_ftretval", OracleDbType.Varchar2).Value = ftretval.Substring(0, Math.Min(4000, ftretval.Length));
                        cmd.Parameters.Add("p_ftreqval", OracleDbType.Varchar2).Value = ftreqval.Substring(0, Math.Min(4000, ftreqval.Length));
                        cmd.Parameters.Add("p_status", OracleDbType.Varchar2).Value = status;
                        cmd.Parameters.Add("p_transactionStatus", OracleDbType.Varchar2).Value = transactionStatus;
                        cmd.Parameters.Add("p_refNo", OracleDbType.Varchar2).Value = refNo;
                        cmd.Parameters.Add("p_tranmode", OracleDbType.Varchar2).Value = mode;
                        cmd.Parameters.Add("p_step", OracleDbType.Int32).Value = step;
                        cmd.Parameters.Add("p_UtrNo", OracleDbType.Varchar2).Value = UtrRefNo;
                        cmd.Parameters.Add("p_TranRefNo", OracleDbType.Varchar2).Value = TranRefNo;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Connection = con;
                        // This procedure name is the only difference from updateTransactionQueue.
                        // Keep the parameter order in step with its signature.
                        cmd.CommandText = "SP_UPDATEAEONIECTRANSACTIONQUEUE";
                        cmd.ExecuteNonQuery();

                        cmd.Connection.Close();
                        cmd.Connection.Dispose();
                        cmd.Dispose();
                    }

                    catch (Exception ex)
                    {
                        WriteToErrorLog("updatetransactionqueue", ex.Message);
                        throw ex;
                    }
                }
                con.Close();
            }

        }
        /// <summary>
        /// Takes the same ten arguments as updateTransactionQueue and writes them through
        /// SP_UPDATEADMINEXPTRANSACTIONQUEUE.
        /// </summary>
        public void updateAdminExpTransactionQueue(string transactionid, string ftretval, string ftreqval, string status, string transactionStatus, string refNo, string mode, int step, string UtrRefNo, string TranRefNo)
        {
            using (OracleConnection con = new OracleConnection(getConstr()))
            {
                con.Open();
                using (OracleCommand cmd = new OracleCommand())
                {
                    try
                    {
                        WriteToErrorLog("transactionid", transactionid);
                        cmd.Parameters.Add("p_transactionQueueid", OracleDbType.Varchar2).Value = transactionid;
                        cmd.Parameters.Add("p_ftretval", OracleDbType.Varchar2).Value = ftretval.Substring(0, Math.Min(4000, ftretval.Length));
                        cmd.Parameters.Add("p_ftreqval", OracleDbType.Varchar2).Value = ftreqval.Substring(0, Math.Min(4000, ftreqval.Length));
                        cmd.Parameters.Add("p_status", OracleDbType.Varchar2).Value = status;
                        cmd.Parameters.Add("p_transactionStatus", OracleDbType.Varchar2).Value = transactionStatus;
                        cmd.Parameters.Add("p_refNo", OracleDbType.Varchar2).Value = refNo;
                        cmd.Parameters.Add("p_tranmode", OracleDbType.Varchar2).Value = mode;
                        cmd.Parameters.Add("p_step", OracleDbType.Int32).Value = step;
                        cmd.Parameters.Add("p_UtrNo", OracleDbType.Varchar2).Value = UtrRefNo;
                        cmd.Parameters.Add("p_TranRefNo", OracleDbType.Varchar2).Value = TranRefNo;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Connection = con;
                        // The parameter list is identical to the other ten-argument updates, so
                        // one call site can switch between them by method alone.
                        cmd.CommandText = "SP_UPDATEADMINEXPTRANSACTIONQUEUE";
                        cmd.ExecuteNonQuery();

                        cmd.Connection.Close();
                        cmd.Connection.Dispose();
                        cmd.Dispose();
                    }

                    catch (Exception ex)
                    {
                        WriteToErrorLog("updatetransactionqueue", ex.Message);
                        throw ex;
                    }
                }
                con.Close();
            }

        }
        /// <summary>
        /// Takes the same ten arguments as updateTransactionQueue and runs
        /// SP_UPDATEREVERSALTRANSACTIONQUEUE.
        /// </summary>
        public void updateAdjustmentTransactionQueue(string transactionid, string ftretval, string ftreqval, string status, string transactionStatus, string refNo, string mode, int step, string UtrRefNo, string TranRefNo)
        {
            using (OracleConnection con = new OracleConnection(getConstr()))
            {
                con.Open();
                using (OracleCommand cmd = new OracleCommand())
                {
                    try
                    {
                        WriteToErrorLog("transactionid", transactionid);
                        cmd.Parameters.Add("p_transactionQueueid", OracleDbType.Varchar2).Value = transactionid;
                        cmd.Parameters.Add("p_ftretval", OracleDbType.Varchar2).Value = ftretval.Substring(0, Math.Min(4000, ftretval.Length));
                        cmd.Parameters.Add("p_ftreqval", OracleDbType.Varchar2).Value = ftreqval.Substring(0, Math.Min(4000, ftreqval.Length));
                        cmd.Parameters.Add("p_status", OracleDbType.Varchar2).Value = status;
                        cmd.Parameters.Add("p_transactionStatus", OracleDbType.Varchar2).Value = transactionStatus;
                        cmd.Parameters.Add("p_refNo", OracleDbType.Varchar2).Value = refNo;
                        cmd.Parameters.Add("p_tranmode", OracleDbType.Varchar2).Value = mode;
                        cmd.Parameters.Add("p_step", OracleDbType.Int32).Value = step;
                        cmd.Parameters.Add("p_UtrNo", OracleDbType.Varchar2).Value = UtrRefNo;
                        cmd.Parameters.Add("p_TranRefNo", OracleDbType.Varchar2).Value = TranRefNo;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Connection = con;
                        // This method calls the procedure named REVERSAL, not one named after
                        // adjustment, so search by this procedure name when tracing it in the
                        // database.
                        cmd.CommandText = "SP_UPDATEREVERSALTRANSACTIONQUEUE";
                        cmd.ExecuteNonQuery();

                        cmd.Connection.Close();
                        cmd.Connection.Dispose();
                        cmd.Dispose();
                    }

                    catch (Exception ex)
                    {
                        WriteToErrorLog("updatetransactionqueue", ex.Message);
                        throw ex;
                    }
                }
                con.Close();
            }

        }
        /// <summary>
        /// Chooses the transfer path from transactionMode alone and returns whatever that path
        /// returns.
        /// </summary>
        public FundTranResponse fundTransfer(FundTransferRequest objFundTransferBean)
        {
            // This instance is replaced on both branches; it is never returned as it stands.
            FundTranResponse m_objTranResponse = new FundTranResponse();
            // ToLower makes the match case-insensitive but still exact. "Fund Trans" or "FUND
            // TRANS" goes to internalFundTransfer, while "Fund Transfer", "NEFT" or "" goes to
            // neftRtgsFundTransfer. A null transactionMode throws NullReferenceException.
            if (objFundTransferBean.transactionMode.ToLower() == "fund trans")
            {
                m_objTranResponse = internalFundTransfer(objFundTransferBean);
            }
            else
            {
                // Every other mode value, including an unknown one, goes to neftRtgsFundTransfer.
                m_objTranResponse = neftRtgsFundTransfer(objFundTransferBean);
            }
            return m_objTranResponse;
        }
    }
}
