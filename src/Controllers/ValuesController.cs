/*
 * Fetches limit-utilization records from a remote limit service on behalf of a Web API caller. The
 * GET action sends the caller's UserID and Password as request headers and starts an HTTP POST to
 * a URL built from the LimitApiURL app setting. While that POST runs, it also calls
 * CommanCls.getDataFromAPIPFMS with the same URL and headers. It then waits for the POST and, on a
 * success status, copies each returned record into a new list. Any other status yields an empty
 * list.
 */
using LMSBankApi.Services;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Web.Http;
using Newtonsoft.Json;
using RestSharp;
using System.Net.Mail;
using Google.Apis.Auth.OAuth2;
using Google.Apis.PlayIntegrity.v1;
using Google.Apis.PlayIntegrity.v1.Data;
using Oracle.ManagedDataAccess;
using Oracle.ManagedDataAccess.Client;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Net.Http.Headers;
using LMSBankApi.Controllers;
using DocumentFormat.OpenXml.Drawing.Charts;
using System.Data.OleDb;
using DocumentFormat.OpenXml.Spreadsheet;


namespace LMSBankApi.Controllers
{
    public class ValuesController : ApiController
    {
       
        /// <summary>
        /// Callers get an empty list, not an error, whenever the remote status is not a success
        /// code.
        /// </summary>
        [HttpGet]
        public List<LimitUtilization> ConsumeAPI(string UserID, string Password)
        {
            List<LimitUtilization> limitUtilizationList = new List<LimitUtilization>();

            using (var httpClient = new HttpClient())
            {
                // Add login headers if provided
                if (UserID != null && Password != null)
                {
                    httpClient.DefaultRequestHeaders.Add("UserID", UserID);
                    httpClient.DefaultRequestHeaders.Add("Password", Password);
                }

                // The request body is the same account number the query string carries, serialized
                // as JSON.
                var postTask = httpClient.PostAsJsonAsync(System.Configuration.ConfigurationManager.AppSettings["LimitApiURL"] + "//LimitApi/api/GetLimit/GetLimitUtilizationPost?AccountNumber=1508104000031976", 1508104000031976);
                var respp = new Dictionary<string, string>();
                var headr = new Dictionary<string, string>();
                // This dictionary gets both entries even when a value is null, unlike the
                // HttpClient headers above.
                headr.Add("UserID", UserID);
                headr.Add("Password", Password);

                string rr = CommanCls.getDataFromAPIPFMS(System.Configuration.ConfigurationManager.AppSettings["LimitApiURL"] + "//LimitApi/api/GetLimit/GetLimitUtilizationPost?AccountNumber=1508104000031976", respp, headr, "post");

                // Result blocks until the POST completes, and a request failure surfaces here as
                // an AggregateException.
                var response = postTask.Result;

                if (response.IsSuccessStatusCode)
                {
                    // The body must deserialize as a JSON array of objects with the four
                    // LimitUtilization fields.
                    var readTask = response.Content.ReadAsAsync<LimitUtilization[]>();
                    LimitUtilization[] limitUtilizationArray = readTask.Result;

                    foreach (var item in limitUtilizationArray)
                    {
                        LimitUtilization limitUtilization = new LimitUtilization();
                        limitUtilization.AccountNumber = item.AccountNumber;
                        limitUtilization.TotalLimit = item.TotalLimit;
                        limitUtilization.UtilizedLimit = item.UtilizedLimit;
                        limitUtilization.AvailableLimit = item.AvailableLimit;
                        limitUtilizationList.Add(limitUtilization);
                    }
                }
            }

            return limitUtilizationList;
        }
     



    }
    /// <summary>
    /// Holds one account's limit figures as the service returns them.
    /// </summary>
    public class LimitUtilization
    {
        public string AccountNumber { get; set; }
        public double TotalLimit { get; set; }
        public double UtilizedLimit { get; set; }
        public double AvailableLimit { get; set; }
    }
    public class Error
    {
        public string ErrorMessage { get; set; }
    }



}
