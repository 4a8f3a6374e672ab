/*
 * Static helpers shared by the bank API, covering several jobs that keep no shared state apart
 * from web.config app settings. Regex and lookup checks validate or map user input such as bank
 * codes, statuses, account types, passwords and upload extensions, and CheckSignedInUser rejects
 * requests made for another user. Excel sheets are read into DataTables, and rows from Oracle
 * stored procedures are written out as dated TTUM text files. Errors, detail steps and payment
 * steps go to daily log files that are appended across calls. The fund-transfer wrappers post
 * parameters through callLMSConnectApi and deserialize the JSON reply into typed lists.
 */
using ExcelDataReader;
using LMSBankApi.Controllers;
using LMSBankApi.DAL;
using Newtonsoft.Json;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Http;

namespace LMSBankApi.Services
{
    public partial class CommanCls
    {
        private static char[] s_entityEndingChars;

        /// <summary>
        /// Gives the fixed text shown to callers when the server cannot be reached.
        /// </summary>
        public string ErrorFun()
        {
            return "Error connecting to Server please try after sometime.";
        }
        #region Bnak Details Validation
        // validate IFSC Code
        /// <summary>
        /// This Function verify (data) is IFSC Code or Not .
        /// </summary>
        /// <param name="ifsccode"> IFSC Code to validate</param>
        /// <returns>A (bool) via verifying weather data can be the IFSC code or not.</returns>

        public static bool IsIFSCCode(String ifsccode)
        {
            // Needs exactly four letters followed by seven digits, eleven characters in all. For
            // example 'ABCD0123456' matches, but 'ABCD0A23456' fails because a letter sits among
            // the seven digits.
            Regex regex = new Regex("^[A-Za-z]{4}[0-9]{7}$");
            return regex.Match(ifsccode).Success;
        }

        /// <summary>
        /// This Function verify (data) is MIC Code or Not .
        /// </summary>
        /// <param name="micCode"> MIC Code to validate</param>
        /// <returns>A (bool) via verifying weather data can be the MIC code or not.</returns>

        public static bool IsMICRCode(String micCode)
        {
            // Digits only, of any length. Because of the star, an empty string also matches.
            Regex regex = new Regex("^[0-9]*$");
            return regex.Match(micCode).Success;
        }

        /// <summary>
        /// This Function verify (data) is Alphabet  Code or Not .
        /// </summary>
        /// <param name="textdata"> Text Data to validate</param>     
        /// <returns>A (bool) via verifying weather data contains only alphabets or not.</returns>

        public static bool OnlyAlphabet(String textdata)
        {
            // Letters and whitespace only. An empty string matches, while digits or accented
            // letters fail.
            Regex regex = new Regex(@"^[a-zA-Z\s]*$");
            return regex.Match(textdata).Success;
        }

        /// <summary>
        /// This Function verify (data) is Alpha Numeric   Code or Not .
        /// </summary>
        /// <param name="textdata"> Text Data to validate</param>     
        /// <returns>A (bool) via verifying weather data is alpha numeric or not.</returns>

        public static bool AphaNumeric(String textdata)
        {
            // Letters, digits and whitespace only, and an empty string matches.
            Regex regex = new Regex(@"^[a-zA-Z0-9\s]*$");
            return regex.Match(textdata).Success;
        }

        /// <summary>
        /// This Function verify (data) is Numeric Code or Not .
        /// </summary>
        /// <param name="textdata"> Text Data to validate</param>     
        /// <returns>A (bool) via verifying weather data can be the Numeric  Code or not.</returns>

        public static bool Numeric(String textdata)
        {
            // Digits and whitespace, so '12 34' matches and an empty string matches too.
            Regex regex = new Regex(@"^[0-9\s]*$");
            return regex.Match(textdata).Success;
        }

        /// <summary>
        /// This Function verify (data) is BIC Code or Not .
        /// </summary>
        /// <param name="bicCode"> BIC Code to validate</param>     
        /// <returns>A (bool) via verifying weather data can be the BIC code or not.</returns>

        public static bool IsBICCode(String bicCode)
        {
            // Uses the same character set as AphaNumeric, so any letter, digit and space mix of
            // any length passes, including an empty one.
            Regex regex = new Regex(@"^[a-zA-Z0-9\s]*$");
            return regex.Match(bicCode).Success;
        }

        /// <summary>
        /// Tells whether an uploaded file's extension is one that the web server runs or serves as
        /// code. The uploads that keep their files under the web root refuse these.
        /// </summary>
        public static bool IsServerExecutable(string extension)
        {
            // Null becomes empty, then spaces and trailing dots are removed before the lookup. For
            // example ' .ASPX. ' becomes '.ASPX', which matches '.aspx' because the set ignores
            // case. The set entries start with a dot, so 'aspx' without one does not match.
            return ServerExecutableExtensions.Contains((extension ?? "").Trim().TrimEnd('.'));
        }

