/*
 * Turns the user's site groups from the web API into display models for the site screens. It
 * fetches all groups, decides whether the user has exactly one site, and maps a site record into a
 * SiteDetails card with address text, localized status, status color, icon and account name. It
 * also checks whether a site has an asset whose kind matches AssetsData.ArrowUnitKind and builds a
 * SingleAssetDetails for that asset. That check is cached in instance fields, so only the first
 * check per instance queries the assets. Most methods report exceptions to the analytics handler
 * and rethrow them, while GetAllSiteRecords reports them and returns null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using LormeBex.Helper.ResourceData;
using LormeBex.Model;
using Torlalor.PowerCommand.MobileClient.Models;
using Xamarin.Forms;
namespace LormeBex.Helper.Common
{
    public class SitesHelper
    {

        bool IsSingleSiteChecked;
        /// <summary>
        /// Set before the asset fetch. Once it is true, IsArrowSite returns the cached IsArrow
        /// whatever site ID is passed, and after a failed fetch later calls return false without
        /// fetching again.
        /// </summary>
        bool IsArrowCheckIsDone;
        bool IsArrow;
        /// <summary>
        /// The full asset list from the first check, and the first asset of the arrow kind within
        /// it (null if there is none).
        /// </summary>
        List<AssetDetailModel> ArrowAssetDetailsList;
        AssetDetailModel ArrowAssetDetails;

        /// <summary>
        /// GetAllSiteRecords returns null on failure rather than throwing, so a failed fetch gives
        /// false here.
        /// </summary>
        public async Task<bool> IsSingleSite()
        {
            try
            {
                var siteRecords = await GetAllSiteRecords();
                return IsSingleSite(siteRecords);
            }
            catch (Exception exception)
            {
                App.DataAnalyticsServiceHandle.SendErrors(exception, DateTime.Now);
                throw;
            }
        }

        /// <summary>
        /// Returns null unless there is exactly one group holding exactly one site.
        /// </summary>
        public async Task<SiteDetails> GetSingleSite()
        {
            try
            {
                var siteRecords = await GetAllSiteRecords();
                if (IsSingleSite(siteRecords))
                {
                    return GetSingleSite(siteRecords);
                }
                return null;
            }
            catch (Exception exception)
            {
                App.DataAnalyticsServiceHandle.SendErrors(exception, DateTime.Now);
                throw;
            }
        }

        /// <summary>
        /// Searches the sites of every group for the given Id. When nothing matches,
        /// GetSingleSiteDetails receives null and returns null.
        /// </summary>
        public async Task<SiteDetails> SingleSiteDetails(Guid Id)
        {
            try
            {
                var siteRecords = await GetAllSiteRecords();
                if (siteRecords != null)
                {
                    SiteDetailModel tempSite = siteRecords.SelectMany(a => a.Sites).Select(b => b).Select(e => e).Where(f => f.Id == Id).FirstOrDefault();
                    return GetSingleSiteDetails(tempSite);
                }
                return null;
            }
            catch (Exception exception)
            {
                App.DataAnalyticsServiceHandle.SendErrors(exception, DateTime.Now);
                throw;
            }
        }

        /// <summary>
        /// Both catches report the error and return null, so callers must handle null rather than
        /// an exception. A missing App.User also ends up in the general catch.
        /// </summary>
        public async Task<List<Torlalor.PowerCommand.MobileClient.Models.SiteStatusInfoModel>> GetAllSiteRecords()
        {
            try
            {
                return await App.User.Sites.GetAllAsync();
            }
            catch (WebApiProxyResponseException exception)
            {
                App.DataAnalyticsServiceHandle.SendErrors(exception, DateTime.Now);
                return null;
            }
            catch (Exception exception)
            {
                App.DataAnalyticsServiceHandle.SendErrors(exception, DateTime.Now);
                return null;
            }
        }

        /// <summary>
        /// True only for exactly one group that holds exactly one site. For example, one group with
        /// two sites gives false, and so do two groups with one site each.
        /// </summary>
        public bool IsSingleSite(List<Torlalor.PowerCommand.MobileClient.Models.SiteStatusInfoModel> siteRecords)
        {
            var result = false;
            try
            {
                if (siteRecords != null && siteRecords.Count == 1)
                {
                    var sitesCount = siteRecords.SelectMany(x => x.Sites).Count();

                    if (sitesCount == 1)
                    {
                        result = true;
                    }
                }
            }
            catch (Exception exception)
            {
                App.DataAnalyticsServiceHandle.SendErrors(exception, DateTime.Now);
                throw;
            }
            return result;
        }

        public async Task<bool> IsArrowSite(Guid SiteId)
        {
            try
            {
                if (!IsArrowCheckIsDone)
                {
                    IsArrowCheckIsDone = true;
                    ArrowAssetDetailsList = await App.User.Sites.GetAssetsAsync(SiteId);
                    // An asset is treated as the arrow kind when the string form of its Kind
                    // equals AssetsData.ArrowUnitKind.
                    ArrowAssetDetails = ArrowAssetDetailsList.Where(d => d.AssetType.Kind.ToString().Equals(AssetsData.ArrowUnitKind)).FirstOrDefault();
                    IsArrow = ArrowAssetDetailsList.Where(d => d.AssetType.Kind.ToString().Equals(AssetsData.ArrowUnitKind)).Any();
                }
            }
            catch (Exception exception)
            {
                App.DataAnalyticsServiceHandle.SendErrors(exception, DateTime.Now);
                throw;
            }
            return IsArrow;
        }

        public async Task<SingleAssetDetails> GetArrowAssetDetails(SiteDetails SiteDetails)
        {
            SingleAssetDetails ArrowAsset = null;
            try
            {
                // The assets are queried only when no check has run yet; otherwise the cached
                // fields are used.
                if (!IsArrowCheckIsDone)
                {
                    IsArrow = await IsArrowSite(SiteDetails.SiteId);
                }
                // Returns null when the site has no arrow-kind asset.
                if (IsArrow && ArrowAssetDetails != null)
                {
                    ArrowAsset = new SingleAssetDetails();
                    ArrowAsset.AssetKind = ArrowAssetDetails.AssetType.Kind;
                    ArrowAsset.DeviceType = ArrowAssetDetails.DeviceType;
                    ArrowAsset.AssetName = ArrowAssetDetails.Name;
                    ArrowAsset.SiteName = SiteDetails.SiteName;
                    // A Normal status is shown as the localized NoFault text; any other status is
                    // shown by its enum name.
                    ArrowAsset.Status = ArrowAssetDetails.Status.ToString().Equals(AssetsData.Normal) ? GetResourceData.GetResourceValueFromAssetsData("NoFault") : ArrowAssetDetails.Status.ToString();
                    ArrowAsset.AssetId = ArrowAssetDetails.Id;
                    ArrowAsset.SiteID = SiteDetails.SiteId;
                    ArrowAsset.SiteAddress = SiteDetails.SiteAddress;
                }
            }
            catch (Exception exception)
            {
                App.DataAnalyticsServiceHandle.SendErrors(exception, DateTime.Now);
                throw;
            }
            return ArrowAsset;
        }
        /// <summary>
        /// The out value is null unless the records hold exactly one site, in which case it is that
        /// site's card.
        /// </summary>
        public bool IsSingleSite(List<Torlalor.PowerCommand.MobileClient.Models.SiteStatusInfoModel> siteRecords, out SiteDetails cardViewSiteDetails)
        {
            cardViewSiteDetails = null;
            try
            {
                var isSingleSite = IsSingleSite(siteRecords);
                if (isSingleSite)
                {
                    cardViewSiteDetails = GetSingleSite(siteRecords);
                }
                return isSingleSite;
            }
            catch (Exception exception)
            {
                App.DataAnalyticsServiceHandle.SendErrors(exception, DateTime.Now);
                throw;
            }
        }

        /// <summary>
        /// Builds the segment tabs. Events and Assets are always added, and Sensors is added only
        /// for sites without an arrow-kind asset. The tags are fixed identifiers, while the names
        /// are localized. The arrow check may query the API on its first call.
        /// </summary>
        public async Task<ObservableCollection<HeaderTemplate>> GetSiteDetailsHeaderTemplateData(SiteDetails cardViewSiteDetails)
        {
            try
            {
                ObservableCollection<HeaderTemplate> SegmentHeaderTemplateData = new ObservableCollection<HeaderTemplate>();
                HeaderTemplate headerTemplate = new HeaderTemplate(), SegmentHeader = new HeaderTemplate();

                headerTemplate.HeaderName = GetResourceData.GetResourceValueFromAppData("SingleSiteAssets_Events");
                headerTemplate.HeaderTag = "Events";

                SegmentHeader.HeaderName = GetResourceData.GetResourceValueFromAppData("SingleSiteAssets_Assets");
                SegmentHeader.HeaderTag = "Assets";

                SegmentHeaderTemplateData.Add(headerTemplate);
                SegmentHeaderTemplateData.Add(SegmentHeader);
                if (!await IsArrowSite(cardViewSiteDetails.SiteId))
                {
                    var temp = new HeaderTemplate();
                    temp.HeaderName = GetResourceData.GetResourceValueFromAppData("SingleSiteAssets_Sensors");
                    temp.HeaderTag = "Sensors";
                    SegmentHeaderTemplateData.Add(temp);
                }
                return SegmentHeaderTemplateData;
            }
            catch (Exception exception)
            {
                App.DataAnalyticsServiceHandle.SendErrors(exception, DateTime.Now);
                throw;
            }
        }

        /// <summary>
        /// Takes the first site of the first group. It is meant for use after IsSingleSite has
        /// confirmed that exactly one site exists.
        /// </summary>
        private SiteDetails GetSingleSite(List<Torlalor.PowerCommand.MobileClient.Models.SiteStatusInfoModel> siteRecords)
        {
            try
            {
                var site = siteRecords.Select(a => a).FirstOrDefault();

                var tempSite = site?.Sites.FirstOrDefault();

                return GetSingleSiteDetails(tempSite);
            }
            catch (Exception exception)
            {
                App.DataAnalyticsServiceHandle.SendErrors(exception, DateTime.Now);
                throw;
            }
        }

        /// <summary>
        /// Null input returns null. Otherwise the address, status text, color, icon and account
        /// name are filled for display.
        /// </summary>
        public SiteDetails GetSingleSiteDetails(Torlalor.PowerCommand.MobileClient.Models.SiteDetailModel tempSite)
        {
            try
            {
                SiteDetails cardViewSiteDetails = null;
                if (tempSite != null)
                {
                    // Address starts as Line1, or as null when Line1 is null or empty.
                    cardViewSiteDetails = new SiteDetails
                    {
                        SiteName = tempSite.Name,
                        AutomationId = "SiteItem",
                        Address = tempSite.Address.Line1 != null ?
                        string.IsNullOrEmpty(tempSite.Address.Line1) ? null : tempSite.Address.Line1 : null,

                        SiteAddress = tempSite.Address,
                        SiteId = tempSite.Id
                    };


                    // Line2 is appended on a new line only when it is non-empty.
                    cardViewSiteDetails.Address +=
                    tempSite.Address.Line2 != null ?
                    string.IsNullOrEmpty(tempSite.Address.Line2) ? null : "\n" + tempSite.Address.Line2 : null;


                    // City, state and zip are always appended on a new line. For Line1 "A", Line2
                    // "B", City "C", State "D" and ZipCode "E", the result is "A\nB\nC D E".
                    // Without Line1 and Line2, the text begins with a newline.
                    cardViewSiteDetails.Address += "\n" + tempSite.Address.City + " " + tempSite.Address.State + " " + tempSite.Address.ZipCode;

                    // Defaults to the Unknown text and white. A status not matched by the switch
                    // keeps these and gets no icon.
                    var localStatus = GetResourceData.GetResourceValueFromAppData("UnKnown");
                    cardViewSiteDetails.SiteStatusColor = Color.White;
                    cardViewSiteDetails.Status = tempSite.Status;

                    //Set all the relevant data to display in the status column
                    switch (tempSite.Status)
                    {
                        case OperationalStatus.Offline:
                            localStatus = GetResourceData.GetResourceValueFromAppData("Offline");
                            cardViewSiteDetails.StatusIcon = "arrow_unknown_asset_icon.png";
                            break;

                        case OperationalStatus.Warning:
                            localStatus = GetResourceData.GetResourceValueFromAppData("Warning");
                            cardViewSiteDetails.SiteStatusColor = Color.FromHex("#FEBF0F");
                            cardViewSiteDetails.StatusIcon = "WarningStatusIcon.png";
                            break;

                        case OperationalStatus.Fault:
                            localStatus = GetResourceData.GetResourceValueFromAppData("gensetstatus_Fault");
                            cardViewSiteDetails.SiteStatusColor = Color.FromHex("#EE3638");
                            cardViewSiteDetails.StatusIcon = "FaultShutdownIcon.png";
                            break;

                        // Unlike the other cases, the Normal text comes from the assets resource
                        // set.
                        case OperationalStatus.Normal:
                            localStatus = GetResourceData.GetResourceValueFromAssetsData("Normal");
                            cardViewSiteDetails.SiteStatusColor = Color.FromHex("#74C043");
                            cardViewSiteDetails.StatusIcon = "NoFaultStatusIcon.png";
                            break;

                        case OperationalStatus.Unknown:
                            localStatus = GetResourceData.GetResourceValueFromAppData("UnKnown");
                            cardViewSiteDetails.StatusIcon = "UnknownStatusIcon.png";
                            break;
                    }

                    cardViewSiteDetails.SiteStatus = localStatus;
                    cardViewSiteDetails.AccountId = tempSite.AccountId;

                    // Resolves the account name from App.Accounts; it is null when no account has
                    // a matching Id.
                    cardViewSiteDetails.AccountName = App.Accounts.Where(y => y.Id == tempSite.AccountId).Select(x => x.Name).FirstOrDefault();

                }
                return cardViewSiteDetails;
            }
            catch (Exception exception)
            {
                App.DataAnalyticsServiceHandle.SendErrors(exception, DateTime.Now);
                throw;
            }
        }
    }
}
