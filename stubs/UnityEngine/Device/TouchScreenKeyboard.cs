// Stand-in for the engine's TouchScreenKeyboard (UnityEngine): this machine has no on-screen keyboard, so one is never done or cancelled.
namespace UnityEngine
{
    public class TouchScreenKeyboard
    {
        public bool done { get; }
        public bool wasCanceled { get; }
    }
}
