/*
 * Shows the sensor list for one site, or gen-set data when the page is opened in arrow mode, and
 * keeps it in step with network reachability. The constructor copies the site's identity and
 * coordinates, builds the view model that becomes the binding context, and wires up the slide-in
 * menu overlay. OnAppearing subscribes a reachability handler. It then shows the connection error,
 * retries after an earlier error, or loads data through GetData. OnDisappearing unsubscribes the
 * handler. The handler shows the error when the network drops and reloads when it returns, but
 * only if the error on screen is the connection one.
 */
using LormeBex.Helper;
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using LormeBex.Model;
using LormeBex.ViewModel;
using System;
using Xamarin.Forms;

namespace LormeBex.Views
{
    /// <summary>
    /// Single site assets sensors.
    /// </summary>
    public partial class SingleSiteAssetsSensors : ContentPage, IMenuVisiblityHandler, IPageUtil
    {
        private SingleSiteAssetsViewModel singleSiteData;
        public Guid siteId { get; set; }
        public string SiteName { get; set; }
        /// <summary>
        /// Set once from the constructor's flag. GetData reads it to choose between the gen-set
        /// loader and the site-sensor loader.
        /// </summary>
        bool IsArrowGlobal = false;

        /// <summary>
        /// Reachability callback built in the constructor. It is added to the view model's
        /// DeviceNetwork when the page appears and removed when it disappears, so it reacts only
        /// while the page is showing.
        /// </summary>
        private event Action<NetworkStatus> _handler;

        public virtual decimal? Latitude { get; set; }

        public virtual decimal? Longitude { get; set; }

        public string AndroidTitle { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:LormeBex.Views.SingleSiteAssetsSensors"/> class.
        /// </summary>
        /// <param name="cardViewSiteDetails">This instance keeps track of site data passed between the pages. It holds Sitedetails, soitename and other propeties </param> 
        /// <param name = "IsArrow">Whether the page shows gen-set data instead of site sensors.</param>
        public SingleSiteAssetsSensors(SiteDetails cardViewSiteDetails, bool IsArrow = false, Guid AssetId = new Guid())
        {
            InitializeComponent();
            IsArrowGlobal = IsArrow;
            // The heading text follows the mode: the gen-set label in arrow mode, the sensors
            // label otherwise.
            SensorText.Text = IsArrow == true ? GetResourceData.GetResourceValueFromAppData("GenSets_Data") : GetResourceData.GetResourceValueFromAppData("SingleSiteAssets_Sensors");
            if (IsArrow)
            {
                App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_SENSORS, ScreenParams.ARROW.ToString());
            }
            else
            {
                App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_SENSORS, ScreenParams.SITE.ToString());
            }
            NavigationPage.SetBackButtonTitle(this, "");
            siteId = cardViewSiteDetails.SiteId;
            SiteName = cardViewSiteDetails.SiteName;
            this.Latitude = cardViewSiteDetails.SiteAddress.Latitude;
            this.Longitude = cardViewSiteDetails.SiteAddress.Longitude;
            // The view model gets the same site details, the page identifier, the mode flag and
            // the asset id (an empty Guid by default), and becomes the binding context for the
            // XAML.
            singleSiteData = new SingleSiteAssetsViewModel(cardViewSiteDetails, PageIdentifier.SingleSiteAssetsSensors, IsArrow, AssetId);
            BindingContext = singleSiteData;
            this.AndroidTitle = string.Empty;
            // Menu choices made in the overlay come back through StringMessageActionHandler, which
            // hides the overlay and hands navigation to NavigationMessageHandler.
            this.scroll.PageAction = new Action<ICustomMessage>(this.StringMessageActionHandler);
            this.scroll.PageName = PageIdentifier.SingleSiteAssets;
            // The overlay is a black layer at 0.6 alpha that starts hidden. SetMenuVisiblity
            // toggles it and HideMenu closes it.
            this.scroll.BackgroundColor = Color.FromRgba(0d, 0d, 0d, 0.6);
            this.scroll.IsVisible = false;
            this._handler = new Action<NetworkStatus>(param =>
            {
                // Losing the network shows the connection error header and text from the assets
                // resources.
                if (param.Equals(NetworkStatus.NotReachable))
                {
                    singleSiteData.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    singleSiteData.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    singleSiteData.IsErrorVisible = true;
                }
                else
                {
                    // On reconnect, data is reloaded only when the error on screen is the
                    // connection error, so other error messages stay visible.
                    if (singleSiteData.ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")))
                    {
                        RefreshDataOnNetworkChange();
                    }
                }
            });
            // Each selection is cleared at once, so rows act as taps and the same row can be
            // picked again.
            listSensorData.ItemSelected += ListSensorData_ItemSelected;
        }

