using System;
using System.Collections.ObjectModel;
using LormeBex.Helper.Common;
using LormeBex.Model;

namespace LormeBex.ViewModel
{
    /// <summary>
    /// The analog sensors of one site. Its loading code, refresh command, list and error banner are
    /// those of <see cref="SingleSiteAssetsViewModel"/>, which logs them as "AnalogSensorsViewModel".
    /// </summary>
    public class AnalogSensorsViewModel : SingleSiteAssetsViewModel
    {
        public AnalogSensorsViewModel(Guid siteId) : base(new SiteDetails { SiteId = siteId })
        {
            // The load starts as soon as the model is built, as in DiscreteSensorsViewModel.
            SensorDataItemDetailList = new NotifyTaskCompletion<ObservableCollection<SensorDetail>>(LoadSensorData());
        }
    }
}
