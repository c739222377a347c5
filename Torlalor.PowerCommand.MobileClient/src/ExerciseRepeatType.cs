/*
 * Four repeat options, numbered 0 for Never through 3 for Monthly.
 */
namespace Torlalor.PowerCommand.MobileClient
{
    public enum ExerciseRepeatType
    {
        Never,
        Weekly,
        BiMonthly,
        Monthly
    }
}
