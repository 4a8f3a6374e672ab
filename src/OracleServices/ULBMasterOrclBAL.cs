/*
 * Maps ULB master records, their child rows, child limits and state and district lookups between
 * model objects and Oracle stored procedures. Each method fills an OracleCommand with input values
 * and ref cursor output parameters, passes it with a procedure name to
 * ClsOracleDataBase.GetDataSet, and copies columns of the returned tables into model lists,
 * turning empty dates into "" and other dates into "dd-MM-yyyy hh:mm tt" text. SaveULBDetails
 * writes the master row first and, only when the procedure returns a nonzero CurrentId, calls
 * InsertUpdate to write the children under that id. The two write methods turn exceptions into
 * "Error: " strings, while the readers log and rethrow.
 */
using LMSBankApi.DAL;
using Oracle.ManagedDataAccess.Client;
using LMSBankApi.Models;
using LMSBankApi.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;


namespace LMSBankApi.OracleServices
{
    public class ULBMasterOrclBAL
    {
        /// <summary>
        /// Instance whose DecryptStringAES turns incoming encoded user and ULB ids into the number
        /// strings that Convert.ToInt32 needs, and whose Decrypt is applied to CreatedBy and
        /// UpdatedBy in GetULBData. Several methods create their own local clsEncr instance instead
        /// of using this one.
        /// </summary>
        clsEncr clsEncr = new clsEncr();
        clsEncr decrypt = new clsEncr();

        /// <summary>
        /// Per-call state kept on the instance: each method that uses it assigns a fresh command
        /// before adding parameters, so its value only matters during one call. GetDistrictsByState
        /// and UpdateULBChildLimit use a local command instead and leave this field alone.
        /// </summary>
        OracleCommand cmd;
        /// <summary>
        /// Returns the Message text from the first row of the procedure's result. That text is
        /// replaced by InsertUpdate's error text when a child write fails, or by "Error: " plus the
        /// exception message when anything in the try throws, so callers always get a string rather
        /// than an exception. Children are written only after the master call returns, because they
        /// need the master's CurrentId.
        /// </summary>
        public string SaveULBDetails(ULBMaster ulbMaster, List<ULBChild> childUlb)
        {
            string strMessage = "";
            string CurrentId = "";
            try
            {
                CommanCls.informationLog("ULBMasterOrclBAL", "SaveULBDetails", "Function Start to save all ULB details", "Step 2");

                cmd = new OracleCommand();
                // Convert.ToInt32 throws on a non-numeric Id, which lands in the catch and becomes
                // the "Error: " return value before any database call is made.
                cmd.Parameters.Add("p_Id", OracleDbType.Int32).Value = Convert.ToInt32(ulbMaster.Id);
                cmd.Parameters.Add("p_ULBID", OracleDbType.NVarchar2).Value = ulbMaster.ULBID;
                cmd.Parameters.Add("p_ULBName", OracleDbType.NVarchar2).Value = ulbMaster.ULBName;
                cmd.Parameters.Add("p_Population", OracleDbType.NVarchar2).Value = ulbMaster.Population;
                cmd.Parameters.Add("p_Area", OracleDbType.NVarchar2).Value = ulbMaster.Area;
                cmd.Parameters.Add("p_Longitude", OracleDbType.NVarchar2).Value = ulbMaster.Longitude;
                cmd.Parameters.Add("p_Latitude", OracleDbType.NVarchar2).Value = ulbMaster.Latitude;
                cmd.Parameters.Add("p_Status", OracleDbType.NVarchar2).Value = ulbMaster.Status;
                cmd.Parameters.Add("p_CreatedBy", OracleDbType.NVarchar2).Value = ulbMaster.CreatedBy;
                cmd.Parameters.Add("p_UpdatedBy", OracleDbType.NVarchar2).Value = ulbMaster.UpdatedBy;
                cmd.Parameters.Add("p_IsDelete", OracleDbType.NVarchar2).Value = ulbMaster.IsDelete;
                cmd.Parameters.Add("p_ReviewStatus", OracleDbType.NVarchar2).Value = ulbMaster.ReviewStatus;
                cmd.Parameters.Add("p_StateId", OracleDbType.NVarchar2).Value = ulbMaster.StateId;
                cmd.Parameters.Add("p_DistrictId", OracleDbType.NVarchar2).Value = ulbMaster.DistrictId;
                // The two flags travel as "1" or "0" text; GetULBDataById turns the same columns
                // back into booleans by comparing them with "1".
                cmd.Parameters.Add("p_tax_allocation", OracleDbType.NVarchar2).Value = ulbMaster.Tax_allocation ? "1" : "0";
                cmd.Parameters.Add("p_audit_allocation", OracleDbType.NVarchar2).Value = ulbMaster.Audit_allocation ? "1" : "0";
                // If the helper leaves BindByName at the ODP.NET default of false, parameters bind
                // by position, so the order of these Add calls has to follow the procedure's
                // parameter list.
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("ULBMasterOrclBAL", "SaveULBDetails", "SP UDPINSERTUPDATEULBMASTER Exe", "Step 3");

                DataSet ds = ClsOracleDataBase.GetDataSet("UDPINSERTUPDATEULBMASTER", cmd);
                // Only the first table and its first row are read; an empty result throws
                // IndexOutOfRangeException, which the catch turns into an "Error: " message.
                DataTable dt = ds.Tables[0];

                strMessage = dt.Rows[0]["Message"].ToString();
                // A DBNull CurrentId gives "" from ToString rather than null, so it reaches the
                // check below as ""; the IsNullOrWhiteSpace and "0" tests reject both "" and "0".
                CurrentId = dt.Rows[0]["CurrentId"]?.ToString() ?? "0";
                CommanCls.informationLog("ULBMasterOrclBAL", "SaveULBDetails", "Check If ChildUlb is Not Null then call 'InsertUpdate' method", "Step 4");
                // Child rows are skipped when the master save produced no id or when the list is
                // null or empty; the master message is then returned unchanged.
                if (!string.IsNullOrWhiteSpace(CurrentId) && CurrentId != "0" && childUlb != null && childUlb.Count > 0)
                {

                
                    int reviewStatus = 0;
                    // A ReviewStatus that is null or not an integer falls back to 0.
                    if (!int.TryParse(ulbMaster?.ReviewStatus?.ToString(), out reviewStatus))
                    {
                        reviewStatus = 0;
                    }

                    // Example: ReviewStatus "4" is in the list, so active is 0 and every child is
                    // written inactive; "2" gives active 1; a missing or non-numeric value becomes
                    // 0, which is not listed, so active is 1. The same active and reviewStatus go
                    // to every child in the list.
                    int[] inactiveStatuses = { 1, 4, 3, 8, 7 };
                    int active = inactiveStatuses.Contains(reviewStatus) ? 0 : 1;
                    // If a child write fails, the error string from InsertUpdate replaces the
                    // master save message.
                    string childResult = InsertUpdate(childUlb, CurrentId, active,reviewStatus);
                    if (childResult != "success") strMessage = childResult;
                }

            }
            catch (Exception ex)
            {
                // Exceptions from InsertUpdate do not reach this catch, because it catches its own
                // and returns a string.
                strMessage = "Error: " + ex.Message;
            }
            CommanCls.informationLog("ULBMasterOrclBAL", "SaveULBDetails", "Successfully save in table ULB data", "Step 5");
            return strMessage;
        }