        //code added to deselect the selected item
        private void ListSensorData_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// This function is added to force fully trigger the on appearing in case back button is pressed.
        /// </summary>
        public void ForceOnAppearing()
        {
            // Lets callers rerun the appearing logic when the platform does not raise OnAppearing
            // after going back. The rerun subscribes the handler again and then reloads or shows
            // the error.
            this.OnAppearing();
        }

        /// <summary>
        /// called when this page become visible.
        /// </summary>
        protected override void OnAppearing()
        {
            // Removing before adding keeps a single subscription of the handler even when
            // OnAppearing runs more than once with no OnDisappearing between, as happens through
            // ForceOnAppearing.
            if(this._handler!=null || this.singleSiteData.DeviceNetwork != null)
            singleSiteData.DeviceNetwork.ReachabilityChanged -= _handler;
            singleSiteData.DeviceNetwork.ReachabilityChanged += _handler;

            // Offline: show the connection error and return without loading, which also skips
            // hiding the overlay at the end.
            if (singleSiteData.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                singleSiteData.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                singleSiteData.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                singleSiteData.IsErrorVisible = true;
                return;
            }
            else if (singleSiteData.IsErrorVisible)
            {
                // An error from an earlier visit is still on screen, so it is cleared and the load
                // retried. Otherwise a normal visit just loads data.
                RefreshDataOnNetworkChange();
            }
            else
            {
                GetData();
            }
          this.scroll.IsVisible = false;
        }

        private void RefreshDataOnNetworkChange()
        {
            // The flag is cleared first and set back if the connection is still down. The old
            // header and text are kept, so the handler's header check can still match later.
            singleSiteData.IsErrorVisible = false;

            if (!singleSiteData.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
               GetData();
            }
            else
            {
                singleSiteData.IsErrorVisible = true;
            }
        }

        private void GetData()
        {
            if (singleSiteData != null)
            {
                if (IsArrowGlobal)
                {
                    // The loading task is wrapped in NotifyTaskCompletion and assigned to the
                    // bound property, so the list fills in when the task finishes. The page does
                    // not wait for it here.
                    singleSiteData.SensorDataItemDetailList = new NotifyTaskCompletion<System.Collections.ObjectModel.ObservableCollection<SensorDetail>>(singleSiteData.LoadArrowSensorData());
                }
                else
                {
                    singleSiteData.SensorDataItemDetailList = new NotifyTaskCompletion<System.Collections.ObjectModel.ObservableCollection<SensorDetail>>(singleSiteData.LoadSensorData());
                }
            }
            // The base appearing logic runs here, after the load has started, rather than in
            // OnAppearing itself.
            base.OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        void HideMenu(object sender, EventArgs e)
        {
            scroll.IsVisible = false;
        }

        private async void StringMessageActionHandler(ICustomMessage message)
        {
            this.scroll.IsVisible = false;
            NavigationMessageHandler navigationHandler = new NavigationMessageHandler();
            // Passes this page's Navigation and its AndroidTitle, which the constructor leaves
            // empty.
            navigationHandler.StringMessageActionHandler(message, false, Navigation, this.AndroidTitle);
        }
        /// <summary>
        /// This function is called when this page is no not visible anymore.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Unsubscribing stops reachability changes from updating this page's view model while
            // another page is on top.
            if (singleSiteData.DeviceNetwork != null)
                singleSiteData.DeviceNetwork.ReachabilityChanged -= _handler;
        }

        public void SetMenuVisiblity()
        {
            // With an empty navigation stack the menu is not toggled.
            if (Navigation.NavigationStack.Count == 0)
                return;

            // Each call flips the overlay between shown and hidden.
            this.scroll.IsVisible = !this.scroll.IsVisible;
        }
    }
}
