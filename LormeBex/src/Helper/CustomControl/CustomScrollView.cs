/*
 * Builds a half-transparent overlay that holds a drop-down menu list and turns a tapped item into
 * a message for the host page. The items depend on the current account. SetMenuItems runs from the
 * constructor and again from RefreshMenuContent, and each run replaces all of the content. The
 * host must set PageName, which chooses the message type, and PageAction, since a tap is dropped
 * while PageAction is null. Tapping anywhere outside the menu hides the overlay. Failures during a
 * tap are saved through App.ExceptionHandlerDatabase rather than thrown.
 */
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using LormeBex.Repository;
using LormeBex.ViewModel;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace LormeBex.Helper.CustomControl
{
	public class CustomScrollView : Grid
	{
		#region Clicked Events

		/// <summary>
		/// Identifies the hosting page; NavigateToPage switches on it to choose which message class
		/// to build.
		/// </summary>
		private PageIdentifier _pageName;

		public PageIdentifier PageName
		{
			get { return _pageName; }
			set { _pageName = value; }
		}

		/// <summary>
		/// Static, so one value is shared by every overlay instance.
		/// </summary>
		private static bool _isVisibleMenu;

		public static bool IsVisibleMenu
		{
			get { return _isVisibleMenu; }
			set { _isVisibleMenu = value; }
		}
		/// <summary>
		/// Receives the message built for a tapped item; while it is null, taps do nothing.
		/// </summary>
		public Action<ICustomMessage> PageAction { get; set; }

		public CustomScrollView()
		{
			// Black at 50% alpha dims the page underneath the menu.
			BackgroundColor = new Color(0, 0, 0, 0.5);
			this.SetMenuItems();
		}

		/// <summary>
		/// Added to set the MenuItems dynamically on the main page
		/// </summary>
		private void SetMenuItems()
		{
			// Item count and list height go together. With a preferred account, a multi-site
			// account gets five items at height 222 and a single-site account gets four at 182.
			// With no preferred account, only the sign-off item remains, at height 44.
			List<MenuViewModel> list = new List<MenuViewModel>();
			CustomMenuListView menuView = new CustomMenuListView { HeightRequest = 182, WidthRequest = 220 };
			if (App.PreferredAccountName != null)
			{
				//multi site account contain 5 menu item, single site = 4
				if (!App.IsSingleSiteAccount)
				{
					// Site status comes first and appears only for multi-site accounts; this
					// branch also swaps in the taller list.
					list.Add(new MenuViewModel { MenuText = PageNameSetter.GetNavPageName(NavigationPageEnum.SiteStatus), ImageName = "MenuArrowDefault.png" });
					menuView = new CustomMenuListView { HeightRequest = 222, WidthRequest = 220 };
				}

				list.Add(new MenuViewModel { MenuText = PageNameSetter.GetNavPageName(NavigationPageEnum.AllSites), ImageName = "MenuArrowDefault.png" });
				list.Add(new MenuViewModel { MenuText = PageNameSetter.GetNavPageName(NavigationPageEnum.Settings), ImageName = "MenuArrowDefault.png" });
				list.Add(new MenuViewModel { MenuText = PageNameSetter.GetNavPageName(NavigationPageEnum.ContactTorlalor), ImageName = "MenuArrowDefault.png" });
			}
			else
			{
				menuView = new CustomMenuListView { HeightRequest = 44, WidthRequest = 220 };
			}

			// Sign-off is added in every case and is always the last item, with its own icon.
			list.Add(new MenuViewModel { MenuText = PageNameSetter.GetNavPageName(NavigationPageEnum.SignOff), ImageName = "SignOutIcon.png" });
			menuView.ItemsSource = list;

			menuView.HorizontalOptions = LayoutOptions.EndAndExpand;
			menuView.VerticalOptions = LayoutOptions.Start;
			menuView.BackgroundColor = Color.Black;
			menuView.SeparatorVisibility = SeparatorVisibility.Default;
			menuView.SeparatorColor = Color.White;

			// Two-row host grid: row 0 sizes itself to the menu, and row 1 takes the remaining
			// height.
			var colGridView = new Grid();
			colGridView.RowSpacing = 0;
			var dataTemplate = new DataTemplate(typeof(MenuViewCell));
			menuView.ItemTemplate = dataTemplate;
			// Each row renders a MenuViewCell bound to one MenuViewModel, and a tap goes to
			// NavigateToPage.
			menuView.ItemTapped += NavigateToPage;

			
			GridLength buttonHeight = new GridLength(10, GridUnitType.Star);
			RowDefinition row1 = new RowDefinition { Height = GridLength.Auto };
			colGridView.RowDefinitions.Add(row1);

			RowDefinition row2 = new RowDefinition();
			row2.Height = buttonHeight;
			colGridView.RowDefinitions.Add(row2);

			// Transparent buttons catch taps outside the menu and both hide the overlay. The top
			// one sits behind the menu in row 0, and the bottom one fills row 1.
			Button topButton = new Button { BackgroundColor = Color.Transparent };
			Button bottomButton = new Button { BackgroundColor = Color.Transparent };

			Grid.SetRow(bottomButton, 1);
			Grid.SetRow(topButton, 0);

			colGridView.Children.Add(bottomButton);
			colGridView.Children.Add(topButton);

			// Added after the top button, so it is drawn above it in the shared row and receives
			// its own taps.
			colGridView.Children.Add(menuView);
			Grid.SetRow(menuView, 0);

			// Clearing first keeps a refresh from stacking a second host grid over the old one.
			Children.Clear();
			this.Children.Add(colGridView);

			topButton.Clicked += MenuHideClicked;
			bottomButton.Clicked += MenuHideClicked;
		}

		/// <summary>
		/// Rebuilds the items, since the account values that shape the list are read only while
		/// building.
		/// </summary>
		public void RefreshMenuContent()
		{
			SetMenuItems();
		}

		/// <summary>
		/// Hides the overlay and resets App.IsLoggedOff to false.
		/// </summary>
		private void MenuHideClicked(object sender, EventArgs e)
		{
			IsVisible = false;
			App.IsLoggedOff = false;
		}
		/// <summary>
		/// Gets the page to navigate according to the menu item selected
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void NavigateToPage(object sender, ItemTappedEventArgs e)
		{
			try
			{
				if (PageAction == null)
				{
					return;
				}
				// The tapped row is read from the list's SelectedItem. Its MenuText is sent both
				// as text and as the enum looked up from that text.
				ListView listView = sender as ListView;
				MenuViewModel vm = listView.SelectedItem as MenuViewModel;

				// Each page gets its own message class. Many detail pages share
				// SelectMenuPageMessage, AppSettings and PreferredAccount share
				// AppSettingsMessage, and ExerciseScheduler reuses GenSetMessage. A PageName with
				// no case sends nothing, but the row is still reset.
				switch (PageName)
				{
					case PageIdentifier.SingleSiteAssets:
						PageAction.Invoke(new SingleSiteMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.AssetStatus:
						PageAction.Invoke(new AssetStatusMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.GeneratorSet:
						PageAction.Invoke(new GenSetMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.Sensor:
						// Sensor messages carry only the menu text.
						PageAction.Invoke(new SensorMessage { Message = vm.MenuText });
						break;
					case PageIdentifier.ActiveTransferSwitch:
						PageAction.Invoke(new ActiveTransferSwitchMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.AppSettings:
					case PageIdentifier.PreferredAccount:
						PageAction.Invoke(new AppSettingsMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.TorlalorContactDetail:
						PageAction.Invoke(new SelectMenuPageMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.TorlalorPrivacyPolicy:
						PageAction.Invoke(new PrivacyPolicyMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.NoFaultsPage:
						PageAction.Invoke(new NoFaultsPageMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.OfflinePage:
						PageAction.Invoke(new SelectMenuPageMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.WarningPage:
						PageAction.Invoke(new WarningPageMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.FaultsPage:
						PageAction.Invoke(new FaultsPageMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.GeneratorSetNotifications:
						PageAction.Invoke(new SelectMenuPageMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.GeneratorSetAcknowledged:
						PageAction.Invoke(new SelectMenuPageMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.GeneratorSetEngine:
						PageAction.Invoke(new GeneratorSetEnginePageMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.GeneratorSetAlternator:
						PageAction.Invoke(new GeneratorSetAlternatorPageMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.GeneratorSetAnnunciator:
						PageAction.Invoke(new GeneratorSetAnnunciatorPageMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.SwitchAcknowledged:
						PageAction.Invoke(new SelectMenuPageMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.SwitchNotifications:
						PageAction.Invoke(new SelectMenuPageMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.SwitchLoadData:
						PageAction.Invoke(new SelectMenuPageMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.SwitchAnnunciator:
						PageAction.Invoke(new SelectMenuPageMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.SwitchSource1:
						PageAction.Invoke(new SelectMenuPageMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.SwitchSource2:
						PageAction.Invoke(new SelectMenuPageMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.SwitchSourceStatus:
						PageAction.Invoke(new SelectMenuPageMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.SiteNewNotificationsPage:
						PageAction.Invoke(new SelectMenuPageMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.SiteAcknowledgedPage:
						PageAction.Invoke(new SelectMenuPageMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.AnalogSensorsPage:
						PageAction.Invoke(new SelectMenuPageMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.DiscreteSensorsPage:
						PageAction.Invoke(new SelectMenuPageMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
					case PageIdentifier.ExerciseScheduler:
						PageAction.Invoke(new GenSetMessage { Message = vm.MenuText, MessageAsEnum = PageNameSetter.GetNavPageEnum(vm.MenuText) });
						break;
				}

				//Reset the status to default.
				vm.ImageName = "MenuArrowDefault.png";
				// Clearing the selection keeps the tapped row from staying highlighted.
				listView.SelectedItem = null;
			}
			catch (Exception)
			{
				// Any exception from the lookup or the callback ends the tap here and is not
				// rethrown. It is recorded with the current time, and the selection reset above is
				// skipped.
				ExceptionModel emodel = new ExceptionModel
				{
					ExceptionOrigin = "CustomSrcollView:NavigateToPage",
					ExceptionMessage = "Exception occured during navigation to particular page",
					TimeStamp = System.DateTime.Now
				};
				App.ExceptionHandlerDatabase.Save(emodel);
			}
		}
		#endregion

	}
}
