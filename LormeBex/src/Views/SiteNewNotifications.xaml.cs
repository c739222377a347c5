/*
 * Shows a site's new notifications in a list and lets a user with the event-managing permission
 * acknowledge them, either through a cell context action or by swiping a row left to reveal an
 * acknowledge option. The constructor builds the view model, starts the permission check and
 * prepares a network handler. OnAppearing and OnDisappearing attach and detach that handler so the
 * list reloads when the connection returns. The pan handler and resetListItemSwiped share the row
 * grids and offsets under one lock, and opening a row first closes the row opened before it.
 * Acknowledging closes the open row, marks the event viewed on the server, then runs the view
 * model's refresh command.
 */
#region Dependencies

using System;
using LormeBex.ViewModel;
using Xamarin.Forms;
using LormeBex.Helper.Common;
using System.Linq;
using LormeBex.Helper.Enum;
using Torlalor.PowerCommand.MobileClient.Models;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using LormeBex.Model;
using System.Globalization;
using LormeBex.Repository;
using System.Collections.ObjectModel;

#endregion
namespace LormeBex.Views
{
    /// <summary>
    /// This is SiteNewNotifications, it shows all the metadata and new notifications information of events for particular site.
    /// </summary>
    public partial class SiteNewNotifications : ContentPage, IMenuVisiblityHandler, IPageUtil
    {
        #region private variables

        #region private members

        /// <summary>
        /// Row content grids: listItemOld is the row recorded as swiped open, and listItemNew is
        /// the row under the current pan.
        /// </summary>
        private Grid listItemOld;
        private Grid listItemNew;
        /// <summary>
        /// Acknowledge option grids that sit beside listItemOld and listItemNew.
        /// </summary>
        private Grid acknowledgeOptionOld;
        private Grid acknowledgeOptionNew;
        /// <summary>
        /// The pan's sender grid; its first child is taken as the row content and its second as the
        /// acknowledge option.
        /// </summary>
        private Grid objGridNew;
        /// <summary>
        /// c1 holds the row content's AnchorX, read on each pan update and used as the closed
        /// position; resetListItemSwiped skips the old row while it is 0.
        /// </summary>
        private double c1;
        /// <summary>
        /// The last translation target: c1 when a row closes, -110 when it opens.
        /// </summary>
        private double c2;
        private double _gestureX { get; set; }
        private double _gestureY { get; set; }
        private bool IsSwipe { get; set; }
        private bool IsAuthorized;
        /// <summary>
        /// Set when a pan moves more than 20 vertically, so resetListItemSwiped closes the row
        /// under the pan.
        /// </summary>
        private bool IsScolled { get; set; }
        /// <summary>
        /// Must be true for resetListItemSwiped to close the recorded open row; that method clears
        /// it again.
        /// </summary>
        private bool IsSwipeToOpen { get; set; }
        /// <summary>
        /// Shared by the pan handler and resetListItemSwiped; the pan handler calls
        /// resetListItemSwiped while holding it, which works because a C# lock can be re-entered by
        /// the same thread.
        /// </summary>
        private readonly Object syncLock = new Object();
        private event Action<NetworkStatus> _handler;

        #endregion private members

        private SiteNewNotificationsViewModel viewModel;
        #endregion private variables


        /// <summary>
        /// Constructor of SiteNewNotifications
        /// </summary>
        public SiteNewNotifications(Guid SiteId, string siteName)
        {

            this.InitializeComponent();
            // Reports this screen to analytics with the site parameter.
            App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_LIST_NOTIFICATIONS_NEW, ScreenParams.SITE.ToString());
            NavigationPage.SetBackButtonTitle(this, "");
            menuControl.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            menuControl.IsVisible = false;
            menuControl.PageName = Helper.Enum.PageIdentifier.SiteNewNotificationsPage;
            // The coach-mark popup appears only while this stored property is true.
            if (App.PropertyModel.Get(Repository.PropertyEnum.IsMarkAsViewedCoachMarkPageVisible).Value)
            {
                DependencyService.Get<CustomControl.IDialogService>().ShowPopup((int)Helper.Enum.PopupType.SwipeToMarkAckCoachMark);
            }
            viewModel = new SiteNewNotificationsViewModel(SiteId, siteName);

