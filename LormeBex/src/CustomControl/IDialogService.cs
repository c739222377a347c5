/*
 * Declares the dialog contract for the app: confirmation and alert dialogs, popups, a passcode
 * popup for an asset command, plain messages, removing remote notification registration and an OS
 * version check.
 */
using Torlalor.PowerCommand.MobileClient.Models;
using System;

namespace LormeBex.CustomControl
{
    public interface IDialogService
    {
        bool ConfirmLogoutAsync();

        /// <summary>
        /// timems defaults to 0, so callers can show an alert with only a message.
        /// </summary>
        void Alert(string message, double timems = 0);

        void DismissAlert();

        void ShowPopup(int popupScreenNumber);

        bool PasscodePopup(Guid assetId, string assetName, AssetKind AssetKind, CommandModel command, Action<bool> action);

        void ShowConfirmDialog(string message, string title, string oktext, Action okAction);
        /// <summary>
        /// This overload adds cancel text and a cancel callback to the two-button confirm dialog.
        /// </summary>
        void ShowConfirmDialog(string message, string title, string oktext, string cancelText, Action okAction, Action cancelAction);

        void ShowMessage(string message, string title);

        void UnRegisterRemoteNotification();

        bool ValidateOsVersion(int OsVersionMinor, int OsVersionMajor);
    }
}
