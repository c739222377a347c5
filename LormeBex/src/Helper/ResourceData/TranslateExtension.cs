/*
 * Translates a XAML-supplied key into a localized string when the markup is evaluated: Text is
 * looked up in AppData's ResourceManager under the culture named by App.LanguagePreference, or
 * en-US when no preference is set.
 */
using LormeBex.Helper.ResourceData;
using System;
using System.Globalization;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeBex.Helper.ResourceData
{
    [ContentPropertyAttribute("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            CultureInfo ci = new CultureInfo("en-US");
            if (Text == null)
            {
                return null;
            }
            else if (App.LanguagePreference != null)
            {
                // A culture name the platform does not recognize makes this constructor throw.
                ci = new CultureInfo(App.LanguagePreference);
            }

            return LormeBex.Helper.ResourceData.AppData.ResourceManager.GetString(Text, ci);
        }
    }
}
