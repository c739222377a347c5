/*
 * MvvmLight message carrying a text payload and a page name, with Sender preset to a fixed string.
 */
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    internal class ContactDetailMessage : MessageBase
    {
        public string Message { get; set; }
        public string PageName { get; set; }

        public ContactDetailMessage()
        {
            Sender = "MessageString";
        }
    }
}
