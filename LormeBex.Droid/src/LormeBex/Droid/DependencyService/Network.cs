/*
 * Reports Android network connectivity to shared code through the Xamarin.Forms dependency
 * service. Each query method asks the ConnectivityManager for the active network info at call
 * time, so results reflect the moment of the call. InternetConnectionStatus also feeds the
 * reachability event: the public event only forwards subscriptions to a private delegate, and
 * HandleReachabilityChanged raises that delegate with a freshly computed status.
 */
using System;
using System.Threading.Tasks;
using Android.Net;
using LormeBex.Helper.Common;
using LormeBex.Helper.DependencyInterface;
using LormeBex.Helper.Enum;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(LormeBex.Droid.DependencyService.Network))]

namespace LormeBex.Droid.DependencyService
{
    public class Network : INetwork
    {
        #region INetwork implementation

		NotifyTaskCompletion<NetworkStatus> status;
        NetworkStatus ActualStatus;

        public NetworkStatus InternetConnectionStatus()
        {
            // The manager is fetched from Forms.Context on every call rather than cached.
            var cm = (ConnectivityManager)Xamarin.Forms.Forms.Context.GetSystemService(Android.Content.Context.ConnectivityService);
            var ni = cm.ActiveNetworkInfo;

            // A null active network info means there is no default network, and it is treated the
            // same as a disconnected one.
            if (ni != null && ni.IsConnected)
            {
                // Any connected type other than Wifi, such as mobile or ethernet, is reported as
                // carrier data.
                bool isWifi = ni.Type == ConnectivityType.Wifi;
                if (isWifi == true)
                {
                    return NetworkStatus.ReachableViaWiFiNetwork;
                }
                else
                {
                    return NetworkStatus.ReachableViaCarrierDataNetwork;
                }
            }
            else
            {
                return NetworkStatus.NotReachable;
            }
        }

        /// <summary>
        /// The sender and event args are ignored; subscribers get a status recomputed at the moment
        /// the event is raised.
        /// </summary>
        private void HandleReachabilityChanged(object sender, System.EventArgs e)
        {
            // The null check skips the call when there are no subscribers.
            if (reachabilityChanged != null)
            {
                reachabilityChanged(InternetConnectionStatus());
            }
        }

        event Action<NetworkStatus> reachabilityChanged;
        /// <summary>
        /// Explicit add and remove accessors store handlers in the private field, which is what
        /// lets HandleReachabilityChanged invoke them.
        /// </summary>
        public event Action<NetworkStatus> ReachabilityChanged
        {
            add
            {
                reachabilityChanged += value;
            }
            remove
            {
                reachabilityChanged -= value;
            }
        }

        /// <summary>
        /// The returned task is already complete, so awaiting it does not wait. The host and
        /// timeout are not used; the result reflects the active network's
        /// connected state when the task is built.
        /// </summary>
        public Task<bool> IsReachable(string host, TimeSpan timeout)
        {
            var cm = (ConnectivityManager)Xamarin.Forms.Forms.Context.GetSystemService(Android.Content.Context.ConnectivityService);
            var ni = cm.ActiveNetworkInfo;

            if (ni != null)
            {
                var isOnline = ni.IsConnected;
                return Task.FromResult(isOnline);
            }
            else
            {
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// True only for a connected Wi-Fi network; the host and timeout are not used and the
        /// returned task is already complete.
        /// </summary>
        public Task<bool> IsReachableByWifi(string host, TimeSpan timeout)
        {
            var cm = (ConnectivityManager)Xamarin.Forms.Forms.Context.GetSystemService(Android.Content.Context.ConnectivityService);
            var ni = cm.ActiveNetworkInfo;

            if (ni != null && ni.IsConnected)
            {
                bool isWifi = ni.Type == ConnectivityType.Wifi;
                return Task.FromResult(isWifi);
            }
            else
            {
                return Task.FromResult(false);
            }
        }
        #endregion
        bool IsBusy = true;
        public bool IsNetworkAvailable()
        {
            var cm = (ConnectivityManager)Xamarin.Forms.Forms.Context.GetSystemService(Android.Content.Context.ConnectivityService);
            var ni = cm.ActiveNetworkInfo;
            // Unlike InternetConnectionStatus, this checks only IsConnected and ignores the
            // network type.
            if (ni != null)
            {
                bool IScci = ni.IsConnected ;
                return IScci;
            }
           

            return false;

        }
    }
}
