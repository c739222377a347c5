// Stand-in for the Android support libraries (v4 app/content, Custom Tabs). Notifications go to the device
// screen. The Custom Tabs browser of the stand-in device opens the address (listed by the device screen as
// opened) and reports the page started and finished.
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;

namespace Android.Support.V4.App
{
    public static class NotificationCompat
    {
        public const string CategoryAlarm = "alarm";

        public class Style
        {
        }

        public class BigTextStyle : Style
        {
            internal string Text { get; private set; }

            public BigTextStyle BigText(string cs)
            {
                Text = cs;
                return this;
            }
        }

        /// <summary>Keeps what the device screen shows (title, text, big text) and what a tap does; the icon,
        /// colour, priority, category and vibration are not shown.</summary>
        public class Builder
        {
            readonly Notification notification = new Notification();

            public Builder(Context context, string channelId) { }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                notification.AutoCancel = autoCancel;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Builder SetStyle(Style style)
            {
                notification.BigText = (style as BigTextStyle)?.Text;
                return this;
            }

            public Builder SetSmallIcon(int icon) => this;

            public Builder SetPriority(int pri) => this;

            public Builder SetCategory(string category) => this;

            public Builder SetVibrate(long[] pattern) => this;

            public Builder SetColor(int argb) => this;

            public Notification Build() => notification;
        }
    }

    public class NotificationManagerCompat
    {
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        /// <summary>Shows the notification; one with the same id is replaced.</summary>
        public void Notify(int id, Notification notification) => DeviceScreen.Notify(id, notification);
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        /// <summary>
        /// The context is ignored in this stub; the colour is read from the app's values/colors.xml
        /// by the resource's name, not resolved through the context as Android does.
        /// </summary>
        public static int GetColor(Context context, int id) => AppResources.Color(id);
    }
}

namespace Android.Support.CustomTabs
{
    public delegate void CustomTabsServiceConnectedDelegate(ComponentName name, CustomTabsClient client);

    public class CustomTabsCallback
    {
        public virtual void OnNavigationEvent(int navigationEvent, Bundle extras) { }
    }

    public class CustomTabsSession
    {
        internal CustomTabsSession(CustomTabsCallback callback) => Callback = callback;

        internal CustomTabsCallback Callback { get; }
    }

    public class CustomTabsClient
    {
        public CustomTabsSession NewSession(CustomTabsCallback callback) => new CustomTabsSession(callback);
    }

    public class CustomTabsIntent
    {
        CustomTabsIntent(CustomTabsSession session) => Session = session;

        internal CustomTabsSession Session { get; }

        public Intent Intent { get; } = new Intent(Intent.ActionView);

        public class Builder
        {
            readonly CustomTabsSession session;

            public Builder(CustomTabsSession session) => this.session = session;

            /// <summary>
            /// The toolbar colour, title and animation settings are dropped in this stub; only the
            /// session reaches the built intent.
            /// </summary>
            public Builder SetToolbarColor(int color) => this;

            public Builder SetShowTitle(bool showTitle) => this;

            public Builder SetStartAnimations(Context context, int enterResId, int exitResId) => this;

            public Builder SetExitAnimations(Context context, int enterResId, int exitResId) => this;

            public CustomTabsIntent Build() => new CustomTabsIntent(session);
        }
    }

    public class CustomTabsActivityManager
    {
        const int NavigationStarted = 1, NavigationFinished = 2;
        readonly Activity activity;

        public CustomTabsActivityManager(Activity activity) => this.activity = activity;

        public event CustomTabsServiceConnectedDelegate CustomTabsServiceConnected;

        public CustomTabsClient Client { get; private set; }

        /// <summary>The stand-in device's browser supports Custom Tabs: binding succeeds and the connection is
        /// reported on the UI thread.</summary>
        public bool BindService(string packageName = null)
        {
            Client = new CustomTabsClient();
            DeviceScreen.Post(() => CustomTabsServiceConnected?.Invoke(new ComponentName(), Client));
            return true;
        }

        public void LaunchUrl(string url, CustomTabsIntent customTabsIntent = null)
        {
            var intent = (customTabsIntent?.Intent ?? new Intent(Intent.ActionView)).SetData(Android.Net.Uri.Parse(url));
            activity.StartActivity(intent);
            var callback = customTabsIntent?.Session.Callback;
            // Both events are posted right after the launch, with null extras and no page load
            // between them, unlike Android, which reports them as the page loads; a launch without
            // a CustomTabsIntent gets no events at all.
            DeviceScreen.Post(() => callback?.OnNavigationEvent(NavigationStarted, null));
            DeviceScreen.Post(() => callback?.OnNavigationEvent(NavigationFinished, null));
        }
    }
}
