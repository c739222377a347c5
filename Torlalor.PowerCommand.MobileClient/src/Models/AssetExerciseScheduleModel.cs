/*
 * Periodic exercise schedule of an asset: the days of the week, a duration, a start date and an
 * optional end date.
 */
using System;
using System.CodeDom.Compiler;

namespace Torlalor.PowerCommand.MobileClient.Models 
{
    ///<summary>
    /// Task Model Asset Exercise Schedule Model
    ///</summary>
    public class AssetExerciseScheduleModel   
    {
        public virtual DayOfWeek[] DaysOfWeek { get; set; }
        public virtual TimeSpan Duration { get; set; }
        public virtual bool Enabled { get; set; }
        /// <summary>
        /// Nullable, unlike StartDate, so a schedule can carry no end date.
        /// </summary>
        public virtual Nullable<DateTime> EndDate { get; set; }
        public virtual DateTime StartDate { get; set; }
        public virtual ScheduledEventInterval Interval { get; set; }
        public virtual bool ConfigurationInSync { get; set; }
    }
}
