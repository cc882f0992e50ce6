// Stand-in for the engine's Profiler (UnityEngine.Profiling): no memory is measured.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        /// <summary>The stand-in does not measure native memory: always 0.</summary>
        public static long GetRuntimeMemorySizeLong(Object o)
        {
            return 0;
        }
    }
}
