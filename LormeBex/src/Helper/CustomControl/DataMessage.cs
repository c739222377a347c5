/*
 * Messenger payload holding one string, with Sender preset to "StringMessage".
 */
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    public class DataMessage : MessageBase
    {
        public string Message { get; set; }


        public DataMessage()
        {
            Sender = "StringMessage";
        }
    }
}
