using System;

namespace Torlalor.PowerCommand.MobileClient.Models
{
    ///<summary>
    /// Task Model Account Detail Model: the managing account's contact details
    ///</summary>
    public class AccountDetailModel
    {
        public virtual Guid Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Line2 { get; set; }
        public virtual string PhoneNumber { get; set; }
        public virtual string Email { get; set; }
    }
}
