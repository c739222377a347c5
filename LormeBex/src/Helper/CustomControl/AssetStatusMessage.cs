/*
 * Carries text, a page name and a NavigationPageEnum value between MvvmLight subscribers, with
 * Sender fixed to a string at construction.
 */
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    internal class AssetStatusMessage : MessageBase, ICustomMessage
    {
        public string Message { get; set; }
        public string PageName { get; set; }
        public NavigationPageEnum MessageAsEnum { get; set; }

        public AssetStatusMessage()
        {
            Sender = "StringMessage";
        }
    }
}
