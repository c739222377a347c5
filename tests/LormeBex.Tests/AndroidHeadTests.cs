/*
 * Initialises Xamarin.Forms with a MainActivity, then checks three things: that DependencyService
 * hands out the Android head's implementations, that a saved user type can be read back, and that
 * the confirm dialog runs only the action of the button pressed.
 */
using System.Linq;
using Android.App;
using LormeBex.CustomControl;
using LormeBex.Droid;
using LormeBex.Helper.DependencyInterface;
using LormeBex.Helper.Enum;
using Xamarin.Forms;
using Xunit;

namespace LormeBex.Tests
{
    /// <summary>The Android head's platform services, as the shared app reaches them after Forms.Init.</summary>
    public class AndroidHeadTests
    {
        /// <summary>
        /// xUnit builds a new instance for each Fact, so Forms.Init runs again before every test.
        /// </summary>
        public AndroidHeadTests() => Forms.Init(new MainActivity(), null);

        [Fact]
        public void DependencyServiceReturnsTheAndroidImplementations()
        {
            Assert.Equal("LormeBex.Droid.DependencyService.Network", DependencyService.Get<INetwork>().GetType().FullName);
            Assert.Equal("LormeBex.Droid.DependencyService.Authenticator", DependencyService.Get<IAuthenticator>().GetType().FullName);
            Assert.Equal("LormeBex.Droid.DependencyService.TouchDialogService", DependencyService.Get<IDialogService>().GetType().FullName);
        }

        [Fact]
        public void SavedUserTypeIsReadBackFromSharedPreferences()
        {
            var authenticator = DependencyService.Get<IAuthenticator>();
            authenticator.SaveUserType(AuthType.COLA);
            Assert.Equal(AuthType.COLA, authenticator.GetSavedUserType());
        }

        [Fact]
        public void ConfirmDialogAnsweredOkRunsTheOkActionOnly()
        {
            bool ok = false, cancelled = false;
            DeviceScreen.Send(() => DependencyService.Get<IDialogService>().ShowConfirmDialog("Send the command?", "Start", "OK", "Cancel", () => ok = true, () => cancelled = true));
            var dialog = DeviceScreen.Dialogs.Single(d => d.Message == "Send the command?");
            // The test expects the negative button first: Cancel, then OK.
            Assert.Equal(new[] { "Cancel", "OK" }, dialog.Buttons.Select(b => b.Text));
            // While the dialog is open App.homescreenReg must be true, and pressing OK must reset
            // it to false.
            Assert.True(App.homescreenReg);

            DeviceScreen.Send(() => dialog.Buttons.Single(b => b.Text == "OK").PerformClick());

            Assert.True(ok);
            Assert.False(cancelled);
            Assert.False(App.homescreenReg);
            Assert.DoesNotContain(dialog, DeviceScreen.Dialogs);
        }
    }
}
