/*
 * Network contract: reports the current NetworkStatus, checks host reachability with a timeout,
 * and raises ReachabilityChanged when status changes.
 */
using LormeBex.Helper.Enum;
using System;
using System.Threading.Tasks;

namespace LormeBex.Helper.DependencyInterface
{

    public interface INetwork
    {
        NetworkStatus InternetConnectionStatus();
        Task<bool> IsReachable(string host, TimeSpan timeout);

        Task<bool> IsReachableByWifi(string host, TimeSpan timeout);
        event Action<NetworkStatus> ReachabilityChanged;
    }
}
