/*
 * Loads the sites for one of four status pages, keeps only those whose status fits the page, and
 * groups them by account name for a list view. The constructor starts the first load at once,
 * wrapped in a NotifyTaskCompletion held in DashboardAssetDetails. The refresh command starts a
 * second load into DummyDashboardAssetDetails, and SetCardview moves it into DashboardAssetDetails
 * when it completes. Network and fetch failures fill ErrorHeader, ErrorText and IsErrorVisible,
 * and IsBusy gates the refresh. Each successful load also sends its duration to the analytics
 * service.
 */
using LormeBex.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Helpers = LormeBex.Helper;
using GalaSoft.MvvmLight;
using LormeBex.Helper.DependencyInterface;
using Torlalor.PowerCommand.MobileClient.Models;
using Torlalor.PowerCommand.MobileClient.Clients;
using LormeBex.Helper.Enum;

namespace LormeBex.ViewModel
{
    class SiteStatusDetailsViewModel : ViewModelBase
    {
        /// <summary>
        /// Chooses the status filter, screen tag and timing label in LoadSiteData, and is part of
        /// the exception origin text.
        /// </summary>
        public PageIdentifier PageIdGlobal;
        private bool _isErrorVisible;

        
        

        /// <summary>
        /// Starts as the connection message; the refresh handler compares ErrorHeader with the
        /// ConnectionHeader resource to tell an offline error from other errors.
        /// </summary>
        private   string _errorHeader = Helpers.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
        public string ErrorHeader
        {
            get { return _errorHeader; }
            set { Set(ref _errorHeader, value); }
        }

        private string _errorText = Helpers.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
        public string ErrorText
        {
            get { return _errorText; }
            set { Set(ref _errorText, value); }
        }

        /// <summary>
        /// Set when the device is offline or a load fails; refresh clears it before reloading,
        /// unless the connection error is showing.
        /// </summary>
        public bool IsErrorVisible
        {
            get { return _isErrorVisible; }
            set { Set(ref _isErrorVisible, value); }
        }

        private string _updateTime;
        public string UpdateTime
        {
            get { return _updateTime; }
            set { Set(ref _updateTime, value); }
        }

        public INetwork DeviceNetwork { get; set; }

        public LormeBex.CustomControl.IDialogService Service { get; set; }

        bool _isStackVisible;
        /// <summary>
        /// After each successful load, IsStackVisible and IsListVisible are set as opposites: the
        /// stack when no site matches, the list otherwise.
        /// </summary>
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
            get { return _isListVisible; }
            set
            {
                Set(ref _isListVisible, value);

            }
        }

        bool _isBusy;
        /// <summary>
        /// Set by the refresh handler and cleared by its 2-second timer or by SetCardview;
        /// RefreshCommand can execute only while it is false.
        /// </summary>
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

        Helpers.Common.NotifyTaskCompletion<ObservableCollection<SiteDetails>> _dummydashboardAssetDetails;
        /// <summary>
        /// Holds a reload in progress, so the current DashboardAssetDetails stays in place until
        /// SetCardview swaps the finished reload in.
        /// </summary>
        public Helpers.Common.NotifyTaskCompletion<ObservableCollection<SiteDetails>> DummyDashboardAssetDetails
        {
            get
            {
                return _dummydashboardAssetDetails;
            }
            set
            {
                Set(ref _dummydashboardAssetDetails, value);
            }
        }

        Helpers.Common.NotifyTaskCompletion<ObservableCollection<SiteDetails>> _dashboardAssetDetails;
        public Helpers.Common.NotifyTaskCompletion<ObservableCollection<SiteDetails>> DashboardAssetDetails
        {
            get
            {
                return _dashboardAssetDetails;
            }

            set
            {
                Set(ref _dashboardAssetDetails, value);
            }
        }

        ObservableCollection<Helpers.Common.Grouping<string, SiteDetails>> _groupedDashboardAssetDetails;
        /// <summary>
        /// Built on the main thread from each non-empty result; a load that finds no sites leaves
        /// it unchanged and hides the list instead.
        /// </summary>
        public ObservableCollection<Helpers.Common.Grouping<string, SiteDetails>> GroupedDashboardAssetDetails
        {
            get
            {
                return _groupedDashboardAssetDetails;
            }
            set
            {
                Set(ref _groupedDashboardAssetDetails, value);
            }
        }

