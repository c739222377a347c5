/*
 * Runs the login screen. One command starts a normal B2C login and the other a COLA login through
 * App.Login, and both hide the login buttons through LoginVisible while the attempt runs. A
 * successful login goes to UserLogin_SuccessProcess, which stores the first-time marker, registers
 * for push notifications and fetches the user profile. The profile's language and permissions then
 * decide whether the asset status page opens or the user is signed out. The constructor gives App
 * delegates to UserLogin_SuccessProcess and SetLoginButtons, so code outside this class can finish
 * a login or show and hide the buttons. Failures are recorded in the exception database and sent
 * to the analytics service, and the buttons are shown again.
 */
using Torlalor.PowerCommand.MobileClient.Models;
using LormeBex.Helper.Common;
using LormeBex.Helper.DependencyInterface;
using LormeBex.Helper.Enum;
using LormeBex.Model;
using LormeBex.Repository;
using LormeBex.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Identity.Client;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xamarin.Forms;

namespace LormeBex.ViewModel
{
    public class LoginPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Created again each time OpenDashBoard runs, so the navigation dictionary is rebuilt
        /// before every dashboard open.
        /// </summary>
        PageNameSetter pageNameSetter;
        bool _loginVisible;
        /// <summary>
        /// Set to true when no normal-login marker is stored, and cleared after a successful login.
        /// In the finally block it decides whether the buttons come back at once or after a timer.
        /// </summary>
        bool IsFirstNormalLogin;
        /// <summary>
        /// Same role as IsFirstNormalLogin, but for the COLA marker and the COLA finally block.
        /// </summary>
        bool IsFirstColaLogin;

        /// <summary>
        /// Read once when the view model is built. Later changes to App.TargetEnv are not picked
        /// up.
        /// </summary>
        string _environment = App.TargetEnv.ToString();

        bool _isNotProduction = App.TargetEnv != Torlalor.PowerCommand.MobileClient.APIEnvironment.Production;

        public LoginPageViewModel()
        {
            // App can now call these private methods, either to finish a login with the COLA flag
            // or to toggle the login buttons from outside this view model.
            App.UserLogin_SuccessAction = (Action<bool>)UserLogin_SuccessProcess;
            App.SetLoginButtons = (Action<bool>)SetLoginButtons;
            // The page starts with the login buttons enabled.
            LoginVisible = true;
        }

        /// <summary>
        /// Disable UI when authentication is in progress
        /// </summary>
        public bool LoginVisible
        {
            get { return _loginVisible; }
            set { Set(ref _loginVisible, value); }
        }

        /// <summary>
        /// Show current build configuration
        /// </summary>
        public string Environment
        {
            get { return _environment; }
            set { Set(ref _environment, value); }
        }

        /// <summary>
        /// Show current build configuration type is production or not
        /// </summary>
        public bool IsNotProduction
        {
            get { return _isNotProduction; }
            set { Set(ref _isNotProduction, value); }
        }

        #region DeviceNetwork
        public INetwork DeviceNetwork { get; set; }
        #endregion

        #region Command Using MVVM Light

        /// <summary>
        /// Using MVVMLight Command to handle user interaction
        /// </summary>
        public RelayCommand<object> InvokeLoginCommand
        {
            // A new command is built on every get. It has no CanExecute, so it can always run, and
            // LoginVisible is the only guard against a second tap.
            get { return new RelayCommand<object>(OnIvokeLoginCommand); }
        }

        /// <summary>
        /// Start COLA login or normal login
        /// </summary>
        /// <param name="IsCola"></param>
        public void InvokeCOLA(bool IsCola = true)
        {
            // The default true sends callers to the COLA flow. Only an explicit false runs the
            // normal login command.
            if (IsCola)
            {
                InvokeLoginCommandEmp.Execute(new object());
                return;
            }
            InvokeLoginCommand.Execute(new object());
        }

