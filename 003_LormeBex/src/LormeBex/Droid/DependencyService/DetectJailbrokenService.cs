using LormeBex.Helper.DependencyInterface;

namespace LormeBex.Droid.DependencyService
{
    /// <summary>
    /// Always reports the device as not rooted.
    /// </summary>
    class DetectJailbrokenService : IDetectJailbroken
    {
        public bool DetectJailBroken()
        {
            return false;
        }
    }
}
