// Stand-in for the engine's TouchScreenKeyboard (UnityEngine): the phone's on-screen keyboard. A text field opens it; what is typed on it
// and its done key come from the stand-in device (UnityEngine.StandIn.Device.TypeOnKeyboard).
namespace UnityEngine
{
    public class TouchScreenKeyboard
    {
        internal bool m_Done;

        private TouchScreenKeyboard(string text)
        {
            this.text = text ?? string.Empty;
        }

        public static TouchScreenKeyboard Open(string text)
        {
            TouchScreenKeyboard keyboard = new TouchScreenKeyboard(text);
            StandIn.Device.Keyboard = keyboard;
            return keyboard;
        }

        public string text { get; set; }
        public bool done { get { return m_Done; } }
        public bool wasCanceled { get { return false; } }
    }
}
