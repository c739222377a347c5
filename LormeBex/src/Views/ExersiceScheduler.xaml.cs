/*
 * Code-behind for a page that edits an asset's exercise schedule: which option is chosen, how
 * often it recurs, how long it runs, and the start time, start date and end date. Tapping an
 * option row adds a picker built in code to MainLayout and focuses it. The picker's change handler
 * then writes the choice into a label and into exerciseScheduleModel. enableSaveButton then
 * recomputes IsSaveEnabled on the view model from those label texts and view-model flags. The view
 * model calls SetSelectedOptions back to prefill the controls. saveButton_Clicked rebuilds the
 * start and end from the labels and passes the model to saveExerciseSchedule. A "MenuPopup"
 * message toggles the scroll menu overlay.
 */
using System;
using System.Linq;
using LormeBex.CustomControl;
using LormeBex.Helper.Common;
using LormeBex.Helper.CustomControl;
using LormeBex.Helper.Enum;
using LormeBex.Model;
using LormeBex.ViewModel;
using Torlalor.PowerCommand.MobileClient.Models;
using GalaSoft.MvvmLight.Messaging;
using Xamarin.Forms;

namespace LormeBex.Views
{
    /// <summary>
    /// Defines the <see cref="ExerciseScheduler" />
    /// </summary>
    public partial class ExerciseScheduler : ContentPage, IMenuVisiblityHandler, IPageUtil
    {
        #region Variables

        /// <summary>
        /// Static, so the value is shared by every instance of this page;
        /// StringMessageActionHandler passes it to the navigation handler.
        /// </summary>
        public static bool IsEntered { get; set; }
        private string _assetName;
        public bool isRowAlredayTapped;
        private Guid _assetId;
        public string AndroidTitle { get; set; }
        private Guid _siteId;
        public string AssetName
        {
            get
            {
                return _assetName;
            }
            set
            {
                _assetName = value;
            }
        }
        public Guid AssetId
        {
            get
            {
                return _assetId;
            }
            set
            {
                _assetId = value;
            }
        }
        public Guid SiteId
        {
            get { return _siteId; }
            set { _siteId = value; }
        }

        /// <summary>
        /// Schedule being edited. Picker and date handlers fill it in piece by piece, and
        /// saveButton_Clicked completes it before saving.
        /// </summary>
        private AssetExerciseScheduleModel _exerciseScheduleModel;
        public AssetExerciseScheduleModel exerciseScheduleModel
        {
            get
            {
                return _exerciseScheduleModel;
            }
            set
            {
                _exerciseScheduleModel = value;
            }
        }
       
        /// <summary>
        /// These controls are created in the constructor rather than in the layout. Each joins
        /// MainLayout only when its option row is tapped.
        /// </summary>
        private Picker exerciseSchedulePicker, exerciseReccurence, exerciseDuartion;
        private DatePicker startDate, endDate;
        private TimePicker startTime;
        /// <summary>
        /// Holds the most recent date picked in StartDate_DateSelected.
        /// </summary>
        private DateTime tempDate;
        // True by default. So to prevent the alert popup when the screen opens we are making it false.
        bool isJustScreenOpenedStartDate = true;
        // True by default. So to prevent the alert popup when the screen opens we are making it false.
        bool isJustScreenOpenedEndDate = true;
        /// <summary>
        /// Attached to the view model's DeviceNetwork.ReachabilityChanged in OnAppearing.
        /// </summary>
        private event Action<NetworkStatus> _handler;

        private IDialogService service;
        #endregion
        /// <summary>
        /// Binding context of the page; it also carries the string flags (isStartDateSet,
        /// isEndDateSet and others) and the IsSaveEnabled state that the handlers update.
        /// </summary>
        ExerciseSchedulerViewModel exerciseSchedulerViewModel;
        /// <summary>
        /// Start time of day. It is set by the time picker and by saveButton_Clicked, and added to
        /// the start date's midnight to form StartDate.
        /// </summary>
        TimeSpan ts;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ExerciseScheduler"/> class.
        /// </summary>
        /// <param name="assetDetails">The assetDetails<see cref="SingleAssetDetails"/></param>
        public ExerciseScheduler(SingleAssetDetails assetDetails)
        {
            InitializeComponent();
            // Reports this screen to the analytics service as soon as the page is built.
            App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_EXERCISE_SCHEDULER);

