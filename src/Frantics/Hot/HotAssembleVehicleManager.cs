using System.Collections;
using System.Collections.Generic;
using Frantics.PlayerComponents;
using GalvoNor;
using UnityEngine;
using static ParticleList;

namespace Frantics.Hot
{
    /// <summary>
    /// The assembly platform: puts each vehicle on its spot, and moves the claw that brings the
    /// gift part down to the player whose turn it is, hovers it over the player being chosen and
    /// drops it on the chosen player's vehicle.
    /// </summary>
    public class HotAssembleVehicleManager : BaseGameObject, IHotSceneContextInjector
    {
        [Header("Player Spawners")]
        [SerializeField]
        private SpawnManager m_3PlayerSpawn;
        [SerializeField]
        private SpawnManager m_4PlayerSpawn;

        [Header("Claw")]
        [SerializeField]
        private Transform m_PartSign;
        [SerializeField]
        private Transform m_PartSignPartAttachPoint;
        [SerializeField]
        private Transform m_SignInitialPos;
        [SerializeField]
        private float m_PartSignRaisedHeight = 3f;
        [SerializeField]
        private float m_HoverOverPlayerHeight = 2f;

        [SerializeField]
        private ParticleSystems m_PoofParticleId = ParticleSystems.PRT_IMP_WHITEPUFF_LARGE;

        private HotVehicleGiftPart m_CurrentGiftPart;
        private GameObject m_CurrentItem;
        private Coroutine m_PartSignRoutine;

        public HotSceneContext HotSceneContext { get; set; }

        private Vector3 RaisedPos => m_SignInitialPos.position + Vector3.up * m_PartSignRaisedHeight;

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);
        }

        /// <summary>
        /// Each vehicle stands on the spot of its player's id, a little over the ground; the claw
        /// waits raised.
        /// </summary>
        public void InitAssemblePlatform(List<ServerPlayer> players)
        {
            foreach (ServerPlayer player in players)
            {
                player.transform.position = GetPointPosition(player.PlayerID) + Vector3.up * HotRules.Instance.VehicleSpawnOverGroundHeight;
            }
            StopSign();
            m_PartSign.position = RaisedPos;
        }

        /// <summary>
        /// Shows the active player the part of their turn: the camera turns to them and the claw
        /// comes down holding the part; then the player is asked whom to give it to.
        /// </summary>
        public IEnumerator PresentGiftPart(HotVehicleGiftPart giftPart, HotPlayer player)
        {
            m_CurrentGiftPart = giftPart;
            KNEvents.Instance.Raise(new Hot_FocusOnPlayer { Player = player });

            if (m_CurrentItem != null)
            {
                Destroy(m_CurrentItem);
            }
            m_CurrentItem = Instantiate(giftPart.Part.Visuals.gameObject, m_PartSignPartAttachPoint);
            m_CurrentItem.transform.localPosition = Vector3.zero;

            AudioHelper.PlayAudio(AudioList.Sounds.HOT_CLAW_PICKUP);
            m_PartSign.position = RaisedPos;
            yield return StartCoroutine(MoveSign(m_SignInitialPos.position));
            yield return new WaitForSeconds(HotRules.Instance.NewPartZoomedOnDuration);

            player.GiveGiftPart(giftPart.Part, giftPart.Position);
        }

        /// <summary>
        /// Floats the claw over the player being picked.
        /// </summary>
        public void HoverGiftPartOverPlayer(HotPlayer player)
        {
            StartCoroutine(MoveSign(GetPointPosition(player.PlayerID) + Vector3.up * m_HoverOverPlayerHeight));
        }

        /// <summary>
        /// Carries the part over the chosen player and drops it: the player's vehicle is rebuilt
        /// with the part in its position, the camera goes back to the whole platform and the claw
        /// rises again.
        /// </summary>
        public IEnumerator MoveGiftPartToPlayer(HotPlayer player)
        {
            player.ReceivingPart();
            yield return StartCoroutine(MoveSign(GetPointPosition(player.PlayerID) + Vector3.up * m_HoverOverPlayerHeight));

            AudioHelper.PlayAudio(AudioList.Sounds.HOT_CLAW_PUT_DOWN);
            ParticleHelper.PlayParticleSystem(m_PoofParticleId, player.Frame.transform.position, Vector3.up);
            yield return new WaitForSeconds(HotRules.Instance.AssembleDelayBetweenPoofAndReplacingPart);

            Destroy(m_CurrentItem);
            m_CurrentItem = null;
            player.ReplacePartAtPosition(m_CurrentGiftPart.Position, m_CurrentGiftPart.Part);

            KNEvents.Instance.Raise(new Hot_FocusOnAllPlayers());
            StartCoroutine(MoveSign(RaisedPos));
        }

        private Vector3 GetPointPosition(int playerId)
        {
            // Exactly 3 players use the 3-player spots, every other count the 4-player ones.
            SpawnManager spawns = HotSceneContext.PlayerManager.PlayerCount == 3 ? m_3PlayerSpawn : m_4PlayerSpawn;
            return spawns.GetNextSpawnPoint(playerId).position;
        }

        private void StopSign()
        {
            if (m_PartSignRoutine != null)
            {
                StopCoroutine(m_PartSignRoutine);
                m_PartSignRoutine = null;
            }
        }

        /// <summary>
        /// Moves the claw to the goal, speeding up from the start speed to the maximum; a new
        /// move replaces the one under way, and the wait for the replaced one ends.
        /// </summary>
        private IEnumerator MoveSign(Vector3 goal)
        {
            StopSign();
            Coroutine move = StartCoroutine(AnimateMoveSign(goal));
            m_PartSignRoutine = move;
            while (m_PartSignRoutine == move && m_PartSign.position != goal)
            {
                yield return null;
            }
        }

        private IEnumerator AnimateMoveSign(Vector3 goal)
        {
            HotRules rules = HotRules.Instance;
            float speed = rules.AssembleSignStartSpeed;
            while (m_PartSign.position != goal)
            {
                speed = Mathf.Min(speed + rules.AssembleSignAcceleration * Time.deltaTime, rules.AssembleSignMaxSpeed);
                m_PartSign.position = Vector3.MoveTowards(m_PartSign.position, goal, speed * Time.deltaTime);
                yield return null;
            }
        }
    }
}