        /// <summary>
        /// Writes each child row. Rows with a null or empty Id are inserted, and rows with any other Id
        /// are updated. The parameters differ: inserts send p_CreatedBy, while updates send p_Id
        /// and p_ReviewStatus instead. Rows processed before an exception stay written, because
        /// nothing groups the calls into one transaction.
        /// </summary>
        public string InsertUpdate(List<ULBChild> childUlb, string CurrentId, int active,int ReviewStatus)
        {
            try
            {
                CommanCls.informationLog("ULBMasterOrclBAL", "InsertUpdate", "Save the ULB child Details - Child ulb", "Step 4a");
  
              
                // Each row gets a new command, so parameters from the previous row never carry
                // over; the new command also replaces the shared cmd field.
                foreach (var item in childUlb)
                {
                    cmd = new OracleCommand();

                    // A null or empty Id counts as a new row and takes the insert path.
                    if (!string.IsNullOrEmpty(item.Id))
                    {
                        // A non-numeric Id makes Convert.ToInt32 throw, which stops the loop and
                        // returns the "Error: " text with the earlier rows already written.
                        cmd.Parameters.Add("p_Id", OracleDbType.Int32).Value = Convert.ToInt32(item.Id == "" ? "0" : item.Id);
                    }

                        // Every child is linked to the master id passed in, not to any UlbId held
                        // on the item itself.
                        cmd.Parameters.Add("p_ULBID", OracleDbType.NVarchar2).Value = CurrentId;
                        // Null Name, Type, IsDelete, CreatedBy and UpdateBy values are sent as
                        // empty strings.
                        cmd.Parameters.Add("p_Name", OracleDbType.NVarchar2).Value = item.Name ?? "";
                        cmd.Parameters.Add("p_Type", OracleDbType.NVarchar2).Value = item.Type ?? "";
                        cmd.Parameters.Add("p_Active", OracleDbType.Int32).Value = active;
                        cmd.Parameters.Add("p_IsDelete", OracleDbType.NVarchar2).Value = item.IsDelete ?? "";
                        if (string.IsNullOrEmpty(item.Id))
                        {
                            cmd.Parameters.Add("p_CreatedBy", OracleDbType.NVarchar2).Value = item.CreatedBy ?? "";
                        }
                        else
                        {
                            cmd.Parameters.Add("p_ReviewStatus", OracleDbType.Int32).Value = ReviewStatus;
                        }
                         cmd.Parameters.Add("p_UpdatedBy", OracleDbType.NVarchar2).Value = item.UpdateBy ?? "";

                        // For Newly Child ULB data
                        if (string.IsNullOrEmpty(item.Id))
                        {
                            CommanCls.informationLog("ULBMasterOrclBAL", "InsertUpdate", "For Newly Child ULB data. SP SP_Insert_ULBCHILD exe", "Step 4b");
                            // The returned DataSet is not read in either branch; a row counts as
                            // written when the call does not throw.
                            DataSet ds = ClsOracleDataBase.GetDataSet("SP_Insert_ULBCHILD", cmd);
                        }
                        else
                        {
                            CommanCls.informationLog("ULBMasterOrclBAL", "InsertUpdate", "For Updating Child ULB data. SP SP_Update_ULBCHILD exe", "Step 4b");
                            DataSet ds = ClsOracleDataBase.GetDataSet("SP_Update_ULBCHILD", cmd);
                        }
                   
                    
                }




            }
            catch (Exception ex)
            {
                // Logs the exception and reports it as a string instead of rethrowing, so
                // SaveULBDetails sees the failure only through a return value other than
                // "success".
                CommanCls.logerrors("ULBMaterOrclBAL", "InsertUpdate", ex);
                return "Error: " + ex.Message;
            }
            CommanCls.informationLog("ULBMasterOrclBAL", "InsertUpdate", "Return Success Msg--> if any Child End Point", "Step 4c");

            // Reached only when every row was sent without an exception; SaveULBDetails compares
            // against this exact lowercase text.
            return "success";
        }

