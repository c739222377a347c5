// Stand-in for Mono.Android's Android.Content, Android.OS, Android.Util, Android.Preferences, Android.Runtime and
// Android.Text: contexts and intents, shared preferences (kept in memory for the app's run), the UI-thread Handler,
// the build facts of the stand-in device and logcat; Java.IO.File for the app's files folder.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content.Res;
using Android.Net;
using Android.OS;
using Android.Views;

namespace Android.Content
{
    public class Context
    {
        public const string NotificationService = "notification";
        public const string ConnectivityService = "connectivity";
        public const string LayoutInflaterService = "layout_inflater";

        static readonly Lazy<Java.IO.File> filesDir = new Lazy<Java.IO.File>(() => new Java.IO.File(Directory.CreateDirectory(Path.Combine(
            Environment.GetEnvironmentVariable("ANDROID_DATA") ?? Directory.CreateTempSubdirectory("android-data-").FullName, "files")).FullName));

        public AssetManager Assets { get; } = new AssetManager();

        /// <summary>The app's own files folder: under ANDROID_DATA when that is set (kept from run to run), else a
        /// new folder for this run, as after a fresh install.</summary>
        public Java.IO.File FilesDir => filesDir.Value;

        public object GetSystemService(string name)
        {
            switch (name)
            {
                case NotificationService: return NotificationManager.Instance;
                case ConnectivityService: return ConnectivityManager.Instance;
                case LayoutInflaterService: return LayoutInflater.From(this);
                default: return null;
            }
        }

        /// <summary>An intent naming an activity of the app starts it; any other is opened by another app,
        /// which the device screen lists.</summary>
        public void StartActivity(Intent intent)
        {
            // An intent with no Component is always recorded as opened in another app, whereas
            // Android throws ActivityNotFoundException when no installed app handles it.
            if (intent.Component != null)
                Activity.Start(intent);
            else
                DeviceScreen.Open(intent);
        }
    }

    public class ContextWrapper : Context
    {
        /// <summary>
        /// Unlike Android's ContextWrapper, members are not forwarded to the base context; they
        /// come from Context itself.
        /// </summary>
        public ContextWrapper(Context @base) => BaseContext = @base;

        public Context BaseContext { get; private set; }

        protected virtual void AttachBaseContext(Context @base) => BaseContext = @base;
    }

    public class ComponentName
    {
    }

    [Flags]
    public enum ActivityFlags { NoHistory = 1073741824, SingleTop = 536870912, ClearTop = 67108864, ReorderToFront = 131072 }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";

        public Intent(string action) => Action = action;

        public Intent(string action, Android.Net.Uri uri) : this(action) => Data = uri;

        /// <summary>
        /// The packageContext argument is ignored, and Component holds the activity's Type. On
        /// Android, the context supplies the component's package and the component is a
        /// ComponentName.
        /// </summary>
        public Intent(Context packageContext, Type type) => Component = type;

        public string Action { get; }

        public Android.Net.Uri Data { get; private set; }

        /// <summary>The activity class the intent starts; null for an intent another app handles.</summary>
        public Type Component { get; }

        public string Package { get; private set; }

        public string Type { get; private set; }

        public ActivityFlags Flags { get; private set; }

        /// <summary>
        /// Extras is never null here. Android's Intent.Extras gives null until an extra is put.
        /// </summary>
        public Bundle Extras { get; } = new Bundle();

        public Intent PutExtra(string name, string value)
        {
            Extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string[] value)
        {
            // The array is joined into one comma-separated string. Android keeps it as a string
            // array under the name.
            Extras[name] = string.Join(", ", value);
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public override string ToString() => string.Join(" ", Action, Data, Package, Type, string.Join(", ", Extras)).Trim();
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) => Which = which;

        public int Which { get; }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);

        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor Remove(string key);

        bool Commit();

        void Apply();
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path) => AbsolutePath = path;

        public string AbsolutePath { get; }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Portrait = 1 }
}

namespace Android.Content.Res
{
    public class AssetManager
    {
    }
}

namespace Android.Preferences
{
    using Android.Content;

    public static class PreferenceManager
    {
        static readonly SharedPreferences defaults = new SharedPreferences();

        /// <summary>
        /// The context argument is ignored, so every caller shares one in-memory set. Android keeps
        /// a file per package.
        /// </summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => defaults;

        class SharedPreferences : ISharedPreferences
        {
            readonly Dictionary<string, string> values = new Dictionary<string, string>();

            public string GetString(string key, string defValue)
            {
                lock (values)
                    return values.TryGetValue(key, out var value) ? value : defValue;
            }

            public ISharedPreferencesEditor Edit() => new Editor(this);

            /// <summary>Keeps its changes until Commit or Apply writes them; a null value removes the key.</summary>
            class Editor : ISharedPreferencesEditor
            {
                readonly SharedPreferences preferences;
                readonly Dictionary<string, string> changes = new Dictionary<string, string>();

                public Editor(SharedPreferences preferences) => this.preferences = preferences;

                public ISharedPreferencesEditor PutString(string key, string value)
                {
                    changes[key] = value;
                    return this;
                }

                public ISharedPreferencesEditor Remove(string key) => PutString(key, null);

                public bool Commit()
                {
                    lock (preferences.values)
                        foreach (var change in changes)
                            if (change.Value == null)
                                preferences.values.Remove(change.Key);
                            else
                                preferences.values[change.Key] = change.Value;
                    changes.Clear();
                    return true;
                }

                public void Apply() => Commit();
            }
        }
    }
}

namespace Android.OS
{
    public class Bundle : Dictionary<string, string>
    {
    }

    public enum BuildVersionCodes { O = 26 }

    /// <summary>The stand-in device runs Android 8.0; its serial is this machine's name.</summary>
    public static class Build
    {
        public static string Serial => Environment.MachineName;

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.O;
        }
    }

    /// <summary>Posts work to the UI thread.</summary>
    public class Handler
    {
        /// <summary>
        /// This always runs the action on the UI thread. Android's parameterless Handler is bound
        /// to the looper of the thread that created it.
        /// </summary>
        public bool Post(Action action)
        {
            DeviceScreen.Post(action);
            return true;
        }
    }
}

namespace Android.Util
{
    public enum ComplexUnitType { Sp = 2 }

    /// <summary>logcat: lines go to the trace listeners, as "D/Tag: message".</summary>
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        public static int Info(string tag, string msg) => Write("I", tag, msg);

        public static int Error(string tag, string msg) => Write("E", tag, msg);

        static int Write(string priority, string tag, string msg)
        {
            System.Diagnostics.Trace.WriteLine(priority + "/" + tag + ": " + msg);
            // This returns the message length. Android's Log returns the number of bytes written,
            // which includes the priority and tag.
            return msg.Length;
        }
    }
}

namespace Android.Runtime
{
    /// <summary>Names the app's generated Resource class (written by the build from aapt's R.txt).</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) => FullName = fullName;

        public string FullName { get; }

        public bool IsApplication { get; set; }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes { ClassNumber = 2 }
}

namespace Android.Text.Method
{
    public interface ITransformationMethod
    {
    }

    public class PasswordTransformationMethod : ITransformationMethod
    {
        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
    }
}

namespace Android
{
    /// <summary>The framework's own resource ids (android.R) the app names.</summary>
    public static class Resource
    {
        public static class Id
        {
            public const int Home = 0x0102002c;
        }
    }
}
