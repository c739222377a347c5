/*
 * Android IDetectJailbroken registered with the Xamarin.Forms DependencyService; DetectJailBroken
 * returns false on every call.
 */
using LormeBex.Helper.DependencyInterface;

[assembly: Xamarin.Forms.Dependency(typeof(LormeBex.Droid.DependencyService.DetectJailbrokenService))]

namespace LormeBex.Droid.DependencyService
{
    class DetectJailbrokenService : IDetectJailbroken
    {
        public bool DetectJailBroken()
        {
            return false;
        }
    }
}