        /// <summary>
        /// Returns one page of ULB master rows for the user, each carrying the total match count
        /// from the second cursor; exceptions are logged and rethrown to the caller.
        /// </summary>
        public List<ULBMaster> GetULBData(string id, int ULBID, string PageNo, string PageSize, string ULBName, string Population, string Area, string Longitude, string Latitude, string ReviewStatus, string Status, DateTime? CreatedDate, string CreatedBy, string RequestType, string sortOrder)
        {
            // id arrives encoded and is run through DecryptStringAES before Convert.ToInt32; this
            // happens outside the try, so a failure here is not logged by this method.
            id = clsEncr.DecryptStringAES(id);
            List<ULBMaster> results = new List<ULBMaster>();
            try
            {
                cmd = new OracleCommand();
                CommanCls.informationLog("ULBMaterOrclBAL", "GetULBData", "Decrypt the Id and function start to fetch the data", "Step 2");

                cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = Convert.ToInt32(id);
                // PageNo and PageSize must be integer strings: null gives 0 from Convert.ToInt32,
                // and other non-numeric text throws FormatException.
                cmd.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = Convert.ToInt32(PageNo);
                cmd.Parameters.Add("p_PageSize", OracleDbType.Int32).Value = Convert.ToInt32(PageSize);
                cmd.Parameters.Add("p_ULBName", OracleDbType.NVarchar2).Value = ULBName;
                // An empty or null Status is sent as DBNull rather than as an empty string.
                cmd.Parameters.Add("p_Status", OracleDbType.NVarchar2).Value = (!string.IsNullOrEmpty(Status)) ? Status : (object)DBNull.Value;

                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("p_cursorCount", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("ULBMaterOrclBAL", "GetULBData", "SP Get_ULBDEATILS_Data Exe", "Step 3");
                System.Data.DataSet ds = ClsOracleDataBase.GetDataSet("Get_ULBDEATILS_Data", cmd);
                System.Data.DataTable dt = ds.Tables[0];
                // Tables[0] is read as the row cursor and Tables[1] as the count cursor.
                System.Data.DataTable dt1 = ds.Tables[1];

                foreach (System.Data.DataRow row in dt.Rows)
                {
                    ULBMaster o = new ULBMaster();

                    o.Id = row["Id"].ToString();
                    o.ULBID = row["ULBID"].ToString();
                    o.ULBName = row["ULBName"].ToString();
                    o.Population = row["POPULATION"].ToString();
                    o.Area = row["AREA"].ToString();
                    o.Longitude = row["Longitude"].ToString();
                    o.Latitude = row["Latitude"].ToString();
                    o.Status = row["Status"].ToString();
                    o.ReviewStatus = row["ReviewStatus"].ToString();
                    o.IsDelete = row["IsDelete"].ToString();
                    // CreatedBy and UpdatedBy come back through Decrypt here, unlike
                    // GetULBDataById, which returns the same columns as stored.
                    o.CreatedBy = clsEncr.Decrypt(row["CreatedBy"].ToString());
                    // DBNull or empty dates become ""; others are formatted with a 12-hour clock
                    // and AM/PM marker, so a time of 14:05 shows as 02:05 PM, with the marker text
                    // following the current culture.
                    o.CreatedDate = (row["CREATEDDATE"].ToString() == "") ? "" : Convert.ToDateTime(row["CREATEDDATE"]).ToString("dd-MM-yyyy hh:mm tt");

                    o.UpdatedBy = clsEncr.Decrypt(row["UpdatedBy"].ToString());
                    o.UpdatedDate = (row["UpdatedDate"].ToString() == "") ? "" : Convert.ToDateTime(row["UpdatedDate"]).ToString("dd-MM-yyyy hh:mm tt");

                    // The same total from the first row of the count table is copied onto every
                    // item, so a caller can read the overall count from any element; if rows exist
                    // but the count table is empty, this line throws.
                    o.ListCount = dt1.Rows[0]["Count"].ToString();
                    o.CreatedById = row["CreatedById"].ToString();
                    o.Statustype = row["Status_Type"].ToString();
                    o.RequestType = row["RequestType"].ToString();
                    o.StateId = row["STATEID"].ToString();
                    o.DistrictId = row["DISTRICTID"].ToString();
                    results.Add(o);
                }

            }
            catch (Exception e)
            {
                CommanCls.logerrors("ULBMaterOrclBAL", "GetULBData", e);
                throw;
            }
            CommanCls.informationLog("ULBMaterOrclBAL", "GetULBData", "Retrive the all ULB data from Table", "Step 4");
            return results;
        }
        /// <summary>
        /// Returns the ULBs available to the user with their unutilized amount and flags; the user
        /// id is decoded first, and errors are logged and rethrown.
        /// </summary>
        public List<ULBMasterlimit> GetULBList(string userid)
        {
            userid = clsEncr.DecryptStringAES(userid);
            List<ULBMasterlimit> results = new List<ULBMasterlimit>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = Convert.ToInt32(userid);

                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                System.Data.DataSet ds = ClsOracleDataBase.GetDataSet("GetULBMasterlimitForChild", cmd);
                System.Data.DataTable dt = ds.Tables[0];

                foreach (System.Data.DataRow row in dt.Rows)
                {
                    ULBMasterlimit o = new ULBMasterlimit();

                    o.Id = row["Id"].ToString();
                    o.ULBName = row["ULBName"].ToString();
                    o.Unutilized = row["Unutilized"].ToString();
                    o.hasChild = row["hasChild"].ToString();
                    // Only the text "1" counts as true; "0", DBNull or any other value gives
                    // false.
                    o.parentTran = row["parentTran"].ToString() == "1" ? true: false;
                    // DBNull user flags default to 0 instead of reaching Convert.ToInt32, which
                    // would throw on DBNull.
                    o.IsUserUlbUser = row["IsUserUlbUser"] != DBNull.Value ? Convert.ToInt32(row["IsUserUlbUser"]) : 0;
                    o.IsUserChildUser = row["IsUserChildUser"] != DBNull.Value ? Convert.ToInt32(row["IsUserChildUser"]) : 0;
                    results.Add(o);
                }

            }
            catch (Exception e)
            {
                CommanCls.logerrors("ULBMaterOrclBAL", "GetULBData", e);
                throw;
            }
            return results;
        }

