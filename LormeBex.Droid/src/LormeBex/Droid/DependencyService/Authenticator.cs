/*
 * Platform-side IAuthenticator for Android, registered with the Xamarin.Forms DependencyService.
 * It keeps small markers and values (first install, first COLA login, user type, notification
 * token) in the app's default shared preferences. Each of those methods fetches the preferences
 * itself, so the only state this class holds is the static IsForcedLogout flag. EncryptToken and
 * DecriptToken move a token file in the shared_prefs folder to and from an AES-encrypted copy,
 * keyed by the device id and a stored salt. Logout opens the logout page in a custom tab whose
 * CustomTabCB callback, after a ForceLogout, starts a new login once navigation finishes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Support.CustomTabs;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using LormeBex.Helper;
using LormeBex.Helper.Common;
using LormeBex.Helper.DependencyInterface;
using LormeBex.Helper.Enum;
using Torlalor.PowerCommand.MobileClient;
using Torlalor.PowerCommand.MobileClient.Clients;
using Torlalor.PowerCommand.MobileClient.Models;
using LormeBex.Repository;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Experimental.IdentityModel.Clients.ActiveDirectory;
using Microsoft.Identity.Client;
using Xamarin.Essentials;
using Xamarin.Forms;
using Color = Android.Graphics.Color;
using Xamarin.Forms.Platform.Android;
using Debug = System.Diagnostics.Debug;
using IOPath = System.IO.Path;
using LormeBex.Helper.CustomControl;

[assembly: Xamarin.Forms.Dependency(typeof(LormeBex.Droid.DependencyService.Authenticator))]

namespace LormeBex.Droid.DependencyService
{
    class Authenticator : IAuthenticator
    {
        /// <summary>
        /// Static so that CustomTabCB, which holds no reference to an Authenticator, can read it.
        /// ForceLogout sets it, and CustomTabCB clears it when it starts the new login.
        /// </summary>
        public static bool IsForcedLogout = false;
        public void InitPlatform()
        {
            // Hands MSAL's UIParent the current Forms context cast to an Activity; the cast gives
            // null if that context is not an Activity.
            App.UiParent = new UIParent(Xamarin.Forms.Forms.Context as Activity);
        }

        /// <summary>
        /// Returns null until SaveFirstTimeInstall has stored its marker under "key", and the
        /// marker string after that.
        /// </summary>
        public string CheckFirstTimeInstall()
        {
            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(Xamarin.Forms.Forms.Context);
            string firstTime = prefs.GetString("key", null);
            return firstTime;
        }

        /// <summary>
        /// Returns null until SaveFirstTimeCOLALogin has stored its marker, and the marker string
        /// after that.
        /// </summary>
        public string CheckFirstTimeCOLALogin()
        {
            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(Xamarin.Forms.Forms.Context);
            string firstTimeCola = prefs.GetString("FirstTimeCOLAkey", null);
            return firstTimeCola;
        }

        public void SaveFirstTimeCOLALogin()
        {
            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(Xamarin.Forms.Forms.Context);
            // The marker is written once only; with an empty-string default, a missing key and an
            // empty stored value both count as unset.
            if (string.IsNullOrEmpty(prefs.GetString("FirstTimeCOLAkey", string.Empty)))
            {
                ISharedPreferencesEditor editor = prefs.Edit();
                editor.PutString("FirstTimeCOLAkey", "FirstTime");
                editor.Commit();
                editor.Apply();
            }
        }
        public void SaveFirstTimeInstall()
        {
            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(Xamarin.Forms.Forms.Context);
            // Same write-once rule as the COLA marker, but under the separate "key" entry.
            if (string.IsNullOrEmpty(prefs.GetString("key", string.Empty)))
            {
                ISharedPreferencesEditor editor = prefs.Edit();
                editor.PutString("key", "FirstTime");
                editor.Commit();
                editor.Apply();
            }
        }

        public void SaveUserType(AuthType authType)
        {
            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(Xamarin.Forms.Forms.Context);
            ISharedPreferencesEditor editor = prefs.Edit();
            // Stores the enum member's name so that GetSavedUserType can turn it back with
            // Enum.Parse; this replaces any type saved before.
            editor.PutString("usertype", authType.ToString());
            editor.Commit();
            editor.Apply();
        }

        /// <summary>
        /// Returns AuthType.NOTHING when no type was saved; a saved string that names no AuthType
        /// member makes Enum.Parse throw.
        /// </summary>
        public AuthType GetSavedUserType()
        {
            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(Xamarin.Forms.Forms.Context);
            string typeString = prefs.GetString("usertype", null);

            if (!string.IsNullOrEmpty(typeString))
            {
                return (AuthType)Enum.Parse(typeof(AuthType), typeString);
            }

            return (AuthType)Enum.Parse(typeof(AuthType), AuthType.NOTHING.ToString());
        }

        public void ClearCache()
        {
            // Clears every WebView cookie in the app, not just cookies from the sign-in pages.
            Android.Webkit.CookieManager.Instance.RemoveAllCookie();
        }

        public void SaveNotificationToken(string token)
        {
            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(Xamarin.Forms.Forms.Context);
            ISharedPreferencesEditor editor = prefs.Edit();
            // The key spelling "NotiticationToken" must match GetNotificationToken and
            // ClearNotificationToken exactly; saving replaces any earlier token.
            editor.PutString("NotiticationToken", token);
            editor.Commit();
            editor.Apply();
        }

        public string GetNotificationToken()
        {
            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(Xamarin.Forms.Forms.Context);
            // Null when no token was saved or after ClearNotificationToken has removed it.
            string storedNotiticationToken = prefs.GetString("NotiticationToken", null);
            return storedNotiticationToken;
        }

        public void ClearNotificationToken()
        {
            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(Xamarin.Forms.Forms.Context);
            ISharedPreferencesEditor editor = prefs.Edit();
            editor.Remove("NotiticationToken");
            editor.Commit();
            editor.Apply();
        }

        public string GetDeviceID()
        {
            // Build.Serial serves as the password for the token encryption in EncryptToken and
            // DecriptToken, so both methods must see the same value on this device.
            var id = Build.Serial;
            string uid = id;
            return uid;
        }

        /// <summary>
        /// Reverses EncryptToken. It reads the encrypted file and the shared salt, decrypts with
        /// the device id and writes the plain text to the given path in shared_prefs. The encrypted
        /// file is then deleted. If either file is missing, nothing changes.
        /// </summary>
        public void DecriptToken(string tokenKey, string path)
        {
            try {
                string androidPath = "/data/data/com.torlalorpowercommandcloudmobile/shared_prefs/";
                string tokenpath = androidPath + path;
                string saltPath = androidPath + "tamperedsalt.dat";
                // Only Constants.AccessTokenPath maps to tampered.dat; every other path shares
                // tampered1.dat, so the same rule must hold in EncryptToken.
                string encPath = path == Helper.Common.Constants.AccessTokenPath ? "tampered.dat" : "tampered1.dat";
                string encryptedPath = androidPath + encPath;
                if (File.Exists(encryptedPath) && File.Exists(saltPath))
                {
                    byte[] encryptedtoken = File.ReadAllBytes(encryptedPath);
                    byte[] salt = File.ReadAllBytes(saltPath);
                    string uid = GetDeviceID();
                    string decryptToken = Helper.Common.CryptoHelper.DecryptAes(encryptedtoken, uid, salt);
                    // WriteAllText creates the plain token file or overwrites it.
                    File.WriteAllText(tokenpath, decryptToken);
                    bool exist = File.Exists(tokenpath);
                    if (exist)
                    {
                        // The encrypted copy is removed only once the plain file exists on disk.
                        File.Delete(encryptedPath);
                    }
                }
            }
            catch(Exception e)
            {
                // Errors are sent to analytics and swallowed, so the caller cannot tell that
                // decryption failed.
                App.DataAnalyticsServiceHandle.SendErrors(e, DateTime.Now);
            }
        }

        /// <summary>
        /// Reads the plain token file and encrypts its text with the device id and the salt. It
        /// writes the result to tampered.dat or tampered1.dat (same path rule as DecriptToken),
        /// then deletes the plain file. If there is no plain file, nothing changes.
        /// </summary>
        public void EncryptToken(string tokenKey, string path)
        {
            try {
                string androidPath = "/data/data/com.torlalorpowercommandcloudmobile/shared_prefs/";
                string tokenpath = androidPath + path;
                string saltPath = androidPath + "tamperedsalt.dat";
                string encPath = path == Helper.Common.Constants.AccessTokenPath ? "tampered.dat" : "tampered1.dat";
                string encryptedPath = androidPath + encPath;

                if (File.Exists(tokenpath))
                {
                    // Open the stream and read it back.
                    StreamReader sr = new StreamReader(tokenpath);
                    string token = sr.ReadToEnd();
                    sr.Close();
                    byte[] salt = new byte[0];
                    // One salt is shared by both encrypted files and is created only when missing.
                    // If the salt is removed, DecriptToken skips the existing encrypted files and
                    // the next call here makes a new salt.
                    if (File.Exists(saltPath))
                    {
                        salt = File.ReadAllBytes(saltPath);
                    }
                    else
                    {
                        salt = CryptoHelper.CreateSalt(128);
                        File.WriteAllBytes(saltPath, salt);
                    }
                    string uid = GetDeviceID();
                    byte[] encryptedtoken = CryptoHelper.EncryptAes(token, uid, salt);
                    File.WriteAllBytes(encryptedPath, encryptedtoken);
                    bool exist = File.Exists(encryptedPath);
                    if (exist)
                    {
                        // The plain file is deleted only after the encrypted file is on disk.
                        File.Delete(tokenpath);
                    }
                }
            }
            catch(Exception e)
            {
                App.DataAnalyticsServiceHandle.SendErrors(e, DateTime.Now);
            }
        }
        /// <summary>
        /// The flag is set before the page opens so that CustomTabCB, seeing navigation event 2,
        /// starts a fresh login.
        /// </summary>
        public object ForceLogout(string logoutURL)
        {
            IsForcedLogout = true;
            return Logout(logoutURL);
        }

        public object Logout(string logoutURL)
        {
            if (!logoutURL.StartsWith("http") && !logoutURL.StartsWith("https"))
            {
                logoutURL = "https://" + logoutURL;
            }
            var mgr = new CustomTabsActivityManager(MainActivity.CurrentActivity);
            // The tab is built and launched only after the custom tabs service connects.
            // CustomTabCB receives the navigation events of this session.
            mgr.CustomTabsServiceConnected += (arg0, arg1) =>
            {
                CustomTabsSession session = mgr.Client.NewSession(new CustomTabCB());
                CustomTabsIntent.Builder builder = new CustomTabsIntent.Builder(session)
                         .SetToolbarColor(Color.Argb(255, 255, 0, 0))
                          .SetShowTitle(true)
                          .SetStartAnimations(MainActivity.CurrentActivity, Microsoft.Identity.Client.Resource.Animation.abc_slide_in_top, Microsoft.Identity.Client.Resource.Animation.abc_slide_in_bottom)
                          .SetExitAnimations(MainActivity.CurrentActivity, Microsoft.Identity.Client.Resource.Animation.abc_slide_in_bottom, Microsoft.Identity.Client.Resource.Animation.abc_slide_in_top);
                CustomTabsIntent tabsIntent = builder.Build();
                // NoHistory keeps the tab out of the back stack once the user leaves it.
                tabsIntent.Intent.SetFlags(ActivityFlags.NoHistory);
                mgr.LaunchUrl(logoutURL, tabsIntent);
            };
            // When binding fails, a plain VIEW intent pinned to one browser package is started for
            // result with request code 101. No CustomTabCB is attached on that path, so a pending
            // IsForcedLogout is not acted on there.
            var cons = mgr.BindService(null);
            if (cons == false)
            {
                var uri = Android.Net.Uri.Parse(logoutURL);
                Intent intent = new Intent(Intent.ActionView);
                intent.SetData(uri);
                intent.SetPackage("com.android.chrome");
                MainActivity.CurrentActivity.StartActivityForResult(intent, 101);
            }
            // Returns null in every case; the outcome of the logout arrives only through
            // CustomTabCB.
            return null;
        }

        public async Task<T> LoginExperimental<T>(AuthType authType, APIEnvironmentSettings environmentSettings) where T : new()
        {
            string clientId = environmentSettings.ClientId;
            string authority = environmentSettings.AuthoritySignInB2C;
            string signInPolicy = environmentSettings.SignInPolicyB2C;
            // The policy follows authType: the COLA policy for COLA, the B2C policy otherwise. The
            // authority that is actually used is the one built from environmentSettings.Tenant
            // below.
            if (authType == AuthType.COLA)
            {
                authority = environmentSettings.AuthoritySignInCOLA;
                signInPolicy = environmentSettings.SignInPolicyCOLA;
            }
            // The client id is also the only scope requested.
            string[] scopes = { environmentSettings.ClientId };
            // The standard OAuth out-of-band redirect URI, so no app-specific redirect scheme is
            // needed.
            System.Uri returnUri = new System.Uri("urn:ietf:wg:oauth:2.0:oob");

            authority = "https://login.microsoftonline.com/" + environmentSettings.Tenant;
            var ctx = new Microsoft.Experimental.IdentityModel.Clients.ActiveDirectory.AuthenticationContext(authority, false);
            Microsoft.Experimental.IdentityModel.Clients.ActiveDirectory.IPlatformParameters platParameters = new Microsoft.Experimental.IdentityModel.Clients.ActiveDirectory.PlatformParameters(MainActivity.CurrentActivity);
            Microsoft.Experimental.IdentityModel.Clients.ActiveDirectory.AuthenticationResult authToken = await ctx.AcquireTokenAsync(scopes, null, clientId, returnUri, platParameters, signInPolicy);
            // The cast through object works only when T is AuthenticationResult or a base type of
            // it; any other T throws InvalidCastException at run time.
            return (T)(object)authToken;
        }

        public string CheckVersion()
        {
            // Returns the constant compiled into shared code, not the installed package's version.
            return Constants.AppVersion;
        }

        public void SaveVersion()
        {
        }
    }
    #region CustomTabClass
    /// <summary>
    /// Handles navigation events for the logout tab session. Events 1 to 4 match
    /// CustomTabsCallback's started, finished, failed and aborted constants. Each of them
    /// re-enables the login buttons through App.SetLoginButtons when a handler is set.
    /// </summary>
    class CustomTabCB : CustomTabsCallback
    {
        public override void OnNavigationEvent(int navigationEvent, Bundle extras)
        {
            base.OnNavigationEvent(navigationEvent, extras);
            switch (navigationEvent)
            {
                case (1):
                    App.SetLoginButtons?.Invoke(true);
                    break;
                case (2):
                    Intent intent = new Intent(MainActivity.CurrentActivity, MainActivity.CurrentActivity.Class);
                    // ReorderToFront brings the existing activity forward rather than creating a
                    // new one, which takes the user back from the tab.
                    intent.SetFlags(ActivityFlags.ReorderToFront);
                    MainActivity.CurrentActivity.StartActivity(intent);
                    App.SetLoginButtons?.Invoke(true);
                    if (Authenticator.IsForcedLogout)
                    {
                        // The flag is cleared before CallForceLogin, so a later finished event
                        // from the same tab does not start a second login.
                        Authenticator.IsForcedLogout = false;
                        App.IsFirstLogin = false;
                        App.CallForceLogin();
                    }
                    break;
                case (3):
                    App.SetLoginButtons?.Invoke(true);
                    break;
                case (4):
                    App.SetLoginButtons?.Invoke(true);
                    break;
            }
        }
    }
    #endregion
}
