/*
 * Drives the detail page for one asset (genset, Arrow, PS0600 or master control): the constructor
 * builds a GenSetDataViewModel, makes it the binding context, binds the command buttons to its
 * flags and hooks up a network-reachability callback and messenger listener. Each time the page
 * appears it subscribes that callback and checks connectivity: it shows a connection error and
 * stops when offline, and otherwise refreshes if an error was showing, then opens the asset by id.
 * The callback is removed again when the page disappears. Taps on the section list push the
 * matching detail page, with Arrow assets getting their own sensor and exercise-scheduler pages.
 * The fault-reset flow asks for confirmation (a callback dialog on iOS, an awaited alert on
 * Android), shows a progress alert, fetches the asset's available commands and sends the third
 * one.
 */
using Torlalor.PowerCommand.MobileClient.Clients;
using Torlalor.PowerCommand.MobileClient.Models;
using LormeBex.CustomControl;
using LormeBex.Helper.Common;
using LormeBex.Helper.CustomControl;
using LormeBex.Helper.Enum;
using LormeBex.Helper.ResourceData;
using LormeBex.Model;
using LormeBex.Repository;
using LormeBex.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Threading.Tasks;
using System.Linq;

namespace LormeBex.Views
{
    public partial class GenSets : ContentPage, IMenuVisiblityHandler, IPageUtil
    {
        /// <summary>
        /// Set once in the constructor when the asset type is Arrow; it chooses the Arrow pages for
        /// the Data and ExerciseScheduler taps and is passed on to the events and nameplate pages.
        /// </summary>
        private bool IsArrowGlobal;
        private string _assetName;
        private Guid _assetId;
        private Guid _siteId;
        public bool isRowAlredayTapped;
        
        private GenSetDataViewModel genSetData;
        /// <summary>
        /// Assigned only inside DisplayfaultReset, so the confirm callbacks rely on that having run
        /// first; ShowFaultResetFailed uses a null-conditional call because a failure can come
        /// before the assignment.
        /// </summary>
        private IDialogService service;
        private SingleAssetDetails _assetDetails;
        public SiteDetails SiteDetailsData { get; set; }

        /// <summary>
        /// Built once in the constructor, then added to ReachabilityChanged on every appearing and
        /// removed on disappearing, so a hidden page stops reacting to network changes.
        /// </summary>
        private event Action<NetworkStatus> _handler;

        #region PublicProperites

        /// <summary>
        /// Static, so the value is shared by every GenSets instance; it is handed to
        /// NavigationMessageHandler when a menu action arrives.
        /// </summary>
        public static bool IsEntered { get; set; }

        public string AssetName

        {
            get { return _assetName; }
            set { _assetName = value; }
        }

        public Guid AssetId

        {
            get { return _assetId; }
            set { _assetId = value; }
        }

        public Guid SiteId

        {
            get { return _siteId; }
            set { _siteId = value; }
        }

        public SingleAssetDetails assetDetails
        {
            get { return _assetDetails; }
            set { _assetDetails = value; }
        }

        public string AndroidTitle { get; set; }
        #endregion

        #region UIConstructor

