/*
 * Drives the app's generator-set screens by sending text commands to the device session and
 * checking both the screen text each command returns and the cloud's asset, telemetry and event
 * state. Each test signs in and reaches its asset through Open, and Dispose signs off afterwards
 * so the next test starts again from the sign-in page. When the app sends a command, the test
 * polls the cloud with SpinWait until the expected telemetry or status appears or the timeout
 * passes. Some tests change the cloud's asset state directly, before or during the UI steps, to
 * reach cases such as a missing property or an offline asset.
 */
using System;
using System.Collections;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using Device;
using LormeBex.Helper.CustomControl;
using LormeBex.Model;
using PowerCommandApi;
using Torlalor.PowerCommand.MobileClient;
using Torlalor.PowerCommand.MobileClient.Models;
using Xamarin.Forms;
using Xunit;

namespace LormeBex.Tests
{
    /// <summary>A generator set (Cirrus, PS0600, Arrow) opened from its site's assets on the device and used as a user does.</summary>
    public sealed class GeneratorSetTests : DeviceSession
    {

        public override void Dispose()
        {
            // Signs off (the sign-in keeps its user for the run), so the next test signs in afresh.
            Touch("tap Menu");
            // Signing off takes two taps: the menu entry, then the SignOff button on the screen it
            // leads to.
            Touch("tap Menu SignOff");
            Touch("tap SignOff");
            base.Dispose();
        }

        /// <summary>Signs in, goes to the site's assets (a multi-site user through All Sites) and opens the asset.</summary>
        static string Open(string email, string site, string asset)
        {
            // Starts from the sign-in page, so it relies on the previous test having signed off in
            // Dispose.
            Touch("tap LoginPage SignIn");
            Touch("type " + email);
            // A user with no preferred site gets a prompt here; after OK, the site is picked and
            // confirmed, so later steps land on that site.
            if (Touch("tap Sign in").Contains("No Preferred Selected"))
            {
                Touch("tap OK");
                Touch("tap " + site);
                Touch("tap OK");
            }
            // Waits until the home screen shows Updated at, then dismisses a dialog only if one is
            // on top.
            if (Touch("wait Updated at").Contains("button [OK]"))
                Touch("tap OK"); // the language, asked at the first sign-in
            // Only addresses starting with owner take this route; the single-site home user goes
            // straight on to Assets.
            if (email.StartsWith("owner"))
            {
                Touch("tap All Sites");
                Touch("tap " + site);
            }
            Touch("tap SingleSiteAssets Assets");
            // The screen returned after tapping the asset is the asset page, which callers check.
            return Touch("tap " + asset);
        }

        /// <summary>
        /// Single throws if no asset, or more than one, has the name, so a renamed or duplicated
        /// asset fails the test here.
        /// </summary>
        Asset Asset(string name) => cloud.Cloud.Assets.Single(a => a.Name == name);

        /// <summary>
        /// A null value gives null instead of throwing, but a missing or repeated property name
        /// throws from Single.
        /// </summary>
        string Telemetry(string asset, string name) => Asset(asset).LastTelemetry.Properties.Single(p => p.Name == name).Value?.ToString();

        /// <summary>
        /// The page on top of the app's navigation stack; the cast throws if the main page is not a
        /// CustomNavigationPage.
        /// </summary>
        static Page Current => ((CustomNavigationPage)Application.Current.MainPage).CurrentPage;

        /// <summary>
        /// Joins with the platform newline used between screen lines, so a multi-line Contains or
        /// StartsWith checks that the lines appear next to each other and in order.
        /// </summary>
        static string Lines(params string[] lines) => string.Join(Environment.NewLine, lines);

