/*
 * Builds the view models behind a set of dashboard charts and lists by calling Oracle stored
 * procedures and reshaping their result rows. Most public methods follow the same path: decrypt
 * any incoming identifier with DecryptStringAES, load a fresh OracleCommand into the shared cmd
 * field with input values and ref-cursor output parameters, and hand it to ClsOracleDataBase with
 * a procedure name. The returned tables are then read by index into swimlanes, series, pie slices
 * or comparison items. Most chart methods also read a one-row table holding a current-period flag
 * and label. Identifiers and amounts going back out are re-encrypted with EncryptStringAES, and a
 * single-customer list triggers a balance check through checkUpdateBalanceCustoermWise.
 */
using LMSBankApi.DAL;

using LMSBankApi.Models;

using Oracle.ManagedDataAccess.Client;

using System;

using System.Collections.Generic;


using System.Data;

using System.Data.SqlClient;

using System.Linq;




namespace LMSBankApi.OracleServices

{
    public class DashboardOrclBAL

    {

        Models.Dashboard objDashboard = new Models.Dashboard();

        /// <summary>
        /// Every method assigns a new command here before adding parameters, so the field only ever
        /// holds the command built by the most recent call on this instance.
        /// </summary>
        private OracleCommand cmd;

       




        /// <summary>
        /// Turns the first result table into one swimlane per row, labelled by the DayMonth text,
        /// each carrying two series: the customer count and the balance. A row with DayMonth "A",
        /// CustomerCount 40 and CurrentBalance 12.5 adds a swimlane "A" holding Total Customers 40
        /// and Customer Relationship Value (Lac) 12.5. The second table supplies the current-week
        /// flag and label; when it has no rows the CurrentWeek keeps its defaults.
        /// </summary>
        public TotalNumberOfCustomers GetTotalNumberOfCustomers()