        /// <summary>
        /// Builds a two-level list: each parent row from the first cursor gets the rows from the
        /// second cursor whose ULBID text equals the parent Id.
        /// </summary>
        public List<ULBMasterlimit> GetULBListDashboard(string userid)
        {
            userid = clsEncr.DecryptStringAES(userid);
            List<ULBMasterlimit> results = new List<ULBMasterlimit>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = Convert.ToInt32(userid);

                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("p_cursorchild", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                System.Data.DataSet ds = ClsOracleDataBase.GetDataSet("GETACTIVEULBFORDASHBOARD", cmd);
                System.Data.DataTable dt = ds.Tables[0];
                // Tables[0] is read as the parent cursor and Tables[1] as the child cursor.
                System.Data.DataTable dtchild = ds.Tables[1];

                foreach (System.Data.DataRow row in dt.Rows)
                {
                    ULBMasterlimit o = new ULBMasterlimit();
                    List<ULBChildList> list = new List<ULBChildList>();
                    o.Id = row["Id"].ToString();
                    o.ULBName = row["ULBName"].ToString();
                    o.hasChild = row["hasChild"].ToString();

                    // The child table is scanned in full for every parent, so the work grows as
                    // parents times children; for example, 20 parents and 50 children make 1,000
                    // comparisons. A parent with no match keeps an empty, non-null UlbChild list.
                    if (dtchild.Rows.Count != 0)
                    {
                        foreach (System.Data.DataRow rows in dtchild.Rows)
                        {
                            // Matching compares strings, so "12" and "012" would not match.
                            if (rows["ULBID"].ToString() == o.Id)
                            {
                                ULBChildList child = new ULBChildList();
                                // A DBNull Id turns into "" through ToString, and Convert.ToInt32
                                // then throws FormatException, ending the whole call.
                                child.Id =Convert.ToInt32(rows["Id"].ToString());
                                child.Name = rows["Name"].ToString();
                                list.Add(child);
                            }
                        }
                           
                    }
                    o.UlbChild = list;
                    
                    results.Add(o);
                }

            }
            catch (Exception e)
            {
                CommanCls.logerrors("ULBMaterOrclBAL", "GetULBData", e);
                throw;
            }
            return results;
        }

        /// <summary>
        /// userid is converted directly, without DecryptStringAES, so callers pass the plain number
        /// here, unlike GetULBList.
        /// </summary>
        public List<StateMaster> GetStateList(string userid)
        {
            List<StateMaster> results = new List<StateMaster>();
            try
            {
                CommanCls.informationLog("ULBMaterOrclBAL", "GetStateList", "Function start to get State List by userid", "Step 1b");
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = Convert.ToInt32(userid);

                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("ULBMaterOrclBAL", "GetStateList", "SP GetActiveStateMaster Exe", "Step 1c");
                System.Data.DataSet ds = ClsOracleDataBase.GetDataSet("GetActiveStateMaster", cmd);
                System.Data.DataTable dt = ds.Tables[0];

                foreach (System.Data.DataRow row in dt.Rows)
                {
                    StateMaster o = new StateMaster();

                    // StateId is filled from the STATELGDCODEID column; DBNull columns become
                    // empty strings instead of throwing.
                    o.StateId = row["STATELGDCODEID"] != DBNull.Value ? row["STATELGDCODEID"].ToString() : string.Empty;
                    o.StateName = row["STATENAME"] != DBNull.Value ? row["STATENAME"].ToString() : string.Empty;
                    results.Add(o);
                }

            }
            catch (Exception e)
            {
                CommanCls.logerrors("ULBMaterOrclBAL", "GetULBData", e);
                throw;
            }
            CommanCls.informationLog("ULBMaterOrclBAL", "GetStateList", "Fetch List of State", "Step 1d");

            return results;
        }

