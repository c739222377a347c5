/*
 * Shows annunciator data for one asset. The page picks a DMC1000DataViewModel for a MasterControl
 * asset and an ATS_ViewModel for any other type, and binds to it through I_ATS_BaseVM. As on the
 * acknowledged page, a reachability handler is subscribed on appearing and removed on
 * disappearing. A reachable event while the connection header is shown restarts
 * LoadAnnunciatorData. Each appearance with a connection also calls OpenAsset with the stored
 * asset Guid. ForceOnAppearing additionally marks the next online appearance for a reload.
 */
using LormeBex.Helper.CustomControl;
using LormeBex.Helper.Enum;
using LormeBex.Helper.ResourceData;
using LormeBex.Helper.Common;
using LormeBex.Helper;
using System;
using System.Text;
using Xamarin.Forms;
using LormeBex.Model;
using LormeBex.Modules.ATS_Data;
using LormeBex.Modules.DMC1000Data;
using System.Globalization;

namespace LormeBex.Modules.SwitchAnnunciator
{
    public partial class SwitchAnnunciatorView : ContentPage, IMenuVisiblityHandler,IPageUtil
    {
        /// <summary>
        /// instance of viewmodel
        /// </summary>
        I_ATS_BaseVM viewModel = null;
        /// <summary>
        /// Kept from the constructor so OnAppearing can pass the asset to OpenAsset on every
        /// appearance.
        /// </summary>
        Guid AssetIdGlobal;
        /// <summary>
        /// Set only by ForceOnAppearing and cleared by the first appearance that finds a
        /// connection, so one forced appearance causes at most one reload.
        /// </summary>
        bool IsBackRefresh;
        private event Action<NetworkStatus> _handler;

        /// <summary>
        /// SwitchAnnunciatorView constructor
        /// </summary>
        public SwitchAnnunciatorView(Guid AssetId,AssetType assetType=AssetType.ATS)
        {
            InitializeComponent();
            AssetIdGlobal = AssetId;
            App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_ANNOUNCIATOR, ScreenParams.ATS.ToString());
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, String.Empty);
            // Any type other than MasterControl, not only ATS, gets the ATS_ViewModel, which is
            // created with AssetType.ATS.
            viewModel = (assetType != AssetType.MasterControl) ? (new ATS_ViewModel(AssetId, SwitchDataType.AnnunciatorData, AssetType.ATS)) as I_ATS_BaseVM : (new DMC1000DataViewModel(AssetId, SwitchDataType.AnnunciatorData)) as I_ATS_BaseVM;
            this.BindingContext = viewModel;
            menuControl.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            menuControl.IsVisible = false;
            menuControl.PageName = PageIdentifier.SwitchAnnunciator;
            // A reachable event reloads only while ErrorHeader equals the connection header, so
            // errors of another kind are left for a manual refresh.
            _handler = (param) =>
            {
                if (param.Equals(NetworkStatus.NotReachable))
                {
                    this.viewModel.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    this.viewModel.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    this.viewModel.IsErrorVisible = true;
                }
                else
                {
                    if (this.viewModel.ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")))
                    {
                        RefreshDataOnNetworkChange();
                    }
                }
            };
            // Clearing the selection keeps rows unhighlighted and lets the same row be selected
            // again.
            loadData.ItemSelected += LoadData_ItemSelected;
        }

        private void LoadData_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        void RefreshDataOnNetworkChange()
        {
            viewModel.IsErrorVisible = false;
            // The new load task is wrapped and assigned to the bound TransferSwitchAnnunciator
            // property, so the list rebinds to the fresh result.
            viewModel.TransferSwitchAnnunciator = new NotifyTaskCompletion<System.Collections.ObjectModel.ObservableCollection<AssetDataAnnunciatorItemDetail>>(viewModel.LoadAnnunciatorData(null));
        }

        public void ForceOnAppearing()
        {
            // Set before OnAppearing runs so that this pass reloads the data if a connection is
            // found.
            IsBackRefresh = true;
            this.OnAppearing();
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (this._handler != null || this.viewModel.DeviceNetwork != null)
            {
                this.viewModel.DeviceNetwork.ReachabilityChanged -= this._handler;
                this.viewModel.DeviceNetwork.ReachabilityChanged += this._handler;
            }
                if (this.viewModel.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    this.viewModel.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    this.viewModel.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    this.viewModel.IsErrorVisible = true;
                }
                else
                {
                    // An offline forced appearance leaves the flag set, so the reload happens on
                    // the next appearance that has a connection.
                    if (IsBackRefresh)
                    {
                        IsBackRefresh = false;
                        RefreshDataOnNetworkChange();
                    }
                    // Runs on every appearance that finds a connection, after any forced reload
                    // has been started.
                    viewModel.OpenAsset(AssetIdGlobal);
                    menuControl.PageAction = StringMessageActionHandler;
            }
        }

        /// <summary>
        /// on seeting the menu to open or to close it calls a delegate in mainview to make the changes
        /// </summary>
        /// <param name="message">message that needs to be passed to the main view</param>
        async void StringMessageActionHandler(ICustomMessage message)
        {
            // The menu is closed before the message is passed on for navigation.
            menuControl.IsVisible = false;
           NavigationMessageHandler messageHandle = new NavigationMessageHandler();
            //ID:1558479
            messageHandle.StringMessageActionHandler(message, SwitchAnnunciatorView.IsEntered, this.Navigation, AppData.ResourceManager.GetString("GenSets_Annunciator", new CultureInfo(App.LanguagePreference)));
        }

        /// <summary>
        /// on disappearing the current view model need to remove the subscribed function
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (this.viewModel.DeviceNetwork != null)

            {
                // Unsubscribing stops a hidden page from reacting to reachability changes.
                this.viewModel.DeviceNetwork.ReachabilityChanged -= this._handler;
            }
        }

        /// <summary>
        /// set the menu control to visible and invisible
        /// </summary>
        public void SetMenuVisiblity()
        {
            // With an empty navigation stack, the menu is left as it is.
            if (this.Navigation.NavigationStack.Count == 0)//ID:1555555 -stops invoking of menu
            {
                return;
            }
            menuControl.IsVisible = !menuControl.IsVisible;
        }
       /// <summary>
       /// Static, so every instance of this page shares one value, which is passed along with menu
       /// messages.
       /// </summary>
       public static Boolean IsEntered { get; set; }
    }   
}
