/*
 * Lists the timing variables: data load, UI load and processing.
 */
namespace LormeBex.Helper.Enum
{
    public enum TimingVariable
    {
        DATA_LOAD,
        UI_LOAD,
        PROCESSING,
    }
}
