/*
 * A single event raised by a device, with its severity, code, message and acknowledgement flag.
 */
using System;
using System.CodeDom.Compiler;

namespace Torlalor.PowerCommand.MobileClient.Models
{
    ///<summary>
    /// Task Model Event Detail Model
    ///</summary>
    public class EventDetailModel 
    {
        public virtual Guid SourceId { get; set; }
        public virtual Guid DeviceId { get; set; }
        /// <summary>
        /// A string, unlike SourceId and DeviceId, which are Guids.
        /// </summary>
        public virtual string EventId { get; set; }
        public virtual DateTimeOffset Timestamp { get; set; }
        public virtual Severity Severity { get; set; }
        public virtual string Code { get; set; }
        public virtual string Message { get; set; }
        public virtual bool Acknowledged { get; set; }
    }
}
