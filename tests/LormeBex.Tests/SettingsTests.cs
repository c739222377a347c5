/*
 * The owner is signed in and a menu entry is opened through SignInAndOpen. The resulting screens
 * are checked by their text, by the type of Top, and by the owner's profile as the cloud holds it,
 * read through Owner. Settings changes pass through confirmation dialogs, and the tests cover both
 * the confirmed and the cancelled path. Some state outlives the per-test cloud: open dialogs,
 * signed-in users, the stored language and the default culture. Dispose clears these before
 * base.Dispose restores the proxy and stops the cloud.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Device;
using LormeBex.Helper.CustomControl;
using LormeBex.Views;
using Microsoft.Identity.Client;
using PowerCommandApi;
using Torlalor.PowerCommand.MobileClient;
using Torlalor.PowerCommand.MobileClient.Models;
using Xunit;

namespace LormeBex.Tests
{
    /// <summary>The menu's Settings and Contact pages and Sign Off, touched on the device as the user does.</summary>
    public sealed class SettingsTests : DeviceSession
    {
        /// <summary>
        /// The account the owner must still have selected after a cancelled account change.
        /// </summary>
        static readonly Guid Northwind = new Guid("c0000000-0000-0000-0000-000000000001");
        /// <summary>
        /// Captured when the test object is constructed, before any language change, so Dispose can
        /// put the default culture back.
        /// </summary>
        readonly CultureInfo culture = CultureInfo.DefaultThreadCurrentCulture;

        public override void Dispose()
        {
            // The phone keeps its dialogs, signed-in users and language; the next test starts without them, in English.
            foreach (var dialog in DeviceScreen.Dialogs)
                DeviceScreen.Send(dialog.Dismiss);
            // A fresh client made with the same arguments reaches the users the app signed in, the
            // same thing the sign-off test relies on, so each one is removed here.
            var signIn = new PublicClientApplication("client", "authority");
            foreach (var user in signIn.Users)
                signIn.Remove(user);
            // The first preference row is the one the app reads its language from, so resetting it
            // to "en" keeps the next sign-in in English.
            var prefs = App.UserPreferencesDatabase.Get().First();
            prefs.LanguagePreference = "en";
            App.UserPreferencesDatabase.Update(prefs);
            CultureInfo.DefaultThreadCurrentCulture = culture;
            base.Dispose();
        }

        /// <summary>
        /// The owner is looked up again on every read, so SpinUntil loops see the profile updates
        /// the app sends to the cloud.
        /// </summary>
        ProfileInfoModel Owner => cloud.Cloud.Users.First(u => u.Profile.Email == "owner@northwind.example").Profile;

        /// <summary>Signs the owner in and opens a menu entry from the dashboard.</summary>
        static string SignInAndOpen(string entry)
        {
            Program.Touch("tap LoginPage SignIn");
            Program.Touch("type owner@northwind.example");
            Program.Touch("tap Sign in");
            // The OK dialog appears only while the language question is still unanswered, so the
            // tap is made only when the screen shows that button.
            if (Program.Touch("wait Updated at").Contains("button [OK]"))
                Program.Touch("tap OK"); // the language, asked at the first sign-in
            Program.Touch("tap Menu");
            return Program.Touch("tap " + entry);
        }

        /// <summary>
        /// The cast holds only once the dashboard, a NavigationPage, is MainPage; on the login page
        /// it throws.
        /// </summary>
        static Xamarin.Forms.Page Top => ((Xamarin.Forms.NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage;

        [Fact]
        public void SettingsFromTheMenuShowsTheAccountAndOpensTheWebPortal()
        {
            var screen = SignInAndOpen("Menu Settings");

            Assert.IsType<AppSettings>(Top);
            // The joined lines must appear in exactly this order and next to each other, so a
            // reordered or extra row in Settings fails the test.
            Assert.Contains(string.Join(Environment.NewLine, "owner@northwind.example", "<Preferred Account>", "button [Northwind Facilities]",
                "AppSettings UOM", "button [UnitOfMeasure Imperial]", "Language Setting", "button [English]", "<AppSettings T C>",
                "<AppSettings TorlalorPrivacyPolicy>", "<https://portal.cloudservice.example>"), screen);
            // An external link does not change the page; the returned screen ends with an "opened
            // <url>" line recording the launch.
            Assert.EndsWith("opened https://portal.cloudservice.example", Program.Touch("tap https://portal.cloudservice.example"));
        }

        [Fact]
        public async Task SignOffFromAPushedPageEndsOnTheLoginPageWithoutTheUser()
        {
            SignInAndOpen("Menu Settings");
            // The signed-in user is captured before sign-off so the test can still name that user
            // once the app has forgotten it.
            var user = App.AuthenticationClient.Users.Single(u => u.Identifier == App.currentLoginUserId);

            Program.Touch("tap Menu");
            Assert.Contains("dialog SignOff Confirmation", Program.Touch("tap Menu SignOff"));
            var screen = Program.Touch("tap SignOff");

            Assert.StartsWith("== LoginPage ==", screen);
            Assert.IsType<LoginPage>(Xamarin.Forms.Application.Current.MainPage);
            // A silent token request for the captured user must fail after sign-off, which shows
            // the user was removed from sign-in and not only sent back to the login page.
            await Assert.ThrowsAsync<MsalServiceException>(() =>
                new PublicClientApplication("client", "authority").AcquireTokenSilentAsync(new[] { "scope" }, user, null, false));
        }

        [Fact]
        public void AnotherLanguageIsKeptSentToTheProfileAndReloadsTheDashboard()
        {
            SignInAndOpen("Menu Settings");
            // Kept to show that confirming a language builds a new main page instead of reusing
            // this one.
            var dashboard = Xamarin.Forms.Application.Current.MainPage;
            Program.Touch("tap English");

            Assert.Contains("dialog Language Confirmation", Program.Touch("tap Español"));
            var screen = Program.Touch("tap OK");

            Assert.StartsWith("== AssetStatus ==", screen);
            Assert.NotSame(dashboard, Xamarin.Forms.Application.Current.MainPage);
            // The choice is checked both in the local preference store and, after waiting up to
            // 5000 ms, in the cloud profile.
            Assert.Equal("es", App.UserPreferencesDatabase.Get().First().LanguagePreference);
            Assert.True(SpinWait.SpinUntil(() => Owner.Language == LanguagePreferenceType.Spanish, 5000));
        }

        [Fact]
        public void CancelledLanguageChangeKeepsTheLanguageAndAsksAgain()
        {
            SignInAndOpen("Menu Settings");
            Program.Touch("tap English");
            Program.Touch("tap Español");

            // Cancel leaves the user on the language list with English still in force.
            Assert.StartsWith("== LanguageSettings ==", Program.Touch("tap Cancel"));
            Assert.Equal("en", App.LanguagePreference);
            // SelectedIndex is static; it goes back to 0 (English), so tapping Español again
            // counts as a change and asks again.
            Assert.Equal(0, LanguageSettings.SelectedIndex);
            Assert.Equal(LanguagePreferenceType.English, Owner.Language);
            Assert.Contains("dialog Language Confirmation", Program.Touch("tap Español"));
        }

        [Fact]
        public void AnotherPreferredAccountReloadsTheDashboardForIt()
        {
            SignInAndOpen("Menu Settings");
            // Tapping the current account opens the list of the owner's accounts, shown in this
            // order.
            Assert.Contains("  - Northwind Facilities" + Environment.NewLine + "  - Maple Street Home", Program.Touch("tap Northwind Facilities"));

            Assert.Contains("dialog Confirmation", Program.Touch("tap Maple Street Home"));
            Assert.Contains("button [Maple Street Home]", Program.Touch("tap OK"));

            Assert.Equal(new Guid("c0000000-0000-0000-0000-000000000002"), Owner.SelectedAccount);
            // Going back to the dashboard shows the newly chosen account's name and address, so
            // the dashboard was reloaded for that account.
            Assert.Contains("Maple Street Home" + Environment.NewLine + "8 Maple Street, Blaine MN 55434", Program.Touch("back"));
        }

        [Fact]
        public void CancelledAccountChangeKeepsTheAccountAndAsksAgain()
        {
            SignInAndOpen("Menu Settings");
            Program.Touch("tap Northwind Facilities");
            Program.Touch("tap Maple Street Home");

            // Cancel stays on the account list, the cloud keeps Northwind selected, and the next
            // tap asks again.
            Assert.StartsWith("== PreferredAccount ==", Program.Touch("tap Cancel"));
            Assert.Equal(Northwind, Owner.SelectedAccount);
            Assert.Contains("dialog Confirmation", Program.Touch("tap Maple Street Home"));
        }

        [Fact]
        public void UnitsSwitchBetweenImperialAndMetricInTheProfile()
        {
            SignInAndOpen("Menu Settings");
            Assert.StartsWith("== UnitOfMeasure ==", Program.Touch("tap UnitOfMeasure Imperial"));

            Program.Touch("tap Metric");
            // Each tap sends the unit to the cloud without a dialog, so the test waits up to 5000
            // ms for UseMetric to flip each way.
            Assert.True(SpinWait.SpinUntil(() => Owner.UseMetric == true, 5000));
            Program.Touch("tap Imperial");
            Assert.True(SpinWait.SpinUntil(() => Owner.UseMetric == false, 5000));
            // Imperial was the last choice, so Settings shows it again on return.
            Assert.Contains("button [UnitOfMeasure Imperial]", Program.Touch("back"));
        }

        [Fact]
        public void LicenceAndPrivacyShowTheCloudsText()
        {
            SignInAndOpen("Menu Settings");

            // The terms and privacy pages show text served by the cloud; going back in between
            // returns to Settings for the second tap.
            Assert.Contains("web Terms and Conditions Use of this service is subject to these terms.", Program.Touch("tap AppSettings T C"));
            Program.Touch("back");
            Assert.Contains("web Privacy Policy Thank you for using this service.", Program.Touch("tap AppSettings TorlalorPrivacyPolicy"));
        }

        [Fact]
        public void ContactShowsTheManagingAccountAndCallsOrEmailsThroughTheDevice()
        {
            var screen = SignInAndOpen("Menu ContactTorlalor");

            Assert.IsType<TorlalorContactDetail>(Top);
            // The contact block comes from the account that manages the owner, ending with its
            // phone and email entries in this order.
            Assert.Contains("Suite 200" + Environment.NewLine + "<TorlalorContactDetail Phone>" + Environment.NewLine + "<+1 555 0100>"
                + Environment.NewLine + "<TorlalorContactDetail Email>" + Environment.NewLine + "<service@lakeside.example>", screen);
            Program.Touch("tap +1 555 0100");
            // The number is escaped in the tel link: "+1 555 0100" becomes "%2B1%20555%200100",
            // where "+" becomes %2B and each space becomes %20.
            Assert.EndsWith("opened tel:%2B1%20555%200100", Program.Touch("tap Call"));
            // Contains with the trailing "?" accepts any query the mail link carries after the
            // address.
            Assert.Contains("opened mailto:service@lakeside.example?", Program.Touch("tap service@lakeside.example"));
        }
    }
}
