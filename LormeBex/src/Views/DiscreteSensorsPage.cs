/*
 * Shows a site's sensor page. The constructor builds a DiscreteSensorsViewModel from the site id,
 * binds it, and sets up a hidden overlay menu and a network-status handler. OnAppearing attaches
 * that handler to the view model's DeviceNetwork and shows the connection error at once if the
 * device is offline. OnDisappearing detaches it again, so status changes only reach the page while
 * it is shown. Menu choices hide the menu and go to NavigationMessageHandler, and SetMenuVisiblity
 * lets callers toggle the menu.
 */
using System;
using LormeBex.Helper.Common;
using LormeBex.ViewModel;
using Xamarin.Forms;
using LormeBex.Helper.Enum;
using LormeBex.CustomControl;

namespace LormeBex.Views
{
    public partial class DiscreteSensorsPage : ContentPage, IMenuVisiblityHandler
    {
        #region Private Variables
        DiscreteSensorsViewModel viewModel;
        #endregion
        #region Constructors

        public DiscreteSensorsPage(Guid siteId)
        {
            InitializeComponent();
            //Analytics
            (App.DataAnalyticsServiceHandle).SendPageName(ScreenTags.SCR_SINGLE_ASSET_SENSORS, null);

            // hide text in the back button in the navigation bar
            NavigationPage.SetBackButtonTitle(this, "");

            // Alpha 0.6 makes the menu a half-transparent black overlay; it starts hidden until
            // SetMenuVisiblity toggles it.
            this.menuControl.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            this.menuControl.IsVisible = false;

            //Set the page name in the ccontrol
            this.menuControl.PageName = PageIdentifier.DiscreteSensorsPage;

            // The site id only passes through to the view model, which owns the data and
            // DeviceNetwork used below.
            this.viewModel = new DiscreteSensorsViewModel(siteId);
            this.BindingContext = viewModel;

            // The handler is built once here and then attached and detached on each appearance, so
            // the same delegate instance is later removed.
            this._handler = (param) =>
            {
                if (param.Equals(Helper.Enum.NetworkStatus.NotReachable))
                {
                    viewModel.ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    viewModel.ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    viewModel.IsErrorVisible = true;
                }
                else
                {
                    // Clears the banner only when it shows the connection error, so any other
                    // error text the view model set stays visible after the network returns.
                    if (viewModel.ErrorHeader.Equals(Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")))
                    {
                        this.viewModel.IsErrorVisible = false;
                    }
                }
            };

            // Routes menu item selections on this page through StringMessageActionHandler.
            this.menuControl.PageAction = StringMessageActionHandler;
        }
        #endregion

        #region Member Event

        /// <summary>
        /// Static, so the value is shared by every instance of this page and is passed into
        /// navigation handling.
        /// </summary>
        public static bool IsEntered { get; set; }

        event Action<LormeBex.Helper.Enum.NetworkStatus> _handler;
        #endregion

        ///<summary>
        /// Event Handler when the page appears. Here initialize the controls on the page.
        ///</summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (this._handler != null || this.viewModel.DeviceNetwork != null)
            {
                this.viewModel.DeviceNetwork.ReachabilityChanged += this._handler;
            }
            // Reads the current status directly so the offline banner appears on entry, not only
            // after a reachability change is reported.
            if (this.viewModel.DeviceNetwork.InternetConnectionStatus().Equals(Helper.Enum.NetworkStatus.NotReachable))
            {
                viewModel.ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                viewModel.ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                viewModel.IsErrorVisible = true;
            }

        }

        private async void StringMessageActionHandler(ICustomMessage message)
        {
            this.menuControl.IsVisible = false;
            NavigationMessageHandler obj = new NavigationMessageHandler();
            // A null title is passed here, unlike pages that pass a localized title.
            obj.StringMessageActionHandler(message, IsEntered, this.Navigation, null);
        }

        ///<summary>
        /// Ignoring all the network changes while navigating to other pages
        ///</summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (this.viewModel.DeviceNetwork != null)
            {
                // Pairs with the subscription in OnAppearing so repeated appearances do not stack
                // copies of the handler.
                this.viewModel.DeviceNetwork.ReachabilityChanged -= this._handler;
            }
        }

        ///<summary>
        /// Sets the menu Component Visibility.
        ///</summary>
        public void SetMenuVisiblity()
        {
            // An empty navigation stack means the page is not on screen yet, so the toggle is
            // skipped.
            if (this.Navigation.NavigationStack.Count == 0)
            {
                return;
            }
            this.menuControl.IsVisible = !this.menuControl.IsVisible;
        }
    }
}
