// Stand-in for the phone's screen and its main (UI) thread. This is the one place the device program reads:
// the dialogs that are open, the notifications that are shown and what the app opened in other apps
// (browser, mail, dialer). Post/Send run work on the single UI thread that Activity.RunOnUiThread,
// Handler.Post and Device.BeginInvokeOnMainThread use.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.Content;

namespace Android.App
{
    public static class DeviceScreen
    {
        static readonly List<AlertDialog> dialogs = new List<AlertDialog>();
        static readonly SortedDictionary<int, Notification> notifications = new SortedDictionary<int, Notification>();
        static readonly List<Intent> opened = new List<Intent>();
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly Thread uiThread = new Thread(Loop) { IsBackground = true, Name = "main" };

        static DeviceScreen() => uiThread.Start();

        /// <summary>Raised after a dialog opens or closes, a notification is shown or removed, or something is opened.</summary>
        public static event Action Changed;

        /// <summary>Open dialogs, oldest first; a dialog's Buttons and View are pressed with PerformClick on the UI thread.</summary>
        public static AlertDialog[] Dialogs { get { lock (dialogs) return dialogs.ToArray(); } }

        public static Notification[] Notifications { get { lock (notifications) return new List<Notification>(notifications.Values).ToArray(); } }

        /// <summary>Every Intent the app started for another app (its Action, Data, Package, Type and Extras), oldest first.</summary>
        public static Intent[] Opened { get { lock (opened) return opened.ToArray(); } }

        public static bool IsUiThread => Thread.CurrentThread == uiThread;

        public static void Post(Action action) => queue.Add(action);

        /// <summary>Runs the action on the UI thread and waits for it; its exception is thrown here.</summary>
        public static void Send(Action action)
        {
            if (IsUiThread)
            {
                action();
                return;
            }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
        }

        /// <summary>Taps a notification: an auto-cancel one goes away, and its content intent is sent.</summary>
        public static void Tap(Notification notification)
        {
            if (notification.AutoCancel)
                Change(() => notifications.Remove(notification.Id), notifications);
            notification.ContentIntent?.Send();
        }

        /// <summary>A push message from the cloud, handed to the app's FirebaseMessagingService as Firebase does.</summary>
        public static void Push(string title, string body, IDictionary<string, string> data) =>
            Service.Start<Firebase.Messaging.FirebaseMessagingService>()?.OnMessageReceived(new Firebase.Messaging.RemoteMessage(title, body, data));

        internal static void Show(AlertDialog dialog) => Change(() => { if (!dialogs.Contains(dialog)) dialogs.Add(dialog); }, dialogs);

        internal static void Dismiss(AlertDialog dialog) => Change(() => dialogs.Remove(dialog), dialogs);

        internal static void Notify(int id, Notification notification) => Change(() => notifications[notification.Id = id] = notification, notifications);

        internal static void CancelAll() => Change(notifications.Clear, notifications);

        internal static void Open(Intent intent) => Change(() => opened.Add(intent), opened);

        static void Change(Action change, object gate)
        {
            lock (gate)
                change();
            Changed?.Invoke();
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // On a phone this ends the app; here it is written out and the UI thread goes on.
                    Console.Error.WriteLine("FATAL EXCEPTION: main " + e);
                }
            }
        }

        class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => DeviceScreen.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => DeviceScreen.Send(() => d(state));
        }
    }
}
