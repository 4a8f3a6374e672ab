/*
 * Sends this service's outbound HTTP calls and exposes them as blocking static methods.
 * getDataFromAPIPost turns the parameters into a JSON body, can pass that body through encrypt
 * first, sends it and returns the reply body, or an empty string for a non-success status. On a
 * 401 it fetches a new bearer token through getToken and repeats the call once. getToken uses the
 * form-encoded helper getDataFromAPIURLENC. encrypt and decrypt are themselves getDataFromAPIPost
 * calls to a remote encryption endpoint. All calls share the static token and a per-thread retry
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace LMSBankApi.Services
{
    public partial class CommanCls
    {
        /// <summary>
        /// Shared by every thread. getDataFromAPIPost overwrites it whenever a 401 triggers a token
        /// refresh.
        /// </summary>
        static public string token;

        /// <summary>
        /// Each thread has its own copy. It stops the 401 retry from recursing more than once. This
        /// works because RunSync blocks, so the retry runs on the thread that set the flag.
        /// </summary>
        [ThreadStatic]
        private static bool retryingAfterUnauthorized;

        /// <summary>
        /// Returns a status text rather than throwing for the checks below. When sending goes
        /// ahead, it returns the reply decoded as a JSON string.
        /// </summary>
        public static string SendSmsMessage(string mobileNumber, string message)
        {
            // Check if SMS sending is enabled
            bool enableSmsSending = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["EnableSmsSending"] ?? "false");
            // A missing setting falls back to "false", so SMS is off unless the setting is present
            // and true.
            if (!enableSmsSending)
            {
                return "SMS sending is disabled. Enable 'EnableSmsSending' in the configuration to send messages.";
            }

            if (string.IsNullOrEmpty(mobileNumber) || string.IsNullOrEmpty(message))
                return "Invalid input: Both 'mobileNumber' and 'message' parameters are required.";

            // Remove the two-digit country code from a 12-digit mobileNumber

            if (!string.IsNullOrEmpty(mobileNumber) && mobileNumber.Length == 12)
            {
                // Keeps the last ten digits. For example, "919876543210" becomes "9876543210". Any
                // other length is left as it is, and the check below rejects it unless it is
                // exactly ten digits.
                mobileNumber = mobileNumber.Substring(2);
            }

            // Validate mobile number
            if (mobileNumber.Length != 10 || !Regex.IsMatch(mobileNumber, @"^[6789]\d{9}$"))
            {
                // The pattern accepts exactly ten digits whose first digit is 6, 7, 8 or 9.
                // "5876543210" fails it.
                return "Invalid mobile number. Please enter a valid 10-digit";
            }

            // Builds a nested object of the form { Data: { MobileNumber, MessageTemplate } } as
            // the request payload.
            dynamic parameters = new ExpandoObject();
            parameters.Data = new ExpandoObject();
            parameters.Data.MobileNumber = mobileNumber;
            parameters.Data.MessageTemplate = message;
            logerrors("CommanCls", "SendSmsMessage", "parameter " + parameters);
            Dictionary<string, string> headers =
                 new Dictionary<string, string>();
            // The format "ffff" gives ten-thousandths of a second. The two parts come from
            // separate clock reads, so they can differ.
            string month = DateTime.Now.ToString("ffff");
            string day = DateTime.Now.ToString("ffff");
            // The session id has the form four digits, "gfms-", four digits, then "s".
            string hrs = month + "gfms-" + day + "s";
            headers.Add("x-session-id", hrs);
            string response = callLMSConnectApi("/prov/v1/transaction/sms", parameters, headers, "post");
            // The reply must be a JSON string literal. Escapes inside the text are decoded by the
            // parser, so the result is that text.
            string data = JsonConvert.DeserializeObject<string>(response);
            return data;
        }
        /// <summary>
        /// Prefixes the configured baseURL to methodUrl and always asks the callee to serialize the
        /// parameters to JSON.
        /// </summary>
        public static string callLMSConnectApiForSms(string methodUrl, object parameters, Dictionary<string, string> headers, bool encrypt = false, string apiVerb = "post")
        {
            string apiURL = System.Configuration.ConfigurationManager.AppSettings["baseURL"];
            logerrors("CommanCls", "getDataFromAPIPostForSms", "API Url set " + apiURL);
            return getDataFromAPIPostForSms(apiURL + methodUrl, parameters, headers, "post", encrypt, true);
        }
        /// <summary>
        /// Works like getDataFromAPIPost, but a 401 or 400 is only logged and never retried. Any
        /// non-success status returns an empty string.
        /// </summary>
        public static string getDataFromAPIPostForSms(string url, object parameters, Dictionary<string, string> headers, string ApiVerb, bool doEncrypt, bool doSerialize)
        {
            logerrors("CommanCls", "getDataFromAPIPost", url);
            logerrors("CommanCls", "getDataFromAPIPost", ApiVerb);
            string response = "";
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    string postData = "";

                    if (parameters != null)
                    {
                        // For an unserialized call the body is the object's ToString(). For a
                        // string this is the text itself.
                        postData = parameters.ToString();
                        if (doSerialize)
                        {
                            postData = Newtonsoft.Json.JsonConvert.SerializeObject(parameters);
                        }
                    }
                    logerrors("CommanCls", "getDataFromAPIPostForSms", "payload length " + postData.Length);
                    // With doEncrypt set, the body is replaced by what encrypt returns. That makes
                    // a separate blocking HTTP call before this request is sent.
                    var data = new StringContent((doEncrypt) ? encrypt(postData) : postData, Encoding.UTF8, "application/json");

                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> item in headers)
                        {
                            logerrors("CommanCls", "getDataFromAPIPostForSms", "header " + item.Key);
                            httpClient.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                    }
                    // Zero hours, five minutes and sixty seconds add up to a six-minute timeout.
                    httpClient.Timeout = new TimeSpan(0, 5, 60);

                    HttpResponseMessage Apresponse;
                    // The comparison is case-sensitive. Only "Get" sends a GET; "get", "post" or
                    // anything else sends a POST.
                    if (ApiVerb == "Get")
                    {
                        Apresponse = RunSync(async () => {
                            var result = await httpClient.GetAsync(url);
                            return result;
                        });
                    }
                    else
                    {
                        Apresponse = RunSync(async () => {
                            var result = await httpClient.PostAsync(url, data);
                            return result;
                        });
                    }
                    logerrors("CommanCls", "getDataFromAPIPostForSms", Apresponse.ToString());
                    if (Apresponse.IsSuccessStatusCode)
                    {
                        // Blocks until the body has been read.
                        response = Apresponse.Content.ReadAsStringAsync().Result;
                        logerrors("CommanCls", "getDataFromAPIPostForSms", "response length " + response.Length);
                    }
                    else if (Apresponse.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        logerrors("CommanCls", "getDataFromAPIPostForSms", Apresponse.ToString());
                    }
                    else if (Apresponse.StatusCode == HttpStatusCode.BadRequest)
                    {

                        logerrors("CommanCls", "getDataFromAPIPostForSms", Apresponse.ToString());
                    }

                    httpClient.Dispose();
                }
            }
            catch (Exception ex)
            {
                logerrors("CommanCls", "getDataFromAPIPostForSms", ex.Message);
                // Failures in sending, such as timeouts or connection errors, are logged and
                // passed to the caller.
                throw ex;
            }
            return response;
        }
        /// <summary>
        /// A non-success status gives an empty string. The only exception is a 401 on a call that
        /// carried an Authorization header, which is retried once with a new token.
        /// </summary>
        public static string getDataFromAPIPost(string url, object parameters, Dictionary<string, string> headers, string ApiVerb, bool doEncrypt, bool doSerialize)
        {
            logerrors("CommanCls", "getDataFromAPIPost", url);
            logerrors("CommanCls", "getDataFromAPIPost", ApiVerb);
            string response = "";
            // Set only by the 401 branch. The retry is run after this client has been disposed.
            bool shouldValidate = false;
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    string postData = "";

                    if (parameters != null)
                    {
                        postData = parameters.ToString();
                        if (doSerialize)
                        {
                            postData = Newtonsoft.Json.JsonConvert.SerializeObject(parameters);
                        }
                    }
                    logerrors("CommanCls", "getDataFromAPIPost", "payload length " + postData.Length);
                    var data = new StringContent((doEncrypt) ? encrypt(postData) : postData, Encoding.UTF8, "application/json");
                    
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> item in headers)
                        {
                            logerrors("CommanCls", "getDataFromAPIPost", "header " + item.Key);
                            httpClient.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                    }
                    httpClient.Timeout = new TimeSpan(0, 5, 60);

                    HttpResponseMessage Apresponse;
                    if (ApiVerb == "Get")
                    {
                        Apresponse = RunSync(async () => {
                            var result = await httpClient.GetAsync(url);
                            return result;
                        });
                    }
                    else
                    {
                        Apresponse = RunSync(async () => {
                            var result = await httpClient.PostAsync(url, data);
                            return result;
                        });
                    }
                    logerrors("CommanCls", "getDataFromAPIPost", Apresponse.ToString());
                    if (Apresponse.IsSuccessStatusCode)
                    {
                        response = Apresponse.Content.ReadAsStringAsync().Result;
                        logerrors("CommanCls", "getDataFromAPIPost", "response length " + response.Length);
                    }
                    else if (Apresponse.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // Only a call that sent an Authorization header, and is not already a
                        // retry, gets a token refresh.
                        if (httpClient.DefaultRequestHeaders.Contains("Authorization") && !retryingAfterUnauthorized)
                        {
                            // Changes the caller's own dictionary, so the caller keeps the new
                            // bearer header after the call returns.
                            headers.Remove("Authorization");
                            // Also updates the shared static token, which every thread sees.
                            token = getToken();
                            headers.Add("Authorization", "Bearer " + token);
                            shouldValidate = true;
                        }
                    }
                    else if (Apresponse.StatusCode == HttpStatusCode.BadRequest)
                    {

                        logerrors("CommanCls", "getDataFromAPIPost", Apresponse.ToString());
                    }

                    httpClient.Dispose();
                    // The retry runs on a fresh HttpClient with identical arguments, including
                    // encrypting the body again when doEncrypt is set. A second 401 on the retry
                    // is not retried again.
                    if (shouldValidate)
                    {
                        // getToken sends its request through getDataFromAPIURLENC, so fetching the
                        // token cannot start another 401 retry.
                        retryingAfterUnauthorized = true;
                        try
                        {
                            // The retry's result replaces the empty response from the failed
                            // attempt.
                            response = getDataFromAPIPost(url, parameters, headers, ApiVerb, doEncrypt, doSerialize);
                        }
                        finally
                        {
                            // Resetting the flag in finally means a thrown retry does not leave
                            // the flag set and block later retries on this thread.
                            retryingAfterUnauthorized = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logerrors("CommanCls", "getDataFromAPIPost", ex.Message);
                throw ex;
            }
            return response;
        }

        /// <summary>
        /// Runs an async call on the thread pool and blocks until it ends, so no request context is
        /// captured; an exception comes out as thrown, not wrapped.
        /// </summary>
        private static T RunSync<T>(Func<Task<T>> func)
        {
            return Task.Run(func).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Sends the parameters as an application/x-www-form-urlencoded body ("Get" sends them as
        /// the query string) and returns the body on success, else an empty string. Transport
        /// errors are logged and rethrown.
        /// </summary>
        public static string getDataFromAPIURLENC(string url, Dictionary<string, string> parameters, Dictionary<string, string> headers, string ApiVerb)
        {
            logerrors("CommanCls", "getDataFromAPIURLENC", url);
            string response = "";
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    // A null dictionary produces an empty form, so the POST body or the query
                    // string is empty.
                    FormUrlEncodedContent data = new FormUrlEncodedContent(parameters ?? new Dictionary<string, string>());
                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> item in headers)
                        {
                            httpClient.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                    }
                    httpClient.Timeout = new TimeSpan(0, 5, 60);

                    HttpResponseMessage Apresponse;
                    if (ApiVerb == "Get")
                    {
                        string query = data.ReadAsStringAsync().Result;
                        // If the url already has a query, the form is appended with "&". For
                        // example, "/api?x=1" with {k: v} becomes "/api?x=1&k=v". An empty form
                        // leaves the url unchanged.
                        string getUrl = query == "" ? url : url + (url.Contains("?") ? "&" : "?") + query;
                        Apresponse = RunSync(async () => await httpClient.GetAsync(getUrl));
                    }
                    else
                    {
                        Apresponse = RunSync(async () => await httpClient.PostAsync(url, data));
                    }
                    if (Apresponse.IsSuccessStatusCode)
                    {
                        response = Apresponse.Content.ReadAsStringAsync().Result;
                    }
                    else
                    {
                        // For any non-success status only the response summary is logged. There is
                        // no retry, and an empty string is returned.
                        logerrors("CommanCls", "getDataFromAPIURLENC", Apresponse.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                logerrors("CommanCls", "getDataFromAPIURLENC", ex.Message);
                throw;
            }
            return response;
        }

        /// <summary>
        /// Sends the parameters as a JSON object body, as getDataFromAPIPost does without encryption.
        /// </summary>
        public static string getDataFromAPIPFMS(string url, Dictionary<string, string> parameters, Dictionary<string, string> headers, string ApiVerb)
        {
            // The dictionary is serialized as a flat JSON object of its keys and values.
            return getDataFromAPIPost(url, parameters, headers, ApiVerb, false, true);
        }

        /// <summary>
        /// Requests a token with the client-credentials grant, using the client id and secret from
        /// configuration. It returns the access_token field of the JSON reply.
        /// </summary>
        public static string getToken()
        {
            logerrors("CommanCls", "getToken", "token start");
            string baseURL = System.Configuration.ConfigurationManager.AppSettings["baseURL"];
            string apiGetToken = baseURL + "/oauth/oauth20/generateaccesstoken";
            Dictionary<string, string> headers =
                new Dictionary<string, string>();

            Dictionary<string, string> parameters =
                new Dictionary<string, string>();
            parameters.Add("grant_type", "client_credentials");
            parameters.Add("client_id", System.Configuration.ConfigurationManager.AppSettings["apiTokenClientId"]);
            parameters.Add("client_secret", System.Configuration.ConfigurationManager.AppSettings["apiTokenClientSecret"]);

            // Sends the values as a form-encoded POST. Because no Authorization header is sent,
            // getting a token never calls the 401 retry path.
            string response = getDataFromAPIURLENC(apiGetToken, parameters, headers, "post");
            return JsonConvert.DeserializeObject<authResp>(response).access_token;
        }

        /// <summary>
        /// Sends the text as { body: text } to the configured encryption service's /Encryption
        /// endpoint. It returns the reply with its first and last characters removed.
        /// </summary>
        public static string encrypt(string text)
        {
            logerrors("AccountMasterApiController", "encrypt", "enc start");
            dynamic parameters = new ExpandoObject();
            parameters.body = text;
            // This request has no Authorization header, so a 401 from the encryption service is
            // not retried.
            string response = getDataFromAPIPost(System.Configuration.ConfigurationManager.AppSettings["encryptionAPIURL"] + "/Encryption",
                parameters, new Dictionary<string, string>(), "post", false, true);
            // Removes the surrounding quotes from a JSON string reply, so "\"abc\"" becomes "abc".
            // An empty reply, which is what a non-success status produces, makes Substring throw.
            response = response.Substring(1, response.Length - 2);
            logerrors("AccountMasterApiController", "encrypt", response);
            return response;
        }

        public static string decrypt(string text)
        {
            // The input is expected to be wrapped in one character at each end, which is stripped
            // before sending. Text shorter than two characters makes Substring throw.
            text = text.Substring(1, text.Length - 2);
            logerrors("AccountMasterApiController", "decrypt", "dec start");
            dynamic parameters = new ExpandoObject();
            parameters.body = text;
            string response = getDataFromAPIPost(System.Configuration.ConfigurationManager.AppSettings["encryptionAPIURL"] + "/Decryption",
                parameters, new Dictionary<string, string>(), "post", false, true);
            // Removes the quotes around the decrypted reply in the same way as encrypt.
            response = response.Substring(1, response.Length - 2);
            logerrors("AccountMasterApiController", "decrypt", "dec end");
            return response;
        }

    }
}