        /// <summary>
        /// assetDetails must not be null because its name, ids and site are read directly.
        /// InitializeComponent has to run first, since scroll, startButton and the other named
        /// controls come from the XAML and are touched below. Asset types outside the four switch
        /// cases send no page name.
        /// </summary>
        public GenSets(SingleAssetDetails assetDetails, AssetType assetType = AssetType.Genset, SiteDetails SiteDetailsData = null)
        {
            InitializeComponent();

            IsArrowGlobal = assetType == AssetType.Arrow;
            this.SiteDetailsData = SiteDetailsData;

            switch (assetType)
            {
                case AssetType.Arrow: App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_PAGE, ScreenParams.ARROW.ToString());
                    break;
                case AssetType.Genset: App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_PAGE, ScreenParams.GENSET.ToString());
                    break;
                case AssetType.PS0600: App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_PAGE, ScreenParams.PS0600.ToString());
                    break;
                case AssetType.MasterControl: App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_PAGE, ScreenParams.MASTERCONTROL.ToString());
                    break;

            }
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            AssetName = assetDetails.AssetName;
            AssetId = assetDetails.AssetId;
            this.assetDetails = assetDetails;
            SiteId = assetDetails.SiteID;
            // The view model becomes the BindingContext before the SetBinding calls, so the paths
            // such as "IsStartStopEnable" resolve against its properties.
            genSetData = new GenSetDataViewModel(assetDetails, PageIdentifier.GeneratorSet, assetType);
            BindingContext = genSetData;
            scroll.PageName = PageIdentifier.GeneratorSet;
            scroll.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            // The menu overlay starts hidden; RaiseEventAggregator and SetMenuVisiblity toggle it
            // later.
            scroll.IsVisible = false;
            AndroidTitle = string.Empty;

            startButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsStartStopEnable"));
            faultReset.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsFaultEnable"));
            startArrowButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsArrowStartStopEnable"));
            exerciseSchedular.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsArrowExcerciseBtnEnabled"));
            // All three sections start hidden until GetAssetData selects one of them.
            genSetData.IsNamePlateVisible = false;
            genSetData.IsNotificationVisible = false;
            genSetData.IsGenSetDataVisible = false;

            var checkFirstTimeCommandCoachMarkPageShow = App.PropertyModel.Get(PropertyEnum.IsCommandCoachMarkPageVisible);
            var dialogService = DependencyService.Get<IDialogService>();
            // The coach-mark popup opens only when the stored property flag is true.
            if (checkFirstTimeCommandCoachMarkPageShow.Value) { dialogService.ShowPopup(3); }

            // When reachability drops, the connection error is shown. When it returns, data is
            // refreshed only if the error on screen is the connection error, so an unrelated error
            // such as a failed fault reset stays visible.
            _handler = _handler = param =>
            {
                if (param.Equals(NetworkStatus.NotReachable))
                {
                    genSetData.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    genSetData.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    genSetData.IsErrorVisible = true;
                }
                else
                {
                    if (genSetData.ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")))
                    {
                        RefreshDataOnNetworkChange();
                    }
                }
            };

            // Receives every NotificationMessage; RaiseEventAggregator filters for "MenuPopup".
            Messenger.Default.Register<NotificationMessage>(this, RaiseEventAggregator);

            scroll.PageAction = StringMessageActionHandler;

        }

        /// <summary>
        /// Toggles the menu overlay for "MenuPopup" messages. If the overlay is visible, it is
        /// hidden whichever page is on top; if it is hidden, it is shown only when this page is the
        /// top of the navigation stack. With another page pushed above, a message while hidden
        /// changes nothing.
        /// </summary>
        private void RaiseEventAggregator(NotificationMessage notificationObject)
        {
            if ((notificationObject.Notification != "MenuPopup") || Navigation.NavigationStack.Count == 0)
            {
                return;
            }
            if (scroll.IsVisible)
            {
                scroll.IsVisible = false;
                return;
            }
            if (Navigation.NavigationStack.Last() != null && Navigation.NavigationStack.Last() == this)
            {
                scroll.IsVisible = true;
            }
            
        }
        #endregion
        #region ListView Click
        /// <summary>
        /// Clears the selection right away so the same row can be tapped again. Tags that match no
        /// case do nothing, and each case pushes a page only on iOS or Android, the same page on
        /// both.
        /// </summary>
        async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            ListView view = sender as ListView;
            var headerlist = view.SelectedItem as HeaderTemplate;
            view.SelectedItem = null;

                switch (headerlist.HeaderTag)
                {
                    case "Events":
                        if (Device.OS == TargetPlatform.iOS)
                        {
                            await Navigation.PushAsync(new GenSetEvents(assetDetails, IsArrowGlobal));
                        }
                        if (Device.OS == TargetPlatform.Android)
                        {
                            await Navigation.PushAsync(new GenSetEvents(assetDetails, IsArrowGlobal));
                        }
                        listview.SelectedItem = null;
                        break;
                    // Arrow assets open the site-sensor page with the SiteDetailsData given to the
                    // constructor, which defaults to null; other assets open GenSetDataViews with
                    // the view model's asset type.
                    case "Data":
                        if (IsArrowGlobal)
                        {
                            if (Device.OS == TargetPlatform.iOS)
                            {
                                await Navigation.PushAsync(new SingleSiteAssetsSensors(SiteDetailsData, IsArrowGlobal, AssetId));
                            }
                            else if (Device.OS == TargetPlatform.Android)
                            {
                                await Navigation.PushAsync(new SingleSiteAssetsSensors(SiteDetailsData, IsArrowGlobal, AssetId));
                            }
                        }
                        else
                        {
                            if (Device.OS == TargetPlatform.iOS)
                            {
                                await Navigation.PushAsync(new GenSetDataViews(assetDetails, genSetData.AssetTypeGlobal));
                            }
                            if (Device.OS == TargetPlatform.Android)
                            {
                                await Navigation.PushAsync(new GenSetDataViews(assetDetails,genSetData.AssetTypeGlobal));
                            }
                        }

                        listview.SelectedItem = null;

                        break;
                    case "Nameplate":
                        if (Device.OS == TargetPlatform.iOS)
                        {
                            await Navigation.PushAsync(new GenSetNamePlate(assetDetails, IsArrowGlobal));
                        }
                        if (Device.OS == TargetPlatform.Android)
                        {
                            await Navigation.PushAsync(new GenSetNamePlate(assetDetails, IsArrowGlobal));
                        }
                        listview.SelectedItem = null;
                        break;
                    // Arrow assets get ArrowExerciseScheduler and all others the standard
                    // ExerciseScheduler, both built from the same asset details.
                    case "ExerciseScheduler":

                        if (IsArrowGlobal)
                        {
                            if (Device.OS == TargetPlatform.iOS)
                            {
                                await Navigation.PushAsync(new ArrowExerciseScheduler(assetDetails));
                            }
                            else if (Device.OS == TargetPlatform.Android)
                            {
                                await Navigation.PushAsync(new ArrowExerciseScheduler(assetDetails));
                            }
                        }
                        else
                        {
                            if (Device.OS == TargetPlatform.iOS)
                            {
                                await Navigation.PushAsync(new ExerciseScheduler(assetDetails));
                            }
                            if (Device.OS == TargetPlatform.Android)
                            {
                                await Navigation.PushAsync(new ExerciseScheduler(assetDetails));
                            }
                        }
                        listview.SelectedItem = null;

                        break;
                            case "Maintenance":
                        if (Device.OS == TargetPlatform.iOS)
                        {
                            await Navigation.PushAsync(new Maintenance(assetDetails));
                        }
                        if (Device.OS == TargetPlatform.Android)
                        {
                            await Navigation.PushAsync(new Maintenance(assetDetails));
                        }
                        listview.SelectedItem = null;
                        break;
                }
            }
        /// <summary>
        /// Returning true consumes the back press, so hardware back is ignored while the header is
        /// loading.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return genSetData.IsHeaderBusy || base.OnBackButtonPressed();
        }
        #endregion
        #region RefreshGensetData
        /// <summary>
        /// Calls the base implementation directly and bypasses this page's override, so no
        /// reachability subscription, connectivity check or OpenAsset call happens.
        /// </summary>
        public void ForceOnAppearing()
        {
            base.OnAppearing();
        }

        protected override void  OnAppearing()
        {
            base.OnAppearing();

            // The subscription is repeated on each appearing and balanced by the removal in
            // OnDisappearing.
            if (_handler != null || genSetData.DeviceNetwork != null)
                genSetData.DeviceNetwork.ReachabilityChanged += _handler;


            // While offline it returns before OpenAsset, so no load is attempted until the page
            // appears again or the reachability callback refreshes it.
            if (genSetData.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                genSetData.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                genSetData.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                genSetData.IsErrorVisible = true;
                return;
            }
            else
            {
                // Back online with an error still showing, the header data is reloaded.
                if (genSetData.IsErrorVisible)
                {
                    RefreshDataOnNetworkChange();
                }
            }
            // The message name is built from the view model's type name, giving
            // "BindingContextChanged.GenSetDataViewModel", with this page as the sender.
            MessagingCenter.Send<Page>(this, "BindingContextChanged." + typeof(GenSetDataViewModel).Name);
            genSetData.OpenAsset(AssetId);

            var checkFirstTimeCommandCoachMarkPageShow = App.PropertyModel.Get(PropertyEnum.IsCommandCoachMarkPageVisible);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (genSetData.DeviceNetwork != null)
                genSetData.DeviceNetwork.ReachabilityChanged -= _handler;
        }

        /// <summary>
        /// Hides the error first and checks connectivity again; the header is reloaded only when
        /// online, otherwise the error is shown again.
        /// </summary>
        private async void RefreshDataOnNetworkChange()
        {
            genSetData.IsErrorVisible = false;
            if (!genSetData.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                await genSetData.GetHeaderGenset(genSetData.GensetDetails, false);
            }
            else
            {
                genSetData.IsErrorVisible = true;
            }
        }
        #endregion

        #region SegmentedControlChange
        /// <summary>
        /// After a match, exactly one of the three section flags is true and a page-name event is
        /// sent for that section; a value that matches none leaves the flags as they were.
        /// </summary>
        public void GetAssetData(object sender, EventArgs args)
        {
            if (sender == null)
                return;


            var segmentSender = sender as SegmentedControl;


            if (segmentSender.SelectedValue.Equals("Events"))
            {
                App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_EVENTS, ScreenParams.GENSET.ToString());
                genSetData.IsNamePlateVisible = false;
                genSetData.IsGenSetDataVisible = false;
                genSetData.IsNotificationVisible = true;

            }
            else if (segmentSender.SelectedValue.Equals("Nameplate"))
            {
                App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_NAMEPLATE, ScreenParams.GENSET.ToString());
                genSetData.IsNotificationVisible = false;
                genSetData.IsGenSetDataVisible = false;
                genSetData.IsNamePlateVisible = true;

            }
            else if (segmentSender.SelectedValue.Equals("Data"))
            {
                App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_DATA, ScreenParams.GENSET.ToString());
                genSetData.IsNamePlateVisible = false;
                genSetData.IsNotificationVisible = false;
                genSetData.IsGenSetDataVisible = true;
            }

        }
        #endregion

        #region Message Center Action Handler

        /// <summary>
        /// Hides the overlay before handing navigation to NavigationMessageHandler, passing the
        /// shared IsEntered flag and AndroidTitle, which the constructor sets to an empty string.
        /// </summary>
        private async void StringMessageActionHandler(ICustomMessage message)
        {
            scroll.IsVisible = false;
            NavigationMessageHandler nav = new NavigationMessageHandler();
            nav.StringMessageActionHandler(message, IsEntered, Navigation, AndroidTitle);
            return;

        }

        /// <summary>
        /// Any exception from the dialog or the send is caught and reported here, because an
        /// exception escaping an async void handler would not reach the caller.
        /// </summary>
        public async void OnFaultResetClicked(object sender, EventArgs args)
        {
            try
            {
                await DisplayfaultReset();
            }
            catch (Exception)
            {
                ShowFaultResetFailed();
            }
        }

        /// <summary>
        /// Closes any progress alert left open and replaces the page error with the generic error
        /// text.
        /// </summary>
        private void ShowFaultResetFailed()
        {
            service?.DismissAlert();
            genSetData.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
            genSetData.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
            genSetData.IsErrorVisible = true;
        }
            /// <summary>
            /// Builds its texts with the culture from App.LanguagePreference; the prompt is the
            /// localized text followed by the asset name and "?". On iOS the dialog reports through
            /// callbacks, so this Task finishes once the dialog is shown and the send happens later
            /// in OKFaultAction. On Android the answer is awaited here. On other platforms nothing
            /// is shown or sent.
            /// </summary>
            private async Task DisplayfaultReset()
            {
                service = DependencyService.Get<IDialogService>();
                string header = "";
                CultureInfo cultureInfo = new CultureInfo(App.LanguagePreference);
                string faultResetMessageText = AppData.ResourceManager.GetString("Send_Fault_Reset_Command", cultureInfo) + AssetName + "?";
                string successTxt = AppData.ResourceManager.GetString("Send", cultureInfo);
                string cancelTxt = AppData.ResourceManager.GetString("Cancel", cultureInfo);

                if (Device.OS == TargetPlatform.iOS)
                {
                    service.ShowConfirmDialog(faultResetMessageText, header, successTxt, cancelTxt, OKFaultAction, CancelFaultAction);
                }
                else if (Device.OS == TargetPlatform.Android)
                {
                    // DisplayAlert returns true for the accept button, which here is the Send
                    // text, so true means the user chose Send; only then is the alert shown and
                    // the command sent.
                    bool answer = await DisplayAlert(null, faultResetMessageText, successTxt, cancelTxt);
                    if (answer)
                    {
                        service = DependencyService.Get<IDialogService>();
                    // The progress alert opens before the send; ExecuteFaultReset or the caller's
                    // error path closes it.
                    service.Alert(GetResourceData.GetResourceValueFromAppData("Notification_Message4") + GetResourceData.GetResourceValueFromAppData("Notification_Message5") + AssetName, 800);
                        await ExecuteFaultReset(false);
                    }
                }
            }

        /// <summary>
        /// Runs as a dialog callback outside OnFaultResetClicked's try block, so it catches send
        /// failures itself and routes them to the same error display.
        /// </summary>
        private async void OKFaultAction()
        {
            service.Alert(GetResourceData.GetResourceValueFromAppData("Notification_Message4") + GetResourceData.GetResourceValueFromAppData("Notification_Message5") + AssetName, 800);
            // Passes false because ExecuteFaultReset sends only when its argument is false.
            try
            {
                await ExecuteFaultReset(false);
            }
            catch (Exception)
            {
                ShowFaultResetFailed();
            }
        }

        /// <summary>
        /// Cancelling only closes the dialog; no command is fetched or sent.
        /// </summary>
        private void CancelFaultAction()
        {
            service.DismissAlert();

        }
        /// <summary>
        /// Order matters: commands are fetched, the third is sent, the progress alert is closed and
        /// the analytics event is recorded. A true argument skips all of these.
        /// </summary>
        private async Task ExecuteFaultReset(bool answer)
        {
            if (!answer)
            {
                List<CommandModel> availableCommands = await App.User.Assets.GetAvailableCommandsAsync(AssetId);
                // Index 2 is the third available command; with fewer than three entries this
                // throws, and the caller closes the progress alert and shows the error, so
                // nothing is sent.
                await App.User.Assets.SendCommandAsync(AssetId, availableCommands[2]);
                if (service != null)
                {
                    // Closes the progress alert opened before the send; if either awaited call
                    // throws, the caller closes it.
                    service.DismissAlert();
                }

                // Recorded only after SendCommandAsync returns, so a failed send logs no event.
                App.DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_COMMAND_GENSET, EventActions.FAULT_RESET);
            }
        }
            /// <summary>
            /// Toggles the overlay whenever the navigation stack is non-empty; unlike
            /// RaiseEventAggregator it does not check that this page is on top.
            /// </summary>
            public void SetMenuVisiblity()
            {
                if (Navigation.NavigationStack.Count == 0)
                {
                    return;
                }
                scroll.IsVisible = !scroll.IsVisible; 
            }
        #endregion
    }
}
