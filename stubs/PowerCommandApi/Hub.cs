// Stands in for the PowerCommand cloud's SignalR hub "assetupdate": the classic ASP.NET SignalR protocol under /signalr
// (negotiate, connect over server-sent events, start, send, abort). subscribe(assetId) registers the connection for the
// asset, and every change of the asset's telemetry is pushed to it as onUpdate(DeviceTelemetryModel).
using System.Collections.Concurrent;
using System.Threading.Channels;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PowerCommandApi
{
    /// <summary>
    /// Keeps one Connection per negotiated token, bound to the user who negotiated it and holding a
    /// set of subscribed assets and an unbounded outgoing queue. Each Cloud.Updated event frames
    /// the asset's telemetry and queues it for every connection subscribed to that asset. A connect
    /// request drains its queue into a server-sent event stream until the request is aborted or
    /// abort or Close completes the queue.
    /// </summary>
    public class Hub
    {
        class Connection
        {
            public User User;
            public readonly HashSet<Guid> Assets = new HashSet<Guid>();
            public readonly Channel<string> Out = Channel.CreateUnbounded<string>();
        }

        readonly Cloud cloud;
        readonly ConcurrentDictionary<string, Connection> connections = new ConcurrentDictionary<string, Connection>();
        long cursor;

        public Hub(Cloud cloud)
        {
            this.cloud = cloud;
            cloud.Updated += asset =>
            {
                var message = Frame(new { H = "assetupdate", M = "onUpdate", A = new[] { asset.LastTelemetry } });
                foreach (var c in connections.Values.Where(c => c.Assets.Contains(asset.Id)))
                    c.Out.Writer.TryWrite(message);
            };
        }

        /// <summary>Ends every open event stream, so the server stops without waiting for its clients.</summary>
        public void Close()
        {
            foreach (var c in connections.Values)
                c.Out.Writer.TryComplete();
        }

        string Frame(params object[] messages) => JsonConvert.SerializeObject(new { C = "c-" + Interlocked.Increment(ref cursor), M = messages });

        public async Task Handle(HttpContext ctx, string action)
        {
            User user;
            lock (cloud) user = cloud.Auth(ctx.Request.Headers.Authorization);
            if (user == null) { ctx.Response.StatusCode = 401; return; }
            var q = ctx.Request.Query;
            connections.TryGetValue(q["connectionToken"].ToString(), out var connection);
            if (action != "negotiate" && connection?.User != user) { ctx.Response.StatusCode = 400; return; }
            switch (action)
            {
                case "negotiate":
                    var token = Guid.NewGuid().ToString("N");
                    connections[token] = new Connection { User = user };
                    await Json(ctx, new { Url = "/signalr", ConnectionToken = token, ConnectionId = Guid.NewGuid().ToString(), KeepAliveTimeout = (double?)null,
                        DisconnectTimeout = 30.0, ConnectionTimeout = 110.0, TryWebSockets = false, ProtocolVersion = q["clientProtocol"].ToString(),
                        TransportConnectTimeout = 5.0, LongPollDelay = 0.0 });
                    break;
                case "connect":
                case "reconnect":
                    // Classic ASP.NET SignalR servers also offer WebSockets, long polling and
                    // forever frame. This stub negotiates with TryWebSockets false and answers any
                    // transport other than serverSentEvents with 400.
                    if (q["transport"] != "serverSentEvents") { ctx.Response.StatusCode = 400; return; }
                    ctx.Response.ContentType = "text/event-stream";
                    async Task Send(string data) { await ctx.Response.WriteAsync("data: " + data + "\n\n"); await ctx.Response.Body.FlushAsync(); }
                    await Send("initialized");
                    await Send(JsonConvert.SerializeObject(new { C = "c-" + Interlocked.Increment(ref cursor), S = 1, M = new object[0] }));
                    try
                    {
                        await foreach (var message in connection.Out.Reader.ReadAllAsync(ctx.RequestAborted))
                            await Send(message);
                    }
                    catch (OperationCanceledException) { }
                    break;
                case "start":
                    await Json(ctx, new { Response = "started" });
                    break;
                case "send":
                    var call = JObject.Parse(QueryHelpers.ParseQuery(await new StreamReader(ctx.Request.Body).ReadToEndAsync())["data"]);
                    string error = null;
                    if (!"assetupdate".Equals((string)call["H"], StringComparison.OrdinalIgnoreCase) || !"subscribe".Equals((string)call["M"], StringComparison.OrdinalIgnoreCase))
                        error = "Unknown hub method " + call["H"] + "." + call["M"];
                    else
                        try
                        {
                            lock (cloud) connection.Assets.Add(cloud.Asset(user, call["A"][0].ToObject<Guid>()).Id);
                        }
                        catch (Fail f) { error = f.Message; }
                    await Json(ctx, error == null ? new { I = (string)call["I"] } : (object)new { I = (string)call["I"], E = error });
                    break;
                case "abort":
                    connections.TryRemove(q["connectionToken"].ToString(), out _);
                    connection.Out.Writer.TryComplete();
                    break;
                default:
                    ctx.Response.StatusCode = 404;
                    break;
            }
        }

        static Task Json(HttpContext ctx, object value)
        {
            ctx.Response.ContentType = "application/json";
            return ctx.Response.WriteAsync(JsonConvert.SerializeObject(value));
        }
    }
}
