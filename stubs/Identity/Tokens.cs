// Stand-in for the sign-in service: issues the access tokens the cloud stand-in accepts.
// A token is "<base64url(e-mail|expiry unix seconds)>.<base64url(HMAC-SHA256 of the first part)>",
// keyed by the LORMEBEX_SIGNIN_KEY setting, so the cloud can tell the tokens issued here from any other.
using System;
using System.Security.Cryptography;
using System.Text;

namespace SignInStandIn
{
    public static class Tokens
    {
        static byte[] Key => Encoding.UTF8.GetBytes(Environment.GetEnvironmentVariable("LORMEBEX_SIGNIN_KEY") ?? "lormebex-local-signin");

        public static string Issue(string email, DateTimeOffset expiresOn)
        {
            var body = Base64Url(Encoding.UTF8.GetBytes(email.ToLowerInvariant() + "|" + expiresOn.ToUnixTimeSeconds()));
            return body + "." + Sign(body);
        }

        /// <summary>The e-mail address a token was issued to, or null when it was not issued here or has expired.</summary>
        public static string Validate(string token)
        {
            var parts = (token ?? "").Split('.');
            if (parts.Length != 2 || parts[1] != Sign(parts[0]))
                return null;
            var text = Encoding.UTF8.GetString(FromBase64Url(parts[0])).Split('|');
            return DateTimeOffset.FromUnixTimeSeconds(long.Parse(text[1])) > DateTimeOffset.UtcNow ? text[0] : null;
        }

        public static string Base64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        public static byte[] FromBase64Url(string text)
        {
            var s = text.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
        }

        static string Sign(string body)
        {
            using (var hmac = new HMACSHA256(Key))
                return Base64Url(hmac.ComputeHash(Encoding.UTF8.GetBytes(body)));
        }
    }
}
