/*
 * Issues OAuth bearer tokens from a user name and password in the OWIN pipeline. Client
 * authentication passes every request after adding the CORS header. GrantResourceOwnerCredentials
 * then picks one of two paths from the posted form: bank users are checked against Active
 * Directory when config enables it, and all other users are checked against the user repository
 * alone. Both paths call ValidateUserByEmailId before ValidateUser, and each stops at the first
 * failed check with context.SetError. Only a user who passes every check gets an identity with a
 * single Name claim.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Microsoft.Owin.Security.OAuth;
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace LMSBankApi.Models
{
    public class MyAuthorizationServerProvider : OAuthAuthorizationServerProvider
    {
        /// <summary>
        /// Accepts every client, since no client id or secret is read here, and adds the configured
        /// allowed origin so browsers accept the token response.
        /// </summary>
        public override async Task ValidateClientAuthentication(OAuthValidateClientAuthenticationContext context)
        {
            context.OwinContext.Response.Headers.Add("Access-Control-Allow-Origin", new[] { ConfigurationManager.AppSettings["AllowedOrigin"] });
            context.Validated();
        }

        public override async Task GrantResourceOwnerCredentials(OAuthGrantResourceOwnerCredentialsContext context)
        {
            // The header may already be on this response from ValidateClientAuthentication, and
            // adding the same key a second time would throw.
            if (!context.OwinContext.Response.Headers.Keys.Contains("Access-Control-Allow-Origin"))
            {
                context.OwinContext.Response.Headers.Add("Access-Control-Allow-Origin", new[] { ConfigurationManager.AppSettings["AllowedOrigin"] });
            }
            using (UserMasterRepository _repo = new UserMasterRepository())
            {
                var user = new UserMasterRepository.UserMaster();
                clsEncr clsencr = new clsEncr();
                bool IsBankUser = false;
                // Convert.ToBoolean returns false when the setting is missing, and throws on text
                // other than true or false.
                bool IsADSEnabled = Convert.ToBoolean(ConfigurationManager.AppSettings["AdsLoginEnabled"]);
                // This setting must exist even when AD login is off, because ToString is called on
                // it before any path is chosen.
                string adsDomainName = ConfigurationManager.AppSettings["AdsDomainName"].ToString();
                var form = await context.Request.ReadFormAsync();
                // Both usertype and ui must be present in the form, because ToString is called on
                // each value.
                var usertype = form["usertype"].ToString();
                // A client that sends the literal text "undefined" is treated as if it sent an
                // empty ui.
                var ui = form["ui"].ToString().Replace("undefined", "");
                string isFirsttimeSSOUser = "";
                string applicationPath = "";
                // An SSO login is flagged only when ui is exactly "mobile".
                bool IsSSOLogin = ui == "mobile" ? true : false;
                if (!string.IsNullOrEmpty(usertype))
                {
                    // usertype must be an integer: 0 means not a bank user and any other value
                    // means a bank user, so "1" gives true; non-numeric text throws.
                    int num = Convert.ToInt32(usertype);
                    IsBankUser = Convert.ToBoolean(num);
                }
                // Any non-empty ui forces the repository path, whatever usertype and the AD
                // setting say.
                if (!string.IsNullOrEmpty(ui))
                {
                    IsBankUser = false;
                    IsADSEnabled = false;
                }
                // This is the AD path, which needs both a bank user and AD login turned on; it
                // checks neither suspension nor review status.
                if (IsBankUser && IsADSEnabled)
                {
                    CommanCls.informationLog("MyAuthorization", "GrantResourceOwnerCredentials", "context.UserName - " + context.UserName + ", ", "81");
                    // A result of "0" means the user is not known locally, so the domain is never
                    // contacted for that user.
                    string msg = _repo.ValidateUserByEmailId(clsencr.Encrypt(context.UserName), false, "", "", clsencr.Encrypt(context.UserName));

                    if (msg == "0")
                    {
                        context.SetError("invalid_User", "Invalid login, Please contact your administrator");
                        return;
                    }
                    // The password arrives encrypted and is decrypted with DecryptStringAES before
                    // it goes to the domain.
                    using (PrincipalContext pc = new PrincipalContext(ContextType.Domain, adsDomainName, context.UserName, clsencr.DecryptStringAES(context.Password)))
                    {
                        CommanCls.informationLog("MyAuthorization", "GrantResourceOwnerCredentials PC Calling", "adsdomain - " + adsDomainName + ", context.UserName - " + context.UserName + " ", "91");

                        var isExists = pc.ValidateCredentials(context.UserName, clsencr.DecryptStringAES(context.Password));
                        if (!isExists)
                        {
                            context.SetError("invalid_ADS", "Invalid Credentials");
                            return;
                        }
                        // Credentials can be valid while FindByIdentity still finds no account;
                        // that case is rejected too.
                        var UserExit = UserPrincipal.FindByIdentity(pc, context.UserName);

                        if (UserExit == null)
                        {
                            context.SetError("invalid_User", "Invalid login, Please contact your administrator");
                            return;
                        }
                        user.userName = clsencr.Encrypt(context.UserName);
                        CommanCls.informationLog("MyAuthorization", "GrantResourceOwnerCredentials - ValidateUser before ", "context.UserName - " + context.UserName + " , isSSO - " + IsSSOLogin + ", ui - " + ui + "", "108");
                        // This runs only after the domain has accepted the password; the
                        // repository result replaces the empty UserMaster created above.
                        user = _repo.ValidateUser(clsencr.Encrypt(context.UserName), user.passWord, IsSSOLogin, ui, true);
                        string userMasterJson = "";
                        // The JSON is built only for the log line below; if serialization fails,
                        // the text stays empty and login carries on.
                        try
                        {
                            userMasterJson = JsonConvert.SerializeObject(new { user.userName, user.userLocked, user.invalidLogin });
                        }
                        catch (Exception ex)
                        {
                        }
                        CommanCls.informationLog("MyAuthorization", "GrantResourceOwnerCredentials - ValidateUser after", "usermaster obj - " + userMasterJson + "", "110");
                        // The lock is checked first, so a locked user always sees "User locked"
                        // rather than an invalid-credentials message.
                        if (user.userLocked == 1)
                        {
                            context.SetError("invalidlms_User", "User locked");
                            return;
                        }
                        if (user.invalidLogin == 1 || user == null)
                        {
                            context.SetError("invalidlms_User", "Invalid Credentials");
                            return;
                        }

                        // The identity holds only the user name from the repository record, with
                        // no other claims.
                        var identity = new ClaimsIdentity(context.Options.AuthenticationType);
                        identity.AddClaim(new Claim(ClaimTypes.Name, user.userName));
                        context.Validated(identity);
                    }
                }
                else
                {

                    // This is the repository path; the encrypted name is passed both as the user
                    // and in the place where the AD path passes ui.
                    var encryptedUserName = clsencr.Encrypt(context.UserName);

                    // "0" means the user is unknown and "2" means the user exists but has no
                    // access to the application; any other value continues.
                    var msg = _repo.ValidateUserByEmailId(encryptedUserName, IsSSOLogin, isFirsttimeSSOUser, applicationPath, null);
                    if (msg == "0")
                    {
                        context.SetError("invalidlms_User", "Invalid Credentials");
                        return;
                    }
                    else if (msg == "2")
                    {
                        context.SetError("invalidlms_User", "Please contact the bank for access of GFMS application");
                        return;
                    }
                    // Here the password goes to the repository exactly as received, without the
                    // DecryptStringAES step used on the AD path.
                    user = _repo.ValidateUser(encryptedUserName, context.Password, IsSSOLogin, encryptedUserName, false);
                    if (user.userLocked == 1)
                    {
                        context.SetError("invalidlms_User", "User locked");
                        return;
                    }
                    if (user.invalidLogin == 1 || user == null)
                    {
                        context.SetError("invalidlms_User", "Invalid Credentials");
                        return;
                    }
                    // A suspended user is blocked only when ui is "mobile".
                    if ((user.suspended == 1 && ((ui == "mobile") && (ui == "mobile"))) || user == null)
                    {
                        context.SetError("invalidlms_User", "User Suspended.Please contact to branch.");
                        return;
                    }
                    // Only review statuses 2, 5 and 6 may log in; for example, a status of 3 is
                    // refused as inactive.
                    if ((user.reviewstatus != 2) && (user.reviewstatus != 5) && (user.reviewstatus != 6))
                    {
                        context.SetError("invalidlms_User", "User InActive. Please contact to branch.");
                        return;
                    }

                    var identity = new ClaimsIdentity(context.Options.AuthenticationType);
                    identity.AddClaim(new Claim(ClaimTypes.Name, user.userName));
                    context.Validated(identity);
                }
            }     
        }
    }
}
