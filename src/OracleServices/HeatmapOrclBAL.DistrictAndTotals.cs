/*
 * Builds the figures for a dashboard heatmap by calling Oracle stored procedures and mapping their
 * rows into model objects: totals by transaction status, per-district utilization, limit, balance
 * and transaction counts, account and head-component lists, and utilized/balance pairs. Most
 * methods first decrypt their AES-encrypted string arguments with a fresh clsEncr and parse the
 * numeric ones. They then bind the values as input parameters next to an output ref cursor on a
 * new OracleCommand, and pass that command with a procedure name to
 * ClsOracleDataBase.GetDataTable. The methods share no fields, so they can be called in any order.
 * Progress is logged as numbered steps through CommanCls.informationLog, and failures inside each
 * try block go to CommanCls.logerrors before being rethrown.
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
    public partial class HeatmapOrclBAL
    {
        /// <summary>
        /// Returns one TotalTransactionStatusCount per row of the cursor, or an empty list when
        /// there are no rows. Userid and customerid must decrypt to numeric text that fits in
        /// Int32; otherwise Convert.ToInt32 throws and the catch logs and rethrows the exception.
        /// </summary>
        public List<TotalTransactionStatusCount> GetTotalTransactionStatusCount(string type, string Userid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetTotalTransactionStatusCount", "Paramater Declarations", "Step 2");
                clsEncr obj = new clsEncr();
                type = obj.DecryptStringAES(type);
                Userid = obj.DecryptStringAES(Userid);
                customerid = obj.DecryptStringAES(customerid);
                List<TotalTransactionStatusCount> totallist = new List<TotalTransactionStatusCount>();
                OracleCommand cmd = new OracleCommand();
                // Oracle binds by position unless BindByName is set on the command, so the order
                // of these Add calls must follow the procedure's parameter order. The order
                // differs between methods; for example, GetDistrictwiseUtilization adds v_type
                // before v_Userid.
                cmd.Parameters.Add("v_Userid", OracleDbType.Int32).Value = Convert.ToInt32(Userid);
                cmd.Parameters.Add("v_type", OracleDbType.Varchar2).Value = type;
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                // The procedure returns its rows through this output ref cursor, and GetDataTable
                // receives the cursor together with the procedure name.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetTotalTransactionStatusCount", "SP GETTRANSACTIONSTATUSCOUNT", "Step 3");

                DataTable dt = ClsOracleDataBase.GetDataTable("GETTRANSACTIONSTATUSCOUNT", cmd);
                foreach (DataRow dr in dt.Rows)
                {
                    TotalTransactionStatusCount totalList = new TotalTransactionStatusCount();

                    // Each count goes through ToString before Convert.ToInt32, so a null column
                    // becomes "" and throws FormatException. The district methods below avoid that
                    // case by mapping "" to 0.
                    totalList.tcount = Convert.ToInt32(dr["tcount"].ToString());
                    totalList.scount = Convert.ToInt32(dr["scount"].ToString());
                    totalList.fcount = Convert.ToInt32(dr["fcount"].ToString());
                    totalList.pcount = Convert.ToInt32(dr["pcount"].ToString());
                    totallist.Add(totalList);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetTotalTransactionStatusCount", "Get the list Total Transaction Status Count", "Step 4 End");
                return totallist;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetTotalTransactionStatusCount", ex);
                // Rethrowing after logging means the caller still sees the failure instead of
                // getting an empty list.
                throw ex;
            }


        }

        /// <summary>
        /// The three arguments arrive encrypted. Userid is parsed as Int64 here, while
        /// GetTotalTransactionStatusCount parses it as Int32.
        /// </summary>
        public List<districtutlization> GetDistrictwiseUtilization(string type, string Userid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetDistrictwiseUtilization", "Paramater Declarations", "Step 2");
                clsEncr obj = new clsEncr();
                type = obj.DecryptStringAES(type);
                Userid = obj.DecryptStringAES(Userid);
                customerid = obj.DecryptStringAES(customerid);
                DataTable dt;
                List<districtutlization> list = new List<districtutlization>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_type", OracleDbType.Varchar2).Value = type;
                cmd.Parameters.Add("v_Userid", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetDistrictwiseUtilization", "SP GETDISTRICTWISEUTILIZATION", "Step 3");

                dt = ClsOracleDataBase.GetDataTable("GETDISTRICTWISEUTILIZATION", cmd);
                foreach (DataRow dr in dt.Rows)
                {
                    districtutlization dslist = new districtutlization();

                    dslist.districtName = dr["districtName"].ToString();
                    // When the cell's text is empty, for example a null amount, the string "0" is
                    // converted and the result is 0.0. Otherwise the raw cell value is converted,
                    // so 12.5 stays 12.5. No scaling is applied here before the value is stored in
                    // transacamountinlac.
                    dslist.transacamountinlac = Convert.ToDouble(dr["transactamount"].ToString() == "" ? "0" : dr["transactamount"]);
                    list.Add(dslist);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetDistrictwiseUtilization", "Get the list district utlization", "Step 4 End");
                return list;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetDistrictwiseUtilization", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Same pattern as GetDistrictwiseUtilization but with no type argument. Both ids are
        /// parsed as Int64, and the result is one districtlimit per row.
        /// </summary>
        public List<districtlimit> GetDistrictwiseLimit(string Userid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetDistrictwiseLimit", "Paramater Declarations", "Step 2");
                clsEncr obj = new clsEncr();
                Userid = obj.DecryptStringAES(Userid);
                customerid = obj.DecryptStringAES(customerid);
                DataTable dt;
                List<districtlimit> list = new List<districtlimit>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_Userid", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                cmd.Parameters.Add("v_customerId", OracleDbType.Int64).Value = Convert.ToInt64(customerid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetDistrictwiseLimit", "SP GetDistrictwiseLimit", "Step 3");

                dt = ClsOracleDataBase.GetDataTable("GetDistrictwiseLimit", cmd);
                foreach (DataRow dr in dt.Rows)
                {
                    districtlimit nlist = new districtlimit();

                    nlist.districtName = dr["districtName"].ToString();
                    // The same empty-to-zero rule as in the utilization method: a blank
                    // transactamount becomes 0 rather than throwing.
                    nlist.transactamount = Convert.ToDouble(dr["transactamount"].ToString() == "" ? "0" : dr["transactamount"]);
                    list.Add(nlist);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetDistrictwiseLimit", "Get the list district limit", "Step 4 End");
                return list;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetDistrictwiseLimit", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Same shape as GetDistrictwiseLimit: it reads the same districtName and transactamount
        /// columns but calls GetDistrictwiseBalance and fills districtbalance objects.
        /// </summary>
        public List<districtbalance> GetDistrictwiseBalance(string Userid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetDistrictwiseBalance", "Paramater Declarations", "Step 2");
                clsEncr obj = new clsEncr();
                Userid = obj.DecryptStringAES(Userid);
                customerid = obj.DecryptStringAES(customerid);
                DataTable dt;
                List<districtbalance> list = new List<districtbalance>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_Userid", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                cmd.Parameters.Add("v_customerId", OracleDbType.Int64).Value = Convert.ToInt64(customerid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetDistrictwiseBalance", "SP GetDistrictwiseBalance", "Step 3");

                dt = ClsOracleDataBase.GetDataTable("GetDistrictwiseBalance", cmd);
                foreach (DataRow dr in dt.Rows)
                {
                    districtbalance nlist = new districtbalance();

                    nlist.districtName = dr["districtName"].ToString();
                    nlist.transactamount = Convert.ToDouble(dr["transactamount"].ToString() == "" ? "0" : dr["transactamount"]);
                    list.Add(nlist);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetDistrictwiseBalance", "Get the list district balance", "Step 4 End");
                return list;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetDistrictwiseBalance", ex);
                throw ex;
            }
        }

        /// <summary>
        /// statustype is not decrypted and is parsed straight to Int32, while type, Userid and
        /// customerid are decrypted first. A non-numeric statustype therefore throws
        /// FormatException before the procedure runs.
        /// </summary>
        public List<districttransaction> GetDistrictwiseTransactionCount(string statustype, string type, string Userid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetDistrictwiseTransactionCount", "Paramater Declarations", "Step 2");
                clsEncr obj = new clsEncr();
                type = obj.DecryptStringAES(type);
                Userid = obj.DecryptStringAES(Userid);
                customerid = obj.DecryptStringAES(customerid);
                DataTable dt;
                List<districttransaction> list = new List<districttransaction>();
                OracleCommand cmd = new OracleCommand();
                // v_statustype is bound first, ahead of v_type, v_Userid and v_customerId, to
                // match positional binding.
                cmd.Parameters.Add("v_statustype", OracleDbType.Int32).Value = Convert.ToInt32(statustype);
                cmd.Parameters.Add("v_type", OracleDbType.Varchar2).Value = type;
                cmd.Parameters.Add("v_Userid", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                cmd.Parameters.Add("v_customerId", OracleDbType.Int64).Value = Convert.ToInt64(customerid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetDistrictwiseTransactionCount", "SP GetDistrictwiseTransactionCount", "Step 3");

                dt = ClsOracleDataBase.GetDataTable("GetDistrictwiseTransactionCount", cmd);
                foreach (DataRow dr in dt.Rows)
                {
                    districttransaction ntrclist = new districttransaction();
                    ntrclist.districtName = dr["districtName"].ToString();
                    // The count column is read as a double, and a blank count becomes 0.
                    ntrclist.count = Convert.ToDouble(dr["count"].ToString() == "" ? "0" : dr["count"]);
                    list.Add(ntrclist);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetDistrictwiseTransactionCount", "Get the list district transaction", "Step 4 End");
                return list;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetDistrictwiseTransactionCount", ex);
                throw ex;
            }
        }


        /// <summary>
        /// Only Userid is decrypted. ULBName and Financialyear are bound exactly as received, and
        /// the rows are returned as dynamic objects rather than a typed model.
        /// </summary>
        public List<dynamic> GetTransactionCount(string Userid, string customerid, string Financialyear, string ProjectName, string ULBName)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetTransactionCount", "Paramater Declarations", "Step 2");
                DataTable dt;
                clsEncr obj = new clsEncr();
                Userid = obj.DecryptStringAES(Userid);
                List<dynamic> list = new List<dynamic>();

                OracleCommand cmd = new OracleCommand();

                cmd.Parameters.Add("v_Userid", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                cmd.Parameters.Add("v_ULBName", OracleDbType.Varchar2).Value = ULBName;
                cmd.Parameters.Add("v_Financialyear", OracleDbType.Varchar2).Value = Financialyear;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetTransactionCount", "SP GETDASHBOARDTransactionStatus", "Step 3");

                dt = ClsOracleDataBase.GetDataTable("GETDASHBOARDTransactionStatus", cmd);

                foreach (DataRow dr in dt.Rows)
                {
                    // An ExpandoObject creates its TransactionStatus and TransactionCount members
                    // on assignment. Each list entry therefore carries exactly those two members.
                    dynamic exp = new System.Dynamic.ExpandoObject();

                    exp.TransactionStatus = dr["TransactionStatus"].ToString();
                    // As in the district methods, an empty TransactionCount becomes 0.0 instead of
                    // throwing.
                    exp.TransactionCount = Convert.ToDouble(dr["TransactionCount"].ToString() == "" ? "0" : dr["TransactionCount"]);

                    list.Add(exp);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetTransactionCount", "Get the list get Transaction Count", "Step 4 End");
                return list;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetDistrictwiseTransactionCount", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns a single utilizationstatus built from the first cursor row. Userid and
        /// customerid are decrypted and parsed as Int32.
        /// </summary>
        public utilizationstatus GetUtilizationstatus(string Userid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetUtilizationstatus", "Paramater Declarations", "Step 2");
                clsEncr obj = new clsEncr();
                Userid = obj.DecryptStringAES(Userid);
                customerid = obj.DecryptStringAES(customerid);
                utilizationstatus list = new utilizationstatus();

                OracleCommand cmd = new OracleCommand();

                cmd.Parameters.Add("v_Userid", OracleDbType.Int32).Value = Convert.ToInt32(Userid);
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetUtilizationstatus", "SP GetTotalSchemeUtilizeDashboard", "Step 3");

                DataTable dt = ClsOracleDataBase.GetDataTable("GetTotalSchemeUtilizeDashboard", cmd);

                // With no rows, the method skips this block and returns a utilizationstatus with
                // default field values rather than failing. GetAcUtilization does not have this
                // check.
                if (dt.Rows.Count > 0)
                {
                    var totallimit = Convert.ToDouble(dt.Rows[0]["totallimit"]);
                    double utilization = Convert.ToDouble(dt.Rows[0]["utilization"]);

                    // The balance depends on the reported limit. For limit 500000 and utilization
                    // 120000, balance becomes 380000. When the procedure reports -1 as the limit,
                    // utilization is not subtracted. Instead, the cleared balance looked up for
                    // the row's account number becomes the balance.
                    if (totallimit == -1)
                    {
                        // The account number from row 0 is wrapped in a one-element list for
                        // checkUpdateBalance, and the clrBalAmt of the first returned entry is
                        // used.
                        totallimit = CommanCls.checkUpdateBalance(new List<string> { dt.Rows[0]["accountnumber"].ToString() }, true).FirstOrDefault().clrBalAmt;
                        list.balance = totallimit;
                    }
                    else
                    {
                        list.balance = totallimit - utilization;
                    }
                    // utilized is set from the procedure in both branches, including the -1 case,
                    // where it has no effect on balance.
                    list.utilized = utilization;

                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetUtilizationstatus", "Get the Object of utilization status", "Step 4 End");
                return list;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetUtilizationstatus", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Lists the accounts tied to the user and customer. Each entry has an account number, its
        /// isAssociated text and its account name.
        /// </summary>
        public List<accountnumberlist> GetAccountNumberList(string Userid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetAccountNumberList", "Paramater Declarations", "Step 2");
                clsEncr obj = new clsEncr();
                Userid = obj.DecryptStringAES(Userid);
                customerid = obj.DecryptStringAES(customerid);
                DataTable dt;
                List<accountnumberlist> actlist = new List<accountnumberlist>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_Userid", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetAccountNumberList", "SP GetAccountNumberListdashboard", "Step 3");

                dt = ClsOracleDataBase.GetDataTable("GetAccountNumberListdashboard", cmd);
                foreach (DataRow dr in dt.Rows)
                {
                    accountnumberlist list = new accountnumberlist();
                    // Account numbers are encrypted again before they leave, so the caller holds
                    // them in the same encrypted form that GetAcUtilization decrypts. An empty
                    // account number stays "" instead of being encrypted.
                    list.accountnumber = dr["accountnumber"].ToString() == "" ? "" : obj.EncryptStringAES(dr["accountnumber"].ToString());
                    list.isAssociated = dr["isAssociated"].ToString();
                    // The name is read from the upper-case ACCOUNTNAME column, while the other two
                    // columns are read in lower case.
                    list.accountname = dr["ACCOUNTNAME"].ToString();
                    actlist.Add(list);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetAccountNumberList", "Get the list account number list", "Step 4 End");
                return actlist;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetAccountNumberList", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Unlike the other methods, customerid is not decrypted. It is bound as Varchar2 exactly
        /// as received, and p_SchemeHeadId is fixed at 0.
        /// </summary>
        public List<headComponent> GetHeadComponentListForDashboard(string customerid)
        {
            DataTable dt;
            List<headComponent> list = new List<headComponent>();
            // The list and clsEncr are created before the try block, so a failure here is not
            // passed to logerrors.
            clsEncr obj = new clsEncr();

            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetHeadComponentListForDashboard", "Paramater Declarations", "Step 2");
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("p_SchemeHeadId", OracleDbType.Int32).Value = 0;

                cmd.Parameters.Add("p_customerid", OracleDbType.Varchar2).Value = customerid;
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetHeadComponentListForDashboard", "SP GETHEADCOMPLISTFORDASHBOARD", "Step 3");

                dt = ClsOracleDataBase.GetDataTable("GETHEADCOMPLISTFORDASHBOARD", cmd);
                foreach (DataRow dr in dt.Rows)
                {

                    headComponent headcom = new headComponent();
                    // Component ids are encrypted for the caller, and an empty id is kept as "".
                    // HEADCOMPONENT is copied as plain text.
                    headcom.LIMITHEADCOMPONENTID = dr["LIMITHEADCOMPONENTID"].ToString() == "" ? "" : obj.EncryptStringAES(dr["LIMITHEADCOMPONENTID"].ToString());
                    headcom.HEADCOMPONENT = dr["HEADCOMPONENT"].ToString();
                    list.Add(headcom);
                }

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetHeadComponentListForDashboard", ex);
                // A bare throw rethrows the caught exception with its original stack trace.
                throw;
            }
            // This closing log line sits after the try/catch, so it is reached only when no
            // exception was thrown.
            CommanCls.informationLog("HeatmapOrclBAL", "GetHeadComponentListForDashboard", "Get the list head Component", "Step 4 End");
            return list;
        }

        /// <summary>
        /// Per-account version of GetUtilizationstatus. customerid and accountnumber are decrypted;
        /// accountnumber is expected in the encrypted form that GetAccountNumberList returns.
        /// </summary>
        public utilizationstatus GetAcUtilization(string customerid, string accountnumber)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetAcUtilization", "Paramater Declarations", "Step 2");
                clsEncr obj = new clsEncr();
                customerid = obj.DecryptStringAES(customerid);
                accountnumber = obj.DecryptStringAES(accountnumber);
                utilizationstatus list = new utilizationstatus();

                OracleCommand cmd = new OracleCommand();

                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmd.Parameters.Add("v_accountNumber", OracleDbType.Varchar2).Value = accountnumber;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetAcUtilization", "SP GetAcwiseUtilizeDashboard", "Step 3");

                DataTable dt = ClsOracleDataBase.GetDataTable("GetAcwiseUtilizeDashboard", cmd);

                // Row 0 is read without checking the row count. An empty cursor therefore throws
                // IndexOutOfRangeException, which is logged and rethrown rather than returning
                // default values.
                var totallimit = Convert.ToDouble(dt.Rows[0]["totallimit"]);
                double utilization = Convert.ToDouble(dt.Rows[0]["utilization"]);

                // Same rule as GetUtilizationstatus: a reported limit of -1 takes the cleared
                // balance for the row's account; any other limit gives balance = limit −
                // utilization.
                if (totallimit == -1)
                {
                    totallimit = CommanCls.checkUpdateBalance(new List<string> { dt.Rows[0]["accountnumber"].ToString() }, true).FirstOrDefault().clrBalAmt;
                    list.balance = totallimit;
                }
                else
                {
                    list.balance = totallimit - utilization;
                }
                list.utilized = utilization;
                CommanCls.informationLog("HeatmapOrclBAL", "GetAcUtilization", "Get the list utilization status", "Step 4 End");
                return list;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetAcUtilization", ex);
                throw ex;
            }
        }
    }
}
