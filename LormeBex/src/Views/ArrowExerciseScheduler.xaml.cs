/*
 * Lets the user pick a day, time and recurrence for an exercise schedule and keeps those pickers
 * in sync with an ExerciseSchedulerViewModel in both directions. The day and recurrence pickers,
 * and the Android time picker, are built in code, start hidden and outside the layout, and are
 * added and focused when their tap targets are touched. On iOS the time comes from a picker
 * declared in XAML instead. Each user change sends the day index, time and recurrence index to the
 * view model through SetUIValues. The view model pushes values back through the SetSelectedOptions
 * callback, which raises IsChangedFromViewModel so the picker handlers do not echo them back. A
 * separate overlay, scroll, is toggled by SetMenuVisiblity, and its message actions are passed to
 * NavigationMessageHandler.
 */
using System;
using Xamarin;
using Xamarin.Forms;
using LormeBex.Helper;
using LormeBex.Helper.CustomControl;
using LormeBex.Model;
using LormeBex.ViewModel;
using Torlalor.PowerCommand.MobileClient.Models;
using Xamarin.Forms.Internals;
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;

namespace LormeBex.Views
{
    public partial class ArrowExerciseScheduler : ContentPage,IMenuVisiblityHandler
    {
        
        /// <summary>
        /// Created in the constructor and used as the binding context; every user change on the
        /// pickers is reported to it.
        /// </summary>
        ExerciseSchedulerViewModel exerciseSchedulerViewModel;
        Picker ReccurencePicker;
        Picker DaysPicker;
        /// <summary>
        /// Created only on Android, so it stays null on iOS; each read of it is guarded by a
        /// platform check.
        /// </summary>
        LormeBex.Helper.CustomControl.CustomTimePicker TimeOptionPicker;
        TimeSpan ts;
        private AssetExerciseScheduleModel _exerciseScheduleModel;

        /// <summary>
        /// True only while SetSelectedOptions writes view-model values into the pickers; each
        /// change handler checks it so those writes are not sent back to the view model as if the
        /// user made them.
        /// </summary>
        private bool IsChangedFromViewModel;

        public AssetExerciseScheduleModel exerciseScheduleModel
        {
            get { return _exerciseScheduleModel; }
            set
            {
                this._exerciseScheduleModel = value;
            }
        }

        /// <summary>
        /// Static, so its value is shared by every instance of this page; it is handed to
        /// NavigationMessageHandler when an overlay message arrives.
        /// </summary>
        public static bool IsEntered { get; set; }
        
        public string AndroidTitle { get; set; }

        public ArrowExerciseScheduler(SingleAssetDetails assetDetails)
        {
            InitializeComponent();

            // Send Page Tag
            App.DataAnalyticsServiceHandle.SendPageName(ScreenTags.SCR_EXERCISE_SCHEDULER, Helper.Enum.ScreenParams.ARROW.ToString());

            // SetSelectedOptions is passed as the callback the view model uses to push day, time
            // and recurrence back into the pickers.
            exerciseSchedulerViewModel = new ExerciseSchedulerViewModel(assetDetails, true, SetSelectedOptions);
            this.BindingContext = exerciseSchedulerViewModel;

            scroll.PageName = PageIdentifier.ExerciseScheduler;
            // The overlay is black at 60% opacity and stays hidden until SetMenuVisiblity toggles
            // it.
            scroll.BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            scroll.IsVisible = false;

            AndroidTitle = string.Empty;
            scroll.PageAction = StringMessageActionHandler;

            SelectTime.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command (() => OnTimeClicked())
            });
            Recurrence.GestureRecognizers.Add (new TapGestureRecognizer 
                {
                    Command = new Command (() => OnReccurenceOptionClicked ())
                 });
            SelectDay.GestureRecognizers.Add (new TapGestureRecognizer 
                {
                    Command = new Command (() => OnDayClicked ())
                });
            
            ReccurencePicker = new Picker
            {
                Title = "Repeat",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };
           
