/*
 * ViewCell subclass adding no behaviour; it only gives a distinct type.
 */
using Xamarin.Forms;

namespace LormeBex.Helper.CustomControl
{
    public class CardViewViewCell : ViewCell
    {
        public CardViewViewCell()
        {
        }
    }
}
