/*
 * One asset data row holding a name, a value of any type, a status and a display name. Only
 * AssetsValue notifies bindings.
 */
using GalaSoft.MvvmLight;

namespace LormeBex.Model
{
    public class AssetDataEngineItemDetail :  ViewModelBase
    {
        public AssetDataEngineItemDetail()
        { }
        /// <summary>
        /// Copies the four properties by assignment. A reference-type AssetsValue is therefore
        /// shared with the source rather than duplicated, and a null objToClone throws.
        /// </summary>
        public AssetDataEngineItemDetail(AssetDataEngineItemDetail objToClone)
        {
            this.AssetsValue = objToClone.AssetsValue;
            this.AssetsName = objToClone.AssetsName;
            this.AssetStatus = objToClone.AssetStatus;
            this.AssetDispalyName = objToClone.AssetDispalyName;
        }
        public string AssetsName { get; set; }
       
        private object _assetsValue;
        public object AssetsValue
        {
            get { return _assetsValue; }
            set { Set(ref _assetsValue, value); }
        }

        public string AssetStatus { get; set; }
        
        public string AssetDispalyName { get; set; }

    }

}
