/*
 * Turns queued fund-transfer rows from Oracle stored procedures into lists of FundTransferRequest
 * objects, one object per returned row. Each method puts a lookup id (a payment, queue-entry or
 * sweep id), usually an istds value, and an output REF CURSOR on a fresh OracleCommand. It then
 * passes that command and a procedure name to GetDataTable, which lives in another part of this
 * partial class, and copies the named columns of each DataRow into a request. Account numbers and
 * account names go through clsEncr.Decrypt in every loader except the two sweep loaders, which
 * copy them as read. The status-check loaders also fill TransRef. No state is kept between calls,
 * so the methods can be called in any order.
 */
using LMSBankApi.DAL;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;

namespace PostingSchedular
{
    partial class PaymentsServices
    {
        

        /// <summary>
        /// Loads the queue rows for one payment-tracking id from GETTRANSACTIONQUEUEBYPAYMNETID and
        /// returns them in the order the DataTable holds them. An id with no rows gives an empty
        /// list, not null. The istds value is handed to the procedure as is; this method does not
        /// interpret it.
        /// </summary>
        public List<FundTransferRequest> getTransactionQueue(int Id, int istds)
        {
            // One decrypter serves every row of this call. It is applied only to the two account
            // numbers and the two account names; amounts, IFSC codes, ids and status are copied as
            // read.
            clsEncr encr = new clsEncr();
            // This command carries only parameters for GetDataTable. This method sets no
            // connection or command text on it.
            OracleCommand parameters = new OracleCommand();
            // Id is bound as a 32-bit Oracle integer, which matches the C# int argument, so any
            // int value passes without narrowing.
            parameters.Parameters.Add("p_paymentTrackingId", OracleDbType.Int32).Value = Id;
            parameters.Parameters.Add("p_istds", OracleDbType.Int32).Value = istds;
            // The result set comes back through this output REF CURSOR, added after the inputs.
            // OracleCommand binds by position unless BindByName is set, so how GetDataTable runs
            // this command decides whether this order must match the procedure's parameter order.
            parameters.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            // Every column read below must exist in this result set. DataRow's string indexer
            // throws ArgumentException for an unknown column name, so a renamed column in the
            // procedure fails the whole load, not just one field.
            DataTable dataTable = GetDataTable("GETTRANSACTIONQUEUEBYPAYMNETID", parameters);

            List<FundTransferRequest> transactionQueue = new List<FundTransferRequest>();
            // Each row becomes exactly one request. Nothing is filtered or merged here, so
            // duplicate rows from the procedure become duplicate requests.
            foreach (DataRow model in dataTable.Rows)
            {
                FundTransferRequest transactionqueueModel = new FundTransferRequest();
                // A database NULL arrives as DBNull.Value, whose ToString is an empty string, so
                // Decrypt then receives "" rather than null.
                transactionqueueModel.debitAcctNo = encr.Decrypt(model["debitAcctNo"].ToString());
                transactionqueueModel.creditAcctNo = encr.Decrypt(model["creditAcctNo"].ToString());
                // The amount stays text. If the column arrives as a .NET number, ToString formats
                // it with the current culture, so the decimal separator follows the machine's
                // settings.
                transactionqueueModel.txnAmount = model["txnAmount"].ToString();
                transactionqueueModel.refNo = model["refNo"].ToString();
                transactionqueueModel.transParticular = model["transParticular"].ToString();
                transactionqueueModel.tranRemarks = model["tranRemarks"].ToString();
                transactionqueueModel.creditIfsc = model["creditIfsc"].ToString();
                transactionqueueModel.debitIfsc = model["debitIfsc"].ToString();
                transactionqueueModel.tranId = model["tranId"].ToString();
                transactionqueueModel.stanId = model["stanid"].ToString();
                transactionqueueModel.debitSolId = model["solId"].ToString();
                // tran_Type and transactionMode (set below) are both read from the transactionMode
                // column, so the two fields always hold the same text for rows built here.
                transactionqueueModel.tran_Type = model["transactionMode"].ToString();
                transactionqueueModel.creditAccName = encr.Decrypt(model["creditAccName"].ToString());
                transactionqueueModel.debitAccName =encr.Decrypt(model["debitAccName"].ToString());
                transactionqueueModel.timestamp = model["timestamp"].ToString();
                transactionqueueModel.TransactionQueueId = model["TransactionQueueId"].ToString();
                transactionqueueModel.transactionMode = model["transactionMode"].ToString();
                transactionqueueModel.status = model["status"].ToString();
                transactionqueueModel.batchId = model["batchId"].ToString();
                // moduleName is fixed to "cb" for every request, whatever the procedure returns.
                transactionqueueModel.moduleName = "cb";
                // refNumber is read from the same refNo column as refNo, so both fields carry the
                // same reference.
                transactionqueueModel.refNumber = model["refNo"].ToString();

                transactionQueue.Add(transactionqueueModel);    
            }

            // The caller owns the returned list; nothing here keeps a reference to it.
            return transactionQueue;
        }

