// Stand-in for the sign-in libraries: the sign-in page, which on a phone is a browser page, here one
// question put to the device screen (the device program or a test sets AskEmail).
using System;
using System.Threading.Tasks;

namespace SignInStandIn
{
    public static class SignInScreen
    {
        /// <summary>Asks for the e-mail address to sign in with to the given authority/policy; null or empty means the user cancelled.</summary>
        public static Func<string, Task<string>> AskEmail;

        internal static async Task<string> Ask(string authority)
        {
            var email = AskEmail == null ? null : await AskEmail(authority);
            return string.IsNullOrWhiteSpace(email) ? null : email.Trim();
        }
    }
}
