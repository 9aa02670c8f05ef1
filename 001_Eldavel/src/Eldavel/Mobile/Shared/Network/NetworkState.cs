/*
 * Defines the kinds of connection and the platform interface that reports the current kind and
 * whether Wi-Fi and mobile data are on.
 */
namespace Eldavel.Mobile.Shared.Network
{
    public enum NetworkState
    {
        NoNetwork,
        WiFi,
        Mobile
    }

    public interface IDeviceNetwork
    {
        NetworkState GetNetworkState();
        bool IsWifiConnected();
        bool IsWifiEnabled();
        bool IsMobileDataEnabled();
    }
}
