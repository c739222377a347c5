/*
 * Loads an asset's events, turns the acknowledged ones into list items and exposes them and the
 * page state through bindable properties. GetActiveTransferSwitchAcknowledgedNotificationsData
 * checks connectivity, refreshes the auth token, fetches events, maps each one to a
 * NotificationItemDetail and then sets the empty-list or list visibility flags. Its task is
 * wrapped in NotifyTaskCompletion and assigned to TransferSwitchAcknowledgedNotificationsList,
 * both by the constructor and by RefreshCommand. Failures are reported through ErrorHeader,
 * ErrorText and IsErrorVisible, and they are also logged to App.ExceptionHandlerDatabase and
 * analytics. Property setters use ViewModelBase.Set, which raises PropertyChanged for the binding.
 */
using LormeBex.Helper;
using LormeBex.Helper.DependencyInterface;
using LormeBex.Helper.Common;
using LormeBex.Model;
using LormeBex.Repository;
using LormeBex.Helper.Enum;
using LormeBex.Helper.ResourceData;
using GalaSoft.MvvmLight;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Torlalor.PowerCommand.MobileClient.Models;
using Torlalor.PowerCommand.MobileClient.Clients;
using System.Globalization;

namespace LormeBex.Modules.SwitchAcknowledged
{
    public class SwitchAcknowledgedViewModel : ViewModelBase
    {
        /// <summary>
        /// private variable is used to binding with isbusy property
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// private variable is used to binding with refreshcommand
        /// </summary>
        private Xamarin.Forms.Command refreshCommand;

        /// <summary>
        /// private variable is used to binding with IsErrorVisible
        /// </summary>
        private bool _isErrorVisible = false;

        /// <summary>
        /// private variable for UpdateTime property
        /// </summary>
        private string _updateTime;

        /// <summary>
        /// private variable for ErrorHeader property
        /// </summary>
        private string _errorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");

        /// <summary>
        /// private variable for ErrorText property
        /// </summary>
        private string _errorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");

        /// <summary>
        /// private variable for TransferSwitchAcknowledgedNotificationsList property
        /// </summary>
        private NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>> _transferSwitchNotificationsList;

        /// <summary>
        /// private variable for IsNotificationVisible property
        /// </summary>
        private bool _isEmptyNotificationVisible;

        /// <summary>
        /// private variable for IsEmptyNotificationVisible property
        /// </summary>
        private bool _isNotificationVisible;

        /// <summary>
        /// private variable for IsAssetsVisible property
        /// </summary>
        private bool _isAssetsVisible;

        private Guid _assetId;

        /// <summary>
        /// Starts the first load at once, so the list begins fetching as soon as the view model
        /// exists; UpdateTime shows the loading text until the load succeeds.
        /// </summary>
        public SwitchAcknowledgedViewModel(Guid AssetsId)
        {
            // Resolved before the load starts because the loader uses it for its connectivity
            // check.
            this.DeviceNetwork = DependencyService.Get<INetwork>();
            AssetId = AssetsId;
            IsEmptyNotificationVisible = false;
            IsNotificationVisible = true;
            UpdateTime = AssetsData.ResourceManager.GetString("LoadingData", new CultureInfo(App.LanguagePreference));
            TransferSwitchAcknowledgedNotificationsList = new NotifyTaskCompletion<System.Collections.ObjectModel.ObservableCollection<NotificationItemDetail>>(GetActiveTransferSwitchAcknowledgedNotificationsData());
        }

