/*
 * Loads and edits an asset's exercise schedule for a bound screen, in one of two modes chosen by
 * the constructor's IsArrow flag. The normal mode fetches a schedule object, the available
 * commands and the asset details, turns them into display strings and a next-exercise message, and
 * sends edits through saveExerciseSchedule. The Arrow mode reads day, time and repeat values from
 * the asset's properties and telemetry, and decides whether scheduling and saving are allowed. It
 * then reports picker positions through UpdateSelectedOption; the view calls SetUIValues to show
 * its picks and UpdateUIPropertiesValue to send them as a command. Failures are reported by
 * setting ErrorHeader, ErrorText and IsErrorVisible, and each caught exception is also saved to
 * the exception database.
 */
using LormeBex.Helper.Enum;
using LormeBex.Model;
using System;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using LormeBex.Helper;
using System.Globalization;
using Xamarin.Forms;
using Torlalor.PowerCommand.MobileClient.Models;
using Torlalor.PowerCommand.MobileClient;
using LormeBex.Repository;
using LormeBex.CustomControl;
using System.ComponentModel;
using System.Collections.Generic;
using LormeBex.Helper.DependencyInterface;

namespace LormeBex.ViewModel
{
    /// <summary>
    /// INotifyPropertyChanged is listed again here, so the interface maps to the PropertyChanged
    /// event declared at the bottom of this class rather than to the base class event.
    /// </summary>
    internal class ExerciseSchedulerViewModel : ViewModelBase, INotifyPropertyChanged
    {
        #region Declaration and Initialisation

        /// <summary>
        /// The constructor fills these fields with the connection texts; the view shows them only
        /// after IsErrorVisible turns true.
        /// </summary>
        private string _errorHeader;
        private string _errorText;
        private bool _isErrorVisible;

        /// <summary>
        /// Filled in the constructor from the Xamarin.Forms DependencyService. Both loads and the
        /// save check its InternetConnectionStatus before making any server call.
        /// </summary>
        public INetwork DeviceNetwork { get; set; }
        public IDialogService Service { get; set; }

        /// <summary>
        /// Set raises the base class PropertyChanged event, and OnPropertyChanged raises the event
        /// declared in this class, which is the one the view's bindings listen to.
        /// </summary>
        public string ErrorHeader { get { return _errorHeader; } set { Set<string>(ref _errorHeader, value); OnPropertyChanged("ErrorHeader"); } }
        public string ErrorText { get { return _errorText; } set { Set<string>(ref _errorText, value); OnPropertyChanged("ErrorText"); } }
        public bool IsErrorVisible { get { return _isErrorVisible; } set { Set<bool>(ref _isErrorVisible, value); OnPropertyChanged("IsErrorVisible"); } }

        private string _assetName;
        public bool isRowAlredayTapped = false;
        private Guid _assetId;
        private Guid _siteId;
        private SingleAssetDetails _assetDetails;
        /// <summary>
        /// These two properties raise no change event. getExerciseSchedule sets disableSaveButton
        /// when the asset offers no commands, and sets gensetStatus when the asset's status ranks
        /// above Offline.
        /// </summary>
        private bool _disableSaveButton;
        private bool _gensetStatus;
        /// <summary>
        /// The string properties from here down hold display text for the normal schedule. Each
        /// setter raises this class's PropertyChanged only when the value differs, so writing the
        /// same text twice notifies once.
        /// </summary>
        private string _isExerciseScheduleEnabled;
        private string _isreccurenceEnabled;
        private string _isStartDateSet;
        private string _isStartTimeSet;
        private string _isEndDateSet;
        private string _isDurationEnabled;
        private string _isMinutesSet;
        private string _exerciseScheduleMessage;

        /// <summary>
        /// Copied from the asset details in the constructor; AssetId keys every server call in this
        /// class.
        /// </summary>
        public string AssetName { get => _assetName; set => _assetName = value; }
        public Guid AssetId { get => _assetId; set => _assetId = value; }
        public Guid SiteId { get => _siteId; set => _siteId = value; }
        public SingleAssetDetails assetDetails { get => _assetDetails; set => _assetDetails = value; }
        public bool disableSaveButton { get => _disableSaveButton; set => _disableSaveButton = value; }
        public bool gensetStatus { get => _gensetStatus; set => _gensetStatus = value; }
        public string isExerciseScheduleEnabled
        {
            get => _isExerciseScheduleEnabled; set
            {
                if (_isExerciseScheduleEnabled != value)
                {
                    _isExerciseScheduleEnabled = value;
                    OnPropertyChanged("isExerciseScheduleEnabled");
                }
            }
        }
        public string isreccurenceEnabled
        {
            get => _isreccurenceEnabled; set
            {
                if (_isreccurenceEnabled != value)
                {
                    _isreccurenceEnabled = value;
                    OnPropertyChanged("isreccurenceEnabled");
                }
            }
        }
        public string isStartDateSet
        {

            get => _isStartDateSet; set
            {
                if (_isStartDateSet != value)
                {
                    _isStartDateSet = value;
                    OnPropertyChanged("isStartDateSet");
                }
            }
        }
        public string isStartTimeSet
        {
            get => _isStartTimeSet; set
            {
                if (_isStartTimeSet != value)
                {
                    _isStartTimeSet = value;
                    OnPropertyChanged("isStartTimeSet");
                }
            }
        }
        public string isEndDateSet
        {
            get => _isEndDateSet; set
            {
                if (_isEndDateSet != value)
                {
                    _isEndDateSet = value;
                    OnPropertyChanged("isEndDateSet");
                }
            }
        }
        public string isDurationEnabled
        {
            get => _isDurationEnabled; set
            {
                if (_isDurationEnabled != value)
                {
                    _isDurationEnabled = value;
                    OnPropertyChanged("isDurationEnabled");
                }
            }
        }
        public string isMinutesSet
        {
            get => _isMinutesSet; set
            {
                if (_isMinutesSet != value)
                {
                    _isMinutesSet = value;
                    OnPropertyChanged("isMinutesSet");
                }
            }
        }
        public string exerciseScheduleMessage
        {
            get => _exerciseScheduleMessage; set
            {
                if (_exerciseScheduleMessage != value)
                {
                    _exerciseScheduleMessage = value;
                    OnPropertyChanged("exerciseScheduleMessage");
                }
            }
        }
        /// <summary>
        /// SelectedDay, SelectedTime and Recurrence hold the Arrow mode's display texts.
        /// getArrowExerciseSchedule writes them first, and SetUIValues rewrites them after each
        /// pick.
        /// </summary>
        private string selectedDay;
        public string SelectedDay
        {
            get { return selectedDay; }
            set
            {
                Set<string>(ref selectedDay, value);
                OnPropertyChanged("SelectedDay");
            }
        }

