using System.CodeDom.Compiler;

namespace Torlalor.PowerCommand.MobileClient.Models
{
    ///<summary>
    /// Task Model Sensor Detail Model
    ///</summary>
    public class SensorDetailModel 
    {
        public virtual string Name { get; set; }
        public virtual string FriendlyName { get; set; }
        public virtual string Unit { get; set; }
        /// <summary>
        /// Gets the value of the sensor
        /// </summary>
        /// <remarks>
        /// The type of the value of this sensor must be of the type defined in the unit fields.
        /// </remarks>
        public virtual object Value { get; set; }
    }
}