        /// <summary>
        /// Gets and shows the Notifications acknowledged data for Transfer Switch
        /// </summary>
        /// <returns></returns>
        public async Task<ObservableCollection<NotificationItemDetail>> GetActiveTransferSwitchAcknowledgedNotificationsData()
        {
            // Filled only on success; on a general exception it stays empty and is returned as an
            // empty list.
            ObservableCollection<NotificationItemDetail> records = new ObservableCollection<NotificationItemDetail>();
            try
            {
                Int64 TimeStart = DateTime.Now.Ticks;
                // Offline: the connection error is shown and null is returned before any request
                // is made. The visibility flags below are skipped, so they keep their previous
                // values.
                if (DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    IsErrorVisible = true;
                    return null;
                }
                // The token is refreshed before the event request so the call does not go out with
                // an expired token.
                await App.UpdateAuthTokenIfExpired();
                // The start point passed is 30 days before the current UTC time.
                List<EventDetailModel> switchNotifications = await App.User.Assets.GetEventsAsync(AssetId, DateTime.UtcNow.AddDays(-30));
               
                // Counts every event, acknowledged or not, so AutomationIds can have gaps. For
                // example, if the second of three events is unacknowledged, the items get
                // SwitchAckNotify_0 and SwitchAckNotify_2.
                int id = 0;
                foreach (var notification in switchNotifications)
                {
                     // The timestamp is converted to local time twice, once for the 12-hour time
                     // and once for the date. Messages longer than 160 characters keep only their
                     // first 160; a 200-character message loses its last 40.
                     NotificationItemDetail alert = new NotificationItemDetail
                        {
                            AssetKind = "Switch",
                            Time = (DependencyService.Get<ITimeConverter>().ConvertUTCToLocalTimeZone(notification.Timestamp)).ToString("hh:mm tt"),
                            Date = (DependencyService.Get<ITimeConverter>().ConvertUTCToLocalTimeZone(notification.Timestamp)).ToString("MM/dd/yyyy"),
                            AutomationId = "SwitchAckNotify_" + Convert.ToString(id),
                            EventId=notification.EventId,
                            deviceId=notification.DeviceId,
                            EventCode=notification.Code,
                            Status = notification.Severity.ToString(),
                            StatusText = notification.Message.Length > 160 ?
                                            notification.Message.Remove(160) : notification.Message,
                            SourceId = notification.SourceId
                        };
                     // Fault and Error share one icon, and a severity not listed leaves StatusIcon
                     // unset.
                     switch (notification.Severity)
                     { 
                         case Severity.Fault:
                         case Severity.Error: 
                                alert.StatusIcon = "FaultShutdownIcon.png";
                                break;
                         case Severity.Information:
                                alert.StatusIcon = "InformationalIcon.png";
                                break;
                         case Severity.None:
                                alert.StatusIcon = "NoFaultIcon.png";
                                break;
                         case Severity.Warning:
                                alert.StatusIcon = "WarningIcon.png";
                                break;
                     }
                    // Unacknowledged events are mapped but dropped here.
                    if (notification.Acknowledged)
                    {
                        records.Add(alert);
                    }
                    ++id;
                }
                // Set only after a complete successful pass, so a failed load keeps the previous
                // text.
                UpdateTime = string.Format(AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
                Int64 TimeEnd = DateTime.Now.Ticks;
                // The tick difference is turned into seconds and cast to Int64, which truncates: a
                // load of 2.7 seconds is reported as 2.
                App.DataAnalyticsServiceHandle.SendTimings(ScreenTags.SCR_LIST_NOTIFICATIONS_ACK,(Int64)(new TimeSpan(TimeEnd - TimeStart)).TotalSeconds, TimingVariable.DATA_LOAD, TimingLabel.ATS_DATA);
            }
            catch (WebApiProxyResponseException ex)
            {
                // Unauthorized responses skip the error block, but they are still logged, and the
                // method still returns null.
                if (ex.StatusCode != System.Net.HttpStatusCode.Unauthorized)
                {
                    ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;

                }

                ExceptionModel exceptionModel = new ExceptionModel
                {
                    ExceptionOrigin = "SwitchAcknowledgedViewModel:GetActiveTransferSwitchAcknowledgedNotificationsData",
                    ExceptionMessage = "Exception occured during fetching acknowledged notification data from services",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
                // Returning null here also skips the visibility flags at the end.
                return null;
            }
            catch (Exception exception)
            {
                // This branch does not return, so execution reaches the count check with an empty
                // collection and the empty-list flag is turned on.
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;

                ExceptionModel exceptionModel = new ExceptionModel
                {
                    ExceptionOrigin = "SwitchAcknowledgedViewModel:GetActiveTransferSwitchAcknowledgedNotificationsData",
                    ExceptionMessage = "Exception occured during fetching acknowledged notification data from services",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(exception, DateTime.Now);
            }

            // Zero records shows the empty-list state; any records show the list.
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
        /// Gets or sets whether the RefreshCommand is in progress
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set { Set(ref _isBusy, value); }
        }

        /// <summary>
        /// Gets the RefreshCommand, which should be invoked when the refresh button is clicked 
        /// </summary>
        public Command RefreshCommand
        {
            get
            {
                // Created on first access and reused afterwards; CanExecute is false while IsBusy
                // is set.
                return refreshCommand ??
                       (refreshCommand = new Command(OnInvokeRefreshCommand, () => !IsBusy));
            }
        }

        /// <summary>
        /// Invokes the refresh command
        /// </summary>
        void OnInvokeRefreshCommand()
        {
            // Guards against a second run while a refresh is already marked busy.
            if (IsBusy)
                return;

            IsBusy = true;

            // Makes bound controls query CanExecute again now that IsBusy has changed.
            RefreshCommand.ChangeCanExecute();

            // A reload starts unless the connection error is the one currently showing. After a
            // load error (ErrorHeader set to the error header), a refresh reloads; while the
            // connection error is visible, it does nothing.
            if (!ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")) || !IsErrorVisible)
            {
                IsErrorVisible = false;
                TransferSwitchAcknowledgedNotificationsList = new NotifyTaskCompletion<System.Collections.ObjectModel.ObservableCollection<NotificationItemDetail>>(GetActiveTransferSwitchAcknowledgedNotificationsData());
                // Each reload gets its own wrapper, and this handler is attached to each new one.
                TransferSwitchAcknowledgedNotificationsList.PropertyChanged += ChangeIndicatorStatus;
            }

            // IsBusy is cleared as soon as the load has been started, not when it completes,
            // because the loader runs on after its first await.
            IsBusy = false;
            RefreshCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Called on every property change of a load wrapper; when the wrapper reports canceled,
        /// faulted or not completed, IsBusy is cleared.
        /// </summary>
        private void ChangeIndicatorStatus(object sender, PropertyChangedEventArgs e)
        {
            NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>> notificationsDetails = sender as NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>>;
            if (notificationsDetails == null)
                return;
            if (notificationsDetails.IsCanceled || notificationsDetails.IsFaulted || notificationsDetails.IsNotCompleted)
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// instance for INetwork interface implementation, which is Helper class
        /// </summary>
        public INetwork DeviceNetwork { get; set; }

        /// <summary>
        /// ErrorHeader property is to inform the user that the connection is down
        /// </summary>
        public string ErrorHeader
        {
            get { return _errorHeader; }
            set { Set(ref _errorHeader, value); }
        }

        /// <summary>
        /// ErrorText property is to inform the user in detail about the connectivity
        /// </summary>
        public string ErrorText
        {
            get { return _errorText; }
            set { Set(ref _errorText, value); }
        }

        /// <summary>
        /// IErrorVisible is to change the visibility of the error block
        /// </summary>
        public bool IsErrorVisible
        {
            get { return _isErrorVisible; }

            set { Set(ref _isErrorVisible, value); }
        }

        /// <summary>
        /// UpdateTime is use to set when trying to fetching data again
        /// </summary>
        public string UpdateTime
        {
            get { return _updateTime; }
            set { Set(ref _updateTime, value); }
        }
        /// <summary>
        /// public property for TransferSwitchAcknowledgedNotificationsList
        /// </summary>
        public NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>> TransferSwitchAcknowledgedNotificationsList
        {
            get { return _transferSwitchNotificationsList; }
            set { Set(ref _transferSwitchNotificationsList, value); }
        }


        /// <summary>
        /// to check if the notification list is empty
        /// </summary>
        public bool IsEmptyNotificationVisible
        {
            // Getter and setter use the same field, so the value read is the value last set.
            get { return _isNotificationVisible; }
            set { Set(ref _isNotificationVisible, value); }
        }
        /// <summary>
        /// to check if the notification list is visible
        /// </summary>
        public bool IsNotificationVisible
        {
            // Getter and setter use the same field, so the value read is the value last set.
            get { return _isEmptyNotificationVisible; }
            set { Set(ref _isEmptyNotificationVisible, value); }
        }
        /// <summary>
        /// To check if the Assets data is visible
        /// </summary>
        public bool IsAssetsVisible
        {
            get { return _isAssetsVisible; }
            set { Set(ref _isAssetsVisible, value); }
        }

        /// <summary>
        /// asset id for current view model,this is  used to get the data for the particular generator
        /// </summary>
        public Guid AssetId { get => _assetId; set => _assetId = value; }
    }
}
