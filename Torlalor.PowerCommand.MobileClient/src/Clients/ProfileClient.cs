/*
 * Reads and updates the profile model, fetches the managing account, and asks the server whether
 * permissions hold for an id. Every call awaits EnsureSuccessAsync before touching the body.
 * GetProfileAsync and PutProfileAsync share one route and are told apart only by the HTTP verb.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Torlalor.PowerCommand.MobileClient.Models;

namespace Torlalor.PowerCommand.MobileClient.Clients
{
    public class ProfileClient : ClientBase
    {
        public ProfileClient(string apiRoot = "http://localhost:59229/") : base(apiRoot) { }
        public ProfileClient(HttpMessageHandler handler, bool disposeHandler = true, string apiRoot = "http://localhost:59229/") : base(handler, disposeHandler, apiRoot) { }

        public virtual async Task<AccountDetailModel> GetManagingAccountAsync()
        {
            var response = await HttpClient.GetAsync($"api/dashboard/v1/mobile/Profile/ManagingAccount");
            await this.EnsureSuccessAsync(response);
            return await response.Content.ReadAsAsync<AccountDetailModel>();
        }

        public virtual async Task<bool> CheckPermissionAsync(Guid id, AccountPermissions[] permission)
        {
            // Unlike SitesClient.CheckPermissionAsync, the parameter is not params, so callers
            // must build the array themselves. It is posted as JSON and the reply is read as a
            // bool.
            var response = await HttpClient.PostAsJsonAsync($"api/dashboard/v1/mobile/Profile/CheckPermission?id={EncodeParam(id)}", permission);
            await this.EnsureSuccessAsync(response);
            return await response.Content.ReadAsAsync<bool>();
        }

        public virtual async Task<ProfileInfoModel> GetProfileAsync()
        {
            var response = await HttpClient.GetAsync($"api/dashboard/v1/mobile/Profile");
            await this.EnsureSuccessAsync(response);
            return await response.Content.ReadAsAsync<ProfileInfoModel>();
        }

        public virtual async Task PutProfileAsync(ProfileInfoModel profile)
        {
            // The profile is sent as JSON without any conversion, and nothing is read back from
            // the reply.
            var response = await HttpClient.PutAsJsonAsync($"api/dashboard/v1/mobile/Profile", profile);
            await this.EnsureSuccessAsync(response);
        }
    }
}
