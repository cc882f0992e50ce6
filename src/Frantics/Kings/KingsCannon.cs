/*
 * Auto-loads a nearby player into a cannon, aims the barrel from swipe input and fires the player
 * with an impulse. While the cannon is free, Update mounts the first player within m_AutoLoadRange
 * of the center point, skipping the player it just released. While it is occupied, Update pins
 * that player to the barrel and tilts the barrel by the swipe angle. Mounting subscribes to
 * launcher messages. An unmount event unsubscribes, frees the cannon and keeps the released player
 * in m_LastShootedPlayer until 0.4 s pass or it is more than 2 units away; collision with other
 * players is then re-enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using Frantics.Core;
using Frantics.PlayerComponents;
using GalvoNor;

namespace Frantics.Kings
{
    public partial class KingsCannon : BaseGameObject, IKingsSceneContextInjector
    {
        /// <summary>
        /// Raised with a player id to release that player; handled in OnUnmountPlayer.
        /// </summary>
        public class Kings_UnmountPlayerFromCannonEvent : KNBaseEvent
        {
            public int PlayerId;
        }

        [SerializeField]
        private Transform m_BarrelTransform;
        [SerializeField]
        private Transform m_PinPoint;
        [SerializeField]
        private Transform m_PinPointBack;
        [SerializeField]
        private Transform m_CenterPoint;
        /// <summary>
        /// Distance from m_CenterPoint under which a free cannon mounts a player.
        /// </summary>
        [SerializeField]
        private float m_AutoLoadRange = 0.95f;
        [SerializeField]
        private Transform m_TargetPoint;
        [SerializeField]
        private KingsTrajectoryLine m_TrajectoryLine;
        [SerializeField]
        private GameObject m_ShootParticlePrefab;

        /// <summary>
        /// Multiplies the barrel pitch, so its sign decides which way a swipe tilts the barrel.
        /// </summary>
        private float m_InvertDirection;
        private ServerPlayer m_MountedPlayer;
        private float m_Angle = 0.0f;
        private List<ServerPlayer> m_PlayersAround = new List<ServerPlayer>();
        private Vector3 m_LaunchDir = Vector3.zero;
        /// <summary>
        /// Squared swipe length (0..1), used as the Lerp factor for both shot force and trajectory
        /// power.
        /// </summary>
        private float m_LaunchMag = 0.01f;
        private Vector3 m_AimDirection;
        /// <summary>
        /// The released player, excluded from auto-loading until cleared so it can't be remounted
        /// at once.
        /// </summary>
        private ServerPlayer m_LastShootedPlayer;
        /// <summary>
        /// Picks the front or back pin point, based on how the player entered.
        /// </summary>
        private bool m_PlayerEnterForward = true;
        private bool m_TrajectoryShowed = true;

        public KingsCannon()
        {
            m_ForceRange = new Vector2(10.0f, 30.0f);
            m_AngleRange = new Vector2(-30.0f, 30.0f);
        }

        private Transform PinPoint { get { return m_PlayerEnterForward ? m_PinPoint : m_PinPointBack; } }

        public KingsSceneContext KingsSceneContext { get; set; }
        
        public bool IsCannonFree {  get { return m_MountedPlayer == null; } }
        public bool TrajectoryShowed { get {return m_TrajectoryShowed; } set {m_TrajectoryShowed = value; } }

        protected override void Awake()
        {
            base.Awake();

            IKingsSceneContextInjectorExtensions.Inject(this, gameObject);

            KNEvents.Instance.AddListener<Kings_UnmountPlayerFromCannonEvent>(OnUnmountPlayer);
            // Initial aim is at the target point; m_AimDirection (up) is the reference that swipe
            // angles are measured from.
            m_BarrelTransform.LookAt(m_TargetPoint);
            m_AimDirection = Vector3.up;
            // Uses the quaternion's y component, not an Euler angle. Mathf.Sign returns 1 for 0,
            // so this is always +1 or -1.
            m_InvertDirection = Mathf.Sign(cachedTransform.rotation.y) * (KingsSceneContext.KingsRules.LauncherOnTop ? 1 : 1);
            ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_IMP_WHITEPUFF, cachedTransform.position, Vector3.up);
        }

        void MountPlayer(ServerPlayer player)
        {
            // Ignored while occupied or during round results.
            if (m_MountedPlayer != null || KingsSceneContext.GameState.CurrentState == GameStateBase.EGenericGameStates.ROUND_RESULT)
                return;

           
            m_MountedPlayer = player;
            m_PlayersAround.Remove( m_MountedPlayer );
            ((KingsPlayer)m_MountedPlayer).CannonEnterVector3 = player.cachedTransform.up;
            // A player entering with its up vector above the horizontal uses the front pin; any
            // other player uses the back one.
            m_PlayerEnterForward = Vector3.Dot(Vector3.up, player.cachedTransform.up) > 0;
            m_MountedPlayer.ChangeState(KingsPlayer.EPlayerState.IN_CANNON);
            AudioHelper.PlayAudio(AudioList.Sounds.KINGS_LOADCANNON);
            ((KingsPlayer)m_MountedPlayer).EnableCollisionWithPlayers(false);
            // Kinematic, so physics doesn't move the player while Update pins it to the barrel.
            m_MountedPlayer.cachedRigidbody.isKinematic = true;
            m_MountedPlayer.cachedTransform.position = PinPoint.position;
            m_TrajectoryLine.SetColor(m_MountedPlayer.PlayerData.AvatarColor);

            // Subscribed per mount and removed on unmount, so only the mounted cannon reacts to
            // launcher messages.
            KNEvents.Instance.AddListener<KingsLauncherMessageEvent>(OnLaunchDataUpdateEvent);
        }

        void OnLaunchDataUpdateEvent(KingsLauncherMessageEvent e)
        {
            int playerId = this.KingsSceneContext.PlayerManager.GetPlayerIndex(e.PlayerGuid);

            // Messages from players other than the mounted one are ignored.
            if(m_MountedPlayer.PlayerID != playerId)
            {
                return;
            }

            UpdateLaunchDirAndMag(e.Message.NormalisedSwipe);

            if (e.Message.Launch && (m_MountedPlayer as KingsPlayer).CanShootFromCannon)
                ShootPlayer();
        }

        void ShootPlayer()
        {
            // Cancels any pending ClearLastShootedPlayer invoke.
            CancelInvoke();

            if (m_MountedPlayer.CurrentState == KingsPlayer.EPlayerState.IDLE)
                return;

            m_MountedPlayer.cachedRigidbody.isKinematic = false;
            var launchDir = m_BarrelTransform.forward;
            // Example: with a force range of 10..30 and a swipe of length 0.5, the mag is 0.25 and
            // the force is 15.
            float force = Mathf.Lerp(m_ForceRange.x, m_ForceRange.y, m_LaunchMag);
            m_MountedPlayer.cachedRigidbody.AddForce(launchDir * force, ForceMode.Impulse);
            

            AudioHelper.PlayAudio(AudioList.Sounds.KINGS_CANNON_SHOT);
            if (m_MountedPlayer != null && m_MountedPlayer.AvatarInfo != null)
            {
                AudioHelper.PlayAvatarAudio(
                    AudioList.Sounds.CHS_DUMMY_JUMP, m_MountedPlayer.AvatarInfo.AvatarID);
            }

            // The particle is parented to the barrel and destroyed after 4 seconds.
            var particle = Instantiate(m_ShootParticlePrefab, m_BarrelTransform, false) as GameObject;
            Destroy(particle, 4.0f);

            // m_MountedPlayer stays set here; the cannon frees only when an unmount event for this
            // player arrives.
            m_MountedPlayer.ChangeState(KingsPlayer.EPlayerState.AIRBORNE);
        }

        private void OnUnmountPlayer(Kings_UnmountPlayerFromCannonEvent e)
        {
            if (m_MountedPlayer == null || m_MountedPlayer.PlayerID != e.PlayerId)
                return;

            RemoveListeners();
            // A zero swipe resets the direction, sets the magnitude to 0 and hides the trajectory.
            UpdateLaunchDirAndMag(Vector2.zero);

            m_MountedPlayer.cachedRigidbody.isKinematic = false;
            m_LastShootedPlayer = m_MountedPlayer;
            Invoke("ClearLastShootedPlayer", 0.4f);
            m_MountedPlayer = null;
        }

        void ClearLastShootedPlayer()
        {
            if (m_LastShootedPlayer == null)
                return;

            ((KingsPlayer)m_LastShootedPlayer).EnableCollisionWithPlayers(true);
            m_LastShootedPlayer = null;
        }

        public void UpdateLaunchDirAndMag(Vector2 normalisedSwipe)
        {
            // The swipe is inverted when the launcher is on top.
            var newLaunchDir = new Vector3(normalisedSwipe.x, normalisedSwipe.y, 0) * (KingsSceneContext.KingsRules.LauncherOnTop ? -1 : 1);                
            m_LaunchDir = newLaunchDir;
            // Example: a swipe of (0.3, 0.4) has length 0.5, so the mag is 0.25.
            m_LaunchMag = Mathf.Pow(normalisedSwipe.magnitude, 2);

            if (m_LaunchDir == Vector3.zero)
                m_TrajectoryLine.Power = 0.0f;
        }

        void Update()
        {
            if (IsCannonFree)
            {
                // After one player mounts, MountPlayer returns early for the remaining players in
                // the loop.
                for (int i = 0; i < this.KingsSceneContext.PlayerManager.Players.Count; i++)
                {
                    var player = this.KingsSceneContext.PlayerManager.Players[i];

                    if (m_LastShootedPlayer != player && GetDistanceToPlayer(player) < m_AutoLoadRange)
                        MountPlayer(player);
                }

                m_TrajectoryLine.Power = 0.0f;
            }
            else
            {
                // The barrel is re-aimed only while there is a non-zero swipe; otherwise it keeps
                // its last rotation.
                if (m_LaunchDir != Vector3.zero)
                {
                    m_BarrelTransform.LookAt(m_TargetPoint);
                    // Signed angle from up to the swipe, with the sign taken from the cross
                    // product's z, then clamped. Example: a swipe of (1, 0) gives 90, the sign is
                    // negative, and with a range of -30..30 the result is -30.
                    m_Angle = Mathf.Clamp(Vector3.Angle(m_AimDirection, m_LaunchDir) * Mathf.Sign(Vector3.Cross(m_AimDirection, m_LaunchDir).z), m_AngleRange.x, m_AngleRange.y);
                    m_BarrelTransform.rotation *= Quaternion.Euler(m_Angle * m_InvertDirection, 0, 0);
                    // The trajectory shows the same force a shot would use, or 0 when hidden or
                    // shooting isn't allowed.
                    m_TrajectoryLine.Power = m_TrajectoryShowed && ((KingsPlayer)m_MountedPlayer).CanShootFromCannon ? Mathf.Lerp(m_ForceRange.x, m_ForceRange.y, m_LaunchMag) : 0.0f;
                }

                m_MountedPlayer.cachedTransform.position = PinPoint.position;
                m_MountedPlayer.cachedTransform.rotation = m_BarrelTransform.rotation;
                m_MountedPlayer.cachedTransform.Rotate(Vector3.right, 90f);
            }

            // Clears early once the released player is more than 2 units away, before the 0.4 s
            // invoke fires.
            if (m_LastShootedPlayer != null && Vector3.Distance(cachedTransform.position, m_LastShootedPlayer.cachedTransform.position) > 2.0f)
                ClearLastShootedPlayer();
        }

        float GetDistanceToPlayer(ServerPlayer player)
        {
            Vector3 playerPos = player.cachedTransform.position;
            Vector3 centerPos = m_CenterPoint.position;
            return Vector3.Distance(playerPos, centerPos);
        }

        void RemoveListeners()
        {
            KNEvents.Instance.RemoveListener<KingsLauncherMessageEvent>(OnLaunchDataUpdateEvent);
        }
    }
}
