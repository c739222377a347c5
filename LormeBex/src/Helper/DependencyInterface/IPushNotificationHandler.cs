/*
 * Push contract holding a notification id and registration token, with register and unregister
 * calls taking optional callbacks.
 */
using System;

namespace LormeBex.Helper.DependencyInterface
{
    public interface IPushNotificationHandler
    {
        int NotificationId { get; set; }
        string RegistrationToken { get; set; }
        void RegisterNotification(Action<object> callback = null);
        void UnRegisterNotification(Action<object> callback = null);
    }
}
