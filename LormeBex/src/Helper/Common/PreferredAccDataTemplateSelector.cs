/*
 * Picks the row template for a preferred-account item: ChildAccTemplate when its ManageAccount
 * flag is false, and ManageAccTemplate otherwise.
 */
using LormeBex.Model;
using Xamarin.Forms;

namespace LormeBex.Helper.Common
{
    public class PreferredAccDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ManageAccTemplate { get; set; }
        public DataTemplate ChildAccTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The cast assumes every item is a PreferredAccModel; an item of any other type
            // throws.
            if (!((PreferredAccModel)item).ManageAccount)
            {
                return ChildAccTemplate;
            }
            return ManageAccTemplate;
        }
    }
}
