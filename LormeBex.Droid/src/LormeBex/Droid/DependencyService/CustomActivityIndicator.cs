/*
 * Shows native Android dialogs for shared code. The first is a passcode prompt that gates sending
 * a start or stop command to an asset. The others are three popups chosen by number: a welcome
 * message, a new-notification tip and a start coach mark. CreatePasswordAlert stores the asset,
 * command and callback in fields, so the retry dialog can rebuild the same prompt. A matching
 * passcode sends the command through App.User.Assets and tells the callback whether it was a start
 * command. The popups share one dialog field and the authPopupShown flag; their buttons update
 * App.PropertyModel flags and close through Dismiss, which posts the close to a Handler.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using LormeBex.Helper;
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using Torlalor.PowerCommand.MobileClient;
using Torlalor.PowerCommand.MobileClient.Models;
using LormeBex.Repository;
using Xamarin.Forms;
using Task = System.Threading.Tasks.Task;
namespace LormeBex.Droid.DependencyService
{
    public class CustomActivityIndicator
    {
        /// <summary>
        /// The caller's callback; it receives true when the sent command string contains "start",
        /// ignoring case.
        /// </summary>
        private System.Action<bool> _action { get; set; }
        public Torlalor.PowerCommand.MobileClient.Models.AssetKind AssetKind { get; set; }
        private string _startStop;
        private Guid _assetId;

        public Guid AssetId
        {
            get { return _assetId; }
            set { _assetId = value; }
        }

        public string StartStop
        {
            get { return _startStop; }
            set { _startStop = value; }
        }

        private string _assetName;

        public string AssetName
        {
            get { return _assetName; }
            set { _assetName = value; }
        }

        public bool _commandStatus { get; set; }

        private CommandModel _localCommand;

        public CommandModel LocalCommand
        {
            get { return _localCommand; }
            set { _localCommand = value; }
        }

        /// <summary>
        /// Stores the arguments in fields and picks a localized verb by asset kind and command
        /// text. It then shows a non-cancelable dialog with a masked numeric passcode field. For
        /// asset kinds other than GeneratorSet and TransferSwitch, StartStop keeps its earlier
        /// value, which is null on first use. The returned value is read before the user answers,
        /// so the command's outcome reaches the caller only through action.
        /// </summary>
        public bool CreatePasswordAlert(Guid assetId, string assetName, AssetKind assetKind, CommandModel command, Action<bool> action)
        {
            _action = action;
            AssetKind = assetKind;
            AssetId = assetId;
            LocalCommand = command;
            AssetName = assetName;
            // The asset kind is compared by its enum name. The command text is lowercased, so
            // "Start", "START" and "start" all select the start wording.
            if (assetKind.ToString().Equals("GeneratorSet"))
            {
                if (command.CommandString.ToLower().Contains("start"))
                {
                    StartStop = GetResourceData.GetResourceValueFromAppData("Start");
                }
                else
                {
                    StartStop = GetResourceData.GetResourceValueFromAppData("Stop");
                }

            }
            else if (assetKind.ToString().Equals("TransferSwitch"))
            {
                if (command.CommandString.ToLower().Contains("start"))
                {
                    StartStop = GetResourceData.GetResourceValueFromAppData("StartTest");
                }
                else
                {
                    StartStop = GetResourceData.GetResourceValueFromAppData("StopTest");
                }
            }
            passwordAlert = new Android.App.AlertDialog.Builder(Xamarin.Forms.Forms.Context);
            // With a matching entry, this requests the asset's available commands, sends
            // LocalCommand and then calls _action. An exception goes to debug output and skips the
            // callback. A wrong or empty entry disposes the builder and shows the retry dialog.
            passwordAlert.SetPositiveButton(GetResourceData.GetResourceValueFromAppData("Enter"), async (s, e) =>
            {
                if (edit_Passcode != null && edit_Passcode.Text != null && edit_Passcode.Text.Equals("1234"))
                {
                    try
                    {
                        List<CommandModel> commandList = await App.User.Assets.GetAvailableCommandsAsync(AssetId);
                        var commandResponse = await App.User.Assets.SendCommandAsync(AssetId, LocalCommand);
                        // Runs only after SendCommandAsync has completed without throwing; the
                        // argument is true for a start command and false otherwise.
                        _action.Invoke(LocalCommand.CommandString.ToLower().Contains("start"));
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine(ex);
                    }
                }
                else
                {
                    passwordAlert.Dispose();
                    DisplayPasswordValidationError();
                }
            });
            passwordAlert.SetNegativeButton(GetResourceData.GetResourceValueFromAppData("Cancel"), (s, e) =>
            {
                passwordAlert.Dispose();
                return;
            });
            // Non-cancelable, so the back button does nothing; only Enter or Cancel close the
            // dialog.
            passwordAlert.SetCancelable(false);
            // Joins localized pieces around the verb and the asset name: To_Send_a + StartStop +
            // Command_To + assetName + ", " + Enter_Passcode.
            passwordAlert.SetMessage(GetResourceData.GetResourceValueFromAppData("To_Send_a") + StartStop + GetResourceData.GetResourceValueFromAppData("Command_To") + assetName + ", " + GetResourceData.GetResourceValueFromAppData("Enter_Passcode"));
            edit_Passcode = new EditText(Xamarin.Forms.Forms.Context);
            LinearLayout.LayoutParams lp = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
            edit_Passcode.LayoutParameters = lp;
            edit_Passcode.TransformationMethod = Android.Text.Method.PasswordTransformationMethod.Instance;
            edit_Passcode.Hint = GetResourceData.GetResourceValueFromAppData("Passcode");
            // ClassNumber brings up the numeric keyboard, while PasswordTransformationMethod masks
            // the digits typed.
            edit_Passcode.InputType = Android.Text.InputTypes.ClassNumber;
            passwordAlert.SetView(edit_Passcode);
            passwordAlert.Show();
            return _commandStatus;
        }
        /// <summary>
        /// A new EditText is made on each CreatePasswordAlert call, and the Enter handler reads
        /// whichever instance is current.
        /// </summary>
        public EditText edit_Passcode;
        private Android.App.AlertDialog.Builder passwordAlert;
        private Android.App.AlertDialog.Builder emptyPasswordAlert;

        /// <summary>
        /// Try again calls CreatePasswordAlert with the stored fields, so the asset, command and
        /// callback carry over unchanged.
        /// </summary>
        private void DisplayPasswordValidationError()
        {
            emptyPasswordAlert = new Android.App.AlertDialog.Builder(Xamarin.Forms.Forms.Context);
            emptyPasswordAlert.SetPositiveButton(GetResourceData.GetResourceValueFromAppData("Try_Again"), (s, e) =>
            {
                CreatePasswordAlert(AssetId, AssetName, AssetKind, LocalCommand, _action);
                emptyPasswordAlert.Dispose();
            });
            emptyPasswordAlert.SetNegativeButton(GetResourceData.GetResourceValueFromAppData("Cancel"), (s, e) =>
            {
                emptyPasswordAlert.Dispose();
            });
            emptyPasswordAlert.SetCancelable(false);
            emptyPasswordAlert.SetMessage(GetResourceData.GetResourceValueFromAppData("Passcode_Error"));
            emptyPasswordAlert.Show();
        }

        public void ShowPopup(int popupScreenNumber)
        {
            CreateCustomPopup(popupScreenNumber);

        }
        /// <summary>
        /// Static, so it is shared by all instances. It holds the number last passed to ShowPopup,
        /// and GotItCicked uses it to choose which property flag to clear.
        /// </summary>
        static int _popupScreenNumber;
        private void CreateCustomPopup(int popupScreenNumber)
        {
            _popupScreenNumber = popupScreenNumber;
            // Numbers other than 1, 2 and 3 show nothing but still overwrite _popupScreenNumber.
            switch (popupScreenNumber)
            {
                case 1:
                    CreateAuthenticationPopup();
                    break;
                case 2:
                    CreateNotificationMark();
                    break;
                case 3:
                    CreateStartCoachMark();
                    break;
            }
        }

        public Android.App.AlertDialog dialog;
        /// <summary>
        /// Stops the welcome and notification popups from stacking. Either button and Dismiss reset
        /// it; CreateStartCoachMark does not check it.
        /// </summary>
        private bool authPopupShown = false;

        /// <summary>
        /// Inflates ModalMessage into a dialog that neither the back button nor an outside touch
        /// can close; all of its text comes from localized resources.
        /// </summary>
        private void CreateAuthenticationPopup()
        {
            if (authPopupShown) { return; }
            var view = LayoutInflater.From(MainActivity.CurrentActivity).Inflate(Resource.Layout.ModalMessage, null);
            dialog = new Android.App.AlertDialog.Builder(MainActivity.CurrentActivity).Create();
            dialog.SetView(view);
            dialog.SetCancelable(false);
            dialog.SetCanceledOnTouchOutside(false);
            var FirstButton = view.FindViewById<Android.Widget.Button>(Resource.Id.linkRecord);
            var SecondButton = view.FindViewById<Android.Widget.Button>(Resource.Id.btnCloseRecord);
            var aboutCirrusEcosystem = view.FindViewById<TextView>(Resource.Id.AboutCirrusEcosystem);
            aboutCirrusEcosystem.Text = GetResourceData.GetResourceValueFromAppData("Welcome_Message");
            SecondButton.Text = GetResourceData.GetResourceValueFromAppData("Dont_Show_Again");
            FirstButton.Text = GetResourceData.GetResourceValueFromAppData("Show_Message_Again");

            // The handlers attach to this freshly inflated view's buttons, so each popup has its
            // own pair.
            FirstButton.Click += showAgain;
            SecondButton.Click += doNotshowAgain;
            dialog.Show();
            authPopupShown = true;
        }

        void doNotshowAgain(object sender, EventArgs e)
        {
            // Only "Don't show again" clears the IsWelcomePageVisible property; "Show again" just closes.
            PropertiesModel propertiesModel = App.PropertyModel.Get(PropertyEnum.IsWelcomePageVisible);
            propertiesModel.Value = false;
            App.PropertyModel.Update(propertiesModel);
            Dismiss();
            authPopupShown = false;
        }

        void showAgain(object sender, EventArgs e)
        {
            Dismiss();
            authPopupShown = false;
        }

        /// <summary>
        /// A parameterless Handler is bound to the looper of the thread that constructs this
        /// object, so DismissWorker runs on that thread.
        /// </summary>
        public Handler objHandler = new Handler();

        public void Dismiss()
        {
            objHandler.Post(DismissWorker);
            // The flag resets at once, even though the dialog closes only when the posted
            // DismissWorker runs.
            authPopupShown = false;
        }

        public void DismissWorker()
        {
            // After the first close, dialog is null, so extra posted workers do nothing.
            if (dialog != null)
            {
                dialog.Dismiss();
                dialog = null;
            }
        }

        /// <summary>
        /// Unlike the other two popups, this one has no shown-flag guard; it returns while the
        /// current dialog is still showing.
        /// </summary>
        private void CreateStartCoachMark()
        {
            if (dialog != null && dialog.IsShowing) { return; }
            var view = LayoutInflater.From(MainActivity.CurrentActivity).Inflate(Resource.Layout.StartCoachMark, null);
            dialog = new Android.App.AlertDialog.Builder(MainActivity.CurrentActivity).Create();
            dialog.SetView(view);
            dialog.SetCancelable(false);
            dialog.SetCanceledOnTouchOutside(false);
            var start = view.FindViewById<TextView>(Resource.Id.txt1);
            var FirstButton = view.FindViewById<TextView>(Resource.Id.txt2);
            var SecondButton = view.FindViewById<TextView>(Resource.Id.txt3);
            start.Text = GetResourceData.GetResourceValueFromAppData("Notification_Message1");
            FirstButton.Text = GetResourceData.GetResourceValueFromAppData("Notification_Message2");
            SecondButton.Text = GetResourceData.GetResourceValueFromAppData("Notification_Message3");

            var GotItButton = view.FindViewById<Android.Widget.Button>(Resource.Id.btnGotIt1);
            GotItButton.Text = GetResourceData.GetResourceValueFromAppData("Got_It");

            GotItButton.Click += GotItCicked;
            dialog.Show();
        }

        private void CreateNotificationMark()
        {
            // Shares the guard and flag with the welcome popup, so while either one is showing the
            // other is skipped.
            if (authPopupShown) { return; }
            var view = LayoutInflater.From(MainActivity.CurrentActivity).Inflate(Resource.Layout.NewNotification, null);
            dialog = new Android.App.AlertDialog.Builder(MainActivity.CurrentActivity).Create();
            dialog.SetView(view);
            dialog.SetCancelable(false);
            dialog.SetCanceledOnTouchOutside(false);
            var newNotification1 = view.FindViewById<TextView>(Resource.Id.txtNewNotification1);
            var newNotification2 = view.FindViewById<TextView>(Resource.Id.txtNewNotification2);
            newNotification1.Text = GetResourceData.GetResourceValueFromAppData("New_Notification_Message1");
            newNotification2.Text = GetResourceData.GetResourceValueFromAppData("New_Notification_Message2");

            var GotItButton = view.FindViewById<Android.Widget.Button>(Resource.Id.btnGotIt1);
            GotItButton.Text = GetResourceData.GetResourceValueFromAppData("Got_It");

            GotItButton.Click += GotItCicked;
            dialog.Show();
            authPopupShown = true;
        }

        private void GotItCicked(object sender, EventArgs e)
        {
            // Case 2 clears IsMarkAsViewedCoachMarkPageVisible and case 3 clears
            // IsCommandCoachMarkPageVisible, so each tip is marked as seen.
            switch (_popupScreenNumber)
            {
                case 2:
                    PropertiesModel propertiesModel = App.PropertyModel.Get(PropertyEnum.IsMarkAsViewedCoachMarkPageVisible);
                    propertiesModel.Value = false;
                    App.PropertyModel.Update(propertiesModel);
                    break;
                case 3:
                    PropertiesModel propertiesModel1 = App.PropertyModel.Get(PropertyEnum.IsCommandCoachMarkPageVisible);
                    propertiesModel1.Value = false;
                    App.PropertyModel.Update(propertiesModel1);
                    break;
            }

            // Closing goes through Dismiss, so authPopupShown is reset as well.
            Dismiss();
        }
    }
}