        [Fact]
        public void GeneratorSetOpensFromItsSiteAssetsWithStatusCardAndEntries()
        {
            var screen = Open("owner@northwind.example", "North Plant", "Main Generator");

            // StartsWith pins the order: header, toolbar, asset name, site, model, fault state,
            // then run state.
            Assert.StartsWith(Lines("== GenSets ==", "toolbar [Menu]", "Main Generator", "North Plant", "Cirrus", "NoFault", "Stopped"), screen);
            Assert.EndsWith(Lines("button [Start]", "button [GenSets FaultReset] (disabled)",
                "  - GenSets Events", "  - GenSets Data", "  - ExerciseScheduler", "  - GenSets Nameplate"), screen);
        }

        [Fact]
        public void StartAsksForThePasscodeAndStartsTheGenerator()
        {
            Open("owner@northwind.example", "North Plant", "Main Generator");

            // Start opens a passcode prompt instead of sending at once; 1234 is the passcode this
            // test expects to be accepted.
            Assert.Contains("To Send aStartCommand ToMain Generator, Enter Passcode", Touch("tap Start"));
            Touch("type 1234");
            Touch("tap Enter");

            // Polls the cloud's last telemetry for up to 5000 ms, because the command reaches the
            // cloud asynchronously and an immediate read could still see Stopped.
            Assert.True(SpinWait.SpinUntil(() => Telemetry("Main Generator", "controlstate") == "Running", 5000));
            Assert.Contains(Lines("Running", "Updated at"), Touch("wait button [Stop]")); // pushed to the open card
        }

        [Fact]
        public void WrongPasscodeSendsNoCommand()
        {
            Open("owner@northwind.example", "North Plant", "Main Generator");
            Touch("tap Start");
            Touch("type 4321");

            // A wrong passcode shows an error, and Cancel then returns to the generator page.
            Assert.Contains("Passcode Error", Touch("tap Enter"));
            Assert.StartsWith("== GenSets ==", Touch("tap Cancel"));
            // Two checks that nothing reached the cloud: the start-command telemetry stays at 0
            // and no Start event was logged.
            Assert.Equal("0", Telemetry("Main Generator", "StartCommand"));
            Assert.DoesNotContain(cloud.Cloud.Events, e => e.Code == "Start");
        }

        [Fact]
        public void FaultResetClearsTheClinicGeneratorsFault()
        {
            var screen = Open("owner@northwind.example", "Riverside Clinic", "Clinic Generator");
            // This generator starts faulted, which is why its Fault Reset button is enabled.
            Assert.Contains(Lines("Fault", "S1ConnectedS1AvailableText"), screen);

            Touch("tap GenSets FaultReset");
            Assert.StartsWith("== GenSets ==", Touch("back")); // dismissing the prompt sends nothing
            // SpinUntil returns false only after waiting the full 2000 ms with the status never
            // Normal, which is the proof that the dismissed prompt sent no reset.
            Assert.False(SpinWait.SpinUntil(() => Asset("Clinic Generator").Status == OperationalStatus.Normal, 2000));

            Assert.Contains("Send Fault Reset CommandClinic Generator?", Touch("tap GenSets FaultReset"));
            Touch("tap Send");

            Assert.True(SpinWait.SpinUntil(() => Asset("Clinic Generator").Status == OperationalStatus.Normal, 5000));
            // After the reset, the Nfpa110 telemetry is cleared to an empty string.
            Assert.Equal("", Telemetry("Clinic Generator", "Nfpa110"));
            // Going back to the list shows the asset's row updated to NoFault.
            Assert.Contains("  - Clinic Generator | Cirrus | NoFault", Touch("back"));
        }

        [Fact]
        public void ArrowStandbySwitchSendsStandby()
        {
            var screen = Open("home@maple.example", "Maple Street Home", "Home Standby Generator");
            Assert.Contains(Lines("Standby Status", "switch <switch>: on", "Enabled"), screen);

            // Turning the switch off sends standby disabled; the returned screen already shows
            // Exercise Now disabled.
            screen = Touch("tap switch");

            Assert.True(SpinWait.SpinUntil(() => Telemetry("Home Standby Generator", "isstandbyenabled") == "0", 5000));
            Assert.Contains(Lines("button [Exercise Now] (disabled)", "Standby Status", "switch <switch>: off", "Disabled"), screen);
        }

