/*
 * Holds one site: its id, name, address, operational status and the id of its account. Every
 * property is virtual, so a subclass can override any of them.
 */
using System;

namespace Torlalor.PowerCommand.MobileClient.Models
{
    ///<summary>
    /// Task Model Site Detail Model
    ///</summary>
    public class SiteDetailModel
    {
        public virtual Guid Id { get; set; }
        public virtual string Name { get; set; }
        public virtual AddressInfoModel Address { get; set; }
        public virtual OperationalStatus Status { get; set; }
        public virtual Guid AccountId { get; set; }
    }
}
