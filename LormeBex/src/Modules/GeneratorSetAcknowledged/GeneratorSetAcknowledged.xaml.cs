/*
 * Shows the acknowledged notifications of one asset from the last 30 days, with a connection or
 * error banner, pull-to-refresh and a slide-in menu. The page builds a view model that starts
 * loading as soon as it is constructed. The model wraps the load task in a NotifyTaskCompletion so
 * the list binds to the result when it arrives. The page subscribes to the model's DeviceNetwork
 * reachability event while visible and unsubscribes when hidden, so network changes can reload
 * data. ErrorHeader does double duty as state: while it holds the connection header text, the
 * reachability handler reloads and the refresh command skips reloading.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using LormeBex.Helper.DependencyInterface;
using LormeBex.Helper.Common;
using LormeBex.Helper.CustomControl;
using LormeBex.Model;
using GalaSoft.MvvmLight;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Torlalor.PowerCommand.MobileClient.Models;
using Torlalor.PowerCommand.MobileClient.Clients;
using System.Globalization;

namespace LormeBex.Modules.GeneratorSetAcknowledged
{
    public partial class GeneratorSetAcknowledged : ContentPage, IMenuVisiblityHandler, IPageUtil
    {
        GeneratorSetAcknowledgedViewModel viewModel;

        /// <summary>
        /// Static, so the value is shared by every instance of this page and is passed on to the
        /// navigation handler when a menu action runs.
        /// </summary>
        public static bool IsEntered { get; set; }

        /// <summary>
        /// IsArrow only picks the analytics tag (ARROW or GENSET) for the page name here and for
        /// the load timing in the view model.
        /// </summary>
        public GeneratorSetAcknowledged(Guid AssetId, bool IsArrow = false)
        {
            InitializeComponent();

            if (IsArrow)
            {
                App.DataAnalyticsServiceHandle.SendPageName(Helper.Enum.ScreenTags.SCR_LIST_NOTIFICATIONS_ACK, Helper.Enum.ScreenParams.ARROW.ToString());
            }
            else
            {
                App.DataAnalyticsServiceHandle.SendPageName(Helper.Enum.ScreenTags.SCR_LIST_NOTIFICATIONS_ACK, Helper.Enum.ScreenParams.GENSET.ToString());
            }
            NavigationPage.SetBackButtonTitle(this, "");
            // Loading starts inside the view model constructor, before the page appears or
            // subscribes to network changes.
            viewModel = new GeneratorSetAcknowledgedViewModel(AssetId, IsArrow);
            this.BindingContext = viewModel;

            // Black at 60% opacity, so the hidden menu later shows as a dimming overlay over the
            // list.
            this.menuControl.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            this.menuControl.IsVisible = false;

            this.menuControl.PageName = Helper.Enum.PageIdentifier.GeneratorSetAcknowledged;

            // Built once per page and attached in OnAppearing. Losing the network shows the
            // connection banner. Any other status reloads only while ErrorHeader still holds the
            // connection header. Because _errorHeader starts as that text, a reachable event
            // reloads unless a generic error banner has replaced it.
            _handler = new Action<LormeBex.Helper.Enum.NetworkStatus>(param =>
            {
                if (param.Equals(LormeBex.Helper.Enum.NetworkStatus.NotReachable))
                {
                    viewModel.ErrorHeader = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    viewModel.ErrorText = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    viewModel.IsErrorVisible = true;
                }
                else
                {
                    if (viewModel.ErrorHeader.Equals(LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")))
                    {
                        RefreshDataOnNetworkChange();
                    }
                }
            });

            // Selection is cleared straight away, so a tapped row keeps no highlight and can be
            // tapped again.
            this.loadData.ItemSelected += LoadData_ItemSelected;
        }

        private void LoadData_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }

        /// <summary>
        /// Replaces the whole NotifyTaskCompletion rather than refilling the list, so the binding
        /// is notified through the property setter and shows the new result when the task ends.
        /// </summary>
        private void RefreshDataOnNetworkChange()
        {
            viewModel.IsErrorVisible = false;
            viewModel.GeneratorSetAcknowledgedNotificationsList = new NotifyTaskCompletion<ObservableCollection<LormeBex.Model.NotificationItemDetail>>(viewModel.GeneratorSetAcknowledgedNotificationsData());
        }

        event Action<LormeBex.Helper.Enum.NetworkStatus> _handler;

        /// <summary>
        /// Public entry so callers can rerun the appearing logic without a real navigation event.
        /// </summary>
        public void ForceOnAppearing()
        {
            this.OnAppearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Removing before adding keeps a single subscription when the page appears more than
            // once. _handler is always set by the constructor.
            if (_handler != null || viewModel.DeviceNetwork != null)
                viewModel.DeviceNetwork.ReachabilityChanged -= _handler;
                viewModel.DeviceNetwork.ReachabilityChanged += _handler;

            // When offline, the method returns before PageAction is assigned, so menu actions stay
            // as previously set until the page appears while online.
            if (viewModel.DeviceNetwork.InternetConnectionStatus().Equals(LormeBex.Helper.Enum.NetworkStatus.NotReachable))
            {
                viewModel.ErrorHeader = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                viewModel.ErrorText = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                viewModel.IsErrorVisible = true;
                return;
            }

            menuControl.PageAction = this.StringMessageActionHandler;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Detaches the handler so a hidden page no longer reloads or changes its banner on
            // network changes.
            if (viewModel.DeviceNetwork != null)
                viewModel.DeviceNetwork.ReachabilityChanged -= _handler;
        }

        /// <summary>
        /// Hides the menu, then hands the message to a NavigationMessageHandler along with
        /// IsEntered, this page's navigation and the localized "GeneratorSetAck_Acknowledged"
        /// title.
        /// </summary>
        private async void StringMessageActionHandler(ICustomMessage message)
        {
            this.menuControl.IsVisible = false;
            NavigationMessageHandler navigationMessageHandler = new NavigationMessageHandler();
            navigationMessageHandler.StringMessageActionHandler(message, IsEntered, this.Navigation,
                LormeBex.Helper.ResourceData.AppData.ResourceManager.GetString("GeneratorSetAck_Acknowledged", new CultureInfo(App.LanguagePreference)));
        }

        /// <summary>
        /// Toggles the menu overlay and does nothing while the navigation stack is empty.
        /// </summary>
        public void SetMenuVisiblity()
        {
            if (Navigation.NavigationStack.Count.Equals(0))
            {
                return;
            }
            this.menuControl.IsVisible = !this.menuControl.IsVisible;
        }
    }

    class GeneratorSetAcknowledgedViewModel : ViewModelBase
    {
        /// <summary>
        /// Chooses between the ARROW_DATA and GENSET_DATA timing labels after a load.
        /// </summary>
        bool IsArrowGlobal;

        /// <summary>
        /// Starts as the connection header text, and the page handler and refresh command compare
        /// against that text.
        /// </summary>
        string _errorHeader = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");

        string _errorText = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");

        bool _isBusy;

        Command refreshCommand;

        bool _isErrorVisible;

        string _updateTime;

        private NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>> _generatorSetAcknowledgedNotificationsList;
        bool _isEmptyNotificationVisible;
        bool _isNotificationVisible;
        bool _isAssetsVisible;
        Guid _assetId;

        /// <summary>
        /// DeviceNetwork must be set before the load starts, because the load reads it at once. The
        /// visibility flags are set first and are replaced when the load ends.
        /// </summary>
        public GeneratorSetAcknowledgedViewModel(Guid AssetsId, bool IsArrow = false)
        {
            IsArrowGlobal = IsArrow;
            DeviceNetwork = DependencyService.Get<LormeBex.Helper.DependencyInterface.INetwork>();
            AssetId = AssetsId;
            IsEmptyNotificationVisible = false;
            IsNotificationVisible = true;
            GeneratorSetAcknowledgedNotificationsList = new NotifyTaskCompletion<ObservableCollection<LormeBex.Model.NotificationItemDetail>>(GeneratorSetAcknowledgedNotificationsData());
            UpdateTime = LormeBex.Helper.ResourceData.AssetsData.ResourceManager.GetString("LoadingData", new CultureInfo(App.LanguagePreference));
        }


        /// <summary>
        /// Returns null when offline or on an API response error, and in those cases leaves the
        /// visibility flags unchanged. After any other exception it returns whatever records were
        /// gathered before the failure and still updates the flags. On success it returns only the
        /// acknowledged events.
        /// </summary>
        public async Task<ObservableCollection<NotificationItemDetail>> GeneratorSetAcknowledgedNotificationsData()
        {
            ObservableCollection<NotificationItemDetail> records = new ObservableCollection<NotificationItemDetail>();
            try
            {
                long TimeStart = DateTime.Now.Ticks;

                if (DeviceNetwork.InternetConnectionStatus().Equals(LormeBex.Helper.Enum.NetworkStatus.NotReachable))
                {
                    ErrorHeader = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    ErrorText = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    IsErrorVisible = true;
                    return null;
                }
                // The token is refreshed before the events call so the request carries a current
                // token.
                await App.UpdateAuthTokenIfExpired();

                // The window is 30 days back from now in UTC. Times are converted to local time
                // per item below.
                var events = await App.User.Assets.GetEventsAsync(AssetId, DateTime.UtcNow.AddDays(-30));

                // counter rises only for added items, so AutomationIds run AssetAckNotify_0, _1,
                // _2 with no gaps, even when unacknowledged events are skipped between them.
                int counter = 0;
                foreach (var item in events)
                {
                    LormeBex.Model.NotificationItemDetail notificationItemDetail = new LormeBex.Model.NotificationItemDetail();
                    DateTime dateTime = DependencyService.Get<ITimeConverter>().ConvertUTCToLocalTimeZone(item.Timestamp);
                    notificationItemDetail.Time = dateTime.ToString("hh:mm tt");
                    notificationItemDetail.AutomationId = "AssetAckNotify_" + counter;
                    notificationItemDetail.Date = dateTime.ToString("MM/dd/yyyy");
                    notificationItemDetail.AssetKind = "Switch";
                    notificationItemDetail.EventId = item.EventId;
                    notificationItemDetail.deviceId = item.DeviceId;
                    notificationItemDetail.EventCode = item.Code;
                    notificationItemDetail.Status = item.Severity.ToString();
                    // A 200-character message keeps its first 160 characters. A null or empty
                    // message is stored as it is.
                    notificationItemDetail.StatusText = (!string.IsNullOrEmpty(item.Message)) ? (item.Message.Length > 160 ? item.Message.Remove(160) : item.Message) : item.Message;
                    notificationItemDetail.SourceId = item.SourceId;
                    switch (item.Severity)
                    {
                        case Severity.Fault:
                            // Fault and Error share the same icon. Any severity not listed here
                            // leaves StatusIcon unset.
                            notificationItemDetail.StatusIcon = "FaultShutdownIcon.png";
                            break;
                        case Severity.Error:
                            notificationItemDetail.StatusIcon = "FaultShutdownIcon.png";
                            break;
                        case Severity.Information:
                            notificationItemDetail.StatusIcon = "InformationalIcon.png";
                            break;
                        case Severity.Normal:
                            notificationItemDetail.StatusIcon = "NoFaultIcon.png";
                            break;
                        case Severity.Warning:
                            notificationItemDetail.StatusIcon = "WarningIcon.png";
                            break;
                        default:
                            break;
                    }
                    // Every field is filled first, but only acknowledged events reach the list.
                    if (item.Acknowledged == true)
                    {
                        records.Add(notificationItemDetail);
                        counter++;
                    }
                }
                // The localized "Updated_at" text is followed by the current local time in
                // hh:mm:ss tt form. For example, 14:05:09 shows as 02:05:09 PM.
                UpdateTime = string.Format(LormeBex.Helper.ResourceData.AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
                long TimeEnd = DateTime.Now.Ticks;
                if (IsArrowGlobal)
                {
                    // The elapsed time is cast to whole seconds, so a 2.7 second load is reported
                    // as 2.
                    App.DataAnalyticsServiceHandle.SendTimings(Helper.Enum.ScreenTags.SCR_LIST_NOTIFICATIONS_ACK, (long)TimeSpan.FromTicks(TimeEnd - TimeStart).TotalSeconds, Helper.Enum.TimingVariable.DATA_LOAD, Helper.Enum.TimingLabel.ARROW_DATA);
                }
                else
                {
                    App.DataAnalyticsServiceHandle.SendTimings(Helper.Enum.ScreenTags.SCR_LIST_NOTIFICATIONS_ACK, (long)TimeSpan.FromTicks(TimeEnd - TimeStart).TotalSeconds, Helper.Enum.TimingVariable.DATA_LOAD, Helper.Enum.TimingLabel.GENSET_DATA);
                }
            }
            catch (WebApiProxyResponseException exceptionResponse)
            {
                // A 401 shows no banner, but it is still logged locally and sent to analytics like
                // any other response error.
                if ((int)exceptionResponse.StatusCode != 401)
                {
                    ErrorHeader = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;
                }
                LormeBex.Repository.ExceptionModel exceptionModel = new LormeBex.Repository.ExceptionModel()
                {
                    ExceptionOrigin = "GeneratorSetAcknowledgedViewModel:GeneratorSetAcknowledgedNotificationsData",
                    ExceptionMessage = "Exception occured during fetching data for notifications",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(exceptionResponse, DateTime.Now);
                return null;
            }
            catch (Exception exception)
            {
                ErrorHeader = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                LormeBex.Repository.ExceptionModel exceptionModel = new LormeBex.Repository.ExceptionModel()
                {
                    ExceptionOrigin = "GeneratorSetAcknowledgedViewModel:GeneratorSetAcknowledgedNotificationsData",
                    ExceptionMessage = "Exception occured during fetching data for notifications",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(exception, DateTime.Now);
            }
            // Empty and non-empty results switch between the empty-state view and the list view.
            if (records.Count == 0)
            {
                IsEmptyNotificationVisible = true;
                IsNotificationVisible = false;
            }
            else
            {
                IsEmptyNotificationVisible = false;
                IsNotificationVisible = true;
            }
            return records;
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                Set<bool>(ref _isBusy, value);
            }
        }

        public Command RefreshCommand
        {
            get
            {
                // Created on first access. Its CanExecute reads IsBusy, so ChangeCanExecute must
                // be called after IsBusy changes for bound controls to update.
                return refreshCommand ?? (refreshCommand = new Command(OnInvokeRefreshCommand, () => !IsBusy));
            }
        }

        private void OnInvokeRefreshCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            RefreshCommand.ChangeCanExecute();

            // Skips reloading only while the connection banner is showing, meaning ErrorHeader
            // holds the connection text and IsErrorVisible is true. Any other state, including a
            // generic error, reloads.
            if (!ErrorHeader.Equals(LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")) || !IsErrorVisible)
            {
                IsErrorVisible = false;

                GeneratorSetAcknowledgedNotificationsList =
                 new NotifyTaskCompletion<ObservableCollection<LormeBex.Model.NotificationItemDetail>>(GeneratorSetAcknowledgedNotificationsData()
                 );
                // The handler is attached after the load task has already started, so it only sees
                // property changes raised after this line.
                GeneratorSetAcknowledgedNotificationsList.PropertyChanged += GeneratorSetAcknowledgedNotificationsList_PropertyChanged;

            }
            // The load is not awaited, so IsBusy returns to false as soon as the task has been
            // started, not when it finishes.
            IsBusy = false;
            RefreshCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Clears IsBusy when the wrapped task reports cancelled, faulted or not completed.
        /// Completed tasks leave it unchanged.
        /// </summary>
        private void GeneratorSetAcknowledgedNotificationsList_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var batchTask = sender as NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>>;
            if (batchTask == null)
                return;
            if (batchTask.IsCanceled || batchTask.IsFaulted || batchTask.IsNotCompleted)
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Resolved from the DependencyService in the constructor. The page reads it to check
        /// status and to subscribe to reachability changes.
        /// </summary>
        public LormeBex.Helper.DependencyInterface.INetwork DeviceNetwork
        {
            get;
            set;
        }

        /// <summary>
        /// Set raises PropertyChanged only when the value differs, so assigning the same text again
        /// does not notify bindings.
        /// </summary>
        public string ErrorHeader
        {
            get
            {
                return _errorHeader;
            }
            set
            {
                Set<string>(ref _errorHeader, value);
            }
        }

        public string ErrorText
        {
            get
            {
                return _errorText;
            }
            set
            {
                Set<string>(ref _errorText, value);
            }
        }
        public bool IsErrorVisible
        {
            get
            {
                return _isErrorVisible;
            }
            set
            {
                Set<bool>(ref _isErrorVisible, value);
            }
        }

        public string UpdateTime
        {
            get
            {
                return _updateTime;
            }
            set
            {
                Set<string>(ref _updateTime, value);
            }
        }
        /// <summary>
        /// Bound as a whole, so replacing the wrapper is how a reload reaches the list.
        /// </summary>
        public NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>> GeneratorSetAcknowledgedNotificationsList
        {
            get
            {
                return _generatorSetAcknowledgedNotificationsList;
            }
            set
            {
                Set(ref _generatorSetAcknowledgedNotificationsList, value);
            }
        }

        public bool IsEmptyNotificationVisible
        {
            get
            {
                return _isNotificationVisible;
            }
            set
            {
                
                Set(ref _isNotificationVisible, value);
            }
        }

        public bool IsNotificationVisible
        {
            get
            {
                return _isEmptyNotificationVisible;
            }
            set
            {                
                Set(ref _isEmptyNotificationVisible, value);
            }
        }

        public bool IsAssetsVisible
        {
            get
            {
                return _isAssetsVisible;
            }
            set
            {

                Set(ref _isAssetsVisible, value);
            }
        }
        /// <summary>
        /// A plain field with no change notification. It is read only when a load starts.
        /// </summary>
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
    }
}