            // The permission check is started without being awaited, so IsAuthorized stays false
            // until it completes and swipes handled before then get no acknowledge option; the
            // page is bound once it has answered, so each cell gets the option it is allowed.
            SetIsAuthorized(SiteId);
            // Offline shows the connection error. Any other status reloads only when the error on
            // display is the connection one, so other errors stay visible.
            _handler = ((param) =>
            {
                if (param.Equals(NetworkStatus.NotReachable))
                {
                    viewModel.ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    viewModel.ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    viewModel.IsErrorVisible = true;
                }
                else if (viewModel.ErrorHeader.Equals(Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")))
                {
                    RefreshDataOnNetworkChange();
                }
            });

            //Registering the menu action handler
            menuControl.PageAction = new Action<ICustomMessage>(StringMessageActionHandler);
            lstNotification.ItemTapped += LstNotification_ItemTapped;
            // Used for paging: see OnItemAppearing.
            lstNotification.ItemAppearing += OnItemAppearing;

        }

        //set authorized property used to check whether user has right access accesss.
        private async Task SetIsAuthorized(Guid SiteId)
        {
            try
            {
                // Checks only CanManageEvents; the result gates both the context action and the
                // swipe handler.
                IsAuthorized = await App.User.Sites.CheckPermissionAsync(SiteId, new[] { global::Torlalor.PowerCommand.MobileClient.Models.AccountPermissions.CanManageEvents });
            }
            catch (Exception)
            {
                // On failure IsAuthorized keeps its false value and the connection error is shown.
                viewModel.ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                viewModel.ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                viewModel.IsErrorVisible = true;
            }
            // Binding happens on both success and failure, and only after the check has finished.
            BindingContext = viewModel;
        }


        private void LstNotification_ItemTapped(object sender, ItemTappedEventArgs e)
        {

        }

        //OnItemAppearing
        void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            NotificationItemDetail item = e.Item as NotificationItemDetail;
            // Copies the list's current source so its last element can be compared with the
            // appearing item.
            ObservableCollection<NotificationItemDetail> items = new ObservableCollection<NotificationItemDetail>((sender as Helper.CustomControl.CustomListViewControl).ItemsSource as ObservableCollection<NotificationItemDetail>);
            // When the appearing item is the last one, the next page is requested; for example,
            // with 20 items loaded, the 20th appearing calls LoadMoreData.
            if (item == items.Last())
            {
                viewModel.LoadMoreData();
            }
        }

        //ForceOnAppearing
        public void ForceOnAppearing()
        {
            // Lets a host page run the handler attach and connection check without a real
            // appearance event.
            OnAppearing();
        }

        //OnAppearing
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (_handler != null || viewModel.DeviceNetwork != null)
            {
                // Removing before adding keeps repeated appearances from registering the handler
                // more than once.
                viewModel.DeviceNetwork.ReachabilityChanged -= _handler;
                viewModel.DeviceNetwork.ReachabilityChanged += _handler;
            }
            if (viewModel.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                viewModel.ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                viewModel.ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                viewModel.IsErrorVisible = true;
            }
            else if (viewModel.IsErrorVisible)
            {
                // Reloads only when an error was showing, so an ordinary return to the page does
                // not refetch.
                RefreshDataOnNetworkChange();
            }
        }

        /// <summary>
        /// Refresh data on network change
        /// </summary>
        private void RefreshDataOnNetworkChange()
        {
            // Hidden first and shown again if the device is still offline.
            viewModel.IsErrorVisible = false;
            if (!viewModel.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                // Closes any swiped row before the list it belongs to is replaced.
                resetListItemSwiped();
                // Wraps the load task so the binding picks up the collection when it completes.
                viewModel.SiteNotificationsList = new NotifyTaskCompletion<ObservableCollection<NotificationItemDetail>>(viewModel.SiteNotificationsData());
            }
            else
            {
                viewModel.IsErrorVisible = true;
            }
        }

        /// <summary>
        /// Handles the messages sent by the menu control
        /// </summary>
        /// <param name="message"></param>
        private async void StringMessageActionHandler(ICustomMessage message)
        {
            // The overlay menu is hidden before the message is handed on.
            menuControl.IsVisible = false;

            NavigationMessageHandler NavMessageHandler = new NavigationMessageHandler();
            // Passes this page's title, localized to the app's language preference.
            NavMessageHandler.StringMessageActionHandler(message, false, this.Navigation, Helper.ResourceData.AppData.ResourceManager.GetString("SiteNewNotifications_New", new CultureInfo(App.LanguagePreference)));

        }

