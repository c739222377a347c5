/*
 * An Entry subclass that adds no behavior of its own.
 */
using Xamarin.Forms;

namespace LormeBex.Helper.CustomControl
{
    public class LoginEntry : Entry
    {
        public LoginEntry()
        {
        }
    }
}
