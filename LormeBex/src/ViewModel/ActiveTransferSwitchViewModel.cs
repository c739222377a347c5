/*
 * Backs four screens for one transfer switch or master control asset: a status view, an events
 * view, a data view and a nameplate view, chosen by the PageIdentifier passed to the constructor.
 * The constructor copies the asset details and runs the setup for that page, and the setup starts
 * service loads without awaiting them. Each load checks the network, refreshes the auth token and
 * calls App.User.Assets. On failure it sets ErrorHeader, ErrorText and IsErrorVisible, saves an
 * ExceptionModel and reports to analytics. ErrorHeader and IsErrorVisible together decide whether
 * a manual refresh runs, and IsStartTextVisible carries the start/stop choice from the status load
 * to SetCommandButtons. Live telemetry from OpenAsset reruns the status load on the main thread.
 */
using Torlalor.PowerCommand.MobileClient;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.AspNet.SignalR.Client.Hubs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using ACMP = Torlalor.PowerCommand.MobileClient;

namespace LormeBex.ViewModel
{
    /// <summary>
    /// Properties whose setters call MVVM Light's Set raise PropertyChanged only when the value
    /// changes. AssetType, AssetKind, AssetName and AssetId assign their fields directly, so later
    /// changes to them are not pushed to bound views.
    /// </summary>
    public class ActiveTransferSwitchViewModel : ViewModelBase
    {
        #region "Private Members"
        private bool _isBusy;
        private bool _isHeaderBusy;
        private string _dataType1;
        private string _dataType2;
        private string _dataType3;
        private string _dataType4;
        private string _dataType5;
        private Helper.Enum.AssetType _assetType;
        /// <summary>
        /// Starts equal to the ConnectionHeader resource, the same text both refresh commands
        /// compare against. Because IsErrorVisible starts false, this initial value alone does not
        /// block a refresh.
        /// </summary>
        private string _errorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
        private string _errorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
        /// <summary>
        /// Set once in the constructor. It picks the setup to run, the data
        /// OnInvokeATSRefreshCommand reloads, and whether OpenAsset subscribes to telemetry.
        /// </summary>
        private Helper.Enum.PageIdentifier CurrentPage;
        private ObservableCollection<Model.HeaderTemplate> _segmentHeaderTemplate;
        private bool _isErrorVisible;
        private bool _isStartStopEnable;
        private bool _isStartStopVisible;
        private bool _isFaultEnable;
        /// <summary>
        /// Written by GetTransferSwitchDataAsync from the TestCommand telemetry and read by
        /// SetCommandButtons to choose between the start and the stop command. The status load must
        /// set it before SetCommandButtons runs.
        /// </summary>
        bool IsStartTextVisible;
        /// <summary>
        /// Backing field for ATSRefreshCommand, created on first read.
        /// </summary>
        Command aTSRefreshCommand;
        private ACMP.Models.AssetKind _assetKind;
        private string _status;
        private string _statusIcon;
        public List<Model.AssetDataAnnunciatorItemDetail> _annunciatorLocalList = new List<Model.AssetDataAnnunciatorItemDetail>();
        private ObservableCollection<Model.HeaderTemplate> _headerTemplate;
        private string _assetName;
        private string _description;
        private string _serialNo;
        private string _control;
        private string _location;
        private string _siteName;
        private string _updateTime;
        private string _updateCountTime;
        private string _model;
        private bool _isTransferSwitcDataVisible;
        private bool _isNotificationVisible;
        private bool _isNamePlateVisible;
        private string _transferSwitchIcon;
        private string _transferSwitchControlStateIcon;
        private string _transferSwitchControlStateText;
        private string _transferSwitchText;
        private Guid _assetId;
        /// <summary>
        /// True while a telemetry-triggered reload is running. SignalRRefresh drops updates that
        /// arrive meanwhile; it does not queue them.
        /// </summary>
        bool isRefreshing;
        #endregion

        #region "Constructors"
        /// <summary>
        /// Copies the identity fields first because every setup method and later load reads AssetId
        /// or AssetKind from this instance.
        /// </summary>
        public ActiveTransferSwitchViewModel(Model.SingleAssetDetails assetDetails, Helper.Enum.PageIdentifier page, Helper.Enum.AssetType assetType = Helper.Enum.AssetType.ATS)
        {
            // Resolved before any setup runs, because each load calls InternetConnectionStatus on
            // it before contacting the service.
            DeviceNetwork = DependencyService.Get<Helper.DependencyInterface.INetwork>();
            SiteId = assetDetails.SiteID;
            SiteName = assetDetails.SiteName;
            AssetId = assetDetails.AssetId;
            AssetName = assetDetails.AssetName;
            AssetKind = assetDetails.AssetKind;
            CurrentPage = page;
            // Both timestamps show a loading text until SetCommandButtons and GetNotificationCount
            // replace them with their "Updated at" times.
            UpdateTime = Helper.ResourceData.AssetsData.ResourceManager.GetString("LoadingData", new CultureInfo(App.LanguagePreference));
            UpdateCountTime = Helper.ResourceData.AssetsData.ResourceManager.GetString("LoadingData", new CultureInfo(App.LanguagePreference));
            // Each page gets only the setup it binds to. The data page also builds the
            // New/Acknowledged headers, so its counts load too. Any other PageIdentifier value
            // runs no setup and leaves every header template null.
            switch (page)
            {
                case Helper.Enum.PageIdentifier.ActiveTransferSwitch:
                    SetActiveTransferSwitchView(assetDetails);
                    break;
                case Helper.Enum.PageIdentifier.ActiveTransferSwitchEvents:
                    SetActiveTransferSwitchEvents(assetDetails);
                    break;
                case Helper.Enum.PageIdentifier.ActiveTransferSwitchData:
                    SetActiveTransferSwitchData(AssetKind);
                    SetActiveTransferSwitchEvents(assetDetails);
                    break;
                case Helper.Enum.PageIdentifier.ActiveTransferSwitchNamePlate:
                    SetActiveTransferSwitchNamePlate(assetDetails);
                    break;
            }
            // RefreshEventCounts is static, so this replaces whatever delegate an earlier instance
            // stored; invoking it reloads the counts of the most recently constructed view model.
            // Its target uses the New and Acknowledged header templates, which are assigned only
            // on the events, data and nameplate pages.
            RefreshEventCounts = TransferSwitchNotificationOnAppearMessageCount;
            // The page sends itself under this message name when its binding context changes. The
            // stored page is later used to show the NotInAuto confirmation alert in
            // StartStopClickedMethodAsync.
            MessagingCenter.Subscribe<Page>(this, "BindingContextChanged.ActiveTransferSwitchViewModel", (sender) =>
            {
                ViewPage = sender;
            });

            // Allows the first start/stop tap. StartStopClickedMethodAsync clears it while a
            // request is in progress and sets it back when done.
            IsClicked = true;
        }
        #endregion

