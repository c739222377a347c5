/*
 * Bindable header for a section: display name, a tag, notification counts and an image, each
 * raising PropertyChanged through ViewModelBase.Set. The notification count has two forms.
 * TaskHeaderNotificationCount holds a NotifyTaskCompletion of a string, and
 * NoTaskHeaderNotificationCount holds a plain string.
 */
using Xamarin.Forms;

using LormeBex.Helper.Common;
using GalaSoft.MvvmLight;

namespace LormeBex.Model
{
   public class HeaderTemplate : ViewModelBase
    {
        private string _headerName;
        public string HeaderName
        {
            get { return _headerName; }
            set { Set(ref _headerName, value); }
        }

        private string _headerTag;
        public string HeaderTag
        {
            get { return _headerTag; }
            set { Set(ref _headerTag, value); }
        }

       
        private NotifyTaskCompletion<string> _taskheaderNotificationCount;
        public NotifyTaskCompletion<string> TaskHeaderNotificationCount
        {
            get { return _taskheaderNotificationCount; }
            set { Set(ref _taskheaderNotificationCount, value); }
        }

        private string _notaskheaderNotificationCount;
        public string NoTaskHeaderNotificationCount
        {
            get { return _notaskheaderNotificationCount; }
            set { Set(ref _notaskheaderNotificationCount, value); }
        }

        private string _noOfNewNotification;
        public string NoOfNewNotificationCount
        {
            get { return _noOfNewNotification; }
            set { Set(ref _noOfNewNotification, value); }
        }

        private ImageSource _headerImage;
        public ImageSource HeaderImage
        {
            get { return _headerImage; }
            set { Set(ref _headerImage, value); }
        }
    }
}
