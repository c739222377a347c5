using System;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LormeBex.ViewModel;
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using System.Globalization;
using LormeBex.CustomControl;


namespace LormeBex.Views
{
    ///<summary>
    /// Gives the provide privacy policy to the user. Triggered on click of the privacy policy from the menu.
    ///</summary>
    public partial class TorlalorPrivacyPolicy : ContentPage, IMenuVisiblityHandler, IPageUtil
    {
        #region Variables
        T_C_PrivacyViewModel t_C_PrivacyVM;
        #endregion

        #region Constructor
        public TorlalorPrivacyPolicy()
        {
            InitializeComponent();

            // hide text in the back button in the navigation bar
            NavigationPage.SetBackButtonTitle(this, "");

            // The view model is given true, and the binding context is set before any content is
            // loaded.
            t_C_PrivacyVM = new T_C_PrivacyViewModel(true);
            this.BindingContext = t_C_PrivacyVM;

            this.menucontrol.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            this.menucontrol.IsVisible = false;
            // Shows an empty page made of the header and footer until the policy text arrives.
            this.webView.Source = new HtmlWebViewSource()
            {
                Html = Constants.header + Constants.footer
            };
            getPrivacyPolicy();
            this.menucontrol.PageName = PageIdentifier.TorlalorPrivacyPolicy;
            this.menucontrol.PageAction = StringMessageActionHandler;

          }
        #endregion
        #region Async Method/Event Handlers

        private void getPrivacyPolicy()
        {
            t_C_PrivacyVM.Service = DependencyService.Get<IDialogService>();
            // The loading alert is given 5000 as its second argument; it is also dismissed when
            // the request finishes.
            t_C_PrivacyVM.Service.Alert(LormeBex.Helper.ResourceData.AssetsData.ResourceManager.GetString("LoadingData", new System.Globalization.CultureInfo(App.LanguagePreference)), 5000);
            // The continuation runs off the UI thread, so the web view is updated through
            // BeginInvokeOnMainThread.
            t_C_PrivacyVM.getPrivacyPolicy().ContinueWith(t =>
            {
                // IsCompleted is also true for faulted and cancelled tasks.
                if (t.IsCompleted)
                {
                    try
                    {
                        var result = t.Result;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (result != null)
                            {
                                this.webView.Source = new HtmlWebViewSource()
                                {
                                    Html = Constants.header + result.ToString() + Constants.footer
                                };
                            }
                            else
                                t_C_PrivacyVM.HandleNegativeScenarios();
                        }
                        );
                    }
                    catch (Exception)
                    {
                        t_C_PrivacyVM.HandleNegativeScenarios();
                    }
                    finally
                    {
                        // This runs as soon as the UI work is posted, which may be before the web
                        // view is updated.
                        t_C_PrivacyVM.Service.DismissAlert();
                    }
                }
            });

        }

        #endregion

        #region Private/public methods

        ///<summary>
        /// StringMessageActionHandler method which get message sent from the sender page which specifies the enum value 
        ///of the page where we need to traverse on clicking any of the menu item.
        ///</summary>
        private async void StringMessageActionHandler(ICustomMessage message)
        {
            this.menucontrol.IsVisible = false;
            NavigationMessageHandler obj = new NavigationMessageHandler();
            // The localized "Privacy_Policy" title tells the navigation handler which page is
            // current.
            obj.StringMessageActionHandler(message, IsEntered, this.Navigation, LormeBex.Helper.ResourceData.AppData.ResourceManager.GetString("Privacy_Policy", new System.Globalization.CultureInfo(App.LanguagePreference)));
        }
        ///<summary>
        /// Represents a ForceOnAppearing which will trigger the local OnAppearingCode
        ///</summary>
        public void ForceOnAppearing()
        {
            base.OnAppearing();
        }
        ///<summary>
        /// Sets on OnAppearing event.
        ///</summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
          
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        ///<summary>
        /// Sets the menu Component Visibility.
        ///</summary>
        public void SetMenuVisiblity()
        {
            if (this.Navigation.NavigationStack.Count == 0)
            {
                return;
            }
            this.menucontrol.IsVisible = !this.menucontrol.IsVisible;
        }

        /// <summary>
        /// Static, so one value is shared by every instance of this page, and it is passed to the
        /// navigation handler.
        /// </summary>
        public static bool IsEntered { get; set; }

        #endregion
    }
}
