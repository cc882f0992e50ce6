/*
 * Draws a scrolling bar chart of recent frame times along the bottom of the screen. Update writes
 * each frame's unscaled time in milliseconds, capped at 100, into a ring buffer. The buffer has
 * one slot per four pixels of the screen width measured at Awake. OnGUI replays the buffer from
 * oldest to newest as coloured GL quads using the FrameTimeChart material loaded from Resources.
 */
using UnityEngine;

namespace GalvoNor.Profiling {
    public class FrameTimeChart : BaseGameObject
    {
        GUIStyle textureStyle;

        float[] buffer;
        int index;
        int length;

        private Material _material;

        private int maxUnscaledDeltaTime = 100;
        private int widthX = 4;
        /// <summary>
        /// Converts milliseconds to the normalized height used by GL.LoadOrtho; the 100 ms cap
        /// reaches 0.06 of the screen height.
        /// </summary>
        private float scaleY = 0.0006f;

        /// <summary>
        /// Millisecond thresholds: bars below fps60 are green, below fps30 magenta, and otherwise
        /// red.
        /// </summary>
        private float fps60 = 17.166666f;
        private float fps30 = 33.833332f;

        protected override void Awake()
        {
            base.Awake();

            textureStyle = new GUIStyle();
            textureStyle.normal.background = Texture2D.whiteTexture;

            this._material = (Material)Resources.Load("FrameTimeChart");

            index = 0;
            length = Screen.width / widthX;
            buffer = new float[length];
        }

        void Update()
        {

            // The length is fixed at Awake, so later screen-width changes do not resize the
            // buffer.
            index = (index + 1) % length;
            buffer[index] = Mathf.Min((Time.unscaledDeltaTime * 1000f), maxUnscaledDeltaTime);
        }

        void DrawRect(Rect position, Color color, GUIContent content = null)
        {

            var savedBackgroundColor = GUI.backgroundColor;
            GUI.backgroundColor = color;
            GUI.Box(position, content ?? GUIContent.none, textureStyle);
            GUI.backgroundColor = savedBackgroundColor;
        }

        void OnGUI()
        {
            // The slot after the newest write is the oldest, so bars run from oldest on the left
            // to newest on the right.
            int ptr = (index + 1) % length;

            float x0 = 0f;
            float x1 = 0f;

            float z = -100f;

            DrawRect(new Rect(0, 0, 0, 0), Color.yellow);

            _material.SetPass(0);

            GL.PushMatrix();
            GL.LoadOrtho();
            GL.Begin(GL.QUADS);

            for(int i=0; i<length; ++i)
            {
                float val = buffer[ptr];

                if (val < fps60)
                    GL.Color(Color.green);
                else if (val < fps30) 
                    GL.Color(Color.magenta);
                else
                    GL.Color(Color.red);
                    
                x0 = x1;
                // Each bar spans 1/length of the screen width in normalized coordinates.
                x1 = (i + 1) / (float)length;

                var valY = val * scaleY;
                GL.Vertex3(x0, 0f, z);
                GL.Vertex3(x1, 0f, z);
                GL.Vertex3(x1, valY, z);
                GL.Vertex3(x0, valY, z);

                ptr = (ptr + 1) % length;
            }

            GL.End();
            GL.PopMatrix();
        }
    }
}
