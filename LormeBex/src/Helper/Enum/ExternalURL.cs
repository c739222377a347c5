/*
 * Lists two external document kinds, with PrivacyPolicy as default 0.
 */
namespace LormeBex.Helper.Enum
{
    public enum ExternalURL
    {
        PrivacyPolicy,
        TermsAndConditions
    }
}
