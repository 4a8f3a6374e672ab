/*
 * Moves PPA batch transactions through verification in an Oracle database and stores the
 * office-order file linked to a batch. A caller lists a user's batches, loads one batch's
 * transactions, and sends the chosen transaction ids back with an approval status. The user and
 * batch identifiers arrive encrypted and are decrypted with clsEncr before they are bound as
 * command parameters. The three status-changing methods all call approvePPAVerificationStatus with
 * an XML document of ids, in chunks of at most 500 rows. The two office-order methods save or read
 * a batch's file record through a ref-cursor output parameter.
 */
using System;

using System.Text;

using System.Security;

using System.Collections.Generic;

using System.Linq;

using System.Web;

using System.Data;

using LMSBankApi.Models;


using LMSBankApi.DAL;

using static LMSBankApi.Models.RegistrationModel;

using LMSBankApi.Services;


using static LMSBankApi.Models.FundAllocationModel;

using Oracle.ManagedDataAccess.Client;

using Newtonsoft.Json;



namespace LMSBankApi.OracleServices

{
    /// <summary>
    /// Stateless: every method builds its own clsEncr and OracleCommand, so calls do not depend on
    /// each other's state.
    /// </summary>
    public class PPAVerificationService

    {







        /// <summary>
        /// Returns one model per row of getDistinctBatchNumber, with only batchId filled. If there
        /// are no rows, the list is empty.
        /// </summary>
        public List<BatchTransactionModel> GetBatchNumber(string UserId)

        {

            DataTable dt = new DataTable();

            try

            {

                clsEncr clsEncr = new clsEncr();

                // The decrypted id must be numeric. Otherwise Convert.ToInt32 on the next line
                // throws FormatException, and the bare rethrow passes it on unchanged.
                UserId = clsEncr.DecryptStringAES(UserId);

                OracleCommand ocommand;

                List<BatchTransactionModel> listModels = new List<BatchTransactionModel>();

                ocommand = new OracleCommand();

                BatchTransactionModel BatchTransactionModel = null;

                ocommand.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);

                dt = ClsOracleDataBase.GetDataTable("getDistinctBatchNumber", ocommand);

                if (dt.Rows.Count > 0)

                {



                    foreach (DataRow dr in dt.Rows)

                    {

                        BatchTransactionModel = new BatchTransactionModel();

                        BatchTransactionModel.batchId = dr["batchnumber"].ToString();

                        listModels.Add(BatchTransactionModel);

                    }

                }

                return listModels;

            }

            catch

            {

                throw;

            }

        }



        /// <summary>
        /// Loads every transaction in one batch for the verification screen. Both arguments arrive
        /// encrypted.
        /// </summary>
        public List<BatchTransactionModel> GetTransactionDataViaBatchId(string BatchId, string UserId)

        {

            DataTable dt = new DataTable();

            try

            {

                clsEncr clsEncr = new clsEncr();

                BatchId = clsEncr.DecryptStringAES(BatchId);

                UserId = clsEncr.DecryptStringAES(UserId);



                OracleCommand ocommand;

                List<BatchTransactionModel> listModels = new List<BatchTransactionModel>();

                ocommand = new OracleCommand();

                BatchTransactionModel BatchTransactionModel = null;

                // The decrypted strings are bound directly as v_BatchId and v_UserId.
                ocommand.Parameters.Add("v_BatchId", OracleDbType.Varchar2).Value = BatchId;

                ocommand.Parameters.Add("v_UserId", OracleDbType.Int32).Value = UserId;

                dt = ClsOracleDataBase.GetDataTable("getPPATransactionsForVerification", ocommand);

                if (dt.Rows.Count > 0)

                {

                    foreach (DataRow dr in dt.Rows)

                    {

                        BatchTransactionModel = new BatchTransactionModel();

                        // ID goes through its string form, so a DBNull ID becomes an empty string
                        // and makes Convert.ToInt32 throw FormatException.
                        BatchTransactionModel.id = Convert.ToInt32(dr["ID"].ToString());

                        BatchTransactionModel.batchnumber = dr["batchnumber"].ToString();

                        // Amounts and dates are copied as strings. createdate therefore takes the
                        // DataRow value's default ToString format.
                        BatchTransactionModel.debitamount = dr["debitamount"].ToString();

                        BatchTransactionModel.cpsmscredittran = dr["cpsmscredittran"].ToString();

                        BatchTransactionModel.creditaccountnumber = dr["creditaccountnumber"].ToString();

                        BatchTransactionModel.creditaccountname = dr["creditaccountname"].ToString();

                        BatchTransactionModel.creditifsc = dr["creditifsc"].ToString();

                        BatchTransactionModel.pmtmtd = dr["pmtmtd"].ToString();

                        BatchTransactionModel.createdate = dr["createdate"].ToString();

                        BatchTransactionModel.debitstatus = dr["debitstatus"].ToString();

                        BatchTransactionModel.makerid = dr["makerid"].ToString();

                        listModels.Add(BatchTransactionModel);

                    }

                }

                return listModels;

            }

            catch

            {

                throw;

            }

        }



