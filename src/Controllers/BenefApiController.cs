/*
 * Web API controller that keeps beneficiary records in an Oracle database through stored
 * procedures. It covers listing, single-record add, update and delete, the approval workflow, XML
 * file export and bulk import. Single-record changes go through getBnfs, which writes the audit
 * trail and calls ADDBeneficiary. It then registers a workflow step and, when that step comes back
 * as "Approved", calls Execute. Execute and ApproveReject re-query records through getBnfs;
 * Execute passes records of model types other than 9 to generateFiles, which writes one XML file
 * per customer and registers it, and updateBenef then saves the new statuses. Bulk upload runs
 * GetXmlPath to validate rows and build XML, leaving the count of valid rows in the rowCount field
 * for UploadBenefFromService.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.ConstrainedExecution;
using System.Security.Cryptography;
using System.ServiceModel.Channels;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Http;
using System.Web.UI.WebControls;
using System.Xml.Serialization;
using LMSBankApi.BeneficiaryModels;
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using Microsoft.Win32;
using Oracle.ManagedDataAccess.Client;
using Renci.SshNet.Messages;
using Renci.SshNet.Sftp;
using static LMSBankApi.BeneficiaryModels.UploadBenef;
using CstmrTxInf = LMSBankApi.BeneficiaryModels.CstmrTxInf;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// All routes below are relative to api/BenefApi. Several endpoints take ids encrypted with the
    /// clsEncr AES helpers and decrypt them before any database call, then encrypt ids again on the
    /// way out. UploadBenefFromService and GetAndInsertImportFileData pass the user id on exactly
    /// as received.
    /// </summary>
    [RoutePrefix("api/BenefApi")]
    public class BenefApiController : ApiController
    {
       /// <summary>
       /// Command object shared by UploadBenefFromService and UpdateLGDCode. Each use assigns a new
       /// OracleCommand before adding parameters, so no parameters carry over from one call to the
       /// next. Other methods declare a local variable with the same name, which hides this field
       /// inside those methods.
       /// </summary>
       private OracleCommand orclcmd;
       /// <summary>
       /// Count of rows that GetXmlPath accepted and wrote into the upload XML.
       /// UploadBenefFromService compares it with the number of uploaded rows, so it must start at
       /// zero for each upload, which holds for a newly created controller instance.
       /// </summary>
       private int rowCount;
       /// <summary>
       /// Outcome of a bulk upload as text. It holds the imported-row count returned by
       /// UDPUploadBenef, "0" when not every row passed validation, or a not-found message.
       /// UploadBenefFromService chooses the summary colour from this value.
       /// </summary>
       private string msg = string.Empty;
       public BenefApiController()
        {

        }
       private string items = "-1";
        private bool isValid=true;

        /// <summary>
        /// Returns the workflow stage names configured for the given module, read from the
        /// workFlowStageName column of the procedure result in the order the rows arrive. Errors
        /// are logged and then rethrown to Web API.
        /// </summary>
        [HttpGet]
        [Route("GetWorkflowStageNames")]
        public IHttpActionResult GetWorkflowStageNames(string moduleName)
        {
            try
            {
                DataTable dt = new DataTable();
                OracleCommand orclcmd = new OracleCommand();
                orclcmd.Parameters.Add("p_moduleName", OracleDbType.Varchar2).Value = moduleName;
                dt = ClsOracleDataBase.GetDataTable("GetWorkflowStageNames", orclcmd, "");
                List<string> stageNames = dt.AsEnumerable().Select(o => o["workFlowStageName"].ToString()).ToList();
                return Ok(stageNames);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefApiController", "GetAcccountList", ex);
                throw;
            }


        }

        /// <summary>
        /// Lists the customers that the decrypted user may handle in the Beneficiaries module. The
        /// incoming userId must be clsEncr-encrypted text of an integer. Each CUSTPKID is encrypted
        /// before it leaves, and an empty id stays empty. MODELTYPE must not be null, because
        /// Convert.ToInt32 of DBNull throws.
        /// </summary>
        [HttpGet]
        [Route("GetCustomerListForBenef")]
        public IHttpActionResult GetCustomerListForBenef(string userId)
        {
            List<BeneficiaryCustomerList> lst = new List<BeneficiaryCustomerList>();
            try
            {
                DataTable dt = new DataTable();
                clsEncr encrdec = new clsEncr();
                userId = encrdec.DecryptStringAES(userId);
                OracleCommand orclcmd = new OracleCommand();
                orclcmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(userId);
                orclcmd.Parameters.Add("v_moduleName", OracleDbType.Varchar2).Value = "Beneficiaries";
                orclcmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GetCustomerListForBenef", orclcmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    BeneficiaryCustomerList obj = new BeneficiaryCustomerList();
                    obj.CustPkId = dr["CUSTPKID"].ToString() == "" ? "" : encrdec.EncryptStringAES(dr["CUSTPKID"].ToString());
                    obj.Customername = dr["CUSTOMERNAME"].ToString();
                    obj.ModelType=Convert.ToInt32(dr["MODELTYPE"]);
                    lst.Add(obj);
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefApiController", "GetCustomerListForBenef", ex);
                throw ex;
            }
            return Ok(lst);
        }

        /// <summary>
        /// Calls the same procedure as GetCustomerListForBenef but returns the list directly for
        /// use on the server, without the model type. GetXmlPath uses it to check uploaded customer
        /// names and to look up their ids. That is why GetXmlPath encrypts the plain user id before
        /// calling it.
        /// </summary>
        public List<CustomerModel> GetCustomerListsForBenefBulkUpd(string userId)
        {
            List<CustomerModel> lst = new List<CustomerModel>();
            try
            {
                DataTable dt = new DataTable();
                clsEncr encrdec = new clsEncr();
                userId = encrdec.DecryptStringAES(userId);
                OracleCommand orclcmd = new OracleCommand();
                orclcmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(userId);
                orclcmd.Parameters.Add("v_moduleName", OracleDbType.Varchar2).Value = "Beneficiaries";
                orclcmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GetCustomerListForBenef", orclcmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    CustomerModel obj = new CustomerModel();
                    obj.CustPkId = dr["CUSTPKID"].ToString() == "" ? "" : encrdec.EncryptStringAES(dr["CUSTPKID"].ToString());
                    obj.CustomerName = dr["CUSTOMERNAME"].ToString();
                    lst.Add(obj);
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefApiController", "GetCustomerListsForBenefBulkUpd", ex);
                throw ex;
            }
            return lst;
        }


        /// <summary>
        /// Single entry point for listing, adding, updating and deleting beneficiaries. The Action
        /// field of the request body chooses the behaviour inside getBnfs, and the page of records
        /// it returns goes back as the response.
        /// </summary>
        [HttpPost]
        [Route("GetBenef")]
        public IHttpActionResult GetBenef(Beneficiary Beneficiary)
        {

            return Ok(getBnfs(Beneficiary));
        }


        /// <summary>
        /// Runs one beneficiary action and returns a page of records with the total count. For add,
        /// update and delete it first asks the workflow whether the user may create records, then
        /// writes audit and update rows as needed, calls ADDBeneficiary and registers the change in
        /// the workflow. Other actions, including Execute and ApproveReject from this controller,
        /// only read the filtered list. Beneficiary.userId must be encrypted text of an integer.
        /// </summary>
        public BenefOpt getBnfs(Beneficiary Beneficiary)
        {
            try
            {
                clsEncr encr = new clsEncr();
                string userId = encr.DecryptStringAES(Beneficiary.userId);

                // Maps the action to the purpose code stored with the record: add gives "A",
                // update gives "U", delete gives "D", and any other action gives an empty code.
                Beneficiary.CstmrPurpCd = Beneficiary.Action == "add" ? "A" : Beneficiary.Action == "update" ? "U" : Beneficiary.Action == "delete" ? "D" : "";
                if (Beneficiary.Action == "add" || Beneficiary.Action == "update" || Beneficiary.Action == "delete")
                {
                    List<approveRejectWorkflow> lstappRejWorkflow = new List<approveRejectWorkflow>();
                    approveRejectWorkflow appRejWorkflow = new approveRejectWorkflow();
                    appRejWorkflow.moduleName = "Beneficiaries";
                    appRejWorkflow.userId = Convert.ToInt32(userId);
                    appRejWorkflow.customerId = Convert.ToInt32(Beneficiary.CustomerId);
                    lstappRejWorkflow.Add(appRejWorkflow);
                    // With action "get", the workflow XML goes to GetWorkFlowStatus. A result with
                    // no rows sets canUserCreate to "0" and any row sets it to "1". That flag is
                    // passed to ADDBeneficiary and also returned to the caller.
                    DataTable dtworkflow = getApproveRejectWorkflow(lstappRejWorkflow, "get");
                Beneficiary.canUserCreate = dtworkflow.Rows.Count==0  ? "0" :"1";

                }
                // Update and delete copy the incoming record into the audit trail before anything
                // changes. batchId is cleared first, so the audit row carries no batch.
                if (Beneficiary.Action == "update" || Beneficiary.Action == "delete")
                {
                    Beneficiary.batchId = "";
                    insertToAuditTrail(new List<Beneficiary>() { Beneficiary });

                }
                // For an update, the new values are written through UPDATEBeneficiary before
                // ADDBeneficiary runs, so the list that procedure returns already shows the edit.
                if (Beneficiary.Action == "update")
                {
                    updateBenef(new List<Beneficiary>() { Beneficiary });

                }



                // Every field of the request, the filter values and the paging settings are passed
                // to ADDBeneficiary. The procedure both carries out the action and returns the
                // page of rows. It fills the total count and, for an insert, the new id as output
                // parameters.
                OracleCommand orclcmd = new OracleCommand();

                orclcmd.Parameters.Add("p_OrgIdCd", OracleDbType.Varchar2).Value = Beneficiary.OrgIdCd;
                orclcmd.Parameters.Add("p_OrgIdNm", OracleDbType.Varchar2).Value = Beneficiary.OrgIdNm;
                orclcmd.Parameters.Add("p_OrgIdSchmeCd", OracleDbType.Varchar2).Value = Beneficiary.OrgIdSchmeCd;
                orclcmd.Parameters.Add("p_CstmrPurpCd", OracleDbType.Varchar2).Value = Beneficiary.CstmrPurpCd;
                orclcmd.Parameters.Add("p_CstmrPrTryId", OracleDbType.Varchar2).Value = Beneficiary.CstmrPrTryId;
                orclcmd.Parameters.Add("p_CPSMSId", OracleDbType.Varchar2).Value = Beneficiary.CPSMSId;
                orclcmd.Parameters.Add("p_Tp", OracleDbType.Varchar2).Value = Beneficiary.Tp;
                orclcmd.Parameters.Add("p_Titl", OracleDbType.Varchar2).Value = Beneficiary.Titl;
                orclcmd.Parameters.Add("p_Nm", OracleDbType.Varchar2).Value = Beneficiary.Nm;
                orclcmd.Parameters.Add("p_NmRegLang", OracleDbType.Varchar2).Value = Beneficiary.NmRegLang;
                orclcmd.Parameters.Add("p_AdrLine1", OracleDbType.Varchar2).Value = Beneficiary.AdrLine1;
                orclcmd.Parameters.Add("p_AdrLine2", OracleDbType.Varchar2).Value = Beneficiary.AdrLine2;
                orclcmd.Parameters.Add("p_AdrLine3", OracleDbType.Varchar2).Value = Beneficiary.AdrLine3;
                orclcmd.Parameters.Add("p_LctnCd", OracleDbType.Varchar2).Value = Beneficiary.LctnCd;
                orclcmd.Parameters.Add("p_TwnCd", OracleDbType.Varchar2).Value = Beneficiary.TwnCd;
                orclcmd.Parameters.Add("p_BlokCd", OracleDbType.Varchar2).Value = Beneficiary.BlokCd;
                orclcmd.Parameters.Add("p_SubDvsnCd", OracleDbType.Varchar2).Value = Beneficiary.SubDvsnCd;
                orclcmd.Parameters.Add("p_DstCd", OracleDbType.Varchar2).Value = Beneficiary.DstCd;
                orclcmd.Parameters.Add("p_PrvcCd", OracleDbType.Varchar2).Value = Beneficiary.PrvcCd;
                orclcmd.Parameters.Add("p_CtryCd", OracleDbType.Varchar2).Value = Beneficiary.CtryCd;
                orclcmd.Parameters.Add("p_PstCd", OracleDbType.Varchar2).Value = Beneficiary.PstCd;
                orclcmd.Parameters.Add("p_Gendr", OracleDbType.Varchar2).Value = Beneficiary.Gendr;
                // An empty birth date is sent as database NULL. Any other text is parsed with
                // Convert.ToDateTime using the server culture.
                orclcmd.Parameters.Add("p_BirthDt", OracleDbType.Date).Value = Beneficiary.BirthDt == "" ? (object)DBNull.Value : Convert.ToDateTime(Beneficiary.BirthDt); ;
                orclcmd.Parameters.Add("p_ReltnCd", OracleDbType.Varchar2).Value = Beneficiary.ReltnCd;
                orclcmd.Parameters.Add("p_ReltnNm", OracleDbType.Varchar2).Value = Beneficiary.ReltnNm;
                orclcmd.Parameters.Add("p_ReltnNmRegLang", OracleDbType.Varchar2).Value = Beneficiary.ReltnNmRegLang;
                orclcmd.Parameters.Add("p_Ctg", OracleDbType.Varchar2).Value = Beneficiary.Ctg;
                orclcmd.Parameters.Add("p_Rlg", OracleDbType.Varchar2).Value = Beneficiary.Rlg;
                orclcmd.Parameters.Add("p_YrOfPs", OracleDbType.Varchar2).Value = Beneficiary.YrOfPs;
                orclcmd.Parameters.Add("p_PhneNb", OracleDbType.Varchar2).Value = Beneficiary.PhneNb;
                orclcmd.Parameters.Add("p_MobNb", OracleDbType.Varchar2).Value = Beneficiary.MobNb;
                orclcmd.Parameters.Add("p_EmailAdr", OracleDbType.Varchar2).Value = Beneficiary.EmailAdr;
                orclcmd.Parameters.Add("p_BICFI", OracleDbType.Varchar2).Value = Beneficiary.BICFI;
                orclcmd.Parameters.Add("p_BrnchId", OracleDbType.Varchar2).Value = Beneficiary.BrnchId;
                orclcmd.Parameters.Add("p_BBAN", OracleDbType.Varchar2).Value = Beneficiary.BBAN;
                orclcmd.Parameters.Add("p_SOSE", OracleDbType.Varchar2).Value = Beneficiary.SOSE;
                orclcmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = userId;
                // A batch id that is null or empty is sent as 0.
                orclcmd.Parameters.Add("p_batchId", OracleDbType.Int32).Value = Beneficiary.batchId == "" || Beneficiary.batchId == null ? "0" : Beneficiary.batchId;
                orclcmd.Parameters.Add("p_Action", OracleDbType.Varchar2).Value = Beneficiary.Action;
                orclcmd.Parameters.Add("p_BeneficiaryId", OracleDbType.Int32).Value = Beneficiary.BeneficiaryId;
                orclcmd.Parameters.Add("p_CustomerId", OracleDbType.Int64).Value = Beneficiary.CustomerId;
                // The assignment inside the expression also stores the page number on the request
                // object. An add always returns page 1 so the new record can be shown, for example
                // a requested page 4 becomes 1. Other actions keep the requested page.
                orclcmd.Parameters.Add("p_PageNo", OracleDbType.Int32).Value = Beneficiary.PageNo = Beneficiary.Action == "add" ? 1 : Beneficiary.PageNo;
                orclcmd.Parameters.Add("p_PageSize", OracleDbType.Int32).Value = Beneficiary.PageSize;
                orclcmd.Parameters.Add("p_SortValue", OracleDbType.Varchar2).Value = Beneficiary.SortValue;
                orclcmd.Parameters.Add("p_filterCustomer", OracleDbType.Varchar2).Value = Beneficiary.filterCustomer;
                orclcmd.Parameters.Add("p_filterOrgIdNm", OracleDbType.Varchar2).Value = Beneficiary.filterOrgIdNm;
                orclcmd.Parameters.Add("p_filterOrgIdSchmeCd", OracleDbType.Varchar2).Value = Beneficiary.filterOrgIdSchmeCd;
                orclcmd.Parameters.Add("p_filterCstmrPrTryId", OracleDbType.Varchar2).Value = Beneficiary.filterCstmrPrTryId;
                orclcmd.Parameters.Add("p_filterCPSMSId", OracleDbType.Varchar2).Value = Beneficiary.filterCPSMSId;
                orclcmd.Parameters.Add("p_filterNm", OracleDbType.Varchar2).Value = Beneficiary.filterNm;
                orclcmd.Parameters.Add("p_filterStatus", OracleDbType.Varchar2).Value = Beneficiary.filterStatus;
                orclcmd.Parameters.Add("p_Ids", OracleDbType.Varchar2).Value = Beneficiary.filterIds;
                orclcmd.Parameters.Add("p_CanUserCreate", OracleDbType.Int32).Value = Beneficiary.canUserCreate;
                orclcmd.Parameters.Add("p_TotalNoOfRecords", OracleDbType.Int32).Direction = ParameterDirection.Output;
                orclcmd.Parameters.Add("p_LastInsertedIdentity", OracleDbType.Int32).Direction = ParameterDirection.Output;
                DataTable dt = new DataTable();
                dt = ClsOracleDataBase.GetDataTable("ADDBeneficiary", orclcmd, "");
                List<Beneficiary> lstben = new List<Beneficiary>();
                int i = 0;
                // Each row becomes a Beneficiary. Birth dates come back as yyyy-MM-dd text, and
                // the owner's user id is encrypted again so the record can later be passed to
                // updateBenef, which decrypts it.
                foreach (DataRow dr in dt.Rows)
                {
                    i++;
                    Beneficiary B_ref = new Beneficiary();
                    B_ref.BeneficiaryId = Convert.ToInt32(dr["BeneficiaryId"]);
                    B_ref.OrgIdCd = dr["OrgIdCd"].ToString();
                    B_ref.OrgIdNm = dr["OrgIdNm"].ToString();
                    B_ref.OrgIdSchmeCd = dr["OrgIdSchmeCd"].ToString();
                    B_ref.CstmrPurpCd = dr["CstmrPurpCd"].ToString();
                    B_ref.CstmrPrTryId = dr["CstmrPrTryId"].ToString();
                    B_ref.CPSMSId = dr["CPSMSId"].ToString();
                    B_ref.Tp = dr["Tp"].ToString();
                    B_ref.Titl = dr["Titl"].ToString();
                    B_ref.Nm = dr["Nm"].ToString();
                    B_ref.NmRegLang = dr["NmRegLang"].ToString();
                    B_ref.AdrLine1 = dr["AdrLine1"].ToString();
                    B_ref.AdrLine2 = dr["AdrLine2"].ToString();
                    B_ref.AdrLine3 = dr["AdrLine3"].ToString();
                    B_ref.LctnCd = dr["LctnCd"].ToString();
                    B_ref.TwnCd = dr["TwnCd"].ToString();
                    B_ref.BlokCd = dr["BlokCd"].ToString();
                    B_ref.SubDvsnCd = dr["SubDvsnCd"].ToString();
                    B_ref.DstCd = dr["DstCd"].ToString();
                    B_ref.PrvcCd = dr["PrvcCd"].ToString();
                    B_ref.CtryCd = dr["CtryCd"].ToString();
                    B_ref.PstCd = dr["PstCd"].ToString();
                    B_ref.Gendr = dr["Gendr"].ToString();
                    B_ref.BirthDt = dr["BirthDt"].ToString() == "" ? "" : Convert.ToDateTime(dr["BirthDt"]).ToString("yyyy-MM-dd");
                    B_ref.ReltnCd = dr["ReltnCd"].ToString();
                    B_ref.ReltnNm = dr["ReltnNm"].ToString();
                    B_ref.ReltnNmRegLang = dr["ReltnNmRegLang"].ToString();
                    B_ref.Ctg = dr["Ctg"].ToString();
                    B_ref.Rlg = dr["Rlg"].ToString();
                    B_ref.YrOfPs = dr["YrOfPs"].ToString();
                    B_ref.PhneNb = dr["PhneNb"].ToString();
                    B_ref.MobNb = dr["MobNb"].ToString();
                    B_ref.EmailAdr = dr["EmailAdr"].ToString();
                    B_ref.BICFI = dr["BICFI"].ToString();
                    B_ref.BrnchId = dr["BrnchId"].ToString();
                    B_ref.BBAN = dr["BBAN"].ToString();
                    B_ref.SOSE = dr["SOSE"].ToString();
                    B_ref.isExecuted = Convert.ToInt32(dr["isExecuted"]);
                    B_ref.userId = encr.EncryptStringAES(dr["userId"].ToString());
                    // actionuserids holds the workflow path. Every "-1" substring in it is
                    // replaced with the record's own user id before parsing.
                    string workflowPathid = dr["actionuserids"].ToString().Replace("-1", dr["userId"].ToString());
                    B_ref.status = dr["status"].ToString();
                    B_ref.modeltype = dr["MODELTYPE"].ToString();
                    if (workflowPathid != "")
                    {
                        // Part 0 of the pipe-separated path is a comma list of Code:UserId:Stage
                        // entries, part 2 is the current stage number and part 3 is a user count.
                        // Empty entries left by a trailing comma are dropped. Example:
                        // "A:5:1,A:7:2,|x|3|1" gives entries A:5:1 and A:7:2, stage 3 and count 1.
                        List<string> workflowPathids = workflowPathid.Split('|')[0].Split(',').ToList().Where(o => o != "").ToList();
                        B_ref.workflowStageNumber = Convert.ToInt32(workflowPathid.Split('|')[2]);
                        Int32 userCount = Convert.ToInt32(workflowPathid.Split('|')[3]);
                        // Collects the user ids of entries coded "A" at a stage below the current
                        // one, that is, users who already approved. For the example path this
                        // gives 5 and 7.
                        List<int> approved = workflowPathids.Where(o => Convert.ToInt32(o.Split(':')[2]) < B_ref.workflowStageNumber && o.Split(':')[0] == "A").Select(o => Convert.ToInt32(o.Split(':')[1])).ToList();
                        // A record can be approved (value 1) only when three conditions hold. The
                        // caller has not approved at an earlier stage, the first entry is not an
                        // "R:" entry naming the caller, and the user count is exactly 1. With the
                        // example path, caller 7 gets 0 because it already approved, and caller 9
                        // gets 1.
                        B_ref.canApproveRecord = (approved.Contains(Convert.ToInt32(userId)) || (workflowPathids[0].Contains("R:") && workflowPathids[0].Contains(":" + userId + ":")) || userCount != 1 ? 0 : 1);

                    }
                    else
                    {
                        // A record with no workflow path reports stage 0 and cannot be approved.
                        B_ref.workflowStageNumber = 0;
                        B_ref.canApproveRecord = 0;
                        B_ref.lastActionBy = "Inserted by ";
                    }
                    B_ref.batchId = Convert.ToString(dr["batchId"]);
                    B_ref.CustomerId = Convert.ToInt64(dr["CustomerId"]);
                    B_ref.CustomerName = dr["CustomerName"].ToString();
                    B_ref.fileId = Convert.ToInt32(dr["FileId"]);
                    // When listing for ApproveReject, only records the caller may approve are
                    // kept; every other action keeps all rows of the page. TotalNoOfRecords still
                    // comes from the procedure, so it can be larger than the filtered list.
                    if (Beneficiary.Action != "ApproveReject" || ((Beneficiary.Action == "ApproveReject" && B_ref.canApproveRecord == 1)))
                    {
                        lstben.Add(B_ref);

                    }

                }

                // After a change, the record enters the workflow with code "I". For an add, the id
                // comes from the p_LastInsertedIdentity output parameter. For update and delete it
                // is the request's own BeneficiaryId.
                if (Beneficiary.Action == "add" || Beneficiary.Action == "update" || Beneficiary.Action == "delete")
                {

                    long LastInsertedId = Convert.ToInt64(((OracleParameter)orclcmd.Parameters["p_LastInsertedIdentity"]).Value.ToString());
                    if (Beneficiary.Action == "update" || Beneficiary.Action == "delete")
                    {
                        LastInsertedId = Beneficiary.BeneficiaryId;
                    }
                    List<approveRejectWorkflow> lstappRejWorkflow = new List<approveRejectWorkflow>();
                    approveRejectWorkflow appRejWorkflow = new approveRejectWorkflow();
                    appRejWorkflow.aproveReject = "I";
                    appRejWorkflow.moduleName = "Beneficiaries";
                    appRejWorkflow.modulePrimaryKey = LastInsertedId;
                    appRejWorkflow.userId = Convert.ToInt32(userId);
                    appRejWorkflow.customerId = Convert.ToInt32(Beneficiary.CustomerId);
                    lstappRejWorkflow.Add(appRejWorkflow);
                    // The first row of the workflow result names the record and its new stage.
                    // That record must be in the page just returned, because lstwrkupd[0] is read.
                    // Its status is set to the stage name and saved through updateBenef.
                    DataTable dtappRejWorkflow = getApproveRejectWorkflow(lstappRejWorkflow, "appRej");
                    string lstAppId = dtappRejWorkflow.Rows[0]["modulePrimaryKey"].ToString();
                    List<Beneficiary> lstwrkupd = lstben.Where(pay => pay.BeneficiaryId.ToString() == lstAppId).ToList();
                    lstwrkupd[0].status = dtappRejWorkflow.Rows[0]["workFlowStageName"].ToString();
                    updateBenef(lstwrkupd);
                    lstben.Where(pay => pay.BeneficiaryId.ToString() == lstAppId).First().status = dtappRejWorkflow.Rows[0]["workFlowStageName"].ToString();

                    // A change whose workflow stage is already "Approved" is executed at once. The
                    // text "AllUnchecked," followed by the record id is passed to Execute as
                    // selectedIds.
                    if (dtappRejWorkflow.Rows[0]["workFlowStageName"].ToString() == "Approved")
                    {
                        Execute(Beneficiary.userId, "AllUnchecked," + dtappRejWorkflow.Rows[0]["modulePrimaryKey"].ToString(), Beneficiary);
                    }
                }
                // TotalNoOfRecords is read from the output parameter that ADDBeneficiary fills.
                // For actions other than add, update and delete, canUserCreate is whatever value
                // the request carried.
                return new BenefOpt() { Benef = lstben, TotalNoOfRecords = Convert.ToInt32(((OracleParameter)orclcmd.Parameters["p_TotalNoOfRecords"]).Value.ToString()), canUserCreate=Beneficiary.canUserCreate };
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefApiController", "getBnfs", ex);
                throw;
            }

        }




        /// <summary>
        /// Writes copies of beneficiaries to AddBeneficiaryToAudittrail as an XML CLOB, one xmldata
        /// element per record, sent in batches. Field values are joined into the XML unchanged and
        /// the birth date is reformatted to yyyy-MM-dd. userId is decrypted, so each record must
        /// carry an encrypted user id and a non-null birth date string.
        /// </summary>
        private void insertToAuditTrail(List<Beneficiary> Benef)
        {
            try
            {
                DataTable dt = new DataTable();
                clsEncr encr = new clsEncr();
                StringBuilder stxml = new StringBuilder();
                stxml.Append("<rows>");
                OracleCommand orclcmd = new OracleCommand();
                int i = 0;

                foreach (Beneficiary E_ref in Benef)
                {
                    i++;
                    stxml.Append("<xmldata>"
                           + " <BeneficiaryId>" + E_ref.BeneficiaryId.ToString() + "</BeneficiaryId>"
                           + "<OrgIdCd>" + E_ref.OrgIdCd + "</OrgIdCd>"
                           + "<OrgIdNm>" + E_ref.OrgIdNm + "</OrgIdNm>"
                           + "<OrgIdSchmeCd>" + E_ref.OrgIdSchmeCd + "</OrgIdSchmeCd>"
                           + "<CstmrPurpCd>" + E_ref.CstmrPurpCd + "</CstmrPurpCd>"
                           + "<CstmrPrTryId>" + E_ref.CstmrPrTryId + "</CstmrPrTryId>"
                           + "<CPSMSId>" + E_ref.CPSMSId + "</CPSMSId>"
                           + "<Tp>" + E_ref.Tp + "</Tp>"
                           + "<Titl>" + E_ref.Titl + "</Titl>"
                           + "<Nm>" + E_ref.Nm + "</Nm>"
                           + "<NmRegLang>" + E_ref.NmRegLang + "</NmRegLang>"
                           + "<AdrLine1>" + E_ref.AdrLine1 + "</AdrLine1>"
                           + "<AdrLine2>" + E_ref.AdrLine2 + "</AdrLine2>"
                           + "<AdrLine3>" + E_ref.AdrLine3 + "</AdrLine3>"
                           + "<LctnCd>" + E_ref.LctnCd + "</LctnCd>"
                           + "<TwnCd>" + E_ref.TwnCd + "</TwnCd>"
                           + "<BlokCd>" + E_ref.BlokCd + "</BlokCd>"
                           + "<SubDvsnCd>" + E_ref.SubDvsnCd + "</SubDvsnCd>"
                           + "<DstCd>" + E_ref.DstCd + "</DstCd>"
                           + "<PrvcCd>" + E_ref.PrvcCd + "</PrvcCd>"
                           + "<CtryCd>" + E_ref.CtryCd + "</CtryCd>"
                           + "<PstCd>" + E_ref.PstCd + "</PstCd>"
                           + "<Gendr>" + E_ref.Gendr + "</Gendr>"
                           + "<BirthDt>" + (E_ref.BirthDt.ToString() == "" ? "" : Convert.ToDateTime(E_ref.BirthDt).ToString("yyyy-MM-dd")) + "</BirthDt>"
                           + "<ReltnCd>" + E_ref.ReltnCd + "</ReltnCd>"
                           + "<ReltnNm>" + E_ref.ReltnNm + "</ReltnNm>"
                           + "<ReltnNmRegLang>" + E_ref.ReltnNmRegLang + "</ReltnNmRegLang>"
                           + "<Ctg>" + E_ref.Ctg + "</Ctg>"
                           + "<Rlg>" + E_ref.Rlg + "</Rlg>"
                           + "<YrOfPs>" + E_ref.YrOfPs + "</YrOfPs>"
                           + "<PhneNb>" + E_ref.PhneNb + "</PhneNb>"
                           + "<MobNb>" + E_ref.MobNb + "</MobNb>"
                           + "<EmailAdr>" + E_ref.EmailAdr + "</EmailAdr>"
                           + "<BICFI>" + E_ref.BICFI + "</BICFI>"
                           + "<BrnchId>" + E_ref.BrnchId + "</BrnchId>"
                           + "<BBAN>" + E_ref.BBAN + "</BBAN>"
                           + "<SOSE>" + E_ref.SOSE + "</SOSE>"
                           + "<fileId>" + E_ref.fileId.ToString() + "</fileId>"
                           + "<isExecuted>" + E_ref.isExecuted.ToString() + "</isExecuted>"
                           + "<batchId>" + E_ref.batchId + "</batchId>"
                           + "<userId>" + encr.DecryptStringAES(E_ref.userId) + "</userId>"
                       + "</xmldata>");
                    // Flush rule shared by the XML writers in this controller. With 2500 records
                    // the procedure is called after records 1000, 2000 and 2500, each call
                    // receiving a complete rows document, and the builder then starts again. An
                    // empty list makes no call at all.
                    if (i % 1000 == 0 || i == Benef.Count)
                    {
                        stxml.Append("</rows>");
                        orclcmd = new OracleCommand();
                        orclcmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = stxml.ToString();
                        ClsOracleDataBase.GetDataSet("AddBeneficiaryToAudittrail", orclcmd);
                        stxml = new StringBuilder();
                        stxml.Append("<rows>");
                    }
                }

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefApiController", "GetAcccountList", ex);
                throw;
            }
        }




        /// <summary>
        /// Finds the records matching selectedIds in Execute mode and generates export files for
        /// those not of model type 9. It stamps approved records with a batch id and a new status,
        /// saves them, and queries again. The outer loop repeats until getBnfs returns no rows, so
        /// it relies on the procedure no longer returning records once their new status is saved.
        /// </summary>
        [HttpPost]
        [Route("Execute")]
        public IHttpActionResult Execute(String userId, string selectedIds, Beneficiary Beneficiary)
        {

            try
            {


                Beneficiary.userId = userId;
                Beneficiary.Action = "Execute";
                // An empty selection is sent as "-1"; any other comma list is passed unchanged in
                // filterIds.
                Beneficiary.filterIds = selectedIds == "" ? "-1" : selectedIds;
                List<Beneficiary> lstben = getBnfs(Beneficiary).Benef;

                while (lstben.Count() != 0)
                {
                    // On each pass, generateFiles runs over the whole current list whenever the
                    // record in hand is not model type 9. The list is then saved and a fresh list
                    // is fetched.
                    foreach (Beneficiary i in lstben)
                    {
                        if (i.modeltype != "9")
                        {
                            generateFiles(ref lstben);
                            // One batch id per pass, taken from the current time as a 17-digit
                            // yyyyMMddhhmmssfff string.
                            String batchId = DateTime.Now.ToString("yyyyMMddhhmmssfff");
                            // Only rows whose status is "Approved" get the batch id. Among those,
                            // model type 9 keeps "Approved" and every other model type is marked
                            // as pushed to the queue.
                            foreach (Beneficiary i1 in lstben.Where(o => o.status == "Approved"))
                            {
                                i1.batchId = Convert.ToString(batchId);
                                i1.status = i1.modeltype != "9" ? "Pushed to mivivo queue" : "Approved";
                            }
                        }
                        // updateBenef runs even when nothing was generated, for example when the
                        // record in hand has model type 9.
                        updateBenef(lstben);
                        lstben = getBnfs(Beneficiary).Benef;
                    }


                }

                return Ok(lstben);

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefApiController", "FT", ex);
                throw;
            }

        }

        /// <summary>
        /// Builds one export file per customer from the records not of model type 9, registers each
        /// file, and then writes the registered FileId back onto each record in benef. The records
        /// are changed in place; the list itself is not replaced.
        /// </summary>
        private void generateFiles(ref List<Beneficiary> benef)
        {


            // The number of distinct customer ids sets the number of files. For example, records
            // for customers 11, 11 and 12 produce two files, the first one holding two
            // transactions.
            List<long> CustomerIds = benef.Where(o => o.modeltype != "9").Select(o => o.CustomerId).Distinct().ToList();
            List<sftpFiles> lstSftpFiles = new List<sftpFiles>();
            DataTable dtFile = new DataTable();
            foreach (var customerId in CustomerIds)
            {
                OracleCommand orclCmd = new OracleCommand();
                orclCmd.Parameters.Add("p_customerId", OracleDbType.Int64).Value = customerId;
                // Customer details supply the initiating party name. Only the first row is read,
                // so the procedure must return at least one row.
                DataTable dt = ClsOracleDataBase.GetDataTable("GetCustomerDetailsforBeneficiaryFile", orclCmd, "");
                orclCmd = new OracleCommand();
                orclCmd.Parameters.Add("p_moduleName", OracleDbType.Varchar2).Value = "Beneficiaries";
                // A module sequence key, read from the first cell of the result, is appended to
                // the message id to separate files created on the same day.
                string key = ClsOracleDataBase.GetDataTable("GetDailySeqKeyForModule", orclCmd, "").Rows[0][0].ToString();
                List<Beneficiary> lstben = benef.Where(o => o.CustomerId == customerId).ToList();
                DbtBeneficiaries DbtBeneficiaries = new DbtBeneficiaries();
                // Model type "1" takes the source id from the reatSourseSystemId app setting, and
                // any other value takes sourseSystemId. insertIntoFileRegisterMIVIVO makes the
                // same choice, while sftpXML accepts only "1" and "2".
                string Src = lstben[0].modeltype.ToString() == "1" ? ConfigurationManager.AppSettings["reatSourseSystemId"] : ConfigurationManager.AppSettings["sourseSystemId"];
                // The message id is the source id, a fixed request tag, today's date as ddMMyyyy
                // and the key. sftpXML also uses it as the file name.
                DbtBeneficiaries.CstmrDtls.GrpHdr.MsgId = Src + "DBTBENREQ" + DateTime.Now.ToString("ddMMyyyy") + key;
                DbtBeneficiaries.CstmrDtls.GrpHdr.CreDtTm = DateTime.Now.ToString("yyyy-MM-ddThh:mm:ss");
                DbtBeneficiaries.CstmrDtls.GrpHdr.NbOfTxs = lstben.Count().ToString();
                DbtBeneficiaries.CstmrDtls.GrpHdr.Src = Src;
                DbtBeneficiaries.CstmrDtls.GrpHdr.Dest = "CPSMS";

                DbtBeneficiaries.CstmrDtls.GrpHdr.InitgPty.Nm = dt.Rows[0]["INTIATINGPARTYNAME"].ToString();
                DbtBeneficiaries.CstmrDtls.GrpHdr.InitgPty.PrTry.Id = lstben[0].OrgIdCd;
                // The information id pads the key to two digits, while the message id does not.
                // Key "7" ends this id in "07" but ends MsgId in "7"; keys of two or more digits
                // are the same in both.
                DbtBeneficiaries.CstmrDtls.CstmrInf.CstmrInfId = "CB" + Src + DateTime.Now.ToString("ddMMyyyy") + key.PadLeft(2, '0');
                DbtBeneficiaries.CstmrDtls.CstmrInf.CstmrInfDt = DateTime.Now.ToString("yyyy-MM-dd");

                foreach (var item in lstben)
                {
                    CstmrTxInf cstmrTxInf = new CstmrTxInf();
                    cstmrTxInf.OrgId.Cd = item.OrgIdCd;
                    cstmrTxInf.OrgId.Nm = dt.Rows[0]["INTIATINGPARTYNAME"].ToString();
                    cstmrTxInf.OrgId.SchmeCd = item.OrgIdSchmeCd;
                    // A record with purpose code "A" that already has a CPSMSId is sent as "U".
                    // Every other code passes through unchanged.
                    cstmrTxInf.Cstmr.Purp.Cd = (item.CPSMSId != "" && item.CstmrPurpCd == "A" ? "U" : item.CstmrPurpCd);
                    // The proprietary id is a fixed prefix followed by the beneficiary id
                    // left-padded to 12 digits, so 345 becomes 000000000345.
                    cstmrTxInf.Cstmr.PrTry.Id = "GLMS" + item.BeneficiaryId.ToString().PadLeft(12, '0');
                    cstmrTxInf.Cstmr.CPSMSId = item.CPSMSId;
                    cstmrTxInf.Cstmr.Tp = item.Tp;
                    cstmrTxInf.Cstmr.Titl = item.Titl;
                    cstmrTxInf.Cstmr.Nm = item.Nm;
                    cstmrTxInf.Cstmr.NmRegLang = item.NmRegLang;
                    cstmrTxInf.Cstmr.PstlAdr.AdrLine1 = item.AdrLine1;
                    cstmrTxInf.Cstmr.PstlAdr.AdrLine2 = item.AdrLine2;
                    cstmrTxInf.Cstmr.PstlAdr.AdrLine3 = item.AdrLine3;
                    cstmrTxInf.Cstmr.PstlAdr.Prtry.LctnCd = item.LctnCd;
                    cstmrTxInf.Cstmr.PstlAdr.Prtry.TwnCd = item.TwnCd;
                    cstmrTxInf.Cstmr.PstlAdr.Prtry.BlokCd = item.BlokCd;
                    cstmrTxInf.Cstmr.PstlAdr.Prtry.SubDvsnCd = item.SubDvsnCd;
                    cstmrTxInf.Cstmr.PstlAdr.Prtry.DstCd = item.DstCd;
                    cstmrTxInf.Cstmr.PstlAdr.Prtry.PrvcCd = item.PrvcCd;
                    cstmrTxInf.Cstmr.PstlAdr.Prtry.CtryCd = item.CtryCd;
                    cstmrTxInf.Cstmr.PstlAdr.PstCd = item.PstCd;
                    cstmrTxInf.Cstmr.Gendr = item.Gendr;
                    cstmrTxInf.Cstmr.BirthDt = item.BirthDt;
                    cstmrTxInf.Cstmr.ReltnCd = item.ReltnCd;
                    cstmrTxInf.Cstmr.ReltnNm = item.ReltnNm;
                    cstmrTxInf.Cstmr.ReltnNmRegLang = item.ReltnNmRegLang;
                    cstmrTxInf.Cstmr.Ctg = item.Ctg;
                    cstmrTxInf.Cstmr.Rlg = item.Rlg;
                    cstmrTxInf.Cstmr.YrOfPs = item.YrOfPs;
                    cstmrTxInf.Cstmr.CtctDtls.PhneNb = item.PhneNb;
                    cstmrTxInf.Cstmr.CtctDtls.MobNb = item.MobNb;
                    cstmrTxInf.Cstmr.CtctDtls.EmailAdr = item.EmailAdr;
                    cstmrTxInf.Cstmr.CstmrAcct.CstmrAgt.FinInstnId.BICFI = item.BICFI;
                    cstmrTxInf.Cstmr.CstmrAcct.CstmrAgt.FinInstnId.BrnchId = item.BrnchId;
                    cstmrTxInf.Cstmr.CstmrAcct.AcctId.Othr.BBAN = item.BBAN;
                    cstmrTxInf.Cstmr.CstmrAcct.AcctId.Othr.SOSE = item.SOSE;
                    DbtBeneficiaries.CstmrDtls.CstmrInf.loopCstmrTxInf.Add(cstmrTxInf);
                }

                // Each file entry keeps the information id as its batch id, the path returned by
                // sftpXML, and the ids of the beneficiaries it contains.
                lstSftpFiles.Add(new sftpFiles()
                {
                    batchid = DbtBeneficiaries.CstmrDtls.CstmrInf.CstmrInfId,
                    filpath = sftpXML(ToXML(DbtBeneficiaries), DbtBeneficiaries.CstmrDtls.GrpHdr.MsgId, lstben[0].modeltype.ToString()),
                    connectedids = lstben.Select(o => o.BeneficiaryId).ToList()
                });
                // Each file is registered straight after it is written. The returned rows, which
                // carry FileName and FileId, are merged into dtFile for the lookup below.
                dtFile.Merge(insertIntoFileRegisterMIVIVO(new List<sftpFiles>() { lstSftpFiles.Last() }, "BeneficiaryData", lstben[0].modeltype.ToString()));


            }
            // Each record gets the FileId of the registered row whose FileName equals the name of
            // its file. If no row matches, FirstOrDefault gives 0.
            foreach (var sftpFile in lstSftpFiles)
            {
                foreach (var beneficiaryId in sftpFile.connectedids)
                {
                    benef.Where(o => o.BeneficiaryId == beneficiaryId).FirstOrDefault().fileId = dtFile.AsEnumerable().Where(o => o["FileName"].ToString() == Path.GetFileName(sftpFile.filpath)).Select(o => Convert.ToInt32(o["FileId"])).FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Writes the XML text to a path made of the BasePath setting, the source id, a fixed
        /// subfolder, the file name and ".xml", and returns that path. Model type "1" uses
        /// reatSourseSystemId and "2" uses sourseSystemId. For any other value the path stays empty
        /// and Path.GetDirectoryName throws ArgumentException. BasePath is joined without a
        /// separator, so the setting must end with one.
        /// </summary>
        string sftpXML(string xmlString, string fileName, string modelType)
        {


            string filePath = "";

            if (modelType == "1")
            {
                filePath = System.Configuration.ConfigurationManager.AppSettings["BasePath"] + System.Configuration.ConfigurationManager.AppSettings["reatSourseSystemId"] + "/BeneficiaryData/ToCPSMS/" + fileName + ".xml";

                       }
            if (modelType == "2")
            {
                filePath = System.Configuration.ConfigurationManager.AppSettings["BasePath"] + System.Configuration.ConfigurationManager.AppSettings["sourseSystemId"] + "/BeneficiaryData/ToCPSMS/" + fileName + ".xml";

                       }
            // CreateDirectory does nothing when the folder already exists. WriteAllText replaces
            // any file of the same name.
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, xmlString);
            return filePath;

        }
        /// <summary>
        /// Registers written files through InsertIntoSftpFileRegister. For each file it sends the
        /// name, type, comma-joined beneficiary ids, local path, batch id, and a remote path built
        /// from a fixed root, the source id and the file name. The source id follows the same
        /// model-type rule as generateFiles. The merged procedure results are returned so the
        /// caller can look up FileIds.
        /// </summary>
        private DataTable insertIntoFileRegisterMIVIVO(List<sftpFiles> lstSftp, string fileType, string modelType)
        {

            DataTable dt = new DataTable();
            StringBuilder stxml = new StringBuilder();
            stxml.Append("<rows>");
            OracleCommand orclcmd = new OracleCommand();
            int i = 0;
            string Src = modelType.ToString() == "1" ? ConfigurationManager.AppSettings["reatSourseSystemId"] : ConfigurationManager.AppSettings["sourseSystemId"];
            foreach (var sftpFile in lstSftp)
            {
                i++;
                stxml.Append("<xmldata>"
                       + " <fileName>" + Path.GetFileName(sftpFile.filpath) + "</fileName>"
                       + "<fileType>" + fileType + "</fileType>"
                       + "<afftectedIds>" + string.Join(",", sftpFile.connectedids) + "</afftectedIds>"
                       + "<filePath>" + sftpFile.filpath + "</filePath>"
                       + "<batchid>" + sftpFile.batchid + "</batchid>"
                       + "<sftpFilePath>" + "/CPSMS/" + Src + "/BeneficiaryData/ToCPSMS/" + Path.GetFileName(sftpFile.filpath) + "</sftpFilePath>"
                       + "</xmldata>");
                if (i % 1000 == 0 || i == lstSftp.Count)
                {
                    stxml.Append("</rows>");
                    orclcmd = new OracleCommand();
                    orclcmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = stxml.ToString();
                    dt.Merge(ClsOracleDataBase.GetDataTable("InsertIntoSftpFileRegister", orclcmd, ""));
                    stxml = new StringBuilder();
                    stxml.Append("<rows>");
                }
            }
            return dt;

        }
        /// <summary>
        /// Applies an approve or reject code to every record in selectedIds that the caller may
        /// currently approve, as filtered by getBnfs in ApproveReject mode. Workflow results set
        /// each record's status and the list is saved. An approval ("A") then runs Execute on the
        /// same ids. When nothing can be approved, an empty list is returned.
        /// </summary>
        [HttpPost]
        [Route("ApproveReject")]
        public IHttpActionResult ApproveReject(String userId, string selectedIds, string approveReject, Beneficiary Beneficiary)
        {
            try
            {

                clsEncr clst = new clsEncr();
                Beneficiary.userId = userId;
                Beneficiary.Action = "ApproveReject";
                Beneficiary.filterIds = selectedIds == "" ? "-1" : selectedIds;
                List<Beneficiary> lstben = getBnfs(Beneficiary).Benef;
                if (lstben.Count() != 0)
                {
                    List<approveRejectWorkflow> lstappRejWorkflow = new List<approveRejectWorkflow>();

                    foreach (var i in lstben)
                    {
                        approveRejectWorkflow appRejWorkflow = new approveRejectWorkflow();
                        appRejWorkflow.aproveReject = approveReject;
                        appRejWorkflow.moduleName = "Beneficiaries";
                        appRejWorkflow.modulePrimaryKey = i.BeneficiaryId;
                        // The caller id is decrypted for each record, so it must be encrypted text
                        // of an integer.
                        appRejWorkflow.userId = Convert.ToInt32(clst.DecryptStringAES(Beneficiary.userId));
                        appRejWorkflow.customerId = Convert.ToInt32(i.CustomerId);
                        lstappRejWorkflow.Add(appRejWorkflow);
                    }

                    // All entries go to the approveRejectWorkflow procedure together, split into
                    // batches of 1000 when there are more.
                    DataTable dtappRejWorkflow = getApproveRejectWorkflow(lstappRejWorkflow, "appRej");
                    foreach (DataRow dr in dtappRejWorkflow.Rows)
                    {
                        // Result rows are matched back to records by modulePrimaryKey. A reject
                        // sets "Rejected" whatever stage name comes back; otherwise the returned
                        // stage name becomes the status.
                        lstben.Where(p => p.BeneficiaryId.ToString() == dr["modulePrimaryKey"].ToString()).First().status = approveReject == "R" ? "Rejected" : dr["workFlowStageName"].ToString();
                        // lastActionBy is set on the request object, not on the records being
                        // saved, and that object is then passed into Execute.
                        Beneficiary.lastActionBy = userId;
                    }
                    updateBenef(lstben);
                    // Only an approval triggers execution; Execute queries the same ids again in
                    // Execute mode.
                    if(approveReject=="A")
                    {
                        Execute(userId, selectedIds, Beneficiary);
                    }
                    return Ok(lstben);
                }


                return Ok(new List<Beneficiary>());

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefApiController", "FT", ex);
                throw;
            }

        }

        /// <summary>
        /// Sends workflow entries as XML and returns the merged result rows. Action "appRej" calls
        /// approveRejectWorkflow and "get" calls GetWorkFlowStatus; any other value passes an empty
        /// procedure name. A modulePrimaryKey of 0 is left out of the entry, which is how getBnfs
        /// asks for permission before any record exists.
        /// </summary>
        public DataTable getApproveRejectWorkflow(List<approveRejectWorkflow> appRejWorkflow, string Action)
        {
            try
            {
                DataTable dt = new DataTable();
                StringBuilder stxml = new StringBuilder();
                stxml.Append("<rows>");
                OracleCommand orclcmd = new OracleCommand();
                int i = 0;

                foreach (approveRejectWorkflow E_ref in appRejWorkflow)
                {
                    i++;
                    stxml.Append("<xmldata>"
                           + " <moduleName>" + E_ref.moduleName + "</moduleName>" + (E_ref.modulePrimaryKey == 0 ? "" : "<modulePrimaryKey>" + E_ref.modulePrimaryKey.ToString() + "</modulePrimaryKey>")
                           + "<userId>" + E_ref.userId.ToString() + "</userId>"
                           + "<aproveReject>" + E_ref.aproveReject + "</aproveReject>"
                           + "<customerId>" + E_ref.customerId.ToString() + "</customerId>"
                       + "</xmldata>");
                    if (i % 1000 == 0 || i == appRejWorkflow.Count)
                    {
                        stxml.Append("</rows>");
                        orclcmd = new OracleCommand();
                        orclcmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = stxml.ToString();
                        dt.Merge(ClsOracleDataBase.GetDataTable(Action == "appRej" ? "approveRejectWorkflow" : (Action == "get" ? "GetWorkFlowStatus" : ""), orclcmd, ""));
                        stxml = new StringBuilder();
                        stxml.Append("<rows>");
                    }
                }
                return dt;

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefApiController", "GetAcccountList", ex);
                throw;
            }

        }

        /// <summary>
        /// Saves the given records through UPDATEBeneficiary in XML batches of 1000. Text fields
        /// pass through SecurityElement.Escape, which turns &amp;, &lt;, &gt;, double quote and
        /// apostrophe into entities, so A&amp;B is sent as A&amp;amp;B. Status and batch id are
        /// included and the birth date is reformatted to yyyy-MM-dd. userId is decrypted, so each
        /// record needs an encrypted user id and a non-null birth date string.
        /// </summary>
        public void updateBenef(List<Beneficiary> Benef)
        {
            try
            {
                clsEncr encr = new clsEncr();
                StringBuilder stxml = new StringBuilder();
                stxml.Append("<rows>");
                OracleCommand orclcmd = new OracleCommand();
                int i = 0;

                foreach (Beneficiary E_ref in Benef)
                {
                    i++;
                    stxml.Append("<xmldata>"
                           + " <BeneficiaryId>" + E_ref.BeneficiaryId.ToString() + "</BeneficiaryId>"
                           + "<OrgIdCd>" + System.Security.SecurityElement.Escape(E_ref.OrgIdCd) + "</OrgIdCd>"
                           + "<OrgIdNm>" + System.Security.SecurityElement.Escape(E_ref.OrgIdNm) + "</OrgIdNm>"
                           + "<OrgIdSchmeCd>" + System.Security.SecurityElement.Escape(E_ref.OrgIdSchmeCd) + "</OrgIdSchmeCd>"
                           + "<CstmrPurpCd>" + System.Security.SecurityElement.Escape(E_ref.CstmrPurpCd) + "</CstmrPurpCd>"
                           + "<CstmrPrTryId>" + System.Security.SecurityElement.Escape(E_ref.CstmrPrTryId) + "</CstmrPrTryId>"
                           + "<CPSMSId>" + System.Security.SecurityElement.Escape(E_ref.CPSMSId) + "</CPSMSId>"
                           + "<Tp>" + System.Security.SecurityElement.Escape(E_ref.Tp) + "</Tp>"
                           + "<Titl>" + System.Security.SecurityElement.Escape(E_ref.Titl) + "</Titl>"
                           + "<Nm>" + System.Security.SecurityElement.Escape(E_ref.Nm) + "</Nm>"
                           + "<NmRegLang>" + System.Security.SecurityElement.Escape(E_ref.NmRegLang) + "</NmRegLang>"
                           + "<AdrLine1>" + System.Security.SecurityElement.Escape(E_ref.AdrLine1) + "</AdrLine1>"
                           + "<AdrLine2>" + System.Security.SecurityElement.Escape(E_ref.AdrLine2) + "</AdrLine2>"
                           + "<AdrLine3>" + System.Security.SecurityElement.Escape(E_ref.AdrLine3) + "</AdrLine3>"
                           + "<LctnCd>" + System.Security.SecurityElement.Escape(E_ref.LctnCd) + "</LctnCd>"
                           + "<TwnCd>" + System.Security.SecurityElement.Escape(E_ref.TwnCd) + "</TwnCd>"
                           + "<BlokCd>" + System.Security.SecurityElement.Escape(E_ref.BlokCd) + "</BlokCd>"
                           + "<SubDvsnCd>" + System.Security.SecurityElement.Escape(E_ref.SubDvsnCd) + "</SubDvsnCd>"
                           + "<DstCd>" + System.Security.SecurityElement.Escape(E_ref.DstCd) + "</DstCd>"
                           + "<PrvcCd>" + System.Security.SecurityElement.Escape(E_ref.PrvcCd) + "</PrvcCd>"
                           + "<CtryCd>" + System.Security.SecurityElement.Escape(E_ref.CtryCd) + "</CtryCd>"
                           + "<PstCd>" + System.Security.SecurityElement.Escape(E_ref.PstCd) + "</PstCd>"
                           + "<Gendr>" + System.Security.SecurityElement.Escape(E_ref.Gendr) + "</Gendr>"
                           + "<BirthDt>" + (E_ref.BirthDt.ToString() == "" ? "" : Convert.ToDateTime(E_ref.BirthDt).ToString("yyyy-MM-dd")) + "</BirthDt>"
                           + "<ReltnCd>" + System.Security.SecurityElement.Escape(E_ref.ReltnCd) + "</ReltnCd>"
                           + "<ReltnNm>" + System.Security.SecurityElement.Escape(E_ref.ReltnNm) + "</ReltnNm>"
                           + "<ReltnNmRegLang>" + System.Security.SecurityElement.Escape(E_ref.ReltnNmRegLang) + "</ReltnNmRegLang>"
                           + "<Ctg>" + System.Security.SecurityElement.Escape(E_ref.Ctg) + "</Ctg>"
                           + "<Rlg>" + System.Security.SecurityElement.Escape(E_ref.Rlg) + "</Rlg>"
                           + "<YrOfPs>" + System.Security.SecurityElement.Escape(E_ref.YrOfPs) + "</YrOfPs>"
                           + "<PhneNb>" + System.Security.SecurityElement.Escape(E_ref.PhneNb) + "</PhneNb>"
                           + "<MobNb>" + System.Security.SecurityElement.Escape(E_ref.MobNb) + "</MobNb>"
                           + "<EmailAdr>" + System.Security.SecurityElement.Escape(E_ref.EmailAdr) + "</EmailAdr>"
                           + "<BICFI>" + System.Security.SecurityElement.Escape(E_ref.BICFI.ToString()) + "</BICFI>"
                           + "<BrnchId>" + System.Security.SecurityElement.Escape(E_ref.BrnchId) + "</BrnchId>"
                           + "<BBAN>" + System.Security.SecurityElement.Escape(E_ref.BBAN) + "</BBAN>"
                           + "<SOSE>" + System.Security.SecurityElement.Escape(E_ref.SOSE) + "</SOSE>"
                           + "<fileId>" + E_ref.fileId.ToString() + "</fileId>"
                           + "<Status>" + System.Security.SecurityElement.Escape(E_ref.status) + "</Status>"
                           + "<isExecuted>" + E_ref.isExecuted.ToString() + "</isExecuted>"
                           + "<batchId>" + System.Security.SecurityElement.Escape(E_ref.batchId) + "</batchId>"
                           + "<userId>" + encr.DecryptStringAES(E_ref.userId) + "</userId>"
                       + "</xmldata>");
                    if (i % 1000 == 0 || i == Benef.Count)
                    {
                        stxml.Append("</rows>");
                        orclcmd = new OracleCommand();
                        orclcmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = stxml.ToString();
                        ClsOracleDataBase.GetDataSet("UPDATEBeneficiary", orclcmd);
                        stxml = new StringBuilder();
                        stxml.Append("<rows>");
                    }
                }

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefApiController", "updateBenef", ex);
                throw;
            }
        }

        /// <summary>
        /// Serializes an object with XmlSerializer and then edits the text. The loopCstmrTxInf
        /// wrapper tags are removed so each transaction element sits directly under its parent. The
        /// xsi namespace declaration is replaced with the request's default namespace, and the xsd
        /// declaration is dropped. These replacements depend on the exact text that XmlSerializer
        /// writes.
        /// </summary>
        public string ToXML(Object o)
        {
            using (StringWriter stringwriter = new System.IO.StringWriter())
            {
                var serializer = new XmlSerializer(o.GetType());
                serializer.Serialize(stringwriter, o);
                return stringwriter.ToString().Replace("<loopCstmrTxInf>", "").Replace("</loopCstmrTxInf>", "").Replace("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", "xmlns=\"http://cpsms.nic.in/BeneficiaryDataRequest\"").Replace("xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"", "");
            }



        }


        /// <summary>
        /// Saves uploaded files under ~/ImportFiles. It returns the last saved name, null when
        /// nothing was saved, or a fixed error text after logging an exception, so the caller gets
        /// a string in every case.
        /// </summary>
        [HttpPost]
        [Authorize]
        [Route("PostFile")]
        public string PostFile()
        {
            try
            {

                var filePath = HttpContext.Current.Server.MapPath("~/ImportFiles/");
                // File.Exists returns false for a folder, so CreateDirectory runs on every call;
                // it does nothing when the folder already exists.
                if (!System.IO.File.Exists(filePath))
                {
                    string pathSTring = filePath;
                    System.IO.Directory.CreateDirectory(pathSTring);

                }
                string fName = null;
                HttpRequest httpRequest = HttpContext.Current.Request;
                if (httpRequest.Files.Count > 0)
                {

                    List<String> lstFilePath = new List<String>();

                    foreach (string file in httpRequest.Files)
                    {
                        var postedFile = httpRequest.Files[file];
                        string filename = Path.GetFileNameWithoutExtension(postedFile.FileName);
                        string extension = Path.GetExtension(postedFile.FileName);
                        // Files whose extension CommanCls.IsServerExecutable reports are skipped
                        // and not saved.
                        if (CommanCls.IsServerExecutable(extension))
                        {
                            continue;
                        }
                        // A GUID and the current date are added to each stored name, so list.xlsx
                        // becomes list_<guid>_<dd-MM-yyyy>.xlsx and repeated uploads do not
                        // overwrite each other.
                        string firstName = filename + "_" + Guid.NewGuid().ToString() + "_" + DateTime.Now.ToString("dd-MM-yyyy") + extension;
                        var postedFilePath = HttpContext.Current.Server.MapPath("~/ImportFiles/" + firstName);
                        postedFile.SaveAs(postedFilePath);
                        lstFilePath.Add(postedFilePath);
                        fName = firstName;

                    }

                }

                return fName;
            }


            catch (Exception ex)
            {
                CommanCls.logerrors("BenefApiController", "PostFile", ex);
                return "Something went wrong";
            }
        }


        /// <summary>
        /// Loads the named import file for the Beneficiaries module through ImportOracBAL and
        /// returns the rows that class reads back for the user. userId is passed on as received,
        /// without decryption.
        /// </summary>
        [Route("GetAndInsertImportFileData")]
        [HttpGet]
        public IHttpActionResult GetAndInsertImportFileData(string userId, string fileName)
        {

            try
            {
                ImportOracBAL objimportbal = new ImportOracBAL();

                int res = objimportbal.InsertImportData(fileName, userId, "Beneficiaries");
                DataTable result = objimportbal.GetImportFileData(userId, "Beneficiaries");

                return Ok(result);

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefApiController", "GetAndInsertImportFileData", ex);
                throw ex;
            }
        }


        /// <summary>
        /// Bulk import. It checks the header names, validates and converts rows through GetXmlPath,
        /// and calls UDPUploadBenef only when every row passed. The response is a StringBuilder
        /// whose text starts with a colour, then ",@", a summary, and the per-row messages that
        /// GetXmlPath collected.
        /// </summary>
        [Route("UploadBenefFromService")]
        [HttpPost]
        public IHttpActionResult UploadBenefFromService(List<UploadBenef> uploadBenef, string headerColumns, string UserId, string FileName, int importId)
        {


            UserMasterOrclBAL objUserMasterOrclBAL = new UserMasterOrclBAL();
            // The stored name becomes name_timestamp_importId.ext, using the parts before and
            // after the first dot: list.xlsx with import 4 becomes
            // list_<ddMMyyyyhhmmssfff>_4.xlsx. A name with no dot makes fileExt[1] throw before
            // the try block, so that error is not logged here. For a name with two dots, the text
            // after the second dot is left out.
            string[] fileExt = FileName.Split(Convert.ToChar("."));
            FileName = fileExt[0] + "_" + DateTime.Now.ToString("ddMMyyyyhhmmssfff") + "_" + importId + "." + fileExt[1];
            string res = string.Empty;
            StringBuilder returnResult = new StringBuilder();
            try
            {
                bool IsImport = true;
                List<string> lstcolHeader = new List<string>();

                // Allowed header names. Uploaded headers must match them exactly, including case,
                // spaces and punctuation such as "Country (must be 91)".
                lstcolHeader.Add("ExistingBeneficiaryinMIVIVO");
                lstcolHeader.Add("MIVIVOBeneficiaryCode");
                lstcolHeader.Add("CustomerName");
                lstcolHeader.Add("AgencyID");
                lstcolHeader.Add("AgencyName");
                lstcolHeader.Add("SchemeCode");
                lstcolHeader.Add("SchemeSpecificID");
                lstcolHeader.Add("BeneficiaryType");
                lstcolHeader.Add("BeneficiaryTitle");
                lstcolHeader.Add("BeneficiaryName");
                lstcolHeader.Add("BeneficiaryNameInRegional");
                lstcolHeader.Add("AddressLine1");
                lstcolHeader.Add("AddressLine2");
                lstcolHeader.Add("AddressLine3");
                lstcolHeader.Add("VillageCode");
                lstcolHeader.Add("TownCode");
                lstcolHeader.Add("BlockCode");
                lstcolHeader.Add("TehsilCode");
                lstcolHeader.Add("StateLGDCode");
                lstcolHeader.Add("DistrictLGDCode");
                lstcolHeader.Add("Country (must be 91)");
                lstcolHeader.Add("PinCode");
                lstcolHeader.Add("Gender(M/F/T/N)");
                lstcolHeader.Add("DateOfBirth");
                lstcolHeader.Add("F-M-H-Flag");
                lstcolHeader.Add("Father/Mother/HusbandName");
                lstcolHeader.Add("Father/Mother/HusbandNameInRegional");
                lstcolHeader.Add("Category");
                lstcolHeader.Add("Religion");
                lstcolHeader.Add("YearOfPassing");
                lstcolHeader.Add("PhoneNumber");
                lstcolHeader.Add("MobileNumber");
                lstcolHeader.Add("E-Mail");
                lstcolHeader.Add("BankName");
                lstcolHeader.Add("BranchID");
                lstcolHeader.Add("BankAccountNumber");
                lstcolHeader.Add("AadhaarNumber");


                StringBuilder columnListNotBelong = new StringBuilder();
                string[] colName = headerColumns.Split(',');


                // Every supplied header must be in the allowed list, but headers from the list may
                // be missing. Any unknown header stops the import and is named in the red message.
                foreach (string col in colName)
                {
                    if (!lstcolHeader.Contains(col))
                    {
                        IsImport = false;
                        columnListNotBelong.Append(col + ", ");
                    }
                }
                if (IsImport)
                {

                    // GetXmlPath returns the rows XML itself, not a file path. It also appends
                    // validation messages to returnResult and counts accepted rows in rowCount.
                    string xmlPath = GetXmlPath(uploadBenef, headerColumns, ref returnResult, FileName, UserId, importId);


                    if (xmlPath.Length > 0)
                    {

                        // All or nothing: the procedure runs only when every uploaded row passed
                        // validation. For example, 10 rows with 9 accepted set msg to "0", and
                        // nothing is imported.
                        if (uploadBenef.Count() == rowCount)
                        {
                            orclcmd = new OracleCommand();
                            orclcmd.Parameters.Add("v_UploadBenefXml", OracleDbType.Clob).Value = xmlPath;
                            orclcmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                            orclcmd.Parameters.Add("v_Cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                            DataTable dtt = new DataTable();
                            dtt = ClsOracleDataBase.GetDataTable("UDPUploadBenef", orclcmd, "uploadBenef");
                            // The Message column of the first result row holds the number of
                            // imported rows as text, which chooses the colour below.
                            msg = Convert.ToString(dtt.Rows[0]["Message"]);
                            ImportOracBAL objimportbal = new ImportOracBAL();
                            // The import record is updated with a blank error path and the
                            // uploaded row count.
                            objimportbal.UpdateImportData(FileName, UserId, " ", uploadBenef.Count(), importId, ClsOracleDataBase.getConnection());
                        }
                        else
                        {
                            msg = "0";
                        }

                        // Summary colour: "0" gives Red, a count equal to the number of uploaded
                        // rows gives Green, and any other count gives Orange. For example, "7" of
                        // 10 reads "Records 7 / 10 imported". A message that is not a number makes
                        // Convert.ToInt32 throw.
                        if (msg == "0")
                        {
                            returnResult.Insert(0, "Red,@" + "Records " + msg + " / " + uploadBenef.Count + " imported, Please see below details for Failed records" + ",<br/> <b>Import Summary</b> <br/> ");
                        }
                        else if (Convert.ToInt32(msg) == uploadBenef.Count)
                        {
                            returnResult.Insert(0, "Green,@" + "Records " + msg + " / " + uploadBenef.Count + " imported" + ",<br/>");
                        }
                        else
                        {
                            returnResult.Insert(0, "Orange,@" + "Records " + msg + " / " + uploadBenef.Count + " imported, Please see below details for Failed records" + ",<br/> <b>Import Summary</b> <br/>");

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
                    // Unknown headers produce one red message listing them, each one followed by a
                    // comma.
                    returnResult.Insert(0, "Red,@" + columnListNotBelong.ToString() + " Column does not belong to the table " + ",<br/>");
                }





            }

            catch (Exception ex)
            {
                CommanCls.logerrors("BenefApiController", "UploadBenef", ex);
                throw;
            }
            return Ok(returnResult);

        }





        /// <summary>
        /// Validates each uploaded row and returns an XML document with one Rows element per valid
        /// row, adding a message to returnResult for each failed check. Customers and the village,
        /// town, block and tehsil lists are loaded once before the loop; district and state lists
        /// are loaded for each row. When there is any message and ImportId is positive, the
        /// messages are also written to an error file that is recorded against the import.
        /// </summary>
        public string GetXmlPath(List<UploadBenef> Benef, string headerColumns, ref StringBuilder returnResult, string fileName, string UserId, int ImportId)
        {
            int count = 1;
            String modelType ="";
            StringBuilder strXml = new StringBuilder();
            OracleCommand orclcmd = new OracleCommand();
            orclcmd.Parameters.Add("p_Userid", OracleDbType.Int32).Value = UserId;
            List<CustomerModel> lstCustomerList = new List<CustomerModel>();
            List<villagelist> lstVillagelist = new List<villagelist>();
            List<townlist> lsttownlist = new List<townlist>();
            List<blocklist> lstblocklist = new List<blocklist>();
            List<tehsillist> lsttehdillist = new List<tehsillist>();
            List<districtlist> lstdistrictlist = new List<districtlist>();
            List<statelist> statelist = new List<statelist>();
            CustomerMasterOrclBAL custOrcl = new CustomerMasterOrclBAL();
            clsEncr encr = new clsEncr();
            // GetCustomerListsForBenefBulkUpd expects an encrypted id, so the plain UserId is
            // encrypted first. UserId must be integer text.
            lstCustomerList = GetCustomerListsForBenefBulkUpd(encr.EncryptStringAES(UserId));
           

            // Village, town, block and tehsil lists are fetched once per upload and reused for
            // every row.
            lstVillagelist = GetVillageCodeList1();

            lsttownlist = GetTownCodeList1();

            lstblocklist = GetBlockCodeList1();

            lsttehdillist = GetTehsilCode1();

            try
            {
                strXml.Append("<UploadBenef>");

                foreach (UploadBenef item in Benef)
                {
                    // Every field is HTML-encoded before validation, so markup characters appear
                    // as entities in the XML, and lengths are measured on the encoded text: "A&B"
                    // has length 7 after encoding. A null field stays null, and a later .Length
                    // check on it throws, which the catch below handles.
                    item.ExistingBeneficiaryinMIVIVO = WebUtility.HtmlEncode(item.ExistingBeneficiaryinMIVIVO);
                    item.CPSMSId = WebUtility.HtmlEncode(item.CPSMSId);
                    item.CustomerName = WebUtility.HtmlEncode(item.CustomerName);
                    item.OrgIdCd = WebUtility.HtmlEncode(item.OrgIdCd);
                    item.OrgIdNm = WebUtility.HtmlEncode(item.OrgIdNm);
                    item.OrgIdSchmeCd = WebUtility.HtmlEncode(item.OrgIdSchmeCd);
                    item.CstmrPrTryId = WebUtility.HtmlEncode(item.CstmrPrTryId);
                    item.Tp = WebUtility.HtmlEncode(item.Tp);
                    item.Titl = WebUtility.HtmlEncode(item.Titl);
                    item.Nm = WebUtility.HtmlEncode(item.Nm);
                    item.NmRegLang = WebUtility.HtmlEncode(item.NmRegLang);
                    item.AdrLine1 = WebUtility.HtmlEncode(item.AdrLine1);
                    item.AdrLine2 = WebUtility.HtmlEncode(item.AdrLine2);
                    item.AdrLine3 = WebUtility.HtmlEncode(item.AdrLine3);
                    item.LctnCd = WebUtility.HtmlEncode(item.LctnCd);
                    item.TwnCd = WebUtility.HtmlEncode(item.TwnCd);
                    item.BlokCd = WebUtility.HtmlEncode(item.BlokCd);
                    item.SubDvsnCd = WebUtility.HtmlEncode(item.SubDvsnCd);
                    item.DstCd = WebUtility.HtmlEncode(item.DstCd);
                    item.PrvcCd = WebUtility.HtmlEncode(item.PrvcCd);
                    item.CtryCd = WebUtility.HtmlEncode(item.CtryCd);
                    item.PstCd = WebUtility.HtmlEncode(item.PstCd);
                    item.Gendr = WebUtility.HtmlEncode(item.Gendr);
                    item.BirthDt = WebUtility.HtmlEncode(item.BirthDt);
                    item.ReltnCd = WebUtility.HtmlEncode(item.ReltnCd);
                    item.ReltnNm = WebUtility.HtmlEncode(item.ReltnNm);
                    item.ReltnNmRegLang = WebUtility.HtmlEncode(item.ReltnNmRegLang);
                    item.Ctg = WebUtility.HtmlEncode(item.Ctg);
                    item.Rlg = WebUtility.HtmlEncode(item.Rlg);
                    item.YrOfPs = WebUtility.HtmlEncode(item.YrOfPs);
                    item.PhneNb = WebUtility.HtmlEncode(item.PhneNb);
                    item.MobNb = WebUtility.HtmlEncode(item.MobNb);
                    item.EmailAdr = WebUtility.HtmlEncode(item.EmailAdr);
                    item.BICFI = WebUtility.HtmlEncode(item.BICFI);
                    item.BrnchId = WebUtility.HtmlEncode(item.BrnchId);
                    item.BBAN = WebUtility.HtmlEncode(item.BBAN);
                    item.SOSE = WebUtility.HtmlEncode(item.SOSE);

                    // The district list depends on the row's state code, so it is fetched for each
                    // row. A state code that is not a number makes GetDistrictCodeList1 throw.
                    lstdistrictlist = GetDistrictCodeList1(item.PrvcCd);
                    statelist = GetStateCodeList1();
                    // In this loop a true IsImport marks the row as failed. Every check below runs
                    // regardless, so one row can collect several messages.
                    bool IsImport = false; 
                    orclcmd = new OracleCommand();
                    orclcmd.Parameters.Add("v_CustomerName", OracleDbType.Varchar2).Value = item.CustomerName;

                    orclcmd.Parameters.Add("v_Cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    // Looks up the row's model type by customer name; an empty value means "2". If
                    // no row comes back, modelType keeps the value from the previous uploaded row,
                    // or "" for the first row.
                    DataTable msg = ClsOracleDataBase.GetDataTable("GETMODELTYPEBYNOPFMS", orclcmd, "");
                    if (msg.Rows.Count > 0)
                    {                      
                        modelType = (msg.Rows[0][0].ToString() == "" ? "2" : msg.Rows[0][0].ToString());
                    }

                    // ExistingBeneficiaryinMIVIVO must be exactly "Yes" or "No". "Yes" requires a
                    // CPSMSId, and "No" requires CPSMSId to be empty.
                    if (!(item.ExistingBeneficiaryinMIVIVO == "Yes" || item.ExistingBeneficiaryinMIVIVO == "No"))
                    {
                        returnResult.Append(count + " Existing Beneficiary in MIVIVO is Invalid. \r\n");
                        IsImport = true;
                    }
                    else if (string.IsNullOrEmpty(item.CPSMSId) && item.ExistingBeneficiaryinMIVIVO == "Yes" )
                    {
                        returnResult.Append(count + " MIVIVO  Beneficiary Code is required. \r\n");
                        IsImport = true;
                    }
                    else if (item.ExistingBeneficiaryinMIVIVO == "No" && item.CPSMSId != "")
                    {
                        returnResult.Append(count + " MIVIVO  Beneficiary Code is not required. \r\n");
                        IsImport = true;
                    }



                    ////validate CustomerName
                    if (string.IsNullOrEmpty(item.CustomerName))
                    {
                        // The customer name must match, exactly and after HTML encoding, a name
                        // from the user's customer list. The 100-character limit is only checked
                        // when that match succeeds.
                        returnResult.Append(count + " Customer Name is required. \r\n");
                        IsImport = true;
                    }
                    else if (lstCustomerList.Where(i => i.CustomerName == item.CustomerName).Count() == 0)
                    {
                        returnResult.Append(count + " Customer Name is Invalid. \r\n");
                        IsImport = true;
                    }

                    else if (item.CustomerName.Length > 100)
                    {
                        returnResult.Append(count + " Customer Name should be less than 100 Character. \r\n");
                        IsImport = true;
                    }
                    


                    //validate AgencyID
                    if (string.IsNullOrEmpty(item.OrgIdCd) &&  modelType != "9" )
                    {
                        returnResult.Append(count + " Agency ID is required. \r\n");
                        IsImport = true;
                    }
                    else if (item.OrgIdCd.Length > 100)
                    {
                        returnResult.Append(count + " Agency ID should be less than 100 Character. \r\n");
                        IsImport = true;
                    }
                    //validate AgencyName
                    if (item.OrgIdNm.Length > 200)
                    {
                        returnResult.Append(count + " Agency Name should be less than 200 Character. \r\n");
                        IsImport = true;
                    }

                    //validate SchemeCode
                    if (string.IsNullOrEmpty(item.OrgIdSchmeCd))
                    {
                        returnResult.Append(count + " Scheme Code is required. \r\n");
                        IsImport = true;
                    }
                    else if (item.OrgIdSchmeCd.Length > 25)
                    {
                        returnResult.Append(count + " Scheme Code should be less than 25 Character. \r\n");
                        IsImport = true;
                    }

                    ////validate SchemeSpecificID
                    if (string.IsNullOrEmpty(item.CstmrPrTryId) && modelType != "9" )
                    {
                        returnResult.Append(count + " Scheme Specific ID is required. \r\n");
                        IsImport = true;
                    }
                    else if (item.CstmrPrTryId.Length > 100)
                    {
                        returnResult.Append(count + " Scheme Specific ID should be less than 100 Character. \r\n");
                        IsImport = true;
                    }

                    //validate BeneficiaryType
                    if (string.IsNullOrEmpty(item.Tp) && modelType != "9" )
                    {
                        returnResult.Append(count + " Beneficiary Type is required. \r\n");
                        IsImport = true;
                    }
                    else if (item.Tp.Length > 10)
                    {
                        returnResult.Append(count + " Beneficiary Type should be less than 10 Character. \r\n");
                        IsImport = true;
                    }
                    //validate BeneficiaryTitle
                    if (item.Titl.Length > 10)
                    {
                        returnResult.Append(count + " Beneficiary Title should be less than 10 Character. \r\n");
                        IsImport = true;
                    }


                    //validate BeneficiaryName
                    if (string.IsNullOrEmpty(item.Nm))
                    {
                        returnResult.Append(count + " Beneficiary Name is required. \r\n");
                        IsImport = true;
                    }
                    else if (item.Nm.Length > 100)
                    {
                        returnResult.Append(count + " Beneficiary Name should be less than 100 Character. \r\n");
                        IsImport = true;
                    }
                    //validate BeneficiaryNameInRegional
                    if (item.NmRegLang.Length > 200)
                    {
                        returnResult.Append(count + " Beneficiary Name in Local Language should be less than 200 Character. \r\n");
                        IsImport = true;
                    }

                    //validate AddressLine1
                    if (string.IsNullOrEmpty(item.AdrLine1) && modelType != "9")
                    {
                        returnResult.Append(count + " Address Line 1 is required. \r\n");
                        IsImport = true;
                    }
                    else if (item.AdrLine1.Length > 150)
                    {
                        returnResult.Append(count + " Address Line 1 should be less than 150 Character. \r\n");
                        IsImport = true;
                    }

                    //validate AddressLine2
                    if (item.AdrLine2.Length > 50)
                    {
                        returnResult.Append(count + " Address Line 2 should be less than 50 Character. \r\n");
                        IsImport = true;
                    }

                    //validate AddressLine3
                    if (item.AdrLine3.Length > 50)
                    {
                        returnResult.Append(count + " Address Line should be less than 50 Character. \r\n");
                        IsImport = true;
                    }

                    //validate VillageCode 
                    if (!string.IsNullOrEmpty(item.LctnCd))
                    {
                        // Village, town, block and tehsil codes are optional. When given, each
                        // must be at most 12 characters and appear in its reference list.
                        // Convert.ToInt32 throws on text that is not a number, which ends the loop
                        // through the catch below.
                        if (item.LctnCd.Length > 12)
                        {
                            returnResult.Append(count + " Village Code should be less than 12 Character. \r\n");
                            IsImport = true;
                        }
                        
                        
                        else if (lstVillagelist.Where(i => i.villagelgdcode == Convert.ToInt32(item.LctnCd)).Count() == 0)
                        {
                            returnResult.Append(count + " Village code is Invalid. \r\n");
                            IsImport = true;
                        }
                    }

                    //validate TownCode
                    if (!string.IsNullOrEmpty(item.TwnCd))
                    {
                        if (item.TwnCd.Length > 12)
                        {
                            returnResult.Append(count + " Town Code should be less than 12 Character. \r\n");
                            IsImport = true;
                        }
                        else if (lsttownlist.Where(i => i.townlgdcode == Convert.ToInt32(item.TwnCd)).Count() == 0)
                        {
                            returnResult.Append(count + " Twon code is Invalid. \r\n");
                            IsImport = true;
                        }
                    }

                    //validate BlockCode
                    if (!string.IsNullOrEmpty(item.BlokCd))
                    {
                        if (item.BlokCd.Length > 12)
                        {
                            returnResult.Append(count + " Block Code should be less than 12 Character. \r\n");
                            IsImport = true;
                        }
                        else if (lstblocklist.Where(i => i.blocklgdcode == Convert.ToInt32(item.BlokCd)).Count() == 0)
                        {
                            returnResult.Append(count + " Block code is Invalid. \r\n");
                            IsImport = true;
                        }
                    }
                    //validate TehsilCode
                    if (!string.IsNullOrEmpty(item.SubDvsnCd))
                    {
                        if (item.SubDvsnCd.Length > 12)
                        {
                            returnResult.Append(count + " Tehsil Code should be less than 12 Character. \r\n");
                            IsImport = true;
                        }
                        else if (lsttehdillist.Where(i => i.tehsillgdcode == Convert.ToInt32(item.SubDvsnCd)).Count() == 0)
                        {
                            returnResult.Append(count + " Tehsil code is Invalid. \r\n");
                            IsImport = true;
                        }
                    }

                    //validate DistrictLGD Code
                    if (string.IsNullOrEmpty(item.DstCd))
                    {
                        // District and state codes are required. The district code must be at most
                        // 5 characters and appear in the district list for the row's state. The
                        // state code must be at most 3 characters and appear in the state list.
                        returnResult.Append(count + " District LGD Code is required. \r\n");
                        IsImport = true;
                    }
                    else if (item.DstCd.Length > 5)
                    {
                        returnResult.Append(count + " District LGD code should be less than 5 Character. \r\n");
                        IsImport = true;
                    }
                    else if (lstdistrictlist.Where(i => i.districtlgdcode == Convert.ToInt32(item.DstCd)).Count() == 0)
                    {
                        returnResult.Append(count + " District LGD code is Invalid. \r\n");
                        IsImport = true;
                    }
                    //validate StateLGD Code
                    if (string.IsNullOrEmpty(item.PrvcCd))
                    {
                        returnResult.Append(count + " State LGD Code is required. \r\n");
                        IsImport = true;
                    }
                    else if (item.PrvcCd.Length > 3)
                    {
                        returnResult.Append(count + " State LGD code should be less than 3 Character. \r\n");
                        IsImport = true;
                    }
                    else if (statelist.Where(i => i.statelgdcode == Convert.ToInt32(item.PrvcCd)).Count() == 0)
                    {
                        returnResult.Append(count + " State LGD code is Invalid. \r\n");
                        IsImport = true;
                    }

                    //Validate Country Code;
                    if (item.CtryCd != "91")
                    {
                        // The country code must be exactly "91"; an empty value is also rejected.
                        returnResult.Append(count + " Country code should be 91. \r\n");
                        IsImport = true;

                    }

                    //validate PinCode
                    if (!string.IsNullOrEmpty(item.PstCd) && item.PstCd.Length != 6)
                    {
                        // A pin code, when given, must be exactly 6 characters.
                        returnResult.Append(count + " Pin Code Code length should be 6. \r\n");
                        IsImport = true;
                    }

                    //Vallidate Gender
                    if (string.IsNullOrEmpty(item.Gendr))
                    {
                        returnResult.Append(count + " Geneder is required. \r\n");
                        IsImport = true;
                    }
                    else if (item.Gendr.Length > 1)
                    {
                        returnResult.Append(count + " Gender should be less than 1 Character. \r\n");
                        IsImport = true;
                    }

                    //validate BirthDate
                    if (!string.IsNullOrEmpty(item.BirthDt))
                    {
                        // A birth date must parse with Convert.ToDateTime and fall before today.
                        // Text that cannot be parsed throws and is caught below.
                        if (Convert.ToDateTime(item.BirthDt) >= DateTime.Today)
                        {
                            returnResult.Append(count + " Provide valid Date of Birth. \r\n");
                            IsImport = true;
                        }
                    }

                    //validate F-M-H-Flag
                    if (!string.IsNullOrEmpty(item.ReltnCd))
                    {
                        if (item.ReltnCd.Length > 1)
                        {
                            returnResult.Append(count + " F-M-H-Flag should be less than 1 Character. \r\n");
                            IsImport = true;
                        }
                    }
                    //validate Father/Mother/HusbandName
                    if (item.ReltnNm.Length > 100)
                    {
                        returnResult.Append(count + " F/M/H Name should be less than 100 Character. \r\n");
                        IsImport = true;
                    }
                    //validate Father/Mother/HusbandNameInRegional
                    if (item.ReltnNmRegLang.Length > 200)
                    {
                        returnResult.Append(count + " F/M/H Name in Local Language should be less than 200 Character. \r\n");
                        IsImport = true;
                    }

                    //validate Category
                    if (string.IsNullOrEmpty(item.Ctg) && modelType != "9")
                    {
                        returnResult.Append(count + " Category is required. \r\n");
                        IsImport = true;
                    }
                    else if (item.Ctg.Length > 20)
                    {
                        returnResult.Append(count + " Category should be less than 20 Character. \r\n");
                        IsImport = true;
                    }

                    //validate Religion
                    if (item.Rlg.Length > 20)
                    {
                        returnResult.Append(count + " Religion should be less than 20 Character. \r\n");
                        IsImport = true;
                    }

                    //validate YearOfPassing
                    if (!string.IsNullOrEmpty(item.YrOfPs) && item.YrOfPs.Length != 4)
                    {
                        // Optional fields with fixed lengths: year of passing must be 4
                        // characters, and mobile and phone numbers must each be 10 characters when
                        // given.
                        returnResult.Append(count + " Year Of Passing should be 4 Character. \r\n");
                        IsImport = true;
                    }

                    //Validate MobileNumber
                    if (!string.IsNullOrEmpty(item.MobNb) && item.MobNb.Length != 10)
                    {
                        returnResult.Append(count + " Mobile Number length should be 10. \r\n");
                        IsImport = true;
                    }

                    //validate PhoneNumber
                    if (!string.IsNullOrEmpty(item.PhneNb) && item.PhneNb.Length != 10)
                    {
                        returnResult.Append(count + " Phone Number length should be 10. \r\n");
                        IsImport = true;
                    }

                    //Vaidate Email
                    if (!string.IsNullOrEmpty(item.EmailAdr))
                    {
                        string pattern = @"^[a-z][a-z|0-9|]*([_][a-z|0-9]+)*([.][a-z|0-9]+([_][a-z|0-9]+)*)?@[a-z][a-z|0-9|]*\.([a-z][a-z|0-9]*(\.[a-z][a-z|0-9]*)?)$";
                        Match match = Regex.Match(item.EmailAdr, pattern, RegexOptions.IgnoreCase);
                        if (item.EmailAdr.Length > 200)
                        {
                            returnResult.Append(count + " E-Mail should be less than 200 Character. \r\n");
                            IsImport = true;
                        }
                        if (!match.Success)
                        {
                            returnResult.Append(count + " Provide valid email address. \r\n");
                            IsImport = true;
                        }
                    }
                    //Vaidate BankName
                    if (string.IsNullOrEmpty(item.BICFI) && string.IsNullOrEmpty(item.SOSE))
                    {
                        // For every model type, bank name, branch id and account number may each
                        // be empty only when SOSE is given. A branch id, when given, must be
                        // exactly 11 characters, and an account number at most 35.
                        returnResult.Append(count + " Bank Name or Aadhaar Number is required. \r\n");
                        IsImport = true;
                    }
                    else if (item.BICFI.Length > 100)
                    {
                        returnResult.Append(count + " Bank Name should be less than 100 Character. \r\n");
                        IsImport = true;
                    }

                    //Vaidate BranchID
                    if (string.IsNullOrEmpty(item.BrnchId) && string.IsNullOrEmpty(item.SOSE))
                    {
                        returnResult.Append(count + " Bank Branch ID or Aadhaar Number is required. \r\n");
                        IsImport = true;
                    }
                    else if (!string.IsNullOrEmpty(item.BrnchId) && item.BrnchId.Length != 11)
                    {
                        returnResult.Append(count + " Bank Branch ID should be 11 Character. \r\n");
                        IsImport = true;
                    }

                    //Vaidate BankAccountNumber
                    if (string.IsNullOrEmpty(item.BBAN) && string.IsNullOrEmpty(item.SOSE))
                    {
                        returnResult.Append(count + " Bank Account Number or Aadhaar Number is required. \r\n");
                        IsImport = true;
                    }
                    else if (item.BBAN.Length > 35)
                    {
                        returnResult.Append(count + " Bank Account Number should be less than 35 Character. \r\n");
                        IsImport = true;
                    }

                    if (string.IsNullOrEmpty(item.SOSE))
                    {
                        // When SOSE is empty, all three bank fields are required unless the model
                        // type is 9.
                        if ((string.IsNullOrEmpty(item.BICFI) || string.IsNullOrEmpty(item.BrnchId) || string.IsNullOrEmpty(item.BBAN)) && modelType!="9")
                        {
                            returnResult.Append(count + " Aadhaar Number or Bank Details is required. \r\n");
                            IsImport = true;
                        }
                    }
                    //Vaidate Aadhaar
                    if (!string.IsNullOrEmpty(item.SOSE) && item.SOSE.Length != 12)
                    {
                        // SOSE, when given, must be exactly 12 characters.
                        returnResult.Append(count + " Aadhaar Number should be 12 Character. \r\n");
                        IsImport = true;

                    }

                    if (!IsImport)
                    {
                        // An accepted row gets its CustomerId by decrypting the CustPkId of the
                        // matching customer. CPSMSId is kept only for "Yes" rows, and the birth
                        // date is rewritten as day, month abbreviation from the current culture,
                        // and four-digit year.
                        item.CustomerId = lstCustomerList.Where(i => i.CustomerName == item.CustomerName).Select(i => Convert.ToInt32(encr.DecryptStringAES(i.CustPkId))).FirstOrDefault();                        
                        strXml.Append(
                                "<Rows> <CustomerId>" + item.CustomerId.ToString() + "</CustomerId>" +
                                "<CPSMSId>" + (item.ExistingBeneficiaryinMIVIVO == "Yes" ? item.CPSMSId : "") + "</CPSMSId>" +
                                "<CustomerName>" + item.CustomerName + "</CustomerName>" +
                                "<OrgIdCd>" + item.OrgIdCd + "</OrgIdCd>" +
                                "<OrgIdNm>" + item.OrgIdNm + "</OrgIdNm>" +
                                "<OrgIdSchmeCd>" + item.OrgIdSchmeCd + "</OrgIdSchmeCd>" +
                                "<CstmrPrTryId>" + item.CstmrPrTryId + "</CstmrPrTryId>" +
                                "<Tp>" + item.Tp + "</Tp>" +
                                "<Titl>" + item.Titl + "</Titl>" +
                                "<Nm>" + item.Nm + "</Nm>" +
                                "<NmRegLang>" + item.NmRegLang + "</NmRegLang>" +
                                "<AdrLine1>" + item.AdrLine1 + "</AdrLine1>" +
                                "<AdrLine2>" + item.AdrLine2 + "</AdrLine2>" +
                                "<AdrLine3>" + item.AdrLine3 + "</AdrLine3>" +
                                "<LctnCd>" + item.LctnCd + "</LctnCd>" +
                                "<TwnCd>" + item.TwnCd + "</TwnCd>" +
                                "<BlokCd>" + item.BlokCd + "</BlokCd>" +
                                "<SubDvsnCd>" + item.SubDvsnCd + "</SubDvsnCd>" +
                                "<DstCd>" + item.DstCd + "</DstCd>" +
                                "<PrvcCd>" + item.PrvcCd + "</PrvcCd>" +
                                "<CtryCd>" + item.CtryCd + "</CtryCd>" +
                                "<PstCd>" + item.PstCd + "</PstCd>" +
                                "<Gendr>" + item.Gendr + "</Gendr>" +
                                "<BirthDt>" + (item.BirthDt.ToString() == "" ? "" : Convert.ToDateTime(item.BirthDt).ToString("dd-MMM-yyyy")) + "</BirthDt>" +
                                "<ReltnCd>" + item.ReltnCd + "</ReltnCd>" +
                                "<ReltnNm>" + item.ReltnNm + "</ReltnNm>" +
                                "<ReltnNmRegLang>" + item.ReltnNmRegLang + "</ReltnNmRegLang>" +
                                "<Ctg>" + item.Ctg + "</Ctg>" +
                                "<Rlg>" + item.Rlg + "</Rlg>" +
                                "<YrOfPs>" + item.YrOfPs + "</YrOfPs>" +
                                "<PhneNb>" + item.PhneNb + "</PhneNb>" +
                                "<MobNb>" + item.MobNb + "</MobNb>" +
                                "<EmailAdr>" + item.EmailAdr + "</EmailAdr>" +
                                "<BICFI>" + item.BICFI + "</BICFI>" +
                                "<BrnchId>" + item.BrnchId + "</BrnchId>" +
                                "<BBAN>" + item.BBAN + "</BBAN>" +
                                "<SOSE>" + item.SOSE + "</SOSE>" +
                                "</Rows>"
                            );

                        // Increments the instance field that UploadBenefFromService compares with
                        // the uploaded row count.
                        rowCount++;

                    }
                }

                strXml.Append("</UploadBenef>");

                string strError = returnResult.ToString();

                // Messages are also written to a text file named fileName_ImportId.txt in the
                // folder given by the ErrorFile setting. That setting is joined without a
                // separator, so it must end with one. The file path and the total row count are
                // then recorded against the import. An ImportId of 0 or below skips this step.
                if (strError != string.Empty && ImportId > 0)
                {

                    int totRecord = Benef.Count();
                    string filepath = ConfigurationManager.AppSettings["ErrorFile"].ToString();
                    if (!Directory.Exists(filepath))
                    {

                        Directory.CreateDirectory(filepath);
                    }

                    string filename = fileName + "_" + ImportId + ".txt";
                    string destinationPath = filepath + filename;

                    // ## Save text file in path
                    StreamWriter objWriter = File.CreateText(destinationPath);
                    objWriter.WriteLine("-------------------START-------------" + DateTime.Now.ToString());
                    objWriter.WriteLine(strError);
                    objWriter.WriteLine("-------------------END-------------" + DateTime.Now.ToString());
                    objWriter.Close();

                    ImportOracBAL objimportbal = new ImportOracBAL();
                    objimportbal.UpdateImportData(fileName, UserId, destinationPath, totRecord, ImportId, ClsOracleDataBase.getConnection());

                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so the method still returns the XML text
                // built up to that point.
                CommanCls.logerrors("BenefMasterApiController", "GetXmlPath", ex);
            }

            return strXml.ToString();

        }

        /// <summary>
        /// Returns the first cell of the ValidateIFSC procedure result as an integer, leaving its
        /// meaning to the caller. An empty result makes Rows[0] throw.
        /// </summary>
        [Route("valiDateIFSC")]
        [HttpPost]
        public IHttpActionResult valiDateIFSC(string IFSC)
        {
            try
            {
                DataTable dtResult = new DataTable();
                OracleCommand orclcmd = new OracleCommand();
                orclcmd.Parameters.Add("v_IFSC", OracleDbType.Varchar2).Value = IFSC;
                dtResult = ClsOracleDataBase.GetDataTable("ValidateIFSC", orclcmd, "");
                return Ok(Convert.ToInt32(dtResult.Rows[0][0]));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefApiController", "GetAcccountList", ex);
                throw;
            }
        }


        /// <summary>
        /// HTTP wrapper around GetTownCodeList1. The block, village, tehsil, district and state
        /// endpoints follow the same pattern: log any error and rethrow it.
        /// </summary>
        [HttpGet]
        [Route("GetTownCodeList")]
        public IHttpActionResult GetTownCodeList()
        {
            try
            {
                return Ok(GetTownCodeList1());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefController", "GetTownCodeList", ex);
                throw;
            }

        }

        /// <summary>
        /// Maps GetTownCodeList rows to townlist objects. id and townlgdcode must be integer text,
        /// because Convert.ToInt32 throws on empty or non-numeric values. GetXmlPath checks
        /// uploaded town codes against townlgdcode.
        /// </summary>
        public List<townlist> GetTownCodeList1()
        {
            try
            {
                DataTable dt = new DataTable();
                List<townlist> obj = new List<townlist>();
                OracleCommand orclcmd = new OracleCommand();
                orclcmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GetTownCodeList", orclcmd, "");

                foreach (DataRow dr in dt.Rows)
                {
                    townlist objranttownlist = new townlist();
                    objranttownlist.id = Convert.ToInt32(dr["id"].ToString());
                    objranttownlist.townname = dr["townname"].ToString();
                    objranttownlist.townlgdcode = Convert.ToInt32(dr["townlgdcode"].ToString());
                    obj.Add(objranttownlist);

                }
                return obj;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefController", "GetTownCodeList1", ex);
                throw ex;
            }

        }

        [HttpGet]
        [Route("GetBlockCodeList")]
        public IHttpActionResult GetBlockCodeList()
        {
            try
            {
                return Ok(GetBlockCodeList1());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefController", "GetBlockCodeList", ex);
                throw;
            }

        }
        /// <summary>
        /// Block ids come from the blocklgdcodeid column, and blocklgdcode is the value that
        /// GetXmlPath matches against uploaded block codes.
        /// </summary>
        public List<blocklist> GetBlockCodeList1()
        {
            try
            {
                DataTable dt = new DataTable();
                List<blocklist> obj = new List<blocklist>();
                OracleCommand orclcmd = new OracleCommand();
                orclcmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GetBlockCodeList", orclcmd, "");

                foreach (DataRow dr in dt.Rows)
                {
                    blocklist objBlocklist = new blocklist();
                    objBlocklist.id = Convert.ToInt32(dr["blocklgdcodeid"].ToString());
                    objBlocklist.blockname = dr["blockname"].ToString();
                    objBlocklist.blocklgdcode = Convert.ToInt32(dr["blocklgdcode"].ToString());
                    obj.Add(objBlocklist);

                }
                return obj;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefController", "GetBlockCodeList1", ex);
                throw ex;
            }

        }


        [HttpGet]
        [Route("GetVillageCodeList")]
        public IHttpActionResult GetVillageCodeList()
        {
            try
            {
                return Ok(GetVillageCodeList1());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefController", "GetVillageCodeList", ex);
                throw;
            }

        }


        /// <summary>
        /// Returns the raw GetPanchayatCodeList result for one block code as a DataTable, without
        /// mapping it to objects.
        /// </summary>
        [HttpGet]
        [Route("GetPanchayatCodeList")]
        public IHttpActionResult GetPanchayatCodeList(string BlockLGD)
        {
            try
            {
                DataTable dt = new DataTable();
                List<villagelist> obj = new List<villagelist>();
                OracleCommand orclcmd = new OracleCommand();
                orclcmd.Parameters.Add("p_BlockLGD", OracleDbType.Varchar2).Value = BlockLGD;
                dt = ClsOracleDataBase.GetDataTable("GetPanchayatCodeList", orclcmd, "");
                return Ok(dt);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefController", "GetVillageCodeList", ex);
                throw;
            }

        }



        /// <summary>
        /// Returns the GetMivivoBankDetails procedure result unchanged; no parameters are sent.
        /// </summary>
        [HttpGet]
        [Route("GetMivivoBankDetails")]
        public IHttpActionResult GetMivivoBankDetails()
        {
            try
            {
                DataTable dt = new DataTable();
                OracleCommand orclcmd = new OracleCommand();
                dt = ClsOracleDataBase.GetDataTable("GetMivivoBankDetails", orclcmd, "");
                return Ok(dt);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefController", "GetMivivoBankDetails", ex);
                throw;
            }

        }


        /// <summary>
        /// Maps GetVillageCodeList rows; villagelgdcode is the value GetXmlPath compares with
        /// uploaded village codes. Exceptions are rethrown without being logged.
        /// </summary>
        public List<villagelist> GetVillageCodeList1()
        {
            try
            {
                DataTable dt = new DataTable();
                List<villagelist> obj = new List<villagelist>();
                OracleCommand orclcmd = new OracleCommand();
                orclcmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GetVillageCodeList", orclcmd, "");

                foreach (DataRow dr in dt.Rows)
                {
                    villagelist objVillagelist = new villagelist();
                    objVillagelist.id = Convert.ToInt32(dr["id"].ToString());
                    objVillagelist.villagename = dr["villagename"].ToString();
                    objVillagelist.villagelgdcode = Convert.ToInt32(dr["villagelgdcode"].ToString());
                    obj.Add(objVillagelist);

                }
                return obj;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }


        [HttpGet]
        [Route("GetTehsilCode")]
        public IHttpActionResult GetTehsilCode()
        {
            try
            {
                return Ok(GetTehsilCode1());
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefController", "GetTehsilCode", ex);
                throw;
            }

        }
        /// <summary>
        /// Maps GetTehsilCode rows; tehsillgdcode is the value GetXmlPath compares with uploaded
        /// tehsil codes.
        /// </summary>
        public List<tehsillist> GetTehsilCode1()
        {
            try
            {
                DataTable dt = new DataTable();
                List<tehsillist> obj = new List<tehsillist>();
                OracleCommand orclcmd = new OracleCommand();
                orclcmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GetTehsilCode", orclcmd, "");

                foreach (DataRow dr in dt.Rows)
                {
                    tehsillist objTehsillist = new tehsillist();
                    objTehsillist.id = Convert.ToInt32(dr["id"].ToString());
                    objTehsillist.tehsilname = dr["tehsilname"].ToString();
                    objTehsillist.tehsillgdcode = Convert.ToInt32(dr["tehsillgdcode"].ToString());
                    obj.Add(objTehsillist);

                }
                return obj;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefController", "GetTehsilCode1", ex);
                throw ex;
            }

        }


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
                CommanCls.logerrors("BenefController", "GetDistrictCodeList", ex);
                throw;
            }

        }


        /// <summary>
        /// Refreshes local location tables from a remote location API. It walks states, then the
        /// districts of each state, the blocks of each district and the panchayats of each block,
        /// saving each level through its own procedure before requesting the next. One request is
        /// made per state, district and block, so the request count grows with the size of the
        /// tree. An empty response skips that branch, and an empty string is returned on
        /// completion.
        /// </summary>
        [HttpGet]
        [Route("UpdateLGDCode")]
        public IHttpActionResult UpdateLGDCode()
        {
            try
            {
                Dictionary<string, string> getState = new Dictionary<string, string>();
                string s = CommanCls.callMivivoConnectApi("LocationAPI/GetStateLGD", getState, new Dictionary<string, string>(), "post");

                if (s != "")
                {

                    // Responses are deserialized into ExpandoObject lists and read dynamically, so
                    // a missing property such as StateLGDCode fails when the code runs rather than
                    // at compile time.
                    dynamic stuff = Newtonsoft.Json.JsonConvert.DeserializeObject<List<System.Dynamic.ExpandoObject>>(s);

                    foreach (var stateItem in stuff)
                    {
                        orclcmd = new OracleCommand();
                        orclcmd.Parameters.Add("p_StateLGDCode", OracleDbType.Varchar2).Value = stateItem.StateLGDCode;
                        orclcmd.Parameters.Add("p_StateName", OracleDbType.Varchar2).Value = stateItem.StateName;
                        DataTable dtst = ClsOracleDataBase.GetDataTable("UpdateStateLGD", orclcmd, "UpdateLGDCode");
                        Dictionary<string, string> getDistrict = new Dictionary<string, string>();
                        getDistrict.Add("StateLGDCode", stateItem.StateLGDCode);
                        string s1 = CommanCls.callMivivoConnectApi("LocationAPI/GetDistrictLGD", getDistrict, new Dictionary<string, string>(), "post");
                        if (s1 != "")
                        {
                            dynamic stuff1 = Newtonsoft.Json.JsonConvert.DeserializeObject<List<System.Dynamic.ExpandoObject>>(s1);
                            foreach (var dct in stuff1)
                            {
                                orclcmd = new OracleCommand();
                                orclcmd.Parameters.Add("p_StateLGDCode", OracleDbType.Varchar2).Value = dct.StateLGDCode;
                                orclcmd.Parameters.Add("p_DistrictLGDCode", OracleDbType.Varchar2).Value = dct.DistrictLGDCode;
                                orclcmd.Parameters.Add("p_DistrictName", OracleDbType.Varchar2).Value = dct.DistrictName;
                                DataTable dtdst = ClsOracleDataBase.GetDataTable("UpdateDistrictLGD", orclcmd, "UpdateDistrictLGD");

                                Dictionary<string, string> getBlock = new Dictionary<string, string>();
                                getBlock.Add("StateLGDCode", dct.StateLGDCode);
                                getBlock.Add("DistrictLGDCode", dct.DistrictLGDCode);
                                string s2 = CommanCls.callMivivoConnectApi("LocationAPI/GetBlockLGD", getBlock, new Dictionary<string, string>(), "post");
                                if (s2 != "")
                                {
                                    dynamic block = Newtonsoft.Json.JsonConvert.DeserializeObject<List<System.Dynamic.ExpandoObject>>(s2);
                                    foreach (var blk in block)
                                    {
                                        orclcmd = new OracleCommand();
                                        orclcmd.Parameters.Add("p_StateLGDCode", OracleDbType.Varchar2).Value = blk.StateLGDCode;
                                        orclcmd.Parameters.Add("p_DistrictLGDCode", OracleDbType.Varchar2).Value = blk.DistrictLGDCode;
                                        orclcmd.Parameters.Add("p_BlockLGDcode", OracleDbType.Varchar2).Value = blk.BlockLGDcode;
                                        orclcmd.Parameters.Add("p_BlockName", OracleDbType.Varchar2).Value = blk.BlockName;
                                        DataTable dtdst1 = ClsOracleDataBase.GetDataTable("UpdateBlockLGD", orclcmd, "UpdateBlockLGD");

                                        Dictionary<string, string> getPanchayat = new Dictionary<string, string>();
                                        getPanchayat.Add("StateLGDCode", blk.StateLGDCode);
                                        getPanchayat.Add("DistrictLGDCode", blk.DistrictLGDCode);
                                        getPanchayat.Add("BlockLGDcode", blk.BlockLGDcode);
                                        string panch = CommanCls.callMivivoConnectApi("LocationAPI/GetPanchayatLGD", getPanchayat, new Dictionary<string, string>(), "post");
                                        if (panch != "")
                                        {
                                            dynamic block1 = Newtonsoft.Json.JsonConvert.DeserializeObject<List<System.Dynamic.ExpandoObject>>(panch);
                                            foreach (var blk1 in block1)
                                            {
                                                orclcmd = new OracleCommand();
                                                orclcmd.Parameters.Add("p_StateLGDCode", OracleDbType.Varchar2).Value = blk1.StateLGDCode;
                                                orclcmd.Parameters.Add("p_DistrictLGDCode", OracleDbType.Varchar2).Value = blk1.DistrictLGDCode;
                                                orclcmd.Parameters.Add("p_BlockLGDcode", OracleDbType.Varchar2).Value = blk1.BlockLGDcode;
                                                orclcmd.Parameters.Add("p_PanchayatLGDcode", OracleDbType.Varchar2).Value = blk1.PanchayatLGDcode;
                                                orclcmd.Parameters.Add("p_PanchayatName", OracleDbType.Varchar2).Value = blk1.PanchayatName;
                                                DataTable dtdst11 = ClsOracleDataBase.GetDataTable("UpdatePanchayatLGD", orclcmd, "UpdatePanchayatLGD");
                                            }
                                        }

                                    }
                                }
                            }

                        }
                    }
                }

                return Ok("");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefController", "GetDistrictCodeList", ex);
                throw;
            }

        }


        /// <summary>
        /// Fetches the districts for one state. The state code is converted to Int32 first, so
        /// empty or non-numeric text throws before the database call.
        /// </summary>
        public List<districtlist> GetDistrictCodeList1(String statelgdcode)
        {
            try
            {
                DataTable dt = new DataTable();
                List<districtlist> obj = new List<districtlist>();
                OracleCommand orclcmd = new OracleCommand();
                orclcmd.Parameters.Add("v_statelgdcode", OracleDbType.Int32).Value = Convert.ToInt32(statelgdcode);
                orclcmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GetDistrictCodeList", orclcmd, "");

                foreach (DataRow dr in dt.Rows)
                {
                    districtlist objDistrictlist = new districtlist();
                    objDistrictlist.districtlgdcodeid = Convert.ToInt32(dr["districtlgdcodeid"].ToString());
                    objDistrictlist.districtname = dr["districtname"].ToString();
                    objDistrictlist.districtlgdcode = Convert.ToInt32(dr["districtlgdcode"].ToString());
                    obj.Add(objDistrictlist);

                }
                return obj;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefController", "GetDistrictCodeList1", ex);
                throw ex;
            }

        }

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
                CommanCls.logerrors("BenefController", "GetStateCodeList", ex);
                throw;
            }

        }


        /// <summary>
        /// Returns one customer's beneficiaries for payments. cid must be an encrypted integer.
        /// </summary>
        [HttpGet]
        [Route("GetCustomGetBeneficiaryForPayments")]
        public IHttpActionResult GetCustomGetBeneficiaryForPayments(string cid)
        {
            try
            {
                DataTable dt = new DataTable();
                List<statelist> obj = new List<statelist>();
                OracleCommand orclcmd = new OracleCommand();
                clsEncr encrdec = new clsEncr();
                orclcmd.Parameters.Add("v_customerId", OracleDbType.Int64).Value = Convert.ToInt64(encrdec.DecryptStringAES(cid));               
                dt = ClsOracleDataBase.GetDataTable("GetCustomGetBeneficiaryForPayments", orclcmd, "");

                foreach (DataRow dr in dt.Rows)
                {
                    // Each beneficiaryId cell is replaced with its encrypted form, so that column
                    // must accept string values.
                    dr["beneficiaryId"] = encrdec.EncryptStringAES(dr["beneficiaryId"].ToString());
                }

                return Ok(dt);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BenefController", "GetCustomGetBeneficiaryForPayments", ex);
                throw;
            }

        }

        /// <summary>
        /// Maps GetStateCodeList rows; statelgdcode is the value GetXmlPath compares with uploaded
        /// state codes. Exceptions are rethrown without being logged.
        /// </summary>
        public List<statelist> GetStateCodeList1()
        {
            try
            {
                DataTable dt = new DataTable();
                List<statelist> obj = new List<statelist>();
                OracleCommand orclcmd = new OracleCommand();
                orclcmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GetStateCodeList", orclcmd, "");

                foreach (DataRow dr in dt.Rows)
                {
                    statelist objstatelist = new statelist();
                    objstatelist.statelgdcodeid = Convert.ToInt32(dr["statelgdcodeid"].ToString());
                    objstatelist.statename = dr["statename"].ToString();
                    objstatelist.statelgdcode = Convert.ToInt32(dr["statelgdcode"].ToString());
                    obj.Add(objstatelist);

                }
                return obj;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Returns the error lines stored for one beneficiary as plain text. BeneficiaryId must be
        /// encrypted text of an integer.
        /// </summary>
        [HttpGet]
        [Route("DownloadBeneficiaryMivivoErrors")]
        public IHttpActionResult DownloadBeneficiaryMivivoErrors(string BeneficiaryId)
        {
            clsEncr encr = new clsEncr();
            try
            {

                DataTable dt = new DataTable();
                OracleCommand orclcmd = new OracleCommand();
                orclcmd.Parameters.Add("v_BeneficiaryId", OracleDbType.Int32).Value = Convert.ToInt32(encr.DecryptStringAES(BeneficiaryId));
                orclcmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("DownloadBeneficiaryMivivoErrors", orclcmd, "");
                StringBuilder st = new StringBuilder();

                foreach (DataRow dr in dt.Rows)
                {
                    // Each row becomes one line of RN, a colon and a space, then ITEM, for example
                    // "1: text", ended with the platform newline.
                    st.Append((dr["RN"].ToString() + ": " + dr["ITEM"].ToString()+ System.Environment.NewLine));
                }
                   return Ok(st.ToString());

                
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("VndrApiController", "DownloadBeneficiaryMivivoErrors", ex);
                throw ex;
            }


        }

    }


}
