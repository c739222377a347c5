/*
 * Menu message carrying the tapped item's text and its NavigationPageEnum; Sender is not preset.
 */
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    class FaultsPageMessage : MessageBase, ICustomMessage
    {
        public string Message { get; set; }
        public NavigationPageEnum MessageAsEnum { get; set; }
    }
}
