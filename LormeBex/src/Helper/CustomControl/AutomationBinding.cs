/*
 * Attached string property that copies a bound value into an element's AutomationId, so automation
 * IDs can be set through bindings or styles.
 */
using Xamarin.Forms;

namespace LormeBex.Helper.CustomControl
{
    public class AutomationBinding
    {
        public static readonly BindableProperty AutomationIdProperty = BindableProperty.CreateAttached("AutomationIdProperty", typeof(string), typeof(AutomationBinding), string.Empty, BindingMode.OneWay, null, OnAutomationIdChanged);

        public static string GetAutomationId(BindableObject target)
        {
            return (string)target.GetValue(AutomationIdProperty);
        }

        public static void SetAutomationId(BindableObject target, string value)
        {
            target.SetValue(AutomationIdProperty, value);
        }

        private static void OnAutomationIdChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var element = bindable as Element;
            var value = newValue == null ? "" : newValue.ToString();

            // Writes only once, because Xamarin.Forms rejects a second AutomationId assignment. An
            // ID that is already set is left alone, null or empty values are ignored, and so is
            // any target that is not an Element.
            if (element != null && element.AutomationId == null && !string.IsNullOrEmpty(value))
            {
                element.AutomationId = value;
            }
        }
    }
}
