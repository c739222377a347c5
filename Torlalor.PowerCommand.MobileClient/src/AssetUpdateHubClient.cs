using System;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;
using Torlalor.PowerCommand.MobileClient.Models;

namespace Torlalor.PowerCommand.MobileClient
{
    /// <summary>
    /// Provides notification arguments for device updates from Torlalor PowerCommand Cloud.
    /// </summary>
    public class DeviceUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// Receives the asset status and properties model for update.
        /// </summary>
        public DeviceTelemetryModel Telemetry { get; }

        /// <summary>
        /// Gets a value indicating if the asset is on-line or taken of-line.
        /// </summary>
        public bool IsOnline { get; }

        /// <summary>
        /// Offline notifications carry no telemetry, so Telemetry is null whenever IsOnline is
        /// false.
        /// </summary>
        internal DeviceUpdateEventArgs(DeviceTelemetryModel telem, bool online)
        {
            this.Telemetry = telem;
            this.IsOnline = online;
        }
    }

    /// <summary>
    /// Provides the SignalR client for asset telemetry.
    /// </summary>
    public sealed class AssetUpdateHubClient : IDisposable
    {
        /// <summary>
        /// Occurs when an update of a subscibed asset telemetry is received.
        /// </summary>
        public event EventHandler<DeviceUpdateEventArgs> OnUpdateTelemetry;

        private readonly HubConnection connection;
        private readonly IHubProxy proxy;

        /// <summary>
        /// Gets the <see cref="Guid"/> of the subscribing asset.
        /// </summary>
        public Guid AssetId { get; }

        internal AssetUpdateHubClient(TorlalorPowerCommandMobileApiService service, Guid assetId)
        {
            // The bearer token is read once here. Later calls to SetAuthToken do not change the
            // header of a hub that already exists.
            var auth = service.GetAuthentication();
            // The trailing slash is normalised so the hub URL is the same whether or not BaseUri
            // ends in one.
            var apiRoot = service.BaseUri.AbsoluteUri.TrimEnd('/') + "/";

            AssetId = assetId;
            connection = new HubConnection(apiRoot);
            // The access token is taken from the service's stored header, which must already be
            // set. Without it, auth is null and this line throws.
            connection.Headers.Add("Authorization", "Bearer " + auth.Parameter);
            proxy = connection.CreateHubProxy("assetupdate");
            // Handlers are registered before Start so no early update is missed. Handlers run on
            // SignalR's thread, not the caller's.
            proxy.On<DeviceTelemetryModel>("onUpdate", e => {
                this.OnUpdateTelemetry?.Invoke(this, new DeviceUpdateEventArgs(e, true));
            });
            // The Guid in the offline message is ignored. The hub is assumed to send only events
            // for this client's subscribed asset.
            proxy.On<Guid>("onOffline", e =>
            {
                this.OnUpdateTelemetry?.Invoke(this, new DeviceUpdateEventArgs(null, false));
            });
        }

        /// <summary>
        /// Opens a SignalR channel to the Torlalor PowerCommand cloud.
        /// </summary>
        /// <remarks>
        /// This method connects the <see cref="AssetUpdateHubClient"/> to the cloud client applications.
        /// Once connected, clients can subscribe to event hubs to observe cloud notification for this client instance.
        /// Once the task completes, <see cref="OnUpdateTelemetry"/> events can be observed.
        /// </remarks>
        /// <returns></returns>
        public async Task Open()
        {
            // The connection must be started before invoking subscribe. If subscribe fails, the
            // connection stays open until Dispose.
            await connection.Start();
            await proxy.Invoke("subscribe", AssetId);
        }

        /// <summary>
        /// Closes this hub client connection.
        /// </summary>
        public void Dispose()
        {
            // Disposing the connection stops all notifications. Event handlers are not cleared.
            connection.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
