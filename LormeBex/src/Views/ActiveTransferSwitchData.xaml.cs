/*
 * Shows one transfer switch asset and lets the user switch between its Data, Nameplate and Events
 * views by setting visibility flags on a view model that is also the page's binding context. The
 * constructor builds that view model from the asset details and wires taps on five data rows. Each
 * row tap opens a detail page, and a shared flag stops a second navigation from starting while one
 * is running. A network reachability handler is attached in OnAppearing and removed in
 * OnDisappearing; it shows or clears a connection error. The fault reset flow asks for
 * confirmation in a different way on Android and on iOS, then fetches the asset's available
 * commands and sends the one named "faultreset".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torlalor.PowerCommand.MobileClient.Models;
using LormeBex.CustomControl;
using LormeBex.Helper.Common;
using LormeBex.Helper.CustomControl;
using LormeBex.Helper.Enum;
using LormeBex.Model;
using LormeBex.Modules.SwitchAcknowledged;
using LormeBex.Modules.SwitchAnnunciator;
using LormeBex.Modules.SwitchLoadSourceData;
using LormeBex.Modules.SwitchNotifications;
using LormeBex.Modules.SwitchSourceStatus;
using LormeBex.Repository;
using LormeBex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeBex.Views
{
  
    public partial class ActiveTransferSwitchData : ContentPage, IMenuVisiblityHandler, IPageUtil
    {
		public int AckCount { get; set; }
		public int NewCount { get; set; }
		/// <summary>
		/// Shared re-entry guard for all five row handlers. It is set before the first await and
		/// cleared after the push completes, so a second tap on any row during the 500 ms highlight
		/// delay or the push is ignored instead of opening a second page.
		/// </summary>
		public bool isRowAlredayTapped;
        /// <summary>
        /// Also assigned as BindingContext, so every visibility and error flag set on it reaches
        /// the XAML through bindings.
        /// </summary>
        private ActiveTransferSwitchViewModel transferSwitchData;
        private Guid _assetId;
        private Guid _siteId;
        private string _assetName;
        public Guid AssetId { get => _assetId; set => _assetId = value; }
        public Guid SiteId { get => _siteId; set => _siteId = value; }
        public string AssetName { get => _assetName; set => _assetName = value; }
        private AssetType AssetTypeGlobal;
        /// <summary>
        /// Starts empty in the constructor and is handed to NavigationMessageHandler whenever a
        /// menu action runs.
        /// </summary>
        public string AndroidTitle { get; set; }
        public SingleAssetDetails SingleAssetDetailsData { get; set; }

        /// <summary>
        /// InitializeComponent must run before menucontrol and the stack rows are touched, because
        /// those named elements are created by it. The page opens on the Data view, with Events and
        /// Nameplate hidden.
        /// </summary>
        public ActiveTransferSwitchData(SingleAssetDetails assetDetails, AssetType assetType = AssetType.ATS)
        {
            App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_SINGLE_ASSET_DATA, ScreenParams.ATS.ToString());
			AssetTypeGlobal = assetType;
            SiteId = assetDetails.SiteID;
            AssetId = assetDetails.AssetId;
            AssetName = assetDetails.AssetName;
            SingleAssetDetailsData = assetDetails;

            AndroidTitle = string.Empty;
            DependencyService.Get<IDialogService>();
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            // The menu overlay is black at 60% opacity and stays hidden until SetMenuVisiblity
            // toggles it.
            menucontrol.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            menucontrol.IsVisible = false;
            menucontrol.PageName = PageIdentifier.ActiveTransferSwitch;

            // The view model gets PageIdentifier.ActiveTransferSwitchData, while the menu above is
            // tagged with PageIdentifier.ActiveTransferSwitch.
            transferSwitchData = new ActiveTransferSwitchViewModel(assetDetails, PageIdentifier.ActiveTransferSwitchData, assetType);
            transferSwitchData.IsNotificationVisible = false;
            transferSwitchData.IsNamePlateVisible = false;
            transferSwitchData.IsTransferSwitchDataVisible = true;
            BindingContext = transferSwitchData;



            //Tap events for each of the Transfer Switch Data

            stackLoadData.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    OnLoadDataClicked();
                })
            });
            stackSource1.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    OnSource1Clicked();
                })
            });
            stackSource2.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    OnSource2Clicked();
                })
            });
            stackSourceStatus.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    OnSourceStatusClicked();
                })
            });
            stackAnnunciator.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    OnAnnunciatorClicked();
                })
            });

			// Broadcasts under a fixed message name so subscribers can react. OnAppearing sends
			// the same message when the device is online.
			BindingContextChanged += (sender, e) =>
			{
				MessagingCenter.Send<Page>(this, "BindingContextChanged.ActiveTransferSwitchViewModel");
				return;
			};

            //Network connection changed event
            _handler = (NetworkStatus param) =>
            {
                // Going offline fills the error header and text from asset resources and shows the
                // error. Coming back online refreshes only if the header shown is the connection
                // header, so errors of any other kind stay as they are.
                if (param.Equals(NetworkStatus.NotReachable))
                {
                    transferSwitchData.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    transferSwitchData.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    transferSwitchData.IsErrorVisible = true;
                }
                else
                {
                    // ErrorHeader may still be null here, so the static comparison is used.
                    if (string.Equals(transferSwitchData.ErrorHeader, GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader")))
                    {
                        RefreshDataOnNetworkChange();
                    }
                }
            };

            //kebab menu redirection to different pages
            menucontrol.PageAction = StringMessageActionHandler;
        }

        /// <summary>
        /// Hides the error, then checks the live status again and shows it again if the device is
        /// still unreachable. Header and text are left untouched, so a re-shown error keeps its
        /// earlier wording.
        /// </summary>
        private void RefreshDataOnNetworkChange()
        {
            transferSwitchData.IsErrorVisible = false;
            if (transferSwitchData.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                transferSwitchData.IsErrorVisible = true;
            }
        }

        /// <summary>
        /// After a matching segment value, exactly one of the three view flags is true. Any other
        /// value leaves the flags as they were. A null sender returns at once.
        /// </summary>
        public void GetAssetData(object sender, EventArgs args)
        {
            if (sender == null)
            {
                return;
            }
            SegmentedControl segmentedcontrol = sender as SegmentedControl;
            if (segmentedcontrol.SelectedValue.Equals("Events"))
            {
                transferSwitchData.IsNamePlateVisible = false;
                transferSwitchData.IsTransferSwitchDataVisible = false;
                transferSwitchData.IsNotificationVisible = true;
                return;
            }
            if (segmentedcontrol.SelectedValue.Equals("Nameplate"))
            {
                transferSwitchData.IsNotificationVisible = false;
                transferSwitchData.IsTransferSwitchDataVisible = false;
                transferSwitchData.IsNamePlateVisible = true;
                return;
            }
            if (segmentedcontrol.SelectedValue.Equals("Data"))
            {
                transferSwitchData.IsNotificationVisible = false;
                transferSwitchData.IsNamePlateVisible = false;
                transferSwitchData.IsTransferSwitchDataVisible = true;
                return;
            }
        }

        /// <summary>
        /// Highlights the row, waits in InActiveMenu, then navigates by asset type. For example,
        /// AssetType.MasterControl maps to SystemData and opens SwitchSourceStatusView, while any
        /// other type maps to LoadData and opens SwitchLoadSourceDataView.
        /// </summary>
        private async void OnLoadDataClicked()
        {
            if (isRowAlredayTapped)
            {
                return;
            }
            isRowAlredayTapped = true;
            this.stackLoadData.Focus();

            // The color RGB 79,112,145 marks the tapped row. The other four rows are cleared so
            // only one row looks selected.
            this.stackLoadData.BackgroundColor = Color.FromRgb(79, 112, 145);
            this.stackSource1.BackgroundColor = Color.Transparent;
            this.stackSource2.BackgroundColor = Color.Transparent;
            this.stackSourceStatus.BackgroundColor = Color.Transparent;
            this.stackAnnunciator.BackgroundColor = Color.Transparent;
            await InActiveMenu();

            var switchDataType = (transferSwitchData.AssetType == AssetType.MasterControl ? SwitchDataType.SystemData : SwitchDataType.LoadData);
            if (switchDataType == SwitchDataType.LoadData)
            {
                await Navigation.PushAsync(new SwitchLoadSourceDataView(AssetId, switchDataType, transferSwitchData.AssetType));
            }
            else if (switchDataType == SwitchDataType.SystemData)
            {
                await Navigation.PushAsync(new SwitchSourceStatusView(AssetId, transferSwitchData.AssetType, SwitchDataType.SystemData));
            }
            isRowAlredayTapped = false;
        }

        /// <summary>
        /// Same highlight, delay and guard pattern as the load data row, opening
        /// SwitchLoadSourceDataView for Source1.
        /// </summary>
        private async void OnSource1Clicked()
        {
            if (isRowAlredayTapped)
            {
                return;
            }
            isRowAlredayTapped = true;

            this.stackLoadData.BackgroundColor = Color.Transparent;
            this.stackSource1.BackgroundColor = Color.FromRgb(79, 112, 145);
            this.stackSource2.BackgroundColor = Color.Transparent;
            this.stackSourceStatus.BackgroundColor = Color.Transparent;
            this.stackAnnunciator.BackgroundColor = Color.Transparent;
            await InActiveMenu();
            await Navigation.PushAsync(new SwitchLoadSourceDataView(AssetId, SwitchDataType.Source1, transferSwitchData.AssetType));
            isRowAlredayTapped = false;
        }

        /// <summary>
        /// Like the Source1 row, but passes SwitchDataType.Source2.
        /// </summary>
        private async void OnSource2Clicked()
        {
            if (isRowAlredayTapped)
            {
                return;
            }
            isRowAlredayTapped = true;

            this.stackLoadData.BackgroundColor = Color.Transparent;
            this.stackSource1.BackgroundColor = Color.Transparent;
            this.stackSource2.BackgroundColor = Color.FromRgb(79, 112, 145);
            this.stackSourceStatus.BackgroundColor = Color.Transparent;
            this.stackAnnunciator.BackgroundColor = Color.Transparent;

			await InActiveMenu();
			await Navigation.PushAsync(new SwitchLoadSourceDataView(AssetId, SwitchDataType.Source2, transferSwitchData.AssetType));
            isRowAlredayTapped = false;
        }

        /// <summary>
        /// Opens SwitchSourceStatusView with SourceStatus, which is the same view the MasterControl
        /// load data row uses with SystemData.
        /// </summary>
        private async void OnSourceStatusClicked()
        {
            if (isRowAlredayTapped)
            {
                return;
            }
            isRowAlredayTapped = true;

            this.stackLoadData.BackgroundColor = Color.Transparent;
            this.stackSource1.BackgroundColor = Color.Transparent;
            this.stackSource2.BackgroundColor = Color.Transparent;
            this.stackSourceStatus.BackgroundColor = Color.FromRgb(79, 112, 145);
            this.stackAnnunciator.BackgroundColor = Color.Transparent;
            await InActiveMenu();
            await Navigation.PushAsync(new SwitchSourceStatusView(AssetId, transferSwitchData.AssetType, SwitchDataType.SourceStatus));
            isRowAlredayTapped = false;
        }

        /// <summary>
        /// Opens SwitchAnnunciatorView. It receives no SwitchDataType, only the asset id and type.
        /// </summary>
        private async void OnAnnunciatorClicked()
        {
            if (isRowAlredayTapped)
            {
                return;
            }
            isRowAlredayTapped = true;

            this.stackLoadData.BackgroundColor = Color.Transparent;
            this.stackSource1.BackgroundColor = Color.Transparent;
            this.stackSource2.BackgroundColor = Color.Transparent;
            this.stackSourceStatus.BackgroundColor = Color.Transparent;
            this.stackAnnunciator.BackgroundColor = Color.FromRgb(79, 112, 145);
            await InActiveMenu();
            await Navigation.PushAsync(new SwitchAnnunciatorView(AssetId, transferSwitchData.AssetType));
            isRowAlredayTapped = false;
        }

        /// <summary>
        /// The 500 ms delay keeps the highlight visible before navigation. Afterwards all five rows
        /// are set to black, not transparent, so this is what they show when the user returns.
        /// </summary>
        private async System.Threading.Tasks.Task InActiveMenu()
        {
            await System.Threading.Tasks.Task.Delay(500);
            this.stackSource2.BackgroundColor = Color.Black;
            this.stackLoadData.BackgroundColor = Color.Black;
            this.stackSource1.BackgroundColor = Color.Black;
            this.stackSourceStatus.BackgroundColor = Color.Black;
            this.stackAnnunciator.BackgroundColor = Color.Black;
            return;
        }

		/// <summary>
		/// Lets other code rerun the appearing logic, including the reachability check and the
		/// count reload, without the page being shown again.
		/// </summary>
		public void ForceOnAppearing()
		{
			OnAppearing();
		}

		/// <summary>
		/// The handler is removed before it is added, so repeated calls, such as through
		/// ForceOnAppearing, never attach it twice. Removing a delegate that is not attached has no
		/// effect on the event. When offline, the method returns early and skips the broadcast and
		/// the count reload.
		/// </summary>
		protected override void OnAppearing()
        {
            base.OnAppearing();
            if (_handler != null || transferSwitchData.DeviceNetwork != null)
            {
                transferSwitchData.DeviceNetwork.ReachabilityChanged -= _handler;
                transferSwitchData.DeviceNetwork.ReachabilityChanged += _handler;
            }
            if (transferSwitchData.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                transferSwitchData.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                transferSwitchData.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                transferSwitchData.IsErrorVisible = true;
                return;
            }
            else
            {
                if (transferSwitchData.IsErrorVisible)
                {
                    RefreshDataOnNetworkChange();
                }
            }
			// Reached only when online.
			MessagingCenter.Send<Page>(this, "BindingContextChanged.ActiveTransferSwitchViewModel");
			// Reloads the acknowledged count each time the page appears.
			transferSwitchData.acknowledgedHeaderTemplate.TaskHeaderNotificationCount = new NotifyTaskCompletion<string>(transferSwitchData.GetNotificationCount(false));
        }

        /// <summary>
        /// Returning true swallows the hardware back press while the header is busy, so the page
        /// cannot be left mid-load.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (transferSwitchData.IsHeaderBusy)
            {
                return true;
            }
            return base.OnBackButtonPressed();
        }
        /// <summary>
        /// Detaching stops a hidden page from reacting to reachability changes. OnAppearing
        /// attaches the handler again.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (transferSwitchData.DeviceNetwork != null)
            {
                transferSwitchData.DeviceNetwork.ReachabilityChanged -= _handler;
            }

        }
        /// <summary>
        /// Clearing SelectedItem lets the same row be tapped again. Navigation happens only on
        /// Android or iOS. "New" needs a non-null count result and NewCount above zero, and
        /// "Acknowledged" needs AckCount above zero, so empty lists open nothing.
        /// </summary>
        async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            ListView list = sender as ListView;
            HeaderTemplate header = list.SelectedItem as HeaderTemplate;
            list.SelectedItem = null;
            switch (header.HeaderTag)
            {
                case "New":
                    if (transferSwitchData.newNotificationHeaderTemplate.TaskHeaderNotificationCount.Result != null && transferSwitchData.NewCount > 0)
                    {
                        if (Device.OS == TargetPlatform.Android)
                        {
                            await Navigation.PushAsync(new SwitchNotificationsView(AssetId, SiteId));
                        }
                        else if (Device.OS == TargetPlatform.iOS)
                        {
                            await Navigation.PushAsync(new SwitchNotificationsView(AssetId, SiteId));
                        }
                    }
                    break;
                case "Acknowledged":

                    if (transferSwitchData.AckCount > 0)
                    {
                        if (Device.OS == TargetPlatform.Android)
                        {
                            await Navigation.PushAsync(new SwitchAcknowledgedView(AssetId));
                        }
                        else if (Device.OS == TargetPlatform.iOS)
                        {
                            await Navigation.PushAsync(new SwitchAcknowledgedView(AssetId));
                        }
                    }
                    break;
            }
        }

		/// <summary>
		/// Any exception from the prompt is stored in ExceptionHandlerDatabase with an origin, a
		/// message and a timestamp, instead of escaping this async void handler.
		/// </summary>
		public async void OnFaultResetClicked(object sender, EventArgs args)
		{
			try
			{
				await DisplayfaultReset();
			}
			catch (Exception)
			{
				ExceptionModel exceptionObject = new ExceptionModel
				{
					ExceptionOrigin = "ActiveTransferSwitch.xaml.cs:OnFaultResetClicked",

					ExceptionMessage = "Exception occured while sending faultreset command",

					TimeStamp = DateTime.Now
				};
				App.ExceptionHandlerDatabase.Save(exceptionObject);
			}
		}

		/// <summary>
		/// Assigns the service field used later by OKFaultAction, CancelFaultAction and the finally
		/// block of ExecuteFaultReset. The prompt is a resource string followed by AssetName and "
		/// ? ".
		/// </summary>
		async System.Threading.Tasks.Task DisplayfaultReset()
		{


			service = DependencyService.Get<IDialogService>();
			string title = "";
			string faultResetConfirmationMessage = GetResourceData.GetResourceValueFromAppData("Send_Fault_Reset_Command") + AssetName + " ? ";
			string send = GetResourceData.GetResourceValueFromAppData("Send");
			string cancel = GetResourceData.GetResourceValueFromAppData("Cancel");


			// On Android the dialog does not block. The outcome arrives through OKFaultAction or
			// CancelFaultAction.
			if (Device.OS == TargetPlatform.Android)
			{
				service.ShowConfirmDialog(faultResetConfirmationMessage, title, send, cancel, OKFaultAction, CancelFaultAction);
			}
			else if (Device.OS == TargetPlatform.iOS)
			{
				try
				{
					// The cancel text is passed in the accept slot and the send text in the cancel
					// slot. Choosing Send therefore returns false, for example, and only false
					// goes on to send the command.
					var answer = await this.DisplayAlert(null, faultResetConfirmationMessage, cancel, send);
					if (!answer)
					{
						// Shows a sending notice built from two resource strings and the asset
						// name. ExecuteFaultReset dismisses it in its finally block.
						service.Alert((GetResourceData.GetResourceValueFromAppData("Notification_Message4")) + (GetResourceData.GetResourceValueFromAppData("Notification_Message5")) + AssetName, 800);
						await ExecuteFaultReset(answer);
					}				
				}
				catch (Exception)
				{

					ExceptionModel exceptionObject = new ExceptionModel
					{
						ExceptionOrigin = "ActiveTransferSwitch.xaml.cs:DisplayfaultReset",

						ExceptionMessage = "Exception occured while showing popup for FaultReset",

						TimeStamp = DateTime.Now
					};
					App.ExceptionHandlerDatabase.Save(exceptionObject);
				}

			}
		}

		/// <summary>
		/// Android Send callback. It passes false because ExecuteFaultReset treats false as
		/// confirmed, matching the reversed iOS buttons.
		/// </summary>
		async void OKFaultAction()
		{
			try
			{
				service.Alert((GetResourceData.GetResourceValueFromAppData("Notification_Message4")) + (GetResourceData.GetResourceValueFromAppData("Notification_Message5")) + AssetName, 800);
				await ExecuteFaultReset(false);
			}
			catch (Exception)
			{

				ExceptionModel exceptionObject = new ExceptionModel
				{
					ExceptionOrigin = "ActiveTransferSwitch.xaml.cs:DisplayfaultReset",

					ExceptionMessage = "Exception occured while showing popup for FaultReset",

					TimeStamp = DateTime.Now
				};
				App.ExceptionHandlerDatabase.Save(exceptionObject);
			}
		}

		/// <summary>
		/// Android Cancel callback. It only closes the dialog and sends nothing.
		/// </summary>
		void CancelFaultAction()
		{
			service.DismissAlert();
		}

		/// <summary>
		/// Only answer == false sends. The command is chosen by a case-insensitive match, so
		/// "FaultReset" and "faultreset" both qualify, and the first match wins. Failures are
		/// logged rather than thrown. The finally block dismisses the alert whenever service has
		/// been set.
		/// </summary>
		async System.Threading.Tasks.Task ExecuteFaultReset(bool answer)
		{
			try
			{
				if (!answer)
				{
					List<CommandModel> availableCommands = await App.User.Assets.GetAvailableCommandsAsync(AssetId);
					await App.User.Assets.SendCommandAsync(this.AssetId, availableCommands.FirstOrDefault(x => x.CommandString.ToLower().Equals("faultreset")));

				}
			}
			catch (Exception)
			{
				ExceptionModel exceptionObject = new ExceptionModel
				{
					ExceptionOrigin = "ActiveTransferSwitch.xaml.cs:ExecuteFaultReset",

					ExceptionMessage = "Exception occured while getting all available commands",

					TimeStamp = DateTime.Now
				};
				App.ExceptionHandlerDatabase.Save(exceptionObject);

			}
			finally
			{
				if (service != null)
					 service.DismissAlert();
			}
			return;
		}

		/// <summary>
		/// Null until DisplayfaultReset runs for the first time. After that it holds the dialog
		/// service for the callbacks.
		/// </summary>
		IDialogService service;

		/// <summary>
		/// Event handler that hides the menu overlay.
		/// </summary>
		private void HideMenu(object sender, EventArgs e)
		{
			menucontrol.IsVisible = false;
		}

		/// <summary>
		/// Hides the overlay before delegating, so the menu is closed whatever page the message
		/// leads to. The static IsEntered flag is passed along with the navigation stack and title.
		/// </summary>
		private async void StringMessageActionHandler(ICustomMessage message)
		{
			menucontrol.IsVisible = false;
			NavigationMessageHandler messageHandler = new NavigationMessageHandler();
			messageHandler.StringMessageActionHandler(message, IsEntered, this.Navigation, AndroidTitle);
		}

		/// <summary>
		/// Holds the single reachability lambda assigned in the constructor. The same delegate
		/// instance is used for every += and -=, which is what lets the removals match.
		/// </summary>
		private event Action<NetworkStatus> _handler;
		/// <summary>
		/// Toggles the overlay. It does nothing when the navigation stack is empty.
		/// </summary>
		public void SetMenuVisiblity()
		{
			if (Navigation.NavigationStack.Count == 0)
				return;
			else
			{
				menucontrol.IsVisible = !menucontrol.IsVisible;
				return;
			}
		}

		/// <summary>
		/// Static, so its value is shared by every instance of this page.
		/// </summary>
		public static bool IsEntered { get; set; }


	}
}
