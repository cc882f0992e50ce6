// Stand-in for the engine's immediate-mode GUI (UnityEngine: GUI, GUILayout, GUISkin, GUIStyle, GUIStyleState, GUIContent):
// nothing is drawn and nobody clicks, so controls answer their current value; styles keep what is set.
namespace UnityEngine
{
    public static class GUI
    {
        static readonly GUISkin s_Skin = new GUISkin();

        public static GUISkin skin { get { return s_Skin; } }
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;

        /// <summary>
        /// Draws nothing here, unlike Unity.
        /// </summary>
        public static void Label(Rect position, string text)
        {
        }

        public static void Box(Rect position, GUIContent content, GUIStyle style)
        {
        }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void Label(string text)
        {
        }

        public static void Label(string text, GUIStyle style)
        {
        }

        /// <summary>
        /// Always false here; Unity gives true when clicked.
        /// </summary>
        public static bool Button(string text) { return false; }

        /// <summary>
        /// Returns value unchanged; in Unity a click flips it.
        /// </summary>
        public static bool Toggle(bool value, string text, GUIStyle style) { return value; }

        /// <summary>
        /// Returns value unchanged; Unity returns the dragged value.
        /// </summary>
        public static float HorizontalSlider(float value, float leftValue, float rightValue) { return value; }
    }

    public class GUISkin
    {
        public GUIStyle toggle { get; set; } = new GUIStyle();
        public GUIStyle horizontalSlider { get; set; } = new GUIStyle();
        public GUIStyle horizontalSliderThumb { get; set; } = new GUIStyle();
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; }
    }

    public class GUIContent
    {
        public static readonly GUIContent none = new GUIContent();
    }
}
