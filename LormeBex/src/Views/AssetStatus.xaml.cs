/*
 * Drives a dashboard page that shows asset status across sites. The constructor wires the view
 * model, the language-selection gate, the menu pop-up and app-wide callbacks; OnAppearing then
 * decides whether to load data. Loading runs through getCount, which asks the view model for
 * totals (multi-site accounts only), starts the card-data load and then clears AppearingFlag so
 * later appearances skip it. Loss of network shows a connection error through the view model, and
 * both the reachability handler and App.RefreshDashboard lead back to RefreshDataOnNetworkChange,
 * which reloads. Taps on headers, site rows and the segmented control navigate or switch views.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Threading;
using LormeBex.Model;
using LormeBex.Helper.Common;
using System.Globalization;
using LormeBex.Repository;
using GalaSoft.MvvmLight.Messaging;
using LormeBex.Helper.CustomControl;
using Xamarin.Forms;
using LormeBex.Helper.Enum;
using LormeBex.Helper.ResourceData;
using Xamarin.Forms.Xaml;
using LormeBex.CustomControl;

namespace LormeBex.Views
{
    /// <summary>
    /// AssetstatusPage: Used to Show the Assets Status along with Site Details.
    /// </summary>
    public partial class AssetStatus : ContentPage, IMenuVisiblityHandler, IPageUtil
    {
        PageNameSetter pageNameSetter;
        AssetStatusViewModel data;
        /// <summary>
        /// Holds MaskDisplay as an Action&lt;bool&gt; so the mask toggle can be handed around as a
        /// callback.
        /// </summary>
        private Action<bool> MaskDisplayAction;
        //To indicate if its a first time log in
        bool IsFirstTimeLogIn = true;
        public AssetStatus()
        {
            InitializeComponent();

            //Send screen name to Analytics
            App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_DASHBOARD_ALLSITES, null);

            //Action to handle Masking Display
            MaskDisplayAction = new Action<bool>(MaskDisplay);
            MaskDisplay(false);

            // Gives pages pushed on top of this one an empty back-button title.
            NavigationPage.SetBackButtonTitle(this, "");

            //Refresh data on pressing retry or on coming back to online from offline
            App.RefreshDashboard = new Action(RefreshDataOnNetworkChange);

            //Set the AppearingFlag as reset os GetCount in Appearing method is not called 
            if (App.IsPreferredAccountChanged)
            {
                App.IsPreferredAccountChanged = false;
            }

            //Configure the UnRegister Action in the App to be triggered
            App.delegatedAssetUnReg = new Action(UnRegister);

            UserPreferenceDataBase prefUserPrefence = new UserPreferenceDataBase();
            UserPreferencesModel languagSelectData = App.UserPreferencesDatabase.Get().FirstOrDefault();
            // The language flag that counts depends on the auth type: IsColaLanguageSet for COLA
            // logins, IsNormalLanguageSet for B2C. If the matching flag is set, the language panel
            // is hidden and this is not treated as a first login.
            if ((App.AuthTypeGlobal == AuthType.COLA && languagSelectData.IsColaLanguageSet) ||
             (App.AuthTypeGlobal == AuthType.B2C && languagSelectData.IsNormalLanguageSet))
            {
                languageSettingView.IsVisible = false;
                IsFirstTimeLogIn = false;
            }

            // On Android the page title is blanked; other platforms keep whatever title the markup
            // sets.
            if (Device.OS == TargetPlatform.Android)
            {
                Title = string.Empty;
            }
            NavigationPage.SetHasNavigationBar(this, true);

            // The view model receives MaskDisplay so it can show or hide the mask itself.
            data = new AssetStatusViewModel(MaskDisplay);// will call the view model constructor.

            // scroll is the menu pop-up. It starts hidden over a black backdrop at 60% opacity,
            // and SetMenuVisiblity toggles it.
            scroll.PageName = PageIdentifier.AssetStatus;
            scroll.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            scroll.IsVisible = false;
            BindingContext = data; // assingning the data to binding content of the view
            data.DeviceNetwork.ReachabilityChanged += _handler;


            // Stored in the event field and subscribed to DeviceNetwork in OnAppearing, then
            // removed in OnDisappearing. When the network becomes unreachable it shows the
            // connection error. When the network returns it reloads only if the visible error is
            // the connection one, so other errors stay on screen.
            _handler = (param) =>
            {
                if (param.Equals(NetworkStatus.NotReachable))
                {
                    data.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    data.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    data.IsErrorVisible = true;
                }
                else
                {
                    //If Header is Connection then after getting connection call api 
                    if (data.ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")))
                    {
                        RefreshDataOnNetworkChange();
                    }
                }
            };

            // On a first login the messenger registration and the menu action are deferred:
            // App.LanguagePopUpMethod calls HideLanguageSelection, which does the same
            // registration once the language panel is dismissed.
            if (!IsFirstTimeLogIn)
            {
                // To Register the message to set Site Visibility from AllSites
                Messenger.Default.Register<SiteVisibilityMessage>(this, (siteSegment) =>
                {
                    SetSiteVisibility(siteSegment);
                });
                scroll.PageAction = StringMessageActionHandler;
            }
            else
            {
                App.LanguagePopUpMethod = HideLanguageSelection;
            }

        }

        /// <summary>
        /// Disply Mask On Content Page
        /// </summary>
        /// <param name="isVisible"></param>
        private async void MaskDisplay(bool isVisible)
        {
            // The control updates are marshalled to the main thread. Any exception raised while
            // setting the mask is caught and ignored, so a failed update leaves the mask as it
            // was.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    displayMask.IsVisible = isVisible;
                    // Copies the view model's current mask content each time, so the mask shows
                    // whatever DiskMaskData holds at the moment the update runs.
                    this.displayMask.DisplayMaskData = data.DiskMaskData;
                }
                catch (Exception)
                {
                    // failed to update on Main Thread
                }

            });
        }

        /// <summary>
        /// Event is called to Hide Language Selecton Content
        /// </summary>
        private void HideLanguageSelection()
        {
            // Runs on the first login after a language is chosen. Clearing IsFirstTimeLogIn is
            // what lets SetMenuVisiblity open the menu from now on.
            languageSettingView.IsVisible = false;//Hide Language Selection page
            IsFirstTimeLogIn = false;
            // To Register the message to set Site Visibility from AllSites
            Messenger.Default.Register<SiteVisibilityMessage>(this, (siteSegment) =>
            {
                SetSiteVisibility(siteSegment);
            });
            scroll.PageAction = StringMessageActionHandler;
        }
        /// <summary>
        /// Modify Pred Account If Login Is B2C
        /// </summary>
        /// <param name="AccountName"></param>
        private void ModifyPrefferedAccount(string AccountName)
        {
        }

        /// <summary>
        /// Callback for the confirm dialog in OnAppearing. It pushes the PreferredAccount page with
        /// the current profile; on platforms other than Android and iOS nothing is pushed.
        /// </summary>
        private async void confirmOK()
        {

            if (Device.OS == TargetPlatform.Android)
            {
                await Navigation.PushAsync(new PreferredAccount(App.profileInfo, ModifyPrefferedAccount));
            }
            else if (Device.OS == TargetPlatform.iOS)
            {
                await Navigation.PushAsync(new PreferredAccount(App.profileInfo, ModifyPrefferedAccount));
            }
        }

        private void confirmCancel()
        {

        }
        /// <summary>
        /// Calls only the base ContentPage.OnAppearing, not this class's override, so no account
        /// check or data load happens here.
        /// </summary>
        public void ForceOnAppearing()
        {
            base.OnAppearing();
        }
        /// <summary>
        /// Order matters here: the preferred-account check comes first and returns early, so the
        /// reachability handler is not subscribed and nothing loads until an account exists.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            App.IsLoggedOff = false;
            //Check Preferred Account.If not found redirect to PreferredAccount Page
            if (!await data.ValidatePreferredAccount())
            {
                DependencyService.Get<IDialogService>().ShowConfirmDialog(GetResourceData.GetResourceValueFromAppData("No_Preferred_Selected"), GetResourceData.GetResourceValueFromAppData("Confirmation"), GetResourceData.GetResourceValueFromAppData("OK"), confirmOK);
                return;
            }

            // Subscribes the reachability handler while the page is visible; OnDisappearing
            // removes it again.
            if (_handler != null || data.DeviceNetwork != null)
            {
                data.DeviceNetwork.ReachabilityChanged += _handler;
            }

            //getCount is called only when there is no Exception displayed.If Exception is displayed then on its dismissal GetCount is called
            if (!data.IsErrorVisible)
            {
                // When offline, the connection error is shown and AppearingFlag is cleared before
                // returning, so the load is left to the reachability handler or
                // App.RefreshDashboard rather than a later appearance.
                if (data.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    data.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    data.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    data.IsErrorVisible = true;
                    AppearingFlag = false;
                    return;
                }
                else
                {
                    // AppearingFlag starts true and getCount clears it in its finally block. So
                    // the first online appearance loads data, and later appearances skip this
                    // call.
                    if (AppearingFlag)
                    {
                        await getCount();
                    }
                }
            }
            // If an error is showing at this point, whether it was left from earlier or set during
            // loading, a full refresh is attempted.
            if (data.IsErrorVisible)
            {
                RefreshDataOnNetworkChange();
            }
        }

        //This is called From OnAppearing,RefreshDashboard
        private async void RefreshDataOnNetworkChange()
        {
            // The error is cleared first and set again only if the device is still unreachable; in
            // that case the error header and text keep their previous values.
            data.IsErrorVisible = false;
            if (!data.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                SitesHelper siteHelper = new SitesHelper();
                //Check is there single site,if is it single site or not
                App.IsSingleSiteAccount = await siteHelper.IsSingleSite();

                //Send screen name to Analytics
                if (App.IsSingleSiteAccount)
                {
                    App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_DASHBOARD_ALLSITES, null);
                }
                else
                {
                    App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_DASHBOARD_SITEDETAILS, null);
                }
                // Unlike OnAppearing, this path reloads whatever the value of AppearingFlag.
                await getCount();
            }
            else
            {
                data.IsErrorVisible = true;
            }
        }
        //This is called From OnAppearing,RefreshDataOnNetworkChange

        private async Task getCount()
        {

            // Any exception from loading is swallowed, and the finally block still clears
            // AppearingFlag, so a failed first load is not retried by OnAppearing.
            try
            {
                //Show Loading Data
                data.UpdateTime = AssetsData.ResourceManager.GetString("LoadingData", new CultureInfo(App.LanguagePreference));
                // Single-site accounts skip the total-count request; only the card data is loaded
                // for them.
                if (!App.IsSingleSiteAccount)
                {
                    //If is not Single Site then get the total count 
                    await data.GetCount();
                }

                //Get Card View Data
                data.CardViews = new NotifyTaskCompletion<ObservableCollection<SiteDetails>>(data.LoadCardViewData(false));

            }
            catch (Exception)
            {

            }
            finally
            {
                AppearingFlag = false;
            }


        }

        /// <summary>
        /// Handles taps on the status header list. Each known HeaderTag opens SiteStatusDetailsPage
        /// for that status, but only when the header's count is not null and the matching counter
        /// is above zero; the Faults row checks ShutdownCount.
        /// </summary>
        private async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {

            try
            {
                // If the sender is not a ListView or the item is not a HeaderTemplate, the casts
                // yield null and the resulting exception is logged by the catch block.
                ListView lv = sender as ListView;
                HeaderTemplate selectedItem = lv.SelectedItem as HeaderTemplate;
                // Clearing the selection right away removes the row highlight.
                lv.SelectedItem = null;
                switch (selectedItem.HeaderTag)
                {
                    case "Faults":
                        if (this.data.FaultHeaderTemplate.NoTaskHeaderNotificationCount != null && this.data.ShutdownCount > 0)
                        {
                            if (Device.OS == TargetPlatform.Android)
                            {
                                await this.Navigation.PushAsync(new SiteStatusDetailsPage(PageIdentifier.FaultsPage));

                            }
                            else if (Device.OS == TargetPlatform.iOS)
                            {
                                await this.Navigation.PushAsync(new SiteStatusDetailsPage(PageIdentifier.FaultsPage));

                            }
                        }
                        break;
                    case "Warnings":
                        if (this.data.WarningHeaderTemplate.NoTaskHeaderNotificationCount != null && this.data.WarningCount > 0)
                        {
                            if (Device.OS == TargetPlatform.Android)
                            {
                                await this.Navigation.PushAsync(new SiteStatusDetailsPage(PageIdentifier.WarningPage));

                            }
                            else if (Device.OS == TargetPlatform.iOS)
                            {
                                await this.Navigation.PushAsync(new SiteStatusDetailsPage(PageIdentifier.WarningPage));

                            }
                        }
                        break;
                    case "No Faults":
                        if (this.data.NofaultHeaderTemplate.NoTaskHeaderNotificationCount != null && this.data.NofaultCount > 0)
                        {
                            if (Device.OS == TargetPlatform.Android)
                            {
                                await this.Navigation.PushAsync(new SiteStatusDetailsPage(PageIdentifier.NoFaultsPage));

                            }
                            else if (Device.OS == TargetPlatform.iOS)
                            {
                                await this.Navigation.PushAsync(new SiteStatusDetailsPage(PageIdentifier.NoFaultsPage));

                            }
                        }
                        break;
                    case "Offline":
                        if (this.data.OfflineHeaderTemplate.NoTaskHeaderNotificationCount != null && this.data.OfflineCount > 0)
                        {
                            if (Device.OS == TargetPlatform.Android)
                            {
                                await this.Navigation.PushAsync(new SiteStatusDetailsPage(PageIdentifier.OfflinePage));
                            }
                            else if (Device.OS == TargetPlatform.iOS)
                            {
                                await this.Navigation.PushAsync(new SiteStatusDetailsPage(PageIdentifier.OfflinePage));

                            }
                        }

                        break;
                    // Tags that match none of the four literal strings are ignored.
                    default:
                        return;
                }
            }
            catch (Exception)
            {
                // Failures are not shown to the user; they are saved to the exception database
                // with their origin and a local timestamp.
                ExceptionModel exceptionModel = new ExceptionModel
                {
                    ExceptionOrigin = @"AssetStatus.xaml.cs:OnItemTapped",
                    ExceptionMessage = @"Exception occured in Navigation to Warning,Nofault or Faults page",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
            }


        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (data.DeviceNetwork != null)
            {
                // Removes the reachability handler so network changes are not handled while the
                // page is hidden.
                data.DeviceNetwork.ReachabilityChanged -= _handler;
            }
            Messenger.Default.Unregister<SiteVisibilityMessage>(this, (siteSegment) =>
            {
                SetSiteVisibility(siteSegment);
            });
        }

        /// <summary>
        /// To set Site Visibility
        /// </summary>
        /// <param name="segmentInfo">Contains Segment item send from MapView page</param>
        private void SetSiteVisibility(SiteVisibilityMessage segmentInfo)
        {
            // To set Segment Information from Dashboard 
            if (string.IsNullOrEmpty(segmentInfo.SegmentName))
            {
                // A null or empty segment name means no segment change, so the control is left
                // untouched.
                return;
            }
            // Selects the segment locally, then rebroadcasts the name as a SegmentChangeMessage so
            // other listeners can follow the same selection.
            SegControl.SelectedValue = segmentInfo.SegmentName;
            Messenger.Default.Send(new SegmentChangeMessage(segmentInfo.SegmentName));


        }

        /// <summary>
        /// Gets invoked when ListView is tapped & pushes a new page
        /// </summary>
        /// <param name="sender">Event Sender</param>
        /// <param name="e">Event Arguments</param>
        private async void OnListTapped(object sender, EventArgs e)
        {
            // Reads the item from listview.SelectedItem rather than from the sender, and does
            // nothing when there is no selection.
            if ((sender != null) && (listview.SelectedItem != null))
            {
                SiteDetails data = listview.SelectedItem as SiteDetails;
                if (Device.OS == TargetPlatform.Android)
                {
                    await Navigation.PushAsync(new SingleSiteAssets(data));
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    await Navigation.PushAsync(new SingleSiteAssets(data));
                }
                // The selection is cleared only after the push completes.
                listview.SelectedItem = null;
            }
        }

        private void OnButtonpress(object sender, EventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            // For single-site accounts the segment value is ignored: the stack view is always
            // shown and the header hidden, and the All Sites screen tag is sent.
            if (App.IsSingleSiteAccount)
            {
                App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_DASHBOARD_ALLSITES, null);
                this.data.IsStackVisible = true;
                this.data.IsHeaderVisible = false;
            }
            else
            {
                SegmentedControl siteView = sender as SegmentedControl;
                // Matches literal English segment values. "Site Status" shows the header view and
                // "All Sites" shows the stack view; any other value changes nothing.
                if (siteView.SelectedValue.Equals("Site Status"))
                {
                    //Send screen name to Analytics
                    App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_DASHBOARD_SITEDETAILS, null);
                    this.data.IsStackVisible = false;
                    this.data.IsHeaderVisible = true;
                }
                else if (siteView.SelectedValue.Equals("All Sites"))
                {
                    //Send screen name to Analytics
                    App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_DASHBOARD_ALLSITES, null);
                    this.data.IsStackVisible = true;
                    this.data.IsHeaderVisible = false;
                }
            }
        }
        void HideMenu(Object sender, EventArgs e)
        {
            scroll.IsVisible = false;
        }
        void OnColorChange(object sender, EventArgs e)
        {

        }

        #region IMenuVisiblityHandler implementation

        //IMenuVisiblityHandler implementation
        private async void StringMessageActionHandler(ICustomMessage message)
        {
            // Hide Action pop up
            scroll.IsVisible = false;
            // Hides the menu, then passes the message on to NavigationMessageHandler together with
            // the static IsEntered flag, this page's Navigation and AndroidTitle.
            NavigationMessageHandler messageHandlerObj = new NavigationMessageHandler();
            messageHandlerObj.StringMessageActionHandler(message, IsEntered, Navigation, AndroidTitle);
        }

        /// <summary>
        /// Assigned to App.delegatedAssetUnReg in the constructor; its body is empty.
        /// </summary>
        public void UnRegister()
        {
        }

        #endregion

        #region IMenuVisiblityHandler implementation


        /// <summary>
        /// If the Menu action pop up not else set the visiblity false.
        /// </summary>
        public void SetMenuVisiblity()
        {
            // The menu does not open when the navigation stack is empty, while the first-login
            // language panel is up, or while the mask is showing. Otherwise each call flips its
            // visibility.
            if (Navigation.NavigationStack.Count == 0 || IsFirstTimeLogIn || displayMask.IsVisible)
            {
                return;
            }

            //Refresh the Data Content to avoid extra content from previous page
            scroll.RefreshMenuContent();
            scroll.IsVisible = !scroll.IsVisible;
        }

        #endregion
        #region IPageUtil implementation
        /// <summary>
        /// Static, so the value is shared by every AssetStatus instance; it is only read here, when
        /// passed to NavigationMessageHandler.
        /// </summary>
        public static bool IsEntered { get; set; }

        private bool _appearingFlag = true;

        public bool AppearingFlag
        {
            get { return _appearingFlag; }
            set { _appearingFlag = value; }
        }
        /// <summary>
        /// An event field used as storage for the reachability lambda, which is assigned in the
        /// constructor and added to and removed from DeviceNetwork.ReachabilityChanged.
        /// </summary>
        event Action<Helper.Enum.NetworkStatus> _handler;
        /// <summary>
        /// Passed to NavigationMessageHandler along with menu actions.
        /// </summary>
        public string AndroidTitle { get; set; }
        #endregion
    }
}
