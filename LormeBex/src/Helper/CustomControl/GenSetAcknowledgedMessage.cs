/*
 * Messenger payload carrying a single NotificationItemDetail, exposed as GenSetAcknowledgedEvent.
 */
using LormeBex.Model;
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    class GenSetAcknowledgedMessage : MessageBase
    {
        public NotificationItemDetail GenSetAcknowledgedEvent { get; set; }
    }
}
