/*
 * Loads a single site's assets, its new and acknowledged event counts, and sensor readings from
 * the client API, and turns raw telemetry codes into localized text, icon file names and counts
 * for binding. The constructor fills lookup dictionaries and, by page identifier, starts header or
 * asset setup. The bound refresh commands then wrap LoadAssetsData, GetNotificationCount or a
 * sensor loader in NotifyTaskCompletion objects without awaiting them. Each loader checks
 * connectivity, refreshes the token and, on failure, fills the shared ErrorHeader, ErrorText and
 * IsErrorVisible banner and returns null. IsBusy, IsNotificaitonBusy and IsSingleSiteBusy gate the
 * commands, and IsPS0600 links LoadAssetsData to GensetControlState.
 */
namespace LormeBex.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Globalization;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;

    using LormeBex.CustomControl;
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
    using Xamarin.Forms;
    using System.Text.RegularExpressions;

    /// <summary>
    /// View model built on the MvvmLight base class. Properties backed by fields go through Set,
    /// which raises PropertyChanged only when the new value differs from the stored one, so
    /// bindings pick up results that the async loaders write after the constructor has returned.
    /// </summary>
    public class SingleSiteAssetsViewModel : ViewModelBase
    {
        /// <summary>
        /// Recomputed for each asset inside the LoadAssetsData loop and read by GensetControlState,
        /// so it describes the asset currently being processed. It is true only when that asset's
        /// capabilities include Generator, TransferSwitch and Source1, compared case-insensitively.
        /// A call to GensetControlState made outside that loop would see the value left by the last
        /// asset in the list.
        /// </summary>
        bool IsPS0600;

        #region Global Variables

        /// <summary>
        /// Asset whose detail record GetArrowSensorRecordsAsync fetches for the Arrow sensor list.
        /// Within this class it is assigned only in the constructor, from the optional argument,
        /// and it is stored before the null check on the site details.
        /// </summary>
        public Guid AssetId;

        /// <summary>
        /// CardViewSiteDetails property
        /// </summary>
        private SiteDetails cardViewSiteDetails;

        /// <summary>
        ///  Error header
        /// </summary>
        private string errorHeader;

        /// <summary>
        /// Error text
        /// </summary>
        private string errorText;

        /// <summary>
        /// IsErrorVisible property
        /// </summary>
        private bool isErrorVisible;

        /// <summary>
        /// UpdateTime property
        /// </summary>
        private string updateTime;

        /// <summary>
        /// UpdateCountTime property
        /// </summary>
        private string updateCountTime;

        /// <summary>
        /// IsBusy notificaiton property
        /// </summary>
        private bool isNotificaitonBusy;

        /// <summary>
        /// IsBusy property
        /// </summary>
        private bool isBusy;

        /// <summary>
        /// AcknowledgeMessage property
        /// </summary>
        private bool acknowledgeMessage;
                
        /// <summary>
        /// IsSingleSiteBusy property
        /// </summary>
        private bool isSingleSiteBusy;

        /// <summary>
        /// SiteId property
        /// </summary>
        private Guid siteId;

        /// <summary>
        /// IsAssetsVisible property
        /// </summary>
        private bool isAssetsVisible;

        /// <summary>
        /// IsNotificationVisible property
        /// </summary>
        private bool isNotificationVisible;

        /// <summary>
        /// IsSensorDataVisible property
        /// </summary>
        private bool isSensorDataVisible;

        /// <summary>
        /// Task completed of single site
        /// </summary>
        private NotifyTaskCompletion<ObservableCollection<SingleAssetDetails>> singleSite;

        /// <summary>
        /// HeaderTemplate  property
        /// </summary>
        private ObservableCollection<HeaderTemplate> headerTemplate;

        /// <summary>
        /// SensorDataItemDetailList property
        /// </summary>
        private NotifyTaskCompletion<ObservableCollection<SensorDetail>> sensorDataItemDetailList;

        /// <summary>
        /// IsStackVisible property
        /// </summary>
        private bool isStackVisible;

        /// <summary>
        /// IsListVisible property
        /// </summary>
        private bool isListVisible;

        /// <summary>
        /// SegmentHeaderTemplate  property
        /// </summary>
        private ObservableCollection<HeaderTemplate> segmentHeaderTemplate;

        /// <summary>
        /// IsArrow property
        /// </summary>
        private bool isArrowGlobal;

        /// <summary>
        /// SingleSiteAssetGlobal property
        /// </summary>
        private SingleAssetDetails singleSiteAssetGlobal;

        #region Localization

        /// <summary>
        /// Generator Dictionary for Adding Localized Text to Sensor Keys
        /// </summary>
        private Dictionary<string, string> GenSetDataPropertyDictionary;

        /// <summary>
        /// FaultType Dictionary
        /// </summary>
        private Dictionary<string, string> faultTypeDictionary;

        /// <summary>
        /// Gensetstatus Dictionary
        /// </summary>
        private Dictionary<string, string> gensetStatus;

        /// <summary>
        /// Load Status Dictionary
        /// </summary>
        private Dictionary<string, string> loadStatus;

        /// <summary>
        /// Genset Unit dictionary
        /// </summary>
        private Dictionary<string, string> DataUnitDictionary;

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets Device Network
        /// </summary>
        public INetwork DeviceNetwork { get; set; }

        /// <summary>
        /// Gets or sets Dialog Service
        /// </summary>
        public IDialogService Service { get; set; }

        /// <summary>
        /// Gets or sets error header
        /// </summary>
        public string ErrorHeader
        {
            // ErrorHeader also serves as a flag: every refresh command compares it with the
            // ConnectionHeader resource text, together with IsErrorVisible, to decide whether a
            // connection error banner is showing and further loads should be skipped.
            get
            {
                return this.errorHeader;
            }

            set
            {
                this.Set(ref this.errorHeader, value);
            }
        }

        /// <summary>
        /// Gets or sets error text
        /// </summary>
        public string ErrorText
        {
            get
            {
                return this.errorText;
            }

            set
            {
                this.Set(ref this.errorText, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether error is visible
        /// </summary>
        public bool IsErrorVisible
        {
            get
            {
                return this.isErrorVisible;
            }

            set
            {
                this.Set(ref this.isErrorVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets acknowledged count
        /// </summary>
        public int AckCount { get; set; }

        /// <summary>
        /// Gets or sets new count
        /// </summary>
        public int NewCount { get; set; }

        /// <summary>
        /// Gets or sets update time
        /// </summary>
        public string UpdateTime
        {
            get
            {
                return this.updateTime;
            }

            set
            {
                // Starts as the localized LoadingData text and is replaced with an Updated_at time
                // stamp after each asset or sensor load that finishes without an exception.
                this.Set(ref this.updateTime, value);
            }
        }

        /// <summary>
        /// Gets or sets update count time
        /// </summary>
        public string UpdateCountTime
        {
            get
            {
                return this.updateCountTime;
            }

            set
            {
                // Starts as the LoadingData text; GetNotificationCount writes an Updated_at time
                // stamp into it after computing the acknowledged count.
                this.Set(ref this.updateCountTime, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether notification count is busy
        /// </summary>
        public bool IsNotificaitonBusy
        {
            get
            {
                return this.isNotificaitonBusy;
            }

            set
            {
                // Drives the notification refresh command's CanExecute. It is raised and lowered
                // within one synchronous call of that command, so it never stays set while the
                // count tasks are still running.
                this.Set(ref this.isNotificaitonBusy, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether busy
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return this.isBusy;
            }

            set
            {
                // Shared by the asset list refresh, the sensor refresh and, as an entry guard
                // only, the notification count refresh, so while one of them holds it the others
                // return at once. It also drives CanExecute of the asset list and sensor refresh
                // commands.
                this.Set(ref this.isBusy, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether acknowledge message
        /// </summary>
        public bool AcknowledgeMessage
        {
            get
            {
                return this.acknowledgeMessage;
            }

            set
            {
                // Assigned directly instead of through Set, so changing this property raises no
                // PropertyChanged event and bound views are not notified.
                this.acknowledgeMessage = value;
            }
        }

        /// <summary>
        /// Gets or sets site id
        /// </summary>
        public Guid SiteId
        {
            get
            {
                return this.siteId;
            }

            set
            {
                // Key for every later server call in this class: the events request, the asset
                // list and the site sensor list. The constructor copies it from the site details
                // it receives.
                this.Set(ref this.siteId, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether assets are visible
        /// </summary>
        public bool IsAssetsVisible
        {
            get
            {
                return this.isAssetsVisible;
            }

            set
            {
                this.Set(ref this.isAssetsVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether notification is visible
        /// </summary>
        public bool IsNotificationVisible
        {
            get
            {
                return this.isNotificationVisible;
            }

            set
            {
                this.Set(ref this.isNotificationVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether sensor data is visible
        /// </summary>
        public bool IsSensorDataVisible
        {
            get
            {
                return this.isSensorDataVisible;
            }

            set
            {
                this.Set(ref this.isSensorDataVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets single site task
        /// </summary>
        public NotifyTaskCompletion<ObservableCollection<SingleAssetDetails>> SingleSite
        {
            get
            {
                return this.singleSite;
            }

            set
            {
                // Replaced with a new wrapper on each asset list refresh; raising PropertyChanged
                // here is what lets views bound to SingleSite switch to the new task.
                this.Set(ref this.singleSite, value);
            }
        }

        /// <summary>
        /// Gets or sets header template data
        /// </summary>
        public ObservableCollection<HeaderTemplate> HeaderTemplateData
        {
            get
            {
                return this.headerTemplate;
            }

            set
            {
                // Holds the two event-tab headers, new first and acknowledged second, built by
                // SetSingleSiteAssetsEvents.
                this.Set(ref this.headerTemplate, value);
            }
        }

        /// <summary>
        /// Gets or sets new notification header template
        /// </summary>
        public HeaderTemplate newNotificationHeaderTemplate { get; set; }

        /// <summary>
        /// Gets or sets acknowledged header template
        /// </summary>
        public HeaderTemplate acknowledgedHeaderTemplate { get; set; }

        /// <summary>
        /// Gets or sets new notification header template
        /// </summary>
        public HeaderTemplate NewNotificationHeaderTemplate { get; set; }

        /// <summary>
        /// Gets or sets sensor data item detail list
        /// </summary>
        public NotifyTaskCompletion<ObservableCollection<SensorDetail>> SensorDataItemDetailList
        {
            get
            {
                return this.sensorDataItemDetailList;
            }

            set
            {
                // Replaced on each sensor refresh with a wrapper around either LoadArrowSensorData
                // or LoadSensorData, depending on IsArrowGlobal at that moment.
                this.Set(ref this.sensorDataItemDetailList, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether stack is visible
        /// </summary>
        public bool IsStackVisible
        {
            get
            {
                return this.isStackVisible;
            }

            set
            {
                // Turned on by the loaders when a load produces no rows; nothing in this class
                // sets it back to false.
                this.Set(ref this.isStackVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether list is visible
        /// </summary>
        public bool IsListVisible
        {
            get
            {
                return this.isListVisible;
            }

            set
            {
                // False after a load that produced no rows and true after one that produced rows;
                // a load that fails and returns null leaves it as it was.
                this.Set(ref this.isListVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets segment header template data
        /// </summary>
        public ObservableCollection<HeaderTemplate> SegmentHeaderTemplateData
        {
            get
            {
                return this.segmentHeaderTemplate;
            }

            set
            {
                // Filled by SetSingleSiteAssets from the sites helper, based on the current site
                // details.
                this.Set(ref this.segmentHeaderTemplate, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether site is an arrow site
        /// </summary>
        public bool IsArrowGlobal
        {
            get
            {
                return this.isArrowGlobal;
            }

            set
            {
                // Set first from the constructor argument and then overwritten by
                // SetSingleSiteAssets with the server's answer. It picks the sensor loader in the
                // sensor refresh command and turns on property renaming in LoadSensorData.
                this.Set(ref this.isArrowGlobal, value);
            }
        }

        /// <summary>
        /// Gets or sets single site asset global
        /// </summary>
        public SingleAssetDetails SingleSiteAssetGlobal
        {
            get
            {
                return this.singleSiteAssetGlobal;
            }

            set
            {
                // Filled only for Arrow sites by SetSingleSiteAssets; for other sites it keeps
                // whatever value it held before.
                this.Set(ref this.singleSiteAssetGlobal, value);
            }
        }

        /// <summary>
        /// Gets or sets card view site details
        /// </summary>
        public SiteDetails CardViewSiteDetails
        {
            get
            {
                return this.cardViewSiteDetails;
            }

            set
            {
                // Replaced with freshly fetched details on a site refresh; LoadAssetsData copies
                // its SiteName and SiteAddress into every asset row, so it must be non-null when
                // assets are loaded.
                this.Set(ref this.cardViewSiteDetails, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether single site is busy
        /// </summary>
        public bool IsSingleSiteBusy
        {
            get
            {
                return this.isSingleSiteBusy;
            }

            set
            {
                // Gates the site details refresh command. It is cleared by a one-shot two-second
                // timer after a refresh, or at once if that command throws.
                this.Set(ref this.isSingleSiteBusy, value);
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Initialize a new instance of the <see cref="SingleSiteAssetsViewModel" /> class.
        /// </summary>
        /// <param name="cardViewSiteDetails">cardViewSiteDetails property</param>
        /// <param name="page">Page property</param>
        /// <param name="IsArrow">IsArrow property</param>
        public SingleSiteAssetsViewModel(SiteDetails cardViewSiteDetails, PageIdentifier page = PageIdentifier.Default, bool IsArrow = false, Guid AssetId = new Guid())
        {
            // The banner text starts as the connection error, but IsErrorVisible stays false, so
            // the refresh commands' check, which needs both the connection header and a visible
            // banner, still lets the first refresh run.
            this.errorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
            this.errorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");

            //Generator Dictionary for Adding Localized Text to Sensor Keys
            this.GenSetDataPropertyDictionary = new Dictionary<string, string>();
            // Maps lowercased telemetry property names to display names for LoadArrowSensorData. A
            // name missing here is shown as it arrives and then split by the camel-case regex, so
            // engineruntime becomes EngineRuntime and finally Engine Runtime. Add throws on a
            // repeated key, so each name may appear once.
            this.GenSetDataPropertyDictionary.Add("gensetpercentload", "GeneratorPercentLoadStatus");
            this.GenSetDataPropertyDictionary.Add("frequencyop", "GeneratorFrequency");
            this.GenSetDataPropertyDictionary.Add("gensetstatus", "Status");
            this.GenSetDataPropertyDictionary.Add("gensetvoltage", "Voltage");
            this.GenSetDataPropertyDictionary.Add("averageenginespeed", "EngineSpeedAverage");
            this.GenSetDataPropertyDictionary.Add("batteryvoltage", "BatteryVoltage");
            this.GenSetDataPropertyDictionary.Add("engineruntime", "EngineRuntime");

            // Unit suffixes appended to numeric Arrow readings, keyed by the same lowercased names
            // as the display-name map. The suffix texts come from the GenSetData resources;
            // properties without an entry get no suffix.
            this.DataUnitDictionary = new Dictionary<string, string>();
            this.DataUnitDictionary.Add("averageenginespeed", LormeBex.Helper.ResourceData.GenSetData.rpm);
            this.DataUnitDictionary.Add("frequencyop", LormeBex.Helper.ResourceData.GenSetData.hz);
            this.DataUnitDictionary.Add("batteryvoltage", LormeBex.Helper.ResourceData.GenSetData.v);
            this.DataUnitDictionary.Add("gensetvoltage", LormeBex.Helper.ResourceData.GenSetData.v);
            this.DataUnitDictionary.Add("engineruntime", LormeBex.Helper.ResourceData.GenSetData.Hours);
            this.DataUnitDictionary.Add("gensetpercentload", LormeBex.Helper.ResourceData.GenSetData.PercentageSymbol);

            // Translates raw faulttype values for the Arrow sensor list. Lookups use the raw
            // telemetry string, not the lowercased copy, and any other value, such as 3 or 1.0,
            // falls back to the UnKnown text where the lookup is made.
            this.faultTypeDictionary = new Dictionary<string, string>();
            this.faultTypeDictionary.Add("0", GetResourceData.GetResourceValueFromAssetsData("Normal"));
            this.faultTypeDictionary.Add("1", GetResourceData.GetResourceValueFromAppData("Warning"));
            this.faultTypeDictionary.Add("2", GetResourceData.GetResourceValueFromAppData("Shutdown"));
            this.faultTypeDictionary.Add("4", GetResourceData.GetResourceValueFromAppData("gensetstatus_Fault"));

            // Several raw status codes share one text: 1 and 8 give the Stopped text, 3 and 21
            // Cranking, 4 and 9 Running. AssetIconStatus repeats the same grouping in its switch,
            // so the two must be changed together to stay consistent.
            this.gensetStatus = new Dictionary<string, string>();
            this.gensetStatus.Add("1", GetResourceData.GetResourceValueFromAppData("gensetstatus_Stopped"));
            this.gensetStatus.Add("8", GetResourceData.GetResourceValueFromAppData("gensetstatus_Stopped"));
            this.gensetStatus.Add("3", GetResourceData.GetResourceValueFromAppData("gensetstatus_Cranking"));
            this.gensetStatus.Add("21", GetResourceData.GetResourceValueFromAppData("gensetstatus_Cranking"));
            this.gensetStatus.Add("6", GetResourceData.GetResourceValueFromAppData("gensetstatus_Fault"));
            this.gensetStatus.Add("4", GetResourceData.GetResourceValueFromGenSetData("Running"));
            this.gensetStatus.Add("9", GetResourceData.GetResourceValueFromGenSetData("Running"));
            this.gensetStatus.Add("22", GetResourceData.GetResourceValueFromAppData("gensetstatus_Exercising"));
            this.gensetStatus.Add("23", GetResourceData.GetResourceValueFromAppData("gensetstatus_Cooldown"));

            // These load status texts are fixed English strings, not resources, so they are not
            // localized. Only the eight listed codes have text; LoadArrowSensorData shows UnKnown
            // for any other code, such as 5.
            this.loadStatus = new Dictionary<string, string>();
            this.loadStatus.Add("0", "All Loads OFF");
            this.loadStatus.Add("1", "LOAD 1 ON");
            this.loadStatus.Add("2", "LOAD 2 ON");
            this.loadStatus.Add("4", "LOAD 3 ON");
            this.loadStatus.Add("8", "LOAD 4 ON");
            this.loadStatus.Add("3", "LOAD 1-2 ON");
            this.loadStatus.Add("7", "LOAD 1-2-3 ON");
            this.loadStatus.Add("15", "LOAD 1-4 ON");

            // Stored before the null check, so it is kept even when the constructor returns early.
            this.AssetId = AssetId;
            #region Setting Page related Details

            // With no site details the constructor returns here, so CardViewSiteDetails,
            // DeviceNetwork, SiteId, IsAssetsVisible and both LoadingData texts stay unset.
            if (cardViewSiteDetails == null)
            {
                return;
            }
            else
            {
                this.CardViewSiteDetails = cardViewSiteDetails;
                this.IsArrowGlobal = IsArrow;
                // Every loader calls InternetConnectionStatus on this service before contacting
                // the server, so it must be resolved before any command runs.
                this.DeviceNetwork = DependencyService.Get<INetwork>(DependencyFetchTarget.GlobalInstance);

                this.IsAssetsVisible = true;
                // SiteId is the key used by every later API call in this class; the setup helpers
                // below read the site details directly instead.
                this.SiteId = cardViewSiteDetails.SiteId;

                // Only the three listed pages get extra setup; PageIdentifier.Default, the default
                // argument, skips all of it and leaves the header templates and segment header
                // data unset.
                switch (page)
                {
                    case PageIdentifier.SingleSiteAssets:
                        // The helper is async void, so the constructor returns before the segment
                        // header data and Arrow details arrive; they reach the view later through
                        // property change notifications.
                        this.SetSingleSiteAssetsDetails(cardViewSiteDetails);
                        break;
                    case PageIdentifier.SingleSiteAssetsEvents:
                        // Builds the new and acknowledged headers synchronously. It parses the
                        // counts with int.Parse, so a non-numeric count in the site details throws
                        // out of the constructor.
                        this.SetSingleSiteAssetsEvents(cardViewSiteDetails);
                        break;
                    case PageIdentifier.SingleSiteAssetsSensors:
                        this.SetSingleSiteAssetsSensors(cardViewSiteDetails);
                        break;
                }
            }
            #endregion
            // Placeholders shown until the first load or count refresh replaces them with an
            // Updated_at time stamp.
            this.UpdateCountTime = ResourceData.AssetsData.ResourceManager.GetString("LoadingData", new CultureInfo(App.LanguagePreference));
            this.UpdateTime = ResourceData.AssetsData.ResourceManager.GetString("LoadingData", new CultureInfo(App.LanguagePreference));
        }

        /// <summary>
        /// Loads the segment header data and the Arrow status for a site. With IsRefresh true the
        /// passed details are ignored and fresh ones are fetched by the current
        /// CardViewSiteDetails.SiteId, which is why the refresh command can pass null. Any
        /// exception is only sent to analytics; no error banner is shown.
        /// </summary>
        private async Task SetSingleSiteAssets(SiteDetails cardViewSiteDetails, bool IsRefresh = false)
        {
            try
            {
                var siteHealper = new SitesHelper();
                if (IsRefresh)
                {
                    // The fetched details replace CardViewSiteDetails, so a later LoadAssetsData
                    // uses the refreshed site name and address.
                    cardViewSiteDetails = await siteHealper.SingleSiteDetails(this.CardViewSiteDetails.SiteId);
                    this.CardViewSiteDetails = cardViewSiteDetails;
                }

                // A null here, whether from the refresh fetch or from the caller, ends the method
                // without touching the header data or the Arrow flag.
                if (cardViewSiteDetails == null)
                {
                    return;
                }
                this.SegmentHeaderTemplateData = await siteHealper.GetSiteDetailsHeaderTemplateData(cardViewSiteDetails);
                // The server's answer overrides the IsArrow constructor argument and so decides
                // which sensor loader the sensor refresh command uses afterwards.
                this.IsArrowGlobal = await siteHealper.IsArrowSite(cardViewSiteDetails.SiteId);
                if (this.IsArrowGlobal)
                {
                    // Only Arrow sites fetch asset details into SingleSiteAssetGlobal.
                    this.SingleSiteAssetGlobal = await siteHealper.GetArrowAssetDetails(cardViewSiteDetails);
                }
            }
            catch (Exception ex)
            {
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
            }
        }
        /// <summary>
        /// Set single site assets details
        /// </summary>
        /// <param name="cardViewSiteDetails">site details</param>
        private async void SetSingleSiteAssetsDetails(SiteDetails cardViewSiteDetails)
        {
            // Awaited inside an async void method so the constructor can start the load without
            // waiting; exceptions raised inside are already caught by SetSingleSiteAssets.
            await this.SetSingleSiteAssets(cardViewSiteDetails);
        }

        /// <summary>
        /// Set single site assets events
        /// </summary>
        /// <param name="cardViewSiteDetails">site details</param>
        private void SetSingleSiteAssetsEvents(SiteDetails cardViewSiteDetails)
        {
            // New header objects replace any earlier ones, so the headers start with no
            // TaskHeaderNotificationCount attached until the notification refresh command assigns
            // one.
            this.NewNotificationHeaderTemplate = new HeaderTemplate();
            this.acknowledgedHeaderTemplate = new HeaderTemplate();
            this.HeaderTemplateData = new ObservableCollection<HeaderTemplate>();
            this.NewNotificationHeaderTemplate.HeaderName = ResourceData.AppData.ResourceManager.GetString("SiteNewNotifications_New", new CultureInfo(App.LanguagePreference));
            this.NewNotificationHeaderTemplate.HeaderTag = "New";
            // When the new count is missing, NewCount, AckCount and the bracketed text keep their
            // defaults. When it is present, AcknowledgedCount is parsed as well and must also be
            // numeric: "3" and "7" give NewCount 3, AckCount 7 and the text "(3)". The
            // acknowledged header gets no bracketed count until GetNotificationCount runs.
            if (cardViewSiteDetails.newNotificationCount != null)
            {
                this.NewNotificationHeaderTemplate.NoOfNewNotificationCount = "(" + cardViewSiteDetails.newNotificationCount + ")";
                this.NewCount = int.Parse(cardViewSiteDetails.newNotificationCount);
                this.AckCount = int.Parse(cardViewSiteDetails.AcknowledgedCount);
            }

            // The acknowledged header's name comes from the same AppData resources in the
            // preferred language as the new header's name.
            this.acknowledgedHeaderTemplate.HeaderName = ResourceData.AppData.ResourceManager.GetString("SiteAcknowledged_Acknowledged", new CultureInfo(App.LanguagePreference));
            this.acknowledgedHeaderTemplate.HeaderTag = "Acknowledged";

            this.HeaderTemplateData.Add(this.NewNotificationHeaderTemplate);
            this.HeaderTemplateData.Add(this.acknowledgedHeaderTemplate);
        }

        /// <summary>
        /// Set single site assets sensors
        /// </summary>
        /// <param name="cardViewSiteDetails">site details</param>
        private void SetSingleSiteAssetsSensors(SiteDetails cardViewSiteDetails)
        {
        }

        /// <summary>
        /// Get the new or acknowledged notification count
        /// </summary>
        /// <param name="isNew">isNew property</param>
        /// <returns>notification count</returns>
        public async Task<string> GetNotificationCount(bool isNew)
        {
            // Fetches the site's events of the last 30 days and counts them by their Acknowledged
            // flag. For isNew it stores the count in NewCount and the new header and returns it as
            // "(n)"; otherwise it stores AckCount and the acknowledged header text and returns
            // null. With 5 events of which 2 are acknowledged, the new call returns "(3)" and the
            // other call writes "(2)".
            try
            {
                // Ticks are read from local time before any network work, so the elapsed time sent
                // to analytics covers the token refresh and the events request.
                long TimeStart = DateTime.Now.Ticks;
                // When offline, the connection banner is shown, which also makes the refresh
                // commands skip further loads while it stays visible.
                if (this.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    this.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    this.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    this.IsErrorVisible = true;
                    return null;
                }
                
                DateTime Today = DateTime.UtcNow;
                // The window reaches 30 days back from the current UTC time; only events the
                // server returns for that range are counted.
                var Yesterday = Today.AddDays(-30);
                // The token refresh runs before each API request made in this class.
                await App.UpdateAuthTokenIfExpired();
                var allEvents = await App.User.Sites.GetEventsAsync(this.SiteId, Yesterday);
                int count = -1;
                if (isNew)
                {
                    // Events with Acknowledged false count as new.
                    count = allEvents.Where(x => x.Acknowledged == false).Count();

                    this.NewCount = count;
                    if (this.NewCount >= 0)
                    {
                        // The header text and the return value use the same bracketed format, e.g.
                        // "(3)", so the new header's wrapper and NoOfNewNotificationCount show the
                        // same thing.
                        this.NewNotificationHeaderTemplate.NoOfNewNotificationCount = "(" + this.NewCount + ")";
                        long TimeEnd = DateTime.Now.Ticks;
                        // TotalSeconds is cast to long, which truncates: a 1.8 second call is
                        // reported as 1, and anything under one second as 0.
                        App.DataAnalyticsServiceHandle.SendTimings(ScreenTags.SCR_SINGLE_SITE_DETAILS, (long)(new TimeSpan(TimeEnd - TimeStart)).TotalSeconds, TimingVariable.PROCESSING, TimingLabel.SINGLE_SITE_NEW_COUNT);
                        return "(" + this.NewCount + ")";
                    }

                    this.UpdateCountTime = string.Format(ResourceData.AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
                    return null;
                }

                // In the acknowledged path the count goes only to AckCount and the acknowledged
                // header; the method still returns null, so the wrapper around this call carries
                // no text.
                int acknowledgedEvents = allEvents.Where(x => x.Acknowledged == true).Count();

                if (acknowledgedEvents >= 0)
                {
                    this.AckCount = acknowledgedEvents;
                    this.acknowledgedHeaderTemplate.NoOfNewNotificationCount = "(" + this.AckCount + ")";
                }

                long TimeEnd1 = DateTime.Now.Ticks;
                App.DataAnalyticsServiceHandle.SendTimings(ScreenTags.SCR_SINGLE_SITE_DETAILS, (long)(new TimeSpan(TimeEnd1 - TimeStart)).TotalSeconds, TimingVariable.PROCESSING, TimingLabel.SINGLE_SITE_ACK_COUNT);
                // The time stamp records when the acknowledged count was computed.
                this.UpdateCountTime = string.Format(ResourceData.AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
                return null;
            }
            catch (WebApiProxyResponseException ex)
            {
                // A 401 response is logged but shows no banner; any other status replaces the
                // banner with the generic error text.
                if ((int)ex.StatusCode != 401)
                {
                    this.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    this.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    this.IsErrorVisible = true;
                }
                // The record goes to the local exception database and the exception to analytics;
                // the two catch blocks differ only in the 401 check.
                ExceptionModel exceptionModel = new ExceptionModel() { ExceptionOrigin = "SingleSiteAssetsViewModel:GetNewNotificationCount", ExceptionMessage = "Exception occured while fetching new notificaiton count", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
                return null;
            }
            catch (Exception ex)
            {
                this.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                this.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                this.IsErrorVisible = true;
                ExceptionModel exceptionModel = new ExceptionModel() { ExceptionOrigin = "SingleSiteAssetsViewModel:GetNewNotificationCount", ExceptionMessage = "Exception occured while fetching new notificaiton count", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
                return null;
            }
        }

        /// <summary>
        /// Load asset data
        /// </summary>
        /// <returns>List of asset data</returns>
        public async Task<ObservableCollection<SingleAssetDetails>> LoadAssetsData()
        {
            // Builds one SingleAssetDetails row per asset returned for SiteId, classifies it as
            // genset, transfer switch, master control, PS0600 or Arrow, fills control state and
            // status through the helper methods, and returns the rows sorted by name. Loss of
            // connectivity and exceptions set the banner and return null; a
            // WebApiProxyResponseException is stored locally but not sent to analytics.
            try
            {
                long TimeStart = DateTime.Now.Ticks;

                if (this.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    this.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    this.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    this.IsErrorVisible = true;
                    return null;
                }

                var records = new ObservableCollection<SingleAssetDetails>();
                await App.UpdateAuthTokenIfExpired();
                var assets = await App.User.Sites.GetAssetsAsync(this.SiteId);

                // The index numbers assets in server order; sorting at the end reorders the rows,
                // so AssetIndex_0 belongs to the first asset the server returned, not to the first
                // row shown.
                int assetIndex = 0;
                foreach (var asset in assets)
                {
                    SingleAssetDetails singleSiteAsset = new SingleAssetDetails();
                    singleSiteAsset.AssetKind = asset.AssetType.Kind;
                    singleSiteAsset.DeviceType = asset.DeviceType;
                    singleSiteAsset.AssetName = asset.Name;
                    singleSiteAsset.AutomationId = "AssetIndex_" + assetIndex.ToString();
                    // Name and address come from CardViewSiteDetails rather than from the asset.
                    singleSiteAsset.SiteName = this.CardViewSiteDetails.SiteName;
                    // When the status text equals the AssetsData.Normal resource it is replaced
                    // with the localized NoFault text; any other status is shown as its enum name,
                    // and the helpers below may overwrite it.
                    singleSiteAsset.Status = asset.Status.ToString().Equals(AssetsData.Normal) ? ResourceData.AssetsData.ResourceManager.GetString("NoFault", new CultureInfo(App.LanguagePreference)) : asset.Status.ToString();
                    singleSiteAsset.AssetId = (Guid)asset.Id;
                    singleSiteAsset.SiteID = this.SiteId;
                    singleSiteAsset.SiteAddress = this.CardViewSiteDetails.SiteAddress;
                    
                    // All three capabilities must be present: an asset with Generator and
                    // TransferSwitch but no Source1 is not PS0600 and is classified by its kind
                    // alone.
                    this.IsPS0600 = asset.Capabilities.Any(s => s.Equals("Generator", StringComparison.OrdinalIgnoreCase)) && asset.Capabilities.Any(s => s.Equals("TransferSwitch", StringComparison.OrdinalIgnoreCase)) && asset.Capabilities.Any(s => s.Equals("Source1", StringComparison.OrdinalIgnoreCase));
                    // A genset-kind asset that is also PS0600 skips this branch and is handled
                    // together with the transfer switches below.
                    if (asset.AssetType.Kind.ToString().Equals(AssetsData.GensetKind) && !this.IsPS0600)
                    {
                        singleSiteAsset.AssetType = AssetType.Genset;
                        singleSiteAsset.AssetImageName = "GensetThumbnail.png";
                        GensetControlState(asset, singleSiteAsset);
                    }
                    else if (asset.AssetType.Kind.ToString().Equals(AssetsData.TransferSwitchKind) || this.IsPS0600 || asset.AssetType.Kind == AssetKind.MasterControl)
                    {
                        // The next branch takes transfer switches, any PS0600 asset whatever its
                        // kind, and master controls. Except for master controls, each is first
                        // typed as ATS, with the genset thumbnail for PS0600 and the switch
                        // thumbnail otherwise.
                        if (asset.AssetType.Kind != AssetKind.MasterControl)
                        {
                            singleSiteAsset.AssetType = AssetType.ATS;
                            singleSiteAsset.AssetImageName = this.IsPS0600 ? "GensetThumbnail.png" : "SwitchesThumbnail.png";
                        }
                        else
                        {
                            singleSiteAsset.AssetType = AssetType.MasterControl;
                            singleSiteAsset.AssetImageName = "DMC1000.png";
                        }

                        // The transfer switch control state supplies the ControlState text and
                        // icon; a null result falls back to the unknown icon and the UnKnown text.
                        TransferSwitchCommon tsCommon = new TransferSwitchCommon();
                        TransferSwitchControlStateModel transferSwitchControlState = tsCommon.GetTransferSwitchControlState(asset, this.IsPS0600);
                        if (transferSwitchControlState != null)
                        {
                            // The enum value's name is used as the icon string.
                            singleSiteAsset.ControlStateIcon = transferSwitchControlState.TransferSwitchControlState.ToString();
                            singleSiteAsset.ControlState = transferSwitchControlState.TransferSwitchStatusText;
                        }
                        else
                        {
                            singleSiteAsset.ControlStateIcon = "UnknownStatusIcon.png";
                            singleSiteAsset.ControlState = ResourceData.AppData.ResourceManager.GetString("UnKnown", new CultureInfo(App.LanguagePreference));
                        }
                        // For PS0600 the type is switched from ATS to PS0600 and the genset state
                        // is added on top; because GensetControlState writes only
                        // AssetIconSetState while IsPS0600 is true, the transfer switch
                        // ControlState set above is kept.
                        if (this.IsPS0600)
                        {
                            singleSiteAsset.AssetType = AssetType.PS0600;
                            GensetControlState(asset, singleSiteAsset);
                        }
                    }
                    else if (asset.AssetType.Kind.ToString().Equals(AssetsData.ArrowUnitKind))
                    {
                        // Arrow units show a source indicator and take their control state and
                        // status from their own telemetry.
                        singleSiteAsset.AssetType = AssetType.Arrow;
                        singleSiteAsset.AssetImageName = "arrow.png";
                        singleSiteAsset.SourceIsVisible = true;
                        ArrowGensetControlState(asset, singleSiteAsset);
                    }

                    // Runs for every asset, including kinds matched by none of the branches above,
                    // which get no type or image. It runs last, so its Offline and Unknown
                    // handling overrides the Status and ControlState set by the kind-specific
                    // helpers.
                    GetAssetStatus(asset, singleSiteAsset);
                    records.Add(singleSiteAsset);
                    assetIndex++;
                }

                // An empty site switches to the empty-state stack; a site with rows only switches
                // the list on.
                if (records.Count == 0)
                {
                    this.IsListVisible = false;
                    this.IsStackVisible = true;
                }
                else
                {
                    this.IsListVisible = true;
                }

                this.UpdateTime = string.Format(ResourceData.AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
                // OrderBy uses the default string comparer on AssetName and builds a new
                // collection, so the returned object is not the one filled in the loop.
                records = new ObservableCollection<SingleAssetDetails>(records.OrderBy(x => x.AssetName));
                long TimeEnd = DateTime.Now.Ticks;
                // Reported under the data-load timing variable, truncated to whole seconds like
                // the count timings.
                App.DataAnalyticsServiceHandle.SendTimings(ScreenTags.SCR_SINGLE_SITE_DETAILS, (long)(new TimeSpan(TimeEnd - TimeStart)).TotalSeconds, TimingVariable.DATA_LOAD, TimingLabel.SINGLE_SITE_DETAILS);
                return records;
            }
            catch (WebApiProxyResponseException ex)
            {
                if ((int)ex.StatusCode != 401)
                {
                    this.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    this.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    this.IsErrorVisible = true;
                }
                // Unlike the generic catch below and the other loaders, this catch saves the
                // record locally without calling SendErrors.
                ExceptionModel exceptionModel = new ExceptionModel() { ExceptionOrigin = "SingleSiteAssetsViewModel:LoadAssetsData", ExceptionMessage = "Exception occured while fetching asset data", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                return null;
            }
            catch (Exception)
            {
                this.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                this.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                this.IsErrorVisible = true;
                ExceptionModel exceptionModel = new ExceptionModel() { ExceptionOrigin = "SingleSiteAssetsViewModel:LoadAssetsData", ExceptionMessage = "Exception occured while fetching asset data", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                return null;
            }
        }

        /// <summary>
        /// ArrowState helper function
        /// </summary>
        /// <param name="asset">asset parameter</param>
        /// <param name="singleSiteAsset">singleSiteAsset parameter</param>
        private void ArrowGensetControlState(AssetDetailModel asset, SingleAssetDetails singleSiteAsset)
        {
            // Derives an Arrow unit's control state, icon state and fault status from its last
            // telemetry. Only GensetType is set when the kind does not match or there is no
            // telemetry. An Offline or Unknown operational status replaces all the derived values
            // with one text and icon at the end. Exceptions set the banner and are logged, and
            // LoadAssetsData still adds the partly filled row.
            try
            {
                singleSiteAsset.GensetType = GetResourceData.GetResourceValueFromAppData("Arrow");
                if (asset.AssetType.Kind.ToString().Equals(AssetsData.ArrowUnitKind.ToString()) && asset.LastTelemetry != null)
                {
                    // powersource is matched as an exact string; a missing property yields null
                    // and falls to the default case, which shows None with the utility-unavailable
                    // icon.
                    switch (GetPropertyValueAsString(asset, "powersource"))
                    {
                        case "1":       // Generator
                            singleSiteAsset.ControlState = GetResourceData.GetResourceValueFromAppData("Generator_Power");
                            singleSiteAsset.ControlStateIcon = "arrow_connected_to_generator_available.png";
                            break;
                        case "2":       // Utility
                            singleSiteAsset.ControlState = GetResourceData.GetResourceValueFromAppData("Utility_Power");
                            singleSiteAsset.ControlStateIcon = "arrow_utility_available_to_home_icon.png";
                            // Utility power with utilityavailable "0" keeps the Utility_Power text
                            // but swaps to the unavailable icon; any other value, or a missing
                            // property, keeps the available icon.
                            if (GetPropertyValueAsString(asset, "utilityavailable") == "0")
                            {
                                singleSiteAsset.ControlStateIcon = "arrow_utility_unavailable_to_homeicon.png";
                            }

                            break;
                        default:
                            singleSiteAsset.ControlState = GetResourceData.GetResourceValueFromAppData("None");
                            singleSiteAsset.ControlStateIcon = "arrow_utility_unavailable_to_homeicon.png";
                            break;
                    }

                    // Sets AssetIconSetState from gensetstatus before the fault and offline
                    // checks, which may still overwrite it.
                    AssetIconStatus(asset, singleSiteAsset);

                    // Uses the same codes as faultTypeDictionary, but each case also picks an
                    // icon: Shutdown and Fault share the shutdown icon, and unmatched or missing
                    // values show UnKnown with the unknown icon.
                    switch (GetPropertyValueAsString(asset, "faulttype"))
                    {
                        case "0":
                            singleSiteAsset.Status = GetResourceData.GetResourceValueFromAssetsData("Normal");
                            singleSiteAsset.StatusIcon = "NoFaultStatusIcon.png";
                            break;
                        case "1":
                            singleSiteAsset.Status = GetResourceData.GetResourceValueFromAppData("Warning");
                            singleSiteAsset.StatusIcon = "WarningStatusIcon.png";
                            break;
                        case "2":
                            singleSiteAsset.Status = GetResourceData.GetResourceValueFromAppData("Shutdown");
                            singleSiteAsset.StatusIcon = "FaultShutdownIcon.png";
                            break;
                        case "4":
                            singleSiteAsset.Status = GetResourceData.GetResourceValueFromAppData("gensetstatus_Fault");
                            singleSiteAsset.StatusIcon = "FaultShutdownIcon.png";
                            break;
                        default:
                            singleSiteAsset.Status = GetResourceData.GetResourceValueFromAppData("UnKnown");
                            singleSiteAsset.StatusIcon = "UnknownStatusIcon.png";
                            break;
                    }

                    // Both statuses start from the UnKnown text and the generic unknown icon;
                    // Offline switches to the Offline text and the Arrow unknown asset icon. All
                    // five fields get that one pair, so an offline unit shows Offline as status,
                    // control state and icon state.
                    if(asset.Status==OperationalStatus.Offline||asset.Status==OperationalStatus.Unknown){ 
                        string localizedString = GetResourceData.GetResourceValueFromAppData("UnKnown");
                        string assetUnknownIcon = "UnknownStatusIcon.png";
                        if (asset.Status == OperationalStatus.Offline)
                        {
                            localizedString =GetResourceData.GetResourceValueFromAppData("Offline");
                            assetUnknownIcon = "arrow_unknown_asset_icon.png";
                        }
                        singleSiteAsset.Status = localizedString;
                        singleSiteAsset.StatusIcon = assetUnknownIcon;
                        singleSiteAsset.ControlStateIcon = assetUnknownIcon;
                        singleSiteAsset.ControlState = localizedString;
                        singleSiteAsset.AssetIconSetState = localizedString;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here set the shared banner and are logged, but are not rethrown, so
                // LoadAssetsData carries on with the next step for this asset.
                this.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                this.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                this.IsErrorVisible = true;
                ExceptionModel exceptionModel = new ExceptionModel() { ExceptionOrigin = "SingleSiteAssetsViewModel:ArrowGensetControlState", ExceptionMessage = "Exception occured while setting control state", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
            }
        }

        /// <summary>
        /// Turns the raw gensetstatus code into the localized icon-state text, grouping codes as
        /// the gensetStatus dictionary does (1 and 8, 3 and 21, 4 and 9 share a text); unknown or
        /// missing codes give UnKnown. Callers must make sure LastTelemetry is non-null, since
        /// GetPropertyValueAsString reads it directly.
        /// </summary>
        private static void AssetIconStatus(AssetDetailModel asset, SingleAssetDetails singleSiteAsset)
        {
            switch (GetPropertyValueAsString(asset, "gensetstatus"))
            {
                case "1":
                case "8":
                    singleSiteAsset.AssetIconSetState = GetResourceData.GetResourceValueFromAppData("gensetstatus_Stopped");
                    break;
                case "3":
                case "21":
                    singleSiteAsset.AssetIconSetState = GetResourceData.GetResourceValueFromAppData("gensetstatus_Cranking");
                    break;
                case "6":
                    singleSiteAsset.AssetIconSetState = GetResourceData.GetResourceValueFromAppData("gensetstatus_Fault");
                    break;
                case "4":
                case "9":
                    singleSiteAsset.AssetIconSetState = GetResourceData.GetResourceValueFromGenSetData("Running");
                    break;
                case "22":
                    singleSiteAsset.AssetIconSetState = GetResourceData.GetResourceValueFromAppData("gensetstatus_Exercising");
                    break;
                case "23":
                    singleSiteAsset.AssetIconSetState = GetResourceData.GetResourceValueFromAppData("gensetstatus_Cooldown");
                    break;
                default:
                    singleSiteAsset.AssetIconSetState = GetResourceData.GetResourceValueFromAppData("UnKnown");
                    break;
            }
        }

        /// <summary>
        /// Returns the value of the first telemetry property whose name equals name ignoring case,
        /// as a string, or null when no property matches or its value is null. The cast to object
        /// makes FirstOrDefault yield null for no match whatever the value type, so callers cannot
        /// tell the two cases apart. It reads asset.LastTelemetry directly, so callers test it for
        /// null first.
        /// </summary>
        private static string GetPropertyValueAsString(AssetDetailModel asset, string name)
        {
            var value = asset.LastTelemetry.Properties.Where(d => d.Name.Equals(name, StringComparison.OrdinalIgnoreCase)).Select(d => (object)d.Value).FirstOrDefault();
            if (value == null) { return null; }
            else { return value.ToString(); }
        }

        /// <summary>
        /// GensetControlState helper function
        /// </summary>
        /// <param name="asset">asset parameter</param>
        /// <param name="singleSiteAsset">singleSiteAsset parameter</param>
        private void GensetControlState(AssetDetailModel asset, SingleAssetDetails singleSiteAsset)
        {
            // Maps the controlstate telemetry string, compared exactly and case-sensitively, to an
            // icon name and a localized text, for genset-kind assets or whenever IsPS0600 is set
            // for the current asset. For PS0600 only AssetIconSetState is written; otherwise
            // ControlStateIcon and ControlState are written, and they become null when there is no
            // telemetry or the kind does not qualify.
            try
            {
                // GensetType is set from an app resource even when no telemetry is available.
                singleSiteAsset.GensetType = GetResourceData.GetResourceValueFromAppData("Cirrus");
                string iconName = null;
                string localizedControlString = null;
                if (asset.AssetType.Kind.ToString().Equals(AssetsData.GensetKind.ToString()) || this.IsPS0600)
                {
                    if (asset.LastTelemetry != null)
                    {
                        // A missing controlstate gives null and the default case; a value in
                        // another casing, such as running, also lands there and shows the unknown
                        // icon.
                        switch (GetPropertyValueAsString(asset, "controlstate"))
                        {
                            case "Running":
                                iconName = "RunningIcon.png";
                                localizedControlString = GetResourceData.GetResourceValueFromGenSetData("Running");
                                break;
                            case "Stopped":
                                iconName = "StoppedIcon.png";
                                localizedControlString = GetResourceData.GetResourceValueFromAppData("Stopped");
                                break;
                            case "Pending":
                                iconName = "StartPendingIcon.png";
                                // The Start and Pending texts are joined directly, with no
                                // separator added here.
                                localizedControlString = GetResourceData.GetResourceValueFromAppData("Start")+GetResourceData.GetResourceValueFromAppData("Pending");
                                break;
                            case "Warmup":
                                iconName = "WarmUpAtIdleIcon.png";
                                localizedControlString = GetResourceData.GetResourceValueFromAppData("Warm_Up");
                                break;
                            case "CoolDownRated":
                                iconName = "CooldownAtRatedIcon.png";
                                localizedControlString = GetResourceData.GetResourceValueFromAppData("CoolDown_At_Rated");
                                break;
                            case "CoolDownIdle":
                                iconName = "CooldownAtIdleIcon.png";
                                localizedControlString = GetResourceData.GetResourceValueFromAppData("CoolDown_At_Idle");
                                break;
                            default:
                                iconName = "UnknownStatusIcon.png";
                                localizedControlString = GetResourceData.GetResourceValueFromAppData("UnKnown");
                                break;
                        }
                    }
                }
                // When the telemetry block was skipped, the null initial values reach the row
                // unchanged.
                if (this.IsPS0600)
                {
                    singleSiteAsset.AssetIconSetState = localizedControlString;
                }
                else
                {
                    singleSiteAsset.ControlStateIcon = iconName;
                    singleSiteAsset.ControlState = localizedControlString;
                }
            }
            catch (WebApiProxyResponseException ex)
            {
                // The 401 check matches the loaders: such a response is logged but shows no
                // banner.
                if ((int)ex.StatusCode != 401)
                {
                    this.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    this.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    this.IsErrorVisible = true;
                }
                ExceptionModel exceptionModel = new ExceptionModel() { ExceptionOrigin = "SingleSiteAssetsViewModel:GensetControlState", ExceptionMessage = "Exception occured while setting control state", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
            }
            catch (Exception ex)
            {
                this.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                this.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                this.IsErrorVisible = true;
                ExceptionModel exceptionModel = new ExceptionModel() { ExceptionOrigin = "SingleSiteAssetsViewModel:GensetControlState", ExceptionMessage = "Exception occured while setting control state", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
            }
        }

        /// <summary>
        /// GetAssetStatus helper function
        /// </summary>
        /// <param name="asset">asset parameter</param>
        /// <param name="singleSiteAsset">singleSiteAsset parameter</param>
        private static void GetAssetStatus(AssetDetailModel asset, SingleAssetDetails singleSiteAsset)
        {
            // Other statuses leave the icon that was set earlier. For a
            // genset this may be none.
            switch (asset.Status)
            {
                // Fault, Normal and Warning change only the status icon, so any status or control
                // text set earlier stays.
                case OperationalStatus.Fault:
                    singleSiteAsset.StatusIcon = "FaultShutdownIcon.png";
                    break;
                case OperationalStatus.Normal:
                    singleSiteAsset.StatusIcon = "NoFaultStatusIcon.png";
                    break;
                // Offline also overwrites Status, ControlState and their icons, replacing what the
                // kind-specific helpers set; ActualStatus is set in this class only here and in
                // the Unknown case.
                case OperationalStatus.Offline:
                    singleSiteAsset.ActualStatus = ResourceData.AppData.ResourceManager.GetString("Offline", new CultureInfo(App.LanguagePreference));
                    singleSiteAsset.StatusIcon = "arrow_unknown_asset_icon.png";
                    singleSiteAsset.Status = ResourceData.AppData.ResourceManager.GetString("Offline", new CultureInfo(App.LanguagePreference));
                    singleSiteAsset.ControlState = ResourceData.AppData.ResourceManager.GetString("Offline", new CultureInfo(App.LanguagePreference));
                    singleSiteAsset.ControlStateIcon = "arrow_unknown_asset_icon.png";
                    break;
                // Unknown mirrors Offline, using the UnKnown text and the generic unknown icon.
                case OperationalStatus.Unknown:
                    singleSiteAsset.ActualStatus = ResourceData.AppData.ResourceManager.GetString("UnKnown", new CultureInfo(App.LanguagePreference));
                    singleSiteAsset.StatusIcon = "UnknownStatusIcon.png";
                    singleSiteAsset.ControlState = ResourceData.AppData.ResourceManager.GetString("UnKnown", new CultureInfo(App.LanguagePreference));
                    singleSiteAsset.Status = ResourceData.AppData.ResourceManager.GetString("UnKnown", new CultureInfo(App.LanguagePreference));
                    singleSiteAsset.ControlStateIcon = "UnknownStatusIcon.png";
                    break;
                case OperationalStatus.Warning:
                    singleSiteAsset.StatusIcon = "WarningStatusIcon.png";
                    break;
            }
        }

        /// <summary>
        /// Load Sensor data
        /// </summary>
        /// <returns>List of sensor data</returns>
        public async Task<ObservableCollection<SensorDetail>> LoadArrowSensorData()
        {
            // Turns one asset's last telemetry properties into display rows. Names are renamed
            // through GenSetDataPropertyDictionary and split at camel-case boundaries. Numeric
            // values are rounded to two places and given units, and faulttype, gensetstatus and
            // loadstatus are replaced by their dictionary texts. true, false, active and inactive
            // become Active or Inactive, null values show the EmptyString resource, and any other
            // text produces no row.
            try
            {
                if (this.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    this.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    this.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    this.IsErrorVisible = true;
                    return null;
                }
                
                await App.UpdateAuthTokenIfExpired();
                var records = new ObservableCollection<SensorDetail>();
                // The whole asset detail is fetched by AssetId; a null response or a missing
                // LastTelemetry throws on the next line and ends in the generic catch, which
                // returns null.
                var response = await this.GetArrowSensorRecordsAsync();
                foreach (var arrowSite in response.LastTelemetry.Properties)
                {
                    string sensorProperty = arrowSite.Name;

                    string formattedPropertyName;
                    // TryGetValue leaves formattedPropertyName null for names not in the map, so
                    // the raw name is used.
                    this.GenSetDataPropertyDictionary.TryGetValue(arrowSite.Name.ToLower(), out formattedPropertyName);

                    sensorProperty = string.IsNullOrEmpty(formattedPropertyName) ? arrowSite.Name : formattedPropertyName;
                    // The regex inserts a space between a lowercase letter and the capital that
                    // follows it: GeneratorPercentLoadStatus becomes Generator Percent Load
                    // Status, while an all-lowercase raw name such as utilityavailable stays as it
                    // is.
                    sensorProperty = Regex.Replace(sensorProperty, "([a-z])([A-Z])", "$1 $2");

                    string SensorValue = string.Empty;

                    if (arrowSite.Value != null)
                    {
                        // Lowercased so the boolean checks below match any casing; the explicit
                        // string cast throws InvalidCastException for a non-string value, which
                        // ends the whole load in the generic catch.
                        SensorValue = ((string)arrowSite.Value).ToString().ToLower();
                    }
                    else
                    {
                        SensorDetail emptySensorDetail = new SensorDetail { SensorProperty = sensorProperty, SensorValue = ResourceData.GenSetData.EmptyString };
                        records.Add(emptySensorDetail);
                        continue;
                    }

                    decimal resultValues;
                    // Parsing uses en-US number rules, so 12.345 is read with a decimal point
                    // whatever the device language.
                    if (decimal.TryParse(SensorValue, NumberStyles.Number, new CultureInfo("en-US"), out resultValues))
                    {
                        if (!SensorValue.Equals("true") && !SensorValue.Equals("false"))
                        {
                            SensorDetail sensorDetail = new SensorDetail();
                            sensorDetail.SensorProperty = sensorProperty;
                            // Math.Round with two places rounds midpoints to even: 12.345 gives
                            // 12.34 and 12.355 gives 12.36. ToString then formats with the current
                            // culture, so the decimal separator shown may differ from the one
                            // parsed.
                            sensorDetail.SensorValue = Math.Round(resultValues, 2).ToString();

                            string units;
                            // Names without a unit leave units null, and concatenating null adds
                            // nothing, so 75 stays 75.
                            this.DataUnitDictionary.TryGetValue(arrowSite.Name.ToLower(), out units);
                            sensorDetail.SensorValue = sensorDetail.SensorValue + units;

                            // These three codes replace the rounded number entirely. The lookup
                            // uses the raw Value, so 1 maps to the Warning text but 1.0, which
                            // still parses as a number, finds no key and shows UnKnown.
                            if (arrowSite.Name.ToLower().Equals("faulttype"))
                            {
                                string faultTypeText;
                                this.faultTypeDictionary.TryGetValue((string)arrowSite.Value, out faultTypeText);
                                sensorDetail.SensorValue = string.IsNullOrEmpty(faultTypeText) ? GetResourceData.GetResourceValueFromAppData("UnKnown") : faultTypeText;
                            }
                            else if (arrowSite.Name.ToLower().Equals("gensetstatus"))
                            {
                                string gensetStatusText;
                                this.gensetStatus.TryGetValue((string)arrowSite.Value, out gensetStatusText);
                                sensorDetail.SensorValue = string.IsNullOrEmpty(gensetStatusText) ? GetResourceData.GetResourceValueFromAppData("UnKnown") : gensetStatusText;
                            }
                            else if (arrowSite.Name.ToLower().Equals("loadstatus"))
                            {
                                string LoadstatusText;
                                this.loadStatus.TryGetValue((string)arrowSite.Value, out LoadstatusText);
                                sensorDetail.SensorValue = string.IsNullOrEmpty(LoadstatusText) ? GetResourceData.GetResourceValueFromAppData("UnKnown") : LoadstatusText;
                            }

                            records.Add(sensorDetail);
                        }
                    }
                    else if (SensorValue.Equals("true", StringComparison.OrdinalIgnoreCase) || SensorValue.Equals("false", StringComparison.OrdinalIgnoreCase) || SensorValue.Equals("active", StringComparison.OrdinalIgnoreCase) || SensorValue.Equals("inactive", StringComparison.OrdinalIgnoreCase))
                    {
                        // Non-numeric values reading true, false, active or inactive become the
                        // Active or Inactive sensor text; any other non-numeric value is skipped
                        // and produces no row.
                        SensorDetail sensorDetail2 = new SensorDetail();
                        sensorDetail2.SensorProperty = sensorProperty;
                        if (SensorValue.Equals("true") || SensorValue.Equals("active"))
                        {
                            sensorDetail2.SensorValue = GetResourceData.GetResourceValueFromSensorData("Active");
                        }
                        else
                        {
                            sensorDetail2.SensorValue = GetResourceData.GetResourceValueFromSensorData("Inactive");
                        }
                        
                        records.Add(sensorDetail2);
                    }
                }

                // Stamped after every pass that ends without an exception, even when no rows were
                // produced.
                this.UpdateTime = string.Format(ResourceData.AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
                if (records.Count == 0)
                {
                    this.IsListVisible = false;
                    this.IsStackVisible = true;
                }
                else
                {
                    this.IsListVisible = true;
                }
                return records;
            }
            catch (WebApiProxyResponseException ex)
            {
                if ((int)ex.StatusCode != 401)
                {
                    this.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    this.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    this.IsErrorVisible = true;
                }

                // Logged with the same origin text and message as LoadSensorData, so records from
                // the two sensor loaders look alike.
                ExceptionModel exceptionModel = new ExceptionModel() { ExceptionOrigin = "AnalogSensorsViewModel:LoadSensorData", ExceptionMessage = "Exception Occured while LoadSensorData", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
                return null;
            }
            catch (Exception ex)
            {
                this.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                this.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                this.IsErrorVisible = true;
                ExceptionModel exceptionModel = new ExceptionModel() { ExceptionOrigin = "AnalogSensorsViewModel:LoadSensorData", ExceptionMessage = "Exception Occured while LoadSensorData", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
                return null;
            }
        }

        /// <summary>
        /// Load Sensor data
        /// </summary>
        /// <returns>List of sensor data</returns>
        public async Task<ObservableCollection<SensorDetail>> LoadSensorData()
        {
            // Builds display rows from the site-wide sensor list for SiteId. For Arrow sites
            // faulttype is dropped and names are renamed and split; other sites keep raw names.
            // Null values show the EmptyString resource, true and false become Active or Inactive,
            // and every other value must parse as an en-US number, then is rounded to two places
            // and followed by its own Unit. A value that is not a number throws, so the whole load
            // returns null with the banner shown.
            try
            {
                if (this.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    this.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    this.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    this.IsErrorVisible = true;
                    return null;
                }

                await App.UpdateAuthTokenIfExpired();
                var records = new ObservableCollection<SensorDetail>();
                var transferResponse = await this.GetAnalogSensorRecordsAsync();

                foreach (var assetProperty in transferResponse)
                {
                    string sensorProperty = assetProperty.Name;

                    // The four renames test the same variable one after another, but no new name
                    // matches a later test, so at most one applies. Other names, such as
                    // averageenginespeed, are only split at camel-case boundaries here.
                    if (this.IsArrowGlobal)
                    {
                        if (sensorProperty.ToLower().Equals("faulttype"))
                        {
                            continue;
                        }

                        if (sensorProperty.ToLower().Equals("gensetpercentload"))
                        {
                            sensorProperty = "GeneratorPercentLoadStatus";
                        }

                        if (sensorProperty.ToLower().Equals("frequencyop"))
                        {
                            sensorProperty = "GeneratorFrequency";
                        }

                        if (sensorProperty.ToLower().Equals("gensetstatus"))
                        {
                            sensorProperty = "Status";
                        }

                        if (sensorProperty.ToLower().Equals("gensetvoltage"))
                        {
                            sensorProperty = "Voltage";
                        }
                        sensorProperty = Regex.Replace(sensorProperty, "([a-z])([A-Z])", "$1 $2");
                    }

                    string SensorValue = string.Empty;
                    if (assetProperty.Value != null)
                    {
                        // Lowercased only for the true and false test; the numeric branch parses
                        // the original Value again.
                        SensorValue = ((string)assetProperty.Value).ToString().ToLower();
                    }
                    else
                    {
                        SensorDetail sensorDetail = new SensorDetail { SensorProperty = sensorProperty, SensorValue = ResourceData.GenSetData.EmptyString };
                        records.Add(sensorDetail);
                        continue;
                    }

                    if (SensorValue.Equals("true") || SensorValue.Equals("false"))
                    {
                        SensorDetail sensorDetail = new SensorDetail
                        {
                            SensorProperty = sensorProperty,
                            SensorValue = SensorValue.Equals("true") ? GetResourceData.GetResourceValueFromSensorData("Active") : GetResourceData.GetResourceValueFromSensorData("Inactive")
                        };
                        records.Add(sensorDetail);
                    }
                    else
                    {
                        CultureInfo culture = new CultureInfo("en-US");
                        // The value "3.14159" gives 3.14, and with Unit "V" the row reads 3.14V;
                        // ToString formats with the current culture, and a value that is not a
                        // number throws FormatException.
                        double value = Math.Round(double.Parse(((string)assetProperty.Value).ToString(), culture), 2);
                        // A null or empty Unit adds nothing to the value text.
                        string unit = (string.IsNullOrEmpty(assetProperty.Unit)) ? "" : ((string)(assetProperty.Unit)).ToString();
                        var SensorDetail = new SensorDetail
                        {
                            SensorProperty = sensorProperty,
                            SensorValue = value.ToString() + unit
                        };
                        records.Add(SensorDetail);
                    }
                }

                this.UpdateTime = string.Format(ResourceData.AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
                if (records.Count == 0)
                {
                    this.IsListVisible = false;
                    this.IsStackVisible = true;
                }
                else
                {
                    this.IsListVisible = true;
                }
                return records;
            }
            catch (WebApiProxyResponseException ex)
            {
                if ((int)ex.StatusCode != 401)
                {
                    this.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    this.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    this.IsErrorVisible = true;
                }

                ExceptionModel exceptionModel = new ExceptionModel() { ExceptionOrigin = "AnalogSensorsViewModel:LoadSensorData", ExceptionMessage = "Exception Occured while LoadSensorData", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
                return null;
            }
            catch (Exception ex)
            {
                this.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                this.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                this.IsErrorVisible = true;
                ExceptionModel exceptionModel = new ExceptionModel() { ExceptionOrigin = "AnalogSensorsViewModel:LoadSensorData", ExceptionMessage = "Exception Occured while LoadSensorData", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
                return null;
            }
        }

        /// <summary>
        /// Get Arrow sensor records from server
        /// </summary>
        /// <returns>sensor records</returns>
        public async Task<AssetDetailModel> GetArrowSensorRecordsAsync()
        {
            // Refreshes the token again before fetching, and fetches by AssetId rather than
            // SiteId.
            await App.UpdateAuthTokenIfExpired();
            return await App.User.Assets.GetDetailAsync(this.AssetId);
        }

        /// <summary>
        /// Get Sensor records from server
        /// </summary>
        /// <returns>sensor records</returns>
        public async Task<List<SensorDetailModel>> GetAnalogSensorRecordsAsync()
        {
            // Fetches the sensor list for the whole site by SiteId after its own token refresh.
            await App.UpdateAuthTokenIfExpired();
            return await App.User.Sites.GetSensorDataAsync(this.SiteId);
        }
        #endregion

        #region Command Details

        /// <summary>
        /// Site details refresh command
        /// </summary>
        private Command singleSiteRefreshCommand;

        /// <summary>
        /// Gets Single Site Refresh command
        /// </summary>
        public Command SingleSiteRefreshCommand
        {
            get
            {
                // Created on first access and reused afterwards; CanExecute is the negation of
                // IsSingleSiteBusy.
                return this.singleSiteRefreshCommand ??
                    (this.singleSiteRefreshCommand = new Command(this.OnInvokeSiteDetailsRefreshCommand, () => !this.IsSingleSiteBusy));
            }
        }

        /// <summary>
        /// Refreshes the site header data and Arrow status. It runs only when no site refresh is in
        /// progress and no connection error banner is showing. After the reload the busy flag is
        /// held for two more seconds by a one-shot timer, so a second pull within that time returns
        /// at once.
        /// </summary>
        private async void OnInvokeSiteDetailsRefreshCommand()
        {
            try
            {
                if (this.IsSingleSiteBusy)
                {
                    return;
                }

                this.IsSingleSiteBusy = true;
                await App.UpdateAuthTokenIfExpired();
                // Proceeds unless ErrorHeader is the connection header text and the banner is
                // visible: a visible generic error still allows the reload, a visible connection
                // error does not.
                if (!this.ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")) || !this.IsErrorVisible)
                {
                    this.IsErrorVisible = false;
                    // Passing null with IsRefresh true makes SetSingleSiteAssets fetch the details
                    // itself by the current site id.
                    await this.SetSingleSiteAssets(null, true);
                }

                // Device.StartTimer repeats while the callback returns true; returning false makes
                // this a single call two seconds later.
                Device.StartTimer(TimeSpan.FromSeconds(2), () =>
                {
                    this.IsSingleSiteBusy = false;
                    return false;
                });
            }
            catch (Exception ex)
            {
                // On an exception the flag is cleared at once, without the two-second delay.
                this.IsSingleSiteBusy = false;
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);          
            }
        }

        /// <summary>
        /// Asset list refresh command
        /// </summary>
        private Command assetListRefreshCommand;

        /// <summary>
        /// Gets asset list refresh command
        /// </summary>
        public Command AssetListRefreshCommand
        {
            get
            {
                // Created on first access; enabled while IsBusy is false, and re-queried when this
                // command calls ChangeCanExecute.
                return this.assetListRefreshCommand ??
                    (this.assetListRefreshCommand = new Command(this.OnInvokeAssetListRefreshCommand, () => !this.IsBusy));
            }
        }

        /// <summary>
        /// Starts a new asset load without awaiting it: LoadAssetsData is wrapped in a
        /// NotifyTaskCompletion, assigned to SingleSite for binding, and watched by
        /// SingleSite_PropertyChanged. IsBusy is raised and cleared within this synchronous call,
        /// so it keeps only overlapping starts apart, not a start and a load still running.
        /// </summary>
        private void OnInvokeAssetListRefreshCommand()
        {
            try
            {
                if (this.IsBusy)
                {
                    return;
                }
                this.IsBusy = true;
                // ChangeCanExecute makes bound controls read CanExecute again, which is now false.
                this.AssetListRefreshCommand.ChangeCanExecute();
                // Same connection-banner rule as the site refresh: only a visible connection error
                // stops the load.
                if (!this.ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")) || !this.IsErrorVisible)
                {
                    this.IsErrorVisible = false;
                    this.SingleSite = new NotifyTaskCompletion<ObservableCollection<SingleAssetDetails>>(this.LoadAssetsData());
                    this.SingleSite.PropertyChanged += this.SingleSite_PropertyChanged;
                }

                this.IsBusy = false;
                this.AssetListRefreshCommand.ChangeCanExecute();
            }
            catch (Exception ex)
            {
                // An exception thrown after IsBusy was raised skips the reset lines, so IsBusy and
                // the command's CanExecute stay as they were at that point.
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);       
            }
        }

        /// <summary>
        /// Method to handle event of activity property changed
        /// </summary>
        /// <param name="sender">sender parameter</param>
        /// <param name="e">PropertyChange argument</param>
        private void TaskHeaderNotificationCount_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Senders of any other type are ignored; for a matching wrapper that reports faulted,
            // canceled or not yet completed, IsBusy is cleared.
            NotifyTaskCompletion<ObservableCollection<string>> task = sender as NotifyTaskCompletion<ObservableCollection<string>>;
            if (task == null)
            {
                return;
            }

            if (task.IsFaulted == true || task.IsNotCompleted == true || task.IsCanceled == true)
            {
                this.IsBusy = false;
            }
        }
        /// <summary>
        /// Method to handle event of activity property changed
        /// </summary>
        /// <param name="sender">sender parameter</param>
        /// <param name="e">PropertyChange argument</param>
        private void SingleSite_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Clears IsBusy when the asset load wrapper reports faulted, canceled or not
            // completed; a successful completion leaves IsBusy unchanged.
            NotifyTaskCompletion<ObservableCollection<SingleAssetDetails>> task = sender as NotifyTaskCompletion<ObservableCollection<SingleAssetDetails>>;
            if (task == null)
            {
                return;
            }

            if (task.IsFaulted == true || task.IsNotCompleted == true || task.IsCanceled == true)
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Notification Count Refresh Command
        /// </summary>
        private Command notificationCountRefreshCommand;

        /// <summary>
        /// Gets refresh command
        /// </summary>
        public Command NotificationCountRefreshCommand
        {
            get
            {
                // Created on first access; enabled while IsNotificaitonBusy is false.
                return this.notificationCountRefreshCommand ??
                    (this.notificationCountRefreshCommand = new Command(this.OnInvokeNotificationCountRefreshCommand, () => !this.IsNotificaitonBusy));
            }
        }

        /// <summary>
        /// Requests both counts, acknowledged first, each as its own GetNotificationCount call and
        /// events request, and hands each task to the matching header's
        /// TaskHeaderNotificationCount. Entry is refused while IsBusy is set by the asset or sensor
        /// refresh, and the connection-banner rule matches the other commands. The tasks are not
        /// awaited, so IsNotificaitonBusy is cleared before the counts arrive.
        /// </summary>
        private void OnInvokeNotificationCountRefreshCommand()
        {
            try
            {
                if (this.IsBusy)
                {
                    return;
                }
                this.IsNotificaitonBusy = true;
                this.NotificationCountRefreshCommand.ChangeCanExecute();
                if (!this.ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")) || !this.IsErrorVisible)
                {
                    this.IsErrorVisible = false;
                    // Both header objects must exist, which SetSingleSiteAssetsEvents ensures for
                    // the events page; on other pages acknowledgedHeaderTemplate is null, the
                    // resulting exception is sent to analytics, and IsNotificaitonBusy stays set.
                    this.acknowledgedHeaderTemplate.TaskHeaderNotificationCount = new NotifyTaskCompletion<string>(this.GetNotificationCount(false));
                    this.NewNotificationHeaderTemplate.TaskHeaderNotificationCount = new NotifyTaskCompletion<string>(this.GetNotificationCount(true));
                }

                this.IsNotificaitonBusy = false;
                this.NotificationCountRefreshCommand.ChangeCanExecute();
            }
            catch (Exception ex)
            {
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);       
            }
        }



        /// <summary>
        /// Load asset data
        /// </summary>
        private void SingleSiteLoadData()
        {
            // Starts an asset load into SingleSite and subscribes the notification-count handler;
            // NewNotificationHeaderTemplate and its TaskHeaderNotificationCount must already be
            // set, as the notification refresh command leaves them.
            this.SingleSite = new NotifyTaskCompletion<ObservableCollection<SingleAssetDetails>>(this.LoadAssetsData());
            this.NewNotificationHeaderTemplate.TaskHeaderNotificationCount.PropertyChanged += this.TaskHeaderNotificationCount_PropertyChanged;
        }

        #region Sensor Refresh Command

        /// <summary>
        /// Gets refresh command
        /// </summary>
        public Command RefreshCommand
        {
            get
            {
                // Created on first access; enabled while IsBusy is false.
                return this._refreshCommand ??
                    (this._refreshCommand = new Command(this.OnInvokeSiteStausRefreshCommand, () => !this.IsBusy));
            }
        }

        /// <summary>
        /// Refresh command
        /// </summary>
        private Command _refreshCommand;

        /// <summary>
        /// Method to invoke refresh command
        /// </summary>
        private void OnInvokeSiteStausRefreshCommand()
        {
            // Picks the sensor loader by IsArrowGlobal: the Arrow loader reads one asset's
            // telemetry by AssetId, the other reads the site's sensor list by SiteId. As in the
            // asset refresh, the load is not awaited and IsBusy is cleared right after the task
            // starts; this handler has no try/catch of its own.
            if (this.IsBusy)
            {
                return;
            }
            this.IsBusy = true;
            this.RefreshCommand.ChangeCanExecute();
            // Same connection-banner rule as the other refresh commands.
            if (!this.ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")) || !this.IsErrorVisible)
            {
                this.IsErrorVisible = false;
                if (this.IsArrowGlobal)
                {
                    this.SensorDataItemDetailList = new NotifyTaskCompletion<ObservableCollection<SensorDetail>>(this.LoadArrowSensorData());
                }
                else
                {
                    this.SensorDataItemDetailList = new NotifyTaskCompletion<ObservableCollection<SensorDetail>>(this.LoadSensorData());
                }
                this.SensorDataItemDetailList.PropertyChanged += this.SensorDataItemDetailList_PropertyChanged;
            }
            this.IsBusy = false;
            this.RefreshCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Method to handle event of activity property changed
        /// </summary>
        /// <param name="sender">sender parameter</param>
        /// <param name="e">PropertyChange argument</param>
        private void SensorDataItemDetailList_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Clears IsBusy when the sensor wrapper reports faulted, canceled or not completed; a
            // successful completion leaves it unchanged.
            NotifyTaskCompletion<ObservableCollection<SensorDetail>> task = sender as NotifyTaskCompletion<ObservableCollection<SensorDetail>>;
            if (task == null)
            {
                return;
            }

            if (task.IsFaulted == true || task.IsNotCompleted == true || task.IsCanceled == true)
            {
                this.IsBusy = false;
            }
        }
        #endregion

        
        #endregion
    }
}
