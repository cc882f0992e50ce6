/*
 * Drives a two-engine jetpack's flame animators and toggles its flame and engine objects, and
 * registers four Flap message types with the network sender, each paired with its own event class.
 * Burst and SetBurstDuration write the animator float "BurstDuration" only while the object is
 * active in the hierarchy. The flame and engine toggles act on game objects whether or not it is
 * active. Registration runs after the base level registration and is keyed by the level's LevelId.
 */
using UnityEngine;
using GalvoNor;

namespace Frantics.Flap
{
    public class FlapJetpack : BaseGameObject
    {
        [SerializeField]
        private int m_PlayerID;
        public int PlayerID { get { return m_PlayerID; } set { m_PlayerID = value; } }

        [SerializeField]
        private Transform m_JetSpawn1;
        [SerializeField]
        private Transform m_JetSpawn2;
        [SerializeField]
        private Animator m_FlameAnimator1;
        [SerializeField]
        private Animator m_FlameAnimator2;
        [SerializeField]
        private GameObject m_FirstEngine;
        [SerializeField]
        private GameObject m_SecondEngine;

        /// <summary>
        /// Tinting is handed to a PlayerColoredRenderer on the same object; if there is none, the
        /// call does nothing.
        /// </summary>
        public void TintWithPlayerColor(Frantics.Core.PlayerData playerData)
        {
            Frantics.Avatars.PlayerColoredRenderer tinter = GetComponent<Frantics.Avatars.PlayerColoredRenderer>();
            if (tinter != null)
            {
                tinter.SetPlayer(playerData);
            }
        }

        /// <summary>
        /// Writes 0 to BurstDuration on each assigned animator, so a value of 0.5 set by
        /// SetBurstDuration goes back to 0.
        /// </summary>
        public void Burst(Vector3 direction)
        {            
            if (this.cachedGameObject.activeInHierarchy)
            {
                if (m_FlameAnimator1 != null)
                {
                    m_FlameAnimator1.SetFloat("BurstDuration", 0.0f);                                       
                }

                if (m_FlameAnimator2 != null)
                {
                    m_FlameAnimator2.SetFloat("BurstDuration", 0.0f);                    
                }
            }
        }

        public void SetBurstDuration(float duration)
        {
            // Animator writes are skipped while the object is inactive in the hierarchy, and null
            // animator slots are skipped.
            if (this.cachedGameObject.activeInHierarchy)
            {
                if (m_FlameAnimator1 != null)
                {
                    m_FlameAnimator1.SetFloat("BurstDuration", duration);
                }

                if (m_FlameAnimator2 != null)
                {
                    m_FlameAnimator2.SetFloat("BurstDuration", duration);
                }
            }
        }

        /// <summary>
        /// Disables the animators' game objects rather than the animators themselves; TurnOnFlames
        /// re-enables them.
        /// </summary>
        public void TurnOffFlames()
        {
            if (m_FlameAnimator1 != null)
            {
                m_FlameAnimator1.gameObject.SetActive(false);
            }
            if (m_FlameAnimator2 != null)
            {
                m_FlameAnimator2.gameObject.SetActive(false);
            }
        }

        public void TurnOnFlames()
        {
            if (m_FlameAnimator1 != null)
            {
                m_FlameAnimator1.gameObject.SetActive(true);
            }
            if (m_FlameAnimator2 != null)
            {
                m_FlameAnimator2.gameObject.SetActive(true);
            }
        }

        public void ReactivateEngines()
        {
            // Unlike the flame methods, neither engine reference is null-checked, so both must be
            // assigned in the inspector.
            m_FirstEngine.SetActive(true);
            m_SecondEngine.SetActive(true);
        }
    }

    /// <summary>
    /// An empty subclass that gives FlapClientState its own event type for the registration below.
    /// </summary>
    public class FlapStateUpdateMessageEvent : NetworkEvent<FlapClientState>
    {

    }

    public class FlapGyroAxisMessageEvent : NetworkEvent<GyroAxisMessage>
    {

    }

    public class FlapButtonDownMessageEvent : NetworkEvent<ButtonDownMessage>
    {

    }

    public class FlapButtonUpMessageEvent : NetworkEvent<ButtonUpMessage>
    {

    }

    public class FlapNetworking : Frantics.Core.LevelNetworking
    {
        protected override void RegisterMessages()
        {
            // Base registration runs before the Flap-specific messages are added.
            base.RegisterMessages();

            // Each call pairs a message type with its event class under LevelId; the flag is true
            // for state updates and button-up, false for gyro and button-down.
            NetworkSender.Instance.RegisterMessage<FlapClientState, FlapStateUpdateMessageEvent>(LevelId, true);
            NetworkSender.Instance.RegisterMessage<GyroAxisMessage, FlapGyroAxisMessageEvent>(LevelId, false);
            NetworkSender.Instance.RegisterMessage<ButtonDownMessage, FlapButtonDownMessageEvent>(LevelId, false);
            NetworkSender.Instance.RegisterMessage<ButtonUpMessage, FlapButtonUpMessageEvent>(LevelId, true);
        }
    }
}
