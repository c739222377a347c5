/*
 * Menu message for the privacy policy page, built by CustomScrollView with menu text and enum;
 * Sender is preset to "StringMessage".
 */
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    class PrivacyPolicyMessage : MessageBase, ICustomMessage
    {
        public string Message { get; set; }
        public NavigationPageEnum MessageAsEnum { get; set; }
        public PrivacyPolicyMessage()
        {
            Sender = "StringMessage";
        }
    }
}
