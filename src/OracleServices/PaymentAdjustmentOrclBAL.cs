/*
 * Imports payment-adjustment spreadsheets that pair old UTR numbers with new ones, validates them,
 * and passes the valid rows to Oracle stored procedures in bulk. ProcessBulkAdjustmentInsertUpdate
 * opens one connection and transaction and creates an import record through
 * InsertUpdateImportedFileData. ProcessAdjustPaymentFile then reads the sheet and runs
 * ValidateExcelData: an empty check, blank cells, UTR format and duplicates, and finally a
 * database lookup. On any error it writes an error text file and marks the import Failed;
 * otherwise it sends every row as XML to the bulk insert. Both steps share the caller's connection
 * and transaction, so they must run between its BeginTransaction and Commit. The remaining public
 * methods read import history and per-file rows, and record approval or rejection outside any
 * transaction.
 */
using ExcelDataReader;
using LMSBankApi.DAL;
using LMSBankApi.DTOs;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Text;

namespace LMSBankApi.OracleServices
{
    public class PaymentAdjustmentOrclBAL
    {
        /// <summary>
        /// Reads the adjustment rows stored for one import through a ref-cursor procedure. Each
        /// value is converted from its string form, so a non-numeric IMPORTID throws.
        /// </summary>
        public List<ImportFileExcelData> GetAdjsutmentFileDataByImportId(int importId)
        {
            List<ImportFileExcelData> paymentAdjustDataList = new List<ImportFileExcelData>();            
            OracleCommand cmd = new OracleCommand();
            cmd.Parameters.Add("p_ImportId", OracleDbType.Int32).Value = importId;
            cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

            DataTable dt = ClsOracleDataBase.GetDataTable("GETADJUSTMENTFILEDATABYIMPORTID", cmd);

            // When dt is null the lifted comparison null > 0 is false, so a missing table and an
            // empty table both return the empty list.
            if (dt?.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    var paymentAdjustData = new ImportFileExcelData
                    {
                        ImportId = Convert.ToInt32(row["IMPORTID"].ToString()),
                        NewUtr = row["NEWUTR"].ToString(),
                        OldUtr = row["OLDUTR"].ToString(),
                        Status = row["STATUS"].ToString(),
                        Remark= row["remark"].ToString(),
                    };
                    paymentAdjustDataList.Add(paymentAdjustData);
                }
            }

