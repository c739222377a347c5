/*
 * Details of one asset: identity, type, configuration flags, capabilities and the most recent
 * telemetry snapshot.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Torlalor.PowerCommand.MobileClient.Models
{
    ///<summary>
    /// Task Model Asset Detail Model
    ///</summary>
    public class AssetDetailModel 
    {
        public virtual Nullable<DateTimeOffset> LastCheckIn { get; set; }
        /// <summary>
        /// The same model the telemetry hub delivers through its onUpdate event.
        /// </summary>
        public virtual DeviceTelemetryModel LastTelemetry { get; set; }
        public virtual AssetTypeModel AssetType { get; set; }
        public virtual DeviceTypeModel DeviceType { get; set; }
        public virtual PropertyModel[] Properties { get; set; }
        public virtual bool CloudConfigurationEnabled { get; set; }
        /// <summary>
        /// A set, so a capability name listed twice is kept once.
        /// </summary>
        public virtual HashSet<string> Capabilities { get; set; }
        public virtual Guid Id { get; set; }
        /// <summary>
        /// Nullable, so an asset can exist without a linked device id.
        /// </summary>
        public virtual Nullable<Guid> DeviceId { get; set; }
        public virtual string Name { get; set; }
        public virtual string Description { get; set; }
        public virtual string Model { get; set; }
        public virtual string SerialNumber { get; set; }
        public virtual OperationalStatus Status { get; set; }
        /// <summary>
        /// Nullable, unlike Status, so the kind may be absent.
        /// </summary>
        public virtual Nullable<AssetKind> Kind { get; set; }
    }

}