        /// <summary>
        /// This is async void, so callers cannot await it or see its exceptions. Every failure must
        /// be handled inside this method.
        /// </summary>
        private async void OnIvokeLoginCommand(object paramter)
        {
            object auth = null;

            try
            {

                //Send Page Name to Data service
                App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_LOGIN_TYPE1_CUSER, null);

                // A null result means no normal login has been saved yet, so this attempt counts
                // as a first login.
                if (DependencyService.Get<IAuthenticator>().CheckFirstTimeInstall() == null)
                {
                    App.IsFirstNormalLogin = true;
                    IsFirstNormalLogin = true;
                }

                LoginVisible = false;

                DeviceNetwork = DependencyService.Get<INetwork>();
                // Only iOS checks the network before login. Other platforms go straight to
                // App.Login and rely on the catch block if the network fails.
                if (Device.OS == TargetPlatform.iOS)
                {
                    if (DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                    {
                        ShowNoInternetAlert();
                        // This return still runs the finally block, so a returning user also gets
                        // the three-minute timer after the alert has already shown the buttons.
                        return;
                    }
                }

                //Make user login request
                auth = await App.Login(AuthType.B2C);

                // A null result ends the attempt without an error. The finally block then shows
                // the buttons at once for a first-time user and after three minutes for a
                // returning user.
                if (auth == null)
                {
                    return;
                }

                // After a password reset the login result is dropped and the flag is cleared, so
                // the user has to sign in again. Clearing auth makes the finally block treat this
                // as a failed attempt.
                if (App.IsPasswordReset)
                {
                    auth = null;
                    App.IsPasswordReset = false;
                    string msg = GetResourceData.GetResourceValueFromAppData("Password_Reset_Login_Again");
                    DependencyService.Get<CustomControl.IDialogService>().ShowMessage(msg, GetResourceData.GetResourceValueFromAppData("Password_Reset_Successfull"));
                    LoginVisible = true;
                    return;
                }
                //If login successful, move to Sensor page
                UserLogin_SuccessProcess(false);

            }
            catch (Exception ex)
            {
                // The stored record holds only a fixed origin and message. The exception itself
                // goes only to the analytics service.
                ExceptionModel exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "LoginViewModel:OnIvokeLoginCommand",
                    ExceptionMessage = "Exception occured while login",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                //Send exceptions data to Azure service
                App.DataAnalyticsServiceHandle.SendErrors(ex, System.DateTime.Now);
                LoginVisible = true;
            }
            finally
            {

                // For example, a returning user whose login returns null takes the first branch
                // and sees the buttons again after three minutes. A first-time user whose login
                // returns null takes the second branch and sees them at once.
                if (!IsFirstNormalLogin || auth != null)
                {
                    // The callback returns false, so the timer fires only once.
                    Device.StartTimer(TimeSpan.FromMinutes(3), () => { LoginVisible = true; return false; });
                }

                //First time normal user without successful login
                else if (auth == null)
                {
                    LoginVisible = true;
                }

            }
        }




        /// <summary>
        /// Using MVVMLight Command to handle user interaction
        /// </summary>
        public RelayCommand<object> InvokeLoginCommandEmp
        {
            get { return new RelayCommand<object>(OnIvokeLoginCommandEmp); }
        }

