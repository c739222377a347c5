/*
 * Shows a paged list of a generator set's notifications and lets an authorized user acknowledge
 * each one, either from a cell's context action or by swiping a tile left to reveal an acknowledge
 * option. The constructor builds the view model and starts a permission check; the page is bound
 * only after that check returns, so cell setup and swipes see the final IsAuthorized value.
 * OnAppearing and OnDisappearing subscribe and unsubscribe a reachability handler that shows a
 * connection error or reloads the list. The swipe handler and resetListItemSwiped share the tile
 * fields under one lock, so that at most one tile stays open at a time.
 */
namespace LormeBex.Modules.GeneratorSetNotifications
{
    #region INCLUDES
    using System;
    using System.Linq;
    using System.Collections.ObjectModel;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using LormeBex.Model;
    using LormeBex.Helper.Common;
    using LormeBex.Repository;
    using LormeBex.Helper.ResourceData;
    using LormeBex.Helper.Enum;
    using System.Linq;
    using Xamarin.Forms.PlatformConfiguration;
    using Torlalor.PowerCommand.MobileClient.Models;
    using Torlalor.PowerCommand.MobileClient.Clients;
    using LormeBex.ViewModel;
    #endregion
    /// <summary>
    /// This Page lists the notifications of a generator set
    /// </summary>
    public partial class GeneratorSetNotificationsView : Xamarin.Forms.ContentPage, IMenuVisiblityHandler, IPageUtil
    {
        #region Private Veriables
        /// <summary>
        /// Created in the constructor and set as BindingContext only after the permission check
        /// completes.
        /// </summary>
        private GeneratorSetNotificationsViewModel viewModel;
        /// <summary>
        /// The tile and acknowledge panel that were last swiped open; resetListItemSwiped closes
        /// them before another tile opens.
        /// </summary>
        private Grid listItemOld;
        private Grid listItemNew;
        /// <summary>
        /// The Old pair is cleared only after its acknowledge panel has been hidden, so a tile
        /// whose panel is already hidden keeps its references until the next reset.
        /// </summary>
        private Grid acknowledgeOptionOld;
        private Grid acknowledgeOptionNew;
        /// <summary>
        /// The Grid being panned right now; its first child is the tile content and its second
        /// child is the acknowledge panel.
        /// </summary>
        private Grid objGridNew;
        public static bool IsEntered { get; set; }
        private double _gestureX { get; set; }
        private double _gestureY { get; set; }
        /// <summary>
        /// c1 is the resting translation, read from the tile's AnchorX on each pan update; c2 is
        /// the target passed to TranslateTo.
        /// </summary>
        private double c1;
        private double c2;
        /// <summary>
        /// Built in the constructor and attached to DeviceNetwork.ReachabilityChanged only while
        /// the page is shown.
        /// </summary>
        private event Action<NetworkStatus> _handler;
        /// <summary>
        /// Set to true by a left swipe or after an acknowledge; it allows resetListItemSwiped to
        /// close the previously opened tile.
        /// </summary>
        private bool IsSwipe { get; set; }
        /// <summary>
        /// Set by a vertical pan so that resetListItemSwiped closes the tile currently under the
        /// finger.
        /// </summary>
        private bool IsScolled { get; set; }
        private bool IsSwipeToOpen { get; set; }
        /// <summary>
        /// The synchronizes access to shared resources.
        /// </summary>
        private readonly object syncLock = new object();
        /// <summary>
        /// Stays false until CheckPermissionAsync returns true; while false, no context action is
        /// added and pan gestures are ignored.
        /// </summary>
        private bool IsAuthorized;
        #endregion
        /// <summary>
        /// Initializes the component and Binding Context
        /// </summary>
        public GeneratorSetNotificationsView(Guid AssetId, Guid SiteId, bool IsArrow = false)
        {
            InitializeComponent();
            if (IsArrow)
            {
                // The page name is reported with an ARROW or GENSET parameter, depending on how
                // the page was opened.
                App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_LIST_NOTIFICATIONS_NEW, ScreenParams.ARROW.ToString());
            }
            else
            {
                App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_LIST_NOTIFICATIONS_NEW, ScreenParams.GENSET.ToString());
            }
            NavigationPage.SetBackButtonTitle(this, "");
            // The coach mark popup is shown only while this stored property is true.
            if (App.PropertyModel.Get(PropertyEnum.IsMarkAsViewedCoachMarkPageVisible).Value)
            {
                DependencyService.Get<CustomControl.IDialogService>().ShowPopup(2);
            }
            viewModel = new GeneratorSetNotificationsViewModel(AssetId, SiteId, IsArrow);
            // This runs without being awaited; it binds the page once the permission check has
            // answered, so each tile gets the acknowledge context action the user is allowed.
            SetIsAuthorized(SiteId);
            // The menu overlay is 60% opaque black and starts hidden; SetMenuVisiblity toggles it.
            menuControl.BackgroundColor = Color.FromRgba(0.0, 0.0, 0.0, 0.6);
            menuControl.IsVisible = false;
            menuControl.PageName = PageIdentifier.GeneratorSetNotifications;
            _handler = (param) =>
            {
                // When the network drops, the connection error is shown. When it comes back, the
                // list is reloaded only if the current error is that connection error, so other
                // errors stay on screen.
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

        // Checks the Acknowledge event permission of the user
        async void SetIsAuthorized(Guid SiteId)
        {
            try
            {
                // Any exception leaves IsAuthorized false and shows the connection error.
                // BindingContext is still assigned afterwards, so the list binds either way.
                IsAuthorized = await App.User.Sites.CheckPermissionAsync(SiteId, AccountPermissions.CanManageEvents);
            }
            catch (Exception ex)
            {
                viewModel.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                viewModel.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                viewModel.IsErrorVisible = true;
            }
            BindingContext = viewModel;
        }

        void LoadData_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
        }

