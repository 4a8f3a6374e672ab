/*
 * Serves the beneficiary master screens through Oracle stored procedures: most public methods
 * build an OracleCommand of named parameters, run a procedure through ClsOracleDataBase and map
 * the returned rows into model objects. Identifiers and personal fields usually arrive
 * AES-encrypted and are decrypted with clsEncr before binding, and the same fields are encrypted
 * again on the way out, while place names and codes go out as plain text. Bulk import runs in two
 * stages. UploadBeneficiaryFromService checks the header. GetXmlPath validates each row against
 * customer, state and district lookups and builds an XML batch, and the shared rowCount field
 * decides whether that batch is sent. Failures in most methods are logged through
 * CommanCls.logerrors and rethrown.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Configuration;
using System.Linq;
using System.Globalization;

namespace LMSBankApi.OracleServices
{
    /// <summary>
    /// Holds no connection of its own; each call builds a fresh OracleCommand and hands it to
    /// ClsOracleDataBase, so the only state kept between calls is rowCount, msg and the shared
    /// clsEncr instance.
    /// </summary>
    public class BeneficiaryMasterOrclBAL
    {
        /// <summary>
        /// Count of upload rows that GetXmlPath accepted; it is only ever incremented, and because
        /// it is a field its value carries across calls on the same instance.
        /// UploadBeneficiaryFromService sends the batch only when this equals the number of
        /// uploaded rows.
        /// </summary>
        int rowCount;
        /// <summary>
        /// Holds the upload procedure's Message, or "0" when the batch was not sent;
        /// UploadBeneficiaryFromService reads it to choose the colour and wording of the summary.
        /// </summary>
        string msg = string.Empty;
        /// <summary>
        /// Shared encryptor used to decrypt incoming arguments and to encrypt outgoing identifiers
        /// and personal fields; several methods create a local instance of the same name instead.
        /// </summary>
        clsEncr decrypt = new clsEncr();

        /// <summary>
        /// Returns one page of beneficiaries matching the filters. Every string argument arrives
        /// encrypted and is decrypted first; CreatedDate is the only filter passed as a plain
        /// value. The procedure answers with two tables: the matching rows and a single-row total.
        /// That total is copied onto every returned item so the caller can page without a second
        /// query.
        /// </summary>
        public List<BeneficiaryMaster> GetBeneficiaryData(string userId, string BeneficiaryId, string PageNo, string PageSize, string Customername, string BeneficiaryName, string BankName, string AccountNumber, string CreatedBy, DateTime? CreatedDate, string RequestType, string Status, string SortOrder, string flag)
        {
            DataTable dt, dt1;
            List<BeneficiaryMaster> BeneficiaryMaster = new List<BeneficiaryMaster>();
            try
            {
                // Decryption happens before any parameter is bound, and the empty checks below
                // compare the decrypted text, so an argument that decrypts to "" becomes a NULL
                // filter.
                userId = decrypt.DecryptStringAES(userId);
                BeneficiaryId = decrypt.DecryptStringAES(BeneficiaryId);
                PageNo = decrypt.DecryptStringAES(PageNo);
                PageSize = decrypt.DecryptStringAES(PageSize);
                Customername = decrypt.DecryptStringAES(Customername);
                BeneficiaryName = decrypt.DecryptStringAES(BeneficiaryName);
                BankName = decrypt.DecryptStringAES(BankName);
                AccountNumber = decrypt.DecryptStringAES(AccountNumber);
                CreatedBy = decrypt.DecryptStringAES(CreatedBy);
                RequestType = decrypt.DecryptStringAES(RequestType);
                Status = decrypt.DecryptStringAES(Status);
                SortOrder = decrypt.DecryptStringAES(SortOrder);
                flag = decrypt.DecryptStringAES(flag);

                // The literal text "null" is treated as no creator filter, so it reaches the
                // procedure as a database NULL rather than as a name to match.
                if (CreatedBy == "null")
                {
                    CreatedBy = "";
                }
                // An empty flag falls back to "Get"; any other decrypted value is passed to p_flag
                // unchanged.
                flag = flag == "" ? "Get" : flag;

                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("p_flag", OracleDbType.Varchar2).Value = flag;
                // userId is the one filter that never becomes NULL: an empty value is sent as 0,
                // and non-numeric text makes Convert.ToInt32 throw, which the catch below logs and
                // rethrows.
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = userId == "" ? 0 : Convert.ToInt32(userId);
                // Each remaining filter maps "" to null, so the procedure receives a database NULL
                // for an unused filter. Page number, page size, beneficiary id and request type
                // are bound as strings into Int32 parameters, leaving the conversion to the Oracle
                // provider.
                cmd.Parameters.Add("p_pageNo", OracleDbType.Int32).Value = PageNo == "" ? null : PageNo;
                cmd.Parameters.Add("p_pageSize", OracleDbType.Int32).Value = PageSize == "" ? null : PageSize;
                cmd.Parameters.Add("p_BeneficiaryId", OracleDbType.Int32).Value = BeneficiaryId == "" ? null : BeneficiaryId;
                cmd.Parameters.Add("p_Customername", OracleDbType.Varchar2).Value = Customername == "" ? null : Customername;
                cmd.Parameters.Add("p_BeneficiaryName", OracleDbType.Varchar2).Value = BeneficiaryName == "" ? null : BeneficiaryName;
                cmd.Parameters.Add("p_BankName", OracleDbType.Varchar2).Value = BankName == "" ? null : BankName;
                cmd.Parameters.Add("p_AccountNumber", OracleDbType.Varchar2).Value = AccountNumber == "" ? null : AccountNumber;
                cmd.Parameters.Add("p_CreatedBy", OracleDbType.Varchar2).Value = CreatedBy == "" ? null : CreatedBy;
                // CreatedDate is bound directly, with no decryption and no empty check.
                cmd.Parameters.Add("p_CreatedDate", OracleDbType.Date).Value = CreatedDate;
                cmd.Parameters.Add("p_RequestType", OracleDbType.Int32).Value = RequestType == "" ? null : RequestType;
                cmd.Parameters.Add("p_Status", OracleDbType.Varchar2).Value = Status == "" ? null : Status;
                cmd.Parameters.Add("p_sortOrder", OracleDbType.Varchar2).Value = SortOrder == "" ? null : SortOrder;

                DataSet ds = new DataSet();

                // Tables[0] carries the page of rows and Tables[1] the total count; both are read
                // by position, so the procedure must return them in that order.
                ds = ClsOracleDataBase.GetDataSet("GetBeneficiaryMaster", cmd);
                dt = ds.Tables[0];
                dt1 = ds.Tables[1];

                // With no rows the list stays empty and Tables[1] is never read, so
                // BeneficiarylistCount exists only when at least one row came back.
                if (dt.Rows.Count > 0)
                {
                    // Identifiers and personal fields (ids, beneficiary name, email, account
                    // number, mobile, Aadhaar, birth date, affidavit file name and path) are
                    // encrypted again for the client. Place names, codes, bank name, IFSC and
                    // audit names go out in plain text. Each field maps an empty column to ""
                    // instead of encrypting an empty string, so "" always means no value.
                    BeneficiaryMaster = (from DataRow dr in dt.Rows
                                         select new BeneficiaryMaster
                                         {
                                             // BirthDate is normalised to yyyy-MM-dd before
                                             // encryption. Created and updated dates come from the
                                             // sortdate and updateddate columns in dd-MM-yyyy
                                             // hh:mm tt, so a time of 14:05 shows as 02:05 PM. An
                                             // empty ReviewStatus becomes 0. CreatedId and
                                             // UpdatedId carry user ids, while CreatedBy and
                                             // UpdatedBy carry the matching names.
                                             BeneficiaryId = dr["BENEFICIARYID"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["BENEFICIARYID"].ToString()),
                                             BeneficiaryName = dr["BENEFICIARYNAME"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["BENEFICIARYNAME"].ToString()),
                                             BeneficiaryTitle = dr["BENEFICIARYTITLE"].ToString() == "" ? "" : dr["BENEFICIARYTITLE"].ToString(),
                                             CustomerId = dr["CUSTOMERID"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["CUSTOMERID"].ToString()),
                                             CustomerName = dr["CustomerName"].ToString() == "" ? "" : dr["CustomerName"].ToString(),
                                             Email = dr["EMAIL"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["EMAIL"].ToString()),
                                             Gender = dr["GENDER"].ToString() == "" ? "" : dr["GENDER"].ToString(),
                                             BankName = dr["BANKNAME"].ToString() == "" ? "" : dr["BANKNAME"].ToString(),
                                             BankAccountNumber = dr["BANKACCOUNTNUMBER"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["BANKACCOUNTNUMBER"].ToString()),
                                             IFSCCode = dr["IFSCCODE"].ToString() == "" ? "" : dr["IFSCCODE"].ToString(),
                                             MobileNumber = dr["MOBILENUMBER"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["MOBILENUMBER"].ToString()),
                                             AadharNumber = dr["AadharNumber"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["AadharNumber"].ToString()),
                                             Address = dr["ADDRESS"].ToString() == "" ? "" : dr["ADDRESS"].ToString(),
                                             StateName = dr["STATENAME"].ToString() == "" ? "" : dr["STATENAME"].ToString(),
                                             StateLGDCode = dr["STATELGDCODE"].ToString() == "" ? "" : dr["STATELGDCODE"].ToString(),
                                             DistrictName = dr["DISTRICTNAME"].ToString() == "" ? "" : dr["DISTRICTNAME"].ToString(),
                                             DistrictLGDCode = dr["DISTRICTLGDCODE"].ToString() == "" ? "" : dr["DISTRICTLGDCODE"].ToString(),
                                             BlockName = dr["BLOCKNAME"].ToString() == "" ? "" : dr["BLOCKNAME"].ToString(),
                                             BlockLGDCode = dr["BLOCKLGDCODE"].ToString() == "" ? "" : dr["BLOCKLGDCODE"].ToString(),
                                             PanchayatName = dr["PANCHAYATNAME"].ToString() == "" ? "" : dr["PANCHAYATNAME"].ToString(),
                                             PanchayatLGDCode = dr["PANCHAYATLGDCODE"].ToString() == "" ? "" : dr["PANCHAYATLGDCODE"].ToString(),
                                             BirthDate = dr["BIRTHDATE"].ToString().Trim() == "" ? "" : decrypt.EncryptStringAES(Convert.ToDateTime(dr["BIRTHDATE"]).ToString("yyyy-MM-dd")),
                                             PinCode = dr["PINCODE"].ToString() == "" ? "" : dr["PINCODE"].ToString(),
                                             AffidavitfileName = dr["AFFIDAVITFILENAME"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["AFFIDAVITFILENAME"].ToString()),
                                             AffidavitfilePath = dr["AFFIDAVITFILEPATH"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["AFFIDAVITFILEPATH"].ToString()),
                                             IsActive = dr["IsActive"].ToString() == "" ? "" : dr["IsActive"].ToString(),
                                             reviewStatus = dr["ReviewStatus"].ToString() == "" ? 0 : Convert.ToInt32(dr["ReviewStatus"].ToString()),
                                             RequestType = dr["RequestType"].ToString() == "" ? "" : dr["RequestType"].ToString(),
                                             CreatedDate = dr["sortdate"].ToString() == "" ? "" : Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt"),
                                             UpdatedDate = dr["updateddate"].ToString() == "" ? "" : Convert.ToDateTime(dr["updateddate"]).ToString("dd-MM-yyyy hh:mm tt"),
                                             CreatedId = dr["CREATEDBY"].ToString() == "" ? "" : dr["CREATEDBY"].ToString(),
                                             CreatedBy = dr["CreatedName"].ToString() == "" ? "" : dr["CreatedName"].ToString(),
                                             UpdatedId = dr["UPDATEDBY"].ToString() == "" ? "" : dr["UPDATEDBY"].ToString(),
                                             UpdatedBy = dr["UpdatedName"].ToString() == "" ? "" : dr["UpdatedName"].ToString(),
                                             BeneficiarylistCount = Convert.ToInt32(dt1.Rows[0]["count"].ToString()),
                                         }).ToList();
                }
            }
            catch (Exception ex)
            {
                // Logs under this class and method name, then rethrows, so callers still see the
                // failure; the other methods follow the same pattern.
                CommanCls.logerrors("BeneficiaryMasterOrclBAL", "GetBeneficiaryData", ex);
                throw ex;
            }
            // An empty list means no matches, not an error; failures surface only as exceptions.
            return BeneficiaryMaster;
        }

        /// <summary>
        /// Loads one beneficiary's current record for editing. The encrypted id is decrypted and
        /// bound as an integer, and the rows come back through a RefCursor output parameter into a
        /// table named BeneficiaryMaster.
        /// </summary>
        public List<BeneficiaryMaster> GetEditedBeneficiaryData(string beneficiaryId, string flag)
        {
            clsEncr decrypt = new clsEncr();
            DataTable dt = new DataTable();
            List<BeneficiaryMaster> beneficiarymaster = new List<BeneficiaryMaster>();
            try
            {
                // A value that does not decrypt to an integer fails at Convert.ToInt32 below, and
                // the failure is logged and rethrown.
                string decryptedId = decrypt.DecryptStringAES(beneficiaryId);
                if (flag == null)
                {
                    flag = "Get";
                }
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("p_BeneficiaryId", OracleDbType.Int32).Value = Convert.ToInt32(decryptedId);
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                dt = ClsOracleDataBase.GetDataTable("UDPGETEDITEDBENEFICIARYMASTERDATA", cmd, "BeneficiaryMaster");
                if (dt.Rows.Count > 0)
                {
                    // Uses the same mapping as the paged list, with these differences: PINCODE is
                    // always trimmed and never run through the empty check, and no creator id,
                    // updater id or list count is set.
                    beneficiarymaster = (from DataRow dr in dt.Rows
                                         select new BeneficiaryMaster
                                         {
                                             BeneficiaryId = dr["BENEFICIARYID"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["BENEFICIARYID"].ToString()),
                                             BeneficiaryName = dr["BENEFICIARYNAME"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["BENEFICIARYNAME"].ToString()),
                                             BeneficiaryTitle = dr["BENEFICIARYTITLE"].ToString() == "" ? "" : dr["BENEFICIARYTITLE"].ToString(),
                                             CustomerId = dr["CUSTOMERID"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["CUSTOMERID"].ToString()),
                                             CustomerName = dr["CustomerName"].ToString() == "" ? "" : dr["CustomerName"].ToString(),
                                             Email = dr["EMAIL"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["EMAIL"].ToString()),
                                             Gender = dr["GENDER"].ToString() == "" ? "" : dr["GENDER"].ToString(),
                                             BankName = dr["BANKNAME"].ToString() == "" ? "" : dr["BANKNAME"].ToString(),
                                             BankAccountNumber = dr["BANKACCOUNTNUMBER"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["BANKACCOUNTNUMBER"].ToString()),
                                             IFSCCode = dr["IFSCCODE"].ToString() == "" ? "" : dr["IFSCCODE"].ToString(),
                                             MobileNumber = dr["MOBILENUMBER"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["MOBILENUMBER"].ToString()),
                                             AadharNumber = dr["AadharNumber"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["AadharNumber"].ToString()),
                                             Address = dr["ADDRESS"].ToString() == "" ? "" : dr["ADDRESS"].ToString(),
                                             StateName = dr["STATENAME"].ToString() == "" ? "" : dr["STATENAME"].ToString(),
                                             StateLGDCode = dr["STATELGDCODE"].ToString() == "" ? "" : dr["STATELGDCODE"].ToString(),
                                             DistrictName = dr["DISTRICTNAME"].ToString() == "" ? "" : dr["DISTRICTNAME"].ToString(),
                                             DistrictLGDCode = dr["DISTRICTLGDCODE"].ToString() == "" ? "" : dr["DISTRICTLGDCODE"].ToString(),
                                             BlockName = dr["BLOCKNAME"].ToString() == "" ? "" : dr["BLOCKNAME"].ToString(),
                                             BlockLGDCode = dr["BLOCKLGDCODE"].ToString() == "" ? "" : dr["BLOCKLGDCODE"].ToString(),
                                             PanchayatName = dr["PANCHAYATNAME"].ToString() == "" ? "" : dr["PANCHAYATNAME"].ToString(),
                                             PanchayatLGDCode = dr["PANCHAYATLGDCODE"].ToString() == "" ? "" : dr["PANCHAYATLGDCODE"].ToString(),
                                             BirthDate = dr["BIRTHDATE"].ToString().Trim() == "" ? "" : decrypt.EncryptStringAES(Convert.ToDateTime(dr["BIRTHDATE"]).ToString("yyyy-MM-dd")),
                                             PinCode = dr["PINCODE"].ToString().Trim(),
                                             AffidavitfileName = dr["AFFIDAVITFILENAME"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["AFFIDAVITFILENAME"].ToString()),
                                             AffidavitfilePath = dr["AFFIDAVITFILEPATH"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["AFFIDAVITFILEPATH"].ToString()),
                                             IsActive = dr["IsActive"].ToString() == "" ? "" : dr["IsActive"].ToString(),
                                             reviewStatus = dr["ReviewStatus"].ToString() == "" ? 0 : Convert.ToInt32(dr["ReviewStatus"].ToString()),
                                             RequestType = dr["RequestType"].ToString() == "" ? "" : dr["RequestType"].ToString(),
                                             CreatedDate = dr["sortdate"].ToString() == "" ? "" : Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt"),
                                             UpdatedDate = dr["updateddate"].ToString() == "" ? "" : Convert.ToDateTime(dr["updateddate"]).ToString("dd-MM-yyyy hh:mm tt"),
                                             CreatedBy = dr["CreatedName"].ToString() == "" ? "" : dr["CreatedName"].ToString(),
                                             UpdatedBy = dr["UpdatedName"].ToString() == "" ? "" : dr["UpdatedName"].ToString()
                                         }).ToList();
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterOrclBAL", "GetEditedBeneficiaryData", ex);
                throw ex;
            }
            return beneficiarymaster;
        }

        /// <summary>
        /// Returns every beneficiary visible to the given user for export, with no paging or
        /// filters; the user id arrives encrypted.
        /// </summary>
        public List<BeneficiaryMaster> GetBeneficiaryListForExport(string UserId)
        {
            List<BeneficiaryMaster> BeneficiaryListDet = new List<BeneficiaryMaster>();
            try
            {
                UserId = decrypt.DecryptStringAES(UserId);
                OracleCommand cmd = new OracleCommand();
                // The decrypted user id must be numeric, or Convert.ToInt32 throws and the error
                // is logged and rethrown.
                cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);

                DataTable dt = ClsOracleDataBase.GetDataTable("GETBENEFICIARYMASTEREXPORT", cmd, "");
                if (dt.Rows.Count > 0)
                {
                    // Fields are copied as in GetBeneficiaryData, with sensitive values encrypted.
                    // Several plain columns skip the empty check, but ToString on a DBNull already
                    // yields "", so the output matches.
                    foreach (DataRow dr in dt.Rows)
                    {
                        BeneficiaryMaster obj = new BeneficiaryMaster();
                        obj.BeneficiaryId = dr["BENEFICIARYID"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["BENEFICIARYID"].ToString());
                        obj.BeneficiaryName = dr["BENEFICIARYNAME"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["BENEFICIARYNAME"].ToString());
                        obj.BeneficiaryTitle = dr["BENEFICIARYTITLE"].ToString();
                        obj.CustomerId = dr["CUSTOMERID"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["CUSTOMERID"].ToString());
                        obj.CustomerName = dr["CustomerName"].ToString();
                        obj.Email = dr["EMAIL"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["EMAIL"].ToString());
                        obj.Gender = dr["GENDER"].ToString();
                        obj.BankName = dr["BANKNAME"].ToString();
                        obj.BankAccountNumber = dr["BANKACCOUNTNUMBER"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["BANKACCOUNTNUMBER"].ToString());
                        obj.IFSCCode = dr["IFSCCODE"].ToString();
                        obj.MobileNumber = dr["MOBILENUMBER"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["MOBILENUMBER"].ToString());
                        obj.AadharNumber = dr["AadharNumber"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["AadharNumber"].ToString());
                        obj.Address = dr["ADDRESS"].ToString() == "" ? "" : dr["ADDRESS"].ToString();
                        obj.StateName = dr["STATENAME"].ToString();
                        obj.StateLGDCode = dr["STATELGDCODE"].ToString();
                        obj.DistrictName = dr["DISTRICTNAME"].ToString();
                        obj.DistrictLGDCode = dr["DISTRICTLGDCODE"].ToString();
                        obj.BlockName = dr["BLOCKNAME"].ToString();
                        obj.BlockLGDCode = dr["BLOCKLGDCODE"].ToString();
                        obj.PanchayatName = dr["PANCHAYATNAME"].ToString();
                        obj.PanchayatLGDCode = dr["PANCHAYATLGDCODE"].ToString();
                        obj.BirthDate = dr["BIRTHDATE"].ToString().Trim() == "" ? "" : decrypt.EncryptStringAES(Convert.ToDateTime(dr["BIRTHDATE"]).ToString("yyyy-MM-dd"));
                        obj.PinCode = dr["PINCODE"].ToString() == "" ? "" : dr["PINCODE"].ToString();
                        obj.IsActive = dr["IsActive"].ToString();
                        // ReviewStatus has no empty guard here. An empty or non-numeric value
                        // throws FormatException, which ends the whole export through the catch
                        // below.
                        obj.reviewStatus = Convert.ToInt32(dr["ReviewStatus"].ToString());
                        obj.RequestType = dr["RequestType"].ToString() == "" ? "" : dr["RequestType"].ToString();
                        obj.CreatedDate = dr["sortdate"].ToString() == "" ? "" : Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt");
                        obj.UpdatedDate = dr["updateddate"].ToString() == "" ? "" : Convert.ToDateTime(dr["updateddate"]).ToString("dd-MM-yyyy hh:mm tt");
                        obj.CreatedBy = dr["CreatedName"].ToString();
                        obj.UpdatedBy = dr["UpdatedName"].ToString();
                        BeneficiaryListDet.Add(obj);
                    }
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterOrclBAL", "GetBeneficiaryListForExport", ex);
                throw ex;
            }
            return BeneficiaryListDet;
        }

        /// <summary>
        /// Applies one authorisation decision to each beneficiary in the list, with one procedure
        /// call per item. AuthorizeStatus and UserId arrive encrypted and are decrypted once; each
        /// item's BeneficiaryId is decrypted inside the loop. The returned text describes only the
        /// last item processed, and an empty list returns "".
        /// </summary>
        public string BeneficiaryMasterBulkAuthorize1(List<BeneficiaryMaster> listBeneficiary, string UserId, string AuthorizeStatus)
        {
            string res = "";
            try
            {
                string _UserId = decrypt.DecryptStringAES(UserId);
                AuthorizeStatus = decrypt.DecryptStringAES(AuthorizeStatus);

                if (listBeneficiary.Count > 0)
                {
                    for (int i = 0; i < listBeneficiary.Count; i++)
                    {
                        OracleCommand cmd = new OracleCommand();
                        {
                            cmd.CommandType = CommandType.StoredProcedure;
                            // Parameters are added by name and value with no explicit
                            // OracleDbType, so the provider infers each type from the .NET value,
                            // here Int32.
                            cmd.Parameters.Add("p_BeneficiaryId", Convert.ToInt32(decrypt.DecryptStringAES(listBeneficiary[i].BeneficiaryId)));
                            cmd.Parameters.Add("p_ReviewStatus", listBeneficiary[i].reviewStatus);
                            cmd.Parameters.Add("p_Status", Convert.ToInt32(AuthorizeStatus));
                            cmd.Parameters.Add("p_UserId", Convert.ToInt32(_UserId));
                        }
                        // The returned table is not read; the call matters only for its effect on
                        // the record.
                        DataTable ds = ClsOracleDataBase.GetDataTable("BulkBeneficiaryMasterAuthorize", cmd, "");
                        try
                        {

                            // Chooses the message from the item's review status and the decision.
                            // Status 4 with AuthorizeStatus "2" gives the sent-for-review text,
                            // and status 13 with "2" gives the approved text. Status 1 or 10 with
                            // "3" gives the rejected text. Any other pair, such as status 2, gives
                            // "". res is overwritten on each pass.
                            res = (listBeneficiary[i].reviewStatus.ToString() == "1" || listBeneficiary[i].reviewStatus.ToString() == "4" || listBeneficiary[i].reviewStatus.ToString() == "7") && AuthorizeStatus == "2" ? "Beneficiary information has been sent to Bank for review" : (listBeneficiary[i].reviewStatus.ToString() == "10" || listBeneficiary[i].reviewStatus.ToString() == "13") && AuthorizeStatus == "2" ? "Beneficiary details Approved Successfully" : (listBeneficiary[i].reviewStatus.ToString() == "1" || listBeneficiary[i].reviewStatus.ToString() == "4" || listBeneficiary[i].reviewStatus.ToString() == "7") && AuthorizeStatus == "3" ? "Beneficiary details Rejected Successfully" : (listBeneficiary[i].reviewStatus.ToString() == "10" || listBeneficiary[i].reviewStatus.ToString() == "13") && AuthorizeStatus == "3" ? "Beneficiary details Rejected Successfully" : "";
                        }
                        catch (Exception ex)
                        {
                            CommanCls.logerrors("BeneficiaryMasterApiOrclBAL", "BeneficiaryMasterBulkAuthorize1 >> sendBeneficiaryEmail", ex);
                            throw ex;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterOrclBAL", "BeneficiaryMasterBulkAuthorize1", ex);
                throw ex;
            }
            return res;
        }

        /// <summary>
        /// Deletes one beneficiary and records the logged-in user; both ids arrive encrypted. The
        /// procedure's answer is the first cell of the first result table, returned as text. An
        /// empty result makes Rows[0] throw, which is logged and rethrown.
        /// </summary>
        public string DeleteBeneficiaryMasterById(string id, string loggedinUserId)
        {
            string result = string.Empty;
            OracleCommand cmd = new OracleCommand();
            try
            {
                string decryptedId = decrypt.DecryptStringAES(id);
                string decryptedloggedInUserId = decrypt.DecryptStringAES(loggedinUserId);

                cmd.Parameters.Add("p_BeneficiaryId", OracleDbType.Int32).Value = Convert.ToInt32(decryptedId);
                cmd.Parameters.Add("p_loggedinUserId", OracleDbType.Int32).Value = Convert.ToInt32(decryptedloggedInUserId);
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                DataSet ds = ClsOracleDataBase.GetDataSet("DeleteBeneficiaryById", cmd);
                result = Convert.ToString(ds.Tables[0].Rows[0][0]);
                return result;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterOrclBAL", "DeleteBeneficiaryMasterById", ex);
                throw ex;
            }
        }

        /// <summary>
        /// When tables come back, the list always has two entries in fixed positions: the creator's
        /// name and CreatedDate first, then the last updater's name and UpdatedDate. A missing
        /// creator or updater still gets an entry with null fields. If no table is returned, the
        /// list is empty.
        /// </summary>
        public List<BeneficiaryCreatedUpdated> GetCreatedNUpdatedBeneficiaryMaster(string BeneficiaryId)
        {
            try
            {
                DataSet ds = new DataSet();
                List<BeneficiaryCreatedUpdated> response = new List<BeneficiaryCreatedUpdated>();

                string decryptedId = "";
                // The id is first tried with DecryptStringAES and, if that yields "", with
                // Decrypt. Exceptions from either are ignored. If nothing decrypts, decryptedId
                // stays "" and Convert.ToInt32 below throws, which the outer catch logs and
                // rethrows.
                try
                {
                    decryptedId = decrypt.DecryptStringAES(BeneficiaryId);
                    if (decryptedId == "")
                    {
                        decryptedId = decrypt.Decrypt(BeneficiaryId);
                    }
                }
                catch { }

                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("p_BeneficiaryId", OracleDbType.Int32).Value = Convert.ToInt32(decryptedId);
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("p_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // The two RefCursor outputs yield two tables: Tables[0] for the creator and
                // Tables[1] for the last update.
                ds = ClsOracleDataBase.GetDataSet("GETCREATEDNUPDATEDBENEFICIARYMASTER", cmd);
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // First and last names are stored encrypted, so each is decrypted
                        // separately and then joined with a single space.
                        response.Add(new BeneficiaryCreatedUpdated
                        {
                            UserName = decrypt.Decrypt(ds.Tables[0].Rows[0]["FirstName"].ToString()) + " " + decrypt.Decrypt(ds.Tables[0].Rows[0]["LastName"].ToString()),
                            CreatedDate = ds.Tables[0].Rows[0]["CreatedDate"].ToString()
                        });
                    }
                    else
                    {
                        response.Add(new BeneficiaryCreatedUpdated
                        {
                            UserName = null,
                            CreatedDate = null
                        });
                    }
                    // Tables[1] is read without checking Tables.Count again, so the procedure must
                    // return both cursors.
                    if (ds.Tables[1].Rows.Count > 0)
                    {
                        response.Add(new BeneficiaryCreatedUpdated
                        {
                            UserName = decrypt.Decrypt(ds.Tables[1].Rows[0]["FirstName"].ToString()) + " " + decrypt.Decrypt(ds.Tables[1].Rows[0]["LastName"].ToString()),
                            UpdatedDate = ds.Tables[1].Rows[0]["UpdatedDate"].ToString()
                        });
                    }
                    else
                    {
                        response.Add(new BeneficiaryCreatedUpdated
                        {
                            UserName = null,
                            UpdatedDate = null
                        });
                    }
                }
                return response;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiOrclBAL", "GetCreatedNUpdatedBeneficiaryMaster", ex);
                throw;
            }
        }

        /// <summary>
        /// Inserts or updates a beneficiary through one procedure. The procedure's Message and the
        /// resulting BeneficiaryId are written back onto the same object, which is then returned.
        /// Unlike the read methods, most fields are bound as they arrive; only the user ids are
        /// decrypted.
        /// </summary>
        public BeneficiaryMaster SaveBeneficiaryMasterDetails(BeneficiaryMaster objuser)
        {
            clsEncr decrypt = new clsEncr();
            try
            {
                OracleCommand cmd = new OracleCommand();
                // BeneficiaryId and CustomerId are bound without decryption, so the caller must
                // supply plain numbers. For CustomerId, Convert.ToInt32 turns null into 0 and
                // throws on "".
                cmd.Parameters.Add("p_BeneficiaryId", OracleDbType.Int32).Value = objuser.BeneficiaryId;
                cmd.Parameters.Add("p_CustomerName", OracleDbType.Varchar2).Value = objuser.CustomerName;
                cmd.Parameters.Add("p_CustomerId", OracleDbType.Int32).Value = Convert.ToInt32(objuser.CustomerId);
                cmd.Parameters.Add("p_BeneficiaryTitle", OracleDbType.Varchar2).Value = objuser.BeneficiaryTitle;
                cmd.Parameters.Add("p_BeneficiaryName", OracleDbType.Varchar2).Value = objuser.BeneficiaryName;
                cmd.Parameters.Add("p_Gender", OracleDbType.Varchar2).Value = objuser.Gender;
                cmd.Parameters.Add("p_BirthDate", OracleDbType.Varchar2).Value = objuser.BirthDate;
                cmd.Parameters.Add("p_MobileNumber", OracleDbType.Varchar2).Value = objuser.MobileNumber;
                cmd.Parameters.Add("p_Email", OracleDbType.Varchar2).Value = objuser.Email;
                cmd.Parameters.Add("p_BankName", OracleDbType.Varchar2).Value = objuser.BankName;
                cmd.Parameters.Add("p_IFSCCode", OracleDbType.Varchar2).Value = objuser.IFSCCode;
                cmd.Parameters.Add("p_BankAccountNumber", OracleDbType.Varchar2).Value = objuser.BankAccountNumber;
                cmd.Parameters.Add("p_AadharNumber", OracleDbType.Varchar2).Value = objuser.AadharNumber;
                cmd.Parameters.Add("p_StateLGDCode", OracleDbType.Varchar2).Value = objuser.StateLGDCode;
                cmd.Parameters.Add("p_DistrictLGDCode", OracleDbType.Varchar2).Value = objuser.DistrictLGDCode;
                cmd.Parameters.Add("p_BlockLGDCode", OracleDbType.Varchar2).Value = objuser.BlockLGDCode;
                cmd.Parameters.Add("p_PanchayatLGDCode", OracleDbType.Varchar2).Value = objuser.PanchayatLGDCode;
                cmd.Parameters.Add("p_PinCode", OracleDbType.Varchar2).Value = objuser.PinCode;
                cmd.Parameters.Add("p_Address", OracleDbType.Varchar2).Value = objuser.Address;
                cmd.Parameters.Add("p_AffidavitfileName", OracleDbType.Varchar2).Value = objuser.AffidavitfileName;
                cmd.Parameters.Add("p_AffidavitfilePath", OracleDbType.Varchar2).Value = objuser.AffidavitfilePath;
                // Any "null" text inside IsActive is replaced with "2"; IsActive itself must not
                // be null, or Replace throws.
                cmd.Parameters.Add("p_IsActive", OracleDbType.Varchar2).Value = objuser.IsActive.Replace("null", "2");
                // A missing creator or updater defaults to user 1; otherwise the encrypted id is
                // decrypted to an integer. loggedInUser has no default and must be an encrypted
                // number.
                cmd.Parameters.Add("p_CreatedBy", OracleDbType.Int32).Value = objuser.CreatedBy == null ? 1 : Convert.ToInt32(decrypt.DecryptStringAES(objuser.CreatedBy));
                cmd.Parameters.Add("p_UpdateBy", OracleDbType.Int32).Value = objuser.UpdatedBy == null ? 1 : Convert.ToInt32(decrypt.DecryptStringAES(objuser.UpdatedBy));
                cmd.Parameters.Add("p_loggedInUser", OracleDbType.Int32).Value = Convert.ToInt32(decrypt.DecryptStringAES(objuser.loggedInUser));
                // A review status of 0 is sent as 1, so a record starts from status 1 unless the
                // caller sets another.
                cmd.Parameters.Add("p_reviewStatus", OracleDbType.Int32).Value = objuser.reviewStatus == 0 ? 1 : objuser.reviewStatus;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                // The first result row must carry Message and BeneficiaryId columns; an empty
                // result throws and is logged.
                DataSet ds = ClsOracleDataBase.GetDataSet("UDPInsertUpdateBeneficiaryMaster", cmd);
                objuser.msg = ds.Tables[0].Rows[0]["Message"].ToString();
                // The returned id is encrypted like every outbound id, so the object now holds an
                // encrypted BeneficiaryId even if a plain one was sent in.
                objuser.BeneficiaryId = decrypt.EncryptStringAES(ds.Tables[0].Rows[0]["BeneficiaryId"].ToString());
                return objuser;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiOrclBAL", "SaveBeneficiaryMasterDetails", ex); throw;
            }
        }

        /// <summary>
        /// Looks up a beneficiary by account number, customer and IFSC code, and returns the id of
        /// the first match or 0 when none exists. The arguments are plain, not encrypted. There is
        /// no catch here, so database errors reach the caller without being logged.
        /// </summary>
        public int IFBENEFICIARYEXISTS(string BankAccountNumber, int CustomerId, string IFSCCode)
        {
            int result = 0;
            OracleCommand cmd = new OracleCommand();
            cmd.Parameters.Add("v_BenAccountNumber", OracleDbType.NVarchar2).Value = BankAccountNumber;
            cmd.Parameters.Add("v_CustomerId", OracleDbType.Int32).Value = CustomerId;
            cmd.Parameters.Add("v_IFSCCODE", OracleDbType.NVarchar2).Value = IFSCCode;
            cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            DataTable dt = ClsOracleDataBase.GetDataTable("IFBeneficiaryEXISTS", cmd, "");
            if (dt.Rows.Count > 0)
            {
                // Only the first row counts; several matches still return a single id.
                result = Convert.ToInt32(dt.Rows[0]["BENEFICIARYID"].ToString());
            }
            return result;
        }

        /// <summary>
        /// Returns the IFSC code recorded for an encrypted account number. Decryption runs before
        /// the try block, so a decryption failure is not logged here. When no row matches, the
        /// returned object is new and accountIfsc keeps its default.
        /// </summary>
        public accountDetails fnGetAccountDetails(string accountNumber)
        {
            clsEncr decrypt = new clsEncr();
            accountNumber = decrypt.DecryptStringAES(accountNumber);
            try
            {
                DataTable AccountInfo;
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_accountNumber", OracleDbType.Varchar2).Value = accountNumber;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                AccountInfo = ClsOracleDataBase.GetDataTable("GetBenefAccoundDetails", cmd, "");

                accountDetails response = new accountDetails();
                if (AccountInfo.Rows.Count > 0)
                {
                    response.accountIfsc = AccountInfo.Rows[0]["IFSC_CODE"].ToString();
                }
                return response;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterOrclBAL", "fnGetAccountDetails", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Queues a notification SMS for each row returned for the beneficiary. The word
        /// "Beneficiary" is stripped from MsgOne because the message already starts with it.
        /// "Beneficiary details Approved Successfully" becomes " details Approved Successfully",
        /// giving "Beneficiary &lt;name&gt;, details Approved Successfully by &lt;user&gt; On
        /// &lt;time&gt;, ..." in the SMS.
        /// </summary>
        public void sendBeneficiaryEmail(string BeneficiaryId, string MsgOne)
        {
            try
            {
                MsgOne = MsgOne.Replace("Beneficiary", "");
                DataTable dtGet = new DataTable();
                OracleCommand cmd = new OracleCommand();
                // BeneficiaryId is bound as given, without decryption, into an Int32 parameter.
                cmd.Parameters.Add("v_BeneficiaryId", OracleDbType.Int32).Value = BeneficiaryId;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dtGet = ClsOracleDataBase.GetDataTable("GetBeneficiaryDetailesForMailSMS", cmd, "");
                foreach (DataRow dr in dtGet.Rows)
                {
                    string message = "Beneficiary " + dr["BENEFICIARYNAME"].ToString() + "," + MsgOne + " by " + dr["BYNAME"].ToString() + " On " + dr["BYTIME"].ToString() + ", Example Bank.";
                    OracleCommand cmdSMS = new OracleCommand();
                    cmdSMS.Parameters.Add("v_Msg", OracleDbType.Varchar2).Value = message;
                    cmdSMS.Parameters.Add("v_Status", OracleDbType.Varchar2).Value = "I";
                    // Each SMS row is inserted with status "I" and the recipient's number prefixed
                    // with "91"; the result of the insert procedure is not read.
                    cmdSMS.Parameters.Add("v_MobileNumber", OracleDbType.Varchar2).Value = "91" + dr["TOMOBILENUMBER"].ToString();
                    ClsOracleDataBase.GetDataTable("INSERTSMSMSG", cmdSMS, "");

                    StringBuilder Body = new StringBuilder();
                    Body.Append("Dear Sir / Ma'am, <br /><br />Beneficiary " + dr["BENEFICIARYNAME"].ToString() + ", " + MsgOne + " by " + dr["BYNAME"].ToString() + " On " + dr["BYTIME"].ToString() + ".");
                    Body.Append("<br /><br />Currnet status : " + dr["STATUS"].ToString() + "<br /><br />Thanks,<br />Sample Support Team, Example Bank.<br /><br /><br />This is a system generated mail. Please do not reply this mail.<br /><br /><br />");
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiOrclBAL", "sendBeneficiaryEmail", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Loads the full state list. Both code columns go through Convert.ToInt32, so a
        /// non-numeric value throws and is logged and rethrown. GetXmlPath uses this list to check
        /// uploaded state codes.
        /// </summary>
        public List<BeneficiaryStatelist> GetStateCodeList()
        {
            try
            {
                DataTable dt;
                List<BeneficiaryStatelist> response = new List<BeneficiaryStatelist>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GetStateCodeList", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    BeneficiaryStatelist list = new BeneficiaryStatelist();
                    list.statelgdcodeid = Convert.ToInt32(dr["statelgdcodeid"].ToString());
                    list.statename = dr["statename"].ToString();
                    list.statelgdcode = Convert.ToInt32(dr["statelgdcode"].ToString());
                    response.Add(list);
                }
                return response;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiOrclBAL", "GetStateCodeList", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Loads the districts of one state. districtlgdcode is kept as a string, and GetXmlPath
        /// compares uploaded district codes against it as exact text.
        /// </summary>
        public List<BeneficiaryDistrictlist> GetDistrictCodeList(string statelgdcode)
        {
            try
            {
                DataTable dt;
                List<BeneficiaryDistrictlist> response = new List<BeneficiaryDistrictlist>();
                OracleCommand cmd = new OracleCommand();
                // Convert.ToInt32 turns a null state code into 0 and throws on "" or other
                // non-numeric text.
                cmd.Parameters.Add("v_statelgdcode", OracleDbType.Int32).Value = Convert.ToInt32(statelgdcode);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GetDistrictCodeList", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    BeneficiaryDistrictlist list = new BeneficiaryDistrictlist();
                    list.districtlgdcodeid = Convert.ToInt32(dr["districtlgdcodeid"].ToString());
                    list.districtname = dr["districtname"].ToString();
                    list.districtlgdcode = dr["districtlgdcode"].ToString();
                    response.Add(list);
                }
                return response;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiOrclBAL", "GetDistrictCodeList", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Loads the blocks of a district, passing the district code as text.
        /// </summary>
        public List<BeneficiaryBlocklist> GetBlockCodeList(string DistLGD)
        {
            try
            {
                DataTable dt;
                List<BeneficiaryBlocklist> response = new List<BeneficiaryBlocklist>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_DistLGD", OracleDbType.Varchar2).Value = DistLGD;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GetBlockCodeList", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    BeneficiaryBlocklist list = new BeneficiaryBlocklist();
                    list.blocklgdcodeid = Convert.ToInt32(dr["blocklgdcodeid"].ToString());
                    list.blockname = dr["blockname"].ToString();
                    list.blocklgdcode = dr["blocklgdcode"].ToString();
                    response.Add(list);
                }
                return response;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiOrclBAL", "GetBlockCodeList", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Loads the panchayats of a block, passing the block code as text; the id column must be
        /// numeric or the conversion throws.
        /// </summary>
        public List<BeneficiaryPanchayatList> GetPanchayatCodeList(string BlockLGD)
        {
            try
            {
                DataTable dt;
                List<BeneficiaryPanchayatList> response = new List<BeneficiaryPanchayatList>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("p_BlockLGD", OracleDbType.Varchar2).Value = BlockLGD;

                dt = ClsOracleDataBase.GetDataTable("GetPanchayatCodeList", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    BeneficiaryPanchayatList list = new BeneficiaryPanchayatList();
                    list.panchayatLGDCodeid = Convert.ToInt32(dr["PANCHAYATLGDCODEID"].ToString());
                    list.panchayatName = dr["PANCHAYATNAME"].ToString();
                    list.panchayatLGDCode = dr["PANCHAYATLGDCODE"].ToString();
                    response.Add(list);
                }
                return response;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiOrclBAL", "GetPanchayatCodeList", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the customers the user may assign beneficiaries to, scoped by the module name
        /// "Beneficiary". Each customer's key is encrypted; GetXmlPath decrypts it again to find
        /// the CustomerId for a valid upload row.
        /// </summary>
        public List<BeneficiaryMasterCustomerList> GetCustomerListForBenef(string userId)
        {
            List<BeneficiaryMasterCustomerList> BeneficiaryCustomerList = new List<BeneficiaryMasterCustomerList>();
            try
            {
                DataTable dt;
                clsEncr encr = new clsEncr();
                // The user id must arrive encrypted; GetXmlPath encrypts its plain id before
                // calling.
                userId = encr.DecryptStringAES(userId);
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(userId);
                cmd.Parameters.Add("v_moduleName", OracleDbType.Varchar2).Value = "Beneficiary";
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                dt = ClsOracleDataBase.GetDataTable("GetCustomerListForBenef", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    BeneficiaryMasterCustomerList obj = new BeneficiaryMasterCustomerList();
                    obj.CustPkId = dr["CUSTPKID"].ToString() == "" ? "" : encr.EncryptStringAES(dr["CUSTPKID"].ToString());
                    obj.Customername = dr["CUSTOMERNAME"].ToString();
                    BeneficiaryCustomerList.Add(obj);
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiOrclBAL", "GetCustomerListForBenef", ex);
                throw ex;
            }
            return BeneficiaryCustomerList;
        }

        /// <summary>
        /// Runs a bulk beneficiary import and returns a summary string. It starts with a colour tag
        /// (Red, Green or Orange), then ",@" and the headline, followed by the per-row error lines.
        /// The header is checked first; then GetXmlPath validates the rows and builds the XML
        /// batch. The batch goes to the database only when every row passed. UserId here is plain,
        /// not encrypted.
        /// </summary>
        public string UploadBeneficiaryFromService(List<UploadBeneficiaryMaster> uploadBenef, string headerColumns, string UserId, string FileName, int importId)
        {
            // The stored file name gains a timestamp and the import id before the extension:
            // "benef.xlsx" with import id 7 becomes "benef_<ddMMyyyyhhmmssfff>_7.xlsx". A name
            // with no dot makes arr[1] throw before the try block, so that failure is not logged.
            string[] arr = FileName.Split(Convert.ToChar("."));
            FileName = arr[0] + "_" + DateTime.Now.ToString("ddMMyyyyhhmmssfff") + "_" + importId.ToString() + "." + arr[1];
            string headerError = string.Empty;

            StringBuilder returnResult = new StringBuilder();
            try
            {
                // Here isCheck means the header is acceptable, the reverse of its meaning in
                // GetXmlPath.
                bool isCheck = true;
                List<string> checkHeader = new List<string>();
                checkHeader.Add("Customer Name");
                checkHeader.Add("Beneficiary Title");
                checkHeader.Add("Beneficiary Name");
                checkHeader.Add("Gender");
                checkHeader.Add("Birth Date");
                checkHeader.Add("Email Address");
                checkHeader.Add("Bank Name");
                checkHeader.Add("IFSC Code");
                checkHeader.Add("Bank Account Number");
                checkHeader.Add("Aadhaar Number");
                checkHeader.Add("Mobile Number");
                checkHeader.Add("State Code");
                checkHeader.Add("District Code");
                checkHeader.Add("Address");
                checkHeader.Add("Pin Code");

                StringBuilder invalidHeaderColumns = new StringBuilder();
                // Each comma-separated name must match an expected name exactly. Contains is
                // case-sensitive and nothing is trimmed, so "Customer Name, Gender" fails on "
                // Gender". Only unknown names fail this check; a missing expected column does not.
                string[] arrHeaderColumns = headerColumns.Split(Convert.ToChar(","));
                foreach (string s in arrHeaderColumns)
                {
                    if (!(checkHeader.Contains(s)))
                    {
                        isCheck = false;
                        invalidHeaderColumns.Append(s + ", ");
                    }
                }
                if (isCheck)
                {
                    // GetXmlPath appends the row errors to returnResult, writes the error file
                    // when needed and raises rowCount once for each valid row.
                    string XmlPath = GetXmlPath(uploadBenef, headerColumns, ref returnResult, FileName, UserId, importId);
                    if (XmlPath.Length > 0)
                    {
                        // The import is all or nothing. If even one row failed validation,
                        // rowCount is below the upload count, nothing is sent and msg becomes "0".
                        if (uploadBenef.Count() == rowCount)
                        {
                            OracleCommand cmd = new OracleCommand();
                            cmd.Parameters.Add("v_UploadBeneficiaryXml", OracleDbType.Clob).Value = XmlPath;
                            cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                            cmd.Parameters.Add("v_Cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                            // The whole batch goes to the procedure as one CLOB of XML, and the
                            // procedure's Message is taken as the number of rows imported.
                            DataTable ds = ClsOracleDataBase.GetDataTable("UDPUploadBeneficiary", cmd, "uploadBeneficiary");
                            msg = Convert.ToString(ds.Rows[0]["Message"]);

                            ImportOracBAL objImport = new ImportOracBAL();
                            // The import record is updated with the stamped file name, a blank
                            // error path and the row count.
                            objImport.UpdateImportData(FileName, UserId, " ", uploadBenef.Count(), importId, ClsOracleDataBase.getConnection());
                        }
                        else
                        {
                            msg = "0";
                        }

                        // Example with 10 rows: msg "0" gives Red with "Records 0 / 10
                        // imported..." plus the failure details; msg "10" gives Green; msg "7"
                        // gives Orange. A non-numeric msg makes Convert.ToInt32 throw, which is
                        // logged and rethrown.
                        if (msg == "0")
                        {
                            headerError = "Records " + msg + " / " + uploadBenef.Count.ToString() + " imported, Please see below details for Failed records";
                            returnResult.Insert(0, "Red,@" + headerError + ",<br/> <b>Import Summary</b> <br/> ");
                        }
                        else if (Convert.ToInt32(msg) == uploadBenef.Count)
                        {
                            headerError = "Records " + msg + " / " + uploadBenef.Count.ToString() + " imported";
                            returnResult.Insert(0, "Green,@" + headerError + ",<br/>");
                        }
                        else
                        {
                            headerError = "Records " + msg + " / " + uploadBenef.Count.ToString() + " imported, Please see below details for Failed records";
                            returnResult.Insert(0, "Orange,@" + headerError + ",<br/> <b>Import Summary</b> <br/>");
                        }
                    }
                    else
                    {
                        msg = "File not found";
                        returnResult.Insert(0, msg + "<br/>");
                    }
                }
                else
                {
                    // The unknown header names, each followed by ", ", are listed in a Red
                    // summary, and no rows are validated.
                    returnResult.Insert(0, "Red,@" + invalidHeaderColumns.ToString() + " Column does not belong to the table ,<br/>");
                }
                return returnResult.ToString();
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterOrclBAL", "UploadBeneficiaryFromService", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Validates every upload row and returns XML holding only the rows that passed: a
        /// &lt;UploadBeneficiary&gt; wrapper with one &lt;Rows&gt; element per row. Errors are
        /// appended to returnResult as "&lt;row&gt; &lt;message&gt;" lines, and each valid row
        /// raises the shared rowCount field. UserId arrives plain and is encrypted once so that
        /// GetCustomerListForBenef, which expects an encrypted id, can be reused.
        /// </summary>
        public string GetXmlPath(List<UploadBeneficiaryMaster> Benef, string headerColumns, ref StringBuilder returnResult, string fileName, string UserId, int ImportId)
        {
            // Row numbers in messages start at 2, so the first data item is reported as row 2, one
            // below a header row.
            int rowIndex = 2;
            StringBuilder sb = new StringBuilder();

            OracleCommand cmd = new OracleCommand();
            cmd.Parameters.Add("p_Userid", OracleDbType.Int32).Value = UserId;

            List<BeneficiaryMasterCustomerList> customerList = new List<BeneficiaryMasterCustomerList>();
            List<BeneficiaryStatelist> stateList = new List<BeneficiaryStatelist>();
            List<BeneficiaryDistrictlist> districtList = new List<BeneficiaryDistrictlist>();
            List<BeneficiaryBlocklist> blockList = new List<BeneficiaryBlocklist>();
            List<BeneficiaryPanchayatList> panchayatList = new List<BeneficiaryPanchayatList>();

            CustomerMasterOrclBAL objcustomerMaster = new CustomerMasterOrclBAL();
            clsEncr encr = new clsEncr();
            // Fetched once before the loop; every row's customer name is checked against this
            // list.
            customerList = GetCustomerListForBenef(encr.EncryptStringAES(UserId));

            try
            {
                sb.Append("<UploadBeneficiary>");
                foreach (UploadBeneficiaryMaster item in Benef)
                {
                    bool isCheck = false;
                    int parsedStateCode;
                    // Every field is HTML-encoded before validation, so characters such as < and &
                    // become entities and can sit inside the XML text below. Length checks and the
                    // customer-name lookup then see the encoded text: "A&B" is checked as
                    // "A&amp;B", which is seven characters.
                    item.CustomerName = WebUtility.HtmlEncode(item.CustomerName);
                    item.BeneficiaryTitle = WebUtility.HtmlEncode(item.BeneficiaryTitle);
                    item.BeneficiaryName = WebUtility.HtmlEncode(item.BeneficiaryName);
                    item.Gender = WebUtility.HtmlEncode(item.Gender);
                    item.BirthDate = WebUtility.HtmlEncode(item.BirthDate);
                    item.Email = WebUtility.HtmlEncode(item.Email);
                    item.BankName = WebUtility.HtmlEncode(item.BankName);
                    item.IFSCCode = WebUtility.HtmlEncode(item.IFSCCode);
                    item.BankAccountNumber = WebUtility.HtmlEncode(item.BankAccountNumber);
                    item.AadharNumber = WebUtility.HtmlEncode(item.AadharNumber);
                    item.MobileNumber = WebUtility.HtmlEncode(item.MobileNumber);
                    item.StateLGDCode = WebUtility.HtmlEncode(item.StateLGDCode);
                    item.DistrictLGDCode = WebUtility.HtmlEncode(item.DistrictLGDCode);
                    item.Address = WebUtility.HtmlEncode(item.Address);
                    item.PinCode = WebUtility.HtmlEncode(item.PinCode);

                    // The state list is reloaded for each row that has a state code. The district
                    // list is reloaded only when the row's state code parses as an integer;
                    // otherwise districtList keeps what it held from an earlier row, or stays
                    // empty.
                    if (!string.IsNullOrEmpty(item.StateLGDCode))
                    {
                        stateList = GetStateCodeList();
                    }
                    if (!string.IsNullOrEmpty(item.DistrictLGDCode) && int.TryParse(item.StateLGDCode, out parsedStateCode))
                    {
                        districtList = GetDistrictCodeList(item.StateLGDCode);
                    }
                    // Each field's checks form an else-if chain, so one field reports at most one
                    // of its errors while different fields each add their own; isCheck marks the
                    // row as failed.
                    if (string.IsNullOrEmpty(item.CustomerName))
                    {
                        returnResult.Append(rowIndex.ToString() + " Customer Name is required. \r\n");
                        isCheck = true;
                    }
                    else if (customerList.Where(i => i.Customername == item.CustomerName).Count() == 0)
                    {
                        returnResult.Append(rowIndex.ToString() + " Customer Name is Invalid. \r\n");
                        isCheck = true;
                    }
                    else if (item.CustomerName.Length > 150)
                    {
                        returnResult.Append(rowIndex.ToString() + " Customer Name should be less than 150 Character. \r\n");
                        isCheck = true;
                    }

                    if (!string.IsNullOrEmpty(item.BeneficiaryTitle) && item.BeneficiaryTitle.Length > 10)
                    {
                        returnResult.Append(rowIndex.ToString() + " Beneficiary Title should be less than 10 Character. \r\n");
                        isCheck = true;
                    }

                    if (string.IsNullOrEmpty(item.BeneficiaryName))
                    {
                        returnResult.Append(rowIndex.ToString() + " Beneficiary Name is required. \r\n");
                        isCheck = true;
                    }
                    else if (item.BeneficiaryName.Length > 100)
                    {
                        returnResult.Append(rowIndex.ToString() + " Beneficiary Name should be less than 100 Character. \r\n");
                        isCheck = true;
                    }

                    // Gender must be exactly "M" or "F" in upper case; "m" fails the last check.
                    if (string.IsNullOrEmpty(item.Gender))
                    {
                        returnResult.Append(rowIndex.ToString() + " Gender is required. \r\n");
                        isCheck = true;
                    }
                    else if (item.Gender.Length > 1)
                    {
                        returnResult.Append(rowIndex.ToString() + " Gender should be less than 1 Character. \r\n");
                        isCheck = true;
                    }
                    else if (!new string[] { "M", "F" }.Contains(item.Gender))
                    {
                        returnResult.Append(rowIndex.ToString() + "Gender should be in 'M' or 'F'. \r\n");
                        isCheck = true;
                    }

                    // Birth date is optional. Validity is decided by TryParseExact with dd-MM-yyyy
                    // under en-GB, so a day of 31 in month 02 fails, as does a year-first value.
                    if (!string.IsNullOrEmpty(item.BirthDate))
                    {
                        Regex DOBFormatvalidation = new Regex(@"(((0|1)[0-9]|2[0-9]|3[0-1])-(0[1-9]|1[0-2])-((19|20)\d\d))$");
                        bool isValid = DOBFormatvalidation.IsMatch(item.BirthDate.Trim());
                        DateTime dt;
                        isValid = DateTime.TryParseExact(item.BirthDate, "dd-MM-yyyy", new CultureInfo("en-GB"), DateTimeStyles.None, out dt);
                        if (isValid == false)
                        {
                            isCheck = true;
                            returnResult.Append(rowIndex.ToString() + " Birth Date provided is not in the DD-MM-YYYY Format. \r\n");
                        }
                    }
                    // Email is optional, but when given its length and its pattern are checked
                    // separately, so one value can add two error lines; the pattern is matched
                    // without regard to case.
                    if (!string.IsNullOrEmpty(item.Email))
                    {
                        string patternemail = @"^[a-z][a-z|0-9|]*([_][a-z|0-9]+)*([.][a-z|0-9]+([_][a-z|0-9]+)*)?@[a-z][a-z|0-9|]*\.([a-z][a-z|0-9]*(\.[a-z][a-z|0-9]*)?)$";
                        Match matchemail = Regex.Match(item.Email, patternemail, RegexOptions.IgnoreCase);
                        if (item.Email.Length > 50)
                        {
                            returnResult.Append(rowIndex.ToString() + " E-Mail should be less than 50 Character. \r\n");
                            isCheck = true;
                        }
                        if (!matchemail.Success)
                        {
                            returnResult.Append(rowIndex.ToString() + " Provide valid email address. \r\n");
                            isCheck = true;
                        }
                    }
                    if (string.IsNullOrEmpty(item.BankName))
                    {
                        returnResult.Append(rowIndex.ToString() + " Bank Name is required. \r\n");
                        isCheck = true;
                    }
                    else if (item.BankName.Length > 50)
                    {
                        returnResult.Append(rowIndex.ToString() + " Bank Name should be less than 50 Character. \r\n");
                        isCheck = true;
                    }

                    // The IFSC code must be exactly 11 characters; its content is not checked.
                    if (string.IsNullOrEmpty(item.IFSCCode))
                    {
                        returnResult.Append(rowIndex.ToString() + " Bank IFSC Code is required. \r\n");
                        isCheck = true;
                    }
                    else if (item.IFSCCode.Length != 11)
                    {
                        returnResult.Append(rowIndex.ToString() + " Bank IFSC Code should be 11 Character. \r\n");
                        isCheck = true;
                    }

                    // The account number is required, must be at most 20 characters and must pass
                    // CommanCls.Numeric.
                    if (string.IsNullOrEmpty(item.BankAccountNumber))
                    {
                        returnResult.Append(rowIndex.ToString() + " Bank Account Number is required. \r\n");
                        isCheck = true;
                    }
                    else if (item.BankAccountNumber.Length > 20)
                    {
                        returnResult.Append(rowIndex.ToString() + " Bank Account Number should be less than 20 Character. \r\n");
                        isCheck = true;
                    }
                    else if (!CommanCls.Numeric(item.BankAccountNumber))
                    {
                        returnResult.Append(rowIndex.ToString() + " Bank Account Number should be Numeric. \r\n");
                        isCheck = true;
                    }

                    // The mobile number must be exactly 10 characters and numeric.
                    if (string.IsNullOrEmpty(item.MobileNumber))
                    {
                        returnResult.Append(rowIndex.ToString() + " Mobile Number required. \r\n");
                        isCheck = true;
                    }
                    else if (item.MobileNumber.Length != 10)
                    {
                        returnResult.Append(rowIndex.ToString() + " Mobile Number length should be 10. \r\n");
                        isCheck = true;
                    }
                    else if (!CommanCls.Numeric(item.MobileNumber))
                    {
                        returnResult.Append(rowIndex.ToString() + " Mobile Number should be Numeric. \r\n");
                        isCheck = true;
                    }
                    // The state code must be present and at most 3 characters. It must also parse
                    // as an integer and match a statelgdcode in the freshly loaded state list.
                    if (string.IsNullOrEmpty(item.StateLGDCode))
                    {
                        returnResult.Append(rowIndex.ToString() + " State Code is required. \r\n");
                        isCheck = true;
                    }
                    else if (item.StateLGDCode.Length > 3)
                    {
                        returnResult.Append(rowIndex.ToString() + " State code should be less than 3 Character. \r\n");
                        isCheck = true;
                    }
                    else if (!int.TryParse(item.StateLGDCode, out parsedStateCode) || stateList.Where(i => i.statelgdcode == parsedStateCode).Count() == 0)
                    {
                        returnResult.Append(rowIndex.ToString() + " State code is Invalid. \r\n");
                        isCheck = true;
                    }

                    // The district code must be present and at most 5 characters, and it must
                    // match a districtlgdcode of the loaded list exactly as text; the messages
                    // call it a division code.
                    if (string.IsNullOrEmpty(item.DistrictLGDCode))
                    {
                        returnResult.Append(rowIndex.ToString() + " Division Code is required. \r\n");
                        isCheck = true;
                    }
                    else if (item.DistrictLGDCode.Length > 5)
                    {
                        returnResult.Append(rowIndex.ToString() + " Division code should be less than 5 Character. \r\n");
                        isCheck = true;
                    }
                    else if (districtList.Where(i => i.districtlgdcode == item.DistrictLGDCode).Count() == 0)
                    {
                        returnResult.Append(rowIndex.ToString() + " Division code is Invalid. \r\n");
                        isCheck = true;
                    }

                    // The pin code is optional; when given it must be 6 numeric characters. The
                    // Aadhaar number and the address are not validated.
                    if (!string.IsNullOrEmpty(item.PinCode))
                    {
                        if (item.PinCode.Length != 6)
                        {
                            returnResult.Append(rowIndex.ToString() + " Pin Code Code length should be 6. \r\n");
                            isCheck = true;
                        }
                        else if (!CommanCls.Numeric(item.PinCode))
                        {
                            returnResult.Append(rowIndex.ToString() + " Pin Code should be Numeric. \r\n");
                            isCheck = true;
                        }
                    }

                    // Only rows without any error go into the XML. The customer id is the
                    // decrypted key of the first customer with the matching name, and that name
                    // was already found in customerList above.
                    if (!isCheck)
                    {
                        item.CustomerId = customerList.Where(i => i.Customername == item.CustomerName).Select(i => Convert.ToInt32(encr.DecryptStringAES(i.CustPkId))).FirstOrDefault().ToString();
                        // Values are joined into the XML by string concatenation, relying on the
                        // earlier HTML encoding; the birth date stays as dd-MM-yyyy text.
                        sb.Append("<Rows> <CustomerId>" + item.CustomerId + "</CustomerId><CustomerName>" + item.CustomerName + "</CustomerName><BeneficiaryTitle>" + item.BeneficiaryTitle + "</BeneficiaryTitle><BeneficiaryName>" + item.BeneficiaryName + "</BeneficiaryName><Gender>" + item.Gender + "</Gender><BirthDate>" + item.BirthDate + "</BirthDate><Email>" + item.Email + "</Email><BankName>" + item.BankName + "</BankName><IFSCCode>" + item.IFSCCode + "</IFSCCode><BankAccountNumber>" + item.BankAccountNumber + "</BankAccountNumber><AadharNumber>" + item.AadharNumber + "</AadharNumber><MobileNumber>" + item.MobileNumber + "</MobileNumber><StateLGDCode>" + item.StateLGDCode + "</StateLGDCode><DistrictLGDCode>" + item.DistrictLGDCode + "</DistrictLGDCode><Address>" + item.Address + "</Address><PinCode>" + item.PinCode + "</PinCode></Rows>");
                        rowCount = rowCount + 1;
                    }
                    // rowIndex advances for every row, valid or not, so message numbers keep
                    // matching the source rows.
                    rowIndex = rowIndex + 1;
                }
                sb.Append("</UploadBeneficiary>");

                // saving the validation error details in text file.
                string result = returnResult.ToString();
                // An error file is written only when some row failed and a positive ImportId was
                // given.
                if (result != string.Empty && ImportId > 0)
                {
                    int totalCount = Benef.Count();
                    string errorFilePath = ConfigurationManager.AppSettings["ErrorFile"].ToString();
                    if (!Directory.Exists(errorFilePath))
                    {
                        Directory.CreateDirectory(errorFilePath);
                    }
                    // The path is a plain concatenation, so the ErrorFile setting must end with a
                    // path separator. With fileName "benef_..._7.xlsx" and ImportId 7, the file is
                    // "benef_..._7.xlsx_7.txt".
                    string fullErrorFileName = Path.GetFileName(fileName) + "_" + ImportId.ToString() + ".txt";
                    string FilePath = errorFilePath + fullErrorFileName;
                    StreamWriter SW;
                    // CreateText overwrites any existing file of that name; the errors are framed
                    // by START and END lines stamped with the current time.
                    SW = File.CreateText(FilePath);
                    SW.WriteLine("-------------------START-------------" + System.DateTime.Now.ToString());
                    SW.WriteLine(result);
                    SW.WriteLine("-------------------END-------------" + System.DateTime.Now.ToString());
                    SW.Close();
                    ImportOracBAL objImport = new ImportOracBAL();
                    // The import record is updated with the error file path and the total row
                    // count, failed rows included.
                    objImport.UpdateImportData(fileName, UserId, FilePath, totalCount, ImportId, ClsOracleDataBase.getConnection());
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterOrclBAL", "GetXmlPath", ex);
                throw ex;
            }
            // Returning the xml string.
            return sb.ToString();
        }
    }
}