        /// <summary>
        /// Holds the parsed exercise time, the current time of day when the asset stores none, or
        /// zero when parsing fails.
        /// </summary>
        private TimeSpan selectedTimeSpan;
        public TimeSpan SelectedTimeSpan
        {
            get { return selectedTimeSpan; }
            set
            {
                Set<TimeSpan>(ref selectedTimeSpan, value);
                OnPropertyChanged("SelectedTime");
            }
        }

        private string selectedTime;
        public string SelectedTime
        {
            get { return selectedTime; }
            set
            {
                Set<string>(ref selectedTime, value);
                OnPropertyChanged("SelectedTime");
            }
        }

        private string recurrence;
        public string Recurrence
        {
            get { return recurrence; }
            set
            {
                Set<string>(ref recurrence, value);
                OnPropertyChanged("Recurrence");
            }
        }

        /// <summary>
        /// The last schedule returned by GetExerciseScheduleAsync, or null when the service has
        /// none. saveExerciseSchedule takes its schedule as a parameter and does not read this
        /// field.
        /// </summary>
        private AssetExerciseScheduleModel _schedule;

        public AssetExerciseScheduleModel schedule { get => _schedule; set => _schedule = value; }

        /// <summary>
        /// Cleared after a save succeeds or is refused for a past start date; a result of any other
        /// type leaves it as it was.
        /// </summary>
        private bool _isSaveEnabled;
        public bool IsSaveEnabled
        {
            get { return _isSaveEnabled; }
            set
            {
                Set<bool>(ref _isSaveEnabled, value);
                OnPropertyChanged("IsSaveEnabled");
            }
        }

        /// <summary>
        /// Localised weekday names in DayOfWeek order with Sunday at index 0, so an index into this
        /// array casts directly to DayOfWeek in SetExerciseParameters.
        /// </summary>
        string[] DaysArray;
        /// <summary>
        /// Maps the raw repeat keys stored on the asset to their localised text.
        /// </summary>
        Dictionary<string, string> RecurrenceValues;
        /// <summary>
        /// The same localised texts in a fixed order. A recurrence index is a position in this
        /// array, from 0 for Never to 3 for Monthly.
        /// </summary>
        string[] RecurrenceArray;

        /// <summary>
        /// Set to the stop text only when the asset reports that it is exercising; the start branch
        /// leaves it unchanged.
        /// </summary>
        private string _arrowExerciseText;
        public string ArrowExerciseText
        {
            get { return _arrowExerciseText; }
            set
            {
                Set<string>(ref _arrowExerciseText, value);
                OnPropertyChanged("ArrowExerciseText");
            }
        }

        /// <summary>
        /// True only when scheduling is allowed and both the day and recurrence indices are usable.
        /// SetUIValues recomputes it from IsArrowExcerciseScheduleEnabled on every pick.
        /// </summary>
        private bool _isArrowExcerciseSaveEnabled;
        public bool IsArrowExcerciseSaveEnabled
        {
            get { return _isArrowExcerciseSaveEnabled; }
            set
            {
                Set<bool>(ref _isArrowExcerciseSaveEnabled, value);
                OnPropertyChanged("IsArrowExcerciseSaveEnabled");
            }
        }
        /// <summary>
        /// True when the asset can start or stop exercising, as checked in
        /// getArrowExerciseSchedule, and also offers an enabled setexerciseschedule command.
        /// </summary>
        private bool _isArrowExcerciseScheduleEnabled;
        public bool IsArrowExcerciseScheduleEnabled
        {
            get { return _isArrowExcerciseScheduleEnabled; }
            set
            {
                Set<bool>(ref _isArrowExcerciseScheduleEnabled, value);
                OnPropertyChanged("IsArrowExcerciseScheduleEnabled");
            }
        }

        bool IsArrowGlobal;
        /// <summary>
        /// Set from the constructor's Callback. It receives the day index, the parsed time, the
        /// recurrence index, and an error flag that is -1 when the time could not be parsed.
        /// </summary>
        Action<int, TimeSpan, int, int> UpdateSelectedOption;
        /// <summary>
        /// Receives the loaded schedule after the normal load, and only when one exists.
        /// </summary>
        Action<AssetExerciseScheduleModel> UpdateNormalGensetExerciseUI;
        /// <summary>
        /// Points at SetExerciseParameters, so the view can send the Arrow schedule through this
        /// delegate.
        /// </summary>
        public Action<int, TimeSpan, int> UpdateUIPropertiesValue;

        #endregion

        #region Constructor

