/*
 * Bindable header for a list section: name, total notifications as text, an image and a list
 * height, each notifying through ViewModelBase.Set. It also holds three NotifyTaskCompletion
 * wrappers around observable collections of site details, single-asset details and notification
 * rows. These are plain auto-properties, so assigning a new wrapper raises no PropertyChanged.
 */
using LormeBex.Helper.Common;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace LormeBex.Model
{
    public class ItemHeader : ViewModelBase
    {

        private string _name;
        public string Name {

            get
            {
                return _name;
            }
            set
            {
                Set(ref _name, value);
            }
            }

        private string _totalNotifications;
        public string TotalNotifications
        {

            get
            {
                return _totalNotifications;
            }
            set
            {
                Set(ref _totalNotifications, value);
            }
        }
        private ImageSource _image;
        public ImageSource Image
        {

            get
            {
                return _image;
            }
            set
            {
                Set(ref _image, value);
            }
        }
        /// <summary>
        /// The property name starts in lower case, so binding paths must spell it siteDetails
        /// exactly.
        /// </summary>
        public NotifyTaskCompletion<ObservableCollection<SiteDetails>> siteDetails { get; set; }

        public NotifyTaskCompletion<ObservableCollection<SingleAssetDetails>> Details { get; set; }

        private int _listViewHeight;
        public int ListViewHeight
        {
            get { return _listViewHeight; }
            set { Set(ref _listViewHeight, value); }
        }
        public NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>> ItemDetailsList { get; set; }

    }
}
