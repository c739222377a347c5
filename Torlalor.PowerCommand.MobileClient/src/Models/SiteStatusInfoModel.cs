using System.Collections.Generic;
using System.CodeDom.Compiler;

namespace Torlalor.PowerCommand.MobileClient.Models
{
    ///<summary>
    /// Task Model Site Status Info Model
    ///</summary>
    public class SiteStatusInfoModel   
    {
        public virtual OperationalStatus Status { get; set; }
        public virtual List<SiteDetailModel> Sites { get; set; }
    }

}
