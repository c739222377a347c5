using Torlalor.PowerCommand.MobileClient;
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
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Globalization;
using Xamarin.Forms;


namespace LormeBex.Modules.GeneratorSetAlternator
{
    class GeneratorSetAlternatorViewModel : ViewModelBase
    {
        /// <summary>
        /// The error texts start as the connection messages but are hidden until IsErrorVisible is
        /// set.
        /// </summary>
        private string _errorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
        private string _errorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
        private bool _isErrorVisible;
        private string _updateTime;
        private bool _isBusy;
        private Guid _assetId;
        private NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>> _generatorSetAlternatorItemDetailList;
        private Command refreshCommand;

        public GeneratorSetAlternatorViewModel(Guid AssetsId)
        {
            DeviceNetwork = DependencyService.Get<INetwork>();
            AssetId = AssetsId;
            // The first load starts in the constructor; NotifyTaskCompletion exposes its result to
            // bindings once the task finishes.
            GeneratorSetAlternatorItemDetailList = new NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>>(LoadGeneratorSetAlternatorData());
            // This loading text shows until a successful load overwrites it with the update time.
            UpdateTime = AssetsData.ResourceManager.GetString("LoadingData", new System.Globalization.CultureInfo(App.LanguagePreference));
        }

        public async Task<ObservableCollection<DataAlternatorItemDetail>> LoadGeneratorSetAlternatorData(NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>>
            alternatorDataDetailsList = null, SignalRDataModel SignalRData = null)
        {
            try
            {
                // When offline, the notice is shown and null is returned before any token or data
                // call is made.
                if (DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    IsErrorVisible = true;
                    return null;
                }
                // The token is refreshed before every load, including loads triggered by pushes.
                await App.UpdateAuthTokenIfExpired();
                AssetDetailModel Datalist = new AssetDetailModel();
                if (SignalRData != null)
                {
                    // On the push path only LastTelemetry is filled in; Status keeps its default
                    // value.
                    Datalist.LastTelemetry = SignalRData.Telemetry;
                }
                else
                {
                    Datalist = await App.User.Assets.GetDetailAsync(AssetId);
                }
                ObservableCollection<DataAlternatorItemDetail> assetAlternatorList = new ObservableCollection<DataAlternatorItemDetail>();
                // Eight placeholder rows are shown when there is no telemetry, when a push reports
                // the asset offline, or when a polled asset is Off or has no detail. Status is
                // only checked on the polled path, because a pushed model never has it set. The
                // rows keep the same labels and order as the live branch, so the screen layout
                // stays fixed.
                if ((Datalist.LastTelemetry == null) || ((SignalRData != null) &&
                    (!SignalRData.IsOnline)) || ((SignalRData == null) &&
                    ((Datalist.Status == OperationalStatus.Offline) || (Datalist.Status == OperationalStatus.Unknown))))
                {
                    assetAlternatorList.Add(new
                        DataAlternatorItemDetail()
                    {
                        AlternatorValue = GetResourceData.GetResourceValueFromGenSetData("VoltageLL"),
                        AlternatorL1Value = GenSetData.EmptyString,
                        AlternatorL2Value = GenSetData.EmptyString,
                        AlternatorL3Value = GenSetData.EmptyString,
                    });
                    assetAlternatorList.Add(new
                        DataAlternatorItemDetail()
                    {
                        AlternatorValue = GetResourceData.GetResourceValueFromGenSetData("VoltageLN"),
                        AlternatorL1Value = GenSetData.EmptyString,
                        AlternatorL2Value = GenSetData.EmptyString,
                        AlternatorL3Value = GenSetData.EmptyString,
                    });
                    assetAlternatorList.Add(new
                        DataAlternatorItemDetail()
                    {
                        AlternatorValue = GetResourceData.GetResourceValueFromGenSetData("Current"),
                        AlternatorL1Value = GenSetData.EmptyString,
                        AlternatorL2Value = GenSetData.EmptyString,
                        AlternatorL3Value = GenSetData.EmptyString,
                    });
                    assetAlternatorList.Add(new
                        DataAlternatorItemDetail()
                    {
                        AlternatorValue = GetResourceData.GetResourceValueFromGenSetData("Frequency"),
                        AlternatorL1Value = GenSetData.EmptyString,
                        AlternatorL2Value = GenSetData.EmptyString,
                        AlternatorL3Value = GenSetData.EmptyString,
                    });
                    assetAlternatorList.Add(new
                        DataAlternatorItemDetail()
                    {
                        AlternatorValue = GetResourceData.GetResourceValueFromGenSetData("Totalkv"),
                        AlternatorL1Value = GenSetData.EmptyString,
                        AlternatorL2Value = GenSetData.EmptyString,
                        AlternatorL3Value = GenSetData.EmptyString,
                    });
                    assetAlternatorList.Add(new
                        DataAlternatorItemDetail()
                    {
                        AlternatorValue = GetResourceData.GetResourceValueFromGenSetData("TotalkWa"),
                        AlternatorL1Value = GenSetData.EmptyString,
                        AlternatorL2Value = GenSetData.EmptyString,
                        AlternatorL3Value = GenSetData.EmptyString,
                    });
                    assetAlternatorList.Add(new
                        DataAlternatorItemDetail()
                    {
                        AlternatorValue = GetResourceData.GetResourceValueFromGenSetData("TotalKwh"),
                        AlternatorL1Value = GenSetData.EmptyString,
                        AlternatorL2Value = GenSetData.EmptyString,
                        AlternatorL3Value = GenSetData.EmptyString,
                    });
                    assetAlternatorList.Add(new
                        DataAlternatorItemDetail()
                    {
                        AlternatorValue = GetResourceData.GetResourceValueFromGenSetData("TotalPowFactor"),
                        AlternatorL1Value = GenSetData.EmptyString,
                        AlternatorL2Value = GenSetData.EmptyString,
                        AlternatorL3Value = GenSetData.EmptyString,
                    });

                }
                else
                {
                    // A row gets values if at least one of its three phase properties is present.
                    // Names are matched case-insensitively in the current culture.
                    if (Datalist.LastTelemetry.Properties.Any(x => x.Name.Equals(GenSetData.L1L2Voltage,
                    StringComparison.CurrentCultureIgnoreCase)) ||
                     Datalist.LastTelemetry.Properties.Any(x => x.Name.Equals(GenSetData.L2L3Voltage,
                     StringComparison.CurrentCultureIgnoreCase)) ||
                     Datalist.LastTelemetry.Properties.Any(x => x.Name.Equals(GenSetData.L3L1Voltage,
                     StringComparison.CurrentCultureIgnoreCase)))
                    {
                        assetAlternatorList.Add(new
                            DataAlternatorItemDetail()
                        {
                            AlternatorValue = GetResourceData.GetResourceValueFromGenSetData("VoltageLL"),
                            AlternatorL1Value = !string.IsNullOrEmpty(Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.L1L2Voltage,
                            StringComparison.CurrentCultureIgnoreCase))?.Value?.ToString()) ?
                            Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.L1L2Voltage, StringComparison.CurrentCultureIgnoreCase)).Value?.ToString() + GenSetData.v : GenSetData.EmptyString,
                            AlternatorL2Value = !string.IsNullOrEmpty(Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.L2L3Voltage,
                            StringComparison.CurrentCultureIgnoreCase))?.Value?.ToString()) ?
                            Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.L2L3Voltage, StringComparison.CurrentCultureIgnoreCase)).Value?.ToString() + GenSetData.v : GenSetData.EmptyString,
                            AlternatorL3Value = !string.IsNullOrEmpty(Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.L3L1Voltage,
                            StringComparison.CurrentCultureIgnoreCase))?.Value?.ToString()) ?
                            Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.L3L1Voltage, StringComparison.CurrentCultureIgnoreCase)).Value?.ToString() + GenSetData.v : GenSetData.EmptyString,
                        });
                    }
                    else
                    {
                        assetAlternatorList.Add(new
                            DataAlternatorItemDetail()
                        {
                            AlternatorValue = GetResourceData.GetResourceValueFromGenSetData("VoltageLL"),
                            AlternatorL1Value = GenSetData.EmptyString,
                            AlternatorL2Value = GenSetData.EmptyString,
                            AlternatorL3Value = GenSetData.EmptyString
                        });
                    }
                    if (Datalist.LastTelemetry.Properties.Any(x => x.Name.Equals(GenSetData.L1NVoltage,
                    StringComparison.CurrentCultureIgnoreCase)) ||
                     Datalist.LastTelemetry.Properties.Any(x => x.Name.Equals(GenSetData.L2NVoltage,
                     StringComparison.CurrentCultureIgnoreCase)) ||
                     Datalist.LastTelemetry.Properties.Any(x => x.Name.Equals(GenSetData.L3NVoltage,
                     StringComparison.CurrentCultureIgnoreCase)))
                    {
                        assetAlternatorList.Add(new
                            DataAlternatorItemDetail()
                        {
                            AlternatorValue = GetResourceData.GetResourceValueFromGenSetData("VoltageLN"),
                            AlternatorL1Value = !string.IsNullOrEmpty(Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.L1NVoltage,
                            StringComparison.CurrentCultureIgnoreCase))?.Value?.ToString()) ?
                            Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.L1NVoltage, StringComparison.CurrentCultureIgnoreCase)).Value?.ToString() + GenSetData.v : GenSetData.EmptyString,
                            AlternatorL2Value = !string.IsNullOrEmpty(Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.L2NVoltage,
                            StringComparison.CurrentCultureIgnoreCase))?.Value?.ToString()) ?
                            Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.L2NVoltage, StringComparison.CurrentCultureIgnoreCase)).Value?.ToString() + GenSetData.v : GenSetData.EmptyString,
                            AlternatorL3Value = !string.IsNullOrEmpty(Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.L3NVoltage,
                             StringComparison.CurrentCultureIgnoreCase))?.Value?.ToString()) ?
                             Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.L3NVoltage, StringComparison.CurrentCultureIgnoreCase)).Value?.ToString() + GenSetData.v : GenSetData.EmptyString,
                        });
                    }
                    else
                    {
                        assetAlternatorList.Add(new
                            DataAlternatorItemDetail()
                        {
                            AlternatorValue = GetResourceData.GetResourceValueFromGenSetData("VoltageLN"),
                            AlternatorL1Value = GenSetData.EmptyString,
                            AlternatorL2Value = GenSetData.EmptyString,
                            AlternatorL3Value = GenSetData.EmptyString
                        });
                    }

                    if (Datalist.LastTelemetry.Properties.Any(x => x.Name.Equals(GenSetData.L1Current,
                    StringComparison.CurrentCultureIgnoreCase)) ||
                     Datalist.LastTelemetry.Properties.Any(x => x.Name.Equals(GenSetData.L2Current,
                     StringComparison.CurrentCultureIgnoreCase)) ||
                     Datalist.LastTelemetry.Properties.Any(x => x.Name.Equals(GenSetData.L3Current,
                     StringComparison.CurrentCultureIgnoreCase)))
                    {
                        assetAlternatorList.Add(new
                            DataAlternatorItemDetail()
                        {
                            AlternatorValue = GetResourceData.GetResourceValueFromGenSetData("Current"),
                            AlternatorL1Value = !string.IsNullOrEmpty(Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.L1Current,
                            StringComparison.CurrentCultureIgnoreCase))?.Value?.ToString()) ?
                            Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.L1Current, StringComparison.CurrentCultureIgnoreCase)).Value?.ToString() + GenSetData.a : GenSetData.EmptyString,
                            AlternatorL2Value = !string.IsNullOrEmpty(Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.L2Current,
                            StringComparison.CurrentCultureIgnoreCase))?.Value?.ToString()) ?
                            Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.L2Current, StringComparison.CurrentCultureIgnoreCase)).Value?.ToString() + GenSetData.a : GenSetData.EmptyString,
                            AlternatorL3Value = !string.IsNullOrEmpty(Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.L3Current,
                            StringComparison.CurrentCultureIgnoreCase))?.Value?.ToString()) ?
                            Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.L3Current, StringComparison.CurrentCultureIgnoreCase)).Value?.ToString() + GenSetData.a : GenSetData.EmptyString,
                        });
                    }
                    else
                    {
                        assetAlternatorList.Add(new
                            DataAlternatorItemDetail()
                        {
                            AlternatorValue = GetResourceData.GetResourceValueFromGenSetData("Current"),
                            AlternatorL1Value = GenSetData.EmptyString,
                            AlternatorL2Value = GenSetData.EmptyString,
                            AlternatorL3Value = GenSetData.EmptyString
                        });
                    }

                    if (Datalist.LastTelemetry.Properties.Any(x => x.Name.Equals(GenSetData.FrequencyOp,
                     StringComparison.CurrentCultureIgnoreCase)))
                    {
                        // Single-value rows put their reading in the third column and leave the
                        // first two blank.
                        assetAlternatorList.Add(new
                            DataAlternatorItemDetail()
                        {
                            AlternatorValue = GetResourceData.GetResourceValueFromGenSetData("Frequency"),
                            AlternatorL1Value = GenSetData.EmptyString,
                            AlternatorL2Value = GenSetData.EmptyString,
                            AlternatorL3Value = Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.FrequencyOp,
                            StringComparison.CurrentCultureIgnoreCase)).Value.ToString() != string.Empty ?
                            Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.FrequencyOp, StringComparison.CurrentCultureIgnoreCase)).Value?.ToString() + GenSetData.hz : GenSetData.EmptyString,
                        });
                    }
                    else
                    {
                        assetAlternatorList.Add(new
                            DataAlternatorItemDetail()
                        {
                            AlternatorValue = GetResourceData.GetResourceValueFromGenSetData("Frequency"),
                            AlternatorL1Value = GenSetData.EmptyString,
                            AlternatorL2Value = GenSetData.EmptyString,
                            AlternatorL3Value = GenSetData.EmptyString
                        });
                    }
                    if (Datalist.LastTelemetry.Properties.Any(x => x.Name.Equals(GenSetData.TotalKva,
                     StringComparison.CurrentCultureIgnoreCase)))
                    {
                        assetAlternatorList.Add(new
                            DataAlternatorItemDetail()
                        {
                            AlternatorValue = GetResourceData.GetResourceValueFromGenSetData("Totalkv"),
                            AlternatorL1Value = GenSetData.EmptyString,
                            AlternatorL2Value = GenSetData.EmptyString,
                            AlternatorL3Value = Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.TotalKva,
                            StringComparison.CurrentCultureIgnoreCase)).Value.ToString() != string.Empty ?
                            Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.TotalKva, StringComparison.CurrentCultureIgnoreCase)).Value?.ToString() + GenSetData.kva : GenSetData.EmptyString,
                        });
                    }
                    else
                    {
                        assetAlternatorList.Add(new
                            DataAlternatorItemDetail()
                        {
                            AlternatorValue = GetResourceData.GetResourceValueFromGenSetData("Totalkv"),
                            AlternatorL1Value = GenSetData.EmptyString,
                            AlternatorL2Value = GenSetData.EmptyString,
                            AlternatorL3Value = GenSetData.EmptyString
                        });
                    }
                    if (Datalist.LastTelemetry.Properties.Any(x => x.Name.Equals(GenSetData.TotalKw,
                     StringComparison.CurrentCultureIgnoreCase)))
                    {
                        assetAlternatorList.Add(new
                            DataAlternatorItemDetail()
                        {
                            AlternatorValue = GetResourceData.GetResourceValueFromGenSetData("TotalkWa"),
                            AlternatorL1Value = GenSetData.EmptyString,
                            AlternatorL2Value = GenSetData.EmptyString,
                            AlternatorL3Value = Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.TotalKw,
                            StringComparison.CurrentCultureIgnoreCase)).Value.ToString() != string.Empty ?
                            Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.TotalKw, StringComparison.CurrentCultureIgnoreCase)).Value?.ToString() + GenSetData.kw : GenSetData.EmptyString,
                        });
                    }
                    else
                    {
                        assetAlternatorList.Add(new
                            DataAlternatorItemDetail()
                        {
                            AlternatorValue = GetResourceData.GetResourceValueFromGenSetData("TotalkWa"),
                            AlternatorL1Value = GenSetData.EmptyString,
                            AlternatorL2Value = GenSetData.EmptyString,
                            AlternatorL3Value = GenSetData.EmptyString
                        });
                    }

                    if (Datalist.LastTelemetry.Properties.Any(x =>
                    x.Name.ToLower().Equals(GenSetData.TotalKwha, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        assetAlternatorList.Add(new
                            DataAlternatorItemDetail()
                        {
                            AlternatorValue = GetResourceData.GetResourceValueFromGenSetData("TotalKwh"),
                            AlternatorL1Value = GenSetData.EmptyString,
                            AlternatorL2Value = GenSetData.EmptyString,
                            AlternatorL3Value = Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.TotalKwha,
                            StringComparison.CurrentCultureIgnoreCase)).Value.ToString() != string.Empty ?
                            Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.TotalKwha, StringComparison.CurrentCultureIgnoreCase)).Value?.ToString() + GenSetData.Kwh : GenSetData.EmptyString,
                        });
                    }
                    else
                    {
                        assetAlternatorList.Add(new
                            DataAlternatorItemDetail()
                        {
                            AlternatorValue = GetResourceData.GetResourceValueFromGenSetData("TotalKwh"),
                            AlternatorL1Value = GenSetData.EmptyString,
                            AlternatorL2Value = GenSetData.EmptyString,
                            AlternatorL3Value = GenSetData.EmptyString
                        });
                    }
                    if (Datalist.LastTelemetry.Properties.Any(x => x.Name.Equals(GenSetData.TotalPowerFactor,
                     StringComparison.CurrentCultureIgnoreCase)))
                    {
                        assetAlternatorList.Add(new
                            DataAlternatorItemDetail()
                        {
                            AlternatorValue = GetResourceData.GetResourceValueFromGenSetData("TotalPowFactor"),
                            AlternatorL1Value = GenSetData.EmptyString,
                            AlternatorL2Value = GenSetData.EmptyString,
                            AlternatorL3Value = Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.TotalPowerFactor,
                            StringComparison.CurrentCultureIgnoreCase)).Value.ToString() != string.Empty ?
                            Datalist.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(GenSetData.TotalPowerFactor, StringComparison.CurrentCultureIgnoreCase)).Value.ToString() : GenSetData.EmptyString,
                        });
                    }
                    else
                    {
                        assetAlternatorList.Add(new
                            DataAlternatorItemDetail()
                        {
                            AlternatorValue = GetResourceData.GetResourceValueFromGenSetData("TotalPowFactor"),
                            AlternatorL1Value = GenSetData.EmptyString,
                            AlternatorL2Value = GenSetData.EmptyString,
                            AlternatorL3Value = GenSetData.EmptyString
                        });
                    }
                }

                // Rounding pass over the rows built above. Power factor is rounded to two decimals
                // with no unit, for example 0.876 becomes 0.88. Every other cell is split on
                // spaces: the first part is parsed with the invariant culture and rounded to a
                // whole number, and the last part is added back as the unit. So a 229.6 reading
                // becomes 230 followed by the same unit. This only works if the number and unit
                // are separated by a space and the number uses '.' as its decimal point.
                foreach (var assetAlternator in assetAlternatorList)
                {
                    if (assetAlternator.AlternatorValue.Equals(GetResourceData.GetResourceValueFromGenSetData("TotalPowFactor"),
                    StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Power factor is the only row that carries no unit suffix, so it is
                        // parsed whole instead of being split.
                        assetAlternator.AlternatorL3Value = assetAlternator.AlternatorL3Value.Equals(GenSetData.EmptyString) ? GenSetData.EmptyString :
                       Math.Round(Convert.ToDouble(assetAlternator.AlternatorL3Value.ToString(), CultureInfo.InvariantCulture), 2).ToString();
                    }
                    else
                    {
                        // Math.Round uses banker's rounding by default, so 230.5 becomes 230 and
                        // 231.5 becomes 232. ToString() then formats the result in the current
                        // culture, not the invariant culture used for parsing.
                        assetAlternator.AlternatorL1Value = assetAlternator.AlternatorL1Value.Equals(GenSetData.EmptyString) ? GenSetData.EmptyString :
                        Math.Round(Convert.ToDouble(assetAlternator.AlternatorL1Value.ToString().Split(' ').First(), CultureInfo.InvariantCulture), 0).ToString()
                        + " " + assetAlternator.AlternatorL1Value.ToString().Split(' ').Last();

                        assetAlternator.AlternatorL2Value = assetAlternator.AlternatorL2Value.Equals(GenSetData.EmptyString) ? GenSetData.EmptyString :
                        Math.Round(Convert.ToDouble(assetAlternator.AlternatorL2Value.ToString().Split(' ').First(), CultureInfo.InvariantCulture), 0).ToString()
                         + " " + assetAlternator.AlternatorL2Value.ToString().Split(' ').Last();

                        assetAlternator.AlternatorL3Value = assetAlternator.AlternatorL3Value.Equals(GenSetData.EmptyString) ? GenSetData.EmptyString :
                        Math.Round(Convert.ToDouble(assetAlternator.AlternatorL3Value.ToString().Split(' ').First(), CultureInfo.InvariantCulture), 0).ToString()
                        + " " + assetAlternator.AlternatorL3Value.ToString().Split(' ').Last();
                    }
                }
                // "hh" with "tt" gives a 12-hour clock with an AM/PM designator, in local time.
                UpdateTime = string.Format( AppData.ResourceManager.GetString("Updated_at", new System.Globalization.CultureInfo(App.LanguagePreference)) + @"{0:hh:mm:ss tt}", DateTime.Now);
                // When a list is passed in, its Result is cleared and execution falls through to
                // the final return null. The list is only returned when the caller passes nothing.
                if (alternatorDataDetailsList != null)
                {
                    alternatorDataDetailsList.Result.Clear();
                }
                else
                {
                    return assetAlternatorList;
                }
            }
            catch (WebApiProxyResponseException Exception)
            {
                // A 401 response shows no notice; it is still logged and sent to analytics like
                // any other API error.
                if (Exception.StatusCode != System.Net.HttpStatusCode.Unauthorized)
                {
                    ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;
                }
                ExceptionModel exceptionModel = new ExceptionModel();
                exceptionModel.ExceptionOrigin = "GeneratorSetAlternatorViewModel:LoadGeneratorSetAlternatorData";
                exceptionModel.ExceptionMessage = "Exception occured during fetching of alternator data";
                exceptionModel.TimeStamp = DateTime.Now;
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(Exception, DateTime.Now);
                // Returns null so that bindings see an empty result instead of stale rows.
                return null;
            }
            catch (Exception Ex)
            {
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                ExceptionModel exceptionModel = new ExceptionModel();
                exceptionModel.ExceptionOrigin = "GeneratorSetAlternatorViewModel:LoadGeneratorSetAlternatorData";
                exceptionModel.ExceptionMessage = "Exception occured during fetching of alternator data";
                exceptionModel.TimeStamp = DateTime.Now;
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(Ex, DateTime.Now);
            }
            return null;
        }

        public async Task<Subscription> OpenAsset(Guid assetId)
        {
            try
            {
                // Only one telemetry observer is kept app-wide. The previous one is disposed
                // before this asset's observer is opened, so pushes from an earlier asset stop
                // arriving.
                App.SignalRUpdate?.Dispose();
                App.SignalRUpdate = await App.User.OpenAssetTelemetryObserver(assetId);
                App.SignalRUpdate.OnUpdateTelemetry += (sender, e) =>
                {
                    var signalRData = new SignalRDataModel
                    {
                        Telemetry = e.Telemetry,
                        IsOnline = e.IsOnline

                    };
                    // Each push rebuilds the whole row list from the pushed telemetry. It skips
                    // the detail fetch, but the connectivity check and token refresh still run.
                    var alternatorDataDetailsList = new
                    NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>>(LoadGeneratorSetAlternatorData(null, signalRData));

                    alternatorDataDetailsList.Task.ContinueWith(t =>
                    {
                        // IsCompleted is also true for faulted or canceled tasks. The load catches
                        // its own exceptions and returns null, so a failed push can replace the
                        // list with an empty result.
                        if (t.IsCompleted)
                        {
                            // The continuation runs on whatever thread the task finishes on, so
                            // the bound list is swapped on the main thread.
                            Device.BeginInvokeOnMainThread(() => GeneratorSetAlternatorItemDetailList = alternatorDataDetailsList);
                          
                        }
                    });
                };
            }
            catch (Exception Ex)
            {
                App.DataAnalyticsServiceHandle.SendErrors(Ex, DateTime.Now);
            }
            // Always returns null; the live subscription is held in App.SignalRUpdate, not in the
            // return value.
            return null;
        }
        public INetwork DeviceNetwork { get; set; }
        public string ErrorHeader { get { return _errorHeader; } set { Set(ref _errorHeader, value); } }
        public string ErrorText { get { return _errorText; } set { Set(ref _errorText, value); } }
        public bool IsErrorVisible { get { return _isErrorVisible; } set { Set(ref _isErrorVisible, value); } }
        public string UpdateTime { get { return _updateTime; } set { Set(ref _updateTime, value); } }
        public bool IsBusy { get { return _isBusy; } set { Set(ref _isBusy, value); } }
        /// <summary>
        /// Set without change notification; the value is only read when a load runs.
        /// </summary>
        public Guid AssetId { get { return _assetId; } set { _assetId = value; } }
        public NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>>
            GeneratorSetAlternatorItemDetailList
        {
            get { return _generatorSetAlternatorItemDetailList; }
            set { Set(ref _generatorSetAlternatorItemDetailList, value); }
        }
        public Command RefreshCommand
        {
            get
            {
                // Whether refresh can run depends on IsBusy, so ChangeCanExecute must be raised
                // every time IsBusy changes.
                return refreshCommand ?? (refreshCommand = new Command(OnInvokeRefreshCommand, () => !IsBusy));
            }
        }
        private void OnInvokeRefreshCommand()
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            RefreshCommand.ChangeCanExecute();
            // While the offline notice is showing, refresh does nothing and the notice stays. Load
            // errors and the no-error state both trigger a new load.
            if (!ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")) || !IsErrorVisible)
            {
                IsErrorVisible = false;
                GeneratorSetAlternatorItemDetailList = new NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>>(LoadGeneratorSetAlternatorData());
                GeneratorSetAlternatorItemDetailList.PropertyChanged += ChangeIndicatorStatus;
            }
            // IsBusy is cleared as soon as the load has started, not when it finishes, because the
            // load keeps running inside NotifyTaskCompletion.
            IsBusy = false;
            RefreshCommand.ChangeCanExecute();
        }
        /// <summary>
        /// Clears the busy flag whenever the wrapped load reports it is canceled, faulted or still
        /// running.
        /// </summary>
        private void ChangeIndicatorStatus(object sender, PropertyChangedEventArgs e)
        {
            var TaskCompletion = sender as NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>>;
            if (TaskCompletion == null) return;
            if (TaskCompletion.IsCanceled || TaskCompletion.IsFaulted || TaskCompletion.IsNotCompleted)
            {
                IsBusy = false;
            }
        }
    }
}
