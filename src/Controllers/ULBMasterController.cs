/*
 * Serves authorized Web API endpoints under api/ULBMasterApi for ULB master data: saving a master
 * with its children, paged grid listing, lookups by id, state and district lists, child limit
 * lists and updates, and per-user ULB lists for reports and payment. Most actions create a new
 * ULBMasterOrclBAL, forward their arguments and return its result with Ok.
 * GetUlbListByUserForReports instead runs the GETULBDETAILSBYUSER_FORREPORTS stored procedure
 * through ClsOracleDataBase itself and projects the rows into id and name pairs. Error handling
 * varies: most actions log and rethrow, while GetUlbListByUserForReports, GetDistrictListByState
 * and UpdateULBChildLimit log and return a 500 result that carries the exception.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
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
    /// The class-level Authorize attribute applies to every action, so every route under this
    /// prefix needs an authenticated caller.
    /// </summary>
    [RoutePrefix("api/ULBMasterApi")]
    [Authorize]
    public class ULBMasterController : ApiController
    {
        OracleCommand cmd;
        ULBMasterOrclBAL _ULBMasterOrclBAL;
        clsEncr decrypt = new clsEncr();
        clsEncr encryptDecrypt = new clsEncr();

        /// <summary>
        /// Hands the request's Master and Children to the BAL in a single call, and the string the
        /// BAL returns becomes the response body. Master and Children are read from request with no
        /// null check, so a missing body fails inside the try, where it is logged and rethrown.
        /// </summary>
        [HttpPost]
        [Route("SaveULBDetails")]
        public IHttpActionResult SaveULBDetails(ULBSaveRequest request)
        {

            // This value only reaches Ok when the save finishes, because the catch rethrows
            // instead of falling through.
            string response = "";
            try
            {
                CommanCls.informationLog("ULBMasterController", "SaveULBDetails", "after fetching distict and state list Save the ULB data from formData", "Step 1");

                // This local hides the class field of the same name, which stays unassigned in
                // this action. The same pattern repeats in the actions below.
                ULBMasterOrclBAL _ULBMasterOrclBAL = new ULBMasterOrclBAL();

                CommanCls.informationLog("ULBMasterController", "SaveULBDetails", "return a success msg after successfully saved ULB data", "Step 6 End"); 
                response = _ULBMasterOrclBAL.SaveULBDetails(request.Master, request.Children);

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ULBMasterController", "SaveULBDetails", ex);
                throw;
            }
            return Ok(response);
        }

        /// <summary>
        /// This action has no verb attribute, so Web API's naming convention applies: a method
        /// whose name starts with Get is served as HTTP GET.
        /// </summary>
        [Route("GetUlbListByUserForReports")]
        public IHttpActionResult GetUlbListByUserForReports(string userId)
        {
            var encryptDecrypt = new clsEncr();
            try
            {
                
                CommanCls.informationLog("ULBMasterController", "GetUlbListByUserForReports", "Get ULB name by userid", "Step 1");

                // The caller's userId is replaced by the output of DecryptStringAES, and only that
                // output is bound to the procedure parameter.
                userId = encryptDecrypt.DecryptStringAES(userId);
                DataSet dsULBDetails;
                // The command carries only parameters; the procedure name is passed separately to
                // GetDataSet.
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("p_UserId", OracleDbType.Varchar2).Value = userId;
                // The parameter names must match the procedure's arguments. p_Result is an output
                // REF CURSOR, and that cursor is how the rows come back into the DataSet.
                cmd.Parameters.Add("p_Result", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("ULBMasterController", "GetUlbListByUserForReports", "SP GETULBDETAILSBYUSER_FORREPORTS Exe", "Step 2");

                dsULBDetails = ClsOracleDataBase.GetDataSet("GETULBDETAILSBYUSER_FORREPORTS", cmd);

                // A null DataSet, a DataSet with no tables, or an empty first table all fall
                // through to the No data found object. That is still a 200 response, so clients
                // must tell an array result from a message object.
                if (dsULBDetails != null && dsULBDetails.Tables.Count > 0 && dsULBDetails.Tables[0].Rows.Count > 0)
                {
                    // Each row becomes an anonymous Id and Name pair. A DBNull ID becomes 0, and a
                    // DBNull ULBNAME becomes an empty string, because DBNull.ToString returns
                    // empty. For example, a row with ID 12 yields Id 12.
                    var list = dsULBDetails.Tables[0].AsEnumerable().Select(row => new
                    {
                        Id = row["ID"] != DBNull.Value ? Convert.ToInt32(row["ID"]) : 0,
                        Name = row["ULBNAME"]?.ToString()
                    }).ToList();
                    CommanCls.informationLog("ULBMasterController", "GetUlbListByUserForReports", "Return ULB Name by given user id", "Step 3 End");
                    return Ok(list);

                }
                return Ok(new { Message = "No data found" });


            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ULBMasterController", "GetUlbListByUserForReports", ex);
                // Here the exception is not rethrown; the caller gets a 500 result that carries
                // the exception.
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// ULBID is bound as an int and CreatedDate as a nullable DateTime, while every other
        /// filter, paging and sort value stays a string and is passed to the BAL unchanged.
        /// </summary>
        [HttpGet]
        [Route("GetULBData")]
        public IHttpActionResult GetULBData(string id, int ULBID, string PageNo, string PageSize, string ULBName, string Population, string Area, string Longitude, string Latitude, string ReviewStatus, string Status, DateTime? CreatedDate, string CreatedBy, string RequestType, string sortOrder)
        {
            try
            {
                CommanCls.informationLog("ULBMasterController", "GetULBData", "Fetch the all ULB data in Grid", "Step 1");

                // The empty list only fixes the variable's type; the BAL result replaces it.
                List<ULBMaster> ulbList = new List<ULBMaster>();
                ULBMasterOrclBAL _ULBMasterOrclBAL = new ULBMasterOrclBAL();

                CommanCls.informationLog("ULBMasterController", "GetULBData", "Successfully retrieve the all ULB data in Grid", "Step 5 End");
                ulbList = _ULBMasterOrclBAL.GetULBData(id, ULBID, PageNo, PageSize, ULBName, Population, Area, Longitude, Latitude, ReviewStatus, Status, CreatedDate, CreatedBy, RequestType, sortOrder);

                return Ok(ulbList);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ULBMasterController", "GetULBData", ex);
                throw ex;
            }
        }

        [HttpGet]
        [Route("GetULBList")]
        public IHttpActionResult GetULBList(string userid)
        {
            try
            {
                CommanCls.informationLog("ULBMasterController", "GetULBList", "Get ULB List by userid", "Step 1");
                ULBMasterOrclBAL _ULBMasterOrclBAL = new ULBMasterOrclBAL();
                List<ULBMasterlimit> users = _ULBMasterOrclBAL.GetULBList(userid);
                return Ok(users);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ULBMasterController", "GetULBList", ex);
                throw;
            }
        }

        [HttpGet]
        [Route("GetULBListDashboard")]
        public IHttpActionResult GetULBListDashboard(string userid)
        {
            try
            {
                CommanCls.informationLog("ULBMasterController", "GetULBList", "Get ULB List by userid", "Step 1");
                ULBMasterOrclBAL _ULBMasterOrclBAL = new ULBMasterOrclBAL();
                List<ULBMasterlimit> users = _ULBMasterOrclBAL.GetULBListDashboard(userid);
                return Ok(users);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ULBMasterController", "GetULBList", ex);
                throw;
            }
        }

        [HttpGet]
        [Route("GetStateList")]
        public IHttpActionResult GetStateList(string userid)
        {
            try
            {
                CommanCls.informationLog("ULBMasterController", "GetStateList", "Get State List by userid", "Step 1a");
                ULBMasterOrclBAL _ULBMasterOrclBAL = new ULBMasterOrclBAL();
                CommanCls.informationLog("ULBMasterController", "GetStateList", "Successfully retrieve State List by userid", "Step 1e");
                List<StateMaster> statelist = _ULBMasterOrclBAL.GetStateList(userid);
                return Ok(statelist);
            }
            catch (Exception ex)
            {
                // Errors here are logged under the GetULBList label, as are the errors of several
                // actions below, so a log search by action name needs that label.
                CommanCls.logerrors("ULBMasterController", "GetULBList", ex);
                throw;
            }
        }

        [HttpGet]
        [Route("GetDistrictList")]
        public IHttpActionResult GetDistrictList(string userid)
        {
            try
            {
                CommanCls.informationLog("ULBMasterController", "GetDistrictList", "Get District List by userid", "Step 1f");
                ULBMasterOrclBAL _ULBMasterOrclBAL = new ULBMasterOrclBAL();
                CommanCls.informationLog("ULBMasterController", "GetDistrictList", "Successfully retrieve District List by userid", "Step 1j");
                List<DistrictMaster> districtlist = _ULBMasterOrclBAL.GetDistrictList(userid);
                return Ok(districtlist);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ULBMasterController", "GetULBList", ex);
                throw;
            }

        }

        [HttpGet]
        [Route("GetULBChildListbyId")]
        public IHttpActionResult GetULBChildListbyId(string ulbId)
        {
            try
            {
                CommanCls.informationLog("ULBMasterController", "GetULBChildListbyId", "Get ULB Child List by ulbId", "Step 1");
                ULBMasterOrclBAL _ULBMasterOrclBAL = new ULBMasterOrclBAL();
                List<ULBChildLimit> users = _ULBMasterOrclBAL.GetULBChildListbyId(ulbId);
                return Ok(users);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ULBMasterController", "GetULBList", ex);
                throw;
            }
        }


        [HttpGet]
        [Route("Get_User_ULB_Details_For_Payment")]
        public IHttpActionResult Get_User_ULB_Details_For_Payment(string ulbId, string userid)
        {
            try
            {
                CommanCls.informationLog("ULBMasterController", "Get_User_ULB_Details_For_Payment", "ULB details for payment", "Step 1");
                ULBMasterOrclBAL _ULBMasterOrclBAL = new ULBMasterOrclBAL();
                List<ULBChildList> users = _ULBMasterOrclBAL.Get_User_ULB_Details_For_Payment(ulbId, userid);
                return Ok(users);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ULBMasterController", "GetULBList", ex);
                throw;
            }
        }



        [HttpGet]
        [Route("GetUlbChildDetailsbyUlbAndUserId")]
        public IHttpActionResult GetUlbChildDetailsbyUlbAndUserId(string ulbId, string userid)
        {
            try
            {
                CommanCls.informationLog("ULBMasterController", "GetUlbChildDetailsbyUlbAndUserId", "ULB child details for reports", "Step 1");
                ULBMasterOrclBAL _ULBMasterOrclBAL = new ULBMasterOrclBAL();
                List<ULBChildList> users = _ULBMasterOrclBAL.GetUlbChildDetailsbyUlbAndUserId(ulbId, userid);
                return Ok(users);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ULBMasterController", "GetULBList", ex);
                throw;
            }
        }

        [HttpGet]
        [Route("GetULBDataById")]
        public IHttpActionResult GetULBDataById(string id, int ULBID)
        {
            try
            {
                CommanCls.informationLog("ULBMasterController", "GetULBDataById", "Get ULB data by ID", "Step 1");

                ULBMasterGetById ulbList = new ULBMasterGetById();
                ULBMasterOrclBAL _ULBMasterOrclBAL = new ULBMasterOrclBAL();

                ulbList = _ULBMasterOrclBAL.GetULBDataById(id, ULBID);

                return Ok(ulbList);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ULBMasterController", "ULBMasterGetById", ex);
                throw ex;
            }
        }


        [HttpGet]
        [Route("getDistrictListByState")]
        public IHttpActionResult GetDistrictListByState(int stateId)
        {
            try
            {
                CommanCls.informationLog("ULBMasterController", "GetDistrictListByState", "Get District List by State Wise", "Step 1");
                ULBMasterOrclBAL _ULBMasterOrclBAL = new ULBMasterOrclBAL();
                List<DistrictMaster> districtlist = _ULBMasterOrclBAL.GetDistrictsByState(stateId);
                return Ok(districtlist);

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ULBMasterController", "GetDistrictListByState", ex);
                return InternalServerError(ex);
            }
        }


        [HttpGet]
        [Route("GetULBDeleteById")]
        public IHttpActionResult GetULBDeleteById(string id, int ULBID)
        {
            try
            {
                CommanCls.informationLog("ULBMasterController", "GetULBDeleteById", "Get ULB data by ID for delete", "Step 1");
                ULBMaster ulbList = new ULBMaster();
                ULBMasterOrclBAL _ULBMasterOrclBAL = new ULBMasterOrclBAL();
                ulbList = _ULBMasterOrclBAL.GetULBDeleteById(id, ULBID);

                return Ok(ulbList);
            }
            catch (Exception ex)
            {
                // The error log uses the ULBMasterGetById label, so failures from this action and
                // from GetULBDataById share one name in the logs.
                CommanCls.logerrors("ULBMasterController", "ULBMasterGetById", ex);
                throw ex;
            }
        }


        [HttpGet]
        [Route("GetULBChildData")]
        public IHttpActionResult GetULBChildData(string ulbId)
        {
            try
            {
                CommanCls.informationLog("ULBMasterController", "GetULBChildData", "Get ULB Child Data by ULB ID", "Step 1");
                ULBMasterOrclBAL _ULBMasterOrclBAL = new ULBMasterOrclBAL();
                List<ULBChild> ulbChild = _ULBMasterOrclBAL.GetULBChildData(ulbId);

                return Ok(ulbChild);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ULBMasterController", "GetULBChildData", ex);
                throw ex;
            }
        }

        [HttpPost]
        [Route("UpdateULBChildLimit")]
        public IHttpActionResult UpdateULBChildLimit(List<ULBChildLimit> request)
        {
            string response = "";
            try
            {
                CommanCls.informationLog("ULBMasterController", "UpdateULBChildLimit", "Update ULB Child Limit", "Step 1");
                ULBMasterOrclBAL _ULBMasterOrclBAL = new ULBMasterOrclBAL();
                response = _ULBMasterOrclBAL.UpdateULBChildLimit(request);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("ULBMasterController", "UpdateULBChildLimit", ex);
                // A failure returns 500 with the exception instead of the Success wrapper, so
                // Success true only appears once the BAL call has returned.
                return InternalServerError(ex);
            }
            // The BAL's string result is returned as Message, alongside a fixed Success flag.
            return Ok(new { Success = true, Message = response });
        }


    }
}
