/*
 * Lists the kinds of switch data that the switch loaders accept.
 */
namespace LormeBex.Helper.Enum
{
    public enum SwitchDataType
    {
        AnnunciatorData, Source1, Source2, SystemData, LoadData, SourceStatus
    }
}
