/*
 * Checks whether transactions may run now and whether fund allocation allows them, using Oracle
 * routines together with a local weekend rule. IsWeekend treats every Sunday and the second and
 * fourth Saturdays of a month as non-working days. ValidateHoliday combines that rule with the
 * per-customer result of VALIDATEHOLIDAYANDWORKTIME and returns an error message.
 * ValidateFundAllocation reads one flag and message from VALIDATEFUNDALLOCATION.
 */
using LMSBankApi.DAL;

using LMSBankApi.Models;

using Oracle.ManagedDataAccess.Client;

using System;

using System.Collections.Generic;

using System.Data;

using System.Linq;



using LMSBankApi.Services;

using static LMSBankApi.Models.FundAllocationModel;



namespace LMSBankApi.OracleServices

{
    public class ValidateHolidayOrclBAL

    {

        /// <summary>
        /// Shared by both instance methods and replaced with a new command at the start of each
        /// call.
        /// </summary>
        OracleCommand cmd;



        /// <summary>
        /// The comparison to the generated Saturdays needs the time part to be midnight.
        /// ValidateHoliday passes currDate.Date for this reason.
        /// </summary>
        public static bool IsWeekend(DateTime date)

        {

            try

            {

                bool res = false;

                if (date.DayOfWeek == DayOfWeek.Sunday)

                {

                    return (res = true);

                }

                DateTime monthStart = new DateTime(date.Year, date.Month, 1);

                // For example, a February that is not in a leap year gives 28 days.
                int daysInMonth = (monthStart.AddMonths(1) - monthStart).Days;

                if (date.DayOfWeek == DayOfWeek.Saturday)

                {

                    // Get all Saturday dates of the current month

                    IEnumerable<DateTime> saturdays = Enumerable.Range(0, daysInMonth).Select(day => monthStart.AddDays(day)).

                           Where(dt => dt.DayOfWeek == DayOfWeek.Saturday);

                    // Check if the date is the 2nd or 4th Saturday

                    int weekCount = 1;

                    foreach (DateTime saturday in saturdays)

                    {

                        // Even counts pick the 2nd and 4th Saturdays. A month has at most five
                        // Saturdays, so no other even count occurs. For a month starting on a
                        // Saturday, the Saturdays fall on the 1st, 8th, 15th, 22nd and 29th, and
                        // only the 8th and 22nd return true.
                        if (weekCount % 2 == 0 && saturday == date)

                        {

                            res = true;

                            break;

                        }

                        weekCount++;

                    }

                }



                return res;

            }

            catch (Exception ex)

            {

                throw ex;

            }

        }

        public string ValidateHoliday(string CustomerId)

        {

            DataTable dt = new DataTable();

            Holiday Holiday = new Holiday();

            bool IsHolidayWorking = false;

            clsEncr clsEncr = new clsEncr();

            // The id is decrypted only when it is non-empty and CommanCls.Numeric rejects it, so a
            // plain numeric id is used as is.
            if (!string.IsNullOrEmpty(CustomerId) && !CommanCls.Numeric(CustomerId))

            {

                CustomerId = clsEncr.DecryptStringAES(CustomerId);

            }

            try

            {

                LMSBankApi.Services.CommanCls.informationLog("ValidateHolidayOrclBAL", "ValidateHoliday", "Function Start to check Validate Holiday", "Step 2");

                DateTime currDate = DateTime.Now;

                bool isWeekend = IsWeekend(currDate.Date);

                cmd = new OracleCommand();

                // An empty or null id is sent as 0.
                cmd.Parameters.Add("p_CustomerId", OracleDbType.Int32).Value = string.IsNullOrEmpty(CustomerId) ? 0 : Convert.ToInt32(CustomerId);

                cmd.Parameters.Add("P_CURSOR", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                LMSBankApi.Services.CommanCls.informationLog("ValidateHolidayOrclBAL", "ValidateHoliday", "SP VALIDATEHOLIDAYANDWORKTIME Exe", "Step 3");



                dt = ClsOracleDataBase.GetDataTable("VALIDATEHOLIDAYANDWORKTIME", cmd, "CustomerMaster");

                // When several rows return, the last row's message and working flag win.
                foreach (DataRow dr in dt.Rows)

                {



                    Holiday.Errormsg = dr["Errormsg"].ToString();

                    IsHolidayWorking = Convert.ToBoolean(dr["IsHolidayWorking"]);

                }

                LMSBankApi.Services.CommanCls.informationLog("ValidateHolidayOrclBAL", "ValidateHoliday", "Return Error msg if Holiday", "Step 4 End ");

                // A weekend result is overridden only when the database flag says holiday work is
                // allowed. Otherwise this fixed message replaces whatever the database returned.
                if (isWeekend && IsHolidayWorking == false)

                {

                    Holiday.Errormsg = "Transations are permitted only during business hours on working days.";

                    return "Transations are permitted only during business hours on working days.";

                }

                string msg = Holiday.Errormsg; ;

                return msg;

            }

            catch (Exception ex)

            {

                throw ex;

            }

        }





        /// <summary>
        /// Starts from flag 0 and an empty message. Only the first row of VALIDATEFUNDALLOCATION
        /// replaces them, so no rows means those defaults are returned.
        /// </summary>
        public FundAllocationValidationResult ValidateFundAllocation()

        {

            DataTable dt = new DataTable();

            FundAllocationValidationResult ObjFundAllocationValidationResult = new FundAllocationValidationResult();

            ObjFundAllocationValidationResult.flag = 0;

            ObjFundAllocationValidationResult.message = "";

            try

            {

                cmd = new OracleCommand();

                cmd.Parameters.Add("P_CURSOR", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                dt = ClsOracleDataBase.GetDataTable("VALIDATEFUNDALLOCATION", cmd, "Budget");

                if (dt.Rows.Count > 0)

                {

                    ObjFundAllocationValidationResult.flag =Convert.ToInt32(dt.Rows[0]["FLAG"].ToString());

                    ObjFundAllocationValidationResult.message = dt.Rows[0]["MESSAGE"].ToString(); ;

                }

                return ObjFundAllocationValidationResult;

            }

            catch (Exception ex)

            {

                throw;

            }

        }

    }

}
