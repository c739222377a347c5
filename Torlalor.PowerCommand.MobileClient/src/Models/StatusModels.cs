/*
 * Notification subscription values are 0, 1 and 4, with no member at 2. Language preferences are
 * numbered implicitly from English = 0 to Turkish = 27, so inserting a member shifts every later
 * number.
 */
namespace Torlalor.PowerCommand.MobileClient.Models
{
    public enum NotificationSubscriptionType
    {
        None = 0,
        Email = 1,
        Push = 4
    }

    public enum LanguagePreferenceType
    { 
        English,
        Portuguese,
        Spanish,
        Chinese,
        French,
        Bulgarian,
        Croatian,
        Czech,
        Danish,
        Dutch,
        Estonian,
        Finnish,
        German,
        Greek,
        Hungarian,
        Irish,
        Italian,
        Latvian,
        Lithuanian,
        Maltese,
        Polish,
        PortugueseInPortugal,
        Romanian,
        Slovak,
        Slovenian,
        SpanishInSpain,
        Swedish,
        Turkish
    }
}
