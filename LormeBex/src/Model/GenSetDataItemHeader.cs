/*
 * Groups the data for one generator set accordion section: engine, annunciator and alternator rows
 * plus notifications. AccordionType notifies through ViewModelBase.Set, while the other properties
 * are plain auto-properties. The ObservableCollection lists report added and removed items
 * themselves, but the alternator List does not.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using Xamarin.Forms;

namespace LormeBex.Model
{
  public class GenSetDataItemHeader : ViewModelBase
    { 
        private string _accordionType;
        public string AccordionType
        {
            get { return _accordionType; }
            set { Set(ref _accordionType, value); }
        }
        public ImageSource Image { get; set; }
        public ObservableCollection<NotificationItemDetail> ItemDetailsList { get; set; }
        public ObservableCollection<AssetDataEngineItemDetail> GenSetDataEngineItemDetailList{ get; set; }
        public ObservableCollection<AssetDataAnnunciatorItemDetail> GenSetDataAnnunciatorItemDetailList { get; set; }
        public List<DataAlternatorItemDetail> GenSetDataAlternatorItemDetailList { get; set; }
        public ObservableCollection<NotificationItemDetail> GenSetNotificationsList { get; set; }
    }
}
