/*
 * Classifies the device's connectivity by reading Xamarin.Essentials Connectivity fresh on each
 * call, combining the access level with the first listed connection profile.
 */
using Eldavel.Mobile.Shared.Network;

using System.Linq;

using Xamarin.Essentials;

namespace Eldavel.Mobile.Shared.Forms.Components.Network
{
    public class NetworkStatus : IDeviceNetwork
    {
        public NetworkState GetNetworkState()
        {
            var access = Connectivity.NetworkAccess;
            var profiles = Connectivity.ConnectionProfiles;
            // Constrained internet counts as no network here, unlike in IsWifiConnected; only
            // Local or Internet access reaches the profile checks.
            if (access == NetworkAccess.Unknown || access == NetworkAccess.None || access == NetworkAccess.ConstrainedInternet)
            {
                return NetworkState.NoNetwork;
            }
            else if (profiles.FirstOrDefault() == ConnectionProfile.WiFi)
            {
                return NetworkState.WiFi;
            }
            else if (profiles.FirstOrDefault() == ConnectionProfile.Cellular)
            {
                return NetworkState.Mobile;
            }

            // Reached for any other first profile or an empty list, so Internet access over
            // Ethernet yields NoNetwork.
            return NetworkState.NoNetwork;
        }

        public bool IsMobileDataEnabled()
        {
            // Ignores the access level, so this reflects only the primary link type.
            return Connectivity.ConnectionProfiles.FirstOrDefault() == ConnectionProfile.Cellular;
        }

        public bool IsWifiConnected()
        {
            var access = Connectivity.NetworkAccess;
            var profiles = Connectivity.ConnectionProfiles;
            if (access == NetworkAccess.Unknown || access == NetworkAccess.None)
            {
                return false;
            }

            return profiles.FirstOrDefault() == ConnectionProfile.WiFi;
        }

        public bool IsWifiEnabled()
        {
            return Connectivity.ConnectionProfiles.FirstOrDefault() == ConnectionProfile.WiFi;
        }
    }
}
