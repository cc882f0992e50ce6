using System.Collections.Generic;
using UnityEngine;
using GalvoNor;
using Frantics.PlayerComponents;
using Frantics.UIClient;
using Frantics.Core;

namespace Frantics.Lock
{
    /// <summary>
    /// A player of the bomb arena: tilts to walk, picks up the bombs it walks into (a stack above
    /// its head, merged into the bottom bomb once the stack is full) and kicks the armed ones it
    /// cannot take; the button places the oldest carried bomb behind it (or throws it, by the
    /// rules), which arms it. A deadly blast kills it.
    /// </summary>
    public class LockPlayer : ServerPlayer, ILockSceneContextInjector, ILockPlayerBombable
    {
        /// <summary>Values start at 3, after the generic player states.</summary>
        public enum EPlayerState
        {
            IDLE = 3,
            FREE_MOVING,
            DEAD
        }

        #region Variables
        [SerializeField]
        private Transform m_BombCarryPoint;

        private List<LockBomb> m_CarriedBombs = new List<LockBomb>();
        private List<Transform> m_BombStackPoints = new List<Transform>();
        private int m_AvailableBombs = 1;
        private float m_LastDeployTimeStamp = -100f;
        private LockBomb m_LastDeployedBomb;
        private float m_LastWarningTimeStamp;
        private bool m_HaveBeenKilledByBomb;
        private Collider[] m_CachedColliders;
        private CapsuleCollider m_BombCheckCollider;
        #endregion

        #region Getters/Setters
        public LockSceneContext LockSceneContext { get; set; }

        /// <summary>The carried bombs, the oldest (the next to leave) first.</summary>
        public List<LockBomb> CarriedBombs { get { return m_CarriedBombs; } }

        public Collider[] cachedColliders
        {
            get
            {
                if (m_CachedColliders == null || m_CachedColliders.Length == 0)
                {
                    m_CachedColliders = GetComponentsInChildren<Collider>(true);
                }
                return m_CachedColliders;
            }
        }

        public LockClientState ClientState { get { return (LockClientState)BaseClientState; } }
        #endregion

        public override BaseClientState CreateSyncState()
        {
            return new LockClientState();
        }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
            m_BombCheckCollider = GetComponent<CapsuleCollider>();

            CreateState(EPlayerState.IDLE, null, OnIdleEnter, null);
            CreateState(EPlayerState.FREE_MOVING, OnFreeMovingUpdate, OnFreeMovingEnter, OnFreeMovingExit);
            CreateState(EPlayerState.DEAD, null, OnDeadEnter, null);

            // A bomb that blows up or is put away leaves the stack of whoever held it.
            KNEvents.Instance.AddListener<Lock_BombExploded>(OnBombExploded);
            KNEvents.Instance.AddListener<Lock_BombDisabled>(OnBombDisabled);
        }

        protected override void OnPlayerInitialized()
        {
            base.OnPlayerInitialized();
            SceneContext.PlayerManager.AddListenerForButtonDown(Guid, OnButtonDown);
        }

        #region States
        private void OnIdleEnter(FSMState fromState)
        {
            m_PlayerMovementController.SetActive(false);
            cachedRigidbody.velocity = Vector3.zero;
            ClientState.ActionButtonInteractable = false;
        }

        private void OnFreeMovingEnter(FSMState fromState)
        {
            cachedRigidbody.isKinematic = false;
            m_PlayerMovementController.SetActive(true);
            ClientState.UIState = UIClientStates.ACTION_BUTTON;
            ClientState.ActionButtonInteractable = true;
        }

        /// <summary>
        /// While the next bomb to leave is about to go off, the phone is warned every
        /// VibrationInterval seconds.
        /// </summary>
        private void OnFreeMovingUpdate()
        {
            LockRules rules = LockRules.Instance;
            if (!rules.VibrationEnabled || m_CarriedBombs.Count == 0 || m_CarriedBombs[0].GetLifetimeLeft() > rules.BombLifetimeVibrationStart)
            {
                return;
            }
            if (Time.time - m_LastWarningTimeStamp > rules.VibrationInterval)
            {
                m_LastWarningTimeStamp = Time.time;
                LockSceneContext.LevelNetworking.SendToClient(new LockBombWarningMessage(), Guid, NetworkSender.Channel.Reliable);
            }
        }