        /// <summary>
        /// Like GetStateList, takes a plain numeric userid and returns every district row the
        /// procedure yields, with DBNull columns as empty strings.
        /// </summary>
        public List<DistrictMaster> GetDistrictList(string userid)
        {
            List<DistrictMaster> results = new List<DistrictMaster>();
            try
            {
                cmd = new OracleCommand();
                CommanCls.informationLog("ULBMaterOrclBAL", "GetDistrictList", "Function start to get State List by userid", "Step 1g");

                cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = Convert.ToInt32(userid);

                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("ULBMaterOrclBAL", "GetDistrictList", "SP GetActiveDistrictMaster Exe", "Step 1h");

                System.Data.DataSet ds = ClsOracleDataBase.GetDataSet("GetActiveDistrictMaster", cmd);
                System.Data.DataTable dt = ds.Tables[0];

                foreach (System.Data.DataRow row in dt.Rows)
                {
                    DistrictMaster o = new DistrictMaster();

                    o.DistrictLgdCodeId = row["DISTRICTLGDCODEID"] != DBNull.Value ? row["DISTRICTLGDCODEID"].ToString() : string.Empty;
                    o.DistrictName = row["DISTRICTNAME"] != DBNull.Value ? row["DISTRICTNAME"].ToString() : string.Empty;
                    o.DistrictLgdCode = row["DISTRICTLGDCODE"] != DBNull.Value ? row["DISTRICTLGDCODE"].ToString() : string.Empty;
                    o.StateLgdCode = row["STATELGDCODE"] != DBNull.Value ? row["STATELGDCODE"].ToString() : string.Empty;

                    results.Add(o);
                }

            }
            catch (Exception e)
            {
                CommanCls.logerrors("ULBMaterOrclBAL", "GetULBData", e);
                throw;
            }
            CommanCls.informationLog("ULBMaterOrclBAL", "GetDistrictList", "Fetch List of District", "Step 1i");
            return results;
        }

        /// <summary>
        /// Returns the children of one ULB with their limit data; ulbId is a plain number string
        /// here and is not decoded.
        /// </summary>
        public List<ULBChildLimit> GetULBChildListbyId(string ulbId)
        {
            clsEncr decrypt = new clsEncr();
            List<ULBChildLimit> results = new List<ULBChildLimit>();
            try
            {
                cmd = new OracleCommand();

                cmd.Parameters.Add("p_ULBID", OracleDbType.Int32).Value = Convert.ToInt32(ulbId);
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("p_cursor_status", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // Tables[0] holds the child rows; the status cursor is read only if a second table
                // is present.
                System.Data.DataSet ds = ClsOracleDataBase.GetDataSet("GetULBChildByid", cmd);
                System.Data.DataTable dt = ds.Tables[0];

                // Get FLAG value from the second table
                int flagValue = 0;
                // FLAG stays 0 when the second table is missing or empty, lacks the column, or
                // holds DBNull; the single value found is then copied onto every child.
                if (ds.Tables.Count > 1)
                {
                    System.Data.DataTable dtStatus = ds.Tables[1];
                    if (dtStatus.Rows.Count > 0)
                    {
                        flagValue = dtStatus.Columns.Contains("FLAG") && dtStatus.Rows[0]["FLAG"] != DBNull.Value ? Convert.ToInt32(dtStatus.Rows[0]["FLAG"]) : 0;
                    }
                }

                foreach (System.Data.DataRow row in dt.Rows)
                {
                   
                    ULBChildLimit o = new ULBChildLimit();

                    // CHILDID, ULBID, CHILDTYPE, STATUS and REVIEWSTATUS go through
                    // Convert.ToInt32, so a DBNull in any of them throws and ends the whole call.
                    o.ChildId = Convert.ToInt32(row["CHILDID"]);
                    o.UlbId = Convert.ToInt32(row["ULBID"]);
                    o.ChildName = row["CHILDNAME"].ToString();
                    o.ChildType = Convert.ToInt32(row["CHILDTYPE"]);
                    o.ChildLimitId =(row["CHILDLIMITID"] != DBNull.Value) ? Convert.ToInt32(row["CHILDLIMITID"]) : (int?)null;

                    // When RequestType contains "approved" or "rejected" in any letter case,
                    // ChildLimit is reported as 0; otherwise it is the stored CHILDLIMIT, or null
                    // when that column is DBNull. For example, "Pending" with a stored 5000 gives
                    // 5000, while "Approved" gives 0.
                    o.ChildLimit = (!row["RequestType"].ToString().ToLower().Contains("approved") && !row["RequestType"].ToString().ToLower().Contains("rejected"))
                    ? (row["CHILDLIMIT"] != DBNull.Value ? Convert.ToDecimal(row["CHILDLIMIT"]) : (decimal?)null): (decimal?)0;
                    o.Status = Convert.ToInt32(row["STATUS"]);
                    o.ReviewStatus = Convert.ToInt32(row["REVIEWSTATUS"]);
                    o.Status_Type = row["Status_Type"].ToString();
                    o.RequestType = row["RequestType"].ToString();
                    // Newlimit starts as "0" on every row read here.
                    o.Newlimit ="0";
                    o.Allocation = row["AllocatedLimit"].ToString();
                    o.outstandingbalance = row["outstandingbalance"].ToString();
                    o.RejectionRemark = row["Remark"].ToString();
                    o.Flag = flagValue;
                    results.Add(o);
                }

            }
            catch (Exception e)
            {
                CommanCls.logerrors("ULBMaterOrclBAL", "GetULBData", e);
                throw;
            }
            return results;
        }

        /// <summary>
        /// Takes ulbId as plain text and userid in encoded form, decodes the user id with a local
        /// clsEncr instance, and returns Id and Name pairs from a single cursor.
        /// </summary>
        public List<ULBChildList> Get_User_ULB_Details_For_Payment(string ulbId, string userid)
        {
            clsEncr decrypt = new clsEncr();
            List<ULBChildList> results = new List<ULBChildList>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_ULBID", OracleDbType.Int32).Value = Convert.ToInt32(ulbId);
                cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = Convert.ToInt32(decrypt.DecryptStringAES(userid));
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                System.Data.DataSet ds = ClsOracleDataBase.GetDataSet("Get_User_ULB_Details_For_Payment", cmd);
                System.Data.DataTable dt = ds.Tables[0];

                foreach (System.Data.DataRow row in dt.Rows)
                {
                    ULBChildList o = new ULBChildList();
                    o.Id = Convert.ToInt32(row["ID"].ToString());
                    o.Name = row["Name"].ToString();
                    results.Add(o);
                }
            }
            catch (Exception e)
            {
                CommanCls.logerrors("ULBMaterOrclBAL", "GetULBData", e);
                throw;
            }
            return results;
        }

