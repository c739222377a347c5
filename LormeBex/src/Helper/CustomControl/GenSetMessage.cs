/*
 * Menu message that CustomScrollView sends for generator-set and exercise-scheduler pages. It
 * carries text, enum and page name, with Sender preset to "StringMessage".
 */
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    public class GenSetMessage : MessageBase, ICustomMessage
    {
        public string Message { get; set; }
        public string PageName { get; set; }

        public NavigationPageEnum MessageAsEnum { get; set; }
        public GenSetMessage()
        {
            Sender = "StringMessage";
        }
    }
}
