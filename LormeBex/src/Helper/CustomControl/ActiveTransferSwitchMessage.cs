/*
 * Carries a text payload and a NavigationPageEnum value as an MvvmLight message, with its sender
 * preset to a fixed string.
 */
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    internal class ActiveTransferSwitchMessage : MessageBase, ICustomMessage
    {
        public string Message { get; set; }
        public NavigationPageEnum MessageAsEnum { get; set; }
        public ActiveTransferSwitchMessage()
        {
            Sender = "StringMessage";
        }
    }
}
