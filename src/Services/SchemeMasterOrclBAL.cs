/*
 * Moves scheme data between Oracle stored procedures and the API models. Most public methods first
 * pass incoming ids through DecryptStringAES, then fill a fresh OracleCommand with named
 * parameters and ref-cursor outputs, run it through ClsOracleDataBase, and copy the returned rows
 * into models field by field. Saving an account link first turns the relation tree and its rules
 * into XML strings, then reloads the saved link. SweepOnSchemeAccounts runs one connection and
 * transaction through a chain of helpers that record tracking rows, move balances and add
 * interest, and it commits once at the end. Methods share the cmd field, and the sweep helpers
 * also read _UserId.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using Oracle.ManagedDataAccess.Client;
using Renci.SshNet.Messages;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using static LMSBankApi.DAL.ClsOracleDataBase;

namespace LMSBankApi.Services
{
    /// <summary>
    /// Every method keeps its state in instance fields rather than locals: the cmd field and,
    /// during a sweep, _UserId. Calls made on one instance from several threads would therefore
    /// replace each other's command.
    /// </summary>
    public class SchemeMasterOrclBAL
    {
        /// <summary>
        /// Decrypts the encrypted ids and values that callers pass in, through DecryptStringAES,
        /// before they are converted to numbers.
        /// </summary>
        clsEncr decrypt = new clsEncr();
        /// <summary>
        /// Most methods replace this command at the start. Nested calls, such as
        /// GetRuleByPropertyId inside GetSchemeAccountProperties or each sweep helper, reassign it
        /// again, so after any call it holds whatever the last helper built.
        /// </summary>
        OracleCommand cmd;
        /// <summary>
        /// SweepOnSchemeAccounts sets this before any helper runs, and UpdateSchemeSweepTracking
        /// sends it as v_UserId. Calling that helper on its own sends the value from the last
        /// sweep, or 0 on a new instance.
        /// </summary>
        private int _UserId;
        /// <summary>
        /// Same type as decrypt. GetSchemMasterList uses it to run Decrypt, rather than
        /// DecryptStringAES, on the stored FirstName column.
        /// </summary>
        clsEncr encryptDecrypt = new clsEncr();

        /// <summary>
        /// Lists the schemes for one user by calling UDPSchemeMaster with scheme id 0 and the
        /// decrypted user id. GetSchemMasterListByid calls the same procedure with the two filters
        /// swapped.
        /// </summary>
        public List<SchemeMasterModel> GetSchemMasterList(string UserId)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetSchemMasterList", "Get Scheme Master List by Userid", "Step 2");
                // The decrypted text must be a whole number, or Convert.ToInt32 below throws
                // FormatException before any database call is made.
                UserId = decrypt.DecryptStringAES(UserId);
                DataTable dt;
                List<SchemeMasterModel> lst = new List<SchemeMasterModel>();
                SchemeMasterModel obj = null;
                cmd = new OracleCommand();
                // The procedure always takes both filters. Here the scheme filter is fixed at 0,
                // so the user id is the one that selects rows.
                cmd.Parameters.Add("v_smSchemeId", OracleDbType.Int32).Value = 0;
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                // The only output parameter, so the rows mapped below come from this cursor.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetSchemMasterList", "SP UDPSchemeMaster Exe", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("UDPSchemeMaster", cmd, "");

                // When no rows come back, the method returns an empty list, never null.
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        obj = new SchemeMasterModel();
                        // Columns parsed as Convert.ToInt32(x.ToString()) need a value.
                        // DBNull.ToString() gives "", and parsing "" throws FormatException, which
                        // the catch rethrows.
                        obj.SchemeId = Convert.ToInt32(dr["smSchemeId"].ToString());
                        obj.SchemeName = dr["smSchemeName"].ToString();
                        obj.BudgetAmount = dr["smBudgetAmount"].ToString();
                        obj.UtilizedAmount = dr["smUtilizedAmount"].ToString();
                        obj.UnutilizedAmount = dr["smUnutilizedAmount"].ToString();
                        obj.TransferLimit = dr["smTransferLimit"].ToString();
                        obj.SweepAmount = dr["smSweepAmount"].ToString();
                        obj.SchemestartDate = dr["smSchemeStartDate"].ToString();
                        obj.CorporationCode = dr["CorporationCode"].ToString();
                        obj.Createdby = dr["smCreatedBy"].ToString();
                        // Convert.ToDateTime(null) returns DateTime.MinValue, so a null creation
                        // date prints as the minimum date rather than failing. The format uses a
                        // 12-hour clock with AM/PM, so 14:05 prints as 02:05 PM.
                        obj.CreatedDate = Convert.ToDateTime((dr["smCreatedDate"] == DBNull.Value ? null : dr["smCreatedDate"])).ToString("dd-MM-yyyy hh:mm tt").ToString();
                        obj.Updatedby = dr["smUpdateBy"].ToString();
                        // When a scheme was never updated, smCreatedDate is shown as its update
                        // date. If both are null, the result is DateTime.MinValue, as above.
                        obj.UpdatedDate = Convert.ToDateTime((dr["smUpdateDate"] == DBNull.Value ? dr["smCreatedDate"] : dr["smUpdateDate"])).ToString("dd-MM-yyyy hh:mm tt").ToString();
                        obj.Status = Convert.ToInt32(dr["Status"].ToString());
                        obj.StatusTitle = dr["StatusTitle"].ToString();
                        obj.CustomerId = Convert.ToInt32(dr["CustomerId"].ToString());
                        // DBNull.ToString() is "", so a scheme with no account link gets link id 0
                        // instead of a parse failure. The same guard is used for link status and
                        // for createdby below.
                        obj.SchAccLinkId = Convert.ToInt32(dr["schAccLinkId"].ToString() == "" ? "0" : dr["schAccLinkId"].ToString());
                        obj.SchAccLinkStatus = Convert.ToInt32(dr["SchAccLinkStatus"].ToString() == "" ? "0" : dr["SchAccLinkStatus"].ToString());
                        obj.UpdatedName = dr["UpdatedName"].ToString();
                        // The creator's first name is stored encoded and is decoded with Decrypt.
                        // The updater's name at the line above is copied as it stands.
                        obj.CreatedName = encryptDecrypt.Decrypt(dr["FirstName"].ToString());
                        obj.reviewstatus = Convert.ToInt32(dr["reviewstatus"].ToString());
                        // Always false from this method, whatever the row holds.
                        obj.IsSchemeDisabled = false;
                        // This reads the createdby column of the link row, which is separate from
                        // the scheme's own smCreatedBy copied into Createdby above.
                        obj.sclinkCreatedBy = Convert.ToInt32(dr["createdby"].ToString() == "" ? "0" : dr["createdby"].ToString());
                        obj.AccountName = dr["AccountName"].ToString();
                        obj.Amount = dr["Amount"].ToString();
                        lst.Add(obj);
                    }
                }
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetSchemMasterList", "Get Scheme Master List by Userid", "Step 4 End");
                return lst;
            }
            catch (Exception ex)
            {
                // Rethrows without wrapping, so callers get the original exception and its stack
                // trace.
                throw;
            }
        }

        /// <summary>
        /// Reads one scheme through UDPSchemeMaster with user id 0. It differs from
        /// GetSchemMasterList in three ways: the start date is formatted here, the created and
        /// updated dates are raw strings, and AccountId is read but the creator and updater names
        /// are not.
        /// </summary>
        public List<SchemeMasterModel> GetSchemMasterListByid(string schid)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetSchemMasterListByid", "Get Scheme Master List by Schemeid", "Step 2");
                // Must decrypt to a whole number for the Int32 parameter below.
                schid = decrypt.DecryptStringAES(schid);
                DataTable dt;
                List<SchemeMasterModel> lst = new List<SchemeMasterModel>();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_smSchemeId", OracleDbType.Int32).Value = Convert.ToInt32(schid);
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = 0;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetSchemMasterListByid", "SP UDPSchemeMaster Exe", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("UDPSchemeMaster", cmd, "");

                if (dt.Rows.Count > 0)
                {
                    // The projection runs inside ToList, so one row with a null numeric column,
                    // such as AccountId, makes the whole call throw instead of skipping that row.
                    lst = dt.AsEnumerable().Select(dr => new SchemeMasterModel
                    {
                        SchemeId = Convert.ToInt32(dr["smSchemeId"].ToString()),
                        SchemeName = dr["smSchemeName"].ToString(),
                        BudgetAmount = dr["smBudgetAmount"].ToString(),
                        UtilizedAmount = dr["smUtilizedAmount"].ToString(),
                        UnutilizedAmount = dr["smUnutilizedAmount"].ToString(),
                        TransferLimit = dr["smTransferLimit"].ToString(),
                        SweepAmount = dr["smSweepAmount"].ToString(),
                        SchemestartDate = Convert.ToDateTime((dr["smSchemeStartDate"] == DBNull.Value ? null : dr["smSchemeStartDate"])).ToString("dd-MM-yyyy hh:mm tt").ToString(),
                        CorporationCode = dr["CorporationCode"].ToString(),
                        Createdby = dr["smCreatedBy"].ToString(),
                        CreatedDate = dr["smCreatedDate"].ToString(),
                        Updatedby = dr["smUpdateBy"].ToString(),
                        UpdatedDate = dr["smUpdateDate"].ToString(),
                        Status = Convert.ToInt32(dr["Status"].ToString()),
                        StatusTitle = dr["StatusTitle"].ToString(),
                        CustomerId = Convert.ToInt32(dr["CustomerId"].ToString()),
                        SchAccLinkId = Convert.ToInt32(dr["schAccLinkId"].ToString() == "" ? "0" : dr["schAccLinkId"].ToString()),
                        SchAccLinkStatus = Convert.ToInt32(dr["SchAccLinkStatus"].ToString() == "" ? "0" : dr["SchAccLinkStatus"].ToString()),
                        reviewstatus = Convert.ToInt32(dr["reviewstatus"].ToString()),
                        AccountId = Convert.ToInt32(dr["AccountId"].ToString()),
                        AccountName = dr["AccountName"].ToString(),
                        Amount = dr["Amount"].ToString()
                    }).ToList();
                }
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetSchemMasterListByid", "Get Scheme Master List by Schemeid", "Step 4 End");
                return lst;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Loads the edit view of one scheme from UDPEditedSchemeById and copies only the first
        /// row. When no row matches, it returns an empty model, not null.
        /// </summary>
        public SchemeMasterModel GetEditedSchemMasterListById(string schemeid)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetEditedSchemMasterListById", "Get Edited Scheme Master List by Schemeid", "Step 2");
                schemeid = decrypt.DecryptStringAES(schemeid);
                DataTable dt;
                SchemeMasterModel obj = new SchemeMasterModel();
                // This local command hides the cmd field, so the field is left as it was.
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_smSchemeId", OracleDbType.Int32).Value = Convert.ToInt32(schemeid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetEditedSchemMasterListById", "SP UDPEditedSchemeById Exe", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("UDPEditedSchemeById", cmd, "");
                if (dt.Rows.Count > 0)
                {
                    // Only row 0 is read. Any further rows the procedure returns are ignored.
                    obj.SchemeId = Convert.ToInt32(dt.Rows[0]["smSchemeId"].ToString());
                    obj.SchemeName = dt.Rows[0]["smSchemeName"].ToString();
                    obj.BudgetAmount = dt.Rows[0]["smBudgetAmount"].ToString();
                    obj.UtilizedAmount = dt.Rows[0]["smUtilizedAmount"].ToString();
                    obj.UnutilizedAmount = dt.Rows[0]["smUnutilizedAmount"].ToString();
                    obj.TransferLimit = dt.Rows[0]["smTransferLimit"].ToString();
                    obj.SweepAmount = dt.Rows[0]["smSweepAmount"].ToString();
                    // A null start date becomes DateTime.MinValue. The created and updated dates
                    // below stay raw strings.
                    obj.SchemestartDate = Convert.ToDateTime((dt.Rows[0]["smSchemeStartDate"] == DBNull.Value ? null : dt.Rows[0]["smSchemeStartDate"])).ToString("dd-MM-yyyy hh:mm tt").ToString();
                    obj.Createdby = dt.Rows[0]["smCreatedBy"].ToString();
                    obj.CreatedDate = dt.Rows[0]["smCreatedDate"].ToString();
                    obj.Updatedby = dt.Rows[0]["smUpdateBy"].ToString();
                    obj.UpdatedDate = dt.Rows[0]["smUpdateDate"].ToString();
                    obj.Status = Convert.ToInt32(dt.Rows[0]["Status"].ToString());
                    obj.CustomerId = Convert.ToInt32(dt.Rows[0]["CustomerId"].ToString());
                    obj.reviewstatus = Convert.ToInt32(dt.Rows[0]["reviewstatus"].ToString());
                    obj.AccountId = Convert.ToInt32(dt.Rows[0]["AccountId"].ToString());
                    obj.Amount = dt.Rows[0]["Amount"].ToString();
                }
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetEditedSchemMasterListById", "Get Edited Scheme Master List by Schemeid", "Step 4 End");
                return obj;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends both new and changed schemes to UDPAddUpdateScheme in one call. It returns the
        /// same object it received, with msg and reviewstatus overwritten from the procedure's
        /// reply.
        /// </summary>
        public SchemeMasterModel AddEditScheme(SchemeMasterModel scheme)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterOrclBAL", "AddEditScheme", "Function Start to Add/Edit Scheme Master", "Step 2");
                // The user id arrives encrypted on the model. The other fields are sent as they
                // are.
                String userid = decrypt.DecryptStringAES(scheme.userid);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_smSchemeId", OracleDbType.Int32).Value = scheme.SchemeId;
                cmd.Parameters.Add("v_smSchemeName", OracleDbType.NVarchar2).Value = scheme.SchemeName;
                cmd.Parameters.Add("v_amount", OracleDbType.Long).Value = Convert.ToDouble(scheme.Amount);
                cmd.Parameters.Add("v_smStatus", OracleDbType.Int32).Value = scheme.Status;
                cmd.Parameters.Add("v_smCustomerId", OracleDbType.Int32).Value = scheme.CustomerId;
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(userid);
                cmd.Parameters.Add("v_REVIEWSTATUS", OracleDbType.Int32).Value = scheme.reviewstatus;
                cmd.Parameters.Add("v_AccountId", OracleDbType.Int32).Value = scheme.AccountId;
                // Output cursor that carries the reply row read below.
                cmd.Parameters.Add("v_CurrentSchemeId", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("SchemeMasterOrclBAL", "AddEditScheme", "SP UDPAddUpdateScheme Exe", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("UDPAddUpdateScheme", cmd);
                // Reads row 0 of the first table, so an empty reply throws
                // IndexOutOfRangeException rather than returning a blank message.
                scheme.msg = ds.Tables[0].Rows[0]["msg"].ToString();
                // Copies back the review status the procedure settled on, which can differ from
                // what the caller sent.
                scheme.reviewstatus = Convert.ToInt32(ds.Tables[0].Rows[0]["reviewStatus"].ToString());
                CommanCls.informationLog("SchemeMasterOrclBAL", "AddEditScheme", "Function End to Add/Edit Scheme Master", "Step 4 End");
                return scheme;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes one scheme through UDPDeleteSchemeById and returns the message text the
        /// procedure puts in its reply cursor.
        /// </summary>
        public string DeleteSchemeById(string id, string userid)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterOrclBAL", "DeleteSchemeById", "Function Start to Delete Scheme By Id", "Step 2");
                // Both the scheme id and the user id arrive encrypted and must decrypt to whole
                // numbers.
                id = decrypt.DecryptStringAES(id);
                userid = decrypt.DecryptStringAES(userid);
                DataSet ds;
                string msg = string.Empty;
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_Schemeid", OracleDbType.Int32).Value = Convert.ToInt32(id);
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = Convert.ToInt32(userid);
                cmd.Parameters.Add("v_Message", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("SchemeMasterOrclBAL", "DeleteSchemeById", "SP UDPDeleteSchemeById Exe", "Step 3");
                ds = ClsOracleDataBase.GetDataSet("UDPDeleteSchemeById", cmd);
                // Takes the text from the first reply row. An empty reply throws instead of
                // returning an empty message.
                msg = ds.Tables[0].Rows[0]["msg"].ToString();

                CommanCls.informationLog("SchemeMasterOrclBAL", "DeleteSchemeById", "Function End to Delete Scheme By Id", "Step 4 End");
                return msg;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends one decrypted scheme id to UDPBulkDeleteSchemeById. No output cursor is added and
        /// no reply is read.
        /// </summary>
        public string BulkDeleteSchemeById(string id)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterOrclBAL", "BulkDeleteSchemeById", "Function Start to Bulk Delete Scheme By Id", "Step 2");
                id = decrypt.DecryptStringAES(id);
                string msg = string.Empty;
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_Schemeid", OracleDbType.Int32).Value = Convert.ToInt32(id);
                CommanCls.informationLog("SchemeMasterOrclBAL", "BulkDeleteSchemeById", "SP UDPBulkDeleteSchemeById Exe", "Step 3 End");
                ClsOracleDataBase.GetDataSet("UDPBulkDeleteSchemeById", cmd);
                // The success text is fixed. Only an exception from the call above tells the
                // caller that the delete did not happen.
                msg = "Scheme Deleted Successfully";
                return msg;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns who created and who last updated a scheme, using two cursors. Table 0 gives the
        /// creator and table 1 the updater.
        /// </summary>
        public List<ScehemeCreatedUpdated> GetCreatedNUpatedDateOfSchemeMaster(string SchemeID)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetCreatedNUpatedDateOfSchemeMaster", "Function Start to Get Created and Updated Date of Scheme Master", "Step 2");
                SchemeID = decrypt.DecryptStringAES(SchemeID);
                DataSet dt;
                List<ScehemeCreatedUpdated> lstScSch = new List<ScehemeCreatedUpdated>();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_Schemeid", OracleDbType.Int32).Value = Convert.ToInt32(SchemeID);
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetCreatedNUpatedDateOfSchemeMaster", "SP GetCreatedNUpatedDateOfSchemeMaster Exe", "Step 3");
                // Both Tables[0] and Tables[1] are indexed below, so the procedure has to fill
                // both cursors, even if one of them has no rows.
                dt = ClsOracleDataBase.GetDataSet("GetCreatedNUpatedDateOfSchemeMaster", cmd);
                // The list holds 0, 1 or 2 entries. A creator entry sets only CreatedDate and an
                // updater entry sets only UpdatedDate. When only the update exists, the single
                // entry is the updater, so callers must tell the entries apart by which date is
                // set, not by position.
                if (dt.Tables[0].Rows.Count > 0)
                {
                    lstScSch.Add(
                        new ScehemeCreatedUpdated
                        {
                            UserName = dt.Tables[0].Rows[0]["FirstName"].ToString() + " " + dt.Tables[0].Rows[0]["LastName"].ToString(),
                            CreatedDate = dt.Tables[0].Rows[0]["smCreatedDate"].ToString(),
                        }
                        );

                }
                if (dt.Tables[1].Rows.Count > 0)
                {
                    lstScSch.Add(
                        new ScehemeCreatedUpdated
                        {
                            UserName = dt.Tables[1].Rows[0]["FirstName"].ToString() + " " + dt.Tables[1].Rows[0]["LastName"].ToString(),
                            UpdatedDate = dt.Tables[1].Rows[0]["smUpdateDate"].ToString(),
                        }
                        );

                }
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetCreatedNUpatedDateOfSchemeMaster", "Function End to Get Created and Updated Date of Scheme Master", "Step 4 End");
                return lstScSch;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Saves a scheme-account link with its relation tree in one procedure call, then reloads
        /// the saved link through GetSchemeAcccountMasterLink so the caller gets the stored state
        /// plus the procedure's message.
        /// </summary>
        public schemeAccoutnLinkClass InsertUpdateSchemeAccountLinkMaster(schemeAccoutnLinkClass schemeAccountData)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterOrclBAL", "InsertUpdateSchemeAccountLinkMaster", "Function Start to Insert/Update Scheme Account Link Master", "Step 2");
                // Writes the decrypted user id back into the caller's object, so the caller's
                // object no longer holds the encrypted value after this call.
                schemeAccountData.SchemeAccountLink.UserId = decrypt.DecryptStringAES(schemeAccountData.SchemeAccountLink.UserId);
                DataSet ds;
                int currId = 0;
                string msg = string.Empty;
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_schAcclinkId", OracleDbType.Int32).Value = Convert.ToInt32(schemeAccountData.SchemeAccountLink.SchemeAclinkId);
                cmd.Parameters.Add("v_CustomerId", OracleDbType.Int32).Value = Convert.ToInt32(schemeAccountData.SchemeAccountLink.CustomerId);
                // OutputJson is read with ToString(), so a null value throws
                // NullReferenceException before the call.
                cmd.Parameters.Add("v_OutputJson", OracleDbType.Varchar2).Value = schemeAccountData.SchemeAccountLink.OutputJson.ToString();
                cmd.Parameters.Add("v_schAccLinkStatus", OracleDbType.Int32).Value = Convert.ToInt32(schemeAccountData.SchemeAccountLink.SchemeAccountstatus);
                cmd.Parameters.Add("v_schAccLinkComment", OracleDbType.Varchar2).Value = schemeAccountData.SchemeAccountLink.Comments;
                // GetXmlPath runs its own query for the highest relation id and changes ParentId
                // and scAcLinkRelationId on the caller's relation items before it serialises them.
                cmd.Parameters.Add("v_XMLData", OracleDbType.Varchar2).Value = GetXmlPath(schemeAccountData.SchemeAccountLinkRelationDetails);
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(schemeAccountData.SchemeAccountLink.UserId);
                cmd.Parameters.Add("v_SchemeId", OracleDbType.Int32).Value = Convert.ToInt32(schemeAccountData.SchemeAccountLink.SchemeId);
                cmd.Parameters.Add("v_PriorityNumber", OracleDbType.Int32).Value = schemeAccountData.SchemeAccountLink.Priority;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("SchemeMasterOrclBAL", "InsertUpdateSchemeAccountLinkMaster", "SP UDPInsertUpdateSchemeAccountLinkMaster Exe", "Step 3");
                ds = ClsOracleDataBase.GetDataSet("UDPInsertUpdateSchemeAccountLinkMaster", cmd);
                // When the reply has no rows, currId stays 0 and the reload below asks for link 0.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    msg = Convert.ToString(ds.Tables[0].Rows[0]["msg"]);
                    currId = Convert.ToInt32(ds.Tables[0].Rows[0]["currId"]);
                }
                schemeAccoutnLinkClass obj = new schemeAccoutnLinkClass();
                // Replaces the object created on the line above with the freshly loaded link. The
                // message is then attached to it.
                obj = GetSchemeAcccountMasterLink(currId);
                obj.msg = msg;
                CommanCls.informationLog("SchemeMasterOrclBAL", "InsertUpdateSchemeAccountLinkMaster", "Function End to Insert/Update Scheme Account Link Master", "Step 4 End");
                return obj;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds the &lt;rows&gt; XML that UDPInsertUpdateSchemeAccountLinkMaster receives. Each
        /// relation item's ParentId arrives as the BlockId of its parent node and leaves as that
        /// parent's AccountId. Items without a relation id get new ids counting up from the current
        /// database maximum.
        /// </summary>
        public string GetXmlPath(List<SchemeAccountRelation> scAccList)
        {

            System.Text.StringBuilder strbld = new System.Text.StringBuilder();
            strbld.Append("<rows>");
            // The maximum is read once for the whole list. For example, with a maximum of 40 and
            // three new items, they get 41, 42 and 43 in list order.
            int maxRelationId = GetMaxSchemeAcLinkRelationId();
            foreach (SchemeAccountRelation item in scAccList)
            {
                // The parent is found by BlockId. BlockIds are never changed here, so rewriting
                // ParentId on earlier items does not affect later lookups.
                SchemeAccountRelation obj = scAccList.Where(x => x.BlockId == item.ParentId).Select(x => x).FirstOrDefault();
                // -1 marks a root and is written out as it stands. Any other ParentId must match
                // some item's BlockId, or obj is null and the next line throws
                // NullReferenceException. For example, an item with ParentId 1, where block 1 has
                // AccountId 500, is written with ParentId 500.
                if (item.ParentId != -1)
                {
                    item.ParentId = obj.AccountId;
                }
                // Ids that are not 0 are kept, so an existing relation keeps its id on every save.
                if (item.scAcLinkRelationId == 0)
                {
                    maxRelationId = maxRelationId + 1;
                    item.scAcLinkRelationId = maxRelationId;
                }
                // Values are joined by plain string concatenation, so scBudgetedAmount is written
                // in the current culture's number format.
                strbld.Append("<SchemeAccountLinkRelation> " +
               "<AccountId>" + ("" + item.AccountId) + "</AccountId>" +
               "<ParentId>" + ("" + item.ParentId) + "</ParentId>" +
               "<BlockId>" + ("" + item.BlockId) + "</BlockId>" +
               "<scAcLinkRelationId>" + ("" + item.scAcLinkRelationId) + "</scAcLinkRelationId>" +
               "<scBudgetedAmount>" + ("" + item.scBudgetedAmount) + "</scBudgetedAmount></SchemeAccountLinkRelation>");
            }

            strbld.Append("</rows>");

            return strbld.ToString();
        }

        /// <summary>
        /// Loads one scheme-account link. Result set 0 is the link header and result set 1 is its
        /// relation rows. No cursor parameters are added here, unlike most other reads.
        /// </summary>
        public schemeAccoutnLinkClass GetSchemeAcccountMasterLink(int SchAcLinkId)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetSchemeAcccountMasterLink", "Function Start to Get Scheme Account Master Link", "Step 2");
                DataSet ds;
                // The header and the list start out empty, so callers get non-null members even
                // when the id matches nothing, as with currId 0 after a failed save.
                schemeAccoutnLinkClass obj = new schemeAccoutnLinkClass();
                obj.SchemeAccountLink = new SchemeAccountLinkMaster();
                obj.SchemeAccountLinkRelationDetails = new List<SchemeAccountRelation>();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_schAclinkID", OracleDbType.Int32).Value = Convert.ToInt32(SchAcLinkId);
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetSchemeAcccountMasterLink", "SP GetSchemeAccountMasterLink Exe", "Step 3");
                ds = ClsOracleDataBase.GetDataSet("GetSchemeAccountMasterLink", cmd);

                DataTable dtscheme = ds.Tables[0];
                // Tables[1] is read without a check, so the procedure has to return two result
                // sets.
                DataTable dtschemerelation = ds.Tables[1];
                if (dtscheme.Rows.Count > 0)
                {
                    DataRow dr = dtscheme.Rows[0];
                    obj.SchemeAccountLink.SchemeAclinkId = Convert.ToInt32(dr["schAccLinkId"].ToString());
                    obj.SchemeAccountLink.CustomerId = Convert.ToInt32(dr["CustomerId"].ToString());
                    obj.SchemeAccountLink.OutputJson = dr["OutputJson"].ToString();
                    // The status is kept as text here, although the save path sends it as Int32.
                    obj.SchemeAccountLink.SchemeAccountstatus = dr["schAccLinkStatus"].ToString();
                    obj.SchemeAccountLink.Comments = dr["SchemeLinkComments"].ToString();
                    obj.SchemeAccountLink.Priority = Convert.ToInt32(dr["PriorityNumber"].ToString());
                    obj.SchemeAccountLink.CreatedBy = Convert.ToInt32(dr["CreatedBy"].ToString());
                    // A link that was never updated has a null UpdatedBy, which becomes 0.
                    obj.SchemeAccountLink.UpdatedBy = Convert.ToInt32(dr["UpdatedBy"].ToString() == "" ? "0" : dr["UpdatedBy"].ToString());
                }
                if (dtschemerelation.Rows.Count > 0)
                {
                    // Relation ParentId values come back as stored, which after GetXmlPath are
                    // account ids, not block ids.
                    obj.SchemeAccountLinkRelationDetails = dtschemerelation.AsEnumerable().Select(
                        dr => new SchemeAccountRelation
                        {
                            scAcLinkRelationId = Convert.ToInt32(dr["scAcLinkRelationId"].ToString()),
                            scAclinkId = Convert.ToInt32(dr["SchAccLinkId"].ToString()),
                            AccountId = Convert.ToInt32(dr["AccountId"].ToString()),
                            ParentId = Convert.ToInt32(dr["ParentId"].ToString()),
                            AccountNumber = dr["AccountNumber"].ToString(),
                            CurrentBalance = Convert.ToDouble(dr["CurrentBalance"].ToString()),
                            scBudgetedAmount = Convert.ToDouble(dr["scBudgetedAmount"].ToString()),
                            RuleCount = Convert.ToInt32(dr["RuleCount"].ToString())
                        }
                        ).ToList();
                }
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetSchemeAcccountMasterLink", "Function End to Get Scheme Account Master Link", "Step 4 End");
                return obj;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Saves one property row for a relation, together with its rule list as XML. The
        /// procedure's message and the property id it assigns are written back onto the object
        /// passed in, which is then returned.
        /// </summary>
        public SchemeAccountLinkProperty InsertUpdateSchemeAccountProperties(SchemeAccountLinkProperty schemeAccountProperties)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterOrclBAL", "InsertUpdateSchemeAccountProperties", "Function Start to Insert/Update Scheme Account Properties", "Step 2");
                DataSet ds;
                cmd = new OracleCommand();
                // This goes into the procedure together with the relation id, and the id read back
                // at the end replaces it, so a new property comes back carrying its assigned id.
                cmd.Parameters.Add("v_scAcPropertyId", OracleDbType.Int32).Value = schemeAccountProperties.SchemeAccountPropertyId;
                cmd.Parameters.Add("v_scAcLinkRelationId", OracleDbType.Int32).Value = schemeAccountProperties.SchemeAccountLinkRelationId;
                cmd.Parameters.Add("v_BudgetedFund", OracleDbType.Int32).Value = schemeAccountProperties.BudgetedFund;
                cmd.Parameters.Add("v_UtilizedFund", OracleDbType.Int32).Value = schemeAccountProperties.UtilizedFund;
                cmd.Parameters.Add("v_UnUtilizedFund", OracleDbType.Int32).Value = schemeAccountProperties.UnUtilizedFund;
                cmd.Parameters.Add("v_TransferLimit", OracleDbType.Int32).Value = schemeAccountProperties.TransferLimit;
                // Passes the current property id into every rule row, so for a new property the
                // rule rows carry the id as it was before the save.
                cmd.Parameters.Add("v_Rules", OracleDbType.Varchar2).Value = GetRuleXmlPath(schemeAccountProperties.rules, schemeAccountProperties.SchemeAccountLinkRelationId, schemeAccountProperties.SchemeAccountPropertyId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("SchemeMasterOrclBAL", "InsertUpdateSchemeAccountProperties", "SP UDPInsertUpdateSchemeAccountProperties Exe", "Step 3");
                ds = ClsOracleDataBase.GetDataSet("UDPInsertUpdateSchemeAccountProperties", cmd);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // The message comes from a column named v_Message, while the other replies in
                    // this class use msg.
                    schemeAccountProperties.msg = Convert.ToString(ds.Tables[0].Rows[0]["v_Message"]);
                    schemeAccountProperties.SchemeAccountPropertyId = Convert.ToInt32(ds.Tables[0].Rows[0]["currId"]);
                }
                CommanCls.informationLog("SchemeMasterOrclBAL", "InsertUpdateSchemeAccountProperties", "Function End to Insert/Update Scheme Account Properties", "Step 4 End");
                return schemeAccountProperties;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Turns a rule list into &lt;rows&gt; XML, one PropertyRule element per distinct RuleId,
        /// each tagged with the same relation and property ids. For example, rules 5, 7 and 5 give
        /// two elements, for 5 and for 7.
        /// </summary>
        public string GetRuleXmlPath(List<rulesClass> ruleClass, int RelationId, int propertyId)
        {

            System.Text.StringBuilder strbld = new System.Text.StringBuilder();
            strbld.Append("<rows>");


            // GroupBy keeps the first item of each RuleId in first-seen order. A null list throws
            // ArgumentNullException, and an empty list gives just <rows></rows>.
            List<rulesClass> obj1 = ruleClass.GroupBy(x => x.RuleId).Select(x => x.First()).ToList();
            foreach (rulesClass item in obj1)
            {
                strbld.Append("<PropertyRule> " +
               "<RelationId>" + ("" + RelationId) + "</RelationId>" +
               "<PropertyId>" + ("" + propertyId) + "</PropertyId>" +
               "<RuleId>" + ("" + item.RuleId) + "</RuleId></PropertyRule>");
            }

            strbld.Append("</rows>");

            return strbld.ToString();
        }

        /// <summary>
        /// Lists the account properties for a customer and fills each one's rules with a separate
        /// call, so n property rows cost n + 1 procedure calls.
        /// </summary>
        public List<SchemeAccountLinkProperty> GetSchemeAccountProperties(int customerId)
        {

            DataTable dt;
            List<SchemeAccountLinkProperty> lstschemeAccountProperties = new List<SchemeAccountLinkProperty>();
            try
            {
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetSchemeAccountProperties", "Function Start to Get Scheme Account Properties", "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_CustomerId", OracleDbType.Int32).Value = customerId;
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetSchemeAccountProperties", "SP UDPGetSchemeAccountProperties Exe", "Step 3");
                // No output cursor is added here. The third argument gives the table name.
                dt = ClsOracleDataBase.GetDataTable("UDPGetSchemeAccountProperties", cmd, "SchemeAccountProperties");
                if (dt.Rows.Count > 0)
                {
                    lstschemeAccountProperties = dt.AsEnumerable().Select(
                        dr => new SchemeAccountLinkProperty
                        {
                            SchemeAccountPropertyId = Convert.ToInt32(dr["scAcPropertyId"].ToString()),
                            SchemeAccountLinkRelationId = Convert.ToInt32(dr["scAcLinkRelationId"].ToString()),
                            BudgetedFund = Convert.ToDouble(dr["BudgetedFund"].ToString()),
                            UtilizedFund = Convert.ToDouble(dr["UtilizedFund"].ToString()),
                            UnUtilizedFund = Convert.ToDouble(dr["UnUtilizedFund"].ToString()),
                            TransferLimit = Convert.ToDouble(dr["TransferLimit"].ToString()),
                            rules = GetRuleByPropertyId(dr["scAcPropertyId"].ToString()),

                        }
                        ).ToList();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // Sits after the try, so this end log is written only when the load succeeds.
            CommanCls.informationLog("SchemeMasterOrclBAL", "GetSchemeAccountProperties", "Function End to Get Scheme Account Properties", "Step 4 End");
            return lstschemeAccountProperties;
        }

        /// <summary>
        /// Reads the rule ids attached to one property. The id arrives as the text of a column
        /// value and must parse as a whole number.
        /// </summary>
        public List<rulesClass> GetRuleByPropertyId(string PropertyId)
        {

            DataTable dt;
            List<rulesClass> lstRule = new List<rulesClass>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_PropertyId", OracleDbType.Int32).Value = Convert.ToInt32(PropertyId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("UDPGetRulesByPropertyId", cmd, "");
                // Only SPRRULEID is read, so the returned rule objects carry nothing but RuleId.
                // No rows give an empty list.
                foreach (DataRow dr in dt.Rows)
                {
                    rulesClass obj = new rulesClass();
                    obj.RuleId = Convert.ToInt32(dr["SPRRULEID"].ToString());
                    lstRule.Add(obj);
                }


                return lstRule;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the highest relation id in use, which GetXmlPath counts up from when it numbers
        /// new relation items. Row 0 must exist.
        /// </summary>
        public int GetMaxSchemeAcLinkRelationId()
        {
            int maxscAcLinkRelationId = 0;
            try
            {
                // This local command hides the cmd field, so GetXmlPath's callers keep their own
                // command field state.
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = ClsOracleDataBase.GetDataTable("GetMaxSchemeAccountlinkRelationId", cmd, "");
                // If the column comes back as DBNull, Convert.ToInt32 throws InvalidCastException
                // instead of returning 0.
                maxscAcLinkRelationId = Convert.ToInt32(dt.Rows[0]["MaxscAcLinkRelationId"]);
            }
            catch
            {
                throw;
            }
            return maxscAcLinkRelationId;
        }

        /// <summary>
        /// Mirrors GetCreatedNUpatedDateOfSchemeMaster for an account link, with lowercase column
        /// names. Table 0 gives the creator and table 1 the updater, and the result holds up to one
        /// entry for each.
        /// </summary>
        public List<SchemeAcCreatedUpdated> GetCreatedNUpatedDateOfSchemeAccountLink(string ScAccountID)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetCreatedNUpatedDateOfSchemeAccountLink", "Function Start to Get Created and Updated Date of Scheme Account Link", "Step 2");
                ScAccountID = decrypt.DecryptStringAES(ScAccountID);
                DataSet dt;
                List<SchemeAcCreatedUpdated> lstScSch = new List<SchemeAcCreatedUpdated>();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_ScAccountID", OracleDbType.Int32).Value = Convert.ToInt32(ScAccountID);
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetCreatedNUpatedDateOfSchemeAccountLink", "SP GetCreatedNUpatedDateOfSchemeAccountLink Exe", "Step 3");
                dt = ClsOracleDataBase.GetDataSet("GetCreatedNUpatedDateOfSchemeAccountLink", cmd);
                // As for schemes, an entry with only CreatedDate set is the creator and an entry
                // with only UpdatedDate set is the updater. Position alone does not say which.
                if (dt.Tables[0].Rows.Count > 0)
                {
                    lstScSch.Add(
                        new SchemeAcCreatedUpdated
                        {
                            UserName = dt.Tables[0].Rows[0]["FirstName"].ToString() + " " + dt.Tables[0].Rows[0]["LastName"].ToString(),
                            CreatedDate = dt.Tables[0].Rows[0]["createddate"].ToString(),
                        }
                        );

                }
                if (dt.Tables[1].Rows.Count > 0)
                {
                    lstScSch.Add(
                        new SchemeAcCreatedUpdated
                        {
                            UserName = dt.Tables[1].Rows[0]["FirstName"].ToString() + " " + dt.Tables[1].Rows[0]["LastName"].ToString(),
                            UpdatedDate = dt.Tables[1].Rows[0]["updateddate"].ToString()
                        }
                        );

                }
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetCreatedNUpatedDateOfSchemeAccountLink", "Function End to Get Created and Updated Date of Scheme Account Link", "Step 4 End");
                return lstScSch;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the highest link priority for a decrypted customer id, read from the MaxPriority
        /// column of row 0.
        /// </summary>
        public int GetMaxSchemeAccountLinkPrirority(string customerId)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetMaxSchemeAccountLinkPrirority", "Function Start to Get Max Scheme Account Link Prirority", "Step 2");
                customerId = decrypt.DecryptStringAES(customerId);
                int maxscAcLinkpriority = 0;
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_CustomerId", OracleDbType.Int32).Value = Convert.ToInt32(customerId);
                // The cursor name here differs from the v_cursor used elsewhere.
                cmd.Parameters.Add("cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetMaxSchemeAccountLinkPrirority", "SP UDPGetMaxSchemeAccountLinkPrirority Exe", "Step 3");
                DataTable dt = ClsOracleDataBase.GetDataTable("UDPGetMaxSchemeAccountLinkPrirority", cmd, "");
                // A missing row throws IndexOutOfRangeException, and a DBNull value throws
                // InvalidCastException.
                maxscAcLinkpriority = Convert.ToInt32(dt.Rows[0]["MaxPriority"]);
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetMaxSchemeAccountLinkPrirority", "Function End to Get Max Scheme Account Link Prirority", "Step 4 End");
                return maxscAcLinkpriority;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the full structure-type list. The procedure gets no parameters, and the third
        /// argument names the table.
        /// </summary>
        public List<StructorType> GetStructorType()
        {

            DataTable dt;
            List<StructorType> lstStructorType = new List<StructorType>();
            try
            {
                cmd = new OracleCommand();
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetStructorType", "SP GetStructorType Exe", "Step 2");
                dt = ClsOracleDataBase.GetDataTable("GetStructorType", cmd, "StructorType");
                if (dt.Rows.Count > 0)
                {
                    lstStructorType = dt.AsEnumerable().Select(
                        dr => new StructorType
                        {
                            StructorId = Convert.ToInt32(dr["Strid"].ToString()),
                            StructorName = dr["StrName"].ToString(),
                        }
                        ).ToList();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            CommanCls.informationLog("SchemeMasterOrclBAL", "GetStructorType", "Function End to Get Structor Type", "Step 3 End");
            return lstStructorType;
        }

        /// <summary>
        /// Takes a plain int, not an encrypted string, and returns the SchAccLinkId column of the
        /// first row the procedure gives for it.
        /// </summary>
        public int GetSchemeAccountLinkIdForResetTree(int scAccLinkId)
        {
            try
            {
                int SchAccLinkId = 0;
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_scAclinkId", OracleDbType.Int32).Value = scAccLinkId;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = ClsOracleDataBase.GetDataTable("GetSchemeAccountLinkIdForResetTree", cmd, "");
                SchAccLinkId = Convert.ToInt32(dt.Rows[0]["SchAccLinkId"].ToString());
                return SchAccLinkId;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Sets review status and status for one scheme. All four arguments arrive encrypted.
        /// Errors are not rethrown: the method returns "" on success and ErrorFun's text on
        /// failure, so callers must treat a non-empty result as a failure.
        /// </summary>
        public string SchemeBulkAuthorize(string UserId, string SchemeId, string ReviewStatus, string Status)
        {
            string msg = "";
            try
            {
                UserId = decrypt.DecryptStringAES(UserId);
                SchemeId = decrypt.DecryptStringAES(SchemeId);
                ReviewStatus = decrypt.DecryptStringAES(ReviewStatus);
                Status = decrypt.DecryptStringAES(Status);
                OracleCommand cmd = new OracleCommand();
                // Sets the command type itself, and adds parameters through the name-and-value
                // overload, so the Oracle type is taken from each boxed int.
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("v_SchemeId", Convert.ToInt32(SchemeId));
                cmd.Parameters.Add("v_ReviewStatus", Convert.ToInt32(ReviewStatus));
                cmd.Parameters.Add("v_Status", Convert.ToInt32(Status));
                cmd.Parameters.Add("v_UserId", Convert.ToInt32(UserId));
                DataTable dt = ClsOracleDataBase.GetDataTable("BulkSchemeAuthorize", cmd, "");
                return msg;
            }
            catch (Exception ex)
            {
                // An exception with an empty message leaves msg as "", which reads the same as
                // success.
                if (ex.Message != "")
                {
                    CommanCls objCommon = new CommanCls();
                    msg = objCommon.ErrorFun();
                }

                return msg;
            }
        }

        /// <summary>
        /// Applies one status to many schemes, one procedure call per scheme, each with that
        /// scheme's own reviewstatus. An empty list makes no call and returns "".
        /// </summary>
        public string SchemeBulkAuthorize(List<SchemeMasterModel> schemeList, string UserId, string Status)
        {
            string msg = "";
            try
            {
                UserId = decrypt.DecryptStringAES(UserId);
                if (schemeList.Count > 0)
                {
                    // No transaction covers this loop, so an exception stops it with the earlier
                    // schemes already sent, and the caller receives only the error text.
                    for (int i = 0; i < schemeList.Count; i++)
                    {
                        OracleCommand cmd = new OracleCommand();
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add("v_SchemeId", schemeList[i].SchemeId);
                        cmd.Parameters.Add("v_ReviewStatus", schemeList[i].reviewstatus);
                        cmd.Parameters.Add("v_Status", Convert.ToInt32(Status));
                        cmd.Parameters.Add("v_UserId", Convert.ToInt32(UserId));
                        DataTable dt = ClsOracleDataBase.GetDataTable("BulkSchemeAuthorize", cmd, "");
                    }
                }
                return msg;
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls objCommon = new CommanCls();
                    msg = objCommon.ErrorFun();
                }

                return msg;
            }
        }

        /// <summary>
        /// Asks UDPIsSchemeNameExist for a count of matching names, leaving out the given scheme
        /// id. Both arguments arrive encrypted, and the name is trimmed before it is compared.
        /// </summary>
        public int fnDuplicateSchemeName(string SchemeName, string SchemeId)
        {
            int count = 0;
            try
            {
                CommanCls.informationLog("SchemeMasterOrclBAL", "fnDuplicateSchemeName", "Function Start to Check Duplicate Scheme Name", "Step 2");
                clsEncr encryptDecrypt = new clsEncr();
                string SchemeName1 = encryptDecrypt.DecryptStringAES(SchemeName);
                string SchemeId1 = encryptDecrypt.DecryptStringAES(SchemeId);
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_SchemeName", OracleDbType.Varchar2).Value = SchemeName1.Trim();
                cmd.Parameters.Add("v_SchemeId", OracleDbType.Int32).Value = Convert.ToInt32(SchemeId1);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("SchemeMasterOrclBAL", "fnDuplicateSchemeName", "SP UDPIsSchemeNameExist Exe", "Step 3");
                // The scalar result is turned into an int, so a null result becomes 0.
                count = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPIsSchemeNameExist", cmd));
                CommanCls.informationLog("SchemeMasterOrclBAL", "fnDuplicateSchemeName", "Function End to Check Duplicate Scheme Name", "Step 4 End");
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls objCommon = new CommanCls();
                }

                // Any failure, whether in decryption, parsing or the query, returns 0, the same
                // value as when no other scheme has the name.
                return 0;
            }
            return count;
        }

        /// <summary>
        /// Returns scheme id, name, status and customer for the dropdown. The decrypted id is
        /// assigned to the Int32 parameter as text, and the provider converts it.
        /// </summary>
        public List<SchemeMasterModel> GetSchemeListForDropdown(string SchemeId)
        {

            DataTable dt;
            List<SchemeMasterModel> sclst = new List<SchemeMasterModel>();
            try
            {
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetSchemeListForDropdown", "Function Start to Get Scheme List For Dropdown", "Step 2");
                SchemeId = decrypt.DecryptStringAES(SchemeId);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_SchemeId", OracleDbType.Int32).Value = SchemeId;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetSchemeListForDropdown", "SP UDPGetSchemeListForDropdown Exe", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("UDPGetSchemeListForDropdown", cmd, "tblSchemeMaster");
                if (dt.Rows.Count > 0)
                {
                    sclst = dt.AsEnumerable().Select(dr => new SchemeMasterModel
                    {
                        SchemeId = Convert.ToInt32(dr["smSchemeId"]),
                        SchemeName = dr["smSchemeName"].ToString(),
                        Status = Convert.ToInt32(dr["Status"].ToString()),
                        CustomerId = Convert.ToInt32(dr["CustomerId"].ToString()),
                    }).ToList();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            CommanCls.informationLog("SchemeMasterOrclBAL", "GetSchemeListForDropdown", "Function End to Get Scheme List For Dropdown", "Step 4 End");
            return sclst;
        }

        /// <summary>
        /// Sweeps one scheme-account link. It loads the link's accounts, stops early for a holiday
        /// or an inactive customer, and otherwise creates a sweep header. For each child account it
        /// then checks the parent balance, records a tracking row, and either moves funds with
        /// interest or stores a reason. Everything runs in one transaction, and the caller receives
        /// only a status message.
        /// </summary>
        public string SweepOnSchemeAccounts(int scacLinkId, string UserId, int SchemeId)
        {

            // The connection is opened and the transaction started before the try, and every
            // helper below receives both so that their writes commit or roll back together.
            OracleConnection sqlConnection = ClsOracleDataBase.getConnection();
            sqlConnection.Open();
            OracleTransaction transaction = sqlConnection.BeginTransaction();

            string msg = "";
            // isSweepSuccessfull is set once any transfer runs. isParitalSweepSuccessfull is set
            // once any account is skipped or refused. Together they choose the final message.
            bool isSweepSuccessfull = false;
            bool isParitalSweepSuccessfull = false;
            bool IsTodayWorkingDay = false;
            bool iscustomerStatus = false;
            double tranxlimit = 0;
            // UserId arrives as plain digits here, not encrypted. Storing it in _UserId lets
            // UpdateSchemeSweepTracking read it without a parameter.
            _UserId = Convert.ToInt32(UserId);
            try
            {
                CommanCls.informationLog("SchemeMasterOrclBAL", "SweepOnSchemeAccounts", "Function Start to Sweep On Scheme Accounts", "Step 2");
                int sweepId = 0;
                double ParentbalanceAmount = 0;
                DataTable dt;
                List<SchemeSweepManagement> lstaccounts = new List<SchemeSweepManagement>();
                cmd = new OracleCommand();
                cmd.Transaction = transaction;
                cmd.Connection = sqlConnection;
                cmd.Parameters.Add("v_scLinkId", OracleDbType.Int32).Value = scacLinkId;
                cmd.Parameters.Add("cur", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("SchemeMasterOrclBAL", "SweepOnSchemeAccounts", "SP GetSweepSchemeAccountList Exe", "Step 3");
                // Runs on the transaction's connection, so later balance reads inside the loop see
                // the transfers made earlier in this same sweep.
                dt = ClsOracleDataBase.GetDataTableTransaction("GetSweepSchemeAccountList", cmd, "SchemeAccountMaster");
                if (dt.Rows.Count > 0)
                {
                    lstaccounts = dt.AsEnumerable().Select(dr => new SchemeSweepManagement
                    {
                        scLinkId = Convert.ToInt32(dr["schacclinkid"].ToString()),
                        ScAccountRelationId = Convert.ToInt32(dr["scAccountRelationId"].ToString()),
                        AccountId = Convert.ToInt32(dr["accountid"].ToString()),
                        ParentId = Convert.ToInt32(dr["parentid"].ToString()),
                        SweepMethod = dr["SweepMethod"].ToString(),
                        CurrentBalance = Convert.ToDouble(dr["CurrentBalance"].ToString()),
                        FixedSweepAmount = Convert.ToDouble(dr["FixedSweepAmount"].ToString()),
                        IsHoliday = Convert.ToBoolean(Convert.ToInt32(dr["IsHoliday"].ToString())),
                        AccountIsActive = Convert.ToInt32(dr["AccountIsActive"].ToString()),
                        ParentAccountIsActive = Convert.ToInt32(dr["ParentAccountIsActive"].ToString()),
                        CustomerStatus = Convert.ToBoolean(Convert.ToInt32(dr["CustomerStatus"].ToString())),
                        FixedSweepPercentAmount = Convert.ToDouble(dr["FixedSweepPercentAmount"].ToString()),
                    }).ToList();

                    // The holiday and customer flags are taken from the first row only. They are
                    // treated as applying to the whole link.
                    IsTodayWorkingDay = lstaccounts[0].IsHoliday;
                    iscustomerStatus = lstaccounts[0].CustomerStatus;

                    // Clearing the list skips the loop, so no sweep header or tracking row is
                    // written, and the message at the end reports the reason.
                    if (IsTodayWorkingDay)
                    {
                        lstaccounts = new List<SchemeSweepManagement>();
                    }
                    else if (!iscustomerStatus)
                    {
                        lstaccounts = new List<SchemeSweepManagement>();
                    }
                    else
                    {
                        // Only this path creates a sweep header. If the link returned no rows at
                        // all, sweepId stays 0, iscustomerStatus stays false, and the result is
                        // "Customer is Inactive".
                        sweepId = UpdateSchemeSweepMaster(Convert.ToInt32(scacLinkId), sqlConnection, transaction, Convert.ToInt32(UserId));
                    }
                }
                UserMasterOrclBAL client = new UserMasterOrclBAL();
                // The limit is read once per sweep. A value of 0 means no limit, because every
                // limit check passes when tranxlimit == 0.
                tranxlimit = client.GetUserTransactionLimit(Convert.ToInt32(UserId));
                foreach (SchemeSweepManagement item in lstaccounts)
                {
                    // Roots, which are stored with ParentId -1, are never swept and get no
                    // tracking row.
                    if (item.ParentId >= 0)
                    {

                        // Read fresh for each child, so two children of one parent each see the
                        // balance left after the earlier transfer.
                        ParentbalanceAmount = GetSchemeParentAccountBalance(item.ParentId, SchemeId, scacLinkId, sqlConnection, transaction);
                        // The sweep method comes from the parent's own row in the list, not from
                        // the child's. If the parent account is not in the list, lstAccounts[0]
                        // throws and the whole sweep rolls back.
                        List<string> lstAccounts = lstaccounts.Where(x => x.AccountId == item.ParentId).Select(z => z.SweepMethod).ToList();
                        // Active state 0 and 2 each get a tracking row and a reason, with no
                        // transfer. Each counts as a partial result.
                        if (item.AccountIsActive == 0)
                        {
                            isParitalSweepSuccessfull = true;

                            int noSweepTransaction = UpdateSchemeSweepTracking(sweepId, item.ScAccountRelationId, item.ParentId, item.AccountId, lstAccounts[0], false, sqlConnection, transaction);
                            UpdateSchemeSweepTrackingMessage(noSweepTransaction, "Account is Inactive in Account Master", sqlConnection, transaction);
                        }
                        else if (item.AccountIsActive == 2)
                        {
                            isParitalSweepSuccessfull = true;

                            int noSweepTransaction = UpdateSchemeSweepTracking(sweepId, item.ScAccountRelationId, item.ParentId, item.AccountId, lstAccounts[0], false, sqlConnection, transaction);
                            UpdateSchemeSweepTrackingMessage(noSweepTransaction, "Account is Pending in Account Master", sqlConnection, transaction);
                        }
                        else if (string.IsNullOrEmpty(lstAccounts[0]) || lstAccounts[0] == "Select Sweep method")
                        {
                            isParitalSweepSuccessfull = true;
                            int nosweepmethod = UpdateSchemeSweepTracking(sweepId, item.ScAccountRelationId, item.ParentId, item.AccountId, lstAccounts[0], false, sqlConnection, transaction);
                            UpdateSchemeSweepTrackingMessage(nosweepmethod, "Sweep method is not set", sqlConnection, transaction);
                        }
                        else
                        {
                            // The three checks below are separate ifs, not else-ifs. With a fixed
                            // amount of 1000, a parent balance of 2500 credits the child, -300
                            // debits the child, and 400 gets the "less than Fixed Amount" reason.
                            // A balance of exactly 0 matches none of them and leaves no tracking
                            // row.
                            if (lstAccounts[0] == "Fixed Sweep")
                            {
                                if (ParentbalanceAmount >= item.FixedSweepAmount)
                                {
                                    // The tracking row is written before the limit check, so a
                                    // refused transfer still leaves a row, which then gets the
                                    // limit message.
                                    int creditSweepTransaction = UpdateSchemeSweepTracking(sweepId, item.ScAccountRelationId, item.ParentId, item.AccountId, lstAccounts[0], false, sqlConnection, transaction);
                                    if (tranxlimit == 0 || item.FixedSweepAmount <= tranxlimit)
                                    {
                                        isSweepSuccessfull = true;
                                        // Moves from the parent to the child, then adds CR
                                        // interest against the same tracking id.
                                        Sweep(lstAccounts[0], item.ParentId, item.AccountId, true, item.ScAccountRelationId, scacLinkId, creditSweepTransaction, sqlConnection, transaction);
                                        CalculateIntrestOnSweep(creditSweepTransaction, "CR", sqlConnection, transaction);
                                    }
                                    else
                                    {
                                        isParitalSweepSuccessfull = true;
                                        UpdateSchemeSweepTrackingMessage(creditSweepTransaction, "User Transaction limit exceeds", sqlConnection, transaction);
                                    }
                                }
                                // A negative parent balance pulls the fixed amount back from the
                                // child. The tracking row is flagged as overdraft, although it
                                // still lists the parent as the from account.
                                if (ParentbalanceAmount < 0)
                                {
                                    int debitSweepTransaction = UpdateSchemeSweepTracking(sweepId, item.ScAccountRelationId, item.ParentId, item.AccountId, lstAccounts[0], true, sqlConnection, transaction);
                                    // The balance helper is reused with the child's id. With a
                                    // child balance of 1500 and a fixed amount of 1000, 500
                                    // remains and the transfer goes ahead. With 800, -200 would
                                    // remain and the transfer is refused.
                                    double childAccountWithdrawableBalance = GetSchemeParentAccountBalance(item.AccountId, SchemeId, scacLinkId, sqlConnection, transaction);
                                    double ParentAccountBalanceAfterSweep = childAccountWithdrawableBalance - item.FixedSweepAmount;
                                    if (ParentAccountBalanceAfterSweep >= 0)
                                    {
                                        if (tranxlimit == 0 || item.FixedSweepAmount <= tranxlimit)
                                        {
                                            isSweepSuccessfull = true;
                                            // From and to are swapped here, so funds go from the
                                            // child to the parent, and DR interest is recorded.
                                            Sweep(lstAccounts[0], item.AccountId, item.ParentId, true, item.ScAccountRelationId, scacLinkId, debitSweepTransaction, sqlConnection, transaction);
                                            CalculateIntrestOnSweep(debitSweepTransaction, "DR", sqlConnection, transaction);
                                        }
                                        else
                                        {
                                            isParitalSweepSuccessfull = true;
                                            UpdateSchemeSweepTrackingMessage(debitSweepTransaction, "User Transaction limit exceeds", sqlConnection, transaction);
                                        }
                                    }
                                    else
                                    {
                                        isParitalSweepSuccessfull = true;
                                        UpdateSchemeSweepTrackingMessage(debitSweepTransaction, "Insufficient Balance in Parent Account", sqlConnection, transaction);
                                    }
                                }
                                if (ParentbalanceAmount > 0 && ParentbalanceAmount < item.FixedSweepAmount)
                                {
                                    isParitalSweepSuccessfull = true;
                                    int notEnoughBalanceTransction = UpdateSchemeSweepTracking(sweepId, item.ScAccountRelationId, item.ParentId, item.AccountId, lstAccounts[0], false, sqlConnection, transaction);
                                    UpdateSchemeSweepTrackingMessage(notEnoughBalanceTransction, "Account Balance is less than Fixed Amount", sqlConnection, transaction);
                                }
                            }

                            if (lstAccounts[0] == "Fixed Sweep Percent")
                            {
                                // The percentage is applied to the absolute parent balance. A
                                // parent balance of 2000 at 10 percent gives 200, and a balance of
                                // -500 at 10 percent gives 50 to pull back from the child.
                                double SweepPercentAmount = Math.Abs(ParentbalanceAmount) * item.FixedSweepPercentAmount / 100;

                                // The comparison is strict, so at 100 percent a positive balance
                                // equals the amount and nothing is swept. No later branch matches
                                // either, so that account gets no tracking row.
                                if (ParentbalanceAmount > SweepPercentAmount)
                                {
                                    int creditSweepTransaction = UpdateSchemeSweepTracking(sweepId, item.ScAccountRelationId, item.ParentId, item.AccountId, lstAccounts[0], false, sqlConnection, transaction);
                                    if (tranxlimit == 0 || SweepPercentAmount <= tranxlimit)
                                    {
                                        isSweepSuccessfull = true;
                                        Sweep(lstAccounts[0], item.ParentId, item.AccountId, true, item.ScAccountRelationId, scacLinkId, creditSweepTransaction, sqlConnection, transaction);
                                        CalculateIntrestOnSweep(creditSweepTransaction, "CR", sqlConnection, transaction);
                                    }
                                    else
                                    {
                                        isParitalSweepSuccessfull = true;
                                        UpdateSchemeSweepTrackingMessage(creditSweepTransaction, "User Transaction limit exceeds", sqlConnection, transaction);
                                    }

                                }
                                if (ParentbalanceAmount < 0)
                                {
                                    int debitSweepTransaction = UpdateSchemeSweepTracking(sweepId, item.ScAccountRelationId, item.ParentId, item.AccountId, lstAccounts[0], true, sqlConnection, transaction);
                                    double childAccountWithdrawableBalance = GetSchemeParentAccountBalance(item.AccountId, SchemeId, scacLinkId, sqlConnection, transaction);
                                    double ParentAccountBalanceAfterSweep = childAccountWithdrawableBalance - SweepPercentAmount;
                                    if (ParentAccountBalanceAfterSweep >= 0)
                                    {
                                        if (tranxlimit == 0 || SweepPercentAmount <= tranxlimit)
                                        {
                                            isSweepSuccessfull = true;
                                            // Unlike the fixed debit path, this call passes false
                                            // for isPositiveBalance.
                                            Sweep(lstAccounts[0], item.AccountId, item.ParentId, false, item.ScAccountRelationId, scacLinkId, debitSweepTransaction, sqlConnection, transaction);
                                            CalculateIntrestOnSweep(debitSweepTransaction, "DR", sqlConnection, transaction);
                                        }
                                        else
                                        {
                                            isParitalSweepSuccessfull = true;
                                            UpdateSchemeSweepTrackingMessage(debitSweepTransaction, "User Transaction limit exceeds", sqlConnection, transaction);
                                        }
                                    }
                                    else
                                    {
                                        isParitalSweepSuccessfull = true;
                                        UpdateSchemeSweepTrackingMessage(debitSweepTransaction, "Insufficient Balance in Parent Account", sqlConnection, transaction);
                                    }
                                }
                                // Only a balance of exactly zero reaches here. It records a reason
                                // with no transfer.
                                if (ParentbalanceAmount == 0)
                                {
                                    isParitalSweepSuccessfull = true;
                                    int zeroBalance = UpdateSchemeSweepTracking(sweepId, item.ScAccountRelationId, item.ParentId, item.AccountId, lstAccounts[0], false, sqlConnection, transaction);
                                    UpdateSchemeSweepTrackingMessage(zeroBalance, "Account Balance is Zero", sqlConnection, transaction);
                                }
                            }
                        }
                    }
                }
                // One commit covers the header, every tracking row, every transfer and all
                // interest. Any earlier exception rolls back all of them together.
                transaction.Commit();
                // These checks run in order, and later ones overwrite msg. If no transfer ran and
                // nothing was refused, for example when only roots were present, msg stays "".
                if (isSweepSuccessfull && !isParitalSweepSuccessfull)
                {
                    // The sweep report file is built only after the commit, and only when at least
                    // one transfer ran.
                    CommanCls.CreateSweepTransactionXlsx(_UserId);
                    msg = "Sweep Execution Successful, please check sweep summary report for more detail.";
                }
                if (!isSweepSuccessfull)
                {
                    if (isParitalSweepSuccessfull)
                    {
                        msg = "Sweep Execution Unsuccessful, please check sweep summary report for more detail.";

                    }
                }
                if (isSweepSuccessfull && isParitalSweepSuccessfull)
                {
                    CommanCls.CreateSweepTransactionXlsx(_UserId);
                    // The message holds a non-breaking space after the comma.
                    msg = "Partial Sweep Execution Successful,\u00A0please check sweep summary report for more detail.";
                }
                // These last two checks override any earlier message. Because both flags come from
                // the first row, a holiday with an inactive customer ends as "Customer is
                // Inactive".
                if (IsTodayWorkingDay)
                {
                    msg = "Today is a non working day, therefore sweep can not be executed.";
                }
                if (!iscustomerStatus)
                {
                    msg = "Customer is Inactive";
                }
            }
            catch (Exception ex)
            {
                // Any failure in the loop, or in the commit, rolls back the whole sweep. The
                // exception is not rethrown, so the caller sees only this message.
                transaction.Rollback();
                msg = "Last transaction was rolledback due to some technical issues, please try again";
            }

            // Reached on both paths, because the catch does not rethrow.
            sqlConnection.Close();
            CommanCls.informationLog("SchemeMasterOrclBAL", "SweepOnSchemeAccounts", "Function End to Sweep On Scheme Accounts", "Step 4 End");
            return msg;
        }

        /// <summary>
        /// Creates the sweep header row inside the sweep transaction and returns its SweepId, which
        /// every tracking row in that run refers to.
        /// </summary>
        public int UpdateSchemeSweepMaster(int ScAccLinkId, OracleConnection sqlConnection, OracleTransaction transaction, int UserId)
        {
            int SweepId;
            cmd = new OracleCommand();
            cmd.Transaction = transaction;
            cmd.Connection = sqlConnection;
            cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = UserId;
            cmd.Parameters.Add("v_ScLinkId", OracleDbType.Int32).Value = ScAccLinkId;
            cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            DataTable dt = ClsOracleDataBase.GetDataTableTransaction("UpdateSchemeSweepMaster", cmd, "");
            SweepId = Convert.ToInt32(dt.Rows[0]["SweepId"]);
            return SweepId;
        }

        /// <summary>
        /// Returns CurrentBalance for any account in the link. The sweep calls it for parents and,
        /// before a debit, for children. Row 0 must exist.
        /// </summary>
        public double GetSchemeParentAccountBalance(int parentAccountID, int SchemeId, int scacLinkId, OracleConnection sqlConnection, OracleTransaction transaction)
        {
            double amount = 0;
            cmd = new OracleCommand();
            cmd.Transaction = transaction;
            cmd.Connection = sqlConnection;
            cmd.Parameters.Add("v_ParentAccountId", OracleDbType.Int32).Value = parentAccountID;
            cmd.Parameters.Add("v_ScLinkId", OracleDbType.Int32).Value = scacLinkId;
            cmd.Parameters.Add("v_SchemeId", OracleDbType.Int32).Value = SchemeId;
            cmd.Parameters.Add("cur", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            DataTable dt = ClsOracleDataBase.GetDataTableTransaction("GetSchemeParentAccountBalance", cmd, "");
            amount = Convert.ToDouble(dt.Rows[0]["CurrentBalance"]);
            return amount;
        }

        /// <summary>
        /// Writes one tracking row and returns its TransactionId. Transfers, interest and reason
        /// messages all attach to this id. isOverdraft marks debit-direction rows, and the user
        /// comes from _UserId, so SweepOnSchemeAccounts must have set it first.
        /// </summary>
        public int UpdateSchemeSweepTracking(int SweepId, int accountRelationId, int fromAccountId, int toAccountId, string sweepMethod, bool isOverdraft, OracleConnection sqlConnection, OracleTransaction transaction)
        {
            int TransactionId;
            cmd = new OracleCommand();
            cmd.Transaction = transaction;
            cmd.Connection = sqlConnection;
            cmd.Parameters.Add("v_scSweepId", OracleDbType.Int32).Value = SweepId;
            cmd.Parameters.Add("v_scAccountRelaitonId", OracleDbType.Int32).Value = accountRelationId;
            cmd.Parameters.Add("v_FromAccountId", OracleDbType.Int32).Value = fromAccountId;
            cmd.Parameters.Add("v_ToAccountId", OracleDbType.Int32).Value = toAccountId;
            cmd.Parameters.Add("v_SweepMethod", OracleDbType.Varchar2).Value = sweepMethod;
            cmd.Parameters.Add("v_IsOverdraft", OracleDbType.Int32).Value = isOverdraft;
            cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = _UserId;
            cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            DataTable dt = ClsOracleDataBase.GetDataTableTransaction("UpdateSchemeSweepTracking", cmd, "");
            TransactionId = Convert.ToInt32(dt.Rows[0]["TransactionId"]);
            return TransactionId;
        }

        /// <summary>
        /// Attaches a reason to a tracking row. Nothing is read back.
        /// </summary>
        public void UpdateSchemeSweepTrackingMessage(int transactionId, string message, OracleConnection sqlConnection, OracleTransaction transaction)
        {

            cmd = new OracleCommand();
            cmd.Transaction = transaction;
            cmd.Connection = sqlConnection;
            cmd.Parameters.Add("v_TransactionId", OracleDbType.Int32).Value = transactionId;
            cmd.Parameters.Add("v_message", OracleDbType.Varchar2).Value = message;
            ClsOracleDataBase.GetDataSetTransaction("UpdateSchemeSweepTrackingMessage", cmd);
        }

        public void CalculateIntrestOnSweep(int TransactionId, string intrestType, OracleConnection sqlConnection, OracleTransaction transaction)
        {
            double intrestRate = Convert.ToDouble(ConfigurationManager.AppSettings["IntrestOnSweep"]);
            cmd = new OracleCommand();
            cmd.Transaction = transaction;
            cmd.Connection = sqlConnection;
            cmd.Parameters.Add("v_TransactionId", OracleDbType.Int32).Value = TransactionId;
            cmd.Parameters.Add("v_IntrestType", OracleDbType.Varchar2).Value = intrestType;
            cmd.Parameters.Add("v_IntrestRate", OracleDbType.Int32).Value = intrestRate;
            ClsOracleDataBase.GetDataSetTransaction("AddSchemeAccountSweepIntrest", cmd);
        }

        /// <summary>
        /// Starts the transfer procedure for one tracking row. No amount is passed: the procedure
        /// receives the method, the accounts, the relation and the tracking id.
        /// </summary>
        public void Sweep(string sweepMethod, int FromAccount, int ToAccount, bool isPositiveBalance, int AccountRelatinId, int scacLinkId, int transactionId, OracleConnection sqlConnection, OracleTransaction transaction)
        {
            cmd = new OracleCommand();
            cmd.Transaction = transaction;
            cmd.Connection = sqlConnection;
            cmd.Parameters.Add("v_scacLinkId", OracleDbType.Int32).Value = scacLinkId;
            cmd.Parameters.Add("v_SweepMethod", OracleDbType.Varchar2).Value = sweepMethod;
            cmd.Parameters.Add("v_FromAccount", OracleDbType.Int32).Value = FromAccount;
            cmd.Parameters.Add("v_FromAccount", OracleDbType.Int32).Value = ToAccount;
            cmd.Parameters.Add("v_IsBalancePositive", OracleDbType.Int32).Value = isPositiveBalance;
            cmd.Parameters.Add("v_AccountRelationId", OracleDbType.Int32).Value = AccountRelatinId;
            cmd.Parameters.Add("v_transactionId", OracleDbType.Int32).Value = transactionId;
            ClsOracleDataBase.GetDataSetTransaction("SchemeSweepOnAccounts", cmd);
        }

        /// <summary>
        /// Lists the accounts a customer can pick as a scheme parent. Ids arrive encrypted, and
        /// account ids and numbers are encrypted again before they are returned.
        /// </summary>
        public AccountTypeClass GetAcccountListForSchemeParentAccount(string UserId, string CustomerId)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetAcccountListForSchemeParentAccount", "Function Start to Get Account List For Scheme Parent Account", "Step 2");
                clsEncr encryptDecrypt = new clsEncr();
                string UserId1 = encryptDecrypt.DecryptStringAES(UserId);
                string CustomerId1 = encryptDecrypt.DecryptStringAES(CustomerId);
                DataSet dt;
                AccountTypeClass accclass = new AccountTypeClass();
                accclass.AccountsList = new List<Account>();
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId1);
                // An empty decrypted customer id is sent as 0 instead of failing to parse.
                cmd.Parameters.Add("p_CustomerId", OracleDbType.Int32).Value = Convert.ToInt32(CustomerId1 == "" ? "0" : CustomerId1);
                cmd.Parameters.Add("cur", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetAcccountListForSchemeParentAccount", "SP GetAccountsForSchemeParentAccount Exe", "Step 3");
                dt = ClsOracleDataBase.GetDataSet("GetAccountsForSchemeParentAccount", cmd);
                DataTable dtcust = dt.Tables[0];
                if (dtcust.Rows.Count > 0)
                {
                    accclass.AccountsList = dtcust.AsEnumerable().Select(dr => new Account
                    {
                        AccountId = dr["AccountId"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["AccountId"].ToString()),
                        AccountName = dr["AccountName"].ToString(),
                        AccountNumber = dr["AccountNumber"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["AccountNumber"].ToString()),
                        IsCorrespondentBank = Convert.ToInt32(dr["IsCorrespondentBank"].ToString()),
                        IsNotionalMapped = Convert.ToBoolean(Convert.ToInt32(dr["IsNotionalMapped"].ToString())),
                        IsNotionalPoolAccount = Convert.ToBoolean(Convert.ToInt32(dr["IsNotionalPoolAccount"].ToString())),
                        CurrentBalance = dr["CurrentBalance"].ToString(),

                    }).ToList();
                }
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetAcccountListForSchemeParentAccount", "Function End to Get Account List For Scheme Parent Account", "Step 4 End");
                return accclass;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Loads the edit copy of a scheme-account link from getschemeaccountmasterlinkEdited. It
        /// uses the same two-table layout and mapping as GetSchemeAcccountMasterLink, so a column
        /// change has to be made in both places.
        /// </summary>
        public schemeAccoutnLinkClass getschemeaccountmasterlinkEdited(int SchAcLinkId)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterOrclBAL", "getschemeaccountmasterlinkEdited", "Function Start to Get Scheme Account Master Link Edited", "Step 2");
                DataSet ds;
                schemeAccoutnLinkClass obj = new schemeAccoutnLinkClass();
                obj.SchemeAccountLink = new SchemeAccountLinkMaster();
                obj.SchemeAccountLinkRelationDetails = new List<SchemeAccountRelation>();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_schAclinkID", OracleDbType.Int32).Value = Convert.ToInt32(SchAcLinkId);
                CommanCls.informationLog("SchemeMasterOrclBAL", "getschemeaccountmasterlinkEdited", "SP getschemeaccountmasterlinkEdited Exe", "Step 3");
                ds = ClsOracleDataBase.GetDataSet("getschemeaccountmasterlinkEdited", cmd);

                DataTable dtscheme = ds.Tables[0];
                // As in the non-edit loader, the procedure must return a second result set.
                DataTable dtschemerelation = ds.Tables[1];
                if (dtscheme.Rows.Count > 0)
                {
                    DataRow dr = dtscheme.Rows[0];
                    obj.SchemeAccountLink.SchemeAclinkId = Convert.ToInt32(dr["schAccLinkId"].ToString());
                    obj.SchemeAccountLink.CustomerId = Convert.ToInt32(dr["CustomerId"].ToString());
                    obj.SchemeAccountLink.OutputJson = dr["OutputJson"].ToString();
                    obj.SchemeAccountLink.SchemeAccountstatus = dr["schAccLinkStatus"].ToString();
                    obj.SchemeAccountLink.Comments = dr["SchemeLinkComments"].ToString();
                    obj.SchemeAccountLink.Priority = Convert.ToInt32(dr["PriorityNumber"].ToString());
                    obj.SchemeAccountLink.CreatedBy = Convert.ToInt32(dr["CreatedBy"].ToString());
                    obj.SchemeAccountLink.UpdatedBy = Convert.ToInt32(dr["UpdatedBy"].ToString() == "" ? "0" : dr["UpdatedBy"].ToString());
                }
                if (dtschemerelation.Rows.Count > 0)
                {
                    obj.SchemeAccountLinkRelationDetails = dtschemerelation.AsEnumerable().Select(
                        dr => new SchemeAccountRelation
                        {
                            scAcLinkRelationId = Convert.ToInt32(dr["scAcLinkRelationId"].ToString()),
                            scAclinkId = Convert.ToInt32(dr["SchAccLinkId"].ToString()),
                            AccountId = Convert.ToInt32(dr["AccountId"].ToString()),
                            ParentId = Convert.ToInt32(dr["ParentId"].ToString()),
                            AccountNumber = dr["AccountNumber"].ToString(),
                            CurrentBalance = Convert.ToDouble(dr["CurrentBalance"].ToString()),
                            scBudgetedAmount = Convert.ToDouble(dr["scBudgetedAmount"].ToString()),
                            RuleCount = Convert.ToInt32(dr["RuleCount"].ToString())
                        }
                        ).ToList();
                }
                CommanCls.informationLog("SchemeMasterOrclBAL", "getschemeaccountmasterlinkEdited", "Function End to Get Scheme Account Master Link Edited", "Step 4 End");
                return obj;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sends the link id and its OutputJson to UDPCLEARTREE. Nothing is read back, so only an
        /// exception signals failure.
        /// </summary>
        public void ClearTree(SchemeAccountLinkMaster ScAcLinkClass)
        {
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_SCACLINKID", OracleDbType.Int32).Value = ScAcLinkClass.SchemeAclinkId;
                cmd.Parameters.Add("v_OutputJson", OracleDbType.Varchar2).Value = ScAcLinkClass.OutputJson;
                CommanCls.informationLog("SchemeMasterOrclBAL", "ClearTree", "SP UDPCLEARTREE Exe", "Step 2 End");
                DataTable dt = ClsOracleDataBase.GetDataTable("UDPCLEARTREE", cmd, "");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Attaches or updates a bill on a scheme through AddBillToScheme and returns a fixed
        /// success text. Only an exception signals failure.
        /// </summary>
        public string AddBillToScheme(BillModel objBillModel)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterOrclBAL", "AddBillToScheme", "Function Start to Add Bill To Scheme", "Step 2");
                String userid = decrypt.DecryptStringAES(objBillModel.userid);
                string msg = string.Empty;
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_smSchemeId", OracleDbType.Int32).Value = objBillModel.schemeId;
                cmd.Parameters.Add("v_smUserId", OracleDbType.Int32).Value = Convert.ToInt32(userid);
                cmd.Parameters.Add("v_smBillNumber", OracleDbType.NVarchar2).Value = objBillModel.billNumber;
                cmd.Parameters.Add("v_smStatus", OracleDbType.Int32).Value = objBillModel.status;
                cmd.Parameters.Add("v_smBillId", OracleDbType.Int32).Value = objBillModel.billId;
                CommanCls.informationLog("SchemeMasterOrclBAL", "AddBillToScheme", "SP AddBillToScheme Exe", "Step 3 End");
                DataSet dt = ClsOracleDataBase.GetDataSet("AddBillToScheme", cmd);
                msg = "Bill Added Successfully";
                return msg;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Lists the bills on a scheme for a decrypted user id. Every row must have numeric BILLID,
        /// STATUS, SCHEMEID and UPDATEDBY values, or the parse throws and the call fails.
        /// </summary>
        public List<BillModel> GetBillToScheme(BillModel objBillModel)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetBillToScheme", "Function Start to Get Bill To Scheme", "Step 2");
                String userid = decrypt.DecryptStringAES(objBillModel.userid);
                List<BillModel> lst = new List<BillModel>();
                BillModel obj = null;
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_smSchemeId", OracleDbType.Int32).Value = objBillModel.schemeId;
                cmd.Parameters.Add("v_smUserId", OracleDbType.Int32).Value = Convert.ToInt32(userid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetBillToScheme", "SP GetBillToScheme Exe", "Step 3");
                DataTable dt = ClsOracleDataBase.GetDataTable("GetBillToScheme", cmd, "");

                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        obj = new BillModel();
                        obj.billId = Convert.ToInt32(dr["BILLID"].ToString());
                        obj.billNumber = dr["BILLNAME"].ToString();
                        obj.status = Convert.ToInt32(dr["STATUS"].ToString());
                        obj.schemeId = Convert.ToInt32(dr["SCHEMEID"].ToString());
                        // No empty-value guard here, so a bill with a null UPDATEDBY makes the
                        // whole call throw.
                        obj.updatedBy = Convert.ToInt32(dr["UPDATEDBY"].ToString());
                        lst.Add(obj);
                    }
                }
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetBillToScheme", "Function End to Get Bill To Scheme", "Step 4 End");
                return lst;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the scheme report rows for one ULB account string. The string is passed as it is,
        /// not decrypted.
        /// </summary>
        public List<SchemeMasterReport> GetSchemeReport(string userId, string ULBAccount)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetSchemeReport", "Function Start to Get Scheme Report", "Step 2");
                List<SchemeMasterReport> lst = new List<SchemeMasterReport>();
                SchemeMasterReport obj = null;
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_ULBAccount", OracleDbType.Varchar2).Value = ULBAccount;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetSchemeReport", "SP GETSCHEMEREPORT Exe", "Step 3");
                DataTable dt = ClsOracleDataBase.GetDataTable("GETSCHEMEREPORT", cmd, "");

                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        obj = new SchemeMasterReport();
                        obj.SchemeName = dr["SchemeName"].ToString();
                        obj.SubSchemeName = dr["SubSchemeName"].ToString();
                        obj.CreatedOn = dr["CreatedOn"].ToString();
                        obj.ModifiedOn = dr["ModifiedOn"].ToString();
                        obj.UtilizedAmount = dr["UtilizedAmount"].ToString();
                        // NoOfSubscheme must be numeric in every row. The other report fields stay
                        // as text.
                        obj.NoOfSubscheme = Convert.ToInt32(dr["NoOfSubscheme"].ToString());

                        lst.Add(obj);
                    }
                }
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetSchemeReport", "Function End to Get Scheme Report", "Step 4 End");
                return lst;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the sub-scheme report for one ULB account string. It adds SchemeLimit and leaves
        /// out the utilized amount and the sub-scheme count that the scheme report fills.
        /// </summary>
        public List<SchemeMasterReport> GetSubSchemeReport(string userId, string ULBAccount)
        {
            try
            {
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetSubSchemeReport", "Function Start to Get Sub Scheme Report", "Step 2");
                List<SchemeMasterReport> lst = new List<SchemeMasterReport>();
                SchemeMasterReport obj = null;
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_ULBAccount", OracleDbType.Varchar2).Value = ULBAccount;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetSubSchemeReport", "SP GETSUBSCHEMEREPORT Exe", "Step 3");
                DataTable dt = ClsOracleDataBase.GetDataTable("GETSUBSCHEMEREPORT", cmd, "");

                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        obj = new SchemeMasterReport();
                        obj.SchemeName = dr["SchemeName"].ToString();
                        obj.SubSchemeName = dr["SubSchemeName"].ToString();
                        // SchemeLimit is copied as text, so whatever format the procedure returns
                        // reaches the caller unchanged.
                        obj.SchemeLimit = dr["SchemeLimit"].ToString();
                        obj.CreatedOn = dr["CreatedOn"].ToString();
                        obj.ModifiedOn = dr["ModifiedOn"].ToString();
                        lst.Add(obj);
                    }
                }
                CommanCls.informationLog("SchemeMasterOrclBAL", "GetSubSchemeReport", "Function End to Get Sub Scheme Report", "Step 4 End");
                return lst;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
