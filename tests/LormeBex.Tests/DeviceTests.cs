/*
 * Each test starts from the login page that DeviceSession sets up, with a fresh in-process cloud.
 * The test drives the app through Program.Touch text commands and checks the screen text each
 * command returns. It also checks the app's statics and the records the cloud keeps. The app's
 * state lives in statics, which is why the assembly attribute turns off parallel runs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Preferences;
using Device;
using LormeBex.Droid;
using LormeBex.Helper.CustomControl;
using LormeBex.Views;
using Xunit;

// The app keeps its state in statics (App, DependencyService, the device screen), so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LormeBex.Tests
{
    /// <summary>The app started through MainActivity on the device stand-in and touched as the device does.</summary>
    public sealed class DeviceTests : DeviceSession
    {
        [Fact]
        public void FirstScreenIsTheLoginPage()
        {
            // Both the Forms page type and the rendered text are checked; StartsWith pins only the
            // title and the first two buttons, so lines added below them do not break the test.
            Assert.IsType<LoginPage>(Xamarin.Forms.Application.Current.MainPage);
            Assert.StartsWith("== LoginPage ==" + Environment.NewLine + "button [LoginPage SignIn]" + Environment.NewLine + "button [LoginPage EmployeeSignIn]" + Environment.NewLine, Program.Read());
        }

        /// <summary>
        /// One sign-in is followed through dashboard counts, push registration, a tapped
        /// notification and sign-off, because the push handle exists only while that user is signed
        /// in.
        /// </summary>
        [Fact]
        public async Task SignInOpensTheDashboardAndRegistersPushUntilSignOff()
        {
            var screen = SignIn("owner@northwind.example");
            // Dashboard counts render as "  - <label> | (n)"; this owner's data must give one
            // fault and one warning.
            Assert.Contains("  - FaultsPage Faults | (1)" + Environment.NewLine + "  - WarningPage Warnings | (1)", screen);
            Assert.Contains("  - North Plant | 1400 Industrial Blvd, Dock 3, Fridley MN 55432 | Warning", Program.Touch("tap All Sites"));

            var dashboard = Assert.IsType<CustomNavigationPage>(Xamarin.Forms.Application.Current.MainPage);
            Assert.IsType<AssetStatus>(dashboard.CurrentPage);
            Assert.Equal("owner@northwind.example", (await App.User.Profile.GetProfileAsync()).Email);
            var token = Firebase.Iid.FirebaseInstanceId.Instance.Token;
            // Registration lands after the dashboard shows, so the test waits up to 5000 ms; the
            // result is not asserted here, and the indexer on the next line fails the test if the
            // handle never arrived.
            SpinWait.SpinUntil(() => cloud.Cloud.PushHandles.ContainsKey(token), 5000);
            Assert.Equal("owner@northwind.example", cloud.Cloud.PushHandles[token]);

            // The push line carries a title, a body and data separated by " | "; the screen shows
            // the title in angle brackets followed by the body.
            screen = Program.Touch("push Genset fault | North Plant: Genset 1 shut down | siteId=1");
            Assert.Contains("notification <Genset fault>: North Plant: Genset 1 shut down", screen);
            // The activity is held so the test can check that tapping the notification reuses it
            // rather than starting a new one.
            var activity = MainActivity.CurrentActivity;
            Assert.DoesNotContain("Genset fault", Program.Touch("tap Genset fault"));
            Assert.Same(activity, MainActivity.CurrentActivity);

            Program.Touch("tap Menu");
            Program.Touch("tap Menu SignOff");
            Assert.StartsWith("== LoginPage ==", Program.Touch("tap SignOff"));
            // Unlike registration, removal of the handle after sign-off is asserted, again with a
            // 5000 ms wait.
            Assert.True(SpinWait.SpinUntil(() => !cloud.Cloud.PushHandles.ContainsKey(token), 5000));
        }

        [Fact]
        public void EmptyEmailLeavesTheLoginButtonsEnabled()
        {
            // As after a fresh install: no sign-in has finished on this phone yet.
            PreferenceManager.GetDefaultSharedPreferences(Application.Context).Edit().Remove("key").Commit();

            Assert.StartsWith("== Sign in", Program.Touch("tap LoginPage SignIn"));
            var screen = Program.Touch("tap Sign in");

            // An empty email brings the user straight back to the login page with both sign-in
            // buttons still listed.
            Assert.StartsWith("== LoginPage ==" + Environment.NewLine + "button [LoginPage SignIn]" + Environment.NewLine + "button [LoginPage EmployeeSignIn]" + Environment.NewLine, screen);
        }
    }
}
