/*
 * Loads a site's unacknowledged events, requested from 30 days back, turns them into notification
 * rows and shows them a page at a time. SiteNotificationsData fetches assets and events, builds
 * the rows newest first, and sets the error, empty-state and update-time properties as it goes.
 * Each load is wrapped in a NotifyTaskCompletion whose PropertyChanged handler clears IsBusy, and
 * a continuation on its task copies all or part of the result into SiteNotificationLazyList on the
 * UI thread. LoadMoreData then grows that shown list from the full result. Loads start from the
 * constructor, from RefreshCommand and from each SiteEventAcknowledgedMessage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Torlalor.PowerCommand.MobileClient.Models;
using LormeBex.CustomControl;
using LormeBex.Helper;
using LormeBex.Helper.Common;
using LormeBex.Helper.CustomControl;
using LormeBex.Helper.DependencyInterface;
using LormeBex.Helper.Enum;
using LormeBex.Helper.ResourceData;
using LormeBex.Model;
using LormeBex.Repository;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Xamarin.Forms;
namespace LormeBex.ViewModel
{
    class SiteNewNotificationsViewModel : ViewModelBase
    {
        private string _updateTime;
        private bool _isBusy;
        private Command refreshCommand;
        public INetwork DeviceNetwork { get; set; }
        public IDialogService Service { get; set; }
        /// <summary>
        /// Starts as the connection header, and OnInvokeRefreshCommand compares against that same
        /// resource value to tell whether the error on screen is the offline one or a server one.
        /// </summary>
        private string _errorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");

        public string ErrorHeader
        {
            get { return _errorHeader; }
            set { Set(ref _errorHeader, value); }
        }

        private string _errorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");

        public string ErrorText
        {
            get { return _errorText; }
            set { Set(ref _errorText, value); }
        }

        private bool _isErrorVisible;

        public bool IsErrorVisible
        {
            get { return _isErrorVisible; }
            set { Set(ref _isErrorVisible, value); }
        }
        private Guid _siteId;

        public Guid SiteId
        {
            get { return _siteId; }
            set { _siteId = value; }
        }

        /// <summary>
        /// The rows bound to the list view: either the very collection held in
        /// SiteNotificationsList.Result, or a new collection holding its first rows.
        /// </summary>
        private ObservableCollection<NotificationItemDetail> _SiteNotificationLazyList;

        public ObservableCollection<NotificationItemDetail> SiteNotificationLazyList
        {
            get { return _SiteNotificationLazyList; }
            set { Set(ref _SiteNotificationLazyList, value); }
        }

        private NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>> _siteNotificationsList;

        public NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>> SiteNotificationsList
        {
            get { return _siteNotificationsList; }
            set { Set(ref _siteNotificationsList, value); }
        }
        private bool _isEmptyNotificationVisible;

        public bool IsEmptyNotificationVisible
        {
            get { return _isNotificationVisible; }
            set { Set(ref _isNotificationVisible, value); }
        }

        private bool _isNotificationVisible;

        public bool IsNotificationVisible
        {
            get { return _isEmptyNotificationVisible; }
            set { Set(ref _isEmptyNotificationVisible, value); }
        }

        private bool _isAssetsVisible;

        public bool IsAssetsVisible
        {
            get { return _isAssetsVisible; }
            set { Set(ref _isAssetsVisible, value); }
        }

        private Guid _assetId;

        public Guid AssetId
        {
            get { return _assetId; }
            set { _assetId = value; }
        }

        public string SiteName { get; set; }

        public string UpdateTime
        {
            get { return _updateTime; }
            set { Set(ref _updateTime, value); }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { Set(ref _isBusy, value); }
        }

        public Command RefreshCommand
        {
            get
            {
                // Built once on first read; its CanExecute of !IsBusy is only re-queried when
                // ChangeCanExecute is called, so each change of IsBusy that should toggle the
                // button is followed by that call.
                return refreshCommand ?? (refreshCommand = new Command(OnInvokeRefreshCommand,
                    () => !IsBusy));
            }
        }



        private void OnInvokeRefreshCommand()
        {
            if (IsBusy)
            {
                return;
            }

            // IsBusy is set before ChangeCanExecute so the re-query sees it as true and disables
            // the command for the length of the reload.
            IsBusy = true;
            RefreshCommand.ChangeCanExecute();

            // While the connection error is the one on screen, a refresh does nothing until the
            // network is reachable again; a server error or no error at all lets a reload start.
            if (!ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")) || !IsErrorVisible || !DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                IsErrorVisible = false;

                SiteNotificationsList = new NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>>(SiteNotificationsData());
                SiteNotificationsList.PropertyChanged += SiteNotificationsList_PropertyChanged;
                // Task.IsCompleted is also true for faulted or canceled tasks, so the rows are
                // shown after any finished load; SiteNotificationsData catches its own exceptions
                // and returns null, which ShowReloadedRows checks.
                SiteNotificationsList.Task.ContinueWith(s =>
                {

                    if (s.IsCompleted)
                    {

                        Device.BeginInvokeOnMainThread(ShowReloadedRows);


                    }
                });
            }
            else
            {
                // Nothing was started, so the busy flag and the command are reset here rather than
                // by the PropertyChanged handler.
                IsBusy = false;
                RefreshCommand.ChangeCanExecute();
            }

        }

        /// <summary>
        /// Puts a reload's rows on screen, on the UI thread.
        /// </summary>
        private void ShowReloadedRows()
        {
            // When rows are already shown, the reload keeps the same count: with 40 rows shown, a
            // result of 55 shows its first 40, and a result of 25 shows all 25 as the result
            // instance itself.
            if (SiteNotificationLazyList != null && SiteNotificationLazyList.Count > 0 && SiteNotificationsList.Result != null)
            {
                var lazyCount = SiteNotificationLazyList.Count;
                SiteNotificationLazyList = SiteNotificationsList.Result.Count > lazyCount ? new ObservableCollection<NotificationItemDetail>(SiteNotificationsList.Result.Take(lazyCount)) : SiteNotificationsList.Result;

            }
            else if (SiteNotificationsList.Result != null)
            {
                // With nothing shown yet this is the first page: a result of 50 rows shows 20, and
                // a result of 30 or fewer shows the whole result.
                SiteNotificationLazyList = SiteNotificationsList.Result.Count > 30 ? new ObservableCollection<NotificationItemDetail>(SiteNotificationsList.Result.Take(20)) : SiteNotificationsList.Result;
            }
        }

        private void SiteNotificationsList_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var propertyChanged = sender as NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>>;
            if (propertyChanged == null)
            {
                return;
            }
            // IsBusy is cleared on a faulted, canceled or not-yet-completed state; only the
            // completed branch below also calls ChangeCanExecute, which re-enables the refresh
            // command.
            if (propertyChanged.IsFaulted || propertyChanged.IsNotCompleted || propertyChanged.IsCanceled)
            {
                IsBusy = false;
            }
            if (propertyChanged.IsCompleted || propertyChanged.IsSuccessfullyCompleted)
            {
                IsBusy = false;
                RefreshCommand.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Called as the user scrolls. A gap of fewer than 30 rows between the shown rows and all
        /// rows shows the full result; a gap of 30 or more shows 20 more rows.
        /// </summary>
        public void LoadMoreData()
        {
            // Worked example: 20 rows shown out of 45 leaves a gap of 25, so all 45 are shown; 20
            // out of 100 leaves a gap of 80, so the first 40 are shown. A null result gives a data
            // count of 0 and nothing changes.
            int lazyCount = SiteNotificationLazyList.Count;
            int dataCount = SiteNotificationsList.Result != null ? SiteNotificationsList.Result.Count : 0;
            if (SiteNotificationsList.Result != null && lazyCount < dataCount)
            {
                SiteNotificationLazyList = (dataCount - lazyCount) < 30 ? SiteNotificationsList.Result : new ObservableCollection<NotificationItemDetail>(SiteNotificationsList.Result.Take(lazyCount + 20));
            }
        }

        public SiteNewNotificationsViewModel(Guid siteId, string siteName)
        {

            // DeviceNetwork must be set before the first load below, since SiteNotificationsData
            // reads it straight away.
            DeviceNetwork = DependencyService.Get<INetwork>();
            SiteId = siteId;
            SiteName = siteName;
            UpdateTime = AssetsData.ResourceManager.GetString("LoadingData", new CultureInfo(App.LanguagePreference));
            IsEmptyNotificationVisible = false;
            IsNotificationVisible = true;
            // Each acknowledged event elsewhere in the app reloads this list through
            // AcknowledgeEvent.
            Messenger.Default.Register<SiteEventAcknowledgedMessage>(this, (AcknowledgeEvent));
            // The refresh command stays disabled until the handler attached below sees the first
            // load finish.
            IsBusy = true;
            SiteNotificationsList = new NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>>(SiteNotificationsData());
            SiteNotificationsList.PropertyChanged += SiteNotificationsList_PropertyChanged;
            SiteNotificationsList.Task.ContinueWith(c =>
            {

                if (c.IsCompleted)
                {
                    try
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (SiteNotificationsList.Result != null)
                            {
                                // Same first-page rule as ShowReloadedRows: more than 30 rows
                                // shows the first 20, otherwise the result collection itself is
                                // shown.
                                SiteNotificationLazyList = SiteNotificationsList.Result.Count > 30 ? new ObservableCollection<NotificationItemDetail>(SiteNotificationsList.Result.Take(20)) : SiteNotificationsList.Result;

                            }
                        });


                    }
                    catch (Exception)
                    {
                    }
                }
            });

        }

        /// <summary>
        /// The handler is attached to the new NotifyTaskCompletion here, so IsBusy and the
        /// shown rows are updated by this reload. Result is null after a failed or offline
        /// load, so Clear is then skipped.
        /// </summary>
        private void AcknowledgeEvent(SiteEventAcknowledgedMessage obj)
        {
            // When the shown list is the same instance as Result (30 rows or fewer), Clear empties
            // the screen too, so ShowReloadedRows then sees a count of 0 and takes its first-page
            // path.
            SiteNotificationsList.Result?.Clear();
            SiteNotificationsList = new NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>>(SiteNotificationsData());
            SiteNotificationsList.PropertyChanged += SiteNotificationsList_PropertyChanged;
            SiteNotificationsList.Task.ContinueWith(a => Device.BeginInvokeOnMainThread(ShowReloadedRows));
        }


        public async Task<ObservableCollection<NotificationItemDetail>> SiteNotificationsData()
        {

            try
            {
                var TimeStart = DateTime.Now.Ticks;
                var status = DeviceNetwork.InternetConnectionStatus();
                // Offline: the connection error is shown and null is returned without calling the
                // server.
                if (status.Equals(NetworkStatus.NotReachable))
                {
                    ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    IsErrorVisible = true;
                    return null;
                }
                DateTime from;
                from = DateTime.UtcNow.AddDays(-30);

                // The token is refreshed before both site calls, so neither runs with an expired
                // token.
                await App.UpdateAuthTokenIfExpired();
                var assetCollection = await App.User.Sites.GetAssetsAsync(SiteId);
                var eventCollection = await App.User.Sites.GetEventsAsync(SiteId, from);
                var siteNotify = new ObservableCollection<NotificationItemDetail>();
                // Inner join of unacknowledged events to assets on SourceId = DeviceId; an event
                // with no matching asset yields no entry here.
                var assetDetail = (from e in eventCollection
                                   where !e.Acknowledged
                                    join a in assetCollection on e.SourceId equals a.DeviceId
                                   select new
                                   {
                                       Name = a.Name,
                                       SourceId = e.SourceId,
                                       Code = e.Code,
                                       Timestamp = e.Timestamp,
                                       EventId = e.EventId,
                                       Message = e.Message,
                                       DeviceId = e.DeviceId,
                                       Severity = e.Severity,
                                       Acknowledged = e.Acknowledged

                                   }).ToList();

                // Newest first; this order sets both the row order and the number in each
                // AutomationId.
                var lstEvents = eventCollection.Where(x => !x.Acknowledged).ToList().OrderByDescending(x => x.Timestamp).ToList();


                int rowCount = 0;

                foreach (var singleEvent in lstEvents)
                {
                    var notification = new NotificationItemDetail();
                    // An event with no joined asset falls back to the site name below; when
                    // several assets match, the first one's name is used.
                    var asset = assetDetail.FirstOrDefault(x => x.EventId.Equals(singleEvent.EventId));
                    if (asset != null)
                    {
                        notification.AssetName = asset.Name;
                    }
                    else
                    {
                        notification.AssetName = SiteName;
                    }

                    // Gives each row an id by position, e.g. SiteNewNotify_0 for the newest event.
                    notification.AutomationId = "SiteNewNotify_" + rowCount.ToString();
                    notification.SiteId = SiteId;
                    notification.EventId = singleEvent.EventId;
                    notification.deviceId = singleEvent.DeviceId;
                    notification.EventCode = singleEvent.Code;
                    notification.Status = singleEvent.Severity.ToString();

                    // Timestamps are converted to the device's time zone first, then formatted as
                    // 12-hour time and month/day/year date.
                    var localTime = DependencyService.Get<ITimeConverter>().ConvertUTCToLocalTimeZone(singleEvent.Timestamp);

                    notification.Time = localTime.ToString("hh:mm tt");
                    notification.Date = localTime.ToString("MM/dd/yyyy");
                    // Messages longer than 160 characters keep only their first 160; null or empty
                    // messages pass through unchanged.
                    notification.StatusText = (!string.IsNullOrEmpty(singleEvent.Message) && singleEvent.Message.Length > 160) ? singleEvent.Message.Remove(160) : singleEvent.Message;
                    notification.SourceId = singleEvent.SourceId;
                    // Fault and Error share one icon; any other severity leaves StatusIcon
                    // unset.
                    switch (singleEvent.Severity)
                    {
                        case Severity.Fault:
                            notification.StatusIcon = "FaultShutdownIcon.png";
                            break;
                        case Severity.Error:
                            notification.StatusIcon = "FaultShutdownIcon.png";
                            break;
                        case Severity.Information:
                            notification.StatusIcon = "InformationalIcon.png";
                            break;
                        case Severity.Normal:
                            notification.StatusIcon = "NoFaultIcon.png";
                            break;
                        case Severity.Warning:
                            notification.StatusIcon = "WarningIcon.png";
                            break;


                    }
                    siteNotify.Add(notification);
                    rowCount++;
                }
                // An empty result swaps the list for the empty-state view; it is switched back
                // once rows appear again.
                if (siteNotify.Count == 0)
                {
                    IsEmptyNotificationVisible = true;
                    IsNotificationVisible = false;
                }
                else
                {
                    IsEmptyNotificationVisible = false;
                    IsNotificationVisible = true;
                }

                // The resource text is followed by the current local time, e.g. a prefix plus
                // 03:07:45 PM.
                UpdateTime = string.Format(AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
                var TimeEnd = DateTime.Now.Ticks;
                // TotalSeconds is truncated by the cast, so a 2.7-second load is sent as 2.
                App.DataAnalyticsServiceHandle.SendTimings(ScreenTags.SCR_LIST_NOTIFICATIONS_NEW, (long)new TimeSpan(TimeEnd - TimeStart).TotalSeconds, TimingVariable.DATA_LOAD, TimingLabel.SINGLE_SITE_DETAILS);
                return siteNotify;
            }
            catch (WebApiProxyResponseException e)
            {
                // A 401 response is logged and reported but shows no error banner; every other
                // failure below shows the generic error.
                if (e.StatusCode != System.Net.HttpStatusCode.Unauthorized)
                {
                    ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;
                }

                var exception = new ExceptionModel
                {
                    ExceptionOrigin = "SiteNewNotificationsViewModel:SiteNotificationsData",
                    ExceptionMessage = "Exception occured while fetching new notifications",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exception);
                App.DataAnalyticsServiceHandle.SendErrors(e, DateTime.Now);

            }
            catch (Exception e)
            {
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;

                var exception = new ExceptionModel
                {
                    ExceptionOrigin = "SiteNewNotificationsViewModel:SiteNotificationsData",
                    ExceptionMessage = "Exception occured while fetching new notifications",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exception);
                App.DataAnalyticsServiceHandle.SendErrors(e, DateTime.Now);

            }
            // Reached only after one of the catch blocks, so a failed load yields null and the
            // callers leave the shown rows unchanged.
            return null;
        }


    }
}