        /// <summary>
        /// Same mapping as getTransactionQueue, but keyed by one transaction-queue id and read from
        /// GETTRANSACTIONQUEUEBYTRANID. The list holds whatever rows the procedure returns for that
        /// id; this method does not limit the count to one.
        /// </summary>
        public List<FundTransferRequest> getTransactionQueueByTransactionId(int Id, int istds)
        {
            clsEncr encr = new clsEncr();
            OracleCommand parameters = new OracleCommand();
            // The key is bound as p_transactionqueueId instead of p_paymentTrackingId, because
            // this procedure looks rows up by queue entry rather than by payment.
            parameters.Parameters.Add("p_transactionqueueId", OracleDbType.Int32).Value = Id;
            parameters.Parameters.Add("p_istds", OracleDbType.Int32).Value = istds;
            parameters.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            // The istds value is passed through unchanged, as in the payment-id loader.
            DataTable dataTable = GetDataTable("GETTRANSACTIONQUEUEBYTRANID", parameters);

           
            List<FundTransferRequest> transactionQueue = new List<FundTransferRequest>();
            // A row that lacks any of the columns read below stops the loop with an exception, and
            // the caller gets no partial list.
            foreach (DataRow model in dataTable.Rows)
            {
                FundTransferRequest transactionqueueModel = new FundTransferRequest();
                // Account numbers are decrypted here so callers get plain values. The sweep
                // loaders further down skip this step.
                transactionqueueModel.debitAcctNo = encr.Decrypt(model["debitAcctNo"].ToString());
                transactionqueueModel.creditAcctNo = encr.Decrypt(model["creditAcctNo"].ToString());
                transactionqueueModel.txnAmount = model["txnAmount"].ToString();
                transactionqueueModel.refNo = model["refNo"].ToString();
                transactionqueueModel.transParticular = model["transParticular"].ToString();
                transactionqueueModel.tranRemarks = model["tranRemarks"].ToString();
                transactionqueueModel.creditIfsc = model["creditIfsc"].ToString();
                transactionqueueModel.debitIfsc = model["debitIfsc"].ToString();
                transactionqueueModel.tranId = model["tranId"].ToString();
                transactionqueueModel.stanId = model["stanid"].ToString();
                transactionqueueModel.debitSolId = model["solId"].ToString();
                // Filled from transactionMode, the same column as transactionMode below, so
                // tran_Type is never a separate value.
                transactionqueueModel.tran_Type = model["transactionMode"].ToString();
                transactionqueueModel.creditAccName = encr.Decrypt(model["creditAccName"].ToString());
                transactionqueueModel.debitAccName = encr.Decrypt(model["debitAccName"].ToString());
                transactionqueueModel.timestamp = model["timestamp"].ToString();
                transactionqueueModel.TransactionQueueId = model["TransactionQueueId"].ToString();
                transactionqueueModel.transactionMode = model["transactionMode"].ToString();
                transactionqueueModel.status = model["status"].ToString();
                transactionqueueModel.batchId = model["batchId"].ToString();
                // The constant module name "cb" is set for every row, just as in the payment-id
                // loader.
                transactionqueueModel.moduleName = "cb";
                transactionqueueModel.refNumber = model["refNo"].ToString();
                transactionQueue.Add(transactionqueueModel);
            }

            return transactionQueue;
        }
        /// <summary>
        /// Loads retry rows for one sweep id from GETRETRYSWEEPBYID. Unlike the queue loaders, it
        /// takes no istds value and calls no Decrypt. Account numbers and names are returned
        /// exactly as the procedure supplies them, and TransRef is left unset.
        /// </summary>
        public List<FundTransferRequest> getTransactionQueueRetrySweep(int Id)
        {
            OracleCommand parameters = new OracleCommand();
            // Only the sweep id and the cursor are bound; the procedure receives no istds value.
            parameters.Parameters.Add("p_sweepId", OracleDbType.Int32).Value = Id;
            parameters.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            // The same column set as the queue loaders is expected, so a column missing from the
            // sweep procedure makes the indexer throw below.
            DataTable dataTable = GetDataTable("GETRETRYSWEEPBYID", parameters);

            List<FundTransferRequest> transactionQueue = new List<FundTransferRequest>();
            foreach (DataRow model in dataTable.Rows)
            {
                FundTransferRequest transactionqueueModel = new FundTransferRequest();
                // Copied without Decrypt, so callers receive the account number in whatever form
                // the sweep procedure returns it.
                transactionqueueModel.debitAcctNo = model["debitAcctNo"].ToString();
                transactionqueueModel.creditAcctNo = model["creditAcctNo"].ToString();
                transactionqueueModel.txnAmount = model["txnAmount"].ToString();
                transactionqueueModel.refNo = model["refNo"].ToString();
                transactionqueueModel.transParticular = model["transParticular"].ToString();
                transactionqueueModel.tranRemarks = model["tranRemarks"].ToString();
                transactionqueueModel.creditIfsc = model["creditIfsc"].ToString();
                transactionqueueModel.debitIfsc = model["debitIfsc"].ToString();
                transactionqueueModel.tranId = model["tranId"].ToString();
                transactionqueueModel.stanId = model["stanid"].ToString();
                transactionqueueModel.debitSolId = model["solId"].ToString();
                transactionqueueModel.tran_Type = model["transactionMode"].ToString();
                // The account names are also copied raw, unlike in the decrypting loaders.
                transactionqueueModel.creditAccName = model["creditAccName"].ToString();
                transactionqueueModel.debitAccName = model["debitAccName"].ToString();
                transactionqueueModel.timestamp = model["timestamp"].ToString();
                transactionqueueModel.TransactionQueueId = model["TransactionQueueId"].ToString();
                transactionqueueModel.transactionMode = model["transactionMode"].ToString();
                transactionqueueModel.status = model["status"].ToString();
                transactionqueueModel.batchId = model["batchId"].ToString();
                // moduleName is fixed to "cb" here too, so sweep requests are indistinguishable by
                // module from queue requests.
                transactionqueueModel.moduleName = "cb";
                transactionqueueModel.refNumber = model["refNo"].ToString();
                // TransRef is not read in this loader, so it keeps whatever default
                // FundTransferRequest gives it.
                transactionQueue.Add(transactionqueueModel);
            }

            return transactionQueue;
        }

