/*
 * Hosts the Xamarin.Forms app on Android and customises how it looks. MainActivity sets up the
 * default font, analytics, Forms, a Play Services check and the push-notification channel, then
 * loads App. It also passes sign-in activity results to a continuation helper and handles the
 * toolbar Home button for some pages. The assembly attributes register three renderers. One forces
 * a font on labels, one rebuilds the action bar for every ContentPage, and one draws
 * SegmentedControl as a native RadioGroup that stays in sync both ways.
 */
using Android.App;
using Android.Content.PM;
using Microsoft.Identity.Client;
using Microsoft.Experimental.IdentityModel.Clients.ActiveDirectory;
using Android.OS;
using System;
using Android.Content;
using Android.Util;
using Firebase.Iid;
using Android.Gms.Common;
using LormeBex.Droid.Services;
using LormeBex.Helper.Common;
using Android.Runtime;
using Android.Views;
using System.Linq;
using System.Collections.Generic;
using LormeBex.Views;
using LormeBex.Helper.CustomControl;
using GalaSoft.MvvmLight.Messaging;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Android.Gms.Analytics;
using Calligraphy.Xamarin;
using Orientation = Android.Widget.Orientation;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Label), typeof(LormeBex.Droid.CustomFontStyleLabel))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.ContentPage), typeof(LormeBex.Droid.CustomNavigationPageRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(SegmentedControl), typeof(LormeBex.Droid.SegmentedControlRenderer))]

namespace LormeBex.Droid
{
    /// <summary>
    /// Exported lets components outside the app start this activity; it is also the activity that
    /// push notifications launch.
    /// </summary>
    [Activity(Icon = "@drawable/AppIcon", ScreenOrientation = ScreenOrientation.Portrait, Exported = true)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {
        /// <summary>
        /// Null until OnCreate gets past the analytics step.
        /// </summary>
        public Tracker mTracker;
        /// <summary>
        /// Must match the id MyFirebaseMessagingService builds notifications with; on API 26+ a
        /// notification on a channel that was never created is not shown.
        /// </summary>
        internal static readonly string CHANNEL_ID = "lormebex_channel";
        /// <summary>
        /// Used both as the notification id and as the PendingIntent request code.
        /// </summary>
        internal static readonly int NOTIFICATION_ID = 120;
        static readonly string TAG = "MainActivity";
        /// <summary>
        /// Set in OnCreate, so it holds the most recently created instance for code that needs an
        /// Activity, such as navigation after a notification tap.
        /// </summary>
        public static MainActivity CurrentActivity { get; private set; }
        /// <summary>
        /// Page types whose toolbar Home button OnOptionsItemSelected turns into a back press. The
        /// match uses exact types, so subclasses of these pages are not included.
        /// </summary>
        private List<Type> pullToRefreshPageList;

        public MainActivity()
        {
            // Filled in the constructor so the list exists before any menu event can arrive.
            pullToRefreshPageList = new List<Type>
            {
                typeof(PreferredAccount),
                typeof(ActiveTransferSwitch),
                typeof(ActiveTransferSwitchData),
                typeof(ActiveTransferSwitchNameplate),
                typeof(GenSetDataViews),
                typeof(GenSetNamePlate),
                typeof(GenSets)
            };
        }

        /// <summary>
        /// The steps run in order: font configuration, analytics, Forms.Init (which LoadApplication
        /// needs), Play Services, notification channel, then the app. An exception at any step
        /// skips the rest and is only reported to analytics.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);

                // Setting custom expressway font for Android.
                string fontName = FontHandler.GetCustomFontName(FontWeight.Regular, FontPlatform.Android);
                // This global configuration is what the CalligraphyContextWrapper, attached in
                // AttachBaseContext, applies to views as they are inflated.
                CalligraphyConfig.InitDefault(new CalligraphyConfig.Builder().SetDefaultFontPath(fontName).Build());

                // Android activity is mapped for Navigation while handling notification click
                CurrentActivity = this;

                App.SetEnvironment(App.TargetEnv);
                var dataAnalytics = new DataAnalyticsService();
                mTracker = dataAnalytics.DefaultTracker;

                Xamarin.Forms.Forms.Init(this, bundle);
               
                // The result is ignored. On an unsupported device the check calls Finish, but
                // Finish does not return early, so the remaining steps still run.
                IsPlayServicesAvailable();
                // Runs before LoadApplication so the channel exists before any push notification
                // is posted.
                CreateNotificationChannel();

                // Refreshed tokens reach the app through MyFirebaseIIDService.OnTokenRefresh; this
                // only logs the current value.
                Log.Debug(TAG, "InstanceID token: " + FirebaseInstanceId.Instance.Token);

                LoadApplication(new App());
            }
            catch (Exception e)
            {
                // Errors are timestamped with local time.
                App.DataAnalyticsServiceHandle.SendErrors(e, DateTime.Now);
            }
        }

