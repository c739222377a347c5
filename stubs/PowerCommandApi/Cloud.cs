// Stands in for the PowerCommand cloud: its users, accounts, sites, assets, events, sensors and schedules,
// held in memory and seeded from cloud.json beside it, and the work its endpoints do on them.
using Newtonsoft.Json;
using SignInStandIn;
using Torlalor.PowerCommand.MobileClient.Models;

namespace PowerCommandApi
{
    /// <summary>An account with the contact details ManagingAccount answers and the account that manages it.</summary>
    public class Account : AccountDetailModel
    {
        public Guid? ManagingAccountId { get; set; }
    }

    /// <summary>A user: the profile (its Accounts come from Permissions) and the permissions held in each account.</summary>
    public class User
    {
        public ProfileInfoModel Profile { get; set; }
        public Dictionary<Guid, AccountPermissions[]> Permissions { get; set; }
    }

    public class Site : SiteDetailModel
    {
        public List<SensorDetailModel> Sensors { get; set; }
        public bool ShouldSerializeSensors() => false;
    }

    /// <summary>An asset; the data file gives its telemetry and properties as name/value maps.</summary>
    public class Asset : AssetDetailModel
    {
        public Guid SiteId { get; set; }
        public Dictionary<string, string> Telemetry { get; set; }
        public Dictionary<string, string> Settings { get; set; }
        public AssetExerciseScheduleModel Schedule { get; set; }
        public bool ShouldSerializeSiteId() => false;
        public bool ShouldSerializeTelemetry() => false;
        public bool ShouldSerializeSettings() => false;
        public bool ShouldSerializeSchedule() => false;
    }

    public class Event : EventDetailModel
    {
        public double HoursAgo { get; set; }
        public bool ShouldSerializeHoursAgo() => false;
    }

    /// <summary>Answered to the caller with the status code it carries.</summary>
    public class Fail : Exception
    {
        public int Code { get; }
        public Fail(int code, string message) : base(message) { Code = code; }
    }

    public class Cloud
    {
        public string Version { get; set; }
        public List<User> Users { get; set; }
        public List<Account> Accounts { get; set; }
        public List<Site> Sites { get; set; }
        public List<Asset> Assets { get; set; }
        public List<Event> Events { get; set; }
        public Dictionary<string, string> Terms { get; set; }
        public Dictionary<string, string> Privacy { get; set; }
        public Dictionary<string, string> BlackListVersions { get; set; }

        /// <summary>Registered push handles and the e-mail of the user who registered each.</summary>
        [JsonIgnore] public Dictionary<string, string> PushHandles { get; } = new Dictionary<string, string>();

        /// <summary>Raised with an asset whose telemetry changed; the hub pushes it to the asset's subscribers.</summary>
        public event Action<Asset> Updated;

        public static Cloud Load(string path)
        {
            var cloud = JsonConvert.DeserializeObject<Cloud>(File.ReadAllText(path));
            var now = DateTimeOffset.UtcNow;
            foreach (var a in cloud.Assets)
            {
                a.LastCheckIn = now;
                a.Properties = (a.Settings ?? new Dictionary<string, string>()).Select(p => new PropertyModel { Name = p.Key, Value = p.Value }).ToArray();
                a.LastTelemetry = new DeviceTelemetryModel { SourceId = a.Id, DeviceId = a.DeviceId ?? Guid.Empty, Status = a.Status, Timestamp = now,
                    Properties = a.Telemetry.Select(p => new PropertyModel { Name = p.Key, Value = p.Value }).ToArray() };
            }
            foreach (var e in cloud.Events)
            {
                e.Timestamp = now.AddHours(-e.HoursAgo);
                e.DeviceId = cloud.Assets.First(a => a.Id == e.SourceId).DeviceId ?? Guid.Empty;
            }
            return cloud;
        }

