// Stand-in for the device part of the messaging plugin (Lotz.Xam.Messaging): there is no phone
// or mail app here, so the dialer and the e-mail composer report on the device screen (the
// console) what they would open.
using System;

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

        class DeviceTasks : IPhoneCallTask, IEmailTask
        {
            public bool CanMakePhoneCall => true;
            public bool CanSendEmail => true;

            public void MakePhoneCall(string number, string name = null) => Console.WriteLine($"[opens] phone dialer: {number} {name}".TrimEnd());

            public void SendEmail(string to, string subject, string message) => Console.WriteLine($"[opens] e-mail to {to}: {subject}");
        }
    }
}
