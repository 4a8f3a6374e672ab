/*
 * Loads debit-interest records from Oracle and moves them through a maker-checker flow of sending
 * for interest, approving or rejecting, and reversing. Every action method first re-reads rows
 * through GetDebitInterestList using the caller's filter, including its paging. It then keeps only
 * the rows whose status fits that step and builds UpdateDebitInterest entries. Approvals also post
 * transfers through CommanCls.fundTransfer and copy the results back onto those entries. All
 * writes end in UpdateDebitInterest, which sends the entries as XML batches to the
 * updateDebitInterest procedure.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace LMSBankApi.OracleServices
{
    /// <summary>
    /// Holds no state between calls apart from the command used by the list query; each public
    /// method is a self-contained read, decide and write cycle.
    /// </summary>
    public class DebitInterestOracBal
    {
        clsEncr clsEncr = new clsEncr();
        /// <summary>
        /// Each GetDebitInterestList call replaces this command, and the output parameter is read
        /// back from it after the query returns.
        /// </summary>
        OracleCommand cmd;
        /// <summary>
        /// Returns one page of interest rows, the total matching count and a list of customer
        /// names, all from the getDebitInterest procedure.
        /// </summary>
        public OptDebitInterest GetDebitInterestList(FilterDebitInterest filterDebitInterest)
        {
            List<DebitInterest> lstDebitInterest = new List<DebitInterest>();
            clsEncr encryptDecrypt = new clsEncr();
            // Stays "0" when no login id is supplied, so the procedure then receives user 0.
            string UserId = "0";
            // The login id arrives encrypted and is decrypted before being bound as an integer.
            if (filterDebitInterest != null && filterDebitInterest.LoginUserId != null && filterDebitInterest.LoginUserId != "")
            {
                UserId = encryptDecrypt.DecryptStringAES(filterDebitInterest.LoginUserId);
            }

            List<string> customerNames = new List<string>();
            int TotalNoOfRecords = 0;

            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_UserID", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                cmd.Parameters.Add("p_customerName", OracleDbType.Varchar2).Value = filterDebitInterest.customerName;
                cmd.Parameters.Add("p_interestType", OracleDbType.Varchar2).Value = filterDebitInterest.interestType;
                // Dates are parsed and re-sent as text with a three-letter month abbreviation; an
                // empty filter date binds a null, which leaves that bound open.
                cmd.Parameters.Add("p_FromDate", OracleDbType.Varchar2).Value = (string.IsNullOrEmpty(filterDebitInterest.FromDate) == true ? (object)null : Convert.ToDateTime(filterDebitInterest.FromDate).ToString("dd-MMM-yyyy"));
                cmd.Parameters.Add("p_ToDate", OracleDbType.Varchar2).Value = (string.IsNullOrEmpty(filterDebitInterest.ToDate) == true ? (object)null : Convert.ToDateTime(filterDebitInterest.ToDate).ToString("dd-MMM-yyyy"));
                cmd.Parameters.Add("p_interestStatus", OracleDbType.Varchar2).Value = filterDebitInterest.interestStatus;
                cmd.Parameters.Add("p_waiveoffstatus", OracleDbType.Varchar2).Value = filterDebitInterest.waiveoffstatus;
                cmd.Parameters.Add("p_SortValue", OracleDbType.Varchar2).Value = filterDebitInterest.SortValue;
                // The id list is bound as a CLOB, so a long list is not limited by Varchar2 size.
                cmd.Parameters.Add("p_Ids", OracleDbType.Clob).Value = filterDebitInterest.Ids;
                cmd.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = filterDebitInterest.PageNo;
                cmd.Parameters.Add("p_PageSize", OracleDbType.Int32).Value = filterDebitInterest.PageSize;
                // Filled by the procedure with the count across all pages; PageNo and PageSize
                // only limit the rows in the first table.
                cmd.Parameters.Add("p_TotalNoOfRecords", OracleDbType.Int32).Direction = ParameterDirection.Output;
                // The procedure must return at least two tables: interest rows first and customer
                // names second.
                DataSet ds = ClsOracleDataBase.GetDataSet("getDebitInterest", cmd);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // Numeric columns that come back empty, including database nulls whose text is
                    // "", are read as 0, so a row with no transactions gets BalanceTransfer 0 and
                    // NumberOfTransaction 0.
                    lstDebitInterest = ds.Tables[0].Rows.Cast<DataRow>().Select(dr => new DebitInterest
                    {
                        InterestId = Convert.ToInt32(dr["InterestId"]),
                        CustomerId = Convert.ToInt32(dr["customerId"]),
                        CustomerName = Convert.ToString(dr["CustomerName"]),
                        DebitAccountNumber = Convert.ToString(dr["DebitAccountNumber"]),
                        CreditAccountNumber = Convert.ToString(dr["CreditAccountNumber"]),
                        TransactionId = Convert.ToString(dr["transactionId"]),
                        FromAccountName = dr["fromAccount"].ToString(),
                        ToAccountName = dr["toAccount"].ToString(),
                        BalanceTransfer = Convert.ToDouble(dr["transBalance"].ToString() == "" ? "0" : dr["transBalance"]),
                        NumberOfTransaction = Convert.ToInt32(dr["transCount"].ToString() == "" ? "0" : dr["transCount"]),
                        interest = Convert.ToDouble(dr["Interest"].ToString() == "" ? "0" : dr["Interest"]),
                        interestStatus = dr["InterestStatusName"].ToString(),
                        WaiveStatus = dr["waiveoffstatus"].ToString(),
                        TransactionDate = dr["tranDate"].ToString(),
                        InterestType = dr["InterestTypeName"].ToString(),
                        sendForInterestBy = dr["InterestStatusName"].ToString() == "Pending" ? encryptDecrypt.EncryptStringAES(dr["sendForInterestBy"].ToString()) : "",
                        interestOrWiwedOffBy = dr["InterestStatusName"].ToString() == "Deducted" || dr["InterestStatusName"].ToString() == "Waiwed Off" ? encryptDecrypt.EncryptStringAES(dr["InterestOrWiwedOffBy"].ToString()) : "",
                        sendForReverseBy = (dr["InterestStatusName"].ToString() == "Deducted" && dr["waiveoffstatus"].ToString() == "Pending") ? encryptDecrypt.EncryptStringAES(dr["sendForReverseBy"].ToString()) : "",
                        reveseOrRejectBy = (dr["InterestStatusName"].ToString() == "Deducted" && (dr["waiveoffstatus"].ToString() == "Approved" || dr["waiveoffstatus"].ToString() == "Rejected")) ? encryptDecrypt.EncryptStringAES(dr["reveseOrRejectBy"].ToString()) : "",
                        isMennualInterestAllowed = Convert.ToString(dr["isMenuualInterestAllowed"]) == "1" == true ? 1 : 0,
                        menualinterestComment = Convert.ToString(dr["menualInterestComment"]),
                        TransStatus = Convert.ToString(dr["rejectReasonDesc"])
                    }).ToList();
                }

                if (ds.Tables[1].Rows.Count > 0)
                {
                    customerNames = ds.Tables[1].Rows.Cast<DataRow>().Select(dr => Convert.ToString(dr["CustomerName"])).ToList();
                }
                // Read only after GetDataSet has run, because the output value exists only once
                // the procedure has executed.
                TotalNoOfRecords = Convert.ToInt32(((OracleParameter)cmd.Parameters["p_TotalNoOfRecords"]).Value.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return new OptDebitInterest { DebitInterest = lstDebitInterest, TotalNoOfRecords = TotalNoOfRecords, CustomerNames = customerNames };
        }

        /// <summary>
        /// Marks every "Not Deducted" row matching the filter as sent for interest by the current
        /// user, writing status code 1 along with the computed balance, count and interest.
        /// </summary>
        public bool SendForInterest(FilterDebitInterest filterDebitInterest)
        {
            try
            {
                // Uses the same filter, paging included, so only rows on the requested page are
                // affected.
                OptDebitInterest optDebitInterest = GetDebitInterestList(filterDebitInterest);
                clsEncr clsEncr = new clsEncr();

                List<UpdateDebitInterest> lstUpdateDebitInterest = new List<UpdateDebitInterest>();

                foreach (DebitInterest obj in optDebitInterest.DebitInterest)
                {
                    if (obj.interestStatus == "Not Deducted")
                    {
                        UpdateDebitInterest updateDebitInterest = new UpdateDebitInterest();
                        updateDebitInterest.InterestId = obj.InterestId;
                        updateDebitInterest.interestStatus = 1;
                        updateDebitInterest.transBalance = obj.BalanceTransfer;
                        updateDebitInterest.transCount = obj.NumberOfTransaction;
                        updateDebitInterest.interest = obj.interest;
                        // The acting user is taken from the request's encrypted login id, not from
                        // the row.
                        updateDebitInterest.sendForInterestBy = Convert.ToInt32(clsEncr.DecryptStringAES(filterDebitInterest.LoginUserId));
                        lstUpdateDebitInterest.Add(updateDebitInterest);
                    }
                }

                // Called even when no row qualified; an empty list makes UpdateDebitInterest send
                // nothing.
                UpdateDebitInterest(lstUpdateDebitInterest, filterDebitInterest);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Requests reversal for "Deducted" rows that have no waive-off in progress, setting
        /// waiveOffStatus to 1 and recording who asked.
        /// </summary>
        public bool SendForReverse(FilterDebitInterest filterDebitInterest)
        {
            try
            {
                OptDebitInterest optDebitInterest = GetDebitInterestList(filterDebitInterest);
                clsEncr clsEncr = new clsEncr();
                List<UpdateDebitInterest> lstUpdateDebitInterest = new List<UpdateDebitInterest>();
                foreach (DebitInterest obj in optDebitInterest.DebitInterest)
                {
                    if (obj.interestStatus == "Deducted" && obj.WaiveStatus == "Not Applicable")
                    {
                        UpdateDebitInterest updateDebitInterest = new UpdateDebitInterest();
                        updateDebitInterest.InterestId = obj.InterestId;
                        updateDebitInterest.waiveOffStatus = 1;
                        updateDebitInterest.sendForReverseBy = Convert.ToInt32(clsEncr.DecryptStringAES(filterDebitInterest.LoginUserId));
                        lstUpdateDebitInterest.Add(updateDebitInterest);
                    }
                }
                UpdateDebitInterest(lstUpdateDebitInterest, filterDebitInterest);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Approves or rejects pending interest rows. Approved rows also post a transfer, and each
        /// row's final status depends on that transfer's result.
        /// </summary>
        public bool interestApproveReject(FilterDebitInterest filterDebitInterest)
        {
            try
            {
                OptDebitInterest optDebitInterest = GetDebitInterestList(filterDebitInterest);
                clsEncr clsEncr = new clsEncr();
                List<UpdateDebitInterest> lstUpdateDebitInterest = new List<UpdateDebitInterest>();
                List<dynamic> mennualData = new List<dynamic>();
                foreach (DebitInterest obj in optDebitInterest.DebitInterest)
                {
                    if (obj.interestStatus == "Pending")
                    {
                        // Maker-checker rule: a row is skipped when the approver is the same user
                        // who sent it. Both ids are decrypted before comparing, which works
                        // because GetDebitInterestList filled sendForInterestBy for every
                        // "Pending" row.
                        if (Convert.ToInt32(clsEncr.DecryptStringAES(obj.sendForInterestBy)) != Convert.ToInt32(clsEncr.DecryptStringAES(filterDebitInterest.LoginUserId)))
                        {
                            UpdateDebitInterest updateDebitInterest = new UpdateDebitInterest();
                            updateDebitInterest.InterestId = obj.InterestId;
                            // Any ApprovalStatus other than "A" counts as a rejection, so "R" or
                            // an empty value both give code 3.
                            updateDebitInterest.interestStatus = filterDebitInterest.ApprovalStatus == "A" ? 2 : 3;
                            updateDebitInterest.interestOrWiwedOffBy = Convert.ToInt32(clsEncr.DecryptStringAES(filterDebitInterest.LoginUserId));

                            if (filterDebitInterest.ApprovalStatus == "A")
                            {
                                // A manual amount applies only when the row allows it and the
                                // request carries an entry for that InterestId. If several entries
                                // match, the first one is used.
                                if (obj.isMennualInterestAllowed == 1 && filterDebitInterest.lstMennualInterestData.Where(i => i.interestId == obj.InterestId).Count() != 0)
                                {
                                    var menualInterestData = filterDebitInterest.lstMennualInterestData.Where(i => i.interestId == obj.InterestId).FirstOrDefault();
                                    // An override equal to the stored interest is ignored, so
                                    // interest stays unset and the stored amount is used for the
                                    // transfer.
                                    if (menualInterestData.interest != obj.interest)
                                    {
                                        updateDebitInterest.interest = menualInterestData.interest;
                                        updateDebitInterest.menualinterestComment = " " + menualInterestData.comment;
                                    }
                                }

                                // One new sequence value per approved row serves as both refNo and
                                // tranId, which lets the result loop below match responses by
                                // refNo.
                                var s_transactionid = Convert.ToString(ClsOracleDataBase.ExecuteScalar("select seq_transactionid.nextval from dual"));

                                dynamic creditAcct_sweep = new System.Dynamic.ExpandoObject();
                                // The sweep debits the row's credit account and credits its debit
                                // account; the reversal path below uses the opposite direction.
                                creditAcct_sweep.debitAcctNo = obj.CreditAccountNumber;
                                creditAcct_sweep.creditAcctNo = obj.DebitAccountNumber;
                                creditAcct_sweep.refNo = s_transactionid;
                                creditAcct_sweep.tranId = s_transactionid;
                                // Uses the manual amount when one was set above; otherwise it uses
                                // the row's stored interest.
                                creditAcct_sweep.txnAmount = updateDebitInterest.interest != null ? updateDebitInterest.interest : obj.interest;
                                // Tags the transfer with "LMS" plus the InterestId, for example
                                // "LMS42". The result loops strip "LMS" to find the row again.
                                creditAcct_sweep.transParticular = "LMS" + obj.InterestId.ToString();
                                creditAcct_sweep.tranRemarks = "Interest From LMS";
                                mennualData.Add(creditAcct_sweep);
                            }
                            // Rejected rows are added without any transfer and keep status 3.
                            lstUpdateDebitInterest.Add(updateDebitInterest);
                        }
                    }
                }


                // Transfers are posted in one call for all approved rows, and statuses are
                // corrected only after every result is back.
                if (mennualData.Count() != 0)
                {
                    List<FundTransferDetails> ss = CommanCls.fundTransfer(mennualData);
                    foreach (var finacleSweepParams in mennualData)
                    {
                        // A row counts as successful only when the transfer results hold an entry
                        // with its refNo and creditStatus "P". Any other outcome, including no
                        // entry at all, sets isFalid.
                        bool isFalid = ss.Where(o => o.refNo == finacleSweepParams.refNo && o.creditStatus == "P").Count() == 0;

                        if (isFalid == true)
                        {
                            var updateData = lstUpdateDebitInterest.Where(i => finacleSweepParams.transParticular.Replace("LMS", "") == i.InterestId.ToString()).FirstOrDefault();
                            // A failed transfer puts the row back to code 1, the code
                            // SendForInterest writes, and clears the approver. This way a later
                            // approval can pick it up again.
                            updateData.interestStatus = 1;
                            updateData.interestOrWiwedOffBy = null;
                        }
                    }
                    // Copies each transfer's status, reject reason, tranId and refNo onto the
                    // matching update entry. A null reason is stored as "-".
                    foreach (var item in ss)
                    {
                        var ctd = lstUpdateDebitInterest.Where(i => item.transParticular.Replace("LMS", "") == i.InterestId.ToString()).FirstOrDefault();
                        ctd.creditStatus = item.creditStatus;
                        ctd.rejectReasonDesc = item.rejectReasonDesc == null ? "-" : item.rejectReasonDesc;
                        ctd.rejectReasonCode = item.rejectReasonCode;
                        ctd.tranId = item.tranId;
                        ctd.refNo = item.refNo;
                    }
                }

                // Approved rows, rejected rows and rows reverted after a failed transfer are all
                // written in this single update pass.
                UpdateDebitInterest(lstUpdateDebitInterest, filterDebitInterest);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Approves or rejects pending reversals of deducted interest, with the same rule that the
        /// requester cannot decide their own request.
        /// </summary>
        public bool reversalApproveReject(FilterDebitInterest filterDebitInterest)
        {
            try
            {
                OptDebitInterest optDebitInterest = GetDebitInterestList(filterDebitInterest);
                clsEncr clsEncr = new clsEncr();
                List<UpdateDebitInterest> lstUpdateDebitInterest = new List<UpdateDebitInterest>();
                List<dynamic> mennualData = new List<dynamic>();
                foreach (DebitInterest obj in optDebitInterest.DebitInterest)
                {
                    if (obj.interestStatus == "Deducted" && obj.WaiveStatus == "Pending")
                    {
                        if (Convert.ToInt32(clsEncr.DecryptStringAES(obj.sendForReverseBy)) != Convert.ToInt32(clsEncr.DecryptStringAES(filterDebitInterest.LoginUserId)))
                        {
                            if (filterDebitInterest.ApprovalStatus == "A")
                            {
                                var s_transactionid = Convert.ToString(ClsOracleDataBase.ExecuteScalar("select seq_transactionid.nextval from dual"));

                                dynamic creditAcct_reversal = new System.Dynamic.ExpandoObject();
                                // The reversal moves the stored interest from the debit account
                                // back to the credit account, the opposite of the sweep made at
                                // approval.
                                creditAcct_reversal.debitAcctNo = obj.DebitAccountNumber;
                                creditAcct_reversal.creditAcctNo = obj.CreditAccountNumber;
                                creditAcct_reversal.refNo = s_transactionid;
                                creditAcct_reversal.tranId = s_transactionid;
                                creditAcct_reversal.txnAmount = obj.interest;
                                creditAcct_reversal.transParticular = "LMS" + obj.InterestId.ToString();
                                creditAcct_reversal.tranRemarks = "Interest From LMS";
                                mennualData.Add(creditAcct_reversal);
                            }

                            UpdateDebitInterest updateDebitInterest = new UpdateDebitInterest();
                            updateDebitInterest.InterestId = obj.InterestId;
                            // "A" gives code 2 and anything else gives 3. The code 2 set here may
                            // be pulled back to 1 below if the transfer does not return "P".
                            updateDebitInterest.waiveOffStatus = filterDebitInterest.ApprovalStatus == "A" ? 2 : 3;
                            updateDebitInterest.reveseOrRejectBy = Convert.ToInt32(clsEncr.DecryptStringAES(filterDebitInterest.LoginUserId));
                            lstUpdateDebitInterest.Add(updateDebitInterest);
                        }
                    }
                }

                if (mennualData.Count() != 0)
                {
                    List<FundTransferDetails> ss = CommanCls.fundTransfer(mennualData);
                    foreach (var item in ss)
                    {
                        var ctd = lstUpdateDebitInterest.Where(i => item.transParticular.Replace("LMS", "") == i.InterestId.ToString()).FirstOrDefault();
                        // Any status other than "P" returns the row to code 1, the code
                        // SendForReverse writes, and clears the approver, so the reversal can be
                        // approved again.
                        if (item.creditStatus != "P")
                        {
                            ctd.waiveOffStatus = 1;
                            ctd.reveseOrRejectBy = null;
                        }
                        // The transfer results are kept in separate reversal fields, so they do
                        // not overwrite the sweep results stored at interest approval.
                        ctd.reversalCreditStatus = item.creditStatus;
                        ctd.reversalRejectReasonDesc = item.rejectReasonDesc == null ? "-" : item.rejectReasonDesc;
                        ctd.reversalRejectReasonCode = item.rejectReasonCode;
                        ctd.reversalTranId = item.tranId;
                        ctd.reversalRefNo = item.refNo;
                    }
                }

                UpdateDebitInterest(lstUpdateDebitInterest, filterDebitInterest);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Serialises the update entries into XML and passes them to the updateDebitInterest
        /// procedure in batches of up to 1000 rows.
        /// </summary>
        public void UpdateDebitInterest(List<UpdateDebitInterest> lstUpdateDebitInterest, FilterDebitInterest filterDebitInterest)
        {
            try
            {
                System.Text.StringBuilder sbUpd = new System.Text.StringBuilder();
                sbUpd.Append("<rows>");

                OracleCommand cmdUpd = new OracleCommand();

                // Counts the rows appended so far, deciding when a batch is full and when the last
                // row has been reached.
                int count = 0;
                foreach (UpdateDebitInterest obj in lstUpdateDebitInterest)
                {
                    count = count + 1;
                    // Text fields go through SecurityElement.Escape so characters such as < or &
                    // keep the XML well formed. Numeric fields use ToString, so a nullable field
                    // that is null, such as a cleared interestOrWiwedOffBy, becomes an empty
                    // element.
                    sbUpd.Append("<xmldata> <InterestId>" + obj.InterestId.ToString() + "</InterestId><InterestStatus>" + obj.interestStatus.ToString() + "</InterestStatus><waiveOffStatus>" + obj.waiveOffStatus.ToString() + "</waiveOffStatus><sendForInterestBy>" + obj.sendForInterestBy.ToString() + "</sendForInterestBy><InterestOrWiwedOffBy>" + obj.interestOrWiwedOffBy.ToString() + "</InterestOrWiwedOffBy><transBalance>" + obj.transBalance.ToString() + "</transBalance><transCount>" + obj.transCount.ToString() + "</transCount><interest>" + obj.interest.ToString() + "</interest><creditStatus>" + System.Security.SecurityElement.Escape(obj.creditStatus) + "</creditStatus><rejectReasonDesc>" + System.Security.SecurityElement.Escape(obj.rejectReasonDesc) + "</rejectReasonDesc><rejectReasonCode>" + System.Security.SecurityElement.Escape(obj.rejectReasonCode) + "</rejectReasonCode><tranId>" + System.Security.SecurityElement.Escape(obj.tranId) + "</tranId><refNo>" + System.Security.SecurityElement.Escape(obj.refNo) + "</refNo><sendForReverseBy>" + obj.sendForReverseBy.ToString() + "</sendForReverseBy><reveseOrRejectBy>" + obj.reveseOrRejectBy.ToString() + "</reveseOrRejectBy><reversalCreditStatus>" + System.Security.SecurityElement.Escape(obj.reversalCreditStatus) + "</reversalCreditStatus><reversalRejectReasonDesc>" + System.Security.SecurityElement.Escape(obj.reversalRejectReasonDesc) + "</reversalRejectReasonDesc><reversalRejectReasonCode>" + System.Security.SecurityElement.Escape(obj.reversalRejectReasonCode) + "</reversalRejectReasonCode><reversalTranId>" + System.Security.SecurityElement.Escape(obj.reversalTranId) + "</reversalTranId><reversalRefNo>" + System.Security.SecurityElement.Escape(obj.reversalRefNo) + "</reversalRefNo><menualInterestComment>" + System.Security.SecurityElement.Escape(obj.menualinterestComment) + "</menualInterestComment></xmldata>");
                    // A batch is flushed every 1000 rows and once more at the last row. For
                    // example, 2500 rows give three calls of 1000, 1000 and 500, and an empty list
                    // gives none.
                    if (count % 1000 == 0 || count == lstUpdateDebitInterest.Count)
                    {
                        sbUpd.Append("</rows>");
                        // Each batch gets a new command, so parameters from the previous call do
                        // not build up.
                        cmdUpd = new OracleCommand();
                        cmdUpd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = sbUpd.ToString();
                        ClsOracleDataBase.GetDataSet("updateDebitInterest", cmdUpd);
                        // The builder is reset with a fresh root so the next batch is a separate
                        // XML document.
                        sbUpd = new System.Text.StringBuilder();
                        sbUpd.Append("<rows>");
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the failure and rethrows with a bare throw, which keeps the original stack
                // trace. A failure partway through means earlier batches have already been sent.
                CommanCls.logerrors("DebitInterestApi", "UpdateDebitInterest", ex);
                throw;
            }
        }
    }
}
