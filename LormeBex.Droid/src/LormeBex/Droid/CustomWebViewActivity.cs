/*
 * Shows a portrait screen whose WebView opens the logout URL from Constants and keeps every
 * followed link inside that same view.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net.Http;
using Android.OS;
using Android.Webkit;
using LormeBex;
using LormeBex.Helper.Common;

namespace LormeBex.Droid
{
    [Activity(Icon = "@drawable/AppIcon", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CustomWebViewActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.customwebview);
            WebView webView = (WebView)FindViewById(Resource.Id.customWebView); 
            webView.SetWebViewClient(new MyWebviewclient());
            webView.LoadUrl(Constants.COLALogoutURL);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }

        public class MyChromeClinet : WebChromeClient
        {
            public MyChromeClinet()
            {

            }
        }

        public class MyWebviewclient : WebViewClient
        {
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                // Loading the URL here and returning true keeps navigation inside this WebView
                // rather than handing links to another app.
                view.LoadUrl(url);
                return true;
            }

            public override void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
            {
                // Cancelling stops the load of any page with a certificate error, and the user
                // gets no prompt.
                handler.Cancel();
            }
        }
    }
}
