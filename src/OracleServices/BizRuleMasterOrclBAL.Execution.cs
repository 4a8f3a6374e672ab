/*
 * Runs one stored business rule and queues the transfers it produces. First it loads the accounts
 * tied to the rule and gathers their balances from two sources: checkUpdateBalance for ordinary
 * accounts and checkBalanceFromDb for notional pool accounts. Then it passes the rule's settings
 * to a procedure that returns one report row per outcome. Each passed row becomes a dynamic
 * transfer payload whose debit and credit sides depend on direction and notional flags. The
 * payloads are marked queued or failed and sent as one CLOB to a second procedure. The shared
 * command field cmd is replaced before every procedure call.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Dynamic;
using System.Linq;
using System.Web.Hosting;
using Oracle.ManagedDataAccess.Client;
using System.Globalization;
using Renci.SshNet;
using System.Web;
using System.Web.Http;

namespace LMSBankApi.OracleServices
{
    public partial class BizRuleMasterOrclBAL
    {
        /// <summary>
        /// Runs one rule end to end and returns only the first report row as the summary. Its
        /// IsFailed is 0 or 1 as the procedure returned it, or 2 when the rows mix passes and
        /// failures; a run that throws returns 1.
        /// </summary>
        public RuleSummaryReports SaveBizRuleExecuteMaster(BizRule objRule)
        {
            string result = "";
            RuleSummaryReports ruleout = new RuleSummaryReports();
            List<RuleSummaryReports> lstBizRuleExecutionReports = new List<RuleSummaryReports>();
            clsEncr desencr = new clsEncr();

            // Decrypted in place; the plain text must be an integer string, because it goes
            // through Convert.ToInt32 when the execution parameters are built, and any other text
            // throws into the catch.
            objRule.UserId = desencr.DecryptStringAES(objRule.UserId);
            List<AccountBalanceDetails> finacleAccBalanceDetails = new List<AccountBalanceDetails>();
            try
            {
                List<AccountBalanceDetails> accBalanceDetails = new List<AccountBalanceDetails>();
                List<string> listActiveFinacleAccNo = new List<string>();
                List<string> listActiveDbAccNo = new List<string>();
                AccountBalanceDetails objfBal = null;
                // cmd is a class-level field, not a local, so each call here replaces whatever
                // command the partial class last held.
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_RuleId", objRule.RuleId); // RuleId
                (cmd.Parameters.Add("v_Cur", OracleDbType.RefCursor)).Direction = ParameterDirection.Output;
                // The procedure returns the rule's accounts through the output ref cursor v_Cur,
                // read as a table named AccountNumbers.
                DataTable dtAccList = ClsOracleDataBase.GetDataTable("UDPGetBizRuleAccountNumberList", cmd, "AccountNumbers");
                if (dtAccList.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtAccList.Rows)
                    {
                        objfBal = new AccountBalanceDetails();
                        objfBal.FORACID = dr["AccountnUmber"].ToString();
                        // The flag is parsed as an integer and then as a boolean, so "0" gives
                        // false and "1" or any other nonzero number gives true; an empty or
                        // non-numeric value throws.
                        objfBal.IsNotionalPoolAccount = Convert.ToBoolean(Convert.ToInt32(dr["ISNOTIONALPOOLACCOUNT"].ToString()));
                        accBalanceDetails.Add(objfBal);
                    }
                    // Ordinary accounts get their balance through checkUpdateBalance with true,
                    // and notional pool accounts are read from the database below; both results go
                    // into one list that the payload loop searches later.
                    listActiveFinacleAccNo = accBalanceDetails.Where(k => k.IsNotionalPoolAccount == false).Select(k => k.FORACID).ToList();

                    if (listActiveFinacleAccNo.Count > 0)
                    {
                        finacleAccBalanceDetails.AddRange(CommanCls.checkUpdateBalance(listActiveFinacleAccNo, true));
                    }

                    listActiveDbAccNo = accBalanceDetails.Where(k => k.IsNotionalPoolAccount == true).Select(k => k.FORACID).ToList();
                    if (listActiveDbAccNo.Count > 0)
                    {
                        finacleAccBalanceDetails.AddRange(CommanCls.checkBalanceFromDb(listActiveDbAccNo));
                    }

                }

                // Only the exact texts "Active" and "Inactive" are mapped to "1" and "0"; any
                // other status, including one already numeric, is passed on unchanged.
                if (objRule.Status == "Active")
                {
                    objRule.Status = "1";
                }
                if (objRule.Status == "Inactive")
                {
                    objRule.Status = "0";
                }
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_RuleId", objRule.RuleId); // RuleId
                cmd.Parameters.Add("v_SchemeId", objRule.SchemeId); // SchemeId
                cmd.Parameters.Add("v_TransactionType", objRule.TransactionType); // TransactionType
                cmd.Parameters.Add("v_RuleName", objRule.RuleName); // RuleName
                cmd.Parameters.Add("v_FromAccountType ", objRule.FromAccountType); //FromAccountType
                cmd.Parameters.Add("v_FromAccountId ", objRule.FromAccountNumber); //FromAccountId
                cmd.Parameters.Add("v_Field", objRule.Field); //Field
                cmd.Parameters.Add("v_Condition", objRule.Condition); //Condition
                cmd.Parameters.Add("v_Value", objRule.Value); //Value
                cmd.Parameters.Add("v_ToAccountType", objRule.ToAccountType); //ToAccountType
                cmd.Parameters.Add("v_ToAccountId", objRule.ToSAccountNumber); //ToAccountId
                cmd.Parameters.Add("v_TxValue", objRule.TxValue); //TxValue
                cmd.Parameters.Add("v_Priority", objRule.Priority); // Priority
                cmd.Parameters.Add("v_Frequency", objRule.Frequency); // Frequency
                cmd.Parameters.Add("v_Status", objRule.Status); // STATUS
                cmd.Parameters.Add("v_CreatedBy", Convert.ToInt32(objRule.CreatedBy)); // CreatedBy
                cmd.Parameters.Add("v_ParentBudgetAmt", objRule.ParentBudgetAmt);// ParentBudgetAmt
                cmd.Parameters.Add("v_ChildBudgetAmt", objRule.ChildBudgetAmt);// ChildBudgetAmt
                
                cmd.Parameters.Add("v_Userid", Convert.ToInt32(objRule.UserId)); // Userid
                (cmd.Parameters.Add("v_Message", OracleDbType.RefCursor)).Direction = ParameterDirection.Output;
                // Executes the rule with every setting above and returns the outcome rows through
                // the v_Message ref cursor; an empty table skips all transfer work and gives an
                // empty summary.
                DataTable dtSP1 = ClsOracleDataBase.GetDataTable("UDPExecuteBizRuleWithSchemeAclinkTemp", cmd, "BIZRULEExecutionDetail");
                if (dtSP1.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtSP1.Rows)
                    {
                        RuleSummaryReports lstReportData = new RuleSummaryReports();
                        lstReportData.RuleId = Convert.ToInt32(dr["RuleId"].ToString());
                        lstReportData.SchemeId = Convert.ToInt32(dr["SchemeId"].ToString());
                        lstReportData.TransactionType = dr["TransactionType"].ToString();
                        lstReportData.RuleName = dr["RuleName"].ToString();
                        lstReportData.FromAccountType = dr["FromAccountType"].ToString();
                        lstReportData.FromAccountId = dr["FromAccountId"].ToString();
                        lstReportData.Field = dr["Field"].ToString();
                        lstReportData.Condition = dr["Condition"].ToString();
                        lstReportData.Value = dr["Value"].ToString();
                        lstReportData.ToAccountType = dr["ToAccountType"].ToString();
                        lstReportData.ToAccountId = dr["ToAccountId"].ToString();
                        lstReportData.TransactionAmount = dr["TransactionAmount"].ToString();
                        lstReportData.Priority = Convert.ToInt32(dr["Priority"].ToString());
                        lstReportData.Frequency = dr["Frequency"].ToString();
                        // IsFailed is kept as the procedure returns it; rows with 0 are the ones
                        // turned into transfers further down.
                        lstReportData.IsFailed = Convert.ToInt32(dr["IsFailed"].ToString());
                        lstReportData.CreatedBy = Convert.ToInt32(dr["CreatedBy"].ToString());
                        lstReportData.CreatedDate = dr["CreatedDate"].ToString();
                        // A "Passed" outcome is shown in the report as "Pushed To Queue", since
                        // passing rows are queued below; other outcome texts are kept as they are.
                        lstReportData.ExecutionDetail = dr["ExecutionDetail"].ToString() == "Passed" ? "Pushed To Queue" : dr["ExecutionDetail"].ToString();
                        lstReportData.SchemeName = dr["SchemeName"].ToString();
                        lstReportData.FromAccountName = dr["FromAccountName"].ToString();
                        lstReportData.ToAccountName = dr["ToAccountName"].ToString();
                        lstReportData.FromAccountNumber = dr["FromAccountNumber"].ToString();
                        lstReportData.ToAccountNumber = dr["ToAccountNumber"].ToString();
                        lstReportData.transfertype = dr["transfertype"].ToString();
                        lstReportData.FromIFSCCode = dr["FromIFSCCode"].ToString();
                        lstReportData.ToIFSCCode = dr["ToIFSCCode"].ToString();
                        lstReportData.RefrenceNumber = dr["RefrenceNumber"].ToString();
                        lstReportData.TransactionId = dr["TransactionId"].ToString();
                        lstReportData.FromMobileNumber = dr["FromMobileNumber"].ToString();
                        lstReportData.childACCOUNTCODE = dr["childACCOUNTCODE"].ToString();
                        lstReportData.childACCOUNTADDRESS = dr["childACCOUNTADDRESS"].ToString();
                        lstReportData.childEMAILID = dr["childEMAILID"].ToString();
                        lstReportData.childMOBILENUMBER = dr["childMOBILENUMBER"].ToString();
                        lstReportData.childsolid = dr["childsolid"].ToString();
                        lstReportData.parentsolid = dr["parentsolid"].ToString();
                        // An empty IsChildToParent value, such as a database null read as "", is
                        // treated as 0 (parent to child) instead of failing the conversion.
                        lstReportData.IsChildToParent = Convert.ToInt32(dr["IsChildToParent"].ToString()=="" ? "0" : dr["IsChildToParent"].ToString());
                        // Unlike IsChildToParent, these notional flags have no empty-value guard,
                        // so a null flag throws and the whole run falls into the catch.
                        lstReportData.DEBITISNOTIONALPOOLACCOUNT = Convert.ToBoolean(Convert.ToInt32(dr["DEBITISNOTIONALPOOLACCOUNT"].ToString()));
                        lstReportData.DEBITMappedAccountNumber = Convert.ToString(dr["DEBITMappedAccountNumber"]);
                        lstReportData.CREDITISNOTIONALPOOLACCOUNT = Convert.ToBoolean(Convert.ToInt32(dr["CREDITISNOTIONALPOOLACCOUNT"].ToString()));
                        lstReportData.CREDITMappedAccountNumber = Convert.ToString(dr["CREDITMappedAccountNumber"]);
                        lstReportData.CREDITMappedAccountIFSCCode = Convert.ToString(dr["CREDITMappedAccountIFSCCode"]);
                        lstReportData.DEBITMappedAccountName = Convert.ToString(dr["DEBITMappedAccountName"]);
                        lstReportData.CREDITMappedAccountName = Convert.ToString(dr["CREDITMappedAccountName"]);

                        lstBizRuleExecutionReports.Add(lstReportData);
                    }
                    // Only rows that passed (IsFailed 0) are turned into transfers; failed rows
                    // stay in the report only.
                    var lstReportsforFT = lstBizRuleExecutionReports.Where(x => x.IsFailed == 0).Select(x => x).ToList();
                    List<dynamic> lstFundTransferDetails2 = new List<dynamic>();
                    foreach (var item in lstReportsforFT)
                    {
                        // An ExpandoObject is used so the notional account number properties can
                        // exist on some payloads and not on others; the queue loop later tests for
                        // them by key.
                        dynamic expandoObj = new ExpandoObject();
                        // Child to parent: the To account is debited and the From account
                        // credited, the reverse of the parent to child branch below.
                        if (item.IsChildToParent == 1)
                        {
                            // From side notional: its mapped real account number is credited, and
                            // the notional From number is kept in DebitNotionalAccountNumber.
                            if (item.DEBITISNOTIONALPOOLACCOUNT == true && item.CREDITISNOTIONALPOOLACCOUNT == false)
                            {
                                expandoObj.creditAcctNo = item.DEBITMappedAccountNumber;
                                expandoObj.debitAcctNo = item.ToAccountNumber;
                                expandoObj.DebitNotionalAccountNumber = item.FromAccountNumber;
                                expandoObj.DebitIsNotionalPoolAccount = item.DEBITISNOTIONALPOOLACCOUNT;
                                expandoObj.CreditIsNotionalPoolAccount = item.CREDITISNOTIONALPOOLACCOUNT;
                            }
                            else if (item.DEBITISNOTIONALPOOLACCOUNT == false && item.CREDITISNOTIONALPOOLACCOUNT == true)
                            {
                                expandoObj.creditAcctNo = item.FromAccountNumber;
                                expandoObj.debitAcctNo = item.CREDITMappedAccountNumber;
                                expandoObj.CreditNotionalAccountNumber = item.ToAccountNumber;
                                expandoObj.DebitIsNotionalPoolAccount = item.DEBITISNOTIONALPOOLACCOUNT;
                                expandoObj.CreditIsNotionalPoolAccount = item.CREDITISNOTIONALPOOLACCOUNT;

                            }
                            else
                            {
                                expandoObj.creditAcctNo = item.FromAccountNumber;
                                expandoObj.debitAcctNo = item.ToAccountNumber;
                                expandoObj.DebitIsNotionalPoolAccount = item.DEBITISNOTIONALPOOLACCOUNT;
                                expandoObj.CreditIsNotionalPoolAccount = item.CREDITISNOTIONALPOOLACCOUNT;

                            }
                        }
                        else
                        {
                            // Parent to child: From is debited and To credited; a notional From is
                            // swapped for its mapped account, with the notional number kept.
                            if (item.DEBITISNOTIONALPOOLACCOUNT == true && item.CREDITISNOTIONALPOOLACCOUNT == false)
                            {
                                expandoObj.debitAcctNo = item.DEBITMappedAccountNumber;
                                expandoObj.creditAcctNo = item.ToAccountNumber;
                                expandoObj.DebitNotionalAccountNumber = item.FromAccountNumber;
                                expandoObj.DebitIsNotionalPoolAccount = item.DEBITISNOTIONALPOOLACCOUNT;
                                expandoObj.CreditIsNotionalPoolAccount = item.CREDITISNOTIONALPOOLACCOUNT;

                            }
                            else if (item.DEBITISNOTIONALPOOLACCOUNT == false && item.CREDITISNOTIONALPOOLACCOUNT == true)
                            {
                                expandoObj.debitAcctNo = item.FromAccountNumber;
                                expandoObj.creditAcctNo = item.CREDITMappedAccountNumber;
                                expandoObj.CreditNotionalAccountNumber = item.ToAccountNumber;
                                expandoObj.DebitIsNotionalPoolAccount = item.DEBITISNOTIONALPOOLACCOUNT;
                                expandoObj.CreditIsNotionalPoolAccount = item.CREDITISNOTIONALPOOLACCOUNT;

                            }
                            else
                            {
                                expandoObj.debitAcctNo = item.FromAccountNumber;
                                expandoObj.creditAcctNo = item.ToAccountNumber;
                                expandoObj.DebitIsNotionalPoolAccount = item.DEBITISNOTIONALPOOLACCOUNT;
                                expandoObj.CreditIsNotionalPoolAccount = item.CREDITISNOTIONALPOOLACCOUNT;

                            }
                        }
                        expandoObj.refNo = item.RefrenceNumber;
                        // Prefixes are added to the same id: TransactionId "1234" gives tranId
                        // "S1234" and transParticular "CLMS1234", while tranRefNo further down
                        // keeps "1234".
                        expandoObj.tranId = "S" + item.TransactionId;
                        expandoObj.txnAmount = Convert.ToDouble(item.TransactionAmount);
                        expandoObj.transParticular = "CLMS" + item.TransactionId;
                        expandoObj.tranRemarks = "From CLMS";
                        expandoObj.debitIfsc = item.FromIFSCCode;
                        expandoObj.creditIfsc = item.ToIFSCCode;
                        expandoObj.debitAccName = item.FromAccountName;
                        expandoObj.creditAccName = item.ToAccountName;
                        expandoObj.chargeID = 0;
                        // Maps the transfer type code: "1" gives "Fund Transfer", "2" NEFT, "3"
                        // IMPS, "4" RTGS, and any other value an empty string.
                        expandoObj.StructureType = (item.transfertype == "1" ? "Fund Transfer" : (item.transfertype == "2" ? "NEFT" : (item.transfertype == "3" ? "IMPS" : (item.transfertype == "4" ? "RTGS" : ""))));
                        expandoObj.remitterMobileNo = item.FromMobileNumber;
                        expandoObj.remitterAccNo = item.FromAccountNumber;
                        expandoObj.remitterCustomerName = item.FromAccountName;
                        expandoObj.tranRefNo = item.TransactionId;
                        expandoObj.beneficiaryIFSC = item.ToIFSCCode;
                        expandoObj.beneficiaryAccNo = item.ToAccountNumber;
                        expandoObj.amount = Convert.ToDouble(item.TransactionAmount);
                        expandoObj.remark = "IMPSP2A";
                        expandoObj.childACCOUNTCODE = item.childACCOUNTCODE;
                        expandoObj.childACCOUNTADDRESS = item.childACCOUNTADDRESS;
                        expandoObj.childEMAILID = item.childEMAILID;
                        expandoObj.childMOBILENUMBER = item.childMOBILENUMBER;
                        expandoObj.childsolid = item.childsolid;
                        expandoObj.parentsolid = item.parentsolid;
                        // Looks up the balance of the account being debited, the To account for
                        // child to parent and the From account otherwise, in the list gathered at
                        // the start. No match gives the default of clrBalAmt's type.
                        // SingleOrDefault throws if that account number appears twice in the list.
                        expandoObj.CurrentBalance = finacleAccBalanceDetails.Where(x => x.FORACID == (item.IsChildToParent == 1 ? item.ToAccountNumber : item.FromAccountNumber)).Select(x => x.clrBalAmt).SingleOrDefault();
                        lstFundTransferDetails2.Add(expandoObj);
                    }
                    if (lstFundTransferDetails2.Count != 0)
                    {
                        List<FundTransferDetails> lstFundTransferDetailsPKG = new List<FundTransferDetails>();
                        List<TransactionQueue> FundFinalList = new List<TransactionQueue>();
                        JulianCalendar jCalendar = new JulianCalendar();
                        string julianDate = jCalendar.GetDayOfYear(DateTime.Now).ToString().PadLeft(3, '0');
                        // The batch id is 17 digits and parses into a long when the payloads are
                        // marked below. The "hh" field is the 12-hour clock, so a morning time and
                        // the matching afternoon time give the same digits.
                        string batchId = DateTime.Now.ToString("yyyyMMddhhmmssfff");
                        Random rnd = new Random();
                        foreach (var item in lstFundTransferDetails2)
                        {
                            TransactionQueue obj = new TransactionQueue();

                            obj.debitAcctNo = item.debitAcctNo;
                            obj.creditAcctNo = item.creditAcctNo;
                            obj.refNo = item.refNo;
                            obj.txnAmount = Convert.ToString(item.txnAmount);
                            obj.Amount = item.txnAmount;
                            obj.tranId = Convert.ToString(item.tranId);
                            obj.transParticular = item.transParticular;
                            obj.tranRemarks = "Scheme Master";
                            obj.debitIfsc = item.debitIfsc;
                            obj.creditIfsc = item.creditIfsc;
                            obj.debitAccName = item.debitAccName;
                            obj.creditAccName = item.creditAccName;
                            // "Fund Transfer" is shortened to "Fund Trans" for the queue mode;
                            // NEFT, IMPS, RTGS and the empty type pass through unchanged.
                            obj.transactionMode = item.StructureType == "Fund Transfer" ? "Fund Trans" : item.StructureType;

                            obj.solId = Convert.ToString(item.parentsolid);
                            obj.debitAccMobile = item.remitterMobileNo;
                            obj.creditAccCode = item.childACCOUNTCODE;
                            obj.creditAccAddress = item.childACCOUNTADDRESS;
                            obj.creditAccEmailId = item.childEMAILID;
                            obj.batchId = batchId;
                            obj.creditAccMobile = item.childMOBILENUMBER;
                            obj.creditsolId = item.childsolid;
                            obj.moduleName = "Scheme Master";
                            // The booleans become "0" or "1" strings: true gives "1", false gives
                            // "0".
                            obj.DebitIsNotionalPoolAccount = Convert.ToString(Convert.ToInt32(item.DebitIsNotionalPoolAccount));
                            obj.CreditIsNotionalPoolAccount = Convert.ToString(Convert.ToInt32(item.CreditIsNotionalPoolAccount));
                            // These hold the notional numbers set in the expando, or the resolved
                            // account numbers when that side is not notional.
                            obj.DebitNotionalAccountNumber = ((IDictionary<string, object>)item).ContainsKey("DebitNotionalAccountNumber") ? item.DebitNotionalAccountNumber : item.debitAcctNo;
                            obj.CreditNotionalAccountNumber = ((IDictionary<string, object>)item).ContainsKey("CreditNotionalAccountNumber") ? item.CreditNotionalAccountNumber : item.creditAcctNo;
                            obj.DebitAccountCurrentBalance = item.CurrentBalance;
                            // RTGS entries are kept only above 200000. An RTGS of 150000 is left
                            // out, one of 250000 is kept, and a NEFT or IMPS of 150000 is kept
                            // because the limit applies to RTGS alone.
                            if ((obj.transactionMode == "RTGS" && obj.Amount > 200000) || obj.transactionMode != "RTGS")
                            {
                                FundFinalList.Add(obj);
                            }
                        }
                        // Marks the dynamic payloads with the same RTGS test as above, so the
                        // objects sent to the procedure carry their batch id and status.
                        foreach (var item in lstFundTransferDetails2)
                        {

                            if ((item.StructureType == "RTGS" && item.txnAmount > 200000) || item.StructureType != "RTGS")
                            {
                                // Only queued payloads get the batch id, parsed from the 17-digit
                                // string; SWEEPMESSAGE 269 and status Q go with it.
                                item.batchId = Convert.ToInt64(batchId);
                                item.SWEEPMESSAGE = 269;
                                item.POSTING_STATUS = 'Q';
                                item.TRANSACTIONSTATUS = 'Q';
                                // Skips the failure marks below, so a payload gets either the
                                // queued set or the failed set, never both.
                                continue;
                            }
                            // Reached only for an RTGS of 200000 or less: SWEEPMESSAGE 24 and
                            // status F, with no batch id.
                            item.SWEEPMESSAGE = 24;
                            item.POSTING_STATUS = "F";
                            item.TRANSACTIONSTATUS = "F";
                        }
                        // Distinct is applied to each side separately, so an account debited in
                        // one row and credited in another appears twice in the combined list.
                        List<string> lstAccNo = lstReportsforFT.Where(i => i.DEBITISNOTIONALPOOLACCOUNT == false).Select(i => i.FromAccountNumber).Distinct().ToList();
                        List<string> lstAccNoC = lstReportsforFT.Where(i => i.CREDITISNOTIONALPOOLACCOUNT == false).Select(i => i.ToAccountNumber).Distinct().ToList();
                        lstAccNo.AddRange(lstAccNoC);
                        if (lstAccNo.Count > 0)
                        {
                            // Calls checkUpdateBalance again, with false this time, for the
                            // non-notional accounts of the passed rows; the result replaces the
                            // balance list used by the payload loop.
                            finacleAccBalanceDetails = CommanCls.checkUpdateBalance(lstAccNo,false);
                        }
                        cmd = new OracleCommand();
                        (cmd.Parameters.Add("p_BizRuleFinResultList", OracleDbType.Clob)).Value = GetFinacleResultXmlPathFundTransfer(lstFundTransferDetails2);
                        DataTable dtTranResult = ClsOracleDataBase.GetDataTable("UDPExecuteBizRuleWithSchemeAclink", cmd, "AccountMaster");
                    }

                    // A single row keeps its own IsFailed. With several rows, only the first one
                    // is set to 2 when at least one row failed (1) and at least one passed (0):
                    // rows [1, 0, 0] give a first row of 2. Rows with any other value play no
                    // part.
                    if (lstBizRuleExecutionReports.Count > 1)
                    {
                        var lstFail = lstBizRuleExecutionReports.Where(x => x.IsFailed == 1).Select(x => x).ToList();
                        var lstSuccess = lstBizRuleExecutionReports.Where(x => x.IsFailed == 0).Select(x => x).ToList();
                        if (lstFail.Count > 0 && lstSuccess.Count > 0)
                        {
                            lstBizRuleExecutionReports[0].IsFailed = 2;
                        }
                    }
                }
                // With no rows the caller gets a fresh RuleSummaryReports with every field left at
                // its default.
                return lstBizRuleExecutionReports.Count > 0 ? lstBizRuleExecutionReports[0] : ruleout;
            }
            catch (Exception ex)
            {
                // The first report row, if any, is returned marked failed, with the ErrorFun text.
                if (ex.Message != "")
                {
                    // ErrorFun is called on a new CommanCls without the exception; its text
                    // becomes the failure detail, and result stays empty when the message is
                    // empty.
                    CommanCls objErr = new CommanCls();
                    result = objErr.ErrorFun();
                }
                // If the procedure returned no rows before the exception, the fresh summary object
                // is marked failed instead.
                RuleSummaryReports failed = lstBizRuleExecutionReports.Count > 0 ? lstBizRuleExecutionReports[0] : ruleout;
                failed.IsFailed = 1;
                failed.ExecutionDetail = result;
                return failed;
            }

        }

    }

}
