using System;
using LormeBex.Repository;

namespace LormeBex.Helper
{
    /// <summary>
    /// Logs an exception the way the pages do: into the exception database and to analytics.
    /// </summary>
    public static class Log
    {
        public static void LogException(string stackTrace, Exception ex)
        {
            App.ExceptionHandlerDatabase.Save(new ExceptionModel
            {
                ExceptionOrigin = stackTrace,
                ExceptionMessage = ex.Message,
                TimeStamp = DateTime.Now
            });
            App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
        }
    }
}
