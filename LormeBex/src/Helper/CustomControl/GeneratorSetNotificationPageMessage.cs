/*
 * Messenger payload with text and page name and Sender preset to "StringMessage"; it does not
 * implement ICustomMessage.
 */
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    class GeneratorSetNotificationPageMessage : MessageBase
    {
        public string Message { get; set; }
        public string PageName { get; set; }
        public GeneratorSetNotificationPageMessage()
        {
            Sender = "StringMessage";
        }
    }
}