        #region AEONIEC

        /// <summary>
        /// AEO/IEC variant of the payment-id loader. It binds p_aeoAndIecPaymentId and reads
        /// GETAEONIECTRANSACTIONQUEUEBYPAYMENTID, then maps each row with the same fields, the same
        /// decryption and the same fixed "cb" module name.
        /// </summary>
        public List<FundTransferRequest> getAEONIECTransactionQueue(int Id, int istds)
        {
            clsEncr encr = new clsEncr();
            OracleCommand parameters = new OracleCommand();
            // The payment id is bound under the AEO/IEC parameter name; the value itself is the
            // plain int argument.
            parameters.Parameters.Add("p_aeoAndIecPaymentId", OracleDbType.Int32).Value = Id;
            parameters.Parameters.Add("p_istds", OracleDbType.Int32).Value = istds;
            parameters.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            // Any procedure used here must return the same column names as the main queue
            // procedure, because the mapping below is identical.
            DataTable dataTable = GetDataTable("GETAEONIECTRANSACTIONQUEUEBYPAYMENTID", parameters);

            List<FundTransferRequest> transactionQueue = new List<FundTransferRequest>();
            foreach (DataRow model in dataTable.Rows)
            {
                FundTransferRequest transactionqueueModel = new FundTransferRequest();
                // Decrypted like the main queue's account numbers; an empty column reaches Decrypt
                // as "".
                transactionqueueModel.debitAcctNo = encr.Decrypt(model["debitAcctNo"].ToString());
                transactionqueueModel.creditAcctNo = encr.Decrypt(model["creditAcctNo"].ToString());
                transactionqueueModel.txnAmount = model["txnAmount"].ToString();
                transactionqueueModel.refNo = model["refNo"].ToString();
                transactionqueueModel.transParticular = model["transParticular"].ToString();
                transactionqueueModel.tranRemarks = model["tranRemarks"].ToString();
                transactionqueueModel.creditIfsc = model["creditIfsc"].ToString();
                transactionqueueModel.debitIfsc = model["debitIfsc"].ToString();
                transactionqueueModel.tranId = model["tranId"].ToString();
                transactionqueueModel.stanId = model["stanid"].ToString();
                transactionqueueModel.debitSolId = model["solId"].ToString();
                transactionqueueModel.tran_Type = model["transactionMode"].ToString();
                transactionqueueModel.creditAccName = encr.Decrypt(model["creditAccName"].ToString());
                transactionqueueModel.debitAccName = encr.Decrypt(model["debitAccName"].ToString());
                transactionqueueModel.timestamp = model["timestamp"].ToString();
                transactionqueueModel.TransactionQueueId = model["TransactionQueueId"].ToString();
                transactionqueueModel.transactionMode = model["transactionMode"].ToString();
                transactionqueueModel.status = model["status"].ToString();
                transactionqueueModel.batchId = model["batchId"].ToString();
                // The module stays "cb" even for AEO/IEC rows, so this field does not tell them
                // apart from ordinary queue rows.
                transactionqueueModel.moduleName = "cb";
                transactionqueueModel.refNumber = model["refNo"].ToString();
                transactionQueue.Add(transactionqueueModel);
            }

            return transactionQueue;
        }

