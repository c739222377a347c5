/*
 * Loads the contact details of the user's managing account for the contact page and runs its error
 * banner. GetDetails checks the network, renews the auth token, fetches the account and copies its
 * fields into bindable properties. A failure shows a general error banner, goes to analytics and
 * is thrown again to the page.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using LormeBex.Helper.Common;
using LormeBex.Helper.DependencyInterface;
using LormeBex.Helper.Enum;
using Torlalor.PowerCommand.MobileClient.Models;
using Xamarin.Forms;

namespace LormeBex.ViewModel
{
    /// <summary>
    /// Contact details of the user's managing account, and the page's network state and error banner.
    /// </summary>
    public class ContactDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// The banner starts with the connection-lost texts; GetDetails swaps in the general error
        /// texts when a request fails.
        /// </summary>
        string _errorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
        string _errorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
        bool _isErrorVisible;
        string _line2;
        // The page compares these with the "NotAvailable" text to decide whether they can be tapped.
        string _phoneNumber = GetResourceData.GetResourceValueFromAssetsData("NotAvailable");
        string _email = GetResourceData.GetResourceValueFromAssetsData("NotAvailable");

        public ContactDetailViewModel()
        {
            DeviceNetwork = DependencyService.Get<INetwork>();
        }

        public INetwork DeviceNetwork { get; set; }

        public string ErrorHeader
        {
            get { return _errorHeader; }
            set { Set(ref _errorHeader, value); }
        }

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

        public string Line2
        {
            get { return _line2; }
            set { Set(ref _line2, value); }
        }

        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set { Set(ref _phoneNumber, value); }
        }

        public string Email
        {
            get { return _email; }
            set { Set(ref _email, value); }
        }

        /// <summary>
        /// Loads the managing account's details. A failure is sent to analytics and passed on to
        /// the page, which logs it.
        /// </summary>
        public async Task GetDetails()
        {
            // Offline, the connection texts are set again because an earlier failure may have
            // replaced them with the general error texts. The method then returns without
            // throwing, so the page gets no exception in this case.
            if (DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                IsErrorVisible = true;
                return;
            }
            try
            {
                // The token is renewed first so that the account request carries a valid one.
                await App.UpdateAuthTokenIfExpired();
                var account = await App.User.Profile.GetManagingAccountAsync();
                // Line2 is copied even when it is null or empty. Phone and email keep their
                // NotAvailable text unless the account has a value for them.
                Line2 = account.Line2;
                if (!string.IsNullOrEmpty(account.PhoneNumber))
                {
                    PhoneNumber = account.PhoneNumber;
                }
                if (!string.IsNullOrEmpty(account.Email))
                {
                    Email = account.Email;
                }
            }
            catch (Exception ex)
            {
                // An Unauthorized response shows no error panel.
                if (!(ex is WebApiProxyResponseException wape) || wape.StatusCode != HttpStatusCode.Unauthorized)
                {
                    ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;
                }
                // Every failure, Unauthorized included, reaches analytics before throw rethrows it
                // with its original stack trace.
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
                throw;
            }
        }
    }
}
