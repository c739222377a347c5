using Xamarin.Forms;

namespace LormeBex.Helper.CustomControl
{
    /// <summary>
    /// List view with the same separator settings as CustomListView.
    /// </summary>
    public class CustomListViewControl:ListView
    {
        /// <summary>
        /// Initializes a new instance ofthe CustomListViewControl class
        /// </summary>
        public CustomListViewControl()
        {
            SeparatorVisibility = SeparatorVisibility.Default;
            SeparatorColor = Color.FromHex("#6C6B6B");
        }
    }
}
