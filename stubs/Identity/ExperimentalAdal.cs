// Stand-in for the sign-in libraries: the Microsoft.Experimental.IdentityModel.Clients.ActiveDirectory
// (experimental ADAL for B2C) members the app calls. Sign-in asks SignInScreen for the e-mail address
// once per authority and policy; TokenCache.DefaultShared keeps it until cleared.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SignInStandIn;

namespace Microsoft.Experimental.IdentityModel.Clients.ActiveDirectory
{
    public interface IPlatformParameters { }

    public class PlatformParameters : IPlatformParameters
    {
        public PlatformParameters(object activity) { }
    }

    public class UserInfo
    {
        public string UniqueId { get; internal set; }
    }

    public class AuthenticationResult
    {
        public string Token { get; internal set; }
        public DateTimeOffset ExpiresOn { get; internal set; }
        public UserInfo UserInfo { get; internal set; }
    }

    public class TokenCache
    {
        public static TokenCache DefaultShared { get; } = new TokenCache();

        internal readonly Dictionary<string, string> Emails = new Dictionary<string, string>();

        public void Clear()
        {
            lock (Emails) Emails.Clear();
        }
    }

    public class AuthenticationContext
    {
        readonly string authority;

        public AuthenticationContext(string authority, bool validateAuthority)
        {
            this.authority = authority;
        }

        /// <summary>
        /// Scopes, client id, redirect address, platform parameters and the validateAuthority flag
        /// are ignored; unlike the library, which asks the service, the token is made here with a
        /// one-hour life.
        /// </summary>
        public async Task<AuthenticationResult> AcquireTokenAsync(string[] scope, string[] additionalScope, string clientId, Uri redirectUri, IPlatformParameters parameters, string policy)
        {
            var key = authority.TrimEnd('/') + "/" + policy;
            var cache = TokenCache.DefaultShared.Emails;
            string email;
            lock (cache) cache.TryGetValue(key, out email);
            if (email == null)
            {
                email = await SignInScreen.Ask(key);
                if (email == null)
                    throw new OperationCanceledException("The user cancelled the sign-in.");
                lock (cache) cache[key] = email;
            }
            var expiresOn = DateTimeOffset.UtcNow.AddHours(1);
            return new AuthenticationResult { Token = Tokens.Issue(email, expiresOn), ExpiresOn = expiresOn, UserInfo = new UserInfo { UniqueId = email.ToLowerInvariant() } };
        }
    }
}
