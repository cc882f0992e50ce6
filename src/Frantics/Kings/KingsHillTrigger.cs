/*
 * Tracks which players stand inside the hill trigger volume. The raise progress grows only while
 * the number of players on the hill equals the rules' NumberOfPlayersOnHill. Progress speeds up
 * with time since the round start and when a player on the hill has a tin-foil hat. Once progress
 * reaches m_FlagRaiseTime, the players on the hill score and the game state is told to finish the
 * round. Enter and count-change events are raised as players join or leave. The game state calls
 * Reset between rounds, and EnableUpdateWinMeter(false) freezes every trigger callback and Update.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using GalvoNor;
using GalvoNor.Audio;
using Frantics.PlayerComponents;
using System.Linq;
using Frantics.Boosts;

namespace Frantics.Kings
{
    public class KingsHillTrigger : GalvoNor.BaseGameObject, IKingsSceneContextInjector
    {
        public class PlayerEnterToHill : GalvoNor.KNBaseEvent
        {
            public string PlayerGuid;
        }

        public class PlayersOnHillChanged : GalvoNor.KNBaseEvent
        {
            public int PlayersCount;
        }
        
        [SerializeField]
        private float m_FlagRaiseTime = 10.0f;

        [SerializeField]
        protected KingsWinMeter m_WinMeter;

        /// <summary>
        /// Players counted as on the hill. Each player appears at most once, because adds are
        /// guarded by Contains.
        /// </summary>
        private List<ServerPlayer> m_PlayersOnHill = new List<ServerPlayer>();

        private bool m_RaiseFinished = false;
        /// <summary>
        /// Counts every unpaused frame since Reset, whether or not the hill is held, and drives the
        /// speed-up.
        /// </summary>
        private float m_TimePassedSinceRoundStart = 0.0f;
        private float m_FlagRaiseTimePassed = 0.0f;
        private bool m_CanFlagRaise = false;
        private AudioClipHandle m_ElectroHatAudioHandle;
        private bool m_RaiseEnabled = false;
        private bool m_RaiseDisabled;
        private AudioClipHandle m_RaisingFlagAudio;
        private bool m_UpdateEnable = true;

        public int PlayerCountOnHill { get { return m_PlayersOnHill.Count; } }

        public KingsSceneContext KingsSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
            m_RaisingFlagAudio = AudioHelper.GetAudio(AudioList.Sounds.KINGS_FLAG_ENABLE);
        }

        public bool IsPlayerOnPlatform(ServerPlayer p)
        {
            return m_PlayersOnHill.Contains(p);
        }

        public void OnTriggerStay(Collider other)
        {
            if (m_RaiseFinished || m_UpdateEnable == false)
            {
                return;
            }

            ServerPlayer serverPlayer = other.gameObject.GetComponent<ServerPlayer>();            
            ServerPlayer player = serverPlayer;
            
            if (serverPlayer != null && !m_PlayersOnHill.Contains(player))
            {
                // A player touching the volume is added only while in FREE_MOVING. A player who
                // lands airborne is therefore counted on the first stay callback after becoming
                // free-moving.
                if (!m_PlayersOnHill.Contains(player) && player.CurrentState == (Enum)KingsPlayer.EPlayerState.FREE_MOVING)
                {
                    m_PlayersOnHill.Add(player);
                    // The enter event goes first, then the new count.
                    KNEvents.Instance.Raise(new PlayerEnterToHill { PlayerGuid = player.Guid });
                    KNEvents.Instance.Raise(new PlayersOnHillChanged { PlayersCount = m_PlayersOnHill.Count });
                }
                else if (m_PlayersOnHill.Contains(player) && player.CurrentState != (Enum)KingsPlayer.EPlayerState.FREE_MOVING)
                {
                    m_PlayersOnHill.Remove(player);
                    KNEvents.Instance.Raise(new PlayersOnHillChanged { PlayersCount = m_PlayersOnHill.Count });
                }
            }
        }

        public void OnTriggerEnter(Collider other)
        {
            if (m_RaiseFinished || m_UpdateEnable == false)
            {
                return;
            }
            ServerPlayer serverPlayer = other.gameObject.GetComponent<ServerPlayer>();
            if (serverPlayer != null)
            {
                AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_COLLABORATE, serverPlayer.AvatarInfo.AvatarID);
            }
        }

        public void OnTriggerExit(Collider other)
        {
            if (m_RaiseFinished || m_UpdateEnable == false)
            {
                return;
            }

            ServerPlayer serverPlayer = other.gameObject.GetComponent<ServerPlayer>();
            ServerPlayer player = serverPlayer;
            if (serverPlayer != null)
            {
                // Removal also turns the electro effect off. That call does nothing if this player
                // has no tin-foil hat.
                if (m_PlayersOnHill.Contains(player))
                {
                    m_PlayersOnHill.Remove(player);
					KNEvents.Instance.Raise(new PlayersOnHillChanged { PlayersCount = m_PlayersOnHill.Count });
					ElectroEffectEnnable(false, player);
                }
            }
        }

        public void EnableUpdateWinMeter(bool enabled)
        {
            // While this is false, the trigger callbacks and Update all return early, so the hill
            // list and progress stay as they are.
            m_UpdateEnable = enabled;
        }

        private void Update()
        {
            if (m_RaiseFinished || m_UpdateEnable == false)
            {
                return;
            }

            m_TimePassedSinceRoundStart += Time.deltaTime;

            // Exact equality, so too few or too many players both stop progress. Progress that has
            // built up is kept, not decayed.
            if (m_PlayersOnHill.Count == KingsSceneContext.KingsRules.NumberOfPlayersOnHill)
            {
                // Example: with WinMeterSpeedupPerSecond 0.1 at 5 s into the round and
                // WinMeterSpeedupMax 1, the speed-up is 1 + 0.5 = 1.5. A hat wearer with
                // SpeedUpWinMeter 2 makes each frame add deltaTime × 3. At that rate the default
                // 10 s raise takes about 3.3 s of hold.
                float winMeterSpeedUp = 1.0f + Mathf.Clamp(KingsSceneContext.KingsRules.WinMeterSpeedupPerSecond
                                                        * m_TimePassedSinceRoundStart, 0.0f, KingsSceneContext.KingsRules.WinMeterSpeedupMax);

                m_FlagRaiseTimePassed += Time.deltaTime * winMeterSpeedUp * (IsPlayerWithTinFoilHatOnHill() ? KingsSceneContext.KingsRules.SpeedUpWinMeter : 1);

                if (!m_RaiseEnabled)
                {
                    FlagEnable(true);
                }
            }
            else if (m_RaiseEnabled)
            {
                FlagEnable(false);
            }

            // The meter receives the player count and raw progress in seconds, not a 0–1 fraction.
            m_WinMeter.playerCount = m_PlayersOnHill.Count;
            m_WinMeter.progress = m_FlagRaiseTimePassed;

            if (m_FlagRaiseTimePassed >= m_FlagRaiseTime)
            {
                // Set first so Update and the trigger callbacks stop until Reset. Points are given
                // with the count check still on, which holds here because progress only grows at
                // the required count.
                m_RaiseFinished = true;
                AddPointsToPlayersOnHill(false);
                KingsSceneContext.GameState.FinishCurrentRound();

                if (m_RaisingFlagAudio != null)
                {
                    m_RaisingFlagAudio.Stop();
                }
            }
        }

        protected override void OnDestroy()
        {
            m_RaisingFlagAudio = AudioClipHandle.ReleaseHandle(m_RaisingFlagAudio);
            base.OnDestroy();
        }

        public int AddPointsToPlayersOnHill(bool ignorePlayersOnHillCount = false)
        {
            // Without the override, nobody scores unless exactly the required number are on the
            // hill, and the method returns 0. Each player's addition is its ScoreMultiplier.
            if (!ignorePlayersOnHillCount && m_PlayersOnHill.Count != KingsSceneContext.KingsRules.NumberOfPlayersOnHill)
            {
                return 0;
            }
            foreach (ServerPlayer player in m_PlayersOnHill)
            {
                KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent()
                {
                    PlayerIndex = player.PlayerID,
                    RoundNumber = KingsSceneContext.GameState.CurrentRound,
                    Addition = player.ScoreMultiplier
                });
            }
            ElectroEffectEnnable(false);
            return m_PlayersOnHill.Count;
        }

        void FlagEnable(bool enable)
        {
            // Plays or stops the flag sound fetched in Awake, and switches the hat effect to
            // match.
            m_RaiseEnabled = enable;
            
            if (m_RaisingFlagAudio != null)
            {
                if (enable)
                {
                    m_RaisingFlagAudio.Play();
                }
                else
                {
                    m_RaisingFlagAudio.Stop();
                }
            }

            ElectroEffectEnnable(enable);
        }

        bool IsPlayerWithTinFoilHatOnHill()
        {
            return m_PlayersOnHill.Any(p => p.HasTypeOfBoost(BoostType.TinFoilHat));
        }

        public void Reset()
        {
            m_TimePassedSinceRoundStart = 0.0f;
            m_FlagRaiseTimePassed = 0.0f;
            m_RaiseFinished = false;
            // Runs before the list is cleared so a hat wearer still on the hill gets its targets
            // cleared. FlagEnable after the clear then finds no wearer and only stops the flag
            // sound.
            ElectroEffectEnnable(false);
            m_PlayersOnHill.Clear();
            FlagEnable(false);
        }

        /// <summary>
        /// A player passed without a tin-foil hat makes this do nothing. If any hat wearer is on
        /// the hill, that wearer is used instead of the argument. With neither, it returns. Targets
        /// are cleared first so enabling twice does not add the bulb pins twice. The electric sound
        /// starts only when no handle is held, and stopping nulls the handle so the next enable
        /// plays it again.
        /// </summary>
        void ElectroEffectEnnable(bool enabled, ServerPlayer player = null)
        {
            if (player != null && !player.HasTypeOfBoost(BoostType.TinFoilHat))
            {
                return;
            }

            if (IsPlayerWithTinFoilHatOnHill())
            {
                player = m_PlayersOnHill.First(p => p.HasTypeOfBoost(BoostType.TinFoilHat));
            }

            if (player == null)
            {
                return;
            }
            TinFoilHatBoostItem boost = player.GetComponentInChildren<TinFoilHatBoostItem>();
            boost.ClearAllTargets();
            if (enabled)
            {
                if (m_ElectroHatAudioHandle == null)
                {
                    m_ElectroHatAudioHandle = AudioHelper.PlayAudio(AudioList.Sounds.KINGS_ELECTRICHAT);
                }
                boost.AddTarget(KingsSceneContext.KingsWinMeter.BulbPinLeft);
                boost.AddTarget(KingsSceneContext.KingsWinMeter.BulbPinRight);
            }
            else
            {
                if (m_ElectroHatAudioHandle != null)
                {
                    m_ElectroHatAudioHandle.Stop();
                    m_ElectroHatAudioHandle = null;
                }
            }
        }
    }
}
