// Stand-in for Firebase (instance id, messaging), Google Play services with Google Analytics, and Calligraphy.
// The instance id issues this device's push token once and then tells the app's FirebaseInstanceIdService;
// push messages come in through DeviceScreen.Push; analytics hits are written to logcat.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;

namespace Firebase.Iid
{
    public class FirebaseInstanceId
    {
        string token;

        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        /// <summary>Issued on first use; the app's FirebaseInstanceIdService then gets OnTokenRefresh on the UI thread.</summary>
        public string Token
        {
            get
            {
                lock (this)
                {
                    if (token == null)
                    {
                        // The token is a fresh random GUID in hex, made at once on the calling
                        // thread; the real FirebaseInstanceId.Token can return null while the
                        // token is still being fetched.
                        token = Guid.NewGuid().ToString("N");
                        DeviceScreen.Post(() => Service.Start<FirebaseInstanceIdService>()?.OnTokenRefresh());
                    }
                    return token;
                }
            }
        }
    }

    public class FirebaseInstanceIdService : Service
    {
        public virtual void OnTokenRefresh() { }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }

    public class RemoteMessage
    {
        readonly Notification notification;

        public RemoteMessage(string title, string body, IDictionary<string, string> data)
        {
            notification = title == null && body == null ? null : new Notification { Title = title, Body = body };
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification() => notification;

        public class Notification
        {
            public string Title { get; internal set; }

            public string Body { get; internal set; }
        }
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
    }

    /// <summary>Play services are installed and current on the stand-in device.</summary>
    public class GoogleApiAvailability
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;

        public bool IsUserResolvableError(int errorCode) => errorCode >= 1 && errorCode <= 3;

        /// <summary>
        /// Only Success gets a name in this stub; the real GetErrorString also names the other
        /// known codes, such as SERVICE_MISSING for 1.
        /// </summary>
        public string GetErrorString(int errorCode) => errorCode == ConnectionResult.Success ? "SUCCESS" : "UNKNOWN_ERROR_CODE(" + errorCode + ")";
    }
}

namespace Android.Gms.Analytics
{
    public class GoogleAnalytics
    {
        /// <summary>
        /// Each call makes a new instance in this stub, whereas the real GetInstance returns one
        /// shared GoogleAnalytics.
        /// </summary>
        public static GoogleAnalytics GetInstance(Context context) => new GoogleAnalytics();

        public Tracker NewTracker(string trackingId) => new Tracker(trackingId);
    }

    public class Tracker
    {
        readonly string trackingId;
        string screenName;

        internal Tracker(string trackingId) => this.trackingId = trackingId;

        public void SetScreenName(string screenName) => this.screenName = screenName;

        /// <summary>Sends the hit, tagged with the tracker's id and current screen, to logcat.</summary>
        public void Send(IDictionary<string, string> hit) =>
            Android.Util.Log.Info("GAv4", trackingId + " screen=" + screenName + " " + string.Join(" ", hit.Select(p => p.Key + "=" + p.Value)));
    }

    public class HitBuilders
    {
        public class HitBuilder<T> where T : HitBuilder<T>
        {
            readonly Dictionary<string, string> hit = new Dictionary<string, string>();

            /// <summary>
            /// The hit keys in this stub are plain words ("type", "category", "action"), unlike the
            /// real builders, which use Measurement Protocol parameter names such as &amp;t and
            /// &amp;ec.
            /// </summary>
            internal HitBuilder(string type) => hit["type"] = type;

            internal T Set(string name, string value)
            {
                hit[name] = value;
                return (T)this;
            }

            public IDictionary<string, string> Build() => new Dictionary<string, string>(hit);
        }

        public class ScreenViewBuilder : HitBuilder<ScreenViewBuilder>
        {
            public ScreenViewBuilder() : base("screenview") { }
        }

        public class EventBuilder : HitBuilder<EventBuilder>
        {
            public EventBuilder() : base("event") { }

            public EventBuilder SetCategory(string category) => Set("category", category);

            public EventBuilder SetAction(string action) => Set("action", action);
        }

        public class ExceptionBuilder : HitBuilder<ExceptionBuilder>
        {
            public ExceptionBuilder() : base("exception") { }

            public ExceptionBuilder SetDescription(string description) => Set("description", description);
        }

        public class TimingBuilder : HitBuilder<TimingBuilder>
        {
            public TimingBuilder() : base("timing") { }

            public TimingBuilder SetCategory(string category) => Set("category", category);

            public TimingBuilder SetValue(long value) => Set("value", value.ToString());

            public TimingBuilder SetLabel(string label) => Set("label", label);

            public TimingBuilder SetVariable(string variable) => Set("variable", variable);
        }
    }
}

namespace Calligraphy.Xamarin
{
    /// <summary>The default font path for text views; kept, as nothing is drawn.</summary>
    public class CalligraphyConfig
    {
        CalligraphyConfig(string fontPath) => FontPath = fontPath;

        public static CalligraphyConfig Default { get; private set; }

        public string FontPath { get; }

        public static void InitDefault(CalligraphyConfig config) => Default = config;

        public class Builder
        {
            string fontPath;

            public Builder SetDefaultFontPath(string defaultFontAssetPath)
            {
                fontPath = defaultFontAssetPath;
                return this;
            }

            public CalligraphyConfig Build() => new CalligraphyConfig(fontPath);
        }
    }

    public class CalligraphyContextWrapper : ContextWrapper
    {
        CalligraphyContextWrapper(Context @base) : base(@base) { }

        public static ContextWrapper Wrap(Context @base) => new CalligraphyContextWrapper(@base);
    }
}
