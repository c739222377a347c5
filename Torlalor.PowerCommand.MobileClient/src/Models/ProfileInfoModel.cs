/*
 * A user's profile: email, accounts with an optional selected one, notification preferences,
 * language, unit choice and system permissions.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Torlalor.PowerCommand.MobileClient.Models
{
    ///<summary>
    /// Task Model Profile Info Model
    ///</summary>
    public class ProfileInfoModel   
    {
        public virtual string Email { get; set; }
        public virtual IEnumerable<AccountInfoModel> Accounts { get; set; }
        public virtual Nullable<Guid> SelectedAccount { get; set; }
        /// <summary>
        /// Notification type, paired with NotificationSeverity below.
        /// </summary>
        public virtual NotificationSubscriptionType NotificationTypes { get; set; }
        public virtual Severity NotificationSeverity { get; set; }
        public virtual LanguagePreferenceType Language { get; set; }
        /// <summary>
        /// Nullable, so an unset preference is distinct from false.
        /// </summary>
        public virtual Nullable<bool> UseMetric { get; set; }
        public virtual SystemPermission[] SystemPermissions { get; set; }
    }
}
