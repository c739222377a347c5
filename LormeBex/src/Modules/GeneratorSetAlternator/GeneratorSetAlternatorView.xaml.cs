/*
 * Shows alternator details for one asset through a view model built from the asset id, and keeps
 * that view in step with network reachability. On each appearing the page subscribes a
 * reachability handler, then either shows a connection error or opens the asset, reloading the
 * list first when ForceOnAppearing asked for it. The handler shows the error when the network is
 * lost and reloads once it returns. Menu actions are passed to a navigation message handler.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;

using LormeBex.Helper.Common;
using LormeBex.Helper.CustomControl;
using LormeBex.Helper.Enum;
using LormeBex.Helper.ResourceData;
using LormeBex.Model;

using Xamarin.Forms;

namespace LormeBex.Modules.GeneratorSetAlternator
{
    public partial class GeneratorSetAlternatorView : ContentPage, IMenuVisiblityHandler, IPageUtil
    {
        private GeneratorSetAlternatorViewModel viewModel;
        private Guid AssetIdGlobal;
        /// <summary>
        /// Kept as a field so the same delegate instance can be unsubscribed and resubscribed
        /// across appearing and disappearing.
        /// </summary>
        private Action<NetworkStatus> _handler;
        /// <summary>
        /// Set only by ForceOnAppearing and cleared by the next reachable OnAppearing, so it
        /// requests one reload.
        /// </summary>
        private Boolean IsBackRefresh = false;

        public static bool IsEntered { get; set; }

        public GeneratorSetAlternatorView(Guid AssetId)
        {
            InitializeComponent();
            AssetIdGlobal = AssetId;
            App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_ALTERNATOR, ScreenParams.GENSET.ToString());
            // Hide Back Button Text 
            NavigationPage.SetBackButtonTitle(this, "");
            viewModel = new GeneratorSetAlternatorViewModel(AssetId);
            this.BindingContext = viewModel;
            menuControl.PageName = PageIdentifier.GeneratorSetAlternator;
            menuControl.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            menuControl.PageAction = StringMessageActionHandler;

            // Runs on every reachability change while the page is shown.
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
                    // Reloads only when the displayed error is the connection error, so other
                    // error messages stay visible after connectivity returns.
                    if (viewModel.ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")))
                    {
                        RefreshDataOnNetworkChange();
                    }
                }
            };

            loadData.ItemSelected += LoadData_ItemSelected;
        }

        private void LoadData_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var listview = sender as ListView;
            // Clearing the selection leaves no row highlighted after a tap.
            listview.SelectedItem = null;
        }

        private void RefreshDataOnNetworkChange()
        {
            viewModel.IsErrorVisible = false;
            // Replaces the bound collection wrapper with a fresh load task, which the binding
            // observes until it completes.
            viewModel.GeneratorSetAlternatorItemDetailList = 
                new NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>>(viewModel.LoadGeneratorSetAlternatorData(null, null));
        }

        public void ForceOnAppearing()
        {
            // Raising the flag before calling OnAppearing makes that pass reload the data.
            IsBackRefresh = true;
            OnAppearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (_handler != null || viewModel.DeviceNetwork != null)
            {
                // Removing before adding keeps one subscription even when OnAppearing runs
                // repeatedly, for example through ForceOnAppearing.
                viewModel.DeviceNetwork.ReachabilityChanged -= _handler;
                viewModel.DeviceNetwork.ReachabilityChanged += _handler;
            }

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
                    // Cleared before reloading so a later ordinary appearing does not reload
                    // again.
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
                // Unsubscribing stops a hidden page from changing error state or reloading.
                viewModel.DeviceNetwork.ReachabilityChanged -= _handler;
            }
        }

        private async void StringMessageActionHandler(ICustomMessage message)
        {
            // The menu is hidden before the selected action is handled.
            menuControl.IsVisible = false;
            var messageHandler = new NavigationMessageHandler();
            messageHandler.StringMessageActionHandler(message, IsEntered, Navigation,
                AppData.ResourceManager.GetString("GenSets_Alternator", new CultureInfo(App.LanguagePreference)));
        }

        public void SetMenuVisiblity()
        {
            // With an empty navigation stack the menu state is left unchanged.
            if (Navigation.NavigationStack.Count == 0)
                return;

            this.menuControl.IsVisible = !(this.menuControl.IsVisible);
        }
    }
}
