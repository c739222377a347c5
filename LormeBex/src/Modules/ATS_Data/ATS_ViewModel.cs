using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using LormeBex.Helper;
using LormeBex.Helper.Common;
using LormeBex.Helper.DependencyInterface;
using LormeBex.Helper.Enum;
using LormeBex.Helper.ResourceData;
using ResourceData = LormeBex.Helper.ResourceData;
using LormeBex.Model;
using LormeBex.Repository;
using Torlalor.PowerCommand.MobileClient.Clients;
using Torlalor.PowerCommand.MobileClient.Models;
using GalaSoft.MvvmLight;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNet.SignalR.Client.Hubs;
using Microsoft.AspNet.SignalR.Client.Transports;
using Microsoft.AspNet.SignalR.Client.Http;
using Xamarin.Forms;

namespace LormeBex.Modules.ATS_Data
{
    /// <summary>
    /// Backs one section of the transfer switch screen, chosen by the SwitchDataType given at
    /// construction. Data comes from the service on load or refresh, and from telemetry pushes once
    /// OpenAsset has run.
    /// </summary>
    internal class ATS_ViewModel : ViewModelBase, I_ATS_BaseVM
    {
        private AssetType AssetTypeGlobal;
        /// <summary>
        /// The section type and asset are fixed for the object's lifetime, and the first load
        /// starts here. AssetType defaults to ATS; only PS0600 changes behaviour, in the source
        /// status section.
        /// </summary>
        public ATS_ViewModel(Guid AssetsId, SwitchDataType aTSDataType, AssetType assetType = AssetType.ATS)
        {
            DeviceNetwork = DependencyService.Get<INetwork>(DependencyFetchTarget.GlobalInstance);
            DataTypeGlobal = aTSDataType;
            AssetId = AssetsId;
            AssetTypeGlobal = assetType;
            // Shows the localized loading text until a loader writes its own "updated at" time.
            UpdateTime = ResourceData.AssetsData.ResourceManager.GetString("LoadingData", new CultureInfo(App.LanguagePreference));
            RefreshData(aTSDataType);
        }
        bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set { Set(ref _isBusy, value); }
        }
        private Command refreshCommand;
        public Command RefreshCommand
        {
            get
            {
                // Created lazily so that the same instance is returned to every binding. It can
                // execute only while IsBusy is false.
                return refreshCommand ?? (refreshCommand = new Command(() => OnInvokeRefreshCommand(), () => !IsBusy));
            }
        }

        /// <summary>
        /// Builds a fresh load for the current section with no pushed data, so a refresh always
        /// fetches from the service.
        /// </summary>
        private void OnInvokeRefreshCommand()
        {
            if (IsBusy)
                return;
            // CanExecute reads IsBusy, so ChangeCanExecute must follow each change for bound
            // controls to re-query it.
            IsBusy = true;
            RefreshCommand.ChangeCanExecute();
            switch (DataTypeGlobal)
            {
                case SwitchDataType.AnnunciatorData:
                    TransferSwitchAnnunciator = new NotifyTaskCompletion<ObservableCollection<AssetDataAnnunciatorItemDetail>>(LoadAnnunciatorData());
                    TransferSwitchAnnunciator.PropertyChanged += ChangeIndicatorStatus;
                    break;
                case SwitchDataType.Source1:
                    SwitchLoadSourceData = new NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>>(SwitchLoadSourceDataFunc(DataTypeGlobal));
                    SwitchLoadSourceData.PropertyChanged += ChangeStatus;
                    break;
                case SwitchDataType.Source2:
                    SwitchLoadSourceData = new NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>>(SwitchLoadSourceDataFunc(DataTypeGlobal));
                    SwitchLoadSourceData.PropertyChanged += ChangeStatus;
                    break;
                case SwitchDataType.LoadData:
                    SwitchLoadSourceData = new NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>>(SwitchLoadSourceDataFunc(DataTypeGlobal));
                    SwitchLoadSourceData.PropertyChanged += ChangeStatus;
                    break;
                case SwitchDataType.SourceStatus:
                    TransferSwitchSourceStatusItemDetailList = new NotifyTaskCompletion<ObservableCollection<AssetDataEngineItemDetail>>(LoadSourceStatusData());
                    TransferSwitchSourceStatusItemDetailList.PropertyChanged += ChangeSourceStatus;
                    break;
                default:
                    break;
            }
            // Each loader is started without awaiting it, so this line runs before the load
            // finishes.
            IsBusy = false;
            RefreshCommand.ChangeCanExecute();
        }

        /// <summary>
        /// The sender is cast to a specific type, so the handler ignores notifications from other
        /// task types. IsBusy is cleared when the task is canceled, faulted or still pending.
        /// </summary>
        private void ChangeSourceStatus(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyTaskCompletion<ObservableCollection<AssetDataEngineItemDetail>> notifyTaskCompletion = sender as NotifyTaskCompletion<ObservableCollection<AssetDataEngineItemDetail>>;
            if (notifyTaskCompletion == null)
                return;
            if (notifyTaskCompletion.IsCanceled || notifyTaskCompletion.IsFaulted || notifyTaskCompletion.IsNotCompleted)
                IsBusy = false;
        }

        /// <summary>
        /// Same rule as ChangeSourceStatus, for the Source 1, Source 2 and Load reading tables.
        /// </summary>
        private void ChangeStatus(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>> notifyTaskCompletion = sender as NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>>;
            if (notifyTaskCompletion == null)
                return;
            if (notifyTaskCompletion.IsCanceled || notifyTaskCompletion.IsFaulted || notifyTaskCompletion.IsNotCompleted)
                IsBusy = false;
        }

        /// <summary>
        /// Same rule as ChangeSourceStatus, for the annunciator lamp list.
        /// </summary>
        private void ChangeIndicatorStatus(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyTaskCompletion<ObservableCollection<AssetDataAnnunciatorItemDetail>> notifyTaskCompletion = sender as NotifyTaskCompletion<ObservableCollection<AssetDataAnnunciatorItemDetail>>;
            if (notifyTaskCompletion == null)
                return;
            if (notifyTaskCompletion.IsCanceled || notifyTaskCompletion.IsFaulted || notifyTaskCompletion.IsNotCompleted)
                IsBusy = false;
        }
        SwitchDataType DataTypeGlobal;
        NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>> _switchLoadSourceData;
        public NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>> SwitchLoadSourceData
        {
            get { return _switchLoadSourceData; }
            set { Set(ref _switchLoadSourceData, value); }
        }
        NotifyTaskCompletion<ObservableCollection<AssetDataAnnunciatorItemDetail>> transferSwitchAnnunciator = null;
        NotifyTaskCompletion<ObservableCollection<AssetDataEngineItemDetail>> _transferSwitchSourceStatusItemDetailList;
        public NotifyTaskCompletion<ObservableCollection<AssetDataAnnunciatorItemDetail>> TransferSwitchAnnunciator
        {
            get { return transferSwitchAnnunciator; }
            set { Set(ref transferSwitchAnnunciator, value); }
        }
        public NotifyTaskCompletion<ObservableCollection<AssetDataEngineItemDetail>> TransferSwitchSourceStatusItemDetailList
        {
            get { return _transferSwitchSourceStatusItemDetailList; }
            set { Set(ref _transferSwitchSourceStatusItemDetailList, value); }
        }
        public INetwork DeviceNetwork { get; set; }
        /// <summary>
        /// Defaults to the connection error wording. The loaders replace it with the general error
        /// wording when they fail.
        /// </summary>
        string _errorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
        string _errorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
        public string ErrorHeader
        {
            get { return _errorHeader; }
            set { Set(ref _errorHeader, value); }
        }