        /// <summary>
        /// AEO/IEC lookup by a single transaction-queue id through
        /// GETAEONIECTRANSACTIONQUEUEBYTRANSID, with the same row mapping and decryption as the
        /// other queue loaders.
        /// </summary>
        public List<FundTransferRequest> getAEONIECTransactionQueueByTransactionId(int Id, int istds)
        {
            clsEncr encr = new clsEncr();
            OracleCommand parameters = new OracleCommand();
            // The queue-entry id is bound first, before istds, the same order as the other
            // by-transaction loaders.
            parameters.Parameters.Add("p_transactionqueueId", OracleDbType.Int32).Value = Id;
            parameters.Parameters.Add("p_istds", OracleDbType.Int32).Value = istds;
            parameters.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            DataTable dataTable = GetDataTable("GETAEONIECTRANSACTIONQUEUEBYTRANSID", parameters);

            List<FundTransferRequest> transactionQueue = new List<FundTransferRequest>();
            foreach (DataRow model in dataTable.Rows)
            {
                FundTransferRequest transactionqueueModel = new FundTransferRequest();
                // Account numbers and names (further down) are decrypted per row with the one
                // instance created above.
                transactionqueueModel.debitAcctNo = encr.Decrypt(model["debitAcctNo"].ToString());
                transactionqueueModel.creditAcctNo = encr.Decrypt(model["creditAcctNo"].ToString());
                transactionqueueModel.txnAmount = model["txnAmount"].ToString();
                transactionqueueModel.refNo = model["refNo"].ToString();
                transactionqueueModel.transParticular = model["transParticular"].ToString();
                transactionqueueModel.tranRemarks = model["tranRemarks"].ToString();
                transactionqueueModel.creditIfsc = model["creditIfsc"].ToString();
                transactionqueueModel.debitIfsc = model["debitIfsc"].ToString();
                transactionqueueModel.tranId = model["tranId"].ToString();
                transactionqueueModel.stanId = model["stanid"].ToString();
                transactionqueueModel.debitSolId = model["solId"].ToString();
                // tran_Type repeats the transactionMode column, as in every loader here.
                transactionqueueModel.tran_Type = model["transactionMode"].ToString();
                transactionqueueModel.creditAccName = encr.Decrypt(model["creditAccName"].ToString());
                transactionqueueModel.debitAccName = encr.Decrypt(model["debitAccName"].ToString());
                transactionqueueModel.timestamp = model["timestamp"].ToString();
                transactionqueueModel.TransactionQueueId = model["TransactionQueueId"].ToString();
                transactionqueueModel.transactionMode = model["transactionMode"].ToString();
                transactionqueueModel.status = model["status"].ToString();
                transactionqueueModel.batchId = model["batchId"].ToString();
                transactionqueueModel.moduleName = "cb";
                transactionqueueModel.refNumber = model["refNo"].ToString();
                transactionQueue.Add(transactionqueueModel);
            }

            return transactionQueue;
        }

        #endregion

        #region ADMINEXPENSES

        /// <summary>
        /// Admin-expense loader keyed by p_adminExpensePaymentTrackingId, reading
        /// GETADMINEXPENSETRANSACTIONQUEUEBYPAYMNETID. It returns one decrypted request per row and
        /// an empty list when the id has no rows.
        /// </summary>
        public List<FundTransferRequest> getAdminExpTransactionQueue(int Id, int istds)
        {
            clsEncr encr = new clsEncr();
            OracleCommand parameters = new OracleCommand();
            // The admin-expense payment id and istds go in first; the output cursor must be added
            // after them, matching the other loaders.
            parameters.Parameters.Add("p_adminExpensePaymentTrackingId", OracleDbType.Int32).Value = Id;
            parameters.Parameters.Add("p_istds", OracleDbType.Int32).Value = istds;
            parameters.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            // The result is expected to have the same columns as the main queue procedure, because
            // the mapping below does not differ.
            DataTable dataTable = GetDataTable("GETADMINEXPENSETRANSACTIONQUEUEBYPAYMNETID", parameters);

            List<FundTransferRequest> transactionQueue = new List<FundTransferRequest>();
            foreach (DataRow model in dataTable.Rows)
            {
                FundTransferRequest transactionqueueModel = new FundTransferRequest();
                // Only account numbers and names are decrypted; IFSC codes and the sol id stay as
                // stored.
                transactionqueueModel.debitAcctNo = encr.Decrypt(model["debitAcctNo"].ToString());
                transactionqueueModel.creditAcctNo = encr.Decrypt(model["creditAcctNo"].ToString());
                transactionqueueModel.txnAmount = model["txnAmount"].ToString();
                transactionqueueModel.refNo = model["refNo"].ToString();
                transactionqueueModel.transParticular = model["transParticular"].ToString();
                transactionqueueModel.tranRemarks = model["tranRemarks"].ToString();
                transactionqueueModel.creditIfsc = model["creditIfsc"].ToString();
                transactionqueueModel.debitIfsc = model["debitIfsc"].ToString();
                transactionqueueModel.tranId = model["tranId"].ToString();
                transactionqueueModel.stanId = model["stanid"].ToString();
                // debitSolId comes from the solId column; the result set has no separate
                // credit-side sol id to read.
                transactionqueueModel.debitSolId = model["solId"].ToString();
                transactionqueueModel.tran_Type = model["transactionMode"].ToString();
                transactionqueueModel.creditAccName = encr.Decrypt(model["creditAccName"].ToString());
                transactionqueueModel.debitAccName = encr.Decrypt(model["debitAccName"].ToString());
                transactionqueueModel.timestamp = model["timestamp"].ToString();
                transactionqueueModel.TransactionQueueId = model["TransactionQueueId"].ToString();
                transactionqueueModel.transactionMode = model["transactionMode"].ToString();
                transactionqueueModel.status = model["status"].ToString();
                transactionqueueModel.batchId = model["batchId"].ToString();
                transactionqueueModel.moduleName = "cb";
                transactionqueueModel.refNumber = model["refNo"].ToString();
                transactionQueue.Add(transactionqueueModel);
            }

            return transactionQueue;
        }

