// Stand-in for the Android-only members of the sign-in libraries (MSAL 1.x and the experimental ADAL); the rest
// is in stubs/Identity. The stand-in sign-in asks the device screen for the account and does not go through a
// browser activity, so no activity result is waiting for the continuation helpers to complete.
using Android.App;
using Android.Content;

namespace Microsoft.Identity.Client
{
    public static class AuthenticationContinuationHelper
    {
        public static void SetAuthenticationContinuationEventArgs(int requestCode, Result resultCode, Intent data) { }
    }

    /// <summary>The library's own Android resources (its slide animations).</summary>
    public static class Resource
    {
        public static class Animation
        {
            public const int abc_slide_in_bottom = 0x7f010006;
            public const int abc_slide_in_top = 0x7f010007;
        }
    }
}

namespace Microsoft.Experimental.IdentityModel.Clients.ActiveDirectory
{
    public static class AuthenticationAgentContinuationHelper
    {
        public static void SetAuthenticationAgentContinuationEventArgs(int requestCode, Result resultCode, Intent data) { }
    }
}
