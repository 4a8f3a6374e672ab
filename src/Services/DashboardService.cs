/*
 * Reads dashboard figures from stored procedures through clsDatabase and shapes them into model
 * objects for charts and summary tiles. Each public method builds a new SqlCommand, stores it in
 * the shared cmd field, runs one procedure and maps the rows. No method depends on another having
 * run first. An empty result gives an empty list or an object with unset fields rather than an
 * error, while conversion failures and database errors reach the caller unchanged.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;


namespace LMSBankApi.Services
{
    public class DashboardService
    {
        /// <summary>
        /// Shared by all methods, and each call replaces it with a fresh command, so parameters
        /// from an earlier call never carry into the next.
        /// </summary>
        private SqlCommand cmd;

        public List<Models.Dashboard> GetTotalNumberOfCustomers()
        {
            var dashboard = new List<Models.Dashboard>();
            try
            {
                   cmd = new SqlCommand();
                    DataTable dt = clsDatabase.GetDataTable("UDPGetTotalNumberOfCustomers", cmd, "");

                        // With no rows the method returns the empty list created above, not null.
                        if (dt.Rows.Count > 0)
                        {
                            // Each row yields one Dashboard with count and balance, and a NULL in
                            // either column makes the conversion throw.
                            dashboard = dt.AsEnumerable().Select(dr => new Models.Dashboard
                             {
                            CustomerCount = Convert.ToInt32(dr["CustomerCount"]),
                            CurrentBalance = Convert.ToDouble(dr["CurrentBalance"])
                        }).ToList();
                        }
                   
                
            }
            catch
            {
                throw;
            }
            return dashboard;
        }

        public List<Models.Dashboard> GetCustomerRelationshipValue()
        {
            var dashboard = new List<Models.Dashboard>();
            try
            {
                   cmd = new SqlCommand();
                    DataTable dt = clsDatabase.GetDataTable("UDPGetCustomerRelationshipValue", cmd, "");

                        if (dt.Rows.Count > 0)
                        {
                            dashboard = dt.AsEnumerable().Select(dr => new Models.Dashboard
                            {
                            CurrentBalance = Convert.ToDouble(dr["CurrentBalance"])
                        }).ToList();
                        }
                    
               
            }
            catch
            {
                throw;
            }
            return dashboard;
        }

        /// <summary>
        /// Uses only the first row and ignores any others; with no rows the caller gets a new
        /// Dashboard with nothing set.
        /// </summary>
        public Models.Dashboard GetCustomerRelationshipValueSummary()
        {
            Models.Dashboard dashboard = new Models.Dashboard();
            try
            {
                   cmd = new SqlCommand();
                    DataTable dt = clsDatabase.GetDataTable("UDPGetCustomerRelationshipValueSummary", cmd, "");

                        if (dt.Rows.Count > 0)
                        {
                            dashboard = new Models.Dashboard
                            {
                                PreviousMonth = dt.Rows[0]["PreviousMonth"].ToString(),
                                CurrentMonth = dt.Rows[0]["CurrentMonth"].ToString(),
                                PreviousMonthBalance = Convert.ToDouble(dt.Rows[0]["PreviousMonthBalance"]),
                                CurrentMonthBalance = Convert.ToDouble(dt.Rows[0]["CurrentMonthBalance"])
                        };
                        }
                   
                
            }
            catch
            {
                throw;
            }
            return dashboard;
        }


        public List<DashboardPiChart> GetStateContributionData()
        {
            var dashboardPiChart = new List<DashboardPiChart>();
            try
            {
                   cmd = new SqlCommand();
                    DataTable dt = clsDatabase.GetDataTable("UDPGetStateContributionData", cmd, "");

                        if (dt.Rows.Count > 0)
                        {
                            // CurrentBalance becomes an int for the chart value, and
                            // Convert.ToInt32 rounds a half to the even neighbour, so 2.5 becomes
                            // 2 and 3.5 becomes 4.
                            dashboardPiChart = dt.AsEnumerable().Select(dr => new DashboardPiChart
                            {
                            value = Convert.ToInt32(dr["CurrentBalance"]),
                            name = dr["StateName"].ToString()
                        }).ToList();
                        }
                    
            
            }
            catch
            {
                throw;
            }
            return dashboardPiChart;
        }

        public LiveUpdateChart GetSweepVolumeForGraph(int type)
        {           
            var liveData = new LiveUpdateChart();
            try
            {

                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@type", type);
                var ds = clsDatabase.GetDataSet("UDPGetSweepVolumeForGraph", cmd);

                var data = new List<ArrayList>();
                if (ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow _dr in ds.Tables[0].Rows)
                    {
                        ArrayList _ar = new ArrayList();
                        // Each point is a two-element list of a date string and a double. The
                        // slash in the format is replaced by the current culture's date separator.
                        _ar.Add(Convert.ToDateTime(_dr["CreatedDate"]).ToString("MM/dd/yyyy"));
                        _ar.Add(Convert.ToDouble(_dr["BalanceTransfer"]));
                        data.Add(_ar);
                    }
                    // Assigned only when rows exist, so with no points liveChart keeps whatever
                    // default LiveUpdateChart gives it.
                    liveData.liveChart = data;

                }
                if (ds.Tables[1].Rows.Count > 0)
                {
                    // Only the first row of the second result set is read.
                    liveData.dailyIncome = Convert.ToDouble(ds.Tables[1].Rows[0]["SweepVolume"]);
                }

                //Delta
                Delta delta = new Delta();
                // The delta does not come from the query: every call reports it as up with a value
                // of 0.
                delta.up = true;
                delta.value = 0;
                liveData.delta = delta;
              
            }
            catch
            {
                throw;
            }
            return liveData;

        }

    }
}
