/*
 * Manages sweep charge or interest records kept in Oracle through a send-then-approve workflow.
 * Every action method first reloads the matching rows through GetSweepChargesList using the
 * caller's filter. It then keeps only rows whose status fits that step and builds
 * UpdateSweepCharges objects for them. For approvals it also posts fund transfers through
 * CommanCls.fundTransfer and copies each response onto the matching update. All updates are then
 * handed to UpdateSweepCharges, which saves them as batched XML. The isInterest flag switches both
 * the stored procedure names and the column and element names between the charge and interest
 * variants. User ids travel AES-encrypted through clsEncr and are decrypted to integers before
 * they are compared or stored.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Security;
using System.Text;
using System.Web.Http.Results;

namespace LMSBankApi.OracleServices
{
    /// <summary>
    /// Each method runs on its own, with no required call order, but the action methods depend on
    /// GetSweepChargesList returning status strings and encrypted user ids in the exact forms their
    /// conditions test.
    /// </summary>
    public class SweepChargeOracBal
    {
        /// <summary>
        /// Shared by GetSweepChargesList, GetCustomerListForSweepCharges and
        /// UpdateSweepCharesOnEffectiveDate, which each replace it with a new command before use.
        /// GetSweepChargesList reads its output parameter back from this same object after
        /// execution.
        /// </summary>
        OracleCommand cmd;
        clsEncr clsEncr = new clsEncr();
        double GSTRate = Convert.ToDouble(ConfigurationManager.AppSettings["GSTRate"]);

        /// <summary>
        /// Get Sweep Charges list
        /// </summary>
        /// <param name="filterSweepCharges"></param>
        /// <returns></returns>
        public OptSweepCharges GetSweepChargesList(FilterSweepCharges filterSweepCharges)
        {
            // Set before the try so it is always assigned. It becomes the lower-case prefix used
            // in both the procedure name and the column names.
            string chargeInterest = "";
            List<SweepCharges> sweepCharges = new List<SweepCharges>();

            clsEncr encryptDecrypt = new clsEncr();
            // With no LoginUserId the procedure receives user id 0. Otherwise the encrypted id is
            // decrypted and later converted with Convert.ToInt32, which throws if the decrypted
            // text is not numeric.
            string userId = "0";
            if (filterSweepCharges != null && filterSweepCharges.LoginUserId != null && filterSweepCharges.LoginUserId != "")
            {
                userId = encryptDecrypt.DecryptStringAES(filterSweepCharges.LoginUserId);
            }

            List<string> customerNames = new List<string>();

            int totalNoOfRecords = 0;
            try
            {
                // The flag chooses the naming family. For example, with isInterest 1 and
                // ModuleName "X" the procedure becomes "getXinterests", and columns such as
                // "interestId" and "interestStatusName" are read. Any other value gives
                // "getXcharges" and "chargeId".
                chargeInterest = filterSweepCharges.isInterest == 1 ? "interest" : "charge";

                cmd = new OracleCommand();
                cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = Convert.ToInt32(userId);
                cmd.Parameters.Add("p_customerName", OracleDbType.Varchar2).Value = filterSweepCharges.customerName;
                cmd.Parameters.Add("p_chargeType", OracleDbType.Varchar2).Value = filterSweepCharges.chargeType;
                // Dates are parsed with the current culture and resent as dd-MMM-yyyy text. A null
                // or empty date is sent as a null parameter instead.
                cmd.Parameters.Add("p_FromDate", OracleDbType.Varchar2).Value = string.IsNullOrEmpty(filterSweepCharges.FromDate) ? null : Convert.ToDateTime(filterSweepCharges.FromDate).ToString("dd-MMM-yyyy");
                cmd.Parameters.Add("p_ToDate", OracleDbType.Varchar2).Value = string.IsNullOrEmpty(filterSweepCharges.ToDate) ? null : Convert.ToDateTime(filterSweepCharges.ToDate).ToString("dd-MMM-yyyy");
                cmd.Parameters.Add("p_chargeStatus", OracleDbType.Varchar2).Value = filterSweepCharges.chargeStatus;
                cmd.Parameters.Add("p_waiveoffstatus", OracleDbType.Varchar2).Value = filterSweepCharges.waiveoffstatus;
                cmd.Parameters.Add("p_waiveoffstatusgst", OracleDbType.Varchar2).Value = filterSweepCharges.waiveoffstatusgst;
                cmd.Parameters.Add("p_SortValue", OracleDbType.Varchar2).Value = filterSweepCharges.SortValue;
                // The Ids string is passed as a CLOB rather than Varchar2, so a long selection
                // list is not cut to Varchar2 size.
                cmd.Parameters.Add("p_Ids", OracleDbType.Clob).Value = filterSweepCharges.Ids;
                cmd.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = filterSweepCharges.PageNo;
                cmd.Parameters.Add("p_PageSize", OracleDbType.Int32).Value = filterSweepCharges.PageSize;

                // Output-only parameter. The procedure fills it with the full match count, which
                // is read at the end after the data set has been loaded.
                cmd.Parameters.Add("p_TotalNoOfRecords", OracleDbType.Int32).Direction = ParameterDirection.Output;

                // The code requires the returned data set to hold at least two tables: the page of
                // charge rows first, then the customer names.
                DataSet dsSweepCharges = ClsOracleDataBase.GetDataSet("get" + filterSweepCharges.ModuleName + chargeInterest + "s", cmd);

                if (dsSweepCharges.Tables[0].Rows.Count > 0)
                {
                    // Empty numeric columns become 0 instead of failing conversion. Audit user ids
                    // are re-encrypted only in the statuses where they apply and are empty
                    // otherwise. For example, a "Pending" row carries sendForChargeBy, and a
                    // "Charged" row whose waiveoffstatus is "Pending" carries sendForReverseBy.
                    // The status texts, including "Waiwed Off", are compared exactly as spelled.
                    // isMennualChargeAllowed becomes 1 only when the column text is "1".
                    sweepCharges = dsSweepCharges.Tables[0].Rows.Cast<DataRow>().Select(dr => new SweepCharges
                    {
                        ChargeID = Convert.ToInt32(dr[chargeInterest + "Id"]),
                        CustomerId = Convert.ToInt32(dr["customerId"]),
                        CustomerName = Convert.ToString(dr["CustomerName"]),
                        ChargeAccountNumber = Convert.ToString(dr[chargeInterest + "AccountNumber"]),
                        AccountNumber = Convert.ToString(dr["AccountNumber"]),
                        TransactionId = Convert.ToString(dr["transactionId"]),
                        FromAccountName = dr["fromAccount"].ToString(),
                        ToAccountName = dr["toAccount"].ToString(),

                        BalanceTransfer = Convert.ToDouble(dr["transBalance"].ToString() == "" ? "0" : dr["transBalance"]),
                        NumberOfTransaction = Convert.ToInt32(dr["transCount"].ToString() == "" ? "0" : dr["transCount"]),
                        charges = Convert.ToDouble(dr[chargeInterest + "s"].ToString() == "" ? "0" : dr[chargeInterest + "s"]),
                        chargeStatus = dr[chargeInterest + "StatusName"].ToString(),
                        GSTStatus = dr["Gst" + chargeInterest + "Status"].ToString(),
                        GST = Convert.ToDouble(dr["gst"].ToString() == "" ? "0" : dr["gst"]),

                        WaiveStatus = dr["waiveoffstatus"].ToString(),
                        WaiveStatusGst = dr["waiveoffstatusgst"].ToString(),
                        TransactionDate = (dr["tranDate"]).ToString(),

                        ChargeType = dr[chargeInterest + "TypeName"].ToString(),
                        sendForChargeBy = dr[chargeInterest + "StatusName"].ToString() == "Pending" ? encryptDecrypt.EncryptStringAES(dr["sendFor" + chargeInterest + "By"].ToString()) : "",
                        chargedOrWiwedOffBy = (dr[chargeInterest + "StatusName"].ToString() == "Charged" || dr[chargeInterest + "StatusName"].ToString() == "Waiwed Off") ? encryptDecrypt.EncryptStringAES(dr[chargeInterest + "dOrWiwedOffBy"].ToString()) : "",
                        sendForReverseBy = dr[chargeInterest + "StatusName"].ToString() == "Charged" && dr["waiveoffstatus"].ToString() == "Pending" ? encryptDecrypt.EncryptStringAES(dr["sendForReverseBy"].ToString()) : "",
                        reveseOrRejectBy = dr[chargeInterest + "StatusName"].ToString() == "Charged" && (dr["waiveoffstatus"].ToString() == "Approved" || dr["waiveoffstatus"].ToString() == "Rejected") ? encryptDecrypt.EncryptStringAES(dr["reveseOrRejectBy"].ToString()) : "",
                        sendForReverseGstBy = dr[chargeInterest + "StatusName"].ToString() == "Charged" && dr["waiveoffstatusgst"].ToString() == "Pending" ? encryptDecrypt.EncryptStringAES(dr["sendForReverseGstBy"].ToString()) : "",
                        reveseOrRejectGstBy = dr[chargeInterest + "StatusName"].ToString() == "Charged" && (dr["waiveoffstatusgst"].ToString() == "Approved" || dr["waiveoffstatusgst"].ToString() == "Rejected") ? encryptDecrypt.EncryptStringAES(dr["reveseOrRejectGstBy"].ToString()) : "",
                        isMennualChargeAllowed = Convert.ToString(dr["isMenuual" + chargeInterest + "Allowed"]) == "1" == true ? 1 : 0,
                        menualchargeComment = Convert.ToString(dr["menual" + chargeInterest + "Comment"]),
                        TransStatus = Convert.ToString(dr["rejectReasonDesc"])
                    }).ToList();

                }

                // The second table lists customer names, returned next to the page of rows.
                if (dsSweepCharges.Tables[1].Rows.Count > 0)
                {
                    customerNames = dsSweepCharges.Tables[1].Rows.Cast<DataRow>().Select(dr => Convert.ToString(dr["CustomerName"])).ToList();
                }

                // The output parameter value is converted through its string form to an int total
                // for paging.
                totalNoOfRecords = Convert.ToInt32(cmd.Parameters["p_TotalNoOfRecords"].Value.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return new OptSweepCharges
            {
                SweepCharges = sweepCharges,
                TotalNoOfRecords = totalNoOfRecords,
                CustomerNames = customerNames
            };
        }

        /// <summary>
        /// Send for charge selected sweep charges
        /// </summary>
        /// <param name="filterSweepCharges"></param>
        /// <returns></returns>
        public bool SendForCharge(FilterSweepCharges filterSweepCharges)
        {
            try
            {
                // Reloads the rows with the caller's own filter, so the Ids, page and status
                // filters decide which rows this step can touch.
                OptSweepCharges optSweepCharges = GetSweepChargesList(filterSweepCharges);
                clsEncr clsEncr = new clsEncr();

                List<UpdateSweepCharges> lstUpdateSweepChargesData = new List<UpdateSweepCharges>();
                foreach (SweepCharges sc in optSweepCharges.SweepCharges)
                {
                    // Only "Uncharged" rows are sent. Rows in any other status are silently
                    // skipped, so sending the same selection twice changes nothing the second
                    // time.
                    if (sc.chargeStatus == "Uncharged")
                    {
                        UpdateSweepCharges editSweepCharge = new UpdateSweepCharges();
                        editSweepCharge.chargeId = sc.ChargeID;
                        // Status code 1 marks the row as sent for charging. chargeApproveReject
                        // also falls back to code 1 when a posting is not successful. The listed
                        // amounts and GST are copied so the saved row keeps the figures the sender
                        // saw.
                        editSweepCharge.chargeStatus = 1;
                        editSweepCharge.transBalance = sc.BalanceTransfer;
                        editSweepCharge.transCount = sc.NumberOfTransaction;
                        editSweepCharge.charges = sc.charges;
                        editSweepCharge.gst = sc.GST;
                        // The sender's encrypted login id is decrypted once per row and stored as
                        // an int.
                        editSweepCharge.sendForChargeBy = Convert.ToInt32(clsEncr.DecryptStringAES(filterSweepCharges.LoginUserId));
                        lstUpdateSweepChargesData.Add(editSweepCharge);
                    }
                }
                // Called even when no row qualified. An empty list makes UpdateSweepCharges run no
                // procedure at all.
                UpdateSweepCharges(lstUpdateSweepChargesData, filterSweepCharges);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Send for reverse selected sweep charges
        /// </summary>
        /// <param name="filterSweepCharges"></param>
        /// <returns></returns>
        public bool SendForReverse(FilterSweepCharges filterSweepCharges)
        {
            try
            {
                // Same reload-and-filter pattern as SendForCharge, but it acts on already charged
                // rows.
                OptSweepCharges optSweepCharges = GetSweepChargesList(filterSweepCharges);
                clsEncr clsEncr = new clsEncr();

                List<UpdateSweepCharges> lstUpdateSweepChargesData = new List<UpdateSweepCharges>();
                foreach (SweepCharges sc in optSweepCharges.SweepCharges)
                {
                    // Only charged rows with no waive-off in progress ("Not Applicable") are sent.
                    // waiveOffStatus 1 marks the reversal request, which reversalApproveReject
                    // later expects to read back as "Pending".
                    if (sc.chargeStatus == "Charged" && sc.WaiveStatus == "Not Applicable")
                    {
                        UpdateSweepCharges editSweepCharge = new UpdateSweepCharges();
                        editSweepCharge.chargeId = sc.ChargeID;
                        editSweepCharge.waiveOffStatus = 1;
                        editSweepCharge.sendForReverseBy = Convert.ToInt32(clsEncr.DecryptStringAES(filterSweepCharges.LoginUserId));
                        lstUpdateSweepChargesData.Add(editSweepCharge);
                    }
                }
                UpdateSweepCharges(lstUpdateSweepChargesData, filterSweepCharges);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Send for GST reverse selected sweep charges
        /// </summary>
        /// <param name="filterSweepCharges"></param>
        /// <returns></returns>
        public bool SendForReverseGst(FilterSweepCharges filterSweepCharges)
        {
            try
            {
                // Mirrors SendForReverse but tracks the GST reversal through its own
                // waiveOffStatusGst and sendForReverseGstBy fields. This lets the charge and its
                // GST be reversed independently.
                OptSweepCharges optSweepCharges = GetSweepChargesList(filterSweepCharges);
                clsEncr clsEncr = new clsEncr();

                List<UpdateSweepCharges> lstUpdateSweepChargesData = new List<UpdateSweepCharges>();
                foreach (SweepCharges sc in optSweepCharges.SweepCharges)
                {
                    if (sc.chargeStatus == "Charged" && sc.WaiveStatusGst == "Not Applicable")
                    {
                        UpdateSweepCharges editSweepCharge = new UpdateSweepCharges();
                        editSweepCharge.chargeId = sc.ChargeID;
                        editSweepCharge.waiveOffStatusGst = 1;
                        editSweepCharge.sendForReverseGstBy = Convert.ToInt32(clsEncr.DecryptStringAES(filterSweepCharges.LoginUserId));
                        lstUpdateSweepChargesData.Add(editSweepCharge);
                    }
                }
                UpdateSweepCharges(lstUpdateSweepChargesData, filterSweepCharges);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Approve or reject selected sweep charges
        /// </summary>
        /// <param name="filterSweepCharges"></param>
        /// <returns></returns>
        public bool chargeApproveReject(FilterSweepCharges filterSweepCharges)
        {
            try
            {
                // Checker step for charges sent through SendForCharge. It approves with money
                // movement or rejects without it, depending on ApprovalStatus.
                OptSweepCharges optSweepCharges = GetSweepChargesList(filterSweepCharges);
                clsEncr clsEncr = new clsEncr();

                List<UpdateSweepCharges> lstUpdateSweepChargesData = new List<UpdateSweepCharges>();
                // Main charge postings and their follow-up GST postings are kept in separate lists
                // because GST is posted only after the main posting succeeds.
                List<dynamic> lstFinacleSweepPosting = new List<dynamic>();
                List<dynamic> lstFinacleGstSweepPosting = new List<dynamic>();

                foreach (SweepCharges sc in optSweepCharges.SweepCharges)
                {
                    // Only pending rows whose sender differs from the current user are processed,
                    // so a user cannot approve their own request. sendForChargeBy is non-empty
                    // here because GetSweepChargesList encrypts it for every "Pending" row.
                    if (sc.chargeStatus == "Pending" && Convert.ToInt32(clsEncr.DecryptStringAES(sc.sendForChargeBy)) != Convert.ToInt32(clsEncr.DecryptStringAES(filterSweepCharges.LoginUserId)))
                    {
                        UpdateSweepCharges editSweepCharge = new UpdateSweepCharges();
                        editSweepCharge.chargeId = sc.ChargeID;
                        // ApprovalStatus "A" gives status 2, and any other value, including null,
                        // gives status 3.
                        editSweepCharge.chargeStatus = filterSweepCharges.ApprovalStatus == "A" ? 2 : 3;
                        editSweepCharge.chargedOrWiwedOffBy = Convert.ToInt32(clsEncr.DecryptStringAES(filterSweepCharges.LoginUserId));

                        // Only an approval moves money. A rejection just records status 3 and the
                        // checker.
                        if (filterSweepCharges.ApprovalStatus == "A")
                        {
                            // check mennual charge allowed
                            if (sc.isMennualChargeAllowed == 1 && filterSweepCharges.lstMennualChargesData.Where(i => i.chargeId == sc.ChargeID).Count() > 0)
                            {
                                var charge = filterSweepCharges.lstMennualChargesData.Where(i => i.chargeId == sc.ChargeID).FirstOrDefault();
                                if (charge.charge != sc.charges)
                                {
                                    editSweepCharge.charges = charge.charge;
                                    editSweepCharge.menualchargeComment = " " + charge.comment;
                                    // GST on an overridden amount is recomputed at 18 percent, so
                                    // a manual charge of 100 gives gst 18. The comment is stored
                                    // with a leading space.
                                    editSweepCharge.gst = charge.charge * 0.18;
                                }
                            }

                            // A new sequence value per row serves as refNo, tranId and gstTranId.
                            // This lets the main response be matched by refNo and the later GST
                            // response be matched by the same tranId.
                            string tranId = Convert.ToString(ClsOracleDataBase.ExecuteScalar("select seq_transactionid.nextval from dual"));

                            dynamic finacleSweepParams = new ExpandoObject();
                            finacleSweepParams.debitAcctNo = sc.ChargeAccountNumber;
                            finacleSweepParams.creditAcctNo = ConfigurationManager.AppSettings["SweepChargesCreditAccountNumber"];
                            finacleSweepParams.refNo = tranId;
                            finacleSweepParams.tranId = tranId;
                            finacleSweepParams.gstTranId = tranId;
                            // The override values stay null unless a manual amount was applied. In
                            // that case the listed figures are posted: a row listed with charges
                            // 50 and GST 9 posts txnAmount 50 and keeps gst 9 for the follow-up
                            // posting.
                            finacleSweepParams.gst = editSweepCharge.gst == null ? sc.GST : editSweepCharge.gst;
                            finacleSweepParams.txnAmount = editSweepCharge.charges == null ? sc.charges : editSweepCharge.charges;
                            // The "LMS" prefix plus charge id is how responses are mapped back to
                            // updates. For example, charge 42 gives "LMS42", which is stripped
                            // back to "42" when matching.
                            finacleSweepParams.transParticular = "LMS" + sc.ChargeID.ToString();
                            finacleSweepParams.tranRemarks = "Charges From LMS";
                            lstFinacleSweepPosting.Add(finacleSweepParams);
                        }
                        lstUpdateSweepChargesData.Add(editSweepCharge);
                    }
                }

                // Skipped when everything was rejected or nothing qualified, so no transfer call
                // is made.
                if (lstFinacleSweepPosting.Count() > 0)
                {
                    List<FundTransferDetails> lstSweepCharges = CommanCls.fundTransfer(lstFinacleSweepPosting);

                    foreach (var finacleSweepParams in lstFinacleSweepPosting)
                    {
                        // A main posting with credit status "P" queues the GST posting by reusing
                        // the same object. Its credit account switches to the GST account and its
                        // amount to the GST, while the debit stays on the customer's charge
                        // account.
                        if (lstSweepCharges.Where(o => o.refNo == finacleSweepParams.refNo && o.creditStatus == "P").Count() > 0)
                        {
                            finacleSweepParams.creditAcctNo = ConfigurationManager.AppSettings["GSTCreditAccountNumber"];
                            finacleSweepParams.tranId = finacleSweepParams.gstTranId;
                            finacleSweepParams.txnAmount = finacleSweepParams.gst;
                            lstFinacleGstSweepPosting.Add(finacleSweepParams);
                        }
                        else
                        {
                            // If the main posting is not "P", the row goes back to status 1 and
                            // the checker is cleared. It stays awaiting approval instead of being
                            // saved as charged.
                            UpdateSweepCharges editCharge = lstUpdateSweepChargesData.Where(i => (i.chargeId).ToString() == (finacleSweepParams.transParticular.Replace("LMS", ""))).FirstOrDefault();
                            editCharge.chargeStatus = 1;
                            editCharge.chargedOrWiwedOffBy = null;
                        }
                    }

                    List<FundTransferDetails> lstSweepChargesGst = new List<FundTransferDetails>();
                    // Interest rows get no GST posting, so the GST list stays empty for them.
                    if (filterSweepCharges.isInterest != 1)
                    { 
                        lstSweepChargesGst = CommanCls.fundTransfer(lstFinacleGstSweepPosting);
                    }

                    // Each main response is copied onto its update by charge id. A missing reject
                    // description is stored as "-".
                    foreach (FundTransferDetails item in lstSweepCharges)
                    {
                        UpdateSweepCharges editSweepCharge = lstUpdateSweepChargesData.Where(i => item.transParticular.Replace("LMS", "") == (i.chargeId).ToString()).FirstOrDefault();
                        editSweepCharge.creditStatus = item.creditStatus;
                        editSweepCharge.rejectReasonDesc = item.rejectReasonDesc == null ? "-" : item.rejectReasonDesc;
                        editSweepCharge.rejectReasonCode = item.rejectReasonCode;
                        editSweepCharge.tranId = item.tranId;
                        editSweepCharge.refNo = item.refNo;

                        if (filterSweepCharges.isInterest != 1)
                        {
                            // The GST response is found by the tranId shared with the main
                            // posting. It is recorded only for charges, since interest has no GST
                            // posting.
                            if (lstSweepChargesGst != null && lstSweepChargesGst.Where(i => item.tranId == i.tranId).Count() > 0)
                            {
                                FundTransferDetails itemGst = lstSweepChargesGst.Where(i => item.tranId == i.tranId).FirstOrDefault();
                                editSweepCharge.gstCreditStatus = itemGst.creditStatus;
                                editSweepCharge.gstRejectReasonDesc = itemGst.rejectReasonDesc;
                                editSweepCharge.gstRejectReasonCode = itemGst.rejectReasonCode;
                                editSweepCharge.gstStanId = itemGst.stanId;
                            }
                        }
                    }
                }

                // Approved, reverted and rejected rows are all saved in one call.
                UpdateSweepCharges(lstUpdateSweepChargesData, filterSweepCharges);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Approve or reject reverse selected sweep charges
        /// </summary>
        /// <param name="filterSweepCharges"></param>
        /// <returns></returns>
        public bool reversalApproveReject(FilterSweepCharges filterSweepCharges)
        {
            try
            {
                // Checker step for charge reversals requested through SendForReverse. An approval
                // posts money back to the customer's charge account.
                OptSweepCharges optSweepCharges = GetSweepChargesList(filterSweepCharges);
                clsEncr clsEncr = new clsEncr();

                List<UpdateSweepCharges> lstUpdateSweepChargesData = new List<UpdateSweepCharges>();
                List<dynamic> lstFinacleSweepPosting = new List<dynamic>();

                foreach (SweepCharges sc in optSweepCharges.SweepCharges)
                {
                    // Only charged rows with a pending reversal are processed, and only when the
                    // requester differs from the current user.
                    if (sc.chargeStatus == "Charged" && sc.WaiveStatus == "Pending" && Convert.ToInt32(clsEncr.DecryptStringAES(sc.sendForReverseBy)) != Convert.ToInt32(clsEncr.DecryptStringAES(filterSweepCharges.LoginUserId)))
                    {
                        UpdateSweepCharges editSweepCharge;

                        if (filterSweepCharges.ApprovalStatus == "A")
                        {
                            string tranId = Convert.ToString(ClsOracleDataBase.ExecuteScalar("select seq_transactionid.nextval from dual"));

                            dynamic finacleSweepParams = new ExpandoObject();
                            // The direction is the opposite of charging. The debit is the
                            // configured sweep charges account and the credit is the customer's
                            // charge account, for the listed charge amount with no GST.
                            finacleSweepParams.debitAcctNo = ConfigurationManager.AppSettings["SweepChargesCreditAccountNumber"];
                            finacleSweepParams.creditAcctNo = sc.ChargeAccountNumber;
                            finacleSweepParams.refNo = tranId;
                            finacleSweepParams.tranId = tranId;
                            finacleSweepParams.txnAmount = sc.charges;
                            finacleSweepParams.transParticular = "LMS" + sc.ChargeID.ToString();
                            finacleSweepParams.tranRemarks = "Charges Reversal From LMS";
                            lstFinacleSweepPosting.Add(finacleSweepParams);
                        }

                        editSweepCharge = new UpdateSweepCharges();
                        editSweepCharge.chargeId = sc.ChargeID;
                        // Approval gives waiveOffStatus 2, and anything else gives 3.
                        editSweepCharge.waiveOffStatus = filterSweepCharges.ApprovalStatus == "A" ? 2 : 3;
                        editSweepCharge.reveseOrRejectBy = Convert.ToInt32(clsEncr.DecryptStringAES(filterSweepCharges.LoginUserId));

                        lstUpdateSweepChargesData.Add(editSweepCharge);
                    }
                }

                if (lstFinacleSweepPosting.Count() > 0)
                {
                    List<FundTransferDetails> lstSweepCharges = CommanCls.fundTransfer(lstFinacleSweepPosting);

                    foreach (FundTransferDetails item in lstSweepCharges)
                    {
                        UpdateSweepCharges editSweepCharge = lstUpdateSweepChargesData.Where(i => item.transParticular.Replace("LMS", "") == (i.chargeId).ToString()).FirstOrDefault();
                        // A response other than "P" puts the reversal back to status 1 with no
                        // approver, so it stays pending. The response details are stored either
                        // way.
                        if (item.creditStatus != "P")
                        {
                            editSweepCharge.waiveOffStatus = 1;
                            editSweepCharge.reveseOrRejectBy = null;
                        }
                        editSweepCharge.reversalCreditStatus = item.creditStatus;
                        editSweepCharge.reversalRejectReasonDesc = item.rejectReasonDesc == null ? "-" : item.rejectReasonDesc;
                        editSweepCharge.reversalRejectReasonCode = item.rejectReasonCode;
                        editSweepCharge.reversalTranId = item.tranId;
                        editSweepCharge.reversalRefNo = item.refNo;
                    }
                }

                UpdateSweepCharges(lstUpdateSweepChargesData, filterSweepCharges);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return true;
        }


        /// <summary>
        /// Approve or reject GST reverse selected sweep charges
        /// </summary>
        /// <param name="filterSweepCharges"></param>
        /// <returns></returns>
        public bool reversalApproveRejectGst(FilterSweepCharges filterSweepCharges)
        {
            try
            {
                // Same flow as reversalApproveReject, but for the GST part. It sends back the
                // listed GST amount and keeps its outcome in the separate Gst fields.
                OptSweepCharges optSweepCharges = GetSweepChargesList(filterSweepCharges);
                clsEncr clsEncr = new clsEncr();

                List<UpdateSweepCharges> lstUpdateSweepChargesData = new List<UpdateSweepCharges>();
                List<dynamic> lstFinacleSweepPosting = new List<dynamic>();

                foreach (SweepCharges sc in optSweepCharges.SweepCharges)
                {
                    if (sc.chargeStatus == "Charged" && sc.WaiveStatusGst == "Pending" && Convert.ToInt32(clsEncr.DecryptStringAES(sc.sendForReverseGstBy)) != Convert.ToInt32(clsEncr.DecryptStringAES(filterSweepCharges.LoginUserId)))
                    {
                        UpdateSweepCharges editSweepCharge;

                        if (filterSweepCharges.ApprovalStatus == "A")
                        {
                            // Gets its own sequence value, which is used as both refNo and tranId
                            // for this reversal posting.
                            string tranId = Convert.ToString(ClsOracleDataBase.ExecuteScalar("select seq_transactionid.nextval from dual"));

                            dynamic finacleSweepParams = new ExpandoObject();
                            // Debits the account configured under SweepChargesCreditAccountNumber
                            // and credits the customer's charge account with the listed GST.
                            finacleSweepParams.debitAcctNo = ConfigurationManager.AppSettings["SweepChargesCreditAccountNumber"];
                            finacleSweepParams.creditAcctNo = sc.ChargeAccountNumber;
                            finacleSweepParams.refNo = tranId;
                            finacleSweepParams.tranId = tranId;
                            finacleSweepParams.txnAmount = sc.GST;
                            finacleSweepParams.transParticular = "LMS" + sc.ChargeID.ToString();
                            finacleSweepParams.tranRemarks = "GST Reversal From LMS";
                            lstFinacleSweepPosting.Add(finacleSweepParams);
                        }

                        editSweepCharge = new UpdateSweepCharges();
                        editSweepCharge.chargeId = sc.ChargeID;
                        editSweepCharge.waiveOffStatusGst = filterSweepCharges.ApprovalStatus == "A" ? 2 : 3;
                        editSweepCharge.reveseOrRejectGstBy = Convert.ToInt32(clsEncr.DecryptStringAES(filterSweepCharges.LoginUserId));

                        lstUpdateSweepChargesData.Add(editSweepCharge);
                    }
                }

                if (lstFinacleSweepPosting.Count() > 0)
                {
                    List<FundTransferDetails> lstSweepCharges = CommanCls.fundTransfer(lstFinacleSweepPosting);

                    foreach (FundTransferDetails item in lstSweepCharges)
                    {
                        UpdateSweepCharges editSweepCharge = lstUpdateSweepChargesData.Where(i => item.transParticular.Replace("LMS", "") == (i.chargeId).ToString()).FirstOrDefault();

                        // An unsuccessful GST reversal falls back to status 1 with no approver,
                        // the same way as the charge reversal.
                        if (item.creditStatus != "P")
                        {
                            editSweepCharge.waiveOffStatusGst = 1;
                            editSweepCharge.reveseOrRejectGstBy = null;
                        }

                        editSweepCharge.reversalCreditStatusGst = item.creditStatus;
                        editSweepCharge.reversalRejectReasonDescGst = item.rejectReasonDesc == null ? "-" : item.rejectReasonDesc;
                        editSweepCharge.reversalRejectReasonCodeGst = item.rejectReasonCode;
                        editSweepCharge.reversalTranIdGst = item.tranId;
                        editSweepCharge.reversalRefNoGst = item.refNo;
                    }
                }

                UpdateSweepCharges(lstUpdateSweepChargesData, filterSweepCharges);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// this method used to save sweep charges response
        /// </summary>
        /// <param name="lstUpdateSweepCharges"></param>
        /// <param name="filterSweepCharges"></param>
        public void UpdateSweepCharges(List<UpdateSweepCharges> lstUpdateSweepCharges, FilterSweepCharges filterSweepCharges)
        {
            try
            {
                // Builds a <rows> document of one <xmldata> element per update, which the update
                // procedure reads from a CLOB.
                StringBuilder sb = new StringBuilder();
                sb.Append("<rows>");
                OracleCommand cmd = new OracleCommand();
                int counter = 0;

                // Uses the capitalized prefix, so the elements are ChargeId, ChargeStatus and so
                // on, or InterestId and similar names, unlike the lower-case column prefix in
                // GetSweepChargesList.
                string chargeInterest = filterSweepCharges.isInterest == 1 ? "Interest" : "Charge";

                foreach (UpdateSweepCharges sc in lstUpdateSweepCharges)
                {
                    counter++;
                    // Every field is written for every row. A nullable value that a step left
                    // unset, such as a checker cleared to null, is written as an empty element.
                    // Free-text descriptions and comments pass through SecurityElement.Escape so
                    // characters like & and < don't break the XML, while the other values are
                    // inserted as they are.
                    sb.Append("<xmldata> <"+ chargeInterest + "Id>" + sc.chargeId.ToString() + "</" + chargeInterest + "Id><" + chargeInterest + "Status>" + sc.chargeStatus.ToString() + "</" + chargeInterest + "Status><waiveOffStatus>" + sc.waiveOffStatus.ToString() + "</waiveOffStatus><waiveOffStatusGst>" + sc.waiveOffStatusGst.ToString() + "</waiveOffStatusGst><sendFor" + chargeInterest + "By>" + sc.sendForChargeBy.ToString() + "</sendFor" + chargeInterest +"By><"+ chargeInterest + "dOrWiwedOffBy>" + sc.chargedOrWiwedOffBy.ToString() + "</" + chargeInterest + "dOrWiwedOffBy><transBalance>" + sc.transBalance.ToString() + "</transBalance><transCount>" + sc.transCount.ToString() + "</transCount><" + chargeInterest +"s>" + sc.charges.ToString() + "</"+ chargeInterest + "s><gst>" + sc.gst.ToString() + "</gst><creditStatus>" + sc.creditStatus + "</creditStatus><rejectReasonDesc>" + SecurityElement.Escape(sc.rejectReasonDesc) + "</rejectReasonDesc><rejectReasonCode>" + sc.rejectReasonCode + "</rejectReasonCode><tranId>" + sc.tranId + "</tranId><refNo>" + sc.refNo + "</refNo><gstCreditStatus>" + sc.gstCreditStatus + "</gstCreditStatus><gstRejectReasonDesc>" + SecurityElement.Escape(sc.gstRejectReasonDesc) + "</gstRejectReasonDesc><gstRejectReasonCode>" + sc.gstRejectReasonCode + "</gstRejectReasonCode><gstStanId>" + sc.gstStanId + "</gstStanId><sendForReverseBy>" + sc.sendForReverseBy.ToString() + "</sendForReverseBy><reveseOrRejectBy>" + sc.reveseOrRejectBy.ToString() + "</reveseOrRejectBy><reversalCreditStatus>" + sc.reversalCreditStatus + "</reversalCreditStatus><reversalRejectReasonDesc>" + SecurityElement.Escape(sc.reversalRejectReasonDesc) + "</reversalRejectReasonDesc><reversalRejectReasonCode>" + sc.reversalRejectReasonCode + "</reversalRejectReasonCode><reversalTranId>" + sc.reversalTranId + "</reversalTranId><reversalRefNo>" + sc.reversalRefNo + "</reversalRefNo><sendForReverseGstBy>" + sc.sendForReverseGstBy.ToString() + "</sendForReverseGstBy><reveseOrRejectGstBy>" + sc.reveseOrRejectGstBy.ToString() + "</reveseOrRejectGstBy><reversalCreditStatusGst>" + sc.reversalCreditStatusGst + "</reversalCreditStatusGst><reversalRejectReasonDescGst>" + SecurityElement.Escape(sc.reversalRejectReasonDescGst) + "</reversalRejectReasonDescGst><reversalRejectReasonCodeGst>" + sc.reversalRejectReasonCodeGst + "</reversalRejectReasonCodeGst><reversalTranIdGst>" + sc.reversalTranIdGst + "</reversalTranIdGst><reversalRefNoGst>" + sc.reversalRefNoGst + "</reversalRefNoGst><menual" + chargeInterest + "Comment>" + SecurityElement.Escape(sc.menualchargeComment) + "</menual" + chargeInterest + "Comment></xmldata>");

                    // The XML is sent every 1000 rows and again after the last row. For 2500
                    // updates, this gives three procedure calls, after rows 1000, 2000 and 2500.
                    // An empty list never reaches this point, so no call is made.
                    if (counter % 1000 == 0 || counter == lstUpdateSweepCharges.Count)
                    {
                        sb.Append("</rows>");
                        cmd = new OracleCommand();
                        cmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = sb.ToString();
                        // The update procedure is run through GetDataSet, and its result is
                        // ignored.
                        ClsOracleDataBase.GetDataSet("update" + filterSweepCharges.ModuleName + chargeInterest + "s", cmd);
                        sb = new StringBuilder();
                        sb.Append("<rows>");
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the failure under this method's name, then rethrows it to the caller.
                CommanCls.logerrors("SweepChargesApi", "UpdateSweepCharges", ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the customer list for Sweeps Charges
        /// </summary>
        /// <returns></returns>
        public List<CustomerModel> GetCustomerListForSweepCharges(string UserId)
        {
            List<CustomerModel> lstCustomers = new List<CustomerModel>();
            try
            {
                // The parameter arrives encrypted and is replaced by its decrypted text before
                // being converted to an int for the procedure.
                UserId = clsEncr.DecryptStringAES(UserId);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                // The customer rows come back through this ref cursor output parameter.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dtCustomersList = ClsOracleDataBase.GetDataTable("GetCustomerListForSweepCharges", cmd, "CustomerMaster");
                if (dtCustomersList.Rows.Count > 0)
                {
                    // The ChargeType column becomes SweepChargeType. An empty result returns the
                    // empty list created above.
                    lstCustomers = dtCustomersList.Rows.Cast<DataRow>().Select(dr => new CustomerModel
                    {
                        CustPkId = dr["CustPkId"].ToString(),
                        CustomerName = dr["CustomerName"].ToString(),
                        SweepChargeType = dr["ChargeType"].ToString()
                    }).ToList();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return lstCustomers;
        }


        /// <summary>
        /// Update Sweeps Charge On effective date
        /// </summary>
        /// <returns></returns>
        public void UpdateSweepCharesOnEffectiveDate()
        {
            try
            {
                // Runs the effective-date procedure with no parameters through GetDataTable and
                // discards the returned table.
                cmd = new OracleCommand();
                ClsOracleDataBase.GetDataTable("UDPApplySweepChargesonWithEffectDate", cmd, "");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
