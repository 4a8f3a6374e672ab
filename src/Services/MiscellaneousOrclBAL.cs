/*
 * Serves an API's miscellaneous-file features by calling Oracle stored procedures. It records
 * imported files, manages per-customer field mappings for uploaded files, lists customers, schemes
 * and bills, and builds village-level payout reports. Most identifiers arrive AES-encrypted
 * through clsEncr and are decrypted before being bound as parameters. Keys that go back to callers
 * (customer, scheme and bill ids) are re-encrypted, so callers only handle encrypted keys. Each
 * method builds a fresh OracleCommand in the shared cmd field, hands it to ClsOracleDataBase, and
 * maps the rows into models or returns the table. Every catch block logs through
 * CommanCls.logerrors and then rethrows.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Web;

namespace LMSBankApi.Services
{
    public class MiscellaneousOrclBAL
    {
        /// <summary>
        /// Shared by every method: each call replaces it with a new OracleCommand before adding
        /// parameters, so parameters from an earlier call are not carried over to the next
        /// procedure.
        /// </summary>
        OracleCommand cmd;
        clsEncr encryptDecrypt = new clsEncr();

        /// <summary>
        /// Decrypts the file name and importer id, derives the original file name and full path,
        /// and calls INSERTMISCELLANEOUSDETAILS. It returns the new import id, or 0 when the
        /// decrypted name is empty, because the database is then never called.
        /// </summary>
        public int InsertMiscellaneousDetails(string fileName, string ImportedBy)
        {
            int currentId = 0;
            clsEncr Encrp = new clsEncr();
            string decryptedFile = Encrp.DecryptStringAES(fileName);
            string decryptedUserID = Encrp.DecryptStringAES(ImportedBy);
            // The decrypted name must contain at least one underscore; otherwise fileNameArr[1]
            // below throws IndexOutOfRangeException, which is logged and rethrown.
            string[] fileNameArr = decryptedFile.Split('_');
            // GetExtension keeps the leading dot, so for "report_7_x1.xlsx" this is ".xlsx".
            string fileExtension = System.IO.Path.GetExtension(decryptedFile);

            // The split and extension above have already run on an empty string without error;
            // only this check keeps an empty name from reaching the procedure.
            if (decryptedFile != "")
            {
                try
                {
                    // Keeps only the first two underscore-separated parts and re-attaches the
                    // extension. For example, "report_7_x1.xlsx" splits into
                    // ["report","7","x1.xlsx"] and gives "report_7.xlsx".
                    string origFileName = fileNameArr[0] + "_" + fileNameArr[1] + fileExtension;
                    // If the MiscellaneousFiles app setting is absent, the indexer returns null
                    // and ToString throws NullReferenceException.
                    string folderPath = ConfigurationManager.AppSettings["MiscellaneousFiles"].ToString();
                    // This is plain concatenation, so the configured folder must end with a path
                    // separator, or the separator is lost between folder and file name.
                    string filePath = folderPath + decryptedFile;
                    cmd = new OracleCommand();
                    cmd.Parameters.Add("v_FileName", OracleDbType.NVarchar2).Value = decryptedFile;
                    // The decrypted importer id must be numeric text; Convert.ToInt32 throws
                    // FormatException otherwise.
                    cmd.Parameters.Add("v_ImportedBy", OracleDbType.Int32).Value = Convert.ToInt32(decryptedUserID);
                    cmd.Parameters.Add("v_originalFileName", OracleDbType.NVarchar2).Value = origFileName;
                    cmd.Parameters.Add("v_folderpath", OracleDbType.NVarchar2).Value = filePath;
                    // If the command uses ODP.NET's default positional binding, this Add order,
                    // not the parameter names, decides which procedure argument each value
                    // reaches. The same holds for every method below.
                    cmd.Parameters.Add("v_ImportID", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    DataSet ds = ClsOracleDataBase.GetDataSet("INSERTMISCELLANEOUSDETAILS", cmd);
                    // Reads the id from the first row of the first table the procedure returns. An
                    // empty result throws before any value is returned.
                    currentId = Convert.ToInt32(ds.Tables[0].Rows[0]["currentId"]);
                }
                catch (Exception ex)
                {
                    // The same pattern appears in each method: the exception is logged with a
                    // class and method label, and the throw passes it on to the caller.
                    CommanCls.logerrors("MiscellaneousOrclBAL", "InsertMiscellaneousDetails", ex);
                    throw;
                }
            }
            return currentId;
        }

        /// <summary>
        /// Decrypts the user id and returns the GETMISCELLANEOUSDETAILS cursor as a raw DataTable,
        /// with no mapping into model objects.
        /// </summary>
        public DataTable GetMiscellaneousDetails(string userId)
        {
            DataTable dtMiscellaneous = new DataTable();
            clsEncr Encrp = new clsEncr();
            string DecryptUserId = Encrp.DecryptStringAES(userId);
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(DecryptUserId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dtMiscellaneous = ClsOracleDataBase.GetDataTable("GETMISCELLANEOUSDETAILS", cmd, "");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousOrclBAL", "GetMiscellaneousDetails", ex);
                throw;
            }
            return dtMiscellaneous;
        }

        /// <summary>
        /// Inserts one field-mapping row through INSERTDATAINFILEMAPPINGTBL. It writes the
        /// procedure's Message text into msg on the same object it was given and returns that
        /// instance.
        /// </summary>
        public filemapping InsertDataInFileMappingTbl(filemapping Filemapping)
        {
            try
            {
                DataTable dtbl = new DataTable();
                clsEncr Encrp = new clsEncr();
                cmd = new OracleCommand();
                // CustPkId is bound as received, with no decryption, unlike createdby two
                // parameters below.
                cmd.Parameters.Add("v_customerid", OracleDbType.Int32).Value = Filemapping.CustPkId;
                cmd.Parameters.Add("v_customername", OracleDbType.NVarchar2).Value = Filemapping.customername;
                cmd.Parameters.Add("v_fieldname", OracleDbType.NVarchar2).Value = Filemapping.fieldname;
                cmd.Parameters.Add("v_datatype", OracleDbType.NVarchar2).Value = Filemapping.datatype;
                cmd.Parameters.Add("v_mappedfieldname", OracleDbType.NVarchar2).Value = Filemapping.mappedfieldname;
                cmd.Parameters.Add("v_mandatoryornot", OracleDbType.NVarchar2).Value = Filemapping.mandatoryornot;
                cmd.Parameters.Add("v_length", OracleDbType.NVarchar2).Value = Filemapping.length;
                // Convert.ToInt32 on a bool yields 1 for true and 0 for false, the same encoding
                // that UpdateDataInFileMapping builds with a conditional.
                cmd.Parameters.Add("v_duplicatecheck", OracleDbType.Int32).Value = Convert.ToInt32(Filemapping.duplicatecheck);
                // The decrypted creator id is bound as a string to an Int32 parameter, so it must
                // hold numeric text.
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Encrp.DecryptStringAES(Filemapping.createdby);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dtbl = ClsOracleDataBase.GetDataTable("INSERTDATAINFILEMAPPINGTBL", cmd, "");
                // Only the first row's Message column is read; an empty result throws
                // IndexOutOfRangeException, which is logged and rethrown.
                Filemapping.msg = dtbl.Rows[0]["Message"].ToString();
                return Filemapping;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousOrclBAL", "InsertDataInFileMappingTbl", ex);
                throw;
            }
        }
        /// <summary>
        /// Returns one uploadfileColumns entry per FIELDNAME row from GetColumnForExcel, in the
        /// order the procedure returns them. Both user and customer ids arrive encrypted.
        /// </summary>
        public List<uploadfileColumns> GenerateExcelFormat(string userid,string CustId)
        {
            try
            {
                DataTable dtbl = new DataTable();
                clsEncr Encrp = new clsEncr();
                List<uploadfileColumns> Columns = new List<uploadfileColumns>();
                userid = Encrp.DecryptStringAES(userid);
                CustId = Encrp.DecryptStringAES(CustId);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_Userid", OracleDbType.Int32).Value = Convert.ToInt32(userid);
                // Unlike userid, the decrypted customer id is bound as a string to the Int32
                // parameter rather than being converted first.
                cmd.Parameters.Add("v_custId", OracleDbType.Int32).Value = CustId;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dtbl = ClsOracleDataBase.GetDataTable("GetColumnForExcel", cmd, "");
                // A cursor with no rows gives an empty list rather than an error.
                foreach (DataRow row in dtbl.Rows)
                {
                    uploadfileColumns obj = new uploadfileColumns();
                    obj.columnName = row["FIELDNAME"].ToString();
                    Columns.Add(obj);
                }
                return Columns;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousOrclBAL", "GenerateExcelFormat", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Lists customers for the mapping screens. Each CUSTPKID is encrypted before being
        /// returned, so it can be sent back to the methods here that decrypt ids.
        /// </summary>
        public List<CustomerList> GetCustomerListForFileMapping(string UserId)
        {
            DataTable dtbl;
            clsEncr Encrp = new clsEncr();
            UserId = Encrp.DecryptStringAES(UserId);
            List<CustomerList> CustomerList = new List<CustomerList>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dtbl = ClsOracleDataBase.GetDataTable("GetCustomerListForFileMapping", cmd, "");
                foreach (DataRow row in dtbl.Rows)
                {
                    CustomerList obj = new CustomerList();
                    // A null database value turns into an empty string through ToString, and an
                    // empty id is returned as an empty string instead of being encrypted.
                    obj.CustPkId = row["CUSTPKID"].ToString()== "" ?"": Encrp.EncryptStringAES(row["CUSTPKID"].ToString());
                    obj.Customername = row["CUSTOMERNAME"].ToString();
                    CustomerList.Add(obj);
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousOrclBAL", "GetCustomerListForFileMapping", ex);
                throw;
            }
            return CustomerList;
        }

        /// <summary>
        /// Decrypts the data-type name and returns the column names and data types that
        /// GETMAPPEDFIELDNAMES lists for it.
        /// </summary>
        public List<mappedfields> GetMappedFieldNames(string datatype)
        {
            DataTable dtbl;
            clsEncr Encrp = new clsEncr();
            datatype = Encrp.DecryptStringAES(datatype);
            List<mappedfields> mappedfieldslst = new List<mappedfields>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_datatype", OracleDbType.NVarchar2).Value = datatype;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dtbl = ClsOracleDataBase.GetDataTable("GETMAPPEDFIELDNAMES", cmd, "");
                foreach (DataRow row in dtbl.Rows)
                {
                    mappedfields obj = new mappedfields();
                    obj.columnname = row["columnname"].ToString();
                    obj.datatype = row["datatype"].ToString();
                    mappedfieldslst.Add(obj);
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousOrclBAL", "GetMappedFieldNames", ex);
                throw;
            }
            return mappedfieldslst;
        }

        /// <summary>
        /// Loads every mapping row that GETFILEMAPPINGDATA returns for the decrypted user id. Dates
        /// and the creator are kept as text, and the username column is filled in as well.
        /// </summary>
        public List<filemapping> GetFileMappingData(string UserId)
        {
            DataTable dtbl;
            clsEncr Encrp = new clsEncr();
            UserId = Encrp.DecryptStringAES(UserId);
            List<filemapping> CustomerList = new List<filemapping>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dtbl = ClsOracleDataBase.GetDataTable("GETFILEMAPPINGDATA", cmd, "");
                foreach (DataRow row in dtbl.Rows)
                {
                    filemapping obj = new filemapping();
                    // A null filemappingid or customerid becomes "" through ToString, and
                    // Convert.ToInt32("") throws FormatException, so both columns must hold
                    // numbers.
                    obj.filemappingid = Convert.ToInt32(row["filemappingid"].ToString());
                    obj.CustPkId = Convert.ToInt32(row["customerid"].ToString());
                    obj.customername = row["customername"].ToString();
                    obj.fieldname = row["fieldname"].ToString();
                    obj.datatype = row["datatype"].ToString();
                    obj.mappedfieldname = row["mappedfieldname"].ToString();
                    obj.mandatoryornot = row["mandatoryornot"].ToString();
                    obj.length = row["length"].ToString();
                    obj.createddate = row["createddate"].ToString();
                    obj.updateddate = row["updateddate"].ToString();
                    obj.createdby = row["createdby"].ToString();
                    obj.username = row["username"].ToString();
                    // Only the exact text "1" maps to true; "0", null and any other value map to
                    // false.
                    obj.duplicatecheck = row["duplicatecheck"].ToString()=="1"? true : false;
                    CustomerList.Add(obj);
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousOrclBAL", "GetCustomerListForFileMapping", ex);
                throw;
            }
            return CustomerList;
        }
        /// <summary>
        /// Decrypts a single file-mapping id and reads its rows through GetEditedFileMappingData.
        /// Unlike GetFileMappingData, it does not fill username.
        /// </summary>
        public List<filemapping> GetEditedFileMappingData(string filemappingid)
        {
            DataTable dtbl;
            clsEncr Encrp = new clsEncr();
            filemappingid = Encrp.DecryptStringAES(filemappingid);
            List<filemapping> CustomerList = new List<filemapping>();
            try
            {
                cmd = new OracleCommand();
                // The decrypted file-mapping id is the value bound here, under the parameter name
                // v_UserId.
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(filemappingid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dtbl = ClsOracleDataBase.GetDataTable("GetEditedFileMappingData", cmd, "");
                foreach (DataRow row in dtbl.Rows)
                {
                    filemapping obj = new filemapping();
                    obj.filemappingid = Convert.ToInt32(row["filemappingid"].ToString());
                    obj.CustPkId =Convert.ToInt32(row["customerid"].ToString());
                    obj.customername = row["customername"].ToString();
                    obj.fieldname = row["fieldname"].ToString();
                    obj.datatype = row["datatype"].ToString();
                    obj.mappedfieldname = row["mappedfieldname"].ToString();
                    obj.mandatoryornot = row["mandatoryornot"].ToString();
                    obj.length = row["length"].ToString();
                    obj.createddate = row["createddate"].ToString();
                    obj.updateddate = row["updateddate"].ToString();
                    obj.createdby = row["createdby"].ToString();
                    obj.duplicatecheck = row["duplicatecheck"].ToString() == "1" ? true : false;
                    CustomerList.Add(obj);
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousOrclBAL", "GetEditedFileMappingData", ex);
                throw;
            }
            return CustomerList;
        }
        /// <summary>
        /// Saves changes to one mapping row through UPDATEFILEMAPPINGDATA. The caller must set
        /// filemappingid, which picks the row, and an encrypted updatedby. The procedure's Message
        /// is written into msg on the object passed in.
        /// </summary>
        public filemapping UpdateDataInFileMapping(filemapping Filemapping)
        {
            try
            {
                DataTable dtbl = new DataTable();
                clsEncr Encrp = new clsEncr();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_filemappingid", OracleDbType.Int32).Value = Filemapping.filemappingid;
                cmd.Parameters.Add("v_customerid", OracleDbType.Int32).Value = Filemapping.CustPkId;
                cmd.Parameters.Add("v_customername", OracleDbType.NVarchar2).Value = Filemapping.customername;
                cmd.Parameters.Add("v_fieldname", OracleDbType.NVarchar2).Value = Filemapping.fieldname;
                cmd.Parameters.Add("v_datatype", OracleDbType.NVarchar2).Value = Filemapping.datatype;
                cmd.Parameters.Add("v_mappedfieldname", OracleDbType.NVarchar2).Value = Filemapping.mappedfieldname;
                cmd.Parameters.Add("v_mandatoryornot", OracleDbType.NVarchar2).Value = Filemapping.mandatoryornot;
                cmd.Parameters.Add("v_length", OracleDbType.NVarchar2).Value = Filemapping.length;
                // Encodes the bool as 1 or 0, the same encoding the read methods decode by
                // comparing with "1".
                cmd.Parameters.Add("v_duplicatecheck", OracleDbType.Int32).Value = Filemapping.duplicatecheck == true ? 1 : 0;
                // updatedby has to be encrypted numeric text: decryption comes first, then
                // Convert.ToInt32.
                cmd.Parameters.Add("v_userid", OracleDbType.Int32).Value = Convert.ToInt32(Encrp.DecryptStringAES(Filemapping.updatedby));
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dtbl = ClsOracleDataBase.GetDataTable("UPDATEFILEMAPPINGDATA", cmd, "");
                Filemapping.msg = dtbl.Rows[0]["Message"].ToString();
                return Filemapping;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousOrclBAL", "UPDATEFILEMAPPINGDATA", ex);
                throw;
            }
        }

        #region DirectPayOut Customer
        /// <summary>
        /// Lists the schemes for the decrypted user. Both the scheme id and its customer id are
        /// encrypted before being returned.
        /// </summary>
        public List<SchemeList> GetSchemeList(String userId)
        {
            try
            {
                DataTable dtbl = new DataTable();
                clsEncr Encrp = new clsEncr();
                userId = Encrp.DecryptStringAES(userId);
                List<SchemeList> SchemeList = new List<SchemeList>();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(userId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dtbl = ClsOracleDataBase.GetDataTable("GetSchemeList", cmd, "");
                foreach (DataRow row in dtbl.Rows)
                {
                    SchemeList obj = new SchemeList();
                    // ToString on a DataRow value returns "" for a null column rather than null,
                    // so the null branch is never taken. A null SMSCHEMEID is therefore passed to
                    // EncryptStringAES as an empty string.
                    obj.SchemeId = row["SMSCHEMEID"].ToString()==null? null: Encrp.EncryptStringAES(row["SMSCHEMEID"].ToString());
                    obj.SchemeName = row["SMSCHEMENAME"].ToString();
                    obj.SchemeCustomerId = row["CUSTOMERID"].ToString() == null ? null : Encrp.EncryptStringAES(row["CUSTOMERID"].ToString());
                    SchemeList.Add(obj);
                }
                return SchemeList;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousOrclBAL", "GetSchemeList", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Lists every bill from GetBillList with no filter parameter, encrypting the bill id and
        /// its scheme id.
        /// </summary>
        public List<BillList> GetBillList()
        {
            try
            {
                DataTable dtbl = new DataTable();
                clsEncr Encrp = new clsEncr();
                List<BillList> BillList = new List<BillList>();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dtbl = ClsOracleDataBase.GetDataTable("GetBillList", cmd, "");
                foreach (DataRow row in dtbl.Rows) 
                {
                    BillList obj = new BillList();
                    // As in GetSchemeList, the comparison with null never holds, so every id, even
                    // an empty one, goes through EncryptStringAES.
                    obj.BillId = row["BILLID"].ToString()==null? null: Encrp.EncryptStringAES(row["BILLID"].ToString());
                    obj.BillName = row["BILLNAME"].ToString();
                    obj.BillSchemeId = row["SCHEMEID"].ToString() == null ? null : Encrp.EncryptStringAES(row["SCHEMEID"].ToString());
                    BillList.Add(obj);
                }
                return BillList;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousOrclBAL", "GetBillList", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Builds the village payout report for one customer, scheme and bill, filtered by village
        /// and a date range. Each row becomes a FileUDPReport that holds counts and amounts as
        /// text.
        /// </summary>
        public List<FileUDPReport> GetFileUpdDataForReport(FileUDPReport FileUDPReport)
        {
            try
            {
                DataTable dtbl = new DataTable();
                clsEncr Encrp = new clsEncr();
                List<FileUDPReport> FileUDPReportList = new List<FileUDPReport>();
                cmd = new OracleCommand(); 
                // Customer, scheme and bill ids are converted to integers here without decryption,
                // so the model must already hold plain numeric values.
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(FileUDPReport.CustPkId);
                cmd.Parameters.Add("v_schemeId", OracleDbType.Int32).Value = Convert.ToInt32(FileUDPReport.SchemeId);
                cmd.Parameters.Add("v_billId", OracleDbType.Int32).Value = Convert.ToInt32(FileUDPReport.BillId);
                cmd.Parameters.Add("v_villege", OracleDbType.NVarchar2).Value =FileUDPReport.Village;
                // Dates go to the procedure as text in day-month-year form with two-digit day and
                // month and a four-digit year, so the procedure must parse that same pattern.
                cmd.Parameters.Add("v_fromDate", OracleDbType.NVarchar2).Value = FileUDPReport.FromDate.ToString("dd-MM-yyyy");
                cmd.Parameters.Add("v_toDate", OracleDbType.NVarchar2).Value = FileUDPReport.ToDate.ToString("dd-MM-yyyy");
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dtbl = ClsOracleDataBase.GetDataTable("GetFileUploadReportVillage", cmd, "");

                // Success maps to the Paid fields. Each status contributes a count and an amount,
                // and the Total and ToatalAmount columns fill the totals, keeping those column
                // names as the procedure returns them.
                foreach (DataRow row in dtbl.Rows)
                {
                    FileUDPReport obj = new FileUDPReport();
                    obj.Village = row["VILLAGE"].ToString();
                    obj.FileId = row["FILEID"].ToString();
                    obj.SchemeName = row["SCHEME"].ToString();
                    obj.BillName = row["Bill"].ToString();
                    obj.PaidCount = row["SUCCESS"].ToString();
                    obj.PaidAmount = row["SUCCESSAMOUNT"].ToString();
                    obj.FailCount = row["FAIL"].ToString();
                    obj.FailAmount = row["FAILAMOUNT"].ToString();
                    obj.CancelledCount = row["CANCELLED"].ToString();
                    obj.CancelledAmount = row["CANCELLEDAMOUNT"].ToString();
                    obj.AwaitingStatusCount = row["AwaitingStatus"].ToString();
                    obj.AwaitingStatusAmount = row["AwaitingStatusAmount"].ToString();
                    obj.TotalCount = row["Total"].ToString();
                    obj.TotalAmount = row["ToatalAmount"].ToString();
                    FileUDPReportList.Add(obj);
                }
                return FileUDPReportList;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousOrclBAL", "GetFileUpdDataForReport", ex);
                throw ex;
            }
        }

        #endregion
        /// <summary>
        /// Decrypts the mapping id, calls DELETEFILEMAPPINGDATA and returns the Message text from
        /// the first result row.
        /// </summary>
        public string DeleteFilemappingdata(string filemappingid)
        {
            try
            {
                DataTable dtbl = new DataTable();
                clsEncr Encrp = new clsEncr();
                filemappingid = Encrp.DecryptStringAES(filemappingid);
                string msg = "";
                cmd = new OracleCommand();
                // The decrypted id is bound as a string to an Int32 parameter, so it must be
                // numeric text.
                cmd.Parameters.Add("v_filemappingid", OracleDbType.Int32).Value = filemappingid;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dtbl = ClsOracleDataBase.GetDataTable("DELETEFILEMAPPINGDATA", cmd, "");
                msg = dtbl.Rows[0]["Message"].ToString();
                return msg;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousOrclBAL", "DeleteFilemappingdata", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the raw rows of GETVILLAGEREPORTFAILEDRECORDS for one village, file, customer
        /// and status, ready for export without mapping.
        /// </summary>
        public DataTable GetFailedRecordsVillageReport(string villagename, string fileid, string customerid,string status)
        {
            DataTable dt = new DataTable();
            try
            {
                clsEncr Encrp = new clsEncr();
                villagename = Encrp.DecryptStringAES(villagename);
                customerid = Encrp.DecryptStringAES(customerid);
                // Village, customer and status arrive encrypted and are decrypted here, while
                // fileid is bound exactly as it was received.
                status = Encrp.DecryptStringAES(status);                 
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_village", OracleDbType.NVarchar2).Value = villagename;
                cmd.Parameters.Add("v_fileid", OracleDbType.NVarchar2).Value = fileid;
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value =customerid;
                cmd.Parameters.Add("v_status", OracleDbType.NVarchar2).Value = status;
                // Unlike most methods here, no output cursor parameter is added; the command
                // carries only the four input values.
                dt = ClsOracleDataBase.GetDataTable("GETVILLAGEREPORTFAILEDRECORDS", cmd, "");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousOrclBAL", "GetFailedRecordsVillageReport", ex);
                throw;
            }
            // On any failure the exception is rethrown, so this empty-initialised table is
            // returned only after a successful call.
            return dt;
        }
        /// <summary>
        /// Same shape as GetFailedRecordsVillageReport but without a status filter: it returns
        /// every record for the village, file and customer from GetVillageReportTotalRecords.
        /// </summary>
        public DataTable GetTotalRecordsVillageReport(string villagename, string fileid, string customerid)
        {
            DataTable dt = new DataTable();
            try
            {
                clsEncr Encrp = new clsEncr();
                villagename = Encrp.DecryptStringAES(villagename);
                customerid = Encrp.DecryptStringAES(customerid);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_village", OracleDbType.NVarchar2).Value = villagename;
                cmd.Parameters.Add("v_fileid", OracleDbType.NVarchar2).Value = fileid;
                // The decrypted customer id is bound as a string to the Int32 parameter, as in the
                // failed-records method.
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = customerid;
                dt = ClsOracleDataBase.GetDataTable("GetVillageReportTotalRecords", cmd, "");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousOrclBAL", "GetTotalRecordsVillageReport", ex);
                throw;
            }
            return dt;
        }

        /// <summary>
        /// Download form of the village report. It takes the same customer, scheme, bill and date
        /// range but no village filter, and it leaves FileId, SchemeName and BillName empty.
        /// </summary>
        public List<FileUDPReport> GetFileUpdDataForReportDownload(FileUDPReport FileUDPReport)
        {
            try
            {
                DataTable dtbl = new DataTable();
                clsEncr Encrp = new clsEncr();
                List<FileUDPReport> FileUDPReportList = new List<FileUDPReport>();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(FileUDPReport.CustPkId);
                cmd.Parameters.Add("v_schemeId", OracleDbType.Int32).Value = Convert.ToInt32(FileUDPReport.SchemeId);
                // Ids are converted without decryption, as in GetFileUpdDataForReport, so they
                // must be plain numeric values.
                cmd.Parameters.Add("v_billId", OracleDbType.Int32).Value = Convert.ToInt32(FileUDPReport.BillId);               
                // Uses the same day-month-year text format as the on-screen report, so both
                // procedures receive dates in one format.
                cmd.Parameters.Add("v_fromDate", OracleDbType.NVarchar2).Value = FileUDPReport.FromDate.ToString("dd-MM-yyyy");
                cmd.Parameters.Add("v_toDate", OracleDbType.NVarchar2).Value = FileUDPReport.ToDate.ToString("dd-MM-yyyy");
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dtbl = ClsOracleDataBase.GetDataTable("GetDownloadReport", cmd, "");

                // Each row carries the per-status counts and amounts for one village, mapped to
                // the same fields as the on-screen report.
                foreach (DataRow row in dtbl.Rows)
                {
                    FileUDPReport obj = new FileUDPReport();
                    obj.Village = row["VILLAGE"].ToString();
                    obj.PaidCount = row["SUCCESS"].ToString();
                    obj.PaidAmount = row["SUCCESSAMOUNT"].ToString();
                    obj.FailCount = row["FAIL"].ToString();
                    obj.FailAmount = row["FAILAMOUNT"].ToString();
                    obj.CancelledCount = row["CANCELLED"].ToString();
                    obj.CancelledAmount = row["CANCELLEDAMOUNT"].ToString();
                    obj.AwaitingStatusCount = row["AwaitingStatus"].ToString();
                    obj.AwaitingStatusAmount = row["AwaitingStatusAmount"].ToString();
                    obj.TotalCount = row["Total"].ToString();
                    obj.TotalAmount = row["ToatalAmount"].ToString();
                    FileUDPReportList.Add(obj);
                }
                return FileUDPReportList;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("MiscellaneousOrclBAL", "GetFileUpdDataForReportDownload", ex);
                throw ex;
            }
        }

    }
}
