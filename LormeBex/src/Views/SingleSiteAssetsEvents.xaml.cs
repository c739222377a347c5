/*
 * Shows a site's New and Acknowledged notification headers and opens the matching notification
 * list when one of them is tapped. The constructor copies the site's fields, binds a
 * SingleSiteAssetsViewModel and builds a network handler. OnAppearing subscribes that handler,
 * then does one of two things. Offline, it shows the connection banner and stops. Online, it loads
 * both counts through GetData, which is the only place base.OnAppearing is called.
 * RefreshDataOnNetworkChange clears an old banner once the network is back, and OnDisappearing
 * removes the handler, so it runs only while the page is shown.
 */
using System;
using System.Linq;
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
	/// Single site assets events page .xaml.cs
	/// </summary>
	public partial class SingleSiteAssetsEvents : ContentPage, IMenuVisiblityHandler, IPageUtil
	{
		/// <summary>
		/// Instance of SiteAssetsEvents view model
		/// </summary>
		private SingleSiteAssetsViewModel singleSiteData;

		/// <summary>
		/// _handler object for checking the network
		/// </summary>
		Action<NetworkStatus> _handler;
        public Guid siteId { get; set; }
        public string SiteName { get; set; }
        public virtual System.Nullable<decimal> Latitude { get; set; }
        public virtual System.Nullable<decimal> Longitude { get; set; }
        /// <summary>
        /// Gets or sets the android title.
        /// </summary>
        /// <value>The android title.</value>
        public string AndroidTitle { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="LormeBex.Views.SingleSiteAssetsEvents"/> class.
        /// </summary>
        /// <param name="cardViewSiteDetails">Card view site details.</param>
		public SingleSiteAssetsEvents(SiteDetails cardViewSiteDetails)
		{
			this.InitializeComponent();
			NavigationPage.SetBackButtonTitle(this, "");
			siteId = cardViewSiteDetails.SiteId;
			SiteName = cardViewSiteDetails.SiteName;
			Latitude = cardViewSiteDetails.SiteAddress.Latitude;
			Longitude = cardViewSiteDetails.SiteAddress.Longitude;
			singleSiteData = new SingleSiteAssetsViewModel(cardViewSiteDetails,PageIdentifier.SingleSiteAssetsEvents, false, new System.Guid());
			BindingContext = singleSiteData;
			AndroidTitle = string.Empty;
            scroll.PageAction = StringMessageActionHandler;
            scroll.PageName = PageIdentifier.SingleSiteAssets;
            // An alpha of 0.6 on black darkens the page behind the menu overlay without hiding it.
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
					// A reconnect only reloads when the banner currently holds the connection
					// header, so any other error text stays on screen.
					if (singleSiteData.ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")))
					{
						RefreshDataOnNetworkChange();
					}
				}
			};
		}

		/// <summary>
        /// on click item listview 
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Arguments.</param>
        private async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
			var lv = sender as ListView;
			var selectedItem = lv.SelectedItem as HeaderTemplate;
            // The tapped item was already read on the line above, so clearing the selection here
            // drops only the row highlight.
            lv.SelectedItem = null;
			// HeaderTag values other than "New" and "Acknowledged" match no case, and the tap does
			// nothing.
			switch (selectedItem.HeaderTag)
			{
				case "New":
					// A New tap navigates only once the count task exists and NewCount is above
					// zero; with NewCount 0 the tap has no effect.
					if(singleSiteData.NewNotificationHeaderTemplate.TaskHeaderNotificationCount != null && singleSiteData.NewCount > 0)
					{
						// Android and iOS push the same page; on any other platform nothing is
						// pushed.
						if (Device.OS == TargetPlatform.Android) { 
							await this.Navigation.PushAsync(new SiteNewNotifications(siteId, SiteName));
						}
                    	else if (Device.OS == TargetPlatform.iOS)
                    	{
							await this.Navigation.PushAsync(new SiteNewNotifications(siteId, SiteName));
                    	}
					}
					break;
				case "Acknowledged":
					// Unlike the New case, this checks only the count and not the header's task.
					if(singleSiteData.AckCount > 0)
					{
						if (Device.OS == TargetPlatform.Android) { 
							await this.Navigation.PushAsync(new SiteAcknowledged(siteId, SiteName));
						}
						else if (Device.OS == TargetPlatform.iOS)
						{
							await this.Navigation.PushAsync(new SiteAcknowledged(siteId, SiteName));
						}
					}
					break;
			}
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
            // Removing before adding keeps a single subscription when ForceOnAppearing runs this
            // again while the page is already visible.
            if (_handler != null || singleSiteData.DeviceNetwork != null)
            {
                singleSiteData.DeviceNetwork.ReachabilityChanged -= _handler;
                singleSiteData.DeviceNetwork.ReachabilityChanged += _handler;
            }

			if (singleSiteData.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
			{
				singleSiteData.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
				singleSiteData.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
				singleSiteData.IsErrorVisible = true;
				// Returning here skips both hiding the menu and GetData, so base.OnAppearing is
				// not called while offline.
				return;
			}
			else
			{
				// A banner left from an earlier offline state goes through
				// RefreshDataOnNetworkChange, which hides it and checks the network again before
				// loading.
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
			// The banner is hidden first and shown again if the network is still unreachable;
			// ErrorHeader and ErrorText keep their earlier values either way.
			singleSiteData.IsErrorVisible = false;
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
		/// Method to get data from Session
		/// </summary>
		private void GetData()
		{
			// Both counts are started as separate tasks; the true call feeds the New header and
			// the false call feeds the acknowledged header.
			singleSiteData.NewNotificationHeaderTemplate.TaskHeaderNotificationCount = new NotifyTaskCompletion<string>(singleSiteData.GetNotificationCount(true));
			singleSiteData.acknowledgedHeaderTemplate.TaskHeaderNotificationCount = new NotifyTaskCompletion<string>(singleSiteData.GetNotificationCount(false));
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
			// The menu overlay is closed before NavigationMessageHandler acts on the message.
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
				// Without this removal the handler would keep changing the view model's banner and
				// reloading data after the page is gone.
				singleSiteData.DeviceNetwork.ReachabilityChanged -= this._handler;
			}
		}

		/// <summary>
		/// Method for setting the menu
		/// </summary>
		/// 
		public void SetMenuVisiblity()
		{
			// With an empty navigation stack the menu keeps its state; otherwise each call toggles
			// it.
			if (this.Navigation.NavigationStack.Count == 0)
			{
				return;
			}
            this.scroll.IsVisible = !scroll.IsVisible;
		}
	}
}