        /// <summary>
        /// Same shape and parameters as Get_User_ULB_Details_For_Payment, but calls the report
        /// procedure, so the two lists can differ for the same inputs.
        /// </summary>
        public List<ULBChildList> GetUlbChildDetailsbyUlbAndUserId(string ulbId,string userid)
        {
            clsEncr decrypt = new clsEncr();
            List<ULBChildList> results = new List<ULBChildList>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_ULBID", OracleDbType.Int32).Value = Convert.ToInt32(ulbId);
                cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = Convert.ToInt32(decrypt.DecryptStringAES(userid));
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                System.Data.DataSet ds = ClsOracleDataBase.GetDataSet("GETULBCHILDDETAILSBYUSERIDANDULBID_FORREPORTS", cmd);
                System.Data.DataTable dt = ds.Tables[0];

                foreach (System.Data.DataRow row in dt.Rows)
                {
                    ULBChildList o = new ULBChildList();
                    o.Id = Convert.ToInt32(row["ID"].ToString());
                    o.Name = row["Name"].ToString();
                    results.Add(o);
                }
            }
            catch (Exception e)
            {
                CommanCls.logerrors("ULBMaterOrclBAL", "GetUlbChildDetailsbyUlbAndUserId", e);
                throw;
            }
            return results;
        }

        /// <summary>
        /// Reads the ULB in two forms, one per cursor, and returns both lists side by side so
        /// callers can compare them field by field.
        /// </summary>
        public ULBMasterGetById GetULBDataById(string id, int ULBID)
        {
            id = clsEncr.DecryptStringAES(id);
            List<ULBMaster> results = new List<ULBMaster>();
            ULBMasterGetById c = new ULBMasterGetById();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = Convert.ToInt32(id);
                cmd.Parameters.Add("p_ULBId", OracleDbType.Int32).Value = Convert.ToInt32(ULBID);
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("p_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                System.Data.DataSet ds = ClsOracleDataBase.GetDataSet("Get_ULBDEATILS_BYID_Data", cmd);
                System.Data.DataTable dt = ds.Tables[0];
                System.Data.DataTable dt2 = ds.Tables[1];

                foreach (System.Data.DataRow row in dt.Rows)
                {
                    ULBMaster o = new ULBMaster();

                    o.Id = row["Id"].ToString();
                    o.ULBID = row["ULBID"].ToString();
                    o.ULBName = row["ULBName"].ToString();
                    o.Population = row["POPULATION"].ToString();
                    o.Area = row["AREA"].ToString();
                    o.Longitude = row["Longitude"].ToString();
                    o.Latitude = row["Latitude"].ToString();
                    o.Status = row["Status"].ToString();
                    o.ReviewStatus = row["ReviewStatus"].ToString();
                    o.StateId = row["StateId"].ToString();
                    o.DistrictId = row["DistrictId"].ToString();
                    // DistrictId_Copy holds the same value as DistrictId at read time.
                    o.DistrictId_Copy = row["DistrictId"].ToString();
                    o.Tax_allocation = row["Tax_allocation"].ToString() == "1" ? true : false;
                    o.Audit_allocation = row["Audit_allocation"].ToString() == "1" ? true : false;
                    o.IsDelete = row["IsDelete"].ToString();
                    // CreatedBy and UpdatedBy are returned as stored, without the Decrypt step
                    // that GetULBData applies.
                    o.CreatedBy = row["CreatedBy"].ToString();
                    o.CreatedDate = (row["CREATEDDATE"].ToString() == "") ? "" : (Convert.ToDateTime(row["CREATEDDATE"]).ToString("dd-MM-yyyy hh:mm tt"));
                    o.UpdatedBy = row["UpdatedBy"].ToString();
                    o.UpdatedDate = (row["UpdatedDate"].ToString() == "") ? "" : (Convert.ToDateTime(row["UpdatedDate"]).ToString("dd-MM-yyyy hh:mm tt"));
                    results.Add(o);
                }

                List<ULBMaster> check = new List<ULBMaster>();
                foreach (System.Data.DataRow row in dt2.Rows)
                {
                    ULBMaster o = new ULBMaster();

                    o.Id = row["Id"].ToString();
                    // The second table names its id column ULB_ID, not ULBID as in the first.
                    o.ULBID = row["ULB_ID"].ToString();
                    o.ULBName = row["ULBName"].ToString();
                    o.Population = row["POPULATION"].ToString();
                    o.Area = row["AREA"].ToString();
                    o.Longitude = row["Longitude"].ToString();
                    o.Latitude = row["Latitude"].ToString();
                    o.Status = row["Status"].ToString();
                    o.ReviewStatus = row["ReviewStatus"].ToString();
                    o.StateId = row["StateId"].ToString();
                    o.DistrictId = row["DistrictId"].ToString();
                    o.DistrictId_Copy = row["DistrictId"].ToString();
                    o.Tax_allocation = row["Tax_allocation"].ToString() == "1" ? true : false;
                    o.Audit_allocation = row["Audit_allocation"].ToString() == "1" ? true : false;
                    o.IsDelete = row["IsDelete"].ToString();
                    o.CreatedBy = row["CreatedBy"].ToString();
                    o.CreatedDate = (row["CREATEDDATE"].ToString() == "") ? "" : (Convert.ToDateTime(row["CREATEDDATE"]).ToString("dd-MM-yyyy hh:mm tt"));
                    o.UpdatedBy = row["UpdatedBy"].ToString();
                    o.UpdatedDate = (row["UpdatedDate"].ToString() == "") ? "" : (Convert.ToDateTime(row["UpdatedDate"]).ToString("dd-MM-yyyy hh:mm tt"));
                    check.Add(o);
                }

                //● if we get 2nd table data save it to object named newvalue
                //● and if we get 1st table data save it to object named oldvalue
                c.OldValue = results;
                c.NewValue = check;

            }
            catch (Exception e)
            {
                CommanCls.logerrors("ULBMaterOrclBAL", "GetULBData", e);
                throw;
            }
            return c;
        }

