/*
 * Serves authenticated HTTP endpoints that list, export, save, delete and read ward records, and
 * that list ULBs for a user. Most actions write a step log, create a WardMasterOrclBAL, pass their
 * query or body values to it unchanged and wrap its result in Ok.
 * GetCreatedNUpatedDateOfWardMaster works differently. It decrypts the incoming ward id, runs a
 * stored procedure itself and decrypts the returned names. Every action logs any exception through
 * CommanCls.logerrors and then rethrows it, so the Web API pipeline decides the error response.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Http;

namespace LMSBankApi.Controllers
{
    /// <summary>
    /// Every route below sits under api/WardMasterApi, and Authorize on the class means each action
    /// needs an authenticated caller.
    /// </summary>
    [RoutePrefix("api/WardMasterApi")]
    [Authorize]
    public class WardMasterController : ApiController
    {
        private OracleCommand cmd;
        /// <summary>
        /// GetWardMasterData and GetWardMasterExport assign a new instance to this field before
        /// each use. The other actions create their own local instance.
        /// </summary>
        private WardMasterOrclBAL _WardMasterOrclBAL;
        clsEncr decrypt = new clsEncr();
        /// <summary>
        /// GetCreatedNUpatedDateOfWardMaster uses this instance to Decrypt the first and last names
        /// read from the procedure results. The ward id itself is decrypted with a local clsEncr.
        /// </summary>
        clsEncr encryptDecrypt = new clsEncr();
        [HttpGet]
        [Route("GetWardMasterData")]
        public IHttpActionResult GetWardMasterData(string id, int WardId, string PageNo, string PageSize, string WardNumber, string WardName, string ULB, string Status, Nullable<DateTime> CreatedDate, string CreatedBy, string RequestType, string sortOrder, string flag)
        {
            try
            {
                CommanCls.informationLog("WardMasterController", "GetWardMasterData", "Get Ward Master Data", "Step 1");
                List<WardMaster> _WardMasters = new List<WardMaster>();
                _WardMasterOrclBAL = new WardMasterOrclBAL();
                // Filter, paging and sort values go to the BAL exactly as received. PageNo and
                // PageSize arrive as strings, so any parsing or default values are left to the
                // BAL.
                _WardMasters = _WardMasterOrclBAL.GetWardMasterData(id, WardId, PageNo, PageSize, WardNumber, WardName, ULB, Status, CreatedDate, CreatedBy, RequestType, sortOrder, flag);
                return Ok(_WardMasters);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("WardMasterController", "GetSchemeHeadData", ex);
                throw ex;
            }
        }
        [Route("GetCreatedNUpatedDateOfWardMaster")]
        [HttpGet]
        public IHttpActionResult GetCreatedNUpatedDateOfWardMaster(string WardId)
        {
            DataSet ds;
            List<WardCreatedUpdated> _wardCreatedUpdated = new List<WardCreatedUpdated>();
            try
            {
                CommanCls.informationLog("WardMasterController", "GetCreatedNUpatedDateOfWardMaster", "Get Created & Updated Ward Master Data", "Step 1");
                clsEncr decrypt = new clsEncr();
                // WardId arrives encrypted. If DecryptStringAES does not give a numeric string,
                // Convert.ToInt32 below throws, and the catch logs and rethrows that exception.
                WardId = decrypt.DecryptStringAES(WardId);
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_WardId", OracleDbType.Int32).Value = Convert.ToInt32(WardId);
                // Two ref cursor outputs are declared in this order. The code below reads the
                // first as ds.Tables[0] for the creation details and the second as ds.Tables[1]
                // for the update details.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("WardMasterController", "GetCreatedNUpatedDateOfWardMaster", "SP GETCREATEDNUPATEDDATEOFWARDMASTER Exe", "Step 2");
                ds = ClsOracleDataBase.GetDataSet("GETCREATEDNUPATEDDATEOFWARDMASTER", cmd);
                // Only the first row of each table is read, and an empty table adds no entry. A
                // response can therefore hold zero, one or two items. For example, a ward that was
                // never updated returns only the creation entry.
                if (ds.Tables[0].Rows.Count > 0)
                {

                    // First and last names are stored encrypted, so each is decrypted separately
                    // and the two are joined with a space. CreatedDate is sent as the DataRow
                    // value's string form, and UpdatedDate stays unset on this entry.
                    _wardCreatedUpdated.Add(new WardCreatedUpdated()
                    {
                        UserName = encryptDecrypt.Decrypt(ds.Tables[0].Rows[0]["FirstName"].ToString()) + " " + encryptDecrypt.Decrypt(ds.Tables[0].Rows[0]["LastName"].ToString()),
                        CreatedDate = ds.Tables[0].Rows[0]["CreatedDate"].ToString()
                    });
                }
                if (ds.Tables[1].Rows.Count > 0)
                {
                    // This entry sets UpdatedDate but not CreatedDate. A client tells the two
                    // entries apart by which date is filled.
                    _wardCreatedUpdated.Add(new WardCreatedUpdated()
                    {
                        UserName = encryptDecrypt.Decrypt(ds.Tables[1].Rows[0]["FirstName"].ToString()) + " " + encryptDecrypt.Decrypt(ds.Tables[1].Rows[0]["LastName"].ToString()),
                        UpdatedDate = ds.Tables[1].Rows[0]["UpdatedDate"].ToString()
                    });
                }
                CommanCls.informationLog("WardMasterController", "GetCreatedNUpatedDateOfWardMaster", " Return Created & Updated Ward Master Data", "Step 3 End");
                return Ok(_wardCreatedUpdated);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("WardMasterController", "GetCreatedNUpatedDateOfBranchMaster", ex);
                throw ex;
            }
        }
        //Save and update Ward Details from Form Data
        [HttpPost]
        [Route("SaveWardDetails")]
        public IHttpActionResult SaveWardDetails(WardMaster model)
        {
            try
            {
                CommanCls.informationLog("WardMasterController", "SaveWardDetails", "Save Ward Details from Form Data", "Step 1");
                WardMasterOrclBAL _WardMasterOrclBAL = new WardMasterOrclBAL();
                // The model is replaced by whatever the BAL returns, so the response shows the
                // values after the save or update, not the posted ones.
                model = _WardMasterOrclBAL.SaveWardDetails(model);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("WardMasterController", "SaveWardDetails", ex);
                throw ex;
            }
            // This line is reached only when SaveWardDetails did not throw.
            return Ok(model);
        }
        // get ulb list
        [HttpGet]
        [Route("GetULBsList")]
        public IHttpActionResult GetULBsList(string UserId)
        {
            try
            {
                CommanCls.informationLog("WardMasterController", "GetULBsList", "Get ULB List", "Step 1");
                List<Account> _banks = new List<Account>();
                WardMasterOrclBAL bAL = new WardMasterOrclBAL();
                // The BAL returns the ULBs as Account objects for the given UserId.
                _banks = bAL.GetULBsList(UserId);
                return Ok(_banks);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("WardMasterController", "GetSchemeNameList", ex);
                throw;
            }
        }
        //Delete Ward Master Row based by ID
        [HttpGet]
        [Route("DeleteWardDataById")]
        public IHttpActionResult DeleteWardDataById(string LoggedinUserId, string WardId, string ReviewStatus)
        {

            string result = string.Empty;
            try
            {
                CommanCls.informationLog("WardMasterController", "DeleteWardDataById", "Delete Ward Data BY Id", "Step 1");
                WardMasterOrclBAL _WardMasterOrclBAL = new WardMasterOrclBAL();
                // Arguments are passed in a different order than the action declares them: WardId
                // first, then LoggedinUserId, then ReviewStatus.
                result = _WardMasterOrclBAL.DeleteWardDataById(WardId, LoggedinUserId, ReviewStatus);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BranchMasterApiController", "DeleteBranchDataById", ex);
                throw ex;
            }
            return Ok(result);
        }
        [Route("GetEditedWardIdId")]
        [HttpGet]
        public IHttpActionResult GetEditedWardIdId(string WardId)
        {
            try
            {
                CommanCls.informationLog("WardMasterController", "GetEditedWardIdId", "Get Edited Ward Data BY Id", "Step 1");
                WardMasterOrclBAL _WardMasterOrclBAL = new WardMasterOrclBAL();
                // WardId is forwarded as received, with no decryption in this action.
                return Ok(_WardMasterOrclBAL.GetEditedWardId(WardId));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BranchMasterApiController", "GetEditedBranchInfoByAccountId", ex);
                throw;
            }
        }
        // Get Ward Master For Export
        [HttpGet]
        [Route("GetWardMasterExport")]
        public IHttpActionResult GetWardMasterExport(string id, int WardId, string WardNumber, string WardName, string ULB, string Status, Nullable<DateTime> CreatedDate, string CreatedBy, string RequestType)
        {
            try
            {
                CommanCls.informationLog("WardMasterController", "GetWardMasterExport", "Get Ward Master Export", "Step 1");
                List<WardMaster> _WardMasters = new List<WardMaster>();
                _WardMasterOrclBAL = new WardMasterOrclBAL();
                // Takes the same filters as GetWardMasterData but no PageNo, PageSize, sortOrder
                // or flag values.
                _WardMasters = _WardMasterOrclBAL.GetWardMasterExport(id, WardId, WardNumber, WardName, ULB, Status, CreatedDate, CreatedBy, RequestType);
                return Ok(_WardMasters);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("WardMasterController", "GetSchemeHeadData", ex);
                throw ex;
            }
        }
    }
}