        /// <summary>
        /// DeviceNetwork must be set before LoadSiteData runs, because the load reads it straight
        /// away to check connectivity.
        /// </summary>
        public SiteStatusDetailsViewModel(PageIdentifier pageId)
        {
            PageIdGlobal = pageId;
            DeviceNetwork = DependencyService.Get<INetwork>();
            // Shows the loading text until a successful load replaces it with the update time.
            UpdateTime = Helpers.ResourceData.AssetsData.ResourceManager.GetString("LoadingData", new System.Globalization.CultureInfo(App.LanguagePreference));
            DashboardAssetDetails = new Helpers.Common.NotifyTaskCompletion<ObservableCollection<SiteDetails>>(LoadSiteData());

        }

        public async Task<List<SiteStatusInfoModel>> GetSiteRecords()
        {
            // Refreshes the auth token first so that the site request is sent with a valid token.
            await App.UpdateAuthTokenIfExpired();
            return await App.User.Sites.GetAllAsync();
        }

        /// <summary>
        /// Returns the matching sites, or null after setting the error properties when the device
        /// is offline or an exception is caught.
        /// </summary>
        public async Task<ObservableCollection<SiteDetails>> LoadSiteData()
        {
            long TimeStart;
            try
            {
                TimeStart = DateTime.Now.Ticks;
                // When offline, no request is sent, and the connection message is shown.
                if (DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    ErrorHeader = Helpers.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    ErrorText = Helpers.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    IsErrorVisible = true;
                    return null;
                }
                else
                {
                    // The fetch and filtering run on a pool thread; the list, visibility and time
                    // properties for the result are set on the main thread.
                    return await Task.Run(async () =>
                     {
                         // Each returned model holds a Sites collection; the queries below flatten
                         // them with SelectMany before filtering.
                         var sitesData = await GetSiteRecords();

                         IEnumerable<SiteDetailModel> sites = null;
                        // These defaults match the NoFaultsPage case.
                        ScreenTags tag = ScreenTags.SCR_LIST_NOFAULTS;
                        TimingLabel timeTag = TimingLabel.NOFAULT_PAGE_DETAILS;

                         switch (PageIdGlobal)
                         {
                             case PageIdentifier.NoFaultsPage:
                                tag = ScreenTags.SCR_LIST_NOFAULTS;
                                timeTag = TimingLabel.NOFAULT_PAGE_DETAILS;
                                // Status is compared by its string form: the literals "Normal" and
                                // "Warning" here, and enum names in the other cases.
                                sites = from r in sitesData.SelectMany(x => x.Sites)
                                        where r.Status.ToString().Equals("Normal")
                                        select r;
                                 break;
                             case PageIdentifier.FaultsPage:
                                tag = ScreenTags.SCR_LIST_FAULTS;
                                timeTag = TimingLabel.FAULT_PAGE_DETAILS;
                                sites = from r in sitesData.SelectMany(x => x.Sites)
                                        where r.Status.ToString().Equals(OperationalStatus.Fault.ToString())
                                        select r;
                                 break;
                             case PageIdentifier.WarningPage:
                                tag = ScreenTags.SCR_LIST_WARNINGS;
                                timeTag = TimingLabel.WARNING_PAGE_DETAILS;
                                sites = from r in sitesData.SelectMany(x => x.Sites)
                                        where r.Status.ToString().Equals("Warning")
                                        select r;
                                 break;
                             // Both Offline and Unknown sites are shown on the offline page.
                             case PageIdentifier.OfflinePage:
                                tag = ScreenTags.SCR_LIST_OFFLINE;
                                timeTag = TimingLabel.OFFLINE_PAGE_DETAILS;
                                sites = from r in sitesData.SelectMany(x => x.Sites)
                                        where r.Status.ToString().Equals(OperationalStatus.Offline.ToString()) ||
                                                 r.Status.ToString().Equals(OperationalStatus.Unknown.ToString())
                                        select r;
                                 break;

                         }

                         // This local shadows the DashboardAssetDetails property; the property
                         // receives the result only through the NotifyTaskCompletion wrapper.
                         var DashboardAssetDetails = new ObservableCollection<SiteDetails>();
                         int count = 0;
                         var AssetHelper = new Helpers.Common.SitesHelper();

                         foreach (var site in sites)
                         {
                             var singlesite = AssetHelper.GetSingleSiteDetails(site);
                             DashboardAssetDetails.Add(singlesite);
                             count++;
                         }
                         // Property changes are posted to the main thread; BeginInvokeOnMainThread
                         // does not wait, so the collection may be returned before they run.
                         Device.BeginInvokeOnMainThread(() =>
                         {
                         if (DashboardAssetDetails.Count == 0)
                         {
                             IsStackVisible = true;
                             IsListVisible = false;
                         }
                         else
                         {
                             IsStackVisible = false;
                             IsListVisible = true;
                             // Sorting by SiteName before grouping keeps each group's sites in
                             // name order, and groups follow each account's first appearance;
                             // sites A (account Y), B (account X) and C (account Y) give Y: A, C,
                             // then X: B.
                             var query2 = from sd in DashboardAssetDetails
                                          orderby sd.SiteName
                                          group sd by sd.AccountName into siteGroup
                                          select new Helpers.Common.Grouping<string, SiteDetails>(siteGroup.Key, siteGroup);

                             GroupedDashboardAssetDetails = new ObservableCollection<Helpers.Common.Grouping<string, SiteDetails>>(query2);
                         }
                         // The format gives a 12-hour time with an AM/PM designator after the
                         // localized prefix, such as 03:07:45 PM.
                         UpdateTime = String.Format(Helpers.ResourceData.AppData.ResourceManager.GetString("Updated_at", new System.Globalization.CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", DateTime.Now);
                         });

                        //// Local Analytics For siteStatus details page
                        long TimeEnd = DateTime.Now.Ticks;
                        // The cast drops the fractional seconds, so a load of 2.7 seconds is
                        // reported as 2; timing starts before the network check.
                        App.DataAnalyticsServiceHandle.SendTimings(tag, (long)TimeSpan.FromTicks(TimeEnd - TimeStart).TotalSeconds, TimingVariable.DATA_LOAD,timeTag);

                        return DashboardAssetDetails;

                     }).ConfigureAwait(false);
                }
            }
            catch (WebApiProxyResponseException resp)
            {
                // A 401 response shows no error panel, but it is still logged locally and sent to
                // analytics.
                if (resp.StatusCode != System.Net.HttpStatusCode.Unauthorized)
                {
                    ErrorHeader = Helpers.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = Helpers.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;
                }
                // The page id is joined straight to "SiteData", as in
                // SiteStatusDetailsViewModel:FaultsPageSiteData.
                Repository.ExceptionModel ex = new Repository.ExceptionModel { ExceptionOrigin = "SiteStatusDetailsViewModel:" + PageIdGlobal.ToString() + "SiteData", ExceptionMessage = "Exception occured while fetching site data", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(ex);
                App.DataAnalyticsServiceHandle.SendErrors(resp, DateTime.Now);
                return null;

            }
            catch (Exception ex)
            {
                ErrorHeader = Helpers.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = Helpers.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                Repository.ExceptionModel exException = new Repository.ExceptionModel { ExceptionOrigin = "SiteStatusDetailsViewModel:" + PageIdGlobal.ToString() + "SiteData", ExceptionMessage = "Exception occured while fetching site data", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exException);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
                return null;

            }
         }

        private Command _refreshCommand;
        public Command RefreshCommand
        {
            // Created once on first access; CanExecute returns the inverse of IsBusy.
            get { return _refreshCommand ?? (_refreshCommand = new Command(OnInvokeSiteStausRefreshCommand, () => (!IsBusy))); }
        }

        void OnInvokeSiteStausRefreshCommand()
        {
            if (!IsBusy)
            {
                IsBusy = true;
                // Reloads unless the connection error is showing; while it shows, the handler only
                // sets IsBusy for the 2 seconds of the timer.
                if (!ErrorHeader.Equals(Helpers.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")) || !IsErrorVisible)
                {
                    IsErrorVisible = false;
                    DummyDashboardAssetDetails = new Helpers.Common.NotifyTaskCompletion<ObservableCollection<SiteDetails>>(LoadSiteData());
                    // SetCardview swaps the reload in only once the wrapper reports completion.
                    DummyDashboardAssetDetails.PropertyChanged += SetCardview;
                }
                // Clears IsBusy after 2 seconds whether or not the reload has finished; returning
                // false stops the timer after one run.
                Device.StartTimer(TimeSpan.FromSeconds(2), () =>
                {
                    IsBusy = false;
                    return false;
                });
            }
            else
            {
                // A call while busy with the connection error showing clears IsBusy at once.
                if (ErrorHeader.Equals(Helpers.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")) && IsErrorVisible)
                {
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Runs on each property change of the reload wrapper; a failed reload returns null, and
        /// that wrapper still replaces DashboardAssetDetails once it reports completion.
        /// </summary>
        void SetCardview(object sender, PropertyChangedEventArgs e)
        {
            var data = sender as Helpers.Common.NotifyTaskCompletion<ObservableCollection<SiteDetails>>;
            if (data == null) { return; }
            if (data.IsCompleted)
            {
                DashboardAssetDetails = DummyDashboardAssetDetails;
                IsBusy = false;
                // Unsubscribing keeps this wrapper from triggering the swap again after it has
                // been applied.
                DummyDashboardAssetDetails.PropertyChanged -= SetCardview;
            }

        }


    }
}