        [Fact]
        public void ArrowExerciseNowStartsAnExercise()
        {
            Open("home@maple.example", "Maple Street Home", "Home Standby Generator");

            // Exercise Now asks for confirmation first; only OK sends the command, and the screen
            // it returns shows Stop Exercise.
            Assert.Contains("dialog Start Generator with No load", Touch("tap Exercise Now"));
            var screen = Touch("tap OK");

            Assert.True(SpinWait.SpinUntil(() => Telemetry("Home Standby Generator", "isexercising") == "1", 5000));
            Assert.Contains("button [Stop Exercise]", screen);
        }

        [Fact]
        public void CirrusExerciseScheduleSavesAndReadsBack()
        {
            Open("owner@northwind.example", "North Plant", "Main Generator");
            // Three days ahead, so the new start date differs from today's date, which the page
            // shows by default.
            var start = DateTime.Today.AddDays(3);
            var screen = Touch("tap ExerciseScheduler");
            // The page opens with defaults: enabled, weekly, today's date, 2:00 PM and 30 minutes.
            Assert.Contains(Lines("<Enable>", "<Weekly>", "<" + DateTime.Today.ToString("MMMM dd, yyyy") + ">", "<02:00 PM>", "<30>", "<Mins>", "<December 31, 2030>"), screen);

            Touch("tap Weekly");
            Touch("tap Daily");
            // Tapping the date opens a date entry; the typed ISO date is confirmed with OK.
            Touch("tap " + DateTime.Today.ToString("MMMM dd, yyyy"));
            Touch("type " + start.ToString("yyyy-MM-dd"));
            Touch("tap OK");
            Assert.Contains(Lines("dialog Info", "SchuduledSaved"), Touch("tap Save"));

            var schedule = Asset("Main Generator").Schedule;
            // The saved start joins the chosen day with the unchanged 2:00 PM time, so the
            // expected value is the date plus 14 hours; the duration stays 30 minutes.
            Assert.Equal((ScheduledEventInterval.Daily, start.AddHours(14), TimeSpan.FromMinutes(30)), (schedule.Interval, schedule.StartDate, schedule.Duration));
            Touch("tap OK");
            Touch("back");
            // Leaving and reopening the scheduler reloads it, so the saved values are read back
            // from the cloud.
            Assert.Contains(Lines("<Enable>", "<Daily>", "<" + start.ToString("MMMM dd, yyyy") + ">", "<02:00 PM>"), Touch("tap ExerciseScheduler"));
        }

        [Fact]
        public void CirrusScheduleEndingOnItsStartDayIsRefused()
        {
            Open("owner@northwind.example", "North Plant", "Main Generator");
            Touch("tap ExerciseScheduler");
            Touch("tap " + DateTime.Today.ToString("MMMM dd, yyyy"));
            // Only the start date is changed, and it is typed onto the same day as the end date.
            Touch("type 2031-01-06");

            Assert.Contains(Lines("<January 06, 2031>", "<02:00 PM>", "<30>", "<Mins>", "<January 06, 2031>"), Touch("tap OK"));
            // With start and end on the same day, Save shows the end-date alert instead of saving.
            Assert.Contains(Lines("dialog Info", "EndDateAlert"), Touch("tap Save"));
            Touch("tap OK");
            // The cloud's start, compared in UTC, is still the value it held before, so the
            // refused save changed nothing.
            Assert.Equal(new DateTime(2025, 1, 6, 14, 0, 0), Asset("Main Generator").Schedule.StartDate.ToUniversalTime());
        }

