// Stand-in for the console's Wi-Fi hotspot plugin HotspotPS4Plugin (LansaRex): this machine has no console hotspot, so it
// never runs and its network info is empty.
namespace LansaRex
{
    public static class HotspotPS4Plugin
    {
        /// <summary>The hotspot's network as shown to players; empty fields when no hotspot runs.</summary>
        public struct WifiInfo
        {
            public string WifiName;
            public string WifiPassword;
            public string IPAddress;
        }

        /// <summary>Whether the hotspot is up: never here.</summary>
        public static bool IsRunning()
        {
            return false;
        }

        /// <summary>Asks the console to open its hotspot; returns whether it started (never here).</summary>
        public static bool Start()
        {
            return false;
        }

        /// <summary>Closes the hotspot (there is none here).</summary>
        public static void Stop()
        {
        }

        /// <summary>The running hotspot's name, password and address: all empty here.</summary>
        public static WifiInfo GetWifiInfo()
        {
            return new WifiInfo();
        }
    }
}
