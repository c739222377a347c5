using System;
using System.Linq;
using System.Threading.Tasks;
using LormeBex.CustomControl;
using LormeBex.Helper.Common;
using LormeBex.Helper.CustomControl;
using LormeBex.Helper.Enum;
using LormeBex.Model;
using LormeBex.Modules.SwitchAcknowledged;
using LormeBex.Modules.SwitchNotifications;
using LormeBex.Repository;
using LormeBex.ViewModel;
using Xamarin.Forms;

namespace LormeBex.Views
{
    /// <summary>
    /// Type: Page
    /// Name:  ActiveTransferSwitchEvent
    /// Description: Code Behind for Active Transfer switch event.
    /// </summary>
    public partial class ActiveTransferSwitchEvent : ContentPage, IMenuVisiblityHandler, IPageUtil
    {
        #region Public Members

        /// <summary>
        /// Flag to ignore navigation.
        /// </summary>
        public bool isRowAlredayTapped;

        #endregion Public Members

        #region Private Members

        // Defining view model
        private ActiveTransferSwitchViewModel transferSwitchData;

        /// This value represents the selected asset GUID
        private Guid _assetId;

        // This value represents the site guid of selected asset.
        private Guid _siteId;

        // This value represents the name of the asset 
        private string _assetName;

        /// <summary>
        /// Service handler
        /// </summary>
        private IDialogService service;

        #endregion Private Members

        #region Public Properties

        /// <summary>
        /// Gets or sets AcknowledgedEventsCount
        /// </summary>
        public int AckCount { get; set; }

        /// <summary>
        /// Gets or sets NewEventsCount
        /// </summary>
        public int NewCount { get; set; }

        /// <summary>
        /// Guid of the active transfer switch
        /// </summary>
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
        /// Guid of the active transfer switch site
        /// </summary>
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

        /// <summary>
        /// Name of the Active transfer Switch asset.
        /// </summary>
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
        /// Gets or sets AndroidTitle
        /// </summary>
        public string AndroidTitle { get; set; }

        /// <summary>
        /// Gets or sets SingleAssetDetailsData
        /// </summary>
        public SingleAssetDetails SingleAssetDetailsData { get; set; }

        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ActiveTransferSwitchEvent" /> class.
        /// </summary>
        /// <param name="assetDetails">Parameter helps in fetching site id and asset id.</param>
        public ActiveTransferSwitchEvent(SingleAssetDetails assetDetails)
        {
            // Analytics : Page started
            App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_EVENTS, ScreenParams.ATS.ToString());

            // The constructor dereferences assetDetails right away, so a null argument throws
            // before the page is built.
            SiteId = assetDetails.SiteID;
            AssetId = assetDetails.AssetId;
            AssetName = assetDetails.AssetName;
            SingleAssetDetailsData = assetDetails;
            AndroidTitle = string.Empty;

            ////Instatiate for alert service handler
            Xamarin.Forms.DependencyService.Get<IDialogService>();

            // InitializeComponent must run before any use of menucontrol, because the
            // XAML-declared control fields are null until it returns.
            InitializeComponent();

            // Hide Title Text in next page for Back Button
            NavigationPage.SetBackButtonTitle(this, string.Empty);

            // Hide right side menu control
            this.menucontrol.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            this.menucontrol.IsVisible = false;
            this.menucontrol.PageName = PageIdentifier.ActiveTransferSwitch;
            // Each page creates its own view model with its own page identifier, so the Events,
            // Nameplate and Data screens keep no shared state through this object.
            transferSwitchData = new ActiveTransferSwitchViewModel(assetDetails, PageIdentifier.ActiveTransferSwitchEvents, AssetType.ATS);
            transferSwitchData.IsNotificationVisible = false;
            transferSwitchData.IsNamePlateVisible = false;
            // The Data tab starts visible and the other two hidden, which matches the "Data" case
            // in GetAssetData.
            transferSwitchData.IsTransferSwitchDataVisible = true;
            BindingContext = transferSwitchData;
            // The handler is added after BindingContext is set, so the first assignment does not
            // send the message; OnAppearing sends it instead.
            this.BindingContextChanged += (sender, e) =>
            {
                MessagingCenter.Send<Page>(this, "BindingContextChanged.ActiveTransferSwitchViewModel");
            };

