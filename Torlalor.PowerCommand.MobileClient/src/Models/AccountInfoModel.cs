using System;

namespace Torlalor.PowerCommand.MobileClient.Models
{
    ///<summary>
    /// Task Model Account Info Model
    ///</summary>
    public class AccountInfoModel
    {
        public virtual Guid Id { get; set; }
        public virtual string Name { get; set; }
        /// <summary>
        /// A null value means the account has no managing account.
        /// </summary>
        public virtual Nullable<Guid> ManagingAccountId { get; set; }
    }
}
