/*
 * Messenger payload whose constructor requires the segment type string it carries.
 */
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    public class SegmentChangeMessage : MessageBase
    {
        public SegmentChangeMessage(string segmentType)
        {
            this.SegmentType = segmentType;
        }

        public string SegmentType { get; set; }
    }
}
