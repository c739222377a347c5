using Xamarin.Forms;

namespace LormeBex.Helper.CustomControl
{
    //New class is added for implementation of Menu list view control
    public class CustomMenuListView : ListView
    {
        /// <summary>
        /// List view type for the menu, with no behaviour of its own beyond ListView.
        /// </summary>
        public CustomMenuListView()
        {

        }
    }
}
