using Xamarin.Forms;


namespace LormeBex.Helper.CustomControl
{
    /// <summary>
    /// List view with the common separator style
    /// </summary>
    public class CustomListView : ListView
    {
        /// <summary>
        /// Initializes a new instance ofthe CustomListView class
        /// </summary>
        public CustomListView()
        {
            // The same separator settings are repeated in CustomListViewControl; both must be
            // changed together to keep lists looking alike.
            SeparatorVisibility = SeparatorVisibility.Default;
            SeparatorColor = Color.FromHex("#6C6B6B");
        }
    }
}
