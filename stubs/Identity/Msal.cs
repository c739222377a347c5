// Stand-in for the sign-in libraries: the Microsoft.Identity.Client (MSAL 1.x) members the app calls.
// Interactive sign-in asks SignInScreen for the e-mail address; the signed-in users are kept for the
// whole process, per policy, so a later PublicClientApplication signs them in silently.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SignInStandIn;

namespace Microsoft.Identity.Client
{
    public interface IUser
    {
        string Identifier { get; }
    }

    public class UIParent
    {
        public UIParent() { }

        public UIParent(object activity) { }
    }

    public enum UIBehavior
    {
        SelectAccount
    }

    public class MsalServiceException : Exception
    {
        public MsalServiceException(string message) : base(message) { }
    }

    public class AuthenticationResult
    {
        public string AccessToken { get; }
        public DateTimeOffset ExpiresOn { get; }
        public IUser User { get; }

        internal AuthenticationResult(User user)
        {
            ExpiresOn = DateTimeOffset.UtcNow.AddHours(1);
            AccessToken = Tokens.Issue(user.Email, ExpiresOn);
            User = user;
        }
    }

    class User : IUser
    {
        public string Identifier { get; }
        public string Email { get; }

        // "<base64url(e-mail-policy)>.<base64url(tenant)>": the first part ends with the lower-cased policy.
        public User(string email, string authority)
        {
            var path = authority.TrimEnd('/').Split('/');
            Email = email;
            Identifier = Tokens.Base64Url(Encoding.UTF8.GetBytes(email.ToLowerInvariant() + "-" + path[path.Length - 1].ToLowerInvariant()))
                + "." + Tokens.Base64Url(Encoding.UTF8.GetBytes(path[path.Length - 2]));
        }
    }

    public class PublicClientApplication
    {
        static readonly List<User> SignedIn = new List<User>();
        readonly string authority;

        public string RedirectUri { get; set; }

        public IEnumerable<IUser> Users
        {
            get { lock (SignedIn) return SignedIn.ToArray(); }
        }

        public PublicClientApplication(string clientId, string authority)
        {
            this.authority = authority;
        }

        public void Remove(IUser user)
        {
            lock (SignedIn) SignedIn.RemoveAll(u => u.Identifier == user.Identifier);
        }

        public Task<AuthenticationResult> AcquireTokenSilentAsync(IEnumerable<string> scopes, IUser user, string authority, bool forceRefresh)
        {
            lock (SignedIn)
            {
                var known = SignedIn.FirstOrDefault(u => u.Identifier == user?.Identifier);
                if (known == null)
                    throw new MsalServiceException("user_null: no signed-in user for this policy, sign in interactively.");
                return Task.FromResult(new AuthenticationResult(known));
            }
        }

        public Task<AuthenticationResult> AcquireTokenAsync(IEnumerable<string> scopes, IUser user, UIParent parent)
        {
            return AcquireTokenAsync(scopes, user, UIBehavior.SelectAccount, null, null, null, parent);
        }

        /// <summary>
        /// The user, behavior, extra query parameters and extra scopes are ignored; every call
        /// shows the sign-in page, and signing in again replaces the earlier user with the same
        /// identifier.
        /// </summary>
        public async Task<AuthenticationResult> AcquireTokenAsync(IEnumerable<string> scopes, IUser user, UIBehavior behavior, string extraQueryParameters, IEnumerable<string> extraScopesToConsent, string authority, UIParent parent)
        {
            authority = authority ?? this.authority;
            var email = await SignInScreen.Ask(authority);
            if (email == null)
                throw new MsalServiceException("authentication_canceled: the user cancelled the sign-in.");
            var signedIn = new User(email, authority);
            Remove(signedIn);
            lock (SignedIn) SignedIn.Add(signedIn);
            return new AuthenticationResult(signedIn);
        }
    }
}
