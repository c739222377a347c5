/*
 * NavigationPage subclass that only forwards its root page to the base constructor.
 */
using Xamarin.Forms;

namespace LormeBex.Helper.CustomControl
{
    public class LoginNavigationPage : NavigationPage
    {
        public LoginNavigationPage(Page content) : base(content)
        {
        }
    }
}