        [Fact]
        public void ArrowExerciseScheduleSavesAndReadsBack()
        {
            Open("home@maple.example", "Maple Street Home", "Home Standby Generator");
            // The Arrow scheduler uses day, time and repeat pickers instead of the Cirrus
            // date-and-interval form.
            Assert.Contains(Lines("<Select Day>", "<Tuesday>", "<Select Time>", "<10:00 AM>", "<Repeat>", "<Weekly>"), Touch("tap ExerciseScheduler"));

            Touch("tap Select Day");
            Touch("tap Thursday");
            Touch("tap Select Time");
            // The time is typed as 24-hour text and shows as 06:30 AM when the page is reopened.
            Touch("type 06:30");
            Touch("tap OK");
            Touch("tap Repeat");
            Touch("tap Monthly");
            Assert.Contains(Lines("dialog Info", "SchuduledSaved"), Touch("tap Save"));

            // These values are read from the asset's properties, not its telemetry: Thursday is
            // stored as day 4, the time as hh:mm:ss and the repeat by name.
            Assert.Equal(new[] { "4", "06:30:00", "Monthly" }, new[] { "nextexerciseday", "nextexercisetime", "nextexerciserepeat" }
                .Select(n => Asset("Home Standby Generator").Properties.Single(p => p.Name == n).Value.ToString()));
            Touch("tap OK");
            Touch("back");
            Assert.Contains(Lines("<Select Day>", "<Thursday>", "<Select Time>", "<06:30 AM>", "<Repeat>", "<Monthly>"), Touch("tap ExerciseScheduler"));

            // No next exercise time: the time is not set. A save the cloud refuses shows the error.
            var generator = Asset("Home Standby Generator");
            // Replacing the array means the asset no longer lists the property when the page
            // reloads after back.
            generator.Properties = generator.Properties.Where(p => p.Name != "nextexercisetime").ToArray();
            Touch("back");
            Assert.Contains(Lines("<Select Time>", "<Not Set>"), Touch("tap ExerciseScheduler"));
            // Set only after the page has reopened, so the page loaded normally and just the save
            // meets the offline asset.
            generator.Status = OperationalStatus.Offline;
            Touch("tap Save");
            Assert.Contains(Lines("ErrorHeader", "ErrorText"), Touch("wait ErrorText"));
        }

        [Fact]
        public void DataPagesListTheGeneratorsTelemetry()
        {
            Open("owner@northwind.example", "North Plant", "Main Generator");
            // The Data page lists three sections, each of which opens its own view.
            Assert.Contains(Lines("<GenSets Alternator>", "<GenSets Engine>", "<GenSets Annunciator>"), Touch("tap GenSets Data"));

            Touch("tap Alternator");
            // Three-phase rows fill all three columns; single values sit in the last column, with
            // EmptyString in the first two.
            Assert.Contains(Lines("  - VoltageLL | 0 v | 0 v | 0 v", "  - VoltageLN | 0 v | 0 v | 0 v", "  - Current | 0 a | 0 a | 0 a",
                "  - Frequency | EmptyString | EmptyString | 0 hz", "  - Totalkv | EmptyString | EmptyString | 0 kva", "  - TotalkWa | EmptyString | EmptyString | 0 kw",
                "  - TotalKwh | EmptyString | EmptyString | 18250 Kwh", "  - TotalPowFactor | EmptyString | EmptyString | 0"), Touch("wait == GeneratorSetAlternatorView"));
            Touch("back");
            Touch("tap Engine");
            // Engine values are single readings, each shown with its unit as rendered.
            Assert.Contains(Lines("  - BatteryVoltage | 28 v", "  - AverageEngineSpeed | 0 rpm", "  - CoolantTemperature | 104 °degF", "  - OilTemperature | 98 °degF",
                "  - OilPressure | 0 psi", "  - FuelLevel | 81 PercentageSymbol", "  - FuelRate | 0 Galhr", "  - EngineRuntime | 1520 Hours"), Touch("wait == GeneratorSetEngineView"));
            Touch("back");
            Touch("tap Annunciator");
            Assert.Contains(Lines("  - SupplyingLoad", "  - Running", "  - CommonAlarm"), Touch("wait == GeneratorSetAnnunciatorView"));
        }

