/*
 * Account-master business layer that turns web requests into Oracle stored-procedure calls and
 * turns the result rows back into account, branch, lookup and dynamic models. Most entry points
 * get identifiers and filters as AES strings from clsEncr.DecryptStringAES. Sensitive columns such
 * as account number, name, mobile and e-mail are stored in the form written by clsEncr.Encrypt and
 * read back with Decrypt. Identifiers sent back to the caller are re-wrapped with
 * EncryptStringAES, so the client only sees ciphertext it can return on a later call. Many methods
 * store a new OracleCommand in the shared cmd field, replacing whatever an earlier call left
 * there. Balance and IFSC checks go to CommanCls helpers, unless the isDevMode app setting is
 * true, in which case fixed values are used.
 */
using LMSBankApi;
using LMSBankApi.APIModels;
using LMSBankApi.DAL;
using LMSBankApi.Models;
using Newtonsoft.Json;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LMSBankApi.OracleServices;
using static LMSBankApi.DAL.ClsOracleDataBase;
using System.Text.RegularExpressions;
using System.Configuration;
using System.Security.Cryptography;
using System.IO;
using System.Reflection;
using System.Dynamic;


namespace LMSBankApi.Services
{
    /// <summary>
    /// Holds one clsEncr instance and one reusable command reference per object. Every public
    /// method builds its own parameters and runs its procedure within that one call, so callers
    /// need no set-up order between methods.
    /// </summary>
    public class AccountMasterOrclBAL
    {
        /// <summary>
        /// Instance-level cipher helper. Lambdas that write this.encryptDecrypt reach it even
        /// inside methods that declare a local clsEncr with the same name. The bare name means the
        /// local, and this.encryptDecrypt means this field.
        /// </summary>
        clsEncr encryptDecrypt = new clsEncr();
        /// <summary>
        /// Shared command slot. GetAccountList, AddEditAccount, VerifyAccountToBranch and others
        /// assign a fresh OracleCommand here before adding parameters. Parameters from an earlier
        /// call therefore never carry over, but two calls running at once on the same object would
        /// use the same slot.
        /// </summary>
        private OracleCommand cmd;
        /// <summary>
        /// Returns one page of accounts visible to a user. Every argument except CreatedDate
        /// arrives AES-wrapped and is decrypted first. Empty strings become null so the procedure
        /// sees an absent filter. Rows come back from GetAccountMaster in two tables: the rows of
        /// the page and a single-row total used for AccountlistCount. Sensitive columns are
        /// decrypted from storage and, for number, mobile, e-mail and ids, re-wrapped with AES for
        /// the client.
        /// </summary>
        public List<LMSBankApi.Models.Account> GetAccountList(string UserId, string EditeAccountId, string PageNo, string PageSize, string AccountName, String AccountNumber, String AccounType, String Branchname, string CreatedBy, DateTime? CreatedDate, String corpCode, string requestType, string Status,string SortOrder)
        {
            try
            {
                // Only the log call sits above the decryption, so a decrypt failure below is still
                // caught and logged by the catch block.
                CommanCls.informationLog("AccountMasterOrclBAL", "GetAccountList", "Decrypt String Account List", "Step 2");
                clsEncr encryptDecrypt = new clsEncr();
                // Each argument is replaced in place by its decrypted value. Later code compares
                // these plain values against "" to decide whether to send a filter.
                UserId = encryptDecrypt.DecryptStringAES(UserId);
                EditeAccountId = encryptDecrypt.DecryptStringAES(EditeAccountId);
                PageNo = encryptDecrypt.DecryptStringAES(PageNo);
                PageSize = encryptDecrypt.DecryptStringAES(PageSize);
                AccountName = encryptDecrypt.DecryptStringAES(AccountName);
                AccountNumber = encryptDecrypt.DecryptStringAES(AccountNumber);
                AccounType = encryptDecrypt.DecryptStringAES(AccounType);
                Branchname = encryptDecrypt.DecryptStringAES(Branchname);
                CreatedBy = encryptDecrypt.DecryptStringAES(CreatedBy);
                corpCode = encryptDecrypt.DecryptStringAES(corpCode);
                requestType = encryptDecrypt.DecryptStringAES(requestType);
                Status = encryptDecrypt.DecryptStringAES(Status);
                SortOrder = encryptDecrypt.DecryptStringAES(SortOrder);
                // The client can send the literal text "null" for the creator filter. It is folded
                // into "" so the v_CraetedBy parameter below becomes a null filter rather than a
                // search for the word.
                if (CreatedBy == "null") { CreatedBy = ""; }

                List<Models.Account> _list = new List<Models.Account>();
                cmd = new OracleCommand();
                // The user id is mandatory. Convert.ToInt32 throws on "" or non-numeric text, and
                // the catch block logs and rethrows.
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                // Page number and size stay as text when present and are converted by the provider
                // for the Int32 parameter. An empty value becomes null, leaving paging to the
                // procedure's own defaults.
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = (PageNo == "" ? null : PageNo);
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = (PageSize == "" ? null : PageSize);
                // An empty edit id is sent as 0 rather than null, unlike the other filters. A
                // caller asking for the full list therefore passes id 0.
                cmd.Parameters.Add("v_accountId", OracleDbType.Int32).Value = (EditeAccountId == "" ? 0 : Convert.ToInt32(EditeAccountId));
                // The name filter is re-encrypted with Encrypt, the same call AddEditAccount uses
                // when writing v_AccountName, so the filter is in the form the table holds. The
                // account number and creator filters below follow the same pattern.
                cmd.Parameters.Add("v_AccountName", OracleDbType.Varchar2).Value = (AccountName == "" ? null : encryptDecrypt.Encrypt(AccountName));
                cmd.Parameters.Add("v_AccountNumber", OracleDbType.Varchar2).Value = (AccountNumber == "" ? null : encryptDecrypt.Encrypt(AccountNumber));
                // Account type, request type and status are Int32 parameters but are given the
                // decrypted text. The provider converts them, so the decrypted value must be
                // numeric or empty.
                cmd.Parameters.Add("v_AccountType", OracleDbType.Int32).Value = (AccounType == "" ? null : AccounType);
                cmd.Parameters.Add("v_BranchName", OracleDbType.Varchar2).Value = (Branchname == "" ? null : Branchname);
                cmd.Parameters.Add("v_CraetedBy", OracleDbType.Varchar2).Value = (CreatedBy == "" ? null : encryptDecrypt.Encrypt(CreatedBy.ToString()));
                // The created-date filter is the only argument that is not encrypted. A null
                // DateTime? passes straight through as a null date.
                cmd.Parameters.Add("v_CreatedDate", OracleDbType.Date).Value = CreatedDate;
                cmd.Parameters.Add("v_CorpCode", OracleDbType.Varchar2).Value = (corpCode == "" ? null : corpCode);
                cmd.Parameters.Add("v_requestType", OracleDbType.Int32).Value = (requestType == "" ? null : requestType);
                cmd.Parameters.Add("v_status", OracleDbType.Int32).Value = (Status == "" ? null : Status);
                cmd.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = (SortOrder == "" ? null : SortOrder);

                CommanCls.informationLog("AccountMasterOrclBAL", "GetAccountMaster", "Sp GetAccountMaster Exe", "Step 3");
                // GetAccountMaster must return at least two tables. Tables[1] holds the total row
                // count for the whole filter, not just this page, and its first row is read for
                // every mapped account.
                DataSet ds = ClsOracleDataBase.GetDataSet("GetAccountMaster", cmd);
                DataTable dt = ds.Tables[0];
                DataTable dt1 = ds.Tables[1];

                // No rows means the empty list created above is returned, and the count table is
                // never read.
                if (dt.Rows.Count > 0)
                {
                    // The UserType of the first row alone picks the mapping for every row. When it
                    // is "1", the mapping also fills filterStatus, AccountAddress and
                    // IsDisableAccount, and it turns a DBNull checkeraccess into false.
                    if (dt.Rows[0]["UserType"].ToString() == "1")
                    {
                        // Each row becomes one Account. For a stored account number, Decrypt
                        // recovers the plain number and EncryptStringAES wraps it for the client,
                        // so the response never holds the storage form. Empty id, mobile and
                        // e-mail columns stay "" instead of being encrypted.
                        _list = dt.Rows.Cast<DataRow>().Select(dr => new Models.Account
                        {
                            AccountId = dr["AccountId"].ToString().Equals("") ? "" : encryptDecrypt.EncryptStringAES(dr["AccountId"].ToString()),
                            ContactPerson = encryptDecrypt.Decrypt(dr["ContactPerson"].ToString()),
                            Cd = dr["Cd"].ToString(),
                            DstCd = dr["DstCd"].ToString(),
                            PrvcCd = dr["PrvcCd"].ToString(),
                            MobileNumber = dr["MobileNumber"].ToString().Equals("") ? "" : encryptDecrypt.EncryptStringAES(encryptDecrypt.Decrypt(dr["MobileNumber"].ToString())),
                            EmailId = dr["EmailId"].ToString().Equals("") ? "" : encryptDecrypt.EncryptStringAES(encryptDecrypt.Decrypt(dr["EmailId"].ToString())),
                            BankName = dr["BankName"].ToString(),
                            AccountName = encryptDecrypt.Decrypt(dr["AccountName"].ToString()),
                            AccountNumber = encryptDecrypt.EncryptStringAES(encryptDecrypt.Decrypt(dr["AccountNumber"].ToString())),
                            AccountType = dr["AccountType"].ToString(),
                            CustomerId = dr["CustomerId"].ToString().Equals("") ? "" : encryptDecrypt.EncryptStringAES(dr["CustomerId"].ToString()),
                            branchId = Convert.ToInt32(dr["BranchId"].ToString().Equals("") ? 0 : dr["BranchId"]),
                            BranchName = Convert.ToString(dr["BranchName"]),
                            CustomerName = Convert.ToString(dr["CustomerName"]),
                            AccountStatus = dr["AccountStatus"].ToString(),
                            CurrencyCode = dr["CurrencyCode"].ToString(),
                            BaseCurrency = dr["BaseCurrency"].ToString(),
                            ForeignCurrency = dr["ForeignCurrency"].ToString(),
                            CurrentBalance = dr["CurrentBalance"].ToString().Equals("") ? "0" : dr["CurrentBalance"].ToString(),
                            AccountDiscription = dr["AccountDiscription"].ToString(),
                            BranchCode = dr["BranchCode"].ToString(),
                            CorporationCode = dr["CorporationCode"].ToString(),
                            reviewStatus = Convert.ToInt32(dr["ReviewStatus"].ToString().Equals("") ? 0 : dr["ReviewStatus"]),
                            IsAccountTypeDisable = Convert.ToBoolean(dr["IsAccountTypeDisable"].ToString().Equals("") ? 0 : dr["IsAccountTypeDisable"]),
                            filterStatus = Convert.ToInt32(dr["filterStatus"].ToString().Equals("") ? 0 : dr["filterStatus"]),
                            filterNewStatus = dr["filterNewStatus"].ToString(),
                            CreatedBy = Convert.ToInt32(dr["CreatedBy"].ToString().Equals("") ? 0 : dr["CreatedBy"]),
                            Updatedby = Convert.ToInt32(dr["UpdatedBy"].ToString().Equals("") ? 0 : dr["UpdatedBy"]),
                            RequestType = dr["RequestType"].ToString(),
                            DateCreated = Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd"),
                            CreatedDate = Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt"),
                            UserName = encryptDecrypt.Decrypt(dr["FirstName"].ToString()),
                            checkerAccess = dr["checkeraccess"] != DBNull.Value ? Convert.ToBoolean(dr["checkeraccess"]) : false,
                            adminAccess = Convert.ToBoolean(dr["Adminaccesss"]),
                            UpdatedName = dr["UpdatedName"].ToString(),
                            UpdatedDate = dr["updatedate"].ToString().Equals("") ? "" : Convert.ToDateTime(dr["updatedate"]).ToString("dd-MM-yyyy hh:mm tt"),
                            IsDisableAccount = false,
                            AccountlistCount = Convert.ToInt32(dt1.Rows[0]["count"].ToString()),
                            MappedAccountId = Convert.ToInt32(dr["MappedAccountId"].ToString()),
                            MappedAccountNumber = dr["MappedAccountNumber"].ToString(),
                            Correspondent = dr["CORRESPONDENTBANK"].ToString(),
                            isIFSC = false,
                            TehsilCd = dr["TehsilCd"].ToString(),
                            BlockCd = dr["BlockCd"].ToString(),
                            TownCd = dr["TownCd"].ToString(),
                            VillageCd = dr["VillageCd"].ToString(),
                            MIVIVOAccountType = dr["MIVIVOAccountType"].ToString(),
                            HoldingACC = encryptDecrypt.Decrypt(dr["HoldingACC"].ToString()),
                            ICEAccount = encryptDecrypt.Decrypt(dr["ICEAccount"].ToString()),
                            AEOAccount = encryptDecrypt.Decrypt(dr["AEOAccount"].ToString()),
                            IFSCCode = dr["IFSCCode"].ToString(),
                            HoldingAccount = encryptDecrypt.Decrypt(dr["HoldingAccount"].ToString()),
                            AccountAddress= encryptDecrypt.Decrypt(dr["AccountAddress"].ToString())
                        }).ToList();
                    }
                    else
                    {
                        // Mapping for any UserType other than "1". Compared with the branch above,
                        // it leaves filterStatus, IsDisableAccount and AccountAddress at their
                        // defaults, and reads checkeraccess with Convert.ToBoolean directly. Dates
                        // use two formats from the same sortdate column: yyyy-MM-dd for
                        // DateCreated and dd-MM-yyyy hh:mm tt (12-hour clock with AM or PM) for
                        // CreatedDate.
                        _list = dt.Rows.Cast<DataRow>().Select(dr => new Models.Account
                        {
                            AccountId = dr["AccountId"].ToString().Equals("") ? "" : encryptDecrypt.EncryptStringAES(dr["AccountId"].ToString()),
                            ContactPerson = this.encryptDecrypt.Decrypt(dr["ContactPerson"].ToString()),
                            Cd = dr["Cd"].ToString(),
                            DstCd = dr["DstCd"].ToString(),
                            PrvcCd = dr["PrvcCd"].ToString(),
                            MobileNumber = dr["MobileNumber"].ToString().Equals("") ? "" : encryptDecrypt.EncryptStringAES(encryptDecrypt.Decrypt(dr["MobileNumber"].ToString())),
                            EmailId = dr["EmailId"].ToString().Equals("") ? "" : encryptDecrypt.EncryptStringAES(this.encryptDecrypt.Decrypt(dr["EmailId"].ToString())),
                            BankName = dr["BankName"].ToString(),
                            AccountName = this.encryptDecrypt.Decrypt(dr["AccountName"].ToString()),
                            AccountNumber = encryptDecrypt.EncryptStringAES(this.encryptDecrypt.Decrypt(dr["AccountNumber"].ToString())),
                            AccountType = dr["AccountType"].ToString(),
                            CustomerName = Convert.ToString(dr["CustomerName"]),
                            CustomerId = dr["CustomerId"].ToString().Equals("") ? "" : encryptDecrypt.EncryptStringAES(dr["CustomerId"].ToString()),
                            branchId = Convert.ToInt32(dr["BranchId"].ToString().Equals("") ? 0 : dr["BranchId"]),
                            BranchName = Convert.ToString(dr["BranchName"]),
                            AccountStatus = dr["AccountStatus"].ToString(),
                            CurrencyCode = dr["CurrencyCode"].ToString(),
                            BaseCurrency = dr["BaseCurrency"].ToString(),
                            ForeignCurrency = dr["ForeignCurrency"].ToString(),
                            CurrentBalance = dr["CurrentBalance"].ToString().Equals("") ? "0" : dr["CurrentBalance"].ToString(),
                            AccountDiscription = dr["AccountDiscription"].ToString(),
                            CorporationCode = dr["CorporationCode"].ToString(),
                            BranchCode = dr["BranchCode"].ToString(),
                            reviewStatus = Convert.ToInt32(dr["ReviewStatus"].ToString().Equals("") ? 0 : dr["ReviewStatus"]),
                            IsAccountTypeDisable = Convert.ToBoolean(dr["IsAccountTypeDisable"].ToString().Equals("") ? 0 : dr["IsAccountTypeDisable"]),
                            filterNewStatus = dr["filterNewStatus"].ToString(),
                            CreatedBy = Convert.ToInt32(dr["CreatedBy"].ToString().Equals("") ? 0 : dr["CreatedBy"]),
                            Updatedby = Convert.ToInt32(dr["UpdatedBy"].ToString().Equals("") ? 0 : dr["UpdatedBy"]),
                            RequestType = dr["RequestType"].ToString(),
                            DateCreated = Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd"),
                            CreatedDate = Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt"),
                            UserName = encryptDecrypt.Decrypt(dr["FirstName"].ToString()),
                            checkerAccess = Convert.ToBoolean(dr["checkeraccess"]),
                            adminAccess = Convert.ToBoolean(dr["Adminaccesss"]),
                            UpdatedName = dr["UpdatedName"].ToString(),
                            UpdatedDate = dr["updatedate"].ToString().Equals("") ? "" : Convert.ToDateTime(dr["updatedate"]).ToString("dd-MM-yyyy hh:mm tt"),
                            AccountlistCount = Convert.ToInt32(dt1.Rows[0]["count"].ToString()),
                            MappedAccountId = Convert.ToInt32(dr["MappedAccountId"].ToString()),
                            MappedAccountNumber = dr["MappedAccountNumber"].ToString(),
                            isIFSC = false,
                            TehsilCd = dr["TehsilCd"].ToString(),
                            BlockCd = dr["BlockCd"].ToString(),
                            TownCd = dr["TownCd"].ToString(),
                            VillageCd = dr["VillageCd"].ToString(),
                            MIVIVOAccountType = dr["MIVIVOAccountType"].ToString(),
                            Correspondent = dr["CORRESPONDENTBANK"].ToString(),
                            HoldingACC = encryptDecrypt.Decrypt(dr["HoldingACC"].ToString()),
                            ICEAccount = encryptDecrypt.Decrypt(dr["ICEAccount"].ToString()),
                            AEOAccount = encryptDecrypt.Decrypt(dr["AEOAccount"].ToString()),
                            IFSCCode = dr["IFSCCode"].ToString(),
                            HoldingAccount = encryptDecrypt.Decrypt(dr["HoldingAccount"].ToString())
                        }).ToList();
                    }
                }

                // The list may be empty, but it is never null.
                CommanCls.informationLog("AccountMasterOrclBAL", "GetAccountList", "Return account list response ", "Step 4 End");
                return _list;
            }
            catch (Exception ex)
            {
                // The error is logged under the name GetAcccountList and rethrown, so the
                // controller decides the response.
                CommanCls.logerrors("AccountMasterOrclBAL", "GetAcccountList", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Validates and saves one account, then returns the same object with msg, AccountId and
        /// reviewStatus filled in from AddUpdateAccountMaster. Three gates can block the save:
        /// disallowed characters, an unresolved branch, or an IFSC that the remote lookup cannot
        /// find. When blocked, nothing is written and msg explains why. The flow is: fix province
        /// and customer values, decrypt the user fields, scan the name, check every property
        /// against a pattern, resolve the branch, then write and refresh the related rules.
        /// </summary>
        public LMSBankApi.Models.Account AddEditAccount(Models.Account account)
        {
            try
            {
                CommanCls.informationLog("AccountMasterOrclBAL", "AddEditAccount", "Funtion Start", "Step 2");
                // districtname is never changed after this, so v_DistrictName is always sent as
                // "".
                String districtname = string.Empty;
                int branchId = 0;
                // Whatever the client sent for PrvcCd and CustomerId is overwritten with these
                // fixed values before validation and before the insert or update.
                account.PrvcCd = "16";
                account.CustomerId = "3707";
                cmd = new OracleCommand();
                CommanCls.informationLog("AccountMasterOrclBAL", "AddEditAccount", " Check when attacker try to change account name", "Step 3");
                // AccountName must be non-null here, because ToCharArray is called on it.
                // outputChars is sized to the whole name and later trimmed to the number of
                // characters actually rejected.
                string accountName = account.AccountName;
                char[] inputChars = accountName.ToCharArray();
                char[] outputChars = new char[inputChars.Length];
                int outputCount = 0;
                // The same AES user id is decrypted twice. loginId feeds v_userId, and
                // account.userId is overwritten so the property check below sees the plain id.
                String loginId = encryptDecrypt.DecryptStringAES(account.userId);
                account.userId = encryptDecrypt.DecryptStringAES(account.userId);
                if (!string.IsNullOrEmpty(account.Users))
                {
                    // Users is a comma list of AES-wrapped user ids. Empty pieces are dropped,
                    // each piece is decrypted, and the result is joined again. For example, "a,,b"
                    // yields two plain ids joined by one comma. GetEditedAccountInfoByAccountId
                    // wraps them back the same way.
                    account.Users = string.Join(",", account.Users.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(x => encryptDecrypt.DecryptStringAES(x)).ToList());
                }
                // Collects every name character that is not a letter, digit or whitespace and not
                // one of . , - _ / & @ or backslash. For the name "Acme#Ltd", only '#' is
                // collected, so outputCount ends at 1.
                for (int i = 0; i < inputChars.Length; i++)
                {
                    if (!Char.IsLetterOrDigit(inputChars[i]) && !Char.IsWhiteSpace(inputChars[i]) && inputChars[i] != '.' && inputChars[i] != ',' && inputChars[i] != '-' && inputChars[i] != '_' && inputChars[i] != '/' && inputChars[i] != '&' && inputChars[i] != '@' && inputChars[i] != '\\')
                    {
                        outputChars[outputCount] = inputChars[i];
                        outputCount++;
                    }
                }
                CommanCls.informationLog("AccountMasterOrclBAL", "AddEditAccount", "Check Special Characters", "Step 4");
                // Trims the buffer to the collected characters. Only outputCount is used later,
                // and only for accounts that are not VirtualAccount.
                Array.Resize(ref outputChars, outputCount);
                bool isSpecialCharAdded = false;
                // Reflection check over every public property of Account, after the decryptions
                // above. Each non-empty value, turned to text, must consist only of ASCII letters,
                // digits, space and - _ ' ’ ( ) & @ / . , characters. This is stricter than the
                // name scan: backslash, tabs and non-Latin letters fail here even though the scan
                // accepts them. Booleans become "True" or "False", which pass.
                var properties = typeof(LMSBankApi.Models.Account).GetProperties();
                foreach (var property in properties)
                {
                    var value = property.GetValue(account);
                    value = value == null ? "" : value.ToString();
                
                    if (!string.IsNullOrEmpty(value.ToString()) && !Regex.IsMatch(value.ToString(), @"^[a-zA-Z0-9\-_'’()&@/., ]+$"))
                    {
                        // Each failing property name is appended after " , ". For example, a bad
                        // AccountName and EmailId give " , AccountName , EmailId" before the
                        // suffix is added below.
                        account.msg = account.msg +" , "+property.Name;
                        isSpecialCharAdded = true;
                    }
                }
                // Adds the suffix only when at least one property failed. Otherwise msg is null,
                // so the blocked branch further down can choose its own default text.
                account.msg = string.IsNullOrEmpty(account.msg) ? null: account.msg + " has special char, Please remove";

                // Branch resolution runs only for accounts that are not VirtualAccount. A virtual
                // account keeps branchId 0 unless the IFSC fallback below finds one.
                if (account.AccountType !="VirtualAccount")
                {
                    if (outputCount > 0)
                    {
                        isSpecialCharAdded = true;
                    }
                    // IFSC takes priority over BranchName. Convert.ToInt32 of a null scalar gives
                    // 0, so an unknown IFSC leaves branchId at 0 and falls through to the remote
                    // lookup below.
                    if (account.IFSCCode != null)
                    {
                        OracleCommand cmd3 = new OracleCommand();
                        cmd3.Parameters.Add("v_IfscCode", OracleDbType.Varchar2).Value = account.IFSCCode;
                        cmd3.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        CommanCls.informationLog("AccountMasterOrclBAL", "AddEditAccount", "SP UDPISIFSCEXISTS", "Step 5");
                        branchId = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPISIFSCEXISTS", cmd3));

                    }
                    else if (account.BranchName != null)
                    {
                        OracleCommand cmd4 = new OracleCommand();
                        // In this path BranchName carries a numeric branch id, not a name.
                        // Non-numeric text throws and goes to the catch block.
                        cmd4.Parameters.Add("v_branchId", OracleDbType.Int32).Value = Convert.ToInt32(account.BranchName);
                        cmd4.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        CommanCls.informationLog("AccountMasterOrclBAL", "AddEditAccount", "SP GETBRANCHIDFORADDACCOUNT", "Step 5");
                        branchId = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("GETBRANCHIDFORADDACCOUNT", cmd4));

                    }
                    else
                    {
                        // A non-virtual account with neither IFSC nor branch cannot be placed, so
                        // it is blocked from saving.
                        isSpecialCharAdded = true;
                    }
                }
                // Runs when an IFSC was given but no local branch matched, including virtual
                // accounts that never ran the lookup above. The remote service returns a JSON list
                // of branches. Only the first entry is saved locally through BranchMasterOrclBAL,
                // and its new id becomes account.branchId.
                if (branchId == 0 && account.IFSCCode != null)
                {
                    Dictionary<string, string> argsNew = new Dictionary<string, string>();
                    argsNew.Add("IFSCCode", account.IFSCCode);
                    Dictionary<string, string> dataKey = new Dictionary<string, string>();
                    string result = CommanCls.callMivivoConnectApi("/BankAPI/GetBankBranchDetail", argsNew, dataKey, "post");

                    List<BranchModel> tempData = JsonConvert.DeserializeObject<List<BranchModel>>(result);
                    if (tempData != null && tempData.Count > 0)
                    {
                        BranchMasterOrclBAL _branch = new BranchMasterOrclBAL();
                        CommanCls.informationLog("AccountMasterOrclBAL", "AddEditAccount", "Function SaveBranchMasterDetailsFromAccount Start ", "Step 6");
                        var bran = _branch.SaveBranchMasterDetailsFromAccount(tempData[0]);//Save Branch Details From IFSC => Bank
                        account.branchId = bran.CurrentBranchId;
                    }
                    else
                    {
                        // An empty or null reply from the remote branch service blocks the save,
                        // and the default IFSC message is used later.
                        isSpecialCharAdded = true;
                    }
                }
                else
                {
                    // With no IFSC, or with a local match, the resolved id (possibly 0) is copied
                    // onto the account. It is only sent to the procedure when isIFSC is true.
                    account.branchId = branchId;
                }
                // Write path. Every text parameter turns null into "", and sensitive values are
                // passed through Encrypt so they match what the readers in this class Decrypt.
                // AccountId "0" or another number is sent as given, and the procedure's reply
                // decides between insert and update.
                if (!isSpecialCharAdded)
                {
                    cmd.Parameters.Add("v_AccountId", OracleDbType.Int32).Value = Convert.ToInt32(account.AccountId);
                    cmd.Parameters.Add("v_ContactPerson", OracleDbType.Varchar2).Value = (account.ContactPerson == null ? "" : encryptDecrypt.Encrypt(account.ContactPerson.ToString()));
                    cmd.Parameters.Add("v_Cd", OracleDbType.Varchar2).Value = (account.Cd == null ? "" : account.Cd.ToString());
                    cmd.Parameters.Add("v_DstCd", OracleDbType.Varchar2).Value = (account.DstCd == null ? "" : account.DstCd.ToString());
                    cmd.Parameters.Add("v_PrvcCd", OracleDbType.Varchar2).Value = (account.PrvcCd == null ? "" : account.PrvcCd.ToString());
                    cmd.Parameters.Add("v_AccountAddress", OracleDbType.Varchar2).Value = (account.AccountAddress == null ? "" : encryptDecrypt.Encrypt(account.AccountAddress.ToString()));
                    cmd.Parameters.Add("v_AccountCode", OracleDbType.Varchar2).Value = (account.AccountCode == null ? "" : account.AccountCode.ToString());
                    cmd.Parameters.Add("v_MobileNumber", OracleDbType.Varchar2).Value = (account.MobileNumber == null ? "" : encryptDecrypt.Encrypt(account.MobileNumber.ToString()));
                    cmd.Parameters.Add("v_EmailId", OracleDbType.Varchar2).Value = (account.EmailId == null ? "" : encryptDecrypt.Encrypt(account.EmailId.ToString()));
                    cmd.Parameters.Add("v_BankName", OracleDbType.Varchar2).Value = (account.BankName == null ? "" : account.BankName.ToString());
                    cmd.Parameters.Add("v_AccountName", OracleDbType.Varchar2).Value = (account.AccountName == null ? "" : encryptDecrypt.Encrypt(account.AccountName.ToString()));
                    cmd.Parameters.Add("v_AccountNumber", OracleDbType.Varchar2).Value = (account.AccountNumber == null ? "" : encryptDecrypt.Encrypt(account.AccountNumber.ToString()));
                    cmd.Parameters.Add("v_AccountType", OracleDbType.Varchar2).Value = (account.AccountType == null ? "" : account.AccountType.ToString());
                    cmd.Parameters.Add("v_CustomerId", OracleDbType.Int32).Value = Convert.ToInt32((Convert.ToInt32(account.CustomerId)));
                    // The branch parameter comes from two places. When isIFSC is true it is the
                    // resolved branchId. Otherwise it is BranchName parsed as a number, with ""
                    // sent as 0. For example, isIFSC false and BranchName "12" send 12.
                    cmd.Parameters.Add("v_BranchId", OracleDbType.Int32).Value = account.isIFSC ? account.branchId : (account.BranchName == "" ? 0 : Convert.ToInt32(account.BranchName));
                    cmd.Parameters.Add("v_AccountStatus", OracleDbType.Int32).Value = Convert.ToInt32((account.AccountStatus));
                    cmd.Parameters.Add("v_CurrencyCode", OracleDbType.Varchar2).Value = (account.CurrencyCode == null ? "" : account.CurrencyCode.ToString());
                    cmd.Parameters.Add("v_BaseCurrency", OracleDbType.Varchar2).Value = (account.BaseCurrency == null ? "" : account.BaseCurrency.ToString());
                    cmd.Parameters.Add("v_ForeignCurrency", OracleDbType.Varchar2).Value = (account.ForeignCurrency == null ? "" : account.ForeignCurrency.ToString());
                    // An empty balance is sent as 0.0. Any other text must parse as a double, or
                    // Convert throws into the catch block.
                    cmd.Parameters.Add("v_CurrentBalance", OracleDbType.Long).Value = (account.CurrentBalance == "" ? 0.0 : Convert.ToDouble(account.CurrentBalance));
                    cmd.Parameters.Add("v_AccountDiscription", OracleDbType.Varchar2).Value = (account.AccountDiscription == null ? "" : account.AccountDiscription.ToString());
                    cmd.Parameters.Add("v_reviewStatus", OracleDbType.Int32).Value = Convert.ToInt32((account.reviewStatus));
                    cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(loginId);
                    cmd.Parameters.Add("v_mappedAccountId", OracleDbType.Int32).Value = account.MappedAccountId;
                    cmd.Parameters.Add("v_viewMode", OracleDbType.Varchar2).Value = account.ViewMode == null ? "" : account.ViewMode;
                    cmd.Parameters.Add("v_MIVIVOAccountType", OracleDbType.Varchar2).Value = account.MIVIVOAccountType == null ? "" : account.MIVIVOAccountType;
                    // These three account values are encrypted only when MIVIVOAccountType is
                    // non-null. The guard looks at MIVIVOAccountType, not at each value being
                    // encrypted.
                    cmd.Parameters.Add("v_HoldingAcc", OracleDbType.Varchar2).Value = account.MIVIVOAccountType == null ? "" : encryptDecrypt.Encrypt(account.HoldingACC);
                    cmd.Parameters.Add("v_ICEAccount", OracleDbType.Varchar2).Value = account.MIVIVOAccountType == null ? "" : encryptDecrypt.Encrypt(account.ICEAccount);
                    cmd.Parameters.Add("v_AEOAccount", OracleDbType.Varchar2).Value = account.MIVIVOAccountType == null ? "" : encryptDecrypt.Encrypt(account.AEOAccount);
                    cmd.Parameters.Add("v_isIFSC", OracleDbType.Int32).Value = Convert.ToInt32(account.isIFSC);
                    cmd.Parameters.Add("v_TehsilCd", OracleDbType.Varchar2).Value = account.TehsilCd == null ? "" : account.TehsilCd;
                    cmd.Parameters.Add("v_BlockCd", OracleDbType.Varchar2).Value = account.BlockCd == null ? "" : account.BlockCd;
                    cmd.Parameters.Add("v_TownCd", OracleDbType.Varchar2).Value = account.TownCd == null ? "" : account.TownCd;
                    cmd.Parameters.Add("v_VillageCd", OracleDbType.Varchar2).Value = account.VillageCd == null ? "" : account.VillageCd;
                    cmd.Parameters.Add("v_DistrictName", OracleDbType.Varchar2).Value = districtname == null ? "" : districtname;
                    cmd.Parameters.Add("v_HoldingAccount", OracleDbType.Varchar2).Value = account.HoldingAccount == null ? "" : encryptDecrypt.Encrypt(account.HoldingAccount);
                    cmd.Parameters.Add("v_Users", OracleDbType.Varchar2).Value = account.Users == null ? "" : account.Users;
                    // SNA defaults to "0" when absent. ULBID and ULBChildId are passed exactly as
                    // received, including null.
                    cmd.Parameters.Add("v_SNA", OracleDbType.Varchar2).Value = account.SNA ?? "0";
                    cmd.Parameters.Add("v_ULBID", OracleDbType.Varchar2).Value = account.ULBID;
                    cmd.Parameters.Add("v_ULBChildId", OracleDbType.Varchar2).Value = account.ULBChildId;
                    cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    CommanCls.informationLog("AccountMasterOrclBAL", "AddEditAccount", "SP AddUpdateAccountMaster", "Step 9");
                    DataSet ds = ClsOracleDataBase.GetDataSet("AddUpdateAccountMaster", cmd);
                    // The first row of the reply supplies the message, the id of the saved row and
                    // its review status. The id replaces the caller's AccountId as plain text,
                    // without AES wrapping.
                    account.msg = ds.Tables[0].Rows[0]["Message"].ToString();
                    account.AccountId = ds.Tables[0].Rows[0]["CurrentAccountId"].ToString();
                    account.reviewStatus = Convert.ToInt32(ds.Tables[0].Rows[0]["reviewStatus"]);
                    int AccountID1;
                    // The rule refresh runs only when the returned id is a positive integer, so a
                    // reply with an empty or zero id skips it. The scalar it returns is stored but
                    // not used.
                    if (!string.IsNullOrWhiteSpace(account.AccountId) && int.TryParse(account.AccountId, out AccountID1) && AccountID1 > 0)
                    {

                        OracleCommand cmd2 = new OracleCommand();
                        cmd2.Parameters.Add("v_AccountId", OracleDbType.Int32).Value = AccountID1;
                        cmd2.Parameters.Add("v_Cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        CommanCls.informationLog("AccountMasterOrclBAL", "AddEditAccount", "SP ChangeBizRuleStatusBasedOnAccount", "Step 10");
                        var i = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("ChangeBizRuleStatusBasedOnAccount", cmd2));
                    }
                }
                else
                {
                    // Keeps the property-check message when there is one. Otherwise, the block
                    // came from the name scan or branch resolution, and this generic text is used.
                    account.msg = (string.IsNullOrEmpty(account.msg) ? "Please provide a valid Account Name,IFSC number" : account.msg);
                }

                CommanCls.informationLog("AccountMasterOrclBAL", "AddEditAccount", "Funtion End", "Step 11 End");
                // The returned object is the caller's instance, changed in place: userId and Users
                // are now decrypted, PrvcCd and CustomerId carry the fixed values, and branchId
                // holds the resolved id.
                return account;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AccountMasterOrclBAL", "AddEditAccount", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Reports whether text decrypts under the built-in AES key. It returns true for null or ""
        /// and for any text that decrypts without an exception. Any failure, such as bad Base64 or
        /// a wrong key or padding, returns false. The decrypted text is computed and then
        /// discarded, because only success matters.
        /// </summary>
        public static bool isEncrypted(string cipherText)
        {
            const string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
            byte[] cipherBytes;
            try
            {

                if (cipherText == "" || cipherText == null)
                {
                    return true;
                }
                else
                {
                    // URL form decoding turns Base64 '+' characters into spaces, so spaces are
                    // turned back before decoding.
                    cipherText = cipherText.Replace(" ", "+");
                    cipherBytes = Convert.FromBase64String(cipherText);
                    using (Aes encryptor = Aes.Create())
                    {
                        // The key and IV come from one PBKDF2 stream: the first 32 bytes become
                        // the AES-256 key and the next 16 the IV. Swapping the two reads would
                        // change both values.
                        Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(EncryptionKey, Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"));
                        encryptor.Key = pdb.GetBytes(32);
                        encryptor.IV = pdb.GetBytes(16);
                        using (MemoryStream ms = new MemoryStream())
                        {
                            using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                            {
                                // Closing the CryptoStream flushes the final block and checks its
                                // padding. That is where a wrong key or truncated input most often
                                // throws.
                                cs.Write(cipherBytes, 0, cipherBytes.Length);
                                cs.Close();
                            }
                            cipherText = Encoding.Unicode.GetString(ms.ToArray());
                        }
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Runs a complete SQL statement on its own connection, which is opened and disposed here.
        /// Errors are logged by message text, and the bare throw keeps the original stack for the
        /// caller.
        /// </summary>
        public static void UpdateQuery(string query)
        {
            try
            {
                using (OracleConnection con = ClsOracleDataBase.getConnection())
                {
                    con.Open();
                    using (OracleCommand cmd = new OracleCommand(query, con))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AccountMasterOrclBAL", "UpdateQuery", ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Asks VerifyAccountToBranch whether an account number belongs to a branch and returns the
        /// procedure's Message text. The account number is sent exactly as received. The branch id
        /// must be numeric, or int.Parse throws.
        /// </summary>
        public string VerifyAccountToBranch(String accountNo, string branchId)
        {
            String Message = String.Empty;
            try
            {
                CommanCls.informationLog("AccountMasterOrclBAL", "VerifyAccountToBranch", "Funtion Start", "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("iv_AccountNumber", OracleDbType.Varchar2).Value = accountNo;
                cmd.Parameters.Add("v_BranchId", OracleDbType.Int32).Value = int.Parse(branchId);
                CommanCls.informationLog("AccountMasterOrclBAL", "VerifyAccountToBranch", "Sp VerifyAccountToBranch executed", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("VerifyAccountToBranch", cmd);
                // Only the first row's Message is read. An empty result throws when Rows[0] is
                // read, and the error is logged and rethrown.
                Message = ds.Tables[0].Rows[0]["Message"].ToString();

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AccountMasterOrclBAL", "VerifyAccountToBranch", ex);
                throw;
            }
            // The closing log line is reached only on success, because the catch block always
            // rethrows.
            CommanCls.informationLog("AccountMasterOrclBAL", "VerifyAccountToBranch", "Funtion End", "Step 4 End");
            return Message;
        }
        /// <summary>
        /// Returns the count column from VerifyZBAToUser as text. The user id is passed as Varchar2
        /// without decryption, so callers supply it in the form the procedure expects.
        /// </summary>
        public String IsUserAlreadyHaveZBA(String userId)
        {
            string Message = string.Empty;

            try
            {
                OracleCommand cmd1 = new OracleCommand();
                cmd1.Parameters.Add("v_UserId", OracleDbType.Varchar2).Value = userId;
                cmd1.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet ds = ClsOracleDataBase.GetDataSet("VerifyZBAToUser", cmd1);
                Message = ds.Tables[0].Rows[0]["count"].ToString();
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AccountMasterOrclBAL", "VerifyZBAToUser", ex);
                throw;
            }
            return Message;
        }
        /// <summary>
        /// Loads one account for the edit form. The AES id is decrypted, the record is read from
        /// the first row of GetEditedAccountMasterById, and the result is shaped for the client. An
        /// empty result returns a blank Account rather than null.
        /// </summary>
        public Models.Account GetEditedAccountInfoByAccountId(String accountId)
        {
            try
            {
                CommanCls.informationLog("AccountMasterOrclBAL", "GetEditedAccountInfoByAccountId", "Funtion Start", "Step 2");
                Models.Account _obj = new Models.Account();

                clsEncr encryptDecrypt = new clsEncr();
                accountId = encryptDecrypt.DecryptStringAES(accountId);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_accountId", OracleDbType.Int32).Value = Convert.ToInt32(accountId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AccountMasterOrclBAL", "GetEditedAccountInfoByAccountId", "SP GetEditedAccountMasterById", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("GetEditedAccountMasterById", cmd);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];

                    // Unlike GetAccountList, mobile, e-mail, name and address are returned in
                    // plain decrypted form here. Only the ids, the account number and the user
                    // list are re-wrapped with AES.
                    _obj.AccountId = dt.Rows[0]["AccountId"].ToString().Equals("") ? "" : encryptDecrypt.EncryptStringAES(dt.Rows[0]["AccountId"].ToString());
                    _obj.AccountNumber = encryptDecrypt.EncryptStringAES(encryptDecrypt.Decrypt(dt.Rows[0]["AccountNumber"].ToString()));
                    _obj.AccountStatus = dt.Rows[0]["AccountStatus"].ToString();
                    _obj.AccountName = encryptDecrypt.Decrypt(dt.Rows[0]["AccountName"].ToString());
                    _obj.AccountType = dt.Rows[0]["AccountType"].ToString();
                    _obj.AccountDiscription = dt.Rows[0]["AccountDiscription"].ToString();
                    _obj.CurrencyCode = dt.Rows[0]["CurrencyCode"].ToString();
                    _obj.BaseCurrency = dt.Rows[0]["BaseCurrency"].ToString();
                    _obj.ForeignCurrency = dt.Rows[0]["ForeignCurrency"].ToString();
                    _obj.CurrentBalance = dt.Rows[0]["CurrentBalance"].ToString();
                    _obj.MobileNumber = dt.Rows[0]["MobileNumber"].ToString().Equals("") ? "" : encryptDecrypt.Decrypt(dt.Rows[0]["MobileNumber"].ToString());
                    _obj.EmailId = dt.Rows[0]["EmailId"].ToString().Equals("") ? "" : encryptDecrypt.Decrypt(dt.Rows[0]["EmailId"].ToString());
                    _obj.BankName = dt.Rows[0]["BankName"].ToString();
                    _obj.ContactPerson = encryptDecrypt.Decrypt(dt.Rows[0]["ContactPerson"].ToString());
                    _obj.Cd = dt.Rows[0]["Cd"].ToString();
                    _obj.DstCd = dt.Rows[0]["DstCd"].ToString();
                    _obj.PrvcCd = dt.Rows[0]["PrvcCd"].ToString();
                    _obj.CustomerName = dt.Rows[0]["CustomerName"].ToString();
                    _obj.BranchName = dt.Rows[0]["BranchName"].ToString();
                    // The review status is reduced to a flag: only the text "1" becomes 1, and any
                    // other value, including "2" or "", becomes 0.
                    _obj.reviewStatus = Convert.ToInt32(dt.Rows[0]["ReviewStatus"].ToString().Equals("1") ? "1" : "0");
                    _obj.CustomerId = dt.Rows[0]["CustomerId"].ToString().Equals("") ? "" : encryptDecrypt.EncryptStringAES(dt.Rows[0]["CustomerId"].ToString());
                    // An empty BranchId becomes 0. MappedAccountId on the next line has no such
                    // guard, so a DBNull there throws.
                    _obj.branchId = Convert.ToInt32(dt.Rows[0]["BranchId"].ToString().Equals("") ? "0" : dt.Rows[0]["BranchId"].ToString());
                    _obj.MappedAccountId = Convert.ToInt32(dt.Rows[0]["MappedAccountId"]);
                    _obj.MappedAccountNumber = dt.Rows[0]["MappedAccountNumber"].ToString();
                    _obj.AccountCode = dt.Rows[0]["ACCOUNTCODE"].ToString();
                    _obj.AccountAddress = this.encryptDecrypt.Decrypt(dt.Rows[0]["ACCOUNTADDRESS"].ToString());
                    _obj.MIVIVOAccountType = dt.Rows[0]["MIVIVOAccountType"].ToString();
                    _obj.ICEAccount = this.encryptDecrypt.Decrypt(dt.Rows[0]["ICEAccount"].ToString());
                    _obj.AEOAccount = this.encryptDecrypt.Decrypt(dt.Rows[0]["AEOAccount"].ToString());
                    _obj.HoldingACC = this.encryptDecrypt.Decrypt(dt.Rows[0]["HoldingACC"].ToString());
                    _obj.isIFSC = false;
                    _obj.TehsilCd = dt.Rows[0]["TehsilCd"].ToString();
                    _obj.BlockCd = dt.Rows[0]["BlockCd"].ToString();
                    _obj.TownCd = dt.Rows[0]["TownCd"].ToString();
                    _obj.VillageCd = dt.Rows[0]["VillageCd"].ToString();
                    _obj.IFSCCode = dt.Rows[0]["IFSCCode"].ToString();
                    _obj.SNA = dt.Rows[0]["SNA"].ToString();
                    _obj.ULBID = dt.Rows[0]["ULBID"].ToString();
                    _obj.ULBChildId = dt.Rows[0]["ULBChildId"].ToString();
                    _obj.HoldingAccount = this.encryptDecrypt.Decrypt((dt.Rows[0]["HoldingAccount"].ToString()==null?"": dt.Rows[0]["HoldingAccount"].ToString()));
                    // The stored comma list of user ids is split, and each id is wrapped with AES.
                    // This is the reverse of the decryption in AddEditAccount, so the form can
                    // send the list back unchanged.
                    _obj.Users = string.IsNullOrEmpty(dt.Rows[0]["USERS"].ToString()) ? "" : string.Join(",", dt.Rows[0]["USERS"].ToString().Split(',').Select(o => encryptDecrypt.EncryptStringAES(o)).ToList());
                    // Re-reads the address into AccountAddress. DataRow column lookup ignores case
                    // here, so this reads the same column as the earlier ACCOUNTADDRESS
                    // assignment.
                    _obj.AccountAddress = encryptDecrypt.Decrypt(dt.Rows[0]["AccountAddress"].ToString());
                }
                CommanCls.informationLog("AccountMasterOrclBAL", "GetEditedAccountInfoByAccountId", "Funtion End", "Step 4 End");
                return _obj;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AccountMasterOrclBAL", "GetEditedAccountInfoByAccountId", ex);
                throw;

            }
        }

        /// <summary>
        /// Changes one account's status through DeleteAccountById and returns the first cell of the
        /// reply. All three arguments are AES-wrapped.
        /// </summary>
        public String DeleteAccountListById(String id, String status, String userId)
        {
            try
            {
                CommanCls.informationLog("AccountMasterOrclBAL", "DeleteAccountListById", "Decrypt String", "Step 2");
                clsEncr encryptDecrypt = new clsEncr();
                String loginId = encryptDecrypt.DecryptStringAES(userId);
                String checkStatus = encryptDecrypt.DecryptStringAES(status);
                String Id = encryptDecrypt.DecryptStringAES(id);
                string _statusMessage = String.Empty;
                int statusId = 1;
                // Only the exact decrypted text "InActive" maps to status 0. Any other value, such
                // as "Active" or "inactive", maps to 1.
                if (checkStatus == "InActive")
                    statusId = 0;

                cmd = new OracleCommand();
                cmd.Parameters.Add("v_AccountId", OracleDbType.Int32).Value = Convert.ToInt32(Id);
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(loginId);
                cmd.Parameters.Add("iv_accountStatus", OracleDbType.Int32).Value = statusId;
                cmd.Parameters.Add("v_Message", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AccountMasterOrclBAL", "DeleteAccountListById", "Sp DeleteAccountById Executed", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("DeleteAccountById", cmd);
                // The reply cursor's first column of the first row is the status message. Its
                // column name is not relied on.
                _statusMessage = Convert.ToString(ds.Tables[0].Rows[0][0]);
                CommanCls.informationLog("AccountMasterOrclBAL", "DeleteAccountListById", "Funtion end", "Step 4 End");
                return _statusMessage;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AccountMasterOrclBAL", "DeleteAccountListById", ex);
                throw;
            }
        }
        /// <summary>
        /// Bulk variant of the status change, run for one id per call through
        /// DeleteBulkAccountById. Here the decrypted status goes straight into an Int32 parameter,
        /// so it must be numeric text such as "0" or "1", not the "InActive" word the single-record
        /// method accepts.
        /// </summary>
        public String DeleteBulAccountListById(String id, String status, String userId)
        {
            try
            {
                CommanCls.informationLog("AccountMasterOrclBAL", "DeleteBulAccountListById", "Decrypt String", "Step 2");
                String _statusMessage = String.Empty;
                clsEncr encryptDecrypt = new clsEncr();
                String loginId = encryptDecrypt.DecryptStringAES(userId);
                String checkStatus = encryptDecrypt.DecryptStringAES(status);
                String Id = encryptDecrypt.DecryptStringAES(id);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_AccountId", OracleDbType.Int32).Value = Convert.ToInt32(Id);
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(loginId);
                cmd.Parameters.Add("iv_accountStatus", OracleDbType.Int32).Value = checkStatus;
                cmd.Parameters.Add("v_Message", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AccountMasterOrclBAL", "DeleteBulAccountListById", "SP DeleteBulkAccountById executed", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("DeleteBulkAccountById", cmd);
                _statusMessage = Convert.ToString(ds.Tables[0].Rows[0][0]);
                CommanCls.informationLog("AccountMasterOrclBAL", "DeleteBulAccountListById", "Funtion End", "Step 4 End");
                return _statusMessage;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AccountMasterOrclBAL", "DeleteBulAccountListById", ex);
                throw;
            }
        }
        /// <summary>
        /// Builds up to two audit entries for an account: first the creator with CreatedDate from
        /// Tables[0], then the last updater with UpdatedDate from Tables[1]. If there is no
        /// creation row, the update entry is the only element, so consumers must check which date
        /// field is set rather than rely on position.
        /// </summary>
        public List<Models.AccountCreatedUpdateDetail> GetCreatedNUpatedDateOfAccountMaster(String AccountID)
        {
            CommanCls.informationLog("AccountMasterOrclBAL", "GetCreatedNUpatedDateOfAccountMaster", "Funtion Start", "Step 2");
            DataSet ds;
            List<Models.AccountCreatedUpdateDetail> _obj = new List<Models.AccountCreatedUpdateDetail>();
            clsEncr encryptDecrypt = new clsEncr();
            // Decryption happens before the try, so a bad id throws to the caller without the
            // logerrors call below.
            String accountId = encryptDecrypt.DecryptStringAES(AccountID);
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_AccountId", OracleDbType.Int32).Value = Convert.ToInt32(accountId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AccountMasterOrclBAL", "GetCreatedNUpatedDateOfAccountMaster", "Sp Execute", "Step 3");
                ds = ClsOracleDataBase.GetDataSet("GetCreatedNUpatedDateOfAccountMaster", cmd);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    _obj.Add(new Models.AccountCreatedUpdateDetail()
                    {
                        UserName = encryptDecrypt.Decrypt(ds.Tables[0].Rows[0]["FirstName"].ToString()) + " " + encryptDecrypt.Decrypt(ds.Tables[0].Rows[0]["LastName"].ToString()),
                        CreatedDate = ds.Tables[0].Rows[0]["CreatedDate"].ToString(),
                    });
                }
                if (ds.Tables[1].Rows.Count > 0)
                {
                    _obj.Add(new Models.AccountCreatedUpdateDetail()
                    {
                        UserName = encryptDecrypt.Decrypt(ds.Tables[1].Rows[0]["FirstName"].ToString()) + " " + encryptDecrypt.Decrypt(ds.Tables[1].Rows[0]["LastName"].ToString()),
                        UpdatedDate = ds.Tables[1].Rows[0]["UpdateDate"].ToString()
                    });
                }
                CommanCls.informationLog("AccountMasterOrclBAL", "GetCreatedNUpatedDateOfAccountMaster", "Funtion End", "Step 4 End");
                return _obj;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AccountMasterOrclBAL", "GetCreatedNUpatedDateOfAccountMaster", ex);
                throw;
            }
        }

        /// <summary>
        /// Lists branches from UDPGetCustomerandBranch for the given flag. The third GetDataTable
        /// argument selects the table name, and GetCustomer calls the same procedure with a
        /// different one. Branch ids are AES-wrapped for the client, and empty ids stay "".
        /// </summary>
        public List<Models.BranchModel> GetBranch(String flag)
        {
            List<BranchModel> branchlist = new List<BranchModel>();
            try
            {
                cmd = new OracleCommand();
                clsEncr decrypt = new clsEncr();
                cmd.Parameters.Add("v_vflag", OracleDbType.Varchar2).Value = flag;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = ClsOracleDataBase.GetDataTable("UDPGetCustomerandBranch", cmd, "barnchandCustomer");
                if (dt.Rows.Count > 0)
                {
                    branchlist = dt.Rows.Cast<DataRow>().Select(dr => new Models.BranchModel
                    {
                        BranchId = dr["BranchId"].ToString().Equals("") ? "" : decrypt.EncryptStringAES(dr["BranchId"].ToString()),
                        BranchName = dr["BranchName"].ToString(),
                        District = dr["districtname"].ToString(),
                        State = dr["statename"].ToString(),
                    }
                    ).ToList();

                }
            }
            catch (Exception e)
            {
                // Rethrows without logging. The controller sees the exception.
                throw e;
            }
            return branchlist;
        }

        /// <summary>
        /// Lists branches for one user, with the bank name and branch name joined as "Bank -
        /// Branch". For example, BankName "X" and BranchName "Y" give "X - Y". uid arrives
        /// AES-wrapped, and its decrypted text is converted by the provider for the Int32
        /// parameter.
        /// </summary>
        public List<Models.BranchModel> GetBranchNamewithBDBL(String flag, String uid)
        {
            clsEncr encryptDecrypt = new clsEncr();
            uid = encryptDecrypt.DecryptStringAES(uid);
            clsEncr decrypt = new clsEncr();
            List<BranchModel> branchlist = new List<BranchModel>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_vflag", OracleDbType.Varchar2).Value = flag;
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = uid;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = ClsOracleDataBase.GetDataTable("UDPGetBranchNAME", cmd, "barnchandCustomer");
                if (dt.Rows.Count > 0)
                {
                    branchlist = dt.Rows.Cast<DataRow>().Select(dr => new Models.BranchModel
                    {
                        BranchId = dr["BranchId"].ToString().Equals("") ? "" : decrypt.EncryptStringAES(dr["BranchId"].ToString()),
                        BranchName = dr["BankName"].ToString() + " - " + dr["BranchName"].ToString(),
                        IFSCCode = dr["IFSCCode"].ToString(),
                        Correspondent = dr["CorrespondentBank"].ToString(),
                        District = dr["districtname"].ToString(),
                        State = dr["statename"].ToString(),
                    }
                   ).ToList();

                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return branchlist;
        }

        /// <summary>
        /// Lists customers from the same procedure as GetBranch, selected by the flag and the
        /// "GetCustomer" table name. Ids are returned raw, without AES wrapping.
        /// </summary>
        public List<Models.CustomerModel> GetCustomer(String flag)
        {
            List<CustomerModel> customerlist = new List<CustomerModel>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_vflag", OracleDbType.Varchar2).Value = flag;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = ClsOracleDataBase.GetDataTable("UDPGetCustomerandBranch", cmd, "GetCustomer");
                if (dt.Rows.Count > 0)
                {
                    customerlist = dt.Rows.Cast<DataRow>().Select(dr => new Models.CustomerModel
                    {
                        CustPkId = dr["CustPkId"].ToString(),
                        CustomerName = dr["CustomerName"].ToString(),
                        CorporationCode = dr["CorporationCode"].ToString(),
                    }
                    ).ToList();

                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return customerlist;
        }
        /// <summary>
        /// Lists holding accounts of one type, with number and name decrypted to plain text. The
        /// type is passed as received, without decryption.
        /// </summary>
        public List<Models.accountnumberlist> GetHoldingAccount(string accounttype)
        {
            List<accountnumberlist> Message = new List<accountnumberlist>();

            try
            {
                CommanCls.informationLog("AccountMasterOrclBAL", "GetHoldingAccount", "Funtion start", "Step 2");
                clsEncr encryptDecrypt = new clsEncr();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_AccountType", OracleDbType.Varchar2).Value = accounttype;
                CommanCls.informationLog("AccountMasterOrclBAL", "GetHoldingAccount", "SP execute", "Step 3");
                // No cursor parameter is added here. GetDataTable is relied on to return the
                // procedure's rows.
                DataTable dt = ClsOracleDataBase.GetDataTable("GETHOLDINGACCONTLIST", cmd, "");
                if (dt.Rows.Count > 0)
                {
                    Message = dt.Rows.Cast<DataRow>().Select(dr => new Models.accountnumberlist
                    {

                        accountnumber = encryptDecrypt.Decrypt(dr["accountnumber"].ToString()),
                        accountname = encryptDecrypt.Decrypt(dr["ACCOUNTNAME"].ToString()),
                    }
                    ).ToList();

                }
            }
            catch (Exception e)
            {
                throw e;
            }
            CommanCls.informationLog("AccountMasterOrclBAL", "GetHoldingAccount", "Funtion end", "Step 4 ");

            return Message;
        }
        /// <summary>
        /// Passes an XML text block to UpdateAccountBalByANum unchanged and returns the first cell
        /// of the reply cursor. The layout of the XML is defined by the procedure, not here.
        /// </summary>
        public String UpdateAccountBalance(String xmlData)
        {
            try
            {
                string _ResponseMessage = string.Empty;
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_xmlData", OracleDbType.Varchar2).Value = xmlData;
                cmd.Parameters.Add("v_Message", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet ds = ClsOracleDataBase.GetDataSet("UpdateAccountBalByANum", cmd);
                _ResponseMessage = Convert.ToString(ds.Tables[0].Rows[0][0]);
                return _ResponseMessage;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Authorizes one account. All four values are decrypted and converted to integers, and
        /// BulkAccountAuthorize is run. On success it returns "". On failure it returns the text
        /// from CommanCls.ErrorFun instead of throwing, so callers must treat any non-empty return
        /// as an error.
        /// </summary>
        public String BulkAuthorize(String UserId, String accountId, String ReviewStatus, String Status)
        {
            String errorMessage = "";
            try
            {
                CommanCls.informationLog("AccountMasterOrclBAL", "BulkAuthorize", "Funtion Start", "Step 2");
                clsEncr encryptDecrypt = new clsEncr();
                String userId = encryptDecrypt.DecryptStringAES(UserId);
                String acctId = encryptDecrypt.DecryptStringAES(accountId);
                String reviewStatus = encryptDecrypt.DecryptStringAES(ReviewStatus);
                String status = encryptDecrypt.DecryptStringAES(Status);
                // A local command shadows the shared cmd field. Add(name, value) lets the provider
                // infer each parameter type from the boxed int.
                OracleCommand cmd = new OracleCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("v_accountId", Convert.ToInt32(acctId));
                cmd.Parameters.Add("v_ReviewStatus", Convert.ToInt32(reviewStatus));
                cmd.Parameters.Add("v_Status", Convert.ToInt32(status));
                cmd.Parameters.Add("v_UserId", Convert.ToInt32(userId));
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AccountMasterOrclBAL", "BulkAuthorize", "SP BulkAccountAuthorize Exe", "Step 3");
                // The returned table is not inspected. Success means only that the call did not
                // throw.
                DataTable dt = ClsOracleDataBase.GetDataTable("BulkAccountAuthorize", cmd, "");
                CommanCls.informationLog("AccountMasterOrclBAL", "BulkAuthorize", "Funtion End", "Step 4 ");
                return errorMessage;
            }
            catch (Exception ex)
            {
                // An exception with an empty Message returns "" just like success.
                if (ex.Message != "")
                {
                    CommanCls objcls = new CommanCls();
                    errorMessage = objcls.ErrorFun();
                }
                return errorMessage;
            }
        }

        /// <summary>
        /// Authorizes each account in the list with its own BulkAccountAuthorize call. Only UserId
        /// is decrypted. The AccountId of each item and Authorizestatus must already be plain
        /// numeric text. Calls run one by one with nothing shown grouping them, so a failure part
        /// way through leaves earlier accounts already processed and then rethrows.
        /// </summary>
        public String BulkAuthorize1(List<Models.Account> accList, String UserId, String Authorizestatus)
        {
            String errorMessage = "";
            clsEncr encryptDecrypt = new clsEncr();
            // Decryption sits outside the try, so a bad user id throws without the logerrors call.
            String userId = encryptDecrypt.DecryptStringAES(UserId);
            try
            {
                CommanCls.informationLog("AccountMasterOrclBAL", "BulkAuthorize1", "Funtion Start", "Step 2");
                // An empty list makes no database calls and returns "".
                if (accList.Count > 0)
                {
                    for (int i = 0; i < accList.Count; i++)
                    {
                        OracleCommand cmd = new OracleCommand();
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add("v_accountId", Convert.ToInt32(accList[i].AccountId));
                        cmd.Parameters.Add("v_ReviewStatus", Convert.ToInt32(accList[i].reviewStatus));
                        cmd.Parameters.Add("v_Status", Convert.ToInt32(Authorizestatus));
                        cmd.Parameters.Add("v_UserId", Convert.ToInt32(userId));
                        cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        CommanCls.informationLog("AccountMasterOrclBAL", "BulkAuthorize1", "SP BulkAccountAuthorize Exe", "Step 3");
                        DataTable dt = ClsOracleDataBase.GetDataTable("BulkAccountAuthorize", cmd, "");
                    }
                }
                CommanCls.informationLog("AccountMasterOrclBAL", "BulkAuthorize1", "Function End", "Step 4");
                return errorMessage;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AccountMasterOrclBAL", "BulkAuthorize1", ex);
                throw;
            }
        }
        /// <summary>
        /// Lists the accounts linked to a fund indent. The AES indent id becomes the v_fundId
        /// parameter. As in GetAccountList, the first row's UserType chooses the mapping, but here
        /// AccountId and CustomerId are returned raw, and UserName is FirstName exactly as stored.
        /// </summary>
        public List<Models.Account> GetIndentAccountList(String IndentId)
        {
            try
            {
                CommanCls.informationLog("AccountMasterOrclBAL", "GetIndentAccountList", "GetIndentAccountList Function Start", "Step 2");
                clsEncr encryptDecrypt = new clsEncr();
                IndentId = encryptDecrypt.DecryptStringAES(IndentId);

                List<Models.Account> _list = new List<Models.Account>();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_fundId", OracleDbType.Int32).Value = Convert.ToInt32(IndentId);
                CommanCls.informationLog("AccountMasterOrclBAL", "GetIndentAccountList", "SP UDPGetIndentAccountMaster", "Step 3");
                DataTable dt = ClsOracleDataBase.GetDataTable("UDPGetIndentAccountMaster", cmd, "");

                if (dt.Rows.Count > 0)
                {
                    if (dt.Rows[0]["UserType"].ToString() == "1")
                    {
                        // For UserType "1", contact, mobile, e-mail and name are decrypted from
                        // storage before use. The account number is decrypted and then wrapped
                        // with AES.
                        _list = dt.Rows.Cast<DataRow>().Select(dr => new Models.Account
                        {
                            AccountId = dr["AccountId"].ToString(),
                            ContactPerson = this.encryptDecrypt.Decrypt(dr["ContactPerson"].ToString()),
                            MobileNumber = this.encryptDecrypt.Decrypt(dr["MobileNumber"].ToString()),
                            EmailId = this.encryptDecrypt.Decrypt(dr["EmailId"].ToString()),
                            AccountName = this.encryptDecrypt.Decrypt(dr["AccountName"].ToString()),
                            AccountNumber = encryptDecrypt.EncryptStringAES(this.encryptDecrypt.Decrypt(dr["AccountNumber"].ToString())),
                            AccountType = dr["AccountType"].ToString(),
                            CustomerId = dr["CustomerId"].ToString(),
                            branchId = Convert.ToInt32(dr["BranchId"].ToString().Equals("") ? 0 : dr["BranchId"]),
                            BranchName = Convert.ToString(dr["BranchName"]),
                            CustomerName = Convert.ToString(dr["CustomerName"]),
                            AccountStatus = dr["AccountStatus"].ToString(),
                            CurrencyCode = dr["CurrencyCode"].ToString(),
                            BaseCurrency = dr["BaseCurrency"].ToString(),
                            ForeignCurrency = dr["ForeignCurrency"].ToString(),
                            CurrentBalance = dr["CurrentBalance"].ToString().Equals("") ? "0" : dr["CurrentBalance"].ToString(),
                            AccountDiscription = dr["AccountDiscription"].ToString(),
                            BranchCode = dr["BranchCode"].ToString(),
                            CorporationCode = dr["CorporationCode"].ToString(),
                            reviewStatus = Convert.ToInt32(dr["ReviewStatus"].ToString().Equals("") ? 0 : dr["ReviewStatus"]),
                            IsAccountTypeDisable = Convert.ToBoolean(dr["IsAccountTypeDisable"].ToString().Equals("") ? 0 : dr["IsAccountTypeDisable"]),
                            filterStatus = Convert.ToInt32(dr["filterStatus"].ToString().Equals("") ? 0 : dr["filterStatus"]),
                            filterNewStatus = dr["filterNewStatus"].ToString(),
                            CreatedBy = Convert.ToInt32(dr["CreatedBy"].ToString().Equals("") ? 0 : dr["CreatedBy"]),
                            RequestType = dr["RequestType"].ToString(),
                            DateCreated = Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd"),
                            CreatedDate = Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt"),
                            UserName = dr["FirstName"].ToString(),
                            checkerAccess = Convert.ToBoolean(dr["checkeraccess"]),
                            adminAccess = Convert.ToBoolean(dr["Adminaccesss"]),
                            UpdatedName = dr["UpdatedName"].ToString(),
                            UpdatedDate = dr["updatedate"].ToString().Equals("") ? "" : Convert.ToDateTime(dr["updatedate"]).ToString("dd-MM-yyyy hh:mm tt"),
                            IsDisableAccount = false
                        }).ToList();
                    }
                    else
                    {
                        // For any other UserType, these columns are copied without decryption.
                        // Only the account number is wrapped with AES, straight from the stored
                        // text.
                        _list = dt.Rows.Cast<DataRow>().Select(dr => new Models.Account
                        {
                            AccountId = dr["AccountId"].ToString(),
                            ContactPerson = dr["ContactPerson"].ToString(),
                            MobileNumber = dr["MobileNumber"].ToString(),
                            EmailId = dr["EmailId"].ToString(),
                            AccountName = dr["AccountName"].ToString(),
                            AccountNumber = encryptDecrypt.EncryptStringAES(dr["AccountNumber"].ToString()),
                            AccountType = dr["AccountType"].ToString(),
                            CustomerName = Convert.ToString(dr["CustomerName"]),
                            CustomerId = dr["CustomerId"].ToString(),
                            branchId = Convert.ToInt32(dr["BranchId"].ToString().Equals("") ? 0 : dr["BranchId"]),
                            BranchName = Convert.ToString(dr["BranchName"]),
                            AccountStatus = dr["AccountStatus"].ToString(),
                            CurrencyCode = dr["CurrencyCode"].ToString(),
                            BaseCurrency = dr["BaseCurrency"].ToString(),
                            ForeignCurrency = dr["ForeignCurrency"].ToString(),
                            CurrentBalance = dr["CurrentBalance"].ToString().Equals("") ? "0" : dr["CurrentBalance"].ToString(),
                            AccountDiscription = dr["AccountDiscription"].ToString(),
                            CorporationCode = dr["CorporationCode"].ToString(),
                            BranchCode = dr["BranchCode"].ToString(),
                            reviewStatus = Convert.ToInt32(dr["ReviewStatus"].ToString().Equals("") ? 0 : dr["ReviewStatus"]),
                            IsAccountTypeDisable = Convert.ToBoolean(dr["IsAccountTypeDisable"].ToString().Equals("") ? 0 : dr["IsAccountTypeDisable"]),
                            filterNewStatus = dr["filterNewStatus"].ToString(),
                            CreatedBy = Convert.ToInt32(dr["CreatedBy"].ToString().Equals("") ? 0 : dr["CreatedBy"]),
                            RequestType = dr["RequestType"].ToString(),
                            DateCreated = Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd"),
                            CreatedDate = Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt"),
                            UserName = dr["FirstName"].ToString(),
                            checkerAccess = Convert.ToBoolean(dr["checkeraccess"]),
                            adminAccess = Convert.ToBoolean(dr["Adminaccesss"]),
                            UpdatedName = dr["UpdatedName"].ToString(),
                            UpdatedDate = dr["updatedate"].ToString().Equals("") ? "" : Convert.ToDateTime(dr["updatedate"]).ToString("dd-MM-yyyy hh:mm tt"),
                        }).ToList();
                    }
                }
                CommanCls.informationLog("AccountMasterOrclBAL", "GetIndentAccountList", "Return indent account list", "Step 4");

                return _list;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Returns every account the user may export, from getaccountmasterexport, using one
        /// mapping for all rows. Ids, mobile, e-mail and account number are AES-wrapped like
        /// GetAccountList. Name and contact are decrypted, and there is no paging or count table.
        /// </summary>
        public List<Models.Account> GetAccountListForExport(String UserId)
        {
            try
            {
                CommanCls.informationLog("AccountMasterOrclBAL", "GetAccountListForExport", "Decrypt the paramter value", "Step 2");
                clsEncr encryptDecrypt = new clsEncr();
                UserId = encryptDecrypt.DecryptStringAES(UserId);
                List<Models.Account> _list = new List<Models.Account>();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                CommanCls.informationLog("AccountMasterOrclBAL", "GetAccountListForExport", "SP getaccountmasterexport", "Step 3");
                DataTable dt = ClsOracleDataBase.GetDataTable("getaccountmasterexport", cmd, "");
                if (dt.Rows.Count > 0)
                {
                    _list = dt.Rows.Cast<DataRow>().Select(dr => new Models.Account
                    {
                        AccountId = dr["AccountId"].ToString().Equals("") ? "" : encryptDecrypt.EncryptStringAES(dr["AccountId"].ToString()),
                        ContactPerson = this.encryptDecrypt.Decrypt(dr["ContactPerson"].ToString()),
                        MobileNumber = dr["MobileNumber"].ToString().Equals("") ? "" : encryptDecrypt.EncryptStringAES(this.encryptDecrypt.Decrypt(dr["MobileNumber"].ToString())),
                        EmailId = dr["EmailId"].ToString().Equals("") ? "" : encryptDecrypt.EncryptStringAES(this.encryptDecrypt.Decrypt(dr["EmailId"].ToString())),
                        AccountName = this.encryptDecrypt.Decrypt(dr["AccountName"].ToString()),
                        AccountNumber = encryptDecrypt.EncryptStringAES(this.encryptDecrypt.Decrypt(dr["AccountNumber"].ToString())),
                        AccountType = dr["AccountType"].ToString(),
                        CustomerId = dr["CustomerId"].ToString().Equals("") ? "" : encryptDecrypt.EncryptStringAES(dr["CustomerId"].ToString()),
                        branchId = Convert.ToInt32(dr["BranchId"].ToString().Equals("") ? 0 : dr["BranchId"]),
                        BranchName = Convert.ToString(dr["BranchName"]),
                        CustomerName = Convert.ToString(dr["CustomerName"]),
                        AccountStatus = dr["AccountStatus"].ToString(),
                        CurrencyCode = dr["CurrencyCode"].ToString(),
                        BaseCurrency = dr["BaseCurrency"].ToString(),
                        ForeignCurrency = dr["ForeignCurrency"].ToString(),
                        CurrentBalance = dr["CurrentBalance"].ToString().Equals("") ? "0" : dr["CurrentBalance"].ToString(),
                        AccountDiscription = dr["AccountDiscription"].ToString(),
                        BranchCode = dr["BranchCode"].ToString(),
                        CorporationCode = dr["CorporationCode"].ToString(),
                        reviewStatus = Convert.ToInt32(dr["ReviewStatus"].ToString().Equals("") ? 0 : dr["ReviewStatus"]),
                        IsAccountTypeDisable = Convert.ToBoolean(dr["IsAccountTypeDisable"].ToString().Equals("") ? 0 : dr["IsAccountTypeDisable"]),
                        filterStatus = Convert.ToInt32(dr["filterStatus"].ToString().Equals("") ? 0 : dr["filterStatus"]),
                        filterNewStatus = dr["filterNewStatus"].ToString(),
                        CreatedBy = Convert.ToInt32(dr["CreatedBy"].ToString().Equals("") ? 0 : dr["CreatedBy"]),
                        RequestType = dr["RequestType"].ToString(),
                        DateCreated = Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd"),
                        CreatedDate = Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt"),
                        UserName = encryptDecrypt.Decrypt(dr["FirstName"].ToString()),
                        checkerAccess = Convert.ToBoolean(dr["checkeraccess"]),
                        adminAccess = Convert.ToBoolean(dr["Adminaccesss"]),
                        UpdatedName = dr["UpdatedName"].ToString(),
                        UpdatedDate = dr["updatedate"].ToString().Equals("") ? "" : Convert.ToDateTime(dr["updatedate"]).ToString("dd-MM-yyyy hh:mm tt")
                    }).ToList();
                }
                CommanCls.informationLog("AccountMasterOrclBAL", "GetAccountListForExport", "Function End", "Step 4 End");
                return _list;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Loads the town lookup as id, name and numeric code. Each id and code column must hold
        /// integer text, or Convert.ToInt32 throws. The block, village and tehsil lists below
        /// follow the same shape.
        /// </summary>
        public List<townlistac> GetTownCodeList1()
        {
            try
            {
                DataTable dt;
                List<townlistac> townlist = new List<townlistac>();
                // A local command is used here, so the shared cmd field is untouched by the lookup
                // methods.
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GetTownCodeList", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    townlistac _townlist = new townlistac();
                    _townlist.id = Convert.ToInt32(dr["id"].ToString());
                    _townlist.townname = dr["townname"].ToString();
                    _townlist.townlgdcode = Convert.ToInt32(dr["townlgdcode"].ToString());
                    townlist.Add(_townlist);
                }
                return townlist;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AccountMasterOrclBAL", "GetTownCodeList1", ex);
                throw ex;
            }
        }

        public List<blocklistac> GetBlockCodeList1()
        {
            try
            {
                DataTable dt;
                List<blocklistac> blocklist = new List<blocklistac>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GetBlockCodeList", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    blocklistac _blocklist = new blocklistac();
                    _blocklist.id = Convert.ToInt32(dr["id"].ToString());
                    _blocklist.blockname = dr["blockname"].ToString();
                    _blocklist.blocklgdcode = Convert.ToInt32(dr["blocklgdcode"].ToString());
                    blocklist.Add(_blocklist);
                }
                return blocklist;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AccountMasterOrclBAL", "GetBlockCodeList1", ex);
                throw ex;
            }
        }

        public List<villagelistac> GetVillageCodeList1()
        {
            try
            {
                DataTable dt;
                List<villagelistac> villagelist = new List<villagelistac>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GetVillageCodeList", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    villagelistac _villagelist = new villagelistac();
                    _villagelist.id = Convert.ToInt32(dr["id"].ToString());
                    _villagelist.villagename = dr["villagename"].ToString();
                    _villagelist.villagelgdcode = Convert.ToInt32(dr["villagelgdcode"].ToString());
                    villagelist.Add(_villagelist);
                }
                return villagelist;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AccountMasterOrclBAL", "GetVillageCodeList1", ex);
                throw ex;
            }
        }
        public List<tehsillistac> GetTehsilCode1()
        {
            try
            {
                DataTable dt;
                List<tehsillistac> tehsillist = new List<tehsillistac>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GetTehsilCode", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    tehsillistac _tehsillist = new tehsillistac();
                    _tehsillist.id = Convert.ToInt32(dr["id"].ToString());
                    _tehsillist.tehsilname = dr["tehsilname"].ToString();
                    _tehsillist.tehsillgdcode = Convert.ToInt32(dr["tehsillgdcode"].ToString());
                    tehsillist.Add(_tehsillist);
                }
                return tehsillist;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AccountMasterOrclBAL", "GetTehsilCode1", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns true when VerifySingleSNAAccount reports a Count of at least one. An empty
        /// result or a zero count gives false. For example, Count 2 returns true.
        /// </summary>
        public Boolean CheckSingleSNAAccountExists()
        {
            try
            {
                CommanCls.informationLog("AccountMasterOrclBAL", "CheckSingleSNAAccountExists", "Function Start", "Step 2");
                bool TotalCountIsZero = false;
                DataTable dt;
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AccountMasterOrclBAL", "CheckSingleSNAAccountExists", "SP VerifySingleSNAAccount", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("VerifySingleSNAAccount", cmd, "");                
                if(dt.Rows.Count > 0 && Convert.ToInt32(dt.Rows[0]["Count"]) >=1)
                {
                    TotalCountIsZero = true;
                }
                CommanCls.informationLog("AccountMasterOrclBAL", "CheckSingleSNAAccountExists", "Funtion End", "Step 4 End");
                return TotalCountIsZero;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AccountMasterOrclBAL", "GetDistrictCodeList1", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Loads districts for one state. statelgdcode must be integer text, or Convert.ToInt32
        /// throws before any database call.
        /// </summary>
        public List<districtlistac> GetDistrictCodeList1(string statelgdcode)
        {
            try
            {
                DataTable dt;
                List<districtlistac> districtlist = new List<districtlistac>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_statelgdcode", OracleDbType.Int32).Value = Convert.ToInt32(statelgdcode);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GetDistrictCodeList", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    districtlistac _districtlist = new districtlistac();
                    _districtlist.districtlgdcodeid = Convert.ToInt32(dr["districtlgdcodeid"].ToString());
                    _districtlist.districtname = dr["districtname"].ToString();
                    _districtlist.districtlgdcode = Convert.ToInt32(dr["districtlgdcode"].ToString());
                    districtlist.Add(_districtlist);
                }
                return districtlist;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AccountMasterOrclBAL", "GetDistrictCodeList1", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Loads the state list. STATEID fills both statelgdcodeid and statelgdcode, so the two
        /// fields always hold the same number.
        /// </summary>
        public List<statelistac> GetStateCodeList1()
        {
            try
            {
                DataTable dt;
                List<statelistac> statelist = new List<statelistac>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GetStateCodeList", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    statelistac _statelist = new statelistac();
                    _statelist.statelgdcodeid = Convert.ToInt32(dr["STATEID"].ToString());
                    _statelist.statename = dr["statename"].ToString();
                    _statelist.statelgdcode = Convert.ToInt32(dr["STATEID"].ToString());
                    statelist.Add(_statelist);
                }
                return statelist;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AccountMasterOrclBAL", "GetStateCodeList1", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns address, IFSC, branch description, name and live balance for one account. The
        /// AES number is decrypted and sent in plain form to GetAccoundDetails. An empty result
        /// returns a blank accountDetails without a balance lookup.
        /// </summary>
        public accountDetails fnGetAccountDetails(string accountNumber)
        {
            clsEncr encryptDecrypt = new clsEncr();
            accountNumber = encryptDecrypt.DecryptStringAES(accountNumber);
            try
            {
                CommanCls.informationLog("AccountMasterOrclBAL", "fnGetAccountDetails", "Paramter declaration", "Step 2");
                DataTable dt;
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_accountNumber", OracleDbType.Varchar2).Value = accountNumber;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AccountMasterOrclBAL", "fnGetAccountDetails", "SP GetAccoundDetails", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetAccoundDetails", cmd, "");
                accountDetails _obj = new accountDetails();
                if (dt.Rows.Count > 0)
                {
                    _obj.accountAddress1 = dt.Rows[0]["ADDRESS_LINE1"].ToString();
                    _obj.accountAddress2 = dt.Rows[0]["ADDRESS_LINE2"].ToString();
                    _obj.accountIfsc = dt.Rows[0]["IFSC_CODE"].ToString();
                    _obj.accountBranchName = dt.Rows[0]["SOL_DESC"].ToString();
                    _obj.AccountName = encryptDecrypt.Decrypt(dt.Rows[0]["AccountName"].ToString());
                    // The balance comes from CommanCls.checkUpdateBalance for a one-item list, and
                    // the first result's clrBalAmt is used. An empty reply list throws on the
                    // index, and the error is logged and rethrown.
                    List<AccountBalanceDetails> _balance = CommanCls.checkUpdateBalance(new List<string>() { accountNumber }, true);
                    _obj.balance = _balance[0].clrBalAmt.ToString();
                }
                CommanCls.informationLog("AccountMasterOrclBAL", "fnGetAccountDetails", "Function End", "Step 4 End");
                return _obj;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AccountMasterOrclBAL", "fnGetAccountDetails", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Lists admin-expense accounts as ExpandoObjects with AcId, AcNo and Ulbname members, so
        /// serializers emit exactly those three keys. The account number is decrypted to plain
        /// text. The list is created before the loop, so an empty result returns an empty list, not
        /// null.
        /// </summary>
        public List<dynamic> fnGetAdminExpensesAcc()
        {
            List<dynamic> adminExpensesAccList = null;
            try
            {
                CommanCls.informationLog("AccountMasterOrclBAL", "fnGetAccountDetails", "Paramter declaration", "Step 2");
                DataTable dt;
                clsEncr encryptDecrypt = new clsEncr();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AccountMasterOrclBAL", "fnGetAccountDetails", "SP GetAdminExpensesAcc", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetAdminExpensesAcc", cmd, "");
                adminExpensesAccList = new List<dynamic>();
                foreach(DataRow dr in dt.Rows)
                {
                    dynamic _dynamic = new ExpandoObject();
                    _dynamic.AcId = dr["AccountId"].ToString();
                    _dynamic.AcNo = encryptDecrypt.Decrypt(dr["AccountNumber"].ToString());
                    _dynamic.Ulbname = dr["ulbname"].ToString();
                    adminExpensesAccList.Add(_dynamic);
                }
                CommanCls.informationLog("AccountMasterOrclBAL", "fnGetAccountDetails", "Function End", "Step 4 End");
                return adminExpensesAccList;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AccountMasterOrclBAL", "fnGetAdminExpensesAcc", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Same shape as the admin-expense list, with the account name decrypted into AcName and
        /// the raw MIVIVOAccountType added. Each element carries five keys.
        /// </summary>
        public List<dynamic> fnGetHoldingAcc()
        {
            List<dynamic> HoldingAccList = null;
            try
            {
                CommanCls.informationLog("AccountMasterOrclBAL", "fnGetHoldingAcc", "Paramter declaration", "Step 2");
                DataTable dt;
                clsEncr encryptDecrypt = new clsEncr();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("AccountMasterOrclBAL", "fnGetHoldingAcc", "SP execute", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetHoldingAcc", cmd, "");
                HoldingAccList = new List<dynamic>();
                foreach (DataRow dr in dt.Rows)
                {
                    dynamic _dynamic = new ExpandoObject();
                    _dynamic.AcId = dr["AccountId"].ToString();
                    _dynamic.AcName = encryptDecrypt.Decrypt(dr["accountname"].ToString());
                    _dynamic.AcNo = encryptDecrypt.Decrypt(dr["AccountNumber"].ToString());
                    _dynamic.Ulbname = dr["ulbname"].ToString();
                    _dynamic.MIVIVOAccountType = dr["MIVIVOAccountType"].ToString();
                    HoldingAccList.Add(_dynamic);
                }
                CommanCls.informationLog("AccountMasterOrclBAL", "fnGetHoldingAcc", "Funtion End", "Step 4 End");
                return HoldingAccList;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("AccountMasterOrclBAL", "fnGetHoldingAcc", ex);
                throw ex;
            }

        }

        /// <summary>
        /// Refreshes currentbalance for every SNA account. Each stored number is read, decrypted,
        /// and checked through VerifyAccountNo. For valid accounts, the row is updated by matching
        /// the stored encrypted number. Invalid accounts keep their old balance. When isDevMode is
        /// true, VerifyAccountNo reports 100000000 for every account, so every SNA row gets that
        /// balance.
        /// </summary>
        public void updateSNAAccountBalance()
        {
            clsEncr encryptDecrypt = new clsEncr();
            DataTable dt = ClsOracleDataBase.GetDataTable("select accountnumber from accountmaster where pfmsaccounttype = 'SNA'");
            foreach(DataRow row in dt.Rows)
            {
                String accNumberEn = row["accountnumber"].ToString();
                AccountValidationResult result  = VerifyAccountNo(encryptDecrypt.Decrypt(accNumberEn));
                if(result.IsValid)
                {
                    using (OracleConnection con = ClsOracleDataBase.getConnection())
                    {
                        con.Open();
                        // One connection is opened per updated account. The WHERE clause uses the
                        // encrypted number exactly as it was read, so it matches the stored value
                        // without re-encrypting.
                        using (OracleCommand updateCmd = new OracleCommand("update accountmaster set currentbalance = :balance where accountnumber = :accountnumber and pfmsaccounttype = 'SNA'", con))
                        {
                            // ODP.NET binds parameters by position unless BindByName is set.
                            // Setting it lets the :balance and :accountnumber names decide the
                            // binding, regardless of the order of Add calls.
                            updateCmd.BindByName = true;
                            updateCmd.Parameters.Add("balance", OracleDbType.Double).Value = result.AvailableBalance;
                            updateCmd.Parameters.Add("accountnumber", OracleDbType.Varchar2).Value = accNumberEn;
                            updateCmd.ExecuteNonQuery();
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Checks that a plain account number is debitable and reports its available balance. The
        /// isDevMode app setting defaults to false when absent, and text other than "true" or
        /// "false" makes Convert.ToBoolean throw. In dev mode the method always reports valid with
        /// a fixed balance. Otherwise the result of validateDebitAccount decides.
        /// </summary>
        public AccountValidationResult VerifyAccountNo(String AccountNo)
        {
            CommanCls.informationLog("AccountMasterOrclBAL", "VerifyAccountNo", " VerifyAccountNo Funtion Start", "Step 2");
            AccountValidationResult response = new AccountValidationResult();
            bool isDevMode = Convert.ToBoolean(ConfigurationManager.AppSettings["isDevMode"] ?? "false");
            // Writes the chosen mode as "1" or "0" through the error log.
            CommanCls.logerrors("AccountMasterOrclBAL", "VerifyAccountNo", isDevMode ? "1" : "0");
            if (isDevMode)
            {
                response = new AccountValidationResult()
                {
                    IsValid=true,
                    AvailableBalance=100000000
                };
            }
            else
            {
                try
                {
                    CommanCls.informationLog("AccountMasterOrclBAL", "VerifyAccountNo", " validateDebitAccount Funtion Start", "Step 3");
                    AccountValidateAPI result = CommanCls.validateDebitAccount(AccountNo);
                    CommanCls.informationLog("AccountMasterOrclBAL", "VerifyAccountNo", " validateDebitAccount Funtion End", "Step 4");
                    CommanCls.logerrors("AccountMasterOrclBAL", "VerifyAccountNo", result.Data.TransactionStatus.ErrorCode);
                    // Valid only when the reply has an error code of "0" and at least one account
                    // detail. The first detail supplies the balance. Any other reply gives invalid
                    // with balance 0.
                    if (result != null && result.Data != null && result.Data.TransactionStatus != null && result.Data.TransactionStatus.ErrorCode == "0" && result.Data.AccountDetails != null && result.Data.AccountDetails.Count > 0)
                    {
                        response.AvailableBalance = Convert.ToDouble(result.Data.AccountDetails[0].AvailableBalance.ToString() ?? "0");
                        response.IsValid = true;
                    }
                    else
                    {
                        response.AvailableBalance = 0;
                        response.IsValid = false;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the remote check becomes invalid with balance 0 and is
                    // logged, so callers never see it.
                    response = new AccountValidationResult()
                    {
                        IsValid = false, AvailableBalance = 0
                    };
                    CommanCls.logerrors("AccountMasterOrclBAL", "VerifyAccountNo", ex);
                }
            }
            CommanCls.informationLog("AccountMasterApiController", "VerifyAccountNo", "Funtion Start", "Step 5 End");
            return response;
        }

        /// <summary>
        /// Validates an IFSC code and records the branch through VALIDATEINSERT. It returns an
        /// ExpandoObject with Id, State, District, StateId, DistrictId, BranchName and Verified,
        /// where Verified is true when CurrentBranchId is non-zero. uid is passed unchanged into an
        /// Int32 parameter, so it must already be numeric text.
        /// </summary>
        public Object VerifyIFSCCode(String uid, String IFSCCode)
        {
            dynamic data = new ExpandoObject();

            try
            {
                CommanCls.informationLog("AccountMasterOrclBAL", "VerifyIFSCCode", "Paramter declaration", "Step 2");
                int Verified = 0;
                bool isDevMode = Convert.ToBoolean(ConfigurationManager.AppSettings["isDevMode"] ?? "false");
                // In dev mode, fixed sample bank, branch and location values are inserted together
                // with the caller's IFSC, so the rest of the flow runs without the remote service.
                if (isDevMode)
                {
                    cmd = new OracleCommand();
                    cmd.Parameters.Add("p_BankName", OracleDbType.Varchar2).Value = "TORVARIA Bank";
                    cmd.Parameters.Add("p_BranchCode", OracleDbType.Varchar2).Value = "001";
                    cmd.Parameters.Add("p_BranchName", OracleDbType.Varchar2).Value = "Bhandup west";
                    cmd.Parameters.Add("p_IFSCCode", OracleDbType.Varchar2).Value = IFSCCode;
                    cmd.Parameters.Add("p_Address1", OracleDbType.Varchar2).Value = "";
                    cmd.Parameters.Add("p_State", OracleDbType.Varchar2).Value = "Maharasthra1";
                    cmd.Parameters.Add("p_District", OracleDbType.Varchar2).Value = "Andheri";
                    cmd.Parameters.Add("p_City", OracleDbType.Varchar2).Value = "South Mumbai";                    
                    cmd.Parameters.Add("p_LoggedInUser", OracleDbType.Int32).Value = uid;
                    cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    CommanCls.informationLog("AccountMasterOrclBAL", "VerifyIFSCCode", "Sp Executed", "Step 3");
                    DataSet ds = ClsOracleDataBase.GetDataSet("VALIDATEINSERT", cmd);
                    string message = ds.Tables[0].Rows[0]["Message"].ToString();
                    Verified = Convert.ToInt32(ds.Tables[0].Rows[0]["CurrentBranchId"]);
                    data.Id = Verified;
                    data.State = ds.Tables[0].Rows[0]["State"];
                    data.District = ds.Tables[0].Rows[0]["District"];
                    data.StateId = ds.Tables[0].Rows[0]["StateId"];
                    data.DistrictId = ds.Tables[0].Rows[0]["DistrictId"];
                    data.BranchName = ds.Tables[0].Rows[0]["BranchName"];
                    // Verified follows the returned branch id. For example, CurrentBranchId 57
                    // gives Id 57 and Verified true, and 0 gives Verified false.
                    data.Verified = Verified == 0 ? false : true;
                }
                else
                {
                    IFSCValidationAPI _IFSCValidationAPI = CommanCls.validateBranch(IFSCCode);

                    // When the validation service returns null, no fields are set at all. The
                    // returned ExpandoObject then has no Verified member, so consumers must treat
                    // that member's absence as not verified.
                    if (_IFSCValidationAPI == null)
                    {
                        Verified = 0;
                    }
                    else
                    {
                        // Only the first directory entry is used. Its fields are logged one by one
                        // through the error log before being saved.
                        CommanCls.logerrors("AccouctmasterController", "BankName", _IFSCValidationAPI.Data.IFSCDirLists[0].BankName);
                        CommanCls.logerrors("AccouctmasterController", "BankCode", _IFSCValidationAPI.Data.IFSCDirLists[0].BankCode);
                        CommanCls.logerrors("AccouctmasterController", "BranchName", _IFSCValidationAPI.Data.IFSCDirLists[0].BranchName);
                        CommanCls.logerrors("AccouctmasterController", "IFSCCode", _IFSCValidationAPI.Data.IFSCDirLists[0].IFSCCode);
                        CommanCls.logerrors("AccouctmasterController", "Address", _IFSCValidationAPI.Data.IFSCDirLists[0].Address);
                        CommanCls.logerrors("AccouctmasterController", "State", _IFSCValidationAPI.Data.IFSCDirLists[0].State);
                        CommanCls.logerrors("AccouctmasterController", "District", _IFSCValidationAPI.Data.IFSCDirLists[0].District);
                        CommanCls.logerrors("AccouctmasterController", "City", _IFSCValidationAPI.Data.IFSCDirLists[0].City);
                        cmd = new OracleCommand();
                        cmd.Parameters.Add("p_BankName", OracleDbType.Varchar2).Value = _IFSCValidationAPI.Data.IFSCDirLists[0].BankName;
                        // The BankCode from the directory entry is what fills the p_BranchCode
                        // parameter.
                        cmd.Parameters.Add("p_BranchCode", OracleDbType.Varchar2).Value = _IFSCValidationAPI.Data.IFSCDirLists[0].BankCode;
                        cmd.Parameters.Add("p_BranchName", OracleDbType.Varchar2).Value = _IFSCValidationAPI.Data.IFSCDirLists[0].BranchName;
                        cmd.Parameters.Add("p_IFSCCode", OracleDbType.Varchar2).Value = _IFSCValidationAPI.Data.IFSCDirLists[0].IFSCCode;
                        cmd.Parameters.Add("p_Address1", OracleDbType.Varchar2).Value = _IFSCValidationAPI.Data.IFSCDirLists[0].Address;
                        cmd.Parameters.Add("p_State", OracleDbType.Varchar2).Value = _IFSCValidationAPI.Data.IFSCDirLists[0].State;
                        cmd.Parameters.Add("p_District", OracleDbType.Varchar2).Value = _IFSCValidationAPI.Data.IFSCDirLists[0].District;
                        cmd.Parameters.Add("p_City", OracleDbType.Varchar2).Value = _IFSCValidationAPI.Data.IFSCDirLists[0].City;
                        cmd.Parameters.Add("p_LoggedInUser", OracleDbType.Int32).Value = uid;
                        cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        CommanCls.informationLog("AccountMasterOrclBAL", "VerifyIFSCCode", "sp VALIDATEINSERT executed ", "Step 4");
                        DataSet ds = ClsOracleDataBase.GetDataSet("VALIDATEINSERT", cmd);
                        string message = ds.Tables[0].Rows[0]["Message"].ToString();
                        Verified = Convert.ToInt32(ds.Tables[0].Rows[0]["CurrentBranchId"]);
                        data.Id = Verified;
                        data.State = ds.Tables[0].Rows[0]["State"];
                        data.District = ds.Tables[0].Rows[0]["District"];
                        data.StateId = ds.Tables[0].Rows[0]["StateId"];
                        data.DistrictId = ds.Tables[0].Rows[0]["DistrictId"];
                        data.BranchName = ds.Tables[0].Rows[0]["BranchName"];
                        data.Verified = Verified == 0 ? false : true;
                        CommanCls.logerrors("AccouctmasterController", "CurrentId", Verified.ToString());

                    }
                }
                CommanCls.informationLog("AccountMasterOrclBAL", "VerifyIFSCCode", "Funtion end", "Step 5");
                return data;
            }
            catch (Exception ex)
            {
                // On any exception, Verified is set to false and the object is returned instead of
                // thrown. Members set before the failure stay on the object.
                CommanCls.logerrors("AccouctmasterController", "ValidateIfscCode", ex);
                data.Verified = false;
                return data;
            }
        }
    }
}
