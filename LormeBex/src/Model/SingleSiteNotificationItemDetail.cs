/*
 * Plain notification row for a single-site view: event code, date and time text, status icon and
 * text, asset name, and site, event and source ids. Unlike NotificationItemDetail, it has no
 * change notification.
 */
using System;

namespace LormeBex.Model
{
    public  class SingleSiteNotificationItemDetail
    {
        public string EventCode { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string StatusIcon { get; set; }
        public string Status { get; set; }
        public string StatusText { get; set; }
        public string AssetName { get; set; }
        public Guid SiteId { get; set; }
        public string EventId { get; set; }
        public Guid SourceId { get; set; }
    }
}
