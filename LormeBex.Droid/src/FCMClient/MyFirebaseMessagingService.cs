/*
 * Turns each incoming Firebase message into a system notification that opens MainActivity.
 * OnMessageReceived passes the message to SendNotification. SendNotification puts the
 * notification's title and body on the notification and copies every data-payload entry into the
 * launch intent as an extra. It posts on MainActivity's channel under MainActivity's fixed id, so
 * it relies on the channel MainActivity creates at startup.
 */
using Android.App;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Content;
using Firebase.Messaging;
using System;
using LormeBex.Droid;
using LormeBex;

namespace FCMClient
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        const string TAG = "MyFirebaseMsgService";
        public override void OnMessageReceived(RemoteMessage message)
        {
            // If the message has no notification payload, GetNotification returns null and reading
            // Body throws; the empty catch drops it, so nothing is shown.
            try
            {
                // Stop a second notification on pulling down the shade.
                SendNotification(message);
            }
            catch (Exception ex)
            {
            }
        }

        void SendNotification(RemoteMessage message)
        {
            string body = message.GetNotification().Body;
            string title = message.GetNotification().Title;
            var data = message.Data;

            var intent = new Intent(this, typeof(MainActivity));
            // App is already open, present the notification fragment.
            intent.PutExtra("fragment", "NotificationFragment");

            // If MainActivity is already on top, ClearTop with SingleTop reuses that instance,
            // which receives the intent through OnNewIntent.
            intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);

            foreach (var key in data.Keys)
            {
                intent.PutExtra(key, data[key]);
            }

            // The request code and UpdateCurrent are the same for every message, so the pending
            // intent is reused and its extras are replaced by the newest message's data.
            var pendingIntent = PendingIntent.GetActivity(this, MainActivity.NOTIFICATION_ID, intent, PendingIntentFlags.UpdateCurrent);

            NotificationCompat.Builder notificationBuilder = new NotificationCompat.Builder(this, MainActivity.CHANNEL_ID)
                .SetSmallIcon(Resource.Drawable.CummiXlogo)
                .SetContentTitle(title)
                .SetContentText(body)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent)
                .SetPriority((int)NotificationPriority.Max)
                .SetCategory(NotificationCompat.CategoryAlarm)
                .SetVibrate(new long[] { 100, 200, 300 })
                .SetColor(ContextCompat.GetColor(this, Resource.Color.Relaxed))
                .SetStyle(new NotificationCompat.BigTextStyle().BigText(body));
                

            var notificationManager = NotificationManagerCompat.From(this);
            // Reusing the same id makes each new message replace the previous notification instead
            // of adding another.
            notificationManager.Notify(MainActivity.NOTIFICATION_ID, notificationBuilder.Build());
        }
    }
}
