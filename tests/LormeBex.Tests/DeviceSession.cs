using System;
using System.Net;
using System.Net.Http;
using Device;
using PowerCommandApi;
using Torlalor.PowerCommand.MobileClient;

namespace LormeBex.Tests
{
    /// <summary>The app started through MainActivity on the device stand-in, with its cloud in process.</summary>
    public abstract class DeviceSession : IDisposable
    {
        protected readonly CloudServer cloud = CloudServer.Start();
        readonly IWebProxy proxy = HttpClient.DefaultProxy;

        protected DeviceSession()
        {
            // The app talks to its Local root (localhost:59229); the device's network proxy hands that on to this cloud.
            HttpClient.DefaultProxy = new WebProxy(cloud.BaseAddress);
            Program.Start(APIEnvironment.Local);
            App.ClearAuthClient(); // the user a test before left signed in
            if (Program.Settle().Contains("Dont Show Again"))
                Program.Touch("tap Dont Show Again");
        }

        public virtual void Dispose()
        {
            HttpClient.DefaultProxy = proxy;
            cloud.Dispose();
        }

        /// <summary>Touches, then closes the coach mark the app shows the first time a screen opens.</summary>
        protected static string Touch(string line)
        {
            var screen = Program.Touch(line);
            return screen.Contains("button [Got It]") ? Program.Touch("tap Got It") : screen;
        }

        /// <summary>Signs the user in from the login page and keeps the language asked at the first sign-in; returns the dashboard.</summary>
        protected static string SignIn(string email)
        {
            Program.Touch("tap LoginPage SignIn");
            Program.Touch("type " + email);
            Program.Touch("tap Sign in");
            var screen = Program.Touch("wait Updated at");
            return screen.Contains("button [OK]") ? Program.Touch("tap OK") : screen;
        }
    }
}
