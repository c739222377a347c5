/*
 * Shows the generator set data page for one asset and sends taps on its five category rows
 * (alternators, engines, annunciators, source status and utility data) to detail pages keyed by
 * the asset id. Every tap handler follows the same steps with the shared isRowAlredayTapped flag:
 * it sets the flag, highlights the row through setSelectedBackgroundColor, waits in InActiveMenu,
 * pushes the detail page and then clears the flag. An overlay menu held in scroll is shown or
 * hidden by MenuPopup messages from the MVVM Light messenger or by SetMenuVisiblity, and a choice
 * made in it is passed to NavigationMessageHandler. The page binds to a GenSetDataViewModel built
 * from the asset details, and that view model's IsHeaderBusy flag blocks the back button.
 */
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using LormeBex.Model;
using LormeBex.Modules.GeneratorSetAcknowledged;
using LormeBex.Modules.GeneratorSetAlternator;
using LormeBex.Modules.GeneratorSetAnnunciator;
using LormeBex.Modules.GeneratorSetEngine;
using LormeBex.Modules.GeneratorSetNotifications;
using LormeBex.Modules.SwitchLoadSourceData;
using LormeBex.Modules.SwitchSourceStatus;
using LormeBex.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LormeBex.Views
{
    /// <summary>
    /// Generator set data view code behind
    /// </summary>
    public partial class GenSetDataViews : ContentPage, IMenuVisiblityHandler
    {
        private string _assetName;

        /// <summary>
        /// Set while a row tap is being handled, so later taps on any of the five rows return at
        /// once until the pushed page's navigation has completed.
        /// </summary>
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
        /// NavigationMessageHandler when an overlay menu choice is handled.
        /// </summary>
        public static bool IsEntered { get; set; }

        /// <summary>
        /// Contains the Android title
        /// </summary>
        public string AndroidTitle { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenSetDataViews"/> class
        /// </summary>
        /// <param name="assetDetails">Contains asset details</param>
        /// <param name="assetType">Contains asset type</param>
        public GenSetDataViews(SingleAssetDetails assetDetails,AssetType assetType=AssetType.Genset)
        {
            // Reports the single-asset data screen to the analytics service with the GENSET
            // parameter, whatever assetType is passed.
            App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_DATA, ScreenParams.GENSET.ToString());
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            AssetName = assetDetails.AssetName;
            AssetId = assetDetails.AssetId;
            SiteId = assetDetails.SiteID;
            // The view model receives the asset type given to the constructor, which defaults to
            // Genset; the data-visible flag is set on it after it becomes the binding context.
            genSetData = new GenSetDataViewModel(assetDetails, LormeBex.Helper.Enum.PageIdentifier.GenSetData,assetType);
            this.BindingContext = genSetData;
            genSetData.IsGenSetDataVisible = true;

            // Each row gets its own tap recognizer whose command calls the matching handler; the
            // handlers are async void, so the command returns before navigation finishes, and that
            // is why each handler guards with isRowAlredayTapped.
            stackAlternators.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    this.OnAlternatorClicked();
                })
            });

            stackEngines.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    this.EngineClicked();
                })
            });

            stackAnnunciators.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    this.AnnunciatorClicked();
                })
            });


            stackSourceStatus.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    this.SourceStatusClicked();
                })
            });


            stackUtilityData.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    this.UtilityDataClicked();
                })
            });

            // The overlay menu is tagged with PageIdentifier.GeneratorSet and starts hidden over a
            // black backdrop at 0.6 alpha.
            scroll.PageName = PageIdentifier.GeneratorSet;
            this.scroll.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            this.scroll.IsVisible = false;
            AndroidTitle = string.Empty;
            // Registers this page for every NotificationMessage sent through the default
            // messenger, and RaiseEventAggregator filters for MenuPopup; the overlay's PageAction
            // is set to StringMessageActionHandler.
            Messenger.Default.Register<NotificationMessage>(
               this, RaiseEventAggregator);
            scroll.PageAction = StringMessageActionHandler;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press, so the page cannot be left while the view
            // model reports its header as busy; otherwise the default back behaviour runs.
            return this.genSetData.IsHeaderBusy ? true : base.OnBackButtonPressed();
        }

        /// <summary>
        /// Execute Alternator Detail page view on alternator click
        /// </summary>
        private async void OnAlternatorClicked()
        {
            // A second tap that arrives while an earlier tap is still navigating is dropped here.
            if (isRowAlredayTapped)
            {
                return;
            }

            isRowAlredayTapped = true;




            // Highlights the tapped row, then InActiveMenu clears every highlight after 500 ms
            // before the alternator page is pushed, so the row stays marked for half a second.
            this.setSelectedBackgroundColor(stackAlternators);

            await this.InActiveMenu();
            // Both branches push the same page for the asset id; on a platform that is neither
            // Android nor iOS nothing is pushed, but the flag is still cleared below.
            if (Device.OS == TargetPlatform.Android)
            {
                await Navigation.PushAsync(new GeneratorSetAlternatorView(this.AssetId));
            }
            else if (Device.OS == TargetPlatform.iOS)
            {
                await Navigation.PushAsync(new GeneratorSetAlternatorView(this.AssetId));
            }
            // Cleared only after PushAsync completes, which lets taps on all rows through again.
            isRowAlredayTapped = false;


        }

        /// <summary>
        /// Execute Engine Detail page view on Engine click
        /// </summary>
        private async void EngineClicked()
        {

            if (isRowAlredayTapped)
            {
                return;
            }

            isRowAlredayTapped = true;


            this.setSelectedBackgroundColor(stackEngines);

            await this.InActiveMenu();
            if (Device.OS == TargetPlatform.Android)
            {
                await Navigation.PushAsync(new GeneratorSetEngineView(this.AssetId));
            }
            else if (Device.OS == TargetPlatform.iOS)
            {
                await Navigation.PushAsync(new GeneratorSetEngineView(this.AssetId));
            }

            isRowAlredayTapped = false;

        }

        /// <summary>
        /// Execute Source status Detail page view on Source status click
        /// </summary>
        private async void SourceStatusClicked()
        {
            if (isRowAlredayTapped)
            {
                return;
            }

            isRowAlredayTapped = true;


            this.setSelectedBackgroundColor(stackSourceStatus);

            await this.InActiveMenu();
            if (Device.OS == TargetPlatform.Android)
            {
                // Source status opens the switch source status page with the fixed PS0600 asset
                // type and the SourceStatus data type, whatever asset type this page was built
                // with.
                await Navigation.PushAsync(new SwitchSourceStatusView(AssetId, AssetType.PS0600, SwitchDataType.SourceStatus));
            }
            else if (Device.OS == TargetPlatform.iOS)
            {
                await Navigation.PushAsync(new SwitchSourceStatusView(AssetId, AssetType.PS0600, SwitchDataType.SourceStatus));
            }
            isRowAlredayTapped = false;
        }

        /// <summary>
        /// Execute utility data Detail page view on utility data click
        /// </summary>
        private async void UtilityDataClicked()
        {
            if (isRowAlredayTapped)
            {
                return;
            }

            isRowAlredayTapped = true;


            this.setSelectedBackgroundColor(stackUtilityData);

            await this.InActiveMenu();
            if (Device.OS == TargetPlatform.Android)
            {
                // Utility data opens the switch load source page for Source1, again with the fixed
                // PS0600 asset type.
                await Navigation.PushAsync(new SwitchLoadSourceDataView(AssetId, SwitchDataType.Source1,AssetType.PS0600));
            }
            else if (Device.OS == TargetPlatform.iOS)
            {
                await Navigation.PushAsync(new SwitchLoadSourceDataView(AssetId, SwitchDataType.Source1, AssetType.PS0600));
            }
            isRowAlredayTapped = false;
        }

        /// <summary>
        /// Set selecetd item background color
        /// </summary>
        /// <param name="stackSelected">Contains selected stack</param>
        private void setSelectedBackgroundColor(StackLayout stackSelected)
        {
            // Clearing all five rows first leaves at most one row highlighted; the chosen row then
            // gets the RGB (79, 112, 145) highlight.
            this.stackAlternators.BackgroundColor = Color.Transparent;
            this.stackEngines.BackgroundColor = Color.Transparent;
            this.stackAnnunciators.BackgroundColor = Color.Transparent;
            this.stackSourceStatus.BackgroundColor = Color.Transparent;
            this.stackUtilityData.BackgroundColor = Color.Transparent;
            stackSelected.BackgroundColor = Color.FromRgb(79,112,145);
        }

        /// <summary>
        /// Execute Annunciator Detail page view on annunciator click
        /// </summary>
        private async void AnnunciatorClicked()
        {
            if (isRowAlredayTapped)
            {
                return;
            }

            isRowAlredayTapped = true;


            this.setSelectedBackgroundColor(stackAnnunciators);

            await this.InActiveMenu();
            if (Device.OS == TargetPlatform.Android)
            {
                await Navigation.PushAsync(new GeneratorSetAnnunciatorView(this.AssetId));
            }
            else if (Device.OS == TargetPlatform.iOS)
            {
                await Navigation.PushAsync(new GeneratorSetAnnunciatorView(this.AssetId));
            }
            isRowAlredayTapped = false;
        }

        /// <summary>
        /// Inactive the menu
        /// </summary>
        private async Task InActiveMenu()
        {
            // The 500 ms wait keeps the selection highlight visible before every row is reset to
            // transparent; each tap handler awaits this before pushing a page.
            await Task.Delay(500);
            this.stackAlternators.BackgroundColor = Color.Transparent;
            this.stackEngines.BackgroundColor = Color.Transparent;
            this.stackAnnunciators.BackgroundColor = Color.Transparent;
            this.stackUtilityData.BackgroundColor = Color.Transparent;
            this.stackSourceStatus.BackgroundColor = Color.Transparent;
        }

        /// <summary>
        /// This method receives message from Event aggregator on overlay click
        /// </summary>
        /// <param name="notificationObject">Contains Sent message through event aggregator</param>
        private void RaiseEventAggregator(NotificationMessage notificationObject)
        {
            // Messages other than MenuPopup are ignored, and so is any message that arrives while
            // the navigation stack is empty.
            if (notificationObject.Notification != "MenuPopup" || this.Navigation.NavigationStack.Count == 0)
            {
                return;
            }

            // A MenuPopup that arrives while the overlay is open always closes it.
            if (this.scroll.IsVisible)
            {
                this.scroll.IsVisible = false;
                return;
            }

            // Every registered page receives the message, so a closed overlay opens only on the
            // page at the top of the stack; a page lower down leaves its overlay hidden.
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
            // navigation and the Android title (empty unless reassigned) to a new
            // NavigationMessageHandler.
            this.scroll.IsVisible = false;
            NavigationMessageHandler msgHandler = new NavigationMessageHandler();
            msgHandler.StringMessageActionHandler(message, IsEntered, this.Navigation, this.AndroidTitle);
        }

        /// <summary>
        /// Show or hide menu
        /// </summary>
        public void SetMenuVisiblity()
        {
            // Called through IMenuVisiblityHandler; it flips the overlay's visibility and does
            // nothing when the navigation stack is empty, and unlike RaiseEventAggregator it does
            // not check that this page is on top.
            if (this.Navigation.NavigationStack.Count  == 0)
            {
                return;
            }
            this.scroll.IsVisible = !this.scroll.IsVisible;
        }

    }
}
