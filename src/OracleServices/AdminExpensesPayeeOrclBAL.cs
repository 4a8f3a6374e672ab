/*
 * Manages admin expense payees on Oracle: listing, saving, reading back, deleting, authorizing and
 * checking them, plus branch, customer, IFSC and report-export lookups, all through stored
 * procedures run by ClsOracleDataBase. Most ids and filters arrive AES-encrypted and are decrypted
 * with clsEncr.DecryptStringAES before use. Personal fields such as name, mobile, email, address
 * and account number are encrypted with clsEncr.Encrypt before they are stored and decrypted with
 * Decrypt when read. AddEditPayee runs in a fixed order: validate the name, verify the account,
 * save the payee, save its joint members under the returned id, then encrypt that payee's plain
 * audit rows. Most methods build their command in the shared cmd field, which holds only the
 * latest call's command.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web;
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System.IO;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace LMSBankApi.OracleServices
{
    /// <summary>
    /// Each public method builds its own parameter set and reads the procedure's ref cursors into
    /// DataTables. The only state kept between calls is the cmd field and the shared clsEncr
    /// instance.
    /// </summary>
    public class AdminExpensesPayeeOrclBAL
    {

        /// <summary>
        /// Most methods assign a new OracleCommand here before adding parameters, so nothing from
        /// an earlier call carries over. BulkAuthorize, BulkAuthorize1,
        /// CheckAdminPayeeDuplicateIfscAndAccountNumber and
        /// GetTransactionExportAdminPayeeReportUser use local commands instead.
        /// </summary>
        OracleCommand cmd;
        /// <summary>
        /// Shared by instance methods for Encrypt and Decrypt of stored fields. Several methods
        /// also create their own local clsEncr for request decryption.
        /// </summary>
        clsEncr encryptDecrypt = new clsEncr();

        //fetch AdminPayee list
        public List<AdminPayee> GetAdminPayeeList(string userId, string AdminPayeeId, string PageNo, string PageSize, string PayeeName, string EmailId, string MobileNumber, string CreatedBy, DateTime? CreatedDate, string RequestType, string Status, string SortOrder, string flag)
        {
            // This local hides the field, so every encrypt and decrypt call in this method goes
            // through it.
            clsEncr encryptDecrypt = new clsEncr();
            try
            {
                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "GetAdminPayeeList", "Decrypt String", "Step 2");
                // Every string argument arrives AES-encrypted and is decrypted in place. From here
                // on an empty string means the filter was not supplied.
                userId = encryptDecrypt.DecryptStringAES(userId);
                AdminPayeeId = encryptDecrypt.DecryptStringAES(AdminPayeeId);
                PageNo = encryptDecrypt.DecryptStringAES(PageNo);
                PageSize = encryptDecrypt.DecryptStringAES(PageSize);
                PayeeName = encryptDecrypt.DecryptStringAES(PayeeName);
                EmailId = encryptDecrypt.DecryptStringAES(EmailId);
                MobileNumber = encryptDecrypt.DecryptStringAES(MobileNumber);
                CreatedBy = encryptDecrypt.DecryptStringAES(CreatedBy);
                RequestType = encryptDecrypt.DecryptStringAES(RequestType);
                Status = encryptDecrypt.DecryptStringAES(Status);
                SortOrder = encryptDecrypt.DecryptStringAES(SortOrder);
                flag = encryptDecrypt.DecryptStringAES(flag);
                // The text "null" sent by a client is treated like an empty value, so the creator
                // filter becomes a database null below.
                if (CreatedBy == "null") {
                    CreatedBy = "";
                }
                // An empty flag falls back to "Get".
                flag = flag == "" ? "Get" : flag;//Validation
                DataSet ds;
                List<AdminPayee> Payeelist = new List<AdminPayee>();
                cmd = new OracleCommand();
                // Unlike the other ids, userId has no empty fallback. An empty or non-numeric
                // value makes Convert.ToInt32 throw, and the catch rethrows it.
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(userId); //Admin
                // A missing payee id is sent as 0 rather than null, so the procedure receives 0
                // when no specific payee is requested.
                cmd.Parameters.Add("v_AdminPayeeId", OracleDbType.Int32).Value = AdminPayeeId == "" ? 0 : Convert.ToInt32(AdminPayeeId);
                // Empty paging and numeric filters become null, so the procedure receives no value
                // for them.
                cmd.Parameters.Add("p_pageNo", OracleDbType.Int32).Value = PageNo == "" ? null : PageNo;
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = PageSize == "" ? null : PageSize;
                // Text filters are encrypted before they are sent because the matching columns
                // hold values encrypted the same way by AddEditPayee. An empty filter is sent as
                // null instead.
                cmd.Parameters.Add("v_PayeeName", OracleDbType.Varchar2).Value = PayeeName == "" ? null : encryptDecrypt.Encrypt(PayeeName);
                cmd.Parameters.Add("v_EmailId", OracleDbType.Varchar2).Value = EmailId == "" ? null : encryptDecrypt.Encrypt(EmailId);
                cmd.Parameters.Add("v_MobileNumber", OracleDbType.NVarchar2).Value = MobileNumber == "" ? null : encryptDecrypt.Encrypt(MobileNumber);
                cmd.Parameters.Add("v_CreatedBy", OracleDbType.Varchar2).Value = CreatedBy == "" ? null : encryptDecrypt.Encrypt(CreatedBy);
                // The nullable date is passed as it is, so a null CreatedDate applies no date
                // filter value.
                cmd.Parameters.Add("v_CreatedDate", OracleDbType.Date).Value = CreatedDate;
                cmd.Parameters.Add("v_RequestType", OracleDbType.Int32).Value = RequestType == "" ? null : RequestType;
                cmd.Parameters.Add("v_Status", OracleDbType.Int32).Value = Status == "" ? null : Status;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = SortOrder == "" ? null : SortOrder;
                // Two output cursors are declared. The first returns the page of payee rows and
                // the second returns a single count row, and they are read back as Tables[0] and
                // Tables[1].
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "GetAdminPayeeList", "SP GETADMINPAYEEMASTER ", "Step 3");
                ds = ClsOracleDataBase.GetDataSet("GETADMINPAYEEMASTER", cmd);
                DataTable dt = ds.Tables[0];
                DataTable dt2 = ds.Tables[1];

                // Each row becomes one AdminPayee. PayeeName, EmailId and MobileNumber are
                // decrypted without an empty check, while the other encrypted columns are
                // decrypted only when non-empty.
                foreach (DataRow row in dt.Rows)
                {
                    AdminPayee payee = new AdminPayee();
                    payee.AdminPayeeId = Convert.ToInt32(row["AdminExpensePayeeId"].ToString());
                    payee.PayeeTitle = row["PayeeTitle"].ToString() == "" ? "" : row["PayeeTitle"].ToString();
                    payee.PayeeName = encryptDecrypt.Decrypt(row["PayeeName"].ToString());
                    payee.PayeeType = row["PayeeType"].ToString() == "" ? "" : row["PayeeType"].ToString();
                    payee.EmailId = encryptDecrypt.Decrypt(row["EmailId"].ToString());
                    payee.MobileNumber = encryptDecrypt.Decrypt(row["MobileNumber"].ToString());
                    payee.PayeeStatus = row["PayeeStatus"].ToString() == "" ? "" : row["PayeeStatus"].ToString();
                    payee.UserName = row["FirstName"].ToString() == "" ? "" : encryptDecrypt.Decrypt(row["FirstName"].ToString());
                    payee.ReviewStatus = row["ReviewStatus"].ToString() == "" ? 0 : Convert.ToInt32(row["ReviewStatus"].ToString());
                    payee.RequestType = row["RequestType"].ToString() == "" ? "" : row["RequestType"].ToString();
                    // Display dates use a 12-hour clock with AM/PM, for example "dd-MM-yyyy hh:mm
                    // tt". An empty column stays an empty string.
                    payee.CreatedDate = row["sortdate"].ToString() == "" ? "" : Convert.ToDateTime(row["sortdate"]).ToString("dd-MM-yyyy hh:mm tt");
                    payee.UpdatedDate = row["updateddate"].ToString() == "" ? "" : Convert.ToDateTime(row["updateddate"]).ToString("dd-MM-yyyy hh:mm tt");
                    // This sortable yyyy-MM-dd copy of sortdate has no empty check, so a row with
                    // a null sortdate throws here.
                    payee.DateCreated = Convert.ToDateTime(row["sortdate"]).ToString("yyyy-MM-dd");
                    payee.UpdatedBy = row["UpdatedName"].ToString() == "" ? "" : row["UpdatedName"].ToString();
                    payee.CreatedBy = Convert.ToInt32(row["CreatedBy"].ToString());
                    // The total from the count cursor is copied into every row so the client can
                    // page. If rows come back but the count cursor is empty, Rows[0] throws.
                    payee.PayeeListCount = Convert.ToInt32(dt2.Rows[0]["count"].ToString());
                    payee.Address = row["Address"].ToString() == "" ? "" : encryptDecrypt.Decrypt(row["Address"].ToString());
                    payee.BankName = row["BankName"].ToString() == "" ? "" : row["BankName"].ToString();
                    payee.AccountNumber = row["AccountNumber"].ToString() == "" ? "" : encryptDecrypt.Decrypt(row["AccountNumber"].ToString());
                    payee.IFSCCode = row["IFSCCode"].ToString() == "" ? "" : row["IFSCCode"].ToString();
                    payee.PayeeType = row["PayeeType"].ToString() == "" ? "" : row["PayeeType"].ToString();
                    payee.JobCardNumber = row["JobCardNumber"].ToString() == "" ? "" : row["JobCardNumber"].ToString();
                    payee.FatherName = row["FatherName"].ToString() == "" ? "" : row["FatherName"].ToString();
                    // Status, PayeeStatusNumber and CreatedBy are converted without empty checks,
                    // so each of these columns must hold a number.
                    payee.Status = Convert.ToInt32(row["Status"].ToString()); ;
                    payee.PayeeStatusNumber = Convert.ToInt32(row["PayeeStatusNumber"].ToString());
                    Payeelist.Add(payee);
                }
                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "GetAdminPayeeList", "Fetch Payee List ", "Step 4 End");
                return Payeelist;
            }
            catch { throw; }
        }

        //Add and Edit Admin Payee
        public AdminPayee AddEditPayee(AdminPayee payee, string MMID)
        {
            // Each validation failure only sets payee.msg and returns the model without writing to
            // the database. The caller must read msg to see why nothing was saved.
            try
            {
                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "AddEditPayee", "Funtion start", "Step 2");
                cmd = new OracleCommand();
                // A null PayeeName throws NullReferenceException at ToCharArray, and the outer
                // catch rethrows it.
                string payeename = payee.PayeeName;
                char[] characters = payeename.ToCharArray();
                char[] specialcharacters = new char[characters.Length];
                int count = 0;
                // Counts characters that are neither letters, digits nor whitespace. "Alpha
                // Traders 2" gives 0 and passes, while "Alpha-Traders" gives 1 because of '-' and
                // is rejected.
                for (int i = 0; i < characters.Length; i++)
                {
                    if (!Char.IsLetterOrDigit(characters[i]) && !Char.IsWhiteSpace(characters[i]))
                    {
                        specialcharacters[count] = characters[i];
                        count++;
                    }

                }
                Array.Resize(ref specialcharacters, count);
                var containsSpecialChars = false;
                if (count > 0)
                {
                    containsSpecialChars = true;
                }

                if (containsSpecialChars == false)
                {

                    // Both account number and IFSC must be non-blank. A value of only spaces
                    // counts as missing.
                    if (!string.IsNullOrWhiteSpace(payee.AccountNumber) && !string.IsNullOrWhiteSpace(payee.IFSCCode))
                    {
                        // AdminPayeeId 0 marks a new payee. Only new payees go through
                        // ValidateAccountNumber, and edits are treated as already verified.
                        bool createaccount = Convert.ToInt32(payee.AdminPayeeId) == 0;
                        bool isverified = !createaccount;
                        if (createaccount)
                        {
                            // When this returns false, the payee is not saved and msg becomes
                            // "invalid account number.".
                            isverified = CommanCls.ValidateAccountNumber(payee.AccountNumber, payee.IFSCCode, "AddEditPayee_AdminExpensePayee");
                        }
                        if (isverified)
                        {
                            clsEncr encrypt = new clsEncr();
                            // Only userId arrives encrypted in the model. The other fields are
                            // plain and are encrypted individually below.
                            string userId = encrypt.DecryptStringAES(payee.userId);
                            cmd.Parameters.Add("v_AdminPayeeId", OracleDbType.Int32).Value = Convert.ToInt32(payee.AdminPayeeId);
                            cmd.Parameters.Add("v_PayeeTitle", OracleDbType.Varchar2).Value = payee.PayeeTitle;
                            // Name, mobile, address, email and account number are stored
                            // encrypted. Bank name, IFSC, type, job card, father name and account
                            // type are stored as sent.
                            cmd.Parameters.Add("v_PayeeName", OracleDbType.Varchar2).Value = encryptDecrypt.Encrypt(payee.PayeeName);
                            cmd.Parameters.Add("v_MobilNumber", OracleDbType.Varchar2).Value = encryptDecrypt.Encrypt(payee.MobileNumber);
                            cmd.Parameters.Add("v_Address", OracleDbType.Varchar2).Value = encryptDecrypt.Encrypt(payee.Address);
                            cmd.Parameters.Add("v_EmailId", OracleDbType.Varchar2).Value = encryptDecrypt.Encrypt(payee.EmailId);
                            cmd.Parameters.Add("v_BankName", OracleDbType.Varchar2).Value = payee.BankName;
                            cmd.Parameters.Add("v_AccountNumber", OracleDbType.Varchar2).Value = encryptDecrypt.Encrypt(payee.AccountNumber);
                            cmd.Parameters.Add("v_IFSCCode", OracleDbType.Varchar2).Value = payee.IFSCCode;
                            cmd.Parameters.Add("v_PayeeType", OracleDbType.Varchar2).Value = payee.PayeeType;
                            cmd.Parameters.Add("v_JobCardNumber", OracleDbType.Varchar2).Value = payee.JobCardNumber;
                            cmd.Parameters.Add("v_FatherName", OracleDbType.Varchar2).Value = payee.FatherName;
                            cmd.Parameters.Add("v_AccountType", OracleDbType.Varchar2).Value = payee.AccountType;
                            // Convert.ToInt32 turns a null PayeeStatus string into 0 but throws on
                            // any other non-numeric text.
                            cmd.Parameters.Add("v_PayeeStatus", OracleDbType.Int32).Value = Convert.ToInt32(payee.PayeeStatus);
                            cmd.Parameters.Add("v_reviewStatus", OracleDbType.Int32).Value = Convert.ToInt32(payee.ReviewStatus);
                            cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(userId);
                            cmd.Parameters.Add("v_Status", OracleDbType.Varchar2).Value = payee.Status;
                            cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                            CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "AddEditPayee", "SP ADDUPDATEADMINPAYEEMASTER", "Step 3");
                            // The procedure returns one row holding Message and CURRENTPAYEEID,
                            // which drive everything after the save.
                            DataSet ds = ClsOracleDataBase.GetDataSet("ADDUPDATEADMINPAYEEMASTER", cmd);
                            try
                            {
                                payee.msg = ds.Tables[0].Rows[0]["Message"].ToString();
                                // For a new payee this replaces 0 with the generated id. The joint
                                // members and the audit query below depend on that id being
                                // written back first.
                                payee.AdminPayeeId = Convert.ToInt32(ds.Tables[0].Rows[0]["CURRENTPAYEEID"].ToString());

                                // Handle joint account members
                                if (payee.AccountType == "Joint" && payee.JointMembers != null && payee.JointMembers.Count > 0)
                                {
                                    // These log entries carry the label AOEandIECPayeeOrclBAL
                                    // rather than this class's name, so search the logs under that
                                    // label.
                                    CommanCls.informationLog("AOEandIECPayeeOrclBAL", "AddEditPayee", "Processing JointMembers", "JointMembers Start");
                                    
                                    foreach (var member in payee.JointMembers)
                                    {
                                        // Members with a blank name are skipped entirely,
                                        // including any marked for deletion.
                                        if (!string.IsNullOrWhiteSpace(member.Name))
                                        {
                                            OracleCommand cmdJoinMembers = new OracleCommand();
                                            // The procedure receives the member id and the
                                            // IsDelete flag and decides what to do. Id 0 is
                                            // treated as a new member.
                                            cmdJoinMembers.Parameters.Add("v_MemberId", OracleDbType.Int32).Value = member.Id;
                                            cmdJoinMembers.Parameters.Add("v_PayeeId", OracleDbType.Int32).Value = Convert.ToInt32(payee.AdminPayeeId);
                                            // The name is trimmed before encryption, so
                                            // surrounding spaces are never stored.
                                            cmdJoinMembers.Parameters.Add("v_MemberName", OracleDbType.Varchar2).Value = encrypt.Encrypt(member.Name.Trim());
                                            cmdJoinMembers.Parameters.Add("v_IsDelete", OracleDbType.Varchar2).Value = member.Isdelete;
                                            cmdJoinMembers.Parameters.Add("v_CreatedBy", OracleDbType.Varchar2).Value = Convert.ToInt32(userId);
                                            cmdJoinMembers.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                                            DataSet dsJoinMembers = ClsOracleDataBase.GetDataSet("MANAGEJOINTMEMBERS", cmdJoinMembers);
                                            
                                            // The label only feeds the log line below. For
                                            // example, Id 0 gives INSERT, a non-zero Id with
                                            // Isdelete "1" gives DELETE, and anything else gives
                                            // UPDATE.
                                            string operation = member.Id == 0 ? "INSERT" : (member.Isdelete == "1" ? "DELETE" : "UPDATE");
                                            CommanCls.informationLog("AOEandIECPayeeOrclBAL", "AddEditPayee", 
                                                string.Format("{0} JointMember: {1} (ID: {2}, IsDelete: {3})", operation, member.Name, member.Id, member.Isdelete), 
                                                "JointMember " + operation);
                                        }
                                    }
                                    CommanCls.informationLog("AOEandIECPayeeOrclBAL", "AddEditPayee", "JointMembers processing completed", "JointMembers End");
                                }

                                // This runs after the stored procedure so that audit rows written
                                // for this payee by the save are present. Rows whose old and new
                                // values are each empty or fail the isEncrypted check are
                                // encrypted here, in place.
                                string getAdminAudit = "Select ADMINPAYEEAUDITID, OLDVALUE , NEWVALUE from ADMINPAYEEAUDITHISTORY Where ADMINPAYEEID =  " + payee.AdminPayeeId.ToString();
                                DataTable dtAudit = ClsOracleDataBase.GetDataTable(getAdminAudit);
                                foreach (DataRow dr in dtAudit.Rows) {
                                    // A row is rewritten only when both columns look unencrypted;
                                    // an empty column counts as unencrypted and stays empty.
                                    // A row with one encrypted column and one plain column is left
                                    // as it is, which prevents encrypting a value twice.
                                    string oldValue = dr["OLDVALUE"].ToString();
                                    string newValue = dr["NEWVALUE"].ToString();
                                    // For example, an old value of "" and a new value of "Active":
                                    // "Active" has six characters, which is not valid Base64, so
                                    // isEncrypted returns false. The row is rewritten with
                                    // OLDVALUE '' and NEWVALUE encrypted.
                                    bool oldPlain = oldValue == "" || !isEncrypted(oldValue);
                                    bool newPlain = newValue == "" || !isEncrypted(newValue);
                                    // Rows where both values are empty are skipped because there
                                    // is nothing to encrypt.
                                    if (oldPlain && newPlain && (oldValue != "" || newValue != ""))
                                    {
                                        string updateAdminQuery = "Update ADMINPAYEEAUDITHISTORY SET  OLDVALUE = '" + (oldValue == "" ? "" : encrypt.Encrypt(oldValue)) + "', NEWVALUE ='" + (newValue == "" ? "" : encrypt.Encrypt(newValue)) + "' Where ADMINPAYEEAuditID = '" + dr["ADMINPAYEEAuditID"].ToString() + "'";
                                        ClsOracleDataBase.ExecuteNonQuery(updateAdminQuery);
                                        updateAdminQuery = "";
                                    }
                                }
                            }
                            catch { throw; }
                        }
                        else
                        {
                            // Reached only for new payees whose account check failed, because
                            // edits skip verification.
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
                    // The name check runs first, so a name with symbols is reported even when the
                    // account details are also missing.
                    payee.msg = "Please provide a valid Payee Name.";
                }
                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "AddEditPayee", "Funtion End", "Step 4");
                return payee;
            }
            catch { throw; }
        }

        /// <summary>
        /// Treats a value as encrypted when it Base64-decodes and AES-decrypts without error, and
        /// returns false on any exception. A key is derived from a fixed passphrase and salt with
        /// Rfc2898DeriveBytes. The first 32 bytes become the key and the next 16 the IV, so the
        /// order of the two GetBytes calls matters. A value that decodes but is not a whole number
        /// of 16-byte blocks fails in the decryptor. For example, a four-character Base64 text
        /// decodes to three bytes and returns false.
        /// </summary>
        public static bool isEncrypted(string cipherText)
        {
            string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
            try
            {
                // Null or empty counts as encrypted. That is why the audit loop checks for ""
                // separately before calling this.
                if (cipherText == "" || cipherText == null)
                {
                    return true;
                }
                // Restores '+' characters that arrive as spaces after URL decoding, so Base64 text
                // passed through a query string still decodes.
                cipherText = cipherText.Replace(" ", "+");
                byte[] cipherBytes = Convert.FromBase64String(cipherText);
                using (Aes encryptor = Aes.Create())
                {
                    Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(EncryptionKey, Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"));
                    encryptor.Key = pdb.GetBytes(32);
                    encryptor.IV = pdb.GetBytes(16);
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                        {
                            cs.Write(cipherBytes, 0, cipherBytes.Length);
                            // Closing the CryptoStream flushes the final block, and bad padding
                            // surfaces here as an exception caught below.
                            cs.Close();
                        }
                        // The decrypted bytes are read as UTF-16. The resulting text is not
                        // returned, only whether decryption succeeded.
                        cipherText = Encoding.Unicode.GetString(ms.ToArray());
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }

        }

        //to get payee by id
        public AdminPayee GetEditedPayeeInfoByPayeeId(string adminpayeeId)
        {
            try
            {
                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "GetEditedPayeeInfoByPayeeId", "Paramater declaration", "Step 2");
                AdminPayee payee = new AdminPayee();
                clsEncr decrypt = new clsEncr();
                // The payee id arrives AES-encrypted and is decrypted before it is parsed as an
                // integer.
                string payeeid = decrypt.DecryptStringAES(adminpayeeId);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_payeeId", OracleDbType.Int32).Value = Convert.ToInt32(payeeid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "GetEditedPayeeInfoByPayeeId", " SP GETEDITEDADMINPAYEEMASTERBYID", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("GETEDITEDADMINPAYEEMASTERBYID", cmd);
                // When no row is found, the method continues with a new AdminPayee that has none
                // of these fields set from the database.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    payee.AdminPayeeId = Convert.ToInt32(dt.Rows[0]["AdminExpensePayeeId"]);
                    payee.PayeeTitle = dt.Rows[0]["payeetitle"].ToString();
                    payee.PayeeName = encryptDecrypt.Decrypt(dt.Rows[0]["PayeeName"].ToString());
                    payee.PayeeStatus = dt.Rows[0]["PayeeStatus"].ToString();
                    payee.PayeeName = encryptDecrypt.Decrypt(dt.Rows[0]["PayeeName"].ToString());
                    payee.MobileNumber = encryptDecrypt.Decrypt(dt.Rows[0]["MobileNumber"].ToString());
                    payee.EmailId = encryptDecrypt.Decrypt(dt.Rows[0]["EmailId"].ToString());
                    payee.BankName = dt.Rows[0]["BankName"].ToString();
                    payee.AccountNumber = encryptDecrypt.Decrypt(dt.Rows[0]["AccountNumber"].ToString());
                    payee.IFSCCode = dt.Rows[0]["IFSCCode"].ToString();
                    payee.ReviewStatus = Convert.ToInt32(dt.Rows[0]["ReviewStatus"]);
                    payee.Address = encryptDecrypt.Decrypt(dt.Rows[0]["Address"].ToString());
                    payee.PayeeType = dt.Rows[0]["PayeeType"].ToString();
                    payee.JobCardNumber = dt.Rows[0]["JobCardNumber"].ToString();
                    payee.FatherName = dt.Rows[0]["FatherName"].ToString();
                    payee.Status = Convert.ToInt32(dt.Rows[0]["Status"].ToString());
                    // A Joint value here triggers the joint member lookup below.
                    payee.AccountType = dt.Rows[0]["AccountType"]?.ToString() ?? "Single";
                }

                // Fetch joint members if account type is Joint
                if (payee.AccountType == "Joint")
                {
                    using (OracleCommand cmdJointMembers = new OracleCommand())
                    {
                        // Members are looked up by the decrypted request id, not by the id read
                        // from the row.
                        cmdJointMembers.Parameters.Add("v_PayeeId", OracleDbType.Int32).Value = Convert.ToInt32(payeeid);
                        cmdJointMembers.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        DataTable dtJointMembers = ClsOracleDataBase.GetDataTable("GETJOINTMEMBERSBYPAYEEID", cmdJointMembers, "");
                        
                        payee.JointMembers = new List<AdminJointMembers>();
                        foreach (DataRow row in dtJointMembers.Rows)
                        {
                            string encryptedMemberName = row["MemberName"].ToString();
                            // Blank member names are dropped. The stored ciphertext is trimmed
                            // before decryption so padding spaces from the column do not break
                            // Decrypt.
                            if (!string.IsNullOrWhiteSpace(encryptedMemberName))
                            {
                                payee.JointMembers.Add(new AdminJointMembers
                                {
                                    Id = Convert.ToInt32(row["MemberId"]),
                                    Name = decrypt.Decrypt(encryptedMemberName.Trim()),
                                    Isdelete = row["ISDELETE"].ToString(),
                                });
                            }
                        }
                        CommanCls.informationLog("AOEandIECPayeeOrclBAL", "GetEditedPayeeInfoByPayeeId", 
                            string.Format("Fetched {0} Joint Members for PayeeId: {1}", payee.JointMembers.Count, payeeid), "JointMembers Fetch");
                    }
                }
                else
                {
                    // Non-joint payees always get an empty list rather than null, so callers can
                    // iterate without a null check.
                    payee.JointMembers = new List<AdminJointMembers>();
                }

                CommanCls.informationLog("AOEandIECPayeeOrclBAL", "GetEditedPayeeInfoByPayeeId", "Function End", "Step 4 End");
                return payee;
            }
            catch (Exception) { throw; }
        }

        //to delete payee
        public string DeletePayeeListById(string id, string status, string userId)
        {
            try
            {
                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "DeletePayeeListById", "Funtion start", "Step 2");
                clsEncr encryptDecrypt = new clsEncr();
                string decrptuserId = encryptDecrypt.DecryptStringAES(userId);
                string decrptpayeestatus = encryptDecrypt.DecryptStringAES(status);
                string decryptPayeeId = encryptDecrypt.DecryptStringAES(id);
                string strMsg = string.Empty;
                int rvstatus = 1;
                // Only the exact text "Inactive" maps to 0. "Active", an empty string or any other
                // value maps to 1.
                if (decrptpayeestatus == "Inactive")
                {
                    rvstatus = 0;
                }
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_PayeeId", OracleDbType.Int32).Value = Convert.ToInt32(decryptPayeeId);
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(decrptuserId);
                cmd.Parameters.Add("iv_payeeStatus", OracleDbType.Int32).Value = rvstatus;
                // The procedure returns its message through a ref cursor. The first cell of the
                // first row is the result, and an empty cursor makes Rows[0] throw.
                cmd.Parameters.Add("v_Message", OracleDbType.RefCursor).Direction = ParameterDirection.Output; //Out message Variable
                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "DeletePayeeListById", "SP DELETEADMINPAYEEBYID", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("DELETEADMINPAYEEBYID", cmd);
                strMsg = Convert.ToString(ds.Tables[0].Rows[0][0]);
                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "DeletePayeeListById", "Funtion End", "Step 4");
                return strMsg;
            }
            catch { throw; }
        }

        //to delete selected payee list
        public string DeleteBulPayeeListById(string id, string status, string userId)
        {
            try
            {
                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "DeleteBulPayeeListById", "Funtion Start", "Step 2");
                string strMsg = string.Empty;
                clsEncr encryptDecrypt = new clsEncr();
                string decrptuserId = encryptDecrypt.DecryptStringAES(userId);
                string decrptpayeestatus = encryptDecrypt.DecryptStringAES(status);
                string decryptPayeeId = encryptDecrypt.DecryptStringAES(id);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_PayeeId", OracleDbType.Int32).Value = Convert.ToInt32(id);
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(decrptuserId);
                // The decrypted status text is passed on unchanged, without the Inactive-to-0
                // mapping used by DeletePayeeListById.
                cmd.Parameters.Add("iv_payeeStatus", OracleDbType.Int32).Value = decrptpayeestatus;
                cmd.Parameters.Add("v_Message", OracleDbType.RefCursor).Direction = ParameterDirection.Output; //Out message Variable
                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "DeleteBulPayeeListById", "SP DELETEBULKADMINPAYEEBYID", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("DELETEBULKADMINPAYEEBYID", cmd);
                // As with the single delete, the message is the first cell of the first cursor
                // row.
                strMsg = Convert.ToString(ds.Tables[0].Rows[0][0]);
                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "DeleteBulPayeeListById", "Funtion End", "Step 4 End");
                return strMsg;
            }
            catch { throw; }
        }

        // To Get List of created and updated date
        public List<PayeeCreatedUpdateDetail> GetCreatedNUpatedDateOfPayeeMaster(string PayeeID)
        {
            DataSet ds;
            List<PayeeCreatedUpdateDetail> list = new List<PayeeCreatedUpdateDetail>();
            clsEncr decrypt = new clsEncr();
            // Decryption happens before the try block, so a bad id throws straight to the caller.
            string PayeeId = decrypt.DecryptStringAES(PayeeID);
            try
            {
                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "GetCreatedNUpatedDateOfPayeeMaster", "Parameters Declared", "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_PayeeId", OracleDbType.Int32).Value = Convert.ToInt32(PayeeId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "GetCreatedNUpatedDateOfPayeeMaster", "SP GETCREATEDNUPATEDDATEOFADMINPAYEEMASTER ", "Step 3");
                ds = ClsOracleDataBase.GetDataSet("GETCREATEDNUPATEDDATEOFADMINPAYEEMASTER", cmd);
                // The list holds at most two entries: the creator from the first cursor, then the
                // last updater from the second. If only the second cursor has a row, the single
                // entry is the update entry, so callers should read CreatedDate and UpdatedDate
                // rather than rely on position.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    list.Add(new PayeeCreatedUpdateDetail()
                    {
                        UserName = encryptDecrypt.Decrypt(ds.Tables[0].Rows[0]["FirstName"].ToString()) + " " + encryptDecrypt.Decrypt(ds.Tables[0].Rows[0]["LastName"].ToString()),
                        CreatedDate = ds.Tables[0].Rows[0]["CreatedDate"].ToString()
                    });
                }
                if (ds.Tables[1].Rows.Count > 0)
                {
                    list.Add(new PayeeCreatedUpdateDetail()
                    {
                        UserName = encryptDecrypt.Decrypt(ds.Tables[1].Rows[0]["FirstName"].ToString()) + " " + encryptDecrypt.Decrypt(ds.Tables[1].Rows[0]["LastName"].ToString()),
                        UpdatedDate = ds.Tables[1].Rows[0]["UpdatedDate"].ToString()
                    });
                }
                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "GetCreatedNUpatedDateOfPayeeMaster", "Fetch Updated Payee Master details", "Step 4 End");
                return list;
            }
            catch (Exception) { throw; }
        }

        // To Get Branch Name for Admin Payee
        public List<BranchModel> GetBranch(string flag)
        {
            List<BranchModel> branchModels = new List<BranchModel>();
            try
            {
                cmd = new OracleCommand();
                clsEncr decrypt = new clsEncr();
                cmd.Parameters.Add("v_vflag", OracleDbType.Varchar2).Value = flag;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // Runs the same procedure as GetCustomer. The third argument names the result
                // table, and the v_vflag value selects which rows come back.
                DataTable dtCustomer = ClsOracleDataBase.GetDataTable("UDPGetCustomerandBranch", cmd, "barnchandCustomer");
                if (dtCustomer.Rows.Count > 0)
                {
                    branchModels = dtCustomer.Rows.Cast<DataRow>()
                        .Select(dr => new BranchModel
                        {
                            BranchId = dr["BranchId"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["BranchId"].ToString()),
                            BranchName = dr["BranchName"].ToString()
                        }).ToList();
                }
            }
            catch (Exception ex) { throw ex; }
            return branchModels;
        }

        // To Get Branch Name with GFBS for Admin Payee
        public List<BranchModel> GetBranchNamewithGFBS(string flag)
        {
            List<BranchModel> branchModels = new List<BranchModel>();
            try
            {
                cmd = new OracleCommand();
                clsEncr decrypt = new clsEncr();
                cmd.Parameters.Add("v_vflag", OracleDbType.Varchar2).Value = flag;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // The GFBS variant reads UDPGetBranchNAME and also returns the correspondent bank
                // column.
                DataTable dtCustomer = ClsOracleDataBase.GetDataTable("UDPGetBranchNAME", cmd, "barnchandCustomer");
                if (dtCustomer.Rows.Count > 0)
                {
                    branchModels = dtCustomer.Rows.Cast<DataRow>()
                        .Select(dr => new BranchModel
                        {
                            BranchId = dr["BranchId"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["BranchId"].ToString()),
                            BranchName = (dr["BankName"].ToString().Length > 10 ? dr["BankName"].ToString().Substring(0, 9) + "..." : dr["BankName"].ToString()) + " - " + dr["BranchName"].ToString(),
                            Correspondent = dr["CorrespondentBank"].ToString()
                        }).ToList();
                }
            }
            catch (Exception ex) { throw ex; }
            return branchModels;
        }

        // To Get Customer Name for Admin Payee
        public List<CustomerModel> GetCustomer(string flag)
        {
            List<CustomerModel> customerModels = new List<CustomerModel>();

            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_vflag", OracleDbType.Varchar2).Value = flag;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // Same procedure as GetBranch with a different result table name. Customer ids are
                // returned in plain text, unlike branch ids.
                DataTable dtCustomer = ClsOracleDataBase.GetDataTable("UDPGetCustomerandBranch", cmd, "GetCustomer");
                if (dtCustomer.Rows.Count > 0)
                {
                    customerModels = dtCustomer.Rows.Cast<DataRow>()
                        .Select(dr => new CustomerModel
                        {
                            CustPkId = dr["CustPkId"].ToString(),
                            CustomerName = dr["CustomerName"].ToString(),
                            CorporationCode = dr["CorporationCode"].ToString()
                        }).ToList();
                }
            }
            catch (Exception ex) { throw ex; }
            return customerModels;
        }

        // To Update Payee Balance
        public string UpdatePayeeBalance(string xmlData)
        {
            try
            {
                string strMsg = string.Empty;
                cmd = new OracleCommand();
                // The XML text is sent as one Varchar2 value. Parsing it is left to the procedure,
                // and the reply is the first cell of the message cursor.
                cmd.Parameters.Add("v_xmlData", OracleDbType.Varchar2).Value = xmlData;
                cmd.Parameters.Add("v_Message", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet ds = ClsOracleDataBase.GetDataSet("UpdatePayeeBalByANum", cmd);
                strMsg = Convert.ToString(ds.Tables[0].Rows[0][0]);
                return strMsg;
            }
            catch { throw; }
        }

        // Bulk Authorization of Payee
        public string BulkAuthorize(string UserId, string payeeId, string ReviewStatus, string Status)
        {
            string result = "";
            try
            {
                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "BulkAuthorize", "Bulk Authorization", "Step 2");
                clsEncr encryptDecrypt = new clsEncr();
                // All four arguments arrive AES-encrypted. A decryption or number-format failure
                // is caught below and returned as error text.
                string DUserId = encryptDecrypt.DecryptStringAES(UserId);
                string DPayeeId = encryptDecrypt.DecryptStringAES(payeeId);
                string DReviewStatus = encryptDecrypt.DecryptStringAES(ReviewStatus);
                string DStatus = encryptDecrypt.DecryptStringAES(Status);
                OracleCommand oracleCommand = new OracleCommand();
                oracleCommand.CommandType = CommandType.StoredProcedure;
                // This overload of Add takes a name and a value, so the Oracle type is inferred
                // from the Int32 value.
                oracleCommand.Parameters.Add("v_payeeId", Convert.ToInt32(DPayeeId));
                oracleCommand.Parameters.Add("v_ReviewStatus", Convert.ToInt32(DReviewStatus));
                oracleCommand.Parameters.Add("v_Status", Convert.ToInt32(DStatus));
                oracleCommand.Parameters.Add("v_UserId", Convert.ToInt32(DUserId));
                oracleCommand.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "BulkAuthorize", "SP BulkPayeeAuthorize", "Step 3");
                DataTable dataTable = ClsOracleDataBase.GetDataTable("BulkPayeeAuthorize", oracleCommand, "");
                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "BulkAuthorize", "Funtion end", "Step 4");
                // Success returns an empty string. A failure returns the text from
                // CommanCls.ErrorFun, so callers tell them apart by whether the result is empty.
                return result;
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls commanCls = new CommanCls();
                    result = commanCls.ErrorFun();
                }
                return result;
            }
        }

        // Bulk Authorization of Payee with List
        public string BulkAuthorize1(List<Payee> accList, string UserId, string Authorizestatus)
        {
            string result = "";
            clsEncr encryptDecrypt = new clsEncr();
            // The user id is decrypted before the try block, so a bad value throws to the caller
            // instead of returning error text.
            string DUserId = encryptDecrypt.DecryptStringAES(UserId);
            try
            {
                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "BulkAuthorize1", "Funtion BulkAuthorize1 ", "Step 2");
                if (accList.Count > 0)
                {
                    // The procedure runs once per payee with the same status and user, and without
                    // the review status that BulkAuthorize sends. An exception on any item stops
                    // the loop, and payees already processed are not revisited.
                    for (int index = 0; index < accList.Count; ++index)
                    {
                        OracleCommand oracleCommand = new OracleCommand();
                        oracleCommand.CommandType = CommandType.StoredProcedure;
                        oracleCommand.Parameters.Add("v_payeeId", Convert.ToInt32(accList[index].PayeeId));
                        oracleCommand.Parameters.Add("v_Status", Convert.ToInt32(Authorizestatus));
                        oracleCommand.Parameters.Add("v_UserId", Convert.ToInt32(DUserId));
                        oracleCommand.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "BulkAuthorize1", "SP BulkPayeeAuthorize ", "Step 3");
                        DataTable dataTable = ClsOracleDataBase.GetDataTable("BulkPayeeAuthorize", oracleCommand, "");
                    }
                }
                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "BulkAuthorize1", "Function End ", "Step 4");
                // An empty list returns "" without any database call, the same result as a
                // successful run.
                return result;
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls commanCls = new CommanCls();
                    result = commanCls.ErrorFun();
                }
                return result;
            }
        }

        public string ValidateIFSC(string IFSC)
        {
            CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "ValidateIFSC", "Funtion Start ", "Step 1");
            cmd = new OracleCommand();
            cmd.Parameters.Add("v_IFSC", OracleDbType.Varchar2).Value = IFSC;
            CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "ValidateIFSC", "SP ValidateIFSC", "Step 2");
            // The first cell of the result is read without a row check, so an empty result throws.
            // There is no try block, so the exception reaches the caller.
            string results = ClsOracleDataBase.GetDataTable("ValidateIFSC", cmd, "").Rows[0][0].ToString();
            // The mapping is inverted: any result other than "0" returns "0", and a result of "0"
            // returns "". For example, a procedure result of "1" makes this method return "0".
            if (results !="0")
            {
               return "0";
            }
            else {
                return "";
            }
        }

        // check acc number and msc
        public string CheckAdminPayeeDuplicateIfscAndAccountNumber(string payeeId, string AccountNumber, string IFSCCode)
        {
            string result = "";
            clsEncr encryptDecrypt = new clsEncr();
            string DPayeeId = encryptDecrypt.DecryptStringAES(payeeId);
            // The account number is encrypted before the lookup because stored account numbers are
            // encrypted. Both this call and the decryption run outside the try block.
            string encryptAcc = encryptDecrypt.Encrypt(AccountNumber);
            try
            {
                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "CheckAdminPayeeDuplicateIfscAndAccountNumber", "Function Start ", "Step 2");
                OracleCommand oracleCommand = new OracleCommand();
                oracleCommand.CommandType = CommandType.StoredProcedure;
                oracleCommand.Parameters.Add("v_PayeeId", OracleDbType.Int32).Value = Convert.ToInt32(DPayeeId);
                oracleCommand.Parameters.Add("v_AccountNumber", OracleDbType.Varchar2).Value = encryptAcc;
                oracleCommand.Parameters.Add("v_IFSCCode", OracleDbType.Varchar2).Value = IFSCCode;
                oracleCommand.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "CheckAdminPayeeDuplicateIfscAndAccountNumber", "SP CheckAdminPayeeDuplicateData ", "Step 3");
                DataTable dataTable = ClsOracleDataBase.GetDataTable("CheckAdminPayeeDuplicateData", oracleCommand, "");
                // Any returned row counts as a duplicate. An empty string means no duplicate was
                // found, and a failure returns the ErrorFun text instead.
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    result = "Duplicate AccountNumber found";
                }
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls commanCls = new CommanCls();
                    result = commanCls.ErrorFun();
                }
            }
            CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "CheckAdminPayeeDuplicateIfscAndAccountNumber", "Function End ", "Step 4");
            return result;
        }

        // Save Admin Payee Report Export Details
        public string SaveAdminPayeeReportExportDetails(string PayeeName, string CreatedBy, string CreatedDate, string RequestType, string Status, string RequestedBy, string ServiceStatus, string TotalCount)
        {
            try
            {
                clsEncr encryptDecrypt = new clsEncr();
                cmd = new OracleCommand();
                // Null arguments are sent as null parameter values. Only RequestedBy is decrypted,
                // and when it is empty it is sent as DBNull.
                cmd.Parameters.Add("v_PAYEENAME", OracleDbType.Varchar2).Value = PayeeName == null ? (object)null : (object)PayeeName;
                cmd.Parameters.Add("v_CREATEDBY", OracleDbType.Varchar2).Value = CreatedBy == null ? (object)null : (object)CreatedBy;
                cmd.Parameters.Add("v_CREATEDDATE", OracleDbType.Varchar2).Value = CreatedDate == null ? (object)null : (object)CreatedDate;
                cmd.Parameters.Add("v_REQUESTTYPE", OracleDbType.Varchar2).Value = RequestType == null ? (object)null : (object)RequestType;
                cmd.Parameters.Add("v_STATUS", OracleDbType.Varchar2).Value = Status == null ? (object)null : (object)Status;
                cmd.Parameters.Add("v_REQUESTCREATEDBY", !string.IsNullOrEmpty(RequestedBy) ? (object)encryptDecrypt.DecryptStringAES(RequestedBy) :(object) DBNull.Value);
                // The file name starts empty and is not set by this method.
                cmd.Parameters.Add("v_FILENAME", "");
                cmd.Parameters.Add("v_SERVICESTATUS", OracleDbType.Varchar2).Value = ServiceStatus == null ? (object)null : (object)ServiceStatus;
                cmd.Parameters.Add("v_TOTALCOUNT", OracleDbType.Varchar2).Value = TotalCount == null ? (object)null : (object)TotalCount;
                DataTable dt = ClsOracleDataBase.GetDataTable("SaveExportAdminPayeeDetails", cmd, "AccountMaster");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "SaveAdminReportExportDetails", ex);
                throw;
            }
            // This fixed message is returned after the export request row is saved. Any failure is
            // logged and rethrown instead.
            return "Please come after sometime.";
        }
        
        // Get Transaction Export Admin Payee Report User
        public List<ExportAdminPayeeQueue> GetTransactionExportAdminPayeeReportUser(string UserId)
        {
            clsEncr decrypt = new clsEncr();
            List<ExportAdminPayeeQueue> list = new List<ExportAdminPayeeQueue>();
            try
            {
                // The requesting user's id arrives AES-encrypted and is passed to the procedure as
                // text.
                UserId = decrypt.DecryptStringAES(UserId);
                using (OracleCommand cmdadmin = new OracleCommand())
                {
                    cmdadmin.CommandText = "GetExportAdminPayeeReportUser";
                    cmdadmin.CommandType = CommandType.StoredProcedure;
                    cmdadmin.Parameters.Add("v_UserId", OracleDbType.Varchar2).Value = UserId;  // input param 
                    cmdadmin.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;  //ouput param 
                    DataTable ds = ClsOracleDataBase.GetDataTable(cmdadmin);
                    if (ds.Rows.Count > 0)
                    {
                        list = ds.Rows.Cast<DataRow>().Select(dr => new ExportAdminPayeeQueue
                        {
                            REQUESTDATE = dr["REQUESTDATE"] != DBNull.Value ? Convert.ToDateTime(dr["REQUESTDATE"]).ToString("dd-MM-yyyy hh:mm:ss tt") : "",
                            FILENAME = dr["FILENAME"].ToString()
                        }).ToList();
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ReportsOrclBAL", "GetTransactionExportAdminPayeeReportUser", ex);
                // On any failure the error is logged and the list is still empty, because it is
                // only replaced after ToList completes. Callers cannot tell an error from having
                // no exports.
                return list;
            }
        }

        // Get File Stream Async Admin Payee Report
        public FileStream GetFileStreamAsyncAdminPayeeReport(string filename)
        {
            try
            {
                string folderPath = System.Configuration.ConfigurationManager.AppSettings["AdminPayeeReport"];

                // Without the AdminPayeeReport setting, no file can be served and null is
                // returned.
                if (string.IsNullOrEmpty(folderPath))
                {
                    return null;
                }

                string basePath = Path.GetFullPath(folderPath);
                // GetFullPath resolves ".." segments. With a base of C:\Reports, the name
                // "..\other.txt" resolves to C:\other.txt and fails the prefix check below. A
                // rooted file name also replaces the base in Path.Combine and is rejected the same
                // way.
                string filePath = Path.GetFullPath(Path.Combine(basePath, filename));
                // The trailing separator keeps a sibling folder from matching. Without it,
                // C:\ReportsOld\a.xlsx would start with C:\Reports.
                string basePrefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;

                if (!filePath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }

                // Check if the file exists
                if (File.Exists(filePath))
                {
                    // The caller owns the returned stream and must dispose it. A missing file
                    // gives null, as does a path outside the folder.
                    return new FileStream(filePath, FileMode.Open, FileAccess.Read);
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                // Any I/O exception is wrapped with a generic message, and the original is kept as
                // the inner exception.
                throw new Exception("An error occurred while accessing the file", ex);
            }
        }


        // Verify IFSC Code
        public bool VerifyIFSCCode(string IFSCCode)
        {
            try
            {
                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "VerifyIFSCCode", " Verify IFSC Code", "Step 2");
                bool keyValue; 
                var sdResult = new ValidateIfscResponse(); 
                // A missing setting counts as false, so only an explicit "true" accepts every IFSC
                // code and skips the branch lookup.
                bool isDevMode = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["isDevMode"] ?? "false");
                if (isDevMode)
                {
                    keyValue = true; // 🔥 Force success in DEV/UAT mode
                }
                else
                {
                    // A null result from validateBranch means the IFSC code is unknown, and any
                    // other result accepts it.
                    var getbankname = CommanCls.validateBranch(IFSCCode);
                    if (getbankname == null)
                        keyValue = false;
                    else
                    {
                        keyValue = true;
                    }
                }

                CommanCls.informationLog("AdminExpensesPayeeOrclBAL", "VerifyIFSCCode", "Funtion End", "Step 3 End");
                return keyValue;
            }
            catch (System.Exception ex)
            {
                // Failures are logged under the PayeeMasterApiController and ValidateIfscCode
                // labels rather than this class, and the code is reported as invalid.
                CommanCls.logerrors("PayeeMasterApiController", "ValidateIfscCode", ex);
                return false;
            }
        }

    }

}
