/*
 * Loads site data through SitesHelper for a dashboard view and publishes it as bindable state. A
 * single-site account gets one site's details and header segments, while a multi-site account gets
 * a name-sorted list of every site grouped by account, plus per-status totals written into four
 * header templates. Three pull-to-refresh commands each guard their own busy flag, check the
 * user's preferred account and then run a shared refresh. That refresh starts the card load
 * wrapped in NotifyTaskCompletion, awaits the counts, and lets SetCardview publish the cards once
 * the load completes. Network reachability events and failed loads drive an error banner, a 401
 * response sends a sign-out message instead, and a static hook lets other code start the
 * site-status refresh.
 */
using LormeBex.CustomControl;
using LormeBex.Helper.Common;
using LormeBex.Helper.DependencyInterface;
using LormeBex.Helper.Enum;
using LormeBex.Model;
using LormeBex.Repository;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LormeBex.Views
{
    /// <summary>
    /// Properties that go through Set raise change notification via ViewModelBase; the plain
    /// auto-properties and the four header template setters raise none.
    /// </summary>
    public class AssetStatusViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private bool maskVisible;
        public bool MaskVisible
        {
            get { return maskVisible; }
            set
            {
                Set(ref maskVisible, value);
            }
        }
        /// <summary>
        /// Content of the mask; every shown mask path calls MaskDisplay(true) and then assigns
        /// this.
        /// </summary>
        private DisplayMaskModel diskMaskData;

        public DisplayMaskModel DiskMaskData
        {
            get { return diskMaskData; }
            set { Set(ref diskMaskData, value); }
        }
        /// <summary>
        /// Supplied by the view through the constructor; it is called with true when a mask is
        /// filled in and with false when no mask is wanted.
        /// </summary>
        private System.Action<bool> MaskDisplay;
        /// <summary>
        /// Static, so it holds CheckPreferredAcc of the most recently constructed instance;
        /// invoking it runs that instance's site-status refresh.
        /// </summary>
        public static System.Action PrefferedAccCheck;
        private bool _isErrorVisible;
        /// <summary>
        /// Resolved once in the constructor, whose ReachabilityChanged handler drives the
        /// connection banner.
        /// </summary>
        public INetwork DeviceNetwork { get; set; }
        private bool isSingleSiteVisible;
        /// <summary>
        /// Starts as the connection header; refreshAllData compares against this text to tell the
        /// offline banner apart from a load-error banner.
        /// </summary>
        private string _errorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
        public string ErrorHeader
        {
            get { return _errorHeader; }
            set { Set(ref _errorHeader, value); }
        }
        private string _errorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
        public string ErrorText
        {
            get { return _errorText; }
            set { Set(ref _errorText, value); }
        }
        public bool IsErrorVisible
        {
            get { return _isErrorVisible; }
            set { Set(ref _isErrorVisible, value);  }
        }

        /// <summary>
        /// True by default; the constructor sets it from the account kind and LoadCardViewData sets
        /// it again on each load.
        /// </summary>
        private bool _isSegmentedControl = true;
        public bool IsSegmentedControl
        {
            get { return _isSegmentedControl; }
            set
            {
                Set(ref _isSegmentedControl, value);
            }
        }

        public bool IsSingleSiteVisible
        {
            get { return isSingleSiteVisible; }
            set { Set(ref isSingleSiteVisible, value); }
        }

        public IDialogService Service { get; set; }
        /// <summary>
        /// Status totals written by GetCount; as plain properties they raise no notification, and
        /// their displayed form is the bracketed text GetCount writes into the header templates.
        /// </summary>
        public int ShutdownCount { get; set; }

        public int WarningCount { get; set; }
        public int NofaultCount { get; set; }
        public int OfflineCount { get; set; }
        private string _updateTime;
        public string UpdateTime
        {
            get { return _updateTime; }
            set
            {
                Set(ref _updateTime, value);
            }
        }
        private bool _allSitesIsBusy;
        public bool AllSitesIsBusy
        {
            get { return _allSitesIsBusy; }
            set { Set(ref _allSitesIsBusy, value); }
        }
        /// <summary>
        /// Busy flag of the single-site refresh and the inverse of SingleSiteRefreshCommand's
        /// can-execute test.
        /// </summary>
        private bool isSingleSiteBusy;

        public bool IsSingleSiteBusy
        {
            get { return isSingleSiteBusy; }
            set { Set(ref isSingleSiteBusy, value); }
        }


        /// <summary>
        /// The four segment headers, created once in the constructor and also held in
        /// HeaderTemplateData; GetCount updates their counts in place, so these must remain the
        /// same objects that sit in the collection.
        /// </summary>
        private HeaderTemplate _faultHeaderTemplate;
        private HeaderTemplate _warningHeaderTemplate;
        private HeaderTemplate _nofaultHeaderTemplate;
        private HeaderTemplate _offlineHeaderTemplate;

        public HeaderTemplate FaultHeaderTemplate
        {
            get { return _faultHeaderTemplate; }
            set
            {
                _faultHeaderTemplate = value;
            }
        }
        public HeaderTemplate WarningHeaderTemplate
        {
            get { return _warningHeaderTemplate; }
            set
            {
                _warningHeaderTemplate = value;
            }
        }
        public HeaderTemplate NofaultHeaderTemplate
        {
            get { return _nofaultHeaderTemplate; }
            set
            {
                _nofaultHeaderTemplate = value;
            }
        }
        public HeaderTemplate OfflineHeaderTemplate
        {
            get { return _offlineHeaderTemplate; }
            set
            {
                _offlineHeaderTemplate = value;
            }
        }

        /// <summary>
        /// Filled in a fixed order: faults, warnings, no faults, offline.
        /// </summary>
        private ObservableCollection<HeaderTemplate> _headerTemplate;
        public ObservableCollection<HeaderTemplate> HeaderTemplateData
        {
            get { return _headerTemplate; }
            set
            {
                Set(ref _headerTemplate, value);
            }
        }

        /// <summary>
        /// Set by the site-status refresh and cleared two seconds after it, by SetCardview while
        /// the load is still running, and by both dialog handlers.
        /// </summary>
        private bool _siteStatusIsBusy;
        public bool SiteStatusIsBusy
        {
            get { return _siteStatusIsBusy; }
            set { Set(ref _siteStatusIsBusy, value); }
        }

        /// <summary>
        /// Holds the card load in flight; CardViews is replaced with it only once SetCardview sees
        /// it complete, so the view keeps the previous cards during a refresh.
        /// </summary>
        private NotifyTaskCompletion<ObservableCollection<SiteDetails>> _dummycardViews;
        public NotifyTaskCompletion<ObservableCollection<SiteDetails>> DummyCardViews
        {
            get { return _dummycardViews; }
            set
            {
                Set(ref _dummycardViews , value);
            }
        }
        private NotifyTaskCompletion<ObservableCollection<SiteDetails>> _cardViews;
        public NotifyTaskCompletion<ObservableCollection<SiteDetails>> CardViews
        {
            get { return _cardViews; }
            set
            {
                Set(ref _cardViews, value);
            }
        }
        /// <summary>
        /// Busy flag of the card-view refresh; the dialog handlers also clear it.
        /// </summary>
        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set { Set(ref _isBusy, value); }
        }

        private bool _isStackVisible;
        public bool IsStackVisible
        {
            get { return _isStackVisible; }
            set { Set(ref _isStackVisible, value); }
        }

        private bool _isHeaderVisible;
        public bool IsHeaderVisible
        {
            get { return _isHeaderVisible; }
            set { Set(ref _isHeaderVisible, value); }
        }

        /// <summary>
        /// Set only on the single-site path; LoadCardViewData reads it back through the field after
        /// the await.
        /// </summary>
        private SiteDetails cardViewSiteDetails;
        public SiteDetails CardViewSiteDetails
        {
            get { return cardViewSiteDetails; }
            set
            {
                Set(ref cardViewSiteDetails, value);
            }
        }
        private bool isArrowGlobal;
        public bool IsArrowGlobal
        {
            get { return isArrowGlobal; }
            set
            {
                Set(ref isArrowGlobal, value);
            }
        }
        /// <summary>
        /// Filled only when the single site is an arrow site; otherwise it keeps whatever value it
        /// had.
        /// </summary>
        private SingleAssetDetails singleSiteAssetGlobal;

        public SingleAssetDetails SingleSiteAssetGlobal
        {
            get { return singleSiteAssetGlobal; }
            set {
                Set(ref singleSiteAssetGlobal, value);
            }
        }
        
        /// <summary>
        /// Segment headers for the single-site view, built by SitesHelper from CardViewSiteDetails.
        /// </summary>
        private ObservableCollection<HeaderTemplate> _segmentHeaderTemplate;
        public ObservableCollection<HeaderTemplate> SegmentHeaderTemplateData
        {
            get { return _segmentHeaderTemplate; }
            set
            {
                Set(ref _segmentHeaderTemplate, value);
            }
        }
        
        /// <summary>
        /// The flat list of site cards, replaced both by LoadCardViewData and by SetCardview with
        /// the completed load's result.
        /// </summary>
        private ObservableCollection<SiteDetails> _siteDetailsList;
        public ObservableCollection<SiteDetails> SiteDetailsList
        {
            get { return _siteDetailsList; }
            set
            {
                Set(ref _siteDetailsList, value);
            }
        }
        /// <summary>
        /// Sites grouped by account name, rebuilt from SiteDetailsList whenever that list is
        /// replaced with a non-null value.
        /// </summary>
        private ObservableCollection<Grouping<string, Model.SiteDetails>> _groupedSiteList;
        public ObservableCollection<Grouping<string, SiteDetails>> GroupedSiteList
        {
            get
            {
                return _groupedSiteList;
            }

            set
            {
                Set(ref _groupedSiteList, value);
            }
        }

        /// <summary>
        /// Each is created lazily and then cached by the matching command property below.
        /// </summary>
        Xamarin.Forms.Command _siteStatusRefreshCommand;
        Xamarin.Forms.Command singleSiteRefreshCommand;
        Xamarin.Forms.Command _refreshCommand;

        public AssetStatusViewModel(System.Action<bool> maskDisplay)
        {
            MaskDisplay = maskDisplay;
            // Culture from the app's language preference, used to look up the localized header
            // names.
            var dataCulture = new System.Globalization.CultureInfo(App.LanguagePreference);
            // Overwrites the static hook, so it now refreshes this instance.
            PrefferedAccCheck = CheckPreferredAcc;
            DeviceNetwork = DependencyService.Get<INetwork>();

            // Single-site accounts show the single-site panel; multi-site accounts show the header
            // and segmented control instead.
            IsSingleSiteVisible = App.IsSingleSiteAccount;
            IsStackVisible = false;
            IsHeaderVisible = !App.IsSingleSiteAccount;
            IsSegmentedControl = !App.IsSingleSiteAccount;

            HeaderTemplateData = new ObservableCollection<HeaderTemplate>();
            FaultHeaderTemplate = new HeaderTemplate();
            WarningHeaderTemplate = new HeaderTemplate();
            NofaultHeaderTemplate = new HeaderTemplate();
            OfflineHeaderTemplate = new HeaderTemplate();

            FaultHeaderTemplate.HeaderImage = "FaultShutdownIcon.png";
            FaultHeaderTemplate.HeaderName = Helper.ResourceData.AppData.ResourceManager.GetString("FaultsPage_Faults", dataCulture);
            FaultHeaderTemplate.HeaderTag = "Faults";

            WarningHeaderTemplate.HeaderImage = "WarningIcon.png";
            WarningHeaderTemplate.HeaderName = Helper.ResourceData.AppData.ResourceManager.GetString("WarningPage_Warnings", dataCulture);
            WarningHeaderTemplate.HeaderTag = "Warnings";

            NofaultHeaderTemplate.HeaderImage = "NoFaultIcon.png";
            NofaultHeaderTemplate.HeaderName = Helper.ResourceData.AppData.ResourceManager.GetString("NoFaultPage_NoFault", dataCulture);
            NofaultHeaderTemplate.HeaderTag = "No Faults";
            
            OfflineHeaderTemplate.HeaderImage = "arrow_unknown_asset_icon_small.png";
            OfflineHeaderTemplate.HeaderName = Helper.ResourceData.AppData.ResourceManager.GetString("Offline", dataCulture);
            OfflineHeaderTemplate.HeaderTag = "Offline";

            // Same objects as the four properties, so later count updates show up through this
            // collection.
            HeaderTemplateData.Add(FaultHeaderTemplate);
            HeaderTemplateData.Add(WarningHeaderTemplate);
            HeaderTemplateData.Add(NofaultHeaderTemplate);
            HeaderTemplateData.Add(OfflineHeaderTemplate);

            // Placeholder text until a successful load writes the update time.
            UpdateTime = Helper.ResourceData.AssetsData.ResourceManager.GetString("LoadingData", new System.Globalization.CultureInfo(App.LanguagePreference));

            // Only NotReachable shows the banner, and it restores the connection texts because a
            // load error may have replaced them; any other status hides the banner, including one
            // that shows a load error.
            DeviceNetwork.ReachabilityChanged += param =>
            {
                if (param.Equals(Helper.Enum.NetworkStatus.NotReachable))
                {
                    ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    IsErrorVisible = true;
                    IsErrorVisible = true;
                }
                else
                {
                    IsErrorVisible = false;
                }
            };
        }

        /// <summary>
        /// Shows the mask with the generic error title and text, without image or action button.
        /// </summary>
        void noDataMask()
        {
            MaskDisplay(true);
            DiskMaskData = new DisplayMaskModel
            {
                Title = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader"),
                Message = GetResourceData.GetResourceValueFromAssetsData("ErrorText"),
                ImageVisible = false,
                ActionButtonVisible = false
            };
        }
        /// <summary>
        /// Fetches a comma-separated list of versions for the iOS app kind and compares each entry,
        /// untrimmed and ignoring case, with Constants.AppVersion; a match shows the download mask
        /// with the store button, no match hides the mask, and any exception shows the no-data
        /// mask.
        /// </summary>
        async void checkAppVersion()
        {
            try
            {
                var blacklistVersions = await App.User.Application.GetBlackListVersionsAsync(Torlalor.PowerCommand.MobileClient.Models.MobileAppKind.iOS);
                if (blacklistVersions == null)
                {
                    noDataMask();
                }
                var currentVersion = blacklistVersions.Split(',').Any(s => s.Equals(Constants.AppVersion, StringComparison.OrdinalIgnoreCase));
                if (currentVersion)
                {

                    MaskDisplay(true);
                    DiskMaskData = new DisplayMaskModel
                    {
                        Title = GetResourceData.GetResourceValueFromAppData("Download_App_Title"),
                        Message = GetResourceData.GetResourceValueFromAppData("Download_App_Message"),
                        ImageSource = "DownloadApp",
                        ImageVisible = true,
                        ActionButtonText = GetResourceData.GetResourceValueFromAppData("Download_App"),
                        ActionButtonVisible = true,
                        ActionButtonAction = DownLoadButtonAction
                    };
                }
                else
                {
                    MaskDisplay(false);
                }
            }
            catch (Exception)
            {
                noDataMask();
            }

        }

        /// <summary>
        /// Does nothing for single-site accounts; otherwise it flattens the Sites of all records
        /// and counts each status, writing each total in brackets into its header, so three warning
        /// sites give "(3)". Failures are logged and shown on the banner, not thrown.
        /// </summary>
        public async Task GetCount()
        {
            try
            {
                if (App.IsSingleSiteAccount)
                {
                    return;
                }
                long TimeStart = DateTime.Now.Ticks;
                var helper = new SitesHelper();
                var SiteRecords = await helper.GetAllSiteRecords();
                // Statuses are compared by their names as text. Normal counts as no fault, Fault
                // counts as fault, and both Offline and Unknown count as offline; any other status
                // is in none of the four totals.
                NofaultCount = SiteRecords.SelectMany(x => x.Sites).Where(x => x.Status.ToString() == Torlalor.PowerCommand.MobileClient.Models.OperationalStatus.Normal.ToString()).Count();

                WarningCount = SiteRecords.SelectMany(x => x.Sites).Where(x => x.Status.ToString() == Torlalor.PowerCommand.MobileClient.Models.OperationalStatus.Warning.ToString()).Count();

                ShutdownCount = SiteRecords.SelectMany(x => x.Sites).Where(x => x.Status.ToString() == Torlalor.PowerCommand.MobileClient.Models.OperationalStatus.Fault.ToString()).Count();

                OfflineCount = SiteRecords.SelectMany(x => x.Sites).Where(x => x.Status.ToString() == Torlalor.PowerCommand.MobileClient.Models.OperationalStatus.Offline.ToString() || x.Status.ToString() == Torlalor.PowerCommand.MobileClient.Models.OperationalStatus.Unknown.ToString()).Count();
                NofaultHeaderTemplate.NoTaskHeaderNotificationCount = "(" + NofaultCount.ToString() + ")";
                WarningHeaderTemplate.NoTaskHeaderNotificationCount = "(" + WarningCount.ToString() + ")";
                FaultHeaderTemplate.NoTaskHeaderNotificationCount = "(" + ShutdownCount.ToString() + ")";
                OfflineHeaderTemplate.NoTaskHeaderNotificationCount = "(" + OfflineCount.ToString() + ")";
                long TimeEnd = DateTime.Now.Ticks;
                // Elapsed ticks become whole seconds by truncation, so a 2.7-second run reports 2.
                App.DataAnalyticsServiceHandle.SendTimings(EventTags.EVENT_ACTION_NOTIFICATION,
                    (long)new TimeSpan(TimeEnd - TimeStart).TotalSeconds, TimingVariable.PROCESSING, TimingLabel.DASHBOARD_STATUS_COUNT);

            }
            catch (Torlalor.PowerCommand.MobileClient.Models.WebApiProxyResponseException wAPIResponseEx)
            {
                // A 401 response sends the sign-out message App listens for instead of showing an
                // error, so an expired session leads, after App's sign-off confirmation, back to
                // sign-in rather than to a retry banner.
                if (wAPIResponseEx.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new LormeBex.Helper.CustomControl.SignOutMessage(App.SignOut));
                }
                else
                {
                    ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;
                }
                // Whether or not the response was a 401, the failure is saved locally and sent to
                // analytics.
                var exceptionmodel = new ExceptionModel
                {
                    ExceptionOrigin = "AssetStatusViewModel:GetSiteRecords",
                    ExceptionMessage = "Exception occured while fetching site Records",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionmodel);
                App.DataAnalyticsServiceHandle.SendErrors(wAPIResponseEx, DateTime.Now);

            }
            catch (Exception ex)
            {
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                var exceptionmodel = new ExceptionModel
                {
                    ExceptionOrigin = "AssetStatusViewModel:GetSiteRecords",
                    ExceptionMessage = "Exception occured while fetching site Records",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionmodel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);

            }

        }
        /// <summary>
        /// Returns the sorted card list for multi-site accounts. The single-site path publishes its
        /// data through properties and returns null, and so do a missing single site and every
        /// caught failure.
        /// </summary>
        public async Task<ObservableCollection<SiteDetails>> LoadCardViewData(bool IsRefresh = false)
        {

            try
            {
                long TimeStart = DateTime.Now.Ticks;
                ObservableCollection<SiteDetails> Cards = null;
                var helper = new SitesHelper();

                if (IsRefresh)
                {
                    // Asks the server again and stores the answer before the branch below, so this
                    // load and any later GetCount follow it.
                    App.IsSingleSiteAccount = await helper.IsSingleSite();
                }

                if (App.IsSingleSiteAccount)
                {
                    var siteHealper = new SitesHelper();
                    CardViewSiteDetails = await siteHealper.GetSingleSite();
                    // Returns before UpdateTime and the timing are written, so the previous
                    // timestamp stays on screen.
                    if (cardViewSiteDetails == null)
                    {
                        return null;
                    }
                    IsSegmentedControl = false;
                    IsStackVisible = false;
                    IsHeaderVisible = false;
                    IsSingleSiteVisible = true;
                    // Builds the header segments for this one site.
                    SegmentHeaderTemplateData = await siteHealper.GetSiteDetailsHeaderTemplateData(cardViewSiteDetails);

                    // The arrow asset details are fetched only for an arrow site.
                    var isArrow = await siteHealper.IsArrowSite(cardViewSiteDetails.SiteId);
                    IsArrowGlobal = isArrow;
                    if (IsArrowGlobal)
                    {
                        SingleSiteAssetGlobal = await siteHealper.GetArrowAssetDetails(cardViewSiteDetails);
                    }
                }
                else
                {

                    IsSegmentedControl = true;
                    // A visible single-site panel here means the account went from single-site to
                    // multi-site since the last load, so the view is told to change segment and
                    // the panels are swapped.
                    if (IsSingleSiteVisible)
                    {
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Helper.CustomControl.SegmentChangeMessage("Site Status"));
                        IsHeaderVisible = true;
                        IsStackVisible = false;
                        IsSingleSiteVisible = false;
                    }
                    Cards = new ObservableCollection<Model.SiteDetails>();
                    SiteDetails Details = null;
                    int i = 0;
                    var SiteRecords = await helper.GetAllSiteRecords();
                    // Sites from every record are flattened into one sequence, and each becomes a
                    // card through GetSingleSiteDetails.
                    var sites = SiteRecords.SelectMany(x => x.Sites);
                    foreach (var item in sites)
                    {
                        Details = helper.GetSingleSiteDetails(item);
                        Cards.Add(Details);
                        i++;
                    }

                    if (Cards != null)
                    {
                        // Re-created in SiteName order using the default string comparer.
                        Cards = new ObservableCollection<SiteDetails>(Cards.OrderBy(x => x.SiteName));
                    }
                    SiteDetailsList = Cards;
                    //Create a new collection that contains the groups and the items
                    var sorted = from SiteDetail in SiteDetailsList.OrderBy(sd => sd.SiteName)
                                 group SiteDetail by SiteDetail.AccountName into siteGroup
                                 select new Grouping<string, SiteDetails>(siteGroup.Key, siteGroup);
                    // Groups appear in the order their first site occurs in the name-sorted list,
                    // and sites stay name-sorted inside each group: with site Alpha under account
                    // B and site Beta under account A, group B comes before group A.
                    GroupedSiteList = new ObservableCollection<Grouping<string, SiteDetails>>(sorted);
                }
                // The localized prefix is joined onto the format string itself, so any braces in
                // that text would be read as format items; the time follows as 12-hour time with a
                // designator, for example "02:05:09 PM" under an English culture.
                UpdateTime = string.Format(
                    Helper.ResourceData.AppData.ResourceManager.GetString("Updated_at",
                    new System.Globalization.CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
                long TimeEnd = DateTime.Now.Ticks;
                App.DataAnalyticsServiceHandle.SendTimings(ScreenTags.SCR_DASHBOARD_SITEDETAILS, (long)new TimeSpan(TimeEnd - TimeStart).TotalSeconds,
                    TimingVariable.DATA_LOAD, TimingLabel.DASHBOARD_CARDVIEW);
                return Cards;
            }

            catch (Torlalor.PowerCommand.MobileClient.Models.WebApiProxyResponseException wAPIResponseEx)
            {
                if (wAPIResponseEx.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new LormeBex.Helper.CustomControl.SignOutMessage(App.SignOut));
                }
                else
                {
                    ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;
                };
                // Logged under the LoadCardViewData origin; the null return makes SetCardview skip
                // regrouping.
                var exceptionmodel = new ExceptionModel
                {
                    ExceptionOrigin = "AssetStatusViewModel:LoadCardViewData",
                    ExceptionMessage = "Exception occured while fetching card view data",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionmodel);
                App.DataAnalyticsServiceHandle.SendErrors(wAPIResponseEx, DateTime.Now);
                return null;
            }
            catch (Exception ex)
            {
                // Any other failure shows the generic error banner, is logged the same way and
                // yields null.
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                var exceptionmodel = new ExceptionModel
                {
                    ExceptionOrigin = "AssetStatusViewModel:LoadCardViewData",
                    ExceptionMessage = "Exception occured while fetching card view data",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionmodel);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
                return null;
            }
        }

        /// <summary>
        /// Static delegate given to the version mask's action button; it opens the iOS or Android
        /// store link and does nothing on other platforms.
        /// </summary>
        private static System.Action DownLoadButtonAction = new System.Action(DownLoadButtonClick);
        private static void DownLoadButtonClick()
        {
            Device.OnPlatform(
                iOS: () =>
                {
                    Device.OpenUri(new Uri(Constants.ItunesDownloadLink));
                },
                Android: () =>
                {
                    Device.OpenUri(new Uri(Constants.GooglePlayDownloadLink));
                }

                );
        }
        /// <summary>
        /// Built on first read and reused; its can-execute test is the inverse of SiteStatusIsBusy,
        /// and the invoked method repeats the busy check itself.
        /// </summary>
        public Xamarin.Forms.Command SiteStatusRefreshCommand
        {
            get
            {
                return this._siteStatusRefreshCommand ?? (this._siteStatusRefreshCommand = new Command(async () =>
                {
                    await OnInvokeSiteStausRefreshCommand();
                }, () =>
                {
                    return !this.SiteStatusIsBusy;
                }));
            }
        }

        /// <summary>
        /// Same lazy, cached pattern, guarded by IsSingleSiteBusy.
        /// </summary>
        public Xamarin.Forms.Command SingleSiteRefreshCommand
        {
            get
            {
                return singleSiteRefreshCommand ?? (singleSiteRefreshCommand = new Command(async () =>
                {
                    await OnInvokeSingleSiteRefreshCommand();
                }, () =>
                {
                    return !IsSingleSiteBusy;
                }));
            }
        }
        /// <summary>
        /// Same lazy, cached pattern, guarded by IsBusy.
        /// </summary>
        public Xamarin.Forms.Command RefreshCommand
        {
            get
            {
                return _refreshCommand ?? (_refreshCommand = new Command(async () =>
                {
                    await OnInvokeCardViewRefreshCommand();
                }, () =>
                {
                    return !IsBusy;
                }));
            }
        }


        /// <summary>
        /// OK handler of the no-preferred-account dialog: one second after being posted to the main
        /// thread it clears both busy flags (returning false runs the timer once). It also pushes
        /// the preferred-account page with the current profile on Android or iOS.
        /// </summary>
        private async void confirmOK()
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    SiteStatusIsBusy = false;
                    IsBusy = false;
                    return false;
                });
            });
            if (Device.OS == TargetPlatform.Android)
            {
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(
                        new PreferredAccount(App.profileInfo, ModifyPrefferedAccount));
            }
            else if (Device.OS == TargetPlatform.iOS)
            {
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(
                 new PreferredAccount(App.profileInfo, ModifyPrefferedAccount));
            }
        }

        private void ModifyPrefferedAccount(string AccountName) { }
        /// <summary>
        /// Clears both busy flags after one second, as the OK handler does, but opens no page.
        /// </summary>
        private void confirmCancel()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    SiteStatusIsBusy = false;
                    IsBusy = false;
                    return false;
                });
            });
        }

        /// <summary>
        /// Target of the static hook; it goes through the site-status command's busy check, so a
        /// call made during that refresh is dropped.
        /// </summary>
        private async void CheckPreferredAcc()
        {
            await OnInvokeSiteStausRefreshCommand();
        }

        /// <summary>
        /// Drops the call while a single-site refresh is running, and IsSingleSiteBusy stays set
        /// for two seconds after the refresh so that repeats in that window are also dropped.
        /// </summary>
        async Task OnInvokeSingleSiteRefreshCommand()
        {
            if (IsSingleSiteBusy)
            {
                return;
            }

            IsSingleSiteBusy = true;
            await RefreshAfterPreferredAccountCheck();
            // Returning false makes the timer fire only once.
            Device.StartTimer(TimeSpan.FromSeconds(2), () =>
            {
                IsSingleSiteBusy = false;
                return false;
            });
        }

        /// <summary>
        /// Same pattern as the single-site refresh, using SiteStatusIsBusy.
        /// </summary>
        async Task OnInvokeSiteStausRefreshCommand()
        {
            if (SiteStatusIsBusy)
            {
                return;
            }

            SiteStatusIsBusy = true;
            await RefreshAfterPreferredAccountCheck();
            Device.StartTimer(TimeSpan.FromSeconds(2), () =>
            {
                SiteStatusIsBusy = false;
                return false;
            });
        }

        /// <summary>
        /// What both pull-to-refresh commands run; a failure is reported rather than thrown, so
        /// the caller still clears its busy flag.
        /// </summary>
        async Task RefreshAfterPreferredAccountCheck()
        {
            try
            {
                await PreferredAccountCheck();
                await refreshAllData();
            }
            catch (Exception ex)
            {
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
            }
        }

        /// <summary>
        /// Skips only when the banner is visible with the connection header, which means the device
        /// was reported offline; a visible load-error banner is cleared and the data reloaded. The
        /// card load is started but not awaited: its result arrives through SetCardview while
        /// GetCount is awaited.
        /// </summary>
        async Task refreshAllData()
        {
            if (!ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")) || IsErrorVisible == false)
            {
                IsErrorVisible = false;
                DummyCardViews = new NotifyTaskCompletion<ObservableCollection<SiteDetails>>(LoadCardViewData(true));
                // SetCardview removes this subscription itself once the load completes.
                DummyCardViews.PropertyChanged += SetCardview;
                await GetCount();
            }
        }

        /// <summary>
        /// Runs on every property change of the load wrapper and uses the sender only as a type
        /// check, reading the data from DummyCardViews. A null result clears SiteDetailsList but
        /// leaves GroupedSiteList as it was, and any change seen before completion clears
        /// SiteStatusIsBusy.
        /// </summary>
        void SetCardview(object sender, PropertyChangedEventArgs e)
        {
            var notifyTaskCompletion = sender as NotifyTaskCompletion<ObservableCollection<SiteDetails>>;
            if (notifyTaskCompletion == null)
            {
                return;
            }
            if (notifyTaskCompletion.IsCompleted)
            {
                CardViews = DummyCardViews;
                SiteDetailsList = CardViews.Result;
                if (SiteDetailsList != null)
                {
                    // Same grouping as in LoadCardViewData, rebuilt because SiteDetailsList was
                    // just replaced.
                    var sorted = from SiteDetail in SiteDetailsList.OrderBy(sd => sd.SiteName)
                                 group SiteDetail by SiteDetail.AccountName into siteGroup
                                 select new Grouping<string, SiteDetails>(siteGroup.Key, siteGroup);
                    GroupedSiteList = new ObservableCollection<Grouping<string, SiteDetails>>(sorted);
                }
                // Unsubscribing makes this run once per load, and each refresh subscribes to its
                // own new wrapper.
                DummyCardViews.PropertyChanged -= SetCardview;
            }

            else
                SiteStatusIsBusy = false;
        }
        /// <summary>
        /// Unlike the other two commands, the preferred-account check runs before the busy flag is
        /// set and outside any try, so its exceptions propagate out of this method and leave IsBusy
        /// unchanged.
        /// </summary>
        async Task OnInvokeCardViewRefreshCommand()
        {
            if (IsBusy)
            {
                IsBusy = true;
                return;
            }
            await PreferredAccountCheck();
            IsBusy = true;
            await refreshAllData();
            Device.StartTimer(TimeSpan.FromSeconds(2), () =>
            {
                IsBusy = false;
                return false;
            });
        }

        /// <summary>
        /// When no account is selected, a confirmation appears whose OK opens the preferred-account
        /// page; the result does not stop callers from refreshing next.
        /// </summary>
        private async Task PreferredAccountCheck()
        {
            if (!(await ValidatePreferredAccount()))
            {
                DependencyService.Get<IDialogService>().ShowConfirmDialog(GetResourceData.GetResourceValueFromAppData("No_Preferred_Selected"),
                    GetResourceData.GetResourceValueFromAppData("Confirmation"),
                    GetResourceData.GetResourceValueFromAppData("OK"), confirmOK);
            }
            return;
        }

        /// <summary>
        /// Refreshes the auth token if needed, fetches the profile and stores it in App.profileInfo
        /// even when it is null. Only a non-null profile without a selected account returns false,
        /// so a null profile counts as valid; exceptions from the token or profile calls propagate.
        /// </summary>
        public async Task<bool> ValidatePreferredAccount()
        {
            await App.UpdateAuthTokenIfExpired();
            var profileInfo = await App.User.Profile.GetProfileAsync();

            App.profileInfo = profileInfo;
            if (profileInfo != null)
            {
                if (profileInfo.SelectedAccount != null)
                {
                    try
                    {
                        // The name of the account whose Id equals SelectedAccount is taken. If
                        // none matches, FirstOrDefault yields null, reading name throws, and the
                        // catch sets an empty name and reports the error.
                        App.PreferredAccountName = (from managingAcc in profileInfo.Accounts
                                                    where
                                                         (!string.IsNullOrEmpty(managingAcc.Id.ToString())) &&
                                                         (profileInfo.SelectedAccount == managingAcc.Id)
                                                    select new
                                                    {
                                                        name = managingAcc.Name,
                                                    }
                                                    ).FirstOrDefault().name;

                    }
                    catch (Exception ex)
                    {
                        App.PreferredAccountName = "";
                        App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
                    }
                }
            }

            // This second check on the same profile decides the result returned to
            // PreferredAccountCheck.
            if (profileInfo != null)
            {
                if (profileInfo.SelectedAccount == null)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
