/*
 * Reads and writes business rules held in an Oracle database through stored procedures run by
 * ClsOracleDataBase, turning result tables into BizRule objects. Ids and other keys arrive as
 * strings that clsEncr decrypts before they are converted and bound as parameters. Each method
 * builds a new OracleCommand in the shared cmd field, adds parameters, runs one procedure and maps
 * the rows or scalar it returns. Most methods catch exceptions and report them through ErrorMsg or
 * a returned message built by CommanCls.ErrorFun. The exception is the created/updated lookup,
 * which lets failures propagate.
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
    public partial class BizRuleMasterOrclBAL
    {
        /// <summary>
        /// Each method replaces this with a fresh command before adding parameters, so it only ever
        /// holds the most recent call's command.
        /// </summary>
        OracleCommand cmd;
        /// <summary>
        /// Carries the error text back to the caller. Both list readers append this same instance
        /// when they fail, so a second failure on one object overwrites the ErrorMsg already added.
        /// </summary>
        BizRule objbizrule = new BizRule();

        /// <summary>
        /// All four arguments are decrypted first, and each must decrypt to an integer or
        /// Convert.ToInt32 throws into the catch. The decrypted user id is reused below to work out
        /// whether this user may approve each rule.
        /// </summary>
        public List<BizRule> GetBIZRuleMaster(string schemeId, string FromAccountId,string userId,string customerId)
        {
            List<BizRule> _lstbizrule = new List<BizRule>();
            try
            {
                var objEncr = new clsEncr();
                var _schemeId = objEncr.DecryptStringAES(schemeId);
                var fromAccountId = objEncr.DecryptStringAES(FromAccountId);
                int uid = Convert.ToInt32(objEncr.DecryptStringAES(userId));
                int cid = Convert.ToInt32(objEncr.DecryptStringAES(customerId));
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_SchemeId", OracleDbType.Varchar2).Value = Convert.ToInt32(_schemeId);
                cmd.Parameters.Add("v_FromAccountId", OracleDbType.Varchar2).Value = Convert.ToInt32(fromAccountId);
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = uid;
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = cid;
                // The output ref cursor becomes the DataTable that GetDataTable returns.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = ClsOracleDataBase.GetDataTable("GETBIZRULEMASTER", cmd, "BIZRuleMaster");

                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        BizRule objBizRule = new BizRule();
                        objBizRule.RuleId = Convert.ToInt32(dr["RuleId"].ToString());
                        objBizRule.SchemeId = Convert.ToInt32(dr["SchemeId"].ToString());
                        objBizRule.TransactionType = dr["TransactionType"].ToString();
                        objBizRule.RuleName = dr["RuleName"].ToString();
                        objBizRule.FromAccountType = dr["FromAccountType"].ToString();
                        objBizRule.FromAccountNumber = dr["FromAccountId"].ToString();
                        objBizRule.Field = dr["Field"].ToString();
                        objBizRule.Condition = dr["Condition"].ToString();
                        objBizRule.Value = dr["Value"].ToString();
                        objBizRule.ToAccountType = dr["ToAccountType"].ToString();
                        objBizRule.ToSAccountNumber = dr["ToAccountId"].ToString();
                        objBizRule.TxValue = dr["TxValue"].ToString();
                        objBizRule.Priority = Convert.ToInt32(dr["Priority"].ToString());
                        objBizRule.Frequency = dr["Frequency"].ToString();
                        // Only a stored "1" counts as active; any other value, including an empty
                        // one, maps to "Inactive".
                        objBizRule.Status = ((dr["Status"].ToString() == "1") ? "Active" : "Inactive");
                        objBizRule.CreatedDate = dr["sortdate"].ToString();
                        objBizRule.UpdatedDate = dr["UpdatedDate"].ToString();
                        objBizRule.ParentBudgetAmt = dr["ParentBudgetAmt"].ToString();
                        objBizRule.ChildBudgetAmt = dr["ChildBudgetAmt"].ToString();
                        objBizRule.CreatedBy = dr["CreatedBy"].ToString();
                        objBizRule.UpdatedBy = dr["UpdatedBy"].ToString();
                        objBizRule.fromAccNumber = dr["FromAccNO"].ToString();
                        objBizRule.TransferType = Convert.ToInt32(dr["TransferType"].ToString());
                        // An empty or null sortdate gives "", since DBNull.ToString() is empty.
                        // Any other value is parsed and reduced to yyyy-MM-dd.
                        objBizRule.DateCreated = dr["sortdate"].ToString() == "" ? "": Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd");
                        // The field is read as "entries|status|stageNumber|currentStage", where
                        // entries are comma-separated "type:userId:stage". Every "-1" substring is
                        // replaced by the creator's id. An empty field falls to the else branch.
                        string wt = dr["actionuserids"].ToString().Replace("-1", dr["createdby"].ToString());
                        if (wt.ToString() != "")
                        {
                            objBizRule.workflowStatus = wt.ToString().Split('|')[1];
                            List<string> userids = wt.ToString().Split('|')[0].Split(',').ToList().Where(o => o != "").ToList();
                            objBizRule.workflowStageNumber = Convert.ToInt32(wt.ToString().Split('|')[2]);
                            int currentstage = Convert.ToInt32(wt.ToString().Split('|')[3]);
                            // Collects ids of "A" entries whose stage is below this rule's stage
                            // number. For "A:5:1,A:7:2|Pending|2|1", only entry A:5:1 qualifies,
                            // so prevusers is [5].
                            List<int> prevusers = userids.Where(o=> Convert.ToInt32(o.Split(':')[2])< objBizRule.workflowStageNumber && o.Split(':')[0] == "A").Select(o => Convert.ToInt32(o.Split(':')[1])).ToList();
                            // The three tests are joined by || before the ternary, so the result
                            // is 1 only when all of them fail. For the example above, user 7 gets
                            // 1 and user 5 gets 0. Any currentStage other than 1 gives 0.
                            objBizRule.canApproveRecord = prevusers.Contains(Convert.ToInt32(uid)) || (userids[0].Contains("R:") && userids[0].Contains(":" + uid.ToString() + ":")) || currentstage != 1 ? 0 : 1;
                        }
                        else
                        {
                            // No workflow data means the rule has not entered approval, so it is
                            // shown as not approvable at stage 0.
                            objBizRule.workflowStatus = "Send for approval";
                            objBizRule.workflowStageNumber = 0;
                            objBizRule.canApproveRecord = 0;
                        }

                        _lstbizrule.Add(objBizRule);
                    }


                }

                return _lstbizrule;
            }
            catch (Exception e)
            {
                // Rows mapped before the failure stay in the list, followed by the error object.
                if (e.Message != "")
                {
                    CommanCls objCls = new CommanCls();
                    objbizrule.ErrorMsg = objCls.ErrorFun();
                    _lstbizrule.Add(objbizrule);
                }
                return _lstbizrule;
            }

        }


        /// <summary>
        /// Unlike the master list, the list here is assigned only after every row maps. A failure
        /// therefore returns just the error object. Status and CreatedDate are passed through raw
        /// rather than translated.
        /// </summary>
        public List<BizRule> GetBIzRuleMasterListById(string ruleId)
        {
            List<BizRule> _lstbizrule = new List<BizRule>();
            try
            {
                var objEncr = new clsEncr();
                var _ruleId = objEncr.DecryptStringAES(ruleId);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_ruleId", OracleDbType.Varchar2).Value = Convert.ToInt32(_ruleId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = ClsOracleDataBase.GetDataTable("GetBIZRuleMAsterById", cmd, "BIZRuleMaster");
                if (dt.Rows.Count > 0)
                {
                    _lstbizrule = dt.Rows.Cast<System.Data.DataRow>().Select(dr => new BizRule
                    {
                        RuleId=Convert.ToInt32(dr["RuleId"].ToString()),
                        SchemeId = Convert.ToInt32(dr["SchemeId"].ToString()),
                        TransactionType = dr["TransactionType"].ToString(),
                        RuleName = dr["RuleName"].ToString(),
                        FromAccountType = dr["FromAccountType"].ToString(),
                        FromAccountNumber =dr["FromAccountId"].ToString(),
                        Field = dr["Field"].ToString(),
                        Condition =dr["Condition"].ToString(),
                        Value = dr["Value"].ToString(),
                        ToAccountType = dr["ToAccountType"].ToString(),
                        ToSAccountNumber = dr["ToAccountId"].ToString(),
                        TxValue = dr["TxValue"].ToString(),
                        Priority =Convert.ToInt32 (dr["Priority"].ToString()),
                        Frequency =dr["Frequency"].ToString(),
                        Status = dr["Status"].ToString(),
                        CreatedDate = dr["CreatedDate"].ToString(),
                        UpdatedDate = dr["UpdatedDate"].ToString(),
                        CreatedBy = dr["CreatedBy"].ToString(),
                        UpdatedBy = dr["UpdatedBy"].ToString(),
                        TransferType = Convert.ToInt32(dr["TransferType"].ToString())
                    }).ToList();
                }
                return _lstbizrule;
            }
            catch (Exception e)
            {
                if (e.Message != "")
                {
                    CommanCls objCls = new CommanCls();
                    objbizrule.ErrorMsg = objCls.ErrorFun();
                    _lstbizrule.Add(objbizrule);
                }
                return _lstbizrule;
            }

        }
        /// <summary>
        /// CreatedBy and UpdatedBy are decrypted only when present; otherwise the literal "0" is
        /// bound. Either way the value must parse as an integer.
        /// </summary>
        public BizRule SaveBizRuleMaster(BizRule objRule)
        {
            string exptionError;
            string updatedBy = "0";
            string createdBy = "0";

            try
            {
                var objEncr = new clsEncr();
                if (objRule.CreatedBy != null)
                {
                    createdBy = objEncr.DecryptStringAES(objRule.CreatedBy.ToString());
                }
                if (objRule.UpdatedBy != null)
                {
                    updatedBy = objEncr.DecryptStringAES(objRule.UpdatedBy.ToString());
                }
                cmd = new OracleCommand();
                // ODP.NET binds by position unless BindByName is set, so keep this Add order in
                // step with the procedure's parameter list.
                cmd.Parameters.Add("v_RuleId", objRule.RuleId);
                cmd.Parameters.Add("v_SchemeId", objRule.SchemeId);
                cmd.Parameters.Add("v_TransactionType", objRule.TransactionType);
                cmd.Parameters.Add("v_RuleName", objRule.RuleName);
                cmd.Parameters.Add("v_FromAccountType ", objRule.FromAccountType);
                cmd.Parameters.Add("v_FromAccountId ", objRule.FromAccountNumber);
                cmd.Parameters.Add("v_Field", objRule.Field);
                cmd.Parameters.Add("v_Condition", objRule.Condition);
                cmd.Parameters.Add("v_Value", objRule.Value);
                cmd.Parameters.Add("v_ToAccountType", objRule.ToAccountType);
                // A target account list is serialized to XML by GetXmlPath, and ToSAccountNumber
                // then goes in the single/multi flag slot. Without a list, ToSAccountNumber is
                // sent as the account id and the flag is "s".
                if(objRule.ToAccountNumber!=null)
                {
                    cmd.Parameters.Add("v_ToAccountId", GetXmlPath(objRule.ToAccountNumber));
                    cmd.Parameters.Add("v_SingleMultiAcc", objRule.ToSAccountNumber);
                }
                else
                {
                    cmd.Parameters.Add("v_ToAccountId", objRule.ToSAccountNumber);
                    cmd.Parameters.Add("v_SingleMultiAcc", "s");
                }
                cmd.Parameters.Add("v_TxValue", objRule.TxValue);
                cmd.Parameters.Add("v_Priority", objRule.Priority);
                cmd.Parameters.Add("v_Frequency", objRule.Frequency);
                cmd.Parameters.Add("v_Status", objRule.Status);
                cmd.Parameters.Add("v_CreatedBy", Convert.ToInt32(createdBy));
                cmd.Parameters.Add("v_UpdatedBy", Convert.ToInt32(updatedBy));
                cmd.Parameters.Add("v_TranferType", Convert.ToInt32(objRule.TransferType));
                cmd.Parameters.Add("v_Message", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet dtBizRule = ClsOracleDataBase.GetDataSet("udpaddupdatebizrule", cmd);
                // The procedure returns the new or existing rule id as currentId in the first row
                // of its cursor. A missing row throws and lands in the catch.
                objRule.RuleId = Convert.ToInt32(dtBizRule.Tables[0].Rows[0]["currentId"]);
                return objRule;
            }
            catch (Exception e)
            {
                if (e.Message != "")
                {
                    CommanCls objCls = new CommanCls();
                    exptionError = objCls.ErrorFun();
                    objRule.ErrorMsg = exptionError;
                }
                // On failure the input object comes back with ErrorMsg set. RuleId keeps whatever
                // the caller sent.
                return objRule;
            }
        }
        /// <summary>
        /// Get Account Xml Path
        /// </summary>
        public string GetXmlPath(List<ChildAccount> roleClass)
        {
            // Wraps each account as a ChildAccountTable element inside one rows element. An empty
            // list yields "<rows></rows>". AccountId values are concatenated as text, with no
            // escaping.
            System.Text.StringBuilder strXml = new System.Text.StringBuilder();
            strXml.Append("<rows>");
            foreach (ChildAccount item in roleClass)
            {
                strXml.Append("<ChildAccountTable> <ChildAccountId>" + item.AccountId.ToString() + "</ChildAccountId></ChildAccountTable>");
            }
            strXml.Append("</rows>");
            return strXml.ToString();
        }
        /// <summary>
        /// Returns a fixed success text when the procedure runs without throwing; otherwise it
        /// returns the ErrorFun text. No row count is checked, so an id that matches nothing still
        /// reports success.
        /// </summary>
        public string DeleteBIZRuleMaster(string RuleId)
        {
            string msg = string.Empty;
            try
            {
                var objEncr = new clsEncr();
                var _ruleId = objEncr.DecryptStringAES (RuleId);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_RuleId", OracleDbType.Int32).Value = Convert.ToInt32 (_ruleId);
                ClsOracleDataBase.GetDataSet("DeleteBIZRuleMAster", cmd);
                msg = "Rule Deleted Successfully.";
                return msg;
            }
            catch (Exception e)
            {
                if (e.Message != "")
                {
                    CommanCls objCls = new CommanCls();
                    msg = objCls.ErrorFun();
                }
                return msg;
            }
        }
        /// <summary>
        /// All three arguments are decrypted, and RuleId and schemeId must be integers. The
        /// procedure's scalar result is converted to int and returned. Any failure, including a
        /// non-numeric scalar, returns 0.
        /// </summary>
        public int BIZPriorityIcrement(string RuleId, string Frequency, string schemeId)
        {
            int Xml = 0;
            try
            {
                var objEncr = new clsEncr();
                var _RuleId = objEncr.DecryptStringAES(RuleId);
                var _Frequency = objEncr.DecryptStringAES(Frequency);
                var _schemeId = objEncr.DecryptStringAES(schemeId);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_RuleId", OracleDbType.Int32).Value = Convert.ToInt32(_RuleId);
                cmd.Parameters.Add("v_Frequency", OracleDbType.Varchar2).Value = _Frequency;
                cmd.Parameters.Add("v_schemeId", OracleDbType.Int32).Value = Convert.ToInt32(_schemeId);
                cmd.Parameters.Add("v_Message", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                Xml = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPPriorityIncrement", cmd));

                return Xml;
            }
            catch (Exception e)
            {
                if (e.Message != "")
                {
                    CommanCls objCls = new CommanCls();
                    string exptionError = objCls.ErrorFun();
                }
                return Xml;
            }
        }

        /// <summary>
        /// There is no catch here, so decryption, conversion and database errors reach the caller.
        /// The procedure fills two cursors, read as two tables.
        /// </summary>
        public List<BizCreatedUpdated> GetCreatedNUpatedDateOfBizRuleMaster(string RuleID)
        {
            var objEncr = new clsEncr();
            var _RuleID = objEncr.DecryptStringAES(RuleID);
            DataSet ds;
            List<BizCreatedUpdated> lstdate = new List<BizCreatedUpdated>();
            cmd = new OracleCommand();
            cmd.Parameters.Add("v_RuleId", OracleDbType.Int32).Value = Convert.ToString(_RuleID);
            cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            cmd.Parameters.Add("v_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            ds = ClsOracleDataBase.GetDataSet("GetCreatedNUpatedDateOfBizRuleMaster", cmd);
            // The first table gives the creator. Only its first row is used, joining FirstName and
            // LastName with a space.
            if (ds.Tables[0].Rows.Count > 0)
            {
                lstdate.Add(new BizCreatedUpdated { UserName = ds.Tables[0].Rows[0]["FirstName"].ToString() + " " + ds.Tables[0].Rows[0]["LastName"].ToString(), CreatedDate = ds.Tables[0].Rows[0]["CreatedDate"].ToString() });
            }
            // The second table gives the last updater. The list therefore holds zero to two
            // entries, with the created entry first whenever both exist.
            if (ds.Tables[1].Rows.Count > 0)
            {
                lstdate.Add(new BizCreatedUpdated { UserName = ds.Tables[1].Rows[0]["FirstName"].ToString() + " " + ds.Tables[1].Rows[0]["LastName"].ToString(), UpdatedDate = ds.Tables[1].Rows[0]["UpdatedDate"].ToString() });
            }
            return lstdate;
        }
    }
}
