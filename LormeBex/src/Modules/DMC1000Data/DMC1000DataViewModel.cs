using LormeBex.Helper.Common;
using LormeBex.Helper.DependencyInterface;
using LormeBex.Helper.Enum;
using LormeBex.Helper.ResourceData;
using LormeBex.Model;
using LormeBex.Repository;
using GalaSoft.MvvmLight;
using Microsoft.AspNet.SignalR.Client.Hubs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Torlalor.PowerCommand.MobileClient.Models;
using PropertyModel = Torlalor.PowerCommand.MobileClient.Models.PropertyModel;

namespace LormeBex.Modules.DMC1000Data
{
    class DMC1000DataViewModel : ViewModelBase, Helper.Common.I_ATS_BaseVM
    {
        SwitchDataType DataTypeGlobal;
        private string _header;
        private bool _isErrorVisible;
        private string _errorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
        private string _errorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
        private string _updateTime;
        private Guid _assetId;
        private NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>> _switchLoadSourceData;
        private NotifyTaskCompletion<ObservableCollection<AssetDataEngineItemDetail>> _dMC1000SourceStatusData;
        private NotifyTaskCompletion<ObservableCollection<AssetDataAnnunciatorItemDetail>> _dMC1000Data;
        bool _isAssetsVisible;
        private bool _isBusy;
        private Command refreshCommand;

        public DMC1000DataViewModel(Guid AssetsId, SwitchDataType type)
        {
           
            DeviceNetwork = DependencyService.Get<INetwork>();
            AssetId = AssetsId;
            DataTypeGlobal = type;
            UpdateTime = AssetsData.ResourceManager.GetString("LoadingData", new CultureInfo(App.LanguagePreference));
            RefreshData(type);

        }

        /// <summary>
        /// Starts a load for the given screen type and hands the result to the bound property. On
        /// the first call the property is set at once so the view can show the loading state. On
        /// later calls, from live pushes, the new result replaces the old one only after its task
        /// ends, so the old rows stay on screen meanwhile. Task.IsCompleted is also true for
        /// faulted and cancelled tasks, so those results are swapped in too.
        /// </summary>
        private void RefreshData(SwitchDataType type, SignalRDataModel SignalRData = null)
        {
            switch (type)
            {
                case SwitchDataType.AnnunciatorData:
                    Header = GetResourceData.GetResourceValueFromAppData("ActiveTransferSwitch_Annunciator");
                    var loadSwitchAnnunciatorSourceData = new NotifyTaskCompletion<ObservableCollection<AssetDataAnnunciatorItemDetail>>(LoadAnnunciatorData(SignalRData));
                    if (TransferSwitchAnnunciator == null)
                    {
                        TransferSwitchAnnunciator = loadSwitchAnnunciatorSourceData;
                    }
                    else
                    {
                        loadSwitchAnnunciatorSourceData.Task.ContinueWith(t =>
                        {
                            if (t.IsCompleted)
                            {
                                Device.BeginInvokeOnMainThread(() => TransferSwitchAnnunciator = loadSwitchAnnunciatorSourceData);
                            }
                        });
                    }
                    break;
                case SwitchDataType.Source1:
                    Header = GetResourceData.GetResourceValueFromAppData("ActiveTransferSwitch_Source1");
                    var loadSwitchSourceData1 = new NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>>(SwitchLoadSourceDataFunc(type,SignalRData));
                    if (SwitchLoadSourceData == null)
                    {
                        SwitchLoadSourceData = loadSwitchSourceData1;
                    }
                    else
                    {
                        loadSwitchSourceData1.Task.ContinueWith(t =>
                        {
                            if (t.IsCompleted)
                            {
                                Device.BeginInvokeOnMainThread(() => SwitchLoadSourceData = loadSwitchSourceData1);
                            }
                        });
                    }
                    break;
                case SwitchDataType.Source2:
                    Header = GetResourceData.GetResourceValueFromAppData("ActiveTransferSwitch_Source2");
                    var loadSwitchSourceData2 = new NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>>(SwitchLoadSourceDataFunc(type, SignalRData));
                    if (SwitchLoadSourceData == null)
                    {
                        SwitchLoadSourceData = loadSwitchSourceData2;
                    }
                    else
                    {
                        loadSwitchSourceData2.Task.ContinueWith(t =>
                        {
                            if (t.IsCompleted)
                            {
                                Device.BeginInvokeOnMainThread(() => SwitchLoadSourceData = loadSwitchSourceData2);
                            }
                        });
                    }
                    break;
                // SystemData and SourceStatus share TransferSwitchSourceStatusItemDetailList. Only
                // the type fixed in the constructor is ever loaded, so the two never compete.
                case SwitchDataType.SystemData:
                    Header = GetResourceData.GetResourceValueFromAppData("System_Data");
                    var loadSwitchSourceData3 = new NotifyTaskCompletion<ObservableCollection<AssetDataEngineItemDetail>>(TransferSwitchLoadData(AssetId,SignalRData));
                    if (TransferSwitchSourceStatusItemDetailList == null)
                    {
                        TransferSwitchSourceStatusItemDetailList = loadSwitchSourceData3;
                    }
                    else
                    {
                        loadSwitchSourceData3.Task.ContinueWith(t =>
                        {
                            if (t.IsCompleted)
                            {
                                Device.BeginInvokeOnMainThread(() => TransferSwitchSourceStatusItemDetailList = loadSwitchSourceData3);
                            }
                        });
                    }
                    break;
				case SwitchDataType.SourceStatus:
                    Header = GetResourceData.GetResourceValueFromAppData("ActiveTransferSwitch_SourceStatus");
                    var loadSwitchSourceData = new NotifyTaskCompletion<ObservableCollection<AssetDataEngineItemDetail>>(LoadSourceStatusData(SignalRData));
                    if (TransferSwitchSourceStatusItemDetailList == null)
                    {
                        TransferSwitchSourceStatusItemDetailList = loadSwitchSourceData;
                    }
                    else
                    {
                        loadSwitchSourceData.Task.ContinueWith(t =>
                        {
                            if (t.IsCompleted)
                            {
                                Device.BeginInvokeOnMainThread(() => TransferSwitchSourceStatusItemDetailList = loadSwitchSourceData);
                            }
                        });
                    }
                    break;
            }
        }

        /// <summary>
        /// Keeps a single live telemetry observer for the whole app. The previous one is disposed
        /// before a new one is opened, so updates from an earlier asset stop arriving. Each push is
        /// wrapped with its online flag and re-runs RefreshData for this screen's type. Failures
        /// are only reported to analytics, and no banner is shown.
        /// </summary>
        public async Task<Subscription> OpenAsset(Guid assetId)
        {
            try
            {
                if (App.SignalRUpdate != null)
                    App.SignalRUpdate.Dispose();

                App.SignalRUpdate = await App.User.OpenAssetTelemetryObserver(assetId);
                App.SignalRUpdate.OnUpdateTelemetry += (object sender, Torlalor.PowerCommand.MobileClient.DeviceUpdateEventArgs e) =>
                {
                    var signalRTelemetryData = new SignalRDataModel
                    {
                        Telemetry = e.Telemetry,
                        IsOnline = e.IsOnline,
                    };
                    RefreshData(DataTypeGlobal, signalRTelemetryData);
                }
                   ;
            }
            catch (Exception ex)
            {
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
            }
            return null;
        }

        #region "Properties"

        public string Header
        {
            get { return _header; }
            set { Set(ref _header, value); }
        }

        public INetwork DeviceNetwork { get; set; }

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

        public Guid AssetId { get { return _assetId; } set { _assetId = value; } }

        public NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>> SwitchLoadSourceData
        {
            get { return _switchLoadSourceData; }
            set
            {
                Set(ref _switchLoadSourceData, value);
            }
        }

