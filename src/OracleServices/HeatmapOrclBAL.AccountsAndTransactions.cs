/*
 * Serves dashboard data for accounts, heads, districts and transactions, each method on its own.
 * Every method follows the same path: it turns the AES-encrypted string arguments back into plain
 * values with clsEncr, binds them to an OracleCommand ending in an output ref cursor, and runs a
 * named stored procedure through ClsOracleDataBase. It then maps each result row into a model
 * object. Account numbers and head components are AES-encrypted again before they leave, so
 * callers only ever handle ciphertext for them. The methods share no state, since each builds its
 * own clsEncr and command, and every failure is rethrown to the caller.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Mail;
using System.Web;

namespace LMSBankApi.OracleServices
{
    public partial class HeatmapOrclBAL
    {

       
        /// <summary>
        /// Returns the limit and utilization of one head component on one account, taken from the
        /// first row of GetHeadWiseAcUtilizeDashboard. GetHeadWiseAcUtilizationDetails calls the
        /// same procedure but maps every row. All three arguments arrive encrypted.
        /// </summary>
        public utilizationstatus GetHeadWiseAcUtilization(string customerid, string accountnumber, string headComponent)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetHeadWiseAcUtilization", "Paramater Declarations", "Step 2");
                clsEncr enobj = new clsEncr();
                // Each argument is decrypted before use, so callers must pass values produced by
                // the matching EncryptStringAES.
                customerid = enobj.DecryptStringAES(customerid);
                accountnumber = enobj.DecryptStringAES(accountnumber);
                headComponent = enobj.DecryptStringAES(headComponent);
                utilizationstatus util = new utilizationstatus();

                OracleCommand cmdlist = new OracleCommand();
                // The decrypted customer id must parse as a whole number in Int32 range; otherwise
                // Convert.ToInt32 throws FormatException or OverflowException, which the catch
                // logs and rethrows. This command leaves BindByName at the ODP.NET default of
                // positional binding, so the Add order has to match the procedure's parameter
                // order.
                cmdlist.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmdlist.Parameters.Add("v_accountNumber", OracleDbType.Varchar2).Value = accountnumber;
                cmdlist.Parameters.Add("v_headComponent", OracleDbType.Varchar2).Value = headComponent;
                // The output ref cursor is added last, in the slot after the inputs, and
                // GetDataTable reads the procedure's result set from it.
                cmdlist.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetHeadWiseAcUtilization", "SP GetHeadWiseAcUtilizeDashboard", "Step 3");
                DataTable getlist = ClsOracleDataBase.GetDataTable("GetHeadWiseAcUtilizeDashboard", cmdlist);

                // With no rows, util is returned as freshly constructed and its balance and
                // utilized are left unset.
                if (getlist.Rows.Count > 0)
                {
                    double limit = getlist.Rows[0]["COMPONENTAMOUNT"].ToString() == "" ? 0: Convert.ToDouble(getlist.Rows[0]["COMPONENTAMOUNT"]);
                    double utilized = getlist.Rows[0]["UtilizedAmount"].ToString()== "" ? 0 : Convert.ToDouble(getlist.Rows[0]["UtilizedAmount"]);
                    // Balance is computed here rather than read from the procedure. For example, a
                    // limit of 50000 and utilized 12000 give a balance of 38000, and an empty
                    // limit with utilized 12000 gives -12000.
                    util.balance = limit - utilized;
                    util.utilized = utilized;
                }

                CommanCls.informationLog("HeatmapOrclBAL", "GetHeadWiseAcUtilization", "Get the list utilization status", "Step 4 End");
                return util;
            }
            catch (Exception e)
            {
                // Writes the exception to the error log before rethrowing it to the caller.
                CommanCls.logerrors("HeatmapOrclBAL", "GetHeadWiseAcUtilization", e);
                throw e;
            }
        }

        /// <summary>
        /// Lists every account row that GetAccountwiseDetailsDashBoard returns for a user and
        /// customer. Limit, utilized and balance all come straight from the procedure.
        /// </summary>
        public List<accountwisedetails> GetAccountwiseDetails(string Userid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetAccountwiseDetails", "Paramater Declarations", "Step 2");
                clsEncr enobj = new clsEncr();
                Userid = enobj.DecryptStringAES(Userid);
                customerid = enobj.DecryptStringAES(customerid);
                List<accountwisedetails> list = new List<accountwisedetails>();
                OracleCommand cmdlist = new OracleCommand();
                // Both ids are bound as Int64 here, so decrypted values beyond Int32 range are
                // accepted.
                cmdlist.Parameters.Add("v_Userid", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                cmdlist.Parameters.Add("v_customerId", OracleDbType.Int64).Value = Convert.ToInt64(customerid);
                cmdlist.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetAccountwiseDetails", "SP GetAccountwiseDetailsDashBoard", "Step 3");
                DataTable getlist = ClsOracleDataBase.GetDataTable("GetAccountwiseDetailsDashBoard", cmdlist);

                // Each row becomes one accountwisedetails, in the order the cursor returns them;
                // an empty cursor gives an empty list.
                foreach (DataRow dr in getlist.Rows)
                {
                    accountwisedetails obj = new accountwisedetails();
                    // An empty account number stays empty rather than being encrypted, and any
                    // other value is returned as ciphertext.
                    obj.accountnumber = dr["accountnumber"].ToString() == "" ? "" : enobj.EncryptStringAES(dr["accountnumber"].ToString());
                    obj.utilizedamount = Convert.ToDouble(dr["utilizedamount"].ToString() == "" ? "0" : dr["utilizedamount"]);
                    obj.balanceamount = Convert.ToDouble(dr["balanceamount"].ToString() == "" ? "0" : dr["balanceamount"]);
                    obj.limit = Convert.ToDouble(dr["limit"].ToString() == "" ? "0" : dr["limit"]);
                    obj.accountname = dr["accountname"].ToString();
                    list.Add(obj);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetAccountwiseDetails", "Get the listaccount wise details", "Step 4 End");
                return list;
            }
            catch (Exception e)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetAccountwiseDetails", e);
                throw e;
            }
        }

        /// <summary>
        /// Maps every head-component row for an account from the same procedure
        /// GetHeadWiseAcUtilization reads. Each row's balance is derived from its limit minus its
        /// utilized amount.
        /// </summary>
        public List<accountwisedetails> GetHeadWiseAcUtilizationDetails(string customerid, string accountnumber, string headComponent)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetHeadWiseAcUtilizationDetails", "Paramater Declarations", "Step 2");
                clsEncr enobj = new clsEncr();
                accountnumber = enobj.DecryptStringAES(accountnumber);
                customerid = enobj.DecryptStringAES(customerid);
                headComponent = enobj.DecryptStringAES(headComponent);
                
                List<accountwisedetails> list = new List<accountwisedetails>();
                OracleCommand cmdlist = new OracleCommand();
                cmdlist.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmdlist.Parameters.Add("v_accountNumber", OracleDbType.Varchar2).Value = accountnumber;
                cmdlist.Parameters.Add("v_headComponent", OracleDbType.Varchar2).Value = headComponent;
                cmdlist.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetHeadWiseAcUtilizationDetails", "SP GetHeadWiseAcUtilizeDashboard", "Step 3");
                // The parameters match those bound in GetHeadWiseAcUtilization in both order and
                // types, because both methods call the same procedure.
                DataTable getlist = ClsOracleDataBase.GetDataTable("GetHeadWiseAcUtilizeDashboard", cmdlist);
                

                foreach (DataRow dr in getlist.Rows)
                {
                    accountwisedetails obj = new accountwisedetails();
                    // Empty amounts are read as 0 here, just as in the single-row method.
                    double limit = Convert.ToDouble(dr["COMPONENTAMOUNT"].ToString() == "" ? "0" : dr["COMPONENTAMOUNT"]);
                    double utilized = Convert.ToDouble(dr["UtilizedAmount"].ToString() == "" ? "0" : dr["UtilizedAmount"]);
                    obj.accountnumber = dr["accountnumber"].ToString() == "" ? "" : enobj.EncryptStringAES(dr["accountnumber"].ToString());
                    obj.accountname = dr["accountname"].ToString();
                    // The head component is encrypted so a caller can pass it back as the
                    // encrypted headComponent argument of GetHeadWiseAcUtilization.
                    obj.headComponent = dr["HEADCOMPONENT"].ToString() == "" ? "" : enobj.EncryptStringAES(dr["HEADCOMPONENT"].ToString());
                    obj.limit = Convert.ToDouble(dr["COMPONENTAMOUNT"].ToString() == "" ? "0" : dr["COMPONENTAMOUNT"]);
                    obj.utilizedamount = Convert.ToDouble(dr["UtilizedAmount"].ToString() == "" ? "0" : dr["UtilizedAmount"]);
                    // Balance is derived, not read; for example, a limit of 200000 and utilized
                    // 150000 store 50000.
                    obj.balanceamount = limit - utilized;
                    list.Add(obj);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetHeadWiseAcUtilizationDetails", "Get the list account wise details", "Step 4 End");
                return list;
            }
            catch (Exception e)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetHeadWiseAcUtilizationDetails", e);
                throw e;
            }
        }

        /// <summary>
        /// Returns per-district counts from GETTRANSACTIONSTATUSCOUNTDASHBOARD, one
        /// transstackeddata per row, filtered by the decrypted type, user and customer.
        /// </summary>
        public List<transstackeddata> GetTransactionStackedData(string type, string Userid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetTransactionStackedData", "Paramater Declarations", "Step 2");
                clsEncr enobj = new clsEncr();
                type = enobj.DecryptStringAES(type);
                Userid = enobj.DecryptStringAES(Userid);
                customerid = enobj.DecryptStringAES(customerid);
                List<transstackeddata> datalist = new List<transstackeddata>();
                OracleCommand cmdlist = new OracleCommand();
                cmdlist.Parameters.Add("v_type", OracleDbType.Varchar2).Value = type;
                cmdlist.Parameters.Add("v_Userid", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                // Customer id is bound as Int32 here while the user id is Int64, so a customer id
                // outside Int32 range throws OverflowException.
                cmdlist.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmdlist.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;


                CommanCls.informationLog("HeatmapOrclBAL", "GetTransactionStackedData", "SP GETTRANSACTIONSTATUSCOUNTDASHBOARD", "Step 3");
                DataTable getlist = ClsOracleDataBase.GetDataTable("GETTRANSACTIONSTATUSCOUNTDASHBOARD", cmdlist);
                foreach (DataRow dr in getlist.Rows)
                {
                    transstackeddata obj = new transstackeddata();
                    obj.districtName = dr["districtName"].ToString();
                    // The count columns have no empty check, so a DBNull count becomes "" and
                    // Convert.ToInt32 throws FormatException, which ends the whole call.
                    obj.scount = Convert.ToInt32(dr["scount"].ToString());
                    obj.fcount = Convert.ToInt32(dr["fcount"].ToString());
                    
                    obj.pcount = Convert.ToInt32(dr["pcount"].ToString());
                    datalist.Add(obj);
                }

                CommanCls.informationLog("HeatmapOrclBAL", "GetTransactionStackedData", "Get the list trans stacked data", "Step 4 End");
                return datalist;
            }
            catch (Exception e)
            {
                // Rethrows without writing to the error log first.
                throw e;
            }
        }

        /// <summary>
        /// Lists district totals from GetDistrictWiseDetailsDashboard, with limit, utilization and
        /// balance taken as the procedure computes them.
        /// </summary>
        public List<districtwisedetails> GetDistrictWiseDetailsDashBoard(string Userid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetDistrictWiseDetailsDashBoard", "Paramater Declarations", "Step 2");
                clsEncr enobj = new clsEncr();
                Userid = enobj.DecryptStringAES(Userid);
                customerid = enobj.DecryptStringAES(customerid);
                List<districtwisedetails> list = new List<districtwisedetails>();
                OracleCommand cmdlist = new OracleCommand();
                cmdlist.Parameters.Add("v_userId", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                cmdlist.Parameters.Add("v_customerId", OracleDbType.Int64).Value = Convert.ToInt64(customerid);
                cmdlist.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetDistrictWiseDetailsDashBoard", "SP GetDistrictWiseDetailsDashboard", "Step 3");
                DataTable getlist = ClsOracleDataBase.GetDataTable("GetDistrictWiseDetailsDashboard", cmdlist);
                foreach (DataRow dr in getlist.Rows)
                {
                    districtwisedetails obj = new districtwisedetails();
                    obj.districtName = dr["districtName"].ToString();
                    // The procedure's utilization and balance columns fill utilizedamount and
                    // balanceamount, and nulls become 0.
                    obj.utilizedamount = Convert.ToDouble(dr["utilization"].ToString()== "" ? "0" : dr["utilization"]);
                    obj.balanceamount = Convert.ToDouble(dr["balance"].ToString()== "" ? "0" : dr["balance"]); 
                    obj.limit= Convert.ToDouble(dr["limit"].ToString()== "" ? "0" : dr["limit"]);
                    list.Add(obj);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetDistrictWiseDetailsDashBoard", "Get the list district wise details", "Step 4 End");
                return list;
            }
            catch (Exception e)
            {
                // Rethrows without writing to the error log first.
                throw e;
            }
        }

        /// <summary>
        /// Lists each account's utilization for the decrypted duration type, as computed by
        /// getAcWiseUtilizebyDuration.
        /// </summary>
        public List<acutilize> getAcWiseUtilizebyDuration(string type, string Userid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "getAcWiseUtilizebyDuration", "Paramater Declarations", "Step 2");
                clsEncr enobj = new clsEncr();
                type = enobj.DecryptStringAES(type);
                Userid = enobj.DecryptStringAES(Userid);
                customerid = enobj.DecryptStringAES(customerid);
                List<acutilize> list = new List<acutilize>();
                OracleCommand cmdlist = new OracleCommand();
                cmdlist.Parameters.Add("v_type", OracleDbType.Varchar2).Value = type;
                // The customer id is added before the user id here, unlike the neighbouring
                // methods, and positional binding makes this order part of the call.
                cmdlist.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmdlist.Parameters.Add("v_Userid", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                cmdlist.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "getAcWiseUtilizebyDuration", "SP getAcWiseUtilizebyDuration", "Step 3");
                DataTable getlist = ClsOracleDataBase.GetDataTable("getAcWiseUtilizebyDuration", cmdlist);
                foreach (DataRow dr in getlist.Rows)
                {
                    acutilize obj = new acutilize();
                    // The account number is encrypted for the caller, while the account name is
                    // passed through as plain text.
                    obj.accountnumber = dr["accountnumber"].ToString() == "" ? "" : enobj.EncryptStringAES(dr["accountnumber"].ToString());
                    obj.utilization = Convert.ToDouble(dr["utilization"].ToString() == "" ? "0" : dr["utilization"]);
                    obj.accountname = dr["accountname"].ToString();
                    list.Add(obj);

                }
                CommanCls.informationLog("HeatmapOrclBAL", "getAcWiseUtilizebyDuration", "Get the list account number utilize", "Step 4 End");
                return list;
            }
            catch (Exception e)
            {
                // Rethrows without writing to the error log first.
                throw e;
            }
        }

        /// <summary>
        /// Lists transaction rows from GETTRANSACTIONDETAILSDASHBOARD for a user and customer. Each
        /// row carries debit and credit sides, an amount, a status and a formatted creation date.
        /// </summary>
        public List<TransactionDetailsdashboard> GetTransactionDetailsdashboard(string Userid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetTransactionDetailsdashboard", "Paramater Declarations", "Step 2");
                clsEncr enobj = new clsEncr();
                Userid = enobj.DecryptStringAES(Userid);
                customerid = enobj.DecryptStringAES(customerid);
                List<TransactionDetailsdashboard> list = new List<TransactionDetailsdashboard>();
                OracleCommand cmdlist = new OracleCommand();
                cmdlist.Parameters.Add("v_userId", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                cmdlist.Parameters.Add("v_customerId", OracleDbType.Int64).Value = Convert.ToInt64(customerid);
                cmdlist.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;


                CommanCls.informationLog("HeatmapOrclBAL", "GetTransactionDetailsdashboard", "SP GETTRANSACTIONDETAILSDASHBOARD", "Step 3");
                DataTable getlist = ClsOracleDataBase.GetDataTable("GETTRANSACTIONDETAILSDASHBOARD", cmdlist);
                foreach (DataRow dr in getlist.Rows)
                {
                    TransactionDetailsdashboard obj = new TransactionDetailsdashboard();
                    // Both the debit and the credit account numbers are encrypted, while IFSC
                    // codes, names, reference and status stay as plain text.
                    obj.debitacctno = dr["debitacctno"].ToString() == "" ? "" : enobj.EncryptStringAES(dr["debitacctno"].ToString());
                    obj.creditacctno = dr["creditacctno"].ToString() == "" ? "" : enobj.EncryptStringAES(dr["creditacctno"].ToString());
                    obj.refno = dr["refno"].ToString();
                    obj.txnamount = Convert.ToDouble(dr["txnamount"].ToString() == "" ? "0" : dr["txnamount"]);
                    obj.debitifsc = dr["debitifsc"].ToString();
                    obj.creditifsc = dr["creditifsc"].ToString();
                    obj.debitaccname = dr["debitaccname"].ToString();
                    obj.creditaccname = dr["creditaccname"].ToString();
                    obj.Status = dr["Status"].ToString();
                    // The date is rendered as day-month-year with two-digit day and month and a
                    // four-digit year; a null date gives "".
                    obj.createddate = dr["createddate"].ToString() == "" ? "" : Convert.ToDateTime(dr["createddate"]).ToString("dd-MM-yyyy");
                   

                    list.Add(obj);

                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetTransactionDetailsdashboard", "Get the list transaction details dashboard", "Step 4 End");
                return list;
            }
            catch (Exception e)
            {
                // Rethrows without writing to the error log first.
                throw e;
            }
        }

        /// <summary>
        /// Returns a list holding one encrypted associated account number, or "" when the column is
        /// empty. The value is read from the first row of the first table that
        /// GetAssociatedAcnoforDashboard returns.
        /// </summary>
        public List<object> GetAssociatedAcnoforDashboard(string Userid, string customerid)
        {

            string associatedAccountNumber;
            List<object> list = new List<object>();

            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetAssociatedAcnoforDashboard", "Paramater Declarations", "Step 2");
                clsEncr enobj = new clsEncr();
                Userid = enobj.DecryptStringAES(Userid);

                OracleCommand cmdlist = new OracleCommand();
                cmdlist.Parameters.Add("v_Userid", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                cmdlist.Parameters.Add("v_customerId", OracleDbType.Int64).Value = Convert.ToInt64(customerid);
                cmdlist.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetDistrictWiseDetails", "SP GetAssociatedAcnoforDashboard", "Step 3");
                DataSet table = ClsOracleDataBase.GetDataSet("GetAssociatedAcnoforDashboard", cmdlist);
                // Only row 0 of table 0 is read, so any further rows are ignored.
                associatedAccountNumber = table.Tables[0].Rows[0]["associatedaccountnumber"].ToString();
                // An empty value is added as "" rather than encrypted, so the list always holds
                // exactly one element on success.
                list.Add(associatedAccountNumber == "" ? "" : enobj.EncryptStringAES(associatedAccountNumber));
            }
            catch (Exception e)
            {
                throw e;
            }
         
            // This log and the return sit after the try block, and are reached only when nothing
            // was thrown.
            CommanCls.informationLog("HeatmapOrclBAL", "GetAssociatedAcnoforDashboard", "Function end", "Step 4 End");
            return list;
        }

        /// <summary>
        /// Returns the total, success, failure and pending-style counts that
        /// GETTRIBALTRANSACTIONSTATUSCOUNT gives for the decrypted type, user and customer.
        /// </summary>
        public List<TotalTransactionStatusCount> GetTotalTribalTransactionStatusCount(string type, string Userid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetTotalTribalTransactionStatusCount", "Paramater Declarations", "Step 2");
                clsEncr enobj = new clsEncr();
                type = enobj.DecryptStringAES(type);
                Userid = enobj.DecryptStringAES(Userid);
                customerid = enobj.DecryptStringAES(customerid);
                List<TotalTransactionStatusCount> list = new List<TotalTransactionStatusCount>();
                OracleCommand cmdlist = new OracleCommand();
                // The user id is bound as Int32 in this method, so a user id beyond Int32 range
                // throws OverflowException before the procedure runs.
                cmdlist.Parameters.Add("v_Userid", OracleDbType.Int32).Value = Convert.ToInt32(Userid);
                cmdlist.Parameters.Add("v_type", OracleDbType.Varchar2).Value = type;
                cmdlist.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmdlist.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetTotalTribalTransactionStatusCount", "SP GETTRIBALTRANSACTIONSTATUSCOUNT", "Step 3");
                DataTable getlist = ClsOracleDataBase.GetDataTable("GETTRIBALTRANSACTIONSTATUSCOUNT", cmdlist);
                foreach (DataRow dr in getlist.Rows)
                {
                    TotalTransactionStatusCount obj = new TotalTransactionStatusCount();
                    // None of the four counts is checked for empty, so a DBNull in any of them
                    // makes Convert.ToInt32 throw and the error is logged and rethrown.
                    obj.tcount = Convert.ToInt32(dr["tcount"].ToString());
                    obj.scount = Convert.ToInt32(dr["scount"].ToString());
                    obj.fcount = Convert.ToInt32(dr["fcount"].ToString());
                    obj.pcount = Convert.ToInt32(dr["pcount"].ToString());
                    list.Add(obj);
                }

                CommanCls.informationLog("HeatmapOrclBAL", "GetTotalTribalTransactionStatusCount", "Get the list Total Transaction Status Count", "Step 4 End");
                return list;
            }
            catch (Exception e)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetTotalTribalTransactionStatusCount", e);
                throw e;
            }
        }

        /// <summary>
        /// Lists the account numbers and names from GETTRIBALACCOUNTNUMBERLISTDASHBOARD, with each
        /// account number encrypted.
        /// </summary>
        public List<accountnumberlist> GetTribalAccountNumberList(string Userid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetTribalAccountNumberList", "Paramater Declarations", "Step 2");
                clsEncr enobj = new clsEncr();
                Userid = enobj.DecryptStringAES(Userid);
                customerid = enobj.DecryptStringAES(customerid);
                List<accountnumberlist> list = new List<accountnumberlist>();
                OracleCommand cmdlist = new OracleCommand();
                cmdlist.Parameters.Add("v_Userid", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                cmdlist.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmdlist.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetTribalAccountNumberList", "SP GETTRIBALACCOUNTNUMBERLISTDASHBOARD", "Step 3");
                DataTable getlist = ClsOracleDataBase.GetDataTable("GETTRIBALACCOUNTNUMBERLISTDASHBOARD", cmdlist);
                foreach (DataRow dr in getlist.Rows)
                {
                    accountnumberlist obj = new accountnumberlist();
                    // The encrypted numbers returned here are what
                    // GetMonthlyTribalAccountWiseTransaction expects back as its AccountNumber
                    // argument.
                    obj.accountnumber = dr["accountnumber"].ToString() == "" ? "" : enobj.EncryptStringAES(dr["accountnumber"].ToString());
                    obj.accountname = dr["ACCOUNTNAME"].ToString();
                    list.Add(obj);
                }

                CommanCls.informationLog("HeatmapOrclBAL", "GetTribalAccountNumberList", "Get the list account number", "Step 4 End");
                return list;
            }
            catch (Exception e)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetTribalAccountNumberList", e);
                throw e;
            }
        }

        /// <summary>
        /// Returns monthly amounts from GetMonthlyTribalAccountWiseTransaction for one account, or
        /// for all accounts when the account number decrypts to an empty string.
        /// </summary>
        public List<TribalTransStackedData> GetMonthlyTribalAccountWiseTransaction(string type, string Userid, string customerid, string AccountNumber)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetMonthlyTribalAccountWiseTransaction", "Paramater Declarations", "Step 2");
                clsEncr enobj = new clsEncr();
                type = enobj.DecryptStringAES(type);
                Userid = enobj.DecryptStringAES(Userid);
                customerid = enobj.DecryptStringAES(customerid);
                AccountNumber = enobj.DecryptStringAES(AccountNumber);
                List<TribalTransStackedData> datalist = new List<TribalTransStackedData>();
                OracleCommand cmdlist = new OracleCommand();
                cmdlist.Parameters.Add("v_type", OracleDbType.Varchar2).Value = type;
                cmdlist.Parameters.Add("v_Userid", OracleDbType.Int64).Value = Convert.ToInt64(Userid);
                cmdlist.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                // An empty decrypted account number is sent as the text "ALL", so the procedure
                // receives that word instead of an empty string.
                cmdlist.Parameters.Add("v_AccountNumber", OracleDbType.Varchar2).Value = AccountNumber.ToString() == "" ? "ALL" : AccountNumber.ToString();
                cmdlist.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("HeatmapOrclBAL", "GetMonthlyTribalAccountWiseTransaction", "SP GetMonthlyTribalAccountWiseTransaction", "Step 3");
                DataTable getlist = ClsOracleDataBase.GetDataTable("GetMonthlyTribalAccountWiseTransaction", cmdlist);
                foreach (DataRow dr in getlist.Rows)
                {
                    TribalTransStackedData obj = new TribalTransStackedData();
                    // The month and year columns are joined with a hyphen into a single label, and
                    // an empty column leaves its side of the hyphen blank.
                    obj.month = dr["month"].ToString()+"-"+ dr["year"].ToString();
                    // A null amount is read as 0, so a month with no amount still appears in the
                    // list.
                    obj.amount =Convert.ToDouble(dr["amount"].ToString()==""? "0" : dr["amount"].ToString());
                    datalist.Add(obj);
                }

                CommanCls.informationLog("HeatmapOrclBAL", "GetMonthlyTribalAccountWiseTransaction", "Get the list Tribal Trans Stacked Data", "Step 4 End");
                return datalist;
            }
            catch (Exception e)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetMonthlyTribalAccountWiseTransaction", e);
                // Rethrows after logging, so a bad type, id or account value reaches the caller as
                // the original exception.
                throw e;
            }
        }
    }
}
