/*
 * Names a sensor input element and holds the list of its input rows.
 */
using System.Collections.Generic;

using Xamarin.Forms;

namespace LormeBex.Model
{
    public class SensorInputItemHeader
    {
        public string SensorInputElement { get; set; }
        public List<SensorInputItemDetail> SensorInputItemDetailList { get; set; }
    }
}
