/*
 * Page that shows maintenance data for one generator-set asset through a GenSetDataViewModel it
 * builds and binds. The overlay menu `scroll` starts hidden and is toggled by SetMenuVisiblity. A
 * chosen menu action hides the overlay and passes the message to NavigationMessageHandler along
 * with this page's Navigation, the static IsEntered flag and AndroidTitle.
 */
using LormeBex.Helper.Common;
using LormeBex.Helper.CustomControl;
using LormeBex.Helper.Enum;
using LormeBex.Model;
using LormeBex.ViewModel;
using Xamarin.Forms;

namespace LormeBex.Views
{
    public partial class Maintenance : ContentPage, IMenuVisiblityHandler
    {
        #region Properties

        private GenSetDataViewModel genSetData;

        public string AndroidTitle { get; set; }
        /// <summary>
        /// Static, so one value is shared by every Maintenance page and passed with each menu
        /// action.
        /// </summary>
        public static bool IsEntered { get; set; }

        #endregion

        #region Public Constructor

        /// <summary>
        /// Public constructor
        /// </summary>
        public Maintenance(SingleAssetDetails assetDetails)
        {
            InitializeComponent();
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "");

            genSetData = new GenSetDataViewModel(assetDetails, PageIdentifier.GenSetMaintenance, AssetType.Genset);

            BindingContext = genSetData;
            genSetData.IsNamePlateVisible = true;
            scroll.PageName = PageIdentifier.GeneratorSet;
            // An alpha of 0.6 over black dims the page behind the overlay menu.
            scroll.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            scroll.IsVisible = false;
            this.AndroidTitle = string.Empty;
            scroll.PageAction = StringMessageActionHandler;

            App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_MAINTENANCE, ScreenParams.ARROW.ToString());
        }

        #endregion

        #region Private Functions

        private async void StringMessageActionHandler(ICustomMessage message)
        {
            scroll.IsVisible = false;
            NavigationMessageHandler handler = new NavigationMessageHandler();
            handler.StringMessageActionHandler(message, Maintenance.IsEntered, this.Navigation, this.AndroidTitle);
        }

        public void SetMenuVisiblity()
        {
            // With an empty navigation stack the overlay is left as it is.
            if (this.Navigation.NavigationStack.Count == 0)
            {
                return;
            }
            scroll.IsVisible = !scroll.IsVisible;
        }
        #endregion
    }
}