        /// <summary>
        /// Make user authentication request to identity server
        /// </summary>
        /// <param name="paramter"></param>
        private async void OnIvokeLoginCommandEmp(object paramter)
        {
            object auth = null;
            try
            {
                //Send Page Name to Data service
                App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_LOGIN_TYPE2_COLA, null);

                // A null result means no COLA login has been saved yet. This sets App.IsFirstLogin
                // rather than App.IsFirstNormalLogin.
                if (DependencyService.Get<IAuthenticator>().CheckFirstTimeCOLALogin() == null)
                {
                    App.IsFirstLogin = true;
                    IsFirstColaLogin = true;
                }

                LoginVisible = false;

                DeviceNetwork = DependencyService.Get<INetwork>();
                if (Device.OS == TargetPlatform.iOS)
                {
                    if (DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                    {
                        ShowNoInternetAlert();
                        return;
                    }
                }

                //Make user login request
                auth = await App.Login(AuthType.COLA);

                if (auth == null)
                {
                    return;
                }

                //If login successful, move to Sensor page
                UserLogin_SuccessProcess(true);

            }
            catch (Exception ex)
            {
                ExceptionModel exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "LoginViewModel:OnIvokeLoginCommand",
                    ExceptionMessage = "Exception occured while login",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                //Send exceptions data to Azure service
                App.DataAnalyticsServiceHandle.SendErrors(ex, System.DateTime.Now);
                LoginVisible = true;
            }
            finally
            {
                //Not a first time COLA user, or login successfull
                if (!IsFirstColaLogin || auth != null)
                {
                    // The COLA timer is one minute, and its update is sent to the main thread
                    // through BeginInvokeOnMainThread.
                    Device.StartTimer(TimeSpan.FromMinutes(1), () =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            LoginVisible = true;

                        });
                        return false;
                    });
                }

                else if (auth == null)
                {
                    
                   LoginVisible = true;
                    
                    
                }
                    
            }
        }
        /// <summary>
        /// Target of App.SetLoginButtons, so other code can show or hide the login buttons of this
        /// view model.
        /// </summary>
        private void SetLoginButtons(bool IsVisible)
        {
             LoginVisible = IsVisible;
        }

        
        #endregion

        #region Methods

        /// <summary>
        /// If login action successfull, open page
        /// </summary>
        /// <param name="IsCOLA"></param>
        private void UserLogin_SuccessProcess(bool IsCOLA)
        {
            // Saving the marker and clearing the first-time flag makes the caller's finally block
            // take the timer path. Any exception is logged and rethrown, so the caller's catch
            // block also logs it and shows the buttons again.
            try
            {
                if (IsCOLA)
                {
                    //Save first time cola user identity in local plugin settings
                    DependencyService.Get<IAuthenticator>().SaveFirstTimeCOLALogin();
                    IsFirstColaLogin = false;
                }
                else
                {
                    //Save first time user login identity in local plugin settings
                    DependencyService.Get<IAuthenticator>().SaveFirstTimeInstall();
                    IsFirstNormalLogin = false;
                }

                //Register for Push notifications
                App.PushNotifiHandler.RegisterNotification(null);
                // Starts the profile request without waiting for it. Navigation or sign-out
                // happens later, in the continuation.
                GetLanguagePreference();

            }
            catch (Exception ex)
            {
                ExceptionModel exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "LoginViewModel:UserLogin_SuccessProcess",
                    ExceptionMessage = "Exception occured while login Success Process",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                //Send exceptions data to Azure service
                App.DataAnalyticsServiceHandle.SendErrors(ex, System.DateTime.Now);
                throw;

            }
        }

        /// <summary>
        /// Show No internet alert for IoS
        /// </summary>
        private void ShowNoInternetAlert()
        {
            // Uses the culture from App.LanguagePreference to pick the localized alert text.
            var culture = new CultureInfo(App.LanguagePreference);
            string text = LormeBex.Helper.ResourceData.AppData.ResourceManager.GetString("NoInternetConnection", culture);
            DependencyService.Get<CustomControl.IDialogService>().ShowMessage(text, GetResourceData.GetResourceValueFromAppData("Info"));
            LoginVisible = true;
            return;
        }


        /// <summary>
        /// Open the asset status page
        /// </summary>
        private async void OpenDashBoard()
        {
            try
            {
                // SetNavPageDictionary runs before the sites request and before the main page is
                // replaced.
                pageNameSetter = new PageNameSetter();
                pageNameSetter.SetNavPageDictionary();

                List<SiteStatusInfoModel> sites = await App.User.Sites.GetAllAsync();
                // Reset before the check, so the flag becomes true only when exactly one site is
                // returned and SitesHelper confirms it.
                App.IsSingleSiteAccount = false;
                //Check if user has only one site associated with him
                SiteDetails siteDetailsModel = null;
                if (sites != null && sites.Count == 1)
                {
                    LormeBex.Helper.Common.SitesHelper sitesHelper = new LormeBex.Helper.Common.SitesHelper();
                    App.IsSingleSiteAccount = sitesHelper.IsSingleSite(sites, out siteDetailsModel);
                }

                // The main page is replaced on the UI thread. App.CustomNavigation is repointed so
                // later navigation uses the new root page.
                Device.BeginInvokeOnMainThread(() =>
                {
                    LormeBex.Helper.CustomControl.CustomNavigationPage navigationPage = new LormeBex.Helper.CustomControl.CustomNavigationPage(new AssetStatus());
                    Application.Current.MainPage = navigationPage;
                    App.CustomNavigation = Application.Current.MainPage.Navigation;
                    LoginVisible = true;

                });

            }
            catch (Exception ex)
            {
                // Failures are only reported here. LoginVisible is not reset on this path.
                App.DataAnalyticsServiceHandle.SendErrors(ex, System.DateTime.Now);
            }

        }

        /// <summary>
        /// Call to get language preferernce
        /// </summary>
        private void GetLanguagePreference()
        {
            try
            {
                // The continuation runs after the profile request finishes, whatever its outcome.
                // Work that touches pages is sent to the main thread inside it.
                App.User.Profile.GetProfileAsync().ContinueWith(t =>
                {
                    // Faulted and cancelled requests are handled separately below, so t.Result is
                    // read only when the request succeeded.
                    if (t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                    {
                        // The profile's Language value, cast to int, indexes ProfileListArray
                        // directly. For example, a value of 2 selects ProfileListArray[2].
                        // SelectedIndex is that value's position in LangugaeArrayConvereter, or -1
                        // if it is not there.
                        App.LanguagePreference = Constants.ProfileListArray[(int)t.Result.Language];
                        LanguageSettings.SelectedIndex = Array.IndexOf(Constants.LangugaeArrayConvereter, (int)t.Result.Language);

                        int accountCount = t.Result.Accounts.Count();
                        App.Accounts = t.Result.Accounts;
                        //Save User Preferences
                        var database = new UserPreferenceDataBase();
                        // The first stored preferences row is updated in place with the new
                        // language.
                        UserPreferencesModel userPreferencesModel = App.UserPreferencesDatabase.Get().FirstOrDefault();
                        userPreferencesModel.LanguagePreference = App.LanguagePreference;
                        App.UserPreferencesDatabase.Update(userPreferencesModel);

                        // Only users with CirrusSensorAccess reach the dashboard. Anyone else has
                        // the buttons shown again, is marked as a failed COLA login and is signed
                        // out.
                        if (t.Result.SystemPermissions.Contains(SystemPermission.CirrusSensorAccess))
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // Sets the default culture for new threads before the dashboard
                                // opens, so pages created afterwards use the chosen language.
                                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(App.LanguagePreference);
                                OpenDashBoard();
                            });

                        }
                        else
                        {
                            LoginVisible = true;
                            App.IsColaUserLoginFailed = true;
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                App.signOut(Device.OS);
                            });

                        }
                    }
                    else
                    {
                        // The profile request faulted or was cancelled. The error is reported only
                        // when an exception exists, since a cancelled task has none, and the user
                        // is signed out.
                        LoginVisible = true;
                        if (t.Exception != null)
                        {
                            App.DataAnalyticsServiceHandle.SendErrors(t.Exception, System.DateTime.Now);
                        }
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            App.signOut(Device.OS);
                        });
                    }
                });



            }
            catch (Exception ex)
            {
                // This catch only sees exceptions thrown while the request is being started.
                // Errors inside the continuation do not reach it. The fallback uses the first
                // language entry and still opens the dashboard.
                App.LanguagePreference = Helper.Common.Constants.ProfileListArray[0];
                LanguageSettings.SelectedIndex = 0;
                OpenDashBoard();

                App.DataAnalyticsServiceHandle.SendErrors(ex, System.DateTime.Now);
            }
        }

        /// <summary>
        /// Writes only the access token, as a length-prefixed UTF-8 string through BinaryWriter.
        /// The returned bytes hold nothing else from the authentication result.
        /// </summary>
        public byte[] Serialize(AuthenticationResult credentials)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                //Here we take the manual serialization approach.
                var writer = new BinaryWriter((Stream)stream);

                try
                {

                    // A null AccessToken makes BinaryWriter throw ArgumentNullException. The catch
                    // block reports it and rethrows.
                    writer.Write(credentials.AccessToken);
                    return stream.ToArray();
                }
                catch (Exception ex)
                {
                    App.DataAnalyticsServiceHandle.SendErrors(ex, System.DateTime.Now);
                    throw;
                }

            }

        }

        #endregion

    }
}
