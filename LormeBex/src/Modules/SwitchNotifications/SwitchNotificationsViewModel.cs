/*
 * Loads the last 30 days of events for one switch asset, keeps the unacknowledged ones as
 * notification rows and exposes them in two forms. The full fetch is wrapped in a
 * NotifyTaskCompletion, and a smaller visible list is paged out of it. The constructor starts the
 * first fetch, hooks ChangeIndicatorStatus to clear IsBusy, and sets the first page on the main
 * thread once the task ends. LoadMoreData grows the page, RefreshCommand refetches while keeping
 * the page size, and each acknowledgement message triggers a refetch. ErrorHeader, ErrorText and
 * IsErrorVisible drive the error banner, and the connection error is told apart from other errors
 * by its header text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using LormeBex.Repository;
using LormeBex.Helper.Common;
using LormeBex.Helper.DependencyInterface;
using LormeBex.Helper.Enum;
using LormeBex.Helper.ResourceData;
using LormeBex.Model;
using Torlalor.PowerCommand.MobileClient.Models;
using GalaSoft.MvvmLight;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using LormeBex.Helper.CustomControl;
using Xamarin.Forms;


namespace LormeBex.Modules.SwitchNotifications
{

    #region

    /// <summary>
    /// ATS Notifications view model.
    /// </summary>
    public class SwitchNotificationsViewModel : ViewModelBase
    {
        #region Variables & Member Definitions

        /// <summary>
        /// Created on first read of DeleteItemCommand.
        /// </summary>
        private ICommand _deleteItemCommand;

        /// <summary>
        /// Starts true in the constructor and is cleared by ChangeIndicatorStatus; it also decides
        /// whether RefreshCommand can execute.
        /// </summary>
        private bool _isBusy;
        private Command refreshCommand;
        /// <summary>
        /// Starts as the connection header text, which is the value OnInvokeRefreshCommand compares
        /// against.
        /// </summary>
        private string _errorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
        private string _errorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
        private bool _isErrorVisible;
        private string _updateTime;
        /// <summary>
        /// The rows actually shown: either a new collection holding a prefix of the fetch, or the
        /// fetched collection itself.
        /// </summary>
        private ObservableCollection<NotificationItemDetail> _transferSwitchNotificationLazyList;
        /// <summary>
        /// Wrapper around the most recent full fetch; replaced on every refetch.
        /// </summary>
        private NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>> _transferSwitchNotificationsList;
        private bool _isEmptyNotificationVisible;
        private bool _isNotificationVisible;
        private bool _isAssetsVisible;
        private Guid _assetId;
        private Guid _siteId;
        #endregion Variables & Member Definitions

        #region Constructor
        public SwitchNotificationsViewModel(Guid AssetsId, Guid SitesId)
        {
            DeviceNetwork = DependencyService.Get<INetwork>();
            AssetId = AssetsId;
            SiteId = SitesId;
            IsEmptyNotificationVisible = false;
            IsNotificationVisible = true;
            IsBusy = true;

            UpdateTime = AssetsData.ResourceManager.GetString("LoadingData", new CultureInfo(App.LanguagePreference));

            // The fetch starts at once, and the fetch method sets error, update-time and
            // visibility flags while it runs.
            TransferSwitchNotificationsList = new NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>>(GetActiveTransferSwitchNotificationsData());
            TransferSwitchNotificationsList.PropertyChanged += ChangeIndicatorStatus;
            // The continuation runs off the UI thread, so the update of the bound list is
            // marshalled to the main thread.
            TransferSwitchNotificationsList.Task.ContinueWith(c =>
            {
                if (c.IsCompleted)
                {
                    try
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // A null result (offline or Web API error) leaves the visible list as
                            // it was.
                            if (TransferSwitchNotificationsList.Result != null)
                            {
                                // First-page rule: with 45 rows, only the first 20 are shown; with
                                // 30 or fewer, the fetched collection itself is shown.
                                TransferSwitchNotificationLazyList = TransferSwitchNotificationsList.Result.Count > 30 ? new ObservableCollection<NotificationItemDetail>(TransferSwitchNotificationsList.Result.Take(20))
                                                                           : TransferSwitchNotificationsList.Result;
                            }
                        });
                    }
                    catch (Exception)
                    {
                    }
                }
            });

            // Each TransferSwitchAcknowledgedMessage sent through the default messenger reloads
            // the list via AcknowledgeEvent.
            Messenger.Default.Register<TransferSwitchAcknowledgedMessage>
                               (this, AcknowledgeEvent);
        }
        #endregion Constructor

        # region Functions

        /// <summary>
        /// Returns without change until both lists exist, and when all rows are already visible.
        /// Example with 100 fetched rows: 20 visible becomes 40, then 60, then 80; at 80 only 20
        /// stay hidden, fewer than 30, so all 100 are shown.
        /// </summary>
        public void LoadMoreData()
        {
            if (TransferSwitchNotificationsList.Result == null || TransferSwitchNotificationLazyList == null)
            {
                return;
            }
            int lazyLoadCount=TransferSwitchNotificationLazyList.Count;
            int totalFetchedDataCount=TransferSwitchNotificationsList.Result.Count;
            if (TransferSwitchNotificationsList.Result != null && lazyLoadCount < totalFetchedDataCount)
            {
                // When fewer than 30 alerts remain hidden, the fetched collection itself becomes
                // the visible list. Otherwise 20 more alerts are shown.
                TransferSwitchNotificationLazyList = (totalFetchedDataCount- lazyLoadCount) < 30 ? TransferSwitchNotificationsList.Result
                                                                       : new ObservableCollection<NotificationItemDetail>(TransferSwitchNotificationsList.Result.Take(lazyLoadCount + 20));          
            }
        }

        /// <summary>
        /// Gets the ATS notifications data.
        /// </summary>
        /// <returns>The ATS notifications data.</returns>
        public async Task<ObservableCollection<NotificationItemDetail>> GetActiveTransferSwitchNotificationsData()
        {
            ObservableCollection<NotificationItemDetail> records = new ObservableCollection<NotificationItemDetail>();
            List<EventDetailModel> eventDetails = new List<EventDetailModel>();
            try
            {
                // Start ticks for the load-time value sent to analytics below.
                var TimeStart = DateTime.Now.Ticks;

                // Offline returns null without calling the service, so UpdateTime and the empty or
                // visible flags keep their previous values.
                if (DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    IsErrorVisible = true;
                    return null;
                }
                // The auth token is renewed if needed before the service call.
                await App.UpdateAuthTokenIfExpired();

                                // Only events stamped within 30 days of the current UTC time are
                                // requested.
                                eventDetails = await App.User.Assets.GetEventsAsync(AssetId, DateTime.UtcNow.AddDays(-30));
                var unAcknowledgedEvents = eventDetails.Count(x => x.Acknowledged == false);
                // The counter advances for every event, kept or not, so the AutomationIds of kept
                // rows can skip numbers: if event 0 is acknowledged and event 1 is not, the only
                // row is SwitchNewNotify_1.
                var itemCounter = 0;
                foreach (var currentEvent in eventDetails)
                {
                    // Messages longer than 160 characters are cut to their first 160.
                    var NotificationItem = new NotificationItemDetail
					{
						AssetKind = "Switch",
						AutomationId = "SwitchNewNotify_"+itemCounter,
						EventId = currentEvent.EventId,
						SiteId = SiteId,
						deviceId = currentEvent.DeviceId,
						EventCode = currentEvent.Code,
						Status = currentEvent.Severity.ToString(),
						StatusText = currentEvent.Message.Length > 160
										? currentEvent.Message.Remove(160)
										: currentEvent.Message,
						SourceId = currentEvent.SourceId,
					};
					// The UTC timestamp is converted to local time through the platform time
					// converter, then split into a 12-hour time and a month/day/year date.
					var convertedTime=	DependencyService.Get<ITimeConverter>().ConvertUTCToLocalTimeZone(currentEvent.Timestamp);
					NotificationItem.Time = convertedTime.ToString("hh:mm tt");
					NotificationItem.Date =	convertedTime.ToString("MM/dd/yyyy");
					// Error and Fault share one icon. A severity not listed here leaves
					// StatusIcon unset.
					switch ((Severity)currentEvent.Severity)
					{
						case Severity.Error:
							NotificationItem.StatusIcon = "FaultShutdownIcon.png";
							break;
						case Severity.Fault:
							NotificationItem.StatusIcon = "FaultShutdownIcon.png";
							break;

						case Severity.Information:
							NotificationItem.StatusIcon = "InformationalIcon.png";
							break;
						case Severity.Normal:
							NotificationItem.StatusIcon = "NoFaultIcon.png";
							break;

						case Severity.Warning:
							NotificationItem.StatusIcon = "WarningIcon.png";
							break;
					}

					// Only unacknowledged events become rows, in the order the service returned
					// them.
					if (currentEvent.Acknowledged==false)
					{
						records.Add(NotificationItem);
					}
					itemCounter = itemCounter + 1;
                }

                #region "Telemetry Performance Timing"
                var TimeEnd = DateTime.Now.Ticks;
                var TimeDifference = new TimeSpan(TimeEnd - TimeStart);
                // The cast drops the fraction, so a 1.8-second load is reported as 1.
                long loadtime = (long)TimeDifference.TotalSeconds;

                App.DataAnalyticsServiceHandle.SendTimings(ScreenTags.SCR_LIST_NOTIFICATIONS_NEW,
                                      loadtime,
                                      TimingVariable.DATA_LOAD,
                                      TimingLabel.ATS_DATA);
                #endregion

            }
            catch (WebApiProxyResponseException wex)
            {
                // A 401 response is logged but shows no error banner.
                if (wex.StatusCode != System.Net.HttpStatusCode.Unauthorized)
                {
                    ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;
                }
                var exception = new ExceptionModel
                {
                    ExceptionOrigin = "SwitchNotificationsViewModel:GetActiveTransferSwitchNotificationsData",
                    ExceptionMessage = "Exception occured while fetching swith notification data",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exception);
                App.DataAnalyticsServiceHandle.SendErrors(wex, DateTime.Now);
                // Null leaves the visible list untouched; UpdateTime and the empty or visible
                // flags are not changed.
                return null;
            }
            catch (Exception e)
            {

                // Any other exception is logged and then falls through, so the rows built before
                // the failure are returned and the timestamp and flags are still updated.
                var exception = new ExceptionModel
                {
                    ExceptionOrigin = "SwitchNotificationsViewModel:GetActiveTransferSwitchNotificationsData",
                    ExceptionMessage = "Exception occured while fetching swith notification data",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exception);
                App.DataAnalyticsServiceHandle.SendErrors(e, DateTime.Now);
            }
            // The localized prefix is joined with the current local time, for example 02:05:09 PM.
            UpdateTime = string.Format(AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
            // An empty result shows the empty-state view instead of the list.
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

        /// <summary>
        /// called when acknowledge action called.
        /// </summary>
        /// <param name="obj">Object.</param>
        void AcknowledgeEvent(TransferSwitchAcknowledgedMessage obj)
        {
            // This fetch does not hook ChangeIndicatorStatus, so it leaves IsBusy and the refresh
            // command's state as they are.
            try
            {
                                // The visible list keeps its rows until the new fetch completes,
                                // and is then replaced using the first-page rule.
                                var notificationsTask = new NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>>((GetActiveTransferSwitchNotificationsData()));
                // Assigned to the property so that bindings see the new task. The continuation
                // reads the local variable, so a later refetch cannot redirect it to another task.
                TransferSwitchNotificationsList = notificationsTask;
                notificationsTask.Task.ContinueWith(c =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (notificationsTask.Result != null)
                        {
                            // Paging restarts: a user who had 60 rows visible sees 20 again when
                            // the new result has more than 30 rows.
                            TransferSwitchNotificationLazyList = notificationsTask.Result.Count > 30 ? new ObservableCollection<NotificationItemDetail>(notificationsTask.Result.Take(20))
                                                                  : notificationsTask.Result;
                        }
                    });
                });

            }
            catch (Exception e)
            {
                var exception = new ExceptionModel
                {
                    ExceptionOrigin = "SwitchNotificationsViewModel:AcknowledgeEvent",
                    ExceptionMessage = "Exception occured while making event acknowledged in Transfer switch",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exception);
                App.DataAnalyticsServiceHandle.SendErrors(e, DateTime.Now);
            }
        }
        #endregion Functions

        #region Properties and Commands

        public ICommand DeleteItemCommand
        {
            get
            {
                // The command is built once and reused on later reads.
                return _deleteItemCommand ??
                       (_deleteItemCommand = new Command(OnInvokeAcknowledgeCommandss));
            }
        }

        void OnInvokeAcknowledgeCommandss()
        {
            return;
        }

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                Set(ref _isBusy, value);
            }
        }

        /// <summary>
        /// CanExecute reads IsBusy, but Command does not track that property, so ChangeCanExecute
        /// must be called after IsBusy changes.
        /// </summary>
        public Command RefreshCommand
        {
            get
            {
                return refreshCommand ??
                       (refreshCommand = new Command(
                           OnInvokeRefreshCommand,
                           () => { return !IsBusy; }));
            }
        }

        void OnInvokeRefreshCommand()
        {
            // Guards against direct execution while a fetch is running, because CanExecute is only
            // consulted by bound controls.
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            RefreshCommand.ChangeCanExecute();
            // When the connection error banner is showing, no fetch is made and busy is cleared at
            // once. Any other error, or no banner, leads to a refetch.
            if (!ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")) || !IsErrorVisible)
            {
                IsErrorVisible = false;
                TransferSwitchNotificationsList = new NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>>((GetActiveTransferSwitchNotificationsData()));
                TransferSwitchNotificationsList.PropertyChanged += ChangeIndicatorStatus;
                TransferSwitchNotificationsList.Task.ContinueWith(c =>
                {
                    if (c.IsCompleted)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // A refresh keeps the page size already reached: with 40 rows visible,
                            // a 55-row result shows its first 40, and a 35-row result is shown
                            // whole.
                            if (TransferSwitchNotificationLazyList != null && TransferSwitchNotificationLazyList.Count > 0 && TransferSwitchNotificationsList.Result != null)
                            {
                                var alreadyLoadedDataCount = TransferSwitchNotificationLazyList.Count;
                                TransferSwitchNotificationLazyList = (TransferSwitchNotificationsList.Result.Count > alreadyLoadedDataCount)
                                              ? new ObservableCollection<NotificationItemDetail>(TransferSwitchNotificationsList.Result.Take(alreadyLoadedDataCount))
                                                                       : TransferSwitchNotificationsList.Result;
                                return;
                            }

                            // With nothing visible yet, the first-page rule applies, as in the
                            // constructor.
                            if (TransferSwitchNotificationsList.Result != null)
                            {
                                TransferSwitchNotificationLazyList = TransferSwitchNotificationsList.Result.Count > 30 ? new ObservableCollection<NotificationItemDetail>(TransferSwitchNotificationsList.Result.Take(20))
                                                                      : TransferSwitchNotificationsList.Result;
                            }
                        }
                                             );
                    }
                });
            }
            else
            {
                IsBusy = false;
                RefreshCommand.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Runs on every property change of a fetch wrapper. The cancelled, faulted or
        /// not-completed flags clear IsBusy without re-evaluating the command; completion clears it
        /// and re-evaluates RefreshCommand.
        /// </summary>
        void ChangeIndicatorStatus(object sender, PropertyChangedEventArgs e)
        {
            // Any sender that is not a notification fetch wrapper is ignored.
            var task = sender as NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>>;
            if (task == null)
            {
                return;
            }

            if (task.IsCanceled || task.IsFaulted || task.IsNotCompleted)
            {
                IsBusy = false;
            }
            if (task.IsCompleted || task.IsSuccessfullyCompleted)
            {
                IsBusy = false;
                RefreshCommand.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Gets or sets the device network.
        /// </summary>
        /// <value>The device network.</value>
        public INetwork DeviceNetwork { get; set; }

        /// <summary>
        /// Compared against the connection header text in OnInvokeRefreshCommand to tell a
        /// connection error from other errors.
        /// </summary>
        public string ErrorHeader
        {
            get
            {
                return _errorHeader;
            }
            set
            {
                Set(ref _errorHeader, value);
            }
        }

        /// <summary>
        /// Gets or sets the error text.
        /// </summary>
        /// <value>The error text.</value>
        public string ErrorText
        {
            get
            {
                return _errorText;
            }
            set
            {
                Set(ref _errorText, value);
            }
        }

        /// <summary>
        /// Gets or sets the is error visible.
        /// </summary>
        /// <value>The is error visible.</value>
        public bool IsErrorVisible
        {
            get
            {
                return _isErrorVisible;
            }
            set
            {
                Set(ref _isErrorVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets the update time.
        /// </summary>
        /// <value>The update time.</value>
        public string UpdateTime
        {
            get { return _updateTime; }
            set { Set(ref _updateTime, value); }
        }


		/// <summary>
		/// The list bound to the view; it is replaced as a whole rather than edited in place.
		/// </summary>
		public ObservableCollection<NotificationItemDetail> TransferSwitchNotificationLazyList
        {
            get
            {
                return _transferSwitchNotificationLazyList;
            }
            set
            {
				Set(ref _transferSwitchNotificationLazyList, value);
            }
        }

        /// <summary>
        /// Holds the full fetch that LoadMoreData pages through.
        /// </summary>
        public NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>> TransferSwitchNotificationsList
        {
            get
            {
                return _transferSwitchNotificationsList;
            }
            set
            {
                Set(ref _transferSwitchNotificationsList, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SwitchNotificationsViewModel"/> is empty notification visible.
        /// </summary>
        /// <value><c>true</c> if is empty notification visible; otherwise, <c>false</c>.</value>
        public bool IsEmptyNotificationVisible
        {
            get { return _isNotificationVisible; }
            set { Set(ref _isNotificationVisible, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SwitchNotificationsViewModel"/> is notification visible.
        /// </summary>
        /// <value><c>true</c> if is notification visible; otherwise, <c>false</c>.</value>
        public bool IsNotificationVisible
        {
            get { return _isEmptyNotificationVisible; }
            set { Set(ref _isEmptyNotificationVisible, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SwitchNotificationsViewModel"/> is assets visible.
        /// </summary>
        /// <value><c>true</c> if is assets visible; otherwise, <c>false</c>.</value>
        public bool IsAssetsVisible
        {
            get { return _isAssetsVisible; }
            set { Set(ref _isAssetsVisible, value); }
        }


        /// <summary>
        /// Gets or sets the asset id.
        /// </summary>
        /// <value>The asset id.</value>
        public Guid AssetId
        {
            get
            {
                return _assetId;
            }

            // No change notification is raised; the value is read each time a fetch starts.
            set
            {
                _assetId = value;
            }
        }

        /// <summary>
        /// Gets or sets the site id.
        /// </summary>
        /// <value>The site id.</value>
        public Guid SiteId
        {
            get
            {
                return _siteId;
            }

            // Copied into every notification row built by the fetch.
            set
            {
                _siteId = value;
            }
        }

       
        #endregion Properties and Commands
    }

    #endregion Page
}
