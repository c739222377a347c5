/*
 * Backs the generator set screens. The constructor takes a page identifier and loads only what
 * that page shows: header status, event counts, nameplate location or maintenance figures, all
 * fetched from the asset web API and written into bindable properties raised through MvvmLight's
 * Set. GetHeaderGenset is the hub. It fetches the asset detail and command list, stores the detail
 * in gensetDetail, hands off to SetArrowGensetIcons or SetGensetIcons by asset type, and ends with
 * SetCommandButtons, which decides which command buttons are enabled. Live telemetry opened by
 * OpenAsset re-enters GetHeaderGenset on the main thread. Start/stop, standby and exercise actions
 * send commands, guarded by IsClicked, the static isBackendStandByUpdate flag and the cached
 * isArrowExerciseAllEnableStatusOk.
 */
using Torlalor.PowerCommand.MobileClient;
using Torlalor.PowerCommand.MobileClient.Clients;
using Torlalor.PowerCommand.MobileClient.Models;
using LormeBex.CustomControl;
using LormeBex.Helper.Common;
using LormeBex.Helper.DependencyInterface;
using LormeBex.Helper.Enum;
using LormeBex.Helper.ResourceData;
using LormeBex.Model;
using LormeBex.Repository;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.AspNet.SignalR.Client.Hubs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LormeBex.ViewModel
{
    /// <summary>
    /// Each instance serves one asset on one page. Several members are filled only by the loader
    /// for that page, so members meant for another page, such as the event-count header templates,
    /// stay null.
    /// </summary>
    public class GenSetDataViewModel : ViewModelBase
    {
        /// <summary>
        /// Set once in the constructor from AssetType.Arrow. It selects the Arrow icons, button
        /// texts, command sources and analytics tags throughout, and it also forces the exercise
        /// scheduler tab in canScheduleExercise.
        /// </summary>
        private bool IsArrowGenSet = false;
        private bool isPs0600 = false;

        /// <summary>
        /// True only for AssetType.PS0600. It is passed to SetGensetIcons and TransferSwitchCommon,
        /// while SetControlIcon itself branches on AssetTypeGlobal, which comes from the same
        /// constructor argument.
        /// </summary>
        public bool IsPS0600
        {
            get { return isPs0600; }
            set { Set(ref isPs0600, value); }
        }

        private AssetType assetTypeGlobal;

        public AssetType AssetTypeGlobal
        {
            get { return assetTypeGlobal; }
            set { Set(ref assetTypeGlobal, value); }
        }

        /// <summary>
        /// Fixed by the constructor. OpenAsset subscribes to live telemetry only when it is
        /// GeneratorSet, and OnInvokeHeaderRefreshCommand uses it to choose which loader to rerun.
        /// </summary>
        private PageIdentifier CurrentPage;

        /// <summary>
        /// Resolved through DependencyService in the constructor. Every API loader checks
        /// InternetConnectionStatus first and, when it reports NotReachable, shows the connection
        /// banner instead of calling the API.
        /// </summary>
        public INetwork DeviceNetwork { get; set; }
        public IDialogService Service { get; set; }

        #region GenSetDataView Properties
        /// <summary>
        /// Starts as the connection header text while IsErrorVisible starts false. The two refresh
        /// handlers skip their reload only when this text is the connection header and the banner
        /// is visible at the same time, so this initial state does not block them.
        /// </summary>
        private string _errorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");

        public string ErrorHeader
        {
            get { return _errorHeader; }
            set { Set(ref _errorHeader, value); }
        }

        private string _errorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");

        public string ErrorText
        {
            get { return _errorText; }
            set { Set(ref _errorText, value); }
        }

        /// <summary>
        /// Shared by every loader: any failure sets ErrorHeader and ErrorText and then raises this
        /// flag. The refresh handlers hide it again before reloading.
        /// </summary>
        private bool _isErrorVisible;

        public bool IsErrorVisible
        {
            get { return _isErrorVisible; }
            set { Set(ref _isErrorVisible, value); }
        }

        /// <summary>
        /// Filled from the MessagingCenter message subscribed in the constructor. StartStopClicked
        /// needs it to show the not-in-auto confirmation, and skips that prompt while it is still
        /// null.
        /// </summary>
        public Page ViewPage { get; set; }
        /// <summary>
        /// Gate for StartStopClicked. It stays false until SetGenSetView finishes its setup, is
        /// cleared while a start/stop request is being prepared so that repeated taps return early,
        /// and is set back to true when that request ends.
        /// </summary>
        public bool IsClicked { get; set; }
        /// <summary>
        /// Last counts computed by GetNotificationCount for acknowledged and unacknowledged events
        /// of the past 30 days.
        /// </summary>
        public int AckCount { get; set; }
        public int NewCount { get; set; }

        private bool _isStartStopEnable;

        /// <summary>
        /// Enable state of the non-Arrow start/stop button. SetAllCommandButtons clears it, and
        /// SetCommandButtons sets it from the matching command's IsEnabled.
        /// </summary>
        public bool IsStartStopEnable
        {
            get { return _isStartStopEnable; }
            set { Set(ref _isStartStopEnable, value); }
        }

        /// <summary>
        /// Starts as the Exercise_Now text. OnInvokeArrowExerciseSchedule compares against that
        /// same resource text to choose between opening the start dialog and sending StopExercise,
        /// so both must read the same resource.
        /// </summary>
        private string _arrowExerciseText = Helper.Common.GetResourceData.GetResourceValueFromAppData("Exercise_Now");

        private bool _isArrowStartStopEnable;

        /// <summary>
        /// Enable state of the Arrow start/stop button. GetHeaderGenset computes it from telemetry,
        /// and SetCommandButtons then recomputes it with the command list.
        /// </summary>
        public bool IsArrowStartStopEnable
        {
            get { return _isArrowStartStopEnable; }
            set { Set(ref _isArrowStartStopEnable, value); }
        }

        /// <summary>
        /// Doubles as a marker: a non-null value means the loading alert for a standby change is
        /// already on screen. SetStandByAsync dismisses it and sets it back to null in its finally
        /// block, so the next toggle shows the alert again.
        /// </summary>
        private IDialogService dialogService;

        private bool _isStandByEnabled;

        /// <summary>
        /// Whether the standby switch can be touched. SetArrowGensetIcons sets it, and it is forced
        /// to false whenever the unit is offline, unknown or has no telemetry.
        /// </summary>
        public bool IsStandByEnabled
        {
            get { return _isStandByEnabled; }
            set { Set(ref _isStandByEnabled, value); }
        }

        /// <summary>
        /// Stays false until the first WebApiProxyResponseException in SetStandByAsync. Until then
        /// an Unauthorized response there is only recorded, and later ones show the unauthorized
        /// banner.
        /// </summary>
        private bool IsNotFirst;

        /// <summary>
        /// Static, so one value is shared by all instances. While it is true, the IsStandBy setter
        /// updates only the label and colour and does not call SetStandBy. SetArrowGensetIcons
        /// raises it around its own IsStandBy assignments so that values read from telemetry are
        /// not sent back to the unit.
        /// </summary>
        private static bool isBackendStandByUpdate;
        private bool _isStandBy;

        /// <summary>
        /// Bound to the standby switch. The setter reads gensetDetail.Status, so GetHeaderGenset
        /// must already have stored the asset detail. For an asset that is neither Offline nor
        /// Unknown it shows the Enabled text in green or the Disabled text in red.
        /// </summary>
        public bool IsStandBy
        {
            get
            {
                return _isStandBy;
            }
            set
            {
                Set(ref _isStandBy, value);
                if (gensetDetail.Status != OperationalStatus.Offline && gensetDetail.Status != OperationalStatus.Unknown)
                {
                    SwitchStateText = value ? Helper.Common.GetResourceData.GetResourceValueFromAppData("Enabled") : Helper.Common.GetResourceData.GetResourceValueFromAppData("Disabled");
                    SwitchStatusTextColor = value ? Color.Green : Color.Red;
                    // A change made while the flag is false, as from the switch, shows a loading
                    // alert with the value 3000 if none is open yet. It then starts the standby
                    // command through SetStandBy without waiting for it.
                    if (!isBackendStandByUpdate)
                    {
                        if (dialogService == null)
                        {
                            dialogService = DependencyService.Get<IDialogService>();
                            dialogService.Alert(AssetsData.ResourceManager.GetString("LoadingData", new System.Globalization.CultureInfo(App.LanguagePreference)), 3000);
                        }

                        SetStandBy(value);
                    }
                }
                else
                {
                    // For an offline or unknown asset only the text changes to NA;
                    // SwitchStatusTextColor keeps whatever colour it had, and no command is sent.
                    SwitchStateText = Helper.Common.GetResourceData.GetResourceValueFromAppData("NA");
                }
            }
        }

        private Color _switchStatusTextColor;

        public Color SwitchStatusTextColor
        {
            get { return _switchStatusTextColor; }
            set { Set(ref _switchStatusTextColor, value); }
        }

        private string _switchStateText;

        public string SwitchStateText
        {
            get { return _switchStateText; }
            set { Set(ref _switchStateText, value); }
        }

        private bool IsStartTextVisible;

        private bool _isFaultEnable;

        /// <summary>
        /// Enable state of the fault command button for non-Arrow assets. It is cleared with the
        /// other buttons and set from the first command whose name contains "fault".
        /// </summary>
        public bool IsFaultEnable
        {
            get { return _isFaultEnable; }
            set { Set(ref _isFaultEnable, value); }
        }

        private AssetKind _assetKind;

        /// <summary>
        /// Plain property with no change notification. It is copied from the asset details in the
        /// constructor and passed on to PasscodePopup.
        /// </summary>
        public AssetKind AssetKind
        {
            get { return _assetKind; }
            set { _assetKind = value; }
        }

        private ObservableCollection<HeaderTemplate> _headerTemplate;

        /// <summary>
        /// Holds the two event tabs, New then Acknowledged, built by SetGenSetEventsView.
        /// </summary>
        public ObservableCollection<HeaderTemplate> HeaderTemplateData
        {
            get
            { return _headerTemplate; }

            set
            { Set(ref _headerTemplate, value); }
        }

        private Guid _assetId;

        /// <summary>
        /// Identifies the asset for every API call and command sent from here. It is set only in
        /// the constructor and raises no change notification.
        /// </summary>
        public Guid AssetId
        {
            get { return _assetId; }
            set { _assetId = value; }
        }

        private Guid _siteID;

        /// <summary>
        /// Copied from the asset details in the constructor; no member here reads it back.
        /// </summary>
        public Guid SiteID
        {
            get { return _siteID; }
            set { _siteID = value; }
        }

        private string _description;

        public string Description
        {
            get { return _description; }
            set { Set(ref _description, value); }
        }

        private string _serialNo;

        public string SerialNo
        {
            get { return _serialNo; }
            set { Set(ref _serialNo, value); }
        }

        private string _control;

        public string Control
        {
            get { return _control; }
            set { Set(ref _control, value); }
        }

        private string _lastServiceDate;

        public string LastServiceDate
        {
            get { return _lastServiceDate; }
            set { Set(ref _lastServiceDate, value); }
        }

        private string _engineRunTime;

        public string EngineRunTime
        {
            get { return _engineRunTime; }
            set { Set(ref _engineRunTime, value); }
        }

        private string _location;

        public string Location
        {
            get { return _location; }
            set { Set(ref _location, value); }
        }

        private string _model;

        public string Model
        {
            get { return _model; }
            set { Set(ref _model, value); }
        }

        private GenSetDataItemHeader _genSetAlternatorData;

        public GenSetDataItemHeader GenSetAlternatorData
        {
            get
            { return _genSetAlternatorData; }

            set
            { Set(ref _genSetAlternatorData, value); }
        }

        private GenSetDataItemHeader _genSetEngineData;

        public GenSetDataItemHeader GenSetEngineData
        {
            get
            { return _genSetEngineData; }

            set
            { Set(ref _genSetEngineData, value); }
        }

        private GenSetDataItemHeader _genSetAnnunciatorData;

        public GenSetDataItemHeader GenSetAnnunciatorData
        {
            get
            { return _genSetAnnunciatorData; }

            set
            { Set(ref _genSetAnnunciatorData, value); }
        }

        private bool _isGenSetDataVisible;

        public bool IsGenSetDataVisible
        {
            get { return _isGenSetDataVisible; }

            set { Set(ref _isGenSetDataVisible, value); }
        }

        private bool _isNotificationVisible;

        public bool IsNotificationVisible
        {
            get { return _isNotificationVisible; }

            set { Set(ref _isNotificationVisible, value); }
        }

        private bool _isNamePlateVisible;

        public bool IsNamePlateVisible
        {
            get { return _isNamePlateVisible; }

            set { Set(ref _isNamePlateVisible, value); }
        }

        /// <summary>
        /// Tab descriptors built in SetGenSetView. Their HeaderTag values ("Events", "Data",
        /// "Nameplate", "ExerciseScheduler") identify each tab in SegmentHeaderTemplateData.
        /// </summary>
        public HeaderTemplate NewEventHeaderTemplate { get; set; }
        public HeaderTemplate NewDataHeaderTemplate { get; set; }

        /// <summary>
        /// The event-count tabs. Only SetGenSetEventsView creates them, so both count-refresh
        /// methods depend on that view having been set up on this instance.
        /// </summary>
        public HeaderTemplate newNotificationHeaderTemplate { get; set; }
        public HeaderTemplate acknowledgedHeaderTemplate { get; set; }

        public HeaderTemplate NewNameplateHeaderTemplate { get; set; }

        public HeaderTemplate NewExcerciseSchedulerHeaderTemplate { get; set; }

        private string _updateCountTime;

        /// <summary>
        /// Shows the loading text until a count, nameplate or maintenance load completes, then the
        /// localized "Updated at" prefix followed by a 12-hour time.
        /// </summary>
        public string UpdateCountTime
        {
            get { return _updateCountTime; }

            set { Set(ref _updateCountTime, value); }
        }

        private string _updateTime;

        /// <summary>
        /// Same role as UpdateCountTime but for the header. It is stamped only by
        /// SetCommandButtons, after the command states are decided.
        /// </summary>
        public string UpdateTime
        {
            get { return _updateTime; }

            set { Set(ref _updateTime, value); }
        }

        private string _assetName;

        public string AssetName
        {
            get { return _assetName; }
            set { Set(ref _assetName, value); }
        }

        private string _siteName;

        public string SiteName
        {
            get { return _siteName; }
            set { Set(ref _siteName, value); }
        }

        private string _gensetType;

        public string GensetType
        {
            get { return _gensetType; }
            set { Set(ref _gensetType, value); }
        }

        private string _controlStateIcon;

        /// <summary>
        /// Image name for the control-state indicator. It comes from SetControlIcon,
        /// SetArrowGensetIcons or the Offline/Unknown overrides in SetGensetIcons, whichever runs
        /// last.
        /// </summary>
        public string ControlStateIcon
        {
            get { return _controlStateIcon; }
            set { Set(ref _controlStateIcon, value); }
        }

        private bool _sourceIconVisiblity;

        /// <summary>
        /// Set by the constructor to IsArrowGenSet, so it is true exactly for Arrow assets.
        /// </summary>
        public bool SourceIconVisiblity
        {
            get { return _sourceIconVisiblity; }
            set { Set(ref _sourceIconVisiblity, value); }
        }

        public string ArrowExerciseText
        {
            get { return _arrowExerciseText; }
            set { Set(ref _arrowExerciseText, value); }
        }

        /// <summary>
        /// Cached by SetArrowExerciseButton: every condition for the exercise button except the
        /// standby state. SetStandByAsync combines it with the standby value it just sent, so the
        /// button follows the switch without another fetch.
        /// </summary>
        private bool isArrowExerciseAllEnableStatusOk;

        private bool _isArrowExcerciseBtnEnabled;

        public bool IsArrowExcerciseBtnEnabled
        {
            get { return _isArrowExcerciseBtnEnabled; }
            set { Set(ref _isArrowExcerciseBtnEnabled, value); }
        }

        private bool _isArrowExcerciseScheduleEnabled;

        /// <summary>
        /// Enabled only when the command list offers an enabled "setexerciseschedule". It does not
        /// depend on the asset's status.
        /// </summary>
        public bool IsArrowExcerciseScheduleEnabled
        {
            get { return _isArrowExcerciseScheduleEnabled; }
            set { Set(ref _isArrowExcerciseScheduleEnabled, value); }
        }

        /// <summary>
        /// The inverse of SourceIconVisiblity, so the normal start buttons apply to non-Arrow
        /// assets. It has no backing field and raises no change notification of its own.
        /// </summary>
        public bool NormalStartButtonsVisiblity
        {
            get { return !_sourceIconVisiblity; }
        }

        private string _generatorIcon;

        public string GeneratorIcon
        {
            get { return _generatorIcon; }
            set { Set(ref _generatorIcon, value); }
        }

        private string _genSetbuttonText;

        public string GenSetButtonText
        {
            get { return _genSetbuttonText; }
            set { Set(ref _genSetbuttonText, value); }
        }

        private string _arrowGenSetbuttonText;

        public string ArrowGenSetButtonText
        {
            get { return _arrowGenSetbuttonText; }
            set { Set(ref _arrowGenSetbuttonText, value); }

        }

        private string _controlState;

        public string ControlState
        {
            get { return _controlState; }
            set { Set(ref _controlState, value); }
        }

        private string _assetIconState;

        /// <summary>
        /// For Arrow assets this holds the gensetstatus text. For PS0600 it holds the generator
        /// control-state text, while ControlState shows the transfer switch state.
        /// </summary>
        public string AssetIconState
        {
            get { return _assetIconState; }
            set { Set(ref _assetIconState, value); }
        }

        private string _genSetStatus;

        /// <summary>
        /// Non-Arrow assets get this text from the operational status in GetHeaderGenset. Arrow
        /// assets get it from faulttype telemetry in SetArrowGensetIcons, and Offline/Unknown
        /// overrides replace it in both cases.
        /// </summary>
        public string GenSetStatus
        {
            get { return _genSetStatus; }
            set { Set(ref _genSetStatus, value); }
        }

        private string _genSetStatusIcon;

        public string GenSetStatusIcon
        {
            get { return _genSetStatusIcon; }
            set { Set(ref _genSetStatusIcon, value); }
        }

        private bool _exerciseScheduleCapability;

        /// <summary>
        /// Reset to false when SetGenSetView begins. canScheduleExercise sets it together with
        /// adding or removing the scheduler tab.
        /// </summary>
        public bool exerciseScheduleCapability
        {
            get { return _exerciseScheduleCapability; }
            set { Set(ref _exerciseScheduleCapability, value); }
        }

        /// <summary>
        /// Static hook. Each constructor reassigns it to that instance's
        /// GeneratorSetNotificationOnAppearMessageCount, so a call through it refreshes the counts
        /// of the most recently created view model.
        /// </summary>
        public static Action RefreshEventsCount;

        #endregion GenSetDataView Properties

        private ObservableCollection<HeaderTemplate> _segmentHeaderTemplate;

        /// <summary>
        /// Tab strip of the GeneratorSet page, built in SetGenSetView. canScheduleExercise inserts
        /// the scheduler tab at its current end, which fixes its position among the others.
        /// </summary>
        public ObservableCollection<HeaderTemplate> SegmentHeaderTemplateData
        {
            get
            { return _segmentHeaderTemplate; }

            set
            { Set(ref _segmentHeaderTemplate, value); }
        }

        private bool _isExcerciseSchedularVisible;

        public bool IsExcerciseSchedularVisible
        {
            get { return _isExcerciseSchedularVisible; }

            set { Set(ref _isExcerciseSchedularVisible, value); }
        }

        /// <summary>
        /// Last asset detail stored by GetHeaderGenset. IsStandBy and SetStandByAsync read its
        /// Status and telemetry. The nameplate and maintenance loaders use a local variable of the
        /// same name and leave this field untouched.
        /// </summary>
        private AssetDetailModel gensetDetail;
        /// <summary>
        /// Set around the body of the telemetry handler in OpenAsset. It is cleared once the
        /// refresh has been queued on the main thread, not after GetHeaderGenset finishes.
        /// </summary>
        private bool isRefreshing;

        /// <summary>
        /// A new RelayCommand is built on every get. Both start/stop commands lead to the same
        /// StartStopClicked, which tells Arrow and non-Arrow assets apart through IsArrowGenSet.
        /// </summary>
        public RelayCommand<object> InvokeArrowStartStopClicked
        {
            get
            {
                return new RelayCommand<object>(OnInvokeArrowStartStopClicked);
            }
        }

        public RelayCommand<object> InvokeStartStopClicked
        {
            get
            {
                return new RelayCommand<object>(OnInvokeStartStopClicked);
            }
        }

        /// <summary>
        /// IsBusy gates the events pull-to-refresh and IsHeaderBusy gates the header refresh. Each
        /// also serves as the CanExecute condition of its command.
        /// </summary>
        private bool _isBusy;
        private bool _isHeaderBusy;

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                Set(ref _isBusy, value);
            }
        }

        public bool IsHeaderBusy
        {
            get
            {
                return _isHeaderBusy;
            }
            set
            {
                Set(ref _isHeaderBusy, value);
            }
        }

        Command headerrefreshCommand;

        /// <summary>
        /// Created on first access and then cached. It can execute only while IsHeaderBusy is
        /// false, and its handler checks the flag again itself.
        /// </summary>
        public Command HeaderRefreshCommand
        {
            get
            {
                return headerrefreshCommand ??
                (headerrefreshCommand = new Command(async () => await OnInvokeHeaderRefreshCommand(), () => !IsHeaderBusy));
            }
        }

        Command refreshCommand;

        /// <summary>
        /// Created lazily. OnInvokeRefreshCommand calls ChangeCanExecute after each change of
        /// IsBusy, so the CanExecute result is re-read.
        /// </summary>
        public Command RefreshCommand
        {
            get
            {
                return refreshCommand ??
                (refreshCommand = new Command(OnInvokeRefreshCommand, () => !IsBusy));
            }
        }

        /// <summary>
        /// The details passed to the constructor, kept so that header, nameplate, maintenance and
        /// live telemetry refreshes reload the same asset.
        /// </summary>
        public SingleAssetDetails GensetDetails { get; set; }

        /// <summary>
        /// Copies the identifiers from assetDetails and then starts only the loader for the
        /// requested page. The loaders are async void or start tasks without awaiting them, so the
        /// constructor returns before any API result arrives and the properties fill in as the
        /// calls complete. GenSetData sets up both the data view and the events tabs, and any page
        /// not listed loads nothing.
        /// </summary>
        public GenSetDataViewModel(SingleAssetDetails assetDetails, PageIdentifier page, AssetType assetType = AssetType.Genset)
        {
            AssetTypeGlobal = assetType;
            DeviceNetwork = DependencyService.Get<INetwork>();
            // Arrow and PS0600 exclude each other here; the default Genset type leaves both flags
            // false.
            IsArrowGenSet = assetType == AssetType.Arrow;
            IsPS0600 = assetType == AssetType.PS0600;
            GensetDetails = assetDetails;
            CurrentPage = page;
            AssetId = assetDetails.AssetId;
            AssetKind = assetDetails.AssetKind;
            SiteID = assetDetails.SiteID;
            SourceIconVisiblity = IsArrowGenSet;
            switch (page)
            {
                case PageIdentifier.GeneratorSet:
                    SetGenSetView(assetDetails);
                    break;

                case PageIdentifier.GenSetData:
                    SetGenSetDataView(assetDetails);
                    SetGenSetEventsView(assetDetails);
                    break;

                case PageIdentifier.GenSetEvents:
                    SetGenSetEventsView(assetDetails);
                    break;

                case PageIdentifier.GenSetNamePlate:
                    SetGenSetNamePlateView(assetDetails);
                    break;

                case PageIdentifier.GenSetMaintenance:
                    SetGenSetMaintenance(assetDetails);
                    break;

                default:
                    break;
            }

            // Points the static hook at this instance, so a call through RefreshEventsCount
            // reloads this instance's event counts.
            RefreshEventsCount = GeneratorSetNotificationOnAppearMessageCount;
            //Get AssetsPage Element
            MessagingCenter.Subscribe<Page>(this, "BindingContextChanged.GenSetDataViewModel", (sender) =>
            {
                ViewPage = sender;
            });

            // Placeholder loading texts, shown until the first header and count loads overwrite
            // them.
            UpdateTime = AssetsData.ResourceManager.GetString("LoadingData", new System.Globalization.CultureInfo(App.LanguagePreference));
            UpdateCountTime = AssetsData.ResourceManager.GetString("LoadingData", new System.Globalization.CultureInfo(App.LanguagePreference));
        }

        #region Signalr
        /// <summary>
        /// Opens an asset telemetry observer to receive live telemetry updates
        /// </summary>
        /// <param name="assetId">Indicator for the desired asset</param>
        public async Task<Subscription> OpenAsset(Guid assetId)
        {
            // Live updates are wired only for the GeneratorSet page; on other pages the method
            // does nothing. The observer lives in the app-wide App.SignalRUpdate, so opening one
            // asset disposes the observer of whichever asset was opened before. Callers get null
            // back on every path.
            try
            {
                if (CurrentPage == PageIdentifier.GeneratorSet)
                {
                    App.SignalRUpdate?.Dispose();

                    App.SignalRUpdate = await App.User.OpenAssetTelemetryObserver(assetId);
                    // Each telemetry push triggers a full GetHeaderGenset reload with IsSignalR
                    // true, which keeps the current button states instead of disabling them first.
                    // The reload is moved to the main thread because it sets bound properties.
                    App.SignalRUpdate.OnUpdateTelemetry += async (sender, e) =>
                    {
                        if (!isRefreshing)
                        {
                            isRefreshing = true;
                            SignalRDataModel obj = new SignalRDataModel();
                            obj.Telemetry = e.Telemetry;
                            obj.IsOnline = e.IsOnline;
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await GetHeaderGenset(GensetDetails, true);
                            });
                            isRefreshing = false;
                        }
                    };
                }
            }
            catch (Exception Ex)
            {
                // Subscription failures go only to analytics; no error banner is shown.
                App.DataAnalyticsServiceHandle.SendErrors(Ex, DateTime.Now);
            }

            return null;
        }

        //To update count on view appear
        private void GeneratorSetNotificationOnAppearMessageCount()
        {
            // Restarts both count requests and rebinds them through fresh NotifyTaskCompletion
            // wrappers. Both templates exist only after SetGenSetEventsView has run on this
            // instance.
            acknowledgedHeaderTemplate.TaskHeaderNotificationCount = new NotifyTaskCompletion<string>(GetNotificationCount(false));
            newNotificationHeaderTemplate.TaskHeaderNotificationCount = new NotifyTaskCompletion<string>(GetNotificationCount(true));
        }

        /// <summary>
        /// Get the new or acknowledged notification count
        /// </summary>
        public async Task<string> GetNotificationCount(bool isNew)
        {
            // Fetches the asset's events from the past 30 days and counts either the
            // unacknowledged ones (isNew) or the acknowledged ones, returning the count in
            // parentheses for the tab label. For example, 7 events with 2 unacknowledged give
            // "(2)" for isNew and "(5)" otherwise. It returns null when there is no connection or
            // a request fails.
            try
            {
                long TimeStart = DateTime.Now.Ticks;
                if (DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    IsErrorVisible = true;

                    return null;
                }
                // The window is measured in UTC back from the moment of the call.
                var from = DateTime.UtcNow.AddDays(-30);
                await App.UpdateAuthTokenIfExpired();
                var events = await App.User.Assets.GetEventsAsync(AssetId, from);
                // The value -1 marks the acknowledged path. It stays -1 there, which makes the
                // final return use AckCount instead.
                int unackCount = -1;
                if (isNew)
                {
                    unackCount = events.Where(x => x.Acknowledged == false).Count();
                    NewCount = unackCount;
                    var TimeEnd = DateTime.Now.Ticks;
                    // Elapsed ticks are converted to seconds and cast to long, so the reported
                    // timing is truncated to whole seconds; a 1.8 second load is sent as 1.
                    App.DataAnalyticsServiceHandle.SendTimings(EventTags.EVENT_ACTION_NOTIFICATION, (long)TimeSpan.FromTicks(TimeEnd - TimeStart).TotalSeconds, TimingVariable.PROCESSING, TimingLabel.GENSET_NEW_COUNT);
                }
                else
                {
                    var ackCount = events.Where(x => x.Acknowledged).Count();
                    if (ackCount >= 0)
                    {
                        AckCount = ackCount;
                    }

                    var TimeEnd = DateTime.Now.Ticks;
                    App.DataAnalyticsServiceHandle.SendTimings(EventTags.EVENT_ACTION_NOTIFICATION, (long)TimeSpan.FromTicks(TimeEnd - TimeStart).TotalSeconds, TimingVariable.PROCESSING, TimingLabel.GENSET_ACK_COUNT);
                }

                // The localized prefix is joined with a format item, giving the prefix followed by
                // a 12-hour time with an AM/PM designator, such as 02:05:09 PM.
                UpdateCountTime = string.Format(AppData.ResourceManager.GetString("Updated_at", new System.Globalization.CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
                if (unackCount >= 0)
                {
                    return "(" + unackCount.ToString() + ")";
                }
                else
                {
                    return "(" + AckCount.ToString() + ")";
                }
            }
            catch (WebApiProxyResponseException webApiEx)
            {
                // A 401 response is logged but shows no banner; any other API status shows the
                // generic error.
                if (webApiEx.StatusCode != System.Net.HttpStatusCode.Unauthorized)
                {
                    ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;
                }
                ExceptionModel exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "GenSetDataViewModel:GetNewNotificationCount",
                    ExceptionMessage = "Exception occured while geting genset event count",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(webApiEx, DateTime.Now);
                return null;
            }
            catch (Exception Ex)
            {
                ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;

                ExceptionModel exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "GenSetDataViewModel:GetNewNotificationCount",
                    ExceptionMessage = "Exception occured while geting genset event count",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(Ex, DateTime.Now);
                return null;
            }
        }

        //To get genset and arrow unit header data from signalR
        private async void SetGenSetView(SingleAssetDetails assetDetails)
        {
            // Builds the tab strip for the GeneratorSet page and then starts the header load. The
            // tab order is Events; Data, unless the device type name is "WiredGenset";
            // ExerciseScheduler, when canScheduleExercise allows it; Maintenance, for Arrow only;
            // and Nameplate. For example, an Arrow unit with another device type gets Events,
            // Data, ExerciseScheduler, Maintenance, Nameplate.
            try
            {
                var TimeStart = DateTime.Now.Ticks;
                // Start/stop stays disabled and scheduling off until the header and capability
                // loads decide otherwise.
                IsStartStopEnable = false;
                exerciseScheduleCapability = false;
                SegmentHeaderTemplateData = new ObservableCollection<HeaderTemplate>();
                NewEventHeaderTemplate = new HeaderTemplate();
                NewEventHeaderTemplate.HeaderName = AppData.ResourceManager.GetString("GenSets_Events", new System.Globalization.CultureInfo(App.LanguagePreference));
                NewEventHeaderTemplate.HeaderTag = "Events";
                NewNameplateHeaderTemplate = new HeaderTemplate();
                NewNameplateHeaderTemplate.HeaderName = AppData.ResourceManager.GetString("GenSets_Nameplate", new System.Globalization.CultureInfo(App.LanguagePreference));
                NewNameplateHeaderTemplate.HeaderTag = "Nameplate";
                // Created here because canScheduleExercise adds or removes this exact instance.
                NewExcerciseSchedulerHeaderTemplate = new HeaderTemplate();
                NewExcerciseSchedulerHeaderTemplate.HeaderName = AppData.ResourceManager.GetString("ExerciseScheduler", new System.Globalization.CultureInfo(App.LanguagePreference));
                NewExcerciseSchedulerHeaderTemplate.HeaderTag = "ExerciseScheduler";
                SegmentHeaderTemplateData.Add(NewEventHeaderTemplate);
                // A null DeviceType makes the comparison true, so the Data tab is kept.
                if (assetDetails.DeviceType?.Name != "WiredGenset")
                {
                    NewDataHeaderTemplate = new HeaderTemplate();
                    NewDataHeaderTemplate.HeaderName = AppData.ResourceManager.GetString("GenSets_Data", new System.Globalization.CultureInfo(App.LanguagePreference));
                    NewDataHeaderTemplate.HeaderTag = "Data";
                    SegmentHeaderTemplateData.Add(NewDataHeaderTemplate);
                }
                // Awaited so that the scheduler tab, if any, is inserted before the Maintenance
                // and Nameplate tabs.
                await canScheduleExercise();
                // Fixed literal label for non-Arrow assets. Arrow assets replace it with the
                // localized Arrow text below, and the catch clears it to an empty string.
                GensetType = "Cirrus";
                if (IsArrowGenSet)
                {
                    GensetType = Helper.Common.GetResourceData.GetResourceValueFromAppData("Arrow");
                    var maintenanceHeaderTemplate = new HeaderTemplate();
                    maintenanceHeaderTemplate.HeaderName = Helper.Common.GetResourceData.GetResourceValueFromAppData("Maintenance");
                    maintenanceHeaderTemplate.HeaderTag = "Maintenance";
                    SegmentHeaderTemplateData.Add(maintenanceHeaderTemplate);
                }

                SegmentHeaderTemplateData.Add(NewNameplateHeaderTemplate);
                // Started without waiting for it, so the timing sent below covers the tab setup
                // and capability check, not the header data.
                GetGenSetHeaderData(assetDetails);
                // From here on StartStopClicked is allowed to act.
                IsClicked = true;
                var TimeEnd = DateTime.Now.Ticks;
                if (IsArrowGenSet)
                {
                    App.DataAnalyticsServiceHandle.SendTimings(ScreenTags.SCR_SINGLE_ASSET_PAGE, (long)TimeSpan.FromTicks(TimeEnd - TimeStart).TotalSeconds, TimingVariable.DATA_LOAD, TimingLabel.ARROW_DETAILS);
                }
                else
                {
                    App.DataAnalyticsServiceHandle.SendTimings(ScreenTags.SCR_SINGLE_ASSET_PAGE, (long)TimeSpan.FromTicks(TimeEnd - TimeStart).TotalSeconds, TimingVariable.DATA_LOAD, TimingLabel.GENSET_DETAILS);
                }
            }
            catch (Exception Ex)
            {
                GensetType = "";
                ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;

                ExceptionModel exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "GenSetDataViewModel:SetGenSetView",
                    ExceptionMessage = "Exception occured while setting genset View options",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(Ex, DateTime.Now);
            }
        }

        /// <summary>
        /// Gets data from signalR for generator view data
        /// </summary>
        /// <param name="assetDetail">Contains Asset details like ID,Site Id,Kind etc</param>
        private void SetGenSetDataView(SingleAssetDetails assetDetails)
        {
        }

        /// <summary>
        /// Gets data from signalR for generator set event view
        /// </summary>
        /// <param name="assetDetail">Contains Asset details like ID,Site Id,Kind etc</param>
        private void SetGenSetEventsView(SingleAssetDetails assetDetails)
        {
            // Both count requests start at once and run concurrently. NotifyTaskCompletion exposes
            // each result to its tab header when it completes. New is added before Acknowledged.
            newNotificationHeaderTemplate = new HeaderTemplate();
            acknowledgedHeaderTemplate = new HeaderTemplate();
            HeaderTemplateData = new ObservableCollection<HeaderTemplate>();
            newNotificationHeaderTemplate.HeaderName = AssetsData.ResourceManager.GetString("New", new System.Globalization.CultureInfo(App.LanguagePreference));
            newNotificationHeaderTemplate.HeaderTag = "New";
            newNotificationHeaderTemplate.TaskHeaderNotificationCount = new NotifyTaskCompletion<string>(GetNotificationCount(true));

            acknowledgedHeaderTemplate.HeaderName = AssetsData.ResourceManager.GetString("Acknowledged", new System.Globalization.CultureInfo(App.LanguagePreference));
            acknowledgedHeaderTemplate.HeaderTag = "Acknowledged";

            acknowledgedHeaderTemplate.TaskHeaderNotificationCount = new NotifyTaskCompletion<string>(GetNotificationCount(false));

            HeaderTemplateData.Add(newNotificationHeaderTemplate);
            HeaderTemplateData.Add(acknowledgedHeaderTemplate);
        }

        /// <summary>
        /// SetGenSetMaintenance Get Maintenance data for the genset
        /// </summary>
        /// <param name="assetDetails"></param>
        private void SetGenSetMaintenance(SingleAssetDetails assetDetails)
        {
            // Starts the maintenance load without waiting for it.
            GetMaintenanceData(assetDetails);
        }

        /// <summary>
        /// Gets data from signalR for generator set name plate view
        /// </summary>
        /// <param name="assetDetail">Contains Asset details like ID,Site Id,Kind etc</param>
        private void SetGenSetNamePlateView(SingleAssetDetails assetDetails)
        {
            // Assembles the site address: Line1 and Line2 are each followed by a line break, then
            // City followed by a comma and space, State followed by a space, and ZipCode. Empty
            // parts are skipped, and a completely empty address shows "-". SiteAddress must be
            // non-null.
            if (!String.IsNullOrEmpty(assetDetails.SiteAddress.Line1))
            {
                Location = assetDetails.SiteAddress.Line1 + "\n";
            }

            if (!String.IsNullOrEmpty(assetDetails.SiteAddress.Line2))
            {
                // Location starts null, and joining null with a string yields the string, so each
                // later part can be appended even when the earlier ones were skipped.
                Location = Location + assetDetails.SiteAddress.Line2 + "\n";
            }

            if (!String.IsNullOrEmpty(assetDetails.SiteAddress.City))
            {
                Location = Location + assetDetails.SiteAddress.City + ", ";
            }

            if (!String.IsNullOrEmpty(assetDetails.SiteAddress.State))
            {
                Location = Location + assetDetails.SiteAddress.State + " ";
            }

            if (!String.IsNullOrEmpty(assetDetails.SiteAddress.ZipCode))
            {
                Location += assetDetails.SiteAddress.ZipCode;
            }

            Location = String.IsNullOrEmpty(Location) ? "-" : Location;

            // The model, description, serial number and control fields then load from the API in
            // the background.
            GetGenSetLocationData(assetDetails);
        }

        #endregion Signalr

        #region GenSetData

        /// <summary>
        /// OnInvokeArrowStartStopClicked
        /// </summary>
        /// <param name="obj"></param>
        private async void OnInvokeArrowStartStopClicked(object obj)
        {
            // Both button handlers share StartStopClicked. They are async void because
            // RelayCommand takes a void action.
            await StartStopClicked();
        }

        /// <summary>
        /// OnInvokeStartStopClicked
        /// </summary>
        /// <param name="obj"></param>
        private async void OnInvokeStartStopClicked(object obj)
        {
            await StartStopClicked();
        }

        /// <summary>
        /// General async Task for StartStopClicked of button control
        /// </summary>
        /// <returns></returns>
        private async Task StartStopClicked()
        {
            // Sends a start or stop request through the passcode popup after re-reading the asset.
            // IsClicked rejects taps before setup finishes and while another request is being
            // prepared.
            if (!IsClicked)
            {
                return;
            }
            try
            {
                // With no connection the banner is shown and IsClicked stays true, so the user can
                // try again.
                if (DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    IsErrorVisible = true;
                    return;
                }

                // Cleared before the first await, so a second tap during the API calls returns at
                // the IsClicked check. It is restored at the end whatever the outcome.
                IsClicked = false;
                IDialogService dService = DependencyService.Get<IDialogService>();
                await App.UpdateAuthTokenIfExpired();
                var asset = await App.User.Assets.GetDetailAsync(AssetId);
                // A fresh detail is fetched instead of using gensetDetail, so the not-in-auto
                // check sees current telemetry.
                var nfpa110 = asset.LastTelemetry.Properties.FirstOrDefault(x => x.Name.Equals("Nfpa110", StringComparison.OrdinalIgnoreCase));

                if (nfpa110 != null)
                {
                    // Nfpa110 is treated as a comma-separated list with spaces removed, so "A,
                    // NotInAuto" becomes ["A", "NotInAuto"]. Any item equal to NotInAuto, ignoring
                    // case, triggers the prompt.
                    var nfpaList = nfpa110.Value.ToString().Replace(" ", "").Split(',').ToList();
                    bool foundString = nfpaList.Any(s => s.Equals("NotInAuto", StringComparison.OrdinalIgnoreCase));
                    if (foundString)
                    {
                        if (ViewPage != null)
                        {
                            // DisplayAlert returns true for its accept button, which here is
                            // labelled "Cancel". True therefore means the user backed out, and the
                            // method returns with IsClicked restored; choosing "OK" continues to
                            // the command.
                            var confirmation = await ViewPage.DisplayAlert(null, Helper.Common.GetResourceData.GetResourceValueFromGenSetData("GeneratorNotInAutoErrorMessage") + GenSetButtonText + Helper.Common.GetResourceData.GetResourceValueFromGenSetData("GeneratorNotInAutoErrorMessage1"), "Cancel", "OK");
                            if (confirmation)
                            {
                                IsClicked = true;
                                return;
                            }
                        }
                    }
                }

                // Start versus stop follows the current button text, which GetHeaderGenset sets
                // from telemetry. For non-Arrow assets the first command whose lowercased string
                // contains "start" or "stop" is used. First throws when nothing matches, which
                // lands in the general catch and shows the error banner.
                var commands = await App.User.Assets.GetAvailableCommandsAsync(AssetId);
                if (!IsArrowGenSet)
                {
                    if (GenSetButtonText.Equals(GenSetData.ResourceManager.GetString("Start", new System.Globalization.CultureInfo(App.LanguagePreference))))
                    {
                        dService.PasscodePopup(AssetId, AssetName, AssetKind, commands.Where(x => x.CommandString.ToLower().Contains("start")).First(), changeButtonText);
                    }
                    else
                    {
                        dService.PasscodePopup(AssetId, AssetName, AssetKind, commands.Where(x => x.CommandString.ToLower().Contains("stop")).First(), changeButtonText);
                    }
                }
                else
                {
                    // This compares against the localized "Start_Generator" resource, the same one
                    // ArrowGenSetButtonText is set from ("Start_Generator" or "Stop_Generator"). Any other
                    // text is treated as stop.
                    if (ArrowGenSetButtonText.Equals(Helper.Common.GetResourceData.GetResourceValueFromGenSetData("Start_Generator")))
                    {
                        // Arrow commands come from the ArrowCommands factory instead of the
                        // fetched list, and the result is reported through the Arrow analytics
                        // callback.
                        dService.PasscodePopup(AssetId, AssetName, AssetKind, ArrowCommands.StartGenset(), changeButtonTextArrow);
                    }
                    else
                    {
                        dService.PasscodePopup(AssetId, AssetName, AssetKind, ArrowCommands.StopGenset(), changeButtonTextArrow);
                    }
                }
            }
            catch (WebApiProxyResponseException webApiEx)
            {
                if (webApiEx.StatusCode != System.Net.HttpStatusCode.Unauthorized)
                {
                    ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;
                }
                ExceptionModel exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "GensetDataViewModel:StartStopClicked",
                    ExceptionMessage = "Exception occured while sending remote start stop command",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(webApiEx, DateTime.Now);
            }
            catch (Exception Ex)
            {
                ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;

                ExceptionModel exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "GensetDataViewModel:StartStopClicked",
                    ExceptionMessage = "Exception occured while sending remote start stop command",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(Ex, DateTime.Now);
            }

            // Also reached after either catch, so a failure does not leave later taps ignored.
            IsClicked = true;
        }

        /// <summary>
        /// To set warning text while start button command successful
        /// </summary>
        /// <param name="result">boolean result for text changes</param>
        private async void changeButtonText(bool result)
        {
            // Callback from PasscodePopup. It only records an analytics event, START when the flag
            // is true and STOP when it is false, and changes no bound property.
            if (result)
            {
                App.DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_COMMAND_GENSET, EventActions.START);
            }
            else
            {
                App.DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_COMMAND_GENSET, EventActions.STOP);
            }
        }

        /// <summary>
        /// To set warning text while arrow button command successful
        /// </summary>
        /// <param name="result">boolean result for text changes</param>
        private async void changeButtonTextArrow(bool result)
        {
            // Same as changeButtonText but under the Arrow command event tag.
            if (result)
            {
                App.DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_COMMAND_ARROW, EventActions.START);
            }
            else
            {
                App.DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_COMMAND_ARROW, EventActions.STOP);
            }
        }

        /// <summary>
        /// To set genset header component from web api
        /// </summary>
        /// <param name="assetDetail">Gets the detail of selected asset</param>
        private async void GetGenSetHeaderData(SingleAssetDetails assetDetail)
        {
            // Lets callers without an await, such as SetGenSetView, start the header load.
            // GetHeaderGenset handles its own exceptions.
            await GetHeaderGenset(assetDetail);
        }

        /// <summary>
        /// Get maintenance Header data from web api
        /// </summary>
        /// <param name="assetDetail"></param>
        private async void GetMaintenanceData(SingleAssetDetails assetDetail)
        {
            // Starts GetMaintenanceDataAsync for the constructor path; that method handles its own
            // exceptions.
            await GetMaintenanceDataAsync(assetDetail);
        }

        /// <summary>
        /// Get the maintance Data for the session
        /// </summary>
        /// <param name="assetDetail"></param>
        /// <returns></returns>
        public async Task GetMaintenanceDataAsync(SingleAssetDetails assetDetail)
        {
            // Fills LastServiceDate and EngineRunTime from a fresh asset detail. The last
            // maintenance value comes from the asset's own properties and the run time from its
            // last telemetry. Each shows "Not Available" when its property is missing.
            try
            {
                if (DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    IsErrorVisible = true;
                    return;
                }
                await App.UpdateAuthTokenIfExpired();
                // A local variable: the gensetDetail field used by the standby logic is not
                // changed here.
                var gensetDetail = await App.User.Assets.GetDetailAsync(assetDetail.AssetId);
                // last service date "lastmaintenance"
                var strLastMaintenance = gensetDetail.Properties.Where(d => d.Name.Equals("lastmaintenance", StringComparison.OrdinalIgnoreCase)).Select(d => d.Value).FirstOrDefault();
                // The stored value is parsed by Convert.ToDateTime under the current culture and
                // shown as a three-letter month, a two-digit day and a four-digit year. A value
                // that cannot be parsed throws and is handled by the catch.
                LastServiceDate = strLastMaintenance != null ? Convert.ToDateTime(strLastMaintenance).ToString("MMM dd, yyyy") : "Not Available";

                // engine run time "engineruntime"
                var strEngineRunTime = gensetDetail.LastTelemetry.Properties.Where(d => d.Name.Equals("engineruntime", StringComparison.OrdinalIgnoreCase)).Select(d => d.Value).FirstOrDefault();
                // The run time is shown as stored with " hours" appended, so 1250 becomes "1250
                // hours".
                EngineRunTime = strEngineRunTime != null ? strEngineRunTime.ToString() + " hours" : "Not Available";
                UpdateCountTime = string.Format(AppData.ResourceManager.GetString("Updated_at", new System.Globalization.CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
                // Clears the header busy flag as soon as the data is in, in addition to the timer
                // started by OnInvokeHeaderRefreshCommand.
                IsHeaderBusy = false;
            }
            catch (Exception ex)
            {
                ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;

                ExceptionModel exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "GensetDataViewModel:GetHeaderGenset",
                    ExceptionMessage = "Exception occured while getting Maintenance information",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
                IsHeaderBusy = false;
            }
        }

        /// <summary>
        /// Get the LocationData
        /// </summary>
        /// <param name="assetDetail"></param>
        private async void GetGenSetLocationData(SingleAssetDetails assetDetail)
        {
            // Starts the nameplate detail load from SetGenSetNamePlateView without waiting for it.
            await GetGensetLocationAsync(assetDetail);
        }

        /// <summary>
        /// Get genset Location
        /// </summary>
        /// <param name="assetDetail"></param>
        /// <returns></returns>
        public async Task GetGensetLocationAsync(SingleAssetDetails assetDetail)
        {
            // Fills the nameplate fields from a fresh asset detail, using "-" for each empty or
            // missing value, and then stamps UpdateCountTime.
            try
            {
                if (DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    IsErrorVisible = true;

                    return;
                }
                await App.UpdateAuthTokenIfExpired();
                var gensetDetail = await App.User.Assets.GetDetailAsync(assetDetail.AssetId);
                Model = string.IsNullOrEmpty(gensetDetail.Model) ? "-" : gensetDetail.Model;
                Description = string.IsNullOrEmpty(gensetDetail.Description) ? "-" : gensetDetail.Description;
                SerialNo = (string.IsNullOrEmpty(gensetDetail.SerialNumber)) ? "-" : gensetDetail.SerialNumber;
                Control = (string.IsNullOrEmpty(gensetDetail.DeviceType.Name)) ? "-" : gensetDetail.DeviceType.Name;

                // A device type named "stealth", in any letter case, is shown with a fixed control
                // label instead of its raw name.
                if (gensetDetail.DeviceType.Name.ToLower().Equals("stealth"))
                {
                    Control = "SAAC";
                }
                UpdateCountTime = string.Format(AppData.ResourceManager.GetString("Updated_at", new System.Globalization.CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
            }
            catch (Exception Ex)
            {
                ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;

                ExceptionModel exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "GensetDataViewModel:GetHeaderGenset",
                    ExceptionMessage = "Exception occured while getting AssetStatus and control state information",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(Ex, DateTime.Now);
            }
        }

        /// <summary>
        /// Invoke the setting of StandBy.
        /// </summary>
        /// <param name="value">True/False.(Arrow only)</param>
        private async void SetStandBy(bool value)
        {
            // Lets the IsStandBy setter start the command without awaiting it.
            await SetStandByAsync(value);
        }

        /// <summary>
        /// Set the StandBy mode of the Arrow Unit.
        /// </summary>
        /// <param name="value">True/False.</param>
        /// <returns></returns>
        public async Task SetStandByAsync(bool value)
        {
            // Sends the Arrow standby command only when the stored asset is neither Offline nor
            // Unknown and its telemetry has isremoteenabled equal to "1"; otherwise it returns
            // quietly. The flag stays raised throughout, so no IsStandBy change made meanwhile can
            // send a second command. The finally block dismisses the loading alert and lowers the
            // flag again.
            try
            {
                isBackendStandByUpdate = true;
                if (DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    IsErrorVisible = true;
                    return;
                }

                if (gensetDetail.Status != OperationalStatus.Offline && gensetDetail.Status != OperationalStatus.Unknown)
                {
                    if (gensetDetail.LastTelemetry.Properties.Where(d => d.Name.Equals("isremoteenabled", StringComparison.OrdinalIgnoreCase) && (string)d.Value == "1").Any())
                    {
                        await App.User.Assets.SendCommandAsync(AssetId, ArrowCommands.Standby(value));
                        // The exercise button follows the new standby state: it is enabled only
                        // when the cached exercise conditions hold and standby is now on.
                        IsArrowExcerciseBtnEnabled = isArrowExerciseAllEnableStatusOk && value;
                        App.DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_ACTION_SET_STANDBY__ARROW, EventActions.SUCCESS);
                    }
                }
                isBackendStandByUpdate = false;
            }
            catch (WebApiProxyResponseException webApiEx)
            {
                isBackendStandByUpdate = false;
                // The first API failure here stays silent even for Unauthorized. From the second
                // one on, a 401 shows an explicit unauthorized message, and other status codes are
                // only logged.
                if (webApiEx.StatusCode == System.Net.HttpStatusCode.Unauthorized && IsNotFirst)
                {
                    ErrorHeader = "Unauthorized";
                    ErrorText = "You are Unauthorized to do this action.";
                    IsErrorVisible = true;
                }
                IsNotFirst = true;

                App.DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_ACTION_SET_STANDBY__ARROW, EventActions.FAILED);

                App.DataAnalyticsServiceHandle.SendErrors(webApiEx, DateTime.Now);
                return;
            }
            catch (Exception Ex)
            {
                isBackendStandByUpdate = false;
                ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;

                ExceptionModel exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "GensetDataViewModel:GetHeaderGenset",
                    ExceptionMessage = "Exception occured while setting StandBy option",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(Ex, DateTime.Now);

                App.DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_ACTION_SET_STANDBY__ARROW, EventActions.FAILED);

                return;
            }
            finally
            {
                // Also runs after the early returns, so the alert opened by the IsStandBy setter
                // is dismissed and dialogService is reset for the next toggle.
                dialogService?.DismissAlert();
                dialogService = null;
                isBackendStandByUpdate = false;
            }
        }

        /// <summary>
        /// To set genset data from web api
        /// </summary>
        /// <param name="assetDetail">Gets the detail of selected asset</param>
        /// <param name="IsSignalR">weather the call is from signalr</param>
        public async Task GetHeaderGenset(SingleAssetDetails assetDetail, bool IsSignalR = false)
        {
            // Reloads the whole header: asset status, control state, icons, start/stop text and
            // command button states. A user or initial load (IsSignalR false) disables all command
            // buttons first, so nothing stays clickable on old data. A live telemetry reload
            // leaves them as they are until SetCommandButtons recomputes them.
            try
            {
                long TimeStart = DateTime.Now.Ticks;
                if (!IsSignalR)
                {
                    SetAllCommandButtons(false);
                }
                if (DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    IsErrorVisible = true;
                    return;
                }

                AssetName = assetDetail.AssetName;
                SiteName = assetDetail.SiteName;
                await App.UpdateAuthTokenIfExpired();
                var gensetDetail = await App.User.Assets.GetDetailAsync(assetDetail.AssetId);
                // For transfer-switch assets that report amfstate but not extendedannunats, an
                // information message is shown on every header load.
                if (gensetDetail.Capabilities.Any(s => s.Equals("TransferSwitch", StringComparison.OrdinalIgnoreCase)))
                {
                    if (gensetDetail.LastTelemetry.Properties.Where(d => d.Name.Equals("amfstate", StringComparison.OrdinalIgnoreCase)).Any())
                    {
                        if (!gensetDetail.LastTelemetry.Properties.Where(d => d.Name.Equals("extendedannunats", StringComparison.OrdinalIgnoreCase)).Any())
                        {
                            IDialogService instance = DependencyService.Get<IDialogService>();
                            string message = Helper.Common.GetResourceData.GetResourceValueFromAppData("Info");
                            string extendedAnnunMessage = Helper.Common.GetResourceData.GetResourceValueFromAppData("AMF_Not_Available");
                            instance.ShowMessage(extendedAnnunMessage, message);
                        }
                    }
                }

                // Stored before the icon methods run, because the IsStandBy setter triggered
                // inside SetArrowGensetIcons reads this field.
                this.gensetDetail = gensetDetail;
                if (!IsArrowGenSet)
                {
                    // The enum name is compared with the AssetsData.Normal resource string. On a
                    // match the localized "no fault" text is shown, otherwise the raw status name
                    // such as Warning or Offline. Arrow assets take their status text from
                    // faulttype telemetry in SetArrowGensetIcons instead.
                    GenSetStatus = gensetDetail.Status.ToString().Equals(AssetsData.Normal) ? AssetsData.ResourceManager.GetString("NoFault", new System.Globalization.CultureInfo(App.LanguagePreference)) : gensetDetail.Status.ToString();
                }
                if (GenSetStatus == null && !IsArrowGenSet)
                {
                    GenSetStatus = AppData.ResourceManager.GetString("UnKnown", new System.Globalization.CultureInfo(App.LanguagePreference));
                    GenSetStatusIcon = "UnknownStatusIcon.png";
                }
                var commandsList = await App.User.Assets.GetAvailableCommandsAsync(AssetId);//Get Commands
                if (IsArrowGenSet)
                {
                    // Standby may be toggled only when a "setstandby" command is offered and
                    // enabled; the name is compared after lowercasing.
                    bool IsStandByAllowed = commandsList.Any(d => d.CommandString.ToLower().Equals("setstandby") && d.IsEnabled);
                    GeneratorIcon = "arrow.png";
                    SetArrowGensetIcons(gensetDetail, IsStandByAllowed);
                }
                else
                {
                    GeneratorIcon = "GensetThumbnail.png";
                    SetGensetIcons(gensetDetail, IsPS0600);
                }
                // These defaults are what remain when the asset has no telemetry or no
                // StartCommand property: the Start text, with IsStartTextVisible true.
                IsStartTextVisible = true;
                GenSetButtonText = GenSetData.ResourceManager.GetString("Start", new System.Globalization.CultureInfo(App.LanguagePreference));
                if (gensetDetail.LastTelemetry != null)
                {
                    if (!IsArrowGenSet)
                    {
                        var commandResult = gensetDetail.LastTelemetry.Properties.FirstOrDefault(x => x.Name.Equals("StartCommand", StringComparison.OrdinalIgnoreCase));
                        if (commandResult != null)
                        {
                            // Any StartCommand value other than "0" is taken as an active start,
                            // so the button offers Stop and SetCommandButtons looks for a stop
                            // command.
                            if (!commandResult.Value.Equals("0"))
                            {
                                GenSetButtonText = GenSetData.ResourceManager.GetString("Stop", new System.Globalization.CultureInfo(App.LanguagePreference));
                                IsStartTextVisible = false;
                            }
                        }
                    }
                    else
                    {
                        //Setting exercise and standby button view
                        IsArrowStartStopEnable = gensetDetail.LastTelemetry.Properties.Where(d => d.Name.Equals("isremoteenabled", StringComparison.OrdinalIgnoreCase) && (string)d.Value == "1").Any() && gensetDetail.Status != OperationalStatus.Unknown && gensetDetail.Status != OperationalStatus.Offline;
                        // The button text follows isrunning: "1" offers Stop_Generator, and any
                        // other value or a missing property offers Start_Generator.
                        var isGeneratorRunning = gensetDetail.LastTelemetry.Properties.Where(d => d.Name.Equals("isrunning", StringComparison.OrdinalIgnoreCase) && (string)d.Value == "1").Any();
                        ArrowGenSetButtonText = isGeneratorRunning ? Helper.Common.GetResourceData.GetResourceValueFromGenSetData("Stop_Generator") : Helper.Common.GetResourceData.GetResourceValueFromGenSetData("Start_Generator");
                    }
                }
                var TimeEnd = DateTime.Now.Ticks;
                App.DataAnalyticsServiceHandle.SendTimings(ScreenTags.SCR_SINGLE_ASSET_DATA, (long)TimeSpan.FromTicks(TimeEnd - TimeStart).TotalSeconds, TimingVariable.DATA_LOAD, TimingLabel.GENSET_DATA);
                // Must come last because it reads IsStartTextVisible, set above. It rethrows its
                // own failures, which the catch below turns into the error banner.
                SetCommandButtons(gensetDetail, commandsList);
            }
            catch (Exception Ex)
            {
                ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;

                ExceptionModel exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "GensetDataViewModel:GetHeaderGenset",
                    ExceptionMessage = "Exception occured while getting AssetStatus and control state information",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(Ex, DateTime.Now);
            }
        }

        /// <summary>
        /// Get the property value as string
        /// </summary>
        /// <param name="asset">AssetDetailModel</param>
        /// <param name="name">Name of the property</param>
        /// <returns></returns>
        private static string GetPropertyValueAsString(AssetDetailModel asset, string name)
        {
            // Returns the first last-telemetry property with that name, ignoring case, converted
            // to a string, or null when there is none. LastTelemetry must be non-null.
            var value = asset.LastTelemetry.Properties.Where(d => d.Name.Equals(name, StringComparison.OrdinalIgnoreCase)).Select(d => d.Value).FirstOrDefault();
            return value?.ToString();
        }

        /// <summary>
        /// To Set Arrow Genset Icons once after user click into this page only else using signalR
        /// </summary>
        /// <param name="gensetDetail">Gets the detail of selected asset from api</param>
        private void SetArrowGensetIcons(AssetDetailModel gensetDetail, bool IsStandByAllowed)
        {
            // Acts only when the asset kind's name matches the Arrow unit kind; for any other kind
            // no property is touched. With telemetry it maps the powersource, gensetstatus and
            // faulttype codes to texts and icons and sets the standby switch. Finally it replaces
            // everything with the Offline or Unknown state when the backend reports the unit that
            // way.
            if (gensetDetail.AssetType.Kind.ToString().Equals(AssetsData.ArrowUnitKind.ToString()))
            {
                if (gensetDetail.LastTelemetry != null)
                {
                    // control state for arrow unit
                    // power source
                    switch (GetPropertyValueAsString(gensetDetail, "powersource"))
                    {
                        // A powersource of "1" shows generator power and "2" shows utility power.
                        // Any other value, or a missing property (null), shows None with the
                        // unavailable icon.
                        case "1":
                            // Generator
                            ControlState = Helper.Common.GetResourceData.GetResourceValueFromAppData("Generator_Power");
                            ControlStateIcon = "arrow_connected_to_generator_available.png";
                            break;

                        case "2":
                            // Utility
                            ControlState = Helper.Common.GetResourceData.GetResourceValueFromAppData("Utility_Power");
                            ControlStateIcon = "arrow_utility_available_to_home_icon.png";
                            break;

                        default:
                            // default
                            ControlState = Helper.Common.GetResourceData.GetResourceValueFromAppData("None");
                            ControlStateIcon = "arrow_utility_unavailable_to_homeicon.png";
                            break;
                    }

                    // Asset Icon State for arrow unit
                    // genset status
                    switch (GetPropertyValueAsString(gensetDetail, "gensetstatus"))
                    {
                        // Several codes share one text: "1" and "8" show Stopped, "3" and "21"
                        // Cranking, and "4" and "9" Running. Codes not listed show UnKnown.
                        case "1":
                        case "8":
                            // Stopped
                            AssetIconState = Helper.Common.GetResourceData.GetResourceValueFromAppData("Stopped");
                            break;

                        case "3":
                        case "21":
                            // Cranking
                            AssetIconState = Helper.Common.GetResourceData.GetResourceValueFromAppData("gensetstatus_Cranking");
                            break;

                        case "6":
                            // Fault
                            AssetIconState = Helper.Common.GetResourceData.GetResourceValueFromAppData("gensetstatus_Fault");
                            break;

                        case "4":
                        case "9":
                            // Running
                            AssetIconState = Helper.Common.GetResourceData.GetResourceValueFromGenSetData("Running");
                            break;

                        case "22":
                            // Exercising
                            AssetIconState = Helper.Common.GetResourceData.GetResourceValueFromAppData("gensetstatus_Exercising");
                            break;

                        case "23":
                            // cool down
                            AssetIconState = Helper.Common.GetResourceData.GetResourceValueFromGenSetData("gensetstatus_Cooldown");
                            break;

                        default:
                            AssetIconState = Helper.Common.GetResourceData.GetResourceValueFromGenSetData("UnKnown");
                            break;
                    }

                    // standby mode for arrow unit
                    isBackendStandByUpdate = true;
                    // isBackendStandByUpdate was raised just before, so these assignments update
                    // the switch display without sending a command.
                    if (gensetDetail.LastTelemetry.Properties.Where(d => d.Name.Equals("isstandbyenabled", StringComparison.OrdinalIgnoreCase) && (string)d.Value == "1").Any())
                    {
                        IsStandBy = true;
                    }
                    else
                    {
                        IsStandBy = false;
                    }

                    // The switch is enabled only when all of these hold: the standby command is
                    // allowed, the asset is online, isremoteenabled is "1" and isrunning is "0". A
                    // missing isrunning property therefore disables it, just as a running
                    // generator does.
                    IsStandByEnabled = IsStandByAllowed && gensetDetail.Status != OperationalStatus.Offline && gensetDetail.Status != OperationalStatus.Unknown && gensetDetail.LastTelemetry.Properties.Where(d => d.Name.Equals("isremoteenabled", StringComparison.OrdinalIgnoreCase) && (string)d.Value == "1").Any() && gensetDetail.LastTelemetry.Properties.Where(d => d.Name.Equals("isrunning", StringComparison.OrdinalIgnoreCase) && (string)d.Value == "0").Any();

                    // Genset Status For Arrow unit
                    // fault type
                    switch (GetPropertyValueAsString(gensetDetail, "faulttype"))
                    {
                        // faulttype "2" and "4" both show the fault text with the shutdown icon.
                        // "3" or any other unlisted value shows UnKnown.
                        case "0":
                            // No Fault
                            GenSetStatus = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("Normal");
                            GenSetStatusIcon = "NoFaultStatusIcon.png";
                            break;

                        case "1":
                            // Warning
                            GenSetStatus = Helper.Common.GetResourceData.GetResourceValueFromAppData("Warning");
                            GenSetStatusIcon = "WarningStatusIcon.png";
                            break;

                        case "2":
                            // Fault 1 sev
                            GenSetStatus = Helper.Common.GetResourceData.GetResourceValueFromAppData("gensetstatus_Fault");
                            GenSetStatusIcon = "FaultShutdownIcon.png";
                            break;

                        case "4":
                            // Shutdown 2 sev
                            GenSetStatus = Helper.Common.GetResourceData.GetResourceValueFromAppData("gensetstatus_Fault");
                            GenSetStatusIcon = "FaultShutdownIcon.png";
                            break;

                        default:
                            GenSetStatus = Helper.Common.GetResourceData.GetResourceValueFromAppData("UnKnown");
                            GenSetStatusIcon = "UnknownStatusIcon.png";
                            break;
                    }

                    // For Arrow Unit if back end communication is not working
                    if (gensetDetail.Status == OperationalStatus.Offline || gensetDetail.Status == OperationalStatus.Unknown)
                    {
                        // Offline shows the Offline text with the unknown-asset icon, while
                        // Unknown keeps the UnKnown text and icon. Either one replaces every
                        // status, control and icon value set above and turns standby off, still
                        // under the raised flag.
                        var tempSTatus = Helper.Common.GetResourceData.GetResourceValueFromAppData("UnKnown");
                        var tempIcon = "UnknownStatusIcon.png";
                        if (gensetDetail.Status == OperationalStatus.Offline)
                        {
                            tempSTatus = Helper.Common.GetResourceData.GetResourceValueFromAppData("Offline");
                            tempIcon = "arrow_unknown_asset_icon.png";
                        }
                        AssetIconState = tempSTatus;
                        GenSetStatus = tempSTatus;
                        GenSetStatusIcon = tempIcon;
                        ControlStateIcon = tempIcon;
                        ControlState = tempSTatus;
                        IsStandByEnabled = false;
                        IsStandBy = false;
                    }
                    isBackendStandByUpdate = false;
                }
                else
                {
                    // With no telemetry every display field falls back to UnKnown, or to Offline
                    // when the backend reports the asset offline, and the standby switch is
                    // disabled.
                    var tempSTatus = Helper.Common.GetResourceData.GetResourceValueFromAppData("UnKnown");
                    var tempIcon = "UnknownStatusIcon.png";
                    if (gensetDetail != null && gensetDetail.Status == OperationalStatus.Offline)
                    {
                        tempSTatus = Helper.Common.GetResourceData.GetResourceValueFromAppData("Offline");
                        tempIcon = "arrow_unknown_asset_icon.png";
                    }
                    AssetIconState = tempSTatus;
                    GenSetStatus = tempSTatus;
                    GenSetStatusIcon = tempIcon;
                    ControlStateIcon = tempIcon;
                    ControlState = tempSTatus;
                    IsStandByEnabled = false;
                    IsStandBy = false;
                }
                // Lowered on every path out of the kind check.
                isBackendStandByUpdate = false;
            }
        }

        /// <summary>
        /// To Set Genset Icons once after user click into this page only else using signalR
        /// </summary>
        /// <param name="gensetDetail">Gets the detail of selected asset from api</param>
        private void SetGensetIcons(AssetDetailModel gensetDetail, bool IsPS0600 = false)
        {
            // Gets and Sets the Control State Value and icon
            SetControlIcon(gensetDetail);

            // Gets and Sets the Generator Status Value and icon
            switch (gensetDetail.Status)
            {
                // This switch runs after SetControlIcon so that Offline and Unknown can overwrite
                // the control state it set. Fault, Normal and Warning change only the icon,
                // because GetHeaderGenset has already set the GenSetStatus text for them.
                case OperationalStatus.Fault:
                    GenSetStatusIcon = "FaultShutdownIcon.png";
                    break;

                case OperationalStatus.Normal:
                    GenSetStatusIcon = "NoFaultStatusIcon.png";
                    break;

                // In the case of Genset Offline & Unknown Capability the control state and icon will change
                case OperationalStatus.Offline:
                    ControlStateIcon = "arrow_unknown_asset_icon.png";
                    ControlState = AppData.ResourceManager.GetString("Offline", new System.Globalization.CultureInfo(App.LanguagePreference));
                    GenSetStatus = AppData.ResourceManager.GetString("Offline", new System.Globalization.CultureInfo(App.LanguagePreference));
                    GenSetStatusIcon = "arrow_unknown_asset_icon.png";
                    break;

                // In the case of Genset Offline & Unknown Capability the control state and icon will change
                case OperationalStatus.Unknown:
                    ControlStateIcon = "UnknownStatusIcon.png";
                    ControlState = AppData.ResourceManager.GetString("UnKnown", new System.Globalization.CultureInfo(App.LanguagePreference));
                    GenSetStatus = AppData.ResourceManager.GetString("UnKnown", new System.Globalization.CultureInfo(App.LanguagePreference));
                    GenSetStatusIcon = "UnknownStatusIcon.png";
                    break;

                case OperationalStatus.Warning:
                    GenSetStatusIcon = "WarningStatusIcon.png";
                    break;

                default:
                    GenSetStatusIcon = "UnknownStatusIcon.png";
                    break;
            }
        }

        /// <summary>
        /// Sets the Control State
        /// </summary>
        /// <param name="gensetDetail"></param>
        private void SetControlIcon(AssetDetailModel gensetDetail)
        {
            // Maps the controlstate telemetry string to an icon and a localized text. The string
            // switch is an exact, case-sensitive match, so any spelling not listed falls to the
            // unknown default. Without telemetry both values stay null and are written as null for
            // non-PS0600 assets.
            string controlStateIcon = null;
            string controlState = null;

            // Condition to check the control state in the telemetry is null/empty/in telemetry, then set the Control State for Generator
            if (gensetDetail.LastTelemetry != null)
            {
                switch (GetPropertyValueAsString(gensetDetail, "controlstate"))
                {
                    case "Running":
                        controlStateIcon = "RunningIcon.png";
                        controlState = Helper.Common.GetResourceData.GetResourceValueFromGenSetData("Running");
                        break;

                    case "Stopped":
                        controlStateIcon = "StoppedIcon.png";
                        controlState = Helper.Common.GetResourceData.GetResourceValueFromAppData("Stopped");
                        break;

                    case "Pending":
                        controlStateIcon = "StartPendingIcon.png";
                        // The start and pending texts are joined directly; no separator is added
                        // here.
                        controlState = Helper.Common.GetResourceData.GetResourceValueFromAppData("Start") + Helper.Common.GetResourceData.GetResourceValueFromAppData("Pending");
                        break;

                    case "Warmup":
                        controlStateIcon = "WarmUpAtIdleIcon.png";
                        controlState = Helper.Common.GetResourceData.GetResourceValueFromAppData("Warm_Up");
                        break;

                    case "CoolDownRated":
                        controlStateIcon = "CooldownAtRatedIcon.png";
                        controlState = Helper.Common.GetResourceData.GetResourceValueFromAppData("CoolDown_At_Rated");
                        break;

                    case "CoolDownIdle":
                        controlStateIcon = "CooldownAtIdleIcon.png";
                        controlState = Helper.Common.GetResourceData.GetResourceValueFromAppData("CoolDown_At_Idle");
                        break;

                    default:
                        controlStateIcon = "UnknownStatusIcon.png";
                        controlState = Helper.Common.GetResourceData.GetResourceValueFromAppData("UnKnown");
                        break;
                }
            }
            // For PowerSuite 0600(PS0600) assets checking the Value of the AssetTypeGlobal which set by Card.
            if (AssetTypeGlobal == AssetType.PS0600)
            {
                // For PS0600 the generator control-state text goes to AssetIconState, and
                // ControlState and ControlStateIcon show the transfer switch state instead. The
                // icon name is the enum value's ToString, and a null result from
                // TransferSwitchCommon falls back to UnKnown.
                this.AssetIconState = controlState;
                TransferSwitchCommon transferSwitchCommon = new TransferSwitchCommon();
                TransferSwitchControlStateModel transferSwitchControlState = transferSwitchCommon.GetTransferSwitchControlState(gensetDetail, IsPS0600);
                if (transferSwitchControlState != null)
                {
                    this.ControlStateIcon = transferSwitchControlState.TransferSwitchControlState.ToString();
                    this.ControlState = transferSwitchControlState.TransferSwitchStatusText;
                }
                else
                {
                    this.ControlStateIcon = "UnknownStatusIcon.png";
                    this.ControlState = Helper.Common.GetResourceData.GetResourceValueFromAppData("UnKnown");
                }
            }
            else
            {
                this.ControlStateIcon = controlStateIcon;
                this.ControlState = controlState;
            }
        }

        /// <summary>
        /// Enables the Command Buttons if the Genset is available
        /// </summary>
        /// <param name="IsEnable"></param>
        private void SetAllCommandButtons(bool IsEnable)
        {
            // Touches exactly these four flags. The exercise schedule button and the standby
            // switch are managed elsewhere.
            IsStartStopEnable = IsEnable;
            IsFaultEnable = IsEnable;
            IsArrowStartStopEnable = IsEnable;
            IsArrowExcerciseBtnEnabled = IsEnable;
        }

        /// <summary>
        /// To set headers button enable or not depends on status and capability
        /// </summary>
        /// <param name="gensetDetail">Gets the detail of selected asset from api</param>
        /// <param name="commandsList">Gets the commands list from API from asset</param>
        private void SetCommandButtons(AssetDetailModel gensetDetail, List<CommandModel> commandsList)
        {
            try
            {
                // An asset that is Offline or Unknown, or offers no commands, gets all four
                // command buttons disabled and keeps its previous UpdateTime stamp.
                if (gensetDetail.Status.Equals(OperationalStatus.Offline) || gensetDetail.Status.Equals(OperationalStatus.Unknown) || commandsList.Count == 0)
                {
                    SetAllCommandButtons(false);
                    return;
                }

                CommandModel commandVisibility = null;

                if (!IsArrowGenSet)
                {
                    // Commands are matched by a substring of the lowercased name, taking the first
                    // hit. When nothing matches, the flag keeps its current value, which is false
                    // after a non-SignalR load because GetHeaderGenset disabled all buttons first.
                    if (IsStartTextVisible)
                    {
                        commandVisibility = commandsList.Where(x => x.CommandString.ToLower().Contains("start")).FirstOrDefault();
                    }
                    else
                    {
                        commandVisibility = commandsList.Where(x => x.CommandString.ToLower().Contains("stop")).FirstOrDefault();
                    }

                    if (commandVisibility != null)
                    {
                        IsStartStopEnable = commandVisibility.IsEnabled;
                    }

                    // The fault command is looked up the same way, independently of the start/stop
                    // choice.
                    commandVisibility = commandsList.Where(x => x.CommandString.ToLower().Contains("fault")).FirstOrDefault();
                    if (commandVisibility != null)
                    {
                        IsFaultEnable = commandVisibility.IsEnabled;
                    }
                }
                else
                {
                    // Exact lowercase names are used here. The button is enabled when startgenset
                    // or stopgenset is offered and enabled and the unit reports remote enable "1".
                    // This replaces the value computed in GetHeaderGenset.
                    IsArrowStartStopEnable = (commandsList.Where(d => d.CommandString.ToLower() == "startgenset" && d.IsEnabled).Any() || commandsList.Where(d => d.CommandString.ToLower() == "stopgenset" && d.IsEnabled).Any()) && gensetDetail.LastTelemetry.Properties.Where(d => d.Name.Equals("isremoteenabled", StringComparison.OrdinalIgnoreCase) && (string)d.Value == "1").Any();

                    // Setting the label and button clickable status for Exercise button
                    SetArrowExerciseButton(gensetDetail, commandsList);
                }
                UpdateTime = string.Format(AppData.ResourceManager.GetString("Updated_at", new System.Globalization.CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
            }
            catch (Exception Ex)
            {
                ExceptionModel exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "GensetDataViewModel:SetCommandButtons",
                    ExceptionMessage = "Exception occured while Setting Command Buttons from Commands",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                SetAllCommandButtons(false);
                App.DataAnalyticsServiceHandle.SendErrors(Ex, DateTime.Now);
                // The buttons are disabled and the failure logged before rethrowing, so the catch
                // in GetHeaderGenset also shows the error banner.
                throw;
            }
        }

        /// <summary>
        /// Sets the button and label for Exercise
        /// </summary>
        /// <param name="gensetDetail"></param>
        /// <param name="commandsList"></param>
        private void SetArrowExerciseButton(AssetDetailModel gensetDetail, List<CommandModel> commandsList)
        {
            // check condition to start/trigger exercise
            if (gensetDetail.LastTelemetry.Properties.Where(d => d.Name.Equals("isexercising", StringComparison.OrdinalIgnoreCase) && (string)d.Value == "0").Any())
            {
                // An isexercising value of "0" makes the button offer Exercise Now; any other
                // value, or a missing property, makes it offer Stop Exercise. Starting also
                // requires that faulttype is not "4", while stopping does not. In both cases the
                // cached conditions leave out standby, and the button is enabled only when
                // isstandbyenabled is also "1".
                ArrowExerciseText = Helper.Common.GetResourceData.GetResourceValueFromAppData("Exercise_Now");
                isArrowExerciseAllEnableStatusOk = gensetDetail.Status != OperationalStatus.Offline && gensetDetail.Status != OperationalStatus.Unknown && commandsList.Where(d => d.CommandString.Equals("startexercise", StringComparison.OrdinalIgnoreCase) && d.IsEnabled).Any() && gensetDetail.LastTelemetry.Properties.Where(d => d.Name.Equals("isremoteenabled", StringComparison.OrdinalIgnoreCase) && (string)d.Value == "1").Any() && GetPropertyValueAsString(gensetDetail, "faulttype") != "4";
                //check condition to enable or disable
                IsArrowExcerciseBtnEnabled = isArrowExerciseAllEnableStatusOk && gensetDetail.LastTelemetry.Properties.Where(d => d.Name.Equals("isstandbyenabled", StringComparison.OrdinalIgnoreCase) && (string)d.Value == "1").Any();
            }
            else
            {
                ArrowExerciseText = Helper.Common.GetResourceData.GetResourceValueFromAppData("Stop_Exercise");
                isArrowExerciseAllEnableStatusOk = gensetDetail.Status != OperationalStatus.Offline && gensetDetail.Status != OperationalStatus.Unknown && commandsList.Where(d => d.CommandString.Equals("stopexercise", StringComparison.OrdinalIgnoreCase) && d.IsEnabled).Any() && gensetDetail.LastTelemetry.Properties.Where(d => d.Name.Equals("isremoteenabled", StringComparison.OrdinalIgnoreCase) && (string)d.Value == "1").Any();
                //check condition to enable or disable
                IsArrowExcerciseBtnEnabled = isArrowExerciseAllEnableStatusOk && gensetDetail.LastTelemetry.Properties.Where(d => d.Name.Equals("isstandbyenabled", StringComparison.OrdinalIgnoreCase) && (string)d.Value == "1").Any();
            }
            // Depends only on the setexerciseschedule command, not on the asset's status.
            IsArrowExcerciseScheduleEnabled = commandsList.Where(d => d.CommandString.Equals("setexerciseschedule", StringComparison.OrdinalIgnoreCase) && d.IsEnabled).Any();
            return;
        }

        #endregion GenSetData

        private async Task OnInvokeHeaderRefreshCommand()
        {
            try
            {
                // Reloads what the current page shows. While the no-connection banner is visible
                // nothing is reloaded and the banner stays; any other banner is hidden before the
                // reload. IsHeaderBusy blocks further refreshes until a one-shot two-second timer
                // clears it.
                if (IsHeaderBusy)
                {
                    return;
                }
                IsHeaderBusy = true;

                if (!ErrorHeader.Equals(Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")) || !IsErrorVisible)
                {
                    IsErrorVisible = false;
                    if (CurrentPage == PageIdentifier.GeneratorSet)
                    {
                        await GetHeaderGenset(GensetDetails);
                    }
                    if (CurrentPage == PageIdentifier.GenSetNamePlate)
                    {
                        await GetGensetLocationAsync(GensetDetails);
                    }
                    if (CurrentPage == PageIdentifier.GenSetMaintenance)
                    {
                        await GetMaintenanceDataAsync(GensetDetails);
                    }
                }
                // Returning false stops the timer after its first tick.
                Device.StartTimer(TimeSpan.FromSeconds(2), () =>
                {
                    IsHeaderBusy = false;
                    return false;
                });
            }
            catch (Exception Ex)
            {
                App.DataAnalyticsServiceHandle.SendErrors(Ex, DateTime.Now);
            }

            return;
        }

        private async Task canScheduleExercise()
        {
            // && binds tighter than ||, so the tab is added when cloud configuration is enabled
            // and the asset has the ScheduleExercise capability, or whenever the asset is Arrow.
            // An Arrow unit without cloud configuration therefore still gets the tab.
            // SegmentHeaderTemplateData and NewExcerciseSchedulerHeaderTemplate must exist before
            // this runs.
            try
            {
                await App.UpdateAuthTokenIfExpired();
                var asset = await App.User.Assets.GetDetailAsync(AssetId);
                if (asset.CloudConfigurationEnabled && asset.Capabilities.Any(s => s.Equals("ScheduleExercise", StringComparison.OrdinalIgnoreCase)) || IsArrowGenSet)
                {
                    exerciseScheduleCapability = true;
                    SegmentHeaderTemplateData.Add(NewExcerciseSchedulerHeaderTemplate);
                }
                else
                {
                    exerciseScheduleCapability = false;
                    if (SegmentHeaderTemplateData.Contains(NewExcerciseSchedulerHeaderTemplate))
                    {
                        SegmentHeaderTemplateData.Remove(NewExcerciseSchedulerHeaderTemplate);
                    }
                }
            }
            catch (WebApiProxyResponseException webApiEx)
            {
                // As in the count loader, a 401 response is logged without a banner, and any other
                // status shows the generic error.
                if (webApiEx.StatusCode != System.Net.HttpStatusCode.Unauthorized)
                {
                    ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;
                }
                ExceptionModel exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "GenSetDataViewModel:GetNewNotificationCount",
                    ExceptionMessage = "Exception occured while geting genset event count",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(webApiEx, DateTime.Now);
            }
            catch (Exception Ex)
            {
                ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;

                ExceptionModel exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "GenSetDataViewModel:GetNewNotificationCount",
                    ExceptionMessage = "Exception occured while geting genset event count",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(Ex, DateTime.Now);
            }
        }

        #region Events

        /// <summary>
        /// OnInvokeRefreshCommand for refreshing the view in Xamarin
        /// </summary>
        private void OnInvokeRefreshCommand()
        {
            try
            {
                // Pull-to-refresh for the event tabs. The counts load in the background through
                // NotifyTaskCompletion, so IsBusy is true only while the two requests are being
                // started. ChangeCanExecute after each change makes the command re-read !IsBusy.
                if (IsBusy)
                {
                    return;
                }
                IsBusy = true;
                RefreshCommand.ChangeCanExecute();

                // The same rule as the header refresh: a visible no-connection banner suppresses
                // the reload.
                if (!ErrorHeader.Equals(Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")) || !IsErrorVisible)
                {
                    IsErrorVisible = false;
                    // Needs the templates created by SetGenSetEventsView.
                    acknowledgedHeaderTemplate.TaskHeaderNotificationCount = new NotifyTaskCompletion<string>(GetNotificationCount(false));
                    newNotificationHeaderTemplate.TaskHeaderNotificationCount = new NotifyTaskCompletion<string>(GetNotificationCount(true));
                }
                IsBusy = false;
                RefreshCommand.ChangeCanExecute();
            }
            catch (Exception Ex)
            {
                App.DataAnalyticsServiceHandle.SendErrors(Ex, DateTime.Now);
            }
        }

        #endregion Events

        #region ExerciseScheduler

        /// <summary>
        /// Property to Click a Button and call method
        /// </summary>
        public RelayCommand<object> InvokeArrowExerciseSchedule
        {
            get
            {
                return new RelayCommand<object>(OnInvokeArrowExerciseSchedule);
            }
        }

        /// <summary>
        /// Button Click method to handle the Arrow Exercise features
        /// </summary>
        /// <param name="obj"></param>
        private async void OnInvokeArrowExerciseSchedule(object obj)
        {
            try
            {
                // Disabled first so it cannot be tapped twice. It is enabled again after a stop
                // command, in the catch, and by either dialog callback.
                IsArrowExcerciseBtnEnabled = false;
                // The button text decides the action. Exercise Now asks for confirmation first;
                // any other text sends StopExercise directly and switches the text back.
                if (ArrowExerciseText.Equals(Helper.Common.GetResourceData.GetResourceValueFromAppData("Exercise_Now")))
                {
                    InvokeDialog();
                    return;
                }

                await App.User.Assets.SendCommandAsync(AssetId, ArrowCommands.StopExercise());
                ArrowExerciseText = Helper.Common.GetResourceData.GetResourceValueFromAppData("Exercise_Now");
                IsArrowExcerciseBtnEnabled = true;
            }
            catch (Exception Ex)
            {
                IsArrowExcerciseBtnEnabled = true;
                ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;

                ExceptionModel exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "ExerciseScheduleViewModel:OnInvokeArrowExerciseSchedule",
                    ExceptionMessage = "Exception occured while Sending Exercise Commands for Arrow",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(Ex, DateTime.Now);
            }
        }

        /// <summary>
        /// Method to Invoke pop up to Exercise Now
        /// </summary>
        private void InvokeDialog()
        {
            // Arrow Exercise Pop up
            string popUpTitle = Helper.Common.GetResourceData.GetResourceValueFromAppData("Confirmation_Message");
            string popUptext = Helper.Common.GetResourceData.GetResourceValueFromAppData("Start_Generator_with_No_load");
            // On confirmation the dialog sends StartExercise, switches the text to Stop Exercise
            // and records success; on cancel it only re-enables the button. The try covers setting
            // up the dialog, and the catch re-enables the button and rethrows to
            // OnInvokeArrowExerciseSchedule, whose catch shows the error banner.
            try
            {
                string ok = Helper.Common.GetResourceData.GetResourceValueFromAppData("OK");
                string no = Helper.Common.GetResourceData.GetResourceValueFromAppData("Cancel");
                DependencyService.Get<IDialogService>().ShowConfirmDialog(popUpTitle, popUptext, ok, no,
                    async () =>
                    {
                        await App.User.Assets.SendCommandAsync(AssetId, ArrowCommands.StartExercise());
                        ArrowExerciseText = Helper.Common.GetResourceData.GetResourceValueFromAppData("Stop_Exercise");
                        IsArrowExcerciseBtnEnabled = true;
                        App.DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_ACTION_EXERCISE_SCHEDULE_NOW__ARROW, EventActions.SUCCESS);
                    }
                    , () => { IsArrowExcerciseBtnEnabled = true; });
            }
            catch (Exception)
            {
                IsArrowExcerciseBtnEnabled = true;
                throw;
            }
        }

        #endregion ExerciseScheduler
    }
}
