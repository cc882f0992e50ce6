// Stand-in for the console SDK bridge SCEBridge (LansaRex.PS4): the power tick that keeps the console from sleeping has
// nothing to keep awake here; the ticks are only counted.
namespace LansaRex.PS4
{
    public static class SCEBridge
    {
        /// <summary>How many power ticks were sent since the start.</summary>
        public static int PowerTickCount { get; private set; }

        /// <summary>Tells the console that the user is still there (counted only).</summary>
        public static void PS4PowerTick()
        {
            PowerTickCount++;
        }
    }
}
