/*
 * Carries text, a page name and a NavigationPageEnum value as an MvvmLight message; the
 * constructor sets Sender to a fixed string, not an object reference.
 */
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    internal class AppSettingsMessage : MessageBase, ICustomMessage
    {
        public string Message { get; set; }
        public string PageName { get; set; }
        public NavigationPageEnum MessageAsEnum { get; set; }
        public AppSettingsMessage()
        {
            Sender = "MessageString";
        }
    }
}
