/*
 * Records and tracks imported data files in an Oracle database through stored procedures: it
 * creates an import header row and returns its new id, pages through the rows staged for an
 * import, stores validation counts and failure details, approves or rejects imports, and updates
 * their status. Each database method builds a new OracleCommand in the shared cmd field, adds its
 * parameters and passes it to a ClsOracleDataBase helper; methods that take a connection and
 * transaction run inside the caller's transaction, and the others let the helper supply the
 * connection. File names and user ids from callers are passed through clsEncr.DecryptStringAES
 * before they are used. InsertImportDataFileUpload chains the steps for one file: it inserts the
 * header, reads the first Excel sheet, bulk-loads its rows into a staging table, and then either
 * runs CallUploadSpFileUpload and archives the file or records the failure with UpdateImportData
 * and moves the file to the error folder.
 */
#region using directives

using System;
using System.Threading.Tasks;
using Oracle.ManagedDataAccess.Client;
using System.Data;
using System.Data.Common;
using System.Configuration;
using System.IO;
using LMSBankApi.DAL;
using System.Web;
using LMSBankApi.Services;
using Renci.SshNet;
using System.Net.Sockets;
using Renci.SshNet.Sftp;
using System.Net.Mail;
using System.Data.OleDb;
using ExcelDataReader;

#endregion

namespace LMSBankApi.OracleServices
{
     public class ImportOracBAL
     {
          /// <summary>
          /// Every method replaces this field with a new command before adding parameters. Output
          /// parameters such as p_TotalNoOfRecords are read back through the field after the call,
          /// so that read has to happen before another method on the same instance replaces cmd.
          /// </summary>
          OracleCommand cmd = null;

        /// <summary>
        /// Throws ArgumentException when the name contains any character from
        /// Path.GetInvalidFileNameChars, or is exactly "." or "..". A name that passes has no
        /// folder part, so joining it to a configured folder with Path.Combine gives a path
        /// directly inside that folder. Only InsertImportData and InsertImportDataFileUpload call
        /// this check.
        /// </summary>
        private static void EnsurePlainFileName(string fileName)
        {
            if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || fileName == "." || fileName == "..")
            {
                throw new ArgumentException("Invalid file name.", "fileName");
            }
        }

        /// <summary>
        /// Decrypts the file name, the importer id and the optional customer, scheme and bill ids,
        /// then calls UDPInsertImportDetails and returns the currentId column of the first row it
        /// gives back. It returns 0 without touching the database when the decrypted name is empty.
        /// Any failure inside the try is logged and rethrown, so callers see the exception rather
        /// than a 0 result.
        /// </summary>
        public int InsertImportData(string fileName,string ImportedBy,string masterName,string customerid = null,string SchemeId = null,string BillId = null)
        {
            int currentId = 0;
            string customerId = ""; string schemeId = ""; string billId = "";
            string downloadFolderPath = "";
            clsEncr _clsEncr = new clsEncr();
            string _fileName = _clsEncr.DecryptStringAES(fileName);
            // Each optional id is decrypted only when it was supplied. A missing id stays null and
            // is later bound to its Int32 parameter as null, so the procedure receives no value
            // for that id.
            customerId = customerid != null ? _clsEncr.DecryptStringAES(customerid) : null; ; schemeId = SchemeId != null ? _clsEncr.DecryptStringAES(SchemeId) : null; ; billId = BillId != null ? _clsEncr.DecryptStringAES(BillId) : null; ;
            // Only the "FileUpload" master gets a download path. It is a plain string join, so the
            // MiscellaneousFiles setting must end with a folder separator: with the setting
            // "uploads\" and file "abc_def_1.xlsx" the path is "uploads\abc_def_1.xlsx". For any
            // other master the path stays an empty string.
            if (masterName == "FileUpload") {
                string FolderPath = System.Configuration.ConfigurationManager.AppSettings["MiscellaneousFiles"].ToString();
                downloadFolderPath = FolderPath + _fileName;
            }

               string _ImportedBy = _clsEncr.DecryptStringAES(ImportedBy);
            // The split and the extension are computed before the empty-name check. Example:
            // "abc_def_123.xlsx" splits into "abc", "def" and "123.xlsx", and the extension is
            // ".xlsx".
            string[] arr1 = _fileName.Split('_');
            string ext = System.IO.Path.GetExtension(_fileName);
          
            // An empty decrypted name skips the insert entirely, and the method logs its end step
            // and returns 0.
            if (_fileName != "")
            {
                try
                {
                    CommanCls.informationLog("HolidayMasterApiController", "InsertImportData", "Function Start", "Step 2");
                    // The check runs inside the try, so a rejected name is logged by the catch
                    // block below and rethrown as an ArgumentException.
                    EnsurePlainFileName(_fileName);

                    // The name shown to users is rebuilt from the first two underscore parts plus
                    // the extension: "abc_def_123.xlsx" becomes "abc_def.xlsx". A name with no
                    // underscore gives a one-element array, so arr1[1] throws
                    // IndexOutOfRangeException, which is logged and rethrown here.
                    string originalFileName = arr1[0] + "_" + arr1[1] + ext;
                    cmd = new OracleCommand();
                    cmd.Parameters.Add("v_FileName", OracleDbType.Varchar2).Value = _fileName;
                    // The decrypted importer id must be numeric text. Convert.ToInt32 throws
                    // FormatException otherwise, and it also throws when the value is too large
                    // for Int32.
                    cmd.Parameters.Add("v_ImportedBy", OracleDbType.Int32).Value = Convert.ToInt32(_ImportedBy);
                    cmd.Parameters.Add("v_originalFileName", OracleDbType.Varchar2).Value = originalFileName;
                    cmd.Parameters.Add("v_masterName", OracleDbType.Varchar2).Value = masterName;
                    // v_ImportID is declared as an output cursor, but the id itself is taken from
                    // the currentId column of the first returned table further down.
                    cmd.Parameters.Add("v_ImportID", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    cmd.Parameters.Add("v_downloadFolderPath", OracleDbType.Varchar2).Value = downloadFolderPath;
                    // The customer, scheme and bill ids are bound as strings to Int32 parameters,
                    // so converting them is left to the Oracle provider when the command runs.
                    cmd.Parameters.Add("v_CustomerId", OracleDbType.Int32).Value = customerId;
                    cmd.Parameters.Add("v_SchemeId", OracleDbType.Int32).Value = schemeId;
                    cmd.Parameters.Add("v_BillId", OracleDbType.Int32).Value = billId;

                    CommanCls.informationLog("HolidayMasterApiController", "InsertImportData", "SP UDPInsertImportDetails", "Step 3");
                    DataSet ds = ClsOracleDataBase.GetDataSet("UDPInsertImportDetails", cmd);
                    // The procedure must return at least one row with a currentId column. An empty
                    // result makes Rows[0] throw, and that exception is logged and rethrown like
                    // any other failure.
                    currentId = Convert.ToInt32(ds.Tables[0].Rows[0]["currentId"]);
                }
                catch (Exception e)
                {
                    CommanCls.logerrors("ImportOracBAL", "InsertImportData", e);
                    throw e;
                }
            }
            CommanCls.informationLog("ImportOracBAL", "InsertImportData", "Function End", "Step 4");
            return currentId;
        }
        
          /// <summary>
          /// Returns one page of staged payment rows for a user in the caller's transaction, and
          /// fills totalnoofrecords with the full count from p_TotalNoOfRecords. ulbId and chilId
          /// are passed through unchanged as p_ulbId and p_childId. masterName is accepted but not
          /// bound to any parameter.
          /// </summary>
          public DataTable GetImportFileDataPayments(string userId, string masterName, int pageNo, int pageSize, ref int totalnoofrecords, int importid, int MobileAuthentication,int ulbId, int chilId, OracleConnection conn, OracleTransaction tran)
          {
               DataTable dt = new DataTable();
               clsEncr _clsEncr = new clsEncr();
               string _userId = _clsEncr.DecryptStringAES(userId);
               try
               {
                    CommanCls.informationLog("ImportOracBAL", "GetImportFileDataPayments", "Get Import File Payments Data", "Step 3");
                    cmd = new OracleCommand();
                    cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(_userId);
                    cmd.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = pageNo;
                    cmd.Parameters.Add("p_PageSize", OracleDbType.Int32).Value = pageSize;
                    cmd.Parameters.Add("p_MobileAuthentication", OracleDbType.Int32).Value = MobileAuthentication;
                    // The output parameter is declared without a value. The total is read back
                    // from it only after the procedure has run.
                    cmd.Parameters.Add("p_TotalNoOfRecords", OracleDbType.Int32).Direction =ParameterDirection.Output;
                    cmd.Parameters.Add("p_ulbId", OracleDbType.Int32).Value = ulbId;
                    cmd.Parameters.Add("p_childId", OracleDbType.Int32).Value = chilId;
               
                    // An importid of 0 means no import filter: the p_importid parameter is left
                    // off the command entirely, instead of being sent as 0.
                    if(importid!=0) { 
                         cmd.Parameters.Add("p_importid", OracleDbType.Int32).Value = importid;
                    }
                    CommanCls.informationLog("ImportOracBAL", "GetImportFileDataPayments", "SP UDPGetImportFileDataPayments Exe", "Step 4");
                    // Runs on the caller's conn and tran, so the read sees uncommitted changes the
                    // caller made earlier in the same transaction.
                    dt = ClsOracleDataBase.GetTransactionDataTable("UDPGetImportFileDataPayments", cmd, conn, tran);
                    // The output value is turned into text and then into an int. A page of 10 rows
                    // out of 250 matching rows gives dt with 10 rows and totalnoofrecords = 250.
                    totalnoofrecords = Convert.ToInt32(cmd.Parameters["p_TotalNoOfRecords"].Value.ToString());
               }
               catch (Exception e)
               {
                    CommanCls.logerrors("ImportOracBAL", "GetImportFileDataPayments", e);
                    throw e;
               }
               CommanCls.informationLog("ImportOracBAL", "GetImportFileDataPayments", "Return Import file Payments data", "Step 5");
               return dt;
          }
          /// <summary>
          /// Has the same parameters and paging contract as GetImportFileDataPayments but calls
          /// GETIMPORTFILEDATAAEOIECPAYMENT and writes no progress log lines.
          /// </summary>
          public DataTable GetImportFileDataAEOIECPayments(string userId, string masterName, int pageNo, int pageSize, ref int totalnoofrecords, int importid, int MobileAuthentication, int ulbId, int chilId, OracleConnection conn, OracleTransaction tran)
          {
               DataTable dt = new DataTable();
               clsEncr _clsEncr = new clsEncr();
               string _userId = _clsEncr.DecryptStringAES(userId);
               try
               {
                    cmd = new OracleCommand();
                    cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(_userId);
                    cmd.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = pageNo;
                    cmd.Parameters.Add("p_PageSize", OracleDbType.Int32).Value = pageSize;
                    cmd.Parameters.Add("p_MobileAuthentication", OracleDbType.Int32).Value = MobileAuthentication;
                    cmd.Parameters.Add("p_TotalNoOfRecords", OracleDbType.Int32).Direction = ParameterDirection.Output;
                    cmd.Parameters.Add("p_ulbId", OracleDbType.Int32).Value = ulbId;
                    cmd.Parameters.Add("p_childId", OracleDbType.Int32).Value = chilId;

                    if (importid != 0)
                    {
                         cmd.Parameters.Add("p_importid", OracleDbType.Int32).Value = importid;
                    }
                    dt = ClsOracleDataBase.GetTransactionDataTable("GETIMPORTFILEDATAAEOIECPAYMENT", cmd, conn, tran);
                    totalnoofrecords = Convert.ToInt32(cmd.Parameters["p_TotalNoOfRecords"].Value.ToString());
               }
               catch (Exception e)
               {
                    // Errors from this method are logged under the name GetImportFileDataPayments,
                    // so log searches need that name rather than this method's own name.
                    CommanCls.logerrors("ImportOracBAL", "GetImportFileDataPayments", e);
                    throw e;
               }
               return dt;
          }

          /// <summary>
          /// Pages admin-expense payee rows outside any transaction, because GetDataTable opens its
          /// own connection. An importid of 0 leaves the p_importid filter out, as in the payment
          /// readers, and masterName is not bound.
          /// </summary>
          public DataTable GetImportFileDataAdminExpensePayee(string userId, string masterName, int pageNo, int pageSize, ref int totalnoofrecords, int importid)
        {
            DataTable dt = new DataTable();
            clsEncr _clsEncr = new clsEncr();
            string _userId = _clsEncr.DecryptStringAES(userId);
            try
            {
                CommanCls.informationLog("AdminPayeeMasterApiController", "GetImportFileDataAdminExpensePayee", "Get Import File Data Admin Expense Payee", "Step 4");
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(_userId);
                cmd.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = pageNo;
                cmd.Parameters.Add("p_PageSize", OracleDbType.Int32).Value = pageSize;
                cmd.Parameters.Add("p_TotalNoOfRecords", OracleDbType.Int32).Direction =ParameterDirection.Output;
                if (importid != 0)
                {
                    cmd.Parameters.Add("p_importid", OracleDbType.Int32).Value = importid;
                }
                CommanCls.informationLog("AdminPayeeMasterApiController", "GetImportFileDataAdminExpensePayee", "SP GETIMPORTFILEDATAADMINEXPENSEPAYEE", "Step 5");
                dt = ClsOracleDataBase.GetDataTable("GETIMPORTFILEDATAADMINEXPENSEPAYEE", cmd);
                // The total count is read only after the call succeeds. On failure the exception
                // is rethrown and totalnoofrecords keeps whatever value the caller passed in.
                totalnoofrecords = Convert.ToInt32(cmd.Parameters["p_TotalNoOfRecords"].Value.ToString());
            }
            catch (Exception e)
            {
                CommanCls.logerrors("ImportOracBAL", "GetImportFileDataPayments", e);
                throw e;
            }
            CommanCls.informationLog("AdminPayeeMasterApiController", "GetImportFileDataAdminExpensePayee", "SP GETIMPORTFILEDATAADMINEXPENSEPAYEE", "Step 6");

            return dt;
        }
     
          /// <summary>
          /// Pages payee rows through GETIMPORTFILEDATAPAYEE. It uses the same optional-importid
          /// rule and the same total-count output as GetImportFileDataAdminExpensePayee, but writes
          /// no progress logs.
          /// </summary>
          public DataTable GetImportFileDataPayee(string userId, string masterName, int pageNo, int pageSize, ref int totalnoofrecords, int importid)
        {
            DataTable dt = new DataTable();
            clsEncr _clsEncr = new clsEncr();
            string _userId = _clsEncr.DecryptStringAES(userId);
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(_userId);
                cmd.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = pageNo;
                cmd.Parameters.Add("p_PageSize", OracleDbType.Int32).Value = pageSize;
                cmd.Parameters.Add("p_TotalNoOfRecords", OracleDbType.Int32).Direction = ParameterDirection.Output;
                if (importid != 0)
                {
                    cmd.Parameters.Add("p_importid", OracleDbType.Int32).Value = importid;
                }

                dt = ClsOracleDataBase.GetDataTable("GETIMPORTFILEDATAPAYEE", cmd);
                totalnoofrecords = Convert.ToInt32(cmd.Parameters["p_TotalNoOfRecords"].Value.ToString());
            }
            catch (Exception e)
            {
                CommanCls.logerrors("ImportOracBAL", "GetImportFileDataPayments", e);
                throw e;
            }

            return dt;
        }

