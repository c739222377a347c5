namespace Torlalor.PowerCommand.MobileClient.Models
{
    ///<summary>
    /// Task Model Device Type Model
    ///</summary>
    public class DeviceTypeModel
    {
        public virtual string Name { get; set; }
    }
}