        /// <summary>The user a bearer token was issued to by the sign-in stand-in, or null.</summary>
        public User Auth(string authorization)
        {
            var email = authorization != null && authorization.StartsWith("Bearer ") ? Tokens.Validate(authorization.Substring(7)) : null;
            return email == null ? null : Users.FirstOrDefault(u => u.Profile.Email.Equals(email, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerable<Site> SitesOf(User u) => Sites.Where(s => u.Permissions.ContainsKey(s.AccountId));

        public Site Site(User u, Guid id) => SitesOf(u).FirstOrDefault(s => s.Id == id) ?? throw new Fail(404, "No such site");

        public Asset Asset(User u, Guid id)
        {
            var asset = Assets.FirstOrDefault(a => a.Id == id && SitesOf(u).Any(s => s.Id == a.SiteId));
            return asset ?? throw new Fail(404, "No such asset");
        }

        /// <summary>A site's status is the worst of its assets': Fault, Warning, Offline, Unknown, then Normal.</summary>
        public OperationalStatus SiteStatus(Site s) => Worst(Assets.Where(a => a.SiteId == s.Id).Select(a => a.Status));

        static OperationalStatus Worst(IEnumerable<OperationalStatus> statuses) =>
            statuses.DefaultIfEmpty(OperationalStatus.Unknown).OrderByDescending(x => x == OperationalStatus.Normal ? -1 : (int)x).First();

        /// <summary>The user's sites of the accounts chosen, one group per account, with the worst status of the group.</summary>
        public List<SiteStatusInfoModel> Group(User u, Func<Account, bool> which)
        {
            var groups = new List<SiteStatusInfoModel>();
            foreach (var account in Accounts.Where(a => u.Permissions.ContainsKey(a.Id) && which(a)))
            {
                var sites = Sites.Where(s => s.AccountId == account.Id).ToList();
                sites.ForEach(s => s.Status = SiteStatus(s));
                if (sites.Count > 0)
                    groups.Add(new SiteStatusInfoModel { Sites = sites.Cast<SiteDetailModel>().ToList(), Status = Worst(sites.Select(s => s.Status)) });
            }
            return groups;
        }

        public bool Check(User u, Guid accountId, IEnumerable<AccountPermissions> wanted) =>
            u.Permissions.TryGetValue(accountId, out var held) && (held.Contains(AccountPermissions.CanActAsOwner) || wanted.All(held.Contains));

        public ProfileInfoModel Profile(User u)
        {
            u.Profile.Accounts = Accounts.Where(a => u.Permissions.ContainsKey(a.Id))
                .Select(a => new AccountInfoModel { Id = a.Id, Name = a.Name, ManagingAccountId = a.ManagingAccountId }).ToList();
            return u.Profile;
        }

        /// <summary>Keeps what the user may change; e-mail, accounts and system permissions stay the cloud's.</summary>
        public void PutProfile(User u, ProfileInfoModel p)
        {
            if (p.SelectedAccount != null && !u.Permissions.ContainsKey(p.SelectedAccount.Value))
                throw new Fail(400, "Not one of the user's accounts");
            u.Profile.SelectedAccount = p.SelectedAccount;
            u.Profile.Language = p.Language;
            u.Profile.UseMetric = p.UseMetric;
            u.Profile.NotificationTypes = p.NotificationTypes;
            u.Profile.NotificationSeverity = p.NotificationSeverity;
        }

        /// <summary>The account that manages the selected (else the first) account, or that account itself when none does.</summary>
        public AccountDetailModel ManagingAccount(User u)
        {
            var own = Accounts.First(a => a.Id == (u.Profile.SelectedAccount ?? u.Permissions.Keys.First()));
            return Accounts.FirstOrDefault(a => a.Id == own.ManagingAccountId) ?? own;
        }

        public List<EventDetailModel> EventsOf(IEnumerable<Asset> assets, DateTime from) =>
            Events.Where(e => assets.Any(a => a.Id == e.SourceId) && e.Timestamp >= DateTime.SpecifyKind(from, DateTimeKind.Utc))
                .OrderByDescending(e => e.Timestamp).Cast<EventDetailModel>().ToList();

        public void MarkViewed(User u, Guid siteId, Guid sourceId, IEnumerable<string> eventIds)
        {
            var site = Site(u, siteId);
            foreach (var id in eventIds)
            {
                var e = Events.FirstOrDefault(x => x.SourceId == sourceId && x.EventId == id && Assets.Any(a => a.Id == sourceId && a.SiteId == site.Id));
                (e ?? throw new Fail(404, "No such event " + id)).Acknowledged = true;
            }
        }

        string Value(Asset a, string name) => a.LastTelemetry.Properties.FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase))?.Value?.ToString();

        static void Set(PropertyModel[] props, string name, object value)
        {
            foreach (var p in props.Where(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
                p.Value = value;
        }

        /// <summary>The commands of the asset's kind, each enabled as its state allows; none while it is offline.</summary>
        public List<CommandModel> Commands(Asset a)
        {
            bool running = Value(a, "StartCommand") == "1" || Value(a, "isrunning") == "1", fault = a.Status == OperationalStatus.Fault;
            var list = new List<(string, bool)>();
            if (a.Kind == AssetKind.ArrowUnit)
            {
                var exercising = Value(a, "isexercising") == "1";
                list.AddRange(new[] { ("StartGenset", !running), ("StopGenset", running), ("SetStandby", true),
                    ("StartExercise", !running && Value(a, "faulttype") != "4"), ("StopExercise", exercising), ("SetExerciseSchedule", true) });
            }
            else if (a.Kind == AssetKind.GeneratorSet)
                list.AddRange(new[] { ("Start", !running && !fault), ("Stop", running), ("FaultReset", fault) });
            else
            {
                var testing = Value(a, "TestCommand") == "1";
                list.AddRange(new[] { ("StartTest", !testing && !fault), ("StopTest", testing), ("FaultReset", fault) });
            }
            var online = a.Status != OperationalStatus.Offline && a.Status != OperationalStatus.Unknown;
            return list.Select(c => new CommandModel { CommandString = c.Item1, IsEnabled = c.Item2 && online }).ToList();
        }

        /// <summary>Carries out an enabled command: changes the asset's state, records an event and pushes the new telemetry.</summary>
        public Guid Send(User u, Asset a, CommandModel command)
        {
            var site = Sites.First(s => s.Id == a.SiteId);
            if (!Check(u, site.AccountId, new[] { AccountPermissions.CanSendDeviceCommands }))
                throw new Fail(403, "Commands not permitted");
            var name = command?.CommandString ?? "";
            if (!Commands(a).Any(c => c.IsEnabled && c.CommandString.Equals(name, StringComparison.OrdinalIgnoreCase)))
                throw new Fail(400, "Command not available: " + name);
            object Arg(string n) => command.Properties?.FirstOrDefault(p => p.Name.Equals(n, StringComparison.OrdinalIgnoreCase))?.Value;
            var t = a.LastTelemetry.Properties;
            switch (name.ToLowerInvariant())
            {
                case "start": case "startgenset": Run(a, true, false); break;
                case "stop": case "stopgenset": case "stopexercise": Run(a, false, false); break;
                case "startexercise": Run(a, true, true); break;
                case "starttest": case "stoptest": Set(t, "TestCommand", name.Equals("StartTest", StringComparison.OrdinalIgnoreCase) ? "1" : "0"); break;
                case "setstandby": Set(t, "isstandbyenabled", Convert.ToBoolean(Arg("on")) ? "1" : "0"); break;
                case "faultreset":
                    a.Status = OperationalStatus.Normal;
                    Set(t, "faulttype", "0");
                    Set(t, "Nfpa110", "");
                    break;
                case "setexerciseschedule":
                    var next = Convert.ToDateTime(Arg("Date"));
                    Set(a.Properties, "nextexerciseday", ((int)next.DayOfWeek).ToString());
                    Set(a.Properties, "nextexercisetime", next.ToString("HH:mm:ss"));
                    Set(a.Properties, "nextexerciserepeat", ((Torlalor.PowerCommand.MobileClient.ExerciseRepeatType)Convert.ToInt32(Arg("Repeat"))).ToString());
                    break;
            }
            return Changed(u, a, command.CommandString);
        }

        void Run(Asset a, bool on, bool exercise)
        {
            var t = a.LastTelemetry.Properties;
            Set(t, "StartCommand", on ? "1" : "0");
            Set(t, "controlstate", on ? "Running" : "Stopped");
            Set(t, "isrunning", on ? "1" : "0");
            Set(t, "isexercising", exercise ? "1" : "0");
            Set(t, "gensetstatus", on ? (exercise ? "22" : "4") : "1");
            Set(t, "powersource", on ? "1" : "2");
            Set(t, "averageenginespeed", on ? "3600" : "0");
            Set(t, "EngineSpeedAverage", on ? "1800" : "0");
            Set(t, "frequencyop", on ? "60" : "0");
        }

        /// <summary>Records the change as an event, stamps the telemetry and pushes it; returns the command id.</summary>
        Guid Changed(User u, Asset a, string what)
        {
            var id = Guid.NewGuid();
            a.LastTelemetry.Status = a.Status;
            a.LastCheckIn = a.LastTelemetry.Timestamp = DateTimeOffset.UtcNow;
            Events.Add(new Event { SourceId = a.Id, DeviceId = a.DeviceId ?? Guid.Empty, EventId = id.ToString(), Timestamp = a.LastTelemetry.Timestamp,
                Severity = Severity.Information, Code = what, Message = what + " sent by " + u.Profile.Email });
            Updated?.Invoke(a);
            return id;
        }

        /// <summary>Checks and keeps an exercise schedule. The end date counts as the whole of its day.</summary>
        public AssetExerciseScheduleResult PutSchedule(User u, Asset a, AssetExerciseScheduleModel s)
        {
            AssetExerciseScheduleResult Result(AssetExerciseScheduleResultType type) => new AssetExerciseScheduleResult { Type = type };
            if (!a.CloudConfigurationEnabled || a.Capabilities?.Contains("ScheduleExercise") != true)
                return Result(AssetExerciseScheduleResultType.ConfigurationNotSupported);
            if (!Check(u, Sites.First(x => x.Id == a.SiteId).AccountId, new[] { AccountPermissions.CanSendDeviceCommands }))
                return Result(AssetExerciseScheduleResultType.CommandsDisabledByAccountOwner);
            if (a.Status == OperationalStatus.Offline)
                return Result(AssetExerciseScheduleResultType.CommandsDisabledByDevice);
            if (s.Enabled && s.Interval != ScheduledEventInterval.Now)
            {
                if (s.EndDate == null)
                    return Result(AssetExerciseScheduleResultType.EndDateNotSpecified);
                if (s.EndDate.Value.AddDays(1) <= s.StartDate)
                    return Result(AssetExerciseScheduleResultType.EndDatePreceedsStartDate);
                if (s.StartDate.ToUniversalTime() < DateTime.UtcNow.AddMinutes(-5))
                    return Result(AssetExerciseScheduleResultType.StartDateInPast);
            }
            s.ConfigurationInSync = true;
            a.Schedule = s;
            return new AssetExerciseScheduleResult { Type = AssetExerciseScheduleResultType.OK, CommandId = Changed(u, a, "SetExerciseSchedule") };
        }
    }
}
