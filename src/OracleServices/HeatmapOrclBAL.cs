/*
 * Reads dashboard figures from Oracle stored procedures and turns each returned row into a model
 * object. Each public method follows the same path: log a step, pass any string arguments through
 * clsEncr.DecryptStringAES, bind them with an output RefCursor on a new OracleCommand, give the
 * procedure name and command to ClsOracleDataBase.GetDataTable, and copy the resulting DataTable
 * into a list (GetUddStatus fills a single object instead). No state is shared between calls,
 * since each method creates its own command and decrypter. Any exception is logged through
 * CommanCls.logerrors and thrown again to the caller.
 */
using LMSBankApi.Models;
using LMSBankApi.DAL;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Net.Mail;
using System.ServiceModel;
using Renci.SshNet;
using ExcelDataReader;
using System.IO;

namespace LMSBankApi.OracleServices
{
    public partial class HeatmapOrclBAL
    {
        /// <summary>
        /// Returns one Heatmap per row that GetDistrictWiseDetails yields for a customer. The
        /// customerid argument must still be passed through DecryptStringAES first, and its plain
        /// text must parse as an Int32. Otherwise Convert.ToInt32 throws, and the catch logs and
        /// rethrows, so the caller gets no partial list.
        /// </summary>
        public List<Heatmap> GetDistrictWiseDetails(string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetDistrictWiseDetails", "Paramater Declarations", "Step 2");
                DataTable dt;
                clsEncr encrypDecrypt = new clsEncr();
                // Overwrites the argument with its decrypted text, so every later use, including
                // the integer conversion, works on the plain value.
                customerid = encrypDecrypt.DecryptStringAES(customerid);
                List<Heatmap> districtList = new List<Heatmap>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_customerid", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                // The procedure returns its rows through this output ref cursor, which is declared
                // before the command goes to GetDataTable. ODP.NET binds parameters by position
                // unless BindByName is turned on, so keep the Add order in step with the
                // procedure's parameter list.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetDistrictWiseDetails", "SP GetDistrictWiseDetails", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetDistrictWiseDetails", cmd);
                // A procedure that returns no rows leaves the loop unrun, and the method returns
                // an empty list rather than null.
                foreach (DataRow dr in dt.Rows)
                {
                    Heatmap heatmap = new Heatmap();
                    // The cell is turned into text before conversion, so a DBNull becomes an empty
                    // string and Convert.ToInt32 throws FormatException. Unlike the amount column
                    // below, this column gets no zero default.
                    heatmap.customerid = Convert.ToInt32(dr["customerid"].ToString());
                    heatmap.districtName = dr["districtName"].ToString();
                    // Null amounts are mapped to zero. A DBNull cell gives ToString() == "", so
                    // the ternary picks "0" and the property becomes 0.0. A cell holding 12.75 is
                    // not empty, so the boxed value itself is converted, giving 12.75.
                    heatmap.transacamountinlac = Convert.ToDouble(dr["transacamountinlac"].ToString() == "" ? "0" : dr["transacamountinlac"]);
                    districtList.Add(heatmap);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetDistrictWiseDetails", "Get the list of district wise details", "Step 4 End");
                return districtList;
            }
            catch (Exception e)
            {
                // Logs under this class and method name before rethrowing, so the error is
                // recorded even if the caller swallows it.
                CommanCls.logerrors("HeatmapOrclBAL", "GetDistrictWiseDetails", e);
                throw e;
            }
        }

