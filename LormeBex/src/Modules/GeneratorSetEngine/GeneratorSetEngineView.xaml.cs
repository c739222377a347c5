/*
 * Shows engine data for one generator set asset by binding the page to a
 * GeneratorSetEngineViewModel built for that asset id. The page keeps one network-reachability
 * handler. It attaches the handler to the view model's DeviceNetwork in OnAppearing and detaches
 * it in OnDisappearing, so connectivity changes only act on the page while it is showing. Each
 * appearance, and each change to a reachable status, starts a fresh engine-data load. When the
 * device is offline the page shows the connection error texts instead. Menu actions go to a shared
 * NavigationMessageHandler.
 */
using LormeBex.Helper.Common;
using LormeBex.Helper.CustomControl;
using LormeBex.Helper.DependencyInterface;
using LormeBex.Helper.Enum;
using LormeBex.Helper.ResourceData;
using LormeBex.Model;
using LormeBex.Modules.GeneratorSetNotifications;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using Xamarin.Forms;

namespace LormeBex.Modules.GeneratorSetEngine
{
    public partial class GeneratorSetEngineView : ContentPage, IMenuVisiblityHandler, IPageUtil
    {
        #region Variable Declaration
        GeneratorSetEngineViewModel genSetData;
        Guid AssetIdGlobal;
        event Action<NetworkStatus> handler;
        #endregion

        #region Constructor
        public GeneratorSetEngineView(Guid AssetId)
        {
            InitializeComponent();
            AssetIdGlobal = AssetId;
            // Runs once per page construction, so a page that reappears or resumes does not report
            // this screen to analytics again.
            App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_ENGINE, ScreenParams.GENSET.ToString());
            NavigationPage.SetBackButtonTitle(this, "");

            genSetData = new GeneratorSetEngineViewModel(AssetId);
            BindingContext = genSetData;

            menuControl.PageName = PageIdentifier.GeneratorSet;
            menuControl.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6); //set each page background
            menuControl.PageAction = StringMessageActionHandler;


            // The handler is only built here and is not subscribed yet; OnAppearing adds it to
            // ReachabilityChanged. An unreachable status shows the connection error, and any other
            // status hides the error and reloads.
            handler = (param) =>
            {
                if (param.Equals(NetworkStatus.NotReachable))
                {
                    genSetData.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    genSetData.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    genSetData.IsErrorVisible = true;
                }
                else
                {
                    RefreshDataOnNetworkChange();
                }
            };

            loadData.ItemSelected += LoadData_ItemSelected;

        }

        #endregion

        #region Reset selected state of event
        /// <summary>
        /// Setting the selection back to null after every pick keeps tapped rows from staying
        /// highlighted.
        /// </summary>
        private void LoadData_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;

        }
        #endregion

        #region refresh on nwk change and onresume
        /// <summary>
        /// refresh data on network change
        /// </summary>
        private void RefreshDataOnNetworkChange()
        {
            genSetData.IsErrorVisible = false;
            // Replaces the bound task wrapper with a new load. Unlike OnAppearing, it does not
            // call OpenAsset.
            genSetData.GeneratorSetEngineDataItemDetailList = new NotifyTaskCompletion<ObservableCollection<AssetDataEngineItemDetail>>(genSetData.LoadGeneratorSetEngineData(null));


        }

        //on resume
        public void ForceOnAppearing()
        {
            // The handler is removed first because OnAppearing adds it again. Without this, a
            // resume while the page is already showing would attach the same delegate twice, and
            // each network change would then trigger two reloads.
            if (genSetData.DeviceNetwork != null)
            {
                genSetData.DeviceNetwork.ReachabilityChanged -= handler;
            }
            OnAppearing();
        }

        #endregion
        #region onpage events
        protected override void OnAppearing()
        {


            base.OnAppearing();

            if (handler != null || genSetData.DeviceNetwork != null)
            {
                genSetData.DeviceNetwork.ReachabilityChanged += handler;
            }

            // Connectivity is checked directly on every appearance, because the handler only
            // reacts to later changes.
            if (genSetData.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                genSetData.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                genSetData.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                genSetData.IsErrorVisible = true;
            }
            else
            {
                genSetData.GeneratorSetEngineDataItemDetailList = new NotifyTaskCompletion<ObservableCollection<AssetDataEngineItemDetail>>(genSetData.LoadGeneratorSetEngineData(null));
                // OpenAsset runs straight after the load is started and does not wait for it to
                // finish.
                genSetData.OpenAsset(AssetIdGlobal);

            }
            
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (genSetData.DeviceNetwork != null)
            {
                genSetData.DeviceNetwork.ReachabilityChanged -= handler;
            }
        }

        #endregion

        #region Menus visibilities
        /// <summary>
        /// To list the  bar button click handle
        /// and donot let the menu close if arrow data is selcted
        /// </summary>
        public void SetMenuVisiblity()
        {
            // With an empty navigation stack the menu is left as it is; otherwise each call flips
            // its visibility.
            if (Navigation.NavigationStack.Count == 0)
            {
                return;
            }
                menuControl.IsVisible = !menuControl.IsVisible;

        }
        #endregion

        /// <summary>
        /// Hides the menu, then hands the message to NavigationMessageHandler together with the
        /// IsEntered flag, this page's Navigation and the engine page title localized with
        /// App.LanguagePreference.
        /// </summary>
        private async void StringMessageActionHandler(ICustomMessage message)
        {
            menuControl.IsVisible = false;
            NavigationMessageHandler navigationMessageHandler = new NavigationMessageHandler();
            navigationMessageHandler.StringMessageActionHandler(message, IsEntered, Navigation,
                AppData.ResourceManager.GetString("GenSets_Engine", new CultureInfo(App.LanguagePreference)));
        }

        /// <summary>
        /// Will be used for navigation frequntly
        /// </summary>
        public static bool IsEntered { get; set; }

    }
}
