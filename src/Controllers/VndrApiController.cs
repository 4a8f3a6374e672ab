/*
 * Exposes HTTP endpoints that list, add, update, delete, approve, execute and bulk-upload vendor
 * records and their bank accounts in an Oracle database through stored procedures. getVndr is the
 * hub: every action goes through the ADDVendor procedure, which both changes data and returns a
 * filtered page of vendors plus their accounts. Around that call, getApproveRejectWorkflow checks
 * and advances an approval workflow, and updateVndr and insertToAuditTrail write changes back as
 * batched XML. Execute turns approved vendors into one XML registration request file per customer,
 * writes it to disk and registers it. UploadVndrFromService validates two uploaded sheets with
 * GetXmlPath and GetVndrBankXmlPath, which share the counters rowCount and rowVndrBankCount with
 * it.
 */
using Google.Apis.PlayIntegrity.v1.Data;
using LMSBankApi.DAL;
using LMSBankApi.VendorModels;
using sftpFiles = LMSBankApi.VendorModels.sftpFiles;
using CstmrTxInf = LMSBankApi.VendorModels.CstmrTxInf;
using FinInstnId = LMSBankApi.VendorModels.FinInstnId;
using LMSBankApi.Services;
using LMSBankApi.OracleServices;

using Oracle.ManagedDataAccess.Client;

using Renci.SshNet;

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Http;

