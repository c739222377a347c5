/*
 * Internal class whose only property holds one NotificationItemDetail.
 */
namespace LormeBex.Model
{
    class TransferSwitchNotificationOnAppearMessage
    {
        public NotificationItemDetail TransferSwitchNotificationOnAppearChangeEvent { get; set; }
    }
}
