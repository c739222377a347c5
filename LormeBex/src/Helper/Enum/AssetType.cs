/*
 * Lists five asset kinds, with ATS as the default value 0.
 */
namespace LormeBex.Helper.Enum
{
    public enum AssetType
    {
        ATS, Genset, Arrow, MasterControl, PS0600
    }
}
