/*
 * MvvmLight message holding one text payload; its sender is a fixed string.
 */
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    public class AssetMessage : MessageBase
    {
        public string Message { get; set; }

        public AssetMessage()
        {
            Sender = "StringMessage";
        }
    }
}
