/*
 * Builds the engine readings page for one generator set as eight labelled rows: battery voltage,
 * average speed, coolant and oil temperature, oil pressure, fuel level, fuel rate and runtime.
 * LoadGeneratorSetEngineData reads telemetry from either a fetched asset detail or a SignalR push,
 * adds the imperial unit to each value, rounds it, builds a metric version through getMetricData
 * and returns one of the two lists based on the user's profile. RefreshCommand and the push
 * handler that OpenAsset attaches both wrap that load in a NotifyTaskCompletion and put it in
 * GeneratorSetEngineDataItemDetailList, which the view binds to. Failures set the error header,
 * text and visibility, and are logged to the local exception database and the analytics service.
 * IsBusy gates the refresh command, and isRefreshing drops pushes that arrive while a pushed load
 * is still running.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using Xamarin.Forms;
using LormeBex.Helper.Common;
using LormeBex.Helper.UnitConvertor;
using LormeBex.Helper.Enum;
using LormeBex.Model;
using LormeBex.Repository;
using Torlalor.PowerCommand.MobileClient.Models;
using LormeBex.Helper;
using DependencyInterface = LormeBex.Helper.DependencyInterface;
using ResourceData = LormeBex.Helper.ResourceData;


namespace LormeBex.Modules.GeneratorSetEngine
{
	/// <summary>
	/// Generator set engine view model.
	/// </summary>
	internal class GeneratorSetEngineViewModel : ViewModelBase
	{
		/// <summary>
		/// Starts as the connection error text. OnInvokeRefreshCommand compares ErrorHeader against
		/// this same resource to tell a connection error from a general one.
		/// </summary>
		private string _errorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
		private string _errorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
		/// <summary>
		/// Bound flag that shows the error banner. It is set on a failed load and cleared only when
		/// a refresh starts a new load.
		/// </summary>
		private bool _isErrorVisible;
		/// <summary>
		/// Wrapper around the running or finished load task. Replacing it is what updates the bound
		/// list, whether the trigger is a manual refresh or a telemetry push.
		/// </summary>
		private NotifyTaskCompletion<ObservableCollection<AssetDataEngineItemDetail>> _generatorSetEngineDataItemDetailList;
		private bool _isAssetsVisible;
		private string _updateTime;
		private Guid _assetId;
		/// <summary>
		/// Set by the telemetry push handler when a pushed load starts, and cleared on the main
		/// thread when that load ends.
		/// </summary>
		bool isRefreshing;

		/// <summary>
		/// Initializes a new instance of the <see
		/// cref="GeneratorSetEngineViewModel"/> class.
		/// </summary>
		/// <param name="AssetsId">Assets identifier.</param>
		public GeneratorSetEngineViewModel(Guid AssetsId)
		{
			// Resolves the platform's network service, which LoadGeneratorSetEngineData checks
			// before every load.
			DeviceNetwork = DependencyService.Get<DependencyInterface.INetwork>();
			AssetId = AssetsId;
			// Shows a localized loading message, in the user's chosen language, until the first
			// successful load replaces it with the update time.
			UpdateTime = ResourceData.AssetsData.ResourceManager.GetString("LoadingData", new CultureInfo(App.LanguagePreference));
		}

		/// <summary>
		/// Gets or sets the device network.
		/// </summary>
		/// <value>The device network.</value>
		public DependencyInterface.INetwork DeviceNetwork { get; set; }

		/// <summary>
		/// Gets or sets the error header.
		/// </summary>
		/// <value>The error header.</value>
		public string ErrorHeader
		{
			get
			{
				return _errorHeader;
			}
			set
			{
				// ViewModelBase.Set stores the value and raises PropertyChanged only when it
				// differs from the current one.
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
		/// Gets or sets a value indicating whether this instance is error visible.
		/// </summary>
		/// <value><c>true</c> if this instance is error visible; otherwise, <c>false</c>.</value>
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
		/// Gets or sets the Generator set engine data item detail list.
		/// </summary>
		/// <value>The Generator set engine data item detail list.</value>
		public NotifyTaskCompletion<ObservableCollection<AssetDataEngineItemDetail>> GeneratorSetEngineDataItemDetailList
		{
			get
			{
				return _generatorSetEngineDataItemDetailList;
			}
			set
			{
				// Assigning a new wrapper raises PropertyChanged, so the view rebinds to the new
				// task's result.
				Set(ref _generatorSetEngineDataItemDetailList, value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is assets visible.
		/// </summary>
		/// <value><c>true</c> if this instance is assets visible; otherwise, <c>false</c>.</value>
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

		/// <summary>
		/// Gets or sets the update time.
		/// </summary>
		/// <value>The update time.</value>
		public string UpdateTime
		{
			get
			{
				return _updateTime;
			}
			set
			{

				// Holds the localized "updated at" line that LoadGeneratorSetEngineData sets after
				// each load that builds its lists.
				Set(ref _updateTime, value);
			}
		}

		public Guid AssetId
		{
			get
			{
				return _assetId;
			}
			set
			{
				// Plain assignment with no change notification. The id is only read when a load
				// calls GetDetailAsync.
				_assetId = value;
			}
		}

		/// <summary>
		/// Loads the Genratorset engine data.
		/// </summary>
		/// <returns>The Genratorset engine data.</returns>
		public async Task<ObservableCollection<AssetDataEngineItemDetail>> LoadGeneratorSetEngineData(SignalRDataModel SignalRData = null)
		{
			// Built up in display order. The rounding loop below edits these items in place, so
			// this same list is also what the imperial path and the general-error path return.
			ObservableCollection<AssetDataEngineItemDetail> imperialRecords = new ObservableCollection<AssetDataEngineItemDetail>();
			try
			{
				// With no connection, the connection error is shown and null is returned before
				// any service call, so the bound wrapper's result is null.
				if (DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
				{
					ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
					ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
					IsErrorVisible = true;
					return null;
				}
				// Refreshes the auth token before the detail and profile calls that follow.
				await App.UpdateAuthTokenIfExpired();
				DeviceTelemetryModel assetTelemetry;

				AssetDetailModel assetDetailRecords = new AssetDetailModel();

				// Without pushed data, the asset detail is fetched and its last telemetry is used.
				// With pushed data, the push's telemetry is used directly and GetDetailAsync is
				// not called.
				if (SignalRData == null)
				{
					assetDetailRecords = await App.User.Assets.GetDetailAsync(AssetId);
					assetTelemetry = assetDetailRecords.LastTelemetry;
				}
				else
				{
					assetTelemetry = SignalRData.Telemetry;
				}

				// Placeholder rows are shown when there is no telemetry, when the push reports the
				// asset offline, or when the fetched status is Unknown or Offline. The eight rows
				// keep the same names and order as the filled branch, so later name lookups find
				// them either way.
				if (assetTelemetry == null || ((SignalRData != null && !SignalRData.IsOnline) || (SignalRData == null && (assetDetailRecords.Status == OperationalStatus.Unknown || assetDetailRecords.Status == OperationalStatus.Offline))))
				{
					imperialRecords.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromGenSetData("BatteryVoltage"), AssetsValue = ResourceData.GenSetData.EmptyString });
					imperialRecords.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromGenSetData("AverageEngineSpeed"), AssetsValue = ResourceData.GenSetData.EmptyString });
					imperialRecords.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromGenSetData("CoolantTemperature"), AssetsValue = ResourceData.GenSetData.EmptyString });
					imperialRecords.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromGenSetData("OilTemperature"), AssetsValue = ResourceData.GenSetData.EmptyString });
					imperialRecords.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromGenSetData("OilPressure"), AssetsValue = ResourceData.GenSetData.EmptyString });
					imperialRecords.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromGenSetData("FuelLevel"), AssetsValue = ResourceData.GenSetData.EmptyString });
					imperialRecords.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromGenSetData("FuelRate"), AssetsValue = ResourceData.GenSetData.EmptyString });
					imperialRecords.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromGenSetData("EngineRuntime"), AssetsValue = ResourceData.GenSetData.EmptyString });
				}
				else
				{
					// Each reading is found by property name, ignoring case, and the first match
					// is used. A present but empty value, or a missing property, both give the
					// EmptyString placeholder, so every one of the eight rows is always added.
					if (assetTelemetry.Properties.Where(x => x.Name.Equals(ResourceData.GenSetData.VoltageBattery, StringComparison.OrdinalIgnoreCase)).Any())
					{
						imperialRecords.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromGenSetData("BatteryVoltage"), AssetsValue = assetTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.GenSetData.VoltageBattery, StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? assetTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.GenSetData.VoltageBattery, StringComparison.OrdinalIgnoreCase)).Value + ResourceData.GenSetData.v : ResourceData.GenSetData.EmptyString });
					}
					else
					{
						imperialRecords.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromGenSetData("BatteryVoltage"), AssetsValue = ResourceData.GenSetData.EmptyString });
					}
					if (assetTelemetry.Properties.Where(x => x.Name.Equals(ResourceData.GenSetData.EngineSpeedAverage, StringComparison.OrdinalIgnoreCase)).Any())
					{
						imperialRecords.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromGenSetData("AverageEngineSpeed"), AssetsValue = assetTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.GenSetData.EngineSpeedAverage, StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? assetTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.GenSetData.EngineSpeedAverage, StringComparison.OrdinalIgnoreCase)).Value + ResourceData.GenSetData.rpm : ResourceData.GenSetData.EmptyString });
					}
					else
					{
						imperialRecords.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromGenSetData("AverageEngineSpeed"), AssetsValue = ResourceData.GenSetData.EmptyString });
					}

					if (assetTelemetry.Properties.Where(x => x.Name.Equals(ResourceData.GenSetData.TemperatureCoolant, StringComparison.OrdinalIgnoreCase)).Any())
					{
						// Temperatures get a space, a degree sign and the degF text. getMetricData
						// later strips exactly that suffix to recover the number.
						imperialRecords.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromGenSetData("CoolantTemperature"), AssetsValue = assetTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.GenSetData.TemperatureCoolant, StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? assetTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.GenSetData.TemperatureCoolant, StringComparison.OrdinalIgnoreCase)).Value + string.Format(" °{0}", ResourceData.GenSetData.degF) : ResourceData.GenSetData.EmptyString });
					}
					else
					{
						imperialRecords.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromGenSetData("CoolantTemperature"), AssetsValue = ResourceData.GenSetData.EmptyString });
					}
					if (assetTelemetry.Properties.Where(x => x.Name.Equals(ResourceData.GenSetData.TemperatureOil, StringComparison.OrdinalIgnoreCase)).Any())
					{
						imperialRecords.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromGenSetData("OilTemperature"), AssetsValue = assetTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.GenSetData.TemperatureOil, StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? assetTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.GenSetData.TemperatureOil, StringComparison.OrdinalIgnoreCase)).Value + string.Format(" °{0}", ResourceData.GenSetData.degF) : ResourceData.GenSetData.EmptyString });
					}
					else
					{
						imperialRecords.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromGenSetData("OilTemperature"), AssetsValue = ResourceData.GenSetData.EmptyString });
					}
					if (assetTelemetry.Properties.Where(x => x.Name.Equals(ResourceData.GenSetData.PressureOil, StringComparison.OrdinalIgnoreCase)).Any())
					{
						imperialRecords.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromGenSetData("OilPressure"), AssetsValue = assetTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.GenSetData.PressureOil, StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? assetTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.GenSetData.PressureOil, StringComparison.OrdinalIgnoreCase)).Value + ResourceData.GenSetData.psi : ResourceData.GenSetData.EmptyString });
					}
					else
					{
						imperialRecords.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromGenSetData("OilPressure"), AssetsValue = ResourceData.GenSetData.EmptyString });
					}
					// Fuel level gets only a percentage sign, and getMetricData does not convert
					// it, so it reads the same in both unit systems.
					if (assetTelemetry.Properties.Where(x => x.Name.Equals(ResourceData.GenSetData.FuelLevelKey, StringComparison.OrdinalIgnoreCase)).Any())
					{
						imperialRecords.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromGenSetData("FuelLevel"), AssetsValue = assetTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.GenSetData.FuelLevelKey, StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? assetTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.GenSetData.FuelLevelKey, StringComparison.OrdinalIgnoreCase)).Value + ResourceData.GenSetData.PercentageSymbol : ResourceData.GenSetData.EmptyString });
					}
					else
					{

						imperialRecords.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromGenSetData("FuelLevel"), AssetsValue = ResourceData.GenSetData.EmptyString });
					}
					if (assetTelemetry.Properties.Where(x => x.Name.Equals(ResourceData.GenSetData.RateFuel, StringComparison.OrdinalIgnoreCase)).Any())
					{
						imperialRecords.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromGenSetData("FuelRate"), AssetsValue = assetTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.GenSetData.RateFuel, StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? assetTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.GenSetData.RateFuel, StringComparison.OrdinalIgnoreCase)).Value + ResourceData.GenSetData.Galhr : ResourceData.GenSetData.EmptyString });
					}
					else
					{
						imperialRecords.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromGenSetData("FuelRate"), AssetsValue = ResourceData.GenSetData.EmptyString });
					}
					if (assetTelemetry.Properties.Where(x => x.Name.Equals(ResourceData.GenSetData.RuntimeEngine, StringComparison.OrdinalIgnoreCase)).Any())
					{
						imperialRecords.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromGenSetData("EngineRuntime"), AssetsValue = assetTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.GenSetData.RuntimeEngine, StringComparison.OrdinalIgnoreCase)).Value.ToString() != string.Empty ? assetTelemetry.Properties.FirstOrDefault(s => s.Name.Equals(ResourceData.GenSetData.RuntimeEngine, StringComparison.OrdinalIgnoreCase)).Value + ResourceData.GenSetData.Hours : ResourceData.GenSetData.EmptyString });
					}
					else
					{
						imperialRecords.Add(new AssetDataEngineItemDetail { AssetsName = GetResourceData.GetResourceValueFromGenSetData("EngineRuntime"), AssetsValue = ResourceData.GenSetData.EmptyString });
					}
				}

				// Setup other units

				ObservableCollection<AssetDataEngineItemDetail> metricRecords = new ObservableCollection<AssetDataEngineItemDetail>();
				// Collects the items that getMetricData converts in place into the metric list.
				// The imperial list keeps its own items.
				ObservableCollection<AssetDataEngineItemDetail> Convertedrecords = new ObservableCollection<AssetDataEngineItemDetail>();
				foreach (AssetDataEngineItemDetail record in imperialRecords)
				{
					// Rows are matched by their localized name, not by position. The value text is
					// split on spaces: the first part is parsed with the invariant culture and
					// rounded, and the last part is put back as the unit. For example, "1799.6
					// rpm" becomes "1800 rpm". Math.Round uses banker's rounding, so a midpoint
					// value goes to the even neighbour.
					if (record.AssetsName.Equals(GetResourceData.GetResourceValueFromGenSetData("AverageEngineSpeed"), StringComparison.OrdinalIgnoreCase) || record.AssetsName.Equals(GetResourceData.GetResourceValueFromGenSetData("BatteryVoltage"), StringComparison.OrdinalIgnoreCase))
					{
						// Speed and battery voltage are rounded to whole numbers before the metric
						// item is made from the record, so both lists show the rounded value.
						record.AssetsValue = record.AssetsValue.Equals(ResourceData.GenSetData.EmptyString) ? ResourceData.GenSetData.EmptyString : (Math.Round(Convert.ToDouble(record.AssetsValue.ToString().Split(' ').First(), CultureInfo.InvariantCulture), 0)).ToString() + " " + record.AssetsValue.ToString().Split(' ').Last();
						Convertedrecords.Add(new AssetDataEngineItemDetail(record));
					}
					else if (record.AssetsName.Equals(GetResourceData.GetResourceValueFromGenSetData("EngineRuntime"), StringComparison.OrdinalIgnoreCase))
					{
						// Runtime keeps one decimal, for example "1234.56 h" becomes "1234.6 h",
						// and the metric item is made from the rounded record.
						record.AssetsValue = record.AssetsValue.Equals(ResourceData.GenSetData.EmptyString) ? ResourceData.GenSetData.EmptyString : (Math.Round(Convert.ToDouble(record.AssetsValue.ToString().Split(' ').First(), CultureInfo.InvariantCulture), 1)).ToString() + " " + record.AssetsValue.ToString().Split(' ').Last();
						Convertedrecords.Add(new AssetDataEngineItemDetail(record));
					}
					else
					{
						// For the remaining rows (both temperatures, oil pressure, fuel level and
						// fuel rate), the metric item is made from the record before rounding.
						// getMetricData therefore converts the unrounded imperial value, and only
						// the imperial list shows the one-decimal form, for example "180.27 °…"
						// becoming "180.3 °…".
						Convertedrecords.Add(new AssetDataEngineItemDetail(record));
						record.AssetsValue = record.AssetsValue.Equals(ResourceData.GenSetData.EmptyString) ? ResourceData.GenSetData.EmptyString : (Math.Round(Convert.ToDouble(record.AssetsValue.ToString().Split(' ').First(), CultureInfo.InvariantCulture), 1)).ToString() + " " + record.AssetsValue.ToString().Split(' ').Last();
					}
				}
				// If getMetricData hits a WebApiProxyResponseException it returns null, and a
				// metric user then gets null from this method.
				metricRecords = getMetricData(Convertedrecords);
				// Appends the current local time in 12-hour form to the localized prefix. For
				// example, 14:05:09 gives "02:05:09 PM" under an English culture.
				UpdateTime = string.Format(ResourceData.AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);

				//check unit preferences and return the unit conversion accordingly
				ProfileInfoModel unitPreferences = await App.User.Profile.GetProfileAsync();
				// UseMetric is nullable. Only an explicit true picks the metric list, and a null
				// preference falls back to imperial.
				if ((unitPreferences.UseMetric.HasValue) && unitPreferences.UseMetric.Value)
				{
					return metricRecords;
				}

				else
				{
					return imperialRecords;
				}
			}
			catch (WebApiProxyResponseException ex)
			{
				// An Unauthorized response is only logged, with no error banner. Every other
				// status shows the general error. Both cases return null.
				if (ex.StatusCode != System.Net.HttpStatusCode.Unauthorized)
				{
					ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
					ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
					IsErrorVisible = true;
				}
				ExceptionModel ex1 = new ExceptionModel();
				ex1.ExceptionOrigin = "GeneratorSetEngineViewModel:LoadGeneratorSetEngineData";
				ex1.ExceptionMessage = "Exception occured while fetching Enginge data from web services";
				ex1.TimeStamp = DateTime.Now;
				App.ExceptionHandlerDatabase.Save(ex1);
				App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
				return null;
			}
			catch (Exception ex)
			{
				// For any other exception the general error is shown and logged, and control falls
				// through to the return below.
				ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
				ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
				IsErrorVisible = true;
				ExceptionModel ex1 = new ExceptionModel();
				ex1.ExceptionOrigin = "GeneratorSetEngineViewModel:LoadGeneratorSetEngineData";
				ex1.ExceptionMessage = "Exception occured while fetching Enginge data from web services";
				ex1.TimeStamp = DateTime.Now;
				App.ExceptionHandlerDatabase.Save(ex1);
				App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
			}
			// Reached only through the general catch, because every path in the try and the first
			// catch returns. The list holds whatever rows were added, and possibly rounded, before
			// the failure.
			return imperialRecords;
		}

		/// <summary>
		/// Keeps a single app-wide telemetry observer. Each call disposes the previous one and
		/// subscribes a fresh one for this asset. The method returns null in every path, so the
		/// subscription is reachable only through App.SignalRUpdate.
		/// </summary>
		public async Task<Microsoft.AspNet.SignalR.Client.Hubs.Subscription> OpenAsset(Guid assetId)
		{
			try
			{
				if (App.SignalRUpdate != null)
				{
					App.SignalRUpdate.Dispose();
				}
				// The await comes after the old observer is disposed, so no earlier observer is
				// still live while the new one opens.
				App.SignalRUpdate = await App.User.OpenAssetTelemetryObserver(assetId);
				App.SignalRUpdate.OnUpdateTelemetry += (sender, e) =>
				{
					// Skips a push that arrives while the flag is set. The flag is cleared on the
					// UI thread once the load ends.
					if (!isRefreshing)
					{
						isRefreshing = true;
						SignalRDataModel signalRData = new SignalRDataModel()
						{
							Telemetry = e.Telemetry,
							IsOnline = e.IsOnline,
							IsSignalRData = true
						};

						// Passing the pushed telemetry makes the load skip GetDetailAsync and use
						// the push's online flag to decide between placeholders and values.
						var temp = new NotifyTaskCompletion<ObservableCollection<AssetDataEngineItemDetail>>(LoadGeneratorSetEngineData(signalRData));
						// The continuation may run off the UI thread. The bound property and the
						// flag are therefore both updated inside BeginInvokeOnMainThread.
						temp.Task.ContinueWith(t =>
						{
							Device.BeginInvokeOnMainThread(() =>
							{
								// A continuation without options runs only after the task has
								// finished, so IsCompleted holds here whether the load succeeded
								// or not, and the wrapper is always assigned before the flag is
								// cleared.
								if (t.IsCompleted)
								{
									GeneratorSetEngineDataItemDetailList = temp;
								}
								isRefreshing = false;
							});
						});
					}
				};
			}
			catch (Exception ex)
			{
				// A failure while opening the observer is sent to analytics only. No error banner
				// is shown and no local exception record is saved.
				App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
			}
			return null;
		}

		/// <summary>
		/// Gets the metric data.
		/// </summary>
		/// <returns>The metric data.</returns>
		/// <param name="Convertedrecords">Converted records.</param>
		private ObservableCollection<AssetDataEngineItemDetail> getMetricData(ObservableCollection<AssetDataEngineItemDetail> Convertedrecords)
		{
			// Supplies the temperature, volume and pressure conversions used below.
			UnitsConverter unitConvertervm = new UnitsConverter();
			try
			{
				// A null input gives null. Otherwise the same collection is returned, with its
				// items converted in place.
				if (Convertedrecords == null)
				{
					return null;
				}
				string oilTemperature = GetResourceData.GetResourceValueFromGenSetData("OilTemperature");
				AssetDataEngineItemDetail oilTempResult = Convertedrecords.FirstOrDefault(x => x.AssetsName.Equals(GetResourceData.GetResourceValueFromGenSetData("OilTemperature"), StringComparison.OrdinalIgnoreCase));
				if (oilTempResult != null)
				{
					string value = oilTempResult.AssetsValue.ToString();
					// Replacing with null removes every occurrence of the degree suffix, leaving
					// only the number text, which is then given to DegreeFToDegreeC.
					value = value.Replace(" °" + ResourceData.GenSetData.degF, null);
					// A placeholder value is left on the item unchanged. Only a real number is
					// converted and given the degC suffix.
					if (value == string.Empty || value == ResourceData.GenSetData.EmptyString)
					{
						value = ResourceData.GenSetData.EmptyString;
					}
					else
					{
						string degreeString = string.Format(" °{0}", ResourceData.GenSetData.degC);
						value = unitConvertervm.DegreeFToDegreeC(value) + degreeString;
						oilTempResult.AssetsValue = value;
					}
				}

				AssetDataEngineItemDetail CoolantTempResult = Convertedrecords.FirstOrDefault(x => x.AssetsName.Equals(GetResourceData.GetResourceValueFromGenSetData("CoolantTemperature"), StringComparison.OrdinalIgnoreCase));
				if (CoolantTempResult != null)
				{
					string value = CoolantTempResult.AssetsValue.ToString();
					value = value.Replace(" °" + ResourceData.GenSetData.degF, null);
					if (value == string.Empty || value == ResourceData.GenSetData.EmptyString)
					{
						value = ResourceData.GenSetData.EmptyString;
					}
					else
					{
						string degreeString = string.Format(" °{0}", ResourceData.GenSetData.degC);
						value = unitConvertervm.DegreeFToDegreeC(value) + degreeString;
						CoolantTempResult.AssetsValue = value;
					}

				}

				AssetDataEngineItemDetail FuelRateResult = Convertedrecords.FirstOrDefault(x => x.AssetsName.Equals(GetResourceData.GetResourceValueFromGenSetData("FuelRate"), StringComparison.OrdinalIgnoreCase));
				if (FuelRateResult != null)
				{
					string value = FuelRateResult.AssetsValue.ToString();
					// The fuel rate unit text is stripped before parsing. The converted number is
					// written with Convert.ToString, which formats in the current culture, and
					// then the Lhr suffix is added.
					value = value.Replace(ResourceData.GenSetData.Galhr, null);
					if (value == string.Empty || value == ResourceData.GenSetData.EmptyString)
					{
						value = ResourceData.GenSetData.EmptyString;
					}

					else
					{
						// Parses with the invariant culture, as the rounding step does.
						value = Convert.ToString(unitConvertervm.GalonToLiter(Convert.ToDouble(value, CultureInfo.InvariantCulture))) + ResourceData.GenSetData.Lhr;
						FuelRateResult.AssetsValue = value;
					}
				}

				AssetDataEngineItemDetail OilPressureResult = Convertedrecords.FirstOrDefault(x => x.AssetsName.Equals(GetResourceData.GetResourceValueFromGenSetData("OilPressure"), StringComparison.OrdinalIgnoreCase));
				if (OilPressureResult != null)
				{
					string value = OilPressureResult.AssetsValue.ToString();
					value = value.Replace(ResourceData.GenSetData.psi, null);
					if (value == string.Empty || value == ResourceData.GenSetData.EmptyString)
					{
						value = ResourceData.GenSetData.EmptyString;
					}

					else
					{
						// Same pattern as fuel rate: strip psi, parse with the invariant culture,
						// convert, then append kPa.
						value = Convert.ToString(unitConvertervm.PsiToKpa(Convert.ToDouble(value, CultureInfo.InvariantCulture))) + ResourceData.GenSetData.kPa;
						OilPressureResult.AssetsValue = value;
					}
				}


			}

			catch (WebApiProxyResponseException ex)
			{
				// Same error handling as in LoadGeneratorSetEngineData. Returning null here makes
				// the metric list null for the caller.
				if (ex.StatusCode != System.Net.HttpStatusCode.Unauthorized)
				{
					ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
					ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
					IsErrorVisible = true;
				}
				ExceptionModel ex1 = new ExceptionModel();
				ex1.ExceptionOrigin = "GeneratorSetEngineViewModel:getMetricData";
				ex1.ExceptionMessage = "Exception occured while converting Imperial to metric";
				ex1.TimeStamp = DateTime.Now;
				App.ExceptionHandlerDatabase.Save(ex1);
				App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
				return null;
			}
			catch (Exception ex)
			{
				// Any other failure is logged only and falls through, so the list is returned with
				// the items converted before the failure and the rest still in imperial form.
				ExceptionModel ex1 = new ExceptionModel();
				ex1.ExceptionOrigin = "GeneratorSetEngineViewModel:getMetricData";
				ex1.ExceptionMessage = "Exception occured while converting Imperial to metric";
				ex1.TimeStamp = DateTime.Now;
				App.ExceptionHandlerDatabase.Save(ex1);
				App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
			}

			return Convertedrecords;
		}

		/// <summary>
		/// The is busy.
		/// </summary>
		private bool _isBusy;

		/// <summary>
		/// Gets or sets a value indicating whether this
		/// <see cref="LormeBex.Modules.GeneratorSetEngine.GeneratorSetEngineViewModel"/> is busy.
		/// </summary>
		/// <value><c>true</c> if is busy; otherwise, <c>false</c>.</value>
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
		/// The refresh command.
		/// </summary>
		private Command refreshCommand;

		/// <summary>
		/// Gets the refresh command.
		/// </summary>
		/// <value>The refresh command.</value>
		public Command RefreshCommand
		{
			get
			{
				// Created once on first access. Its can-execute check reads IsBusy, and the view
				// re-evaluates it only when ChangeCanExecute is called.
				return refreshCommand ?? (refreshCommand = new Command(OnInvokeRefreshCommand, () => !IsBusy));
			}
		}

		/// <summary>
		/// Ons the invoke refresh command.
		/// </summary>
		public void OnInvokeRefreshCommand()
		{
			// Guards against a second invocation while the first is still in its synchronous part.
			if (IsBusy)
			{
				return;
			}
			IsBusy = true;

			RefreshCommand.ChangeCanExecute();
			// While the connection error is showing, refresh does nothing. Any other state,
			// including a showing general error, hides the error and starts a new load.
			if (!(ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")) && IsErrorVisible))
			{
				IsErrorVisible = false;
				// The load task starts here and is not awaited, so this method returns while the
				// data is still loading.
				GeneratorSetEngineDataItemDetailList = new NotifyTaskCompletion<ObservableCollection<AssetDataEngineItemDetail>>(
					LoadGeneratorSetEngineData());

				// Lets ChangeIndicatorStatus clear IsBusy when the wrapper reports a state change.
				GeneratorSetEngineDataItemDetailList.PropertyChanged += ChangeIndicatorStatus;
			}
			// IsBusy is cleared as soon as the load has been started, not when it finishes, so the
			// command becomes executable again at once.
			IsBusy = false;
			RefreshCommand.ChangeCanExecute();
		}

		/// <summary>
		/// Changes the indicator status.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
		void ChangeIndicatorStatus(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only the load wrapper is handled here. Any other sender is ignored.
			var propertyChangedObject = sender as NotifyTaskCompletion<ObservableCollection<AssetDataEngineItemDetail>>;

			if (propertyChangedObject == null)
			{
				return;
			}

			// Runs on each property change of the wrapper. It clears IsBusy when the task is
			// cancelled, faulted or still running, and does nothing after a successful completion.
			if (propertyChangedObject.IsCanceled || propertyChangedObject.IsFaulted || propertyChangedObject.IsNotCompleted)
			{
				IsBusy = false;
			}
		}
	}
}
