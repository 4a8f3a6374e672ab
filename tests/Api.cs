/*
 * Sends HTTP requests to the host named by the appSetting HostUrl through one shared HttpClient.
 * The bearer token is fetched once for the admin account and cached. Get and Post turn any status
 * other than 200 into an HttpRequestException carrying the status and the body; otherwise they
 * parse the body as JSON.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using LMSBankApi.DAL;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LMSBankApi.Tests
{
    /// <summary>Calls the running host on 127.0.0.1 as the browser does.</summary>
    public static class Api
    {
        public const string Admin = "admin@lmsbank.local";
        public const string AdminPassword = "Admin@12345";
        static readonly HttpClient Client = new HttpClient { BaseAddress = new System.Uri(ConfigurationManager.AppSettings["HostUrl"]) };
        static string adminToken;

        public static string Field(string plain) { return new clsEncr().EncryptStringAES(plain); }

        /// <summary>
        /// Password grant with the password encrypted by Field. The raw response is returned so a
        /// caller can inspect a failed sign-in.
        /// </summary>
        public static HttpResponseMessage RequestToken(string user, string password)
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "grant_type", "password" }, { "username", user }, { "password", Field(password) }, { "usertype", "0" }, { "ui", "" }
            });
            return Client.PostAsync("/token", form).Result;
        }

        public static string AdminToken
        {
            get
            {
                // Fetched on first use and reused for the rest of the run.
                if (adminToken == null)
                {
                    var response = RequestToken(Admin, AdminPassword);
                    adminToken = (string)JObject.Parse(response.Content.ReadAsStringAsync().Result)["access_token"];
                }
                return adminToken;
            }
        }

        public static HttpResponseMessage Send(HttpMethod method, string path, string token, HttpContent body = null)
        {
            var request = new HttpRequestMessage(method, path) { Content = body };
            // A null token sends no Authorization header, which lets a test check that a route
            // refuses anonymous calls.
            if (token != null) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            // Blocks on the task, so every helper is synchronous.
            return Client.SendAsync(request).Result;
        }

        public static JToken Get(string path)
        {
            var response = Send(HttpMethod.Get, path, AdminToken);
            var text = response.Content.ReadAsStringAsync().Result;
            if (response.StatusCode != HttpStatusCode.OK) throw new HttpRequestException(response.StatusCode + ": " + text);
            return JToken.Parse(text);
        }

        public static JToken Post(string path, object body)
        {
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            var response = Send(HttpMethod.Post, path, AdminToken, content);
            var text = response.Content.ReadAsStringAsync().Result;
            if (response.StatusCode != HttpStatusCode.OK) throw new HttpRequestException(response.StatusCode + ": " + text);
            // An empty reply yields null instead of a parse error.
            return text.Length == 0 ? null : JToken.Parse(text);
        }
    }
}
