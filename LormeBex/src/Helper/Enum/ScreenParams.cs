/*
 * Lists screen parameter values matching the asset kinds, plus SITE.
 */
namespace LormeBex.Helper.Enum
{
    public enum ScreenParams { ATS, GENSET, SITE, ARROW, MASTERCONTROL, PS0600 }
}
