/*
 * Wraps Oracle stored procedures that store a customer's credit-interest setup, list the accounts
 * it applies to, and move selected accounts through charge statuses. Reads and saves go through
 * the shared cmd field. For each listed account, GetAccountforCreditInterest works out the
 * interest amount and the next charge date. The caller then sends a selection of those rows to
 * SendForCharge (status 1), sendForChargeApproval (status 4) or sendForChargeReject (status 3).
 * All three post XML batches of up to 1000 rows to the same update procedure. Approval first
 * queues one fund-transfer transaction per row and stamps its reference number on the row.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Text;

namespace LMSBankApi.OracleServices
{
    /// <summary>
    /// Has no constructor or state besides cmd, so a fresh instance is ready to use. Every method
    /// rethrows database errors to its caller.
    /// </summary>
    public class CreditInterestChargesOrclBAL
    {
        /// <summary>
        /// SaveCreditInterestDetails, GetCreditInterestConfig, GetAccountforCreditInterest and
        /// InsertIntoCreditInterest each replace this command before adding parameters. The three
        /// batch methods declare a local cmd that hides it.
        /// </summary>
        OracleCommand cmd;
        /// <summary>
        /// Returns the first row of the procedure's first table joined as "CurrID~Message". If the
        /// cursor returns no row, Rows[0] throws instead of returning the initial "0".
        /// </summary>
        public string SaveCreditInterestDetails(CreditInterest chargesModel)
        {
            string Result = "0";
            DataSet _ds = new DataSet();
            try
            {                

                cmd = new OracleCommand();
                cmd.Parameters.Add("p_CreditInterestId", OracleDbType.Varchar2).Value = chargesModel.CreditInterestId;
                cmd.Parameters.Add("p_Tenure", OracleDbType.Varchar2).Value = chargesModel.Tenure;
                // The fixed/percentage flag is bound as Oracle CHAR, unlike the other inputs,
                // which go as VARCHAR2.
                cmd.Parameters.Add("p_isFixed", OracleDbType.Char).Value = chargesModel.isFixed;
                cmd.Parameters.Add("p_Rate", OracleDbType.Varchar2).Value = chargesModel.Rate;
                cmd.Parameters.Add("p_CustomerId", OracleDbType.Varchar2).Value = chargesModel.CustomerId;
                cmd.Parameters.Add("p_UserId", OracleDbType.Varchar2).Value = chargesModel.LoginUserId;
                cmd.Parameters.Add("p_ReviewStatus", OracleDbType.Varchar2).Value = chargesModel.ReviewStatus;
                cmd.Parameters.Add("p_Status", OracleDbType.Varchar2).Value = chargesModel.Status;
                // The ref cursor is the only output, and it becomes table 0 of the returned data
                // set.
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                _ds = ClsOracleDataBase.GetDataSet("UDPAddCreditInterestDetails", cmd);
                Result = _ds.Tables[0].Rows[0]["CurrID"].ToString() + "~" + _ds.Tables[0].Rows[0]["Message"].ToString();
            }
            catch (Exception)
            {
                throw;
            }
            return Result;
        }
        /// <summary>
        /// Builds a list of zero to two entries, the first row of each of the two output cursors.
        /// Entry order follows the cursor order, so callers can't tell by position which cursor an
        /// entry came from when the first one is empty. Any DBNull in a column read through
        /// Convert.ToInt32 throws InvalidCastException.
        /// </summary>
        public List<CreditInterest> GetCreditInterestConfig(CreditInterest chargesModel)
        {
            string Result = "0";
            List<CreditInterest> lstcreditinteresConfig = new List<CreditInterest>();
            DataSet ds = new DataSet();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_CustomerId", OracleDbType.Varchar2).Value = chargesModel.CustomerId;                
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("p_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // The two ref cursors become Tables[0] and Tables[1], in the order they were
                // added.
                ds = ClsOracleDataBase.GetDataSet("GetCreditInterestConfig", cmd);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    lstcreditinteresConfig.Add(new CreditInterest
                    {
                        CreditInterestId = Convert.ToInt32(ds.Tables[0].Rows[0]["CreditInterestID"]),
                        CustomerId = Convert.ToInt32(ds.Tables[0].Rows[0]["CUSTOMERID"]),
                        isFixed = Convert.ToInt32(ds.Tables[0].Rows[0]["InterestTYPE"]).ToString(),
                        Rate = Convert.ToInt32(ds.Tables[0].Rows[0]["RATE"]),
                        CREATEDBY = Convert.ToInt32(ds.Tables[0].Rows[0]["CREATEDBY"]),
                        UPDATEBY = Convert.ToInt32(ds.Tables[0].Rows[0]["UPDATEBY"]),
                        Status = Convert.ToInt32(ds.Tables[0].Rows[0]["STATUS"]),
                        ReviewStatus = Convert.ToInt32(ds.Tables[0].Rows[0]["REVIEWSTATUS"]),
                        Tenure = Convert.ToInt32(ds.Tables[0].Rows[0]["Tenure"]),
                        TENUREDESC = ds.Tables[0].Rows[0]["TENUREDESC"].ToString(),
                        INTERESTTYPEDESC = ds.Tables[0].Rows[0]["INTERESTTYPEDESC"].ToString(),
                        LastChargedDate = ds.Tables[0].Rows[0]["LastChargedDate"].ToString(),
                        createdbyname = ds.Tables[0].Rows[0]["createdbyname"].ToString(),
                        updatebyname = ds.Tables[0].Rows[0]["updatebyname"].ToString(),
                        CREATEDDATE = ds.Tables[0].Rows[0]["CREATEDDATE"].ToString(),
                        UPDATEDDATE = ds.Tables[0].Rows[0]["UPDATEDDATE"].ToString()
                    });
                }
                // Unlike the first entry, this one leaves LastChargedDate unset.
                if (ds.Tables[1].Rows.Count > 0)
                {
                    lstcreditinteresConfig.Add(new CreditInterest
                    {
                        CreditInterestId = Convert.ToInt32(ds.Tables[1].Rows[0]["CreditInterestID"]),
                        CustomerId = Convert.ToInt32(ds.Tables[1].Rows[0]["CUSTOMERID"]),
                        isFixed = Convert.ToInt32(ds.Tables[1].Rows[0]["InterestTYPE"]).ToString(),
                        Rate = Convert.ToInt32(ds.Tables[1].Rows[0]["RATE"]),
                        CREATEDBY = Convert.ToInt32(ds.Tables[1].Rows[0]["CREATEDBY"]),
                        UPDATEBY = Convert.ToInt32(ds.Tables[1].Rows[0]["UPDATEBY"]),
                        Status = Convert.ToInt32(ds.Tables[1].Rows[0]["STATUS"]),
                        ReviewStatus = Convert.ToInt32(ds.Tables[1].Rows[0]["REVIEWSTATUS"]),
                        Tenure = Convert.ToInt32(ds.Tables[1].Rows[0]["Tenure"]),
                        TENUREDESC = ds.Tables[1].Rows[0]["TENUREDESC"].ToString(),
                        INTERESTTYPEDESC = ds.Tables[1].Rows[0]["INTERESTTYPEDESC"].ToString(),
                        createdbyname = ds.Tables[1].Rows[0]["createdbyname"].ToString(),
                        updatebyname = ds.Tables[1].Rows[0]["updatebyname"].ToString(),
                        CREATEDDATE = ds.Tables[1].Rows[0]["CREATEDDATE"].ToString(),
                        UPDATEDDATE = ds.Tables[1].Rows[0]["UPDATEDDATE"].ToString()

                    });
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return lstcreditinteresConfig;
        }
        /// <summary>
        /// Reads one page of accounts and derives each row's interest and next charge date. It
        /// returns them with the total record count the procedure reports. Ids is bound as a CLOB,
        /// so a long list of identifiers can be passed.
        /// </summary>
        public OptCreditInterestCharges GetAccountforCreditInterest(CreditInterest chargesModel)
        {
            int TenureMonths;
            // sysdate is taken once, so every row on the page is compared against the same
            // instant. nextChargeDate is reused across rows.
            DateTime nextChargeDate = DateTime.Now;
            DateTime? sysdate = DateTime.Now;
            List<CreditInterestVM> CreditInterestCharges = new List<CreditInterestVM>();
            int totalNoOfRecords = 0;
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_CustomerId", OracleDbType.Varchar2).Value = chargesModel.CustomerId;
                cmd.Parameters.Add("p_LoginUserId", OracleDbType.Varchar2).Value = chargesModel.LoginUserId;
                cmd.Parameters.Add("p_reviewstatus", OracleDbType.Varchar2).Value = chargesModel.ReviewStatus;
                cmd.Parameters.Add("p_Ids", OracleDbType.Clob).Value = chargesModel.Ids;
                cmd.Parameters.Add("p_PageNo", OracleDbType.Varchar2).Value = chargesModel.PageNo;
                cmd.Parameters.Add("p_PageSize", OracleDbType.Varchar2).Value = chargesModel.PageSize;
                // Size 32767 gives the VARCHAR2 output parameter room to return the total. It is
                // read only after the table has been filled.
                cmd.Parameters.Add("p_TotalNoOfRecords", OracleDbType.Varchar2, 32767).Direction = ParameterDirection.Output;

                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = ClsOracleDataBase.GetDataTable("GetAccountforCreditInterestwithPage", cmd, "");
                foreach (DataRow item in dt.Rows)
                {
                    CreditInterestVM vM = new CreditInterestVM();
                    vM.accountid = Convert.ToInt32(item["accountid"]);
                    vM.avgamount = Convert.ToInt32(item["amount"]);
                    vM.accountnumber = item["accountnumber"].ToString();
                    vM.LASTCHARGEDDATE = item["LASTINTRESTCHARGEDDATE"].ToString();
                    vM.INTERESTTYPEDESC = item["INTERESTTYPEDESC"].ToString();
                    vM.INTERESTTYPE = Convert.ToInt32(item["INTERESTTYPE"]);
                    vM.RATE = Convert.ToInt32(item["RATE"]);
                    vM.TENUREDESC = item["TENUREDESC"].ToString();
                    // Maps the tenure text to a month count and matches the stored spelling
                    // "Quaterly". Any other text gives 0, and then the next charge date equals the
                    // last charge date.
                    TenureMonths = vM.TENUREDESC == "Half Yearly" ? 6 : vM.TENUREDESC == "Monthly" ? 1 : vM.TENUREDESC == "Quaterly" ? 3 : vM.TENUREDESC == "Yearly" ? 12 : 0;
                    vM.CUSTOMERID = Convert.ToInt32(item["CUSTOMERID"]);
                    vM.ACCOUNTNAME = item["ACCOUNTNAME"].ToString();
                    vM.creditinterestchargeaccountmasterid = Convert.ToInt32(item["creditinterestchargeaccountmasterid"]);
                    vM.chargeStatus = Convert.ToInt32(item["chargeStatus"]);
                    vM.Reviewstatus = Convert.ToInt32(item["Reviewstatus"]);
                    vM.SolId = item["SolId"].ToString();
                    // Interest type 1 charges RATE as a flat amount. Otherwise amount × RATE is
                    // multiplied as Int64 and divided by 100 with integer division, so fractions
                    // are dropped. For example, 150000 at 7 gives 10500, and 1999 at 5 gives 9995
                    // / 100 = 99. A result above Int32.MaxValue makes Convert.ToInt32 throw
                    // OverflowException.
                    vM.InterestAmount = vM.INTERESTTYPE == 1 ? Convert.ToInt32(item["RATE"]) : Convert.ToInt32(Convert.ToInt64(item["amount"]) * Convert.ToInt32(item["RATE"]) / 100);

                    // Rows never charged keep the default nextChargeDate and IsDisabled values and
                    // get no LASTINTRESTCHARGEDDATE.
                    if (vM.LASTCHARGEDDATE != null && vM.LASTCHARGEDDATE != "")
                    {
                        // The text came from DataRow.ToString in the current culture and is parsed
                        // back with the same culture.
                        nextChargeDate = DateTime.Parse(vM.LASTCHARGEDDATE.ToString());
                        vM.nextChargeDate = nextChargeDate.AddMonths(TenureMonths);
                        // IsDisabled is true until the next charge date is strictly earlier than
                        // sysdate. For example, a quarterly row last charged four months ago has a
                        // next date one month in the past, so it is enabled.
                        vM.IsDisabled = !(vM.nextChargeDate < sysdate);
                        vM.LASTINTRESTCHARGEDDATE = item["LASTINTRESTCHARGEDDATE"].ToString();
                    }
                    CreditInterestCharges.Add(vM);

                }
                // Output parameters are filled only after the call, so this must follow
                // GetDataTable.
                totalNoOfRecords = Convert.ToInt32((cmd.Parameters["p_TotalNoOfRecords"].Value).ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return new OptCreditInterestCharges
            {
                CreditInterestCharges = CreditInterestCharges,
                TotalNoOfRecords = totalNoOfRecords
            };

        }
        /// <summary>
        /// Marks the given rows with review and charge status 1, sending the list in XML batches.
        /// An empty list skips the loop, sends nothing and still returns true.
        /// </summary>
        public bool SendForCharge(List<CreditInterestVM> filterCreditInterestCharges)
        {
            try
            {
                var sb = new StringBuilder();
                sb.Append("<rows>");
                // This local instance is replaced before every batch, so its initial value is
                // never sent.
                OracleCommand cmd = new OracleCommand();
                int count = 0;

                foreach (var item in filterCreditInterestCharges)
                {
                    count++;
                    // The refno element carries whatever the row holds at this point. Values are
                    // concatenated without escaping, so text containing XML markup changes the
                    // document's shape.
                    sb.Append("<xmldata> <creditinterestchargeaccountmasterid>" + item.creditinterestchargeaccountmasterid.ToString()
                               + "</creditinterestchargeaccountmasterid><refno>" + item.refno + "</refno>" + "</xmldata>");
                    // A batch is flushed at every 1000th row and at the last row. For example,
                    // 2500 rows are sent in batches of 1000, 1000 and 500.
                    if (count % 1000 == 0 || count == filterCreditInterestCharges.Count)
                    {
                        sb.Append("</rows>");
                        cmd = new OracleCommand();
                        cmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = sb.ToString();
                        // The login of the first row is used for every batch, so all rows are
                        // treated as coming from one user.
                        cmd.Parameters.Add("p_LoginId", OracleDbType.Varchar2).Value = filterCreditInterestCharges[0].LoginId;
                        cmd.Parameters.Add("p_ReviewStatus", OracleDbType.Varchar2).Value = 1;
                        cmd.Parameters.Add("p_ChargeStatus", OracleDbType.Varchar2).Value = 1;

                        ClsOracleDataBase.GetDataSet("updateInsertCreditInterestCharge", cmd);
                        // The buffer restarts with a new root, so each batch is a complete <rows>
                        // document of its own.
                        sb = new StringBuilder();
                        sb.Append("<rows>");
                    }
                }


            }
            catch (Exception ex)
            {

                // Each batch was a separate call, so batches sent before the failure have already
                // been submitted when the error is logged and rethrown.
                CommanCls.logerrors("CreditInterestChargesOrclBAL", "SendForCharge", ex);
                throw;
            }
            return true;

        }
        /// <summary>
        /// Approves the rows in two stages. It inserts one fund-transfer transaction per row into
        /// the transaction queue, then sets review and charge status 4 through the same batched XML
        /// update.
        /// </summary>
        public bool sendForChargeApproval(List<CreditInterestVM> filterCreditInterestCharges)
        {
            // These reads sit outside the try, so a missing app setting throws
            // NullReferenceException from ToString without being logged.
            string getDebitedAccNo = System.Configuration.ConfigurationManager.AppSettings["ChargeAccountNumber"].ToString();
            string getDebitedAccSolId = System.Configuration.ConfigurationManager.AppSettings["ChargeAccountNumberSolId"].ToString();
            try
            {

                List<TransactionQueue> txnCln = new List<TransactionQueue>();
                JulianCalendar julianDayOfYear = new JulianCalendar();
                string stringDayOfYear = julianDayOfYear.GetDayOfYear(DateTime.Now).ToString().PadLeft(3, '0');
                // One batch id is shared by every transaction created in this call.
                string batchId = DateTime.Now.ToString("yyyyMMddhhmmssfff");
                Random ran = new Random();


                foreach (var item in filterCreditInterestCharges)
                {
                    TransactionQueue txn = new TransactionQueue();
                    txn.debitAcctNo = getDebitedAccNo;
                    // Each transfer debits the configured charge account and credits the row's own
                    // account.
                    txn.creditAcctNo = item.accountnumber;
                    // The reference is "CLMS", the current yyMMdd, "CCI" and the master id padded
                    // to at least three digits, so id 7 ends in "CCI007". It is written back to
                    // item.refno so that the XML sent later carries it.
                    txn.refNo = "CLMS" + DateTime.Now.ToString("yyMMdd") + "CCI" + Convert.ToInt32(item.creditinterestchargeaccountmasterid).ToString("D3");
                    item.refno = txn.refNo;
                    // InterestAmount is sent as the whole-number value already on the row.
                    txn.txnAmount = item.InterestAmount.ToString();
                    txn.transParticular = txn.refNo;
                    txn.tranRemarks = "Credit Charge Interest";
                    // The transaction id is "SCCI" plus the master id padded to at least six
                    // digits, so 42 becomes "SCCI000042".
                    txn.tranId = "SCCI" + Convert.ToInt32(item.creditinterestchargeaccountmasterid).ToString("D6");
                    txn.transactionMode = "Fund Trans";
                    txn.moduleName = "Credit Charge Interest";
                    // The debit side uses the configured branch id, and the credit side uses the
                    // account's own SolId.
                    txn.solId = getDebitedAccSolId;
                    txn.creditsolId = item.SolId;
                    txn.batchId = batchId;

                    txnCln.Add(txn);
                }

                
                // The queue insert runs before any status update, so if it throws, no row's status
                // changes.
                CommanCls.InsertIntoTransactionQueue(txnCln, ClsOracleDataBase.getConnection());
                
                var sb = new StringBuilder();
                sb.Append("<rows>");
                OracleCommand cmd = new OracleCommand();
                int count = 0;

                // This loop must follow the transaction loop, because it reads the refno values
                // stamped there.
                foreach (var item in filterCreditInterestCharges)
                {
                    count++;
                    sb.Append("<xmldata> <creditinterestchargeaccountmasterid>" + item.creditinterestchargeaccountmasterid.ToString()
                               + "</creditinterestchargeaccountmasterid><refno>" + item.refno + "</refno>" + "</xmldata>");
                    if (count % 1000 == 0 || count == filterCreditInterestCharges.Count)
                    {
                        sb.Append("</rows>");
                        cmd = new OracleCommand();
                        cmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = sb.ToString();
                        cmd.Parameters.Add("p_LoginId", OracleDbType.Varchar2).Value = filterCreditInterestCharges[0].LoginId;
                        // Status 4 is sent for both the review status and the charge status.
                        cmd.Parameters.Add("p_ReviewStatus", OracleDbType.Varchar2).Value = 4;
                        cmd.Parameters.Add("p_ChargeStatus", OracleDbType.Varchar2).Value = 4;

                        ClsOracleDataBase.GetDataSet("updateInsertCreditInterestCharge", cmd);
                        sb = new StringBuilder();
                        sb.Append("<rows>");
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged under the label "sendForApproval".
                CommanCls.logerrors("CreditInterestChargesOrclBAL", "sendForApproval", ex);
                throw;
            }
            return true;

        }
        /// <summary>
        /// Sets review and charge status 3 on the rows in batches, the same way as SendForCharge.
        /// It creates no transactions and passes refno as it arrives on each row.
        /// </summary>
        public bool sendForChargeReject(List<CreditInterestVM> filterCreditInterestCharges)
        {
            try
            {
                var sb = new StringBuilder();
                sb.Append("<rows>");
                OracleCommand cmd = new OracleCommand();
                int count = 0;

                foreach (var item in filterCreditInterestCharges)
                {
                    count++;
                    sb.Append("<xmldata> <creditinterestchargeaccountmasterid>" + item.creditinterestchargeaccountmasterid.ToString()
                               + "</creditinterestchargeaccountmasterid><refno>" + item.refno + "</refno>" + "</xmldata>");
                    if (count % 1000 == 0 || count == filterCreditInterestCharges.Count)
                    {
                        sb.Append("</rows>");
                        cmd = new OracleCommand();
                        cmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = sb.ToString();
                        cmd.Parameters.Add("p_LoginId", OracleDbType.Varchar2).Value = filterCreditInterestCharges[0].LoginId;
                        // Status 3 is sent for both the review status and the charge status.
                        cmd.Parameters.Add("p_ReviewStatus", OracleDbType.Varchar2).Value = 3;
                        cmd.Parameters.Add("p_ChargeStatus", OracleDbType.Varchar2).Value = 3;

                        ClsOracleDataBase.GetDataSet("updateInsertCreditInterestCharge", cmd);
                        sb = new StringBuilder();
                        sb.Append("<rows>");
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged under the label "sendForApproval", the same label the approval method
                // uses.
                CommanCls.logerrors("CreditInterestChargesOrclBAL", "sendForApproval", ex);
                throw;
            }
            return true;

        }
        /// <summary>
        /// Runs the master-table insert procedure for one customer and login user. The returned
        /// table is not read, so the method returns true unless the call throws.
        /// </summary>
        public bool InsertIntoCreditInterest(CreditInterestVM ObjCreditInterestVM)
        {
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_CustomerId", OracleDbType.Varchar2).Value = ObjCreditInterestVM.CUSTOMERID;
                cmd.Parameters.Add("p_LoginUserId", OracleDbType.Varchar2).Value = ObjCreditInterestVM.LoginId;

                DataTable dt = ClsOracleDataBase.GetDataTable("insertintoCREDITINTERESTCHARGEACCOUNTMASTER", cmd, "");
            }
            catch (Exception ex)
            {
                // The error is logged under this method's name and then rethrown, so the caller
                // never sees a false result.
                CommanCls.logerrors("CreditInterestChargesOrclBAL", "InsertIntoCreditInterest", ex);
                throw;
            }
            return true;

        }

    }
}
