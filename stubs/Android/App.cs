// Stand-in for Mono.Android's Android.App: activities, services, the action bar, dialogs and notifications.
// Activities are created and run on the UI thread of DeviceScreen; dialogs and notifications are shown there.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Icon { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;

        public string[] Actions { get; }
    }

    public enum Result { Canceled = 0, Ok = -1 }

    public class Activity : ContextWrapper
    {
        static readonly List<Activity> running = new List<Activity>();
        View content;

        public Activity() : base(null) => ActionBar = new ActionBar(this);

        public ActionBar ActionBar { get; }

        public Intent Intent { get; set; }

        public Type Class => GetType();

        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public virtual void OnBackPressed() => Finish();

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public void Finish()
        {
            IsFinishing = true;
            lock (running)
                running.Remove(this);
        }

        public void RunOnUiThread(Action action)
        {
            if (DeviceScreen.IsUiThread)
                action();
            else
                DeviceScreen.Post(action);
        }

        /// <summary>
        /// The request code is ignored in this stub, unlike Android, which passes it back to the
        /// caller's OnActivityResult when the started activity finishes.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode) => StartActivity(intent);

        public void SetContentView(int layoutResID) => content = LayoutInflater.From(this).Inflate(layoutResID, null);

        public View FindViewById(int id) => content?.FindViewById(id);

        /// <summary>Starts the activity the intent names, as the system does: a running one is brought back
        /// when the flags ask for that, else a new one is created on the UI thread.</summary>
        internal static void Start(Intent intent)
        {
            const ActivityFlags reuse = ActivityFlags.ClearTop | ActivityFlags.SingleTop | ActivityFlags.ReorderToFront;
            lock (running)
                if ((intent.Flags & reuse) != 0 && running.Any(a => a.GetType() == intent.Component))
                    return;
            DeviceScreen.Post(() =>
            {
                var activity = (Activity)Activator.CreateInstance(intent.Component);
                activity.Intent = intent;
                activity.AttachBaseContext(Application.Context);
                lock (running)
                    running.Add(activity);
                activity.OnCreate(null);
            });
        }
    }

    public class Application : ContextWrapper
    {
        Application() : base(null) { }

        public static Context Context { get; } = new Application();
    }

    public class Service : ContextWrapper
    {
        public Service() : base(Application.Context) { }

        /// <summary>Creates the app's own service of this kind (the class that derives from it), as the system does
        /// for the service declared for an intent; null when the app has none.</summary>
        internal static T Start<T>() where T : Service
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => typeof(T).IsAssignableFrom(t) && t != typeof(T) && !t.IsAbstract);
            return type == null ? null : (T)Activator.CreateInstance(type);
        }
    }

    [Flags]
    public enum ActionBarDisplayOptions { ShowHome = 2, ShowTitle = 8, ShowCustom = 16 }

    public class ActionBar
    {
        internal ActionBar(Context context) => ThemedContext = context;

        public ActionBarDisplayOptions DisplayOptions { get; set; } = ActionBarDisplayOptions.ShowHome | ActionBarDisplayOptions.ShowTitle;

        public Context ThemedContext { get; }

        public View CustomView { get; set; }

        public string Title { get; set; }

        public void SetCustomView(View view, LayoutParams layoutParams)
        {
            CustomView = view;
            view.LayoutParameters = layoutParams;
        }

        // Nothing is drawn, so the bar's background and icon are not kept.
        public void SetBackgroundDrawable(Drawable d) { }

        public void SetIcon(int resId) { }

        public class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) => Gravity = gravity;

            public GravityFlags Gravity { get; }
        }
    }

    /// <summary>A dialog on the device screen: its title, message, custom View and buttons (positive, negative,
    /// in that order). Pressing a button (PerformClick) runs its handler and closes the dialog.</summary>
    public class AlertDialog : IDisposable
    {
        readonly List<Button> buttons = new List<Button>();

        protected AlertDialog(Context context) => Context = context;

        public Context Context { get; }

        public bool IsShowing { get; private set; }

        public bool Cancelable { get; private set; } = true;

        public void Show()
        {
            IsShowing = true;
            DeviceScreen.Show(this);
        }

        public void Dismiss()
        {
            IsShowing = false;
            DeviceScreen.Dismiss(this);
        }

        public void SetCancelable(bool flag) => Cancelable = flag;

        public event EventHandler CancelEvent;

        /// <summary>Closes the dialog as the back key does, telling its cancel listeners.</summary>
        public void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        /// <summary>
        /// This call is ignored in this stub, unlike Android, where passing true makes a touch
        /// outside the dialog cancel it.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }

        public void Dispose() { }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public View View { get; private set; }

        public IReadOnlyList<Button> Buttons => buttons;

        public void SetMessage(string message) => Message = message;

        public void SetView(View view) => View = view;

        void AddButton(string text, EventHandler<DialogClickEventArgs> handler, int which)
        {
            var button = new Button(Context) { Text = text };
            button.Click += (s, e) =>
            {
                handler?.Invoke(this, new DialogClickEventArgs(which));
                Dismiss();
            };
            buttons.Add(button);
        }

        public class Builder : IDisposable
        {
            readonly AlertDialog dialog;

            public Builder(Context context) => dialog = new AlertDialog(context);

            public Builder SetTitle(string title)
            {
                dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.Message = message;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                dialog.SetCancelable(cancelable);
                return this;
            }

            public Builder SetView(View view)
            {
                dialog.View = view;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.AddButton(text, handler, -1);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.AddButton(text, handler, -2);
                return this;
            }

            public AlertDialog Create() => dialog;

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }

            public void Dispose() { }
        }
    }

    public enum ProgressDialogStyle { Spinner = 0 }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }

        public void SetProgressStyle(ProgressDialogStyle style) { }
    }

    public enum NotificationImportance { Default = 3 }

    public enum NotificationPriority { Max = 2 }

    public class NotificationChannel
    {
        /// <summary>
        /// The importance is ignored in this stub, unlike Android, which keeps it on the channel.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }

        public string Name { get; }

        public string Description { get; set; }
    }

    public class NotificationManager
    {
        internal static readonly NotificationManager Instance = new NotificationManager();

        // Channels only group notifications in the system settings, which the device does not show.
        public void CreateNotificationChannel(NotificationChannel channel) { }

        public void CancelAll() => DeviceScreen.CancelAll();
    }

    /// <summary>A notification on the device screen; DeviceScreen.Tap opens it.</summary>
    public class Notification
    {
        public int Id { get; internal set; }

        public string Title { get; internal set; }

        public string Text { get; internal set; }

        public string BigText { get; internal set; }

        public bool AutoCancel { get; internal set; }

        public PendingIntent ContentIntent { get; internal set; }
    }

    [Flags]
    public enum PendingIntentFlags { UpdateCurrent = 134217728 }

    public class PendingIntent
    {
        readonly Context context;
        readonly Intent intent;

        PendingIntent(Context context, Intent intent)
        {
            this.context = context;
            this.intent = intent;
        }

        /// <summary>
        /// The request code and flags are ignored in this stub, unlike Android, where they identify
        /// the pending intent and UpdateCurrent updates a matching existing one with the new
        /// intent's extras.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent);

        public void Send() => context.StartActivity(intent);
    }
}