        /// <summary>
        /// Stores the outcome of validating one import: total, succeeded and failed row counts plus
        /// the path of the failure file, all keyed by importId. It runs through ExecuteNonQuery
        /// outside any caller transaction and returns nothing.
        /// </summary>
        public void UpdateErrorImportDetails(int totalRecords, int successRecords, int failedRecords, string errorFilePath, int importId)
          {
               try
               {
                    cmd = new OracleCommand();
                    cmd.Parameters.Add("p_TotalRecords", OracleDbType.Int32).Value = totalRecords;
                    cmd.Parameters.Add("p_SuccessRecords", OracleDbType.Int32).Value = successRecords;
                    cmd.Parameters.Add("p_FailedRecords", OracleDbType.Int32).Value = failedRecords;
                    cmd.Parameters.Add("p_FailedFilePath", OracleDbType.Varchar2).Value = errorFilePath;
                    cmd.Parameters.Add("p_ImportId", OracleDbType.Int32).Value = importId;
                    ClsOracleDataBase.ExecuteNonQuery("UpdateUploadPayeeErrorDetails", cmd);
               }
               catch (Exception e)
               {
                    CommanCls.logerrors("ImportOracBAL", "UpdateErrorImportDetails", e);
                    // A bare throw rethrows the same exception with its original stack trace after
                    // the error is logged.
                    throw;
               }
          }