        /// <summary>
        /// OrdinalIgnoreCase makes '.PHP' and '.php' equal in lookups.
        /// </summary>
        static readonly HashSet<string> ServerExecutableExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".asp", ".aspx", ".ashx", ".asmx", ".asax", ".ascx", ".asa", ".axd", ".cdx", ".cer", ".idc",
            ".config", ".cshtml", ".vbhtml", ".master", ".svc", ".soap", ".rem", ".xamlx", ".xoml",
            ".shtml", ".shtm", ".stm", ".php", ".jsp", ".cgi", ".pl", ".sh", ".cs", ".vb", ".exe", ".dll",
            ".com", ".msi", ".scr", ".bat", ".cmd", ".ps1", ".vbs", ".js", ".htm", ".html", ".hta"
        };

        /// <summary>
        /// Tells whether an uploaded file's extension is a spreadsheet one, the only kind the
        /// sheet imports keep.
        /// </summary>
        public static bool IsSpreadsheet(string extension)
        {
            // No trimming happens here, so '.XLSX' matches but 'xlsx' or '.xlsx ' do not.
            return SpreadsheetExtensions.Contains(extension);
        }

        static readonly HashSet<string> SpreadsheetExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".xls", ".xlsx", ".xlsb", ".csv" };

        /// <summary>
        /// Refuses (403) a request that acts under a user id other than the signed-in user's own,
        /// the user whose e-mail (or directory id) the bearer token carries.
        /// </summary>
        public static void CheckSignedInUser(string userId)
        {
            OracleCommand cmd = new OracleCommand();
            // The name from the current request's identity is what the stored procedure looks up.
            // The two flag values are passed as they stand.
            cmd.Parameters.Add("v_Email", OracleDbType.Varchar2).Value = HttpContext.Current.User.Identity.Name;
            cmd.Parameters.Add("v_isSSO", OracleDbType.Varchar2).Value = "0";
            cmd.Parameters.Add("v_isAds", OracleDbType.Varchar2).Value = "1";
            cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            DataTable dt = ClsOracleDataBase.GetDataTable("UDPCHECKUSERFORAUTHENTICATION", cmd, "");
            // Compares the returned userid as text, ordinal and case-sensitive, against the
            // trimmed argument, with a null argument treated as empty. For example, a stored '42'
            // against ' 42 ' passes, while an empty result set always refuses.
            if (dt.Rows.Count == 0 || Convert.ToString(dt.Rows[0]["userid"]) != (userId ?? "").Trim())
            {
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
        }

        /// <summary>
        /// This Function verify (data) is valid Phone Number Or Not .
        /// </summary>
        /// <param name="number"> Phone Number to validate</param>     
        /// <returns>A (bool) via verifying weather data can be the Phone Number or not.</returns>

        public static bool IsPhoneNumber(String number)
        {
            // The pattern is not anchored, so any ten consecutive digits anywhere in the text
            // match. 'abc9876543210xyz' passes, nine digits fail, and longer digit runs also pass.
            Regex regex = new Regex(@"\+?[0-9]{10}");
            return regex.Match(number).Success;
        }

        /// <summary>
        /// This Function verify (data) is valid Zip Code Or Not .
        /// </summary>
        /// <param name="number">Zip Code to validate</param>     
        /// <returns>A (bool) via verifying weather data can be the Zip Code or not.</returns>


        public static bool IsValidZipCode(String number)
        {
            // Not anchored either. '560001' matches, '56000' fails, and a seven-digit string also
            // matches because it contains six digits in a row.
            Regex regex = new Regex(@"\+?[0-9]{6}");
            return regex.Match(number).Success;
        }

        public static bool AphaNumericwithandSymbol(String textdata)
        {
            // Letters, digits, '&' and whitespace. An empty string matches.
            Regex regex = new Regex(@"^[a-zA-Z0-9&\s]*$");
            return regex.Match(textdata).Success;
        }
        /// <summary>
        /// An empty string matches, since the class is repeated zero or more times.
        /// </summary>
        public static bool AlphaNumericSpecialChar(String textdata)
        {
            // Inside the brackets the hyphen is escaped, so only the listed characters are allowed.
            Regex regex = new Regex(@"^[a-zA-Z0-9 .,\-_()/\&@\s]*$");
            return regex.Match(textdata).Success;
        }
        public static bool AlphaNumericFront(String textdata)
        {
            // The lookahead rejects inputs that are all digits. The first character must be a
            // letter or a digit, and the rest may hold letters, digits, spaces, '&', '-' and '_'.
            // An empty string matches.
            Regex regex = new Regex(@"^(?!\d+$)(?:[a-zA-Z0-9][a-zA-Z0-9 &\-_]*)?$");
            // For example, '12345' fails the lookahead, '12A' passes, and '-AB' fails on its first
            // character.
            return regex.Match(textdata).Success;
        }
        #endregion

        #region Check Case insensitive and add other required parameter
        /// <summary>
        /// This Function last Status for User.
        /// </summary>
        /// <param name="Status">Status text (Active, InActive or Pending)</param>
        /// <returns>The status code as string, or -1 when the status is unknown.</returns>

        public static String IsStatus(String Status)
        {
            // Status must not be null, since Equals is called on it. Case is ignored, so 'ACTIVE'
            // gives '1'.
            if (Status.Equals("Active", StringComparison.OrdinalIgnoreCase))
            {
                Status = "1";
            }
            else if (Status.Equals("InActive", StringComparison.OrdinalIgnoreCase))
            {
                Status = "0";
            }
            else if (Status.Equals("Pending", StringComparison.OrdinalIgnoreCase))
            {
                Status = "2";
            }
            else
            {
                // Any other text, including an empty string, gives '-1', which callers can test
                // for.
                Status = "-1";
            }
            return Status;
        }

        /// <summary>
        /// A malformed, null or empty address means "invalid" and gives false.
        /// </summary>
        public static bool IsValidEmail(string emailAddress)
        {
            try
            {
                MailAddress m = new MailAddress(emailAddress);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        public static string ToNullableString(object value)
        {
            // DBNull.Value would otherwise turn into an empty string through ToString. Mapping it
            // to null keeps database nulls apart from empty values.
            return value == null || value == DBNull.Value ? null : value.ToString();
        }

        /// <summary>
        /// Read the max No of column from the given excel file
        /// </summary>
        /// <param name="filename">name of the excel file</param>
        /// <param name="maxColumnAllowed">maximum number of columns </param>
        /// <param name="directoryPath">physical directory path</param>     
        /// <returns>
        /// will return DataTable that contains  columns equal to the Max No of Column specified + 1 for header row
        /// </returns>
        public static DataTable GetDataTableFromExcel(string filename, int maxColumnAllowed, string directoryPath)
        {
            DataTable dtexcel = new DataTable();

            // The directory and file name are joined with Path.Combine, so directoryPath need not
            // end with a separator.
            string file = Path.Combine(directoryPath, filename);

            // The file stream and the reader are disposed once the first worksheet has been read.
            using (var stream = File.Open(file, FileMode.Open, FileAccess.Read))
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateReader(stream))
            {

            // With UseHeaderRow set, the first sheet row becomes the column names, so the table's
            // rows begin at the second sheet row.
            var conf = new ExcelDataSetConfiguration
            {
                ConfigureDataTable = _ => new ExcelDataTableConfiguration
                {
                    UseHeaderRow = true
                }
            };

            var data = excelReader.AsDataSet(conf);

            // Only the first worksheet is kept, and any later sheets are ignored.
            dtexcel = data.Tables[0];
            }

            //Removing additional columns from data table 
            while (dtexcel.Columns.Count > maxColumnAllowed)
            {
                // Columns are dropped from the right until maxColumnAllowed remain. For a sheet
                // with 10 columns and a limit of 6, index 6 is removed four times, which leaves
                // columns 0 to 5. A limit of 0 removes every column.
                dtexcel.Columns.RemoveAt(maxColumnAllowed);
            }

            return dtexcel;
        }

        /// <summary>
        /// This Function Check valid Account Type input data.
        /// </summary>
        /// <param name="AccountType">Account Type.</param> 
        ///      
        /// <returns>
        /// Convert String Account Type.
        /// For Example -
        /// User Input - Current A/c
        /// Return Data - CurrentAccount
        /// </returns>

        public static String IsAccountType(String AccountType)
        {
            String status = String.Empty;
            // AccountType must not be null. The match is the exact label ignoring case, so 'saving
            // a/c' gives 'SavingAccount' while 'Savings A/c' falls through to '-1'.
            if (AccountType.Equals("Saving A/c", StringComparison.OrdinalIgnoreCase))
            {
                status = "SavingAccount";
            }
            else if (AccountType.Equals("Current A/c", StringComparison.OrdinalIgnoreCase))
            {
                status = "CurrentAccount";
            }
            else if (AccountType.Equals("Loan A/c", StringComparison.OrdinalIgnoreCase))
            {
                status = "LoanAccount";
            }
            else if (AccountType.Equals("Escrow A/c", StringComparison.OrdinalIgnoreCase))
            {
                status = "EscrowAccount";
            }
            else if (AccountType.Equals("Correspondent A/c", StringComparison.OrdinalIgnoreCase))
            {
                status = "CorrespondentAccount";
            }

            else if (AccountType.Equals("Virtual A/c", StringComparison.OrdinalIgnoreCase))
            {
                status = "VirtualAccount";
            }
            else
            {
                status = "-1";
            }
            return status;
        }
        /// <summary>
        /// The first three types are matched by three-letter codes, while the last three still use
        /// full labels. For example 'sba' gives 'SavingAccount', but 'Saving A/c' gives '-1' here.
        /// </summary>
        public static String IsAccountTypeForBulkUploadAccount(String AccountType)
        {
            String status = String.Empty;
            if (AccountType.Equals("SBA", StringComparison.OrdinalIgnoreCase))
            {
                status = "SavingAccount";
            }
            else if (AccountType.Equals("CAA", StringComparison.OrdinalIgnoreCase))
            {
                status = "CurrentAccount";
            }
            else if (AccountType.Equals("LAA", StringComparison.OrdinalIgnoreCase))
            {
                status = "LoanAccount";
            }
            else if (AccountType.Equals("Escrow A/c", StringComparison.OrdinalIgnoreCase))
            {
                status = "EscrowAccount";
            }
            else if (AccountType.Equals("Correspondent A/c", StringComparison.OrdinalIgnoreCase))
            {
                status = "CorrespondentAccount";
            }

            else if (AccountType.Equals("Virtual A/c", StringComparison.OrdinalIgnoreCase))
            {
                status = "VirtualAccount";
            }
            else
            {
                status = "-1";
            }
            return status;
        }


        public static bool IsValidatePassword(string password)
        {
            if (password == null)
            {
                // A null password throws rather than returning false, so callers must check for
                // null first or catch.
                throw new ArgumentNullException();
            }

            // Only the length is checked, from 8 to 20 characters inclusive. Lengths of 7 and 21
            // give false, and 8 and 20 give true; the kinds of characters are not checked.
            var hasMinimum8Chars = password.Length >= 8 && !(password.Length > 20);
            var result = (hasMinimum8Chars);
            return result;
        }



        //this method is for the validate/comapare bank code of first IFSC code and second IFSC code  
        public static bool IsSameBankIFSCCode(string firstIfscCode,string secondIfscCode)
        {
            if(string.IsNullOrWhiteSpace(firstIfscCode) || string.IsNullOrWhiteSpace(secondIfscCode))
            {
                // A null, empty or whitespace code on either side counts as a different bank.
                return false;
            }
            else
            {
                int indexLength = 4;
                // Compares only the first four characters after trimming, ignoring case. For
                // example 'ABCD0123456' and ' abcd0999999' give true.
                return firstIfscCode.Trim().Substring(0, indexLength).Equals(secondIfscCode.Trim().Substring(0, indexLength),StringComparison.OrdinalIgnoreCase);
            }
        }
        #endregion


        public static string getExeption(Exception ex)
        {
            if (ex == null)
            {
                // Ending at a null inner exception stops the recursion and adds nothing for the
                // missing level.
                return "";
            }
            // Messages are joined from the outer exception inward with no separator. An outer 'A'
            // over an inner 'B' gives 'AB'.
            return ex.Message + getExeption(ex.InnerException);
        }

        public static void logerrors(string FileName, string FunName, Exception ex)
        {
            try
            {
                // The setting is joined to the file name by plain concatenation, so it must end
                // with a path separator.
                string LogFilePath = ConfigurationManager.AppSettings["logfilepath"];
                string line = Environment.NewLine + Environment.NewLine;

                // Takes the last seven characters of the stack trace text as the line marker
                // written to the log.
                string ErrLine = ex.StackTrace.Substring(ex.StackTrace.Length - 7, 7);

                string ErrorMsg = getExeption(ex);

                // One file per day, so every error logged on the same date goes into the same
                // file.
                string fName = "Log_" + DateTime.Now.ToString("dd-MM-yyyy") + ".txt";

                String filepath = LogFilePath + fName;

                string msg = "Error Line No : " + ErrLine + line + "File Name: " + FileName + line + "Function Name: " + FunName + line + "Error Message: " + ErrorMsg + line;
                // An existing file is appended to. Otherwise the folder is created first so that
                // File.CreateText has a directory to write into.
                if (File.Exists(filepath))
                {
                    // update file for errors....
                    using (StreamWriter sw = new StreamWriter(filepath, true))
                    {
                        sw.WriteLine("-------------------START-------------" + DateTime.Now.ToString());
                        sw.WriteLine(msg);
                        sw.WriteLine("-------------------END-------------" + DateTime.Now.ToString());
                    }
                }
                else
                {
                    var filedirectory = LogFilePath;
                    Directory.CreateDirectory(filedirectory);
                    using (StreamWriter sw1 = File.CreateText(filepath))
                    {
                        sw1.WriteLine("-------------------START-------------" + DateTime.Now.ToString());
                        sw1.WriteLine(msg);
                        sw1.WriteLine("-------------------END-------------" + DateTime.Now.ToString());
                        sw1.Close();
                    }

                    // create a Log...
                }
            }
            catch
            {

            }
        }


        public static string GetOTPOrDefault()
        {
            // A missing key counts as false. Text other than true or false makes Convert.ToBoolean
            // throw, and there is no catch here.
            bool DefaultOTP = Convert.ToBoolean(ConfigurationManager.AppSettings["DefaultOTP"] ?? "false");
            bool isDevMode = Convert.ToBoolean(ConfigurationManager.AppSettings["isDevMode"] ?? "false");


            // If either setting is on, every caller gets the same fixed code instead of a random
            // one.
            if (DefaultOTP || isDevMode) { return "123456"; }

            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] bytes = new byte[4];
                rng.GetBytes(bytes);
                uint value = BitConverter.ToUInt32(bytes, 0);
                // The remainder lies between 0 and 899998, so results run from 100000 to 999998
                // and always have six digits. For example, a value of 1000000 leaves 100001, which
                // gives '200001'.
                return (100000 + value % 899999).ToString("D6");
            }
        }

        public static string DecryptOrDefault(string data)
        {
            try
            {
                clsEncr enc = new clsEncr();
                return enc.Decrypt(data);
            }
            catch
            {
                // Any failure in decryption returns the input unchanged, so a value that cannot be
                // decrypted passes through as given.
                return data;
            }
        }

        public static void informationLog(string FileName, string FunName, string msg, string lineNo)
        {
            try
            {
                string LogInDetail = ConfigurationManager.AppSettings["LogInDetail"];
                // The switch is compared as exact text, so 'True' or a missing key turns detail
                // logging off.
                if (LogInDetail == "true")
                {
                    string LogFilePath = ConfigurationManager.AppSettings["Detaillogfilepath"];
                    string line = Environment.NewLine + Environment.NewLine;

                    // This log uses its own daily file in the folder set by Detaillogfilepath,
                    // which must end with a separator.
                    string logfilename = "DetailLog_" + DateTime.Now.ToString("dd-MM-yyyy") + ".txt";

                    String filepath = LogFilePath + logfilename;

                    // lineNo is free text written under the label 'Step', so callers can pass any
                    // marker.
                    string msgDetail = " Step : " + lineNo + line + "File Name: " + FileName + line + "Function Name: " + FunName + line + " Message: " + msg + line;

                    if (File.Exists(filepath))
                    {
                        using (StreamWriter sw = new StreamWriter(filepath, true))
                        {
                            sw.WriteLine("-------------------START-------------" + DateTime.Now.ToString());
                            sw.WriteLine(msgDetail);
                            sw.WriteLine("-------------------END-------------" + DateTime.Now.ToString());
                        }
                    }
                    else
                    {
                        var filedirectory = LogFilePath;
                        Directory.CreateDirectory(filedirectory);
                        using (StreamWriter sw1 = File.CreateText(filepath))
                        {
                            sw1.WriteLine("-------------------START-------------" + DateTime.Now.ToString());
                            sw1.WriteLine(msgDetail);
                            sw1.WriteLine("-------------------END-------------" + DateTime.Now.ToString());
                            sw1.Close();
                        }

                    }
                }
            }
            catch
            {

            }
        }

        public static void PaymentLog(string FileName, string FunName, string msg, string lineNo)
        {
            try
            {
                string LogInDetail = ConfigurationManager.AppSettings["LogInDetail"];
                // PaymentLog uses the same LogInDetail switch and folder as informationLog, but
                // writes to a separate PaymentLog_ daily file.
                if (LogInDetail == "true")
                {
                    string LogFilePath = ConfigurationManager.AppSettings["Detaillogfilepath"];
                    string line = Environment.NewLine + Environment.NewLine;

                    string logfilename = "PaymentLog_" + DateTime.Now.ToString("dd-MM-yyyy") + ".txt";

                    String filepath = LogFilePath + logfilename;

                    string msgDetail = " Step : " + lineNo + line + "File Name: " + FileName + line + "Function Name: " + FunName + line + " Message: " + msg + line;

                    if (File.Exists(filepath))
                    {
                        using (StreamWriter sw = new StreamWriter(filepath, true))
                        {
                            sw.WriteLine("-------------------START-------------" + DateTime.Now.ToString());
                            sw.WriteLine(msgDetail);
                            sw.WriteLine("-------------------END-------------" + DateTime.Now.ToString());
                        }
                    }
                    else
                    {
                        var filedirectory = LogFilePath;
                        Directory.CreateDirectory(filedirectory);
                        using (StreamWriter sw1 = File.CreateText(filepath))
                        {
                            sw1.WriteLine("-------------------START-------------" + DateTime.Now.ToString());
                            sw1.WriteLine(msgDetail);
                            sw1.WriteLine("-------------------END-------------" + DateTime.Now.ToString());
                            sw1.Close();
                        }

                    }
                }
            }
            catch
            {

            }
        }

        public static void logerrors(string FileName, string FunName, string ErrorDesc)
        {
            try
            {
                string LogFilePath = ConfigurationManager.AppSettings["logfilepath"];
                string line = Environment.NewLine + Environment.NewLine;

                // This overload takes a ready-made description, so no stack trace line marker is
                // written.
                string ErrorMsg = ErrorDesc;

                string fName = "Log_" + DateTime.Now.ToString("dd-MM-yyyy") + ".txt";

                String filepath = LogFilePath + fName;

                string msg = "File Name: " + FileName + line + "Function Name: " + FunName + line + "Error Message: " + ErrorMsg + line;
                if (File.Exists(filepath))
                {
                    // update file for errors....
                    using (StreamWriter sw = new StreamWriter(filepath, true))
                    {
                        sw.WriteLine("-------------------START-------------" + DateTime.Now.ToString());
                        sw.WriteLine(msg);
                        sw.WriteLine("-------------------END-------------" + DateTime.Now.ToString());
                    }
                }
                else
                {
                    var filedirectory = LogFilePath;
                    Directory.CreateDirectory(filedirectory);
                    using (StreamWriter sw1 = File.CreateText(filepath))
                    {
                        sw1.WriteLine("-------------------START-------------" + DateTime.Now.ToString());
                        sw1.WriteLine(msg);
                        sw1.WriteLine("-------------------END-------------" + DateTime.Now.ToString());
                        sw1.Close();
                    }

                    // create a Log...
                }
            }
            catch
            {

            }
        }
        public static void CreateSweepChargeXlsx(int UserId)
        {

            try
            {
                // MapPath resolves the folder under the web application's root. Despite the name,
                // the file written is plain text with a .txt extension.
                string strdefaultpath = HttpContext.Current.Server.MapPath("~/SweepChargesXlsx/");
                string filename = "TTUM_SweepCharges_" + DateTime.Now.ToString("dd-MM-yyyy") + ".txt";
                string filePath = strdefaultpath + filename;
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = UserId;
                // The date goes to the procedure as yyyy-MM-dd text, matching the day in the file
                // name.
                cmd.Parameters.Add("v_date", OracleDbType.Varchar2).Value = (DateTime.Now).ToString("yyyy-MM-dd");
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable pdt = ClsOracleDataBase.GetDataTable("UDPGetSweepChargedXlsData", cmd, "sweepchargedData");
                // With no rows nothing is written, and any file already made earlier that day is
                // left as it was.
                if (pdt.Rows.Count > 0)
                {
                    string line = Environment.NewLine + Environment.NewLine;
                    if (File.Exists(filePath))
                    {
                        // Deleting first means a rerun on the same day replaces the file instead
                        // of adding to it.
                        File.Delete(filePath);
                    }
                    var filedirectory = strdefaultpath;
                    Directory.CreateDirectory(filedirectory);
                    using (StreamWriter sw1 = File.CreateText(filePath))
                    {
                        int i;
                        for (i = 1; i <= pdt.Rows.Count; i++)
                        {
                            // Fields are separated by five spaces. The particular and the remarks
                            // are each followed by a space and the createddate, and the two added
                            // newlines plus WriteLine's own leave blank lines between records.
                            string Data = Convert.ToString(pdt.Rows[i - 1]["AccountNumber"]) + "     " + Convert.ToString(pdt.Rows[i - 1]["CurrencyCodeOfAccountNumber"]) + "     " + Convert.ToString(pdt.Rows[i - 1]["ServiceOutLet"]) + "     " + Convert.ToString(pdt.Rows[i - 1]["PartTranType"]) + "     " + Convert.ToString(pdt.Rows[i - 1]["TransactionAmount"]) + "     " + Convert.ToString(pdt.Rows[i - 1]["TransactionParticular"]) + " " + Convert.ToDateTime(pdt.Rows[i - 1]["createddate"]) + "     " + Convert.ToString(pdt.Rows[i - 1]["Remarks"]) + " " + Convert.ToDateTime(pdt.Rows[i - 1]["createddate"]) + line;
                            sw1.WriteLine(Data);
                        }
                        sw1.Close();
                    }
                }


            }
            catch (Exception ex)
            {
                logerrors("CommanCls", "CreateSweepChargeXlsx", ex);
                // The error is logged and then rethrown with its original stack, so callers still
                // see the failure.
                throw;

            }
        }

        /// <summary>
        /// Works like CreateSweepChargeXlsx, with its own procedure and file name, and writes into
        /// the same SweepChargesXlsx folder.
        /// </summary>
        public static void CreateSweepTransactionXlsx(int userId)
        {

            try
            {
                string strdefaultpath = HttpContext.Current.Server.MapPath("~/SweepChargesXlsx/");
                string filename = "TTUM_SweepTransaction_" + DateTime.Now.ToString("dd-MM-yyyy") + ".txt";
                string filePath = strdefaultpath + filename;
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = userId;
                cmd.Parameters.Add("v_date", OracleDbType.Varchar2).Value = (DateTime.Now).ToString("yyyy-MM-dd");
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable pdt = ClsOracleDataBase.GetDataTable("UDPGetSweepTransactionXlsData", cmd, "sweeptransactionData");
                if (pdt.Rows.Count > 0)
                {
                    string line = Environment.NewLine + Environment.NewLine;
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    var filedirectory = strdefaultpath;
                    Directory.CreateDirectory(filedirectory);
                    using (StreamWriter sw1 = File.CreateText(filePath))
                    {
                        int i;
                        for (i = 1; i <= pdt.Rows.Count; i++)
                        {
                            string Data = Convert.ToString(pdt.Rows[i - 1]["AccountNumber"]) + "     " + Convert.ToString(pdt.Rows[i - 1]["CurrencyCodeOfAccountNumber"]) + "     " + Convert.ToString(pdt.Rows[i - 1]["ServiceOutLet"]) + "     " + Convert.ToString(pdt.Rows[i - 1]["PartTranType"]) + "     " + Convert.ToString(pdt.Rows[i - 1]["TransactionAmount"]) + "     " + Convert.ToString(pdt.Rows[i - 1]["TransactionParticular"]) + " " + Convert.ToDateTime(pdt.Rows[i - 1]["createddate"]) + "     " + Convert.ToString(pdt.Rows[i - 1]["Remarks"]) + " " + Convert.ToDateTime(pdt.Rows[i - 1]["createddate"]) + line;
                            sw1.WriteLine(Data);
                        }
                        sw1.Close();
                    }
                }


            }
            catch (Exception ex)
            {
                logerrors("CommanCls", "CreateSweepTransactionXlsx", ex);
                throw;

            }
        }

        private static void Download_File(string FileName)
        {
            using (WebClient client = new WebClient())
            {
                Uri uri = new Uri(HttpContext.Current.Request.Url.AbsoluteUri.Replace(HttpContext.Current.Request.Url.PathAndQuery, string.Empty));
                // The download target is the Personal special folder of the account that runs the
                // server process.
                client.DownloadFile(uri + "SweepChargesXlsx/" + FileName, Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + FileName);
            }
        }

        public static void CreatePaymentChargeXlsx()
        {

            try
            {
                // Payment files go to their own folder, and the procedure gets only the date, with
                // no user id.
                string strdefaultpath = HttpContext.Current.Server.MapPath("~/PaymentChargesXlsx/");
                string filename = "TTUM_PaymentCharges_" + DateTime.Now.ToString("dd-MM-yyyy") + ".txt";
                string filePath = strdefaultpath + filename;
                OracleCommand cmd = new OracleCommand();

                cmd.Parameters.Add("v_date", OracleDbType.Varchar2).Value = (DateTime.Now).ToString("yyyy-MM-dd");
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable pdt = ClsOracleDataBase.GetDataTable("UDPGetPaymentChargedXlsData", cmd, "paymentchargedData");
                if (pdt.Rows.Count > 0)
                {
                    string line = Environment.NewLine + Environment.NewLine;
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    var filedirectory = strdefaultpath;
                    Directory.CreateDirectory(filedirectory);
                    using (StreamWriter sw1 = File.CreateText(filePath))
                    {
                        int i;
                        for (i = 1; i <= pdt.Rows.Count; i++)
                        {
                            string Data = Convert.ToString(pdt.Rows[i - 1]["AccountNumber"]) + "     " + Convert.ToString(pdt.Rows[i - 1]["CurrencyCodeOfAccountNumber"]) + "     " + Convert.ToString(pdt.Rows[i - 1]["ServiceOutLet"]) + "     " + Convert.ToString(pdt.Rows[i - 1]["PartTranType"]) + "     " + Convert.ToString(pdt.Rows[i - 1]["TransactionAmount"]) + "     " + Convert.ToString(pdt.Rows[i - 1]["TransactionParticular"]) + " " + Convert.ToDateTime(pdt.Rows[i - 1]["createddate"]) + "     " + Convert.ToString(pdt.Rows[i - 1]["Remarks"]) + " " + Convert.ToDateTime(pdt.Rows[i - 1]["createddate"]) + line;
                            sw1.WriteLine(Data);
                        }
                        sw1.Close();
                    }
                }


            }
            catch (Exception ex)
            {
                logerrors("CommanCls", "CreatePaymentChargeXlsx", ex);
                throw;

            }
        }

        public static List<ImpsDetails> IMPSGenMMID(List<Object> apiParams)
        {
            try
            {
                // Posts the parameters to the IMPSGenMMID route and expects a JSON array of
                // ImpsDetails in reply.
                string response = callLMSConnectApi("Funds/IMPSGenMMID", apiParams, null, "post");

                List<ImpsDetails> FeteDetails = new List<ImpsDetails>();
                FeteDetails = JsonConvert.DeserializeObject<List<ImpsDetails>>(response);

                return FeteDetails;
            }
            catch
            {
                // Any failure, whether in the call or in parsing, gives an empty list here. The
                // other wrappers let their exceptions reach the caller.
                return new List<ImpsDetails>();
            }
        }

        public static List<ImpsDetails> IMPSP2P(List<Object> apiParams)
        {
            // The list created on the next line is replaced by the deserialized result, so what
            // the caller gets is exactly what the JSON reply parses to.
            string response = callLMSConnectApi("Funds/IMPSP2PTransfer", apiParams, null, "post");

            List<ImpsDetails> FeteDetails = new List<ImpsDetails>();
            FeteDetails = JsonConvert.DeserializeObject<List<ImpsDetails>>(response);

            return FeteDetails;
        }
        public static List<ImpsDetails> IMPSP2A(List<Object> apiParams)
        {
            // Same pattern as IMPSP2P, but for the person-to-account route.
            string response = callLMSConnectApi("Funds/IMPSP2ATransfer", apiParams, null, "post");

            List<ImpsDetails> FeteDetails = new List<ImpsDetails>();
            FeteDetails = JsonConvert.DeserializeObject<List<ImpsDetails>>(response);

            return FeteDetails;
        }
        public static List<ImpsDetails> IMPSP2POnlyPosting(List<Object> apiParams)
        {
            // Posting-only call; IMPSP2AOnlyPosting uses this same route.
            string response = callLMSConnectApi("Funds/IMPSPosting", apiParams, null, "post");

            List<ImpsDetails> FeteDetails = new List<ImpsDetails>();
            FeteDetails = JsonConvert.DeserializeObject<List<ImpsDetails>>(response);

            return FeteDetails;
        }
        public static List<ImpsDetails> IMPSP2AOnlyPosting(List<Object> apiParams)
        {
            // Posts to the same IMPSPosting route as IMPSP2POnlyPosting, so the two differ only in
            // their callers.
            string response = callLMSConnectApi("Funds/IMPSPosting", apiParams, null, "post");

            List<ImpsDetails> FeteDetails = new List<ImpsDetails>();
            FeteDetails = JsonConvert.DeserializeObject<List<ImpsDetails>>(response);

            return FeteDetails;
        }


        public static List<RtgsDetails> RTGS(List<Object> apiParams)
        {
            // Deserializes into RtgsDetails. The reply must be a JSON array, or JsonConvert throws
            // to the caller.
            string response = callLMSConnectApi("Funds/RTGSFundTransfer", apiParams, null, "post");

            List<RtgsDetails> RtgsFeteDetails = new List<RtgsDetails>();
            RtgsFeteDetails = JsonConvert.DeserializeObject<List<RtgsDetails>>(response);

            return RtgsFeteDetails;
        }

        public static List<RtgsDetails> RTGSOnlyPosting(List<Object> apiParams)
        {
            // Posting-only RTGS route, with the same reply type as RTGS.
            string response = callLMSConnectApi("Funds/RTGSMessagePosting", apiParams, null, "post");

            List<RtgsDetails> RtgsFeteDetails = new List<RtgsDetails>();
            RtgsFeteDetails = JsonConvert.DeserializeObject<List<RtgsDetails>>(response);

            return RtgsFeteDetails;
        }

        public static List<NeftDetails> NEFT(List<Object> apiParams)
        {
            // Deserializes into NeftDetails, following the same pattern as the RTGS wrappers.
            string response = callLMSConnectApi("Funds/NEFTFundTransfer", apiParams, null, "post");

            List<NeftDetails> NeftFeteDetails = new List<NeftDetails>();
            NeftFeteDetails = JsonConvert.DeserializeObject<List<NeftDetails>>(response);

            return NeftFeteDetails;
        }
        public static List<NeftDetails> NEFTOnlyPosting(List<Object> apiParams)
        {
            // Posting-only NEFT route, with the same reply type as NEFT.
            string response = callLMSConnectApi("Funds/NEFTMessagePosting", apiParams, null, "post");

            List<NeftDetails> NeftFeteDetails = new List<NeftDetails>();
            NeftFeteDetails = JsonConvert.DeserializeObject<List<NeftDetails>>(response);

            return NeftFeteDetails;
        }

        public static TTUMOutput TTUMBulkPosting(object apiParams)
        {
            // The cast to dynamic makes the callLMSConnectApi overload get chosen at run time from
            // the actual parameter type. No method argument is passed here, unlike the other
            // wrappers.
            string response = callLMSConnectApi("Funds/InternalFundTransferTTUM", (dynamic)apiParams, null);
            TTUMOutput FeteDetails = new TTUMOutput();
            // The reply is a single JSON object, not an array, so it parses into one TTUMOutput.
            FeteDetails = JsonConvert.DeserializeObject<TTUMOutput>(response);
            return FeteDetails;
        }
        public static List<IFSCValidationStatus> ValidateNeftRtgs(List<Object> apiParams)
        {
            // Posts to the Account IFSC status route and parses a list of validation results.
            string response = callLMSConnectApi("Account/validateIFSCStatus", apiParams, null, "post");

            List<IFSCValidationStatus> FeteDetails = new List<IFSCValidationStatus>();
            FeteDetails = JsonConvert.DeserializeObject<List<IFSCValidationStatus>>(response);

            return FeteDetails;
        }

        public static List<FundTransferDetails> fundTransfer(List<object> apiParams)
        {
            // The mode is on only when the setting is exactly 'Y'. A missing key gives an empty
            // string through Convert.ToString, so the real transfer runs.
            if(Convert.ToString(ConfigurationManager.AppSettings["isDummyTransactionMode"]) =="Y")
            {
                // In this mode the request goes to fundTransferDummy and the connect API is not
                // called at all.
                return fundTransferDummy(apiParams);

            }

            string response = callLMSConnectApi("Funds/InternalFundTransfer", apiParams, null, "post");

            List<FundTransferDetails> FeteDetails = new List<FundTransferDetails>();
            FeteDetails = JsonConvert.DeserializeObject<List<FundTransferDetails>>(response);

            return FeteDetails;
        }
    }
}
