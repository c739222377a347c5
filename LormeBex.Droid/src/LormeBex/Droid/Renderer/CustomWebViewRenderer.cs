/*
 * Renders CustomWebView with a native WebView that runs JavaScript and loads the page named by
 * TargetURL from the app's assets folder. MyWebviewclient intercepts every link. It passes mailto
 * links to an email app, ignores tel links and opens any other URL in an outside app, so the
 * WebView never navigates away itself.
 */
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Webkit;
using LormeBex.Helper.CustomControl;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomWebView), typeof(LormeBex.Droid.Renderer.CustomWebViewRenderer))]

namespace LormeBex.Droid.Renderer
{
    
    class CustomWebViewRenderer : WebViewRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            // The native control is created once; later element changes reuse it.
            if (Control == null)
            {
                var webView = new Android.Webkit.WebView(global::Xamarin.Forms.Forms.Context);

                webView.Settings.JavaScriptEnabled = true;
                SetNativeControl(webView);
                webView.ClearCache(true);
            }
            CustomWebView webpage = null;
            if (e.NewElement != null)
            {
                webpage = e.NewElement as CustomWebView;
                Control.SetWebViewClient(new MyWebviewclient());
                // A null or empty TargetURL leaves the view blank.
                if (webpage.TargetURL != null && webpage.TargetURL != "")
                {
                    Control.LoadUrl($"file:///android_asset/{webpage.TargetURL}");
                }
            }
        }

        public class MyWebviewclient : WebViewClient
        {
            public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, string url)
            {

                if (!url.StartsWith("tel"))
                {
                    if (url.StartsWith("mailto"))
                    {
                        // Substring(7) removes the "mailto:" prefix, so "mailto:name" gives
                        // "name"; anything after the address, such as a query, stays attached.
                        string toEmailAddr = url.Substring(7);
                        var emailIntent = new Intent(Intent.ActionSend);
                        emailIntent.PutExtra(Intent.ExtraEmail, new string[] { toEmailAddr });
                        emailIntent.PutExtra(Intent.ExtraSubject, "T&C Queries");
                        emailIntent.SetType("message/rfc822");
                        MainActivity.CurrentActivity.StartActivity(emailIntent);
                    }
                    else
                    {
                        var uri = Uri.Parse(url);
                        var intent = new Intent(Intent.ActionView, uri);
                        MainActivity.CurrentActivity.StartActivity(intent);
                    }
                }
                // Returning true on every path stops the WebView from loading any clicked URL
                // itself.
                return true;
            }
        }
    }
}
