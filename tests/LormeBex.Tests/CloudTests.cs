using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using PowerCommandApi;
using SignInStandIn;
using Torlalor.PowerCommand.MobileClient;
using Torlalor.PowerCommand.MobileClient.Models;
using Xunit;

namespace LormeBex.Tests
{
    /// <summary>The client library against the cloud stand-in, run in process on a free loopback port.</summary>
    public class CloudTests
    {
        /// <summary>
        /// The asset every step drives; the server's cloud.json must contain it and let the owner
        /// reach it.
        /// </summary>
        static readonly Guid MainGenerator = Guid.Parse("a0000000-0000-0000-0000-000000000001");

        static TorlalorPowerCommandMobileApiService Open(CloudServer server, string token) =>
            Client.Open(new APIEnvironmentSettings(server.BaseAddress, "tests", "tenant.example", "https://signout.example"), token);

        /// <summary>
        /// Each read issues a fresh token that stays valid for one hour.
        /// </summary>
        static string Owner => Tokens.Issue("owner@northwind.example", DateTimeOffset.UtcNow.AddHours(1));

        [Fact]
        public async Task CommandChangesTelemetryAndReachesTheObserver()
        {
            using var server = CloudServer.Start();
            var api = Open(server, Owner);
            using var observer = await api.OpenAssetTelemetryObserver(MainGenerator);
            var update = new TaskCompletionSource<DeviceUpdateEventArgs>();
            // The handler is attached before the command is sent, so the push cannot arrive
            // unobserved.
            observer.OnUpdateTelemetry += (s, e) => update.TrySetResult(e);

            var start = (await api.Assets.GetAvailableCommandsAsync(MainGenerator)).Single(c => c.CommandString == "Start");
            Assert.NotEqual(Guid.Empty, await api.Assets.SendCommandAsync(MainGenerator, start));

            // WaitAsync throws after 15 seconds, so a push that never comes fails the test instead
            // of hanging it.
            var pushed = await update.Task.WaitAsync(TimeSpan.FromSeconds(15));
            Assert.True(pushed.IsOnline);
            Assert.Equal("1", pushed.Telemetry.Properties.Single(p => p.Name == "StartCommand").Value);
            var detail = await api.Assets.GetDetailAsync(MainGenerator);
            Assert.Equal("Running", detail.LastTelemetry.Properties.Single(p => p.Name == "controlstate").Value);
            var commands = await api.Assets.GetAvailableCommandsAsync(MainGenerator);
            Assert.False(commands.Single(c => c.CommandString == "Start").IsEnabled);
            Assert.True(commands.Single(c => c.CommandString == "Stop").IsEnabled);

            // Start is no longer enabled while the generator runs, so the server answers 400. The
            // client raises that as WebApiProxyResponseException carrying the status.
            var refused = await Assert.ThrowsAsync<WebApiProxyResponseException>(() => api.Assets.SendCommandAsync(MainGenerator, start));
            Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        }
    }
}
