/*
 * Holds a single boolean, StatusCheck, and has no behavior of its own.
 */
namespace LormeBex.Droid.DependencyService
{
    public class NetConModel
    {
        public bool StatusCheck { get; set; }
    }
}
