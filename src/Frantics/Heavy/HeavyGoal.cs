/*
 * Goal trigger owned by one player, set through Initialize. When a ball enters during an active
 * round it records a hit against the scorer and plays feedback sounds. Depending on the rules, it
 * gives the scorer a point and takes one from the owner, raising Heavy_PlayerScoredAgainst. It
 * then resets and reactivates all balls.
 */
using UnityEngine;

using GalvoNor;
using Frantics.Core;
using LansaRex.Trophies;

namespace Frantics.Heavy
{
    public class HeavyGoal : BaseGameObject, IHeavySceneContextInjector
    {
        public HeavySceneContext HeavySceneContext { get; set; }

        private HeavyPlayer m_Player;

        [SerializeField]
        private ParticleList.ParticleSystems m_PlayerGainedPointParticle = ParticleList.ParticleSystems.PRT_DIR_CONFETTISHOT;
        [SerializeField]
        private ParticleList.ParticleSystems m_PlayerLostPointParticle = ParticleList.ParticleSystems.PRT_IMP_SMOKE;
        [SerializeField]
        private ParticleList.ParticleSystems m_BallRespawnParticle = ParticleList.ParticleSystems.PRT_IMP_EDGEEXPLOSION;

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);
        }

        /// <summary>
        /// Must be called before a ball can enter, because the scoring path uses m_Player.
        /// </summary>
        public void Initialize(HeavyPlayer player)
        {
            m_Player = player;
        }

        private void OnTriggerEnter(Collider other)
        {
            // Goals outside ROUND or after the round timer has finished are ignored completely,
            // and no balls are reset.
            if (HeavySceneContext.GameState.CurrentState != GameStateBase.EGenericGameStates.ROUND || ((HeavyGameState)HeavySceneContext.GameState).RoundTimerFinished) return;

            HeavyBall ball = other.GetComponent<HeavyBall>();
            if (ball != null)
            {
                // Can be null. Then the stat, trophy and scorer point are skipped, but the owner's
                // point loss and the ball respawn still happen.
                HeavyPlayer player = ball.GetLastPlayerWhoInfluencedBall();

                if(player != null)
                {
                    // Recorded for own goals too, since this runs for any non-null scorer.
                    m_Player.AddToEnemyStat(player.PlayerData.Guid, 1);
                    // The trophy check reads the goal owner's points this round, before any change
                    // is made here.
                    if (player != m_Player && HeavyRules.Instance.RemovePointFromGoalOwner && m_Player.PlayerData.GetPersistantPointsForRound(HeavySceneContext.GameState.CurrentRound) == 1 && !player.PlayerData.IsControlledByAI)
                    {
                        TrophyManager.Instance.UnlockFranticsTrophy(TrophiesType.HEAVY_KILLOPPONENT);
                    }

                    AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_HURT, player.AvatarInfo.AvatarID);
                }

                AudioHelper.PlayAudio(AudioList.Sounds.HEAVY_SCOREGOAL);
                AudioHelper.PlayAudio(AudioList.Sounds.GEN_BREAKINGHEART);
                AudioHelper.PlayAudio(AudioList.Sounds.GEN_CROWDCHEER);

                // Own goals never give the owner a point.
                if (HeavyRules.Instance.AddPointToGoalScorer && player != null && player != m_Player)
                {
                    AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_EVILGRIN, player.AvatarInfo.AvatarID);

                    KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent()
                    {
                        PlayerIndex = player.PlayerID,
                        Addition = 1,
                        RoundNumber = HeavySceneContext.GameState.CurrentRound,
                    });

                    ParticleHelper.PlayParticleSystem(m_PlayerGainedPointParticle, player.cachedTransform.position, Vector3.up);
                }

                // Only taken while the owner has points, so this never pushes them below zero.
                // Example: the owner at 1 drops to 0, and the game state then closes their gate.
                if (HeavyRules.Instance.RemovePointFromGoalOwner && m_Player != null && m_Player.PlayerData.GetPersistantPointsForRound(HeavySceneContext.GameState.CurrentRound) > 0)
                {
                    KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent()
                    {
                        PlayerIndex = m_Player.PlayerID,
                        Addition = -1,
                        RoundNumber = HeavySceneContext.GameState.CurrentRound,
                    });
                    KNEvents.Instance.Raise(new Heavy_PlayerScoredAgainst()
                    {
                        Player = m_Player
                    });

                    ParticleHelper.PlayParticleSystem(m_PlayerLostPointParticle, m_Player.cachedTransform.position, Vector3.up);
                }

                // Every counted goal respawns all balls: they are reset, then activated again.
                ParticleHelper.PlayParticleSystem(m_BallRespawnParticle, ball.cachedTransform.position, Vector3.up);

                ((HeavyPlayerManager)HeavySceneContext.PlayerManager).ResetBalls();

                ((HeavyPlayerManager)HeavySceneContext.PlayerManager).ActivateBalls();
            }
        }
    }
}