        /// <summary>
        /// Returns the sweep rows for a type and customer, each with its date as text and its
        /// amount. Both arguments must decrypt to text that parses as an Int32.
        /// </summary>
        public List<Dailysweep> GetSweepDetails(string type, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetSweepDetails", "Paramater Declarations", "Step 2");
                clsEncr encrypDecrypt = new clsEncr();
                // Both arguments are decrypted before either is parsed. A bad type value therefore
                // fails at the integer conversion, before the procedure is called.
                type = encrypDecrypt.DecryptStringAES(type);
                customerid = encrypDecrypt.DecryptStringAES(customerid);
                DataTable dt;
                List<Dailysweep> dailysweepList = new List<Dailysweep>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_type", OracleDbType.Int32).Value = Convert.ToInt32(type);
                cmd.Parameters.Add("v_customerid", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "v", "SP GetSweepDetails", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetSweepDetails", cmd);
                foreach (DataRow dr in dt.Rows)
                {
                    Dailysweep sweep = new Dailysweep();
                    sweep.customerid = Convert.ToInt32(dr["customerid"].ToString());
                    // The raw cell goes straight to Convert.ToDateTime and is then formatted as
                    // day-month-four-digit-year with dashes. Callers receive a string, not a
                    // DateTime, and a DBNull date throws InvalidCastException.
                    sweep.createddate = Convert.ToDateTime(dr["createddate"]).ToString("dd-MM-yyyy");
                    // Uses the same empty-to-zero rule as the other amount columns: a null sweep
                    // amount becomes 0.0, and any other value is converted as returned.
                    sweep.sweepamountinlac = Convert.ToDouble(dr["sweepamountinlac"].ToString() == "" ? "0" : dr["sweepamountinlac"]);
                    dailysweepList.Add(sweep);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetSweepDetails", "Get the list of sweeps", "Step 4");
                return dailysweepList;
            }
            catch (Exception e)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetSweepDetails", e);
                throw e;
            }
        }

        /// <summary>
        /// Lists the scheme accounts of one customer for one scheme. Each row carries the from and
        /// to account names, the balance and the amount spent.
        /// </summary>
        public List<Schemeaccount> GetSchemeWiseAccountDetails(string schemeid, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetSchemeWiseAccountDetails", "Paramater Declarations", "Step 2");
                clsEncr encrypDecrypt = new clsEncr();
                schemeid = encrypDecrypt.DecryptStringAES(schemeid);
                customerid = encrypDecrypt.DecryptStringAES(customerid);
                DataTable dt;
                List<Schemeaccount> schemeaccountlist = new List<Schemeaccount>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_schemeid", OracleDbType.Int32).Value = Convert.ToInt32(schemeid);
                // Here the customer id is parsed and bound as Int64, while GetDistrictWiseDetails
                // binds it as Int32. The customerid read back from each row below is still
                // converted with Convert.ToInt32.
                cmd.Parameters.Add("v_customerid", OracleDbType.Int64).Value = Convert.ToInt64(customerid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetSchemeWiseAccountDetails", "SP GetSchemeWiseAccountDetails", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetSchemeWiseAccountDetails", cmd);
                foreach (DataRow dr in dt.Rows)
                {
                    Schemeaccount scheme = new Schemeaccount();
                    // Both id columns go through ToString and then an Int32 conversion, so a null
                    // id in any row throws and aborts the whole list.
                    scheme.schemeid = Convert.ToInt32(dr["schemeid"].ToString());
                    scheme.customerid = Convert.ToInt32(dr["customerid"].ToString());
                    // Name columns are copied as text. A DBNull becomes an empty string, not null.
                    scheme.schemename = dr["schemename"].ToString();
                    scheme.fromaccountname = dr["fromaccountname"].ToString();
                    scheme.toaccountname = dr["toaccountname"].ToString();
                    // The balance and the spent amount default to 0.0 independently of each other,
                    // so a row with only one of them null keeps the other's real value.
                    scheme.accountbalance = Convert.ToDouble(dr["accountbalance"].ToString() == "" ? "0" : dr["accountbalance"]);
                    scheme.spentamount = Convert.ToDouble(dr["spentamount"].ToString() == "" ? "0" : dr["spentamount"]);
                    schemeaccountlist.Add(scheme);

                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetSchemeWiseAccountDetails", "List of Scheme Account", "Step 4 End");
                return schemeaccountlist;
            }
            catch (Exception e)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetSchemeWiseAccountDetails", e);
                throw e;
            }
        }

