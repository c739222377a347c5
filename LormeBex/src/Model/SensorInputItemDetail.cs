/*
 * Pair of strings naming a sensor input and its value.
 */
using Xamarin.Forms;


using LormeBex.Helper.Common;
using GalaSoft.MvvmLight;

namespace LormeBex.Model
{
    public class SensorInputItemDetail
    {
        public string SensorInput { get; set; }
      
        public string SensorInputValue { get; set; }
    }
   
}