            // The order of these four items fixes the recurrence index sent to the view model:
            // Never 0, Weekly 1, BiMonthly 2, Monthly 3.
            ReccurencePicker.Items.Add(LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Never"));
            ReccurencePicker.Items.Add(LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Weekly"));
            ReccurencePicker.Items.Add(LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("BiMonthly"));
            ReccurencePicker.Items.Add(LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Monthly"));
            // All three values are sent on each change, not only the recurrence, so the view model
            // always receives a full set; the time is read from whichever picker the platform
            // uses.
            ReccurencePicker.SelectedIndexChanged += (sender, args) =>
            {
                if (!IsChangedFromViewModel)
                {
                    var timeSpan = Device.OS == TargetPlatform.Android ? TimeOptionPicker.Time : CustomTimeOptionPicker.Time;

                    exerciseSchedulerViewModel.SetUIValues(DaysPicker.SelectedIndex, timeSpan, ReccurencePicker.SelectedIndex);

                }
            };

            DaysPicker = new Picker
            {
                Title = "Select Day",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };

            // Indices run from Sunday 0 to Saturday 6, so choosing Wednesday sends a day index of
            // 3.
            DaysPicker.Items.Add(LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Sunday"));
            DaysPicker.Items.Add(LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Monday"));
            DaysPicker.Items.Add(LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Tuesday"));
            DaysPicker.Items.Add(LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Wednesday"));
            DaysPicker.Items.Add(LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Thursday"));
            DaysPicker.Items.Add(LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Friday"));
            DaysPicker.Items.Add(LormeBex.Helper.Common.GetResourceData.GetResourceValueFromAppData("Saturday"));

            DaysPicker.SelectedIndexChanged += (sender, args) =>
            {
                if (!IsChangedFromViewModel)
                {
                    var timeSpan = Device.OS == TargetPlatform.Android ? TimeOptionPicker.Time : CustomTimeOptionPicker.Time;
                    exerciseSchedulerViewModel.SetUIValues(DaysPicker.SelectedIndex, timeSpan, ReccurencePicker.SelectedIndex);

                }
            };

            // On Android, tapping the TimeSelected view opens the hidden code-built picker; on
            // iOS, the XAML picker is shown directly, which is why OnTimeClicked does nothing
            // there.
            if (Device.OS == TargetPlatform.Android)
            {
                this.TimeSelected.IsVisible = true;
                this.CustomTimeOptionPicker.IsVisible = false;

                TimeOptionPicker = new LormeBex.Helper.CustomControl.CustomTimePicker()
                {
                    Format = "t",
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    IsVisible = false
                };

                // PropertyChanged fires for any property, including IsEnabled and IsVisible set
                // when the picker is opened, so only changes to Time are forwarded.
                TimeOptionPicker.PropertyChanged += (sender, e) =>
                {
                    if (!IsChangedFromViewModel)
                    {
                        if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
                        {
                            exerciseSchedulerViewModel.SetUIValues(DaysPicker.SelectedIndex, TimeOptionPicker.Time, ReccurencePicker.SelectedIndex);
                        }
                    }
                };
            }
            else if (Device.OS == TargetPlatform.iOS)
            {
                this.CustomTimeOptionPicker.IsVisible = true;
                this.TimeSelected.IsVisible = false;
            }
        }

        /// <summary>
        /// Writes the day, then the time, then the recurrence into the pickers with
        /// IsChangedFromViewModel raised, so none of the resulting change events reach the view
        /// model; the flag is cleared on both the normal and the exception path.
        /// </summary>
        private void SetSelectedOptions(int dayIndex, TimeSpan timeSelected, int recurrenceIndex, int timeIndex)
        {
            try
            {
                IsChangedFromViewModel = true;
                this.DaysPicker.SelectedIndex = dayIndex;

                if (Device.OS == TargetPlatform.iOS)
                {
                    this.CustomTimeOptionPicker.Time = timeSelected;
                }
                else if (Device.OS == TargetPlatform.Android)
                {
                    this.TimeOptionPicker.Time = timeSelected;
                }

                this.ReccurencePicker.SelectedIndex = recurrenceIndex;
            }
            catch (Exception ex)
            {
                // The flag is cleared before rethrowing so that later user edits are still
                // forwarded after a failed update; the error is reported to analytics first.
                IsChangedFromViewModel = false;
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
                throw;
            }
            IsChangedFromViewModel = false;
        }

        private void onPickerSelectedIndexChanges(object sender, EventArgs args)
        {
            if (!IsChangedFromViewModel)
            {
                var timeSpan = Device.OS == TargetPlatform.Android ? TimeOptionPicker.Time : CustomTimeOptionPicker.Time;
                // UpdateUIPropertiesValue is a delegate on the view model and may be unset, so it
                // is invoked only when not null.
                if (exerciseSchedulerViewModel.UpdateUIPropertiesValue != null)
                {
                    exerciseSchedulerViewModel.UpdateUIPropertiesValue(DaysPicker.SelectedIndex, timeSpan, ReccurencePicker.SelectedIndex);
                }
            }
        }

        void OnDayClicked()
        {
            // Taps are ignored while the schedule is disabled in the view model; the same check
            // guards the time and recurrence taps.
            if (!exerciseSchedulerViewModel.IsArrowExcerciseScheduleEnabled) return;

            if (Device.OS == TargetPlatform.Android)
            {
                // The pickers start hidden and outside the layout; they are added here so that
                // Focus can open the native selection dialog. A picker already in the layout is not added again.
                AddToLayoutOnce(DaysPicker);

                // Enabling and focusing are queued on the main thread, so they run after the
                // current tap handling finishes and the picker has been added to the layout.
                Device.BeginInvokeOnMainThread(() =>
                {
                    DaysPicker.IsEnabled = true;
                    DaysPicker.Focus();
                });
            }
            else
            {
                AddToLayoutOnce(DaysPicker);

                // On other platforms, Focus is called only when the picker is not already focused,
                // so repeated taps do not focus it again.
                if (!DaysPicker.IsFocused)
                {
                    DaysPicker.Focus();
                }
            }
        }

        /// <summary>
        /// Adds a picker to the layout unless it is already one of its children.
        /// </summary>
        void AddToLayoutOnce(View picker)
        {
            // Without this check, a second tap would add the same picker to MainLayout twice.
            if (!MainLayout.Children.Contains(picker))
                MainLayout.Children.Add(picker);
        }

        void OnTimeClicked()
        {
            if (!exerciseSchedulerViewModel.IsArrowExcerciseScheduleEnabled) return;
            // Only Android opens a time picker from this tap; on iOS the visible XAML picker
            // handles input itself.
            if (Device.OS == TargetPlatform.Android)
            {

                AddToLayoutOnce(TimeOptionPicker);
                Device.BeginInvokeOnMainThread(() =>
                {
                    TimeOptionPicker.IsEnabled = true;
                    TimeOptionPicker.Focus();
                });

            }
        }

        void OnReccurenceOptionClicked()
        {
            if (!exerciseSchedulerViewModel.IsArrowExcerciseScheduleEnabled) return;
            if (Device.OS == TargetPlatform.Android)
            {
                AddToLayoutOnce(ReccurencePicker);

                Device.BeginInvokeOnMainThread(() =>
                {
                    ReccurencePicker.IsEnabled = true;
                    ReccurencePicker.Focus();
                });
            }
            else
            {
                AddToLayoutOnce(ReccurencePicker);

                if (!ReccurencePicker.IsFocused)
                {
                    ReccurencePicker.Focus();
                }
            }
        }

        async void StringMessageActionHandler(ICustomMessage message)
        {
            // The overlay is hidden before the message is handled, so it does not stay open over
            // any navigation the handler performs.
            scroll.IsVisible = false;
            NavigationMessageHandler messageHandler = new LormeBex.Helper.Common.NavigationMessageHandler();
            messageHandler.StringMessageActionHandler(message, IsEntered, Navigation, AndroidTitle);
        }
        
        public void SetMenuVisiblity()
        {
            // With an empty navigation stack the overlay is left as it is; otherwise each call
            // flips its visibility.
            if (Navigation.NavigationStack.Count == 0) return;
            scroll.IsVisible = !scroll.IsVisible;
        }
        event Action<LormeBex.Helper.Enum.NetworkStatus> _handler;
    }
}
