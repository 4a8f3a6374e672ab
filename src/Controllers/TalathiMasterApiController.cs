/*
 * Serves endpoints under api/TalathiMasterApi for Talathi records by handing each call to a new
 * TalathiMasterOrclBAL and returning its result as a 200 response. The POST action takes a Talathi
 * from the request body. The GET actions read lists, single records, a paged and filtered list,
 * and a user lookup by email and password, and one GET deletes a record. Every action logs
 * failures through CommanCls.logerrors under its own name and then rethrows. No action checks its
 * arguments, so any validation is left to the BAL.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace LMSBankApi.Controllers
{
    [RoutePrefix("api/TalathiMasterApi")]
    [Authorize]
    public class TalathiMasterApiController : ApiController
    {
        private OracleCommand cmd; //Globle cmd Object

        #region "TalathiMaster"
        /// <summary>
        /// Talathi is a complex type, so Web API binds it from the request body rather than the
        /// query string; the BAL's return value is sent back unchanged.
        /// </summary>
        [HttpPost]
        [Route("InsertUpdateTalathiMaster")]
        public IHttpActionResult InsertUpdateTalathiMaster(Talathi talathi)
        {
            try
            {
                // Each action keeps its BAL in a local variable, so nothing is held on the
                // controller between calls.
                TalathiMasterOrclBAL _TalathiMaster = new TalathiMasterOrclBAL();
                return Ok(_TalathiMaster.InsertUpdateTalathiMaster(talathi));
            }
            catch (Exception e)
            {
                CommanCls.logerrors("TalathiMasterApiController", "InsertUpdateTalathiMaster", e);
                throw;
            }

        }



        /// <summary>
        /// UserId comes from the query string and is passed on as given.
        /// </summary>
        [HttpGet]
        [Route("GetTalathiData")]
        public IHttpActionResult GetTalathiData(string UserId)
        {
            try
            {
                TalathiMasterOrclBAL _TalathiMaster = new TalathiMasterOrclBAL();
                return Ok(_TalathiMaster.GetTalathiData(UserId));
            }
            catch (Exception e)
            {
                CommanCls.logerrors("TalathiMasterApiController", "GetTalathiData", e);
                throw e;
            }
        }

        [HttpGet]
        [Route("GetTalathiDataById")]
        public IHttpActionResult GetTalathiDataById(string TalathiId)
        {
            try
            {
                TalathiMasterOrclBAL _TalathiMaster = new TalathiMasterOrclBAL();
                return Ok(_TalathiMaster.GetTalathiDataById(TalathiId));
            }
            catch (Exception e)
            {
                CommanCls.logerrors("TalathiMasterApiController", "GetTalathiDataById", e);
                throw e;
            }
        }


        [HttpGet]
        [Route("GetEditedTalathiData")]
        public IHttpActionResult GetEditedTalathiData(string TalathiId)
        {
            try
            {
                TalathiMasterOrclBAL _TalathiMaster = new TalathiMasterOrclBAL();
                return Ok(_TalathiMaster.GetEditedTalathiData(TalathiId));
            }
            catch (Exception e)
            {
                CommanCls.logerrors("TalathiMasterApiController", "GetEditedTalathiData", e);
                throw e;
            }
        }


        /// <summary>
        /// All fifteen values, PageNo and PageSize included, arrive as strings and are forwarded
        /// untouched, so any parsing or defaulting happens in the BAL.
        /// </summary>
        [HttpGet]
        [Route("GetTalathiDataBySorting")]
        public IHttpActionResult GetTalathiDataBySorting(string Userid, string Talathiid, string PageNo, string PageSize, string Name, string Email, string MobileNumber,
                                            string City, string TalathiStatus, string Status, string UrlCode, string CreatedDate, string CreatedBy, string RequestType, string sortOrder)
        {
            try
            {

                List<Talathi> TalathiList = new List<Talathi>();
                TalathiMasterOrclBAL _TalathiMaster = new TalathiMasterOrclBAL();
                // The arguments are positional and all strings, so their order here must match the
                // BAL signature exactly; a swap would still compile and filter or sort on the
                // wrong field.
                TalathiList = _TalathiMaster.GetTalathiDataBySorting(Userid, Talathiid, PageNo, PageSize, Name, Email, MobileNumber, City,
               TalathiStatus, Status, UrlCode, CreatedDate, CreatedBy, RequestType, sortOrder);
                return Ok(TalathiList);
            }
            catch (Exception e)
            {

                CommanCls.logerrors("TalathiMasterApiController", "GetTalathiDataBySorting", e);
                throw e;
            }
        }


        /// <summary>
        /// Both values are read from the query string and handed to the BAL as given; whatever it
        /// returns is the response body.
        /// </summary>
        [HttpGet]
        [Route("GetUserForTalathi")]
        public IHttpActionResult GetUserForTalathi(string EmailId, string Password)
        {
            try
            {
                TalathiMasterOrclBAL _TalathiMaster = new TalathiMasterOrclBAL();
                return Ok(_TalathiMaster.GetUserForTalathi(EmailId, Password));
            }
            catch (Exception e)
            {
                CommanCls.logerrors("TalathiMasterApiController", "GetUserForTalathi", e);
                throw e;
            }
        }


        /// <summary>
        /// Deletion is routed as an HTTP GET with talathiid and userid in the query string, and the
        /// BAL's string outcome becomes the response body.
        /// </summary>
        [HttpGet]
        [Route("DeleteTalathi")]
        public IHttpActionResult DeleteTalathi(string talathiid, string userid)
        {
            // The result starts empty, but the catch always rethrows, so Ok(result) below is
            // reached only after DeleteTalathi returns.
            string result = string.Empty;
            try
            {
                TalathiMasterOrclBAL _TalathiMaster = new TalathiMasterOrclBAL();
                result = _TalathiMaster.DeleteTalathi(talathiid, userid);
            }
            catch (Exception e)
            {
                CommanCls.logerrors("TalathiMasterApiController", "DeleteTalathi", e);
                throw e;
            }
            return Ok(result);
        }

        #endregion
        clsEncr decrypt = new clsEncr();

    }
}
