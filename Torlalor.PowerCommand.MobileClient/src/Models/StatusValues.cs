/*
 * OperationalStatus and Severity use powers of two after their first member, e.g. Severity.Fault =
 * 16. ScheduledEventInterval counts implicitly from Now = 0 to MULTIPART = 7.
 */
namespace Torlalor.PowerCommand.MobileClient.Models
{
    public enum OperationalStatus
    {
        Unknown,
        Offline,
        Warning,
        Fault = 4,
        Normal = 8
    }

    public enum ScheduledEventInterval
    {
        Now,
        OneTime,
        Daily,
        Weekly,
        Biweekly,
        Monthly,
        Yearly,
        MULTIPART
    }

    public enum Severity
    {
        None,
        Normal,
        Information,
        Error = 4,
        Warning = 8,
        Fault = 16,
    }
}
