/*
 * Messenger payload naming a page in PageName; Sender is not preset.
 */
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    class RemoveListMessage : MessageBase
    {
        public string PageName { get; set; }
    }
}