            return paymentAdjustDataList;
        }
        /// <summary>
        /// Returns the new import id when the file passed validation, or -1 when it failed. The
        /// transaction is committed in both cases, so the Failed status and error file name written
        /// during processing persist. Any exception rolls back everything, including the import
        /// record, and is rethrown.
        /// </summary>
        public int ProcessBulkAdjustmentInsertUpdate(string userId, string fileName,string paymentType)
        {
            using (OracleConnection con = new OracleConnection(ClsOracleDataBase.getConnectionString()))
            {
                con.Open();
                OracleTransaction oracleTransaction = con.BeginTransaction();
                try
                {
                    //insert in import file
                    int importId = InsertUpdateImportedFileData(userId, fileName, paymentType, null, "Uploaded", con, oracleTransaction);
                    bool processFileResult = ProcessAdjustPaymentFile(fileName, importId, userId,paymentType, con, oracleTransaction);

                    // Commit comes before the result check because the failure path also writes to
                    // the import record and those writes must be kept.
                    oracleTransaction.Commit();

                    if (processFileResult)
                    {
                        return importId;
                    }
                    return -1;

                }
                catch (Exception)
                {
                    oracleTransaction.Rollback();
                    throw;
                }
            }
        }
        /// <summary>
        /// Inserts or updates an import-file record through SP_INSERT_IMPORT_ADJUSTMENT on the
        /// caller's connection and transaction. It is called with importId 0 when the upload
        /// starts, and again with the real id, status Failed, the error file name and the row count
        /// when validation fails. Errors are logged and rethrown so the caller's rollback still
        /// runs.
        /// </summary>
        public int InsertUpdateImportedFileData(string userId, string fileName, string paymentType,
           string errorFileName, string status, OracleConnection con, OracleTransaction tran, int importId = 0, int rowCount = 0, int approvedReject = 0)
        {
            try
            {
                clsEncr clsEncr = new clsEncr();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("p_Id", OracleDbType.Int32).Value = importId;
                cmd.Parameters.Add("p_filename", OracleDbType.Varchar2).Value = fileName;
                cmd.Parameters.Add("p_status", OracleDbType.Varchar2).Value = status;
                cmd.Parameters.Add("p_created_by", OracleDbType.Varchar2).Value = userId;
                cmd.Parameters.Add("p_updated_by", OracleDbType.Varchar2).Value = userId;
                cmd.Parameters.Add("p_count_value", OracleDbType.Int32).Value = rowCount;
                cmd.Parameters.Add("p_mastername", OracleDbType.Varchar2).Value = paymentType;
                cmd.Parameters.Add("p_errorFile", OracleDbType.Varchar2).Value = errorFileName;

                cmd.Parameters.Add("p_approveReject", OracleDbType.Int32).Value = approvedReject;
                cmd.Parameters.Add("p_importid", OracleDbType.Int32).Direction = ParameterDirection.Output;

                ClsOracleDataBase.GetTransactionDataTable("SP_INSERT_IMPORT_ADJUSTMENT", cmd, con, tran);

                // Example: fileName "adj.xlsx" with output 57 returns 57. A null or whitespace
                // fileName returns 0 without reading the output, and a null output also gives 0
                // because Convert.ToInt32 of a null string is 0.
                int id = String.IsNullOrWhiteSpace(fileName) ? 0 : Convert.ToInt32(cmd.Parameters["p_importid"].Value?.ToString());
                
                return id;
            }
            catch (Exception e)
            {
                CommanCls.logerrors("PaymentAdjustmentOrclBAL", "GetAndInsertImportFileData", e);
                throw;
            }
        }
        /// <summary>
        /// Records an approval or rejection for one file in its own call, outside the import
        /// transaction. The approveReject text and the remark are passed to the procedure
        /// unchanged, and failures are logged and rethrown.
        /// </summary>
        public void ApproveRejectFile(int userId, int fileId, string rejectionRemark, string approveReject)
        {
            try
            {
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("p_fileId", OracleDbType.Int32).Value = fileId;
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = userId;
                cmd.Parameters.Add("p_approveReject", OracleDbType.Varchar2).Value = approveReject;
                cmd.Parameters.Add("p_rejectionRemark", OracleDbType.Varchar2).Value = rejectionRemark;
                ClsOracleDataBase.GetDataTable("APPROVEREJECTPAYMENTADJUSTMENTBYFILEID", cmd);
            }
            catch (Exception e)
            {
                CommanCls.logerrors("PaymentAdjustmentOrclBAL", "ApproveRejectFile", e);
                throw;
            }
        }
        /// <summary>
        /// Reads the sheet named by the PaymentAdjustment app setting. The same filename is used as
        /// the path to read and as the name stored on the import record. Returns false after
        /// recording the failure when validation produces any message, and true after the rows are
        /// handed to the bulk insert.
        /// </summary>
        public bool ProcessAdjustPaymentFile(string filename, int importId, string userId, string paymentType,
            OracleConnection con, OracleTransaction tran)
        {
            string sheetname = ConfigurationManager.AppSettings["PaymentAdjustment"].ToString();
            int ImportType = 3;
            DataTable adjustPaymentDt = CommanCls.GetDataTableFromExcel(filename, ImportType, sheetname);

            string error = ValidateExcelData(adjustPaymentDt,paymentType);
            if (!string.IsNullOrEmpty(error))
            {
                string ErrorFilename = SaveFailureFileContainingErrorMsg(error, filename);
                // The row count falls back to 0 through ?. and ?? when the table is null, which is
                // the "excel contains no row!!" case.
                InsertUpdateImportedFileData(userId, filename, null, ErrorFilename, "Failed", con, tran, importId, adjustPaymentDt?.Rows?.Count ?? 0);
                return false;
            }

            ProcessValidAdjustmentData(adjustPaymentDt, importId, userId, paymentType, con, tran);

            return true;
        }
        /// <summary>
        /// Builds one XML document with an xmldata element per row, holding the old UTR, the new
        /// UTR, a fixed Failed status and the remark. It sends this as a CLOB, together with the
        /// row count, file id, user id and payment type, to INSERTBULKADJUSTMENT inside the
        /// caller's transaction. This runs only after validation, so the Old UTR Number, New UTR
        /// Number and Remark columns are already known to be non-blank.
        /// </summary>
        private void ProcessValidAdjustmentData(DataTable adjustmentInputDt, int fileId, string userId,string paymentType, OracleConnection con, OracleTransaction tran)
        {
            StringBuilder sbxml = new StringBuilder();
            sbxml.Append("<rows>");
            var totalRows = adjustmentInputDt?.Rows?.Count ?? 0;
            foreach (DataRow dr in adjustmentInputDt.Rows)
            {
                //Generate the XML as per the Columns and it's data.
                sbxml.Append("<xmldata> "
                                + "<OldUtr>" + System.Security.SecurityElement.Escape(dr["Old UTR Number"]?.ToString()) + "</OldUtr>"
                                + "<NewUtr>" + System.Security.SecurityElement.Escape(dr["New UTR Number"]?.ToString()) + "</NewUtr>"
                                + "<Status>Failed</Status>"
                                + "<Remark>" + System.Security.SecurityElement.Escape(dr["Remark"]?.ToString()) + "</Remark>"
                               + "</xmldata>");
            }
            sbxml.Append("</rows>");


            OracleCommand cmd = new OracleCommand();
            cmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = sbxml.ToString();
            cmd.Parameters.Add("p_paymentType", OracleDbType.Int32).Value = paymentType;
            cmd.Parameters.Add("p_totalRows", OracleDbType.Int32).Value = totalRows;
            cmd.Parameters.Add("p_fileId", OracleDbType.Int32).Value = fileId;
            cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = userId;

            ClsOracleDataBase.GetTransactionDataTable("INSERTBULKADJUSTMENT", cmd, con, tran);
        }
        
