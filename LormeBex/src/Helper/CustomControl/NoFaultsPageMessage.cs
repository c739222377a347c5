/*
 * Menu message carrying the tapped item's text and enum for the no-faults page; Sender is not
 * preset.
 */
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    class NoFaultsPageMessage : MessageBase, ICustomMessage
    {
        public string Message { get; set; }
        public NavigationPageEnum MessageAsEnum { get; set; }
    }
}
