/*
 * Loads the discrete sensors of one site for display and exposes the result and the view state as
 * bindable properties. The site-id constructor starts LoadSensorData at once and wraps the task in
 * NotifyTaskCompletion, so the view binds to a result that is still pending. LoadSensorData
 * refreshes the auth token, fetches the site's records, turns true/false values into localized
 * Active/Inactive text and sets the list, empty-state and timestamp properties. Failures set the
 * error text and flags, save an exception record and return null. RefreshCommand starts the same
 * load again, guarded by IsBusy.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;
using Torlalor.PowerCommand.MobileClient.Clients;
using Torlalor.PowerCommand.MobileClient.Models;
using GalaSoft.MvvmLight;
using LormeBex.Helper;
using LormeBex.Helper.DependencyInterface;
using LormeBex.Helper.ResourceData;
using System.Collections.ObjectModel;
using LormeBex.Model;
using LormeBex.Helper.Common;

namespace LormeBex.ViewModel
{
    public class DiscreteSensorsViewModel : ViewModelBase
    {
        /// <summary>
        /// These start out as the connection header and text, and the refresh handler compares
        /// ErrorHeader with that same header to decide whether to reload.
        /// </summary>
        string _errorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
        string _errorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
        /// <summary>
        /// SiteId is assigned before LoadSensorData starts, because GetSiteRecords reads SiteId to
        /// choose the site.
        /// </summary>
        public DiscreteSensorsViewModel(Guid paramSiteId)
        {
            DeviceNetwork = DependencyService.Get<INetwork>();
            SiteId = paramSiteId;
            UpdateTime = AssetsData.ResourceManager.GetString("LoadingData", new CultureInfo(App.LanguagePreference));
            DiscreteSensorDataItemDetailList = new NotifyTaskCompletion<ObservableCollection<SensorDetail>>(LoadSensorData());
        }
        /// <summary>
        /// Starts no load, so DiscreteSensorDataItemDetailList stays null and SiteId keeps its
        /// default value.
        /// </summary>
        public DiscreteSensorsViewModel()
        {
            UpdateTime = AssetsData.ResourceManager.GetString("LoadingData", new CultureInfo(App.LanguagePreference));
            IsListVisible = true;
            SensorDetail Current = new SensorDetail();
            Current.SensorProperty = "Source1Connected";
            Current.SensorValue = "Inactive";
        }
        public INetwork DeviceNetwork { get; set; }

        /// <summary>
        /// Every setter in this class goes through ViewModelBase.Set, which stores the value and
        /// raises property-change notification for the binding.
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

        bool _isErrorVisible;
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

        private Guid _siteId;
        public Guid SiteId
        {
            get
            {
                return _siteId;
            }
            set
            {
                Set(ref _siteId, value);
            }
        }
        private NotifyTaskCompletion<ObservableCollection<SensorDetail>> _discreteSensorDataItemDetailList;
        public NotifyTaskCompletion<ObservableCollection<SensorDetail>> DiscreteSensorDataItemDetailList
        {
            get
            {
                return _discreteSensorDataItemDetailList;
            }
            set
            {
                Set(ref _discreteSensorDataItemDetailList, value);
            }
        }

        private string _updateTime;
        public string UpdateTime
        {
            get
            {
                return _updateTime;
            }
            set
            {
                Set(ref _updateTime, value);
            }
        }


        bool _isStackVisible;
        public bool IsStackVisible
        {
            get
            {
                return _isStackVisible;
            }
            set
            {
                Set(ref _isStackVisible, value);
            }
        }

        bool _isListVisible;
        public bool IsListVisible
        {
            get
            {
                return _isListVisible;
            }
            set
            {
                Set(ref _isListVisible, value);
            }
        }

        bool _isBusy;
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
        /// Casts App.User to WebApiClients, so any other user type throws here. When the call comes
        /// from LoadSensorData, its general catch handles that.
        /// </summary>
        public async Task<List<SensorDetailModel>> GetSiteRecords()
        {
            await App.UpdateAuthTokenIfExpired();
            return await ((WebApiClients)App.User).Sites.GetSensorDataAsync(SiteId);
        }

        public async Task<ObservableCollection<SensorDetail>> LoadSensorData()
        {
            try
            {
                await App.UpdateAuthTokenIfExpired();
                ObservableCollection<SensorDetail> records = new ObservableCollection<SensorDetail>();
                // A null value gives a row with an empty value, and a value reading "true" or
                // "false" in any letter case gives Active or Inactive. Any other value is dropped.
                // For example, values null, True and 12.5 give two rows: one empty and one Active.
                foreach (var item in await GetSiteRecords())
                {
                    SensorDetail Current;
                    var switchKey = String.Empty;
                    if (item.Value != null)
                    {
                        switchKey = item.Value.ToString().ToLower();
                    }
                    else
                    {
                        // A null Name throws at ToString, and the general catch below handles it.
                        Current = new SensorDetail { SensorProperty = item.Name.ToString(), SensorValue = GenSetData.EmptyString };
                        records.Add(Current);
                        continue;
                    }

                    if (switchKey.Equals("true") || switchKey.Equals("false"))
                    {
                        Current = new SensorDetail();
                        Current.SensorProperty = item.Name.ToString();
                        if (item.Value.ToString().ToLower().Equals("true"))
                        {
                            Current.SensorValue = GetResourceData.GetResourceValueFromSensorData("Active");
                        }
                        else
                        {
                            Current.SensorValue = GetResourceData.GetResourceValueFromSensorData("Inactive");
                        }
                        records.Add(Current);
                    }
                }

                // An empty result hides the list and shows the empty-state stack. A non-empty
                // result only shows the list and never sets IsStackVisible back to false.
                if (records.Count == 0)
                {
                    IsListVisible = false;
                    IsStackVisible = true;
                }
                else
                {
                    IsListVisible = true;
                }
                // The localized prefix is joined to a format of 12-hour time with an AM/PM
                // designator, so 14:05:09 shows as 02:05:09 PM. No format provider is passed, so
                // the current culture formats the time.
                UpdateTime = string.Format(AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
                return records;
            }
            catch (WebApiProxyResponseException e)
            {

                // A 401 status shows no error message, but the failure is still logged and the
                // method still returns null.
                if ((int)e.StatusCode != 401)
                {
                    ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;

                }
                // Only a fixed origin, message and time are saved; the exception's own details are
                // not stored.
                Repository.ExceptionModel ExcpData = new Repository.ExceptionModel { ExceptionOrigin = "DiscreteSensorsViewModel:LoadSensorData", ExceptionMessage = "Exception Occured while LoadSensorData", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(ExcpData);
                return null;
            }
            catch (Exception)
            {
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                Repository.ExceptionModel ExcpData = new Repository.ExceptionModel { ExceptionOrigin = "DiscreteSensorsViewModel:LoadSensorData", ExceptionMessage = "Exception Occured while LoadSensorData", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(ExcpData);
                return null;
            }

        }
        Command _refreshCommand;
        public Command RefreshCommand
        {
            get
            {
                // The command is created once, on first access. CanExecute returns !IsBusy, so
                // ChangeCanExecute must be called after each IsBusy change for the view to see it.
                return _refreshCommand ?? (_refreshCommand = new Command(OnInvokeSiteStausRefreshCommand, () => { return !IsBusy; }));
            }
        }


        /// <summary>
        /// LoadSensorData is not awaited here, so IsBusy goes back to false as soon as the new load
        /// task has started, not when the load finishes.
        /// </summary>
        private void OnInvokeSiteStausRefreshCommand()
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            RefreshCommand.ChangeCanExecute();
            // A reload is skipped only when the connection error is showing. In every other case
            // any error is hidden first, and a new wrapped task replaces the bound one.
            if (!ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")) || IsErrorVisible != true)
            {
                IsErrorVisible = false;
                DiscreteSensorDataItemDetailList = new NotifyTaskCompletion<ObservableCollection<SensorDetail>>(LoadSensorData());
            }
            IsBusy = false;
            RefreshCommand.ChangeCanExecute();
        }
    }
}
