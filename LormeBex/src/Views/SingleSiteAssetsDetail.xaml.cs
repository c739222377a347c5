using System;
using System.Collections.ObjectModel;
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using LormeBex.Model;
using LormeBex.ViewModel;
using LormeBex.Helper.ResourceData;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Views
{
	/// <summary>
	/// Site asset detail
	/// </summary>
	public partial class SingleSiteAssetsDetail : ContentPage, IMenuVisiblityHandler,IPageUtil
	{
		/// <summary>
		/// Instance of Site Details view model
		/// </summary>
		private SingleSiteAssetsViewModel singleSiteData;
		/// <summary>
		/// This field is static, so its value would be shared by every instance of the page.
		/// </summary>
		private static Action<bool> ChangeGridColumnWidth;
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
        /// <summary>
        /// Gets or sets the android title.
        /// </summary>
        /// <value>The android title.</value>
        public string AndroidTitle { get; set; }
        public SiteDetails SiteDetailsData { get; set; }
		/// <summary>
		/// Initializes a new instance of the <see cref="LormeBex.Views.SingleSiteAssetsDetail"/> class.
		/// </summary>
		/// <param name="cardViewSiteDetails">Card view site details.</param>
		public SingleSiteAssetsDetail(SiteDetails cardViewSiteDetails)
		{
			this.InitializeComponent();

			NavigationPage.SetBackButtonTitle(this, "");
			siteId = cardViewSiteDetails.SiteId;
			SiteName = cardViewSiteDetails.SiteName;
			Latitude = cardViewSiteDetails.SiteAddress.Latitude;
			Longitude = cardViewSiteDetails.SiteAddress.Longitude;

			this.SiteDetailsData = cardViewSiteDetails;
			// The view model is built with PageIdentifier.SingleSiteAssetsDetails and this page's
			// own site details, separate from any other page's.
			singleSiteData = new SingleSiteAssetsViewModel(cardViewSiteDetails,PageIdentifier.SingleSiteAssetsDetails,false,new System.Guid());
			BindingContext = singleSiteData;
			AndroidTitle = string.Empty;
            scroll.PageAction = StringMessageActionHandler;
            // The menu is given PageIdentifier.SingleSiteAssets rather than the detail identifier.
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
					// The handler reloads only when the banner in view is the connection banner.
					// Any other error header is left alone when the network returns.
					if (singleSiteData.ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")))
					{
						RefreshDataOnNetworkChange();
					}
				}
			};
		}

		/// <summary>
		/// Opens the detail page of the tapped asset
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Argument.</param>
		void assetListView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			var lv = sender as ListView;
			var selectedItem = new SingleAssetDetails();
			selectedItem = lv.SelectedItem as SingleAssetDetails;

			if (sender == null || selectedItem == null)
			{
				return;
			}
            // Genset assets open GenSets. A PS0600 asset keeps its own type, and every other
            // genset is opened as Genset.
            if (selectedItem.AssetKind.ToString() == AssetsData.GensetKind)
            {
                AssetType gensetType = AssetType.Genset;
                if (selectedItem.AssetType == AssetType.PS0600)
                {
                    gensetType = AssetType.PS0600;
                }

                if (Device.OS == TargetPlatform.Android)
                {
                    Navigation.PushAsync(new GenSets(selectedItem,gensetType));
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    Navigation.PushAsync(new GenSets(selectedItem, gensetType));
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
            else if (selectedItem.AssetKind.ToString() == AssetsData.ArrowUnitKind)
            {
                if (Device.OS == TargetPlatform.Android)
                {
                    Navigation.PushAsync(new GenSets(selectedItem, AssetType.Arrow,this.SiteDetailsData));
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    Navigation.PushAsync(new GenSets(selectedItem, AssetType.Arrow, this.SiteDetailsData));
                }
            }
            else if (selectedItem.AssetKind.ToString() == AssetsData.MasterControlKind)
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
            lv.SelectedItem = null;
        }

        /// <summary>
        /// Force onapppearing
        /// </summary>
        public void ForceOnAppearing()
        {
            OnAppearing();
        }

        /// <summary>
        /// On appearing callback
        /// </summary>
        protected override void OnAppearing()
        {
			// Adding on every appearance relies on OnDisappearing to remove it again.
			// It is removed first, so ForceOnAppearing does not add it once more.
			if (_handler != null || singleSiteData.DeviceNetwork != null)
            {
				singleSiteData.DeviceNetwork.ReachabilityChanged -= _handler;
				singleSiteData.DeviceNetwork.ReachabilityChanged += _handler;
            }

			// While offline, no load starts and the method returns before scroll.IsVisible is
			// reset.
			if (singleSiteData.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
			{
				singleSiteData.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
				singleSiteData.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
				singleSiteData.IsErrorVisible = true;
				return;
			}
			else
			{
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

		// Added new method to refresh the data-started
		private void RefreshDataOnNetworkChange()
		{
			singleSiteData.IsErrorVisible = false;
			// Status is read again because the reachability event may arrive before the connection
			// can be used. If it is still unreachable, the banner comes back.
			if (!singleSiteData.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
			{
				GetData();
			}
			else {
				singleSiteData.IsErrorVisible = true;
			}
				
		}
        // Added new method to refresh the data-ended

        /// <summary>
        /// Method for getting the sites data
        /// </summary>
        private void GetData()
		{
			if (singleSiteData != null)
			{
				singleSiteData.SingleSite = new NotifyTaskCompletion<ObservableCollection<SingleAssetDetails>>(singleSiteData.LoadAssetsData());
			}
			// GetData is the only place that calls base.OnAppearing, so pages that return early
			// skip it.
			base.OnAppearing();
		}

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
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
            if (this.Navigation.NavigationStack.Count == 0)
            {
                return;
            }
            this.scroll.IsVisible = !scroll.IsVisible;
        }
	}
}
