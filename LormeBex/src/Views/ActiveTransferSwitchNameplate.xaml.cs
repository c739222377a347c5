using System;
using LormeBex.Helper.Common;
using LormeBex.Helper.CustomControl;
using LormeBex.Helper.Enum;
using LormeBex.Model;
using LormeBex.Modules.SwitchAcknowledged;
using LormeBex.Modules.SwitchNotifications;
using LormeBex.ViewModel;
using Xamarin.Forms;

namespace LormeBex.Views
{
    /// <summary>
    /// Type: Page
    /// Name:  ActiveTransferSwitchNameplate
    /// Description: Code Behind for Active Transfer Switch Nameplate page.
    /// </summary>
    public partial class ActiveTransferSwitchNameplate : ContentPage, IMenuVisiblityHandler, IPageUtil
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
        /// Initializes a new instance of the <see cref="ActiveTransferSwitchNameplate" /> class.
        /// </summary>
        /// <param name="assetDetails">assetDetails is an instance of singleassetdetail model</param>
        public ActiveTransferSwitchNameplate(SingleAssetDetails assetDetails)
        {
            // Analytics : Page started
            App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_NAMEPLATE, ScreenParams.ATS.ToString());

            SiteId = assetDetails.SiteID;
            AssetId = assetDetails.AssetId;
            AssetName = assetDetails.AssetName;
            SingleAssetDetailsData = assetDetails;
            AndroidTitle = string.Empty;

            ////Instatiate for alert service handler
            Xamarin.Forms.DependencyService.Get<LormeBex.CustomControl.IDialogService>();

            InitializeComponent();

            // Hide Title Text in next page for Back Button
            NavigationPage.SetBackButtonTitle(this, string.Empty);

            // Hide right side menu control
            this.menucontrol.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            this.menucontrol.IsVisible = false;

            // Set Page name - navigated from while open filter
            this.menucontrol.PageName = PageIdentifier.ActiveTransferSwitch;

            // The nameplate view model gets the nameplate identifier; none of its panel visibility
            // flags are set here.
            transferSwitchData = new ActiveTransferSwitchViewModel(assetDetails, PageIdentifier.ActiveTransferSwitchNamePlate, AssetType.ATS);

            BindingContext = transferSwitchData;

            // Event Handler for Binding Changed for Breadcrumb using MessageCenter
            this.BindingContextChanged += (sender, e) =>
            {
                MessagingCenter.Send<Page>(this, "BindingContextChanged.ActiveTransferSwitchViewModel");
            };

            // Event Handler for Network classs RefreshReachability
            this._handler = (param) =>
            {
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
            menucontrol.PageAction = this.StringMessageActionHandler;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Property to restrict multiple tap on Left Menu Item.
        /// </summary>
        public static bool IsEntered { get; set; }

        // Event Handler for Network classs RefreshReachability
        private event Action<NetworkStatus> _handler;

        #endregion Properties

        #region Methods

        /// <summary>
        /// This method is used when network changes from not reachable to reachable
        /// </summary>
        private void RefreshDataOnNetworkChange()
        {
            this.transferSwitchData.IsErrorVisible = false;
            // Reachability is checked again, and the location data reloads only if the connection
            // is really back. Otherwise the error is shown again.
            if (!this.transferSwitchData.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                this.transferSwitchData.GetActiveTransferSwitchLocationData();
            }
            else
            {
                this.transferSwitchData.IsErrorVisible = true;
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

            // While offline the early return skips the breadcrumb message and the count reload.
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

            // The view does not wait for the count load; NotifyTaskCompletion lets the bound
            // header update when it finishes.
            transferSwitchData.acknowledgedHeaderTemplate.TaskHeaderNotificationCount = new NotifyTaskCompletion<string>(transferSwitchData.GetNotificationCount(false));
        }

        /// <summary>
        /// This method has been overridden to control back button handling
        /// </summary>
        /// <returns>true if the code is to handle the execution, false otherwisw handled.</returns>
        protected override bool OnBackButtonPressed()
        {
            // When Nameplate data is busy due to any reason, back key will not respond
            return this.transferSwitchData.IsHeaderBusy ? true : base.OnBackButtonPressed();
        }

        /// <summary>
        /// Method to Un-Subscribe Network Evend Handler once Page disappear.
        /// </summary>
        protected override void OnDisappearing()
        {
            // Page Disappear without Network Event Handler UnSubscription.
            base.OnDisappearing();
            // The handler is removed on every disappearance, so pages lower in the stack stop
            // reacting to network changes.
            if (transferSwitchData.DeviceNetwork != null)
            {
                transferSwitchData.DeviceNetwork.ReachabilityChanged -= _handler;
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
    }
}