        /// <summary>
        /// Admin-expense lookup by transaction-queue id through
        /// GETADMINEXPENSETRANSACTIONQUEUEBYTRANSID. The body matches getAdminExpTransactionQueue
        /// except for the key parameter and procedure name.
        /// </summary>
        public List<FundTransferRequest> getAdminExpTransactionQueueByTransactionId(int Id, int istds)
        {
            clsEncr encr = new clsEncr();
            OracleCommand parameters = new OracleCommand();
            // Keyed by the queue-entry id rather than the admin-expense payment id.
            parameters.Parameters.Add("p_transactionqueueId", OracleDbType.Int32).Value = Id;
            parameters.Parameters.Add("p_istds", OracleDbType.Int32).Value = istds;
            parameters.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            DataTable dataTable = GetDataTable("GETADMINEXPENSETRANSACTIONQUEUEBYTRANSID", parameters);

            List<FundTransferRequest> transactionQueue = new List<FundTransferRequest>();
            foreach (DataRow model in dataTable.Rows)
            {
                // A new request is created per row, so changing one returned object never affects
                // another.
                FundTransferRequest transactionqueueModel = new FundTransferRequest();
                transactionqueueModel.debitAcctNo = encr.Decrypt(model["debitAcctNo"].ToString());
                transactionqueueModel.creditAcctNo = encr.Decrypt(model["creditAcctNo"].ToString());
                transactionqueueModel.txnAmount = model["txnAmount"].ToString();
                transactionqueueModel.refNo = model["refNo"].ToString();
                transactionqueueModel.transParticular = model["transParticular"].ToString();
                transactionqueueModel.tranRemarks = model["tranRemarks"].ToString();
                transactionqueueModel.creditIfsc = model["creditIfsc"].ToString();
                transactionqueueModel.debitIfsc = model["debitIfsc"].ToString();
                transactionqueueModel.tranId = model["tranId"].ToString();
                transactionqueueModel.stanId = model["stanid"].ToString();
                transactionqueueModel.debitSolId = model["solId"].ToString();
                transactionqueueModel.tran_Type = model["transactionMode"].ToString();
                transactionqueueModel.creditAccName = encr.Decrypt(model["creditAccName"].ToString());
                transactionqueueModel.debitAccName = encr.Decrypt(model["debitAccName"].ToString());
                transactionqueueModel.timestamp = model["timestamp"].ToString();
                transactionqueueModel.TransactionQueueId = model["TransactionQueueId"].ToString();
                transactionqueueModel.transactionMode = model["transactionMode"].ToString();
                transactionqueueModel.status = model["status"].ToString();
                transactionqueueModel.batchId = model["batchId"].ToString();
                transactionqueueModel.moduleName = "cb";
                // refNo is read a second time into refNumber, so both fields stay equal.
                transactionqueueModel.refNumber = model["refNo"].ToString();
                transactionQueue.Add(transactionqueueModel);
            }

            return transactionQueue;
        }

        #endregion

        /// <summary>
        /// Loads sweep rows for a status check by sweep id. No decryption is done, unlike the other
        /// status-check loaders; TransRef is read as they read it.
        /// </summary>
        public List<FundTransferRequest> getTransactionQueueStatusCheckSweep(int Id)
        {
            // The sweep id is bound as Int64 here, while the retry sweep binds Int32. The value
            // still comes from an int argument, so every possible Id fits either way.
            OracleCommand parameters = new OracleCommand();
            parameters.Parameters.Add("p_sweepId", OracleDbType.Int64).Value = Id;
            parameters.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            // Besides the shared columns, this procedure must also return a TRANSREF column,
            // because it is read below.
            DataTable dataTable = GetDataTable("GETSWEEPSTATUSCHECKBYID", parameters);

            List<FundTransferRequest> transactionQueue = new List<FundTransferRequest>();
            foreach (DataRow model in dataTable.Rows)
            {
                FundTransferRequest transactionqueueModel = new FundTransferRequest();
                // No Decrypt is applied, so account numbers reach the caller as the sweep
                // procedure stores them.
                transactionqueueModel.debitAcctNo = model["debitAcctNo"].ToString();
                transactionqueueModel.creditAcctNo = model["creditAcctNo"].ToString();
                transactionqueueModel.txnAmount = model["txnAmount"].ToString();
                transactionqueueModel.refNo = model["refNo"].ToString();
                transactionqueueModel.transParticular = model["transParticular"].ToString();
                transactionqueueModel.tranRemarks = model["tranRemarks"].ToString();
                transactionqueueModel.creditIfsc = model["creditIfsc"].ToString();
                transactionqueueModel.debitIfsc = model["debitIfsc"].ToString();
                transactionqueueModel.tranId = model["tranId"].ToString();
                transactionqueueModel.stanId = model["stanid"].ToString();
                transactionqueueModel.debitSolId = model["solId"].ToString();
                transactionqueueModel.tran_Type = model["transactionMode"].ToString();
                // The names are copied raw as well, matching getTransactionQueueRetrySweep.
                transactionqueueModel.creditAccName = model["creditAccName"].ToString();
                transactionqueueModel.debitAccName = model["debitAccName"].ToString();
                transactionqueueModel.timestamp = model["timestamp"].ToString();
                transactionqueueModel.TransactionQueueId = model["TransactionQueueId"].ToString();
                transactionqueueModel.transactionMode = model["transactionMode"].ToString();
                transactionqueueModel.status = model["status"].ToString();
                transactionqueueModel.batchId = model["batchId"].ToString();
                transactionqueueModel.moduleName = "cb";
                transactionqueueModel.refNumber = model["refNo"].ToString();
                // For a NULL column the indexer returns DBNull.Value, not null, and its ToString
                // is an empty string. A NULL TRANSREF therefore yields "" through ToString, and
                // the null-coalescing fallback also gives "".
                transactionqueueModel.TransRef = model["TRANSREF"]?.ToString() ?? "";
                transactionQueue.Add(transactionqueueModel);
            }

            return transactionQueue;
        }