        public string ErrorText
        {
            get { return _errorText; }
            set { Set(ref _errorText, value); }
        }
        bool _isErrorVisible;
        public bool IsErrorVisible
        {
            get { return _isErrorVisible; }
            set { Set(ref _isErrorVisible, value); }
        }
        Guid _assetId;
        string _description, _updateTime, _serialNo, _control, _location, _siteName, _model;
        /// <summary>
        /// The setter raises no change notification. The value is read only when a service call
        /// starts.
        /// </summary>
        public Guid AssetId
        {
            get { return _assetId; }
            set { _assetId = value; }
        }
        public string Description
        {
            get { return _description; }
            set { Set(ref _description, value); }
        }

        public string UpdateTime
        {
            get { return _updateTime; }
            set { Set(ref _updateTime, value); }
        }
        public string SerialNo
        {
            get { return _serialNo; }
            set { Set(ref _serialNo, value); }
        }
        public string Control
        {
            get { return _control; }
            set { Set(ref _control, value); }
        }
        public string Location
        {
            get { return _location; }
            set { Set(ref _location, value); }
        }
        public string SiteName
        {
            get { return _siteName; }
            set { Set(ref _siteName, value); }
        }
        public string Model
        {
            get { return _model; }
            set { Set(ref _model, value); }
        }
        string header;
        public string Header
        {
            get { return header; }
            set { Set(ref header, value); }
        }

        #region Open the custom asset and add a subscription for a specific eid
        public async Task<Subscription> OpenAsset(Guid assetId)
        {
            try
            {
                // The observer is held on App, so it is shared across screens. Disposing the
                // previous observer first leaves only one live subscription, and its pushes target
                // this view model.
                App.SignalRUpdate?.Dispose();
                App.SignalRUpdate = await App.User.OpenAssetTelemetryObserver(assetId);
                // Each push rebuilds only the section this view model was created for, using the
                // pushed telemetry and online flag instead of a server fetch.
                App.SignalRUpdate.OnUpdateTelemetry += (sender, e) =>
                {
                    SignalRDataModel aTSSignalRData = new SignalRDataModel
                    {
                        Telemetry = e.Telemetry,
                        IsOnline = e.IsOnline
                    };
                    RefreshData(DataTypeGlobal, aTSSignalRData);
                };
            }
            catch (Exception ex)
            {
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
            }

            // Always returns null. Success is visible only through App.SignalRUpdate.
            return null;
        }

