// Stand-in for the engine's Camera (UnityEngine): a holder of its settings that renders nothing; the point conversions
// (world, viewport, screen, rays) use real perspective/orthographic math from the transform, the field of view and the
// screen size (or the target texture's).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderingPath
    {
        UsePlayerSettings = -1,
        VertexLit = 0,
        Forward = 1,
        DeferredLighting = 2,
        DeferredShading = 3
    }

    public class Camera : Behaviour
    {
        private float m_Aspect = -1f;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture { get; set; }
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public bool allowHDR { get; set; } = true;
        public int targetDisplay { get; set; }

        #region Cameras

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        /// <summary>Set only while a camera renders; nothing renders here.</summary>
        public static Camera current
        {
            get { return null; }
        }

        #endregion

        #region Size

        public int pixelWidth
        {
            get { return Math.Max(1, (int)Math.Round(TargetWidth * Mathf.Clamp01(rect.width))); }
        }

        public int pixelHeight
        {
            get { return Math.Max(1, (int)Math.Round(TargetHeight * Mathf.Clamp01(rect.height))); }
        }

        public Rect pixelRect
        {
            get { return new Rect(rect.x * TargetWidth, rect.y * TargetHeight, pixelWidth, pixelHeight); }
        }

        private float TargetWidth
        {
            get { return targetTexture != null ? targetTexture.width : Screen.width; }
        }

        private float TargetHeight
        {
            get { return targetTexture != null ? targetTexture.height : Screen.height; }
        }

        /// <summary>Width over height of the view unless set (ResetAspect goes back to that).</summary>
        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight; }
            set { m_Aspect = value; }
        }

        public void ResetAspect()
        {
            m_Aspect = -1f;
        }

        #endregion

        #region Conversions

        // Half the view's height and width at one unit in front of the camera (perspective), or in world units (orthographic).
        private float HalfHeight
        {
            get { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float h = HalfHeight;
            float w = h * aspect;
            float sx = orthographic ? 1f : local.z;
            if (!orthographic && Math.Abs(sx) < 1e-7f)
            {
                sx = 1e-7f;
            }
            return new Vector3(0.5f + local.x / (sx * w) * 0.5f, 0.5f + local.y / (sx * h) * 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            float h = HalfHeight;
            float w = h * aspect;
            float scale = orthographic ? 1f : position.z;
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * w * scale, (position.y - 0.5f) * 2f * h * scale, position.z);
            return t.position + t.rotation * local;
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        /// <summary>From the near plane through the point (along the view direction when orthographic).</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.forward : origin - transform.position;
            return new Ray(origin, direction);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }

        #endregion

        /// <summary>No graphics device: rendering does nothing.</summary>
        public void Render()
        {
        }
    }
}
