/*
 * Messenger payload carrying a selected Guid, with Sender preset to "MessageString".
 */
using GalaSoft.MvvmLight.Messaging;
using System;

namespace LormeBex.Helper.CustomControl
{
    class PrefferedAccountMessage : MessageBase
    {
        public Guid selectedGuid { get; set; }
        public PrefferedAccountMessage()
        {   
            Sender="MessageString";
        }
    }
}
