/*
 * Drives a generator-set annunciator screen for one asset. Each load builds a fixed panel of 32
 * indicator items, split evenly between the Nfpa110 and NfpaExtended categories, and takes the
 * asset's telemetry either from the asset service or from a pushed SignalR update. SetNfpa then
 * marks each indicator as lit, empty or inactive. The result is exposed through a
 * NotifyTaskCompletion wrapper, and three paths replace it with a new load: the constructor, the
 * refresh command and the telemetry handler that OpenAsset registers. Every load rebuilds the
 * shared _annunciatorLocalList field before SetNfpa reads it, and failures surface through
 * ErrorHeader, ErrorText and IsErrorVisible while being saved locally and sent to the analytics
 * handle.
 */
using Torlalor.PowerCommand.MobileClient.Clients;
using Torlalor.PowerCommand.MobileClient.Models;
using LormeBex.Helper.Common;
using LormeBex.Helper.DependencyInterface;
using LormeBex.Helper.Enum;
using LormeBex.Helper.ResourceData;
using LormeBex.Model;
using LormeBex.Repository;
using GalaSoft.MvvmLight;
using Microsoft.AspNet.SignalR.Client.Hubs;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LormeBex.Modules.GeneratorSetAnnunciator
{
    /// <summary>
    /// View model for a single asset's annunciator panel; the asset id is fixed at construction and
    /// used by every service load.
    /// </summary>
    internal class GeneratorSetAnnunciatorViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts out holding the connection-error texts; OnInvokeRefreshCommand compares
        /// ErrorHeader against the same ConnectionHeader resource to tell whether the visible error
        /// is the offline one.
        /// </summary>
        private string _errorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
        private string _errorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
        /// <summary>
        /// Working list of indicator items that each load replaces with a freshly built list and
        /// SetNfpa recolours in place; it holds the list of whichever load most recently started.
        /// </summary>
        private ObservableCollection<AssetDataAnnunciatorItemDetail> _annunciatorLocalList = new ObservableCollection<AssetDataAnnunciatorItemDetail>();
        /// <summary>
        /// Starts false, so the error texts above stay hidden until a load fails or finds the
        /// device offline.
        /// </summary>
        private bool _isErrorVisible;
        private string _updateTime;
        /// <summary>
        /// Wrapper around the running or finished load; reloads replace the whole wrapper rather
        /// than changing it, so bindings see the new task through the property change.
        /// </summary>
        private NotifyTaskCompletion<ObservableCollection<AssetDataAnnunciatorItemDetail>>
            _generatorSetAnnunciatorItemDetailList;

        private bool _isAssetsVisible;
        private Guid _assetId;

        /// <summary>
        /// Set while the telemetry handler starts a load, so a push that arrives while that handler
        /// body is still running is skipped.
        /// </summary>
        private bool isRefreshing;

        /// <summary>
        /// Resolved in the constructor and read at the start of every load and by the refresh
        /// command to test connectivity.
        /// </summary>
        public INetwork DeviceNetwork { get; set; }

        public string ErrorHeader
        {
            get => _errorHeader;
            set => Set(ref _errorHeader, value);
        }

        public string ErrorText
        {
            get => _errorText;
            set => Set(ref _errorText, value);
        }

        public bool IsErrorVisible
        {
            get => _isErrorVisible;
            // Set true by every load that fails or finds no connection, and set back to false only
            // by the refresh command before it reloads.
            set => Set(ref _isErrorVisible, value);
        }

        public string UpdateTime
        {
            get => _updateTime;
            set => Set(ref _updateTime, value);
        }

        public NotifyTaskCompletion<ObservableCollection<AssetDataAnnunciatorItemDetail>>
            GeneratorSetAnnunciatorItemDetailList
        {
            get => _generatorSetAnnunciatorItemDetailList;
            set => Set(ref _generatorSetAnnunciatorItemDetailList, value);
        }

        public bool IsAssetsVisible
        {
            get => _isAssetsVisible;
            set => Set(ref _isAssetsVisible, value);
        }

        public Guid AssetId
        {
            get => _assetId;
            // Plain assignment with no change notification; the value is read by each service load
            // when it calls GetDetailAsync.
            set => _assetId = value;
        }

        /// <summary>
        /// Builds the view model and starts its first load at once; live pushes only begin after
        /// OpenAsset has been awaited.
        /// </summary>
        public GeneratorSetAnnunciatorViewModel(Guid AssetsId)
        {
            // The network service is assigned first because the load started below checks
            // connectivity before its first await.
            DeviceNetwork = DependencyService.Get<INetwork>();
            AssetId = AssetsId;
            // Starts the first load immediately; the wrapper holds its task so the view can bind
            // to it while it runs.
            GeneratorSetAnnunciatorItemDetailList =
                new NotifyTaskCompletion<ObservableCollection<AssetDataAnnunciatorItemDetail>>(
                    LoadGeneratorSetAnnunciatorData());
            // Shows the loading text in the user's language preference; a load that reaches the
            // service replaces it with the updated-at time.
            UpdateTime = AssetsData.ResourceManager.GetString("LoadingData",
                new System.Globalization.CultureInfo(App.LanguagePreference));
        }

        /// <summary>
        /// Get Annunciator details from the service
        /// </summary>
        /// <returns></returns>
        public async Task<ObservableCollection<AssetDataAnnunciatorItemDetail>> LoadGeneratorSetAnnunciatorData(
            NotifyTaskCompletion<ObservableCollection<AssetDataAnnunciatorItemDetail>> annunciatorDataDetailsList = null,
            SignalRDataModel SignalRData = null)
        {
            // Counter for the AutomationId suffixes; the post-increments run in initialiser order,
            // so the items get AnnunciatorData_0 through AnnunciatorData_31.
            var index = 0;
            // Rebuilt on every call so LED changes made by an earlier SetNfpa do not carry over;
            // each item starts with its own lit LED image, which SetNfpa may later swap for an
            // empty or inactive one. The first 16 items are Nfpa110 and the last 16 NfpaExtended.
            _annunciatorLocalList = new ObservableCollection<AssetDataAnnunciatorItemDetail>
            {
                new AssetDataAnnunciatorItemDetail
                {
                    // AnnunciatorStatus is the displayed text, while AnnunciatorStatusTitle is the
                    // text SetNfpa compares against the comma-separated telemetry value, so
                    // changing a title changes which telemetry entry lights the item.
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("SupplyingLoad"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("SupplyingLoads"),
                    AnnunciatorCategory = GenSetData.Nfpa110,
                    LedColor = GenSetData.SupplyingLoadLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("Running"),
                    AnnunciatorStatusTitle = GenSetData.Running,
                    AnnunciatorCategory = GenSetData.Nfpa110,
                    LedColor = GenSetData.RunningLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("CommonAlarm"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("CommonAlarms"),
                    AnnunciatorCategory = GenSetData.Nfpa110,
                    LedColor = GenSetData.CommonAlarmLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("NotInAuto"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("NotInAutos"),
                    AnnunciatorCategory = GenSetData.Nfpa110,
                    LedColor = GenSetData.NotInAutoLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("HighBatteryVoltage"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("HighBatteryVoltages"),
                    AnnunciatorCategory = GenSetData.Nfpa110,
                    LedColor = GenSetData.HighBatteryVoltageLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("LowBatteryVoltage"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("LowBatteryVoltages"),
                    AnnunciatorCategory = GenSetData.Nfpa110,
                    LedColor = GenSetData.LowBatteryVoltageLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("ChargerACFailure"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("ChargerACFailures"),
                    AnnunciatorCategory = GenSetData.Nfpa110,
                    LedColor = GenSetData.ChargerACFailureLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("FailToStart"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("FailToStarts"),
                    AnnunciatorCategory = GenSetData.Nfpa110,
                    LedColor = GenSetData.FailToStartLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("LowCoolantTemperature"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("LowCoolantTemperatures"),
                    AnnunciatorCategory = GenSetData.Nfpa110,
                    LedColor = GenSetData.LowCoolantTemperatureLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("PreHighEngineTemperature"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("PreHighEngineTemperatures"),
                    AnnunciatorCategory = GenSetData.Nfpa110,
                    LedColor = GenSetData.PreHighEngineTemperatureLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("HighEngineTemperature"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("HighEngineTemperatures"),
                    AnnunciatorCategory = GenSetData.Nfpa110,
                    LedColor = GenSetData.HighEngineTemperatureLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("PreLowOilPressure"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("PreLowOilPressures"),
                    AnnunciatorCategory = GenSetData.Nfpa110,
                    LedColor = GenSetData.PreLowOilPressureLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("LowOilPressure"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("LowOilPressures"),
                    AnnunciatorCategory = GenSetData.Nfpa110,
                    LedColor = GenSetData.LowOilPressureLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("EngineOverspeed"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("EngineOverspeeds"),
                    AnnunciatorCategory = GenSetData.Nfpa110,
                    LedColor = GenSetData.EngineOverspeedLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("LowCoolantLevel"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("LowCoolantLevels"),
                    AnnunciatorCategory = GenSetData.Nfpa110,
                    LedColor = GenSetData.LowCoolantLevelLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("FuelLevel"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("LowFuelLevels"),
                    AnnunciatorCategory = GenSetData.Nfpa110,
                    LedColor = GenSetData.LowFuelLevelLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("CheckGenset"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("CheckGensets"),
                    AnnunciatorCategory = GenSetData.NfpaExtended,
                    LedColor = GenSetData.CheckGensetLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("GroundFault"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("GroundFaults"),
                    AnnunciatorCategory = GenSetData.NfpaExtended,
                    LedColor = GenSetData.GroundFaultLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("HighACVoltage"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("HighACVoltages"),
                    AnnunciatorCategory = GenSetData.NfpaExtended,
                    LedColor = GenSetData.HighACVoltageLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("LowACVoltage"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("LowACVoltages"),
                    AnnunciatorCategory = GenSetData.NfpaExtended,
                    LedColor = GenSetData.LowACVoltageLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("UnderFrequency"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("UnderFrequencys"),
                    AnnunciatorCategory = GenSetData.NfpaExtended,
                    LedColor = GenSetData.UnderFrequencyLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("Overload"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("Overload"),
                    AnnunciatorCategory = GenSetData.NfpaExtended,
                    LedColor = GenSetData.OverloadLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("Overcurrent"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("OverCurrents"),
                    AnnunciatorCategory = GenSetData.NfpaExtended,
                    LedColor = GenSetData.OvercurrentLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("ShortCircuit"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("ShortCircuits"),
                    AnnunciatorCategory = GenSetData.NfpaExtended,
                    LedColor = GenSetData.ShortCircuitLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("ReverseKW"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("ReverseKWs"),
                    AnnunciatorCategory = GenSetData.NfpaExtended,
                    LedColor = GenSetData.ReverseKWLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("ReversekVAR"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("ReversekVARs"),
                    AnnunciatorCategory = GenSetData.NfpaExtended,
                    LedColor = GenSetData.ReversekVARLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("FailtoSync"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("FailtoSyncs"),
                    AnnunciatorCategory = GenSetData.NfpaExtended,
                    LedColor = GenSetData.FailtoSyncLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("FailtoClose"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("FailtoCloses"),
                    AnnunciatorCategory = GenSetData.NfpaExtended,
                    LedColor = GenSetData.FailtoCloseLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("LoadDemand"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("LoadDemands"),
                    AnnunciatorCategory = GenSetData.NfpaExtended,
                    LedColor = GenSetData.LoadDemandLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("GensetCircuitBreakerTripped"),
                    AnnunciatorStatusTitle =
                        GetResourceData.GetResourceValueFromGenSetData("GensetCircuitBreakerTrippeds"),
                    AnnunciatorCategory = GenSetData.NfpaExtended,
                    LedColor = GenSetData.GensetCircuitBreakerTrippedLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("UtilityCircuitBreakerTripped"),
                    AnnunciatorStatusTitle =
                        GetResourceData.GetResourceValueFromGenSetData("UtilityCircuitBreakerTrippeds"),
                    AnnunciatorCategory = GenSetData.NfpaExtended,
                    LedColor = GenSetData.UtilityCircuitBreakerTrippedLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                },
                new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("EmergencyStop"),
                    AnnunciatorStatusTitle = GetResourceData.GetResourceValueFromGenSetData("EmergencyStops"),
                    AnnunciatorCategory = GenSetData.NfpaExtended,
                    LedColor = GenSetData.EmergencyStopLedImage,
                    AutomationId = "AnnunciatorData_" + index++
                }
            };
            try
            {
                // When offline, the connection error is shown and the load ends with null before
                // any token refresh or service call, so the wrapper's Result is null and the local
                // list keeps its lit initial images.
                if (DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    IsErrorVisible = true;
                    return null;
                }

                // The token is checked and renewed if expired before either data path below runs,
                // including the push path that makes no service call.
                await App.UpdateAuthTokenIfExpired();
                AssetDetailModel details = new AssetDetailModel();
                // With pushed data only LastTelemetry is filled and Status keeps its default;
                // SetNfpa does not read that default, because it tests IsOnline whenever
                // SignalRData is given.
                if (SignalRData != null)
                {
                    details.LastTelemetry = SignalRData.Telemetry;
                }
                else
                {
                    // Without a push, the full asset details, including Status and LastTelemetry,
                    // come from the service for AssetId.
                    details = await App.User.Assets.GetDetailAsync(AssetId);
                }

                var _annunciatorList = new ObservableCollection<AssetDataAnnunciatorItemDetail>();
                // Both categories are processed against the same details; each call only empties
                // items of its own category, but the offline and no-telemetry cases recolour every
                // item, so there the second call repeats the first.
                SetNfpa(details, GenSetData.Nfpa110, SignalRData);
                SetNfpa(details, GenSetData.NfpaExtended, SignalRData);

                // Adds the recoloured items, in panel order, to a new collection, so the returned
                // collection is a different object from the field that the next load replaces.
                foreach (var item in _annunciatorLocalList.ToList())
                {
                    _annunciatorList.Add(item);
                }

                // Appends the current local time to the localised prefix; for example 14:05:09
                // formats as 02:05:09 PM, since hh is the 12-hour clock and tt the AM/PM
                // designator of the current culture.
                UpdateTime = string.Format(
                    AppData.ResourceManager.GetString("Updated_at",
                        new System.Globalization.CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}",
                    DateTime.Now);

                // When a wrapper is passed in, its existing collection is emptied and null is
                // returned instead of the new list; a null Result on that wrapper throws here and
                // ends in the general catch.
                if (annunciatorDataDetailsList != null)
                {
                    annunciatorDataDetailsList.Result.Clear();
                    return null;
                }

                return _annunciatorList;
            }
            catch (WebApiProxyResponseException apiProxyEx)
            {
                // A 401 response shows no error message but is still saved and reported; any other
                // status shows the generic error.
                if ((int)apiProxyEx.StatusCode != 401)
                {
                    ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;
                }

                // The saved record has a fixed origin and message; the exception itself is passed
                // only to the analytics call below.
                ExceptionModel exception = new ExceptionModel
                {
                    ExceptionOrigin = "GeneratorSetAnnunciatorViewModel:LoadGeneratorSetAnnunciatorData",
                    ExceptionMessage = "Exception occured during fetching Annunciator data from services",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exception);

                App.DataAnalyticsServiceHandle.SendErrors(apiProxyEx, DateTime.Now);
                return null;
            }
            catch (Exception ex)
            {
                // Any other failure, including one thrown inside SetNfpa, shows the generic error,
                // is saved and reported, and then falls through to the final return of null.
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;

                ExceptionModel exception = new ExceptionModel
                {
                    ExceptionOrigin = "GeneratorSetAnnunciatorViewModel:LoadGeneratorSetAnnunciatorData",
                    ExceptionMessage = "Exception occured during fetching Annunciator data from services",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exception);

                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
            }

            return null;
        }

        /// <summary>
        /// Fetch Asset Real Time data from services
        /// </summary>
        /// <param name="assetId"></param>
        /// <returns></returns>
        public async Task<Subscription> OpenAsset(Guid assetId)
        {
            try
            {
                // Disposes whatever subscription is stored in the app-wide slot before storing a
                // new one there, so the slot holds a single observer at a time.
                App.SignalRUpdate?.Dispose();

                App.SignalRUpdate = await App.User.OpenAssetTelemetryObserver(assetId);
                // Each push builds a new load from the pushed telemetry. The list property is
                // replaced once that load's task finishes, and that assignment is marshalled back
                // to the UI thread.
                App.SignalRUpdate.OnUpdateTelemetry += (sender, e) =>
                {
                    // The flag is cleared at the end of this same body, right after the load has
                    // been started, so it does not wait for the load to finish.
                    if (!isRefreshing)
                    {
                        isRefreshing = true;

                        // Wraps the push so the load skips the service call and SetNfpa uses
                        // IsOnline instead of the asset status.
                        SignalRDataModel data = new SignalRDataModel
                        {
                            Telemetry = e.Telemetry,
                            IsOnline = e.IsOnline
                        };

                        var temp =
                   new NotifyTaskCompletion<ObservableCollection<AssetDataAnnunciatorItemDetail>>(LoadGeneratorSetAnnunciatorData(null, data));
                        temp.Task.ContinueWith(t =>
                        {
                            // IsCompleted is true for any finished task, faulted or cancelled
                            // included, so the wrapper is swapped in whenever the load ends.
                            if (t.IsCompleted)
                            {
                                Device.BeginInvokeOnMainThread(() => GeneratorSetAnnunciatorItemDetailList = temp);
                            }
                        });

                        isRefreshing = false;
                    }
                };
            }
            catch (Exception ex)
            {
                // A failure while opening the observer is only reported; no error message is shown
                // and no handler is attached.
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
            }

            // The returned task yields null on every path; the subscription is reachable only
            // through App.SignalRUpdate.
            return null;
        }

        /// <summary>
        /// Set NFPA data for Led image based on the api response
        /// </summary>
        /// <param name="details"></param>
        /// <param name="status"></param>
        /// <param name="SignalRData"></param>
        public void SetNfpa(AssetDetailModel details, string status, SignalRDataModel SignalRData)
        {
            // The offline check comes first: a push reporting IsOnline false, or, with no push, a
            // status of Offline or Unknown, greys out every item in both categories, not just the
            // category named by status.
            if ((SignalRData != null && !SignalRData.IsOnline) ||
                (SignalRData == null &&
                 (details.Status == OperationalStatus.Offline ||
                  details.Status == OperationalStatus.Unknown)))
            {
                foreach (var item in _annunciatorLocalList)
                {
                    item.LedColor = GenSetData.InactiveLedImage;
                }

                return;
            }

            // When the asset is online but has no telemetry yet, every item is shown as an empty
            // circle.
            if (details.LastTelemetry == null)
            {
                foreach (var item in _annunciatorLocalList)
                {
                    item.LedColor = GenSetData.EmptyCircle;
                }

                return;
            }

            // The telemetry property whose name equals the category string, ignoring case, lists
            // that category's active indicators; when no such property exists, the category keeps
            // the lit images set by the load.
            var lastTelemetryProperty =
                details.LastTelemetry.Properties.FirstOrDefault(x => x.Name.Equals(status,
                    StringComparison.OrdinalIgnoreCase));
            if (lastTelemetryProperty == null)
                return;

            var resultValue = lastTelemetryProperty.Value;
            // Spaces are removed and the value is split on commas; for example a value "A, B"
            // becomes ["A","B"], and an empty value becomes a single empty entry that matches no
            // non-empty title. A null Value makes ToString throw, which is caught by the load.
            var nfpaValues = resultValue.ToString().Replace(" ", "").Split(',').ToList();

            // Selects items of this category whose title equals none of the values, ignoring case;
            // with ["A","B"] an item titled "a" keeps its lit image and every other item of the
            // category is emptied. Titles are compared as stored, with no spaces removed.
            var greenList = _annunciatorLocalList.Where(x =>
                x.AnnunciatorCategory.Equals(status,
                    StringComparison.OrdinalIgnoreCase) && nfpaValues.All(r =>
                    !r.Equals(x.AnnunciatorStatusTitle, StringComparison.OrdinalIgnoreCase)));

            foreach (var val in greenList)
                val.LedColor = GenSetData.EmptyCircle;
        }

        /// <summary>
        /// True while OnInvokeRefreshCommand runs; ChangeIndicatorStatus also clears it when the
        /// reload is cancelled, faulted or still pending.
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// (INTERNAL) Gets or sets the value of the `IsBusy` property.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set { Set(ref _isBusy, value); }
        }

        #region RefreshCommand

        Command refreshCommand;

        /// <summary>
        /// Provides a command that reloads the annunciator data.
        /// </summary>
        public Command RefreshCommand
        {
            get
            {
                // Created once on first access; its CanExecute reads IsBusy, so ChangeCanExecute
                // has to be raised after each IsBusy change for bound controls to re-query it.
                return refreshCommand ?? (refreshCommand = new Command(() => OnInvokeRefreshCommand(),
                           () => !IsBusy));
            }
        }

        /// <summary>
        /// Called when the `RefreshCommand` has been invoked.
        /// </summary>
        void OnInvokeRefreshCommand()
        {
            // Ignores a call that arrives while a refresh is still being handled, even if it
            // bypasses CanExecute.
            if (IsBusy)
                return;

            IsBusy = true;
            RefreshCommand.ChangeCanExecute();

            // While the connection error is showing and the device is still offline, a refresh
            // does not reload; the message stays. Otherwise the error is hidden and the load is
            // retried.
            if (!ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")) ||
                !IsErrorVisible ||
                !DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                // Hides any error before the reload, which shows an error again if it goes offline
                // or fails.
                IsErrorVisible = false;
                // Replaces the wrapper with a fresh load, which rebuilds the local list and
                // repeats the connectivity check itself.
                GeneratorSetAnnunciatorItemDetailList =
                   new NotifyTaskCompletion<ObservableCollection<AssetDataAnnunciatorItemDetail>>(LoadGeneratorSetAnnunciatorData());
                // The handler is attached after the load has started, so property changes raised
                // before this line do not reach it.
                GeneratorSetAnnunciatorItemDetailList.PropertyChanged += ChangeIndicatorStatus;
            }
            // IsBusy returns to false as soon as the load has been started, not when it finishes,
            // and also when the reload was skipped.
            IsBusy = false;
            RefreshCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Handles property changes raised by a refresh wrapper; a sender of any other type is
        /// ignored.
        /// </summary>
        private void ChangeIndicatorStatus(object sender, PropertyChangedEventArgs e)
        {
            var temp =
                 sender as NotifyTaskCompletion<ObservableCollection<AssetDataAnnunciatorItemDetail>>;
            if (temp == null)
                return;
            // Any change while the load is cancelled, faulted or still running clears IsBusy; a
            // successful completion leaves it as it is.
            if (temp.IsCanceled || temp.IsFaulted || temp.IsNotCompleted)
            {
                IsBusy = false;
            }
        }

        #endregion
    }
}
