/*
 * Analytics contract for sending screen names, event actions, errors with a time, and timings.
 */
using System;

namespace LormeBex.Helper.DependencyInterface
{
    public interface IDataAnalytics
    {
        /// <summary>
        /// screenParams is optional and defaults to null.
        /// </summary>
        void SendPageName(Enum.ScreenTags screenName, string screenParams = null);

        void SendEvents(Enum.EventTags EventName, Enum.EventActions Action);

        void SendErrors(Exception ExceptionDetails, DateTime Time);
        /// <summary>
        /// The two SendTimings overloads differ only in taking an EventTags or a ScreenTags first.
        /// </summary>
        void SendTimings(Enum.EventTags EventName, Int64 time, Enum.TimingVariable variable, Enum.TimingLabel label);
        void SendTimings(Enum.ScreenTags ScreenTag, Int64 time, Enum.TimingVariable variable, Enum.TimingLabel label);
    }
}
