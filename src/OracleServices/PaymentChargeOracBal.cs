/*
 * Lists payment charges or interest entries from Oracle stored procedures and moves them through a
 * two-person workflow: send for charge, approve or reject, send for reversal, and approve or
 * reject the reversal, with a separate reversal path for GST. Each action method first calls
 * GetPaymentChargesList with the caller's filter, so the rows it acts on are exactly the rows that
 * listing returns. It keeps only rows in the right status, builds UpdatePaymentsCharges records
 * and, on approval, posts fund transfers through CommanCls.fundTransfer. UpdatePaymentsCharges
 * then writes every record back as batched XML. The isInterest flag picks the "interest" or
 * "charge" procedures and column names throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Oracle.ManagedDataAccess.Client;
using System.Data;
using LMSBankApi.Models;
using System.Dynamic;
using System.Configuration;
using LMSBankApi.DAL;
using System.Net.NetworkInformation;
using LMSBankApi.Services;
using System.Text;
using System.Security;

namespace LMSBankApi.OracleServices
{
    /// <summary>
    /// Handles both payment charges and interest entries; isInterest == 1 on the filter switches
    /// every procedure name, column name and XML element between the two.
    /// </summary>
    public class PaymentChargeOracBal
    {
        /// <summary>
        /// Shared encryption helper; every action method declares its own local clsEncr, which
        /// hides this field inside those methods.
        /// </summary>
        clsEncr clsEncr = new clsEncr();
        /// <summary>
        /// Instance-level command that GetPaymentChargesList replaces and fills on each call, so
        /// two concurrent listings on the same instance would share it; UpdatePaymentsCharges uses
        /// its own local command instead.
        /// </summary>
        OracleCommand cmd = new OracleCommand();
        double GSTRate = Convert.ToDouble(System.Configuration.ConfigurationManager.AppSettings["GSTRate"]);
        /// <summary>
        /// Calls the getPayments…s procedure with the filter and paging values, maps result table 0
        /// to PaymentCharges rows and table 1 to customer names, and reads the total row count from
        /// an output parameter. Every action method below calls this first to load its candidate
        /// rows.
        /// </summary>
        public OptPaymentCharges GetPaymentChargesList(FilterPaymentsCharges filterPaymentsCharges)
        {
            List<PaymentCharges> PaymentChargesList = new List<PaymentCharges>();
            clsEncr encryptDecrypt = new clsEncr();
            // Stays "0" when no encrypted user id is supplied, so p_UserId is sent as 0 rather
            // than failing in Convert.ToInt32.
            string LoginUserId = "0";
            if(filterPaymentsCharges != null && filterPaymentsCharges.LoginUserId != null && filterPaymentsCharges.LoginUserId != "")
            {
                // The incoming LoginUserId is AES-encrypted; the decrypted text must be an
                // integer, or Convert.ToInt32 below throws.
                LoginUserId = encryptDecrypt.DecryptStringAES(filterPaymentsCharges.LoginUserId);
            }
            List<string> CustomersList = new List<string>();


            // Left at 0 if the procedure call fails before the output parameter is read.
            int TotalNoOfRecords = 0;
            string chargeInterest;
            try
            {
                // Lower-case prefix used here, so with isInterest 0 the procedure is
                // "getPaymentscharges" and columns such as "chargeId" and "GstchargeStatus" are
                // read. UpdatePaymentsCharges uses a capitalised prefix instead.
                chargeInterest = filterPaymentsCharges.isInterest == 1 ? "interest" : "charge"; 
                // A fresh command drops parameters from any earlier call on this instance, because
                // the field is reused.
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = Convert.ToInt32(LoginUserId);
                cmd.Parameters.Add("p_customerName", OracleDbType.Varchar2).Value = filterPaymentsCharges.customerName;
                cmd.Parameters.Add("p_chargeType", OracleDbType.Varchar2).Value = filterPaymentsCharges.chargeType;
                // An empty date becomes a database null, meaning no bound. Otherwise the text is
                // parsed with the current culture and re-sent in the dd-MMM-yyyy form, for example
                // day 5 of March becomes "05-Mar-" followed by the year.
                cmd.Parameters.Add("p_FromDate", OracleDbType.Varchar2).Value = string.IsNullOrEmpty(filterPaymentsCharges.FromDate)?null:Convert.ToDateTime(filterPaymentsCharges.FromDate).ToString("dd-MMM-yyyy");
                cmd.Parameters.Add("p_ToDate", OracleDbType.Varchar2).Value = string.IsNullOrEmpty(filterPaymentsCharges.ToDate)?null:Convert.ToDateTime(filterPaymentsCharges.ToDate).ToString("dd-MMM-yyyy");
                cmd.Parameters.Add("p_chargeStatus", OracleDbType.Varchar2).Value = filterPaymentsCharges.chargeStatus;
                cmd.Parameters.Add("p_waiveoffstatus", OracleDbType.Varchar2).Value = filterPaymentsCharges.waiveoffstatus;
                cmd.Parameters.Add("p_waiveoffstatusgst", OracleDbType.Varchar2).Value = filterPaymentsCharges.waiveoffstatusgst;
                cmd.Parameters.Add("p_SortValue", OracleDbType.Varchar2).Value = filterPaymentsCharges.SortValue;
                // Sent as a CLOB, so the list of Ids in this one parameter can be longer than a
                // Varchar2 allows.
                cmd.Parameters.Add("p_Ids", OracleDbType.Clob).Value = filterPaymentsCharges.Ids;
                cmd.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = filterPaymentsCharges.PageNo;
                cmd.Parameters.Add("p_PageSize", OracleDbType.Int32).Value = filterPaymentsCharges.PageSize;
                // Output only; the procedure fills it with the unpaged total, and it is read back
                // after the call.
                cmd.Parameters.Add("p_TotalNoOfRecords", OracleDbType.Int32).Direction = ParameterDirection.Output;
                // The procedure must return at least two result sets: table 0 holds the charge
                // rows and table 1 holds customer names. A missing table would throw on the
                // Tables[1] access below.
                DataSet ChargesList = ClsOracleDataBase.GetDataSet("getPayments"+ chargeInterest + "s", cmd);
                // An empty table 0 leaves the list empty rather than null, so callers can always
                // loop over it.
                if (ChargesList.Tables[0].Rows.Count > 0)
                {
                    // Numeric columns that come back empty are mapped to 0. The user-id columns
                    // are re-encrypted and filled only when the status fits, for example
                    // sendForChargeBy only when the status is "Pending", and are "" otherwise. The
                    // approve methods decrypt them again to compare against the current user.
                    PaymentChargesList = (from DataRow dr in ChargesList.Tables[0].Rows
                                          select new PaymentCharges()
                                          {
                                              ChargeID = Convert.ToInt32(dr[chargeInterest + "Id"]),
                                              CustomerId = Convert.ToInt32(dr["customerId"]),
                                              CustomerName = Convert.ToString(dr["CustomerName"]),
                                              ChargeAccountNumber = Convert.ToString(dr[chargeInterest + "AccountNumber"]),
                                              AccountNumber = Convert.ToString(dr["AccountNumber"]),
                                              TransactionId = Convert.ToString(dr["transactionId"]),
                                              FromAccountName = dr["fromAccount"].ToString(),
                                              ToAccountName = dr["toAccount"].ToString(),
                                              BalanceTransfer = Convert.ToDouble(dr["transBalance"].ToString()==""?"0": dr["transBalance"]),
                                              NumberOfTransaction = Convert.ToInt32(dr["transCount"].ToString()==""? "0": dr["transCount"]),
                                              charges = Convert.ToDouble(dr[chargeInterest+"s"].ToString()==""?"0": dr[chargeInterest + "s"]),
                                              chargeStatus = dr[chargeInterest + "StatusName"].ToString(),
                                              GSTStatus = dr["Gst"+ chargeInterest + "Status"].ToString(),
                                              GST = Convert.ToDouble(dr["gst"].ToString()==""?"0":dr["gst"]),
                                              WaiveStatus = dr["waiveoffstatus"].ToString(),
                                              WaiveStatusGst = dr["waiveoffstatusgst"].ToString(),
                                              TransactionDate = dr["tranDate"].ToString(),
                                              ChargeType = dr[chargeInterest + "TypeName"].ToString(),

                                              sendForChargeBy = dr[chargeInterest + "StatusName"].ToString() =="Pending"? encryptDecrypt.EncryptStringAES(dr["sendFor"+ chargeInterest + "By"].ToString()):"",
                                              chargedOrWiwedOffBy = dr[chargeInterest + "StatusName"].ToString()== "Charged" || dr[chargeInterest + "StatusName"].ToString() == "Waiwed Off" ?encryptDecrypt.EncryptStringAES(dr[chargeInterest + "DOrWiwedOffBy"].ToString()):"",
                                              sendForReverseBy = dr[chargeInterest + "StatusName"].ToString() == "Charged" && dr["waiveoffstatus"].ToString() == "Pending" ? encryptDecrypt.EncryptStringAES(dr["sendForReverseBy"].ToString()):"",
                                              reveseOrRejectBy = dr[chargeInterest + "StatusName"].ToString()== "Charged" && (dr[chargeInterest + "StatusName"].ToString() == "Approved" || dr[chargeInterest + "StatusName"].ToString() == "Rejected") ? encryptDecrypt.EncryptStringAES(dr["reveseOrRejectBy"].ToString()):"",
                                              sendForReverseGstBy = dr[chargeInterest + "StatusName"].ToString() == "Charged" && dr["waiveoffstatusgst"].ToString() == "Pending" ? encryptDecrypt.EncryptStringAES(dr["sendForReverseGstBy"].ToString()):"",
                                              reveseOrRejectGstBy = dr[chargeInterest + "StatusName"].ToString() == "Charged" && (dr[chargeInterest + "StatusName"].ToString() == "Approved" || dr[chargeInterest + "StatusName"].ToString() == "Rejected") ? encryptDecrypt.EncryptStringAES(dr["reveseOrRejectGstBy"].ToString()):"",
                                              isMennualChargeAllowed = Convert.ToString(dr["isMenuual"+ chargeInterest + "Allowed"]) == "1"?1:0,
                                              menualchargeComment = Convert.ToString(dr["menual"+ chargeInterest + "Comment"]),
                                              TransStatus = Convert.ToString(dr["rejectReasonDesc"]),
                                          }).ToList();
                }
                // Customer names come from the second result set, apparently so the caller can
                // offer a name filter; it stays empty when that table has no rows.
                if (ChargesList.Tables[1].Rows.Count > 0)
                {
                    CustomersList = (from DataRow dr in ChargesList.Tables[1].Rows
                                     select Convert.ToString(dr["CustomerName"])
                                          ).ToList();
                }
                // Valid only after GetDataSet has run the command, because that run is what fills
                // the output parameter value.
                TotalNoOfRecords = Convert.ToInt32(cmd.Parameters["p_TotalNoOfRecords"].Value.ToString());
            }
            catch (Exception ex)
            {
                // Rethrows to the caller; this method writes no log of its own.
                throw ex;

            }
            // Always returns a non-null result with both lists present, even when the procedure
            // returned no rows.
            return new OptPaymentCharges() { PaymentCharges=PaymentChargesList,TotalNoOfRecords= TotalNoOfRecords , CustomerNames=CustomersList};
        }

        /// <summary>
        /// Marks every "Uncharged" row in the current filter result as sent for charge, records who
        /// sent it, and copies the balance, count, charge and GST values into the update. Rows in
        /// any other status are skipped, and an empty selection still calls UpdatePaymentsCharges,
        /// which then sends nothing.
        /// </summary>
        public bool SendForCharge(FilterPaymentsCharges filterPaymentsCharges)
        {

            try
            {
                // The same filter, including paging and Ids, decides which rows are acted on, so
                // only the rows on the requested page or in the given Ids are sent.
                OptPaymentCharges optPaymentCharges = GetPaymentChargesList(filterPaymentsCharges);
                clsEncr clsEncr = new clsEncr();
                List<UpdatePaymentsCharges> lstUpdatePaymentsCharges = new List<UpdatePaymentsCharges>();

                foreach (PaymentCharges pc in optPaymentCharges.PaymentCharges)
                {
                    if (pc.chargeStatus == "Uncharged")
                    {
                        UpdatePaymentsCharges updatePaymentCharges = new UpdatePaymentsCharges();
                        updatePaymentCharges.chargeId = pc.ChargeID; //add objects to created object
                        updatePaymentCharges.chargeStatus = 1;  // send fo charge
                        updatePaymentCharges.transBalance = pc.BalanceTransfer;//add transBalance to created object
                        updatePaymentCharges.transCount = pc.NumberOfTransaction;//add transCount to created object
                        updatePaymentCharges.charges = pc.charges;//add charge to created object
                        updatePaymentCharges.gst = pc.GST;//add gst to created object
                        // The login id is decrypted again for each row; it must decrypt to an
                        // integer, or the exception aborts the whole batch before anything is
                        // written.
                        updatePaymentCharges.sendForChargeBy = Convert.ToInt32(clsEncr.DecryptStringAES(filterPaymentsCharges.LoginUserId));//add login user to created object
                        lstUpdatePaymentsCharges.Add(updatePaymentCharges);  //add created object list
                    }
                }
                // Runs once after the loop, so either all selected rows are written or, if
                // building them fails, none are.
                UpdatePaymentsCharges(lstUpdatePaymentsCharges, filterPaymentsCharges);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return true;

        }
        /// <summary>
        /// Requests reversal of charged amounts: only rows that are "Charged" with WaiveStatus "Not
        /// Applicable" get waiveOffStatus 1 and the sender's id. No fund transfer happens here;
        /// money moves only in reversalApproveReject.
        /// </summary>
        public bool SendForReverse(FilterPaymentsCharges filterPaymentsCharges)
        {
            try
            {
                OptPaymentCharges optPaymentCharges = GetPaymentChargesList(filterPaymentsCharges);
                clsEncr clsEncr = new clsEncr();
                List<UpdatePaymentsCharges> lstUpdatePaymentsCharges = new List<UpdatePaymentsCharges>();

                foreach (PaymentCharges pc in optPaymentCharges.PaymentCharges)
                {
                    if (pc.chargeStatus == "Charged" && pc.WaiveStatus == "Not Applicable")
                    {
                        UpdatePaymentsCharges updatePaymentCharges = new UpdatePaymentsCharges();
                        updatePaymentCharges.chargeId = pc.ChargeID;
                        updatePaymentCharges.waiveOffStatus = 1;
                        updatePaymentCharges.sendForReverseBy = Convert.ToInt32(clsEncr.DecryptStringAES(filterPaymentsCharges.LoginUserId));
                        lstUpdatePaymentsCharges.Add(updatePaymentCharges);
                    }
                }
                UpdatePaymentsCharges(lstUpdatePaymentsCharges, filterPaymentsCharges);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return true;

        }
        /// <summary>
        /// The GST-only form of SendForReverse; it checks and sets the separate WaiveStatusGst /
        /// waiveOffStatusGst fields and records sendForReverseGstBy, so charge and GST reversals
        /// can progress on their own.
        /// </summary>
        public bool SendForReverseGst(FilterPaymentsCharges filterPaymentsCharges)
        {
            try
            {
                OptPaymentCharges optPaymentCharges = GetPaymentChargesList(filterPaymentsCharges);
                clsEncr clsEncr = new clsEncr();
                List<UpdatePaymentsCharges> lstUpdatePaymentsCharges = new List<UpdatePaymentsCharges>();

                foreach (PaymentCharges pc in optPaymentCharges.PaymentCharges)
                {
                    if (pc.chargeStatus == "Charged" && pc.WaiveStatusGst == "Not Applicable")
                    {
                        UpdatePaymentsCharges updatePaymentCharges = new UpdatePaymentsCharges();
                        updatePaymentCharges.chargeId = pc.ChargeID;
                        updatePaymentCharges.waiveOffStatusGst = 1;
                        updatePaymentCharges.sendForReverseGstBy = Convert.ToInt32(clsEncr.DecryptStringAES(filterPaymentsCharges.LoginUserId));
                        lstUpdatePaymentsCharges.Add(updatePaymentCharges);
                    }
                }
                UpdatePaymentsCharges(lstUpdatePaymentsCharges, filterPaymentsCharges);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return true;

        }
        /// <summary>
        /// Approves or rejects pending charges. Rows sent by the current user are skipped, so the
        /// same person cannot both send and approve. On approval, each row's charge is debited from
        /// the customer's account and credited to a configured sweep account; the transfer results
        /// then decide whether the status sticks or goes back. The update records are always
        /// written at the end.
        /// </summary>
        public bool chargeApproveReject(FilterPaymentsCharges filterPaymentsCharges)
        {
            try
            {
                OptPaymentCharges optPaymentCharges = GetPaymentChargesList(filterPaymentsCharges);
                clsEncr clsEncr = new clsEncr();
                List<UpdatePaymentsCharges> lstUpdatePaymentsCharges = new List<UpdatePaymentsCharges>();
                // One dynamic parameter object per approved row, passed as a batch to
                // CommanCls.fundTransfer.
                List<dynamic> lstFinacleSweepParams = new List<dynamic>();
                // Filled only with rows whose main transfer came back as "P"; these are sent a
                // second time for the GST amount.
                List<dynamic> lstPendingFinacleSweeps = new List<dynamic>();
                foreach (PaymentCharges pc in optPaymentCharges.PaymentCharges)
                {
                    // The && short-circuit means sendForChargeBy is decrypted only for "Pending"
                    // rows, the only rows where the listing filled it; other rows carry "".
                    if (pc.chargeStatus == "Pending" && Convert.ToInt32(clsEncr.DecryptStringAES(pc.sendForChargeBy)) != Convert.ToInt32(clsEncr.DecryptStringAES(filterPaymentsCharges.LoginUserId)))
                    {
                        UpdatePaymentsCharges updatePaymentCharges = new UpdatePaymentsCharges();
                        updatePaymentCharges.chargeId = pc.ChargeID;

                        // "A" gives status 2 and any other value gives 3; a failed transfer below
                        // can later change this back to 1.
                        updatePaymentCharges.chargeStatus = filterPaymentsCharges.ApprovalStatus == "A" ? 2 : 3;
                        updatePaymentCharges.chargedOrWiwedOffBy = Convert.ToInt32(clsEncr.DecryptStringAES(filterPaymentsCharges.LoginUserId));


                        if (filterPaymentsCharges.ApprovalStatus == "A")
                        {
                            // A manual charge is applied only when the row allows it and the
                            // request carries an entry with the same chargeId; the first matching
                            // entry wins.
                            if (pc.isMennualChargeAllowed == 1 && filterPaymentsCharges.lstMennualChargesData.Where(i => i.chargeId == pc.ChargeID).Count() > 0)
                            {
                                mennualChargesData mennualChargesData = filterPaymentsCharges.lstMennualChargesData.Where(i => i.chargeId == pc.ChargeID).FirstOrDefault();
                                // An override equal to the current charge changes nothing, so
                                // charges, comment and gst stay unset and the amounts listed for
                                // the row are used.
                                if (mennualChargesData.charge != pc.charges)
                                {
                                    updatePaymentCharges.charges = mennualChargesData.charge;
                                    updatePaymentCharges.menualchargeComment = " " + mennualChargesData.comment + "";
                                    // GST is recomputed from the overridden amount at a fixed
                                    // factor, for example a charge of 1000 gives gst 180.
                                    updatePaymentCharges.gst = (mennualChargesData.charge) * 0.18;
                                }
                            }
                                // Takes a new value from the transaction-id sequence for each
                                // approved row; it serves as refNo, tranId and gstTranId alike.
                                string TransactionId = Convert.ToString(ClsOracleDataBase.ExecuteScalar("select seq_transactionid.nextval from dual"));
                            dynamic finacleSweepParams = new ExpandoObject();
                            finacleSweepParams.debitAcctNo = pc.ChargeAccountNumber;
                            // Interest and charges are swept to different configured credit
                            // accounts.
                            finacleSweepParams.creditAcctNo = filterPaymentsCharges.isInterest == 1?ConfigurationManager.AppSettings["SweepInteretsCreditAccountNumber"]:ConfigurationManager.AppSettings["SweepChargesCreditAccountNumber"];
                            finacleSweepParams.refNo = TransactionId;
                            finacleSweepParams.tranId = TransactionId;
                            finacleSweepParams.gstTranId = TransactionId;
                            // Uses the override values when they were set and the listed amounts
                            // otherwise, so the transfer matches what is written back.
                            finacleSweepParams.gst = updatePaymentCharges.gst != null ? updatePaymentCharges.gst : pc.GST;
                            finacleSweepParams.txnAmount = updatePaymentCharges.charges != null ? updatePaymentCharges.charges : pc.charges;
                            // "LMS" plus the charge id is how transfer results are matched back to
                            // update records later, by stripping "LMS" and comparing with
                            // chargeId.
                            finacleSweepParams.transParticular = "LMS" + pc.ChargeID.ToString();
                            finacleSweepParams.tranRemarks = "Charges From LMS";
                            lstFinacleSweepParams.Add(finacleSweepParams);
                        }

                        lstUpdatePaymentsCharges.Add(updatePaymentCharges);
                    }
                        
                }

                // No transfer is attempted when nothing was approved, for example on a rejection
                // or when no row qualified.
                if (lstFinacleSweepParams.Count() != 0)
                {
                    List<FundTransferDetails> lstFundTransferStatus = CommanCls.fundTransfer(lstFinacleSweepParams);
                    foreach (var finacleSweepParams in lstFinacleSweepParams)
                    {
                        // A result counts as pending when its refNo matches and creditStatus is
                        // "P"; only then is the same parameter object reused for a GST transfer to
                        // the GST account, with txnAmount switched to the gst value.
                        bool isInPending = lstFundTransferStatus.Where(o => o.refNo == finacleSweepParams.refNo && o.creditStatus == "P").Count() > 0;
                        if (isInPending)
                        {
                            finacleSweepParams.creditAcctNo = ConfigurationManager.AppSettings["GSTCreditAccountNumber"];
                            finacleSweepParams.tranId = finacleSweepParams.gstTranId;
                            finacleSweepParams.txnAmount = finacleSweepParams.gst;
                            lstPendingFinacleSweeps.Add(finacleSweepParams);
                        }
                        else
                        {
                            // Any other outcome sets chargeStatus back to 1 and clears the
                            // approver, so the row returns to the same status that SendForCharge
                            // gives it, and the approval is undone.
                            UpdatePaymentsCharges updatePaymentCharges = lstUpdatePaymentsCharges.Where(i => i.chargeId.ToString() == finacleSweepParams.transParticular.Replace("LMS", "")).FirstOrDefault();
                            updatePaymentCharges.chargeStatus = 1;
                            updatePaymentCharges.chargedOrWiwedOffBy = null;
                        }
                    }
                    List<FundTransferDetails> lstFundTransferStatuspending = new List<FundTransferDetails>();
                    // GST is transferred only for charges; for interest no second transfer is
                    // made, and the GST fields of the update stay unset.
                    if (filterPaymentsCharges.isInterest != 1)
                    {
                        lstFundTransferStatuspending = CommanCls.fundTransfer(lstPendingFinacleSweeps);
                    }
                    // Copies the main transfer outcome onto each matching update record, which is
                    // found by the charge id inside transParticular.
                    foreach (FundTransferDetails item in lstFundTransferStatus)
                    {
                        UpdatePaymentsCharges updatePaymentCharges = lstUpdatePaymentsCharges.Where(i => item.transParticular.Replace("LMS", "") == i.chargeId.ToString()).FirstOrDefault();
                        updatePaymentCharges.creditStatus = item.creditStatus;
                        // A missing reason is stored as "-" rather than an empty element.
                        updatePaymentCharges.rejectReasonDesc = item.rejectReasonDesc == null ? "-" : item.rejectReasonDesc;
                        updatePaymentCharges.rejectReasonCode = item.rejectReasonCode;
                        updatePaymentCharges.tranId = item.tranId;
                        updatePaymentCharges.refNo = item.refNo;

                        
                        // The GST transfer was given the same tranId as the main one, because
                        // gstTranId copies the sequence value, so the GST result is paired with
                        // its charge by tranId.
                        if (filterPaymentsCharges.isInterest != 1 && lstFundTransferStatuspending != null && lstFundTransferStatuspending.Where(i => item.tranId == i.tranId).Count() > 0)
                        {
                            FundTransferDetails item2 = lstFundTransferStatuspending.Where(i => item.tranId == i.tranId).FirstOrDefault();
                            updatePaymentCharges.gstCreditStatus = item2.creditStatus;
                            updatePaymentCharges.gstRejectReasonDesc = item2.rejectReasonDesc;
                            updatePaymentCharges.gstRejectReasonCode = item2.rejectReasonCode;
                            updatePaymentCharges.gstStanId = item2.stanId;
                        }
                    }
                }
                // Writes every processed row, including rejections, approvals reset to 1 after a
                // failed transfer, and the transfer details gathered above.
                UpdatePaymentsCharges(lstUpdatePaymentsCharges, filterPaymentsCharges);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return true;

        }
        /// <summary>
        /// Approves or rejects reversal requests. For charged rows pending reversal that another
        /// user sent, approval transfers the charge amount back from the sweep account to the
        /// customer's account. The result of that transfer then decides whether waiveOffStatus
        /// stays at 2 or returns to 1.
        /// </summary>
        public bool reversalApproveReject(FilterPaymentsCharges filterPaymentsCharges)
        {
            try
            {
                OptPaymentCharges optPaymentCharges = GetPaymentChargesList(filterPaymentsCharges);
                clsEncr clsEncr = new clsEncr();
                List<UpdatePaymentsCharges> lstUpdatePaymentsCharges = new List<UpdatePaymentsCharges>();
                List<dynamic> lstFinacleSweepParams = new List<dynamic>();

                foreach (PaymentCharges pc in optPaymentCharges.PaymentCharges)
                {
                    // The sendForReverseBy check keeps the requester from approving their own
                    // reversal; it is evaluated only after the status checks pass.
                    if (pc.chargeStatus == "Charged" && pc.WaiveStatus == "Pending" && Convert.ToInt32(clsEncr.DecryptStringAES(pc.sendForReverseBy)) != Convert.ToInt32(clsEncr.DecryptStringAES(filterPaymentsCharges.LoginUserId)))
                    {
                        if (filterPaymentsCharges.ApprovalStatus == "A")
                        {
                            
                            string TransactionId = Convert.ToString(ClsOracleDataBase.ExecuteScalar("select seq_transactionid.nextval from dual"));
                            dynamic finacleSweepParams = new ExpandoObject();
                            // Debit and credit are the reverse of chargeApproveReject: the sweep
                            // account pays and the customer's charge account receives.
                            finacleSweepParams.debitAcctNo = filterPaymentsCharges.isInterest == 1 ? ConfigurationManager.AppSettings["SweepInteretsCreditAccountNumber"] : ConfigurationManager.AppSettings["SweepChargesCreditAccountNumber"]; ;
                            finacleSweepParams.creditAcctNo = pc.ChargeAccountNumber;
                            finacleSweepParams.refNo = TransactionId;
                            finacleSweepParams.tranId = TransactionId;                            
                            // Only the charge amount is returned here; GST is refunded separately
                            // by reversalApproveRejectGst.
                            finacleSweepParams.txnAmount = pc.charges;
                            finacleSweepParams.transParticular = "LMS" + pc.ChargeID.ToString();
                            finacleSweepParams.tranRemarks = "Charges From LMS";
                            lstFinacleSweepParams.Add(finacleSweepParams);
                        }               

                        UpdatePaymentsCharges updatePaymentCharges = new UpdatePaymentsCharges();
                        updatePaymentCharges.chargeId = pc.ChargeID;

                        // Approval gives 2 and rejection gives 3; a rejection makes no transfer
                        // and keeps 3.
                        updatePaymentCharges.waiveOffStatus = filterPaymentsCharges.ApprovalStatus == "A" ? 2 : 3;
                        updatePaymentCharges.reveseOrRejectBy = Convert.ToInt32(clsEncr.DecryptStringAES(filterPaymentsCharges.LoginUserId));
                        lstUpdatePaymentsCharges.Add(updatePaymentCharges);
                    }
                }
                if (lstFinacleSweepParams.Count() != 0)
                {
                    List<FundTransferDetails> lstFundTransferStatus = CommanCls.fundTransfer(lstFinacleSweepParams);
                    foreach (FundTransferDetails item in lstFundTransferStatus)
                    {
                        UpdatePaymentsCharges updatePaymentCharges = lstUpdatePaymentsCharges.Where(i => item.transParticular.Replace("LMS", "") == i.chargeId.ToString()).FirstOrDefault();

                        // Here any status other than "P" counts as failed: the reversal goes back
                        // to 1 and the approver is cleared, while the transfer details are still
                        // recorded below.
                        if (item.creditStatus != "P")
                        {
                            updatePaymentCharges.waiveOffStatus = 1;
                            updatePaymentCharges.reveseOrRejectBy = null;
                        }                        

                        updatePaymentCharges.reversalCreditStatus = item.creditStatus;
                        updatePaymentCharges.reversalRejectReasonDesc = item.rejectReasonDesc == null ? "-" : item.rejectReasonDesc;
                        updatePaymentCharges.reversalRejectReasonCode = item.rejectReasonCode;
                        updatePaymentCharges.reversalTranId = item.tranId;
                        updatePaymentCharges.reversalRefNo = item.refNo;

                    }
                }
                UpdatePaymentsCharges(lstUpdatePaymentsCharges, filterPaymentsCharges);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return true;

        }
        /// <summary>
        /// The GST counterpart of reversalApproveReject. It works on WaiveStatusGst and
        /// sendForReverseGstBy, refunds pc.GST from the configured
        /// PaymentsChargesCreditAccountNumber to the customer's account, and stores results in the
        /// …Gst fields. Interest and charges are treated alike here.
        /// </summary>
        public bool reversalApproveRejectGst(FilterPaymentsCharges filterPaymentsCharges)
        {
            try
            {
                OptPaymentCharges optPaymentCharges = GetPaymentChargesList(filterPaymentsCharges);
                clsEncr clsEncr = new clsEncr();
                List<UpdatePaymentsCharges> lstUpdatePaymentsCharges = new List<UpdatePaymentsCharges>();
                List<dynamic> lstFinacleSweepParams = new List<dynamic>();

                foreach (PaymentCharges pc in optPaymentCharges.PaymentCharges)
                {
                    if (pc.chargeStatus == "Charged" && pc.WaiveStatusGst == "Pending" && Convert.ToInt32(clsEncr.DecryptStringAES(pc.sendForReverseGstBy)) != Convert.ToInt32(clsEncr.DecryptStringAES(filterPaymentsCharges.LoginUserId)))
                    {
                        if (filterPaymentsCharges.ApprovalStatus == "A")
                        {

                            string TransactionId = Convert.ToString(ClsOracleDataBase.ExecuteScalar("select seq_transactionid.nextval from dual"));
                            dynamic finacleSweepParams = new ExpandoObject();
                            // The debit account is the same for interest and charges, unlike the
                            // charge reversal, which picks its account by isInterest.
                            finacleSweepParams.debitAcctNo = ConfigurationManager.AppSettings["PaymentsChargesCreditAccountNumber"];
                            finacleSweepParams.creditAcctNo = pc.ChargeAccountNumber;
                            finacleSweepParams.refNo = TransactionId;
                            finacleSweepParams.tranId = TransactionId;
                            finacleSweepParams.txnAmount = pc.GST;
                            finacleSweepParams.transParticular = "LMS" + pc.ChargeID.ToString();
                            finacleSweepParams.tranRemarks = "GST Reversal From LMS";
                            lstFinacleSweepParams.Add(finacleSweepParams);
                        }

                        UpdatePaymentsCharges updatePaymentCharges = new UpdatePaymentsCharges();
                        updatePaymentCharges.chargeId = pc.ChargeID;

                        updatePaymentCharges.waiveOffStatusGst = filterPaymentsCharges.ApprovalStatus == "A" ? 2 : 3;
                        updatePaymentCharges.reveseOrRejectGstBy = Convert.ToInt32(clsEncr.DecryptStringAES(filterPaymentsCharges.LoginUserId));
                        lstUpdatePaymentsCharges.Add(updatePaymentCharges);
                    }
                }
                if (lstFinacleSweepParams.Count() != 0)
                {
                    List<FundTransferDetails> lstFundTransferStatus = CommanCls.fundTransfer(lstFinacleSweepParams);
                    foreach (FundTransferDetails item in lstFundTransferStatus)
                    {
                        UpdatePaymentsCharges updatePaymentCharges = lstUpdatePaymentsCharges.Where(i => item.transParticular.Replace("LMS", "") == i.chargeId.ToString()).FirstOrDefault();

                        // As in the charge reversal, a result other than "P" returns
                        // waiveOffStatusGst to 1 and clears the approver.
                        if (item.creditStatus != "P")
                        {
                            updatePaymentCharges.waiveOffStatusGst = 1;
                            updatePaymentCharges.reveseOrRejectGstBy = null;
                        }
                        
                        updatePaymentCharges.reversalCreditStatusGst = item.creditStatus;
                        updatePaymentCharges.reversalRejectReasonDescGst = item.rejectReasonDesc == null ? "-" : item.rejectReasonDesc;
                        updatePaymentCharges.reversalRejectReasonCodeGst = item.rejectReasonCode;
                        updatePaymentCharges.reversalTranIdGst = item.tranId;
                        updatePaymentCharges.reversalRefNoGst = item.refNo;

                    }
                }
                UpdatePaymentsCharges(lstUpdatePaymentsCharges, filterPaymentsCharges);

            }
            catch (Exception ex)
            {

                throw ex;
            }
            return true;
        }
        /// <summary>
        /// Turns the update records into one XML document per batch of up to 1000 rows and passes
        /// each to the updatePayments…s procedure as a CLOB. An empty list never reaches the flush
        /// condition, so no procedure call is made.
        /// </summary>
        public void UpdatePaymentsCharges(List<UpdatePaymentsCharges> lstUpdatePaymentsCharges, FilterPaymentsCharges filterPaymentsCharges)
        {
            try
            {
                StringBuilder strxml = new StringBuilder();
                strxml.Append("<rows>");
                OracleCommand cmd = new OracleCommand();
                // Capitalised prefix, so the procedure is "updatePaymentsCharges" or
                // "updatePaymentsInterests" and the element names are, for example, ChargeId and
                // ChargeStatus.
                string chargeInterest= filterPaymentsCharges.isInterest == 1 ? "Interest" : "Charge";
                int ItemCount = 0;
                foreach (UpdatePaymentsCharges updatePaymentsCharges in lstUpdatePaymentsCharges)
                {
                    ItemCount = ItemCount + 1;
                    // Numeric and id fields are written with ToString without escaping; string
                    // fields go through XmlText, so null becomes an empty element. With the
                    // "Charge" prefix the approver element becomes ChargedOrWiwedOffBy, and with
                    // "Interest" it becomes InterestdOrWiwedOffBy. The element names must match
                    // what the procedure parses.
                    strxml.Append("<xmldata> <"+chargeInterest+"Id>" + updatePaymentsCharges.chargeId.ToString() + "</"+ chargeInterest+"Id><" + chargeInterest + "Status>" + updatePaymentsCharges.chargeStatus.ToString() + "</" + chargeInterest + "Status>" +
                                  "<waiveOffStatus>" + updatePaymentsCharges.waiveOffStatus.ToString() + "</waiveOffStatus><waiveOffStatusGst>" + updatePaymentsCharges.waiveOffStatusGst.ToString() + "</waiveOffStatusGst><sendFor" + chargeInterest + "By>" + updatePaymentsCharges.sendForChargeBy.ToString() + "</sendFor" + chargeInterest + "By>" +
                                  "<" + chargeInterest + "dOrWiwedOffBy>" + updatePaymentsCharges.chargedOrWiwedOffBy.ToString() + "</" + chargeInterest + "dOrWiwedOffBy><transBalance>" + updatePaymentsCharges.transBalance.ToString() + "</transBalance><transCount>" + updatePaymentsCharges.transCount.ToString() + "</transCount>" +
                                  "<" + chargeInterest + "s>" + updatePaymentsCharges.charges.ToString() + "</" + chargeInterest + "s><gst>" + updatePaymentsCharges.gst.ToString() + "</gst><creditStatus>" + XmlText(updatePaymentsCharges.creditStatus) + "</creditStatus><rejectReasonDesc>" + XmlText(updatePaymentsCharges.rejectReasonDesc) + "</rejectReasonDesc>" +
                                  "<rejectReasonCode>" + XmlText(updatePaymentsCharges.rejectReasonCode) + "</rejectReasonCode><tranId>" + XmlText(updatePaymentsCharges.tranId) + "</tranId><refNo>" + XmlText(updatePaymentsCharges.refNo) + "</refNo><gstCreditStatus>" + XmlText(updatePaymentsCharges.gstCreditStatus) + "</gstCreditStatus>" + 
                                  "<gstRejectReasonDesc>" + XmlText(updatePaymentsCharges.gstRejectReasonDesc) + "</gstRejectReasonDesc><gstRejectReasonCode>" + XmlText(updatePaymentsCharges.gstRejectReasonCode) + "</gstRejectReasonCode><gstStanId>" + XmlText(updatePaymentsCharges.gstStanId) + "</gstStanId>" +
                                  "<sendForReverseBy>" + updatePaymentsCharges.sendForReverseBy.ToString() + "</sendForReverseBy><reveseOrRejectBy>" + updatePaymentsCharges.reveseOrRejectBy.ToString() + "</reveseOrRejectBy>" +
                                  "<reversalCreditStatus>" + XmlText(updatePaymentsCharges.reversalCreditStatus) + "</reversalCreditStatus><reversalRejectReasonDesc>" + XmlText(updatePaymentsCharges.reversalRejectReasonDesc) + "</reversalRejectReasonDesc><reversalRejectReasonCode>" + XmlText(updatePaymentsCharges.reversalRejectReasonCode) + "</reversalRejectReasonCode>" + 
                                  "<reversalTranId>" + XmlText(updatePaymentsCharges.reversalTranId) + "</reversalTranId><reversalRefNo>" + XmlText(updatePaymentsCharges.reversalRefNo) + "</reversalRefNo>" +
                                  "<sendForReverseGstBy>" + updatePaymentsCharges.sendForReverseGstBy.ToString() + "</sendForReverseGstBy><reveseOrRejectGstBy>" + updatePaymentsCharges.reveseOrRejectGstBy.ToString() + "</reveseOrRejectGstBy>" +
                                  "<reversalCreditStatusGst>" + XmlText(updatePaymentsCharges.reversalCreditStatusGst) + "</reversalCreditStatusGst><reversalRejectReasonDescGst>" + XmlText(updatePaymentsCharges.reversalRejectReasonDescGst) + "</reversalRejectReasonDescGst>" +
                                  "<reversalRejectReasonCodeGst>" + XmlText(updatePaymentsCharges.reversalRejectReasonCodeGst) + "</reversalRejectReasonCodeGst><reversalTranIdGst>" + XmlText(updatePaymentsCharges.reversalTranIdGst) + "</reversalTranIdGst><reversalRefNoGst>" + XmlText(updatePaymentsCharges.reversalRefNoGst) + "</reversalRefNoGst>" +
                                  "<menual"+chargeInterest+"Comment>" + XmlText(updatePaymentsCharges.menualchargeComment) + "</menual" + chargeInterest + "Comment>" +
                                  "</xmldata>");

                    // Flushes on every 1000th row and on the last row; for example, 2500 records
                    // are sent as calls of 1000, 1000 and 500 rows.
                    if (ItemCount % 1000 == 0 || ItemCount == lstUpdatePaymentsCharges.Count)
                    {
                        strxml.Append("</rows>");

                        // A new command for each batch, so the p_xmlData parameter is not added
                        // twice.
                        cmd = new OracleCommand();
                        cmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = strxml.ToString();

                        // GetDataSet is used only to run the procedure; its result is ignored.
                        ClsOracleDataBase.GetDataSet("updatePayments" + chargeInterest + "s", cmd);

                        // Starts the next batch with a fresh root element; after the final flush
                        // this leftover "<rows>" is never sent.
                        strxml = new StringBuilder();

                        strxml.Append("<rows>");
                    }

                }
            }
            catch (Exception ex)
            {
                // Logs with the method name before rethrowing. Batches already sent stay applied,
                // since each call is separate.
                CommanCls.logerrors("PaymentChargesApi", "UpdatePaymentsCharges", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns "" for null and otherwise escapes the characters &lt;, &gt;, &amp;, " and ' with
        /// SecurityElement.Escape, so text from transfer results and manual comments cannot break
        /// the XML structure.
        /// </summary>
        private static string XmlText(object value)
        {
            return value == null ? "" : SecurityElement.Escape(value.ToString());
        }


    }
}
