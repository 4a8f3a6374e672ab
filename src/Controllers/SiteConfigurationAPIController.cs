/*
 * Serves the site configuration endpoints under api/SiteConfigration, behind the Authorize filter:
 * saving a configuration, reading it for a user, and reading its created and updated details. Each
 * action stores a new SiteConfigurationOrclBAL in siteConf, delegates to it and wraps the result
 * in Ok. Errors are logged through CommanCls.logerrors under the name SiteConfigrationOrclBAL and
 * rethrown.
 */
using LMSBankApi.Models;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Web;
using System.Web.Http;
using System.Security.Cryptography;
using LMSBankApi.Services;

using Newtonsoft.Json;
using LMSBankApi.OracleServices;

namespace LMSBankApi.Controllers
{
    [RoutePrefix("api/SiteConfigration")]
    [Authorize]
    public class SiteConfigurationAPIController : ApiController
    {


        /// <summary>
        /// Assigned afresh at the start of each action, so no state carries over from earlier calls
        /// through this field.
        /// </summary>
        SiteConfigurationOrclBAL siteConf;


        #region Add Site Configuration Details
        /// <summary>
        /// Add data on Site Configration Tbale
        /// </summary>

        [HttpPost]
        [Route("AddEditSiteConfigration")]
        public IHttpActionResult AddEditSiteConfigration(SiteConfig siteConfig)
        {
            // One POST handles both add and edit; the bound model goes unchanged to
            // AddEdititeConfiguration.
            try
            {
                siteConf = new SiteConfigurationOrclBAL();
                return Ok(siteConf.AddEdititeConfiguration(siteConfig));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SiteConfigrationOrclBAL", "AddEditSiteConfigration", ex);
                throw ex;
                
            }
        }

        [HttpGet]
        [Route("GetSiteConfiguration")]
        public IHttpActionResult GetSiteConfiguration(string UserID)
        {
            // UserID is passed as sent, with no decryption or conversion.
            try
            {
                siteConf = new SiteConfigurationOrclBAL();
                return Ok(siteConf.GetSiteConfiguration(UserID));
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SiteConfigrationOrclBAL", "GetSiteConfiguration", ex);
                throw ex;

            }
        }

        #region for created and updated after API call
        [Route("GetCreatedByUpdatedBysiteconfiguration")]
        [HttpGet]
        public IHttpActionResult GetCreatedByUpdatedBysiteconfiguration(string SiteConfId)
        {

            try
            {
                // The empty list is replaced by the BAL result two lines below, so the caller
                // receives whatever GetCreatedNUpatedDateOfSiteConfiguration returns.
                List<SiteconfigurationCreatedUpdated> siteconfigdates = new List<SiteconfigurationCreatedUpdated>();
                siteConf = new SiteConfigurationOrclBAL();
                siteconfigdates = siteConf.GetCreatedNUpatedDateOfSiteConfiguration(SiteConfId);
                return Ok(siteconfigdates);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SiteConfigrationOrclBAL", "GetCreatedByUpdatedBysiteconfiguration", ex);
                throw ex;
                
            }
        }


        #endregion


        #endregion






    }
}
