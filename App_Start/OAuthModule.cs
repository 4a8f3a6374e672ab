/*
 * An IIS HTTP module that plugs one shared OAuth authorization server into the ASP.NET pipeline in
 * two stages. During AuthenticateRequest, a Bearer token from the Authorization header is checked
 * and, if it yields an identity, becomes both the request principal and the thread principal.
 * During PostAuthenticateRequest, a POST to /token is answered directly with the server's JSON
 * result and the pipeline is ended there.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Web;
using LMSBankApi.Models;
using Microsoft.Owin.Security.OAuth;
using Newtonsoft.Json;

namespace LMSBankApi
{
    /// <summary>
    /// The OAuth wiring of the application's startup: POST /token runs MyAuthorizationServerProvider
    /// (resource-owner password grant), and a request that carries "Authorization: Bearer token"
    /// is signed in as the token's user, so that [Authorize] passes.
    /// </summary>
    public class OAuthModule : IHttpModule
    {
        /// <summary>
        /// Static, so one server is shared by every request and every module instance; its token
        /// path is the same path IssueToken compares against.
        /// </summary>
        private static readonly OAuthAuthorizationServer Server = new OAuthAuthorizationServer(new OAuthAuthorizationServerOptions
        {
            TokenEndpointPath = "/token",
            Provider = new MyAuthorizationServerProvider()
        });

        public void Init(HttpApplication application)
        {
            // Authentication runs first, so the principal is set before any later stage checks
            // authorization.
            application.AuthenticateRequest += (sender, e) => Authenticate(((HttpApplication)sender).Context);
            application.PostAuthenticateRequest += (sender, e) => IssueToken((HttpApplication)sender);
        }

        private static void Authenticate(HttpContext context)
        {
            string header = context.Request.Headers["Authorization"];
            // The scheme match ignores case, so "bearer abc" is accepted as well as "Bearer abc".
            if (header == null || !header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return;
            // Substring(7) drops the seven characters of "Bearer " and Trim removes any extra
            // spaces around the token.
            ClaimsIdentity identity = Server.AuthenticateBearer(header.Substring(7).Trim());
            // A token that gives no identity leaves the request anonymous; the request is not
            // rejected here.
            if (identity == null) return;
            context.User = new ClaimsPrincipal(identity);
            // The thread principal is set as well, so code that reads Thread.CurrentPrincipal sees
            // the same user.
            Thread.CurrentPrincipal = context.User;
        }

        private static void IssueToken(HttpApplication application)
        {
            HttpContext context = application.Context;
            // The path match ignores case, but the method must be exactly "POST"; any other
            // request continues through the pipeline unchanged.
            if (!string.Equals(context.Request.Path, "/token", StringComparison.OrdinalIgnoreCase) || context.Request.HttpMethod != "POST") return;
            // The pipeline event handler is synchronous, so it blocks on the async token handler.
            OAuthTokenEndpointResult result = Server.HandleTokenRequestAsync(context.Request.Form).GetAwaiter().GetResult();
            context.Response.StatusCode = result.StatusCode;
            context.Response.ContentType = "application/json";
            // Headers whose value is null are skipped, and several values of one header are joined
            // with commas.
            foreach (var header in result.Headers.Where(h => h.Value != null))
                context.Response.AppendHeader(header.Key, string.Join(",", header.Value));
            context.Response.Write(JsonConvert.SerializeObject(result.Body));
            // Ends the request at this point, so the token response never reaches Web API routing.
            application.CompleteRequest();
        }

        public void Dispose() { }
    }
}
