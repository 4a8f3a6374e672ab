/*
 * Reads, saves, deletes and flags holiday records through stored procedures run by clsDatabase,
 * and bulk-imports holidays from a parsed upload list. Each single-record method puts a fresh
 * SqlCommand in the shared cmd field, adds named parameters, and then either maps the returned
 * rows onto models or reads back an output @Message. The import path goes through UploadBanch,
 * which checks the header names and then calls GetXmlPath. GetXmlPath validates each row, looking
 * up branch duplicates and country, state and city ids one row at a time. It writes numbered error
 * lines into the caller's StringBuilder and returns XML holding only the rows that passed.
 * UploadBanch sends that XML to UDPUploadHoliday and puts a coloured summary in front of the
 * collected errors, while ToXmlDate rewrites the accepted date strings for the XML.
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
using System.Text;
using System.Web;
using System.Web.Http;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Security;

namespace LMSBankApi.Services
{
    public class HolidayServiceBAL
    {
        #region General Variables
        SqlCommand cmd;
        #endregion

        private string itemforBranchDuplicate = "-1";
        private string itemforvalidatoin = "-1";
        /// <summary>
        /// Per-row date results written by GetXmlPath; because they are instance fields they
        /// outlive a call, so GetXmlPath resets all three to true at the top of each row before the
        /// date checks may clear them.
        /// </summary>
        private bool isValidSingleDate = true;
        private bool isValidFromDate = true;
        private bool isValidToDate = true;

        /// <summary>
        /// Runs GetHolidayMaster with the id of the holiday being edited and maps every returned
        /// row to a Holidays object; an empty result gives an empty list, not null.
        /// </summary>
        public List<Holidays> GetHolidayMaster(int editedHolidayId)
        {
            try
            {
                // Flag columns are compared as text: 'True' maps to '1' and anything else,
                // including 'False' or the empty text of a DB null, maps to '0'. The id and NoDays
                // columns go through ToString before Convert.ToInt32, so a null there becomes an
                // empty string and throws FormatException.
                DataTable dt;
                List<Holidays> lstHoliday = new List<Holidays>();

                cmd = new SqlCommand();
                //It holds edited Holidayid(if user is editing the holiday.)
                cmd.Parameters.AddWithValue("@holidayId", editedHolidayId);
                //Get Data as DataTable.
                dt = clsDatabase.GetDataTable("GetHolidayMaster", cmd, "HolidayMaster");

                //Check If any Rows are available.
                if (dt.Rows.Count > 0)
                {
                    //Convert DataTable into Model List.
                    lstHoliday = dt.Rows.Cast<DataRow>().Select(dr => new Holidays
                    {
                        HolidayId = Convert.ToInt32(dr["HolidayId"].ToString()),
                        CountryId = Convert.ToInt32(dr["CountryId"].ToString()),
                        StateId = Convert.ToInt32(dr["StateId"].ToString()),
                        CityId = Convert.ToInt32(dr["CityId"]),
                        CorrespondentBank = dr["CorrespondentBank"].ToString() == "True" ? "1" : "0",
                        BankName = dr["BankName"].ToString(),
                        BranchName = dr["BranchName"].ToString(),
                        BranchCode = dr["BranchCode"].ToString(),
                        Leave = dr["Leave"].ToString(),
                        Date = dr["Date"].ToString(),
                        HolidayType = dr["HolidayType"].ToString(),
                        Holiday = dr["Holiday"].ToString(),
                        DateFrom = dr["DateFrom"].ToString(),
                        DateTo = dr["DateTo"].ToString(),
                        NoDays = Convert.ToInt32(dr["NoDays"].ToString()),
                        IsHolidayWorking = dr["IsHolidayWorking"].ToString() == "True" ? "1" : "0",
                    }).ToList();
                }
                //Return List
                return lstHoliday;

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Fetches who created and who last updated a holiday; the procedure must return at least
        /// two tables, where table 0 gives the creator with CreatedDate and table 1 gives the
        /// updater with UpdatedDate.
        /// </summary>
        public List<HolidayCreatedUpdated> GetCreatedNUpatedDateOfHolidayMaster(int holidayId)
        {
            DataSet ds;
            List<HolidayCreatedUpdated> lstHoliday = new List<HolidayCreatedUpdated>();

            cmd = new SqlCommand();
            //It holds the holiday id.
            cmd.Parameters.AddWithValue("@holidayId", holidayId);
            //Get Data as DataSet.
            ds = clsDatabase.GetDataSet("GetCreatedNUpatedDateOfHolidayMaster", cmd);

            // Each entry is added only if its table has a row, so the list holds zero, one or two
            // items; when only the update entry exists it sits at index 0, so entries are told
            // apart by which date is set, not by position.
            if (ds.Tables[0].Rows.Count > 0)
            {
                // UserName joins FirstName and LastName with a single space, for example first 'A'
                // and last 'B' give 'A B'; only the first row of each table is read.
                lstHoliday.Add(new HolidayCreatedUpdated { UserName = ds.Tables[0].Rows[0]["FirstName"].ToString() + " " + ds.Tables[0].Rows[0]["LastName"].ToString(), CreatedDate = ds.Tables[0].Rows[0]["CreatedDate"].ToString() });
            }
            if (ds.Tables[1].Rows.Count > 0)
            {
                lstHoliday.Add(new HolidayCreatedUpdated { UserName = ds.Tables[1].Rows[0]["FirstName"].ToString() + " " + ds.Tables[1].Rows[0]["LastName"].ToString(), UpdatedDate = ds.Tables[1].Rows[0]["UpdatedDate"].ToString() });
            }


            //Return List
            return lstHoliday;


        }


        public Holidays AddEditHoliday(Holidays HolidayObj)
        {
            Int32 _flag = 0;
            try
            {
                cmd = new SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.AddWithValue("@HolidayId", HolidayObj.HolidayId);
                cmd.Parameters.AddWithValue("@CountryId", HolidayObj.CountryId);
                cmd.Parameters.AddWithValue("@StateId", HolidayObj.StateId);
                cmd.Parameters.AddWithValue("@CityId", HolidayObj.CityId);
                cmd.Parameters.AddWithValue("@CorrespondentBank", HolidayObj.CorrespondentBank);
                cmd.Parameters.AddWithValue("@BankName", HolidayObj.BankName);
                cmd.Parameters.AddWithValue("@BranchName", HolidayObj.BranchName);
                cmd.Parameters.AddWithValue("@BranchCode", HolidayObj.BranchCode);
                cmd.Parameters.AddWithValue("@Leave", HolidayObj.Leave);
                cmd.Parameters.AddWithValue("@Date", HolidayObj.Date);
                cmd.Parameters.AddWithValue("@HolidayType", HolidayObj.HolidayType);
                cmd.Parameters.AddWithValue("@Holiday", HolidayObj.Holiday);
                cmd.Parameters.AddWithValue("@DateFrom", HolidayObj.DateFrom);
                cmd.Parameters.AddWithValue("@DateTo", HolidayObj.DateTo);
                cmd.Parameters.AddWithValue("@NoDays", HolidayObj.NoDays);
                cmd.Parameters.AddWithValue("@IsHolidayWorking", HolidayObj.IsHolidayWorking);

                // Only one audit parameter is sent: @createdBy for a new record (HolidayId 0) or
                // @updtedBy for an existing one, and the name must keep this exact spelling for
                // the procedure to bind it.
                if (HolidayObj.HolidayId == 0)
                {
                    cmd.Parameters.AddWithValue("@createdBy", HolidayObj.CreatedBy);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@updtedBy", HolidayObj.UpdatedBy);
                }

                // The output slot holds up to 100 characters; it must be added and marked Output
                // before execution so its value can be read afterwards.
                cmd.Parameters.Add("@Message", SqlDbType.VarChar, 100);
                cmd.Parameters["@Message"].Direction = ParameterDirection.Output;
                clsDatabase.ExecuteNonQuery("[InsertUpdateHolidayMaster]", cmd);
                // @Message must hold digits: '42' sets HolidayId to 42, while '0' or a negative
                // number leaves the incoming id unchanged. Non-numeric text makes Convert.ToInt32
                // throw, and the bare throw below passes that exception on with its stack trace
                // intact.
                _flag = Convert.ToInt32(cmd.Parameters["@Message"].Value);
                if (_flag > 0)
                {
                    HolidayObj.HolidayId = _flag;
                }
            }
            catch
            {
                throw;
            }
            return HolidayObj;
        }

        /// <summary>
        /// Runs HolidayAsWorking with only the holiday id and returns a fixed confirmation once the
        /// call finishes without an exception; the affected row count is not checked.
        /// </summary>
        public string HolidayAsWorking(int HolidayId)
        {
            try
            {
                Holidays modelObj = new Holidays();
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@HolidayId", HolidayId);
                clsDatabase.ExecuteNonQuery("HolidayAsWorking", cmd);
                return "Holiday Mark as a Working done successfully";
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes by id through DeleteHolidayMaster and returns the fixed message whenever
        /// ExecuteNonQuery does not throw, whether or not any row matched.
        /// </summary>
        [System.Web.Http.HttpGet]
        [System.Web.Http.Route("DeleteHolidayMaster")]
        public string DeleteHolidayMaster(int HolidayId)
        {
            try
            {
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@HolidayId", HolidayId);
                clsDatabase.ExecuteNonQuery("DeleteHolidayMaster", cmd);
                return "Holiday Deleted Successfully.";
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Overload that also records the user: it runs a different procedure,
        /// InsertUpdateHolidayAsWorking, with the holiday and user ids, and returns its own fixed
        /// text.
        /// </summary>
        public string HolidayAsWorking(int HolidayId, int UserId)
        {

            try
            {


                cmd = new SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@HolidayId", HolidayId);
                cmd.Parameters.AddWithValue("@UserId", UserId);
                clsDatabase.ExecuteNonQuery("[InsertUpdateHolidayAsWorking]", cmd);
                return "Holiday as working save";
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Entry point of the import; the returned text starts with a colour tag followed by '@',
        /// then the summary, then the row errors that GetXmlPath appended. Exceptions from the
        /// lookups or from date parsing reach the caller through the bare rethrow.
        /// </summary>
        public StringBuilder UploadBanch(List<UploadHoliday> uploadHoliday, string headerColumns, string UserId)
        {
            string _flag = string.Empty;
            string _msg = string.Empty;
            StringBuilder sb = new StringBuilder();
            try
            {
                bool isValid = true;
                // The fifteen column names an upload may use; headers are compared against this
                // list exactly, so case and surrounding spaces matter, and 'bankname' or '
                // BankName' is rejected.
                List<string> lst = new List<string>();
                lst.Add("CorrespondentBank");
                lst.Add("BankName");
                lst.Add("BranchName");
                lst.Add("BranchCode");
                lst.Add("Leave");
                lst.Add("Date");
                lst.Add("HolidayType");
                lst.Add("Holiday");
                lst.Add("DateFrom");
                lst.Add("DateTo");
                lst.Add("NoDays");
                lst.Add("IsHolidayWorking");
                lst.Add("Country");
                lst.Add("State");
                lst.Add("City");

                StringBuilder errormsg = new StringBuilder();
                string[] headers;
                // Every unknown name is collected so the message lists them all, for example
                // 'Bank, Foo, '; an empty headerColumns splits into one empty name and is rejected
                // as well.
                headers = headerColumns.Split(',');
                foreach (string item in headers)
                {
                    if (!lst.Contains(item))
                    {
                        isValid = false;
                        errormsg.Append(item + ", ");
                    }
                }

                if (isValid)
                {
                    string xmlData = string.Empty;
                    // GetXmlPath appends per-row errors into sb and returns only the rows that
                    // passed; it calls the database for each row's lookups before anything is
                    // imported.
                    xmlData = GetXmlPath(uploadHoliday, headerColumns, ref sb);
                    if (xmlData.Length > 0)
                    {

                        // Local command, separate from the cmd field; its @Message output is read
                        // below as the number of imported rows, in text form.
                        SqlCommand cmd = new SqlCommand();
                        cmd.Parameters.AddWithValue("@UploadHolidayXml", xmlData);
                        cmd.Parameters.AddWithValue("@UserId", Convert.ToInt32(UserId));
                        cmd.Parameters.Add("@Message", SqlDbType.VarChar, 200).Direction = ParameterDirection.Output;
                        // GetDataTable only executes the procedure here; the returned table is
                        // discarded and only the output value is used.
                        clsDatabase.GetDataTable("UDPUploadHoliday", cmd, "uploadHoliday");
                        _flag = Convert.ToString(cmd.Parameters["@Message"].Value);
                        // Summary colour: '0' gives Red, a count equal to the upload size gives
                        // Green, and any other number gives Orange, so 7 of 10 rows gives
                        // 'Orange,@Records 7 / 10 imported, ...'. Red and Orange add an Import
                        // Summary heading, and a non-numeric @Message makes the Convert.ToInt32
                        // below throw FormatException.
                        if (_flag == "0")
                        {
                            _msg = "Records " + _flag + " / " + uploadHoliday.Count.ToString() +
                         " imported, Please see below details for Failed records";
                            // Inserting at position 0 puts the summary ahead of the row errors
                            // already in sb.
                            sb.Insert(0, "Red,@" + _msg + ",<br/> <b>Import Summary</b> <br/> ");

                        }
                        else if (Convert.ToInt32(_flag) == uploadHoliday.Count)
                        {
                            _msg = "Records " + _flag + " / " + uploadHoliday.Count.ToString() +
                           " imported";
                            sb.Insert(0, "Green,@" + _msg + ",<br/>");
                        }
                        else
                        {
                            _msg = "Records " + _flag + " / " + uploadHoliday.Count.ToString() +
                           " imported, Please see below details for Failed records";

                            sb.Insert(0, "Orange,@" + _msg + ",<br/> <b>Import Summary</b> <br/>");
                        }
                    }
                    else
                    {
                        _flag = "File not found";
                        sb.Insert(0, _flag + "<br/>");
                    }
                }
                else
                {
                    // A header failure stops before any row is validated or any database call is
                    // made, so sb holds only this message.
                    sb.Insert(0, "Red,@" + errormsg.ToString() + " Column does not belong to the table ,<br/>");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return sb;
        }
        /// <summary>
        /// Validates each upload row and builds XML for the rows that pass. Each failed check
        /// appends '&lt;row&gt; &lt;message&gt;&lt;br/&gt;' to returnResult and keeps the row out
        /// of the XML, so one row may collect several messages. The output is always wrapped in
        /// &lt;UploadHoliday&gt;, which gives '&lt;UploadHoliday&gt;&lt;/UploadHoliday&gt;' when no
        /// row passes.
        /// </summary>
        public string GetXmlPath(List<UploadHoliday> uploadHoliday, string headerColumns, ref StringBuilder returnResult)
        {

            // isMailValid turns false when a non-correspondent row names a bank other than the
            // accepted one; isholidayTypeValid and isLeaveValid hold the results of the two
            // fixed-value checks.
            bool isMailValid;
            bool isholidayTypeValid = true;
            bool isLeaveValid = true;
            // Result of the branch-code lookup: 1 is reported as an existing code and only 0 lets
            // a row into the XML; the starting value 2 matches neither case.
            int branchDuplicate = 2;

            // Row numbers in messages start at 2, so the first list item is reported as row 2, the
            // next as row 3, and so on.
            int rowNo = 1;
            rowNo++;
            int countryId = 0;
            int stateId = 0;
            int cityId = 0;
            StringBuilder xmlsb = new StringBuilder();
            xmlsb.Append("<UploadHoliday>");
            foreach (UploadHoliday uh in uploadHoliday)
            {
                isMailValid = true;
                isholidayTypeValid = true;
                isLeaveValid = true;
                isValidSingleDate = true;
                isValidFromDate = true;
                isValidToDate = true;
                DataTable dt = new DataTable();



                // The duplicate lookup runs only for a non-empty branch code.
                if (uh.BranchCode != "" && uh.BranchCode != null)
                {
                    SqlCommand cmdDuplicate = new SqlCommand();
                    cmdDuplicate.Parameters.AddWithValue("@BranchCode", uh.BranchCode);
                    branchDuplicate = Convert.ToInt32(clsDatabase.ExecuteScalar("UDPIsHolidayIdInUsed", cmdDuplicate));
                }

                if (uh.CorrespondentBank == null)
                {
                    returnResult.Append(rowNo.ToString() + " Correspondent Bank is required.<br/>");
                }
                if (uh.BankName == null)
                {
                    returnResult.Append(rowNo.ToString() + " Bank Name is required.<br/>");
                }
                // Rows marked 'no' (in any case) for correspondent bank must name the fixed bank
                // in one of its two accepted spellings, compared in lower case; any other name
                // clears isMailValid.
                if (uh.CorrespondentBank != null && uh.CorrespondentBank.ToLower() == "no" && uh.BankName != null)
                {
                    string tempBankName = uh.BankName.ToLower();
                    if (uh.BankName.ToLower() != "selsavo" && uh.BankName.ToLower() != "selsavo bank")
                    {
                        isMailValid = false;
                        returnResult.Append(rowNo.ToString() + " Bank name is other than SELSAVO BANK.<br/>");
                    }
                }
                if (uh.BranchCode == null)
                {
                    returnResult.Append(rowNo.ToString() + "  Branch Code is required.<br/>");
                }
                if (branchDuplicate == 1)
                {
                    returnResult.Append(rowNo.ToString() + " Branch code already Exist.<br/>");
                }
                if (uh.BranchName == null)
                {
                    returnResult.Append(rowNo.ToString() + " Branch Name is required.<br/>");
                }
                if (uh.Leave == null)
                {
                    returnResult.Append(rowNo.ToString() + " Leave is required.<br/>");
                }
                if (uh.HolidayType == null)
                {
                    returnResult.Append(rowNo.ToString() + " Holiday Type is required.<br/>");
                }
                // HolidayType accepts only national or regional, and Leave only single or
                // multiple, both compared in lower case, so 'National' passes but 'Natl' fails.
                if (uh.HolidayType != null)
                {
                    if (uh.HolidayType.ToLower() != "national" && uh.HolidayType.ToLower() != "regional")
                    {
                        returnResult.Append(rowNo.ToString() + " Holiday Type does not belong to the table.<br/>");
                        isholidayTypeValid = false;
                    }
                }
                if (uh.Leave != null)
                {
                    if (uh.Leave.ToLower() != "single" && uh.Leave.ToLower() != "multiple")
                    {
                        returnResult.Append(rowNo.ToString() + " Leave does not belong to the table.<br/>");
                        isLeaveValid = false;
                    }
                }
                if (uh.Holiday == null)
                {
                    returnResult.Append(rowNo.ToString() + " Holiday is required.<br/>");
                }
                if (uh.Country == null)
                {
                    returnResult.Append(rowNo.ToString() + " Country is required.<br/>");
                }
                if (uh.State == null)
                {
                    returnResult.Append(rowNo.ToString() + "  State is required.<br/>");
                }
                if (uh.City == null)
                {
                    returnResult.Append(rowNo.ToString() + " City is required.<br/>");
                }
                // Date and the DateFrom/DateTo pair are alternatives: giving both, or none of the
                // three, is reported here.
                if (uh.Date != null)
                {
                    if (uh.DateFrom != null || uh.DateTo != null)
                    {
                        returnResult.Append(rowNo.ToString() + " If Date is present then DateFrom and DateTo Not required.<br/>");
                    }
                }
                if (uh.Date == null && uh.DateFrom == null && uh.DateTo == null)
                {
                    returnResult.Append(rowNo.ToString() + " Date else FromDate and ToDate is required.<br/>");
                }

                // Three lookups through UDPValidateStateCity, chosen by @Flag: the country id
                // narrows the state lookup and the state id narrows the city lookup. The country
                // id is never checked by itself, and only a zero state or city id is reported
                // below. These calls run even for rows that have already failed.
                SqlCommand cmdCountry = new SqlCommand();
                cmdCountry.Parameters.AddWithValue("@Flag", "Country");
                cmdCountry.Parameters.AddWithValue("@CountryName", uh.Country);
                countryId = Convert.ToInt32(clsDatabase.ExecuteScalar("UDPValidateStateCity", cmdCountry));
                SqlCommand cmdState = new SqlCommand();
                cmdState.Parameters.AddWithValue("@Flag", "State");
                cmdState.Parameters.AddWithValue("@StateName", uh.State);
                cmdState.Parameters.AddWithValue("@iCountryId", countryId);
                stateId = Convert.ToInt32(clsDatabase.ExecuteScalar("UDPValidateStateCity", cmdState));
                SqlCommand cmdCity = new SqlCommand();
                cmdCity.Parameters.AddWithValue("@Flag", "City");
                cmdCity.Parameters.AddWithValue("@CityName", uh.City);
                cmdCity.Parameters.AddWithValue("@iStateId", stateId);
                cityId = Convert.ToInt32(clsDatabase.ExecuteScalar("UDPValidateStateCity", cmdCity));


                if (uh.State != null && stateId == 0)
                {
                    returnResult.Append(rowNo.ToString() + " State Provided does not belong to the selected country.<br/>");
                }
                if (uh.City != null && cityId == 0)
                {
                    returnResult.Append(rowNo.ToString() + " City Provided does not belong to the selected state.<br/>");
                }

                // The single-date format check applies only when neither range date is given;
                // '05-11-2023' matches, while '5/11/2023' and '05/13/2023' do not.
                if (uh.DateFrom == null && uh.DateTo == null)
                {
                    if (uh.Date == null)
                    {
                        returnResult.Append(rowNo.ToString() + " Date is required.<br/>");
                    }
                    if (!string.IsNullOrEmpty(uh.Date))
                    {
                        // Accepts a two-digit day 01–31, a month 01–12 and a year from 1900 to
                        // 2099, with each separator being '-', space, '/' or '.'. The separators
                        // need not match each other, and the day is not checked against the length
                        // of the month.
                        string pattern = @"^(0[1-9]|[12][0-9]|3[01])[- /.](0[1-9]|1[012])[- /.](19|20)\d\d$";
                        Regex reDate = new Regex(pattern);
                        bool isValidDate = reDate.IsMatch(uh.Date);
                        if (!isValidDate)
                        {
                            isValidSingleDate = false;
                            returnResult.Append(rowNo.ToString() + " Date provided is not in the DD/MM/YYYY Format. <br/>");
                        }
                    }
                }

                // Range checks apply only when Date is absent, and each missing or malformed end
                // of the range gets its own message.
                if (uh.Date == null)
                {
                    if (uh.DateFrom == null)
                    {
                        returnResult.Append(rowNo.ToString() + " DateFrom  is required.<br/>");
                    }

                    if (!string.IsNullOrEmpty(uh.DateFrom))
                    {
                        string pattern = @"^(0[1-9]|[12][0-9]|3[01])[- /.](0[1-9]|1[012])[- /.](19|20)\d\d$";
                        Regex reDate = new Regex(pattern);
                        bool isValidDateFrom = reDate.IsMatch(uh.DateFrom);
                        if (!isValidDateFrom)
                        {
                            isValidFromDate = false;
                            returnResult.Append(rowNo.ToString() + " DateFrom provided is not in the DD/MM/YYYY Format. <br/>");
                        }
                    }

                    if (uh.DateTo == null)
                    {
                        returnResult.Append(rowNo.ToString() + " DateTo  is required.<br/>");
                    }
                    if (!string.IsNullOrEmpty(uh.DateTo))
                    {
                        string pattern = @"^(0[1-9]|[12][0-9]|3[01])[- /.](0[1-9]|1[012])[- /.](19|20)\d\d$";
                        Regex reDate = new Regex(pattern);
                        bool isValidDateTo = reDate.IsMatch(uh.DateTo);
                        if (!isValidDateTo)
                        {
                            isValidToDate = false;
                            returnResult.Append(rowNo.ToString() + " DateTo provided is not in the DD/MM/YYYY Format. <br/>");
                        }

                    }
                }

                // A range needs a non-zero NoDays; the value is used as given and is not computed
                // from the dates.
                if (uh.DateFrom != null && uh.DateTo != null && uh.NoDays == 0)
                {
                    returnResult.Append(rowNo.ToString() + " Number of Days is required.<br/>");
                }

                // A single-date row is written only if the listed fields are present, Date is set
                // with both range ends null, both lookups found ids, and each flag checked inside
                // is still true.
                if (uh.BankName != null && uh.BranchCode != null && uh.BranchName != null && uh.Country != null && uh.State != null && uh.City != null
                  && uh.HolidayType != null && uh.Holiday != null
                  && uh.Date != null && uh.DateFrom == null && uh.DateTo == null && stateId != 0 && cityId != 0)
                {
                    if (isMailValid && isValidSingleDate)
                    {
                        if (branchDuplicate == 0)
                        {
                            if (isholidayTypeValid)
                            {
                                if (isLeaveValid)
                                {
                                    string isCorrespondentBank;
                                    string isHolidayWorking;

                                    // Yes/no text becomes '1' or '0': 'yes' in any case gives '1',
                                    // and anything else, including null, gives '0'.
                                    if (uh.CorrespondentBank != null && uh.CorrespondentBank.ToLower() == "yes")
                                    {
                                        isCorrespondentBank = "1";
                                    }
                                    else
                                    {
                                        isCorrespondentBank = "0";
                                    }

                                    if (uh.IsHolidayWorking != null && uh.IsHolidayWorking.ToLower() == "yes")
                                    {
                                        isHolidayWorking = "1";
                                    }
                                    else
                                    {
                                        isHolidayWorking = "0";
                                    }

                                    if (branchDuplicate == 0)
                                    {
                                        // Free-text values pass through SecurityElement.Escape, so
                                        // characters such as & and < become entities, for example
                                        // 'A & B' is written as 'A &amp; B'. Date is reformatted
                                        // by ToXmlDate. The element names and their casing,
                                        // including the lowercase city, are what the XML hands to
                                        // the procedure.
                                        xmlsb.Append("<Rows> <CorrespondentBank>" + isCorrespondentBank +
                                          "</CorrespondentBank><BankName>" + SecurityElement.Escape(uh.BankName) + "</BankName><BranchCode>" + SecurityElement.Escape(uh.BranchCode) +
                                          "</BranchCode><BranchName>" + SecurityElement.Escape(uh.BranchName) + "</BranchName><Leave>" + SecurityElement.Escape(uh.Leave) +
                                          "</Leave><Date>" + ToXmlDate(uh.Date) + "</Date><HolidayType>" + SecurityElement.Escape(uh.HolidayType) +
                                          "</HolidayType><Holiday>" + SecurityElement.Escape(uh.Holiday) +
                                          "</Holiday><NoDays>" + uh.NoDays + "</NoDays><IsHolidayWorking>" +
                                          isHolidayWorking + "</IsHolidayWorking><Country>" + SecurityElement.Escape(uh.Country) + "</Country><State>" + SecurityElement.Escape(uh.State) + "</State><city>" + SecurityElement.Escape(uh.City) + "</city></Rows>");
                                    }



                                }
                            }
                        }
                    }
                }
                // A range row needs Date to be null, both range ends set and NoDays non-zero; it
                // is written with DateFrom and DateTo in place of Date.
                if (uh.BankName != null && uh.BranchCode != null && uh.BranchName != null && uh.Country != null && uh.State != null && uh.City != null
                 &&
                 uh.HolidayType != null && uh.Holiday != null
                 && uh.Date == null && uh.DateFrom != null && uh.DateTo != null
                 && uh.NoDays != 0 && stateId != 0 && cityId != 0)
                {
                    if (isMailValid && isValidFromDate && isValidToDate)
                    {
                        if (branchDuplicate == 0)
                        {
                            if (isholidayTypeValid)
                            {
                                if (isLeaveValid)
                                {
                                    string isCorrespondentBank;
                                    string isHolidayWorking;

                                    if (uh.CorrespondentBank != null && uh.CorrespondentBank.ToLower() == "yes")
                                    {
                                        isCorrespondentBank = "1";
                                    }
                                    else
                                    {
                                        isCorrespondentBank = "0";
                                    }

                                    if (uh.IsHolidayWorking != null && uh.IsHolidayWorking.ToLower() == "yes")
                                    {
                                        isHolidayWorking = "1";
                                    }
                                    else
                                    {
                                        isHolidayWorking = "0";
                                    }

                                    if (branchDuplicate == 0)
                                    {
                                        // Same layout as the single-date row, except that DateFrom
                                        // and DateTo replace Date and both pass through ToXmlDate.
                                        xmlsb.Append("<Rows> <CorrespondentBank>" + isCorrespondentBank +
                                          "</CorrespondentBank><BankName>" + SecurityElement.Escape(uh.BankName) + "</BankName><BranchCode>" + SecurityElement.Escape(uh.BranchCode) +
                                          "</BranchCode><BranchName>" + SecurityElement.Escape(uh.BranchName) + "</BranchName><Leave>" + SecurityElement.Escape(uh.Leave) +
                                          "</Leave><HolidayType>" + SecurityElement.Escape(uh.HolidayType) +
                                          "</HolidayType><Holiday>" + SecurityElement.Escape(uh.Holiday) + "</Holiday><DateFrom>" + ToXmlDate(uh.DateFrom) + "</DateFrom><DateTo>" + ToXmlDate(uh.DateTo) +
                                          "</DateTo><NoDays>" + uh.NoDays + "</NoDays><IsHolidayWorking>" +
                                          isHolidayWorking + "</IsHolidayWorking><Country>" + SecurityElement.Escape(uh.Country) + "</Country><State>" + SecurityElement.Escape(uh.State) + "</State><city>" + SecurityElement.Escape(uh.City) + "</city></Rows>");
                                    }

                                }
                            }
                        }
                    }
                }
                // Advanced for every row, whether it passed or failed, so the reported numbers
                // stay aligned with list positions.
                rowNo++;
            }

            xmlsb.Append("</UploadHoliday>");
            return xmlsb.ToString();
        }

        /// <summary>
        /// Turns an accepted date into 'dd/MM/yyyy HH:mm:ss' with a midnight time. Separators '-',
        /// '.' and space first become '/', so '05.11.2023' becomes '05/11/2023' and then
        /// '05/11/2023 00:00:00'. ParseExact throws FormatException for a day the month lacks, such
        /// as 31/02/2023, even though that date passes the pattern check.
        /// </summary>
        private static string ToXmlDate(string value)
        {
            string normalized = value.Replace('-', '/').Replace('.', '/').Replace(' ', '/');
            return DateTime.ParseExact(normalized, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }


    }
}
