/*
 * Messenger payload carrying a notification string. Only the parameterless constructor sets
 * Sender, to "MessageString"; the one-string constructor sets just Notification.
 */
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    public class LanguageSettingsMessage : MessageBase
    {
        public string Notification { get; set; }

        #region Constructors

        public LanguageSettingsMessage()
        {
            Sender = "MessageString";
        }

        public LanguageSettingsMessage(string notification)
        {
            this.Notification = notification;
        }

        public LanguageSettingsMessage(object sender, string notification)
        {
        }
        #endregion
    }
}