        #endregion
        #region Refresh the all data on the page.
        /// <summary>
        /// Re-evaluates only the section passed in and sets the page header to match it. A non-null
        /// signalRData means the data came from a push rather than the service.
        /// </summary>
        private void RefreshData(SwitchDataType aTSDataType, SignalRDataModel signalRData = null)
        {
            switch (aTSDataType)
            {
                case SwitchDataType.AnnunciatorData:
                    Header = GetResourceData.GetResourceValueFromAppData("ActiveTransferSwitch_Annunciator");
                    var annunciatorLoad = new NotifyTaskCompletion<ObservableCollection<AssetDataAnnunciatorItemDetail>>(LoadAnnunciatorData(signalRData));
                    // The first load is assigned at once so the view can bind to the pending task
                    // and show its loading state. Later loads replace the bound object only after
                    // their task ends, so the previous readings stay on screen until new ones
                    // arrive.
                    if (TransferSwitchAnnunciator == null)
                        TransferSwitchAnnunciator = annunciatorLoad;
                    else
                        annunciatorLoad.Task.ContinueWith(t =>
                        {
                            // The continuation runs on a thread-pool thread, so the bound object
                            // is replaced on the main thread. IsCompleted is also true for faulted
                            // and canceled tasks, so any finished load replaces it.
                            if (t.IsCompleted)
                                Device.BeginInvokeOnMainThread(() => TransferSwitchAnnunciator = annunciatorLoad);
                        });
                    break;
                case SwitchDataType.Source1:
                    Header = GetResourceData.GetResourceValueFromAppData("ActiveTransferSwitch_Source1");
                    var source1Load = new NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>>(SwitchLoadSourceDataFunc(aTSDataType, signalRData));
                    if (SwitchLoadSourceData == null)
                        SwitchLoadSourceData = source1Load;
                    else
                        source1Load.Task.ContinueWith(t =>
                        {
                            if (t.IsCompleted)
                                Device.BeginInvokeOnMainThread(() => SwitchLoadSourceData = source1Load);
                        });
                    break;
                case SwitchDataType.Source2:
                    Header = GetResourceData.GetResourceValueFromAppData("ActiveTransferSwitch_Source2");
                    var source2Load = new NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>>(SwitchLoadSourceDataFunc(aTSDataType, signalRData));
                    if (SwitchLoadSourceData == null)
                        SwitchLoadSourceData = source2Load;
                    else
                        source2Load.Task.ContinueWith(t =>
                        {
                            if (t.IsCompleted)
                                Device.BeginInvokeOnMainThread(() => SwitchLoadSourceData = source2Load);
                        });
                    break;
                case SwitchDataType.LoadData:
                    Header = GetResourceData.GetResourceValueFromAppData("SwitchLoadData_LoadData");
                    var loadDataLoad = new NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>>(SwitchLoadSourceDataFunc(aTSDataType, signalRData));
                    if (SwitchLoadSourceData == null)
                        SwitchLoadSourceData = loadDataLoad;
                    else
                        loadDataLoad.Task.ContinueWith(t =>
                        {
                            if (t.IsCompleted)
                                Device.BeginInvokeOnMainThread(() => SwitchLoadSourceData = loadDataLoad);
                        });
                    break;
                case SwitchDataType.SourceStatus:
                    Header = GetResourceData.GetResourceValueFromAppData("ActiveTransferSwitch_SourceStatus");
                    var sourceStatusLoad = new NotifyTaskCompletion<ObservableCollection<AssetDataEngineItemDetail>>(LoadSourceStatusData(signalRData));
                    if (TransferSwitchSourceStatusItemDetailList == null)
                        TransferSwitchSourceStatusItemDetailList = sourceStatusLoad;
                    else
                        sourceStatusLoad.Task.ContinueWith(t =>
                        {
                            if (t.IsCompleted)
                                Device.BeginInvokeOnMainThread(() => TransferSwitchSourceStatusItemDetailList = sourceStatusLoad);
                        });
                    break;
                default:
                    break;
            }
        }
        #endregion
        #region Get data for Source1, Source2 and Load
        /// <summary>
        /// Fetches details or takes pushed telemetry, then delegates to the table builder for the
        /// requested section. It returns null for other section types or on failure.
        /// </summary>
        public async Task<ObservableCollection<DataAlternatorItemDetail>> SwitchLoadSourceDataFunc(SwitchDataType switchDataType, SignalRDataModel SignalRData = null)
        {
            try
            {
                // The token is refreshed before any service call. It is also refreshed for pushes,
                // which make no call.
                await App.UpdateAuthTokenIfExpired();
                AssetDetailModel details = new AssetDetailModel();
                // A telemetry push is used directly instead of calling the service. Only
                // LastTelemetry is copied; every other detail field keeps its default.
                if (SignalRData != null)
                {
                    details.LastTelemetry = SignalRData.Telemetry;
                }
                else
                {
                    details = await ((WebApiClients)App.User).Assets.GetDetailAsync(AssetId);
                }
                ObservableCollection<DataAlternatorItemDetail> records = new ObservableCollection<DataAlternatorItemDetail>();
                switch (switchDataType)
                {
                    case SwitchDataType.Source1:
                        return LoadSource1Data(details, SignalRData);
                    case SwitchDataType.Source2:
                        return LoadSource2Data(details, SignalRData);
                    case SwitchDataType.LoadData:
                        return TransferSwitchLoadData(details, SignalRData);
                    default:
                        break;
                }
            }
            catch (Exception Ex)
            {
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                ExceptionModel exceptionMessageModel = new ExceptionModel { ExceptionOrigin = "ATSViewModel:SwitchLoadSourceDataFunc", ExceptionMessage = "Exception occured during fetching of ATSViewModel Switch data", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exceptionMessageModel);
                App.DataAnalyticsServiceHandle.SendErrors(Ex, DateTime.Now);
            }
            return null;
        }
        #endregion
        #region Annunciator Data
        /// <summary>
        /// Builds the fixed list of 17 lamps, then colours them from telemetry. On failure it shows
        /// the error banner and returns whatever rows were added.
        /// </summary>
        public async Task<ObservableCollection<AssetDataAnnunciatorItemDetail>> LoadAnnunciatorData(SignalRDataModel SignalRData = null)
        {
            // Declared before the try so the catch path can still return it.
            ObservableCollection<AssetDataAnnunciatorItemDetail> records = new ObservableCollection<AssetDataAnnunciatorItemDetail>();
            try
            {
                await App.UpdateAuthTokenIfExpired();
                AssetDetailModel details = new AssetDetailModel();
                if (SignalRData != null)
                {
                    details.LastTelemetry = SignalRData.Telemetry;
                }
                else
                {
                    details = await ((WebApiClients)App.User).Assets.GetDetailAsync(AssetId);
                }
                // AutomationId values run from AnnunciatorData_0 to AnnunciatorData_16 in the
                // order added. Reordering or inserting a lamp shifts every later id.
                int AnnunciatorIndex = 0;
                // Every lamp starts with its lit colour. SetNfpa later darkens the lamps not
                // reported in the telemetry, so the colour set here is the colour shown when
                // active.
                records.Add(new AssetDataAnnunciatorItemDetail { AnnunciatorStatus = GetResourceData.GetResourceValueFromTransferSwitchData("Source1Connected"), AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromTransferSwitchData("ConnectedSource1"), AnnunciatorCategory = GetResourceData.GetResourceValueFromTransferSwitchData("NfpaExtended"), LedColor = GetResourceData.GetResourceValueFromTransferSwitchData("Source1ConnectedLedColor"), AutomationId = "AnnunciatorData_" + (AnnunciatorIndex++) });
                records.Add(new AssetDataAnnunciatorItemDetail { AnnunciatorStatus = GetResourceData.GetResourceValueFromTransferSwitchData("Source2Connected"), AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromTransferSwitchData("ConnectedSource2"), AnnunciatorCategory = GetResourceData.GetResourceValueFromTransferSwitchData("NfpaExtended"), LedColor = GetResourceData.GetResourceValueFromTransferSwitchData("Source2ConnectedLedColor"), AutomationId = "AnnunciatorData_" + (AnnunciatorIndex++) });
                records.Add(new AssetDataAnnunciatorItemDetail { AnnunciatorStatus = GetResourceData.GetResourceValueFromTransferSwitchData("NotInAuto"), AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromTransferSwitchData("NotAuto"), AnnunciatorCategory = GetResourceData.GetResourceValueFromTransferSwitchData("Nfpa110"), LedColor = GetResourceData.GetResourceValueFromTransferSwitchData("NotinAutoLedColor"), AutomationId = "AnnunciatorData_" + (AnnunciatorIndex++) });
                records.Add(new AssetDataAnnunciatorItemDetail { AnnunciatorStatus = GetResourceData.GetResourceValueFromTransferSwitchData("ChargerACFailure"), AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromTransferSwitchData("ChargerACFailures"), AnnunciatorCategory = GetResourceData.GetResourceValueFromTransferSwitchData("Nfpa110"), LedColor = GetResourceData.GetResourceValueFromTransferSwitchData("ChargerACFailureLedColor"), AutomationId = "AnnunciatorData_" + (AnnunciatorIndex++) });
                records.Add(new AssetDataAnnunciatorItemDetail { AnnunciatorStatus = GetResourceData.GetResourceValueFromTransferSwitchData("Source1Available"), AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromTransferSwitchData("AvailableSource1"), AnnunciatorCategory = GetResourceData.GetResourceValueFromTransferSwitchData("NfpaExtended"), LedColor = GetResourceData.GetResourceValueFromTransferSwitchData("Source1AvailableLedColor"), AutomationId = "AnnunciatorData_" + (AnnunciatorIndex++) });
                records.Add(new AssetDataAnnunciatorItemDetail { AnnunciatorStatus = GetResourceData.GetResourceValueFromTransferSwitchData("Source2Available"), AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromTransferSwitchData("AvailableSource2"), AnnunciatorCategory = GetResourceData.GetResourceValueFromTransferSwitchData("NfpaExtended"), LedColor = GetResourceData.GetResourceValueFromTransferSwitchData("Source2AvailableLedColor"), AutomationId = "AnnunciatorData_" + (AnnunciatorIndex++) });
                records.Add(new AssetDataAnnunciatorItemDetail { AnnunciatorStatus = GetResourceData.GetResourceValueFromTransferSwitchData("ATSCommonAlarm"), AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromTransferSwitchData("ATSCommonAlarms"), AnnunciatorCategory = GetResourceData.GetResourceValueFromTransferSwitchData("Nfpa110"), LedColor = GetResourceData.GetResourceValueFromTransferSwitchData("ATSCommonAlarmLedColor"), AutomationId = "AnnunciatorData_" + (AnnunciatorIndex++) });
                records.Add(new AssetDataAnnunciatorItemDetail { AnnunciatorStatus = GetResourceData.GetResourceValueFromTransferSwitchData("TestExerciseinProgress"), AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromTransferSwitchData("TestExercisesinProgress"), AnnunciatorCategory = GetResourceData.GetResourceValueFromTransferSwitchData("NfpaExtended"), LedColor = GetResourceData.GetResourceValueFromTransferSwitchData("TestExerciseinProgressLedColor"), AutomationId = "AnnunciatorData_" + (AnnunciatorIndex++) });
                records.Add(new AssetDataAnnunciatorItemDetail { AnnunciatorStatus = GetResourceData.GetResourceValueFromTransferSwitchData("LowBatteryVoltage"), AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromTransferSwitchData("LowBatteryVoltages"), AnnunciatorCategory = GetResourceData.GetResourceValueFromTransferSwitchData("NfpaExtended"), LedColor = GetResourceData.GetResourceValueFromTransferSwitchData("LowBatteryVoltageLedColor"), AutomationId = "AnnunciatorData_" + (AnnunciatorIndex++) });
                records.Add(new AssetDataAnnunciatorItemDetail { AnnunciatorStatus = GetResourceData.GetResourceValueFromTransferSwitchData("LoadShed"), AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromTransferSwitchData("LoadSheds"), AnnunciatorCategory = GetResourceData.GetResourceValueFromTransferSwitchData("NfpaExtended"), LedColor = GetResourceData.GetResourceValueFromTransferSwitchData("LoadShedLedColor"), AutomationId = "AnnunciatorData_" + (AnnunciatorIndex++) });
                records.Add(new AssetDataAnnunciatorItemDetail { AnnunciatorStatus = GetResourceData.GetResourceValueFromTransferSwitchData("TransferInhibit"), AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromTransferSwitchData("TransfersInhibit"), AnnunciatorCategory = GetResourceData.GetResourceValueFromTransferSwitchData("NfpaExtended"), LedColor = GetResourceData.GetResourceValueFromTransferSwitchData("TransferInhibitLedColor"), AutomationId = "AnnunciatorData_" + (AnnunciatorIndex++) });
                records.Add(new AssetDataAnnunciatorItemDetail { AnnunciatorStatus = GetResourceData.GetResourceValueFromTransferSwitchData("RetransferInhibit"), AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromTransferSwitchData("RetransfersInhibit"), AnnunciatorCategory = GetResourceData.GetResourceValueFromTransferSwitchData("NfpaExtended"), LedColor = GetResourceData.GetResourceValueFromTransferSwitchData("RetransferInhibitLedColor"), AutomationId = "AnnunciatorData_" + (AnnunciatorIndex++) });
                records.Add(new AssetDataAnnunciatorItemDetail { AnnunciatorStatus = GetResourceData.GetResourceValueFromTransferSwitchData("FailToClose"), AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromTransferSwitchData("FailsToClose"), AnnunciatorCategory = GetResourceData.GetResourceValueFromTransferSwitchData("NfpaExtended"), LedColor = GetResourceData.GetResourceValueFromTransferSwitchData("FailToCloseLedColor"), AutomationId = "AnnunciatorData_" + (AnnunciatorIndex++) });
                records.Add(new AssetDataAnnunciatorItemDetail { AnnunciatorStatus = GetResourceData.GetResourceValueFromTransferSwitchData("FailToDisconnect"), AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromTransferSwitchData("FailsToDisconnect"), AnnunciatorCategory = GetResourceData.GetResourceValueFromTransferSwitchData("NfpaExtended"), LedColor = GetResourceData.GetResourceValueFromTransferSwitchData("FailToDisconnectLedColor"), AutomationId = "AnnunciatorData_" + (AnnunciatorIndex++) });
                records.Add(new AssetDataAnnunciatorItemDetail { AnnunciatorStatus = GetResourceData.GetResourceValueFromTransferSwitchData("FailToSync"), AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromTransferSwitchData("FailsToSync"), AnnunciatorCategory = GetResourceData.GetResourceValueFromTransferSwitchData("NfpaExtended"), LedColor = GetResourceData.GetResourceValueFromTransferSwitchData("FailToSyncLedColor"), AutomationId = "AnnunciatorData_" + (AnnunciatorIndex++) });
                records.Add(new AssetDataAnnunciatorItemDetail { AnnunciatorStatus = GetResourceData.GetResourceValueFromTransferSwitchData("BypassToSource1"), AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromTransferSwitchData("BypassesToSource1"), AnnunciatorCategory = GetResourceData.GetResourceValueFromTransferSwitchData("NfpaExtended"), LedColor = GetResourceData.GetResourceValueFromTransferSwitchData("BypassToSource1LedColor"), AutomationId = "AnnunciatorData_" + (AnnunciatorIndex++) });
                records.Add(new AssetDataAnnunciatorItemDetail { AnnunciatorStatus = GetResourceData.GetResourceValueFromTransferSwitchData("BypassToSource2"), AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromTransferSwitchData("BypassesToSource2"), AnnunciatorCategory = GetResourceData.GetResourceValueFromTransferSwitchData("NfpaExtended"), LedColor = GetResourceData.GetResourceValueFromTransferSwitchData("BypassToSource2LedColor"), AutomationId = "AnnunciatorData_" + (AnnunciatorIndex++) });

                // NFPA 110 lamps and extended lamps are matched against separate telemetry
                // properties, one call per category.
                SetNfpa(details, records, ResourceData.GenSetData.Nfpa110, SignalRData);
                SetNfpa(details, records, ResourceData.GenSetData.NfpaExtended, SignalRData);
                // "hh:mm:ss tt" is a 12-hour clock with an AM/PM designator, for example "02:05:09
                // PM". The prefix comes from the resource for the selected language.
                UpdateTime = string.Format(ResourceData.AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
                return records;
            }
            catch(Exception Ex)
            {
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                ExceptionModel exceptionMessageModel = new ExceptionModel { ExceptionOrigin = "ATS_ViewModel:LoadAnnunciatorData", ExceptionMessage = "Exception occured during comparing annunciator values", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exceptionMessageModel);
                App.DataAnalyticsServiceHandle.SendErrors(Ex, DateTime.Now);
            }
            return records;
        }
        #endregion
        #region Load Load Data for transfer switch
        /// <summary>
        /// Builds the load readings table: voltages, current, frequency, kilowatts, power factor,
        /// kVA and kVAR. It returns null on failure, and the error banner is shown.
        /// </summary>
        public ObservableCollection<DataAlternatorItemDetail> TransferSwitchLoadData(AssetDetailModel details, SignalRDataModel SignalRData = null)
        {
            try
            {
                ObservableCollection<DataAlternatorItemDetail> records = new ObservableCollection<DataAlternatorItemDetail>();
                // With a push, IsOnline alone decides offline. Without one, the server Status
                // decides. A pushed model has only LastTelemetry set, so its Status is never
                // consulted here. In the offline case all seven rows are still added, each with
                // placeholders, so the table keeps a fixed shape.
                if (details.LastTelemetry == null || (SignalRData != null && SignalRData.IsOnline == false) || (SignalRData == null && (details.Status == OperationalStatus.Offline || details.Status == OperationalStatus.Fault)))
                {
                    records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("VoltageLL", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                    records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("VoltageLN", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                    records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("Current", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                    records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("TSFrequency", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                    records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("Powerfactors", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                    records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("kVAs", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                    records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("kVARs", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                }
                else
                {
                    // The row is filled when at least one of the three phase-to-phase properties
                    // exists. Each cell is looked up by its own property name. A value that is an
                    // empty string becomes the placeholder instead of getting a unit.
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.LoadL1L2Voltage, StringComparison.OrdinalIgnoreCase)) || details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.LoadL2L3Voltage, StringComparison.OrdinalIgnoreCase)) || details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.LoadL3L1Voltage, StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("VoltageLL", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.LoadL1L2Voltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.LoadL1L2Voltage, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.v : ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.LoadL2L3Voltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.LoadL2L3Voltage, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.v : ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.LoadL3L1Voltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.LoadL3L1Voltage, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.v : ResourceData.TransferSwitchData.EmptyString });
                    }
                    else
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("VoltageLL", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                    }
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.LoadL1NVoltage, StringComparison.OrdinalIgnoreCase)) || details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.LoadL2NVoltage, StringComparison.OrdinalIgnoreCase)) || details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.LoadL3NVoltage, StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("VoltageLN", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.LoadL1NVoltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.LoadL1NVoltage, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.v : ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.LoadL2NVoltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.LoadL2NVoltage, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.v : ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.LoadL3NVoltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.LoadL3NVoltage, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.v : ResourceData.TransferSwitchData.EmptyString });
                    }
                    else
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("VoltageLN", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                    }
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.LoadL1Current, StringComparison.OrdinalIgnoreCase)) || details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.LoadL2Current, StringComparison.OrdinalIgnoreCase)) || details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.LoadL3Current, StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("Current", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.LoadL1Current, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.LoadL1Current, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.a : ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.LoadL2Current, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.LoadL2Current, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.a : ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.LoadL3Current, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.LoadL3Current, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.a : ResourceData.TransferSwitchData.EmptyString });
                    }
                    else
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("Current", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                    }
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.FrequencyLoadData, StringComparison.OrdinalIgnoreCase)))
                    {
                        // Single-value readings are placed in the L3 column, leaving L1 and L2 as
                        // placeholders.
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("TSFrequency", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.FrequencyLoadData, StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.FrequencyLoadData, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.hz : ResourceData.TransferSwitchData.EmptyString });
                    }
                    else
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("TSFrequency", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                    }
                    // This row's label differs from the one used in the offline branch, which has
                    // no kilowatt row and a frequency row in its place.
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.Kilowatts, StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("Kilowatt", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.Kilowatts, StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.Kilowatts, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.kw : ResourceData.TransferSwitchData.EmptyString });
                    }
                    else
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("Kilowatt", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                    }
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.Powerfactor, StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("Powerfactors", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.Powerfactor, StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.Powerfactor, StringComparison.OrdinalIgnoreCase)).Value.ToString() : ResourceData.TransferSwitchData.EmptyString });
                    }
                    else
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("Powerfactors", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                    }
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.LoadTotalKva, StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("kVAs", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.LoadTotalKva, StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.LoadTotalKva, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.kVAunitText : ResourceData.TransferSwitchData.EmptyString });
                    }
                    else
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("kVAs", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                    }
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.kVAR, StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("kVARs", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.kVAR, StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.kVAR, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.kVARunitText : ResourceData.TransferSwitchData.EmptyString });
                    }
                    else
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("kVARs", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                    }
                }
                // This pass runs after all rows are built, including placeholder-only rows, which
                // it leaves unchanged.
                foreach (DataAlternatorItemDetail data in records)
                {
                    if (data.AlternatorValue.Equals(ResourceData.TransferSwitchData.ResourceManager.GetString("Powerfactors", new CultureInfo(App.LanguagePreference))))
                    {
                        // Power factor has no unit appended, so the whole cell is parsed and
                        // rounded to one decimal. For example, "0.856" becomes "0.9". The result
                        // is formatted with the current culture, so some locales show a comma as
                        // the decimal separator.
                        data.AlternatorL1Value = data.AlternatorL1Value.Equals(ResourceData.TransferSwitchData.EmptyString) ? ResourceData.TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(data.AlternatorL1Value.ToString(), CultureInfo.InvariantCulture), 1).ToString();
                        data.AlternatorL2Value = data.AlternatorL2Value.Equals(ResourceData.TransferSwitchData.EmptyString) ? ResourceData.TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(data.AlternatorL2Value.ToString(), CultureInfo.InvariantCulture), 1).ToString();
                        data.AlternatorL3Value = data.AlternatorL3Value.Equals(ResourceData.TransferSwitchData.EmptyString) ? ResourceData.TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(data.AlternatorL3Value.ToString(), CultureInfo.InvariantCulture), 1).ToString();
                    }
                    else
                    {
                        // Each value has the form "<number><unit text>". It is split on spaces:
                        // the first piece is parsed with the invariant culture and rounded to a
                        // whole number, and the last piece is kept as the unit. For example,
                        // "229.6 V" becomes "230 V". Math.Round rounds halves to even, so "230.5
                        // V" becomes "230 V". Cells holding the EmptyString placeholder are left
                        // as they are.
                        data.AlternatorL1Value = data.AlternatorL1Value.Equals(ResourceData.TransferSwitchData.EmptyString) ? ResourceData.TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(data.AlternatorL1Value.ToString().Split(' ').First(), CultureInfo.InvariantCulture), 0) + " " + data.AlternatorL1Value.ToString().Split(' ').Last();
                        data.AlternatorL2Value = data.AlternatorL2Value.Equals(ResourceData.TransferSwitchData.EmptyString) ? ResourceData.TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(data.AlternatorL2Value.ToString().Split(' ').First(), CultureInfo.InvariantCulture), 0) + " " + data.AlternatorL2Value.ToString().Split(' ').Last();
                        data.AlternatorL3Value = data.AlternatorL3Value.Equals(ResourceData.TransferSwitchData.EmptyString) ? ResourceData.TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(data.AlternatorL3Value.ToString().Split(' ').First(), CultureInfo.InvariantCulture), 0) + " " + data.AlternatorL3Value.ToString().Split(' ').Last();
                    }
                }
                UpdateTime = string.Format(ResourceData.AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
                return records;
            }
            catch(Exception Ex)
            {
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                ExceptionModel exceptionMessageModel = new ExceptionModel { ExceptionOrigin = "ATS_ViewModel:TransferSwitchLoadData", ExceptionMessage = "Exception occured during fetching of TransferSwitch Load data", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exceptionMessageModel);
                App.DataAnalyticsServiceHandle.SendErrors(Ex, DateTime.Now);
            }
            return null;
        }
        #endregion
        #region Setting LED colors on different annunciator's statuses.
        /// <summary>
        /// status is the telemetry property name and also the AnnunciatorCategory value compared
        /// against. Lamps are changed in place.
        /// </summary>
        private void SetNfpa(AssetDetailModel details, ObservableCollection<AssetDataAnnunciatorItemDetail> records, string status, SignalRDataModel SignalRData)
        {
            try
            {
                // The offline check runs before the missing-telemetry check, so an offline or
                // faulted switch shows the inactive image on every lamp even when telemetry
                // exists. This branch covers all records, not just this category, so the second
                // call repeats the same result.
                if ((SignalRData != null && SignalRData.IsOnline == false) || (SignalRData == null && (details.Status == OperationalStatus.Fault || details.Status == OperationalStatus.Offline)))
                {
                    foreach (var item in records)
                    {
                        item.LedColor = ResourceData.GenSetData.InactiveLedImage;
                    }
                    return;
                }
                // When telemetry is absent but the switch is not reported offline, every lamp
                // shows an empty circle rather than the inactive image.
                if (details.LastTelemetry == null)
                {
                    foreach (var item in records)
                    {
                        item.LedColor = ResourceData.GenSetData.EmptyCircle;
                    }
                    return;
                }
                var recNfpa = details.LastTelemetry.Properties.FirstOrDefault(x => x.Name.Equals(status, StringComparison.OrdinalIgnoreCase));

                // If the telemetry has no property for this category, its lamps keep the lit
                // colour assigned when the records were built.
                if (recNfpa == null) return;
                var value = recNfpa.Value;

                // Spaces are removed before splitting, so "A, B" and "A,B" match the same titles.
                // An empty value gives one empty entry, which matches no title, so every lamp in
                // the category goes dark.
                List<string> nfpaValues = value.ToString().Replace(" ", "").Split(',').ToList();

                // Only lamps in this category are touched, that is, those whose
                // AnnunciatorCategory equals the property name passed in. A lamp stays lit only if
                // its title appears in the comma list; every other lamp in the category is set to
                // the empty circle. For example, a value of "NotAuto, ATSCommonAlarms" becomes
                // ["NotAuto","ATSCommonAlarms"], and every other NFPA 110 lamp goes dark.
                foreach (var annunciatorItemDetail in records.Where(x => x.AnnunciatorCategory == status && nfpaValues.All(r => r != x.AnnunciatorStatusTitle)))
                {
                    annunciatorItemDetail.LedColor = ResourceData.GenSetData.EmptyCircle;
                }
            }

            catch (WebApiProxyResponseException W)
            {
                if (W.StatusCode != HttpStatusCode.Unauthorized)
                {
                    ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;
                }
                ExceptionModel exceptionMessageModel = new ExceptionModel { ExceptionOrigin = "SwitchAnnunciatorViewModel:SetNfpa", ExceptionMessage = "Exception occured during comparing annunciator values and setting color according to it", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exceptionMessageModel);
                App.DataAnalyticsServiceHandle.SendErrors(W, DateTime.Now);
            }
            catch (Exception Ex)
            {
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                ExceptionModel exceptionMessageModel = new ExceptionModel { ExceptionOrigin = "SwitchAnnunciatorViewModel:SetNfpa", ExceptionMessage = "Exception occured during comparing annunciator values and setting color according to it", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exceptionMessageModel);
                App.DataAnalyticsServiceHandle.SendErrors(Ex, DateTime.Now);
            }
        }
        #endregion
        #region Get data for Source1 and Source2
        /// <summary>
        /// Builds the three-row Source 1 table. It returns null on failure.
        /// </summary>
        public ObservableCollection<DataAlternatorItemDetail> LoadSource1Data(AssetDetailModel details, SignalRDataModel SignalRData = null)
        {
            try
            {
                ObservableCollection<DataAlternatorItemDetail> records = new ObservableCollection<DataAlternatorItemDetail>();
                // Same offline rule as the load table. Source 1 shows three rows: line-to-line
                // voltage, line-to-neutral voltage and frequency.
                if (details.LastTelemetry == null || (SignalRData != null && SignalRData.IsOnline == false) || (SignalRData == null && (details.Status == OperationalStatus.Offline || details.Status == OperationalStatus.Fault)))
                {
                    records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("VoltageLL", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                    records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("VoltageLN", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                    records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("TSFrequency", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                }
                else
                {
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.SourceAL1L2Voltage, StringComparison.OrdinalIgnoreCase)) || details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.SourceAL2L3Voltage, StringComparison.OrdinalIgnoreCase)) || details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.SourceAL3L1Voltage, StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("VoltageLL", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceAL1L2Voltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceAL1L2Voltage, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.v : ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceAL2L3Voltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceAL2L3Voltage, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.v : ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceAL3L1Voltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceAL3L1Voltage, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.v : ResourceData.TransferSwitchData.EmptyString });
                    }
                    else
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("VoltageLL", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                    }
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.SourceAL1NVoltage, StringComparison.OrdinalIgnoreCase)) || details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.SourceAL2NVoltage, StringComparison.OrdinalIgnoreCase)) || details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.SourceAL3NVoltage, StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("VoltageLN", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceAL1NVoltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceAL1NVoltage, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.v : ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceAL2NVoltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceAL2NVoltage, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.v : ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceAL3NVoltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceAL3NVoltage, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.v : ResourceData.TransferSwitchData.EmptyString });
                    }
                    else
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("VoltageLN", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                    }
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.SourceAFrequencyOp, StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("TSFrequency", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceAFrequencyOp, StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceAFrequencyOp, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.hz : ResourceData.TransferSwitchData.EmptyString });
                    }
                    else
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("TSFrequency", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                    }
                }
                // Values are rounded to whole units in the same way as the load table. Source
                // tables have no power factor row, so there is no one-decimal case here.
                foreach (DataAlternatorItemDetail data in records)
                {
                    data.AlternatorL1Value = data.AlternatorL1Value.Equals(ResourceData.TransferSwitchData.EmptyString) ? ResourceData.TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(data.AlternatorL1Value.ToString().Split(' ').First(), CultureInfo.InvariantCulture), 0) + " " + data.AlternatorL1Value.ToString().Split(' ').Last();
                    data.AlternatorL2Value = data.AlternatorL2Value.Equals(ResourceData.TransferSwitchData.EmptyString) ? ResourceData.TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(data.AlternatorL2Value.ToString().Split(' ').First(), CultureInfo.InvariantCulture), 0) + " " + data.AlternatorL2Value.ToString().Split(' ').Last();
                    data.AlternatorL3Value = data.AlternatorL3Value.Equals(ResourceData.TransferSwitchData.EmptyString) ? ResourceData.TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(data.AlternatorL3Value.ToString().Split(' ').First(), CultureInfo.InvariantCulture), 0) + " " + data.AlternatorL3Value.ToString().Split(' ').Last();
                }
                UpdateTime = string.Format(ResourceData.AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
                return records;
            }
            catch (WebApiProxyResponseException W)
            {
                if (W.StatusCode != HttpStatusCode.Unauthorized)
                {
                    ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;
                }
                ExceptionModel exceptionMessageModel = new ExceptionModel { ExceptionOrigin = "ATS_ViewModel:LoadSource1Data", ExceptionMessage = "Exception occured during fetching of TransferSwith Source1 data", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exceptionMessageModel);
                App.DataAnalyticsServiceHandle.SendErrors(W, DateTime.Now);
            }
            catch(Exception Ex)
            {
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                ExceptionModel exceptionMessageModel = new ExceptionModel { ExceptionOrigin = "ATS_ViewModel:LoadSource1Data", ExceptionMessage = "Exception occured during fetching of TransferSwith Source1 data", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exceptionMessageModel);
                App.DataAnalyticsServiceHandle.SendErrors(Ex, DateTime.Now);
            }
            return null;
        }
        /// <summary>
        /// Same layout and rules as LoadSource1Data, but reading the Source B property names.
        /// </summary>
        public ObservableCollection<DataAlternatorItemDetail> LoadSource2Data(AssetDetailModel details, SignalRDataModel SignalRData)
        {
            // The list is created outside the try, so on an exception the caller receives the rows
            // added so far rather than null.
            ObservableCollection<DataAlternatorItemDetail> records = new ObservableCollection<DataAlternatorItemDetail>();
            try
            {
                if (details.LastTelemetry == null || (SignalRData != null && SignalRData.IsOnline == false) || (SignalRData == null && (details.Status == OperationalStatus.Offline || details.Status == OperationalStatus.Fault)))
                {
                    records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("VoltageLL", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                    records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("VoltageLN", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                    records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("TSFrequency", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                }
                else
                {
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.SourceBL1L2Voltage, StringComparison.OrdinalIgnoreCase)) || details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.SourceBL2L3Voltage, StringComparison.OrdinalIgnoreCase)) || details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.SourceBL3L1Voltage, StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("VoltageLL", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceBL1L2Voltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceBL1L2Voltage, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.v : ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceBL2L3Voltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceBL2L3Voltage, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.v : ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceBL3L1Voltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceBL3L1Voltage, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.v : ResourceData.TransferSwitchData.EmptyString });
                    }
                    else
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("VoltageLL", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                    }
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.SourceBL1NVoltage, StringComparison.OrdinalIgnoreCase)) || details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.SourceBL2NVoltage, StringComparison.OrdinalIgnoreCase)) || details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.SourceBL3NVoltage, StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("VoltageLN", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceBL1NVoltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceBL1NVoltage, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.v : ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceBL2NVoltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceBL2NVoltage, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.v : ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceBL3NVoltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceBL3NVoltage, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.v : ResourceData.TransferSwitchData.EmptyString });
                    }
                    else
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("VoltageLN", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                    }
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.SourceBFrequencyOp, StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("TSFrequency", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceBFrequencyOp, StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.TransferSwitchData.SourceBFrequencyOp, StringComparison.OrdinalIgnoreCase)).Value.ToString() + ResourceData.TransferSwitchData.hz : ResourceData.TransferSwitchData.EmptyString });
                    }
                    else
                    {
                        records.Add(new DataAlternatorItemDetail { AlternatorValue = ResourceData.TransferSwitchData.ResourceManager.GetString("TSFrequency", new CultureInfo(App.LanguagePreference)), AlternatorL1Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL2Value = ResourceData.TransferSwitchData.EmptyString, AlternatorL3Value = ResourceData.TransferSwitchData.EmptyString });
                    }
                }
                foreach (DataAlternatorItemDetail data in records)
                {
                    data.AlternatorL1Value = data.AlternatorL1Value.Equals(ResourceData.TransferSwitchData.EmptyString) ? ResourceData.TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(data.AlternatorL1Value.ToString().Split(' ').First(), CultureInfo.InvariantCulture), 0) + " " + data.AlternatorL1Value.ToString().Split(' ').Last();
                    data.AlternatorL2Value = data.AlternatorL2Value.Equals(ResourceData.TransferSwitchData.EmptyString) ? ResourceData.TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(data.AlternatorL2Value.ToString().Split(' ').First(), CultureInfo.InvariantCulture), 0) + " " + data.AlternatorL2Value.ToString().Split(' ').Last();
                    data.AlternatorL3Value = data.AlternatorL3Value.Equals(ResourceData.TransferSwitchData.EmptyString) ? ResourceData.TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(data.AlternatorL3Value.ToString().Split(' ').First(), CultureInfo.InvariantCulture), 0) + " " + data.AlternatorL3Value.ToString().Split(' ').Last();
                }
                UpdateTime = string.Format(ResourceData.AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
                return records;
            }
            catch (WebApiProxyResponseException W)
            {
                if (W.StatusCode != HttpStatusCode.Unauthorized)
                {
                    ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;
                }
                ExceptionModel exceptionMessageModel = new ExceptionModel { ExceptionOrigin = "ATS_ViewModel:LoadSource1Data", ExceptionMessage = "Exception occured during fetching of TransferSwith Source1 data", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exceptionMessageModel);
                App.DataAnalyticsServiceHandle.SendErrors(W, DateTime.Now);
            }
            catch(Exception Ex)
            {
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                ExceptionModel exceptionMessageModel = new ExceptionModel { ExceptionOrigin = "ATS_ViewModel:LoadSource1Data", ExceptionMessage = "Exception occured during fetching of TransferSwith Source1 data", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exceptionMessageModel);
                App.DataAnalyticsServiceHandle.SendErrors(Ex, DateTime.Now);
            }
            return records;
        }
        #endregion
        #region Source Status Data
        /// <summary>
        /// Builds the four source availability and connection rows from the extended annunciator
        /// list.
        /// </summary>
        public async Task<ObservableCollection<AssetDataEngineItemDetail>> LoadSourceStatusData(SignalRDataModel SignalRData = null)
        {
            // Created outside the try, so a failure returns the rows built before the exception,
            // possibly none.
            ObservableCollection<AssetDataEngineItemDetail> records = new ObservableCollection<AssetDataEngineItemDetail>();
            try
            {
                await App.UpdateAuthTokenIfExpired();
                AssetDetailModel details = new AssetDetailModel();
                if (SignalRData != null)
                {
                    details.LastTelemetry = SignalRData.Telemetry;
                }
                else
                {
                    details = await ((WebApiClients)App.User).Assets.GetDetailAsync(AssetId);
                }
                // Same offline rule as the reading tables. All four status rows are still added
                // with placeholders, so the list length stays at four.
                if (details.LastTelemetry == null || (SignalRData != null && SignalRData.IsOnline == false) || (SignalRData == null && (details.Status == OperationalStatus.Offline || details.Status == OperationalStatus.Fault)))
                {
                    records.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromTransferSwitchData("Source1Availability"), AssetsValue = ResourceData.TransferSwitchData.EmptyString });
                    records.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromTransferSwitchData("Source1Connected"), AssetsValue = ResourceData.TransferSwitchData.EmptyString });
                    records.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromTransferSwitchData("Source2Availability"), AssetsValue = ResourceData.TransferSwitchData.EmptyString });
                    records.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromTransferSwitchData("Source2Connected"), AssetsValue = ResourceData.TransferSwitchData.EmptyString });
                }
                else
                {
                    PropertyModel nfpa = null;
                    if(AssetTypeGlobal == AssetType.PS0600)
                    {
                        nfpa = details.LastTelemetry.Properties.FirstOrDefault(x => x.Name.Equals("extendedannunats", StringComparison.OrdinalIgnoreCase));
                    }
                    else
                    {
                        nfpa = details.LastTelemetry.Properties.FirstOrDefault(x => x.Name.Equals(ResourceData.TransferSwitchData.NfpaExtended, StringComparison.OrdinalIgnoreCase));
                    }
                    // The annunciator list is read from a property whose name depends on the asset
                    // type. PS0600 uses a literal name; the other types use the name held in
                    // resources. A missing list property reads as an empty list.
                    List<string> nfpaValues = (nfpa?.Value.ToString() ?? string.Empty).Replace(" ", "").Split(',').ToList();
                    // Whether a row gets a value depends on a telemetry property with the flag's
                    // own name existing. The value itself depends on the flag appearing in the
                    // comma list. If the property is absent, the row shows the placeholder.
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.NfpaExtendedSource1Available, StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromTransferSwitchData("Source1Availability"), AssetsValue = nfpaValues.Any(s => s.Equals(ResourceData.TransferSwitchData.NfpaExtendedSource1Available, StringComparison.OrdinalIgnoreCase)) ? ResourceData.TransferSwitchData.Available : ResourceData.TransferSwitchData.NotAvailable });
                    }
                    else
                    {
                        records.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromTransferSwitchData("Source1Availability"), AssetsValue = ResourceData.TransferSwitchData.EmptyString });
                    }

                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.NfpaExtendedSource1Connected, StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromTransferSwitchData("Source1Connected"), AssetsValue = nfpaValues.Any(s => s.Equals(ResourceData.TransferSwitchData.NfpaExtendedSource1Connected, StringComparison.OrdinalIgnoreCase)) ? ResourceData.TransferSwitchData.Yes : ResourceData.TransferSwitchData.No });
                    }
                    else
                    {
                        records.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromTransferSwitchData("Source1Connected"), AssetsValue = ResourceData.TransferSwitchData.EmptyString });
                    }
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.NfpaExtendedSource2Available, StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromTransferSwitchData("Source2Availability"), AssetsValue = nfpaValues.Any(s => s.Equals(ResourceData.TransferSwitchData.NfpaExtendedSource2Available, StringComparison.OrdinalIgnoreCase)) ? ResourceData.TransferSwitchData.Available : ResourceData.TransferSwitchData.NotAvailable });
                    }
                    else
                    {
                        records.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromTransferSwitchData("Source2Availability"), AssetsValue = ResourceData.TransferSwitchData.EmptyString });
                    }
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(ResourceData.TransferSwitchData.NfpaExtendedSource2Connected, StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromTransferSwitchData("Source2Connected"), AssetsValue = nfpaValues.Any(s => s.Equals(ResourceData.TransferSwitchData.NfpaExtendedSource2Connected, StringComparison.OrdinalIgnoreCase)) ? ResourceData.TransferSwitchData.Yes : ResourceData.TransferSwitchData.No });
                    }
                    else
                    {
                        records.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromTransferSwitchData("Source2Connected"), AssetsValue = ResourceData.TransferSwitchData.EmptyString });
                    }
                }
                UpdateTime = string.Format(ResourceData.AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
                return records;
            }
            catch (WebApiProxyResponseException W)
            {
                if (W.StatusCode != HttpStatusCode.Unauthorized)
                {
                    ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;
                }
                ExceptionModel exceptionMessageModel = new ExceptionModel { ExceptionOrigin = "ATS_ViewModel:LoadSource1Data", ExceptionMessage = "Exception occured during fetching of TransferSwith Source1 data", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exceptionMessageModel);
                App.DataAnalyticsServiceHandle.SendErrors(W, DateTime.Now);
            }
            catch(Exception Ex)
            {
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                ExceptionModel exceptionMessageModel = new ExceptionModel { ExceptionOrigin = "ATS_ViewModel:LoadSource1Data", ExceptionMessage = "Exception occured during fetching of TransferSwith Source1 data", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exceptionMessageModel);
                App.DataAnalyticsServiceHandle.SendErrors(Ex, DateTime.Now);
            }
            return records;
        }

        #endregion
        #region Load dynamic data from server for topbar.
        /// <summary>
        /// Fills the top bar fields once the details arrive. The assignments are marshalled to the
        /// main thread because the continuation runs on a worker thread.
        /// </summary>
        public void LoadNamePlateData()
        {
            ((WebApiClients)App.User).Assets.GetDetailAsync(AssetId)
                .ContinueWith((c) =>
                {
                    // Only a task that ran to completion has a Result to read.
                    if (c.Status == TaskStatus.RanToCompletion)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Model = c.Result.Model;
                            Description = c.Result.Description;
                            SerialNo = c.Result.SerialNumber;
                            Control = c.Result.Name;
                        });
                    }
                });
        }
        #endregion
    }
}
