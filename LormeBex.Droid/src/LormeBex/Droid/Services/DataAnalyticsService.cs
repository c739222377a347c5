using Android.Gms.Analytics;
using LormeBex.Helper.Common;

namespace LormeBex.Droid.Services
{
    /// <summary>
    /// The Android part of DataAnalyticsService: the Google Analytics tracker for the tracker id
    /// App.SetEnvironment chose.
    /// </summary>
    public static class DataAnalyticsServiceTracker
    {
        extension(DataAnalyticsService dataAnalyticsService)
        {
            public Tracker DefaultTracker => GoogleAnalytics.GetInstance(Android.App.Application.Context).NewTracker(App.GoogleTrackerID);
        }
    }
}
