/*
 * Plain row for one asset on a site: switch, status and communication text, the asset and image
 * names, and an icon name for each of those three states.
 */
namespace LormeBex.Model
{
   public class SingleSiteAsset
    {
        public string Switch { get; set; }
		public string Status { get; set; }
		public string Communication { get; set; }
		public string AssetName { get; set; }
        public string ImageAssetName { get; set; }
        public string SwitchIcon { get; set; }
        public string StatusIcon { get; set; }
        public string CommunicationIcon { get; set; }
    }
}