using System.Data;
using System.Text.RegularExpressions;
using LMSBankApi.BeneficiaryModels;
using System.IO;
using System.Xml.Serialization;
using System.Text;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// Routes sit under api/VndrApi. The instance fields below carry state between the upload
    /// endpoint and its two validators within a single request, so they depend on Web API creating
    /// a new controller for each request.
    /// </summary>
    [RoutePrefix("api/VndrApi")]
    public class VndrApiController : ApiController
    {
        /// <summary>
        /// Command used only by UploadVndrFromService. Other methods declare a local of the same
        /// name, which hides this field inside them.
        /// </summary>
        OracleCommand orclcmd;
        /// <summary>
        /// Holds the count string from the first row's Message column of UDPUploadVndr, "0" when
        /// some rows failed validation, or the text "File not found"; UploadVndrFromService chooses
        /// the result colour from it.
        /// </summary>
        string msg = string.Empty;
        string items = "-1";
        /// <summary>
        /// Number of vendor rows that passed GetXmlPath. UploadVndrFromService compares it with the
        /// number of uploaded rows, and nothing resets it, so it starts at zero only because the
        /// controller instance is new.
        /// </summary>
        int rowCount;
        /// <summary>
        /// Number of account rows that passed GetVndrBankXmlPath. It is compared with the number of
        /// uploaded account rows in the same way as rowCount.
        /// </summary>
        int rowVndrBankCount;
        bool isValid = true;
        /// <summary>
        /// Returns the workflow stage names for a module as plain strings, in the order the
        /// GetWorkflowStageNames procedure returns its rows.
        /// </summary>
        [HttpGet]
        [Route("GetWorkflowStageNames")]
        public IHttpActionResult GetWorkflowStageNames(string moduleName)
        {
            try
            {
                OracleCommand dp = new OracleCommand();
                dp.Parameters.Add("p_moduleName", OracleDbType.Varchar2).Value = moduleName;
                DataTable dt = ClsOracleDataBase.GetDataTable("GetWorkflowStageNames", dp, "");

                List<string> workflowStage = dt.AsEnumerable().Select(o => o["workFlowStageName"].ToString()).ToList();
                return Ok(workflowStage);
            }
            catch (Exception ex)
            {
                // Errors are logged and rethrown with the original stack, so the caller still
                // receives the exception.
                CommanCls.logerrors("VndrApiController", "GetAcccountList", ex);
                throw;
            }
        }

        /// <summary>
        /// Lists the customers a user may choose for vendors. The userId arrives AES-encrypted and
        /// must decrypt to an integer, or Convert.ToInt32 throws. Each customer key is encrypted
        /// again before it is returned, so clients never see raw keys.
        /// </summary>
        [HttpGet]
        [Route("GetCustomerListForVendr")]
        public IHttpActionResult GetCustomerListForVendr(string userId)
        {
            List<VendorCustomerList> lstCust = new List<VendorCustomerList>();
            try
            {
                clsEncr encr = new clsEncr();
                userId = encr.DecryptStringAES(userId);

                OracleCommand dp = new OracleCommand();
                dp.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(userId);
                dp.Parameters.Add("v_moduleName", OracleDbType.Varchar2).Value = "Vendor";
                dp.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // The procedure receives the module name "Vendor" so that only customers
                // configured for vendors come back, and the result is read from the v_cursor ref
                // cursor.
                DataTable dtKeys = ClsOracleDataBase.GetDataTable("GetCustomerListForBenef", dp, "");

                foreach (DataRow dr in dtKeys.Rows)
                {
                    VendorCustomerList custModel = new VendorCustomerList();
                    // An empty key stays empty instead of being encrypted, so the client can tell
                    // a missing key from an encrypted one.
                    custModel.CustPkId = dr["CUSTPKID"].ToString() == "" ? "" : encr.EncryptStringAES(dr["CUSTPKID"].ToString());
                    custModel.CustomerName = dr["CUSTOMERNAME"].ToString();
                    // ModelType must be a non-null number, because Convert.ToInt32 throws on
                    // DBNull.
                    custModel.ModelType = Convert.ToInt32(dr["ModelType"]);
                    lstCust.Add(custModel);
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("VndrApiController", "GetCustomerListForVendr", ex);
                throw ex;
            }
            return Ok(lstCust);
        }

        /// <summary>
        /// Does the same lookup as GetCustomerListForVendr but returns the list itself, so
        /// GetXmlPath can match uploaded customer names and decrypt CustPkId back to the numeric
        /// id.
        /// </summary>
        [HttpGet]
        [Route("GetCustomerListForVendrUpload")]
        public List<VendorCustomerList> GetCustomerListForVendrUpload(string userId)
        {
            List<VendorCustomerList> lstCust = new List<VendorCustomerList>();
            try
            {
                clsEncr encr = new clsEncr();
                userId = encr.DecryptStringAES(userId);

                OracleCommand dp = new OracleCommand();
                dp.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(userId);
                dp.Parameters.Add("v_moduleName", OracleDbType.Varchar2).Value = "Vendor";
                dp.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dtKeys = ClsOracleDataBase.GetDataTable("GetCustomerListForBenef", dp, "");

                foreach (DataRow dr in dtKeys.Rows)
                {
                    VendorCustomerList custModel = new VendorCustomerList();
                    custModel.CustPkId = dr["CUSTPKID"].ToString() == "" ? "" : encr.EncryptStringAES(dr["CUSTPKID"].ToString());
                    custModel.CustomerName = dr["CUSTOMERNAME"].ToString();
                    custModel.ModelType = Convert.ToInt32(dr["ModelType"]);
                    lstCust.Add(custModel);
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("VndrApiController", "GetCustomerListForVendrUpload", ex);
                throw ex;
            }
            return lstCust;
        }

        /// <summary>
        /// Wraps getVndr for HTTP POST. The Action field of the posted Vendor decides whether this
        /// lists, adds, updates or deletes.
        /// </summary>
        [HttpPost]
        [Route("GetVndr")]
        public IHttpActionResult GetVndr(Vendor Vendor)
        {
            return Ok(getVndr(Vendor));
        }

        /// <summary>
        /// Runs one ADDVendor call for any action and shapes its two result sets into Vendor
        /// objects. For add, update and delete, it first asks the workflow whether the user may
        /// create, and afterwards records an "I" workflow step, saves the resulting stage as the
        /// vendor's status, and runs Execute when that stage is "Approved". Execute and
        /// ApproveReject reuse this method to load the rows they act on, through the filterIds and
        /// Action values they set.
        /// </summary>
        public VndrOpt getVndr(Vendor Vendor)
        {
            try
            {
                clsEncr encr = new clsEncr();

                // The decrypted id is kept for workflow calls and for comparing against ids inside
                // actionuserids; the encrypted Vendor.userId is passed on to Execute unchanged.
                string userId = encr.DecryptStringAES(Vendor.userId);

                // The workflow entry has no modulePrimaryKey, so getApproveRejectWorkflow leaves
                // that element out and calls GetWorkFlowStatus. Any returned row means the user
                // may create, giving "1"; no rows gives "0", which is sent as p_CanUserCreate.
                if (Vendor.Action == "add" || Vendor.Action == "update" || Vendor.Action == "delete")
                {

                    List<approveRejectWorkflow> lstApproveRejectWorkflow = new List<approveRejectWorkflow>();
                    approveRejectWorkflow arWorkflow = new approveRejectWorkflow();
                    arWorkflow.moduleName = "Vendor";
                    arWorkflow.userId = Convert.ToInt32(userId);
                    arWorkflow.customerId = Convert.ToInt32(Vendor.CustomerId);
                    lstApproveRejectWorkflow.Add(arWorkflow);

                    DataTable dtApprejWf = getApproveRejectWorkflow(lstApproveRejectWorkflow, "get");

                    Vendor.canUserCreate = dtApprejWf.Rows.Count == 0 ? "0" : "1";
                }

                // Update and delete first copy the incoming record into the audit trail, with
                // batchId cleared, so the audit row holds the values sent by the client before
                // ADDVendor runs.
                if (Vendor.Action == "update" || Vendor.Action == "delete")
                {
                    Vendor.batchId = "";
                    insertToAuditTrail(new List<Vendor>() { Vendor});
                }
                if (Vendor.Action == "update")
                {
                    // Update writes the client's fields through UPDATEVendor before ADDVendor is
                    // called with the same action.
                    updateVndr(new List<Vendor>() { Vendor });
                }

                OracleCommand dp = new OracleCommand();
                dp.Parameters.Add("p_Id", OracleDbType.Varchar2).Value = Vendor.Id;
                // p_Cd is "A" for add. For update it is "U", unless prevstatus is "Failed", in
                // which case the existing Cd is sent. Example: an update with prevstatus "Failed"
                // and Cd "A" sends "A". Every other action sends "".
                dp.Parameters.Add("p_Cd", OracleDbType.Varchar2).Value = (Vendor.Action == "add" ? "A" : (Vendor.Action == "update" ? (Vendor.prevstatus == "Failed" ? Vendor.Cd : "U") : ""));
                dp.Parameters.Add("p_MIVIVOId", OracleDbType.Varchar2).Value = Vendor.MIVIVOId;
                dp.Parameters.Add("p_NmRegLang", OracleDbType.Varchar2).Value = Vendor.NmRegLang;
                dp.Parameters.Add("p_Tp", OracleDbType.Varchar2).Value = Vendor.Tp;
                // An empty BirthDt becomes null; otherwise it is parsed with the current culture
                // and sent as dd-MM-yyyy text, so "2001-03-05" goes out as "05-03-2001". A null
                // BirthDt makes ToString throw, and the error is logged and rethrown.
                dp.Parameters.Add("p_BirthDt", OracleDbType.Varchar2).Value = (Vendor.BirthDt.ToString() == "" ? null : Convert.ToDateTime(Vendor.BirthDt).ToString("dd-MM-yyyy").ToString());
                dp.Parameters.Add("p_ReltnCd", OracleDbType.Varchar2).Value = Vendor.ReltnCd;
                dp.Parameters.Add("p_ReltnNm", OracleDbType.Varchar2).Value = Vendor.ReltnNm;
                dp.Parameters.Add("p_SOSE", OracleDbType.Varchar2).Value = Vendor.SOSE;
                dp.Parameters.Add("p_GSTNb", OracleDbType.Varchar2).Value = Vendor.GSTNb;
                dp.Parameters.Add("p_PANNb", OracleDbType.Varchar2).Value = Vendor.PANNb;
                dp.Parameters.Add("p_SrvcTaxNb", OracleDbType.Varchar2).Value = Vendor.SrvcTaxNb;
                dp.Parameters.Add("p_TINNb", OracleDbType.Varchar2).Value = Vendor.TINNb;
                dp.Parameters.Add("p_TANNb", OracleDbType.Varchar2).Value = Vendor.TANNb;
                dp.Parameters.Add("p_AdrLine1", OracleDbType.Varchar2).Value = Vendor.AdrLine1;
                dp.Parameters.Add("p_AdrLine2", OracleDbType.Varchar2).Value = Vendor.AdrLine2;
                dp.Parameters.Add("p_AdrLine3", OracleDbType.Varchar2).Value = Vendor.AdrLine3;
                dp.Parameters.Add("p_CityNm", OracleDbType.Varchar2).Value = Vendor.CityNm;
                dp.Parameters.Add("p_CtryCd", OracleDbType.Varchar2).Value = Vendor.CtryCd;
                dp.Parameters.Add("p_PrvcCd", OracleDbType.Varchar2).Value = Vendor.PrvcCd;
                dp.Parameters.Add("p_DstCd", OracleDbType.Varchar2).Value = Vendor.DstCd;
                dp.Parameters.Add("p_PstCd", OracleDbType.Varchar2).Value = Vendor.PstCd;
                dp.Parameters.Add("p_MobNb", OracleDbType.Varchar2).Value = Vendor.MobNb;
                dp.Parameters.Add("p_PhneNb", OracleDbType.Varchar2).Value = Vendor.PhneNb;
                dp.Parameters.Add("p_EmailAdr", OracleDbType.Varchar2).Value = Vendor.EmailAdr;
                // The account list is sent as a single rows document built by deriveFinInstIdxml
                // with its outer element; a null FinInstnId list throws.
                dp.Parameters.Add("p_xmlFinInstnId", OracleDbType.Varchar2).Value = deriveFinInstIdxml(Vendor.FinInstnId);
                dp.Parameters.Add("p_userId", OracleDbType.Int32).Value = userId;
                // A missing batchId is sent as "0" because the parameter is numeric.
                dp.Parameters.Add("p_batchId", OracleDbType.Int32).Value = (Vendor.batchId == "" || Vendor.batchId == null) ? "0" : Vendor.batchId;
                dp.Parameters.Add("p_Action", OracleDbType.Varchar2).Value = Vendor.Action;
                dp.Parameters.Add("p_VendorId", OracleDbType.Int32).Value = Vendor.VendorId;
                dp.Parameters.Add("p_CustomerId", OracleDbType.Int64).Value = Vendor.CustomerId;
                dp.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = Vendor.PageNo;
                dp.Parameters.Add("p_PageSize", OracleDbType.Int32).Value = Vendor.PageSize;
                dp.Parameters.Add("p_SortValue", OracleDbType.Varchar2).Value = Vendor.SortValue;
                dp.Parameters.Add("p_filterCustomer", OracleDbType.Varchar2).Value = Vendor.filterCustomer;
                dp.Parameters.Add("p_filterMIVIVOId", OracleDbType.Varchar2).Value = Vendor.filterMIVIVOId;
                dp.Parameters.Add("p_filterNmRegLang", OracleDbType.Varchar2).Value = Vendor.filterNmRegLang;
                dp.Parameters.Add("p_filterSOSE", OracleDbType.Varchar2).Value = Vendor.filterSOSE;
                dp.Parameters.Add("p_filterGSTNb", OracleDbType.Varchar2).Value = Vendor.filterGSTNb;
                dp.Parameters.Add("p_filterPANNb", OracleDbType.Varchar2).Value = Vendor.filterPANNb;
                dp.Parameters.Add("p_filterStatus", OracleDbType.Varchar2).Value = Vendor.filterStatus;
                // Execute and ApproveReject put the selected ids here, or "-1" when the selection
                // is empty.
                dp.Parameters.Add("p_Ids", OracleDbType.Varchar2).Value = Vendor.filterIds;

                dp.Parameters.Add("p_CanUserCreate", OracleDbType.Int32).Value = Vendor.canUserCreate;
                // The two output parameters are read only after GetDataSet returns: the total
                // supports paging, and the identity gives the new VendorId after an add.
                dp.Parameters.Add("p_TotalNoOfRecords", OracleDbType.Int32).Direction = ParameterDirection.Output;
                dp.Parameters.Add("p_LastInsertedIdentity", OracleDbType.Int32).Direction = ParameterDirection.Output;

                // ADDVendor must return at least two result sets, vendors first and accounts
                // second; indexing Tables[1] throws otherwise.
                DataSet ds = ClsOracleDataBase.GetDataSet("ADDVendor", dp);
                DataTable dt = ds.Tables[0];
                DataTable dtsub = ds.Tables[1];
                List<Vendor> lstvndr = new List<Vendor>();

                int cnt = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    cnt++;
                    Vendor vndr = new Vendor();
                    vndr.VendorId = Convert.ToInt32(dr["VendorId"]);
                    vndr.Id = dr["Id"].ToString();
                    vndr.Cd = dr["Cd"].ToString();
                    vndr.MIVIVOId = dr["MIVIVOId"].ToString();
                    vndr.NmRegLang = dr["NmRegLang"].ToString();
                    vndr.Tp = dr["Tp"].ToString();
                    // Dates go back to the client as yyyy-MM-dd, and a DBNull date becomes "".
                    vndr.BirthDt = dr["BirthDt"].ToString() == "" ? "" : Convert.ToDateTime(dr["BirthDt"]).ToString("yyyy-MM-dd"); ;
                    vndr.ReltnCd = dr["ReltnCd"].ToString();
                    vndr.ReltnNm = dr["ReltnNm"].ToString();
                    vndr.SOSE = dr["SOSE"].ToString();
                    vndr.GSTNb = dr["GSTNb"].ToString();
                    vndr.PANNb = dr["PANNb"].ToString();
                    vndr.SrvcTaxNb = dr["SrvcTaxNb"].ToString();
                    vndr.TINNb = dr["TINNb"].ToString();
                    vndr.TANNb = dr["TANNb"].ToString();
                    vndr.AdrLine1 = dr["AdrLine1"].ToString();
                    vndr.AdrLine2 = dr["AdrLine2"].ToString();
                    vndr.AdrLine3 = dr["AdrLine3"].ToString();
                    vndr.CityNm = dr["CityNm"].ToString();
                    vndr.CtryCd = dr["CtryCd"].ToString();
                    vndr.PrvcCd = dr["PrvcCd"].ToString();
                    vndr.DstCd = dr["DstCd"].ToString();
                    vndr.PstCd = dr["PstCd"].ToString();
                    vndr.MobNb = dr["MobNb"].ToString();
                    vndr.PhneNb = dr["PhneNb"].ToString();
                    vndr.EmailAdr = dr["EmailAdr"].ToString();
                    // A missing Modeltype defaults to 2, which also picks the second source system
                    // id and folder in generateFiles and sftpXML.
                    vndr.Modeltype = dr["Modeltype"].ToString() == "" ? 2 : Convert.ToInt32(dr["Modeltype"]);
                    // Accounts are matched to vendors in memory by VendorId. Each vendor scans the
                    // whole account table, so the work grows with vendors times accounts.
                    IEnumerable<DataRow> rows = dtsub.AsEnumerable().Where(o => Convert.ToInt32(o["VendorId"]) == vndr.VendorId).Select(o => o);

                    foreach (DataRow drsub in rows)
                    {
                        FinInstnIdXml finIns = new FinInstnIdXml();
                        finIns.VendorId = Convert.ToInt32(drsub["VendorId"]);
                        finIns.FinInstnIdId = Convert.ToInt32(drsub["VendorAccountsId"]);
                        finIns.BBAN = drsub["BBAN"].ToString();
                        finIns.AcctActn = drsub["AcctActn"].ToString();
                        finIns.BICFI = drsub["BICFI"].ToString();
                        finIns.BrnchId = drsub["BrnchId"].ToString();
                        // The account row's status is kept as acctstatus; generateFiles sends only
                        // accounts whose status is empty or null.
                        finIns.acctstatus = drsub["status"].ToString();
                        vndr.FinInstnId.Add(finIns);
                    }
                    vndr.isExecuted = Convert.ToInt32(dr["isExecuted"]);
                    vndr.userId = encr.EncryptStringAES(dr["userId"].ToString());
                    // The "-1" placeholder in actionuserids is replaced by the record owner's id.
                    // The string is split on '|': segment 0 holds comma-separated entries of the
                    // form code:user:stage, segment 2 holds the current stage number, and segment
                    // 3 is read as ctypeId.
                    string actionUserIds = dr["actionuserids"].ToString().Replace("-1", dr["userId"].ToString());
                    vndr.status = vndr.prevstatus = dr["status"].ToString();

                    if (actionUserIds != "")
                    {
                        // Empty entries left by trailing commas are dropped. Segment 0 must still
                        // hold at least one entry, because userIdLocksObject[0] is read below.
                        List<string> userIdLocksObject = actionUserIds.Split('|')[0].Split(',').ToList().Where(o => o != "").ToList();
                        vndr.workflowStageNumber = Convert.ToInt32(actionUserIds.Split('|')[2]);
                        int ctypeId = Convert.ToInt32(actionUserIds.Split('|')[3]);
                        // These are the users who approved at a stage below the current one.
                        // Example: for "A:5:1,A:7:2,|x|3|1", the stage is 3, ctypeId is 1 and the
                        // approvers are 5 and 7. User 5 gets canApproveRecord 0, while user 9 gets
                        // 1, because the first entry holds no "R:" code.
                        List<int> userAprovedId = userIdLocksObject.Where(o => (Convert.ToInt32(o.Split(':')[2]) < vndr.workflowStageNumber && o.Split(':')[0] == "A")).Select(o => Convert.ToInt32(o.Split(':')[1])).ToList();
                        // Approval is blocked when the user already approved an earlier stage,
                        // when the first entry is an R entry containing this user's id between
                        // colons, or when ctypeId is not 1.
                        vndr.canApproveRecord = (userAprovedId.Contains(Convert.ToInt32(userId)) || (userIdLocksObject[0].Contains("R:") && userIdLocksObject[0].Contains(":" + userId + ":")) || ctypeId != 1) ? 0 : 1;
                    }
                    else
                    {
                        // A vendor with no workflow string has not entered the workflow yet, so no
                        // one can approve it.
                        vndr.workflowStageNumber = 0;
                        vndr.canApproveRecord = 0;
                        vndr.lastActionBy = "Inserted by ";
                    }
                    vndr.batchId = Convert.ToString(dr["batchId"]);
                    vndr.CustomerId = Convert.ToInt64(dr["CustomerId"]);
                    vndr.CustomerName = dr["CustomerName"].ToString();
                    vndr.fileId = Convert.ToInt32(dr["FileId"]);
                    // For ApproveReject only rows this user can approve are kept, which is how
                    // ApproveReject limits its selection. Every other action keeps all returned
                    // rows.
                    if ((Vendor.Action != "ApproveReject" || (Vendor.Action == "ApproveReject" && vndr.canApproveRecord == 1)))
                    {
                        lstvndr.Add(vndr);
                    }
                }
                if (Vendor.Action == "add" || Vendor.Action == "update" || Vendor.Action == "delete")
                {
                    // The output identity is read first because add needs it. Update and delete
                    // replace it with the VendorId they already know.
                    long lastInsertedId = Convert.ToInt64(dp.Parameters["p_LastInsertedIdentity"].Value.ToString());
                    if (Vendor.Action == "update" || Vendor.Action == "delete")
                        lastInsertedId = Vendor.VendorId;
                    List<approveRejectWorkflow> lstApproveRejectWorkflow = new List<approveRejectWorkflow>();
                    approveRejectWorkflow arWorkflow = new approveRejectWorkflow();
                    // The "I" code records the new or changed record in the workflow under the
                    // approveRejectWorkflow procedure. The first returned row gives the key and
                    // the stage the record reached.
                    arWorkflow.aproveReject = "I";
                    arWorkflow.moduleName = "Vendor";
                    arWorkflow.modulePrimaryKey = lastInsertedId;
                    arWorkflow.userId = Convert.ToInt32(userId);
                    arWorkflow.customerId = Convert.ToInt32(Vendor.CustomerId);
                    lstApproveRejectWorkflow.Add(arWorkflow);

                    DataTable dtApprejWf = getApproveRejectWorkflow(lstApproveRejectWorkflow, "appRej");
                    string lstAppId = dtApprejWf.Rows[0]["modulePrimaryKey"].ToString();
                    // The returned key must belong to a vendor on the page ADDVendor just
                    // returned; otherwise lstPay[0] throws. lstPay holds the same objects as
                    // lstvndr, so the status set here is also what the caller receives.
                    List<Vendor> lstPay = lstvndr.Where(pay => pay.VendorId.ToString() == lstAppId).ToList();
                    lstPay[0].status = dtApprejWf.Rows[0]["workFlowStageName"].ToString();
                    updateVndr(lstPay);
                    (lstvndr.Where(pay => pay.VendorId.ToString() == lstAppId)).First().status = dtApprejWf.Rows[0]["workFlowStageName"].ToString();
                    // When the workflow approves at once, the record is executed immediately. It
                    // is passed as "AllUnchecked," plus its key in the filterIds form that Execute
                    // hands to ADDVendor.
                    if (dtApprejWf.Rows[0]["workFlowStageName"].ToString() == "Approved")
                    {
                        Execute(Vendor.userId, "AllUnchecked," + dtApprejWf.Rows[0]["modulePrimaryKey"].ToString(), Vendor);
                    }
                }

                return new VndrOpt
                {
                    Vndr = lstvndr,
                    TotalNoOfRecords = Convert.ToInt32(dp.Parameters["p_TotalNoOfRecords"].Value.ToString()),
                    canUserCreate = Vendor.canUserCreate
                };
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("VndrApiController", "getVndr", ex);
                throw;
            }
        }

        /// <summary>
        /// Builds the account XML that UPDATEVendor, AddVendorToAudittrail and ADDVendor read. With
        /// getouterxml false it returns bare xmldata elements, so callers can put the accounts of
        /// many vendors inside one rows element. An empty list gives "&lt;rows&gt;&lt;/rows&gt;",
        /// or "" without the outer element. Values are joined into the text as they are.
        /// </summary>
        private string deriveFinInstIdxml(List<FinInstnIdXml> finInstnId, bool getouterxml = true)
        {
            StringBuilder sUsr = new StringBuilder();
            sUsr.Append(getouterxml ? "<rows>" : "");
            foreach (FinInstnIdXml usr in finInstnId)
            {
                sUsr.Append("<xmldata> <FinInstnIdId>" + usr.FinInstnIdId.ToString()
                    + "</FinInstnIdId><VendorId>" + usr.VendorId.ToString()
                    + "</VendorId><BBAN>" + usr.BBAN + "</BBAN><AcctActn>" + usr.AcctActn
                    + "</AcctActn><BICFI>" + usr.BICFI
                    + "</BICFI><BrnchId>" + usr.BrnchId
                    + "</BrnchId><status>" + usr.acctstatus + "</status></xmldata>");
            }
            sUsr.Append(getouterxml ? "</rows>" : "");
            return sUsr.ToString();
        }

        /// <summary>
        /// Copies vendors into the audit trail. The vendor XML and the account XML are built side
        /// by side and sent to AddVendorToAudittrail every 1000 vendors and at the end. Example:
        /// 2500 vendors make calls after vendors 1000, 2000 and 2500. An empty list makes no call.
        /// </summary>
        private void insertToAuditTrail(List<Vendor> Vndr)
        {
            try
            {
                clsEncr encr = new clsEncr();

                StringBuilder sxml = new StringBuilder();
                StringBuilder sxmlsub = new StringBuilder();
                sxml.Append("<rows>");
                sxmlsub.Append("<rows>");

                OracleCommand dp = new OracleCommand();
                int cnt = 0;
                foreach (Vendor item in Vndr)
                {
                    cnt++;

                    sxml.Append("<xmldata> <VendorId>" + item.VendorId.ToString()
                        + "</VendorId><Id>" + item.Id + "</Id><Cd>" + item.Cd + "</Cd><MIVIVOId>" 
                        + item.MIVIVOId + "</MIVIVOId><NmRegLang>" + item.NmRegLang + "</NmRegLang><Tp>" 
                        + item.Tp + "</Tp><BirthDt>"
                        + (item.BirthDt.ToString() == "" ? "" : Convert.ToDateTime(item.BirthDt).ToString("yyyy-MM-dd"))
                        + "</BirthDt><ReltnCd>" + item.ReltnCd + "</ReltnCd><ReltnNm>"
                        + item.ReltnNm + "</ReltnNm><SOSE>" 
                        + item.SOSE + "</SOSE><GSTNb>" 
                        + item.GSTNb + "</GSTNb><PANNb>" 
                        + item.PANNb + "</PANNb><SrvcTaxNb>" 
                        + item.SrvcTaxNb + "</SrvcTaxNb><TINNb>" 
                        + item.TINNb + "</TINNb><TANNb>" 
                        + item.TANNb + "</TANNb><AdrLine1>" 
                        + item.AdrLine1 + "</AdrLine1><AdrLine2>" 
                        + item.AdrLine2 + "</AdrLine2><AdrLine3>" 
                        + item.AdrLine3 + "</AdrLine3><CityNm>" 
                        + item.CityNm + "</CityNm><CtryCd>" 
                        + item.CtryCd + "</CtryCd><PrvcCd>" 
                        + item.PrvcCd + "</PrvcCd><DstCd>" 
                        + item.DstCd + "</DstCd><PstCd>" 
                        + item.PstCd + "</PstCd><MobNb>" 
                        + item.MobNb + "</MobNb><PhneNb>" 
                        + item.PhneNb + "</PhneNb><EmailAdr>" 
                        + item.EmailAdr + "</EmailAdr><fileId>"
                        + item.fileId.ToString() + "</fileId><isExecuted>" + item.isExecuted.ToString() + "</isExecuted>" +
                        "<batchId>" + item.batchId + "</batchId><userId>" + encr.DecryptStringAES(item.userId) + "</userId></xmldata>");

                    sxmlsub.Append(deriveFinInstIdxml(item.FinInstnId, false));

                    // After each flush both builders are reset to an open rows element, so each
                    // call receives two well-formed documents.
                    if (cnt % 1000 == 0 || cnt == Vndr.Count)
                    {
                        sxml.Append("</rows>");
                        sxmlsub.Append("</rows>");
                        OracleCommand orclcmd = new OracleCommand();
                        orclcmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = sxml.ToString();
                        orclcmd.Parameters.Add("p_xmlFinInstnId", OracleDbType.Clob).Value = sxmlsub.ToString();
                        ClsOracleDataBase.GetDataSet("AddVendorToAudittrail", orclcmd);
                        sxml = new StringBuilder();
                        sxml.Append("<rows>");
                        sxmlsub = new StringBuilder();
                        sxmlsub.Append("<rows>");
                    }
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("VndrApiController", "GetAcccountList", ex);
                throw;
            }
        }

        /// <summary>
        /// Executes the selected vendors. It sets Action to "Execute" and repeatedly loads what
        /// ADDVendor returns for that action, generates files for it and saves the result, until a
        /// load returns no rows. The loop ends only because the saved status, batch and file values
        /// make ADDVendor stop returning those rows.
        /// </summary>
        [HttpPost]
        [Route("Execute")]
        public IHttpActionResult Execute(string userId, string selectedIds, Vendor Vendor)
        {
            try
            {
                Vendor.userId = userId;
                Vendor.Action = "Execute";
                // An empty selection becomes "-1", the same value ApproveReject uses.
                Vendor.filterIds = selectedIds == "" ? "-1" : selectedIds;


                List<Vendor> lstVendor = getVndr(Vendor).Vndr;
                while (lstVendor.Count() != 0)
                {
                    // The foreach walks the list loaded before it started. Reassigning lstVendor
                    // in the body changes what later passes send to generateFiles and updateVndr,
                    // not what is being enumerated.
                    foreach (Vendor vndr in lstVendor)
                    {
                        // Vendors with Modeltype 9 skip file generation and are only saved again
                        // with their current values.
                        if (vndr.Modeltype != 9)
                        {
                            generateFiles(ref lstVendor);
                            // All approved rows in this pass share one batch id made from the time
                            // as yyyyMMddhhmmssfff, where hh is the 12-hour clock.
                            string batchId = DateTime.Now.ToString("yyyyMMddhhmmssfff");
                            // Only rows whose status is "Approved" get the batch id and the new
                            // status; other rows are saved unchanged apart from the fileId set by
                            // generateFiles.
                            foreach (Vendor vndr1 in lstVendor.Where(i => i.status == "Approved"))
                            {
                                vndr1.batchId = Convert.ToString(batchId);
                                vndr1.status = vndr.Modeltype != 9 ? "Pushed to mivivo queue" : "Approved";
                            }
                        }
                        // Saves the fileId set by generateFiles along with the batch and status,
                        // then reloads so the while condition sees the database's view.
                        updateVndr(lstVendor);
                        lstVendor = getVndr(Vendor).Vndr;
                    }
                }
                return Ok(lstVendor);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("VndrApiController", "FT", ex);
                throw;
            }
        }

        /// <summary>
        /// Writes one registration request file per distinct CustomerId. For each customer it takes
        /// a daily sequence number, builds a VendorRegRequest, serializes it with ToXML, writes it
        /// with sftpXML and registers it. Afterwards it stores the registered FileId on each vendor
        /// in Vndr, so the caller's updateVndr saves it.
        /// </summary>
        private void generateFiles(ref List<Vendor> Vndr)
        {
            try
            {
                var Customers = Vndr.Select(o => o.CustomerId).Distinct().ToList();
                List<sftpFiles> lstsftpFiles = new List<sftpFiles>();
                DataTable dtfileReg = new DataTable();
                string fileSequenceNumber;

                foreach (long customerId in Customers)
                {
                    OracleCommand orclcmd = new OracleCommand();
                    orclcmd.Parameters.Add("p_moduleName", OracleDbType.Varchar2).Value = "VendorRegistrationData";
                    // GetDailySeqKeyForModule must return at least one row; its first cell is that
                    // day's sequence for this module.
                    fileSequenceNumber = ClsOracleDataBase.GetDataTable("GetDailySeqKeyForModule", orclcmd, "").Rows[0][0].ToString();
                    List<Vendor> lstVndr = Vndr.Where(o => o.CustomerId == customerId).ToList();
                    VendorRegRequest vndrreq = new VendorRegRequest();
                    // The first vendor of the customer decides the source system for the whole
                    // file: model type "1" reads reatSourseSystemId, and any other value reads
                    // sourseSystemId.
                    string str = lstVndr[0].Modeltype.ToString() == "1" ? ConfigurationManager.AppSettings["reatSourseSystemId"] : ConfigurationManager.AppSettings["sourseSystemId"];
                    // MsgId is the source id, then "VENREGREQ", then today as ddMMyyyy, then the
                    // sequence without padding. The same MsgId becomes the file name in sftpXML.
                    vndrreq.CstmrDtls.GrpHdr.MsgId = str + "VENREGREQ" + DateTime.Now.ToString("ddMMyyyy") + fileSequenceNumber;
                    // Uses hh, so the time part is on the 12-hour clock with no AM/PM marker.
                    vndrreq.CstmrDtls.GrpHdr.CreDtTm = DateTime.Now.ToString("yyyy-MM-ddThh:mm:ss");
                    vndrreq.CstmrDtls.GrpHdr.NbOfTxs = lstVndr.Count().ToString();
                    vndrreq.CstmrDtls.GrpHdr.Src = str;
                    vndrreq.CstmrDtls.GrpHdr.Dest = "MIVIVO";
                    // CstmrInfId pads the sequence to four digits, so sequence "7" becomes "0007"
                    // after "CS", the source id and the ddMMyy date. The same value becomes the
                    // file's batchid in the register.
                    vndrreq.CstmrDtls.CstmrInf.CstmrInfId = "CS" + str + DateTime.Now.ToString("ddMMyy") + fileSequenceNumber.PadLeft(4, '0');
                    vndrreq.CstmrDtls.CstmrInf.CstmrInfDt = DateTime.Now.ToString("yyyy-MM-dd");
                    foreach (Vendor vndr in lstVndr)
                    {
                        CstmrTxInf ctxin = new CstmrTxInf();
                        // The proprietary id pads VendorId to 12 digits after "GLMS", so vendor
                        // 345 becomes "GLMS000000000345".
                        ctxin.Cstmr.PrTry.Id = "GLMS" + vndr.VendorId.ToString().PadLeft(12, '0');
                        // A vendor without a MIVIVOId sends its own Cd; a vendor that already has
                        // one is always sent as "U".
                        ctxin.Cstmr.Purp.Cd = vndr.MIVIVOId == "" ? vndr.Cd : "U";
                        ctxin.Cstmr.Purp.MIVIVOId = vndr.MIVIVOId; 
                        ctxin.Cstmr.NmRegLang = vndr.NmRegLang;
                        ctxin.Cstmr.Tp = vndr.Tp;
                        ctxin.Cstmr.BirthDt = vndr.BirthDt;
                        ctxin.Cstmr.ReltnCd = vndr.ReltnCd;
                        ctxin.Cstmr.ReltnNm = vndr.ReltnNm;
                        ctxin.Cstmr.CstmrAcct.AcctId.Othr.SOSE = vndr.SOSE;
                        ctxin.Cstmr.CstmrAcct.AcctId.Othr.GSTNb = vndr.GSTNb;
                        ctxin.Cstmr.CstmrAcct.AcctId.Othr.PANNb = vndr.PANNb;
                        ctxin.Cstmr.CstmrAcct.AcctId.Othr.SrvcTaxNb = vndr.SrvcTaxNb;
                        ctxin.Cstmr.CstmrAcct.AcctId.Othr.TINNb = vndr.TINNb;
                        ctxin.Cstmr.CstmrAcct.AcctId.Othr.TANNb = vndr.TANNb;
                        ctxin.Cstmr.PstlAdr.AdrLine1 = vndr.AdrLine1;
                        ctxin.Cstmr.PstlAdr.AdrLine2 = vndr.AdrLine2;
                        ctxin.Cstmr.PstlAdr.AdrLine3 = vndr.AdrLine3;
                        ctxin.Cstmr.PstlAdr.CityNm = vndr.CityNm;
                        ctxin.Cstmr.PstlAdr.CtryCd = vndr.CtryCd;
                        ctxin.Cstmr.PstlAdr.PrvcCd = vndr.PrvcCd;
                        ctxin.Cstmr.PstlAdr.DstCd = vndr.DstCd;
                        ctxin.Cstmr.PstlAdr.PstCd = vndr.PstCd;
                        ctxin.Cstmr.CtctDtls.MobNb = vndr.MobNb;
                        ctxin.Cstmr.CtctDtls.PhneNb = vndr.PhneNb;
                        ctxin.Cstmr.CtctDtls.EmailAdr = vndr.EmailAdr;
                        foreach (FinInstnIdXml fnin in vndr.FinInstnId)
                        {
                            // Only accounts with no status yet are included, so accounts that
                            // already carry a status from the account rows are left out of the
                            // request.
                            if (fnin.acctstatus == "" || fnin.acctstatus == null)
                            {
                                FinInstnId fn = new FinInstnId();
                                fn.BBAN = fnin.BBAN;
                                fn.AcctActn = fnin.AcctActn;
                                fn.BICFI = fnin.BICFI;
                                fn.BrnchId = fnin.BrnchId;
                                ctxin.Cstmr.CstmrAgt.FinInstnIdloop.Add(fn);
                            }
                        }
                        vndrreq.CstmrDtls.CstmrInf.CstmrTxInfloop.Add(ctxin);
                    }
                    // Each file entry remembers every vendor of the customer, so their fileId can
                    // be set once the register returns the FileId.
                    lstsftpFiles.Add(new sftpFiles
                    {
                        batchid = vndrreq.CstmrDtls.CstmrInf.CstmrInfId,
                        filpath = sftpXML(ToXML(vndrreq), vndrreq.CstmrDtls.GrpHdr.MsgId, lstVndr[0].Modeltype.ToString()),
                        connectedids = lstVndr.Select(o => o.VendorId).ToList()
                    });
                    // Each call registers the whole list built so far, and dtfileReg keeps only
                    // the table from the last call, which is the table the mapping below reads.
                    dtfileReg = insertIntoFileRegisterMIVIVO(lstsftpFiles, "VendorRegistrationData", lstVndr[0].Modeltype.ToString());
                }

                // The FileId is found by matching the register's fileName to the written file's
                // name. A vendor whose file is not found gets 0 from FirstOrDefault.
                foreach (sftpFiles sftpFile in lstsftpFiles)
                {
                    foreach (int VendorId in sftpFile.connectedids)
                    {
                        (Vndr.Where(o => o.VendorId == VendorId).FirstOrDefault()).fileId = (dtfileReg
                            .AsEnumerable().Where(o => o["fileName"].ToString() == Path.GetFileName(sftpFile.filpath))
                            .Select(o => Convert.ToInt32(o["FileId"])).FirstOrDefault());
                    }
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("VendorApiController", "generateFiles", ex);
                throw ex;
            }
        }
        
        /// <summary>
        /// Writes the request XML under BasePathMIVIVO, then the source system id, then
        /// /VendorRegistrationData/ToMIVIVO/, with the message id plus ".xml" as the file name.
        /// Only model types "1" and "2" set a path. Existing files are overwritten, and
        /// File.WriteAllText writes UTF-8, which matches the declaration ToXML puts in.
        /// </summary>
        private string sftpXML(string xmlString, string fileName, string modelType)
        {
            string path = "";
            if (modelType == "1")
            {
                path = ConfigurationManager.AppSettings["BasePathMIVIVO"] + ConfigurationManager.AppSettings["reatSourseSystemId"] + "/VendorRegistrationData" + "/ToMIVIVO/" + fileName + ".xml";
            }
            if (modelType == "2")
            {
                path = ConfigurationManager.AppSettings["BasePathMIVIVO"] + ConfigurationManager.AppSettings["sourseSystemId"] + "/VendorRegistrationData" + "/ToMIVIVO/" + fileName + ".xml";
            }
            // Creates the whole folder chain if it is missing; nothing happens when it already
            // exists.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, xmlString);
            return path;
        }

        private DataTable insertIntoFileRegisterMIVIVO(List<sftpFiles> lstSftp, string fileType, string modelType)
        {
            DataTable dt = new DataTable();
            StringBuilder sxml = new StringBuilder();
            sxml.Append("<rows>");
            OracleCommand orclcmd = new OracleCommand();
            int cnt = 0;
            string moduleType = modelType.ToString() == "1" ? ConfigurationManager.AppSettings["reatSourseSystemId"] : ConfigurationManager.AppSettings["sourseSystemId"];
            foreach (sftpFiles item in lstSftp)
            {
                cnt++;
                sxml.Append("<xmldata> <fileName>"
                    + Path.GetFileName(item.filpath) + "</fileName><fileType>" + fileType
                    + "</fileType><afftectedIds>" + String.Join(",", item.connectedids)
                    + "</afftectedIds><filePath>" + (item.filpath)
                    + "</filePath><batchid>" + item.batchid
                    + "</batchid><sftpFilePath>" + "/MIVIVO" +"/" +moduleType+ "/VendorRegistrationData/ToMIVIVO/"
                    + Path.GetFileName(item.filpath) + "</sftpFilePath></xmldata>");

                if (cnt % 1000 == 0 || cnt == lstSftp.Count)
                {
                    sxml.Append("</rows>");
                    orclcmd = new OracleCommand();
                    orclcmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = sxml.ToString();
                    dt.Merge(ClsOracleDataBase.GetDataTable("InsertIntoSftpFileRegister", orclcmd, ""));
                    sxml = new StringBuilder();
                    sxml.Append("<rows>");
                }
            }
            return dt;
        }

        /// <summary>
        /// Approves ("A") or rejects ("R") the selected vendors. getVndr with Action
        /// "ApproveReject" returns only rows this user may approve; each becomes a workflow entry,
        /// and the returned stages are saved as statuses with updateVndr. Approval then runs
        /// Execute on the same selection, so vendors that have reached "Approved" are sent on right
        /// away.
        /// </summary>
        [HttpPost]
        [Route("ApproveReject")]
        public IHttpActionResult ApproveReject(string userId, string selectedIds, string approveReject, Vendor Vendor)
        {
            try
            {
                clsEncr encr = new clsEncr();
                Vendor.userId = userId;
                Vendor.Action = "ApproveReject";
                Vendor.filterIds = selectedIds == "" ? "-1" : selectedIds;

                List<Vendor> lstVndr = getVndr(Vendor).Vndr;

                if (lstVndr.Count() != 0)
                {
                    List<approveRejectWorkflow> lstApproveRejectWorkflow = new List<approveRejectWorkflow>();
                    foreach (Vendor vndr in lstVndr)
                    {
                        approveRejectWorkflow arWorkflow = new approveRejectWorkflow();
                        arWorkflow.aproveReject = approveReject;
                        arWorkflow.moduleName = "Vendor";
                        arWorkflow.modulePrimaryKey = vndr.VendorId;
                        // The posted userId is AES-encrypted and is decrypted again for each
                        // vendor's entry.
                        arWorkflow.userId = Convert.ToInt32(encr.DecryptStringAES(Vendor.userId));
                        arWorkflow.customerId = Convert.ToInt32(vndr.CustomerId);
                        lstApproveRejectWorkflow.Add(arWorkflow);
                    }
                    DataTable dtApprejWf = getApproveRejectWorkflow(lstApproveRejectWorkflow, "appRej");
                    foreach (DataRow dr in dtApprejWf.Rows)
                    {
                        (lstVndr.Where(p => p.VendorId.ToString() == dr["modulePrimaryKey"].ToString())).First().status = (approveReject == "R" ? "Rejected" : dr["workFlowStageName"].ToString());
                        Vendor.lastActionBy = userId;
                    }
                    updateVndr(lstVndr);
                    // The list returned to the client holds the statuses set above; Execute loads
                    // fresh objects and does not change these.
                    if (approveReject == "A")
                    {
                        Execute(userId, selectedIds, Vendor);
                    }
                    return Ok(lstVndr);
                }
                else
                {
                    return Ok(new List<Vendor> { });
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("VndrApiController", "FT", ex);
                throw;
            }
        }

        /// <summary>
        /// Sends workflow entries as XML, 1000 per call, and merges the rows returned. Action
        /// "appRej" calls approveRejectWorkflow, "get" calls GetWorkFlowStatus, and any other value
        /// passes an empty procedure name. An empty list makes no call and returns an empty table.
        /// </summary>
        public DataTable getApproveRejectWorkflow(List<approveRejectWorkflow> appRejWorkflow, string Action)
        {
            try
            {
                DataTable dt = new DataTable();
                StringBuilder sxml = new StringBuilder();
                sxml.Append("<rows>");
                OracleCommand orclcmd = new OracleCommand();
                int cnt = 0;
                foreach (approveRejectWorkflow item in appRejWorkflow)
                {
                    cnt++;
                    sxml.Append("<xmldata> <moduleName>"
                        + item.moduleName + "</moduleName>"
                        + (item.modulePrimaryKey == 0 ? "" : ("<modulePrimaryKey>" + item.modulePrimaryKey.ToString() + "</modulePrimaryKey>"))
                        + "<userId>" + item.userId.ToString() + "</userId><aproveReject>" + item.aproveReject
                        + "</aproveReject><customerId>" + item.customerId.ToString() + "</customerId></xmldata>");

                    if (cnt % 1000 == 0 || cnt == appRejWorkflow.Count)
                    {
                        sxml.Append("</rows>");
                        orclcmd = new OracleCommand();
                        orclcmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = sxml.ToString();
                        dt.Merge(ClsOracleDataBase.GetDataTable(Action == "appRej" ? "approveRejectWorkflow" : Action == "get" ? "GetWorkFlowStatus" : "", orclcmd, ""));
                        sxml = new StringBuilder();
                        sxml.Append("<rows>");
                    }
                }
                return dt;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("VndrApiController", "GetAcccountList", ex);
                throw;
            }
        }

        /// <summary>
        /// Saves vendors and their accounts through UPDATEVendor, 1000 vendors per call, with the
        /// same field layout as the audit trail plus Status. userId must be AES-encrypted, because
        /// it is decrypted before being written.
        /// </summary>
        public void updateVndr(List<Vendor> Vndr)
        {
            try
            {
                clsEncr encr = new clsEncr();
                StringBuilder sxml = new StringBuilder();
                StringBuilder sxmlsub = new StringBuilder();
                sxml.Append("<rows>");
                sxmlsub.Append("<rows>");
                OracleCommand orclcmd = new OracleCommand();
                int cnt = 0;
                foreach (Vendor item in Vndr)
                {
                    cnt++;
                    sxml.Append("<xmldata> <VendorId>" + item.VendorId.ToString()
                           + "</VendorId><Id>" + item.Id + "</Id><Cd>" + item.Cd + "</Cd><MIVIVOId>"
                           + item.MIVIVOId + "</MIVIVOId><NmRegLang>" + item.NmRegLang + "</NmRegLang><Tp>"
                           + item.Tp + "</Tp><BirthDt>"
                           + (item.BirthDt.ToString() == "" ? "" : Convert.ToDateTime(item.BirthDt).ToString("yyyy-MM-dd"))
                           + "</BirthDt><ReltnCd>" + item.ReltnCd + "</ReltnCd><ReltnNm>"
                           + item.ReltnNm + "</ReltnNm><SOSE>"
                           + item.SOSE + "</SOSE><GSTNb>"
                           + item.GSTNb + "</GSTNb><PANNb>"
                           + item.PANNb + "</PANNb><SrvcTaxNb>"
                           + item.SrvcTaxNb + "</SrvcTaxNb><TINNb>"
                           + item.TINNb + "</TINNb><TANNb>"
                           + item.TANNb + "</TANNb><AdrLine1>"
                           + item.AdrLine1 + "</AdrLine1><AdrLine2>"
                           + item.AdrLine2 + "</AdrLine2><AdrLine3>"
                           + item.AdrLine3 + "</AdrLine3><CityNm>"
                           + item.CityNm + "</CityNm><CtryCd>"
                           + item.CtryCd + "</CtryCd><PrvcCd>"
                           + item.PrvcCd + "</PrvcCd><DstCd>"
                           + item.DstCd + "</DstCd><PstCd>"
                           + item.PstCd + "</PstCd><MobNb>"
                           + item.MobNb + "</MobNb><PhneNb>"
                           + item.PhneNb + "</PhneNb><EmailAdr>"
                           + item.EmailAdr + "</EmailAdr><fileId>"
                           + item.fileId.ToString()
                           + "</fileId><Status>" + item.status + "</Status><isExecuted>" + item.isExecuted.ToString() + "</isExecuted>" +
                           "<batchId>" + item.batchId + "</batchId><userId>" + encr.DecryptStringAES(item.userId) + "</userId></xmldata>");
                    // Every account is stamped with its vendor's id before serializing, so
                    // accounts the client sent without a VendorId are linked to the right vendor.
                    foreach (FinInstnIdXml fiinid in item.FinInstnId)
                    {
                        fiinid.VendorId = item.VendorId;
                    }
                    sxmlsub.Append(deriveFinInstIdxml(item.FinInstnId, false));
                    if (cnt % 1000 == 0 || cnt == Vndr.Count)
                    {
                        sxml.Append("</rows>");
                        sxmlsub.Append("</rows>");
                        orclcmd = new OracleCommand();
                        orclcmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = sxml.ToString();
                        orclcmd.Parameters.Add("p_xmlFinInstnId", OracleDbType.Clob).Value = sxmlsub.ToString();
                        ClsOracleDataBase.GetDataSet("UPDATEVendor", orclcmd);
                        sxml = new StringBuilder();
                        sxml.Append("<rows>");
                        sxmlsub = new StringBuilder();
                        sxmlsub.Append("<rows>");
                    }
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("VndrApiController", "GetAcccountList", ex);
                throw;
            }
        }

        /// <summary>
        /// Serializes a request object with XmlSerializer and adjusts the text afterwards. The
        /// CstmrTxInfloop and FinInstnIdloop wrapper elements are removed so their items sit
        /// directly under the parent; the xsi namespace declaration is replaced with the request's
        /// default namespace; the xsd declaration is dropped; and the utf-16 declaration that
        /// StringWriter produces becomes utf-8. The replacements match literal text, so renaming
        /// those properties or changing serializer settings stops them from matching.
        /// </summary>
        public string ToXML(Object o)
        {
            using (StringWriter stringwriter = new System.IO.StringWriter())
            {
                var serializer = new XmlSerializer(o.GetType());
                serializer.Serialize(stringwriter, o);
                return stringwriter.ToString().Replace("<CstmrTxInfloop>", "").Replace("</CstmrTxInfloop>", "").Replace("<FinInstnIdloop>", "").Replace("</FinInstnIdloop>", "").Replace("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", "xmlns=\"http://cpsms.nic.in/VendorRegistrationRequest\"").Replace("xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"", "").Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>", "<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            }
        }
        /// <summary>
        /// Saves the uploaded files into ~/ImportFiles/ and returns the saved name of the last file
        /// kept. It returns null when the request has no files, or when every file was skipped by
        /// CommanCls.IsServerExecutable based on its extension.
        /// </summary>
        [HttpPost]
        [Authorize]
        [Route("PostFile")]
        public string PostFile()
        {
            try
            {
                string root = HttpContext.Current.Server.MapPath("~/ImportFiles/");

                // File.Exists is false for a folder, so CreateDirectory runs on every call; it
                // does nothing when the folder is already there.
                if (!File.Exists(root))
                {
                    Directory.CreateDirectory(root);
                }
                string returnFileName = null;
                var httpRequest = HttpContext.Current.Request;

                if (httpRequest.Files.Count > 0)
                {
                    List<string> lstfileNames = new List<string>();

                    foreach (string file in httpRequest.Files)
                    {
                        var postedFile = httpRequest.Files[file];
                        var fileName = Path.GetFileNameWithoutExtension(postedFile.FileName);
                        var extension = Path.GetExtension(postedFile.FileName);
                        if (CommanCls.IsServerExecutable(extension))
                        {
                            continue;
                        }

                        // The saved name is the original base name, an underscore, a new GUID, an
                        // underscore and today as dd-MM-yyyy, followed by the original extension,
                        // so repeated uploads of the same file do not overwrite each other.
                        var fName = fileName + "_" + Guid.NewGuid().ToString() + "_" + DateTime.Now.ToString("dd-MM-yyyy") + extension;
                        var filePath = HttpContext.Current.Server.MapPath("~/ImportFiles/" + fName);

                        postedFile.SaveAs(filePath);
                        lstfileNames.Add(filePath);
                        returnFileName = fName;
                    }
                }
                return returnFileName;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("VndrApiController", "PostFile", ex);
                throw;
            }
        }

        /// <summary>
        /// Loads a previously posted file into the import tables for module "Vendor" through
        /// ImportOracBAL, then returns that user's parsed import rows as a table.
        /// </summary>
        [Route("GetAndInsertImportFileData")]
        [HttpGet]
        public IHttpActionResult GetAndInsertImportFileData(string userId, string fileName)
        {
            try
            {
                ImportOracBAL beneObj = new ImportOracBAL();
                int cnt = beneObj.InsertImportData(fileName, userId, "Vendor", null, null, null);
                DataTable dt = beneObj.GetImportFileData(userId, "Vendor");

                return Ok(dt);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("VndrApiController", "GetAndInsertImportFileData", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Imports vendors and their accounts from two uploaded sheets. It checks both header
        /// lists, validates every row with GetXmlPath and then GetVndrBankXmlPath, which append
        /// their messages to sRslt, and calls UDPUploadVndr only when every row on both sheets
        /// passed. The response is sRslt with a colour tag and summary in front. Exceptions are
        /// logged and not rethrown, so the client still gets whatever sRslt holds.
        /// </summary>
        [Route("UploadVndrFromService")]
        [HttpPost]
        public IHttpActionResult UploadVndrFromService
            (List<UploadVndr> uploadVndr, [FromUri] List<FinInstnIdXml> finInstnIdXmls, string headerColumns, string accountHeaderColumns, string UserId, string FileName, int importId)
        {
            UserMasterOrclBAL userObj = new UserMasterOrclBAL();
            string[] fileExte = FileName.Split(Convert.ToChar("."));
            // FileName must contain a dot, and only the part after the first dot is kept as the
            // extension: "vendors.xlsx" with importId 12 becomes
            // "vendors_<ddMMyyyyhhmmssfff>_12.xlsx", while "a.b.xlsx" keeps only ".b".
            FileName = fileExte[0] + "_" + DateTime.Now.ToString("ddMMyyyyhhmmssfff") + "_" + importId.ToString() + "." + fileExte[1];
            string rsltStatus = string.Empty;
            StringBuilder sRslt = new StringBuilder();
            try
            {
                bool isVisible = true;
                List<string> headerColumnsOfTable = new List<string>();
                headerColumnsOfTable.Add("Existing Vendor in MIVIVO ?");
                headerColumnsOfTable.Add("MIVIVO Vendor Beneficiary Code");
                headerColumnsOfTable.Add("CustomerName");
                headerColumnsOfTable.Add("VendorName");
                headerColumnsOfTable.Add("VendorType");
                headerColumnsOfTable.Add("DateOfBirth");
                headerColumnsOfTable.Add("F-M-H-Flag");
                headerColumnsOfTable.Add("Father/Mother/HusbandName");
                headerColumnsOfTable.Add("AadhaarNumber");
                headerColumnsOfTable.Add("GSTNumber");
                headerColumnsOfTable.Add("PANNumber");
                headerColumnsOfTable.Add("ServiceTaxNumber");
                headerColumnsOfTable.Add("TINNumber");
                headerColumnsOfTable.Add("TANNumber");
                headerColumnsOfTable.Add("Address1");
                headerColumnsOfTable.Add("Address2");
                headerColumnsOfTable.Add("Address3");
                headerColumnsOfTable.Add("City");
                headerColumnsOfTable.Add("CountryCode (must be 91)");
                headerColumnsOfTable.Add("StateCode");
                headerColumnsOfTable.Add("DistrictCode");
                headerColumnsOfTable.Add("PinCode");
                headerColumnsOfTable.Add("MobileNumber");
                headerColumnsOfTable.Add("PhoneNumber");
                headerColumnsOfTable.Add("Email");

                StringBuilder sRslt1 = new StringBuilder();
                // Header names must match the fixed list exactly, including case, spaces and
                // punctuation; each unknown name is collected with a trailing ", ".
                string[] columnsInSheet = headerColumns.Split(',');
                foreach (string column in columnsInSheet)
                {
                    if (!headerColumnsOfTable.Contains(column))
                    {
                        isVisible = false;
                        sRslt1.Append(column + ", ");
                    }
                }
                List<string> accountHeaderColumnsOfTable = new List<string>();
                accountHeaderColumnsOfTable.Add("VendorName");
                accountHeaderColumnsOfTable.Add("AccountNumber");
                accountHeaderColumnsOfTable.Add("BankName");
                accountHeaderColumnsOfTable.Add("IFSCCode");

                StringBuilder sRslt2 = new StringBuilder();
                string[] columnsInSheet2 = accountHeaderColumns.Split(',');
                foreach (string column in columnsInSheet2)
                {
                    if (!accountHeaderColumnsOfTable.Contains(column))
                    {
                        isVisible = false;
                        sRslt2.Append(column + ", ");
                    }
                }
                if (isVisible)
                {
                    string xmlPath = GetXmlPath(uploadVndr, finInstnIdXmls, headerColumns, ref sRslt, FileName, UserId, importId);
                    string vndrBankxmlPath = GetVndrBankXmlPath(uploadVndr, finInstnIdXmls, accountHeaderColumns, ref sRslt, FileName, UserId, importId);
                    if (xmlPath.Length > 0 && vndrBankxmlPath.Length > 0)
                    {
                        // The counters equal the row counts only when no row on either sheet
                        // produced an error, so one bad row stops the whole import.
                        if (uploadVndr.Count() == rowCount && finInstnIdXmls.Count() == rowVndrBankCount)
                        {
                            orclcmd = new OracleCommand();
                            orclcmd.Parameters.Add("v_UploadVndrXml", OracleDbType.Clob).Value = xmlPath;
                            orclcmd.Parameters.Add("v_UploadVndrBankXml", OracleDbType.Clob).Value = vndrBankxmlPath;
                            orclcmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                            orclcmd.Parameters.Add("v_Cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                            DataTable dtKeys = ClsOracleDataBase.GetDataTable("UDPUploadVndr", orclcmd, "uploadVndr");
                            // The procedure's first row must carry a Message column; its text is
                            // read as the number of imported records.
                            msg = Convert.ToString(dtKeys.Rows[0]["Message"]);
                            ImportOracBAL importObj = new ImportOracBAL();
                            importObj.UpdateImportData(FileName, UserId, " ", uploadVndr.Count(), importId, ClsOracleDataBase.getConnection(), null);
                        }
                        else
                        {
                            msg = "0";
                        }
                        // "0" means either validation failed or the procedure imported nothing,
                        // and both show the red summary. A count equal to the uploaded rows is
                        // green, and any other count is orange. A non-numeric message makes
                        // Convert.ToInt32 throw, and the error is logged.
                        if (msg == "0")
                        {
                            rsltStatus = "Records " + msg + " / " + uploadVndr.Count.ToString() + " imported, Please see below details for Failed records";
                            sRslt.Insert(0, "Red,@" + rsltStatus + ",<br/> <b>Import Summary</b> <br/> ");
                        }
                        else if (Convert.ToInt32(msg) == uploadVndr.Count)
                        {
                            rsltStatus = "Records " + msg + " / " + uploadVndr.Count.ToString() + " imported";
                            sRslt.Insert(0, "Green,@" + rsltStatus + ",<br/>");
                        }
                        else
                        {
                            rsltStatus = "Records " + msg + " / " + uploadVndr.Count.ToString() + " imported, Please see below details for Failed records";
                            sRslt.Insert(0, "Orange,@" + rsltStatus + ",<br/> <b>Import Summary</b> <br/>");
                        }
                    }
                    else
                    {
                        msg = "File not found";
                        sRslt.Insert(0, msg + "<br/>");
                    }
                }
                else
                {
                    // A header mismatch skips row validation altogether and reports the unknown
                    // columns of both sheets in one red line.
                    sRslt.Insert(0, "Red,@" + sRslt1.ToString() + sRslt2.ToString() + " Column does not belong to the table ,<br/>");
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("VndrApiController", "UploadVndr", ex);
            }
            return Ok(sRslt);
        }

        /// <summary>
        /// Validates each vendor row and returns an UploadVndr XML with only the rows that passed,
        /// adding one to rowCount for each. Messages go into the shared returnResult, numbered from
        /// 2 and increasing by one per input row whether or not it failed. The customer list and
        /// the state list are loaded once before the loop, while districts are loaded for each row.
        /// </summary>
        public string GetXmlPath(List<UploadVndr> Vndr, List<FinInstnIdXml> VndrBank, string headerColumns, ref StringBuilder returnResult, string fileName, string UserId, int ImportId)
        {
            int errCnt = 2;
            StringBuilder sxml = new StringBuilder();
            OracleCommand orclcmd = new OracleCommand();
            orclcmd.Parameters.Add("p_Userid", OracleDbType.Int32).Value = UserId;

            List<VendorCustomerList> clist = new List<VendorCustomerList>();
            List<BeneficiaryModels.districtlist> district = new List<BeneficiaryModels.districtlist>();
            List<BeneficiaryModels.statelist> state = new List<BeneficiaryModels.statelist>();
            BenefApiController beneId = new BenefApiController();
            CustomerMasterOrclBAL corc = new CustomerMasterOrclBAL();
            clsEncr encr = new clsEncr();

            // The user id is encrypted here only because GetCustomerListForVendrUpload expects an
            // encrypted id.
            clist = GetCustomerListForVendrUpload(encr.EncryptStringAES(UserId));
            state = beneId.GetStateCodeList1();
            try
            {
                sxml.Append("<UploadVndr>");
                foreach (UploadVndr item in Vndr)
                {
                    // Districts come from the state code before encoding. A non-numeric code makes
                    // the lookup throw, which ends validation in the catch below with a partial
                    // XML. A row with no state keeps the previous row's districts, but it already
                    // fails the state-required check.
                    if (!String.IsNullOrEmpty(item.PrvcCd))
                    {
                        district = beneId.GetDistrictCodeList1(item.PrvcCd);
                    }
                    // Fields are HTML-encoded before any check, so markup characters cannot break
                    // the XML built below. Lengths are therefore measured on the encoded text:
                    // "A&B" counts as 7 characters ("A&amp;B").
                    item.isVendorExist = WebUtility.HtmlEncode(item.isVendorExist);
                    item.MIVIVOId = WebUtility.HtmlEncode(item.MIVIVOId);
                    item.CustomerName = WebUtility.HtmlEncode(item.CustomerName);
                    item.NmRegLang = WebUtility.HtmlEncode(item.NmRegLang);
                    item.Tp = WebUtility.HtmlEncode(item.Tp);
                    item.BirthDt = WebUtility.HtmlEncode(item.BirthDt);
                    item.ReltnCd = WebUtility.HtmlEncode(item.ReltnCd);
                    item.ReltnNm = WebUtility.HtmlEncode(item.ReltnNm);
                    item.SOSE = WebUtility.HtmlEncode(item.SOSE);
                    item.GSTNb = WebUtility.HtmlEncode(item.GSTNb);
                    item.PANNb = WebUtility.HtmlEncode(item.PANNb);
                    item.SrvcTaxNb = WebUtility.HtmlEncode(item.SrvcTaxNb);
                    item.TINNb = WebUtility.HtmlEncode(item.TINNb);
                    item.TANNb = WebUtility.HtmlEncode(item.TANNb);
                    item.AdrLine1 = WebUtility.HtmlEncode(item.AdrLine1);
                    item.AdrLine2 = WebUtility.HtmlEncode(item.AdrLine2);
                    item.AdrLine3 = WebUtility.HtmlEncode(item.AdrLine3);
                    item.CityNm = WebUtility.HtmlEncode(item.CityNm);
                    item.CtryCd = WebUtility.HtmlEncode(item.CtryCd);
                    item.PrvcCd = WebUtility.HtmlEncode(item.PrvcCd);
                    item.DstCd = WebUtility.HtmlEncode(item.DstCd);
                    item.PstCd = WebUtility.HtmlEncode(item.PstCd);
                    item.MobNb = WebUtility.HtmlEncode(item.MobNb);
                    item.PhneNb = WebUtility.HtmlEncode(item.PhneNb);
                    item.EmailAdr = WebUtility.HtmlEncode(item.EmailAdr);
                    bool isError = false;
                    // isVendorExist must be exactly "Yes" or "No". "Yes" requires a MIVIVOId and
                    // "No" requires it to be blank; only the first failing rule is reported.
                    if (item.isVendorExist != "Yes" && item.isVendorExist != "No")
                    {
                        returnResult.Append(errCnt.ToString() + " Existing Vendor in MIVIVO is Invalid. \r\n");
                        isError = true;
                    }
                    else if (String.IsNullOrEmpty(item.MIVIVOId) && item.isVendorExist == "Yes")
                    {
                        returnResult.Append(errCnt.ToString() + " MIVIVO Vendor Beneficiary Code is required. \r\n");
                        isError = true;
                    }
                    else if (item.isVendorExist == "No" && item.MIVIVOId != "")
                    {
                        returnResult.Append(errCnt.ToString() + " MIVIVO Vendor Beneficiary Code is not required. Keep it blank \r\n");
                        isError = true;
                    }
                    if (String.IsNullOrEmpty(item.CustomerName))
                    {
                        returnResult.Append(errCnt.ToString() + " Customer Name is required. \r\n");
                        isError = true;
                    }
                    else if (clist.Where(i => i.CustomerName == item.CustomerName).Count() == 0)
                    {
                        returnResult.Append(errCnt.ToString() + " Customer is Invalid. \r\n");
                        isError = true;
                    }
                    if (String.IsNullOrEmpty(item.NmRegLang))
                    {
                        returnResult.Append(errCnt.ToString() + " Vendor Name is required. \r\n");
                        isError = true;
                    }
                    else if (item.NmRegLang.Length > 99)
                    {
                        returnResult.Append(errCnt.ToString() + " Vendor Name length should be less than 99. \r\n");
                        isError = true;
                    }
                    else if (VndrBank.Where(i => i.NmRegLang == item.NmRegLang).Count() == 0)
                    {
                        returnResult.Append(errCnt.ToString() + " No Account Details found for Vendor " + item.NmRegLang + " in Sheet 2.\r\n");
                        isError = true;
                    }
                    if (String.IsNullOrEmpty(item.Tp))
                    {
                        returnResult.Append(errCnt.ToString() + " Vendor Type is required. \r\n");
                        isError = true;
                    }
                    else if (item.Tp == "0")
                    {
                        returnResult.Append(errCnt.ToString() + " Provide Valid Vendor Type. \r\n");
                        isError = true;
                    }
                    // A non-empty date is parsed with the current culture and must be before
                    // today. Text that cannot be parsed throws and ends validation in the catch.
                    if (!String.IsNullOrEmpty(item.BirthDt) && Convert.ToDateTime(item.BirthDt) >= DateTime.Today)
                    {
                        returnResult.Append(errCnt.ToString() + " Provide valid Date of Birth. \r\n");
                        isError = true;
                    }
                    // The relation flag may be empty or a single character; its value is not
                    // checked.
                    if (item.ReltnCd.Length > 1)
                    {
                        returnResult.Append(errCnt.ToString() + " F-M-H-Flag length should be less than 1, Allowed values ‘F’,’M’,’H’ . ‘N’ for not available. \r\n");
                        isError = true;
                    }
                    if (item.ReltnNm.Length > 99)
                    {
                        returnResult.Append(errCnt.ToString() + " Father/ Mother/ Husband Name length should be less than 99. \r\n");
                        isError = true;
                    }
                    if (!String.IsNullOrEmpty(item.SOSE))
                    {
                        // SOSE is optional, but when given it must be exactly 12 characters; the
                        // characters themselves are not checked.
                        if (item.SOSE.Length != 12)
                        {
                            returnResult.Append(errCnt.ToString() + " AadhaarNumber length should be 12 digit. \r\n");
                            isError = true;
                        }
                    }

                    if (!String.IsNullOrEmpty(item.GSTNb))
                    {
                        // The pattern needs 15 characters: 2 digits, 5 letters, 4 digits, a
                        // letter, a digit from 1 to 9 or a letter, a literal Z and one letter or
                        // digit, ignoring case, so "22ABCDE1234F1Z5" passes. The length check
                        // above it runs first.
                        String pattern = "^[0-9]{2}[A-Z]{5}[0-9]{4}[A-Z]{1}[1-9A-Z]{1}Z[0-9A-Z]{1}$";
                        Match m = Regex.Match(item.GSTNb, pattern, RegexOptions.IgnoreCase);
                        if (item.GSTNb.Length > 25)
                        {
                            returnResult.Append(errCnt.ToString() + " GST number length should be less than 25. \r\n");
                            isError = true;
                        }
                        else if (!m.Success)
                        {
                            returnResult.Append(errCnt.ToString() + " Provide valid GST number. \r\n");
                            isError = true;
                        }
                    }
                    if (!String.IsNullOrEmpty(item.PANNb))
                    {
                        // The pattern needs 5 letters, 4 digits and a letter, ignoring case, such
                        // as "ABCDE1234F".
                        String pattern = "^[A-Z]{5}[0-9]{4}[A-Z]{1}$";
                        Match m = Regex.Match(item.PANNb, pattern, RegexOptions.IgnoreCase);
                        if (item.PANNb.Length > 10)
                        {
                            returnResult.Append(errCnt.ToString() + " PAN Number length should be 10. \r\n");
                            isError = true;
                        }
                        else if (!m.Success)
                        {
                            returnResult.Append(errCnt.ToString() + " Provide valid PAN number. \r\n");
                            isError = true;
                        }

                    }
                    // These fields are optional but must not be null, because Length is read
                    // without a null check.
                    if (item.SrvcTaxNb.Length > 20)
                    {
                        returnResult.Append(errCnt.ToString() + " Service Tax Number length should be less than 20. \r\n");
                        isError = true;
                    }
                    if (item.TINNb.Length > 50)
                    {
                        returnResult.Append(errCnt.ToString() + " TIN Number length should be less than 50. \r\n");
                        isError = true;
                    }
                    if (item.TANNb.Length > 50)
                    {
                        returnResult.Append(errCnt.ToString() + " TAN Number length should be less than 50. \r\n");
                        isError = true;
                    }
                    if (String.IsNullOrEmpty(item.AdrLine1))
                    {
                        returnResult.Append(errCnt.ToString() + " Address 1 is required. \r\n");
                        isError = true;
                    }
                    else if (item.AdrLine1.Length > 50)
                    {
                        returnResult.Append(errCnt.ToString() + " Address 1 length should be less than 50. \r\n");
                        isError = true;
                    }
                    if (item.AdrLine2.Length > 50)
                    {
                        returnResult.Append(errCnt.ToString() + " Address 2 length should be less than 50. \r\n");
                        isError = true;
                    }
                    if (item.AdrLine3.Length > 50)
                    {
                        returnResult.Append(errCnt.ToString() + " Address 3 length should be less than 50. \r\n");
                        isError = true;
                    }
                    if (String.IsNullOrEmpty(item.CityNm))
                    {
                        returnResult.Append(errCnt.ToString() + " City Name is required. \r\n");
                        isError = true;
                    }
                    else if (item.CityNm.Length > 25)
                    {
                        returnResult.Append(errCnt.ToString() + " City Name length should be less than 25. \r\n");
                        isError = true;
                    }
                    if (String.IsNullOrEmpty(item.CtryCd))
                    {
                        returnResult.Append(errCnt.ToString() + " Country Code is required. \r\n");
                        isError = true;
                    }
                    else if (item.CtryCd != "91")
                    {
                        returnResult.Append(errCnt.ToString() + "  Country code should be 91.\r\n");
                        isError = true;
                    }
                    if (String.IsNullOrEmpty(item.PrvcCd))
                    {
                        returnResult.Append(errCnt.ToString() + " State Code is required. \r\n");
                        isError = true;
                    }
                    else if (item.PrvcCd.Length > 20)
                    {
                        returnResult.Append(errCnt.ToString() + " State Code length should be less than 20. \r\n");
                        isError = true;
                    }
                    else if (state.Where(i => i.statelgdcode == Convert.ToInt32(item.PrvcCd)).Count() == 0)
                    {
                        returnResult.Append(errCnt.ToString() + " State LGD code is Invalid. \r\n");
                        isError = true;
                    }
                    if (String.IsNullOrEmpty(item.DstCd))
                    {
                        returnResult.Append(errCnt.ToString() + " District Code is required. \r\n");
                        isError = true;
                    }
                    else if (item.DstCd.Length > 10)
                    {
                        returnResult.Append(errCnt.ToString() + " District Code length should be less than 20. \r\n");
                        isError = true;
                    }
                    else if (district.Where(i => i.districtlgdcode == Convert.ToInt32(item.DstCd)).Count() == 0)
                    {
                        returnResult.Append(errCnt.ToString() + " District LGD code is Invalid. \r\n");
                        isError = true;
                    }
                    // Pin, mobile and phone numbers are optional, but when given they must have
                    // exactly 6, 10 and 10 characters.
                    if (!String.IsNullOrEmpty(item.PstCd))
                    {
                        if (item.PstCd.Length != 6)
                        {
                            returnResult.Append(errCnt.ToString() + " Pin Code Code length should be 6. \r\n");
                            isError = true;
                        }
                    }
                    if (!String.IsNullOrEmpty(item.MobNb))
                    {
                        if (item.MobNb.Length != 10)
                        {
                            returnResult.Append(errCnt.ToString() + " Mobile Number length should be 10. \r\n");
                            isError = true;
                        }
                    }
                    if (!String.IsNullOrEmpty(item.PhneNb))
                    {
                        if (item.PhneNb.Length != 10)
                        {
                            returnResult.Append(errCnt.ToString() + " Phone Number length should be 10. \r\n");
                            isError = true;
                        }
                    }
                    if (!String.IsNullOrEmpty(item.EmailAdr))
                    {

                        String pattern = "^[a-z][a-z|0-9|]*([_][a-z|0-9]+)*([.][a-z|0-9]+([_][a-z|0-9]+)*)?@[a-z][a-z|0-9|]*\\.([a-z][a-z|0-9]*(\\.[a-z][a-z|0-9]*)?)$";
                        Match m = Regex.Match(item.EmailAdr, pattern, RegexOptions.IgnoreCase);
                        if (item.EmailAdr.Length > 99)
                        {
                            returnResult.Append(errCnt.ToString() + " Email Address length should be less than 99. \r\n");
                            isError = true;
                        }
                        else if (!m.Success)
                        {
                            returnResult.Append(errCnt.ToString() + " Provide valid email address. \r\n");
                            isError = true;
                        }
                    }
                    if (!isError)
                    {
                        // The first customer whose name matches supplies the id, decrypted from
                        // its CustPkId.
                        item.CustomerId = clist.Where(i => i.CustomerName == item.CustomerName).Select(i => Convert.ToInt32(encr.DecryptStringAES(i.CustPkId))).FirstOrDefault();
                        // The birth date is written as dd-MMM-yyyy, so the month abbreviation
                        // follows the current culture.
                        sxml.Append("<Rows> <CustomerId>" + item.CustomerId.ToString() + "</CustomerId><isVendorExist>" + item.isVendorExist + "</isVendorExist><MIVIVOId>" + item.MIVIVOId + "</MIVIVOId><CustomerName>" + item.CustomerName + "</CustomerName><NmRegLang>" + item.NmRegLang + "</NmRegLang><Tp>" + item.Tp
                           + "</Tp><BirthDt>" + (item.BirthDt.ToString() == "" ? "" : Convert.ToDateTime(item.BirthDt).ToString("dd-MMM-yyyy"))
                           + "</BirthDt><ReltnCd>" + item.ReltnCd + "</ReltnCd><ReltnNm>" + item.ReltnNm + "</ReltnNm><SOSE>" + item.SOSE + "</SOSE><GSTNb>" + item.GSTNb +
                           "</GSTNb><PANNb>" + item.PANNb + "</PANNb><SrvcTaxNb>" + item.SrvcTaxNb + "</SrvcTaxNb><TINNb>" + item.TINNb + "</TINNb><TANNb>" + item.TANNb +
                           "</TANNb><AdrLine1>" + item.AdrLine1 + "</AdrLine1><AdrLine2>" + item.AdrLine2 + "</AdrLine2><AdrLine3>" + item.AdrLine3 + "</AdrLine3><CityNm>" + item.CityNm + "</CityNm><CtryCd>" + item.CtryCd +
                           "</CtryCd><PrvcCd>" + item.PrvcCd + "</PrvcCd><DstCd>" + item.DstCd + "</DstCd><PstCd>" + item.PstCd + "</PstCd><MobNb>" + item.MobNb +
                           "</MobNb><PhneNb>" + item.PhneNb + "</PhneNb><EmailAdr>" + item.EmailAdr + "</EmailAdr></Rows>");
                        rowCount++;
                    }
                    errCnt++;
                }
                sxml.Append("</UploadVndr>");
                string str = returnResult.ToString();
                // The error file is written only when some message exists and ImportId is
                // positive. The path is a plain join, so the ErrorFile setting must end with a
                // folder separator, and File.CreateText replaces any file of the same name.
                if (str != String.Empty && ImportId > 0)
                {
                    int import = Vndr.Count();
                    string path1 = ConfigurationManager.AppSettings["ErrorFile"].ToString();

                    if (!Directory.Exists(path1)) { Directory.CreateDirectory(path1); }
                    string filename = fileName + "_" + ImportId.ToString() + ".txt";
                    string path = path1 + filename;
                    StreamWriter SW = File.CreateText(path);
                    SW.WriteLine("-------------------START-------------" + DateTime.Now.ToString());
                    SW.WriteLine(str);
                    SW.WriteLine("-------------------END-------------" + DateTime.Now.ToString());
                    SW.Close();
                    ImportOracBAL beneObj = new ImportOracBAL();
                    // The import record gets the error file path and the total number of rows
                    // read, valid or not.
                    beneObj.UpdateImportData(fileName, UserId, path, import, ImportId, ClsOracleDataBase.getConnection(), null);
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("VndrMasterApiController", "GetXmlPath", ex);
            }
            return sxml.ToString();
        }

        /// <summary>
        /// Validates the account rows the same way and returns an UploadVndrBank XML of the rows
        /// that passed, adding one to rowVndrBankCount for each. Its vendor-name check uses the
        /// sheet 1 rows that GetXmlPath has already HTML-encoded. Because returnResult is shared
        /// and this runs second, its error file, which has the same name as GetXmlPath's, replaces
        /// that one with the messages from both sheets.
        /// </summary>
        public string GetVndrBankXmlPath(List<UploadVndr> Vndr, List<FinInstnIdXml> VndrBank, string headerColumns, ref StringBuilder returnResult, string fileName, string UserId, int ImportId)
        {
            int errCnt = 2;
            StringBuilder sxml = new StringBuilder();
            OracleCommand orclcmd = new OracleCommand();
            orclcmd.Parameters.Add("p_Userid", OracleDbType.Int32).Value = UserId;
            try
            {
                sxml.Append("<UploadVndrBank>");

                foreach (FinInstnIdXml item in VndrBank)
                {
                    item.NmRegLang = WebUtility.HtmlEncode(item.NmRegLang);
                    item.BBAN = WebUtility.HtmlEncode(item.BBAN);
                    item.BICFI = WebUtility.HtmlEncode(item.BICFI);
                    item.BrnchId = WebUtility.HtmlEncode(item.BrnchId);
                    bool isError = false;
                    if (String.IsNullOrEmpty(item.NmRegLang))
                    {
                        returnResult.Append(errCnt.ToString() + " Vendor Name is required. (Sheet 2) \r\n");
                        isError = true;
                    }
                    else if (item.NmRegLang.Length > 99)
                    {
                        returnResult.Append(errCnt.ToString() + " Vendor Name length should be less than 99. (Sheet 2)\r\n");
                        isError = true;
                    }
                    else if (Vndr.Where(i => i.NmRegLang == item.NmRegLang).Count() == 0)
                    {
                        returnResult.Append(errCnt.ToString() + " Vendor Name is Invalid. (Sheet 2)\r\n");
                        isError = true;
                    }
                    if (String.IsNullOrEmpty(item.BBAN))
                    {
                        returnResult.Append(errCnt.ToString() + " Account Number is required. (Sheet 2)\r\n");
                        isError = true;
                    }
                    else if (item.BBAN.Length > 99)
                    {
                        returnResult.Append(errCnt.ToString() + " Account Number length should be less than 20. (Sheet 2)\r\n");
                        isError = true;
                    }
                    if (String.IsNullOrEmpty(item.BICFI))
                    {
                        returnResult.Append(errCnt.ToString() + " Bank Name is required. (Sheet 2)\r\n");
                        isError = true;
                    }
                    else if (item.BICFI.Length > 99)
                    {
                        returnResult.Append(errCnt.ToString() + " Bank Name length should be less than 100. (Sheet 2)\r\n");
                        isError = true;
                    }
                    if (String.IsNullOrEmpty(item.BrnchId))
                    {
                        returnResult.Append(errCnt.ToString() + " IFSC Code is required. (Sheet 2)\r\n");
                        isError = true;
                    }
                    else if (item.BrnchId.Length != 11)
                    {
                        returnResult.Append(errCnt.ToString() + " IFSC Code length should be 11. (Sheet 2)\r\n");
                        isError = true;
                    }

                    if (!isError)
                    {
                        sxml.Append("<Rows> <NmRegLang>" + item.NmRegLang + "</NmRegLang><BBAN>" + item.BBAN
                           + "</BBAN><BICFI>" + item.BICFI
                           + "</BICFI><BrnchId>" + item.BrnchId + "</BrnchId></Rows>");
                        rowVndrBankCount++;
                    }
                    errCnt++;
                }
                sxml.Append("</UploadVndrBank>");
                string str = returnResult.ToString();
                if (str != String.Empty && ImportId > 0)
                {
                    int import = VndrBank.Count();
                    string path1 = ConfigurationManager.AppSettings["ErrorFile"].ToString();

                    if (!Directory.Exists(path1)) { Directory.CreateDirectory(path1); }
                    string filename = fileName + "_" + ImportId.ToString() + ".txt";
                    string path = path1 + filename;
                    StreamWriter SW = File.CreateText(path);
                    SW.WriteLine("-------------------START-------------" + DateTime.Now.ToString());
                    SW.WriteLine(str);
                    SW.WriteLine("-------------------END-------------" + DateTime.Now.ToString());
                    SW.Close();
                    ImportOracBAL beneObj = new ImportOracBAL();
                    beneObj.UpdateImportData(fileName, UserId, path, import, ImportId, ClsOracleDataBase.getConnection(), null);
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("VndrMasterApiController", "GetVndrBankXmlPath", ex);
            }
            return sxml.ToString();
        }

        /// <summary>
        /// Returns the first cell of the ValidateIFSC result as an integer. The procedure must
        /// return at least one row, and the cell must be numeric.
        /// </summary>
        [Route("valiDateIFSC")]
        [HttpPost]
        public IHttpActionResult valiDateIFSC(string IFSC)
        {
            try
            {
                OracleCommand dp = new OracleCommand();
                dp.Parameters.Add("v_IFSC", OracleDbType.Varchar2).Value = IFSC;
                DataTable dtKeys = ClsOracleDataBase.GetDataTable("ValidateIFSC", dp, "");

                return Ok(Convert.ToInt32(dtKeys.Rows[0][0]));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("VndrApiController", "GetAcccountList", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the district list for a state code; errors are logged and rethrown.
        /// </summary>
        [HttpGet]
        [Route("GetDistrictCodeList")]
        public IHttpActionResult GetDistrictCodeList(string statelgdcode)
        {
            try
            {
                return Ok(GetDistrictCodeList1(statelgdcode));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("VndrApiController", "GetDistrictCodeList", ex);
                throw;
            }
        }
        /// <summary>
        /// statelgdcode must parse as an integer, or Convert.ToInt32 throws before the procedure
        /// runs. The id and code columns must be numeric as well.
        /// </summary>
        public List<VendorModels.districtlist> GetDistrictCodeList1(string statelgdcode) 
        {
            try
            {
                DataTable dtKeys;
                List<VendorModels.districtlist> lstCust = new List<VendorModels.districtlist>();
                OracleCommand dp = new OracleCommand();
                dp.Parameters.Add("v_statelgdcode", OracleDbType.Int32).Value = Convert.ToInt32(statelgdcode);
                dp.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dtKeys = ClsOracleDataBase.GetDataTable("GetDistrictCodeList", dp, "");

                foreach (DataRow dr in dtKeys.Rows)
                {
                    VendorModels.districtlist dist = new VendorModels.districtlist();
                    dist.districtlgdcodeid = Convert.ToInt32(dr["districtlgdcodeid"].ToString());
                    dist.districtname = dr["districtname"].ToString();
                    dist.districtlgdcode = Convert.ToInt32(dr["districtlgdcode"].ToString());
                    lstCust.Add(dist);
                }
                return lstCust;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the full state list; errors are logged and rethrown.
        /// </summary>
        [HttpGet]
        [Route("GetStateCodeList")]
        public IHttpActionResult GetStateCodeList()
        {
            try
            {
                return Ok(GetStateCodeList1());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("VndrApiController", "GetStateCodeList", ex);
                throw;
            }
        }
        /// <summary>
        /// Loads every state from GetStateCodeList; the id and code columns must be numeric.
        /// </summary>
        public List<VendorModels.statelist> GetStateCodeList1()
        {
            try
            {
                DataTable dtKeys;
                List<VendorModels.statelist> lstCust = new List<VendorModels.statelist>();
                OracleCommand dp = new OracleCommand();
                dp.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dtKeys = ClsOracleDataBase.GetDataTable("GetStateCodeList", dp, "");

                foreach (DataRow dr in dtKeys.Rows)
                {
                    VendorModels.statelist state = new VendorModels.statelist();
                    state.statelgdcodeid = Convert.ToInt32(dr["statelgdcodeid"].ToString());
                    state.statename = dr["statename"].ToString();
                    state.statelgdcode = Convert.ToInt32(dr["statelgdcode"].ToString());
                    lstCust.Add(state);
                }
                return lstCust;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns a vendor's errors as one text block with a line "RN: ITEM" for each row,
        /// separated by Environment.NewLine. VendorId arrives AES-encrypted and must decrypt to an
        /// integer. No rows gives an empty string.
        /// </summary>
        [HttpGet]
        [Route("DownloadMivivoErrors")]
        public IHttpActionResult DownloadMivivoErrors(string VendorId)
        {
            clsEncr encr = new clsEncr();
            try
            {
                OracleCommand dp = new OracleCommand();
                dp.Parameters.Add("v_VendorId", OracleDbType.Int32).Value = Convert.ToInt32(encr.DecryptStringAES(VendorId));
                dp.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dtKeys = ClsOracleDataBase.GetDataTable("DOWNLOADVENDORPFMSERRORS", dp, "");
                StringBuilder sb = new StringBuilder();
                foreach (DataRow dr in dtKeys.Rows)
                {
                    sb.Append(dr["RN"].ToString() + ": " + dr["ITEM"].ToString() + System.Environment.NewLine);
                }
                return Ok(sb.ToString());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("VndrApiController", "DownloadMivivoErrors", ex);
                throw ex;
            }
        }
    }
}
