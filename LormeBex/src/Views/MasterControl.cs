/*
 * A Page that only stores the asset details and asset type given to its constructor; it sets no
 * content and reads neither field.
 */
using LormeBex.Helper.Enum;
using LormeBex.Model;
using Xamarin.Forms;

namespace LormeBex.Views
{
    internal class MasterControl : Page
    {
        private AssetType masterControl;
        private SingleAssetDetails singleAsset;

        public MasterControl(SingleAssetDetails singleAsset,AssetType masterControl)
        {
            this.singleAsset = singleAsset;
            this.masterControl = masterControl;
        }
    }
}
