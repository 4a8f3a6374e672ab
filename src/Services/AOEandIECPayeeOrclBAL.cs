/*
 * Wraps Oracle stored procedures that list, save, review, authorize and report on A&OE and IEC
 * payee records. Each public method usually decrypts its incoming string arguments with
 * DecryptStringAES, builds an OracleCommand with named parameters, runs a procedure through
 * ClsOracleDataBase, and maps the returned rows into model objects. Names, e-mail, mobile number,
 * address and account number are stored encrypted, so values pass through Encrypt on the way in
 * and Decrypt on the way out. AddEditPayee chains a name check, an account check, the save,
 * joint-member updates and a pass that encrypts any audit history values that isEncrypted cannot
 * decrypt.
 */
using LMSBankApi.APIModels;
using LMSBankApi.DAL;
using LMSBankApi.Models;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Web;

namespace LMSBankApi.Services
{
    /// <summary>
    /// Holds no payee state of its own. Most methods reassign the shared cmd field before adding
    /// parameters, so each call starts with an empty parameter list, while a few methods build a
    /// local OracleCommand instead.
    /// </summary>
    public class AOEandIECPayeeOrclBAL
    {
        /// <summary>
        /// Used only by GetPayeeList. The other methods create their own clsEncr instance per call.
        /// </summary>
        clsEncr encryptDecrypt = new clsEncr();
        /// <summary>
        /// Replaced with a new OracleCommand at the start of each method that uses it, so
        /// parameters from one call never carry into the next.
        /// </summary>
        private OracleCommand cmd;
        /// <summary>
        /// Every filter argument arrives as an AES-encrypted string and is decrypted first. Empty
        /// filters become null parameters. Name, e-mail, mobile and creator filters are
        /// re-encrypted with Encrypt, so they reach the procedure in the same encrypted form as the
        /// stored columns. The procedure returns one page of rows plus a total count, and each row
        /// is decrypted back into an AOEandIECPayee. Any failure, including a bad conversion, is
        /// rethrown to the caller.
        /// </summary>
        public List<AOEandIECPayee> GetPayeeList(string userId, string PayeeId, string PageNo, string PageSize, string PayeeName, string PayeeType, string jobCardNumber, string EmailId, string MobileNumber, string CreatedBy, DateTime? CreatedDate, string RequestType, string Status, string SortOrder, string flag)
        {
            try
            {
                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "GetPayeeList", "decrypt string", "Step 2");
                userId = encryptDecrypt.DecryptStringAES(userId);
                PayeeId = encryptDecrypt.DecryptStringAES(PayeeId);
                PageNo = encryptDecrypt.DecryptStringAES(PageNo);
                PageSize = encryptDecrypt.DecryptStringAES(PageSize);
                PayeeName = encryptDecrypt.DecryptStringAES(PayeeName);
                PayeeType = encryptDecrypt.DecryptStringAES(PayeeType);
                jobCardNumber = encryptDecrypt.DecryptStringAES(jobCardNumber);
                EmailId = encryptDecrypt.DecryptStringAES(EmailId);
                MobileNumber = encryptDecrypt.DecryptStringAES(MobileNumber);
                CreatedBy = encryptDecrypt.DecryptStringAES(CreatedBy);
                RequestType = encryptDecrypt.DecryptStringAES(RequestType);
                Status = encryptDecrypt.DecryptStringAES(Status);
                SortOrder = encryptDecrypt.DecryptStringAES(SortOrder);
                flag = encryptDecrypt.DecryptStringAES(flag);
                // A client can send the literal text "null" for the creator filter. It is treated
                // the same as an empty filter, so v_CreatedBy is sent as null rather than as an
                // encrypted "null".
                if (CreatedBy == "null")
                {
                    CreatedBy = "";
                }
                flag = (flag == "") ? "Get" : flag;
                DataSet ds;
                List<AOEandIECPayee> AOEandIECPayeeList = new List<AOEandIECPayee>();

                cmd = new OracleCommand();
                // userId is the only argument with no empty-string fallback. If it decrypts to ""
                // or to non-numeric text, Convert.ToInt32 throws and the catch rethrows.
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(userId);
                // An empty payee id is sent as 0 instead of null.
                cmd.Parameters.Add("v_PayeeId", OracleDbType.Int32).Value = PayeeId == "" ? 0 : Convert.ToInt32(PayeeId);
                // Page number and page size are passed as the decrypted strings, or as null when
                // empty. The provider then converts them for the Int32 parameter.
                cmd.Parameters.Add("p_pageNo", OracleDbType.Int32).Value = PageNo == "" ? null : PageNo;
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = PageSize == "" ? null : PageSize;
                cmd.Parameters.Add("v_PayeeName", OracleDbType.NClob).Value = PayeeName == "" ? null : encryptDecrypt.Encrypt(PayeeName);
                cmd.Parameters.Add("v_PayeeType", OracleDbType.NClob).Value = PayeeType == "" ? null : PayeeType;
                cmd.Parameters.Add("v_JobCardNumber", OracleDbType.NClob).Value = jobCardNumber == "" ? null : jobCardNumber;
                cmd.Parameters.Add("v_EmailId", OracleDbType.NClob).Value = EmailId == "" ? null : encryptDecrypt.Encrypt(EmailId);
                cmd.Parameters.Add("v_MobileNumber", OracleDbType.NVarchar2).Value = MobileNumber == "" ? null : encryptDecrypt.Encrypt(MobileNumber);
                cmd.Parameters.Add("v_CreatedBy", OracleDbType.NClob).Value = CreatedBy == "" ? null : encryptDecrypt.Encrypt(CreatedBy);
                // The created-date filter is the only filter that is not encrypted or decrypted. A
                // null DateTime? is passed straight through.
                cmd.Parameters.Add("v_CreatedDate", OracleDbType.Date).Value = CreatedDate;
                cmd.Parameters.Add("v_RequestType", OracleDbType.Int32).Value = RequestType == "" ? null : RequestType;
                cmd.Parameters.Add("v_Status", OracleDbType.Int32).Value = Status == "" ? null : Status;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.NClob).Value = SortOrder == "" ? null : SortOrder;
                // Two output ref cursors are declared, one for the page of rows and one for the
                // total count. Their order here matches the order in which the tables are read
                // below.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "GetPayeeList", "SP GETAEOANDIECPAYEEMASTER", "Step 3");
                // ds.Tables[0] carries the payee rows and ds.Tables[1] the count row.
                ds = ClsOracleDataBase.GetDataSet("GETAEOANDIECPAYEEMASTER", cmd);
                DataTable dtClientlist = ds.Tables[0];
                DataTable dtClientCountlist = ds.Tables[1];
                // When the first table is empty, the loop body never runs and an empty list is
                // returned. In that case the count table is never read.
                foreach (DataRow dr in dtClientlist.Rows)
                {
                    AOEandIECPayee AOEandIECPayee = new AOEandIECPayee();
                    AOEandIECPayee.PayeeId = Convert.ToInt32(dr["PayeeId"].ToString());
                    // Decrypt is applied to every column stored encrypted: PayeeName, EmailId,
                    // MobileNumber, FirstName, UpdatedName, Address and AccountNumber.
                    AOEandIECPayee.PayeeName = encryptDecrypt.Decrypt(dr["PayeeName"].ToString());
                    AOEandIECPayee.PayeeType = dr["PayeeType"].ToString();
                    AOEandIECPayee.EmailId = encryptDecrypt.Decrypt(dr["EmailId"].ToString());
                    AOEandIECPayee.MobileNumber = encryptDecrypt.Decrypt(dr["MobileNumber"].ToString());
                    AOEandIECPayee.PayeeStatus = dr["PayeeStatus"].ToString() == "" ? "" : dr["PayeeStatus"].ToString();
                    // The decrypted first name is compared with "" and then decrypted again, so an
                    // empty result stays "".
                    AOEandIECPayee.UserName = encryptDecrypt.Decrypt(dr["FirstName"].ToString()) == "" ? "" : encryptDecrypt.Decrypt(dr["FirstName"].ToString());
                    // An empty ReviewStatus maps to 0. A non-empty value must be numeric, or
                    // Convert.ToInt32 throws.
                    AOEandIECPayee.ReviewStatus = (dr["ReviewStatus"].ToString() == "") ? 0 : Convert.ToInt32(dr["ReviewStatus"].ToString());
                    AOEandIECPayee.RequestType = dr["RequestType"].ToString() == "" ? "" : dr["RequestType"].ToString();
                    // sortdate is formatted with a 12-hour clock and an AM/PM marker, for example
                    // 02:05 PM. UpdatedDate below uses the same pattern.
                    AOEandIECPayee.CreatedDate = dr["sortdate"].ToString() == "" ? "" : Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt");
                    AOEandIECPayee.UpdatedDate = dr["updateddate"].ToString() == "" ? "" : Convert.ToDateTime(dr["updateddate"]).ToString("dd-MM-yyyy hh:mm tt");
                    // The same sortdate column also fills DateCreated in year-month-day form with
                    // no time part. A row with an empty sortdate gets "" in both fields.
                    AOEandIECPayee.DateCreated = dr["sortdate"].ToString() == "" ? "" : Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd");
                    AOEandIECPayee.UpdatedBy = encryptDecrypt.Decrypt(dr["UpdatedName"].ToString()) == "" ? "" : encryptDecrypt.Decrypt(dr["UpdatedName"].ToString());
                    // The total row count is copied onto every row object, so a caller can read it
                    // from any element of the page. It comes from the first row of the second
                    // table, which must be present whenever the first table has rows.
                    AOEandIECPayee.AOEandIECPayeeListCount = Convert.ToInt32(dtClientCountlist.Rows[0]["count"].ToString());
                    // The emptiness test is applied before decryption. An empty Address is
                    // therefore passed to Decrypt as "". AccountNumber is handled the same way.
                    AOEandIECPayee.Address = encryptDecrypt.Decrypt((dr["Address"].ToString() == "") ? "" : dr["Address"].ToString());
                    AOEandIECPayee.BankName = dr["BankName"].ToString() == "" ? "" : dr["BankName"].ToString();
                    AOEandIECPayee.AccountNumber = encryptDecrypt.Decrypt((dr["AccountNumber"].ToString() == "") ? "" : dr["AccountNumber"].ToString());
                    // CreatedBy, Status and PayeeStatusNumber have no empty fallback. A null
                    // column value in any of them throws and aborts the whole list.
                    AOEandIECPayee.CreatedBy = Convert.ToInt32(dr["CreatedBy"].ToString());
                    AOEandIECPayee.IFSCCode = dr["IFSCCode"].ToString() == "" ? "" : dr["IFSCCode"].ToString();
                    AOEandIECPayee.OtherPayeeType = dr["OtherPayeeType"].ToString() == "" ? "" : dr["OtherPayeeType"].ToString();
                    AOEandIECPayee.JobCardNumber = dr["JobCardNumber"].ToString() == "" ? "" : dr["JobCardNumber"].ToString();
                    AOEandIECPayee.AadharNumber = dr["AADHARNUMBER"].ToString();
                    AOEandIECPayee.WardId = dr["WardId"].ToString() == "" ? "" : dr["WardId"].ToString();
                    AOEandIECPayee.PAN = dr["PAN"].ToString() == "" ? "" : dr["PAN"].ToString();
                    AOEandIECPayee.TAN = dr["TAN"].ToString() == "" ? "" : dr["TAN"].ToString();
                    AOEandIECPayee.GSTIN = dr["GSTIN"].ToString() == "" ? "" : dr["GSTIN"].ToString();
                    AOEandIECPayee.Status = Convert.ToInt32(dr["Status"].ToString());
                    AOEandIECPayee.PayeeStatusNumber = Convert.ToInt32(dr["PayeeStatusNumber"].ToString());
                    AOEandIECPayeeList.Add(AOEandIECPayee);
                }
                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "GetPayeeList", "Function End", "Step 4 End");
                return AOEandIECPayeeList;
            }
            catch (Exception ex)
            {
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// Returns the same payee object it receives, with msg set and, after a save, PayeeId
        /// replaced by the id the procedure reports. A failed name or account check does not throw;
        /// only msg is set and nothing is saved. Checks run in a fixed order: payee name, then
        /// presence of account and IFSC, then account validation for new payees only.
        /// </summary>
        public AOEandIECPayee AddEditPayee(AOEandIECPayee payee, string MMID)
        {
            try
            {
                
                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "AddEditPayee", "AddEditPayee Function started", "Step 2");
                cmd = new OracleCommand();
                string input = payee.PayeeName;
                // A null PayeeName throws here. The outer catch then rethrows the exception.
                char[] chars = input.ToCharArray();
                char[] specialCharacter = new char[chars.Length];
                int count = 0;
                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "AddEditPayee", "Check special characters", "Step 3 End");
                // Any character that is neither a letter, a digit nor whitespace is collected as
                // special. For example, "A & B Traders" yields one '&', so count is 1 and the name
                // is rejected. "A B Traders" yields 0 and passes, as does a name in any script
                // whose characters are letters.
                for (int i = 0; i < chars.Length; i++)
                {
                    if (!char.IsLetterOrDigit(chars[i]) && !char.IsWhiteSpace(chars[i]))
                    {
                        specialCharacter[count] = chars[i];
                        count++;
                    }
                }
                // The collected characters are only used for their count. Resizing the array does
                // not change the outcome.
                Array.Resize(ref specialCharacter, count);
                bool returnOutput;
                returnOutput = false;
                if (count > 0)
                {
                    returnOutput = true;
                }
                if (returnOutput == false)
                {
                    // Both account number and IFSC code must be non-blank, or the payee gets the
                    // mandatory-field message.
                    if (!string.IsNullOrWhiteSpace(payee.AccountNumber) && !string.IsNullOrWhiteSpace(payee.IFSCCode))
                    {
                        // A PayeeId of 0 marks a new payee. Only new payees call
                        // ValidateAccountNumber. An existing payee is treated as valid without a
                        // new check, so an edit can change the account number without that call.
                        bool newAccount = Convert.ToInt32(payee.PayeeId) == 0;
                        bool isValidAccount = !newAccount;

                        if (newAccount)
                        {
                            isValidAccount = CommanCls.ValidateAccountNumber(payee.AccountNumber, payee.IFSCCode, "AddEditPayee_AOEandIEC");
                        }

                        if (isValidAccount)
                        {
                            clsEncr encr = new clsEncr();
                            // The payee's userId is AES-encrypted like the other request values.
                            // It is decrypted here and later converted to an int for v_userId and
                            // for each joint member's v_CreatedBy.
                            String userId = encr.DecryptStringAES(payee.userId);
                            cmd.Parameters.Add("v_PayeeId", OracleDbType.Int32).Value = Convert.ToInt32(payee.PayeeId);
                            cmd.Parameters.Add("v_PayeeTitle", OracleDbType.NClob).Value = payee.PayeeTitle;
                            // The name, mobile, address, e-mail and account number are encrypted
                            // before saving. Bank name, IFSC, PAN, TAN, GSTIN and the other fields
                            // are stored as given.
                            cmd.Parameters.Add("v_PayeeName", OracleDbType.NClob).Value = encr.Encrypt(payee.PayeeName);
                            cmd.Parameters.Add("v_PayeeType", OracleDbType.NClob).Value = payee.PayeeType;
                            cmd.Parameters.Add("v_MobilNumber", OracleDbType.NClob).Value = encr.Encrypt(payee.MobileNumber);
                            cmd.Parameters.Add("v_Address", OracleDbType.NClob).Value = encr.Encrypt(payee.Address);
                            cmd.Parameters.Add("v_EmailId", OracleDbType.NClob).Value = encr.Encrypt(payee.EmailId);
                            cmd.Parameters.Add("v_BankName", OracleDbType.NClob).Value = payee.BankName;
                            cmd.Parameters.Add("v_AccountNumber", OracleDbType.NClob).Value = encr.Encrypt(payee.AccountNumber);
                            cmd.Parameters.Add("v_IFSCCode", OracleDbType.NClob).Value = payee.IFSCCode;
                            cmd.Parameters.Add("v_OtherPayeeType", OracleDbType.NClob).Value = payee.OtherPayeeType;
                            cmd.Parameters.Add("v_JobCardNumber", OracleDbType.NClob).Value = payee.JobCardNumber;
                            cmd.Parameters.Add("v_FatherName", OracleDbType.NClob).Value = payee.FatherName;
                            cmd.Parameters.Add("v_AadharNumber", OracleDbType.NClob).Value = payee.AadharNumber;
                            cmd.Parameters.Add("v_PAN", OracleDbType.NClob).Value = payee.PAN;
                            cmd.Parameters.Add("v_TAN", OracleDbType.NClob).Value = payee.TAN;
                            cmd.Parameters.Add("v_GSTIN", OracleDbType.NClob).Value = payee.GSTIN;
                            cmd.Parameters.Add("v_PayeeStatus", OracleDbType.Int32).Value = Convert.ToInt32(payee.PayeeStatus);
                            cmd.Parameters.Add("v_reviewStatus", OracleDbType.Int32).Value = Convert.ToInt32(payee.ReviewStatus);
                            cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(userId);
                            cmd.Parameters.Add("v_WardId", OracleDbType.NClob).Value = payee.WardId;
                            cmd.Parameters.Add("v_Status", OracleDbType.NClob).Value = payee.Status;
                            cmd.Parameters.Add("v_AccountType", OracleDbType.NClob).Value = payee.AccountType ?? "Single"; // Default to "Single"
                            cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                            CommanCls.informationLog("AOEandIECPayeeOrclBAL", "AddEditPayee", "SP ADDUPDATEAOEANDIECPAYEEPAYEEMASTER", "Step 4");
                            // ADDUPDATEAOEANDIECPAYEEPAYEEMASTER handles both insert and update.
                            // The PayeeId value of 0 or non-zero is the only input that
                            // distinguishes the two.
                            DataSet ds = ClsOracleDataBase.GetDataSet("ADDUPDATEAOEANDIECPAYEEPAYEEMASTER", cmd);

                            try
                            {
                                // The first result row must contain Message and CURRENTPAYEEID. If
                                // the procedure returns no row, the indexer throws and the inner
                                // catch rethrows.
                                payee.msg = ds.Tables[0].Rows[0]["Message"].ToString();

                                // Overwriting PayeeId here gives a newly inserted payee its
                                // generated id. The joint-member calls and the audit-history query
                                // below both depend on this id.
                                payee.PayeeId = Convert.ToInt32(ds.Tables[0].Rows[0]["CURRENTPAYEEID"].ToString());

                                // Handle Joint Account Members if present
                                if (payee.AccountType == "Joint" && payee.JointMembers != null && payee.JointMembers.Count > 0)
                                {
                                    CommanCls.informationLog("AOEandIECPayeeOrclBAL", "AddEditPayee", "Processing JointMembers", "JointMembers Start");
                                    // Joint members are only sent when AccountType is exactly
                                    // "Joint", with case mattering, and the list is non-empty.
                                    // Each member runs as its own MANAGEJOINTMEMBERS call, in list
                                    // order.
                                    foreach (JointMembers j in payee.JointMembers)
                                    {
                                        // Members whose name is null, empty or whitespace are
                                        // skipped without any call.
                                        if (!string.IsNullOrWhiteSpace(j.Name))
                                        {
                                            var cmdMember = new OracleCommand();
                                            // The same parameters are sent for every member. The
                                            // id and the delete flag are what let the procedure
                                            // tell a new member from an existing one.
                                            cmdMember.Parameters.Add("v_MemberId", OracleDbType.Int32).Value = j.Id;
                                            cmdMember.Parameters.Add("v_PayeeId", OracleDbType.Int32).Value = Convert.ToInt32(payee.PayeeId);
                                            // The name is trimmed before encryption, so leading or
                                            // trailing spaces never reach the stored value.
                                            cmdMember.Parameters.Add("v_MemberName", OracleDbType.NClob).Value = encr.Encrypt(j.Name.Trim());
                                            cmdMember.Parameters.Add("v_IsDelete", OracleDbType.NClob).Value = j.Isdelete;
                                            cmdMember.Parameters.Add("v_CreatedBy", OracleDbType.NClob).Value = Convert.ToInt32(userId);
                                            cmdMember.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                                            var dsMember = ClsOracleDataBase.GetDataSet("MANAGEJOINTMEMBERS", cmdMember);

                                            // The operation label is used only in the log line.
                                            // For example, Id 0 logs INSERT, Id 5 with Isdelete
                                            // "1" logs DELETE, and Id 5 with Isdelete "0" logs
                                            // UPDATE.
                                            string operation = j.Id == 0 ? "INSERT" : (j.Isdelete == "1" ? "DELETE" : "UPDATE");
                                            CommanCls.informationLog("AOEandIECPayeeOrclBAL", "AddEditPayee",
                                                $"{operation} JointMember: {j.Name} (ID: {j.Id}, IsDelete: {j.Isdelete})",
                                                "JointMember " + operation);
                                        }
                                    }
                                    CommanCls.informationLog("AOEandIECPayeeOrclBAL", "AddEditPayee", "JointMembers processing completed", "JointMembers End");
                                }

                                // Encrypt audit history values that are still plain text
                                string sql = "Select aeoandiecpayeeauditID, OLDVALUE , NEWVALUE from aeoandiecpayeeaudithistory Where PAYEEID =  " + payee.PayeeId.ToString();
                                // Reads every audit-history row for this payee, not only rows
                                // written by this call. Older rows that still hold plain text are
                                // encrypted as well.
                                DataTable dt = ClsOracleDataBase.GetDataTable(sql);
                                foreach (DataRow dr in dt.Rows)
                                {
                                    // A row is rewritten when either value fails isEncrypted.
                                    // Empty values count as encrypted, so they are left as they
                                    // are.
                                    if (!isEncrypted(dr["OLDVALUE"].ToString()) || !isEncrypted(dr["NEWVALUE"].ToString()))
                                    {
                                        // Both columns are written back in one update. A value
                                        // that already decrypts is kept unchanged and only the
                                        // plain value is encrypted. Encrypting an
                                        // already-encrypted value would make it undecryptable
                                        // once, so this check must stay.
                                        sql = "Update aeoandiecpayeeaudithistory SET  OLDVALUE = '" + (isEncrypted(dr["OLDVALUE"].ToString()) ? dr["OLDVALUE"].ToString() : encr.Encrypt(dr["OLDVALUE"].ToString())) + "', NEWVALUE ='" + (isEncrypted(dr["NEWVALUE"].ToString()) ? dr["NEWVALUE"].ToString() : encr.Encrypt(dr["NEWVALUE"].ToString())) + "' Where aeoandiecpayeeauditID = '" + dr["aeoandiecpayeeauditID"].ToString() + "'";
                                        ClsOracleDataBase.ExecuteNonQuery(sql);
                                        // The SQL text is cleared after each update. The next row
                                        // builds its own statement.
                                        sql = "";
                                    }
                                }
                            }
                            catch (Exception ee)
                            {
                                // A failure in the save, joint-member or audit step propagates.
                                // Earlier steps that already ran are not reversed here.
                                throw;
                            }
                        }
                        else
                        { payee.msg = "invalid account number."; }
                    }
                    else
                    {
                        // Reached only when the name passed but the account number or IFSC code is
                        // blank.
                        payee.msg = "account number and ifsc code is mandatory.";
                    }
                }
                else
                {
                    // Reached when the name contains at least one special character. No account
                    // check or save takes place.
                    payee.msg = "Please provide a valid A & OE and IEC Payee Name.";
                }
                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "AddEditPayee", "Function End", "Step 5 End");
                return payee;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Reports whether a value decrypts with the fixed key. It returns true if base64 parsing
        /// and AES decryption both succeed, and false on any exception. The decrypted text is not
        /// used. A plain value that happens to be valid base64 and decrypts with correct padding
        /// would also count as encrypted.
        /// </summary>
        public static bool isEncrypted(string cipherText)
        {

            string key = "YOUR_AES_KEY_HERE";
            try
            {
                {
                    CommanCls.informationLog("AOEandIECPayeeOrclBAL", "isEncrypted", "Checks whether the given data is encrypted or not", "Step 1 ");
                    // null and "" both return true. Empty audit values are therefore never
                    // re-encrypted.
                    if (cipherText == "" || cipherText == null)
                    {
                        return true;
                    }
                    // A '+' in base64 text can arrive as a space after URL decoding. Restoring it
                    // lets such values parse.
                    cipherText = cipherText.Replace(" ", "+");
                    byte[] cipherBytes = Convert.FromBase64String(cipherText);
                    using (Aes encryptor = Aes.Create())
                    {
                        Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(key, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
                        // Key and IV come from the same Rfc2898DeriveBytes stream, the 32-byte key
                        // first and then the 16-byte IV. Reversing these two calls would produce a
                        // different key and IV, so every stored value would fail to decrypt.
                        encryptor.Key = pdb.GetBytes(32);
                        encryptor.IV = pdb.GetBytes(16);
                        using (MemoryStream ms = new MemoryStream())
                        {
                            using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                            {
                                cs.Write(cipherBytes, 0, cipherBytes.Length);
                                // Closing the CryptoStream flushes the final block and checks
                                // padding. A wrong key or non-ciphertext usually throws here.
                                cs.Close();
                            }
                            cipherText = Encoding.Unicode.GetString(ms.ToArray());
                        }
                    }
                    CommanCls.informationLog("AOEandIECPayeeOrclBAL", "isEncrypted", "Checks if the provided data is encrypted.", "Step 2 End ");
                    return true;
                }
            }
            catch
            {
                // Any failure, whether from base64 parsing, padding or logging, is treated as not
                // encrypted.
                return false;
            }

        }
        /// <summary>
        /// Loads one payee for editing by its AES-encrypted id, decrypting the stored encrypted
        /// columns. When AccountType is "Joint" it also loads the joint members. If no row is
        /// found, it returns an empty AOEandIECPayee whose JointMembers is an empty list, not null.
        /// </summary>
        public AOEandIECPayee GetEditedPayeeInfoByPayeeId(string payeeId)
        {
            try
            {
                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "GetEditedPayeeInfoByPayeeId", "Fetches the edited payee details based on the provided Payee ID.", "Step 2");
                AOEandIECPayee AOEandIECPayee = new AOEandIECPayee();
                clsEncr encr = new clsEncr();
                // The payee id is decrypted once and reused for both procedure calls.
                String new_payeeId = encr.DecryptStringAES(payeeId);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_payeeId", OracleDbType.Int32).Value = Convert.ToInt32(new_payeeId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "GetEditedPayeeInfoByPayeeId", "SP GETEDITEDAEOCANDIECPAYEEMASTERBYID ", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("GETEDITEDAEOCANDIECPAYEEMASTERBYID", cmd);

                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtClientlist = ds.Tables[0];
                    // Only the first row is read. PayeeId and ReviewStatus are converted from the
                    // raw column object, so a null value there throws InvalidCastException.
                    AOEandIECPayee.PayeeId = Convert.ToInt32((dtClientlist.Rows[0]["PayeeId"]));
                    AOEandIECPayee.PayeeTitle = dtClientlist.Rows[0]["payeetitle"].ToString();
                    AOEandIECPayee.PayeeName = encr.Decrypt(dtClientlist.Rows[0]["PayeeName"].ToString());
                    AOEandIECPayee.PayeeType = dtClientlist.Rows[0]["payeeType"].ToString();
                    AOEandIECPayee.PayeeStatus = dtClientlist.Rows[0]["PayeeStatus"].ToString();
                    AOEandIECPayee.MobileNumber = encr.Decrypt(dtClientlist.Rows[0]["MobileNumber"].ToString());
                    AOEandIECPayee.EmailId = encr.Decrypt(dtClientlist.Rows[0]["EmailId"].ToString());
                    AOEandIECPayee.PAN = dtClientlist.Rows[0]["PAN"].ToString();
                    AOEandIECPayee.TAN = dtClientlist.Rows[0]["TAN"].ToString();
                    AOEandIECPayee.GSTIN = dtClientlist.Rows[0]["GSTIN"].ToString();
                    AOEandIECPayee.BankName = dtClientlist.Rows[0]["BankName"].ToString();
                    AOEandIECPayee.AccountNumber = encr.Decrypt(dtClientlist.Rows[0]["AccountNumber"].ToString());
                    AOEandIECPayee.IFSCCode = dtClientlist.Rows[0]["IFSCCode"].ToString();
                    AOEandIECPayee.OtherPayeeType = dtClientlist.Rows[0]["OtherPayeeType"].ToString();
                    AOEandIECPayee.JobCardNumber = dtClientlist.Rows[0]["JobCardNumber"].ToString();
                    AOEandIECPayee.FatherName = dtClientlist.Rows[0]["FatherName"].ToString();
                    AOEandIECPayee.AadharNumber = dtClientlist.Rows[0]["AadharNumber"].ToString();
                    AOEandIECPayee.ReviewStatus = Convert.ToInt32((dtClientlist.Rows[0]["ReviewStatus"]));
                    AOEandIECPayee.Address = encr.Decrypt(dtClientlist.Rows[0]["Address"].ToString());
                    AOEandIECPayee.WardId = dtClientlist.Rows[0]["WardId"].ToString();
                    AOEandIECPayee.Status = Convert.ToInt32(dtClientlist.Rows[0]["Status"].ToString());
                    // AccountType decides whether the joint-member query runs. Any value other
                    // than exactly "Joint" skips it.
                    AOEandIECPayee.AccountType = dtClientlist.Rows[0]["AccountType"].ToString();
                }
                // Fetch joint members if the account type is "Joint"
                if (AOEandIECPayee.AccountType == "Joint")
                {
                    using (var cmdMembers = new OracleCommand())
                    {
                        cmdMembers.Parameters.Add("v_PayeeId", OracleDbType.Int32).Value = Convert.ToInt32(new_payeeId);
                        cmdMembers.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                        // The joint-member query uses the decrypted id again, not the PayeeId read
                        // back from the row.
                        DataTable dtMembers = ClsOracleDataBase.GetDataTable("GETJOINTMEMBERSBYPAYEEID", cmdMembers, "");

                        AOEandIECPayee.JointMembers = new List<JointMembers>();

                        // Map fetched data into the list
                        foreach (DataRow dr in dtMembers.Rows)
                        {
                            string encryptedName = dr["MemberName"].ToString();
                            // Rows with a blank encrypted name are dropped, so the returned list
                            // may hold fewer members than the table.
                            if (!string.IsNullOrWhiteSpace(encryptedName))
                            {
                                AOEandIECPayee.JointMembers.Add(
                                    new JointMembers
                                    {
                                        Id = Convert.ToInt32(dr["MemberId"]),
                                        Name = encr.Decrypt(encryptedName.Trim()),
                                        Isdelete = dr["ISDELETE"].ToString()
                                    });
                            }
                        }

                        CommanCls.informationLog("AOEandIECPayeeOrclBAL", "GetEditedPayeeInfoByPayeeId",
                            $"Fetched {AOEandIECPayee.JointMembers.Count} Joint Members for PayeeId: {new_payeeId}",
                            "JointMembers Fetch");
                    }
                }
                else
                {
                    // Non-joint payees still get an empty list, so callers can iterate
                    // JointMembers without a null check.
                    AOEandIECPayee.JointMembers = new List<JointMembers>();
                }

                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "GetEditedPayeeInfoByPayeeId", "Function End", "Step 4 End");
                return AOEandIECPayee;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Despite the name, this sends a status to DELETEAEOANDIECPAYEEBYID along with the id and
        /// the acting user. It returns the first cell of the procedure's message cursor.
        /// </summary>
        public string DeletePayeeListById(string id, string status, string userId)
        {
            try
            {
                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "DeletePayeeListById", "Deletes payee record based on the provided Payee ID", "Step 2");
                clsEncr encr = new clsEncr();
                String new_userId = encr.DecryptStringAES(userId);

                String new_status = encr.DecryptStringAES(status);
                String new_id = encr.DecryptStringAES(id);

                string status1 = string.Empty;
                int jmstatus = 1;
                // Only the exact text "Inactive" maps to 0. Every other decrypted status, such as
                // "Active", "inactive" or "", maps to 1.
                if (new_status == "Inactive") jmstatus = 0;
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_PayeeId", OracleDbType.Int32).Value = Convert.ToInt32(new_id);
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(new_userId);
                cmd.Parameters.Add("iv_payeeStatus", OracleDbType.Int32).Value = jmstatus;
                cmd.Parameters.Add("v_Message", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "DeletePayeeListById", "SP DELETEAEOANDIECPAYEEBYID", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("DELETEAEOANDIECPAYEEBYID", cmd);
                // If the message cursor returns no rows, the indexer throws and the exception is
                // rethrown.
                status1 = Convert.ToString(ds.Tables[0].Rows[0][0]);
                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "DeletePayeeListById", "Function End", "Step 4 end");
                return status1;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Same shape as DeletePayeeListById but calls DELETEBULKAEOANDIECPAYEEBYID for one id per
        /// call.
        /// </summary>
        public string DeleteBulPayeeListById(string id, string status, string userId)
        {
            try
            {
                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "DeleteBulPayeeListById", "Function Start", "Step 2");
                string status1 = string.Empty;
                clsEncr encr = new clsEncr();
                String new_userId = encr.DecryptStringAES(userId);
                String new_status = encr.DecryptStringAES(status);
                String new_id = encr.DecryptStringAES(id);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_PayeeId", OracleDbType.Int32).Value = Convert.ToInt32(new_id);
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(new_userId);
                // The decrypted status text is passed directly to the Int32 parameter, without the
                // "Inactive" mapping used by DeletePayeeListById.
                cmd.Parameters.Add("iv_payeeStatus", OracleDbType.Int32).Value = new_status;
                cmd.Parameters.Add("v_Message", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "DeleteBulPayeeListById", "SP DELETEBULKAEOANDIECPAYEEBYID", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("DELETEBULKAEOANDIECPAYEEBYID", cmd);
                status1 = Convert.ToString(ds.Tables[0].Rows[0][0]);
                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "DeleteBulPayeeListById", "Function End", "Step 4 End");
                return status1;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns up to two entries: the creator's name with the created date from the first
        /// table, then the updater's name with the updated date from the second table. Each entry
        /// is added only when its table has a row. When only the update exists, that entry becomes
        /// element zero, so callers should read the date fields rather than rely on position.
        /// </summary>
        public List<AOEandIECPayeeCreatedUpdateDetail> GetCreatedNUpatedDateOfPayeeMaster(string PayeeID)
        {
            DataSet ds;
            List<AOEandIECPayeeCreatedUpdateDetail> AOEandIECPayeeCreatedUpdateDetailList = new List<AOEandIECPayeeCreatedUpdateDetail>();
            clsEncr encr = new clsEncr();
            // Decryption runs before the try block. A failure here reaches the caller directly.
            String new_PayeeID = encr.DecryptStringAES(PayeeID);
            try
            {
                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "GetCreatedNUpatedDateOfPayeeMaster", "Function Start", "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_PayeeId", OracleDbType.Int32).Value = Convert.ToInt32(new_PayeeID);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "GetCreatedNUpatedDateOfPayeeMaster", "SP GETCREATEDNUPATEDDATEOFAEOANDIECPAYEEMASTER", "Step 3");
                ds = ClsOracleDataBase.GetDataSet("GETCREATEDNUPATEDDATEOFAEOANDIECPAYEEMASTER", cmd);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    AOEandIECPayeeCreatedUpdateDetailList.Add(new AOEandIECPayeeCreatedUpdateDetail
                    {
                        UserName = encr.Decrypt(ds.Tables[0].Rows[0]["FirstName"].ToString()) + " " + encr.Decrypt(ds.Tables[0].Rows[0]["LastName"].ToString()),
                        CreatedDate = ds.Tables[0].Rows[0]["CreatedDate"].ToString()
                    });

                }
                if (ds.Tables[1].Rows.Count > 0)
                {
                    AOEandIECPayeeCreatedUpdateDetailList.Add(new AOEandIECPayeeCreatedUpdateDetail
                    {
                        UserName = encr.Decrypt(ds.Tables[1].Rows[0]["FirstName"].ToString()) + " " + encr.Decrypt(ds.Tables[1].Rows[0]["LastName"].ToString()),
                        UpdatedDate = ds.Tables[1].Rows[0]["UpdatedDate"].ToString()
                    });
                }

                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "GetCreatedNUpatedDateOfPayeeMaster", "Function End", "Step 4 End");
                return AOEandIECPayeeCreatedUpdateDetailList;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Lists branches from UDPGetCustomerandBranch using the caller's flag. It returns an empty
        /// list when no rows come back.
        /// </summary>
        public List<BranchModel> GetBranch(string flag)
        {
            List<BranchModel> BankBranchModel = new List<BranchModel>();
            try
            {
                cmd = new OracleCommand();
                clsEncr decrypt = new clsEncr();
                cmd.Parameters.Add("v_vflag", OracleDbType.NClob).Value = flag;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                DataTable BankBranchTable = ClsOracleDataBase.GetDataTable("UDPGetCustomerandBranch", cmd, "barnchandCustomer");
                if (BankBranchTable.Rows.Count > 0)
                {
                    BankBranchModel = BankBranchTable.Rows.Cast<DataRow>().Select(dr => new BranchModel()
                    {
                        BranchId = (dr["BranchId"].ToString() == "") ? "" : decrypt.EncryptStringAES(dr["BranchId"].ToString()),
                        BranchName = dr["BranchName"].ToString(),
                    }).ToList();


                }

            }
            catch (Exception ex)
            {
                // Any failure is rethrown to the caller.
                throw ex;
            }
            return BankBranchModel;
        }
        /// <summary>
        /// Like GetBranch but reads UDPGetBranchNAME and builds a display label of bank and branch,
        /// plus the correspondent bank.
        /// </summary>
        public List<BranchModel> GetBranchNamewithGFBS(string flag)
        {
            List<BranchModel> BankBranchModel = new List<BranchModel>();
            try
            {
                cmd = new OracleCommand();
                clsEncr decrypt = new clsEncr();
                cmd.Parameters.Add("v_vflag", OracleDbType.NClob).Value = flag;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                DataTable BankBranchTable = ClsOracleDataBase.GetDataTable("UDPGetBranchNAME", cmd, "barnchandCustomer");
                if (BankBranchTable.Rows.Count > 0)
                {
                    BankBranchModel = BankBranchTable.Rows.Cast<DataRow>().Select(dr => new BranchModel()
                    {
                        BranchId = (dr["BranchId"].ToString() == "") ? "" : decrypt.EncryptStringAES(dr["BranchId"].ToString()),
                        BranchName = (dr["BankName"].ToString().Length > 10 ? dr["BankName"].ToString().Substring(0, 9) + "..." : dr["BankName"].ToString()) + " - " + dr["BranchName"].ToString(),
                        Correspondent = dr["CorrespondentBank"].ToString()
                    }).ToList();


                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return BankBranchModel;
        }

        /// <summary>
        /// Uses the same procedure as GetBranch, with the caller's flag as its only input, and maps
        /// the rows into CustomerModel.
        /// </summary>
        public List<CustomerModel> GetCustomer(string flag)
        {
            List<CustomerModel> CustomerModel = new List<CustomerModel>();
            try
            {
                cmd = new OracleCommand();

                cmd.Parameters.Add("v_vflag", OracleDbType.NClob).Value = flag;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                DataTable CustomerTable = ClsOracleDataBase.GetDataTable("UDPGetCustomerandBranch", cmd, "GetCustomer");
                if (CustomerTable.Rows.Count > 0)
                {
                    CustomerModel = CustomerTable.Rows.Cast<DataRow>().Select(dr => new CustomerModel()
                    {
                        CustPkId = dr["CustPkId"].ToString(),
                        CustomerName = dr["CustomerName"].ToString(),
                        CorporationCode = dr["CorporationCode"].ToString()
                    }).ToList();


                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return CustomerModel;
        }

        /// <summary>
        /// Passes the XML text unparsed as a single NClob to UpdateAOEandIECPayeeBalByANum. It
        /// returns the first cell of the message cursor. An empty cursor throws.
        /// </summary>
        public string UpdatePayeeBalance(string xmlData)
        {
            try
            {
                string status = string.Empty;
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_xmlData", OracleDbType.NClob).Value = xmlData;
                cmd.Parameters.Add("v_Message", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet ds = ClsOracleDataBase.GetDataSet("UpdateAOEandIECPayeeBalByANum", cmd);
                status = Convert.ToString(ds.Tables[0].Rows[0][0]);
                return status;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Authorizes one payee with a review status and a status, all AES-encrypted. It returns ""
        /// on success. On any error the exception is not thrown; ErrorFun's text is returned
        /// instead, so callers tell failure from success by a non-empty result.
        /// </summary>
        public string BulkAuthorize(string UserId, string payeeId, string ReviewStatus, string Status)
        {
            string msg = "";

            try
            {
                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "BulkAuthorize", "Bulk Authorize", "Step 2");
                clsEncr encr = new clsEncr();
                string new_UserId = encr.DecryptStringAES(UserId);
                string new_payeeId = encr.DecryptStringAES(payeeId);
                string new_ReviewStatus = encr.DecryptStringAES(ReviewStatus);
                string new_Status = encr.DecryptStringAES(Status);

                OracleCommand cmd = new OracleCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                // Add(name, value) lets the provider infer each parameter's type from the boxed
                // int.
                cmd.Parameters.Add("v_payeeId", Convert.ToInt32(new_payeeId));
                cmd.Parameters.Add("v_ReviewStatus", Convert.ToInt32(new_ReviewStatus));
                cmd.Parameters.Add("v_Status", Convert.ToInt32(new_Status));
                cmd.Parameters.Add("v_UserId", Convert.ToInt32(new_UserId));
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "BulkAuthorize", "SP BulkAOEandIECPayeeAuthorize Exe", "Step 3");
                // The returned table is not inspected. Success here means only that no exception
                // was raised.
                DataTable dt = ClsOracleDataBase.GetDataTable("BulkAOEandIECPayeeAuthorize", cmd, "");

                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "BulkAuthorize", "Function End", "Step 4");
                return msg;
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls objComCls = new CommanCls();
                    msg = objComCls.ErrorFun();
                }
                return msg;
            }
        }
        /// <summary>
        /// Sends one BulkAOEandIECPayeeAuthorize call per payee in the list, using the same status
        /// for each. It returns "" on success and ErrorFun's text if any call throws. Unlike
        /// BulkAuthorize, it sends no v_ReviewStatus parameter.
        /// </summary>
        public string BulkAuthorize1(List<AOEandIECPayee> accList, string UserId, string Authorizestatus)
        {
            string msg = "";
            clsEncr encr = new clsEncr();
            // UserId is decrypted outside the try block. A failure here propagates instead of
            // being turned into an error message.
            string new_UserId = encr.DecryptStringAES(UserId);
            try
            {
                
                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "BulkAuthorize1", "Function Start", "Step 2");
                if (accList.Count > 0)
                {
                    // Calls run in list order. The first exception stops the loop, and payees
                    // before it have already been sent. An empty list makes no calls and returns
                    // "".
                    for (int i = 0; i < accList.Count; i++)
                    {
                        OracleCommand cmd = new OracleCommand();
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add("v_payeeId", Convert.ToInt32(accList[i].PayeeId));
                        cmd.Parameters.Add("v_Status", Convert.ToInt32(Authorizestatus));
                        cmd.Parameters.Add("v_UserId", Convert.ToInt32(new_UserId));
                        cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        CommanCls.informationLog("AOEandIECPayeeOrclBAL", "BulkAuthorize1", "SP BulkAOEandIECPayeeAuthorize", "Step 3");
                        DataTable dt = ClsOracleDataBase.GetDataTable("BulkAOEandIECPayeeAuthorize", cmd, "");
                    }
                }
               

                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "BulkAuthorize1", "Function End", "Step 4");
                return msg;
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls objComCls = new CommanCls();
                    msg = objComCls.ErrorFun();
                }
                return msg;
            }
        }

        /// <summary>
        /// Runs ValidateIFSC and inverts its flag. A first cell of "0" returns "", and any other
        /// value returns "0". There is no try block, so a database error or an empty result throws
        /// to the caller.
        /// </summary>
        public string ValidateIFSC(string IFSC)
        {
            CommanCls.informationLog("AOEandIECPayeeOrclBAL", "ValidateIFSC", "Function Start", "Step 2");
            cmd = new OracleCommand();
            cmd.Parameters.Add("v_IFSC", OracleDbType.NClob).Value = IFSC;
            CommanCls.informationLog("AOEandIECPayeeOrclBAL", "ValidateIFSC", "SP ValidateIFSC", "Step 3");
            string status = ClsOracleDataBase.GetDataTable("ValidateIFSC", cmd, "").Rows[0][0].ToString();
            CommanCls.informationLog("AOEandIECPayeeOrclBAL", "ValidateIFSC", "Function End", "Step 4");
            return (status == "0") ? "" : "0";
        }

        /// <summary>
        /// Checks whether another payee already uses this account number and IFSC. It returns
        /// "Duplicate Account Number found" when the procedure yields any row and "" otherwise.
        /// Errors are replaced by ErrorFun's text, so a non-empty result does not by itself mean a
        /// duplicate.
        /// </summary>
        public string CheckAEOPayeeDuplicateIfscAndAccountNumber(string payeeId, string AccountNumber, string IFSCCode, string UserId)
        {
            string msg = "";
            clsEncr encr = new clsEncr();
            string new_payeeId = encr.DecryptStringAES(payeeId);
            UserId = encr.DecryptStringAES(UserId);
            try
            {
                
                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "CheckAEOPayeeDuplicateIfscAndAccountNumber", "Function Start ", "Step 2");
                OracleCommand cmd = new OracleCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("v_PayeeId", OracleDbType.Int32).Value = Convert.ToInt32(new_payeeId);
                // Both the account number and the IFSC code are encrypted before the lookup.
                cmd.Parameters.Add("v_AccountNumber", OracleDbType.NClob).Value = encr.Encrypt(AccountNumber);
                cmd.Parameters.Add("v_IFSCCode", OracleDbType.NClob).Value = encr.Encrypt(IFSCCode);
                // The decrypted user id is passed as text, not converted to an int.
                cmd.Parameters.Add("v_Userid", OracleDbType.NClob).Value = UserId;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "CheckAEOPayeeDuplicateIfscAndAccountNumber", "SP CheckAEOPayeeDuplicateData ", "Step 3");
                DataTable dt = ClsOracleDataBase.GetDataTable("CheckAEOPayeeDuplicateData", cmd, "");

                if (dt != null && dt.Rows.Count > 0)
                {
                    msg = "Duplicate Account Number found";
                }
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls objComCls = new CommanCls();
                    msg = objComCls.ErrorFun();
                }
            }
            CommanCls.informationLog("AOEandIECPayeeOrclBAL", "CheckAEOPayeeDuplicateIfscAndAccountNumber", "Function End ", "Step 4 ");
            return msg;
        }
        /// <summary>
        /// Returns whether the IFSC code is accepted. In dev mode every code passes. Otherwise the
        /// code passes when validateBranch returns a non-null response.
        /// </summary>
        public bool VerifyIFSCCode(string IFSCCode)
        {
            try
            {
                
                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "VerifyIFSCCode", "Function Start", "Step 2");
                bool isAccountExist = false;
                ValidateIfscResponse ifscResponse = new ValidateIfscResponse();
                // When the isDevMode setting is missing, it defaults to "true", so the external
                // check is skipped. A setting that is not a valid boolean throws, and the catch
                // returns false.
                bool isDevMode = Convert.ToBoolean(ConfigurationManager.AppSettings["isDevMode"] ?? "true");
                if (isDevMode)
                {
                    isAccountExist = true;
                }
                else
                {
                    CommanCls.informationLog("AOEandIECPayeeOrclBAL", "VerifyIFSCCode","Validate Branch", "Step 3");
                    IFSCValidationAPI response = CommanCls.validateBranch(IFSCCode);
                    if (response == null)
                    {
                        isAccountExist = false;
                    }
                    else
                    {
                        isAccountExist = true;
                    }
                }
                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "VerifyIFSCCode", "Function End", "Step 4");
                return isAccountExist;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PayeeMasterApiController", "ValidateIfscCode", ex);
                // Any exception, including one from validateBranch, is logged and reported as
                // false.
                return false;
            }
        }

        /// <summary>
        /// Queues a payee report export with the given filters through
        /// SaveExportAOEIECPayeeDetails. It always returns the same fixed message on success. The
        /// procedure's table is not read. Failures are logged and rethrown.
        /// </summary>
        public string SaveAOEIECPayeeReportExportDetails(string PayeeName, string PayeeeType, string CreatedBy, string CreatedDate, string RequestType, string JobCardNumber, string Status, string RequestedBy, string ServiceStatus, string TotalCount)
        {
            try
            {

               

                clsEncr decrypt = new clsEncr();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_PAYEENAME", OracleDbType.NClob).Value = PayeeName == null ? null : PayeeName;
                cmd.Parameters.Add("v_PAYEETYPE", OracleDbType.NClob).Value = PayeeeType == null ? null : PayeeeType;
                cmd.Parameters.Add("v_CREATEDBY", OracleDbType.NClob).Value = CreatedBy == null ? null : CreatedBy;
                cmd.Parameters.Add("v_CREATEDDATE", OracleDbType.NClob).Value = CreatedDate == null ? null : CreatedDate;
                cmd.Parameters.Add("v_REQUESTTYPE", OracleDbType.NClob).Value = RequestType == null ? null : RequestType;
                cmd.Parameters.Add("v_JOBCARDNUMBER", OracleDbType.NClob).Value = JobCardNumber == null ? null : JobCardNumber;
                cmd.Parameters.Add("v_STATUS", OracleDbType.NClob).Value = Status == null ? null : Status;
                // RequestedBy is the only AES-encrypted argument. It is decrypted only when
                // non-empty; otherwise DBNull is sent. This overload lets the provider infer the
                // parameter type.
                cmd.Parameters.Add("v_REQUESTCREATEDBY", !string.IsNullOrEmpty(RequestedBy) ? (object)decrypt.DecryptStringAES(RequestedBy) : DBNull.Value);
                // The file name is sent as "". The export request is only recorded here; no file
                // is produced by this method.
                cmd.Parameters.Add("v_FILENAME", "");
                cmd.Parameters.Add("v_SERVICESTATUS", OracleDbType.NClob).Value = ServiceStatus == null ? null : ServiceStatus;
                cmd.Parameters.Add("v_TOTALCOUNT", OracleDbType.NClob).Value = TotalCount == null ? null : TotalCount;
                DataTable dt = ClsOracleDataBase.GetDataTable("SaveExportAOEIECPayeeDetails", cmd, "AccountMaster");
                
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "SaveAdminReportExportDetails", ex);
                throw;
            }
            return "Please come after sometime.";
        }
        /// <summary>
        /// Lists the export requests for one user, each with its request date and file name. On any
        /// error it logs and returns the list as it stands, which is empty unless the mapping had
        /// already finished.
        /// </summary>
        public List<ExportAOEIECPayeeQueue> GetTransactionExportAOEIECPayeeReportUser(string UserId)
        {
            clsEncr decrypt = new clsEncr();
            List<ExportAOEIECPayeeQueue> ExportTEQList = new List<ExportAOEIECPayeeQueue>();
            try
            {
                UserId = decrypt.DecryptStringAES(UserId);
                using (OracleCommand cmd = new OracleCommand())
                {
                    // The procedure name and type are set on the command itself, because this
                    // GetDataTable overload takes only the command.
                    cmd.CommandText = "GetExportAOEIECPayeeReportUser";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("v_UserId", OracleDbType.NClob).Value = UserId;
                    cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    
                    DataTable dt = ClsOracleDataBase.GetDataTable(cmd);
                    if (dt.Rows.Count > 0)
                    {
                        ExportTEQList = dt.Rows.Cast<DataRow>().Select(dr => new ExportAOEIECPayeeQueue()
                        {
                            REQUESTDATE = (dr["REQUESTDATE"] != DBNull.Value ? Convert.ToDateTime(dr["REQUESTDATE"]).ToString("dd-MM-yyyy hh:mm:ss tt") : ""),
                            FILENAME = dr["FILENAME"].ToString()
                        }).ToList();
                    }
                }

                return ExportTEQList;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "GetTransactionExportProjectReportUser", ex);
                return ExportTEQList;
            }
        }

        /// <summary>
        /// Opens a generated export file for reading from the folder configured under
        /// AOEAndIECPayeeReport. It returns null when the setting is empty or the file does not
        /// exist. The caller owns the returned FileStream and must dispose of it.
        /// </summary>
        public FileStream GetFileStreamAsyncAOEIECPayeeReport(string filename)
        {
            try
            {

                string folderPath = ConfigurationManager.AppSettings["AOEAndIECPayeeReport"];

                if (string.IsNullOrEmpty(folderPath))
                {
                    return null;
                }

                // Path.Combine joins the folder and the caller's file name. If filename is itself
                // a rooted path, Combine returns filename unchanged.
                string filePath = System.IO.Path.Combine(folderPath, filename);


                if (System.IO.File.Exists(filePath))
                {
                    return new FileStream(filePath, FileMode.Open, FileAccess.Read);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {

                // I/O and access failures are wrapped in a new Exception, with the original kept
                // as its inner exception.
                throw new Exception("An error occurred while accessing the file", ex);
            }
        }
    }
}
