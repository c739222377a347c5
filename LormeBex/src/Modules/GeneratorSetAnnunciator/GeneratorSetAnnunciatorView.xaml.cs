/*
 * Code-behind for a page that shows annunciator items for one asset and tracks network
 * reachability. The constructor builds the view model for the asset, wires the menu control and
 * builds a reachability handler that shows a connection error or reloads the list. OnAppearing
 * subscribes that handler and checks reachability at once, and OnDisappearing unsubscribes it.
 * When the device is reachable, every appearance calls OpenAsset, and a reload first happens when
 * ForceOnAppearing has set the back-refresh flag.
 */
using LormeBex.Helper.Common;
using LormeBex.Helper.CustomControl;
using LormeBex.Helper.Enum;
using LormeBex.Helper.ResourceData;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using Xamarin.Forms;

namespace LormeBex.Modules.GeneratorSetAnnunciator
{
    public partial class GeneratorSetAnnunciatorView : ContentPage, IMenuVisiblityHandler, IPageUtil
    {
        private GeneratorSetAnnunciatorViewModel viewModel;
        private Guid AssetIdGlobal;
        /// <summary>
        /// Static, so every instance of this page shares one value; it is passed unchanged to the
        /// navigation handler.
        /// </summary>
        public static bool IsEntered { get; set; }
        private bool IsBackRefresh;

        public GeneratorSetAnnunciatorView(Guid AssetId)
        {
            InitializeComponent();
            AssetIdGlobal = AssetId;
            App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_ANNOUNCIATOR, ScreenParams.GENSET.ToString());
            NavigationPage.SetBackButtonTitle(this, "");
            viewModel = new GeneratorSetAnnunciatorViewModel(AssetId);
            BindingContext = viewModel;
            menuControl.PageName = PageIdentifier.GeneratorSetAnnunciator;
            menuControl.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            menuControl.PageAction = new Action<ICustomMessage>(StringMessageActionHandler);

            // Runs on each reachability change. The list is reloaded only if the visible error is
            // the connection error, so other errors stay on screen.
            _handler = param =>
            {
                if (param.Equals(NetworkStatus.NotReachable))
                {
                    viewModel.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    viewModel.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    viewModel.IsErrorVisible = true;
                }
                else
                {
                    if (viewModel.ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")))
                        RefreshDataOnNetworkChange();
                }
            };

            loadData.ItemSelected += LoadData_ItemSelected;
        }

        /// <summary>
        /// Clearing the selection keeps rows from staying highlighted, and lets the same row raise
        /// ItemSelected again when it is tapped a second time.
        /// </summary>
        private void LoadData_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        private void RefreshDataOnNetworkChange()
        {
            viewModel.IsErrorVisible = false;
            // Replaces the bound list with a new task wrapper, so the view rebinds to the fresh
            // load instead of the old result.
            viewModel.GeneratorSetAnnunciatorItemDetailList = new NotifyTaskCompletion<ObservableCollection<Model.AssetDataAnnunciatorItemDetail>>(viewModel.LoadGeneratorSetAnnunciatorData(null, null));
        }

        public void ForceOnAppearing()
        {
            // The flag is cleared only when the device is reachable, so if it is offline now, the
            // reload waits for a later appearance while online.
            IsBackRefresh = true;
            OnAppearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (_handler != null || viewModel.DeviceNetwork != null)
            {
                // Subscribes on every appearance and OnDisappearing removes the same delegate, so
                // each visible period holds one subscription; a second appearance without disappearing
                // (as ForceOnAppearing can cause) removes it first, so it is not added twice.
                viewModel.DeviceNetwork.ReachabilityChanged -= _handler;
                viewModel.DeviceNetwork.ReachabilityChanged += _handler;
            }

            // Checks the current status directly, because the handler fires only when reachability
            // changes later.
            if (viewModel.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                viewModel.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                viewModel.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                viewModel.IsErrorVisible = true;
            }
            else
            {
                if (IsBackRefresh)
                {
                    IsBackRefresh = false;
                    RefreshDataOnNetworkChange();
                }
                viewModel.OpenAsset(AssetIdGlobal);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (viewModel.DeviceNetwork != null)
            {
                viewModel.DeviceNetwork.ReachabilityChanged -= _handler;
            }
        }

        private async void StringMessageActionHandler(ICustomMessage message)
        {
            // The menu is hidden before navigation, so it is not left open over the page.
            menuControl.IsVisible = false;
            NavigationMessageHandler handler = new NavigationMessageHandler();
            handler.StringMessageActionHandler(message, IsEntered, Navigation, AppData.ResourceManager.GetString("GenSets_Annunciator", new CultureInfo(App.LanguagePreference)));
        }

        /// <summary>
        /// Holds the handler delegate, so the same instance can be added and removed on the network
        /// service.
        /// </summary>
        private event Action<NetworkStatus> _handler;

        public void SetMenuVisiblity()
        {
            // With an empty navigation stack, the menu visibility is left as it is.
            if (Navigation.NavigationStack.Count == 0)
                return;
            menuControl.IsVisible = !menuControl.IsVisible;
        }
    }
}
