/*
 * Provides authorized endpoints under api/DPLimitMasterApi that list, update and report DP limit
 * records through LimitMasterOrclBAL, using a controller class nested inside the outer
 * DPLimitMaster class. Each action builds its own LimitMasterOrclBAL and returns the result with
 * Ok. On any exception, the action logs it and answers with InternalServerError carrying the
 * exception, rather than rethrowing it.
 */
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using LMSBankApi.Services;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Http;

namespace LMSBankApi.Controllers
{
    public class DPLimitMaster
    {

        [RoutePrefix("api/DPLimitMasterApi")]
        [Authorize]
        public class DPLimitMasterController : ApiController
        {
            private Oracle.ManagedDataAccess.Client.OracleCommand cmd;
            private LMSBankApi.DAL.clsEncr decrypt = new LMSBankApi.DAL.clsEncr();
            private LMSBankApi.DAL.clsEncr encryptDecrypt = new LMSBankApi.DAL.clsEncr();
            private LimitMasterOrclBAL _DPLimitMasterrOrclBAL;


            #region DPLimitMaster

            [HttpGet]
            [Route("GetDPLimitMasterList")]
            public IHttpActionResult GetDPLimitMasterList(string createdDate)
            {
                try
                {
                    LimitMasterOrclBAL limitMasterBll = new LimitMasterOrclBAL();

                    List<DPLimitModel> dpLimitDetailsList = limitMasterBll.GetDPLimitMasterList(createdDate);

                    return Ok(dpLimitDetailsList);
                }
                catch (Exception ex)
                {
                    LMSBankApi.Services.CommanCls.logerrors("GetDPLimitMasterList", "GetDPLimitReportList", ex);
                    return InternalServerError(ex);
                }
            }


           

            [HttpPost]
            [Route("UpdateDPLimit")]
            public IHttpActionResult UpdateDPLimit(DPLimitUpdateRequest request)
            {
                try
                {
                    LimitMasterOrclBAL BLL = new LimitMasterOrclBAL();

                    // The body is the data layer's boolean, so an update that fails without
                    // throwing still gets a 200 response carrying false.
                    bool isUpdated = BLL.UpdateDPLimit(request);

                    return Ok(isUpdated);
                }
                catch (Exception ex)
                {
                    LMSBankApi.Services.CommanCls.logerrors("DPLimitMasterController", "UpdateDPLimit", ex);
                    return InternalServerError(ex);
                }
            }


            [HttpGet]
            [Route("GetDPLimitReportList")]
            public IHttpActionResult GetDPLimitReportList(string fromDate, string ToDate, string PageSize, int PageNo)
            {
                try
                {
                    LimitMasterOrclBAL limitMasterOrclBAL = new LimitMasterOrclBAL();

                    // Paging values are forwarded unchanged, with PageSize kept as a string and
                    // PageNo as an int, and no range check is made here.
                    List<DPLimitModel> dpLimitDetailsList = limitMasterOrclBAL.GetDPLimitReportList(fromDate, ToDate, PageSize, PageNo);

                    return Ok(dpLimitDetailsList);
                }
                catch (Exception ex)
                {
                    LMSBankApi.Services.CommanCls.logerrors("GetDPLimitReportList", "GetDPLimitReportList", ex);
                    return InternalServerError(ex);
                }
            }



            #endregion


            public DPLimitMasterController()
            {

            }
        }
    }
}
