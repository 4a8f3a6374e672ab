// Plain stand-in for System.DirectoryServices.AccountManagement: Active Directory is a
// sign-in service that cannot be had here, and Mono lacks this assembly. The "domain" is a
// small directory file that the appSetting "AdsDirectoryFile" names: one account a line,
// "username:password" (lines starting with # are ignored).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType { Machine, Domain, ApplicationDirectory }

    public class PrincipalContext : IDisposable
    {
        readonly Dictionary<string, string> accounts;

        public PrincipalContext(ContextType contextType, string name, string userName, string password)
        {
            var file = ConfigurationManager.AppSettings["AdsDirectoryFile"];
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                throw new PrincipalServerDownException("The directory " + name + " cannot be reached.");
            accounts = File.ReadAllLines(file)
                .Where(l => l.Contains(":") && !l.TrimStart().StartsWith("#"))
                .Select(l => l.Split(new[] { ':' }, 2))
                .ToDictionary(p => p[0].Trim(), p => p[1], StringComparer.OrdinalIgnoreCase);
        }

        public bool ValidateCredentials(string userName, string password)
        {
            string stored;
            return userName != null && accounts.TryGetValue(userName, out stored) && stored == password;
        }

        internal bool Has(string userName) { return userName != null && accounts.ContainsKey(userName); }

        public void Dispose() { }
    }

    public class UserPrincipal
    {
        public string SamAccountName { get; private set; }

        public static UserPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            return context.Has(identityValue) ? new UserPrincipal { SamAccountName = identityValue } : null;
        }
    }

    public class PrincipalServerDownException : Exception
    {
        public PrincipalServerDownException(string message) : base(message) { }
    }
}
