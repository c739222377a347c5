/*
 * MVVM Light message whose sole payload is one site notification detail, set after construction.
 */
using LormeBex.Helper.Common;
using LormeBex.Model;
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    internal class SiteEventAcknowledgedMessage : MessageBase
    {
        public SingleSiteNotificationItemDetail SingleEvent { get; set; }
    }
}
