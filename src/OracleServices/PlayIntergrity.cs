/*
 * Verifies a Google Play Integrity token on the server by decoding it through the Play Integrity
 * API with service-account credentials. The token is accepted only when the nonce, package name,
 * app recognition verdict and device recognition verdict all pass. VerifyIntegrityTokenAsync is
 * the public entry point and reduces every outcome to true or false.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.PlayIntegrity.v1;
using Google.Apis.Services;
using System.Security.Cryptography;
using LMSBankApi.Services;
using System;
using System.Linq;
using System.Web;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Google.Apis.PlayIntegrity.v1.Data;
using System.Configuration;

namespace LMSBankApi.OracleServices
{
    public class PlayIntergrity
    {
        private static readonly HttpClient _httpClient;

        /// <summary>
        /// Runs once, before the type is first used. Setting ServicePointManager.SecurityProtocol
        /// to TLS 1.2 affects every connection the process makes afterwards, not just this class.
        /// </summary>
        static PlayIntergrity()
        {
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            var handler = new HttpClientHandler() { AllowAutoRedirect = false };

            _httpClient = new HttpClient(handler);

        }
        /// <summary>
        /// Returns GoogleCheck's verdict. Any exception that escapes is printed to the console and
        /// turned into false.
        /// </summary>
        public async Task<bool> VerifyIntegrityTokenAsync(string integrityToken, string expectedNonce)
        {
            try
            {
                var result = await GoogleCheck(integrityToken, expectedNonce);
                return result;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Play Integrity token validation failed: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The credential file path comes from the IntegrityToken app setting and is scoped to the
        /// playintegrity API. The decode request runs through the blocking Execute call.
        /// </summary>
        private async Task<bool> GoogleCheck(string integrityToken, string expectedNonce)
        {

            string jsonKeyPath = ConfigurationManager.AppSettings["IntegrityToken"];

            string packageName = "com.example.app";
            try
            {
                // Step 1: Load the service account credentials from the JSON key file.
                var credential = GoogleCredential.FromFile(jsonKeyPath)
                                                  .CreateScoped("https://www.googleapis.com/auth/playintegrity");

                var playIntegrityService = new PlayIntegrityService(new Google.Apis.Services.BaseClientService.Initializer()
                {
                    HttpClientInitializer = credential,
                    ApplicationName = "Play Integrity Client"
                });

                // Prepare the request payload
                var requestBody = new DecodeIntegrityTokenRequest
                {
                    IntegrityToken = integrityToken // The integrity token sent from the client
                };

                var decodeResult = playIntegrityService.V1.DecodeIntegrityToken(
                    requestBody, packageName
                ).Execute();

                // Extract and verify the payload
                var payload = decodeResult;

                // Check the request nonce, package name and app recognition verdict
                var details = payload.TokenPayloadExternal.RequestDetails;
                // Rejects the token when the expected nonce is empty, the request details are
                // missing, the nonce or package name differs under ordinal case-sensitive
                // comparison, or the app verdict is not PLAY_RECOGNIZED. Through ?., a missing
                // AppIntegrity also fails.
                if (string.IsNullOrEmpty(expectedNonce) || details == null ||
                    !string.Equals(details.Nonce, expectedNonce, StringComparison.Ordinal) ||
                    !string.Equals(details.RequestPackageName, packageName, StringComparison.Ordinal) ||
                    payload.TokenPayloadExternal.AppIntegrity?.AppRecognitionVerdict != "PLAY_RECOGNIZED")
                {
                    return false;
                }

                // Check if the device passes basic integrity checks
                if (payload.TokenPayloadExternal.DeviceIntegrity.DeviceRecognitionVerdict != null &&
                    (payload.TokenPayloadExternal.DeviceIntegrity.DeviceRecognitionVerdict.Contains("MEETS_DEVICE_INTEGRITY") ||
                    payload.TokenPayloadExternal.DeviceIntegrity.DeviceRecognitionVerdict.Contains("MEETS_STRONG_INTEGRITY")))
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Exceptions here, such as a missing key file or a null DeviceIntegrity, are
                // logged and returned as false, so they seldom reach VerifyIntegrityTokenAsync's
                // own catch.
                CommanCls.logerrors("GoogleCheck", "Intergrity", ex);
                return false; // Integrity check failed
            }
        }


    }
}
