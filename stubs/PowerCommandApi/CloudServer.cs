// Stands in for the PowerCommand cloud web API that the client library calls: every endpoint under api/dashboard/v1/mobile/ and the
// SignalR hub under /signalr. Run it as a program (http://localhost:59229 unless --urls says otherwise), or in process
// with CloudServer.Start. Answers are Newtonsoft JSON with default settings, as the client library reads them.
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Torlalor.PowerCommand.MobileClient.Models;

namespace PowerCommandApi
{
    /// <summary>
    /// Hosts an ASP.NET Core server, either standalone through Main or in process through Start,
    /// whose routes are all mapped in the constructor over one Cloud model loaded from cloud.json
    /// in the program folder. /signalr requests go to a Hub built on that model. Every REST route
    /// goes through On, which reads the whole body, resolves the user from the Authorization header
    /// and runs the handler under a lock on the Cloud object. Hub takes the same lock, so all
    /// requests see one consistent state. Fail, format, argument and JSON exceptions become
    /// plain-text error statuses: Fail's own code, else 400. The stopping hook closes the hub's
    /// open event streams.
    /// </summary>
    public sealed class CloudServer : IDisposable
    {
        const string Root = "/api/dashboard/v1/mobile/";
        readonly WebApplication app;

        public Cloud Cloud { get; }

        /// <summary>The root the server listens on, ending in a slash.</summary>
        public string BaseAddress => app.Urls.First().TrimEnd('/') + "/";

        public static void Main(string[] args)
        {
            var server = new CloudServer(args, null);
            server.app.Start();
            Console.WriteLine("PowerCommand cloud stand-in listening on " + server.BaseAddress);
            server.app.WaitForShutdown();
        }

        /// <summary>Starts a server in process; the default URL takes a free loopback port.</summary>
        public static CloudServer Start(string url = "http://127.0.0.1:0")
        {
            var server = new CloudServer(new string[0], url);
            server.app.StartAsync().GetAwaiter().GetResult();
            return server;
        }

        public void Dispose() => app.DisposeAsync().AsTask().GetAwaiter().GetResult();

        CloudServer(string[] args, string url)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url ?? builder.Configuration["urls"] ?? "http://localhost:59229");
            app = builder.Build();
            Cloud = Cloud.Load(Path.Combine(AppContext.BaseDirectory, "cloud.json"));
            var hub = new Hub(Cloud);
            app.Lifetime.ApplicationStopping.Register(hub.Close);
            app.Map("/signalr/{action}", ctx => hub.Handle(ctx, (string)ctx.Request.RouteValues["action"]));

            On("GET", "Application", c => new ApplicationVersionModel { Online = true, Date = DateTimeOffset.UtcNow, Version = Cloud.Version }, true);
            On("GET", "Application/TermsAndConditions", c => ByLanguage(Cloud.Terms, c), true);
            On("GET", "Application/PrivacyPolicy", c => ByLanguage(Cloud.Privacy, c), true);
            On("GET", "Application/BlackListVersions", c => Cloud.BlackListVersions.GetValueOrDefault(Enum.Parse<MobileAppKind>(c.Q["kind"], true).ToString(), ""), true);

            On("GET", "Assets/Detail", c => Cloud.Asset(c.User, c.Id()));
            On("GET", "Assets/ExerciseSchedule", c => Cloud.Asset(c.User, c.Id()).Schedule ?? throw new Fail(404, "No exercise schedule"));
            On("PUT", "Assets/PutExerciseSchedule", c => Cloud.PutSchedule(c.User, Cloud.Asset(c.User, c.Id()), c.Body<AssetExerciseScheduleModel>()));
            On("GET", "Assets/Commands", c => Cloud.Commands(Cloud.Asset(c.User, c.Id())));
            On("POST", "Assets/SendCommand", c => Cloud.Send(c.User, Cloud.Asset(c.User, c.Id()), c.Body<CommandModel>()));
            On("GET", "Assets/Events", c => Cloud.EventsOf(new[] { Cloud.Asset(c.User, c.Id()) }, c.From()));

            On("PUT", "Events/MarkViewed", c => { Cloud.MarkViewed(c.User, c.Id("siteId"), c.Id("sourceId"), new[] { (string)c.Q["eventId"] }); return null; });
            On("PUT", "Events/MarkManyViewed", c => { Cloud.MarkViewed(c.User, c.Id("siteId"), c.Id("sourceId"), c.Body<string[]>()); return null; });