        public NotifyTaskCompletion<ObservableCollection<AssetDataEngineItemDetail>> TransferSwitchSourceStatusItemDetailList
        {
            get
            {
                return _dMC1000SourceStatusData;
            }

            set
            {
                Set(ref _dMC1000SourceStatusData, value);
            }
        }

        public NotifyTaskCompletion<ObservableCollection<AssetDataAnnunciatorItemDetail>> TransferSwitchAnnunciator
        {
            get
            {
                return _dMC1000Data;
            }

            set
            {
                Set(ref _dMC1000Data, value);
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

        #endregion

        /// <summary>
        /// Fetches the asset detail and builds the Source1 or Source2 rows. Any other type yields
        /// null. Fetch errors show the error banner, are logged, and return null. Errors inside the
        /// row builders are handled there instead.
        /// </summary>
        public async Task<ObservableCollection<DataAlternatorItemDetail>> SwitchLoadSourceDataFunc(SwitchDataType switchDataType, SignalRDataModel SignalRData = null)
        {
            try
            {
                // The token is renewed before the service call so the detail request does not go
                // out with an expired token.
                await App.UpdateAuthTokenIfExpired();
                // This always fetches from the service, even on a push. The pushed telemetry is
                // passed along only so the builders can use its online flag.
                AssetDetailModel details = await App.User.Assets.GetDetailAsync(AssetId);
                var records = new ObservableCollection<DataAlternatorItemDetail>();
                switch (switchDataType)
                {
                    case SwitchDataType.Source1:
                        {
                            return LoadSource1Data(details, SignalRData);
                            
                        }
                       
                    case SwitchDataType.Source2:
                        {
                            return LoadSource2Data(details,SignalRData);
                            
                        }
                    default:
                        return null;
                }
            }
            catch (Exception ex)
            {
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                //Saving Exception Details into Db
                var exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "DMC1000DataViewModel:SwitchLoadSourceDataFunc",
                    ExceptionMessage = "Exception occured during fetching of DMC1000DataViewModel Switch data",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
                return null;
            }
        }

        /// <summary>
        /// Builds the four system total rows (kVA, kW, power factor, kVAR), always in that order,
        /// from pushed telemetry when given and from the service otherwise. When telemetry is
        /// missing or the asset is offline, every row shows TransferSwitchData.EmptyString so the
        /// list keeps its shape. On any exception it shows the error banner, logs, and returns
        /// null.
        /// </summary>
        public async Task<ObservableCollection<AssetDataEngineItemDetail>> TransferSwitchLoadData(Guid AssetId, SignalRDataModel SignalRData)
        {
            try
            {
                
               
                    var records = new ObservableCollection<AssetDataEngineItemDetail>();
                await App.UpdateAuthTokenIfExpired();
                AssetDetailModel details = new AssetDetailModel();
                if (SignalRData != null)
                {
                    details.LastTelemetry = SignalRData.Telemetry;
                }
                else
                    details = await App.User.Assets.GetDetailAsync(AssetId);
                    // A pushed update is judged only by its IsOnline flag. A fetched detail is
                    // judged by Status, where Unknown counts the same as Offline. The pushed
                    // branch never fills Status, so it must not be read there.
                    if (details.LastTelemetry == null || (SignalRData != null && !SignalRData.IsOnline) || (SignalRData == null && (details.Status == OperationalStatus.Offline || details.Status == OperationalStatus.Unknown)))
                {
                    records.Add(new AssetDataEngineItemDetail
                    {
                        AssetsName = GenSetData.ResourceManager.GetString("Totalkv", new CultureInfo(App.LanguagePreference)),
                        AssetsValue = TransferSwitchData.EmptyString
                    });
                    records.Add(new AssetDataEngineItemDetail
                    {
                        AssetsName = GenSetData.ResourceManager.GetString("TotalkWa", new CultureInfo(App.LanguagePreference)),
                        AssetsValue = TransferSwitchData.EmptyString
                    });
                    records.Add(new AssetDataEngineItemDetail
                    {
                        AssetsName = GenSetData.ResourceManager.GetString("TotalPowFactor", new CultureInfo(App.LanguagePreference)),
                        AssetsValue = TransferSwitchData.EmptyString
                    });
                    records.Add(new AssetDataEngineItemDetail
                    {
                        AssetsName = "Total kVAR",
                        AssetsValue = TransferSwitchData.EmptyString
                    });
                }
                else
                {
                    // Property names are matched case-insensitively. A present property whose
                    // value prints as "" is shown as the empty marker, not as a bare unit.
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals("SystemData_TotalKva", StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new AssetDataEngineItemDetail
                        {
                            AssetsName = GenSetData.ResourceManager.GetString("Totalkv", new CultureInfo(App.LanguagePreference)),
                            AssetsValue = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SystemData_TotalKva", StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SystemData_TotalKva", StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.kVAunitText : TransferSwitchData.EmptyString
                        });
                    }
                    else
                    {
                        records.Add(new AssetDataEngineItemDetail
                        {
                            AssetsName = GenSetData.ResourceManager.GetString("Totalkv", new CultureInfo(App.LanguagePreference)),
                            AssetsValue = TransferSwitchData.EmptyString
                        });
                    }
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals("SystemData_TotalKw", StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new AssetDataEngineItemDetail
                        {
                            AssetsName = GenSetData.ResourceManager.GetString("TotalkWa", new CultureInfo(App.LanguagePreference)),
                            AssetsValue = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SystemData_TotalKw", StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SystemData_TotalKw", StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.kw : TransferSwitchData.EmptyString
                        });
                    }
                    else
                    {
                        records.Add(new AssetDataEngineItemDetail
                        {
                            AssetsName = GenSetData.ResourceManager.GetString("TotalkWa", new CultureInfo(App.LanguagePreference)),
                            AssetsValue = TransferSwitchData.EmptyString
                        });
                    }
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals("SystemData_TotalPowerFactor", StringComparison.OrdinalIgnoreCase)))
                    {

                        records.Add(new AssetDataEngineItemDetail
                        {
                            AssetsName = GenSetData.ResourceManager.GetString("TotalPowFactor", new CultureInfo(App.LanguagePreference)),
                            AssetsValue = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SystemData_TotalPowerFactor", StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SystemData_TotalPowerFactor", StringComparison.OrdinalIgnoreCase)).Value.ToString() : TransferSwitchData.EmptyString
                        });
                    }
                    else
                    {
                        records.Add(new AssetDataEngineItemDetail
                        {
                            AssetsName = GenSetData.ResourceManager.GetString("TotalPowFactor", new CultureInfo(App.LanguagePreference)),
                            AssetsValue = TransferSwitchData.EmptyString
                        });
                    }
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals("SystemData_TotalKvars", StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new AssetDataEngineItemDetail
                        {
                            AssetsName = "Total kVAR",
                            AssetsValue = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SystemData_TotalKvars", StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SystemData_TotalKvars", StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.kVARunitText : TransferSwitchData.EmptyString
                        });
                    }
                    else
                    {
                        records.Add(new AssetDataEngineItemDetail
                        {
                            AssetsName = "Total kVAR",
                            AssetsValue = TransferSwitchData.EmptyString
                        });
                    }
                    
                }
                // Post-pass that rounds the numbers already formatted above. Power factor goes to
                // 2 decimals, away from zero, so "0.855" becomes 0.86. Other rows are split on
                // spaces: the first token is rounded to a whole number and the last token is kept
                // as the unit. Plain Math.Round rounds half to even, so "230.5" gives 230 and
                // "231.5" gives 232. Parsing uses the invariant culture, so a dot is the decimal
                // separator whatever the device language is.
                foreach (AssetDataEngineItemDetail item in records)
                {
                    // Rows are recognised by their localized label. The label here must come from
                    // the same resource key and culture used when the row was added.
                    if (item.AssetsName.Equals(GenSetData.ResourceManager.GetString("TotalPowFactor", new CultureInfo(App.LanguagePreference))))
                    {
                        item.AssetsValue = item.AssetsValue.Equals(TransferSwitchData.EmptyString) ? TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(item.AssetsValue.ToString(), CultureInfo.InvariantCulture), 2, MidpointRounding.AwayFromZero).ToString();
                    }
                    else
                    {
                        item.AssetsValue = item.AssetsValue.Equals(TransferSwitchData.EmptyString) ? TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(item.AssetsValue.ToString().Split(' ').First(), CultureInfo.InvariantCulture), 0).ToString() + " " + item.AssetsValue.ToString().Split(' ').Last();
                    }
                }
                // "hh:mm:ss tt" is a 12-hour clock with an AM/PM marker, e.g. 03:07:09 PM. The
                // stamp is taken only after the rows are built.
                UpdateTime = string.Format(AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
                return records;
            }
            catch (Exception ex)
            {
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                //Saving Exception Details into Db
                var exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "DMC1000DataViewModel:TransferSwitchLoadData",
                    ExceptionMessage = "Exception occured during fetching of DMC1000DataViewModel System data",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
            }
            return null;
        }

        /// <summary>
        /// Builds the four availability and connection rows: Source1 availability, Source1
        /// connected, Source2 availability and Source2 connected. An exception leaves whatever rows
        /// were added so far and still returns the collection, never null.
        /// </summary>
        public async Task<ObservableCollection<AssetDataEngineItemDetail>> LoadSourceStatusData(SignalRDataModel SignalRData=null)
        {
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
                    details= await App.User.Assets.GetDetailAsync(AssetId);
                if (details.LastTelemetry == null||(SignalRData!=null && !SignalRData.IsOnline) || (SignalRData == null && (details.Status == OperationalStatus.Offline || details.Status == OperationalStatus.Unknown)))
                {
                    records.Add(new AssetDataEngineItemDetail
                    {
                        AssetsName = GetResourceData.GetResourceValueFromTransferSwitchData("Source1Availability"),
                        AssetsValue = TransferSwitchData.EmptyString
                    });
                    records.Add(new AssetDataEngineItemDetail
                    {
                        AssetsName = GetResourceData.GetResourceValueFromTransferSwitchData("Source1Connected"),
                        AssetsValue = TransferSwitchData.EmptyString
                    });
                    records.Add(new AssetDataEngineItemDetail
                    {
                        AssetsName = GetResourceData.GetResourceValueFromTransferSwitchData("Source2Availability"),
                        AssetsValue = TransferSwitchData.EmptyString
                    });
                    records.Add(new AssetDataEngineItemDetail
                    {
                        AssetsName = GetResourceData.GetResourceValueFromTransferSwitchData("Source2Connected"),
                        AssetsValue = TransferSwitchData.EmptyString
                    });
                    
                }
                else
                {
                    // The comma list in ExtendedAnnunATS decides each row's value, e.g.
                    // "Gen1Available, CommonAlarm" becomes ["Gen1Available","CommonAlarm"] once
                    // spaces are removed. A named telemetry property only decides whether the row
                    // shows a value or the empty marker. If ExtendedAnnunATS is absent, the list
                    // is empty.
                    List<string> nfpaexValues = ((details.LastTelemetry.Properties.FirstOrDefault(x => x.Name.Equals("ExtendedAnnunATS", StringComparison.OrdinalIgnoreCase)))?.Value.ToString() ?? string.Empty).Replace(" ", "").Split(',').ToList();
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(TransferSwitchData.NfpaExtendedSource1Available, StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new AssetDataEngineItemDetail
                        {
                            AssetsName = GetResourceData.GetResourceValueFromTransferSwitchData("Source1Availability"),
                            AssetsValue = nfpaexValues.Any(s => s.Equals(TransferSwitchData.NfpaExtendedSource1Available, StringComparison.OrdinalIgnoreCase)) ? TransferSwitchData.Available : TransferSwitchData.NotAvailable
                        });
                    }
                    else
                    {
                        records.Add(new AssetDataEngineItemDetail
                        {
                            AssetsName = GetResourceData.GetResourceValueFromTransferSwitchData("Source1Availability"),
                            AssetsValue = TransferSwitchData.EmptyString
                        });
                    }

                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(TransferSwitchData.NfpaExtendedSource1Connected, StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new AssetDataEngineItemDetail
                        {
                            AssetsName = GetResourceData.GetResourceValueFromTransferSwitchData("Source1Connected"),
                            AssetsValue = nfpaexValues.Any(s => s.Equals(TransferSwitchData.NfpaExtendedSource1Connected, StringComparison.OrdinalIgnoreCase)) ? TransferSwitchData.Yes : TransferSwitchData.No
                        });
                    }
                    else
                    {
                        records.Add(new AssetDataEngineItemDetail
                    {
                        AssetsName = GetResourceData.GetResourceValueFromTransferSwitchData("Source1Connected"),
                        AssetsValue =TransferSwitchData.EmptyString
                    });
                }
                if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(TransferSwitchData.NfpaExtendedSource2Available, StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new AssetDataEngineItemDetail
                        {
                            AssetsName = GetResourceData.GetResourceValueFromTransferSwitchData("Source2Availability"),
                            AssetsValue = nfpaexValues.Any(s => s.Equals(TransferSwitchData.NfpaExtendedSource2Available, StringComparison.OrdinalIgnoreCase)) ? TransferSwitchData.Available : TransferSwitchData.NotAvailable
                        });
                    }
                    else
                    {
                        records.Add(new AssetDataEngineItemDetail
                        {
                            AssetsName = GetResourceData.GetResourceValueFromTransferSwitchData("Source2Availability"),
                            AssetsValue =TransferSwitchData.EmptyString
                    });
                }

                if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(TransferSwitchData.NfpaExtendedSource2Connected, StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new AssetDataEngineItemDetail
                        {
                            AssetsName = GetResourceData.GetResourceValueFromTransferSwitchData("Source2Connected"),
                            AssetsValue = nfpaexValues.Any(s => s.Equals(TransferSwitchData.NfpaExtendedSource2Connected, StringComparison.OrdinalIgnoreCase)) ? TransferSwitchData.Yes : TransferSwitchData.No
                        });
                    }
                    else
                    {
                        records.Add(new AssetDataEngineItemDetail
                    {
                        AssetsName = GetResourceData.GetResourceValueFromTransferSwitchData("Source2Connected"),
                        AssetsValue = TransferSwitchData.EmptyString
                    });
                }
                }

                UpdateTime = string.Format(AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
            }
            catch (WebApiProxyResponseException webException)
            {
                // A 401 is logged but shows no banner, because the token refresh flow deals with
                // it. Other HTTP errors show the banner.
                if (webException.StatusCode != System.Net.HttpStatusCode.Unauthorized)
                {
                    ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;
                }
                //Saving Exception Details into Db
                var exceptionModel=new ExceptionModel()
                {
                    ExceptionOrigin = "DMC1000DataViewModel:LoadSourceStatusData",
                    ExceptionMessage = "Exception occured during fetching of DMC1000DataViewModel SourceStatus data",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(webException, DateTime.Now);
            }
            catch (Exception ex)
            {
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                //Saving Exception Details into Db
                var exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "DMC1000DataViewModel:LoadSourceStatusData",
                    ExceptionMessage = "Exception occured during fetching of DMC1000DataViewModel SourceStatus data",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
            }

            return records;
        }
        /// <summary>
        /// Builds the seven Source1 rows in a fixed order: line-to-line voltage, line-to-neutral
        /// voltage, current, frequency, kVA, kW and power factor. That order matches
        /// SetEmptySourcesData, so offline and online lists line up. Per-phase values go in L1, L2
        /// and L3. Single totals and frequency use only L3.
        /// </summary>
        private ObservableCollection<DataAlternatorItemDetail> LoadSource1Data(AssetDetailModel details, SignalRDataModel SignalRData = null)
        {
            ObservableCollection<DataAlternatorItemDetail> records = new ObservableCollection<DataAlternatorItemDetail>();
            try
            {
                
                if (details.LastTelemetry == null || (SignalRData != null && !SignalRData.IsOnline) || (SignalRData == null && (details.Status == OperationalStatus.Offline || details.Status == OperationalStatus.Unknown)))
                {
                    records = SetEmptySourcesData(records);
                }
                else
                {
                    //Line to line voltages
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(TransferSwitchData.SourceAL1L2Voltage, StringComparison.OrdinalIgnoreCase)) || 
                     details.LastTelemetry.Properties.Any(x => x.Name.Equals(TransferSwitchData.SourceAL2L3Voltage, StringComparison.OrdinalIgnoreCase)) ||
                     details.LastTelemetry.Properties.Any(x => x.Name.Equals(TransferSwitchData.SourceAL3L1Voltage, StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new DataAlternatorItemDetail
                        {
                            AlternatorValue = TransferSwitchData.ResourceManager.GetString("VoltageLL", new CultureInfo(App.LanguagePreference)),
                            AlternatorL1Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceAL1L2Voltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ?details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceAL1L2Voltage, StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.v : TransferSwitchData.EmptyString,
                            AlternatorL2Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceAL2L3Voltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ?details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceAL2L3Voltage, StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.v : TransferSwitchData.EmptyString,
                            AlternatorL3Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceAL3L1Voltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ?details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceAL3L1Voltage, StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.v : TransferSwitchData.EmptyString
                        });

                    }
                    else
                    {
                        records.Add(new DataAlternatorItemDetail
                        {
                            AlternatorValue = TransferSwitchData.ResourceManager.GetString("VoltageLL", new CultureInfo(App.LanguagePreference)),
                            AlternatorL1Value = TransferSwitchData.EmptyString,
                            AlternatorL2Value = TransferSwitchData.EmptyString,
                            AlternatorL3Value = TransferSwitchData.EmptyString
                        });
                    }
                    //Line to neutral voltages
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(TransferSwitchData.SourceAL1NVoltage, StringComparison.OrdinalIgnoreCase)) ||
                 details.LastTelemetry.Properties.Any(x => x.Name.Equals(TransferSwitchData.SourceAL2NVoltage, StringComparison.OrdinalIgnoreCase)) ||
                 details.LastTelemetry.Properties.Any(x => x.Name.Equals(TransferSwitchData.SourceAL3NVoltage, StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new DataAlternatorItemDetail
                        {
                            AlternatorValue = TransferSwitchData.ResourceManager.GetString("VoltageLN", new CultureInfo(App.LanguagePreference)),
                            AlternatorL1Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceAL1NVoltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceAL1NVoltage, StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.v : TransferSwitchData.EmptyString,
                            AlternatorL2Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceAL2NVoltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceAL2NVoltage, StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.v : TransferSwitchData.EmptyString,
                            AlternatorL3Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceAL3NVoltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceAL3NVoltage, StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.v : TransferSwitchData.EmptyString
                        });
                    }
                    else
                    {
                        records.Add(new DataAlternatorItemDetail
                        {
                            AlternatorValue = TransferSwitchData.ResourceManager.GetString("VoltageLN", new CultureInfo(App.LanguagePreference)),
                            AlternatorL1Value = TransferSwitchData.EmptyString,
                            AlternatorL2Value = TransferSwitchData.EmptyString,
                            AlternatorL3Value = TransferSwitchData.EmptyString
                        });
                    }
                    //Line Current
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals("SourceA_L1Current", StringComparison.OrdinalIgnoreCase)) ||
                 details.LastTelemetry.Properties.Any(x => x.Name.Equals("SourceA_L2Current", StringComparison.OrdinalIgnoreCase)) ||
                 details.LastTelemetry.Properties.Any(x => x.Name.Equals("SourceA_L3Current", StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new DataAlternatorItemDetail
                        {
                            AlternatorValue = TransferSwitchData.ResourceManager.GetString("Current", new CultureInfo(App.LanguagePreference)),
                            AlternatorL1Value = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SourceA_L1Current", StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SourceA_L1Current", StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.a : TransferSwitchData.EmptyString,
                            AlternatorL2Value = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SourceA_L2Current", StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SourceA_L2Current", StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.a : TransferSwitchData.EmptyString,
                            AlternatorL3Value = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SourceA_L3Current", StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SourceA_L3Current", StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.a : TransferSwitchData.EmptyString
                        });
                    }
                    else
                    {
                        records.Add(new DataAlternatorItemDetail
                        {
                            AlternatorValue = TransferSwitchData.ResourceManager.GetString("Current", new CultureInfo(App.LanguagePreference)),
                            AlternatorL1Value = TransferSwitchData.EmptyString,
                            AlternatorL2Value = TransferSwitchData.EmptyString,
                            AlternatorL3Value = TransferSwitchData.EmptyString
                        });
                    }
                    //Line Frequency
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(TransferSwitchData.SourceAFrequencyOp, StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new DataAlternatorItemDetail
                        {
                            AlternatorValue = TransferSwitchData.ResourceManager.GetString("TSFrequency", new CultureInfo(App.LanguagePreference)),
                            AlternatorL1Value = TransferSwitchData.EmptyString,
                            AlternatorL2Value = TransferSwitchData.EmptyString,
                            AlternatorL3Value = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceAFrequencyOp, StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceAFrequencyOp, StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.hz : TransferSwitchData.EmptyString
                        });
                    }
                    else
                    {
                        records.Add(new DataAlternatorItemDetail
                        {
                            AlternatorValue = TransferSwitchData.ResourceManager.GetString("TSFrequency", new CultureInfo(App.LanguagePreference)),
                            AlternatorL1Value = TransferSwitchData.EmptyString,
                            AlternatorL2Value = TransferSwitchData.EmptyString,
                            AlternatorL3Value =TransferSwitchData.EmptyString
                        });
                    }
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals("SourceA_TotalKva", StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new DataAlternatorItemDetail
                        {
                            AlternatorValue = GenSetData.ResourceManager.GetString("Totalkv", new CultureInfo(App.LanguagePreference)),
                            AlternatorL1Value = TransferSwitchData.EmptyString,
                            AlternatorL2Value = TransferSwitchData.EmptyString,
                            AlternatorL3Value = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SourceA_TotalKva", StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SourceA_TotalKva", StringComparison.OrdinalIgnoreCase)).Value + " " + TransferSwitchData.kVAs : TransferSwitchData.EmptyString
                        });
                    }
                    else
                    {
                        records.Add(new DataAlternatorItemDetail
                        {
                            AlternatorValue = GenSetData.ResourceManager.GetString("Totalkv", new CultureInfo(App.LanguagePreference)),
                            AlternatorL1Value = TransferSwitchData.EmptyString,
                            AlternatorL2Value = TransferSwitchData.EmptyString,
                            AlternatorL3Value = TransferSwitchData.EmptyString
                           
                        });
                    }
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals("SourceA_TotalKw", StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new DataAlternatorItemDetail
                        {
                            AlternatorValue = GenSetData.ResourceManager.GetString("TotalkWa", new CultureInfo(App.LanguagePreference)),
                            AlternatorL1Value = TransferSwitchData.EmptyString,
                            AlternatorL2Value = TransferSwitchData.EmptyString,
                            AlternatorL3Value = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SourceA_TotalKw", StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SourceA_TotalKw", StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.kw : TransferSwitchData.EmptyString
                        });
                    }
                    else
                    {
                        records.Add(new DataAlternatorItemDetail
                        {
                            AlternatorValue = GenSetData.ResourceManager.GetString("TotalkWa", new CultureInfo(App.LanguagePreference)),
                            AlternatorL1Value = TransferSwitchData.EmptyString,
                            AlternatorL2Value = TransferSwitchData.EmptyString,
                            AlternatorL3Value = TransferSwitchData.EmptyString
                           
                        });
                    }
                    if (details.LastTelemetry.Properties.Any(x => x.Name.Equals("SourceA_TotalPowerFactor", StringComparison.OrdinalIgnoreCase)))
                    {
                        records.Add(new DataAlternatorItemDetail
                        {
                            AlternatorValue = GenSetData.ResourceManager.GetString("TotalPowFactor", new CultureInfo(App.LanguagePreference)),
                            AlternatorL1Value = TransferSwitchData.EmptyString,
                            AlternatorL2Value = TransferSwitchData.EmptyString,
                            AlternatorL3Value = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SourceA_TotalPowerFactor", StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SourceA_TotalPowerFactor", StringComparison.OrdinalIgnoreCase)).Value.ToString() : TransferSwitchData.EmptyString
                        
                       });
                    }
                    else
                    {
                        records.Add(new DataAlternatorItemDetail
                        {
                            AlternatorValue = GenSetData.ResourceManager.GetString("TotalPowFactor", new CultureInfo(App.LanguagePreference)),
                            AlternatorL1Value = TransferSwitchData.EmptyString,
                            AlternatorL2Value = TransferSwitchData.EmptyString,
                            AlternatorL3Value = TransferSwitchData.EmptyString
                        
                   
                        });
                    }
                }
                // Same rounding pass as TransferSwitchLoadData, applied to each phase column.
                // Example: "12.6" with unit "A" becomes "13 A", while a power factor of "0.9249"
                // becomes 0.92.
                foreach (DataAlternatorItemDetail item in records)
                {
                    if (item.AlternatorValue == GenSetData.ResourceManager.GetString("TotalPowFactor", new CultureInfo(App.LanguagePreference)))
                    {
                        item.AlternatorL1Value = item.AlternatorL1Value.Equals(TransferSwitchData.EmptyString) ? TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(item.AlternatorL1Value.ToString(), CultureInfo.InvariantCulture), 2, MidpointRounding.AwayFromZero).ToString();
                        item.AlternatorL2Value = item.AlternatorL2Value.Equals(TransferSwitchData.EmptyString) ? TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(item.AlternatorL2Value.ToString(), CultureInfo.InvariantCulture), 2, MidpointRounding.AwayFromZero).ToString();
                        item.AlternatorL3Value = item.AlternatorL3Value.Equals(TransferSwitchData.EmptyString) ? TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(item.AlternatorL3Value.ToString(), CultureInfo.InvariantCulture), 2, MidpointRounding.AwayFromZero).ToString();
                    }
                    else
                    {
                        item.AlternatorL1Value = item.AlternatorL1Value.Equals(TransferSwitchData.EmptyString) ? TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(item.AlternatorL1Value.ToString().Split(' ').First(), CultureInfo.InvariantCulture), 0).ToString() + " " + item.AlternatorL1Value.ToString().Split(' ').Last();
                        item.AlternatorL2Value = item.AlternatorL2Value.Equals(TransferSwitchData.EmptyString) ? TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(item.AlternatorL2Value.ToString().Split(' ').First(), CultureInfo.InvariantCulture), 0).ToString() + " " + item.AlternatorL2Value.ToString().Split(' ').Last();
                        item.AlternatorL3Value = item.AlternatorL3Value.Equals(TransferSwitchData.EmptyString) ? TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(item.AlternatorL3Value.ToString().Split(' ').First(), CultureInfo.InvariantCulture), 0).ToString() + " " + item.AlternatorL3Value.ToString().Split(' ').Last();
                    }
                }
                UpdateTime = string.Format(AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
                }
            catch (Exception ex)
            {
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                //Saving Exception Details into Db
                var exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "DMC1000DataViewModel:LoadAnnunciatorData",
                    ExceptionMessage = "Exception occured during comparing DMC1000 values",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
            }
            return records;
        }

		/// <summary>
		/// Source2 counterpart of LoadSource1Data, reading the SourceB properties. The row order
		/// and rounding are the same.
		/// </summary>
		public ObservableCollection<DataAlternatorItemDetail> LoadSource2Data(AssetDetailModel details, 
            SignalRDataModel SignalRData = null)
		{
            ObservableCollection<DataAlternatorItemDetail> records = new ObservableCollection<DataAlternatorItemDetail>();
			try
			{

				if (details.LastTelemetry == null || (SignalRData != null && !SignalRData.IsOnline) || (SignalRData == null && (details.Status == OperationalStatus.Offline || details.Status == OperationalStatus.Unknown)))
				{
					records = SetEmptySourcesData(records);
				}
				else
				{
					//Line to line voltages
					if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(TransferSwitchData.SourceBL1L2Voltage, StringComparison.OrdinalIgnoreCase)) ||
                     details.LastTelemetry.Properties.Any(x => x.Name.Equals(TransferSwitchData.SourceBL2L3Voltage, StringComparison.OrdinalIgnoreCase)) ||
                     details.LastTelemetry.Properties.Any(x => x.Name.Equals(TransferSwitchData.SourceBL3L1Voltage, StringComparison.OrdinalIgnoreCase)))
					{
						records.Add(new DataAlternatorItemDetail
						{
							AlternatorValue = TransferSwitchData.ResourceManager.GetString("VoltageLL", new CultureInfo(App.LanguagePreference)),
							AlternatorL1Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceBL1L2Voltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceBL1L2Voltage, StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.v : TransferSwitchData.EmptyString,
							AlternatorL2Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceBL2L3Voltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceBL2L3Voltage, StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.v : TransferSwitchData.EmptyString,
							AlternatorL3Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceBL3L1Voltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceBL3L1Voltage, StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.v : TransferSwitchData.EmptyString
						});

					}
					else
					{
						records.Add(new DataAlternatorItemDetail
						{
							AlternatorValue = TransferSwitchData.ResourceManager.GetString("VoltageLL", new CultureInfo(App.LanguagePreference)),
							AlternatorL1Value = TransferSwitchData.EmptyString,
							AlternatorL2Value = TransferSwitchData.EmptyString,
							AlternatorL3Value = TransferSwitchData.EmptyString
						});
					}
					//Line to neutral voltages
					if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(TransferSwitchData.SourceBL1NVoltage, StringComparison.OrdinalIgnoreCase)) ||
                 details.LastTelemetry.Properties.Any(x => x.Name.Equals(TransferSwitchData.SourceBL2NVoltage, StringComparison.OrdinalIgnoreCase)) ||
                 details.LastTelemetry.Properties.Any(x => x.Name.Equals(TransferSwitchData.SourceBL3NVoltage, StringComparison.OrdinalIgnoreCase)))
					{
						records.Add(new DataAlternatorItemDetail
						{
							AlternatorValue = TransferSwitchData.ResourceManager.GetString("VoltageLN", new CultureInfo(App.LanguagePreference)),
							AlternatorL1Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceBL1NVoltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceBL1NVoltage, StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.v : TransferSwitchData.EmptyString,
							AlternatorL2Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceBL2NVoltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceBL2NVoltage, StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.v : TransferSwitchData.EmptyString,
							AlternatorL3Value = (details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceBL3NVoltage, StringComparison.OrdinalIgnoreCase))?.Value.ToString() ?? string.Empty) != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceBL3NVoltage, StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.v : TransferSwitchData.EmptyString
						});
					}
					else
					{
						records.Add(new DataAlternatorItemDetail
						{
							AlternatorValue = TransferSwitchData.ResourceManager.GetString("VoltageLN", new CultureInfo(App.LanguagePreference)),
							AlternatorL1Value = TransferSwitchData.EmptyString,
							AlternatorL2Value = TransferSwitchData.EmptyString,
							AlternatorL3Value = TransferSwitchData.EmptyString
						});
					}
					//Line Current
					if (details.LastTelemetry.Properties.Any(x => x.Name.Equals("SourceB_L1Current", StringComparison.OrdinalIgnoreCase)) ||
                 details.LastTelemetry.Properties.Any(x => x.Name.Equals("SourceB_L2Current", StringComparison.OrdinalIgnoreCase)) ||
                 details.LastTelemetry.Properties.Any(x => x.Name.Equals("SourceB_L3Current", StringComparison.OrdinalIgnoreCase)))
					{
						records.Add(new DataAlternatorItemDetail
						{
							AlternatorValue = TransferSwitchData.ResourceManager.GetString("Current", new CultureInfo(App.LanguagePreference)),
							AlternatorL1Value = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SourceB_L1Current", StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SourceB_L1Current", StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.a : TransferSwitchData.EmptyString,
							AlternatorL2Value = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SourceB_L2Current", StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SourceB_L2Current", StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.a : TransferSwitchData.EmptyString,
							AlternatorL3Value = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SourceB_L3Current", StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SourceB_L3Current", StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.a : TransferSwitchData.EmptyString
						});
					}
					else
					{
						records.Add(new DataAlternatorItemDetail
						{
							AlternatorValue = TransferSwitchData.ResourceManager.GetString("Current", new CultureInfo(App.LanguagePreference)),
							AlternatorL1Value = TransferSwitchData.EmptyString,
							AlternatorL2Value = TransferSwitchData.EmptyString,
							AlternatorL3Value = TransferSwitchData.EmptyString
						});
					}
					//Line Frequency
					if (details.LastTelemetry.Properties.Any(x => x.Name.Equals(TransferSwitchData.SourceBFrequencyOp, StringComparison.OrdinalIgnoreCase)))
					{
						records.Add(new DataAlternatorItemDetail
						{
							AlternatorValue = TransferSwitchData.ResourceManager.GetString("TSFrequency", new CultureInfo(App.LanguagePreference)),
							AlternatorL1Value = TransferSwitchData.EmptyString,
							AlternatorL2Value = TransferSwitchData.EmptyString,
							AlternatorL3Value = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceBFrequencyOp, StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(TransferSwitchData.SourceBFrequencyOp, StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.hz : TransferSwitchData.EmptyString
						});
					}
					else
					{
						records.Add(new DataAlternatorItemDetail
						{
							AlternatorValue = TransferSwitchData.ResourceManager.GetString("TSFrequency", new CultureInfo(App.LanguagePreference)),
							AlternatorL1Value = TransferSwitchData.EmptyString,
							AlternatorL2Value = TransferSwitchData.EmptyString,
							AlternatorL3Value = TransferSwitchData.EmptyString
						});
					}
					if (details.LastTelemetry.Properties.Any(x => x.Name.Equals("SourceB_TotalKva", StringComparison.OrdinalIgnoreCase)))
					{
						records.Add(new DataAlternatorItemDetail
						{
							AlternatorValue = GenSetData.ResourceManager.GetString("Totalkv", new CultureInfo(App.LanguagePreference)),
							AlternatorL1Value = TransferSwitchData.EmptyString,
							AlternatorL2Value = TransferSwitchData.EmptyString,
							AlternatorL3Value = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SourceB_TotalKva", StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SourceB_TotalKva", StringComparison.OrdinalIgnoreCase)).Value + " " + TransferSwitchData.kVAs : TransferSwitchData.EmptyString

						});
					}
					else
					{
						records.Add(new DataAlternatorItemDetail
						{
							AlternatorValue = GenSetData.ResourceManager.GetString("Totalkv", new CultureInfo(App.LanguagePreference)),
							AlternatorL1Value = TransferSwitchData.EmptyString,
							AlternatorL2Value = TransferSwitchData.EmptyString,
							AlternatorL3Value = TransferSwitchData.EmptyString

						});
					}
					if (details.LastTelemetry.Properties.Any(x => x.Name.Equals("SourceB_TotalKw", StringComparison.OrdinalIgnoreCase)))
					{
						records.Add(new DataAlternatorItemDetail
						{
							AlternatorValue = GenSetData.ResourceManager.GetString("TotalkWa", new CultureInfo(App.LanguagePreference)),
							AlternatorL1Value = TransferSwitchData.EmptyString,
							AlternatorL2Value = TransferSwitchData.EmptyString,
							AlternatorL3Value = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SourceB_TotalKw", StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SourceB_TotalKw", StringComparison.OrdinalIgnoreCase)).Value + TransferSwitchData.kw : TransferSwitchData.EmptyString
						});
					}
					else
					{
						records.Add(new DataAlternatorItemDetail
						{
							AlternatorValue = GenSetData.ResourceManager.GetString("TotalkWa", new CultureInfo(App.LanguagePreference)),
							AlternatorL1Value = TransferSwitchData.EmptyString,
							AlternatorL2Value = TransferSwitchData.EmptyString,
							AlternatorL3Value = TransferSwitchData.EmptyString

						});
					}
					if (details.LastTelemetry.Properties.Any(x => x.Name.Equals("SourceB_TotalPowerFactor", StringComparison.OrdinalIgnoreCase)))
					{
						records.Add(new DataAlternatorItemDetail
						{
							AlternatorValue = GenSetData.ResourceManager.GetString("TotalPowFactor", new CultureInfo(App.LanguagePreference)),
							AlternatorL1Value = TransferSwitchData.EmptyString,
							AlternatorL2Value = TransferSwitchData.EmptyString,
							AlternatorL3Value = details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SourceB_TotalPowerFactor", StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? details.LastTelemetry.Properties.FirstOrDefault(s => s.Name.Equals("SourceB_TotalPowerFactor", StringComparison.OrdinalIgnoreCase)).Value.ToString() : TransferSwitchData.EmptyString

						});
					}
					else
					{
						records.Add(new DataAlternatorItemDetail
						{
							AlternatorValue = GenSetData.ResourceManager.GetString("TotalPowFactor", new CultureInfo(App.LanguagePreference)),
							AlternatorL1Value = TransferSwitchData.EmptyString,
							AlternatorL2Value = TransferSwitchData.EmptyString,
							AlternatorL3Value = TransferSwitchData.EmptyString


						});
					}
				}
				foreach (DataAlternatorItemDetail item in records)
				{
					if (item.AlternatorValue == GenSetData.ResourceManager.GetString("TotalPowFactor", new CultureInfo(App.LanguagePreference)))
					{
						item.AlternatorL1Value = item.AlternatorL1Value.Equals(TransferSwitchData.EmptyString) ? TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(item.AlternatorL1Value.ToString(), CultureInfo.InvariantCulture), 2, MidpointRounding.AwayFromZero).ToString();
						item.AlternatorL2Value = item.AlternatorL2Value.Equals(TransferSwitchData.EmptyString) ? TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(item.AlternatorL2Value.ToString(), CultureInfo.InvariantCulture), 2, MidpointRounding.AwayFromZero).ToString();
						item.AlternatorL3Value = item.AlternatorL3Value.Equals(TransferSwitchData.EmptyString) ? TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(item.AlternatorL3Value.ToString(), CultureInfo.InvariantCulture), 2, MidpointRounding.AwayFromZero).ToString();
					}
					else
					{
						item.AlternatorL1Value = item.AlternatorL1Value.Equals(TransferSwitchData.EmptyString) ? TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(item.AlternatorL1Value.ToString().Split(' ').First(), CultureInfo.InvariantCulture), 0).ToString() + " " + item.AlternatorL1Value.ToString().Split(' ').Last();
						item.AlternatorL2Value = item.AlternatorL2Value.Equals(TransferSwitchData.EmptyString) ? TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(item.AlternatorL2Value.ToString().Split(' ').First(), CultureInfo.InvariantCulture), 0).ToString() + " " + item.AlternatorL2Value.ToString().Split(' ').Last();
						item.AlternatorL3Value = item.AlternatorL3Value.Equals(TransferSwitchData.EmptyString) ? TransferSwitchData.EmptyString : Math.Round(Convert.ToDouble(item.AlternatorL3Value.ToString().Split(' ').First(), CultureInfo.InvariantCulture), 0).ToString() + " " + item.AlternatorL3Value.ToString().Split(' ').Last();
					}
				}
				UpdateTime = string.Format(AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
				return records;
			}
			catch (Exception ex)
			{
				ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
				ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
				IsErrorVisible = true;
				//Saving Exception Details into Db
				var exceptionModel = new ExceptionModel()
				{
					ExceptionOrigin = "DMC1000DataViewModel:LoadAnnunciatorData",
					ExceptionMessage = "Exception occured during comparing DMC1000 values",
					TimeStamp = DateTime.Now
				};
				App.ExceptionHandlerDatabase.Save(exceptionModel);
				App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
			}
            return records;
        }

        /// <summary>
        /// Adds the seven placeholder rows with the same labels and order as the source builders,
        /// so the list keeps its layout while offline or without telemetry. The collection passed
        /// in is returned after the rows are added.
        /// </summary>
        private ObservableCollection<DataAlternatorItemDetail> SetEmptySourcesData(ObservableCollection<DataAlternatorItemDetail> records)
        {
            records.Add(new DataAlternatorItemDetail
            {
                AlternatorValue = TransferSwitchData.ResourceManager.GetString("VoltageLL", new CultureInfo(App.LanguagePreference)),
                AlternatorL1Value = TransferSwitchData.EmptyString,
                AlternatorL2Value = TransferSwitchData.EmptyString,
                AlternatorL3Value = TransferSwitchData.EmptyString
            });
            records.Add(new DataAlternatorItemDetail
            {
                AlternatorValue = TransferSwitchData.ResourceManager.GetString("VoltageLN", new CultureInfo(App.LanguagePreference)),
                AlternatorL1Value = TransferSwitchData.EmptyString,
                AlternatorL2Value = TransferSwitchData.EmptyString,
                AlternatorL3Value = TransferSwitchData.EmptyString
            });
            records.Add(new DataAlternatorItemDetail
            {
                AlternatorValue = TransferSwitchData.ResourceManager.GetString("Current", new CultureInfo(App.LanguagePreference)),
                AlternatorL1Value = TransferSwitchData.EmptyString,
                AlternatorL2Value = TransferSwitchData.EmptyString,
                AlternatorL3Value = TransferSwitchData.EmptyString
            });
            records.Add(new DataAlternatorItemDetail
            {
                AlternatorValue = TransferSwitchData.ResourceManager.GetString("TSFrequency", new CultureInfo(App.LanguagePreference)),
                AlternatorL1Value = TransferSwitchData.EmptyString,
                AlternatorL2Value = TransferSwitchData.EmptyString,
                AlternatorL3Value = TransferSwitchData.EmptyString

            });
            records.Add(new DataAlternatorItemDetail
            {
                AlternatorValue = GenSetData.ResourceManager.GetString("Totalkv", new CultureInfo(App.LanguagePreference)),
                AlternatorL1Value = TransferSwitchData.EmptyString,
                AlternatorL2Value = TransferSwitchData.EmptyString,
                AlternatorL3Value = TransferSwitchData.EmptyString

            });
            records.Add(new DataAlternatorItemDetail
            {
                AlternatorValue = GenSetData.ResourceManager.GetString("TotalkWa", new CultureInfo(App.LanguagePreference)),
                AlternatorL1Value = TransferSwitchData.EmptyString,
                AlternatorL2Value = TransferSwitchData.EmptyString,
                AlternatorL3Value = TransferSwitchData.EmptyString

            });
            records.Add(new DataAlternatorItemDetail
            {
                AlternatorValue = GenSetData.ResourceManager.GetString("TotalPowFactor", new CultureInfo(App.LanguagePreference)),
                AlternatorL1Value = TransferSwitchData.EmptyString,
                AlternatorL2Value = TransferSwitchData.EmptyString,
                AlternatorL3Value = TransferSwitchData.EmptyString
        });
            return records;
        }

        /// <summary>
        /// Builds the fixed alarm lamp list, then dims the lamps the telemetry does not report as
        /// active. Each AnnunciatorStatusTitle must equal the token sent in ExtendedAnnunATS, or
        /// that lamp is always dimmed. AutomationId runs 0, 1, 2 and up in insertion order, so
        /// reordering the rows changes the ids that UI tests rely on.
        /// </summary>
        public async Task<ObservableCollection<AssetDataAnnunciatorItemDetail>> LoadAnnunciatorData(SignalRDataModel SignalRData = null)
        {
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
                    details = await App.User.Assets.GetDetailAsync(AssetId);
                // The post-increment gives the first row id 0.
                int idCount = 0;
                records.Add(new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = "Manual Mode ON",
                    AnnunciatorStatusTitle = "NotInAuto",
                    AnnunciatorCategory = "ExtendedAnnunATS",
                    LedColor = "YellowAnnunciatorCircle.png",
                    AutomationId ="AnnunciatorData_" +idCount++
                });

                records.Add(new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromGenSetData("CommonAlarm"),                       
                    AnnunciatorStatusTitle = "CommonAlarm",
                    AnnunciatorCategory = "ExtendedAnnunATS",
                    LedColor = "YellowAnnunciatorCircle.png",
                    AutomationId = "AnnunciatorData_" + idCount++
                });

                records.Add(new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = GetResourceData.GetResourceValueFromTransferSwitchData("FailToSync"),                       
                    AnnunciatorStatusTitle = "FailToSynchronize",
                    AnnunciatorCategory = "ExtendedAnnunATS",
                    LedColor = "YellowAnnunciatorCircle.png",
                    AutomationId = "AnnunciatorData_" + idCount++
                });

                records.Add(new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = "Gen #1 Available",
                    AnnunciatorStatusTitle = "Gen1Available",
                    AnnunciatorCategory = "ExtendedAnnunATS",
                    LedColor = "GreenAnnunciatorCircle.png",
                    AutomationId = "AnnunciatorData_" + idCount++
                });

                records.Add(new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = "Gen #2 Available",
                    AnnunciatorStatusTitle = "Gen2Available",
                    AnnunciatorCategory = "ExtendedAnnunATS",
                    LedColor = "GreenAnnunciatorCircle.png",
                    AutomationId = "AnnunciatorData_" + idCount++
                });

                records.Add(new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = "Gen #3 Available",
                    AnnunciatorStatusTitle = "Gen3Available",
                    AnnunciatorCategory = "ExtendedAnnunATS",
                    LedColor = "GreenAnnunciatorCircle.png",
                    AutomationId = "AnnunciatorData_" + idCount++
                });

                records.Add(new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = "Gen #4 Available",
                    AnnunciatorStatusTitle = "Gen4Available",
                    AnnunciatorCategory = "ExtendedAnnunATS",
                    LedColor = "GreenAnnunciatorCircle.png",
                    AutomationId = "AnnunciatorData_" + idCount++
                });

                records.Add(new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = "Test Mode is ON",                   
                    AnnunciatorStatusTitle = "TestExerciseInProgress",
                    AnnunciatorCategory = "ExtendedAnnunATS",
                    LedColor = "YellowAnnunciatorCircle.png",
                    AutomationId = "AnnunciatorData_" + idCount++
                });

                records.Add(new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = "Extended Paralleling ON",                   
                    AnnunciatorStatusTitle = "ExtendedParallelingON",
                    AnnunciatorCategory = "ExtendedAnnunATS",
                    LedColor = "RedAnnunciatorCircle.png",
                    AutomationId = "AnnunciatorData_" + idCount++
                });

                records.Add(new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = "BUS Under Freq. Overload",
                    AnnunciatorStatusTitle = "BusUnderFreqOverload",
                    AnnunciatorCategory = "ExtendedAnnunATS",
                    LedColor = "RedAnnunciatorCircle.png",
                    AutomationId = "AnnunciatorData_" + idCount++
                });


                records.Add(new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = "Load Demand Mode ON",
                    AnnunciatorStatusTitle = "LoadDemandModeON",
                    AnnunciatorCategory = "ExtendedAnnunATS",
                    LedColor = "GreenAnnunciatorCircle.png",
                    AutomationId = "AnnunciatorData_" + idCount++
                });


                records.Add(new AssetDataAnnunciatorItemDetail
                {
                    AnnunciatorStatus = "Controller Malfunction",
                    AnnunciatorStatusTitle = "ControllerMalfunction",
                    AnnunciatorCategory = "ExtendedAnnunATS",
                    LedColor = "RedAnnunciatorCircle.png",
                    AutomationId = "AnnunciatorData_" + idCount++
                });
               // All three calls run the offline and no-telemetry checks. Only the
               // ExtendedAnnunATS call matches a category, since every row here is in that
               // category. For the first two, a present property changes nothing.
               SetNfpa(details, records, GenSetData.Nfpa110, SignalRData);
                SetNfpa(details, records, GenSetData.NfpaExtended, SignalRData);
                SetNfpa(details, records, "ExtendedAnnunATS", SignalRData);
                UpdateTime = string.Format(AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
            }
            catch (Exception ex)
            {
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                //Saving Exception Details into Db
                var exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "DMC1000DataViewModel:LoadAnnunciatorData",
                    ExceptionMessage = "Exception occured during comparing annunciator values",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
            }
            return records;
        }

        /// <summary>
        /// Sets lamp colours for the rows in the category named by status. Offline, or Unknown
        /// status from a fetch, greys every row and takes precedence over everything else. With no
        /// telemetry, every row gets an empty circle. If the property is absent, the colours are
        /// left as built. Otherwise a lamp keeps its colour only if its title appears in the comma
        /// list, compared case-insensitively with spaces removed. Example:
        /// "CommonAlarm,Gen1Available" leaves those two lit and empties the rest.
        /// </summary>
        private void SetNfpa(AssetDetailModel details, ObservableCollection<AssetDataAnnunciatorItemDetail> records, string status, SignalRDataModel SignalRData)
        {
            try
            {
                // This check comes before the LastTelemetry check, so an offline asset shows
                // inactive lamps even when it has no telemetry.
                if (((SignalRData != null && !SignalRData.IsOnline) || (SignalRData == null && (details.Status == OperationalStatus.Offline || details.Status == OperationalStatus.Unknown))))
                {
                    foreach (var item in records)
                    {
                        item.LedColor = GenSetData.InactiveLedImage;
                    }
                    return;
                }

                if (details.LastTelemetry == null)
                {
                    foreach (var item in records)
                    {
                        item.LedColor = GenSetData.EmptyCircle;
                    }
                    return;
                }
                
                var telemetry= details.LastTelemetry.Properties.FirstOrDefault(x => x.Name.Equals(status, StringComparison.OrdinalIgnoreCase));              
                if (telemetry == null)
                    return;
                object telemetryValue = telemetry.Value;
                List<string> nfpaValues = telemetryValue.ToString().Replace(" ", "").Split(',').ToList();
                foreach (AssetDataAnnunciatorItemDetail item in records.Where(x => x.AnnunciatorCategory.Equals(status, StringComparison.OrdinalIgnoreCase) && nfpaValues.All(r => !r.Equals(x.AnnunciatorStatusTitle, StringComparison.OrdinalIgnoreCase))))
                {
                    item.LedColor = GenSetData.EmptyCircle;
                }
            }
            catch (WebApiProxyResponseException webException)
            {
                if (webException.StatusCode != System.Net.HttpStatusCode.Unauthorized)
                {
                    ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;
                }
                //Saving Exception Details into Db
                var exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "DMC1000DataViewModel:SetNfpa",
                    ExceptionMessage = "Exception occured during comparing annunciator values and setting color according to it",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(webException, DateTime.Now);
            }
            catch (Exception ex)
            {
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                //Saving Exception Details into Db
                var exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "DMC1000DataViewModel:SetNfpa",
                    ExceptionMessage = "Exception occured during comparing annunciator values and setting color according to it",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
            }
        }

        #region Command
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
                // The command can run only while IsBusy is false. ChangeCanExecute must be called
                // after each IsBusy change so the bound control updates.
                return refreshCommand ?? (refreshCommand = new Command(OnInvokeRefreshCommand, () => !IsBusy));
            }
        }

        /// <summary>
        /// Re-fetches from the service for this screen's type, passing no pushed data. IsBusy is
        /// cleared as soon as the load has been started, not when it finishes. The handlers hooked
        /// below also clear it on fault, cancel or pending states.
        /// </summary>
        private void OnInvokeRefreshCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            RefreshCommand.ChangeCanExecute();

            //We call the Assets api according to valuecase
            switch (DataTypeGlobal) {
                case SwitchDataType.AnnunciatorData:
                    TransferSwitchAnnunciator = new NotifyTaskCompletion<ObservableCollection<AssetDataAnnunciatorItemDetail>>(LoadAnnunciatorData(null));
                    // A handler is attached to each new wrapper, and the old wrapper is replaced,
                    // not detached.
                    TransferSwitchAnnunciator.PropertyChanged += ChangeIndicatorStatus;
                    break;
                case SwitchDataType.Source1:
                    SwitchLoadSourceData = new NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>>(this.SwitchLoadSourceDataFunc(DataTypeGlobal));
                    SwitchLoadSourceData.PropertyChanged += ChangeStatus;
                    break;
                case SwitchDataType.Source2:
                    SwitchLoadSourceData = new NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>>(this.SwitchLoadSourceDataFunc(DataTypeGlobal));
                    SwitchLoadSourceData.PropertyChanged += ChangeStatus;
                    break;
                case SwitchDataType.SystemData:
                    TransferSwitchSourceStatusItemDetailList = new NotifyTaskCompletion<ObservableCollection<AssetDataEngineItemDetail>>(TransferSwitchLoadData(AssetId, null));
                    TransferSwitchSourceStatusItemDetailList.PropertyChanged += ChangeSourceStatus;
                    break;
                case SwitchDataType.SourceStatus:
                    TransferSwitchSourceStatusItemDetailList = new NotifyTaskCompletion<ObservableCollection<AssetDataEngineItemDetail>>(LoadSourceStatusData(null));
                    TransferSwitchSourceStatusItemDetailList.PropertyChanged += ChangeSourceStatus;
                    break;
            }

            IsBusy = false;
            RefreshCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Clears IsBusy for every state except successful completion. Success is left to the
        /// clearing at the end of the command.
        /// </summary>
        private void ChangeSourceStatus(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var valueOperation = sender as NotifyTaskCompletion<ObservableCollection<AssetDataEngineItemDetail>>;
            if (valueOperation == null)
                return;
            if (valueOperation.IsCanceled || valueOperation.IsFaulted || valueOperation.IsNotCompleted)
            {
                IsBusy = false;
            }
        }

        private void ChangeStatus(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var valueOperation = sender as NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>>;
            if (valueOperation == null)
                return;
            if (valueOperation.IsCanceled || valueOperation.IsFaulted || valueOperation.IsNotCompleted)
            {
                IsBusy = false;
            }
        }

        private void ChangeIndicatorStatus(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var valueOperation = sender as NotifyTaskCompletion<ObservableCollection<AssetDataAnnunciatorItemDetail>>;
            if (valueOperation == null)
                return;
            if (valueOperation.IsCanceled || valueOperation.IsFaulted || valueOperation.IsNotCompleted)
            {
                IsBusy = false;
            }
        }
        #endregion

    }
}
