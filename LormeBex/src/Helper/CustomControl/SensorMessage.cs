/*
 * MVVM Light message carrying a text and a navigation page value through ICustomMessage, with
 * Sender fixed to a string at construction.
 */
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    internal class SensorMessage : MessageBase, ICustomMessage
    {

        public string Message { get; set; }

        public NavigationPageEnum MessageAsEnum { get; set; }

        public SensorMessage()
        {
            // Sender is a constant string rather than the sending object.
            Sender = "StringMessage";
        }
    }
}
