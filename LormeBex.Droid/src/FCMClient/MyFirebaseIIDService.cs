/*
 * Listens for Firebase instance-ID token refreshes and hands each new token to the IAuthenticator
 * registered with the Forms DependencyService, which stores it.
 */
using Android.App;
using Firebase.Iid;
using LormeBex.Helper.DependencyInterface;
namespace FCMClient
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseIIDService : FirebaseInstanceIdService
    {
        const string LOG_TAG = "FirebaseIIDService";

        public override void OnTokenRefresh()
        {
            var refreshedToken = FirebaseInstanceId.Instance.Token;
            // The IAuthenticator implementation decides where the token is saved.
            Xamarin.Forms.DependencyService.Get<IAuthenticator>().SaveNotificationToken(refreshedToken);
        }

        public void SendRegistrationToServer(string token)
        {
        }
    }
}
