// Stand-in for the console's info plugin PS4InfoPlugin (LansaRex.PS4): answers as a machine that is not the console, so
// it has no console analytics permission and no console NAT type.
namespace LansaRex.PS4
{
    public static class PS4InfoPlugin
    {
        /// <summary>The NAT type reported when there is no console network (none of the console's types 1-3).</summary>
        public const int NoNatType = 0;

        /// <summary>Whether the console user allows analytics to be sent: never here, there is no console user.</summary>
        public static bool CanPS4SendAnalyticsData()
        {
            return false;
        }

        /// <summary>The console network's NAT type: unknown here.</summary>
        public static int GetPS4NatType()
        {
            return NoNatType;
        }
    }
}
