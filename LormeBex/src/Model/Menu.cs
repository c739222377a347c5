/*
 * Internal menu entry with its text and an ImageSource. The class implements no change
 * notification, so a binding would not see later edits.
 */
using Xamarin.Forms;

namespace LormeBex.Model
{
    class Menu
    {
        private string _menuText;
        public string MenuText
        {
            get { return _menuText; }
            set { _menuText = value; }
        }

        private ImageSource _imageName;
        public ImageSource ImageName
        {
            get { return _imageName; }
            set { _imageName = value; }
        }
    }
}
