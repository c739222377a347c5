using GalaSoft.MvvmLight.Messaging;
using LormeBex.Helper.CustomControl;
using LormeBex.Helper.Enum;
using LormeBex.Views;
using Xamarin.Forms;

namespace LormeBex.Helper.Common
{
    /// <summary>
    /// Carries out the overlay menu's choice for the page that shows it: back to the dashboard's
    /// Site Status or All Sites segment, Settings, Contact, or Sign Off.
    /// </summary>
    public class NavigationMessageHandler
    {
        public async void StringMessageActionHandler(ICustomMessage message, bool isEntered, INavigation navigation, string androidTitle)
        {
            // A page that has already handed on a menu choice ignores the next one.
            if (isEntered)
            {
                return;
            }
            switch (message.MessageAsEnum)
            {
                case NavigationPageEnum.SiteStatus:
                case NavigationPageEnum.AllSites:
                    await navigation.PopToRootAsync();
                    // The dashboard's segment values are these English texts.
                    Messenger.Default.Send(new SiteVisibilityMessage { SegmentName = message.MessageAsEnum == NavigationPageEnum.SiteStatus ? "Site Status" : "All Sites" });
                    break;
                case NavigationPageEnum.Settings:
                    await navigation.PushAsync(new AppSettings());
                    break;
                case NavigationPageEnum.ContactTorlalor:
                    await navigation.PushAsync(new TorlalorContactDetail());
                    break;
                case NavigationPageEnum.SignOff:
                    Messenger.Default.Send(new SignOutMessage(App.SignOut));
                    break;
            }
        }
    }
}
