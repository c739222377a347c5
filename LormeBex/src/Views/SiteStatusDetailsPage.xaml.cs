using System;
using Xamarin.Forms;
using LormeBex.ViewModel;
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using LormeBex.Model;

namespace LormeBex.Views
{
    /// <summary>
    /// Defines the Site Status Details Page , which when clicked  on fault/Warning/No Fault will navigate  to the next phase
    /// </summary>
    public partial class SiteStatusDetailsPage : ContentPage, IMenuVisiblityHandler, IPageUtil
    {
        private SiteStatusDetailsViewModel viewModel;
        private event Action<NetworkStatus> _handler;

        /// <summary>
        /// Initializes a new instance of the <see cref="SiteStatusDetailsPage"/> class.
        /// The Site Status Details Page , which when clicked  on fault/Warning/No Fault will navigate  to the next phase
        /// </summary>
        public SiteStatusDetailsPage(PageIdentifier pageId)
        {
            this.InitializeComponent();
            // Default screen tag for values of pageId that none of the cases below handle.
            ScreenTags currentScreenName = ScreenTags.SCR_LIST_NOFAULTS;
            switch (pageId)
            {
                case PageIdentifier.NoFaultsPage:
                    customListView.AutomationId = "NoFaultList";
                    statusIcon.Source = "NoFaultIcon.png";
                    statusText.Text = GetResourceData.GetResourceValueFromAppData("NoFaultPage_NoFault");
                    currentScreenName = ScreenTags.SCR_LIST_NOFAULTS;
                    menuControl.PageName = PageIdentifier.NoFaultsPage;
                    break;

                case PageIdentifier.FaultsPage:
                    customListView.AutomationId = "FaultList";
                    statusIcon.Source = "FaultShutdownIcon.png";
                    statusText.Text = GetResourceData.GetResourceValueFromAppData("FaultsPage_Faults");
                    currentScreenName = ScreenTags.SCR_LIST_FAULTS;
                    menuControl.PageName = PageIdentifier.FaultsPage;
                    break;

                case PageIdentifier.WarningPage:
                    customListView.AutomationId = "WarningList";
                    statusIcon.Source = "WarningIcon.png";
                    statusText.Text = GetResourceData.GetResourceValueFromAppData("WarningPage_Warnings");
                    currentScreenName = ScreenTags.SCR_LIST_WARNINGS;
                    menuControl.PageName = PageIdentifier.WarningPage;
                    break;

                // Unlike the other cases, this one sets the list AutomationId after the icon and
                // text; the order has no effect.
                case PageIdentifier.OfflinePage:
                    statusIcon.Source = "arrow_unknown_asset_icon_small.png";
                    statusText.Text = GetResourceData.GetResourceValueFromAppData("Offline");
                    customListView.AutomationId = "OfflineList";
                    currentScreenName = ScreenTags.SCR_LIST_OFFLINE;
                    menuControl.PageName = PageIdentifier.OfflinePage;
                    break;

            }

            viewModel = new SiteStatusDetailsViewModel(pageId);

            //Send name to analytics server
            App.DataAnalyticsServiceHandle.SendPageName(currentScreenName, null);

            //Remove title on back navigation bar
            NavigationPage.SetBackButtonTitle(this, "");

            //Set background color
            menuControl.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            menuControl.IsVisible = false;
            menuControl.PageAction = new Action<ICustomMessage>(StringMessageActionHandler);
            BindingContext = viewModel;

            _handler = ((param) =>
            {
                if (param.Equals(NetworkStatus.NotReachable))
                {
                    viewModel.ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    viewModel.ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    viewModel.IsErrorVisible = true;
                }
                else if (viewModel.ErrorHeader.Equals(Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")))
                {
                    RefreshDataOnNetworkChange();
                }
            });
        }
        /// <summary>
        /// Action taken when Site Status items are tapped
        /// </summary>
        /// <param name="sender">Will have items which are on list</param>
        /// <param name="e">Event which has occurred i.e. tapping a item</param>
        async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var assetDetailListView = sender as ListView;
            var selectedIndex = assetDetailListView.SelectedItem as SiteDetails;
            if (selectedIndex != null)
            {
                await Navigation.PushAsync(new SingleSiteAssets(selectedIndex));
            }
            // Clearing the selection lets the same site be tapped again after returning.
            assetDetailListView.SelectedItem = null;
        }


        /// <summary>
        /// Handles the messages sent by the menu control
        /// </summary>
        /// <param name="message"></param>
        private async void StringMessageActionHandler(ICustomMessage message)
        {
            menuControl.IsVisible = false;

            NavigationMessageHandler NavMessageHandler = new NavigationMessageHandler();
            NavMessageHandler.StringMessageActionHandler(message, false, this.Navigation, statusText.Text);

        }

        /// <summary>
        /// Forcing to invoke onappearing handler - used for custom pages.
        /// </summary>
        public void ForceOnAppearing()
        {
            this.OnAppearing();
        }

        /// <summary>
        /// Action taken when  the page appears
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // With an OR, the block also runs when _handler is set but DeviceNetwork is null, and
            // the next line then throws.
            if (_handler != null || viewModel.DeviceNetwork != null)
            {
                viewModel.DeviceNetwork.ReachabilityChanged -= _handler;
                viewModel.DeviceNetwork.ReachabilityChanged += _handler;
            }
            //if there is not connection found then display error message else refresh data.
            if (viewModel.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                viewModel.ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                viewModel.ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                viewModel.IsErrorVisible = true;
            }
            else if (viewModel.IsErrorVisible)
            {
                RefreshDataOnNetworkChange();
            }
        }

        /// <summary>
        /// Refresh data on network change
        /// </summary>
        private void RefreshDataOnNetworkChange()
        {
            viewModel.IsErrorVisible = false;
            if (!viewModel.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                // Assigning a new NotifyTaskCompletion starts the reload and rebinds the list to
                // its result.
                viewModel.DashboardAssetDetails = new NotifyTaskCompletion<System.Collections.ObjectModel.ObservableCollection<SiteDetails>>(viewModel.LoadSiteData());
            }
            else
            {
                viewModel.IsErrorVisible = true;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (viewModel.DeviceNetwork != null)
            {
                // Detached on hiding so a hidden page does not reload on network changes;
                // OnAppearing attaches it again.
                viewModel.DeviceNetwork.ReachabilityChanged -= _handler;
            }
        }

        public void SetMenuVisiblity()
        {
            if (Navigation.NavigationStack.Count == 0)
            {
                return;
            }

            menuControl.IsVisible = !menuControl.IsVisible;
        }
    }
}
