/*
 * MVVM Light message carrying a text, a page name and a navigation page value; the constructor
 * sets Sender to a fixed string rather than an object.
 */
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    public class SingleSiteMessage : MessageBase, ICustomMessage
    {

        public string Message { get; set; }

        public string PageName { get; set; }

        public NavigationPageEnum MessageAsEnum { get; set; }

        public SingleSiteMessage()
        {
            Sender = "StringMessage";
        }
    }
}