            // Event Handler for Network classs RefreshReachability
            this._handler = (param) =>
            {
                // The handler is subscribed in OnAppearing and removed in OnDisappearing, so it
                // only reacts while the page is on screen.
                if (param.Equals(NetworkStatus.NotReachable))
                {
                    this.transferSwitchData.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    this.transferSwitchData.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    this.transferSwitchData.IsErrorVisible = true;
                }
                else
                {
                    // DE 13004 Fix
                    // if error text is previousely disaplyed only then method will get called
                    if (this.transferSwitchData.ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")))
                    {
                        this.RefreshDataOnNetworkChange();
                    }
                }
            };

            // The menu reports the chosen item through this callback; without it the side menu
            // would hide nothing and navigate nowhere.
            menucontrol.PageAction = this.StringMessageActionHandler;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// This method is used when network changes from not reachable to reachable
        /// </summary>
        private void RefreshDataOnNetworkChange()
        {
            this.transferSwitchData.IsErrorVisible = false;
            // Reachability is checked again because the event can arrive before the connection is
            // usable; if it is still down, the error is shown again.
            if (!this.transferSwitchData.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                // RefreshEventCounts is static and may have no subscriber, so the null-conditional
                // call does nothing in that case.
                ActiveTransferSwitchViewModel.RefreshEventCounts?.Invoke();
            }
            else
            {
                this.transferSwitchData.IsErrorVisible = true;
            }
        }

        /// <summary>
        /// Method to update data according to tab clicked
        /// </summary>
        /// <param name="sender">From which object is send</param>
        /// <param name="args">event arguments</param>
        public void GetAssetData(object sender, EventArgs args)
        {
            // A null sender is ignored. A non-null sender that is not a SegmentedControl makes the
            // cast give null and the next line throw.
            if (sender == null)
            {
                return;
            }

            SegmentedControl segmentedControl = sender as SegmentedControl;
            // The three tab values are exclusive; each branch hides the other two panels before
            // showing its own, so exactly one panel stays visible. Any other value changes
            // nothing.
            if (segmentedControl.SelectedValue.Equals("Events"))
            {
                transferSwitchData.IsNamePlateVisible = false;
                transferSwitchData.IsTransferSwitchDataVisible = false;
                transferSwitchData.IsNotificationVisible = true;
            }
            else if (segmentedControl.SelectedValue.Equals("Nameplate"))
            {
                transferSwitchData.IsNotificationVisible = false;
                transferSwitchData.IsTransferSwitchDataVisible = false;
                transferSwitchData.IsNamePlateVisible = true;
            }
            else if (segmentedControl.SelectedValue.Equals("Data"))
            {
                transferSwitchData.IsNotificationVisible = false;
                transferSwitchData.IsNamePlateVisible = false;
                transferSwitchData.IsTransferSwitchDataVisible = true;
            }
        }

        /// <summary>
        /// Method to implement the OnAppearing method from XAML side
        /// </summary>
        public void ForceOnAppearing()
        {
            this.OnAppearing();
        }

        /// <summary>
        /// This method is called each time the page is being displayed on screen. It has been overridden to allow custom processing to occur
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Event Handler for Network classs RefreshReachability
            // DE 12607: Changes and reachind to sign-in page when hitting refresh icon
            if (this._handler != null || transferSwitchData.DeviceNetwork != null)
            {
                transferSwitchData.DeviceNetwork.ReachabilityChanged -= _handler;
                transferSwitchData.DeviceNetwork.ReachabilityChanged += _handler;
            }

            // While offline the page shows the connection error and returns early, so it skips the
            // breadcrumb message and the count reload below.
            if (this.transferSwitchData.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                this.transferSwitchData.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                this.transferSwitchData.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                this.transferSwitchData.IsErrorVisible = true;
                return;
            }
            else
            {
                // DE 13004 Fix
                // if error text is previousely disaplyed only then method will get called
                if (this.transferSwitchData.IsErrorVisible)
                {
                    this.RefreshDataOnNetworkChange();
                }
            }

            //Creating breadcrumb data from asset filter and binding to data source
            MessagingCenter.Send<Page>(this, "BindingContextChanged.ActiveTransferSwitchViewModel");
            // The count load is wrapped in NotifyTaskCompletion so bindings update when the task
            // ends, and the page does not wait for it.
            transferSwitchData.acknowledgedHeaderTemplate.TaskHeaderNotificationCount = new NotifyTaskCompletion<string>(transferSwitchData.GetNotificationCount(false));
        }