        /// <summary>
        /// method to set the context actions of a notification cell
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewCell_BindingContextChanged(object sender, EventArgs e)
        {
            try
            {
                // Returns early while the page has no BindingContext, which is the case until
                // SetIsAuthorized has finished.
                base.OnBindingContextChanged();
                if (BindingContext == null)
                {
                    return;
                }
                var viewCell = (ViewCell)sender;
                // Existing actions are cleared first, so a cell that is bound again does not
                // collect duplicate acknowledge items.
                if (viewCell.ContextActions != null)
                {
                    viewCell.ContextActions.Clear();
                }
                if (IsAuthorized)
                {
                    // The menu item carries the cell's own item as CommandParameter; OnAcknowledge
                    // reads it back from there.
                    var acknowledgeOption = new MenuItem { Text = GetResourceData.GetResourceValueFromAppData("GeneratorSetNotificationsView_Acknowledge"), CommandParameter = viewCell.BindingContext };
                    acknowledgeOption.Clicked += OnAcknowledge;
                    viewCell.ContextActions.Add(acknowledgeOption);
                }
            }
            catch
            {
                // Failures are not rethrown; they are saved to the local exception database with a
                // fixed origin and message.
                var excptn = new ExceptionModel{ ExceptionOrigin = "SwitchNotificationsViewModel:ViewCell_BindingContextChanged",
                    ExceptionMessage = "Exception occured in ViewCell_BindingContextChanged",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(excptn);
            }
        }

        // Load the Next Page data
        private void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Paging starts when the appearing item is the same object as the last item in the
            // list's source, compared by reference on a copy of that collection.
            var item = e.Item as NotificationItemDetail;
            var dataSource = new ObservableCollection<NotificationItemDetail>(((LormeBex.Helper.CustomControl.CustomListViewControl)sender).ItemsSource as ObservableCollection<NotificationItemDetail>);
            if (item == dataSource.Last()) // check if last element
            {
                viewModel.LoadMoreData();
            }
        }

        // Retry call for notifications Data
        private void RefreshDataOnNetworkChange()
        {
            viewModel.IsErrorVisible = false;
            // Replaces the list binding with a new task wrapper around a fresh fetch, which
            // restarts loading from the view model.
            viewModel.GeneratorSetNotificationsList = new NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>>(viewModel.GetGeneratorSetNotificationsData());
        }

