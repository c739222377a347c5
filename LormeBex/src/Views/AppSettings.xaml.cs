/*
 * Code-behind for the settings page. It shows the user's e-mail, preferred account, unit family
 * and language, and links to the web portal, EULA and privacy policy. OnAppearing and
 * RefreshDataOnNetworkChange load the profile into AccountDetails, then fill the labels through
 * SetPrefferedAccount and GetUserNameAsync. Child pages get callbacks (ModifyPrefferedAccount,
 * ModifyUnitSet) so they can update this page's labels directly. A reachability handler is
 * attached in OnAppearing and detached in OnDisappearing; it shows a connection error while
 * offline and reloads once the connection returns.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using LormeBex.Helper.Common;
using LormeBex.Helper.CustomControl;
using LormeBex.Helper.Enum;
using LormeBex.Helper.ResourceData;
using LormeBex.Repository;
using LormeBex.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LormeBex.Views
{
    public partial class AppSettings : ContentPage, IMenuVisiblityHandler, IPageUtil
    {
        AppSettingsViewModel viewModel;

        /// <summary>
        /// Display labels matched by position to Constants.LanguageListArray, so the two arrays
        /// must keep the same order and length.
        /// </summary>
        private string[] languageArray = { "English", "Español", "Français", "Português", "zh-Hans", "български",
            "Hrvatski", "čeština", "dansk", "Nederlands", "Eestlane", "Suomalainen",
            "Deutsche", "Ελληνικά", "Magyar", "Gaeilge", "Italiano", "Latvietis", "lietuvis",
            "Malti", "Polskie", "Português PT", "Romeno", "Slovák", "Slovenščina", "Español ES",
            "svenska", "Türk" };

        /// <summary>
        /// Profile from the last successful GetProfileAsync call, or App.profileInfo after an
        /// account change; null until the first load completes.
        /// </summary>
        Torlalor.PowerCommand.MobileClient.Models.ProfileInfoModel AccountDetails;
        /// <summary>
        /// Reset to false by GetSettingsData and passed to NavigationMessageHandler when a menu
        /// action fires.
        /// </summary>
        public static bool IsEntered { get; set; }

        /// <summary>
        /// Built in the constructor so that the same delegate instance can be added and later
        /// removed from ReachabilityChanged.
        /// </summary>
        private event Action<NetworkStatus> _handler;

        public AppSettings()
        {
            InitializeComponent();
            App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SETTINGS, null);
            NavigationPage.SetBackButtonTitle(this, "");
            viewModel = new AppSettingsViewModel();
            BindingContext = viewModel;
            scroll.PageName = PageIdentifier.AppSettings;
            webPortalProfileUri.Text = GetWebUri();
            // Maps the stored language code to its display label through the shared index.
            // App.LanguagePreference must be an entry of Constants.LanguageListArray, otherwise
            // IndexOf returns -1 and the array access throws.
            languageSettingsButton.Text = languageArray[Array.IndexOf(Constants.LanguageListArray, App.LanguagePreference)];
            // Black at 60% opacity, used as the dimmed overlay behind the menu.
            scroll.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            stackEULA.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => OnEULAClicked())
            });
            stackTorlalorPolicy.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => OnTorlalorPolicyClicked())
            });
            // Receives each reachability change; offline shows the connection message, online
            // reloads the page.
            _handler = (NetworkStatus param) =>
            {
                if (param.Equals(NetworkStatus.NotReachable))
                {
                    viewModel.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    viewModel.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    viewModel.IsErrorVisible = true;
                }
                else
                {
                    // Reloads only when the visible error is the connection error, so a generic
                    // load error stays on screen until the next appearance. For example, the
                    // header "ConnectionHeader" text triggers a refresh, while "ErrorHeader" text
                    // does not.
                    if ((viewModel.ErrorHeader).Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")))
                        RefreshDataOnNetworkChange();
                }
            };
        }

        /// <summary>
        /// Picks the portal address from the API environment; any value outside Dev, QA and
        /// Production falls back to the production address.
        /// </summary>
        string GetWebUri()
        {
            switch (App.TargetEnv)
            {
                case Torlalor.PowerCommand.MobileClient.APIEnvironment.Dev:
                    return Constants.DevWebUrl;
                case Torlalor.PowerCommand.MobileClient.APIEnvironment.QA:
                    return Constants.QaWebUrl;
                case Torlalor.PowerCommand.MobileClient.APIEnvironment.Production:
                    return Constants.ProdWebUrl;
                default:
                    return Constants.ProdWebUrl;
            }
        }

        /// <summary>
        /// Shows the name of the selected account, or "Select" when none is chosen; it reads
        /// AccountDetails, so it must run after that field is set.
        /// </summary>
        async void SetPrefferedAccount()
        {
            try
            {
                if (AccountDetails.SelectedAccount.HasValue)
                {
                    var selectedAccountId = AccountDetails.SelectedAccount.Value;
                    // First throws when no account has the selected Id; that case lands in the
                    // catch below and shows the generic error banner.
                    var selectedAccount = AccountDetails.Accounts.First(item => item.Id == selectedAccountId).Name;
                    // Names longer than 15 characters after trimming, for example a 16-character
                    // name, get a taller label so the text has room to wrap.
                    if (!string.IsNullOrEmpty(selectedAccount) && selectedAccount.Trim().Length > 15)
                        prefferedaccount.HeightRequest = 60;
                    prefferedaccount.Text = selectedAccount;
                }
                else
                {
                    prefferedaccount.Text = "Select";
                }
            }
            catch (Exception)
            {
                viewModel.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                viewModel.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                viewModel.IsErrorVisible = true;
                ExceptionModel exceptionModel = new ExceptionModel
                {
                    ExceptionOrigin = "ActiveTransferSwitchViewModel:GetCommandAsync",
                    ExceptionMessage = "Exception Occured while fetching all available commands",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
            }
        }

        private async void preferredselection(object sender, EventArgs e)
        {
            await OpenPreferredAccPage();
        }

        private async void preferredTapped(object sender, EventArgs e)
        {
            await OpenPreferredAccPage();
        }

        /// <summary>
        /// Opens the account picker only once the label has text, that is, after
        /// SetPrefferedAccount has run. ModifyPrefferedAccount is passed as the picker's callback.
        /// Platforms other than Android and iOS do nothing.
        /// </summary>
        async Task OpenPreferredAccPage()
        {
            if (prefferedaccount.Text != null && prefferedaccount.Text != "")
            {
                if (Device.OS == TargetPlatform.Android)
                {
                    await Navigation.PushAsync(new PreferredAccount(AccountDetails, ModifyPrefferedAccount));
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    await Navigation.PushAsync(new PreferredAccount(AccountDetails, ModifyPrefferedAccount));
                }
            }
        }

        /// <summary>
        /// Picker callback. An empty name clears the label and rebuilds it from the current
        /// AccountDetails; a real name adopts App.profileInfo as the new profile and shows that
        /// name.
        /// </summary>
        void ModifyPrefferedAccount(string AccountName)
        {
            if (string.IsNullOrEmpty(AccountName))
            {
                prefferedaccount.Text = "";
                SetPrefferedAccount();
            }
            else
            {
                AccountDetails = App.profileInfo;
                prefferedaccount.Text = AccountName;
            }
        }

        /// <summary>
        /// Runs only the base OnAppearing, skipping this page's profile load and handler
        /// subscription.
        /// </summary>
        public void ForceOnAppearing() => base.OnAppearing();

        /// <summary>
        /// Order matters here: the menu action is wired first, then the reachability handler.
        /// Offline returns before any profile request. A previously visible error triggers a
        /// refresh, and the profile is fetched before the labels that depend on it are filled.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            GetSettingsData();
            if (_handler != null || viewModel.DeviceNetwork != null)
            {
                viewModel.DeviceNetwork.ReachabilityChanged += _handler;
            }
            if (viewModel.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                viewModel.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                viewModel.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                viewModel.IsErrorVisible = true;
                return;
            }
            if (viewModel.IsErrorVisible)
                RefreshDataOnNetworkChange();
            // The labels are only filled when a profile comes back; with null they keep their
            // previous text.
            AccountDetails = await App.User.Profile.GetProfileAsync();
            if (AccountDetails != null)
            {
                SetPrefferedAccount();
                await GetUserNameAsync();
            }
        }

        /// <summary>
        /// Clears the error banner and reloads the menu wiring and profile. If the device is still
        /// offline, the banner is shown again instead.
        /// </summary>
        async void RefreshDataOnNetworkChange()
        {
            viewModel.IsErrorVisible = false;
            if (!viewModel.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                GetSettingsData();
                AccountDetails = await App.User.Profile.GetProfileAsync();
                if (AccountDetails != null)
                {
                    SetPrefferedAccount();
                    await GetUserNameAsync();
                }
            }
            else
                viewModel.IsErrorVisible = true;
        }

        /// <summary>
        /// Sets the unit label from UseMetric, where null counts as imperial, and shows the profile
        /// e-mail, localized with App.LanguagePreference. Any failure shows the generic error and
        /// saves an ExceptionModel to the local exception store.
        /// </summary>
        async Task GetUserNameAsync()
        {
            try
            {
                if (AccountDetails.UseMetric != null)
                {
                    if (AccountDetails.UseMetric.Value)
                        unitFamilyButton.Text = AppData.ResourceManager.GetString("UnitOfMeasure_Metric", new CultureInfo(App.LanguagePreference));
                    else
                        unitFamilyButton.Text = AppData.ResourceManager.GetString("UnitOfMeasure_Imperial", new CultureInfo(App.LanguagePreference));
                }
                else
                    unitFamilyButton.Text = AppData.ResourceManager.GetString("UnitOfMeasure_Imperial", new CultureInfo(App.LanguagePreference));
                UserNamelbl.Text = AccountDetails.Email;
            }
            catch (Torlalor.PowerCommand.MobileClient.Models.WebApiProxyResponseException)
            {
                viewModel.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                viewModel.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                viewModel.IsErrorVisible = true;
                ExceptionModel exceptionModel = new ExceptionModel
                {
                    ExceptionOrigin = "ActiveTransferSwitchViewModel:GetCommandAsync",
                    ExceptionMessage = "Exception Occured while fetching all available commands",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
            }
            catch (Exception)
            {
                viewModel.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                viewModel.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                viewModel.IsErrorVisible = true;
                ExceptionModel exceptionModelNotification = new ExceptionModel
                {
                    ExceptionOrigin = "ActiveTransferSwitchViewModel:GetNewNotificationCount",
                    ExceptionMessage = "Exception occured while calling dependancy service regarding start/stop command Switch",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModelNotification);
            }
        }


        /// <summary>
        /// Resets IsEntered and routes the overlay menu's actions to StringMessageActionHandler;
        /// both OnAppearing and the network refresh call it.
        /// </summary>
        void GetSettingsData()
        {
            IsEntered = false;
            scroll.PageAction = StringMessageActionHandler;
        }

        /// <summary>
        /// Hides the menu overlay and detaches the handler added in OnAppearing, so repeated
        /// appearances never leave more than one subscription.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            scroll.IsVisible = false;
            if (viewModel.DeviceNetwork != null)
            {
                viewModel.DeviceNetwork.ReachabilityChanged -= _handler;
            }
        }


        /// <summary>
        /// Opens the unit picker with ModifyUnitSet as its callback, so a choice updates the label
        /// without reloading the profile.
        /// </summary>
        private async void GetUnitsOfMeasure(object sender, EventArgs e)
        {
            if (Device.OS == TargetPlatform.Android)
            {
                await Navigation.PushAsync(new UnitOfMeasure(ModifyUnitSet));
            }
            else if (Device.OS == TargetPlatform.iOS)
            {
                await Navigation.PushAsync(new UnitOfMeasure(ModifyUnitSet));
            }
        }

        /// <summary>
        /// true selects the metric label and false the imperial label, each in the current
        /// language.
        /// </summary>
        void ModifyUnitSet(bool obj)
        {
            if (obj)
            {
                unitFamilyButton.Text = AppData.ResourceManager.GetString("UnitOfMeasure_Metric", new CultureInfo(App.LanguagePreference));
            }
            else
            {
                unitFamilyButton.Text = AppData.ResourceManager.GetString("UnitOfMeasure_Imperial", new CultureInfo(App.LanguagePreference));
            }
        }

        public void OnEULAClicked()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                Navigation.PushAsync(new EndUserLicenseAgreement());
            }
            else if (Device.OS == TargetPlatform.iOS)
            {
                Navigation.PushAsync(new EndUserLicenseAgreement());
            }
        }

        public void OnTorlalorPolicyClicked()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                Navigation.PushAsync(new TorlalorPrivacyPolicy());
            }
            else if (Device.OS == TargetPlatform.iOS)
            {
                Navigation.PushAsync(new TorlalorPrivacyPolicy());
            }
        }

        /// <summary>
        /// Hides the overlay before delegating the chosen menu message to NavigationMessageHandler,
        /// together with IsEntered and this page's navigation stack.
        /// </summary>
        private async void StringMessageActionHandler(ICustomMessage message)
        {
            scroll.IsVisible = false;
            NavigationMessageHandler navHandler = new NavigationMessageHandler();
            navHandler.StringMessageActionHandler(message, IsEntered, this.Navigation, null);
        }

        /// <summary>
        /// Broadcasts the reload notification only when App.IsLanguageChanged is set; any exception
        /// from the send is swallowed.
        /// </summary>
        private void OnLanguageChanged(object sender, EventArgs e)
        {
            try
            {
                if (App.IsLanguageChanged)
                {
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(
                        new GalaSoft.MvvmLight.Messaging.NotificationMessage(App.ReLoad));
                }
            }

            catch (Exception)
            {
                //no need to handle any exception here
            }
        }

        /// <summary>
        /// Opens the environment-specific portal address with the system launcher; other platforms
        /// do nothing.
        /// </summary>
        async void ToTheWebPortal(object sender, EventArgs e)
        {
            if (Device.OS == TargetPlatform.Android)
            {
                await Launcher.OpenAsync(GetWebUri());
            }
            else if (Device.OS == TargetPlatform.iOS)
            {
                await Launcher.OpenAsync(GetWebUri());
            }
        }

        /// <summary>
        /// Sets the static SelectedIndex before the language page is created, so that page can
        /// start with the current language selected.
        /// </summary>
        private async void languageSettingsButton_Clicked(object sender, EventArgs e)
        {
            LanguageSettings.SelectedIndex = Array.IndexOf(Constants.LanguageListArray, App.LanguagePreference);
            if (Device.OS == TargetPlatform.Android)
            {
                await Navigation.PushAsync(new LanguageSettings());
            }
            else if (Device.OS == TargetPlatform.iOS)
            {
                await Navigation.PushAsync(new LanguageSettings());
            }
        }

        /// <summary>
        /// Toggles the overlay menu, refreshing its content first; with an empty navigation stack
        /// the menu is left unchanged.
        /// </summary>
        public void SetMenuVisiblity()
        {
            if (Navigation.NavigationStack.Count == 0)
                return;
            scroll.RefreshMenuContent();
            scroll.IsVisible = !scroll.IsVisible;
        }
    }
}
