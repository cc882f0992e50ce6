// Stand-in for the engine's Handheld (UnityEngine): this machine has no vibration motor, so Vibrate does nothing.
namespace UnityEngine
{
    public static class Handheld
    {
        public static void Vibrate()
        {
        }
    }
}
