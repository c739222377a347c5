using System;
using Torlalor.PowerCommand.MobileClient.Models;

namespace Torlalor.PowerCommand.MobileClient
{
    /// <summary>
    /// Creates new <see cref="CommandModel"/> instances for Arrow generators.
    /// </summary>
    /// <remarks>
    /// All commands must be validated on the cloud. HTTP status codes of 202 does not mean accepted, SignalR events must be observed for command outcome.
    /// </remarks>
    public static class ArrowCommands
    {
        /// <summary>
        /// Command createor for scheduling periodic exercise.
        /// </summary>
        /// <param name="next">The next <see cref="DateTime"/> in which the exercise cycle will occur.</param>
        /// <param name="repeat">The <see cref="ExerciseRepeatType"/> of the cycle.</param>
        /// <returns></returns>
        public static CommandModel ExerciseSchedule(DateTime next, ExerciseRepeatType repeat)
        {
            // The date is sent as a DateTime object and the repeat type as its integer value, so
            // the serializer decides the date format and the enum name never reaches the cloud.
            return BuildModel("SetExerciseSchedule", new[] {
                new PropertyModel { Name = "Date", Value = next},
                new PropertyModel { Name = "Repeat", Value = (int)repeat }
            });
        }

        /// <summary>
        /// Command creator for scheduling periodic exercise.
        /// </summary>
        /// <param name="day">The next <see cref="DayOfWeek"/> in which the cycle will occur.</param>
        /// <param name="time">The <see cref="TimeSpan"/> representing the time of the exercise.</param>
        /// <param name="repeat">The <see cref="ExerciseRepeatType"/> of the exercise.</param>
        /// <returns></returns>
        public static CommandModel ExerciseSchedule(DayOfWeek day, TimeSpan time, ExerciseRepeatType repeat)
        {
            // Local time is used, so the schedule is built from the device clock and zone. Seconds
            // are dropped from the requested time.
            var d = DateTime.Now;
            var next = new DateTime(d.Year, d.Month, d.Day, time.Hours, time.Minutes, 0);
            // Today counts when its weekday matches, even if the time of day has already passed.
            // Example: on a Wednesday asking for Wednesday 06:00 gives this morning's date, not
            // next week's. At most six days are added.
            while (next.DayOfWeek != day) // Find the first date from today on the requested day
                next = next.AddDays(1);

            return ExerciseSchedule(next, repeat);
        }

        /// <summary>
        /// Command creator for setting generator standby state.
        /// </summary>
        /// <param name="onStandby"><c>true</c> to put generating set in to standby, otherwise <c>false</c>.</param>
        /// <returns></returns>
        public static CommandModel Standby(bool onStandby)
        {
            // The property name is lowercase "on", unlike the capitalised names used by the
            // exercise schedule.
            return BuildModel("SetStandby", new[] {
                new PropertyModel {Name = "on", Value = onStandby}
            });
        }

        /// <summary>
        /// Command creator for executing exercise command on demand.
        /// </summary>
        /// <returns></returns>
        public static CommandModel StartExercise()
        {
            // Commands with no arguments are sent with a null Properties array, not an empty one.
            return BuildModel("StartExercise");
        }

        /// <summary>
        /// Command creator for stopping on-demand exercise.
        /// </summary>
        /// <returns></returns>
        public static CommandModel StopExercise()
        {
            return BuildModel("StopExercise");
        }

        /// <summary>
        /// Command creator for starting generating set.
        /// </summary>
        /// <returns></returns>
        public static CommandModel StartGenset()
        {
            return BuildModel("StartGenset");
        }

        /// <summary>
        /// Command creator for stopping generating set.
        /// </summary>
        /// <returns></returns>
        public static CommandModel StopGenset()
        {
            return BuildModel("StopGenset");
        }

        /// <summary>
        /// IsEnabled is left at its default false for every command built here.
        /// </summary>
        private static CommandModel BuildModel(string command, PropertyModel[] values = null)
        {
            return new CommandModel()
            {
                CommandString = command,
                Properties = values
            };
        }
    }
}
