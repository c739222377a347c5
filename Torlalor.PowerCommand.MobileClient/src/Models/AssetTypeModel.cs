namespace Torlalor.PowerCommand.MobileClient.Models
{
    ///<summary>
    /// Task Model Asset Type Model
    ///</summary>
    public class AssetTypeModel
    {
        public virtual AssetKind Kind { get; set; }
    }
}
