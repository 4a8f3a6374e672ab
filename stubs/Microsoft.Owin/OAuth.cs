// Stand-in for Microsoft.Owin and Microsoft.Owin.Security.OAuth (Katana): the package Owin is
// not served. It holds the members that the app's OAuthAuthorizationServerProvider uses, and
// the resource-owner password grant of the token endpoint with bearer tokens that the
// endpoint signs (HMAC-SHA256 under a key made when the process starts) and checks.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Microsoft.Owin
{
    public class HeaderDictionary : Dictionary<string, string[]>
    {
        public HeaderDictionary() : base(StringComparer.OrdinalIgnoreCase) { }
    }

    public class FormCollection
    {
        readonly NameValueCollection values;
        public FormCollection(NameValueCollection values) { this.values = values; }
        public string this[string key] { get { return values[key]; } }
    }

    public class OwinRequest
    {
        readonly FormCollection form;
        public OwinRequest(NameValueCollection form) { this.form = new FormCollection(form); }
        public Task<FormCollection> ReadFormAsync() { return Task.FromResult(form); }
    }

    public class OwinResponse
    {
        public OwinResponse() { Headers = new HeaderDictionary(); }
        public HeaderDictionary Headers { get; private set; }
    }

    public class OwinContext
    {
        public OwinContext(NameValueCollection form)
        {
            Request = new OwinRequest(form);
            Response = new OwinResponse();
        }

        public OwinRequest Request { get; private set; }
        public OwinResponse Response { get; private set; }
    }
}

namespace Microsoft.Owin.Security.OAuth
{
    public class OAuthAuthorizationServerOptions
    {
        public OAuthAuthorizationServerOptions() { AuthenticationType = "Bearer"; AccessTokenExpireTimeSpan = TimeSpan.FromMinutes(20); }
        public string AuthenticationType { get; set; }
        public string TokenEndpointPath { get; set; }
        public TimeSpan AccessTokenExpireTimeSpan { get; set; }
        public OAuthAuthorizationServerProvider Provider { get; set; }
    }

    public abstract class BaseValidatingContext
    {
        protected BaseValidatingContext(OwinContext context, OAuthAuthorizationServerOptions options)
        {
            OwinContext = context;
            Options = options;
        }

        public OwinContext OwinContext { get; private set; }
        public OwinRequest Request { get { return OwinContext.Request; } }
        public OAuthAuthorizationServerOptions Options { get; private set; }
        public bool IsValidated { get; private set; }
        public bool HasError { get { return Error != null; } }
        public string Error { get; private set; }
        public string ErrorDescription { get; private set; }

        public bool Validated() { IsValidated = true; Error = null; return true; }

        public void SetError(string error, string errorDescription)
        {
            IsValidated = false;
            Error = error;
            ErrorDescription = errorDescription;
        }
    }

    public class OAuthValidateClientAuthenticationContext : BaseValidatingContext
    {
        public OAuthValidateClientAuthenticationContext(OwinContext context, OAuthAuthorizationServerOptions options) : base(context, options) { }
    }

    public class OAuthGrantResourceOwnerCredentialsContext : BaseValidatingContext
    {
        public OAuthGrantResourceOwnerCredentialsContext(OwinContext context, OAuthAuthorizationServerOptions options, string userName, string password)
            : base(context, options)
        {
            UserName = userName;
            Password = password;
        }

        public string UserName { get; private set; }
        public string Password { get; private set; }
        public ClaimsIdentity Identity { get; private set; }

        public bool Validated(ClaimsIdentity identity)
        {
            Identity = identity;
            return Validated();
        }
    }

    public class OAuthAuthorizationServerProvider
    {
        public virtual Task ValidateClientAuthentication(OAuthValidateClientAuthenticationContext context) { return Task.FromResult(0); }
        public virtual Task GrantResourceOwnerCredentials(OAuthGrantResourceOwnerCredentialsContext context) { return Task.FromResult(0); }
    }

