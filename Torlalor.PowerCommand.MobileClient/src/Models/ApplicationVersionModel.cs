/*
 * Status of the cloud service as reported by the application status endpoint. Client.ServiceInfo
 * fills only Online, as false, when that call fails.
 */
using System;
using System.CodeDom.Compiler;

namespace Torlalor.PowerCommand.MobileClient.Models
{
    ///<summary>
    /// Task Model Application Version Model
    ///</summary>
    public class ApplicationVersionModel 
    {
        public virtual bool Online { get; set; }
        public virtual Nullable<DateTimeOffset> Date { get; set; }
        public virtual string Version { get; set; }
    }
}
