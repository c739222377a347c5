/*
 * Holds the text and icon for one menu entry. Only ImageName raises change notifications through
 * Set; MenuText is stored without notifying bound views.
 */
using GalaSoft.MvvmLight;
using Xamarin.Forms;

namespace LormeBex.ViewModel
{
    class MenuViewModel : ViewModelBase
    {
        
        string _menuText;
        ImageSource _imageName;

        public string MenuText
        {
            get { return _menuText; }
            set
            {
                _menuText = value;
            }
        }

        // Binded to image that changes as theme changes
        public ImageSource ImageName
        {
            get { return _imageName; }
            set { Set(ref _imageName, value); }
        }

        
    }
}