        /// <summary>
        /// Status-check counterpart of getTransactionQueue. It reads
        /// GETTRANSACTIONQUEUESTATUSCHECKBYPAYMNETID with the same payment-tracking id and istds,
        /// decrypts the same four fields, and additionally fills TransRef.
        /// </summary>
        public List<FundTransferRequest> getTransactionQueueStatusCheck(int Id, int istds)
        {
            clsEncr encr = new clsEncr();
            OracleCommand parameters = new OracleCommand();
            // The binding matches getTransactionQueue; only the procedure name differs.
            parameters.Parameters.Add("p_paymentTrackingId", OracleDbType.Int32).Value = Id;
            parameters.Parameters.Add("p_istds", OracleDbType.Int32).Value = istds;
            parameters.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            // This procedure must supply TRANSREF; a result set without it makes the indexer throw
            // at the TransRef line and aborts the whole list.
            DataTable dataTable = GetDataTable("GETTRANSACTIONQUEUESTATUSCHECKBYPAYMNETID", parameters);

            List<FundTransferRequest> transactionQueue = new List<FundTransferRequest>();
            foreach (DataRow model in dataTable.Rows)
            {
                FundTransferRequest transactionqueueModel = new FundTransferRequest();
                // Decrypted with the same instance and rules as the posting loaders, so
                // status-check requests carry plain account values.
                transactionqueueModel.debitAcctNo = encr.Decrypt(model["debitAcctNo"].ToString());
                transactionqueueModel.creditAcctNo = encr.Decrypt(model["creditAcctNo"].ToString());
                transactionqueueModel.txnAmount = model["txnAmount"].ToString();
                transactionqueueModel.refNo = model["refNo"].ToString();
                transactionqueueModel.transParticular = model["transParticular"].ToString();
                transactionqueueModel.tranRemarks = model["tranRemarks"].ToString();
                transactionqueueModel.creditIfsc = model["creditIfsc"].ToString();
                transactionqueueModel.debitIfsc = model["debitIfsc"].ToString();
                transactionqueueModel.tranId = model["tranId"].ToString();
                transactionqueueModel.stanId = model["stanid"].ToString();
                transactionqueueModel.debitSolId = model["solId"].ToString();
                transactionqueueModel.tran_Type = model["transactionMode"].ToString();
                transactionqueueModel.creditAccName = encr.Decrypt(model["creditAccName"].ToString());
                transactionqueueModel.debitAccName = encr.Decrypt(model["debitAccName"].ToString());
                transactionqueueModel.timestamp = model["timestamp"].ToString();
                transactionqueueModel.TransactionQueueId = model["TransactionQueueId"].ToString();
                transactionqueueModel.transactionMode = model["transactionMode"].ToString();
                transactionqueueModel.status = model["status"].ToString();
                transactionqueueModel.batchId = model["batchId"].ToString();
                transactionqueueModel.moduleName = "cb";
                transactionqueueModel.refNumber = model["refNo"].ToString();
                // TransRef is the only field that the non-status loaders above leave unset. An
                // empty or NULL column gives "".
                transactionqueueModel.TransRef = model["TRANSREF"]?.ToString() ?? "";
                transactionQueue.Add(transactionqueueModel);
            }

            return transactionQueue;
        }

        /// <summary>
        /// Status check for a single transaction-queue id through
        /// GETTRANSACTIONQUEUESTATUSCHECKBYTRANID, with the same mapping as
        /// getTransactionQueueStatusCheck, including TransRef.
        /// </summary>
        public List<FundTransferRequest> getTransactionQueueStatusCheckByTransactionId(int Id, int istds)
        {
            clsEncr encr = new clsEncr();
            OracleCommand parameters = new OracleCommand();
            parameters.Parameters.Add("P_transactionQueueId", OracleDbType.Int32).Value = Id;
            parameters.Parameters.Add("p_istds", OracleDbType.Int32).Value = istds;
            parameters.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            // The istds value is passed along with the id, as in the payment-based status check.
            DataTable dataTable = GetDataTable("GETTRANSACTIONQUEUESTATUSCHECKBYTRANID", parameters);

            
            List<FundTransferRequest> transactionQueue = new List<FundTransferRequest>();
            foreach (DataRow model in dataTable.Rows)
            {
                FundTransferRequest transactionqueueModel = new FundTransferRequest();
                // An empty database value reaches Decrypt as "", since the DataRow hands back
                // DBNull.Value and its ToString is empty.
                transactionqueueModel.debitAcctNo = encr.Decrypt(model["debitAcctNo"].ToString());
                transactionqueueModel.creditAcctNo = encr.Decrypt(model["creditAcctNo"].ToString());
                transactionqueueModel.txnAmount = model["txnAmount"].ToString();
                transactionqueueModel.refNo = model["refNo"].ToString();
                transactionqueueModel.transParticular = model["transParticular"].ToString();
                transactionqueueModel.tranRemarks = model["tranRemarks"].ToString();
                transactionqueueModel.creditIfsc = model["creditIfsc"].ToString();
                transactionqueueModel.debitIfsc = model["debitIfsc"].ToString();
                transactionqueueModel.tranId = model["tranId"].ToString();
                transactionqueueModel.stanId = model["stanid"].ToString();
                transactionqueueModel.debitSolId = model["solId"].ToString();
                transactionqueueModel.tran_Type = model["transactionMode"].ToString();
                transactionqueueModel.creditAccName = encr.Decrypt(model["creditAccName"].ToString());
                transactionqueueModel.debitAccName = encr.Decrypt(model["debitAccName"].ToString());
                transactionqueueModel.timestamp = model["timestamp"].ToString();
                transactionqueueModel.TransactionQueueId = model["TransactionQueueId"].ToString();
                transactionqueueModel.transactionMode = model["transactionMode"].ToString();
                transactionqueueModel.status = model["status"].ToString();
                transactionqueueModel.batchId = model["batchId"].ToString();
                transactionqueueModel.moduleName = "cb";
                transactionqueueModel.refNumber = model["refNo"].ToString();
                // Read with the same null handling as the other status checks, so callers can test
                // TransRef for an empty string instead of null.
                transactionqueueModel.TransRef = model["TRANSREF"]?.ToString() ?? "";
                transactionQueue.Add(transactionqueueModel);
            }

            // An empty list means the procedure returned no rows for this queue id.
            return transactionQueue;

        }

