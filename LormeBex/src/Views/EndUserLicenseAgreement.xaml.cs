/*
 * Shows the terms and conditions in a WebView. The page starts with only the shared header and
 * footer and swaps in the fetched text once the view model's task finishes. A loading alert from
 * the dialog service covers the fetch and is dismissed from the task continuation. The page also
 * hosts a menu overlay that is toggled by SetMenuVisiblity and hidden when the page disappears or
 * a menu action fires. Menu actions are passed to NavigationMessageHandler together with the
 * static IsEntered flag.
 */
using System;
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using LormeBex.ViewModel;
using Xamarin.Forms;
namespace LormeBex.Views
{
    public partial class EndUserLicenseAgreement : ContentPage, IMenuVisiblityHandler,IPageUtil
    {
        private T_C_PrivacyViewModel t_C_PrivacyVM;
        /// <summary>
        /// Static, so it is shared by every instance of this page; OnAppearing resets it to false,
        /// while ForceOnAppearing leaves it unchanged.
        /// </summary>
        public static bool IsEntered { get; set; }
        public EndUserLicenseAgreement()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            t_C_PrivacyVM = new T_C_PrivacyViewModel(true);
           
            this.BindingContext = t_C_PrivacyVM;

            // Placeholder content that stays visible until the fetch completes with a non-null
            // result.
            webView.Source = new HtmlWebViewSource
            {
                Html = Constants.header + Constants.footer
            };
          getTerms_Condition();
            // Black at 0.6 alpha, so the overlay dims the page behind it.
            menuControl.BackgroundColor = Color.FromRgba(0,0,0,0.6);
            menuControl.PageName = PageIdentifier.TorlalorContactDetail;
            menuControl.PageAction = StringMessageActionHandler;
        }
        void getTerms_Condition()
        {
            t_C_PrivacyVM.Service = DependencyService.Get<CustomControl.IDialogService>(DependencyFetchTarget.GlobalInstance);
            // The timeout argument is 5 * 1000 = 5000; the loading text is looked up in the
            // culture named by App.LanguagePreference.
            t_C_PrivacyVM.Service.Alert(LormeBex.Helper.ResourceData.AssetsData.ResourceManager.GetString("LoadingData", new System.Globalization.CultureInfo(App.LanguagePreference)), 5 * 1000);

            // ContinueWith is given no scheduler, so the WebView update is posted with
            // BeginInvokeOnMainThread rather than applied directly in the continuation.
            t_C_PrivacyVM.getTerms_Condition().ContinueWith(t =>
            {
                // IsCompleted is also true for faulted or cancelled tasks; the main-thread callback
                // checks for those before reading Result, since it runs outside this try block.
                if (t.IsCompleted)
                {
                    try
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (!t.IsFaulted && !t.IsCanceled && t.Result != null)
                            {
                                webView.Source = new HtmlWebViewSource
                                {
                                    Html = Constants.header + t.Result.ToString() + Constants.footer
                                };
                            }
                            else
                            {
                               // A null result, fault or cancellation is treated as a failed fetch.
                               t_C_PrivacyVM.HandleNegativeScenarios();
                            }
                        });
                    }
                    catch (Exception)
                    {
                        // Reached only if posting the callback itself throws; exceptions raised
                        // inside the main-thread lambda are not caught here.
                        t_C_PrivacyVM.HandleNegativeScenarios();
                    }
                    finally
                    {
                        // This runs as soon as the callback is posted, so the alert can close
                        // before the WebView content is replaced.
                        t_C_PrivacyVM.Service.DismissAlert();
                    }
                }
            });
        }

        private async void StringMessageActionHandler(ICustomMessage message)
        {
            menuControl.IsVisible = false;
            var handler = new NavigationMessageHandler();
            handler.StringMessageActionHandler(message, IsEntered, Navigation, "T & C");
        }

        /// <summary>
        /// Calls the base OnAppearing directly and skips the override below, so IsEntered keeps its
        /// current value.
        /// </summary>
        public void ForceOnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsEntered = false;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            menuControl.IsVisible = false;
        }

        public void SetMenuVisiblity()
        {
            // With an empty navigation stack the menu is left as it is; otherwise each call flips
            // its visibility.
            if (Navigation.NavigationStack.Count == 0)
            {
                return;
            }
            menuControl.IsVisible = !menuControl.IsVisible;
        }

    }
}