        {



            TotalNumberOfCustomers totalCustomers = new TotalNumberOfCustomers();

            List<Swimlane> lstswimlane = new List<Swimlane>();



            try

            {




                cmd = new OracleCommand();



                // The cursors are declared in order, and the code below treats Tables[0] as the
                // per-day rows and Tables[1] as the current-week row, so adding, removing or
                // reordering a cursor shifts every table index read below.
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                cmd.Parameters.Add("v_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                DataSet dsResult = ClsOracleDataBase.GetDataSet("UDPGetTotalNumberOfCustomers", cmd);

                // An empty first table is not an error: the swimlane list stays empty and is still
                // assigned below, so callers get an empty list rather than null.
                if (dsResult.Tables[0].Rows.Count > 0)

                {

                    foreach (DataRow dr in dsResult.Tables[0].Rows)

                    {
                        Swimlane swimlane = new Swimlane();

                        // A fresh series list per row keeps each swimlane's values separate;
                        // sharing one list would make every swimlane point at the same growing
                        // list.
                        List<Series> lstseries = new List<Series>();


                        swimlane.name = dr["DayMonth"].ToString();


                        Series series = new Series();

                        series.name = "Total Customers";


                        series.value = Convert.ToDouble(dr["CustomerCount"]);

                        lstseries.Add(series);



                        // Reassigning the variable instead of changing the first Series leaves the
                        // entry already added to the list intact.
                        series = new Series();

                        series.name = "Customer Relationship Value (Lac)";

                        series.value = Convert.ToDouble(dr["CurrentBalance"]);

                        lstseries.Add(series);



                        swimlane.series = lstseries;


                        lstswimlane.Add(swimlane);



                    }

                }


                totalCustomers.swimlaneList = lstswimlane;


                CurrentWeek currentWeek = new CurrentWeek();

                // Tables[1] is indexed without checking how many tables came back, so the
                // procedure must always open the second cursor, even when it yields no rows.
                if (dsResult.Tables[1].Rows.Count > 0)

                {
                    // Only the first row is read; any further rows in this table are ignored.
                    currentWeek.IsCurrentWeek = Convert.ToBoolean(dsResult.Tables[1].Rows[0]["IsCurrentWeek"]);

                    currentWeek.WeekLabel = dsResult.Tables[1].Rows[0]["WeekLabel"].ToString();


                }



                totalCustomers.currentWeek = currentWeek;



            }




            catch (Exception ex)

            {




                throw;



            }



            return totalCustomers;





        }

        /// <summary>
        /// Decrypts the month argument, parses it to Int32 and passes it to the procedure, then
        /// builds a single swimlane with one point per row, named by CreatedDate and valued by
        /// CurrentBalance. The decryption happens before the try block, so a failure there
        /// propagates directly rather than through the rethrowing catch, with the same outcome for
        /// the caller.
        /// </summary>
        public SweepVolume GetCustomerRelationshipValue(string month)

        {

            clsEncr clsEncr = new clsEncr();
            // The decrypted text must parse as an integer: Convert.ToInt32 below throws
            // FormatException on other text and returns 0 for a null string.
            month = clsEncr.DecryptStringAES(month);

            SweepVolume sweepVolume = new SweepVolume();

            List<Swimlane> lstswimlane = new List<Swimlane>();

            Swimlane swimlane = new Swimlane();

            List<Series> lstseries = new List<Series>();



            try

            {




                cmd = new OracleCommand();


                // This Add overload takes a name and a value and leaves the Oracle type to be
                // inferred from the Int32. ODP.NET binds by position by default, so the order of
                // these Add calls has to match the procedure's parameter order.
                cmd.Parameters.Add("v_month", Convert.ToInt32(month));


                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                cmd.Parameters.Add("v_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                DataSet dsResult = ClsOracleDataBase.GetDataSet("UDPGetCustomerRelationshipValue", cmd);

                // With no rows, no swimlane is added and swimlaneList ends up as an empty list.
                if (dsResult.Tables[0].Rows.Count > 0)

                {

                    lstseries = new List<Series>();

                    swimlane = new Swimlane();

                    // All points go into one swimlane with this fixed name, so this method returns
                    // at most one swimlane.
                    swimlane.name = "Customer Relationship value";




                    foreach (DataRow dr in dsResult.Tables[0].Rows)

                    {
                        Series series = new Series();

                        series.name = dr["CreatedDate"].ToString();

                        series.value = Convert.ToDouble(dr["CurrentBalance"]);

                        lstseries.Add(series);

                    }

                    swimlane.series = lstseries;


                    lstswimlane.Add(swimlane);

                }


                sweepVolume.swimlaneList = lstswimlane;


                CurrentMonth currentMonth = new CurrentMonth();

                // Same current-month pattern as the other chart methods: flag and label come from
                // the first row of the second table, and defaults stay when it is empty.
                if (dsResult.Tables[1].Rows.Count > 0)

                {
                    currentMonth.IsCurrentMonth = Convert.ToBoolean(dsResult.Tables[1].Rows[0]["IsCurrentMonth"]);

                    currentMonth.MonthYear = dsResult.Tables[1].Rows[0]["MonthYear"].ToString();


                }



                sweepVolume.currentMonth = currentMonth;



            }




            catch (Exception ex)

            {




                throw;



            }



            return sweepVolume;





        }

        /// <summary>
        /// Reads one summary row comparing two months for the decrypted month number: the labels
        /// and balances of the previous and current month. The local objDashboard is what gets
        /// returned; when the procedure yields no rows its properties keep their defaults.
        /// </summary>
        public Dashboard GetCustomerRelationshipValueSummary(string month)

        {

            Models.Dashboard objDashboard = new Models.Dashboard();

            clsEncr clsEncr = new clsEncr();

            month = clsEncr.DecryptStringAES(month);
            try

            {




                cmd = new OracleCommand();


                cmd.Parameters.Add("v_month", Convert.ToInt32(month));


                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;



                // This path uses GetDataTable with a single cursor instead of GetDataSet, so
                // dsResult is already the row table rather than a set of tables.
                DataTable dsResult = ClsOracleDataBase.GetDataTable("UDPGetCustomerRelationshipValueSummary", cmd, "");

                if (dsResult.Rows.Count > 0)

                {
                    objDashboard.PreviousMonth = dsResult.Rows[0]["PreviousMonth"].ToString();


                    objDashboard.CurrentMonth = dsResult.Rows[0]["CurrentMonth"].ToString();


                    objDashboard.PreviousMonthBalance = Convert.ToDouble(dsResult.Rows[0]["PreviousMonthBalance"]);


                    objDashboard.CurrentMonthBalance = Convert.ToDouble(dsResult.Rows[0]["CurrentMonthBalance"]);



                }











            }




            catch (Exception ex)

            {




                throw;



            }



            return objDashboard;





        }

        /// <summary>
        /// Builds pie-chart slices, one per state row, valued by CurrentBalance and labelled by
        /// StateName, plus the current-month flag and label from the second table. If the first
        /// table is empty, the empty list created at the start is returned.
        /// </summary>
        public StateContribution GetStateContributionData()
        {


            StateContribution stateContribution = new StateContribution();
            List<DashboardPiChart> dashboardPiCharts = new List<DashboardPiChart>();
            try

            {

                cmd = new OracleCommand();


                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                cmd.Parameters.Add("v_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet dsResult = ClsOracleDataBase.GetDataSet("UDPGetStateContributionData", cmd);
                if (dsResult.Tables[0].Rows.Count > 0)
                {
                    // Cast<DataRow>() is needed because DataRowCollection is non-generic; ToList()
                    // runs the projection at once, so any conversion error surfaces inside the
                    // try.
                    dashboardPiCharts = dsResult.Tables[0].Rows.Cast<DataRow>().Select(dr => new DashboardPiChart
                    {

                        value = Convert.ToDouble(dr["CurrentBalance"]),
                        name = dr["StateName"].ToString()

                    }).ToList();
                }

                stateContribution.dashboardPiChartsList = dashboardPiCharts;
                CurrentMonth currentMonth = new CurrentMonth();
                if (dsResult.Tables[1].Rows.Count > 0)

                {
                    currentMonth.IsCurrentMonth = Convert.ToBoolean(dsResult.Tables[1].Rows[0]["IsCurrentMonth"]);

                    currentMonth.MonthYear = dsResult.Tables[1].Rows[0]["MonthYear"].ToString();


                }

                stateContribution.currentMonth = currentMonth;
            }

            catch (Exception ex)
            {

                throw;

            }
            return stateContribution;




        }

        /// <summary>
        /// Produces one "Sweep Volume" swimlane whose points are the rows of the first table, named
        /// by DayMonth and valued by BalanceTransfer. Unlike the other chart methods, the swimlane
        /// is named and attached even when there are no rows, so the caller gets a swimlane with an
        /// empty series list.
        /// </summary>
        public SweepVolumeAreaChart GetSweepVolumeForGraph()

        {

            SweepVolumeAreaChart sweepVolume = new SweepVolumeAreaChart();
            Swimlane swimlane = new Swimlane();


            List<Series> lstseries = new List<Series>();
            try

            {

                cmd = new OracleCommand();


                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                cmd.Parameters.Add("v_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet dsResult = ClsOracleDataBase.GetDataSet("UDPGetSweepVolumeForGraph", cmd);
                if (dsResult.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in dsResult.Tables[0].Rows)
                    {
                        Series series = new Series();

                        series.name = dr["DayMonth"].ToString();

                        series.value = Convert.ToDouble(dr["BalanceTransfer"]);

                        lstseries.Add(series);

                    }


                }

                swimlane.name = "Sweep Volume";


                swimlane.series = lstseries;

                sweepVolume.swimlane = swimlane;



                CurrentMonth currentMonth = new CurrentMonth();
                if (dsResult.Tables[1].Rows.Count > 0)

                {
                    currentMonth.IsCurrentMonth = Convert.ToBoolean(dsResult.Tables[1].Rows[0]["IsCurrentMonth"]);

                    currentMonth.MonthYear = dsResult.Tables[1].Rows[0]["MonthYear"].ToString();


                }



                sweepVolume.currentMonth = currentMonth;




            }




            catch (Exception ex)

            {




                throw;



            }



            return sweepVolume;





        }

        /// <summary>
        /// Decrypts and parses the period type, then builds one traffic item per state from the
        /// first table: the current customer count, a comparison against the matching row of the
        /// second table, and a delta with direction. The third table gives the current-period flag
        /// and label. Items keep the first table's order, and a state that appears only in the
        /// second table produces no item.
        /// </summary>
        public RegionCustomerCount GetCustomerCountByRegions(string type)
        {

            RegionCustomerCount customercount = new RegionCustomerCount();
            List<TrafficList> trafficList = new List<TrafficList>();
            try

            {
                clsEncr clsEncr = new clsEncr();
                type = clsEncr.DecryptStringAES(type);

                cmd = new OracleCommand();

                // The decrypted type is sent as an Int32 input; as in the other methods, parameter
                // order must follow the procedure's signature.
                cmd.Parameters.Add("v_type", Convert.ToInt32(type));
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                cmd.Parameters.Add("v_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor3", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet dsResult = ClsOracleDataBase.GetDataSet("UDPGetCustomerCountByRegions", cmd);
                if (dsResult.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in dsResult.Tables[0].Rows)
                    {
                        TrafficList trafficlist = new TrafficList();
                        Comparison comparison = new Comparison();
                        Delta delta = new Delta();
                        // The full state name labels the item, while the comparison below uses
                        // only its first three characters.
                        trafficlist.date = dr["StateName"].ToString();

                        trafficlist.value = Convert.ToInt32(dr["CustCount"]);

                        Int32 currentValue = Convert.ToInt32(dr["CustCount"]);
                        // Substring(0, 3) requires every StateName to have at least three
                        // characters; a shorter one throws ArgumentOutOfRangeException and fails
                        // the whole call. Both comparison dates get the same abbreviation, so a
                        // name "Abcdef" gives "Abc" for prevDate and nextDate.
                        comparison.nextDate = comparison.prevDate = dr["StateName"].ToString().Substring(0, 3);
                        comparison.nextValue = Convert.ToInt32(dr["CustCount"]);

                        // The previous-period lookup runs once per current row; when the second
                        // table is empty every item falls back to a previous value of 0.
                        if (dsResult.Tables[1].Rows.Count > 0)

                        {
                            // DataTable.Select takes a filter expression string, so each single
                            // quote in the state name is doubled to keep the literal intact: a
                            // name A'B becomes the filter StateName = 'A''B'.
                            DataRow[] drPrevDate = dsResult.Tables[1].Select("StateName = '" + dr["StateName"].ToString().Replace("'", "''") + "'");

                            // Select returns an empty array when nothing matches, so the Length
                            // check is what chooses between the matched branch and the fallback.
                            if (drPrevDate != null && drPrevDate.Length > 0)
                            {
                                // If several previous rows share the state name, each pass
                                // overwrites prevValue and the delta, so the last match wins.
                                foreach (DataRow item in drPrevDate)
                                {
                                    Int32 prevVal = Convert.ToInt32(item["CustCount"]);
                                    comparison.prevValue = Convert.ToInt32(item["CustCount"]);

                                    // The delta is stored as an absolute difference plus a
                                    // direction flag. A current count of 120 against a previous
                                    // 100 gives 20 with up true; 80 against 100 gives 20 with up
                                    // false; equal counts give 0 with up false.
                                    if (currentValue > prevVal)
                                    {
                                        delta.value = (currentValue - prevVal);
                                        delta.up = true;

                                    }
                                    else
                                    {
                                        delta.value = (prevVal - currentValue);
                                        delta.up = false;

                                    }
                                }



                            }
                            else
                            {
                                // A state with no previous row counts as a previous value of 0, so
                                // the whole current count becomes an upward delta: 35 customers
                                // now gives delta 35, up true.
                                comparison.prevValue = 0;

                                delta.value = (currentValue - 0);
                                delta.up = true;

                            }

                        }
                        else
                        {
                            comparison.prevValue = 0;

                            delta.value = (currentValue - 0);
                            delta.up = true;
                        }




                        trafficlist.delta = delta;
                        trafficlist.comparison = comparison;
                        trafficList.Add(trafficlist);

                    }


                }

                customercount.trafficList = trafficList;

                CurrentPeriod currentPeriod = new CurrentPeriod();
                // Here the period row comes from the third table, because the second table holds
                // the previous-period counts.
                if (dsResult.Tables[2].Rows.Count > 0)

                {
                    currentPeriod.IsCurrentWeekORMonthORYear = Convert.ToBoolean(dsResult.Tables[2].Rows[0]["IsCurrentWeekORMonthORYear"]);

                    currentPeriod.PeriodLabel = dsResult.Tables[2].Rows[0]["PeriodLabel"].ToString();


                }

                customercount.currentPeriod = currentPeriod;



            }




            catch (Exception ex)

            {




                throw;



            }



            return customercount;





        }

        /// <summary>
        /// Decrypts and parses the period type, then maps each row of the first table to a bar
        /// holding a three-letter state abbreviation and the CurrentBalance. The current-period
        /// flag and label come from the second table.
        /// </summary>
        public RegionRelationshipValue GetRelationshipValueByRegions(string type)
        {

            RegionRelationshipValue reationshipvalue = new RegionRelationshipValue();
            List<TrafficBar> trafficBars = new List<TrafficBar>();
            try

            {
                clsEncr clsEncr = new clsEncr();
                type = clsEncr.DecryptStringAES(type);

                cmd = new OracleCommand();

                cmd.Parameters.Add("v_type", Convert.ToInt32(type));
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                cmd.Parameters.Add("v_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet dsResult = ClsOracleDataBase.GetDataSet("UDPGetRelationshipValueByRegions", cmd);
                if (dsResult.Tables[0].Rows.Count > 0)
                {
                    // The abbreviation comes from Substring(0, 3), so a StateName shorter than
                    // three characters throws ArgumentOutOfRangeException and aborts the whole
                    // mapping. Two states with the same first three letters get bars with the same
                    // label.
                    trafficBars = dsResult.Tables[0].Rows.Cast<DataRow>().Select(dr => new TrafficBar
                    {
                        StateName = dr["StateName"].ToString().Substring(0, 3),
                        CurrentBalance = Convert.ToDouble(dr["CurrentBalance"])

                    }).ToList();

                }

                reationshipvalue.trafficBarsList = trafficBars;

                CurrentPeriod currentPeriod = new CurrentPeriod();
                if (dsResult.Tables[1].Rows.Count > 0)

                {
                    currentPeriod.IsCurrentWeekORMonthORYear = Convert.ToBoolean(dsResult.Tables[1].Rows[0]["IsCurrentWeekORMonthORYear"]);

                    currentPeriod.PeriodLabel = dsResult.Tables[1].Rows[0]["PeriodLabel"].ToString();


                }
                reationshipvalue.currentPeriod = currentPeriod;



            }




            catch (Exception ex)

            {




                throw;



            }



            return reationshipvalue;





        }

        /// <summary>
        /// Returns two swimlanes built from the same first-table rows, "Sweep Amount" from
        /// BalanceTransfer and "Charges" from charges, both keyed by DayMonth and rounded to two
        /// decimals. The current-month row is read inside its own try/catch, so a bad value there
        /// leaves the CurrentMonth defaults instead of failing the call.
        /// </summary>
        public TransactionAreaChart GetTransactionDataForGraph(string type)

        {

            TransactionAreaChart sweepVolume = new TransactionAreaChart();
            List<Swimlane> lstswimlane = new List<Swimlane>();

            Swimlane swimlane = new Swimlane();

            List<Series> lstseries = new List<Series>();
            try

            {
                clsEncr clsEncr = new clsEncr();
                type = clsEncr.DecryptStringAES(type);

                cmd = new OracleCommand();

                // This method sets OracleDbType.Int32 explicitly and assigns Value, rather than
                // using the name-and-value overload.
                cmd.Parameters.Add("v_type", OracleDbType.Int32).Value = Convert.ToInt32(type);

                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                cmd.Parameters.Add("v_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet dsResult = ClsOracleDataBase.GetDataSet("UDPGetTransactionDataForGraph", cmd);
                if (dsResult.Tables[0].Rows.Count > 0)
                {

                    lstseries = new List<Series>();

                    swimlane = new Swimlane();

                    swimlane.name = "Sweep Amount";




                    foreach (DataRow dr in dsResult.Tables[0].Rows)
                    {
                        Series series = new Series();

                        series.name = dr["DayMonth"].ToString();
                        series.value = Convert.ToDouble(string.Format("{0:0.00}", dr["BalanceTransfer"]));
                        lstseries.Add(series);

                    }
                    swimlane.series = lstseries;

                    lstswimlane.Add(swimlane);




                    // The second pass starts a new list and swimlane so the Charges points do not
                    // append to the Sweep Amount series already stored.
                    lstseries = new List<Series>();

                    swimlane = new Swimlane();

                    swimlane.name = "Charges";



                    foreach (DataRow dr in dsResult.Tables[0].Rows)
                    {
                        Series series = new Series();

                        series.name = dr["DayMonth"].ToString();

                        series.value = Convert.ToDouble(string.Format("{0:0.00}", dr["charges"]));
                        lstseries.Add(series);

                    }
                    swimlane.series = lstseries;

                    lstswimlane.Add(swimlane);


                }

                sweepVolume.swimlaneList = lstswimlane;



                CurrentMonth currentMonth = new CurrentMonth();
                if (dsResult.Tables[1].Rows.Count > 0)

                {
                    // The empty catch absorbs any conversion or column error from this row, so
                    // currentMonth may end up partly filled: if the flag converts but the label
                    // read fails, IsCurrentMonth is set and MonthYear keeps its default.
                    try
                    {
                        currentMonth.IsCurrentMonth = Convert.ToBoolean(dsResult.Tables[1].Rows[0]["IsCurrentMonth"]);
                        currentMonth.MonthYear = dsResult.Tables[1].Rows[0]["MonthYear"].ToString();

                    }
                    catch
                    {

                    }


                }



                sweepVolume.currentMonth = currentMonth;




            }




            catch (Exception ex)

            {




                throw;



            }



            return sweepVolume;





        }

        /// <summary>
        /// Compares today's totals in the first table with yesterday's in the second for sweep,
        /// charges and interest. Each pair becomes a rounded share and a text giving the percentage
        /// difference. A missing row leaves its values at 0. The result holds two ProgressInfo
        /// entries, for today's sweep and sweep charges, and is only built when today's row exists.
        /// </summary>
        public List<ProgressInfo> GetDataForProgressInfoGraph()
        {
            List<ProgressInfo> progressInfos = new List<ProgressInfo>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_cursorFirst", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursorSecond", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet dsResult = ClsOracleDataBase.GetDataSet("UDPGetDataForProgressInfoGraph", cmd);

                // All six figures start at 0, so an empty table on either side is treated as zero
                // activity for that day rather than as an error.
                double yestSweepValue = 0;
                double yestSweepChargesValue = 0;
                double yestInterestValue = 0;

                double todSweepValue = 0;
                double todSweepChargesValue = 0;
                double todInterestValue = 0;


                String todSweep = "", sweepChargesDesc = "", interestVol = "";
                // The roundDiff values feed the description text, while sweepRound and its charges
                // and interest counterparts become activeProgress.
                double roundDiff = 0, todSweeChargesRoundDiff = 0, interestRoundDiff = 0;

                double sweepRound = 0, sweepChargesRound = 0, interestRound = 0;

                if (dsResult.Tables[0].Rows.Count > 0)
                {
                    todSweepValue = Convert.ToDouble(dsResult.Tables[0].Rows[0]["sweep"]);
                    todSweepChargesValue = Convert.ToDouble(dsResult.Tables[0].Rows[0]["charges"]);
                    todInterestValue = Convert.ToDouble(dsResult.Tables[0].Rows[0]["interest"]);
                }
                if (dsResult.Tables[1].Rows.Count > 0)
                {
                    yestSweepValue = Convert.ToDouble(dsResult.Tables[1].Rows[0]["sweep"]);
                    yestSweepChargesValue = Convert.ToDouble(dsResult.Tables[1].Rows[0]["charges"]);
                    yestInterestValue = Convert.ToDouble(dsResult.Tables[1].Rows[0]["interest"]);
                }


                //SWEEP
                if (todSweepValue - yestSweepValue > 0)
                {
                    // Today is higher than yesterday. activeProgress is today's share of the
                    // two-day total, and the text gives the difference as a share of the same
                    // total: today 300 and yesterday 100 give round(30000 / 400) = 75 and
                    // round(20000 / 400) = 50, so the text reads "Better than previous day (50%)".
                    sweepRound = Math.Round((todSweepValue * 100) / (todSweepValue + yestSweepValue));

                    // Math.Round without a MidpointRounding argument rounds halves to even, so an
                    // exact 12.5, as from today 1 against a total of 8, becomes 12 rather than 13.
                    roundDiff = Math.Round(((todSweepValue - yestSweepValue) * 100) / (todSweepValue + yestSweepValue));
                    todSweep = "Better than previous day (" + roundDiff.ToString() + "%)";
                }

                else if ((yestSweepValue - todSweepValue > 0))
                {
                    // Today is lower than yesterday: today 100 and yesterday 300 give a share of
                    // 25 and a difference of round(20000 / 400) = 50, described as "Less than
                    // previous day (50%)".
                    sweepRound = Math.Round((todSweepValue * 100) / (todSweepValue + yestSweepValue));
                    roundDiff = Math.Round(((yestSweepValue - todSweepValue) * 100) / (todSweepValue + yestSweepValue));
                    todSweep = "Less than previous day (" + roundDiff.ToString() + "%)";
                }
                else if (todSweepValue > 0 || yestSweepValue > 0)
                {
                    // Equal and non-zero: the difference would be 0, but this branch reports
                    // today's share instead, so 200 against 200 gives round(20000 / 400) = 50 and
                    // "Equal to previous day (50%)".
                    sweepRound = Math.Round((todSweepValue * 100) / (todSweepValue + yestSweepValue));
                    roundDiff = Math.Round((todSweepValue * 100) / (todSweepValue + yestSweepValue));
                    todSweep = "Equal to previous day (" + roundDiff.ToString() + "%)";
                }
                else
                {
                    // Both days at zero are handled separately because the shared formula would
                    // compute 0 / 0 and yield NaN. The share is set to 0 with a fixed text.
                    sweepRound = 0;

                    todSweep = "Equal to previous day 0%";
                }





                //SWEEP CHARGES
                if (todSweepChargesValue - yestSweepChargesValue > 0)
                {
                    // Charges follow the same four-way scheme as sweep, with
                    // todSweeChargesRoundDiff for the text and sweepChargesRound for
                    // activeProgress.
                    sweepChargesRound = Math.Round((todSweepChargesValue * 100) / (todSweepChargesValue + yestSweepChargesValue));
                    todSweeChargesRoundDiff = Math.Round(((todSweepChargesValue - yestSweepChargesValue) * 100) / (todSweepChargesValue + yestSweepChargesValue));

                    sweepChargesDesc = "Better than previous day (" + todSweeChargesRoundDiff.ToString() + "%)";
                }

                else if ((yestSweepChargesValue - todSweepChargesValue > 0))
                {
                    sweepChargesRound = Math.Round((todSweepChargesValue * 100) / (todSweepChargesValue + yestSweepChargesValue));

                    todSweeChargesRoundDiff = Math.Round(((yestSweepChargesValue - todSweepChargesValue) * 100) / (todSweepChargesValue + yestSweepChargesValue));
                    sweepChargesDesc = "Less than previous day (" + todSweeChargesRoundDiff.ToString() + "%)";
                }
                else if (todSweepChargesValue > 0 || yestSweepChargesValue > 0)
                {
                    sweepChargesRound = Math.Round((todSweepChargesValue * 100) / (todSweepChargesValue + yestSweepChargesValue));
                    todSweeChargesRoundDiff = Math.Round((todSweepChargesValue * 100) / (todSweepChargesValue + yestSweepChargesValue));

                    sweepChargesDesc = "Equal to previous day (" + todSweeChargesRoundDiff.ToString() + "%)";
                }
                else
                {
                    sweepChargesRound = 0;
                    sweepChargesDesc = "Equal to previous day 0%";
                }



                // INTEREST
                if (todInterestValue - yestInterestValue > 0)
                {
                    // Interest uses the same scheme; its share and text land in interestRound and
                    // interestVol.
                    interestRound = Math.Round((todInterestValue * 100) / (todInterestValue + yestInterestValue));
                    interestRoundDiff = Math.Round(((todInterestValue - yestInterestValue) * 100) / (todInterestValue + yestInterestValue));
                    interestVol = "Better than previous day (" + interestRoundDiff.ToString() + "%)";
                }

                else if ((yestInterestValue - todInterestValue > 0))
                {
                    interestRound = Math.Round((todInterestValue * 100) / (todInterestValue + yestInterestValue));
                    interestRoundDiff = Math.Round(((yestInterestValue - todInterestValue) * 100) / (todInterestValue + yestInterestValue));
                    interestVol = "Less than previous day (" + interestRoundDiff.ToString() + "%)";
                }
                else if (todInterestValue > 0 || yestInterestValue > 0)
                {
                    interestRound = Math.Round((todInterestValue * 100) / (todInterestValue + yestInterestValue));
                    interestRoundDiff = Math.Round((todInterestValue * 100) / (todInterestValue + yestInterestValue));
                    interestVol = "Equal to previous day (" + interestRoundDiff.ToString() + "%)";
                }
                else
                {
                    interestRound = 0;
                    interestVol = "Equal to previous day 0%";
                }




                // Gated on today's row only: if yesterday's row exists but today's does not, the
                // computed figures are not used and the empty list comes back.
                if (dsResult.Tables[0].Rows.Count > 0)
                {
                    // value re-reads the raw columns instead of the parsed todSweepValue fields;
                    // both come from the same first row, so they carry the same number.
                    progressInfos = new List<ProgressInfo>{

                      new ProgressInfo { title = "Today’s Sweep", value = Convert.ToDouble(dsResult.Tables[0].Rows[0]["sweep"]), activeProgress = sweepRound, description = todSweep },
                      new ProgressInfo { title = "Today’s Sweep Charges", value = Convert.ToDouble(dsResult.Tables[0].Rows[0]["charges"]), activeProgress = sweepChargesRound, description = sweepChargesDesc }

                    };





                }
























            }
            catch (Exception ex)
            {

                throw;
            }

            return progressInfos;

        }

        /// <summary>
        /// Calls a procedure that opens ten output cursors and fills a UserAnalytics object from
        /// the resulting tables by fixed index. Those tables supply monthly corporate user counts,
        /// bank-user count points, headline series, the current-month row, the user total and
        /// today's new-user counts. Each piece is assigned only when its table has rows, so absent
        /// data leaves that property as the object was constructed.
        /// </summary>
        public UserAnalytics GetDataForUserAnalyticsGraph()
        {
            UserAnalytics UserAnalytics = new UserAnalytics();
            try
            {
                cmd = new OracleCommand();
                // The code below reads tables by position, so inserting or reordering a cursor
                // here shifts which data each index picks up.
                cmd.Parameters.Add("v_cursorFirst", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursorSecond", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursorThird", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursorFourth", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursorFifth", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursorSixth", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursorSeventh", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursorEight", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursorNine", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursorTen", OracleDbType.RefCursor).Direction = ParameterDirection.Output;



                DataSet dsResult = ClsOracleDataBase.GetDataSet("UDPGetDataForUserAnalyticsGraph", cmd);

                List<OutlineUserData> lstmodel = new List<OutlineUserData>();
                List<Series> seriesList = new List<Series>();
                // The second table (index 1) supplies the outline: one point per row with a
                // three-letter month label and the corporate user count.
                if (dsResult.Tables[1].Rows.Count > 0)
                {
                    foreach (DataRow dr in dsResult.Tables[1].Rows)
                    {
                        OutlineUserData outline = new OutlineUserData();

                        // Substring(0, 3) needs MonthInChar to be at least three characters long;
                        // a shorter value throws ArgumentOutOfRangeException.
                        outline.label = dr["MonthInChar"].ToString().Substring(0, 3);

                        outline.value = Convert.ToInt32(dr["CorporateUserCount"]);
                        lstmodel.Add(outline);


                    }

                    UserAnalytics.OutlineData = lstmodel;
                }

                List<int> values = new List<int>();
                // The first table gives bare integers for the inner line, with no labels; the
                // points keep the row order returned by the procedure.
                if (dsResult.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in dsResult.Tables[0].Rows)
                    {


                        values.Add(Convert.ToInt32(dr["BankUserCount"]));


                    }

                    UserAnalytics.innerLinePoints = values;
                }

                // The headline series are added in a fixed order: New Users (Today), then
                // Corporate Users from table 7, then Bank Users from table 6. An empty table
                // leaves its entry out, so the list holds zero to three items.
                if (dsResult.Tables[2].Rows.Count > 0)
                {
                    Series series = new Series();
                    series.name = "New Users (Today)";
                    series.value = Convert.ToDouble(dsResult.Tables[2].Rows[0]["NewUser"]);
                    seriesList.Add(series);
                }

                CurrentMonth currentMonth = new CurrentMonth();
                // Unlike the other chart methods, the current-month row sits in the fifth table
                // (index 4) here.
                if (dsResult.Tables[4].Rows.Count > 0)

                {
                    currentMonth.IsCurrentMonth = Convert.ToBoolean(dsResult.Tables[4].Rows[0]["IsCurrentMonth"]);

                    currentMonth.MonthYear = dsResult.Tables[4].Rows[0]["MonthYear"].ToString();


                }
                UserAnalytics.currentMonth = currentMonth;

                if (dsResult.Tables[5].Rows.Count > 0)
                {
                    UserAnalytics.TotalUsers = Convert.ToInt32(dsResult.Tables[5].Rows[0]["TotalUser"]);
                }

                if (dsResult.Tables[7].Rows.Count > 0)
                {
                    Series series = new Series();
                    series.name = "Corporate Users";
                    series.value = Convert.ToDouble(dsResult.Tables[7].Rows[0]["TotalCorporateUser"]);
                    seriesList.Add(series);
                }

                if (dsResult.Tables[6].Rows.Count > 0)
                {
                    Series series = new Series();
                    series.name = "Bank Users";
                    series.value = Convert.ToDouble(dsResult.Tables[6].Rows[0]["TotalBankUser"]);
                    seriesList.Add(series);
                }

                UserAnalytics.series = seriesList;

                if (dsResult.Tables[8].Rows.Count > 0)
                {
                    UserAnalytics.TodayNewBankUser = Convert.ToInt32(dsResult.Tables[8].Rows[0]["TodayNewBankUser"]);
                }

                if (dsResult.Tables[9].Rows.Count > 0)
                {
                    UserAnalytics.TodayNewCorporateUser = Convert.ToInt32(dsResult.Tables[9].Rows[0]["TodayNewCorporateUser"]);
                }








            }




            catch (Exception ex)

            {




                throw;



            }



            return UserAnalytics;





        }

        /// <summary>
        /// Decrypts the user id, loads that user's customers for the given transaction type, and
        /// returns their names with re-encrypted primary keys. When exactly one customer comes
        /// back, it also runs checkUpdateBalanceCustoermWise for that customer before returning.
        /// That call reports failure through its return value, which is not inspected here, so a
        /// failed balance check does not fail the list.
        /// </summary>
        public CustomerListForCustomerDashboard GetCustomerListForCustomerDashboard(string UserId, Int32 customertranstype)
        {

            DataSet dsResult;

            CustomerListForCustomerDashboard customerListForCustomerDashboard = new CustomerListForCustomerDashboard();

            List<CustomerModel> customerModels = new List<CustomerModel>();


            try
            {
                clsEncr clsEncr = new clsEncr();
                UserId = clsEncr.DecryptStringAES(UserId);

                cmd = new OracleCommand();

                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                // customertranstype is already an Int32, so this conversion only restates the
                // value.
                cmd.Parameters.Add("v_customertranstype", OracleDbType.Int32).Value = Convert.ToInt32(customertranstype);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                dsResult = ClsOracleDataBase.GetDataSet("UDPGetCustomerListForCustomerDashboard", cmd);


                if (dsResult.Tables[0].Rows.Count > 0)
                {
                    // Each key goes back out encrypted with EncryptStringAES; an empty or DBNull
                    // key stays an empty string instead of being encrypted.
                    customerModels = dsResult.Tables[0].Rows.Cast<DataRow>().Select(dr => new CustomerModel
                    {
                        CustPkId = dr["CustPkId"].ToString() == "" ? "" : clsEncr.EncryptStringAES(dr["CustPkId"].ToString()),
                        CustomerName = dr["CustomerName"].ToString(),

                    }).ToList();
                }
                customerListForCustomerDashboard.customerModels = customerModels;
                // The still-encrypted CustPkId is what the callee expects, since it decrypts the
                // value again before converting it to Int32.
                if (customerListForCustomerDashboard.customerModels.Count() == 1)
                {
                    checkUpdateBalanceCustoermWise(customerListForCustomerDashboard.customerModels[0].CustPkId);
                }


            }
            catch (Exception ex)
            {
                throw ex;
            }

            return customerListForCustomerDashboard;
        }

        /// <summary>
        /// Decrypts the customer id, asks GETAcNoForUpdatedBalance for that customer's account
        /// numbers, and passes the list, with true, to Services.CommanCls.checkUpdateBalance. Any
        /// exception along the way, from decryption, integer parsing, the query or the balance
        /// check, is logged through Services.CommanCls.logerrors and turned into false, so callers
        /// only see a success flag.
        /// </summary>
        public Boolean checkUpdateBalanceCustoermWise(string customerId)
        {
            try
            {

                clsEncr clsEncr = new clsEncr();
                cmd = new OracleCommand();



                cmd.Parameters.Add("v_CustomerId", OracleDbType.Int32).Value = Convert.ToInt32(clsEncr.DecryptStringAES(customerId));


                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;



                System.Data.DataTable dsResult = ClsOracleDataBase.GetDataTable("GETAcNoForUpdatedBalance", cmd, "");

                // Each account number is taken as text, so a DBNull value becomes an empty string
                // in the list.
                Services.CommanCls.checkUpdateBalance(dsResult
                    .AsEnumerable().Select(dr => dr["accountnumber"].ToString()).ToList(), true);


                return true;


            }
            catch (Exception ex)
            {
                Services.CommanCls.logerrors("DashboardOrclBAL", "checkUpdateBalanceCustoermWise", ex);
                return false;
            }
        }

        /// <summary>
        /// Decrypts the customer id and reads three tables: per-account balances for the chart
        /// series, the account count and the cumulative balance. A missing count row or cumulative
        /// row defaults to 0 instead of failing; other errors are logged and rethrown.
        /// </summary>
        public CustomerAccountBalance GetCustomerAccountBalanceForChart(string CustomerId)
        {
            CustomerAccountBalance customerAccountBalance = new CustomerAccountBalance();
            DataSet ds;
            List<Series> listSeries =new List<Series>();
            try
            {
                clsEncr clsEncr = new clsEncr();
                CustomerId = clsEncr.DecryptStringAES(CustomerId);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_CustomerId", OracleDbType.Int32).Value = Convert.ToInt32(CustomerId);
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor3", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                ds = ClsOracleDataBase.GetDataSet("UDPGetCustomerAccountBalanceForChart", cmd);



                if (ds.Tables[0].Rows.Count > 0)
                {
                    // An empty balance, or one whose magnitude is below 0.0001, is replaced by
                    // 1e-11, so no point carries an exact zero: 0 and -0.00005 both become 1e-11,
                    // while -500 and 0.0002 pass through unchanged. The replacement is positive
                    // even for tiny negative balances.
                    listSeries = ds.Tables[0].Rows.Cast<DataRow>().Select(dr => new Series
                    {

                        name = dr["accountnumber"].ToString(),
                        value = dr["CurrentBalance"].ToString() == "" ? 0.00000000001 : Math.Abs(Convert.ToDouble(dr["CurrentBalance"])) < 0.0001 ?
                        0.00000000001 : Convert.ToDouble(dr["CurrentBalance"])
                    }).ToList();
                }

                customerAccountBalance.listSeries = listSeries;

                if (ds.Tables[1].Rows.Count > 0)
                {
                    customerAccountBalance.TotalAccounts = Convert.ToInt32(ds.Tables[1].Rows[0]["TotalAccounts"]);
                }
                 else
                {
                    customerAccountBalance.TotalAccounts = 0;
                }

                if (ds.Tables[2].Rows.Count > 0)
                {
                    customerAccountBalance.CumulativeBalance = Convert.ToDouble(ds.Tables[2].Rows[0]["CumulativeBalance"]);
                }
                else
                {
                    customerAccountBalance.CumulativeBalance = 0;
                }
            }

            catch (Exception ex)
            {
				Services.CommanCls.logerrors("DashboardOrclBAL", "GetCustomerAccountBalanceForChart", ex);
				throw;
            }
            return customerAccountBalance;
          
        }

        /// <summary>
        /// Same two-swimlane shape as GetTransactionDataForGraph, "Sweep Volume" from
        /// BalanceTransfer and "Charges" from charges, keyed by DayMonth. It differs in three ways:
        /// it is filtered by one decrypted customer id, it skips the two-decimal rounding, and it
        /// has no inner guard around the current-month read.
        /// </summary>
        public MonthlySweepVolume GetMonthlySweepVolumeForChart(string CustomerId)

        {

            MonthlySweepVolume sweepVolume = new MonthlySweepVolume();
            List<Swimlane> lstswimlane = new List<Swimlane>();

            Swimlane swimlane = new Swimlane();

            List<Series> lstseries = new List<Series>();
            try

            {
                clsEncr clsEncr = new clsEncr();
                CustomerId = clsEncr.DecryptStringAES(CustomerId);

                cmd = new OracleCommand();

                cmd.Parameters.Add("v_CustomerId", OracleDbType.Int32).Value = Convert.ToInt32(CustomerId);

                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                cmd.Parameters.Add("v_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet dsResult = ClsOracleDataBase.GetDataSet("UDPGetMonthlySweepVolumeForChart", cmd);
                if (dsResult.Tables[0].Rows.Count > 0)
                {

                    lstseries = new List<Series>();

                    swimlane = new Swimlane();

                    swimlane.name = "Sweep Volume";




                    foreach (DataRow dr in dsResult.Tables[0].Rows)
                    {
                        Series series = new Series();

                        series.name = dr["DayMonth"].ToString();

                        series.value = Convert.ToDouble(dr["BalanceTransfer"]);

                        lstseries.Add(series);

                    }
                    swimlane.series = lstseries;

                    lstswimlane.Add(swimlane);




                    // A fresh list and swimlane keep the Charges points separate from the Sweep
                    // Volume series already added.
                    lstseries = new List<Series>();

                    swimlane = new Swimlane();

                    swimlane.name = "Charges";



                    foreach (DataRow dr in dsResult.Tables[0].Rows)
                    {
                        Series series = new Series();

                        series.name = dr["DayMonth"].ToString();

                        series.value = Convert.ToDouble(dr["charges"]);

                        lstseries.Add(series);

                    }
                    swimlane.series = lstseries;

                    lstswimlane.Add(swimlane);


                }

                sweepVolume.swimlaneList = lstswimlane;



                CurrentMonth currentMonth = new CurrentMonth();
                if (dsResult.Tables[1].Rows.Count > 0)

                {
                    currentMonth.IsCurrentMonth = Convert.ToBoolean(dsResult.Tables[1].Rows[0]["IsCurrentMonth"]);

                    currentMonth.MonthYear = dsResult.Tables[1].Rows[0]["MonthYear"].ToString();


                }



                sweepVolume.currentMonth = currentMonth;




            }




            catch (Exception ex)

            {




                throw;



            }



            return sweepVolume;





        }

        /// <summary>
        /// Runs a paged transaction report for a customer and user, decrypting both identifiers.
        /// Each row becomes a TransactionReports object, with account numbers, batch id and amounts
        /// encrypted and the creation date reformatted. The total record count from the second
        /// table is returned beside the page of rows.
        /// </summary>
        public TransactionReportsOpt GetAllTransactionReport(TransactionReports transactionReports)
        {
            try
            {
                DataSet ds;
                Int32 totalRecords = 0;
                clsEncr clsEncr = new clsEncr();
                // Null identifiers stay null instead of being decrypted. The decrypted values
                // overwrite the fields of the caller's object, so the passed-in transactionReports
                // is changed by this call.
                transactionReports.CustomerId = transactionReports.CustomerId == null ? null : clsEncr.DecryptStringAES(transactionReports.CustomerId);
                transactionReports.UserId = transactionReports.UserId == null ? null : clsEncr.DecryptStringAES(transactionReports.UserId);
                List<TransactionReports> objlist = new List<TransactionReports>();
                cmd = new OracleCommand();
                // All three identifiers go in as Varchar2 text, while Duration, PageNo and
                // PageSize are bound as Int32; Duration is sent under the name v_type.
                cmd.Parameters.Add("v_Userid", OracleDbType.Varchar2).Value = transactionReports.UserId;
                cmd.Parameters.Add("v_STATUS", OracleDbType.Varchar2).Value = transactionReports.STATUS;
                cmd.Parameters.Add("v_CustomerId", OracleDbType.Varchar2).Value = transactionReports.CustomerId;
                cmd.Parameters.Add("v_type", OracleDbType.Int32).Value = transactionReports.Duration;
                cmd.Parameters.Add("v_PageNo", OracleDbType.Int32).Value = transactionReports.PageNo;
                cmd.Parameters.Add("v_PageSize", OracleDbType.Int32).Value = transactionReports.PageSize;
                ds = ClsOracleDataBase.GetDataSet("GETTRANSACTIONREPORTSLISTONCustomerId", cmd);
                DataTable dt = ds.Tables[0];
                DataTable dTotalRec = ds.Tables[1];
                objlist = new List<TransactionReports>();
                int rowCount = 0;
                foreach (DataRow r in dt.Rows)
                {
                    rowCount++;
                    TransactionReports obj = new TransactionReports();
                    // DBNull.ToString() returns an empty string, so null columns come out as ""
                    // and only non-empty values are encrypted. On the plain columns below, the x
                    // == "" ? "" : x form returns the same text either way.
                    obj.DEBITACCTNO = r["DEBITACCTNO"].ToString()==""?"": clsEncr.EncryptStringAES(r["DEBITACCTNO"].ToString());
                    obj.BATCHID = r["BATCHID"].ToString() == "" ? "" : clsEncr.EncryptStringAES(r["BATCHID"].ToString());
                    // The DEBITAMOUNT column lands in DTXNAMOUNT and is encrypted like the other
                    // amounts.
                    obj.DTXNAMOUNT = r["DEBITAMOUNT"].ToString() == "" ? "" : clsEncr.EncryptStringAES(r["DEBITAMOUNT"].ToString());
                    obj.CREDITACCTNO = r["CREDITACCTNO"].ToString() == "" ? "" : clsEncr.EncryptStringAES(r["CREDITACCTNO"].ToString());
                    obj.CREDITIFSC = r["CREDITIFSC"].ToString() == "" ? "" : r["CREDITIFSC"].ToString();
                    obj.CREDITACCNAME = r["CREDITACCNAME"].ToString() == "" ? "" : r["CREDITACCNAME"].ToString();
                    obj.TXNAMOUNT = r["TXNAMOUNT"].ToString() == "" ? "" : clsEncr.EncryptStringAES(r["TXNAMOUNT"].ToString());
                    obj.STATUS = r["STATUS"].ToString() == "" ? "" : r["STATUS"].ToString();
                    obj.REFNO = r["REFNO"].ToString() == "" ? "" : r["REFNO"].ToString();
                    // Non-empty dates are converted and rendered as two-digit day, two-digit month
                    // and four-digit year joined by hyphens.
                    obj.CREATEDDATE = r["CREATEDDATE"].ToString() == "" ? "" : Convert.ToDateTime(r["CREATEDDATE"]).ToString("dd-MM-yyyy");
                    obj.TRANSACTIONMODE = r["TRANSACTIONMODE"].ToString() == "" ? "" : r["TRANSACTIONMODE"].ToString();
                    obj.UTR = r["UtrNo"].ToString() == "" ? "" : r["UtrNo"].ToString();
                    // The count is read inside the loop, so it is only picked up when the page has
                    // at least one row. An empty page reports 0 total records, and any non-empty
                    // page requires the count table to have a row.
                    totalRecords = Convert.ToInt32(dTotalRec.Rows[0]["cnt"].ToString());
                    // An empty reason is replaced by an underscore rather than left blank.
                    obj.Reason = r["Reason"].ToString() == "" ? "_" : r["Reason"].ToString();
                    objlist.Add(obj);
                }
                return new TransactionReportsOpt() { TransactionReports = objlist, TotalNoOfRecords = totalRecords };
            }
            catch (Exception ex)
            {
				// Errors are logged before being rethrown.
				Services.CommanCls.logerrors("DashboardOrclBAL", "GetAllTransactionReport", ex);
				throw ex;
            }
        }
    }

}
