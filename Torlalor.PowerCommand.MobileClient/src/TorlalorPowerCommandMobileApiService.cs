using Torlalor.PowerCommand.MobileClient.Clients;
using System;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Torlalor.PowerCommand.MobileClient
{
    /// <summary>
    /// Provides methods for working with Torlalor PowerCommand API client services.
    /// </summary>
    public class TorlalorPowerCommandMobileApiService : WebApiClients
    {
        /// <summary>
        /// The hub client uses this to build its SignalR URL, so it must be the same root the REST
        /// clients were built with.
        /// </summary>
        internal Uri BaseUri { get; }

        /// <summary>
        /// Constructs a new instance of <see cref="TorlalorPowerCommandMobileApiService"/>.
        /// </summary>
        /// <param name="baseUri"></param>
        public TorlalorPowerCommandMobileApiService(Uri baseUri) : base(baseUri)
        {
            BaseUri = baseUri;
        }

        /// <summary>
        /// Obtains an asset telemetry observer for the device resource specified.
        /// </summary>
        /// <param name="assetId">The resource id of the device to subscribe to.</param>
        /// <returns></returns>
        public async Task<AssetUpdateHubClient> OpenAssetTelemetryObserver(Guid assetId)
        {
            // The hub uses whatever token is stored at this moment. After a token refresh, open a
            // new observer.
            var hub = new AssetUpdateHubClient(this, assetId);
            // If Open throws, the hub is not disposed, and the caller never receives it.
            await hub.Open();
            return hub;
        }

        /// <summary>
        /// Provides a method for setting the client service authentication token.
        /// </summary>
        /// <param name="token">The user access token.</param>
        /// <remarks>
        /// The same bearer authentication is set on construction of the <see cref="TorlalorPowerCommandMobileApiService"/> by
        /// <see cref="Client.Open(APIEnvironmentSettings, string)"/>.
        /// </remarks>
        public void SetAuthToken(string token)
        {
            // This updates the stored header and every REST client. Hubs that are already open
            // keep the old token.
            SetClientAuthentication(new AuthenticationHeaderValue("Bearer", token));
        }
    }
}
