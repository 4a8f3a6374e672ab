/*
 * Serves dashboard figures for tribal accounts and per-state totals by running Oracle stored
 * procedures and mapping their rows into model lists. Each method decrypts its encrypted arguments
 * with clsEncr.DecryptStringAES and converts the id strings to numbers. It binds them with a
 * RefCursor output to a new OracleCommand, runs the procedure through ClsOracleDataBase and turns
 * every returned row into a model object. Empty column text becomes 0 or "", and two methods
 * re-encrypt text fields before returning them. The methods share no state, and most log failures
 * through CommanCls.logerrors before rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Web;
using LMSBankApi.DAL;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using LMSBankApi.Models;
using LMSBankApi.Services;

namespace LMSBankApi.OracleServices
{
    public partial class HeatmapOrclBAL
    {
        /// <summary>
        /// Builds a date-and-amount series for one tribal account, or for all of the customer's
        /// accounts, from the GetDailyTribalAccountWiseTransaction procedure. All four arguments
        /// arrive encrypted and are decrypted before binding. Each returned row fills only the date
        /// and amount of a new TribalTransStackedData.
        /// </summary>
        public List<TribalTransStackedData> GetDailyTribalAccountWiseTransaction(string type, string Userid, string customerid, string AccountNumber)
        {
            try
            {
                // The "Step" labels in these log calls mark progress through each method:
                // declarations, then the procedure call, then the finished list.
                CommanCls.informationLog("HeatmapOrclBAL", "GetDailyTribalAccountWiseTransaction", "Paramater Declarations", "Step 2");
                clsEncr _objclsEncr = new clsEncr();

                // Each argument is overwritten with its decrypted text. Userid and customerid must
                // decrypt to plain digits, or the Convert calls below throw a FormatException that
                // the catch block logs and rethrows.
                type = _objclsEncr.DecryptStringAES(type);
                Userid = _objclsEncr.DecryptStringAES(Userid);
                customerid = _objclsEncr.DecryptStringAES(customerid);
                AccountNumber = _objclsEncr.DecryptStringAES(AccountNumber);

                DataTable dt;
                List<TribalTransStackedData> lst = new List<TribalTransStackedData>();

                OracleCommand cmd = new OracleCommand();
                // The parameters follow the procedure's argument order. ODP.NET binds by position
                // unless BindByName is turned on, so reordering these lines alone would pass
                // values into the wrong procedure arguments.
                cmd.Parameters.Add("v_type", OracleDbType.Varchar2).Value = type;
                cmd.Parameters.Add("v_Userid", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                // customerid is bound as Int32 while Userid is Int64, so a customer id above
                // 2,147,483,647 throws an OverflowException here.
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                // An empty account number is replaced by the literal "ALL". For example, "" is
                // sent as "ALL", while "12345" is sent unchanged.
                cmd.Parameters.Add("v_AccountNumber", OracleDbType.Varchar2).Value = AccountNumber.ToString() == "" ? "ALL" : AccountNumber.ToString();
                // The output RefCursor carries the result set that GetDataTable returns as a
                // DataTable.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("HeatmapOrclBAL", "GetDailyTribalAccountWiseTransaction", "SP GetDailyTribalAccountWiseTransaction", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetDailyTribalAccountWiseTransaction", cmd, "");

                foreach (DataRow dr in dt.Rows)
                {
                    TribalTransStackedData _objTribalTransStackedData = new TribalTransStackedData();
                    // dateOrrMonth must convert to a DateTime; a DBNull there throws an
                    // InvalidCastException. The result is formatted day first, with a two-digit
                    // day and month joined by dashes.
                    _objTribalTransStackedData.date = Convert.ToDateTime(dr["dateOrrMonth"]).ToString("dd-MM-yyyy");
                    // DBNull.ToString() is "", so a null amount becomes the text "0" and then 0.0.
                    // Other values are parsed from their string form using the server's current
                    // culture.
                    _objTribalTransStackedData.amount = Convert.ToDouble(dr["amount"].ToString() == "" ? "0" : dr["amount"].ToString());

                    lst.Add(_objTribalTransStackedData);

                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetDailyTribalAccountWiseTransaction", "Get the list Tribal Trans Stacked Data", "Step 4 End");

                return lst;

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetDailyTribalAccountWiseTransaction", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Lists each tribal account of the customer with its number, name and balance, as returned
        /// by GetTribalAccountWiseBalance. All three values are encrypted with clsEncr before
        /// return, so callers receive ciphertext rather than plain text.
        /// </summary>
        public List<TribalTransStackedData> GetTribalAccountWiseBalance(string Userid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetTribalAccountWiseBalance", "Paramater Declarations", "Step 2");
                clsEncr _objclsEncr = new clsEncr();

                Userid = _objclsEncr.DecryptStringAES(Userid);
                customerid = _objclsEncr.DecryptStringAES(customerid);

                DataTable dt;
                List<TribalTransStackedData> lst = new List<TribalTransStackedData>();

                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_Userid", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("HeatmapOrclBAL", "GetTribalAccountWiseBalance", "SP GetTribalAccountWiseBalance", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetTribalAccountWiseBalance", cmd, "");

                foreach (DataRow dr in dt.Rows)
                {
                    TribalTransStackedData _objTribalTransStackedData = new TribalTransStackedData();
                    // Empty column text stays "" instead of being encrypted, so an empty field
                    // reaches the caller as "" rather than as ciphertext.
                    _objTribalTransStackedData.accountnumber = dr["accountnumber"].ToString() == "" ? "" : _objclsEncr.EncryptStringAES(dr["accountnumber"].ToString());
                    _objTribalTransStackedData.accountname = dr["accountname"].ToString() == "" ? "" : _objclsEncr.EncryptStringAES(dr["accountname"].ToString());
                    // The balance is kept as encrypted text on the model, unlike the numeric
                    // amount filled by the daily series method.
                    _objTribalTransStackedData.balance = dr["balance"].ToString() == "" ? "" : _objclsEncr.EncryptStringAES(dr["balance"].ToString());

                    lst.Add(_objTribalTransStackedData);

                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetTribalAccountWiseBalance", "Get the list Tribal Trans Stacked Data", "Step 4 End");

                return lst;

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetTribalAccountWiseBalance", ex);
                throw ex;
            }
        }


        /// <summary>
        /// Returns the rows of GetTribalTopTransaction as TransactionDetailsdashboard items.
        /// Account number, reference, IFSC, account name, transaction type and status are
        /// encrypted, the amount is a double, and the created date is formatted text.
        /// </summary>
        public List<TransactionDetailsdashboard> GetTribalTopTransaction(string Userid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetTribalTopTransaction", "Paramater Declarations", "Step 2");
                clsEncr _objclsEncr = new clsEncr();

                Userid = _objclsEncr.DecryptStringAES(Userid);
                customerid = _objclsEncr.DecryptStringAES(customerid);

                DataTable dt;
                List<TransactionDetailsdashboard> lst = new List<TransactionDetailsdashboard>();

                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_userId", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                // Here customerid is bound as Int64, unlike the Int32 binding in the balance and
                // daily methods, so this method accepts a wider range of ids.
                cmd.Parameters.Add("v_customerId", OracleDbType.Int64).Value = Convert.ToInt64(customerid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("HeatmapOrclBAL", "GetTribalTopTransaction", "SP GetTribalTopTransaction", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetTribalTopTransaction", cmd, "");

                foreach (DataRow dr in dt.Rows)
                {
                    TransactionDetailsdashboard _objTransactionDetailsdashboard = new TransactionDetailsdashboard();

                    _objTransactionDetailsdashboard.debitacctno = dr["debitacctno"].ToString() == "" ? "" : _objclsEncr.EncryptStringAES(dr["debitacctno"].ToString());
                    _objTransactionDetailsdashboard.refno = dr["refno"].ToString() == "" ? "" : _objclsEncr.EncryptStringAES(dr["refno"].ToString());
                    _objTransactionDetailsdashboard.txnamount = Convert.ToDouble(dr["txnamount"].ToString() == "" ? "0" : dr["txnamount"]);
                    _objTransactionDetailsdashboard.debitifsc = dr["debitifsc"].ToString() == "" ? "" : _objclsEncr.EncryptStringAES(dr["debitifsc"].ToString());
                    _objTransactionDetailsdashboard.debitaccname = dr["debitaccname"].ToString() == "" ? "" : _objclsEncr.EncryptStringAES(dr["debitaccname"].ToString());

                    // An empty date stays ""; any other date is formatted day first like the daily
                    // series. Unlike its neighbouring fields, the date is not encrypted.
                    _objTransactionDetailsdashboard.createddate = dr["createddate"].ToString() == "" ? "" : Convert.ToDateTime(dr["createddate"]).ToString("dd-MM-yyyy");
                    _objTransactionDetailsdashboard.trantype = dr["trantype"].ToString() == "" ? "" : _objclsEncr.EncryptStringAES(dr["trantype"].ToString());
                    _objTransactionDetailsdashboard.Status = dr["Status"].ToString() == "" ? "" : _objclsEncr.EncryptStringAES(dr["Status"].ToString());

                    lst.Add(_objTransactionDetailsdashboard);

                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetTribalTopTransaction", "Get the list Transaction Details dashboard", "Step 4 End");

                return lst;

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetTribalTopTransaction", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Maps each row of the GetStateWiseUtilization procedure (note the spelling, which differs
        /// from the method name) to a state name and a transaction amount.
        /// </summary>
        public List<districtutlization> GetStateUtilization(string Userid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetStateUtilization", "Paramater Declarations", "Step 2");
                clsEncr _objclsEncr = new clsEncr();

                Userid = _objclsEncr.DecryptStringAES(Userid);
                customerid = _objclsEncr.DecryptStringAES(customerid);

                DataTable dt;
                List<districtutlization> lst = new List<districtutlization>();

                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_Userid", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("HeatmapOrclBAL", "GetStateUtilization", "SP GetStateWiseUtilization", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetStateWiseUtilization", cmd, "");

                foreach (DataRow dr in dt.Rows)
                {
                    districtutlization _obdistrictutlization = new districtutlization();
                    // A null STATENAME becomes "", because DBNull.ToString() returns an empty
                    // string.
                    _obdistrictutlization.StateName = dr["STATENAME"].ToString();
                    // The code applies no scaling, so transacamountinlac holds whatever unit the
                    // procedure returns in transactamount. An empty value becomes 0.
                    _obdistrictutlization.transacamountinlac = Convert.ToDouble(dr["transactamount"].ToString() == "" ? "0" : dr["transactamount"]);

                    lst.Add(_obdistrictutlization);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetStateUtilization", "Get the list district utlization", "Step 4 End");

                return lst;

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetStateUtilization", ex);
                throw ex;
            }
        }


        /// <summary>
        /// Reads per-state limits from GetStatewiseLimit into districtlimit items. The state name
        /// goes into districtName and the LIMIT column into transactamount, so consumers find the
        /// limit under that property.
        /// </summary>
        public List<districtlimit> GetStatewiseLimit(string Userid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetStatewiseLimit", "Paramater Declarations", "Step 2");
                clsEncr _objclsEncr = new clsEncr();

                Userid = _objclsEncr.DecryptStringAES(Userid);
                customerid = _objclsEncr.DecryptStringAES(customerid);

                DataTable dt;
                List<districtlimit> lst = new List<districtlimit>();

                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_Userid", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("HeatmapOrclBAL", "GetStatewiseLimit", "SP GetStatewiseLimit", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetStatewiseLimit", cmd, "");

                foreach (DataRow dr in dt.Rows)
                {
                    districtlimit _obdistrictlimit = new districtlimit();
                    _obdistrictlimit.districtName = dr["STATENAME"].ToString();
                    // An empty LIMIT becomes 0. Otherwise the column object is converted to double
                    // directly.
                    _obdistrictlimit.transactamount = Convert.ToDouble(dr["LIMIT"].ToString() == "" ? "0" : dr["LIMIT"]);

                    lst.Add(_obdistrictlimit);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetStatewiseLimit", "Get the list district limit", "Step 4 End");

                return lst;

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetStatewiseLimit", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Reads per-state balances from GetStatewiseBalance into StateMap items, with the balance
        /// in Amount and 0 for an empty value.
        /// </summary>
        public List<StateMap> GetStatewiseBalance(string Userid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetStatewiseBalance", "Paramater Declarations", "Step 2");
                clsEncr _objclsEncr = new clsEncr();

                Userid = _objclsEncr.DecryptStringAES(Userid);
                customerid = _objclsEncr.DecryptStringAES(customerid);

                DataTable dt;
                List<StateMap> lst = new List<StateMap>();

                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_Userid", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("HeatmapOrclBAL", "GetStatewiseBalance", "SP GetStatewiseBalance", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetStatewiseBalance", cmd, "");

                foreach (DataRow dr in dt.Rows)
                {
                    StateMap _obdistrictwisebalcnce = new StateMap();
                    _obdistrictwisebalcnce.StateName = dr["STATENAME"].ToString();
                    _obdistrictwisebalcnce.Amount = Convert.ToDouble(dr["balance"].ToString() == "" ? "0" : dr["balance"]);

                    lst.Add(_obdistrictwisebalcnce);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetStatewiseBalance", "Get the list State Map", "Step 4 End");

                return lst;

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetStatewiseBalance", ex);
                throw ex;
            }
        }


        /// <summary>
        /// Returns transaction counts per state from GetStateWiseTranCount, filtered by statustype
        /// and type. type, Userid and customerid are decrypted first, but statustype is parsed as
        /// it arrives.
        /// </summary>
        public List<districttransaction> GetStateWiseTranCount(string statustype, string type, string Userid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetStateWiseTranCount", "Paramater Declarations", "Step 2");
                clsEncr _objclsEncr = new clsEncr();

                type = _objclsEncr.DecryptStringAES(type);
                Userid = _objclsEncr.DecryptStringAES(Userid);
                customerid = _objclsEncr.DecryptStringAES(customerid);

                DataTable dt;
                List<districttransaction> lst = new List<districttransaction>();

                OracleCommand cmd = new OracleCommand();
                // statustype must be plain digits; for example "2" binds as 2, while encrypted
                // text throws a FormatException.
                cmd.Parameters.Add("p_statustype", OracleDbType.Int32).Value = Convert.ToInt32(statustype);
                cmd.Parameters.Add("p_type", OracleDbType.Varchar2).Value = type;
                cmd.Parameters.Add("p_userid", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                cmd.Parameters.Add("p_custid", OracleDbType.Int64).Value = Convert.ToInt64(customerid);
                // This procedure's arguments use the p_ prefix, so its parameter names differ from
                // those of the v_ procedures above.
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("HeatmapOrclBAL", "GetStateWiseTranCount", "SP GetStateWiseTranCount", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetStateWiseTranCount", cmd, "");

                foreach (DataRow dr in dt.Rows)
                {
                    districttransaction _objdistricttransaction = new districttransaction();
                    _objdistricttransaction.StateName = dr["StateName"].ToString();
                    // The count is stored as a double, with an empty value giving 0.
                    _objdistricttransaction.count = dr["count"].ToString() == "" ? 0 : Convert.ToDouble(dr["count"].ToString());

                    lst.Add(_objdistricttransaction);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetStateWiseTranCount", "Get the list district transaction", "Step 4 End");

                return lst;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetStateWiseTranCount", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Reads, for each state, three counts (scount, fcount and pcount) from one row of
        /// GetStackedTranCount into a transstackeddata item.
        /// </summary>
        public List<transstackeddata> GetStackedTranCount(string type, string Userid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetStackedTranCount", "Paramater Declarations", "Step 2");
                clsEncr _objclsEncr = new clsEncr();

                type = _objclsEncr.DecryptStringAES(type);
                Userid = _objclsEncr.DecryptStringAES(Userid);
                customerid = _objclsEncr.DecryptStringAES(customerid);

                DataTable dt;
                List<transstackeddata> lst = new List<transstackeddata>();

                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("p_type", OracleDbType.Varchar2).Value = type;
                cmd.Parameters.Add("p_userid", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                // customerid is bound as Int32 here, so the same overflow limit applies as in the
                // daily series method.
                cmd.Parameters.Add("p_custid", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("HeatmapOrclBAL", "GetStackedTranCount", "SP GetStackedTranCount", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetStackedTranCount", cmd, "");

                foreach (DataRow dr in dt.Rows)
                {
                    transstackeddata _objtranstackedData = new transstackeddata();
                    _objtranstackedData.StateName = dr["STATENAME"].ToString();
                    // Counts are parsed with Convert.ToInt32 from their text, so a value with a
                    // fractional part, such as "1.5", throws a FormatException. An empty value
                    // gives 0.
                    _objtranstackedData.scount = dr["scount"].ToString() == "" ? 0 : Convert.ToInt32(dr["scount"].ToString());
                    _objtranstackedData.fcount = dr["fcount"].ToString() == "" ? 0 : Convert.ToInt32(dr["fcount"].ToString());
                    _objtranstackedData.pcount = dr["pcount"].ToString() == "" ? 0 : Convert.ToInt32(dr["pcount"].ToString());


                    lst.Add(_objtranstackedData);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetStackedTranCount", "Get the list trans stacked data", "Step 4 End");

                return lst;
            }
            catch (Exception ex)
            {
                // This catch block rethrows without the CommanCls.logerrors call used by most
                // other methods, so failures here are not written by that logger.
                throw ex;
            }
        }

        /// <summary>
        /// Returns utilization, balance and limit per state from GetStateWiseDetails as doubles on
        /// districtwisedetails items. Each empty value becomes 0, and customerid is bound as Int64.
        /// </summary>
        public List<districtwisedetails> GetStatewiseDetails(string Userid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetStatewiseDetails", "Paramater Declarations", "Step 2");
                clsEncr _objclsEncr = new clsEncr();

                Userid = _objclsEncr.DecryptStringAES(Userid);
                customerid = _objclsEncr.DecryptStringAES(customerid);

                DataTable dt;
                List<districtwisedetails> lst = new List<districtwisedetails>();

                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("p_userid", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                cmd.Parameters.Add("p_custid", OracleDbType.Int64).Value = Convert.ToInt64(customerid);
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("HeatmapOrclBAL", "GetStatewiseDetails", "SP GetStateWiseDetails", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetStateWiseDetails", cmd, "");

                foreach (DataRow dr in dt.Rows)
                {
                    districtwisedetails _objdistrictwisedetails = new districtwisedetails();
                    _objdistrictwisedetails.StateName = dr["StateName"].ToString();
                    _objdistrictwisedetails.utilizedamount = dr["utilization"].ToString() == "" ? 0 : Convert.ToDouble(dr["utilization"].ToString());
                    _objdistrictwisedetails.balanceamount = dr["balance"].ToString() == "" ? 0 : Convert.ToDouble(dr["balance"].ToString());
                    _objdistrictwisedetails.limit= dr["limit"].ToString() == "" ? 0 : Convert.ToDouble(dr["limit"].ToString());


                    lst.Add(_objdistrictwisedetails);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetStatewiseDetails", "Get the list district wise details ", "Step 4 End");

                return lst;
            }
            catch (Exception ex)
            {
                // As in GetStackedTranCount, the exception is rethrown without a logerrors call.
                throw ex;
            }
        }

        /// <summary>
        /// Builds a fund status list from the six result sets of GetFundUtilizationStatus. Tables
        /// 0, 1 and 2 supply the allocated, utilized and balance rows. Each table is paired with
        /// the first row of table 3, 4 or 5 respectively, whose ALLOCATIONLIMIT fills
        /// AdminExpPayment.
        /// </summary>
        public List<fundAllocationUtlization> GetFundUtilizationStatus(string Userid, string customerid, string Financialyear, string ProjectName, string ULBName)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetFundUtilizationStatus", "Paramater Declarations", "Step 2");
                clsEncr _objclsEncr = new clsEncr();

                Userid = _objclsEncr.DecryptStringAES(Userid);
                customerid = _objclsEncr.DecryptStringAES(customerid);
                // Only ProjectName is checked for null before decryption; a null value is bound as
                // is. Financialyear and ULBName are bound exactly as received, without decryption.
                ProjectName = ProjectName != null ? _objclsEncr.DecryptStringAES(ProjectName) : ProjectName;

                DataSet dt;
                List<fundAllocationUtlization> lst = new List<fundAllocationUtlization>();

                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                cmd.Parameters.Add("v_FinancialYear", OracleDbType.Varchar2).Value = Financialyear;
                cmd.Parameters.Add("v_ProjectName", OracleDbType.Varchar2).Value = ProjectName;
                cmd.Parameters.Add("v_ULBName", OracleDbType.Varchar2).Value = ULBName;
                // Six output cursors are declared. The loops below read Tables[0] to [5] in this
                // declaration order, so adding or reordering cursors shifts which table each loop
                // reads.
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor3", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor4", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor5", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor6", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("HeatmapOrclBAL", "GetFundUtilizationStatus", "SP GetFundUtilizationStatus", "Step 3");
                // GetDataSet is used instead of GetDataTable because this procedure returns
                // several cursors rather than one.
                dt = ClsOracleDataBase.GetDataSet("GetFundUtilizationStatus", cmd);

                foreach (DataRow dr in dt.Tables[0].Rows)
                {
                    // Rows with an empty ALLOCATIONLIMIT are skipped entirely, so the list can
                    // hold fewer items than the tables have rows.
                    if (dr["ALLOCATIONLIMIT"].ToString() != "")
                    {
                        fundAllocationUtlization _objfundAllocationUtlization = new fundAllocationUtlization();
                        // The label comes from the Allocated column; the utilized and balance
                        // loops read the Utilized and Balance columns instead.
                        _objfundAllocationUtlization.FundAllocationDetail = dr["Allocated"].ToString();
                        // Only rows with non-empty text reach this line. A value made of a single
                        // space becomes 0, and any other text is parsed as a double.
                        _objfundAllocationUtlization.ProjectPayment = dr["ALLOCATIONLIMIT"].ToString() != " " ? Convert.ToDouble(dr["ALLOCATIONLIMIT"].ToString()) : 0;
                        // Every allocated item gets the same AdminExpPayment, taken from the first
                        // row of Tables[3]. For example, limits 500 and 300 in table 0, with 50 in
                        // the first row of table 3, give two items: 500/50 and 300/50. If table 3
                        // has no rows, Rows[0] throws an IndexOutOfRangeException, which is logged
                        // and rethrown.
                        _objfundAllocationUtlization.AdminExpPayment = dt.Tables[3].Rows[0]["ALLOCATIONLIMIT"].ToString() != "" ? Convert.ToDouble(dt.Tables[3].Rows[0]["ALLOCATIONLIMIT"].ToString()) : 0;
                        lst.Add(_objfundAllocationUtlization);
                    }
                }
                // Utilized rows follow the same rule, with their AdminExpPayment taken from the
                // first row of Tables[4].
                foreach (DataRow dr in dt.Tables[1].Rows)
                {
                    if (dr["ALLOCATIONLIMIT"].ToString() != "")
                    {
                        fundAllocationUtlization _objfundAllocationUtlization = new fundAllocationUtlization();
                        _objfundAllocationUtlization.FundAllocationDetail = dr["Utilized"].ToString();
                        _objfundAllocationUtlization.ProjectPayment = dr["ALLOCATIONLIMIT"].ToString() != "" ? Convert.ToDouble(dr["ALLOCATIONLIMIT"].ToString()) : 0;
                        _objfundAllocationUtlization.AdminExpPayment = dt.Tables[4].Rows[0]["ALLOCATIONLIMIT"].ToString() != "" ? Convert.ToDouble(dt.Tables[4].Rows[0]["ALLOCATIONLIMIT"].ToString()) : 0;
                        lst.Add(_objfundAllocationUtlization);
                    }
                }
                // Balance rows follow the same rule, with their AdminExpPayment taken from the
                // first row of Tables[5].
                foreach (DataRow dr in dt.Tables[2].Rows)
                {
                    if (dr["ALLOCATIONLIMIT"].ToString() != "")
                    {
                        fundAllocationUtlization _objfundAllocationUtlization = new fundAllocationUtlization();
                        _objfundAllocationUtlization.FundAllocationDetail = dr["Balance"].ToString();
                        _objfundAllocationUtlization.ProjectPayment = dr["ALLOCATIONLIMIT"].ToString() != "" ? Convert.ToDouble(dr["ALLOCATIONLIMIT"].ToString()) : 0;
                        _objfundAllocationUtlization.AdminExpPayment = dt.Tables[5].Rows[0]["ALLOCATIONLIMIT"].ToString() != "" ? Convert.ToDouble(dt.Tables[5].Rows[0]["ALLOCATIONLIMIT"].ToString()) : 0;
                        lst.Add(_objfundAllocationUtlization);
                    }
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetFundUtilizationStatus", "Get the list fund Allocation Utlization", "Step 4 End");

                // The list holds all allocated items first, then the utilized items, then the
                // balance items, each group in its table's row order.
                return lst;

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetFundUtilizationStatus", ex);
                throw ex;
            }
        }
    }
}
