/*
 * Shows contact details from a ContactDetailViewModel and lets the user tap the phone number to
 * dial or the email address to write a message. On each OnAppearing the page first checks network
 * status, then awaits viewModel.GetDetails, and only then runs AddGestures, because the tap
 * handlers depend on the loaded values. The network handler is created and subscribed inside
 * AddGestures on the first appearance. On later appearances GetNetworkHandler subscribes it again
 * and OnDisappearing removes it, so it stays attached only while the page is visible. Errors from
 * dialing, emailing or fetching are saved as ExceptionModel records instead of being thrown.
 */
using LormeBex.CustomControl;
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using LormeBex.ViewModel;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LormeBex.Views
{
    ///<summary>
    ///TorlalorContactDetail page shows the information of torlalor. 
    ///</summary>
   
    public partial class TorlalorContactDetail : ContentPage, IMenuVisiblityHandler, IPageUtil
    {
        #region Variables
        LormeBex.ViewModel.ContactDetailViewModel viewModel;
        #endregion

        #region Constructor
        /// <summary>
        /// The view model is created before InitializeComponent, so it exists before any XAML setup
        /// runs.
        /// </summary>
        public TorlalorContactDetail()
        {
            // Men-Viewmodel Association
            this.viewModel = new ContactDetailViewModel();

            /// Xaml Componenet Initialization
            InitializeComponent();

            //Analytics
            (App.DataAnalyticsServiceHandle).SendPageName(ScreenTags.SCR_CONTACT_TORLALOR, null);

            // hide text in the back button in the navigation bar
            NavigationPage.SetBackButtonTitle(this, "");

            this.BindingContext = viewModel;
            this.menuControl.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            //Set the page name in the ccontrol
            this.menuControl.PageName = PageIdentifier.TorlalorContactDetail;
        }
        #endregion
        #region Member Event

        /// <summary>
        /// Static and shared by all instances. OnAppearing sets it to false, and menu navigation
        /// reads it.
        /// </summary>
        public static bool IsEntered { get; set; }


        ///<summary>
        /// Returns if the address2 field is visible
        ///</summary>
        
        public bool IsAddress2Visible
        {
            // Returns true when Line2 is null, empty or whitespace, and false when it has text.
            get
            {
                return string.IsNullOrWhiteSpace(viewModel.Line2) ? true : false;
            }
            // The assigned value is ignored; setting the property only raises a change
            // notification so bindings re-read the getter.
            set
            {
                OnPropertyChanged(nameof(IsAddress2Visible));
            }
        }
        /// <summary>
        /// Stays null until the first AddGestures call, and GetNetworkHandler relies on that null
        /// to skip subscribing on the first appearance.
        /// </summary>
        event Action<LormeBex.Helper.Enum.NetworkStatus> _handler;

        #endregion
        #region Private/public methods

        ///<summary>
        /// Attach Tap Gesture on Phone Number and Email ID field.
        ///</summary>
        
        private void AddGestures()
        {
            // Existing recognizers are cleared first because this runs on every appearance;
            // without it each visit would add another tap handler.
            this.stackCall.GestureRecognizers.Clear();
            this.stackEmail.GestureRecognizers.Clear();
            // The number is compared to the localized "NotAvailable" text for the current
            // language. When they match, no tap is attached and the label turns black instead.
            if (!viewModel.PhoneNumber.Equals(LormeBex.Helper.ResourceData.AssetsData.ResourceManager.GetString("NotAvailable", new System.Globalization.CultureInfo(App.LanguagePreference))))
                this.stackCall.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(
                                          () => { OnCallClicked(); })
                });
            else
                lblPhoneNumber.TextColor = Color.Black;

            if (!viewModel.Email.Equals(LormeBex.Helper.ResourceData.AssetsData.ResourceManager.GetString("NotAvailable", new System.Globalization.CultureInfo(App.LanguagePreference))))
                this.stackEmail.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(
                                          () => { OnEmailClicked(); })
                });
            else
                lblEmail.TextColor = Color.Black;
            // The network handler is built and subscribed only on the first call. For example, on
            // a first visit GetNetworkHandler skips subscribing (null handler), and this block
            // subscribes it; on a second visit GetNetworkHandler subscribes it and this block is
            // skipped.
            if (this._handler == null)
            {
            this._handler = (param) =>
            {
                if (param.Equals(Helper.Enum.NetworkStatus.NotReachable))
                {
                    viewModel.ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    viewModel.ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    viewModel.IsErrorVisible = true;
                }
                else
                {
                    // Only a connection error is cleared on reconnect; other error headers are
                    // left as they are.
                    if (viewModel.ErrorHeader.Equals(Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")))
                    {
                        RefreshDataOnNetworkChange();
                    }
                }
            };
            if (viewModel.DeviceNetwork != null)
            {
                this.viewModel.DeviceNetwork.ReachabilityChanged += this._handler;
            }
            }
        }
        ///<summary>
        /// Performs Dial Action.
        ///</summary>
        
        private void OkDialAction()
        {
            // Any exception from the messaging plugin is caught and logged, so a failed dial does
            // not escape into the confirm dialog callback.
            try
            {
                string phoneNumber = viewModel.PhoneNumber;

                var phoneDialer = Lotz.Xam.Messaging.MessagingPlugin.PhoneDialer;
                // If the device reports it cannot place calls, nothing happens and nothing is
                // logged.
                if (phoneDialer.CanMakePhoneCall)
                {
                    phoneDialer.MakePhoneCall(phoneNumber, null);
                }
            }
            catch (Exception)
            {
                // The logged origin names OnCallClicked, which is the path that leads here.
                Repository.ExceptionModel ex = new Repository.ExceptionModel()
                {
                    ExceptionOrigin = "TorlalorContactDetail.xaml.cs:OnCallClicked",
                    ExceptionMessage = "Exception Occured while phone call contact torlalor",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(ex);
            }
        }
        ///<summary>
        /// Performs cancel action.
        ///</summary>
        private void CancelDialAction()
        {
        }
        ///<summary>
        /// Method called when Tap gesture is fired on Phone Number Field
        ///</summary>
        
        #region Call Action Event Handling
        public async Task OnCallClicked()
        {
            // Empty numbers and the "-" placeholder are ignored, so the tap does nothing for them.
            if (!string.IsNullOrEmpty(viewModel.PhoneNumber) && !viewModel.PhoneNumber.Equals("-"))
            {

                App.DataAnalyticsServiceHandle.SendEvents(LormeBex.Helper.Enum.EventTags.EVENT_ACTION_CONTACT, Helper.Enum.EventActions.Imperial);
                // Title and message for user display
                string title = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Call") + viewModel.PhoneNumber;
                string message = "";
                string okValue = GetResourceData.GetResourceValueFromAppData("Call");
                string cancelValue = GetResourceData.GetResourceValueFromAppData("Cancel");

                // Instance of confirm service customized per platform
                var dialogService = DependencyService.Get<IDialogService>();

                // On iOS 9 and later the call is placed without a confirmation dialog
                if (Device.OS == TargetPlatform.iOS)
                {
                    // When this check passes, OkDialAction runs directly and the method returns
                    // before any dialog. Otherwise it falls through to the confirm dialog below.
                    if (dialogService.ValidateOsVersion(0, 9))
                    {
                        OkDialAction();
                        return;
                    }
                }
                // The dialog service calls OkDialAction on confirm and CancelDialAction on cancel.
                dialogService.ShowConfirmDialog(title, message, okValue, cancelValue, OkDialAction, CancelDialAction);
            }
        }
        #endregion
        #region Email Action Event Handling
        ///<summary>
        /// Gets called when Tap gesture is fired on Email Field
        ///</summary>
        
        public void OnEmailClicked()
        {
            // As with the phone number, empty values and the "-" placeholder are skipped.
            if (!string.IsNullOrEmpty(viewModel.Email) && !viewModel.Email.Equals("-"))
            {
                try
                {
                    var emailMessenger = Lotz.Xam.Messaging.MessagingPlugin.EmailMessenger;
                    string to = viewModel.Email;
                    string subject = "Torlalor";
                    string body = "Hi";

                    // When the device cannot send email, the tap does nothing and nothing is
                    // logged.
                    if (emailMessenger.CanSendEmail)
                    {

                        emailMessenger.SendEmail(to, subject, body);
                    }
                }
                catch (Exception)
                {
                    Repository.ExceptionModel ex = new Repository.ExceptionModel()
                    {
                        ExceptionOrigin = "TorlalorContactDetail.xaml.cs:OnEmailClicked",
                        ExceptionMessage = "Exception occured while sending email",
                        TimeStamp = DateTime.Now
                    };
                    App.ExceptionHandlerDatabase.Save(ex);
                }
            }
        }
        #endregion

        ///<summary>
        /// StringMessageActionHandler method which get message sent from the sender page which specifies the enum value 
        ///of the page where we need to traverse on clicking any of the menu item.
        ///</summary>
        
        private async void StringMessageActionHandler(ICustomMessage message)
        {
            this.menuControl.IsVisible = false;
            NavigationMessageHandler obj = new NavigationMessageHandler();
            // Unlike the sensors page, this passes the localized "Contact" text as the title
            // argument to the navigation handler.
            obj.StringMessageActionHandler(message, IsEntered, this.Navigation, LormeBex.Helper.ResourceData.AppData.ResourceManager.GetString("Contact", new System.Globalization.CultureInfo(App.LanguagePreference)));
        }

        ///<summary>
        /// Represents a ForceOnAppearing which will trigger the local OnAppearingCode
        ///</summary>
        public void ForceOnAppearing()
        {
            // Calls only the base ContentPage handler, not this class's OnAppearing override, so
            // no detail fetch, gesture setup or network subscription happens here.
            base.OnAppearing();
        }
        ///<summary>
        /// Event Handler when the page appears. Here initialize the controls on the page.
        ///</summary>
        
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs before the details load, so the offline banner can show even if GetDetails then
            // fails.
            GetNetworkHandler();
            try
            {
                // A failure here is logged, and AddGestures still runs with whatever values the
                // view model holds.
                await viewModel.GetDetails();
            }
            catch (Exception)
            {
                Repository.ExceptionModel ex = new Repository.ExceptionModel()
                {
                    ExceptionOrigin = "ContactDetailViewModel:GetContactDetailsAsync",
                    ExceptionMessage = "Exception occured while fetching account details",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(ex);
            }
           
            AddGestures();
            IsEntered = false;
            // The menu action is assigned on each appearance, not in the constructor.
            this.menuControl.PageAction = StringMessageActionHandler;
        }
        private void GetNetworkHandler()
        {
            // This block is entered only when both values are non-null.
            if (this._handler != null && viewModel.DeviceNetwork != null)
            {
                this.viewModel.DeviceNetwork.ReachabilityChanged += this._handler;
            }
            // The current status is read directly so the banner is correct on entry, not only
            // after a reported change.
            if (viewModel.DeviceNetwork.InternetConnectionStatus().Equals(Helper.Enum.NetworkStatus.NotReachable))
            {
                viewModel.ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                viewModel.ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                viewModel.IsErrorVisible = true;
            }
            else
            {
                //Update the view on appearing
                if (viewModel.IsErrorVisible)
                {
                    this.RefreshDataOnNetworkChange();
                }
            }
        }
        private void RefreshDataOnNetworkChange()
        {
            // Refreshing currently means only hiding the error banner; no data is reloaded.
            viewModel.IsErrorVisible = false;
        }
        ///<summary>
        /// Ignoring all the network changes while navigating to other pages
        ///</summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (this.viewModel.DeviceNetwork != null)
            {
                // Removing the same delegate that was subscribed keeps handlers from piling up
                // when the page is visited again.
                this.viewModel.DeviceNetwork.ReachabilityChanged -= this._handler;
            }
            // The menu is hidden on leaving, so it is closed when the page reappears.
            this.menuControl.IsVisible = false;
        }
        ///<summary>
        /// Sets the menu Component Visibility.
        ///</summary>
        public void SetMenuVisiblity()
        {
            // With an empty navigation stack the page is not on screen yet, so the menu toggle is
            // skipped.
            if (this.Navigation.NavigationStack.Count == 0)
            {
                return;
            }
            this.menuControl.IsVisible = !this.menuControl.IsVisible;
        }
        #endregion
    }
}
