/*
 * Checks sign-in against the running service: an admin password grant returns a bearer token that
 * opens the protected today-date endpoint, and a missing, altered or refused sign-in is turned
 * away.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    public class SignInTests
    {
        [Fact]
        public void TokenOpensAuthorizedEndpoint_GetTodayDate()
        {
            var response = Api.RequestToken(Api.Admin, Api.AdminPassword);
            // The body is parsed before the status is checked, so a reply that is not JSON fails
            // here rather than at the status assertion.
            var body = JObject.Parse(response.Content.ReadAsStringAsync().Result);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("bearer", (string)body["token_type"]);

            var date = Api.Send(HttpMethod.Get, "/api/UserLoginAPi/GetTodayDate", (string)body["access_token"]);
            Assert.Equal(HttpStatusCode.OK, date.StatusCode);
            var text = JToken.Parse(date.Content.ReadAsStringAsync().Result).ToString();
            // A run that crosses midnight, or a service on a different culture, can fail this
            // prefix check.
            Assert.StartsWith(DateTime.Now.ToString("dd MMM yyyy", CultureInfo.CurrentCulture), text);
        }

        [Fact]
        public void AuthorizedEndpointRefusesMissingOrForgedToken()
        {
            Assert.Equal(HttpStatusCode.Unauthorized, Api.Send(HttpMethod.Get, "/api/UserLoginAPi/GetTodayDate", null).StatusCode);
            // A good token with one extra character appended must be refused just like no token at
            // all.
            Assert.Equal(HttpStatusCode.Unauthorized, Api.Send(HttpMethod.Get, "/api/UserLoginAPi/GetTodayDate", Api.AdminToken + "x").StatusCode);
        }

        /// <summary>
        /// Every case expects 400 and the same error code; only the description tells a wrong
        /// password, an unknown user and a locked user apart.
        /// </summary>
        [Theory]
        [InlineData(Api.Admin, "Wrong@12345", "Invalid Credentials")]
        [InlineData("nobody@lmsbank.local", "Admin@12345", "Invalid Credentials")]
        [InlineData("locked@lmsbank.local", "Admin@12345", "User locked")]
        public void TokenRefusesBadSignIn(string user, string password, string description)
        {
            var response = Api.RequestToken(user, password);
            var body = JObject.Parse(response.Content.ReadAsStringAsync().Result);
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Equal("invalidlms_User", (string)body["error"]);
            Assert.Equal(description, (string)body["error_description"]);
        }
    }
}
