/*
 * Lists the notifications of one asset on a site, loading more as the last row scrolls into view.
 * A user with the manage-events permission can acknowledge a notification through a cell context
 * action or through a panel revealed by swiping a row left. The swipe handler and
 * resetListItemSwiped share the open-row fields under one lock: a left pan records a row as open,
 * and a later pan, a vertical drag or an acknowledge closes it again. Acknowledging marks the
 * event viewed through App.User.Events and refreshes the list. A reachability handler, attached
 * only while the page is visible, shows a connection error when the network drops and reloads the
 * list when it returns.
 */
using System;
using System.Linq;
using LormeBex.CustomControl;
using LormeBex.Helper.Common;
using LormeBex.Helper.CustomControl;
using LormeBex.Helper.Enum;
using LormeBex.Model;
using LormeBex.Repository;
using LormeBex.ViewModel;
using Torlalor.PowerCommand.MobileClient.Models;
using LormeBex.Helper.ResourceData;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace LormeBex.Modules.SwitchNotifications
{
    public partial class SwitchNotificationsView : ContentPage, IMenuVisiblityHandler, IPageUtil
    {
        /// <summary>
        /// listItemOld and acknowledgeOptionOld hold the content grid and acknowledge panel of the
        /// row recorded as swiped open, or null. The New pair and objGridNew belong to the row
        /// under the current pan, whose grid has its content as child 0 and its acknowledge panel
        /// as child 1.
        /// </summary>
        Grid listItemOld, listItemNew, acknowledgeOptionOld, acknowledgeOptionNew, objGridNew;
        /// <summary>
        /// c1 takes the AnchorX of the panned row's content and is the offset rows slide back to
        /// when closed; c2 is the offset passed to the last TranslateTo, which is -110 when a row
        /// opens.
        /// </summary>
        double c1, c2;
        bool IsAuthorized;
        private double _gestureX
        {
            get;
            set;
        }
        private double _gestureY
        {
            get;
            set;
        }
        private bool IsSwipe
        {
            get;
            set;
        }
        /// <summary>
        /// Set when a pan moves more than 20 units vertically; it tells resetListItemSwiped to
        /// close the row under the current pan.
        /// </summary>
        private bool IsScolled
        {
            get;
            set;
        }
        /// <summary>
        /// Must be true for resetListItemSwiped to close the recorded open row; the reset clears it
        /// once it does.
        /// </summary>
        private bool IsSwipeToOpen
        {
            get;
            set;
        }
        /// <summary>
        /// Serializes the pan handler and resetListItemSwiped over the shared row fields. The pan
        /// handler calls the reset while already holding this lock, which works because a C# lock
        /// is reentrant on the same thread.
        /// </summary>
        readonly object syncLock = new object();
        SwitchNotificationsViewModel viewModel;
        public SwitchNotificationsView(Guid AssetId, Guid SiteId)
        {
            InitializeComponent();
            App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_LIST_NOTIFICATIONS_NEW, ScreenParams.ATS.ToString());
            NavigationPage.SetBackButtonTitle(this, "");
            // The coach-mark popup for swipe to acknowledge is shown only while that stored
            // property is true.
            if (App.PropertyModel.Get(PropertyEnum.IsMarkAsViewedCoachMarkPageVisible).Value == true)
            {
                DependencyService.Get<IDialogService>().ShowPopup((int)PopupType.SwipeToMarkAckCoachMark);
            }
            viewModel = new SwitchNotificationsViewModel(AssetId, SiteId);
            // This runs without awaiting. Until the permission check completes, IsAuthorized is
            // false, so no swipe acknowledge is offered; the page is bound once it has answered,
            // so each tile gets the context-menu acknowledge the user is allowed.
            SetIsAuthorized(SiteId);
            // The menu overlay is black at 60 percent opacity and starts hidden; SetMenuVisiblity
            // toggles it.
            menuControl.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            menuControl.IsVisible = false;
            menuControl.PageName = PageIdentifier.SwitchNotifications;
            // Subscribed in OnAppearing and removed in OnDisappearing. Going offline shows the
            // connection error; coming back reloads the list only when the connection error is the
            // one on screen, so other errors stay visible.
            _handler = param =>
            {
                if (param.Equals(NetworkStatus.NotReachable))
                {
                    viewModel.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    viewModel.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    viewModel.IsErrorVisible = true;
                }
                else
                {
                    if (viewModel.ErrorHeader.Equals(GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")))
                    {
                        RefreshDataOnNetworkChange();
                    }
                }

            };
            loadData.ItemSelected += LoadData_ItemSelected;
            loadData.ItemAppearing += OnItemAppearing;
        }
        /// <summary>
        /// If the permission call throws, IsAuthorized keeps its false value and the connection
        /// error is shown. The binding context is set in both cases, so the list still loads.
        /// </summary>
        private async void SetIsAuthorized(Guid SiteId)
        {
            try
            {
                IsAuthorized = await App.User.Sites.CheckPermissionAsync(SiteId, new[] { AccountPermissions.CanManageEvents });
            }
            catch (Exception ex)
            {
                viewModel.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                viewModel.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                viewModel.IsErrorVisible = true;
            }
            BindingContext = viewModel;
        }
        private void LoadData_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

        }
        /// <summary>
        /// Expects a ViewCell as sender and runs when that cell's item is set, including when a
        /// cell is reused for another item.
        /// </summary>
        private void ViewCell_BindingContextChanged(object sender, EventArgs e)
        {
            try
            {
                base.OnBindingContextChanged();
                if (BindingContext == null)
                {
                    return;
                }
        
                var viewCell = (ViewCell)sender;
                // Clearing first keeps a reused cell from collecting one more acknowledge action
                // on every binding.
                viewCell.ContextActions.Clear();

                // Only users with the manage-events permission get the acknowledge action. Its
                // CommandParameter carries the cell's item, which OnAcknowledge reads back.
                if (IsAuthorized)
                {
                    var menuItemAcknowledge = new MenuItem
                    {
                        Text = GetResourceData.GetResourceValueFromAppData("GeneratorSetNotificationsView_Acknowledge"),
                        CommandParameter = viewCell.BindingContext
                    };
                    menuItemAcknowledge.Clicked += OnAcknowledge;
                    viewCell.ContextActions.Add(menuItemAcknowledge);
                }
            }
            catch
            {
                // Failures are not rethrown; a record with this origin text and the local time is
                // saved to the exception database.
                var exceptionResult = new ExceptionModel { ExceptionOrigin = "SwitchNotificationsViewModel:ViewCell_BindingContextChanged", ExceptionMessage = "Exception occured in ViewCell_BindingContextChanged", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exceptionResult);
            }
        }

        /// <summary>
        /// Triggers paging: when the item that appears is the last one in the list's items, the
        /// view model loads the next batch.
        /// </summary>
        private void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            NotificationItemDetail item = e.Item as NotificationItemDetail;
            // ItemsSource must be an ObservableCollection<NotificationItemDetail>; with another
            // type the as cast gives null and the copy constructor throws ArgumentNullException.
            var list = new ObservableCollection<NotificationItemDetail>(((CustomListViewControl)sender).ItemsSource as ObservableCollection<NotificationItemDetail>);
            if (item == list.Last())
            {
                this.viewModel.LoadMoreData();
            }
        }
        /// <summary>
        /// Hides the error and replaces the bound list with a new NotifyTaskCompletion wrapping a
        /// fresh fetch of the active notifications.
        /// </summary>
        private void RefreshDataOnNetworkChange()
        {
            viewModel.IsErrorVisible = false;
            viewModel.TransferSwitchNotificationsList = new NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>>(
                                                                viewModel.GetActiveTransferSwitchNotificationsData());
        }
        #region Events
        private event Action<NetworkStatus> _handler;

        /// <summary>
        /// Detaches the reachability handler so it does not run while the page is hidden.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (_handler != null || viewModel.DeviceNetwork != null)
            {
                viewModel.DeviceNetwork.ReachabilityChanged -= _handler;
            }
            // When offline, the connection error is set before leaving; otherwise the static
            // RefreshEventCounts callback runs if one is assigned.
            if (viewModel.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                viewModel.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                viewModel.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                viewModel.IsErrorVisible = true;
            }
            else
            {
                ActiveTransferSwitchViewModel.RefreshEventCounts?.Invoke();
            }
        }

        /// <summary>
        /// Calls only the base OnAppearing, so the reachability subscription and the menu
        /// PageAction set in this class's override are not applied.
        /// </summary>
        public void ForceOnAppearing()
        {
            base.OnAppearing();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (viewModel.DeviceNetwork != null)
            {
                viewModel.DeviceNetwork.ReachabilityChanged += _handler;
            }
            // The menu control reports its actions through this callback, which is set again on
            // each appearance.
            menuControl.PageAction = StringMessageActionHandler;
        }
        /// <summary>
        /// Hides the menu and hands the message to NavigationMessageHandler with the static
        /// IsEntered flag, the navigation stack and this page's title localized for
        /// App.LanguagePreference. IsEntered is passed by value, so the call cannot change it here.
        /// </summary>
        async void StringMessageActionHandler(ICustomMessage message)
        {
            menuControl.IsVisible = false;
            NavigationMessageHandler navHandler = new NavigationMessageHandler();            
            navHandler.StringMessageActionHandler(message, IsEntered, Navigation, AppData.ResourceManager.GetString("SiteNewNotifications_New", new System.Globalization.CultureInfo(App.LanguagePreference)));
        }


        #endregion Events
        /// <summary>
        /// Event Handler for Acknowledge.
        /// If the cell is swiped towards left to show the acknowledge menu item and the user clicks 
        /// the same item acknowledges the particular event.
        /// </summary>
        public async void OnAcknowledge(object sender, EventArgs e)
        {
            try
            {
                NotificationItemDetail mi = null;
                // The type checks are exact: the item comes from a context-action MenuItem or from
                // a Button's CommandParameter. A subclass of either, any other sender, or a
                // parameter that is not a NotificationItemDetail gives null, and the method
                // returns.
                if (sender.GetType() == typeof(MenuItem))
                {
                    mi = ((MenuItem)sender).CommandParameter as NotificationItemDetail;
                }
                else if (sender.GetType() == typeof(Button))
                {
                    mi = ((Button)sender).CommandParameter as NotificationItemDetail;
                }

                if (mi == null)
                {
                    return;
                }
                // Any row still open is slid closed under the swipe lock before the server call.
                resetListItemSwiped();
                // The refresh below starts only after this call completes; if the call throws, no
                // refresh runs and the failure is logged.
                await App.User.Events.MarkViewedAsync(mi.SiteId, mi.SourceId, mi.EventId);
                // Left true so the next reset can close a row that is still recorded as open.
                IsSwipeToOpen = true;
                viewModel.RefreshCommand.Execute(true);
                App.DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_ACTION_NOTIFICATION, EventActions.ACKNOWLEDGEMENT);
            }
            catch (Exception)
            {
                var exceptionResult = new ExceptionModel { ExceptionOrigin = "SwitchNotificationsViewModel:OnAcknowledged", ExceptionMessage = "Exception occured while Acknowleding event", TimeStamp = DateTime.Now };
                App.ExceptionHandlerDatabase.Save(exceptionResult);
            }
        }
        /// <summary>
        /// For Preventing Entering into Page Twice
        /// </summary>
        public static bool IsEntered { get; set; } = false;

        /// <summary>
        /// reset  for scrolling, if there is action swipe left, swipe right 
        /// or any other allowed menu-item is enabled.
        /// In the same swipe handler it is resetting.
        /// </summary>
        private void resetListItemSwiped()
        {
            try
            {
                lock (syncLock)
                {
                    // Closes the recorded open row only when a swipe-open or an acknowledge
                    // requested it and c1 is nonzero. The references are cleared only if the panel
                    // was visible, so a hidden panel leaves them set.
                    if (listItemOld != null && c1 != 0 && acknowledgeOptionOld != null && IsSwipeToOpen)
                    {
                        IsSwipeToOpen = false;
                        c2 = c1;
                        listItemOld.TranslateTo(c2, 0, 100, Easing.Linear);
                        if (acknowledgeOptionOld.IsVisible)
                        {
                            acknowledgeOptionOld.WidthRequest = 0;
                            acknowledgeOptionOld.FadeTo(0, 700, Easing.Linear);
                            // The panel's grandparent is the CustomListViewItem; clearing
                            // IsAckEnabled lets that row be swiped open again.
                            var listItem = (CustomListViewItem)acknowledgeOptionOld.Parent.Parent;
                            if (listItem != null)
                            {
                                listItem.IsAckEnabled = false;
                            }
                            acknowledgeOptionOld.IsVisible = false;
                            acknowledgeOptionOld = null;
                            listItemOld = null;
                        }
                    }

                    // Vertical movement closes the row under the current pan rather than the
                    // recorded one, then forgets the recorded row.
                    if (IsScolled)
                    {

                        IsScolled = false;
                        c2 = c1;
                        listItemNew.TranslateTo(c2, 0, 100, Easing.Linear);
                        acknowledgeOptionNew.WidthRequest = 0;
                        acknowledgeOptionNew.FadeTo(0, 700, Easing.Linear);
                        var listItem = (CustomListViewItem)acknowledgeOptionNew.Parent.Parent;
                        if (listItem != null)
                        {
                            listItem.IsAckEnabled = false;
                        }
                        acknowledgeOptionNew.IsVisible = false;
                        acknowledgeOptionOld = null;
                        listItemOld = null;

                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Swipe handler to enable the menu-item and set the position of the selected list/cell
        /// </summary>
        private async void OnSwipeGestureRecognizer(object sender, PanUpdatedEventArgs args)
        {
            // Unauthorized users get no swipe behavior. Only Running updates are handled, and each
            // one re-evaluates the total offsets measured from the start of the pan.
            if (IsAuthorized)
            {
                try
                {
                    switch (args.StatusType)
                    {
                        case GestureStatus.Running:
                            {
                                try
                                {
                                    _gestureX = args.TotalX;
                                    _gestureY = args.TotalY;
                                    lock (syncLock)
                                    {
                                        // Expects the panned Grid to sit directly in a
                                        // CustomListViewItem and to have the content grid and the
                                        // acknowledge grid as its first two children; otherwise a
                                        // cast or the index fails and the update is dropped.
                                        objGridNew = (Grid)sender;
                                        var listItem = (CustomListViewItem)objGridNew.Parent;
                                        listItemNew = (Grid)objGridNew.Children.ToList()[0];
                                        acknowledgeOptionNew = (Grid)objGridNew.Children.ToList()[1];
                                        c1 = listItemNew.AnchorX;
                                        // The horizontal threshold is 30 units. Example: TotalX 40
                                        // on an open row slides it back to c1, hides the panel,
                                        // clears App.selIndex and marks the row closed; TotalX -40
                                        // on a closed row opens it.
                                        if (_gestureX > 30 && listItem.IsAckEnabled)
                                        {
                                            c2 = c1;
                                            listItemNew.TranslateTo(c2, 0, 100, Easing.Linear);
                                            if (acknowledgeOptionNew.IsVisible)
                                            {
                                                acknowledgeOptionNew.WidthRequest = 0;
                                                acknowledgeOptionNew.FadeTo(0, 700, Easing.Linear);
                                                acknowledgeOptionNew.IsVisible = false;
                                            }
                                            App.selIndex = Guid.Empty;
                                            if (listItem != null)
                                            {
                                                listItem.IsAckEnabled = false;
                                            }
                                        }
                                        else if (_gestureX < -30 && listItem.IsAckEnabled == false)
                                        {
                                            // Setting the flag before the reset makes the reset
                                            // slide back the previously opened row before this one
                                            // opens.
                                            IsSwipeToOpen = true;
                                            resetListItemSwiped();
                                            // Slides the content 110 units left and widens the
                                            // hidden panel to the same 110 so it fills the gap,
                                            // fading it in over 700 ms. This row then becomes the
                                            // recorded open row.
                                            c2 = -110;
                                            listItemNew.TranslateTo(c2, 0, 100, Easing.Linear);
                                            if (!acknowledgeOptionNew.IsVisible)
                                            {
                                                acknowledgeOptionNew.WidthRequest = 110;
                                                acknowledgeOptionNew.IsVisible = true;
                                                acknowledgeOptionNew.FadeTo(1, 700, Easing.Linear);
                                                acknowledgeOptionOld = acknowledgeOptionNew;
                                                listItemOld = listItemNew;

                                            }
                                            // App.selIndex records the open row's Id; it is reset
                                            // to Guid.Empty when the row is swiped closed.
                                            App.selIndex = listItem.Id;
                                            if (listItem != null)
                                            {
                                                listItem.IsAckEnabled = true;
                                            }

                                        }

                                        // A vertical move beyond 20 units either way counts as
                                        // scrolling. For example, TotalX -40 with TotalY 25 first
                                        // opens the row, and this step then closes it again in the
                                        // same update.
                                        if (_gestureY > 20 || _gestureY < -20)
                                        {
                                            IsScolled = true;
                                            resetListItemSwiped();
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {

                                }
                                break;
                            }
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// Toggles the menu overlay; does nothing when the navigation stack is empty.
        /// </summary>
        public void SetMenuVisiblity()
        {
            if (Navigation.NavigationStack.Count == 0)
            {
                return;
            }
            menuControl.IsVisible = !menuControl.IsVisible;
        }
    }
}
