/*
 * Wraps Oracle stored procedures that read payment transaction statuses, mark payments failed or
 * successful, change or approve a payment status, check UTR numbers and load tax details. Most
 * public methods take an AES-encrypted id string, decrypt it with clsEncr, convert it to Int32,
 * bind named parameters plus an output ref cursor, and hand the command with a procedure name to
 * ClsOracleDataBase.GetDataTable. Each method reduces the returned table to one thing: the first
 * row's transactionstatus, a fixed word, a boolean from a Result column, or a list of mapped rows.
 * The two status-change entry points validate the DTO first, then call a private executor and turn
 * its boolean into a 200 or 500 response, or 400 for invalid input. Every try block logs through
 * CommanCls.logerrors and rethrows, so callers still receive the exception.
 */
using LMSBankApi.DAL;
using LMSBankApi.DTOs;
using LMSBankApi.Models;
using Oracle.ManagedDataAccess.Client;
using PostingSchedular;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace LMSBankApi.Services
{
    public partial class ReportsOrclBAL
    {
        /// <summary>
        /// Looks up an admin-expense payment's transaction status by its payment tracking id. Id
        /// must decrypt to a string that parses as a 32-bit integer, otherwise Convert.ToInt32
        /// throws FormatException or OverflowException, which the catch logs and rethrows. Only the
        /// transactionstatus of the first cursor row is used; when the procedure returns no rows or
        /// GetDataTable returns null, the result is an empty string.
        /// </summary>
        public string GetAdminExpenseTransactionStatus(string Id, int istds)
        {
            try
            {
                clsEncr ObjEncr = new clsEncr();
                // The command carries only parameters; the procedure name is passed to
                // GetDataTable separately along with this command.
                OracleCommand cmd = new OracleCommand();
                string retParameter = "";

                // Decrypt Id
                Id = ObjEncr.DecryptStringAES(Id);

                // Add parameters for stored procedure
                cmd.Parameters.Add("p_paymentTrackingId", OracleDbType.Int32).Value = Convert.ToInt32(Id);
                // istds is bound unchanged; this method does not interpret it.
                cmd.Parameters.Add("p_istds", OracleDbType.Int32).Value = istds;

                // Output parameter
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                // Get data
                DataTable dt = ClsOracleDataBase.GetDataTable("GETADMINEXPENSETRANSACTIONSTATUSBYPAYMENTTRACKINGID", cmd);

                // Both checks matter: a null table or an empty cursor leaves retParameter as the
                // empty string instead of reaching Rows[0].
                if (dt != null && dt.Rows.Count > 0)
                {
                    retParameter = dt.Rows[0]["transactionstatus"].ToString() ?? "";
                }

                // Return result
                return retParameter;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(ReportsOrclBAL),nameof(GetAdminExpenseTransactionStatus),ex);
                // A bare throw keeps the original stack trace after logging, so the caller still
                // sees the real exception.
                throw;
            }
        }

        /// <summary>
        /// Same lookup as GetAdminExpenseTransactionStatus, but keyed by a transaction queue id
        /// bound as p_transactionqueueId and run through a different procedure. Callers must pass
        /// the encrypted queue id, not a payment tracking id; both are plain integers, and the
        /// method does not tell them apart.
        /// </summary>
        public string GetAdminExpenseTransactionStatusByTransactionId(string Id, int istds)
        {
            try
            {
                clsEncr ObjEncr = new clsEncr();
                OracleCommand cmd = new OracleCommand();
                string retParameter = "";

                // Decrypt the ID
                Id = ObjEncr.DecryptStringAES(Id);

                // Add parameters for the stored procedure
                cmd.Parameters.Add("p_transactionqueueId", OracleDbType.Int32).Value = Convert.ToInt32(Id);
                cmd.Parameters.Add("p_istds", OracleDbType.Int32).Value = istds;

                // Output parameter
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                // Execute the stored procedure and get the DataTable
                DataTable dt = ClsOracleDataBase.GetDataTable("GETADMINEXPENSETRANSACTIONSTATUSBYTRANSID", cmd);

                // Check if data is returned and assign the result
                if (dt != null && dt.Rows.Count > 0)
                {
                    retParameter = dt.Rows[0]["transactionstatus"].ToString() ?? "";
                }

                // Return the result
                return retParameter;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(ReportsOrclBAL), nameof(GetAdminExpenseTransactionStatusByTransactionId), ex);
                throw; // Re-throw the exception after logging it
            }
        }

        /// <summary>
        /// AeoAndIec counterpart of GetAdminExpenseTransactionStatus, with the same decryption,
        /// integer parsing, first-row read and empty-string result when no rows come back.
        /// </summary>
        public string GetAeoAndIecTransactionStatus(string Id, int? istds)
        {
            try
            {
                clsEncr ObjEncr = new clsEncr();
                OracleCommand cmd = new OracleCommand();
                string retParameter = "";

                // Decrypt Id
                Id = ObjEncr.DecryptStringAES(Id);

                // Add parameters for stored procedure
                cmd.Parameters.Add("p_paymentTrackingId", OracleDbType.Int32).Value = Convert.ToInt32(Id);
                // istds is nullable here and is assigned to the parameter as given, null included.
                cmd.Parameters.Add("p_istds", OracleDbType.Int32).Value = istds;

                // Output parameter
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                // Get data
                DataTable dt = ClsOracleDataBase.GetDataTable("GETAEOANDIECTRANSACTIONSTATUSBYPAYMENTTRACKINGID", cmd);

                if (dt != null && dt.Rows.Count > 0)
                {
                    retParameter = dt.Rows[0]["transactionstatus"].ToString() ?? "";
                }

                // Return result
                return retParameter;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(ReportsOrclBAL), nameof(GetAeoAndIecTransactionStatus), ex);
                throw;
            }
        }

        /// <summary>
        /// Queue-id lookup for AeoAndIec payments, with the same parameter layout as
        /// GetAdminExpenseTransactionStatusByTransactionId.
        /// </summary>
        public string GetAeoAndIecTransactionStatusByTransactionId(string Id, int? istds)
        {
            try
            {
                clsEncr ObjEncr = new clsEncr();
                OracleCommand cmd = new OracleCommand();
                string retParameter = "";

                // Decrypt the ID
                Id = ObjEncr.DecryptStringAES(Id);

                // Add parameters for the stored procedure
                cmd.Parameters.Add("p_transactionqueueId", OracleDbType.Int32).Value = Convert.ToInt32(Id);
                // Nullable istds is passed through unchanged, as in GetAeoAndIecTransactionStatus.
                cmd.Parameters.Add("p_istds", OracleDbType.Int32).Value = istds;

                // Output parameter
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                // Execute the stored procedure and get the DataTable
                DataTable dt = ClsOracleDataBase.GetDataTable("GETAEOANDIECTRANSACTIONSTATUSBYPAYMENTTRANSID", cmd);

                // Check if data is returned and assign the result
                if (dt != null && dt.Rows.Count > 0)
                {
                    retParameter = dt.Rows[0]["transactionstatus"].ToString() ?? "";
                }

                // Return the result
                return retParameter;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(ReportsOrclBAL), nameof(GetAeoAndIecTransactionStatusByTransactionId), ex);
                throw; // Re-throw the exception after logging it
            }
        }

        /// <summary>
        /// Entry point for a manual payment status change. Returns 400 when the DTO fails
        /// IsRequestValidForPaymentStatusChange, 200 when the procedure reports Result 1, and 500
        /// for any other outcome. There is no try/catch here, so exceptions from
        /// ExecutePaymentStatusChange reach the caller instead of becoming a 500 response.
        /// </summary>
        public CommonResponseDto<string> ChangePaymentStatus(ChangePaymentStatusDto input)
        {
            if (IsRequestValidForPaymentStatusChange(input))
            {
                var result = ExecutePaymentStatusChange(input);
                if (result)
                {
                    return new CommonResponseDto<string>
                    {
                        status = 200,
                        message = "Status Change Successfully."
                    };
                }

                return new CommonResponseDto<string>
                {
                    status = 500,
                    message = "something went wrong."
                };
            }

            return new CommonResponseDto<string>
            {
                status = 400,
                message = "Invalid Request Body."
            };
        }

        /// <summary>
        /// Returns true when CHECK_UTR_EXISTS yields at least one row for the UTR number, and false
        /// for a null table or an empty cursor. utrNo is bound as given, and exceptions are neither
        /// caught nor logged here.
        /// </summary>
        public bool CheckUtrExists(string utrNo)
        {
            OracleCommand cmd = new OracleCommand();

            cmd.Parameters.Add("p_utrNo", OracleDbType.Varchar2).Value = utrNo;
            cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

            DataTable dt = ClsOracleDataBase.GetDataTable("CHECK_UTR_EXISTS", cmd);
            return dt != null && dt.Rows.Count > 0;
        }

        /// <summary>
        /// Entry point for approving or rejecting a status change, with the same 400/200/500
        /// mapping as ChangePaymentStatus. Validation goes through
        /// IsRequestValidForAuthorizationStatusChange, so UtrNo and Status are not required here.
        /// </summary>
        public CommonResponseDto<string> ApproveRejectPaymentStatusChange(ChangePaymentStatusDto input)
        {
            if (IsRequestValidForAuthorizationStatusChange(input))
            {
                var result = ExecuteApproveRejectPamentStatusChange(input);
                if (result)
                {
                    return new CommonResponseDto<string>
                    {
                        status = 200,
                        message = "Status Change Successfully."
                    };
                }

                return new CommonResponseDto<string>
                {
                    status = 500,
                    message = "something went wrong."
                };
            }

            return new CommonResponseDto<string>
            {
                status = 400,
                message = "Invalid Request Body."
            };
        }

        /// <summary>
        /// Assigns to the class-level cmd rather than a local, so the command object is shared with
        /// the other methods of the same instance that also set cmd. Unlike
        /// ExecutePaymentStatusChange, PaymentType is sent as the caller's raw string.
        /// </summary>
        private bool ExecuteApproveRejectPamentStatusChange(ChangePaymentStatusDto input)
        {
            cmd = new OracleCommand();
            cmd.Parameters.Add("p_paymentId", OracleDbType.Int32).Value = input.PaymentId;
            cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = input.UserId;
            cmd.Parameters.Add("p_paymentType", OracleDbType.Varchar2).Value = input.PaymentType;
            cmd.Parameters.Add("p_approveReject", OracleDbType.Varchar2).Value = input.ApproveReject;
            cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

            DataTable dt = ClsOracleDataBase.GetDataTable("APPROVEREJECTPAYMENTSTATUSCHANGE", cmd);
            if (dt != null)
            {
                // The Result column decides the outcome: "1" gives true, any other integer such as
                // 0 gives false, and a non-numeric value makes Convert.ToInt32 throw.
                int result = Convert.ToInt32(dt.Rows[0]["Result"].ToString());
                if (result == 1)
                    return true;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Maps the textual PaymentType to the numeric code bound as p_paymentType: PROJECT to 1,
        /// AEOIEC to 2 and ADMIN to 3. The switch is case-sensitive, so "admin" or any unlisted
        /// value falls through and sends 0.
        /// </summary>
        private bool ExecutePaymentStatusChange(ChangePaymentStatusDto input)
        {
            int paymentType = 0;
            switch (input.PaymentType)
            {
                case "PROJECT":
                    paymentType = 1;
                    break;
                case "AEOIEC":
                    paymentType = 2;
                    break;
                case "ADMIN":
                    paymentType = 3;
                    break;
            }

            // A fresh command replaces whatever the shared cmd field held, so parameters from an
            // earlier call on the same instance are not carried over.
            cmd = new OracleCommand();
            cmd.Parameters.Add("p_paymentId", OracleDbType.Int32).Value = input.PaymentId;
            cmd.Parameters.Add("p_utrNo", OracleDbType.Varchar2).Value = input.UtrNo;
            cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = input.UserId;
            // The numeric code goes here, not the original text; for example, a PaymentType of
            // "AEOIEC" reaches the procedure as 2.
            cmd.Parameters.Add("p_paymentType", OracleDbType.Varchar2).Value = paymentType;
            cmd.Parameters.Add("p_status", OracleDbType.Varchar2).Value = input.Status;
            // Remark is not validated, so it may be null or blank when sent.
            cmd.Parameters.Add("p_remark", OracleDbType.Varchar2).Value = input.Remark;
            cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

            DataTable dt = ClsOracleDataBase.GetDataTable("CHANGEPAYMENTSTATUSBYPAYMENTTYPE", cmd);
            if (dt != null)
            {
                // Same rule as in the approve/reject executor: only an integer Result of 1 counts
                // as success.
                int result = Convert.ToInt32(dt.Rows[0]["Result"].ToString());
                if (result == 1)
                    return true;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Requires a non-null DTO, positive PaymentId and UserId, and non-blank PaymentType and
        /// ApproveReject. For example, PaymentId 0 or an ApproveReject made only of spaces returns
        /// false, which leads to a 400 response. PaymentType is checked only for being non-blank.
        /// </summary>
        private bool IsRequestValidForAuthorizationStatusChange(ChangePaymentStatusDto input)
        {
            if (input == null) return false;

            return input.PaymentId > 0
                && input.UserId > 0
                && !string.IsNullOrWhiteSpace(input.PaymentType)
                && !string.IsNullOrWhiteSpace(input.ApproveReject);
        }

        /// <summary>
        /// Requires positive ids and non-blank PaymentType, UtrNo and Status. A blank Remark still
        /// passes. A PaymentType other than PROJECT, AEOIEC or ADMIN also passes here, but
        /// ExecutePaymentStatusChange later sends it as code 0.
        /// </summary>
        private bool IsRequestValidForPaymentStatusChange(ChangePaymentStatusDto input)
        {
            if (input == null) return false;

            return input.PaymentId > 0
                && input.UserId > 0
                && !string.IsNullOrWhiteSpace(input.PaymentType)
                && !string.IsNullOrWhiteSpace(input.UtrNo)
                && !string.IsNullOrWhiteSpace(input.Status);
        }

        /// <summary>
        /// Marks a payment as failed through the procedure selected by reportType, recording
        /// newRefNo against it. paymentId and userId both arrive AES-encrypted and must decrypt to
        /// integers. Returns "Failed" when the procedure's cursor has at least one row and an empty
        /// string otherwise; the row contents are never read.
        /// </summary>
        public string MarkedAsFail(string paymentId, string newRefNo, string userId, int istds, string reportType = "")
        {
            try
            {
                clsEncr ObjEncr = new clsEncr();
                PaymentsServices paymentsServices = new PaymentsServices();
                OracleCommand cmd = new OracleCommand();
                string retParameter = "";

                // Decryption
                paymentId = ObjEncr.DecryptStringAES(paymentId);
                // userId is decrypted as well, so callers must supply both ids encrypted for
                // DecryptStringAES.
                userId = ObjEncr.DecryptStringAES(userId);

                // Determine procedure name based on reportType
                string procedureName = "";
                // Upper-casing makes the match case-insensitive; for example, "aeoiec" selects the
                // AeoAndIec procedure. An empty or unrecognised reportType falls to the default
                // and runs the project procedure. A null reportType throws NullReferenceException
                // before any database call, and the catch logs and rethrows it.
                switch (reportType.ToUpper())
                {
                    case "ADMIN":
                        procedureName = "UPDATEPAYMENTSSTATUSADMINEXPENSEMARKEDASFAIL";
                        break;
                    case "AEOIEC":
                        procedureName = "UPDATEPAYMENTSSTATUSAEONIECMARKEDASFAIL";
                        break;
                    case "PROJECT":
                    default:
                        procedureName = "UPDATEPAYMENTSSTATUSMARKEDASFAIL";
                        break;
                }

                // Add parameters for the stored procedure
                cmd.Parameters.Add("p_paymentTrackingId", OracleDbType.Int32).Value = Convert.ToInt32(paymentId);
                // newRefNo is bound as given, next to the decrypted id. Whichever procedure was
                // selected above receives that id under the name p_paymentTrackingId.
                cmd.Parameters.Add("p_newRefNo", OracleDbType.Varchar2).Value = newRefNo;
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(userId);
                cmd.Parameters.Add("p_istds", OracleDbType.Int32).Value = istds;
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                // Execute the stored procedure and get the DataTable
                DataTable dt = ClsOracleDataBase.GetDataTable(procedureName, cmd);

                // Log the execution
                CommanCls.logerrors(
                    nameof(ReportsOrclBAL),
                    nameof(MarkedAsFail),
                    "Marked As Fail Running for " + reportType + " using " + procedureName
                );

                // Check result
                if (dt != null && dt.Rows.Count > 0)
                {
                    // "Failed" here means the mark-as-fail call returned rows, not that this
                    // method failed.
                    retParameter = "Failed";
                    // logerrors also accepts a plain message and serves as a progress log. The
                    // earlier "Running" entry is written whether or not rows came back; this one
                    // only when they did.
                    CommanCls.logerrors(
                        nameof(ReportsOrclBAL),
                        nameof(MarkedAsFail),
                        "Marked As Fail Compeleted"
                    );
                }

                // Return the result
                return retParameter;
            }
            catch (Exception ex)
            {
                // Log the exception
                CommanCls.logerrors(nameof(ReportsOrclBAL), nameof(MarkedAsFail), ex);
                throw;
            }
        }


        /// <summary>
        /// Admin-expense-only variant of MarkedAsFail. It always runs the admin procedure and binds
        /// the id as p_adminExpensePaymentTrackingId. Decryption, integer parsing, logging and the
        /// "Failed" or empty result follow the same rules.
        /// </summary>
        public string AdminExpenseMarkedAsFail(string paymentId, string newRefNo, string userId, int istds)
        {
            try
            {
                clsEncr ObjEncr = new clsEncr();
                PaymentsServices paymentsServices = new PaymentsServices();
                OracleCommand cmd = new OracleCommand();
                string retParameter = "";

                // Decryption
                paymentId = ObjEncr.DecryptStringAES(paymentId);
                userId = ObjEncr.DecryptStringAES(userId);

                // Add parameters for the stored procedure
                cmd.Parameters.Add("p_adminExpensePaymentTrackingId", OracleDbType.Int32).Value = Convert.ToInt32(paymentId);
                cmd.Parameters.Add("p_newRefNo", OracleDbType.Varchar2).Value = newRefNo;
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(userId);
                cmd.Parameters.Add("p_istds", OracleDbType.Int32).Value = istds;

                // Output parameter
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                // Execute the stored procedure and get the DataTable
                DataTable dt = ClsOracleDataBase.GetDataTable("UPDATEPAYMENTSSTATUSADMINEXPENSEMARKEDASFAIL", cmd);

                // Log the execution
                CommanCls.logerrors(nameof(ReportsOrclBAL), nameof(AdminExpenseMarkedAsFail), "Marked As Fail Running");

                // Check the result
                if (dt != null && dt.Rows.Count > 0)
                {
                    retParameter = "Failed";
                    CommanCls.logerrors(nameof(ReportsOrclBAL), nameof(AdminExpenseMarkedAsFail), "Marked As Fail Compeleted");
                }

                return retParameter;
            }
            catch (Exception ex)
            {
                // Log the exception
                CommanCls.logerrors(nameof(ReportsOrclBAL), nameof(AdminExpenseMarkedAsFail), ex);
                throw;
            }
        }

        /// <summary>
        /// AeoAndIec-only variant of MarkedAsFail that binds the id as p_aeoAndIecPaymentId. Its
        /// istds is nullable and passed through unchanged.
        /// </summary>
        public string AeoAndIecMarkedAsFail(string paymentId, string newRefNo, string userId, int? istds)
        {
            try
            {
                clsEncr ObjEncr = new clsEncr();
                PaymentsServices paymentsServices = new PaymentsServices();
                OracleCommand cmd = new OracleCommand();
                string retParameter = "";

                // Decryption
                paymentId = ObjEncr.DecryptStringAES(paymentId);
                userId = ObjEncr.DecryptStringAES(userId);

                // Add parameters for the stored procedure
                cmd.Parameters.Add("p_aeoAndIecPaymentId", OracleDbType.Int32).Value = Convert.ToInt32(paymentId);
                cmd.Parameters.Add("p_newRefNo", OracleDbType.Varchar2).Value = newRefNo;
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(userId);
                cmd.Parameters.Add("p_istds", OracleDbType.Int32).Value = istds;

                // Output parameter
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                // Execute the stored procedure and get the DataTable
                DataTable dt = ClsOracleDataBase.GetDataTable("UPDATEPAYMENTSSTATUSAEONIECMARKEDASFAIL", cmd);

                // Log the execution
                CommanCls.logerrors(nameof(ReportsOrclBAL), nameof(AeoAndIecMarkedAsFail), "Marked As Fail Running");

                // Check the result
                if (dt != null && dt.Rows.Count > 0)
                {
                    retParameter = "Failed";
                    CommanCls.logerrors(nameof(ReportsOrclBAL), nameof(AeoAndIecMarkedAsFail), "Marked As Fail Compeleted");
                }

                return retParameter;
            }
            catch (Exception ex)
            {
                // Log the exception
                CommanCls.logerrors(nameof(ReportsOrclBAL), nameof(AeoAndIecMarkedAsFail), ex);
                throw;
            }
        }

        /// <summary>
        /// Success counterpart of MarkedAsFail. reportType picks the admin, AeoAndIec or default
        /// project procedure in the same way, and the return is "Successful" when the cursor has
        /// rows, otherwise an empty string.
        /// </summary>
        public string MarkedAsSuccess(string paymentId, string newRefNo, string userId, int istds, string reportType = "")
        {
            try
            {
                clsEncr ObjEncr = new clsEncr();
                PaymentsServices paymentsServices = new PaymentsServices();
                OracleCommand cmd = new OracleCommand();
                string retParameter = "";

                // Decryption
                paymentId = ObjEncr.DecryptStringAES(paymentId);
                userId = ObjEncr.DecryptStringAES(userId);

                // Determine procedure name based on reportType
                string procedureName = "";
                // Same case-insensitive selection as in MarkedAsFail: "" and "PROJECT" both reach
                // the project procedure, and a null reportType throws before any database call.
                switch (reportType.ToUpper())
                {
                    case "ADMIN":
                        procedureName = "UPDATEPAYMENTSSTATUSADMINEXPENSEMARKEDASSUCCESS";
                        break;
                    case "AEOIEC":
                        procedureName = "UPDATEPAYMENTSSTATUSAEONIECMARKEDASSUCCESS";
                        break;
                    case "PROJECT":
                    default:
                        procedureName = "UPDATEPAYMENTSSTATUSMARKEDASSUCCESS";
                        break;
                }

                // Add parameters
                cmd.Parameters.Add("p_paymentTrackingId", OracleDbType.Int32).Value = Convert.ToInt32(paymentId);
                cmd.Parameters.Add("p_newRefNo", OracleDbType.Varchar2).Value = newRefNo;
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(userId);
                cmd.Parameters.Add("p_istds", OracleDbType.Int32).Value = istds;
                // The procedure runs before the progress log is written, so a database exception
                // skips that log and goes straight to the catch.
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                // Execute procedure
                DataTable dt = ClsOracleDataBase.GetDataTable(procedureName, cmd);

                // Log
                CommanCls.logerrors(nameof(ReportsOrclBAL), nameof(MarkedAsSuccess), "Marked As Success Running for " + reportType + " using " + procedureName);

                // Check the result
                if (dt != null && dt.Rows.Count > 0)
                {
                    // As with "Failed", only the presence of a row is checked; its columns are
                    // ignored.
                    retParameter = "Successful";
                    CommanCls.logerrors(nameof(ReportsOrclBAL), nameof(MarkedAsSuccess), "Marked As Success Compeleted");
                }

                return retParameter;
            }
            catch (Exception ex)
            {
                // Log the exception
                CommanCls.logerrors(nameof(ReportsOrclBAL), nameof(MarkedAsSuccess), ex);
                throw;
            }
        }

        /// <summary>
        /// Admin-expense-only success marker that uses the same parameter names as
        /// AdminExpenseMarkedAsFail. It returns "Successful" when rows come back, otherwise an
        /// empty string.
        /// </summary>
        public string AdminExpenseMarkedAsSuccess(string paymentId, string newRefNo, string userId, int istds)
        {
            try
            {
                clsEncr ObjEncr = new clsEncr();
                PaymentsServices paymentsServices = new PaymentsServices();
                OracleCommand cmd = new OracleCommand();
                string retParameter = "";

                // Decryption
                paymentId = ObjEncr.DecryptStringAES(paymentId);
                userId = ObjEncr.DecryptStringAES(userId);

                // Add parameters for the stored procedure
                cmd.Parameters.Add("p_adminExpensePaymentTrackingId", OracleDbType.Int32).Value = Convert.ToInt32(paymentId);
                cmd.Parameters.Add("p_newRefNo", OracleDbType.Varchar2).Value = newRefNo;
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(userId);
                cmd.Parameters.Add("p_istds", OracleDbType.Int32).Value = istds;

                // Output parameter
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                // Execute the stored procedure and get the DataTable
                DataTable dt = ClsOracleDataBase.GetDataTable("UPDATEPAYMENTSSTATUSADMINEXPENSEMARKEDASSUCCESS", cmd);

                // Log the execution
                CommanCls.logerrors(nameof(ReportsOrclBAL), nameof(AdminExpenseMarkedAsSuccess), "Marked As Fail Running");

                // Check the result
                if (dt != null && dt.Rows.Count > 0)
                {
                    retParameter = "Successful";
                    CommanCls.logerrors(nameof(ReportsOrclBAL), nameof(AdminExpenseMarkedAsSuccess), "Marked As Fail Compeleted");
                }

                return retParameter;
            }
            catch (Exception ex)
            {
                // Log the exception
                CommanCls.logerrors(nameof(ReportsOrclBAL), nameof(AdminExpenseMarkedAsSuccess), ex);
                throw;
            }
        }

        /// <summary>
        /// AeoAndIec-only success marker, mirroring AeoAndIecMarkedAsFail, including its nullable
        /// istds.
        /// </summary>
        public string AeoAndIecMarkedAsSuccess(string paymentId, string newRefNo, string userId, int? istds)
        {
            try
            {
                clsEncr ObjEncr = new clsEncr();
                PaymentsServices paymentsServices = new PaymentsServices();
                OracleCommand cmd = new OracleCommand();
                string retParameter = "";

                // Decryption
                paymentId = ObjEncr.DecryptStringAES(paymentId);
                userId = ObjEncr.DecryptStringAES(userId);

                // Add parameters for the stored procedure
                cmd.Parameters.Add("p_aeoAndIecPaymentId", OracleDbType.Int32).Value = Convert.ToInt32(paymentId);
                cmd.Parameters.Add("p_newRefNo", OracleDbType.Varchar2).Value = newRefNo;
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(userId);
                cmd.Parameters.Add("p_istds", OracleDbType.Int32).Value = istds;

                // Output parameter
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                // Execute the stored procedure and get the DataTable
                DataTable dt = ClsOracleDataBase.GetDataTable("UPDATEPAYMENTSSTATUSAEONIECMARKEDASSUCCESS", cmd);

                // Log the execution
                CommanCls.logerrors(nameof(ReportsOrclBAL), nameof(AeoAndIecMarkedAsSuccess), "Marked As Fail Running");

                // Check the result
                if (dt != null && dt.Rows.Count > 0)
                {
                    retParameter = "Successful";
                    CommanCls.logerrors(nameof(ReportsOrclBAL), nameof(AeoAndIecMarkedAsSuccess), "Marked As Fail Compeleted");
                }

                return retParameter;
            }
            catch (Exception ex)
            {
                // Log the exception
                CommanCls.logerrors(nameof(ReportsOrclBAL), nameof(AeoAndIecMarkedAsSuccess), ex);
                throw;
            }
        }

        /// <summary>
        /// Loads tax and account details for one payment of a given type. Unlike the status
        /// methods, paymentId arrives as a plain integer and is not decrypted. Each row becomes a
        /// PaymentsReports, with account numbers and names decrypted by the static
        /// clsEncr.DecryptString and the amount and tax columns converted to double. An empty
        /// cursor returns an empty list.
        /// </summary>
        public List<PaymentsReports> GetPaymentTaxDetailsbyPaymentIdAndType(int paymentId, string type)
        {
            try
            {
                // A zero paymentId or a blank type raises ArgumentNullException, which this
                // method's own catch logs and rethrows. Negative ids are not rejected here.
                if (paymentId == 0 || string.IsNullOrWhiteSpace(type))
                {
                    throw new ArgumentNullException();
                }

                List<PaymentsReports> paymentList = new List<PaymentsReports>();
                // Uses the shared cmd field, like the status-change executors, and resets it with
                // a fresh command first.
                cmd = new OracleCommand();

                // Add parameters for the stored procedure
                cmd.Parameters.Add("v_paymentId", OracleDbType.Int32).Value = paymentId;
                // type is lower-cased before binding, so "ADMIN" and "Admin" both reach the
                // procedure as "admin".
                cmd.Parameters.Add("v_paymentType", OracleDbType.Varchar2).Value = type.ToLower();

                // Output parameter
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                // Execute the stored procedure and get the DataTable
                DataTable dt = ClsOracleDataBase.GetDataTable("GETPAYMENTSTAXDETAILSBYIDANDTYPE", cmd);

                // Check if data is returned
                if (dt.Rows.Count > 0)
                {
                    paymentList = dt.Rows.Cast<DataRow>().Select(dr => new PaymentsReports
                    {
                        PaymentId = Convert.ToInt32(dr["Id"]),
                        DebitAccountNumber = clsEncr.DecryptString(dr["DebitAccountNumber"].ToString()),
                        CreditAccountNumber = clsEncr.DecryptString(dr["CreditAccountNumber"].ToString()),
                        DebitAccountName = clsEncr.DecryptString(dr["DebitAccountName"].ToString()),
                        CreditAccountName = clsEncr.DecryptString(dr["CreditAccountName"].ToString()),
                        Amount = Convert.ToDouble(dr["Amount"]),
                        Comments = dr["Comments"].ToString(),
                        RefNo = dr["RefNo"].ToString(),
                        Status = dr["Status"].ToString(),
                        IT = Convert.ToDouble(dr["IT"]),
                        CGST = Convert.ToDouble(dr["CGST"]),
                        SGST = Convert.ToDouble(dr["SGST"]),
                        IGST = Convert.ToDouble(dr["IGST"]),
                        SECDEP = Convert.ToDouble(dr["SECDEP"]),
                        SturctureTypeName = dr["SturctureTypeName"].ToString() ?? ""
                    }).ToList();
                }

                return paymentList;
            }
            catch (Exception ex)
            {
                // Logged with the class and method names before rethrowing, so the caller still
                // sees an argument or conversion failure.
                CommanCls.logerrors(nameof(ReportsOrclBAL), nameof(GetPaymentTaxDetailsbyPaymentIdAndType), ex);
                throw;
            }
        }
    }
}
