/*
 * Bootstraps a Xamarin.Forms application and holds the app-wide static state that pages and
 * services share. The constructor restores the stored language, shows a login page and registers
 * MvvmLight messenger handlers for sign-out, language and preferred-account messages. Login builds
 * an MSAL client through PrepareAuthClient, tries a silent token first and falls back to
 * interactive sign-in in ForceLoginFunctionality. FinalAuthenticationProcess then records the
 * token expiry, opens the API client in User and saves the user type. Sign-off paths call
 * ClearAuthClient and return to a new LoginPage. Static flags and delegate slots carry results
 * between these flows and must be reset in the order each handler uses.
 */
using LormeBex.CustomControl;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Torlalor.PowerCommand.MobileClient;
using LormeBex.Helper.DependencyInterface;
using LormeBex.Views;
using LormeBex.Model;
using LormeBex.Helper.Enum;
using LormeBex.Repository;
using System.Threading;
using LormeBex.Helper.ResourceData;
using LormeBex.Helper.CustomControl;
using Torlalor.PowerCommand.MobileClient.Models;
using System.IO;
using LormeBex.Helper;
using LormeBex.Helper.Common;
using Microsoft.Identity.Client;
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex
{
    public partial class App : Application
    {
        /// <summary>
        /// Rebuilt from TargetEnv on every PrepareAuthClient call, so it is null until the first
        /// login attempt. Login and ForceLoginFunctionality read policies, authorities and scopes
        /// from it.
        /// </summary>
        public static APIEnvironmentSettings APPEnvironmentSettings { get; set; }
        /// <summary>
        /// Starts with the same values SetEnvironment assigns for QA; SetEnvironment overwrites
        /// this and GCMClientID together.
        /// </summary>
        public static string GoogleTrackerID = "<GOOGLE_TRACKER_ID_STAGING>";
        public static string GCMClientID = "<GCM_CLIENT_ID_STAGING>";
        //Global Message for various usage
        public static string SignOut = "SignOut";
        /// <summary>
        /// Compared against LanguageSettingsMessage.Notification. A message with this value opens a
        /// confirmation dialog before the new language is applied.
        /// </summary>
        public static string ReLoad = "Reload";
        /// <summary>
        /// A language message with this value skips the confirmation dialog and applies the
        /// language at once through Redirection.
        /// </summary>
        public static string ReLoadFromLanguagePopUp = "ReloadFromPopUp";
        //End of the global message for usage
        
        //Global Login auth credential
        public static bool IsLoggedOff = false;
        /// <summary>
        /// Cleared by SetPrefferedAccount on success, by its catch block and by the cancel branch
        /// of the preferred-account dialog.
        /// </summary>
        public static bool IsPreferredAccountChanged = false;
        /// <summary>
        /// Set to true only after the password-reset branch of ForceLoginFunctionality returns a
        /// token.
        /// </summary>
        public static bool IsPasswordReset = false;
        //To evaluate time duration for Analytics page view 
        public static long TimeStart = 0;
        public static long TimeStop = 0;
        public static bool IsAppJustOpen = true;

        public static string CirrusUserKey = "CirrusUser";

        /// <summary>
        /// Culture name passed to new CultureInfo. The constructor replaces the default with the
        /// stored preference. It must also be a key of Constants.LanguageDictionary for
        /// SyncLanguageSetting and an entry of Constants.LanguageListArray for the IndexOf lookups.
        /// </summary>
        public static string LanguagePreference = "en";
        /// <summary>
        /// The Android sign-out handler acts only while this is false; the constructor resets it on
        /// start-up.
        /// </summary>
        public static bool homescreenReg = false;
        /// <summary>
        /// Both language-message handlers act only while this is true and clear it before doing
        /// anything else, so one change is handled once.
        /// </summary>
        public static bool IsLanguageChanged = false;
        /// <summary>
        /// Callback left by a settings page. It receives the current language's index in
        /// LanguageListArray when a language change is cancelled, 0 when a preferred-account change
        /// is cancelled, and 1 after one succeeds. It is cleared after each use.
        /// </summary>
        public static Action<int> delegatedMethod = null;
        public static Action delegatedAssetUnReg = null;
        /// <summary>
        /// Invoked only when SetPrefferedAccount fails; the success path and ReloadDashBoard clear
        /// it without calling it.
        /// </summary>
        public static Action CommonMethod = null;
        public static Action LanguagePopUpMethod = null;
        /// <summary>
        /// Called by SetPrefferedAccount with no null check, so it has to be assigned before a
        /// preferred-account change is confirmed.
        /// </summary>
        public static Action RefreshDashboard = null;

        /// <summary>
        /// Called with true by CallForceLogin when the forced login returns a result.
        /// </summary>
        public static Action<bool> UserLogin_SuccessAction = null;
        /// <summary>
        /// Called with true by CallForceLogin when the forced login returns null or throws.
        /// </summary>
        public static Action<bool> SetLoginButtons = null;
        public static Guid selIndex = new Guid();

        /// <summary>
        /// Identifier of the signed-in MSAL user. When ClearAuthClient is not removing every cached
        /// user, it removes only the one whose Identifier equals this value.
        /// </summary>
        public static string currentLoginUserId = "";

        /// <summary>
        /// Holds the profile returned after SetPrefferedAccount saves the new selected account.
        /// PreferredAccountName is derived from its Accounts list.
        /// </summary>
        public static ProfileInfoModel profileInfo = null;
        public static string PreferredAccountName = null;
        public static List<SiteStatusInfoModel> UserSites
        {
            get;
            set;
        }
        public static IEnumerable<AccountInfoModel> Accounts;

        public static bool IsSingleSiteAccount = false;
        public static bool IsIncludeManaged = false;
        public static bool IsAutoTestMode = false;

        /// <summary>
        /// Guards the first COLA sign-in. While true, Login may force a sign-off instead of
        /// returning a token. ForceSignOff's queued action and CallForceLogin clear it.
        /// </summary>
        public static bool IsFirstLogin = false;
        /// <summary>
        /// On iOS with B2C, a successful silent login while this is true removes that cached user
        /// and forces one interactive login, then resets the flag.
        /// </summary>
        public static bool IsFirstNormalLogin = false;
        //to shift between B2C and COLA login
        public static AuthType LoginType = AuthType.B2C;
        /// <summary>
        /// Set at the start of every Login call. CallForceLogin reuses it to repeat the same kind
        /// of login, and Changelanguage uses it to choose which language flag to set.
        /// </summary>
        public static AuthType AuthTypeGlobal;

        /// <summary>
        /// Read by PrepareAuthClient and UpdateAuthTokenIfExpired to build environment settings, so
        /// it has to be chosen before the first login.
        /// </summary>
        public static APIEnvironment TargetEnv = APIEnvironment.Production;
        //Selective User & SignalR 
        public static AssetUpdateHubClient SignalRUpdate;

        //Handles IOS UI thread for Login and Authentication
        public static UIParent UiParent = null;
        /// <summary>
        /// Read by both sign-off paths. When true they show the COLA failure message once and reset
        /// it to false.
        /// </summary>
        public static bool IsColaUserLoginFailed = false;

        /// <summary>
        /// Replaced with a new instance on every PrepareAuthClient call. Its Users list is the
        /// token cache that GetUserByPolicy searches and ClearAuthClient prunes.
        /// </summary>
        public static PublicClientApplication AuthenticationClient { get; set; }
        /// <summary>
        /// Built in the constructor. Redirection and the ReLoad language handler reuse it to
        /// rebuild the page-name dictionary after a culture change.
        /// </summary>
        private PageNameSetter pageNameSetter;

        /// <summary>
        /// Picks the login type, rebuilds the environment settings and creates a fresh MSAL client
        /// for the chosen authority. Login calls it before any token request, so every other member
        /// reads LoginType and APPEnvironmentSettings as set here.
        /// </summary>
        public static void PrepareAuthClient(AuthType authType)
        {
            LormeBex.Helper.DependencyInterface.IAuthenticator authenticator = DependencyService.Get<LormeBex.Helper.DependencyInterface.IAuthenticator>();
            // After the saved type is read, both branches below assign authType, so LoginType
            // always leaves this method equal to the requested type.
            LoginType = authenticator.GetSavedUserType();
            if (LoginType == AuthType.NOTHING)
            {
                LoginType = authType;
            }
            else if (LoginType != authType)
            {
                LoginType = authType;
            }

            // Settings are rebuilt from TargetEnv on each call, so a change to TargetEnv takes
            // effect at the next login.
            App.APPEnvironmentSettings = Client.NewEnvironment(App.TargetEnv);

            // Copied into Constants so that ForceSignOff and both sign-off paths can reach the
            // COLA logout address without the settings object.
            Constants.COLALogoutURL = App.APPEnvironmentSettings.COLASignOutUrl;

            // Platform setup runs before the client is created below.
            authenticator.InitPlatform();

            // B2C is the default authority; only an explicit COLA login type switches it.
            string clientAuthority = APPEnvironmentSettings.AuthoritySignInB2C;

            //using B2C authority as a default in this case to enable email notification, if LoginType is COLA
            //then formatted the clientAuthority with COLA from host 
            if (LoginType == AuthType.COLA)
            {
                clientAuthority = APPEnvironmentSettings.AuthoritySignInCOLA;
            }

            App.AuthenticationClient = new PublicClientApplication(App.APPEnvironmentSettings.ClientId, clientAuthority); //A Global instance of the Native applications will be used for the Uwp & Ios Native App Connecting to Azure B2C
            App.AuthenticationClient.RedirectUri = "msal<CLIENT_ID>://auth";          //Set your Redirect URI
        }

        /// <summary>
        /// Removes cached MSAL users and resets the stored tokens, the saved user type and the
        /// token caches. Login calls it on first install or after a version change; sign-off paths
        /// call it every time. Errors are reported and swallowed, so callers always continue.
        /// </summary>
        public static void ClearAuthClient()
        {
            try
            {
                // Decides between removing every cached user (fresh install or new app version)
                // and removing only currentLoginUserId.
                bool isSignAll = false;

                // Both first-time checks returning null is treated as a fresh install.
                if (DependencyService.Get<LormeBex.Helper.DependencyInterface.IAuthenticator>().CheckFirstTimeCOLALogin() == null && DependencyService.Get<LormeBex.Helper.DependencyInterface.IAuthenticator>().CheckFirstTimeInstall() == null)
                {
                    isSignAll = true;
                }

                // A stored version that differs from Constants.AppVersion also forces removal of
                // every user. The new version is saved at once, so the next call finds a match and
                // removes only the current user.
                if (DependencyService.Get<LormeBex.Helper.DependencyInterface.IAuthenticator>().CheckVersion() != LormeBex.Helper.Common.Constants.AppVersion)
                {
                    isSignAll = true; DependencyService.Get<LormeBex.Helper.DependencyInterface.IAuthenticator>().SaveVersion();
                }

                IAuthenticator torlalorAuth = DependencyService.Get<LormeBex.Helper.DependencyInterface.IAuthenticator>();

                torlalorAuth.DecriptToken("", Constants.AccessTokenPath);
                torlalorAuth.DecriptToken("", Constants.RefreshTokenPath);

                // Guards against calling this before PrepareAuthClient has created a client.
                if (AuthenticationClient != null && AuthenticationClient.Users != null)
                {
                    foreach (IUser authUser in AuthenticationClient.Users)
                    {
                        // Example: with isSignAll false and currentLoginUserId set to one user's
                        // Identifier, only that user is removed. Login's iOS first-normal-login
                        // path sets the identifier just before the call for this reason.
                        if (isSignAll || currentLoginUserId == authUser.Identifier)
                        {
                            AuthenticationClient.Remove(authUser);
                        }
                    }
                }

                // Saving NOTHING makes the next PrepareAuthClient fall back to whatever type its
                // caller passes.
                torlalorAuth.SaveUserType(AuthType.NOTHING);
                // Both token paths are overwritten with empty strings, replacing the user
                // identifier FinalAuthenticationProcess stored there.
                torlalorAuth.EncryptToken("", Constants.RefreshTokenPath);
                torlalorAuth.EncryptToken("", Constants.AccessTokenPath);
                torlalorAuth.ClearCache();
                // Also clears the shared ADAL cache that the auto-test login path uses.
                Microsoft.Experimental.IdentityModel.Clients.ActiveDirectory.TokenCache.DefaultShared.Clear();
            }
            catch (Exception exp)
            {
                DataAnalyticsServiceHandle.SendErrors(exp, System.DateTime.Now);
            }
        }

        /// <summary>
        /// Returns the first cached user whose decoded identifier prefix ends with the lowercased
        /// policy, or null. A null user lets the MSAL calls proceed without a user hint. The
        /// decoded text is compared case-sensitively, so it has to end in lowercase to match.
        /// </summary>
        private static IUser GetUserByPolicy(IEnumerable<IUser> users, string policy)
        {
            foreach (var user in users)
            {
                // Only the part before the first dot is decoded. For an identifier "P.Q", only "P"
                // goes through Base64UrlDecode.
                string userIdentifier = Base64UrlDecode(user.Identifier.Split('.')[0]);
                if (userIdentifier.EndsWith(policy.ToLower()))
                {
                    return user;
                }
            }
            return null;
        }

        /// <summary>
        /// Turns base64url text into standard base64 and decodes it as UTF-8.
        /// Convert.FromBase64String accepts only the standard alphabet with full padding.
        /// </summary>
        private static string Base64UrlDecode(string s)
        {
            // Base64url uses '-' and '_' where standard base64 uses '+' and '/'.
            s = s.Replace('-', '+').Replace('_', '/');
            // Pads the length up to a multiple of four. For length 6, (4 - 6 % 4) % 4 = 2 '=' are
            // added; for length 8 the outer % 4 turns 4 into 0, so nothing is added.
            s = s.PadRight(s.Length + (4 - s.Length % 4) % 4, '=');
            var byteArray = Convert.FromBase64String(s);
            var decoded = System.Text.Encoding.UTF8.GetString(byteArray, 0, byteArray.Count());
            return decoded;
        }
        /// <summary>
        /// Runs a full sign-in for the given type and returns the token result as object, or null
        /// when the user is not signed in. In auto-test mode the result is an ADAL
        /// AuthenticationResult; otherwise it is an MSAL one. Exceptions are reported and rethrown.
        /// </summary>
        public static async Task<object> Login(AuthType authType, bool IsForced = false)
        {
            try
            {
                // Recorded before anything can fail, so CallForceLogin can repeat the same login
                // type.
                App.AuthTypeGlobal = authType;

                IAuthenticator torlalorAuth = DependencyService.Get<LormeBex.Helper.DependencyInterface.IAuthenticator>();

                torlalorAuth.DecriptToken("", Constants.AccessTokenPath);
                torlalorAuth.DecriptToken("", Constants.RefreshTokenPath);

                AuthenticationResult auth = null;

                // Has to run before the checks below, because it creates the client
                // ClearAuthClient prunes and the settings that the policy and authority come from.
                PrepareAuthClient(authType);

                /* Clean all the App Cache after First Install */
                if (DependencyService.Get<LormeBex.Helper.DependencyInterface.IAuthenticator>().CheckFirstTimeCOLALogin() == null && DependencyService.Get<LormeBex.Helper.DependencyInterface.IAuthenticator>().CheckFirstTimeInstall() == null || (DependencyService.Get<LormeBex.Helper.DependencyInterface.IAuthenticator>().CheckVersion() != LormeBex.Helper.Common.Constants.AppVersion))
                {
                    ClearAuthClient();
                }

                // PrepareAuthClient has just made LoginType equal authType, so the policy and
                // authority below follow the requested type.
                string signInPolicy = APPEnvironmentSettings.SignInPolicyB2C;

                //using B2C authority as a default in this case to enable email notification, if LoginType is COLA
                //then formatted the signInPoliocy with COLA from host
                if (LoginType == AuthType.COLA)
                {
                    signInPolicy = APPEnvironmentSettings.SignInPolicyCOLA;
                }

                string clientAuthority = APPEnvironmentSettings.AuthoritySignInB2C;

                //using B2C authority as a default in this case to enable email notification, if LoginType is COLA
                //then formatted the clientAuthority with COLA from host 
                if (LoginType == AuthType.COLA)
                {
                    clientAuthority = APPEnvironmentSettings.AuthoritySignInCOLA;
                }

                // Auto-test mode goes around MSAL and uses the platform authenticator's
                // experimental login.
                if (IsAutoTestMode == true)
                {
                    object LoginReturnType = await torlalorAuth.LoginExperimental<object>(LoginType, APPEnvironmentSettings);

                    if (LoginReturnType != null)
                    {
                        if (authType == AuthType.B2C)
                            DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_LOGIN_USER, EventActions.TYPE_TORLALOR);
                        else if (authType == AuthType.COLA)
                            DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_LOGIN_USER, EventActions.TYPE_COLA);

                        // This path yields the ADAL result type, whose token property is Token
                        // rather than AccessToken.
                        var result = (Microsoft.Experimental.IdentityModel.Clients.ActiveDirectory.AuthenticationResult)LoginReturnType;
                        AuthTokenExpiresOn = result.ExpiresOn.LocalDateTime;
                        User = Client.Open(APPEnvironmentSettings, result.Token);
                        torlalorAuth.SaveUserType(authType);

                        currentLoginUserId = result.UserInfo.UniqueId;
                    }
                    else
                    {
                        DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_LOGIN_USER, EventActions.FAILED);
                    }
                    // Null here means the experimental login failed; the failure event has already
                    // been sent.
                    return LoginReturnType;
                }
                else
                {
                    /*To short circuit the unknown behaviour with SignInPassword blank error & Other erros, 
                     Check Auth silently, if Valid user move ahead otherwise show the login UiPage */
                    bool IsForceLoggeedIN = false;
                    try
                    {
                        // Silent request with forceRefresh false, so a valid cached token is
                        // reused. It throws when no cached user or token fits, and that sends
                        // control to the interactive fallback.
                        auth = await App.AuthenticationClient.AcquireTokenSilentAsync(APPEnvironmentSettings.ApiScope, GetUserByPolicy(App.AuthenticationClient.Users, signInPolicy), clientAuthority, false);

                        // Even after a silent success, the first normal B2C login on iOS removes
                        // that cached user and prompts interactively. The identifier is set only
                        // so ClearAuthClient removes exactly that user, then cleared.
                        if (App.IsFirstNormalLogin == true && Device.OS == TargetPlatform.iOS && authType == AuthType.B2C)
                        {
                            currentLoginUserId = auth.User.Identifier;
                            ClearAuthClient();
                            currentLoginUserId = null;
                            IsFirstNormalLogin = false;

                            //Normal Login Force
                            auth = await ForceLoginFunctionality(auth, signInPolicy);
                        }

                        // Sent after the try block's work, so it is also recorded when the forced
                        // login above replaced the silent result.
                        DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_LOGIN_USER, EventActions.SILENT_LOGIN);
                    }
                    catch (Exception exceptionToCheckPolicy)
                    {
                        /*To short circuit unknown behaviour with SignInPassword blank error & Other erros, 
                         Force SignOff , if the user is authenticated COLA*/
                        if (Device.OS != TargetPlatform.iOS && App.IsFirstLogin && authType == AuthType.COLA)
                        {
                            ForceSignOff(authType, ref torlalorAuth, ref auth);
                            return null;
                        }

                        // Every other silent failure falls back to interactive login; auth stays
                        // null if that also fails.
                        auth = await ForceLoginFunctionality(auth, signInPolicy);
                        IsForceLoggeedIN = true;
                        
                    }

                    /* On the first COLA login sign off, when forced show the login page
                    *2 important items are Login Force & SignOff */
                    if (Device.OS == TargetPlatform.iOS && !IsForceLoggeedIN && authType == AuthType.COLA)
                    {
                        if (App.IsFirstLogin && IsForced == false)
                        {
                            IsForceLoggeedIN = false;
                            ForceSignOff(authType, ref torlalorAuth, ref auth);
                            return null;
                        }
                        else if (IsForced == true)
                        {
                            auth = await ForceLoginFunctionality(auth, signInPolicy);
                        }
                    }

                    // Returns the MSAL result unchanged, or null, after recording the session
                    // state.
                    object finalresult = FinalAuthenticationProcess(authType, torlalorAuth, auth);

                    return finalresult;
                }
            }
            catch(Exception exp)
            {
                DataAnalyticsServiceHandle.SendErrors(exp, System.DateTime.Now);
                // Rethrown after reporting, so callers such as CallForceLogin see the failure.
                throw;
            }
        }

        /// <summary>
        /// On success, records the token expiry, opens the API client with the access token, saves
        /// the login type and stores the user identifier through EncryptToken. A null auth only
        /// sends a failure event, and the null is returned.
        /// </summary>
        private static AuthenticationResult FinalAuthenticationProcess(AuthType authType, IAuthenticator authenticator, AuthenticationResult auth)
        {
            try
            {
                if (auth != null)
                {
                    if (authType == AuthType.B2C)
                        DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_LOGIN_USER, EventActions.TYPE_TORLALOR);
                    else if (authType == AuthType.COLA)
                        DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_LOGIN_USER, EventActions.TYPE_COLA);

                    // Stored as local time because IsAuthenticationTokenActive compares it with
                    // DateTime.Now.
                    AuthTokenExpiresOn = auth.ExpiresOn.LocalDateTime;
                    // Replaces User with a client bound to this token; every profile call in this
                    // class goes through it.
                    User = Client.Open(APPEnvironmentSettings, auth.AccessToken);
                    authenticator.SaveUserType(authType);
                }
                else
                {
                    DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_LOGIN_USER, EventActions.FAILED);
                }

                if (auth != null)
                {
                    currentLoginUserId = auth.User.Identifier;
                    // The user identifier is what gets written to both paths; ClearAuthClient
                    // later overwrites them with empty strings.
                    authenticator.EncryptToken(auth.User.Identifier, Constants.RefreshTokenPath);
                    authenticator.EncryptToken(auth.User.Identifier, Constants.AccessTokenPath);
                }

                return auth;
            }
            catch (Exception ex)
            {
                var exp = new ExceptionModel()
                {
                    ExceptionOrigin = "App:FinalAuthenticationProcess",
                    ExceptionMessage = "Exception occured while Final Authentication Process",
                    TimeStamp = DateTime.Now
                };
                ExceptionHandlerDatabase.Save(exp);
                DataAnalyticsServiceHandle.SendErrors(ex, System.DateTime.Now);
                // A local exception record is saved before the rethrow, so the failure is logged
                // even if the caller drops it.
                throw;
            }
        }

        /// <summary>
        /// Fire-and-forget retry of the last login type with IsForced true, reporting the outcome
        /// through UserLogin_SuccessAction or SetLoginButtons. As an async void method it must
        /// catch everything itself.
        /// </summary>
        public async static void CallForceLogin()
        {
            try
            {
                // On iOS with COLA, a plain Login runs first. With IsFirstLogin still set, that
                // call may queue a forced sign-off before the forced attempt below.
                if (Device.OS == TargetPlatform.iOS)           //for ios for silent login
                {
                    if (AuthTypeGlobal == AuthType.COLA)
                    {
                        await Login(AuthTypeGlobal);
                    }
                }

                // The forced login is started on the UI thread because interactive MSAL sign-in
                // shows a page.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        // Clearing the flag first means neither first-login sign-off branch in
                        // Login can fire, so the forced attempt always reaches interactive login
                        // on failure.
                        App.IsFirstLogin = false;
                        var DataReturn = await Login(AuthTypeGlobal, true);
                        if (DataReturn != null)
                        {
                            if (UserLogin_SuccessAction != null)
                            {
                                UserLogin_SuccessAction(true);
                            }
                        }
                        else
                        {
                            if (SetLoginButtons != null)
                            {
                                SetLoginButtons(true);
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        var exception = new ExceptionModel()
                        {
                            ExceptionOrigin = "App:CallForceLogin-Running in UI Thread",
                            ExceptionMessage = "Exception occured while Call Force Login",
                            TimeStamp = DateTime.Now
                        };
                        ExceptionHandlerDatabase.Save(exception);
                        DataAnalyticsServiceHandle.SendErrors(exp, System.DateTime.Now);
                        // The login buttons are re-enabled on failure too, so the page never stays
                        // locked after an exception.
                        if (SetLoginButtons != null)
                        {
                            SetLoginButtons(true);
                        }
                    }
                });
            }
            catch (Exception exp)
            {
                var exception = new ExceptionModel()
                {
                    ExceptionOrigin = "App:CallForceLogin",
                    ExceptionMessage = "Exception occured while Call Force Login",
                    TimeStamp = DateTime.Now
                };
                ExceptionHandlerDatabase.Save(exception);

                DataAnalyticsServiceHandle.SendErrors(exp, System.DateTime.Now);
            }
        }

        /// <summary>
        /// Logs out the COLA session, but only on the first COLA login. The logout is queued on the
        /// UI thread, so it runs after this method returns.
        /// </summary>
        private static void ForceSignOff(AuthType authType, ref IAuthenticator authenticator, ref AuthenticationResult auth)
        {
            IAuthenticator torlalorAuth = authenticator;
            if (authType == AuthType.COLA && App.IsFirstLogin)
            {
                try
                {
                    // IsFirstLogin is cleared inside the queued action, so it stays true until the
                    // UI thread runs it.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        torlalorAuth = DependencyService.Get<LormeBex.Helper.DependencyInterface.IAuthenticator>();
                        torlalorAuth.ForceLogout(Constants.COLALogoutURL);
                        IsFirstLogin = false;
                    });
                }
                catch (Exception exp)
                {
                    var exception = new ExceptionModel()
                    {
                        ExceptionOrigin = "App:ForceSignOffException",
                        ExceptionMessage = "Exception occured while Force SignOff",
                        TimeStamp = DateTime.Now
                    };
                    ExceptionHandlerDatabase.Save(exception);
                    DataAnalyticsServiceHandle.SendErrors(exp, System.DateTime.Now);
                    // If queuing fails, the flag is set back to true so a later login retries the
                    // forced sign-off.
                    IsFirstLogin = true;
                }
            }
        }

        /// <summary>
        /// Interactive sign-in with the given policy. When the service error matched below is
        /// raised, it runs a password-reset sign-in instead. It returns the result, or null when
        /// interactive sign-in fails.
        /// </summary>
        private static async Task<AuthenticationResult> ForceLoginFunctionality(AuthenticationResult auth, string policy)
        {
            AuthenticationResult result = null;

            // 0 means normal handling; 1 means the catch filter below matched and the reset flow
            // must run after the try block.
            int switchMode = 0;
            try
            {
                /*Force login, user will be redirected to azure B2C login page*/
                DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_LOGIN_USER, EventActions.FORCE_LOGIN);
                // Shows the sign-in UI. UiParent is needed on iOS, and the cached user found for
                // the policy, if any, is passed as a hint.
                auth = await AuthenticationClient.AcquireTokenAsync(App.APPEnvironmentSettings.ApiScope, GetUserByPolicy(App.AuthenticationClient.Users, policy), UiParent);
                DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_LOGIN_USER, EventActions.SUCCESS);

                result = auth;
            }

            /*Reset Password should be handled by Azure(not by App logic).
             * But it is not working as we expect. So capturing Exception & deviating the flow to PasswordReset
             */
            catch (MsalServiceException exp) when (exp.Message.Contains("AADB2C90118"))
            {
                switchMode = 1;
            }
            catch (Exception exp)
            {
                DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_LOGIN_USER, EventActions.FAILED);
                DataAnalyticsServiceHandle.SendErrors(exp, System.DateTime.Now);
                result = null;
            }

            if (switchMode == 1)
            {
                try
                {
                    //PasswordReset done using SelectAccount instead of policy.
                    DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_LOGIN_TYPE1_CUSER_FORGOT_PASSWORD);
                    // The reset authority is formatted from the fixed policy name. The same string
                    // serves as the user-hint policy and as the authority of the request below.
                    string passwordResetPolicy = App.APPEnvironmentSettings.FormatAuthority("b2c_1a_powercommandpasswordreset");
                    auth = await AuthenticationClient.AcquireTokenAsync(App.APPEnvironmentSettings.ApiScope, GetUserByPolicy(App.AuthenticationClient.Users, passwordResetPolicy), UIBehavior.SelectAccount, null, null, passwordResetPolicy, UiParent);
                    IsPasswordReset = true;
                    DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_LOGIN_USER_PASSWORD_RESET_USER__TYPE_TORLALOR, EventActions.SUCCESS);
                    // Returns the reset flow's token directly, skipping the result variable used
                    // by the normal path.
                    return auth;
                }
                catch (Exception exp)
                {
                    DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_LOGIN_USER_PASSWORD_RESET_USER__TYPE_TORLALOR, EventActions.FAILED);
                    // When the reset sign-in fails, the normal interactive sign-in is retried with
                    // the original policy, and its result becomes the return value.
                    result = await ForceLoginFunctionality(auth, policy);
                }
            }

            return result;
        }

        /// <summary>
        /// Sets the environment.
        /// </summary>
        /// <param name="env">Env.</param>
        public static void SetEnvironment(APIEnvironment env)
        {
            // Only QA and Production change the IDs; any other environment value leaves the
            // current ones in place.
            switch (env)
            {
                case APIEnvironment.QA:
                    GoogleTrackerID = "<GOOGLE_TRACKER_ID_STAGING>";
                    GCMClientID = "<GCM_CLIENT_ID_STAGING>";
                    break;
                case APIEnvironment.Production:
                    GoogleTrackerID = "<GOOGLE_TRACKER_ID_PRODUCTION>";
                    GCMClientID = "<GCM_CLIENT_ID_PRODUCTION>";
                    break;
            }
        }



        /// <summary>
        /// Navigation event handler that acts only on Android, where it re-runs the appearing logic
        /// of the page left on top after a modal closes. Any exception is ignored.
        /// </summary>
        public static void AppModalPopped(Object sender, NavigationEventArgs e)
        {
            try
            {
                Device.OnPlatform(iOS: () =>
            {

            }, Android: () =>
            {
                AndroidAppModalPopped();
            }, WinPhone: () =>
            {

            });
                
            }
            catch(Exception exp)
            {
            }
           
        }

        /// <summary>
        /// Reads the top page of CustomNavigation and, if it implements IPageUtil, calls
        /// ForceOnAppearing. An empty stack does nothing. When CustomNavigation is null, as it is
        /// while the LoginPage is shown, the access throws and the catch ignores it.
        /// </summary>
        static void AndroidAppModalPopped()
        {
            try
            {
                int modalCount = CustomNavigation.ModalStack.Count;
                int navCount = CustomNavigation.NavigationStack.Count;

                if (navCount > 0)
                {
                    var type = CustomNavigation.NavigationStack[navCount - 1].GetType();
                    var baseType = typeof(IPageUtil);
                    var type2 = CustomNavigation.NavigationStack[navCount - 1] as IPageUtil;
                    if (type2 != null)
                        type2.ForceOnAppearing();
                }
            }
            catch (Exception)
            {

            }
        }
        public App()
        {
            InitializeComponent();        //GAC Sync
            // Start time for the page-view duration, in ticks.
            TimeStart = DateTime.Now.Ticks;

            try
            {
                // Clears any site list from a previous session.
                UserSites = null;
                /// <summary>
                /// Setting up Analytics Service
                /// Setting up Default Language Selection
                /// </summary>
                try
                {
                    // Failures here are only saved locally, because DataAnalyticsServiceHandle may
                    // not exist yet to report them.
                    GoogleAnalyticsHandle = DependencyService.Get<IDataAnalytics>();
                    DataAnalyticsServiceHandle = new DataAnalyticsService();
                }
                catch (Exception ex)
                {
                    var exp = new ExceptionModel()
                    {
                        ExceptionOrigin = "App:Constructor",
                        ExceptionMessage = "Exception Occured While setting up google analytics for the application",
                        TimeStamp = DateTime.Now
                    };
                    ExceptionHandlerDatabase.Save(exp);
                }

                /// <summary>
                /// Setting up Language Settings
                /// </summary>
                new UserPreferenceDataBase();
                /* Even Set the language after NAV Down Migration, still app was showing previous language at first launch. Placed the UserPreferencesModel Instance before the login page loaded */
                UserPreferencesModel userPreferences = UserPreferencesDatabase.Get().FirstOrDefault();
                // The first stored row supplies the language. When its preference is null, the
                // "en" default stays.
                if (userPreferences.LanguagePreference != null)
                {
                    LanguagePreference = userPreferences.LanguagePreference;
                }
                // Built before the first page so that page names are available to analytics from
                // the start.
                pageNameSetter = new PageNameSetter();
                pageNameSetter.SetNavPageDictionary();

                // Reset replaces the default messenger, dropping earlier registrations, so each
                // handler below is registered once for this App instance.
                Messenger.Reset();

                homescreenReg = false;

                Page firstpage = null;
                IsCoachMarkVisibleOnSignOut = false;
                firstpage = new LoginPage();

                // SetupFirstPage creates its own LoginPage for this case and sets CustomNavigation
                // to null, so firstpage only picks the branch.
                SetupFirstPage(firstpage);
                /* **IOS** As we discussed, we have implmented the sign off in app level. Code is available in App.xaml.cs */
                Messenger.Default.Register<SignOutMessage>(this, RaiseEventAggregator);
                // Each Register call binds the RaiseEventAggregator overload whose parameter type
                // matches that message type.
                Messenger.Default.Register<LanguageSettingsMessage>(this, RaiseEventAggregator);
                Messenger.Default.Register<PrefferedAccountMessage>(this, RaiseEventAggregator);

                // Obtained last; both sign-off paths unregister it when it is present.
                PushNotifiHandler = DependencyService.Get<IPushNotificationHandler>();
            }
            catch (Exception ex)
            {
                var exp = new ExceptionModel()
                {
                    ExceptionOrigin = "App:Constructor",
                    ExceptionMessage = "Exception Occured While setting up first page of the application",
                    TimeStamp = DateTime.Now
                };
                ExceptionHandlerDatabase.Save(exp);
                DataAnalyticsServiceHandle.SendErrors(ex, System.DateTime.Now);
            }
        }


        /// <summary>
        /// Android sign-off: clears auth state, shows a fresh LoginPage unless forced, unregisters
        /// push when online, logs out COLA and resets LoginType. Errors send a failure event and
        /// are saved, not rethrown.
        /// </summary>
        private static void signoffAction(bool isForceLogout = false)
        {
            try
            {
                ClearAuthClient();

                /* Instead of referring current page with SignOff & other method 
                   referring notification service in[PushNotifiHandler].
                   so decided to reroute to a loginpage once again & showing a popup message
                 */

                if (isForceLogout == false)
                {
                    // A new LoginPage becomes the root, and CustomNavigation is pointed at its
                    // Navigation. A forced logout leaves the current page and IsLoggedOff as they
                    // are.
                    Application.Current.MainPage = new LoginPage();
                    CustomNavigation = Application.Current.MainPage.Navigation;
                    IsLoggedOff = true;
                }

                INetwork Network = DependencyService.Get<INetwork>(DependencyFetchTarget.GlobalInstance);
                if (PushNotifiHandler != null)
                {
                    // Unregistering needs the network, so it is skipped when the service is
                    // unreachable.
                    if (!Network.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                    {
                        PushNotifiHandler.UnRegisterNotification();
                    }
                }
                var torlalorAuth = DependencyService.Get<LormeBex.Helper.DependencyInterface.IAuthenticator>();

                if (LoginType == AuthType.COLA)
                {
                    // The COLA logout has to run while LoginType still says COLA; the next line
                    // resets it.
                    torlalorAuth.Logout(Constants.COLALogoutURL);
                }
                LoginType = AuthType.B2C;

                DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_SIGNOFF_USER, EventActions.SUCCESS);

                /* On Colat User Login fail Dispaly To the user */

                if(IsColaUserLoginFailed == true)
                {
                    string colaLoginFailMessage = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("ColaUserLoginFailMessage");
                    IDialogService dialogService = DependencyService.Get<IDialogService>(DependencyFetchTarget.GlobalInstance);
                    // The dialog is queued on the UI thread, while the flag is cleared at once so
                    // the message is not shown again.
                    Device.BeginInvokeOnMainThread(() => { dialogService.ShowMessage(colaLoginFailMessage, LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Info")); });
                    IsColaUserLoginFailed = false;
                }
            }
            catch (Exception ex)
            {
                DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_SIGNOFF_USER, EventActions.FAILED);
                var exp = new ExceptionModel()
                {
                    ExceptionOrigin = "App:RaiseEventAggregator",
                    ExceptionMessage = "Exception Occured in signoffAction",
                    TimeStamp = DateTime.Now
                };
                ExceptionHandlerDatabase.Save(exp);
                DataAnalyticsServiceHandle.SendErrors(ex, System.DateTime.Now);
            }
        }

        /// <summary>
        /// Dialog cancel handler; clears IsLoggedOff so the iOS sign-out handler can act on the
        /// next message.
        /// </summary>
        private void cancelAction()
        {
            IsLoggedOff = false;
        }

        /// <summary>
        /// Applies App.LanguagePreference as the default thread culture and saves it in the first
        /// preference row. It marks the language as set for the current login type: COLA sets
        /// IsColaLanguageSet and B2C sets IsNormalLanguageSet.
        /// </summary>
        public static void Changelanguage()
        {
            // DefaultThreadCurrentCulture is set on the UI thread through a queued action, so it
            // changes after this method returns.
            Device.BeginInvokeOnMainThread(() => { CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(App.LanguagePreference); });

            new UserPreferenceDataBase();
            UserPreferencesModel userPreferences = UserPreferencesDatabase.Get().FirstOrDefault();
            userPreferences.LanguagePreference = App.LanguagePreference;

            /* Setting up because, we have same UI for both Cola & Torlalor, Torlalor User can switch the language through cola User*/

            if (AuthTypeGlobal == AuthType.COLA)
            {
                userPreferences.IsColaLanguageSet = true;
            }
            else if (AuthTypeGlobal == AuthType.B2C)
            {
                userPreferences.IsNormalLanguageSet = true;
            }
           

            UserPreferencesDatabase.Update(userPreferences);
        }
        /// <summary>
        /// Applies the language chosen in LanguageSettings: sends the analytics event, updates
        /// culture, page names and stored preference, starts the profile sync and rebuilds the
        /// dashboard. SelectedIndex must be a valid index into both GALanguageNameTags and
        /// LanguageListArray, which are read in parallel.
        /// </summary>
        private void Redirection()
        {
            DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_ACTION_SETTINGS__CHANGE_LANGUAGE, Constants.GALanguageNameTags[LanguageSettings.SelectedIndex]);
            LanguagePreference = Constants.LanguageListArray[LanguageSettings.SelectedIndex];

            Device.BeginInvokeOnMainThread(() => { CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(LanguagePreference); });
            // Page names are rebuilt after the preference changes so that later names follow the
            // new language.
            pageNameSetter.SetNavPageDictionary();

            new UserPreferenceDataBase();
            UserPreferencesModel userPreferences = UserPreferencesDatabase.Get().FirstOrDefault();                 /*to update language preference */
            userPreferences.LanguagePreference = LanguagePreference;
            UserPreferencesDatabase.Update(userPreferences);

            // The returned task is not awaited, so the dashboard reload below starts while the
            // profile update is still running. Its exceptions are caught inside
            // SyncLanguageSetting.
            SyncLanguageSetting();
            LanguagePopUpMethod = null;
            ReloadDashBoard();
        }

        /// <summary>
        /// Reads the server profile, sets its Language to the LanguageDictionary entry for
        /// LanguagePreference and writes it back. A missing key or a failed request is saved and
        /// reported, not thrown.
        /// </summary>
        private async static Task SyncLanguageSetting()
        {
            try
            {
                var profile = await User.Profile.GetProfileAsync();

                profile.Language = LormeBex.Helper.Common.Constants.LanguageDictionary[LanguagePreference];

                await User.Profile.PutProfileAsync(profile);
            }
            catch (Exception ex)
            {
                var exp = new ExceptionModel()
                {
                    ExceptionOrigin = "App:RaiseEventAggregator",
                    ExceptionMessage = "Exception Occured in SyncLanguageSetting",
                    TimeStamp = DateTime.Now
                };
                ExceptionHandlerDatabase.Save(exp);
                DataAnalyticsServiceHandle.SendErrors(ex, System.DateTime.Now);
            }
        }
        /// <summary>
        /// Handles language messages the same way on both platforms; only the dialog API differs. A
        /// popup message applies the change at once. A reload message asks first and either applies
        /// the change or hands the unchanged language's index back through delegatedMethod.
        /// </summary>
        private async void RaiseEventAggregator(LanguageSettingsMessage message)
        {
            if (Device.OS == TargetPlatform.iOS)
            {
                if (message.Notification == ReLoadFromLanguagePopUp && IsLanguageChanged == true)
                {
                    IsLanguageChanged = false;
                    Redirection();
                }
                else if (message.Notification == ReLoad && IsLanguageChanged == true)
                {
                    IsLanguageChanged = false;
                    pageNameSetter.SetNavPageDictionary();
                    // DisplayAlert returns true for its accept button, which is given the "Cancel"
                    // text here, while "OK" is the cancel button. So isOk is true when the user
                    // presses Cancel.
                    bool isOk = await MainPage.DisplayAlert(LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Language_Confirmation"), LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Language_Setting_Message"),
                   LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Cancel"), LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("OK"));
                    if (!isOk)
                    {
                        // Reached when the "OK"-labelled button was pressed; the change is
                        // applied.
                        Redirection();
                    }
                    else
                    {
                        IsLanguageChanged = false;
                        if (delegatedMethod != null)
                        {
                            // LanguagePreference has not been changed on this path, so the index
                            // restores the previous selection. IndexOf returns -1 if the value is
                            // not in the array.
                            int index = Array.IndexOf(Constants.LanguageListArray, LanguagePreference);
                            delegatedMethod.Invoke(index);
                        }
                        delegatedMethod = null;
                    }
                }
            }
            if (Device.OS == TargetPlatform.Android)
            {
                if (message.Notification == ReLoadFromLanguagePopUp && IsLanguageChanged == true)
                {
                    IsLanguageChanged = false;
                    Redirection();
                }
                else if (message.Notification == ReLoad && IsLanguageChanged == true)
                {
                    IsLanguageChanged = false;
                    var msg = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Language_Setting_Message");
                    var title = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Language_Confirmation");
                    var okText = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("OK");
                    var cancelText = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Cancel");
                    IDialogService dialogService = DependencyService.Get<IDialogService>(DependencyFetchTarget.GlobalInstance);
                    // The first callback runs for OK and applies the change; the second runs for
                    // Cancel and restores the previous selection.
                    dialogService.ShowConfirmDialog(msg, title, okText, cancelText, () => Redirection(),
                        () =>
                        {
                            IsLanguageChanged = false;
                            if (delegatedMethod != null)
                            {
                                int index = Array.IndexOf(Constants.LanguageListArray, LanguagePreference);
                                delegatedMethod.Invoke(index);
                            }
                            delegatedMethod = null;
                        }
                        );
                }
            }
        }
        /// <summary>
        /// Asks for confirmation before switching the preferred account. Confirming calls
        /// SetPrefferedAccount with the message's Guid; cancelling clears the flag and calls
        /// delegatedMethod with 0.
        /// </summary>
        private async void RaiseEventAggregator(PrefferedAccountMessage message)
        {
            if (Device.OS == TargetPlatform.iOS)
            {
                // As in the language handler, the accept button carries the "Cancel" text, so a
                // false result means the user pressed "OK".
                bool isYes = await MainPage.DisplayAlert(LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Confirmation"),
                   LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Change_Preferred_Account"), LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Cancel"), LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("OK"));
                if (!isYes)
                {
                    SetPrefferedAccount(message.selectedGuid);
                }
                else
                {
                    IsPreferredAccountChanged = false;
                    if (delegatedMethod != null) { delegatedMethod(0); }
                    delegatedMethod = null;
                }
            }
            if (Device.OS == TargetPlatform.Android)
            {
                var msg = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Change_Preferred_Account");
                var title = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Confirmation");
                var okText = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("OK");
                var cancelText = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Cancel");
                IDialogService dialogService = DependencyService.Get<IDialogService>(DependencyFetchTarget.GlobalInstance);
                dialogService.ShowConfirmDialog(msg, title, okText, cancelText, () => SetPrefferedAccount(message.selectedGuid),
                    () =>
                {
                    IsPreferredAccountChanged = false;
                    if (delegatedMethod != null) { delegatedMethod(0); }
                    delegatedMethod = null;
                });
            }
        }
        /// <summary>
        /// Saves the chosen account as the profile's SelectedAccount while a loading alert is
        /// shown. It then prunes both navigation stacks, refreshes the dashboard, calls
        /// delegatedMethod with 1 and registers push notifications again. On failure it dismisses
        /// the alert, calls CommonMethod and resets the flag.
        /// </summary>
        private async void SetPrefferedAccount(Guid guid)
        {
            IDialogService dialogService = DependencyService.Get<IDialogService>(DependencyFetchTarget.GlobalInstance);
            try
            {
                dialogService.Alert(AssetsData.ResourceManager.GetString("LoadingData", new CultureInfo(LanguagePreference)), 10000);

                DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_ACTION_SETTINGS__CHANGE_PREFERRED_PACCOUNT, EventActions.Changed);

                // Read-modify-write of the profile: the server copy is fetched, changed and sent
                // back, then cached in profileInfo.
                var profile = await User.Profile.GetProfileAsync();
                profile.SelectedAccount = guid;
                await User.Profile.PutProfileAsync(profile);
                profileInfo = profile;

                try
                {
                    // Takes the name of the account whose Id equals SelectedAccount. If no account
                    // matches, FirstOrDefault gives null and reading Name throws; the inner catch
                    // then dismisses the alert and the method carries on.
                    App.PreferredAccountName = (from managingAcc in profileInfo.Accounts where !string.IsNullOrEmpty(managingAcc.Id.ToString()) && managingAcc.Id == profileInfo.SelectedAccount select new { managingAcc.Name }).FirstOrDefault().Name;
                }
                catch (Exception exp)
                {
                    if (dialogService != null) { dialogService.DismissAlert(); }
                    DataAnalyticsServiceHandle.SendErrors(exp, System.DateTime.Now);
                }
                dialogService.DismissAlert();
                CommonMethod = null;

                if (IsPreferredAccountChanged == true)
                {
                    IsPreferredAccountChanged = false;
                }
                // Counters that keep the first AppSettings page and remove any later one, each in
                // its own stack.
                int AssetRegisterRemovePageCount = 0;
                int AssetRegisterRemovePageCountDash = 0;
                // Iterates over a ToList copy so that RemovePage does not change the collection
                // being enumerated.
                foreach (var item in CustomNavigation.NavigationStack.ToList())
                {
                    // Example: [AssetStatus, AppSettings, X, AppSettings, PreferredAccount]
                    // becomes [AssetStatus, AppSettings, PreferredAccount]. The count reaches 2 at
                    // the second AppSettings, which is removed, and the count drops back to 1.
                    if (item.GetType() == typeof(AppSettings) )
                    {
                        AssetRegisterRemovePageCount++;
                        if (AssetRegisterRemovePageCount > 1)
                        {
                            CustomNavigation.RemovePage(item);
                            AssetRegisterRemovePageCount--;
                        }
                    }
                    // Every page that is not AppSettings, AssetStatus or PreferredAccount is
                    // removed.
                    if (item.GetType() != typeof(AppSettings) && item.GetType() != typeof(AssetStatus) && item.GetType() != typeof(PreferredAccount))
                    {
                        CustomNavigation.RemovePage(item);
                    }
                }
                // The same pruning is applied to the stack reached through MainPage.
                foreach (var item in MainPage.Navigation.NavigationStack.ToList())
                {
                    if (item.GetType() == typeof(AppSettings))
                    {
                        AssetRegisterRemovePageCountDash++;
                        if (AssetRegisterRemovePageCountDash > 1)
                        {
                            MainPage.Navigation.RemovePage(item);
                            AssetRegisterRemovePageCountDash--;
                        }
                    }
                    if (item.GetType() != typeof(AppSettings) && item.GetType() != typeof(AssetStatus) && item.GetType() != typeof(PreferredAccount))
                    {
                        MainPage.Navigation.RemovePage(item);
                    }
                }

                // Runs after pruning, so the dashboard refreshes with the new account.
                RefreshDashboard();
                if (delegatedMethod != null)
                {
                    delegatedMethod(1);
                }
                delegatedMethod = null;
                // Registration is repeated after the account change; the sign-off paths are where
                // it is removed.
                PushNotifiHandler.RegisterNotification();    

            }
            catch(Exception exp)
            {
                if (dialogService != null) { dialogService.DismissAlert(); }
                if (CommonMethod != null) { CommonMethod(); }
                CommonMethod = null;

                IsPreferredAccountChanged = false;

                var exception = new ExceptionModel()
                {
                    ExceptionOrigin = "App:Constructor",
                    ExceptionMessage = "Exception Occured While setting up first page of the application",
                    TimeStamp = DateTime.Now
                };
                ExceptionHandlerDatabase.Save(exception);
                DataAnalyticsServiceHandle.SendErrors(exp, System.DateTime.Now);
            }

        }

        /// <summary>
        /// Replaces the root with a new AssetStatus inside a CustomNavigationPage and repoints
        /// CustomNavigation. Android goes through SetupFirstPage; iOS assigns MainPage directly.
        /// Exceptions are reported and rethrown to Redirection.
        /// </summary>
        private void ReloadDashBoard()
        {
            try
            {
                CommonMethod = null;
                LanguagePopUpMethod = null;


                if (Device.OS == TargetPlatform.Android)
                {
                    var AssetStatusPage = new LormeBex.Views.AssetStatus();
                    SetupFirstPage(AssetStatusPage);
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    MainPage = new CustomNavigationPage(new AssetStatus());
                    CustomNavigation = MainPage.Navigation;
                }               
            }
            catch(Exception exp)
            {
                DataAnalyticsServiceHandle.SendErrors(exp, System.DateTime.Now);

                throw;

            }
        }

        /// <summary>
        /// Confirms sign-out before running the platform's sign-off. iOS requires IsLoggedOff to be
        /// false and Android requires homescreenReg to be false.
        /// </summary>
        private async void RaiseEventAggregator(SignOutMessage message)
        {
            if (Device.OS == TargetPlatform.iOS && message.Notification == SignOut && !IsLoggedOff)
            {
                try
                {
                    // The profile request has to succeed before the dialog appears. Any exception
                    // here or while building the dialog shows the no-internet alert instead.
                    var defAccount = await User.Profile.GetProfileAsync();
                   var msg = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("SignOff_Message");
                   var title = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("SignOff_Confirmation");
                    var okText = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("SignOff");
                    var cancelText = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Cancel");
                    IDialogService dialogService = DependencyService.Get<IDialogService>(DependencyFetchTarget.GlobalInstance);
                    dialogService.ShowConfirmDialog(msg, title, okText, cancelText, () => signOffActionIOS(), () => cancelAction());
                }
                catch (Exception ex)
                {
                    NoInternetAlert();
                }
            }
            if (Device.OS == TargetPlatform.Android && message.Notification == SignOut && !homescreenReg)
            {
                DeviceNetwork = DependencyService.Get<INetwork>(DependencyFetchTarget.GlobalInstance);
                // Android checks reachability directly and shows the same alert without opening
                // the dialog.
                if (DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    NoInternetAlert();
                }
                else
                {
                    #region SignOffFromMessage
                    IDialogService dialogService = DependencyService.Get<IDialogService>(DependencyFetchTarget.GlobalInstance);
                    var msg = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("SignOff_Message");
                    var title = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("SignOff_Confirmation");
                    var okText = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("SignOff");
                    var cancelText = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Cancel");
                    dialogService.ShowConfirmDialog(msg, title, okText, cancelText, () =>
                    {
                        signoffAction();
                    }, () => cancelAction());
                    #endregion
                }
            }
        }

        /// <summary>
        /// Shows the localized no-connection message with the "Info" title through the platform
        /// dialog service.
        /// </summary>
        private static void NoInternetAlert()
        {
            var msg = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("NoInternetConnection");
            IDialogService dialogService = DependencyService.Get<IDialogService>(DependencyFetchTarget.GlobalInstance);
            dialogService.ShowMessage(msg, LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Info"));       ////#22107
        }

        /// <summary>
        /// Forced sign-off used from outside this class. The current page is kept, and iOS is
        /// routed to its own sign-off variant.
        /// </summary>
        public static void signOut(TargetPlatform target)
        {
            if (target == TargetPlatform.iOS)
            {
                signOffActionIOS(true);
            }
            else
            {
                signoffAction(true);
            }
        }

        /// <summary>
        /// iOS sign-off. It unregisters remote notifications first, then clears auth and shows a
        /// new LoginPage unless forced. Unlike the Android path, it sets IsLoggedOff even when
        /// forced. Errors are saved and reported, not rethrown.
        /// </summary>
        static void signOffActionIOS(bool isForceSignOff = false)
        {
            try
            {

                DependencyService.Get<IDialogService>(DependencyFetchTarget.GlobalInstance).UnRegisterRemoteNotification();
                
                ClearAuthClient();
                /* Instead of referring current page with SignOff & other method 
                 referring notification service in[PushNotifiHandler].
                 so decided to reroute to a loginpage once again & showing a popup message
                */
                if (isForceSignOff == false)
                {
                    Application.Current.MainPage = new LoginPage();
                    CustomNavigation = Application.Current.MainPage.Navigation;
                }

                // Blocks the iOS sign-out handler until cancelAction or a new session clears it.
                IsLoggedOff = true;

                INetwork Network = DependencyService.Get<INetwork>(DependencyFetchTarget.GlobalInstance);

                if (PushNotifiHandler != null)
                {
                    if (!Network.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                    {
                        PushNotifiHandler.UnRegisterNotification();
                    }
                }

                if (LoginType == AuthType.COLA)
                {
                    // The COLA logout is queued on the UI thread, so LoginType is already B2C when
                    // it runs.
                    Device.BeginInvokeOnMainThread(() => {
                        var torlalorAuth = DependencyService.Get<LormeBex.Helper.DependencyInterface.IAuthenticator>();
                        torlalorAuth.Logout(LormeBex.Helper.Common.Constants.COLALogoutURL);
                    });
                }
                LoginType = AuthType.B2C;

                DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_SIGNOFF_USER, EventActions.SUCCESS);

                /* On Colat User Login fail Dispaly To the user */
                if (IsColaUserLoginFailed == true)
                {
                    string colaLoginFailMessage = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("ColaUserLoginFailMessage");
                    IDialogService dialogService = DependencyService.Get<IDialogService>(DependencyFetchTarget.GlobalInstance);
                    // Unlike the Android path, this message is shown directly rather than queued
                    // to the UI thread.
                    dialogService.ShowMessage(colaLoginFailMessage, LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Info"));
                    IsColaUserLoginFailed = false;
                }


            }
            catch (Exception ex)
            {
                DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_SIGNOFF_USER, EventActions.FAILED);
                var exp = new ExceptionModel()
                {
                    ExceptionOrigin = "App:RaiseEventAggregator",
                    ExceptionMessage = "Exception Occured in signOffActionIOS",
                    TimeStamp = DateTime.Now
                };
                ExceptionHandlerDatabase.Save(exp);
                DataAnalyticsServiceHandle.SendErrors(ex, System.DateTime.Now);
            }
        }

        /// <summary>
        /// A LoginPage root is shown without a navigation wrapper, so CustomNavigation is null. Any
        /// other page is wrapped in a CustomNavigationPage whose Navigation becomes
        /// CustomNavigation.
        /// </summary>
        private void SetupFirstPage(Page firstpage)
        {
            try
            {
                if (firstpage is LoginPage)
                {
                    MainPage = new LoginPage();
                    CustomNavigation = null;
                }
                else
                {
                    NavigationPage navigationPage = new CustomNavigationPage(firstpage);
                    MainPage = navigationPage;
                    CustomNavigation = MainPage.Navigation;
                }
            }
            catch (Exception ex)
            {
                var exp = new ExceptionModel()
                {
                    ExceptionOrigin = "App:SetupFirstPage",
                    ExceptionMessage = "Exception Occured during Navigation to the first page",
                    TimeStamp = DateTime.Now
                };
                ExceptionHandlerDatabase.Save(exp);
                DataAnalyticsServiceHandle.SendErrors(ex, System.DateTime.Now);
            }
        }

        public static ViewModelLocator Locator
        {
            get
            {
                // Created on first access and reused afterwards.
                return _locator ?? (_locator = new ViewModelLocator());
            }
        }

        static ViewModelLocator _locator;

        public static UnitSetDatabase UnitSetDatabase
        {
            get
            {
                // Each database property below creates its instance on first read; the setter can
                // replace it, and a null value is recreated on the next read.
                if (_unitSetDatabase == null)
                {
                    _unitSetDatabase = new UnitSetDatabase();
                }
                return _unitSetDatabase;
            }
            set
            {
                _unitSetDatabase = value;
            }
        }
        static UnitSetDatabase _unitSetDatabase;

        public static PropertiesDatabase PropertyModel
        {
            get
            {
                if (_propertyModel == null)
                {
                    _propertyModel = new PropertiesDatabase();
                }
                return _propertyModel;
            }
            set
            {
                _propertyModel = value;
            }
        }
        static PropertiesDatabase _propertyModel;

        /// <summary>
        /// Instance-level value filled by DeSerialize, separate from the static session state.
        /// </summary>
        string _accessToken;

        public string AccessToken
        {
            get { return _accessToken; }
            set { _accessToken = value; }
        }

        public static UserPreferenceRepository UserPreferenceDatabase
        {
            get
            {
                if (_userPreferenceDatabase == null)
                {
                    _userPreferenceDatabase = new UserPreferenceRepository();
                }
                return _userPreferenceDatabase;
            }
            set
            {
                _userPreferenceDatabase = value;
            }
        }
        static UserPreferenceRepository _userPreferenceDatabase;

        public static UserPreferenceDataBase UserPreferencesDatabase
        {
            get
            {
                if (_userPreferencesDatabase == null)
                {
                    _userPreferencesDatabase = new UserPreferenceDataBase();
                }
                return _userPreferencesDatabase;
            }
            set
            {
                _userPreferencesDatabase = value;
            }
        }
        static UserPreferenceDataBase _userPreferencesDatabase;

        public static ExceptionDatabase ExceptionHandlerDatabase
        {
            get
            {
                if (_exceptionDatabase == null)
                {
                    _exceptionDatabase = new ExceptionDatabase();
                }
                return _exceptionDatabase;
            }
            set
            {
                _exceptionDatabase = value;
            }
        }
        static ExceptionDatabase _exceptionDatabase;

        /// <summary>
        /// API client opened by both login paths and UpdateAuthTokenIfExpired with the latest
        /// token; profile calls go through it.
        /// </summary>
        public static TorlalorPowerCommandMobileApiService User { get; set; }
        /// <summary>
        /// Assigned in the constructor; both sign-off paths skip unregistering when it is null.
        /// </summary>
        public static IPushNotificationHandler PushNotifiHandler { get; set; }
        public static string UserName { get; set; }
        public static bool IsCoachMarkVisibleOnSignOut { get; set; }
        /// <summary>
        /// Starts as default(DateTime) until a login records the real expiry.
        /// </summary>
        static DateTime _authTokenExpiresOn = new DateTime();
        public static IDataAnalytics GoogleAnalyticsHandle;
        public static DataAnalyticsService DataAnalyticsServiceHandle;

        private INetwork DeviceNetwork;
        /// <summary>
        /// Navigation of the current root page, or null while the LoginPage is the root.
        /// </summary>
        public static INavigation CustomNavigation;
        public static bool IsMenuVisible;

        public static DateTime AuthTokenExpiresOn
        {
            get { return _authTokenExpiresOn; }
            set { _authTokenExpiresOn = value; }
        }

        /// <summary>
        /// Reads one length-prefixed string, as written by BinaryWriter.Write(string), into
        /// AccessToken. A shorter or malformed buffer makes ReadString throw; the error is reported
        /// and rethrown.
        /// </summary>
        public void DeSerialize(byte[] storedCredentials)
        {
            var reader = new BinaryReader(new MemoryStream(storedCredentials));
            try
            {
                AccessToken = reader.ReadString();
            }
            catch(Exception exp)
            {
                DataAnalyticsServiceHandle.SendErrors(exp, System.DateTime.Now);
                throw;
            }
            
        }
        /// <summary>
        /// Treats the token as expired five minutes early. Example: with an expiry of 10:00, the
        /// method returns true up to 9:55 and false from just after 9:55.
        /// </summary>
        public static bool IsAuthenticationTokenActive()
        {
            if (AuthTokenExpiresOn.Subtract(new TimeSpan(0, 5, 0)) < DateTime.Now)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs Login with the current type without checking expiry. As an async void method, its
        /// caller cannot await it or see its exceptions.
        /// </summary>
        public static async void UpdateAuthTokenIfExpired(string xyz)
        {
            await Login(LoginType);
        }

        /// <summary>
        /// Signs in again only when the token is no longer active, then reopens User with the new
        /// token. A null login result leaves User unchanged. Errors are reported and swallowed, so
        /// callers go on with the old client.
        /// </summary>
        public static async Task UpdateAuthTokenIfExpired()
        {
            try
            {
                if (!IsAuthenticationTokenActive())
                {
                    var LoginResult = await Login(LoginType);

                    if (LoginResult == null)
                    {
                        return;
                    }

                    // Settings are rebuilt from TargetEnv rather than taken from
                    // APPEnvironmentSettings.
                    var _environment = Client.NewEnvironment(TargetEnv);

                    /* AuthenticaionToken is invalid. Updating User Cridentials once again after Azure Login */
                    if (App.IsAutoTestMode == true)
                    {
                        var result = (Microsoft.Experimental.IdentityModel.Clients.ActiveDirectory.AuthenticationResult)LoginResult;
                        User = Client.Open(_environment, result.Token);
                    }
                    else
                    {
                        var result = (Microsoft.Identity.Client.AuthenticationResult)LoginResult;
                        User = Client.Open(_environment, result.AccessToken);
                    }
                }
            }
            catch(Exception exp)
            {
                DataAnalyticsServiceHandle.SendErrors(exp, System.DateTime.Now);
            }
        }
    }
}
