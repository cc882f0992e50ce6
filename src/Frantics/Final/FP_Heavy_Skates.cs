/*
 * Gives a final-game player a stomp attack and a pair of skates. On initialization it builds one
 * HeavyStomp under the stomp effect parent, configured from FinalRules, then clones the standard
 * left and right skates from FinalRules and attaches them. Each action press runs the brake check
 * and then tries to stomp. The stomp fires only when stomping is enabled, the stomp reports it can
 * stomp, and a short downward raycast finds ground. Free-movement updates feed rigidbody speed
 * into the movement animation parameter, and death and reset hide or show the skates.
 */
using UnityEngine;
using LansaRex;
using GalvoNor;
using Frantics.Heavy;
using Frantics.MiteMex;
using Frantics.Avatars;

namespace Frantics.Final
{
    public class FP_Heavy_Skates : FinalPlayer
    {
        /// <summary>
        /// A pair of attached skate items, one per foot. It is serializable so Unity can store and
        /// show it in the inspector.
        /// </summary>
        [System.Serializable]
        public class Skates
        {
            public AvatarItemAttacher Left;
            public AvatarItemAttacher Right;
        }

        [SerializeField, Header("Skates")]
        private Transform m_StompEffectParent;
        /// <summary>
        /// Set once in OnPlayerInitialized through CreateStomp. Stomp dereferences it without a
        /// check, so it must be initialized before any action runs.
        /// </summary>
        private HeavyStomp m_Stomp;

#pragma warning disable 0414

        /// <summary>
        /// Holds this player's cloned skates. It stays null until OnPlayerInitialized runs, which
        /// is why Reset checks it.
        /// </summary>
        private Skates m_CurrentSkates;

#pragma warning restore 0414

        #region Init

        protected override void OnPlayerInitialized()
        {
            base.OnPlayerInitialized();

            // The server-specific assets are cast to the final-game asset type to reach its
            // default stomp prefab.
            m_Stomp = CreateStomp(((FinalServerSpecificAssets)Final.ServerSpecificAssets).DefaultStompPrefab);

            m_CurrentSkates = new Skates();
            // Instantiate makes per-player copies, so the shared FinalRules templates themselves
            // are never attached.
            m_CurrentSkates.Left = GameObject.Instantiate(FinalRules.Instance.m_StandardSkates.Left);
            AttachItem(m_CurrentSkates.Left);
            m_CurrentSkates.Right = GameObject.Instantiate(FinalRules.Instance.m_StandardSkates.Right);
            AttachItem(m_CurrentSkates.Right);
        }

        #endregion Init

        #region Action
        protected override void SpecificFinalAction()
        {
#pragma warning disable 0612
            CheckForButtonPressBrakes();
#pragma warning restore 0612
            Stomp();
        }

        private HeavyStomp CreateStomp(HeavyStomp glovePrefab)
        {
            // Assigns the field here as well as returning it. Parenting to m_StompEffectParent and
            // zeroing local position and rotation pin the stomp exactly to that anchor.
            m_Stomp = GameObject.Instantiate(glovePrefab, m_StompEffectParent);
            m_Stomp.cachedTransform.localPosition = Vector3.zero;
            m_Stomp.cachedTransform.localRotation = Quaternion.identity;
            // Force, cooldown, range, upward factor, delay and whether players are affected all
            // come from FinalRules.
            m_Stomp.Initialize(this, FinalRules.Instance.StompForce, FinalRules.Instance.StompCooldownTime, FinalRules.Instance.StompRange, FinalRules.Instance.StompUpwardsFactor, FinalRules.Instance.StompDelay, FinalRules.Instance.StompAffectsPlayers);

            return m_Stomp;
        }


        #endregion Action

        #region Movement

        protected override void OnFreeMovingEnter(FSMState fromState)
        {
            base.OnFreeMovingEnter(fromState);
            ClientState.ActionButtonInteractable = true;
            // Zeroing the speed parameter on entry makes the movement animation start from
            // standing.
            SetAnimationParameter("HEAVY_MovementSpeed", 0f);
        }

        protected override void OnFreeMovingUpdate()
        {
            base.OnFreeMovingUpdate();

            Vector3 velocity = cachedRigidbody.velocity;
            float magnitude = velocity.magnitude;
            // The parameter is the unsigned speed times the multiplier. For example, a speed of 4
            // with a multiplier of 0.5 gives 2.
            SetAnimationParameter("HEAVY_MovementSpeed", magnitude * FinalRules.Instance.m_DrivingAnimationSpeedMultiplier);
        }

        public void Stomp()
        {
            // The ray starts 0.2 above the pivot and reaches 0.5 down, so it hits GameplayGround
            // only within about 0.3 below the pivot, and the stomp is skipped in the air. The
            // raycast runs only if the first two checks pass.
            if(FinalRules.Instance.EnableStomping && m_Stomp.CanStomp() && Physics.Raycast(cachedTransform.position + Vector3.up * 0.2f, -Vector3.up, 0.5f, 1 << LayerMask.NameToLayer("GameplayGround")))
            {
                SetAnimationTrigger("HEAVY_StompJump");
                m_Stomp.Stomp();
            }
        }

        #endregion Movement

        #region State
        protected override void OnDeadEnter(FSMState fromState)
        {
            base.OnDeadEnter(fromState);

            // Hide skates, if dead
            if (NumberOfLives <= 0)
            {
                // The skates are hidden only when no lives remain. A death with lives left keeps
                // them visible.
                m_CurrentSkates.Left.gameObject.SetActive(false);
                m_CurrentSkates.Right.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the skates again before the base reset. The null check covers a Reset that arrives
        /// before OnPlayerInitialized has created them.
        /// </summary>
        public override void Reset()
        {
            // Enable skates, if alive
            if (m_CurrentSkates != null)
            {
                m_CurrentSkates.Left.gameObject.SetActive(true);
                m_CurrentSkates.Right.gameObject.SetActive(true);
            }
            
            base.Reset();
        }

        #endregion State

        #region Animations

        protected override string GetTrigger_WalkSkidding()
        {
            return "HEAVY_Run";
        }

        protected override string GetTrigger_Win()
        {
            return "HEAVY_Win";
        }

        protected override string GetTrigger_Tumble()
        {
            return null;
        }

        protected override string GetTrigger_FallIdle()
        {
            return "HEAVY_Idle";
        }

        protected override string GetTrigger_BrakeInAir()
        {
            return null;
        }

        protected override string GetTrigger_BumpedInto()
        {
            return null;
        }

        protected override string GetTrigger_JumpStart()
        {
            return null;
        }
        #endregion Animations
    }
}
