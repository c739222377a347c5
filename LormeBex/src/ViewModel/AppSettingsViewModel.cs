/*
 * Backs the settings page's network check and error banner. The banner texts start as the
 * connection-lost texts in the current language, and each property raises PropertyChanged through
 * Set only when its value changes.
 */
using GalaSoft.MvvmLight;
using LormeBex.Helper.Common;
using LormeBex.Helper.DependencyInterface;
using Xamarin.Forms;

namespace LormeBex.ViewModel
{
    /// <summary>
    /// The settings page's network state and error banner.
    /// </summary>
    public class AppSettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// These texts are read once, when the model is built, so a later language change does not
        /// update them.
        /// </summary>
        string _errorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
        string _errorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
        bool _isErrorVisible;

        public AppSettingsViewModel()
        {
            // Gets the platform's registered INetwork implementation.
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
    }
}
