/*
 * Door obstacle that, the first time a JogPlayer enters its trigger, plays its animation and
 * raises DragonDoorFailed carrying the door, its splat prefab and its lanes. m_Triggered blocks
 * any repeat until Close stops and rewinds the animation and re-arms the door.
 */
using Frantics.Common;
using GalvoNor;
using UnityEngine;

namespace Frantics.Jog
{
    public class JogDragonDoor : BaseGameObject, IJogSceneContextInjector
    {
        // Serialized
        [SerializeField]
        private Animation m_OnTriggerAnimation;
        [SerializeField]
        private bool m_ForcePlayAnimation;
        [SerializeField]
        private GameObject m_SplatPrefab;
        [SerializeField]
        private int[] m_ObstacleLanes;

        // Not serialized
        private bool m_Triggered;

        public JogSceneContext JogSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
        }

        public void Open()
        {
            // The flag is set even when no Animation is assigned, so the door still fires only
            // once.
            m_Triggered = true;
            if (m_OnTriggerAnimation != null)
            {
                if (m_ForcePlayAnimation || !m_OnTriggerAnimation.isPlaying)
                {
                    m_OnTriggerAnimation.Play();
                }
            }
        }

        public void Close()
        {
            m_Triggered = false;
            if (m_OnTriggerAnimation != null)
            {                
                m_OnTriggerAnimation.Stop();                
                // Stop followed by Rewind puts the animation back on its first frame, ready for
                // the next Open.
                m_OnTriggerAnimation.Rewind();
            }
        }

        void OnTriggerEnter(Collider other)
        {
            if (m_Triggered)
            {
                return;
            }

            // GetComponent checks only the entering collider's own GameObject, so a JogPlayer on a
            // parent object is not matched.
            if (other.gameObject.GetComponent<JogPlayer>() != null)
            {
                // Open runs before the event is raised, so m_Triggered is already true while
                // listeners handle it.
                Open();
                DragonDoorFailed e = new DragonDoorFailed();                
                e.Obstacle = gameObject;
                e.SplatPrefab = m_SplatPrefab;
                e.ObstacleLanes = m_ObstacleLanes;
                KNEvents.Instance.Raise(e);
            }
        }
    }
}
