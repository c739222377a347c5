/*
 * Lists keys for stored app flags: page visibility and metric selection.
 */
namespace LormeBex.Repository
{
    public enum PropertyEnum
    {
        IsWelcomePageVisible, IsMarkAsViewedCoachMarkPageVisible, IsCommandCoachMarkPageVisible,
        IsMetricUnitFamilySelected
    }
}