        /// <summary>
        /// Adds the acknowledge context action to the cell when the user is authorized
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewCell_BindingContextChanged(object sender, EventArgs e)
        {
            try
            {
                // This is the page's BindingContext, not the cell's; it is set only after the
                // permission check, so cells bound before then get no action.
                base.OnBindingContextChanged();
                if (BindingContext == null)
                {
                    return;
                }
                ViewCell Cell = (ViewCell)sender;
                // Clears earlier actions so a cell that is bound again does not collect duplicate
                // acknowledge items.
                Cell.ContextActions.Clear();
                ViewCell cell = (ViewCell)sender;
                if (IsAuthorized == true)
                {
                    // The cell's item travels as CommandParameter, and OnAcknowledge reads it
                    // back.
                    var acknowledgeOption = new MenuItem { Text = LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("GeneratorSetNotificationsView_Acknowledge"), CommandParameter = cell.BindingContext };
                    acknowledgeOption.Clicked += OnAcknowledge;
                    cell.ContextActions.Add(acknowledgeOption);
                }
            }
            catch
            {
                // Failures are saved to the local exception store instead of being thrown.
                ExceptionModel exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "SwitchNotificationsViewModel:ViewCell_BindingContextChanged",
                    ExceptionMessage = "Exception occured in ViewCell_BindingContextChanged",
                    TimeStamp = DateTime.Now

                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
            }
        }

