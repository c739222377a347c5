/*
 * Contract with a single method that reports jailbroken device status as a bool.
 */
namespace LormeBex.Helper.DependencyInterface
{
    public interface IDetectJailbroken
    {
        bool DetectJailBroken();
    }
}
