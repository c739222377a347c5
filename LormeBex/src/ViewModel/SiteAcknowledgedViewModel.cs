using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using Xamarin.Forms;
using Torlalor.PowerCommand.MobileClient.Clients;
using LormeBex.Helper.Common;
using LormeBex.Helper.DependencyInterface;
using LormeBex.Model;
using System.Collections.ObjectModel;
using System.ComponentModel;
using LormeBex.CustomControl;
using System.Collections.Generic;
using Torlalor.PowerCommand.MobileClient.Models;
using System.Linq;
using LormeBex.Repository;
using LormeBex.Helper.Enum;
using LormeBex.Helper.ResourceData;
using ResourceData = LormeBex.Helper.ResourceData;
using System.Globalization;

namespace LormeBex.ViewModel
{
    class SiteAcknowledgedViewModel : ViewModelBase
    {
        #region Member Variable
        /// <summary>
        /// Starts with the connection texts so ErrorHeader is never null when
        /// OnInvokeRefreshCommand compares it.
        /// </summary>
        String _errorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
        String _errorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
        private bool _isBusy;
        private Xamarin.Forms.Command refreshCommand;
        private bool _isErrorVisible;
        private string _updateTime;
        private Guid _siteId;
        private NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>> _siteNotificationsList;
        private bool _isEmptyNotificationVisible;
        private bool _isNotificationVisible;
        private bool _isAssetsVisible;
        private Guid _assetId;

        #endregion

        #region Constructor

        /// <summary>
        /// Parameterized constructor used to intialize member variables and other details which required for UI
        /// </summary>
        /// <param name="siteId"> Id of the site</param>
        /// <param name="siteName">Name of the site</param>
        public SiteAcknowledgedViewModel(Guid siteId, String siteName)
        {
            DeviceNetwork = DependencyService.Get<INetwork>(DependencyFetchTarget.GlobalInstance);
            SiteId = siteId;
            SiteName = siteName;
            IsEmptyNotificationVisible = false;
            IsNotificationVisible = true;
            UpdateTime = ResourceData.AssetsData.ResourceManager.GetString("LoadingData", new System.Globalization.CultureInfo(App.LanguagePreference));
            // The load starts from the constructor; this first NotifyTaskCompletion gets no
            // PropertyChanged handler, unlike the ones created on refresh.
            SiteNotificationsList = new NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>>(SiteNotificationsData());
        }
        #endregion

        #region All Asynchronous Task