        /// <summary>
        /// Writes the validation message to a new text file in the folder from the ErrorFile app
        /// setting, creating that folder if it does not exist. It returns only a short relative
        /// path rather than the full one.
        /// </summary>
        private string SaveFailureFileContainingErrorMsg(string errorMsg, string filename)
        {
            string filenameWithoutExt = Path.GetFileNameWithoutExtension(filename);

            string failureFilePath = ConfigurationManager.AppSettings["ErrorFile"].ToString();
            // The timestamp has day, month, four-digit year and 24-hour time down to milliseconds,
            // formatted with the invariant culture so the digits and order never depend on the
            // server's locale.
            string errorFilename = $"{filenameWithoutExt}_{DateTime.Now.ToString("ddMMyyyyHHmmssfff", System.Globalization.CultureInfo.InvariantCulture)}.txt";
            string errorFileFullFilePath = Path.Combine(failureFilePath, errorFilename);

            // GetParent works on the path text. For "D:\files\errors\" it returns
            // "D:\files\errors", whose Name is "errors", so the stored value becomes
            // "errors\adj_<timestamp>.txt". Without the trailing separator the name would be
            // "files".
            string parentFolderName = System.IO.Directory.GetParent(failureFilePath).Name;

            if (!Directory.Exists(failureFilePath))
            {
                Directory.CreateDirectory(failureFilePath);
            }

            File.WriteAllText(errorFileFullFilePath, errorMsg);
            return Path.Combine(parentFolderName, errorFilename);
        }
        /// <summary>
        /// Returns null when every check passes, otherwise the first failing message, in this
        /// order: no rows, then columns with blank cells, then the UTR checks.
        /// </summary>
        private string ValidateExcelData(DataTable adjustPaymentDt, string paymentType)
        {
            if (adjustPaymentDt == null || adjustPaymentDt.Rows.Count == 0)
            {
                return "excel contains no row!!";
            }

            var duplicatedCols = ValidateMandatoryColumns(adjustPaymentDt);
            if (duplicatedCols.Count == 0)
            {
                var errors = UtrNumberValidation(adjustPaymentDt, paymentType);
                return errors;
            }

            return $"columns {String.Join(",", duplicatedCols)} are mandatory.";
        }
        /// <summary>
        /// Checks trimmed UTRs against a letters-and-digits pattern and collects values from both
        /// columns into one list. A duplicate is a new UTR repeated among new UTRs, an old UTR
        /// repeated among old UTRs, or a value seen as both old and new. Example: rows (A1,B1) and
        /// (B1,C1) flag B1, because when row two is read B1 is already in newUtrs. Format errors
        /// are reported before duplicates, and the database is consulted only when both checks are
        /// clean.
        /// </summary>
        private string UtrNumberValidation(DataTable input, string paymentType)
        {
            HashSet<string> duplicateUtrs = new HashSet<string>();
            HashSet<string> oldUtrs = new HashSet<string>();
            HashSet<string> newUtrs = new HashSet<string>();
            List<string> notInAlphaNumericOldUtrs = new List<string>();
            string pattern = @"^[a-zA-Z0-9]+$";
            foreach (DataRow row in input.Rows)
            {
                string oldUtr = row["Old UTR Number"].ToString().Trim();
                string newUtr = row["New UTR Number"].ToString().Trim();

                if (!Regex.IsMatch(oldUtr, pattern))
                {
                    notInAlphaNumericOldUtrs.Add(oldUtr);
                }
                if (!Regex.IsMatch(newUtr, pattern))
                {
                    //filter non alphanumeric old utr,it can be either oldUtr or newUtr;
                    //to prevent re-looping outside loop
                    notInAlphaNumericOldUtrs.Add(newUtr);
                }
                if (!newUtrs.Add(newUtr))
                {
                    duplicateUtrs.Add(newUtr);
                }
                if (!oldUtrs.Add(oldUtr))
                {
                    duplicateUtrs.Add(oldUtr);
                }
                // These cross checks run after both adds, so a single row whose old and new UTR
                // are equal is also reported as a duplicate.
                if (newUtrs.Contains(oldUtr))
                {
                    duplicateUtrs.Add(oldUtr);
                }
                if (oldUtrs.Contains(newUtr))
                {
                    duplicateUtrs.Add(newUtr);
                }
            }

            if (notInAlphaNumericOldUtrs.Count > 0)
            {
                return $"utr numbers {String.Join(",", notInAlphaNumericOldUtrs)} must be in alpha numeric only.";
            }
            if (duplicateUtrs.Count > 0)
            {
                return $"utr numbers {String.Join(",", duplicateUtrs)} are duplicate.";
            }

            // The sets are sent to the database as two comma-joined strings, one per column.
            string commanSeparatedNewUtrs = String.Join(",", newUtrs);
            string commanSeparatedOldUtrs = String.Join(",", oldUtrs);
            if (ValidateOldAndNewUtrsInsideDatabase(commanSeparatedNewUtrs, commanSeparatedOldUtrs, paymentType, out var result))
            {
                return null;
            }
            else
            {
                // Each non-empty category adds a message ending in a newline, and the null parts
                // concatenate as empty text. string.Join over a single string returns it
                // unchanged, so the database's text is inserted as received.
                string errorOnNewUtr = null;
                string errorOnOldUtr = null;
                string errorOnUtrExistInPayment = null;

                if (!string.IsNullOrWhiteSpace(result.newInvalidUtrs))
                {
                    errorOnNewUtr = $"new utr numbers {string.Join(",", result.newInvalidUtrs)} are already exists." + Environment.NewLine;
                }
                if (!string.IsNullOrWhiteSpace(result.oldInvalidUtrs))
                {
                    errorOnOldUtr = $"old utr numbers {string.Join(",", result.oldInvalidUtrs)} does not exists." + Environment.NewLine;
                }
                if (!string.IsNullOrWhiteSpace(result.utrExitInPayment))
                {
                    errorOnUtrExistInPayment = $"old utr numbers {string.Join(",", result.utrExitInPayment)} already exist in payments." + Environment.NewLine;
                }

                return errorOnNewUtr + errorOnOldUtr + errorOnUtrExistInPayment;
            }

        }
        /// <summary>
        /// Sends both UTR lists and the payment type to VALIDATEUTRNUMBER and reads three columns
        /// from the first cursor row, so at least one row must come back. DBNull values become
        /// empty text, and the method returns true only when all three are empty or whitespace.
        /// </summary>
        private bool ValidateOldAndNewUtrsInsideDatabase(string commanSeparatedNewUtrs, string commanSeparatedOldUtrs, string paymentType, out (string newInvalidUtrs, string oldInvalidUtrs, string utrExitInPayment) result)
        {
            OracleCommand cmd = new OracleCommand();
            cmd.Parameters.Add("p_utr", OracleDbType.Varchar2).Value = commanSeparatedNewUtrs;
            cmd.Parameters.Add("p_oldUtr", OracleDbType.Varchar2).Value = commanSeparatedOldUtrs;
            cmd.Parameters.Add("p_paymentType", OracleDbType.Varchar2).Value = paymentType;
            cmd.Parameters.Add("p_invalidOldUtr", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

            DataTable dt = ClsOracleDataBase.GetDataTable("VALIDATEUTRNUMBER", cmd);

            result.newInvalidUtrs = dt.Rows[0]["NEWINVALIDUTR"].ToString();
            result.oldInvalidUtrs = dt.Rows[0]["OLDINVALIDUTR"].ToString();
            result.utrExitInPayment = dt.Rows[0]["UTREXISTINPAYMENT"].ToString();

            if (!string.IsNullOrWhiteSpace(result.newInvalidUtrs) || !string.IsNullOrWhiteSpace(result.oldInvalidUtrs) || !string.IsNullOrWhiteSpace(result.utrExitInPayment))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns the names of columns, Remark included, that have at least one DBNull, empty or
        /// whitespace cell. The inner break stops at the first blank in each column.
        /// </summary>
        private HashSet<string> ValidateMandatoryColumns(DataTable input)
        {
            HashSet<string> duplicateCols = new HashSet<string>();

            foreach (DataColumn col in input.Columns)
            {
                foreach (DataRow row in input.Rows)
                {
                    object value = row[col];
                    if (value == DBNull.Value || String.IsNullOrWhiteSpace(value.ToString()))
                    {
                        duplicateCols.Add(col.ColumnName);
                        break;
                    }
                }
            }
            return duplicateCols;
        }
        /// <summary>
        /// Reads one page of a user's import history and decrypts firstname with
        /// clsEncr.CheckDecrypt. Numeric and date columns are parsed from their text, so a null in
        /// any of them becomes empty text and fails conversion.
        /// </summary>
        public List<ImportedFile> GetImportedFileData(int userId, int pageNo, int pageSize)
        {
            List<ImportedFile> ImportedFiles = new List<ImportedFile>();
            clsEncr clsEncr = new clsEncr();

            OracleCommand cmd = new OracleCommand();
            cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = userId;
            cmd.Parameters.Add("p_pageNo", OracleDbType.Int32).Value = pageNo;
            cmd.Parameters.Add("p_pageSize", OracleDbType.Int32).Value = pageSize;
            cmd.Parameters.Add("p_result", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;

            DataTable dt = ClsOracleDataBase.GetDataTable("GETPAYMENTIMPORTEDFILEDATA", cmd);

            foreach (System.Data.DataRow row in dt.Rows)
            {
                var importFile = new ImportedFile
                {
                    Id = Convert.ToInt32(row["ID"].ToString()),
                    FileName = row["FileName"].ToString(),
                    Status = row["Status"].ToString(),
                    CreatedBy = row["CreatedBy"].ToString(),
                    CreatedDate = Convert.ToDateTime(row["CreatedDate"].ToString()),
                    UpdatedBy = row["UPDATEDBY"].ToString(),
                    UpdatedDate = Convert.ToDateTime(row["UPDATEDDATE"].ToString()),
                    RowCount = Convert.ToInt32(row["RowCount"].ToString()),
                    PaymentType = row["PaymentType"].ToString(),
                    ErrorFile = row["ERRORFILE"].ToString(),
                    TotalRecords = Convert.ToInt32(row["TOTALRECORDS"].ToString()),
                    ApprovedRejected = Convert.ToInt32(row["APPROVEDREJECTED"].ToString()),
                    UserName = clsEncr.CheckDecrypt(row["firstname"].ToString()),
                    ApprovalStatus = row["APPROVALSTATUS"].ToString(),
                    CanApproveRecord = row["CANAPPROVED"].ToString()
                };
                // ShowErrorFile is derived here from the ERRORFILE text rather than read from the
                // database.
                importFile.ShowErrorFile = !string.IsNullOrWhiteSpace(importFile.ErrorFile);
                ImportedFiles.Add(importFile);
            }


            return ImportedFiles;
        }

    }
}
