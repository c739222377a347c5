/*
 * Two payload types. One is a messenger message with text and page name and Sender preset to
 * "StringMessage". The other is a plain class, not a MessageBase, wrapping one
 * NotificationItemDetail.
 */
using LormeBex.Model;
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    class GeneratorSetAcknowledgedPageMessage : MessageBase
    {
        public string Message { get; set; }
        public string PageName { get; set; }


        public GeneratorSetAcknowledgedPageMessage()
        {
            Sender = "StringMessage";
        }
    }
    class GeneratorSetAcknowledgeMessage
    {
        public NotificationItemDetail GeneratorSetAcknowledgedMessageChangeEvent { get; set; }
    }
}
