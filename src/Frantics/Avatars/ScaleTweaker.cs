/*
 * Scales this transform uniformly by LocalScaleMultiplier, starting from the X scale recorded in
 * Initialize, and can counter-scale its direct children so they keep their recorded size. When the
 * parent has a ScaleTweaker, the parent's multiplier is divided out. Initialize must run before
 * UpdateTransforms.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Frantics.Avatars
{
    public class ScaleTweaker : GalvoNor.BaseGameObject, ITransformCustomizable
    {
        public float LocalScaleMultiplier = 1f;
        public bool KeepChildScaleConstant = true;

        Dictionary<Transform, Vector3> m_ChildTransforms = new Dictionary<Transform, Vector3>();

        float m_OriginalScale = 0;

        ScaleTweaker m_ParentTweaker;

        public bool IsActiveAndEnabled
        {
            get { return isActiveAndEnabled; }
        }

        public int UpdateOrder
        {
            get
            {
                return 0;
            }
        }

        public void Initialize()
        {
            m_OriginalScale = cachedTransform.localScale.x;

            for (int i = 0; i < cachedTransform.childCount; ++i)
            {
                Transform child = cachedTransform.GetChild(i);
                m_ChildTransforms[child] = child.localScale;
            }

            m_ParentTweaker = cachedTransform.parent.GetComponent<ScaleTweaker>();
        }

        public void UpdateTransforms()
        {
            // Example: an original scale of 1, a parent multiplier of 2 and an own multiplier of 3
            // give a local scale of 1.5, and a child recorded at 1 becomes 1/3.
            float scale = m_ParentTweaker == null ? m_OriginalScale : m_OriginalScale / m_ParentTweaker.LocalScaleMultiplier;
            cachedTransform.localScale
                    = LocalScaleMultiplier * scale * Vector3.one;

            if (KeepChildScaleConstant)
            {
                foreach (Transform child in cachedTransform)
                {
                    Vector3 scale2;
                    // Only children present at Initialize are counter-scaled; children added later
                    // keep their scale.
                    if (m_ChildTransforms.TryGetValue(child, out scale2))
                    {
                        child.localScale = scale2 / LocalScaleMultiplier;
                    }
                }
            }
        }
    }
}