        #region "Properties"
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
            get { return _isHeaderBusy; }
            set
            {
                Set(ref _isHeaderBusy, value);
            }
        }

        /// <summary>
        /// Created on first read and cached. Its CanExecute reads IsHeaderBusy, and the handler
        /// also checks the flag itself.
        /// </summary>
        public Command ATSRefreshCommand
        {
            get
            {
                return aTSRefreshCommand ?? (aTSRefreshCommand = new Command(async () => await OnInvokeATSRefreshCommand(),
                                                                  () => !IsHeaderBusy));
            }
        }

        /// <summary>
        /// Reloads the status data or the nameplate data for the current page, then keeps
        /// IsHeaderBusy set for two more seconds so the header refresh cannot be retriggered at
        /// once.
        /// </summary>
        private async Task OnInvokeATSRefreshCommand()
        {
            try
            {
                // Second check for the case where the command runs although a reload is still
                // going.
                if (IsHeaderBusy)
                    return;
                IsHeaderBusy = true;
                // Skips the reload only while the no-connection error is on screen: with
                // ErrorHeader equal to the ConnectionHeader text and IsErrorVisible true, both
                // tests fail. A visible generic error, whose header comes from "ErrorHeader",
                // still allows the reload and is hidden first.
                if (!ErrorHeader.Equals(Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")) || !IsErrorVisible)
                {
                    IsErrorVisible = false;
                    // Only the status and nameplate pages reload here; on the events and data
                    // pages the command just toggles the busy flag.
                    if (CurrentPage == Helper.Enum.PageIdentifier.ActiveTransferSwitch)
                        await GetTransferSwitchDataAsync(false);
                    if (CurrentPage == Helper.Enum.PageIdentifier.ActiveTransferSwitchNamePlate)
                        await GetTransferSwitchLocationDataAsync();
                }
                // The callback returns false, so the Xamarin.Forms timer fires once, two seconds
                // after the awaited reload finished.
                Device.StartTimer(TimeSpan.FromSeconds(2), () =>
                 {
                     IsHeaderBusy = false;
                     return false;
                 });
            }
            catch (Exception ex)
            {
                // Errors here are only sent to analytics; no error text is shown to the user.
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
            }
        }

        private Command refreshCommand;
        /// <summary>
        /// Refresh for the event counts, cached on first read, with CanExecute tied to IsBusy.
        /// </summary>
        public Command RefreshCommand
        {
            get
            {
                return refreshCommand ?? (refreshCommand = new Command(async () => await OnInvokeATSEventsRefreshCommand(),
                                                                  () => !IsBusy));
            }
        }

        /// <summary>
        /// Restarts both count requests the same way SetActiveTransferSwitchEvents does, replacing
        /// the tasks bound to the New and Acknowledged headers.
        /// </summary>
        private async Task OnInvokeATSEventsRefreshCommand()
        {
            try
            {
                if (IsBusy)
                    return;
                IsBusy = true;
                // ChangeCanExecute makes bound controls query CanExecute again, which now returns
                // false because IsBusy is set.
                RefreshCommand.ChangeCanExecute();
                // Same skip rule as the header refresh: no counts are fetched while the
                // no-connection error is visible.
                if (!ErrorHeader.Equals(Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")) || !IsErrorVisible)
                {
                    IsErrorVisible = false;
                    // The count tasks are wrapped for binding and not awaited here, so the method
                    // continues while the requests run.
                    acknowledgedHeaderTemplate.TaskHeaderNotificationCount = new Helper.Common.NotifyTaskCompletion<string>(GetNotificationCount(false));
                    newNotificationHeaderTemplate.TaskHeaderNotificationCount = new Helper.Common.NotifyTaskCompletion<string>(GetNotificationCount(true));
                    // A handler is attached to every new wrapper this method creates.
                    newNotificationHeaderTemplate.TaskHeaderNotificationCount.PropertyChanged += newNotificationHeaderTemplate_PropertyChanged;
                }
                // Runs right after the requests were started, not after they have finished.
                IsBusy = false;
                RefreshCommand.ChangeCanExecute();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Acts only when the sender is a NotifyTaskCompletion over
        /// ObservableCollection&lt;string&gt;. In that case it clears IsBusy whenever the wrapped
        /// task is faulted, cancelled or not yet completed.
        /// </summary>
        private void newNotificationHeaderTemplate_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is Helper.Common.NotifyTaskCompletion<ObservableCollection<string>> notifyTaskCompletion))
            {
                return;
            }
            if (notifyTaskCompletion.IsFaulted || notifyTaskCompletion.IsNotCompleted || notifyTaskCompletion.IsCanceled)
            {
                IsBusy = false;
            }

        }

        /// <summary>
        /// The expression body builds a new RelayCommand on every read of this property.
        /// </summary>
        public RelayCommand<object> InvokeStartStopClicked => new RelayCommand<object>(OnInvokeStartStopClicked);

        /// <summary>
        /// DataType1 to DataType5 hold the localized section titles chosen by
        /// SetActiveTransferSwitchData.
        /// </summary>
        public string DataType1
        {
            get { return _dataType1; }
            set { Set(ref _dataType1, value); }
        }
        public string DataType2
        {
            get { return _dataType2; }
            set { Set(ref _dataType2, value); }
        }
        public string DataType3
        {
            get { return _dataType3; }
            set { Set(ref _dataType3, value); }
        }
        public string DataType4
        {
            get { return _dataType4; }
            set { Set(ref _dataType4, value); }
        }
        public string DataType5
        {
            get { return _dataType5; }
            set { Set(ref _dataType5, value); }
        }


        /// <summary>
        /// Plain setter. Written by SetActiveTransferSwitchData and again by each status load,
        /// based on the kind the service reports.
        /// </summary>
        public Helper.Enum.AssetType AssetType
        {
            get { return _assetType; }
            set
            {
                _assetType = value;
            }
        }

        /// <summary>
        /// The three segment headers built by SetActiveTransferSwitchView, added in Events, Data,
        /// Nameplate order.
        /// </summary>
        public Model.HeaderTemplate NewEventHeaderTemplate { get; set; }
        public Model.HeaderTemplate NewDataHeaderTemplate { get; set; }
        public Model.HeaderTemplate NewNameplateHeaderTemplate { get; set; }
        /// <summary>
        /// Segment list for the status page. Only SetActiveTransferSwitchView fills it, so it is
        /// null on the other pages.
        /// </summary>
        public ObservableCollection<Model.HeaderTemplate> SegmentHeaderTemplateData
        {
            get { return _segmentHeaderTemplate; }
            set
            {
                Set(ref _segmentHeaderTemplate, value);
            }
        }

        /// <summary>
        /// Resolved from DependencyService in the constructor and used by every load for the
        /// reachability check.
        /// </summary>
        public Helper.DependencyInterface.INetwork DeviceNetwork { get; set; }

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

        public bool IsErrorVisible
        {
            get { return _isErrorVisible; }
            set { Set(ref _isErrorVisible, value); }
        }

        public ObservableCollection<Model.DataAlternatorItemDetail> DefaultLoadDataItemDetails { get; set; }

        public List<Model.SingleSiteNotificationItemHeader> Records { get; set; }

        /// <summary>
        /// The New and Acknowledged headers. Within this class they are assigned only by
        /// SetActiveTransferSwitchEvents, so they stay null on the status page.
        /// </summary>
        public Model.HeaderTemplate newNotificationHeaderTemplate { get; set; }
        public Model.HeaderTemplate acknowledgedHeaderTemplate { get; set; }
        public bool IsStartStopEnable
        {
            get { return _isStartStopEnable; }
            set { Set(ref _isStartStopEnable, value); }
        }

        public bool IsStartStopVisible
        {
            get { return _isStartStopVisible; }
            set { Set(ref _isStartStopVisible, value); }
        }

        public bool IsFaultEnable
        {
            get { return _isFaultEnable; }
            set { Set(ref _isFaultEnable, value); }
        }
        /// <summary>
        /// Set by the BindingContextChanged message subscription in the constructor; null until
        /// that message arrives.
        /// </summary>
        public Page ViewPage { get; set; }
        /// <summary>
        /// Gate for start/stop: false while one start/stop request is being handled.
        /// </summary>
        public bool IsClicked { get; set; }
        /// <summary>
        /// Set by GetNotificationCount to the most recently fetched acknowledged and unacknowledged
        /// counts.
        /// </summary>
        public int AckCount { get; set; }
        public int NewCount { get; set; }

        public Torlalor.PowerCommand.MobileClient.Models.AssetKind AssetKind
        {
            get
            {
                return _assetKind;
            }

            set
            {
                _assetKind = value;
            }
        }

        public string Status
        {
            get { return _status; }
            set { Set(ref _status, value); }
        }

        public string StatusIcon
        {
            get { return _statusIcon; }
            set { Set(ref _statusIcon, value); }
        }

        public ObservableCollection<Model.HeaderTemplate> HeaderTemplateData
        {
            get { return _headerTemplate; }
            set
            {
                Set(ref _headerTemplate, value);
            }
        }

        public string AssetName
        {
            get
            {
                return _assetName;
            }

            set
            {
                _assetName = value;
            }
        }

        public Guid SiteId { get; set; }
        public string Description
        {
            get { return _description; }
            set { Set(ref _description, value); }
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

        public string UpdateTime
        {
            get { return _updateTime; }
            set { Set(ref _updateTime, value); }
        }
        public string UpdateCountTime
        {
            get { return _updateCountTime; }
            set { Set(ref _updateCountTime, value); }
        }
        public string Model
        {
            get { return _model; }
            set { Set(ref _model, value); }
        }
        public bool IsTransferSwitchDataVisible
        {
            get { return _isTransferSwitcDataVisible; }
            set { Set(ref _isTransferSwitcDataVisible, value); }
        }
        public bool IsNotificationVisible
        {
            get { return _isNotificationVisible; }
            set { Set(ref _isNotificationVisible, value); }
        }
        public bool IsNamePlateVisible
        {
            get { return _isNamePlateVisible; }
            set { Set(ref _isNamePlateVisible, value); }
        }
        public string TransferSwitchIcon
        {
            get { return _transferSwitchIcon; }
            set { Set(ref _transferSwitchIcon, value); }
        }
        public string TransferSwitchControlStateIcon
        {
            get { return _transferSwitchControlStateIcon; }
            set { Set(ref _transferSwitchControlStateIcon, value); }
        }
        public string TransferSwitchControlStateText
        {
            get { return _transferSwitchControlStateText; }
            set { Set(ref _transferSwitchControlStateText, value); }
        }
        public string TransferSwitchText
        {
            get { return _transferSwitchText; }
            set { Set(ref _transferSwitchText, value); }
        }

        public Guid AssetId
        {
            get { return _assetId; }
            set { _assetId = value; }
        }

        /// <summary>
        /// Not assigned in this class; StartStopClickedMethodAsync resolves its own dialog service
        /// instead.
        /// </summary>
        public CustomControl.IDialogService Service { get; set; }
        #endregion

        #region "Private Methods"
        /// <summary>
        /// Builds the Events, Data and Nameplate segments and starts the first status load.
        /// </summary>
        private void SetActiveTransferSwitchView(Model.SingleAssetDetails assetDetails)
        {
            SegmentHeaderTemplateData = new ObservableCollection<Model.HeaderTemplate>();
            NewEventHeaderTemplate = new Model.HeaderTemplate { HeaderName = Helper.ResourceData.AppData.ResourceManager.GetString("ActiveTransferSwitch_Events", new CultureInfo(App.LanguagePreference)), HeaderTag = "Events" };
            NewDataHeaderTemplate = new Model.HeaderTemplate { HeaderName = Helper.ResourceData.AppData.ResourceManager.GetString("ActiveTransferSwitch_Data", new CultureInfo(App.LanguagePreference)), HeaderTag = "Data" };
            NewNameplateHeaderTemplate = new Model.HeaderTemplate { HeaderName = Helper.ResourceData.AppData.ResourceManager.GetString("ActiveTransferSwitch_Nameplate", new CultureInfo(App.LanguagePreference)), HeaderTag = "Nameplate" };

            SegmentHeaderTemplateData.Add(NewEventHeaderTemplate);
            SegmentHeaderTemplateData.Add(NewDataHeaderTemplate);
            SegmentHeaderTemplateData.Add(NewNameplateHeaderTemplate);
            // Master control assets get no start/stop button; every other kind shows it.
            IsStartStopVisible = assetDetails.AssetKind != ACMP.Models.AssetKind.MasterControl;
            try
            {
                // GetActiveTransferSwitchData is async void. Control returns here at its first
                // pending await, and the load finishes in the background, handling its own
                // failures inside GetTransferSwitchDataAsync.
                GetActiveTransferSwitchData();
            }
            catch (Exception)
            {
                Repository.ExceptionModel exceptionModel = new Repository.ExceptionModel
                {
                    ExceptionOrigin = "ActiveTransferSwitchViewModel:GetActiveTransferSwitchData",
                    ExceptionMessage = "Exception occured while fetching transfer switch data",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
            }
        }
        /// <summary>
        /// Chooses the section titles by kind. A transfer switch labels the first section with the
        /// load data title and a master control with the system data title; sections two to five
        /// share titles. For any other kind, nothing is set.
        /// </summary>
        private void SetActiveTransferSwitchData(ACMP.Models.AssetKind assetKind)
        {
            if (assetKind == ACMP.Models.AssetKind.TransferSwitch)
            {
                AssetType = Helper.Enum.AssetType.ATS;
                DataType1 = Helper.Common.GetResourceData.GetResourceValueFromAppData("ActiveTransferSwitch_LoadData");
                DataType2 = Helper.Common.GetResourceData.GetResourceValueFromAppData("ActiveTransferSwitch_Source1");
                DataType3 = Helper.Common.GetResourceData.GetResourceValueFromAppData("ActiveTransferSwitch_Source2");
                DataType4 = Helper.Common.GetResourceData.GetResourceValueFromAppData("ActiveTransferSwitch_SourceStatus");
                DataType5 = Helper.Common.GetResourceData.GetResourceValueFromAppData("ActiveTransferSwitch_Annunciator");
            }
            if (assetKind == ACMP.Models.AssetKind.MasterControl)
            {
                AssetType = Helper.Enum.AssetType.MasterControl;
                DataType1 = Helper.Common.GetResourceData.GetResourceValueFromAppData("System_Data");
                DataType2 = Helper.Common.GetResourceData.GetResourceValueFromAppData("ActiveTransferSwitch_Source1");
                DataType3 = Helper.Common.GetResourceData.GetResourceValueFromAppData("ActiveTransferSwitch_Source2");
                DataType4 = Helper.Common.GetResourceData.GetResourceValueFromAppData("ActiveTransferSwitch_SourceStatus");
                DataType5 = Helper.Common.GetResourceData.GetResourceValueFromAppData("ActiveTransferSwitch_Annunciator");
            }
        }
        /// <summary>
        /// Static hook, assigned by each constructor to that instance's count refresher.
        /// </summary>
        public static Action RefreshEventCounts;
        /// <summary>
        /// Builds the New and Acknowledged headers and binds each to its own count task, so two
        /// event fetches for this asset start here.
        /// </summary>
        private void SetActiveTransferSwitchEvents(Model.SingleAssetDetails assetDetails)
        {
            newNotificationHeaderTemplate = new Model.HeaderTemplate();
            acknowledgedHeaderTemplate = new Model.HeaderTemplate();
            HeaderTemplateData = new ObservableCollection<Model.HeaderTemplate>();

            newNotificationHeaderTemplate.HeaderName = Helper.ResourceData.AssetsData.ResourceManager.GetString("New", new CultureInfo(App.LanguagePreference));
            newNotificationHeaderTemplate.HeaderTag = "New";
            // The New header counts unacknowledged events (true); the Acknowledged header counts
            // acknowledged ones (false).
            newNotificationHeaderTemplate.TaskHeaderNotificationCount = new Helper.Common.NotifyTaskCompletion<string>(GetNotificationCount(true));

            acknowledgedHeaderTemplate.HeaderName = Helper.ResourceData.AssetsData.ResourceManager.GetString("Acknowledged", new CultureInfo(App.LanguagePreference));
            acknowledgedHeaderTemplate.HeaderTag = "Acknowledged";
            acknowledgedHeaderTemplate.TaskHeaderNotificationCount = new Helper.Common.NotifyTaskCompletion<string>(GetNotificationCount(false));

            HeaderTemplateData.Add(newNotificationHeaderTemplate);
            HeaderTemplateData.Add(acknowledgedHeaderTemplate);
        }
        /// <summary>
        /// Builds the multi-line location text, then sets up the event headers and starts the
        /// nameplate detail load.
        /// </summary>
        private void SetActiveTransferSwitchNamePlate(Model.SingleAssetDetails assetDetails)
        {
            // Each part is appended only when it is non-empty, together with its separator.
            // Example: Line1 "A", Line2 empty, City "B", State "C", ZipCode "D" give "A\nB, C D".
            if (!String.IsNullOrEmpty(assetDetails.SiteAddress.Line1))
            {
                Location = assetDetails.SiteAddress.Line1 + "\n";
            }
            if (!String.IsNullOrEmpty(assetDetails.SiteAddress.Line2))
            {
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
                Location = Location + assetDetails.SiteAddress.ZipCode;
            }
            // With every part empty, Location is still null here and is shown as "-".
            Location = String.IsNullOrEmpty(Location) ? "-" : Location;
            SetActiveTransferSwitchEvents(assetDetails);
            // Async void: Model, Description, SerialNo and Control fill in after the constructor
            // has returned.
            GetActiveTransferSwitchLocationData();
        }
        #region Event List 
        /// <summary>
        /// Target of RefreshEventCounts. It replaces both count tasks so the bound headers show
        /// fresh numbers; both header templates must already exist.
        /// </summary>
        private void TransferSwitchNotificationOnAppearMessageCount()
        {
            this.acknowledgedHeaderTemplate.TaskHeaderNotificationCount = new Helper.Common.NotifyTaskCompletion<string>(GetNotificationCount(false));
            this.newNotificationHeaderTemplate.TaskHeaderNotificationCount = new Helper.Common.NotifyTaskCompletion<string>(GetNotificationCount(true));
        }
        /// <summary>
        /// Fetches the asset's events from the last 30 days, counts those in the requested
        /// acknowledged state, and returns the count in parentheses, e.g. "(4)". Returns null when
        /// offline or on any failure, after showing the matching error text.
        /// </summary>
        public async Task<string> GetNotificationCount(bool isNew)
        {
            try
            {
                // Local-clock ticks used only for the processing time sent to analytics.
                long TimeStart = DateTime.Now.Ticks;
                if (DeviceNetwork.InternetConnectionStatus().Equals(Helper.Enum.NetworkStatus.NotReachable))
                {
                    ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    IsErrorVisible = true;
                    // No request is made when offline; the bound count becomes null and the
                    // connection error is shown.
                    return null;
                }
                // The window starts 30 days before now in UTC; older events are not counted.
                var start = DateTime.UtcNow.AddDays(-30);
                // The token is checked before each service call so an expired session is renewed
                // first.
                await App.UpdateAuthTokenIfExpired();
                var notificationEvents = await App.User.Assets.GetEventsAsync(AssetId, start);
                // -1 stands for "no count chosen yet" and selects the AckCount branch in the
                // return below.
                int count = -1;
                if (isNew)
                {
                    count = notificationEvents.Where(x => x.Acknowledged == false).Count();
                    NewCount = count;
                    long TimeStop = DateTime.Now.Ticks;
                    // Elapsed ticks become whole seconds by truncation, so 1.9 s is sent as 1.
                    App.DataAnalyticsServiceHandle.SendTimings(Helper.Enum.EventTags.EVENT_ACTION_NOTIFICATION, (long)(new TimeSpan(TimeStop - TimeStart).TotalSeconds), Helper.Enum.TimingVariable.PROCESSING, Helper.Enum.TimingLabel.ATS_NEW_COUNT);
                }
                else
                {
                    // Example: 3 acknowledged events leave count at -1, set AckCount to 3 and
                    // return "(3)" through the AckCount branch; 0 acknowledged set count to 0 and
                    // return "(0)". Either way, the result is the acknowledged count.
                    int notCount = notificationEvents.Where(x => x.Acknowledged == true).Count();
                    if (notCount == 0)
                    {
                        count = notCount;
                    }                    
                    AckCount = notCount;
                    long TimeStop = DateTime.Now.Ticks;
                    App.DataAnalyticsServiceHandle.SendTimings(Helper.Enum.EventTags.EVENT_ACTION_NOTIFICATION, (long)(new TimeSpan(TimeStop - TimeStart).TotalSeconds), Helper.Enum.TimingVariable.PROCESSING, Helper.Enum.TimingLabel.ATS_ACK_COUNT);
                }
                // The "hh:mm:ss tt" format gives a 12-hour time with the AM/PM designator,
                // appended to the localized "Updated at" prefix.
                UpdateCountTime = string.Format(Helper.ResourceData.AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
                if (count >= 0)
                {
                    return "(" + count.ToString() + ")";
                }
                else
                {
                    return "(" + AckCount.ToString() + ")";
                }
            }
            catch (ACMP.Models.WebApiProxyResponseException wae)
            {
                // A 401 response is logged and reported but shows no error text.
                if ((int)wae.StatusCode != 401)
                {
                    //Update UI for error scenario
                    ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;
                }
                Repository.ExceptionModel exceptionModel = new Repository.ExceptionModel
                {
                    ExceptionOrigin = "ActiveTransferSwitchViewModel:GetCommandAsync",
                    ExceptionMessage = "Exception Occured while fetching all available commands",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(wae, DateTime.Now);
                // Null tells the bound header that no count is available.
                return null;
            }
            catch (Exception ex)
            {
                // Any other failure shows the generic error, is saved locally and is sent to
                // analytics.
                ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                Repository.ExceptionModel exceptionModel = new Repository.ExceptionModel
                {
                    ExceptionOrigin = "ActiveTransferSwitchViewModel:GetNewNotificationCount",
                    ExceptionMessage = "Exception occured while calling dependancy service regarding start/stop command Switch",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
                return null;
            }
        }
        #endregion
        #region CommandButtons
        /// <summary>
        /// Async void bridge so the RelayCommand can start the awaited work.
        /// </summary>
        private async void OnInvokeStartStopClicked(object obj)
        {
            await StartStopClickedMethodAsync();
        }

        /// <summary>
        /// Sends a start or stop test command. It checks the connection, asks for confirmation when
        /// the switch reports NotInAuto, fetches the available commands and opens the passcode
        /// popup with the matching one.
        /// </summary>
        private async Task StartStopClickedMethodAsync()
        {
            try
            {
                // Ignores taps while an earlier request is still being handled.
                if (!IsClicked)
                {
                    return;
                }
                //Check for Internet connection and return Error Message
                if (DeviceNetwork.InternetConnectionStatus().Equals(Helper.Enum.NetworkStatus.NotReachable))
                {
                    ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    IsErrorVisible = true;
                    // Returns before IsClicked is cleared, so the button stays usable after the
                    // connection error.
                    return;
                }
                // From here on, IsClicked stays false until the final line or the early return
                // after the alert.
                IsClicked = false;
                CustomControl.IDialogService service = DependencyService.Get<CustomControl.IDialogService>();
                await App.UpdateAuthTokenIfExpired();
                var status = await App.User.Assets.GetDetailAsync(AssetId);
                // Status is fetched fresh from the service. With no telemetry, the
                // null-conditional yields null and the NotInAuto check is skipped.
                var nfpaValue = status.LastTelemetry?.Properties.FirstOrDefault(x => x.Name.Equals("Nfpa110", StringComparison.CurrentCultureIgnoreCase));

                if (nfpaValue != null)
                {
                    // Spaces are removed before splitting: "Auto, NotInAuto" becomes
                    // "Auto,NotInAuto", then ["Auto", "NotInAuto"], which matches.
                    var valueList = nfpaValue.Value.ToString().Replace(" ", "").Split(',').ToList();
                    if (valueList.Any(s => s.Equals("NotInAuto", StringComparison.CurrentCultureIgnoreCase)))
                    {
                        // Without a stored page, the confirmation is skipped and the command
                        // proceeds.
                        if (ViewPage != null)
                        {
                            // DisplayAlert(title, message, accept, cancel) returns true for the
                            // accept button, which here carries the "Cancel" text. So true means
                            // the user backed out, and pressing "OK" (false) continues.
                            bool answer = await ViewPage.DisplayAlert(null,
                                Helper.Common.GetResourceData.GetResourceValueFromAppData("Transfer_Switch_Send") + TransferSwitchText +
                                Helper.Common.GetResourceData.GetResourceValueFromAppData("Command") + "?",
                                Helper.Common.GetResourceData.GetResourceValueFromAppData("Cancel"),
                                Helper.Common.GetResourceData.GetResourceValueFromAppData("OK"));
                           
                            if (answer)
                            {
                                // The return skips the final IsClicked reset, so it is done here.
                                IsClicked = true;
                                return;
                            }
                        }
                    }
                }

                List<ACMP.Models.CommandModel> availableCommands = await GetCommandAsync();
                // The choice follows the button text from the last status load: StartTest sends
                // the first command whose lowercase text contains "start", otherwise the first
                // containing "stop". A null list from GetCommandAsync or no matching command
                // throws, and the general catch shows the error.
                if (TransferSwitchText.Equals(Helper.ResourceData.TransferSwitchData.ResourceManager.GetString("StartTest", new CultureInfo(App.LanguagePreference))))
                {
                    // changeButtonText is handed to the popup as the callback for the result.
                    service.PasscodePopup(AssetId, AssetName, AssetKind, availableCommands.Where(x => x.CommandString.ToLower().Contains("start")).First(), changeButtonText);
                }
                else
                {
                    service.PasscodePopup(AssetId, AssetName, AssetKind, availableCommands.Where(y => y.CommandString.ToLower().Contains("stop")).First(), changeButtonText);
                }
            }
            catch (ACMP.Models.WebApiProxyResponseException wae)
            {
                // A 401 response is saved and reported without showing error text.
                if ((int)wae.StatusCode != 401)
                {
                    ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;
                }
                Repository.ExceptionModel exceptionModel = new Repository.ExceptionModel
                {
                    ExceptionOrigin = "ActiveTransferSwitchViewModel:StartStopClickedMethodAsync",
                    ExceptionMessage = "Exception Occured while calling service regarding start/stop",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(wae, DateTime.Now);
            }
            catch (Exception ex)
            {
                // Any other failure, including a missing command, shows the generic error.
                ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                Repository.ExceptionModel exceptionModel = new Repository.ExceptionModel
                {
                    ExceptionOrigin = "ActiveTransferSwitchViewModel:StartStopClickedMethodAsync",
                    ExceptionMessage = "Exception occured while calling dependancy service regarding start/stop command Switch",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
            }
            // Reached after normal completion and after either catch, re-enabling taps.
            IsClicked = true;
        }
        #endregion

        /// <summary>
        /// Establishes SignalR connection for a specific asset
        /// and register telemetry updates.
        /// </summary>
        /// <param name="assetId">Asset id for which to establish the connection.</param>
        /// <returns>Always null; the telemetry observer is kept in App.SignalRUpdate.</returns>
        public async Task<Subscription> OpenAsset(Guid assetId)
        {
            try
            {
                // Any earlier observer is disposed first, even when this page opens none, so at
                // most one telemetry stream is active at a time.
                App.SignalRUpdate?.Dispose();
                // Only the status page listens for live telemetry.
                if (CurrentPage != Helper.Enum.PageIdentifier.ActiveTransferSwitch)
                    return null;
                App.SignalRUpdate = await App.User.OpenAssetTelemetryObserver(assetId);
                // Removing before adding keeps exactly one SignalRRefresh handler on the observer.
                App.SignalRUpdate.OnUpdateTelemetry -= SignalRRefresh;
                App.SignalRUpdate.OnUpdateTelemetry += SignalRRefresh;
                return null;
            }
            catch (Exception ex)
            {
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
                return null;
            }
        }
        /// <summary>
        /// Detaches the live-update handler; App.SignalRUpdate must be non-null when this runs.
        /// </summary>
        private void removeEvents()
        {
            App.SignalRUpdate.OnUpdateTelemetry -= SignalRRefresh;
        }
        /// <summary>
        /// Telemetry handler: reloads the status on the UI thread and skips the reload when one is
        /// already running.
        /// </summary>
        private async void SignalRRefresh(object sender, object e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!isRefreshing)
                {
                    isRefreshing = true;
                    // Passing true keeps the command buttons in their current state instead of
                    // disabling them before the reload.
                    await GetTransferSwitchDataAsync(true);
                    isRefreshing = false;
                }
            });
        }

        /// <summary>
        /// Returns the asset's available commands, or null after saving and reporting any failure.
        /// </summary>
        private async Task<List<ACMP.Models.CommandModel>> GetCommandAsync()
        {
            try
            {
                await App.UpdateAuthTokenIfExpired();
                var commands = await App.User.Assets.GetAvailableCommandsAsync(AssetId);
                return commands;
            }
            catch (Exception ex)
            {
                Repository.ExceptionModel exceptionModel = new Repository.ExceptionModel
                {
                    ExceptionOrigin = "ActiveTransferSwitchViewModel:GetCommandAsync",
                    ExceptionMessage = "Exception Occured while fetching all available commands",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
                return null;
            }
        }

        /// <summary>
        /// Popup callback: sends a START analytics event when the result is true and a STOP event
        /// otherwise.
        /// </summary>
        private async void changeButtonText(bool result)
        {
            if (result)
            {
                App.DataAnalyticsServiceHandle.SendEvents(Helper.Enum.EventTags.EVENT_COMMAND_ATS, Helper.Enum.EventActions.START);
            }
            else
            {
                App.DataAnalyticsServiceHandle.SendEvents(Helper.Enum.EventTags.EVENT_COMMAND_ATS, Helper.Enum.EventActions.STOP);
            }
        }

        /// <summary>
        /// Gets the current data about the asset.
        /// </summary>
        public async void GetActiveTransferSwitchData()
        {
            // Async void wrapper so the constructor can start the load without awaiting it;
            // GetTransferSwitchDataAsync handles its own failures.
            await GetTransferSwitchDataAsync();
        }

        /// <summary>
        /// Gets the current location data about the asset.
        /// </summary>
        public async void GetActiveTransferSwitchLocationData()
        {
            // Same fire-and-forget pattern for the nameplate details.
            await GetTransferSwitchLocationDataAsync();
        }

        /// <summary>
        /// Gets the current location datas about the asset.
        /// </summary>
        /// <returns>Task object</returns>
        private async Task GetTransferSwitchLocationDataAsync()
        {
            try
            {
                // When offline, the nameplate fields keep their earlier values and the connection
                // error is shown.
                if (DeviceNetwork.InternetConnectionStatus().Equals(Helper.Enum.NetworkStatus.NotReachable))
                {
                    ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    IsErrorVisible = true;
                    return;
                }
                await App.UpdateAuthTokenIfExpired();
                var assetDetail = await App.User.Assets.GetDetailAsync(AssetId);
                // Each empty value is shown as "-". A null DeviceType throws on its Name and lands
                // in the catch below.
                Model = String.IsNullOrEmpty(assetDetail.Model) ? "-" : assetDetail.Model;
                Description = String.IsNullOrEmpty(assetDetail.Description) ? "-" : assetDetail.Description;
                SerialNo = String.IsNullOrEmpty(assetDetail.SerialNumber) ? "-" : assetDetail.SerialNumber;
                Control = String.IsNullOrEmpty(assetDetail.DeviceType.Name) ? "-" : assetDetail.DeviceType.Name;
            }
            catch (Exception)
            {
                // Failures here show the generic error and are saved locally, but are not sent to
                // analytics.
                ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                Repository.ExceptionModel exceptionModel = new Repository.ExceptionModel
                {
                    ExceptionOrigin = "ActiveTransferSwitchViewModel:GetTransferSwitchDataAsync",
                    ExceptionMessage = "Exception occured while Fetching transfer switch data",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
            }
        }

        /// <summary>
        /// Gets the current datas about the asset.
        /// </summary>
        /// <returns>Task object</returns>
        private async Task GetTransferSwitchDataAsync(bool IsSignalR = false)
        {
            try
            {
                // Local-clock ticks used only for the data load timing sent at the end.
                long TimeStart = DateTime.Now.Ticks;
                // The initial and manual loads disable the start/stop and fault buttons until
                // SetCommandButtons enables them again; telemetry pushes leave the buttons as they
                // are.
                if (!IsSignalR)
                {
                    SetAllCommandButtons(false);
                }
                //Check for Internet connection and return Error Message
                if (DeviceNetwork.InternetConnectionStatus().Equals(Helper.Enum.NetworkStatus.NotReachable))
                {
                    ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    IsErrorVisible = true;
                    // When offline, this returns with the buttons still disabled from above,
                    // unless the call came from telemetry.
                    return;
                }
                await App.UpdateAuthTokenIfExpired();

                var assetDetail = await App.User.Assets.GetDetailAsync(AssetId);
                // Compares the status name with the AssetsData.Normal resource string. On a match
                // it shows the localized NoFault text, otherwise the raw enum name, which
                // GetAssetStaus may overwrite for Offline and Unknown.
                Status = (assetDetail.Status.ToString().Equals(Helper.ResourceData.AssetsData.Normal) ? Helper.ResourceData.AssetsData.ResourceManager.GetString("NoFault", new CultureInfo(App.LanguagePreference)) : assetDetail.Status.ToString());

                // Get transfer switch state, text status.
                Helper.Common.TransferSwitchCommon transferSwitchCommon = new Helper.Common.TransferSwitchCommon();
                // The result may be null; that case is handled further down with the unknown icon
                // and text.
                var transferSwitchControl = transferSwitchCommon.GetTransferSwitchControlState(assetDetail, false);

                // The kind is compared as text, case-insensitively, against a resource value;
                // master controls get their own icon and AssetType.
                if (assetDetail.Kind.ToString().Equals(Helper.ResourceData.AssetsData.MasterControlKind, StringComparison.OrdinalIgnoreCase))
                {
                    this.AssetType = Helper.Enum.AssetType.MasterControl;
                    TransferSwitchIcon = "DMC1000.png";

                    if (assetDetail.LastTelemetry != null)
                    {
                        // Shows an info dialog when telemetry reports a "transferpair" topology
                        // together with extended annunciators set to "none". This check runs on
                        // every load, including telemetry pushes.
                        if (assetDetail.LastTelemetry.Properties.Where(d => d.Name.Equals("systemtopology", StringComparison.OrdinalIgnoreCase) && d.Value.ToString().Equals("transferpair", StringComparison.OrdinalIgnoreCase)).Any())
                            if (assetDetail.LastTelemetry.Properties.Where(d => d.Name.Equals("extendedannunats", StringComparison.OrdinalIgnoreCase) && d.Value.ToString().Equals("none", StringComparison.OrdinalIgnoreCase)).Any())
                            {
                                CustomControl.IDialogService service = DependencyService.Get<CustomControl.IDialogService>();
                                string title = Helper.Common.GetResourceData.GetResourceValueFromAppData("Info");
                                string message = Helper.Common.GetResourceData.GetResourceValueFromAppData("Annunciator_Unavailable_Update");
                                service.ShowMessage(message, title);
                            }
                    }
                }
                else
                {
                    this.AssetType = Helper.Enum.AssetType.ATS;
                    TransferSwitchIcon = "SwitchesThumbnail.png";
                }
              
                // Assigned before GetAssetStaus, which overrides this icon and text for Offline
                // and Unknown status, so this order must be kept.
                if (transferSwitchControl != null)
                {
                    TransferSwitchControlStateIcon = transferSwitchControl.TransferSwitchControlState.ToString();
                    TransferSwitchControlStateText = transferSwitchControl.TransferSwitchStatusText;
                }
                else
                {
                    TransferSwitchControlStateIcon = "UnknownStatusIcon.png";
                    TransferSwitchControlStateText = Helper.ResourceData.AppData.ResourceManager.GetString("UnKnown", new CultureInfo(App.LanguagePreference));
                }


                // Get asset status text and icon.
                GetAssetStaus(assetDetail.Status);

                // Change Start/stop button text.
                IsStartTextVisible = true;
                // Defaults to StartTest. A TestCommand telemetry value other than "0" switches to
                // StopTest and clears IsStartTextVisible; missing telemetry or a missing property
                // keeps StartTest.
                TransferSwitchText = Helper.ResourceData.TransferSwitchData.ResourceManager.GetString("StartTest", new CultureInfo(App.LanguagePreference));
                if (assetDetail.LastTelemetry != null)
                {
                    var TestCommand = assetDetail.LastTelemetry.Properties.FirstOrDefault(x => x.Name.Equals("TestCommand", StringComparison.CurrentCultureIgnoreCase));
                    if (TestCommand != null)
                    {
                        if (!((TestCommand).Value).Equals("0"))
                        {
                            TransferSwitchText = Helper.ResourceData.TransferSwitchData.ResourceManager.GetString("StopTest", new CultureInfo(App.LanguagePreference));
                            IsStartTextVisible = false;
                        }
                    }
                }

                // Get command list and change button state
                SetCommandButtons(assetDetail);
                // SetCommandButtons is async void and is not awaited, so this timing covers the
                // detail load but not the command fetch.
                long TimeStop = DateTime.Now.Ticks;
                App.DataAnalyticsServiceHandle.SendTimings(Helper.Enum.ScreenTags.SCR_SINGLE_ASSET_DATA, (long)(new TimeSpan(TimeStop - TimeStart).TotalSeconds), Helper.Enum.TimingVariable.DATA_LOAD, Helper.Enum.TimingLabel.ATS_DATA);
            }
            catch (ACMP.Models.WebApiProxyResponseException wae)
            {
                // A 401 response is logged and reported without showing error text.
                if ((int)wae.StatusCode != 401)
                {
                    ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;
                }
                Repository.ExceptionModel exceptionModel = new Repository.ExceptionModel
                {
                    ExceptionOrigin = "ActiveTransferSwitchViewModel:GetTransferSwitchDataAsync",
                    ExceptionMessage = "Exception Occured while fetching data",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(wae, DateTime.Now);
            }
            catch (Exception ex)
            {
                // Any other failure shows the generic error, is saved locally and is sent to
                // analytics.
                ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                Repository.ExceptionModel exceptionModel = new Repository.ExceptionModel
                {
                    ExceptionOrigin = "ActiveTransferSwitchViewModel:GetTransferSwitchDataAsync",
                    ExceptionMessage = "Exception occured while Fetching transfer switch data",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
            }
        }

        /// <summary>
        /// Sets both command buttons together; used to disable them before a load and on failures.
        /// </summary>
        private void SetAllCommandButtons(bool IsEnable)
        {
            IsStartStopEnable = IsEnable;
            IsFaultEnable = IsEnable;
        }

        /// <summary>
        /// Sets each button from the IsEnabled flag of its command in the service list. It reads
        /// IsStartTextVisible, so it must run after the status load has set that field.
        /// </summary>
        private async void SetCommandButtons(ACMP.Models.AssetDetailModel details)
        {
            try
            {
                // No token refresh here; the only caller refreshed the token just before its
                // detail request.
                var commandsList = await App.User.Assets.GetAvailableCommandsAsync(AssetId);

                // If device is disconnected or no commmands then disable the button and return.
                if (details.Status.Equals(ACMP.Models.OperationalStatus.Offline) || details.Status.Equals(ACMP.Models.OperationalStatus.Unknown) || commandsList.Count == 0)
                {
                    // Offline or unknown status, or an empty list, disables both buttons and
                    // returns before UpdateTime changes.
                    SetAllCommandButtons(false);
                    return;
                }

                ACMP.Models.CommandModel command = null;

                // Start/stop button commands.
                if (IsStartTextVisible)
                {
                    // Picks the first command whose lowercase text contains "start" while
                    // StartTest is shown, otherwise the first containing "stop".
                    command = commandsList.Where(x => x.CommandString.ToLower().Contains("start")).FirstOrDefault();
                }
                else
                {
                    command = commandsList.Where(x => x.CommandString.ToLower().Contains("stop")).FirstOrDefault();
                }
                // With no matching command, the flag keeps its earlier value: false after an
                // initial or manual load, and unchanged after a telemetry push.
                if (command != null)
                {
                    IsStartStopEnable = command.IsEnabled;
                }

                // Clear faults command.
                command = commandsList.Where(x => x.CommandString.ToLower().Contains("fault")).FirstOrDefault();
                // The fault button follows the first command whose lowercase text contains
                // "fault", under the same keep-earlier-value rule.
                if (command != null)
                {
                    IsFaultEnable = command.IsEnabled;
                }
                // The "Updated at" time changes only when the buttons were set from a non-empty
                // command list.
                UpdateTime = string.Format(Helper.ResourceData.AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
            }
            catch (Exception ex)
            {
                Repository.ExceptionModel exceptionModel = new Repository.ExceptionModel
                {
                    ExceptionOrigin = "ActiveTransferSwitchViewModel:SetCommandButtons",
                    ExceptionMessage = "Exception occured while Setting Command Buttons from Commands",
                    TimeStamp = DateTime.Now
                };
                // A null command list also ends up here through the Count access above.
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
                // Both buttons are disabled after any failure in this method.
                SetAllCommandButtons(false);
                // The failure is logged and the buttons stay disabled; nothing is rethrown from
                // this async void method.
            }
        }

        /// <summary>
        /// Maps the status to the status icon. Offline and Unknown also replace the control state
        /// icon and text and the Status text set earlier in the load; Warning, Fault and Normal
        /// change only the icon, and any other value changes nothing.
        /// </summary>
        private void GetAssetStaus(ACMP.Models.OperationalStatus operationalStatus)
        {
            switch (operationalStatus)
            {
                case ACMP.Models.OperationalStatus.Warning:
                    StatusIcon = "WarningStatusIcon.png";
                    break;
                case ACMP.Models.OperationalStatus.Fault:
                    StatusIcon = "FaultShutdownIcon.png";
                    break;
                case ACMP.Models.OperationalStatus.Normal:
                    StatusIcon = "NoFaultStatusIcon.png";
                    break;
                case ACMP.Models.OperationalStatus.Offline:
                    TransferSwitchControlStateIcon = "arrow_unknown_asset_icon.png";
                    TransferSwitchControlStateText = Helper.ResourceData.AppData.ResourceManager.GetString("Offline", new CultureInfo(App.LanguagePreference));
                    Status = Helper.ResourceData.AppData.ResourceManager.GetString("Offline", new CultureInfo(App.LanguagePreference));
                    StatusIcon = "arrow_unknown_asset_icon.png";
                    break;
                case ACMP.Models.OperationalStatus.Unknown:
                    TransferSwitchControlStateIcon = "UnknownStatusIcon.png";
                    TransferSwitchControlStateText = Helper.ResourceData.AppData.ResourceManager.GetString("UnKnown", new CultureInfo(App.LanguagePreference));
                    Status = Helper.ResourceData.AppData.ResourceManager.GetString("UnKnown", new CultureInfo(App.LanguagePreference));
                    StatusIcon = "UnknownStatusIcon.png";
                    break;
            }
        }
        #endregion
    }
}