        /// <summary>
        /// Holds the dialog service only while an Arrow send is in progress; null means no loading
        /// alert is showing.
        /// </summary>
        IDialogService dialogService;
        /// <summary>
        /// Chains to the main constructor with IsArrow false, which starts getExerciseSchedule
        /// before this body assigns the callback. The load sees the callback only if it reaches its
        /// Invoke after this assignment, which is the case once one of its awaits has yielded.
        /// </summary>
        public ExerciseSchedulerViewModel(SingleAssetDetails assetDetails, Action<AssetExerciseScheduleModel> Callback) : this(assetDetails)
        {
            if (Callback != null)
                UpdateNormalGensetExerciseUI = Callback;
        }
        public ExerciseSchedulerViewModel(SingleAssetDetails assetDetails, bool IsArrow = false, Action<int, TimeSpan, int, int> Callback = null)
        {
            // Written to the fields directly, so no change event fires and the error panel stays
            // hidden until IsErrorVisible is set.
            _errorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
            _errorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");

            DaysArray = new string[] { Helper.Common.GetResourceData.GetResourceValueFromAppData("Sunday"),
                                Helper.Common.GetResourceData.GetResourceValueFromAppData("Monday"),
                                Helper.Common.GetResourceData.GetResourceValueFromAppData("Tuesday"),
                                Helper.Common.GetResourceData.GetResourceValueFromAppData("Wednesday"),
                                Helper.Common.GetResourceData.GetResourceValueFromAppData("Thursday"),
                                Helper.Common.GetResourceData.GetResourceValueFromAppData("Friday"),
                                Helper.Common.GetResourceData.GetResourceValueFromAppData("Saturday")};

            RecurrenceValues = new Dictionary<string, string>();
            RecurrenceValues.Add("Never", Helper.Common.GetResourceData.GetResourceValueFromAppData("Never"));
            RecurrenceValues.Add("Weekly", Helper.Common.GetResourceData.GetResourceValueFromAppData("Weekly"));
            RecurrenceValues.Add("BiMonthly", Helper.Common.GetResourceData.GetResourceValueFromAppData("BiMonthly"));
            RecurrenceValues.Add("Monthly", Helper.Common.GetResourceData.GetResourceValueFromAppData("Monthly"));

            RecurrenceArray = new string[] {
                Helper.Common.GetResourceData.GetResourceValueFromAppData("Never"),
                Helper.Common.GetResourceData.GetResourceValueFromAppData("Weekly"),
                Helper.Common.GetResourceData.GetResourceValueFromAppData("BiMonthly"),
                Helper.Common.GetResourceData.GetResourceValueFromAppData("Monthly") };

            // IsArrow selects which load runs below. Callback is read only by the Arrow load.
            IsArrowGlobal = IsArrow;
            UpdateSelectedOption = Callback;
            UpdateUIPropertiesValue = new Action<int, TimeSpan, int>(SetExerciseParameters);
            AssetName = assetDetails.AssetName;
            AssetId = assetDetails.AssetId;
            this.assetDetails = assetDetails;
            SiteId = assetDetails.SiteID;
            DeviceNetwork = DependencyService.Get<INetwork>();
            // The default duration unit; getExerciseSchedule replaces it with the hours text when
            // the duration's hours part is 1.
            isMinutesSet = Helper.Common.GetResourceData.GetResourceValueFromAppData("Mins");

            // The load is started but not awaited, so the constructor returns before any data
            // arrives. Each load catches its own exceptions, and its results reach the view
            // through change events and the callbacks.
            if (!IsArrow)
                getExerciseSchedule();
            else
                getArrowExerciseSchedule();
        }

