/*
 * Two empty ViewCell subclasses that add no behavior and serve as distinct cell types.
 */
using Xamarin.Forms;

namespace LormeBex.Helper.CustomControl
{
    public class CustomViewCell : ViewCell
    {
        public CustomViewCell()
        {
        }
    }

    public class CustomViewSelectionNone : ViewCell
    {
        public CustomViewSelectionNone()
        {
        }
    }

}
