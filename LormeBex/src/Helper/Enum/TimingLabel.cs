/*
 * Lists the labels sent with analytics timings, one for each screen or data area.
 */
namespace LormeBex.Helper.Enum
{
    public enum TimingLabel
    {
        /// <summary>
        /// SINGLE_SITE is value 0 and the default label.
        /// </summary>
        SINGLE_SITE,
        FAULT_PAGE_DETAILS,
        WARNING_PAGE_DETAILS,
        NOFAULT_PAGE_DETAILS,
        OFFLINE_PAGE_DETAILS,
        SINGLE_SITE_DETAILS,
        GENSET_DETAILS,
        ARROW_DETAILS,
        GENSET_DATA,
        ARROW_DATA,
        ATS_DATA,
        /// <summary>
        /// The *_COUNT labels name separate count timings for each area.
        /// </summary>
        ATS_NEW_COUNT,
        ATS_ACK_COUNT,
        GENSET_ACK_COUNT,
        GENSET_NEW_COUNT,
        SINGLE_SITE_ACK_COUNT,
        SINGLE_SITE_NEW_COUNT,
        DASHBOARD_STATUS_COUNT,
        DASHBOARD_CARDVIEW,
        LOGIN_PAGE_VISIBLE,
        EXERCISE_SCHEDULE,
        EXERCISE_SCHEDULE__ARROW
    }
}
