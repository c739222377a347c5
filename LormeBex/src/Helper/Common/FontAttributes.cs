/*
 * Declares font enums for two platforms and five weight or style choices.
 */
using Xamarin.Forms;
namespace LormeBex.Helper.Common
{
    public enum FontPlatform { iOS, Android }

    public enum FontWeight
    {
        Bold,
        Italic,
        SemiBold,
        Regular,
        Medium
    }
}