        /// <summary>
        /// Reads the Arrow schedule from the asset's stored properties instead of from a schedule
        /// object. It fills the display texts, decides whether scheduling and saving are allowed,
        /// and passes the picker positions to UpdateSelectedOption.
        /// </summary>
        private async Task getArrowExerciseSchedule()
        {
            try
            {
                // Start tick for the load timing that is sent to analytics at the end.
                long TimeStart = DateTime.Now.Ticks;

                //check whether connectivity available
                if (DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    // While offline, no server call is made and the load ends after showing the
                    // connection message.
                    ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    IsErrorVisible = true;
                    return;
                }

                await App.UpdateAuthTokenIfExpired();
                //get schedule details when connectivity available
                var commandsList = await App.User.Assets.GetAvailableCommandsAsync(AssetId);

                var asset = await App.User.Assets.GetDetailAsync(AssetId);
                // Property names are compared in lower case, so the stored name may use any
                // casing. A missing lastexercise gives the not-available text; otherwise its value
                // is parsed as a date and shown as abbreviated month, two-digit day and year.
                var lastExerciseCompleted = asset.Properties.Where(d => d.Name.ToLower() == "lastexercise").Select(d => d.Value).FirstOrDefault();
                exerciseScheduleMessage = lastExerciseCompleted == null ? Helper.Common.GetResourceData.GetResourceValueFromAppData("Last_Completed_Exercise_Not_Available") : Helper.Common.GetResourceData.GetResourceValueFromAppData("Last_Completed_Exercise") + " " + Convert.ToDateTime(lastExerciseCompleted).ToString("MMM dd, yyyy");

                // An index stays 0 when its value is absent and becomes -1 when reading it throws.
                // A -1 index blocks saving below, while error only travels to the callback.
                int dayIndex = 0, recurrenceIndex = 0, error = 0;
                try
                {
                    //Value for day of exercise
                    var day = asset.Properties.Where(d => d.Name.ToLower() == "nextexerciseday").Select(d => d.Value).FirstOrDefault();
                    // A stored value of 3 gives dayIndex 3 and the text at DaysArray[3]. A
                    // non-numeric value throws in Convert.ToInt32 and lands in the catch.
                    dayIndex = day != null ? Convert.ToInt32(day) : 0;
                    SelectedDay = day != null ? GetDayValue(day) : Helper.Common.GetResourceData.GetResourceValueFromAppData("Not_Set");
                }
                catch (Exception)
                {
                    dayIndex = -1;
                    SelectedDay = Helper.Common.GetResourceData.GetResourceValueFromAppData("Not_Set");
                }

                //Value for Recurrence
                try
                {
                    var recurrenceDays = asset.Properties.Where(d => d.Name.ToLower() == "nextexerciserepeat").Select(d => d.Value).FirstOrDefault();
                    // The raw key is mapped to its localised text, whose place in RecurrenceArray
                    // is the index. An unknown key leaves recurrenceIndex at 0.
                    if (recurrenceDays != null && RecurrenceValues.ContainsKey(recurrenceDays.ToString()))
                        recurrenceIndex = Array.IndexOf(RecurrenceArray, RecurrenceValues[recurrenceDays.ToString()]);
                    // A missing value shows the text Never and keeps recurrenceIndex 0. An unknown
                    // key shows Not_Set through GetRecurrenceValue and also keeps index 0.
                    Recurrence = recurrenceDays != null ? GetRecurrenceValue(recurrenceDays) : "Never";
                }
                catch (Exception)
                {
                    recurrenceIndex = -1;
                    // A failure here also blocks saving, through recurrenceIndex -1.
                    Recurrence = Helper.Common.GetResourceData.GetResourceValueFromAppData("Not_Set");
                }

                //Value for TimeSpan of exercise
                TimeSpan timeSpan = new TimeSpan();
                try
                {

                    var time = asset.Properties.Where(d => d.Name.ToLower() == "nextexercisetime").Select(d => d.Value).FirstOrDefault();
                    // A stored "14:30" gives the TimeSpan 14:30 and, through today's date at that
                    // time, the text 02:30 with the current culture's PM designator. A missing
                    // value offers the current time of day to the picker but shows Not_Set.
                    timeSpan = time == null ? DateTime.Now.TimeOfDay : TimeSpan.Parse(Convert.ToString(time));
                    SelectedTime = time == null ? Helper.Common.GetResourceData.GetResourceValueFromAppData("Not_Set") : Convert.ToDateTime(Convert.ToString(time)).ToString("hh:mm tt");
                    SelectedTimeSpan = timeSpan;
                }
                catch (Exception)
                {
                    // A bad time does not block saving. The display falls back to midnight, which
                    // hh:mm tt renders as 12:00 with the AM designator.
                    error = -1;
                    SelectedTime = Convert.ToDateTime(new TimeSpan().ToString()).ToString("hh:mm tt");
                    SelectedTimeSpan = new TimeSpan();
                }

                bool isScheduleEnabled;
                // An isexercising value of "0" selects the start checks; any other value, or no
                // such property, takes the stop branch.
                if (asset.LastTelemetry.Properties.Where(d => d.Name.ToLower() == "isexercising" && (string)d.Value == "0").Any())
                {
                    // Starting requires all of these: the asset is reachable and its status is not
                    // Unknown, the start command is enabled, remote mode is "1", the fault type is
                    // not "4", and standby mode is "1".
                    isScheduleEnabled = (asset.Status != OperationalStatus.Offline && asset.Status != OperationalStatus.Unknown && commandsList.Where(d => d.CommandString.Equals("startexercise", StringComparison.OrdinalIgnoreCase) && d.IsEnabled).Any() && asset.LastTelemetry.Properties.Where(d => d.Name.Equals("isremoteenabled", StringComparison.OrdinalIgnoreCase) && (string)d.Value == "1").Any() ? GetPropertyValueAsString(asset, "faulttype") != "4" : false) && asset.LastTelemetry.Properties.Where(d => d.Name.Equals("isstandbyenabled", StringComparison.OrdinalIgnoreCase) && (string)d.Value == "1").Any();
                }
                else
                {
                    ArrowExerciseText = Helper.Common.GetResourceData.GetResourceValueFromAppData("Stop_Exercise");
                    // Stopping needs the same reachability, remote and standby checks as starting,
                    // plus an enabled stopexercise command, but has no fault type check.
                    isScheduleEnabled = asset.Status != OperationalStatus.Offline && asset.Status != OperationalStatus.Unknown && commandsList.Where(d => d.CommandString.Equals("stopexercise", StringComparison.OrdinalIgnoreCase) && d.IsEnabled).Any() && asset.LastTelemetry.Properties.Where(d => d.Name.Equals("isremoteenabled", StringComparison.OrdinalIgnoreCase) && (string)d.Value == "1").Any() && asset.LastTelemetry.Properties.Where(d => d.Name.Equals("isstandbyenabled", StringComparison.OrdinalIgnoreCase) && (string)d.Value == "1").Any();
                }

                IsArrowExcerciseScheduleEnabled = isScheduleEnabled && commandsList.Where(d => d.CommandString.ToLower() == "setexerciseschedule" && d.IsEnabled).Any();
                // Saving further needs both indices to be readable. A day index of 0 that came
                // from a missing value still allows saving.
                IsArrowExcerciseSaveEnabled = isScheduleEnabled && IsArrowExcerciseScheduleEnabled && dayIndex != -1 && recurrenceIndex != -1;
                // Passes -1 for a day or recurrence that failed to read, and error -1 for a time
                // that failed to parse.
                UpdateSelectedOption?.Invoke(dayIndex, timeSpan, recurrenceIndex, error);

                var TimeEnd = DateTime.Now.Ticks;
                // Elapsed ticks become whole seconds by truncation, so a 2.7 second load is
                // reported as 2.
                App.DataAnalyticsServiceHandle.SendTimings(ScreenTags.SCR_EXERCISE_SCHEDULER, (long)(new TimeSpan(TimeEnd - TimeStart).TotalSeconds), TimingVariable.DATA_LOAD, TimingLabel.EXERCISE_SCHEDULE__ARROW);
            }
            catch (WebApiProxyResponseException e)
            {
                // A 401 response shows nothing but is still logged below. Any other service error
                // shows the fixed header Message with the not-authorised text.
                if (e.StatusCode != System.Net.HttpStatusCode.Unauthorized)
                {
                    ErrorHeader = "Message";
                    ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAppData("Action_Not_Authorized");
                    IsErrorVisible = true;
                }

                ExceptionModel exc = new ExceptionModel
                {
                    ExceptionOrigin = "ExerciseScheduleViewModel:getArrowExerciseSchedule",
                    ExceptionMessage = "Exception occured while fetching Arrow Exercise Schedule data from web services",
                    TimeStamp = DateTime.Now
                };
                // Both catch paths store the same origin and message, so the stored record does
                // not tell them apart; the exception itself goes to analytics.
                App.ExceptionHandlerDatabase.Save(exc);
                App.DataAnalyticsServiceHandle.SendErrors(e, DateTime.Now);

            }
            catch (Exception e)
            {
                // Any other failure shows the generic error texts, including a lastexercise value
                // that cannot be parsed as a date.
                ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;

                ExceptionModel exc = new ExceptionModel
                {
                    ExceptionOrigin = "ExerciseScheduleViewModel:getArrowExerciseSchedule",
                    ExceptionMessage = "Exception occured while fetching Arrow Exercise Schedule data from web services",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exc);
                App.DataAnalyticsServiceHandle.SendErrors(e, DateTime.Now);
            }
        }
        /// <summary>
        /// Reads a telemetry value by case-insensitive name as a string, or returns null when the
        /// property is absent. A missing faulttype therefore compares unequal to "4" and does not
        /// block starting.
        /// </summary>
        string GetPropertyValueAsString(AssetDetailModel asset, string name)
        {
            var property = asset.LastTelemetry.Properties.Where(d => d.Name.Equals(name, StringComparison.OrdinalIgnoreCase)).Select(d => d.Value).FirstOrDefault();

            if (property == null)
                return null;
            else
                return property.ToString();
        }
        /// <summary>
        /// Runs when the view invokes UpdateUIPropertiesValue. As an async void method it cannot be
        /// awaited, so it catches every failure itself, including those rethrown by
        /// setExerciseParameters.
        /// </summary>
        private async void SetExerciseParameters(int dayIndex, TimeSpan timeSelected, int recurrenceIndex)
        {
            try
            {
                // The alert shows only when no send is in progress. A second call during a send
                // reuses the service without a second alert, and whichever call finishes first
                // dismisses the alert and clears the field.
                if (dialogService == null)
                {
                    dialogService = DependencyService.Get<IDialogService>();
                    dialogService.Alert(LormeBex.Helper.ResourceData.AssetsData.ResourceManager.GetString("LoadingData", new CultureInfo(App.LanguagePreference)), 3000);
                }
                // The casts depend on index order: day 0 becomes DayOfWeek.Sunday, matching
                // DaysArray, and the recurrence index is cast directly to ExerciseRepeatType.
                await setExerciseParameters((DayOfWeek)dayIndex, timeSelected, (ExerciseRepeatType)recurrenceIndex);
                // Dismissed and cleared on success and failure alike, so the next send shows the
                // alert again.
                dialogService?.DismissAlert();
                dialogService = null;
            }
            catch (Exception e)
            {
                dialogService?.DismissAlert();
                dialogService = null;
                ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;

                ExceptionModel exc = new ExceptionModel
                {
                    ExceptionOrigin = "ExerciseScheduleViewModel:SetExerciseParameters",
                    ExceptionMessage = "Exception occured while Setting Exercise Parameters values",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exc);
                App.DataAnalyticsServiceHandle.SendErrors(e, DateTime.Now);
            }
        }

