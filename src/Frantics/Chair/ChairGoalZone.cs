/*
 * Trigger zone worth Points. It registers each entering ChairPlayer through AddGoalZone and
 * removes it on exit, counting only the player's GoalCollider. Outside the tutorial, a 3-point
 * zone times how long it stays occupied and plays the fox interrupt sound once after
 * InterruptTimer seconds.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Chair
{
    public class ChairGoalZone : BaseGameObject, IChairSceneContextInjector
    {
        /// <summary>
        /// Static, so the interrupt sound plays once across all zones, not once per zone.
        /// </summary>
        static bool m_FirstTimeConditionInterrupt = false;

        [SerializeField]
        private int m_Points = 1;
        private bool m_Enttered3Points = false;
        /// <summary>
        /// Seconds of unbroken occupancy, reset to 0 whenever the zone empties; with InterruptTimer
        /// 5, players must stay in for more than 5 seconds straight.
        /// </summary>
        private float m_Timer = 0;
        /// <summary>
        /// Number of player goal colliders currently inside the zone.
        /// </summary>
        private int m_playercount = 0;

        public ChairSceneContext ChairSceneContext { get; set; }
        public int Points
        {
            get { return m_Points; }
        }

        protected override void Awake()
        {
            base.Awake();
            IChairSceneContextInjectorExtensions.Inject(this, gameObject);    
        }

        void Update()
        {
            if (ChairSceneContext.Config.IsTutorial == false && m_FirstTimeConditionInterrupt == false)
            {
                if (Points == 3)
                {
                    if (m_playercount > 0)
                    {
                        m_Timer += Time.deltaTime;
                    }
                    else
                    {
                        m_Timer = 0;
                    }
                    if (m_Timer > ChairSceneContext.ChairRules.InterruptTimer)
                    {
                        m_FirstTimeConditionInterrupt = true;
                        AudioHelper.PlayAudio(AudioList.Sounds.CHAIR_FOX_INTERRUPT);
                    }
                }
            }
        }

        void OnTriggerEnter(Collider other)
        {
            ChairPlayer player = other.GetComponent<ChairPlayer>();
            // Only the GoalCollider counts, so a player's other colliders entering do not raise
            // the count again.
            if (player != null && other == player.GoalCollider)
            {
                m_playercount++;
                player.AddGoalZone(this);
            }
        }
        void OnTriggerExit(Collider other)
        {
            ChairPlayer player = other.GetComponent<ChairPlayer>();
            if (player != null && other == player.GoalCollider)
            {
                m_playercount--;
                player.RemoveGoalZone(this);
            }
        }        
    }
}