        /// <summary>
        /// Marks every listed transaction with the fixed status BM. The user id is read only from
        /// the first element, so an empty list throws ArgumentOutOfRangeException before any
        /// database call.
        /// </summary>
        public string SubmitForApproval(List<BatchTransactionModel> LstBatchTransactionModel)

        {

            clsEncr clsEncr = new clsEncr();

            OracleCommand ocommand;

            string Userid = "";

            try

            {

                Userid = clsEncr.DecryptStringAES(LstBatchTransactionModel[0].UserId);

                string msg = string.Empty;

                int count = 0;

                StringBuilder sbPPAVerification = new StringBuilder();

                sbPPAVerification.Append("<PPAVerification>");

                foreach (var item in LstBatchTransactionModel)

                {

                    count++;

                    // The raw id is joined into the XML text. The other status methods escape only
                    // the status value.
                    sbPPAVerification.Append("<Rows><ppaId>" + item.id + "</ppaId><approvalStatus>BM</approvalStatus></Rows>");

                    // The XML is sent every 500 rows and once more at the last row. For example,
                    // 1200 items are sent at counts 500, 1000 and 1200, which makes three calls.
                    // For exactly 1000 items the two tests agree at 1000, so only two calls are
                    // made.
                    if (count % 500 == 0 || count == LstBatchTransactionModel.Count)

                    {

                        // The closing tag is added only when a chunk is sent. After that the
                        // builder is reset to a fresh opening tag. The opening tag left after the
                        // final send is never used.
                        sbPPAVerification.Append("</PPAVerification>");

                        ocommand = new OracleCommand();

                        ocommand.Parameters.Add("p_ids", OracleDbType.XmlType).Value = sbPPAVerification.ToString();

                        ocommand.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(Userid);

                        // Each chunk is a separate call. If a later chunk fails, the earlier
                        // chunks have already been sent, and the exception propagates without a
                        // success message.
                        ClsOracleDataBase.GetDataSet("approvePPAVerificationStatus", ocommand);

                        sbPPAVerification = new StringBuilder();

                        sbPPAVerification.Append("<PPAVerification>");

                    }

                }

                msg = "Action Executed Successfully";



                return msg;

            }

            catch (Exception)

            {

                throw;

            }

        }



        /// <summary>
        /// Works like SubmitForApproval, but the status comes from
        /// ObjBatchTransactionModelVM.Status and the user id from the view model instead of the
        /// first list item. An empty list makes no database call and still returns the success
        /// message.
        /// </summary>
        public string ApproveBatchTransaction(BatchTransactionModelVM ObjBatchTransactionModelVM)

        {

            clsEncr clsEncr = new clsEncr();

            OracleCommand ocommand;

            string Userid = "";

            try

            {

                Userid = clsEncr.DecryptStringAES(ObjBatchTransactionModelVM.UserId);

                string msg = string.Empty;

                int count = 0;

                StringBuilder sbPPAVerification = new StringBuilder();



                sbPPAVerification.Append("<PPAVerification>");

                foreach (var item in ObjBatchTransactionModelVM.LstBatchTransactionModel)

                {

                    count = count + 1;

                    // SecurityElement.Escape turns characters such as <, & and quotes into XML
                    // entities, so a status string cannot break the element structure.
                    sbPPAVerification.Append("<Rows><ppaId>" + item.id + "</ppaId><approvalStatus>" + SecurityElement.Escape(Convert.ToString(ObjBatchTransactionModelVM.Status)) + "</approvalStatus></Rows>");

                    if (count % 500 == 0 || count == ObjBatchTransactionModelVM.LstBatchTransactionModel.Count)

                    {

                        sbPPAVerification.Append("</PPAVerification>");

                        ocommand = new OracleCommand();

                        ocommand.Parameters.Add("p_ids", OracleDbType.XmlType).Value = sbPPAVerification.ToString();

                        ocommand.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(Userid);

                        ClsOracleDataBase.GetDataSet("approvePPAVerificationStatus", ocommand);

                        sbPPAVerification = new StringBuilder();

                        sbPPAVerification.Append("<PPAVerification>");

                    }

                }

                msg = "Action Executed Successfully";

                return msg;

            }

            catch (Exception)

            {

                throw;

            }



        }



        /// <summary>
        /// Uses the same procedure and XML as ApproveBatchTransaction. Whether rows are rejected
        /// depends entirely on the Status the caller supplies. Only the returned message differs.
        /// </summary>
        public string RejectBatchTransaction(BatchTransactionModelVM ObjBatchTransactionModelVM)