        /// <summary>
        /// Returns payment rows for a type and customer, each carrying the customer name, a
        /// formatted date and an amount.
        /// </summary>
        public List<Paymentdetails> GetPaymentDetails(string type, string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetPaymentDetails", "Paramater Declarations", "Step 2");
                clsEncr encrypDecrypt = new clsEncr();
                type = encrypDecrypt.DecryptStringAES(type);
                customerid = encrypDecrypt.DecryptStringAES(customerid);
                DataTable dt;
                List<Paymentdetails> paymentdetailsList = new List<Paymentdetails>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_type", OracleDbType.Int32).Value = Convert.ToInt32(type);
                // The customer id is bound as Int64, matching GetSchemeWiseAccountDetails rather
                // than the Int32 binding used elsewhere. The type argument is still parsed as an
                // Int32.
                cmd.Parameters.Add("v_customerid",OracleDbType.Int64).Value = Convert.ToInt64(customerid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetPaymentDetails", "SP GETPAYMENTDETAILS", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GETPAYMENTDETAILS", cmd);
                foreach (DataRow dr in dt.Rows)
                {
                    Paymentdetails paymentDetails = new Paymentdetails();
                    paymentDetails.customerid = Convert.ToInt32(dr["customerid"].ToString());
                    paymentDetails.customername = dr["customername"].ToString();
                    // The date is formatted as text in day-month-year order. A DBNull here throws
                    // InvalidCastException from Convert.ToDateTime, and the whole call then fails.
                    paymentDetails.createddate = Convert.ToDateTime(dr["createddate"]).ToString("dd-MM-yyyy");
                    // A null amount becomes 0.0, and any other value is converted as returned by
                    // the procedure.
                    paymentDetails.amountinlac = Convert.ToDouble(dr["amountinlac"].ToString() =="" ? "0" : dr["amountinlac"]);
                    paymentdetailsList.Add(paymentDetails);
                    Console.WriteLine(paymentDetails);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetPaymentDetails", "List of Payment details", "Step 4 End");
                return paymentdetailsList;
            }
            catch (Exception e)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetPaymentDetails", e);
                throw e;
            }
        }

        /// <summary>
        /// Returns the scheme totals for one customer as a list of Schemedetails, one per row of
        /// GetSchemeDetails.
        /// </summary>
        public List<Schemedetails> GetSchemeDetails(string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetSchemeDetails", "Paramater Declarations", "Step 2");
                DataTable dt;
                clsEncr encrypDecrypt = new clsEncr();
                customerid = encrypDecrypt.DecryptStringAES(customerid);
                List<Schemedetails> scheme = new List<Schemedetails>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_customerid", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetSchemeDetails", "SP GetSchemeDetails", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetSchemeDetails", cmd);
                foreach (DataRow dr in dt.Rows)
                {
                    Schemedetails schemedetail = new Schemedetails();
                    // The scheme count is kept as text via ToString, so it is not parsed and a
                    // null count becomes an empty string instead of throwing.
                    schemedetail.totalschemes = dr["totalschemes"].ToString();
                    // Each of the three totals defaults to 0.0 separately when its cell is null.
                    // No check ties utilized plus unutilized to the budget total, so the values
                    // are kept as the procedure returns them.
                    schemedetail.totalutilizedamountinlac = Convert.ToDouble(dr["totalutilizedamountinlac"].ToString() == "" ? "0" : dr["totalutilizedamountinlac"]);
                    schemedetail.totalunutilizedamountinlac = Convert.ToDouble(dr["totalunutilizedamountinlac"].ToString() == "" ? "0" : dr["totalunutilizedamountinlac"]);
                    schemedetail.totalbudgetamountinlac = Convert.ToDouble(dr["totalbudgetamountinlac"].ToString() == "" ? "0" : dr["totalbudgetamountinlac"]);
                    scheme.Add(schemedetail);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetSchemeDetails", "Get List of Scheme Details", "Step 4 End");
                return scheme;
            }
            catch (Exception e)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetSchemeDetails", e);
                throw e;
            }
        }

        /// <summary>
        /// Lists every scheme row for one customer, with the budget, utilized and unutilized
        /// amounts per scheme.
        /// </summary>
        public List<Customerscheme> GetCustomerwiseSchemeDetails(string customerid)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetCustomerwiseSchemeDetails", "List of Customer Scheme Details", "Step 2");
                clsEncr encrypDecrypt = new clsEncr();
                // The decrypted id must parse as an Int32 for the binding below. A value outside
                // that range throws OverflowException, which is logged and rethrown.
                customerid = encrypDecrypt.DecryptStringAES(customerid);
                DataTable dt;
                List<Customerscheme> customerSchemes = new List<Customerscheme>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_customerid", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetCustomerwiseSchemeDetails", "SP GetCustomerwiseSchemeDetails ", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetCustomerwiseSchemeDetails", cmd);
                foreach (DataRow dr in dt.Rows)
                {
                    Customerscheme customerScheme = new Customerscheme();
                    // Both ids must be present and integral in every row. A null in either column
                    // throws FormatException and no list is returned.
                    customerScheme.customerid = Convert.ToInt32(dr["customerid"].ToString());
                    customerScheme.schemeid = Convert.ToInt32(dr["schemeid"].ToString());
                    customerScheme.schemename = dr["schemename"].ToString();
                    customerScheme.customername = dr["customername"].ToString();
                    // The three amounts each fall back to 0.0 on their own when null. For example,
                    // a row with budget 10 and null utilized and unutilized maps to 10, 0 and 0.
                    customerScheme.budgetamount = Convert.ToDouble(dr["budgetamount"].ToString() == "" ? "0" : dr["budgetamount"]);
                    customerScheme.utilizedamount = Convert.ToDouble(dr["utilizedamount"].ToString() == "" ? "0" : dr["utilizedamount"]);
                    customerScheme.unutilizedamount = Convert.ToDouble(dr["unutilizedamount"].ToString() == "" ? "0" : dr["unutilizedamount"]);
                    customerSchemes.Add(customerScheme);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetCustomerwiseSchemeDetails", "Function End", "Step 4 End");
                return customerSchemes;
            }
            catch (Exception e)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetCustomerwiseSchemeDetails", e);
                throw e;
            }
        }

        /// <summary>
        /// Returns a single UddAndULB for the user, built from the first row of GETUDDSTATUS. The
        /// user id must decrypt to an Int32.
        /// </summary>
        public UddAndULB GetUddStatus(string userId)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetUddStatus", "Paramater Declarations", "Step 2");
                DataTable dt;
                clsEncr encrypDecrypt = new clsEncr();
                userId = encrypDecrypt.DecryptStringAES(userId);
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(userId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GETUDDSTATUS", cmd);
                    // The object is created before the row check, so a null or empty result still
                    // returns a non-null UddAndULB with default field values instead of throwing.
                    UddAndULB uddAndULB = new UddAndULB();
                    // Only this method guards against a null DataTable. Any further rows after the
                    // first are ignored.
                    if (dt != null && dt.Rows.Count > 0)
                {
                    // A null status maps to 0, and otherwise the value is converted directly. For
                    // example, a cell holding 1 gives uddStatus 1.
                    uddAndULB.uddStatus = dt.Rows[0]["UddStatus"] == DBNull.Value ? 0 : Convert.ToInt32(dt.Rows[0]["UddStatus"]);
                    // The ULB and type fields are copied as text, so a null cell becomes an empty
                    // string rather than null.
                    uddAndULB.ULBID = dt.Rows[0]["ULBId"].ToString();
                    uddAndULB.ULBName = dt.Rows[0]["ULBName"].ToString();
                    uddAndULB.ULBChildID = dt.Rows[0]["ULBChildId"].ToString();
                    uddAndULB.ULBChildName = dt.Rows[0]["ULBChildName"].ToString();
                    uddAndULB.Type = dt.Rows[0]["Type"].ToString();
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetUddStatus", "Function End", "Step 4 End");
                return uddAndULB;
            }
            catch (Exception e)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetUddStatus", e);
                throw e;
            }
        }

        /// <summary>
        /// Lists the files of one type, each with its id, formatted creation date, name, file type
        /// and status text.
        /// </summary>
        public List<Filedetails> GetFileDetails(string type)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetFileDetails", "Paramater Declarations", "Step 2");
                clsEncr encrypDecrypt = new clsEncr();
                // The type must decrypt to text that parses as an Int32. This method takes no
                // customer filter.
                type = encrypDecrypt.DecryptStringAES(type);
                DataTable dt;
                List<Filedetails> fileDetailsList = new List<Filedetails>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_type", OracleDbType.Int32).Value = Convert.ToInt32(type);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetFileDetails", "SP GetFileDetails", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetFileDetails", cmd);
                foreach (DataRow dr in dt.Rows)
                {
                    Filedetails fileDetails = new Filedetails();
                    // The file id must be a non-null integer in each row, or the conversion throws
                    // and the call fails.
                    fileDetails.fileid = Convert.ToInt32(dr["fileid"].ToString());
                    // The creation date is turned into a day-month-year string. A null date throws
                    // InvalidCastException.
                    fileDetails.createddate = Convert.ToDateTime(dr["createddate"]).ToString("dd-MM-yyyy");
                    fileDetails.filename = dr["filename"].ToString();
                    fileDetails.filetype = dr["filetype"].ToString();
                    fileDetails.filestatus = dr["filestatus"].ToString();
                    fileDetailsList.Add(fileDetails);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetFileDetails", "Get the list of File details ", "Step 4 End");
                return fileDetailsList;
            }
            catch (Exception e)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetFileDetails", e);
                throw e;
            }
        }

        /// <summary>
        /// Returns per-file-type counts from GetFilesByStatus, with the s, p and f counts each read
        /// into its own field.
        /// </summary>
        public List<FileStatusdetails> GetFilesByStatus(string type)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetFilesByStatus", "Paramater Declarations", "Step 2");
                clsEncr encrypDecrypt = new clsEncr();
                type = encrypDecrypt.DecryptStringAES(type);
                DataTable dt;
                List<FileStatusdetails> fileDetailsList = new List<FileStatusdetails>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_type", OracleDbType.Int32).Value = Convert.ToInt32(type);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetFilesByStatus", "SP GetFilesByStatus", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetFilesByStatus", cmd);
                foreach (DataRow dr in dt.Rows)
                {
                    FileStatusdetails fileDetails = new FileStatusdetails();
                    // Each count must be a non-null whole number. A DBNull gives an empty string,
                    // and Convert.ToInt32 throws FormatException.
                    fileDetails.scount = Convert.ToInt32(dr["scount"].ToString());
                    fileDetails.pcount = Convert.ToInt32(dr["pcount"].ToString());
                    fileDetails.fcount = Convert.ToInt32(dr["fcount"].ToString());
                    fileDetails.filetype = dr["filetype"].ToString();
                    fileDetailsList.Add(fileDetails);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetFilesByStatus", "Get the File Status Details", "Step 4 End");
                return fileDetailsList;
            }
            catch (Exception e)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetFilesByStatus", e);
                throw e;
            }
        }

        /// <summary>
        /// Returns the t, s, f and p transaction counts that GetTotalTransactionCount yields for a
        /// type.
        /// </summary>
        public List<TotalTransactionDetails> GetTotalTransactionCount(string type)
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "TotalTransactionDetails", "Paramater Declarations", "Step 2");
                clsEncr encrypDecrypt = new clsEncr();
                type = encrypDecrypt.DecryptStringAES(type);
                DataTable dt;
                List<TotalTransactionDetails> transactionDetails = new List<TotalTransactionDetails>();
                OracleCommand cmd = new OracleCommand();
                // Unlike the other type arguments, this one is bound as Varchar2 and never parsed.
                // Any decrypted text reaches the procedure, and a non-numeric value does not fail
                // here.
                cmd.Parameters.Add("v_type", OracleDbType.Varchar2).Value = type;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "TotalTransactionDetails", "SP GetTotalTransactionCount Exe", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetTotalTransactionCount", cmd);
                foreach (DataRow dr in dt.Rows)
                {
                    TotalTransactionDetails details = new TotalTransactionDetails();
                    // All four counts must be non-null integers in each row. A null in any of them
                    // throws and aborts the list.
                    details.tcount = Convert.ToInt32(dr["tcount"].ToString());
                    details.scount = Convert.ToInt32(dr["scount"].ToString());
                    details.fcount = Convert.ToInt32(dr["fcount"].ToString());
                    details.pcount = Convert.ToInt32(dr["pcount"].ToString());
                    transactionDetails.Add(details);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "TotalTransactionDetails", "Get the List of Total Transactions Count", "Step 4 End");
                return transactionDetails;
            }
            catch (Exception e)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetTotalTransactionCount", e);
                throw e;
            }
        }

        /// <summary>
        /// Returns the total, s, f and p file counts. The method takes no arguments, so it does no
        /// decryption.
        /// </summary>
        public List<TotalFileCountDetails> GetTotalFileCount()
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetTotalFileCount", "Paramater Declarations", "Step 2");
                DataTable dt;
                List<TotalFileCountDetails> fileDetailsList = new List<TotalFileCountDetails>();
                // The command carries only the output cursor, because the procedure here takes no
                // input parameters.
                OracleCommand cmd = new OracleCommand();                
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetTotalFileCount", "SP GetTotalFileCount", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetTotalFileCount", cmd);
                foreach (DataRow dr in dt.Rows)
                {
                    TotalFileCountDetails fileDetails = new TotalFileCountDetails();
                    // Counts are read through ToString and then an Int32 conversion, so a null or
                    // fractional count throws FormatException instead of defaulting.
                    fileDetails.tcount = Convert.ToInt32(dr["tcount"].ToString());
                    fileDetails.scount = Convert.ToInt32(dr["scount"].ToString());
                    fileDetails.fcount = Convert.ToInt32(dr["fcount"].ToString());
                    fileDetails.pcount = Convert.ToInt32(dr["pcount"].ToString());
                    fileDetailsList.Add(fileDetails);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetTotalFileCount", "Get the list of total file count details", "Step 4 End");
                return fileDetailsList;
            }
            catch (Exception e)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetTotalFileCount", e);
                throw e;
            }
        }

        /// <summary>
        /// Returns the beneficiary counts (t, s, f and p per row) from GetBeneficiaryStatus, with
        /// no input and the same cursor-only command as GetTotalFileCount.
        /// </summary>
        public List<BeneficiaryStatus> GetBeneficiaryStatus()
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetBeneficiaryStatus", "Paramater Declarations", "Step 2");
                DataTable dt;
                List<BeneficiaryStatus> fileDetailsList = new List<BeneficiaryStatus>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetBeneficiaryStatus", " SP GetBeneficiaryStatus", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetBeneficiaryStatus", cmd);
                foreach (DataRow dr in dt.Rows)
                {
                    BeneficiaryStatus fileDetails = new BeneficiaryStatus();
                    // Each of the four counts must be present and integral, because there is no
                    // zero default as there is for the amount columns elsewhere.
                    fileDetails.tcount = Convert.ToInt32(dr["tcount"].ToString());
                    fileDetails.scount = Convert.ToInt32(dr["scount"].ToString());
                    fileDetails.fcount = Convert.ToInt32(dr["fcount"].ToString());
                    fileDetails.pcount = Convert.ToInt32(dr["pcount"].ToString());
                    fileDetailsList.Add(fileDetails);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetBeneficiaryStatus", "Get the List of the Beneficiary Status", "Step 4 End");
                return fileDetailsList;
            }
            catch (Exception e)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetBeneficiaryStatus", e);
                throw e;
            }
        }

        /// <summary>
        /// Returns the vendor counts from GetVendorStatus in the same shape as the beneficiary and
        /// file totals: one object per row with t, s, f and p counts.
        /// </summary>
        public List<VendorStatus> GetVendorStatus()
        {
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetVendorStatus", "Paramater Declarations", "Step 2");
                DataTable dt;
                List<VendorStatus> fileDetailsList = new List<VendorStatus>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("HeatmapOrclBAL", "GetVendorStatus", "SP GetDistrictWiseDetails", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetVendorStatus", cmd);
                foreach (DataRow dr in dt.Rows)
                {
                    VendorStatus fileDetails = new VendorStatus();
                    // A null or non-integer count in any row throws FormatException. The catch
                    // logs it under GetVendorStatus and rethrows.
                    fileDetails.tcount = Convert.ToInt32(dr["tcount"].ToString());
                    fileDetails.scount = Convert.ToInt32(dr["scount"].ToString());
                    fileDetails.fcount = Convert.ToInt32(dr["fcount"].ToString());
                    fileDetails.pcount = Convert.ToInt32(dr["pcount"].ToString());
                    fileDetailsList.Add(fileDetails);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetVendorStatus", "Get the list Vendor Status", "Step 4 End");
                return fileDetailsList;
            }
            catch (Exception e)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetVendorStatus", e);
                throw e;
            }
        }
    }
}
