// Stand-in for the console's Wi-Fi hotspot plugin HotspotPS4Plugin (LansaRex): only its network-info record is used;
// this machine has no console hotspot, so the info the game holds stays empty.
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
    }
}
