/*
 * A signed-in user moves through the site screens: the status lists, a site's entries, and its
 * assets, sensors and events. Lists render as "  - <fields> | ..." lines, and "+ <account>" lines
 * head the groups. OpenNorthPlant reaches one site through the All Sites list. DeviceSession.Touch
 * is used where a screen first opens behind a coach mark. Some checks go to the cloud's records to
 * confirm that a change actually reached the cloud.
 */
using System;
using System.Linq;
using Device;
using Xunit;

namespace LormeBex.Tests
{
    /// <summary>The sites jobs on the device: status lists, a site's entries, its assets, sensors and events.</summary>
    public sealed class SiteTests : DeviceSession
    {
        static readonly string NL = Environment.NewLine;

        /// <summary>
        /// Returns the site screen that the later tests start from.
        /// </summary>
        static string OpenNorthPlant()
        {
            SignIn("owner@northwind.example");
            Program.Touch("tap All Sites");
            return Program.Touch("tap North Plant");
        }

        [Fact]
        public void AStatusCountOpensTheSitesInThatStatus()
        {
            SignIn("owner@northwind.example");
            var screen = Program.Touch("tap FaultsPage Faults");

            Assert.StartsWith("== SiteStatusDetailsPage ==", screen);
            Assert.Contains("Updated at", screen);
            // Only faulted sites are listed, grouped under their account, so North Plant, which is
            // in warning, must be absent.
            Assert.Contains("+ Northwind Facilities" + NL + "  - Riverside Clinic | 22 River Road, Anoka MN 55303 | gensetstatus Fault", screen);
            Assert.DoesNotContain("North Plant", screen);
            Assert.StartsWith("== SingleSiteAssets ==", Program.Touch("tap Riverside Clinic"));
        }

        [Fact]
        public void AnEmptyStatusCountOpensNothing()
        {
            // A count of zero is listed but opens no page, and the dashboard stays in front.
            Assert.Contains("  - Offline | (0)", SignIn("owner@northwind.example"));
            Assert.StartsWith("== AssetStatus ==", Program.Touch("tap Offline"));
        }

        [Fact]
        public void ASiteOpensWithItsEntriesAndItsAssets()
        {
            var screen = OpenNorthPlant();
            Assert.Contains("North Plant" + NL + "1400 Industrial Blvd, Dock 3, Fridley MN 55432" + NL + "Warning", screen);
            Assert.Contains("  - SingleSiteAssets Events" + NL + "  - SingleSiteAssets Assets" + NL + "  - SingleSiteAssets Sensors", screen);

            screen = Program.Touch("tap SingleSiteAssets Assets");
            Assert.StartsWith("== SingleSiteAssetsDetail ==", screen);
            // Each asset kind renders different fields: the generator shows its model, fault and
            // run state, the switch shows its fault and source state, and the master shows only
            // its status.
            Assert.Contains("  - Main Generator | Cirrus | NoFault | Stopped" + NL + "  - Main Transfer Switch | NoFault | S1connectedallAvialbleText" + NL + "  - Paralleling Master | Warning", screen);
        }

        [Fact]
        public void TheSensorsPageShowsAnalogAndDiscreteValues()
        {
            OpenNorthPlant();
            var screen = Program.Touch("tap SingleSiteAssets Sensors");

            Assert.StartsWith("== SingleSiteAssetsSensors ==", screen);
            // Analog sensors show a value with its unit, and discrete ones show Active or
            // Inactive.
            Assert.Contains("  - RoomTemperature | 72.4 F" + NL + "  - FuelTankLevel | 81%" + NL + "  - DoorOpen | Inactive" + NL + "  - WaterDetected | Active", screen);
        }

        [Fact]
        public void AnAcknowledgedEventMovesFromNewToAcknowledged()
        {
            OpenNorthPlant();
            var screen = Program.Touch("tap SingleSiteAssets Events");
            // The counts before acknowledging are two new and two acknowledged.
            Assert.Contains("  - SiteNewNotifications New | (2)" + NL + "  - SiteAcknowledged Acknowledged | (2)", screen);
            // DeviceSession.Touch clears the swipe coach mark shown the first time the list opens.
            Touch("tap New"); // past the swipe coach mark, shown once

            // The command names the event line and then its Acknowledge action; the event leaves
            // the New list while the other new event remains.
            screen = Program.Touch("tap Generator 3 not available > GeneratorSetNotificationsView Acknowledge");
            Assert.DoesNotContain("Generator 3 not available", screen);
            Assert.Contains("Low coolant temperature", screen);
            // The cloud's record must now be marked acknowledged, proving the change was sent and
            // not only hidden on screen.
            Assert.True(cloud.Cloud.Events.Single(e => e.EventId == "e-1005").Acknowledged);

            // One event moved between the lists, so the counts go from 2 and 2 to 1 and 3.
            Assert.Contains("  - SiteNewNotifications New | (1)" + NL + "  - SiteAcknowledged Acknowledged | (3)", Program.Touch("back"));
            screen = Program.Touch("tap Acknowledged");
            Assert.StartsWith("== SiteAcknowledged ==", screen);
            Assert.Contains("  - North Plant | Warning | 1320 | Generator 3 not available |", screen);
            Assert.DoesNotContain("Test completed", screen); // older than the 30 days the lists cover
        }

        [Fact]
        public void AViewOnlyUserCannotAcknowledge()
        {
            // The view-only user takes the same path as OpenNorthPlant, but with a different
            // account.
            SignIn("viewer@northwind.example");
            Program.Touch("tap All Sites");
            Program.Touch("tap North Plant");
            Program.Touch("tap SingleSiteAssets Events");
            var screen = Touch("tap New");

            Assert.Contains("Low coolant temperature", screen);
            // The events still list, but no Acknowledge action is rendered for them.
            Assert.DoesNotContain("Acknowledge}", screen);
        }

        [Fact]
        public void TheMenuTakesAPushedPageBackToTheDashboardSegment()
        {
            OpenNorthPlant();
            Program.Touch("tap SingleSiteAssets Events");
            Program.Touch("tap Menu");
            // The menu works from a page pushed on top of the dashboard and lands on the dashboard
            // with the Site Status segment selected.
            var screen = Program.Touch("tap Menu SiteStatus");
            Assert.StartsWith("== AssetStatus ==", screen);
            Assert.Contains("segment [Site Status]: selected", screen);
            Assert.Contains("  - FaultsPage Faults | (1)", screen);

            Program.Touch("tap FaultsPage Faults");
            Program.Touch("tap Menu");
            screen = Program.Touch("tap Menu AllSites");
            Assert.Contains("segment [All Sites]: selected", screen);
            Assert.Contains("  - North Plant |", screen);
            // Only one page is left on the navigation stack, so the pushed pages were popped and
            // not merely covered.
            Assert.Single(Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack);
        }
    }
}
