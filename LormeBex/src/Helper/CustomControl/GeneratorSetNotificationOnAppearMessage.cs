/*
 * Plain class, not a MessageBase, wrapping one NotificationItemDetail for an on-appear change.
 */
using LormeBex.Model;
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    class GeneratorSetNotificationOnAppearMessage
    {
        public NotificationItemDetail GeneratorSetNotificationOnAppearChangeEvent { get; set; }
    }
}
