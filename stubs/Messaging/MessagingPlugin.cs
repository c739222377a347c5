// Stand-in for the Lotz.Xam.Messaging plugin: the phone's dialer and mail app. A call or an e-mail is handed to
// the platform as a tel: or mailto: address (Device.OpenUri), which the Android stand-in lists as opened on the
// device screen.
using System;
using Xamarin.Forms;

namespace Lotz.Xam.Messaging
{
    public static class MessagingPlugin
    {
        public static PhoneCallTask PhoneDialer { get; } = new PhoneCallTask();

        public static EmailTask EmailMessenger { get; } = new EmailTask();
    }

    public class PhoneCallTask
    {
        /// <summary>The stand-in device has a dialer.</summary>
        public bool CanMakePhoneCall => true;

        public void MakePhoneCall(string number, string name) => Device.OpenUri(new Uri("tel:" + Uri.EscapeDataString(number)));
    }

    public class EmailTask
    {
        /// <summary>The stand-in device has a mail app.</summary>
        public bool CanSendEmail => true;

        public void SendEmail(string to, string subject, string message) =>
            Device.OpenUri(new Uri("mailto:" + to + "?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(message)));
    }
}
