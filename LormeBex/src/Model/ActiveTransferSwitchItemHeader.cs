/*
 * Groups the data for one transfer switch accordion section: a section type, an image, and
 * separate lists for load, each source, source status, annunciators and notifications. Only
 * AccordionType raises PropertyChanged, through ViewModelBase.Set. The image and list properties
 * are plain auto-properties, so replacing one does not notify bindings. ItemDetailsList, being an
 * ObservableCollection, reports item changes itself.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using Xamarin.Forms;

namespace LormeBex.Model
{
    public class ActiveTransferSwitchItemHeader : ViewModelBase
    { 
        private string _accordionType;
        public string AccordionType
        {
            get { return _accordionType; }
            set { Set(ref _accordionType, value); }
        }
        public ImageSource Image { get; set; }
        public ObservableCollection<NotificationItemDetail> ItemDetailsList { get; set; }
        public List<DataAlternatorItemDetail> TransferSwitchLoadDataItemDetailList { get; set; }
        public List<DataAlternatorItemDetail> TransferSwitchSource1ItemDetailList { get; set; }
        public List<DataAlternatorItemDetail> TransferSwitchSource2ItemDetailList { get; set; }
        public List<AssetDataEngineItemDetail> TransferSwitchSourceStatusItemDetailList { get; set; }
        public List<AssetDataAnnunciatorItemDetail> TransferSwitchSourceAnnunciatorItemDetailList { get; set; }
        public List<NotificationItemDetail> TransferSwitchNotificationsList { get; set; }
    }
}
