// Stand-in for the Lotz.Xam.Messaging plugin: the phone's dialer and mail app. A call or an e-mail is handed to
// the platform as a tel: or mailto: address (Device.OpenUri), which the Android stand-in lists as opened on the
// device screen (Android.App.DeviceScreen.Opened).
using System;
using Xamarin.Forms;

namespace Lotz.Xam.Messaging
{
    public interface IPhoneCallTask
    {
        bool CanMakePhoneCall { get; }
        void MakePhoneCall(string number, string name = null);
    }

    public interface IEmailTask
    {
        bool CanSendEmail { get; }
        void SendEmail(string to, string subject, string message);
    }

    public static class MessagingPlugin
    {
        public static IPhoneCallTask PhoneDialer { get; } = new DeviceTasks();
        public static IEmailTask EmailMessenger { get; } = new DeviceTasks();

        /// <summary>The stand-in device has a dialer and a mail app.</summary>
        class DeviceTasks : IPhoneCallTask, IEmailTask
        {
            public bool CanMakePhoneCall => true;
            public bool CanSendEmail => true;

            public void MakePhoneCall(string number, string name = null) => Device.OpenUri(new Uri("tel:" + Uri.EscapeDataString(number)));

            public void SendEmail(string to, string subject, string message) =>
                Device.OpenUri(new Uri("mailto:" + to + "?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(message)));
        }
    }
}
