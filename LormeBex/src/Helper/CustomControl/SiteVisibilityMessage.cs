using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    /// <summary>
    /// Asks the dashboard to show the segment named here.
    /// </summary>
    public class SiteVisibilityMessage : MessageBase
    {
        public string SegmentName { get; set; }
    }
}
