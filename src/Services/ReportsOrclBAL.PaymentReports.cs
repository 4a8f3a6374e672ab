/*
 * Reads payment report data from Oracle stored procedures and turns each result row into a report
 * model. Every method follows the same path: it decrypts the AES-encrypted id or user id from the
 * caller, builds a fresh OracleCommand in the class-level cmd field with input parameters followed
 * by one output ref cursor, fetches that cursor through ClsOracleDataBase.GetDataTable, and
 * projects the rows with LINQ, decrypting the account columns as it goes. The three TDS lookups
 * take a single id. The three list reports take filters, a sort order and paging, and they encrypt
 * account-number filters before sending them. Any exception is logged through CommanCls.logerrors
 * and then rethrown unchanged.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using Newtonsoft.Json;
using Oracle.ManagedDataAccess.Client;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
namespace LMSBankApi.Services
{
    public partial class ReportsOrclBAL
    {
        /// <summary>
        /// Returns the TDS breakdown (IT, CGST, SGST, IGST, SECDEP) for one payment, identified by
        /// an encrypted tracking id. It returns an empty list, never null, when the procedure
        /// yields no rows.
        /// </summary>
        public List<PaymentsReports> GetPaymentTdsDetailsById(string Id)
        {
            try
            {
                // The same clsEncr instance decrypts the incoming id and is captured by the LINQ
                // projection below to decrypt the account columns of every row.
                clsEncr encryptDecrypt = new clsEncr();
                // The caller passes the id AES-encrypted. After decryption it must be empty or a
                // plain integer string, or the conversion on the next parameter throws.
                Id = encryptDecrypt.DecryptStringAES(Id);
                List<PaymentsReports> OuterPaymentsReportsList = new List<PaymentsReports>();
                // Assigning a new command to the shared cmd field drops any parameters left over
                // from an earlier call on this instance.
                cmd = new OracleCommand();
                // An empty or null decrypted id is sent as 0 rather than DBNull. A non-numeric
                // value raises FormatException, which reaches the catch block.
                cmd.Parameters.Add("v_paymentTrackingId", OracleDbType.Int32).Value = string.IsNullOrEmpty(Id) ? 0 : Convert.ToInt32(Id);
                // The ref cursor is added last. BindByName is not set here, and ODP.NET binds by
                // position by default, so the order of Add calls has to match the procedure's
                // parameter list.
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                // GetDataTable runs the named procedure with cmd and loads the rows read from the
                // output cursor into the returned table.
                DataTable dt = ClsOracleDataBase.GetDataTable("GETPAYMENTSTDSBYID", cmd, "AccountMaster");
                // When there are no rows, the empty list created above is returned as it is.
                if (dt.Rows.Count > 0)
                {
                    OuterPaymentsReportsList = (from dr in dt.Rows.Cast<DataRow>()
                                           select new PaymentsReports
                                           {
                                               PaymentId = Convert.ToInt32(dr["Id"].ToString()),
                                               DebitAccountNumber = dr["DebitAccountNumber"] != DBNull.Value ? encryptDecrypt.Decrypt(dr["DebitAccountNumber"].ToString()) : "",
                                               CreditAccountNumber = dr["CreditAccountNumber"] != DBNull.Value ? encryptDecrypt.Decrypt(dr["CreditAccountNumber"].ToString()) : "",
                                               DebitAccountName = dr["DebitAccountName"] != DBNull.Value ? encryptDecrypt.Decrypt(dr["DebitAccountName"].ToString()) : "",
                                               CreditAccountName = dr["CreditAccountName"] != DBNull.Value ? encryptDecrypt.Decrypt(dr["CreditAccountName"].ToString()) : "",
                                               Amount = Convert.ToDouble(dr["Amount"].ToString()),
                                               Comments = dr["Comments"].ToString(),
                                               RefNo = dr["RefNo"].ToString(),
                                               Status = dr["Status"].ToString(),
                                               IT = Convert.ToDouble(dr["IT"].ToString()),
                                               CGST = Convert.ToDouble(dr["CGST"].ToString()),
                                               SGST = Convert.ToDouble(dr["SGST"].ToString()),
                                               IGST = Convert.ToDouble(dr["IGST"].ToString()),
                                               SECDEP = Convert.ToDouble(dr["SECDEP"].ToString()),
                                               SturctureTypeName = dr["SturctureTypeName"].ToString() ?? "",
                                           }).ToList();
                }

                // ToList has already run the projection, so any decryption or conversion error
                // surfaces inside this try block and not later in the caller.
                return OuterPaymentsReportsList;
            }
            catch (Exception ex)
            {
                // The class and method names are passed as text so the log entry identifies where
                // the error came from.
                CommanCls.logerrors("ReportsOrclBAL", "GetPaymentTdsDetailsById", ex);
                // A bare throw rethrows the same exception with its original stack trace. The
                // caller still sees the failure after it has been logged.
                throw;
            }
        }


        /// <summary>
        /// Same lookup as GetPaymentTdsDetailsById, but for an administrative expense payment id,
        /// and it runs GETADMEXPSTDSBYID. The result columns and mapping are the same, and so are
        /// the empty-list and rethrow behaviour.
        /// </summary>
        public List<PaymentsReports> GetAdmExpTdsDetailsById(string Id)
        {
            try
            {
                clsEncr encryptDecrypt = new clsEncr();
                // The encrypted id is decrypted first. An empty result becomes 0 in the parameter
                // below, and non-numeric text throws.
                Id = encryptDecrypt.DecryptStringAES(Id);
                List<PaymentsReports> OuterPaymentsReportsList = new List<PaymentsReports>();
                cmd = new OracleCommand();
                // The input parameter has a different name from the other lookups. Under
                // positional binding, what matters is that it comes before the cursor, matching
                // the procedure's order.
                cmd.Parameters.Add("v_AdminExpensePaymentId", OracleDbType.Int32).Value = string.IsNullOrEmpty(Id) ? 0 : Convert.ToInt32(Id);
                // This procedure's cursor parameter is named v_cursor, not p_cursor.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // The table holds the rows from v_cursor once GETADMEXPSTDSBYID has run.
                DataTable dt = ClsOracleDataBase.GetDataTable("GETADMEXPSTDSBYID", cmd, "AccountMaster");
                if (dt.Rows.Count > 0)
                {
                    // The mapping is identical to the payment TDS lookup. Only the property order
                    // differs, which has no effect. Encrypted columns are guarded against DBNull,
                    // and the numeric ones must be present.
                    OuterPaymentsReportsList = (from dr in dt.Rows.Cast<DataRow>()
                                           select new PaymentsReports
                                           {
                                               PaymentId = Convert.ToInt32(dr["Id"].ToString()),
                                               DebitAccountNumber = dr["DebitAccountNumber"] != DBNull.Value ? encryptDecrypt.Decrypt(dr["DebitAccountNumber"].ToString()) : "",
                                               CreditAccountNumber = dr["CreditAccountNumber"] != DBNull.Value ? encryptDecrypt.Decrypt(dr["CreditAccountNumber"].ToString()) : "",
                                               DebitAccountName = dr["DebitAccountName"] != DBNull.Value ? encryptDecrypt.Decrypt(dr["DebitAccountName"].ToString()) : "",
                                               CreditAccountName = dr["CreditAccountName"] != DBNull.Value ? encryptDecrypt.Decrypt(dr["CreditAccountName"].ToString()) : "",
                                               Amount = Convert.ToDouble(dr["Amount"].ToString()),
                                               Comments = dr["Comments"].ToString(),
                                               RefNo = dr["RefNo"].ToString(),
                                               IT = Convert.ToDouble(dr["IT"].ToString()),
                                               CGST = Convert.ToDouble(dr["CGST"].ToString()),
                                               SGST = Convert.ToDouble(dr["SGST"].ToString()),
                                               IGST = Convert.ToDouble(dr["IGST"].ToString()),
                                               SECDEP = Convert.ToDouble(dr["SECDEP"].ToString()),
                                               Status = dr["Status"].ToString(),

                                               SturctureTypeName = dr["SturctureTypeName"].ToString() ?? ""
                                           }).ToList();
                }

                // The list has been fully materialised by ToList, so no deferred work remains.
                return OuterPaymentsReportsList;
            }
            catch (Exception ex)
            {
                // The error is logged under this method's own name before it is rethrown.
                CommanCls.logerrors("ReportsOrclBAL", "GetAdmExpTdsDetailsById", ex);
                // Rethrowing keeps the original exception and stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// TDS lookup for one payment under the AEO and IEC flow, keyed by an encrypted payment id
        /// and read through GETAOENIECTDSBYID. It produces the same PaymentsReports shape as the
        /// other two lookups.
        /// </summary>
        public List<PaymentsReports> GetAllAeoAndIecTdsDetailsById(string Id)
        {
            try
            {
                clsEncr encryptDecrypt = new clsEncr();
                // The incoming id is AES-encrypted. An empty decrypted value is sent as 0 just
                // below.
                Id = encryptDecrypt.DecryptStringAES(Id);
                List<PaymentsReports> OuterPaymentsReportsList = new List<PaymentsReports>();
                cmd = new OracleCommand();
                // Empty maps to 0, and non-numeric text throws FormatException into the catch.
                cmd.Parameters.Add("v_aeoandiecpaymentid", OracleDbType.Int32).Value = string.IsNullOrEmpty(Id) ? 0 : Convert.ToInt32(Id);
                // The cursor is added last so that it lines up with the procedure's final OUT
                // parameter.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // The rows come from the v_cursor output of GETAOENIECTDSBYID.
                DataTable dt = ClsOracleDataBase.GetDataTable("GETAOENIECTDSBYID", cmd, "AccountMaster");
                if (dt.Rows.Count > 0)
                {
                    // Same projection as the other TDS lookups: DBNull-guarded decryption for
                    // account columns and direct conversion for the amount and tax columns.
                    OuterPaymentsReportsList = (from dr in dt.Rows.Cast<DataRow>()
                                           select new PaymentsReports
                                           {
                                               PaymentId = Convert.ToInt32(dr["Id"].ToString()),
                                               DebitAccountNumber = dr["DebitAccountNumber"] != DBNull.Value ? encryptDecrypt.Decrypt(dr["DebitAccountNumber"].ToString()) : "",
                                               CreditAccountNumber = dr["CreditAccountNumber"] != DBNull.Value ? encryptDecrypt.Decrypt(dr["CreditAccountNumber"].ToString()) : "",
                                               DebitAccountName = dr["DebitAccountName"] != DBNull.Value ? encryptDecrypt.Decrypt(dr["DebitAccountName"].ToString()) : "",
                                               CreditAccountName = dr["CreditAccountName"] != DBNull.Value ? encryptDecrypt.Decrypt(dr["CreditAccountName"].ToString()) : "",
                                               Amount = Convert.ToDouble(dr["Amount"].ToString()),
                                               Comments = dr["Comments"].ToString(),
                                               RefNo = dr["RefNo"].ToString(),
                                               Status = dr["Status"].ToString(),
                                               IT = Convert.ToDouble(dr["IT"].ToString()),
                                               CGST = Convert.ToDouble(dr["CGST"].ToString()),
                                               SGST = Convert.ToDouble(dr["SGST"].ToString()),
                                               IGST = Convert.ToDouble(dr["IGST"].ToString()),
                                               SECDEP = Convert.ToDouble(dr["SECDEP"].ToString()),

                                               SturctureTypeName = dr["SturctureTypeName"].ToString() ?? ""
                                           }).ToList();
                }

                // When the row count was zero, this is the empty list and never null.
                return OuterPaymentsReportsList;
            }
            catch (Exception ex)
            {
                // Logged under this method's name, then rethrown.
                CommanCls.logerrors("ReportsOrclBAL", "GetAllAeoAndIecTdsDetailsById", ex);
                throw;
            }
        }
        /// <summary>
        /// Pages through AEO and IEC payments for a user and a ULB, filtered by accounts, date
        /// range and status. It returns one page of rows, and each row carries TotalCount.
        /// </summary>
        public List<AeoAndIecPaymentsReports> GetAllAeoAndIecPaymentsReports(string userId, string ulb, string debitAccountNumber, string creditAccountNumber, string fromDate, string toDate, string status,string sortOrder, string PageNo, string PageSize, int isAdjustMent)
        {
            try
            {
                clsEncr encryptDecrypt = new clsEncr();
                // Only userId arrives encrypted. The other filters are used as they are, apart
                // from the account numbers, which are encrypted below.
                userId = encryptDecrypt.DecryptStringAES(userId);
                List<AeoAndIecPaymentsReports> AeoAndIecPaymentsReportsList = new List<AeoAndIecPaymentsReports>();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = string.IsNullOrEmpty(userId) ? 0 : Convert.ToInt32(userId);
                // A null ulb becomes 0. An empty string is not covered by the ?? and makes
                // Convert.ToInt32 throw.
                cmd.Parameters.Add("v_ULB", OracleDbType.Int32).Value = Convert.ToInt32(ulb ?? "0");
                // The account filters are encrypted with the class-level decrypt object before
                // binding. The same columns are decrypted when read back, which suggests the
                // stored values are in encrypted form and the filter has to match that form.
                cmd.Parameters.Add("v_DebitAccountNumber", OracleDbType.NVarchar2).Value = decrypt.Encrypt(debitAccountNumber) ?? null;
                cmd.Parameters.Add("v_CreditAccountNumber", OracleDbType.NVarchar2).Value = decrypt.Encrypt(creditAccountNumber) ?? null;
                // Dates are passed as text, not as Oracle dates, so their format is whatever the
                // procedure parses.
                cmd.Parameters.Add("v_FromDate", OracleDbType.NVarchar2).Value = fromDate ?? null;
                cmd.Parameters.Add("v_ToDate", OracleDbType.NVarchar2).Value = toDate ?? null;
                cmd.Parameters.Add("v_Status", OracleDbType.NVarchar2).Value = status ?? null;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.NVarchar2).Value = sortOrder;
                // Convert.ToInt32 on a null string returns 0, but an empty or non-numeric page
                // number or size throws.
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = Convert.ToInt32(PageNo);
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = Convert.ToInt32(PageSize);
                // Convert.ToInt32 on an int returns the same value. The flag is passed through
                // unchanged.
                cmd.Parameters.Add("v_isAdjustMent", OracleDbType.Int32).Value = Convert.ToInt32(isAdjustMent);
                // The output cursor comes after all eleven inputs, in the order the procedure
                // declares them.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                
                // The procedure applies the filters, sorting and paging, and this method only maps
                // what it returns.
                DataTable dt = ClsOracleDataBase.GetDataTable("AEOANDIECPAYMENTSREPORTSLIST", cmd, "AccountMaster");
                if (dt.Rows.Count > 0)
                {
                    // Unlike the TDS lookups, the account columns here are decrypted without a
                    // DBNull check, so a null account column is handed to Decrypt as "".
                    AeoAndIecPaymentsReportsList = (from dr in dt.Rows.Cast<DataRow>()
                                           select new AeoAndIecPaymentsReports
                                           {
                                               // The two dates are formatted as day-month-year with
                                               // a 12-hour clock and an AM/PM designator. For
                                               // example, 14:07 becomes "02:07 PM" under an English
                                               // culture, and DBNull gives "".
                                               PaymentId = Convert.ToInt32(dr["Id"].ToString()),
                                               DebitAccountNumber = encryptDecrypt.Decrypt(dr["DebitAccountNumber"].ToString()),
                                               CreditAccountNumber = encryptDecrypt.Decrypt(dr["CreditAccountNumber"].ToString()) ?? "",
                                               DebitAccountName = encryptDecrypt.Decrypt(dr["DebitAccountName"].ToString()),
                                               CreditAccountName = encryptDecrypt.Decrypt(dr["CreditAccountName"].ToString()) ?? "",
                                               PayeeType = dr["PayeeType"].ToString() ?? "",
                                               Amount = Convert.ToDouble(dr["Amount"].ToString()),
                                               Comments = dr["Comments"].ToString(),
                                               TDS = Convert.ToDouble(dr["tds"].ToString()),
                                               RefNo = dr["RefNo"].ToString(),
                                               Status = dr["Status"].ToString(),
                                               TransactionStatus = dr["TransactionStatus"].ToString(),
                                               ExecutionDate = dr["ExecutionDate"] != DBNull.Value ? Convert.ToDateTime(dr["ExecutionDate"]).ToString("dd-MM-yyyy hh:mm tt") : "",
                                               DebitDate = dr["DebitDate"] != DBNull.Value ? Convert.ToDateTime(dr["DebitDate"]).ToString("dd-MM-yyyy hh:mm tt") : "",
                                               UlbName = dr["ULB"].ToString(),
                                               ExecutedBy = string.IsNullOrEmpty(dr["ExecutedBy"].ToString()) ? "" : (dr["ExecutedBy"].ToString().Split(' ').Length > 1 ? encryptDecrypt.Decrypt(dr["ExecutedBy"].ToString().Split(' ')[0]) + " " + encryptDecrypt.Decrypt(dr["ExecutedBy"].ToString().Split(' ')[1]) : encryptDecrypt.Decrypt(dr["ExecutedBy"].ToString())),
                                               SturctureTypeName = dr["SturctureTypeName"].ToString(),
                                               TotalCount = Convert.ToInt32(dr["TotalCount"].ToString() ?? "0"),
                                               RejectedRemark = dr["RejectedRemark"].ToString() ?? "",
                                               UtrNo = dr["utrnum"].ToString() ?? "",
                                               ChildUlbName = dr["CHILDULBNAME"].ToString() ?? "",

                                           }).ToList();
                }

                // An empty list is returned when the page has no rows.
                return AeoAndIecPaymentsReportsList;
            }
            catch (Exception ex)
            {
                // Logged, then rethrown with the original stack trace.
                CommanCls.logerrors("ReportsOrclBAL", "GetAllAeoAndIecPaymentsReports", ex);
                throw;
            }
        }

        /// <summary>
        /// Pages through payment transactions of every module for a user, with optional filters on
        /// reference number, module, transaction mode and TDS flag. It reads TRANSACTIONREPORTSLIST
        /// and reports each row's module and TDS flag.
        /// </summary>
        public List<AllPaymentTransactionReports> GetAllPaymentTransactionReports(string userId, string debitAccountNumber, string creditAccountNumber, string fromDate, string toDate, string status,string sortOrder, string PageNo, string PageSize,string refNo,string module, int isTds, string transMode)
        {
            try
            {
                clsEncr encryptDecrypt = new clsEncr();
                // Only the user id is AES-encrypted. An empty result is sent as 0.
                userId = encryptDecrypt.DecryptStringAES(userId);
                List<AllPaymentTransactionReports> AllPaymentTransactionReportsList = new List<AllPaymentTransactionReports>();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = string.IsNullOrEmpty(userId) ? 0 : Convert.ToInt32(userId);
                // The debit account filter may carry a suffix after a hyphen. For "ACC-label" only
                // "ACC" is encrypted and sent, and a null or empty value is sent as null.
                cmd.Parameters.Add("v_DebitAccountNumber", OracleDbType.NVarchar2).Value = !string.IsNullOrEmpty(debitAccountNumber) ? (decrypt.Encrypt(debitAccountNumber.Split('-')[0].ToString()) ?? null) : null; ;
                // The credit account is encrypted whole, without the hyphen split used for the
                // debit account.
                cmd.Parameters.Add("v_CreditAccountNumber", OracleDbType.NVarchar2).Value = decrypt.Encrypt(creditAccountNumber) ?? null;
                cmd.Parameters.Add("v_FromDate", OracleDbType.NVarchar2).Value = fromDate ?? null;
                cmd.Parameters.Add("v_ToDate", OracleDbType.NVarchar2).Value = toDate ?? null;
                cmd.Parameters.Add("v_Status", OracleDbType.NVarchar2).Value = status ?? null;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.NVarchar2).Value = sortOrder;
                // A null page number or size converts to 0. An empty or non-numeric value throws
                // FormatException.
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = Convert.ToInt32(PageNo);
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = Convert.ToInt32(PageSize);
                // The parameter order does not follow the method signature: v_tranMode comes
                // before v_module and v_isTDS. Under positional binding, this order has to match
                // the procedure, not the method.
                cmd.Parameters.Add("v_refno", OracleDbType.NVarchar2).Value = refNo ?? null;
                cmd.Parameters.Add("v_tranMode", OracleDbType.NVarchar2).Value = transMode ?? null;
                cmd.Parameters.Add("v_module", OracleDbType.NVarchar2).Value = module ?? null;
                cmd.Parameters.Add("v_isTDS", OracleDbType.Int32).Value = isTds;
                // This procedure's cursor is named p_cursor. It is still added last.
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // Filtering, sorting and paging happen inside TRANSACTIONREPORTSLIST.
                DataTable dt = ClsOracleDataBase.GetDataTable("TRANSACTIONREPORTSLIST", cmd, "AccountMaster");
                if (dt.Rows.Count > 0)
                {
                    // This projection uses CheckDecrypt instead of Decrypt for the account
                    // columns.
                    AllPaymentTransactionReportsList = (from dr in dt.Rows.Cast<DataRow>()
                                                        select new AllPaymentTransactionReports
                                                        {
                                                            PaymentId = Convert.ToInt32(dr["Id"].ToString()),

                                                            DebitAccountNumber = encryptDecrypt.CheckDecrypt(dr["DebitAccountNumber"].ToString()),
                                                            CreditAccountNumber = encryptDecrypt.CheckDecrypt(dr["CreditAccountNumber"].ToString()) ?? "",
                                                            DebitAccountName = encryptDecrypt.CheckDecrypt(dr["DebitAccountName"].ToString()),
                                                            CreditAccountName = encryptDecrypt.CheckDecrypt(dr["CreditAccountName"].ToString()).Replace("+", " ") ?? "",
                                                            Amount = Convert.ToDouble(dr["Amount"].ToString()),
                                                            Comments = dr["Comments"].ToString(),
                                                            RefNo = dr["RefNo"].ToString(),
                                                            Status = dr["status"].ToString(),
                                                            ExecutionDate = dr["ExecutionDate"] != DBNull.Value ? Convert.ToDateTime(dr["ExecutionDate"]).ToString("dd-MM-yyyy hh:mm tt") : "",
                                                            SturctureTypeName = dr["StructureTypeName"].ToString(),
                                                            TotalCount = Convert.ToInt32(dr["TotalCount"].ToString() ?? "0"),
                                                            Module = dr["Module"].ToString() ?? "",
                                                            IsTds = Convert.ToInt32(dr["IsTds"].ToString() ?? "0"),
                                                            TransactionStatus = dr["TransactionStatus"].ToString(),
                                                            UtrNo = dr["utrnum"].ToString() ?? "",
                                                            DebitDate = dr["DebitDate"] != DBNull.Value ? Convert.ToDateTime(dr["DebitDate"]).ToString("dd-MM-yyyy hh:mm tt") : ""
                                                        }).ToList();
                }

                // The list is empty when the page has no rows.
                return AllPaymentTransactionReportsList;
            }
            catch (Exception ex)
            {
                // Logged under this method's name, then rethrown.
                CommanCls.logerrors("ReportsOrclBAL", "GetAllPaymentTransactionReports", ex);
                throw;
            }
        }

        /// <summary>
        /// Pages through administrative payments for a user and a ULB. It takes the same filters
        /// and paging as the AEO and IEC report and reads them from ADMINPAYMENTSREPORTSLIST.
        /// </summary>
        public List<AdminPaymentsReports> GetAllAdminPaymentsReports(string userId, string ulb, string debitAccountNumber, string creditAccountNumber, string fromDate, string toDate, string status, string sortOrder, string PageNo, string PageSize, int isAdjustMent)
        {
            try
            {
                clsEncr encryptDecrypt = new clsEncr();
                // The encrypted user id is decrypted. An empty result is sent as 0.
                userId = encryptDecrypt.DecryptStringAES(userId);
                List<AdminPaymentsReports> AdminPaymentsReportsList = new List<AdminPaymentsReports>();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = string.IsNullOrEmpty(userId) ? 0 : Convert.ToInt32(userId);
                // A null ulb is sent as 0, while an empty string throws on conversion.
                cmd.Parameters.Add("v_ULB", OracleDbType.Int32).Value = Convert.ToInt32(ulb ?? "0");
                // As in the AEO and IEC report, both account filters are encrypted whole before
                // binding.
                cmd.Parameters.Add("v_DebitAccountNumber", OracleDbType.NVarchar2).Value = decrypt.Encrypt(debitAccountNumber) ?? null;
                cmd.Parameters.Add("v_CreditAccountNumber", OracleDbType.NVarchar2).Value = decrypt.Encrypt(creditAccountNumber) ?? null;
                cmd.Parameters.Add("v_FromDate", OracleDbType.NVarchar2).Value = fromDate ?? null;
                cmd.Parameters.Add("v_ToDate", OracleDbType.NVarchar2).Value = toDate ?? null;
                cmd.Parameters.Add("v_Status", OracleDbType.NVarchar2).Value = status ?? null;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.NVarchar2).Value = sortOrder;

                // A null page number or size becomes 0, and empty or non-numeric text throws.
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = Convert.ToInt32(PageNo);
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = Convert.ToInt32(PageSize);
                cmd.Parameters.Add("v_isAdjustMent", OracleDbType.Int32).Value = Convert.ToInt32(isAdjustMent);
                // Positional binding needs the cursor to come after the eleven input parameters,
                // matching the procedure.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;


                // The procedure does the filtering and paging, and the rows are only mapped here.
                DataTable dt = ClsOracleDataBase.GetDataTable("ADMINPAYMENTSREPORTSLIST", cmd, "AccountMaster");
                if (dt.Rows.Count > 0)
                {
                    // All four account columns are decrypted without DBNull checks or ??
                    // fallbacks. Unlike the AEO and IEC report, UlbName is set to "" here and
                    // ChildUlbName is not mapped.
                    AdminPaymentsReportsList = (from dr in dt.Rows.Cast<DataRow>()
                                                select new AdminPaymentsReports
                                                {
                                                    PaymentId = Convert.ToInt32(dr["Id"].ToString()),
                                                    DebitAccountNumber = encryptDecrypt.Decrypt(dr["DebitAccountNumber"].ToString()),
                                                    CreditAccountNumber = encryptDecrypt.Decrypt(dr["CreditAccountNumber"].ToString()),
                                                    DebitAccountName = encryptDecrypt.Decrypt(dr["DebitAccountName"].ToString()),
                                                    CreditAccountName = encryptDecrypt.Decrypt(dr["CreditAccountName"].ToString()),
                                                    Amount = Convert.ToDouble(dr["Amount"].ToString()),
                                                    Comments = dr["Comments"].ToString(),
                                                    TDS = Convert.ToDouble(dr["tds"].ToString()),
                                                    RefNo = dr["RefNo"].ToString(),
                                                    Status = dr["Status"].ToString(),
                                                    ExecutionDate = dr["ExecutionDate"] != DBNull.Value ? Convert.ToDateTime(dr["ExecutionDate"]).ToString("dd-MM-yyyy hh:mm tt") : "",
                                                    DebitDate = dr["DebitDate"] != DBNull.Value ? Convert.ToDateTime(dr["DebitDate"]).ToString("dd-MM-yyyy hh:mm tt") : "",
                                                    UlbName = "",
                                                    ExecutedBy = string.IsNullOrEmpty(dr["ExecutedBy"].ToString()) ? "" : (dr["ExecutedBy"].ToString().Split(' ').Length > 1 ? encryptDecrypt.Decrypt(dr["ExecutedBy"].ToString().Split(' ')[0]) + " " + encryptDecrypt.Decrypt(dr["ExecutedBy"].ToString().Split(' ')[1]) : encryptDecrypt.Decrypt(dr["ExecutedBy"].ToString())),
                                                    SturctureTypeName = dr["SturctureTypeName"].ToString(),
                                                    TotalCount = Convert.ToInt32(dr["TotalCount"].ToString() ?? "0"),
                                                    RejectedRemark = dr["RejectedRemark"].ToString() ?? "",
                                                    UtrNo = dr["utrnum"].ToString() ?? "",

                                                }).ToList();
                }

                // An empty list is returned when there are no rows, never null.
                return AdminPaymentsReportsList;
            }
            catch (Exception ex)
            {
                // Logged, then rethrown unchanged to the caller.
                CommanCls.logerrors("ReportsOrclBAL", "GetAllAdminPaymentsReports", ex);
                throw;
            }
        }
    }
}
