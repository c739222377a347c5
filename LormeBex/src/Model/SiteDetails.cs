/*
 * Describes one site for lists and maps: name, coordinates, address text and structured address,
 * status as text, enum and colour, new and acknowledged counts, and the owning account. Only the
 * two icon properties raise PropertyChanged through ViewModelBase.Set, and the rest are plain
 * auto-properties.
 */
using Torlalor.PowerCommand.MobileClient.Models;
using GalaSoft.MvvmLight;
using System;
using Xamarin.Forms;

namespace LormeBex.Model
{
    public class SiteDetails : ViewModelBase
    {
        private ImageSource _notificationIcon;
        public ImageSource NotificationIcon
        {
            get { return _notificationIcon; }
            set { Set(ref _notificationIcon, value); }
        }

        private ImageSource _statusIcon;
        public ImageSource StatusIcon
        {
            get { return _statusIcon; }
            set { Set(ref _statusIcon, value); }
        }
        public string AutomationId{ get; set; }
        public string SiteName { get; set; }
        /// <summary>
        /// Latitude and Longitude are nullable, so a site without coordinates holds null rather
        /// than zero. Being virtual, they can be overridden in a subclass.
        /// </summary>
        public virtual decimal? Latitude { get; set; }
        public virtual decimal? Longitude { get; set; }
        public string Address { get; set; }
        public string SiteStatus { get; set; }
        public OperationalStatus Status { get; set; }
        public Color SiteStatusColor { get; set; }

        public AddressInfoModel SiteAddress { get; set; }
        public string newNotificationCount { get; set; }
        public string AcknowledgedCount { get; set; }
        public Guid SiteId { get; set; }
        public Guid AccountId { get; set; }
        public string AccountName { get; set; }
    }
}
