/*
 * A settings page that lets the user choose metric or imperial units, showing a check mark image
 * beside the current choice. When the page appears it loads the profile into InfoModel and shows
 * the mark from its UseMetric value. A tap on either row is ignored until InfoModel is loaded and
 * while the network is unreachable. Otherwise SaveUseMetricAsync writes the choice to the profile,
 * and only on success are the marks switched and the caller's callback invoked with the new value.
 */
using System;
using LormeBex.Repository;
using System.Threading.Tasks;
using Torlalor.PowerCommand.MobileClient.Models;
using Xamarin.Forms;
using LormeBex.ViewModels;
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;


namespace LormeBex.Views
{
    public partial class UnitOfMeasure : ContentPage, IMenuVisiblityHandler, IPageUtil
    {
        /// <summary>
        /// On NotReachable this fills the view model's error header and text from resource data and
        /// shows the error; any other status leaves them unchanged.
        /// </summary>
        private event Action<NetworkStatus> _handler;

        public ProfileInfoModel InfoModel { get; set; }

        /// <summary>
        /// Callback from the constructor argument, invoked with true after a metric save succeeds
        /// and with false after an imperial save succeeds.
        /// </summary>
        private Action<bool> action { get; set; }

        /// <summary>
        /// Serves as the binding context; its DeviceNetwork is asked for the connection state
        /// before either save.
        /// </summary>
        private UnitsOfMeasureViewModel unitmeasure = new UnitsOfMeasureViewModel();

        public UnitOfMeasure(Action<bool> callBackSettings)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            this.action = callBackSettings;
            BindingContext= null;
            BindingContext = unitmeasure;
            // Each row is made tappable by a gesture recognizer whose command calls the matching
            // click method.
            stackMetric.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () => { await OnMetricClicked(); })

            });

            stackImperial.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => { OnImperialClicked(); })

            });

            _handler = param =>
            {
                if (param.Equals(NetworkStatus.NotReachable))
                {
                    unitmeasure.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    unitmeasure.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    unitmeasure.IsErrorVisible = true;
                }
            };
        }

        public void ForceOnAppearing()
        {
            // Calls only the base page's OnAppearing, not the override below, so the profile is
            // not reloaded and the check marks are not reset.
            base.OnAppearing();
        }

        protected override async void OnAppearing()
        {

            base.OnAppearing();
            await SetUnit();
        }

        private async Task SetUnit()
        {
            try
            {
                // If this call throws, InfoModel keeps its earlier value, which is null on a first
                // load, so both tap handlers then do nothing.
                InfoModel = await App.User.Profile.GetProfileAsync();

                // A null UseMetric is shown as imperial, the same as false.
                if (InfoModel.UseMetric != null)
                {
                    if (InfoModel.UseMetric.Value)
                    {
                        metricimage.IsVisible = true;
                        imperialimage.IsVisible = false;
                    }
                    else
                    {
                        imperialimage.IsVisible = true;
                        metricimage.IsVisible = false;
                    }
                }
                else
                {
                    imperialimage.IsVisible = true;
                    metricimage.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                // The failure is logged to the exception database and not rethrown, so the check
                // marks keep whatever state they had.
                var exceptionModel = new ExceptionModel
                {

                    ExceptionOrigin = "UnitsOfMeasureViewModel:SetUnit",
                    ExceptionMessage = "Exception occured while setting Units",
                    TimeStamp = DateTime.Now
                };

                App.ExceptionHandlerDatabase.Save(exceptionModel);
            }

        }

        public async Task OnMetricClicked()
        {
            // With no loaded profile there is nothing to send, so the tap is ignored.
            if (InfoModel != null)
            {
                if (!unitmeasure.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    // The analytics event is sent before the save, so it is recorded even when the
                    // save then fails.
                    App.DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_ACTION_SETTINGS__CHANGE_UOM, EventActions.Metric);
                    // The callback runs and the check mark changes only after the save succeeds.
                    if (!await SaveUseMetricAsync(true, "UnitOfMeasure:OnMetricClicked"))
                        return;
                    metricimage.IsVisible = true;
                    imperialimage.IsVisible = false;
                    this.action.Invoke(true);
                }
            }
        }

        public async Task OnImperialClicked()
        {
            if (InfoModel != null)
            {
                if (!unitmeasure.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    App.DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_ACTION_SETTINGS__CHANGE_UOM, EventActions.Imperial);
                    var viewmodel = new UnitsOfMeasureViewModel();
                    // As for metric, the check mark and callback follow a successful save only.
                    if (!await SaveUseMetricAsync(false, "UnitOfMeasure:OnImperialClicked"))
                        return;
                    imperialimage.IsVisible = true;
                    metricimage.IsVisible = false;
                    this.action.Invoke(false);
                }
            }
        }

        /// <summary>
        /// Saves the unit choice to the profile. If PutProfileAsync throws, the previous value is
        /// restored, the error is logged under origin and false is returned.
        /// </summary>
        private async Task<bool> SaveUseMetricAsync(bool useMetric, string origin)
        {
            // The nullable value is kept as it was, so a rollback restores null, true or false
            // exactly.
            var previousUseMetric = InfoModel.UseMetric;
            // Set before the put because PutProfileAsync sends the whole InfoModel. For example,
            // if the previous value was false, the user taps metric and the put throws, then the
            // value goes back to false, false is returned, and the marks stay unchanged.
            InfoModel.UseMetric = useMetric;
            try
            {
                // The token is refreshed first; a failure here is caught by the same handler and
                // also rolls back the value.
                await App.UpdateAuthTokenIfExpired();
                await App.User.Profile.PutProfileAsync(InfoModel);
                return true;
            }
            catch (Exception)
            {
                InfoModel.UseMetric = previousUseMetric;
                App.ExceptionHandlerDatabase.Save(new ExceptionModel
                {
                    ExceptionOrigin = origin,
                    ExceptionMessage = "Exception occured while saving Units",
                    TimeStamp = DateTime.Now
                });
                return false;
            }
        }

        //Set menu visiblity
        public void SetMenuVisiblity()
        {

        }
    }
}
