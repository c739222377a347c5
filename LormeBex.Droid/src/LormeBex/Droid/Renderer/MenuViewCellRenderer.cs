/*
 * Renders MenuViewCell through the default ViewCellRenderer. When the parent is a native ListView,
 * it also sets that list's selector from a hard-coded resource value and makes its cache color
 * hint transparent. This runs on every GetCellCore call.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(LormeBex.Helper.CustomControl.MenuViewCell), typeof(LormeBex.Droid.Renderer.MenuViewCellRenderer))]

namespace LormeBex.Droid.Renderer
{
    class MenuViewCellRenderer : ViewCellRenderer
    {
        protected override Android.Views.View GetCellCore(Cell item, Android.Views.View convertView, ViewGroup parent, Context context)
        {
            var cell = base.GetCellCore(item, convertView, parent, context);

            var listView = parent as Android.Widget.ListView;
            // For any other parent, the cell comes back unchanged.
            if (listView != null)
            {
                listView.SetSelector(2131165545);
                listView.CacheColorHint = Color.Transparent;
            }
            return cell;
        }
    }
}
