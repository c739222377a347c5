/*
 * Shows the generator set events page for one asset. The page is bound to a GenSetDataViewModel
 * created for the events page, with its notification flag turned on. Tapping the New or
 * Acknowledged row in the list opens the matching notifications page for the asset, but only when
 * that row's count is above zero. The IsArrow constructor argument picks the analytics parameter
 * and is kept in IsArrowGlobal so the detail pages receive it too. The overlay menu in scroll is
 * shown or hidden by MenuPopup messages or by SetMenuVisiblity, and a choice made in it goes to
 * NavigationMessageHandler.
 */
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using LormeBex.Model;
using LormeBex.Modules.GeneratorSetAcknowledged;
using LormeBex.Modules.GeneratorSetNotifications;
using LormeBex.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using static LormeBex.App;
using Xamarin.Forms;

namespace LormeBex.Views
{
    /// <summary>
    /// Generator set events code behind
    /// </summary>
    public partial class GenSetEvents : ContentPage, IMenuVisiblityHandler
    {
        private string _assetName;
        

        public bool isRowAlredayTapped;

        private Guid _assetId;

        private Guid _siteId;

        private GenSetDataViewModel genSetData;

        /// <summary>
        /// Copy of the constructor's IsArrow argument, passed on to both notification detail pages.
        /// </summary>
        public bool IsArrowGlobal;

        /// <summary>
        /// Static, so one value is shared by every instance of this page; it is passed unchanged to
        /// NavigationMessageHandler.
        /// </summary>
        public static bool IsEntered
        {
            get;set;
        }

        public string AssetName
        {
            get
            {
                return _assetName;
            }
            set
            {
                _assetName = value;
            }
        }

        public Guid AssetId
        {
            get
            {
                return _assetId;
            }
            set
            {
                _assetId = value;
            }
        }

        public Guid SiteId
        {
            get
            {
                return _siteId;
            }
            set
            {
                _siteId = value;
            }
        }

        /// <summary>
        /// Contains the Android title
        /// </summary>
        public string AndroidTitle { get; set; }

        private event Action<NetworkStatus> _handler;

