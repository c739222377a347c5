/*
 * Code-behind for the transfer-switch asset page: it builds an ActiveTransferSwitchViewModel from
 * the passed asset details, binds the page to it, and switches between its events, nameplate and
 * data sections. OnAppearing subscribes a network-reachability handler and OnDisappearing removes
 * it. The handler shows a connection error while offline and reloads data once the connection
 * returns. Tapping a row opens a detail page for that section. The fault-reset button asks for
 * confirmation with a platform-specific dialog, then looks up and sends the asset's fault-reset
 * command.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LormeBex.CustomControl;
using LormeBex.Helper.CustomControl;
using LormeBex.Helper.Enum;
using LormeBex.Helper.Common;
using LormeBex.Model;
using LormeBex.Repository;
using LormeBex.ViewModel;
using Xamarin.Forms;
using Torlalor.PowerCommand.MobileClient.Models;

namespace LormeBex.Views
{
    /// <summary>
    /// ActiveTransferSwitch Page
    /// </summary>
    public partial class ActiveTransferSwitch : ContentPage, IMenuVisiblityHandler, IPageUtil
    {

        #region Internal Member
        
        public bool isRowAlredayTapped = false;

        /// <summary>
        /// Transfer Switch ViewModel
        /// </summary>
        ActiveTransferSwitchViewModel transferSwitchData;

        /// <summary>
        /// count for Acknowledged events
        /// </summary>
        public int AckCount { get; set; }

        /// <summary>
        /// count for new events
        /// </summary>
        public int NewCount { get; set; }

        #region field
        private Guid _assetId;

        private Guid _siteId;

        private string _assetName;
        #endregion
        /// <summary>
        /// Assigned only in DisplayfaultReset; the constructor uses a local of the same name. The
        /// OK and Cancel callbacks and the finally block of ExecuteFaultReset read this field, so
        /// it is only set once a fault-reset confirmation has been shown.
        /// </summary>
        private IDialogService service;

        /// <summary>
        /// Handler for network reachability changes
        /// </summary>
        private event Action<LormeBex.Helper.Enum.NetworkStatus> _handler;
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the asset id.
        /// </summary>
        /// <value>The asset id.</value>
        public Guid AssetId
        {
            get
            {
                return _assetId;
            }
            set
            {
                _assetId = value;
            }
        }

        /// <summary>
        /// Gets or sets the site identifier.
        /// </summary>
        /// <value>The site identifier.</value>
        public Guid SiteId
        {
            get
            {
                return _siteId;
            }
            set
            {
                _siteId = value;
            }
        }

        public string AssetName
        {
            get
            {
                return _assetName;
            }
            set
            {
                _assetName = value;
            }
        }

        /// <summary>
        /// Starts as an empty string and is passed on to the navigation handler when a menu action
        /// runs.
        /// </summary>
        public string AndroidTitle { get; set; }

        public SingleAssetDetails SingleAssetDetailsData { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// ActiveTransferSwitch Constructor
        /// </summary>
        /// <param name="assetDetails"></param>
        public ActiveTransferSwitch(SingleAssetDetails assetDetails)
        {
            // The ids, name and full details are copied from the argument before anything else
            // runs. The view model, the fault-reset prompt and the detail pages all read them
            // later.
            this.SiteId = assetDetails.SiteID;
            this.AssetId = assetDetails.AssetId;
            this.AssetName = assetDetails.AssetName;
            this.SingleAssetDetailsData = assetDetails;
            AndroidTitle = string.Empty;

            ////Step1: If user is visiting hub page for first time then navigate to command center coach mark page
            var res = App.PropertyModel.Get(PropertyEnum.IsCommandCoachMarkPageVisible);
            var service = DependencyService.Get<IDialogService>();
            // The coach-mark popup is shown only when the stored flag is set and the asset kind is
            // not TransferSwitch. It is requested before InitializeComponent runs.
            if (res.Value && assetDetails.AssetKind != AssetKind.TransferSwitch)
            {
                service.ShowPopup((int)PopupType.Transfer_Screen_CoachMark);
            }

            // Runs before the menucontrol, startButton and faultReset lines below, because those
            // XAML elements only exist after this call.
            InitializeComponent();
            App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_PAGE, ScreenParams.ATS.ToString());
            NavigationPage.SetBackButtonTitle(this, "");
            menucontrol.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            menucontrol.IsVisible = false;
            menucontrol.PageName = PageIdentifier.ActiveTransferSwitch;

            // The page opens on the data section, so only IsTransferSwitchDataVisible starts as
            // true.
            transferSwitchData = new ActiveTransferSwitchViewModel(assetDetails, PageIdentifier.ActiveTransferSwitch, AssetType.ATS);
            transferSwitchData.IsNotificationVisible = false;
            transferSwitchData.IsNamePlateVisible = false;
            transferSwitchData.IsTransferSwitchDataVisible = true;

            // The button bindings read their values once BindingContext is assigned below, so the
            // buttons follow IsStartStopEnable and IsFaultEnable on the view model.
            startButton.SetBinding<ActiveTransferSwitchViewModel>(IsEnabledProperty, vm => vm.IsStartStopEnable, BindingMode.OneWay);
            faultReset.SetBinding<ActiveTransferSwitchViewModel>(IsEnabledProperty, vm => vm.IsFaultEnable, BindingMode.OneWay);

            BindingContext = transferSwitchData;

            // Step11 : Receive message from singleasset page
            BindingContextChanged += (sender, e) =>
            {
                // Call viewmodel method to get detailed data when singleasset page sends message to transfer switch viewmodel
                MessagingCenter.Send((Page)this, "BindingContextChanged.ActiveTransferSwitchViewModel");
            };

            // While offline, the handler fills in the connection error texts from resources and
            // shows the error. When the network comes back, it reloads only if the visible header
            // is still the connection header, so an error from another cause is left on screen.
            _handler = param =>
            {
                if (param.Equals(LormeBex.Helper.Enum.NetworkStatus.NotReachable))
                {
                    transferSwitchData.ErrorHeader = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    transferSwitchData.ErrorText = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    transferSwitchData.IsErrorVisible = true;
                }
                else
                {
                    if (transferSwitchData.ErrorHeader.Equals(LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")))
                    {
                        RefreshDataOnNetworkChange();
                    }
                }


            };

            // Menu actions are sent to StringMessageActionHandler, which hides the menu and hands
            // navigation to NavigationMessageHandler.
            menucontrol.PageAction = StringMessageActionHandler;
        }

        /// <summary>
        /// Hides the error, then checks the connection again rather than trusting the event value.
        /// If it is reachable, the data is fetched again; if not, the error is shown again with its
        /// current text.
        /// </summary>
        private void RefreshDataOnNetworkChange()
        {
            transferSwitchData.IsErrorVisible = false;
            if (!transferSwitchData.DeviceNetwork.InternetConnectionStatus().Equals(LormeBex.Helper.Enum.NetworkStatus.NotReachable))
            {
                transferSwitchData.GetActiveTransferSwitchData();//Refresh Data
            }
            else
            {
                transferSwitchData.IsErrorVisible = true;
            }
        }
        #endregion
        #region Public methods
        /// <summary>
        /// Triggered when user click on segmented control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void GetAssetData(object sender, EventArgs args)
        {
            // If sender is null, the method returns and the section stays as it was.
            if (sender == null)
            {
                return;
            }
            var control = sender as SegmentedControl;
            // Each of the three known values sends its own analytics page name and leaves exactly
            // one section visible. Any other selected value changes nothing.
            if (control.SelectedValue.Equals("Events"))
            {
                App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_EVENTS, ScreenParams.ATS.ToString());
                this.transferSwitchData.IsNamePlateVisible = false;
                this.transferSwitchData.IsTransferSwitchDataVisible = false;
                this.transferSwitchData.IsNotificationVisible = true;
            }
            else
            {
                if (control.SelectedValue.Equals("Nameplate"))
                {
                    App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_NAMEPLATE, ScreenParams.ATS.ToString());
                    this.transferSwitchData.IsNotificationVisible = false;
                    this.transferSwitchData.IsTransferSwitchDataVisible = false;
                    this.transferSwitchData.IsNamePlateVisible = true;
                }
                else if (control.SelectedValue.Equals("Data"))
                {
                    App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_DATA, ScreenParams.ATS.ToString());
                    this.transferSwitchData.IsNotificationVisible = false;
                    this.transferSwitchData.IsNamePlateVisible = false;
                    this.transferSwitchData.IsTransferSwitchDataVisible = true;
                }
            }
        }

        /// <summary>
        /// Called when back button pressed on page
        /// </summary>
        /// <returns></returns>
        protected override bool OnBackButtonPressed()
        {
            //Disable device backbutton when any updation going on
            return transferSwitchData.IsHeaderBusy || base.OnBackButtonPressed();
        }

        /// <summary>
        /// Force to call  On Appearing 
        /// </summary>
        public void ForceOnAppearing()
        {
            // Calls the base implementation directly, so the network subscription, error handling
            // and data load in this page's own OnAppearing are skipped.
            base.OnAppearing();
        }
        #endregion

        #region override methods

        /// <summary>
        /// Called when Transfer Switch page appears
        /// </summary>
        protected override void OnAppearing()
        {
            // Subscribes to reachability changes for as long as the page is visible.
            base.OnAppearing();

            if (_handler != null || transferSwitchData.DeviceNetwork != null)
            {
                transferSwitchData.DeviceNetwork.ReachabilityChanged += _handler;
            }

            // When offline at appearance, the connection error is shown and the method returns
            // early, so no message is sent and OpenAsset is not called. The data then loads
            // through the network handler once the connection returns.
            if (transferSwitchData.DeviceNetwork.InternetConnectionStatus().Equals(LormeBex.Helper.Enum.NetworkStatus.NotReachable))
            {
                transferSwitchData.ErrorHeader = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                transferSwitchData.ErrorText = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                transferSwitchData.IsErrorVisible = true;
                return;
            }
            else
            {
                // An error still on screen from an earlier visit triggers a reload.
                if (transferSwitchData.IsErrorVisible)
                {
                    RefreshDataOnNetworkChange();
                }
            }

            // Sends the same message as the BindingContextChanged handler, then opens the asset by
            // AssetId.
            MessagingCenter.Send((Page)this, "BindingContextChanged.ActiveTransferSwitchViewModel");
            transferSwitchData.OpenAsset(AssetId);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (transferSwitchData.DeviceNetwork != null)
            {
                // Unsubscribing here pairs with the subscription in OnAppearing, so a hidden page
                // gets no network events and repeated appearances do not stack handlers.
                transferSwitchData.DeviceNetwork.ReachabilityChanged -= _handler;
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Called when any tile on page clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var dude = sender as ListView;

            // The tapped row is read from SelectedItem, and the selection is cleared at once so
            // the same row can be tapped again.
            var item = dude.SelectedItem as HeaderTemplate;
            dude.SelectedItem = null;

            // The row's HeaderTag picks which detail page opens, and each page gets the full asset
            // details. Only the Data page also gets the view model's AssetType. Navigation happens
            // only on Android and iOS.
            switch (item.HeaderTag)
            {
                case "Events":
                    if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                       await Navigation.PushAsync(new ActiveTransferSwitchEvent(SingleAssetDetailsData));
                    listview.SelectedItem = null;
                    break;
                case "Data":
                    if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                        await Navigation.PushAsync(new ActiveTransferSwitchData(SingleAssetDetailsData, transferSwitchData.AssetType));
                    listview.SelectedItem = null;
                    break;
                case "Nameplate":
                    if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                        await Navigation.PushAsync(new ActiveTransferSwitchNameplate(SingleAssetDetailsData));
                    listview.SelectedItem = null;
                    break;
            }
        }

        /// <summary>
        /// for FaultReset
        /// </summary>
        public async void OnFaultResetClicked(object sender, EventArgs args)
        {
            // Any exception from the prompt or the command send is caught here and written to the
            // exception database instead of escaping this async void handler.
            try
            {
                await DisplayfaultReset();
            }            
            catch(Exception ex)
            {
                var exceptionData = new LormeBex.Repository.ExceptionModel
                {
                    ExceptionOrigin = "ActiveTransferSwitch.xaml.cs:OnFaultResetClicked",
                    ExceptionMessage = "Exception occured while sending faultreset command",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionData);
            }
        }

        /// <summary>
        /// Display FaultReset
        /// </summary>
        private async System.Threading.Tasks.Task DisplayfaultReset()
        {
            service = DependencyService.Get<IDialogService>();
            //popup Generation
            string title = "";
            // The confirmation text is the resource prompt followed by the asset name and " ? ".
            // The title stays empty.
            string body = GetResourceData.GetResourceValueFromAppData("Send_Fault_Reset_Command") + AssetName + " ? ";
            string ok = GetResourceData.GetResourceValueFromAppData("Send");
            string cancel = GetResourceData.GetResourceValueFromAppData("Cancel");

            // Android uses the dialog service with OK and Cancel callbacks and does not wait for
            // the answer here. iOS awaits the built-in DisplayAlert. On any other platform no
            // dialog is shown.
            if (Device.OS == TargetPlatform.Android)
            {
                service.ShowConfirmDialog(body, title, ok, cancel,
                    new Action(() =>
                    {
                        OKFaultAction();
                    }),
                    () =>
                    {
                        CancelFaultAction();
                    });

            }
            else if (Device.OS == TargetPlatform.iOS)
            {
                try
                {
                   // DisplayAlert returns true for its accept button, which here carries the
                   // Cancel label. So a false answer means the Send label was chosen, and only
                   // then is the command sent.
                   bool answer = await DisplayAlert(null, body, cancel, ok);
                    if (answer == false)
                    {
                        // Shows a notice made of two resource messages and the asset name.
                        // ExecuteFaultReset dismisses it in its finally block.
                        service.Alert(GetResourceData.GetResourceValueFromAppData("Notification_Message4") + GetResourceData.GetResourceValueFromAppData("Notification_Message5") + AssetName, 800);
                        await ExecuteFaultReset(answer);
                    }
                }
                catch(Exception ex)
                {
                    var exceptionData = new LormeBex.Repository.ExceptionModel
                    {
                        ExceptionOrigin = "ActiveTransferSwitch.xaml.cs:DisplayfaultReset",
                        ExceptionMessage = "Exception occured while showing popup for FaultReset",
                        TimeStamp = DateTime.Now
                    };
                    App.ExceptionHandlerDatabase.Save(exceptionData);
                }
            }
        }

        /// <summary>
        /// calling when user click on Ok
        /// </summary>
        async void OKFaultAction()
        {
            // Android path after Send is chosen: it shows the same notice as the iOS path and
            // passes false, which ExecuteFaultReset treats as confirmation.
            try
                {
                    service.Alert(GetResourceData.GetResourceValueFromAppData("Notification_Message4") + GetResourceData.GetResourceValueFromAppData("Notification_Message5") + AssetName, 800);
                    await ExecuteFaultReset(false);

                }
            catch(Exception ex)
            {
                var exceptionData = new LormeBex.Repository.ExceptionModel
                {
                    ExceptionOrigin = "ActiveTransferSwitch.xaml.cs:DisplayfaultReset",
                    ExceptionMessage = "Exception occured while showing popup for FaultReset",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionData);
            }
        }

        /// <summary>
        /// calling when user click on Cancel
        /// </summary>
        void CancelFaultAction()
        {
            // Closes the dialog service's alert; no command is sent.
            service.DismissAlert();

        }

        /// <summary>
        /// For excuting faultReset
        /// </summary>
        /// <param name="answer"></param>
        /// <returns></returns>
        async Task ExecuteFaultReset(bool answer)
        {
            try
            {
                // Only a false answer sends anything. A true answer skips to the finally block and
                // just dismisses the alert.
                if (!answer)
                {
                    //Getting all available commands by calling the external operation
                    var availableCommands = await App.User.Assets.GetAvailableCommandsAsync(AssetId);
                    // Fetches the asset's available commands and sends the first one whose
                    // CommandString matches "faultreset", ignoring case by lower-casing it. Then
                    // it logs the fault-reset analytics event.
                    await App.User.Assets.SendCommandAsync(AssetId, availableCommands.FirstOrDefault(x => x.CommandString.ToLower().Equals("faultreset")));
                    App.DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_COMMAND_ATS, EventActions.FAULT_RESET);
                }
            }
            catch(Exception ex)
            {
                // A failure in the lookup, the send or the analytics call is stored in the
                // exception database and not rethrown.
                var exceptionData = new LormeBex.Repository.ExceptionModel
                {
                    ExceptionOrigin = "ActiveTransferSwitch.xaml.cs:ExecuteFaultReset",
                    ExceptionMessage = "Exception occured while getting all available commands",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionData);
            }
            finally
            {
                // Runs on both success and failure, so the notice shown before the call is always
                // dismissed while service is set.
                if (service != null)
                {
                    service.DismissAlert();
                }
            }
        }
        /// <summary>
        /// Call when user taps on tapward of MenuController
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void HideMenu(object sender, EventArgs e)
        {
            // Hides the menu overlay when its background area is tapped.
            this.menucontrol.IsVisible = false;
        }

        /// <summary>
        /// Called when user performs action on MenuController
        /// </summary>
        /// <param name="message"></param>
        async void StringMessageActionHandler(ICustomMessage message)
        {
            // Hides the menu before navigating, then passes the message, the shared IsEntered
            // flag, this page's Navigation and AndroidTitle to a new NavigationMessageHandler.
            this.menucontrol.IsVisible = false;
            NavigationMessageHandler navigationHandler = new NavigationMessageHandler();
            navigationHandler.StringMessageActionHandler(message, IsEntered, Navigation, AndroidTitle);
        }

        /// <summary>
        /// Set visibility for MenuController
        /// </summary>
        public void SetMenuVisiblity()
        {
            // With an empty navigation stack the menu is not toggled.
            if (base.Navigation.NavigationStack.Count == 0)
            {
                return;
            }
            this.menucontrol.IsVisible = !this.menucontrol.IsVisible;
        }
        /// <summary>
        /// Static, so one value is shared by every instance of this page and read when menu actions
        /// are handled.
        /// </summary>
        public static bool IsEntered { get; set; }

        #endregion

    }
}
