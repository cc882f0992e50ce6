using System.Collections.Generic;
using Frantics.Boosts;
using Frantics.PlayerComponents;
using Frantics.UIClient;
using GalvoNor;
using UnityEngine;

namespace Frantics.Ice
{
    /// <summary>
    /// Server-side player on the ice mountain: it slides with its rigidbody as the phone tilts,
    /// jumps with the action button, and a jump that comes down on another player stacks it on
    /// top of that player, where it rides along until it jumps off or the player below falls.
    /// A player that drops below the mountain is out of the round (IcePlayerManager decides
    /// when).
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class IcePlayer : ServerPlayer, IIceSceneContextInjector
    {
        #region Types
        public enum EPlayerState
        {
            Idle = 3,
            FreeMoving,
            Fallen
        }

        /// <summary>
        /// Where the player stands: on the ground, on top of another player (a player in the
        /// middle of a tower is OnPlayer too), or at the bottom of a tower.
        /// </summary>
        public enum StackState
        {
            None,
            OnPlayer,
            UnderPlayer
        }
        #endregion

        #region Editor Interface
        [SerializeField, Header("Jump")]
        private float m_JumpSpeed = 7f;

        /// <summary>
        /// How far above the player below a stacked player stands.
        /// </summary>
        [SerializeField, Header("Stacking")]
        private float m_StackHeight = 1.2f;

        /// <summary>
        /// Speed with which a player bounces off another one it runs into.
        /// </summary>
        [SerializeField, Header("Bumps")]
        private float m_BumpSpeed = 4f;

        [SerializeField, Header("Sabotage")]
        private IceBottleRocket m_BottleRocketPrefab;
        [SerializeField]
        private IceShrinkModifier m_ShrinkModifierPrefab;
        #endregion

        #region Private Variables
        private FSMState m_IdleState;
        private FSMState m_FreeMovingState;
        private FSMState m_FallenState;

        private Collider m_Collider;
        private bool m_AllowStacking = true;
        private bool m_Jumping;
        private StackState m_StackState = StackState.None;
        private IcePlayer m_PlayerBelow;
        private IcePlayer m_PlayerAbove;

        private List<IceBottleRocket> m_BottleRockets = new List<IceBottleRocket>();
        private IceShrinkModifier m_ShrinkModifier;
        #endregion

        #region Properties
        public IceSceneContext IceSceneContext { get; set; }

        public StackState CurrentStackState
        {
            get { return m_StackState; }
        }

        /// <summary>
        /// Whether this player may land on others and carry them. Turning it off drops the player
        /// from any stack it is in.
        /// </summary>
        public bool AllowStacking
        {
            get { return m_AllowStacking; }
            set
            {
                m_AllowStacking = value;
                if (!value)
                {
                    LeaveStack();
                    if (m_PlayerAbove != null)
                    {
                        m_PlayerAbove.LeaveStack();
                    }
                }
            }
        }

        public Collider Collider
        {
            get { return m_Collider; }
        }

        /// <summary>
        /// The player at the bottom of the tower this player is in (the player itself when it
        /// stands on the ground).
        /// </summary>
        public IcePlayer StackBottom
        {
            get
            {
                IcePlayer bottom = this;
                while (bottom.m_PlayerBelow != null)
                {
                    bottom = bottom.m_PlayerBelow;
                }
                return bottom;
            }
        }
        #endregion

        #region Unity Native Functions
        protected override void Awake()
        {
            base.Awake();
            this.Inject(cachedGameObject);

            m_Collider = GetComponent<Collider>();

            m_IdleState = CreateState(EPlayerState.Idle, null, OnIdleEnter, null);
            m_FreeMovingState = CreateState(EPlayerState.FreeMoving, OnFreeMovingUpdate, OnFreeMovingEnter, OnFreeMovingExit);
            m_FallenState = CreateState(EPlayerState.Fallen, null, OnFallenEnter, null);

            KNEvents.Instance.AddListener<IceShrinkModifier.UnshrinkedEvent>(OnUnshrinked);
        }

        protected override void OnDestroy()
        {
            KNEvents.Instance.RemoveListener<IceShrinkModifier.UnshrinkedEvent>(OnUnshrinked);
            base.OnDestroy();
        }

        /// <summary>
        /// A stacked player is carried: it keeps its place on top of the player below.
        /// </summary>
        private void LateUpdate()
        {
            if (m_StackState == StackState.OnPlayer && m_PlayerBelow != null)
            {
                cachedTransform.position = m_PlayerBelow.cachedTransform.position + Vector3.up * m_StackHeight;
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            IcePlayer other = collision.gameObject.GetComponent<IcePlayer>();
            if (other == null)
            {
                // Back on solid ground (or against the scenery): the jump is over.
                m_Jumping = false;
                return;
            }

            if (!IsAlive || !other.IsAlive || CurrentState != EPlayerState.FreeMoving)
            {
                return;
            }

            if (CanStackOn(other))
            {
                StackOn(other);
            }
            else if (m_StackState != StackState.OnPlayer)
            {
                Bump(other);
            }
        }
        #endregion

        #region ServerPlayer
        public override BaseClientState CreateSyncState()
        {
            return new IceClientState();
        }

        public override void Reset()
        {
            base.Reset();

            LeaveStack();
            m_PlayerAbove = null;
            m_StackState = StackState.None;
            m_Jumping = false;
            m_AllowStacking = IceRules.Instance.AllowStacking;

            ClearSabotages();
            if (m_Collider != null)
            {
                m_Collider.enabled = true;
            }

            ChangeState(m_IdleState);
        }

        public override void ApplySabotage(BoostType boostType)
        {
            switch (boostType)
            {
                case BoostType.BottleRocket:
                    if (m_BottleRocketPrefab != null)
                    {
                        IceBottleRocket rocket = Instantiate(m_BottleRocketPrefab, cachedTransform);
                        rocket.AttachPlayer(this);
                        rocket.Ignite();
                        m_BottleRockets.Add(rocket);
                    }
                    break;
                case BoostType.ShrinkRay:
                    if (m_ShrinkModifierPrefab != null && m_ShrinkModifier == null)
                    {
                        AudioHelper.PlayAudio(AudioList.Sounds.ICE_SHRINK_RAY);
                        m_ShrinkModifier = Instantiate(m_ShrinkModifierPrefab, cachedTransform.parent);
                        m_ShrinkModifier.SetTarget(cachedTransform);
                        m_ShrinkModifier.Shrink();
                    }
                    break;
            }

            base.ApplySabotage(boostType);
        }

        protected override void ClearSabotages()
        {
            base.ClearSabotages();

            while (m_BottleRockets.Count > 0)
            {
                RemoveBottleRocket(m_BottleRockets[0]);
            }
            RemoveShrinkModifier();
        }
        #endregion

        #region Input
        /// <summary>
        /// The action button: a jump, off the ground or off the player below. A player at the
        /// bottom of a tower jumps with the tower on its back.
        /// </summary>
        public void Jump()
        {
            if (CurrentState != EPlayerState.FreeMoving || !IsAlive || m_Jumping)
            {
                return;
            }

            if (m_StackState == StackState.OnPlayer)
            {
                AudioHelper.PlayAudio(AudioList.Sounds.ICE_BREAK_STACK);
                LeaveStack();
            }

            m_Jumping = true;
            Vector3 velocity = cachedRigidbody.velocity;
            velocity.y = m_JumpSpeed;
            cachedRigidbody.velocity = velocity;

            AudioHelper.PlayAudio(AudioList.Sounds.ICE_JUMP);
            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_JUMP, AvatarInfo.AvatarID);
            SetAnimationTrigger("Jump");
        }
        #endregion

        #region Stacking
        /// <summary>
        /// A jump that comes down from above onto a player with nobody on its head lands on it,
        /// unless that player stands on this one.
        /// </summary>
        private bool CanStackOn(IcePlayer other)
        {
            return m_AllowStacking && other.m_AllowStacking
                && m_Jumping && cachedRigidbody.velocity.y <= 0f
                && m_StackState != StackState.OnPlayer && other.m_PlayerAbove == null
                && other.StackBottom != this
                && cachedTransform.position.y > other.cachedTransform.position.y + m_StackHeight * 0.5f;
        }

        private void StackOn(IcePlayer other)
        {
            m_PlayerBelow = other;
            other.m_PlayerAbove = this;
            m_StackState = StackState.OnPlayer;
            if (other.m_StackState == StackState.None)
            {
                other.m_StackState = StackState.UnderPlayer;
            }

            m_Jumping = false;
            m_PlayerMovementController.SetActive(false);
            cachedRigidbody.isKinematic = true;
            cachedTransform.position = other.cachedTransform.position + Vector3.up * m_StackHeight;

            AudioHelper.PlayAudio(AudioList.Sounds.ICE_MAKE_STACK);
            D.GameLog("Ice: " + PlayerData.PlayerName + " stacked on " + other.PlayerData.PlayerName);
        }

        /// <summary>
        /// Steps off the player below, if any; the player falls from where it stood.
        /// </summary>
        private void LeaveStack()
        {
            if (m_PlayerBelow != null)
            {
                m_PlayerBelow.m_PlayerAbove = null;
                if (m_PlayerBelow.m_StackState == StackState.UnderPlayer)
                {
                    m_PlayerBelow.m_StackState = StackState.None;
                }
                m_PlayerBelow = null;
            }

            m_StackState = m_PlayerAbove != null ? StackState.UnderPlayer : StackState.None;
            if (CurrentState == EPlayerState.FreeMoving)
            {
                cachedRigidbody.isKinematic = false;
                m_PlayerMovementController.SetActive(true);
            }
        }

        /// <summary>
        /// Each of the two players runs into the other: each bounces itself away.
        /// </summary>
        private void Bump(IcePlayer other)
        {
            Vector3 away = cachedTransform.position - other.cachedTransform.position;
            away.y = 0f;
            if (away.sqrMagnitude < 0.0001f)
            {
                away = cachedTransform.forward;
            }

            AudioHelper.PlayAudio(m_StackState == StackState.None && other.m_StackState == StackState.None ? AudioList.Sounds.ICE_BUMP : AudioList.Sounds.ICE_STACK_BUMP);
            if (!cachedRigidbody.isKinematic)
            {
                cachedRigidbody.AddForce(away.normalized * m_BumpSpeed, ForceMode.VelocityChange);
            }
        }
        #endregion

        #region Falling
        /// <summary>
        /// Out of the round: whoever stood on this player drops, and the player stops where it
        /// fell.
        /// </summary>
        public void Fall()
        {
            if (!IsAlive)
            {
                return;
            }

            IsAlive = false;
            ChangeState(m_FallenState);
            Died();
        }
        #endregion

        #region Sabotage
        /// <summary>
        /// Called by the rocket when it is done (or goes away) and when the player drops its
        /// rockets; the rocket's own detach calls back here, which then finds it gone.
        /// </summary>
        public void RemoveBottleRocket(IceBottleRocket bottleRocket)
        {
            // The rocket switched the collider off for its flight.
            if (m_Collider != null)
            {
                m_Collider.enabled = true;
            }
            if (m_BottleRockets.Remove(bottleRocket) && bottleRocket != null)
            {
                bottleRocket.DetachPlayer();
                Destroy(bottleRocket.gameObject);
            }
        }

        private void OnUnshrinked(IceShrinkModifier.UnshrinkedEvent e)
        {
            if (m_ShrinkModifier != null && e.sender == m_ShrinkModifier.gameObject)
            {
                RemoveShrinkModifier();
            }
        }

        private void RemoveShrinkModifier()
        {
            if (m_ShrinkModifier != null)
            {
                m_ShrinkModifier.RemoveTarget();
                Destroy(m_ShrinkModifier.gameObject);
                m_ShrinkModifier = null;
            }
        }
        #endregion

        #region States
        private void OnIdleEnter(FSMState fromState)
        {
            DisableMovement();
            BaseClientState.ActionButtonInteractable = false;
            SetAnimationParameter("MovementSpeed", 0f);
            SetAnimationTrigger("Idle");
        }

        private void OnFreeMovingEnter(FSMState fromState)
        {
            if (m_StackState != StackState.OnPlayer)
            {
                EnableMovement();
            }
            BaseClientState.ActionButtonInteractable = !IceSceneContext.SpecificPlayerManager.ControllsAreDisabled;
            SetAnimationTrigger("Run");
        }

        private void OnFreeMovingUpdate()
        {
            SetAnimationParameter("MovementSpeed", cachedRigidbody.velocity.magnitude);
        }

        private void OnFreeMovingExit(FSMState toState)
        {
            DisableMovement();
        }

        private void OnFallenEnter(FSMState fromState)
        {
            LeaveStack();
            if (m_PlayerAbove != null)
            {
                m_PlayerAbove.LeaveStack();
            }

            AudioHelper.PlayAudio(AudioList.Sounds.ICE_FALL);
            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_HURT, AvatarInfo.AvatarID);
            SetAnimationTrigger("Fall");
            BaseClientState.ActionButtonInteractable = false;
            BaseClientState.UIState = UIClientStates.DEAD;
        }
        #endregion
    }
}
