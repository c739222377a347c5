/*
 * Empty internal class declaring no members or behaviour.
 */
namespace LormeBex.Helper.Enum
{
    class UnitConverter
    {
    }
}