        /// <summary>
        /// Returns true only when Play Services reports Success. For a user-resolvable error it
        /// logs the message and keeps the activity open. For any other code it finishes the
        /// activity. An exception also gives false.
        /// </summary>
        public bool IsPlayServicesAvailable()
        {
            try
            {
                Log.Debug(TAG, "Checking if Google Play Services is available...");
                int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
                if (resultCode != ConnectionResult.Success)
                {
                    if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    {
                        Log.Debug(TAG, GoogleApiAvailability.Instance.GetErrorString(resultCode));
                    }
                    else
                    {
                        Log.Debug(TAG, "This device is not supported");
                        Finish();
                    }
                    return false;
                }
                else
                {
                    Log.Debug(TAG, "Google Play Services is available.");
                    return true;
                }
            }
            catch (Exception)
            {

                return false;
            }
        }

        /// <summary>
        /// Creates the channel only on API 26 or higher, because earlier versions have no channels.
        /// Any failure is swallowed, and notifications may then not appear on newer devices.
        /// </summary>
        void CreateNotificationChannel()
        {
            try
            {
                Log.Debug(TAG, "Creating notification channel if running API 26+");
                if ((int)Build.VERSION.SdkInt < 26)
                {
                    Log.Debug(TAG, "Device does not support notification channel, no need to create");
                    return;
                }
                // On API 26+ this Default importance controls how notifications are shown, not the
                // Max priority set by the builder.
                var channel = new NotificationChannel(CHANNEL_ID,
                                                  "FCM Notifications", // User visible name
                                                  NotificationImportance.Default)
                { Description = "Firebase Cloud Messages appear in this channel" };

                var notificationManager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
                // Creating a channel whose id already exists does not add a second one, so calling
                // this on every launch is harmless.
                notificationManager.CreateNotificationChannel(channel);

                Log.Debug(TAG, "Notification channel created!");
            }
            catch (Exception)
            {

            }
        }

