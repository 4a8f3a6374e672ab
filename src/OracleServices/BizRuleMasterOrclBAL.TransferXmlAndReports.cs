/*
 * Turns lists of NEFT, RTGS and IMPS transfer results into rows/BizRuleFinResult XML strings, and
 * reads rule data through Oracle stored procedures: per-user rule execution summaries, rules under
 * a parent account, accounts eligible for a rule, and a duplicate-name check. Each query method
 * binds its inputs plus an output ref cursor on an OracleCommand, passes it with a procedure name
 * to ClsOracleDataBase, then maps the DataTable rows to model objects. Most ids arrive
 * AES-encrypted and are decrypted with clsEncr before integer conversion. Three query methods
 * assign the class-level cmd field and so share that command slot, while fnDuplicateRuleName uses
 * its own local command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using Oracle.ManagedDataAccess.Client;
using LMSBankApi.Services;
using LMSBankApi.Models;
using System.Data;
using LMSBankApi.DAL;

namespace LMSBankApi.OracleServices
{
    public partial class BizRuleMasterOrclBAL
    {

        #region Finacle Entry
        /// <summary>
        /// Builds one rows document with a BizRuleFinResult element per NEFT item, in list order.
        /// The particular and remarks are XML-escaped; other values are concatenated as they
        /// are. An empty list gives
        /// "&lt;rows&gt;&lt;/rows&gt;".
        /// </summary>
        public string GetFinacleResultXmlPathNEFT(List<NeftDetails> neftList)
        {
            StringBuilder neft_detail = new StringBuilder();
            neft_detail.Append("<rows>");
            foreach (var item in neftList)
            {

                neft_detail.Append("<BizRuleFinResult> ");
                neft_detail.Append("<debitAcctNo>" + item.debitAcctNo + "</debitAcctNo>");
                neft_detail.Append("<creditAcctNo>" + item.creditAcctNo + "</creditAcctNo>");
                neft_detail.Append("<txnAmount>" + item.txnAmount.ToString() + "</txnAmount>");
                neft_detail.Append("<refNo>" + item.refNo + "</refNo>");
                neft_detail.Append("<transParticular>" + System.Security.SecurityElement.Escape(item.transParticular) + "</transParticular>");
                neft_detail.Append("<tranRemarks>" + System.Security.SecurityElement.Escape(item.tranRemarks) + "</tranRemarks>");
                // The creditStatus element carries neftMsg_Posting, while posting_status below
                // carries the item's creditStatus property, so element names and property names do
                // not line up one-to-one.
                neft_detail.Append("<creditStatus>" + item.neftMsg_Posting + "</creditStatus>");
                // Replace removes every uppercase S anywhere in the id, not just a prefix: "S12S3"
                // becomes "123". A null tranId throws NullReferenceException, which is not caught
                // here.
                neft_detail.Append("<tranId>" + item.tranId.Replace("S", "") + "</tranId>");
                neft_detail.Append("<stanId>" + item.stanId + "</stanId>");
                neft_detail.Append("<posting_status>" + item.creditStatus + "</posting_status>");
                neft_detail.Append("</BizRuleFinResult>");
            }
            neft_detail.Append("</rows>");
            return neft_detail.ToString();
        }
        #endregion
        #region Finacle Entry
        /// <summary>
        /// Uses the same element layout and field mapping as the NEFT builder, including the
        /// S-stripping of tranId, except that transParticular and tranRemarks are appended without
        /// XML escaping, so their text goes into the markup exactly as stored. An empty list gives
        /// &lt;rows&gt;&lt;/rows&gt;.
        /// </summary>
        public string GetFinacleResultXmlPathRTGS(List<RtgsDetails> rtgsList)
        {
            StringBuilder rtgs_detail = new StringBuilder();
            rtgs_detail.Append("<rows>");
            foreach (var item in rtgsList)
            {

                rtgs_detail.Append("<BizRuleFinResult> ");
                rtgs_detail.Append("<debitAcctNo>" + item.debitAcctNo + "</debitAcctNo>");
                rtgs_detail.Append("<creditAcctNo>" + item.creditAcctNo + "</creditAcctNo>");
                rtgs_detail.Append("<txnAmount>" + item.txnAmount.ToString() + "</txnAmount>");
                rtgs_detail.Append("<refNo>" + item.refNo + "</refNo>");
                rtgs_detail.Append("<transParticular>" + item.transParticular + "</transParticular>");
                rtgs_detail.Append("<tranRemarks>" + item.tranRemarks + "</tranRemarks>");
                // As in the NEFT builder, creditStatus takes the posting message and
                // posting_status takes the item's creditStatus.
                rtgs_detail.Append("<creditStatus>" + item.rtgsMsg_Posting + "</creditStatus>");
                rtgs_detail.Append("<tranId>" + item.tranId.Replace("S", "") + "</tranId>");
                rtgs_detail.Append("<stanId>" + item.stanId + "</stanId>");
                rtgs_detail.Append("<posting_status>" + item.creditStatus + "</posting_status>");
                rtgs_detail.Append("</BizRuleFinResult>");
            }
            rtgs_detail.Append("</rows>");
            return rtgs_detail.ToString();
        }
        #endregion

        #region Finacle Entry
        /// <summary>
        /// Builds the same rows/BizRuleFinResult layout from IMPS items, where some fields have no
        /// IMPS counterpart: transParticular and stanId are always empty elements, tranId repeats
        /// TranRefNo, and no value is escaped.
        /// </summary>
        public string GetFinacleResultXmlPathIMPS(List<ImpsDetails> impsList, List<object> impsSweepParams)
        {
            StringBuilder imps_detail = new StringBuilder();
            imps_detail.Append("<rows>");
            foreach (var item in impsList)
            {
                object beneficiaryAccNo = (impsSweepParams.Where((i => ((dynamic)i).tranRefNo == item.TranRefNo)).Select(x => (x))).FirstOrDefault();
                imps_detail.Append("<BizRuleFinResult> ");
                imps_detail.Append("<debitAcctNo>" + item.RemitterAccNo + "</debitAcctNo>");
                imps_detail.Append("<creditAcctNo>" + item.beneficiaryAccNo + "</creditAcctNo>");
                imps_detail.Append("<txnAmount>" + item.Amount + "</txnAmount>");
                imps_detail.Append("<refNo>" + item.TranRefNo + "</refNo>");
                imps_detail.Append("<transParticular></transParticular>");
                imps_detail.Append("<tranRemarks>" + item.Remark + "</tranRemarks>");
                // The status comes from the response text by exact, case-sensitive comparison:
                // "Transaction Successful" gives P, and anything else, including a null Response
                // or different casing, gives F. posting_status below uses the same rule, so both
                // elements always agree.
                imps_detail.Append("<creditStatus>" + (item.Response == "Transaction Successful" ? "P" : "F") + "</creditStatus>");
                imps_detail.Append("<tranId>" + item.TranRefNo + "</tranId>");
                imps_detail.Append("<stanId></stanId>");
                imps_detail.Append("<posting_status>" + (item.Response == "Transaction Successful" ? "P" : "F") + "</posting_status>");
                imps_detail.Append("</BizRuleFinResult>");
            }
            imps_detail.Append("</rows>");
            return imps_detail.ToString();
        }
        #endregion

        #region GetRuleSummaryReports
        /// <summary>
        /// Decrypts the AES-encrypted user id, runs RuleSummaryReportsList for that user and
        /// projects each cursor row into a RuleSummaryReports. Callers get an empty list both when
        /// the procedure returns no rows and when anything fails, since the catch returns lstSearch
        /// unchanged.
        /// </summary>
        public List<RuleSummaryReports> GetRuleSummaryReports(string UserId)
        {
            string ErrorMsg;
            List<RuleSummaryReports> lstSearch = new List<RuleSummaryReports>();
            try
            {
                clsEncr ObjD = new clsEncr();
                string strUserID = ObjD.DecryptStringAES(UserId);

                cmd = new OracleCommand();
                // The decrypted text must parse as an Int32; otherwise Convert.ToInt32 throws and
                // control goes to the catch.
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(strUserID);
                // The output ref cursor parameter carries the procedure's result set back to
                // GetDataTable.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                var dt = ClsOracleDataBase.GetDataTable("RuleSummaryReportsList", cmd, "BIZRULEExecutionDetail");
                if (dt.Rows.Count > 0)
                {
                    // The projection runs fully inside ToList before lstSearch is reassigned, so
                    // one bad value in any row, such as a non-numeric RuleId or a null Priority
                    // whose string form is empty, discards all rows and the catch returns the
                    // initial empty list.
                    lstSearch = (from DataRow dr in dt.Rows
                                 select new RuleSummaryReports()
                                 {
                                     // CreatedDate and DateCreated both come from the CreatedDate
                                     // column: the first as day-month-year with a 12-hour clock
                                     // and AM/PM marker, the second as year-month-day. A null
                                     // column, whose string form is empty, gives an empty string
                                     // for both.
                                     RuleId = Convert.ToInt32(dr["RuleId"].ToString()),
                                     SchemeId = Convert.ToInt32(dr["SchemeId"].ToString()),
                                     TransactionType = dr["TransactionType"].ToString(),
                                     RuleName = dr["RuleName"].ToString(),
                                     FromAccountType = dr["FromAccountType"].ToString(),
                                     FromAccountId = dr["FromAccountId"].ToString(),
                                     Field = dr["Field"].ToString(),
                                     Condition = dr["Condition"].ToString(),
                                     Value = dr["Value"].ToString(),
                                     ToAccountType = dr["ToAccountType"].ToString(),
                                     ToAccountId = dr["ToAccountId"].ToString(),
                                     TransactionAmount = dr["TransactionAmount"].ToString(),
                                     Priority = Convert.ToInt32(dr["Priority"].ToString()),
                                     Frequency = dr["Frequency"].ToString(),
                                     IsFailed = Convert.ToInt32(dr["IsFailed"].ToString()),
                                     CreatedBy = Convert.ToInt32(dr["CreatedBy"].ToString()),
                                     CreatedDate = (dr["CreatedDate"].ToString() == "") ? "" : Convert.ToDateTime(dr["CreatedDate"]).ToString("dd-MM-yyyy hh:mm tt"),

                                     ExecutionDetail = dr["ExecutionDetail"].ToString(),
                                     SchemeName = dr["SchemeName"].ToString(),
                                     FromAccountName = dr["FromAccountName"].ToString(),
                                     ToAccountName = dr["ToAccountName"].ToString(),
                                     ParentBalance = dr["ParentBalance"].ToString(),
                                     ChildBalance = dr["ChildBalance"].ToString(),
                                     DateCreated = (dr["CreatedDate"].ToString() == "") ? "" : Convert.ToDateTime(dr["CreatedDate"]).ToString("yyyy-MM-dd"),

                                 }).ToList();
                }
                return lstSearch;
            }

            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls ObjClass = new CommanCls();
                    ErrorMsg = ObjClass.ErrorFun();
                }

                return lstSearch;
            }

        }

        #endregion


        #region GetBIZRuleMaster By Account Id

        /// <summary>
        /// Unlike the other query methods, schemeId and AccountId are used as plain numeric strings
        /// with no decryption. Only RuleId and RuleName are filled on each returned BizRule.
        /// </summary>
        public List<BizRule> GetBIZRuleMasterByAccountId(string schemeId, string AccountId)
        {
            List<BizRule> lstbizrule = new List<BizRule>();
            try
            {
                clsEncr objClsEncr = new clsEncr(); 
                cmd = new OracleCommand();
                // Both values are parsed to Int32 here, so a non-numeric id throws before the
                // procedure runs and is handled by the catch.
                cmd.Parameters.Add("v_SchemeId", OracleDbType.Varchar2).Value = Convert.ToInt32(schemeId);
                cmd.Parameters.Add("v_ParentAccountId", OracleDbType.Varchar2).Value = Convert.ToInt32(AccountId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                var dt = ClsOracleDataBase.GetDataTable("GetBIZRuleByAccountId", cmd, "BIZRuleMaster");
                if (dt.Rows.Count > 0)
                {
                    lstbizrule = (from DataRow dr in dt.Rows
                                  select new BizRule()
                                  {
                                      RuleId = Convert.ToInt32(dr["RuleId"].ToString()),
                                      RuleName = dr["RuleName"].ToString(),

                                  }).ToList();
                }
                return lstbizrule;
            }

            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls ObjClass = new CommanCls();
                    // When the exception message is non-empty, the list gets one entry, the
                    // class-level objbizrule carrying the error text in ErrorMsg, so callers can
                    // tell a failure from an empty result by checking ErrorMsg.
                    objbizrule.ErrorMsg = ObjClass.ErrorFun();
                    lstbizrule.Add(objbizrule);
                }

                return lstbizrule;
            }


        }

        #endregion

        #region GetAccountsForRule
        /// <summary>
        /// Decrypts both ids, runs UDPGetAccountForRuleMaster and maps each row to an AccountList
        /// with a display label. Errors are rethrown with their original stack trace rather than
        /// turned into an empty list, so callers must handle them.
        /// </summary>
        public List<AccountList> GetAccountsForRule(string SchemeId, string SchemeAcLinkId)
        {
            List<AccountList> lstGetAccountsForRule = new List<AccountList>();
            try
            {
                clsEncr ObjD = new clsEncr();
                string StrSchemeId = ObjD.DecryptStringAES(SchemeId);
                string StrSchemeAcLinkId = ObjD.DecryptStringAES(SchemeAcLinkId);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_SchemeId", OracleDbType.Varchar2).Value = Convert.ToInt32(StrSchemeId);
                cmd.Parameters.Add("v_ScAcLinkId", OracleDbType.Varchar2).Value = Convert.ToInt32(StrSchemeAcLinkId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                var dt = ClsOracleDataBase.GetDataTable("UDPGetAccountForRuleMaster", cmd, "AccountList");
                if (dt.Rows.Count > 0)
                {
                    lstGetAccountsForRule = (from DataRow dr in dt.Rows
                                             select new AccountList()
                                             {
                                                 // isSelsavoAccount and IsParent are converted from
                                                 // the raw column values, so a null there throws
                                                 // InvalidCastException. The label cuts bank names
                                                 // longer than 15 characters to their first 9 plus
                                                 // "...": account 123 with the 18-character bank name
                                                 // ABCDEFGHIJKLMNOPQR becomes "123 - ABCDEFGHI...",
                                                 // while a 15-character name is kept whole.
                                                 AccountId = Convert.ToInt32(dr["AccountId"].ToString()),
                                                 AccountNumber = dr["AccountNumber"].ToString(),
                                                 isSelsavoAccount = Convert.ToBoolean(dr["isSelsavoAccount"]),
                                                 AccountType = dr["AccountType"].ToString(),
                                                 IsParent = Convert.ToInt32(dr["IsParent"]),
                                                 AccountNumberWithBankName = dr["AccountNumber"].ToString() + " - " + (dr["BankName"].ToString().Length > 15? dr["BankName"].ToString().Substring(0, 9) + "..." : dr["BankName"].ToString())
                                             }).ToList();
                }
                return lstGetAccountsForRule;
            }
            catch (Exception ex)
            {
                throw;
            }

        }
        #endregion

        #region fnDuplicateRuleName
        /// <summary>
        /// Asks UDPIsRuleNameExist whether the scheme already holds a rule with the trimmed,
        /// decrypted name, passing the rule id as well, and returns the scalar result as a bool.
        /// The rule name arrives encrypted along with the two ids.
        /// </summary>
        public bool fnDuplicateRuleName(string SchemeId, string RuleId, string RuleName)
        {
            string ErrorMsg = "";
            try
            {
                clsEncr ObjD = new clsEncr();
                string StrSchemeId = ObjD.DecryptStringAES(SchemeId);
                string StrRuleId = ObjD.DecryptStringAES(RuleId);
                string StrRuleName = ObjD.DecryptStringAES(RuleName);

                // A local command is declared here, hiding the class-level cmd field, so this
                // method leaves the shared command untouched.
                OracleCommand cmd = new OracleCommand();

                cmd.Parameters.Add("v_SchemeId", OracleDbType.Int32).Value = Convert.ToInt32(StrSchemeId);
                cmd.Parameters.Add("v_RuleId", OracleDbType.Int32).Value = Convert.ToInt32(StrRuleId);
                // Trimming means names that differ only by leading or trailing spaces are sent as
                // the same value.
                cmd.Parameters.Add("v_RuleName", OracleDbType.Varchar2).Value = StrRuleName.Trim();

                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                // The scalar goes through Convert.ToBoolean, so a numeric 1 gives true and 0 gives
                // false, while a DBNull result throws InvalidCastException.
                bool DRNameExiste = Convert.ToBoolean(ClsOracleDataBase.ExecuteScalar("UDPIsRuleNameExist", cmd));
                return DRNameExiste;
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls ObjClass = new CommanCls();
                }
                // Every failure, including a decryption or Int32 parse error, reaches the caller,
                // unlike GetRuleSummaryReports and GetBIZRuleMasterByAccountId, which return a
                // list instead.
                throw;
            }
        }
        #endregion
    }
}