        [Fact]
        public void PS0600DataPagesListSourceStatusUtilityDataAndLitAnnunciators()
        {
            // Set before Open, so the page loads with the Warning status.
            Asset("Clinic Generator").Status = OperationalStatus.Warning; // out of fault: a faulted switch's source data is not shown
            Open("owner@northwind.example", "Riverside Clinic", "Clinic Generator");
            Assert.Contains(Lines("<ActiveTransferSwitch SourceStatus>", "<Utility Data>"), Touch("tap GenSets Data"));

            Touch("tap SourceStatus");
            Assert.Contains(Lines("  - Source1Availability | Available", "  - Source1Connected | Yes"), Touch("wait == SwitchSourceStatusView"));
            Touch("back");
            Touch("tap Utility Data");
            Assert.Contains(Lines("  - VoltageLL | 208 v | 208 v | 207 v", "  - VoltageLN | 120 v | 120 v | 119 v", "  - TSFrequency | EmptyString | EmptyString | 60 hz"),
                Touch("wait == SwitchLoadSourceDataView"));
            Touch("back");
            Touch("tap Annunciator");
            Touch("wait == GeneratorSetAnnunciatorView");

            // Nfpa110 names CommonAlarms and LowFuelLevels: those two keep their LEDs, the other NFPA 110 lamps go dark.
            var leds = ((IEnumerable)Current.FindByName<ListView>("loadData").ItemsSource).Cast<AssetDataAnnunciatorItemDetail>()
                .Where(i => i.AnnunciatorCategory == "Nfpa110").ToDictionary(i => i.AnnunciatorStatus, i => i.LedColor);
            Assert.Equal("CommonAlarmLedImage", leds["CommonAlarm"]);
            Assert.Equal("LowFuelLevelLedImage", leds["FuelLevel"]);
            Assert.Equal("EmptyCircle", leds["Running"]);
        }

        [Fact]
        public void NameplateShowsModelDescriptionSerialControlAndLocation()
        {
            Open("owner@northwind.example", "North Plant", "Main Generator");

            // The nameplate ends with model, description, serial number, control and location, in
            // that order.
            Assert.EndsWith(Lines("GenSets Model", "C150 D6", "GenSets Description", "Standby generator set", "GenSets SerialNo", "GS190012345",
                "GenSets Control", "GeneratorSetControl", "GenSets Location", "1400 Industrial Blvd, Dock 3, Fridley, MN 55432"), Touch("tap GenSets Nameplate"));
        }

        [Fact]
        public void ArrowMaintenanceShowsLastServiceAndRunTime()
        {
            // For this generator the asset page lists a Maintenance section.
            Assert.Contains("  - Maintenance", Open("home@maple.example", "Maple Street Home", "Home Standby Generator"));

            Assert.EndsWith(Lines("Last Service Date", "Nov 02, 2024", "Engine Run Time", "86 hours"), Touch("tap Maintenance"));
        }

        [Fact]
        public void AcknowledgedEventMovesFromNewToAcknowledged()
        {
            Open("owner@northwind.example", "North Plant", "Main Generator");
            // Starts with one event under New and one under Acknowledged.
            Assert.Contains(Lines("  - New | (1)", "  - Acknowledged | (1)"), Touch("tap GenSets Events"));
            Assert.Contains("Low coolant temperature {GeneratorSetNotificationsView Acknowledge}", Touch("tap New"));

            // Acknowledge is an action on the event row, addressed by the event's text.
            Touch("tap Low coolant temperature > Acknowledge");

            // Polls the cloud event by its id until it is acknowledged; the counts then move by
            // one, from 1 and 1 to 0 and 2.
            Assert.True(SpinWait.SpinUntil(() => cloud.Cloud.Events.Single(e => e.EventId == "e-1001").Acknowledged, 5000));
            Assert.Contains(Lines("  - New | (0)", "  - Acknowledged | (2)"), Touch("back"));
            Assert.Contains("Low coolant temperature", Touch("tap Acknowledged"));
        }
    }
}
