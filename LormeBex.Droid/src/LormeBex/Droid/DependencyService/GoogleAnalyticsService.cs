/*
 * Android IDataAnalytics registered with the Xamarin.Forms DependencyService. It sends screen
 * views, events, exceptions and timing hits through the Android.Gms.Analytics tracker held by
 * MainActivity.CurrentActivity. Enum arguments are sent by their member names. Each call builds
 * and sends one hit directly.
 */
using Android.Gms.Analytics;
using LormeBex.Helper.DependencyInterface;
using LormeBex.Helper.Enum;
using static Android.Gms.Analytics.HitBuilders;
using System;
using Xamarin.Forms;
using LormeBex.Repository;

[assembly: Xamarin.Forms.Dependency(typeof(LormeBex.Droid.DependencyService.GoogleAnalyticsService))]

namespace LormeBex.Droid.DependencyService
{
    public class GoogleAnalyticsService : IDataAnalytics
    {
        public void SendPageName(ScreenTags screenName, string screenParam = null)
        {
            if (screenParam == null)
            {
                MainActivity.CurrentActivity.mTracker.SetScreenName(screenName.ToString());
            }
            else
            {
                // A parameter is appended after a double underscore: screen Home with parameter
                // "abc" becomes "Home__abc". The tracker keeps this screen name for the hits that
                // follow.
                MainActivity.CurrentActivity.mTracker.SetScreenName(screenName.ToString() + "__" + screenParam);
            }
            MainActivity.CurrentActivity.mTracker.Send(new ScreenViewBuilder().Build());
        }

        public void SendEvents(EventTags EventName, EventActions Action)
        {
            MainActivity.CurrentActivity.mTracker.Send(new EventBuilder().SetCategory(EventName.ToString()).SetAction(Action.ToString()).Build());
        }

        public void SendErrors(Exception ExceptionDetails, DateTime Time)
        {
            // This placeholder is used when no preferred account name is known.
            string accountId = "Not Available";
            if (App.PreferredAccountName != null)
            {
                accountId = App.PreferredAccountName;
            }
            // Packs the account, time, message, stack trace and inner exception text into one
            // semicolon-separated description; a null ExceptionDetails throws here.
            MainActivity.CurrentActivity.mTracker.Send(new ExceptionBuilder().SetDescription(
                "Account_Id=" + accountId + ";" + "Time=" + Time.ToString() + ";" +
                "ErrorMessage=" + ExceptionDetails.Message + ";" + "StackTrace=" + ExceptionDetails.StackTrace + ";" + "InnerException=" + ExceptionDetails.InnerException).Build());
        }

        public void SendTimings(EventTags EventName, long time, TimingVariable variable, TimingLabel label)
        {
            MainActivity.CurrentActivity.mTracker.Send(new TimingBuilder().SetCategory(EventName.ToString()).SetValue(time).SetLabel(label.ToString()).SetVariable(variable.ToString()).Build());
        }

        /// <summary>
        /// Same timing hit as the overload above, with the screen tag's name as the category.
        /// </summary>
        public void SendTimings(ScreenTags ScreenTag, long time, TimingVariable variable, TimingLabel label)
        {
            MainActivity.CurrentActivity.mTracker.Send(new TimingBuilder().SetCategory(ScreenTag.ToString()).SetValue(time).SetLabel(label.ToString()).SetVariable(variable.ToString()).Build());
        }
    }
}
