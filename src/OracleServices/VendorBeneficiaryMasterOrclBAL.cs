/*
 * Reads and writes vendor beneficiary records through Oracle stored procedures. It covers paged
 * search, edit fetch, export, bulk authorization, delete, creator/updater lookup, insert/update, a
 * duplicate check, IFSC lookup, SMS queueing, location and customer pick lists, and a spreadsheet
 * upload. Incoming identifiers and filters arrive AES-encrypted and are decrypted with clsEncr
 * before being bound; IDs and personal fields read back are re-encrypted before they leave. Each
 * method builds a fresh OracleCommand, hands it with a procedure name to
 * ClsOracleDataBase.GetDataSet or GetDataTable, and maps the rows into models. An upload goes
 * UploadBeneficiaryFromService → GetXmlPath, which validates rows, builds XML and counts accepted
 * rows in the shared rowCount field that the caller then checks.
 */
using ExcelDataReader;
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Microsoft.SqlServer.Server;
using Newtonsoft.Json.Linq;
using Oracle.ManagedDataAccess.Client;
using Renci.SshNet;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace LMSBankApi.OracleServices
{
    /// <summary>
    /// Instance state is limited to the msg text, the rowCount tally and one clsEncr instance, so a
    /// single object used for several uploads carries its count from one call into the next.
    /// </summary>
    public class VendorBeneficiaryMasterOrclBAL
    {
        /// <summary>
        /// Written by UploadBeneficiaryFromService with the Message column returned by the upload
        /// procedure, or "0" when the upload is skipped; VendorBeneficiaryMasterBulkAuthorize1
        /// declares a local of the same name that hides this field.
        /// </summary>
        string msg = string.Empty;
        /// <summary>
        /// Incremented once per accepted row inside GetXmlPath and compared with the input row
        /// count in UploadBeneficiaryFromService; since it lives on the instance, the value is the
        /// total of accepted rows over every GetXmlPath call made through this object.
        /// </summary>
        private int rowCount;
        /// <summary>
        /// Shared helper for DecryptStringAES/EncryptStringAES; GetEditedVendorBeneficiaryData,
        /// SaveVendorBeneficiaryMasterDetails, fnGetAccountDetails and GetCustomerListForBenef
        /// create their own local instance under the same name instead.
        /// </summary>
        private clsEncr decrypt = new clsEncr();
        /// <summary>
        /// Every string argument arrives encrypted and is decrypted in place; CreatedDate is a
        /// plain DateTime? and is bound as given. The procedure GetVendorBeneficiaryMaster is
        /// expected to return the page rows in the first table and a one-row table with a "count"
        /// column in the second, and that count is copied onto every returned item.
        /// </summary>
        public List<VendorBeneficiaryMaster> GetVendorBeneficiaryData(string userId, string BeneficiaryId, string PageNo, string PageSize, string Customername, string BeneficiaryName, string BankName, string AccountNumber, string CreatedBy, DateTime? CreatedDate, string RequestType, string Status, string SortOrder, string flag)
        {
            List<VendorBeneficiaryMaster> lstBeneficiary = new List<VendorBeneficiaryMaster>();
            try
            {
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
                // The client can send the literal text "null" for the creator filter; turning it
                // into an empty string lets the empty-to-null mapping below treat it as no filter.
                if (CreatedBy == "null")
                {
                    CreatedBy = "";
                }
                // An empty decrypted flag falls back to "Get"; any other value is passed to the
                // procedure unchanged.
                flag = (flag == "" ? "Get" : flag);

                OracleCommand oracmd = new OracleCommand();
                oracmd.Parameters.Add("p_flag", OracleDbType.Varchar2).Value = flag;
                // An empty user ID is sent as 0; a decrypted value that is not an integer throws
                // FormatException here, which is logged and rethrown by the catch below.
                oracmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = (userId == "" ? 0 : Convert.ToInt32(userId));
                // For this and the following filters, an empty string becomes null so the
                // procedure receives no value for that filter; non-empty values are bound as
                // strings even where the parameter type is Int32.
                oracmd.Parameters.Add("p_pageNo", OracleDbType.Int32).Value = PageNo == "" ? null : PageNo;
                oracmd.Parameters.Add("p_pageSize", OracleDbType.Int32).Value = PageSize == "" ? null : PageSize;
                oracmd.Parameters.Add("p_BeneficiaryId", OracleDbType.Int32).Value = BeneficiaryId == "" ? null : BeneficiaryId;
                oracmd.Parameters.Add("p_Customername", OracleDbType.Varchar2).Value = Customername == "" ? null : Customername;
                oracmd.Parameters.Add("p_BeneficiaryName", OracleDbType.Varchar2).Value = BeneficiaryName == "" ? null : BeneficiaryName;
                oracmd.Parameters.Add("p_BankName", OracleDbType.Varchar2).Value = BankName == "" ? null : BankName;
                oracmd.Parameters.Add("p_AccountNumber", OracleDbType.Varchar2).Value = AccountNumber == "" ? null : AccountNumber;
                oracmd.Parameters.Add("p_CreatedBy", OracleDbType.Varchar2).Value = CreatedBy == "" ? null : CreatedBy;
                // The only filter not decrypted, because it is received as DateTime? rather than
                // as encrypted text.
                oracmd.Parameters.Add("p_CreatedDate", OracleDbType.Date).Value = CreatedDate;
                oracmd.Parameters.Add("p_RequestType", OracleDbType.Int32).Value = RequestType == "" ? null : RequestType;
                oracmd.Parameters.Add("p_Status", OracleDbType.Varchar2).Value = Status == "" ? null : Status;
                oracmd.Parameters.Add("p_sortOrder", OracleDbType.Varchar2).Value = SortOrder == "" ? null : SortOrder;

                DataSet ds = new DataSet();
                // Both Tables[0] and Tables[1] are indexed next, so a result set with fewer than
                // two tables throws and is logged and rethrown.
                ds = ClsOracleDataBase.GetDataSet("GetVendorBeneficiaryMaster", oracmd);

                DataTable dt = ds.Tables[0];
                DataTable dt1 = ds.Tables[1];
                // With no page rows the count table is never read and an empty list is returned.
                if (dt.Rows.Count > 0)
                {
                    // Identifiers and personal data (beneficiary and customer IDs, name, email,
                    // account number, mobile, Aadhaar, birth date, affidavit file name and path)
                    // are re-encrypted; location, bank, status and audit fields are returned in
                    // plain text.
                    lstBeneficiary = (from dr in dt.Rows.Cast<DataRow>()
                                      select new VendorBeneficiaryMaster()
                                      {
                                          // Each field uses the pattern "empty stays empty,
                                          // otherwise transform", and a DBNull cell's ToString is
                                          // empty, so database nulls come back as "" instead of as
                                          // an encrypted empty string. Birth date is reformatted
                                          // to yyyy-MM-dd before encryption; sortdate and
                                          // updateddate become dd-MM-yyyy hh:mm tt in the current
                                          // culture, so 14:05 is shown as 02:05 PM. An empty
                                          // ReviewStatus maps to 0.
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
                                      }).ToList<VendorBeneficiaryMaster>();
                }
            }
            catch (Exception ex)
            {
                // The log labels name BeneficiaryMasterOrclBAL and GetBeneficiaryData rather than
                // this class and method, so logged failures from here are found under those
                // strings.
                CommanCls.logerrors("BeneficiaryMasterOrclBAL", "GetBeneficiaryData", ex);
                throw ex;
            }
            // The list is empty when the page has no rows; a failure never reaches this line
            // because the catch rethrows.
            return lstBeneficiary;
        }
        /// <summary>
        /// Loads one beneficiary for editing through UDPGETEDITEDVENDORBENEFICIARYMASTERDATA using
        /// the encrypted ID, and maps the rows with the same encrypt-or-empty rules as
        /// GetVendorBeneficiaryData but without the total count or the creator/updater IDs.
        /// </summary>
        public List<VendorBeneficiaryMaster> GetEditedVendorBeneficiaryData(string beneficiaryId, string flag)
        {
            // This local clsEncr hides the class field for the rest of the method.
            clsEncr decrypt = new clsEncr();
            DataTable dt = new DataTable();
            List<VendorBeneficiaryMaster> lstBeneficiary = new List<VendorBeneficiaryMaster>();
            try
            {
                var decryptbeneficiaryId = decrypt.DecryptStringAES(beneficiaryId);
                if (flag == null)
                {
                    flag = "Get";
                }
                OracleCommand cmd = new OracleCommand();
                // The decrypted ID must be an integer string; an empty or non-numeric result
                // throws FormatException, which is logged and rethrown.
                cmd.Parameters.Add("p_BeneficiaryId", OracleDbType.Int32).Value = Convert.ToInt32(decryptbeneficiaryId);
                // The ref cursor output is how the procedure hands back its rows; GetDataTable
                // receives the command with this parameter already declared and names the
                // resulting table "BeneficiaryMaster".
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("UDPGETEDITEDVENDORBENEFICIARYMASTERDATA", cmd, "BeneficiaryMaster");
                if (dt.Rows.Count > 0)
                {
                    lstBeneficiary = (from dr in dt.Rows.Cast<DataRow>()
                                      select new VendorBeneficiaryMaster()
                                      {
                                          // The mapping differs from the listing in three ways:
                                          // PinCode is always trimmed and assigned rather than
                                          // guarded for empty, CreatedId and UpdatedId are not
                                          // filled, and BeneficiarylistCount stays at its default.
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
                                          UpdatedBy = dr["UpdatedName"].ToString() == "" ? "" : dr["UpdatedName"].ToString(),
                                      }).ToList<VendorBeneficiaryMaster>();
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterOrclBAL", "GetEditedBeneficiaryData", ex);
                throw ex;
            }
            return lstBeneficiary;
        }
        /// <summary>
        /// Builds the full export list for a user with a foreach over
        /// GETVENDORBENEFICIARYMASTEREXPORT rows. The same fields as the listing are encrypted,
        /// while plain fields are copied straight from ToString, which already yields "" for nulls.
        /// </summary>
        public List<VendorBeneficiaryMaster> GetVendorBeneficiaryListForExport(string UserId)
        {
            List<VendorBeneficiaryMaster> lstBeneficiary = new List<VendorBeneficiaryMaster>();
            try
            {
                UserId = decrypt.DecryptStringAES(UserId);
                OracleCommand oracmd = new OracleCommand();
                // The decrypted user ID must parse as an integer; otherwise FormatException is
                // logged and rethrown before any query runs.
                oracmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                DataTable ds = ClsOracleDataBase.GetDataTable("GETVENDORBENEFICIARYMASTEREXPORT", oracmd, "");
                if (ds.Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Rows)
                    {
                        VendorBeneficiaryMaster objBenef = new VendorBeneficiaryMaster();
                        objBenef.BeneficiaryId = dr["BENEFICIARYID"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["BENEFICIARYID"].ToString());
                        objBenef.BeneficiaryName = dr["BENEFICIARYNAME"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["BENEFICIARYNAME"].ToString());
                        objBenef.BeneficiaryTitle = dr["BENEFICIARYTITLE"].ToString();
                        objBenef.CustomerId = dr["CUSTOMERID"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["CUSTOMERID"].ToString());
                        objBenef.CustomerName = dr["CustomerName"].ToString();
                        objBenef.Email = dr["EMAIL"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["EMAIL"].ToString());
                        objBenef.Gender = dr["GENDER"].ToString();
                        objBenef.BankName = dr["BANKNAME"].ToString();
                        objBenef.BankAccountNumber = dr["BANKACCOUNTNUMBER"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["BANKACCOUNTNUMBER"].ToString());
                        objBenef.IFSCCode = dr["IFSCCODE"].ToString();
                        objBenef.MobileNumber = dr["MOBILENUMBER"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["MOBILENUMBER"].ToString());
                        objBenef.AadharNumber = dr["AadharNumber"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["AadharNumber"].ToString());
                        objBenef.Address = dr["ADDRESS"].ToString() == "" ? "" : dr["ADDRESS"].ToString();
                        objBenef.StateName = dr["STATENAME"].ToString();
                        objBenef.StateLGDCode = dr["STATELGDCODE"].ToString();
                        objBenef.DistrictName = dr["DISTRICTNAME"].ToString();
                        objBenef.DistrictLGDCode = dr["DISTRICTLGDCODE"].ToString();
                        objBenef.BlockName = dr["BLOCKNAME"].ToString();
                        objBenef.BlockLGDCode = dr["BLOCKLGDCODE"].ToString();
                        objBenef.PanchayatName = dr["PANCHAYATNAME"].ToString();
                        objBenef.PanchayatLGDCode = dr["PANCHAYATLGDCODE"].ToString();
                        // Birth date is normalised to yyyy-MM-dd and then encrypted, matching the
                        // other read paths so clients decrypt one format everywhere.
                        objBenef.BirthDate = dr["BIRTHDATE"].ToString().Trim() == "" ? "" : decrypt.EncryptStringAES(Convert.ToDateTime(dr["BIRTHDATE"]).ToString("yyyy-MM-dd"));
                        objBenef.PinCode = dr["PINCODE"].ToString() == "" ? "" : dr["PINCODE"].ToString();
                        objBenef.IsActive = dr["IsActive"].ToString();
                        // Unlike the listing, there is no empty guard here, so a row with a null
                        // ReviewStatus makes Convert.ToInt32("") throw and aborts the whole
                        // export.
                        objBenef.reviewStatus = Convert.ToInt32(dr["ReviewStatus"].ToString());
                        objBenef.RequestType = dr["RequestType"].ToString() == "" ? "" : dr["RequestType"].ToString();
                        objBenef.CreatedDate = dr["sortdate"].ToString() == "" ? "" : Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt");
                        objBenef.UpdatedDate = dr["updateddate"].ToString() == "" ? "" : Convert.ToDateTime(dr["updateddate"]).ToString("dd-MM-yyyy hh:mm tt");
                        objBenef.CreatedBy = dr["CreatedName"].ToString();
                        objBenef.UpdatedBy = dr["UpdatedName"].ToString();
                        lstBeneficiary.Add(objBenef);
                    }
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterOrclBAL", "GetBeneficiaryListForExport", ex);
                throw ex;
            }
            return lstBeneficiary;
        }
        /// <summary>
        /// Sends each selected beneficiary to BulkBeneficiaryMasterAuthorize with its decrypted ID,
        /// its current review status, the decrypted target status and the decrypted user, one call
        /// per item. An exception part-way through stops the loop after earlier items have already
        /// been sent.
        /// </summary>
        public string VendorBeneficiaryMasterBulkAuthorize1(List<VendorBeneficiaryMaster> listBeneficiary, string UserId, string AuthorizeStatus)
        {
            // The returned text is overwritten on every iteration, so it describes only the last
            // item. Example: items with review status 1 and then 10 under AuthorizeStatus "2" end
            // with "Vendor Beneficiary details Approved Successfully", not the "sent to Bank for
            // review" text set for the first item.
            string msg = "";
            try
            {
                var decryptUserId = decrypt.DecryptStringAES(UserId);
                AuthorizeStatus = decrypt.DecryptStringAES(AuthorizeStatus);
                // An empty list skips all work and returns "".
                if (listBeneficiary.Count > 0)
                {
                    for (int i = 0; i < listBeneficiary.Count; i++)
                    {
                        OracleCommand oracmd = new OracleCommand();
                        oracmd.CommandType = CommandType.StoredProcedure;
                        // These parameters are added by name and value without an OracleDbType, so
                        // the provider takes the type from the boxed int values.
                        oracmd.Parameters.Add("p_BeneficiaryId", Convert.ToInt32(decrypt.DecryptStringAES(listBeneficiary[i].BeneficiaryId)));
                        oracmd.Parameters.Add("p_ReviewStatus", listBeneficiary[i].reviewStatus);
                        oracmd.Parameters.Add("p_Status", Convert.ToInt32(AuthorizeStatus));
                        oracmd.Parameters.Add("p_UserId", Convert.ToInt32(decryptUserId));
                        // The table returned by the procedure is not inspected; the message below
                        // is derived only from the inputs.
                        DataTable dt = ClsOracleDataBase.GetDataTable("BulkBeneficiaryMasterAuthorize", oracmd, "");
                        try
                        {
                            // The message is picked from the pair (review status,
                            // AuthorizeStatus): 1, 4 or 7 with "2" means forwarded for review, 10
                            // or 13 with "2" means approved, and any of those five with "3" means
                            // rejected.
                            if (((listBeneficiary[i].reviewStatus.ToString() == "1") || (listBeneficiary[i].reviewStatus.ToString() == "4" || listBeneficiary[i].reviewStatus.ToString() == "7")) && (AuthorizeStatus == "2"))
                            {
                                msg = "Vendor Beneficiary information has been sent to Bank for review";
                            }
                            else if (((listBeneficiary[i].reviewStatus.ToString() == "10") || (listBeneficiary[i].reviewStatus.ToString() == "13")) && (AuthorizeStatus == "2"))
                            {
                                msg = "Vendor Beneficiary details Approved Successfully";
                            }
                            else if (((listBeneficiary[i].reviewStatus.ToString() == "1") || (listBeneficiary[i].reviewStatus.ToString() == "4" || listBeneficiary[i].reviewStatus.ToString() == "7")) && (AuthorizeStatus == "3"))
                            {
                                msg = "Vendor Beneficiary details Rejected Successfully";
                            }
                            else if (((listBeneficiary[i].reviewStatus.ToString() == "10") || (listBeneficiary[i].reviewStatus.ToString() == "13")) && (AuthorizeStatus == "3"))
                            {
                                msg = "Vendor Beneficiary details Rejected Successfully";
                            }
                            else
                            {
                                // Any other combination, including AuthorizeStatus values other
                                // than "2" or "3", leaves an empty message for this item.
                                msg = "";
                            }
                        }
                        catch (Exception ex)
                        {
                            // The label mentions sendBeneficiaryEmail although this inner block
                            // only chooses message text; the exception is logged here and then
                            // logged again by the outer catch.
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
            return msg;
        }

        /// <summary>
        /// Deletes by encrypted ID on behalf of the encrypted logged-in user, returning the first
        /// column of the first row from DeleteVENDORBeneficiaryById as text.
        /// </summary>
        public string DeleteVendorBeneficiaryMasterById(string id, string loggedinUserId)
        {
            string result = string.Empty;
            OracleCommand oraclecmd = new OracleCommand();
            try
            {
                string Eid = decrypt.DecryptStringAES(id);
                string EloggedinUserId = decrypt.DecryptStringAES(loggedinUserId);
                oraclecmd.Parameters.Add("p_BeneficiaryId", OracleDbType.Int32).Value = Convert.ToInt32(Eid);
                oraclecmd.Parameters.Add("p_loggedinUserId", OracleDbType.Int32).Value = Convert.ToInt32(EloggedinUserId);
                oraclecmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet dt = ClsOracleDataBase.GetDataSet("DeleteVENDORBeneficiaryById", oraclecmd);
                // If the procedure returns no table or no row, the indexing throws; the exception
                // is logged and rethrown rather than returning an empty result.
                result = Convert.ToString(dt.Tables[0].Rows[0][0]);
                return result;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterOrclBAL", "DeleteBeneficiaryMasterById", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Returns exactly two entries when the procedure yields tables: index 0 holds the creator
        /// name and CreatedDate, and index 1 holds the last updater name and UpdatedDate. Each
        /// entry falls back to an all-null placeholder when its table is empty, so callers can
        /// always read both positions.
        /// </summary>
        public List<VendorBeneficiaryCreatedUpdated> GetCreatedNUpdatedVendorBeneficiaryMaster(string BeneficiaryId)
        {
            try
            {
                DataSet dt = new DataSet();
                List<VendorBeneficiaryCreatedUpdated> lstckerUpdated = new List<VendorBeneficiaryCreatedUpdated>();
                string decryptBeneficiaryId = "";
                try
                {
                    // AES decryption is tried first and, if it yields an empty string, the other
                    // Decrypt routine is tried on the same input. Any exception from either is
                    // swallowed, leaving the ID empty.
                    decryptBeneficiaryId = decrypt.DecryptStringAES(BeneficiaryId);
                    if (decryptBeneficiaryId == "")
                    {
                        decryptBeneficiaryId = decrypt.Decrypt(BeneficiaryId);
                    }
                }
                catch
                {

                }
                OracleCommand oraclecmd = new OracleCommand();

                // An ID left empty by the block above fails here with FormatException; the outer
                // catch logs it and rethrows with "throw;", which keeps the original stack trace.
                oraclecmd.Parameters.Add("p_BeneficiaryId", OracleDbType.Int32).Value = Convert.ToInt32(decryptBeneficiaryId);
                oraclecmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // The second cursor produces the second table read below for the updater.
                oraclecmd.Parameters.Add("p_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                dt = ClsOracleDataBase.GetDataSet("GETCREATEDNUPDATEDVENDORBENEFICIARYMASTER", oraclecmd);
                // If no tables come back at all, the list is returned empty, not with
                // placeholders.
                if (dt.Tables.Count > 0)
                {
                    if (dt.Tables[0].Rows.Count > 0)
                    {
                        // First and last names are stored encrypted and are decoded with Decrypt
                        // (not DecryptStringAES), then joined with a single space character.
                        lstckerUpdated.Add(new VendorBeneficiaryCreatedUpdated()
                        {
                            UserName = decrypt.Decrypt(dt.Tables[0].Rows[0]["FirstName"].ToString()) + ' ' + decrypt.Decrypt(dt.Tables[0].Rows[0]["LastName"].ToString()),
                            CreatedDate = dt.Tables[0].Rows[0]["CreatedDate"].ToString()
                        });
                    }
                    else
                    {
                        lstckerUpdated.Add(new VendorBeneficiaryCreatedUpdated()
                        {
                            UserName = null,
                            CreatedDate = null,
                        });
                    }

                    // Tables[1] is indexed whenever Tables[0] exists, so a result with only one
                    // table throws here and is logged and rethrown.
                    if (dt.Tables[1].Rows.Count > 0)
                    {
                        lstckerUpdated.Add(new VendorBeneficiaryCreatedUpdated()
                        {
                            UserName = decrypt.Decrypt(dt.Tables[1].Rows[0]["FirstName"].ToString()) + ' ' + decrypt.Decrypt(dt.Tables[1].Rows[0]["LastName"].ToString()),
                            UpdatedDate = dt.Tables[1].Rows[0]["UpdatedDate"].ToString()
                        });
                    }
                    else
                    {
                        lstckerUpdated.Add(new VendorBeneficiaryCreatedUpdated()
                        {
                            UserName = null,
                            UpdatedDate = null,
                        });
                    }
                }

                // When tables exist, the list has the creator entry first and the updater entry
                // second.
                return lstckerUpdated;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiOrclBAL", "GetCreatedNUpdatedBeneficiaryMaster", ex);
                throw;
            }
        }

        /// <summary>
        /// Inserts or updates through UDPInsertUpdateVENDORBeneficiaryMaster and returns the same
        /// model with msg and an encrypted BeneficiaryId taken from the procedure's result row.
        /// Most fields are bound as received without decryption, so the caller must pass plain
        /// values for them.
        /// </summary>
        public VendorBeneficiaryMaster SaveVendorBeneficiaryMasterDetails(VendorBeneficiaryMaster objuser)
        {
            clsEncr decrypt = new clsEncr();
            try
            {
                OracleCommand oraclecmd = new OracleCommand();

                // BeneficiaryId and CustomerId are not decrypted in this method; a non-numeric
                // CustomerId throws FormatException, which the catch below logs and absorbs.
                oraclecmd.Parameters.Add("p_BeneficiaryId", OracleDbType.Int32).Value = objuser.BeneficiaryId;
                oraclecmd.Parameters.Add("p_CustomerName", OracleDbType.Varchar2).Value = objuser.CustomerName;
                oraclecmd.Parameters.Add("p_CustomerId", OracleDbType.Int32).Value = Convert.ToInt32(objuser.CustomerId);
                oraclecmd.Parameters.Add("p_BeneficiaryTitle", OracleDbType.Varchar2).Value = objuser.BeneficiaryTitle;
                oraclecmd.Parameters.Add("p_BeneficiaryName", OracleDbType.Varchar2).Value = objuser.BeneficiaryName;
                oraclecmd.Parameters.Add("p_Gender", OracleDbType.Varchar2).Value = objuser.Gender;
                oraclecmd.Parameters.Add("p_BirthDate", OracleDbType.Varchar2).Value = objuser.BirthDate;
                oraclecmd.Parameters.Add("p_MobileNumber", OracleDbType.Varchar2).Value = objuser.MobileNumber;
                oraclecmd.Parameters.Add("p_Email", OracleDbType.Varchar2).Value = objuser.Email;
                oraclecmd.Parameters.Add("p_BankName", OracleDbType.Varchar2).Value = objuser.BankName;
                oraclecmd.Parameters.Add("p_IFSCCode", OracleDbType.Varchar2).Value = objuser.IFSCCode;
                oraclecmd.Parameters.Add("p_BankAccountNumber", OracleDbType.Varchar2).Value = objuser.BankAccountNumber;
                oraclecmd.Parameters.Add("p_AadharNumber", OracleDbType.Varchar2).Value = objuser.AadharNumber;
                oraclecmd.Parameters.Add("p_StateLGDCode", OracleDbType.Varchar2).Value = objuser.StateLGDCode;
                oraclecmd.Parameters.Add("p_DistrictLGDCode", OracleDbType.Varchar2).Value = objuser.DistrictLGDCode;
                oraclecmd.Parameters.Add("p_BlockLGDCode", OracleDbType.Varchar2).Value = objuser.BlockLGDCode;
                oraclecmd.Parameters.Add("p_PanchayatLGDCode", OracleDbType.Varchar2).Value = objuser.PanchayatLGDCode;
                oraclecmd.Parameters.Add("p_PinCode", OracleDbType.Varchar2).Value = objuser.PinCode;
                oraclecmd.Parameters.Add("p_Address", OracleDbType.Varchar2).Value = objuser.Address;
                oraclecmd.Parameters.Add("p_AffidavitfileName", OracleDbType.Varchar2).Value = objuser.AffidavitfileName;
                oraclecmd.Parameters.Add("p_AffidavitfilePath", OracleDbType.Varchar2).Value = objuser.AffidavitfilePath;
                // The text "null" anywhere in IsActive is replaced with "2", so "null" becomes
                // "2". A null IsActive throws NullReferenceException, which ends up in the catch
                // below.
                oraclecmd.Parameters.Add("p_IsActive", OracleDbType.Varchar2).Value = objuser.IsActive.Replace("null", "2");
                // A missing creator or updater is recorded as user 1; otherwise the encrypted
                // value is decrypted and must parse as an integer.
                oraclecmd.Parameters.Add("p_CreatedBy", OracleDbType.Int32).Value = objuser.CreatedBy == null ? 1 : Convert.ToInt32(decrypt.DecryptStringAES(objuser.CreatedBy));
                oraclecmd.Parameters.Add("p_UpdateBy", OracleDbType.Int32).Value = objuser.UpdatedBy == null ? 1 : Convert.ToInt32(decrypt.DecryptStringAES(objuser.UpdatedBy));
                // loggedInUser has no null default, so it must always be supplied encrypted.
                oraclecmd.Parameters.Add("p_loggedInUser", OracleDbType.Int32).Value = Convert.ToInt32(decrypt.DecryptStringAES(objuser.loggedInUser));
                // A review status of 0 (the int default when the client omits it) is sent as 1;
                // any other value is passed through.
                oraclecmd.Parameters.Add("p_reviewStatus", OracleDbType.Int32).Value = objuser.reviewStatus == 0 ? 1 : objuser.reviewStatus;
                oraclecmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;


                // The v_cursor output declared above carries the single result row read next.
                DataSet dtResult = ClsOracleDataBase.GetDataSet("UDPInsertUpdateVENDORBeneficiaryMaster", oraclecmd);
                // The first row must have Message and BeneficiaryId columns; the ID is
                // re-encrypted so callers receive it in the same form as every other read.
                objuser.msg = dtResult.Tables[0].Rows[0]["Message"].ToString();
                objuser.BeneficiaryId = decrypt.EncryptStringAES(dtResult.Tables[0].Rows[0]["BeneficiaryId"].ToString());
                return objuser;
            }
            catch (Exception ex)
            {
                // Unlike most methods here, failures are logged and swallowed, returning the model
                // as it stands at the point of failure, so callers must judge success from msg and
                // BeneficiaryId.
                CommanCls.logerrors("BeneficiaryMasterApiOrclBAL", "SaveBeneficiaryMasterDetails", ex);
                return objuser;
            }
        }
        /// <summary>
        /// Duplicate lookup by plain account number, customer ID and IFSC code; returns the first
        /// matching BENEFICIARYID or 0 when none exists. There is no try/catch, so database or
        /// parse errors reach the caller without being logged.
        /// </summary>
        public int IFBENEFICIARYEXISTS(string BankAccountNumber, int CustomerId, string IFSCCode)
        {
            int result = 0;
            OracleCommand oraclecmd = new OracleCommand();
            oraclecmd.Parameters.Add("v_BenAccountNumber", OracleDbType.NVarchar2).Value = BankAccountNumber;
            oraclecmd.Parameters.Add("v_CustomerId", OracleDbType.Int32).Value = CustomerId;
            oraclecmd.Parameters.Add("v_IFSCCODE", OracleDbType.NVarchar2).Value = IFSCCode;
            oraclecmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            DataTable dt = ClsOracleDataBase.GetDataTable("IFBeneficiaryEXISTS", oraclecmd, "");
            if (dt.Rows.Count > 0)
            {
                // Only the first row is used if several beneficiaries match.
                result = Convert.ToInt32(dt.Rows[0]["BENEFICIARYID"].ToString());
            }
            return result;
        }
        /// <summary>
        /// Decrypts the account number and returns an accountDetails whose only populated field is
        /// accountIfsc from the first row of GetBenefAccoundDetails; with no rows, a new object
        /// with accountIfsc unset is returned.
        /// </summary>
        public accountDetails fnGetAccountDetails(string accountNumber)
        {
            clsEncr decrypt = new clsEncr();
            // This decryption runs before the try block, so a failure here is not logged by the
            // catch below.
            accountNumber = decrypt.DecryptStringAES(accountNumber);

            try
            {
                DataTable dt;
                OracleCommand oraclecmd = new OracleCommand();
                oraclecmd.Parameters.Add("v_accountNumber", OracleDbType.Varchar2).Value = accountNumber;
                oraclecmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GetBenefAccoundDetails", oraclecmd, "");
                accountDetails accdetails = new accountDetails();
                if (dt.Rows.Count > 0)
                {
                    accdetails.accountIfsc = dt.Rows[0]["IFSC_CODE"].ToString();
                }
                return accdetails;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterOrclBAL", "fnGetAccountDetails", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Queues an SMS for each recipient row returned by GetBeneficiaryDetailesForMailSMS. The
        /// word "Beneficiary" is first removed from the status text so the message does not repeat
        /// it: "Vendor Beneficiary details Approved Successfully" becomes "Vendor  details Approved
        /// Successfully", with a double space.
        /// </summary>
        public void sendVendorBeneficiaryEmail(string BeneficiaryId, string MsgOne)
        {
            try
            {
                MsgOne = MsgOne.Replace("Beneficiary", "");
                DataTable dtResult = new DataTable();
                OracleCommand oraclecmd = new OracleCommand();
                // The ID is bound as received, without decryption, so the caller must pass the
                // plain numeric value.
                oraclecmd.Parameters.Add("v_BeneficiaryId", OracleDbType.Int32).Value = BeneficiaryId;
                oraclecmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dtResult = ClsOracleDataBase.GetDataTable("GetBeneficiaryDetailesForMailSMS", oraclecmd, "");
                foreach (DataRow dr in dtResult.Rows)
                {
                    // The message reads "Beneficiary <name>,<status text> by <actor> On <time>, "
                    // followed by a fixed signature, with no space after the first comma.
                    string msg = "Beneficiary " + dr["BENEFICIARYNAME"].ToString() + "," + MsgOne + " by " + dr["BYNAME"].ToString() + " On " + dr["BYTIME"].ToString() + ", NORTHWIND FINANCE.";
                    OracleCommand SMSMsgCmd = new OracleCommand();
                    SMSMsgCmd.Parameters.Add("v_Msg", OracleDbType.Varchar2).Value = msg;
                    SMSMsgCmd.Parameters.Add("v_Status", OracleDbType.Varchar2).Value = "I";
                    // The country code 91 is prefixed to the stored number, so a 10-digit mobile
                    // number is queued as 12 digits.
                    SMSMsgCmd.Parameters.Add("v_MobileNumber", OracleDbType.Varchar2).Value = "91" + dr["TOMOBILENUMBER"].ToString();
                    // One INSERTSMSMSG call is made per recipient row with status "I"; the
                    // returned table is not used.
                    DataTable dt1 = ClsOracleDataBase.GetDataTable("INSERTSMSMSG", SMSMsgCmd, "");

                    StringBuilder sb = new StringBuilder();
                    sb.Append("Dear Sir / Ma'am, <br /><br />" + "Beneficiary " + dr["BENEFICIARYNAME"].ToString() + ", " + MsgOne + " by " + dr["BYNAME"].ToString() + " On " + dr["BYTIME"].ToString() + ".");
                    sb.Append("<br /><br />Currnet status : " + dr["STATUS"].ToString() + "<br /><br />Thanks,<br />Fabrikam - Utilities Support Team, NORTHWIND FINANCE.<br /><br /><br />This is a system generated mail. Please do not reply this mail.<br /><br /><br />");
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiOrclBAL", "sendBeneficiaryEmail", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Returns every state with its ID and LGD code parsed as integers; a non-numeric value in
        /// either column throws, and the error is logged and rethrown.
        /// </summary>
        public List<VendorBeneficiaryStatelist> GetStateCodeList()
        {
            try
            {
                DataTable dtResult;
                List<VendorBeneficiaryStatelist> listState = new List<VendorBeneficiaryStatelist>();
                OracleCommand oraclecmd = new OracleCommand();
                oraclecmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dtResult = ClsOracleDataBase.GetDataTable("GetStateCodeList", oraclecmd, "");

                foreach (DataRow dr in dtResult.Rows)
                {
                    VendorBeneficiaryStatelist stateObj = new VendorBeneficiaryStatelist();
                    stateObj.statelgdcodeid = Convert.ToInt32(dr["statelgdcodeid"].ToString());
                    stateObj.statename = dr["statename"].ToString();
                    stateObj.statelgdcode = Convert.ToInt32(dr["statelgdcode"].ToString());
                    listState.Add(stateObj);
                }
                return listState;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiOrclBAL", "GetStateCodeList", ex);
                throw ex;
            }
        }
        /// <summary>
        /// The state code must parse as an integer before the query; district codes are kept as
        /// strings, and GetXmlPath compares them as strings.
        /// </summary>
        public List<VendorBeneficiaryDistrictlist> GetDistrictCodeList(string statelgdcode)
        {
            try
            {
                DataTable dtResult;
                List<VendorBeneficiaryDistrictlist> listDistrict = new List<VendorBeneficiaryDistrictlist>();
                OracleCommand oraclecmd = new OracleCommand();
                oraclecmd.Parameters.Add("v_statelgdcode", OracleDbType.Int32).Value = Convert.ToInt32(statelgdcode);
                oraclecmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dtResult = ClsOracleDataBase.GetDataTable("GetDistrictCodeList", oraclecmd, "");

                foreach (DataRow dr in dtResult.Rows)
                {
                    VendorBeneficiaryDistrictlist districtObj = new VendorBeneficiaryDistrictlist();
                    districtObj.districtlgdcodeid = Convert.ToInt32(dr["districtlgdcodeid"].ToString());
                    districtObj.districtname = dr["districtname"].ToString();
                    districtObj.districtlgdcode = dr["districtlgdcode"].ToString();
                    listDistrict.Add(districtObj);
                }
                return listDistrict;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiOrclBAL", "GetDistrictCodeList", ex);
                throw ex;
            }
        }
        /// <summary>
        /// The district code is passed as text and each block's code is kept as text; only the ID
        /// column is parsed as an integer.
        /// </summary>
        public List<VendorBeneficiaryBlocklist> GetBlockCodeList(string DistLGD)
        {
            try
            {
                DataTable dtResult;
                List<VendorBeneficiaryBlocklist> listBlock = new List<VendorBeneficiaryBlocklist>();
                OracleCommand oraclecmd = new OracleCommand();
                oraclecmd.Parameters.Add("v_DistLGD", OracleDbType.Varchar2).Value = DistLGD;
                oraclecmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dtResult = ClsOracleDataBase.GetDataTable("GetBlockCodeList", oraclecmd, "");

                foreach (DataRow dr in dtResult.Rows)
                {
                    VendorBeneficiaryBlocklist blockObj = new VendorBeneficiaryBlocklist();
                    blockObj.blocklgdcodeid = Convert.ToInt32(dr["blocklgdcodeid"].ToString());
                    blockObj.blockname = dr["blockname"].ToString();
                    blockObj.blocklgdcode = dr["blocklgdcode"].ToString();
                    listBlock.Add(blockObj);
                }
                return listBlock;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiOrclBAL", "GetBlockCodeList", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Lists panchayats for a block code passed as text, with the ID parsed as an integer and
        /// name and code kept as text.
        /// </summary>
        public List<VendorBeneficiaryPanchayatList> GetPanchayatCodeList(string BlockLGD)
        {
            try
            {
                DataTable dtResult;
                List<VendorBeneficiaryPanchayatList> listPanchayat = new List<VendorBeneficiaryPanchayatList>();
                OracleCommand oraclecmd = new OracleCommand();
                oraclecmd.Parameters.Add("p_BlockLGD", OracleDbType.Varchar2).Value = BlockLGD;
                dtResult = ClsOracleDataBase.GetDataTable("GetPanchayatCodeList", oraclecmd, "");

                foreach (DataRow dr in dtResult.Rows)
                {
                    VendorBeneficiaryPanchayatList panchayatObj = new VendorBeneficiaryPanchayatList();
                    panchayatObj.panchayatLGDCodeid = Convert.ToInt32(dr["PANCHAYATLGDCODEID"].ToString());
                    panchayatObj.panchayatName = dr["PANCHAYATNAME"].ToString();
                    panchayatObj.panchayatLGDCode = dr["PANCHAYATLGDCODE"].ToString();
                    listPanchayat.Add(panchayatObj);
                }
                return listPanchayat;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiOrclBAL", "GetPanchayatCodeList", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Returns the customers available to the decrypted user for the "Beneficiary" module, each
        /// with an encrypted key and a plain name; GetXmlPath matches uploaded customer names
        /// against this list.
        /// </summary>
        public List<VendorBeneficiaryMasterCustomerList> GetCustomerListForBenef(string userId)
        {
            List<VendorBeneficiaryMasterCustomerList> lstCust = new List<VendorBeneficiaryMasterCustomerList>();
            try
            {
                DataTable dtResult;
                clsEncr decrypt = new clsEncr();
                userId = decrypt.DecryptStringAES(userId);
                OracleCommand oraclecmd = new OracleCommand();
                oraclecmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(userId);
                // The module name is fixed, so this list always reflects the user's beneficiary
                // customers.
                oraclecmd.Parameters.Add("v_moduleName", OracleDbType.Varchar2).Value = "Beneficiary";
                oraclecmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dtResult = ClsOracleDataBase.GetDataTable("GetCustomerListForBenef", oraclecmd, "");
                foreach (DataRow dr in dtResult.Rows)
                {
                    VendorBeneficiaryMasterCustomerList objCust = new VendorBeneficiaryMasterCustomerList();
                    objCust.CustPkId = dr["CUSTPKID"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["CUSTPKID"].ToString());
                    objCust.Customername = dr["CUSTOMERNAME"].ToString();
                    lstCust.Add(objCust);
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterApiOrclBAL", "GetCustomerListForBenef", ex);
                throw ex;
            }
            return lstCust;
        }
        /// <summary>
        /// Validates the header row, lets GetXmlPath check each row and build XML, and only when
        /// every row passes sends the XML to UDPUploadBeneficiary. It returns a message that starts
        /// with a colour tag ("Red,@", "Orange,@" or "Green,@"), followed by the summary and the
        /// per-row errors collected by GetXmlPath.
        /// </summary>
        public string UploadBeneficiaryFromService(List<VendorUploadBeneficiaryMaster> uploadBenef, string headerColumns, string UserId, string FileName, int importId)
        {
            // The name is split on '.', and only pieces 0 and 1 are used. "vendors.xlsx" with
            // importId 7 becomes "vendors_<ddMMyyyyhhmmssfff>_7.xlsx", while "a.b.xlsx" becomes
            // "a_<stamp>_7.b". A name with no dot throws IndexOutOfRangeException here, outside
            // the try, so it is not logged.
            string[] filename = FileName.Split(Convert.ToChar("."));
            FileName = filename[0] + "_" + DateTime.Now.ToString("ddMMyyyyhhmmssfff") + "_" + importId + "." + filename[1];
            string returnResult = string.Empty;
            StringBuilder returnMsg = new StringBuilder();
            try
            {
                // Stays true only while every supplied header is one of the fifteen names below.
                bool checkLogic = true;
                List<string> Columns = new List<string>();
                Columns.Add("Customer Name");
                Columns.Add("Beneficiary Title");
                Columns.Add("Beneficiary Name");
                Columns.Add("Gender");
                Columns.Add("Birth Date");
                Columns.Add("Email Address");
                Columns.Add("Bank Name");
                Columns.Add("IFSC Code");
                Columns.Add("Bank Account Number");
                Columns.Add("Aadhaar Number");
                Columns.Add("Mobile Number");
                Columns.Add("State Code");
                Columns.Add("District Code");
                Columns.Add("Address");
                Columns.Add("Pin Code");
                StringBuilder str = new StringBuilder();
                // The header string is split on commas and each name must match a listed column
                // exactly, including case and spaces; every unknown name is collected into str for
                // the error message.
                string[] headerList = headerColumns.Split(',');
                foreach (string item in headerList)
                {
                    if (Columns.Contains(item) == false)
                    {
                        checkLogic = false;
                        str.Append(item + ", ");
                    }
                }

                if (checkLogic)
                {
                    // GetXmlPath appends the per-row errors to returnMsg, may write an error file,
                    // and increases rowCount for each accepted row.
                    string xmlPath = GetXmlPath(uploadBenef, headerColumns, ref returnMsg, FileName, UserId, importId);
                    if (xmlPath.Length > 0)
                    {
                        // The upload runs only when the accepted count equals the input count.
                        // Example: 10 rows with one rejected gives rowCount 9 on a fresh instance,
                        // so nothing is sent and msg becomes "0".
                        if (uploadBenef.Count() == rowCount)
                        {
                            OracleCommand oraclecmd = new OracleCommand();
                            oraclecmd.Parameters.Add("v_UploadBeneficiaryXml", OracleDbType.Clob).Value = xmlPath;
                            // UserId is parsed directly here, unlike the encrypted IDs other
                            // methods receive, so the caller passes it in plain form.
                            oraclecmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                            oraclecmd.Parameters.Add("v_Cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                            DataTable dt = ClsOracleDataBase.GetDataTable("UDPUploadBeneficiary", oraclecmd, "uploadBeneficiary");
                            // The procedure's Message is expected to be the number of imported
                            // rows as text, because it is compared numerically below.
                            msg = Convert.ToString(dt.Rows[0]["Message"]);
                            ImportOracBAL obj = new ImportOracBAL();
                            // Records the import under the timestamped file name with a blank
                            // error-file path and the input row count.
                            obj.UpdateImportData(FileName, UserId, " ", uploadBenef.Count(), importId, ClsOracleDataBase.getConnection(), null);
                        }
                        else
                        {
                            msg = "0";
                        }
                        // The summary compares msg with the row count. With 10 rows, "0" gives a
                        // red summary, "10" gives "Records 10 / 10 imported" in green, and "7"
                        // gives orange. A non-numeric msg throws FormatException in the comparison
                        // and is logged and rethrown.
                        if (msg == "0")
                        {
                            returnResult = "Records " + msg + " / " + uploadBenef.Count.ToString() + " imported, Please see below details for Failed records";
                            // Inserting at index 0 places the colour tag and summary before the
                            // row errors that GetXmlPath already appended.
                            returnMsg.Insert(0, "Red,@" + returnResult + ",<br/> <b>Import Summary</b> <br/> ");
                        }
                        else if (Convert.ToInt32(msg) == uploadBenef.Count)
                        {
                            returnResult = "Records " + msg + " / " + uploadBenef.Count.ToString() + " imported";
                            returnMsg.Insert(0, "Green,@" + returnResult + ",<br/>");
                        }
                        else
                        {
                            returnResult = "Records " + msg + " / " + uploadBenef.Count.ToString() + " imported, Please see below details for Failed records";
                            returnMsg.Insert(0, "Orange,@" + returnResult + ",<br/> <b>Import Summary</b> <br/>");
                        }
                    }
                    else
                    {
                        msg = "File not found";
                        returnMsg.Insert(0, msg + "<br/>");
                    }
                }
                else
                {
                    // str keeps a trailing ", " after each bad name, so two unknown headers appear
                    // as "X, Y,  Column does not belong to the table".
                    returnMsg.Insert(0, "Red,@" + str.ToString() + " Column does not belong to the table ,<br/>");
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterOrclBAL", "UploadBeneficiaryFromService", ex);
                throw ex;
            }
            return returnMsg.ToString();
        }
        /// <summary>
        /// Checks every uploaded row against length, format and lookup rules, appending
        /// "&lt;row&gt; &lt;message&gt;" lines to returnResult, and wraps each accepted row as a
        /// Rows element inside UploadBeneficiary. When errors occur and ImportId is positive, they
        /// are also written to a text file and recorded on the import.
        /// </summary>
        public string GetXmlPath(List<VendorUploadBeneficiaryMaster> Benef, string headerColumns, ref StringBuilder returnResult, string fileName, string UserId, int ImportId)
        {
            // The first item is reported as row 2, and the counter advances for every item whether
            // or not it passes.
            int checkRow = 2;
            StringBuilder xmlPath = new StringBuilder();
            OracleCommand oraclecmd = new OracleCommand();
            oraclecmd.Parameters.Add("p_Userid", OracleDbType.Int32).Value = UserId;
            List<VendorBeneficiaryMasterCustomerList> lstCust = new List<VendorBeneficiaryMasterCustomerList>();
            List<VendorBeneficiaryStatelist> listState = new List<VendorBeneficiaryStatelist>();
            List<VendorBeneficiaryDistrictlist> listDistrict = new List<VendorBeneficiaryDistrictlist>();
            List<VendorBeneficiaryBlocklist> listBlock = new List<VendorBeneficiaryBlocklist>();
            List<VendorBeneficiaryPanchayatList> listPanchayat = new List<VendorBeneficiaryPanchayatList>();
            CustomerMasterOrclBAL customerMasterOrclBAL = new CustomerMasterOrclBAL();
            clsEncr encr = new clsEncr();
            // The user ID is encrypted here because GetCustomerListForBenef decrypts its argument;
            // the customer list is fetched once and reused for every row.
            lstCust = GetCustomerListForBenef(encr.EncryptStringAES(UserId));
            try
            {
                xmlPath.Append("<UploadBeneficiary>");
                foreach (var item in Benef)
                {
                    bool recNotFound = false;
                    // Fields are HTML-encoded before both validation and XML assembly, so &, < and
                    // > cannot break the markup built below. It also means length limits and the
                    // customer-name match apply to the encoded text: "A&B" becomes "A&amp;B", 7
                    // characters.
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
                    // The state list is fetched again for each row that has a state code, and the
                    // district list is fetched for that row's own state code.
                    if (!string.IsNullOrEmpty(item.StateLGDCode))
                    {
                        listState = GetStateCodeList();
                    }
                    if (!string.IsNullOrEmpty(item.DistrictLGDCode))
                    {
                        // GetDistrictCodeList parses the state code as an integer, so a
                        // non-numeric state code in any row that also has a district code throws
                        // before validation, aborting the whole upload with a logged exception.
                        listDistrict = GetDistrictCodeList(item.StateLGDCode);
                    }
                    // Checks continue after a failure, so one row can add several error lines;
                    // recNotFound marks the row as rejected.
                    if (string.IsNullOrEmpty(item.CustomerName))
                    {
                        returnResult.Append(checkRow.ToString() + " Customer Name is required. \r\n");
                        recNotFound = true;
                    }
                    else if (lstCust.Where(i => i.Customername == item.CustomerName).Count() == 0)
                    {
                        // The encoded name must equal a customer name from the user's list
                        // exactly, including case.
                        returnResult.Append(checkRow.ToString() + " Customer Name is Invalid. \r\n");
                        recNotFound = true;
                    }
                    else if (item.CustomerName.Length > 150)
                    {
                        returnResult.Append(checkRow.ToString() + " Customer Name should be less than 150 Character. \r\n");
                        recNotFound = true;
                    }
                    // Title is optional; when present it may have at most 10 characters.
                    if (!string.IsNullOrEmpty(item.BeneficiaryTitle))
                    {
                        if (item.BeneficiaryTitle.Length > 10)
                        {
                            returnResult.Append(checkRow.ToString() + "Vendor Beneficiary Title should be less than 10 Character. \r\n");
                            recNotFound = true;
                        }
                    }
                    if (string.IsNullOrEmpty(item.BeneficiaryName))
                    {
                        returnResult.Append(checkRow.ToString() + "Vendor Beneficiary Name is required. \r\n");
                        recNotFound = true;
                    }
                    else if (item.BeneficiaryName.Length > 100)
                    {
                        returnResult.Append(checkRow.ToString() + "Vendor Beneficiary Name should be less than 100 Character. \r\n");
                        recNotFound = true;
                    }
                    // Gender must be exactly "M" or "F", case-sensitive, so "m" is rejected.
                    if (string.IsNullOrEmpty(item.Gender))
                    {
                        returnResult.Append(checkRow.ToString() + " Gender is required. \r\n");
                        recNotFound = true;
                    }
                    else if (item.Gender.Length > 1)
                    {
                        returnResult.Append(checkRow.ToString() + " Gender should be less than 1 Character. \r\n");
                        recNotFound = true;
                    }
                    else if (!(new string[] { "M", "F" }).Contains(item.Gender))
                    {
                        returnResult.Append(checkRow.ToString() + "Gender should be in 'M' or 'F'. \r\n");
                        recNotFound = true;
                    }
                    // Birth date is optional; validity is decided by TryParseExact with dd-MM-yyyy
                    // under en-GB, so "05-11-1990" passes and "31-02-1990" or "1990-11-05" fail.
                    if (!string.IsNullOrEmpty(item.BirthDate))
                    {
                        Regex reg = new Regex(@"(((0|1)[0-9]|2[0-9]|3[0-1])-(0[1-9]|1[0-2])-((19|20)\d\d))$");
                        bool dateValid = reg.IsMatch(item.BirthDate.Trim());
                        DateTime dtVal;
                        dateValid = DateTime.TryParseExact(item.BirthDate, "dd-MM-yyyy", new CultureInfo("en-GB"), DateTimeStyles.None, out dtVal);
                        if (!dateValid)
                        {
                            recNotFound = true;
                            returnResult.Append(checkRow.ToString() + " Birth Date provided is not in the DD-MM-YYYY Format. \r\n");
                        }
                    }
                    // Email is optional; when present, it is checked for a 50-character maximum
                    // and for the case-insensitive pattern, and both errors can be reported for
                    // the same row.
                    if (!string.IsNullOrEmpty(item.Email))
                    {
                        string strRegex = @"^[a-z][a-z|0-9|]*([_][a-z|0-9]+)*([.][a-z|0-9]+([_][a-z|0-9]+)*)?@[a-z][a-z|0-9|]*\.([a-z][a-z|0-9]*(\.[a-z][a-z|0-9]*)?)$";
                        Match chkStrRegex = Regex.Match(item.Email, strRegex, RegexOptions.IgnoreCase);
                        if (item.Email.Length > 50)
                        {
                            returnResult.Append(checkRow.ToString() + " E-Mail should be less than 50 Character. \r\n");
                            recNotFound = true;
                        }
                        if (!chkStrRegex.Success)
                        {
                            returnResult.Append(checkRow.ToString() + " Provide valid email address. \r\n");
                            recNotFound = true;
                        }
                    }
                    if (string.IsNullOrEmpty(item.BankName))
                    {
                        returnResult.Append(checkRow.ToString() + " Bank Name is required. \r\n");
                        recNotFound = true;
                    }
                    else if (item.BankName.Length > 50)
                    {
                        returnResult.Append(checkRow.ToString() + " Bank Name should be less than 50 Character. \r\n");
                        recNotFound = true;
                    }
                    // The IFSC code must be exactly 11 characters; its content is not otherwise
                    // checked here.
                    if (string.IsNullOrEmpty(item.IFSCCode))
                    {
                        returnResult.Append(checkRow.ToString() + " Bank IFSC Code is required. \r\n");
                        recNotFound = true;
                    }
                    else if (item.IFSCCode.Length != 11)
                    {
                        returnResult.Append(checkRow.ToString() + " Bank IFSC Code should be 11 Character. \r\n");
                        recNotFound = true;
                    }
                    // The account number is required, may have at most 20 characters and must pass
                    // CommanCls.Numeric.
                    if (string.IsNullOrEmpty(item.BankAccountNumber))
                    {
                        returnResult.Append(checkRow.ToString() + " Bank Account Number is required. \r\n");
                        recNotFound = true;
                    }
                    else if (item.BankAccountNumber.Length > 20)
                    {
                        returnResult.Append(checkRow.ToString() + " Bank Account Number should be less than 20 Character. \r\n");
                        recNotFound = true;
                    }
                    else if (!CommanCls.Numeric(item.BankAccountNumber))
                    {
                        returnResult.Append(checkRow.ToString() + " Bank Account Number should be Numeric. \r\n");
                        recNotFound = true;
                    }
                    // The mobile number is required and must be exactly 10 characters that pass
                    // CommanCls.Numeric.
                    if (string.IsNullOrEmpty(item.MobileNumber))
                    {
                        returnResult.Append(checkRow.ToString() + " Mobile Number required. \r\n");
                        recNotFound = true;
                    }
                    else if (item.MobileNumber.Length != 10)
                    {
                        returnResult.Append(checkRow.ToString() + " Mobile Number length should be 10. \r\n");
                        recNotFound = true;
                    }
                    else if (!CommanCls.Numeric(item.MobileNumber))
                    {
                        returnResult.Append(checkRow.ToString() + " Mobile Number should be Numeric. \r\n");
                        recNotFound = true;
                    }
                    // The state code may have at most 3 characters and must equal, as an integer,
                    // a statelgdcode from the list fetched above.
                    if (string.IsNullOrEmpty(item.StateLGDCode))
                    {
                        returnResult.Append(checkRow.ToString() + " State Code is required. \r\n");
                        recNotFound = true;
                    }
                    else if (item.StateLGDCode.Length > 3)
                    {
                        returnResult.Append(checkRow.ToString() + " State code should be less than 3 Character. \r\n");
                        recNotFound = true;
                    }
                    else if (listState.Where(i => i.statelgdcode == Convert.ToInt32(item.StateLGDCode)).Count() == 0)
                    {
                        returnResult.Append(checkRow.ToString() + " State code is Invalid. \r\n");
                        recNotFound = true;
                    }
                    // The district code may have at most 5 characters and must match a district
                    // code of the row's state as a string, so "05" and "5" are different codes.
                    if (string.IsNullOrEmpty(item.DistrictLGDCode))
                    {
                        returnResult.Append(checkRow.ToString() + " Division Code is required. \r\n");
                        recNotFound = true;
                    }

                    else if (item.DistrictLGDCode.Length > 5)
                    {
                        returnResult.Append(checkRow.ToString() + " Division code should be less than 5 Character. \r\n");
                        recNotFound = true;
                    }
                    else if (listDistrict.Where(i => i.districtlgdcode == item.DistrictLGDCode).Count() == 0)
                    {
                        returnResult.Append(checkRow.ToString() + " Division code is Invalid. \r\n");
                        recNotFound = true;
                    }
                    // The pin code is optional; when given it must be exactly 6 numeric
                    // characters.
                    if (!string.IsNullOrEmpty(item.PinCode))
                    {
                        if (item.PinCode.Length != 6)
                        {
                            returnResult.Append(checkRow.ToString() + " Pin Code Code length should be 6. \r\n");
                            recNotFound = true;
                        }
                        else if (!CommanCls.Numeric(item.PinCode))
                        {
                            returnResult.Append(checkRow.ToString() + " Pin Code should be Numeric. \r\n");
                            recNotFound = true;
                        }
                    }
                    // For an accepted row, the customer ID comes from the first list entry with
                    // the same name, with its encrypted key decrypted and parsed; duplicate names
                    // resolve to the first match.
                    if (!recNotFound)
                    {
                        item.CustomerId = lstCust.Where(i => i.Customername == item.CustomerName).Select(i => Convert.ToInt32(encr.DecryptStringAES(i.CustPkId))).FirstOrDefault().ToString();

                        // Values are already HTML-encoded, so they are concatenated as XML text;
                        // the element names are the ones UDPUploadBeneficiary receives.
                        xmlPath.Append("<Rows> <CustomerId>" + item.CustomerId + "</CustomerId><CustomerName>" + item.CustomerName + "</CustomerName><BeneficiaryTitle>" + item.BeneficiaryTitle + "</BeneficiaryTitle><BeneficiaryName>" + item.BeneficiaryName + "</BeneficiaryName><Gender>" + item.Gender + "</Gender><BirthDate>" + item.BirthDate + "</BirthDate><Email>" + item.Email + "</Email><BankName>" + item.BankName + "</BankName><IFSCCode>" + item.IFSCCode + "</IFSCCode><BankAccountNumber>" + item.BankAccountNumber + "</BankAccountNumber><AadharNumber>" + item.AadharNumber + "</AadharNumber><MobileNumber>" + item.MobileNumber + "</MobileNumber><StateLGDCode>" + item.StateLGDCode + "</StateLGDCode><DistrictLGDCode>" + item.DistrictLGDCode + "</DistrictLGDCode><Address>" + item.Address + "</Address><PinCode>" + item.PinCode + "</PinCode></Rows>");
                        // This shared counter is what UploadBeneficiaryFromService compares with
                        // the number of input rows.
                        rowCount++;
                    }
                    // Advances for accepted and rejected rows alike, keeping reported numbers
                    // aligned with item positions.
                    checkRow++;
                }

                xmlPath.Append("</UploadBeneficiary>");
                var lstout = returnResult.ToString();
                // Any collected error text triggers the file step, but only when a positive import
                // ID links it to an import record.
                if (lstout != string.Empty)
                {
                    if (ImportId > 0)
                    {
                        int Totalco = Benef.Count();
                        // The ErrorFile setting is concatenated directly with the file name, so it
                        // must end with a path separator.
                        var vPath = System.Configuration.ConfigurationManager.AppSettings["ErrorFile"].ToString();
                        if (!Directory.Exists(vPath))
                        {
                            Directory.CreateDirectory(vPath);
                        }

                        // The incoming fileName already ends with "_<importId>.<ext>", so the
                        // error file is named like "vendors_<stamp>_7.xlsx_7.txt".
                        var fName = Path.GetFileName(fileName + "_" + ImportId + ".txt");
                        var fullPath = vPath + fName;
                        // File.CreateText overwrites any existing file with the same name.
                        StreamWriter sw = File.CreateText(fullPath);
                        sw.WriteLine("-------------------START-------------" + DateTime.Now.ToString());
                        sw.WriteLine(lstout);
                        sw.WriteLine("-------------------END-------------" + DateTime.Now.ToString());
                        sw.Close();

                        ImportOracBAL obj = new ImportOracBAL();
                        // Records the error-file path and the total row count against the import.
                        obj.UpdateImportData(fileName, UserId, fullPath, Totalco, ImportId, ClsOracleDataBase.getConnection(), null);
                    }

                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BeneficiaryMasterOrclBAL", "GetXmlPath", ex);
                throw ex;
            }
            // The result always contains at least the opening and closing UploadBeneficiary tags,
            // even when every row is rejected.
            return xmlPath.ToString();
        }


    }
}