        #region ADMINEXPENSES

        /// <summary>
        /// Admin-expense status check by payment tracking id through
        /// GETADMINEXPTRANSACTIONQUEUESTATUSCHECKBYPAYMNETID. It builds decrypted requests with
        /// TransRef filled, like the main status check.
        /// </summary>
        public List<FundTransferRequest> getAdminExpTransactionQueueStatusCheck(int Id, int istds)
        {
            clsEncr encr = new clsEncr();
            OracleCommand parameters = new OracleCommand();
            // Bound under the admin-expense payment parameter name, followed by istds and then the
            // cursor.
            parameters.Parameters.Add("p_adminExpensePaymentTrackingId", OracleDbType.Int32).Value = Id;
            parameters.Parameters.Add("p_istds", OracleDbType.Int32).Value = istds;
            parameters.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            DataTable dataTable = GetDataTable("GETADMINEXPTRANSACTIONQUEUESTATUSCHECKBYPAYMNETID", parameters);

            List<FundTransferRequest> transactionQueue = new List<FundTransferRequest>();
            foreach (DataRow model in dataTable.Rows)
            {
                FundTransferRequest transactionqueueModel = new FundTransferRequest();
                // Account numbers are decrypted per row; the amount and the references stay as
                // read.
                transactionqueueModel.debitAcctNo = encr.Decrypt(model["debitAcctNo"].ToString());
                transactionqueueModel.creditAcctNo = encr.Decrypt(model["creditAcctNo"].ToString());
                transactionqueueModel.txnAmount = model["txnAmount"].ToString();
                transactionqueueModel.refNo = model["refNo"].ToString();
                transactionqueueModel.transParticular = model["transParticular"].ToString();
                transactionqueueModel.tranRemarks = model["tranRemarks"].ToString();
                transactionqueueModel.creditIfsc = model["creditIfsc"].ToString();
                transactionqueueModel.debitIfsc = model["debitIfsc"].ToString();
                transactionqueueModel.tranId = model["tranId"].ToString();
                transactionqueueModel.stanId = model["stanid"].ToString();
                transactionqueueModel.debitSolId = model["solId"].ToString();
                transactionqueueModel.tran_Type = model["transactionMode"].ToString();
                transactionqueueModel.creditAccName = encr.Decrypt(model["creditAccName"].ToString());
                transactionqueueModel.debitAccName = encr.Decrypt(model["debitAccName"].ToString());
                transactionqueueModel.timestamp = model["timestamp"].ToString();
                transactionqueueModel.TransactionQueueId = model["TransactionQueueId"].ToString();
                transactionqueueModel.transactionMode = model["transactionMode"].ToString();
                transactionqueueModel.status = model["status"].ToString();
                transactionqueueModel.batchId = model["batchId"].ToString();
                transactionqueueModel.moduleName = "cb";
                transactionqueueModel.refNumber = model["refNo"].ToString();
                // TransRef falls back to "" when the column gives no text.
                transactionqueueModel.TransRef = model["TRANSREF"]?.ToString() ?? "";
                transactionQueue.Add(transactionqueueModel);
            }

            return transactionQueue;
        }

