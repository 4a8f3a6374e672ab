/*
 * Builds report data for cashbook, transaction, payment-export, account, district, limit-audit and
 * ward-utilization views. It calls Oracle stored procedures through ClsOracleDataBase and maps the
 * returned rows into model objects or raw DataTables. The usual path is to decrypt identifiers
 * from the client with clsEncr.DecryptStringAES, bind them as named Oracle parameters, and
 * re-encrypt identifying result columns with EncryptStringAES, so the encrypted values a caller
 * receives are the ones it can send back. Several methods assign the class-level cmd member, while
 * GetAccountNumbers, GetDistrictList and GetAccountNumbersForNSSH declare a local command.
 * Failures inside each try block are logged through CommanCls.logerrors with the class and method
 * name and then rethrown.
 */
using Google.Apis.Auth.OAuth2;
using LMSBankApi.DAL;
using LMSBankApi.Models;
using Newtonsoft.Json.Linq;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace LMSBankApi.Services
{
    public partial class ReportsOrclBAL
    {
        /// <summary>
        /// Returns cashbook entries for a customer, account name and debit/credit filter over a
        /// date range, mapped from the CashbookReportList procedure; unlike the transaction methods
        /// below, it encrypts none of the returned columns.
        /// </summary>
        public List<CashbookReport> GetAllCashbookReport(string Customer, string CustAccountName, string DRCR, string FromDate, string ToDate, string UserId)
        {
            try
            {
                clsEncr dec = new clsEncr();
                // UserId arrives encrypted and must decrypt to an integer string, because
                // Convert.ToInt32 below throws FormatException otherwise, which the catch logs and
                // rethrows.
                UserId = dec.DecryptStringAES(UserId);
                List<CashbookReport> cashbookReports = new List<CashbookReport>();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_Customer", OracleDbType.Varchar2).Value = Customer;
                cmd.Parameters.Add("v_CustomerName", OracleDbType.Varchar2).Value = CustAccountName;
                cmd.Parameters.Add("v_DRCR", OracleDbType.Varchar2).Value = DRCR;
                // Dates are parsed with the current culture and re-sent as dd-MM-yy text with a
                // two-digit year, whereas the transaction methods send dd-MM-yyyy; text that
                // cannot be parsed throws here.
                cmd.Parameters.Add("v_FromDate", OracleDbType.Varchar2).Value = Convert.ToDateTime(FromDate).ToString("dd-MM-yy");
                cmd.Parameters.Add("v_ToDate", OracleDbType.Varchar2).Value = Convert.ToDateTime(ToDate).ToString("dd-MM-yy");
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                // The procedure returns its rows through this output RefCursor, which is what
                // GetDataTable reads into the DataTable.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = ClsOracleDataBase.GetDataTable("CashbookReportList", cmd, "");
                // When no rows come back, the method returns an empty list rather than null.
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dataRow in dt.Rows)
                    {
                        CashbookReport audit = new CashbookReport();                        
                        audit.CashbookTrackingId = dataRow["CASHBOOKTRACKINGID"].ToString();
                        audit.Customer = dataRow["CUSTOMER"].ToString();
                        audit.CustomerId = dataRow["CUSTOMERID"].ToString();
                        audit.CustomerAccountId = dataRow["CUSTOMERACCOUNTID"].ToString();
                        audit.CustomerAccountName = dataRow["CUSTOMERACCOUNTNAME"].ToString();
                        audit.CustomerAccountNumber = dataRow["CUSTOMERACCOUNTNUMBER"].ToString();
                        // A database NULL becomes an empty string through ToString, so an empty
                        // Amount or CurrentBalance maps to 0; other text is parsed as a double,
                        // e.g. 1250.50 becomes 1250.5.
                        audit.Amount = dataRow["Amount"].ToString()==""?0: Convert.ToDouble(dataRow["Amount"].ToString());
                        audit.Comments = dataRow["Comments"].ToString();
                        // ExecutionDate has no empty check: a NULL column gives an empty string,
                        // Convert.ToDateTime throws FormatException, and the whole call fails
                        // through the catch.
                        audit.ExecutionDate = Convert.ToDateTime(dataRow["ExecutionDate"].ToString());
                        audit.CurrentBalance = dataRow["CURRENTBALANCE"].ToString() == "" ? 0 : Convert.ToDouble(dataRow["CURRENTBALANCE"].ToString());
                        audit.DRCR = dataRow["DRCR"].ToString();
                        cashbookReports.Add(audit);
                    }
                }
                return cashbookReports;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "GetAllCashbookReport", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns one page of transactions plus the total record count, using a procedure with two
        /// output cursors: one for the page rows and one for a row holding the COUNT column.
        /// </summary>
        public TransactionReportsOpt GetAllTransactionReport(TransactionReports transactionReports)
        {
            
            try
            {
                DataSet dt = new DataSet();
                clsEncr dec = new clsEncr();
                // Each encrypted input is decrypted only when present, so a null stays null and is
                // bound as a null parameter; a null UserId then reaches Convert.ToInt32(null),
                // which yields 0.
                transactionReports.AccountNumber = transactionReports.AccountNumber == null ? null: dec.DecryptStringAES(transactionReports.AccountNumber);
                transactionReports.CustomerId = transactionReports.CustomerId == null ? null : dec.DecryptStringAES(transactionReports.CustomerId);
                transactionReports.UserId = transactionReports.UserId == null ? null : dec.DecryptStringAES(transactionReports.UserId);
                List<TransactionReports> transactionReport = new List<TransactionReports>();
                cmd = new OracleCommand();
                // FromDate and ToDate are already DateTime values on the request model, so nothing
                // is parsed here; they are only formatted as dd-MM-yyyy text.
                cmd.Parameters.Add("v_FromDate", OracleDbType.Varchar2).Value = transactionReports.FromDate.ToString("dd-MM-yyyy");
                cmd.Parameters.Add("v_ToDate", OracleDbType.Varchar2).Value = transactionReports.ToDate.ToString("dd-MM-yyyy");
                cmd.Parameters.Add("v_AccountNumber", OracleDbType.Varchar2).Value = transactionReports.AccountNumber;
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(transactionReports.UserId);
                cmd.Parameters.Add("v_customerId", OracleDbType.Varchar2).Value = transactionReports.CustomerId;
                // PageNo and PageSize are passed through unchanged; the paging itself happens
                // inside the procedure.
                cmd.Parameters.Add("v_PageNo", OracleDbType.Int32).Value = transactionReports.PageNo;
                cmd.Parameters.Add("v_PageSize", OracleDbType.Int32).Value = transactionReports.PageSize;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // The code below reads page rows from Tables[0] and the count from Tables[1], so
                // these two cursors are expected in this order.
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataSet("GetTransactionReportsList", cmd);
                transactionReport = new List<TransactionReports>();
                if (dt.Tables[0].Rows.Count > 0)
                {
                    int sno = 0;
                    foreach (DataRow dataRow in dt.Tables[0].Rows)
                    {
                        sno++;
                        TransactionReports excelCIList = new TransactionReports();

                        // Identifying and amount columns are encrypted before leaving this method,
                        // and empty values stay empty strings instead of being encrypted;
                        // CREATEDDATE, STATUS and UTRNO are returned as plain text, with
                        // CREATEDDATE reformatted as dd-MM-yyyy.
                        excelCIList.RowNumber = dataRow["RwNumber"].ToString() == "" ? "" : dec.EncryptStringAES(dataRow["RwNumber"].ToString());
                        excelCIList.CREATEDDATE = dataRow["createddate"].ToString() == "" ? "" : Convert.ToDateTime(dataRow["createddate"]).ToString("dd-MM-yyyy");
                        excelCIList.DEBITACCTNO = dataRow["debitacctno"].ToString() == "" ? "" : dec.EncryptStringAES(dataRow["debitacctno"].ToString());
                        excelCIList.DEBITACCNAME = dataRow["debitaccname"].ToString() == "" ? "" : dec.EncryptStringAES(dataRow["debitaccname"].ToString());
                        excelCIList.DEBITIFSC = dataRow["debitifsc"].ToString() == "" ? "" : dec.EncryptStringAES(dataRow["debitifsc"].ToString());
                        excelCIList.TXNAMOUNT = dataRow["txnamount"].ToString() == "" ? "" : dec.EncryptStringAES(dataRow["txnamount"].ToString());
                        excelCIList.REFNO = dataRow["refno"].ToString() == "" ? "" : dec.EncryptStringAES(dataRow["refno"].ToString());
                        // TRANSACTIONMODE is filled from the trantype column.
                        excelCIList.TRANSACTIONMODE = dataRow["trantype"].ToString() == "" ? "" : dec.EncryptStringAES(dataRow["trantype"].ToString());
                        excelCIList.STATUS = dataRow["status"].ToString();
                        excelCIList.UTRNO = dataRow["utrnum"].ToString() == "" ? "" : dataRow["utrnum"].ToString();
                        transactionReport.Add(excelCIList);
                    }
                }
                // TotalNoOfRecords is read from Tables[1].Rows[0], so the second cursor must
                // return at least one row even when the page is empty; otherwise the indexer
                // throws and the error is logged and rethrown.
                return new TransactionReportsOpt { TransactionReports = transactionReport, TotalNoOfRecords = Convert.ToInt32(dt.Tables[1].Rows[0]["COUNT"].ToString()) };
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "GetAllTransactionReport", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Lists the customers visible to a user, with both keys encrypted and the numeric status
        /// code turned into a label.
        /// </summary>
        public List<CustomerModel> GetCustomerListForTransactionReport(string Userid)
        {
            clsEncr decrypt = new clsEncr();
            // Decryption runs before the try block, so a failure here is not logged by this
            // method's catch.
            Userid = decrypt.DecryptStringAES(Userid);
            DataTable dataTable;
            List<CustomerModel> customers = new List<CustomerModel>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(Userid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dataTable = ClsOracleDataBase.GetDataTable("GETCUSTOMERLISTFORTRANSACTIONREPORT", cmd, "CustomerList");
                if (dataTable.Rows.Count > 0)
                {
                    // Status "1" maps to Active, "2" to Pending, and any other value, including
                    // NULL (an empty string through Convert.ToString), to Inactive; CustomerName
                    // is returned unencrypted.
                    customers = dataTable.Rows.Cast<DataRow>().Select(dr => new CustomerModel
                    {
                        CustPkId = decrypt.EncryptStringAES(dr["CustPkId"].ToString()),
                        CustomerId = decrypt.EncryptStringAES(dr["CustomerId"].ToString()),
                        CustomerName = dr["CustomerName"].ToString(),
                        Status = Convert.ToString(dr["status"]) == "1" ? "Active" : (Convert.ToString(dr["status"]) == "2" ? "Pending" : "Inactive")
                    }).ToList();
                }
                return customers;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "GetCustomerListForTransactionReport", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns account numbers and names for a user and customer from
        /// GETTRIBALACCOUNTNUMBERLISTDASHBOARD, encrypting only the account number.
        /// </summary>
        public List<TransactionAccountNumber> GetAccountNumbers(string userid, string customerid)
        {
            try
            {

                DataTable dataTable;
                clsEncr encr = new clsEncr();
                // A null customerid stays null, and Convert.ToInt32(null) then binds 0 to
                // v_customerId; a decrypted value that is not an integer throws.
                customerid = customerid == null ? null : encr.DecryptStringAES(customerid);
                List<TransactionAccountNumber> users = new List<TransactionAccountNumber>();
                // This local command hides the class-level cmd, so this method leaves that shared
                // member untouched.
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(encr.DecryptStringAES(userid));
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);

                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dataTable = ClsOracleDataBase.GetDataTable("GETTRIBALACCOUNTNUMBERLISTDASHBOARD", cmd, "");
                // There is no row-count check here because an empty table simply yields an empty
                // list.
                foreach (DataRow dr in dataTable.Rows)
                {
                    TransactionAccountNumber TransactionAccountNumber = new TransactionAccountNumber();
                    TransactionAccountNumber.AccountNumber = dr["ACCOUNTNUMBER"].ToString() == "" ? "" : encr.EncryptStringAES(dr["ACCOUNTNUMBER"].ToString());
                    TransactionAccountNumber.AccountName = dr["ACCOUNTNAME"].ToString();
                    users.Add(TransactionAccountNumber);
                }
                return users;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "GetAccountNumbers", ex);
                throw ex;

            }
        }

        /// <summary>
        /// Returns the payment export rows as a raw DataTable for spreadsheet output, with no
        /// mapping or encryption of the results.
        /// </summary>
        public DataTable fnExportPaymentReportExcel(string UserId, string FromDate, string ToDate, string AccountNumber, string UserName, string CustomerId, string Status)
        {
            try
            {
                DataTable dt = new DataTable();
                DataTable dataTable;
                clsEncr dec = new clsEncr();
                // The literal text "null" is handled the same as a missing date, so both forms
                // bind a null date parameter below.
                if(FromDate =="null")
                {
                    FromDate = null;
                }
                if (ToDate == "null")
                {
                    ToDate = null;
                }
                AccountNumber = AccountNumber == null ? null : dec.DecryptStringAES(AccountNumber);
                CustomerId = CustomerId == null ? null : dec.DecryptStringAES(CustomerId);
                UserId = UserId == null ? null : dec.DecryptStringAES(UserId);
                List<PaymentsReports> transactionReport = new List<PaymentsReports>();
                cmd = new OracleCommand();
                // A non-null date is parsed with the current culture and reformatted as
                // dd-MM-yyyy; a null date binds a null parameter value.
                cmd.Parameters.Add("v_FromDate", OracleDbType.Varchar2).Value = FromDate == null ? null : Convert.ToDateTime(FromDate).ToString("dd-MM-yyyy");
                cmd.Parameters.Add("v_ToDate", OracleDbType.Varchar2).Value = ToDate == null ? null : Convert.ToDateTime(ToDate).ToString("dd-MM-yyyy");
                cmd.Parameters.Add("v_AccountNumber", OracleDbType.Varchar2).Value = AccountNumber == null ? null : AccountNumber;
                // A null UserId becomes 0 through Convert.ToInt32(null).
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                cmd.Parameters.Add("v_customerId", OracleDbType.Varchar2).Value = CustomerId;
                // UserName and Status are bound as given, without decryption; only AccountNumber,
                // CustomerId and UserId arrive encrypted.
                cmd.Parameters.Add("v_UserName", OracleDbType.Varchar2).Value = UserName == null ? null :  UserName;
                cmd.Parameters.Add("v_Status", OracleDbType.Varchar2).Value = Status==null ? null : Status;
                dataTable = ClsOracleDataBase.GetDataTable("GETPayementREPORTSEXPORT", cmd, "");

                return dataTable;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "fnExportPaymentReportExcel", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Returns all transaction rows for export as a raw DataTable from
        /// GETTRANSACTIONREPORTSEXPORT; unlike GetAllTransactionReport, no page parameters are
        /// bound and no columns are encrypted.
        /// </summary>
        public DataTable ExportTransactionReportExcel(string FromDate,string ToDate, string AccountNumber,string UserId,  string CustomerId, int PageNo,int PageSize)
        {
            try
            {
                DataTable dt = new DataTable();
                DataTable dataTable;
                clsEncr dec = new clsEncr();
                
                AccountNumber = AccountNumber == null ? null : dec.DecryptStringAES(AccountNumber);
                CustomerId = CustomerId == null ? null : dec.DecryptStringAES(CustomerId);
                UserId = UserId == null ? null : dec.DecryptStringAES(UserId);
                List<TransactionReports> transactionReport = new List<TransactionReports>();
                cmd = new OracleCommand();
                // Here the dates are strings: a null string converts to DateTime.MinValue rather
                // than null, and text that cannot be parsed throws FormatException.
                cmd.Parameters.Add("v_FromDate", OracleDbType.Varchar2).Value = Convert.ToDateTime(FromDate).ToString("dd-MM-yyyy");
                cmd.Parameters.Add("v_ToDate", OracleDbType.Varchar2).Value = Convert.ToDateTime(ToDate).ToString("dd-MM-yyyy");
                cmd.Parameters.Add("v_AccountNumber", OracleDbType.Varchar2).Value = AccountNumber;
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                cmd.Parameters.Add("v_customerId", OracleDbType.Varchar2).Value = CustomerId;
                dataTable = ClsOracleDataBase.GetDataTable("GETTRANSACTIONREPORTSEXPORT", cmd, "");

                return dataTable;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "ExportTransactionReportExcel", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Returns the districts for a user and customer, with all four columns encrypted,
        /// including the district name.
        /// </summary>
        public List<TransactionDistrictList> GetDistrictList(string userid, string customerid)
        {
            try
            {

                DataTable dataTable;
                clsEncr encr = new clsEncr();
                customerid = customerid == null ? null : encr.DecryptStringAES(customerid);
                List<TransactionDistrictList> distlist = new List<TransactionDistrictList>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(encr.DecryptStringAES(userid));
                // Unlike GetAccountNumbers, the customer id is bound as Varchar2 text, so a null
                // customerid is sent as null rather than 0.
                cmd.Parameters.Add("v_customerId", OracleDbType.Varchar2).Value = customerid;

                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dataTable = ClsOracleDataBase.GetDataTable("GETTRANSACTIONDISTRICTLIST", cmd, "");
                foreach (DataRow dr in dataTable.Rows)
                {
                    TransactionDistrictList TransactionAccountNumber = new TransactionDistrictList();
                    TransactionAccountNumber.DistrictLgdCodeId = dr["DistrictLgdCodeId"].ToString() == "" ? "" : encr.EncryptStringAES(dr["DistrictLgdCodeId"].ToString());
                    TransactionAccountNumber.DistrictName = dr["DistrictName"].ToString() == "" ? "" : encr.EncryptStringAES(dr["DistrictName"].ToString());
                    TransactionAccountNumber.DistrictLgdCode = dr["DistrictLgdCode"].ToString() == "" ? "" : encr.EncryptStringAES(dr["DistrictLgdCode"].ToString());
                    TransactionAccountNumber.StateLgdCode = dr["StateLgdCode"].ToString() == "" ? "" : encr.EncryptStringAES(dr["StateLgdCode"].ToString());
                    distlist.Add(TransactionAccountNumber);
                }
                return distlist;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "GetDistrictList", ex);
                throw ex;

            }
        }
        /// <summary>
        /// Returns the accounts tied to a user through the GetAccountNumbersForNSSH procedure,
        /// encrypting account id, number, name and customer id; this procedure's parameters use a
        /// p_ prefix rather than v_.
        /// </summary>
        public List<TransactionAccountNumber> GetAccountNumbersForNSSH(string userid)
        {
            try
            {
                DataTable dataTable;
                clsEncr encr = new clsEncr();
                List<TransactionAccountNumber> users = new List<TransactionAccountNumber>();
                OracleCommand cmd = new OracleCommand();
                // userid is the only input, and it must decrypt to an integer string or the
                // conversion throws.
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(encr.DecryptStringAES(userid));
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dataTable = ClsOracleDataBase.GetDataTable("GetAccountNumbersForNSSH", cmd, "");
                foreach (DataRow dr in dataTable.Rows)
                {
                    TransactionAccountNumber TransactionAccountNumber = new TransactionAccountNumber();
                    TransactionAccountNumber.AccountId = dr["ACCOUNTID"].ToString() == "" ? "" : encr.EncryptStringAES(dr["ACCOUNTID"].ToString());
                    TransactionAccountNumber.AccountNumber = dr["ACCOUNTNUMBER"].ToString() == "" ? "" : encr.EncryptStringAES(dr["ACCOUNTNUMBER"].ToString());
                    TransactionAccountNumber.AccountName = dr["ACCOUNTNAME"].ToString() == "" ? "" : encr.EncryptStringAES(dr["ACCOUNTNAME"].ToString());
                    TransactionAccountNumber.CustomerId = dr["CUSTOMERID"].ToString() == "" ? "" : encr.EncryptStringAES(dr["CUSTOMERID"].ToString());
                    users.Add(TransactionAccountNumber);
                }
                return users;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "GetAccountNumbersForNSSH", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the change history of limit settings, filtered by customer, account, action and
        /// date, from the UDPGETLIMITAUDITHISTORY procedure.
        /// </summary>
        public List<LimitAuditReport> GetLimitAuditHistory(string custId, string accountNumber, string action, DateTime? createdDate)
        {
            try
            {
                DataTable dataTable;
                clsEncr encr = new clsEncr();
                // All three filter values are decrypted without the null check that the other
                // methods use before DecryptStringAES.
                custId = encr.DecryptStringAES(custId);
                accountNumber = encr.DecryptStringAES(accountNumber);
                action = encr.DecryptStringAES(action);
                List<LimitAuditReport> users = new List<LimitAuditReport>();
                cmd = new OracleCommand();
                // Empty decrypted filters become neutral values: an empty customer id or account
                // number binds 0 and an empty action binds null, e.g. "1024" binds 1024 while ""
                // binds 0. The account number is parsed as Int64, so values above 2147483647 are
                // accepted.
                cmd.Parameters.Add("p_CustomerId", OracleDbType.Int32).Value = custId.ToString() == "" ? 0 : Convert.ToInt32(custId);
                cmd.Parameters.Add("p_AccountNumber", OracleDbType.Int64).Value = accountNumber.ToString() == "" ? 0 : Convert.ToInt64(accountNumber);
                cmd.Parameters.Add("p_Action", OracleDbType.Varchar2).Value = action.ToString() == "" ? null : action.ToString();
                // A null createdDate is bound as is, and the procedure decides how to treat it.
                cmd.Parameters.Add("p_CreatedDate", OracleDbType.Date).Value = createdDate;
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                dataTable = ClsOracleDataBase.GetDataTable("UDPGETLIMITAUDITHISTORY", cmd, "reports");
                if (dataTable.Rows.Count > 0)
                {
                    // createdDate is emitted twice: as dd-MM-yyyy hh:mm tt (12-hour clock with
                    // AM/PM) and as yyyy-MM-dd in DateCreated, a form that sorts correctly as
                    // text. The fieldName column goes into fieldValue, and the raw action code is
                    // passed through GetAuditActionNameByCode.
                    users = dataTable.Rows.Cast<DataRow>().Select(dr => new LimitAuditReport
                    {
                        LimitConfigMasterId = dr["LIMITCONFIGMASTERID"].ToString(),
                        CustomerName = dr["CUSTOMERNAME"].ToString(),
                        AccountNumber = dr["ACCOUNTNUMBER"].ToString(),
                        AccountName = dr["ACCOUNTNAME"].ToString(),
                        fieldValue = dr["fieldName"].ToString(),
                        oldValue = dr["oldValue"].ToString(),
                        newValue = dr["newValue"].ToString(),
                        action = GetAuditActionNameByCode(dr["action"].ToString()),
                        createdDate = dr["createdDate"].ToString() == "" ? "" : Convert.ToDateTime(dr["createdDate"]).ToString("dd-MM-yyyy hh:mm tt"),
                        modifiedUser = dr["modifiedBy"].ToString(),
                        DateCreated = dr["createdDate"].ToString() == "" ? "" : Convert.ToDateTime(dr["createdDate"]).ToString("yyyy-MM-dd")
                    }).ToList();
                }
                return users;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "GetLimitAuditHistory", ex);
                throw;
            }
        }
        /// <summary>
        /// Returns one page of ward utilization figures filtered by ULB, child ULB, ward, financial
        /// year and sort order, with the total count repeated on every row.
        /// </summary>
        public List<WardUtilizationReport> GetWardUtilizationReport(string ulb,string ulbchildid, string wardName ,string wardNumber,  string UserId,string financialYear, string sortOrder,string PageNo,string PageSize)
        {
            try
            {
                // This method uses the class-level decrypt member instead of creating its own
                // clsEncr.
                UserId = decrypt.DecryptStringAES(UserId);
                DataTable dataTable;
                List<WardUtilizationReport> users = new List<WardUtilizationReport>();
                cmd = new OracleCommand();
                // A null ulb or ulbchildid is replaced by "0" before conversion and so binds 0; an
                // empty string is not replaced and makes Convert.ToInt32 throw FormatException.
                cmd.Parameters.Add("v_ULB", OracleDbType.Int32).Value = Convert.ToInt32(ulb ?? "0");
                cmd.Parameters.Add("v_CHILDULBID", OracleDbType.Int32).Value = Convert.ToInt32(ulbchildid ?? "0");
                cmd.Parameters.Add("v_wardName", OracleDbType.Varchar2).Value = wardName;
                cmd.Parameters.Add("v_wardNumber", OracleDbType.Varchar2).Value = wardNumber;
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                cmd.Parameters.Add("v_financialYear", OracleDbType.Varchar2).Value = financialYear;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = sortOrder;
                // PageNo and PageSize arrive as strings and are converted here; a null string
                // converts to 0, and non-numeric text throws.
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = Convert.ToInt32(PageNo);
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = Convert.ToInt32(PageSize);
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                dataTable = ClsOracleDataBase.GetDataTable("GetWardUtilizationReport", cmd, "");
                if (dataTable.Rows.Count > 0)
                {
                    // Here a database NULL maps to null rather than an empty string, because
                    // DBNull is checked before ToString. ulbchildid is taken from the childName
                    // column, UnUtilization is always "0", and an empty TotalCount makes
                    // Convert.ToInt32 throw.
                    users = dataTable.Rows.Cast<DataRow>().Select(dr => new WardUtilizationReport
                    {
                        FinancialYear = dr["financialYear"] != DBNull.Value ? dr["financialYear"].ToString() : null,
                        Utilization = dr["utilization"] != DBNull.Value ? dr["utilization"].ToString() : null,
                        WardName = dr["wardname"] != DBNull.Value ? dr["wardname"].ToString() : null,
                        WardNumber = dr["wardnumber"] != DBNull.Value ? dr["wardnumber"].ToString() : null,
                        ULB = dr["ulb"] != DBNull.Value ? dr["ulb"].ToString() : null,
                        ulbchildid = dr["childName"] != DBNull.Value ? dr["childName"].ToString() : null,
                        UnUtilization ="0",
                        TotalCount = Convert.ToInt32(dr["TotalCount"].ToString()==null?"0":dr["TotalCount"].ToString())
                    }).ToList();

                }


                return users;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "GetWardUtilizationReport", ex);
                throw;
            }
        }


    }
}