            On("GET", "Profile", c => Cloud.Profile(c.User));
            On("PUT", "Profile", c => { Cloud.PutProfile(c.User, c.Body<ProfileInfoModel>()); return null; });
            On("GET", "Profile/ManagingAccount", c => Cloud.ManagingAccount(c.User));
            On("POST", "Profile/CheckPermission", c => Cloud.Check(c.User, c.Id(), c.Body<AccountPermissions[]>()));

            On("GET", "Sites", c => Cloud.Group(c.User, a => a.Id == (c.User.Profile.SelectedAccount ?? a.Id)));
            // All: the preferred account's sites and those of the accounts it manages (every account's while none is chosen).
            On("GET", "Sites/All", c => Cloud.Group(c.User, a => c.User.Profile.SelectedAccount is not Guid s || a.Id == s || a.ManagingAccountId == s));
            On("GET", "Sites/Personal", c => Cloud.Group(c.User, a => c.User.Permissions[a.Id].Contains(AccountPermissions.CanActAsOwner)));
            On("POST", "Sites/CheckPermission", c => Cloud.Check(c.User, Cloud.Site(c.User, c.Id()).AccountId, c.Body<AccountPermissions[]>()));
            On("GET", "Sites/GetAssets", c => Cloud.Assets.Where(a => a.SiteId == Cloud.Site(c.User, c.Id()).Id).ToList());
            On("GET", "Sites/GetEvents", c => Cloud.EventsOf(Cloud.Assets.Where(a => a.SiteId == Cloud.Site(c.User, c.Id()).Id), c.From()));
            On("GET", "Sites/GetSensorData", c => Cloud.Site(c.User, c.Id()).Sensors);
            On("POST", "Sites/RegisterPush", c =>
            {
                Enum.Parse<MobileAppKind>(c.Q["kind"], true);
                Cloud.PushHandles[c.Q["handle"]] = c.User.Profile.Email;
                return true;
            });
            On("POST", "Sites/UnregisterPush", c => Cloud.PushHandles.GetValueOrDefault(c.Q["handle"]) == c.User.Profile.Email && Cloud.PushHandles.Remove(c.Q["handle"]));
        }

        string ByLanguage(Dictionary<string, string> texts, Call c) =>
            texts.GetValueOrDefault(((LanguagePreferenceType)int.Parse(c.Q["lang"])).ToString()) ?? texts[nameof(LanguagePreferenceType.English)];

        /// <summary>Maps one endpoint: checks the bearer token (unless anonymous), runs the handler under the cloud's lock
        /// and answers its result as JSON; a null result answers 204, a <see cref="Fail"/> its status.</summary>
        void On(string method, string path, Func<Call, object> handler, bool anonymous = false)
        {
            app.MapMethods(Root + path, new[] { method }, async ctx =>
            {
                string json;
                var body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
                try
                {
                    lock (Cloud)
                    {
                        var user = Cloud.Auth(ctx.Request.Headers.Authorization);
                        if (user == null && !anonymous)
                            throw new Fail(401, "Unauthorized");
                        var result = handler(new Call { User = user, Q = ctx.Request.Query, Text = body });
                        json = result == null ? null : JsonConvert.SerializeObject(result);
                    }
                }
                catch (Exception e) when (e is Fail || e is FormatException || e is ArgumentException || e is JsonException)
                {
                    ctx.Response.StatusCode = (e as Fail)?.Code ?? 400;
                    await ctx.Response.WriteAsync(e.Message);
                    return;
                }
                if (json == null)
                {
                    ctx.Response.StatusCode = 204;
                    return;
                }
                ctx.Response.ContentType = "application/json";
                await ctx.Response.WriteAsync(json);
            });
        }

        class Call
        {
            public User User;
            public IQueryCollection Q;
            public string Text;
            public Guid Id(string name = "id") => Guid.Parse(Q[name]);
            public DateTime From() => DateTime.Parse(Q["from"], System.Globalization.CultureInfo.InvariantCulture);
            public T Body<T>() => JsonConvert.DeserializeObject<T>(Text);
        }
    }
}
