/*
 * Fetches the privacy policy or the terms and conditions in the app's language and adjusts their
 * HTML slightly before returning it. The constructor subscribes to reachability changes so the
 * connection error tracks the device's network status. Any failure in the constructor or in either
 * fetch goes to HandleNegativeScenarios, which chooses a connection or a generic error message
 * from the current status. The fetch methods return null on failure.
 */
using Torlalor.PowerCommand.MobileClient.Clients;
using LormeBex.Helper.Common;
using LormeBex.Helper.DependencyInterface;
using GalaSoft.MvvmLight;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Helpers = LormeBex.Helper;
namespace LormeBex.ViewModel
{
    class T_C_PrivacyViewModel : ViewModelBase
    {
        private bool _isErrorVisible;

        /// <summary>
        /// Backing field for the bindable WebView property.
        /// </summary>
        HtmlWebViewSource webView;


        /// <summary>
        /// Starts as the connection message, so showing the error before any failure displays
        /// connection text.
        /// </summary>
        private string _errorHeader = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
        public string ErrorHeader
        {
            get { return _errorHeader; }
            set { Set(ref _errorHeader, value); }
        }

        private string _errorText = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
        public string ErrorText
        {
            get { return _errorText; }
            set { Set(ref _errorText, value); }
        }

        public bool IsErrorVisible
        {
            get { return _isErrorVisible; }
            set { Set(ref _isErrorVisible, value); }
        }

        public INetwork DeviceNetwork { get; set; }

        public LormeBex.CustomControl.IDialogService Service { get; set; }
        public HtmlWebViewSource WebView
        {
            get { return webView; }
            set { Set(ref webView, value); }
        }
        public T_C_PrivacyViewModel(bool IsT_C)
        {
            try
            {
                DeviceNetwork = DependencyService.Get<INetwork>();
                // NotReachable shows the connection message; any other status hides the error
                // panel, including a generic error shown earlier.
                DeviceNetwork.ReachabilityChanged += (param) =>
                {

                    if (param.Equals(LormeBex.Helper.Enum.NetworkStatus.NotReachable))
                    {
                        ErrorHeader = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                        ErrorText = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                        IsErrorVisible = true;
                        IsErrorVisible = true;
                    }
                    else
                    {
                        IsErrorVisible = false;
                    }
                };
            }
            catch (Exception ex) { HandleNegativeScenarios(); }

        }


        /// <summary>
        /// Always shows the error panel, with the connection message when offline and the generic
        /// message otherwise.
        /// </summary>
        public void HandleNegativeScenarios()
        {
            if (DeviceNetwork.InternetConnectionStatus().Equals(LormeBex.Helper.Enum.NetworkStatus.NotReachable))
            {
                ErrorHeader = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                ErrorText = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                IsErrorVisible = true;
            }
            else
            {
                ErrorHeader = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
            }

        }
        public async Task<string> getPrivacyPolicy()
        {
            try
            {
                // The language preference is mapped through Constants.LanguageDictionary; a
                // preference missing from it throws, which the catch turns into an error message
                // and a null result.
                var data = await App.User.Application.GetPrivacyPolicyAsync(Constants.LanguageDictionary[App.LanguagePreference]);
                // Every paragraph starting with "Thank" gets a 50px top margin.
                data = data.Replace("<p>Thank", "<p style='margin-top:50px'>Thank");
                return data;
            }
            catch (Exception ex) { HandleNegativeScenarios(); return null; }
        }
        public async Task<string> getTerms_Condition()
        {
            try
            {
                var data = await App.User.Application.GetTermsAndConditionsAsync(Constants.LanguageDictionary[App.LanguagePreference]);
                // Wraps that text in an undecorated, light-colored anchor, writing the section
                // sign and period as HTML entities.
                data = data.Replace("§227.7202,", "<a href='#' style='text-decoration:none;color:rgba(239,239,239,1);'>&sect;227&#46;7202,</a>");
                return data;
            }
            catch (Exception ex) { HandleNegativeScenarios(); return null; }
        }
    }
}
