/*
 * Typed calls for the mobile site endpoints: site lists, per-site assets, events and sensor
 * readings, permission checks, and push registration. Each method sends one request over the
 * inherited HttpClient, awaits EnsureSuccessAsync, and then deserializes the body with
 * ReadAsAsync. GetAllAsync, GetPersonalAsync and GetAsync all return a list of SiteStatusInfoModel
 * and differ only in route. The two push methods put their inputs in the query string and post a
 * JSON null body.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Torlalor.PowerCommand.MobileClient.Models;

namespace Torlalor.PowerCommand.MobileClient.Clients
{
    public class SitesClient : ClientBase
    {
        /// <summary>
        /// These constructors match the other clients: the root defaults to a localhost port, and
        /// an optional injected handler is passed to ClientBase together with disposeHandler.
        /// </summary>
        public SitesClient(string apiRoot = "http://localhost:59229/") : base(apiRoot) { }
        public SitesClient(HttpMessageHandler handler, bool disposeHandler = true, string apiRoot = "http://localhost:59229/") : base(handler, disposeHandler, apiRoot) { }

        public virtual async Task<List<SiteStatusInfoModel>> GetAllAsync()
        {
            var response = await HttpClient.GetAsync("api/dashboard/v1/mobile/Sites/All");
            await this.EnsureSuccessAsync(response);
            return await response.Content.ReadAsAsync<List<SiteStatusInfoModel>>();
        }

        public virtual async Task<List<SiteStatusInfoModel>> GetPersonalAsync()
        {
            var response = await HttpClient.GetAsync("api/dashboard/v1/mobile/Sites/Personal");
            await this.EnsureSuccessAsync(response);
            return await response.Content.ReadAsAsync<List<SiteStatusInfoModel>>();
        }

        public virtual async Task<bool> CheckPermissionAsync(Guid id, params AccountPermissions[] permission)
        {
            // params lets a caller list permissions inline, e.g. CheckPermissionAsync(id,
            // AccountPermissions.CanView, AccountPermissions.CanManage). With none listed, an
            // empty array is posted as the JSON body.
            var response = await HttpClient.PostAsJsonAsync($"api/dashboard/v1/mobile/Sites/CheckPermission?id={EncodeParam(id)}", permission);
            await this.EnsureSuccessAsync(response);
            return await response.Content.ReadAsAsync<bool>();
        }

        public virtual async Task<List<AssetDetailModel>> GetAssetsAsync(Guid id)
        {
            // Returns the same AssetDetailModel type that AssetsClient.GetDetailAsync returns for
            // a single asset.
            var response = await HttpClient.GetAsync($"api/dashboard/v1/mobile/Sites/GetAssets?id={EncodeParam(id)}");
            await this.EnsureSuccessAsync(response);
            return await response.Content.ReadAsAsync<List<AssetDetailModel>>();
        }

        public virtual async Task<List<EventDetailModel>> GetEventsAsync(Guid id, DateTime from)
        {
            // Site-wide counterpart of AssetsClient.GetEventsAsync. Here too, from goes through
            // EncodeParam with no time-zone conversion.
            var response = await HttpClient.GetAsync($"api/dashboard/v1/mobile/Sites/GetEvents?id={EncodeParam(id)}&from={EncodeParam(from)}");
            await this.EnsureSuccessAsync(response);
            return await response.Content.ReadAsAsync<List<EventDetailModel>>();
        }

        public virtual async Task<List<SensorDetailModel>> GetSensorDataAsync(Guid id)
        {
            var response = await HttpClient.GetAsync($"api/dashboard/v1/mobile/Sites/GetSensorData?id={EncodeParam(id)}");
            await this.EnsureSuccessAsync(response);
            return await response.Content.ReadAsAsync<List<SensorDetailModel>>();
        }

        public virtual async Task<bool> UnregisterPushAsync(string handle)
        {
            // The handle is encoded into the query, and the server's bool reply is returned as is.
            var response = await HttpClient.PostAsJsonAsync($"api/dashboard/v1/mobile/Sites/UnregisterPush?handle={EncodeParam(handle)}", (string)null);
            await this.EnsureSuccessAsync(response);
            return await response.Content.ReadAsAsync<bool>();
        }

        public virtual async Task<bool> RegisterPushAsync(MobileAppKind kind, string handle)
        {
            // Both the app kind and the handle go in the query, so the kind's wire form depends on
            // how EncodeParam formats an enum.
            var response = await HttpClient.PostAsJsonAsync($"api/dashboard/v1/mobile/Sites/RegisterPush?kind={EncodeParam(kind)}&handle={EncodeParam(handle)}", (string)null);
            await this.EnsureSuccessAsync(response);
            return await response.Content.ReadAsAsync<bool>();
        }

        public virtual async Task<List<SiteStatusInfoModel>> GetAsync()
        {
            var response = await HttpClient.GetAsync("api/dashboard/v1/mobile/Sites");
            await this.EnsureSuccessAsync(response);
            return await response.Content.ReadAsAsync<List<SiteStatusInfoModel>>();
        }
    }
}
