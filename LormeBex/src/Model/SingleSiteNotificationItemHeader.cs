/*
 * Accordion section for a single site. It holds a type string that notifies through
 * ViewModelBase.Set, an image, notification rows, and separate collections for analog and discrete
 * sensor readings, both made of AssetDataEngineItemDetail rows.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using Xamarin.Forms;

namespace LormeBex.Model
{
    public class SingleSiteNotificationItemHeader : ViewModelBase
    {
        private string _accordionType;
        public string AccordionType
        {
            get { return _accordionType; }
            set { Set(ref _accordionType, value); }
        }
        public ImageSource Image { get; set; }
        public ObservableCollection<NotificationItemDetail> ItemDetailsList { get; set; }
        public ObservableCollection<AssetDataEngineItemDetail> AnalogSensorDataItemDetailList { get; set; }
        public ObservableCollection<AssetDataEngineItemDetail> DiscreteSensorDataItemDetailList { get; set; }

    }
}
