/*
 * Server scene context for Jog. It exposes the serialized movement frame, lane, obstacle, grid and
 * coin managers, and lazily casts the base rules and networking to their Jog types. It also
 * decides which slow-motion request wins by priority and reference-counts the blur effect.
 */
using Frantics.Core;
using GalvoNor;
using UnityEngine;

namespace Frantics.Jog
{
    public class JogSceneContext : ServerSceneContext
    {
        /// <summary>
        /// Lower numbers mean higher priority; Highest is 0.
        /// </summary>
        public static class SlowMoPrio
        {
            public const int Highest = 0;
            public const int High = 10;
            public const int Normal = 100;
            public const int Low = 1000;
            public const int Lowest = 1000000;
        }

        public override string LevelName {
            get { return "Jog"; } 
        }


        private JogRules m_JogRules;
        public JogRules JogRules
        {
            get
            {
                if (m_JogRules == null)
                {
                    // The cast throws if GameRules is not a JogRules.
                    m_JogRules = (JogRules)GameRules;
                }
                return m_JogRules;
            }
        }

        [SerializeField]
        private JogPlayerMovementFrame m_PlayerMovementFrame;
        public JogPlayerMovementFrame PlayerMovementFrame
        {
            get
            {
                return m_PlayerMovementFrame;
            }
        }

        [SerializeField]
        private JogLaneManager m_LaneManager;
        public JogLaneManager LaneManager
        {
            get { return m_LaneManager; }
        }

        [SerializeField]
        private JogObstacleManagerStatic m_ObstacleManagerStatic;
        public JogObstacleManagerStatic ObstacleManagerStatic
        {
            get
            {
                return m_ObstacleManagerStatic;
            }
        }

        [SerializeField]
        private JogTurboGridManager m_GridManager;
        public JogTurboGridManager GridManager
        {
            get
            {
                return m_GridManager;
            }
        }

        [SerializeField]
        private JogCoinSpawner m_CoinSpawner;
        public JogCoinSpawner CoinSpawner
        {
            get
            {
                return m_CoinSpawner;
            }
        }

        private JogNetworking m_JogNetworking;
        public JogNetworking Networking
        {
            get
            {
                if (m_JogNetworking == null)
                {
                    m_JogNetworking = (JogNetworking)LevelNetworking;
                }
                return m_JogNetworking;
            }
        }

        int m_CurrentSlowMoPrio = SlowMoPrio.Lowest;
        /// <summary>
        /// A request takes effect if its priority is equal to or higher than the current one.
        /// Example: the current value is Low (1000), so a Normal (100) request replaces it, and
        /// later Low requests are ignored. The stored priority is reset only in StopSlowMo, not
        /// when the duration passes.
        /// </summary>
        public void StartSlowMo(float slowMoTimeFactor, float slowMoDuration, int prio)
        {
            if (prio <= m_CurrentSlowMoPrio)
            {
                m_CurrentSlowMoPrio = prio;
                TimeManager.Instance.StartSlowMo(slowMoTimeFactor, slowMoDuration);
            }
        }

        /// <summary>
        /// Only a caller with equal or higher priority can stop it; stopping resets the priority to
        /// Lowest.
        /// </summary>
        public void StopSlowMo(int prio)
        {
            if (prio <= m_CurrentSlowMoPrio)
            {
                TimeManager.Instance.StopSlowMo();
                m_CurrentSlowMoPrio = SlowMoPrio.Lowest;
            }
        }

        /// <summary>
        /// Blur turns on with the first EnableBlur and off when the count falls back to zero. Extra
        /// DisableBlur calls are clamped at 0.
        /// </summary>
        int m_BlurCounter = 0;
        public void EnableBlur()
        {
            if (m_BlurCounter == 0)
            {
                
                CameraEffectsController.BlurEnabled = true;
            }
            m_BlurCounter++;
        }
        public void DisableBlur()
        {
            m_BlurCounter--;
            if (m_BlurCounter <= 0)
            {
                m_BlurCounter = 0;
                CameraEffectsController.BlurEnabled = false;
            }
        }

        protected override void Awake()
        {
            base.Awake();
        }
    }
}