        private void OnFreeMovingExit(FSMState toState)
        {
            m_PlayerMovementController.SetActive(false);
        }

        /// <summary>
        /// The player drops what it carries (unarmed), is thrown up in slow motion, and its death
        /// is told to the manager, which counts who is left.
        /// </summary>
        private void OnDeadEnter(FSMState fromState)
        {
            DefuseCarriedBombs();
            IsAlive = false;
            Died();
            ClientState.UIState = UIClientStates.DEAD;
            ClientState.ActionButtonInteractable = false;

            SetAnimationTrigger("Death");
            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_EXPLODEDELIMINATION, AvatarInfo.AvatarID);
            cachedRigidbody.velocity = Vector3.up * LockRules.Instance.DeathForceMultiplier;
            TimeManager.Instance.StartSlowMo(LockRules.Instance.DeathSlowMoTimeScale, LockRules.Instance.DeathSlowMoDuration);

            D.GameLog("LockPlayer: " + PlayerData.PlayerName + " killed by a bomb, " + SceneContext.PlayerManager.AlivePlayers.Count + " left");
            KNEvents.Instance.Raise(new Lock_PlayerKilled { PlayerGuid = Guid });
        }
        #endregion

        public override void Reset()
        {
            base.Reset();
            m_HaveBeenKilledByBomb = false;
            m_CarriedBombs.Clear();
            m_AvailableBombs = 1;
            m_LastDeployedBomb = null;
            cachedRigidbody.velocity = Vector3.zero;
        }

        #region Bombs
        /// <summary>
        /// Takes the bomb onto the stack while there is room, else merges it into the bottom bomb.
        /// Returns false when it could do neither.
        /// </summary>
        public bool PickupBomb(LockBomb bomb)
        {
            // Bombs are taken only while the game is played (its round or the practice), not once a round is over.
            FSMState gameState = LockSceneContext.GameState.CurrentState;
            bool inPlay = gameState == GameStateBase.EGenericGameStates.ROUND || gameState == GameStateBase.EGenericGameStates.PRACTICE;
            if (!inPlay || m_CarriedBombs.Contains(bomb) || !bomb.CanBePickedUp())
            {
                return false;
            }
            if (m_CarriedBombs.Count < m_AvailableBombs)
            {
                m_CarriedBombs.Add(bomb);
                bomb.cachedTransform.SetParent(GetBombStackPoint(m_CarriedBombs.Count - 1), false);
                bomb.SetHeld(this);
                AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_JUMP, AvatarInfo.AvatarID, false);
                return true;
            }
            return m_CarriedBombs.Count > 0 && m_CarriedBombs[0].Combine(bomb);
        }

        public void IncreaseAvailableBombs()
        {
            m_AvailableBombs = Mathf.Min(m_AvailableBombs + 1, LockRules.Instance.MaxBombCount);
        }

        /// <summary>Drops every carried bomb unarmed (not one that is blowing up in the player's hands).</summary>
        public void DefuseCarriedBombs()
        {
            List<LockBomb> bombs = new List<LockBomb>(m_CarriedBombs);
            m_CarriedBombs.Clear();
            bombs.FindAll(b => b.IsInState(LockBomb.EBombState.HELD)).ForEach(b => b.Defuse());
        }

        /// <summary>Puts every carried bomb away (back to its pool).</summary>
        public void RemoveAllBombs()
        {
            List<LockBomb> bombs = new List<LockBomb>(m_CarriedBombs);
            m_CarriedBombs.Clear();
            bombs.ForEach(b => b.Disable());
        }

        /// <summary>The button sends the oldest carried bomb off, armed: placed behind the player or thrown ahead.</summary>
        private void OnButtonDown(byte buttonId)
        {
            if (CurrentState != EPlayerState.FREE_MOVING || m_CarriedBombs.Count == 0
                || Time.time - m_LastDeployTimeStamp < LockRules.Instance.BombDeployCooldown)
            {
                return;
            }
            LockBomb bomb = m_CarriedBombs[0];
            m_CarriedBombs.RemoveAt(0);
            RestackBombs();
            m_LastDeployTimeStamp = Time.time;
            m_LastDeployedBomb = bomb;

            D.GameLog("LockPlayer: " + PlayerData.PlayerName + (LockRules.Instance.PlayersThrowBombs ? " throws" : " places") + " a bomb");
            Vector3 forward = cachedTransform.forward;
            forward.y = 0f;
            forward.Normalize();
            if (LockRules.Instance.PlayersThrowBombs)
            {
                bomb.ThrowBomb(forward * LockRules.Instance.BombThrowForce);
            }
            else
            {
                bomb.cachedTransform.position = cachedTransform.position - forward * (GetColliderRadius() + bomb.ColliderRadius + 0.1f) + Vector3.up * bomb.ColliderRadius;
                bomb.DeployBomb();
            }
            SetAnimationTrigger("Throw");
        }

        /// <summary>Each carried bomb sits on its own point of the stack, the oldest lowest.</summary>
        private void RestackBombs()
        {
            for (int i = 0; i < m_CarriedBombs.Count; i++)
            {
                m_CarriedBombs[i].cachedTransform.SetParent(GetBombStackPoint(i), false);
            }
        }

        private Transform GetBombStackPoint(int index)
        {
            while (m_BombStackPoints.Count <= index)
            {
                Transform point = new GameObject("BombStackPoint" + m_BombStackPoints.Count).transform;
                point.SetParent(m_BombCarryPoint, false);
                point.localPosition = LockRules.Instance.BombStackSpacing * m_BombStackPoints.Count;
                m_BombStackPoints.Add(point);
            }
            return m_BombStackPoints[index];
        }

        private void OnBombExploded(Lock_BombExploded e)
        {
            if (m_CarriedBombs.Remove(e.Bomb))
            {
                RestackBombs();
            }
        }

        private void OnBombDisabled(Lock_BombDisabled e)
        {
            if (m_CarriedBombs.Remove(e.Bomb))
            {
                RestackBombs();
            }
        }

        /// <summary>
        /// Walking into a loose bomb takes it (though not the one just placed, for a moment); one
        /// it can't take is kicked away when armed.
        /// </summary>
        public void OnCollisionEnter(Collision collision)
        {
            LockBomb bomb = collision.gameObject.GetComponent<LockBomb>();
            if (bomb == null || CurrentState != EPlayerState.FREE_MOVING)
            {
                return;
            }
            bool justPlaced = bomb == m_LastDeployedBomb && Time.time - m_LastDeployTimeStamp < LockRules.Instance.PickupSameBombDelay;
            if (!justPlaced && PickupBomb(bomb))
            {
                return;
            }
            if (bomb.CanBeKicked())
            {
                Vector3 direction = bomb.cachedTransform.position - cachedTransform.position;
                direction.y = 0f;
                bomb.KickBomb(direction.normalized * LockRules.Instance.BombKickForce);
            }
        }
        #endregion

        #region ILockPlayerBombable
        /// <summary>A deadly blast kills a living player once; a harmless one only staggers it.</summary>
        public void HitByBombExplosion(bool isDeadly)
        {
            if (!IsAlive)
            {
                return;
            }
            if (!isDeadly)
            {
                SetAnimationTrigger("Hit");
                return;
            }
            m_HaveBeenKilledByBomb = true;
            ChangeState(EPlayerState.DEAD);
        }

        public bool GetHaveBeenKilledByBomb()
        {
            return m_HaveBeenKilledByBomb;
        }

        public Collider GetBombCheckCollider()
        {
            return m_BombCheckCollider;
        }

        public float GetColliderRadius()
        {
            return m_BombCheckCollider.radius;
        }
        #endregion
    }
}
