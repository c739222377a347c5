using System;
using System.Linq;
using LormeBex.Helper.Common;
using LormeBex.Helper.CustomControl;
using LormeBex.Helper.Enum;
using LormeBex.ViewModel;
using Xamarin.Forms;

namespace LormeBex.Views
{
    /// <summary>
    /// Used to render the dashboard for analog sensors details of each site
    /// </summary>
    public partial class AnalogSensorsPage : ContentPage, IMenuVisiblityHandler
    {
        /// <summary>
        /// Instance of dashboard view model
        /// </summary>
        private AnalogSensorsViewModel viewModel;

        #region RegionConstructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalogSensorsPage"/> class.
        /// </summary>
        /// <param name="siteId">Site Id.</param>
        public AnalogSensorsPage(Guid siteId)
        {
            this.InitializeComponent();
            //// Analytics : Page started
            App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_SENSORS, null);
            // Hide Title Text in next page for Back Button
            NavigationPage.SetBackButtonTitle(this, String.Empty);

            // Hide right side menu control
            this.menuControl.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            this.menuControl.IsVisible = false;

            // Set Page name - navigated from while open filter
            this.menuControl.PageName = PageIdentifier.DiscreteSensorsPage;

            // Instantiate the viewModel to pass the class to be inherited
            this.viewModel = new AnalogSensorsViewModel(siteId);
            // The view model is built after InitializeComponent here, so bindings declared in XAML
            // are resolved only when BindingContext is set.
            this.BindingContext = this.viewModel;

            // Event Handler for Network classs RefreshReachability
            this._handler = (param) =>
            {
                if (param.Equals(NetworkStatus.NotReachable))
                {
                    this.viewModel.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    this.viewModel.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    this.viewModel.IsErrorVisible = true;
                }
                else
                {
                    // DE 13004 Fix
                    // if error text is previousely disaplyed only then method will get called
                    if (this.viewModel.ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")))
                    {
                        this.viewModel.IsErrorVisible = false;
                    }

                    this.RefreshDataOnNetworkChange();
                }
            };

            this.menuControl.PageAction = this.StringMessageActionHandler;
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Event Handler for Network classs RefreshReachability
        /// </summary>
        private event Action<NetworkStatus> _handler;

        #endregion

        #region Method

        /// <summary>
        /// This method will get invoked each time the page is being displayed to allow custom processing to occur
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // With ||, a null DeviceNetwork is still dereferenced while _handler is set, and
            // repeated appearances without a disappearance add the handler more than once.
            if (this._handler != null || viewModel.DeviceNetwork != null)
            {
                viewModel.DeviceNetwork.ReachabilityChanged += _handler;
            }

            // Unlike the transfer switch pages, there is no early return while offline, although
            // nothing else follows the check.
            if (this.viewModel.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                this.viewModel.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                this.viewModel.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                this.viewModel.IsErrorVisible = true;
            }
            else
            {
                // DE 13004 Fix
                // if error text is previousely disaplyed only then method will get called
                if (this.viewModel.IsErrorVisible)
                {
                    this.RefreshDataOnNetworkChange();
                }
            }
        }

        /// <summary>
        /// This method is called when network changes from notreachable to reachable
        /// </summary>
        private void RefreshDataOnNetworkChange()
        {
            // Refreshing here only hides the error; no sensor data is reloaded.
            this.viewModel.IsErrorVisible = false;
        }

        /// <summary>
        /// This method will get invoked asynchronously after the menu item has been invoked
        /// </summary>
        /// <param name="message">StringMessage received from menucontrol</param>
        private async void StringMessageActionHandler(ICustomMessage message)
        {
            //// Analog Sensor Details screen
            //// Hide the menu control
            this.menuControl.IsVisible = false;
            NavigationMessageHandler handler = new NavigationMessageHandler();
            // A null title is passed because this page keeps no AndroidTitle.
            handler.StringMessageActionHandler(message, IsEntered, this.Navigation, null);
        }

        /// <summary>
        /// Called when page disappears
        /// <remarks><b>Modifications : 27/09/2017,after ux changes - added to deregister  network change received service</b></remarks> 
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ////DE 13004 fix
            ////if network changes then breadcrumb will be updated, but while in previous screen
            ////on coming back to same screen menucontrol.filterdetails will be updated, but 
            ////the number of shown error will be same, for that unsubscribe events once current page is closed
            if (viewModel.DeviceNetwork != null)
            {
                viewModel.DeviceNetwork.ReachabilityChanged -= _handler;
            }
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

            // Each call flips the menu, so two calls in a row leave it as it was.
            this.menuControl.IsVisible = !this.menuControl.IsVisible;
        }

        #endregion

        #region RegionProperties

        /// <summary>
        /// Gets or sets to restrict multiple tap on Left Menu Item.
        /// </summary>
        public static bool IsEntered { get; set; }

        #endregion
    }
}