        protected override void AttachBaseContext(Context @base)
        {
            // Wrapping the base context lets Calligraphy put the default font into every view
            // inflated by this activity; this runs before OnCreate.
            base.AttachBaseContext(CalligraphyContextWrapper.Wrap(@base));
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                // App.IsAutoTestMode chooses which sign-in library's continuation helper receives
                // the result. The chosen helper completes a sign-in flow that was started in
                // another activity.
                if (App.IsAutoTestMode)
                {
                    AuthenticationAgentContinuationHelper.SetAuthenticationAgentContinuationEventArgs(requestCode, resultCode, data);
                }
                else
                {
                    AuthenticationContinuationHelper.SetAuthenticationContinuationEventArgs(requestCode, resultCode, data);
                }
            }
            catch (Exception ex)
            {
                // A failure here is only reported; the result is not passed on again.
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
            }
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }

        /// <summary>
        /// Only the toolbar Home item on a listed page is intercepted. It performs a back press and
        /// returns false, so the base handler is skipped. Every other item goes to the base.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {

                // The top page of the Forms navigation stack is expected to be a ContentPage.
                var page = (Xamarin.Forms.ContentPage) Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
                if (pullToRefreshPageList.Contains(page.GetType()))
                {
                    base.OnBackPressed();

                    return false;
                }
            }

            return base.OnOptionsItemSelected(item);
        }
    }

    /// <summary>
    /// Sets every label's FontFamily to the regular-weight Android font, overriding whatever shared
    /// code set.
    /// </summary>
    public class CustomFontStyleLabel : LabelRenderer
    {
        public CustomFontStyleLabel() : base() { }

        /// <summary>
        /// Raises the element changed event.
        /// </summary>
        /// <param name="e">E.</param>
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Label> e)
        {
            // NewElement is null when the renderer is detached from its label; only an attached
            // label gets its font replaced.
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                Xamarin.Forms.Label label = e.NewElement;
                label.FontFamily = FontHandler.GetCustomFontName(FontWeight.Regular, FontPlatform.Android);
            }
        }
    }

    /// <summary>
    /// Registered for every ContentPage, so each page's renderer rebuilds the action bar. It builds
    /// a two-line bold title and a thin white divider in a horizontal layout, and sets the bar to
    /// one fixed colour.
    /// </summary>
    public class CustomNavigationPageRenderer : PageRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Page> e)
        {
            base.OnElementChanged(e);
            var actionBar = ((Activity)Context).ActionBar;
            // OR-ing in ShowCustom keeps the existing display flags and turns on the custom view.
            actionBar.DisplayOptions = actionBar.DisplayOptions | ActionBarDisplayOptions.ShowCustom;
            // Change app name on navigation bar
            TextView textview = new TextView(actionBar.ThemedContext);
            textview.Text = "PowerCommand \nCloud";

            textview.SetTextColor(Color.White);
           
            // The font file is loaded from the Fonts asset folder again each time a page is
            // created.
            string fontName = FontHandler.GetSelectedFont(FontWeight.Regular);
            Android.Graphics.Typeface typeface = Android.Graphics.Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, string.Format("Fonts/{0}", fontName));
            textview.SetTypeface(typeface, TypefaceStyle.Bold);
            // Sp units follow the user's text-size setting; two lines fit the title's line break.
            textview.SetTextSize(Android.Util.ComplexUnitType.Sp, 20);
            textview.SetMaxLines(2);
            textview.TextAlignment = Android.Views.TextAlignment.Center;
            textview.SetPadding(0, 0, 0, 0);
            textview.Gravity = GravityFlags.CenterVertical;

            ImageView logo = new ImageView(actionBar.ThemedContext);
            logo.SetScaleType(ImageView.ScaleType.Center);
            logo.SetPadding(10, 30, 40, 30);
            // These layout parameters also become the ones for the whole custom view at the end of
            // this method.
            ActionBar.LayoutParams layoutParamsL = new ActionBar.LayoutParams(ActionBar.LayoutParams.WrapContent, ActionBar.LayoutParams.WrapContent, GravityFlags.Right | GravityFlags.CenterVertical);
            layoutParamsL.RightMargin = 5;
            layoutParamsL.LeftMargin = 0;
            logo.LayoutParameters = layoutParamsL;

            ImageView bg = new ImageView(actionBar.ThemedContext);
            bg.SetBackgroundColor(Color.White);
            // MatchParent height with width held at 3 px by both min and max makes a full-height
            // divider strip.
            ActionBar.LayoutParams layoutParams = new ActionBar.LayoutParams(ActionBar.LayoutParams.WrapContent, ActionBar.LayoutParams.MatchParent, GravityFlags.Right | GravityFlags.CenterVertical);
            layoutParams.RightMargin = 0;
            layoutParams.LeftMargin = 0;
            bg.SetMinimumWidth(3);
            bg.SetMaxWidth(3);
            bg.LayoutParameters = layoutParams;

            ImageView PowerByTorlalorLogo = new ImageView(actionBar.ThemedContext);         
            PowerByTorlalorLogo.SetScaleType(ImageView.ScaleType.Center);
            ActionBar.LayoutParams layoutBarLogoParam = new ActionBar.LayoutParams(ActionBar.LayoutParams.WrapContent, ActionBar.LayoutParams.WrapContent, GravityFlags.Right | GravityFlags.CenterVertical);
            layoutBarLogoParam.RightMargin = 5;
            layoutBarLogoParam.LeftMargin = 50;
            PowerByTorlalorLogo.LayoutParameters = layoutBarLogoParam;
            
            LinearLayout linearLayout = new LinearLayout(actionBar.ThemedContext);
            linearLayout.Orientation = Orientation.Horizontal;

            linearLayout.AddView(textview);
            // Added after the text, so the divider appears to the right of the title.
            linearLayout.AddView(bg);
            actionBar.CustomView = linearLayout;
            
            // The same colour is set again on every layout pass in OnLayout.
            actionBar.SetBackgroundDrawable(new ColorDrawable(Xamarin.Forms.Color.FromHex("#d12324").ToAndroid()));
            // An empty title leaves only the custom view's text visible.
            actionBar.Title = "";
            actionBar.SetIcon(17170445);
            // Replaces the view assigned above with the same layout plus right-aligned, vertically
            // centred parameters with a 5 px right margin.
            actionBar.SetCustomView(linearLayout, layoutParamsL);

        }

        /// <summary>
        /// Runs on every layout pass of the page, so the action bar keeps this background and icon
        /// even if they were changed after OnElementChanged.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            var actionBar = ((Activity)Context).ActionBar;
            actionBar.SetBackgroundDrawable(new ColorDrawable(Xamarin.Forms.Color.FromHex("#d12324").ToAndroid()));
            actionBar.SetIcon(17170445);
        }

    }

    /// <summary>
    /// Draws a SegmentedControl as a horizontal RadioGroup with one button per option. A checked
    /// button writes its Tag to SelectedValue. A SegmentChangeMessage checks a button from code.
    /// </summary>
    public class SegmentedControlRenderer : ViewRenderer<SegmentedControl, RadioGroup>
    {
        /// <summary>
        /// Kept so RaiseEventAggregator can check buttons after creation.
        /// </summary>
        private RadioGroup customSegmentedControl;

        public SegmentedControlRenderer() : base() { }

        protected override void OnElementChanged(ElementChangedEventArgs<SegmentedControl> e)
        {
            base.OnElementChanged(e);

            var uiInflater = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
            var radioGroup = new RadioGroup(Context);
            // Message handling is only registered after the first ValueChanged event.
            e.NewElement.ValueChanged += NewElement_ValueChanged;
            radioGroup.Orientation = Orientation.Horizontal; //Must be horizontal for OnCheckChanged to work
            radioGroup.CheckedChange += (sender, eventArgs) =>
            {
                RadioGroup group = (RadioGroup)sender;
                // CheckedRadioButtonId is -1 when the selection is cleared; nothing is written
                // then.
                if (group.CheckedRadioButtonId != -1)
                {
                    int id = group.CheckedRadioButtonId;
                    View radioButton = group.FindViewById(id);
                    // If the id is not found among the children, IndexOfChild gives -1, GetChildAt
                    // returns null, and the null check below skips the update.
                    int radioId = group.IndexOfChild(radioButton);
                    RadioButton btn = (RadioButton)group.GetChildAt(radioId);
                    if (btn != null)
                    {
                        // The Tag was copied from the option when the buttons were built. For
                        // example, checking a button tagged "Data" sets SelectedValue to "Data".
                        string selection = (string)btn.Tag;
                        e.NewElement.SelectedValue = selection;
                    }
                }
            };

            for (int i = 0; i < e.NewElement.Children.Count; i++)
            {
                SegmentedControlOption childElement = e.NewElement.Children[i];

                Button button;
                // Exactly two options use the SegmentedControlButton2 layout; any other count uses
                // SegmentedControlButton.
                if (e.NewElement.Children.Count == 2)
                {
                    // Inflating with a null root means the layout's own root layout parameters are
                    // not applied.
                    button = (SegmentedControlButton2)uiInflater.Inflate(Resource.Layout.SegmentedControlButton2, null);
                }
                else
                {
                    button = (SegmentedControlButton)uiInflater.Inflate(Resource.Layout.SegmentedControlButton, null);
                }
                string fontName = FontHandler.GetSelectedFont(FontWeight.Regular);
                Android.Graphics.Typeface typeface = Android.Graphics.Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, string.Format("Fonts/{0}", fontName));
                button.Typeface = typeface;
                button.Text = childElement.Text;
                button.Tag = childElement.Tag;
                // The first button gets the left-end background and the last gets the right-end
                // one. Middle buttons keep their inflated background, and a single option gets
                // only the left one.
                if (i == 0)
                {
                    button.SetBackgroundResource(Resource.Drawable.segmented_control_segment_left);
                }
                else if (i == e.NewElement.Children.Count - 1)
                {
                    button.SetBackgroundResource(Resource.Drawable.segmented_control_segment_right);
                }
                radioGroup.AddView(button);
            }

            // This assumes at least two options. Because the CheckedChange handler is already
            // attached, this initial check also pushes that button's Tag into SelectedValue.
            if (e.NewElement.Children[1].Tag.Equals("Data"))
            {
                RadioButton rb = (RadioButton)radioGroup.GetChildAt(1);
                rb.Checked = true;
            }
            else
            {
                RadioButton rb = (RadioButton)radioGroup.GetChildAt(0);
                rb.Checked = true;
            }
            // Forms now shows the RadioGroup as the control's native view.
            SetNativeControl(radioGroup);
            customSegmentedControl = radioGroup;
            var actionBar = ((Activity)Context).ActionBar;
            actionBar.Title = "";
        }

        private void NewElement_ValueChanged(object sender, EventArgs e)
        {
            Messenger.Default.Register<SegmentChangeMessage>(this, RaiseEventAggregator);
        }

        /// <summary>
        /// Calling Check fires CheckedChange, so SelectedValue follows this change too. Any
        /// exception, such as a missing child, is swallowed and the selection stays as it was.
        /// </summary>
        private void RaiseEventAggregator(SegmentChangeMessage message)
        {
            try
            {
                var actionBar = ((Activity)Context).ActionBar;
                // RadioGroup.Check takes a view id, so the segment's button is looked up by its
                // position: "Site Status" checks the first; any other type the second.
                if (message.SegmentType == "Site Status" )
                {
                    customSegmentedControl.Check(customSegmentedControl.GetChildAt(0).Id);
                    actionBar.Title = "";
                }
                else
                {
                    customSegmentedControl.Check(customSegmentedControl.GetChildAt(1).Id);
                    actionBar.Title = "";
                }
            }
            catch (Exception)
            {
                
            }
        }
    }
}
