/*
 * Shows the source status data for one asset and chooses the view model by asset type: a
 * MasterControl asset gets DMC1000DataViewModel and any other type gets ATS_ViewModel, both used
 * through I_ATS_BaseVM. A reachability handler, attached while the page is visible, shows a
 * connection error when the network drops and reloads the data when the network returns from that
 * error. Each appearance opens the asset in the view model unless the device is offline.
 */
using System;
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using LormeBex.Helper.ResourceData;
using LormeBex.Modules.ATS_Data;
using LormeBex.Modules.DMC1000Data;
using Xamarin.Forms;

namespace LormeBex.Modules.SwitchSourceStatus
{
    public partial class SwitchSourceStatusView : ContentPage, IMenuVisiblityHandler, IPageUtil
    {
        private I_ATS_BaseVM viewModel;
        private event Action<NetworkStatus> _handler;
        private Guid AssetIdGlobal;
        /// <summary>
        /// Set by ForceOnAppearing; the next OnAppearing reloads the data once and clears it.
        /// </summary>
        private bool IsBackRefresh = false;
        public SwitchSourceStatusView(Guid AssetId, AssetType assetType = AssetType.ATS, SwitchDataType switchDataType = SwitchDataType.SourceStatus)
        {
            InitializeComponent();
            AssetIdGlobal = AssetId;
            App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_SOURCES, ScreenParams.ATS.ToString());
            NavigationPage.SetBackButtonTitle(this, "");

            // The asset type decides the view model. The switch data type is passed to either one,
            // but the asset type is passed only to ATS_ViewModel.
            viewModel = (assetType != AssetType.MasterControl) ? (I_ATS_BaseVM)new ATS_ViewModel(AssetId, switchDataType, assetType) : new DMC1000DataViewModel(AssetId, switchDataType); ;
            BindingContext = viewModel;
            menuControl.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            menuControl.IsVisible = false;
            menuControl.PageName = PageIdentifier.SwitchLoadData;
            // Going offline shows the connection error; coming back reloads the data only when the
            // connection error is the one on screen.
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
                    {
                        RefreshDataOnNetworkChange();
                    }
                }

            };
            loadData.ItemSelected += LoadData_ItemSelected;
        }

        /// <summary>
        /// Clearing the selection keeps rows from staying highlighted and lets the same row raise
        /// ItemSelected again when it is tapped later.
        /// </summary>
        private void LoadData_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        private void RefreshDataOnNetworkChange()
        {
            viewModel.IsErrorVisible = false;
            viewModel.TransferSwitchSourceStatusItemDetailList = new NotifyTaskCompletion<System.Collections.ObjectModel.ObservableCollection<LormeBex.Model.AssetDataEngineItemDetail>>(
                                                            viewModel.LoadSourceStatusData());
        }
        /// <summary>
        /// base.OnAppearing is a non-virtual call here, so this page's override does not run now;
        /// the flag takes effect only on the next real OnAppearing.
        /// </summary>
        public void ForceOnAppearing()
        {
            IsBackRefresh = true;
            base.OnAppearing();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (_handler != null || viewModel.DeviceNetwork != null)
            {
                viewModel.DeviceNetwork.ReachabilityChanged += _handler;
            }
            // When offline, the error is shown and the method returns before OpenAsset runs and
            // before the menu PageAction is set.
            if (viewModel.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                viewModel.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                viewModel.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                viewModel.IsErrorVisible = true;
                return;
            }
            else
            {
                // A forced appearance reloads the source status before OpenAsset runs.
                if (IsBackRefresh)
                {
                    IsBackRefresh = false;
                    RefreshDataOnNetworkChange();
                }
            }
            viewModel.OpenAsset(AssetIdGlobal);
            menuControl.PageAction = StringMessageActionHandler;
        }
        /// <summary>
        /// Hides the menu and passes the message, the static IsEntered flag and this page's
        /// localized title to NavigationMessageHandler.
        /// </summary>
        async void StringMessageActionHandler(ICustomMessage message)
        {
            menuControl.IsVisible = false;
            NavigationMessageHandler navHandler = new NavigationMessageHandler();
            navHandler.StringMessageActionHandler(message, IsEntered, Navigation, AppData.ResourceManager.GetString("ActiveTransferSwitch_SourceStatus", new System.Globalization.CultureInfo(App.LanguagePreference)));
            
        }
        #region Events

        protected override
            void OnDisappearing()
        {
            base.OnDisappearing();
            // Detaches the handler so reachability changes are ignored while the page is hidden.
            if (viewModel.DeviceNetwork != null)
            {
                viewModel.DeviceNetwork.ReachabilityChanged -= _handler;
            }
        }

        #endregion Events
        /// <summary>
        /// Toggles the menu overlay; does nothing when the navigation stack is empty.
        /// </summary>
        public void SetMenuVisiblity()
        {
            if (Navigation.NavigationStack.Count == 0)
            {
                return;
            }
            menuControl.IsVisible = !menuControl.IsVisible;
        }

       /// <summary>
       /// For Preventing Entering into Page Twice
       /// </summary>
        public static bool IsEntered { get; set; } = false;
    }
}
