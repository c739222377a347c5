/*
 * Plain container for a notification group: its type text, an image and the sensor input rows
 * listed under it.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using Xamarin.Forms;

namespace LormeBex.Model
{
   public class AssetNotificationItemHeader
    {
        public string NotificationsType { get; set; }
        public ImageSource Image { get; set; }
        public List<SensorInputItemDetail> SensorInputItemDetailList { get; set; }
    }
}
