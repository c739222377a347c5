/*
 * MVVM Light message carrying a text plus a navigation page value through ICustomMessage; its
 * constructor leaves Sender unset.
 */
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    internal class SelectMenuPageMessage : MessageBase, ICustomMessage
    {

        public string Message { get; set; }

        public NavigationPageEnum MessageAsEnum { get; set; }

        public SelectMenuPageMessage()
        {
        }
    }
}
