// Stand-in for the engine's QualitySettings (UnityEngine): keeps what is set.
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
