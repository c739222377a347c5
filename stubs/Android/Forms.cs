// Stand-in for Xamarin.Forms.Platform.Android (Forms.Init, FormsApplicationActivity, the renderer base classes)
// over the real Xamarin.Forms core: it runs the Forms app on the device's UI thread, shows Page.DisplayAlert as
// a dialog on the device screen (cancelling it answers false), as it does a focused picker's choices, and opens Device.OpenUri addresses in
// another app. Nothing is drawn: native sizes are empty and renderers build their views for no screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    /// <summary>Names the renderer of a Forms element type; Forms.Init registers them.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        static readonly object alerts = new object();

        public static bool IsInitialized { get; private set; }

        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            lock (alerts)
            {
                if (IsInitialized)
                    return;
                Device.PlatformServices = new AndroidPlatformServices();
                // The idiom is always Phone. Android's Forms.Init chooses Tablet when the screen's
                // smallest width is large enough.
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
                Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
                MessagingCenter.Subscribe<Page, AlertArguments>(alerts, Page.AlertSignalName, (page, arguments) =>
                {
                    var builder = new AlertDialog.Builder(Context).SetTitle(arguments.Title).SetMessage(arguments.Message);
                    if (arguments.Accept != null)
                        builder.SetPositiveButton(arguments.Accept, (s, e) => arguments.SetResult(true));
                    builder.SetNegativeButton(arguments.Cancel, (s, e) => arguments.SetResult(false));
                    builder.Show().CancelEvent += (s, e) => arguments.SetResult(false);
                });
                IsInitialized = true;
            }
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            /// <summary>
            /// This gives an empty dictionary. On Android, the provider fills it with the device's
            /// text styles that Device.Styles keys name.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class AndroidPlatformServices : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();

            public bool IsInvokeRequired => !DeviceScreen.IsUiThread;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// The theme is always Light. On Android, it follows the device's night mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => DeviceScreen.Post(action);

            public Ticker CreateTicker() => new UiTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(input)));

            /// <summary>Android's text sizes, in sp.</summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);

            /// <summary>
            /// This stub throws. Android's platform services give the app an isolated storage
            /// store.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("The stand-in device keeps no isolated storage.");

            public void OpenUriAction(Uri uri) => Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.OriginalString)));

            /// <summary>Runs the callback on the UI thread after each interval while it returns true.</summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => DeviceScreen.Post(() =>
                {
                    if (callback())
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else
                        timer.Dispose();
                }), null, interval, Timeout.InfiniteTimeSpan);
            }

            public void QuitApplication() => (Context as Activity)?.Finish();

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
        }

        /// <summary>Drives Forms animations from the UI thread, about 60 times a second.</summary>
        class UiTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer() => timer = new Timer(_ => DeviceScreen.Post(() => SendSignals()), null, 0, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    using global::Android.Views;

    /// <summary>The activity that hosts a Forms app. The app's pages are on the platform (so Page.DisplayAlert
    /// shows); the page on top (the main page, down through navigation pages) appears, and the one it covers
    /// disappears. The app shows no modal pages.</summary>
    public class FormsApplicationActivity : Activity
    {
        List<Page> shown = new List<Page>();

        protected void LoadApplication(Application application)
        {
            Application.Current = application;
            application.DescendantAdded += (s, e) =>
            {
                OnPlatform(e.Element);
                if (e.Element is Picker || e.Element is TimePicker || e.Element is DatePicker)
                {
                    ((VisualElement)e.Element).FocusChangeRequested -= OpenPicker;
                    ((VisualElement)e.Element).FocusChangeRequested += OpenPicker;
                }
                if (e.Element is Page)
                    DeviceScreen.Post(ShowTopPage);
            };
            application.DescendantRemoved += (s, e) =>
            {
                if (e.Element is Page)
                    DeviceScreen.Post(ShowTopPage);
            };
            // A new main page is not a descendant added, so it is followed as it is set.
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    OnPlatform(application.MainPage);
                    DeviceScreen.Post(ShowTopPage);
                }
            };
            if (application.MainPage != null)
                OnPlatform(application.MainPage);
            application.SendStart();
            ShowTopPage();
        }

        /// <summary>As the Android renderers do, focusing a picker opens its dialog: a button for each item, or a
        /// field for the time (hh:mm) or date (yyyy-mm-dd).</summary>
        static void OpenPicker(object sender, VisualElement.FocusRequestArgs e)
        {
            if (!e.Focus)
                return;
            var builder = new AlertDialog.Builder(Forms.Context);
            var field = new global::Android.Widget.EditText(Forms.Context);
            if (sender is Picker picker)
            {
                builder.SetTitle(picker.Title);
                for (var i = 0; i < picker.Items.Count; i++)
                {
                    var index = i;
                    builder.SetPositiveButton(picker.Items[i], (s, a) => picker.SelectedIndex = index);
                }
            }
            else if (sender is TimePicker time)
                builder.SetView(field).SetPositiveButton("OK", (s, a) => time.Time = TimeSpan.Parse(field.Text ?? ""));
            else if (sender is DatePicker date)
                builder.SetView(field).SetPositiveButton("OK", (s, a) => date.Date = DateTime.Parse(field.Text ?? ""));
            field.Hint = sender is TimePicker ? "hh:mm" : "yyyy-mm-dd";
            builder.SetNegativeButton("Cancel", null).Show();
            e.Result = true;
        }

        static void OnPlatform(Element element)
        {
            if (element is Page page)
                page.IsPlatformEnabled = true;
            foreach (var child in ((IElementController)element).LogicalChildren)
                OnPlatform(child);
        }

        void ShowTopPage()
        {
            var main = Application.Current?.MainPage;
            var pages = new List<Page>();
            for (var page = main; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
                pages.Add(page);
            foreach (var page in shown.Except(pages).Reverse())
                page.SendDisappearing();
            foreach (var page in pages.Except(shown))
                page.SendAppearing();
            shown = pages;
        }

        /// <summary>Back goes to the app's pages first; when they do not take it, the activity finishes.</summary>
        public override void OnBackPressed()
        {
            if (Application.Current?.MainPage?.SendBackButtonPressed() != true)
                base.OnBackPressed();
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) =>
            global::Android.Graphics.Color.Argb((int)(self.A * 255), (int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255));
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    /// <summary>Base of the renderers: SetElement hands the Forms element over and raises OnElementChanged.</summary>
    public class VisualElementRenderer<TElement> : ViewGroup where TElement : VisualElement
    {
        public VisualElementRenderer() : base(Forms.Context) { }

        public TElement Element { get; private set; }

        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TElement)element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
    }

    public class PageRenderer : VisualElementRenderer<Page>
    {
    }

    public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : Xamarin.Forms.View where TNativeView : global::Android.Views.View
    {
        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }
    }

    public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
    {
    }

    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
    }

    public class CellRenderer
    {
        public global::Android.Views.View GetCell(Cell item, global::Android.Views.View convertView, ViewGroup parent, Context context) =>
            GetCellCore(item, convertView, parent, context);

        protected virtual global::Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView, ViewGroup parent, Context context) =>
            convertView ?? new global::Android.Widget.LinearLayout(context);
    }

    public class ViewCellRenderer : CellRenderer
    {
    }
}
