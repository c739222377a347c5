/*
 * Shows the generator set nameplate page for one asset, bound to a GenSetDataViewModel built for
 * the nameplate page with its nameplate flag turned on. Apart from the binding, the code reports
 * the screen to analytics and blocks the back button while the view model's header is busy. It
 * also runs the overlay menu in scroll, which MenuPopup messages or SetMenuVisiblity show or hide,
 * and passes choices made in it to NavigationMessageHandler.
 */
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using LormeBex.Model;
using LormeBex.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using static LormeBex.App;
using Xamarin.Forms;

namespace LormeBex.Views
{
    /// <summary>
    /// Generator set namePlate code behind
    /// </summary>
    public partial class GenSetNamePlate : ContentPage, IMenuVisiblityHandler
    {
        private string _assetName;
        

        public bool isRowAlredayTapped;

        private Guid _assetId;

        private Guid _siteId;

        private GenSetDataViewModel genSetData;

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
        /// Static, so one value is shared by every instance of this page; it is passed unchanged to
        /// NavigationMessageHandler.
        /// </summary>
        public static bool IsEntered
        {
            get;set;
        }

        /// <summary>
        /// Contains the Android title
        /// </summary>
        public string AndroidTitle { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenSetNamePlate"/> class
        /// </summary>
        /// <param name="assetDetails">Contains asset details</param>
        public GenSetNamePlate(SingleAssetDetails assetDetails, bool IsArrow = false)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            AssetName = assetDetails.AssetName;
            AssetId = assetDetails.AssetId;
            SiteId = assetDetails.SiteID;
            genSetData = new GenSetDataViewModel(assetDetails, LormeBex.Helper.Enum.PageIdentifier.GenSetNamePlate, AssetType.Genset);
            
            this.BindingContext = genSetData;
            genSetData.IsNamePlateVisible = true;

            scroll.PageName = PageIdentifier.GeneratorSet;
            this.scroll.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            this.scroll.IsVisible = false;
            AndroidTitle = string.Empty;
            Messenger.Default.Register<NotificationMessage>(
               this, RaiseEventAggregator);
            scroll.PageAction = StringMessageActionHandler;
            // IsArrow is used only here, to send ARROW rather than GENSET with the nameplate
            // screen event; it is not stored.
            if (IsArrow)
            {
                App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_NAMEPLATE, ScreenParams.ARROW.ToString());
            }
            else
            {
                App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_NAMEPLATE, ScreenParams.GENSET.ToString());
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the back press while the header is busy, so the page stays
            // open; otherwise the default back handling runs.
            return this.genSetData.IsHeaderBusy ? true : base.OnBackButtonPressed();
        }

        /// <summary>
        /// This method receives message from Event aggregator on overlay click
        /// </summary>
        /// <param name="notificationObject">Contains Sent message through event aggregator</param>
        private void RaiseEventAggregator(NotificationMessage notificationObject)
        {
            // Ignores messages other than MenuPopup, and any message while the stack is empty. An
            // open overlay is closed, and a closed one opens only when this page is at the top of
            // the stack, because all registered pages receive the same message.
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
            // The overlay is hidden first; then the message, the static IsEntered value, the
            // navigation and the Android title go to a new NavigationMessageHandler.
            this.scroll.IsVisible = false;
            NavigationMessageHandler msgHandler = new NavigationMessageHandler();
            msgHandler.StringMessageActionHandler(message, IsEntered, this.Navigation, this.AndroidTitle);
        }

        /// <summary>
        /// Show or hide menu
        /// </summary>
        public void SetMenuVisiblity()
        {
            // Toggles the overlay unless the navigation stack is empty; no check is made that this
            // page is on top.
            if (this.Navigation.NavigationStack.Count == 0)
            {
                return;
            }
            this.scroll.IsVisible = !this.scroll.IsVisible;
        }
    }
}