        // Handles the disappearing event
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (viewModel.DeviceNetwork != null)
            {
                // Removing the handler here pairs with the subscription in OnAppearing, so a page
                // that is not shown does not react to network changes.
                viewModel.DeviceNetwork.ReachabilityChanged -= _handler;
            }
            // Asks the generator set screen to refresh its event count when this page is left, if
            // that callback is set.
            GenSetDataViewModel.RefreshEventsCount?.Invoke();
        }

        // Handles the messages from other pages
        private async void StringMessageActionHandler(ICustomMessage message)
        {
            menuControl.IsVisible = false;
            var msgHandler = new NavigationMessageHandler();
            // Delegates navigation to NavigationMessageHandler, passing the IsEntered flag and a
            // label read in the user's preferred language culture.
            msgHandler.StringMessageActionHandler(message, IsEntered, Navigation, AppData.ResourceManager.GetString("SiteNewNotifications_New",
                                                                                                                    new System.Globalization.CultureInfo(App.LanguagePreference)));
        }

        /// <summary>
        /// Forces the on appearing.
        /// </summary>
        public void ForceOnAppearing()
        {
            // Calls only the base implementation, so the reachability subscription, network check
            // and PageAction setup in the override below do not run.
            base.OnAppearing();
        }

        // Handles the appearing event
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (_handler != null || viewModel.DeviceNetwork != null)
            {
                viewModel.DeviceNetwork.ReachabilityChanged += _handler;
            }
            // The menu's page action is wired only when the device is online; offline, the
            // connection error is shown instead.
            if (viewModel.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                viewModel.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                viewModel.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                viewModel.IsErrorVisible = true;
            }
            else
            {
                menuControl.PageAction = StringMessageActionHandler;
            }
        }

        // Handle Acknowledge(pinwheel)
        public async void OnAcknowledge(object sender, EventArgs e)
        {
            try
            {
                NotificationItemDetail details = null;
                // The sender must be exactly a MenuItem or a Button; any other sender, or a
                // parameter that is not a NotificationItemDetail, ends the method with no action.
                if (sender.GetType() == typeof(MenuItem))
                {
                    details = (sender as MenuItem).CommandParameter as NotificationItemDetail;
                }
                else if ((sender.GetType() == typeof(Button)))
                {
                    details = (sender as Button).CommandParameter as NotificationItemDetail;
                }
                if (details == null) return;
                //set all sliders to zero
                resetListItemSwiped();
                await App.User.Events.MarkViewedAsync(details.SiteId, details.SourceId, details.EventId);
                // Marked true after the server call, so the next reset can close any tile left
                // open. The list is then refreshed to reflect the viewed state.
                IsSwipeToOpen = true;
                viewModel.RefreshCommand.Execute(true);
                App.DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_ACTION_NOTIFICATION, EventActions.ACKNOWLEDGEMENT);
            }
            catch (Exception ex)
            {
                // Errors from the server call or refresh are not shown to the user; they are only
                // saved to the exception database.
                var excptn = new ExceptionModel
                {
                    ExceptionOrigin = "GeneratorNotificaionsView:OnAcknowledged",
                    ExceptionMessage = "Exception occured while Acknowleding event",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(excptn);
            }
        }

        // Resets all notification tiles to original position
        void resetListItemSwiped()
        {
            try
            {
                // C# locks can be re-entered on the same thread, so this call also works from
                // inside the lock taken by OnSwipeGestureRecognizer.
                lock (syncLock)
                {
                    // The old tile closes only if it exists, a resting position was recorded, and
                    // IsSwipeToOpen is set; this flag is cleared so the close happens once.
                    if (listItemOld != null && c1 != 0.0 && acknowledgeOptionOld != null && IsSwipeToOpen)
                    {
                        IsSwipeToOpen = false;
                        c2 = c1;
                        // Moves the tile back to the resting translation c1, then collapses and
                        // fades the panel and clears the cell's IsAckEnabled flag through its
                        // grandparent.
                        listItemOld.TranslateTo(c2, 0.0, 100, Easing.Linear);
                        if (acknowledgeOptionOld.IsVisible)
                        {
                            acknowledgeOptionOld.WidthRequest = 0;
                            acknowledgeOptionOld.FadeTo(0, 700, Easing.Linear);
                            var customlistitem = (LormeBex.Helper.CustomControl.CustomListViewItem)acknowledgeOptionOld.Parent.Parent;
                            if (customlistitem != null)
                            {
                                customlistitem.IsAckEnabled = false;
                            }
                            acknowledgeOptionOld.IsVisible = false;
                            acknowledgeOptionOld = null;
                            listItemOld = null;
                        }
                    }
                    // After a vertical pan, the tile under the finger (the New pair) is closed in
                    // the same way as the old one above.
                    if (IsScolled)
                    {
                        IsScolled = false;
                        c2 = c1;
                        listItemNew.TranslateTo(c2, 0.0, 100, Easing.Linear);
                        acknowledgeOptionNew.WidthRequest = 0;
                        acknowledgeOptionNew.FadeTo(0, 700, Easing.Linear);
                        var customlistitem = (LormeBex.Helper.CustomControl.CustomListViewItem)acknowledgeOptionNew.Parent.Parent;
                        if (customlistitem != null)
                        {
                            customlistitem.IsAckEnabled = false;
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

        // Handles the Pan Gesture
        private async void OnSwipeGestureRecognizer(object sender, PanUpdatedEventArgs args)
        {
            try
            {
                if (IsAuthorized)
                {
                    // Only Running updates are handled, so the tile moves while the finger is
                    // still down; a gesture that ends does not move any tile.
                    switch (args.StatusType)
                    {
                        case GestureStatus.Running:
                            try
                            {
                                // TotalX and TotalY are measured from where the pan started, so
                                // the ±30 and ±20 thresholds apply to the whole drag.
                                _gestureX = (args.TotalX);
                                _gestureY = (args.TotalY);
                                lock (syncLock)
                                {
                                    objGridNew = (Grid)sender;
                                    // The panned Grid's parent is expected to be a
                                    // CustomListViewItem whose IsAckEnabled flag records whether
                                    // this tile is open.
                                    var customlistitem = (LormeBex.Helper.CustomControl.CustomListViewItem)objGridNew.Parent;
                                    listItemNew = (Grid)objGridNew.Children.ToList()[0];
                                    acknowledgeOptionNew = (Grid)objGridNew.Children.ToList()[1];
                                    c1 = (listItemNew.AnchorX);
                                    // Right swipe
                                    if (_gestureX > 30 && customlistitem.IsAckEnabled)
                                    {
                                        c2 = c1;
                                        listItemNew.TranslateTo(c2, 0.0, 100, Easing.Linear);
                                        if (acknowledgeOptionNew.IsVisible)
                                        {
                                            acknowledgeOptionNew.WidthRequest = 0;
                                            acknowledgeOptionNew.FadeTo(0, 700, Easing.Linear);
                                            acknowledgeOptionNew.IsVisible = false;
                                        }
                                        App.selIndex = new Guid();
                                        if (customlistitem != null)
                                        {
                                            customlistitem.IsAckEnabled = false;
                                        }
                                    }
                                    // Left swipe
                                    if (_gestureX < -30 && !customlistitem.IsAckEnabled)
                                    {
                                        IsSwipeToOpen = true;
                                        resetListItemSwiped();
                                        // WidthRequest is read before it is set to 110 below. For
                                        // example, if AnchorX is 0.5 and WidthRequest is already
                                        // 110, the target is 0.5 - 110 - 10 = -119.5.
                                        c2 = (acknowledgeOptionNew.WidthRequest);
                                        c2 = ((c1 - c2) - 10);
                                        listItemNew.TranslateTo(c2, 0.0, 100, Easing.Linear);
                                        if (!acknowledgeOptionNew.IsVisible)
                                        {
                                            acknowledgeOptionNew.WidthRequest = 110;
                                            acknowledgeOptionNew.IsVisible = true;
                                            acknowledgeOptionNew.FadeTo(1, 700, Easing.Linear);
                                            acknowledgeOptionOld = acknowledgeOptionNew;
                                            listItemOld = listItemNew;
                                        }
                                        // App.selIndex records the Id of the tile that was just
                                        // opened.
                                        App.selIndex = customlistitem.Id;
                                        if (customlistitem != null)
                                        {
                                            customlistitem.IsAckEnabled = true;
                                        }
                                    }
                                    // A vertical drag of more than 20 units either way is taken as
                                    // scrolling and closes the tile being panned.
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

        public void SetMenuVisiblity()
        {
            // Does nothing when the navigation stack is empty; otherwise each call flips the
            // overlay's visibility.
            if (Navigation.NavigationStack.Count == 0)
            {
                return;
            }
            menuControl.IsVisible = !menuControl.IsVisible;
        }
    }
}
