/*
 * Shows the acknowledged notifications of one asset: the page builds a SwitchAcknowledgedViewModel
 * from the asset Guid, makes it the BindingContext and reacts to network reachability. A
 * reachability handler built in the constructor is attached to the view model's DeviceNetwork in
 * OnAppearing and detached in OnDisappearing. When a reachable event arrives while ErrorHeader
 * holds the connection header, the handler starts a fresh load. The overlay menu is toggled by
 * SetMenuVisiblity, and its actions go through NavigationMessageHandler once the page has appeared
 * with a connection.
 */
using LormeBex.Helper.Common;
using LormeBex.Helper.CustomControl;
using LormeBex.Helper.Enum;
using LormeBex.Helper.ResourceData;
using LormeBex.Modules.SwitchAnnunciator;
using System;
using System.Globalization;
using System.Text;
using Xamarin.Forms;

namespace LormeBex.Modules.SwitchAcknowledged
{
    public partial class SwitchAcknowledgedView : ContentPage, IMenuVisiblityHandler,IPageUtil
    {
        /// <summary>
        /// Created once in the constructor and used as the BindingContext, so the handler and the
        /// lifecycle methods all act on this same instance.
        /// </summary>
        SwitchAcknowledgedViewModel viewModel;

        public SwitchAcknowledgedView(Guid AssetId)
        {
            InitializeComponent();
            App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_LIST_NOTIFICATIONS_ACK, ScreenParams.ATS.ToString());
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, String.Empty);
            viewModel = new SwitchAcknowledgedViewModel(AssetId);
            this.BindingContext = viewModel;
            // The menu overlay is black at 60% opacity and stays hidden until SetMenuVisiblity
            // flips it.
            menuControl.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            menuControl.IsVisible = false;
            menuControl.PageName = PageIdentifier.SwitchLoadData;
            // Comparing ErrorHeader with the connection header is how a connection error is told
            // apart from a load error, so only connection errors are reloaded on reconnect. The
            // view model's ErrorHeader starts with that connection header, so a reachable event
            // can also start a reload before any error has been shown.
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
            // Clearing the selection in the handler keeps rows from staying highlighted, and a
            // second tap on the same row raises ItemSelected again.
            loadData.ItemSelected += LoadData_ItemSelected;
        }

        private void LoadData_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// Hides the error block first; the new load can show it again if it fails or finds no
        /// connection.
        /// </summary>
        void RefreshDataOnNetworkChange()
        {
            viewModel.IsErrorVisible = false;
            viewModel.TransferSwitchAcknowledgedNotificationsList = new NotifyTaskCompletion<System.Collections.ObjectModel.ObservableCollection<Model.NotificationItemDetail>>(viewModel.GetActiveTransferSwitchAcknowledgedNotificationsData());
        }
       private event Action<NetworkStatus> _handler;
        /// <summary>
        /// Reruns the appearance logic (handler resubscription and the connectivity check) without
        /// a navigation event.
        /// </summary>
        public void ForceOnAppearing()
        {
            this.OnAppearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Removing before adding keeps exactly one subscription however often the page
            // appears, because removing a handler that is not attached does nothing.
            if (this._handler != null ||this.viewModel.DeviceNetwork!=null)
            {
                this.viewModel.DeviceNetwork.ReachabilityChanged -= this._handler;
                this.viewModel.DeviceNetwork.ReachabilityChanged += this._handler;
            }
                // Menu actions are wired only on an appearance that finds a connection.
                if (this.viewModel.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    this.viewModel.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    this.viewModel.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    this.viewModel.IsErrorVisible = true;
                }
                else
                {
                    menuControl.PageAction = StringMessageActionHandler;
                }
        }

        /// <summary>
        /// on seeting the menu to open or to close it calls a delegate in mainview to make the changes
        /// </summary>
        /// <param name="message">message that needs to be passed to the main view</param>
        async void StringMessageActionHandler(ICustomMessage message)
        {
            // The menu is hidden before the message is handed on for navigation.
            menuControl.IsVisible = false;
            NavigationMessageHandler messageHandle = new NavigationMessageHandler();
            //ID:1558479
            messageHandle.StringMessageActionHandler(message, SwitchAcknowledgedView.IsEntered, this.Navigation,AppData.ResourceManager.GetString("GeneratorSetNotificationsView_Acknowledge", new CultureInfo(App.LanguagePreference)));
        }

        /// <summary>
        /// on disappearing the current view model need to remove the subscribed function
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (this.viewModel.DeviceNetwork != null)
            {
                // Detaching stops a page that is off screen from reacting to connectivity changes.
                this.viewModel.DeviceNetwork.ReachabilityChanged -= this._handler;
            }
        }


        /// <summary>
        /// set the menu control to visible and invisible
        /// </summary>
        public void SetMenuVisiblity()
        {
            if (this.Navigation.NavigationStack.Count == 0)//ID:1555555  -stops invoking of menu
            {
                return;
            }
            menuControl.IsVisible = !menuControl.IsVisible;
        }
        /// <summary>
        /// Static, so one value is shared by every instance of this page and read when menu
        /// messages are handled.
        /// </summary>
        public static Boolean IsEntered { get ; set ; }
    }
}
