/*
 * Breaks a wall apart and can replay that break afterward. Explode hides the invisible outer wall
 * and pushes every direct child of the visuals parent that has, or is given, a Rigidbody with one
 * physics explosion. While that explosion runs with recording on, Update stores each child's world
 * pose once per frame into serialized keyframes, until StopExplosion ends it. PlayBackExplosion
 * later drives the same children through those keyframes, one per frame and with no physics. It
 * deactivates this object after the last keyframe.
 */
using UnityEngine;
using System.Collections.Generic;
using Frantics;

namespace Frantics.Ice
{
    public class IceExplodeWall : GalvoNor.BaseGameObject
    {
        [SerializeField]
        [Tooltip("Reference to the invisible collider that makes up the outer wall.")]
        private GameObject m_OuterWall = null;

        [Tooltip("Reference to parent transform that contains all the objects that will be animated.")]
        [SerializeField]
        private Transform m_VisualsParent = null;

        [Header("Physics Explosion")]

        [SerializeField]
        private float m_ExplosionForce;

        [SerializeField]
        private float m_ExplosionRange;

        [SerializeField]
        private Transform m_ExplosionCenterPoint = null;

        [SerializeField]
        private bool m_AddRigidbodyIfMissing = false;

        [SerializeField]
        private bool m_AddColliderIfMissing = false;

        [SerializeField]
        private bool m_RecordExplosion = false;

        [SerializeField]
        [Header("Sounds")]
        private AudioList.Sounds m_ExplosionVO = AudioList.Sounds.NONE;

        private bool m_Exploding = false;
        private bool m_Playing = false;
        private int m_PlayFrame = 0;

        [SerializeField]
        [Header("Explosion Playback")]
        private List<KeyFrameInfo> m_Keyframes = new List<KeyFrameInfo>();

        [ContextMenu("Explode")]
        public void Explode()
        {
            m_OuterWall.SetActive(false);

            bool hasRigidbodies = false;

            // Only direct children are visited, so deeper descendants are neither given components
            // nor pushed.
            for (int i = 0; i < m_VisualsParent.childCount; i++)
            {
                GameObject child = m_VisualsParent.GetChild(i).gameObject;

                Rigidbody rb = child.GetComponent<Rigidbody>();

                if (rb == null && m_AddRigidbodyIfMissing)
                {
                    rb = child.AddComponent<Rigidbody>();
                }

                // A BoxCollider is added even when the child ends up with no Rigidbody.
                if (m_AddColliderIfMissing && child.GetComponent<Collider>() == null)
                {
                    child.AddComponent<BoxCollider>();
                }

                if (rb != null)
                {
                    rb.isKinematic = false;
                    rb.interpolation = RigidbodyInterpolation.Interpolate;

                    // Falls back to the visuals parent's position when no center point is
                    // assigned.
                    rb.AddExplosionForce(m_ExplosionForce, (m_ExplosionCenterPoint != null) ? m_ExplosionCenterPoint.position : m_VisualsParent.position, m_ExplosionRange);

                    hasRigidbodies = true;
                }
            }

            // Recording only starts when at least one body was pushed, and clearing here makes
            // each explosion replace the previous recording instead of appending to it.
            if (hasRigidbodies)
            {
                m_Exploding = true;

                if (m_RecordExplosion)
                {
                    m_Keyframes.Clear();
                }
            }
            else
            {
                D.GameWarning("You tried to start a physics explosion, but there are no rigidbodies to affect. Explosion cancelled.");
                m_Exploding = false;
            }
        }

        [ContextMenu("Stop Explosion")]
        public void StopExplosion()
        {
            StopExplosion(false);
        }

        public void StopExplosion(bool disableGameObject)
        {
            m_Exploding = false;

            if (disableGameObject)
            {
                cachedGameObject.SetActive(false);
            }
        }

        [ContextMenu("Playback Explosion")]
        public void PlayBackExplosion()
        {
            // Playback needs no Rigidbodies: it hides the outer wall and then moves the children
            // purely by setting transforms in Update.
            m_OuterWall.SetActive(false);

            m_Playing = true;
            m_PlayFrame = 0;

            // The explosion voice sound is only played here, not by Explode.
            if (m_ExplosionVO != AudioList.Sounds.NONE)
            {
                AudioHelper.PlayAudio(m_ExplosionVO);
            }
        }

        private void Update()
        {
            // Records one keyframe every Update for as long as m_Exploding stays true, so the
            // keyframe count depends on frame rate and on when StopExplosion is called.
            if (m_Exploding && m_RecordExplosion)
            {
                KeyFrameInfo keyframe = new KeyFrameInfo();

                keyframe.m_TransformInfo = default(TransformInfo);

                TransformInfo localTransformInfo = new TransformInfo();

                localTransformInfo.m_Positions = new List<Vector3>();
                localTransformInfo.m_Rotations = new List<Quaternion>();

                for (int i = 0; i < m_VisualsParent.childCount; i++)
                {
                    localTransformInfo.m_Positions.Add(m_VisualsParent.GetChild(i).position);
                    localTransformInfo.m_Rotations.Add(m_VisualsParent.GetChild(i).rotation);
                }

                keyframe.m_TransformInfo = localTransformInfo;

                m_Keyframes.Add(keyframe);
            }

            if (m_Playing)
            {
                // Child i takes the i-th stored pose, so the visuals parent must still have the
                // same children in the same order as when recording.
                for (int i = 0; i < m_VisualsParent.childCount; i++)
                {
                    m_VisualsParent.GetChild(i).position = m_Keyframes[m_PlayFrame].m_TransformInfo.m_Positions[i];
                    m_VisualsParent.GetChild(i).rotation = m_Keyframes[m_PlayFrame].m_TransformInfo.m_Rotations[i];
                }

                m_PlayFrame++;

                // For example, 90 recorded keyframes replay over 90 Updates, after which this
                // whole object is deactivated.
                if (m_PlayFrame >= m_Keyframes.Count)
                {
                    m_Playing = false;
                    gameObject.SetActive(false);
                }
            }
        }

        [System.Serializable]
        public struct KeyFrameInfo
        {
            public TransformInfo m_TransformInfo;
        }

        [System.Serializable]
        public struct TransformInfo
        {
            public List<Vector3> m_Positions;
            public List<Quaternion> m_Rotations;
        }
    }
}