        //On disappear
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (viewModel.DeviceNetwork != null)
            {
                // Detaching here means the page does not react to network changes while hidden.
                viewModel.DeviceNetwork.ReachabilityChanged -= _handler;
            }
        }

        /// <summary>
        /// This function handles Acknowlege event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public async void OnAcknowledge(object sender, EventArgs e)
        {
            try
            {
                NotificationItemDetail item = null;
                // Matches exact types: MenuItem from the context action or Button, read from
                // CommandParameter. Any other sender leaves item null and returns.
                if (sender.GetType() == typeof(MenuItem))
                {
                    item = (sender as MenuItem).CommandParameter as NotificationItemDetail;
                }
                else if (sender.GetType() == typeof(Button))
                {
                    item = (sender as Button).CommandParameter as NotificationItemDetail;
                }

                if (item == null)
                {
                    return;
                }
                // The open row is closed before the server call.
                resetListItemSwiped();
                await App.User.Events.MarkViewedAsync(item.SiteId, item.SourceId, item.EventId);
                // Set again so that a later resetListItemSwiped can close a row that is still
                // recorded as old.
                IsSwipeToOpen = true;
                // Reloads the list so the acknowledged event's new state is shown.
                viewModel.RefreshCommand.Execute(true);
                App.DataAnalyticsServiceHandle.SendEvents(LormeBex.Helper.Enum.EventTags.EVENT_ACTION_NOTIFICATION, EventActions.ACKNOWLEDGEMENT);
            }
            catch (Exception)
            {
                ExceptionModel exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "SiteNewNotifications:OnAcknowledged",
                    ExceptionMessage = "Exception occured while Acknowleding event",
                    TimeStamp = DateTime.Now
                };
                // Any failure in the server call or refresh is logged here and not rethrown.
                App.ExceptionHandlerDatabase.Save(exceptionModel);
            }
        }

        //reset list item swiped
        private void resetListItemSwiped()
        {
            try
            {
                lock (syncLock)
                {
                    // The recorded row closes only when it exists, c1 is non-zero and
                    // IsSwipeToOpen is set.
                    if (listItemOld != null && c1 != 0 && acknowledgeOptionOld != null && IsSwipeToOpen)
                    {
                        IsSwipeToOpen = false;
                        c2 = c1;
                        // TranslateTo and FadeTo are not awaited, so the animations run on after
                        // this method returns.
                        listItemOld.TranslateTo(c2, 0, 100, Easing.Linear);
                        if (acknowledgeOptionOld.IsVisible)
                        {
                            acknowledgeOptionOld.WidthRequest = 0;
                            acknowledgeOptionOld.FadeTo(0, 700, Easing.Linear);
                            // The grid's grandparent is the list item whose IsAckEnabled flag
                            // marks a row as open; the pan handler reads that flag.
                            var obj = acknowledgeOptionOld.Parent.Parent as Helper.CustomControl.CustomListViewItem;
                            if (obj != null)
                            {
                                obj.IsAckEnabled = false;
                            }
                            // The old-row records are cleared only when the option was visible.
                            acknowledgeOptionOld.IsVisible = false;
                            acknowledgeOptionOld = null;
                            listItemOld = null;
                        }
                    }

                    // Vertical-scroll branch: closes the row under the current pan, whether or not
                    // it was open.
                    if (IsScolled)
                    {
                        IsScolled = false;
                        c2 = c1;
                        listItemNew.TranslateTo(c2, 0, 100, Easing.Linear);
                        acknowledgeOptionNew.WidthRequest = 0;
                        acknowledgeOptionNew.FadeTo(0, 700, Easing.Linear);
                        var obj = acknowledgeOptionNew.Parent.Parent as Helper.CustomControl.CustomListViewItem;
                        if (obj != null)
                        {
                            obj.IsAckEnabled = false;
                        }
                        acknowledgeOptionNew.IsVisible = false;
                        acknowledgeOptionOld = null;
                        listItemOld = null;
                    }

                }
            }
            catch (Exception) { }
        }

        //Swipe gesture 
        private async void OnSwipeGestureRecognizer(object sender, PanUpdatedEventArgs args)
        {
            try
            {
                // Users without the permission get no swipe behaviour at all.
                if (IsAuthorized)
                {
                    switch (args.StatusType)
                    {
                        case GestureStatus.Running:
                            {
                                try
                                {
                                    // TotalX and TotalY are measured from the start of the pan,
                                    // not from the previous update.
                                    _gestureX = args.TotalX;
                                    _gestureY = args.TotalY;
                                    lock (syncLock)
                                    {
                                        objGridNew = sender as Grid;
                                        var item = objGridNew.Parent as Helper.CustomControl.CustomListViewItem;
                                        // Relies on child order: index 0 is the row content and
                                        // index 1 is the acknowledge option.
                                        listItemNew = objGridNew.Children.ToList()[0] as Grid;
                                        acknowledgeOptionNew = objGridNew.Children.ToList()[1] as Grid;
                                        c1 = listItemNew.AnchorX;
                                        // A right move of more than 30 on an open row closes it;
                                        // for example, TotalX 45 with IsAckEnabled true slides the
                                        // row back to c1.
                                        if (_gestureX > 30 && item.IsAckEnabled)
                                        {
                                            c2 = c1;
                                            listItemNew.TranslateTo(c2, 0, 100, Easing.Linear);
                                            if (acknowledgeOptionNew.IsVisible)
                                            {
                                                acknowledgeOptionNew.WidthRequest = 0;
                                                acknowledgeOptionNew.FadeTo(0, 700, Easing.Linear);
                                                acknowledgeOptionNew.IsVisible = false;
                                            }
                                            // Clears the selected-item Guid once no row is open.
                                            App.selIndex = Guid.Empty;
                                            if (item != null)
                                            {
                                                item.IsAckEnabled = false;
                                            }
                                        }
                                        else if (_gestureX < -30 && !(item.IsAckEnabled))
                                        {
                                            // A left move of more than 30 on a closed row first
                                            // closes the previously opened row, then opens this
                                            // one.
                                            IsSwipeToOpen = true;
                                            resetListItemSwiped();
                                            // -110 matches the 110 width given to the option, so
                                            // the content slides left by exactly the option's
                                            // width.
                                            c2 = -110;
                                            listItemNew.TranslateTo(c2, 0, 100, Easing.Linear);
                                            if (!acknowledgeOptionNew.IsVisible)
                                            {
                                                acknowledgeOptionNew.WidthRequest = 110;
                                                acknowledgeOptionNew.IsVisible = true;
                                                acknowledgeOptionNew.FadeTo(1, 700, Easing.Linear);
                                                // Recorded as the old row so the next open, scroll
                                                // or acknowledge closes it.
                                                acknowledgeOptionOld = acknowledgeOptionNew;
                                                listItemOld = listItemNew;
                                            }
                                            // App.selIndex stores the Id of the item whose row is
                                            // open.
                                            App.selIndex = item.Id;
                                            if (item != null)
                                            {
                                                item.IsAckEnabled = true;
                                            }
                                        }
                                        // Runs on every update, so a pan that drifts past 20
                                        // vertically, such as TotalX -50 with TotalY 25, opens the
                                        // row and then closes it again as a scroll.
                                        if (_gestureY > 20 || _gestureY < -20)
                                        {
                                            IsScolled = true;
                                            resetListItemSwiped();
                                        }
                                    }
                                }
                                catch (Exception) { }
                            }
                            // Only the Running state is handled, so TotalX and TotalY are read
                            // while the pan moves.
                            break;
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Toggles the overlay menu, and does nothing while the navigation stack is empty.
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
