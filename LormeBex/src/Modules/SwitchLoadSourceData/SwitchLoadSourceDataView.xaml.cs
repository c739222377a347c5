/*
 * Shows one data section (source 1, source 2, system data or load data) of a single asset and
 * keeps it in step with network reachability. The constructor reports the page name to analytics,
 * picks a view model by asset type, binds it and builds a reachability handler. OnAppearing
 * attaches that handler and shows a connection error when offline. Otherwise it reloads the data
 * if ForceOnAppearing asked for it, opens the asset and wires the overlay menu's action.
 * OnDisappearing detaches the handler, so the page reacts to network changes only while it is on
 * screen.
 */
using System;
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using LormeBex.Helper.ResourceData;
using LormeBex.Modules.ATS_Data;
using LormeBex.Modules.DMC1000Data;
using Torlalor.PowerCommand.MobileClient.Clients;
using Torlalor.PowerCommand.MobileClient.Models;
using GalaSoft.MvvmLight.Messaging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using LormeBex.Helper.CustomControl;
using LormeBex.Model;
using System.Globalization;

namespace LormeBex.Modules.SwitchLoadSourceData
{
    public partial class SwitchLoadSourceDataView : ContentPage, IMenuVisiblityHandler, IPageUtil
    {
        /// <summary>
        /// Typed by interface so the page works the same with either the DMC1000 or the ATS view
        /// model.
        /// </summary>
        I_ATS_BaseVM viewModel;

		SwitchDataType SwitchDataTypeGlobal;
        private Guid AssetIdGlobal;
        /// <summary>
        /// Set by ForceOnAppearing and consumed once by the next online OnAppearing.
        /// </summary>
        private bool IsBackRefresh = false;

        /// <summary>
        /// Built in the constructor, attached in OnAppearing and detached in OnDisappearing.
        /// </summary>
        private event Action<NetworkStatus> _handler;

        public static bool IsEntered { get; set; }

        public SwitchLoadSourceDataView(Guid AssetId, SwitchDataType switchDataType, AssetType assetType = AssetType.ATS)
        {
            InitializeComponent();
            AssetIdGlobal = AssetId;
            // Only PS0600 replaces the header text; every other asset type keeps the text set in
            // XAML.
            if (assetType == AssetType.PS0600)
            {
                PageHeaderText.Text = GetResourceData.GetResourceValueFromAppData("Utility_Data");
            }
            SwitchDataTypeGlobal = switchDataType;
			// A data type outside these four cases sends no page name.
			switch (switchDataType)
			{
				case SwitchDataType.Source1:
					App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_SOURCE1,
											 ScreenParams.ATS.ToString());
					break;
				case SwitchDataType.Source2:
					App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_SOURCE2,
											 ScreenParams.ATS.ToString());
					break;
				case SwitchDataType.SystemData:
					App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_SYSTEM_DATA,
											 ScreenParams.ATS.ToString());
					break;
				case SwitchDataType.LoadData:
					App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_LOAD,
											 ScreenParams.ATS.ToString());
					break;
			}
            NavigationPage.SetBackButtonTitle(this, "");
        
			// MasterControl gets the DMC1000 model; every other type, PS0600 included, gets an ATS
			// model created with AssetType.ATS.
			viewModel = (assetType== AssetType.MasterControl)? new DMC1000DataViewModel(AssetId, switchDataType): (I_ATS_BaseVM)new ATS_ViewModel(AssetId, switchDataType, AssetType.ATS);

			BindingContext = viewModel;
			menuControl.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
			menuControl.IsVisible = false;

			menuControl.PageName = PageIdentifier.SwitchLoadData;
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
					// Reloads only when the error on screen is the connection error, so a server
					// error banner stays until another action clears it.
					if (viewModel.ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")))
					{
						RefreshDataOnNetworkChange();
					}
				}
			};
			loadData.ItemSelected += LoadData_ItemSelected;
        }

        void LoadData_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        private void RefreshDataOnNetworkChange()
        {
            viewModel.IsErrorVisible = false;

            // A new NotifyTaskCompletion replaces the old one so that bindings observe the fresh
            // load.
            viewModel.SwitchLoadSourceData = new NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>>(viewModel.SwitchLoadSourceDataFunc(SwitchDataTypeGlobal));
        }
      
        public void ForceOnAppearing()
        {
            IsBackRefresh = true;
            OnAppearing();
        }

        protected override void OnAppearing()
        {
			base.OnAppearing();
			if (_handler != null || viewModel.DeviceNetwork != null)
			{
			    // Removing before adding keeps a single subscription when OnAppearing runs
			    // repeatedly.
			    viewModel.DeviceNetwork.ReachabilityChanged -= _handler;
			    viewModel.DeviceNetwork.ReachabilityChanged += _handler;
			}
            if (viewModel.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
			{
                viewModel.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                viewModel.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                viewModel.IsErrorVisible = true;
				// Returning here skips OpenAsset and the menu wiring until the page appears again
				// while online.
				return;
			}
            else if(IsBackRefresh)
            {
                IsBackRefresh = false;
                RefreshDataOnNetworkChange();
            }

            base.OnAppearing();
            viewModel.OpenAsset(AssetIdGlobal);
            // Reassigned on each appearance so menu selections reach this page's handler.
            menuControl.PageAction = StringMessageActionHandler;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (viewModel.DeviceNetwork!=null)
            {
                viewModel.DeviceNetwork.ReachabilityChanged -= _handler;
            }
        }

        private async void StringMessageActionHandler(ICustomMessage message)
        {
            menuControl.IsVisible = false;

            var handler = new NavigationMessageHandler();
            // The localized load-data title is passed along with the shared IsEntered flag.
            handler.StringMessageActionHandler(message, IsEntered, Navigation, AppData.ResourceManager.GetString("SwitchLoadData_LoadData", new CultureInfo(App.LanguagePreference)));
        }

        public void SetMenuVisiblity()
        {
            // An empty navigation stack leaves the menu's visibility unchanged.
            if (Navigation.NavigationStack.Count == 0)
            {
                return;
            }
            menuControl.IsVisible = !menuControl.IsVisible;
        }
	}
}
