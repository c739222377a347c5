/*
 * Lists reachability states, with NotReachable as the default value 0.
 */
namespace LormeBex.Helper.Enum
{
    public enum NetworkStatus
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaWiFiNetwork,
        ReachableViaUnknownNetwork
    }
}
