/*
 * Button subclass adding no behaviour beyond a distinct control type.
 */
using Xamarin.Forms;

namespace LormeBex.Helper.CustomControl
{
    public class CustomButton : Button
    {
        public CustomButton()
        {
        }
    }
}
