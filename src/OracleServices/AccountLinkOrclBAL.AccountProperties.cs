/*
 * Reads and writes account-link data through Oracle stored procedures. Each method fills an
 * OracleCommand with named inputs plus one or two ref-cursor outputs, runs it through
 * ClsOracleDataBase, and maps the returned rows onto model objects. GetAcccountMasterLinkEdited is
 * the longest path. It loads a link header and its account relations, works out from a packed
 * approval string whether the calling user may approve, and then overwrites relation balances with
 * refreshed figures. GetMaxAcLinkRelationId uses a local command, while every other method
 * replaces the instance-level cmd at the start of the call, so that field holds only the latest
 * call's parameters. No catch block handles an error; each passes the exception on.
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
    public partial class AccountLinkOrclBAL
    {
        /// <summary>
        /// Returns a link header plus its account relations for AcLinkId. userId feeds both the
        /// procedure and the approval check below, and workFlowModule is passed straight to the
        /// procedure. If the first result set is empty the header stays a blank AccountLinkMaster,
        /// and if the second is empty AccLinkDetails stays an empty list.
        /// </summary>
        public AccoutnLinkClass GetAcccountMasterLinkEdited(int AcLinkId, int userId, string workFlowModule)
        {
            try
            {
                CommanCls.informationLog("AccountMasterApiController", "GetAcccountMasterLinkEdited", "Funtion Start", "Step 2");
                // Both parts are created up front, so callers get non-null AccLink and
                // AccLinkDetails even when no rows come back.
                AccoutnLinkClass objAccountlink = new AccoutnLinkClass() { AccLink = new AccountLinkMaster(), AccLinkDetails = new List<AccountRelation>() };
                cmd = new OracleCommand();

                cmd.Parameters.Add("p_AclinkID", OracleDbType.Int32).Value = AcLinkId;
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = userId;
                cmd.Parameters.Add("p_workFlowModule", OracleDbType.NVarchar2).Value = workFlowModule;
                cmd.Parameters.Add("cur", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("cur2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("AccountMasterApiController", "GetAcccountMasterLinkEdited", "SP Executed", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("GetAccountMasterLinkEdited", cmd);
                // The header is read from the first table and the relations from the second, so
                // the procedure must return at least two result sets or the Tables[1] lookup
                // throws.
                var dtAcLink = ds.Tables[0];
                var dtAcLinkRelations = ds.Tables[1];
                if (dtAcLink.Rows.Count > 0)
                {
                    // Only the first header row is used; any further rows are ignored.
                    DataRow drow = dtAcLink.Rows[0];
                    // Id columns are returned as the output of decrypt.EncryptStringAES. An empty
                    // column, including a DB null whose ToString is empty, yields an empty string
                    // instead.
                    objAccountlink.AccLink.AclinkId = drow["AclinkId"].ToString() == "" ? "" : decrypt.EncryptStringAES(drow["AclinkId"].ToString());
                    objAccountlink.AccLink.CustomerId = drow["CustomerId"].ToString() == "" ? "" : decrypt.EncryptStringAES(drow["CustomerId"].ToString());
                    objAccountlink.AccLink.CustomerName = drow["CustomerName"].ToString();
                    objAccountlink.AccLink.OutputJson = drow["OutputJson"].ToString();
                    objAccountlink.AccLink.AccLinkName = drow["Acclinkname"].ToString();
                    objAccountlink.AccLink.status = drow["AcclinkStatus"].ToString();
                    objAccountlink.AccLink.Comments = drow["AccLinkComments"].ToString();
                    objAccountlink.AccLink.Oldcomment = drow["AccLinkComments"].ToString();
                    objAccountlink.AccLink.CreatedBy = drow["CreatedBy"].ToString();
                    objAccountlink.AccLink.CreatedDate = drow["CreatedDate"].ToString();
                    objAccountlink.AccLink.UpdatedBy = drow["UpdatedBy"].ToString();
                    objAccountlink.AccLink.UpdatedDate = drow["UpdatedDate"].ToString();
                    // These numeric columns are converted from their string form, so a null or
                    // blank value in any of them makes Convert.ToInt32 throw and the whole call
                    // fails.
                    objAccountlink.AccLink.Priority = Convert.ToInt32(drow["PriorityNumber"].ToString());
                    objAccountlink.AccLink.CreatedById = Convert.ToInt32(drow["CreatedById"].ToString());
                    objAccountlink.AccLink.UpdatedById = Convert.ToInt32(drow["updatedById"].ToString());
                    objAccountlink.AccLink.SweepExecutionApproval = Convert.ToInt32(drow["SWEEPEXECUTIONAPPROVAL"].ToString());
                    objAccountlink.AccLink.NewAccLinkName = drow["newacclinkname"].ToString();
                    objAccountlink.AccLink.SweepApprovalRequestedBy = Convert.ToInt32(drow["SweepApprovalRequestedBy"].ToString());
                    objAccountlink.AccLink.sweepStatus = Convert.ToInt32(drow["SweepStatus"]);
                    // actionuserids is a '|' separated string. Every "-1" substring in it is
                    // replaced with the creator's id before parsing, so a -1 placeholder becomes
                    // CreatedById.
                    string pendingWith = drow["actionuserids"].ToString().Replace("-1", drow["CreatedById"].ToString());
                    if (pendingWith != "")
                    {
                        // Segment 0 is a comma list of entries shaped kind:userId:stage, and empty
                        // entries, such as one left by a trailing comma, are dropped. Segments 1,
                        // 2 and 3 give the stage name, the current stage number and the maximum
                        // approvals for the stage, so the string needs at least four segments.
                        var stateids = pendingWith.Split('|')[0].Split(',').ToList().Where(o => o != "").ToList();
                        objAccountlink.AccLink.stageWorkFlowName = pendingWith.Split('|')[1];
                        objAccountlink.AccLink.workflowStageNumber = Convert.ToInt32(pendingWith.Split('|')[2]);
                        var maxStageApprovals = Convert.ToInt32(pendingWith.Split('|')[3]);
                        // Collects user ids from entries of kind A whose stage is below the
                        // current stage. Example: "A:5:1,R:7:2,|Stage|2|1" gives stateids [A:5:1,
                        // R:7:2], stage 2 and maximum 1. Only A:5:1 qualifies, so the list is [5].
                        var alreadyApprovedStates = stateids.Where(o => Convert.ToInt32(o.Split(':')[2]) < objAccountlink.AccLink.workflowStageNumber && o.Split(':')[0] == "A").Select(o => Convert.ToInt32(o.Split(':')[1])).ToList();
                        // Approval is allowed (1) only if the user approved no earlier stage, the
                        // first entry is not an R entry containing ":userId:", and the stage
                        // maximum is exactly 1. Continuing the example, user 5 gets 0 and user 9
                        // gets 1, while any maximum other than 1 gives 0 to everyone. If every
                        // entry was empty, stateids[0] throws.
                        objAccountlink.AccLink.canApproveRecord = (alreadyApprovedStates.Contains(Convert.ToInt32(userId)) || ((stateids[0]).Contains("R:") && (stateids[0]).Contains(":" + Convert.ToInt32(userId).ToString() + ":")) || maxStageApprovals != 1) ? 0 : 1;
                    }
                    else
                    {
                        // With no pending action string the record is treated as freshly inserted.
                        // It is set to stage 0 with no approval right, and canUserCreate is set to
                        // the string "true".
                        objAccountlink.AccLink.workflowStageNumber = 0;
                        objAccountlink.AccLink.canApproveRecord = 0;
                        objAccountlink.AccLink.lastActionBy = "Inserted by ";
                        objAccountlink.AccLink.canUserCreate = "true";
                    }

                }
                if (dtAcLinkRelations.Rows.Count > 0)
                {
                    objAccountlink.AccLinkDetails = (from dr in dtAcLinkRelations.Rows.Cast<DataRow>()
                                                     select new AccountRelation()
                                                     {
                                                         // A blank Limit becomes 50000000 and a blank
                                                         // Utilized becomes 0. Every other numeric column
                                                         // must hold a number or the conversion throws, and a
                                                         // nonzero ISNOTIONALPOOLACCOUNT maps to true.
                                                         AcLinkRelationId = Convert.ToInt32(dr["AcLinkRelationId"].ToString()),
                                                         AclinkId = Convert.ToInt32(dr["AcLinkId"].ToString()),
                                                         AccountId = Convert.ToInt32(dr["AccountId"].ToString()),
                                                         ParentId = Convert.ToInt32(dr["ParentId"].ToString()),
                                                         AccountNumber = dr["AccountNumber"].ToString(),
                                                         CurrentBalance = Convert.ToDouble(dr["CurrentBalance"].ToString()),
                                                         LimitAmt = dr["Limit"].ToString() != "" ? Convert.ToDouble(dr["Limit"].ToString()) : Convert.ToDouble(50000000),
                                                         UtilizedAmt = dr["Utilized"].ToString() != "" ? Convert.ToDouble(dr["Utilized"]) : 0d,
                                                         Accountstatus = Convert.ToInt32(dr["accountstatus"].ToString()),
                                                         IsNotionalPoolAccount = Convert.ToBoolean(Convert.ToInt32(dr["ISNOTIONALPOOLACCOUNT"].ToString())),
                                                         ACCOUNTNAME = dr["ACCOUNTNAME"].ToString(),
                                                         BANKNAME = dr["BANKNAME"].ToString(),

                                                     }).ToList();

                    //static balance update changes on refresh
                    var nonNotionalAccNos = objAccountlink.AccLinkDetails.Where(x => !x.IsNotionalPoolAccount).Select(i => i.AccountNumber).Distinct().ToList();
                    // Notional pool accounts are kept out of the balance refresh and keep the
                    // CurrentBalance read from the database.
                    var notionalAccountDetails = objAccountlink.AccLinkDetails.Where(x => x.IsNotionalPoolAccount).Select(i => i).ToList();

                    // Only distinct non-notional account numbers go to
                    // CommanCls.checkUpdateBalance. The call is skipped when there are none,
                    // leaving an empty list to which the notional entries are then appended.
                    var balanceDetails = nonNotionalAccNos.Count > 0 ? CommanCls.checkUpdateBalance(nonNotionalAccNos, true) : new List<AccountBalanceDetails>();
                    foreach (var dr in notionalAccountDetails)
                    {
                        // Each notional account is wrapped as a balance entry carrying its own
                        // stored balance. The update loop below then treats both kinds alike and
                        // writes notional balances back unchanged.
                        var objAccountBalanceDetails = new AccountBalanceDetails();
                        objAccountBalanceDetails.FORACID = dr.AccountNumber;
                        objAccountBalanceDetails.clrBalAmt = dr.CurrentBalance;
                        balanceDetails.Add(objAccountBalanceDetails);
                    }

                    // Every relation whose AccountNumber equals an entry's FORACID takes that
                    // entry's clrBalAmt. Several relations sharing one account number all get the
                    // same value, and if two entries share a FORACID the later one wins. Relations
                    // with no matching entry keep their database balance.
                    foreach (var item in balanceDetails)
                    {
                        IEnumerable<AccountRelation> itemToReplace = objAccountlink.AccLinkDetails.Where(x => x.AccountNumber == item.FORACID);
                        foreach (var account in itemToReplace)
                        {
                            account.CurrentBalance = item.clrBalAmt;
                        }
                    }
                }
                CommanCls.informationLog("AccountMasterApiController", "GetAcccountMasterLinkEdited", "Funtion End", "Step 4");
                return objAccountlink;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #region AccountLink Create Account Properties
        /// <summary>
        /// Returns the MaxAcLinkRelationId column of the first row from
        /// GetMaxAccountlinkRelationId. An empty result makes Rows[0] throw rather than return 0.
        /// </summary>
        public int GetMaxAcLinkRelationId()
        {
            int maxid = 0;
            try
            {
                // A local command is used here, so the shared cmd field is left untouched.
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = ClsOracleDataBase.GetDataTable("GetMaxAccountlinkRelationId", cmd, "");
                maxid = Convert.ToInt32(dt.Rows[0]["MaxAcLinkRelationId"]);
            }
            catch
            {
                throw;
            }
            return maxid;
        }
        /// <summary>
        /// Sends every property to AddUpdateAccountProperties and returns a new object holding only
        /// Message and acPropertyID from the procedure's first row. The other fields of the result
        /// keep their defaults.
        /// </summary>
        public AccountProperties AddAccountProperties(AccountProperties accountProperties)
        {
            try
            {
                // The caller's object is modified in place: UserId is replaced by the result of
                // decrypt.DecryptStringAES. Passing the same instance twice would therefore run
                // that conversion on the already converted value.
                accountProperties.UserId = decrypt.DecryptStringAES(accountProperties.UserId);
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_AcPropertyId", OracleDbType.Int32).Value = accountProperties.AcPropertyId;
                cmd.Parameters.Add("p_AcLinkRelationId", OracleDbType.Int32).Value = accountProperties.AcLinkRelationId;
                // AccountType is the only string defaulted to empty when null; the other string
                // properties are passed as they are.
                cmd.Parameters.Add("p_AccountType", OracleDbType.Varchar2).Value = accountProperties.AccountType ?? "";
                cmd.Parameters.Add("p_FixedSweepAmount", OracleDbType.Double).Value = accountProperties.FixedSweepAmount;
                cmd.Parameters.Add("p_TargetBalanceAmount", OracleDbType.Double).Value = accountProperties.TargetBalanceAmount;
                cmd.Parameters.Add("p_SweepMethod", OracleDbType.Varchar2).Value = accountProperties.SweepMethod;
                cmd.Parameters.Add("p_Frequency", OracleDbType.Varchar2).Value = accountProperties.Frequency;
                cmd.Parameters.Add("p_FrequencyDay", OracleDbType.Varchar2).Value = accountProperties.FrequencyDay;
                cmd.Parameters.Add("p_FrequencyTime", OracleDbType.Varchar2).Value = accountProperties.FrequencyTime;
                cmd.Parameters.Add("p_SweepPriority", OracleDbType.Int32).Value = accountProperties.SweepPriority;
                cmd.Parameters.Add("p_SweepDirection", OracleDbType.Varchar2).Value = accountProperties.SweepDirection;
                cmd.Parameters.Add("p_ReverseSweep", OracleDbType.Int32).Value = accountProperties.ReverseSweep;
                cmd.Parameters.Add("p_ReverseSweepFrequency", OracleDbType.Varchar2).Value = accountProperties.ReverseSweepFrequency;
                cmd.Parameters.Add("p_ReverseFrequencyDay", OracleDbType.Varchar2).Value = accountProperties.ReverseFrequencyDay;
                cmd.Parameters.Add("p_TriggerPoint", OracleDbType.Varchar2).Value = accountProperties.TriggerPoint;
                cmd.Parameters.Add("p_TransferLimitPercentage", OracleDbType.Int32).Value = accountProperties.TransferLimitPercentage;
                cmd.Parameters.Add("p_TransferLimitValue", OracleDbType.Int32).Value = accountProperties.TransferLimitValue;
                cmd.Parameters.Add("p_MaximumAmtDeficit", OracleDbType.Int32).Value = accountProperties.MaximumAmtDeficit;
                cmd.Parameters.Add("p_MaximumTransferFromParent", OracleDbType.Int32).Value = accountProperties.MaximumTransferFromParent;
                cmd.Parameters.Add("p_MinimumTransferFromParent", OracleDbType.Int32).Value = accountProperties.MinimumTransferFromParent;
                cmd.Parameters.Add("p_AboveSurplusFromChild", OracleDbType.Int32).Value = accountProperties.AboveSurplusFromChild;
                cmd.Parameters.Add("p_SweepStatus", OracleDbType.Int32).Value = accountProperties.SweepStatus;
                cmd.Parameters.Add("p_FixedSweepPercentAmt", OracleDbType.Double).Value = accountProperties.FixedSweepPercentAmt;
                cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = accountProperties.UserId;
                cmd.Parameters.Add("p_StructureId", OracleDbType.Int32).Value = accountProperties.StructorId;
                // The output cursor follows all inputs and supplies the row read below. A result
                // with no row makes Rows[0] throw.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                var dt = ClsOracleDataBase.GetDataTable("AddUpdateAccountProperties", cmd, "");
                AccountProperties objAccountProperties = new AccountProperties();
                objAccountProperties.msg = dt.Rows[0]["Message"].ToString();
                objAccountProperties.AcPropertyId = Convert.ToInt32(dt.Rows[0]["acPropertyID"].ToString());
                return objAccountProperties;
            }
            catch
            {
                throw;
            }
        }
        #endregion AccountLink
        #region AccountLink UpdateAccountBalance
        /// <summary>
        /// Writes a new balance and freeze flag for one account number through
        /// UpdateAccountBalByANum. It returns the first column of the first returned row as text.
        /// isAccountFreez is sent inverted, with false sent as 1.
        /// </summary>
        public string UpdateAccountBalance(decimal currentBalance, string AccountNumber, bool isAccountFreez)
        {
            try
            {
                string msg = string.Empty;
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_CurrentBalance", OracleDbType.Decimal).Value = currentBalance;
                cmd.Parameters.Add("v_AccountNumber", OracleDbType.Varchar2).Value = AccountNumber;
                cmd.Parameters.Add("v_AccountFreez", OracleDbType.Int16).Value = isAccountFreez ? 0 : 1;//0 means true
                cmd.Parameters.Add("v_Message", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                var ds = ClsOracleDataBase.GetDataSet("UpdateAccountBalByANum", cmd);
                // A result with no row makes Rows[0] throw. A DB null cell comes back as an empty
                // string through Convert.ToString.
                msg = Convert.ToString(ds.Tables[0].Rows[0][0]);

                return msg;
            }
            catch
            {
                throw;
            }
        }
        #endregion
        #region Get Account Properties
        /// <summary>
        /// Loads every account property row for a customer from GetAllAccountProperties. With no
        /// rows, the empty list created above is returned rather than null.
        /// </summary>
        public List<AccountProperties> GetAllAccountProperties(int customerId)
        {
            DataTable dt;
            List<AccountProperties> Oaccprps = new List<AccountProperties>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_CustomerId", OracleDbType.Int32).Value = customerId;
                cmd.Parameters.Add("cur", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                dt = ClsOracleDataBase.GetDataTable("GetAllAccountProperties", cmd, "AccountProperties");
                if (dt.Rows.Count > 0)
                {
                    // ReverseSweep and SweepStatus are stored as integers and become true for any
                    // nonzero value, and the StructureId column maps to StructorId. A null in any
                    // converted numeric column throws, failing the whole list.
                    Oaccprps = (from dr in dt.Rows.Cast<DataRow>()
                                select new AccountProperties()
                                {
                                    AcPropertyId = Convert.ToInt32(dr["AcPropertyId"].ToString()),
                                    AcLinkRelationId = Convert.ToInt32(dr["AcLinkRelationId"].ToString()),
                                    AccountType = dr["AccountType"].ToString(),
                                    SweepMethod = dr["SweepMethod"].ToString(),
                                    FixedSweepAmount = Convert.ToDouble(dr["FixedSweepAmount"].ToString()),
                                    TargetBalanceAmount = Convert.ToDouble(dr["TargetBalanceAmount"].ToString()),
                                    Frequency = dr["Frequency"].ToString(),
                                    FrequencyDay = dr["FrequencyDay"].ToString(),
                                    FrequencyTime = dr["FrequencyTime"].ToString(),
                                    SweepPriority = Convert.ToInt32(dr["SweepPriority"].ToString()),
                                    SweepDirection = dr["SweepDirection"].ToString(),
                                    ReverseSweep = Convert.ToBoolean(Convert.ToInt32(dr["ReverseSweep"].ToString())),
                                    ReverseSweepFrequency = dr["ReverseSweepFrequency"].ToString(),
                                    ReverseFrequencyDay = dr["ReverseFrequencyDay"].ToString(),
                                    TriggerPoint = dr["TriggerPoint"].ToString(),
                                    TransferLimitPercentage = Convert.ToInt32(dr["TransferLimitPercentage"].ToString()),
                                    TransferLimitValue = Convert.ToInt32(dr["TransferLimitValue"].ToString()),
                                    MaximumAmtDeficit = Convert.ToInt32(dr["MaximumAmtDeficit"].ToString()),
                                    MaximumTransferFromParent = Convert.ToInt32(dr["MaximumTransferFromParent"].ToString()),
                                    MinimumTransferFromParent = Convert.ToInt32(dr["MinimumTransferFromParent"].ToString()),
                                    AboveSurplusFromChild = Convert.ToInt32(dr["AboveSurplusFromChild"].ToString()),
                                    SweepStatus = Convert.ToBoolean(Convert.ToInt32(dr["SweepStatus"].ToString())),
                                    FixedSweepPercentAmt = Convert.ToDouble(dr["fixedSweepPercentAmt"].ToString()),
                                    StructorId = Convert.ToInt32(dr["StructureId"].ToString())
                                }).ToList();
                }
            }
            catch
            {
                throw;
            }
            return Oaccprps;
        }
        /// <summary>
        /// Builds the same list as GetAllAccountProperties, but reads from the
        /// GetAllAccountPropertiesEdited procedure.
        /// </summary>
        public List<AccountProperties> GetAllAccountPropertiesEdited(int customerId)
        {
            DataTable dt;
            List<AccountProperties> Oaccprps = new List<AccountProperties>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_CustomerId", OracleDbType.Int32).Value = customerId;
                cmd.Parameters.Add("cur", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                dt = ClsOracleDataBase.GetDataTable("GetAllAccountPropertiesEdited", cmd, "AccountProperties");
                if (dt.Rows.Count > 0)
                {
                    // This mapping matches GetAllAccountProperties field for field, including the
                    // int-to-bool conversions, so a column change has to be made in both places.
                    Oaccprps = (from dr in dt.Rows.Cast<DataRow>()
                                select new AccountProperties()
                                {
                                    AcPropertyId = Convert.ToInt32(dr["AcPropertyId"].ToString()),
                                    AcLinkRelationId = Convert.ToInt32(dr["AcLinkRelationId"].ToString()),
                                    AccountType = dr["AccountType"].ToString(),
                                    SweepMethod = dr["SweepMethod"].ToString(),
                                    FixedSweepAmount = Convert.ToDouble(dr["FixedSweepAmount"].ToString()),
                                    TargetBalanceAmount = Convert.ToDouble(dr["TargetBalanceAmount"].ToString()),
                                    Frequency = dr["Frequency"].ToString(),
                                    FrequencyDay = dr["FrequencyDay"].ToString(),
                                    FrequencyTime = dr["FrequencyTime"].ToString(),
                                    SweepPriority = Convert.ToInt32(dr["SweepPriority"].ToString()),
                                    SweepDirection = dr["SweepDirection"].ToString(),
                                    ReverseSweep = Convert.ToBoolean(Convert.ToInt32(dr["ReverseSweep"].ToString())),
                                    ReverseSweepFrequency = dr["ReverseSweepFrequency"].ToString(),
                                    ReverseFrequencyDay = dr["ReverseFrequencyDay"].ToString(),
                                    TriggerPoint = dr["TriggerPoint"].ToString(),
                                    TransferLimitPercentage = Convert.ToInt32(dr["TransferLimitPercentage"].ToString()),
                                    TransferLimitValue = Convert.ToInt32(dr["TransferLimitValue"].ToString()),
                                    MaximumAmtDeficit = Convert.ToInt32(dr["MaximumAmtDeficit"].ToString()),
                                    MaximumTransferFromParent = Convert.ToInt32(dr["MaximumTransferFromParent"].ToString()),
                                    MinimumTransferFromParent = Convert.ToInt32(dr["MinimumTransferFromParent"].ToString()),
                                    AboveSurplusFromChild = Convert.ToInt32(dr["AboveSurplusFromChild"].ToString()),
                                    SweepStatus = Convert.ToBoolean(Convert.ToInt32(dr["SweepStatus"].ToString())),
                                    FixedSweepPercentAmt = Convert.ToDouble(dr["fixedSweepPercentAmt"].ToString()),
                                    StructorId = Convert.ToInt32(dr["StructureId"].ToString())
                                }).ToList();
                }
            }
            catch
            {
                throw;
            }
            return Oaccprps;
        }
        #endregion
    }
}
