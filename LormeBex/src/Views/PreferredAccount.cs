/*
 * Lets the user pick a preferred account from the profile's accounts and reports the choice back
 * through the callback given to the constructor. Picking works two ways: through a list bound to
 * PreferredAccViewModel, which pages in more rows as they appear, and through rows built by hand
 * in MainStackLayout that respond to taps. A pick only shows the new choice and sends a
 * PrefferedAccountMessage via the MvvmLight Messenger. It also sets App-wide statics:
 * IsPreferredAccountChanged blocks further picks, delegatedMethod is later called with 0 to undo
 * or with another value to commit and pop the page, and CommonMethod shows an error. Reachability
 * events are subscribed while the page is visible and drive the error banner and list reloads.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Torlalor.PowerCommand.MobileClient.Models;
using LormeBex.CustomControl;
using LormeBex.Helper;
using LormeBex.Helper.Common;
using LormeBex.Helper.CustomControl;
using LormeBex.Helper.DependencyInterface;
using LormeBex.Helper.Enum;
using LormeBex.Model;
using LormeBex.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Runtime;

namespace LormeBex.Views
{
    public partial class PreferredAccount : ContentPage, IMenuVisiblityHandler, IPageUtil
    {
        public IDialogService Service { get; set; }
        /// <summary>
        /// Running row counter used while building rows; each row's tap parameter and ClassId carry
        /// the value it had when the row was created, and it is reset to 0 before each rebuild.
        /// </summary>
        int ListItemIndex;
        private int count;
        /// <summary>
        /// Caller's callback; on commit it receives the chosen account's AccountName, not its Id.
        /// </summary>
        private Action<string> action;
        /// <summary>
        /// Stores the profile informaton
        /// </summary>
        private ProfileInfoModel profile;
        public INetwork DeviceNetwork { get; set; }
        /// <summary>
        /// Reachability handler built in the constructor; it is attached in OnAppearing and
        /// detached in OnDisappearing.
        /// </summary>
        private event Action<NetworkStatus> _handler;
        /// <summary>
        /// Index of the built row whose Id matches the profile's selected account, or -1 if no row
        /// matched; taps are compared with it to decide whether anything changed.
        /// </summary>
        private int SelectedAccount = -1;
        private PreferredAccModel selectedItem;
        PreferredAccViewModel preferredAccVM;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:LormeBex.Views.PreferredAccount"/> class.
        /// </summary>
        /// <param name="AccountDetails">Account details.</param>
        /// <param name="ModifyPrefferedAccount">Modify preffered account.</param>
        public PreferredAccount(ProfileInfoModel AccountDetails, Action<string> ModifyPrefferedAccount)
        {
            InitializeComponent();
            // An empty back-button title stops the previous page's title from showing on pages
            // pushed from here.
            NavigationPage.SetBackButtonTitle(this, "");
            action = ModifyPrefferedAccount;
            preferredAccVM = new PreferredAccViewModel(AccountDetails);
            BindingContext = preferredAccVM;
            scroll.PageName = PageIdentifier.PreferredAccount;
            // Gives the menu overlay a black background at 60% opacity.
            scroll.BackgroundColor = Color.FromRgba(0d, 0d, 0d, 0.6d);
            scroll.PageAction = StringMessageActionHandler;
            this.profile = AccountDetails;
            DeviceNetwork = DependencyService.Get<INetwork>();
            // The closure captures AccountDetails, so a later refresh always reloads with the
            // profile passed to this constructor.
            _handler = (param) =>
           {
               if (param.Equals(NetworkStatus.NotReachable))
               {
                   ErrorHeader.Text = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                   ErrorText.Text = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                   ErrorBanner.IsVisible = true;
               }
               else
               {
                   // Reloads only when the banner still shows the connection message, so a generic
                   // error banner set by SetNetworkError is left alone when the network comes
                   // back.
                   if (ErrorHeader.Text.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")))
                   {
                       RefreshDataOnNetworkChange(AccountDetails);
                   }
               }
           };
        }

        /// <summary>
        /// Forces the on appearing.
        /// </summary>
        public void ForceOnAppearing()
        {
            // Runs only the base implementation, not this page's override, so no subscription is
            // made and no data is loaded.
            base.OnAppearing();
        }

        /// <summary>
        /// Called when disappearing.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Unsubscribing here pairs with the subscription in OnAppearing, so repeated
            // appearances do not stack handlers.
            if (DeviceNetwork != null)
                DeviceNetwork.ReachabilityChanged -= _handler;
        }

        /// <summary>
        /// Called when appearing.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The subscription is added on every appearance and removed in OnDisappearing.
            if (_handler != null || DeviceNetwork != null)
            {
                DeviceNetwork.ReachabilityChanged += _handler;
            }

            // The connection is checked once right away as well, because the handler only fires
            // when reachability changes.
            if (DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                ErrorHeader.Text = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                ErrorText.Text = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                ErrorBanner.IsVisible = true;
            }
            else
            {
                // LoadPreferredAccListData(false) fills the visible list and
                // LoadPreferredAccListData(true) fills the full list; ItemAppearing compares their
                // counts to decide whether more rows remain.
                await Task.Run(() =>
                {
                    preferredAccVM.VisiblePreferredAccList = new NotifyTaskCompletion<ObservableCollection<PreferredAccModel>>(preferredAccVM.LoadPreferredAccListData(false));
                });

                await Task.Run(() =>
                {
                    preferredAccVM.PreferredAccList = new NotifyTaskCompletion<ObservableCollection<PreferredAccModel>>(preferredAccVM.LoadPreferredAccListData(true));
                });

                // A banner left over from an earlier disconnect is cleared by rechecking and
                // reloading.
                if (ErrorBanner.IsVisible)
                    RefreshDataOnNetworkChange(profile);
            }
        }

        /// <summary>
        /// Called when back button pressed.
        /// </summary>
        /// <returns><c>true</c>, if back button pressed was oned, <c>false</c> otherwise.</returns>
        protected override bool OnBackButtonPressed()
        {
            if (profile != null)
            {
                // Leaving without any selected account fires the static PrefferedAccCheck hook, if
                // one is set, before normal back handling.
                if (!profile.SelectedAccount.HasValue)
                {
                    AssetStatusViewModel.PrefferedAccCheck?.Invoke();
                }
            };
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Refreshs the data on network change.
        /// </summary>
        /// <param name="AccountDetails">Account details.</param>
        private async void RefreshDataOnNetworkChange(ProfileInfoModel AccountDetails)
        {
            // The banner is hidden first and shown again only if the connection is still down;
            // only the visible list is reloaded, not the full one.
            ErrorBanner.IsVisible = false;
            if (DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                ErrorBanner.IsVisible = true;
            }
            else
            {
                preferredAccVM.VisiblePreferredAccList = new NotifyTaskCompletion<ObservableCollection<PreferredAccModel>>(preferredAccVM.LoadPreferredAccListData(false));
            }
        }

        /// <summary>
        /// Sets the UI elements.
        /// </summary>
        /// <param name="AccountDetails">Account details.</param>
        private async void SetUIElements(ProfileInfoModel AccountDetails)
        {
            // A null profile leaves the existing rows unchanged.
            if (AccountDetails == null)
                return;

            ListItemIndex = 0;
            // Accounts whose ManagingAccountId renders as an empty string count as top-level,
            // sorted by Name.
            var managingAccounts = (from p in AccountDetails.Accounts
                                    orderby p.Name
                                    where (string.IsNullOrEmpty(p.ManagingAccountId.ToString()))
                                    select new { managingAcc = p });

            // An empty Guid means no account is preselected, so no checkmark shows unless an
            // account has that Id.
            Guid selectedAccId = new Guid();
            if (AccountDetails.SelectedAccount.HasValue)
                selectedAccId = AccountDetails.SelectedAccount.Value;

            MainStackLayout.Children.Clear();

            // With no top-level accounts, every account is listed flat in name order, none bold
            // and all indented.
            if ((managingAccounts != null) && (!managingAccounts.Any()))
            {
                foreach (var account in from p in AccountDetails.Accounts
                                        orderby p.Name
                                        select p)
                {
                    AddPreferredAccountList(account, selectedAccId, false);
                }
            }
            else
            {
                //Takes the account which doesn't have managingAccount
                foreach (var managingAccount in managingAccounts)
                {
                    // Example: A and D are top-level, and B and C are managed by A; rows come out
                    // as A (bold), B, C (indented), then D (bold).
                    var parentAcc = managingAccount.managingAcc;
                    AddPreferredAccountList(parentAcc, selectedAccId, true);

                    //Takes the same account if statement if true or takes the accounts which has managingAccount and compare both managingAccount and clientAccount 
                    foreach (var clientAcc in from p in AccountDetails.Accounts
                                              orderby p.Name
                                              where (!string.IsNullOrEmpty(p.ManagingAccountId.ToString())) && (p.ManagingAccountId == managingAccount.managingAcc.Id)
                                              select new { clientAcc = p })
                    {
                        var clientAccount = clientAcc.clientAcc;
                        AddPreferredAccountList(clientAccount, selectedAccId, false);
                    }
                }
            }
        }

        /// <summary>
        /// Load Each Account In Preferred Account List
        /// </summary>
        private void AddPreferredAccountList(AccountInfoModel accModel, Guid selectedAccId, bool isParent)
        {
            // The checkmark image is created for every row and hidden unless this row is the
            // selected account.
            Guid Id = selectedAccId;
            var img = new Image { Source = "UOM_CheckmarkIcon.png", VerticalOptions = LayoutOptions.Center, };
            // ClassId has the form "image<index>;<account Id>"; SetAccountSelectedUI splits it on
            // ';' to find the tapped row and read its Guid.
            img.ClassId = "image" + ListItemIndex.ToString() + ";" + accModel.Id.ToString(); ;
            var stckImg = new StackLayout { WidthRequest = 15, HeightRequest = 15, Padding = new Thickness(0, 8, 0, 0), Children = { img } };
            var lbl = new Label { Text = accModel.Name, YAlign = TextAlignment.Center, TextColor = Color.Black, };
            var tapGestureRecognizer = new TapGestureRecognizer();
            int indent = 18;
            // layout format change in iOS for Preferred Account Page

            if (Device.OS == TargetPlatform.iOS)
            {
                lbl.FontSize = 12;
                indent = 6;
            }
            if (isParent)
            {
                lbl.FontAttributes = FontAttributes.Bold;
            }
            else
            {
                var margin = lbl.Margin;
                margin.Left += indent;
                lbl.Margin = margin;
            }

            // The 26 height request is set on the image; it sits inside a 15x15 wrapper with 8
            // points of top padding.
            img.IsVisible = Id == accModel.Id;
            img.HeightRequest = 26;

            var stkLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 40,
                Spacing = 16,
                Padding = new Thickness(16, 0, 0, 0),
                Children = { stckImg, lbl },
                ClassId = "account" + ListItemIndex.ToString(),
            };

            if (Device.OS == TargetPlatform.iOS)
            {
                stkLayout.Padding = new Thickness(10, 0, 0, 0);
            }

            // The parameter is stored as the boxed int and parsed back from its string form when
            // tapped, so each row reports its creation index.
            tapGestureRecognizer.CommandParameter = ListItemIndex;
            lbl.AutomationId = "PrefAcc_" + Guid.NewGuid().ToString();
            tapGestureRecognizer.Command = new Xamarin.Forms.Command(async (CommandParameter) =>
            {
                await OnOptionClicked(int.Parse(CommandParameter.ToString()));
            });

            // If several rows share the selected Id, the last one built wins.
            if (Id == accModel.Id)
            {
                SelectedAccount = ListItemIndex;
            }

            var sepBoxView = new BoxView { HeightRequest = 1, BackgroundColor = Color.Gray, HorizontalOptions = LayoutOptions.Fill };

            if (Id != accModel.Id)
            {
                MainStackLayout.Children.Add(stkLayout); //add the account binding here for XF
                MainStackLayout.Children.Add(sepBoxView);
            }
            else
            {
                // The selected row and its separator are moved to the top, so on-screen order can
                // differ from the index stored in ClassId, while later rows still append below.
                MainStackLayout.Children.Insert(0, stkLayout); //add the account binding here for XF
                MainStackLayout.Children.Insert(1, sepBoxView);               
            }

            stkLayout.GestureRecognizers.Add(tapGestureRecognizer);
            // Advanced after each row, so the next row gets the next index.
            ListItemIndex++;
        }

        /// <summary>
        /// Handles one account selection within view
        /// </summary>
        /// <returns>The option clicked.</returns>
        /// <param name="v">Index of the selected account</param>
        private async Task OnOptionClicked(int v)
        {
            // Tapped rows go straight to SetAccountSelectedUI, which ignores taps while a change
            // is pending.
            SetAccountSelectedUI(v);
        }


        /// <summary>
        /// Sets the network error.
        /// </summary>
        private void SetNetworkError()
        {
            // Clearing CommonMethod here means this error display must be registered again before
            // it can run again.
            App.CommonMethod = null;
            ErrorHeader.Text = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
            ErrorText.Text = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
            ErrorBanner.IsVisible = true;
        }

        /// <summary>
        /// Resets the selected account.
        /// </summary>
        /// <param name="index">Index.</param>
        private void ResetSelectedAccount(int index)
        {
            // 0 undoes the pending change by moving the checkmark back to the original row; any
            // other value commits it.
            if (index == 0)
            {
                App.IsPreferredAccountChanged = false;
                SetAccountSelectedUI(SelectedAccount);
                App.delegatedMethod = null;
            }
            else
            {
                // The name comes from the view model's SelectedAcc and not from the tapped row; it
                // is passed to the caller before the page pops on the UI thread.
                var selectedAccID = preferredAccVM?.SelectedAcc.AccountName;
                action.Invoke(selectedAccID);
                Device.BeginInvokeOnMainThread(async () => await App.CustomNavigation.PopAsync());
            }
        }

        /// <summary>
        /// Sets the account selected UI.
        /// </summary>
        /// <param name="index">Index.</param>
        private void SetAccountSelectedUI(int index)
        {
            // While a change is pending, other taps are ignored until delegatedMethod clears the
            // flag.
            if (App.IsPreferredAccountChanged)
            {
                return;
            }
            else
            {
                // Registers the undo/commit handler, even when the tapped row is already the
                // selected one.
                App.delegatedMethod = ResetSelectedAccount;
                Guid selectedGuid = default(System.Guid);
                foreach (var child in MainStackLayout.Children)
                {
                    if (child.GetType() == typeof(StackLayout))
                    {
                        // Each row is a StackLayout whose first child is the image wrapper and
                        // whose first child is the checkmark image; separator BoxViews fail the
                        // type check and are skipped.
                        Image img = (Image)((StackLayout)((StackLayout)child).Children.ToList()[0]).Children.ToList()[0];
                        var array = img.ClassId.Split(';');
                        // Exactly the row with the matching index shows its checkmark, for example
                        // "image2" for index 2; all others are hidden.
                        if (array[0] == "image" + index.ToString())
                        {
                            selectedGuid = new Guid(array[1]);
                            img.IsVisible = true;
                        }
                        else
                        {
                            img.IsVisible = false;
                        }
                    }
                }

                // Tapping the current selection only redraws; the flag, the error hook and the
                // message are set only for a different row.
                if (SelectedAccount != index)
                {
                    App.IsPreferredAccountChanged = true;
                    App.CommonMethod = SetNetworkError;
                    Messenger.Default.Send<PrefferedAccountMessage>(new PrefferedAccountMessage { selectedGuid = selectedGuid });
                }

            }
        }

        /// <summary>
        /// String action message handler.
        /// </summary>
        /// <param name="message">Message.</param>
        private async void StringMessageActionHandler(ICustomMessage message)
        {
            // The overlay is hidden before navigating so it is not left open over this page.
            scroll.IsVisible = false;
            NavigationMessageHandler msgHandler = new NavigationMessageHandler();
            msgHandler.StringMessageActionHandler(message, false, Navigation, null);
        }

        /// <summary>
        /// Sets the menu visiblity.
        /// </summary>
        public void SetMenuVisiblity()
        {
            // With an empty navigation stack the menu is not toggled.
            if (Navigation.NavigationStack.Count == 0)
            {
                return;
            }
            scroll.RefreshMenuContent();
            // Each call refreshes the menu and flips it between shown and hidden.
            scroll.IsVisible = !scroll.IsVisible;
        }

        /// <summary>
        /// Resets the selected preferred account.
        /// </summary>
        /// <param name="index">Index.</param>
        private void ResetSelectedPreferredAccount(int index)
        {
            // 0 undoes the list selection; any other value commits it.
            if (index == 0)
            {

                if (preferredAccVM != null)
                {
                    if (preferredAccVM.SelectedAcc != null)
                    {
                        preferredAccVM.SelectedAcc.IsSelected = false;
                        // The earlier selection is restored and marked selected again;
                        // OldSelectedAcc may be null, in which case nothing ends up selected.
                        preferredAccVM.SelectedAcc = preferredAccVM.OldSelectedAcc;
                        if (preferredAccVM.SelectedAcc != null)
                            preferredAccVM.SelectedAcc.IsSelected = true;
                    }

                    // The view model's new-selection flag and the App-wide lock are both cleared,
                    // so the list accepts picks again.
                    preferredAccVM.IsNewSelected = false;
                    if (preferredAccVM.OldSelectedAcc != null)
                    {
                        preferredAccVM.OldSelectedAcc.IsSelected = true;
                    }
                }

                if (selectedItem != null)
                {
                    selectedItem.IsSelected = false;
                    selectedItem.IsNewlySelected = false;
                }

                App.delegatedMethod = null;
                App.IsPreferredAccountChanged = false;
            }
            else
            {
                // Both null-conditional steps make a missing view model or selection pass null to
                // the callback.
                var selectedAccID = preferredAccVM?.SelectedAcc?.AccountName;
                action.Invoke(selectedAccID);
                if (preferredAccVM != null)
                {
                    // The committed choice becomes the new baseline for later undos, and the
                    // visible list is cleared before the page pops.
                    preferredAccVM.OldSelectedAcc = preferredAccVM.SelectedAcc;
                    preferredAccVM.VisiblePreferredAccList = null;
                }
                Device.BeginInvokeOnMainThread(async () => await App.CustomNavigation.PopAsync());
            }
        }

        /// <summary>
        /// Event Handler for preferredAccList_ItemAppearing
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Arguments</param>
        private void preferredAccList_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            try
            {
                // Paging: when the last visible item appears and the visible list is still shorter
                // than the full list, more rows are loaded.
                var currentItem = (PreferredAccModel)e.Item;
                count++;
                if (currentItem.Equals(preferredAccVM.VisiblePreferredAccList.Result.Last()) && preferredAccVM.VisiblePreferredAccList.Result.Count != preferredAccVM.PreferredAccList.Result.Count)
                {
                    preferredAccVM.VisiblePreferredAccList = new NotifyTaskCompletion<ObservableCollection<PreferredAccModel>>(preferredAccVM.UpdateSelectedPreferredAccListData());
                }

                // Returning false makes the timer run once, two seconds after the item appeared.
                Device.StartTimer(TimeSpan.FromSeconds(2), () =>
                {
                    preferredAccVM.IsLoading = true;
                    preferredAccVM.IsUpdateTextVisible = false;
                    return false;
                });
            }
            catch (Exception)
            {
                // Any exception while paging shows the generic error on the view model instead of
                // the page banner.
                preferredAccVM.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                preferredAccVM.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                preferredAccVM.IsErrorVisible = true;
            }
        }

        /// <summary>
        /// Event Handler for preferredAccList_ItemSelected
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Arguments</param>
        void preferredAccList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var currentItem = (PreferredAccModel)e.SelectedItem;
                // Null selections, the current account (CompareTo equal to 0 means the same Guid)
                // and picks made while a change is pending are all ignored.
                if (currentItem != null && !currentItem.Id.CompareTo(preferredAccVM.SelectedAccountGuid).Equals(0) && !App.IsPreferredAccountChanged)
                {
                    if (preferredAccVM.SelectedAcc != null && preferredAccVM.SelectedAcc.Id == preferredAccVM.SelectedAccountGuid)
                    {
                        preferredAccVM.SelectedAcc.IsSelected = false;
                    }

                    if (preferredAccVM.OldSelectedAcc != null)
                    {
                        preferredAccVM.OldSelectedAcc.IsSelected = false;
                    }

                    // The old markers are cleared and the new item is flagged, but OldSelectedAcc
                    // is kept so ResetSelectedPreferredAccount can restore it.
                    currentItem.IsNewlySelected = true;
                    preferredAccVM.IsNewSelected = true;
                    preferredAccVM.SelectedAcc = currentItem;

                    // These statics lock further picks, register the error display and register
                    // the undo/commit handler until it runs.
                    App.IsPreferredAccountChanged = true;
                    App.CommonMethod = SetNetworkError;
                    App.delegatedMethod = ResetSelectedPreferredAccount;

                    Messenger.Default.Send<PrefferedAccountMessage>(new PrefferedAccountMessage { selectedGuid = currentItem.Id });
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported to the analytics service and the selection is otherwise
                // left as it was.
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
            }
        }
    }
}