        /// <summary>
        /// Admin-expense status check for one queue entry through
        /// GETADMINEXPTRANSACTIONQUEUESTATUSCHECKBYTRANSID, with the same mapping as the
        /// payment-based admin-expense status check.
        /// </summary>
        public List<FundTransferRequest> getAdminExpTransactionQueueStatusCheckByTransactionId(int Id, int istds)
        {
            clsEncr encr = new clsEncr();
            OracleCommand parameters = new OracleCommand();
            // Keyed by the queue-entry id, with istds and the cursor bound after it.
            parameters.Parameters.Add("p_transactionQueueId", OracleDbType.Int32).Value = Id;
            parameters.Parameters.Add("p_istds", OracleDbType.Int32).Value = istds;
            parameters.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            DataTable dataTable = GetDataTable("GETADMINEXPTRANSACTIONQUEUESTATUSCHECKBYTRANSID", parameters);

            List<FundTransferRequest> transactionQueue = new List<FundTransferRequest>();
            foreach (DataRow model in dataTable.Rows)
            {
                FundTransferRequest transactionqueueModel = new FundTransferRequest();
                // Decrypted like every non-sweep loader, so the caller never sees the stored form.
                transactionqueueModel.debitAcctNo = encr.Decrypt(model["debitAcctNo"].ToString());
                transactionqueueModel.creditAcctNo = encr.Decrypt(model["creditAcctNo"].ToString());
                transactionqueueModel.txnAmount = model["txnAmount"].ToString();
                transactionqueueModel.refNo = model["refNo"].ToString();
                transactionqueueModel.transParticular = model["transParticular"].ToString();
                transactionqueueModel.tranRemarks = model["tranRemarks"].ToString();
                transactionqueueModel.creditIfsc = model["creditIfsc"].ToString();
                transactionqueueModel.debitIfsc = model["debitIfsc"].ToString();
                transactionqueueModel.tranId = model["tranId"].ToString();
                transactionqueueModel.stanId = model["stanid"].ToString();
                transactionqueueModel.debitSolId = model["solId"].ToString();
                transactionqueueModel.tran_Type = model["transactionMode"].ToString();
                transactionqueueModel.creditAccName = encr.Decrypt(model["creditAccName"].ToString());
                transactionqueueModel.debitAccName = encr.Decrypt(model["debitAccName"].ToString());
                transactionqueueModel.timestamp = model["timestamp"].ToString();
                transactionqueueModel.TransactionQueueId = model["TransactionQueueId"].ToString();
                transactionqueueModel.transactionMode = model["transactionMode"].ToString();
                transactionqueueModel.status = model["status"].ToString();
                transactionqueueModel.batchId = model["batchId"].ToString();
                transactionqueueModel.moduleName = "cb";
                transactionqueueModel.refNumber = model["refNo"].ToString();
                // Filled as in the other status-check loaders; an empty column becomes "".
                transactionqueueModel.TransRef = model["TRANSREF"]?.ToString() ?? "";
                transactionQueue.Add(transactionqueueModel);
            }

            return transactionQueue;
        }

        #endregion

        #region Adjustment

        /// <summary>
        /// Adjustment status check for one transaction-queue id through
        /// GETADJUSTMENTTRANSACTIONQUEUESTATUSCHECKBYTRANSID. Rows get the same decryption,
        /// constant module name and TransRef handling as the other status-check loaders.
        /// </summary>
        public List<FundTransferRequest> getAdjustmentTransactionQueueStatusCheckByTransactionId(int Id, int istds)
        {
            clsEncr encr = new clsEncr();
            // Only the queue-entry id and the output cursor are placed on this command.
            OracleCommand parameters = new OracleCommand();
            parameters.Parameters.Add("p_transactionQueueId", OracleDbType.Int32).Value = Id;
            parameters.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            // The adjustment procedure must return every column read below, TRANSREF included, or
            // the indexer throws during mapping.
            DataTable dataTable = GetDataTable("GETADJUSTMENTTRANSACTIONQUEUESTATUSCHECKBYTRANSID", parameters);

            List<FundTransferRequest> transactionQueue = new List<FundTransferRequest>();
            foreach (DataRow model in dataTable.Rows)
            {
                FundTransferRequest transactionqueueModel = new FundTransferRequest();
                // Account numbers are decrypted here just as in the admin-expense and main status
                // checks.
                transactionqueueModel.debitAcctNo = encr.Decrypt(model["debitAcctNo"].ToString());
                transactionqueueModel.creditAcctNo = encr.Decrypt(model["creditAcctNo"].ToString());
                transactionqueueModel.txnAmount = model["txnAmount"].ToString();
                transactionqueueModel.refNo = model["refNo"].ToString();
                transactionqueueModel.transParticular = model["transParticular"].ToString();
                transactionqueueModel.tranRemarks = model["tranRemarks"].ToString();
                transactionqueueModel.creditIfsc = model["creditIfsc"].ToString();
                transactionqueueModel.debitIfsc = model["debitIfsc"].ToString();
                transactionqueueModel.tranId = model["tranId"].ToString();
                transactionqueueModel.stanId = model["stanid"].ToString();
                transactionqueueModel.debitSolId = model["solId"].ToString();
                transactionqueueModel.tran_Type = model["transactionMode"].ToString();
                transactionqueueModel.creditAccName = encr.Decrypt(model["creditAccName"].ToString());
                transactionqueueModel.debitAccName = encr.Decrypt(model["debitAccName"].ToString());
                transactionqueueModel.timestamp = model["timestamp"].ToString();
                transactionqueueModel.TransactionQueueId = model["TransactionQueueId"].ToString();
                transactionqueueModel.transactionMode = model["transactionMode"].ToString();
                transactionqueueModel.status = model["status"].ToString();
                transactionqueueModel.batchId = model["batchId"].ToString();
                // The module is "cb" here as well, so adjustment rows carry the same module name
                // as every other request built in this class.
                transactionqueueModel.moduleName = "cb";
                transactionqueueModel.refNumber = model["refNo"].ToString();
                // A NULL TRANSREF becomes an empty string, never null.
                transactionqueueModel.TransRef = model["TRANSREF"]?.ToString() ?? "";
                transactionQueue.Add(transactionqueueModel);
            }

            // The list keeps the procedure's row order; a queue id with no rows gives an empty
            // list.
            return transactionQueue;
        }

        #endregion

    }
}
