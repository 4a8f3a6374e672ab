/*
 * Business-layer methods for work orders, scheme heads, schemes, sub-schemes, SHG payees, wards,
 * ULB names, branch export and letter files. Each one builds an OracleCommand with named
 * parameters and an output ref cursor, runs a stored procedure through ClsOracleDataBase and maps
 * the returned rows into model objects. Ids from callers usually arrive AES-encrypted and are
 * decrypted with clsEncr before integer conversion. GetEditedWorkOrderId and GetBranchMasterExport
 * re-encrypt the ids they return so those ids can come back in later calls. The
 * WorkOrderOfficeLetter app setting names the folder SaveWorkOrderDetails records letter paths
 * under and the folder GetFileStreamAsync opens letters from.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using System;
using System.Collections.Generic;
using System.Configuration; 
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using Oracle.ManagedDataAccess.Client;
using Newtonsoft.Json;

namespace LMSBankApi.Services
{
    public class WorkOrderOrclBAL
    {
        /// <summary>
        /// Shared encryptor that SaveWorkOrderDetails, DeleteWorkOrderDataById,
        /// GetEditedWorkOrderId and GetBranchMasterExport use to decrypt incoming ids.
        /// GetWorkOrderData, GetSHGList and GetAndInsertImportFileData declare a local instance
        /// with the same name, which hides this field inside them.
        /// </summary>
        clsEncr clsEncr = new clsEncr();
        /// <summary>
        /// Command shared across calls. Every method that uses it first assigns a fresh
        /// OracleCommand, so parameters from an earlier call never carry over. GetSchemeNameList,
        /// GetSubSchemeNameList, GetSHGList, GetWardList, GetULBName and GetSubWorKOrderDetails
        /// declare their own local command instead.
        /// </summary>
        OracleCommand cmd;
        /// <summary>
        /// Second encryptor instance. GetWardList and GetULBName use it to decrypt user ids, and
        /// GetEditedWorkOrderId uses it to re-encrypt the returned id and decrypt the SHG name.
        /// </summary>
        clsEncr decrypt = new clsEncr();
        SchemeHead scheme = new SchemeHead();

        /// <summary>
        /// Saves a scheme head through INSERTUPDATESCHEMEHEAD, whose cursor returns SchemeID and
        /// Message. It then registers the new head components under that id. The same object that
        /// came in is returned with msg filled from Message, so callers read the outcome from msg
        /// rather than from a return code.
        /// </summary>
        public SchemeHead InsertUpdateSchemeHead(SchemeHead schemehead)
        {
            string Filename = "";
            string Filepath = "";
            string ScannedfilePath = "";
            try
            {
                // When an office-order file name is supplied, it is reduced to a bare file name
                // and placed under the web app's SchemeOfficeOrder folder. With no name, the path
                // parameter below is sent as an empty string.
                if (schemehead.OfficeOrderFileName != null && schemehead.OfficeOrderFileName != "")
                {
                    var exefilename = schemehead.OfficeOrderFileName;
                    // The name is rebuilt in steps: the folder and extension are dropped, the
                    // parts split on '_' are joined with a trailing '_', that last '_' is removed
                    // and the extension is appended. For example, "scan_7_a.pdf" becomes
                    // "scan_7_a", then "scan_7_a_", then "scan_7_a" + ".pdf". The result equals
                    // the input's file-name part, without any folder prefix.
                    var filename = Path.GetFileNameWithoutExtension(schemehead.OfficeOrderFileName);
                    var headfilename = filename.Split('_');
                    foreach (var s in headfilename)
                    {
                        Filename += s + "_";
                    }
                    string exe = Path.GetExtension(exefilename);
                    Filename = Filename.Remove(Filename.Length - 1, 1) + exe;
                    // MapPath resolves the app-relative folder to a physical path through the
                    // current HTTP request. The rebuilt name is then appended by plain string
                    // concatenation.
                    string UploadPath = HttpContext.Current.Server.MapPath("~/SchemeOfficeOrder/");
                    Filepath = UploadPath + Filename;
                }

                DataTable dt = new DataTable();
                clsEncr decr = new clsEncr();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_SchemeHeadId", OracleDbType.Varchar2).Value = schemehead.SchemeHeadId;
                cmd.Parameters.Add("v_SchemeName", OracleDbType.Varchar2).Value = schemehead.SchemeName;
                cmd.Parameters.Add("v_SchemeCode", OracleDbType.Varchar2).Value = schemehead.SchemeCode;
                cmd.Parameters.Add("v_SchemeLimit", OracleDbType.Int32).Value = schemehead.SchemeLimit;
                // The file name is stored exactly as sent, while the path column gets the rebuilt
                // name under the upload folder.
                cmd.Parameters.Add("v_OfficeOrderFileName", OracleDbType.Varchar2).Value = schemehead.OfficeOrderFileName;
                cmd.Parameters.Add("v_OfficeOrderFilePath", OracleDbType.Varchar2).Value = Filepath;
                cmd.Parameters.Add("v_OfficeOrderNo", OracleDbType.Int32).Value = schemehead.OfficeOrderNo;

                cmd.Parameters.Add("v_Remarks", OracleDbType.Varchar2).Value = schemehead.Remarks;
                
                cmd.Parameters.Add("v_status", OracleDbType.Int32).Value = schemehead.Status;
                cmd.Parameters.Add("v_reviewstatus", OracleDbType.Int32).Value = schemehead.Reviewstatus;
                cmd.Parameters.Add("v_isdelete", OracleDbType.Int32).Value = schemehead.Isdelete;
                // CreatedBy arrives AES-encrypted. It is decrypted and converted to an integer for
                // both the creator and the updater parameters. A value that does not decrypt to a
                // number throws before the procedure runs, and the catch below logs it.
                cmd.Parameters.Add("v_userId", OracleDbType.Varchar2).Value = Convert.ToInt32(decr.DecryptStringAES(schemehead.CreatedBy));
                cmd.Parameters.Add("v_updtedBy", OracleDbType.Varchar2).Value = Convert.ToInt32(decr.DecryptStringAES(schemehead.CreatedBy));
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // The result table must hold at least one row. Rows[0] on an empty result throws
                // and falls into the catch.
                dt = ClsOracleDataBase.GetDataTable("INSERTUPDATESCHEMEHEAD ", cmd, "");
                var schemeId = Convert.ToInt32(dt.Rows[0]["SchemeID"]);
                schemehead.msg = dt.Rows[0]["Message"].ToString();
                // A returned SchemeID of 0 skips the component loop. Any other value becomes the
                // parent id of every component sent below.
                if (schemeId != 0)
                {
                    cmd = new OracleCommand();
                    DataTable dt1 = new DataTable();
                    
                    // Only entries whose Status is exactly "N" are sent, with one
                    // ADDUPDATEHEADCOMPONENT call each on a new command. Entries with any other
                    // status are ignored here. The list must be non-null whenever SchemeID is
                    // nonzero, because foreach over null throws.
                    foreach (var Id in schemehead.HeadLimitConfigarr)
                    {
                        if (Id.Status == "N")
                        {
                            cmd = new OracleCommand();
                            cmd.Parameters.Add("v_SchemeID", OracleDbType.Int32).Value = schemeId;
                            cmd.Parameters.Add("v_headcomponent", OracleDbType.Varchar2).Value = Id.SchemeSubHead;
                            cmd.Parameters.Add("v_Status", OracleDbType.Varchar2).Value = Id.Status;
                            DataSet ds1 = ClsOracleDataBase.GetDataSet("ADDUPDATEHEADCOMPONENT", cmd);
                        }
                    }
                }
                return schemehead;
            }
            catch (Exception ex)
            {
                // Logs the exception under the given labels, then rethrows with a bare throw, so
                // the caller gets the original exception and stack trace.
                CommanCls.logerrors("SchemeHeadOrclBAL",
                                    "InsertUpdateSchemeHead",
                                    ex);
                throw;
            }

        }

        /// <summary>
        /// Returns one page of work orders matching the filters. id is the caller's encrypted user
        /// id and is decrypted before the try block, so a decryption failure is not logged by the
        /// catch. PageNo and PageSize are numeric strings. GETWORKORDERDATA fills two cursors: the
        /// page's rows and a single row holding the total count. That count is copied onto every
        /// returned item, so the caller can size a pager from any one of them. No rows gives an
        /// empty list.
        /// </summary>
        public List<WorkOrder> GetWorkOrderData(string id, int WorkOrderId, string PageNo, string PageSize, string WorkOrderNumber, string SchemeName, string ULB, string Status, DateTime? CreatedDate, string CreatedBy,string RequestType,string sortOrder,string flag)
        {  
            DataSet dt;
            clsEncr clsEncr = new clsEncr();
            id = clsEncr.DecryptStringAES(id); 
            List<WorkOrder> workOrders = new List<WorkOrder>();
            try
            {
                CommanCls.informationLog("WorkOrderOrclBAL",
                                         "GetWorkOrderData",
                                         "Decrypt id of user",
                                         "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value =Convert.ToInt32( id);
                // WorkOrderId is already an int, so Convert.ToInt32 returns it unchanged.
                cmd.Parameters.Add("v_WorkOrderId", OracleDbType.Int32).Value = Convert.ToInt32(WorkOrderId);
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = Convert.ToInt32(PageNo);
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = Convert.ToInt32(PageSize);
                cmd.Parameters.Add("v_WorkOrderNumber", OracleDbType.Varchar2).Value = WorkOrderNumber;
                cmd.Parameters.Add("v_SchemeName", OracleDbType.Varchar2).Value = SchemeName;
                cmd.Parameters.Add("v_ULB", OracleDbType.Varchar2).Value = ULB;
                cmd.Parameters.Add("v_status", OracleDbType.Varchar2).Value = Status;
                cmd.Parameters.Add("v_requestType", OracleDbType.Int32).Value = RequestType;
                // An empty CreatedBy filter is passed as "". Otherwise the filter is encrypted
                // with clsEncr.Encrypt, the same scheme whose Decrypt is applied to CreatedName
                // below.
                cmd.Parameters.Add("v_createdby", OracleDbType.Varchar2).Value = CreatedBy == "" ? "" : clsEncr.Encrypt(CreatedBy);
                cmd.Parameters.Add("v_createddate", OracleDbType.Date).Value =  CreatedDate;
                // An empty sort order is replaced by null instead of being sent as an empty
                // string.
                cmd.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = sortOrder == "" ? null : sortOrder;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // The rows are read from Tables[0] and the total count from Tables[1] below,
                // following the order of these two output cursors.
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("WorkOrderOrclBAL",
                                        "GetWorkOrderData",
                                        "SP GETWORKORDERDATA Exe",
                                        "Step 3");
                dt = ClsOracleDataBase.GetDataSet("GETWORKORDERDATA", cmd);
                DataTable result = dt.Tables[0];
                // Count is only read inside the row loop, so an empty page never touches it. A
                // non-empty page needs at least one count row.
                DataTable Count = dt.Tables[1];
                foreach (DataRow row in result.Rows)
                {
                    WorkOrder workorder = new WorkOrder();
                    workorder.WorkOrderId = row["WorkOrderId"].ToString();
                    workorder.WorkOrderNumber = row["WorkOrderNumber"].ToString();
                    workorder.Amount = row["Amount"].ToString();
                    // RELEASEDAMOUNT is optional. A missing column or a null value yields "0.00";
                    // otherwise the decimal is formatted to two places, so 1500.5 becomes
                    // "1500.50". SubWorkOrderTotalAmount follows the same rule.
                    workorder.ReleasedAmount = row.Table.Columns.Contains("RELEASEDAMOUNT") && row["RELEASEDAMOUNT"] != DBNull.Value
                                              ? Convert.ToDecimal(row["RELEASEDAMOUNT"]).ToString("0.00")
                                              : "0.00";
                    workorder.SubWorkOrderTotalAmount = row.Table.Columns.Contains("SubWorkOrderTotalAmount") && row["SubWorkOrderTotalAmount"] != DBNull.Value
                                              ? Convert.ToDecimal(row["SubWorkOrderTotalAmount"]).ToString("0.00")
                                              : "0.00";
                    workorder.SchemeId = row["SchemeId"].ToString();
                    workorder.SchemeName = row["SchemeName"].ToString();
                    workorder.SubSchemeId = row["SubSchemeId"].ToString();
                    workorder.SubSchemeName = row["SubSchemeName"].ToString();
                    // WorkOrderLetterPath is filled from the WorkOrderLetterName column here, not
                    // from a path column.
                    workorder.WorkOrderLetterPath = row["WorkOrderLetterName"].ToString();
                    workorder.WorkOrderNumber = row["WorkOrderNumber"].ToString();
                    workorder.IsSHGApplicable = Convert.ToInt32(row["IsSHGApplicable"]);
                    workorder.ULB = row["ULB"].ToString();
                    workorder.SHGId = row["SHGId"].ToString();
                    // The SHG name passes through CommanCls.DecryptOrDefault, while CreatedName
                    // below uses clsEncr.Decrypt.
                    workorder.SHGName = CommanCls.DecryptOrDefault(row["SHGName"].ToString()); 
                    workorder.WorkOrderCreateBy = row["WorkOrderCreateBy"].ToString();
                    workorder.WorkOrderApplicableBy = row["WorkOrderApplicableBy"].ToString();
                    workorder.WorkOrderStatus = row["Status"].ToString();
                    // An empty ReviewStatus becomes 0; otherwise the text is parsed as an int.
                    // DataRow column lookup ignores case, so "reviewstatus" reads the same column.
                    workorder.ReviewStatus = row["ReviewStatus"].ToString() == "" ? 0 : Convert.ToInt32(row["reviewstatus"].ToString());
                    workorder.RequestType = row["RequestType"].ToString();
                    workorder.CreatedName = clsEncr.Decrypt(row["CreatedName"].ToString());                   
                    // sortdate is formatted twice: DateCreated as "yyyy-MM-dd", and CreatedDate as
                    // "dd-MM-yyyy hh:mm tt", which is a 12-hour time with an AM/PM designator. A
                    // null sortdate throws, because Convert.ToDateTime rejects DBNull.
                    workorder.DateCreated = Convert.ToDateTime(row["sortdate"]).ToString("yyyy-MM-dd");
                    workorder.CreatedDate = Convert.ToDateTime(row["sortdate"]).ToString("dd-MM-yyyy hh:mm tt");
                    workorder.WardId = row["WardId"].ToString();
                    workorder.WardName = row["WardName"].ToString();
                    workorder.WorkType = row["WorkType"].ToString();
                    workorder.WOMenDays = row["WOMenDays"].ToString();
                    // A null ParentId becomes 0 in list results. GetEditedWorkOrderId keeps it
                    // null instead.
                    workorder.ParentId = row["ParentId"] == DBNull.Value ? 0 : Convert.ToInt32(row["ParentId"]);
                    // WorkOrderStatus and, below, IsSHGApplicable and CANCREATESUBWO are converted
                    // without null checks, so the procedure must return values for them on every
                    // row.
                    workorder.WorkOrderStatusNumber = Convert.ToInt32(row["WorkOrderStatus"]);
                    // Every item carries the same total taken from the first row of the count
                    // cursor.
                    workorder.WorkOrderListCount = Convert.ToInt32(Count.Rows[0]["count"].ToString());
                    // Start and end dates are optional. Empty text gives "". Otherwise the value
                    // is written as "yyyy-MM-dd" in StartDate/EndDate and as "dd-MM-yyyy" in the
                    // Formated fields.
                    workorder.StartDate = row["StartDate"].ToString() != "" ? Convert.ToDateTime(row["StartDate"]).ToString("yyyy-MM-dd") : "";
                    workorder.EndDate = row["EndDate"].ToString() != "" ? Convert.ToDateTime(row["EndDate"]).ToString("yyyy-MM-dd") : "";
                    workorder.FormatedStartDate = row["StartDate"].ToString() == "" ? "": Convert.ToDateTime(row["StartDate"]).ToString("dd-MM-yyyy");
                    workorder.FormatedEndDate = row["EndDate"].ToString() == "" ? "" : Convert.ToDateTime(row["EndDate"]).ToString("dd-MM-yyyy");
                    workorder.CanCreateSubWO =Convert.ToInt32(row["CANCREATESUBWO"]);
                    workOrders.Add(workorder);
                }

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SchemeHeadOrclBAL",
                                    "GetSchemeHeadData",
                                    ex);
                throw;
            }
            // Reached only when nothing threw, so this log marks a successful read.
            CommanCls.informationLog("WorkOrderOrclBAL",
                                     "GetWorkOrderData",
                                     "Return Work order data from Table",
                                     "Step 4");
            return workOrders;
        }
        /// <summary>
        /// Loads one work order by a plain integer id, which is not encrypted, unlike most ids in
        /// this class. Only the first row is read. When the cursor returns no rows, a new WorkOrder
        /// with default values is returned rather than null.
        /// </summary>
        public WorkOrder GetWorkOrderById(int WorkOrderId)
        {
            DataTable dt;
            WorkOrder workorder = new WorkOrder();
            try
            {
                CommanCls.informationLog("WorkOrderOrclBAL",
                                         "GetWorkOrderById",
                                         "",
                                         "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_WorkOrderId", OracleDbType.Int32).Value = WorkOrderId;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GetWorkOrderById", cmd, "branchMaster");
                if (dt.Rows.Count > 0)
                {
                    workorder.WorkOrderId = dt.Rows[0]["WorkOrderId"].ToString();
                    workorder.WorkOrderNumber = dt.Rows[0]["WorkOrderNumber"].ToString();
                    workorder.Amount = dt.Rows[0]["Amount"].ToString();
                    workorder.WorkOrderLetterName = dt.Rows[0]["WorkOrderLetterName"].ToString();
                    workorder.WorkOrderLetterPath = dt.Rows[0]["WorkOrderLetterPath"].ToString();
                    workorder.ULB = dt.Rows[0]["ULB"].ToString();
                    workorder.SchemeId = dt.Rows[0]["SchemeId"].ToString();
                    workorder.SubSchemeId = dt.Rows[0]["SubSchemeId"].ToString();
                    workorder.WorkOrderCreateBy = dt.Rows[0]["WorkOrderCreateBy"].ToString();
                    workorder.WorkOrderApplicableBy = dt.Rows[0]["WorkOrderApplicableBy"].ToString();
                    workorder.IsSHGApplicable = Convert.ToInt32(dt.Rows[0]["IsSHGApplicable"]);
                    workorder.SHGId = dt.Rows[0]["SHGId"].ToString();
                    workorder.WorkOrderStatus = Convert.ToString(dt.Rows[0]["WorkOrderStatus"]);
                    // An empty CreatedBy is reported as "Admin".
                    workorder.CreatedBy = dt.Rows[0]["CreatedBy"].ToString() == "" ? "Admin" : dt.Rows[0]["CreatedBy"].ToString();
                    workorder.CreatedDate = Convert.ToString(dt.Rows[0]["CreatedDate"]);
                    workorder.UpdatedBy = dt.Rows[0]["UpdatedBy"].ToString();
                    workorder.UpdatedDate = Convert.ToString(dt.Rows[0]["UpdatedDate"]);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return workorder;
        }

        /// <summary>
        /// Inserts or updates a work order or sub work order through
        /// UDPINSERTUPDATEWorkOrderMASTER. The procedure's Message, IsError and CurrentId are
        /// written back onto the same object, which is returned. The incoming WorkOrderId is either
        /// "0" for a new record or an AES-encrypted id, such as the one GetEditedWorkOrderId
        /// returns. A supplied letter name is rebuilt and combined with the WorkOrderOfficeLetter
        /// folder, and a missing setting throws before any database call.
        /// </summary>
        public WorkOrder SaveWorkOrderDetails(WorkOrder workOrder)
        {
            try
            {
                CommanCls.informationLog("WorkOrderOrclBAL",
                                         "SaveWorkOrderDetails",
                                         "Function Start to save work order details",
                                         "Step 2");
                string Filename = "";
                string Filepath = "";
                string ScannedfilePath = "";
                // The name is rebuilt the same way as in InsertUpdateSchemeHead: "wo_12.pdf" stays
                // "wo_12.pdf" and any folder prefix is dropped. With no letter name, both the name
                // and the path are sent as "".
                if (workOrder.WorkOrderLetterName != null && workOrder.WorkOrderLetterName != "")
                {
                    var exefilename = workOrder.WorkOrderLetterName;
                    var filename = Path.GetFileNameWithoutExtension(workOrder.WorkOrderLetterName);
                    var headfilename = filename.Split('_');
                    foreach (var s in headfilename)
                    {
                        Filename += s + "_";
                    }
                    string exe = Path.GetExtension(exefilename);
                    Filename = Filename.Remove(Filename.Length - 1, 1) + exe;
                    // GetFileStreamAsync opens letters from the folder in this same setting, so
                    // stored paths and later reads point at one folder only while both use this
                    // key.
                    string UploadPath = ConfigurationManager.AppSettings["WorkOrderOfficeLetter"];
                    if (string.IsNullOrEmpty(UploadPath))
                    {
                        throw new Exception("file path not found");
                    }
                    // Path.Combine adds a separator when the setting lacks one. The rebuilt name
                    // carries no folder or root, so it cannot replace the base folder.
                    Filepath = System.IO.Path.Combine(UploadPath, Filename);
                }

                cmd = new OracleCommand();
                string workorderId = "0";
                // "0" marks a new work order. Any other value is treated as an encrypted id and
                // decrypted to its numeric string.
                if (workOrder.WorkOrderId != "0")
                {
                    workorderId = clsEncr.DecryptStringAES(workOrder.WorkOrderId);
                }
                else
                {
                    workOrder.WorkOrderId = "0";
                }
                // A non-blank SubWorkOrderNumber takes precedence, so a sub work order is stored
                // under its own number instead of the parent's.
                var woNumber = string.IsNullOrWhiteSpace(workOrder.SubWorkOrderNumber) ? workOrder.WorkOrderNumber : workOrder.SubWorkOrderNumber;
                // A positive ParentId forces the id sent to 0 even when an existing id was
                // decrypted, so the procedure receives a new record under p_ParentId. For example,
                // ParentId 12 with WorkOrderId decrypting to 40 sends p_WorkOrderId 0 and
                // p_ParentId 12. A null ParentId compares false and keeps the decrypted id.
                cmd.Parameters.Add("p_WorkOrderId", OracleDbType.Int32).Value = workOrder.ParentId > 0 ? 0 : Convert.ToInt32(workorderId);
                cmd.Parameters.Add("p_WorkOrderNumber", OracleDbType.Varchar2).Value = woNumber;
                cmd.Parameters.Add("p_Amount", OracleDbType.Varchar2).Value = workOrder.Amount;
                cmd.Parameters.Add("p_SchemeId", OracleDbType.Varchar2).Value = workOrder.SchemeId;
                cmd.Parameters.Add("p_SubSchemeId", OracleDbType.Varchar2).Value = workOrder.SubSchemeId;
                cmd.Parameters.Add("p_ULB", OracleDbType.Varchar2).Value = workOrder.ULB;
                cmd.Parameters.Add("p_Reviewstatus", OracleDbType.Int32).Value = workOrder.ReviewStatus;
                cmd.Parameters.Add("p_WorkOrderStatus", OracleDbType.Varchar2).Value = workOrder.WorkOrderStatus;
                cmd.Parameters.Add("p_WorkOrderCreateBy", OracleDbType.Varchar2).Value = workOrder.WorkOrderCreateBy;
                cmd.Parameters.Add("p_WorkOrderApplicableBy", OracleDbType.Varchar2).Value = workOrder.WorkOrderApplicableBy;
                cmd.Parameters.Add("p_ISSHGAPPLICABLE", OracleDbType.Int32).Value = workOrder.IsSHGApplicable;
                cmd.Parameters.Add("p_SHGId", OracleDbType.Varchar2).Value = workOrder.SHGId;
                // The rebuilt name, not the raw WorkOrderLetterName, is stored alongside the
                // combined path.
                cmd.Parameters.Add("p_WorkOrderLetterName", OracleDbType.Varchar2).Value = Filename;
                cmd.Parameters.Add("p_WorkOrderLetterPath", OracleDbType.Varchar2).Value = Filepath;
                cmd.Parameters.Add("p_WardId", OracleDbType.Varchar2).Value = workOrder.WardId;
                cmd.Parameters.Add("p_WorkType", OracleDbType.Varchar2).Value = workOrder.WorkType;
                cmd.Parameters.Add("P_WOMenDays", OracleDbType.Varchar2).Value = workOrder.WOMenDays;
                // Start and end dates are sent as text in whatever format the caller supplied.
                // GetEditedWorkOrderId returns them as "yyyy-MM-dd".
                cmd.Parameters.Add("p_STARTDATE", OracleDbType.Varchar2).Value = workOrder.StartDate;
                cmd.Parameters.Add("p_ENDDATE", OracleDbType.Varchar2).Value = workOrder.EndDate;
                cmd.Parameters.Add("p_LoggedInUser", OracleDbType.Int32).Value = workOrder.LoggedInUser;
                cmd.Parameters.Add("p_CreatedBy", OracleDbType.Varchar2).Value = workOrder.CreatedBy;
                cmd.Parameters.Add("p_UpdtedBy", OracleDbType.Varchar2).Value = workOrder.UpdatedBy;
                // true sends 1 and anything else sends 0, the same flag GetEditedWorkOrderId reads
                // back as CloseWorkOrder.
                cmd.Parameters.Add("p_CloseWorkOrder", OracleDbType.Int32).Value = workOrder.CloseWorkOrder == true ? 1 : 0;
                // A null or empty remark is sent as "".
                cmd.Parameters.Add("p_Remark", OracleDbType.Varchar2).Value = string.IsNullOrEmpty(workOrder.Remark) ? "" : workOrder.Remark;
                cmd.Parameters.Add("p_ParentId", OracleDbType.Int32).Value = workOrder.ParentId;
                cmd.Parameters.Add("p_Reason", OracleDbType.Varchar2).Value = workOrder.Reason;
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("WorkOrderOrclBAL",
                                         "SaveWorkOrderDetails",
                                         "SP UDPINSERTUPDATEWorkOrderMASTER Exe",
                                         "Step 3");
                // Only the first row of the first table is read. Message, IsError and CurrentId
                // must be present and non-null there, and CurrentId is copied to
                // CurrentWorkOrderId.
                DataSet dt = ClsOracleDataBase.GetDataSet("UDPINSERTUPDATEWorkOrderMASTER", cmd);
                workOrder.msg = dt.Tables[0].Rows[0]["Message"].ToString();
                // Convert.ToBoolean maps a numeric column to false for 0 and true for any other
                // number. Text must read "True" or "False".
                workOrder.isError= Convert.ToBoolean(dt.Tables[0].Rows[0]["IsError"]);
                workOrder.CurrentWorkOrderId = Convert.ToInt32(dt.Tables[0].Rows[0]["CurrentId"]);
                // Writes back the number actually sent, which is the sub work order number when
                // one was given.
                workOrder.WorkOrderNumber = woNumber;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // Only successful saves reach this log, because an exception leaves the method before
            // it.
            CommanCls.informationLog("WorkOrderOrclBAL",
                                         "SaveWorkOrderDetails",
                                         "Function End to save work order details",
                                         "Step 4 End");
            return workOrder;
        }
        /// <summary>
        /// Lists schemes for a customer id given as plain numeric text, which is converted with
        /// Convert.ToInt32 (null becomes 0). SCHEMEHEADID and SCHEMENAME are mapped into Schemelist
        /// items. A local command hides the shared field, and an empty result gives an empty list.
        /// </summary>
        public List<Schemelist> GetSchemeNameList(string custId)
        {
            try
            {
                CommanCls.informationLog("WorkOrderOrclBAL",
                                        "GetSchemeNameList",
                                        "Function Start to Get Scheme Name List",
                                        "Step 2");
                DataTable dt;
                var schemelistList = new List<Schemelist>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_custId", OracleDbType.Int32).Value = Convert.ToInt32(custId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("WorkOrderOrclBAL",
                                        "GetSchemeNameList",
                                        "SP GETALLSCHEMES Exe",
                                        "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GETALLSCHEMES", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    Schemelist schemelist = new Schemelist();
                    // The id is parsed from text, so a null SCHEMEHEADID becomes "" and throws
                    // FormatException.
                    schemelist.SchemeHeadId = Convert.ToInt32(dr["SCHEMEHEADID"].ToString());
                    schemelist.Schemename = dr["SCHEMENAME"].ToString();
                    schemelistList.Add(schemelist);
                }
                CommanCls.informationLog("WorkOrderOrclBAL",
                                        "GetSchemeNameList",
                                        "Function End to Get Scheme Name List",
                                        "Step 4 End");
                return schemelistList;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }
        /// <summary>
        /// Lists the sub-schemes of a scheme. GETSUBSCHEMES rows map LIMITHEADCOMPONENTID to
        /// SubSchemeId and HEADCOMPONENT to the name. SchemeId is plain numeric text, and null
        /// converts to 0.
        /// </summary>
        public List<SubSchemeList> GetSubSchemeNameList(string SchemeId)
        {
            try
            {
                CommanCls.informationLog("WorkOrderOrclBAL",
                                        "GetSchemeNameList",
                                        "Function Start to Get Sub Scheme Name List",
                                        "Step 2");
                DataTable dt;
                var subschemeLists = new List<SubSchemeList>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_Schemeid", OracleDbType.Int32).Value = Convert.ToInt32(SchemeId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("WorkOrderOrclBAL",
                                        "GetSchemeNameList",
                                        "SP GETSUBSCHEMES Exe",
                                        "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GETSUBSCHEMES", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    SubSchemeList subschemeList = new SubSchemeList();
                    subschemeList.SubSchemeId = Convert.ToInt32(dr["LIMITHEADCOMPONENTID"].ToString());
                    subschemeList.SubSchemename = dr["HEADCOMPONENT"].ToString();
                    subschemeLists.Add(subschemeList);
                }
                CommanCls.informationLog("WorkOrderOrclBAL",
                                        "GetSchemeNameList",
                                        "Function End to Get Sub Scheme Name List",
                                        "Step 4 End");
                return subschemeLists;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Lists SHG payees for a user. The decrypted user id is handed to an Int32 parameter as
        /// text, and the Oracle provider converts it when the command runs. PAYEEID becomes SHGId,
        /// and payee names are decrypted with clsEncr.Decrypt.
        /// </summary>
        public List<SHGList> GetSHGList(string userId)
        {
            try
            {
                CommanCls.informationLog("WorkOrderOrclBAL",
                                           "GetSHGList",
                                           "Function Start to Get SHG List",
                                           "Step 2");
                DataTable dt;
                var SHGListLists = new List<SHGList>();
                OracleCommand cmd = new OracleCommand();
                clsEncr clsEncr = new clsEncr();
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = clsEncr.DecryptStringAES(userId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("WorkOrderOrclBAL",
                                           "GetSHGList",
                                           "SP GETSHGAPPLICABLE Exe",
                                           "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GETSHGAPPLICABLE", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    SHGList shgList = new SHGList();
                    shgList.SHGId = Convert.ToInt32(dr["PAYEEID"].ToString());
                    shgList.SHGName = clsEncr.Decrypt(dr["PAYEENAME"].ToString());
                    SHGListLists.Add(shgList);
                }
                CommanCls.informationLog("WorkOrderOrclBAL",
                                           "GetSHGList",
                                           "Function End to Get SHG List",
                                           "Step 4 End");
                return SHGListLists;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }



        /// <summary>
        /// Deletes a work order through DELETEWORKORDER and returns the procedure's Message text.
        /// All three arguments arrive AES-encrypted, and each must decrypt to an integer or
        /// Convert.ToInt32 throws before the call. The result table needs at least one row for
        /// Rows[0]. Exceptions are rethrown unchanged and skip the end log.
        /// </summary>
        public string DeleteWorkOrderDataById(string WorkorderId,string LoggedinUserId,string ReviewStatus)
        {
            string DeleteMsg = string.Empty;
            try
            {
                CommanCls.informationLog("WorkOrderOrclBAL",
                                       "GetSHGList",
                                       "Function Start to Delete Work Order Data by Id",
                                       "Step 2");
                WorkorderId = clsEncr.DecryptStringAES(WorkorderId);
                LoggedinUserId = clsEncr.DecryptStringAES(LoggedinUserId);
                ReviewStatus = clsEncr.DecryptStringAES(ReviewStatus);

                cmd = new OracleCommand();
                cmd.Parameters.Add("v_WorkOrderId", OracleDbType.Int32).Value = Convert.ToInt32(WorkorderId);
                cmd.Parameters.Add("v_LoggedinUserId", OracleDbType.Int32).Value = Convert.ToInt32(LoggedinUserId);
                cmd.Parameters.Add("v_ReviewStatus", OracleDbType.Int32).Value = Convert.ToInt32(ReviewStatus);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("WorkOrderOrclBAL",
                                       "GetSHGList",
                                       "SP DELETEWORKORDER Exe",
                                       "Step 3");
                DataTable dt =ClsOracleDataBase.GetDataTable("DELETEWORKORDER", cmd, "delete");
                DeleteMsg = dt.Rows[0]["Message"].ToString();
            }
            catch (Exception ex)
            {

                throw;
            }
            CommanCls.informationLog("WorkOrderOrclBAL",
                                       "GetSHGList",
                                       "Function End Delete Work Order Data by Id",
                                       "Step 4 End");
            return DeleteMsg;

        }

        /// <summary>
        /// Lists wards for a user, decrypting the encrypted user id with the shared decrypt field.
        /// WardId is kept as text, and WardName comes from the WARDNUMBER column.
        /// </summary>
        public List<WardMaster> GetWardList(string UserId)
        {
            try
            {
                CommanCls.informationLog("WorkOrderOrclBAL",
                                        "GetWardList",
                                        "Functon start to get Ward List",
                                        "Step 2");
                UserId = decrypt.DecryptStringAES(UserId);
                DataTable dt;
                var WardList = new List<WardMaster>();
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("WorkOrderOrclBAL",
                                        "GetWardList",
                                        "SP GETALLWard Exe",
                                        "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GETALLWard", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    WardMaster wardList = new WardMaster();
                    wardList.WardId = dr["WardId"].ToString();
                    wardList.WardName = dr["WARDNUMBER"].ToString();
                    WardList.Add(wardList);
                }
                CommanCls.informationLog("WorkOrderOrclBAL",
                                        "GetWardList",
                                        "Functon End to get Ward List",
                                        "Step 4 End");
                return WardList;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Returns the ULB name for an encrypted user id, read from ULBNAME in the first row of the
        /// first table. If the procedure returns no row, Rows[0] throws instead of the method
        /// returning an empty string.
        /// </summary>
        public string GetULBName(string UserId)
        {
            try
            {
                CommanCls.informationLog("WorkOrderOrclBAL",
                                        "GetEditedWorkOrderId",
                                        "Decrypt userid and fetch ULB name",
                                        "Step 2");
                UserId = decrypt.DecryptStringAES(UserId);
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("WorkOrderOrclBAL",
                                        "GetEditedWorkOrderId",
                                        "SP GetULBName exe",
                                        "Step 3");
                DataSet ulbname = ClsOracleDataBase.GetDataSet("GetULBName", cmd);
                string ULBName = ulbname.Tables[0].Rows[0]["ULBNAME"].ToString();
                CommanCls.informationLog("WorkOrderOrclBAL",
                                        "GetEditedWorkOrderId",
                                        "Successfully retrive the ulb name for given user id",
                                        "Step 4");
                return ULBName;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Returns the number and amount of each sub work order under a work order whose id is
        /// plain numeric text. A null DataSet, or one with no tables, yields an empty list.
        /// </summary>
        public List<WorkOrder> GetSubWorKOrderDetails(string WorkOrderId)
        {
            var workOrders = new List<WorkOrder>();

            try
            {
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("p_WorkOrderId", OracleDbType.Int32).Value = Convert.ToInt32(WorkOrderId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                DataSet dt = ClsOracleDataBase.GetDataSet("GetSubWoData", cmd);

                if (dt != null && dt.Tables.Count > 0)
                {
                    foreach (DataRow row in dt.Tables[0].Rows) 
                    {
                        WorkOrder workorder = new WorkOrder();
                        workorder.WorkOrderNumber = row["WorkOrderNumber"].ToString();
                        // A null Amount is reported as "0" rather than "".
                        workorder.Amount = row["Amount"] != DBNull.Value
                             ? row["Amount"].ToString()
                             : "0";

                        workOrders.Add(workorder);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is replaced by a new Exception whose message is the original message
                // with a prefix. Only that text is carried over.
                throw new Exception("Error in GetSubWorkOrderDetails: " + ex.Message);
            }

            return workOrders;
        }

        /// <summary>
        /// Loads one work order for editing. WorkOrderId arrives AES-encrypted, and CreatedSubWO is
        /// sent as 1 or 0 in v_isSubWO. The returned WorkOrderId is re-encrypted, so it can be
        /// posted back to SaveWorkOrderDetails, which decrypts any id other than "0". With no row,
        /// an empty WorkOrder is returned.
        /// </summary>
        public WorkOrder GetEditedWorkOrderId(string WorkOrderId,bool CreatedSubWO)
        {
            try
            {
                CommanCls.informationLog("WorkOrderOrclBAL",
                                        "GetEditedWorkOrderId",
                                        "Decrypt Work order id to fetch the data",
                                        "Step 5");
                WorkOrderId = clsEncr.DecryptStringAES(WorkOrderId);
                WorkOrder workorder = new WorkOrder();
                DataTable dt;
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_WorkOrder", OracleDbType.Int32).Value = Convert.ToInt32(WorkOrderId);
                cmd.Parameters.Add("v_isSubWO", OracleDbType.Int32).Value = CreatedSubWO == true ? 1 : 0;
               cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("WorkOrderOrclBAL",
                                        "GetEditedWorkOrderId",
                                        "SP GETEDITEDWORKORDERBYID Exe",
                                        "Step 6");
                dt = ClsOracleDataBase.GetDataTable("GETEDITEDWORKORDERBYID", cmd, "edit");
                if (dt.Rows.Count > 0)
                {
                    // The numeric id goes back out in the same encrypted form the other methods
                    // decrypt. An empty id stays empty.
                    workorder.WorkOrderId = dt.Rows[0]["WorkOrderId"].ToString() == "" ? "" : decrypt.EncryptStringAES(dt.Rows[0]["WorkOrderId"].ToString());
                    workorder.WorkOrderNumber = dt.Rows[0]["WorkOrderNumber"].ToString();
                    workorder.Amount = dt.Rows[0]["Amount"].ToString();
                    workorder.WorkOrderCreateBy = dt.Rows[0]["WorkOrderCreateBy"].ToString();
                    workorder.WorkOrderApplicableBy = dt.Rows[0]["WorkOrderApplicableBy"].ToString();
                    workorder.SchemeId = dt.Rows[0]["SchemeId"].ToString();
                    workorder.SchemeName = dt.Rows[0]["SchemeName"].ToString();
                    workorder.WorkOrderLetterName = dt.Rows[0]["WorkOrderLetterName"].ToString();
                    workorder.WorkOrderLetterPath = dt.Rows[0]["WorkOrderLetterPath"].ToString();
                    workorder.SubSchemeId = dt.Rows[0]["SubSchemeId"].ToString();
                    workorder.SubSchemeName = dt.Rows[0]["SubSchemeName"].ToString();
                    workorder.SHGId = dt.Rows[0]["SHGId"].ToString();
                    // DecryptCheck is used here, a different clsEncr method from the
                    // DecryptOrDefault used in GetWorkOrderData.
                    workorder.SHGName = decrypt.DecryptCheck(dt.Rows[0]["SHGName"].ToString());
                    workorder.IsSHGApplicable = Convert.ToInt32(dt.Rows[0]["IsSHGApplicable"].ToString());
                    // ULB holds the name from the ULBNAME column, while UlbId and ULBChildId below
                    // carry the numeric ids.
                    workorder.ULB = dt.Rows[0]["ULBNAME"].ToString();
                    workorder.WardId = dt.Rows[0]["WardId"].ToString();
                    workorder.WorkType = dt.Rows[0]["WorkType"].ToString();
                    workorder.WOMenDays = dt.Rows[0]["WOMenDays"].ToString();
                    workorder.StartDate = dt.Rows[0]["StartDate"].ToString() == "" ? "" : Convert.ToDateTime(dt.Rows[0]["StartDate"]).ToString("yyyy-MM-dd");
                    workorder.EndDate = dt.Rows[0]["EndDate"].ToString() == "" ? "" : Convert.ToDateTime(dt.Rows[0]["EndDate"]).ToString("yyyy-MM-dd");
                    workorder.FormatedStartDate = dt.Rows[0]["StartDate"].ToString() == "" ? "" : Convert.ToDateTime(dt.Rows[0]["StartDate"]).ToString("dd-MM-yyyy");
                    workorder.FormatedEndDate = dt.Rows[0]["EndDate"].ToString() == "" ? "":Convert.ToDateTime(dt.Rows[0]["EndDate"]).ToString("dd-MM-yyyy");
                    workorder.CreatedBy = dt.Rows[0]["CreatedBy"].ToString();
                    // Convert.ToBoolean needs a non-null CloseWorkOrder. A numeric 0 gives false,
                    // and SaveWorkOrderDetails sends the flag back as 1 or 0.
                    workorder.CloseWorkOrder = Convert.ToBoolean(dt.Rows[0]["CloseWorkOrder"]);
                    workorder.Remark = dt.Rows[0]["Remark"].ToString();
                    workorder.WorkOrderStatus = dt.Rows[0]["WorkOrderStatus"].ToString();
                    // A null ParentId stays null here, unlike in GetWorkOrderData.
                    // SaveWorkOrderDetails then treats the record as having no parent and keeps
                    // its decrypted id.
                    workorder.ParentId = dt.Rows[0]["ParentId"] != DBNull.Value ? Convert.ToInt32(dt.Rows[0]["ParentId"]) : (int?)null;
                    workorder.Reason = dt.Rows[0]["Reason"].ToString();
                    // An empty ReviewStatus becomes 0. The conditional yields an object, so
                    // Convert.ToInt32 accepts either the boxed 0 or the raw column value. ULBID
                    // and ULBCHILDID follow the same rule.
                    workorder.ReviewStatus = Convert.ToInt32(dt.Rows[0]["ReviewStatus"].ToString() == "" ? 0 : dt.Rows[0]["ReviewStatus"]);
                    // A null SubWorkOrderNumber stays null, so SaveWorkOrderDetails falls back to
                    // WorkOrderNumber when this object is saved again.
                    workorder.SubWorkOrderNumber = dt.Rows[0]["SubWorkOrderNumber"] == DBNull.Value ? null : dt.Rows[0]["SubWorkOrderNumber"].ToString();
                    workorder.UlbId = Convert.ToInt32(dt.Rows[0]["ULBID"].ToString() == "" ? 0 : dt.Rows[0]["ULBID"]);
                    workorder.ULBChildId= Convert.ToInt32(dt.Rows[0]["ULBCHILDID"].ToString() == "" ? 0 : dt.Rows[0]["ULBCHILDID"]);
                    
                }

                CommanCls.informationLog("WorkOrderOrclBAL",
                                       "GetEditedWorkOrderId",
                                       "Successfully retrieve the work order data",
                                       "Step 7 End");
                return workorder;

            }
            catch (Exception ex)
            {

                throw;
            }
        }


        /// <summary>
        /// Returns the raw table that UDPGetImportFileData produces for an encrypted user id and a
        /// master type name, without mapping it. Decryption runs before the try, so its failures
        /// propagate directly.
        /// </summary>
        public DataTable GetAndInsertImportFileData(string userId,string masterName)
        {
            DataTable dt=new DataTable();
            clsEncr clsEncr = new clsEncr();
            string UserId = clsEncr.DecryptStringAES(userId);
            try
            {   
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                cmd.Parameters.Add("v_masterType", OracleDbType.Varchar2).Value = masterName;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("UDPGetImportFileData", cmd, "");
            }
            catch (Exception)
            {

                throw;
            }
            return dt;
        }

        /// <summary>
        /// Returns branch rows for export. BranchId and UserId arrive encrypted and must decrypt to
        /// numeric text; an empty result of decryption is sent as 0. Each returned BranchId is
        /// re-encrypted with a local clsEncr that hides the decrypt field. An empty result gives an
        /// empty list.
        /// </summary>
        public List<BranchModel> GetBranchMasterExport(string BranchId, string BankName, string BranchName, string BranchCode, string BICCode, string Correspondent, string CreatedDate, string CreatedName, string RequestType, string BranchNewStatus, string sortOrder, string UserId)
        {
            BranchId = clsEncr.DecryptStringAES(BranchId);
            UserId = clsEncr.DecryptStringAES(UserId);
            DAL.clsEncr decrypt = new DAL.clsEncr();
            DataTable dt;
            List<BranchModel> list = new List<BranchModel>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_branchId", OracleDbType.Int32).Value = BranchId == "" ? 0 : Convert.ToInt32(BranchId);
                cmd.Parameters.Add("v_BankName", OracleDbType.Varchar2).Value = BankName;
                cmd.Parameters.Add("v_BranchName", OracleDbType.Varchar2).Value = BranchName;
                cmd.Parameters.Add("v_BranchCode", OracleDbType.Varchar2).Value = BranchCode;
                cmd.Parameters.Add("v_BICCode", OracleDbType.Varchar2).Value = BICCode;
                cmd.Parameters.Add("v_CreatedBy", OracleDbType.Varchar2).Value = CreatedName;
                // CreatedDate, RequestType and BranchNewStatus are strings placed into Date and
                // Int32 parameters, so the provider converts them when the command runs.
                cmd.Parameters.Add("v_CreatedDate", OracleDbType.Date).Value = CreatedDate;
                cmd.Parameters.Add("v_RequestType", OracleDbType.Int32).Value = RequestType;
                cmd.Parameters.Add("v_Status", OracleDbType.Int32).Value = BranchNewStatus;
                cmd.Parameters.Add("v_CorespondentBank", OracleDbType.Varchar2).Value = Correspondent;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = sortOrder;
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = UserId == "" ? 0 : Convert.ToInt32(UserId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GetBranchMasterForExport", cmd, "");
                if (dt.Rows.Count > 0)
                {
                    list = (from DataRow dr in dt.Rows
                            select new BranchModel()
                            {
                                // IsBranchExistInAccount is parsed from text with
                                // Convert.ToBoolean, which accepts only "True" or "False" in any
                                // case, so a value such as "1" throws FormatException.
                                // IsBranchDisabled is set to false on every row. An empty
                                // updateddate gives "". An empty ReviewStatus gives 0.
                                BranchId = dr["BranchId"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["BranchId"].ToString()),
                                BranchName = dr["BranchName"].ToString(),
                                Correspondent = dr["CorrespondentBank"].ToString(),
                                BankName = dr["BankName"].ToString(),
                                BranchCode = dr["BranchCode"].ToString(),
                                BICCode = dr["BICCode"].ToString(),
                                MICRCode = dr["MICRCode"].ToString(),
                                IFSCCode = dr["IFSCCode"].ToString(),
                                Country = Convert.ToString(dr["countryname"]),
                                State = Convert.ToString(dr["statename"]),
                                City = Convert.ToString(dr["CityName"]),
                                CountryId = Convert.ToInt32(dr["CountryId"]),
                                StateId = Convert.ToInt32(dr["StateId"]),
                                CityId = Convert.ToInt32(dr["CityId"]),
                                Address1 = dr["Address1"].ToString(),
                                Address2 = dr["Address2"].ToString(),
                                IsBranchExistInAccount = Convert.ToBoolean(dr["IsBranchExistInAccount"].ToString()),
                                CreatedName = dr["FirstName"].ToString(),
                                DateCreated = Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd"),
                                CreatedDate = Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt"),
                                UpdatedName = dr["UpdatedName"].ToString(),
                                UpdatedDate = dr["updateddate"].ToString() == "" ? "" : Convert.ToDateTime(dr["updateddate"]).ToString("dd-MM-yyyy hh:mm tt"),
                                IsBranchDisabled = false,
                                Status = dr["BranchStatus"].ToString(),
                                RequestType = dr["RequestType"].ToString(),
                                ReviewStatus = Convert.ToInt32(dr["ReviewStatus"].ToString() == "" ? 0 : dr["ReviewStatus"]),
                                CreatedBy = dr["CreatedBy"].ToString(),
                                RTGS = dr["ISRTGSENABLE"].ToString()
                            }).ToList();
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return list;
        }
        /// <summary>
        /// Opens a stored letter for reading from the folder in the WorkOrderOfficeLetter setting,
        /// the same folder SaveWorkOrderDetails combines letter names with. It returns null when
        /// the setting is missing, when the name resolves outside that folder, or when the file
        /// does not exist. The caller owns the returned stream and must dispose it.
        /// </summary>
        public FileStream GetFileStreamAsync(string filename)
        {
            try
            {
                string serverPath = ConfigurationManager.AppSettings["WorkOrderOfficeLetter"];
                if (string.IsNullOrEmpty(serverPath))
                {
                    return null;
                }
                string basePath = System.IO.Path.GetFullPath(serverPath);
                // Appending the separator makes the prefix check stop at a folder boundary. With
                // base "C:\Letters\", the path "C:\Letters2\a.pdf" does not match, though it would
                // match "C:\Letters".
                if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                {
                    basePath += System.IO.Path.DirectorySeparatorChar;
                }
                // GetFullPath resolves ".." segments, so "..\x.pdf" becomes a path beside the
                // folder and fails the prefix check. A rooted name makes Combine return that name
                // unchanged, and it is rejected the same way unless it lies inside the folder. The
                // comparison ignores case.
                string filePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, filename));
                if (!filePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
                if (File.Exists(filePath))
                {
                    // The three-argument FileStream constructor uses FileShare.Read, so other
                    // readers can open the file at the same time while writers are refused.
                    return new FileStream(filePath, FileMode.Open, FileAccess.Read);
                }

                return null;
            }
            catch (Exception ex)
            {
                // Any failure is wrapped with the original exception kept as the inner exception.
                // This includes a null filename rejected by Path.Combine and a path that
                // GetFullPath cannot resolve.
                throw new Exception("An error occurred while accessing the file", ex);
            }
        }
    }
}