        /// <summary>
        /// Runs the delete procedure and returns a ULBMaster built from the first result row, with
        /// the procedure's MESSAGE in Message, or null when no row comes back.
        /// </summary>
        public ULBMaster GetULBDeleteById(string id, int ULBID)
        {
            id = clsEncr.DecryptStringAES(id);
            string strMessage = string.Empty;

            try
            {
                cmd = new OracleCommand();
                // Unlike the read methods, the decoded user id is sent as NVarchar2 text and is
                // not converted to an integer.
                cmd.Parameters.Add("p_UserId", OracleDbType.NVarchar2).Value = id;
                cmd.Parameters.Add("p_ULBId", OracleDbType.Int32).Value = ULBID;
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                DataSet ds = ClsOracleDataBase.GetDataSet("UDP_DELETE_ULB", cmd);

                // A null DataSet, no tables and no rows all lead to the null return below.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    DataRow row = ds.Tables[0].Rows[0];
                    strMessage = row["MESSAGE"].ToString();

                    // UpdatedDate is copied as raw text here, not formatted as in the read
                    // methods.
                    ULBMaster o = new ULBMaster
                    {
                        ULBName = row["ULBNAME"].ToString(),
                        Status = row["STATUS"].ToString(),
                        IsDelete = row["ISDELETE"].ToString(),
                        UpdatedBy = row["UPDATEDBY"].ToString(),
                        UpdatedDate = row["UPDATEDDATE"].ToString(),
                        Message = row["MESSAGE"].ToString()

                    };

                    return o;
                }

                return null; // No record found
            }
            catch (Exception ex)
            {
                throw ex;

            }
        }

        /// <summary>
        /// Uses its own command in a using block, so the shared cmd field is untouched and the
        /// command is disposed afterwards. Missing tables give an empty list; errors are rethrown
        /// wrapped with a prefix, with the original exception as InnerException.
        /// </summary>
        public List<DistrictMaster> GetDistrictsByState(int stateId)
        {
            List<DistrictMaster> results = new List<DistrictMaster>();

            try
            {
                using (OracleCommand cmd = new OracleCommand())
                {
                    cmd.Parameters.Add("p_StateId", OracleDbType.Int32).Value = stateId;
                    cmd.Parameters.Add("p_result", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    System.Data.DataSet ds = ClsOracleDataBase.GetDataSet("GET_DISTRICTS_BY_STATE", cmd);
                    if (ds != null && ds.Tables.Count > 0)
                    {
                        foreach (System.Data.DataRow row in ds.Tables[0].Rows)
                        {
                            // DataRow indexers return DBNull, not null, for empty columns, and
                            // DBNull.ToString() is "", so these fields end up "" either way.
                            DistrictMaster district = new DistrictMaster
                            {
                                DistrictLgdCodeId = row["DISTRICTLGDCODEID"]?.ToString() ?? string.Empty,
                                DistrictName = row["DISTRICTNAME"]?.ToString() ?? string.Empty,
                                DistrictLgdCode = row["DISTRICTLGDCODE"]?.ToString() ?? string.Empty,
                                StateLgdCode = row["STATELGDCODE"]?.ToString() ?? string.Empty
                            };
                            results.Add(district);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error fetching district list: " + ex.Message, ex);
            }

            return results;
        }

        /// <summary>
        /// ULBID arrives encoded and is decoded inside the try, so a decoding failure is logged and
        /// rethrown.
        /// </summary>
        public List<ULBChild> GetULBChildData(string ULBID)
        {
            clsEncr decrypt = new clsEncr();
            List<ULBChild> results = new List<ULBChild>();
            try
            {
                cmd = new OracleCommand();

                cmd.Parameters.Add("p_ULBId", OracleDbType.Int32).Value = Convert.ToInt32(decrypt.DecryptStringAES(ULBID));
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("p_cursorCount", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                System.Data.DataSet ds = ClsOracleDataBase.GetDataSet("Get_ULBCHILDDEATILS_Data", cmd);
                System.Data.DataTable dt = ds.Tables[0];
                System.Data.DataTable dt1 = ds.Tables[1];

                foreach (System.Data.DataRow row in dt.Rows)
                {
                    ULBChild o = new ULBChild();

                    o.Id = row["Id"].ToString();
                    o.UlbId = row["ULBID"].ToString();
                    // Name is read from the NEWNAME column.
                    o.Name = row["NEWNAME"].ToString();
                    o.Type = row["TYPE"].ToString();
                    o.Active = row["ACTIVE"].ToString();
                    o.IsDelete = row["ISDELETE"].ToString();
                    o.CreatedBy = row["CREATEDBY"].ToString();
                    o.UpdateBy = row["UPDATEBY"].ToString();
                    o.CreatedOn = (row["CREATEDON"].ToString() == "") ? "" : (Convert.ToDateTime(row["CREATEDON"]).ToString("dd-MM-yyyy hh:mm tt"));
                    o.UpdatedOn = (row["UPDATEDON"].ToString() == "") ? "" : (Convert.ToDateTime(row["UPDATEDON"]).ToString("dd-MM-yyyy hh:mm tt"));
                    results.Add(o);
                }

            }
            catch (Exception e)
            {
                CommanCls.logerrors("ULBMaterOrclBAL", "GetULBData", e);
                throw;
            }
            return results;
        }
        
        /// <summary>
        /// Sends one UPDATEINSERTULBCHILDLIMIT call per item and returns "" when all succeed. The
        /// first exception stops the loop and returns "Error: " with its message, leaving earlier
        /// items written. An empty list makes no calls and returns ""; a null list throws inside
        /// the try and yields the "Error: " text.
        /// </summary>
        public string UpdateULBChildLimit(List<ULBChildLimit> request)
        {
            string response = "";
            try
            {

                foreach (var item in request)
                {
                    // A local command per item, which also leaves the shared cmd field untouched.
                    OracleCommand cmd = new OracleCommand();

                    cmd.Parameters.Add("p_CHILDLIMITID", OracleDbType.Int32).Value = item.ChildLimitId ?? 0; // If ChildLimitId is null, it fallbacks to 0
                    cmd.Parameters.Add("p_ULBID", OracleDbType.Int32).Value = item.UlbId;
                    cmd.Parameters.Add("p_CHILDID", OracleDbType.Int32).Value = item.ChildId;
                    cmd.Parameters.Add("p_NEWLIMIT", OracleDbType.Decimal).Value = item.ChildLimit ?? 0; // If ChildLimit is null, it fallbacks to 0
                    cmd.Parameters.Add("p_OLDLIMIT", OracleDbType.Decimal).Value = 0;
                    cmd.Parameters.Add("p_STATUS", OracleDbType.Int32).Value = item.Status;
                    cmd.Parameters.Add("p_REVIEWSTATUS", OracleDbType.Int32).Value = item.ReviewStatus;
                    cmd.Parameters.Add("p_CREATEDBY", OracleDbType.Int32).Value = 0;
                    cmd.Parameters.Add("p_UPDATEDBY", OracleDbType.Int32).Value = 0;
                    cmd.Parameters.Add("p_Remark", OracleDbType.NVarchar2).Value = item.RejectionRemark;
                    cmd.Parameters.Add("p_message", OracleDbType.NVarchar2, 200).Direction = ParameterDirection.Output;

                    System.Data.DataSet ds = ClsOracleDataBase.GetDataSet("UPDATEINSERTULBCHILDLIMIT", cmd);
                }

                       

            }
            catch (Exception ex)
            {
                response = "Error: " + ex.Message;
            }
            return response;
        }

        /// <summary>
        /// Decodes userid with a local clsEncr instance outside the try, then returns only Id and
        /// ULBName for each ULB the procedure lists.
        /// </summary>
        public List<ULBMaster> GetULBByuserId(string userid)
        {
            clsEncr decrypt = new clsEncr();
            userid = decrypt.DecryptStringAES(userid);
            List<ULBMaster> results = new List<ULBMaster>();
            try
            {

                cmd = new OracleCommand();
                cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = Convert.ToInt32(userid);
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                System.Data.DataSet ds = ClsOracleDataBase.GetDataSet("GetULBMasterByUserId", cmd);
                System.Data.DataTable dt = ds.Tables[0];

                foreach (System.Data.DataRow row in dt.Rows)
                {
                    ULBMaster o = new ULBMaster();

                    o.Id = row["Id"].ToString();
                    o.ULBName = row["ULBName"].ToString();
                    results.Add(o);
                }

            }
            catch (Exception e)
            {
                CommanCls.logerrors("ULBMaterOrclBAL", "GetULBData", e);
                throw;
            }
            return results;
        }
    }

}
