/*
 * Runs the bulk payment upload workflow behind several HTTP endpoints. GetAndInsertImportFileData
 * records an import when a workflow is configured for the user. It loads the uploaded spreadsheet
 * into a staging table, calls CallUploadSp and moves the file to an archive or error folder. It
 * then returns one page of imported records with per-user approval flags. ApproveRejectFile
 * advances the workflow for one import and, once the last stage approves, runs
 * SendToQueueFileRecords inside the same Oracle transaction. UploadPaymentsFromService checks the
 * column names a service sends, then passes its rows to a procedure as XML.
 */
using LMSBankApi.DAL;
using LMSBankApi.OracleServices;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using LMSBankApi.Services;
using System.IO;
using Oracle.ManagedDataAccess.Client;
using System.Data;
using System.Text;
using System.Threading.Tasks;
using ExcelDataReader;
using AuthorizeAttribute = System.Web.Http.AuthorizeAttribute;
using System.Security.Cryptography.X509Certificates;

namespace LMSBankApi.Controllers
{
    public partial class PaymentsApiController : ApiController
    {
        #region GetImportFileData
        /// <summary>
        /// Every argument except fileName, ulbid, childId and MobileAuthentication is decrypted
        /// with DecryptStringAES. A value that fails to decrypt becomes "keyError" rather than
        /// throwing. fileName is decrypted only later, once an import exists. Any exception outside
        /// the inner file-processing catch rolls back the whole transaction and is rethrown to the
        /// caller.
        /// </summary>
        [Route("GetAndInsertImportFileData")]
        [HttpPost]
        public IHttpActionResult GetAndInsertImportFileData( string userId, string fileName, int pageNo, string accountId, string schemeId, string subSchemeId, string payeeType, string schemeLimit, string workOrderId, string ulbid, string childId, string workOrderLimit, string SHGReserve, string isSHGapplicable, string currentBalance, string MobileAuthentication = "0")
        {
            // One connection and transaction are shared by the insert, staging load, validation
            // call, status updates and listing, so they commit or roll back together. The finally
            // block closes the connection on every path.
            using (OracleConnection conn = new OracleConnection(ClsOracleDataBase.getConnectionString()))
            {
                conn.Open();
                OracleTransaction tran = conn.BeginTransaction();
                try
                {
                    List<approveRejectWorkflow> fields = new List<approveRejectWorkflow>();
                    clsEncr c = new clsEncr();
                    int pageSize = 5;
                    string moduleName = "Upload Payments";
                    ImportOracBAL imp = new ImportOracBAL();
                    string Userid = c.DecryptStringAES(userId);

                    approveRejectWorkflow app = new approveRejectWorkflow();
                    app.moduleName = "Upload Payments";
                    app.userId = Convert.ToInt32(Userid);
                    fields.Add(app);
                    // Any row returned for the "Upload Payments" module and this user sets the
                    // flag to 1. With no row, no import is inserted, importID stays 0 and the
                    // method only returns the existing listing.
                    DataTable dtMakerCheckerFlag = getApproveRejectWorkflow(fields, "get", conn, tran);
                    int makerCheckerFlag = (dtMakerCheckerFlag.Rows.Count == 0) ? 0 : 1;

                    accountId = c.DecryptStringAES(accountId);
                    schemeId = c.DecryptStringAES(schemeId);
                    subSchemeId = c.DecryptStringAES(subSchemeId);
                    payeeType = c.DecryptStringAES(payeeType);
                    schemeLimit = c.DecryptStringAES(schemeLimit);
                    workOrderId = c.DecryptStringAES(workOrderId);
                    // The literal "undefined" is turned into null, which DecryptStringAES returns
                    // unchanged, so the work order limit reaches the insert as null.
                    workOrderLimit = c.DecryptStringAES(workOrderLimit == "undefined" ? null : workOrderLimit);
                    SHGReserve = c.DecryptStringAES(SHGReserve);
                    isSHGapplicable = c.DecryptStringAES(isSHGapplicable);
                    currentBalance = c.DecryptStringAES(currentBalance);

                    //Insert Payments data
                    bool errorImportRecords = false;
                    // The still-encrypted userId and fileName are passed here. A result of 0 skips
                    // all file processing below.
                    int importID = (makerCheckerFlag == 1)? imp.InsertImportDataPayments(fileName, userId, moduleName, accountId, schemeId, subSchemeId, payeeType, schemeLimit, workOrderId, ulbid, childId, workOrderLimit, SHGReserve, isSHGapplicable, currentBalance, conn, tran) : 0;

                    //Validate data from Temp table
                    if (importID != 0 && makerCheckerFlag == 1)
                    {
                        string ProcessingSourceFolder = ConfigurationManager.AppSettings["ProcessingSourceFolder"].ToString();
                        ImportOracBAL iOrc = new ImportOracBAL();
                        string fileErrormsg = ConfigurationManager.AppSettings["ErrorFile"].ToString();
                        string ArchivedFolder = ConfigurationManager.AppSettings["ArchivedFolder"].ToString();
                        string ErrorFolder = ConfigurationManager.AppSettings["ErrorFolder"].ToString();
                        ImportOracBAL iOrclMsg = new ImportOracBAL();
                        // Decryption happens only here, so InsertImportDataPayments above received
                        // the encrypted file name.
                        fileName = c.DecryptStringAES(fileName);
                        // This throw sits outside the inner try, so it reaches the outer catch and
                        // rolls back the import row inserted above.
                        if (!IsPlainFileName(fileName))
                        {
                            throw new ArgumentException("Invalid file name.", nameof(fileName));
                        }
                        try
                        {
                            // ExcelReaderFactory picks the reader from the stream contents, so the
                            // file extension is not what decides the format.
                            var stream = File.Open(Path.Combine(ProcessingSourceFolder, fileName), FileMode.Open, FileAccess.Read);
                            var reader = ExcelReaderFactory.CreateReader(stream);
                            // UseHeaderRow turns the first sheet row into column names, so the
                            // sheet must have a header cell spelled exactly "Payee Account
                            // Number".
                            var conf = new ExcelDataSetConfiguration
                            {
                                ConfigureDataTable = _ => new ExcelDataTableConfiguration
                                {
                                    UseHeaderRow = true
                                }
                            };
                            var dataSet = reader.AsDataSet(conf);
                            DataTable dt_Acc = dataSet.Tables[0];
                            string colacct_name = "Payee Account Number";
                            string tagcoladd_acct_name = "Temp Payee Account Number";
                            // The account number is replaced by its stored-value encryption
                            // (clsEncr.Encrypt), so only the encrypted form reaches the staging
                            // table. Empty cells become "". After the remove and rename, the
                            // column keeps its name but moves to the last position.
                            dt_Acc.Columns.Add(tagcoladd_acct_name, typeof(string));
                            foreach (DataRow dr in dt_Acc.Rows)
                            {
                                if (dr[colacct_name] != DBNull.Value)
                                {
                                    dr[tagcoladd_acct_name] = c.Encrypt((dr[colacct_name].ToString()));
                                }
                                else
                                {
                                    dr[tagcoladd_acct_name] = string.Empty;
                                }
                            }
                            dt_Acc.Columns.Remove(colacct_name);
                            dt_Acc.Columns[tagcoladd_acct_name].ColumnName = colacct_name;



                            // Only the first sheet is loaded. Its rows are tagged with importID,
                            // and the returned isError and message decide which folder the file
                            // goes to.
                            var ret = ClsOracleDataBase.bulkInsertForUploadUsingArrBinding(dt_Acc, "tblValidatePayments", importID.ToString(), conn, tran, 1);
                            // The stream is closed before either File.Move below, since an open
                            // read handle would keep the file from being moved.
                            stream.Close();
                            if (ret.isError == 0)
                            {
                                // The prefix is joined directly, so "pay.xlsx" with import 42
                                // gives ErrorFile + "pay.xlsx_42.txt".
                                string UploadinvalidRecordsFile = fileErrormsg + fileName + "_" + importID.ToString() + ".txt";
                                DataTable result = iOrclMsg.CallUploadSp("Payments", Userid, importID.ToString(), UploadinvalidRecordsFile, conn, tran, Convert.ToInt32(ulbid), Convert.ToInt32(childId));
                                // errorImportRecords becomes true only when CallUploadSp returns
                                // no rows. When rows come back, it stays false and those rows are
                                // written to the error file.
                                if (result.Rows.Count == 0)
                                {
                                    errorImportRecords = true;
                                }

                                // The file is archived whether or not CallUploadSp returned rows.
                                File.Move(Path.Combine(ProcessingSourceFolder, fileName), Path.Combine(ArchivedFolder, fileName));
                                if (result != null && result.Rows.Count != 0)
                                {
                                    StringBuilder stringBuilder = new StringBuilder();
                                    foreach(DataRow dataRow in result.Rows)
                                    {
                                        // Each output line is "srno:errormessage", one per
                                        // returned row.
                                        stringBuilder.Append(dataRow["srno"].ToString() + ":" + dataRow["errormessage"] .ToString() + Environment.NewLine);
                                    }

                                    File.WriteAllText(UploadinvalidRecordsFile, stringBuilder.ToString());
                                }
                            }
                            else
                            {
                                // A failed bulk insert sends the file to ErrorFolder and marks the
                                // import with status -1 and the returned message.
                                File.Move(Path.Combine(ProcessingSourceFolder, fileName), Path.Combine(ErrorFolder, fileName));
                                iOrclMsg.UpdateImportData(fileName, Userid, ret.message, -1, importID, conn, tran);
                            }

                        }
                        catch (Exception r)
                        {
                            File.Move(Path.Combine(ProcessingSourceFolder, fileName), Path.Combine(ErrorFolder, fileName));
                            iOrclMsg.UpdateImportData(fileName, Userid, r.Message, -1, importID, conn, tran);
                        }
                    }
                    //Get Inserted data
                    int totalRecords = 0;

                    // Fetches page pageNo with 5 rows and fills totalRecords by ref. It runs even
                    // when file processing failed. "undefined" ulbid or childId become 0 here,
                    // although CallUploadSp above converts them directly.
                    DataTable dt = imp.GetImportFileDataPayments(userId,moduleName, pageNo, pageSize, ref totalRecords, 0, Convert.ToInt32(MobileAuthentication), ulbid == "undefined" ? 0 : Convert.ToInt32( ulbid), childId == "undefined" ? 0 : Convert.ToInt32(childId), conn, tran);

                    foreach (DataRow dr in dt.Rows)
                    {
                        // "-1" entries are replaced by the record's own userId. The string is read
                        // as "segments|name|stage|count", with comma-separated "action:user:stage"
                        // segments.
                        string actionUserIds = dr["actionuserids"].ToString();

                        //MakerChecker flow
                        actionUserIds = actionUserIds.Replace("-1", dr["userId"].ToString());
                        if (actionUserIds != "")
                        {
                            List<string> actionUserId = actionUserIds.Split('|')[0].Split(',').ToList().Where(o => o != "").ToList();
                            // Example: "A:12:1,P:15:2|X|2|1" gives stage 2 and a count of 1. The
                            // earlier approvals are [12], because segment one has action A and
                            // stage 1 < 2. The first segment's stage is "1", so user 15 gets
                            // canApproveRecord 1 and user 12 gets 0.
                            dr["workflowStageNumber"] = Convert.ToInt32(actionUserIds.Split('|')[2]);
                            int userIdNeedAll = Convert.ToInt32(actionUserIds.Split('|')[3]);

                            List<int> AlreadyApprovedAction = actionUserId.Where(o => Convert.ToInt32(o.Split(':')[2]) < Convert.ToInt32(dr["workflowStageNumber"]) && o.Split(':')[0] == "A").Select(o => Convert.ToInt32(o.Split(':')[1])).ToList();
                            string haveToBeChecked = actionUserId[0].Split(':')[2];

                            // A stage field of "0" in the first segment means no user may approve
                            // the record.
                            if (haveToBeChecked == "0")
                            {
                                dr["canApproveRecord"] = 0;
                            }
                            else
                            {
                                // The ":"+Userid+":" match needs colons on both sides, so user 7
                                // does not match ":17:". Any count other than 1 also gives 0.
                                dr["canApproveRecord"] = (AlreadyApprovedAction.Contains(Convert.ToInt32(Userid)) || (actionUserId[0].Contains("R:") && actionUserId[0].Contains(":" + Userid + ":")) || userIdNeedAll != 1 ) ? 0 : 1;
                            }

                        }
                        else
                        {
                            dr["workflowStageNumber"] = 0;
                            dr["canApproveRecord"] = 0;
                        }

                        //MakerChecker End
                        if (dr["customerid"].ToString() != "")
                        {
                            // Customer ids go back encrypted with the field key, and empty ids
                            // stay empty.
                            dr["customerid"] = c.EncryptStringAES(dr["customerid"].ToString());
                        }
                        // The stored name is two encrypted parts separated by a space. Each part
                        // is decrypted with the stored-value key and the two are joined again. Any
                        // third part is dropped.
                        if (dr["username"] != DBNull.Value && !string.IsNullOrEmpty(dr["username"].ToString()) && dr["username"].ToString().Contains(" ")) { 
                            dr["username"] = c.Decrypt(dr["username"].ToString().Split(' ')[0])+" " + c.Decrypt(dr["username"].ToString().Split(' ')[1]);
                        }
                    }
                    // File moves and error files written above happen on disk, so a rollback after
                    // this point does not undo them.
                    tran.Commit();
                    return Ok(new { tuple1 = (System.Data.DataTable)(dt),
                        totalRecords = totalRecords,
                        errorImportRecords = errorImportRecords,
                        importId = importID
                    });
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    CommanCls.logerrors("PaymentsApiController", "GetAndInsertImportFileData", ex);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Accepts only a single name: empty strings, any character from
        /// Path.GetInvalidFileNameChars (which includes the directory separators), "." and ".." are
        /// refused. A name that passes can only refer to an entry directly inside the folder it is
        /// combined with.
        /// </summary>
        private static bool IsPlainFileName(string fileName)
        {
            return !string.IsNullOrEmpty(fileName)
                && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && fileName != "."
                && fileName != "..";
        }

        /// <summary>
        /// Reads one page of five rows without an explicit transaction. The still-encrypted userId
        /// is passed through to GetTemplateFilePaymentData.
        /// </summary>
        [Route("GetTemplateFilePaymentData")]
        [HttpPost]
        public IHttpActionResult GetTemplateFilePaymentData(string userId, string importid, int pageNo)
        {
            try
            {
                CommanCls.informationLog("PaymentsApiController", "GetTemplateFilePaymentData", "Get Template File Payment data", "Step 1");
                clsEncr c = new clsEncr();
                int pageSize = 5;
                ImportOracBAL imp = new ImportOracBAL();
                string Userid = c.DecryptStringAES(userId);
                int totalRecords = 0;


                DataTable dt = imp.GetTemplateFilePaymentData(userId, importid, pageNo, pageSize, ref totalRecords);

                foreach (DataRow dr in dt.Rows)
                {
                    // CREDITACHNAME is decrypted with the stored-value key, and DBNull cells are
                    // left as they are.
                    if (dr["CREDITACHNAME"] != DBNull.Value)
                    {
                        dr["CREDITACHNAME"] = c.Decrypt(dr["CREDITACHNAME"].ToString());
                    }
                }

                CommanCls.informationLog("PaymentsApiController", "GetTemplateFilePaymentData", "Return Success msg", "Step 2 End");
                return Ok(new { Tuple1 = (System.Data.DataTable)dt, totalRecords = totalRecords });
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "GetTemplateFilePaymentData", ex);
                throw ex;
            }
        }

        #endregion


        #region RejectPaymentRecordSingle
        /// <summary>
        /// pid is passed on as received. Success is reported whenever RejectPaymentRecordSingle
        /// returns without throwing.
        /// </summary>
        [Route("RejectPaymentRecordSingle")]
        [HttpPost]
        public IHttpActionResult RejectPaymentRecordSingle(string pid)
        {
            try
            {
                CommanCls.informationLog("PaymentsApiController", "RejectPaymentRecordSingle", "Single Record Payment Rejected", "Step 1");
                ImportOracBAL iOrcl = new ImportOracBAL();
                DataTable res = iOrcl.RejectPaymentRecordSingle(pid);

                return Ok("");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "RejectPaymentRecordSingle", ex);
                throw ex;
            }
        }
        #endregion

        #region ApproveRejectFile
        /// <summary>
        /// Every workflow update, status update and queue call runs in one transaction, so a
        /// failure in any of them undoes all the others.
        /// </summary>
        [Route("ApproveRejectFile")]
        [HttpPost]
        public async Task<IHttpActionResult> ApproveRejectFile(string userId, int iid, string approveReject, string ulbId, string childId, string RejectionRemarks = "", int mobileAuthentication = 0)
        {
            using (OracleConnection conn = new OracleConnection(ClsOracleDataBase.getConnectionString()))
            {
                conn.Open();
                OracleTransaction tran = conn.BeginTransaction();
                try
                {
                    CommanCls.informationLog("PaymentsApiController", "ApproveRejectFile", "Approve Reject Bulk Upload File by Checker", "Step 1");
                    clsEncr c = new clsEncr();
                    ImportOracBAL imp = new ImportOracBAL();
                    int totalRecords = 0;
                    int lastLevelWorkflow = 0;
                    bool isApprovalStageCompleted = false;
                    int userId1 = Convert.ToInt32(c.DecryptStringAES(userId));
                    string moduleName = "Upload Payments";
                    CommanCls.informationLog("PaymentsApiController", "ApproveRejectFile", "Call GetImportFileDataPayments Method to get payemnts data ", "Step 2");
                    DataTable dt = imp.GetImportFileDataPayments(userId, "Payments", 1, 5, ref totalRecords, iid, mobileAuthentication, ulbId == "undefined" ? 0 : Convert.ToInt32(ulbId), childId == "undefined" ? 0 : Convert.ToInt32(childId), conn, tran);
                    //Maker checker flow
                    CommanCls.informationLog("PaymentsApiController", "ApproveRejectFile", "Call GetNextWorkflowDetailsForPaymentApproval", "Step 2.1");
                    // When this returns no row, nothing is updated, but the method still commits
                    // and returns success.
                    DataTable dtWorkflow = CommanCls.GetNextWorkflowDetailsForPaymentApproval(iid, moduleName, approveReject);
                    if (dtWorkflow.Rows.Count > 0)
                    {
                        lastLevelWorkflow = Convert.ToInt32(dtWorkflow.Rows[0]["LastWorkflowStageNumber"].ToString());
                        int workFlowStageNumber = Convert.ToInt32(dtWorkflow.Rows[0]["workFlowStageNumber"].ToString());
                        int workflowConfigId = Convert.ToInt32(dtWorkflow.Rows[0]["workflowConfigId"].ToString());
                        // The approval stage counts as complete when the stage number is 0 or
                        // equals the last stage. With last stage 3, stage 3 completes it and stage
                        // 2 does not.
                        isApprovalStageCompleted = ((workFlowStageNumber == 0 || workFlowStageNumber == lastLevelWorkflow) ? 1 : 0) == 1;

                        CommanCls.informationLog("PaymentsApiController", "ApproveRejectFile", "Call UpdateWorkflowAfterPaymentStatusChange", "Step 6");
                        // The workflow row is updated before updateImportDetails, and both come
                        // before the queue call, all on the same transaction.
                        CommanCls.UpdateWorkflowAfterPaymentStatusChange(iid, moduleName, approveReject, workflowConfigId, userId1, conn, tran);
                        CommanCls.informationLog("PaymentsApiController", "ApproveRejectFile", "Call updateImportDetails Method to Update payemnts data ", "Step 7");
                        bool isMailSent = await imp.updateImportDetails(dtWorkflow.Rows[0]["workFlowStageName"].ToString(), iid, approveReject, mobileAuthentication, RejectionRemarks, userId1, conn, tran, isApprovalStageCompleted);
                        CommanCls.informationLog("PaymentsApiController", "ApproveRejectFile", "Call SendToQueueFileRecords Method to send Queue File payemnts Records ", "Step 8");
                        // Only an "A" action on a completed stage queues the file. Rejections and
                        // intermediate approvals never reach executeBulkFile.
                        if (approveReject == "A" & isApprovalStageCompleted)
                        {
                            SendToQueueFileRecords(iid, conn, tran);
                        }
                    }
                    tran.Commit();

                    CommanCls.informationLog("PaymentsApiController", "ApproveRejectFile", "changes committed and show the payments List", "Step 9 End");
                    // The response is always an empty list, so callers learn only whether the call
                    // succeeded.
                    return Ok(new List<Payment>());
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    CommanCls.logerrors("PaymentsApiController", "ApproveRejectFile", ex);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }
        #region SendToQueueFileRecords
        /// <summary>
        /// Runs executeBulkFile for the import on the caller's connection and transaction, so
        /// queuing commits or rolls back with the workflow update. The class-level orclcmd is
        /// replaced on each call.
        /// </summary>
        public void SendToQueueFileRecords(int importid, OracleConnection conn, OracleTransaction tran)
        {
            try
            {
                orclcmd = new OracleCommand();
                

                orclcmd.Parameters.Add("p_importid", OracleDbType.Int32).Value = importid;
                CommanCls.informationLog("PaymentsApiController", "SendToQueueFileRecords", "SP executeBulkFile Exe ", "Step 8a");
                DataTable dt = ClsOracleDataBase.GetTransactionDataTable("executeBulkFile", orclcmd, conn, tran, "");
                return;
            }
            catch
            {
                throw;
            }
        }
        #endregion
        #endregion
            
            


        #region UploadPaymentsFromXML
        [Route("UploadPaymentsFromService")]
        [HttpPost]
        public IHttpActionResult UploadPaymentsFromService(List<UploadPayments> uploadPayments, string headerColumns, string UserId, string FileName, int importId)
        {
            UserMasterOrclBAL bl = new UserMasterOrclBAL();
            // Only the parts before and after the first '.' are kept, so "pay.v2.xml" with import
            // 9 becomes "pay_<time>_9.v2". A name without a dot throws at f[1], and because this
            // runs before the try block the error is not logged.
            string[] f = FileName.Split(Convert.ToChar("."));
            // The time text has ':', ' ' and '/' removed so that it can sit inside a file name.
            FileName = f[0] + "_" + DateTime.Now.GetDateTimeFormats()[86].Replace(":", "").Replace(" ", "").Replace("/", "") + "_" + importId.ToString() + "." + f[1];
            string errorMsg = string.Empty;
            StringBuilder strb = new StringBuilder();
            try
            {
                bool IsHeadersMatched = true;
                var lstCols = new List<string>();
                lstCols.Add("StructureType");
                lstCols.Add("CustomerName");
                lstCols.Add("DebitAccountNumber");
                lstCols.Add("CreditAccountNumber");
                lstCols.Add("Amount");
                lstCols.Add("Comments");
                lstCols.Add("CreditAccountIFSC");
                lstCols.Add("CreditAccountHolderName");

                lstCols.Add("CreditAccountHolderCode");
                lstCols.Add("CreditAccountHolderAddress");
                lstCols.Add("CreditAccountHolderEmailId");
                StringBuilder noColumns = new StringBuilder();
                // Each comma-separated header must exactly match one of the eleven names
                // (case-sensitive). "Amount, Comments" fails on " Comments" because of the leading
                // space. Only unknown names are caught, and a missing required name is not
                // reported here.
                string[] cols = headerColumns.Split(',');

                foreach (string str in cols)
                {
                    if (!lstCols.Contains(str))
                    {
                        IsHeadersMatched = false;
                        noColumns.Append(str + ", ");
                    }
                }

                if (IsHeadersMatched)
                {
                    //Check valid File
                    string xmlpath = GetXmlPath(uploadPayments, headerColumns, ref strb, FileName, UserId, importId);
                    if (xmlpath.Length > 0)
                    {
                        // The procedure runs only when the number of rows equals rowCount.
                        // Otherwise msg is set to "0" and the summary turns red.
                        if (uploadPayments.Count() == rowCount)
                        {

                            orclcmd = new OracleCommand();

                            orclcmd.Parameters.Add("v_UploadPaymentsXml", OracleDbType.XmlType).Value = xmlpath;
                            orclcmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                            orclcmd.Parameters.Add("v_Cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                            // UDPUploadPayments receives the XML and user id and returns the
                            // imported count in the Message column of its first row.
                            DataTable dt = ClsOracleDataBase.GetDataTable("UDPUploadPayments", orclcmd, "uploadPayments");
                            msg = Convert.ToString( dt.Rows[0]["Message"]);
                            ImportOracBAL iOrclMsg = new ImportOracBAL();
                            // The import is updated on a separate connection from getConnection
                            // with a null transaction, so this update stands on its own.
                            iOrclMsg.UpdateImportData(FileName, UserId, " ", uploadPayments.Count(), importId, ClsOracleDataBase.getConnection(), null);

                        }
                        else
                        {
                            msg = "0";
                        }

                        // A count of "0" is red, a count equal to the row total is green, and
                        // anything else is orange. For example, 8 of 10 gives "Records 8 / 10
                        // imported, ..." in orange. A non-numeric msg throws at Convert.ToInt32.
                        if (msg == "0")
                        {
                            errorMsg = "Records " + msg + " / " + uploadPayments.Count().ToString() + " imported, Please see below details for Failed records";
                            strb.Insert(0, "Red,@" + errorMsg + ",<br/> <b>Import Summary</b> <br/> ");
                        }
                        else if (Convert.ToInt32(msg) == uploadPayments.Count())
                        {
                            errorMsg = "Records " + msg + " / " + uploadPayments.Count().ToString() + " imported";
                            strb.Insert(0, "Green,@" + errorMsg + ",<br/>");
                        }
                        else
                        {
                            errorMsg = "Records " + msg + " / " + uploadPayments.Count().ToString() + " imported, Please see below details for Failed records";
                            strb.Insert(0, "Orange,@" + errorMsg + ",<br/> <b>Import Summary</b> <br/>");
                        }
                    }
                    else
                    {
                        msg = "File not found";
                        strb.Insert(0, msg + "<br/>");
                    }
                }
                else
                {
                    // The unknown names are listed, each followed by ", ".
                    strb.Insert(0, "Red,@" + noColumns.ToString() + " Column does not belong to the table ,<br/>");
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "UploadPayments", ex);
                throw;
            }
            // The StringBuilder itself is returned. Each summary line begins with a colour and
            // ",@" for the caller to split on.
            return Ok(strb);
        }
        #endregion
    }
}