        /// <summary>
        /// Binding data for notification list
        /// </summary>
        public async Task<ObservableCollection<NotificationItemDetail>> SiteNotificationsData()
        {
            try
            {
                /*Start datanalytics for timing,single site data acknowledged*/
                long TimeStart = System.DateTime.Now.Ticks;

                // The network is checked before the token refresh and the two API calls, so
                // offline loads fail fast with the connection message rather than the generic
                // error.
                if (DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    IsErrorVisible = true;
                    // Returning null instead of throwing leaves the list's result empty and the
                    // connection message showing.
                    return null;
                }
                //Get the events last 30 days and the assets at the same time. Inner joining them based on SourceId and DeviceId
                var from = DateTime.UtcNow.AddDays(-30);

                // The token is refreshed before both site calls, which then run one after the
                // other, assets first.
                await App.UpdateAuthTokenIfExpired();
                List<AssetDetailModel> assetCollection = await App.User.Sites.GetAssetsAsync(SiteId);
                List<EventDetailModel> eventCollection = await App.User.Sites.GetEventsAsync(SiteId, from);

                ObservableCollection<NotificationItemDetail> siteNotificationList = new ObservableCollection<NotificationItemDetail>();

                // Inner join of acknowledged events to assets by SourceId = DeviceId, both cast to
                // Guid? so the key types match; events with no matching asset drop out here and
                // later fall back to the site name.
                var events = eventCollection
                    .Where((x)=> x.Acknowledged)
                    .Join(assetCollection,
                       e => (Guid?)e.SourceId,
                       a => (Guid?)a.DeviceId,
                       (e, a) => new { Name = a.Name, e.SourceId, e.Code, e.Timestamp, e.EventId, e.Message, e.DeviceId, e.Severity, e.Acknowledged }).ToList();
                //Order the events most recent first
                var lastevents = eventCollection.Where(x => x.Acknowledged).ToList().OrderByDescending(x => x.Timestamp).ToList();
                int counter = 0;
                foreach (var singleEvent in lastevents)
                {
                    NotificationItemDetail objcNotification = new NotificationItemDetail();
                    // Looks up by EventId, so if an event matches several assets, the first joined
                    // asset's name is used.
                    var specifiedevent = events.FirstOrDefault(x => x.EventId.Equals(singleEvent.EventId));
                    if (specifiedevent != null)
                    {
                        objcNotification.AssetName = specifiedevent.Name;
                    }
                    else
                    {
                        objcNotification.AssetName = SiteName;
                    }
                    // counter goes up only when an item is added, so AutomationIds run 0, 1, 2 …
                    // without gaps in list order.
                    objcNotification.AutomationId = "SiteAckNotify_" + counter;
                    objcNotification.SiteId = SiteId;
                    objcNotification.EventId = singleEvent.EventId;
                    objcNotification.deviceId = singleEvent.DeviceId;
                    objcNotification.EventCode = singleEvent.Code;
                    objcNotification.Status = singleEvent.Severity.ToString();

                    DateTime eventTime = DependencyService.Get<ITimeConverter>(DependencyFetchTarget.GlobalInstance).ConvertUTCToLocalTimeZone(singleEvent.Timestamp);
                    objcNotification.Time = eventTime.ToString("hh:mm tt");
                    objcNotification.Date = eventTime.ToString("MM/dd/yyyy");
                    // Caps the message at 160 characters: a 200-character message keeps its first
                    // 160, and null or empty messages pass through unchanged.
                    objcNotification.StatusText = !string.IsNullOrEmpty(singleEvent.Message) && singleEvent.Message.Length > 160 ? singleEvent.Message.Remove(160) : singleEvent.Message;
                    objcNotification.SourceId = singleEvent.SourceId;

                    // Error and Fault share one icon; a severity not listed here leaves
                    // StatusIcon unset.
                    switch (singleEvent.Severity)
                    {
                        case Severity.Error: objcNotification.StatusIcon = "FaultShutdownIcon.png";
                            break;
                        case Severity.Fault: objcNotification.StatusIcon = "FaultShutdownIcon.png";
                            break;
                        case Severity.Information:
                            {
                                objcNotification.StatusIcon = "InformationalIcon.png";
                                break;
                            }
                        case Severity.Normal:
                            {
                                objcNotification.StatusIcon = "NoFaultIcon.png";
                                break;
                            }
                        case Severity.Warning:
                            {
                                objcNotification.StatusIcon = "WarningIcon.png";
                                break;
                            }
                    }
                    // Always true here because lastevents is already filtered on Acknowledged.
                    if (singleEvent.Acknowledged)
                    {
                        siteNotificationList.Add(objcNotification);
                        counter++;
                    }
                }
                // With no acknowledged events the empty-state view is switched on; otherwise the
                // list view is shown again.
                if (siteNotificationList.Count == 0)
                {
                    IsEmptyNotificationVisible = true;
                    IsNotificationVisible = false;
                }
                else
                {
                    IsEmptyNotificationVisible = false;
                    IsNotificationVisible = true;
                }
                // The "Updated_at" text is joined to the format "{0:hh:mm:ss tt}" before
                // formatting, so any braces in that text would be read as format items.
                UpdateTime = string.Format(ResourceData.AppData.ResourceManager.GetString("Updated_at", new System.Globalization.CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
                /*For single site data acknowledged sending timings to analytics*/
                long TimeEnd = System.DateTime.Now.Ticks;
                // Elapsed ticks are converted to whole seconds and truncated, so a 1.9 s load is
                // reported as 1.
                long elapsedSpan = (long)new TimeSpan(TimeEnd - TimeStart).TotalSeconds;
                App.DataAnalyticsServiceHandle.SendTimings(ScreenTags.SCR_LIST_NOTIFICATIONS_ACK, elapsedSpan, TimingVariable.DATA_LOAD, TimingLabel.SINGLE_SITE_DETAILS);
                return siteNotificationList;
            }
            catch (WebApiProxyResponseException wape)
            {
                // An Unauthorized response shows no error panel, but it is still logged and sent
                // to analytics below.
                if (wape.StatusCode != System.Net.HttpStatusCode.Unauthorized)
                {
                    ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;
                }
                // Save exception details in local database for logging
                var exceptionData = new ExceptionModel
                {
                    ExceptionOrigin = "SiteAcknowledgedViewModel:SiteNotificationsData",
                    ExceptionMessage = "Exception occured while fetching acknowledged notifications data",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionData);
                App.DataAnalyticsServiceHandle.SendErrors(wape, DateTime.Now);
                return null;
            }
            catch (Exception e)
            {
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                // Save exception details in local database for logging
                var exceptionData = new ExceptionModel
                {
                    ExceptionOrigin = "SiteAcknowledgedViewModel:SiteNotificationsData",
                    ExceptionMessage = "Exception occured while fetching acknowledged notifications data",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionData);
                App.DataAnalyticsServiceHandle.SendErrors(e, DateTime.Now);
                return null;
            }
        }
        #endregion

        #region Properties required for UI

        public bool IsBusy
        {
            get { return _isBusy; }
            set { Set(ref _isBusy, value); }
        }

        /// <summary>
        /// Refresh command invoked when user pressed refresh button
        /// </summary>
        public Xamarin.Forms.Command RefreshCommand
        {
            // Created lazily once; CanExecute follows IsBusy only when ChangeCanExecute is raised.
            get { return refreshCommand ?? (refreshCommand = new Xamarin.Forms.Command(OnInvokeRefreshCommand, () => !IsBusy)); }
        }

        /// <summary>
        /// This method is responsible to perform some activity whenever an event raised on clicking refresh button
        /// </summary>
        private void OnInvokeRefreshCommand()
        {
            if (IsBusy)
            {
                return;
            }
            // IsBusy is set back to false a few lines later before the load finishes, because the
            // task runs inside NotifyTaskCompletion and is not awaited here; the busy window
            // covers only starting the load.
            IsBusy = true;
            RefreshCommand.ChangeCanExecute();
            // this condition is checkig if internet connection is not available then not to fetch data because it will through the exception
            if (!(ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")) && IsErrorVisible)
                || !DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                IsErrorVisible = false;
                SiteNotificationsList = new NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>>(SiteNotificationsData());
                // A new handler is attached on every refresh to the new NotifyTaskCompletion;
                // earlier instances keep their own handlers until they are collected.
                SiteNotificationsList.PropertyChanged += SiteNotificationsList_PropertyChanged;
            }
            
            IsBusy = false;
            RefreshCommand.ChangeCanExecute();
        }

        /// <summary>
        /// This method will be called when datasource will be changed for the list used for Binding the data
        /// </summary>
        /// <param name="sender">data source</param>
        /// <param name="e">propertychanged eventargs</param>
        void SiteNotificationsList_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var propertyChanged = sender as NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>>;
            if (propertyChanged == null)
            {
                return;
            }
            // Clears IsBusy on any change while still running, cancelled or faulted; a successful
            // completion leaves it as is.
            if (propertyChanged.IsNotCompleted || propertyChanged.IsCanceled
                || propertyChanged.IsFaulted)
            {
                IsBusy = false;
            }
        }

        public INetwork DeviceNetwork { get; set; }

        public IDialogService Service { get; set; }

        // this is for binding of error header in the grid at UI if any exception occcur while fetchigng data from server
        public String ErrorHeader
        {
            get { return _errorHeader; }
            set
            {
                Set<String>(ref _errorHeader, value);
            }
        }

        // this is for binding of error text  in the grid at UI if any exception occcur while fetchigng data from server
        public String ErrorText
        {
            get { return _errorText; }
            set
            {
                Set<String>(ref _errorText, value);
            }
        }

        // this is for binding of error grid  visibility at UI if any exception occcur while fetchigng data from server
        public bool IsErrorVisible
        {
			get { return _isErrorVisible; }
			set
            {
                Set<bool>(ref _isErrorVisible, value);
            }
        }

        public string UpdateTime
        {
            get { return _updateTime; }
            set
            {
                Set<string>(ref _updateTime, value);
            }
        }

        /// <summary>
        /// Variable used for storing site Id
        /// </summary>
        public Guid SiteId
        {
            get { return _siteId; }
            // A plain setter with no change notification; bindings do not see later changes to
            // SiteId.
            set { _siteId = value; }
        }

        /// <summary>
        /// hold the list of notification for particular site
        /// </summary>
        public NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>> SiteNotificationsList
        {
            get { return _siteNotificationsList; }
            set
            {
                Set(ref _siteNotificationsList, value);
            }
        }

        /// <summary>
        /// visibility of grid on the basis of notification availability
        /// </summary>
        public bool IsEmptyNotificationVisible
        {
            // Backed by _isNotificationVisible rather than _isEmptyNotificationVisible, so this
            // getter and setter read and write the other flag's field; the two flags stay in sync
            // only through their paired setters.
            get { return _isNotificationVisible; }
            set
            {
                Set(ref _isNotificationVisible, value);
            }
        }

        /// <summary>
        /// visibility of grid on the basis of notification availability
        /// </summary>
        public bool IsNotificationVisible
        {
            // Backed by _isEmptyNotificationVisible, the reverse of IsEmptyNotificationVisible;
            // bindings see each value under the other property's name.
            get { return _isEmptyNotificationVisible; }
            set
            {
                Set(ref _isEmptyNotificationVisible, value);
            }
        }

        /// <summary>
        /// holds the visibility value of assets
        /// </summary>
        public bool IsAssetsVisible
        {
            get { return _isAssetsVisible; }
            set
            {
                Set(ref _isAssetsVisible, value);
            }
        }

        /// <summary>
        /// Holds the asset id value the selected asset
        /// </summary>
        public Guid AssetId
        {
            get { return _assetId; }
            set { _assetId = value; }
        }

        /// <summary>
        /// Holds the site name
        /// </summary>
        public string SiteName { get; set; }
        #endregion
    }
}
