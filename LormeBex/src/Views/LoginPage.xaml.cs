/*
 * Login page that binds to the shared LoginViewModel and reports analytics. On the first
 * construction after launch it also sends the time the app took to load. The constructor builds a
 * reachability handler that announces when the connection comes back; OnAppearing subscribes it to
 * INetwork.ReachabilityChanged and OnDisappearing removes it. On appearing, an offline device gets
 * a no-connection alert, and on Android the page stops there. Otherwise the welcome popup is shown
 * if the property model enables it and the flag App.IsCoachMarkVisibleOnSignOut is not yet set.
 */
using LormeBex.Helper.Common;
using LormeBex.Helper.CustomControl;
using LormeBex.Helper.DependencyInterface;
using LormeBex.Helper.Enum;
using LormeBex.Helper.ResourceData;
using LormeBex.Repository;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace LormeBex.Views
{
    public partial class LoginPage : ContentPage
    {
        #region Properties
        /// <summary>
        /// Holds the handler delegate so the same instance can be added to and removed from
        /// ReachabilityChanged.
        /// </summary>
        private event Action<NetworkStatus> _handler;
        INetwork network;
        /// <summary>
        /// Public constructor
        /// </summary>
        public LoginPage()
        {
            InitializeComponent();
            // App.IsAppJustOpen is cleared here, so the load timing is reported once per launch.
            if (App.IsAppJustOpen)
            {
                App.IsAppJustOpen = false;
                App.TimeStop = DateTime.Now.Ticks;
                // Ticks are 100-nanosecond units; for example, a difference of 25,000,000 ticks is
                // 2.5 seconds, which the cast truncates to 2.
                long elapsedTime = (long)(new TimeSpan(App.TimeStop - App.TimeStart).TotalSeconds);
                App.DataAnalyticsServiceHandle.SendTimings(EventTags.EVENT_OPEN_APP, elapsedTime, TimingVariable.UI_LOAD, TimingLabel.LOGIN_PAGE_VISIBLE);
            }
            App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_LOGIN);
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "");
            NavigationPage.SetHasNavigationBar(this, true);
            // Clearing first makes the next assignment a real change even when the locator returns
            // the same instance.
            BindingContext = null;
            BindingContext = App.Locator.LoginViewModel;
            this._handler = delegate (NetworkStatus param)
            {
                // Losing the connection is ignored here, and only a regained connection produces a
                // message.
                if (param.Equals(NetworkStatus.NotReachable))
                {
                    return;
                }

                if (Xamarin.Forms.Device.OS == TargetPlatform.iOS)
                {
                    Xamarin.Forms.DependencyService.Get<LormeBex.CustomControl.IDialogService>().Alert(GetResourceData.GetResourceValueFromAppData("Connection_Available"), 200);
                }
                else if (Xamarin.Forms.Device.OS == TargetPlatform.Android)
                {
                    var connectMsg = GetResourceData.GetResourceValueFromAppData("NoInternetConnection");
                    Xamarin.Forms.DependencyService.Get<LormeBex.CustomControl.IDialogService>().ShowMessage(GetResourceData.GetResourceValueFromAppData("Connection_Available"), GetResourceData.GetResourceValueFromAppData("Info"));
                }
            };

            network = DependencyService.Get<INetwork>();
        }
        #endregion
        #region Protected Functions
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (_handler != null)
            {
                network.ReachabilityChanged += _handler;
            }

            // The Android branch reads the text through AppData.ResourceManager with a culture
            // built from App.LanguagePreference. Its return skips the welcome popup, while the iOS
            // branch goes on to it.
            if (network.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                if (Xamarin.Forms.Device.OS == TargetPlatform.iOS)
                {
                    Xamarin.Forms.DependencyService.Get<LormeBex.CustomControl.IDialogService>().Alert(GetResourceData.GetResourceValueFromAppData("NoInternetConnection"), 200);
                }
                else if (Xamarin.Forms.Device.OS == TargetPlatform.Android)
                {
                    CultureInfo ci = new CultureInfo(App.LanguagePreference);
                    string alertMessage = AppData.ResourceManager.GetString("NoInternetConnection", ci);
                    Xamarin.Forms.DependencyService.Get<LormeBex.CustomControl.IDialogService>().ShowMessage(alertMessage, GetResourceData.GetResourceValueFromAppData("Info"));
                    return;
                }
            }

            // The flag is set right after the popup is shown, so the popup appears at most once
            // until the flag is cleared.
            if (!App.IsCoachMarkVisibleOnSignOut)
            {
                if (App.PropertyModel.Get(PropertyEnum.IsWelcomePageVisible).Value)
                {
                    Xamarin.Forms.DependencyService.Get<LormeBex.CustomControl.IDialogService>().ShowPopup((int)PopupType.WelcomeView);
                    App.IsCoachMarkVisibleOnSignOut = true;
                }
            }
        }

        /// <summary>
        /// Unlike OnAppearing, this handler shows the "No_Network" alert on every platform and
        /// always returns early when offline.
        /// </summary>
        private void LoginPageOnAppearing(object sender, EventArgs e)
        {
            if (_handler != null)
            {
                network.ReachabilityChanged += _handler;
            }

            if (network.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                Xamarin.Forms.DependencyService.Get<LormeBex.CustomControl.IDialogService>().Alert(GetResourceData.GetResourceValueFromAppData("No_Network"), 200);
                return;
            }

            if (!App.IsCoachMarkVisibleOnSignOut)
            {
                if (App.PropertyModel.Get(PropertyEnum.IsWelcomePageVisible).Value)
                {
                    Xamarin.Forms.DependencyService.Get<LormeBex.CustomControl.IDialogService>().ShowPopup((int)PopupType.WelcomeView);
                    App.IsCoachMarkVisibleOnSignOut = true;
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Each disappearance removes one subscription, matching the one added on appearing.
            network.ReachabilityChanged -= _handler;
        }
        #endregion
    }
}
