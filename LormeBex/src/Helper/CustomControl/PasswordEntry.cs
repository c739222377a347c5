/*
 * An Entry subclass that adds no behavior of its own.
 */
using Xamarin.Forms;

namespace LormeBex.Helper.CustomControl
{
    public class PasswordEntry : Entry
    {
        public PasswordEntry()
        {
        }
    }
}