        {

            clsEncr clsEncr = new clsEncr();

            OracleCommand ocommand;

            string Userid = "";

            try

            {

                Userid = clsEncr.DecryptStringAES(ObjBatchTransactionModelVM.UserId);

                string msg = string.Empty;

                int count = 0;

                StringBuilder sbPPAVerification = new StringBuilder();



                sbPPAVerification.Append("<PPAVerification>");

                foreach (var item in ObjBatchTransactionModelVM.LstBatchTransactionModel)

                {

                    count++;

                    sbPPAVerification.Append("<Rows><ppaId>" + item.id + "</ppaId><approvalStatus>" + SecurityElement.Escape(Convert.ToString(ObjBatchTransactionModelVM.Status)) + "</approvalStatus></Rows>");

                    if (count % 500 == 0 || count == ObjBatchTransactionModelVM.LstBatchTransactionModel.Count)

                    {

                        sbPPAVerification.Append("</PPAVerification>");

                        ocommand = new OracleCommand();

                        ocommand.Parameters.Add("p_ids", OracleDbType.XmlType).Value = sbPPAVerification.ToString();

                        ocommand.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(Userid);

                        ClsOracleDataBase.GetDataSet("approvePPAVerificationStatus", ocommand);

                        sbPPAVerification = new StringBuilder();

                        sbPPAVerification.Append("<PPAVerification>");

                    }

                }

                msg = "Batch Rejected Successfully";

                return msg;

            }

            catch (Exception)

            {

                throw;

            }



        }



        /// <summary>
        /// Saves an office-order file record for a batch and returns what SAVEOFFICEORDERDETAILS
        /// reports back. Each string argument has ToString called on it, so a null argument throws
        /// NullReferenceException before the call.
        /// </summary>
        public List<PPAVerificationModel> PostPPAOfficeOrderFile(string LetterName, string OriginalFilename, string filepath, int LoginUserId, string BatchId)

        {

            clsEncr clsEncr = new clsEncr();

            OracleCommand ocommand;

            List<PPAVerificationModel> LstPPAVerificationModel = new List<PPAVerificationModel>();

            try

            {

                PPAVerificationModel PPAVerificationModel1 = new PPAVerificationModel(); ;

                ocommand = new OracleCommand();

                ocommand.Parameters.Add("v_lettername", OracleDbType.Varchar2).Value = LetterName.ToString();

                ocommand.Parameters.Add("v_origlettername", OracleDbType.Varchar2).Value = OriginalFilename.ToString();

                // LoginUserId fills both v_uid and v_createdby.
                ocommand.Parameters.Add("v_uid", OracleDbType.Int32).Value = LoginUserId;

                ocommand.Parameters.Add("v_batchid", OracleDbType.Varchar2).Value = BatchId.ToString();

                ocommand.Parameters.Add("v_filepath", OracleDbType.Varchar2).Value = filepath.ToString();

                ocommand.Parameters.Add("v_createdby", OracleDbType.Int32).Value = LoginUserId;

                // The procedure returns its rows through this ref cursor, which becomes
                // dataSet.Tables[0].
                ocommand.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                DataSet dataSet = ClsOracleDataBase.GetDataSet("SAVEOFFICEORDERDETAILS", ocommand);

                DataTable dt = new DataTable();

                dt = dataSet.Tables[0];

                // One model instance is overwritten on each row, so only the last row's values
                // survive. The list always holds exactly one element. If no rows come back, that
                // element keeps its default property values.
                foreach (DataRow item in dt.Rows)

                {

                    PPAVerificationModel1.FileName = item["ORIGINALLETTERNAME"].ToString();

                    PPAVerificationModel1.FolderPath = item["FILEPATH"].ToString();

                    // ISLATEST must convert to an integer. A DBNull value makes Convert.ToInt32
                    // throw InvalidCastException.
                    PPAVerificationModel1.isLatest = Convert.ToInt32(item["ISLATEST"]);

                    PPAVerificationModel1.msg = item["msg"].ToString();



                }

                LstPPAVerificationModel.Add(PPAVerificationModel1);

            }

            catch (Exception ex)

            {

                throw ex;

            }

            return LstPPAVerificationModel;

        }



        /// <summary>
        /// Reads the stored file name and folder for a batch. Unlike the other methods, BatchId is
        /// bound as given, without decryption.
        /// </summary>
        public List<PPAVerificationModel> GetPPAOfficeOrderFileByBatchID(string BatchId)

        {

            OracleCommand ocommand;

            List<PPAVerificationModel> LstPPAVerificationModel = new List<PPAVerificationModel>();

            try

            {

                PPAVerificationModel PPAVerificationModel1 = new PPAVerificationModel();

                ocommand = new OracleCommand();

                ocommand.Parameters.Add("v_batchid", OracleDbType.Varchar2).Value = BatchId.ToString();

                ocommand.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                DataSet dataSet = ClsOracleDataBase.GetDataSet("GetPPAOfficeOrderFileByBatchID", ocommand);

                DataTable dt = new DataTable();

                dt = dataSet.Tables[0];

                // As in PostPPAOfficeOrderFile, the last row wins and the list always has exactly
                // one model.
                foreach (DataRow item in dt.Rows)

                {

                    PPAVerificationModel1.FileName = item["ORIGINALLETTERNAME"].ToString();

                    PPAVerificationModel1.FolderPath = item["FILEPATH"].ToString();

                }

                LstPPAVerificationModel.Add(PPAVerificationModel1);

            }

            catch (Exception ex)

            {

                throw ex;

            }

            return LstPPAVerificationModel;

        }





    }

}
