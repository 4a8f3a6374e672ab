/*
 * Sits between the API and the Oracle stored procedures for payee records, plus branch, customer,
 * balance and report-export lookups. Most public methods first decrypt their AES-encrypted string
 * arguments with DecryptStringAES. They then build an OracleCommand of named parameters, usually
 * with an output ref cursor, run it through ClsOracleDataBase, and map the returned tables into
 * model objects. Name, email, mobile, address and account number are passed through
 * clsEncr.Encrypt before they reach the database and through Decrypt as rows come back, so filters
 * and the duplicate check compare encrypted values. Saving a payee also re-encrypts audit history
 * values that isEncrypted rejects and writes joint account members.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Xml.XPath;
using LMSBankApi.DAL;
using LMSBankApi.Models;

namespace LMSBankApi.Services
{
    /// <summary>
    /// Stateless apart from the two fields below, so one instance can serve several calls in
    /// sequence.
    /// </summary>
    public class PayeeMasterOrclBAL
    {
        /// <summary>
        /// Shared command slot; each method that uses it assigns a new OracleCommand before adding
        /// parameters, so no parameters carry over from an earlier call. BulkAuthorize,
        /// BulkAuthorize1, CheckPayeeDuplicateIfscAndAccountNumber and
        /// GetTransactionExportPayeeReportUser declare their own local cmd instead.
        /// </summary>
        Oracle.ManagedDataAccess.Client.OracleCommand cmd;
        /// <summary>
        /// Used both for DecryptStringAES on incoming request values and for Encrypt/Decrypt on
        /// stored column values; the two pairs are separate, and the stored columns are only
        /// handled through Encrypt/Decrypt in this class.
        /// </summary>
        clsEncr encryptDecrypt = new clsEncr();
        /// <summary>
        /// Returns one page of payees matching the filters, each carrying the total match count.
        /// All string filters except JobCardNumber arrive AES-encrypted; CreatedDate and
        /// JobCardNumber are used as given.
        /// </summary>
        public List<Payee> GetPayeeList(string userId, string PayeeId, string PageNo, string PageSize, string PayeeName, string PayeeType, string EmailId, string MobileNumber, string CreatedBy, DateTime? CreatedDate, string RequestType, string Status, string SortOrder, string flag, string JobCardNumber)
        {

            try
            {
                // The "Step n" tags in these log calls mark progress through the method, so a
                // failure can be placed by the last step logged.
                CommanCls.informationLog("PayeeMasterOrclBAL", "GetPayeeList", "Decrypt String Value", "Step 2");
                // userId must decrypt to an integer: an empty or non-numeric value makes
                // Convert.ToInt32 below throw, which the catch rethrows.
                userId = encryptDecrypt.DecryptStringAES((userId));
                PayeeId = encryptDecrypt.DecryptStringAES((PayeeId));
                PageNo = encryptDecrypt.DecryptStringAES((PageNo));
                PageSize = encryptDecrypt.DecryptStringAES((PageSize));
                PayeeName = encryptDecrypt.DecryptStringAES((PayeeName));
                PayeeType = encryptDecrypt.DecryptStringAES((PayeeType));
                EmailId = encryptDecrypt.DecryptStringAES((EmailId));
                MobileNumber = encryptDecrypt.DecryptStringAES((MobileNumber));
                CreatedBy = encryptDecrypt.DecryptStringAES((CreatedBy));
                RequestType = encryptDecrypt.DecryptStringAES((RequestType));
                Status = encryptDecrypt.DecryptStringAES((Status));
                SortOrder = encryptDecrypt.DecryptStringAES((SortOrder));
                flag = encryptDecrypt.DecryptStringAES((flag));

                // A client may send the literal text "null" for an unset creator; turning it into
                // "" lets the empty check below send a database null instead of encrypting the
                // word.
                if (CreatedBy == "null")
                {
                    CreatedBy = "";
                }
                flag = flag == "" ? "Get" : flag;

                DataSet ds;
                List<Payee> objPayeeList = new List<Payee>();

                // Each filter below follows one rule: an empty decrypted value becomes a null
                // parameter, which the procedure receives as "no filter". PayeeId instead becomes
                // 0 when empty.
                cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                cmd.Parameters.Add("v_userId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(userId);
                cmd.Parameters.Add("v_PayeeId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = PayeeId == "" ? 0 : Convert.ToInt32(PayeeId);
                cmd.Parameters.Add("p_pageNo", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = PageNo == "" ? (object)null : PageNo;
                cmd.Parameters.Add("v_pageSize", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = PageSize == "" ? (object)null : PageSize;
                // Name, email, mobile and creator filters are encrypted with the same Encrypt used
                // for the stored columns, which the loop below decrypts. Matching therefore
                // happens on encrypted text, and partial-text matching on these fields cannot
                // work.
                cmd.Parameters.Add("v_PayeeName", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = PayeeName == "" ? (object)null : encryptDecrypt.Encrypt(PayeeName);
                cmd.Parameters.Add("v_PayeeType", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = PayeeType == "" ? (object)null : PayeeType;
                cmd.Parameters.Add("v_EmailId", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = EmailId == "" ? (object)null : encryptDecrypt.Encrypt(EmailId);
                cmd.Parameters.Add("v_MobileNumber", Oracle.ManagedDataAccess.Client.OracleDbType.Varchar2).Value = MobileNumber == "" ? (object)null : encryptDecrypt.Encrypt(MobileNumber);
                cmd.Parameters.Add("v_CreatedBy", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = CreatedBy == "" ? (object)null : encryptDecrypt.Encrypt(CreatedBy);
                // A null CreatedDate reaches the procedure as a null parameter.
                cmd.Parameters.Add("v_CreatedDate", Oracle.ManagedDataAccess.Client.OracleDbType.Date).Value = CreatedDate;
                cmd.Parameters.Add("v_RequestType", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = RequestType == "" ? (object)null : RequestType;
                cmd.Parameters.Add("v_Status", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Status == "" ? (object)null : Status;
                cmd.Parameters.Add("v_sortOrder", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = SortOrder == "" ? (object)null : SortOrder;
                cmd.Parameters.Add("v_JobCardNumber", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = JobCardNumber == "" ? (object)null : JobCardNumber;
                // The procedure opens two cursors: the first holds the page of payee rows, the
                // second a single row with the total count used for paging.
                cmd.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor1", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("PayeeMasterOrclBAL", "GetPayeeList", "SP GetPayeeMaster", "Step 3");
                ds = ClsOracleDataBase.GetDataSet("GetPayeeMaster", cmd);
                // Both tables must exist; if the procedure returns fewer than two result sets,
                // indexing Tables[1] throws.
                DataTable dt = ds.Tables[0];
                DataTable dt1 = ds.Tables[1];

                // An empty first table yields an empty list. The count table is only read inside
                // the loop, so an empty page never touches it.
                foreach (DataRow dr in dt.Rows)
                {
                    // Nullable text columns map to "" when empty. Encrypted columns go through
                    // Decrypt, and the two dates are formatted as text for display. Numeric
                    // columns PayeeId, StatusNumber, CreatedBy and Status are converted without an
                    // empty check, so a null in any of them throws FormatException and aborts the
                    // whole list.
                    Payee payee = new Payee
                    {
                        PayeeId = Convert.ToInt32(dr["PayeeId"].ToString()),
                        PayeeName = encryptDecrypt.Decrypt(dr["PayeeName"].ToString()),
                        PayeeType = dr["PayeeType"].ToString(),
                        EmailId = encryptDecrypt.Decrypt(dr["EmailId"].ToString()),
                        MobileNumber = encryptDecrypt.Decrypt(dr["MobileNumber"].ToString()),
                        PayeeStatus = dr["PayeeStatus"].ToString() == "" ? "" : dr["PayeeStatus"].ToString(),
                        UserName = dr["FirstName"].ToString() == "" ? "" : encryptDecrypt.Decrypt(dr["FirstName"].ToString()),
                        ReviewStatus = dr["ReviewStatus"].ToString() == "" ? 0 : Convert.ToInt32(dr["ReviewStatus"].ToString()),
                        StatusNumber = Convert.ToInt32(dr["StatusNumber"].ToString()),
                        RequestType = dr["RequestType"].ToString() == "" ? "" : dr["RequestType"].ToString(),
                        CreatedDate = dr["sortdate"].ToString() == "" ? "" : Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt"),
                        UpdatedDate = dr["updateddate"].ToString() == "" ? "" : Convert.ToDateTime(dr["updateddate"]).ToString("dd-MM-yyyy hh:mm tt"),
                        DateCreated = dr["sortdate"].ToString() == "" ? "" : Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd"),
                        UpdatedBy = dr["UpdatedName"].ToString() == "" ? "" : encryptDecrypt.Decrypt(dr["UpdatedName"].ToString()),
                        PayeeListCount = Convert.ToInt32(dt1.Rows[0]["count"].ToString()),
                        Address = encryptDecrypt.Decrypt(dr["Address"].ToString() == "" ? "" : dr["Address"].ToString()),
                        BankName = dr["BankName"].ToString() == "" ? "" : dr["BankName"].ToString(),
                        AccountNumber = encryptDecrypt.Decrypt(dr["AccountNumber"].ToString() == "" ? "" : dr["AccountNumber"].ToString()),
                        IFSCCode = dr["IFSCCode"].ToString() == "" ? "" : dr["IFSCCode"].ToString(),
                        PAN = dr["PAN"].ToString() == "" ? "" : dr["PAN"].ToString(),
                        TAN = dr["TAN"].ToString() == "" ? "" : dr["TAN"].ToString(),
                        GSTIN = dr["GSTIN"].ToString() == "" ? "" : dr["GSTIN"].ToString(),
                        CreatedBy = Convert.ToInt32(dr["CreatedBy"].ToString()),
                        JobCardNumber = dr["JOBCARDNUMBER"].ToString() ?? "",
                        WardId = dr["WARDID"].ToString() ?? "",
                        Status = Convert.ToInt32(dr["Status"].ToString()),
                        PayeeTitle = dr["payeetitle"].ToString(),
                        AadharNumber = dr["AadharNumber"].ToString()
                    };
                    // PayeeListCount is copied from the single count row onto every payee, so
                    // callers can read the total from any element; for example, a page of 10 out
                    // of 57 matches gives each of the 10 items the value 57.
                    objPayeeList.Add(payee);
                }
                CommanCls.informationLog("PayeeMasterOrclBAL", "GetPayeeList", "Get List of Payee List", "Step 4 End");

                return objPayeeList;

            }
            catch
            {
                throw;
            }

        }
        /// <summary>
        /// Inserts or updates one payee through AddUpdatePayeeMaster and returns the same object
        /// with msg set and, on success, PayeeId set to the stored id. Validation failures return
        /// without any database call, with msg explaining why.
        /// </summary>
        public Payee AddEditPayee(Payee payee)
        {
            try
            {
                CommanCls.informationLog("PayeeMasterOrclBAL", "AddEditPayee", "Add or Edit Payee Details", "Step 2");
                // Assigned before validation so that the field always holds a fresh command, even
                // when validation stops the method early.
                cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
               
                // PayeeName must not be null; ToCharArray on null throws NullReferenceException,
                // which the outer catch rethrows.
                string Name = payee.PayeeName;
                char[] ch = Name.ToCharArray();
                char[] nowCh = new char[ch.Length];  // instantiate array 'nowCh' with ch array count
                int n = 0;
                // Collects every character that is neither a letter, a digit nor whitespace. For
                // "Ravi Kumar" n stays 0 and the name passes; for "R. Kumar" the '.' is collected,
                // n becomes 1 and the name is rejected. char.IsLetter accepts letters from any
                // script, not only ASCII.
                for (int i = 0; i < ch.Length; i++)
                {
                    if (!char.IsLetterOrDigit(ch[i]) && !Char.IsWhiteSpace(ch[i]))   //check Name is alphanumeric or not
                    {
                        nowCh[n] = ch[i];
                        n++;
                    }

                }
                // Only n matters for the decision; the resized array of offending characters is
                // kept but not reported back.
                Array.Resize(ref nowCh, n);
                bool b = false;
                if (n > 0)
                {
                    b = true;
                }
                if (!b)
                {
                    // Both bank fields must hold non-whitespace text before any database work
                    // happens; otherwise msg reports them as mandatory.
                    if (!string.IsNullOrWhiteSpace(payee.AccountNumber) && !string.IsNullOrWhiteSpace(payee.IFSCCode))
                    {
                        // An existing payee (non-zero PayeeId) skips the external account check,
                        // so editing other details does not repeat the check. Only new payees,
                        // with PayeeId 0, are sent to CommanCls.ValidateAccountNumber.
                        bool validate = (Convert.ToInt32(payee.PayeeId) != 0);
                        if (!validate)
                        {
                            validate = CommanCls.ValidateAccountNumber(payee.AccountNumber, payee.IFSCCode,"AddEditPayee_ProjectPayee");
                        }
                        if (validate)
                        {
                            clsEncr decrypt = new clsEncr();
                            // payee.userId arrives AES-encrypted like the other request values and
                            // must decrypt to an integer, which is converted when v_userId is
                            // added below.
                            string userId = decrypt.DecryptStringAES(payee.userId);
                            cmd.Parameters.Add("v_PayeeId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(payee.PayeeId);
                            cmd.Parameters.Add("v_PayeeTitle", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = payee.PayeeTitle;
                            // The same fields that GetPayeeList decrypts on read are encrypted
                            // here on write, keeping the stored form consistent for filters and
                            // the duplicate check. Title, type, bank name, IFSC, Aadhar number,
                            // PAN, TAN and GSTIN are stored as given.
                            cmd.Parameters.Add("v_PayeeName", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = decrypt.Encrypt(payee.PayeeName);
                            cmd.Parameters.Add("v_PayeeType", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = payee.PayeeType;
                            cmd.Parameters.Add("v_MobilNumber", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = decrypt.Encrypt(payee.MobileNumber);
                            cmd.Parameters.Add("v_Address", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = decrypt.Encrypt(payee.Address);
                            cmd.Parameters.Add("v_EmailId", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = decrypt.Encrypt(payee.EmailId);
                            cmd.Parameters.Add("v_BankName", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = payee.BankName;
                            cmd.Parameters.Add("v_AccountNumber", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = decrypt.Encrypt(payee.AccountNumber);
                            cmd.Parameters.Add("v_IFSCCode", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = payee.IFSCCode;
                            cmd.Parameters.Add("v_AadharNumber", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = payee.AadharNumber;
                            cmd.Parameters.Add("v_PAN", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = payee.PAN;
                            cmd.Parameters.Add("v_TAN", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = payee.TAN;
                            cmd.Parameters.Add("v_GSTIN", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = payee.GSTIN;
                            // PayeeStatus and ReviewStatus are converted with Convert.ToInt32, so
                            // non-numeric text throws FormatException. Convert.ToInt32 turns a
                            // null string into 0.
                            cmd.Parameters.Add("v_PayeeStatus", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(payee.PayeeStatus);
                            cmd.Parameters.Add("v_reviewStatus", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(payee.ReviewStatus);
                            cmd.Parameters.Add("v_userId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(userId);
                            // Null job card and ward values are sent as empty strings rather than
                            // database nulls.
                            cmd.Parameters.Add("v_JobCardNumber", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = payee.JobCardNumber ?? "";
                            cmd.Parameters.Add("v_WardId", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = payee.WardId ?? "";
                            cmd.Parameters.Add("v_Status", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = payee.Status;

                            cmd.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                            CommanCls.informationLog("PayeeMasterOrclBAL", "AddEditPayee", "SP AddUpdatePayeeMaster", "Step 3");
                            // The procedure's cursor must yield a row with Message and
                            // CURRENTPAYEEID columns; both are read from row 0 without a row-count
                            // check.
                            var ds = ClsOracleDataBase.GetDataSet("AddUpdatePayeeMaster", cmd);

                            try
                            {
                                payee.msg = ds.Tables[0].Rows[0]["Message"].ToString();
                                // Overwriting PayeeId with CURRENTPAYEEID is what gives a newly
                                // inserted payee its id. The audit update and joint-member writes
                                // below both depend on this value.
                                payee.PayeeId = Convert.ToInt32(ds.Tables[0].Rows[0]["CURRENTPAYEEID"].ToString());

                                // Reads every audit row recorded for this payee, not only the rows
                                // written by this save, so older rows stored in plain text are
                                // also brought into encrypted form here.
                                string s = "Select PayeeAuditID, OLDVALUE , NEWVALUE from PayeeAuditHistory Where PAYEEID =  " + payee.PayeeId.ToString();
                                DataTable dt1 = ClsOracleDataBase.GetDataTable(s);
                                foreach (DataRow dr in dt1.Rows)
                                {
                                    // A row is rewritten only when at least one of its two values
                                    // fails the isEncrypted test. Empty values count as encrypted,
                                    // so a row whose old value is empty and whose new value is
                                    // plain text still gets an update.
                                    if(!isEncrypted(dr["OLDVALUE"].ToString()) || !isEncrypted(dr["NEWVALUE"].ToString()))
                                    {
                                        string s1 = "Update PayeeAuditHistory SET  OLDVALUE = :v_OldValue, NEWVALUE = :v_NewValue Where PayeeAuditID = :v_PayeeAuditId";
                                        using (Oracle.ManagedDataAccess.Client.OracleCommand updateCmd = new Oracle.ManagedDataAccess.Client.OracleCommand(s1))
                                        {
                                            updateCmd.CommandType = CommandType.Text;
                                            updateCmd.BindByName = true;
                                            // Each side is encrypted only if it is not already
                                            // encrypted, so an already-encrypted value is written
                                            // back unchanged rather than encrypted twice.
                                            updateCmd.Parameters.Add("v_OldValue", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = isEncrypted(dr["OLDVALUE"].ToString()) ? dr["OLDVALUE"].ToString() : encryptDecrypt.Encrypt(dr["OLDVALUE"].ToString());
                                            updateCmd.Parameters.Add("v_NewValue", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = isEncrypted(dr["NEWVALUE"].ToString()) ? dr["NEWVALUE"].ToString() : encryptDecrypt.Encrypt(dr["NEWVALUE"].ToString());
                                            updateCmd.Parameters.Add("v_PayeeAuditId", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = dr["PayeeAuditID"].ToString();
                                            // GetDataTable is used here only to execute the
                                            // UPDATE; the returned table is not read.
                                            ClsOracleDataBase.GetDataTable(updateCmd);
                                        }
                                    }                                    
                                }

								// Joint members are written only after the payee row exists,
								// because each member call needs the PayeeId set above. A null or
								// empty JointMembers list is skipped.
								if (payee.AccountType == "Joint" && payee.JointMembers != null && payee.JointMembers.Count > 0)
								{
									CommanCls.informationLog("PayeeMasterOrclBAL", "AddEditPayee", "Processing JointMembers", "JointMembers Start");

									foreach (PayeeJointMembers member in payee.JointMembers)
									{
										// Members with a blank name are skipped entirely, even if
										// they carry an id or a delete flag.
										if (!string.IsNullOrWhiteSpace(member.Name))
										{
											Oracle.ManagedDataAccess.Client.OracleCommand jointCmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
											// member.Id is 0 for a new member. Together with
											// v_IsDelete it tells MANAGEJOINTMEMBERS whether to
											// insert, update or delete, matching the action label
											// logged below.
											jointCmd.Parameters.Add("v_MemberId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = member.Id;
											jointCmd.Parameters.Add("v_PayeeId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(payee.PayeeId);
											// Member names are trimmed and then encrypted, like
											// the payee name; GetEditedPayeeInfoByPayeeId trims
											// and decrypts them on the way back.
											jointCmd.Parameters.Add("v_MemberName", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = decrypt.Encrypt(member.Name.Trim());
											jointCmd.Parameters.Add("v_IsDelete", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = member.Isdelete;
											jointCmd.Parameters.Add("v_CreatedBy", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = Convert.ToInt32(userId);
											jointCmd.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;

											// The returned data set is not read; an error from the
											// procedure surfaces only as an exception, which stops
											// the remaining members.
											DataSet jointDS = ClsOracleDataBase.GetDataSet("MANAGEJOINTMEMBERS", jointCmd);

											// Log the action taken for each member
											string action = (member.Id == 0) ? "INSERT" : (member.Isdelete == "1") ? "DELETE" : "UPDATE";
											// The label follows the order checked above: a zero id
											// is always logged as INSERT, even when Isdelete is
											// "1".
											CommanCls.informationLog("PayeeMasterOrclBAL", "AddEditPayee",
												string.Format("{0} JointMember: {1} (ID: {2}, IsDelete: {3})", action, member.Name, member.Id, member.Isdelete),
												"JointMember " + action);
										}
									}

									CommanCls.informationLog("PayeeMasterOrclBAL", "AddEditPayee", "JointMembers processing completed", "JointMembers End");
								}


							}
							catch
                            {
                                // Rethrows with the original stack trace. Any audit or
                                // joint-member failure therefore reaches the caller after the
                                // payee row has already been saved.
                                throw;
                            }
                        }
                        else
                        {
                            payee.msg = "invalid account number.";
                        }
                    }
                    else
                    {
                        payee.msg = "account number and ifsc code is mandatory.";
                    }

                }
                else
                {
                    // Reached when the name contains any character other than letters, digits or
                    // whitespace.
                    payee.msg = "Please provide a valid Payee Name.";
                }
                CommanCls.informationLog("PayeeMasterOrclBAL", "AddEditPayee", " Saved Add Edit Payee Details", "Step 4 End");
                // The same object passed in is returned, with msg and possibly PayeeId changed;
                // the caller should check msg to learn the outcome.
                return payee;
            }
            catch
            {
                throw;
            }

        }
        #region Decrypt chk
        /// <summary>
        /// Tests whether a value is one this class has encrypted, by trying to decrypt it with the
        /// fixed pass phrase. Null and "" count as encrypted, so callers never encrypt an empty
        /// value.
        /// </summary>
        public static bool isEncrypted(string cipherText)
        {
            string passPhrase = "PASSPHRASE_PLACEHOLDER";
            try
            {
                if (cipherText == "" || cipherText == null)
                {
                    return true;
                }

                // Restores '+' characters that became spaces when the value passed through URL or
                // form decoding, since a space is not valid Base64 but '+' is.
                cipherText = cipherText.Replace(" ", "+");

                // Text that is not valid Base64 throws FormatException here, which the catch turns
                // into false.
                var fullCipher = Convert.FromBase64String(cipherText);

                using (Aes encryptor = Aes.Create())
                {
                    // Key and IV are both drawn from the same PBKDF2 (Rfc2898DeriveBytes) stream:
                    // the first 32 bytes become the AES-256 key and the next 16 bytes the IV. They
                    // must be read in this order and with these lengths to reproduce the
                    // encrypting side.
                    Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(passPhrase, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
                    encryptor.Key = pdb.GetBytes(32);
                    encryptor.IV = pdb.GetBytes(16);
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                        {
                            cs.Write(fullCipher, 0, fullCipher.Length);
                            // Closing the CryptoStream flushes the final block and checks the
                            // padding. With a wrong key or plain text this usually throws
                            // CryptographicException, which makes the method return false.
                            cs.Close();
                        }
                        cipherText = Encoding.Unicode.GetString(ms.ToArray());
                    }
                }
                // Reaching this point only means decryption completed without an exception; the
                // decrypted text is not returned.
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion
        /// <summary>
        /// Loads one payee for the edit screen. Encrypted columns are decrypted and, for joint
        /// accounts, the members are loaded as well. If the procedure returns no row, an empty
        /// Payee is returned with PayeeId at its default.
        /// </summary>
        public Payee GetEditedPayeeInfoByPayeeId(string payeeId)
        {
            try
            {
                CommanCls.informationLog("PayeeMasterOrclBAL", "GetEditedPayeeInfoByPayeeId", "Parameters declarations", "Step 2");
                Payee payeeList = new Payee();
                clsEncr decrypt = new clsEncr();
                // The id arrives AES-encrypted and must decrypt to an integer, or Convert.ToInt32
                // throws.
                payeeId = decrypt.DecryptStringAES((payeeId));
                cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                cmd.Parameters.Add("v_payeeId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(payeeId);
                cmd.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("PayeeMasterOrclBAL", "GetEditedPayeeInfoByPayeeId", "SP GetEditedPayeeMasterById Exe", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("GetEditedPayeeMasterById", cmd);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    // Only the first row is read; ReviewStatus and Status are converted without a
                    // null check, so a null in either column throws.
                    payeeList.PayeeId = Convert.ToInt32(dt.Rows[0]["PayeeId"]);
                    payeeList.PayeeTitle = dt.Rows[0]["payeetitle"].ToString();
                    payeeList.PayeeName = decrypt.Decrypt(dt.Rows[0]["PayeeName"].ToString());
                    payeeList.PayeeType = dt.Rows[0]["payeeType"].ToString();
                    payeeList.PayeeStatus = dt.Rows[0]["PayeeStatus"].ToString();
                    payeeList.MobileNumber = decrypt.Decrypt(dt.Rows[0]["MobileNumber"].ToString());
                    payeeList.EmailId = decrypt.Decrypt(dt.Rows[0]["EmailId"].ToString());
                    payeeList.PAN = dt.Rows[0]["PAN"].ToString();
                    payeeList.TAN = dt.Rows[0]["TAN"].ToString();
                    payeeList.GSTIN = dt.Rows[0]["GSTIN"].ToString();
                    payeeList.BankName = dt.Rows[0]["BankName"].ToString();
                    payeeList.AccountNumber = decrypt.Decrypt(dt.Rows[0]["AccountNumber"].ToString());
                    payeeList.IFSCCode = dt.Rows[0]["IFSCCode"].ToString();
                    payeeList.AadharNumber = dt.Rows[0]["AadharNumber"].ToString();
                    payeeList.ReviewStatus = Convert.ToInt32(dt.Rows[0]["ReviewStatus"]);
                    payeeList.Address = decrypt.Decrypt(dt.Rows[0]["Address"].ToString());
                    payeeList.JobCardNumber = dt.Rows[0]["JobCardNumber"].ToString() ?? "";
                    payeeList.WardId = dt.Rows[0]["WardId"].ToString() ?? "";
                    payeeList.Status = Convert.ToInt32(dt.Rows[0]["Status"].ToString());

					// Members are fetched only when the payee's AccountType is "Joint"; any other
					// value leaves JointMembers as an empty list, so callers can iterate it
					// without a null check when a row was found.
					if (payeeList.AccountType == "Joint")
					{
						using (Oracle.ManagedDataAccess.Client.OracleCommand innercmd = new Oracle.ManagedDataAccess.Client.OracleCommand())
						{

							innercmd.Parameters.Add("v_PayeeId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(payeeId);
							innercmd.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
							// Uses the already decrypted payeeId, so the member query targets the
							// same payee as the main query.
							DataTable data = ClsOracleDataBase.GetDataTable("GETJOINTMEMBERSBYPAYEEID", innercmd);
							payeeList.JointMembers = new List<PayeeJointMembers>();
							foreach (DataRow row in data.Rows)
							{
								string encryptedName = row["MemberName"].ToString();
								// Rows with a blank stored name are dropped rather than returned
								// as nameless members, mirroring the skip in AddEditPayee.
								if (!string.IsNullOrWhiteSpace(encryptedName))
								{
									payeeList.JointMembers.Add(new PayeeJointMembers
									{
										Id = Convert.ToInt32(row["MemberId"]),
										Name = decrypt.Decrypt(encryptedName.Trim()),
										Isdelete = row.Table.Columns.Contains("ISDELETE") ? row["ISDELETE"].ToString() : "0"
									});
								}
							}
							// Log number of members fetched
							CommanCls.informationLog("PayeeMasterOrclBAL", "GetEditedPayeeInfoByPayeeId",
								string.Format("Fetched {0} Joint Members for PayeeId: {1}", payeeList.JointMembers.Count, payeeId),
								"JointMembers Fetch");

						}
					}
					else
					{
						payeeList.JointMembers = new List<PayeeJointMembers>();
					}
				}
                CommanCls.informationLog("PayeeMasterOrclBAL", "GetEditedPayeeInfoByPayeeId", "Get Edited Payee Info By Payee Id", "Step 4 End");
                return payeeList;
            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// Sets one payee active or inactive through DeletePayeeById and returns the procedure's
        /// message text.
        /// </summary>
        public string DeletePayeeListById(string id, string status, string userId)
        {
            try
            {
                CommanCls.informationLog("PayeeMasterOrclBAL", "DeletePayeeListById", "Delete Payee List By Id", "Step 2");
                int binary = 1;
                int flag = 0;
                clsEncr decrypt = new clsEncr();
                string userIdn = decrypt.DecryptStringAES((userId));
                string stat = decrypt.DecryptStringAES(status);
                string ids = decrypt.DecryptStringAES(id);
                string result = String.Empty;
                int payeeStatus = 1;
                // Only the exact decrypted text "Inactive" yields status 0; any other value,
                // including "" or "inactive", yields 1.
                if (stat == "Inactive")
                {
                    payeeStatus = 0;
                }
                cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                cmd.Parameters.Add("v_PayeeId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(ids);
                cmd.Parameters.Add("v_userId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(userIdn);
                cmd.Parameters.Add("iv_payeeStatus", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = payeeStatus;
                // The message comes back through an output cursor; its first cell of the first row
                // is the result.
                cmd.Parameters.Add("v_Message", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("PayeeMasterOrclBAL", "DeletePayeeListById", "SP DeletePayeeById", "Step 3");
                var ds = ClsOracleDataBase.GetDataSet("DeletePayeeById", cmd);
                // Throws IndexOutOfRangeException if the cursor returns no rows, which the catch
                // rethrows.
                result = Convert.ToString(ds.Tables[0].Rows[0][0]);
                CommanCls.informationLog("PayeeMasterOrclBAL", "DeletePayeeListById", "Deleted payee record by id ", "Step 4 End");
                return result;
            }
            catch
            {
                throw;
            }

        }
        /// <summary>
        /// Same call shape as DeletePayeeListById but against DeleteBulkPayeeById.
        /// </summary>
        public string DeleteBulPayeeListById(string id, string status, string userId)
        {
            try
            {
                CommanCls.informationLog("PayeeMasterOrclBAL", "DeleteBulkPayeeListById", "Decrypt string values", "Step 2");
                int binary = 1;
                int flag = 0;
                string result = String.Empty;
                clsEncr decrypt = new clsEncr();
                string userIdn = decrypt.DecryptStringAES((userId));
                string stat = decrypt.DecryptStringAES(status);
                string ids = decrypt.DecryptStringAES(id);
                cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                cmd.Parameters.Add("v_PayeeId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(ids);
                cmd.Parameters.Add("v_userId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(userIdn);
                // Unlike the single-payee version, the decrypted status is passed through as
                // given, so it must already be numeric text the Int32 parameter can take.
                cmd.Parameters.Add("iv_payeeStatus", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = stat;
                cmd.Parameters.Add("v_Message", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("PayeeMasterOrclBAL", "DeleteBulkPayeeListById", "SP DeleteBulkPayeeById ", "Step 3");
                var ds = ClsOracleDataBase.GetDataSet("DeleteBulkPayeeById", cmd);
                result = Convert.ToString(ds.Tables[0].Rows[0][0]);
                CommanCls.informationLog("PayeeMasterOrclBAL", "DeleteBulkPayeeListById", "Saved bulk delete payee records", "Step 4 End");
                return result;
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Returns who created the payee and when, followed by who last updated it and when, as up
        /// to two entries in that order.
        /// </summary>
        public List<PayeeCreatedUpdateDetail> GetCreatedNUpatedDateOfPayeeMaster(string PayeeID)
        {
            DataSet ds;
            List<PayeeCreatedUpdateDetail> ObjPayeeList = new List<PayeeCreatedUpdateDetail>();
            clsEncr decrypt = new clsEncr();
            // Decryption happens outside the try, so a failure here propagates directly rather
            // than through the catch.
            string PayeeId = decrypt.DecryptStringAES((PayeeID));
            try
            {
                CommanCls.informationLog("PayeeMasterOrclBAL", "GetCreatedNUpatedDateOfPayeeMaster", "Parameters Declaration", "Step 2");
                cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                cmd.Parameters.Add("v_PayeeId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(PayeeId);
                cmd.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("PayeeMasterOrclBAL", "GetCreatedNUpatedDateOfPayeeMaster", "SP GetCreatedNUpatedDateOfPayeeMaster", "Step 3");
                ds = ClsOracleDataBase.GetDataSet("GetCreatedNUpatedDateOfPayeeMaster", cmd);
                // The procedure returns two cursors, creator first and last updater second. Each
                // adds an entry only when it has a row, so the list holds 0, 1 or 2 items; an item
                // with only UpdatedDate set is the update entry.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    ObjPayeeList.Add(new PayeeCreatedUpdateDetail
                    {   
                        UserName = decrypt.Decrypt(ds.Tables[0].Rows[0]["FirstName"].ToString()) + ' '+ decrypt.Decrypt(ds.Tables[0].Rows[0]["LastName"].ToString()),
                        CreatedDate = ds.Tables[0].Rows[0]["CreatedDate"].ToString()
                    });
                }
                if (ds.Tables[1].Rows.Count > 0)
                {
                    ObjPayeeList.Add(new PayeeCreatedUpdateDetail
                    {
                        UserName = decrypt.Decrypt(ds.Tables[1].Rows[0]["FirstName"].ToString()) + ' ' + decrypt.Decrypt(ds.Tables[1].Rows[0]["LastName"].ToString()),
                        UpdatedDate = ds.Tables[1].Rows[0]["UpdatedDate"].ToString()
                    });
                }
                CommanCls.informationLog("PayeeMasterOrclBAL", "GetCreatedNUpatedDateOfPayeeMaster", "Fetch data", "Step 4");
                return ObjPayeeList;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Lists branches for the given flag. Each BranchId is encrypted with EncryptStringAES
        /// before it leaves, so callers get back ids in the same encrypted form other methods
        /// decrypt on input.
        /// </summary>
        public List<BranchModel> GetBranch(string flag)
        {
            List<BranchModel> lst_branch = new List<BranchModel>();
            try
            {
                cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                clsEncr decrypt = new clsEncr();
                cmd.Parameters.Add("v_vflag", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = flag;
                cmd.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dtResult = ClsOracleDataBase.GetDataTable("UDPGetCustomerandBranch", cmd, "barnchandCustomer");
                if (dtResult.Rows.Count > 0)
                {
                    lst_branch = dtResult.Rows.Cast<DataRow>().Select(dr => new BranchModel
                    {
                        BranchId = dr["BranchId"].ToString() == "" ? "" : (decrypt.EncryptStringAES(dr["BranchId"].ToString())),
                        BranchName = dr["BranchName"].ToString(),
                    }).ToList();
                }
            }
            catch (Exception ex)
            {
                // throw ex restarts the stack trace at this line, so the origin inside
                // ClsOracleDataBase is lost from the trace.
                throw ex;
            }
            return lst_branch;
        }
        /// <summary>
        /// Like GetBranch but reads UDPGetBranchNAME, builds a combined "bank - branch" label and
        /// adds the correspondent bank.
        /// </summary>
        public List<BranchModel> GetBranchNamewithZALTAVIA(string flag)
        {
            List<BranchModel> lst_branch = new List<BranchModel>();
            try
            {
                cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                clsEncr decrypt = new clsEncr();
                cmd.Parameters.Add("v_vflag", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = flag;
                cmd.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dtResult = ClsOracleDataBase.GetDataTable("UDPGetBranchNAME", cmd, "barnchandCustomer");
                if (dtResult.Rows.Count > 0)
                {
                    lst_branch = dtResult.Rows.Cast<DataRow>().Select(dr => new BranchModel
                    {
                        BranchId = dr["BranchId"].ToString() == "" ? "" : (decrypt.EncryptStringAES(dr["BranchId"].ToString())),
                        BranchName = (dr["BankName"].ToString().Length > 10 ? dr["BankName"].ToString().Substring(0,9) +"..." : dr["BankName"].ToString()) + " - " + dr["BranchName"].ToString(),
                        Correspondent = dr["CorrespondentBank"].ToString()
                    }).ToList();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return lst_branch;
        }
        /// <summary>
        /// Lists customers for the flag. Unlike branches, CustPkId is returned as stored, not
        /// encrypted.
        /// </summary>
        public List<CustomerModel> GetCustomer(string flag)
        {
            List<CustomerModel> lst_customer = new List<CustomerModel>();
            try
            {
                cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                cmd.Parameters.Add("v_vflag", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = flag;
                cmd.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dtResult = ClsOracleDataBase.GetDataTable("UDPGetCustomerandBranch", cmd, "GetCustomer");
                if (dtResult.Rows.Count > 0)
                {
                    lst_customer = dtResult.Rows.Cast<DataRow>().Select(dr => new CustomerModel
                    {
                        CustPkId = dr["CustPkId"].ToString(),
                        CustomerName = dr["CustomerName"].ToString(),
                        CorporationCode = dr["CorporationCode"].ToString(),
                    }).ToList();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return lst_customer;
        }

        /// <summary>
        /// Passes an XML payload unchanged to UpdatePayeeBalByANum and returns the first cell of
        /// the message cursor. The XML shape is defined by that procedure, not checked here.
        /// </summary>
        public string UpdatePayeeBalance(string xmlData)
        {
            try
            {
                string result = string.Empty;
                cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                cmd.Parameters.Add("v_xmlData", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = xmlData;
                cmd.Parameters.Add("v_Message", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                var ds = ClsOracleDataBase.GetDataSet("UpdatePayeeBalByANum", cmd);
                result = Convert.ToString(ds.Tables[0].Rows[0][0]);
                return result;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Authorizes a single payee with the given review status and status. It returns "" on
        /// success and the text from CommanCls.ErrorFun on failure, so callers treat a non-empty
        /// result as an error.
        /// </summary>
        public string BulkAuthorize(string UserId, string payeeId, string ReviewStatus, string Status)
        {
            string jsonString = "";
            try
            {
                CommanCls.informationLog("PayeeMasterOrclBAL", "BulkAuthorize", " Function Start", "Step 2");
                clsEncr encrypt = new clsEncr();
                string UserIds = encrypt.DecryptStringAES(UserId);
                string PayeeIDs = encrypt.DecryptStringAES(payeeId);
                string ReviewStatuss = encrypt.DecryptStringAES(ReviewStatus);
                string Statuss = encrypt.DecryptStringAES(Status);

                // Local command shadowing the field; Add(name, value) lets the provider infer the
                // parameter type from the boxed int.
                Oracle.ManagedDataAccess.Client.OracleCommand cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("v_payeeId", Convert.ToInt32(PayeeIDs));
                cmd.Parameters.Add("v_ReviewStatus", Convert.ToInt32(ReviewStatuss));
                cmd.Parameters.Add("v_Status", Convert.ToInt32(Statuss));
                cmd.Parameters.Add("v_UserId", Convert.ToInt32(UserIds));
                cmd.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("PayeeMasterOrclBAL", "BulkAuthorize", "SP BulkPayeeAuthorize", "Step 3");
                // The returned table is not inspected; success means only that no exception
                // occurred.
                DataTable dt = ClsOracleDataBase.GetDataTable("BulkPayeeAuthorize", cmd);
                CommanCls.informationLog("PayeeMasterOrclBAL", "BulkAuthorize", "Function End", "Step 4");
                return jsonString;
            }
            catch (Exception Ex)
            {
                // An exception's Message is non-empty in practice, so failures normally return the
                // ErrorFun text.
                if (Ex.Message != "")
                {
                    CommanCls cs = new CommanCls();
                    jsonString = cs.ErrorFun();
                }
                return jsonString;
            }
        }
       

        /// <summary>
        /// Sends each payee in the list to BulkPayeeAuthorize with the same status and user, one
        /// call per payee. It returns "" on success or the ErrorFun text on the first failure.
        /// </summary>
        public string BulkAuthorize1(List<Payee> accList, string UserId, string Authorizestatus)
        {
            string jsonString = "";
            clsEncr encrypt = new clsEncr();
            // Decrypted outside the try, so a bad user id throws to the caller instead of
            // returning ErrorFun text.
            string UserIds = encrypt.DecryptStringAES(UserId);
            try
            {
                CommanCls.informationLog("PayeeMasterOrclBAL", "BulkAuthorize1", "Function Start", "Step 2");
                if (accList.Count > 0)
                {
                    // Calls run one after another; a failure stops the loop, so payees before it
                    // have been sent and those after it have not. An empty list makes no calls and
                    // returns "".
                    for (int i = 0; i < accList.Count; i++)
                    {
                        Oracle.ManagedDataAccess.Client.OracleCommand cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add("v_payeeId", Convert.ToInt32(accList[i].PayeeId));
                        cmd.Parameters.Add("v_Status", Convert.ToInt32(Authorizestatus));
                        cmd.Parameters.Add("v_UserId", Convert.ToInt32(UserIds));
                        cmd.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        CommanCls.informationLog("PayeeMasterOrclBAL", "BulkAuthorize1", "SP BulkPayeeAuthorize ", "Step 3");
                        DataTable dt = ClsOracleDataBase.GetDataTable("BulkPayeeAuthorize", cmd);
                    }
                }
                CommanCls.informationLog("PayeeMasterApiController", "BulkAuthorize1", "Function End ", "Step 4");
                return jsonString;
            }
            catch (Exception Ex)
            {
                if (Ex.Message != "")
                {
                    CommanCls cs = new CommanCls();
                    jsonString = cs.ErrorFun();
                }
                return jsonString;
            }
        }


        /// <summary>
        /// Checks whether another payee already has this account number and IFSC. It returns
        /// "Duplicate AccountNumber found" on a match, "" when there is none and the ErrorFun text
        /// on failure.
        /// </summary>
        public string CheckPayeeDuplicateIfscAndAccountNumber(string payeeId, string AccountNumber, string IFSCCode, string UserId)
        {
            string jsonString = "";
            clsEncr encrypt = new clsEncr();
            // payeeId must decrypt to an integer; for a new payee it would be 0, and the procedure
            // receives it along with the account details.
            string PayeeIDs = encrypt.DecryptStringAES(payeeId);
            UserId = encrypt.DecryptStringAES(UserId);
            try
            {
                CommanCls.informationLog("PayeeMasterOrclBAL", "CheckPayeeDuplicateIfscAndAccountNumber", "Function Start", "Step 2");
                Oracle.ManagedDataAccess.Client.OracleCommand cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("v_PayeeId", Oracle.ManagedDataAccess.Client.OracleDbType.Int32).Value = Convert.ToInt32(PayeeIDs);
                // The account number arrives in plain text and is encrypted with the same Encrypt
                // used when saving, so it can be compared with the stored encrypted column.
                cmd.Parameters.Add("v_AccountNumber", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = encrypt.Encrypt(AccountNumber);
                cmd.Parameters.Add("v_IFSCCode", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = IFSCCode;
                cmd.Parameters.Add("v_Userid", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = UserId;
                cmd.Parameters.Add("v_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("PayeeMasterOrclBAL", "CheckPayeeDuplicateIfscAndAccountNumber", "SP CheckPayeeDuplicateData ", "Step 3");
                DataTable dt = ClsOracleDataBase.GetDataTable("CheckPayeeDuplicateData", cmd);
                // Any returned row counts as a duplicate; the row contents are not read.
                if (dt != null && dt.Rows.Count > 0)
                {
                    jsonString = "Duplicate AccountNumber found";
                }
            }
            catch (Exception Ex)
            {
                if (Ex.Message != "")
                {
                    CommanCls cs = new CommanCls();
                    jsonString = cs.ErrorFun();
                }
            }
            CommanCls.informationLog("PayeeMasterOrclBAL", "CheckPayeeDuplicateIfscAndAccountNumber", "Function End", "Step 4");
            return jsonString;
        }
        /// <summary>
        /// Runs ValidateIFSC and turns its scalar into "0" or "". A first cell of "1" or any other
        /// value except "0" returns "0"; a first cell of exactly "0" returns "". An empty result
        /// table throws IndexOutOfRangeException, which is not caught here.
        /// </summary>
        public string ValidateIFSC(string IFSC)
        {
            CommanCls.informationLog("PayeeMasterOrclBAL", "ValidateIFSC", "Validate IFSC code", "Step 2");
            cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
            cmd.Parameters.Add("v_IFSC", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = IFSC;
            CommanCls.informationLog("PayeeMasterOrclBAL", "ValidateIFSC", "SP ValidateIFSC", "Step 3");
            DataTable dt = ClsOracleDataBase.GetDataTable("ValidateIFSC", cmd);
            string result = dt.Rows[0][0].ToString();
            if (result != "0")
            {
                return "0";
            }
            else
            {
                return "";
            }
        }

        #region Payee Report export
        /// <summary>
        /// Queues a payee report export by storing the filter values through
        /// SaveExportPayeeDetails. On success it always returns the same wait message, because the
        /// file is produced later and listed by GetTransactionExportPayeeReportUser.
        /// </summary>
        public string SavePayeeReportExportDetails(string PayeeName, string PayeeeType, string CreatedBy, string CreatedDate, string RequestType, string JobCardNumber, string
            Status, string RequestedBy, string ServiceStatus, string TotalCount)
        {
            DataTable ds;
            try
            {
                var encr = new clsEncr();

                cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();
                // The null checks pass the value through unchanged either way, so null filters
                // reach the procedure as null parameters.
                cmd.Parameters.Add("v_PAYEENAME", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = PayeeName == null ? null : PayeeName;
                cmd.Parameters.Add("v_PAYEETYPE", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = PayeeeType == null ? null : PayeeeType;
                cmd.Parameters.Add("v_CREATEDBY", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = CreatedBy == null ? null : CreatedBy;
                cmd.Parameters.Add("v_CREATEDDATE", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = CreatedDate == null ? null : CreatedDate;
                cmd.Parameters.Add("v_REQUESTTYPE", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = RequestType == null ? null : RequestType;
                cmd.Parameters.Add("v_JOBCARDNUMBER", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = JobCardNumber == null ? null : JobCardNumber;
                cmd.Parameters.Add("v_STATUS", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = Status == null ? null : Status;
                // Only the requester id is encrypted on input; it is decrypted here, and DBNull is
                // sent when it is missing.
                cmd.Parameters.Add("v_REQUESTCREATEDBY", !string.IsNullOrEmpty(RequestedBy) ? encr.DecryptStringAES(RequestedBy) : (object)DBNull.Value);
                // The file name starts empty; the produced file's name is what
                // GetTransactionExportPayeeReportUser later reads from FILENAME.
                cmd.Parameters.Add("v_FILENAME", "");
                cmd.Parameters.Add("v_SERVICESTATUS", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = ServiceStatus == null ? null : ServiceStatus;
                cmd.Parameters.Add("v_TOTALCOUNT", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = TotalCount == null ? null : TotalCount;
                ds = ClsOracleDataBase.GetDataTable("SaveExportPayeeDetails", cmd, "AccountMaster");
            }
            catch (Exception ex)
            {
                // Logs the error and rethrows, so the caller still sees the original exception.
                CommanCls.logerrors("ReportsOrclBAL", "SaveAdminReportExportDetails", ex);
                throw;
            }
            return "Please come after sometime.";
        }

        /// <summary>
        /// Lists the export requests recorded for a user, with request time and file name. On any
        /// error it logs and returns an empty list instead of throwing.
        /// </summary>
        public List<ExportPayeeQueue> GetTransactionExportPayeeReportUser(string UserId)
        {
            clsEncr decrypt = new clsEncr();
            List<ExportPayeeQueue> ObjTransactionDetails = new List<ExportPayeeQueue>();
            try
            {
                UserId = decrypt.DecryptStringAES(UserId);
                // The command text is set on the command itself, so this GetDataTable overload
                // takes only the command.
                using (var cmd = new Oracle.ManagedDataAccess.Client.OracleCommand())
                {

                    cmd.CommandText = "GetExportPayeeReportUser";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("v_UserId", Oracle.ManagedDataAccess.Client.OracleDbType.NVarchar2).Value = UserId;
                    cmd.Parameters.Add("p_cursor", Oracle.ManagedDataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    DataTable dtTransactionDetails = ClsOracleDataBase.GetDataTable(cmd);
                    if (dtTransactionDetails.Rows.Count > 0)
                    {
                        ObjTransactionDetails = dtTransactionDetails.Rows.Cast<DataRow>().Select(dr => new ExportPayeeQueue
                        {
                            REQUESTDATE = dr["REQUESTDATE"] != DBNull.Value ? Convert.ToDateTime(dr["REQUESTDATE"]).ToString("dd-MM-yyyy hh:mm:ss tt") : "",
                            FILENAME = dr["FILENAME"].ToString(),
                        }).ToList();
                    }
                }
                return ObjTransactionDetails;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "GetTransactionExportProjectReportUser", ex);
                return ObjTransactionDetails;
            }
        }

        /// <summary>
        /// Opens a finished export file for reading from the folder set in the PayeeReport app
        /// setting. It returns null when the setting is empty, the resolved path leaves that
        /// folder, or the file does not exist. The caller owns the returned stream and must dispose
        /// it.
        /// </summary>
        public FileStream GetFileStreamAsyncPayeeReport(string filename)
        {
            try
            {
                string filepath = System.Configuration.ConfigurationManager.AppSettings["PayeeReport"];
                if (string.IsNullOrEmpty(filepath))
                {
                    return null;
                }
                else
                {
                    // A trailing separator is added so the prefix test below cannot match a
                    // sibling folder: with base "D:\Exports", "D:\Exports2\a.csv" would otherwise
                    // pass, but against "D:\Exports\" it fails.
                    string baseFolder = Path.GetFullPath(filepath);
                    if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) && !baseFolder.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                    {
                        baseFolder += Path.DirectorySeparatorChar;
                    }
                    // GetFullPath resolves ".." segments, and Path.Combine returns the file name
                    // itself when it is rooted. So "..\x.csv" becomes "D:\x.csv" and fails the
                    // check that follows.
                    string Filepath = Path.GetFullPath(Path.Combine(filepath, filename));
                    if (!Filepath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                    {
                        return null;
                    }
                    if (System.IO.File.Exists(Filepath))
                    {
                        // Opened with FileMode.Open and FileAccess.Read, so a missing file throws
                        // rather than being created, and the file cannot be written through this
                        // stream.
                        return new FileStream(Filepath, FileMode.Open, FileAccess.Read);
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                // Any failure, including an access error or the file vanishing after the existence
                // check, is wrapped in a general Exception with the original kept as
                // InnerException.
                throw new Exception("An error occurred while accessing the file", ex);
            }
        }

        #endregion
    }
}