        /// <summary>
        /// Shows the Arrow picker selections. The work is queued to the main thread because it
        /// raises bound property changes, and this method returns before that work runs.
        /// </summary>
        public void SetUIValues(int dayIndex, TimeSpan timeSelected, int recurrenceIndex)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        // Save starts from whether scheduling is allowed, and any out-of-range
                        // index turns it off, for example a day index of 7 or -1.
                        IsArrowExcerciseSaveEnabled = IsArrowExcerciseScheduleEnabled;

                        if (dayIndex >= 0 && dayIndex < DaysArray.Length)
                            SelectedDay = DaysArray[dayIndex];
                        else
                            IsArrowExcerciseSaveEnabled = false;

                        // A TimeSpan of 09:05 becomes today at 09:05 and shows as 09:05 with the
                        // AM designator.
                        SelectedTime = Convert.ToDateTime(timeSelected.ToString()).ToString("hh:mm tt");

                        if (recurrenceIndex >= 0 && recurrenceIndex < RecurrenceArray.Length)
                            Recurrence = RecurrenceArray[recurrenceIndex];
                        else
                            IsArrowExcerciseSaveEnabled = false;
                    }
                    catch (Exception ex)
                    {
                        ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                        ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                        IsErrorVisible = true;

                        ExceptionModel exc = new ExceptionModel
                        {
                            ExceptionOrigin = "ExerciseScheduleViewModel:SetUIValues",
                            ExceptionMessage = "Exception occured while Setting UI values",
                            TimeStamp = DateTime.Now
                        };
                        App.ExceptionHandlerDatabase.Save(exc);
                        App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
                    }
                });
            }
            catch (Exception)
            {
                // This catch sees only failures in queuing the work; errors inside the queued work
                // go to the inner catch.
                ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;

                ExceptionModel exc = new ExceptionModel
                {
                    ExceptionOrigin = "ExerciseScheduleViewModel:SetUIValues",
                    ExceptionMessage = "Exception occured while Setting UI values",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exc);
            }
        }

        /// <summary>
        /// Sends the Arrow schedule command. It uses dialogService, which SetExerciseParameters
        /// sets before calling this method, and rethrows a failure for it to show and report.
        /// </summary>
        private async Task setExerciseParameters(DayOfWeek dayOfWeek, TimeSpan timeSpan, ExerciseRepeatType repeatType)
        {
            try
            {
                // The saved message and the success event follow only when the send returns
                // without throwing.
                await App.User.Assets.SendCommandAsync(AssetId, ArrowCommands.ExerciseSchedule(dayOfWeek, timeSpan, repeatType));
                dialogService.ShowMessage(Helper.Common.GetResourceData.GetResourceValueFromAppData("SchuduledSaved"), Helper.Common.GetResourceData.GetResourceValueFromAppData("Info"));
                App.DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_ACTION_EXERCISE_SCHEDULE_SAVE__ARROW, EventActions.SUCCESS);
            }
            catch (Exception)
            {
                App.DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_ACTION_EXERCISE_SCHEDULE_SAVE__ARROW, EventActions.FAILED);
                throw;
            }
        }

        private string GetDayValue(object value)
        {
            // Values 0 to 6 index DaysArray, and 7 or more give Not_Set. A negative value passes
            // the check and then throws on the array access, which the caller catches.
            if (DaysArray.Length > Convert.ToInt32(value))
                return DaysArray[Convert.ToInt32(value)];
            return Helper.Common.GetResourceData.GetResourceValueFromAppData("Not_Set");
        }

        private string GetRecurrenceValue(object value)
        {
            // Looks up the raw key by its string form, so "Weekly" returns the localised weekly
            // text and any unknown key returns Not_Set.
            if (RecurrenceValues.ContainsKey(value.ToString()))
                return RecurrenceValues[value.ToString()];
            return Helper.Common.GetResourceData.GetResourceValueFromAppData("Not_Set");
        }

        /// <summary>
        /// Loads the normal schedule, the commands and the asset details in that order. It then
        /// fills the display strings and next-exercise message, and hands the schedule to
        /// UpdateNormalGensetExerciseUI.
        /// </summary>
        private async Task getExerciseSchedule()
        {
            try
            {
                long TimeStart = DateTime.Now.Ticks;

                //check whether connectivity available
                if (DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    IsErrorVisible = true;
                    return;
                }

                await App.UpdateAuthTokenIfExpired();
                //get schedule details when connectivity available
                schedule = await App.User.Assets.GetExerciseScheduleAsync(AssetId);

                var commandsList = await App.User.Assets.GetAvailableCommandsAsync(AssetId);

                var assetDetails = await App.User.Assets.GetDetailAsync(AssetId);

                // This relies on the order of OperationalStatus: only statuses above Offline
                // count as online.
                if (assetDetails.Status > OperationalStatus.Offline)
                {
                    gensetStatus = true;
                }
                else
                {
                    gensetStatus = false;
                }



                // An empty command list marks saving as disabled; any command at all clears the
                // flag.
                if (commandsList.Count == 0)
                {
                    disableSaveButton = true;
                }
                else
                {
                    disableSaveButton = false;
                }

                // Without a schedule, every field shows NotSet, the enable text shows Disabled,
                // and the callback is not invoked.
                if (schedule == null)
                {
                    exerciseScheduleMessage = Helper.Common.GetResourceData.GetResourceValueFromAppData("ScheduleNotSet");
                    isExerciseScheduleEnabled = Helper.Common.GetResourceData.GetResourceValueFromAppData("Disabled");
                    isreccurenceEnabled = Helper.Common.GetResourceData.GetResourceValueFromAppData("NotSet");
                    isStartDateSet = Helper.Common.GetResourceData.GetResourceValueFromAppData("NotSet");
                    isStartTimeSet = Helper.Common.GetResourceData.GetResourceValueFromAppData("NotSet");
                    isEndDateSet = Helper.Common.GetResourceData.GetResourceValueFromAppData("NotSet");
                    isDurationEnabled = Helper.Common.GetResourceData.GetResourceValueFromAppData("NotSet");
                }
                else
                {
                    //isExerciseScheduleEnabled Toggle
                    if (schedule.Enabled)
                    {
                        isExerciseScheduleEnabled = Helper.Common.GetResourceData.GetResourceValueFromAppData("Enable");
                    }
                    else
                    {
                        isExerciseScheduleEnabled = Helper.Common.GetResourceData.GetResourceValueFromAppData("Disable"); ;
                    }

                    //isReccurence Toggle
                    isreccurenceEnabled = Helper.Common.GetResourceData.GetResourceValueFromAppData(schedule.Interval.ToString());

                    // Start date and start time are formatted separately: the date as full month
                    // name, two-digit day and year, and the time in 12-hour form with the
                    // culture's AM or PM designator.
                    isStartDateSet = schedule.StartDate.Date.ToString("MMMM dd, yyyy");
                    isStartTimeSet = schedule.StartDate.ToString("hh:mm tt");
                    // With no end date, isEndDateSet keeps its previous value.
                    if (schedule.EndDate != null)
                    {
                        DateTime endDate = (DateTime)schedule.EndDate;
                        isEndDateSet = endDate.Date.ToString("MMMM dd, yyyy");
                    }
                    // Only the hours component is checked. 1:30 gives the hrs unit and "1.5", 0:45
                    // keeps the unit and gives "45", and two hours or more leaves
                    // isDurationEnabled unchanged.
                    if (schedule.Duration.Hours == 1)
                    {
                        isMinutesSet = Helper.Common.GetResourceData.GetResourceValueFromAppData("hrs"); ;
                        isDurationEnabled = schedule.Duration.TotalHours.ToString();
                    }
                    else if (schedule.Duration.Hours < 1)
                    {
                        isDurationEnabled = schedule.Duration.TotalMinutes.ToString();
                    }

                    var exerciseScheduleMsgValue = getExerciseScheduleMessage(schedule.StartDate, schedule.EndDate, schedule.Interval);
                    exerciseScheduleMessage = exerciseScheduleMsgValue;
                    // Invoked only after every display string for the loaded schedule has been
                    // set.
                    UpdateNormalGensetExerciseUI?.Invoke(schedule);
                }

                var TimeEnd = DateTime.Now.Ticks;
                App.DataAnalyticsServiceHandle.SendTimings(ScreenTags.SCR_EXERCISE_SCHEDULER, (long)(new TimeSpan(TimeEnd - TimeStart).TotalSeconds), TimingVariable.DATA_LOAD, TimingLabel.EXERCISE_SCHEDULE);
            }
            catch (WebApiProxyResponseException e)
            {
                // A 401 shows nothing but is still logged; other service errors show the generic
                // error texts.
                if (e.StatusCode != System.Net.HttpStatusCode.Unauthorized)
                {
                    ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;
                }

                ExceptionModel exc = new ExceptionModel
                {
                    ExceptionOrigin = "ExerciseScheduleViewModel:exerciseSchedule",
                    ExceptionMessage = "Exception occured while fetching Exercise Schedule data from web services",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exc);
                App.DataAnalyticsServiceHandle.SendErrors(e, DateTime.Now);

            }
            catch (Exception e)
            {
                ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;

                ExceptionModel exc = new ExceptionModel
                {
                    ExceptionOrigin = "ExerciseScheduleViewModel:exerciseSchedule",
                    ExceptionMessage = "Exception occured while fetching Exercise Schedule data from web services",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exc);
                App.DataAnalyticsServiceHandle.SendErrors(e, DateTime.Now);
            }
        }
        //get next schedule message
        private string getExerciseScheduleMessage(DateTime startDate, DateTime? endDate, ScheduledEventInterval reccurence)
        {
            // Only decides whether anything is left to run. Past a given end date, a repeating
            // schedule has nothing left, and a MULTIPART schedule with an end date has nothing
            // left once its start has passed. The raw end date is compared here, while
            // nextSchedule adds the start's time of day to it.
            DateTime todayDate = DateTime.Now;
            if (endDate != null)
            {
                if ((todayDate > endDate && reccurence != ScheduledEventInterval.MULTIPART) || (todayDate >= startDate && reccurence == ScheduledEventInterval.MULTIPART))
                {
                    return Helper.Common.GetResourceData.GetResourceValueFromAppData("NoExerciseScheduled");
                }
            }
            return nextSchedule(startDate, reccurence, endDate);
        }
        //Logic for calculating next exercise date
        private string nextSchedule(DateTime startDate, ScheduledEventInterval reccurenceInterval, DateTime? EndDate)
        {
            DateTime generatedDate = new DateTime();
            // The end limit is the end date plus the start's time of day, so an end at midnight
            // with a start at 08:00 still allows an occurrence at 08:00 that day. No end date
            // means no limit.
            DateTime endDate = EndDate.HasValue ? EndDate.Value.AddTicks(startDate.TimeOfDay.Ticks) : DateTime.MaxValue;

            // Each repeating branch steps from the start by a fixed number of days: 1 for daily, 7
            // for weekly, 14 for biweekly, 30 for monthly and 365 for yearly.
            if (reccurenceInterval == ScheduledEventInterval.Weekly)
            {
                if (DateTime.Now <= startDate)
                {
                    generatedDate = startDate;
                }
                else
                {
                    // The loop keeps the last occurrence that is not after now, and one more step
                    // gives the first occurrence after now. Weekly from a start at 08:00 on day D
                    // with now at 09:00 on D+10, it visits D and D+7, stops at D+14, and returns
                    // D+14 at 08:00.
                    for (DateTime date1 = startDate; date1 <= DateTime.Now; date1 = date1.AddDays(7))
                    {
                        generatedDate = date1;
                    }
                    generatedDate = generatedDate.AddDays(7);
                    // A next occurrence past the end limit means the schedule has finished.
                    if (generatedDate > endDate)
                    {
                        return Helper.Common.GetResourceData.GetResourceValueFromAppData("NoExerciseScheduled");
                    }
                }
                return Helper.Common.GetResourceData.GetResourceValueFromAppData("ScheduleDate") + " " + generatedDate.ToString("MMMM dd, yyyy hh:mm tt");
            }
            else if (reccurenceInterval == ScheduledEventInterval.Monthly)
            {
                if (DateTime.Now <= startDate)
                {
                    generatedDate = startDate;
                }
                else
                {
                    // A month is taken as 30 days, so a start on the 1st of a 31-day month gives
                    // its next occurrence on the 31st.
                    for (DateTime date1 = startDate; date1 <= DateTime.Now; date1 = date1.AddDays(30))
                    {
                        generatedDate = date1;
                    }
                    generatedDate = generatedDate.AddDays(30);
                    if (generatedDate > endDate)
                    {
                        return Helper.Common.GetResourceData.GetResourceValueFromAppData("NoExerciseScheduled");
                    }
                }
                return Helper.Common.GetResourceData.GetResourceValueFromAppData("ScheduleDate") + " " + generatedDate.ToString("MMMM dd, yyyy hh:mm tt");
            }
            else if (reccurenceInterval == ScheduledEventInterval.Yearly)
            {
                if (DateTime.Now <= startDate)
                {
                    generatedDate = startDate;
                }
                else
                {
                    // A year is taken as 365 days, so once a leap day is crossed the occurrence
                    // lands one calendar day earlier.
                    for (DateTime date1 = startDate; date1 <= DateTime.Now; date1 = date1.AddDays(365))
                    {
                        generatedDate = date1;
                    }
                    generatedDate = generatedDate.AddDays(365);
                    if (generatedDate > endDate)
                    {
                        return Helper.Common.GetResourceData.GetResourceValueFromAppData("NoExerciseScheduled");
                    }
                }
                return Helper.Common.GetResourceData.GetResourceValueFromAppData("ScheduleDate") + " " + generatedDate.ToString("MMMM dd, yyyy hh:mm tt");
            }
            else if (reccurenceInterval == ScheduledEventInterval.Daily)
            {
                if (DateTime.Now <= startDate)
                {
                    generatedDate = startDate;
                }
                else
                {
                    // Steps one day at a time, so the loop runs once for each day since the start.
                    for (DateTime date1 = startDate; date1 <= DateTime.Now; date1 = date1.AddDays(1))
                    {
                        generatedDate = date1;
                    }
                    generatedDate = generatedDate.AddDays(1);
                    if (generatedDate > endDate)
                    {
                        return Helper.Common.GetResourceData.GetResourceValueFromAppData("NoExerciseScheduled");
                    }
                }
                return Helper.Common.GetResourceData.GetResourceValueFromAppData("ScheduleDate") + " " + generatedDate.ToString("MMMM dd, yyyy hh:mm tt");
            }
            else if (reccurenceInterval == ScheduledEventInterval.Biweekly)
            {
                if (DateTime.Now <= startDate)
                {
                    generatedDate = startDate;
                }
                else
                {
                    for (DateTime date1 = startDate; date1 <= DateTime.Now; date1 = date1.AddDays(14))
                    {
                        generatedDate = date1;
                    }
                    generatedDate = generatedDate.AddDays(14);
                    if (generatedDate > endDate)
                    {
                        return Helper.Common.GetResourceData.GetResourceValueFromAppData("NoExerciseScheduled");
                    }
                }
                return Helper.Common.GetResourceData.GetResourceValueFromAppData("ScheduleDate") + " " + generatedDate.ToString("MMMM dd, yyyy hh:mm tt");
            }
            else if (reccurenceInterval == ScheduledEventInterval.MULTIPART)
            {
                // A MULTIPART schedule has a single run: its start if that is still ahead,
                // otherwise nothing.
                if (DateTime.Now <= startDate)
                {
                    generatedDate = startDate;
                    return Helper.Common.GetResourceData.GetResourceValueFromAppData("ScheduleDate") + " " + generatedDate.ToString("MMMM dd, yyyy hh:mm tt");
                }
                else
                {
                    return Helper.Common.GetResourceData.GetResourceValueFromAppData("NoExerciseScheduled");
                }
            }
            else
            {
                // Any other interval shows ScheduleActive without a date.
                return Helper.Common.GetResourceData.GetResourceValueFromAppData("ScheduleActive");
            }
        }
        //save Exercise Schedule Changes
        public async Task saveExerciseSchedule(AssetExerciseScheduleModel schedule)
        {
            // Sends the edited schedule and reports the outcome by its result type. Only an OK
            // result recalculates exerciseScheduleMessage from the sent schedule's dates and
            // interval.
            try
            {
                //Check Connectivity before saving anything
                if (DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
                {
                    ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                    ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                    IsErrorVisible = true;
                    return;
                }

                //schedule pass to repo
                var assertExerciseSchedule = new AssetExerciseScheduleModel();
                // The new instance is replaced at once, so the caller's own object is what gets
                // sent.
                assertExerciseSchedule = schedule;

                await App.UpdateAuthTokenIfExpired();
                var result = await App.User.Assets.PutExerciseScheduleAsync(AssetId, assertExerciseSchedule);                                                        //calling web service function
                var resultType = result.Type;
                // This local shadows the Service property, which this method leaves untouched.
                IDialogService Service = DependencyService.Get<IDialogService>();
                if (resultType == AssetExerciseScheduleResultType.OK)
                {
                    var exerciseScheduleMsg = getExerciseScheduleMessage(schedule.StartDate, schedule.EndDate, schedule.Interval);
                    exerciseScheduleMessage = exerciseScheduleMsg;
                    Service.ShowMessage(Helper.Common.GetResourceData.GetResourceValueFromAppData("SchuduledSaved"), Helper.Common.GetResourceData.GetResourceValueFromAppData("Info"));
                    IsSaveEnabled = false;
                    App.DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_ACTION_EXERCISE_SCHEDULE_SAVE, EventActions.SUCCESS);
                }
                else if (resultType == AssetExerciseScheduleResultType.StartDateInPast)
                {
                    // A start date in the past shows StartDateAlert and disables save as a success
                    // does, but is counted as a failed event.
                    Service.ShowMessage(Helper.Common.GetResourceData.GetResourceValueFromAppData("StartDateAlert"), Helper.Common.GetResourceData.GetResourceValueFromAppData("Info"));
                    IsSaveEnabled = false;
                    App.DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_ACTION_EXERCISE_SCHEDULE_SAVE, EventActions.FAILED);
                }
                else
                {
                    // Any other result type leaves IsSaveEnabled as it was.
                    Service.ShowMessage(Helper.Common.GetResourceData.GetResourceValueFromAppData("SchueduleSaveError"), Helper.Common.GetResourceData.GetResourceValueFromAppData("Info"));
                    App.DataAnalyticsServiceHandle.SendEvents(EventTags.EVENT_ACTION_EXERCISE_SCHEDULE_SAVE, EventActions.FAILED);
                }
            }
            catch (WebApiProxyResponseException e)
            {
                // As in the loads, a 401 is logged without showing an error.
                if (e.StatusCode != System.Net.HttpStatusCode.Unauthorized)
                {
                    ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                    ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                    IsErrorVisible = true;
                }

                ExceptionModel exc = new ExceptionModel
                {
                    ExceptionOrigin = "ExerciseScheduleViewModel:exerciseSchedule",
                    ExceptionMessage = "Exception occured while fetching Exercise Schedule data from web services",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exc);
                App.DataAnalyticsServiceHandle.SendErrors(e, DateTime.Now);

            }
            catch (Exception e)
            {
                ErrorHeader = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = Helper.Common.GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;

                ExceptionModel exc = new ExceptionModel
                {
                    ExceptionOrigin = "ExerciseScheduleViewModel:exerciseSchedule",
                    ExceptionMessage = "Exception occured while fetching Exercise Schedule data from web services",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exc);
                App.DataAnalyticsServiceHandle.SendErrors(e, DateTime.Now);
            }
        }
        #endregion

        #region PropertyChanged

        /// <summary>
        /// Raises the event declared in this class, which is the one the interface maps to.
        /// Handlers of this event hear only the names passed here.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
