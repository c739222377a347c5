/*
 * Converts a UTC timestamp to device-local DateTime for shared code through the dependency
 * service.
 */
using System;
using LormeBex.Helper.DependencyInterface;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(LormeBex.Droid.DependencyService.TimeConverterService))]

namespace LormeBex.Droid.DependencyService
{
    class TimeConverterService : ITimeConverter
    {
        public DateTime ConvertUTCToLocalTimeZone(DateTimeOffset dateTimeUtc)
        {
            // The offset is dropped, and DateTime's Unspecified kind is treated as UTC by
            // ToLocalTime.
            return dateTimeUtc.DateTime.ToLocalTime();
        }
    }
}
