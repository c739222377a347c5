/*
 * Forwards every analytics call unchanged to App.GoogleAnalyticsHandle, the platform's
 * IDataAnalytics. Each call goes through ?., so while that handle is null the call does nothing
 * and throws nothing.
 */
using System;
using LormeBex.Helper.DependencyInterface;
using LormeBex.Helper.Enum;

namespace LormeBex.Helper.Common
{
    /// <summary>
    /// Hands every analytics call on to the platform's IDataAnalytics (App.GoogleAnalyticsHandle).
    /// </summary>
    public class DataAnalyticsService : IDataAnalytics
    {
        public void SendPageName(ScreenTags screenName, string screenParams = null) => App.GoogleAnalyticsHandle?.SendPageName(screenName, screenParams);

        public void SendEvents(EventTags EventName, EventActions Action) => App.GoogleAnalyticsHandle?.SendEvents(EventName, Action);

        public void SendErrors(Exception ExceptionDetails, DateTime Time) => App.GoogleAnalyticsHandle?.SendErrors(ExceptionDetails, Time);

        /// <summary>
        /// The two SendTimings overloads differ only in whether the timing is tagged by an event or
        /// by a screen.
        /// </summary>
        public void SendTimings(EventTags EventName, long time, TimingVariable variable, TimingLabel label) => App.GoogleAnalyticsHandle?.SendTimings(EventName, time, variable, label);

        public void SendTimings(ScreenTags ScreenTag, long time, TimingVariable variable, TimingLabel label) => App.GoogleAnalyticsHandle?.SendTimings(ScreenTag, time, variable, label);
    }
}
