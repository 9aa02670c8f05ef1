// Stand-in for Xamarin.Essentials (the served package's netstandard build throws for Connectivity and lacks
// Platform.Init(Activity, Bundle)): Platform.Init / OnRequestPermissionsResult and Connectivity, only the members
// this app calls.
//
// Connectivity reads this machine's network interfaces (System.Net.NetworkInformation) at each call: a phone knows
// Wi-Fi and cellular, and the machine's working network stands for the phone's Wi-Fi. An interface counts when it
// is Up, is not loopback and has a unicast address that is not IPv6 link-local. With one: NetworkAccess.Internet and
// profiles [WiFi]; without: NetworkAccess.None and no profiles (loopback alone is no network, though the stand-in
// server on 127.0.0.1 stays reachable).
//
// Override: the environment variable LIMS_PHONE_NETWORK, read at each call, simulates the phone's network:
//   wifi  - connected to Wi-Fi (Internet, [WiFi]) whatever the machine has;
//   none  - no network (None, no profiles), e.g. to test a dropped connection.
// Unset or any other value: read the machine as above.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static global::Android.App.Activity CurrentActivity { get; private set; }

        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle)
        {
            CurrentActivity = activity ?? throw new ArgumentNullException(nameof(activity));
        }

        /// <summary>Essentials completes its own pending permission requests here; this stand-in makes none.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
        }
    }

    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4,
    }

    public enum ConnectionProfile
    {
        Unknown = 0,
        Bluetooth = 1,
        Cellular = 2,
        Ethernet = 3,
        WiFi = 4,
    }

    public static class Connectivity
    {
        /// <summary>Name of the environment variable that overrides the machine's network (wifi / none).</summary>
        public const string OverrideVariable = "LIMS_PHONE_NETWORK";

        public static NetworkAccess NetworkAccess => HasWifi() ? NetworkAccess.Internet : NetworkAccess.None;

        public static IEnumerable<ConnectionProfile> ConnectionProfiles =>
            HasWifi() ? new[] { ConnectionProfile.WiFi } : Array.Empty<ConnectionProfile>();

        private static bool HasWifi()
        {
            var setting = Environment.GetEnvironmentVariable(OverrideVariable)?.Trim().ToLowerInvariant();
            if (setting == "wifi")
            {
                return true;
            }
            if (setting == "none")
            {
                return false;
            }
            return MachineHasWorkingNetwork();
        }

        private static bool MachineHasWorkingNetwork()
        {
            NetworkInterface[] interfaces;
            try
            {
                interfaces = NetworkInterface.GetAllNetworkInterfaces();
            }
            catch (NetworkInformationException)
            {
                return false;
            }
            return interfaces.Any(nic =>
                nic.OperationalStatus == OperationalStatus.Up &&
                nic.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                nic.GetIPProperties().UnicastAddresses.Any(a =>
                    !System.Net.IPAddress.IsLoopback(a.Address) &&
                    !(a.Address.AddressFamily == AddressFamily.InterNetworkV6 && a.Address.IsIPv6LinkLocal)));
        }
    }
}
