/*
 * MVVM Light message carrying an optional notification text; only the two-argument constructor
 * passes a sender to MessageBase, the others leave Sender unset.
 */
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    public class SignOutMessage: MessageBase
    {
        public SignOutMessage()
        {
        }

        public SignOutMessage(string notification)
        {
            Notification = notification;
        }

        public SignOutMessage(object sender, string notification) : base(sender)
        {
            Notification = notification;
        }


        public string Notification { get; set; }
    }
}
