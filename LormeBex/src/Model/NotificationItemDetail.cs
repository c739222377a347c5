/*
 * One notification row: asset kind, event code, date and time as text, status icon and text, and
 * the ids of its source, site, event and device. Only AssetName notifies through
 * ViewModelBase.Set, and every other property is a plain auto-property.
 */
using System;
using GalaSoft.MvvmLight;

namespace LormeBex.Model
{
    public class NotificationItemDetail : ViewModelBase
    {
        public string AssetKind { get; set; }
        public string AutomationId { get; set; }
        public string EventCode { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string StatusIcon { get; set; }
        public string Status { get; set; }
        public string StatusText { get; set; }
        private string _assetName;
        public string AssetName
        {
            get { return _assetName; }
            set { Set(ref _assetName, value); }
        }
        public Guid SourceId { get; set; }
        public Guid SiteId { get; set; }
        public string EventId { get; set; }
        public Guid deviceId { get; set; }
    }
}
