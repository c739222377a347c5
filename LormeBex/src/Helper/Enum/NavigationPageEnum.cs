namespace LormeBex.Helper.Enum
{
    /// <summary>
    /// This is used for passing enum form deep link to Login page.
    /// </summary>
    public enum NavigationPageEnum
    {
        SiteStatus, AllSites, ContactTorlalor, Settings, SignOff
    }
}
