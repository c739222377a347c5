/*
 * Loads the unacknowledged events of one generator set from the last 30 days and exposes them as
 * notification rows, of which only a growing subset is shown. The constructor starts the first
 * fetch at once. GetGeneratorSetNotificationsData does the network check, token refresh and
 * mapping, and its task is wrapped in a NotifyTaskCompletion. A continuation on that task runs on
 * the main thread and copies a page of the Result into GenSetNotificationsLazyList. LoadMoreData
 * widens that subset, and pull-to-refresh reloads while keeping the current row count. An
 * acknowledgement message from elsewhere triggers a fresh load. IsBusy gates RefreshCommand and is
 * cleared by ChangeIndicatorStatus as the wrapped task changes state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using LormeBex.Helper.Common;
using GalaSoft.MvvmLight;
using LormeBex.Model;
using System.Collections.ObjectModel;
using LormeBex.Helper.DependencyInterface;
using System.Threading.Tasks;
using System.Globalization;
using Xamarin.Forms;
using LormeBex.Repository;
using System.Linq;
using LormeBex.Helper.CustomControl;
using GalaSoft.MvvmLight.Messaging;
using LormeBex.Helper.ResourceData;
using Torlalor.PowerCommand.MobileClient.Models;
using LormeBex.Helper.Enum;

namespace LormeBex.Modules.GeneratorSetNotifications
{
    public class GeneratorSetNotificationsViewModel : ViewModelBase
    {
        #region variable declaration
        /// <summary>
        /// Decides only which analytics timing label a completed load reports: arrow data when
        /// true, genset data otherwise.
        /// </summary>
        bool IsArrowGlobal;
        private bool _isBusy = false;
        Command refreshCommand;
        /// <summary>
        /// Both error texts start as the connection-error strings, so the view has text to show
        /// before any load has set them.
        /// </summary>
        private string _errorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
        private string _errorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
        private bool _isErrorVisible;
        private ObservableCollection<NotificationItemDetail> _genSetNotificationsLazyList;
        private NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>> _generatorSetNotificationsList;
        private bool _isEmptyNotificationVisible;
        private bool _isNotificationVisible;
        private bool _isAssetsVisible;
        private Guid _assetId;
        private string _updateTime;
        private Guid _siteId;
        #endregion

        #region Constructors
        /// <summary>
        /// The constructor sets IsBusy to true before the first fetch so that RefreshCommand cannot
        /// run until ChangeIndicatorStatus sees the task change state.
        /// </summary>
        public GeneratorSetNotificationsViewModel(Guid AssetsId, Guid SitesId, bool IsArrow)
        {
            IsArrowGlobal = IsArrow;
            DeviceNetwork = DependencyService.Get<INetwork>();
            AssetId = AssetsId;
            SiteId = SitesId;


            IsEmptyNotificationVisible = false;
            IsNotificationVisible = true;
            IsBusy = true;
            // The load runs as soon as the view model is constructed; there is no separate start
            // call.
            GeneratorSetNotificationsList = new NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>>(GetGeneratorSetNotificationsData());
            GeneratorSetNotificationsList.PropertyChanged += ChangeIndicatorStatus;

            GeneratorSetNotificationsList.Task.ContinueWith(c =>
            {
                if (c.IsCompleted)
                {
                    try
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (GeneratorSetNotificationsList.Result != null)
                            {
                                // First-page rule: more than 30 results shows only the first 20,
                                // otherwise all of them. For example, 31 results show 20 rows,
                                // while 30 results show all 30. An offline load returns null, so
                                // the visible list is left untouched.
                                GenSetNotificationsLazyList = GeneratorSetNotificationsList.Result.Count() > 30 ? new ObservableCollection<NotificationItemDetail>(GeneratorSetNotificationsList.Result.Take(20)) : GeneratorSetNotificationsList.Result;
                            }
                        });
                    }
                    catch (Exception)
                    {

                    }
                }
            });

            UpdateTime = AssetsData.ResourceManager.GetString("LoadingData", new CultureInfo(App.LanguagePreference));

            //To listen from GeneratorSetDetailsViewModel
            Messenger.Default.Register<GeneratorSetAcknowledgeMessage>(this, AcknowledgeEvent);

        }
        #endregion

        #region LoadMore
        /// <summary>
        /// Grows GenSetNotificationsLazyList from the full Result. For example, with 100 results
        /// and 20 visible, 80 are hidden, so 40 are shown. Later calls step to 60 and then 80. At
        /// 80 only 20 remain hidden, so all 100 are shown, and further calls change nothing because
        /// the counts are equal.
        /// </summary>
        public void LoadMoreData()
        {
            // Nothing to page in until a load has produced both the result and the visible list.
            if (GeneratorSetNotificationsList.Result == null || GenSetNotificationsLazyList == null)
            {
                return;
            }
            int _genSetNotificationsLazyListCount = GenSetNotificationsLazyList.Count;
            int _generatorSetNotificationsListCount = GeneratorSetNotificationsList.Result.Count;

            if (GeneratorSetNotificationsList.Result != null && _genSetNotificationsLazyListCount < _generatorSetNotificationsListCount)
            {
                // When fewer than 30 items remain hidden, the whole Result is shown. When 30 or more
                // remain, 20 more items are shown.
                if (_generatorSetNotificationsListCount - _genSetNotificationsLazyListCount < 30)
                {
                    GenSetNotificationsLazyList = GeneratorSetNotificationsList.Result;
                }
                else
                {
                    GenSetNotificationsLazyList =
                    new ObservableCollection<NotificationItemDetail>(GeneratorSetNotificationsList.Result.Take(_genSetNotificationsLazyListCount + 20));
                }
            }

        }
        #endregion
        #region GetGenetorSetNotifications
        /// <summary>
        /// Returns null when offline, and a possibly empty collection otherwise. On an exception,
        /// the rows mapped before the failure are still returned. The early offline return skips
        /// the visibility flags and the UpdateTime refresh at the end.
        /// </summary>
        public async Task<ObservableCollection<NotificationItemDetail>> GetGeneratorSetNotificationsData()
        {
            var records = new ObservableCollection<NotificationItemDetail>();

            try
            {

                var TimeStart = DateTime.Now.Ticks;
                if (DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    IsErrorVisible = true;
                    return null;
                }

                // The token is refreshed before the event call so that the request below uses a
                // current token.
                await App.UpdateAuthTokenIfExpired();

                // Only events from the past 30 days, measured from the current UTC time, are
                // requested.
                var events = await App.User.Assets.GetEventsAsync(AssetId, DateTime.UtcNow.AddDays(-30));

                int index = 0;
                foreach (var item in events)
                {
                    NotificationItemDetail _item = new NotificationItemDetail();

                    _item.AssetKind = "Genset";

                    var localtime = DependencyService.Get<ITimeConverter>().ConvertUTCToLocalTimeZone(item.Timestamp);
                    // Timestamps are converted to the device's local zone, then shown as 12-hour
                    // time and as month/day/year.
                    _item.Time = localtime.ToString("hh:mm tt");
                    // The index only grows for rows that are kept, so the AutomationIds of
                    // unacknowledged rows run without gaps: AssetNewNotify_0, AssetNewNotify_1,
                    // and so on.
                    _item.AutomationId = "AssetNewNotify_" + index;

                    _item.Date = localtime.ToString("MM/dd/yyyy");
                    _item.EventId = item.EventId;
                    _item.SiteId = SiteId;
                    _item.deviceId = item.DeviceId;
                    _item.EventCode = item.Code;

                    _item.Status = item.Severity.ToString();
                    // Messages longer than 160 characters are cut to their first 160. Null and
                    // empty messages pass through unchanged.
                    _item.StatusText = !string.IsNullOrEmpty(item.Message) && item.Message.Length > 160 ? item.Message.Remove(160) : item.Message;    // to avoid null reference exception when item.Message is empty which breaks the app

                    _item.SourceId = item.SourceId;

                    // Fault and Error share one icon. A severity with no case here leaves
                    // StatusIcon unset.
                    switch (item.Severity)
                    {
                        case Severity.Fault:
                            _item.StatusIcon = "FaultShutdownIcon.png"; break;
                        case Severity.Error:
                            _item.StatusIcon = "FaultShutdownIcon.png"; break;
                        case Severity.Information:
                            _item.StatusIcon = "InformationalIcon.png"; break;
                        case Severity.Normal:
                            _item.StatusIcon = "NoFaultIcon.png"; break;
                        case Severity.Warning:
                            _item.StatusIcon = "WarningIcon.png"; break;
                    }
                    // Every event is mapped, but only unacknowledged ones are added to the result,
                    // so an acknowledged event disappears on the next load.
                    if (item.Acknowledged == false)
                    {
                        records.Add(_item);
                        index++;
                    }



                }
                var TimeEnd = DateTime.Now.Ticks;
                // The tick difference is turned into whole seconds by truncation, so a 2.7-second
                // load is reported as 2.
                long loadingTime = (long)new TimeSpan(TimeEnd - TimeStart).TotalSeconds;
                if (IsArrowGlobal)
                {
                    App.DataAnalyticsServiceHandle.SendTimings(ScreenTags.SCR_LIST_NOTIFICATIONS_NEW, loadingTime, TimingVariable.DATA_LOAD, TimingLabel.ARROW_DATA);
                }
                else
                {
                    App.DataAnalyticsServiceHandle.SendTimings(ScreenTags.SCR_LIST_NOTIFICATIONS_NEW, loadingTime, TimingVariable.DATA_LOAD, TimingLabel.GENSET_DATA);
                }
            }
            catch (Exception Ex)
            {
                // Any failure in the fetch or mapping replaces the connection texts with the
                // generic error texts, logs an ExceptionModel locally and sends the exception to
                // analytics.
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                ExceptionModel ex = new ExceptionModel()
                {
                    ExceptionOrigin = "GeneratorSetNotificationsViewModel:GetGeneratorSetNotificationsData",
                    ExceptionMessage = "Exception occured while fetching notification data from web services",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(ex);
                App.DataAnalyticsServiceHandle.SendErrors(Ex, DateTime.Now);
            }

            // The two visibility flags are set as opposites of each other, based on whether any
            // unacknowledged rows were found.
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

            // The localized prefix is followed by the current local time in hh:mm:ss tt form.
            UpdateTime = string.Format(AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
            
            return records;
        }

        /// <summary>
        /// Reloads the notifications so that events acknowledged elsewhere drop out of the list.
        /// Unlike pull-to-refresh, this path neither sets IsBusy nor attaches ChangeIndicatorStatus
        /// to the new task.
        /// </summary>
        void AcknowledgeEvent(GeneratorSetAcknowledgeMessage obj)
        {
            try
            {
                // The visible list keeps its rows until the new fetch completes, and is then
                // replaced using the first-page rule.
                var notificationsTask = new NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>>(GetGeneratorSetNotificationsData());
                GeneratorSetNotificationsList = notificationsTask;
                // The continuation reads the local notificationsTask rather than the property. It
                // therefore applies the result of this fetch even if another load replaces
                // GeneratorSetNotificationsList in the meantime.
                notificationsTask.Task.ContinueWith(s =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (notificationsTask.Result != null)
                        {
                            GenSetNotificationsLazyList = notificationsTask.Result.Count > 30 ? new ObservableCollection<NotificationItemDetail>(notificationsTask.Result.Take(20)) : notificationsTask.Result;
                        }
                    });
                });
            }
            catch (Exception ex)
            {
                ExceptionModel exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "GeneratorSetNotificationsViewModel:AcknowledgeEvent",
                    ExceptionMessage = "Exception occured while Acknowledging Notification",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
            }
        }

        #endregion


        #region Public Properties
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

        public Command RefreshCommand
        {
            get
            {
                // The command is created on first access. Its can-execute check is !IsBusy, so
                // every change to IsBusy needs a ChangeCanExecute call before bound controls
                // re-query it.
                return refreshCommand ?? (refreshCommand = new Command(OnInvokeRefreshCommand, () => { return !IsBusy; }));
            }
        }
        #endregion

        #region Private Methods

        private void OnInvokeRefreshCommand()
        {
            // This guard covers calls made while a load is still running, for example a second
            // gesture before the button state updates.
            if (IsBusy == true)
            {
                return;
            }
            IsBusy = true;
            RefreshCommand.ChangeCanExecute();

            // A reload happens unless the connection error is the one currently shown. In that
            // case the handler only clears IsBusy and re-enables the command.
            if (!ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")) || !IsErrorVisible)
            {
                IsErrorVisible = false;
                GeneratorSetNotificationsList = new NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>>(GetGeneratorSetNotificationsData());
                GeneratorSetNotificationsList.PropertyChanged += ChangeIndicatorStatus;

                GeneratorSetNotificationsList.Task.ContinueWith(s =>
                {
                    if (s.IsCompleted)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {

                            // A refresh keeps the visible row count. For example, with 40 rows
                            // shown, a fetch of 100 shows the first 40 and a fetch of 30 shows all
                            // 30. An empty or missing visible list falls back to the first-page
                            // rule.
                            if (GenSetNotificationsLazyList != null && GenSetNotificationsLazyList.Count > 0 && GeneratorSetNotificationsList.Result != null)
                            {
                                //on pull to refresh same count of lazy loading records are shown
                                int _genSetNotificationsLazyListCount = GenSetNotificationsLazyList.Count;
                                GenSetNotificationsLazyList =
                                GeneratorSetNotificationsList.Result.Count > _genSetNotificationsLazyListCount ?
                                new ObservableCollection<NotificationItemDetail>((GeneratorSetNotificationsList.Result.Take(_genSetNotificationsLazyListCount)))
                                : GeneratorSetNotificationsList.Result;
                            }
                            else
                            {
                                if (GeneratorSetNotificationsList.Result != null)
                                {
                                    GenSetNotificationsLazyList = GeneratorSetNotificationsList.Result.Count() > 30 ? new ObservableCollection<NotificationItemDetail>(GeneratorSetNotificationsList.Result.Take(20)) : GeneratorSetNotificationsList.Result;
                                }
                            }
                        });
                    }
                });
            }
            else
            {
                IsBusy = false;
                RefreshCommand.ChangeCanExecute();
            }
        }

        //Set IsBusy Properties on Pull To Refresh

        private void ChangeIndicatorStatus(object sender, PropertyChangedEventArgs e)
        {
            // The sender is the wrapped load task, so the handler works out the busy state from
            // that task's own flags.
            var Task = sender as NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>>;

            if (Task == null)
                return;

            if (Task.IsCanceled || Task.IsFaulted || Task.IsNotCompleted)
            {
                IsBusy = false;
            }

            // Only the completed branch calls ChangeCanExecute, which lets the refresh gesture run
            // again once the load has finished.
            if (Task.IsCompleted || Task.IsSuccessfullyCompleted)
            {
                IsBusy = false;
                RefreshCommand.ChangeCanExecute();
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Set in the constructor from DependencyService. The load and refresh paths call it
        /// without a null check.
        /// </summary>
        public INetwork DeviceNetwork { get; set; }


        public string ErrorHeader
        {
            get { return _errorHeader; }
            set
            {
                Set(ref _errorHeader, value);
            }
        }


        public string ErrorText
        {
            get { return _errorText; }
            set { Set(ref _errorText, value); }
        }

        public bool IsErrorVisible
        {
            get { return _isErrorVisible; }
            set
            {
                Set(ref _isErrorVisible, value);
            }
        }

        public ObservableCollection<NotificationItemDetail> GenSetNotificationsLazyList
        {
            get { return _genSetNotificationsLazyList; }
            set { Set(ref _genSetNotificationsLazyList, value); }
        }

        public NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>> GeneratorSetNotificationsList
        {
            get { return _generatorSetNotificationsList; }
            set { Set(ref _generatorSetNotificationsList, value); }
        }

        public bool IsEmptyNotificationVisible
        {
            get { return _isNotificationVisible; }
            set { Set(ref _isNotificationVisible, value); }
        }

        public bool IsNotificationVisible
        {
            get { return _isEmptyNotificationVisible; }
            set { Set(ref _isEmptyNotificationVisible, value); }
        }

        public bool IsAssetsVisible
        {
            get { return _isAssetsVisible; }
            set { Set(ref _isAssetsVisible, value); }
        }

        public Guid AssetId
        {
            get { return _assetId; }
            // The setter raises no change notification. The value is set once in the constructor
            // and read by each load.
            set { _assetId = value; }
        }

        public string UpdateTime
        {
            get { return _updateTime; }
            set { Set(ref _updateTime, value); }
        }

        public Guid SiteId
        {
            get { return _siteId; }
            set { _siteId = value; }
        }
        #endregion
    }
}
