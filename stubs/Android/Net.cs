// Stand-in for Mono.Android's Android.Net and Android.Webkit. Connectivity is answered from this machine's
// network interfaces; a WebView keeps the address it was asked to load (nothing is drawn).
using System.Linq;
using System.Net.NetworkInformation;
using Android.Content;
using Android.Views;

namespace Android.Net
{
    public class Uri
    {
        readonly string uriString;

        Uri(string uriString) => this.uriString = uriString;

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => uriString;
    }

    public enum ConnectivityType { Mobile = 0, Wifi = 1, Ethernet = 9 }

    public class NetworkInfo
    {
        internal NetworkInfo(ConnectivityType type) => Type = type;

        public bool IsConnected => true;

        public ConnectivityType Type { get; }
    }

    public class ConnectivityManager
    {
        internal static readonly ConnectivityManager Instance = new ConnectivityManager();

        /// <summary>The first interface of this machine that is up (loopback aside), or null when none is.</summary>
        public NetworkInfo ActiveNetworkInfo
        {
            get
            {
                var up = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
                    n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
                return up == null ? null
                    : new NetworkInfo(up.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ? ConnectivityType.Wifi : ConnectivityType.Ethernet);
            }
        }
    }
}

namespace Android.Net.Http
{
    public class SslError
    {
    }
}

namespace Android.Webkit
{
    public class WebView : View
    {
        public WebView(Context context) : base(context) { }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; private set; }

        public WebViewClient WebViewClient { get; private set; }

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;

        public void LoadUrl(string url) => Url = url;

        // The stand-in keeps no cache.
        public void ClearCache(bool includeDiskFiles) { }
    }

    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebViewClient
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;

        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error) => handler.Cancel();
    }

    public class WebChromeClient
    {
    }

    public class SslErrorHandler
    {
        public void Cancel() { }
    }

    public class CookieManager
    {
        public static CookieManager Instance { get; } = new CookieManager();

        // No web page in the stand-in sets cookies, so there are none to remove.
        public void RemoveAllCookie() { }
    }
}
