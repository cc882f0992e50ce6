// Stand-in for the engine's Graphic and MaskableGraphic (UnityEngine.UI): keep colour, material and raycastTarget; "dirty" calls notify the
// registered callbacks, and a graphic whose vertices are dirty is handed, once per frame, to the engine's rebuild (Engine.GraphicsRebuilt);
// nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        protected Material m_Material;

        [SerializeField]
        private Color m_Color = Color.white;

        [SerializeField]
        private bool m_RaycastTarget = true;

        private sealed class DirtyCallbacks
        {
            public UnityAction Layout;
            public UnityAction Vertices;
            public UnityAction Material;
        }

        // Registered in code, so not copied by Instantiate (see RuntimeListeners).
        private DirtyCallbacks Callbacks
        {
            get { return RuntimeListeners<Graphic, DirtyCallbacks>.Of(this); }
        }
        private CanvasRenderer m_CanvasRenderer;

        // The graphics to rebuild before the frame is drawn (the engine's canvas update registry).
        private static readonly HashSet<Graphic> s_Dirty = new HashSet<Graphic>();

        /// <summary>The graphics made dirty since the last call; the registry is left empty.</summary>
        internal static Graphic[] TakeDirty()
        {
            Graphic[] dirty = new Graphic[s_Dirty.Count];
            s_Dirty.CopyTo(dirty);
            s_Dirty.Clear();
            return dirty;
        }

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color.Equals(value))
                {
                    return;
                }
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public virtual Material material
        {
            // Gives null when no material is set, unlike Unity, which falls back to
            // defaultMaterial.
            get { return m_Material; }
            set
            {
                if (m_Material == value)
                {
                    return;
                }
                m_Material = value;
                SetMaterialDirty();
            }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null)
                {
                    m_CanvasRenderer = GetComponent<CanvasRenderer>();
                    if (m_CanvasRenderer == null)
                    {
                        m_CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
                    }
                }
                return m_CanvasRenderer;
            }
        }

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty()
        {
            // Only the registered callbacks run here; Unity also returns at once when the graphic
            // is not active and marks the layout for rebuild.
            UnityAction callback = Callbacks.Layout;
            if (callback != null)
            {
                callback();
            }
        }

        public virtual void SetVerticesDirty()
        {
            // Added even when the graphic is inactive, unlike Unity, whose dirty calls return
            // early when IsActive() is false.
            s_Dirty.Add(this);
            UnityAction callback = Callbacks.Vertices;
            if (callback != null)
            {
                callback();
            }
        }

        public virtual void SetMaterialDirty()
        {
            // No rebuild is queued here for a material change alone, so TakeDirty does not return
            // the graphic for it; Unity registers the graphic for a graphic rebuild.
            UnityAction callback = Callbacks.Material;
            if (callback != null)
            {
                callback();
            }
        }

        public virtual void SetNativeSize()
        {
        }

        public void RegisterDirtyLayoutCallback(UnityAction action)
        {
            Callbacks.Layout += action;
        }

        public void UnregisterDirtyLayoutCallback(UnityAction action)
        {
            Callbacks.Layout -= action;
        }

        public void RegisterDirtyMaterialCallback(UnityAction action)
        {
            Callbacks.Material += action;
        }

        public void UnregisterDirtyMaterialCallback(UnityAction action)
        {
            Callbacks.Material -= action;
        }

        /// <summary>The fade is applied at once: the canvas renderer's alpha takes the target value (nothing is drawn).</summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            canvasRenderer.SetAlpha(alpha);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        /// <summary>The fade is applied at once to the canvas renderer's colour.</summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (!useRGB && !useAlpha)
            {
                return;
            }

            Color current = canvasRenderer.GetColor();
            Color result = targetColor;
            if (!useRGB)
            {
                result = new Color(current.r, current.g, current.b, targetColor.a);
            }
            else if (!useAlpha)
            {
                result = new Color(targetColor.r, targetColor.g, targetColor.b, current.a);
            }
            canvasRenderer.SetColor(result);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
