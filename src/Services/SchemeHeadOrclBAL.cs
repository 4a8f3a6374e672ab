/*
 * Maps Oracle stored-procedure results to SchemeHead and HeadLimitConfig models and sends scheme
 * head edits, component additions and deletions back through stored procedures. Most public
 * methods take ids that arrive through DecryptStringAES, fill parameters on an OracleCommand, call
 * ClsOracleDataBase.GetDataTable or GetDataSet, and copy each returned row into a model by column
 * name. Writes go through InsertUpdateSchemeHead: it first checks the office order file name and
 * builds its storage path, then saves the scheme, and only when a nonzero scheme id comes back
 * does it add the new head components. GetFileStreamAsync opens a stored office order file,
 * resolving the requested name against the same "SchemeOfficeOrder" setting that
 * InsertUpdateSchemeHead uses to build the path. The command field and the fallback SchemeHead
 * field belong to the instance, so calls that overlap on one instance share them.
 */
using ExcelDataReader;
using LMSBankApi.DAL;
using LMSBankApi.Models;
using Newtonsoft.Json;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
namespace LMSBankApi.Services
{
    /// <summary>
    /// Each method logs numbered steps through CommanCls.informationLog, and most failures are
    /// logged with CommanCls.logerrors and then rethrown. GetSchemeListForExport is the exception:
    /// it catches the error and returns it inside the list instead of throwing.
    /// </summary>
    public class SchemeHeadOrclBAL
    {
        /// <summary>
        /// Shared helper used by GetSchemeListForExport and DeleteSchemeMasterById; the other
        /// methods create their own clsEncr locally.
        /// </summary>
        clsEncr encryptDecrypt = new clsEncr();
        /// <summary>
        /// Fallback object that GetSchemeListForExport adds to its result when it catches an error.
        /// It belongs to the instance, so repeated failures on one instance add the same object
        /// with its ErrorMsg overwritten.
        /// </summary>
        SchemeHead scheme = new SchemeHead();
        /// <summary>
        /// Reassigned at the start of most methods, so a call never sees parameters left by an
        /// earlier call. GetSchemeSubHeadCompList and GetHeadComp declare a local cmd that hides
        /// this field.
        /// </summary>
        private OracleCommand cmd;
        #region Get Head Component List 
        /// <summary>
        /// Get HEad Component List 
        /// </summary>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public List<SchemeHead> GetSchemeSubHeadCompList()
        {
            try
            {
                CommanCls.informationLog("SchemeHeadOrclBAL", "GetSchemeSubHeadCompList", "Function Start to Get Scheme Sub Head Component List" , "Step 2");
                DataTable dataTable;
                clsEncr encr = new clsEncr();
                List<SchemeHead> SchemeSubheadlist = new List<SchemeHead>();
                OracleCommand cmd = new OracleCommand();
                // The only parameter is the output ref cursor, and the procedure's result rows
                // arrive through it.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("SchemeHeadOrclBAL", "GetSchemeSubHeadCompList", "Calling Stored Procedure GETLIMITHEADCOMPONENTSLIST", "Step 3");
                // An empty result gives an empty list, not null.
                dataTable = ClsOracleDataBase.GetDataTable("GETLIMITHEADCOMPONENTSLIST", cmd, "");
                foreach (DataRow dr in dataTable.Rows)
                {
                    SchemeHead obj = new SchemeHead();
                    // The id is converted through its string form, so an empty or non-numeric
                    // value throws FormatException. Such an exception goes to the catch below and
                    // is rethrown without being logged.
                    obj.SubHeadCompId = Convert.ToInt32(dr["LimitHeadComponentId"].ToString());
                    obj.SchemeSubHead = dr["HeadComponent"].ToString();
                    SchemeSubheadlist.Add(obj);
                }
                CommanCls.informationLog("SchemeHeadOrclBAL", "GetSchemeSubHeadCompList", "Function End to Get Scheme Sub Head Component List", "Step 4 End");
                return SchemeSubheadlist;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region Insert and update Scheme Head

        /// <summary>
        /// Insert and Update Scheme Head
        /// </summary>
        /// <param name="schemehead"></param>
        /// <returns></returns>
        public SchemeHead InsertUpdateSchemeHead(SchemeHead schemehead)
        {
            // These stay empty when no office order file name is sent. In that case an empty path
            // is stored for the scheme.
            string path2NewDirectory = "";
            string schemeofficeorder = "";
            string filepath = "";
            try
            {
                CommanCls.informationLog("SchemeHeadOrclBAL", "InsertUpdateSchemeHead", "Function Start to Insert/Update Scheme Head", "Step 2");
                // Null and empty are treated the same way: validation and path building are
                // skipped, and the save still runs.
                if (schemehead.OfficeOrderFileName != null && schemehead.OfficeOrderFileName != "")
                {
                    
                    // The extension is lowercased before the check, so "Order.PDF" is accepted.
                    // Any other extension, or none at all, returns at once with msg set, and
                    // nothing is written to the database.
                    var ext = Path.GetExtension(schemehead.OfficeOrderFileName).ToLower();
                    if (ext != ".pdf")
                    {
                        schemehead.msg = "Invalid file.";


                        return schemehead;

                    }
                    if (ext == ".pdf")
                    {
                        string fileName = Path.GetFileNameWithoutExtension(schemehead.OfficeOrderFileName);
                        string[] parts = fileName.Split('_');
                        foreach (string part in parts)
                        {
                            schemeofficeorder += part + "_";

                        }

                        string extension = Path.GetExtension(schemehead.OfficeOrderFileName);
                        // Removes the trailing '_' added by the loop, then appends the extension
                        // taken from the original name in its original case. So "Order.PDF" is
                        // stored as "Order.PDF", not "Order.pdf".
                        schemeofficeorder = schemeofficeorder.Remove(schemeofficeorder.Length - 1, 1) + extension;
                        // A missing or empty setting throws. The exception goes to the catch,
                        // where it is logged and rethrown, and nothing is saved.
                        path2NewDirectory = ConfigurationManager.AppSettings["SchemeOfficeOrder"];
                        if (string.IsNullOrEmpty(path2NewDirectory))
                        {
                            throw new Exception("file path not found");
                        }
                        // The name is added straight onto the setting value with no separator in
                        // between, so the setting must end with one. For example, "Orders/" plus
                        // "a.pdf" gives "Orders/a.pdf".
                        filepath = path2NewDirectory + schemeofficeorder;
                    }
                }

                DataTable dtremarks = new DataTable();
                clsEncr parseddeptid = new clsEncr();
                cmd = new OracleCommand();
                
                cmd.Parameters.Add("v_SchemeHeadId", OracleDbType.Varchar2).Value = schemehead.SchemeHeadId;
                cmd.Parameters.Add("v_SchemeName", OracleDbType.Varchar2).Value = schemehead.SchemeName;
                cmd.Parameters.Add("v_SchemeCode", OracleDbType.Varchar2).Value = schemehead.SchemeCode;
                cmd.Parameters.Add("v_SchemeLimit", OracleDbType.Int32).Value = schemehead.SchemeLimit;
                cmd.Parameters.Add("v_OfficeOrderFileName", OracleDbType.Varchar2).Value = schemehead.OfficeOrderFileName;
                cmd.Parameters.Add("v_OfficeOrderFilePath", OracleDbType.Varchar2).Value = filepath;
                cmd.Parameters.Add("v_OfficeOrderNo", OracleDbType.Int32).Value = schemehead.OfficeOrderNo;
                cmd.Parameters.Add("v_Remarks", OracleDbType.Varchar2).Value = schemehead.Remarks;
                cmd.Parameters.Add("v_status", OracleDbType.Int32).Value = schemehead.Status;
                cmd.Parameters.Add("v_reviewstatus", OracleDbType.Int32).Value = schemehead.Reviewstatus;
                cmd.Parameters.Add("v_isdelete", OracleDbType.Int32).Value = schemehead.Isdelete;
                // CreatedBy must decrypt to an integer string, or Convert.ToInt32 throws and
                // nothing is saved. The same decrypted value is sent again as the updater on the
                // next line.
                cmd.Parameters.Add("v_userId", OracleDbType.Varchar2).Value = Convert.ToInt32(parseddeptid.DecryptStringAES(schemehead.CreatedBy));
                cmd.Parameters.Add("v_updtedBy", OracleDbType.Varchar2).Value = Convert.ToInt32(parseddeptid.DecryptStringAES(schemehead.CreatedBy));
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("SchemeHeadOrclBAL", "InsertUpdateSchemeHead", "SP INSERTUPDATESCHEMEHEAD Exe", "Step 3");
                dtremarks = ClsOracleDataBase.GetDataTable("INSERTUPDATESCHEMEHEAD ", cmd, "");
                // The procedure must return at least one row. SchemeID is the id that was saved,
                // and 0 means the save did not happen; in either case the procedure's Message is
                // copied back to the caller.
                int id = Convert.ToInt32(dtremarks.Rows[0]["SchemeID"]);                                
                schemehead.msg = dtremarks.Rows[0]["Message"].ToString();
                // Components are added only for a nonzero scheme id, and HeadLimitConfigarr must
                // then be non-null. It is not read when the id is 0.
                if (id != 0) // scheme added sucessfully
                {   
                    cmd = new OracleCommand();
                    DataTable AddDComponentResult = new DataTable();
                    foreach (HeadLimitConfig objHeadLimitConfig in schemehead.HeadLimitConfigarr)
                    {
                        // Only entries whose Status is "N" are sent. Entries with any other status
                        // are skipped, so only those marked "N" reach ADDUPDATEHEADCOMPONENT.
                        if (objHeadLimitConfig.Status == "N")
                        {
                            // Each component gets a fresh command. Adding to the previous one
                            // would keep its parameters and send them again.
                            cmd = new OracleCommand();
                            cmd.Parameters.Add("v_SchemeID", OracleDbType.Int32).Value = id;
                            cmd.Parameters.Add("v_headcomponent", OracleDbType.Varchar2).Value = objHeadLimitConfig.SchemeSubHead;
                            cmd.Parameters.Add("v_Status", OracleDbType.Varchar2).Value = objHeadLimitConfig.Status;
                            CommanCls.informationLog("SchemeHeadOrclBAL", "InsertUpdateSchemeHead", "SP ADDUPDATEHEADCOMPONENT Exe", "Step 3a");
                            var ds = ClsOracleDataBase.GetDataSet("ADDUPDATEHEADCOMPONENT", cmd);
                        }
                    }
                }
                CommanCls.informationLog("SchemeHeadOrclBAL", "InsertUpdateSchemeHead", "Function End to Insert/Update Scheme Head", "Step 4 End");
                return schemehead;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeHeadOrclBAL", "InsertUpdateSchemeHead", ex);
                throw;
            }

        }
        #endregion
        #region Get Scheme Head Data
        /// <summary>
        /// Get Scheme Head Data
        /// </summary>
        /// <returns></returns>
        public List<SchemeHead> GetSchemeHeadData(string id, int SchemeHeadId, string PageNo, string PageSize, string SchemeName,
            string SchemeCode, string SchemeLimit, string Status, DateTime? CreatedDate, string CreatedBy, string RequestType, string sortOrder, string flag)
        {
            DataSet dstable;
            clsEncr encr = new clsEncr();
            clsEncr encr1 = new clsEncr();
            id = encr.DecryptStringAES(id);

            List<SchemeHead> schemeheadlist = new List<SchemeHead>();
            try
            {
                CommanCls.informationLog("SchemeHeadOrclBAL", "GetSchemeHeadData", "Decrypt id to Get Scheme Head Data", "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_userid", OracleDbType.Int32).Value = Convert.ToInt32(id);
                // The page number and page size are parsed from strings, so null or non-numeric
                // values throw FormatException before the procedure runs.
                cmd.Parameters.Add("v_SchemeHeadId", OracleDbType.Int32).Value = Convert.ToInt32(SchemeHeadId); 
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = Convert.ToInt32(PageNo);
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = Convert.ToInt32(PageSize);
                cmd.Parameters.Add("v_SchemeName", OracleDbType.Varchar2).Value = SchemeName;
                cmd.Parameters.Add("v_SchemeCode", OracleDbType.Varchar2).Value = SchemeCode;
                cmd.Parameters.Add("v_SchemeLimit", OracleDbType.Varchar2).Value = SchemeLimit;
                cmd.Parameters.Add("v_status", OracleDbType.Varchar2).Value = Status;
                cmd.Parameters.Add("v_requestType", OracleDbType.Int32).Value = RequestType;
                // The creator filter is sent in its Encrypt form, not as plain text.
                cmd.Parameters.Add("v_createdby", OracleDbType.Varchar2).Value = encr1.Encrypt(CreatedBy);
                cmd.Parameters.Add("v_createddate", OracleDbType.Date).Value = CreatedDate;
                // An empty sort order is sent as null. A null sortOrder also stays null.
                cmd.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = sortOrder == "" ? null : sortOrder; ;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("SchemeHeadOrclBAL", "GetSchemeHeadData", "SP GETSCHEMEHEADDATA Exe", "Step 3");
                // The three output cursors come back as tables in the order they were declared.
                // Table 0 holds the scheme rows, table 1 holds the total count and table 2 holds
                // the head component rows.
                dstable = ClsOracleDataBase.GetDataSet("GETSCHEMEHEADDATA", cmd);
                DataTable dtSchemeHead = dstable.Tables[0];
                DataTable dtSchemeHead1 = dstable.Tables[1];
                DataTable AddDSComponentResult = dstable.Tables[2];
                foreach (DataRow dr in dtSchemeHead.Rows)
                {
                    SchemeHead obj = new SchemeHead();
                    obj.SchemeHeadId = Convert.ToInt32(dr["SchemeHeadId"].ToString());
                    obj.SchemeName = dr["SchemeName"].ToString();
                    obj.SchemeCode = dr["SchemeCode"].ToString();
                    obj.SchemeLimit = Convert.ToInt32(dr["SchemeLimit"].ToString());
                    obj.OfficeOrderNo = Convert.ToInt32(dr["OFFICEORDERNUMBER"].ToString());
                    obj.folderpath = dr["OFFICEORDERPATH"].ToString();
                    obj.Remarks = dr["REMARKS"].ToString();
                    obj.OfficeOrderFileName = dr["OFFICEORDERNAME"].ToString();
                    // An empty date stays empty; otherwise the date is shown on a 12-hour clock.
                    // For example, 14:05 on the 3rd of the 7th month becomes "03-07-<year> 02:05
                    // PM".
                    obj.CreatedDate = dr["createddate"].ToString() != "" ? Convert.ToDateTime(dr["createddate"]).ToString("dd-MM-yyyy hh:mm tt") : "";
                    obj.CreatedBy = dr["createdby"].ToString();
                    obj.Status = dr["Status"].ToString();
                    // An empty review status becomes 0 instead of throwing.
                    obj.Reviewstatus = dr["reviewstatus"].ToString() == "" ? 0 : Convert.ToInt32(dr["reviewstatus"].ToString());
                    obj.RequestType = dr["requesttype"].ToString();
                    // The creator name is stored in encrypted form and is decrypted here for
                    // display.
                    obj.CreatedName = encr.Decrypt(dr["createdname"].ToString());
                    obj.RoleName = dr["RoleName"].ToString();
                    obj.RoleNames = dr["RoleNames"].ToString();
                    // Every row gets the same total from the first row of the count table, for
                    // example 57 on each row of a 10-row page. The count table must have a row
                    // whenever there are scheme rows.
                    obj.SchemeHeadListCount = Convert.ToInt32(dtSchemeHead1.Rows[0]["count"].ToString());
                    cmd.Parameters.Add("v_SchemeHeadId", OracleDbType.Int32).Value = Convert.ToInt32(SchemeHeadId);
                    // Component rows are not matched to a scheme id here. Every scheme row with a
                    // positive id receives every row of table 2.
                    if (obj.SchemeHeadId > 0)
                    {
                        foreach (DataRow dr1 in AddDSComponentResult.Rows)
                        {
                            HeadLimitConfig objHeadLimitConfig = new HeadLimitConfig();
                            objHeadLimitConfig.HeadWiseLimitConfiguratonId = Convert.ToInt32(dr1["LIMITHEADCOMPONENTID"].ToString());
                            objHeadLimitConfig.SchemeSubHead = dr1["HEADCOMPONENT"].ToString();
                            objHeadLimitConfig.SchemeId = Convert.ToInt32(dr1["SCHEMEID"].ToString());
                            objHeadLimitConfig.Status = dr1["STATUS"].ToString();
                            obj.HeadLimitConfigarr.Add(objHeadLimitConfig);
                        }
                    }
                    schemeheadlist.Add(obj);
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeHeadOrclBAL", "GetSchemeHeadData", ex);
                throw;
            }
            CommanCls.informationLog("SchemeHeadOrclBAL", "GetSchemeHeadData", "Function End to Get Scheme Head Data", "Step 4 End");
            return schemeheadlist;
        }
        #endregion
        #region get scheme office order file data
        /// <summary>
        /// Get scheme office order file data using file name
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public FileStream GetFileStreamAsync(string filename)
        {
            try
            {
                // Resolves the file against the same setting InsertUpdateSchemeHead uses to build
                // stored paths. A missing setting returns null instead of throwing.
                string filePath = ConfigurationManager.AppSettings["SchemeOfficeOrder"];
                if (string.IsNullOrEmpty(filePath))
                {
                    return null;
                }
                // GetFullPath makes the base path absolute and normalized, so that the prefix
                // check below compares two paths in the same form.
                string basePath = Path.GetFullPath(filePath);
                // The trailing separator stops a sibling folder from passing the prefix check.
                // Without it, a base of "Orders" would also match "OrdersOld/x.pdf".
                if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    basePath += Path.DirectorySeparatorChar;
                }
                // GetFullPath resolves ".." segments. If the name is already an absolute path,
                // Path.Combine returns it unchanged.
                string fullPath = Path.GetFullPath(Path.Combine(basePath, filename));
                // Any name that resolves outside the base folder returns null. For example,
                // "../x.pdf" resolves into the parent folder and is refused. The comparison
                // ignores case.
                if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
                // A name that does not exist also returns null, so callers must treat null as "not
                // available" for all three of these cases.
                if (File.Exists(fullPath))
                {
                    // The stream is opened read-only and is returned open, so the caller must
                    // dispose it.
                    return new FileStream(fullPath, FileMode.Open, FileAccess.Read);
                }
                return null;

            }
            catch (Exception ex)
            {
                // Exceptions raised while resolving or opening the file are wrapped, and the
                // original is kept as InnerException.
                throw new Exception("An error occurred while accessing the file", ex);
            }
        }
        #endregion
        #region Get Edited Scheme Head
        /// <summary>
        /// Get Edited Scheme Head
        /// </summary>
        /// <param name="SchemeHeadId"></param>
        /// <returns></returns>
        public List<SchemeHead> GetEditedSchemeHead(string SchemeHeadId)
        {
            DataSet dstable;
            clsEncr encr = new clsEncr();
            SchemeHeadId = encr.DecryptStringAES(SchemeHeadId);
            List<SchemeHead> schemeheadlist = new List<SchemeHead>();
            try
            {
                CommanCls.informationLog("SchemeHeadOrclBAL", "GetEditedSchemeHead", "Function Start to Get Edited Scheme Head By Id", "Step 2");
                cmd = new OracleCommand();
                // The result fills two cursors: table 0 holds the scheme row and table 1 holds its
                // head components.
                cmd.Parameters.Add("SchemeHeadId", OracleDbType.Int32).Value = Convert.ToInt32(SchemeHeadId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("SchemeHeadOrclBAL", "GetEditedSchemeHead", "SP GETEDITEDSCHEMEHEADBYID Exe", "Step 3");
                dstable = ClsOracleDataBase.GetDataSet("GETEDITEDSCHEMEHEADBYID", cmd);
                DataTable dtSchemeHead = dstable.Tables[0];
                DataTable dsResult = dstable.Tables[1];
                foreach (DataRow dr in dtSchemeHead.Rows)
                {
                    SchemeHead obj = new SchemeHead();
                    obj.SchemeHeadId = Convert.ToInt32(dr["SchemeHeadId"].ToString());
                    obj.SchemeName = dr["SchemeName"].ToString();
                    obj.SchemeCode = dr["SchemeCode"].ToString();
                    obj.SchemeLimit = Convert.ToInt32(dr["SchemeLimit"].ToString());
                    obj.OfficeOrderNo = Convert.ToInt32(dr["OFFICEORDERNUMBER"].ToString());
                    obj.folderpath = dr["OFFICEORDERPATH"].ToString();
                    obj.Remarks = dr["REMARKS"].ToString();
                    obj.OfficeOrderFileName = dr["OFFICEORDERNAME"].ToString();
                    // Unlike GetSchemeHeadData, the dates here are kept in the string form that
                    // DataRow gives, without reformatting.
                    obj.CreatedDate = dr["createddate"].ToString();
                    obj.Updateddate = dr["updateddate"].ToString();
                    obj.CreatedBy = dr["createdby"].ToString();
                    obj.Status = dr["Status"].ToString();
                    // There is no empty check here, so an empty review status throws
                    // FormatException, which is logged and rethrown.
                    obj.Reviewstatus = Convert.ToInt32(dr["Reviewstatus"].ToString());
                    // As in GetSchemeHeadData, every component row in table 1 is attached to each
                    // row that has a positive id.
                    if (obj.SchemeHeadId > 0)
                    {
                        foreach (DataRow dr1 in dsResult.Rows)
                        {

                            HeadLimitConfig objHeadLimitConfig = new HeadLimitConfig();
                            objHeadLimitConfig.HeadWiseLimitConfiguratonId = Convert.ToInt32(dr1["LIMITHEADCOMPONENTID"].ToString());
                            objHeadLimitConfig.SchemeSubHead = dr1["HEADCOMPONENT"].ToString();
                            objHeadLimitConfig.SchemeId = Convert.ToInt32(dr1["SCHEMEID"].ToString());
                            objHeadLimitConfig.Status = dr1["STATUS"].ToString();
                            obj.HeadLimitConfigarr.Add(objHeadLimitConfig);
                        }
                    }
                    schemeheadlist.Add(obj);
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeHeadOrclBAL", "GetEditedSchemeHead", ex);
                throw;
            }
            CommanCls.informationLog("SchemeHeadOrclBAL", "GetEditedSchemeHead", "Function End to Get Edited Scheme Head By Id", "Step 4 End");
            return schemeheadlist;
        }
        #endregion
        #region Get Head Component Lost
        /// <summary>
        /// Get HEad Component List 
        /// </summary>
        /// <returns></returns>
        /// 
        public List<HeadLimitConfig> GetHeadComp(string SchemeID, string sortOrder)
        {
            try
            {
                CommanCls.informationLog("SchemeHeadOrclBAL", "GetHeadComp", "Function Start to Get Head Component List", "Step 2");
                DataTable dataTable;
                clsEncr encr = new clsEncr();
                // Both the scheme id and the sort order arrive encrypted, and both are decrypted
                // before they are used.
                SchemeID = encr.DecryptStringAES(SchemeID);
                sortOrder = encr.DecryptStringAES(sortOrder);
                List<HeadLimitConfig> Headsublist = new List<HeadLimitConfig>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_SchemeHeadID", OracleDbType.Int32).Value = Convert.ToInt32(SchemeID);
                // The decrypted sort order is passed through unchanged. Only the scheme id is
                // parsed as a number.
                cmd.Parameters.Add("v_SchemeHeadSortOrder", OracleDbType.Varchar2).Value = sortOrder;

                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("SchemeHeadOrclBAL", "GetHeadComp", "SP GETHEADCOMP Exe", "Step 3");
                dataTable = ClsOracleDataBase.GetDataTable("GETHEADCOMP", cmd, "");
                foreach (DataRow dr in dataTable.Rows)
                {
                    HeadLimitConfig obj = new HeadLimitConfig();
                    obj.HeadWiseLimitConfiguratonId = Convert.ToInt32(dr["LIMITHEADCOMPONENTID"].ToString());
                    obj.SchemeSubHead = dr["HEADCOMPONENT"].ToString();
                    obj.Status = dr["STATUS"].ToString();
                    obj.SchemeId = Convert.ToInt32(dr["SCHEMEID"].ToString());
                    Headsublist.Add(obj);
                }
                CommanCls.informationLog("SchemeHeadOrclBAL", "GetHeadComp", "Function End to Get Head Component List", "Step 4 End");
                return Headsublist;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region Delete Head Component By Id
        /// <summary>
        /// Delete Head Component 
        /// </summary>
        /// <param name="objheadlimitConfig"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public string DeleteHeadComp(HeadLimitConfig objheadlimitConfig)
        {
            try
            {
                CommanCls.informationLog("SchemeHeadOrclBAL", "DeleteHeadComp", "Function Start to Delete Head Component By Id", "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_LIMITHEADCOMPONENTID", OracleDbType.Int32).Value = objheadlimitConfig.HeadWiseLimitConfiguratonId;
                cmd.Parameters.Add("v_SchemeID", OracleDbType.Int32).Value = objheadlimitConfig.SchemeId;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("SchemeHeadOrclBAL", "DeleteHeadComp", "SP DELETEHEADCOMPBYID Exe", "Step 3 End");
                string message = string.Empty;
                var table = ClsOracleDataBase.GetDataTable("DELETEHEADCOMPBYID", cmd, "");
                // The message is read from the first column of the first row. An empty result
                // throws IndexOutOfRangeException, which reaches the caller.
                message = table.Rows[0][0].ToString();
                return message;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region Get SchemeList For Export
        /// <summary>
        /// Get SchemeList For Export
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns>SchemeList for Export</returns>
        public List<SchemeHead> GetSchemeListForExport(string UserId)
        {
            List<SchemeHead> schemehead = new List<SchemeHead>();
            try
            {
                CommanCls.informationLog("SchemeHeadOrclBAL", "GetSchemeListForExport", "Decrypt the Parameter values", "Step 2");
                // The user id must decrypt to an integer string. A failure here is caught below
                // and turned into an error entry in the list.
                UserId = encryptDecrypt.DecryptStringAES(UserId);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);

                CommanCls.informationLog("SchemeHeadOrclBAL", "GetSchemeListForExport", "SP GETSCHEMEMASTEREXPORT Exe", "Step 3");
                DataTable dt = ClsOracleDataBase.GetDataTable("GETSCHEMEMASTEREXPORT", cmd, "");
                // With no rows, the method returns an empty list.
                if (dt.Rows.Count > 0)
                {
                    // Each row becomes one SchemeHead. The UserId is encrypted again for the
                    // caller, while an empty UserId stays empty. CreatedDate is built from the
                    // "sortdate" column, and both dates use the same 12-hour format as
                    // GetSchemeHeadData.
                    schemehead = dt.Rows.Cast<DataRow>().Select(dr => new SchemeHead
                    {
                        UserId = dr["UserId"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["UserId"].ToString()),
                        SchemeHeadId = Convert.ToInt32(dr["SchemeHeadId"].ToString()),
                        SchemeName = dr["SchemeName"].ToString(),
                        SchemeCode = dr["SchemeCode"].ToString(),
                        SchemeLimit = Convert.ToInt32(dr["SchemeLimit"].ToString()),
                        CreatedDate = dr["sortdate"].ToString() == "" ? "" : Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt"),
                        CreatedName = dr["CreatedName"].ToString(),
                        UpdatedName = dr["Updatedby"].ToString(),
                        UpdatedDate = dr["updateddate"].ToString() == "" ? "" : Convert.ToDateTime(dr["updateddate"]).ToString("dd-MM-yyyy hh:mm tt"),
                        Status = dr["Status"].ToString(),
                        Reviewstatus = Convert.ToInt32(dr["reviewstatus"].ToString()),
                        RequestType = dr["RequestType"].ToString() == "" ? "" : dr["RequestType"].ToString(),
                        CreatedBy = dr["createdby"].ToString(),
                    }).ToList();
                }
                CommanCls.informationLog("SchemeHeadOrclBAL", "GetSchemeListForExport", "Function End to Get Scheme List For Export", "Step 4 End");
            }
            catch (Exception ex)
            {
                // Errors are not rethrown here. The caller gets a list containing a SchemeHead
                // whose ErrorMsg comes from CommanCls.ErrorFun, added after any results already
                // built.
                if (ex.Message != "")
                {
                    CommanCls objj = new CommanCls();
                    scheme.ErrorMsg = objj.ErrorFun();
                    schemehead.Add(scheme);
                }
            }
            return schemehead;
        }
        #endregion

        #region Delete Schemehead By Id
        /// <summary>
        /// Delete Schemehead By Id
        /// </summary>
        /// <param name="id"></param>
        /// <param name="loggedinUserId"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public string DeleteSchemeMasterById(string id, string loggedinUserId)
        {
            string message = string.Empty;
            cmd = new OracleCommand();
            try
            {
                CommanCls.informationLog("SchemeHeadOrclBAL", "DeleteSchemeMasterById", "Decrypt the values", "Step 2");
                // The scheme id is parsed as given, without DecryptStringAES, so callers must pass
                // the plain numeric id. Only loggedinUserId is decrypted.
                string decryptedId = id;
                string decryptedloggedinUserId = encryptDecrypt.DecryptStringAES(loggedinUserId);
                cmd.Parameters.Add("v_SchemeHeadid", OracleDbType.Int32).Value = Convert.ToInt32(decryptedId);
                cmd.Parameters.Add("v_loggedinUserId", OracleDbType.Int32).Value = Convert.ToInt32(decryptedloggedinUserId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("SchemeHeadOrclBAL", "DeleteSchemeMasterById", "SP DELETESCHEMEBYID Exe", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("DELETESCHEMEBYID", cmd);
                // Returns the first cell of the first table as the procedure's message, and
                // returns an empty string when that cell is DBNull.
                message = Convert.ToString(ds.Tables[0].Rows[0][0]);
                CommanCls.informationLog("SchemeHeadOrclBAL", "DeleteSchemeMasterById", "Return Msg after Deletion", "Step 4 End");
                return message;
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
