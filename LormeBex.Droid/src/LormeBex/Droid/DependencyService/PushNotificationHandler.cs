/*
 * Registers and unregisters the device for push notifications through the app's site service.
 * Registration runs on a background task: it takes a token from IAuthenticator, filters the sites,
 * and registers the token only when at least one site remains. The token is kept in
 * _RegistrationToken and reused by UnRegisterNotification, so unregistering relies on a
 * registration having stored it first. GetInstance lazily creates one shared instance and also
 * publishes it to App.PushNotifiHandler, and errors are sent to analytics rather than rethrown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using LormeBex.Helper.Common;
using LormeBex.Helper.DependencyInterface;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(LormeBex.Droid.DependencyService.PushNotificationHandler))]

namespace LormeBex.Droid.DependencyService
{
    [Service(Exported = false)]
    public class PushNotificationHandler : IPushNotificationHandler
    {
        public const string LOG_TAG = "PushNotificationHandler";
        Action<bool> CallBack;
        int _NotificationId;
        string _RegistrationToken;
        public int NotificationId
        {
            get
            {
                return _NotificationId;
            }

            set
            {
                _NotificationId = value;
            }
        }

        public string RegistrationToken
        {
            get
            {
                return _RegistrationToken;
            }

            set
            {
                _RegistrationToken = value;
            }
        }
        public string ClientId = App.GCMClientID;
        /// <summary>
        /// Holds the shared instance, which is created on the first GetInstance call.
        /// </summary>
        static IPushNotificationHandler myPushHandler = null;
        public PushNotificationHandler() { }
        public static IPushNotificationHandler GetInstance()
        {
            if (myPushHandler == null)
            {
                myPushHandler = new PushNotificationHandler();
                // The same instance is placed on App so other code can reach it without calling
                // GetInstance.
                App.PushNotifiHandler = myPushHandler;
            }
            return myPushHandler;
        }
        /// <summary>
        /// Starts the registration process for push notifications.
        /// </summary>
        public void RegisterNotification(System.Action<Object> callback)
        {
            Android.Util.Log.Info(LOG_TAG, "Request for Register Notification");
            // The work runs off the calling thread, so this method returns before registration
            // finishes.
            Task.Run(async () =>
            {
                try
                {
                    // The token is stored before the server call, so it is kept even if
                    // registration later throws.
                    _RegistrationToken = Xamarin.Forms.DependencyService.Get<IAuthenticator>().GetNotificationToken();
                    var siteIds = await PushNotificationHelper.FilterSites();
                    // Registration is skipped when FilterSites returns null or an empty array, but
                    // success is still logged in that case.
                    if (siteIds != null && siteIds.Length > 0)
                    {
                        bool register = await App.User.Sites.RegisterPushAsync(Torlalor.PowerCommand.MobileClient.Models.MobileAppKind.Android, _RegistrationToken);
                    }
                    Android.Util.Log.Info(LOG_TAG, "Register Notification Success");
                }
                catch (Exception ex)
                {
                    // Exceptions inside the task are only reported to analytics, and the caller
                    // never sees them.
                    App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
                }
            });

        }
        /// <summary>
        /// Unregisters this device from receiving push notifications.
        /// </summary>
        public async void UnRegisterNotification(System.Action<Object> callback)
        {
            // Because the method is async void, this catch is the only place its failures are
            // handled.
            try
            {

                Android.Util.Log.Info(LOG_TAG, "Request for Unregister Notification");
                // All of the app's shown notifications are cleared before the server call, so they
                // are gone even if unregistering fails.
                var nMgr = (NotificationManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.NotificationService);
                nMgr.CancelAll();
                bool unRegister = await App.User.Sites.UnregisterPushAsync(_RegistrationToken);
                Android.Util.Log.Info(LOG_TAG, "Unregister Notification Success");
                // The callback runs only on success; a failure is logged and reported without
                // calling it.
                if (callback != null)
                {
                    callback("Unegister Success");
                }

            }
            catch (Exception e)
            {
                Android.Util.Log.Error(LOG_TAG, e.Message);
                App.DataAnalyticsServiceHandle.SendErrors(e, DateTime.Now);
            }
        }

    }
}
