/*
 * A TimePicker subclass whose Focused handler is attached but does nothing.
 */
using Xamarin.Forms;

namespace LormeBex.Helper.CustomControl
{
    public class CustomTimePicker : TimePicker
    {
        public CustomTimePicker()
        {
            Focused += (sender, ea) =>
            {
            };
        }
    }
}