            AssetName = assetDetails.AssetName;
            AssetId = assetDetails.AssetId;
            SiteId = assetDetails.SiteID;

            // SetSelectedOptions is handed to the view model as a callback. It uses startDate,
            // endDate, startTime and exerciseReccurence, which are assigned further down in this
            // constructor.
            exerciseSchedulerViewModel = new ExerciseSchedulerViewModel(assetDetails, SetSelectedOptions);
            this.BindingContext = exerciseSchedulerViewModel;

            // The scroll control is the menu overlay: a black layer at 0.6 alpha, hidden until a
            // MenuPopup message or SetMenuVisiblity shows it.
            scroll.PageName = PageIdentifier.ExerciseScheduler;
            scroll.BackgroundColor = Color.FromRgba(0.0, 0.0, 0.0, 0.6);
            scroll.IsVisible = false;

            AndroidTitle = string.Empty;
            // Routes every NotificationMessage sent through the default messenger to
            // RaiseEventAggregator, which acts only on "MenuPopup".
            Messenger.Default.Register<NotificationMessage>(this, RaiseEventAggregator);
            scroll.PageAction = StringMessageActionHandler;
            // Each option row gets a tap recognizer that opens the matching picker; the six
            // handlers follow the same add-then-focus pattern.
            ExerciseSchedule.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => OnExerciseScheduleClicked())
            });
            RecurrenceOption.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => OnReccurenceOptionClicked())
            });
            DurationOption.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => OnDurationOptionClicked())
            });
            StartTime.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => OnStartTimeClicked())
            });
            StartDate.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => OnStartDateClicked())
            });
            EndDate.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => OnEndDateClicked())
            });
            // The Title strings set on these pickers are what onPickerSelectedIndexChanges
            // compares against to tell them apart, so a Title must match those literals exactly.
            exerciseSchedulePicker = new Picker
            {
                Title = "Exercise Schedule",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                AutomationId = "SchedulePicker"
            };
            GetResourceData.GetResourceValueFromAppData("Enable");
            // Enable is item 0 and Disable is item 1. Selection is later resolved by comparing the
            // label text with the same resource value.
            exerciseSchedulePicker.Items.Add(GetResourceData.GetResourceValueFromAppData("Enable"));
            exerciseSchedulePicker.Items.Add(GetResourceData.GetResourceValueFromAppData("Disable"));

            exerciseSchedulePicker.SelectedIndexChanged += (object sender, EventArgs args) =>
            {
                this.onPickerSelectedIndexChanges( sender,  args);
            };

            exerciseReccurence = new Picker
            {
                Title = "Exercise Reccurence",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                AutomationId = "RecurrencePicker"
            };
            // Item order matters: index 0 is OneTime, and SetSelectedOptions and OnEndDateClicked
            // treat SelectedIndex 0 as one-time.
            exerciseReccurence.Items.Add(GetResourceData.GetResourceValueFromAppData("OneTime"));
            exerciseReccurence.Items.Add(GetResourceData.GetResourceValueFromAppData("Daily"));
            exerciseReccurence.Items.Add(GetResourceData.GetResourceValueFromAppData("Weekly"));
            exerciseReccurence.Items.Add(GetResourceData.GetResourceValueFromAppData("Biweekly"));
            exerciseReccurence.Items.Add(GetResourceData.GetResourceValueFromAppData("Monthly"));


            exerciseReccurence.SelectedIndexChanged += (object sender, EventArgs args) =>
            {
                var picker = (Picker)sender;
                ScheduledEventInterval temp;
                // Parses the displayed item text as an enum name. If the resource text is not an
                // enum name, TryParse fails and temp holds the enum's zero value.
                System.Enum.TryParse(exerciseReccurence.Items[picker.SelectedIndex], out temp);
                var startdateTime = new DateTime();
                // Adds the picked day's midnight ticks to the time-of-day ticks. For example,
                // midnight of the chosen day plus 14:30 gives 14:30 on that day.
                startdateTime = new DateTime(startDate.Date.Ticks + startTime.Time.Ticks);
                // Re-running SetSelectedOptions with the new interval re-clamps the dates. For a
                // one-time interval, it also pins the end date to the start date and greys
                // lastDate.
                SetSelectedOptions(new AssetExerciseScheduleModel { Interval = temp, StartDate = startdateTime, EndDate = endDate.Date });
                this.onPickerSelectedIndexChanges(sender, args);

            };

            exerciseDuartion = new Picker
            {
                Title = "Exercise Duration",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                AutomationId = "DurationPicker"
            };
            // Durations are minutes, stored as strings and later read back with Convert.ToInt32.
            exerciseDuartion.Items.Add("10");
            exerciseDuartion.Items.Add("20");
            exerciseDuartion.Items.Add("30");
            exerciseDuartion.Items.Add("40");
            exerciseDuartion.Items.Add("50");
            exerciseDuartion.Items.Add("60");

            exerciseDuartion.SelectedIndexChanged += (object sender, EventArgs args) =>
            {
                this.onPickerSelectedIndexChanges(sender, args);
            };

            startTime = new TimePicker
            {
                Format = "t",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                AutomationId = "StartTimePicker"
            };

            // Reacts only to changes of the Time property and ignores the picker's other property
            // notifications.
            startTime.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
                {
                    this.ts = startTime.Time;
                    // Formats the time through a DateTime built from its ticks. For example, 14:30
                    // shows as 02:30 PM in an English culture.
                    this.beginTime.Text = new DateTime(startTime.Time.Ticks).ToString("hh:mm tt");
                    exerciseSchedulerViewModel.isStartTimeSet = startTime.Time.ToString();
                    DateTime temp;
                    // StartDate is updated only once a start date string has been recorded that
                    // parses as a date; before that, only ts changes.
                    if(DateTime.TryParse(exerciseSchedulerViewModel.isStartDateSet,out temp))
                    {
                        exerciseScheduleModel.StartDate = temp + this.ts;
                    }

                    if (Device.OS == TargetPlatform.iOS)
                    {
                        startTime.IsVisible = false;
                    }
                    enableSaveButton();
           
                }
            };

            // Format "D" is the long date pattern. The option labels, however, use "MMMM dd, yyyy"
            // text that other handlers parse back.
            startDate = new DatePicker
            {
                Format = "D",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                AutomationId = "StartDatePicker"
            };
            // DateSelected also fires when Date is set in code, as SetSelectedOptions does, which
            // is why the isJustScreenOpened flags exist.
            startDate.DateSelected += StartDate_DateSelected;
            startDate.Unfocused += DatePicker_Unfocused;

            endDate = new DatePicker
            {
                Format = "D",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                AutomationId = "EndDatePicker"
            };
            endDate.DateSelected += EndDate_DateSelected;
            endDate.Unfocused += EndDatePicker_Unfocused;

            // Created last, so the picker handlers have a model to write into once the page is
            // shown.
            exerciseScheduleModel = new AssetExerciseScheduleModel();
        }

        private void SetSelectedOptions(AssetExerciseScheduleModel schedule)
        {
            // A null schedule leaves every control as it was.
            if (schedule == null)
            {
                return;
            }
            // Past dates cannot be picked on either picker, because the minimums are reset to now
            // on each call.
            startDate.MinimumDate = DateTime.Now;
            endDate.MinimumDate = DateTime.Now;
            // A start in the past is moved up to now. The end date is used only when it is set and
            // lies in the future; otherwise it also becomes now.
            startDate.Date = schedule.StartDate > DateTime.Now ? schedule.StartDate : DateTime.Now;
            endDate.Date = schedule.EndDate != null && schedule.EndDate > DateTime.Now ? (schedule.EndDate ?? DateTime.Now) : DateTime.Now;
            beginDate.Text = startDate.Date.ToString("MMMM dd, yyyy");
            lastDate.Text = endDate.Date.ToString("MMMM dd, yyyy");
            // Setting Time triggers the PropertyChanged handler above when the value differs,
            // which refreshes beginTime, ts and the save state.
            startTime.Time = schedule.StartDate.TimeOfDay;

            // For one-time schedules the end date mirrors the start date and lastDate is grey. Any
            // other interval shows lastDate in white.
            if (exerciseReccurence.SelectedIndex == 0 || schedule.Interval == ScheduledEventInterval.OneTime)
            {
                lastDate.TextColor = Color.Gray;
                endDate.Date = startDate.Date;
                lastDate.Text = startDate.Date.ToString("MMMM dd, yyyy");
            }
            else
            {
                lastDate.TextColor = Color.White;
            }
            enableSaveButton();
        }
        // To hide iOS time picker once time is changed
        private void TimePicker_Unfocused(object sender, FocusEventArgs e)
        {
            if (Device.OS == TargetPlatform.iOS)
            {
                startTime.IsVisible = false;
            }
        }
        // To hide iOS datepicker once date is changed
        private void DatePicker_Unfocused(object sender, FocusEventArgs e)
        {
            if (Device.OS == TargetPlatform.iOS)
            {
                startDate.IsVisible = false;
            }
        }
        // To hide iOS datepicker once End Date changed
        private void EndDatePicker_Unfocused(object sender, FocusEventArgs e)
        {
            if (Device.OS == TargetPlatform.iOS)
            {
                endDate.IsVisible = false;
            }
        }
        #endregion
        #region UI events

        private void OnEndDateClicked()
        {
            // Before opening, the end date is raised to the start date if it lies before it or
            // before now, and the label follows.
            if (endDate.Date < DateTime.Now || endDate.Date < startDate.Date)
            {
                endDate.Date = startDate.Date;
                lastDate.Text = endDate.Date.ToString("MMMM dd, yyyy");
            }
            //return if the interval is OneTime or Now
            endDate.MinimumDate = startDate.Date;
			// One-time schedules return here, so the end-date picker never opens; the clamped date
			// above still applies.
			if (exerciseReccurence.SelectedIndex == 0 || recurrenceOption.Text == "OneTime")
			{
				return;
			}
				
			
			if (Device.OS == TargetPlatform.iOS)
			{
				// On iOS, enabling and focusing are posted to the main thread, so they run on a
				// later pass of the UI loop after the picker joins the layout.
				MainLayout.Children.Add(endDate);
				Device.BeginInvokeOnMainThread(() =>
				{
					endDate.IsEnabled = true;
					endDate.Focus();
				});
			}
			else
			{
				// On other platforms, focus is requested right away, and only when the picker is
				// not already focused.
				MainLayout.Children.Add(endDate);
				if (!endDate.IsFocused)
					endDate.Focus();
			}

        }
        /// <summary>
        /// Shows the start time picker the same way the other rows do. The new time is handled in
        /// the PropertyChanged handler set up in the constructor.
        /// </summary>
        private void OnStartTimeClicked()
        {
            if (Device.OS == TargetPlatform.iOS)
            {
                MainLayout.Children.Add(startTime);
                Device.BeginInvokeOnMainThread(() =>
                {
                    startTime.IsEnabled = true;
                    startTime.Focus();
                });
            }
            else
            {
                MainLayout.Children.Add(startTime);
                if (!startTime.IsFocused)
                    startTime.Focus();
            }
        }
        private void OnStartDateClicked()
        {
            // Both minimums are reset to now, and both dates are clamped before the picker opens.
            // This keeps the end date from starting out before the start date.
            startDate.MinimumDate = DateTime.Now;
            endDate.MinimumDate = DateTime.Now;

            if (startDate.Date < DateTime.Now)
            {
                startDate.Date = DateTime.Now;
                beginDate.Text = DateTime.Now.ToString("MMMM dd, yyyy");
            }
            if (endDate.Date < DateTime.Now || endDate.Date < startDate.Date)
            {
                endDate.Date = startDate.Date;
                lastDate.Text = endDate.Date.ToString("MMMM dd, yyyy");
            }

            if (Device.OS == TargetPlatform.iOS)
            {
                MainLayout.Children.Add(startDate);
                Device.BeginInvokeOnMainThread(() =>
                {
                    startDate.IsEnabled = true;
                    startDate.Focus();
                });
            }
            else
            {
                MainLayout.Children.Add(startDate);
                if (!startDate.IsFocused)
                    startDate.Focus();
            }
        }
        // Depending on end date selection, Last date on the option frame is updated.
        private void EndDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                if (Device.OS == TargetPlatform.iOS)
                {
                    endDate.IsVisible = false;
                }
                // Sets the lastDate from date picker upon selecting date.
                DateTime newDate = e.NewDate;
                // Reads the start date back from the label's "MMMM dd, yyyy" text. If that text
                // does not parse as a date, the exception falls to the catch below.
                DateTime _beginDate = Convert.ToDateTime(beginDate.Text.ToString());
                DateTime current = DateTime.Now;
                var timeSpan = newDate.Subtract(_beginDate);
                var timeSpan2 = _beginDate.Subtract(current);
                // TimeSpan.Days truncates toward zero, so only a gap of a full day counts. Both
                // values are at midnight, so an end date one day before the start gives Days -1
                // and the alert.
                if (timeSpan.Days < 0 && !isJustScreenOpenedEndDate)
                {
                    DependencyService.Get<IDialogService>().ShowMessage(GetResourceData.GetResourceValueFromAppData("EndDateAlert"), GetResourceData.GetResourceValueFromAppData("Info"));
                    lastDate.Text = GetResourceData.GetResourceValueFromAppData("NotSet");
                    exerciseSchedulerViewModel.IsSaveEnabled = false;
                }
                else if (timeSpan2.Days < 0 && !isJustScreenOpenedEndDate)
                {
                    DependencyService.Get<IDialogService>().ShowMessage(GetResourceData.GetResourceValueFromAppData("StartDateAlert"), GetResourceData.GetResourceValueFromAppData("Info"));
                    beginDate.Text = GetResourceData.GetResourceValueFromAppData("NotSet");
                    exerciseSchedulerViewModel.IsSaveEnabled = false;
                }
                else
                {
                    // On success, the end date is written in three places: the label, the
                    // view-model string and the model's EndDate at midnight.
                    lastDate.Text = newDate.Date.ToString("MMMM dd, yyyy");
                    exerciseSchedulerViewModel.isEndDateSet = newDate.Date.ToString("MMMM dd, yyyy");
                    exerciseScheduleModel.EndDate = newDate.Date;
                    enableSaveButton();
                }
            }
            catch (Exception ex)

            {
                // Errors are reported to analytics rather than rethrown, so a bad label leaves the
                // page as it was.
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
            }
            // Cleared after the first selection, whatever its outcome, so the programmatic
            // selection when the screen opens never raises an alert.
            isJustScreenOpenedEndDate = false;
        }
        // Function to Enable save button if all the fields are valid.
        private void enableSaveButton()
        {
            // Any label with null text keeps saving disabled.
            if (scheduleOption.Text == null || recurrenceOption.Text == null || beginTime.Text == null || beginDate.Text == null || lastDate.Text == null || durationOption.Text == null)
            {
                exerciseSchedulerViewModel.IsSaveEnabled = false;
                return;
            }
            // Saving turns on only when none of the five option labels holds the NotSet text and
            // the view model allows it: disableSaveButton is false and gensetStatus is true.
            // beginTime is checked only for null. If these conditions fail, IsSaveEnabled keeps
            // its earlier value.
            if (scheduleOption.Text.CompareTo(GetResourceData.GetResourceValueFromAppData("NotSet")) != 0 && recurrenceOption.Text.CompareTo(GetResourceData.GetResourceValueFromAppData("NotSet")) != 0 && beginDate.Text.CompareTo(GetResourceData.GetResourceValueFromAppData("NotSet")) != 0 &&
                lastDate.Text.CompareTo(GetResourceData.GetResourceValueFromAppData("NotSet")) != 0 && durationOption.Text.CompareTo(GetResourceData.GetResourceValueFromAppData("NotSet")) != 0 && exerciseSchedulerViewModel.disableSaveButton == false && exerciseSchedulerViewModel.gensetStatus == true)
            {
                exerciseSchedulerViewModel.IsSaveEnabled = true;
            }
            // For a start date of today, a start time already past, compared in whole minutes,
            // turns saving off again. For example, a start of 09:00 (540) against a current time
            // of 10:15 (615) disables it.
            if(startDate.Date == DateTime.Now.Date)
            {
                var hours = (int)startTime.Time.TotalMinutes;
                var Currenthours = (int)DateTime.Now.TimeOfDay.TotalMinutes;
                if(hours< Currenthours)
                {
                    exerciseSchedulerViewModel.IsSaveEnabled = false;
                }
            }
        }
        // Depending on start date selection End date is updated.
        private void StartDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            // The same end-date clamp as OnStartDateClicked, applied after the pick so that the
            // end never lies before the new start.
            if (endDate.Date < DateTime.Now || endDate.Date < startDate.Date)
            {
                endDate.Date = startDate.Date;
                lastDate.Text = endDate.Date.ToString("MMMM dd, yyyy");
            }
            endDate.MinimumDate = startDate.Date;

            if (Device.OS == TargetPlatform.iOS)
            {
                startDate.IsVisible = false;
            }
            var newDate = e.NewDate;
            tempDate = newDate;
            var current = DateTime.Now;
            // The picked date is at midnight, so any day from today on gives Days of 0 or more,
            // and only earlier days raise the start alert.
            var timeSpan = newDate.Subtract(current);

            if (timeSpan.Days < 0 && !isJustScreenOpenedStartDate)
            {
                DependencyService.Get<IDialogService>().ShowMessage(GetResourceData.GetResourceValueFromAppData("StartDateAlert"), GetResourceData.GetResourceValueFromAppData("Info"));
                beginDate.Text = GetResourceData.GetResourceValueFromAppData("NotSet");
                exerciseSchedulerViewModel.IsSaveEnabled = false;
            }
            else
            {
                beginDate.Text = newDate.Date.ToString("MMMM dd, yyyy");
                exerciseSchedulerViewModel.isStartDateSet = newDate.Date.ToString("MMMM dd, yyyy");
                // The start combines the picked day with the last time of day in ts.
                exerciseScheduleModel.StartDate = newDate.Date + this.ts;
                if (recurrenceOption.Text != null)
                {
                    // When the recurrence label equals the OneTime enum name, the end date follows
                    // the start date in both the label and the model.
                    if (recurrenceOption.Text.CompareTo(ScheduledEventInterval.OneTime.ToString()) == 0)
                    {
                        lastDate.Text = beginDate.Text;
                        exerciseScheduleModel.EndDate = newDate.Date;
                    }
                }
                enableSaveButton();
            }
            isJustScreenOpenedStartDate = false;
        }
        /// <summary>
        /// The ForceOnAppearing
        /// </summary>
        public void ForceOnAppearing()
        {
            // Lets other code re-run the appearance logic, including the network check, without
            // navigating.
            this.OnAppearing();
        }
        // When ever the screen appears network status is set
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This condition governs only the removal on the next line; the += after it runs on
            // every appearance.
            if (_handler != null || exerciseSchedulerViewModel.DeviceNetwork != null)
                exerciseSchedulerViewModel.DeviceNetwork.ReachabilityChanged -= _handler;
                exerciseSchedulerViewModel.DeviceNetwork.ReachabilityChanged += _handler;

            // When offline, the page shows the connection error text from the assets resources.
            if (exerciseSchedulerViewModel.DeviceNetwork.InternetConnectionStatus().Equals(NetworkStatus.NotReachable))
            {
                exerciseSchedulerViewModel.ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
                exerciseSchedulerViewModel.ErrorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
                exerciseSchedulerViewModel.IsErrorVisible = true;
            }
            else if (exerciseSchedulerViewModel.IsErrorVisible)
            {
                exerciseSchedulerViewModel.IsSaveEnabled = false;
            }
        }
        //depending on the selection of Drop Down values in pickers the options values are changed
        private void onPickerSelectedIndexChanges(object sender, EventArgs args)
        {
            // Dispatches on the picker's Title, which must equal the literal titles given in the
            // constructor.
            var picker = (Picker)sender;
            string title = picker.Title;
            if (Device.OS == TargetPlatform.iOS)
            {
                // The iOS branch also hides the picker after each choice; otherwise both branches
                // match, except for the duration calculation.
                if (title.Equals("Exercise Schedule"))
                {
                    scheduleOption.Text = picker.Items[picker.SelectedIndex];
                    if (scheduleOption.Text == GetResourceData.GetResourceValueFromAppData("Enable"))
                    {
                        exerciseScheduleModel.Enabled = true;
                    }
                    else { exerciseScheduleModel.Enabled = false; }
                    picker.IsVisible = false;
                }
                if (title.Equals("Exercise Reccurence"))
                {
                    recurrenceOption.Text = picker.Items[picker.SelectedIndex];
                    // Looks for the enum member whose name equals the label text. When none
                    // matches, Interval and isreccurenceEnabled keep their earlier values.
                    foreach (int interval in System.Enum.GetValues(typeof(ScheduledEventInterval)))
                    {
                        if (recurrenceOption.Text.ToString().Equals(System.Enum.GetName(typeof(ScheduledEventInterval), interval)))
                        {
                            exerciseScheduleModel.Interval = (ScheduledEventInterval)interval;
                            exerciseSchedulerViewModel.isreccurenceEnabled = exerciseScheduleModel.Interval.ToString();
                        }
                    }
                    picker.IsVisible = false;
                }
                if (title.Equals("Exercise Duration"))
                {
                    exerciseSchedulerViewModel.isMinutesSet = GetResourceData.GetResourceValueFromAppData("Mins");
                    durationOption.Text = picker.Items[picker.SelectedIndex];
                    var duration = Convert.ToInt32(durationOption.Text);
                    // The single-argument TimeSpan constructor takes ticks, so 30 here is 30
                    // ticks. saveButton_Clicked rebuilds the duration in minutes when its Minutes
                    // component is 0.
                    var timeSpan = new TimeSpan(duration);
                    exerciseScheduleModel.Duration = timeSpan;
                    picker.IsVisible = false;
                }
            }
            else
            {
                if (title.Equals("Exercise Schedule"))
                {
                    scheduleOption.Text = picker.Items[picker.SelectedIndex];
                    if (scheduleOption.Text == GetResourceData.GetResourceValueFromAppData("Enable"))
                    {
                        exerciseScheduleModel.Enabled = true;
                    }
                    else { exerciseScheduleModel.Enabled = false; }
                }
                if (title.Equals("Exercise Reccurence"))
                {
                    recurrenceOption.Text = picker.Items[picker.SelectedIndex];
                    foreach (int interval in System.Enum.GetValues(typeof(ScheduledEventInterval)))
                    {
                        if (recurrenceOption.Text.ToString().Equals(System.Enum.GetName(typeof(ScheduledEventInterval), interval)))
                        {
                            exerciseScheduleModel.Interval = (ScheduledEventInterval)interval;
                            exerciseSchedulerViewModel.isreccurenceEnabled = exerciseScheduleModel.Interval.ToString();
                        }
                    }
                }
                if (title.Equals("Exercise Duration"))
                {
                    exerciseSchedulerViewModel.isMinutesSet = GetResourceData.GetResourceValueFromAppData("Mins");
                    durationOption.Text = picker.Items[picker.SelectedIndex];
                    var duration = Convert.ToInt32(durationOption.Text);
                    // Here the value is read as minutes: 30 becomes a 30-minute TimeSpan.
                    var timeSpan = new TimeSpan(0, duration, 0);
                    exerciseScheduleModel.Duration = timeSpan;
                }
            }
            // Runs after every picker choice so that the save state reflects the new label text.
            enableSaveButton();



        }
        private void OnExerciseScheduleClicked()
        {
            //Depending on Platform Pickers are fired on separate ways
            if (Device.OS == TargetPlatform.iOS)
            {
                // The schedule picker joins MainLayout only when its row is tapped; focus opens
                // the platform's picker.
                MainLayout.Children.Add(exerciseSchedulePicker);
                Device.BeginInvokeOnMainThread(() =>
                {
                    exerciseSchedulePicker.IsEnabled = true;
                    exerciseSchedulePicker.Focus();
                });
            }
            else
            {
                MainLayout.Children.Add(exerciseSchedulePicker);
                if (!exerciseSchedulePicker.IsFocused)
                    exerciseSchedulePicker.Focus();
            }
        }

        private void OnReccurenceOptionClicked()
        {
            //Depending on Platform Picker is fired on separate ways
            if (Device.OS == TargetPlatform.iOS)
            {
                // The recurrence picker opens the same way; its choice arrives in the
                // SelectedIndexChanged handler from the constructor.
                MainLayout.Children.Add(exerciseReccurence);
                Device.BeginInvokeOnMainThread(() =>
                {
                    exerciseReccurence.IsEnabled = true;
                    exerciseReccurence.Focus();
                });
            }
            else
            {
                MainLayout.Children.Add(exerciseReccurence);
                if (!exerciseReccurence.IsFocused)
                    exerciseReccurence.Focus();
            }
        }

        private void OnDurationOptionClicked()
        {
            if (Device.OS == TargetPlatform.iOS)
            {
                // The duration picker opens the same way; its choice arrives in
                // onPickerSelectedIndexChanges.
                MainLayout.Children.Add(exerciseDuartion);
                Device.BeginInvokeOnMainThread(() =>
                {
                    exerciseDuartion.IsEnabled = true;
                    exerciseDuartion.Focus();
                });
            }
            else
            {
                MainLayout.Children.Add(exerciseDuartion);
                if (!exerciseDuartion.IsFocused)
                    exerciseDuartion.Focus();
            }
        }

        private void RaiseEventAggregator(NotificationMessage notificationObject)
        {
            // Ignores every notification except "MenuPopup", and does nothing while the navigation
            // stack is empty.
            if (notificationObject.Notification != "MenuPopup" || Navigation.NavigationStack.Count == 0)
            {
                return;
            }
            // A visible menu is always hidden, but it is shown only when this page is on top of
            // the navigation stack. This stops pages lower in the stack from opening their own
            // overlay.
            if (scroll.IsVisible)
            {
                scroll.IsVisible = false;
            }
            else
            {
                if (Navigation.NavigationStack.Last() == this)
                {
                    scroll.IsVisible = true;
                }
            }

        }

        private async void StringMessageActionHandler(ICustomMessage message)
        {
            // Closes the overlay first, then hands the menu message, IsEntered, the navigation
            // object and AndroidTitle to a new NavigationMessageHandler.
            scroll.IsVisible = false;
            NavigationMessageHandler navigationMessageHandle = new NavigationMessageHandler();
            navigationMessageHandle.StringMessageActionHandler(message, IsEntered, Navigation, AndroidTitle);
        }

        public void SetMenuVisiblity()
        {
            if (Navigation.NavigationStack.Count == 0)
            {
                return;
            }
            // Toggles the overlay, provided the navigation stack is not empty.
            scroll.IsVisible = !scroll.IsVisible;
        }
        private void saveButton_Clicked(object sender, EventArgs e)
        {
            DateTime FullTime;
            // Equal begin and end label texts are allowed only for one-time schedules, whose end
            // becomes that day at 23:59:59. Any other interval shows the end-date alert and stops
            // the save.
            if (beginDate.Text == lastDate.Text)
            {
                if (recurrenceOption.Text == ScheduledEventInterval.OneTime.ToString())
                {
                    TimeSpan dayEnd = new TimeSpan(23, 59, 59);
                    exerciseScheduleModel.EndDate = Convert.ToDateTime(beginDate.Text.ToString()) + dayEnd;
                }
                else
                {
                    DependencyService.Get<IDialogService>().ShowMessage(GetResourceData.GetResourceValueFromAppData("EndDateAlert"), GetResourceData.GetResourceValueFromAppData("Info"));
                    return;
                }
            }


            // A Minutes component of 0 covers an unset duration and also 60 minutes, which is 1
            // hour and 0 minutes. In either case, the duration is rebuilt from the label as whole
            // minutes, so 60 stays 60 minutes.
            if (exerciseScheduleModel.Duration.Minutes == 0)
            {
                var duration = Convert.ToInt32(durationOption.Text);
                var timeSpan = new TimeSpan(0, duration, 0);
                exerciseScheduleModel.Duration = timeSpan;
            }

            // When the interval still reads "Now", it is recovered by comparing the label with
            // each enum name's localized resource text.
            if (exerciseScheduleModel.Interval.ToString().Equals("Now"))
            {
                foreach (int interval in System.Enum.GetValues(typeof(ScheduledEventInterval)))
                {
                    if (recurrenceOption.Text.ToString().Equals(Helper.Common.GetResourceData.GetResourceValueFromAppData(System.Enum.GetName(typeof(ScheduledEventInterval), interval))))
                    {
                        exerciseScheduleModel.Interval = (ScheduledEventInterval)interval;
                        exerciseSchedulerViewModel.isreccurenceEnabled = exerciseScheduleModel.Interval.ToString();
                    }
                }
            }



            // When no end date was recorded, it is parsed from the lastDate label.
            if (!exerciseScheduleModel.EndDate.HasValue)
            {
                exerciseScheduleModel.EndDate = DateTime.Parse(lastDate.Text.ToString());
                exerciseSchedulerViewModel.isEndDateSet = lastDate.Text.ToString();
            }

            if (scheduleOption.Text == GetResourceData.GetResourceValueFromAppData("Enable"))
            {
                exerciseScheduleModel.Enabled = true;
            }
            else { exerciseScheduleModel.Enabled = false; }
            // Reparses the displayed time, for example "02:30 PM" to 14:30, and combines it with
            // the begin date label. StartDate therefore reflects exactly what the labels show.
            FullTime = (DateTime.Parse(beginTime.Text.ToString()));
            this.ts = FullTime.TimeOfDay;
            exerciseScheduleModel.StartDate = Convert.ToDateTime(beginDate.Text.ToString()) + ts;
            exerciseSchedulerViewModel.isStartDateSet = beginDate.Text.ToString();
            exerciseSchedulerViewModel.isStartTimeSet = beginTime.Text.ToString();
            // The fully built model goes to the view model, which carries out the save.
            exerciseSchedulerViewModel.saveExerciseSchedule(exerciseScheduleModel);
        }
    }
    #endregion
}
