// Example of the Torlalor.PowerCommand.MobileClient library against the PowerCommand cloud stand-in (stubs/PowerCommandApi): its public calls,
// the ones the app never makes among them. Give the stand-in's root URL as the argument, or none to start one in process.
using PowerCommandApi;
using SignInStandIn;
using Torlalor.PowerCommand.MobileClient;
using Torlalor.PowerCommand.MobileClient.Models;

// With no argument an in-process server is started and disposed when the program ends. With an
// argument, server is null and using does nothing with it.
using var server = args.Length == 0 ? CloudServer.Start() : null;
var env = new APIEnvironmentSettings(args.Length == 0 ? server.BaseAddress : args[0], "example-client", "tenant.example", "https://signout.example");

// This call takes the environment only and is made before any token exists.
var info = await Client.ServiceInfo(env);
Console.WriteLine($"Service online: {info.Online}, version {info.Version}");

// The token is issued for this user and is valid for one hour from now.
var api = Client.Open(env, Tokens.Issue("owner@northwind.example", DateTimeOffset.UtcNow.AddHours(1)));
var profile = await api.Profile.GetProfileAsync();
var managing = await api.Profile.GetManagingAccountAsync();
Console.WriteLine($"{profile.Email}: accounts {string.Join(", ", profile.Accounts.Select(a => a.Name))}; managed by {managing.Name} ({managing.PhoneNumber}, {managing.Email})");
// SelectedAccount.Value throws InvalidOperationException if the profile has no selected account.
Console.WriteLine($"Can manage sites: {await api.Profile.CheckPermissionAsync(profile.SelectedAccount.Value, new[] { AccountPermissions.CanManageSites })}");

// Each of the three lists is printed as its groups' statuses, each followed by its sites' names
// and statuses.
foreach (var (name, groups) in new[] { ("Sites", await api.Sites.GetAsync()), ("Personal", await api.Sites.GetPersonalAsync()), ("All", await api.Sites.GetAllAsync()) })
    Console.WriteLine($"{name}: {string.Join("; ", groups.Select(g => g.Status + ": " + string.Join(", ", g.Sites.Select(s => s.Name + " " + s.Status))))}");

// First throws if no group holds a site.
var site = (await api.Sites.GetAllAsync()).SelectMany(g => g.Sites).First();
var assets = await api.Sites.GetAssetsAsync(site.Id);
var sensors = await api.Sites.GetSensorDataAsync(site.Id);
Console.WriteLine($"{site.Name}: {string.Join(", ", assets.Select(a => a.Name + " " + a.Kind + " " + a.Status))}; sensors {string.Join(", ", sensors.Select(s => s.FriendlyName + " " + s.Value))}");

var genset = assets.First(a => a.Kind == AssetKind.GeneratorSet);
// Keeps the ids of this generator set's unacknowledged events from the last 30 days.
var unviewed = (await api.Sites.GetEventsAsync(site.Id, DateTime.UtcNow.AddDays(-30))).Where(e => e.SourceId == genset.Id && !e.Acknowledged).Select(e => e.EventId).ToArray();
await api.Events.MarkManyViewedAsync(site.Id, genset.Id, unviewed);
Console.WriteLine($"Marked viewed: {string.Join(", ", unviewed)}");

// The observer and its handler are set up before the command is sent, so the telemetry update the
// command brings is not missed. TrySetResult keeps only the first update.
using var observer = await api.OpenAssetTelemetryObserver(genset.Id);
var update = new TaskCompletionSource<DeviceTelemetryModel>();
observer.OnUpdateTelemetry += (s, e) => update.TrySetResult(e.Telemetry);
var start = (await api.Assets.GetAvailableCommandsAsync(genset.Id)).First(c => c.IsEnabled && c.CommandString == "Start");
Console.WriteLine($"Sent {start.CommandString}: command {await api.Assets.SendCommandAsync(genset.Id, start)}");
// WaitAsync throws TimeoutException if no update arrives within 10 seconds.
var telemetry = await update.Task.WaitAsync(TimeSpan.FromSeconds(10));
Console.WriteLine($"onUpdate: {string.Join(", ", telemetry.Properties.Where(p => p.Name is "StartCommand" or "controlstate").Select(p => p.Name + "=" + p.Value))}");
Console.WriteLine($"Commands now: {string.Join(", ", (await api.Assets.GetAvailableCommandsAsync(genset.Id)).Select(c => c.CommandString + (c.IsEnabled ? "" : " (disabled)")))}");

var schedule = await api.Assets.GetExerciseScheduleAsync(genset.Id);
schedule.StartDate = DateTime.Now.AddDays(7);
// The end date is five days before the start date here. The put's result Type is printed for this
// case, then for an end date one year out.
schedule.EndDate = DateTime.Now.AddDays(2);
Console.WriteLine($"Schedule ending before it starts: {(await api.Assets.PutExerciseScheduleAsync(genset.Id, schedule)).Type}");
schedule.EndDate = DateTime.Now.AddYears(1);
Console.WriteLine($"Schedule for a year: {(await api.Assets.PutExerciseScheduleAsync(genset.Id, schedule)).Type}");
