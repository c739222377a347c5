using Android.Content;
using Android.Widget;

namespace LormeBex.Droid
{
    /// <summary>
    /// A segment of SegmentedControlRenderer's radio group, inflated from
    /// Resources/layout/SegmentedControlButton.xml.
    /// </summary>
    public class SegmentedControlButton : RadioButton
    {
        public SegmentedControlButton(Context context) : base(context) { }
    }

    /// <summary>
    /// A segment of a two-option control, inflated from Resources/layout/SegmentedControlButton2.xml.
    /// </summary>
    public class SegmentedControlButton2 : RadioButton
    {
        public SegmentedControlButton2(Context context) : base(context) { }
    }
}
