/*
 * One telemetry snapshot of a device: its status and a timestamped list of properties. It arrives
 * through the hub's onUpdate event and is kept as AssetDetailModel.LastTelemetry.
 */
using System;
using System.CodeDom.Compiler;

namespace Torlalor.PowerCommand.MobileClient.Models 
{
    ///<summary>
    /// Task Model Device Telemetry Model
    ///</summary>
    public class DeviceTelemetryModel   
    {
        public virtual Guid SourceId { get; set; }

        public virtual Guid DeviceId { get; set; }

        public virtual OperationalStatus Status { get; set; }

        public virtual DateTimeOffset Timestamp { get; set; }

        /// <summary>
        /// Name and value pairs whose values are untyped objects, as in PropertyModel.
        /// </summary>
        public virtual PropertyModel[] Properties { get; set; }
    }
}
