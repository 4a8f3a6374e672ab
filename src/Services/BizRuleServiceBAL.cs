/*
 * Reads, saves and deletes business rules for a scheme through stored procedures, mapping each
 * result row onto a BizRule. Each method builds a new SqlCommand, adds named parameters and hands
 * it to clsDatabase with a procedure name. Several methods store that command in the class-level
 * cmd field, overwriting it, so parameters never carry over between calls. The read methods return
 * an empty list rather than null when no rows come back. Saving picks between create and update by
 * RuleId. Separate calls fetch a priority value and the creator and last updater of a rule.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace LMSBankApi.Services
{
    public class BizRuleServiceBAL
    {
        SqlCommand cmd;
        

        /// <summary>
        /// Returns the rows the GetBIZRuleMAster procedure yields for the given scheme id. With no
        /// rows, the empty list created above is returned unchanged.
        /// </summary>
        public List<BizRule> GetBIZRuleMaster(int schemeId)
        {

            try
            {
                DataTable dt;
                List<BizRule> bizRuleList = new List<BizRule>();
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@SchemeId", schemeId);
                dt = clsDatabase.GetDataTable("GetBIZRuleMAster", cmd, "BIZRuleMaster");
                if (dt.Rows.Count > 0)
                {
                    bizRuleList = (from dr in dt.Rows.Cast<DataRow>()
                                   select new BizRule()
                                   {
                                       // Integer columns go through ToString and then
                                       // Convert.ToInt32, so a DBNull there becomes an empty
                                       // string and throws FormatException. Text columns turn
                                       // DBNull into an empty string. FromAccountNumber is filled
                                       // from the FromAccountId column.
                                       RuleId = Convert.ToInt32(dr["RuleId"].ToString()),
                                       SchemeId = Convert.ToInt32(dr["SchemeId"].ToString()),
                                       TransactionType = dr["TransactionType"].ToString(),
                                       RuleName = dr["RuleName"].ToString(),
                                       FromAccountType = dr["FromAccountType"].ToString(),
                                       FromAccountNumber = dr["FromAccountId"].ToString(),
                                       Field = dr["Field"].ToString(),
                                       Condition = dr["Condition"].ToString(),
                                       Value = dr["Value"].ToString(),
                                       ToAccountType = dr["ToAccountType"].ToString(),
                                       TxValue = dr["TxValue"].ToString(),
                                       Priority = Convert.ToInt32(dr["Priority"].ToString()),
                                       Frequency = dr["Frequency"].ToString(),
                                       CreatedDate = dr["CreatedDate"].ToString(),
                                       CreatedBy = dr["CreatedBy"].ToString(),
                                       UpdatedBy = dr["UpdatedBy"].ToString()
                                       

                                   }).ToList();
                    

                }
                return bizRuleList;

            }
            catch
            {
                // Rethrows with the original stack trace; the try/catch adds no handling of its
                // own.
                throw;
            }
           

        }

        /// <summary>
        /// Uses the same row mapping as GetBIZRuleMaster but reads through GetBIZRuleMAsterById by
        /// rule id. The result is still a list, and it is empty when the id matches nothing.
        /// </summary>
        public List<BizRule> GetBIzRuleMasterListById(int ruleId)
        {

            try
            {
                DataTable dt;
                List<BizRule> bizRuleList = new List<BizRule>();
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@ruleId", ruleId);
                dt = clsDatabase.GetDataTable("GetBIZRuleMAsterById", cmd, "BIZRuleMaster");
                if (dt.Rows.Count > 0)
                {
                    bizRuleList = (from dr in dt.Rows.Cast<DataRow>()
                                   select new BizRule()
                                   {
                                       RuleId = Convert.ToInt32(dr["RuleId"].ToString()),
                                       SchemeId = Convert.ToInt32(dr["SchemeId"].ToString()),
                                       TransactionType = dr["TransactionType"].ToString(),
                                       RuleName = dr["RuleName"].ToString(),
                                       FromAccountType = dr["FromAccountType"].ToString(),
                                       FromAccountNumber = dr["FromAccountId"].ToString(),
                                       Field = dr["Field"].ToString(),
                                       Condition = dr["Condition"].ToString(),
                                       Value = dr["Value"].ToString(),
                                       ToAccountType = dr["ToAccountType"].ToString(),
                                       TxValue = dr["TxValue"].ToString(),
                                       Priority = Convert.ToInt32(dr["Priority"].ToString()),
                                       Frequency = dr["Frequency"].ToString(),
                                       CreatedDate = dr["CreatedDate"].ToString(),
                                       CreatedBy = dr["CreatedBy"].ToString(),
                                       UpdatedBy = dr["UpdatedBy"].ToString()


                                   }).ToList();


                }
                return bizRuleList;

            }
            catch
            {
                throw;
            }


        }
        /// <summary>
        /// Instance field; DeleteBIZRuleMaster declares a local of the same name, which hides it.
        /// </summary>
        string msg = string.Empty;
        //save data
        public BizRule SaveBizRuleMaster(BizRule objRule)
        {
            // A RuleId of 0 marks a new rule and sends @CreatedBy; any other id sends @UpdatedBy
            // instead, so only one of the two audit values is passed per call. Callers get back
            // the same BizRule instance they passed in.
            try
            {
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@RuleId", objRule.RuleId);
                cmd.Parameters.AddWithValue("@SchemeId", objRule.SchemeId);
                cmd.Parameters.AddWithValue("@TransactionType", objRule.TransactionType);
                cmd.Parameters.AddWithValue("@RuleName ", objRule.RuleName);
                cmd.Parameters.AddWithValue("@FromAccountType ", objRule.FromAccountType);
                cmd.Parameters.AddWithValue("@FromAccountId ", objRule.FromAccountNumber);
                cmd.Parameters.AddWithValue("@Field", objRule.Field);
                cmd.Parameters.AddWithValue("@Condition", objRule.Condition);
                cmd.Parameters.AddWithValue("@Value", objRule.Value);
                cmd.Parameters.AddWithValue("@ToAccountType", objRule.ToAccountType);
                cmd.Parameters.AddWithValue("@ToAccountId", objRule.ToAccountNumber);
                cmd.Parameters.AddWithValue("@TxValue", objRule.TxValue);
                cmd.Parameters.AddWithValue("@Priority", objRule.Priority);
                cmd.Parameters.AddWithValue("@Frequency", objRule.Frequency);
                if (objRule.RuleId == 0)
                {
                    cmd.Parameters.AddWithValue("@CreatedBy", objRule.CreatedBy);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@UpdatedBy", objRule.UpdatedBy);
                }

                cmd.Parameters.Add("@Message", SqlDbType.VarChar, 100);
                cmd.Parameters["@Message"].Direction = ParameterDirection.Output;


                DataTable dt = clsDatabase.GetDataTable("UDPAddUpdateBizRule", cmd, "BIZRuleMaster");

                return objRule;


            }
            catch (Exception ex)
            {
                throw ex;

            }

        }
        //Delete BizRule
        public string DeleteBIZRuleMaster(int RuleId)
        {
            // Hides the class-level msg field. The returned text is fixed and does not depend on
            // what the procedure deleted; a database error propagates instead.
            string msg = string.Empty;
            try
            {
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@RuleId", RuleId);
                clsDatabase.ExecuteNonQuery("DeleteBIZRuleMAster", cmd);
                return (msg = "Rule Deleted Successfully.");
               

            }
            catch
            {
                throw;
            }
        }


        public int BIZPriorityIcrement(string Frequency,int schemeId)
        {
            try
            {
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@Frequency", Frequency);
                cmd.Parameters.AddWithValue("@schemeId", schemeId);

                cmd.Parameters.Add("@Message", SqlDbType.VarChar, 100);
                cmd.Parameters["@Message"].Direction = ParameterDirection.Output;


                clsDatabase.ExecuteNonQuery("UDPPriorityIncrement", cmd);
                // Output parameter values are only filled once ExecuteNonQuery has returned, so
                // the read must come after the call.
                int priority = Convert.ToInt32(cmd.Parameters["@Message"].Value);
                return priority;
            }
            catch
            {
                throw;
            }




        }

        //Get Create/Updated User Name
        public List<BizCreatedUpdated> GetCreatedNUpatedDateOfBizRuleMaster(int RuleID)
        {
            // Local command that hides the class-level cmd field.
            SqlCommand cmd;
            DataSet ds;
            List<BizCreatedUpdated> BizCreatedUpated = new List<BizCreatedUpdated>();


            cmd = new SqlCommand();
            cmd.Parameters.AddWithValue("@RuleId", RuleID);
            // The procedure is expected to return two tables: the first holds the creator with
            // CreatedDate and the second the updater with UpdatedDate. A result with fewer than
            // two tables makes the Tables[1] lookup throw.
            ds = clsDatabase.GetDataSet("GetCreatedNUpatedDateOfBizRuleMaster", cmd);

            // Only the first row of each table is used, so the list has zero, one or two entries,
            // with the creator entry first when both exist. UserName joins FirstName and LastName
            // with a single space.
            if (ds.Tables[0].Rows.Count > 0)
            {
                BizCreatedUpated.Add(new BizCreatedUpdated
                {

                    UserName = ds.Tables[0].Rows[0]["FirstName"].ToString() + " " + ds.Tables[0].Rows[0]["LastName"].ToString(),
                    CreatedDate = ds.Tables[0].Rows[0]["CreatedDate"].ToString()

                });

            }
            if (ds.Tables[1].Rows.Count > 0)
            {
                BizCreatedUpated.Add(new BizCreatedUpdated
                {
                    UserName = ds.Tables[1].Rows[0]["FirstName"].ToString() + " " + ds.Tables[1].Rows[0]["LastName"].ToString(),
                    UpdatedDate = ds.Tables[1].Rows[0]["UpdatedDate"].ToString()

                });
            }
            return BizCreatedUpated;
        }
    }
}
