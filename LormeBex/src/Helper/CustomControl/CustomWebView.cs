/*
 * A WebView subclass carrying two settable URL strings, TargetURL and ExternalURL.
 */
using Xamarin.Forms;

namespace LormeBex.Helper.CustomControl
{
    public class CustomWebView: WebView
    {
        public string TargetURL { get; set; }
        public string ExternalURL { get; set; }

        public CustomWebView()
        {
        }
    }
}