        /// <summary>
        /// Writes the same five values as UpdateErrorImportDetails but calls
        /// UpdateUpload_AEOANDIEC_PayeeErrorDetails. Its errors are logged under the name
        /// UpdateErrorImportDetails.
        /// </summary>
        public void Update_AOEAndIEC_ErrorImportDetails(int totalRecords, int successRecords, int failedRecords, string errorFilePath, int importId)
        {
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_TotalRecords", OracleDbType.Int32).Value = totalRecords;
                cmd.Parameters.Add("p_SuccessRecords", OracleDbType.Int32).Value = successRecords;
                cmd.Parameters.Add("p_FailedRecords", OracleDbType.Int32).Value = failedRecords;
                cmd.Parameters.Add("p_FailedFilePath", OracleDbType.Varchar2).Value = errorFilePath;
                cmd.Parameters.Add("p_ImportId", OracleDbType.Int32).Value = importId;
                ClsOracleDataBase.ExecuteNonQuery("UpdateUpload_AEOANDIEC_PayeeErrorDetails", cmd);
            }
            catch (Exception e)
            {
                CommanCls.logerrors("ImportOracBAL", "UpdateErrorImportDetails", e);
                throw;
            }
        }

        /// <summary>
        /// Writes the same five values to UpdateUpload_AdminExpense_PayeeErrorDetails. Errors are
        /// logged under UpdateErrorImportDetails and rethrown with a bare throw.
        /// </summary>
        public void UpdateAdminExpenseErrorImportDetails(int totalRecords, int successRecords, int failedRecords, string errorFilePath, int importId)
        {
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_TotalRecords", OracleDbType.Int32).Value = totalRecords;
                cmd.Parameters.Add("p_SuccessRecords", OracleDbType.Int32).Value = successRecords;
                cmd.Parameters.Add("p_FailedRecords", OracleDbType.Int32).Value = failedRecords;
                cmd.Parameters.Add("p_FailedFilePath", OracleDbType.Varchar2).Value = errorFilePath;
                cmd.Parameters.Add("p_ImportId", OracleDbType.Int32).Value = importId;
                ClsOracleDataBase.ExecuteNonQuery("UpdateUpload_AdminExpense_PayeeErrorDetails", cmd);
            }
            catch (Exception e)
            {
                CommanCls.logerrors("ImportOracBAL", "UpdateErrorImportDetails", e);
                throw;
            }
        }

        /// <summary>
        /// Looks up rows from GETSFTPDETAILSFORDSC by a module key and a module name, both bound as
        /// text. Errors are logged and rethrown, so an empty table means the procedure found no
        /// matching rows.
        /// </summary>
        public DataTable getSftpDetails(string modulePrimaryKey,string masterName)
        {
            DataTable dt = new DataTable();

            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_modulePrimaryKey", OracleDbType.Varchar2).Value = modulePrimaryKey;
                cmd.Parameters.Add("p_modulename", OracleDbType.Varchar2).Value = masterName;
                dt =ClsOracleDataBase.GetDataTable("GETSFTPDETAILSFORDSC", cmd); 

            }
            catch (Exception e)
            {
                CommanCls.logerrors("ImportOracBAL", "getSftpDetails", e);
                throw;
            }
            return dt;
        }
        
          /// <summary>
          /// Inserts an import header for a payment file inside the caller's transaction and
          /// returns its new id. Every scheme, limit, work order, ULB and balance value is bound as
          /// Varchar2 text exactly as given, so any conversion happens in the procedure. Unlike
          /// most inserts here, a failure is logged but not rethrown, so the caller gets 0 and its
          /// transaction is left to the caller to commit or roll back.
          /// </summary>
          public int InsertImportDataPayments(string fileName, string ImportedBy, string masterName, string accountId, string schemeId, string subSchemeId, string payeeType, string schemeLimit, string workOrderId, string ulbid, string childId, string workOrderLimit, string SHGReserve, string isSHGapplicable, string currentBalance, OracleConnection conn, OracleTransaction tran)
          {
               int currentId = 0;
               clsEncr _clsEncr = new clsEncr();
               string _fileName = _clsEncr.DecryptStringAES(fileName);
               string _ImportedBy = _clsEncr.DecryptStringAES(ImportedBy);
               // This file name is not passed through EnsurePlainFileName. The originalFileName
               // rule below still needs at least one underscore, as in InsertImportData.
               string[] arr1 = _fileName.Split('_');
               string ext = System.IO.Path.GetExtension(_fileName);

               if (_fileName != "")
               {
                    try
                    {
                         string originalFileName = arr1[0] + "_" + arr1[1] + ext;
                         cmd = new OracleCommand();
                         cmd.Parameters.Add("v_FileName", OracleDbType.Varchar2).Value = _fileName;
                         cmd.Parameters.Add("v_ImportedBy", OracleDbType.Int32).Value = Convert.ToInt32(_ImportedBy);
                         cmd.Parameters.Add("v_originalFileName", OracleDbType.Varchar2).Value = originalFileName;
                         cmd.Parameters.Add("v_masterName", OracleDbType.Varchar2).Value = masterName;
                         cmd.Parameters.Add("v_AccountId", OracleDbType.Varchar2).Value = accountId;
                         cmd.Parameters.Add("v_SchemeId", OracleDbType.Varchar2).Value = schemeId;
                         cmd.Parameters.Add("v_SubSchemeId", OracleDbType.Varchar2).Value = subSchemeId;
                         cmd.Parameters.Add("v_PayeeType", OracleDbType.Varchar2).Value = payeeType;
                         cmd.Parameters.Add("v_schemeLimit", OracleDbType.Varchar2).Value = schemeLimit;
                         cmd.Parameters.Add("v_workOrderId", OracleDbType.Varchar2).Value = workOrderId;
                         cmd.Parameters.Add("v_ulbIds", OracleDbType.Varchar2).Value = ulbid;
                         cmd.Parameters.Add("v_childIds", OracleDbType.Varchar2).Value = childId;
                         cmd.Parameters.Add("v_workOrderLimit", OracleDbType.Varchar2).Value = workOrderLimit;
                         cmd.Parameters.Add("v_SHGReserve", OracleDbType.Varchar2).Value = SHGReserve;
                         cmd.Parameters.Add("v_isSHGapplicable", OracleDbType.Varchar2).Value = isSHGapplicable;
                         cmd.Parameters.Add("v_currentBalance", OracleDbType.Varchar2).Value = currentBalance;
                         cmd.Parameters.Add("v_ImportID", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                         // GetTransactionDataTable returns a single table, so the id is read from
                         // ds.Rows[0] rather than from a DataSet's first table.
                         DataTable ds = ClsOracleDataBase.GetTransactionDataTable("UDPInsertImportDetails", cmd, conn, tran);
                         currentId = Convert.ToInt32(ds.Rows[0]["currentId"]);
                    }
                    catch (Exception e)
                    {
                         // The exception is logged and swallowed. A bad name, a non-numeric
                         // importer id or an empty result all end in a return value of 0.
                         CommanCls.logerrors("ImportOracBAL", "InsertImportDataPayments", e);
                    }
               }

               return currentId;
          }

          /// <summary>
          /// Calls RejectPaymentRecordSingle for one record id. pid is bound as a string to an
          /// Int32 parameter, so text that is not a number only fails when the command runs, and
          /// that failure is logged and rethrown.
          /// </summary>
          public DataTable RejectPaymentRecordSingle(string pid)
          {
               DataTable dt = new DataTable();
               try
               {
                    CommanCls.informationLog("ImportOracBAL", "RejectPaymentRecordSingle", "Function Start for Reject Single payment by pid", "Step 2");
                    cmd = new OracleCommand();
                    cmd.Parameters.Add("p_pid", OracleDbType.Int32).Value = pid;

                    CommanCls.informationLog("ImportOracBAL", "RejectPaymentRecordSingle", "SP RejectPaymentRecordSingle Exe", "Step 3");
                    dt = ClsOracleDataBase.GetDataTable("RejectPaymentRecordSingle", cmd);
               }
               catch (System.Exception e)
               {
                    CommanCls.logerrors("ImportOracBAL", "RejectPaymentRecordSingle", e);
                    throw;
               }
               CommanCls.informationLog("ImportOracBAL", "RejectPaymentRecordSingle", "Function End for Reject Single payment by pid", "Step 4 End");
               return dt;
          }

          /// <summary>
          /// Registers an uploaded Excel file and then processes it: the sheet is staged,
          /// validated, and the file is moved to the archive or error folder. It returns the new
          /// import id, or 0 when the name is empty. errorMessage is set from the first cell of the
          /// validation result when that result has rows; otherwise the caller's value is left as
          /// it was.
          /// </summary>
          public int InsertImportDataFileUpload(string fileName, string ImportedBy, string masterName, string customerid, string SchemeId, string BillId, int repaireFile, ref string errorMessage)
        {

            int currentId = 0;
            string customerId = ""; string schemeId = ""; string billId = "";
            string downloadFolderPath = "";
            clsEncr _clsEncr = new clsEncr();
            string _fileName = _clsEncr.DecryptStringAES(fileName);
            // The optional ids are handled as in InsertImportData: each one is decrypted when
            // present and left null otherwise.
            customerId = customerid != null ? _clsEncr.DecryptStringAES(customerid) : null; ; schemeId = SchemeId != null ? _clsEncr.DecryptStringAES(SchemeId) : null; ; billId = BillId != null ? _clsEncr.DecryptStringAES(BillId) : null; ;
            if (masterName == "FileUpload")
            {
                string FolderPath = System.Configuration.ConfigurationManager.AppSettings["MiscellaneousFiles"].ToString();
                downloadFolderPath = FolderPath + _fileName;
            }

            string _ImportedBy = _clsEncr.DecryptStringAES(ImportedBy);
            string[] arr1 = _fileName.Split('_');
            string ext = System.IO.Path.GetExtension(_fileName);
          
            if (_fileName != "")
            {
                try
                {
                    CommanCls.informationLog("ImportOracBAL", "", "", "Step 1");
                    // The name check runs before the same name is joined with
                    // ProcessingSourceFolder, ArchivedFolder and ErrorFolder further down, so a
                    // rejected name never reaches the file system.
                    EnsurePlainFileName(_fileName);
                    string originalFileName = arr1[0] + "_" + arr1[1] + ext;
                    cmd = new OracleCommand();
                    cmd.Parameters.Add("v_FileName", OracleDbType.Varchar2).Value = _fileName;
                    cmd.Parameters.Add("v_ImportedBy", OracleDbType.Int32).Value = Convert.ToInt32(_ImportedBy);
                    cmd.Parameters.Add("v_originalFileName", OracleDbType.Varchar2).Value = originalFileName;
                    cmd.Parameters.Add("v_masterName", OracleDbType.Varchar2).Value = masterName;
                    cmd.Parameters.Add("v_ImportID", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    cmd.Parameters.Add("v_downloadFolderPath", OracleDbType.Varchar2).Value = downloadFolderPath;
                    cmd.Parameters.Add("v_CustomerId", OracleDbType.Int32).Value = customerId;
                    cmd.Parameters.Add("v_SchemeId", OracleDbType.Int32).Value = schemeId;
                    cmd.Parameters.Add("v_BillId", OracleDbType.Int32).Value = billId;

                    // This is the same procedure and parameter set as InsertImportData, so both
                    // methods create identical header rows for the same inputs.
                    DataSet ds = ClsOracleDataBase.GetDataSet("UDPInsertImportDetails", cmd); 
                    currentId = Convert.ToInt32(ds.Tables[0].Rows[0]["currentId"]);
                }
                catch (Exception e)
                {
                    CommanCls.logerrors("ImportOracBAL", "InsertImportData", e);
                    throw e;
                }
            }

            // File processing happens only after a header row exists. When the insert returned 0,
            // nothing is read or moved, and the method returns 0.
            if (currentId != 0)
            {
                // The four folder and file settings are read on each call. A missing key makes
                // ToString throw NullReferenceException here, outside the try below, so the
                // exception reaches the caller and the file stays where it is.
                string filePath = System.Configuration.ConfigurationManager.AppSettings["ProcessingSourceFolder"].ToString();
                string errorFile = System.Configuration.ConfigurationManager.AppSettings["ErrorFile"].ToString();
                string archivedFolder = System.Configuration.ConfigurationManager.AppSettings["ArchivedFolder"].ToString();
                string errorFolder = System.Configuration.ConfigurationManager.AppSettings["ErrorFolder"].ToString();
                // outputParam is dynamic because the bulk insert result is read by member name;
                // isError and message are resolved at run time, and a missing member throws
                // RuntimeBinderException.
                dynamic outputParam;
                string moduleName = "FileUpload";
                try
                {
                    // The file is opened read-only from ProcessingSourceFolder. A missing file
                    // throws FileNotFoundException, and the catch block then tries to move it to
                    // the error folder.
                    FileStream stream = File.Open(Path.Combine(filePath, _fileName), FileMode.Open, FileAccess.Read);
                    IExcelDataReader excelReader = ExcelDataReader.ExcelReaderFactory.CreateReader(stream);
                    // UseHeaderRow makes the first sheet row supply the column names instead of
                    // being loaded as data.
                    ExcelDataSetConfiguration conf = new ExcelDataSetConfiguration()
                    {
                        ConfigureDataTable = (_) => new ExcelDataTableConfiguration()
                        {
                            UseHeaderRow = true// To set First Row As Column Names  
                        }
                    };

                    DataSet result = excelReader.AsDataSet(conf);

                    // Only the first worksheet is processed. Any further sheets in the workbook
                    // are ignored.
                    DataTable table = result.Tables[0];

                    // The sheet is copied into a new table whose columns have no explicit type, so
                    // they are string columns. Every cell is stored as text, and an empty cell
                    // (DBNull) becomes "".
                    DataTable tbl = new DataTable();
                    foreach (DataColumn column in table.Columns)
                    {
                        tbl.Columns.Add(column.ColumnName);
                    }

                    foreach (DataRow row in table.Rows)
                    {
                        DataRow dtrow = tbl.NewRow();
                        foreach (DataColumn col in table.Columns)
                        {
                            dtrow[col.ColumnName] = row[col].ToString();
                        }
                        tbl.Rows.Add(dtrow);
                    }
                    tbl.AcceptChanges();
                    table = null;
                    table = tbl;

                    // The original header names are added back as a data row at index 0, so the
                    // staging table receives the headers as its first row. Columns "Name",
                    // "UCCCode", "Amount" give a first row of "Name", "UCCCode", "Amount".
                    DataRow dataRow = table.NewRow();
                    foreach (DataColumn column in table.Columns)
                    {
                        dataRow[column] = column.ColumnName;
                    }
                    table.Rows.InsertAt(dataRow, 0);
                    // Every column except UCCCode is renamed by its 1-based position, and j counts
                    // UCCCode too. For "Name", "UCCCode", "Amount" the result is "COLUMN1",
                    // "UCCCode", "COLUMN3", so the staging column names follow sheet order and do
                    // not depend on the header text.
                    int j = 0;
                    foreach (DataColumn column in table.Columns)
                    {
                        j++;
                        if (column.ColumnName != "UCCCode")
                        {
                            column.ColumnName = "COLUMN" + j.ToString();
                        }
                    }
                    table.AcceptChanges();

                   // The using block closes this connection as soon as the bulk insert returns,
                   // whether or not it succeeds.
                   using (OracleConnection conn = ClsOracleDataBase.getConnection())
                   {
                       conn.Open();
                       // The staging table name is "tblValidate" plus the module, here
                       // "tblValidateFileUpload", and every row is tagged with the new import id
                       // as text. No transaction is passed.
                       outputParam = ClsOracleDataBase.bulkInsertForUploadUsingArrBinding(table, "tblValidate" + moduleName, currentId.ToString(), conn, null, 1);
                   }
                    // The stream is closed before either File.Move below, so the file is no longer
                    // held open by this process when it is moved.
                    stream.Close();

                    // An isError of 0 means the rows were staged. Only then does the validation
                    // procedure run and the file go to the archive folder.
                    if (outputParam.isError == 0)
                    {
                        // The error file path is a plain string join: with ErrorFile "errors\",
                        // file "abc_def_1.xlsx" and id 42 it is "errors\abc_def_1.xlsx_42.txt".
                        // The setting therefore needs a trailing separator.
                        string validateErrors = errorFile + _fileName + "_" + currentId.ToString() + ".txt";
                        // Validation runs through "validateUploadFileUpload". userId and importid
                        // are passed as text, and repaireFile is passed through unchanged.
                        DataTable dtError = CallUploadSpFileUpload(moduleName, _ImportedBy, currentId.ToString(), validateErrors, repaireFile);

                        // File.Move throws IOException when a file with the same name already
                        // exists in the archive folder, which sends control to the catch block
                        // below.
                        File.Move(Path.Combine(filePath, _fileName), Path.Combine(archivedFolder, _fileName));
                        // Only the first cell of the first returned row becomes the message. A
                        // null or empty result leaves errorMessage unchanged.
                        if (dtError != null) { if (dtError.Rows.Count > 0) { errorMessage = dtError.Rows[0][0].ToString(); } }
                    }
                    else
                    {
                        File.Move(Path.Combine(filePath, _fileName), Path.Combine(errorFolder, _fileName));
                        // On a staging failure, the bulk insert's own message is stored against
                        // the import with a total count of -1. A new connection is passed, and
                        // UpdateImportData opens and closes it.
                        UpdateImportData(_fileName, _ImportedBy, outputParam.message, -1, currentId, ClsOracleDataBase.getConnection());
                    }


                }
                catch (Exception e)
                {
                    // Any failure after the header row exists, such as an unreadable sheet, a
                    // failed move or a validation error, moves the file to ErrorFolder and records
                    // e.Message with a total count of -1. The exception is logged but not
                    // rethrown, so the caller still gets the import id.
                    File.Move(Path.Combine(filePath, _fileName), Path.Combine(errorFolder, _fileName));
                    UpdateImportData(_fileName, _ImportedBy, e.Message,-1, currentId, ClsOracleDataBase.getConnection());
                    CommanCls.logerrors("ImportOracBAL", "InsertImportDataFileUpload", e);

                }

            }
            return currentId;
        }
        /// <summary>
        /// Stores a failure detail and total count for one import through UDPUpdateImportData.
        /// Exceptions are logged and not rethrown, so a failed update is silent to the caller apart
        /// from the log.
        /// </summary>
        public void UpdateImportData(string fileName, string UpdatedBy, string FailureDetail,int totalCount, int importId, OracleConnection conn, OracleTransaction tran = null)
          {
               try
               {
                    CommanCls.informationLog("AdminPayeeMasterApiController", "UpdateImportData", "Funtion Start", "Step 1");
                    cmd = new OracleCommand();
                    cmd.Parameters.Add("v_FileName", OracleDbType.Varchar2).Value = fileName;
                    cmd.Parameters.Add("v_UpdatedBy", OracleDbType.Int32).Value = Convert.ToInt32(UpdatedBy);
                    cmd.Parameters.Add("v_FailureDetail", OracleDbType.Varchar2).Value = FailureDetail;
                    cmd.Parameters.Add("v_TotalCount", OracleDbType.Int32).Value = totalCount;
                    cmd.Parameters.Add("v_ImportId", OracleDbType.Int32).Value = importId;
                    CommanCls.informationLog("AdminPayeeMasterApiController", "UpdateImportData", "SP UDPUpdateImportData", "Step 2");
                    // The method opens conn only when it is not already open, and closes it only
                    // in that case. A connection the caller opened is handed back still open, and
                    // a fresh one is closed again. If the call throws, the close line is skipped.
                    bool opened = conn.State != ConnectionState.Open;
                    if (opened) conn.Open();
                    ClsOracleDataBase.ExecuteNonQueryTransaction("UDPUpdateImportData", cmd, conn, tran);
                    if (opened) conn.Close();
               }
               catch (Exception e)
               {
                    CommanCls.logerrors("ImportOracBAL", "UpdateImportData", e);
               }
          }

        /// <summary>
        /// Does the same update as UpdateImportData but never opens or closes the connection, so
        /// conn must already be open and usable with trans. Errors are logged under
        /// UpdateImportData and swallowed.
        /// </summary>
        public void UpdateImportDataTran(string fileName, string UpdatedBy, string FailureDetail,int totalCount, int importId, OracleConnection conn, OracleTransaction trans)
        {
            try
            {
                CommanCls.informationLog("AdminPayeeMasterApiController", "UpdateImportData", "Funtion Start", "Step 1");
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_FileName", OracleDbType.Varchar2).Value = fileName;
                cmd.Parameters.Add("v_UpdatedBy", OracleDbType.Int32).Value = Convert.ToInt32(UpdatedBy);
                cmd.Parameters.Add("v_FailureDetail", OracleDbType.Varchar2).Value = FailureDetail;
                cmd.Parameters.Add("v_TotalCount", OracleDbType.Int32).Value = totalCount;
                cmd.Parameters.Add("v_ImportId", OracleDbType.Int32).Value = importId;
                CommanCls.informationLog("AdminPayeeMasterApiController", "UpdateImportData", "SP UDPUpdateImportData", "Step 2");
                ClsOracleDataBase.ExecuteNonQueryTransaction("UDPUpdateImportData", cmd, conn, trans);
            }
            catch (Exception e)
            {
                CommanCls.logerrors("ImportOracBAL", "UpdateImportData", e);
            }
        }

        /// <summary>
        /// Binds the same five values as UpdateImportData but calls
        /// AEOANDIECPAYMENTSTRACKINGUPDATEIMPORTDATA in the caller's transaction. conn must already
        /// be open, and errors are logged and swallowed.
        /// </summary>
        public void UpdateAEOANDIECPAYMENTSTRACKINGImportData(string fileName, string UpdatedBy, string FailureDetail,int totalCount, int importId, OracleConnection conn, OracleTransaction tran)
        {
            try
            {
                CommanCls.informationLog("AdminPayeeMasterApiController", "UpdateAEOANDIECPAYMENTSTRACKINGImportData", "SP UDPUpdateImportData ", "Step 1");
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_FileName", OracleDbType.Varchar2).Value = fileName;
                cmd.Parameters.Add("v_UpdatedBy", OracleDbType.Int32).Value = Convert.ToInt32(UpdatedBy);
                cmd.Parameters.Add("v_FailureDetail", OracleDbType.Varchar2).Value = FailureDetail;
                cmd.Parameters.Add("v_TotalCount", OracleDbType.Int32).Value = totalCount;
                cmd.Parameters.Add("v_ImportId", OracleDbType.Int32).Value = importId;
                CommanCls.informationLog("AdminPayeeMasterApiController", "UpdateAEOANDIECPAYMENTSTRACKINGImportData", "SP AEOANDIECPAYMENTSTRACKINGUPDATEIMPORTDATA ", "Step 2");
                ClsOracleDataBase.ExecuteNonQueryTransaction("AEOANDIECPAYMENTSTRACKINGUPDATEIMPORTDATA", cmd, conn, tran);
            }
            catch (Exception e)
            {
                CommanCls.logerrors("ImportOracBAL", "UpdateImportData", e);
            }
        }
        
        /// <summary>
        /// Records an approve or reject decision with its status, remarks and user for one import
        /// in the caller's transaction. The body contains no await, so it runs to completion before
        /// returning an already finished task of true. An exception is stored in that task and
        /// surfaces when the caller awaits it.
        /// </summary>
        public async Task<bool> updateImportDetails(string status, int importid, string approvereject, int mobileAuthentication, string RejectionRemarks,int userid,OracleConnection conn, OracleTransaction tran, bool isApprovedStageCompleted =true)
          {
              try
               {
                   CommanCls.informationLog("ImportOracBAL", "updateImportDetails", "Update the import files details", "Step 7a");
                    cmd = new OracleCommand();
                    cmd.Parameters.Add("p_status", OracleDbType.Varchar2).Value = status;
                    cmd.Parameters.Add("p_importid", OracleDbType.Int32).Value = importid;
                    cmd.Parameters.Add("p_approvereject", OracleDbType.Varchar2).Value = approvereject;
                    cmd.Parameters.Add("p_mobileAuthentication", OracleDbType.Int32).Value = mobileAuthentication;
                    cmd.Parameters.Add("p_rejectionRemark", OracleDbType.Varchar2).Value = RejectionRemarks;
                    cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = userid;
                    // The optional flag is bound as 1 for true and 0 for false. Callers that leave
                    // it out send 1.
                    cmd.Parameters.Add("p_ApprovedStageCompleted", OracleDbType.Int32).Value = isApprovedStageCompleted==true? 1 : 0;
                    CommanCls.informationLog("ImportOracBAL", "updateImportDetails", "SP updateImportDetails Exe", "Step 7b");
                    // The returned table is discarded; only whether the call throws matters here.
                    ClsOracleDataBase.GetTransactionDataTable("updateImportDetails", cmd, conn, tran);
                return true;
               }
               catch (Exception e)
               {
                    CommanCls.logerrors("ImportOracBAL", "updateImportDetails", e);
                    throw e;
               }
          }

          /// <summary>
          /// Stores a status, a file path and a message id against one import. It runs outside any
          /// caller transaction, ignores the returned DataSet, and logs and rethrows any error.
          /// </summary>
          public void updateImportDetailsPayments(string status, string mivivoXmlfilePath, int importid,string messageId)
          {
               try
               {
                    cmd = new OracleCommand();
                    cmd.Parameters.Add("p_status", OracleDbType.Varchar2).Value = status;
                    cmd.Parameters.Add("p_mivivoXmlfilePath", OracleDbType.Varchar2).Value = mivivoXmlfilePath;
                    cmd.Parameters.Add("p_importid", OracleDbType.Int32).Value = importid;
                    cmd.Parameters.Add("p_messageId", OracleDbType.Varchar2).Value = messageId;
                    DataSet ds = ClsOracleDataBase.GetDataSet("updateImportDetailsPayments", cmd);                   
               }
               catch (Exception e)
               {
                    CommanCls.logerrors("ImportOracBAL", "updateImportDetailsPayments", e);
                    throw e;
               }
          }

          /// <summary>
          /// fileid is a long and is bound as Int64, unlike the Int32 import ids elsewhere in this
          /// class. The returned DataSet is not used, and any error is logged and rethrown.
          /// </summary>
          public void updateSftpdetailsDsc(string status, long fileid)
          {
               try
               {
                    cmd = new OracleCommand();
                    cmd.Parameters.Add("p_status", OracleDbType.Varchar2).Value = status;                  
                    cmd.Parameters.Add("p_fileid", OracleDbType.Int64).Value = fileid;
                    DataSet ds = ClsOracleDataBase.GetDataSet("updateSftpdetailsDsc", cmd);
               }
               catch (Exception e)
               {
                    CommanCls.logerrors("ImportOracBAL", "updateSftpdetailsDsc", e);
                    throw e;
               }
          }

          /// <summary>
          /// Saves a download path for one import through ExecuteNonQuery. The path is stored as
          /// given, with no check on its format here.
          /// </summary>
          public void UpdateDownloadPathInImportDetailsPayments(string downloadpath, int importId)
          {
               try
               {
                    cmd = new OracleCommand();
                    cmd.Parameters.Add("p_downloadpath", OracleDbType.Varchar2).Value = downloadpath;                    
                    cmd.Parameters.Add("p_importid", OracleDbType.Int32).Value = importId;
                    ClsOracleDataBase.ExecuteNonQuery("updatepathimportdetailspayments", cmd);
               }
               catch (Exception e)
               {
                    CommanCls.logerrors("ImportOracBAL", "UpdateDownloadPathInImportDetailsPayments", e);
                    throw e;
               }
          }      

          /// <summary>
          /// Reads import rows for a file name through UDPGetImportFileDataByFileName, with a null
          /// name when none is given. Errors are logged and swallowed, so a failed call and a call
          /// with no matches both return an empty table.
          /// </summary>
          public DataTable GetImportFileData(string FileName=null)
        {
            DataTable dt = new DataTable();
            try
            {
                CommanCls.informationLog("AdminPayeeMasterApiController", "GetImportFileData", "Get Import File Data ", "Step 1");
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_fileName", OracleDbType.Varchar2).Value = FileName;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AdminPayeeMasterApiController", "GetImportFileData", "SP UDPGetImportFileDataByFileName", "Step 2");
                dt = ClsOracleDataBase.GetDataTable("UDPGetImportFileDataByFileName", cmd);


            }
            catch (Exception e)
            {
                CommanCls.logerrors("ImportOracBAL", "GetImportFileData", e);
            }
            CommanCls.informationLog("AdminPayeeMasterApiController", "GetImportFileData", "Function End", "Step 3 End");

            return dt;
        }

        /// <summary>
        /// This overload filters by decrypted user id and master type instead of by file name. A
        /// user id that does not decrypt to a number throws FormatException inside the try, which
        /// is logged and swallowed, so the caller receives an empty table.
        /// </summary>
        public DataTable GetImportFileData(string userId, string masterName)
        {
            DataTable dt = new DataTable();
            clsEncr _clsEncr = new clsEncr();
            string _userId = _clsEncr.DecryptStringAES(userId);
            try
            {
                CommanCls.informationLog("AccountMasterApiController", "GetImportFileData", "Funtion Start", "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(_userId);
                cmd.Parameters.Add("v_masterType", OracleDbType.Varchar2).Value = masterName;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AccountMasterApiController", "GetImportFileData", "SP UDPGetImportFileData", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("UDPGetImportFileData", cmd);
            }
            catch (Exception e)
            {
                CommanCls.logerrors("ImportOracBAL", "GetImportFileData", e);
            }
            CommanCls.informationLog("AccountMasterApiController", "GetImportFileData", "SP UDPGetImportFileData", "Step 4");

            return dt;
        }

        /// <summary>
        /// Pages the stored payment rows of one file. importid is a string bound to an Int32
        /// parameter, so it is converted when the command runs; the total count comes back through
        /// totalnoofrecords, and errors are rethrown.
        /// </summary>
        public DataTable GetTemplateFilePaymentData(string userId, string importid, int pageNo, int pageSize, ref int totalnoofrecords)
        {
            DataTable dt = new DataTable();
            clsEncr _clsEncr = new clsEncr();
            string _userId = _clsEncr.DecryptStringAES(userId);
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(_userId);
                cmd.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = pageNo;
                cmd.Parameters.Add("p_PageSize", OracleDbType.Int32).Value = pageSize;
                cmd.Parameters.Add("p_TotalNoOfRecords", OracleDbType.Int32).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("p_fileid", OracleDbType.Int32).Value = importid;
                dt = ClsOracleDataBase.GetDataTable("GetTemplateFilePaymentData", cmd);
                totalnoofrecords = Convert.ToInt32(cmd.Parameters["p_TotalNoOfRecords"].Value.ToString());
            }
            catch (Exception e)
            {
                CommanCls.logerrors("ImportOracBAL", "GetTemplateFilePaymentData", e);
                throw;
            }

            return dt;
        }

        /// <summary>
        /// Pages the admin-expense payee rows of one import. Here importid is converted with
        /// Convert.ToInt32 before binding, so non-numeric text throws FormatException in this
        /// method and is logged and rethrown.
        /// </summary>
        public DataTable GetFileAdminExpensePayeeData(string userId, string importid, int pageNo, int pageSize, ref int totalnoofrecords)
        {
            DataTable dt = new DataTable();
            clsEncr _clsEncr = new clsEncr();
            string _userId = _clsEncr.DecryptStringAES(userId);
            try
            {
                CommanCls.informationLog("AdminPayeeMasterApiController", "GetFileAdminExpensePayeeData", "Function Start", "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(_userId);
                cmd.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = pageNo;
                cmd.Parameters.Add("p_PageSize", OracleDbType.Int32).Value = pageSize;
                cmd.Parameters.Add("p_TotalNoOfRecords", OracleDbType.Int32).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("p_importid", OracleDbType.Int32).Value = Convert.ToInt32(importid);
                CommanCls.informationLog("AdminPayeeMasterApiController", "GetFileAdminExpensePayeeData", " SP GETTEMPLATEFILEADMINEXPENSEPAYEEDATA", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GETTEMPLATEFILEADMINEXPENSEPAYEEDATA", cmd);
                totalnoofrecords = Convert.ToInt32(cmd.Parameters["p_TotalNoOfRecords"].Value.ToString());
            }
            catch (Exception e)
            {
                CommanCls.logerrors("ImportOracBAL", "GetTemplateFilePaymentData", e);
                throw;
            }
            CommanCls.informationLog("AdminPayeeMasterApiController", "GetFileAdminExpensePayeeData", "Function End", "Step 4");
            return dt;
        }

        /// <summary>
        /// Works like GetFileAdminExpensePayeeData but calls GETTEMPLATEFILEPAYEEDATA. Its errors
        /// are logged under GetTemplateFilePaymentData.
        /// </summary>
        public DataTable GetFilePayeeData(string userId, string importid, int pageNo, int pageSize, ref int totalnoofrecords)
        {
            DataTable dt = new DataTable();
            clsEncr _clsEncr = new clsEncr();
            string _userId = _clsEncr.DecryptStringAES(userId);
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(_userId);
                cmd.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = pageNo;
                cmd.Parameters.Add("p_PageSize", OracleDbType.Int32).Value = pageSize;
                cmd.Parameters.Add("p_TotalNoOfRecords", OracleDbType.Int32).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("p_importid", OracleDbType.Int32).Value = Convert.ToInt32(importid);

                dt = ClsOracleDataBase.GetDataTable("GETTEMPLATEFILEPAYEEDATA", cmd);
                totalnoofrecords = Convert.ToInt32(cmd.Parameters["p_TotalNoOfRecords"].Value.ToString());
            }
            catch (Exception e)
            {
                CommanCls.logerrors("ImportOracBAL", "GetTemplateFilePaymentData", e);
                throw;
            }

            return dt;
        }

        /// <summary>
        /// Passes a user's decision on an admin-expense payee import to
        /// ApprovalAdminExpensePayeeFileData, with the Approval text bound unchanged, and returns
        /// whatever rows the procedure gives back.
        /// </summary>
        public DataTable ApprovalFileData(string userId, string importid, string Approval)
        {
            DataTable dt = new DataTable();
            clsEncr _clsEncr = new clsEncr();
            string _userId = _clsEncr.DecryptStringAES(userId);
            try
            {
                CommanCls.informationLog("AdminPayeeMasterApiController", "ApprovalFileData", "Function Start", "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(_userId);
                cmd.Parameters.Add("p_importid", OracleDbType.Int32).Value = Convert.ToInt32(importid);
                cmd.Parameters.Add("p_approval", OracleDbType.Varchar2).Value = Approval;
                CommanCls.informationLog("AdminPayeeMasterApiController", "ApprovalFileData", "SP ApprovalAdminExpensePayeeFileData ", "Step 3"); 
                dt = ClsOracleDataBase.GetDataTable("ApprovalAdminExpensePayeeFileData", cmd);
            }
            catch (Exception e)
            {
                CommanCls.logerrors("ImportOracBAL", "ApprovalFileData", e);
                throw;
            }
            CommanCls.informationLog("AdminPayeeMasterApiController", "ApprovalFileData", "Function End", "Step 4");

            return dt;
        }

        /// <summary>
        /// Passes the same three values as ApprovalFileData to ApprovalPayeeFileData. Its errors
        /// are logged under ApprovalFileData and rethrown.
        /// </summary>
        public DataTable ApprovalPayeeFileData(string userId, string importid, string Approval)
        {
            DataTable dt = new DataTable();
            clsEncr _clsEncr = new clsEncr();
            string _userId = _clsEncr.DecryptStringAES(userId);
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(_userId);
                cmd.Parameters.Add("p_importid", OracleDbType.Int32).Value = Convert.ToInt32(importid);
                cmd.Parameters.Add("p_approval", OracleDbType.Varchar2).Value = Approval;
                dt = ClsOracleDataBase.GetDataTable("ApprovalPayeeFileData", cmd);
            }
            catch (Exception e)
            {
                CommanCls.logerrors("ImportOracBAL", "ApprovalFileData", e);
                throw;
            }
            return dt;
        }

        /// <summary>
        /// Unlike GetTemplateFilePaymentData, p_fileid is bound as Varchar2 and added before the
        /// total-count output parameter. The report procedure therefore receives the import id as
        /// text.
        /// </summary>
        public DataTable GetTemplateFilePaymentDataReport(string userId, string importid, int pageNo, int pageSize, ref int totalnoofrecords)
        {
            DataTable dt = new DataTable();
            clsEncr _clsEncr = new clsEncr();
            string _userId = _clsEncr.DecryptStringAES(userId);
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(_userId);
                cmd.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = pageNo;
                cmd.Parameters.Add("p_PageSize", OracleDbType.Int32).Value = pageSize;
                cmd.Parameters.Add("p_fileid", OracleDbType.Varchar2).Value = importid;
                cmd.Parameters.Add("p_TotalNoOfRecords", OracleDbType.Int32).Direction = ParameterDirection.Output;

                dt = ClsOracleDataBase.GetDataTable("GetTemplateFilePaymentDataReport", cmd);
                totalnoofrecords = Convert.ToInt32(cmd.Parameters["p_TotalNoOfRecords"].Value.ToString());
            }
            catch (Exception e)
            {
                CommanCls.logerrors("ImportOracBAL", "GetTemplateFilePaymentDataReport", e);
                throw;
            }

            return dt;
        }
        /// <summary>
        /// Pages the FileUpload imports of a user. Errors are logged and swallowed: the caller gets
        /// an empty table, and TotalNoOfRecords keeps the value it had before the call.
        /// </summary>
        public DataTable GetImportFileDataFileUpload(string userId, int pageNo, int pageSize, ref int TotalNoOfRecords)
        {
            DataTable dt = new DataTable();
            clsEncr _clsEncr = new clsEncr();
            string _userId = _clsEncr.DecryptStringAES(userId);
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(_userId);
                cmd.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = pageNo;
                cmd.Parameters.Add("p_PageSize", OracleDbType.Int32).Value = pageSize;
                cmd.Parameters.Add("p_TotalNoOfRecords", OracleDbType.Int32).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("UDPGETIMPORTFILEDATAFileUpload", cmd);
                TotalNoOfRecords = Convert.ToInt32(cmd.Parameters["p_TotalNoOfRecords"].Value.ToString());
            }
            catch (Exception e)
            {
                CommanCls.logerrors("ImportOracBAL", "GetImportFileDataFileUpload", e);
            }
            return dt;
        }

        /// <summary>
        /// Looks up upload history through showFileUploadHistory by file name and user name, both
        /// bound as text. Errors are logged and rethrown.
        /// </summary>
        public DataTable showhistory(string filename,string username)
        {
            DataTable dt = new DataTable();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_filename", OracleDbType.Varchar2).Value = filename;
                cmd.Parameters.Add("p_username", OracleDbType.Varchar2).Value = username;
                dt = ClsOracleDataBase.GetDataTable("showFileUploadHistory", cmd);
            }
            catch (Exception e)
            {
                CommanCls.logerrors("ImportOracBAL", "showhistory", e);
                throw;
            }
            return dt;
        }
        /// <summary>
        /// Returns the formatted export rows of one import. Errors are logged and swallowed, so a
        /// failed call returns an empty table just like an import with no rows.
        /// </summary>
        public DataTable ExportFormatted(int importId)
        {
            DataTable dt = new DataTable();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_importId", OracleDbType.Int32).Value = importId;
                dt = ClsOracleDataBase.GetDataTable("GETFormattedExportInFileUpload", cmd);
            }
            catch (Exception e)
            {
                CommanCls.logerrors("ImportOracBAL", "ExportFormatted", e);
            }
            return dt;
        }
        
        
          /// <summary>
          /// Returns the rows of one import that failed upload validation. Like ExportFormatted, it
          /// swallows errors and returns an empty table on failure.
          /// </summary>
          public DataTable DownloadUploadErrorRecord(int importId)
        {
            DataTable dt = new DataTable();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_importId", OracleDbType.Int32).Value = importId;
                dt = ClsOracleDataBase.GetDataTable("GETUploadErrorRecordInFileUpload", cmd);
            }
            catch (Exception e)
            {
                CommanCls.logerrors("ImportOracBAL", "DownloadUploadErrorRecord", e);
            }
            return dt;
        }
        /// <summary>
        /// Returns the rows of one import that passed upload validation. Unlike
        /// DownloadUploadErrorRecord, this method rethrows errors after logging them, so an empty
        /// table here means no rows matched.
        /// </summary>
        public DataTable DownloadUploadSuccesRecord(int importId)
        {
            DataTable dt = new DataTable();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_importId", OracleDbType.Int32).Value = importId;
                dt = ClsOracleDataBase.GetDataTable("GETUploadSuccessRecordInFileUpload", cmd);
            }
            catch (Exception e)
            {
                CommanCls.logerrors("ImportOracBAL", "DownloadUploadSuccesRecord", e);
                throw e;
            }
            return dt;
        }
        /// <summary>
        /// Returns the rows of one import that ran successfully through
        /// GETExecutionSuccessRecordInFileUpload. Errors are logged and rethrown.
        /// </summary>
        public DataTable downloadExecutionSuccessRecords(int importId)
        {
            DataTable dt = new DataTable();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_importId", OracleDbType.Int32).Value = importId;
                dt = ClsOracleDataBase.GetDataTable("GETExecutionSuccessRecordInFileUpload", cmd);
            }
            catch (Exception e)
            {
                CommanCls.logerrors("ImportOracBAL", "downloadExecutionSuccessRecords", e);
                throw e;

            }
            return dt;
        }
        /// <summary>
        /// Returns the rows of one import that failed during execution. Errors are logged and
        /// rethrown, as in downloadExecutionSuccessRecords.
        /// </summary>
        public DataTable downloadExecutionErrorRecords(int importId)
        {
            DataTable dt = new DataTable();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_importId", OracleDbType.Int32).Value = importId;
                dt = ClsOracleDataBase.GetDataTable("GETExecutionErrorRecordInFileUpload", cmd);
            }
            catch (Exception e)
            {
                CommanCls.logerrors("ImportOracBAL", "downloadExecutionErrorRecords", e);
                throw e;

            }
            return dt;
        }

        /// <summary>
        /// Runs the validation procedure for a module inside the caller's transaction and returns
        /// its result table. The procedure name is built from the module name, so "Payments" calls
        /// "validateUploadPayments". userId and importid must be numeric text, because
        /// Convert.ToInt32 throws on anything else.
        /// </summary>
        public DataTable CallUploadSp(string moduleName, string userId, string importid,  
               string errorFileName,OracleConnection conn, OracleTransaction trans = null,int ulbId=0, int childId=0)
          {
               try
               {
                    cmd = new OracleCommand();
                    cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(userId);
                    cmd.Parameters.Add("p_importId", OracleDbType.Int32).Value = Convert.ToInt32(importid);
                    cmd.Parameters.Add("p_errorFileName", OracleDbType.Varchar2).Value = errorFileName;
                    // Only the "Payments" and "AEOANDIECPAYMENTSTRACKING" modules get the two ULB
                    // parameters. For any other module they are left off, even when non-zero
                    // values are passed.
                    if (moduleName == "Payments" ||
                         moduleName == "AEOANDIECPAYMENTSTRACKING") {
                        cmd.Parameters.Add("p_ulbId", OracleDbType.Int32).Value = ulbId;
                        cmd.Parameters.Add("p_childulbId", OracleDbType.Int32).Value = childId;
                    }
                    return ClsOracleDataBase.GetTransactionDataTable("validateUpload" + moduleName, cmd,conn,trans);
               }
               catch (Exception e)
               {
                    CommanCls.logerrors("ImportOracBAL", "CallUploadSp", e);
                    throw e;
               }
          }

        /// <summary>
        /// Runs "validateUpload" plus the module name outside any transaction. userId and importid
        /// are bound as strings to Int32 parameters and converted when the command runs.
        /// </summary>
        public DataTable CallUploadSpFileUpload(string moduleName, string userId, string importid, 
                                                 string errorFileName, int repaireFile)
        {
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = userId;
                cmd.Parameters.Add("p_importId", OracleDbType.Int32).Value = importid;
                cmd.Parameters.Add("p_errorFileName", OracleDbType.Varchar2).Value = errorFileName;
                cmd.Parameters.Add("p_repaireFile", OracleDbType.Int32).Value = repaireFile;
                // The payment type is fixed to "SHG" for every call, whatever the module.
                cmd.Parameters.Add("p_paymentType", OracleDbType.Varchar2).Value = "SHG";
                return ClsOracleDataBase.GetDataTable("validateUpload" + moduleName, cmd);
            }
            catch (Exception e)
            {
                CommanCls.logerrors("ImportOracBAL", "CallUploadSpFileUpload", e);
                throw e;
            }
        }

        /// <summary>
        /// Works like updateImportDetailsPayments but calls updateImportDetailsVendorPayments. The
        /// returned DataSet is not used, and any error is logged and rethrown.
        /// </summary>
        public void updateImportDetailsVendorPayments(string status, string mivivoXmlfilePath, int importid, string messageId)
          {
               try
               {
                    cmd = new OracleCommand();
                    cmd.Parameters.Add("p_status", OracleDbType.Varchar2).Value = status;
                    cmd.Parameters.Add("p_mivivoXmlfilePath", OracleDbType.Varchar2).Value = mivivoXmlfilePath;
                    cmd.Parameters.Add("p_importid", OracleDbType.Int32).Value = importid;
                    cmd.Parameters.Add("p_messageId", OracleDbType.Varchar2).Value = messageId;
                    DataSet ds = ClsOracleDataBase.GetDataSet("updateImportDetailsVendorPayments", cmd);
               }
               catch (Exception e)
               {
                    CommanCls.logerrors("ImportOracBAL", "updateImportDetailsVendorPayments", e);
                    throw e;
               }
          }

          /// <summary>
          /// Pages the vendor payment rows of one import. importid is bound as text to an Int32
          /// parameter, and the total count comes back through totalnoofrecords.
          /// </summary>
          public DataTable GetTemplateFileVendorPaymentData(string userId, string importid, int pageNo, int pageSize, ref int totalnoofrecords)
          {
               DataTable dt = new DataTable();
               clsEncr _clsEncr = new clsEncr();
               string _userId = _clsEncr.DecryptStringAES(userId);
               try
               {
                    cmd = new OracleCommand();
                    cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(_userId);
                    cmd.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = pageNo;
                    cmd.Parameters.Add("p_PageSize", OracleDbType.Int32).Value = pageSize;
                    cmd.Parameters.Add("p_TotalNoOfRecords", OracleDbType.Int32).Direction = ParameterDirection.Output;
                    cmd.Parameters.Add("p_importid", OracleDbType.Int32).Value = importid;
                    dt = ClsOracleDataBase.GetDataTable("GetTemplateFileVendorPaymentData", cmd);
                    totalnoofrecords = Convert.ToInt32(cmd.Parameters["p_TotalNoOfRecords"].Value.ToString());
               }
               catch (Exception e)
               {
                    CommanCls.logerrors("ImportOracBAL", "GetTemplateFileVendorPaymentData", e);
                    throw e;
               }

               return dt;
          }       

          /// <summary>
          /// Inserts a vendor payment import header and returns its new id, or 0 for an empty name.
          /// It uses the same originalFileName rule as the other inserts, so a name without an
          /// underscore throws and is rethrown after logging.
          /// </summary>
          public int InsertImportDataVendorPayments(string fileName, string ImportedBy, string masterName)
          {
               int currentId = 0;
               clsEncr _clsEncr = new clsEncr();
               string _fileName = _clsEncr.DecryptStringAES(fileName);
               string _ImportedBy = _clsEncr.DecryptStringAES(ImportedBy);
               string[] arr1 = _fileName.Split('_');
               string ext = System.IO.Path.GetExtension(_fileName);

               if (_fileName != "")
               {
                    try
                    {
                         string originalFileName = arr1[0] + "_" + arr1[1] + ext;
                         cmd = new OracleCommand();
                         cmd.Parameters.Add("v_FileName", OracleDbType.Varchar2).Value = _fileName;
                         cmd.Parameters.Add("v_ImportedBy", OracleDbType.Int32).Value = Convert.ToInt32(_ImportedBy);
                         cmd.Parameters.Add("v_originalFileName", OracleDbType.Varchar2).Value = originalFileName;
                         cmd.Parameters.Add("v_masterName", OracleDbType.Varchar2).Value = masterName;                         
                         cmd.Parameters.Add("v_ImportID", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                         DataSet ds = ClsOracleDataBase.GetDataSet("UDPInsertimportdetailsVendorPayments", cmd);
                         currentId = Convert.ToInt32(ds.Tables[0].Rows[0]["currentId"]);
                    }
                    catch (Exception e)
                    {
                         CommanCls.logerrors("ImportOracBAL", "InsertImportDataVendorPayments", e);
                         throw e;
                    }
               }

               return currentId;
          }

          /// <summary>
          /// Pages vendor payment imports for a user outside any transaction. An importid of 0
          /// leaves the p_importid filter off, and masterName is not bound.
          /// </summary>
          public DataTable GetImportFileDataVendorPayments(string userId, string masterName, int pageNo, int pageSize, ref int totalnoofrecords, int importid)
          {
               DataTable dt = new DataTable();
               clsEncr _clsEncr = new clsEncr();
               string _userId = _clsEncr.DecryptStringAES(userId);
               try
               {
                    cmd = new OracleCommand();
                    cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(_userId);
                    cmd.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = pageNo;
                    cmd.Parameters.Add("p_PageSize", OracleDbType.Int32).Value = pageSize;
                    cmd.Parameters.Add("p_TotalNoOfRecords", OracleDbType.Int32).Direction = ParameterDirection.Output;
                    if (importid != 0)
                    {
                         cmd.Parameters.Add("p_importid", OracleDbType.Int32).Value = importid;
                    }
                    dt = ClsOracleDataBase.GetDataTable("UDPGetImportFileDataVendorPayments", cmd);
                    totalnoofrecords = Convert.ToInt32(cmd.Parameters["p_TotalNoOfRecords"].Value.ToString());
               }
               catch (Exception e)
               {
                    CommanCls.logerrors("ImportOracBAL", "GetImportFileDataVendorPayments", e);
                    throw e;
               }
               return dt;
          }

          /// <summary>
          /// Inserts an admin-expense payment header with the SNA account id and limit as text,
          /// inside the caller's transaction, and returns the new id from the first row.
          /// </summary>
          public int InsertImportDataAdminExpensePayments(string fileName, string ImportedBy, string masterName, string SNAAccountId, string SNAAccountLimit, OracleConnection conn, OracleTransaction trans)
          {
               int currentId = 0;
               clsEncr _clsEncr = new clsEncr();
               string _fileName = _clsEncr.DecryptStringAES(fileName);
               string _ImportedBy = _clsEncr.DecryptStringAES(ImportedBy);
               string[] arr1 = _fileName.Split('_');
               string ext = System.IO.Path.GetExtension(_fileName);

               if (_fileName != "")
               {
                    try
                    {
                         string originalFileName = arr1[0] + "_" + arr1[1] + ext;
                         cmd = new OracleCommand();
                         cmd.Parameters.Add("v_FileName", OracleDbType.Varchar2).Value = _fileName;
                         cmd.Parameters.Add("v_ImportedBy", OracleDbType.Int32).Value = Convert.ToInt32(_ImportedBy);
                         cmd.Parameters.Add("v_originalFileName", OracleDbType.Varchar2).Value = originalFileName;
                         cmd.Parameters.Add("v_masterName", OracleDbType.Varchar2).Value = masterName;
                         cmd.Parameters.Add("v_SNAAccountId", OracleDbType.Varchar2).Value = SNAAccountId;
                         cmd.Parameters.Add("v_SNAAccountLimit", OracleDbType.Varchar2).Value = SNAAccountLimit;
                         cmd.Parameters.Add("v_ImportID", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                         DataTable ds = ClsOracleDataBase.GetTransactionDataTable("ADMINEXPENSEPAYMENTINSERTIMPORTDETAILS", cmd, conn, trans);
                         currentId = Convert.ToInt32(ds.Rows[0]["currentId"]);
                    }
                    catch (Exception e)
                    {
                         // On failure only the stack trace is written, through informationLog
                         // rather than logerrors, before the exception is rethrown to the caller,
                         // who still owns the transaction.
                         CommanCls.informationLog("AdminPayeeMasterApiController", "ADMINEXPENSEPAYMENTINSERTIMPORTDETAILS", "Error", e.StackTrace);
                         throw;
                    }
               }

               return currentId;
          }

          /// <summary>
          /// Inserts an AEO and IEC payment header in the caller's transaction, with the ULB
          /// account, ULB ids and child ids bound as text, and returns the new id. Errors are
          /// traced with informationLog and rethrown.
          /// </summary>
          public int InsertImportDataAEOandIECPayments(string fileName, string ImportedBy, string masterName, string ULBAccountId, string ulbid,string childId, OracleConnection conn, OracleTransaction tran)
          {
               int currentId = 0;
               clsEncr _clsEncr = new clsEncr();
               string _fileName = _clsEncr.DecryptStringAES(fileName);
               string _ImportedBy = _clsEncr.DecryptStringAES(ImportedBy);
               string[] arr1 = _fileName.Split('_');
               string ext = System.IO.Path.GetExtension(_fileName);

               if (_fileName != "")
               {
                    try
                    {
                         string originalFileName = arr1[0] + "_" + arr1[1] + ext;
                         cmd = new OracleCommand();
                         cmd.Parameters.Add("v_FileName", OracleDbType.Varchar2).Value = _fileName;
                         cmd.Parameters.Add("v_ImportedBy", OracleDbType.Int32).Value = Convert.ToInt32(_ImportedBy);
                         cmd.Parameters.Add("v_originalFileName", OracleDbType.Varchar2).Value = originalFileName;
                         cmd.Parameters.Add("v_masterName", OracleDbType.Varchar2).Value = masterName;
                         cmd.Parameters.Add("v_ULBAccountId", OracleDbType.Varchar2).Value = ULBAccountId;
                         cmd.Parameters.Add("v_ulbIds", OracleDbType.Varchar2).Value = ulbid;
                         cmd.Parameters.Add("v_childIds", OracleDbType.Varchar2).Value = childId;

                         cmd.Parameters.Add("v_ImportID", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                         DataTable ds = ClsOracleDataBase.GetTransactionDataTable("AEOANDIECPAYMENTSTRACKINGINSERTIMPORTDETAILS", cmd, conn, tran);
                         currentId = Convert.ToInt32(ds.Rows[0]["currentId"]);
                    }
                    catch (Exception e)
                    {
                         CommanCls.informationLog("AdminPayeeMasterApiController", "AEOANDIECPAYMENTSTRACKINGINSERTIMPORTDETAILS", "Error", e.StackTrace);
                         throw;
                    }
               }

               return currentId;
          }

          /// <summary>
          /// Inserts an admin-expense payee header outside any transaction and reads the id from
          /// the first table of the returned DataSet. Errors are traced with their stack trace and
          /// rethrown.
          /// </summary>
          public int InsertImportDataAdminExpensePayee(string fileName, string ImportedBy, string masterName)
          {
               int currentId = 0;
               clsEncr _clsEncr = new clsEncr();
               string _fileName = _clsEncr.DecryptStringAES(fileName);
               string _ImportedBy = _clsEncr.DecryptStringAES(ImportedBy);
               string[] arr1 = _fileName.Split('_');
               string ext = System.IO.Path.GetExtension(_fileName);

               if (_fileName != "")
               {
                    try
                    {
                         CommanCls.informationLog("AdminPayeeMasterApiController", "InsertImportDataAdminExpensePayee", "Paramater declarations", "Step 2");
                         string originalFileName = arr1[0] + "_" + arr1[1] + ext;
                         cmd = new OracleCommand();
                         cmd.Parameters.Add("v_FileName", OracleDbType.Varchar2).Value = _fileName;
                         cmd.Parameters.Add("v_ImportedBy", OracleDbType.Int32).Value = Convert.ToInt32(_ImportedBy);
                         cmd.Parameters.Add("v_originalFileName", OracleDbType.Varchar2).Value = originalFileName;
                         cmd.Parameters.Add("v_masterName", OracleDbType.Varchar2).Value = masterName;
                         cmd.Parameters.Add("v_ImportID", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                         CommanCls.informationLog("AdminPayeeMasterApiController", "InsertImportDataAdminExpensePayee", "SP ADMINEXPENSEPAYEEINSERTIMPORTDETAILS", "Step 3");
                         DataSet ds = ClsOracleDataBase.GetDataSet("ADMINEXPENSEPAYEEINSERTIMPORTDETAILS", cmd);
                         currentId = Convert.ToInt32(ds.Tables[0].Rows[0]["currentId"]);
                    }
                    catch (Exception e)
                    {
                         CommanCls.informationLog("AdminPayeeMasterApiController", "InsertImportDataAdminExpensePayee", "Error", e.StackTrace);
                         throw;
                    }
               }
               CommanCls.informationLog("AdminPayeeMasterApiController", "InsertImportDataAdminExpensePayee", "Funtion End", "Step 4");
               return currentId;
          }

          /// <summary>
          /// Inserts a payee import header with its payee type. Its catch block is empty, so any
          /// failure, from a short file name to a procedure error, returns 0 with nothing logged.
          /// </summary>
          public int InsertImportDataPayee(string fileName, string ImportedBy, string masterName,string payeeType)
          {
               int currentId = 0;
               clsEncr _clsEncr = new clsEncr();
               string _fileName = _clsEncr.DecryptStringAES(fileName);
               string _ImportedBy = _clsEncr.DecryptStringAES(ImportedBy);
               string[] arr1 = _fileName.Split('_');
               string ext = System.IO.Path.GetExtension(_fileName);

               if (_fileName != "")
               {
                    try
                    {
                         string originalFileName = arr1[0] + "_" + arr1[1] + ext;
                         cmd = new OracleCommand();
                         cmd.Parameters.Add("v_FileName", OracleDbType.Varchar2).Value = _fileName;
                         cmd.Parameters.Add("v_ImportedBy", OracleDbType.Int32).Value = Convert.ToInt32(_ImportedBy);
                         cmd.Parameters.Add("v_originalFileName", OracleDbType.Varchar2).Value = originalFileName;
                         cmd.Parameters.Add("v_masterName", OracleDbType.Varchar2).Value = masterName;
                         cmd.Parameters.Add("v_payeeType", OracleDbType.Varchar2).Value = payeeType;
                         cmd.Parameters.Add("v_ImportID", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                         DataSet ds = ClsOracleDataBase.GetDataSet("PAYEEINSERTIMPORTDETAILS", cmd);
                         currentId = Convert.ToInt32(ds.Tables[0].Rows[0]["currentId"]);
                    }
                    catch (Exception)
                    {

                    }
               }

               // A result of 0 comes from an empty file name or from any caught failure, and the
               // caller cannot tell which.
               return currentId;
          }
     }
}