        /// <summary>
        /// Method to Un-Subscribe Network Evend Handler once Page disappear.
        /// </summary>
        protected override void OnDisappearing()
        {
            // Page Disappear without Network Event Handler UnSubscription.
            base.OnDisappearing();
            if (transferSwitchData.DeviceNetwork != null)
            {
                transferSwitchData.DeviceNetwork.ReachabilityChanged -= _handler;
            }
        }

        /// <summary>
        /// This method performs the operation to be performed after the list item tapped.
        /// </summary>
        /// <param name="sender">sender parameter</param>
        /// <param name="e">The ItemTappedEventArgs instance containing the event data.</param>
        private async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // DE 13438
            ListView listView = sender as ListView;
            // SelectedItem is read before it is cleared. Clearing it lets the same row be tapped
            // again; item is null if the row is not a HeaderTemplate.
            HeaderTemplate item = listView.SelectedItem as HeaderTemplate;
            listView.SelectedItem = null;
            switch (item.HeaderTag)
            {
                case "New":
                    {
                        // The new-events list opens only when the count task has a result and
                        // NewCount is above zero, so an empty list is never opened.
                        if (transferSwitchData.newNotificationHeaderTemplate.TaskHeaderNotificationCount.Result != null &&
                            transferSwitchData.NewCount > 0)
                        {
                            // Both platform branches push the same view; any other platform does
                            // not navigate at all.
                            if (Xamarin.Forms.Device.OS == TargetPlatform.iOS)
                            {
                                await this.Navigation.PushAsync(new SwitchNotificationsView(this.AssetId, this.SiteId));
                            }
                            else if (Xamarin.Forms.Device.OS == TargetPlatform.Android)
                            {
                                await this.Navigation.PushAsync(new SwitchNotificationsView(this.AssetId, this.SiteId));
                            }
                        }

                        break;
                    }

                case "Acknowledged":
                    {
                        // The acknowledged list opens only when at least one acknowledged event
                        // exists.
                        if (transferSwitchData.AckCount > 0)
                        {
                            if (Xamarin.Forms.Device.OS == TargetPlatform.iOS)
                            {
                                await this.Navigation.PushAsync(new SwitchAcknowledgedView(this.AssetId));
                            }
                            else if (Xamarin.Forms.Device.OS == TargetPlatform.Android)
                            {
                                await this.Navigation.PushAsync(new SwitchAcknowledgedView(this.AssetId));
                            }
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Display popup when clicked on fault reset.
        /// </summary>
        /// <param name="sender">Sends the sender important.</param>
        /// <param name="args">Carries the events arguments.</param>
        public async void OnFaultResetClicked(object sender, EventArgs args)
        {
            try
            {
                // Failures while the prompt is shown or the command is sent are logged to the
                // exception database and not rethrown.
                await this.DisplayfaultReset();
            }
            catch (Exception)
            {
                ExceptionModel exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "ActiveTransferSwitch.xaml.cs:OnFaultResetClicked",
                    ExceptionMessage = "Exception occured while sending faultreset command",
                    TimeStamp = DateTime.Now
                }; App.ExceptionHandlerDatabase.Save(exceptionModel);
            }
        }

        /// <summary>
        /// Method to show alert on fault reset
        /// </summary>
        /// <returns>async task</returns>
        private async Task DisplayfaultReset()
        {
            this.service = DependencyService.Get<IDialogService>();
            string alertTitle = string.Empty;
            string alertDescription = GetResourceData.GetResourceValueFromAppData("Send_Fault_Reset_Command") + this.AssetName + " ? ";
            // The names are swapped: cancelString holds "Send" and okString holds "Cancel". The
            // iOS alert passes okString as accept, so a false answer means Send was tapped.
            string cancelString = GetResourceData.GetResourceValueFromAppData("Send");
            string okString = GetResourceData.GetResourceValueFromAppData("Cancel");
            if (Device.OS == TargetPlatform.Android)
            {
                // On Android the reply comes through callbacks, so this method returns before the
                // user chooses.
                this.service.ShowConfirmDialog(alertDescription, alertTitle, cancelString, okString, new Action(this.OKFaultAction), new Action(this.CancelFaultAction));
            }
            else if (Device.OS == TargetPlatform.iOS)
            {
                try
                {
                    bool answer = await DisplayAlert(null, alertDescription, okString, cancelString);
                    // A false answer is the Send button under the swapped labels, and only then is
                    // the command sent.
                    if (!answer)
                    {
                        // The 800 passed to Alert is a plain value given to the dialog service.
                        this.service.Alert(GetResourceData.GetResourceValueFromAppData("Notification_Message4") + GetResourceData.GetResourceValueFromAppData("Notification_Message5") + AssetName, 800);
                        await this.ExecuteFaultReset(answer);
                    }
                }
                catch (Exception)
                {
                    ExceptionModel exceptionModel = new ExceptionModel()
                    {
                        ExceptionOrigin = "ActiveTransferSwitch.xaml.cs:DisplayfaultReset",
                        ExceptionMessage = "Exception occured while showing popup for FaultReset",
                        TimeStamp = DateTime.Now
                    }; App.ExceptionHandlerDatabase.Save(exceptionModel);
                }
            }
        }

        /// <summary>
        /// OK button action while popup is displayed on Android
        /// </summary>
        private async void OKFaultAction()
        {
            try
            {
                // The Android Send callback passes false because in ExecuteFaultReset false means
                // send, the same as the iOS path.
                this.service.Alert(GetResourceData.GetResourceValueFromAppData("Notification_Message4") + GetResourceData.GetResourceValueFromAppData("Notification_Message5") + AssetName, 800);
                await this.ExecuteFaultReset(false);
            }
            catch (Exception)
            {
                ExceptionModel exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "ActiveTransferSwitch.xaml.cs:DisplayfaultReset",
                    ExceptionMessage = "Exception occured while showing popup for FaultReset",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
            }
        }

        /// <summary>
        /// Cancel button action when popup is closed
        /// </summary>
        private void CancelFaultAction()
        {
            this.service.DismissAlert();
        }

        /// <summary>
        /// Method will take care of execute fault reset feature
        /// </summary>
        /// <param name="answer">Answer - decides whether to send request to server or not</param>
        /// <returns>Async Task</returns>
        private async Task ExecuteFaultReset(bool answer)
        {
            try
            {
                // The command is looked up by name, ignoring case. If no command matches,
                // FirstOrDefault gives null and that null is still passed to SendCommandAsync.
                if (!answer)
                {
                    var commandList = await App.User.Assets.GetAvailableCommandsAsync(AssetId);
                    await App.User.Assets.SendCommandAsync(AssetId, commandList.FirstOrDefault(x => x.CommandString.ToLower().Equals("faultreset")));
                }
            }
            catch (Exception)
            {
                ExceptionModel exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "ActiveTransferSwitch.xaml.cs:ExecuteFaultReset",
                    ExceptionMessage = "Exception occured while getting all available commands",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
            }
            finally
            {
                // Dismiss the alert once the command has been handled
                if (service != null)
                {
                    this.service.DismissAlert();
                }
            }
        }

        /// <summary>
        /// Method to hide filter menu control
        /// </summary>
        /// <param name="sender">From which object is send.</param>
        /// <param name="e">event argument</param>
        private void HideMenu(object sender, EventArgs e)
        {
            this.menucontrol.IsVisible = false;
        }

        /// <summary>
        /// This method will get invoked asynchronously after the menu item has been invoked
        /// </summary>
        /// <param name="message">StringMessage received from menucontrol</param>
        private async void StringMessageActionHandler(ICustomMessage message)
        {
            ////Hide the menu control
            this.menucontrol.IsVisible = false;

            var handler = new NavigationMessageHandler();
            // IsEntered is static, so one flag guards menu taps across every instance of this
            // page.
            handler.StringMessageActionHandler(message, IsEntered, this.Navigation, AndroidTitle);
        }

        /// <summary>
        /// Method to determine the visibility of the Custom scroll view
        /// </summary>
        public void SetMenuVisiblity()
        {
            // The menu is toggled only if there is a page in the navigation stack
            if (Navigation.NavigationStack.Count == 0)
            {
                return;
            }

            this.menucontrol.IsVisible = !this.menucontrol.IsVisible;
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Property to restrict multiple tap on Left Menu Item.
        /// </summary>
        public static bool IsEntered { get; set; }

        // Event Handler for Network classs RefreshReachability
        private event Action<NetworkStatus> _handler;

        #endregion Properties
    }
}
