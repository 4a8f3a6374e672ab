/*
 * Builds a user's sweep summary report by running SweepSummaryReportsList and mapping each
 * returned row to a SweepSummaryReports item.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.CodeDom;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Configuration;

namespace LMSBankApi.Services
{
    public class ReportsServices
    {
        #region General Variables  
        SqlCommand cmd; 
        #endregion

        /// <summary>
        /// UserId arrives as text and is converted with Convert.ToInt32, so non-numeric text throws
        /// FormatException and null becomes 0.
        /// </summary>
        public List<SweepSummaryReports> GetAllSweepSummaryReports(string UserId)
        {
            try
            {
                DataTable dt;
                List<SweepSummaryReports> sweepSummaryReports = new List<SweepSummaryReports>();

                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@UserId", Convert.ToInt32(UserId));

                dt = clsDatabase.GetDataTable("SweepSummaryReportsList", cmd, "AccountMaster");
                if (dt.Rows.Count > 0)
                {

                    sweepSummaryReports = dt.Rows.Cast<DataRow>().Select(dr =>
                    new SweepSummaryReports
                    {
                        CustomerName = dr["CustomerName"].ToString(),
                        FromAccountName = dr["FromAccountName"].ToString(),
                        FromAccountNumber = dr["FromAccountNumber"].ToString(),
                        ToAccountName = dr["ToAccountName"].ToString(),
                        ToAccountNumber = dr["ToAccountNumber"].ToString(),
                        BalanceTransfer = Convert.ToDouble(dr["BalanceTransfer"].ToString()),
                        IntrestType = dr["IntrestType"].ToString(),
                        IntrestRate = Convert.ToDouble(ConfigurationManager.AppSettings["IntrestOnSweep"]),
                        IntrestAmount = Convert.ToDouble(dr["IntrestAmount"]),
                        SweepCharge = Convert.ToDouble(dr["SweepCharge"]),
                        SweepMessage = dr["SweepMessage"].ToString(),
                        SweepStatus = dr["SweepStatus"].ToString(),
                        CreatedDate = Convert.ToDateTime(dr["CreatedDate"].ToString()),
                    }
                    ).ToList();
                }
                
                return sweepSummaryReports;
            }
            catch
            {
                throw;
            }
        }
    }
}
