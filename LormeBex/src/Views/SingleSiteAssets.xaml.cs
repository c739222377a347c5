using System;
using System.Collections.ObjectModel;
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using LormeBex.Model;
using LormeBex.ViewModel;
using LormeBex.Helper.ResourceData;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeBex.Views
{
    public partial class SingleSiteAssets : ContentPage, IMenuVisiblityHandler, IPageUtil
    {
        /// <summary>
        /// Instance of Site Details view model
        /// </summary>
        private SingleSiteAssetsViewModel singleSiteData;

        /// <summary>
        /// _handler object for checking the network
        /// </summary>
        Action<NetworkStatus> _handler;

        /// <summary>
        /// Gets or sets the latitude part of the geographic location
        /// </summary>
        /// <value>The decimal value of the latitude</value>
        public virtual System.Nullable<decimal> Latitude { get; set; }

        /// <summary>
        /// Gets or sets the longitude part of the geographic location
        /// </summary>
        /// <value>The decimal value of the longitude</value>
        public virtual System.Nullable<decimal> Longitude { get; set; }
        public Guid siteId { get; set; }
        public string SiteName { get; set; }
        public SiteDetails SiteDetailsData { get; set; }
        /// <summary>
        /// Gets or sets the android title.
        /// </summary>
        /// <value>The android title.</value>
        public string AndroidTitle { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="LormeBex.Views.SingleSiteAssets"/> class.
        /// </summary>
        /// <param name="cardViewSiteDetails">Card view site details.</param>
        public SingleSiteAssets(SiteDetails cardViewSiteDetails)
        {
            this.InitializeComponent();

            App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_SITE_DETAILS);
            
            NavigationPage.SetBackButtonTitle(this, "");
            lblAccountName.Text = cardViewSiteDetails.AccountName;
            SiteDetailsData = cardViewSiteDetails;
            siteId = cardViewSiteDetails.SiteId;
            SiteName = cardViewSiteDetails.SiteName;
            Latitude = cardViewSiteDetails.SiteAddress.Latitude;
            Longitude = cardViewSiteDetails.SiteAddress.Longitude;
            singleSiteData = new SingleSiteAssetsViewModel(cardViewSiteDetails, PageIdentifier.SingleSiteAssets, false, new System.Guid());
            BindingContext = singleSiteData;
            AndroidTitle = string.Empty;
            scroll.PageAction = StringMessageActionHandler;
            scroll.PageName = PageIdentifier.SingleSiteAssets;
            this.scroll.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            scroll.IsVisible = false;

            //Handle network change event
            _handler = param =>
            {
                if (param.Equals(NetworkStatus.NotReachable))
                {
                    singleSiteData.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    singleSiteData.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    singleSiteData.IsErrorVisible = true;
                }
                else
                {
                    if (singleSiteData.ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")))
                    {
                        RefreshDataOnNetworkChange();

                    }
                }
            };
        }

        void ListSensorData_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var listView = (ListView)sender;
            listView.SelectedItem = null;
        }
      
        private void assetListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // lv is dereferenced before the null check on sender below, so that check cannot guard
            // this line.
            var lv = sender as ListView;
            var selectedItem = new SingleAssetDetails();
            selectedItem = lv.SelectedItem as SingleAssetDetails;

            if (sender == null || selectedItem == null)
            {
                return;
            }
            // AssetKind is compared by its string form, so only kinds equal to GensetKind or
            // TransferSwitchKind open a page; any other kind does nothing except clear the
            // selection.
            if (selectedItem.AssetKind.ToString() == AssetsData.GensetKind)
            {
                if (Device.OS == TargetPlatform.Android)
                {
                    Navigation.PushAsync(new GenSets(selectedItem, AssetType.Genset));
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    Navigation.PushAsync(new GenSets(selectedItem, AssetType.Genset));
                }
            }
            else if (selectedItem.AssetKind.ToString() == AssetsData.TransferSwitchKind)
            {
                if (Device.OS == TargetPlatform.Android)
                {
                    Navigation.PushAsync(new ActiveTransferSwitch(selectedItem));
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    Navigation.PushAsync(new ActiveTransferSwitch(selectedItem));
                }
            }
            // Clearing the selection lets the same asset be tapped again after coming back to this
            // page.
            lv.SelectedItem = null;
        }

        /// <summary>
        /// Force onapppearing
        /// </summary>
        public void ForceOnAppearing()
        {
            // Runs the same network check and data load as a real appearance, including adding the
            // reachability handler.
            OnAppearing();
        }

        /// <summary>
        /// On appearing callback
        /// </summary>
        protected override void OnAppearing()
        {
            // The handler is added on every appearance and removed in OnDisappearing, so each
            // visible period holds one subscription. It is removed first, so ForceOnAppearing
            // does not add it again.
            if (this._handler != null || singleSiteData.DeviceNetwork != null)
            {
                singleSiteData.DeviceNetwork.ReachabilityChanged -= this._handler;
                singleSiteData.DeviceNetwork.ReachabilityChanged += this._handler;
            }


            // While offline the page shows the connection banner and returns early, so no data
            // load starts and the menu overlay keeps its current visibility.
            if (singleSiteData.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                singleSiteData.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                singleSiteData.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                singleSiteData.IsErrorVisible = true;
                return;
            }
            else
            {
                // A banner left from an earlier offline state goes through
                // RefreshDataOnNetworkChange, which hides it and loads the data.
                if (singleSiteData.IsErrorVisible)
                {
                    RefreshDataOnNetworkChange();
                }
                else
                {
                   GetData();
                }
               
            }
            scroll.IsVisible = false;
        }

        /// <summary>
        /// On this page this hides the banner and loads the assets through GetData when the
        /// network is reachable, or shows the banner again otherwise.
        /// </summary>
        private void RefreshDataOnNetworkChange()
        {
            singleSiteData.IsErrorVisible = false;
            if (singleSiteData.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                singleSiteData.IsErrorVisible = true;
            }
            else
            {
                GetData();
            }
                
        }

        /// <summary>
        /// Method for getting the sites data
        /// </summary>
        private void GetData()
        {
            if (singleSiteData != null)
            {
                // NotifyTaskCompletion wraps the load task so the bound view can follow its
                // progress and result.
                singleSiteData.SingleSite = new NotifyTaskCompletion<ObservableCollection<SingleAssetDetails>>(singleSiteData.LoadAssetsData());
            }
            // base.OnAppearing runs only on this path, so the offline path skips the base call.
            base.OnAppearing();
        }

        /// <summary>
        /// Method for hiding the menu
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">argument</param>
        private void HideMenu(object sender, EventArgs e)
        {
            scroll.IsVisible = false;
        }

        /// <summary>
        /// Delegate Action String method
        /// </summary>
        /// <param name="message">message string</param>
        private async void StringMessageActionHandler(ICustomMessage message)
        {
            scroll.IsVisible = false;
            NavigationMessageHandler sample = new NavigationMessageHandler();
            sample.StringMessageActionHandler(message, false, Navigation, AndroidTitle);
        }

        /// <summary>
        /// On disppearing delegate
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (singleSiteData.DeviceNetwork != null)
            {
                singleSiteData.DeviceNetwork.ReachabilityChanged -= this._handler;
            }
        }

        /// <summary>
        /// Method for setting the menu
        /// </summary>
        /// 
        public void SetMenuVisiblity()
        {
            // A page that is not on a navigation stack does not toggle the menu.
            if (this.Navigation.NavigationStack.Count == 0)
            {
                return;
            }
            this.scroll.IsVisible = !scroll.IsVisible;
        }
    }
}
