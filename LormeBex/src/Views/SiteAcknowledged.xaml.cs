/*
 * Lists the acknowledged notifications for one site and reacts to network reachability. The
 * constructor records the page view for analytics, sets up the hidden menu overlay and builds a
 * reachability handler. It also creates the view model from the site id and name and makes it the
 * binding context. OnAppearing subscribes the handler and then shows the connection error, or
 * reloads the list through RefreshDataOnNetworkChange if an error is already visible.
 * OnDisappearing unsubscribes the handler. When the network returns, the handler reloads only if
 * the error on screen is the connection error.
 */
using LormeBex.Helper;
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using LormeBex.Model;
using LormeBex.ViewModel;
using System;
using Xamarin.Forms;
using System.Globalization;
namespace LormeBex.Views
{
    /// <summary>
    /// Site acknowledged.
    /// </summary>
	public partial class SiteAcknowledged : ContentPage, IMenuVisiblityHandler, IPageUtil
	{
        /// <summary>
        /// Created once in the constructor and used as the binding context. Every handler on this
        /// page reads and writes its error and list properties.
        /// </summary>
        SiteAcknowledgedViewModel viewModel;
        /// <summary>
        /// Initializes a new instance of the <see cref="T:LormeBex.Views.SiteAcknowledged"/> class.
        /// </summary>
        /// <param name="siteId">Site identifier.</param>
        /// <param name="siteName">Site name.</param>
        public SiteAcknowledged(Guid siteId, string siteName)
		{
			InitializeComponent();
            App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_LIST_NOTIFICATIONS_ACK, ScreenParams.SITE.ToString());
            NavigationPage.SetBackButtonTitle(this, "");
            // The menu overlay is a black layer at 0.6 alpha that starts hidden. SetMenuVisiblity
            // toggles it, and choosing a menu item hides it.
            this.menuControl.BackgroundColor = Color.FromRgba(0d, 0d, 0d, 0.6);
            this.menuControl.IsVisible = false;
            this.menuControl.PageName = PageIdentifier.SiteAcknowledgedPage;
            viewModel = new SiteAcknowledgedViewModel(siteId, siteName);
            BindingContext = viewModel;
            this._handler = new Action<NetworkStatus>(param =>
            {
                if (param.Equals(NetworkStatus.NotReachable))
                {
                    viewModel.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    viewModel.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    viewModel.IsErrorVisible = true;
                }
                else
                {
                    // Other error messages are left alone on reconnect. Only the connection error
                    // triggers a reload.
                    if (viewModel.ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")))
                    {
                        RefreshDataOnNetworkChange();
                    }
                }
            });
            this.menuControl.PageAction = new Action<ICustomMessage>(this.StringMessageActionHandler);
            this.lstSiteNotifications.ItemTapped += LstSiteNotifications_ItemTapped;
        }

        void LstSiteNotifications_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection after each tap keeps rows from staying highlighted and lets
            // the same row be tapped again.
            lstSiteNotifications.SelectedItem = null;
        }
        /// <summary>
        /// Built in the constructor, attached to DeviceNetwork in OnAppearing and detached in
        /// OnDisappearing.
        /// </summary>
        private event Action<NetworkStatus> _handler;

        /// <summary>
        /// This function is added to force fully trigger the on appearing in case back button is pressed.
        /// </summary>
        public void ForceOnAppearing()
        {
            this.OnAppearing();
        }

        /// <summary>
        /// called when this page become visible.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Removing before adding keeps one subscription when OnAppearing runs again through
            // ForceOnAppearing.
            if (this._handler!=null || viewModel.DeviceNetwork!=null)
                viewModel.DeviceNetwork.ReachabilityChanged -= _handler;
                viewModel.DeviceNetwork.ReachabilityChanged += _handler;

            if (viewModel.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                viewModel.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                viewModel.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                viewModel.IsErrorVisible = true;
            }
            else if (viewModel.IsErrorVisible)
            {
                // An error from an earlier visit is cleared and the list fetched again. When
                // online with no error visible, nothing is reloaded here.
                RefreshDataOnNetworkChange();
            }
        }

        private void RefreshDataOnNetworkChange()
        {
            // The flag is cleared first and set back if the device is still offline. The previous
            // header and text remain, so the handler's header check can still match later.
            viewModel.IsErrorVisible = false;
            if (!viewModel.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
               // A new NotifyTaskCompletion wraps the fetch and replaces the bound list, so the
               // view updates when the task completes.
               viewModel.SiteNotificationsList = new NotifyTaskCompletion<System.Collections.ObjectModel.ObservableCollection<NotificationItemDetail>>(viewModel.SiteNotificationsData());
            }
            else
            {
                viewModel.IsErrorVisible = true;
            }
        }

        private async void StringMessageActionHandler(ICustomMessage message)
        {
            this.menuControl.IsVisible = false;
            NavigationMessageHandler navigationHandler = new NavigationMessageHandler();
            // The title passed on is the localized acknowledged label, looked up with the culture
            // named by App.LanguagePreference.
            navigationHandler.StringMessageActionHandler(message, false, Navigation, LormeBex.Helper.ResourceData.AppData.ResourceManager.GetString("SiteAcknowledged_Acknowledged", new CultureInfo(App.LanguagePreference)));
        }
        /// <summary>
        /// This function is called when this page is no not visible anymore.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if(viewModel.DeviceNetwork!=null)
                viewModel.DeviceNetwork.ReachabilityChanged -= _handler;
        }

        public void SetMenuVisiblity()
        {
            // Nothing toggles when the navigation stack is empty.
            if (Navigation.NavigationStack.Count == 0)
                return;

            // Each call flips the overlay between shown and hidden.
            this.menuControl.IsVisible = !this.menuControl.IsVisible;
        }
    }
}