    /// <summary>The result of a token request: the status, the JSON body and the headers the provider set.</summary>
    public class OAuthTokenEndpointResult
    {
        public int StatusCode { get; set; }
        public Dictionary<string, object> Body { get; set; }
        public HeaderDictionary Headers { get; set; }
    }

    /// <summary>The token endpoint and the bearer check of the authorization server middleware.</summary>
    public class OAuthAuthorizationServer
    {
        static readonly byte[] Key = NewKey();
        readonly OAuthAuthorizationServerOptions options;

        public OAuthAuthorizationServer(OAuthAuthorizationServerOptions options) { this.options = options; }

        static byte[] NewKey()
        {
            var key = new byte[32];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(key);
            return key;
        }

        public async Task<OAuthTokenEndpointResult> HandleTokenRequestAsync(NameValueCollection form)
        {
            var owin = new OwinContext(form);
            var result = new OAuthTokenEndpointResult { Headers = owin.Response.Headers, StatusCode = 400 };
            var client = new OAuthValidateClientAuthenticationContext(owin, options);
            await options.Provider.ValidateClientAuthentication(client);
            if (!client.IsValidated)
            {
                result.Body = Error(client.Error ?? "invalid_client", client.ErrorDescription);
                return result;
            }
            // Only the resource-owner password grant is served here, and every other grant type
            // gets unsupported_grant_type, unlike Katana's token endpoint, which also handles
            // grants such as client_credentials and refresh_token through the provider.
            if (form["grant_type"] != "password")
            {
                result.Body = Error("unsupported_grant_type", null);
                return result;
            }
            var grant = new OAuthGrantResourceOwnerCredentialsContext(owin, options, form["username"], form["password"]);
            await options.Provider.GrantResourceOwnerCredentials(grant);
            if (!grant.IsValidated || grant.Identity == null)
            {
                result.Body = Error(grant.Error ?? "invalid_grant", grant.ErrorDescription);
                return result;
            }
            var expires = DateTime.UtcNow.Add(options.AccessTokenExpireTimeSpan);
            result.StatusCode = 200;
            // The access token here carries only the identity's name and the expiry, unlike
            // Katana, which serializes the whole authentication ticket with all its claims and
            // properties through the configured data protection.
            result.Body = new Dictionary<string, object>
            {
                { "access_token", Protect(grant.Identity.Name, expires) },
                { "token_type", "bearer" },
                { "expires_in", (long)options.AccessTokenExpireTimeSpan.TotalSeconds }
            };
            return result;
        }

        static Dictionary<string, object> Error(string error, string description)
        {
            var body = new Dictionary<string, object> { { "error", error } };
            if (description != null) body.Add("error_description", description);
            return body;
        }

        string Protect(string name, DateTime expiresUtc)
        {
            var payload = Convert.ToBase64String(Encoding.UTF8.GetBytes(expiresUtc.Ticks + "|" + name));
            return payload + "." + Sign(payload);
        }

        static string Sign(string payload)
        {
            using (var hmac = new HMACSHA256(Key))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(payload))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>The identity that a bearer token carries, or null where it is forged or expired.</summary>
        public ClaimsIdentity AuthenticateBearer(string token)
        {
            var parts = (token ?? "").Split('.');
            if (parts.Length != 2 || parts[1] != Sign(parts[0])) return null;
            string[] fields;
            try { fields = Encoding.UTF8.GetString(Convert.FromBase64String(parts[0])).Split(new[] { '|' }, 2); }
            catch (FormatException) { return null; }
            long ticks;
            if (fields.Length != 2 || !long.TryParse(fields[0], out ticks) || ticks < DateTime.UtcNow.Ticks) return null;
            // The rebuilt identity holds a single Name claim, so any other claim that
            // GrantResourceOwnerCredentials put on the identity is lost, unlike Katana's bearer
            // authentication, which restores every claim in the ticket.
            var identity = new ClaimsIdentity(options.AuthenticationType);
            identity.AddClaim(new Claim(ClaimTypes.Name, fields[1]));
            return identity;
        }
    }
}
