/*
 * Exercises the transfer switch and MasterControl screens by sending text commands to the device
 * and checking the screen text each command returns, while reading and changing the cloud's asset
 * and event data directly. Open removes a stored preference so that sign-in asks for the e-mail,
 * then goes through All Sites to North Plant's assets. Dispose removes every signed-in user from
 * the authentication client, so the next test starts signed off. Tap pairs a tap with a wait for
 * text, for pages that open after a delay. Several tests change the cloud's telemetry mid-test,
 * then go back and reopen a page so it reloads with the change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using Android.Preferences;
using Device;
using LormeBex.Model;
using PowerCommandApi;
using Torlalor.PowerCommand.MobileClient;
using Torlalor.PowerCommand.MobileClient.Models;
using Xamarin.Forms;
using Xunit;

namespace LormeBex.Tests
{
    /// <summary>The North Plant transfer switch and MasterControl unit, opened from the site's assets on the device.</summary>
    public sealed class TransferSwitchTests : DeviceSession
    {
        /// <summary>
        /// Expected screen lines are joined with this, matching the newline between lines in the
        /// returned screen text.
        /// </summary>
        static readonly string NL = Environment.NewLine;

        public override void Dispose()
        {
            // ToList takes a copy, so removing users does not change the sequence the loop is
            // walking.
            foreach (var user in App.AuthenticationClient.Users.ToList())
                App.AuthenticationClient.Remove(user); // signed off, as the other tests expect
            base.Dispose();
        }

        /// <summary>
        /// First takes the first asset with this name and throws only if there is none.
        /// </summary>
        Asset Switch => cloud.Cloud.Assets.First(a => a.Name == "Main Transfer Switch");

        /// <summary>
        /// A missing property name throws from First.
        /// </summary>
        static string Telemetry(Asset a, string name) => a.LastTelemetry.Properties.First(p => p.Name == name).Value.ToString();

        /// <summary>Signs in and opens the asset from North Plant's asset list; returns its page.</summary>
        static string Open(string asset, string email = "owner@northwind.example")
        {
            // As after a fresh install, so the sign-in page asks for the e-mail.
            PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context).Edit().Remove("key").Commit();
            Program.Touch("tap LoginPage SignIn");
            Program.Touch("type " + email);
            Program.Touch("tap Sign in");
            // Waits for the home screen, and closes a dialog with OK only if one is there.
            if (Program.Touch("wait Updated at").Contains("button [OK]"))
                Program.Touch("tap OK");
            // All Sites is always tapped here, so every user passed in must see that entry.
            Program.Touch("tap All Sites");
            Program.Touch("tap North Plant");
            // Fails early, at the sign-in path, if the asset list did not open.
            Assert.StartsWith("== SingleSiteAssetsDetail ==", Program.Touch("tap SingleSiteAssets Assets"));
            return Touch("tap " + asset);
        }

        /// <summary>Taps and waits until the page shows the text (a page may wait before it opens the next).</summary>
        static string Tap(string what, string shows)
        {
            Program.Touch("tap " + what);
            // Returns the screen once the wait sees the text, not the screen that the tap
            // returned.
            return Program.Touch("wait " + shows);
        }

        [Fact]
        public void TransferSwitchAndMasterControlOpenWithStatusCardAndSections()
        {
            var screen = Open("Main Transfer Switch");
            Assert.StartsWith("== ActiveTransferSwitch ==", screen);
            Assert.Contains("Main Transfer Switch" + NL + "North Plant" + NL + "NoFault" + NL, screen);
            // The switch page has Start Test, a disabled Fault Reset while there is no fault, and
            // three sections.
            Assert.Contains("button [StartTest]" + NL + "button [ActiveTransferSwitch FaultReset] (disabled)" + NL
                + "  - ActiveTransferSwitch Events" + NL + "  - ActiveTransferSwitch Data" + NL + "  - ActiveTransferSwitch Nameplate", screen);

            // Back to the asset list before opening the MasterControl unit.
            Program.Touch("back");
            screen = Touch("tap Paralleling Master"); // past the command coach mark, until it is dismissed for this sign-in
            Assert.Contains("Paralleling Master" + NL + "North Plant" + NL + "Warning" + NL, screen);
            Assert.DoesNotContain("StartTest", screen); // no test for a MasterControl
            Assert.Contains("  - ActiveTransferSwitch Events" + NL + "  - ActiveTransferSwitch Data" + NL + "  - ActiveTransferSwitch Nameplate", screen);
        }

        [Fact]
        public void NameplateShowsTheSwitchDetailsAndLocation()
        {
            Open("Main Transfer Switch");
            var screen = Program.Touch("tap ActiveTransferSwitch Nameplate");
            Assert.StartsWith("== ActiveTransferSwitchNameplate ==", screen);
            Assert.Contains("ActiveTransferSwitch Model" + NL + "OT 600" + NL + "ActiveTransferSwitch Description" + NL + "Utility / generator transfer switch" + NL
                + "ActiveTransferSwitch SerialNo" + NL + "TS180054321" + NL + "ActiveTransferSwitch Control" + NL + "TransferSwitchControl" + NL
                + "ActiveTransferSwitch Location" + NL + "1400 Industrial Blvd, Dock 3, Fridley, MN 55432", screen);
        }

        [Fact]
        public void TestStartAndStopAskThePasscodeAndChangeTheSwitch()
        {
            Open("Main Transfer Switch");
            // Start Test prompts for a passcode, with the entry starting empty.
            var screen = Program.Touch("tap StartTest");
            Assert.Contains("StartTestCommand ToMain Transfer Switch, Enter Passcode" + NL + "entry Passcode: \"\"", screen);
            Program.Touch("type 1234");
            Assert.StartsWith("== ActiveTransferSwitch ==", Program.Touch("tap Enter"));
            // Read without polling, so the command's effect must already be in the telemetry when
            // Enter returns.
            Assert.Equal("1", Telemetry(Switch, "TestCommand"));

            Program.Touch("back");
            // Reopened from the list, the page shows StopTest in place of StartTest while the test
            // runs.
            Assert.Contains("button [StopTest]", Program.Touch("tap Main Transfer Switch"));
            Program.Touch("tap StopTest");
            Program.Touch("type 1234");
            Program.Touch("tap Enter");
            // Stopping sets the TestCommand telemetry back to 0.
            Assert.Equal("0", Telemetry(Switch, "TestCommand"));
        }

        [Fact]
        public void WrongPasscodeSendsNothingAndAsksAgain()
        {
            Open("Main Transfer Switch");
            // The event count is taken before the attempt and compared after it.
            var events = cloud.Cloud.Events.Count;
            Program.Touch("tap StartTest");
            Program.Touch("type 4321");
            Assert.Contains("Passcode Error", Program.Touch("tap Enter"));
            Assert.Equal("0", Telemetry(Switch, "TestCommand"));
            // Try Again reopens the prompt with the passcode entry empty.
            Assert.Contains("entry Passcode: \"\"", Program.Touch("tap Try Again"));
            Assert.StartsWith("== ActiveTransferSwitch ==", Program.Touch("tap Cancel"));
            Assert.Equal(events, cloud.Cloud.Events.Count);
        }

        [Fact]
        public void FaultResetClearsTheSwitchFault()
        {
            // Set before Open, so Fault Reset is enabled; the assert ends with a newline to rule
            // out a disabled suffix after the button.
            Switch.Status = OperationalStatus.Fault;
            var screen = Open("Main Transfer Switch");
            Assert.Contains("button [ActiveTransferSwitch FaultReset]" + NL, screen);
            Assert.Contains("Main Transfer Switch ? ", Program.Touch("tap ActiveTransferSwitch FaultReset"));
            Program.Touch("tap Send");
            // Checked right after Send, without polling.
            Assert.Equal(OperationalStatus.Normal, Switch.Status);
        }

        [Fact]
        public void TransferSwitchDataPagesListTheirValues()
        {
            Open("Main Transfer Switch");
            Program.Touch("tap ActiveTransferSwitch Data");
            // Three-phase rows fill all three columns; single values sit in the last column, with
            // EmptyString in the first two.
            Assert.Contains("  - VoltageLL | 480 v | 479 v | 481 v" + NL + "  - VoltageLN | 277 v | 276 v | 278 v" + NL + "  - Current | 112 a | 108 a | 115 a" + NL
                + "  - TSFrequency | EmptyString | EmptyString | 60 hz" + NL + "  - Kilowatt | EmptyString | EmptyString | 92 kw" + NL
                + "  - Powerfactors | EmptyString | EmptyString | 0.9" + NL + "  - kVAs | EmptyString | EmptyString | 99 kVA" + NL + "  - kVARs | EmptyString | EmptyString | 36 kVAR", Tap("ActiveTransferSwitch LoadData", "== SwitchLoadSourceDataView =="));
            Program.Touch("back");
            Assert.Contains("  - VoltageLL | 480 v | 479 v | 481 v" + NL + "  - VoltageLN | 277 v | 276 v | 278 v" + NL + "  - TSFrequency | EmptyString | EmptyString | 60 hz", Tap("ActiveTransferSwitch Source1", "== SwitchLoadSourceDataView =="));
            Program.Touch("back");
            // Source 2 is not connected, so its voltages read 0.
            Assert.Contains("  - VoltageLL | 0 v | 0 v | 0 v", Tap("ActiveTransferSwitch Source2", "== SwitchLoadSourceDataView =="));
            Program.Touch("back");
            Assert.Contains("  - Source1Availability | Available" + NL + "  - Source1Connected | Yes" + NL + "  - Source2Availability | Available" + NL + "  - Source2Connected | No", Tap("ActiveTransferSwitch SourceStatus", "== SwitchSourceStatusView =="));
            Program.Touch("back");
            Assert.Contains("  - Source1Connected" + NL + "  - Source2Connected", Tap("ActiveTransferSwitch Annunciator", "== SwitchAnnunciatorView =="));
            // EmptyCircle is the unlit lamp: source 1 is connected and source 2 is only available.
            var lamps = Lamps();
            Assert.NotEqual("EmptyCircle", lamps["Source1Connected"]);
            Assert.Equal("EmptyCircle", lamps["Source2Connected"]);
            Assert.NotEqual("EmptyCircle", lamps["Source2Available"]);

            // A pushed update replaces the page's list on the UI thread.
            Program.Touch("back");
            Tap("ActiveTransferSwitch SourceStatus", "== SwitchSourceStatusView ==");
            // Records, for each change of the source status list, whether it came on the UI
            // thread; the lock guards the list in case the handler runs on another thread than the
            // test.
            var threads = new List<bool>();
            ((INotifyPropertyChanged)Current.BindingContext).PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "TransferSwitchSourceStatusItemDetailList")
                    lock (threads) threads.Add(Android.App.DeviceScreen.IsUiThread);
            };
            // A command sent from the cloud's first user makes the cloud push an update to the
            // open page.
            cloud.Cloud.Send(cloud.Cloud.Users[0], Switch, new CommandModel { CommandString = "StartTest" });
            // Waits up to 10000 ms for at least one list change, then requires that every recorded
            // change came on the UI thread.
            Assert.True(SpinWait.SpinUntil(() => { lock (threads) return threads.Count > 0; }, 10000));
            lock (threads) Assert.All(threads, Assert.True);

            // Telemetry without the extended annunciator list: each source reads as not there.
            Switch.LastTelemetry.Properties = Switch.LastTelemetry.Properties.Where(p => p.Name != "NfpaExtended").ToArray();
            Program.Touch("back");
            // Going back and reopening reloads the page, so the removed NfpaExtended telemetry now
            // takes effect.
            Assert.Contains("  - Source1Availability | NotAvailable" + NL + "  - Source1Connected | No", Tap("ActiveTransferSwitch SourceStatus", "== SwitchSourceStatusView =="));
        }

        [Fact]
        public void MasterControlDataPagesListTheirValues()
        {
            Open("Paralleling Master");
            Program.Touch("tap ActiveTransferSwitch Data");
            // For a MasterControl unit, System Data shows the totals on the source status view.
            Assert.Contains("  - Totalkv | 310 kVA" + NL + "  - TotalkWa | 288 kw" + NL + "  - TotalPowFactor | 0.93" + NL + "  - Total kVAR | 114 kVAR", Tap("System Data", "== SwitchSourceStatusView =="));
            Program.Touch("back");
            Assert.Contains("  - Current | 350 a | 344 a | 352 a", Tap("ActiveTransferSwitch Source1", "== SwitchLoadSourceDataView =="));
            Program.Touch("back");
            Assert.Contains("  - VoltageLL | 0 v | 0 v | 0 v", Tap("ActiveTransferSwitch Source2", "== SwitchLoadSourceDataView =="));
            Program.Touch("back");
            Assert.Contains("  - Source1Connected | Yes" + NL + "  - Source2Availability | NotAvailable", Tap("ActiveTransferSwitch SourceStatus", "== SwitchSourceStatusView =="));
            Program.Touch("back");
            // Each paralleled generator has its own availability lamp here.
            Assert.Contains("  - Gen #1 Available", Tap("ActiveTransferSwitch Annunciator", "== SwitchAnnunciatorView =="));
            var lamps = Lamps();
            Assert.NotEqual("EmptyCircle", lamps["Gen #2 Available"]);
            // Generator 2 shows a lit lamp and generator 3 the unlit EmptyCircle.
            Assert.Equal("EmptyCircle", lamps["Gen #3 Available"]);

            // Telemetry without the extended annunciator list: each source reads as not there.
            var master = cloud.Cloud.Assets.First(a => a.Name == "Paralleling Master");
            // Same as for the switch, but here the extended list is the ExtendedAnnunATS property.
            master.LastTelemetry.Properties = master.LastTelemetry.Properties.Where(p => p.Name != "ExtendedAnnunATS").ToArray();
            Program.Touch("back");
            // The page is reopened after going back, so it reads the reduced telemetry.
            Assert.Contains("  - Source1Connected | No", Tap("ActiveTransferSwitch SourceStatus", "== SwitchSourceStatusView =="));
        }

        static Page Current => ((NavigationPage)Application.Current.MainPage).CurrentPage;

        /// <summary>The annunciator page's lamps: each status and the image it shows.</summary>
        static Dictionary<string, string> Lamps()
        {
            var list = Current.FindByName<ListView>("loadData");
            // Both annunciator views name their list loadData; ToDictionary throws if a status
            // appears twice.
            return ((IEnumerable<AssetDataAnnunciatorItemDetail>)list.ItemsSource).ToDictionary(l => l.AnnunciatorStatus, l => l.LedColor);
        }

        [Fact]
        public void NewEventsCanBeAcknowledgedAndShowUnderAcknowledged()
        {
            Open("Paralleling Master");
            // This unit starts with one new event and none acknowledged.
            Assert.Contains("  - New | (1)" + NL + "  - Acknowledged | (0)", Program.Touch("tap ActiveTransferSwitch Events"));
            var screen = Touch("tap New"); // past the swipe coach mark
            Assert.Contains("  - 1320 | Warning | Generator 3 not available | ", screen);
            // Acknowledge is an action on the row of the event with code 1320.
            Program.Touch("tap 1320 > GeneratorSetNotificationsView Acknowledge");
            // The empty-list text shows the list was fetched again without the acknowledged event.
            Program.Touch("wait SiteNewNotifications YouHaveNoNewNotifications"); // the list, fetched again
            // Read without polling once that empty list is shown.
            Assert.True(cloud.Cloud.Events.First(e => e.EventId == "e-1005").Acknowledged);

            // Back on the events page the counts have moved: New 0, Acknowledged 1.
            Assert.Contains("  - New | (0)" + NL + "  - Acknowledged | (1)", Program.Touch("back"));
            screen = Program.Touch("tap Acknowledged");
            Assert.StartsWith("== SwitchAcknowledgedView ==", screen);
            Assert.Contains("  - 1320 | Warning | Generator 3 not available | ", screen);
        }

        [Fact]
        public void ViewerCannotAcknowledgeEvents()
        {
            // The same path as the owner, signed in as a viewer.
            Open("Paralleling Master", "viewer@northwind.example");
            Program.Touch("tap ActiveTransferSwitch Events");
            var screen = Touch("tap New");
            Assert.Contains("  - 1320 | Warning | Generator 3 not available | ", screen);
            // The viewer sees the event but is given no Acknowledge action on it.
            Assert.DoesNotContain("Acknowledge}", screen);
        }
    }
}
