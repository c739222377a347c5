/*
 * Shows Android dialogs for shared code: a blocking progress spinner, confirm and message boxes,
 * and popups handed to CustomActivityIndicator. Alert and DismissAlert coordinate through a
 * generation counter. Each call increments it, and the UI work posted by Alert shows a spinner
 * only if its generation is still the latest, so a dismiss that races ahead of a pending show
 * wins. The single progressDialog field is read and written only inside UI-thread callbacks.
 * ShowMessage drops new messages while one is open, and confirm dialogs set App.homescreenReg
 * while they are shown.
 */
using Torlalor.PowerCommand.MobileClient.Models;
using LormeBex.CustomControl;
using LormeBex.Helper.Common;
using System;
using Android.App;
using Android.Content;

[assembly: Xamarin.Forms.Dependency(typeof(LormeBex.Droid.DependencyService.TouchDialogService))]

namespace LormeBex.Droid.DependencyService
{
    class TouchDialogService : IDialogService
    {
        ProgressDialog progressDialog;
        /// <summary>
        /// Worked example: Alert takes generation 5, then a DismissAlert runs before Alert's UI
        /// work and raises the counter to 6, so that work sees 5 != 6 and returns without showing
        /// anything.
        /// </summary>
        int alertGeneration;
        /// <summary>
        /// The flag is static, so it is shared by all instances, and only the message box's OK
        /// button resets it.
        /// </summary>
        static bool IsShowMessageVisible = false;
        AlertDialog.Builder confirmDlgBuilder;
        AlertDialog.Builder commonMessageBoxDlg;

        /// <summary>
        /// Shows a non-cancellable spinner; timems is not used. Each call closes the stored
        /// dialog before it shows a new one, and a DismissAlert made before the posted work runs
        /// keeps that work from showing it.
        /// </summary>
        public void Alert(string message, double timems = 0)
        {
            // This catch covers only the posting of work; exceptions thrown inside the UI lambda
            // are not caught here.
            try
            {
                int generation = System.Threading.Interlocked.Increment(ref alertGeneration);
                MainActivity.CurrentActivity.RunOnUiThread(() =>
                {
                    // The previous spinner is closed before the generation check, so even a stale
                    // Alert clears it.
                    progressDialog?.Dismiss();
                    progressDialog = null;
                    if (generation != System.Threading.Volatile.Read(ref alertGeneration))
                    {
                        return;
                    }
                    progressDialog = new ProgressDialog(MainActivity.CurrentActivity);
                    progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
                    progressDialog.SetMessage(message);
                    progressDialog.SetCancelable(false);
                    progressDialog.SetCanceledOnTouchOutside(false);
                    progressDialog.Show();
                    Console.WriteLine("ProgressDialog IsShowing:" + progressDialog.IsShowing);
                });

            }
            catch (Exception e)
            {
               
                App.DataAnalyticsServiceHandle.SendErrors(e, DateTime.Now);
            }
        }

        public bool ConfirmLogoutAsync()
        {
            return true;
        }

        public void DismissAlert()
        {
            // The increment happens at once on the calling thread, which invalidates any Alert
            // that has been posted but has not yet run.
            System.Threading.Interlocked.Increment(ref alertGeneration);
            MainActivity.CurrentActivity.RunOnUiThread(() =>
            {
                if (progressDialog != null)
                {
                    progressDialog.Dismiss();
                    progressDialog = null;
                }
            });
        }

        public bool PasscodePopup(Guid assetId, string assetName, AssetKind assetKind, CommandModel command, Action<bool> action)
        {
            CustomActivityIndicator activity = new CustomActivityIndicator();
            bool returnValue = activity.CreatePasswordAlert(assetId, assetName, assetKind, command, action);
            // True is returned whatever CreatePasswordAlert returns.
            return true;
        }

        public void ShowConfirmDialog(string message, string title, string oktext, Action okAction)
        {

            ShowConfirmDialog(message, title, oktext, null, okAction, null);
        }

        public void ShowConfirmDialog(string message, string title, string oktext, string cancelText, Action okAction, Action cancelAction)
        {
            try
            {
                // Each call stores a new builder in the field, and the click handlers dispose
                // whichever builder the field holds at click time.
                confirmDlgBuilder = new AlertDialog.Builder(Xamarin.Forms.Forms.Context);
                confirmDlgBuilder.SetTitle(title);
                confirmDlgBuilder.SetMessage(message);
                confirmDlgBuilder.SetCancelable(false);
                // The cancel button is added only for non-empty cancelText; cancel text goes on
                // the positive button and OK text on the negative.
                if (!string.IsNullOrEmpty(cancelText))
                {
                    confirmDlgBuilder.SetPositiveButton(cancelText, (s, e) =>
                    {
                        confirmDlgBuilder?.Dispose();
                        confirmDlgBuilder = null;
                        // With no cancel action, the click falls back to DismissAlert, which
                        // closes any spinner.
                        if (cancelAction != null)
                        {
                            cancelAction();
                        }
                        else { DismissAlert(); }
                        App.homescreenReg = false;
                    });
                }
                confirmDlgBuilder.SetNegativeButton(oktext, (s, e) =>
                {
                    confirmDlgBuilder?.Dispose();
                    confirmDlgBuilder = null;
                    // With no OK action, the click likewise falls back to DismissAlert.
                    if (okAction != null)
                    {
                        okAction();
                    }
                    else
                    {
                        DismissAlert();
                    }
                    App.homescreenReg = false;
                });
                confirmDlgBuilder.Show();
                // The flag is set after Show and cleared by either button.
                App.homescreenReg = true;
            }
            catch (Exception ex)
            {
                var exe = ex.Message;
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
            }
        }
             

        public void ShowPopup(int popupScreenNumber)
        {
            CustomActivityIndicator activity = new CustomActivityIndicator();
            activity.ShowPopup(popupScreenNumber);
        }

        public void ShowMessage(string message, string title)
        {
            // While a message box is open, further calls are dropped rather than queued.
            if (!IsShowMessageVisible)
            {
                commonMessageBoxDlg = new AlertDialog.Builder(Xamarin.Forms.Forms.Context);
                commonMessageBoxDlg.SetPositiveButton(GetResourceData.GetResourceValueFromAppData("OK"), (s, e) =>
                {
                    IsShowMessageVisible = false;
                    commonMessageBoxDlg.Dispose();
                });
                // A null, empty or whitespace title is replaced by the "Info" resource string.
                if (string.IsNullOrWhiteSpace(title))
                {
                    commonMessageBoxDlg.SetTitle(GetResourceData.GetResourceValueFromAppData("Info"));
                }
                else
                {
                    commonMessageBoxDlg.SetTitle(title);
                }
                commonMessageBoxDlg.SetCancelable(false);
                commonMessageBoxDlg.SetMessage(message);
                commonMessageBoxDlg.Show();
                IsShowMessageVisible = true;
            }
        }

        public void UnRegisterRemoteNotification()
        {
        }

        public bool ValidateOsVersion(int OsVersionMinor, int OsVersionMajor)
        {
            return true;
        }

    }
}