        /// <summary>
        /// Initializes a new instance of the <see cref="GenSetEvents"/> class
        /// </summary>
        /// <param name="assetDetails">Contains asset detail</param>
        /// <param name="IsArrow">Contains weather the item is for Arrow or not</param>
        public GenSetEvents(SingleAssetDetails assetDetails,bool IsArrow = false)
        {
            InitializeComponent();
            IsArrowGlobal = IsArrow;
            genSetData = new GenSetDataViewModel(assetDetails,LormeBex.Helper.Enum.PageIdentifier.GenSetEvents, AssetType.Genset);
            
            // Turns on the view model's notification flag before the view model becomes the
            // binding context.
            genSetData.IsNotificationVisible = true;
            
            this.BindingContext = genSetData;
            NavigationPage.SetBackButtonTitle(this, "");
            AssetName = assetDetails.AssetName;
            AssetId = assetDetails.AssetId;
            SiteId = assetDetails.SiteID;

            // The overlay is tagged with PageIdentifier.GeneratorSet and hidden over a black
            // backdrop at 0.6 alpha, with StringMessageActionHandler as its page action.
            scroll.PageName = PageIdentifier.GeneratorSet;
            this.scroll.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            this.scroll.IsVisible = false;
            AndroidTitle = string.Empty;
            Messenger.Default.Register<NotificationMessage>(
               this, RaiseEventAggregator);
            scroll.PageAction = StringMessageActionHandler;
            // The analytics event for the events screen carries ARROW when IsArrow is true and
            // GENSET otherwise.
            if (IsArrow)
            {
                App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_EVENTS, ScreenParams.ARROW.ToString());
            }
            else
            {
                App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_EVENTS, ScreenParams.GENSET.ToString());
            }
            
        }

        /// <summary>
        /// This method receives message from Event aggregator on overlay click
        /// </summary>
        /// <param name="notificationObject">Contains Sent message through event aggregator</param>
        private void RaiseEventAggregator(NotificationMessage notificationObject)
        {
            // Only MenuPopup messages count, and only while the navigation stack has pages. An
            // open overlay is closed, and a closed one opens only if this page is on top of the
            // stack, because every registered page gets the message.
            if (notificationObject.Notification != "MenuPopup" || this.Navigation.NavigationStack.Count == 0)
            {
                return;
            }

            if (this.scroll.IsVisible)
            {
                this.scroll.IsVisible = false;
                return;
            }

            if (this.Navigation.NavigationStack.Last() == (this))
            {
                this.scroll.IsVisible = true;
            }
        }

        /// <summary>
        /// Navigate to particular view
        /// </summary>
        /// <param name="message">Contains selected message</param>
        private async void StringMessageActionHandler(ICustomMessage message)
        {
            // Hides the overlay, then passes the message, the static IsEntered value, this page's
            // navigation and the Android title to a new NavigationMessageHandler.
            this.scroll.IsVisible = false;
            NavigationMessageHandler msgHandler = new NavigationMessageHandler();
            msgHandler.StringMessageActionHandler(message, IsEntered, this.Navigation, this.AndroidTitle);
        }

        /// <summary>
        /// Execute event click
        /// </summary>
        private async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            
            // The tapped row is read from the list's SelectedItem rather than from e.Item, and the
            // selection is then cleared so the row does not stay selected.
            var eventView = sender as ListView;
            
            var row = eventView.SelectedItem as HeaderTemplate;
            eventView.SelectedItem = null;
            // Only the New and Acknowledged header tags lead anywhere; any other tag falls out of
            // the switch with no action.
            switch (row.HeaderTag)
            {
                case "New":
                    {
                        // A New tap navigates only when the new header's notification count result
                        // is not null and NewCount is above zero; with a count of 0 the tap does
                        // nothing.
                        if(genSetData.newNotificationHeaderTemplate.TaskHeaderNotificationCount.Result != null)
                        {
                            if (this.genSetData.NewCount > 0)
                            {
                                // Both branches push the same page with the asset id, site id and
                                // arrow flag; on any other platform nothing is pushed.
                                if (Device.OS == TargetPlatform.Android)
                                {
                                    await Navigation.PushAsync(new GeneratorSetNotificationsView(this.AssetId, this.SiteId,this.IsArrowGlobal));
                                }
                                else if (Device.OS == TargetPlatform.iOS)
                                {
                                    await Navigation.PushAsync(new GeneratorSetNotificationsView(this.AssetId, this.SiteId, this.IsArrowGlobal));
                                }
                            }
                        }
                        
                        break;
                    }
                case "Acknowledged":
                    {
                        // Acknowledged needs AckCount above zero, and its page gets the asset id
                        // and arrow flag but not the site id.
                        if (this.genSetData.AckCount > 0)
                        {
                            if (Device.OS == TargetPlatform.Android)
                            {
                                await Navigation.PushAsync(new GeneratorSetAcknowledged(this.AssetId,this.IsArrowGlobal));
                            }
                            else if (Device.OS == TargetPlatform.iOS)
                            {
                                await Navigation.PushAsync(new GeneratorSetAcknowledged(this.AssetId, this.IsArrowGlobal));
                            }
                            
                        }
                        break;
                    }
            }
        }
        
        /// <summary>
        /// Show or hide menu
        /// </summary>
        public void SetMenuVisiblity()
        {
            // Called through IMenuVisiblityHandler; it toggles the overlay unless the navigation
            // stack is empty, without checking which page is on top.
            if (this.Navigation.NavigationStack.Count == 0)
            {
                return;
            }
            this.scroll.IsVisible = !this.scroll.IsVisible;
        }
    }
}
