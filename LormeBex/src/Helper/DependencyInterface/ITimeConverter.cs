/*
 * Contract that converts a DateTimeOffset to a local-time DateTime.
 */
using System;

namespace LormeBex.Helper.DependencyInterface
{
    public interface ITimeConverter
    {
        DateTime ConvertUTCToLocalTimeZone(DateTimeOffset dateTimeUtc);
    }
}
